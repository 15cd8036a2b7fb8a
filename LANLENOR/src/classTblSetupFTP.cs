/*
 * Stores, reads and checks FTP connection setups in the setup_ftp table of the main PostgreSQL
 * database, and reads or writes a company's FTP flags in sia_controle_acesso on a second control
 * database. Every database method gets its connection from one of two shared connection objects
 * and closes it in a finally block, so calls on one instance are meant to run one after another.
 * Most queries take the company and user ids from GlobalVariables. Only the method that deletes a
 * row with DELETE removes it; excluir, recuperarExcluido and the consult methods work through the
 * sftp_excluir flag (1 hidden, 0 visible). testeConexaoFTP checks a server with FtpWebRequest and
 * does not touch the database.
 */
using Npgsql;
using System;
using System.Collections.Generic;
using System.Data;
using System.Net;
using System.Windows.Forms;
using LANLENOR.BD;
using LANLENOR.GetSetManagement;
using gv;

namespace LANLENOR
{
    /// <summary>
    /// Holds one connection helper per database plus the list filled by consulta; each public
    /// method builds its own parameterized NpgsqlCommand and returns a bool, count, row or list
    /// instead of throwing, except agregar, alterar, excluir and excluirPermanente, which let
    /// database exceptions reach the caller.
    /// </summary>
    class classTblSetupFTP
    {
        /// <summary>
        /// Connection to the main database holding setup_ftp and the login and access tables;
        /// opened by getConexionPostgreSQL and closed by closeConexionPostgreSQL in each method's
        /// finally block.
        /// </summary>
        ConexionNpgsqlPostgreSQL mConexion;
        /// <summary>
        /// Result list of consulta; it is replaced by a new list on each call, so a list returned
        /// earlier keeps its old rows.
        /// </summary>
        private List<GetSetGlobal> vGetSetG;

        /// <summary>
        /// Connection to the control database holding sia_controle_acesso, used only by the sca and
        /// quantity methods.
        /// </summary>
        ConexionNpgsqlPostgreControle mConexionSIAControle;

        public classTblSetupFTP()
        {
            mConexion = new ConexionNpgsqlPostgreSQL();
            vGetSetG = new List<GetSetGlobal>();
            mConexionSIAControle = new ConexionNpgsqlPostgreControle();
        }

        /// <summary>
        /// The paginated command that is running right now, or null; written by
        /// consultaSetupFTPPaginadoStr and read by CancelarConsultaPaginadaAtual from another
        /// thread, which is why it is volatile.
        /// </summary>
        private volatile NpgsqlCommand _comandoPaginadoAtual;

        /// <summary>
        /// Asks the server to stop the paginated query started by consultaSetupFTPPaginadoStr; with
        /// no query running the field is null and nothing happens, and any error from Cancel is
        /// written to the console and ignored.
        /// </summary>
        public void CancelarConsultaPaginadaAtual()
        {
            try { _comandoPaginadoAtual?.Cancel(); } catch (Exception ex) { Console.WriteLine("Cancelamento de consulta paginada ignorado: " + ex.Message); }
        }

        /// <summary>
        /// Turns the port text into the integer stored in sftp_porta; null, blank, non-numeric or
        /// out-of-range text all give 0, and surrounding spaces are trimmed first, so " 21 " gives
        /// 21 and "abc" gives 0.
        /// </summary>
        private int ConverterPortaParaInt(string porta)
        {
            int valor;
            // The TryParse result is ignored on purpose here because a failed parse already leaves
            // valor at 0.
            int.TryParse((porta ?? "").Trim(), out valor);
            return valor;
        }

        /// <summary>
        /// Returns true when a visible connection of the logged-in company already has the given
        /// name after both sides pass through f_norm_texto; a deleted row (sftp_excluir = 1) does
        /// not count. On a database error the message is shown and false is returned.
        /// </summary>
        public bool fa_verificaDuplicadoNomeConexaoFTP(string valor)
        {
            bool rec = false;
            NpgsqlCommand cmd = new NpgsqlCommand("SELECT COUNT(*) FROM setup_ftp WHERE f_norm_texto(sftp_nome_conexao) = f_norm_texto(@valor) AND sftp_fk_id_company = @idEmpresa AND sftp_excluir = 0", mConexion.getConexionPostgreSQL());
            cmd.Parameters.Add(new NpgsqlParameter("@valor", valor));
            cmd.Parameters.Add(new NpgsqlParameter("@idEmpresa", GlobalVariables.id_empresaUsuarioLogado));
            try
            {
                if (Convert.ToInt32(cmd.ExecuteScalar()) > 0)
                {
                    rec = true;
                }
            }
            catch (NpgsqlException ex) { LANLENOR.Class.ErroHelper.Mostrar(ex, "Erro ao verificar valor");
                
            } finally { mConexion.closeConexionPostgreSQL();}
            return rec;
        }

        /// <summary>
        /// Returns true when setup_banco_dados already has a database name equal to the value after
        /// f_norm_texto; unlike the FTP name check, this query is not limited to one company or to
        /// undeleted rows. Errors are shown and give false.
        /// </summary>
        public bool fa_verificaDuplicadoNomeBancoDados(string valor)
        {
            bool rec = false;
            NpgsqlCommand cmd = new NpgsqlCommand("SELECT COUNT(*) FROM setup_banco_dados WHERE f_norm_texto(sbd_nome_banco_dados) = f_norm_texto(@valor)", mConexion.getConexionPostgreSQL());
            cmd.Parameters.Add(new NpgsqlParameter("@valor", valor));            
            try
            {
                if (Convert.ToInt32(cmd.ExecuteScalar()) > 0)
                {
                    rec = true;
                }
            }
            catch (NpgsqlException ex) { LANLENOR.Class.ErroHelper.Mostrar(ex, "Erro ao verificar valor");
                
            } finally { mConexion.closeConexionPostgreSQL();}
            return rec;
        }

