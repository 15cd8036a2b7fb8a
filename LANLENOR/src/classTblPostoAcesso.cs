/*
 * Data access for the posto_acesso table and its role_permissao_posto permission rows, run through
 * Npgsql for the company of the logged-in user held in GlobalVariables. Each method takes the
 * connection from the shared mConexion, runs one parameterized statement and calls
 * closeConexionPostgreSQL in a finally block, so no connection stays held between calls. Deleting
 * is a soft delete through pa_excluir = 1, with methods to restore a row, to delete it
 * permanently, and to mark, restore or remove its permission rows. Deletion first refuses id 1 and
 * rows flagged pa_ref_admin = 1. The listing side returns a full list, a row count and a page, and
 * the count and the page share one WHERE builder so they agree.
 */
using Newtonsoft.Json;
using Npgsql;
using LANLENOR.BD;
using LANLENOR.Class;
using gv;
using LANLENOR.GetSetManagement;
using System;
using System.Collections.Generic;
using System.Data;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using Velopack.Sources;

namespace LANLENOR
{
    /// <summary>
    /// Each instance owns its own ConexionNpgsqlPostgreSQL and reuses it across calls, always
    /// closing it at the end of each method.
    /// </summary>
    class classTblPostoAcesso
    {
        /// <summary>
        /// Every method gets its command connection from this object and releases it through
        /// closeConexionPostgreSQL in finally.
        /// </summary>
        private ConexionNpgsqlPostgreSQL mConexion; // Uso da classe de conexão PostgreSQL
        /// <summary>
        /// Only consulta fills this field: it is replaced by a new list on each call and that same
        /// list is returned.
        /// </summary>
        private List<GetSetGlobal> vGetSetG;

        /// <summary>
        /// Creating the connection wrapper here lets each method start with a call to
        /// getConexionPostgreSQL.
        /// </summary>
        public classTblPostoAcesso()
        {
            mConexion = new ConexionNpgsqlPostgreSQL();
            vGetSetG = new List<GetSetGlobal>();
        }

        /// <summary>
        /// Returns true when any row of the current company already has a name equal to valor after
        /// f_norm_texto is applied to both sides; returns false on a database error, after the
        /// error is shown.
        /// </summary>
        public bool fa_verificaDuplicadoPostoAcesso(string valor)
        {
            bool duplicado = false;

            // There is no pa_excluir filter, so soft-deleted rows also count as duplicates;
            // fa_VerificaDuplicadoPostoAcessoAtivo is the variant that ignores them.
            string query = "SELECT COUNT(*) FROM posto_acesso WHERE f_norm_texto(pa_nome) = f_norm_texto(@valor) AND pa_fk_id_company = @idEmpresaDuplicado";

            using (NpgsqlCommand command = new NpgsqlCommand(query, mConexion.getConexionPostgreSQL()))
            {
                command.Parameters.Add(new NpgsqlParameter("@valor", valor)); // Adicionando o valor como parâmetro
                command.Parameters.AddWithValue("@idEmpresaDuplicado", GlobalVariables.id_empresaUsuarioLogado);                

                try
                {
                    object result = command.ExecuteScalar();
                    // COUNT(*) yields one row, but the null and DBNull checks keep Convert.ToInt32
                    // from running on an empty result.
                    if (result != null && result != DBNull.Value && Convert.ToInt32(result) > 0)
                    {
                        duplicado = true;
                    }
                }
                catch (NpgsqlException ex)
                {
                    // The error is only shown, and duplicado stays false, so a failed check reads
                    // as "not a duplicate".
                    ErroHelper.Mostrar(ex, "Erro ao verificar valor no banco de dados");
                }
                finally
                {
                    // Runs on success and on error, so the shared connection is closed before the
                    // result is returned.
                    mConexion.closeConexionPostgreSQL();
                }
            }

            return duplicado;
        }

        #region Agragar, Alterar, Excluir

