/*
 * Runs the database work behind the login form's admin setup and its licence and version checks.
 * It uses two connection wrappers: mConexion for the company database and mConexionSIAControle for
 * the control database. Creating an admin first looks up the company's admin group, area and post
 * ids, falling back to 1 when a lookup finds none. Then, inside one transaction, it inserts the
 * login, removes duplicate pessoa rows, fills the remaining pessoa row and links the login to the
 * company. The other methods sync admin passwords, tie a licence to a login, record and count
 * active sessions, and load settings and the latest version into the shared vGetSetG list. Each
 * method gets its connection from a wrapper and closes it in a finally block, so calls do not
 * depend on one another's connection state.
 */
#nullable disable
#pragma warning disable CA1416

using System;
using System.Collections.Generic;
using System.Data;
using Npgsql;
using LANLENOR.BD;
using LANLENOR.Class;
using LANLENOR.GetSetManagement;
using Velopack;

namespace LANLENOR.Visual
{
    public partial class FormLogin4
    {
        internal partial class classAuxLogin
        {
            /// <summary>
            /// Wrapper for the company database. Every method that uses it calls
            /// closeConexionPostgreSQL in its finally block, so each call gets and releases the
            /// connection on its own.
            /// </summary>
            private ConexionNpgsqlPostgreSQL mConexion;
            /// <summary>
            /// List shared by sc_ControleGeral and sc_ControleVersao. Both append to it and return
            /// this same instance, so a list a caller received earlier changes when either method
            /// runs again or LimparListaControleVersao clears it.
            /// </summary>
            private List<GetSetGlobal> vGetSetG;
            /// <summary>
            /// Wrapper for the control database. It holds the sia_controle_* tables used for
            /// licence links, session rows, general settings and version data.
            /// </summary>
            private ConexionNpgsqlPostgreControle mConexionSIAControle;

            /// <summary>
            /// Returns the lowest id_area_acesso flagged as admin for the company, or 0 when no row
            /// matches. Example: rows 9 (flag 1), 4 (flag 1) and 2 (flag NULL) give 4, because
            /// COALESCE makes the NULL flag 0 and ORDER BY with LIMIT 1 takes the smallest
            /// remaining id.
            /// </summary>
            public int f_BuscarIdAreaAcessoAdminDaEmpresa(int idEmpresa)
            {
                int idAreaAcesso = 0;

                string stringSQL = "SELECT a.id_area_acesso " +
                                   "FROM area_acesso a " +
                                   "WHERE a.aa_fk_id_company = @idEmpresa AND COALESCE(a.aa_ref_admin, 0) = 1 " +
                                   "ORDER BY a.id_area_acesso " +
                                   "LIMIT 1";

                try
                {
                    using var comando = new NpgsqlCommand(stringSQL, mConexion.getConexionPostgreSQL())
                    {
                        Parameters = { new NpgsqlParameter("@idEmpresa", idEmpresa) }
                    };

                    object resultado = comando.ExecuteScalar();
                    // ExecuteScalar yields null when no row matches and DBNull when the selected
                    // column is NULL; both cases keep the result at 0.
                    if (resultado != null && resultado != DBNull.Value)
                    {
                        idAreaAcesso = Convert.ToInt32(resultado);
                    }
                }
                catch (NpgsqlException)
                {
                    // A database error returns 0, the same value as "not found", so callers cannot
                    // tell the two apart. Exceptions other than NpgsqlException are not caught
                    // here.
                    idAreaAcesso = 0;
                }
                finally
                {
                    // Runs on success, on the caught error and on any uncaught exception.
                    mConexion.closeConexionPostgreSQL();
                }

                return idAreaAcesso;
            }

            /// <summary>
            /// Same query shape as the area lookup, applied to posto_acesso. It returns the
            /// smallest admin-flagged id for the company, or 0 when there is none, the value is
            /// NULL, or an NpgsqlException occurs.
            /// </summary>
            public int f_BuscarIdPostoAcessoAdminDaEmpresa(int idEmpresa)
            {
                int idPostoAcesso = 0;

                string stringSQL = "SELECT p.id_posto_acesso " +
                                   "FROM posto_acesso p " +
                                   "WHERE p.pa_fk_id_company = @idEmpresa AND COALESCE(p.pa_ref_admin, 0) = 1 " +
                                   "ORDER BY p.id_posto_acesso " +
                                   "LIMIT 1";

                try
                {
                    using var comando = new NpgsqlCommand(stringSQL, mConexion.getConexionPostgreSQL())
                    {
                        Parameters = { new NpgsqlParameter("@idEmpresa", idEmpresa) }
                    };

                    object resultado = comando.ExecuteScalar();
                    // A null result means no matching row and DBNull means a NULL id; either
                    // leaves 0.
                    if (resultado != null && resultado != DBNull.Value)
                    {
                        idPostoAcesso = Convert.ToInt32(resultado);
                    }
                }
                catch (NpgsqlException)
                {
                    idPostoAcesso = 0;
                }
                finally
                {
                    mConexion.closeConexionPostgreSQL();
                }

                return idPostoAcesso;
            }

