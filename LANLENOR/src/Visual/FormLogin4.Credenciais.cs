/*
 * Loads what the login form needs from PostgreSQL: the user's account with its person, access
 * group and access area; the company's FTP and database connection setups; the role permission
 * matrices per access area and per system part; and two per-company settings from a separate
 * control database. Each method builds a parameterized query, opens a connection through mConexion
 * or mConexionSIAControle, copies reader columns into a LoginInfo, a string or int matrix, or a
 * list, and closes that connection before returning. Database errors are caught inside each
 * method, so callers get default or partly filled results rather than Npgsql exceptions.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Npgsql;
using LANLENOR.BD;
using LANLENOR.Class;
using LANLENOR.GetSetManagement;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Windows.Forms;

namespace LANLENOR.Visual
{
    public partial class FormLogin4 : Form, IFormularioTraduzivel
    {
        #region Classes Internas

        internal partial class classAuxLogin
        {
            /// <summary>
            /// Looks up the account whose lp_login and lp_password both equal the given values. It
            /// returns a LoginInfo filled from the joined login_password, grupo_acesso, pessoa,
            /// login_empresa and area_acesso rows. All joins are INNER, so an account without a
            /// matching person, company link, group or area row returns no rows and counts as not
            /// found. The returned object is never null; check existeLoginPassword before using its
            /// fields.
            /// </summary>
            public LoginInfo existeLoginPassword(string login, string password)
            {
                int excluir = 0;
                int ativar = 1;
                int existeLogin = 0;
                LoginInfo loginInfo = new LoginInfo();
                // The WHERE clause filters only on login and password. Inactive or excluded
                // accounts are still returned, with lp_ativar and lp_excluir copied into the
                // result for the caller to check.
                string sSql = "SELECT login_password.id_login_password, login_password.lp_login, " +
                            "login_password.lp_ativar,login_password.lp_excluir, login_password.lp_tipo_usuario," +
                            " login_password.lp_fk_id_grupo_acesso, login_password.lp_fk_id_area_acesso," +
                            " login_password.lp_fk_id_posto_acesso, login_password.lp_fk_id_company, pessoa.pessoa_nome," +
                            " pessoa.pessoa_sobrenome, pessoa.pessoa_email, grupo_acesso.ga_nome, grupo_acesso.ga_comentario," +
                            " grupo_acesso.id_grupo_acesso, area_acesso.aa_nome, area_acesso.aa_comentario, area_acesso.id_area_acesso " +
                            "FROM login_password INNER JOIN grupo_acesso " +
                            "ON login_password.lp_fk_id_grupo_acesso = grupo_acesso.id_grupo_acesso INNER JOIN pessoa " +
                            "ON login_password.id_login_password = pessoa.fk_pessoa_id_login_password INNER JOIN login_empresa " +
                            "ON login_password.lp_fk_id_company = login_empresa.logemp_fk_id_empresa " +
                            "AND login_password.id_login_password = login_empresa.logemp_fk_id_login_password INNER JOIN area_acesso ON area_acesso.id_area_acesso = login_password.lp_fk_id_area_acesso " +
                            "WHERE lp_login = @login AND login_password.lp_password = @password";

                NpgsqlDataReader dr = null;
                try
                {
                    // The using block disposes only the command; the connection is closed in the
                    // finally block through mConexion.
                    using (NpgsqlCommand cmd = new NpgsqlCommand(sSql, mConexion.getConexionPostgreSQL()
                    )
                    {
                        Parameters =
                                    {
                                        new NpgsqlParameter("@login", login),
                                        new NpgsqlParameter("@password", password),
                                        new NpgsqlParameter("@excluir", excluir),
                                        new NpgsqlParameter("@ativar", ativar)
                                    }
                    })
                    {
                        dr = cmd.ExecuteReader();
                        // Each matching row overwrites every field, so with several rows the
                        // object holds the last one read; existeLogin counts how many there were.
                        while (dr.Read())
                        {
                            loginInfo.id_login_password = dr.GetInt32(dr.GetOrdinal("id_login_password"));
                            loginInfo.lp_login = dr.GetString(dr.GetOrdinal("lp_login"));
                            loginInfo.lp_ativar = dr.GetInt32(dr.GetOrdinal("lp_ativar"));
                            loginInfo.lp_excluir = dr.GetInt32(dr.GetOrdinal("lp_excluir"));
                            loginInfo.lp_tipo_usuario = dr.GetInt32(dr.GetOrdinal("lp_tipo_usuario"));
                            loginInfo.lp_fk_id_grupo_acesso = dr.GetInt32(dr.GetOrdinal("lp_fk_id_grupo_acesso"));
                            loginInfo.lp_fk_id_area_acesso = dr.GetInt32(dr.GetOrdinal("lp_fk_id_area_acesso"));
                            loginInfo.lp_fk_id_posto_acesso = dr.GetInt32(dr.GetOrdinal("lp_fk_id_posto_acesso"));
                            loginInfo.lp_fk_id_company = dr.GetInt32(dr.GetOrdinal("lp_fk_id_company"));
                            loginInfo.pessoa_nome = dr.GetString(dr.GetOrdinal("pessoa_nome"));
                            loginInfo.pessoa_sobrenome = dr.GetString(dr.GetOrdinal("pessoa_sobrenome"));
                            loginInfo.pessoa_email = dr.GetString(dr.GetOrdinal("pessoa_email"));
                            loginInfo.ga_nome = dr.GetString(dr.GetOrdinal("ga_nome"));
                            loginInfo.ga_comentario = dr.GetString(dr.GetOrdinal("ga_comentario"));
                            loginInfo.id_area_acesso = dr.GetInt32(dr.GetOrdinal("id_area_acesso"));
                            loginInfo.aa_nome = dr.GetString(dr.GetOrdinal("aa_nome"));
                            loginInfo.aa_comentario = dr.GetString(dr.GetOrdinal("aa_comentario"));
                            existeLogin++;
                        }
                        dr.Close();
                        // Only exactly one matching row marks the login as existing. Zero rows, or
                        // two or more rows for the same credentials, leave the flag false.
                        if (existeLogin == 1)
                        {
                            loginInfo.existeLoginPassword = true;
                        }
                    }
                }
                catch (NpgsqlException ex)
                {
                    // The error is shown to the user and the method still returns the LoginInfo,
                    // with existeLoginPassword left false.
                    ErroHelper.Mostrar(ex, "Erro ao verificar valor no banco de dados");
                }
                finally
                {
                    // Runs on both success and error, so every call leaves the main connection
                    // closed; the other methods here reopen it through getConexionPostgreSQL.
                    mConexion.closeConexionPostgreSQL();
                }

                return loginInfo;
            }

            /// <summary>
            /// Returns the company's active, non-excluded FTP setups as a string matrix, one setup
            /// per row in id order. Columns 0 to 11 hold id, connection name, environment category,
            /// host, port, user, password, transfer mode, download folder, comment, ativar and
            /// excluir. Numeric columns are stored as their ToString text; for example, port 21
            /// becomes "21".
            /// </summary>
            public string[,] FTPLoginPassword(int idEmpresa)
            {
                int excluir = 0;
                int ativar = 1;
                int lin = 0;
                // 21 rows by 12 columns. Rows the query does not fill stay null, so callers should
                // test a cell for null before using it.
                string[,] vConexao = new string[21, 12];

                string sql = "SELECT setup_ftp.id_setup_ftp, setup_ftp.sftp_nome_conexao, setup_ftp.sftp_categoria_ambiente, " +
                             "setup_ftp.sftp_host, setup_ftp.sftp_porta, setup_ftp.sftp_usuario, setup_ftp.sftp_senha, " +
                             "setup_ftp.sftp_modo_transferencia, setup_ftp.sftp_local_download, setup_ftp.sftp_comentario, " +
                             "setup_ftp.sftp_ativar, setup_ftp.sftp_excluir " +
                             "FROM setup_ftp " +
                             "WHERE setup_ftp.sftp_fk_id_company = @idEmpresa AND setup_ftp.sftp_ativar = @ativar " +
                             "AND setup_ftp.sftp_excluir = @excluir ORDER BY setup_ftp.id_setup_ftp";

                // One command is reused across the loop's passes. Its parameters are cleared and
                // added again each time so a pass never carries duplicate names.
                NpgsqlCommand cmd = new NpgsqlCommand(sql, mConexion.getConexionPostgreSQL());

                // The loop stops when lin reaches 2, when a pass reads no rows, or when a database
                // error occurs. lin is not reset between passes, so a second pass writes starting
                // at the row after the last one filled.
                while (lin < 2)
                {
                    cmd.Parameters.Clear();
                    cmd.Parameters.Add(new NpgsqlParameter("@idEmpresa", idEmpresa));
                    cmd.Parameters.Add(new NpgsqlParameter("@excluir", excluir));
                    cmd.Parameters.Add(new NpgsqlParameter("@ativar", ativar));

                    // Counts the rows of this pass only, unlike lin, which keeps growing across
                    // passes.
                    int linhasLidas = 0;
                    try
                    {
                        using (NpgsqlDataReader dr = cmd.ExecuteReader())
                        {
                            while (dr.Read())
                            {
                                vConexao[lin, 0] = dr.GetInt32(dr.GetOrdinal("id_setup_ftp")).ToString();
                                vConexao[lin, 1] = dr.GetString(dr.GetOrdinal("sftp_nome_conexao"));
                                vConexao[lin, 2] = dr.GetString(dr.GetOrdinal("sftp_categoria_ambiente"));
                                vConexao[lin, 3] = dr.GetString(dr.GetOrdinal("sftp_host"));
                                vConexao[lin, 4] = dr.GetInt32(dr.GetOrdinal("sftp_porta")).ToString();
                                vConexao[lin, 5] = dr.GetString(dr.GetOrdinal("sftp_usuario"));
                                vConexao[lin, 6] = dr.GetString(dr.GetOrdinal("sftp_senha"));
                                vConexao[lin, 7] = dr.GetString(dr.GetOrdinal("sftp_modo_transferencia"));
                                vConexao[lin, 8] = dr.GetString(dr.GetOrdinal("sftp_local_download"));
                                vConexao[lin, 9] = dr.GetString(dr.GetOrdinal("sftp_comentario"));
                                vConexao[lin, 10] = dr.GetInt32(dr.GetOrdinal("sftp_ativar")).ToString();
                                vConexao[lin, 11] = dr.GetInt32(dr.GetOrdinal("sftp_excluir")).ToString();
                                // lin moves to the next matrix row after each record and also
                                // drives the outer loop's stop condition.
                                lin++;
                                linhasLidas++;
                            }
                            dr.Close();
                        }
                    }
                    catch (NpgsqlException ex)
                    {
                        // After the error is reported the loop ends; rows filled before the
                        // failure stay in the returned matrix.
                        ErroHelper.Mostrar(ex, "Erro ao ler dados do banco de dados");
                        break;
                    }

                    // An empty pass ends the loop, so a company with no active FTP setup gets an
                    // all-null matrix back.
                    if (linhasLidas == 0)
                    {
                        break;
                    }
                }

                // The connection is closed once, after all passes, whether the loop ended normally
                // or on an error.
                mConexion.closeConexionPostgreSQL();
                return vConexao;
            }

            /// <summary>
            /// Reads sca_conecta_ftp_servidor_app for the company from the control database and
            /// returns it as an int. Only the first active, non-excluded row for the company is
            /// used. When there is no such row, or the query fails, the result is 0.
            /// </summary>
            public int consultaConectaFTPServidorApp(int idEmpresa)
            {
                int valor = 0;
                // The casts to INTEGER let the flag and the ativa and excluir columns be compared
                // and read as numbers whatever their stored type, as long as PostgreSQL can cast
                // them; for example, a boolean true casts to 1.
                string sql = "SELECT CAST(sia_controle_acesso.sca_conecta_ftp_servidor_app AS INTEGER) AS sca_conecta_ftp_servidor_app " +
                             "FROM sia_controle_acesso " +
                             "WHERE sia_controle_acesso.sca_id_empresa = @idEmpresa " +
                             "AND CAST(sia_controle_acesso.sca_ativa AS INTEGER) = 1 " +
                             "AND CAST(sia_controle_acesso.sca_excluir AS INTEGER) = 0 " +
                             "LIMIT 1";

                NpgsqlDataReader dr = null;
                try
                {
                    // Uses the separate control connection from mConexionSIAControle, not the main
                    // login database; the finally block below closes it.
                    NpgsqlCommand cmd = new NpgsqlCommand(sql, mConexionSIAControle.getConexionPostgreControle());
                    cmd.Parameters.Add(new NpgsqlParameter("@idEmpresa", idEmpresa));

                    dr = cmd.ExecuteReader();
                    if (dr.Read())
                    {
                        valor = Convert.ToInt32(dr.GetValue(dr.GetOrdinal("sca_conecta_ftp_servidor_app")));
                    }
                    dr.Close();
                }
                catch (NpgsqlException ex)
                {
                    // The error is shown to the user, and the method then returns 0, the same
                    // value it returns when no row matches.
                    ErroHelper.Mostrar(ex, "Erro ao ler a configuração de FTP da empresa");
                }
                finally
                {
                    mConexionSIAControle.closeConexionPostgreControle();
                }

                return valor;
            }

            /// <summary>
            /// Returns the company's country code from sca_pais_iso2 in the control database,
            /// trimmed and upper-cased. It returns an empty string when there is no active row, the
            /// column is NULL, or the query fails. For example, a stored " br " comes back as "BR".
            /// </summary>
            public string consultaPaisIso2Empresa(int idEmpresa)
            {
                string paisIso2 = "";
                string sql = "SELECT sia_controle_acesso.sca_pais_iso2 " +
                             "FROM sia_controle_acesso " +
                             "WHERE sia_controle_acesso.sca_id_empresa = @idEmpresa " +
                             "AND CAST(sia_controle_acesso.sca_ativa AS INTEGER) = 1 " +
                             "AND CAST(sia_controle_acesso.sca_excluir AS INTEGER) = 0 " +
                             "LIMIT 1";

                NpgsqlDataReader dr = null;
                try
                {
                    // Like the method above, this opens the control connection, and the finally
                    // block closes it whatever happens.
                    NpgsqlCommand cmd = new NpgsqlCommand(sql, mConexionSIAControle.getConexionPostgreControle());
                    cmd.Parameters.Add(new NpgsqlParameter("@idEmpresa", idEmpresa));

                    dr = cmd.ExecuteReader();
                    if (dr.Read())
                    {
                        int colIso2 = dr.GetOrdinal("sca_pais_iso2");
                        // NULL is checked first so it maps to "" instead of being converted.
                        // ToUpperInvariant keeps the result the same under any current culture.
                        paisIso2 = dr.IsDBNull(colIso2)
                            ? ""
                            : Convert.ToString(dr.GetValue(colIso2)).Trim().ToUpperInvariant();
                    }
                    dr.Close();
                }
                catch (NpgsqlException ex)
                {
                    // Unlike the other methods, this error goes to ErroHelper.Registrar under the
                    // method's name instead of Mostrar, and the empty default is returned.
                    ErroHelper.Registrar(ex, "frmLogin4.consultaPaisIso2Empresa");
                }
                finally
                {
                    mConexionSIAControle.closeConexionPostgreControle();
                }

                return paisIso2;
            }

            /// <summary>
            /// Follows the same pattern as FTPLoginPassword for the company's active database
            /// setups. Columns 0 to 10 hold id, connection name, environment category, host, port,
            /// database name, user, password, comment, ativar and excluir; column 11 is left null.
            /// </summary>
            public string[,] BDLoginPassword(int idEmpresa)
            {
                int excluir = 0;
                int ativar = 1;
                int lin = 0;
                // Has the same 21 by 12 shape as the FTP matrix, but the column meanings differ
                // from column 5 on. Cells that are not filled stay null.
                string[,] vConexao = new string[21, 12];

                string sql = "SELECT setup_banco_dados.id_setup_banco_dados, setup_banco_dados.sbd_nome_conexao, " +
                             "setup_banco_dados.sbd_categoria_ambiente, setup_banco_dados.sbd_host, setup_banco_dados.sbd_porta, " +
                             "setup_banco_dados.sbd_nome_banco_dados, setup_banco_dados.sbd_usuario, setup_banco_dados.sbd_senha, " +
                             "setup_banco_dados.sbd_comentario, setup_banco_dados.sbd_ativar, setup_banco_dados.sbd_excluir, " +
                             "setup_banco_dados.sbd_fk_id_company " +
                             "FROM setup_banco_dados " +
                             "WHERE setup_banco_dados.sbd_fk_id_company = @idEmpresa AND setup_banco_dados.sbd_ativar = @ativar " +
                             "AND setup_banco_dados.sbd_excluir = @excluir ORDER BY setup_banco_dados.id_setup_banco_dados";

                NpgsqlCommand cmd = new NpgsqlCommand(sql, mConexion.getConexionPostgreSQL());

                // Follows the same rules as the FTP loop: it ends when lin reaches 2, on an empty
                // pass, or on an error, and lin carries over between passes.
                while (lin < 2)
                {
                    cmd.Parameters.Clear();
                    cmd.Parameters.Add(new NpgsqlParameter("@idEmpresa", idEmpresa));
                    cmd.Parameters.Add(new NpgsqlParameter("@excluir", excluir));
                    cmd.Parameters.Add(new NpgsqlParameter("@ativar", ativar));

                    // Counts only this pass, so an empty pass is detected even after earlier rows
                    // were filled.
                    int linhasLidas = 0;
                    try
                    {
                        using (NpgsqlDataReader dr = cmd.ExecuteReader())
                        {
                            while (dr.Read())
                            {
                                vConexao[lin, 0] = dr.GetInt32(dr.GetOrdinal("id_setup_banco_dados")).ToString();
                                vConexao[lin, 1] = dr.GetString(dr.GetOrdinal("sbd_nome_conexao"));
                                vConexao[lin, 2] = dr.GetString(dr.GetOrdinal("sbd_categoria_ambiente"));
                                vConexao[lin, 3] = dr.GetString(dr.GetOrdinal("sbd_host"));
                                // The port is read as an integer and stored as text; for example,
                                // 5432 becomes "5432".
                                vConexao[lin, 4] = dr.GetInt32(dr.GetOrdinal("sbd_porta")).ToString();
                                vConexao[lin, 5] = dr.GetString(dr.GetOrdinal("sbd_nome_banco_dados"));
                                vConexao[lin, 6] = dr.GetString(dr.GetOrdinal("sbd_usuario"));
                                vConexao[lin, 7] = dr.GetString(dr.GetOrdinal("sbd_senha"));
                                vConexao[lin, 8] = dr.GetString(dr.GetOrdinal("sbd_comentario"));
                                vConexao[lin, 9] = dr.GetInt32(dr.GetOrdinal("sbd_ativar")).ToString();
                                vConexao[lin, 10] = dr.GetInt32(dr.GetOrdinal("sbd_excluir")).ToString();
                                lin++;
                                linhasLidas++;
                            }
                            dr.Close();
                        }
                    }
                    catch (NpgsqlException ex)
                    {
                        // Reports the error and leaves the loop; anything filled before the
                        // failure stays in the result.
                        ErroHelper.Mostrar(ex, "Erro ao ler dados do banco de dados");
                        break;
                    }

                    if (linhasLidas == 0)
                    {
                        break;
                    }
                }

                // Closed after the loop, once for all passes.
                mConexion.closeConexionPostgreSQL();
                return vConexao;
            }

            /// <summary>
            /// Builds the permission matrix of an access post, with one row per access area from
            /// complexClass.f_BuscaAreaAcesso in that list's order. Each row has nine int columns:
            /// acessar, somente_leitura, agregar, alterar, excluir, excluir_permanente,
            /// acessar_arq_nao_ativo, somente_leitura_arq_nao_ativo and recuperar. This column
            /// order differs from the SELECT list. Areas with no active role row keep all zeros.
            /// </summary>
            public int[,] getRolePermissaoPosto(int idEmpresa, int idPostoAcesso)
            {
                int excluir = 0;
                int ativar = 1;
                int lin = 0;
                complexClass parteClass = new complexClass();
                // The area list sets both the matrix height and the row order, so callers must use
                // the same list order to map a row back to its area.
                List<GetSetGlobal> vPartSistema = parteClass.f_BuscaAreaAcesso();
                int[,] vPostoAcessoPermissao = new int[vPartSistema.Count(), 9];

                string sql = "SELECT " +
                             " rpp.id_role_permissao_posto, " +
                             " rpp.rpp_r_posto_acesso, " +
                             " rpp.rpp_r_area_acesso, " +
                             " rpp.rpp_acessar, " +
                             " rpp.rpp_somente_leitura, " +
                             " rpp.rpp_agregar, " +
                             " rpp.rpp_alterar, " +
                             " rpp.rpp_excluir, " +
                             " rpp.rpp_excluir_permanente, " +
                             " rpp.rpp_recuperar, " +
                             " rpp.rpp_acessar_arq_nao_ativo, " +
                             " rpp.rpp_somente_leitura_arq_nao_ativo, " +
                             " rpp.rpp_ativar_role, " +
                             " rpp.rpp_excluir_role, " +
                             " rpp.rpp_id_area_acesso, " +
                             " rpp.rpp_id_posto_acesso, " +
                             " rpp.rpp_id_login_password, " +
                             " rpp.rpp_id_company " +
                             " FROM role_permissao_posto rpp " +
                             " WHERE " +
                             " rpp.rpp_id_company = @idEmpresa " +
                             " AND rpp.rpp_id_area_acesso = @vetor " +
                             " AND rpp.rpp_id_posto_acesso = @idPostoAcesso " +
                             " AND rpp.rpp_ativar_role = @ativar " +
                             " AND rpp.rpp_excluir_role = @excluir " +
                             " ORDER BY rpp.id_role_permissao_posto ASC";

                NpgsqlCommand cmd = new NpgsqlCommand(sql, mConexion.getConexionPostgreSQL());

                // Runs one query per area, filtered by company, area id and post, reusing the same
                // command and connection. With n areas that is n queries.
                for (lin = 0; lin < vPartSistema.Count; lin++)
                {
                    cmd.Parameters.Clear();
                    cmd.Parameters.Add(new NpgsqlParameter("@idEmpresa", idEmpresa));
                    cmd.Parameters.Add(new NpgsqlParameter("@vetor", vPartSistema[lin].id_area_acesso));
                    cmd.Parameters.Add(new NpgsqlParameter("@idPostoAcesso", idPostoAcesso));
                    cmd.Parameters.Add(new NpgsqlParameter("@excluir", excluir));
                    cmd.Parameters.Add(new NpgsqlParameter("@ativar", ativar));

                    try
                    {
                        NpgsqlDataReader dr = cmd.ExecuteReader();

                        // If several active roles match the same area, each one overwrites the
                        // row. The ORDER BY means the one with the highest id_role_permissao_posto
                        // wins.
                        while (dr.Read())
                        {
                            vPostoAcessoPermissao[lin, 0] = dr.GetInt32(dr.GetOrdinal("rpp_acessar"));
                            vPostoAcessoPermissao[lin, 1] = dr.GetInt32(dr.GetOrdinal("rpp_somente_leitura"));
                            vPostoAcessoPermissao[lin, 2] = dr.GetInt32(dr.GetOrdinal("rpp_agregar"));
                            vPostoAcessoPermissao[lin, 3] = dr.GetInt32(dr.GetOrdinal("rpp_alterar"));
                            vPostoAcessoPermissao[lin, 4] = dr.GetInt32(dr.GetOrdinal("rpp_excluir"));
                            vPostoAcessoPermissao[lin, 5] = dr.GetInt32(dr.GetOrdinal("rpp_excluir_permanente"));
                            vPostoAcessoPermissao[lin, 6] = dr.GetInt32(dr.GetOrdinal("rpp_acessar_arq_nao_ativo"));
                            vPostoAcessoPermissao[lin, 7] = dr.GetInt32(dr.GetOrdinal("rpp_somente_leitura_arq_nao_ativo"));
                            // recuperar goes to column 8, after the two columns for inactive
                            // files, even though it comes earlier in the SELECT.
                            vPostoAcessoPermissao[lin, 8] = dr.GetInt32(dr.GetOrdinal("rpp_recuperar"));
                        }
                        dr.Close();
                    }
                    catch (NpgsqlException ex)
                    {
                        // The error is only written to the console. The loop moves on to the next
                        // area, and the failed row stays zero, which reads as no permission.
                        Console.WriteLine("Erro ao ler dados do banco de dados: " + ex.Message);
                    }
                }

                // Closed once, after every area has been queried.
                mConexion.closeConexionPostgreSQL();
                return vPostoAcessoPermissao;
            }

            /// <summary>
            /// Works like getRolePermissaoPosto but for an access group. There is one row per
            /// system part from f_BuscaParteSistema, matched on rps_id_parte_sistema. Each row has
            /// seven columns: acessar, somente_leitura, agregar, alterar, excluir,
            /// excluir_permanente and recuperar. Parts with no active role row stay zero.
            /// </summary>
            public int[,] getRolePermissaoSistema(int idEmpresa, int idGrupoAcesso)
            {
                int excluir = 0;
                int ativar = 1;
                int lin = 0;
                complexClass parteClass = new complexClass();
                List<GetSetGlobal> vPartSistema = parteClass.f_BuscaParteSistema();
                // The height follows the system-part list, so a part added in the database grows
                // the matrix without code changes.
                int[,] vConexao = new int[vPartSistema.Count(), 7];

                string sql = "SELECT role_permissao_sistema.rps_r_parte_sistema, role_permissao_sistema.id_role_permissao_sistema, " +
                             "role_permissao_sistema.rps_r_grupo_acesso, " +
                             "role_permissao_sistema.rps_acessar, role_permissao_sistema.rps_somente_leitura, role_permissao_sistema.rps_agregar, " +
                             "role_permissao_sistema.rps_alterar, role_permissao_sistema.rps_excluir, role_permissao_sistema.rps_excluir_permanente, " +
                             "role_permissao_sistema.rps_recuperar, " +
                             "role_permissao_sistema.rps_ativar_role, role_permissao_sistema.rps_excluir_role, " +
                             "role_permissao_sistema.rps_id_parte_sistema, role_permissao_sistema.rps_id_grupo_acesso, " +
                             "role_permissao_sistema.rps_id_login_password, " +
                             "role_permissao_sistema.rps_id_company " +
                             "FROM role_permissao_sistema " +
                             "WHERE role_permissao_sistema.rps_id_company = @idEmpresa AND " +
                             "role_permissao_sistema.rps_id_grupo_acesso = @idGrupoAcesso AND " +
                             "role_permissao_sistema.rps_ativar_role = @ativar AND role_permissao_sistema.rps_excluir_role = @excluir " +
                             "AND role_permissao_sistema.rps_id_parte_sistema = @vetor ORDER BY role_permissao_sistema.id_role_permissao_sistema ASC";

                NpgsqlCommand cmd = new NpgsqlCommand(sql, mConexion.getConexionPostgreSQL());

                for (lin = 0; lin < vPartSistema.Count; lin++)
                {
                    cmd.Parameters.Clear();
                    cmd.Parameters.Add(new NpgsqlParameter("@idEmpresa", idEmpresa));
                    cmd.Parameters.Add(new NpgsqlParameter("@idGrupoAcesso", idGrupoAcesso));
                    cmd.Parameters.Add(new NpgsqlParameter("@excluir", excluir));
                    cmd.Parameters.Add(new NpgsqlParameter("@ativar", ativar));
                    // The part id is bound to @vetor, so row lin of the matrix belongs to
                    // vPartSistema[lin].
                    cmd.Parameters.Add(new NpgsqlParameter("@vetor", vPartSistema[lin].id_sia_parte_sistema));

                    try
                    {
                        NpgsqlDataReader dr = cmd.ExecuteReader();

                        // When more than one role matches, the one with the highest
                        // id_role_permissao_sistema overwrites the earlier ones.
                        while (dr.Read())
                        {
                            vConexao[lin, 0] = dr.GetInt32(dr.GetOrdinal("rps_acessar"));
                            vConexao[lin, 1] = dr.GetInt32(dr.GetOrdinal("rps_somente_leitura"));
                            vConexao[lin, 2] = dr.GetInt32(dr.GetOrdinal("rps_agregar"));
                            vConexao[lin, 3] = dr.GetInt32(dr.GetOrdinal("rps_alterar"));
                            vConexao[lin, 4] = dr.GetInt32(dr.GetOrdinal("rps_excluir"));
                            vConexao[lin, 5] = dr.GetInt32(dr.GetOrdinal("rps_excluir_permanente"));
                            vConexao[lin, 6] = dr.GetInt32(dr.GetOrdinal("rps_recuperar"));
                        }
                        dr.Close();
                    }
                    catch (NpgsqlException ex)
                    {
                        // Written to the console only; the row for that part stays zero and the
                        // loop continues.
                        Console.WriteLine("Erro ao ler dados do banco de dados: " + ex.Message);
                    }
                }

                mConexion.closeConexionPostgreSQL();
                return vConexao;
            }

            /// <summary>
            /// Variant of getRolePermissaoSistema that matches roles by the text label in
            /// rps_ponto_acesso instead of a part id. It returns a fixed 19 by 6 matrix with no
            /// recuperar column.
            /// </summary>
            public int[,] getRolePermissaoSistema_(int idEmpresa, int idGrupoAcesso)
            {
                int excluir = 0;
                int ativar = 1;
                int lin = 0;
                // The labels are compared with = in SQL, so each must match the stored
                // rps_ponto_acesso text exactly, including spelling and case. Row lin of the
                // result belongs to vPontoAcesso[lin].
                string[] vPontoAcesso = new string[] { "CADASTRO BASE", "TECNICO", "SISTEMA", "CLIENTE", "FAMILIA MAQUINA",
                    "FAMILA PRODUCTO", "MATERIAL INTERNO", "TIPO MAQUINA", "TIPO DE PLANO", "CODIGO PRODUCTO COMPLEMENTO",
                    "PLANO", "GRUPO DE ACESSO", "AREA DE ACCESO", "ROLE", "USUARIO", "CONFIGURACION", "CONEXION", "BASE DE DATOS", "FTP"};
                // 19 rows, one per label above. The loop bound below repeats the same literal, so
                // the array, this size and that bound must change together.
                int[,] vConexao = new int[19, 6];

                string sql = "SELECT role_permissao_sistema.rps_ponto_acesso, role_permissao_sistema.rps_tipo, " +
                             "role_permissao_sistema.rps_acessar, role_permissao_sistema.rps_somente_leitura, role_permissao_sistema.rps_agregar, " +
                             "role_permissao_sistema.rps_alterar, role_permissao_sistema.rps_excluir, role_permissao_sistema.rps_excluir_permanente, " +
                             "role_permissao_sistema.rps_ativar_role, role_permissao_sistema.rps_excluir_role, " +
                             "role_permissao_sistema.rps_id_grupo_acesso, " +
                             "role_permissao_sistema.rps_id_login_password, " +
                             "role_permissao_sistema.rps_id_company " +
                             "FROM role_permissao_sistema " +
                             "WHERE role_permissao_sistema.rps_id_company = @idEmpresa AND " +
                             "role_permissao_sistema.rps_id_grupo_acesso = @idGrupoAcesso AND " +
                             "role_permissao_sistema.rps_ativar_role = @ativar AND role_permissao_sistema.rps_excluir_role = @excluir " +
                             "AND role_permissao_sistema.rps_ponto_acesso = @vetorPontAcesso ORDER BY role_permissao_sistema.id_role_permissao_sistema";

                NpgsqlCommand cmd = new NpgsqlCommand(sql, mConexion.getConexionPostgreSQL());

                for (lin = 0; lin < 19; lin++)
                {
                    cmd.Parameters.Clear();
                    cmd.Parameters.Add(new NpgsqlParameter("@idEmpresa", idEmpresa));
                    cmd.Parameters.Add(new NpgsqlParameter("@idGrupoAcesso", idGrupoAcesso));
                    cmd.Parameters.Add(new NpgsqlParameter("@excluir", excluir));
                    cmd.Parameters.Add(new NpgsqlParameter("@ativar", ativar));
                    // Each pass binds the next label; the other four parameters repeat unchanged.
                    cmd.Parameters.Add(new NpgsqlParameter("@vetorPontAcesso", vPontoAcesso[lin]));

                    try
                    {
                        NpgsqlDataReader dr = cmd.ExecuteReader();

                        // The last matching row wins; labels with no active role keep zeros.
                        while (dr.Read())
                        {
                            vConexao[lin, 0] = dr.GetInt32(dr.GetOrdinal("rps_acessar"));
                            vConexao[lin, 1] = dr.GetInt32(dr.GetOrdinal("rps_somente_leitura"));
                            vConexao[lin, 2] = dr.GetInt32(dr.GetOrdinal("rps_agregar"));
                            vConexao[lin, 3] = dr.GetInt32(dr.GetOrdinal("rps_alterar"));
                            vConexao[lin, 4] = dr.GetInt32(dr.GetOrdinal("rps_excluir"));
                            vConexao[lin, 5] = dr.GetInt32(dr.GetOrdinal("rps_excluir_permanente"));
                        }
                        dr.Close();
                    }
                    catch (NpgsqlException ex)
                    {
                        // Written to the console; the loop goes on and that label's row stays
                        // zero.
                        Console.WriteLine("Erro ao ler dados do banco de dados: " + ex.Message);
                    }
                }

                mConexion.closeConexionPostgreSQL();
                return vConexao;
            }

            /// <summary>
            /// Adds to vGetSetG the connection names of the active, non-excluded database setups of
            /// the logged-in user's company, then returns that list. It reads the company id from
            /// gv.GlobalVariables.id_empresaUsuarioLogado at call time, so it gives the intended
            /// rows only once that value has been set.
            /// </summary>
            public List<GetSetGlobal> fa_PreencherComboBoxCategoriaAmbiente()
            {
                int excluir = 0;
                int ativar = 1;

                string sql = "SELECT setup_banco_dados.sbd_nome_conexao, setup_banco_dados.sbd_categoria_ambiente " +
                             "FROM setup_banco_dados WHERE setup_banco_dados.sbd_ativar = @ativar AND setup_banco_dados.sbd_excluir = @excluir " +
                             "AND setup_banco_dados.sbd_fk_id_company = @idEmpresa";

                NpgsqlDataReader dr = null;
                try
                {
                    // The connection is assigned in the object initializer. The using disposes
                    // only the command, and the finally block closes the connection.
                    using (NpgsqlCommand cmd = new NpgsqlCommand(sql)
                    {
                        Connection = mConexion.getConexionPostgreSQL(),
                        Parameters =
                                    {
                                        new NpgsqlParameter("@excluir", excluir),
                                        new NpgsqlParameter("@ativar", ativar),
                                        new NpgsqlParameter("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado)
                                    }
                    })
                    {
                        dr = cmd.ExecuteReader();
                        while (dr.Read())
                        {
                            // Creates a new GetSetGlobal per row, with only sbd_nome_conexao set.
                            GetSetGlobal fg = new GetSetGlobal();
                            fg.sbd_nome_conexao = dr.GetString(dr.GetOrdinal("sbd_nome_conexao"));
                            // Rows are appended and the list is not cleared first, so entries
                            // already in vGetSetG stay ahead of the new ones.
                            vGetSetG.Add(fg);
                        }
                        dr.Close();
                    }
                }
                catch (NpgsqlException ex)
                {
                    // On error, the returned list holds whatever rows were added before the
                    // failure.
                    ErroHelper.Mostrar(ex, null);
                }
                finally
                {
                    mConexion.closeConexionPostgreSQL();
                }
                // Returns the shared list itself, so changes the caller makes to it also change
                // vGetSetG.
                return vGetSetG;
            }

        }

        #endregion
    }
}