        /// <summary>
        /// Short form that always shows the error message when the test fails.
        /// </summary>
        public bool testeConexaoFTP(string url, string usuario, string senha, string modo_transferencia)
        {
            return testeConexaoFTP(url, usuario, senha, modo_transferencia, true);
        }

        /// <summary>
        /// Tests the server by asking for a detailed directory listing of url with the given
        /// credentials; a response of any kind counts as success and any exception counts as
        /// failure. exibirMensagemErro only decides whether the failure is shown to the user.
        /// </summary>
        public bool testeConexaoFTP(string url, string usuario, string senha, string modo_transferencia, bool exibirMensagemErro)
        {
            bool retorno = false;
            try
            {
                FtpWebRequest request = (FtpWebRequest)WebRequest.Create(url);
                request.Method = WebRequestMethods.Ftp.ListDirectoryDetails;
                request.Credentials = new NetworkCredential(usuario, senha);
                request.UseBinary = true;
                // Both the request and the read/write timeouts are 15000 ms, so a server that does
                // not answer fails the test after about 15 seconds instead of hanging the caller.
                request.Timeout = 15000;
                request.ReadWriteTimeout = 15000;

                // The transfer mode is matched by substring without regard to case: text
                // containing "ativ" or "activ", such as "Ativo" or "Active", sets passivo to true
                // and turns passive mode off; null, empty or any other text, such as "Passivo",
                // keeps passive mode.
                string modo = (modo_transferencia ?? "").Trim();
                bool passivo = modo.IndexOf("ativ", StringComparison.OrdinalIgnoreCase) >= 0
                    || modo.IndexOf("activ", StringComparison.OrdinalIgnoreCase) >= 0;
                request.UsePassive = !passivo;

                // The using block only closes the response; nothing from the listing is read, and
                // reaching this point is what makes the result true.
                using (FtpWebResponse response = (FtpWebResponse)request.GetResponse())
                {
                    retorno = true;
                }
            }
            catch (Exception ex)
            {
                // The catch handles every exception type, including a bad URI from
                // WebRequest.Create and the cast to FtpWebRequest, so this method never throws.
                if (exibirMensagemErro)
                {
                    LANLENOR.Class.ErroHelper.Mostrar(ex, "Erro ao conectar ao servidor FTP");
                }
                retorno = false;
            }
            return retorno;
        }

