/*
 * Reads and writes the familia_maquina table through Npgsql. It inserts and renames rows, marks
 * them excluded and restores them, reads one row by id, checks for an active duplicate name, and
 * lists, counts and pages rows of the logged-in company. The three listing methods first check
 * FluxoOrcamento.Ativo; when it is true they return whatever classTblOrcamentoDados produces and
 * run none of their own SQL. Every method that runs its own SQL takes the connection from
 * mConexion.getConexionPostgreSQL while building the command and calls closeConexionPostgreSQL in
 * a finally block. Exclusion only sets fmaq_excluir to 1, and both restore methods set it back to
 * 0.
 */
using Npgsql;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Windows.Forms;

namespace LANLENOR
{
    class classTblOrcamento
    {

        /// <summary>
        /// This connection helper is shared by all methods of the instance. Each method fetches the
        /// connection while building its command and closes it in its finally block before
        /// returning.
        /// </summary>
        private  LANLENOR.BD.ConexionNpgsqlPostgreSQL mConexion;
        /// <summary>
        /// This is the data source used by consulta, consultaTotal and consultaPaginada while
        /// FluxoOrcamento.Ativo is true. One is created per classTblOrcamento instance.
        /// </summary>
        private classTblOrcamentoDados mDadosOrcamento = new classTblOrcamentoDados();
        /// <summary>
        /// consulta and consulta___ both use this result list and assign a new one at the start of
        /// each run. A list returned to a caller earlier is therefore not changed by a later call.
        /// </summary>
        List<LANLENOR.GetSetManagement.GetSetGlobal> vGetSetG;
        





        /// <summary>
        /// The connection helper is created once here and reused by every method. vGetSetG starts
        /// as an empty list, so it is not null even before any query runs.
        /// </summary>
        public classTblOrcamento()
        {
            mConexion = new LANLENOR.BD.ConexionNpgsqlPostgreSQL();
            vGetSetG = new List<LANLENOR.GetSetManagement.GetSetGlobal>();
        }




        /// <summary>
        /// Adds one grid row with values in this order: id_familia_maquina, fmaq_nome,
        /// fmaq_comentario, id_area_acesso, id_posto_acesso, id_grupo_acesso. The grid's columns
        /// must follow that order. Note that the posto id comes before the grupo id.
        /// </summary>
        public void AdicionarLinhaAoDataGridView(DataGridView dgvDatos, GetSetManagement.GetSetGlobal vGetSetGItem)
        {

            dgvDatos.Rows.Add(new object[] { vGetSetGItem.id_familia_maquina, vGetSetGItem.fmaq_nome, vGetSetGItem.fmaq_comentario, vGetSetGItem.id_area_acesso, vGetSetGItem.id_posto_acesso, vGetSetGItem.id_grupo_acesso });
        }



