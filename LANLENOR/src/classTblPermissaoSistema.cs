/*
 * Reads and writes role_permissao_sistema rows, each linking an access group to a system part with
 * seven 0/1 permission flags plus an active marker (rps_ativar_role) and a deleted marker
 * (rps_excluir_role), scoped to the logged-in company taken from gv.GlobalVariables. Writes come
 * from a DataGridView insert, a default-flags insert guarded by an existence check, a flag update,
 * a soft delete that sets the deleted marker, and a hard delete of a whole group. The list reads
 * return only rows that are active (1) and not deleted (0), as GetSetGlobal lists or dictionaries
 * keyed by group id. The system part catalog and its display order come through a second
 * connection helper, with a static check for the display-order column and a per-instance map
 * cache. Every method that queries gets its connection from a helper and closes it in a finally
 * block, so no connection is held between calls.
 */
using Npgsql;
using NpgsqlTypes;
using LANLENOR.BD;
using LANLENOR.Class;
using LANLENOR.GetSetManagement;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Windows.Forms;

namespace LANLENOR
{
    /// <summary>
    /// Each instance owns its own connection helpers, result lists and display-order map, while the
    /// display-order column check is shared by all instances.
    /// </summary>
    class classTblPermissaoSistema
    {
        /// <summary>
        /// Helper for the connection used by every role_permissao_sistema query; each method
        /// fetches the connection per call and closes it through this helper, or directly, in
        /// finally.
        /// </summary>
        private ConexionNpgsqlPostgreSQL mConexion;
        /// <summary>
        /// Second helper, used only by the sia_parte_sistema and information_schema queries, each
        /// closed through closeConexionPostgreControle.
        /// </summary>
        private ConexionNpgsqlPostgreControle mConexionSIAControle;


        /// <summary>
        /// Result list of consulta and consultaListaFull; both assign a new list on each call, so a
        /// list returned earlier is not changed by a later call.
        /// </summary>
        List<GetSetGlobal> vGetSetRolePermissaoSistema;
        /// <summary>
        /// Result list of f_BuscaParteSistema, replaced by a new list on each call.
        /// </summary>
        List<GetSetGlobal> vGetSetParteSistema;
        /// <summary>
        /// Result list of fa_ListaGrupoAcessoLastAdd, which clears and refills this same instance,
        /// so a caller that kept an earlier returned reference sees its contents change on the next
        /// call.
        /// </summary>
        List<GetSetGlobal> vGetSetGrupoAcesso;

        /// <summary>
        /// Builds both helpers and the three result lists; the public methods can then be called in
        /// any order.
        /// </summary>
        public classTblPermissaoSistema()
        {
            mConexion = new ConexionNpgsqlPostgreSQL();
            mConexionSIAControle = new ConexionNpgsqlPostgreControle();


            vGetSetRolePermissaoSistema = new List<GetSetGlobal>();
            vGetSetParteSistema = new List<GetSetGlobal>();
            vGetSetGrupoAcesso = new List<GetSetGlobal>();
        }

