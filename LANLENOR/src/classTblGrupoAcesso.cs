/*
 * Reads and writes access-group rows in the PostgreSQL table grupo_acesso and their linked
 * role_permissao_sistema rows, with most statements scoped to the company id in
 * gv.GlobalVariables.id_empresaUsuarioLogado. Each public method gets its connection from the
 * ConexionNpgsqlPostgreSQL in mConexion, runs one parameterized command and closes the connection
 * in a finally block, so calls stand alone and need no set order. Groups can be soft-deleted by
 * setting ga_excluir to 1 or removed with a DELETE, and other methods restore soft-deleted groups
 * or flag and unflag their permission rows. Listing comes as a full list, a count, or LIMIT/OFFSET
 * pages whose running command another caller can cancel.
 */
using LANLENOR.BD;
using LANLENOR.GetSetManagement;
using Npgsql;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using LANLENOR.Class;

namespace LANLENOR
{
    /// <summary>
    /// Keeps no state between calls apart from the last list built by consulta and the page command
    /// now running. Every method reads the company id from the global when it is called.
    /// </summary>
    internal class classTblGrupoAcesso
    {
        /// <summary>
        /// Supplies the connection for every command, and each method closes it again in its
        /// finally block.
        /// </summary>
        private ConexionNpgsqlPostgreSQL mConexion; // Variável de instância
        /// <summary>
        /// Replaced by a new list at the start of each consulta call and then returned, so a caller
        /// that holds an earlier result keeps its own list.
        /// </summary>
        private List<LANLENOR.GetSetManagement.GetSetGlobal> vGetSetG;
        /// <summary>
        /// Set just before the page query starts and cleared in its finally, so it is non-null only
        /// while that query runs. Because it is volatile, the thread that calls
        /// CancelarConsultaPaginadaAtual sees the latest write.
        /// </summary>
        private volatile NpgsqlCommand _comandoPaginadoAtual;
        /// <summary>
        /// Creates the connection helper and an empty list. No database work happens here.
        /// </summary>
        public classTblGrupoAcesso()
        {
            // Inicialização no construtor
            mConexion = new ConexionNpgsqlPostgreSQL();
            vGetSetG = new List<LANLENOR.GetSetManagement.GetSetGlobal>();
        }

        /// <summary>
        /// Asks the server to stop the page query now running in consultaGetSetGlobalPaginadoStr.
        /// When none is running the field is null and nothing happens. A cancelled query ends in
        /// that method's 57014 catch, which returns the rows read before the cancel.
        /// </summary>
        public void CancelarConsultaPaginadaAtual()
        {
            try
            {
                // Reading the field once means the null check and Cancel act on the same command,
                // even if the query finishes and clears the field in between.
                NpgsqlCommand comandoAtual = _comandoPaginadoAtual;
                if (comandoAtual != null)
                {
                    comandoAtual.Cancel();
                }
            }
            catch (Exception ex)
            {
                // Any exception from Cancel is only written to the console, so this method never
                // throws.
                Console.WriteLine("Cancelamento de consulta paginada ignorado: " + ex.Message);
            }
        }