        /// <summary>
        /// Agregar un elemento a la base de datos.
        /// </summary>
        /// <param name="elementList"></param>
        /// <returns></returns>
        public bool agregar(LANLENOR.GetSetManagement.GetSetGlobal elementList)
        {

            // New rows start with fmaq_excluir 0 and fmaq_ativo 1. Value 0 of fmaq_excluir is what
            // fa_VerificaDuplicadoRegistroAtivo counts as active and what both restore methods
            // write back.
            int excluir = 0;
            int ativar = 1;
            // Only the name and the comment come from elementList. The owning user and company
            // come from gv.GlobalVariables at call time, so the row belongs to whoever is logged
            // in when agregar runs. The id column is not in the insert list.
            NpgsqlCommand npgsqlCommand = new NpgsqlCommand(@"INSERT INTO familia_maquina (fmaq_nome, fmaq_comentario, fmaq_excluir, fmaq_ativo, fmaq_fk_id_login_password, fmaq_fk_id_company) values (@fmaq_nome, @fmaq_comentario, @fmaq_excluir, @fmaq_ativo, @fmaq_fk_id_login_password, @fmaq_fk_id_company);", mConexion.getConexionPostgreSQL())
            {
                Parameters =
        {
            new NpgsqlParameter("@fmaq_nome", elementList.fmaq_nome),
            new NpgsqlParameter("@fmaq_comentario", elementList.fmaq_comentario),
            new NpgsqlParameter("@fmaq_excluir", excluir),
            new NpgsqlParameter("@fmaq_ativo", ativar),
            new NpgsqlParameter("@fmaq_fk_id_login_password", gv.GlobalVariables.idUsuarioLogado),
            new NpgsqlParameter("@fmaq_fk_id_company", gv.GlobalVariables.id_empresaUsuarioLogado)
        }
            };
            int rowsAffected;
            try
            {
                // Exceptions are not caught here. They reach the caller after the finally block
                // has closed the connection.
                rowsAffected = npgsqlCommand.ExecuteNonQuery();
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            // A single-row INSERT reports 1 row affected when it succeeds, so true means the row
            // was stored.
            if (rowsAffected > 0)
            {
                return true;
            }
            return false;
        }




        /// <summary>
        /// Alterar un registro existente en la base de datos.
        /// </summary>
        /// <param name="elementList"></param>
        /// <returns></returns>
        public bool alterar(LANLENOR.GetSetManagement.GetSetGlobal elementList)
        {
            // MessageBox.Show is modal, so the update below runs only after the user closes this
            // message.
            MessageBox.Show(Class.LanguageManager.T("") + elementList.fmaq_nome.ToString());
            // Only the name and the comment change, and the row is matched by id alone. ativo,
            // excluir, the owner and the company keep their values, and a row with fmaq_excluir 1
            // is updated as well.
            NpgsqlCommand npgsqlCommand = new NpgsqlCommand(" UPDATE familia_maquina SET fmaq_nome = @fmaq_nome, fmaq_comentario = @fmaq_comentario WHERE id_familia_maquina = @id_familia_maquina", mConexion.getConexionPostgreSQL())
            {
                Parameters =
        {
            new NpgsqlParameter("@id_familia_maquina", elementList.id_familia_maquina),
            new NpgsqlParameter("@fmaq_nome", elementList.fmaq_nome),
            new NpgsqlParameter("@fmaq_comentario", elementList.fmaq_comentario)
        }
            };
            int rowsAffected;
            try
            {
                rowsAffected = npgsqlCommand.ExecuteNonQuery();
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            // rowsAffected is 0 when no row has this id, which makes the method return false.
            // Database exceptions propagate to the caller.
            if (rowsAffected > 0)
            {
                return true;
            }
            return false;
        }









            /// <summary>
            /// Marcar un registro como excluido en la base de datos.
            /// </summary>
            /// <param name="elementList"></param>
            /// <returns></returns>
            public bool excluir(LANLENOR.GetSetManagement.GetSetGlobal elementList)
        {
            // This is a soft delete: the row stays in the table with fmaq_excluir 1, and
            // recuperarExcluidoRegistro can restore it later. fmaq_ativo is not touched.
            int excluir = 1;
            // The modal message blocks until the user closes it, and only then does the update
            // run.
            MessageBox.Show(Class.LanguageManager.T("mb_79194a921a"));
            NpgsqlCommand npgsqlCommand = new NpgsqlCommand(" UPDATE familia_maquina SET fmaq_excluir = @excluir WHERE id_familia_maquina = @id_familia_maquina", mConexion.getConexionPostgreSQL())
            {
                Parameters =
        {
            new NpgsqlParameter("@excluir", excluir),
            new NpgsqlParameter("@id_familia_maquina", elementList.id_familia_maquina)
        }
            };
            int rowsAffected;
            try
            {
                rowsAffected = npgsqlCommand.ExecuteNonQuery();
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            // Returns false only when no row has the id. Excluding a row that is already excluded
            // still returns true, because the row still matches.
            if (rowsAffected > 0)
            {
                return true;
            }
            return false;
        }



        // CONSULTA UN REGISTRO POR ID
        public LANLENOR.GetSetManagement.GetSetGlobal consultarRegistroPorId(int idRegistro)
        {
            // This stays null when no row has the id or when a NpgsqlException occurs, so a null
            // result does not tell those two cases apart.
            LANLENOR.GetSetManagement.GetSetGlobal registro = null;

            // The query does not filter on company or on fmaq_excluir, so excluded rows are
            // returned as well. A caller can read fmaq_excluir to tell whether the row is
            // excluded.
            string sql = @"SELECT
                                  familia_maquina.id_familia_maquina,
                                  familia_maquina.fmaq_nome,
                                  familia_maquina.fmaq_ativo,
                                  familia_maquina.fmaq_excluir
                                FROM familia_maquina
                                WHERE familia_maquina.id_familia_maquina = @id";

            NpgsqlDataReader reader = null;

            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(sql);
                cmd.Connection = mConexion.getConexionPostgreSQL();
                cmd.Parameters.AddWithValue("@id", idRegistro);
                reader = cmd.ExecuteReader();

                if (reader.Read())
                {
                    registro = new LANLENOR.GetSetManagement.GetSetGlobal();
                    registro.id_familia_maquina = reader.GetInt32(reader.GetOrdinal("id_familia_maquina"));
                    // A NULL name becomes an empty string. The two flag columns are read with
                    // GetInt32, so they must hold non-null integers.
                    registro.fmaq_nome = reader.IsDBNull(reader.GetOrdinal("fmaq_nome")) ? "" : reader.GetString(reader.GetOrdinal("fmaq_nome"));
                    registro.fmaq_ativo = reader.GetInt32(reader.GetOrdinal("fmaq_ativo"));
                    registro.fmaq_excluir = reader.GetInt32(reader.GetOrdinal("fmaq_excluir"));
                }
                reader.Close();
            }
            catch (NpgsqlException ex)
            {
                // Only NpgsqlException is caught. It is passed to Class.ErroHelper.Mostrar with a
                // message, and the method then returns null. Other exceptions, such as
                // InvalidCastException from GetInt32, propagate.
                Class.ErroHelper.Mostrar(ex, "Erro ao consultar registro");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return registro;
        }






        /// <summary>
        /// Verifica se existe um registro ATIVO (nao excluido) com o mesmo nome para esta empresa.
        /// </summary>
        public bool fa_VerificaDuplicadoRegistroAtivo(int idRegistroIgnorar, string nomeRegistro)
        {
            bool existe = false;

            // Counts rows of the logged-in company whose name equals the given one after both
            // sides pass through the database function f_norm_texto. Only rows with fmaq_excluir 0
            // are counted, so an excluded row never counts as a duplicate.
            string sql = @"SELECT COUNT(*)
                                FROM familia_maquina
                                WHERE f_norm_texto(familia_maquina.fmaq_nome) = f_norm_texto(@nome)
                                  AND familia_maquina.fmaq_fk_id_company = @idEmpresa
                                  AND familia_maquina.fmaq_excluir = 0";

            // With idRegistroIgnorar above 0, the row being edited is left out of the count, so
            // saving a record under its own name is not a duplicate. For example, editing id 7
            // named Torno with 7 ignored gives a count of 0 unless another active row has the same
            // name. Pass 0 or less when inserting.
            if (idRegistroIgnorar > 0)
            {
                sql += " AND familia_maquina.id_familia_maquina != @idIgnorar";
            }

            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(sql);
                cmd.Connection = mConexion.getConexionPostgreSQL();
                cmd.Parameters.AddWithValue("@nome", nomeRegistro);
                cmd.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                // The parameter is added under the same condition as the SQL fragment above, so
                // the placeholder and its value are always both present or both absent.
                if (idRegistroIgnorar > 0)
                {
                    cmd.Parameters.AddWithValue("@idIgnorar", idRegistroIgnorar);
                }

                // COUNT(*) returns one bigint value, which is converted here; any count above zero
                // means a duplicate exists.
                int contador = Convert.ToInt32(cmd.ExecuteScalar());
                existe = contador > 0;
            }
            catch (NpgsqlException ex)
            {
                // Only NpgsqlException is caught here; any other exception propagates to the
                // caller.
                Class.ErroHelper.Mostrar(ex, "Erro ao verificar duplicidade");
                existe = true; // Na duda, impede salvar duplicado
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return existe;
        }



        /// <summary>
        /// Marca um registro previamente excluido como ativo novamente (recupera).
        /// </summary>
        public bool recuperarExcluidoRegistro(int idRegistro)
        {
            bool sucesso = false;

            // Sets fmaq_excluir back to 0 without checking whether an active row already uses the
            // same name. Run fa_VerificaDuplicadoRegistroAtivo first if names must stay unique, or
            // use recuperarExcluidoComNovoNomeRegistro. The row is matched by id only, so the call
            // also succeeds on a row that is already active.
            string sql = @"UPDATE familia_maquina
                              SET fmaq_excluir = 0
                              WHERE id_familia_maquina = @id;";

            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(sql, mConexion.getConexionPostgreSQL());
                cmd.Parameters.AddWithValue("@id", idRegistro);
                // True only when a row with this id exists. A NpgsqlException is reported and
                // leaves the result false.
                sucesso = cmd.ExecuteNonQuery() > 0;
            }
            catch (NpgsqlException ex)
            {
                Class.ErroHelper.Mostrar(ex, "Erro ao recuperar registro excluido");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return sucesso;
        }

        /// <summary>
        /// Recuperar un registro excluido cambiando su nombre.
        /// </summary>
        /// <param name="idRegistro">ID del registro excluido</param>
        /// <param name="novoNome">Nombre nuevo sin conflicto</param>
        /// <returns>true si se recupero</returns>
        public bool recuperarExcluidoComNovoNomeRegistro(int idRegistro, string novoNome)
        {
            bool sucesso = false;

            // Restores and renames in a single UPDATE, so the row never becomes active under its
            // old name. This method does not check whether novoNome is unique.
            string sql = @"UPDATE familia_maquina
                              SET fmaq_excluir = 0,
                                  fmaq_nome = @novoNome
                              WHERE id_familia_maquina = @id;";

            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(sql, mConexion.getConexionPostgreSQL());
                cmd.Parameters.AddWithValue("@novoNome", novoNome);
                cmd.Parameters.AddWithValue("@id", idRegistro);
                // Returns false both when no row has the id and when a NpgsqlException occurs.
                sucesso = cmd.ExecuteNonQuery() > 0;
            }
            catch (NpgsqlException ex)
            {
                Class.ErroHelper.Mostrar(ex, "Erro ao recuperar registro con nuevo nombre");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return sucesso;
        }

        /// <summary>
        /// Consultar un registro en la base de datos.
        /// </summary>
        /// <param name="filtro"></param>
        /// <returns></returns>
        public List<LANLENOR.GetSetManagement.GetSetGlobal> consulta(string filtro)
        {
            // With the budget flow switched on, the whole result comes from
            // classTblOrcamentoDados, none of the SQL below runs, and vGetSetG keeps its previous
            // list.
            if (FluxoOrcamento.Ativo) return mDadosOrcamento.consulta(filtro);

            int excluir = 0;
            int ativar = 1;
            // A new list is created on each run. If an error occurs partway, the rows read before
            // it stay in this list and are returned.
            vGetSetG = new List<LANLENOR.GetSetManagement.GetSetGlobal>();
            // The inner joins require each familia_maquina row to have an owning login_password
            // whose area, grupo and posto rows exist. Rows missing any of these are not listed. No
            // condition on fmaq_excluir or fmaq_ativo is applied, so excluded and inactive rows
            // appear too.
            string _select = @"SELECT
                                  login_password.id_login_password,
                                  familia_maquina.id_familia_maquina,
                                  familia_maquina.fmaq_nome,
                                  familia_maquina.fmaq_comentario,
                                  familia_maquina.fmaq_excluir,
                                  familia_maquina.fmaq_ativo,
                                  familia_maquina.fmaq_fk_id_login_password,
                                  familia_maquina.fmaq_fk_id_company,
                                  area_acesso.id_area_acesso,
                                  area_acesso.aa_nome,   
                                  grupo_acesso.id_grupo_acesso,
                                  grupo_acesso.ga_nome,
                                  posto_acesso.pa_nome,
                                  posto_acesso.id_posto_acesso                                  
                                FROM login_password
                                  INNER JOIN familia_maquina ON familia_maquina.fmaq_fk_id_login_password = login_password.id_login_password
                                  INNER JOIN area_acesso ON login_password.lp_fk_id_area_acesso = area_acesso.id_area_acesso
                                  INNER JOIN grupo_acesso ON login_password.lp_fk_id_grupo_acesso = grupo_acesso.id_grupo_acesso
                                  INNER JOIN posto_acesso ON login_password.lp_fk_id_posto_acesso = posto_acesso.id_posto_acesso";

            
            NpgsqlDataReader reader = null;

            try
            {
                // Agregar condición de filtrado en la consulta si el filtro no es vacio
                if (filtro != "")
                {
                    // A non-empty filter is matched with LIKE against the id as text, the name and
                    // the comment. For example, filtro 12 matches ids 12 and 312 and any name or
                    // comment containing 12. Both branches restrict rows to the logged-in company
                    // and order them with the highest id first.
                    _select += @" WHERE
                                 (CAST(familia_maquina.id_familia_maquina AS TEXT) LIKE @filtro OR familia_maquina.fmaq_nome LIKE @filtro OR familia_maquina.fmaq_comentario LIKE @filtro) 
                                 AND familia_maquina.fmaq_fk_id_company = @idEmpresa
                                 ORDER BY familia_maquina.id_familia_maquina DESC";
                }
                else
                {
                    _select += @" WHERE familia_maquina.fmaq_fk_id_company = @idEmpresa
                                    ORDER BY familia_maquina.id_familia_maquina DESC";
                }

                NpgsqlCommand cmd = new NpgsqlCommand(_select)
                {
                    Connection = mConexion.getConexionPostgreSQL()
                };
                // The filter is wrapped as %filtro% so it matches anywhere in the text. A % or _
                // typed by the user keeps its LIKE wildcard meaning.
                cmd.Parameters.AddWithValue("@filtro", "%" + filtro + "%");
                cmd.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                cmd.Parameters.AddWithValue("@excluir", excluir);
                cmd.Parameters.AddWithValue("@ativar", ativar);
                reader = cmd.ExecuteReader();

                while (reader.Read())
                {
                    LANLENOR.GetSetManagement.GetSetGlobal registro = new LANLENOR.GetSetManagement.GetSetGlobal();
                    registro.id_familia_maquina = reader.GetInt32(reader.GetOrdinal("id_familia_maquina"));
                    registro.fmaq_nome = reader.GetString(reader.GetOrdinal("fmaq_nome"));
                    // A NULL comment becomes an empty string. Only the ids of area, grupo and
                    // posto are copied; the selected names aa_nome, ga_nome and pa_nome are left
                    // out of the record.
                    registro.fmaq_comentario = reader.IsDBNull(reader.GetOrdinal("fmaq_comentario")) ? "" : reader.GetString(reader.GetOrdinal("fmaq_comentario"));
                    registro.fmaq_excluir = reader.GetInt32(reader.GetOrdinal("fmaq_excluir"));
                    registro.fmaq_ativo = reader.GetInt32(reader.GetOrdinal("fmaq_ativo"));
                    registro.id_area_acesso = reader.GetInt32(reader.GetOrdinal("id_area_acesso"));
                    registro.id_grupo_acesso = reader.GetInt32(reader.GetOrdinal("id_grupo_acesso"));
                    registro.id_posto_acesso = reader.GetInt32(reader.GetOrdinal("id_posto_acesso"));
                    vGetSetG.Add(registro);
                }
                reader.Close();
                // The return happens inside try, and the finally block still closes the connection
                // before the caller gets the list.
                return vGetSetG;
            }
            catch (NpgsqlException ex)
            {
                // A database error is reported and the rows collected before it are returned. An
                // empty list therefore does not by itself mean that no rows exist.
                Class.ErroHelper.Mostrar(ex);
                return vGetSetG;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

        }






        /// <summary>
        /// Conta o total de registros com filtro.
        /// </summary>
        public int consultaTotal(string filtro)
        {
            // Uses the same switch as consulta, so the count and the list come from the same
            // source as long as FluxoOrcamento.Ativo does not change between the two calls.
            if (FluxoOrcamento.Ativo) return mDadosOrcamento.consultaTotal(filtro);

            int excluir = 0;
            int ativar = 1;
            int total = 0;

            // Uses the same joins and WHERE conditions as consulta and consultaPaginada, without
            // ORDER BY, so the total equals the number of rows those methods can return for the
            // same filter. Keep all three in step when editing any of them.
            string _select = @"SELECT COUNT(*)
                                FROM login_password
                                  INNER JOIN familia_maquina ON familia_maquina.fmaq_fk_id_login_password = login_password.id_login_password
                                  INNER JOIN area_acesso ON login_password.lp_fk_id_area_acesso = area_acesso.id_area_acesso
                                  INNER JOIN grupo_acesso ON login_password.lp_fk_id_grupo_acesso = grupo_acesso.id_grupo_acesso
                                  INNER JOIN posto_acesso ON login_password.lp_fk_id_posto_acesso = posto_acesso.id_posto_acesso";
            try
            {
                if (filtro != "")
                {
                    _select += @" WHERE
                                 (CAST(familia_maquina.id_familia_maquina AS TEXT) LIKE @filtro OR familia_maquina.fmaq_nome LIKE @filtro OR familia_maquina.fmaq_comentario LIKE @filtro)
                                 AND familia_maquina.fmaq_fk_id_company = @idEmpresa";
                }
                else
                {
                    _select += @" WHERE familia_maquina.fmaq_fk_id_company = @idEmpresa";
                }

                NpgsqlCommand cmd = new NpgsqlCommand(_select)
                {
                    Connection = mConexion.getConexionPostgreSQL()
                };
                cmd.Parameters.AddWithValue("@filtro", "%" + filtro + "%");
                cmd.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                cmd.Parameters.AddWithValue("@excluir", excluir);
                cmd.Parameters.AddWithValue("@ativar", ativar);

                object result = cmd.ExecuteScalar();
                // total stays 0 when the scalar is null or DBNull and when a NpgsqlException is
                // caught.
                if (result != null && result != DBNull.Value)
                {
                    total = Convert.ToInt32(result);
                }
            }
            catch (NpgsqlException ex)
            {
                Class.ErroHelper.Mostrar(ex);
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return total;
        }

        /// <summary>
        /// Consulta paginada con LIMIT y OFFSET.
        /// </summary>
        public List<LANLENOR.GetSetManagement.GetSetGlobal> consultaPaginada(string filtro, int limit, int offset)
        {
            // When the budget flow is on, paging is fully delegated, and limit and offset are
            // passed through unchanged.
            if (FluxoOrcamento.Ativo) return mDadosOrcamento.consultaPaginada(filtro, limit, offset);

            int excluir = 0;
            int ativar = 1;

            List<LANLENOR.GetSetManagement.GetSetGlobal> lista = new List<LANLENOR.GetSetManagement.GetSetGlobal>();

            // Uses the same columns and joins as consulta. The fixed ORDER BY on id, highest
            // first, is what OFFSET paging relies on to cut the rows into consecutive pages.
            string _select = @"SELECT
                                  login_password.id_login_password,
                                  familia_maquina.id_familia_maquina,
                                  familia_maquina.fmaq_nome,
                                  familia_maquina.fmaq_comentario,
                                  familia_maquina.fmaq_excluir,
                                  familia_maquina.fmaq_ativo,
                                  familia_maquina.fmaq_fk_id_login_password,
                                  familia_maquina.fmaq_fk_id_company,
                                  area_acesso.id_area_acesso,
                                  area_acesso.aa_nome,   
                                  grupo_acesso.id_grupo_acesso,
                                  grupo_acesso.ga_nome,
                                  posto_acesso.pa_nome,
                                  posto_acesso.id_posto_acesso                                  
                                FROM login_password
                                  INNER JOIN familia_maquina ON familia_maquina.fmaq_fk_id_login_password = login_password.id_login_password
                                  INNER JOIN area_acesso ON login_password.lp_fk_id_area_acesso = area_acesso.id_area_acesso
                                  INNER JOIN grupo_acesso ON login_password.lp_fk_id_grupo_acesso = grupo_acesso.id_grupo_acesso
                                  INNER JOIN posto_acesso ON login_password.lp_fk_id_posto_acesso = posto_acesso.id_posto_acesso";

            NpgsqlDataReader reader = null;

            try
            {
                if (filtro != "")
                {
                    _select += @" WHERE
                                 (CAST(familia_maquina.id_familia_maquina AS TEXT) LIKE @filtro OR familia_maquina.fmaq_nome LIKE @filtro OR familia_maquina.fmaq_comentario LIKE @filtro) 
                                 AND familia_maquina.fmaq_fk_id_company = @idEmpresa
                                 ORDER BY familia_maquina.id_familia_maquina DESC";
                }
                else
                {
                    _select += @" WHERE familia_maquina.fmaq_fk_id_company = @idEmpresa
                                    ORDER BY familia_maquina.id_familia_maquina DESC";
                }

                // LIMIT and OFFSET come after ORDER BY. For example, limit 20 with offset 40
                // returns the 41st to 60th rows, which is page 3 at 20 rows per page. A negative
                // limit or offset makes PostgreSQL raise an error, which is caught here and gives
                // an empty list.
                _select += " LIMIT @limit OFFSET @offset";

                NpgsqlCommand cmd = new NpgsqlCommand(_select)
                {
                    Connection = mConexion.getConexionPostgreSQL()
                };
                cmd.Parameters.AddWithValue("@filtro", "%" + filtro + "%");
                cmd.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                cmd.Parameters.AddWithValue("@excluir", excluir);
                cmd.Parameters.AddWithValue("@ativar", ativar);
                cmd.Parameters.AddWithValue("@limit", limit);
                cmd.Parameters.AddWithValue("@offset", offset);
                reader = cmd.ExecuteReader();

                while (reader.Read())
                {
                    LANLENOR.GetSetManagement.GetSetGlobal registro = new LANLENOR.GetSetManagement.GetSetGlobal();
                    registro.id_familia_maquina = reader.GetInt32(reader.GetOrdinal("id_familia_maquina"));
                    registro.fmaq_nome = reader.GetString(reader.GetOrdinal("fmaq_nome"));
                    registro.fmaq_comentario = reader.IsDBNull(reader.GetOrdinal("fmaq_comentario")) ? "" : reader.GetString(reader.GetOrdinal("fmaq_comentario"));
                    registro.fmaq_excluir = reader.GetInt32(reader.GetOrdinal("fmaq_excluir"));
                    registro.fmaq_ativo = reader.GetInt32(reader.GetOrdinal("fmaq_ativo"));
                    registro.id_area_acesso = reader.GetInt32(reader.GetOrdinal("id_area_acesso"));
                    registro.id_grupo_acesso = reader.GetInt32(reader.GetOrdinal("id_grupo_acesso"));
                    registro.id_posto_acesso = reader.GetInt32(reader.GetOrdinal("id_posto_acesso"));
                    lista.Add(registro);
                }
                reader.Close();
            }
            catch (NpgsqlException ex)
            {
                Class.ErroHelper.Mostrar(ex);
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            // Unlike consulta, this list is local, and vGetSetG is not touched.
            return lista;
        }







        /// <summary>
        /// Consultar un registro en la base de datos.
        /// </summary>
        /// <param name="filtro"></param>
        /// <returns></returns>
        public List<LANLENOR.GetSetManagement.GetSetGlobal> consulta___(string filtro)
        {
            // FluxoOrcamento.Ativo is not checked here, so this method always queries the tables.
            // It fills only the id, name, comment and the two flags.
            int excluir = 0;
            int ativar = 1;
            vGetSetG = new List<LANLENOR.GetSetManagement.GetSetGlobal>();
            string _select = @"SELECT
                                  login_password.id_login_password,
                                  familia_maquina.id_familia_maquina,
                                  familia_maquina.fmaq_nome,
                                  familia_maquina.fmaq_comentario,
                                  familia_maquina.fmaq_excluir,
                                  familia_maquina.fmaq_ativo,
                                  familia_maquina.fmaq_fk_id_login_password,
                                  familia_maquina.fmaq_fk_id_company,
                                  area_acesso.id_area_acesso,
                                  area_acesso.aa_nome,   
                                  grupo_acesso.id_grupo_acesso,
                                  grupo_acesso.ga_nome,
                                  posto_acesso.pa_nome,
                                  posto_acesso.id_posto_acesso                                  
                                FROM login_password
                                  INNER JOIN familia_maquina ON familia_maquina.fmaq_fk_id_login_password = login_password.id_login_password
                                  INNER JOIN area_acesso ON login_password.lp_fk_id_area_acesso = area_acesso.id_area_acesso
                                  INNER JOIN grupo_acesso ON login_password.lp_fk_id_grupo_acesso = grupo_acesso.id_grupo_acesso
                                  INNER JOIN posto_acesso ON login_password.lp_fk_id_posto_acesso = posto_acesso.id_posto_acesso";
                                
            
            NpgsqlDataReader reader = null;

            try
            {


                // Agregar condición de filtrado en la consulta si el filtro no es vacio
                if (filtro != "")
                {
                    _select += " WHERE  (company.id_company LIKE @filtro OR AND familia_maquina.fmaq_ativo LIKE @filtro) " +
                        " company.id_company = '" + gv.GlobalVariables.id_empresaUsuarioLogado.ToString() + "' AND familia_maquina.fmaq_ativo = @ativar " +
                      " AND familia_maquina.fmaq_excluir = @excluir ORDER BY familia_maquina.id_familia_maquina DESC ";
                }
                else
                {
                    // With an empty filter, only rows of the company with fmaq_excluir 0 and
                    // fmaq_ativo 1 are listed. consulta applies no condition on these flags.
                    _select += $@" WHERE familia_maquina.fmaq_fk_id_company = {gv.GlobalVariables.id_empresaUsuarioLogado}
                                    AND familia_maquina.fmaq_excluir = {excluir}
                                    AND familia_maquina.fmaq_ativo = {ativar}
                                    ORDER BY familia_maquina.id_familia_maquina DESC";
                }

                reader = new NpgsqlCommand(_select)
                {
                    Connection = mConexion.getConexionPostgreSQL(),
                    Parameters =
                        {
                            new NpgsqlParameter("@excluir", excluir),
                            new NpgsqlParameter("@ativar", ativar),
                            new NpgsqlParameter("@filtro", "%" + filtro + "%")
                        }
                }.ExecuteReader();

                while (reader.Read())
                {
                    LANLENOR.GetSetManagement.GetSetGlobal registro = new LANLENOR.GetSetManagement.GetSetGlobal();
                    registro.id_familia_maquina = reader.GetInt32(reader.GetOrdinal("id_familia_maquina"));
                    registro.fmaq_nome = reader.GetString(reader.GetOrdinal("fmaq_nome"));
                    registro.fmaq_comentario = reader.GetString(reader.GetOrdinal("fmaq_comentario"));
                    registro.fmaq_excluir = reader.GetInt32(reader.GetOrdinal("fmaq_excluir"));
                    registro.fmaq_ativo = reader.GetInt32(reader.GetOrdinal("fmaq_ativo"));
                    vGetSetG.Add(registro);
                }
                reader.Close();
                // Returns the shared vGetSetG, which replaces any list that consulta stored there
                // earlier.
                return vGetSetG;
            }
            catch (NpgsqlException ex)
            {
                Class.ErroHelper.Mostrar(ex);
                return vGetSetG;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

        }




        

    }
}
