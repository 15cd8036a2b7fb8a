/*
 * Reads and writes the setup_banco_dados table, whose rows each hold a connection name,
 * environment category, host, port, database name, user, sbd_senha and comment. Every statement on
 * that table except consultaQuantidadeLoginLogado limits itself to the company in
 * gv.GlobalVariables.id_empresaUsuarioLogado. Deletion is mostly a flag: excluir sets sbd_excluir
 * to 1, the two recuperar methods set it back to 0, and excluirPermanente removes the row. Each
 * method builds a parameterized Npgsql command on a connection taken from mConexion (or
 * mConexionSIAControle) and calls the matching close method in finally. The listing and counting
 * queries share MontarWhereConsultaSetupBancoDados, so the filter text and company apply the same
 * way.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace LANLENOR
{
    /// <summary>
    /// Holds two connection helpers and one result list, so an instance keeps no other state
    /// between calls. Methods can be called in any order because each one closes its connection in
    /// finally. Most methods that run SQL catch NpgsqlException, show it through
    /// Class.ErroHelper.Mostrar and return a default value. agregar, alterar, excluir and
    /// excluirPermanente have no catch, so their Npgsql errors reach the caller.
    /// </summary>
    internal class classTblSetupBancoDados
    {
        ///
        /// Declaração de variáveis
        ///
        LANLENOR.BD.ConexionNpgsqlPostgreSQL mConexion;
        /// <summary>
        /// Result list that consulta fills. consulta replaces it with a new list on every call.
        /// </summary>
        List<LANLENOR.GetSetManagement.GetSetGlobal> vGetSetG;
        /// <summary>
        /// Second connection helper, used only by consultaQuantidadeBancoDados, which reads
        /// sia_controle_acesso through getConexionPostgreControle and then calls
        /// closeConexionPostgreControle.
        /// </summary>
        LANLENOR.BD.ConexionNpgsqlPostgreControle mConexionSIAControle;

        ///
        /// Função construtor
        ///
        public classTblSetupBancoDados()
        {
            // Creating both helpers here means no method needs a null check before asking for a
            // connection.
            mConexion = new BD.ConexionNpgsqlPostgreSQL();
            // Starts empty, so consulta's field holds a valid list even before the first query.
            vGetSetG = new List<LANLENOR.GetSetManagement.GetSetGlobal>();
            mConexionSIAControle = new LANLENOR.BD.ConexionNpgsqlPostgreControle();
        }

        /// <summary>
        /// Converte a porta para int de forma segura antes de gravar no banco.
        /// </summary>
        private int ConverterPortaParaInt(string porta)
        {
            // The null-coalescing turns a null port into an empty string before Trim, so a null
            // never throws here.
            int.TryParse((porta ?? "").Trim(), out int resultado);
            return resultado;
        }

        ///
        /// Verifica se existe o nome da conexão duplicado
        ///
        public bool fa_verificaDuplicadoNomeConexao(string valor)
        {
            bool bStatus = false;

            Npgsql.NpgsqlCommand cmdString = new Npgsql.NpgsqlCommand("SELECT COUNT(*) FROM setup_banco_dados WHERE f_norm_texto(sbd_nome_conexao) = f_norm_texto(@valor) AND sbd_fk_id_company = @idEmpresaDuplicado", mConexion.getConexionPostgreSQL());
            cmdString.Parameters.Add(new Npgsql.NpgsqlParameter("@valor", valor));
            cmdString.Parameters.AddWithValue("@idEmpresaDuplicado", gv.GlobalVariables.id_empresaUsuarioLogado);
            try
            {
                // COUNT(*) always returns one row, so ExecuteScalar yields a number, and any count
                // of 1 or more sets the result to true.
                int existe = Convert.ToInt32(cmdString.ExecuteScalar());
                if (existe > 0)
                {
                    bStatus = true;
                }
            }
            catch (Npgsql.NpgsqlException ex)
            {
                Class.ErroHelper.Mostrar(ex, "Erro ao verificar valor");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return bStatus;
        }

        ///
        /// Verifica se existe o nome do banco de dados duplicado
        ///
        public bool fa_verificaDuplicadoNomeBancoDados(string valor)
        {
            bool bStatus = false;

            Npgsql.NpgsqlCommand cmdString = new Npgsql.NpgsqlCommand("SELECT COUNT(*) FROM setup_banco_dados WHERE f_norm_texto(sbd_nome_banco_dados) = f_norm_texto(@valor) AND sbd_fk_id_company = @idEmpresaDuplicado", mConexion.getConexionPostgreSQL());
            cmdString.Parameters.Add(new Npgsql.NpgsqlParameter("@valor", valor));
            cmdString.Parameters.AddWithValue("@idEmpresaDuplicado", gv.GlobalVariables.id_empresaUsuarioLogado);
            try
            {
                int existe = Convert.ToInt32(cmdString.ExecuteScalar());
                if (existe > 0)
                {
                    bStatus = true;
                }
            }
            catch (Npgsql.NpgsqlException ex)
            {
                Class.ErroHelper.Mostrar(ex, "Erro ao verificar valor");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return bStatus;
        }

        ///
        /// Incluir registro
        ///
        public bool agregar(LANLENOR.GetSetManagement.GetSetGlobal elementList)
        {
            bool bStatus = false;
            // The column list and the VALUES placeholders must stay in the same order and count,
            // and every placeholder needs a matching parameter below.
            string vSQL = "INSERT INTO setup_banco_dados ( sbd_host, sbd_porta, sbd_nome_banco_dados, sbd_usuario, sbd_senha, sbd_ativar, sbd_excluir, sbd_nome_conexao, sbd_categoria_ambiente, sbd_comentario, sbd_fk_id_login_password, sbd_fk_id_company ) values (@sbd_host, @sbd_porta, @sbd_nome_banco_dados, @sbd_usuario, @sbd_senha, @sbd_ativar, @sbd_excluir, @sbd_nome_conexao, @sbd_categoria_ambiente, @sbd_comentario,@sbd_fk_id_login_password, @sbd_fk_id_company)";

            // Fixed values bound to @sbd_excluir and @sbd_ativar below, so new rows are visible to
            // consulta, which keeps only sbd_excluir = 0.
            int excluir = 0;
            int ativar = 1;

            // No catch here, so Npgsql errors reach the caller. The connection is closed in
            // finally.
            Npgsql.NpgsqlCommand cmdString = new Npgsql.NpgsqlCommand(vSQL, mConexion.getConexionPostgreSQL())
            {
                Parameters =
                    {
                        new Npgsql.NpgsqlParameter("@sbd_host", elementList.sbd_host),
                        new Npgsql.NpgsqlParameter("@sbd_porta", ConverterPortaParaInt(elementList.sbd_porta)),
                        new Npgsql.NpgsqlParameter("@sbd_nome_banco_dados", elementList.sbd_nome_banco_dados),
                        new Npgsql.NpgsqlParameter("@sbd_usuario", elementList.sbd_usuario),
                        new Npgsql.NpgsqlParameter("@sbd_senha", elementList.sbd_senha),
                        new Npgsql.NpgsqlParameter("@sbd_ativar", ativar),
                        new Npgsql.NpgsqlParameter("@sbd_excluir", excluir),
                        new Npgsql.NpgsqlParameter("@sbd_nome_conexao", elementList.sbd_nome_conexao),
                        new Npgsql.NpgsqlParameter("@sbd_categoria_ambiente", elementList.sbd_categoria_ambiente),
                        new Npgsql.NpgsqlParameter("@sbd_comentario", elementList.sbd_comentario),
                        new Npgsql.NpgsqlParameter("@sbd_fk_id_login_password", gv.GlobalVariables.idUsuarioLogado),
                        new Npgsql.NpgsqlParameter("@sbd_fk_id_company", gv.GlobalVariables.id_empresaUsuarioLogado)
                    }
            };
            try
            {
                if (cmdString.ExecuteNonQuery() > 0)
                {
                    bStatus = true;
                }
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return bStatus;
        }

        ///
        /// Alterar registro
        ///
        public bool alterar(LANLENOR.GetSetManagement.GetSetGlobal elementList)
        {
            bool bStatus = false;
            // The company condition in the WHERE clause keeps an update from reaching another
            // company's row even when the id is known.
            string cmd = " UPDATE setup_banco_dados SET sbd_nome_conexao = @sbd_nome_conexao, sbd_categoria_ambiente = @sbd_categoria_ambiente, sbd_host = @sbd_host, sbd_porta = @sbd_porta, sbd_nome_banco_dados = @sbd_nome_banco_dados, sbd_usuario = @sbd_usuario, sbd_senha = @sbd_senha, sbd_comentario = @sbd_comentario, sbd_ativar = @sbd_ativar WHERE id_setup_banco_dados = @id_setup_banco_dados AND sbd_fk_id_company = @idEmpresaLogada";
            Npgsql.NpgsqlCommand cmdString = new Npgsql.NpgsqlCommand(cmd, mConexion.getConexionPostgreSQL())
            {
                Parameters =
                {
                    new Npgsql.NpgsqlParameter("@id_setup_banco_dados", elementList.id_setup_banco_dados),
                }
            };
            cmdString.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);

            cmdString.Parameters.Add(new Npgsql.NpgsqlParameter("@sbd_nome_conexao", elementList.sbd_nome_conexao));
            cmdString.Parameters.Add(new Npgsql.NpgsqlParameter("@sbd_categoria_ambiente", elementList.sbd_categoria_ambiente));
            cmdString.Parameters.Add(new Npgsql.NpgsqlParameter("@sbd_host", elementList.sbd_host));
            // Goes through ConverterPortaParaInt, like agregar, so port text that cannot be read
            // is saved as 0.
            cmdString.Parameters.Add(new Npgsql.NpgsqlParameter("@sbd_porta", ConverterPortaParaInt(elementList.sbd_porta)));
            cmdString.Parameters.Add(new Npgsql.NpgsqlParameter("@sbd_nome_banco_dados", elementList.sbd_nome_banco_dados));
            cmdString.Parameters.Add(new Npgsql.NpgsqlParameter("@sbd_usuario", elementList.sbd_usuario));
            cmdString.Parameters.Add(new Npgsql.NpgsqlParameter("@sbd_senha", elementList.sbd_senha));
            cmdString.Parameters.Add(new Npgsql.NpgsqlParameter("@sbd_comentario", elementList.sbd_comentario));
            // The active state is taken from the numeric sbd_ativar_bd, not from the display text
            // in sbd_ativar that consulta fills.
            cmdString.Parameters.Add(new Npgsql.NpgsqlParameter("@sbd_ativar", Convert.ToInt32(elementList.sbd_ativar_bd)));

            try
            {
                if (cmdString.ExecuteNonQuery() > 0)
                {
                    bStatus = true;
                }
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return bStatus;
        }

        ///
        /// Excluir registro
        ///
        public bool excluir(LANLENOR.GetSetManagement.GetSetGlobal elementList)
        {
            bool bStatus = false;

            // Shows the localized text for this key in a modal message box before the update runs.
            // The box appears on every call, whether or not the update later succeeds, and the
            // update waits until the user closes it.
            string msgPadrao = Class.LanguageManager.T("mb_79194a921a");
            System.Windows.Forms.MessageBox.Show(msgPadrao);
            string cmd = "UPDATE setup_banco_dados SET sbd_excluir = @sbd_excluir WHERE id_setup_banco_dados = @id_setup_banco_dados AND sbd_fk_id_company = @sbd_fk_id_company";
            int excluir = 1;

            Npgsql.NpgsqlCommand cmdString = new Npgsql.NpgsqlCommand(cmd, mConexion.getConexionPostgreSQL())
            {
                Parameters =
                {
                    new Npgsql.NpgsqlParameter("@sbd_excluir", excluir),
                    new Npgsql.NpgsqlParameter("@id_setup_banco_dados", elementList.id_setup_banco_dados),
                    new Npgsql.NpgsqlParameter("@sbd_fk_id_company", gv.GlobalVariables.id_empresaUsuarioLogado),
                }
            };
            try
            {
                if (cmdString.ExecuteNonQuery() > 0)
                {
                    bStatus = true;
                }
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return bStatus;
        }

        ///
        /// Excluir permanentemente registro
        ///
        public bool excluirPermanente(LANLENOR.GetSetManagement.GetSetGlobal elementList)
        {
            bool bStatus = false;

            string cmd = "DELETE FROM setup_banco_dados WHERE id_setup_banco_dados = @id_setup_banco_dados AND sbd_fk_id_company = @sbd_fk_id_company";
            int excluir = 1;

            Npgsql.NpgsqlCommand cmdString = new Npgsql.NpgsqlCommand(cmd, mConexion.getConexionPostgreSQL())
            {
                Parameters =
                {
                    new Npgsql.NpgsqlParameter("@sbd_excluir", excluir),
                    new Npgsql.NpgsqlParameter("@id_setup_banco_dados", elementList.id_setup_banco_dados),
                    new Npgsql.NpgsqlParameter("@sbd_fk_id_company", gv.GlobalVariables.id_empresaUsuarioLogado),
                }
            };
            try
            {
                if (cmdString.ExecuteNonQuery() > 0)
                {
                    bStatus = true;
                }
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return bStatus;
        }

        /// <summary>
        /// Returns only the id, connection name, active flag and deleted flag of one row of the
        /// logged-in company. It returns null when no row matches or when Npgsql fails, so callers
        /// must check for null. A NULL connection name becomes an empty string. The row is returned
        /// whatever its sbd_excluir value, so callers can see whether it is flagged as deleted.
        /// </summary>
        public LANLENOR.GetSetManagement.GetSetGlobal consultarSetupBancoDadosPorId(int idSetupBancoDados)
        {
            LANLENOR.GetSetManagement.GetSetGlobal file = null;
            string cmd = "SELECT setup_banco_dados.id_setup_banco_dados, setup_banco_dados.sbd_nome_conexao, setup_banco_dados.sbd_ativar, setup_banco_dados.sbd_excluir FROM setup_banco_dados WHERE setup_banco_dados.id_setup_banco_dados = @id AND setup_banco_dados.sbd_fk_id_company = @idEmpresaLogada";
            Npgsql.NpgsqlDataReader registro = null;
            try
            {
                Npgsql.NpgsqlCommand consulta = new Npgsql.NpgsqlCommand(cmd)
                {
                    Connection = mConexion.getConexionPostgreSQL()
                };
                consulta.Parameters.AddWithValue("@id", idSetupBancoDados);
                consulta.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);

                registro = consulta.ExecuteReader();

                // The id is the primary-key match, so at most one row is expected, and only the
                // first row is read.
                if (registro.Read())
                {
                    file = new LANLENOR.GetSetManagement.GetSetGlobal();
                    file.id_setup_banco_dados = registro.GetInt32(registro.GetOrdinal("id_setup_banco_dados"));
                    file.sbd_nome_conexao = registro.IsDBNull(registro.GetOrdinal("sbd_nome_conexao")) ? "" : registro.GetString(registro.GetOrdinal("sbd_nome_conexao"));
                    // Convert.ToInt32 accepts whatever numeric type the column has. Unlike
                    // consulta, it does not set the display text in sbd_ativar.
                    file.sbd_ativar_bd = Convert.ToInt32(registro.GetValue(registro.GetOrdinal("sbd_ativar")));
                    file.sbd_excluir = Convert.ToInt32(registro.GetValue(registro.GetOrdinal("sbd_excluir")));
                }

                registro.Close();
            }
            catch (Npgsql.NpgsqlException ex)
            {
                Class.ErroHelper.Mostrar(ex, "Erro ao consultar conexao de banco de dados");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return file;
        }

        /// <summary>
        /// Returns true when another row of the company that is not flagged as deleted has a
        /// matching normalized connection name. Pass 0 (or a negative number) to check every row,
        /// or a row id to leave that row out. For example, idSetupBancoDadosIgnorar 7 lets row 7
        /// keep its own name without counting as its own duplicate.
        /// </summary>
        public bool fa_VerificaDuplicadoConexaoBancoDadosAtivo(int idSetupBancoDadosIgnorar, string nomeConexao)
        {
            bool bStatus = false;
            string cmd = "SELECT COUNT(*) FROM setup_banco_dados WHERE f_norm_texto(sbd_nome_conexao) = f_norm_texto(@nome) AND sbd_fk_id_company = @idEmpresa AND sbd_excluir = 0";
            // The clause and its parameter are added under the same condition, so the SQL never
            // refers to @idIgnorar without the parameter being bound.
            if (idSetupBancoDadosIgnorar > 0)
            {
                cmd += " AND id_setup_banco_dados != @idIgnorar";
            }

            try
            {
                Npgsql.NpgsqlCommand cmdString = new Npgsql.NpgsqlCommand(cmd);
                cmdString.Connection = mConexion.getConexionPostgreSQL();
                cmdString.Parameters.AddWithValue("@nome", nomeConexao);
                cmdString.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                if (idSetupBancoDadosIgnorar > 0)
                {
                    cmdString.Parameters.AddWithValue("@idIgnorar", idSetupBancoDadosIgnorar);
                }

                int count = Convert.ToInt32(cmdString.ExecuteScalar());
                bStatus = count > 0;
            }
            catch (Npgsql.NpgsqlException ex)
            {
                Class.ErroHelper.Mostrar(ex, "Erro ao verificar duplicidade de la conexión");
                // On a database error, the result is a duplicate, so a caller that blocks on true
                // will not go ahead after a failed check.
                bStatus = true;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return bStatus;
        }

        /// <summary>
        /// Sets sbd_excluir back to 0 for the given id in the logged-in company, so the row shows
        /// up again in consulta. It returns true if a row changed, and false if no row matched or
        /// Npgsql failed.
        /// </summary>
        public bool recuperarExcluidoSetupBancoDados(int idSetupBancoDados)
        {
            bool bStatus = false;
            string cmd = "UPDATE setup_banco_dados SET sbd_excluir = 0 WHERE id_setup_banco_dados = @id_setup_banco_dados AND sbd_fk_id_company = @sbd_fk_id_company";

            try
            {
                Npgsql.NpgsqlCommand cmdString = new Npgsql.NpgsqlCommand(cmd, mConexion.getConexionPostgreSQL())
                {
                    Parameters =
                    {
                        new Npgsql.NpgsqlParameter("@id_setup_banco_dados", idSetupBancoDados),
                        new Npgsql.NpgsqlParameter("@sbd_fk_id_company", gv.GlobalVariables.id_empresaUsuarioLogado),
                    }
                };
                if (cmdString.ExecuteNonQuery() > 0)
                {
                    bStatus = true;
                }
            }
            catch (Npgsql.NpgsqlException ex)
            {
                Class.ErroHelper.Mostrar(ex, "Erro ao recuperar conexao de banco de dados excluida");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return bStatus;
        }

        /// <summary>
        /// Restores a flagged-deleted row the same way as recuperarExcluidoSetupBancoDados, but
        /// also replaces its connection name with novoNome in the same UPDATE. Both changes are
        /// applied together or not at all. It returns false when no row of the logged-in company
        /// has that id or when Npgsql fails.
        /// </summary>
        public bool recuperarExcluidoComNovoNomeSetupBancoDados(int idSetupBancoDados, string novoNome)
        {
            bool bStatus = false;
            string cmd = "UPDATE setup_banco_dados SET sbd_excluir = 0, sbd_nome_conexao = @novoNome WHERE id_setup_banco_dados = @id_setup_banco_dados AND sbd_fk_id_company = @sbd_fk_id_company";

            try
            {
                Npgsql.NpgsqlCommand cmdString = new Npgsql.NpgsqlCommand(cmd, mConexion.getConexionPostgreSQL())
                {
                    Parameters =
                    {
                        new Npgsql.NpgsqlParameter("@novoNome", novoNome),
                        new Npgsql.NpgsqlParameter("@id_setup_banco_dados", idSetupBancoDados),
                        new Npgsql.NpgsqlParameter("@sbd_fk_id_company", gv.GlobalVariables.id_empresaUsuarioLogado),
                    }
                };
                if (cmdString.ExecuteNonQuery() > 0)
                {
                    bStatus = true;
                }
            }
            catch (Npgsql.NpgsqlException ex)
            {
                Class.ErroHelper.Mostrar(ex, "Erro ao recuperar conexao con nuevo nombre");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return bStatus;
        }

        ///
        /// Consultar registros
        ///
        public List<LANLENOR.GetSetManagement.GetSetGlobal> consulta(string filtro)
        {
            int excluir = 0;
            int Ativar = 1;

            string cmd = "SELECT setup_banco_dados.id_setup_banco_dados, setup_banco_dados.sbd_nome_conexao, setup_banco_dados.sbd_categoria_ambiente, setup_banco_dados.sbd_host, setup_banco_dados.sbd_porta, setup_banco_dados.sbd_nome_banco_dados, setup_banco_dados.sbd_usuario, setup_banco_dados.sbd_senha, setup_banco_dados.sbd_comentario, setup_banco_dados.sbd_timestamp, setup_banco_dados.sbd_ativar, setup_banco_dados.sbd_excluir, setup_banco_dados.sbd_fk_id_company, area_acesso.id_area_acesso, grupo_acesso.id_grupo_acesso, posto_acesso.id_posto_acesso FROM setup_banco_dados INNER JOIN login_password ON setup_banco_dados.sbd_fk_id_login_password = login_password.id_login_password INNER JOIN area_acesso ON login_password.lp_fk_id_area_acesso = area_acesso.id_area_acesso INNER JOIN grupo_acesso ON login_password.lp_fk_id_grupo_acesso = grupo_acesso.id_grupo_acesso INNER JOIN posto_acesso ON login_password.lp_fk_id_posto_acesso = posto_acesso.id_posto_acesso ";

            Npgsql.NpgsqlDataReader registro = null;

            try
            {
                // MontarWhereConsultaSetupBancoDados always returns a WHERE clause, so appending "
                // AND ..." always gives valid SQL.
                cmd = cmd + MontarWhereConsultaSetupBancoDados(filtro) + " AND setup_banco_dados.sbd_excluir = @excluir ";

                cmd = cmd + " ORDER BY setup_banco_dados.id_setup_banco_dados DESC ";

                vGetSetG = new List<LANLENOR.GetSetManagement.GetSetGlobal>();

                Npgsql.NpgsqlCommand consulta = new Npgsql.NpgsqlCommand(cmd)
                {
                    Connection = mConexion.getConexionPostgreSQL()
                };

                // The filter is wrapped in % signs, so LIKE matches it anywhere in the text. For
                // example, filtro "543" gives "%543%", which matches port 5432 through the CAST in
                // the WHERE clause. PostgreSQL LIKE is case-sensitive.
                consulta.Parameters.AddWithValue("@filtro", "%" + filtro + "%");
                consulta.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                consulta.Parameters.AddWithValue("@excluir", excluir);
                consulta.Parameters.AddWithValue("@ativar", Ativar);

                registro = consulta.ExecuteReader();

                // The ordinals are looked up once before the loop instead of by name on every row.
                int iid_setup_banco_dados = registro.GetOrdinal("id_setup_banco_dados");
                int isbd_nome_conexao = registro.GetOrdinal("sbd_nome_conexao");
                int isbd_categoria_ambiente = registro.GetOrdinal("sbd_categoria_ambiente");
                int isbd_host = registro.GetOrdinal("sbd_host");
                int isbd_porta = registro.GetOrdinal("sbd_porta");
                int isbd_nome_banco_dados = registro.GetOrdinal("sbd_nome_banco_dados");
                int isbd_usuario = registro.GetOrdinal("sbd_usuario");
                int isbd_senha = registro.GetOrdinal("sbd_senha");
                int isbd_comentario = registro.GetOrdinal("sbd_comentario");
                int isbd_timestamp = registro.GetOrdinal("sbd_timestamp");
                int isbd_ativar = registro.GetOrdinal("sbd_ativar");
                int iid_area_acesso = registro.GetOrdinal("id_area_acesso");
                int iid_grupo_acesso = registro.GetOrdinal("id_grupo_acesso");
                int iid_posto_acesso = registro.GetOrdinal("id_posto_acesso");
                while (registro.Read())
                {
                    LANLENOR.GetSetManagement.GetSetGlobal file = new LANLENOR.GetSetManagement.GetSetGlobal();
                    file.id_setup_banco_dados = registro.GetInt32(iid_setup_banco_dados);
                    // GetString throws on a NULL column, and only NpgsqlException is caught, so a
                    // row with NULL in any of these text columns makes the whole call throw.
                    file.sbd_nome_conexao = registro.GetString(isbd_nome_conexao);
                    file.sbd_categoria_ambiente = registro.GetString(isbd_categoria_ambiente);
                    file.sbd_host = registro.GetString(isbd_host);
                    // The port and timestamp are read with GetValue and converted to text, so any
                    // column type works, and a NULL becomes an empty string.
                    file.sbd_porta = Convert.ToString(registro.GetValue(isbd_porta));
                    file.sbd_nome_banco_dados = registro.GetString(isbd_nome_banco_dados);
                    file.sbd_usuario = registro.GetString(isbd_usuario);
                    file.sbd_senha = registro.GetString(isbd_senha);
                    file.sbd_comentario = registro.GetString(isbd_comentario);
                    file.sbd_timestamp = Convert.ToString(registro.GetValue(isbd_timestamp));
                    int sbd_ativar_int = Convert.ToInt32(registro.GetValue(isbd_ativar));
                    // Turns the numeric flag into display text: 1 gives "Activo" and 0 gives "No
                    // Activo". Any other value leaves sbd_ativar as the object's default, while
                    // sbd_ativar_bd below always keeps the raw number.
                    if (sbd_ativar_int == 1)
                    {
                        file.sbd_ativar = "Activo";
                    }
                    else if (sbd_ativar_int == 0)
                    {
                        file.sbd_ativar = "No Activo";
                    }
                    file.sbd_ativar_bd = sbd_ativar_int;
                    file.id_area_acesso = registro.GetInt32(iid_area_acesso);
                    file.id_grupo_acesso = registro.GetInt32(iid_grupo_acesso);
                    file.id_posto_acesso = registro.GetInt32(iid_posto_acesso);
                    vGetSetG.Add(file);
                }

                registro.Close();
            }
            catch (Npgsql.NpgsqlException ex)
            {
                Class.ErroHelper.Mostrar(ex);
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return vGetSetG;
        }

        private string MontarWhereConsultaSetupBancoDados(string filtro)
        {
            if (filtro != "")
            {
                return " WHERE (setup_banco_dados.sbd_nome_conexao LIKE @filtro OR setup_banco_dados.sbd_categoria_ambiente LIKE @filtro OR setup_banco_dados.sbd_host LIKE @filtro OR CAST(setup_banco_dados.sbd_porta AS TEXT) LIKE @filtro OR setup_banco_dados.sbd_nome_banco_dados LIKE @filtro OR setup_banco_dados.sbd_usuario LIKE @filtro) AND setup_banco_dados.sbd_fk_id_company = @idEmpresa ";
            }
            return " WHERE setup_banco_dados.sbd_fk_id_company = @idEmpresa ";
        }

        /// <summary>
        /// Counts the joined rows that the company condition and filtro select, using the same
        /// joins and WHERE clause as the listing queries. Rows are counted whatever their
        /// sbd_excluir value. It returns 0 on a NULL scalar or an Npgsql error.
        /// </summary>
        public int consultaSetupBancoDadosCount(string filtro)
        {
            int excluir = 0;
            int Ativar = 1;
            int total = 0;
            string cmd = "SELECT COUNT(*) FROM setup_banco_dados INNER JOIN login_password ON setup_banco_dados.sbd_fk_id_login_password = login_password.id_login_password INNER JOIN area_acesso ON login_password.lp_fk_id_area_acesso = area_acesso.id_area_acesso INNER JOIN grupo_acesso ON login_password.lp_fk_id_grupo_acesso = grupo_acesso.id_grupo_acesso INNER JOIN posto_acesso ON login_password.lp_fk_id_posto_acesso = posto_acesso.id_posto_acesso ";
            cmd = cmd + MontarWhereConsultaSetupBancoDados(filtro);

            try
            {
                Npgsql.NpgsqlCommand consulta = new Npgsql.NpgsqlCommand(cmd)
                {
                    Connection = mConexion.getConexionPostgreSQL()
                };
                consulta.Parameters.AddWithValue("@filtro", "%" + filtro + "%");
                consulta.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                consulta.Parameters.AddWithValue("@excluir", excluir);
                consulta.Parameters.AddWithValue("@ativar", Ativar);

                object result = consulta.ExecuteScalar();
                // The check against null and DBNull keeps total at 0 instead of letting Convert
                // fail when no scalar comes back.
                if (result != null && result != DBNull.Value)
                {
                    total = Convert.ToInt32(result);
                }
            }
            catch (Npgsql.NpgsqlException ex)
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
        /// Returns one page of the same joined rows, newest id first: it skips offset rows and then
        /// takes at most limit rows. For example, offset 20 and limit 10 return rows 21 to 30 of
        /// that order. This query does not filter on sbd_excluir, and it copies that flag into each
        /// item so callers can tell deleted rows apart. It returns an empty or partial list on an
        /// Npgsql error.
        /// </summary>
        public List<LANLENOR.GetSetManagement.GetSetGlobal> consultaSetupBancoDadosPaginadoStr(int offset, int limit, string filtro)
        {
            int excluir = 0;
            int Ativar = 1;
            List<LANLENOR.GetSetManagement.GetSetGlobal> lista = new List<LANLENOR.GetSetManagement.GetSetGlobal>();
            string cmd = "SELECT setup_banco_dados.id_setup_banco_dados, setup_banco_dados.sbd_nome_conexao, setup_banco_dados.sbd_categoria_ambiente, setup_banco_dados.sbd_host, setup_banco_dados.sbd_porta, setup_banco_dados.sbd_nome_banco_dados, setup_banco_dados.sbd_usuario, setup_banco_dados.sbd_senha, setup_banco_dados.sbd_comentario, setup_banco_dados.sbd_timestamp, setup_banco_dados.sbd_ativar, setup_banco_dados.sbd_excluir, setup_banco_dados.sbd_fk_id_company, area_acesso.id_area_acesso, grupo_acesso.id_grupo_acesso, posto_acesso.id_posto_acesso FROM setup_banco_dados INNER JOIN login_password ON setup_banco_dados.sbd_fk_id_login_password = login_password.id_login_password INNER JOIN area_acesso ON login_password.lp_fk_id_area_acesso = area_acesso.id_area_acesso INNER JOIN grupo_acesso ON login_password.lp_fk_id_grupo_acesso = grupo_acesso.id_grupo_acesso INNER JOIN posto_acesso ON login_password.lp_fk_id_posto_acesso = posto_acesso.id_posto_acesso ";
            cmd = cmd + MontarWhereConsultaSetupBancoDados(filtro);
            // LIMIT and OFFSET are bound as parameters. They come after ORDER BY, so the pages
            // follow the same stable id order across calls.
            cmd = cmd + " ORDER BY setup_banco_dados.id_setup_banco_dados DESC LIMIT @limit OFFSET @offset ";

            Npgsql.NpgsqlDataReader registro = null;
            try
            {
                Npgsql.NpgsqlCommand consulta = new Npgsql.NpgsqlCommand(cmd)
                {
                    Connection = mConexion.getConexionPostgreSQL()
                };
                consulta.Parameters.AddWithValue("@filtro", "%" + filtro + "%");
                consulta.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                consulta.Parameters.AddWithValue("@excluir", excluir);
                consulta.Parameters.AddWithValue("@ativar", Ativar);
                consulta.Parameters.AddWithValue("@limit", limit);
                consulta.Parameters.AddWithValue("@offset", offset);

                registro = consulta.ExecuteReader();

                int iid_setup_banco_dados = registro.GetOrdinal("id_setup_banco_dados");
                int isbd_nome_conexao = registro.GetOrdinal("sbd_nome_conexao");
                int isbd_categoria_ambiente = registro.GetOrdinal("sbd_categoria_ambiente");
                int isbd_host = registro.GetOrdinal("sbd_host");
                int isbd_porta = registro.GetOrdinal("sbd_porta");
                int isbd_nome_banco_dados = registro.GetOrdinal("sbd_nome_banco_dados");
                int isbd_usuario = registro.GetOrdinal("sbd_usuario");
                int isbd_senha = registro.GetOrdinal("sbd_senha");
                int isbd_comentario = registro.GetOrdinal("sbd_comentario");
                int isbd_timestamp = registro.GetOrdinal("sbd_timestamp");
                int isbd_ativar = registro.GetOrdinal("sbd_ativar");
                int isbd_excluir = registro.GetOrdinal("sbd_excluir");
                int iid_area_acesso = registro.GetOrdinal("id_area_acesso");
                int iid_grupo_acesso = registro.GetOrdinal("id_grupo_acesso");
                int iid_posto_acesso = registro.GetOrdinal("id_posto_acesso");
                while (registro.Read())
                {
                    LANLENOR.GetSetManagement.GetSetGlobal file = new LANLENOR.GetSetManagement.GetSetGlobal();
                    file.id_setup_banco_dados = registro.GetInt32(iid_setup_banco_dados);
                    file.sbd_nome_conexao = registro.GetString(isbd_nome_conexao);
                    file.sbd_categoria_ambiente = registro.GetString(isbd_categoria_ambiente);
                    file.sbd_host = registro.GetString(isbd_host);
                    file.sbd_porta = Convert.ToString(registro.GetValue(isbd_porta));
                    file.sbd_nome_banco_dados = registro.GetString(isbd_nome_banco_dados);
                    file.sbd_usuario = registro.GetString(isbd_usuario);
                    file.sbd_senha = registro.GetString(isbd_senha);
                    file.sbd_comentario = registro.GetString(isbd_comentario);
                    file.sbd_timestamp = Convert.ToString(registro.GetValue(isbd_timestamp));
                    int sbd_ativar_int = Convert.ToInt32(registro.GetValue(isbd_ativar));
                    if (sbd_ativar_int == 1)
                    {
                        file.sbd_ativar = "Activo";
                    }
                    else if (sbd_ativar_int == 0)
                    {
                        file.sbd_ativar = "No Activo";
                    }
                    file.sbd_ativar_bd = sbd_ativar_int;
                    // Unlike consulta, this also fills sbd_excluir, because deleted rows can
                    // appear in this page.
                    file.sbd_excluir = Convert.ToInt32(registro.GetValue(isbd_excluir));
                    file.id_area_acesso = registro.GetInt32(iid_area_acesso);
                    file.id_grupo_acesso = registro.GetInt32(iid_grupo_acesso);
                    file.id_posto_acesso = registro.GetInt32(iid_posto_acesso);
                    lista.Add(file);
                }

                registro.Close();
            }
            catch (Npgsql.NpgsqlException ex)
            {
                Class.ErroHelper.Mostrar(ex);
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return lista;
        }

        ///
        /// Recupera a quantidade de bancos de dados permitida para a empresa
        ///
        public int consultaQuantidadeBancoDados(int idEmpresa)
        {
            int excluir = 0;
            int Ativar = 1;
            int quantidade = 0;
            string cmd = "SELECT sia_controle_acesso.sca_quantidade_banco_dados FROM sia_controle_acesso WHERE  sia_controle_acesso.sca_id_empresa = @idEmpresa " +
                " AND sia_controle_acesso.sca_ativa = @ativar " +
                " AND sia_controle_acesso.sca_excluir = @excluir ";

            Npgsql.NpgsqlDataReader registro = null;
            try
            {
                Npgsql.NpgsqlCommand consulta = new Npgsql.NpgsqlCommand
                {
                    CommandText = cmd,
                    Connection = mConexionSIAControle.getConexionPostgreControle(),
                    Parameters =
                    {
                        new Npgsql.NpgsqlParameter("@excluir", excluir),
                        new Npgsql.NpgsqlParameter("@ativar", Ativar),
                        new Npgsql.NpgsqlParameter("@idEmpresa", idEmpresa)
                    }
                };
                registro = consulta.ExecuteReader();
                int isca_quantidade_banco_dados = registro.GetOrdinal("sca_quantidade_banco_dados");
                // GetInt32 throws on a NULL quantity, and that exception is not caught here.
                while (registro.Read())
                {
                    quantidade = registro.GetInt32(isca_quantidade_banco_dados);
                }
                registro.Close();
            }
            catch (Npgsql.NpgsqlException ex)
            {
                Class.ErroHelper.Mostrar(ex);
            }
            finally
            {
                mConexionSIAControle.closeConexionPostgreControle();
            }

            return quantidade;
        }

        ///
        /// Consultar quantidade do registro
        ///
        public int consultaQuantidadeLoginLogado(int idEmpresa)
        {
            int quantidade = 0;
            string cmd = "SELECT COUNT(id_setup_banco_dados) FROM setup_banco_dados WHERE sbd_fk_id_company = @idEmpresa";
            try
            {
                Npgsql.NpgsqlCommand cmdCount = new Npgsql.NpgsqlCommand(cmd, mConexion.getConexionPostgreSQL());
                cmdCount.Parameters.AddWithValue("@idEmpresa", idEmpresa);
                // COUNT always returns one row, so the scalar is never null on success and
                // converts directly.
                quantidade = Convert.ToInt32(cmdCount.ExecuteScalar());
            }
            catch (Npgsql.NpgsqlException ex)
            {
                Class.ErroHelper.Mostrar(ex, "Erro ao contar registros");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return quantidade;
        }
    }
}