            /// <summary>
            /// Creates an admin login for adminInfo.sca_id_empresa with the given senha and returns
            /// the new id_login_password. It returns 0 when the login already exists, when the
            /// INSERT yields no positive id, or when any step throws. The three id lookups finish
            /// before the transaction begins, and the four writes then commit or roll back
            /// together.
            /// </summary>
            public int f_ProvisionarAdminNoSensorPlatform(AdminSIAControlInfo adminInfo, string senha)
            {
                int idLoginPassword = 0;
                int ativar = 1;
                int excluir = 0;
                int tipoUsuario = 1;
                int isAdministrador = 1;
                // These 1 values are fallbacks, replaced only when the matching company lookup
                // returns a value greater than 0.
                int idGrupoAcesso = 1;
                int idAreaAcesso = 1;
                int idPostoAcesso = 1;

                // Example: if the group lookup returns 0, idGrupoAcesso stays 1; if it returns 7,
                // the new login gets group 7.
                int idGrupoAcessoAdmin = f_BuscarIdGrupoAcessoAdminDaEmpresa(adminInfo.sca_id_empresa);
                if (idGrupoAcessoAdmin > 0)
                {
                    idGrupoAcesso = idGrupoAcessoAdmin;
                }

                // Each lookup opens and closes mConexion on its own, and they all complete before
                // getConexionPostgreSQL is called for the transaction below.
                int idAreaAcessoAdmin = f_BuscarIdAreaAcessoAdminDaEmpresa(adminInfo.sca_id_empresa);
                if (idAreaAcessoAdmin > 0)
                {
                    idAreaAcesso = idAreaAcessoAdmin;
                }

                // Example for all three: results 7, 0 and 5 give group 7, area 1 and post 5.
                int idPostoAcessoAdmin = f_BuscarIdPostoAcessoAdminDaEmpresa(adminInfo.sca_id_empresa);
                if (idPostoAcessoAdmin > 0)
                {
                    idPostoAcesso = idPostoAcessoAdmin;
                }

                // Declared outside the try so the catch block can roll back whatever was started.
                NpgsqlConnection conexao = null;
                NpgsqlTransaction transaction = null;

                try
                {
                    conexao = mConexion.getConexionPostgreSQL();
                    // Each command below is bound to this transaction explicitly, so the duplicate
                    // check, the inserts, the delete and the update all see and share one unit of
                    // work.
                    transaction = conexao.BeginTransaction();

                    // Verificar se o login já existe antes de tentar a insercao
                    string verificarLoginSQL = "SELECT COUNT(*) FROM login_password WHERE LOWER(lp_login) = LOWER(@lp_login)";
                    // The comparison ignores case, so a stored "admin@site" blocks a new
                    // "Admin@Site". A duplicate returns 0, the same value as a failure, so the
                    // caller cannot tell which occurred.
                    using (var cmd = new NpgsqlCommand(verificarLoginSQL, conexao))
                    {
                        cmd.Transaction = transaction;
                        cmd.Parameters.Add(new NpgsqlParameter("@lp_login", adminInfo.sca_email_admin));
                        int existe = Convert.ToInt32(cmd.ExecuteScalar());
                        if (existe > 0)
                        {
                            // Login ja existe - rollback e retorna 0
                            transaction.Rollback();
                            // Returning from inside the try still runs the finally block, which
                            // closes the connection.
                            return 0;
                        }
                    }

                    // RETURNING lets ExecuteScalar hand back the generated id in the same round
                    // trip. The login is stored active (1), not deleted (0), user type 1 and
                    // administrator 1, with the group, area and post resolved above.
                    string stringSQL = "INSERT INTO login_password " +
                                   "( lp_login, lp_password, lp_ativar, lp_excluir, lp_tipo_usuario, lp_is_administrador, " +
                                   "lp_fk_id_grupo_acesso, lp_fk_id_area_acesso, lp_fk_id_posto_acesso, lp_fk_id_company ) " +
                                   "VALUES ( @lp_login, @lp_password, @lp_ativar, @lp_excluir, @lp_tipo_usuario, @lp_is_administrador, " +
                                   "@lp_fk_id_grupo_acesso, @lp_fk_id_area_acesso, @lp_fk_id_posto_acesso, @lp_fk_id_company ) " +
                                   "RETURNING id_login_password; ";

                    using (var comando = new NpgsqlCommand(stringSQL, conexao))
                    {
                        comando.Transaction = transaction;
                        comando.Parameters.Add(new NpgsqlParameter("@lp_login", adminInfo.sca_email_admin));
                        comando.Parameters.Add(new NpgsqlParameter("@lp_password", senha));
                        comando.Parameters.Add(new NpgsqlParameter("@lp_ativar", ativar));
                        comando.Parameters.Add(new NpgsqlParameter("@lp_excluir", excluir));
                        comando.Parameters.Add(new NpgsqlParameter("@lp_tipo_usuario", tipoUsuario));
                        comando.Parameters.Add(new NpgsqlParameter("@lp_is_administrador", isAdministrador));
                        comando.Parameters.Add(new NpgsqlParameter("@lp_fk_id_grupo_acesso", idGrupoAcesso));
                        comando.Parameters.Add(new NpgsqlParameter("@lp_fk_id_area_acesso", idAreaAcesso));
                        comando.Parameters.Add(new NpgsqlParameter("@lp_fk_id_posto_acesso", idPostoAcesso));
                        comando.Parameters.Add(new NpgsqlParameter("@lp_fk_id_company", adminInfo.sca_id_empresa));

                        idLoginPassword = Convert.ToInt32(comando.ExecuteScalar());
                    }

                    // Guards against an INSERT that produced no usable id; nothing has been
                    // written yet that needs to be kept.
                    if (idLoginPassword <= 0)
                    {
                        transaction.Rollback();
                        return 0;
                    }

                    // Limpar registros duplicados da pessoa, mantendo o mais antigo
                    using (var cmdLimparOrfaos = new NpgsqlCommand(
                        "DELETE FROM pessoa a USING pessoa b " +
                        "WHERE a.fk_pessoa_id_login_password = @id " +
                        "AND b.fk_pessoa_id_login_password = @id " +
                        "AND a.id_pessoa > b.id_pessoa", conexao))
                    {
                        // The self-join pairs each pessoa row for this login with every older one
                        // and deletes the newer row of each pair. With ids 7, 9 and 12 linked, 9
                        // and 12 each have an older partner and are removed, leaving 7. With zero
                        // or one row, nothing is deleted. This keeps the UPDATE below to at most
                        // one row.
                        cmdLimparOrfaos.Transaction = transaction;
                        cmdLimparOrfaos.Parameters.Add(new NpgsqlParameter("@id", idLoginPassword));
                        cmdLimparOrfaos.ExecuteNonQuery();
                    }

                    // Changes only pessoa rows already linked to idLoginPassword. If none exists,
                    // zero rows change, no error is raised, and the transaction still commits. The
                    // admin e-mail is also written as pessoa_email.
                    string stringSQLPessoa = "UPDATE pessoa SET " +
                                             "pessoa_nome = @pessoa_nome, pessoa_sobrenome = @pessoa_sobrenome, " +
                                             "pessoa_email = @pessoa_email, pessoa_data = @pessoa_data, pessoa_hora = @pessoa_hora, " +
                                             "pessoa_id_login_senha = @pessoa_id_login_senha, pessoa_id_empresa = @pessoa_id_empresa, " +
                                             "pessoa_ativar = @pessoa_ativar, pessoa_excluir = @pessoa_excluir " +
                                             "WHERE fk_pessoa_id_login_password = @fk_pessoa_id_login_password";

                    using (var comando = new NpgsqlCommand(stringSQLPessoa, conexao))
                    {
                        comando.Transaction = transaction;
                        comando.Parameters.Add(new NpgsqlParameter("@fk_pessoa_id_login_password", idLoginPassword));
                        comando.Parameters.Add(new NpgsqlParameter("@pessoa_nome", adminInfo.sca_nome_pessoa));
                        comando.Parameters.Add(new NpgsqlParameter("@pessoa_sobrenome", adminInfo.sca_sobrenome_pessoa));
                        comando.Parameters.Add(new NpgsqlParameter("@pessoa_email", adminInfo.sca_email_admin));
                        // GetLocalData is converted to DateTime for the date column, while
                        // GetLocalHora is passed as it comes for the time column.
                        comando.Parameters.Add(new NpgsqlParameter("@pessoa_data", Convert.ToDateTime(getServerTime.GetLocalData())));
                        comando.Parameters.Add(new NpgsqlParameter("@pessoa_hora", getServerTime.GetLocalHora()));
                        comando.Parameters.Add(new NpgsqlParameter("@pessoa_id_login_senha", idLoginPassword));
                        comando.Parameters.Add(new NpgsqlParameter("@pessoa_id_empresa", adminInfo.sca_id_empresa));
                        comando.Parameters.Add(new NpgsqlParameter("@pessoa_ativar", ativar));
                        comando.Parameters.Add(new NpgsqlParameter("@pessoa_excluir", excluir));
                        comando.ExecuteNonQuery();
                    }

                    // Links the new login to the company with the same active and not-deleted
                    // flags used for the login itself.
                    string stringSQLLoginEmpresa = "INSERT INTO login_empresa " +
                                                   "(logemp_data, logemp_hora, logemp_ativar, logemp_excluir, " +
                                                   "logemp_fk_id_login_password, logemp_fk_id_empresa) " +
                                                   "VALUES (@logemp_data, @logemp_hora, @logemp_ativar, @logemp_excluir, " +
                                                   "@logemp_fk_id_login_password, @logemp_fk_id_empresa)";

                    using (var comando = new NpgsqlCommand(stringSQLLoginEmpresa, conexao))
                    {
                        comando.Transaction = transaction;
                        comando.Parameters.Add(new NpgsqlParameter("@logemp_data", Convert.ToDateTime(getServerTime.GetLocalData())));
                        comando.Parameters.Add(new NpgsqlParameter("@logemp_hora", getServerTime.GetLocalHora()));
                        comando.Parameters.Add(new NpgsqlParameter("@logemp_ativar", ativar));
                        comando.Parameters.Add(new NpgsqlParameter("@logemp_excluir", excluir));
                        comando.Parameters.Add(new NpgsqlParameter("@logemp_fk_id_login_password", idLoginPassword));
                        comando.Parameters.Add(new NpgsqlParameter("@logemp_fk_id_empresa", adminInfo.sca_id_empresa));
                        comando.ExecuteNonQuery();
                    }

                    // Nothing from the four writes is visible until this commit; an exception at
                    // any earlier step reverts all of them together.
                    transaction.Commit();
                }
                catch (Exception e)
                {
                    // The transaction is still null when getConexionPostgreSQL or BeginTransaction
                    // itself threw, so there is nothing to roll back.
                    if (transaction != null)
                    {
                        try
                        {
                            // The rollback is wrapped so that, if it also throws (for example on a
                            // broken connection), the original error still reaches
                            // ErroHelper.Mostrar.
                            transaction.Rollback();
                        }
                        catch (Exception) { }
                    }
                    // Reset because the INSERT may already have set an id before a later step
                    // failed. That row was rolled back, so its id must not be returned.
                    idLoginPassword = 0;
                    ErroHelper.Mostrar(e, "Erro ao registrar o administrador no banco de dados");
                }
                finally
                {
                    // Runs on every path, including the two early returns of 0 inside the try.
                    mConexion.closeConexionPostgreSQL();
                }

                return idLoginPassword;
            }