        //Consulta se ja existe validando para não duplicar
        public bool fa_verificaDuplicadoGrupoAcesso(string valor)
        {
            // Returns true when a row of the current company has a name equal to valor after both
            // sides go through the database function f_norm_texto. Soft-deleted rows count as
            // well, unlike in fa_VerificaDuplicadoGrupoAcessoAtivo.
            bool vExiste = false;
            NpgsqlCommand cmd = new NpgsqlCommand("SELECT COUNT(*) FROM grupo_acesso " +
                                                  "WHERE f_norm_texto(ga_nome) = f_norm_texto(@valor)" +
                                                  " AND ga_fk_id_company = @idEmpresaDuplicado", mConexion.getConexionPostgreSQL());
            cmd.Parameters.Add(new NpgsqlParameter("@valor", valor));
            cmd.Parameters.AddWithValue("@idEmpresaDuplicado", gv.GlobalVariables.id_empresaUsuarioLogado);

            try
            {
                // Usamos ExecuteScalar para pegar o primeiro valor do primeiro resultado retornado pela consulta
                object resultado = cmd.ExecuteScalar();
                // COUNT(*) returns one number. For example, two matching rows give 2 > 0, which is
                // true, while 0 leaves vExiste false.
                if (resultado != null && resultado != DBNull.Value && Convert.ToInt32(resultado) > 0)
                {
                    vExiste = true;
                }
            }

            catch (NpgsqlException ex)
            {
                // The error is shown and swallowed, so a failed check reads as "no duplicate" and
                // returns false.
                LANLENOR.Class.ErroHelper.Mostrar(ex, "Erro ao verificar valor no banco de dados");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            return vExiste;
        }

        /// <summary>
        /// Inserts a new group as active (ga_ativo 1) and not deleted (ga_excluir 0), stamped with
        /// the logged user id and company id from the globals. Returns true when a row was
        /// inserted. There is no catch, so an NpgsqlException reaches the caller after the finally
        /// closes the connection. No name check happens here.
        /// </summary>
        public bool agregar(GetSetGlobal elementList)
        {
            int vExcluir = 0;
            int vAtivo = 1;
            String vComando =
                "INSERT INTO grupo_acesso ( ga_nome, ga_comentario, ga_ativo, ga_excluir, ga_fk_id_login_password, ga_fk_id_company ) " +
                "values (@ga_nome, @ga_comentario, @ga_ativo, @ga_excluir, @ga_fk_id_login_password, @ga_fk_id_company)";
            bool vRetorno;
            NpgsqlCommand vSql = new NpgsqlCommand(vComando, mConexion.getConexionPostgreSQL());
            vSql.Parameters.Add(new NpgsqlParameter("@ga_nome", elementList.ga_nome));
            vSql.Parameters.Add(new NpgsqlParameter("@ga_comentario", elementList.ga_comentario));
            vSql.Parameters.Add(new NpgsqlParameter("@ga_ativo", vAtivo));
            vSql.Parameters.Add(new NpgsqlParameter("@ga_excluir", vExcluir));
            vSql.Parameters.Add(new NpgsqlParameter("@ga_fk_id_login_password", gv.GlobalVariables.idUsuarioLogado));
            vSql.Parameters.Add(new NpgsqlParameter("@ga_fk_id_company", gv.GlobalVariables.id_empresaUsuarioLogado));

            try
            {
                vRetorno = vSql.ExecuteNonQuery() > 0;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            return vRetorno;

        }

        /// <summary>
        /// Updates only the name and comment and leaves ga_ativo and ga_excluir as they are.
        /// Because of the company condition, an id belonging to another company matches no row and
        /// the method returns false. Exceptions go to the caller once the connection is closed.
        /// </summary>
        public bool alterar(GetSetGlobal elementList)
        {
            String vComando =
                " UPDATE grupo_acesso SET ga_nome = @ga_nome, ga_comentario = @ga_comentario " +
                " WHERE id_grupo_acesso = @id_grupo_acesso" +
                " AND ga_fk_id_company = @idEmpresaLogada";

            NpgsqlCommand vSql = new NpgsqlCommand(vComando, mConexion.getConexionPostgreSQL());
            vSql.Parameters.Add(new NpgsqlParameter("@id_grupo_acesso", elementList.id_grupo_acesso));
            vSql.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
            vSql.Parameters.Add(new NpgsqlParameter("@ga_nome", elementList.ga_nome));
            vSql.Parameters.Add(new NpgsqlParameter("@ga_comentario", elementList.ga_comentario));
            try
            {
                // Returning from inside the try still runs the finally, so the connection is
                // closed before the value reaches the caller.
                return vSql.ExecuteNonQuery() > 0;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
        }

        //excluir
        public bool excluir___(GetSetGlobal elementList)
        {
            // Marks the row with ga_excluir = 1 after showing a localized message. MessageBox.Show
            // is modal, so the update runs only after the user closes the box.
            int vExclui = 1;

            MessageBox.Show(LanguageManager.T("mb_79194a921a"));

            String vComando =
                " UPDATE grupo_acesso SET ga_excluir = @ga_excluir WHERE id_grupo_acesso = @id_grupo_acesso";


            try
            {
            // The command is built inline, with an initializer holding both parameters. It runs
            // once, and its affected-row count is compared with zero.
            return new NpgsqlCommand(vComando, mConexion.getConexionPostgreSQL()) { Parameters = { new NpgsqlParameter("@ga_excluir", vExclui), new NpgsqlParameter("@id_grupo_acesso", elementList.id_grupo_acesso) } }.
                ExecuteNonQuery() > 0;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
        }
        /// <summary>
        /// Returns true when the group belongs to the current company and has ga_ref_admin equal to
        /// 1. COALESCE turns a null ga_ref_admin into 0, so such a row is not reserved, and a group
        /// of another company also gives false.
        /// </summary>
        public bool f_EhGrupoReservadoAdministrador(int idGrupoAcesso)
        {
            bool reservado = false;
            string sql = "SELECT COUNT(*) FROM grupo_acesso " +
                         "WHERE id_grupo_acesso = @id " +
                         "AND ga_fk_id_company = @idEmpresaLogada " +
                         "AND COALESCE(ga_ref_admin, 0) = 1";

            try
            {
                NpgsqlCommand vSql = new NpgsqlCommand(sql, mConexion.getConexionPostgreSQL()) { Parameters = { new NpgsqlParameter("@id", idGrupoAcesso) } };
                vSql.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                reservado = Convert.ToInt32(vSql.ExecuteScalar()) > 0;
            }
            catch (NpgsqlException ex)
            {
                LANLENOR.Class.ErroHelper.Mostrar(ex, "Erro ao verificar grupo reservado do administrador");
                // A failed check counts as reserved, so excluir and excluirPermanente stop with
                // their warning instead of deleting a group whose status is unknown.
                reservado = true;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return reservado;
        }
        /// <summary>
        /// Soft-deletes a group of the current company by setting ga_excluir to 1, returning true
        /// only if a row changed. Id 1 and admin-reserved groups get a warning and false before any
        /// update. Permission rows in role_permissao_sistema are not touched here;
        /// AlteraLinhasPorIdGrupoAcessoPermissaoSistemaExcluirRole flags them in a separate call.
        /// </summary>
        public bool excluir(GetSetGlobal elementList)
        {
            int vExclui = 1;
            bool vRetorno = false;
            NpgsqlConnection vConn = null;

            // Id 1 is refused by its value alone, before any database check, so its ga_ref_admin
            // value and company do not matter.
            if (elementList.id_grupo_acesso == 1)
            {
                MessageBox.Show(LanguageManager.T("mb_59c05528a0"), "SIA", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            if (f_EhGrupoReservadoAdministrador(elementList.id_grupo_acesso))
            {
                MessageBox.Show(LanguageManager.T("mb_59c05528a0"), "SIA", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            // This message box only has an OK button and is modal, so the UPDATE waits until it is
            // dismissed and then always runs.
            MessageBox.Show(LanguageManager.T("mb_124334ecfb"));

            string vComando = "UPDATE grupo_acesso SET ga_excluir = @ga_excluir WHERE id_grupo_acesso = @id_grupo_acesso" +
                              " AND ga_fk_id_company = @idEmpresaLogada";
            try
            {
                vConn = mConexion.getConexionPostgreSQL();
                using (var vSql = new NpgsqlCommand(vComando, vConn))
                {
                    vSql.Parameters.Add(new NpgsqlParameter("@ga_excluir", vExclui));
                    vSql.Parameters.Add(new NpgsqlParameter("@id_grupo_acesso", elementList.id_grupo_acesso));
                    vSql.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                    vRetorno = vSql.ExecuteNonQuery() > 0;
                }
            }
            catch (NpgsqlException vErro)
            {
                LANLENOR.Class.ErroHelper.Mostrar(vErro, "Erro ao excluir elemento no banco de dados");
            }
            finally
            {
                // vConn stays null if getConexionPostgreSQL threw, and then the close call is
                // skipped.
                if (vConn != null)
                {
                    mConexion.closeConexionPostgreSQL();
                }
            }

            return vRetorno;
        }

        /// <summary>
        /// Deletes the row outright, with the same two guards as excluir for id 1 and
        /// admin-reserved groups. No message is shown before the DELETE.
        /// ExcluirLinhasPorIdGrupoAcessoPermissaoSistema removes the linked permission rows in its
        /// own call.
        /// </summary>
        public bool excluirPermanente(GetSetGlobal elementList)
        {
            bool vRetorno = false;
            NpgsqlConnection vConn = null;

            if (elementList.id_grupo_acesso == 1)
            {
                MessageBox.Show(LanguageManager.T("mb_59c05528a0"), "SIA", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            if (f_EhGrupoReservadoAdministrador(elementList.id_grupo_acesso))
            {
                MessageBox.Show(LanguageManager.T("mb_59c05528a0"), "SIA", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            string vComando = "DELETE FROM grupo_acesso WHERE id_grupo_acesso = @id_grupo_acesso AND ga_fk_id_company = @idEmpresaLogada";

            try
            {
                vConn = mConexion.getConexionPostgreSQL();
                using (var vSql = new NpgsqlCommand(vComando, vConn))
                {
                    vSql.Parameters.Add(new NpgsqlParameter("@id_grupo_acesso", elementList.id_grupo_acesso));
                    vSql.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                    // True only when a row matched both the id and the company. A group that is
                    // already gone gives false without an error.
                    vRetorno = vSql.ExecuteNonQuery() > 0;
                }
            }
            catch (NpgsqlException vErro)
            {
                LANLENOR.Class.ErroHelper.Mostrar(vErro, "Erro ao excluir permanentemente o elemento no banco de dados");
            }
            finally
            {
                if (vConn != null)
                {
                    mConexion.closeConexionPostgreSQL();
                }
            }

            return vRetorno;
        }

        /// <summary>
        /// Sets rps_excluir_role to 1 on every role_permissao_sistema row of the group in the
        /// current company. Returns false both when no row matched and when the update failed, so
        /// the caller cannot tell these cases apart.
        /// </summary>
        public bool AlteraLinhasPorIdGrupoAcessoPermissaoSistemaExcluirRole(int idGrupoAcesso)
        {
            bool vRetorno = false;
            string vComando = "UPDATE role_permissao_sistema SET rps_excluir_role = 1 WHERE rps_id_grupo_acesso = @idGrupoAcesso AND rps_id_company = @idEmpresaLogada";
            NpgsqlConnection vConn = null;

            try
            {
                vConn = mConexion.getConexionPostgreSQL();
                using (var vSql = new NpgsqlCommand(vComando, vConn))
                {
                    vSql.Parameters.AddWithValue("@idGrupoAcesso", idGrupoAcesso);
                    vSql.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                    vRetorno = vSql.ExecuteNonQuery() > 0;
                }
            }
            catch (NpgsqlException vErro)
            {
                LANLENOR.Class.ErroHelper.Mostrar(vErro, "Erro ao atualizar o estado no banco de dados");
            }
            finally
            {
                if (vConn != null)
                {
                    mConexion.closeConexionPostgreSQL();
                }
            }

            return vRetorno;
        }

        /// <summary>
        /// Sets rps_excluir_role back to 0 on the group's permission rows. Unlike the flagging
        /// method it returns true whenever the statement runs, and false only after a database
        /// error.
        /// </summary>
        public bool RecuperaLinhasPorIdGrupoAcessoPermissaoSistemaRecuperarRole(int idGrupoAcesso)
        {
            bool vRetorno = false;
            string vComando = "UPDATE role_permissao_sistema SET rps_excluir_role = 0 WHERE rps_id_grupo_acesso = @idGrupoAcesso AND rps_id_company = @idEmpresaLogada";
            NpgsqlConnection vConn = null;

            try
            {
                vConn = mConexion.getConexionPostgreSQL();
                using (var vSql = new NpgsqlCommand(vComando, vConn))
                {
                    vSql.Parameters.AddWithValue("@idGrupoAcesso", idGrupoAcesso);
                    vSql.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                    vSql.ExecuteNonQuery();
                    // The affected-row count is ignored, so a group with zero permission rows
                    // still returns true.
                    vRetorno = true;
                }
            }
            catch (NpgsqlException vErro)
            {
                LANLENOR.Class.ErroHelper.Mostrar(vErro, "Erro ao restaurar permissoes del grupo de acceso");
            }
            finally
            {
                if (vConn != null)
                {
                    mConexion.closeConexionPostgreSQL();
                }
            }

            return vRetorno;
        }

        /// <summary>
        /// Loads the id, name, ga_ativo and ga_excluir of one group of the current company. Returns
        /// null when no row matches or the query fails. Only the first row is read, and
        /// ga_comentario and the other fields of the returned object are left unset.
        /// </summary>
        public GetSetGlobal consultarGrupoAcessoPorId(int idGrupoAcesso)
        {
            GetSetGlobal vRetorno = null;
            string vComando = "SELECT" +
                              "  grupo_acesso.id_grupo_acesso," +
                              "  grupo_acesso.ga_nome," +
                              "  grupo_acesso.ga_ativo," +
                              "  grupo_acesso.ga_excluir" +
                              " FROM grupo_acesso" +
                              " WHERE grupo_acesso.id_grupo_acesso = @id" +
                              "   AND grupo_acesso.ga_fk_id_company = @idEmpresaLogada";
            NpgsqlDataReader vData = null;

            try
            {
                NpgsqlCommand vReader = new NpgsqlCommand(vComando)
                {
                    Connection = mConexion.getConexionPostgreSQL()
                };
                vReader.Parameters.AddWithValue("@id", idGrupoAcesso);
                vReader.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                vData = vReader.ExecuteReader();
                if (vData.Read())
                {
                    vRetorno = new GetSetGlobal();
                    vRetorno.id_grupo_acesso = vData.GetInt32(vData.GetOrdinal("id_grupo_acesso"));
                    // A null name becomes "", while ga_ativo and ga_excluir are read with no null
                    // guard.
                    vRetorno.ga_nome = vData.IsDBNull(vData.GetOrdinal("ga_nome")) ? "" : vData.GetString(vData.GetOrdinal("ga_nome"));
                    vRetorno.ga_ativo = vData.GetInt32(vData.GetOrdinal("ga_ativo"));
                    vRetorno.ga_excluir = vData.GetInt32(vData.GetOrdinal("ga_excluir"));
                }
                // The reader is closed here before the finally closes the connection. If an
                // exception occurs, this line is skipped.
                vData.Close();
            }
            catch (NpgsqlException vErro)
            {
                LANLENOR.Class.ErroHelper.Mostrar(vErro, "Erro ao consultar grupo de acceso");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return vRetorno;
        }

        /// <summary>
        /// Checks for a non-deleted group (ga_excluir = 0) in the current company whose name
        /// matches after f_norm_texto on both sides. A positive idGrupoAcessoIgnorar leaves that
        /// row out of the check, so a group being edited does not clash with its own name; 0 or
        /// less checks all rows. For example, renaming group 7 to a name only group 7 holds finds 0
        /// matches and returns false.
        /// </summary>
        public bool fa_VerificaDuplicadoGrupoAcessoAtivo(int idGrupoAcessoIgnorar, string nomeGrupoAcesso)
        {
            bool vExiste = false;
            string vComando = "SELECT COUNT(*)" +
                              " FROM grupo_acesso" +
                              " WHERE f_norm_texto(grupo_acesso.ga_nome) = f_norm_texto(@nome)" +
                              " AND grupo_acesso.ga_fk_id_company = @idEmpresa" +
                              " AND grupo_acesso.ga_excluir = 0";

            // The condition and its parameter are added under the same test, so the SQL never
            // refers to @idIgnorar without a value for it.
            if (idGrupoAcessoIgnorar > 0)
            {
                vComando += " AND grupo_acesso.id_grupo_acesso != @idIgnorar";
            }

            try
            {
                NpgsqlCommand vSql = new NpgsqlCommand(vComando);
                vSql.Connection = mConexion.getConexionPostgreSQL();
                vSql.Parameters.AddWithValue("@nome", nomeGrupoAcesso);
                vSql.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                if (idGrupoAcessoIgnorar > 0)
                {
                    vSql.Parameters.AddWithValue("@idIgnorar", idGrupoAcessoIgnorar);
                }
                vExiste = Convert.ToInt32(vSql.ExecuteScalar()) > 0;
            }
            catch (NpgsqlException vErro)
            {
                LANLENOR.Class.ErroHelper.Mostrar(vErro, "Erro ao verificar duplicidade del grupo de acceso");
                // On error the name is reported as taken, so a save that relies on this check is
                // blocked rather than risk a duplicate.
                vExiste = true;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return vExiste;
        }

        /// <summary>
        /// Clears ga_excluir for one group of the current company, undoing a soft delete. The name
        /// is kept as it is and not checked for duplicates here;
        /// recuperarExcluidoComNovoNomeGrupoAcesso restores and renames in a single statement.
        /// </summary>
        public bool recuperarExcluidoGrupoAcesso(int idGrupoAcesso)
        {
            bool vRetorno = false;
            string vComando = "UPDATE grupo_acesso" +
                              " SET ga_excluir = 0" +
                              " WHERE id_grupo_acesso = @id" +
                              "   AND ga_fk_id_company = @idEmpresaLogada;";

            try
            {
                NpgsqlCommand vSql = new NpgsqlCommand(vComando, mConexion.getConexionPostgreSQL());
                vSql.Parameters.AddWithValue("@id", idGrupoAcesso);
                vSql.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                vRetorno = vSql.ExecuteNonQuery() > 0;
            }
            catch (NpgsqlException vErro)
            {
                LANLENOR.Class.ErroHelper.Mostrar(vErro, "Erro ao recuperar grupo de acceso excluido");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return vRetorno;
        }

        /// <summary>
        /// Restores and renames in one UPDATE, so the row never becomes active under its old name.
        /// Returns false when the company has no row with that id, or on error.
        /// </summary>
        public bool recuperarExcluidoComNovoNomeGrupoAcesso(int idGrupoAcesso, string novoNome)
        {
            bool vRetorno = false;
            string vComando = "UPDATE grupo_acesso" +
                              " SET ga_excluir = 0," +
                              "     ga_nome = @novoNome" +
                              " WHERE id_grupo_acesso = @id" +
                              "   AND ga_fk_id_company = @idEmpresaLogada;";

            try
            {
                NpgsqlCommand vSql = new NpgsqlCommand(vComando, mConexion.getConexionPostgreSQL());
                vSql.Parameters.AddWithValue("@novoNome", novoNome);
                vSql.Parameters.AddWithValue("@id", idGrupoAcesso);
                vSql.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                vRetorno = vSql.ExecuteNonQuery() > 0;
            }
            catch (NpgsqlException vErro)
            {
                LANLENOR.Class.ErroHelper.Mostrar(vErro, "Erro ao recuperar grupo de acceso con nuevo nombre");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return vRetorno;
        }

        /// <summary>
        /// Permanently deletes every role_permissao_sistema row of the group in the current
        /// company. Returns false when there were none, as well as on error.
        /// </summary>
        public bool ExcluirLinhasPorIdGrupoAcessoPermissaoSistema(int idGrupoAcesso)
        {
            bool vRetorno = false;
            string vComando = "DELETE FROM role_permissao_sistema WHERE rps_id_grupo_acesso = @idGrupoAcesso AND rps_id_company = @idEmpresaLogada";
            NpgsqlConnection vConn = null;

            try
            {
                vConn = mConexion.getConexionPostgreSQL();
                using (var vSql = new NpgsqlCommand(vComando, vConn))
                {
                    vSql.Parameters.AddWithValue("@idGrupoAcesso", idGrupoAcesso);
                    vSql.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                    vRetorno = vSql.ExecuteNonQuery() > 0;
                }
            }
            catch (NpgsqlException vErro)
            {
                LANLENOR.Class.ErroHelper.Mostrar(vErro, "Erro ao excluir linhas no banco de dados");
            }
            finally
            {
                if (vConn != null)
                {
                    mConexion.closeConexionPostgreSQL();
                }
            }

            return vRetorno;
        }


        /// <summary>
        /// Builds the full list of the current company's groups, newest id first, stores it in
        /// vGetSetG and returns it. The inner joins keep only groups whose ga_fk_id_login_password
        /// matches a login row that has an area, and each row gets that area id. Soft-deleted
        /// groups are included, with ga_excluir copied through. On error the rows read so far are
        /// returned, which may be none.
        /// </summary>
        public List<GetSetGlobal> consulta(string filtro)
        {
            vGetSetG = new List<GetSetGlobal>();
            int vExcluir = 0;
            int vAtivo = 1;
            GetSetGlobal vData;
            string vComando = "SELECT" +
                              "  grupo_acesso.id_grupo_acesso," +
                              "  grupo_acesso.ga_nome," +
                              "  grupo_acesso.ga_comentario," +
                              "  grupo_acesso.ga_excluir," +
                              "  grupo_acesso.ga_ativo," +
                              "  grupo_acesso.ga_fk_id_company," +
                              "  area_acesso.id_area_acesso" +
                              " FROM grupo_acesso" +
                              "  INNER JOIN login_password" +
                              "    ON grupo_acesso.ga_fk_id_login_password = login_password.id_login_password" +
                              "  INNER JOIN area_acesso" +
                              "    ON login_password.lp_fk_id_area_acesso = area_acesso.id_area_acesso ";
            NpgsqlDataReader vReader = null;


            try
            {
                // A non-empty filtro matches either the id as text or the name, using LIKE, which
                // is case-sensitive in PostgreSQL. For example, filtro "2" matches ids 2, 12 and
                // 20 and any name containing "2".
                if (filtro != "")
                {
                    vComando = vComando + " WHERE (CAST(grupo_acesso.id_grupo_acesso AS TEXT) LIKE @filtro OR grupo_acesso.ga_nome LIKE @filtro) AND grupo_acesso.ga_fk_id_company = @idEmpresa " +
                        " ORDER BY grupo_acesso.id_grupo_acesso DESC ";
                }
                else
                {
                    vComando = vComando + "WHERE grupo_acesso.ga_fk_id_company = @idEmpresa " +
                        " ORDER BY grupo_acesso.id_grupo_acesso DESC ";
                }

                NpgsqlCommand vSql = new NpgsqlCommand(vComando) { Connection = mConexion.getConexionPostgreSQL() };
                // The % wrappers are added here, so a % or _ typed inside filtro also acts as a
                // wildcard.
                vSql.Parameters.AddWithValue("@filtro", "%" + filtro + "%");
                vSql.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                vSql.Parameters.Add(new NpgsqlParameter("@excluir", vExcluir));
                vSql.Parameters.Add(new NpgsqlParameter("@ativar", vAtivo));

                vReader = vSql.ExecuteReader();

                // Column positions are looked up once before the loop, so rows are not read by
                // name each time.
                int vOrdinalId = vReader.GetOrdinal("id_grupo_acesso");
                int vOrdinalGaNome = vReader.GetOrdinal("ga_nome");
                int vOrdinalGaComentario = vReader.GetOrdinal("ga_comentario");
                int vOrdinalGaExcluir = vReader.GetOrdinal("ga_excluir");
                int vOrdinalGaAtivo = vReader.GetOrdinal("ga_ativo");
                int vOrdinalGaFkCompany = vReader.GetOrdinal("ga_fk_id_company");
                int vOrdinalAreaAcesso = vReader.GetOrdinal("id_area_acesso");

                while (vReader.Read())
                {
                    vData = new GetSetGlobal();

                    vData.id_grupo_acesso = vReader.GetInt32(vOrdinalId);
                    vData.ga_nome = vReader.GetString(vOrdinalGaNome);
                    vData.ga_comentario = vReader.GetString(vOrdinalGaComentario);
                    vData.ga_excluir = vReader.GetInt32(vOrdinalGaExcluir);
                    // ga_ativo is read as an object and converted, so its column does not need to
                    // be the 32-bit integer that the GetInt32 reads expect.
                    vData.ga_ativo = Convert.ToInt32(vReader.GetValue(vOrdinalGaAtivo));
                    vData.ga_fk_id_company = vReader.GetInt32(vOrdinalGaFkCompany);
                    vData.id_area_acesso = vReader.GetInt32(vOrdinalAreaAcesso);
                    vGetSetG.Add(vData);
                }
                vReader.Close();
            }
            catch (NpgsqlException vErro)
            {
                LANLENOR.Class.ErroHelper.Mostrar(vErro);
            }

            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            return vGetSetG;
        }

        public string MontarWhereConsulta(string filtro)
        {
            if (filtro != "")
            {
                return " WHERE (CAST(grupo_acesso.id_grupo_acesso AS TEXT) LIKE @filtro OR grupo_acesso.ga_nome LIKE @filtro) " +
                       " AND grupo_acesso.ga_fk_id_company = @idEmpresa ";
            }

            return " WHERE grupo_acesso.ga_fk_id_company = @idEmpresa ";
        }

        /// <summary>
        /// Counts the rows that consultaGetSetGlobalPaginadoStr would return for the same filtro
        /// without a LIMIT, using the same joins and WHERE clause. For example, 45 rows with a page
        /// size of 20 give pages at offsets 0, 20 and 40.
        /// </summary>
        public int consultaGetSetGlobalCount(string filtro)
        {
            int vExcluir = 0;
            int vAtivo = 1;
            int vCount = 0;

            string vComando = "SELECT COUNT(*)" +
                              " FROM grupo_acesso" +
                              "  INNER JOIN login_password" +
                              "    ON grupo_acesso.ga_fk_id_login_password = login_password.id_login_password" +
                              "  INNER JOIN area_acesso" +
                              "    ON login_password.lp_fk_id_area_acesso = area_acesso.id_area_acesso ";
            vComando += MontarWhereConsulta(filtro);

            try
            {
                NpgsqlCommand vReader = new NpgsqlCommand(vComando) { Connection = mConexion.getConexionPostgreSQL() };
                vReader.Parameters.AddWithValue("@filtro", "%" + filtro + "%");
                vReader.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                vReader.Parameters.AddWithValue("@excluir", vExcluir);
                vReader.Parameters.AddWithValue("@ativar", vAtivo);

                object result = vReader.ExecuteScalar();
                // On an error or an empty scalar, vCount stays 0, the same as no matching rows.
                if (result != null && result != DBNull.Value)
                {
                    vCount = Convert.ToInt32(result);
                }
            }
            catch (NpgsqlException vErro)
            {
                LANLENOR.Class.ErroHelper.Mostrar(vErro);
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return vCount;
        }

        /// <summary>
        /// Returns one page of the rows consulta would list, ordered by id descending with LIMIT
        /// limit OFFSET offset. For example, offset 20 and limit 20 give the 21st to 40th newest
        /// matching groups. A cancelled query returns the rows read so far without showing
        /// anything, and other database errors are shown and also return the partial list.
        /// </summary>
        public List<GetSetGlobal> consultaGetSetGlobalPaginadoStr(int offset, int limit, string filtro)
        {
            int vExcluir = 0;
            int vAtivo = 1;
            List<GetSetGlobal> vList = new List<GetSetGlobal>();

            string vComando = "SELECT" +
                              "  grupo_acesso.id_grupo_acesso," +
                              "  grupo_acesso.ga_nome," +
                              "  grupo_acesso.ga_comentario," +
                              "  grupo_acesso.ga_excluir," +
                              "  grupo_acesso.ga_ativo," +
                              "  grupo_acesso.ga_fk_id_company," +
                              "  area_acesso.id_area_acesso" +
                              " FROM grupo_acesso" +
                              "  INNER JOIN login_password" +
                              "    ON grupo_acesso.ga_fk_id_login_password = login_password.id_login_password" +
                              "  INNER JOIN area_acesso" +
                              "    ON login_password.lp_fk_id_area_acesso = area_acesso.id_area_acesso ";
            vComando += MontarWhereConsulta(filtro);
            // Ordering by id gives pages a fixed order. Without it, LIMIT/OFFSET may return rows
            // in any order and repeat or skip rows from one page to the next.
            vComando += " ORDER BY grupo_acesso.id_grupo_acesso DESC LIMIT @limit OFFSET @offset ";

            NpgsqlDataReader vReader = null;

            try
            {
                GetSetGlobal vData;
                NpgsqlCommand vSql = new NpgsqlCommand(vComando);
                vSql.Connection = mConexion.getConexionPostgreSQL();
                vSql.Parameters.AddWithValue("@filtro", "%" + filtro + "%");
                vSql.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                vSql.Parameters.AddWithValue("@excluir", vExcluir);
                vSql.Parameters.AddWithValue("@ativar", vAtivo);
                vSql.Parameters.AddWithValue("@limit", limit);
                vSql.Parameters.AddWithValue("@offset", offset);

                // The command is stored before ExecuteReader, so a cancel request can reach it
                // both while it executes and while rows are being read.
                _comandoPaginadoAtual = vSql;
                vReader = vSql.ExecuteReader();

                int vOrdinalId = vReader.GetOrdinal("id_grupo_acesso");
                int vOrdinalGaNome = vReader.GetOrdinal("ga_nome");
                int vOrdinalGaComentario = vReader.GetOrdinal("ga_comentario");
                int vOrdinalGaExcluir = vReader.GetOrdinal("ga_excluir");
                int vOrdinalGaAtivo = vReader.GetOrdinal("ga_ativo");
                int vOrdinalGaFkCompany = vReader.GetOrdinal("ga_fk_id_company");
                int vOrdinalAreaAcesso = vReader.GetOrdinal("id_area_acesso");

                while (vReader.Read())
                {
                    vData = new GetSetGlobal();

                    vData.id_grupo_acesso = vReader.GetInt32(vOrdinalId);
                    vData.ga_nome = vReader.GetString(vOrdinalGaNome);
                    vData.ga_comentario = vReader.GetString(vOrdinalGaComentario);
                    vData.ga_excluir = vReader.GetInt32(vOrdinalGaExcluir);
                    vData.ga_ativo = Convert.ToInt32(vReader.GetValue(vOrdinalGaAtivo));
                    vData.ga_fk_id_company = vReader.GetInt32(vOrdinalGaFkCompany);
                    vData.id_area_acesso = vReader.GetInt32(vOrdinalAreaAcesso);
                    vList.Add(vData);
                }
                vReader.Close();
            }
            catch (PostgresException vErroPostgres) when (vErroPostgres.SqlState == "57014")
            {
                // SQLSTATE 57014 is PostgreSQL's query-cancelled code, raised after
                // CancelarConsultaPaginadaAtual. PostgresException derives from NpgsqlException,
                // so this catch has to come first, which means a cancelled load is only logged to
                // the console.
                Console.WriteLine("Consulta paginada de grupo de acesso cancelada (carga obsoleta).");
            }
            catch (NpgsqlException vErro)
            {
                LANLENOR.Class.ErroHelper.Mostrar(vErro);
            }
            finally
            {
                // Clearing the field whatever way the query ended means a later cancel call finds
                // null and does nothing.
                _comandoPaginadoAtual = null;
                mConexion.closeConexionPostgreSQL();
            }

            return vList;
        }
    }
}