        /// <summary>
        /// Inserts a new connection for the logged-in user and company and returns true when one
        /// row was written. There is no catch: a database error or a timestamp that cannot be
        /// parsed reaches the caller, and the finally block still closes the connection.
        /// </summary>
        public bool agregar(GetSetGlobal elementList)
        {
            // New rows always start visible, with sftp_excluir set to 0.
            int excluir = 0;
            NpgsqlCommand cmd = new NpgsqlCommand("INSERT INTO setup_ftp ( sftp_nome_conexao, sftp_categoria_ambiente, sftp_host, sftp_porta, sftp_usuario, sftp_senha, sftp_modo_transferencia, sftp_local_download, sftp_comentario, sftp_timestamp, sftp_ativar, sftp_excluir, sftp_fk_id_login_password, sftp_fk_id_company ) values (@sftp_nome_conexao, @sftp_categoria_ambiente, @sftp_host, @sftp_porta, @sftp_usuario, @sftp_senha, @sftp_modo_transferencia, @sftp_local_download, @sftp_comentario, @sftp_timestamp, @sftp_ativar, @sftp_excluir, @sftp_fk_id_login_password, @sftp_fk_id_company)", mConexion.getConexionPostgreSQL());
            object dataHora;
            // An empty or null timestamp is replaced by the local time of this machine; otherwise
            // the text is parsed with Convert.ToDateTime in the current culture and throws
            // FormatException if it cannot be read.
            if (string.IsNullOrEmpty(elementList.sftp_timestamp))
            {
                dataHora = System.DateTime.Now;
            }
            else
            {
                dataHora = Convert.ToDateTime(elementList.sftp_timestamp);
            }
            cmd.Parameters.Add(new NpgsqlParameter("@sftp_nome_conexao", elementList.sftp_nome_conexao));
            cmd.Parameters.Add(new NpgsqlParameter("@sftp_categoria_ambiente", elementList.sftp_categoria_ambiente));
            cmd.Parameters.Add(new NpgsqlParameter("@sftp_host", elementList.sftp_host));
            // The port is stored as an integer, so a blank or invalid port is saved as 0 rather
            // than failing.
            cmd.Parameters.Add(new NpgsqlParameter("@sftp_porta", ConverterPortaParaInt(elementList.sftp_porta)));
            cmd.Parameters.Add(new NpgsqlParameter("@sftp_usuario", elementList.sftp_usuario));
            cmd.Parameters.Add(new NpgsqlParameter("@sftp_senha", elementList.sftp_senha));
            cmd.Parameters.Add(new NpgsqlParameter("@sftp_modo_transferencia", elementList.sftp_modo_transferencia));
            cmd.Parameters.Add(new NpgsqlParameter("@sftp_local_download", elementList.sftp_local_download));
            cmd.Parameters.Add(new NpgsqlParameter("@sftp_comentario", elementList.sftp_comentario));
            cmd.Parameters.Add(new NpgsqlParameter("@sftp_timestamp", dataHora));
            cmd.Parameters.Add(new NpgsqlParameter("@sftp_ativar", elementList.sftp_ativar_bd));
            cmd.Parameters.Add(new NpgsqlParameter("@sftp_excluir", excluir));
            // Owner and company come from the logged-in session, not from elementList, so any
            // values those fields hold in the object are ignored.
            cmd.Parameters.Add(new NpgsqlParameter("@sftp_fk_id_login_password", GlobalVariables.idUsuarioLogado));
            cmd.Parameters.Add(new NpgsqlParameter("@sftp_fk_id_company", GlobalVariables.id_empresaUsuarioLogado));
            try
            {
                return cmd.ExecuteNonQuery() > 0;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
        }

        /// <summary>
        /// Updates the editable fields of one connection by id_setup_ftp and returns true when a
        /// row changed. The timestamp, the sftp_excluir flag and the owner are left as they are.
        /// The company filter means an id from another company matches no row and gives false.
        /// </summary>
        public bool alterar(GetSetGlobal elementList)
        {
            MessageBox.Show(LANLENOR.Class.LanguageManager.T(""));

            //Query            
            NpgsqlCommand cmd = new NpgsqlCommand(" UPDATE setup_ftp SET sftp_nome_conexao = @sftp_nome_conexao, sftp_categoria_ambiente = @sftp_categoria_ambiente, sftp_host = @sftp_host, sftp_porta = @sftp_porta, sftp_usuario = @sftp_usuario, sftp_senha = @sftp_senha, sftp_modo_transferencia = @sftp_modo_transferencia, sftp_local_download = @sftp_local_download, sftp_comentario = @sftp_comentario, sftp_ativar = @sftp_ativar WHERE id_setup_ftp = @id_setup_ftp AND sftp_fk_id_company = @idEmpresaLogada", mConexion.getConexionPostgreSQL())
            {
                Parameters = { new NpgsqlParameter("@id_setup_ftp", elementList.id_setup_ftp) }
            };
            // The parameters are added in a different order from their place in the SQL; Npgsql
            // binds them by name, so the order does not matter.
            cmd.Parameters.AddWithValue("@idEmpresaLogada", GlobalVariables.id_empresaUsuarioLogado);

            //Relaciona as variaveis com os parametro da query
            cmd.Parameters.Add(new NpgsqlParameter("@sftp_nome_conexao", elementList.sftp_nome_conexao));
            cmd.Parameters.Add(new NpgsqlParameter("@sftp_categoria_ambiente", elementList.sftp_categoria_ambiente));
            cmd.Parameters.Add(new NpgsqlParameter("@sftp_host", elementList.sftp_host));
            cmd.Parameters.Add(new NpgsqlParameter("@sftp_porta", ConverterPortaParaInt(elementList.sftp_porta)));
            cmd.Parameters.Add(new NpgsqlParameter("@sftp_usuario", elementList.sftp_usuario));
            cmd.Parameters.Add(new NpgsqlParameter("@sftp_senha", elementList.sftp_senha));
            cmd.Parameters.Add(new NpgsqlParameter("@sftp_modo_transferencia", elementList.sftp_modo_transferencia));
            cmd.Parameters.Add(new NpgsqlParameter("@sftp_local_download", elementList.sftp_local_download));
            cmd.Parameters.Add(new NpgsqlParameter("@sftp_comentario", elementList.sftp_comentario));
            cmd.Parameters.Add(new NpgsqlParameter("@sftp_ativar", elementList.sftp_ativar_bd));

            //Retorno de valor
            try
            {
                return cmd.ExecuteNonQuery() > 0;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
        }

        /// <summary>
        /// Hides a connection by setting sftp_excluir to 1 for this id within the logged-in
        /// company, so consulta and the duplicate name check stop seeing it while the row stays in
        /// the table; recuperarExcluidoSetupFTP sets it back to 0.
        /// </summary>
        public bool excluir(GetSetGlobal elementList)
        {
            //Calculos das variáveis
            int excluirTrue = 1;
            MessageBox.Show(LANLENOR.Class.LanguageManager.T("mb_79194a921a"));


            //Query
            NpgsqlCommand cmd = new NpgsqlCommand("UPDATE setup_ftp SET sftp_excluir = @sftp_excluir WHERE id_setup_ftp = @id_setup_ftp AND sftp_fk_id_company = @sftp_fk_id_company", mConexion.getConexionPostgreSQL())
            {
                Parameters = {
                new NpgsqlParameter("@sftp_excluir", excluirTrue),
                new NpgsqlParameter("@id_setup_ftp", elementList.id_setup_ftp),
                new NpgsqlParameter("@sftp_fk_id_company", GlobalVariables.id_empresaUsuarioLogado)
            }
            };
            //Retorno de valor
            try
            {
                // Returns true only when a row matched; an unknown id or one belonging to another
                // company gives false, and database errors are not caught here.
                return cmd.ExecuteNonQuery() > 0;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
        }

        /// <summary>
        /// Removes the row with DELETE, limited to the logged-in company; unlike excluir, it cannot
        /// be undone by the recover methods, and errors reach the caller.
        /// </summary>
        public bool excluirPermanente(GetSetGlobal elementList)
        {
            //Query
            NpgsqlCommand cmd = new NpgsqlCommand("DELETE FROM setup_ftp WHERE id_setup_ftp = @id_setup_ftp AND sftp_fk_id_company = @sftp_fk_id_company", mConexion.getConexionPostgreSQL())
            {
                Parameters = {
                new NpgsqlParameter("@id_setup_ftp", elementList.id_setup_ftp),
                new NpgsqlParameter("@sftp_fk_id_company", GlobalVariables.id_empresaUsuarioLogado)
            }
            };
            //Retorno de valor
            try
            {
                return cmd.ExecuteNonQuery() > 0;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
        }

        /// <summary>
        /// Loads only the id, name, active flag and deleted flag of one connection of the logged-in
        /// company; returns null when no row matches or when a database error was shown.
        /// </summary>
        public GetSetGlobal consultarSetupFTPPorId(int idSetupFTP)
        {
            GetSetGlobal getSetSetupFTP = null;

            // This lookup does not filter on sftp_excluir, so a deleted row is found too and its
            // flag is reported in sftp_excluir.
            string sql = @"SELECT setup_ftp.id_setup_ftp, setup_ftp.sftp_nome_conexao, setup_ftp.sftp_ativar, setup_ftp.sftp_excluir FROM setup_ftp WHERE setup_ftp.id_setup_ftp = @id AND setup_ftp.sftp_fk_id_company = @idEmpresaLogada";

            NpgsqlDataReader dr = null;
            try
            {
                NpgsqlCommand myCommand = new NpgsqlCommand(sql);
                myCommand.Connection = mConexion.getConexionPostgreSQL();
                myCommand.Parameters.AddWithValue("@id", idSetupFTP);
                myCommand.Parameters.AddWithValue("@idEmpresaLogada", GlobalVariables.id_empresaUsuarioLogado);
                dr = myCommand.ExecuteReader(CommandBehavior.Default);

                if (dr.Read())
                {
                    getSetSetupFTP = new GetSetGlobal();
                    getSetSetupFTP.id_setup_ftp = dr.GetInt32(dr.GetOrdinal("id_setup_ftp"));
                    // A NULL name becomes an empty string; the other columns here are read without
                    // a NULL check.
                    getSetSetupFTP.sftp_nome_conexao = dr.IsDBNull(dr.GetOrdinal("sftp_nome_conexao")) ? "" : dr.GetString(dr.GetOrdinal("sftp_nome_conexao"));
                    // The raw numeric flag goes to sftp_ativar_bd; the "Activo" text that the list
                    // queries fill in is not set here.
                    getSetSetupFTP.sftp_ativar_bd = Convert.ToInt32(dr.GetValue(dr.GetOrdinal("sftp_ativar")));
                    getSetSetupFTP.sftp_excluir = Convert.ToInt32(dr.GetValue(dr.GetOrdinal("sftp_excluir")));
                }
                dr.Close();
            }
            catch (NpgsqlException ex) { LANLENOR.Class.ErroHelper.Mostrar(ex, "Erro ao consultar conexao FTP");
                
            } finally { mConexion.closeConexionPostgreSQL();}

            return getSetSetupFTP;
        }

        /// <summary>
        /// Sets sftp_excluir back to 0 for one connection of the logged-in company, making it
        /// visible to consulta again; returns true when a row matched and false when none did or a
        /// database error was shown.
        /// </summary>
        public bool recuperarExcluidoSetupFTP(int idSetupFTP)
        {
            bool retorno = false;
            string sql = "UPDATE setup_ftp SET sftp_excluir = 0 WHERE id_setup_ftp = @id_setup_ftp AND sftp_fk_id_company = @sftp_fk_id_company";

            try
            {
                retorno = new NpgsqlCommand(sql, mConexion.getConexionPostgreSQL())
                {
                    Parameters =
                    {
                        new NpgsqlParameter("@id_setup_ftp", idSetupFTP),
                        new NpgsqlParameter("@sftp_fk_id_company", GlobalVariables.id_empresaUsuarioLogado)
                    }
                }.ExecuteNonQuery() > 0;
            }
            catch (NpgsqlException ex) { LANLENOR.Class.ErroHelper.Mostrar(ex, "Erro ao recuperar conexao FTP excluida");
                
            }
            finally { mConexion.closeConexionPostgreSQL();}

            return retorno;
        }

        /// <summary>
        /// Same as recuperarExcluidoSetupFTP but also replaces sftp_nome_conexao with novoNome in
        /// the same UPDATE, so the row is restored under the new name in one step.
        /// </summary>
        public bool recuperarExcluidoComNovoNomeSetupFTP(int idSetupFTP, string novoNome)
        {
            bool retorno = false;
            string sql = "UPDATE setup_ftp SET sftp_excluir = 0, sftp_nome_conexao = @novoNome WHERE id_setup_ftp = @id_setup_ftp AND sftp_fk_id_company = @sftp_fk_id_company";

            try
            {
                retorno = new NpgsqlCommand(sql, mConexion.getConexionPostgreSQL())
                {
                    Parameters =
                    {
                        new NpgsqlParameter("@novoNome", novoNome),
                        new NpgsqlParameter("@id_setup_ftp", idSetupFTP),
                        new NpgsqlParameter("@sftp_fk_id_company", GlobalVariables.id_empresaUsuarioLogado)
                    }
                }.ExecuteNonQuery() > 0;
            }
            catch (NpgsqlException ex) { LANLENOR.Class.ErroHelper.Mostrar(ex, "Erro ao recuperar conexao FTP con nuevo nombre");
                
            }
            finally { mConexion.closeConexionPostgreSQL();}

            return retorno;
        }

        /// <summary>
        /// Returns all visible connections of the logged-in company, newest id first, optionally
        /// filtered by text; each row carries the access area, group and post ids of the user who
        /// created it. On a database error the message is shown and the list holds the rows read so
        /// far.
        /// </summary>
        public List<GetSetGlobal> consulta(string filtro)
        {
            int excluir = 0;
            // The INNER JOINs drop any connection whose creator has no login_password row or no
            // matching area, group or post row, so such connections are never listed or counted.
            string sql = "SELECT setup_ftp.id_setup_ftp, setup_ftp.sftp_nome_conexao, setup_ftp.sftp_categoria_ambiente, setup_ftp.sftp_host, setup_ftp.sftp_porta, setup_ftp.sftp_usuario, setup_ftp.sftp_senha, setup_ftp.sftp_modo_transferencia, setup_ftp.sftp_local_download, setup_ftp.sftp_comentario, setup_ftp.sftp_timestamp, setup_ftp.sftp_ativar, setup_ftp.sftp_excluir, setup_ftp.sftp_fk_id_login_password, setup_ftp.sftp_fk_id_company, area_acesso.id_area_acesso, grupo_acesso.id_grupo_acesso, posto_acesso.id_posto_acesso FROM setup_ftp INNER JOIN login_password ON setup_ftp.sftp_fk_id_login_password = login_password.id_login_password INNER JOIN area_acesso ON login_password.lp_fk_id_area_acesso = area_acesso.id_area_acesso INNER JOIN grupo_acesso ON login_password.lp_fk_id_grupo_acesso = grupo_acesso.id_grupo_acesso INNER JOIN posto_acesso ON login_password.lp_fk_id_posto_acesso = posto_acesso.id_posto_acesso ";

            NpgsqlDataReader dr = null;

            try
            {
                // The appended text begins with AND, which works only because
                // MontarWhereConsultaSetupFTP always returns a WHERE clause.
                sql += MontarWhereConsultaSetupFTP(filtro) + " AND setup_ftp.sftp_excluir = @excluir ";
                sql += " ORDER BY setup_ftp.id_setup_ftp DESC ";

                // Assigned before the query runs, so an error still returns a list that is empty
                // or partly filled, never the rows of the previous call.
                vGetSetG = new List<GetSetGlobal>();

                NpgsqlCommand myCommand = new NpgsqlCommand(sql);
                myCommand.Connection = mConexion.getConexionPostgreSQL();
                // The filter is wrapped for LIKE matching anywhere in the text: "ftp" becomes
                // "%ftp%". PostgreSQL LIKE is case-sensitive. A null filter becomes "%%", which
                // matches every non-null value.
                myCommand.Parameters.AddWithValue("@filtro", "%" + filtro + "%");
                myCommand.Parameters.AddWithValue("@idEmpresa", GlobalVariables.id_empresaUsuarioLogado);
                myCommand.Parameters.AddWithValue("@excluir", excluir);
                dr = myCommand.ExecuteReader(CommandBehavior.Default);

                GetSetGlobal getSetSetupFTP;

                // Column positions are looked up once, before the loop, and reused for every row.
                int id_setup_ftpOrdinal = dr.GetOrdinal("id_setup_ftp");
                int sftp_nome_conexaoOrdinal = dr.GetOrdinal("sftp_nome_conexao");
                int sftp_categoria_ambienteOrdinal = dr.GetOrdinal("sftp_categoria_ambiente");
                int sftp_hostOrdinal = dr.GetOrdinal("sftp_host");
                int sftp_portaOrdinal = dr.GetOrdinal("sftp_porta");
                int sftp_usuarioOrdinal = dr.GetOrdinal("sftp_usuario");
                int sftp_senhaOrdinal = dr.GetOrdinal("sftp_senha");
                int sftp_modo_transferenciaOrdinal = dr.GetOrdinal("sftp_modo_transferencia");
                int sftp_local_downloadOrdinal = dr.GetOrdinal("sftp_local_download");
                int sftp_comentarioOrdinal = dr.GetOrdinal("sftp_comentario");
                int sftp_timestampOrdinal = dr.GetOrdinal("sftp_timestamp");
                int sftp_ativarOrdinal = dr.GetOrdinal("sftp_ativar");
                int id_area_acessoOrdinal = dr.GetOrdinal("id_area_acesso");
                int id_grupo_acessoOrdinal = dr.GetOrdinal("id_grupo_acesso");
                int id_posto_acessoOrdinal = dr.GetOrdinal("id_posto_acesso");
                while (dr.Read())
                {
                    getSetSetupFTP = new GetSetGlobal();
                    getSetSetupFTP.id_setup_ftp = dr.GetInt32(id_setup_ftpOrdinal);
                    getSetSetupFTP.sftp_nome_conexao = dr.GetString(sftp_nome_conexaoOrdinal);
                    getSetSetupFTP.sftp_categoria_ambiente = dr.GetString(sftp_categoria_ambienteOrdinal);
                    getSetSetupFTP.sftp_host = dr.GetString(sftp_hostOrdinal);
                    // Port and timestamp are read as any type and turned into text, so a stored
                    // port of 21 comes back as "21" and the timestamp follows the current
                    // culture's date format.
                    getSetSetupFTP.sftp_porta = Convert.ToString(dr.GetValue(sftp_portaOrdinal));
                    getSetSetupFTP.sftp_usuario = dr.GetString(sftp_usuarioOrdinal);
                    getSetSetupFTP.sftp_senha = dr.GetString(sftp_senhaOrdinal);
                    getSetSetupFTP.sftp_modo_transferencia = dr.GetString(sftp_modo_transferenciaOrdinal);
                    getSetSetupFTP.sftp_local_download = dr.GetString(sftp_local_downloadOrdinal);
                    getSetSetupFTP.sftp_comentario = dr.GetString(sftp_comentarioOrdinal);
                    getSetSetupFTP.sftp_timestamp = Convert.ToString(dr.GetValue(sftp_timestampOrdinal));
                    // 1 becomes "Activo" and 0 becomes "No Activo" for display, while
                    // sftp_ativar_bd keeps the number; any other value leaves sftp_ativar unset by
                    // this loop.
                    int dr_ativarBD = Convert.ToInt32(dr.GetValue(sftp_ativarOrdinal));
                    if (dr_ativarBD == 1)
                    {
                        getSetSetupFTP.sftp_ativar = "Activo";
                    }
                    else if (dr_ativarBD == 0)
                    {
                        getSetSetupFTP.sftp_ativar = "No Activo";
                    }
                    getSetSetupFTP.sftp_ativar_bd = dr_ativarBD;
                    getSetSetupFTP.id_area_acesso = dr.GetInt32(id_area_acessoOrdinal);
                    getSetSetupFTP.id_grupo_acesso = dr.GetInt32(id_grupo_acessoOrdinal);
                    getSetSetupFTP.id_posto_acesso = dr.GetInt32(id_posto_acessoOrdinal);
                    vGetSetG.Add(getSetSetupFTP);
                }
                dr.Close();
            }
            catch (NpgsqlException ex) { LANLENOR.Class.ErroHelper.Mostrar(ex); }

            finally { mConexion.closeConexionPostgreSQL(); }

            // The returned list is the same object as the vGetSetG field.
            return vGetSetG;
        }

        private string MontarWhereConsultaSetupFTP(string filtro)
        {
            // Only the exact empty string takes the unfiltered branch; null does not equal "" and
            // so takes the filtered branch.
            if (filtro != "")
            {
                return " WHERE (setup_ftp.sftp_nome_conexao LIKE @filtro OR setup_ftp.sftp_categoria_ambiente LIKE @filtro OR setup_ftp.sftp_host LIKE @filtro OR CAST(setup_ftp.sftp_porta AS TEXT) LIKE @filtro OR setup_ftp.sftp_usuario LIKE @filtro OR setup_ftp.sftp_senha LIKE @filtro OR setup_ftp.sftp_modo_transferencia LIKE @filtro) AND setup_ftp.sftp_fk_id_company = @idEmpresa ";
            }

            return " WHERE setup_ftp.sftp_fk_id_company = @idEmpresa ";
        }

        /// <summary>
        /// Counts the connections matching the same joins and WHERE clause as the list queries; it
        /// returns 0 when the result is empty or on a database error, whose message is shown.
        /// </summary>
        public int consultaSetupFTPCount(string filtro)
        {
            int excluir = 0;
            int retorno = 0;
            // No sftp_excluir condition is added after the WHERE, so this count includes rows in
            // either deleted state, matching consultaSetupFTPPaginadoStr rather than consulta.
            string sql = "SELECT COUNT(*) FROM setup_ftp INNER JOIN login_password ON setup_ftp.sftp_fk_id_login_password = login_password.id_login_password INNER JOIN area_acesso ON login_password.lp_fk_id_area_acesso = area_acesso.id_area_acesso INNER JOIN grupo_acesso ON login_password.lp_fk_id_grupo_acesso = grupo_acesso.id_grupo_acesso INNER JOIN posto_acesso ON login_password.lp_fk_id_posto_acesso = posto_acesso.id_posto_acesso ";

            sql += MontarWhereConsultaSetupFTP(filtro);

            try
            {
                NpgsqlCommand myCommand = new NpgsqlCommand(sql);
                myCommand.Connection = mConexion.getConexionPostgreSQL();
                myCommand.Parameters.AddWithValue("@filtro", "%" + filtro + "%");
                myCommand.Parameters.AddWithValue("@idEmpresa", GlobalVariables.id_empresaUsuarioLogado);
                myCommand.Parameters.AddWithValue("@excluir", excluir);

                // COUNT(*) always returns one row, but the null and DBNull checks keep the default
                // of 0 if it ever did not.
                object result = myCommand.ExecuteScalar();
                if (result != null && result != DBNull.Value)
                {
                    retorno = Convert.ToInt32(result);
                }
            }
            catch (NpgsqlException ex) { LANLENOR.Class.ErroHelper.Mostrar(ex); }
            finally { mConexion.closeConexionPostgreSQL(); }

            return retorno;
        }

        /// <summary>
        /// Returns one page of matching connections, newest id first, including rows in either
        /// sftp_excluir state, and registers its command so CancelarConsultaPaginadaAtual can stop
        /// it. A cancelled query returns whatever rows were read before the cancel.
        /// </summary>
        public List<GetSetGlobal> consultaSetupFTPPaginadoStr(int offset, int limit, string filtro)
        {
            int excluir = 0;
            List<GetSetGlobal> vGetSetSetupFTPTemp = new List<GetSetGlobal>();

            string sql = "SELECT setup_ftp.id_setup_ftp, setup_ftp.sftp_nome_conexao, setup_ftp.sftp_categoria_ambiente, setup_ftp.sftp_host, setup_ftp.sftp_porta, setup_ftp.sftp_usuario, setup_ftp.sftp_senha, setup_ftp.sftp_modo_transferencia, setup_ftp.sftp_local_download, setup_ftp.sftp_comentario, setup_ftp.sftp_timestamp, setup_ftp.sftp_ativar, setup_ftp.sftp_excluir, setup_ftp.sftp_fk_id_login_password, setup_ftp.sftp_fk_id_company, area_acesso.id_area_acesso, grupo_acesso.id_grupo_acesso, posto_acesso.id_posto_acesso FROM setup_ftp INNER JOIN login_password ON setup_ftp.sftp_fk_id_login_password = login_password.id_login_password INNER JOIN area_acesso ON login_password.lp_fk_id_area_acesso = area_acesso.id_area_acesso INNER JOIN grupo_acesso ON login_password.lp_fk_id_grupo_acesso = grupo_acesso.id_grupo_acesso INNER JOIN posto_acesso ON login_password.lp_fk_id_posto_acesso = posto_acesso.id_posto_acesso ";

            sql += MontarWhereConsultaSetupFTP(filtro);
            // The page is taken after sorting by id descending: offset 20 with limit 10 returns
            // the 21st to 30th newest matching rows.
            sql += " ORDER BY setup_ftp.id_setup_ftp DESC LIMIT @limit OFFSET @offset ";

            NpgsqlDataReader dr = null;

            try
            {
                NpgsqlCommand myCommand = new NpgsqlCommand(sql);
                myCommand.Connection = mConexion.getConexionPostgreSQL();
                myCommand.Parameters.AddWithValue("@filtro", "%" + filtro + "%");
                myCommand.Parameters.AddWithValue("@idEmpresa", GlobalVariables.id_empresaUsuarioLogado);
                myCommand.Parameters.AddWithValue("@excluir", excluir);
                myCommand.Parameters.AddWithValue("@limit", limit);
                myCommand.Parameters.AddWithValue("@offset", offset);

                // Stored before ExecuteReader so a cancel from another thread can reach this
                // command while it runs.
                _comandoPaginadoAtual = myCommand;
                dr = myCommand.ExecuteReader(CommandBehavior.Default);

                GetSetGlobal getSetSetupFTPTemp;

                int id_setup_ftpOrdinal = dr.GetOrdinal("id_setup_ftp");
                int sftp_nome_conexaoOrdinal = dr.GetOrdinal("sftp_nome_conexao");
                int sftp_categoria_ambienteOrdinal = dr.GetOrdinal("sftp_categoria_ambiente");
                int sftp_hostOrdinal = dr.GetOrdinal("sftp_host");
                int sftp_portaOrdinal = dr.GetOrdinal("sftp_porta");
                int sftp_usuarioOrdinal = dr.GetOrdinal("sftp_usuario");
                int sftp_senhaOrdinal = dr.GetOrdinal("sftp_senha");
                int sftp_modo_transferenciaOrdinal = dr.GetOrdinal("sftp_modo_transferencia");
                int sftp_local_downloadOrdinal = dr.GetOrdinal("sftp_local_download");
                int sftp_comentarioOrdinal = dr.GetOrdinal("sftp_comentario");
                int sftp_timestampOrdinal = dr.GetOrdinal("sftp_timestamp");
                int sftp_ativarOrdinal = dr.GetOrdinal("sftp_ativar");
                int sftp_excluirOrdinal = dr.GetOrdinal("sftp_excluir");
                int id_area_acessoOrdinal = dr.GetOrdinal("id_area_acesso");
                int id_grupo_acessoOrdinal = dr.GetOrdinal("id_grupo_acesso");
                int id_posto_acessoOrdinal = dr.GetOrdinal("id_posto_acesso");

                while (dr.Read())
                {
                    getSetSetupFTPTemp = new GetSetGlobal();
                    getSetSetupFTPTemp.id_setup_ftp = dr.GetInt32(id_setup_ftpOrdinal);
                    getSetSetupFTPTemp.sftp_nome_conexao = dr.GetString(sftp_nome_conexaoOrdinal);
                    getSetSetupFTPTemp.sftp_categoria_ambiente = dr.GetString(sftp_categoria_ambienteOrdinal);
                    getSetSetupFTPTemp.sftp_host = dr.GetString(sftp_hostOrdinal);
                    getSetSetupFTPTemp.sftp_porta = Convert.ToString(dr.GetValue(sftp_portaOrdinal));
                    getSetSetupFTPTemp.sftp_usuario = dr.GetString(sftp_usuarioOrdinal);
                    getSetSetupFTPTemp.sftp_senha = dr.GetString(sftp_senhaOrdinal);
                    getSetSetupFTPTemp.sftp_modo_transferencia = dr.GetString(sftp_modo_transferenciaOrdinal);
                    getSetSetupFTPTemp.sftp_local_download = dr.GetString(sftp_local_downloadOrdinal);
                    getSetSetupFTPTemp.sftp_comentario = dr.GetString(sftp_comentarioOrdinal);
                    getSetSetupFTPTemp.sftp_timestamp = Convert.ToString(dr.GetValue(sftp_timestampOrdinal));
                    int dr_ativarBD = Convert.ToInt32(dr.GetValue(sftp_ativarOrdinal));
                    if (dr_ativarBD == 1)
                    {
                        getSetSetupFTPTemp.sftp_ativar = "Activo";
                    }
                    else if (dr_ativarBD == 0)
                    {
                        getSetSetupFTPTemp.sftp_ativar = "No Activo";
                    }
                    getSetSetupFTPTemp.sftp_ativar_bd = dr_ativarBD;
                    // This query also returns the deleted flag, so callers can tell hidden rows
                    // from visible ones on the page.
                    getSetSetupFTPTemp.sftp_excluir = Convert.ToInt32(dr.GetValue(sftp_excluirOrdinal));
                    getSetSetupFTPTemp.id_area_acesso = dr.GetInt32(id_area_acessoOrdinal);
                    getSetSetupFTPTemp.id_grupo_acesso = dr.GetInt32(id_grupo_acessoOrdinal);
                    getSetSetupFTPTemp.id_posto_acesso = dr.GetInt32(id_posto_acessoOrdinal);
                    vGetSetSetupFTPTemp.Add(getSetSetupFTPTemp);
                }
                dr.Close();
            }
            catch (Npgsql.PostgresException pex)
            {
                // SqlState 57014 is PostgreSQL's query_canceled code; the cancel started by
                // CancelarConsultaPaginadaAtual is only logged to the console, while other server
                // errors are shown. This catch must stay before the NpgsqlException one because
                // PostgresException derives from it.
                if (pex.SqlState == "57014")
                {
                    Console.WriteLine("Consulta paginada de setup FTP cancelada (carga obsoleta).");
                }
                else
                {
                    LANLENOR.Class.ErroHelper.Mostrar(pex);
                }
            }
            catch (NpgsqlException ex) { LANLENOR.Class.ErroHelper.Mostrar(ex); }
            finally { _comandoPaginadoAtual = null; mConexion.closeConexionPostgreSQL(); }

            // The finally block has already cleared the stored command, so a later cancel call
            // cannot reach a finished command.
            return vGetSetSetupFTPTemp;
        }

        /// <summary>
        /// Reads the connect-FTP-through-the-app flag of the company's active, undeleted control
        /// row on the control database, as 0 or 1. It returns 0 when no such row exists or after
        /// showing a database error.
        /// </summary>
        public int consultaScaConectaFTPServidorApp(int idEmpresa)
        {
            int retorno = 0;
            NpgsqlDataReader dr = null;
            try
            {
                // The boolean columns are cast to INTEGER in SQL so the flag can be read with
                // Convert.ToInt32 and compared with 1 and 0; LIMIT 1 takes a single row if there
                // are several.
                NpgsqlCommand myCommand = new NpgsqlCommand("SELECT CAST(sia_controle_acesso.sca_conecta_ftp_servidor_app AS INTEGER) AS sca_conecta_ftp_servidor_app FROM sia_controle_acesso WHERE sia_controle_acesso.sca_id_empresa = @idEmpresa AND CAST(sia_controle_acesso.sca_ativa AS INTEGER) = 1 AND CAST(sia_controle_acesso.sca_excluir AS INTEGER) = 0 LIMIT 1", mConexionSIAControle.getConexionPostgreControle())
                {
                    Parameters = { new NpgsqlParameter("@idEmpresa", idEmpresa) }
                };
                dr = myCommand.ExecuteReader(CommandBehavior.Default);
                if (dr.Read())
                {
                    retorno = Convert.ToInt32(dr.GetValue(dr.GetOrdinal("sca_conecta_ftp_servidor_app")));
                }
                dr.Close();
            }
            catch (NpgsqlException ex)
            {
                LANLENOR.Class.ErroHelper.Mostrar(ex, "Error al leer la configuración de FTP de la empresa");
            }
            finally { mConexionSIAControle.closeConexionPostgreControle(); }
            return retorno;
        }

        /// <summary>
        /// Writes the same flag for the company on the control database and returns true when at
        /// least one row changed; errors are shown and give false.
        /// </summary>
        public bool alterarScaConectaFTPServidorApp(int idEmpresa, int valorFlag)
        {
            bool retorno = false;
            // The integer is cast to BOOLEAN by PostgreSQL: 0 becomes false and any other value
            // becomes true. Every row of the company is updated, whether or not it is active or
            // deleted.
            string sql = "UPDATE sia_controle_acesso SET sca_conecta_ftp_servidor_app = CAST(@valorFlag AS BOOLEAN) WHERE sca_id_empresa = @idEmpresa";
            try
            {
                retorno = new NpgsqlCommand(sql, mConexionSIAControle.getConexionPostgreControle())
                {
                    Parameters =
                    {
                        new NpgsqlParameter("@valorFlag", valorFlag),
                        new NpgsqlParameter("@idEmpresa", idEmpresa)
                    }
                }.ExecuteNonQuery() > 0;
            }
            catch (NpgsqlException ex)
            {
                LANLENOR.Class.ErroHelper.Mostrar(ex, "Error al guardar la configuración de FTP de la empresa");
            }
            finally { mConexionSIAControle.closeConexionPostgreControle(); }
            return retorno;
        }

        /// <summary>
        /// Sets sftp_ativar to 0 on every visible connection of the company except
        /// idSetupFtpMantida, leaving at most that one marked active among the others; the kept row
        /// itself is not changed, so it is not activated here.
        /// </summary>
        public bool desativarOutrasConexoesFTP(int idEmpresa, int idSetupFtpMantida)
        {
            bool retorno = false;
            // An id that matches no row, such as 0, leaves nothing excluded from the update, so
            // all visible connections of the company are deactivated.
            string sql = "UPDATE setup_ftp SET sftp_ativar = 0 WHERE sftp_fk_id_company = @idEmpresa AND sftp_excluir = 0 AND id_setup_ftp <> @idSetupFtpMantida";
            try
            {
                new NpgsqlCommand(sql, mConexion.getConexionPostgreSQL())
                {
                    Parameters =
                    {
                        new NpgsqlParameter("@idEmpresa", idEmpresa),
                        new NpgsqlParameter("@idSetupFtpMantida", idSetupFtpMantida)
                    }
                }.ExecuteNonQuery();
                // True means the statement ran without a database error, even when no row was
                // changed; only an NpgsqlException gives false.
                retorno = true;
            }
            catch (NpgsqlException ex)
            {
                LANLENOR.Class.ErroHelper.Mostrar(ex, "Error al desactivar las demás conexiones FTP");
            }
            finally { mConexion.closeConexionPostgreSQL(); }
            return retorno;
        }

        /// <summary>
        /// Reads sca_quantidade_ftp for the company's active, undeleted control row; returns 0 when
        /// no row matches or after showing a database error.
        /// </summary>
        public int consultaQuantidadeFTPServer(int idEmpresa)
        {
            int valor = 0;
            int ativar_true = 1;
            int excluir = 0;

            // The trailing empty string adds nothing to the SQL text.
            string sql = "SELECT sia_controle_acesso.sca_quantidade_ftp FROM sia_controle_acesso WHERE " +
                         " sia_controle_acesso.sca_id_empresa = @idEmpresa " +
                         " AND CAST(sia_controle_acesso.sca_ativa AS INTEGER) = @ativar " +
                         " AND CAST(sia_controle_acesso.sca_excluir AS INTEGER) = @excluir " +
                         "";

            NpgsqlDataReader dr = null;
            try
            {
                NpgsqlCommand myCommand = new NpgsqlCommand(sql);
                myCommand.Connection = mConexionSIAControle.getConexionPostgreControle();
                myCommand.Parameters.AddWithValue("@excluir", excluir);
                myCommand.Parameters.AddWithValue("@ativar", ativar_true);
                myCommand.Parameters.AddWithValue("@idEmpresa", idEmpresa);
                dr = myCommand.ExecuteReader(CommandBehavior.Default);

                int sca_quantidade_ftpOrdinal = dr.GetOrdinal("sca_quantidade_ftp");
                // If several control rows match, each replaces the value, so the last row read is
                // returned.
                while (dr.Read())
                {
                    valor = dr.GetInt32(sca_quantidade_ftpOrdinal);
                }
                dr.Close();
            }
            catch (NpgsqlException ex) { LANLENOR.Class.ErroHelper.Mostrar(ex); }
            finally { mConexionSIAControle.closeConexionPostgreControle(); }

            return valor;
        }

        /// <summary>
        /// Counts the company's FTP connections that are not deleted, active or inactive, using the
        /// company id passed in rather than the logged-in one; returns 0 after showing a database
        /// error.
        /// </summary>
        public int consultaQuantidadeFTPLogado(int idEmpresa)
        {
            int retorno = 0;
            string sql = "SELECT COUNT(id_setup_ftp) FROM setup_ftp WHERE sftp_fk_id_company = @idEmpresa AND sftp_excluir = 0";

            try
            {
                retorno = Convert.ToInt32(new NpgsqlCommand(sql, mConexion.getConexionPostgreSQL())
                {
                    Parameters =
                    {
                        new NpgsqlParameter("@idEmpresa", idEmpresa)
                    }
                }.ExecuteScalar());
            }
            catch (NpgsqlException ex)
            {
                LANLENOR.Class.ErroHelper.Mostrar(ex, "Erro ao contar registros");
            }
            finally { mConexion.closeConexionPostgreSQL(); }
            return retorno;
        }
    }
}