            /// <summary>
            /// Sets the new password on every non-deleted admin login whose name matches
            /// case-insensitively, in any company, and returns true when at least one row changed.
            /// An unknown, non-admin or deleted login returns false without an error.
            /// </summary>
            public bool f_AtualizaSenhaAdminLocal(string login, string novaSenha)
            {
                int excluir = 0;
                bool sincronizado = false;

                string stringSQL = "UPDATE login_password " +
                                   "SET lp_password = @lp_password " +
                                   "WHERE LOWER(lp_login) = LOWER(@lp_login) " +
                                   "AND lp_excluir = @excluir " +
                                   "AND COALESCE(lp_is_administrador, 0) = 1";

                try
                {
                    using var comando = new NpgsqlCommand(stringSQL, mConexion.getConexionPostgreSQL())
                    {
                        Parameters =
                        {
                            new NpgsqlParameter("@lp_password", novaSenha),
                            new NpgsqlParameter("@lp_login", login),
                            new NpgsqlParameter("@excluir", excluir)
                        }
                    };

                    // ExecuteNonQuery returns the affected row count. If the same login exists as
                    // admin in two companies, the count is 2 and the result is true.
                    sincronizado = comando.ExecuteNonQuery() > 0;
                }
                catch (NpgsqlException e)
                {
                    // Only NpgsqlException is caught; the error is shown and the result stays
                    // false.
                    ErroHelper.Mostrar((Exception)e, "Erro ao sincronizar la senha do administrador");
                }
                finally
                {
                    mConexion.closeConexionPostgreSQL();
                }

                return sincronizado;
            }