        //AGREGAR ITENS
        public bool agregar(GetSetGlobal elementList)
        {
            // New rows start not deleted (pa_excluir = 0) and active (pa_ativo = 1).
            int pa_excluir = 0;
            int pa_ativo = 1;

            // The insert does not test for duplicates; the fa_verifica methods provide that test
            // separately. Owner and company come from GlobalVariables rather than from
            // elementList.
            using (NpgsqlCommand command = new NpgsqlCommand(
            @"INSERT INTO posto_acesso (
                pa_nome, 
                pa_comentario,
                pa_ativo,
                pa_excluir,
                pa_fk_id_login_password,
                pa_fk_id_company
            ) values (
                @pa_nome, 
                @pa_comentario,
                @pa_ativo,
                @pa_excluir,
                @pa_fk_id_login_password,
                @pa_fk_id_company
            )", mConexion.getConexionPostgreSQL()))
            {
                command.Parameters.Add(new NpgsqlParameter("@pa_nome", elementList.pa_nome));
                command.Parameters.Add(new NpgsqlParameter("@pa_comentario", elementList.pa_comentario));
                command.Parameters.Add(new NpgsqlParameter("@pa_ativo", pa_ativo));
                command.Parameters.Add(new NpgsqlParameter("@pa_excluir", pa_excluir));
                // Records the logged-in user as the row's login_password owner, which the listing
                // queries later join through to reach area_acesso.
                command.Parameters.Add(new NpgsqlParameter("@pa_fk_id_login_password", GlobalVariables.idUsuarioLogado));
                command.Parameters.Add(new NpgsqlParameter("@pa_fk_id_company", GlobalVariables.id_empresaUsuarioLogado));
                
                try
                {
                    // There is no catch, so a database error propagates to the caller, but finally
                    // still closes the connection first; true means one or more rows were
                    // inserted.
                    return command.ExecuteNonQuery() > 0;
                }
                finally
                {
                    mConexion.closeConexionPostgreSQL();
                }
            }
        }

        //ALTERANDO INFORMAÇÕES SELECIONADAS
        public bool alterar(GetSetGlobal elementList)
        {
            // Only name and comment change; the company condition makes an id that belongs to
            // another company match no row, so the method returns false.
            NpgsqlCommand command = new NpgsqlCommand(@" UPDATE posto_acesso SET pa_nome = @pa_nome, pa_comentario = @pa_comentario WHERE id_posto_acesso = @id_posto_acesso AND pa_fk_id_company = @idEmpresaLogada", 
            mConexion.getConexionPostgreSQL()){
                Parameters ={
                new NpgsqlParameter("@id_posto_acesso", elementList.id_posto_acesso)
                }
            };

            // Npgsql binds parameters by name, so the order in which these are added does not
            // matter.
            command.Parameters.AddWithValue("@idEmpresaLogada", GlobalVariables.id_empresaUsuarioLogado);

            command.Parameters.Add(new NpgsqlParameter("@pa_nome", elementList.pa_nome));
            command.Parameters.Add(new NpgsqlParameter("@pa_comentario", elementList.pa_comentario));
            try
            {
                // Errors are not caught here and propagate after finally closes the connection;
                // false means no row matched the id and company.
                return command.ExecuteNonQuery() > 0;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
        }

        //EXCLUIR INFORMAÇÕES SELECIONADAS
        public bool excluir___(GetSetGlobal elementList)
        {
            // Soft-delete flag value; the row stays in the table and can be restored with
            // recuperarExcluidoPostoAcesso.
            int pa_excluir = 1;
            MessageBox.Show(LanguageManager.T(""));
            // This statement filters only by id_posto_acesso, while excluir also restricts by
            // company and runs the id 1 and reserved-row checks first.
            NpgsqlCommand command = new NpgsqlCommand(" UPDATE posto_acesso SET pa_excluir = @pa_excluir WHERE id_posto_acesso = @id_posto_acesso", mConexion.getConexionPostgreSQL())
            {
                Parameters =
                {                    
                    new NpgsqlParameter("@pa_excluir", pa_excluir),
                    new NpgsqlParameter("@id_posto_acesso", elementList.id_posto_acesso)
                }
            };
            try
            {
                // Database errors propagate after the connection is closed in finally.
                return command.ExecuteNonQuery() > 0;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
        }

        /// <summary>
        /// Returns true when the id belongs to the current company and has pa_ref_admin = 1;
        /// COALESCE treats a NULL flag as 0, so such rows are not reserved.
        /// </summary>
        public bool f_EhPostoReservadoAdministrador(int idPostoAcesso)
        {
            bool ehPostoReservado = false;
            // COUNT(*) always returns one row, so ExecuteScalar gives a number here without a null
            // check.
            string querySelect = "SELECT COUNT(*) FROM posto_acesso WHERE id_posto_acesso = @id AND pa_fk_id_company = @idEmpresaLogada AND COALESCE(pa_ref_admin, 0) = 1";

            try
            {
                NpgsqlCommand cmdSelect = new NpgsqlCommand(querySelect, mConexion.getConexionPostgreSQL())
                {
                    Parameters = { new NpgsqlParameter("@id", idPostoAcesso) }
                };
                cmdSelect.Parameters.AddWithValue("@idEmpresaLogada", GlobalVariables.id_empresaUsuarioLogado);

                // The count is 0 or more, so "> 0" turns it into the reserved flag; an id from
                // another company counts 0 and gives false.
                ehPostoReservado = Convert.ToInt32(cmdSelect.ExecuteScalar()) > 0;
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao verificar posto reservado do administrador");
                // On a database error the row is treated as reserved, so excluir and
                // excluirPermanente refuse to delete it.
                ehPostoReservado = true;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return ehPostoReservado;
        }

        /// <summary>
        /// Soft-deletes a posto by setting pa_excluir = 1, after two guards that show a warning and
        /// return false without changing the row. It returns true only when the update touched a
        /// row of the current company.
        /// </summary>
        public bool excluir(GetSetGlobal elementList)
        {
            int pa_excluir = 1;
            bool success = false;
            NpgsqlConnection conn = null;

            // Id 1 is refused before any query runs, whatever its pa_ref_admin value.
            if (elementList.id_posto_acesso == 1)
            {
                MessageBox.Show(LanguageManager.T(""), "SIA", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            // This check opens and closes the connection itself before the update below requests
            // it again, so the order of the two guards and the update matters only for which
            // message is shown.
            if (f_EhPostoReservadoAdministrador(elementList.id_posto_acesso))
            {
                MessageBox.Show(LanguageManager.T(""), "SIA", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            // The company condition keeps the update from touching another company's row with the
            // same id.
            string queryUpdate = "UPDATE posto_acesso SET pa_excluir = @pa_excluir WHERE id_posto_acesso = @id_posto_acesso AND pa_fk_id_company = @idEmpresaLogada";

            try
            {
                conn = mConexion.getConexionPostgreSQL();
                using (NpgsqlCommand cmdUpdate = new NpgsqlCommand(queryUpdate, conn))
                {
                    cmdUpdate.Parameters.Add(new NpgsqlParameter("@pa_excluir", pa_excluir));
                    cmdUpdate.Parameters.Add(new NpgsqlParameter("@id_posto_acesso", elementList.id_posto_acesso));
                    cmdUpdate.Parameters.AddWithValue("@idEmpresaLogada", GlobalVariables.id_empresaUsuarioLogado);

                    // Zero affected rows, for example an id that does not exist for this company,
                    // gives false without an error.
                    success = cmdUpdate.ExecuteNonQuery() > 0;
                }
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao excluir elemento no banco de dados");
            }
            finally
            {
                // conn stays null only if getConexionPostgreSQL threw, and then there is no
                // connection to close.
                if (conn != null)
                {
                    mConexion.closeConexionPostgreSQL();
                }
            }
            return success;
        }

        /// <summary>
        /// Removes the row for good with DELETE, using the same id 1 and reserved-row guards as
        /// excluir; the role_permissao_posto rows are not touched here and are handled by
        /// ExcluirLinhasPorIdPostoAcessoPermissaoPosto.
        /// </summary>
        public bool excluirPermanente(GetSetGlobal elementList)
        {
            bool success = false;
            NpgsqlConnection conn = null;

            // Same guard as excluir: id 1 is rejected before any database access.
            if (elementList.id_posto_acesso == 1)
            {
                MessageBox.Show(LanguageManager.T(""), "SIA", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            if (f_EhPostoReservadoAdministrador(elementList.id_posto_acesso))
            {
                MessageBox.Show(LanguageManager.T(""), "SIA", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            // The company condition limits the delete to the logged-in company's row.
            string queryDelete = "DELETE FROM posto_acesso WHERE id_posto_acesso = @id_posto_acesso AND pa_fk_id_company = @idEmpresaLogada";

            try
            {
                conn = mConexion.getConexionPostgreSQL();
                using (NpgsqlCommand cmdDelete = new NpgsqlCommand(queryDelete, conn))
                {
                    cmdDelete.Parameters.Add(new NpgsqlParameter("@id_posto_acesso", elementList.id_posto_acesso));
                    cmdDelete.Parameters.AddWithValue("@idEmpresaLogada", GlobalVariables.id_empresaUsuarioLogado);

                    // The result is true only when a row was actually deleted; a database error is
                    // shown and gives false.
                    success = cmdDelete.ExecuteNonQuery() > 0;
                }
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao excluir permanentemente o elemento no banco de dados");
            }
            finally
            {
                if (conn != null)
                {
                    mConexion.closeConexionPostgreSQL();
                }
            }

            return success;
        }

        // Declaração do Método ExcluirLinhasPorIdPostoAcessoPermissaoPosto
        public bool ExcluirLinhasPorIdPostoAcessoPermissaoPosto(int idPostoAcesso)
        {
            // Deletes every permission row of the given posto for the current company; the result
            // is true when one or more rows were removed.
            bool exclusaoBemSucedida = false;
            // The company column here is rpp_id_company, not the pa_fk_id_company used on
            // posto_acesso.
            string query = "DELETE FROM role_permissao_posto WHERE rpp_id_posto_acesso = @idPostoAcesso AND rpp_id_company = @idEmpresaLogada";
            NpgsqlConnection conn = null;

            try
            {
                conn = mConexion.getConexionPostgreSQL();
                using (NpgsqlCommand cmd = new NpgsqlCommand(query, conn))
                {
                    cmd.Parameters.AddWithValue("@idPostoAcesso", idPostoAcesso);
                    cmd.Parameters.AddWithValue("@idEmpresaLogada", GlobalVariables.id_empresaUsuarioLogado);

                    // A posto with no permission rows gives false even though nothing failed, so
                    // false does not by itself mean an error.
                    exclusaoBemSucedida = cmd.ExecuteNonQuery() > 0;
                }
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao excluir linhas no banco de dados");
            }
            finally
            {
                if (conn != null)
                {
                    mConexion.closeConexionPostgreSQL();
                }
            }

            return exclusaoBemSucedida;
        }

        // Alterar Id PostoAcesso Permissao PostoExcluirRole
        public bool AlteraLinhasPorIdPostoAcessoPermissaoPostorExcluirRole(int idPostoAcesso)
        {
            // Marks the posto's permission rows as deleted by setting rpp_excluir_role = 1,
            // matching a soft delete of the posto itself.
            bool exclusaoBemSucedida = false;
            string query = "UPDATE role_permissao_posto SET rpp_excluir_role = 1 WHERE rpp_id_posto_acesso = @idPostoAcesso AND rpp_id_company = @idEmpresaLogada";
            NpgsqlConnection conn = null;

            try
            {
                conn = mConexion.getConexionPostgreSQL();
                using (NpgsqlCommand cmd = new NpgsqlCommand(query, conn))
                {
                    cmd.Parameters.AddWithValue("@idPostoAcesso", idPostoAcesso);
                    cmd.Parameters.AddWithValue("@idEmpresaLogada", GlobalVariables.id_empresaUsuarioLogado);

                    // As with the delete above, zero matching rows gives false without an error;
                    // for example, a posto with no permissions returns false.
                    exclusaoBemSucedida = cmd.ExecuteNonQuery() > 0;
                }
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao atualizar o estado no banco de dados");
            }
            finally
            {
                if (conn != null)
                {
                    mConexion.closeConexionPostgreSQL();
                }
            }

            return exclusaoBemSucedida;
        }

        //Recuperar Id PostoAcesso Permissao PostoRecuperarRole
        public bool RecuperaLinhasPorIdPostoAcessoPermissaoPostoRecuperarRole(int idPostoAcesso)
        {
            // Reverses AlteraLinhas... by setting rpp_excluir_role back to 0 for the posto's rows
            // in the current company.
            bool recuperacaoBemSucedida = false;
            string query = "UPDATE role_permissao_posto SET rpp_excluir_role = 0 WHERE rpp_id_posto_acesso = @idPostoAcesso AND rpp_id_company = @idEmpresaLogada";
            NpgsqlConnection conn = null;
            try
            {
                conn = mConexion.getConexionPostgreSQL();
                using (NpgsqlCommand cmd = new NpgsqlCommand(query, conn))
                {
                    cmd.Parameters.AddWithValue("@idPostoAcesso", idPostoAcesso);
                    cmd.Parameters.AddWithValue("@idEmpresaLogada", GlobalVariables.id_empresaUsuarioLogado);
                    // The affected-row count is ignored, so this method returns true whenever no
                    // exception occurs, even when zero rows matched; AlteraLinhas... returns false
                    // in that same case.
                    cmd.ExecuteNonQuery();
                    recuperacaoBemSucedida = true;
                }
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao restaurar permissoes del puesto de acceso");
            }
            finally
            {
                if (conn != null)
                {
                    mConexion.closeConexionPostgreSQL();
                }
            }

            return recuperacaoBemSucedida;
        }
        #endregion

        #region "TblPostoAcesso - Métodos"

        // Método para consultar um Posto de Acesso por ID
        public GetSetGlobal consultarPostoAcessoPorId(int idPostoAcesso)
        {
            // Stays null when no row matches the id and company, or when a database error occurs,
            // so callers must test for null.
            GetSetGlobal objPosto = null;
            string query = @"SELECT
                                  posto_acesso.id_posto_acesso,
                                  posto_acesso.pa_nome,
                                  posto_acesso.pa_ativo,
                                  posto_acesso.pa_excluir
                                FROM posto_acesso
                                WHERE posto_acesso.id_posto_acesso = @id
                                  AND posto_acesso.pa_fk_id_company = @idEmpresaLogada";

            NpgsqlDataReader dataReader = null;

            try
            {
                NpgsqlCommand selectCommand = new NpgsqlCommand(query)
                {
                    Connection = mConexion.getConexionPostgreSQL()
                };

                selectCommand.Parameters.AddWithValue("@id", idPostoAcesso);
                selectCommand.Parameters.AddWithValue("@idEmpresaLogada", GlobalVariables.id_empresaUsuarioLogado);

                dataReader = selectCommand.ExecuteReader(CommandBehavior.Default);
                // Read is called once, so only the first matching row is used; the id is the key,
                // so more than one row is not expected.
                if (dataReader.Read())
                {
                    objPosto = new GetSetGlobal();
                    objPosto.id_posto_acesso = dataReader.GetInt32(dataReader.GetOrdinal("id_posto_acesso"));
                    // A NULL name becomes an empty string; the other columns are read without a
                    // NULL check, and pa_comentario is not loaded at all.
                    objPosto.pa_nome = dataReader.IsDBNull(dataReader.GetOrdinal("pa_nome")) ? "" : dataReader.GetString(dataReader.GetOrdinal("pa_nome"));
                    objPosto.pa_ativo = dataReader.GetInt32(dataReader.GetOrdinal("pa_ativo"));
                    objPosto.pa_excluir = dataReader.GetInt32(dataReader.GetOrdinal("pa_excluir"));
                }
                dataReader.Close();
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao consultar puesto de acceso");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            // The reader is closed inside try before finally closes the connection; on an error it
            // is left to the connection close.
            return objPosto;
        }

        // Método para verificar duplicidade considerando apenas registros NÃO excluídos e ignorando o ID
        public bool fa_VerificaDuplicadoPostoAcessoAtivo(int idPostoAcessoIgnorar, string nomePostoAcesso)
        {
            // Duplicate test for save forms: it counts only rows with pa_excluir = 0 of the
            // current company whose normalized name equals nomePostoAcesso.
            bool duplicado = false;
            string query = @"SELECT COUNT(*)
                                FROM posto_acesso
                                WHERE f_norm_texto(posto_acesso.pa_nome) = f_norm_texto(@nome)
                                  AND posto_acesso.pa_fk_id_company = @idEmpresa
                                  AND posto_acesso.pa_excluir = 0";

            // Se tiver ID para ignorar, adiciona filtro para ignorar o registro atual (para alteração)
            if (idPostoAcessoIgnorar > 0)
            {
                // For an edit, excluding the row's own id lets it keep its current name; for
                // example, editing id 7 named "A" to "A" counts 0 and is not a duplicate.
                query += " AND posto_acesso.id_posto_acesso != @idIgnorar";
            }

            try
            {
                NpgsqlCommand selectCommand = new NpgsqlCommand(query);
                selectCommand.Connection = mConexion.getConexionPostgreSQL();
                selectCommand.Parameters.AddWithValue("@nome", nomePostoAcesso);
                selectCommand.Parameters.AddWithValue("@idEmpresa", GlobalVariables.id_empresaUsuarioLogado);

                if (idPostoAcessoIgnorar > 0)
                {
                    selectCommand.Parameters.AddWithValue("@idIgnorar", idPostoAcessoIgnorar);
                }

                // COUNT(*) returns a single number, so the scalar converts directly; any value
                // above 0 is a duplicate.
                int count = Convert.ToInt32(selectCommand.ExecuteScalar());
                duplicado = count > 0;
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao verificar duplicidade del puesto de acceso");
                // On a database error the name is reported as a duplicate, which makes a caller
                // that acts on this result stop the save.
                duplicado = true;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return duplicado;
        }

        // Método para recuperar posto de acesso excluído (pa_excluir = 1 -> 0)
        public bool recuperarExcluidoPostoAcesso(int idPostoAcesso)
        {
            // Restores a soft-deleted row by setting pa_excluir back to 0, limited to the current
            // company, without changing the name or the permission rows.
            bool sucesso = false;
            string query = @"UPDATE posto_acesso
                              SET pa_excluir = 0
                              WHERE id_posto_acesso = @id
                                AND pa_fk_id_company = @idEmpresaLogada;";

            try
            {
                NpgsqlCommand updateCommand = new NpgsqlCommand(query, mConexion.getConexionPostgreSQL());
                updateCommand.Parameters.AddWithValue("@id", idPostoAcesso);
                updateCommand.Parameters.AddWithValue("@idEmpresaLogada", GlobalVariables.id_empresaUsuarioLogado);

                // True only when a row of this company matched; an unknown id gives false.
                sucesso = updateCommand.ExecuteNonQuery() > 0;
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao recuperar puesto de acceso excluido");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return sucesso;
        }

        // Método para recuperar posto de acesso com novo nome
        public bool recuperarExcluidoComNovoNomePostoAcesso(int idPostoAcesso, string novoNome)
        {
            // Restores a soft-deleted row and renames it in a single update, so the row never
            // shows up restored under its old name.
            bool sucesso = false;
            // The new name is written as given; no duplicate check is run here, which
            // fa_VerificaDuplicadoPostoAcessoAtivo can do first.
            string query = @"UPDATE posto_acesso
                              SET pa_excluir = 0,
                                  pa_nome = @novoNome
                              WHERE id_posto_acesso = @id
                                AND pa_fk_id_company = @idEmpresaLogada;";

            try
            {
                NpgsqlCommand updateCommand = new NpgsqlCommand(query, mConexion.getConexionPostgreSQL());
                updateCommand.Parameters.AddWithValue("@novoNome", novoNome);
                updateCommand.Parameters.AddWithValue("@id", idPostoAcesso);
                updateCommand.Parameters.AddWithValue("@idEmpresaLogada", GlobalVariables.id_empresaUsuarioLogado);

                // True only when the id matched a row of the current company; errors are shown and
                // give false.
                sucesso = updateCommand.ExecuteNonQuery() > 0;
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao recuperar puesto de acceso con nuevo nombre");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return sucesso;
        }
        #endregion

        #region "Consulta TblPostoAcesso - Methods"

        /// <summary>
        /// Returns every posto of the current company, deleted ones included, newest id first,
        /// optionally filtered by text on id or name. It fills and returns the vGetSetG field.
        /// </summary>
        public List<GetSetGlobal> consulta(string filtro)
        {
            int pa_excluir = 0;
            int pa_ativo = 1;
            // A new list on each call, so a list returned earlier is left as it was when the field
            // is replaced.
            vGetSetG = new List<GetSetGlobal>();
            string querySelect = @"SELECT
                                  posto_acesso.id_posto_acesso,
                                  posto_acesso.pa_nome,
                                  posto_acesso.pa_comentario,
                                  posto_acesso.pa_excluir,
                                  posto_acesso.pa_ativo,
                                  posto_acesso.pa_fk_id_company,
                                  area_acesso.id_area_acesso
                                FROM posto_acesso
                                  INNER JOIN login_password
                                    ON posto_acesso.pa_fk_id_login_password = login_password.id_login_password
                                  INNER JOIN area_acesso
                                    ON login_password.lp_fk_id_area_acesso = area_acesso.id_area_acesso ";

            NpgsqlDataReader dataReader = null;

            try
            {
                // Any value other than "" takes the filtered branch; a null filtro becomes the
                // pattern "%%", which matches every row.
                if (filtro != "")
                {
                    // The same WHERE text that MontarWhereConsulta builds, written inline here
                    // with ORDER BY added; the INNER JOINs drop any posto whose owner login or
                    // that login's area has no matching row.
                    querySelect = querySelect + " WHERE (CAST(posto_acesso.id_posto_acesso AS TEXT) LIKE @filtro OR posto_acesso.pa_nome LIKE @filtro) AND posto_acesso.pa_fk_id_company = @idEmpresa ORDER BY posto_acesso.id_posto_acesso DESC ";
                }
                else
                {
                    querySelect = querySelect + "WHERE posto_acesso.pa_fk_id_company = @idEmpresa  ORDER BY posto_acesso.id_posto_acesso DESC ";
                }

                NpgsqlCommand selectCommand = new NpgsqlCommand(querySelect)
                {
                    Connection = mConexion.getConexionPostgreSQL()
                };
                // The filter is wrapped as a substring pattern: "12" becomes "%12%", matching id
                // 12, 112 or 120 as text and any name containing "12"; PostgreSQL LIKE is
                // case-sensitive.
                selectCommand.Parameters.AddWithValue("@filtro", "%" + filtro + "%");
                selectCommand.Parameters.AddWithValue("@idEmpresa", GlobalVariables.id_empresaUsuarioLogado);
                selectCommand.Parameters.Add(new NpgsqlParameter("@excluir", pa_excluir));
                selectCommand.Parameters.Add(new NpgsqlParameter("@ativar", pa_ativo));

                dataReader = selectCommand.ExecuteReader(CommandBehavior.Default);
                // One GetSetGlobal per row, copying the seven selected columns in query order,
                // including the joined id_area_acesso.
                while (dataReader.Read())
                {
                    GetSetGlobal objeto = new GetSetGlobal();
                    objeto.id_posto_acesso = dataReader.GetInt32(dataReader.GetOrdinal("id_posto_acesso"));
                    objeto.pa_nome = dataReader.GetString(dataReader.GetOrdinal("pa_nome"));
                    objeto.pa_comentario = dataReader.GetString(dataReader.GetOrdinal("pa_comentario"));
                    objeto.pa_excluir = dataReader.GetInt32(dataReader.GetOrdinal("pa_excluir"));
                    objeto.pa_ativo = dataReader.GetInt32(dataReader.GetOrdinal("pa_ativo"));
                    objeto.pa_fk_id_company = dataReader.GetInt32(dataReader.GetOrdinal("pa_fk_id_company"));
                    objeto.id_area_acesso = dataReader.GetInt32(dataReader.GetOrdinal("id_area_acesso"));

                    vGetSetG.Add(objeto);
                }
                dataReader.Close();

            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex);
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return vGetSetG;
        }

        // Método para montar o WHERE do SELECT
        public string MontarWhereConsulta(string filtro)
        {
            // Shared by consultaGetSetGlobalCount and consultaGetSetGlobalPaginadoStr, so the
            // total and the pages use the same condition and the page count follows from the
            // count.
            if (filtro != "")
            {
                // Matches the id as text or the name against @filtro; callers must bind @filtro
                // and @idEmpresa, and soft-deleted rows are included because pa_excluir is not
                // tested.
                return " WHERE (CAST(posto_acesso.id_posto_acesso AS TEXT) LIKE @filtro OR posto_acesso.pa_nome LIKE @filtro) AND posto_acesso.pa_fk_id_company = @idEmpresa ";
            }
            else
            {
                return " WHERE posto_acesso.pa_fk_id_company = @idEmpresa ";
            }
        }

        // Método para contar registros 
        public int consultaGetSetGlobalCount(string filtro)
        {
            // Counts the rows consultaGetSetGlobalPaginadoStr would return across all pages for
            // the same filtro; returns 0 on error.
            int pa_excluir = 0;
            int pa_ativo = 1;
            int count = 0;

           // Uses the same INNER JOINs as the paginated query, so postos dropped by the joins are
           // missing from both the count and the pages.
           string countSelect = @"SELECT COUNT(*)
                                FROM posto_acesso
                                  INNER JOIN login_password
                                    ON posto_acesso.pa_fk_id_login_password = login_password.id_login_password
                                  INNER JOIN area_acesso
                                    ON login_password.lp_fk_id_area_acesso = area_acesso.id_area_acesso ";

            // Adiciona filtro no WHERE via método auxiliar
            countSelect += MontarWhereConsulta(filtro);

            try
            {
                NpgsqlCommand selectCommand = new NpgsqlCommand(countSelect)
                {
                    Connection = mConexion.getConexionPostgreSQL()
                };
                selectCommand.Parameters.AddWithValue("@filtro", "%" + filtro + "%");
                selectCommand.Parameters.AddWithValue("@idEmpresa", GlobalVariables.id_empresaUsuarioLogado);
                selectCommand.Parameters.AddWithValue("@excluir", pa_excluir);
                selectCommand.Parameters.AddWithValue("@ativar", pa_ativo);
                object result = selectCommand.ExecuteScalar();
                // COUNT(*) always returns a row, so the null and DBNull checks only guard the
                // conversion; a database error leaves count at 0.
                if (result != null && result != DBNull.Value)
                {
                    count = Convert.ToInt32(result);
                }

            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex);
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            return count;
        }
        // Método para obter registros aplicando paginação com o filtro ativo
        public List<GetSetGlobal> consultaGetSetGlobalPaginadoStr(int offset, int limit, string filtro)
        {
            // Returns one page of the filtered list, newest id first; with offset 20 and limit 10
            // it yields rows 21 to 30 of the order used by consultaGetSetGlobalCount.
            int pa_excluir = 0;
            int pa_ativo = 1;
            List<GetSetGlobal> listaPostosPaginado = new List<GetSetGlobal>();

            // The same SELECT and joins as consulta, so the rows on a page carry the same fields
            // as the full list.
            string querySelectPaginado = @"SELECT
                                  posto_acesso.id_posto_acesso,
                                  posto_acesso.pa_nome,
                                  posto_acesso.pa_comentario,
                                  posto_acesso.pa_excluir,
                                  posto_acesso.pa_ativo,
                                  posto_acesso.pa_fk_id_company,
                                  area_acesso.id_area_acesso
                                FROM posto_acesso
                                  INNER JOIN login_password
                                    ON posto_acesso.pa_fk_id_login_password = login_password.id_login_password
                                  INNER JOIN area_acesso
                                    ON login_password.lp_fk_id_area_acesso = area_acesso.id_area_acesso ";
            // Adiciona filtro no WHERE via método auxiliar
            querySelectPaginado += MontarWhereConsulta(filtro);

            // adiciona clausula de ordenações e limites
            querySelectPaginado += " ORDER BY posto_acesso.id_posto_acesso DESC LIMIT @limit OFFSET @offset ";

            NpgsqlDataReader dataReader = null;

            try
            {   
                NpgsqlCommand selectCommand = new NpgsqlCommand(querySelectPaginado)
                {
                    Connection = mConexion.getConexionPostgreSQL()
                };
                selectCommand.Parameters.AddWithValue("@filtro", "%" + filtro + "%");
                selectCommand.Parameters.AddWithValue("@idEmpresa", GlobalVariables.id_empresaUsuarioLogado);
                selectCommand.Parameters.AddWithValue("@excluir", pa_excluir);
                selectCommand.Parameters.AddWithValue("@ativar", pa_ativo);
                // LIMIT and OFFSET are bound as parameters, not added to the SQL text; an offset
                // at or past the count returns an empty list.
                selectCommand.Parameters.AddWithValue("@limit", limit);
                selectCommand.Parameters.AddWithValue("@offset", offset);

                dataReader = selectCommand.ExecuteReader(CommandBehavior.Default);

                // Each row is copied into a new GetSetGlobal in the same way as in consulta; a
                // database error is shown, and the rows read so far are returned.
                while (dataReader.Read())
                {
                    GetSetGlobal objeto = new GetSetGlobal();
                    objeto.id_posto_acesso = dataReader.GetInt32(dataReader.GetOrdinal("id_posto_acesso"));
                    objeto.pa_nome = dataReader.GetString(dataReader.GetOrdinal("pa_nome"));
                    objeto.pa_comentario = dataReader.GetString(dataReader.GetOrdinal("pa_comentario"));
                    objeto.pa_excluir = dataReader.GetInt32(dataReader.GetOrdinal("pa_excluir"));
                    objeto.pa_ativo = dataReader.GetInt32(dataReader.GetOrdinal("pa_ativo"));
                    objeto.pa_fk_id_company = dataReader.GetInt32(dataReader.GetOrdinal("pa_fk_id_company"));
                    objeto.id_area_acesso = dataReader.GetInt32(dataReader.GetOrdinal("id_area_acesso"));

                    listaPostosPaginado.Add(objeto);
                }
                dataReader.Close();
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex);
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            return listaPostosPaginado;
        }
        #endregion

    }

}