        /// <summary>
        /// Inserts one rule per filled grid row into the access group held in gv.GlobalVariables,
        /// with the name in g_PostoAcessoVarAux and the id in g_idPostoAcessoVarAux. New rows are
        /// always active (1) and not deleted (0). resp is overwritten on every row, so the return
        /// value reflects only the last insert, and a grid holding only the new-row placeholder
        /// returns false. There is no catch: an exception ends the loop, rows already inserted
        /// stay, and the error reaches the caller after the connection is closed.
        /// </summary>
        public bool agregar(GetSetGlobal elementList, DataGridView dgvDatos)
        {
            string cs;
            // cd and te are the fixed values for rps_ativar_role and rps_excluir_role; the read
            // queries list only rows with 1 and 0, so changing them hides the new rules from every
            // list.
            int cd = 1;
            int te = 0;
            bool resp = false;

            try
            {
            foreach (DataGridViewRow row in dgvDatos.Rows)
            {
                // Skips the grid's blank entry row, whose cells hold no data.
                if (!row.IsNewRow)
                {
                    // The name cell must hold a value, since ToString is called on it directly;
                    // the cell names used here must match the grid's column names.
                    string rps_r_parte_sistema = row.Cells["nomeParteDoSistema"].Value.ToString();
                    string rps_r_grupo_acesso = gv.GlobalVariables.g_PostoAcessoVarAux;
                    // Convert.ToInt16 turns a checked checkbox (true) into 1, an unchecked one
                    // (false) into 0 and a null cell into 0, so each flag is stored as 0 or 1.
                    int rps_acessar = Convert.ToInt16(row.Cells["acessar"].Value);
                    int rps_somente_leitura = Convert.ToInt16(row.Cells["leitura"].Value);
                    int rps_agregar = Convert.ToInt16(row.Cells["agregar"].Value);
                    int rps_alterar = Convert.ToInt16(row.Cells["alterar"].Value);
                    int rps_excluir = Convert.ToInt16(row.Cells["excluir"].Value);
                    int rps_excluir_permanente = Convert.ToInt16(row.Cells["excluirPerm"].Value);
                    int rps_recuperar = Convert.ToInt16(row.Cells["recuperar"].Value);
                    int rps_ativar_role = cd;
                    int rps_excluir_role = te;
                    int rps_id_parte_sistema = Convert.ToInt32(row.Cells["idParteDoSistema"].Value);
                    // The group id also comes from the global, so every row of one call goes into
                    // the same group.
                    int rps_id_grupo_acesso = Convert.ToInt32(gv.GlobalVariables.g_idPostoAcessoVarAux);

                    cs = "INSERT INTO role_permissao_sistema ( rps_r_parte_sistema, rps_r_grupo_acesso, rps_acessar, rps_somente_leitura, rps_agregar, rps_alterar, rps_excluir, rps_excluir_permanente, rps_recuperar, rps_ativar_role, rps_excluir_role, rps_id_parte_sistema, rps_id_grupo_acesso, rps_id_login_password, rps_id_company ) values (@rps_r_parte_sistema, @rps_r_grupo_acesso, @rps_acessar, @rps_somente_leitura, @rps_agregar, @rps_alterar, @rps_excluir, @rps_excluir_permanente, @rps_recuperar, @rps_ativar_role, @rps_excluir_role, @rps_id_parte_sistema, @rps_id_grupo_acesso, @rps_id_login_password, @rps_id_company)";

                    // The connection is fetched inside the loop for every row, while closing
                    // happens only once, in the finally block.
                    NpgsqlConnection conexao_sql = mConexion.getConexionPostgreSQL();
                    using (NpgsqlCommand comando_sql = new NpgsqlCommand(cs, conexao_sql))
                    {
                        comando_sql.Parameters.AddWithValue("@rps_r_parte_sistema", rps_r_parte_sistema);
                        comando_sql.Parameters.AddWithValue("@rps_r_grupo_acesso", rps_r_grupo_acesso);
                        comando_sql.Parameters.AddWithValue("@rps_acessar", rps_acessar);
                        comando_sql.Parameters.AddWithValue("@rps_somente_leitura", rps_somente_leitura);
                        comando_sql.Parameters.AddWithValue("@rps_agregar", rps_agregar);
                        comando_sql.Parameters.AddWithValue("@rps_alterar", rps_alterar);
                        comando_sql.Parameters.AddWithValue("@rps_excluir", rps_excluir);
                        comando_sql.Parameters.AddWithValue("@rps_excluir_permanente", rps_excluir_permanente);
                        comando_sql.Parameters.AddWithValue("@rps_recuperar", rps_recuperar);
                        comando_sql.Parameters.AddWithValue("@rps_ativar_role", rps_ativar_role);
                        comando_sql.Parameters.AddWithValue("@rps_excluir_role", rps_excluir_role);
                        comando_sql.Parameters.AddWithValue("@rps_id_parte_sistema", rps_id_parte_sistema);
                        comando_sql.Parameters.AddWithValue("@rps_id_grupo_acesso", rps_id_grupo_acesso);
                        // Stamps the logged-in user and company on each row; the company id is
                        // what every read, update and delete here filters on.
                        comando_sql.Parameters.AddWithValue("@rps_id_login_password", gv.GlobalVariables.idUsuarioLogado);
                        comando_sql.Parameters.AddWithValue("@rps_id_company", gv.GlobalVariables.id_empresaUsuarioLogado);
                        resp = comando_sql.ExecuteNonQuery() > 0;
                    }
                }
            }
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            return resp;
        }




        /// <summary>
        /// Rewrites the seven permission flags of the rule matching the part, the group and the
        /// logged-in company, and returns true if at least one row changed. Names and the active
        /// and deleted markers are left as they are. There is no catch, so database errors reach
        /// the caller after the connection is closed.
        /// </summary>
        public bool alterar(GetSetGlobal elementList)
        {            
            string cs = "UPDATE role_permissao_sistema SET rps_acessar = @rps_acessar, rps_somente_leitura = @rps_somente_leitura, rps_agregar = @rps_agregar, rps_alterar = @rps_alterar, rps_excluir = @rps_excluir, rps_excluir_permanente = @rps_excluir_permanente, rps_recuperar = @rps_recuperar WHERE rps_id_parte_sistema = @rps_id_parte_sistema AND rps_id_grupo_acesso = @rps_id_grupo_acesso AND rps_id_company = @idEmpresaLogada";
            bool resp = false;

            try
            {
            NpgsqlConnection conexao_sql = mConexion.getConexionPostgreSQL();
            using (NpgsqlCommand comando_sql = new NpgsqlCommand(cs, conexao_sql))
            {
                // The part id is read from id_sia_parte_sistema, not rps_id_parte_sistema, so
                // callers must fill that property. For example, id_sia_parte_sistema 12 with
                // rps_id_grupo_acesso 3 updates the rule for part 12 in group 3.
                comando_sql.Parameters.AddWithValue("@rps_id_parte_sistema", elementList.id_sia_parte_sistema);
                comando_sql.Parameters.AddWithValue("@rps_acessar", elementList.rps_acessar);
                comando_sql.Parameters.AddWithValue("@rps_somente_leitura", elementList.rps_somente_leitura);
                comando_sql.Parameters.AddWithValue("@rps_agregar", elementList.rps_agregar);
                comando_sql.Parameters.AddWithValue("@rps_alterar", elementList.rps_alterar);
                comando_sql.Parameters.AddWithValue("@rps_excluir", elementList.rps_excluir);
                comando_sql.Parameters.AddWithValue("@rps_excluir_permanente", elementList.rps_excluir_permanente);
                comando_sql.Parameters.AddWithValue("@rps_recuperar", elementList.rps_recuperar);
                comando_sql.Parameters.AddWithValue("@rps_id_grupo_acesso", elementList.rps_id_grupo_acesso);
                // Without the company condition the same group and part ids would match rules of
                // other companies.
                comando_sql.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                resp = comando_sql.ExecuteNonQuery() > 0;
            }
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            return resp;
        }


        /// <summary>
        /// Soft-deletes one rule by its id by setting rps_excluir_role to 1. The read methods
        /// return only rows with 0 there, so the rule drops out of every list while the row stays
        /// in the table. The localized message is shown before the update, whatever its outcome,
        /// and database errors are not caught here.
        /// </summary>
        public bool excluir(GetSetGlobal elementList)
        {
            MessageBox.Show(LanguageManager.T("mb_79194a921a"));

            int z = 1;

            // The command is built before the try, so getConexionPostgreSQL is called outside it;
            // the finally still closes the connection after ExecuteNonQuery.
            NpgsqlCommand comando_sql = new NpgsqlCommand(" UPDATE role_permissao_sistema SET rps_excluir_role = @excluir WHERE id_role_permissao_sistema = @id_role_permissao_sistema", mConexion.getConexionPostgreSQL())
            {
                Parameters =
                {
                    new NpgsqlParameter("@excluir", z),
                    new NpgsqlParameter("@id_role_permissao_sistema", elementList.id_role_permissao_sistema)
                }
            };

            try
            {
                // True when the id matched a row; an unknown id gives false.
                return comando_sql.ExecuteNonQuery() > 0;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
        }


        /// <summary>
        /// Physically deletes every rule of one group for the logged-in company, whether active or
        /// soft-deleted. It returns true if at least one row was removed; a group with no rows, or
        /// a database error shown through ErroHelper, returns false.
        /// </summary>
        public bool ExcluirLinhasPorIdGrupoAcesso(int idGrupoAcesso)
        {
            bool linhasExcluidas = false;

            string cs = "DELETE FROM role_permissao_sistema WHERE rps_id_grupo_acesso = @idGrupoAcesso AND rps_id_company = @idEmpresaLogada";

            NpgsqlConnection conexao_sql = null;

            try
            {
                conexao_sql = mConexion.getConexionPostgreSQL();

                using (NpgsqlCommand comando_sql = new NpgsqlCommand(cs, conexao_sql))
                {
                    comando_sql.Parameters.AddWithValue("@idGrupoAcesso", idGrupoAcesso);
                    comando_sql.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                    linhasExcluidas = comando_sql.ExecuteNonQuery() > 0;
                }

            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao verificar valor no banco de dados");
            }
            finally
            {
                // Closes the connection object itself rather than going through mConexion; the
                // null check covers a failure in getConexionPostgreSQL before the variable was
                // assigned.
                if (conexao_sql != null)
                {
                    conexao_sql.Close();
                }
            }

            return linhasExcluidas;
        }


        

        /// <summary>
        /// Lists the access groups that have at least one active, non-deleted rule in the logged-in
        /// company, as id and name pairs sorted by id. DISTINCT applies to the pair, so a group id
        /// stored under two different names appears twice. On a database error the list keeps the
        /// rows read before the failure and the error is shown.
        /// </summary>
        public List<GetSetGlobal> fa_ListaGrupoAcessoLastAdd()
        {
            vGetSetGrupoAcesso.Clear();

            // e and a are the deleted and active markers the query matches, 0 and 1.
            int e = 0;
            int a = 1;


            string cs = "SELECT DISTINCT rps_id_grupo_acesso, rps_r_grupo_acesso FROM role_permissao_sistema WHERE role_permissao_sistema.rps_id_company = @empresa AND rps_ativar_role = @ativar AND rps_excluir_role = @excluir ORDER BY rps_id_grupo_acesso ASC";

            NpgsqlDataReader Resultado = null;

            try
            {
                NpgsqlCommand comando_sql = new NpgsqlCommand(cs);
                comando_sql.Connection = mConexion.getConexionPostgreSQL();
                comando_sql.Parameters.AddWithValue("@empresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                comando_sql.Parameters.AddWithValue("@excluir", e);
                comando_sql.Parameters.AddWithValue("@ativar", a);



                Resultado = comando_sql.ExecuteReader(CommandBehavior.Default);


                while (Resultado.Read())
                {
                    GetSetGlobal el = new GetSetGlobal();

                    // Convert.ToInt32 accepts whatever integer width the column returns.
                    el.rps_id_grupo_acesso = Convert.ToInt32(Resultado.GetValue(Resultado.GetOrdinal("rps_id_grupo_acesso")));
                    el.rps_r_grupo_acesso = Resultado.GetString(Resultado.GetOrdinal("rps_r_grupo_acesso"));                  

                    vGetSetGrupoAcesso.Add(el);
                }

                Resultado.Close();

            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, null);
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            return vGetSetGrupoAcesso;
        }




        /// <summary>
        /// Returns the group with the highest rps_id_grupo_acesso in the whole table, with no
        /// company, active or deleted filter, as a one-entry dictionary. An empty table or a
        /// database error gives an empty dictionary. LIMIT 1 means Add never meets a duplicate key.
        /// </summary>
        public Dictionary<int, string> fa_ListaPostoAcessoLastAdd_()
        {
            Dictionary<int, string> vIdPostoAcesso = new Dictionary<int, string>();

            string cs = "SELECT rps_id_grupo_acesso, rps_r_grupo_acesso FROM role_permissao_sistema ORDER BY rps_id_grupo_acesso DESC LIMIT 1";

            // Built outside the try, so a failure while getting the connection is not caught here.
            NpgsqlCommand comando_sql = new NpgsqlCommand(cs, mConexion.getConexionPostgreSQL());

            try
            {
                NpgsqlDataReader Resultado;

                Resultado = comando_sql.ExecuteReader(CommandBehavior.Default);

                while (Resultado.Read())
                {
                    int idGrupoAcesso = Convert.ToInt32(Resultado.GetValue(Resultado.GetOrdinal("rps_id_grupo_acesso")));
                    string rpsRGrupoAcesso = Resultado.GetString(Resultado.GetOrdinal("rps_r_grupo_acesso"));

                    vIdPostoAcesso.Add(idGrupoAcesso, rpsRGrupoAcesso);
                }

                Resultado.Close();

            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao verificar valor no banco de dados");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return vIdPostoAcesso;
        }


        /// <summary>
        /// Returns true if the logged-in company has any rule in the given group, in any state.
        /// Every matching row is read only to be counted, and a database error leaves the count at
        /// 0, so it reads as false.
        /// </summary>
        public bool fa_ExisteDuplicadoIdPostoAcesso(int idPostoAcesso)
        {
            bool resp = false;

            string cs = "SELECT rps_id_grupo_acesso FROM role_permissao_sistema WHERE rps_id_grupo_acesso = @idPostoAcesso AND rps_id_company = @idEmpresaLogada";

            NpgsqlCommand comando_sql = new NpgsqlCommand(cs, mConexion.getConexionPostgreSQL());

            comando_sql.Parameters.AddWithValue("@idPostoAcesso", idPostoAcesso);
            comando_sql.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
            int contador = 0;

            try
            {
                NpgsqlDataReader Resultado;

                Resultado = comando_sql.ExecuteReader(CommandBehavior.Default);

                while (Resultado.Read())
                {
                    int id = Convert.ToInt32(Resultado.GetValue(Resultado.GetOrdinal("rps_id_grupo_acesso")));
                    contador++;
                }

                Resultado.Close();

            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao verificar valor no banco de dados");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }


            // For example, a group with 14 rules gives contador 14 and true; a group with none
            // gives 0 and false.
            if (contador > 0)
            {
                resp = true;
            }

            return resp;
        }


        /// <summary>
        /// Runs the same query and counting as fa_ExisteDuplicadoIdPostoAcesso, with the same false
        /// result on no match or on error.
        /// </summary>
        public bool fa_ExisteIdPostoAcesso(int idPostoAcesso)
        {
            bool resp = false;

            string cs = "SELECT rps_id_grupo_acesso FROM role_permissao_sistema WHERE rps_id_grupo_acesso = @idPostoAcesso AND rps_id_company = @idEmpresaLogada";

            NpgsqlCommand comando_sql = new NpgsqlCommand(cs, mConexion.getConexionPostgreSQL());

            comando_sql.Parameters.AddWithValue("@idPostoAcesso", idPostoAcesso);
            comando_sql.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
            int contador = 0;

            try
            {
                NpgsqlDataReader Resultado;

                Resultado = comando_sql.ExecuteReader(CommandBehavior.Default);

                while (Resultado.Read())
                {
                    int idPA = Convert.ToInt32(Resultado.GetValue(Resultado.GetOrdinal("rps_id_grupo_acesso")));
                    contador++;
                }

                Resultado.Close();

            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao verificar valor no banco de dados");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }


            if (contador > 0)
            {
                resp = true;
            }

            return resp;
        }


        /// <summary>
        /// Returns every distinct rps_id_grupo_acesso in the table, across all companies and
        /// states. Without ORDER BY, PostgreSQL guarantees no order for the list.
        /// </summary>
        public List<int> fa_ListaPostoAcessoId(int idPostoAcesso, int _id_sia_parte_sistema, string _rps_r_parte_sistema)
        {
            List<int> vIdPostoAcesso = new List<int>();

            string cs = "SELECT DISTINCT rps_id_grupo_acesso FROM role_permissao_sistema";

            NpgsqlCommand comando_sql = new NpgsqlCommand(cs, mConexion.getConexionPostgreSQL());

            try
            {
                NpgsqlDataReader Resultado;

                Resultado = comando_sql.ExecuteReader(CommandBehavior.Default);
                

                while (Resultado.Read())
                {
                    int id = Convert.ToInt32(Resultado.GetValue(Resultado.GetOrdinal("rps_id_grupo_acesso")));
                    vIdPostoAcesso.Add(id);
                }

                Resultado.Close();

            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao verificar valor no banco de dados");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return vIdPostoAcesso;
        }


        /// <summary>
        /// Checks whether the group already has a rule for the part in the logged-in company,
        /// counting rows in any state. A database error is shown and yields false, which the caller
        /// cannot tell apart from "no such rule".
        /// </summary>
        public bool ExisteCombinacaoGrupoAcessoParteSistema(int idGrupoAcesso, int id_sia_parte_sistema)
        {
            string cs = "SELECT COUNT(1) FROM role_permissao_sistema WHERE rps_id_grupo_acesso = @idGrupoAcesso AND rps_id_parte_sistema = @id_sia_parte_sistema AND rps_id_company = @idEmpresaLogada";

            NpgsqlConnection conexao_sql = null;
            bool existe = false;

            try
            {
                conexao_sql = mConexion.getConexionPostgreSQL();

                using (NpgsqlCommand comando_sql = new NpgsqlCommand(cs, conexao_sql))
                {
                    comando_sql.Parameters.AddWithValue("@idGrupoAcesso", idGrupoAcesso);
                    comando_sql.Parameters.AddWithValue("@id_sia_parte_sistema", id_sia_parte_sistema);
                    comando_sql.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);



                    // COUNT returns a bigint that is never null, and Convert.ToInt32 narrows it.
                    existe = Convert.ToInt32(comando_sql.ExecuteScalar()) > 0;
                }

            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao verificar valor no banco de dados");
            }
            finally
            {
                if (conexao_sql != null)
                {
                    conexao_sql.Close();
                }
            }

            return existe;
        }


        /// <summary>
        /// Adds a rule for a part to a group only if that pair is not already there. The new rule
        /// has every permission flag at 0, is active (1) and not deleted (0), so the part appears
        /// in the group's lists with nothing granted. Returns false when the pair exists or on a
        /// database error, and true when a row was inserted.
        /// </summary>
        public bool fa_InserirNovoPostoAcessoAux(int idGrupoAcesso, string grupoAcesso, int _id_sia_parte_sistema, string _rps_r_parte_sistema)
        {
            // For example, if group 5 already has part 12, even soft-deleted, the call returns
            // false without inserting; for part 13 it inserts.
            if (ExisteCombinacaoGrupoAcessoParteSistema(idGrupoAcesso, _id_sia_parte_sistema))
            {
                return false;
            }

            bool resp = false;

            string cs = "INSERT INTO role_permissao_sistema ( rps_r_parte_sistema, rps_r_grupo_acesso, rps_acessar, rps_somente_leitura, rps_agregar, rps_alterar, rps_excluir, rps_excluir_permanente, rps_recuperar, rps_ativar_role, rps_excluir_role, rps_id_parte_sistema, rps_id_grupo_acesso, rps_id_login_password, rps_id_company ) values (@rps_r_parte_sistema, @rps_r_grupo_acesso, @rps_acessar, @rps_somente_leitura, @rps_agregar, @rps_alterar, @rps_excluir, @rps_excluir_permanente, @rps_recuperar, @rps_ativar_role, @rps_excluir_role, @rps_id_parte_sistema, @rps_id_grupo_acesso, @rps_id_login_password, @rps_id_company)";

            try
            {
                NpgsqlConnection conexao_sql = mConexion.getConexionPostgreSQL();
                using (NpgsqlCommand comando_sql = new NpgsqlCommand(cs, conexao_sql))
                {
                    comando_sql.Parameters.AddWithValue("@rps_r_parte_sistema", _rps_r_parte_sistema);
                    comando_sql.Parameters.AddWithValue("@rps_r_grupo_acesso", grupoAcesso);
                    // All seven flags start at 0; alterar sets them later.
                    comando_sql.Parameters.AddWithValue("@rps_acessar", 0);
                    comando_sql.Parameters.AddWithValue("@rps_somente_leitura", 0);
                    comando_sql.Parameters.AddWithValue("@rps_agregar", 0);
                    comando_sql.Parameters.AddWithValue("@rps_alterar", 0);
                    comando_sql.Parameters.AddWithValue("@rps_excluir", 0);
                    comando_sql.Parameters.AddWithValue("@rps_excluir_permanente", 0);
                    comando_sql.Parameters.AddWithValue("@rps_recuperar", 0);
                    comando_sql.Parameters.AddWithValue("@rps_ativar_role", 1);
                    comando_sql.Parameters.AddWithValue("@rps_excluir_role", 0);
                    comando_sql.Parameters.AddWithValue("@rps_id_parte_sistema", _id_sia_parte_sistema);
                    comando_sql.Parameters.AddWithValue("@rps_id_grupo_acesso", idGrupoAcesso);
                    comando_sql.Parameters.AddWithValue("@rps_id_login_password", gv.GlobalVariables.idUsuarioLogado);
                    comando_sql.Parameters.AddWithValue("@rps_id_company", gv.GlobalVariables.id_empresaUsuarioLogado);
                    resp = comando_sql.ExecuteNonQuery() > 0;
                }
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao verificar valor no banco de dados");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return resp;
        }



        /// <summary>
        /// Loads the active, non-deleted rules of the logged-in company, either for one group or
        /// for all groups, ordered by rule id. An empty filtro lists every group; any other value,
        /// null included, takes the group branch. Each call assigns a fresh list to
        /// vGetSetRolePermissaoSistema.
        /// </summary>
        public List<GetSetGlobal> consulta(string filtro)
        {
            int ast = 0;
            int clt = 1;
            vGetSetRolePermissaoSistema = new List<GetSetGlobal>();

            string cs = "SELECT role_permissao_sistema.id_role_permissao_sistema, role_permissao_sistema.rps_r_parte_sistema, role_permissao_sistema.rps_r_grupo_acesso, role_permissao_sistema.rps_acessar, role_permissao_sistema.rps_somente_leitura, role_permissao_sistema.rps_agregar, role_permissao_sistema.rps_alterar, role_permissao_sistema.rps_excluir, role_permissao_sistema.rps_excluir_permanente, role_permissao_sistema.rps_recuperar, role_permissao_sistema.rps_id_parte_sistema, role_permissao_sistema.rps_id_grupo_acesso FROM role_permissao_sistema ";

            NpgsqlDataReader Resultado = null;

            try
            {
                NpgsqlCommand comando_sql = new NpgsqlCommand();
                comando_sql.Connection = mConexion.getConexionPostgreSQL();
                // ast and clt bind @excluir to 0 and @ativar to 1. Parameters can be added before
                // CommandText is set because binding happens at execution.
                comando_sql.Parameters.AddWithValue("@excluir", ast);
                comando_sql.Parameters.AddWithValue("@ativar", clt);
                // NpgsqlDbType.Unknown sends the text without a type, so PostgreSQL infers it from
                // the comparison with rps_id_grupo_acesso; for example, filtro "7" matches group
                // 7. A null filtro is bound as an empty string, and the parameter is added even
                // when the else branch does not reference it.
                comando_sql.Parameters.Add(new NpgsqlParameter("@filtro", NpgsqlDbType.Unknown) { Value = filtro ?? "" });

               

                if (filtro != "")
                {
                    // The company id is embedded as a quoted literal, which PostgreSQL converts to
                    // the column's type.
                    cs = cs + " WHERE  role_permissao_sistema.rps_id_grupo_acesso = @filtro AND role_permissao_sistema.rps_ativar_role = @ativar AND role_permissao_sistema.rps_excluir_role = @excluir AND role_permissao_sistema.rps_id_company = '" + gv.GlobalVariables.id_empresaUsuarioLogado.ToString() + "'";
                }
                else
                {
                    cs = cs + " WHERE  role_permissao_sistema.rps_ativar_role = @ativar AND role_permissao_sistema.rps_excluir_role = @excluir AND role_permissao_sistema.rps_id_company = '" + gv.GlobalVariables.id_empresaUsuarioLogado.ToString() + "'";
                }

                cs += " ORDER BY role_permissao_sistema.id_role_permissao_sistema ASC";


                comando_sql.CommandText = cs;

                Resultado = comando_sql.ExecuteReader(CommandBehavior.Default);


                while (Resultado.Read())
                {
                    GetSetGlobal el = new GetSetGlobal();

                    el.id_role_permissao_sistema = Convert.ToInt32(Resultado.GetValue(Resultado.GetOrdinal("id_role_permissao_sistema")));
                    // GetString reads the name columns directly, so they must not be NULL in the
                    // listed rows.
                    el.rps_r_parte_sistema = Resultado.GetString(Resultado.GetOrdinal("rps_r_parte_sistema"));
                    el.rps_r_grupo_acesso = Resultado.GetString(Resultado.GetOrdinal("rps_r_grupo_acesso"));
                    el.rps_acessar = Convert.ToInt32(Resultado.GetValue(Resultado.GetOrdinal("rps_acessar")));
                    el.rps_somente_leitura = Convert.ToInt32(Resultado.GetValue(Resultado.GetOrdinal("rps_somente_leitura")));
                    el.rps_agregar = Convert.ToInt32(Resultado.GetValue(Resultado.GetOrdinal("rps_agregar")));
                    el.rps_alterar = Convert.ToInt32(Resultado.GetValue(Resultado.GetOrdinal("rps_alterar")));
                    el.rps_excluir = Convert.ToInt32(Resultado.GetValue(Resultado.GetOrdinal("rps_excluir")));
                    el.rps_excluir_permanente = Convert.ToInt32(Resultado.GetValue(Resultado.GetOrdinal("rps_excluir_permanente")));
                    el.rps_recuperar = Convert.ToInt32(Resultado.GetValue(Resultado.GetOrdinal("rps_recuperar")));
                    el.rps_id_parte_sistema = Convert.ToInt32(Resultado.GetValue(Resultado.GetOrdinal("rps_id_parte_sistema")));
                    el.rps_id_grupo_acesso = Convert.ToInt32(Resultado.GetValue(Resultado.GetOrdinal("rps_id_grupo_acesso")));



                    vGetSetRolePermissaoSistema.Add(el);
                }

                Resultado.Close();

            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, null);
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            return vGetSetRolePermissaoSistema;
        }




        /// <summary>
        /// Returns the same rows and columns as consulta with a group filter, but the group id j is
        /// written into the SQL as a quoted literal rather than bound as a parameter; for example,
        /// j 4 gives rps_id_grupo_acesso = '4'. A group with no active, non-deleted rules gives an
        /// empty list.
        /// </summary>
        public List<GetSetGlobal> consultaListaFull(int j)
        {
            int ast = 0;
            int clt = 1;
            vGetSetRolePermissaoSistema = new List<GetSetGlobal>();

            string cs = "SELECT role_permissao_sistema.id_role_permissao_sistema, role_permissao_sistema.rps_r_parte_sistema, role_permissao_sistema.rps_r_grupo_acesso, role_permissao_sistema.rps_acessar, role_permissao_sistema.rps_somente_leitura, role_permissao_sistema.rps_agregar, role_permissao_sistema.rps_alterar, role_permissao_sistema.rps_excluir, role_permissao_sistema.rps_excluir_permanente, role_permissao_sistema.rps_recuperar, role_permissao_sistema.rps_id_parte_sistema, role_permissao_sistema.rps_id_grupo_acesso FROM role_permissao_sistema  WHERE  role_permissao_sistema.rps_id_grupo_acesso = '" + j.ToString() + "' AND role_permissao_sistema.rps_ativar_role = @ativar AND role_permissao_sistema.rps_excluir_role = @excluir AND role_permissao_sistema.rps_id_company = '" + gv.GlobalVariables.id_empresaUsuarioLogado.ToString() + "'  ORDER BY role_permissao_sistema.id_role_permissao_sistema ASC";

            NpgsqlDataReader Resultado = null;

            try
            {
                NpgsqlCommand comando_sql = new NpgsqlCommand();
                comando_sql.Connection = mConexion.getConexionPostgreSQL();
                comando_sql.Parameters.AddWithValue("@excluir", ast);
                comando_sql.Parameters.AddWithValue("@ativar", clt);

                comando_sql.CommandText = cs;

                Resultado = comando_sql.ExecuteReader(CommandBehavior.Default);



                while (Resultado.Read())
                {
                    GetSetGlobal el = new GetSetGlobal();

                    el.id_role_permissao_sistema = Convert.ToInt32(Resultado.GetValue(Resultado.GetOrdinal("id_role_permissao_sistema")));
                    el.rps_r_parte_sistema = Resultado.GetString(Resultado.GetOrdinal("rps_r_parte_sistema"));
                    el.rps_r_grupo_acesso = Resultado.GetString(Resultado.GetOrdinal("rps_r_grupo_acesso"));
                    el.rps_acessar = Convert.ToInt32(Resultado.GetValue(Resultado.GetOrdinal("rps_acessar")));
                    el.rps_somente_leitura = Convert.ToInt32(Resultado.GetValue(Resultado.GetOrdinal("rps_somente_leitura")));
                    el.rps_agregar = Convert.ToInt32(Resultado.GetValue(Resultado.GetOrdinal("rps_agregar")));
                    el.rps_alterar = Convert.ToInt32(Resultado.GetValue(Resultado.GetOrdinal("rps_alterar")));
                    el.rps_excluir = Convert.ToInt32(Resultado.GetValue(Resultado.GetOrdinal("rps_excluir")));
                    el.rps_excluir_permanente = Convert.ToInt32(Resultado.GetValue(Resultado.GetOrdinal("rps_excluir_permanente")));
                    el.rps_recuperar = Convert.ToInt32(Resultado.GetValue(Resultado.GetOrdinal("rps_recuperar")));
                    el.rps_id_parte_sistema = Convert.ToInt32(Resultado.GetValue(Resultado.GetOrdinal("rps_id_parte_sistema")));
                    el.rps_id_grupo_acesso = Convert.ToInt32(Resultado.GetValue(Resultado.GetOrdinal("rps_id_grupo_acesso")));



                    vGetSetRolePermissaoSistema.Add(el);
                }

                Resultado.Close();

            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, null);
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            return vGetSetRolePermissaoSistema;
        }

        // Carrega todos os grupos de acesso de uma vez, já agrupados por rps_id_grupo_acesso.
        // Chave do dicionário = id do grupo; valor = lista de regras do grupo, ordenadas por id.
        public Dictionary<int, List<GetSetGlobal>> fa_ConsultaListaFullTodosGrupos()
        {
            // Groups with no active, non-deleted rules get no key, so callers must use TryGetValue
            // or ContainsKey instead of the indexer.
            var resultado = new Dictionary<int, List<GetSetGlobal>>();

            int ast = 0;
            int clt = 1;

            // Ordering by group and then by rule id keeps each group's list in id order as rows
            // are appended.
            string cs = "SELECT role_permissao_sistema.id_role_permissao_sistema, role_permissao_sistema.rps_r_parte_sistema, role_permissao_sistema.rps_r_grupo_acesso, role_permissao_sistema.rps_acessar, role_permissao_sistema.rps_somente_leitura, role_permissao_sistema.rps_agregar, role_permissao_sistema.rps_alterar, role_permissao_sistema.rps_excluir, role_permissao_sistema.rps_excluir_permanente, role_permissao_sistema.rps_recuperar, role_permissao_sistema.rps_id_parte_sistema, role_permissao_sistema.rps_id_grupo_acesso FROM role_permissao_sistema  WHERE  role_permissao_sistema.rps_ativar_role = @ativar AND role_permissao_sistema.rps_excluir_role = @excluir AND role_permissao_sistema.rps_id_company = '" + gv.GlobalVariables.id_empresaUsuarioLogado.ToString() + "'  ORDER BY role_permissao_sistema.rps_id_grupo_acesso ASC, role_permissao_sistema.id_role_permissao_sistema ASC";

            NpgsqlDataReader Resultado = null;

            try
            {
                NpgsqlCommand comando_sql = new NpgsqlCommand();
                comando_sql.Connection = mConexion.getConexionPostgreSQL();
                comando_sql.Parameters.AddWithValue("@excluir", ast);
                comando_sql.Parameters.AddWithValue("@ativar", clt);

                comando_sql.CommandText = cs;

                Resultado = comando_sql.ExecuteReader(CommandBehavior.Default);

                // Column ordinals are looked up once after the reader opens rather than on every
                // row, since this query reads all groups at once.
                int ordId = Resultado.GetOrdinal("id_role_permissao_sistema");
                int ordParte = Resultado.GetOrdinal("rps_r_parte_sistema");
                int ordGrupo = Resultado.GetOrdinal("rps_r_grupo_acesso");
                int ordAcessar = Resultado.GetOrdinal("rps_acessar");
                int ordLeitura = Resultado.GetOrdinal("rps_somente_leitura");
                int ordAgregar = Resultado.GetOrdinal("rps_agregar");
                int ordAlterar = Resultado.GetOrdinal("rps_alterar");
                int ordExcluir = Resultado.GetOrdinal("rps_excluir");
                int ordExcluirPerm = Resultado.GetOrdinal("rps_excluir_permanente");
                int ordRecuperar = Resultado.GetOrdinal("rps_recuperar");
                int ordParteId = Resultado.GetOrdinal("rps_id_parte_sistema");
                int ordGrupoId = Resultado.GetOrdinal("rps_id_grupo_acesso");

                while (Resultado.Read())
                {
                    GetSetGlobal el = new GetSetGlobal();

                    el.id_role_permissao_sistema = Convert.ToInt32(Resultado.GetValue(ordId));
                    el.rps_r_parte_sistema = Resultado.GetString(ordParte);
                    el.rps_r_grupo_acesso = Resultado.GetString(ordGrupo);
                    el.rps_acessar = Convert.ToInt32(Resultado.GetValue(ordAcessar));
                    el.rps_somente_leitura = Convert.ToInt32(Resultado.GetValue(ordLeitura));
                    el.rps_agregar = Convert.ToInt32(Resultado.GetValue(ordAgregar));
                    el.rps_alterar = Convert.ToInt32(Resultado.GetValue(ordAlterar));
                    el.rps_excluir = Convert.ToInt32(Resultado.GetValue(ordExcluir));
                    el.rps_excluir_permanente = Convert.ToInt32(Resultado.GetValue(ordExcluirPerm));
                    el.rps_recuperar = Convert.ToInt32(Resultado.GetValue(ordRecuperar));
                    el.rps_id_parte_sistema = Convert.ToInt32(Resultado.GetValue(ordParteId));
                    el.rps_id_grupo_acesso = Convert.ToInt32(Resultado.GetValue(ordGrupoId));

                    // The first row of a group creates its list and later rows append to it. For
                    // example, rows (group 2, id 7), (group 2, id 9), (group 3, id 4) give {2: [7,
                    // 9], 3: [4]}.
                    if (!resultado.TryGetValue(el.rps_id_grupo_acesso, out List<GetSetGlobal> lista))
                    {
                        lista = new List<GetSetGlobal>();
                        resultado[el.rps_id_grupo_acesso] = lista;
                    }
                    lista.Add(el);
                }

                Resultado.Close();
            }
            catch (NpgsqlException ex)
            {
                // On an error the dictionary still holds the groups read before the failure.
                ErroHelper.Mostrar(ex, null);
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return resultado;
        }

        /// <summary>
        /// Reads the system part catalog of the logged-in company through the control connection,
        /// keeping only active, non-deleted parts, ordered by sps_sequencia. Only
        /// id_sia_parte_sistema, sps_nome and sps_comentario are filled on each element.
        /// </summary>
        public List<GetSetGlobal> f_BuscaParteSistema()
        {
            int ast = 0;
            // @ativar is bound as a boolean here while @excluir is an integer, so each must match
            // the type of sps_ativo and sps_excluir.
            bool clt = true;
            vGetSetParteSistema = new List<GetSetGlobal>();

            string cs = "SELECT sia_parte_sistema.id_sia_parte_sistema, sia_parte_sistema.sps_nome, sia_parte_sistema.sps_comentario FROM sia_parte_sistema WHERE sia_parte_sistema.sps_ativo = @ativar AND sia_parte_sistema.sps_excluir = @excluir AND sia_parte_sistema.sps_fk_id_company = '" + gv.GlobalVariables.id_empresaUsuarioLogado.ToString() + "' ORDER BY sia_parte_sistema.sps_sequencia ASC";

            NpgsqlDataReader Resultado = null;

            try
            {
                NpgsqlCommand comando_sql = new NpgsqlCommand();
                comando_sql.Connection = mConexionSIAControle.getConexionPostgreControle();
                comando_sql.Parameters.AddWithValue("@excluir", ast);
                comando_sql.Parameters.AddWithValue("@ativar", clt);

                comando_sql.CommandText = cs;

                Resultado = comando_sql.ExecuteReader(CommandBehavior.Default);


                while (Resultado.Read())
                {
                    GetSetGlobal el = new GetSetGlobal();

                    el.id_sia_parte_sistema = Convert.ToInt32(Resultado.GetValue(Resultado.GetOrdinal("id_sia_parte_sistema")));
                    el.sps_nome = Resultado.GetString(Resultado.GetOrdinal("sps_nome"));
                    el.sps_comentario = Resultado.GetString(Resultado.GetOrdinal("sps_comentario"));



                    vGetSetParteSistema.Add(el);
                }

                Resultado.Close();

            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, null);
            }
            finally
            {
                mConexionSIAControle.closeConexionPostgreControle();
            }
            return vGetSetParteSistema;
        }

        // Cache do check de existência da coluna sps_ordem_exibicao, válido para toda a sessão.
        static bool? _ordemExibicaoDisponivel = null;

        // Cache do mapa id_sia_parte_sistema -> ordem de exibição.
        Dictionary<int, int> _cacheMapaOrdemExibicao = null;

        // Verifica se a coluna existe em information_schema.columns.
        private bool f_ColunaOrdemExibicaoExiste()
        {
            bool existe = false;
            // Matches on table and column name only, in any schema the connection can see.
            string sql = @"SELECT COUNT(1) FROM information_schema.columns WHERE table_name = 'sia_parte_sistema' AND column_name = 'sps_ordem_exibicao'";

            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(sql);
                cmd.Connection = mConexionSIAControle.getConexionPostgreControle();
                existe = Convert.ToInt32(cmd.ExecuteScalar()) > 0;
            }
            catch (NpgsqlException ex)
            {
                // Errors go to ErroHelper.Registrar rather than Mostrar and leave existe false,
                // which the caller then caches.
                ErroHelper.Registrar(ex, "frmPermissaoSistema.f_ColunaOrdemExibicaoExiste");
            }
            finally
            {
                mConexionSIAControle.closeConexionPostgreControle();
            }

            return existe;
        }

        /// <summary>
        /// Returns a map from part id to display order, or null when sps_ordem_exibicao is absent
        /// from the database, so callers must handle null as well as an empty map. The column check
        /// runs once per process through the static flag, and that includes a false caused by an
        /// error. The map is cached per instance once it is non-empty.
        /// </summary>
        public Dictionary<int, int> fa_BuscaOrdemExibicaoParteSistema()
        {
            // Primeira chamada da sessão: verifica existência da coluna uma única vez.
            if (!_ordemExibicaoDisponivel.HasValue)
            {
                _ordemExibicaoDisponivel = f_ColunaOrdemExibicaoExiste();
            }

            // A cached false makes every later call, on any instance, return null without
            // querying.
            if (!_ordemExibicaoDisponivel.GetValueOrDefault())
            {
                return null;
            }

            // Mapa já consultado e populado -> reusa.
            if (_cacheMapaOrdemExibicao != null)
            {
                return _cacheMapaOrdemExibicao;
            }

            var mapa = new Dictionary<int, int>();
            // COALESCE falls back to sps_sequencia where sps_ordem_exibicao is NULL; for example,
            // part 12 with NULL and sequencia 4 maps to 4. There is no active or deleted filter,
            // so every part of the company is mapped.
            string sql = @"SELECT id_sia_parte_sistema, COALESCE(sps_ordem_exibicao, sps_sequencia) AS ordem_exibicao FROM sia_parte_sistema WHERE sps_fk_id_company = '" + gv.GlobalVariables.id_empresaUsuarioLogado.ToString() + "'";

            NpgsqlDataReader Resultado = null;

            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(sql);
                cmd.Connection = mConexionSIAControle.getConexionPostgreControle();
                Resultado = cmd.ExecuteReader(CommandBehavior.Default);

                int idxId = Resultado.GetOrdinal("id_sia_parte_sistema");
                int idxOrdem = Resultado.GetOrdinal("ordem_exibicao");

                while (Resultado.Read())
                {
                    // The indexer overwrites instead of throwing, so a repeated id keeps its last
                    // value.
                    mapa[Convert.ToInt32(Resultado.GetValue(idxId))] = Convert.ToInt32(Resultado.GetValue(idxOrdem));
                }

                Resultado.Close();
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, null);
            }
            finally
            {
                mConexionSIAControle.closeConexionPostgreControle();
            }

            // An empty map, whether from no parts or from an error, is not cached, so the next
            // call queries again.
            if (mapa.Count > 0)
            {
                _cacheMapaOrdemExibicao = mapa;
            }

            return mapa;
        }
    }
}