            /// <summary>
            /// Same update as the two-argument overload, limited to one company. With the login
            /// present as admin in companies 3 and 5, passing idEmpresaAdmin 3 changes only the
            /// company 3 row.
            /// </summary>
            public bool f_AtualizaSenhaAdminLocal(string login, string novaSenha, int idEmpresaAdmin)
            {
                int excluir = 0;
                bool sincronizado = false;

                string stringSQL = "UPDATE login_password " +
                                   "SET lp_password = @lp_password " +
                                   "WHERE LOWER(lp_login) = LOWER(@lp_login) " +
                                   "AND lp_excluir = @excluir " +
                                   "AND COALESCE(lp_is_administrador, 0) = 1 " +
                                   "AND lp_fk_id_company = @idEmpresaAdmin";

                try
                {
                    using var comando = new NpgsqlCommand(stringSQL, mConexion.getConexionPostgreSQL())
                    {
                        Parameters =
                        {
                            new NpgsqlParameter("@lp_password", novaSenha),
                            new NpgsqlParameter("@lp_login", login),
                            new NpgsqlParameter("@excluir", excluir),
                            new NpgsqlParameter("@idEmpresaAdmin", idEmpresaAdmin)
                        }
                    };

                    // True only when a matching admin row exists in that company and was updated.
                    sincronizado = comando.ExecuteNonQuery() > 0;
                }
                catch (NpgsqlException e)
                {
                    ErroHelper.Mostrar((Exception)e, "Erro ao sincronizar la senha do administrador");
                }
                finally
                {
                    mConexion.closeConexionPostgreSQL();
                }

                return sincronizado;
            }

