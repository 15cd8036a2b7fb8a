/*
 * Reads per-company access-control data through two PostgreSQL connection helpers,
 * mConexionSIAControle and mConexion, and turns it into login-time state. That state is copies of
 * the control row in gv.GlobalVariables, license and activation checks, and the set of
 * g_MatrizRole rows to clear. Each query method opens its connection through the helper, reads
 * with a parameterized NpgsqlCommand and closes the connection in a finally block, so the calls
 * run one after another and none leaves a connection open for the next. "Active and not deleted"
 * is tested by casting the flag to text, so one filter accepts both integer and boolean columns.
 * Blocking has two steps: two getters each return row indexes, and aplicarControleRecursoEmpresa
 * unions them and clears those rows. On database errors the query methods return an empty, zero,
 * false or null value instead of throwing, except the blocking queries, which fall back to
 * blocking every row.
 */
using Npgsql;
using LANLENOR;
using LANLENOR.BD;
using LANLENOR.Class;
using LANLENOR.GetSetManagement;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace LANLENOR.Visual
{
    public partial class FormLogin4
    {
        internal partial class classAuxLogin
        {
            /// <summary>
            /// Fills the g_Sca* fields of gv.GlobalVariables from the company's control row, so it
            /// must run before code that reads those fields. When several active rows match, only
            /// the first one returned is used. When none match, or the query failed (which also
            /// yields an empty list), the fields keep their earlier values and a localized message
            /// is shown.
            /// </summary>
            public void carregarVariaveisGlobaisControleAcessoPorEmpresa(int idEmpresa)
            {

                // The query runs on the control connection and closes it before returning, so this
                // method has nothing to close.
                List<GetSetGlobal> listaConteudo = this.consultaControleAcessoPorEmpresa(idEmpresa);

                // consultaControleAcessoPorEmpresa always returns a list, so the null test is only
                // a guard; the Count test is what separates "found" from "not found".
                if (listaConteudo != null && listaConteudo.Count > 0)
                {
                    GetSetGlobal ge = listaConteudo[0];
                    gv.GlobalVariables.g_ScaKey = ge.sca_key;
                    gv.GlobalVariables.g_ScaIdEmpresa = ge.sca_id_empresa;
                    gv.GlobalVariables.g_ScaNomeEmpresa = ge.sca_nome_empresa;
                    gv.GlobalVariables.g_ScaIdLoginPassword = ge.sca_id_login_password;
                    gv.GlobalVariables.g_ScaNomePessoa = ge.sca_nome_pessoa;
                    gv.GlobalVariables.g_ScaSobrenomePessoa = ge.sca_sobrenome_pessoa;
                    gv.GlobalVariables.g_ScaQuantidadeLicenca = ge.sca_quantidade_licenca;
                    gv.GlobalVariables.g_ScaQuantidadeBancoDados = ge.sca_quantidade_banco_dados;
                    gv.GlobalVariables.g_ScaQuantidadeFTP = ge.sca_quantidade_ftp;
                    gv.GlobalVariables.g_ScaArmazenamentoGbFTP = ge.sca_armazenamento_gb_ftp;
                    gv.GlobalVariables.g_ScaTipoSoftware = ge.sca_tipo_software;
                    gv.GlobalVariables.g_ScaTipoSaaS = ge.sca_tipoSaaS;
                    gv.GlobalVariables.g_ScaOrigemBd = ge.sca_origem_bd;
                    gv.GlobalVariables.g_ScaEmailGestorAuxiliar = ge.sca_email_gestor_auxiliar;
                    gv.GlobalVariables.g_ScaSenhaEmailGestorAuxiliar = ge.sca_senha_email_gestor_auxiliar;
                    gv.GlobalVariables.g_ScaPortEmailGestorAuxiliar = ge.sca_port_email_gestor_auxiliar;
                }
                else 
                {
                    // Shown when no active, non-deleted row exists for idEmpresa; the text is
                    // looked up by key through LanguageManager.
                    MessageBox.Show(LanguageManager.T("mb_15a5433898"));
                }
            }

            /// <summary>
            /// Returns every active, non-deleted sia_controle_acesso row for idEmpresa as
            /// GetSetGlobal objects. The list is empty when nothing matches. After an
            /// NpgsqlException the error is shown through ErroHelper and whatever was read so far
            /// is returned.
            /// </summary>
            public List<GetSetGlobal> consultaControleAcessoPorEmpresa(int idEmpresa)
            {
                int ConsultarNaoExcluido = 0;
                int ConsultarAtivo = 1;
                // Casting sca_ativa and sca_excluir to text lets one filter work for both 1/0 and
                // true/false columns: a boolean true becomes 'true' and an integer 1 becomes '1',
                // and both are accepted.
                string vSQL = "SELECT " +
                              "sca_key, " +
                              "sca_id_empresa, " +
                              "sca_nome_empresa, " +
                              "sca_id_login_password, " +
                              "sca_nome_pessoa, " +
                              "sca_sobrenome_pessoa, " +
                              "sca_ativa, " +
                              "sca_excluir, " +
                              "sca_quantidade_licenca, " +
                              "sca_quantidade_banco_dados, " +
                              "sca_quantidade_ftp, " +
                              "sca_armazenamento_gb_ftp, " +
                              "sca_timestamp, " +
                              "sca_tipo_software, " +
                              "sca_tipoSaaS, " +
                              "sca_origem_bd, " +
                              "sca_email_gestor_auxiliar, " +
                              "sca_senha_email_gestor_auxiliar, " +
                              "sca_port_email_gestor_auxiliar " +
                              "FROM sia_controle_acesso " +
                              "WHERE sca_id_empresa = @idEmpresa " +
                              "AND sca_ativa::text IN ('1','t','true') " +
                              "AND sca_excluir::text IN ('0','f','false')";

                NpgsqlDataReader MyDataReader = null;
                // Created before the try, so callers always receive a list, even when the query
                // throws.
                List<GetSetGlobal> listaReturn = new List<GetSetGlobal>();

                try
                {
                    NpgsqlCommand MyCommand = new NpgsqlCommand(vSQL);
                    // Opens the control connection; the finally block below closes it whatever
                    // happens in between.
                    MyCommand.Connection = mConexionSIAControle.getConexionPostgreControle();

                    // Parâmetros
                    MyCommand.Parameters.Add(new NpgsqlParameter("@idEmpresa", idEmpresa));
                    MyCommand.Parameters.Add(new NpgsqlParameter("@ativar", ConsultarAtivo));
                    MyCommand.Parameters.Add(new NpgsqlParameter("@excluir", ConsultarNaoExcluido));

                    MyDataReader = MyCommand.ExecuteReader(CommandBehavior.Default);

                    while (MyDataReader.Read())
                    {
                        // Text columns use "as string", so a NULL becomes null instead of
                        // throwing. Integer and float columns use GetInt32 and GetFloat, which
                        // need a non-NULL value of a matching type; a NULL there throws an
                        // exception that this catch does not handle. sca_ativa, sca_excluir and
                        // sca_timestamp are selected but not copied into the item.
                        GetSetGlobal item = new GetSetGlobal
                        {
                            sca_key = MyDataReader["sca_key"] as string,
                            sca_id_empresa = MyDataReader.GetInt32(MyDataReader.GetOrdinal("sca_id_empresa")),
                            sca_nome_empresa = MyDataReader["sca_nome_empresa"] as string,
                            sca_id_login_password = MyDataReader.GetInt32(MyDataReader.GetOrdinal("sca_id_login_password")),
                            sca_nome_pessoa = MyDataReader["sca_nome_pessoa"] as string,
                            sca_sobrenome_pessoa = MyDataReader["sca_sobrenome_pessoa"] as string,
                            sca_quantidade_licenca = MyDataReader.GetInt32(MyDataReader.GetOrdinal("sca_quantidade_licenca")),
                            sca_quantidade_banco_dados = MyDataReader.GetInt32(MyDataReader.GetOrdinal("sca_quantidade_banco_dados")),
                            sca_quantidade_ftp = MyDataReader.GetInt32(MyDataReader.GetOrdinal("sca_quantidade_ftp")),
                            sca_armazenamento_gb_ftp = MyDataReader.GetFloat(MyDataReader.GetOrdinal("sca_armazenamento_gb_ftp")),
                            sca_tipo_software = MyDataReader["sca_tipo_software"] as string,
                            sca_tipoSaaS = MyDataReader["sca_tipoSaaS"] as string,
                            sca_origem_bd = MyDataReader["sca_origem_bd"] as string,
                            sca_email_gestor_auxiliar = MyDataReader["sca_email_gestor_auxiliar"] as string,
                            sca_senha_email_gestor_auxiliar = MyDataReader["sca_senha_email_gestor_auxiliar"] as string,
                            sca_port_email_gestor_auxiliar = MyDataReader.GetInt32(MyDataReader.GetOrdinal("sca_port_email_gestor_auxiliar")),
                        };

                        listaReturn.Add(item);
                    }

                    // The reader is closed here, before the finally block closes the connection.
                    MyDataReader.Close();
                }
                catch (NpgsqlException ex)
                {
                    ErroHelper.Mostrar(ex);
                }
                finally
                {
                    // Runs on success and on failure, so the control connection is always closed
                    // before the list is returned; the next method that needs it opens it again
                    // through getConexionPostgreControle.
                    mConexionSIAControle.closeConexionPostgreControle();
                }
                return listaReturn;
            }

            /// <summary>
            /// Returns sca_key of the company's active, non-deleted control row. The result is ""
            /// when no row matches or an NpgsqlException occurs. When several rows match, each pass
            /// of the loop overwrites the locals, so the key of the last row read wins.
            /// </summary>
            public string consultaKeyControleAcesso(int idEmpresa)
            {
                int ConsultarNaoExcluido = 0;
                int ConsultarAtivo = 1;
                // Stays "" when the loop reads no row or the query fails, and that is what the
                // caller receives.
                string key = "";
                string gestor = "";
                string senha = "";
                int porta = 0;
                string vSQL = "SELECT sia_controle_acesso.sca_key, "
                       + "sia_controle_acesso.sca_email_gestor_auxiliar, "
                       + "sia_controle_acesso.sca_senha_email_gestor_auxiliar, "
                       + "sia_controle_acesso.sca_port_email_gestor_auxiliar "
                       + "FROM sia_controle_acesso "
                       + "WHERE  sia_controle_acesso.sca_id_empresa = @idEmpresa "
                       + " AND sia_controle_acesso.sca_ativa::text IN ('1','t','true')  AND sia_controle_acesso.sca_excluir::text IN ('0','f','false') ";
                NpgsqlDataReader MyDataReader = null;
                MyDataReader = null;
                try
                {
                    NpgsqlCommand MyCommand = new NpgsqlCommand(vSQL)
                    {
                        Connection = mConexionSIAControle.getConexionPostgreControle()
                    };
                    // @Excluir
                    MyCommand.Parameters.Add(new NpgsqlParameter("@excluir", ConsultarNaoExcluido));
                    // @Ativar
                    MyCommand.Parameters.Add(new NpgsqlParameter("@ativar", ConsultarAtivo));
                    // @idEmpresa
                    MyCommand.Parameters.Add(new NpgsqlParameter("@idEmpresa", idEmpresa));
                    MyDataReader = MyCommand.ExecuteReader(CommandBehavior.Default);

                    while (MyDataReader.Read())
                    {
                        // GetString and GetInt32 throw on NULL, so all four columns must be filled
                        // for this row to be read.
                        key = MyDataReader.GetString(MyDataReader.GetOrdinal("sca_key"));
                        gestor = MyDataReader.GetString(MyDataReader.GetOrdinal("sca_email_gestor_auxiliar"));
                        senha = MyDataReader.GetString(MyDataReader.GetOrdinal("sca_senha_email_gestor_auxiliar"));
                        porta = MyDataReader.GetInt32(MyDataReader.GetOrdinal("sca_port_email_gestor_auxiliar"));
                    }
                    // Closed before the finally block closes the control connection.
                    MyDataReader.Close();

                }
                catch (NpgsqlException ex)
                {
                    ErroHelper.Mostrar(ex);
                }
                finally
                {
                    mConexionSIAControle.closeConexionPostgreControle();
                }
                return key;
            }

            /// <summary>
            /// Returns sca_quantidade_licenca for the company's active, non-deleted control row.
            /// The result is 0 when none matches or an NpgsqlException occurs. With several matches
            /// the value from the last row read is returned, because each iteration overwrites
            /// quantidade.
            /// </summary>
            public int consultaQuantidadeLicencaControleAcesso(int idEmpresa)
            {
                int ConsultarNaoExcluido = 0;
                int ConsultarAtivo = 1;
                int quantidade = 0;
                string vSQL = "SELECT sia_controle_acesso.sca_quantidade_licenca "
                       + "FROM sia_controle_acesso "
                       + "WHERE  sia_controle_acesso.sca_id_empresa = @idEmpresa "
                       + " AND sia_controle_acesso.sca_ativa::text IN ('1','t','true')  AND sia_controle_acesso.sca_excluir::text IN ('0','f','false') ";

                NpgsqlDataReader MyDataReader = null;
                MyDataReader = null;
                try
                {
                    NpgsqlCommand MyCommand = new NpgsqlCommand(vSQL)
                    {
                        Connection = mConexionSIAControle.getConexionPostgreControle()
                    };
                    // @Excluir
                    MyCommand.Parameters.Add(new NpgsqlParameter("@excluir", ConsultarNaoExcluido));
                    // @Ativar
                    MyCommand.Parameters.Add(new NpgsqlParameter("@ativar", ConsultarAtivo));
                    // @idEmpresa
                    MyCommand.Parameters.Add(new NpgsqlParameter("@idEmpresa", idEmpresa));
                    MyDataReader = MyCommand.ExecuteReader(CommandBehavior.Default);

                    while (MyDataReader.Read())
                    {
                        // GetInt32 needs a non-NULL integer; a NULL would throw an exception that
                        // is not an NpgsqlException and so is not caught here.
                        quantidade = MyDataReader.GetInt32(MyDataReader.GetOrdinal("sca_quantidade_licenca"));
                    }
                    MyDataReader.Close();

                }
                catch (NpgsqlException ex)
                {
                    ErroHelper.Mostrar(ex);
                }
                finally
                {
                    mConexionSIAControle.closeConexionPostgreControle();
                }
                return quantidade;
            }

            /// <summary>
            /// Same shape as consultaKeyControleAcesso, but it reads sia_controle_acesso_usuario
            /// through mConexion and closes mConexion in its finally block. Returns "" when nothing
            /// matches or an NpgsqlException occurs, and the last matching row's key when several
            /// match.
            /// </summary>
            public string consultaKeyControleAcessoUsuario(int idEmpresa)
            {
                int ConsultarNaoExcluido = 0;
                int ConsultarAtivo = 1;
                string key = "";
                string vSQL = "SELECT sia_controle_acesso_usuario.sca_key "
                       + "FROM sia_controle_acesso_usuario "
                       + "WHERE  sia_controle_acesso_usuario.sca_id_empresa = @idEmpresa "
                       + " AND sia_controle_acesso_usuario.sca_ativa::text IN ('1','t','true')  "
                       + "AND sia_controle_acesso_usuario.sca_excluir::text IN ('0','f','false') ";
                NpgsqlDataReader MyDataReader = null;
                MyDataReader = null;
                try
                {
                    // This query uses mConexion, not the control connection used by the methods
                    // above.
                    NpgsqlCommand MyCommand = new NpgsqlCommand(vSQL)
                    {
                        Connection = mConexion.getConexionPostgreSQL()
                    };
                    // @Excluir
                    MyCommand.Parameters.Add(new NpgsqlParameter("@excluir", ConsultarNaoExcluido));
                    // @Ativar
                    MyCommand.Parameters.Add(new NpgsqlParameter("@ativar", ConsultarAtivo));
                    // @idEmpresa
                    MyCommand.Parameters.Add(new NpgsqlParameter("@idEmpresa", idEmpresa));
                    MyDataReader = MyCommand.ExecuteReader(CommandBehavior.Default);

                    while (MyDataReader.Read())
                    {

                        key = MyDataReader.GetString(MyDataReader.GetOrdinal("sca_key"));
                    }
                    MyDataReader.Close();

                }
                catch (NpgsqlException ex)
                {
                    ErroHelper.Mostrar(ex);
                }
                finally
                {
                    mConexion.closeConexionPostgreSQL();
                }
                return key;
            }

            // ======================================================================
            //  validaAtivacaoAtivaSoftware
            //  Verifica se há, para o sia_controle_acesso ativo da empresa, um
            //  registro em ativa_software cuja combinação (kas_key, kas_id_empresa,
            //  kas_id_login_password) coincida com a do controle.
            //  true  -> ativacao valida
            //  false -> sem ativacao valida
            // ======================================================================
            public bool validaAtivacaoAtivaSoftware(int idEmpresa)
            {
                // The tem* flags record whether each query found a row, so the final checks can
                // tell "no row" apart from a row whose values happen to be 0 or null.
                bool temScaControle = false;
                int idScaControle = 0;
                int lpControle = 0;
                string keyControle = null;

                bool temAtivaSoftware = false;
                // The activation values are read as long; in the final comparison the int control
                // values are widened, so 12 == 12L is true.
                long lpAtiva = 0;
                long idEmpAtiva = 0;
                string keyAtiva = null;

                // --- Query 1: pega o sca_control da empresa (banco SIA_Control) ---
                try
                {
                    // LIMIT 1 without ORDER BY keeps whichever matching row the server returns
                    // first when a company has several active control rows.
                    string sqlControle = "SELECT sia_controle_acesso.id_sia_controle_acesso, "
                       + "sia_controle_acesso.sca_key, "
                       + "sia_controle_acesso.sca_id_login_password "
                       + "FROM sia_controle_acesso "
                       + "WHERE sia_controle_acesso.sca_id_empresa = @idEmpresa "
                       + " AND sia_controle_acesso.sca_ativa::text IN ('1','t','true') "
                       + " AND sia_controle_acesso.sca_excluir::text IN ('0','f','false') "
                       + "LIMIT 1 ";

                    NpgsqlCommand cmd1 = new NpgsqlCommand(sqlControle)
                    {
                        Connection = mConexionSIAControle.getConexionPostgreControle()
                    };
                    cmd1.Parameters.Add(new NpgsqlParameter("@idEmpresa", idEmpresa));
                    // Taking ordinals before Read() works because the result columns are known
                    // once the command has executed, even when no row comes back.
                    NpgsqlDataReader dr1 = cmd1.ExecuteReader(CommandBehavior.Default);

                    int c_idSca = dr1.GetOrdinal("id_sia_controle_acesso");
                    int c_key = dr1.GetOrdinal("sca_key");
                    int c_lp = dr1.GetOrdinal("sca_id_login_password");

                    if (dr1.Read())
                    {
                        idScaControle = dr1.GetInt32(c_idSca);
                        // A NULL key becomes null and later makes the method return false through
                        // the IsNullOrEmpty check. The two ids use GetInt32, so a NULL in either
                        // one throws and the catch returns false.
                        keyControle = dr1.IsDBNull(c_key) ? null : dr1.GetString(c_key);
                        lpControle = dr1.GetInt32(c_lp);
                        temScaControle = true;
                    }
                    dr1.Close();
                }
                catch (Exception)
                {
                    // A failure in the first query returns false, which callers cannot tell apart
                    // from "no valid activation". The finally block still closes the control
                    // connection before the return takes effect.
                    return false;
                }
                finally
                {
                    // Closed before the second query opens mConexion, so this method never holds
                    // both connections at once.
                    mConexionSIAControle.closeConexionPostgreControle();
                }

                // --- Query 2: pega o ativa_software vinculado a esse sca_control (banco principal) ---
                try
                {
                    // kas_id_empresa is matched against the control row's id_sia_controle_acesso
                    // (idScaControle), not against idEmpresa. COALESCE treats a NULL kas_excluir
                    // as not deleted and a NULL kas_ativar as not activated. ORDER BY id DESC
                    // LIMIT 1 keeps only the newest matching activation.
                    string sqlAtiva = "SELECT ativa_software.kas_key, "
                       + "ativa_software.kas_id_empresa, "
                       + "ativa_software.kas_id_login_password "
                       + "FROM ativa_software "
                       + "WHERE COALESCE(ativa_software.kas_excluir, FALSE) = FALSE "
                       + "AND COALESCE(ativa_software.kas_ativar, FALSE) = TRUE "
                       + "AND ativa_software.kas_id_empresa = @idScaControle "
                       + "ORDER BY ativa_software.id_key_ativa_software DESC LIMIT 1 ";

                    // When the first query found no row, idScaControle is still 0 and this query
                    // runs with 0; its result does not matter, because temScaControle is false and
                    // the method then returns false.
                    NpgsqlDataReader dr2 = new NpgsqlCommand(sqlAtiva, mConexion.getConexionPostgreSQL())
                    {
                        Parameters =
                        {
                            new NpgsqlParameter("@idScaControle", idScaControle)
                        }
                    }.ExecuteReader(CommandBehavior.Default);

                    int aKey = dr2.GetOrdinal("kas_key");
                    int aEmp = dr2.GetOrdinal("kas_id_empresa");
                    int aLp = dr2.GetOrdinal("kas_id_login_password");

                    if (dr2.Read())
                    {
                        keyAtiva = dr2.IsDBNull(aKey) ? null : dr2.GetString(aKey);
                        // NULL ids become 0, so they can only match a control value of 0.
                        idEmpAtiva = dr2.IsDBNull(aEmp) ? 0 : dr2.GetInt64(aEmp);
                        lpAtiva = dr2.IsDBNull(aLp) ? 0 : dr2.GetInt64(aLp);
                        temAtivaSoftware = true;
                    }
                    dr2.Close();
                }
                catch (Exception)
                {
                    // As with the first query, any error here means false, and mConexion is still
                    // closed by the finally block.
                    return false;
                }
                finally
                {
                    mConexion.closeConexionPostgreSQL();
                }

                // Both rows must exist and both keys must be non-empty; without the second check,
                // two empty keys would compare equal and pass.
                if (!temScaControle || !temAtivaSoftware) return false;
                if (string.IsNullOrEmpty(keyControle) || string.IsNullOrEmpty(keyAtiva)) return false;

                // All three values must agree. Example: control row id 7, key "K1", login id 12,
                // with an activation row of key "K1", company 7 and login 12, gives true; the same
                // activation row with login 13 gives false.
                return (keyAtiva == keyControle) && (idEmpAtiva == idScaControle) && (lpAtiva == lpControle);
            }

            /// <summary>
            /// Re-reads the group, area and post links of one login_password row and refreshes
            /// g_IdGrupoAcesso, g_IdAreaAcesso and g_IdPostoAcesso. id_empresaUsuarioLogado must be
            /// set before the call, because the query also requires the login to belong to that
            /// company.
            /// </summary>
            public void f_RecarregarVinculosLogin(int idLoginPassword)
            {
                // COALESCE maps a NULL link to 0, and the code below treats 0 as "leave the global
                // as it is".
                string vSQL = "SELECT " +
                              "COALESCE(login_password.lp_fk_id_grupo_acesso, 0) AS fk_grupo, " +
                              "COALESCE(login_password.lp_fk_id_area_acesso, 0)  AS fk_area, " +
                              "COALESCE(login_password.lp_fk_id_posto_acesso, 0) AS fk_posto " +
                              "FROM login_password " +
                              "WHERE login_password.id_login_password = @idLoginPassword " +
                              // Defesa: recusa refresh se o login informado não pertencer
                              // à empresa do técnico logado (controle de multi-tenant).
                              "AND login_password.lp_fk_id_company = @idEmpresaLogada " +
                              "LIMIT 1 ";

                try
                {
                    NpgsqlCommand cmd = new NpgsqlCommand(vSQL, mConexion.getConexionPostgreSQL());
                    cmd.Parameters.Add(new NpgsqlParameter("@idLoginPassword", idLoginPassword));
                    // AddWithValue takes the parameter type from the .NET type of the global.
                    cmd.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                    NpgsqlDataReader dr = cmd.ExecuteReader(CommandBehavior.Default);

                    int colGrupo = dr.GetOrdinal("fk_grupo");
                    int colArea = dr.GetOrdinal("fk_area");
                    int colPosto = dr.GetOrdinal("fk_posto");

                    // When no row comes back, because the id is unknown or the login belongs to
                    // another company, no global changes.
                    if (dr.Read())
                    {
                        // Convert.ToInt32 accepts whichever integer type the columns hold.
                        int idGrupo = Convert.ToInt32(dr.GetValue(colGrupo));
                        int idArea = Convert.ToInt32(dr.GetValue(colArea));
                        int idPosto = Convert.ToInt32(dr.GetValue(colPosto));

                        // Each value is applied on its own: a login with group 5, area 0 and post
                        // 9 updates the group and post globals and keeps the previous area.
                        if (idGrupo > 0)
                            gv.GlobalVariables.g_IdGrupoAcesso = idGrupo;

                        if (idArea > 0)
                            gv.GlobalVariables.g_IdAreaAcesso = idArea;

                        if (idPosto > 0)
                            gv.GlobalVariables.g_IdPostoAcesso = idPosto;
                    }

                    dr.Close();
                }
                catch (Exception)
                {
                    // Silencioso: se não achar, mantém o que estava em memória
                }
                finally
                {
                    // Also runs after the swallowed exception, so mConexion is closed in every
                    // case.
                    mConexion.closeConexionPostgreSQL();
                }
            }

            // ----------------------------------------------------------------------
            // DESBLOQUEIO: Pegar ordens bloqueadas do controle ativo
            // ----------------------------------------------------------------------

            public HashSet<int> getOrdensBloqueadasControleRecurso(int idEmpresa)
            {
                // Collects the 0-based ordem of each system part blocked by
                // sia_controle_recurso_geral or sia_controle_recurso for idEmpresa;
                // aplicarControleRecursoEmpresa uses each ordem as a row index into g_MatrizRole.
                // The HashSet drops duplicates.
                var lista = new HashSet<int>();

                // ordem is ROW_NUMBER() minus one over the company's active, non-deleted
                // sia_parte_sistema rows in sps_sequencia order, so sequences 10, 20 and 30 get
                // ordem 0, 1 and 2. The numbering is done inside cat, before the outer WHERE
                // removes @seqAtivaSoftware, so removing that sequence never shifts the others: if
                // 20 is removed, 30 still returns ordem 2.
                string vSQL =
                    "SELECT cat.ordem " +
                    "FROM ( " +
                    "   SELECT ps.sps_sequencia, " +
                    "          ROW_NUMBER() OVER (ORDER BY ps.sps_sequencia ASC) - 1 AS ordem " +
                    "   FROM sia_parte_sistema ps " +
                    "   WHERE ps.sps_fk_id_company = @idEmpresa " +
                    "     AND CAST(ps.sps_ativo AS INTEGER) = 1 " +
                    "     AND CAST(ps.sps_excluir AS INTEGER) = 0 " +
                    ") cat " +
                    "LEFT JOIN ( " +
                    "   SELECT scrg_sequencia_parte_sistema, scrg_habilitado " +
                    "   FROM sia_controle_recurso_geral " +
                    "   WHERE scrg_ativar::text IN ('1','t','true') " +
                    "     AND scrg_excluir::text IN ('0','f','false') " +
                    ") g ON g.scrg_sequencia_parte_sistema = cat.sps_sequencia " +
                    "LEFT JOIN ( " +
                    "   SELECT DISTINCT ON (scr_sequencia_parte_sistema) " +
                    "          scr_sequencia_parte_sistema, scr_bloqueado " +
                    "   FROM sia_controle_recurso " +
                    "   WHERE scr_ativar::text IN ('1','t','true') " +
                    "     AND scr_excluir::text IN ('0','f','false') " +
                    "     AND (scr_id_empresa = @idEmpresa OR scr_id_empresa IS NULL) " +
                    "   ORDER BY scr_sequencia_parte_sistema, " +
                    "            scr_id_empresa ASC NULLS LAST " +
                    ") r ON r.scr_sequencia_parte_sistema = cat.sps_sequencia " +
                    "WHERE ( " +
                    // CAMADA 1 (GERAL): registro existe e é explicitamente falso
                    "   (g.scrg_sequencia_parte_sistema IS NOT NULL " +
                    "        AND g.scrg_habilitado::text NOT IN ('1','t','true')) " +
                    // CAMADA 2 (EMPRESA OVERRIDE): registro da empresa tem prioridade sobre o geral
                    "   OR (r.scr_sequencia_parte_sistema IS NOT NULL " +
                    "        AND r.scr_bloqueado::text IN ('1','t','true')) " +
                    ") " +
                    "AND cat.sps_sequencia <> @seqAtivaSoftware ";

                try
                {
                    // A part is blocked when a general record exists whose scrg_habilitado is not
                    // true, or when the chosen sia_controle_recurso record has scr_bloqueado true.
                    // The two tests are joined by OR, so a company record with scr_bloqueado false
                    // does not lift a general block. DISTINCT ON with ORDER BY scr_id_empresa ASC
                    // NULLS LAST keeps one record per sequence and prefers the company's own
                    // record over one with a NULL company. Parts with no record in either table
                    // are not blocked.
                    NpgsqlCommand cmd = new NpgsqlCommand(vSQL, mConexionSIAControle.getConexionPostgreControle());
                    cmd.Parameters.AddWithValue("@idEmpresa", idEmpresa);
                    // The part whose sequence equals SEQ_PARTE_SISTEMA_ATIVA_SOFTWARE is left out
                    // of the result, so this query never blocks it.
                    cmd.Parameters.AddWithValue("@seqAtivaSoftware", SEQ_PARTE_SISTEMA_ATIVA_SOFTWARE);
                    NpgsqlDataReader dr = cmd.ExecuteReader();

                    int colOrdem = dr.GetOrdinal("ordem");

                    while (dr.Read())
                    {
                        // Convert.ToInt32 narrows the bigint that ROW_NUMBER() - 1 produces.
                        lista.Add(Convert.ToInt32(dr.GetValue(colOrdem)));
                    }

                    dr.Close();
                }
                catch (Exception)
                {
                    // Em caso de erro bloqueia todas as ordens.
                    lista = todasOrdensMatrizRole();
                }
                finally
                {
                    mConexionSIAControle.closeConexionPostgreControle();
                }

                // After a failure the set holds every row index of g_MatrizRole, so the caller
                // clears the whole matrix; if the matrix is null the set is empty and nothing is
                // blocked.
                return lista;
            }

            /// <summary>
            /// Returns the indexes 0 to rows-1 of the first dimension of g_MatrizRole, for example
            /// {0,1,2,3,4} for a 5-row matrix, or an empty set when the matrix is null.
            /// </summary>
            private static HashSet<int> todasOrdensMatrizRole()
            {
                var todas = new HashSet<int>();
                if (gv.GlobalVariables.g_MatrizRole != null)
                {
                    for (int i = 0; i < gv.GlobalVariables.g_MatrizRole.GetLength(0); i++)
                        todas.Add(i);
                }
                return todas;
            }

            /// <summary>
            /// Collects the ordem of each system part disabled by the company's plan. The numbering
            /// matches getOrdensBloqueadasControleRecurso, so both sets index the same g_MatrizRole
            /// rows, and errors fall back to all rows in the same way.
            /// </summary>
            public HashSet<int> getOrdensBloqueadasControleRecursoPlano(int idEmpresa)
            {
                var lista = new HashSet<int>();

                // The plan slug comes from the newest (highest id_scas) subscription with status
                // 'ativa' or 'inadimplente' whose period end is NULL or not yet past, linked to a
                // non-deleted control row of the company; sca_ativa is not tested here. Failing
                // that, the slug of an active default plan is used. If neither exists the slug is
                // NULL, the plan lookup finds nothing and no part is blocked. Only plan resources
                // whose scpr_habilitado is not true block, and the inner JOIN leaves every part
                // the plan does not list open.
                string vSQL =
                    "SELECT cat.ordem " +
                    "FROM ( " +
                    // === 1. TODOS OS ITENS POSSÍVEIS DO SETUP ===
                    "   SELECT ps.sps_sequencia, " +
                    "          ROW_NUMBER() OVER (ORDER BY ps.sps_sequencia ASC) - 1 AS ordem " +
                    "   FROM sia_parte_sistema ps " +
                    "   WHERE ps.sps_fk_id_company = @idEmpresa " +
                    "     AND CAST(ps.sps_ativo AS INTEGER) = 1 " +
                    "     AND CAST(ps.sps_excluir AS INTEGER) = 0 " +
                    ") cat " +
                    "JOIN ( " +
                    // === 2. APLICA FILTRO DO PLANO ATIVO A PARTIR DA ASSINATURA ===
                    // Plano da empresa: assinatura vigente (status ativa ou
                    // inadimplente, período não expirado) → plano padrão
                    // (scap_padrao = 1) → sem plano (nenhum bloqueio).
                    "   SELECT pr.scpr_sequencia_parte_sistema " +
                    "   FROM sia_controle_acesso_plano_recurso pr " +
                    "   WHERE pr.scpr_habilitado::text NOT IN ('1','t','true') " +
                    "     AND pr.scpr_fk_id_scap = ( " +
                    "          SELECT p.id_scap FROM sia_controle_acesso_plano p " +
                    "            WHERE p.scap_slug =Coalesce( " +
                    "              (SELECT a.scas_plano FROM sia_controle_acesso_assinatura a " +
                    "                 JOIN sia_controle_acesso c ON c.id_sia_controle_acesso = a.scas_fk_id_sca " +
                    "                WHERE c.sca_id_empresa = @idEmpresa " +
                    "                  AND c.sca_excluir::text IN ('0','f','false') " +
                    "                  AND a.scas_status IN ('ativa','inadimplente') " +
                    "                  AND (a.scas_periodo_fim IS NULL OR a.scas_periodo_fim >= NOW()) " +
                    "                  ORDER BY a.id_scas DESC LIMIT 1), " +
                    "              (SELECT pd.scap_slug FROM sia_controle_acesso_plano pd " +
                    "                WHERE pd.scap_padrao::text IN ('1','t','true') " +
                    "                  AND pd.scap_ativo::text IN ('1','t','true') LIMIT 1) " +
                    "            ) LIMIT 1 " +
                    "         ) " +
                    ") bloq ON bloq.scpr_sequencia_parte_sistema = cat.sps_sequencia " +
                    "WHERE cat.sps_sequencia <> @seqAtivaSoftware ";

                try
                {
                    // Same parameters as the other blocking query; this query also leaves out the
                    // part with sequence @seqAtivaSoftware.
                    NpgsqlCommand cmd = new NpgsqlCommand(vSQL, mConexionSIAControle.getConexionPostgreControle());
                    cmd.Parameters.AddWithValue("@idEmpresa", idEmpresa);
                    cmd.Parameters.AddWithValue("@seqAtivaSoftware", SEQ_PARTE_SISTEMA_ATIVA_SOFTWARE);
                    NpgsqlDataReader dr = cmd.ExecuteReader();

                    int colOrdem = dr.GetOrdinal("ordem");

                    // Each row adds one ordem; parts listed more than once by the plan collapse in
                    // the set.
                    while (dr.Read())
                    {
                        lista.Add(Convert.ToInt32(dr.GetValue(colOrdem)));
                    }

                    dr.Close();
                }
                catch (Exception)
                {
                    // Em caso de erro bloqueia todas as ordens.
                    lista = todasOrdensMatrizRole();
                }
                finally
                {
                    mConexionSIAControle.closeConexionPostgreControle();
                }

                return lista;
            }

            /// <summary>
            /// Clears the g_MatrizRole rows blocked by either source. Call it after g_MatrizRole is
            /// filled, because when the matrix is null the method returns without change. Example:
            /// a 4×3 matrix with blocked set {1, 7} has the three cells of row 1 set to 0, and 7 is
            /// skipped as out of range.
            /// </summary>
            public void aplicarControleRecursoEmpresa(int idEmpresa)
            {
                try
                {
                    // Each getter closes the control connection before it returns, so the two
                    // queries run one after the other on it.
                    var bloqueados = getOrdensBloqueadasControleRecurso(idEmpresa);

                    // UnionWith merges in place; an index found by both queries is cleared only
                    // once.
                    bloqueados.UnionWith(getOrdensBloqueadasControleRecursoPlano(idEmpresa));

                    // An empty set means there is nothing to block, so the matrix is left as it
                    // is.
                    if (bloqueados.Count == 0)
                        return;

                    if (gv.GlobalVariables.g_MatrizRole == null)
                        return;

                    // Zerar acesso nas ordens bloqueadas
                    foreach (var ordemBloqueada in bloqueados)
                    {
                        // Skips any ordem outside the matrix rows, which happens when the queries
                        // count more parts than the matrix has rows.
                        if (ordemBloqueada < 0 ||
                            ordemBloqueada >= gv.GlobalVariables.g_MatrizRole.GetLength(0))
                            continue;

                        // Sets every column of the blocked row to 0; other rows are untouched.
                        for (int col = 0; col < gv.GlobalVariables.g_MatrizRole.GetLength(1); col++)
                            gv.GlobalVariables.g_MatrizRole[ordemBloqueada, col] = 0;
                    }
                }
                catch (Exception)
                {
                    // Silencia
                }
            }

            /// <summary>
            /// Reports whether a non-deleted login_password row has this login, compared without
            /// regard to case, so "Admin" matches a stored "admin". Returns false when none exists,
            /// and also after an NpgsqlException, which is first shown through ErroHelper.
            /// </summary>
            public bool f_ExisteLoginNoSensorPlatform(string login)
            {
                int excluir = 0;
                bool existe = false;
                string query = "SELECT COUNT(*) FROM login_password WHERE LOWER(lp_login) = LOWER(@login) AND lp_excluir = @excluir";
                try {
                    NpgsqlCommand command = new NpgsqlCommand(query, mConexion.getConexionPostgreSQL());
                    command.Parameters.Add(new NpgsqlParameter("@login", login));
                    command.Parameters.Add(new NpgsqlParameter("@excluir", excluir));
                    // COUNT(*) always yields exactly one row, so ExecuteScalar returns a number
                    // here, which Convert.ToInt32 narrows from bigint.
                    var result = command.ExecuteScalar();
                    int count = Convert.ToInt32(result);
                    existe = count > 0;
                }
                catch (NpgsqlException ex)
                {
                    // The error is shown with a fixed caption and existe stays false.
                    ErroHelper.Mostrar(ex, "Erro ao verificar login no banco de dados");
                }
                finally
                {
                    mConexion.closeConexionPostgreSQL();
                }
                return existe;
            } // Fim método

            // =====================================================================
            // Busca o login (lp_login) de um usuário administrador
            // (lp_is_administrador = 1) que corresponda ao login informado.
            // Retorna o login canônico armazenado em login_password.lp_login.
            // =====================================================================
            public string f_BuscaLoginAdminProvisionado(string login)
            {
                // Returns the login as stored, so a caller who typed "ADMIN" gets back "admin" if
                // that is what lp_login holds. Returns null when no non-deleted administrator row
                // matches or after an NpgsqlException; a NULL lp_is_administrador counts as not
                // administrator.
                int excluir = 0;
                string encontrado = null;
                string query = "SELECT lp_login FROM login_password " +
                               "WHERE LOWER(lp_login) = LOWER(@login) " +
                               "AND lp_excluir = @excluir AND COALESCE(lp_is_administrador, 0) = 1 LIMIT 1";
                try
                {
                    NpgsqlCommand command = new NpgsqlCommand(query, mConexion.getConexionPostgreSQL());
                    command.Parameters.Add(new NpgsqlParameter("@login", login));
                    command.Parameters.Add(new NpgsqlParameter("@excluir", excluir));
                    var result = command.ExecuteScalar();
                    // ExecuteScalar returns null when no row comes back and DBNull when the column
                    // is NULL; both end as null.
                    encontrado = result == null || result == System.DBNull.Value ? null : result.ToString();
                }
                catch (NpgsqlException ex)
                {
                    ErroHelper.Mostrar(ex, "Erro ao verificar administrador no banco de dados");
                }
                finally
                {
                    mConexion.closeConexionPostgreSQL();
                }
                return encontrado;
            } // Fim método

            // =====================================================================
            // Busca as credenciais da empresa em sia_controle_acesso (banco SIA_Control).
            // sca_email_admin = email comercial cadastrado
            // sca_senha_email_admin = senha do email
            // =====================================================================
            public classAuxLogin.AdminSIAControlInfo f_BuscaAdminSIAControl(string email)
            {
                // The returned object has encontrado true when a row matched, and false with
                // default fields when none did. null is returned only when an exception occurs, so
                // callers must test for null before reading encontrado.
                AdminSIAControlInfo info = new AdminSIAControlInfo();

                // Both sides of the email comparison are lowered, so case is ignored; only active,
                // non-deleted rows qualify, and LIMIT 1 keeps one row when several share the
                // email.
                string query = "SELECT sia_controle_acesso.id_sia_controle_acesso, "
                    + "sia_controle_acesso.sca_id_empresa, "
                    + "sia_controle_acesso.sca_nome_pessoa, "
                    + "sia_controle_acesso.sca_sobrenome_pessoa, "
                    + "sia_controle_acesso.sca_email_admin, "
                    + "sia_controle_acesso.sca_senha_email_admin "
                    + "FROM sia_controle_acesso "
                    + "WHERE LOWER(sia_controle_acesso.sca_email_admin) = LOWER(@email) "
                    + " AND sia_controle_acesso.sca_ativa::text IN ('1','t','true') "
                    + " AND sia_controle_acesso.sca_excluir::text IN ('0','f','false') "
                    + "LIMIT 1 ";

                try
                {
                    NpgsqlCommand cmd = new NpgsqlCommand(query)
                    {
                        Connection = mConexionSIAControle.getConexionPostgreControle()
                    };
                    cmd.Parameters.Add(new NpgsqlParameter("@email", email));
                    NpgsqlDataReader dr = cmd.ExecuteReader(CommandBehavior.Default);

                    int colId = dr.GetOrdinal("id_sia_controle_acesso");
                    int colEmp = dr.GetOrdinal("sca_id_empresa");
                    int colNome = dr.GetOrdinal("sca_nome_pessoa");
                    int colSobrenome = dr.GetOrdinal("sca_sobrenome_pessoa");
                    int colEmail = dr.GetOrdinal("sca_email_admin");
                    int colSenha = dr.GetOrdinal("sca_senha_email_admin");

                    if (dr.Read())
                    {
                        // The two ids use GetInt32 and must be non-NULL; a NULL there throws, and
                        // the catch returns null. NULL text columns become "".
                        info.id_sia_controle_acesso = dr.GetInt32(colId);
                        info.sca_id_empresa = dr.GetInt32(colEmp);
                        info.sca_nome_pessoa = dr.IsDBNull(colNome) ? "" : dr.GetString(colNome);
                        info.sca_sobrenome_pessoa = dr.IsDBNull(colSobrenome) ? "" : dr.GetString(colSobrenome);
                        info.sca_email_admin = dr.IsDBNull(colEmail) ? "" : dr.GetString(colEmail);
                        info.senha = dr.IsDBNull(colSenha) ? "" : dr.GetString(colSenha);
                        info.encontrado = true;
                    }

                    dr.Close();
                }
                catch (Exception)
                {
                    // The finally block still closes the control connection before this return
                    // takes effect.
                    return null;
                }
                finally
                {
                    mConexionSIAControle.closeConexionPostgreControle();
                }

                return info;
            } // Fim método

            // =====================================================================
            // Verifica se o login_password informado é marcado como administrador
            // (lp_is_administrador = 1).
            // =====================================================================
            public bool f_EhLoginAdministrador(int idLoginPassword)
            {
                // True when at least one non-deleted row with this id has lp_is_administrador = 1,
                // where a NULL flag counts as 0. Returns false after an NpgsqlException, without
                // showing the error.
                bool eh = false;
                string query = "SELECT COUNT(*) FROM login_password "
                    + "WHERE id_login_password = @idLoginPassword "
                    + "AND lp_excluir = 0 "
                    + "AND COALESCE(lp_is_administrador, 0) = 1";
                try
                {
                    NpgsqlCommand command = new NpgsqlCommand(query, mConexion.getConexionPostgreSQL());
                    command.Parameters.Add(new NpgsqlParameter("@idLoginPassword", idLoginPassword));
                    var result = command.ExecuteScalar();
                    // COUNT always yields one row; Convert.ToInt32 narrows it from bigint.
                    eh = System.Convert.ToInt32(result) > 0;
                }
                catch (NpgsqlException)
                {
                    eh = false;
                }
                finally
                {
                    mConexion.closeConexionPostgreSQL();
                }
                return eh;
            } // Fim método

            // =====================================================================
            // Retorna o id do grupo de acesso marcado como ADMIN REF (ga_ref_admin=1)
            // dentro da empresa informada. Devolve 0 se não encontrar.
            // =====================================================================
            public int f_BuscarIdGrupoAcessoAdminDaEmpresa(int idEmpresa)
            {
                // Returns the lowest id_grupo_acesso among the company's groups flagged
                // ga_ref_admin = 1. The result is 0 when no group is flagged, when the value is
                // NULL, or after an NpgsqlException, so callers can treat 0 as "not found".
                int idGrupo = 0;
                string query = "SELECT g.id_grupo_acesso FROM grupo_acesso g "
                    + "WHERE g.ga_fk_id_company = @idEmpresa AND COALESCE(g.ga_ref_admin, 0) = 1 "
                    + "ORDER BY g.id_grupo_acesso LIMIT 1";
                try
                {
                    NpgsqlCommand command = new NpgsqlCommand(query, mConexion.getConexionPostgreSQL());
                    command.Parameters.Add(new NpgsqlParameter("@idEmpresa", idEmpresa));
                    var result = command.ExecuteScalar();
                    // null covers "no group flagged" and DBNull covers a NULL id; both leave
                    // idGrupo at 0.
                    if (result != null && result != System.DBNull.Value)
                    {
                        idGrupo = System.Convert.ToInt32(result);
                    }
                }
                catch (NpgsqlException)
                {
                    idGrupo = 0;
                }
                finally
                {
                    mConexion.closeConexionPostgreSQL();
                }
                return idGrupo;
            } // Fim método
        }
    }
}
