/*
 * Database helpers nested in FormLogin4's classAuxLogin, plus small data holders that the login
 * flow fills. Most helpers build a parameterized Npgsql command on a connection from mConexion,
 * run it and close the connection afterwards; sc_ControleAcesso uses mConexionSIAControle instead.
 * They turn affected-row counts into 1/0 flags or booleans, and reader rows into GetSetGlobal
 * lists. sc_ControleAcesso and consulta both write into the shared field vGetSetG: the first
 * appends to it, the second replaces it first. Several writes and the user listing take the user
 * and company ids from GlobalVariables, which ExecutarLoginAsync fills after a successful login,
 * so they rely on that step having run.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using Npgsql;
using LANLENOR.Class;
using LANLENOR.GetSetManagement;
using gv;

namespace LANLENOR.Visual
{
    #region FormLogin4

    public partial class FormLogin4 : Form, IFormularioTraduzivel
    {
        // Classe auxiliar para gerenciar os processos de login
        internal partial class classAuxLogin
        {
            #region Functions

            /// Seleciona controle de acesso para a empresa.
            public List<GetSetGlobal> sc_ControleAcesso(int idEmpresa)
            {
                // Inicializa as variáveis para o comando SQL
                int excluir = 0; // Critério para sca_excluir = 0
                int ativar = 1;  // Critério para sca_ativa = 1
                idEmpresa = 1;


                // Chama a função consultaKeyControleAcesso
                string scaKeyResult = consultaKeyControleAcesso(idEmpresa);


                // Comando SQL ajustado para comparar sca_key com o resultado de consultaKeyControleAcesso
                string comando = "SELECT sia_controle_acesso.id_sia_controle_acesso, sia_controle_acesso.sca_key, sia_controle_acesso.sca_id_empresa, sia_controle_acesso.sca_nome_empresa, sia_controle_acesso.sca_id_login_password, sia_controle_acesso.sca_nome_pessoa, sia_controle_acesso.sca_sobrenome_pessoa, sia_controle_acesso.sca_ativa, sia_controle_acesso.sca_excluir, sia_controle_acesso.sca_quantidade_licenca, sia_controle_acesso.sca_quantidade_banco_dados, sia_controle_acesso.sca_quantidade_ftp, sia_controle_acesso.sca_armazenamento_gb_ftp, sia_controle_acesso.sca_timestamp, sia_controle_acesso.sca_tipo_software, sia_controle_acesso.sca_tipoSaaS, sia_controle_acesso.sca_origem_bd FROM sia_controle_acesso WHERE sia_controle_acesso.sca_ativa = @ativar AND sia_controle_acesso.sca_excluir = @excluir AND sia_controle_acesso.sca_key = @sca_key";


                NpgsqlDataReader dr = null;


                try
                {
                    // The command runs on the control-database connection, and only records with
                    // sca_ativa = 1 and sca_excluir = 0 whose key matches come back.
                    dr = new NpgsqlCommand(comando)
                    {
                        Connection = this.mConexionSIAControle.getConexionPostgreControle(),
                        Parameters =
                {
                    new NpgsqlParameter("@excluir", excluir),
                    new NpgsqlParameter("@ativar", ativar),
                    new NpgsqlParameter("@sca_key", scaKeyResult) // Usa o resultado da função como parâmetro
                }
                    }.ExecuteReader(CommandBehavior.Default);

                    // Processa os dados retornados
                    while (dr.Read())
                    {
                        // Each row becomes a fresh GetSetGlobal, and columns are located by name
                        // through GetOrdinal, so the order of the SELECT list does not matter.
                        var element = new GetSetGlobal();

                        // GetInt32, GetString and GetFloat need a non-NULL value of a compatible
                        // type; a NULL in any of these columns raises an exception instead of
                        // yielding a default.
                        element.id_sia_controle_acesso = dr.GetInt32(dr.GetOrdinal("id_sia_controle_acesso"));
                        element.sca_key = dr.GetString(dr.GetOrdinal("sca_key"));
                        element.sca_id_empresa = dr.GetInt32(dr.GetOrdinal("sca_id_empresa"));
                        element.sca_nome_empresa = dr.GetString(dr.GetOrdinal("sca_nome_empresa"));
                        element.sca_id_login_password = dr.GetInt32(dr.GetOrdinal("sca_id_login_password"));
                        element.sca_nome_pessoa = dr.GetString(dr.GetOrdinal("sca_nome_pessoa"));
                        element.sca_sobrenome_pessoa = dr.GetString(dr.GetOrdinal("sca_sobrenome_pessoa"));
                        element.sca_ativa = dr.GetInt32(dr.GetOrdinal("sca_ativa"));
                        element.sca_excluir = dr.GetInt32(dr.GetOrdinal("sca_excluir"));
                        element.sca_quantidade_licenca = dr.GetInt32(dr.GetOrdinal("sca_quantidade_licenca"));
                        element.sca_quantidade_banco_dados = dr.GetInt32(dr.GetOrdinal("sca_quantidade_banco_dados"));
                        element.sca_quantidade_ftp = dr.GetInt32(dr.GetOrdinal("sca_quantidade_ftp"));
                        element.sca_armazenamento_gb_ftp = dr.GetFloat(dr.GetOrdinal("sca_armazenamento_gb_ftp"));
                        element.sca_timestamp = dr.GetString(dr.GetOrdinal("sca_timestamp"));
                        element.sca_tipo_software = dr.GetString(dr.GetOrdinal("sca_tipo_software"));
                        element.sca_tipoSaaS = dr.GetString(dr.GetOrdinal("sca_tipoSaaS"));
                        element.sca_origem_bd = dr.GetString(dr.GetOrdinal("sca_origem_bd"));

                        // vGetSetG is not cleared in this method, so rows are appended after
                        // anything the shared list already holds, and that same list object is
                        // returned.
                        vGetSetG.Add(element);
                    }

                    dr.Close();
                }
                catch (NpgsqlException ex)
                {
                    // On a database error the message is shown and the method still returns
                    // vGetSetG with whatever rows were added before the failure.
                    ErroHelper.Mostrar(ex, null);
                }
                finally
                {
                    this.mConexion.closeConexionPostgreSQL();
                }

                return vGetSetG;
            }


            /// Altera a pessoa.
            public int[] alterarPessoa(GetSetGlobal elementList)
            {
                // Index 0 carries the success flag; index 1 is never written here and stays 0.
                int[] intReturn = new int[2];
                MessageBox.Show(LanguageManager.T(""));

                // The person is found through fk_pessoa_id_login_password, matched against
                // elementList.id_login_password, and only name, surname and email change.
                int queryReturn = new NpgsqlCommand(
                    " UPDATE pessoa " +
                                          "SET pessoa_nome = @pessoa_nome, " +
                                          "pessoa_sobrenome = @pessoa_sobrenome, " +
                                          "pessoa_email = @pessoa_email " +
                                          "WHERE fk_pessoa_id_login_password = @fk_pessoa_id_login_password; ",
                    this.mConexion.getConexionPostgreSQL())
                {
                    Parameters =
                    {
                        new NpgsqlParameter("@fk_pessoa_id_login_password", elementList.id_login_password),

                        new NpgsqlParameter("@pessoa_nome", elementList.pessoa_nome),
                        new NpgsqlParameter("@pessoa_sobrenome", elementList.pessoa_sobrenome),
                        new NpgsqlParameter("@pessoa_email", elementList.pessoa_email)
                    }
                }.ExecuteNonQuery();


                // Any positive affected-row count becomes 1, so two matching person rows still
                // yield 1, and no matching row yields 0.
                intReturn[0] = queryReturn > 0 ? 1 : 0;
                MessageBox.Show("alterarPessoa = " + intReturn[0].ToString());
                this.mConexion.closeConexionPostgreSQL();


                return intReturn;
            }


            /// Altera o login da pessoa.
            public int[] alterarLoginPassword(GetSetGlobal elementList)
            {
                // As in alterarPessoa, only index 0 is set and index 1 stays 0.
                int[] intReturn = new int[2];
                MessageBox.Show(LanguageManager.T(""));

                // Login, password, access group and access area are written to the row with
                // id_login_password; the password string is stored exactly as supplied in
                // elementList.
                int queryReturn = new NpgsqlCommand(
                        " UPDATE login_password " +
                        "SET lp_login = @lp_login, " +
                        "lp_password = @lp_password, " +
                        "lp_fk_id_grupo_acesso = @lp_fk_id_grupo_acesso, " +
                        "lp_fk_id_area_acesso = @lp_fk_id_area_acesso " +
                                              "WHERE id_login_password = @id_login_password; ",
                        this.mConexion.getConexionPostgreSQL())
                {
                    Parameters =
                    {
                        new NpgsqlParameter("@lp_login", elementList.lp_login),
                        new NpgsqlParameter("@lp_password", elementList.lp_password),
                        new NpgsqlParameter("@lp_fk_id_grupo_acesso", elementList.lp_fk_id_grupo_acesso),
                        new NpgsqlParameter("@lp_fk_id_area_acesso", elementList.lp_fk_id_area_acesso),
                        new NpgsqlParameter("@id_login_password", elementList.id_login_password)
                    }
                }.ExecuteNonQuery();


                // 1 when a login with that id was found and updated, 0 when none was.
                intReturn[0] = queryReturn > 0 ? 1 : 0;
                MessageBox.Show("alterarLoginPassword = " + intReturn[0].ToString());
                this.mConexion.closeConexionPostgreSQL();


                return intReturn;
            }


            /// <summary>
            /// Updates the person linked to a login with the entered name data, server date and
            /// time, the logged-in user and company, and fixed active/not-deleted flags, then
            /// returns {success flag, updated id_pessoa}.
            /// </summary>
            public int[] alterarCadastroInicialPessoa(GetSetGlobal elementList)
            {
                int[] intReturn = new int[2];

                // The person is written as active (1) and not deleted (0), whatever its earlier
                // flags were.
                int excluir = 0;
                int ativar = 1;
                MessageBox.Show(LanguageManager.T(""));

                NpgsqlCommand cmd =
                new NpgsqlCommand(
                   " UPDATE pessoa " +
                                         "SET pessoa_nome = @pessoa_nome, " +
                                         "pessoa_sobrenome = @pessoa_sobrenome, " +
                                         "pessoa_email = @pessoa_email, " +
                                         "pessoa_data = @pessoa_data, "
                                         + "pessoa_hora = @pessoa_hora, " +
                                         "pessoa_id_login_senha = @pessoa_id_login_senha, " +
                                         "pessoa_id_empresa = @pessoa_id_empresa, " +
                                         "pessoa_ativar = @pessoa_ativar, " +
                                         "pessoa_excluir = @pessoa_excluir " +
                                            "WHERE fk_pessoa_id_login_password = @fk_pessoa_id_login_password " +
                                            "RETURNING id_pessoa;", this.mConexion.getConexionPostgreSQL());


                // Unlike alterarPessoa, the row is located through
                // elementList.fk_pessoa_id_login_password.
                cmd.Parameters.Add(new NpgsqlParameter("@fk_pessoa_id_login_password", elementList.fk_pessoa_id_login_password));
                cmd.Parameters.Add(new NpgsqlParameter("@pessoa_nome", elementList.pessoa_nome));
                cmd.Parameters.Add(new NpgsqlParameter("@pessoa_sobrenome", elementList.pessoa_sobrenome));
                cmd.Parameters.Add(new NpgsqlParameter("@pessoa_email", elementList.pessoa_email));
                // Date and time come from getServerTime, the same source agregarLoginEmpresa uses
                // for its timestamps.
                cmd.Parameters.Add(new NpgsqlParameter("@pessoa_data", getServerTime.GetLocalData()));
                cmd.Parameters.Add(new NpgsqlParameter("@pessoa_hora", getServerTime.GetLocalHora()));
                // These are the ids ExecutarLoginAsync copies from the logged-in login, so the
                // person is stamped with whoever is logged in, not with the login being edited.
                cmd.Parameters.Add(new NpgsqlParameter("@pessoa_id_login_senha", GlobalVariables.idUsuarioLogado));
                cmd.Parameters.Add(new NpgsqlParameter("@pessoa_id_empresa", GlobalVariables.id_empresaUsuarioLogado));
                cmd.Parameters.Add(new NpgsqlParameter("@pessoa_ativar", ativar));
                cmd.Parameters.Add(new NpgsqlParameter("@pessoa_excluir", excluir));

                object idPessoa = cmd.ExecuteScalar(); // RETURNING gives the updated row's id (null when no row matched); the UPDATE runs once

                // Convert.ToInt32(null) returns 0, so when no row matched the result is {0, 0}; an
                // update that hits person 42 gives {1, 42}. If several rows match, ExecuteScalar
                // yields only the first returned id.
                int queryReturn = idPessoa != null ? 1 : 0;
                int idLastPessoa = Convert.ToInt32(idPessoa);

                if (cmd.Connection != null)
                {
                    cmd.Connection.Close();
                }


                intReturn[0] = queryReturn > 0 ? 1 : 0;
                intReturn[1] = idLastPessoa;



                return intReturn;
            }


            /// Agrega a empresa para o login.
            public bool agregarLoginEmpresa(GetSetGlobal elementList, int idLastLPa)
            {
                // The id of the login_password row just created arrives as idLastLPa and is bound
                // as the link's login foreign key.
                int idLastLPb = idLastLPa;
                int excluir = 0;
                int ativar = 1;
                // id_login_empresa comes from the caller and is not generated here; the company is
                // the logged-in user's from GlobalVariables.id_empresaUsuarioLogado, and the link
                // is created active (1) and not deleted (0).
                int resultAgregarLoginEmpresa = Convert.ToInt32(new NpgsqlCommand("INSERT INTO login_empresa ( id_login_empresa, logemp_data, logemp_hora, logemp_ativar, logemp_excluir, logemp_fk_id_login_password, logemp_fk_id_empresa ) values (@id_login_empresa, @logemp_data, @logemp_hora, @logemp_ativar, @logemp_excluir, @logemp_fk_id_login_password, @logemp_fk_id_empresa)", this.mConexion.getConexionPostgreSQL())
                {
                    Parameters =
                    {
                        new NpgsqlParameter("@id_login_empresa", elementList.id_login_empresa),
                        new NpgsqlParameter("@logemp_data", getServerTime.GetLocalData()),
                        new NpgsqlParameter("@logemp_hora", getServerTime.GetLocalHora()),
                        new NpgsqlParameter("@logemp_ativar", ativar),
                        new NpgsqlParameter("@logemp_excluir", excluir),
                        new NpgsqlParameter("@logemp_fk_id_login_password", idLastLPb), // Fk da ultima pessoa cadastrada junto ao login_password
                        new NpgsqlParameter("@logemp_fk_id_empresa", GlobalVariables.id_empresaUsuarioLogado)
                    }
                }.ExecuteNonQuery());
                MessageBox.Show("resultAgregarLoginEmpresa = " + resultAgregarLoginEmpresa.ToString());
                this.mConexion.closeConexionPostgreSQL();


                // True when the INSERT added a row.
                return resultAgregarLoginEmpresa > 0 ? true : false;
            }


            /// <summary>
            /// Reports whether some other login already uses the given login text, ignoring the row
            /// whose id is passed so that an edited login does not collide with itself.
            /// </summary>
            public bool fa_verificaDuplicadoLogin(int id, string valor)
            {
                bool returnTemp = false;


                NpgsqlCommand cmd;

                // Both the stored and the entered value pass through the database function
                // f_norm_texto before comparison, so equality follows whatever that function
                // returns.
                cmd = new NpgsqlCommand("SELECT COUNT(*) FROM login_password" +
                                        " WHERE f_norm_texto(lp_login) = f_norm_texto(@valor)" +
                                        " and id_login_password != @id", this.mConexion.getConexionPostgreSQL());

                cmd.Parameters.Add(new NpgsqlParameter("@id", id));
                cmd.Parameters.Add(new NpgsqlParameter("@valor", valor));

                try
                {
                    // Example: editing login 7 to a value held by login 9 counts 1 and returns
                    // true, while a value held only by login 7 counts 0 and returns false; for a
                    // new login, pass an id no row has.
                    int result = Convert.ToInt32(cmd.ExecuteScalar());
                    if (result > 0)
                    {
                        returnTemp = true;
                    }
                }
                catch (NpgsqlException ex)
                {
                    // On a database error the message is shown and false is returned, the same
                    // answer as "no duplicate".
                    ErroHelper.Mostrar(ex, "Erro ao verificar valor no banco de dados");
                }
                finally
                {
                    this.mConexion.closeConexionPostgreSQL();
                }

                return returnTemp;
            }


            /// <summary>
            /// Same check against pessoa_email, excluding the person tied to the given login id
            /// through fk_pessoa_id_login_password.
            /// </summary>
            public bool fa_verificaDuplicadoEmail(int id, string valor)
            {
                bool returnTemp = false;


                NpgsqlCommand cmd;

                cmd = new NpgsqlCommand("SELECT COUNT(*) FROM pessoa" +
                                        " WHERE f_norm_texto(pessoa_email) = f_norm_texto(@valor)" +
                                        " and fk_pessoa_id_login_password != @id", this.mConexion.getConexionPostgreSQL());

                cmd.Parameters.Add(new NpgsqlParameter("@id", id));
                cmd.Parameters.Add(new NpgsqlParameter("@valor", valor));

                try
                {
                    // A COUNT of 1 or more means another person already has the email.
                    int result = Convert.ToInt32(cmd.ExecuteScalar());
                    if (result > 0)
                    {
                        returnTemp = true;
                    }
                }
                catch (NpgsqlException ex)
                {
                    ErroHelper.Mostrar(ex, "Erro ao verificar valor no banco de dados");
                }
                finally
                {
                    this.mConexion.closeConexionPostgreSQL();
                }

                return returnTemp;
            }


            /// <summary>
            /// Soft delete: sets tide_excluir to 1 on the tipo_desenho row with
            /// elementList.id_tipo_desenho, leaving the row in the table.
            /// </summary>
            public bool excluir(GetSetGlobal elementList)
            {
                int excluir = 1;

                // The result of Show is not used, so the update below runs once the box is closed,
                // whichever button closed it.
                MessageBox.Show(LanguageManager.T("mb_79194a921a"));

                NpgsqlCommand sql =
                    new NpgsqlCommand(
                        " UPDATE tipo_desenho " +
                        "SET tide_excluir = @excluir " +
                        "WHERE id_tipo_desenho = @id_tipo_desenho",
                        this.mConexion.getConexionPostgreSQL());

                sql.Parameters.Add(new NpgsqlParameter("@excluir", excluir));
                sql.Parameters.Add(new NpgsqlParameter("@id_tipo_desenho", elementList.id_tipo_desenho));


                int resultado = sql.ExecuteNonQuery();
                if (sql.Connection != null)
                {
                    sql.Connection.Close();
                }


                // True when a row with that id existed and was flagged.
                return resultado > 0 ? true : false;
            }


            /// <summary>
            /// Lists the company's active, non-deleted logins with their person, access group and
            /// access area, optionally narrowed by a text filter.
            /// </summary>
            public List<GetSetGlobal> consulta(string filtro)
            {
                // A new list replaces vGetSetG, so rows from earlier calls are not mixed into the
                // result.
                vGetSetG = new List<GetSetGlobal>();
                int excluir = 0;
                int ativar = 1;

                // All joins are INNER, so a login without a person, a group, an area, or a
                // login_empresa row matching both its company and its own id is left out.
                string comando =
                "SELECT login_password.id_login_password, " +
                "login_password.lp_login, " +
                "login_password.lp_password, " +
                "pessoa.pessoa_nome, " +
                "pessoa.pessoa_sobrenome, " +
                "pessoa.pessoa_email, " +
                "grupo_acesso.id_grupo_acesso, " +
                "grupo_acesso.ga_nome, " +
                "grupo_acesso.ga_comentario, " +
                "login_password.lp_tipo_usuario, " +
                "area_acesso.id_area_acesso, " +
                "area_acesso.aa_nome, " +
                "area_acesso.aa_comentario, " +
                "login_password.lp_ts_salve, " +
                "login_password.lp_ativar, " +
                "login_password.lp_excluir, " +
                "login_password.lp_fk_id_company " +
                    "FROM login_password " +
                "INNER JOIN grupo_acesso ON login_password.lp_fk_id_grupo_acesso = grupo_acesso.id_grupo_acesso " +
                "INNER JOIN pessoa ON login_password.id_login_password = pessoa.fk_pessoa_id_login_password " +
                "INNER JOIN login_empresa ON login_password.lp_fk_id_company = login_empresa.logemp_fk_id_empresa " +
                    "AND login_password.id_login_password = login_empresa.logemp_fk_id_login_password " +
                "INNER JOIN area_acesso ON area_acesso.id_area_acesso = login_password.lp_fk_id_area_acesso ";


                NpgsqlDataReader dr = null;

                try
                {
                    // Only the exact empty string skips the text conditions; null takes the
                    // filtered branch.
                    if (filtro != "")
                    {
                        // Matching any one of the seven columns is enough; the company, ativar and
                        // excluir conditions apply on top of the OR group.
                        comando = comando + " WHERE  (CAST(login_password.id_login_password AS TEXT) LIKE @filtro " +
                        "OR login_password.lp_login LIKE @filtro " +
                        "OR pessoa.pessoa_nome LIKE @filtro " +
                        "OR pessoa.pessoa_sobrenome LIKE @filtro " +
                        "OR pessoa.pessoa_email LIKE @filtro " +
                        "OR grupo_acesso.ga_nome LIKE @filtro " +
                        "OR area_acesso.aa_nome LIKE @filtro) " +
                        "AND login_password.lp_fk_id_company = '" + GlobalVariables.id_empresaUsuarioLogado.ToString() + "' " +
                        "AND login_password.lp_ativar = @ativar " +
                        " AND login_password.lp_excluir = @excluir ";
                    }
                    else
                    {
                        // Without a filter, only the company, ativar = 1 and excluir = 0
                        // conditions remain.
                        comando = comando + "WHERE login_password.lp_fk_id_company = '" + GlobalVariables.id_empresaUsuarioLogado.ToString() + "'" +
                        "AND login_password.lp_ativar = @ativar " +
                        "AND login_password.lp_excluir = @excluir ";
                    }


                    // @filtro is bound in both branches as "%" + filtro + "%". For "12" it matches
                    // ids 12, 112 and 120 (cast to text) and any name or email containing "12".
                    // LIKE is case-sensitive in PostgreSQL, so "ana" misses "Ana". A null filtro
                    // becomes "%%", which matches every non-null value.
                    dr = new NpgsqlCommand(comando)
                    { Connection = this.mConexion.getConexionPostgreSQL(), Parameters = { new NpgsqlParameter("@excluir", excluir), new NpgsqlParameter("@ativar", ativar), new NpgsqlParameter("@filtro", "%" + filtro + "%") } }.ExecuteReader(CommandBehavior.Default);

                    while (dr.Read())
                    {
                        var element = new GetSetGlobal();
                        // A NULL in any column read with GetString or GetInt32 raises an
                        // InvalidCastException, which the NpgsqlException handler below does not
                        // catch.
                        element.id_login_password = dr.GetInt32(dr.GetOrdinal("id_login_password"));
                        element.lp_login = dr.GetString(dr.GetOrdinal("lp_login"));
                        element.lp_password = dr.GetString(dr.GetOrdinal("lp_password"));
                        element.pessoa_nome = dr.GetString(dr.GetOrdinal("pessoa_nome"));
                        element.pessoa_sobrenome = dr.GetString(dr.GetOrdinal("pessoa_sobrenome"));
                        element.pessoa_email = dr.GetString(dr.GetOrdinal("pessoa_email"));
                        element.id_grupo_acesso = dr.GetInt32(dr.GetOrdinal("id_grupo_acesso"));
                        element.ga_nome = dr.GetString(dr.GetOrdinal("ga_nome"));
                        element.ga_comentario = dr.GetString(dr.GetOrdinal("ga_comentario"));
                        element.lp_tipo_usuario = dr.GetInt32(dr.GetOrdinal("lp_tipo_usuario"));
                        element.id_area_acesso = dr.GetInt32(dr.GetOrdinal("id_area_acesso"));
                        element.aa_nome = dr.GetString(dr.GetOrdinal("aa_nome"));
                        element.aa_comentario = dr.GetString(dr.GetOrdinal("aa_comentario"));
                        // Convert.ToString turns a NULL timestamp into an empty string and formats
                        // other column types with the current culture.
                        element.lp_ts_salve = Convert.ToString(dr.GetValue(dr.GetOrdinal("lp_ts_salve")));

                        vGetSetG.Add(element);
                    }

                    dr.Close();
                }
                catch (NpgsqlException ex)
                {
                    // On a database error the rows read so far are still returned.
                    ErroHelper.Mostrar(ex, null);
                }
                finally
                {
                    this.mConexion.closeConexionPostgreSQL();
                }
                return vGetSetG;
            }


            /// <summary>
            /// Delegates to complexClass.f_BuscaConfiguraNomeLableCodProd. On an NpgsqlException it
            /// shows the error and returns null, which ExecutarLoginAsync checks along with Count
            /// before reading the six nlc_nome values.
            /// </summary>
            public List<GetSetGlobal> getBuscaConfiguraNomeLableCodProd(int idEmpresa)
            {
                List<GetSetGlobal> lista = null;

                try
                {
                    complexClass complex = new complexClass();
                    lista = complex.f_BuscaConfiguraNomeLableCodProd(idEmpresa);
                }
                catch (NpgsqlException ex)
                {
                    ErroHelper.Mostrar(ex, null);
                }

                return lista;
            }


            /// <summary>
            /// Result of existeLoginPassword. ExecutarLoginAsync accepts the login only when
            /// existeLoginPassword is true, lp_ativar is 1 and lp_excluir is 0, and then copies
            /// these fields into GlobalVariables.
            /// </summary>
            public class LoginInfo
            {
                public int id_login_password { get; set; }
                public string lp_login { get; set; }
                public int lp_ativar { get; set; }
                public int lp_excluir { get; set; }
                public int lp_tipo_usuario { get; set; }
                public int lp_fk_id_grupo_acesso { get; set; }
                public int lp_fk_id_area_acesso { get; set; }
                public int lp_fk_id_posto_acesso { get; set; }
                public int lp_fk_id_company { get; set; }
                /// <summary>
                /// When false, ExecutarLoginAsync tries the control-table admin fallback before
                /// giving up.
                /// </summary>
                public bool existeLoginPassword { get; set; }
                public string pessoa_nome { get; set; }
                public string pessoa_sobrenome { get; set; }
                public string pessoa_email { get; set; }
                public int id_grupo_acesso { get; set; }
                public string ga_nome { get; set; }
                public string ga_comentario { get; set; }
                public int id_area_acesso { get; set; }
                public string aa_nome { get; set; }
                public string aa_comentario { get; set; }
                public int id_setup_banco_dados { get; set; }
                public string sbd_nome_conexao { get; set; }
                public string sbd_categoria_ambiente { get; set; }
                public string sbd_host { get; set; }
                public int sbd_porta { get; set; }
                public string sbd_nome_banco_dados { get; set; }
                public string sbd_usuario { get; set; }
                public string sbd_senha { get; set; }
                public string sbd_comentario { get; set; }
                public int sbd_ativar { get; set; }
                public int sbd_excluir { get; set; }
                public int sbd_fk_id_company { get; set; }
            }

            /// <summary>
            /// Holds one integer flag per permission and has no methods.
            /// </summary>
            public class RoleInfo
            {
                public int varTeste { get; set; }
                public int ro_acessar { get; set; }
                public int ro_somente_leitura { get; set; }
                public int ro_agregar { get; set; }
                public int ro_alterar { get; set; }
                public int ro_excluir { get; set; }
                public int ro_excluir_permanente { get; set; }
            }

            /// <summary>
            /// Returned by f_BuscaAdminSIAControl during the login fallback; its ids feed
            /// f_AtualizaScaIdLoginPassword and f_AtualizaSenhaAdminLocal.
            /// </summary>
            public class AdminSIAControlInfo
{
    /// <summary>
    /// Must be true before senha is compared with the typed password.
    /// </summary>
    public bool encontrado { get; set; }
    public int id_sia_controle_acesso { get; set; }
    public int sca_id_empresa { get; set; }
    public string sca_nome_pessoa { get; set; }
    public string sca_sobrenome_pessoa { get; set; }
    /// <summary>
    /// Becomes the login used for re-authentication after the admin has been provisioned.
    /// </summary>
    public string sca_email_admin { get; set; }
    /// <summary>
    /// Compared by plain string equality with the typed password; a null or empty value never
    /// counts as a match.
    /// </summary>
    public string senha { get; set; }
}


            #endregion Functions
        }
    }

    #endregion FormLogin4

    /// <summary>
    /// Carries six per-file values and has no logic; TamanhoMb is a double, so fractional megabyte
    /// sizes are kept.
    /// </summary>
    internal class ItemArquivoParaGravar
    {
        public int IdListaArquivoItem { get; set; }
        public string NomeArquivo { get; set; }
        public string CaminhoLocal { get; set; }
        public double TamanhoMb { get; set; }
        public string UploadCrypto { get; set; }
        public string HashSha256 { get; set; }
    }
}