            /// <summary>
            /// Writes idLoginPassword into a control-database licence record, but only if the
            /// licence is not in use and has no login linked yet. Returns false when the licence is
            /// in use, when either query throws, or when no row was updated.
            /// </summary>
            public bool f_AtualizaScaIdLoginPassword(int idScaControle, int idLoginPassword)
            {
                // Verifica se a licenca esta em uso (nao permite alterar FK se em uso)
                try
                {
                    // Counts active, non-deleted ativa_software rows whose kas_id_empresa equals
                    // idScaControle. This check runs on the company database, while the update
                    // below runs on the control database. A NULL kas_excluir counts as not deleted
                    // and a NULL kas_ativar counts as inactive.
                    string stringSQLVerificaUso = "SELECT COUNT(*) FROM ativa_software " +
                                                   "WHERE COALESCE(ativa_software.kas_excluir, FALSE) = FALSE " +
                                                   " AND COALESCE(ativa_software.kas_ativar, FALSE) = TRUE " +
                                                   " AND ativa_software.kas_id_empresa = @idScaControle";
                    using var comandoVerificaUso = new NpgsqlCommand(stringSQLVerificaUso, mConexion.getConexionPostgreSQL())
                    {
                        Parameters = { new NpgsqlParameter("@idScaControle", idScaControle) }
                    };
                    if (Convert.ToInt32(comandoVerificaUso.ExecuteScalar()) > 0)
                    {
                        // Licenca em uso - nao permite alterar
                        return false;
                    }
                }
                catch (Exception)
                {
                    // Any exception during the check returns false, so the update is never
                    // attempted when the usage check cannot run.
                    return false;
                }
                finally
                {
                    // This finally runs before either return above and before the second block
                    // starts, so the company connection is closed before the control connection is
                    // used.
                    mConexion.closeConexionPostgreSQL();
                }

                // Licenca nao esta em uso - faz o UPDATE
                try
                {
                    // The COALESCE(..., 0) = 0 condition makes the link write-once. A NULL or 0
                    // sca_id_login_password gets the new id, while an existing 42 stays as it is,
                    // zero rows change, and the method returns false.
                    string stringSQL = "UPDATE sia_controle_acesso SET sca_id_login_password = @idLoginPassword " +
                                       "WHERE id_sia_controle_acesso = @idSca " +
                                       "AND COALESCE(sca_id_login_password, 0) = 0";

                    using var comando = new NpgsqlCommand(stringSQL, mConexionSIAControle.getConexionPostgreControle())
                    {
                        Parameters =
                        {
                            new NpgsqlParameter("@idLoginPassword", idLoginPassword),
                            new NpgsqlParameter("@idSca", idScaControle)
                        }
                    };
                    // False also covers a nonexistent id_sia_controle_acesso, because it likewise
                    // updates zero rows.
                    return comando.ExecuteNonQuery() > 0;
                }
                catch (Exception)
                {
                    return false;
                }
                finally
                {
                    mConexionSIAControle.closeConexionPostgreControle();
                }
            }

            /// <summary>
            /// Records one logged-in session row in the control database and returns true when the
            /// insert affected a row. Each successful call adds one row to what
            /// consultaQuantidadeLoginLogado counts for the same idEmpresa.
            /// </summary>
            public bool agregarControleLicencaLogin(string login, string pessoaNome, string pessoaSobrenome, int idLoginPassword, int idEmpresa, string ipLogado)
            {
                String stringSQL = "INSERT INTO sia_controle_licenca_login " +
                        " ( scll_lp_login, scll_nome_pessoa, scll_sobrenome_pessoa, scll_id_login_password, scll_id_empresa, scll_ip_logado) " +
                        " values (@scll_lp_login, @scll_nome_pessoa, @scll_sobrenome_pessoa, @scll_id_login_password, @scll_id_empresa,@scll_ip_logado)";
                bool resultado = false;
                try
                {
                    using var comando = new NpgsqlCommand(stringSQL, mConexionSIAControle.getConexionPostgreControle())
                    {
                        Parameters =
                        {
                            new NpgsqlParameter("@scll_lp_login", login),
                            new NpgsqlParameter("@scll_nome_pessoa", pessoaNome),
                            new NpgsqlParameter("@scll_sobrenome_pessoa", pessoaSobrenome),
                            new NpgsqlParameter("@scll_id_login_password", idLoginPassword),
                            new NpgsqlParameter("@scll_id_empresa", idEmpresa),
                            new NpgsqlParameter("@scll_ip_logado", ipLogado)
                        }
                    };

                    // A successful INSERT of one row gives 1, so the result is true.
                    resultado = comando.ExecuteNonQuery() > 0;
                }
                catch (NpgsqlException e)
                {
                    // Only NpgsqlException is caught; the error is shown and the result stays
                    // false.
                    ErroHelper.Mostrar(e, "Erro ao verificar valor no banco de dados Server");
                }
                finally
                {
                    mConexionSIAControle.getConexionPostgreControle().Close();
                }
                return resultado;
            }

            /// <summary>
            /// Returns the number of session rows stored for the company in
            /// sia_controle_licenca_login. It returns 0 both when there are none and when an
            /// NpgsqlException occurs, so an error reads the same as "no sessions".
            /// </summary>
            public int consultaQuantidadeLoginLogado(int idEmpresa)
            {
                int quantidade = 0;

                // Conta sessoes ativas de TODOS os admins da empresa (nao apenas o atual)
                string stringSQL = "SELECT COUNT(scll_id_empresa) FROM " +
                                    "sia_controle_licenca_login WHERE scll_id_empresa = @idEmpresa";

                try
                {
                    using var comando = new NpgsqlCommand(stringSQL, mConexionSIAControle.getConexionPostgreControle())
                    {
                        Parameters = { new NpgsqlParameter("@idEmpresa", idEmpresa) }
                    };
                    // COUNT always returns exactly one row, so the scalar is a number even when no
                    // rows match.
                    quantidade = Convert.ToInt32(comando.ExecuteScalar());
                }
                catch (NpgsqlException e)
                {
                    ErroHelper.Mostrar(e, "Erro ao contar registros");
                }
                finally
                {
                    mConexionSIAControle.getConexionPostgreControle().Close();
                }

                return quantidade;
            }

            /// <summary>
            /// Reads every row of sia_controle_geral into a GetSetGlobal, appends each to vGetSetG
            /// and returns that list. The list is not cleared first, so calling this twice without
            /// LimparListaControleVersao between leaves each row in the list twice.
            /// </summary>
            public List<GetSetGlobal> sc_ControleGeral()
            {
                // Every column except the id is cast to text and COALESCEd to '', so GetString
                // below never meets a NULL. The port columns arrive as text and are parsed into
                // numbers afterward.
                String stringSQL = "SELECT sia_controle_geral.id_sia_controle_geral, " +
                                   "COALESCE(sia_controle_geral.scg_versao_estavel::text, '') AS scg_versao_estavel, " +
                                   "COALESCE(sia_controle_geral.scg_versao_beta::text, '') AS scg_versao_beta, " +
                                   "COALESCE(sia_controle_geral.scg_versao_minima::text, '') AS scg_versao_minima, " +
                                   "COALESCE(sia_controle_geral.scg_ativar_atualizacao::text, '') AS scg_ativar_atualizacao, " +
                                   "COALESCE(sia_controle_geral.scg_descricao_atualizacao::text, '') AS scg_descricao_atualizacao, " +
                                   "COALESCE(sia_controle_geral.scg_nota_abertura::text, '') AS scg_nota_abertura, " +
                                   "COALESCE(sia_controle_geral.scg_ftp_host::text, '') AS scg_ftp_host, " +
                                   "COALESCE(sia_controle_geral.scg_ftp_porta::text, '') AS scg_ftp_porta, " +
                                   "COALESCE(sia_controle_geral.scg_ftp_usuario::text, '') AS scg_ftp_usuario, " +
                                   "COALESCE(sia_controle_geral.scg_bd_senha::text, '') AS scg_bd_senha, " +
                                   "COALESCE(sia_controle_geral.scg_ftp_senha::text, '') AS scg_ftp_senha, " +
                                   "COALESCE(sia_controle_geral.scg_ftp_modo_transferencia::text, '') AS scg_ftp_modo_transferencia, " +
                                   "COALESCE(sia_controle_geral.scg_ftp_local_download::text, '') AS scg_ftp_local_download, " +
                                   "COALESCE(sia_controle_geral.scg_bd_host::text, '') AS scg_bd_host, " +
                                   "COALESCE(sia_controle_geral.scg_bd_porta::text, '') AS scg_bd_porta, " +
                                   "COALESCE(sia_controle_geral.scg_bd_nome_banco_dados::text, '') AS scg_bd_nome_banco_dados, " +
                                   "COALESCE(sia_controle_geral.scg_bd_usuario::text, '') AS scg_bd_usuario " +
                                   "FROM sia_controle_geral ";

                NpgsqlDataReader registro = null;

                try
                {
                    // Usar conexão da Control DB
                    var conexaoControle = mConexionSIAControle.getConexionPostgreControle();
                    NpgsqlCommand comandoSQL = new NpgsqlCommand(stringSQL)
                    {
                        Connection = conexaoControle
                    };

                    // The reader runs on the control database connection obtained just above.
                    registro = comandoSQL.ExecuteReader(CommandBehavior.Default);
                    while (registro.Read())
                    {
                        GetSetGlobal gsGlobal = new GetSetGlobal();

                        // The id is not cast to text, so it is read with GetValue and converted,
                        // which accepts whichever integer type the column holds.
                        gsGlobal.id_sia_controle_geral = Convert.ToInt32(registro.GetValue(registro.GetOrdinal("id_sia_controle_geral")));
                        gsGlobal.scg_versao_estavel = registro.GetString(registro.GetOrdinal("scg_versao_estavel"));
                        gsGlobal.scg_versao_beta = registro.GetString(registro.GetOrdinal("scg_versao_beta"));
                        gsGlobal.scg_versao_minima = registro.GetString(registro.GetOrdinal("scg_versao_minima"));
                        gsGlobal.scg_ativar_atualizacao = registro.GetString(registro.GetOrdinal("scg_ativar_atualizacao"));
                        gsGlobal.scg_descricao_atualizacao = registro.GetString(registro.GetOrdinal("scg_descricao_atualizacao"));
                        gsGlobal.scg_nota_abertura = registro.GetString(registro.GetOrdinal("scg_nota_abertura"));
                        gsGlobal.scg_ftp_host = registro.GetString(registro.GetOrdinal("scg_ftp_host"));

                        int port;
                        // The TryParse result is ignored, so a failed parse leaves the port at 0.
                        // Examples: '' gives 0, ' 2121 ' gives 2121 and 'abc' gives 0.
                        Int32.TryParse(registro.GetString(registro.GetOrdinal("scg_ftp_porta")).Trim(), out port);
                        gsGlobal.scg_ftp_porta = port;

                        gsGlobal.scg_ftp_usuario = registro.GetString(registro.GetOrdinal("scg_ftp_usuario"));
                        gsGlobal.scg_bd_senha = registro.GetString(registro.GetOrdinal("scg_bd_senha"));
                        gsGlobal.scg_ftp_senha = registro.GetString(registro.GetOrdinal("scg_ftp_senha"));
                        gsGlobal.scg_ftp_modo_transferencia = registro.GetString(registro.GetOrdinal("scg_ftp_modo_transferencia"));
                        gsGlobal.scg_ftp_local_download = registro.GetString(registro.GetOrdinal("scg_ftp_local_download"));
                        gsGlobal.scg_bd_host = registro.GetString(registro.GetOrdinal("scg_bd_host"));

                        // Tratar valores vazios ao converter para int
                        int bdPorta;
                        // Same parsing as the FTP port: an empty or non-numeric value from the
                        // COALESCE above becomes 0.
                        Int32.TryParse(registro.GetString(registro.GetOrdinal("scg_bd_porta")).Trim(), out bdPorta);
                        gsGlobal.scg_bd_porta = bdPorta;

                        gsGlobal.scg_bd_nome_banco_dados = registro.GetString(registro.GetOrdinal("scg_bd_nome_banco_dados"));
                        gsGlobal.scg_bd_usuario = registro.GetString(registro.GetOrdinal("scg_bd_usuario"));

                        vGetSetG.Add(gsGlobal);
                    }
                    // The reader is closed before the finally block closes the connections it
                    // depends on.
                    registro.Close();
                }
                catch (NpgsqlException e)
                {
                    // Only NpgsqlException is caught, and the list is still returned with any rows
                    // added before the error.
                    ErroHelper.Mostrar(e, null);
                }
                finally
                {
                    // Both wrappers are closed here, the control one because it served the reader.
                    mConexion.closeConexionPostgreSQL();
                    mConexionSIAControle.closeConexionPostgreControle();
                }

                return vGetSetG;
            }

            /// <summary>
            /// Returns the newest sia_controle_versao row (the highest id) as a one-item list. The
            /// list is empty when the table has no rows or an NpgsqlException occurs before a row
            /// is read. Clearing first also removes anything sc_ControleGeral added to the shared
            /// list.
            /// </summary>
            public List<GetSetGlobal> sc_ControleVersao()
            {
                LimparListaControleVersao();
                // The numbered column comments only show the select order; the fields below are
                // read by name through GetOrdinal, so reordering the columns does not change the
                // results.
                String stringSQL = "SELECT sia_controle_versao.id_sia_controle_versao," + //0
                                   "sia_controle_versao.scv_atualizacao_obrigatoria," + // 1
                                   "sia_controle_versao.scv_ativar_atualizacao," +      // 2
                                   "sia_controle_versao.scv_ativar_video," +            // 3
                                   "sia_controle_versao.scv_url_video," +               // 4
                                   "sia_controle_versao.scv_versao_principal," +        // 5
                                   "sia_controle_versao.scv_versao_menor," +            // 6
                                   "sia_controle_versao.scv_versao_parche," +           // 7
                                   "sia_controle_versao.scv_versao_build," +            // 8
                                   "sia_controle_versao.scv_versao_revisao," +          // 9
                                   "sia_controle_versao.scv_nota_abertura," +           // 10
                                   "sia_controle_versao.scv_data_lancamento," +         // 11
                                   "sia_controle_versao.scv_descricao_atualizacao," +   // 12
                                   "sia_controle_versao.scv_descricao_reduzida_atualizacao, " + // 13
                                   "sia_controle_versao.scv_estado_desenvolvimento " +  // 14
                                   "FROM sia_controle_versao " +
                                   "ORDER BY id_sia_controle_versao DESC LIMIT 1";
                NpgsqlDataReader registro = null;

                try
                {
                    // Usar conexão da Control DB
                    var conexaoControle = mConexionSIAControle.getConexionPostgreControle();
                    NpgsqlCommand comandoSQL = new NpgsqlCommand(stringSQL)
                    {
                        Connection = conexaoControle
                    };

                    // ORDER BY DESC with LIMIT 1 means the loop below runs at most once.
                    registro = comandoSQL.ExecuteReader(CommandBehavior.Default);
                    while (registro.Read())
                    {
                        GetSetGlobal gsGlobal = new GetSetGlobal();

                        // The release date, video URL, notes and descriptions are checked for null.
                        // The other columns are read directly with GetInt32 and GetString.
                        gsGlobal.id_sia_controle_versao = registro.GetInt32(registro.GetOrdinal("id_sia_controle_versao"));
                        gsGlobal.scv_atualizacao_obrigatoria = registro.GetInt32(registro.GetOrdinal("scv_atualizacao_obrigatoria"));
                        gsGlobal.scv_ativar_atualizacao = registro.GetInt32(registro.GetOrdinal("scv_ativar_atualizacao"));
                        gsGlobal.scv_ativar_video = registro.GetInt32(registro.GetOrdinal("scv_ativar_video"));
                        gsGlobal.scv_url_video = registro.IsDBNull(registro.GetOrdinal("scv_url_video")) ? "" : registro.GetString(registro.GetOrdinal("scv_url_video"));
                        gsGlobal.scv_versao_principal = registro.GetInt32(registro.GetOrdinal("scv_versao_principal"));
                        gsGlobal.scv_versao_menor = registro.GetInt32(registro.GetOrdinal("scv_versao_menor"));
                        gsGlobal.scv_versao_parche = registro.GetInt32(registro.GetOrdinal("scv_versao_parche"));
                        gsGlobal.scv_versao_build = registro.GetInt32(registro.GetOrdinal("scv_versao_build"));
                        gsGlobal.scv_versao_revisao = registro.GetInt32(registro.GetOrdinal("scv_versao_revisao"));
                        gsGlobal.scv_nota_abertura = registro.IsDBNull(registro.GetOrdinal("scv_nota_abertura")) ? "" : registro.GetString(registro.GetOrdinal("scv_nota_abertura"));
                        int ordinalData = registro.GetOrdinal("scv_data_lancamento");
                        // A missing release date becomes null rather than "", unlike the text
                        // columns; a present one is formatted as year-month-day text.
                        gsGlobal.scv_data_lancamento = registro.IsDBNull(ordinalData) ? null : registro.GetDateTime(ordinalData).ToString("yyyy-MM-dd");
                        gsGlobal.scv_descricao_atualizacao = registro.IsDBNull(registro.GetOrdinal("scv_descricao_atualizacao")) ? "" : registro.GetString(registro.GetOrdinal("scv_descricao_atualizacao"));
                        gsGlobal.scv_descricao_reduzida_atualizacao =
                            registro.IsDBNull(registro.GetOrdinal("scv_descricao_reduzida_atualizacao")) ? "" : registro.GetString(registro.GetOrdinal("scv_descricao_reduzida_atualizacao"));
                        // Read without an IsDBNull check, so this column must hold text for the
                        // read to succeed.
                        gsGlobal.scv_estado_desenvolvimento =
                            registro.GetString(registro.GetOrdinal("scv_estado_desenvolvimento"));
                        vGetSetG.Add(gsGlobal);
                    }
                    // The reader is closed once the single row, if any, has been read.
                    registro.Close();
                }
                catch (NpgsqlException e)
                {
                    // Only NpgsqlException is caught; the list returns empty, or with the row if
                    // the error came after it was added.
                    ErroHelper.Mostrar(e, null);
                }
                finally
                {
                    mConexion.closeConexionPostgreSQL();
                }
                return vGetSetG;
            }

            /// <summary>
            /// Empties the shared vGetSetG. sc_ControleVersao calls it first, which also affects
            /// any list reference a caller kept from an earlier sc_ControleGeral call.
            /// </summary>
            public void LimparListaControleVersao()
            {
                vGetSetG.Clear();
            }
        }
    }
}
