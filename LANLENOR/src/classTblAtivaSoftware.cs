/*
 * Reads and writes user logins, people, company links and software activations in PostgreSQL
 * through two connections: the main one in mConexion and the access-control one in
 * mConexionLANLENORControle. Each method builds a parameterized NpgsqlCommand, runs it, and in
 * most cases closes the connection it used before returning. The activation listing, count, paging
 * and latest-activation lookup all filter by f_IdScaEmpresaLogada, which queries the control
 * database once and caches the id in _idScaEmpresaLogada. ExecutarAtivacaoAutomatica chains the
 * other methods in a fixed order: it reads the key, stores the activation, then creates, links and
 * grants permissions to the ADMINISTRADOR group, area and post.
 */
using Npgsql;
using LANLENOR.BD;
using LANLENOR.Class;
using LANLENOR.GetSetManagement;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace LANLENOR
{
    class classTblAtivaSoftware
    {
        //Variavel de Conexao Global

        ConexionNpgsqlPostgreSQL mConexion;
        /// <summary>
        /// Result list reused by consulta. It is cleared and refilled on each call and returned
        /// itself, so a list a caller received earlier changes on the next consulta call.
        /// </summary>
        List<GetSetGlobal> vGetSetG;
        /// <summary>
        /// Second connection, used for lanlenor_controle_acesso and lanlenor_parte_sistema. Methods
        /// that touch those tables close this one in their finally instead of mConexion.
        /// </summary>
        ConexionNpgsqlPostgreControle mConexionLANLENORControle;
        // ID da empresa logada (lanlenor_controle_acesso.id_lanlenor_controle_acesso).
        // -1 indica que ainda nao foi consultado.
        long _idScaEmpresaLogada = -1;

        //inicializa conexao
        public classTblAtivaSoftware()
        {
            // Both connection objects and the list are created once per instance, and every method
            // below reuses them rather than building its own.
            mConexion = new ConexionNpgsqlPostgreSQL();
            vGetSetG = new List<GetSetGlobal>();
            mConexionLANLENORControle = new ConexionNpgsqlPostgreControle();
        }
        /// <summary>
        /// Creates a login in login_password, then fills in its pessoa row and links it to the
        /// logged-in company. That order is needed because both later steps use the id returned by
        /// the insert. The new login is stored with lp_ativar 1, lp_excluir 0, lp_tipo_usuario 2
        /// and the logged-in user's company. The method returns true when the returned id is
        /// positive; the outcome of the two follow-up calls does not change the result.
        /// </summary>
        public bool agregar(GetSetGlobal elementList)
        {
            int int0 = 0;
            int int1 = 1;
            int int2 = 2;
            int idLastLPa = 0;

            // RETURNING makes ExecuteScalar yield the generated id_login_password, for example 57,
            // instead of a row count.
            var sql1 = "INSERT INTO " +
                        " login_password ( lp_login, lp_password, lp_ativar, lp_excluir, lp_tipo_usuario, lp_fk_id_grupo_acesso, lp_fk_id_area_acesso, lp_fk_id_company ) " +
                        " values ( @lp_login, @lp_password, @lp_ativar, @lp_excluir, @lp_tipo_usuario, @lp_fk_id_grupo_acesso, @lp_fk_id_area_acesso, @lp_fk_id_company) " +
                        "RETURNING id_login_password; ";

            NpgsqlCommand cmd1 = new NpgsqlCommand(sql1, mConexion.getConexionPostgreSQL());

            cmd1.Parameters.Add(new NpgsqlParameter("@lp_login", elementList.lp_login));
            cmd1.Parameters.Add(new NpgsqlParameter("@lp_password", elementList.lp_password));
            cmd1.Parameters.Add(new NpgsqlParameter("@lp_ativar", int1));
            cmd1.Parameters.Add(new NpgsqlParameter("@lp_excluir", int0));
            cmd1.Parameters.Add(new NpgsqlParameter("@lp_tipo_usuario", int2));
            cmd1.Parameters.Add(new NpgsqlParameter("@lp_fk_id_grupo_acesso", elementList.lp_fk_id_grupo_acesso));
            cmd1.Parameters.Add(new NpgsqlParameter("@lp_fk_id_area_acesso", elementList.lp_fk_id_area_acesso));
            cmd1.Parameters.Add(new NpgsqlParameter("@lp_fk_id_company", gv.GlobalVariables.id_empresaUsuarioLogado));

            idLastLPa = Convert.ToInt32(cmd1.ExecuteScalar());
            // Stored on the element because alterarCadastroInicialPessoa finds the pessoa row by
            // elementList.fk_pessoa_id_login_password. Without this assignment it would search
            // with whatever value the caller had left there.
            elementList.fk_pessoa_id_login_password = idLastLPa;


            // Only a pessoa row that already carries the new id is updated. If none exists, the
            // UPDATE changes nothing and agregar carries on with the company link.
            alterarCadastroInicialPessoa(elementList);
            // The id is also passed explicitly here and becomes logemp_fk_id_login_password of the
            // new login_empresa row.
            agregarLoginEmpresa(elementList, idLastLPa);

            mConexion.closeConexionPostgreSQL();

            return idLastLPa > 0;
        }
        /// <summary>
        /// Updates the name, surname and e-mail of the pessoa row linked to
        /// elementList.id_login_password. result[0] is 1 when at least one row changed and 0
        /// otherwise. result[1] is never assigned in this method and stays 0, and the outcome is
        /// also shown in a message box before returning.
        /// </summary>
        public int[] alterarPessoa(GetSetGlobal elementList)
        {
            int ret = 0;
            int[] result = new int[2] { 0, ret };

            MessageBox.Show(LanguageManager.T(""));


            // Matches on fk_pessoa_id_login_password, so the caller passes the login id, not a
            // pessoa id. Every pessoa row carrying that link is updated.
            var sql1 = " UPDATE pessoa SET pessoa_nome = @pessoa_nome, pessoa_sobrenome = @pessoa_sobrenome, pessoa_email = @pessoa_email WHERE fk_pessoa_id_login_password = @fk_pessoa_id_login_password; ";

            NpgsqlCommand cmd1 = new NpgsqlCommand(sql1, mConexion.getConexionPostgreSQL());

            cmd1.Parameters.Add(new NpgsqlParameter("@fk_pessoa_id_login_password", elementList.id_login_password));
            cmd1.Parameters.Add(new NpgsqlParameter("@pessoa_nome", elementList.pessoa_nome));
            cmd1.Parameters.Add(new NpgsqlParameter("@pessoa_sobrenome", elementList.pessoa_sobrenome));
            cmd1.Parameters.Add(new NpgsqlParameter("@pessoa_email", elementList.pessoa_email));

            ret = cmd1.ExecuteNonQuery();
            result[0] = ret > 0 ? 1 : 0;
            MessageBox.Show("alterarPessoa = " + result[0].ToString());
            mConexion.closeConexionPostgreSQL();

            return result;
        }
        /// <summary>
        /// Rewrites the login, password, group and area of the one login_password row chosen by
        /// id_login_password; the active, deleted and company columns keep their values. It returns
        /// the same two-slot array as alterarPessoa, with only result[0] set to 1 or 0.
        /// </summary>
        public int[] alterarLoginPassword(GetSetGlobal elementList)
        {
            int ret = 0;
            int[] result = new int[2] { 0, ret };

            MessageBox.Show(LanguageManager.T(""));


            var sql1 = " UPDATE login_password SET lp_login = @lp_login, lp_password = @lp_password, lp_fk_id_grupo_acesso = @lp_fk_id_grupo_acesso, lp_fk_id_area_acesso = @lp_fk_id_area_acesso WHERE id_login_password = @id_login_password; ";

            NpgsqlCommand cmd1 = new NpgsqlCommand(sql1, mConexion.getConexionPostgreSQL());

            cmd1.Parameters.Add(new NpgsqlParameter("@lp_login", elementList.lp_login));
            cmd1.Parameters.Add(new NpgsqlParameter("@lp_password", elementList.lp_password));
            cmd1.Parameters.Add(new NpgsqlParameter("@lp_fk_id_grupo_acesso", elementList.lp_fk_id_grupo_acesso));
            cmd1.Parameters.Add(new NpgsqlParameter("@lp_fk_id_area_acesso", elementList.lp_fk_id_area_acesso));
            cmd1.Parameters.Add(new NpgsqlParameter("@id_login_password", elementList.id_login_password));

            ret = cmd1.ExecuteNonQuery();
            result[0] = ret > 0 ? 1 : 0;
            MessageBox.Show("alterarLoginPassword = " + result[0].ToString());
            mConexion.closeConexionPostgreSQL();

            return result;
        }
        /// <summary>
        /// Completes a pessoa row right after its login is created. It sets name, surname and
        /// e-mail from the element, stamps date and hour from getServerTime, records the logged-in
        /// user and company, and marks the row active and not deleted. result[0] is 1 when a row
        /// changed, and result[1] echoes the fk_pessoa_id_login_password used to find it, for
        /// example {1, 57} after agregar created login 57.
        /// </summary>
        public int[] alterarCadastroInicialPessoa(GetSetGlobal elementList)
        {
            int int0 = 0;
            int int1 = 1;
            int ret = 0;
            int[] result = new int[2] { 0, ret };
            int fk_pessoa_id_login_password = 0;

            MessageBox.Show(LanguageManager.T(""));
            var sql1 = " UPDATE pessoa SET pessoa_nome = @pessoa_nome, pessoa_sobrenome = @pessoa_sobrenome, pessoa_email = @pessoa_email, pessoa_data = @pessoa_data, pessoa_hora = @pessoa_hora, pessoa_id_login_senha = @pessoa_id_login_senha, pessoa_id_empresa = @pessoa_id_empresa, pessoa_ativar = @pessoa_ativar, pessoa_excluir = @pessoa_excluir WHERE fk_pessoa_id_login_password = @fk_pessoa_id_login_password; ";

            NpgsqlCommand cmd1 = new NpgsqlCommand(sql1, mConexion.getConexionPostgreSQL());

            cmd1.Parameters.Add(new NpgsqlParameter("@fk_pessoa_id_login_password", elementList.fk_pessoa_id_login_password));
            cmd1.Parameters.Add(new NpgsqlParameter("@pessoa_nome", elementList.pessoa_nome));
            cmd1.Parameters.Add(new NpgsqlParameter("@pessoa_sobrenome", elementList.pessoa_sobrenome));
            cmd1.Parameters.Add(new NpgsqlParameter("@pessoa_email", elementList.pessoa_email));

            // Date and hour go into two separate columns, each filled by its own getServerTime
            // call.
            cmd1.Parameters.Add(new NpgsqlParameter("@pessoa_data", getServerTime.GetLocalData()));
            cmd1.Parameters.Add(new NpgsqlParameter("@pessoa_hora", getServerTime.GetLocalHora()));
            // pessoa_id_login_senha receives the id of the user who is logged in. The login being
            // registered appears only as the match key in the WHERE.
            cmd1.Parameters.Add(new NpgsqlParameter("@pessoa_id_login_senha", gv.GlobalVariables.idUsuarioLogado));
            cmd1.Parameters.Add(new NpgsqlParameter("@pessoa_id_empresa", gv.GlobalVariables.id_empresaUsuarioLogado));

            cmd1.Parameters.Add(new NpgsqlParameter("@pessoa_ativar", int1));
            cmd1.Parameters.Add(new NpgsqlParameter("@pessoa_excluir", int0));

            ret = cmd1.ExecuteNonQuery();
            fk_pessoa_id_login_password = elementList.fk_pessoa_id_login_password;

            result[0] = ret > 0 ? 1 : 0;
            result[1] = fk_pessoa_id_login_password;

            return result;
        }

        /// <summary>
        /// Inserts one login_empresa row that ties login idLastLPa to the logged-in company,
        /// stamped with local date and hour, active and not deleted. The primary key sent is
        /// whatever the caller left in elementList.id_login_empresa rather than a
        /// database-generated value. It returns true when the insert affected a row, after showing
        /// the row count in a message box.
        /// </summary>
        public bool agregarLoginEmpresa(GetSetGlobal elementList, int idLastLPa)
        {
            int RET = 0;
            int fk_id_login_password = idLastLPa;
            int int0 = 0;
            int int1 = 1;

            var sql1 = "INSERT INTO " +
                " login_empresa ( id_login_empresa, logemp_data, logemp_hora, logemp_ativar, logemp_excluir, logemp_fk_id_login_password, logemp_fk_id_empresa ) " +
                "values (@id_login_empresa, @logemp_data, @logemp_hora, @logemp_ativar, @logemp_excluir, @logemp_fk_id_login_password, @logemp_fk_id_empresa)";

            NpgsqlCommand cmd1 = new NpgsqlCommand(sql1, mConexion.getConexionPostgreSQL());
            cmd1.Parameters.Add(new NpgsqlParameter("@id_login_empresa", elementList.id_login_empresa));
            cmd1.Parameters.Add(new NpgsqlParameter("@logemp_data", getServerTime.GetLocalData()));
            cmd1.Parameters.Add(new NpgsqlParameter("@logemp_hora", getServerTime.GetLocalHora()));
            cmd1.Parameters.Add(new NpgsqlParameter("@logemp_ativar", int1));
            cmd1.Parameters.Add(new NpgsqlParameter("@logemp_excluir", int0));
            cmd1.Parameters.Add(new NpgsqlParameter("@logemp_fk_id_login_password", fk_id_login_password));
            cmd1.Parameters.Add(new NpgsqlParameter("@logemp_fk_id_empresa", gv.GlobalVariables.id_empresaUsuarioLogado));

            // ExecuteNonQuery already returns an int; RET is 1 for a successful single-row insert.
            RET = Convert.ToInt32(cmd1.ExecuteNonQuery());
            System.Windows.Forms.MessageBox.Show("resultAgregarLoginEmpresa = " + RET.ToString());
            mConexion.closeConexionPostgreSQL();

            return RET > 0;

        }
        //verifica se o login recebido ja foi cadastrado com outro id
        //serve pra evitar duplicidade no cadastro
        public bool fa_verificaDuplicadoLogin(int id, string valor)
        {
            // Returns true when another login_password row has the same login after both sides
            // pass through the database function f_norm_texto. The row whose id equals id is
            // excluded, so re-saving an existing login does not flag itself. On an NpgsqlException
            // the error is shown and false is returned, so a failed check reads the same as
            // finding no duplicate.
            bool ret = false;

            // Query para verificar duplicidade
            var sql = "SELECT COUNT(*) FROM login_password WHERE f_norm_texto(lp_login) = f_norm_texto(@valor) and id_login_password != @id";
            NpgsqlCommand cmd = new NpgsqlCommand(sql, mConexion.getConexionPostgreSQL());
            cmd.Parameters.Add(new NpgsqlParameter("@id", id));
            cmd.Parameters.Add(new NpgsqlParameter("@valor", valor));

            try
            {
                // Executa a consulta
                int count = Convert.ToInt32(cmd.ExecuteScalar());

                // Se a quantidade for maior que 0, já existe um registro com esse valor
                if (count > 0)
                {
                    ret = true;
                }
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar((Exception)ex, "Erro ao verificar valor no banco de dados");
            }
            finally
            {
                // Closing in finally releases the connection whether the count succeeded or threw.
                mConexion.closeConexionPostgreSQL();
            }

            return ret;
        }
        public bool fa_verificaDuplicadoEmail(int id, string valor)
        {
            // Same check as fa_verificaDuplicadoLogin, applied to pessoa_email. Here id is
            // compared with fk_pessoa_id_login_password, so the caller passes the id of the login
            // that owns the pessoa row.
            bool ret = false;

            // Query para verificar duplicidade
            var sql = "SELECT COUNT(*) FROM pessoa WHERE f_norm_texto(pessoa_email) = f_norm_texto(@valor) and fk_pessoa_id_login_password != @id";
            NpgsqlCommand cmd = new NpgsqlCommand(sql, mConexion.getConexionPostgreSQL());
            cmd.Parameters.Add(new NpgsqlParameter("@id", id));
            cmd.Parameters.Add(new NpgsqlParameter("@valor", valor));

            try
            {
                // Executa a consulta
                int count = Convert.ToInt32(cmd.ExecuteScalar());

                // Se a quantidade for maior que 0, já existe um registro com esse valor
                if (count > 0)
                {
                    ret = true;
                }
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar((Exception)ex, "Erro ao verificar valor no banco de dados");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return ret;
        }
        /// <summary>
        /// Logical deletion: sets lp_excluir to 1 on the chosen login instead of removing the row,
        /// after showing a translated message. It returns true when a row matched the id.
        /// </summary>
        public bool excluir(int id_login_password)
        {
            int ATIVO = 1;

            var sql1 = " UPDATE login_password SET lp_excluir = @excluir WHERE id_login_password = @id_login_password";

            MessageBox.Show(LanguageManager.T("mb_79194a921a"));

            NpgsqlCommand cmd1 = new NpgsqlCommand(sql1, mConexion.getConexionPostgreSQL());

            cmd1.Parameters.Add(new NpgsqlParameter("@excluir", ATIVO));
            cmd1.Parameters.Add(new NpgsqlParameter("@id_login_password", id_login_password));

            return cmd1.ExecuteNonQuery() > 0;

        }

        //consulta
        public List<GetSetGlobal> consulta(string filtro)
        {
            // Lists the lanlenor_controle_acesso rows of the logged-in company from the control
            // database, active and not deleted, with the newest id first. An empty filtro lists
            // all of them. Otherwise only rows whose sca_nome_pessoa contains the text are listed;
            // for example, filtro "Ana" becomes the pattern "%Ana%". The method returns the shared
            // vGetSetG field, and after a database error that list keeps the rows read before the
            // failure.
            int EXCLUIR = 0;
            int ATIVAR = 1;

            // Consulta SQL para buscar os registros de controle de acesso de acordo com o filtro e o estado
            string sql = "SELECT lanlenor_controle_acesso.id_lanlenor_controle_acesso, lanlenor_controle_acesso.sca_key, lanlenor_controle_acesso.sca_id_empresa, " +
                "lanlenor_controle_acesso.sca_id_login_password, lanlenor_controle_acesso.sca_nome_pessoa, lanlenor_controle_acesso.sca_sobrenome_pessoa, " +
                "lanlenor_controle_acesso.sca_timestamp " +
                "FROM lanlenor_controle_acesso ";

            NpgsqlDataReader drReader = null;

            try
            {
                vGetSetG.Clear();

                // Adiciona o filtro na consulta SQL
                if (filtro != "")
                {
                    // Both branches repeat the company, active and deleted conditions; the only
                    // difference is the LIKE on the name, added when a filter is given.
                    sql += " WHERE " +
                        " lanlenor_controle_acesso.sca_nome_pessoa LIKE @filtro " +
                        " AND lanlenor_controle_acesso.sca_id_empresa = @idEmpresa " +
                        " AND lanlenor_controle_acesso.sca_ativa = @ativar " +
                        " AND lanlenor_controle_acesso.sca_excluir = @excluir ";
                }
                else
                {
                    sql += "WHERE " +
                        " lanlenor_controle_acesso.sca_id_empresa = @idEmpresa " +
                        " AND lanlenor_controle_acesso.sca_ativa = @ativar " +
                        " AND lanlenor_controle_acesso.sca_excluir = @excluir ";
                }
                // Descending id order puts the most recently inserted control rows first.
                sql += " ORDER BY lanlenor_controle_acesso.id_lanlenor_controle_acesso DESC ";

                // Cria o comando SQL com os parâmetros adequados
                var cmd = new NpgsqlCommand(sql);
                // Runs on the control connection, which is also the one closed in finally.
                cmd.Connection = mConexionLANLENORControle.getConexionPostgreControle();

                // Adiciona os parâmetros de filtro, estado, e empresa
                cmd.Parameters.Add(new NpgsqlParameter { ParameterName = "@excluir", Value = EXCLUIR != 0, NpgsqlDbType = NpgsqlTypes.NpgsqlDbType.Boolean });
                // The int constants become booleans here (EXCLUIR 0 gives false and ATIVAR 1 gives
                // true). They are typed Boolean explicitly to match sca_ativa and sca_excluir.
                cmd.Parameters.Add(new NpgsqlParameter { ParameterName = "@ativar", Value = ATIVAR != 0, NpgsqlDbType = NpgsqlTypes.NpgsqlDbType.Boolean });
                cmd.Parameters.Add(new NpgsqlParameter("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado));

                if (filtro != "")
                {
                    // Added only when the SQL above contains @filtro. The wildcards on both sides
                    // make it a contains match, which is case-sensitive because LIKE is
                    // case-sensitive in PostgreSQL.
                    cmd.Parameters.Add(new NpgsqlParameter("@filtro", "%" + filtro + "%"));
                }

                // Executa a consulta e obtém os dados
                drReader = cmd.ExecuteReader(CommandBehavior.Default);

                // Obtém os índices das colunas no resultado da consulta para facilitar o acesso aos dados
                int posicaoID = drReader.GetOrdinal("id_lanlenor_controle_acesso"); // ID do controle de acesso
                int posicaoKey = drReader.GetOrdinal("sca_key"); // Key
                int posicaoIdEmpresa = drReader.GetOrdinal("sca_id_empresa"); // ID da empresa
                int posicaoLoginPassword = drReader.GetOrdinal("sca_id_login_password"); // ID do login_password
                int posicaoNomePessoa = drReader.GetOrdinal("sca_nome_pessoa"); // Nome
                int posicaoSobrenomePessoa = drReader.GetOrdinal("sca_sobrenome_pessoa"); // Sobrenome
                int posicaoTimestamp = drReader.GetOrdinal("sca_timestamp"); // Data de timestamp


                // Preenche a lista com os dados da consulta
                while (drReader.Read())
                {
                    GetSetGlobal element = new GetSetGlobal();

                    // These columns are read with GetInt32 and GetString without IsDBNull checks,
                    // so each returned row must hold non-null values in them.
                    element.id_sia_controle_acesso = Convert.ToInt32(drReader.GetInt32(posicaoID));
                    element.sca_key = drReader.GetString(posicaoKey);
                    element.sca_id_empresa = Convert.ToInt32(drReader.GetInt32(posicaoIdEmpresa));
                    element.sca_id_login_password = Convert.ToInt32(drReader.GetInt32(posicaoLoginPassword));
                    element.sca_nome_pessoa = drReader.GetString(posicaoNomePessoa);
                    element.sca_sobrenome_pessoa = drReader.GetString(posicaoSobrenomePessoa);
                    // The timestamp is kept as text through Convert.ToString, whatever its
                    // database type.
                    element.sca_timestamp = Convert.ToString(drReader.GetValue(posicaoTimestamp));

                    // Adiciona o elemento na lista
                    vGetSetG.Add(element);
                }

                drReader.Close();
            }
            catch (NpgsqlException ex)
            {
                // Tratar exceção em caso de erro no banco de dados
                ErroHelper.Mostrar((Exception)ex);
            }
            finally
            {
                mConexionLANLENORControle.closeConexionPostgreControle();
            }

            // Retorna os dados carregados na lista
            return vGetSetG;
        }

        // Listagem das ativacoes da empresa logada LEFT JOIN pessoa.
        // Retorna 9 colunas:
        // id_key_ativa_software, kas_key, kas_id_empresa, kas_id_login_password, pessoa_nome, pessoa_sobrenome,
        // kas_timestamp, kas_ativar, kas_excluir
        public List<GetSetGlobal> consultaAtivaSoftware(string filtro)
        {
            // Lists the activations of the logged-in company, newest first, with the person's name
            // joined in from pessoa. The company filter is the cached id from
            // f_IdScaEmpresaLogada, and rows whose kas_excluir is NULL count as not deleted
            // through COALESCE. A non-empty filtro matches the text anywhere in pessoa_nome or
            // kas_key. Unlike consulta, this method builds a new list on each call.
            List<GetSetGlobal> lista = new List<GetSetGlobal>();

            string sql = "SELECT ativa_software.id_key_ativa_software, ativa_software.kas_key, " +
                "ativa_software.kas_id_empresa, ativa_software.kas_id_login_password, " +
                "pessoa.pessoa_nome, pessoa.pessoa_sobrenome, ativa_software.kas_timestamp, " +
                "ativa_software.kas_ativar, ativa_software.kas_excluir " +
                "FROM ativa_software " +
                "LEFT JOIN pessoa ON pessoa.fk_pessoa_id_login_password = ativa_software.kas_id_login_password " +
                "WHERE COALESCE(ativa_software.kas_excluir, FALSE) = FALSE " +
                "AND ativa_software.kas_id_empresa = @idScaEmpresaLogada ";

            NpgsqlDataReader drReader = null;

            try
            {
                // The filter is appended before ORDER BY so that its AND joins the existing WHERE.
                // Both sides of the OR share one @filtro parameter.
                if (filtro != "")
                {
                    sql += " AND (pessoa.pessoa_nome LIKE @filtro " +
                        "   OR ativa_software.kas_key LIKE @filtro) ";
                }
                sql += " ORDER BY ativa_software.id_key_ativa_software DESC ";

                NpgsqlCommand cmd = new NpgsqlCommand(sql, mConexion.getConexionPostgreSQL());

                // kas_id_empresa armazena o id_lanlenor_controle_acesso da empresa logada
                cmd.Parameters.Add(new NpgsqlParameter("@idScaEmpresaLogada", f_IdScaEmpresaLogada()));
                if (filtro != "")
                {
                    cmd.Parameters.Add(new NpgsqlParameter("@filtro", "%" + filtro + "%"));
                }

                drReader = cmd.ExecuteReader(CommandBehavior.Default);

                // Indices das 9 colunas do SELECT
                int posicaoIdKey = drReader.GetOrdinal("id_key_ativa_software");
                int posicaoKey = drReader.GetOrdinal("kas_key");
                int posicaoIdEmpresa = drReader.GetOrdinal("kas_id_empresa");
                int posicaoLoginPassword = drReader.GetOrdinal("kas_id_login_password");
                int posicaoNomePessoa = drReader.GetOrdinal("pessoa_nome");
                int posicaoSobrenomePessoa = drReader.GetOrdinal("pessoa_sobrenome");
                int posicaoTimestamp = drReader.GetOrdinal("kas_timestamp");
                int posicaoAtivar = drReader.GetOrdinal("kas_ativar");
                int posicaoExcluir = drReader.GetOrdinal("kas_excluir");

                while (drReader.Read())
                {
                    GetSetGlobal element = new GetSetGlobal();

                    element.id_key_ativa_software = drReader.GetInt64(posicaoIdKey);
                    // The LEFT JOIN leaves the pessoa columns NULL when no person is linked to
                    // kas_id_login_password, so each nullable column falls back to an empty string
                    // or 0.
                    element.kas_key = drReader.IsDBNull(posicaoKey) ? "" : drReader.GetString(posicaoKey);
                    element.kas_id_empresa = drReader.IsDBNull(posicaoIdEmpresa) ? 0 : drReader.GetInt64(posicaoIdEmpresa);
                    element.kas_id_login_password = drReader.IsDBNull(posicaoLoginPassword) ? 0 : drReader.GetInt64(posicaoLoginPassword);
                    element.pessoa_nome = drReader.IsDBNull(posicaoNomePessoa) ? "" : drReader.GetString(posicaoNomePessoa);
                    element.pessoa_sobrenome = drReader.IsDBNull(posicaoSobrenomePessoa) ? "" : drReader.GetString(posicaoSobrenomePessoa);
                    element.kas_timestamp = Convert.ToString(drReader.GetValue(posicaoTimestamp));
                    // Boolean flags become 1 or 0, with NULL read as 0, so callers compare
                    // kas_ativar and kas_excluir as integers.
                    element.kas_ativar = drReader.IsDBNull(posicaoAtivar) ? 0 : (drReader.GetBoolean(posicaoAtivar) ? 1 : 0);
                    element.kas_excluir = drReader.IsDBNull(posicaoExcluir) ? 0 : (drReader.GetBoolean(posicaoExcluir) ? 1 : 0);

                    lista.Add(element);
                }

                drReader.Close();
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar((Exception)ex);
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return lista;
        }

        // Contagem total (mesmo filtro da listagem, sem paginacao) para o grid.
        public int consultaAtivaSoftwareCount(string filtro)
        {
            // Counts the rows consultaAtivaSoftware would return for the same filtro, using the
            // identical WHERE and join. For example, a company with five activations, two of them
            // marked kas_excluir, gives 3 with an empty filter. It returns 0 when the query fails
            // or yields no value.
            int total = 0;

            // The LEFT JOIN is kept even though only COUNT(*) is read. The filter may test
            // pessoa.pessoa_nome, and rows repeated by the join are counted exactly as the listing
            // would show them.
            string sql = "SELECT COUNT(*) FROM ativa_software " +
                "LEFT JOIN pessoa ON pessoa.fk_pessoa_id_login_password = ativa_software.kas_id_login_password " +
                "WHERE COALESCE(ativa_software.kas_excluir, FALSE) = FALSE " +
                "AND ativa_software.kas_id_empresa = @idScaEmpresaLogada ";

            try
            {
                if (filtro != "")
                {
                    sql += " AND (pessoa.pessoa_nome LIKE @filtro " +
                        "   OR ativa_software.kas_key LIKE @filtro) ";
                }

                NpgsqlCommand cmd = new NpgsqlCommand(sql, mConexion.getConexionPostgreSQL());
                cmd.Parameters.Add(new NpgsqlParameter("@idScaEmpresaLogada", f_IdScaEmpresaLogada()));
                if (filtro != "")
                {
                    cmd.Parameters.Add(new NpgsqlParameter("@filtro", "%" + filtro + "%"));
                }

                object valor = cmd.ExecuteScalar();
                // ExecuteScalar gives null or DBNull when no value comes back, and both leave
                // total at 0.
                if (valor != null && valor != DBNull.Value)
                {
                    total = Convert.ToInt32(valor);
                }
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar((Exception)ex);
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return total;
        }

        // Listagem paginada (mesmo filtro + LIMIT/OFFSET explicitos).
        public List<GetSetGlobal> consultaAtivaSoftwarePaginado(string filtro, int limit, int offset)
        {
            // Returns one page of the same listing as consultaAtivaSoftware: identical columns,
            // filter and order, plus LIMIT and OFFSET. offset counts skipped rows, not pages; for
            // example, limit 20 with offset 40 returns rows 41 to 60 of the ordered result.
            // Ordering by id_key_ativa_software gives consecutive pages a fixed sequence as long
            // as no rows change between calls.
            List<GetSetGlobal> lista = new List<GetSetGlobal>();

            string sql = "SELECT ativa_software.id_key_ativa_software, ativa_software.kas_key, " +
                "ativa_software.kas_id_empresa, ativa_software.kas_id_login_password, " +
                "pessoa.pessoa_nome, pessoa.pessoa_sobrenome, ativa_software.kas_timestamp, " +
                "ativa_software.kas_ativar, ativa_software.kas_excluir " +
                "FROM ativa_software " +
                "LEFT JOIN pessoa ON pessoa.fk_pessoa_id_login_password = ativa_software.kas_id_login_password " +
                "WHERE COALESCE(ativa_software.kas_excluir, FALSE) = FALSE " +
                "AND ativa_software.kas_id_empresa = @idScaEmpresaLogada ";

            NpgsqlDataReader drReader = null;

            try
            {
                if (filtro != "")
                {
                    sql += " AND (pessoa.pessoa_nome LIKE @filtro " +
                        "   OR ativa_software.kas_key LIKE @filtro) ";
                }
                // LIMIT and OFFSET follow ORDER BY, as PostgreSQL requires. Without the ordering,
                // which rows fall on a page would not be defined.
                sql += " ORDER BY ativa_software.id_key_ativa_software DESC " +
                    " LIMIT @limit OFFSET @offset ";

                NpgsqlCommand cmd = new NpgsqlCommand(sql, mConexion.getConexionPostgreSQL());

                if (filtro != "")
                {
                    cmd.Parameters.Add(new NpgsqlParameter("@filtro", "%" + filtro + "%"));
                }
                cmd.Parameters.Add(new NpgsqlParameter("@limit", limit));
                cmd.Parameters.Add(new NpgsqlParameter("@offset", offset));
                // Npgsql matches these parameters by name, so adding the company id after the
                // paging values has no effect on the query.
                cmd.Parameters.Add(new NpgsqlParameter("@idScaEmpresaLogada", f_IdScaEmpresaLogada()));

                drReader = cmd.ExecuteReader(CommandBehavior.Default);

                int posicaoIdKey = drReader.GetOrdinal("id_key_ativa_software");
                int posicaoKey = drReader.GetOrdinal("kas_key");
                int posicaoIdEmpresa = drReader.GetOrdinal("kas_id_empresa");
                int posicaoLoginPassword = drReader.GetOrdinal("kas_id_login_password");
                int posicaoNomePessoa = drReader.GetOrdinal("pessoa_nome");
                int posicaoSobrenomePessoa = drReader.GetOrdinal("pessoa_sobrenome");
                int posicaoTimestamp = drReader.GetOrdinal("kas_timestamp");
                int posicaoAtivar = drReader.GetOrdinal("kas_ativar");
                int posicaoExcluir = drReader.GetOrdinal("kas_excluir");

                while (drReader.Read())
                {
                    GetSetGlobal element = new GetSetGlobal();

                    // The row mapping is the same as in consultaAtivaSoftware; a change in one
                    // needs the same change in the other to keep the grid consistent.
                    element.id_key_ativa_software = drReader.GetInt64(posicaoIdKey);
                    element.kas_key = drReader.IsDBNull(posicaoKey) ? "" : drReader.GetString(posicaoKey);
                    element.kas_id_empresa = drReader.IsDBNull(posicaoIdEmpresa) ? 0 : drReader.GetInt64(posicaoIdEmpresa);
                    element.kas_id_login_password = drReader.IsDBNull(posicaoLoginPassword) ? 0 : drReader.GetInt64(posicaoLoginPassword);
                    element.pessoa_nome = drReader.IsDBNull(posicaoNomePessoa) ? "" : drReader.GetString(posicaoNomePessoa);
                    element.pessoa_sobrenome = drReader.IsDBNull(posicaoSobrenomePessoa) ? "" : drReader.GetString(posicaoSobrenomePessoa);
                    element.kas_timestamp = Convert.ToString(drReader.GetValue(posicaoTimestamp));
                    element.kas_ativar = drReader.IsDBNull(posicaoAtivar) ? 0 : (drReader.GetBoolean(posicaoAtivar) ? 1 : 0);
                    element.kas_excluir = drReader.IsDBNull(posicaoExcluir) ? 0 : (drReader.GetBoolean(posicaoExcluir) ? 1 : 0);

                    lista.Add(element);
                }

                drReader.Close();
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar((Exception)ex);
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return lista;
        }

        // kas_id_empresa em ativa_software armazena o id_lanlenor_controle_acesso.
        // Retorna o ID da empresa logada obtido de lanlenor_controle_acesso
        // (empresa logada e ativa=true e excluir=false), consultado uma unica vez.
        public long f_IdScaEmpresaLogada()
        {
            // The first call, while the field is still -1, asks f_BuscaControleAcessoEmpresa and
            // stores the id it returns; later calls return the stored value without a query. When
            // no control row is found, 0 is stored. Since 0 is not below 0, the lookup is not
            // retried for this instance, and ativa_software queries then filter on kas_id_empresa
            // = 0.
            if (_idScaEmpresaLogada < 0)
            {
                GetSetGlobal ctrl = f_BuscaControleAcessoEmpresa();
                _idScaEmpresaLogada = ctrl != null ? ctrl.id_sia_controle_acesso : 0;
            }
            return _idScaEmpresaLogada;
        }

        // Busca o registro de lanlenor_controle_acesso da empresa logada (ativa = true e excluir = false).
        // Usado pela ativacao automatica e para obter o id_lanlenor_controle_acesso usado em ativa_software.
        public GetSetGlobal f_BuscaControleAcessoEmpresa()
        {
            // Reads at most one control row of the logged-in company that is active and not
            // deleted. It returns that row's id, key and linked login, or null when none matches
            // or the query fails. LIMIT 1 has no ORDER BY, so when several rows match, which one
            // comes back is not fixed.
            GetSetGlobal element = null;

            string sql = "SELECT lanlenor_controle_acesso.id_lanlenor_controle_acesso, lanlenor_controle_acesso.sca_key, " +
                "lanlenor_controle_acesso.sca_id_login_password " +
                "FROM lanlenor_controle_acesso " +
                "WHERE lanlenor_controle_acesso.sca_id_empresa = @idEmpresa " +
                " AND lanlenor_controle_acesso.sca_ativa = @ativar " +
                " AND lanlenor_controle_acesso.sca_excluir = @excluir " +
                " LIMIT 1 ";

            NpgsqlDataReader drReader = null;

            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(sql);
                cmd.Connection = mConexionLANLENORControle.getConexionPostgreControle();
                cmd.Parameters.Add(new NpgsqlParameter("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado));
                cmd.Parameters.Add(new NpgsqlParameter { ParameterName = "@ativar", Value = true, NpgsqlDbType = NpgsqlTypes.NpgsqlDbType.Boolean });
                cmd.Parameters.Add(new NpgsqlParameter { ParameterName = "@excluir", Value = false, NpgsqlDbType = NpgsqlTypes.NpgsqlDbType.Boolean });

                drReader = cmd.ExecuteReader(CommandBehavior.Default);

                int posicaoId = drReader.GetOrdinal("id_lanlenor_controle_acesso");
                int posicaoKey = drReader.GetOrdinal("sca_key");
                int posicaoIdLoginPassword = drReader.GetOrdinal("sca_id_login_password");

                if (drReader.Read())
                {
                    element = new GetSetGlobal();
                    element.id_sia_controle_acesso = drReader.GetInt32(posicaoId);
                    // A NULL key becomes an empty string, which ExecutarAtivacaoAutomatica rejects
                    // as a missing key.
                    element.sca_key = drReader.IsDBNull(posicaoKey) ? "" : drReader.GetString(posicaoKey);
                    // A login id of 0 here is what ExecutarAtivacaoAutomatica treats as not yet
                    // linked.
                    element.sca_id_login_password = drReader.GetInt32(posicaoIdLoginPassword);
                }

                drReader.Close();
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar((Exception)ex);
            }
            finally
            {
                mConexionLANLENORControle.closeConexionPostgreControle();
            }

            return element;
        }

        // Busca a ativacao mais recente (nao excluida) da empresa logada.
        // Usado pela ativacao automatica para atualizar em vez de inserir duplicado.
        public GetSetGlobal f_BuscaAtivacaoExistente()
        {
            // Returns the id and key of the highest-id activation of the logged-in company that is
            // not marked deleted. It returns null when there is none or the query fails.
            // ExecutarAtivacaoAutomatica inserts a new activation on null and updates the returned
            // one otherwise.
            GetSetGlobal element = null;

            string sql = "SELECT ativa_software.id_key_ativa_software, ativa_software.kas_key " +
                "FROM ativa_software " +
                "WHERE COALESCE(ativa_software.kas_excluir, FALSE) = FALSE " +
                "AND ativa_software.kas_id_empresa = @idScaEmpresaLogada " +
                "ORDER BY ativa_software.id_key_ativa_software DESC LIMIT 1 ";

            NpgsqlDataReader drReader = null;

            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(sql, mConexion.getConexionPostgreSQL());
                // On its first use, f_IdScaEmpresaLogada runs its own query on the control
                // connection before this command runs on the main connection.
                cmd.Parameters.Add(new NpgsqlParameter("@idScaEmpresaLogada", f_IdScaEmpresaLogada()));

                drReader = cmd.ExecuteReader(CommandBehavior.Default);

                int posicaoIdKey = drReader.GetOrdinal("id_key_ativa_software");
                int posicaoKey = drReader.GetOrdinal("kas_key");

                if (drReader.Read())
                {
                    element = new GetSetGlobal();
                    element.id_key_ativa_software = drReader.GetInt64(posicaoIdKey);
                    element.kas_key = drReader.IsDBNull(posicaoKey) ? "" : drReader.GetString(posicaoKey);
                }

                drReader.Close();
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar((Exception)ex);
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return element;
        }

        // Ativacao automatica: usa a key cadastrada em lanlenor_controle_acesso para a empresa logada,
        // persiste ativa_software e gera os acessos e permissoes do administrador.
        public bool ExecutarAtivacaoAutomatica(int idEmpresaLogada, int idLoginPassword)
        {
            // Returns false without writing anything when no usable key is found. After that, each
            // step runs in order, and only the ativa_software write decides the result, since the
            // return values of the later create and link calls are not checked. The helpers catch
            // only NpgsqlException, so any other exception ends the run with false, and the steps
            // already done stay in place.
            try
            {
                // 1) Busca a key cadastrada no controle de acesso
                GetSetGlobal ctrl = f_BuscaControleAcessoEmpresa();
                // A key made only of spaces counts as missing. The null-coalescing guards a null
                // sca_key before Trim is called.
                if (ctrl == null || string.IsNullOrEmpty((ctrl.sca_key ?? "").Trim()))
                {
                    return false;
                }
                string kasKey = ctrl.sca_key.Trim();

                // O login fica em kas_id_login_password: usa o sca_id_login_password e, se estiver
                // vazio, vincula o usuario logado ao registro do controle.
                long loginPasswordScaControle = ctrl.sca_id_login_password;
                // Links the logged-in login to the control row only when the row has no login yet.
                // If that UPDATE affects no row, the activation is stored with login id 0.
                if (loginPasswordScaControle == 0 && f_VincularScaIdLoginPassword(ctrl.id_sia_controle_acesso, idLoginPassword))
                {
                    loginPasswordScaControle = idLoginPassword;
                }
                // ativa_software stores the control row's id in kas_id_empresa, not
                // idEmpresaLogada. This is the same value f_IdScaEmpresaLogada filters on.
                long idScaEmpresa = ctrl.id_sia_controle_acesso;

                // 2) Persiste ativa_software: atualiza se ja existir, senao insere um novo registro
                bool persistiu;
                // Updating the latest existing activation instead of inserting a new one keeps a
                // single current row per company. alterarAtivaSoftware also marks the older
                // activations deleted.
                GetSetGlobal ativacaoExistente = f_BuscaAtivacaoExistente();
                if (ativacaoExistente == null)
                {
                    // agregarAtivaSoftware returns the new id or 0, so a positive id means the
                    // activation was stored.
                    persistiu = agregarAtivaSoftware(kasKey, idScaEmpresa, loginPasswordScaControle, true) > 0;
                }
                else
                {
                    persistiu = alterarAtivaSoftware(ativacaoExistente.id_key_ativa_software, kasKey, idScaEmpresa, loginPasswordScaControle, true);
                }
                if (!persistiu)
                {
                    return false;
                }

                // 3) Gera o catalogo de partes do sistema e as permissoes do grupo 1 (se for da empresa)
                //    e do grupo ADMINISTRADOR da empresa.
                int idGrupoAcessoAdm_ativo = 1;

                // Group id 1 receives permissions only when it belongs to this company, so a group
                // 1 that belongs to another company is left untouched.
                bool grupoDeAdmin = f_GrupoAcessoEhDaEmpresa(idGrupoAcessoAdm_ativo, idEmpresaLogada);

                if (grupoDeAdmin)
                {
                    f_GerarPermissoesSistemaAdministrador(idEmpresaLogada, idGrupoAcessoAdm_ativo, idLoginPassword);
                }

                // Creates the company's ADMINISTRADOR group if it is missing, then reads its id,
                // so the second permission pass also covers a group created just now. When group 1
                // is that same group, the NOT EXISTS checks keep its permissions from being
                // inserted twice.
                f_GerarGrupoAcessoAdministrador(idEmpresaLogada, idLoginPassword);
                int idGrupoAcessoAdmNovo = f_BuscarIdGrupoAcessoAdminDaEmpresa(idEmpresaLogada);
                if (idGrupoAcessoAdmNovo > 0)
                {
                    f_GerarPermissoesSistemaAdministrador(idEmpresaLogada, idGrupoAcessoAdmNovo, idLoginPassword);
                }

                // 4) Cria area e posto ADMINISTRADOR e vincula area, posto e grupo ao login.
                f_GerarAreaAcessoAdministrador(idEmpresaLogada, idLoginPassword);
                // Area and post must both exist before the link steps and the post-permission
                // step, which look them up by aa_ref_admin and pa_ref_admin.
                f_GerarPostoAcessoAdministrador(idEmpresaLogada, idLoginPassword);
                f_VincularAdminAreaAcessoEmpresa(idEmpresaLogada, idLoginPassword);
                f_VincularAdminPostoAcessoEmpresa(idEmpresaLogada, idLoginPassword);
                f_VincularAdminGrupoAcessoEmpresa(idEmpresaLogada, idLoginPassword);

                // 5) Precisa estar DEPOIS da geracao dos acessos ADMINISTRADOR e dos vinculos admin.
                f_GerarPermissoesPostoAdministrador(idEmpresaLogada, idLoginPassword);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        // Cria o grupo de acesso ADMINISTRADOR da empresa, se ainda nao existir.
        public bool f_GerarGrupoAcessoAdministrador(int idEmpresa, int idLoginPassword)
        {
            // Inserts the ADMINISTRADOR group with ga_ref_admin 1 only when the company has no
            // group with that flag yet, so each call adds at most one admin group. The new id is
            // computed in SQL as the highest id_grupo_acesso across all companies plus one: 8 when
            // the highest is 7, or 1 on an empty table. It returns true only when a row was
            // inserted, so false also covers a group that already existed.
            bool ret = false;
            int int1 = 1; // ga_ativo
            int int0 = 0; // ga_excluir
            int int1ref = 1; // ga_ref_admin

            string sql =
                "INSERT INTO grupo_acesso (id_grupo_acesso, ga_nome, ga_comentario, ga_ativo, ga_excluir, " +
                " ga_fk_id_login_password, ga_fk_id_company, ga_ref_admin) " +
                "SELECT (SELECT COALESCE(MAX(x.id_grupo_acesso), 0) + 1 FROM grupo_acesso x), @ga_nome, @ga_comentario, @ga_ativo, @ga_excluir, " +
                " @ga_fk_id_login_password, @ga_fk_id_company, @ga_ref_admin " +
                "WHERE NOT EXISTS (SELECT 1 FROM grupo_acesso d WHERE d.ga_fk_id_company = @ga_fk_id_company AND COALESCE(d.ga_ref_admin, 0) = 1)";

            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(sql, mConexion.getConexionPostgreSQL());
                cmd.Parameters.Add(new NpgsqlParameter("@ga_nome", "ADMINISTRADOR"));
                cmd.Parameters.Add(new NpgsqlParameter("@ga_comentario", "ADMINISTRADOR GENERAL"));
                cmd.Parameters.Add(new NpgsqlParameter("@ga_ativo", int1));
                cmd.Parameters.Add(new NpgsqlParameter("@ga_excluir", int0));
                cmd.Parameters.Add(new NpgsqlParameter("@ga_fk_id_login_password", idLoginPassword));
                cmd.Parameters.Add(new NpgsqlParameter("@ga_fk_id_company", idEmpresa));
                cmd.Parameters.Add(new NpgsqlParameter("@ga_ref_admin", int1ref));
                ret = cmd.ExecuteNonQuery() > 0;
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar((Exception)ex, "Error al generar el grupo de acceso del administrador");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return ret;
        }

        // Mesma ideia do grupo ADMINISTRADOR para area de acesso.
        public bool f_GerarAreaAcessoAdministrador(int idEmpresa, int idLoginPassword)
        {
            // Same guarded insert as f_GerarGrupoAcessoAdministrador, for area_acesso and keyed on
            // aa_ref_admin. No id column is listed, so the database assigns the id.
            bool ret = false;
            int int1 = 1; // aa_ativo
            int int0 = 0; // aa_excluir
            int int1ref = 1; // aa_ref_admin

            string sql =
                "INSERT INTO area_acesso (aa_nome, aa_comentario, aa_ativo, aa_excluir, " +
                " aa_fk_id_login_password, aa_fk_id_company, aa_ref_admin) " +
                "SELECT @aa_nome, @aa_comentario, @aa_ativo, @aa_excluir, " +
                " @aa_fk_id_login_password, @aa_fk_id_company, @aa_ref_admin " +
                "WHERE NOT EXISTS (SELECT 1 FROM area_acesso d WHERE d.aa_fk_id_company = @aa_fk_id_company AND COALESCE(d.aa_ref_admin, 0) = 1)";

            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(sql, mConexion.getConexionPostgreSQL());
                cmd.Parameters.Add(new NpgsqlParameter("@aa_nome", "ADMINISTRADOR"));
                cmd.Parameters.Add(new NpgsqlParameter("@aa_comentario", "ADMINISTRADOR GENERAL"));
                cmd.Parameters.Add(new NpgsqlParameter("@aa_ativo", int1));
                cmd.Parameters.Add(new NpgsqlParameter("@aa_excluir", int0));
                cmd.Parameters.Add(new NpgsqlParameter("@aa_fk_id_login_password", idLoginPassword));
                cmd.Parameters.Add(new NpgsqlParameter("@aa_fk_id_company", idEmpresa));
                cmd.Parameters.Add(new NpgsqlParameter("@aa_ref_admin", int1ref));
                ret = cmd.ExecuteNonQuery() > 0;
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar((Exception)ex, "Error al generar el área de acceso del administrador");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return ret;
        }

        // Mesma ideia do grupo ADMINISTRADOR para posto de acesso.
        public bool f_GerarPostoAcessoAdministrador(int idEmpresa, int idLoginPassword)
        {
            // Same guarded insert for posto_acesso, keyed on pa_ref_admin. The id is again left to
            // the database, and true means a new post was created.
            bool ret = false;
            int int1 = 1; // pa_ativo
            int int0 = 0; // pa_excluir
            int int1ref = 1; // pa_ref_admin

            string sql =
                "INSERT INTO posto_acesso (pa_nome, pa_comentario, pa_ativo, pa_excluir, " +
                " pa_fk_id_login_password, pa_fk_id_company, pa_ref_admin) " +
                "SELECT @pa_nome, @pa_comentario, @pa_ativo, @pa_excluir, " +
                " @pa_fk_id_login_password, @pa_fk_id_company, @pa_ref_admin " +
                "WHERE NOT EXISTS (SELECT 1 FROM posto_acesso d WHERE d.pa_fk_id_company = @pa_fk_id_company AND COALESCE(d.pa_ref_admin, 0) = 1)";

            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(sql, mConexion.getConexionPostgreSQL());
                cmd.Parameters.Add(new NpgsqlParameter("@pa_nome", "ADMINISTRADOR"));
                cmd.Parameters.Add(new NpgsqlParameter("@pa_comentario", "ADMINISTRADOR GENERAL"));
                cmd.Parameters.Add(new NpgsqlParameter("@pa_ativo", int1));
                cmd.Parameters.Add(new NpgsqlParameter("@pa_excluir", int0));
                cmd.Parameters.Add(new NpgsqlParameter("@pa_fk_id_login_password", idLoginPassword));
                cmd.Parameters.Add(new NpgsqlParameter("@pa_fk_id_company", idEmpresa));
                cmd.Parameters.Add(new NpgsqlParameter("@pa_ref_admin", int1ref));
                ret = cmd.ExecuteNonQuery() > 0;
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar((Exception)ex, "Error al generar el puesto de acceso del administrador");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return ret;
        }

        // Atualiza lp_fk_id_area_acesso do login para a area_acesso ADMINISTRADOR da empresa.
        // Nao sobrescreve se o login ja aponta para alguma area na mesma company.
        public bool f_VincularAdminAreaAcessoEmpresa(int idEmpresa, int idLoginPassword)
        {
            // The UPDATE runs only when the company has an admin area and the login's current area
            // is not one of this company's. A NULL area counts as not belonging, because comparing
            // it with NULL finds no row. For example, a login pointing to area 5 of company 3 is
            // left alone for idEmpresa 3, while one pointing to an area of company 2 moves to the
            // lowest-id admin area of company 3. It returns true only when the login changed.
            bool ret = false;

            string sql =
                "UPDATE login_password lp SET lp_fk_id_area_acesso = " +
                " (SELECT a.id_area_acesso FROM area_acesso a WHERE a.aa_fk_id_company = @idEmpresa AND COALESCE(a.aa_ref_admin, 0) = 1 ORDER BY a.id_area_acesso LIMIT 1) " +
                "WHERE lp.id_login_password = @idLoginPassword " +
                " AND EXISTS (SELECT 1 FROM area_acesso a WHERE a.aa_fk_id_company = @idEmpresa AND COALESCE(a.aa_ref_admin, 0) = 1) " +
                " AND NOT EXISTS (SELECT 1 FROM area_acesso c WHERE c.id_area_acesso = lp.lp_fk_id_area_acesso AND c.aa_fk_id_company = @idEmpresa)";

            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(sql, mConexion.getConexionPostgreSQL());
                cmd.Parameters.Add(new NpgsqlParameter("@idEmpresa", idEmpresa));
                cmd.Parameters.Add(new NpgsqlParameter("@idLoginPassword", idLoginPassword));
                ret = cmd.ExecuteNonQuery() > 0;
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar((Exception)ex, "Error al vincular el área de acceso del administrador");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return ret;
        }

        // Busca o id_grupo_acesso do grupo ADMINISTRADOR da empresa.
        public int f_BuscarIdGrupoAcessoAdminDaEmpresa(int idEmpresa)
        {
            // Returns the lowest id among the company's groups flagged ga_ref_admin = 1, or 0 when
            // there is none or the query fails. ExecutarAtivacaoAutomatica checks for 0 to skip
            // the second permission pass.
            int idGrupo = 0;

            string sql =
                "SELECT g.id_grupo_acesso FROM grupo_acesso g " +
                " WHERE g.ga_fk_id_company = @idEmpresa AND COALESCE(g.ga_ref_admin, 0) = 1 " +
                " ORDER BY g.id_grupo_acesso LIMIT 1";

            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(sql, mConexion.getConexionPostgreSQL());
                cmd.Parameters.Add(new NpgsqlParameter("@idEmpresa", idEmpresa));
                object valor = cmd.ExecuteScalar();
                if (valor != null && valor != DBNull.Value)
                {
                    idGrupo = Convert.ToInt32(valor);
                }
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar((Exception)ex, "Error al buscar el grupo de acceso del administrador");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return idGrupo;
        }

        // Verifica se o grupo de acesso pertence a empresa informada.
        public bool f_GrupoAcessoEhDaEmpresa(int idGrupoAcesso, int idEmpresa)
        {
            // True when the SELECT returns a row, meaning a group with that id and company exists.
            // False when no such group exists or the query fails.
            bool ret = false;

            string sql =
                "SELECT 1 FROM grupo_acesso WHERE id_grupo_acesso = @idGrupo AND ga_fk_id_company = @idEmpresa";

            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(sql, mConexion.getConexionPostgreSQL());
                cmd.Parameters.Add(new NpgsqlParameter("@idGrupo", idGrupoAcesso));
                cmd.Parameters.Add(new NpgsqlParameter("@idEmpresa", idEmpresa));
                object valor = cmd.ExecuteScalar();
                ret = valor != null && valor != DBNull.Value;
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar((Exception)ex, "Error al consultar el grupo de acceso");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return ret;
        }

        // Atualiza o login para o grupo_acesso ADMINISTRADOR de idEmpresa.
        // Nao sobrescreve se o login ja aponta para algum grupo na mesma company.
        public bool f_VincularAdminGrupoAcessoEmpresa(int idEmpresa, int idLoginPassword)
        {
            // Same rules as f_VincularAdminAreaAcessoEmpresa, applied to lp_fk_id_grupo_acesso and
            // grupo_acesso. A login already in one of this company's groups keeps that group.
            bool ret = false;

            string sql =
                "UPDATE login_password lp SET lp_fk_id_grupo_acesso = " +
                " (SELECT g.id_grupo_acesso FROM grupo_acesso g WHERE g.ga_fk_id_company = @idEmpresa AND COALESCE(g.ga_ref_admin, 0) = 1 ORDER BY g.id_grupo_acesso LIMIT 1) " +
                "WHERE lp.id_login_password = @idLoginPassword " +
                " AND EXISTS (SELECT 1 FROM grupo_acesso g WHERE g.ga_fk_id_company = @idEmpresa AND COALESCE(g.ga_ref_admin, 0) = 1) " +
                " AND NOT EXISTS (SELECT 1 FROM grupo_acesso c WHERE c.id_grupo_acesso = lp.lp_fk_id_grupo_acesso AND c.ga_fk_id_company = @idEmpresa)";

            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(sql, mConexion.getConexionPostgreSQL());
                cmd.Parameters.Add(new NpgsqlParameter("@idEmpresa", idEmpresa));
                cmd.Parameters.Add(new NpgsqlParameter("@idLoginPassword", idLoginPassword));
                ret = cmd.ExecuteNonQuery() > 0;
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar((Exception)ex, "Error al vincular el grupo de acceso del administrador");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return ret;
        }

        // lp_fk_id_posto_acesso -> posto_acesso com pa_ref_admin = 1 (ADMINISTRADOR).
        public bool f_VincularAdminPostoAcessoEmpresa(int idEmpresa, int idLoginPassword)
        {
            // Same guarded UPDATE as for area and group, for lp_fk_id_posto_acesso. A login keeps
            // a post that already belongs to this company; otherwise it gets the lowest-id admin
            // post.
            bool ret = false;

            string sql =
                "UPDATE login_password lp SET lp_fk_id_posto_acesso = " +
                " (SELECT p.id_posto_acesso FROM posto_acesso p WHERE p.pa_fk_id_company = @idEmpresa AND COALESCE(p.pa_ref_admin, 0) = 1 ORDER BY p.id_posto_acesso LIMIT 1) " +
                "WHERE lp.id_login_password = @idLoginPassword " +
                " AND EXISTS (SELECT 1 FROM posto_acesso p WHERE p.pa_fk_id_company = @idEmpresa AND COALESCE(p.pa_ref_admin, 0) = 1) " +
                " AND NOT EXISTS (SELECT 1 FROM posto_acesso c WHERE c.id_posto_acesso = lp.lp_fk_id_posto_acesso AND c.pa_fk_id_company = @idEmpresa)";

            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(sql, mConexion.getConexionPostgreSQL());
                cmd.Parameters.Add(new NpgsqlParameter("@idEmpresa", idEmpresa));
                cmd.Parameters.Add(new NpgsqlParameter("@idLoginPassword", idLoginPassword));
                ret = cmd.ExecuteNonQuery() > 0;
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar((Exception)ex, "Error al vincular el puesto de acceso del administrador");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return ret;
        }

        // Combina cada area de acesso ADMINISTRADOR da empresa com cada posto de acesso
        // ADMINISTRADOR da empresa em role_permissao_posto, com todas as permissoes liberadas.
        // Idempotente: nao duplica combinacao ja existente.
        public int f_GerarPermissoesPostoAdministrador(int idEmpresa, int idLoginPassword)
        {
            // The CROSS JOIN pairs every admin area with every admin post of the company; for
            // example, one area and two posts give two candidate rows. NOT EXISTS drops pairs
            // already stored for the company. Each inserted row gets 1 in all nine permission
            // columns, rpp_ativar_role 1 and rpp_excluir_role 0. It also copies the area and post
            // names and records the calling login. The method returns the number of rows inserted,
            // or 0 on error.
            int int1 = 1;   // permitir
            int int1ref = 1; // ativar role
            int int0 = 0;   // excluir role
            int inserted = 0;

            string sql =
                "INSERT INTO role_permissao_posto ( " +
                " rpp_r_area_acesso, rpp_r_posto_acesso, " +
                " rpp_acessar, rpp_somente_leitura, rpp_agregar, rpp_alterar, rpp_excluir, " +
                " rpp_excluir_permanente, rpp_recuperar, rpp_acessar_arq_nao_ativo, " +
                " rpp_somente_leitura_arq_nao_ativo, rpp_ativar_role, rpp_excluir_role, " +
                " rpp_id_area_acesso, rpp_id_posto_acesso, rpp_id_login_password, rpp_id_company ) " +
                "SELECT a.aa_nome, p.pa_nome, " +
                " @permitir, @permitir, @permitir, @permitir, @permitir, " +
                " @permitir, @permitir, @permitir, " +
                " @permitir, @ativarRole, @excluirRole, " +
                " a.id_area_acesso, p.id_posto_acesso, @idLoginPassword, @idEmpresa " +
                "FROM area_acesso a CROSS JOIN posto_acesso p " +
                "WHERE a.aa_fk_id_company = @idEmpresa AND COALESCE(a.aa_ref_admin, 0) = 1 " +
                " AND p.pa_fk_id_company = @idEmpresa AND COALESCE(p.pa_ref_admin, 0) = 1 " +
                " AND NOT EXISTS ( " +
                "  SELECT 1 FROM role_permissao_posto r " +
                "  WHERE r.rpp_id_company = @idEmpresa " +
                "  AND r.rpp_id_area_acesso = a.id_area_acesso " +
                "  AND r.rpp_id_posto_acesso = p.id_posto_acesso " +
                " )";

            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(sql, mConexion.getConexionPostgreSQL());
                cmd.Parameters.Add(new NpgsqlParameter("@permitir", int1));
                cmd.Parameters.Add(new NpgsqlParameter("@ativarRole", int1ref));
                cmd.Parameters.Add(new NpgsqlParameter("@excluirRole", int0));
                cmd.Parameters.Add(new NpgsqlParameter("@idLoginPassword", idLoginPassword));
                cmd.Parameters.Add(new NpgsqlParameter("@idEmpresa", idEmpresa));

                inserted = cmd.ExecuteNonQuery();
                // A negative row count is folded into 0, so the method never reports fewer than
                // zero inserts.
                if (inserted < 0)
                {
                    inserted = 0;
                }
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar((Exception)ex, "Error al generar los permisos por puesto del administrador");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return inserted;
        }

        // Vincula o usuario logado ao registro de lanlenor_controle_acesso (controle de acesso).
        public bool f_VincularScaIdLoginPassword(int idScaControle, int idLoginPassword)
        {
            // Writes the login into sca_id_login_password only while the column is NULL or 0, so
            // an already linked control row is never reassigned. It returns true only when that
            // write happened.
            bool ret = false;

            string sql = "UPDATE lanlenor_controle_acesso SET sca_id_login_password = @idLoginPassword " +
                "WHERE id_lanlenor_controle_acesso = @idSca " +
                "AND COALESCE(sca_id_login_password, 0) = 0";

            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(sql);
                cmd.Connection = mConexionLANLENORControle.getConexionPostgreControle();
                cmd.Parameters.Add(new NpgsqlParameter("@idLoginPassword", idLoginPassword));
                cmd.Parameters.Add(new NpgsqlParameter("@idSca", idScaControle));
                ret = cmd.ExecuteNonQuery() > 0;
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar((Exception)ex, "Error al vincular el administrador en el LANLENOR Controle");
            }
            finally
            {
                mConexionLANLENORControle.closeConexionPostgreControle();
            }

            return ret;
        }

        // Gera o catalogo de partes do sistema (lanlenor_parte_sistema) e as permissoes do
        // grupo informado (role_permissao_sistema) com todos os acessos liberados para a empresa.
        // Idempotente: nao duplica partes ou permissoes ja criadas.
        public int f_GerarPermissoesSistemaAdministrador(int idEmpresa, int idGrupoAcesso, int idLoginPassword)
        {
            // Runs three phases and returns the number of role_permissao_sistema rows inserted.
            // First, in the control database, it copies the active, non-deleted parts of company 1
            // that the target company lacks by sps_sequencia. Second, it reads the target
            // company's active parts. Third, on the main database, it inserts one permission row
            // per part for the group unless one already exists. A failure in either of the first
            // two phases, or finding no parts, returns 0 before any permission is written.
            int inserted = 0;

            // 3) Copia as partes ativas e nao excluidas da empresa modelo (= 1) para a empresa informada,
            //    no banco de controle de acesso.
            try
            {
                // Company 1 is the template whose parts are copied.
                int empresaModelo = 1;
                // New ids are the current highest id plus the row's rank by sps_sequencia; for
                // example, with highest id 40 and three missing parts of sequences 2, 5 and 9,
                // they get 41, 42 and 43. NOT EXISTS compares only sps_sequencia, so a template
                // part whose sequence the company already has is skipped even if its name differs.
                string sqlParte =
                    "INSERT INTO lanlenor_parte_sistema (id_lanlenor_parte_sistema, sps_sequencia, sps_nome, sps_comentario, " +
                    " sps_ativo, sps_excluir, sps_fk_id_login_password, sps_fk_id_company) " +
                    "SELECT (SELECT COALESCE(MAX(x.id_lanlenor_parte_sistema), 0) FROM lanlenor_parte_sistema x) " +
                    " + ROW_NUMBER() OVER (ORDER BY m.sps_sequencia), m.sps_sequencia, m.sps_nome, m.sps_comentario, m.sps_ativo, m.sps_excluir, @idLoginPassword, @idEmpresa " +
                    "FROM lanlenor_parte_sistema m " +
                    "WHERE m.sps_fk_id_company = @empresaModelo AND CAST(m.sps_ativo AS INTEGER) = 1 AND m.sps_excluir = 0 " +
                    " AND NOT EXISTS (SELECT 1 FROM lanlenor_parte_sistema d WHERE d.sps_fk_id_company = @idEmpresa AND d.sps_sequencia = m.sps_sequencia)";
                NpgsqlCommand cmdParte = new NpgsqlCommand(sqlParte, mConexionLANLENORControle.getConexionPostgreControle());
                cmdParte.Parameters.Add(new NpgsqlParameter("@idLoginPassword", idLoginPassword));
                cmdParte.Parameters.Add(new NpgsqlParameter("@idEmpresa", idEmpresa));
                cmdParte.Parameters.Add(new NpgsqlParameter("@empresaModelo", empresaModelo));
                // The row count of this copy is not used; only permission rows count toward the
                // result.
                cmdParte.ExecuteNonQuery();
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar((Exception)ex, "Error al generar el catalogo de partes del sistema");
                return 0;
            }
            finally
            {
                mConexionLANLENORControle.closeConexionPostgreControle();
            }

            // 4) Le as partes ativas da empresa (ordenadas por sequencia) para gerar as permissoes.
            List<GetSetGlobal> parteLista = new List<GetSetGlobal>();
            try
            {
                string sqlPartes = "SELECT lanlenor_parte_sistema.id_lanlenor_parte_sistema, lanlenor_parte_sistema.sps_nome " +
                    "FROM lanlenor_parte_sistema " +
                    "WHERE lanlenor_parte_sistema.sps_fk_id_company = @idEmpresa " +
                    " AND CAST(lanlenor_parte_sistema.sps_ativo AS INTEGER) = 1 " +
                    " AND lanlenor_parte_sistema.sps_excluir = 0 " +
                    "ORDER BY lanlenor_parte_sistema.sps_sequencia ASC";
                NpgsqlCommand cmdPartes = new NpgsqlCommand(sqlPartes);
                cmdPartes.Connection = mConexionLANLENORControle.getConexionPostgreControle();
                cmdPartes.Parameters.Add(new NpgsqlParameter("@idEmpresa", idEmpresa));
                // The reader is read to the end and closed before the control connection is closed
                // in finally.
                NpgsqlDataReader drPartes = cmdPartes.ExecuteReader(CommandBehavior.Default);
                int posParteId = drPartes.GetOrdinal("id_lanlenor_parte_sistema");
                int posParteNome = drPartes.GetOrdinal("sps_nome");
                while (drPartes.Read())
                {
                    GetSetGlobal element = new GetSetGlobal();
                    // GetValue with Convert.ToInt32 accepts the id whatever integer width the
                    // column has.
                    element.id_sia_parte_sistema = Convert.ToInt32(drPartes.GetValue(posParteId));
                    element.sps_nome = drPartes.IsDBNull(posParteNome) ? "" : drPartes.GetString(posParteNome);
                    parteLista.Add(element);
                }
                drPartes.Close();
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar((Exception)ex, "Error al leer las partes del sistema");
                return 0;
            }
            finally
            {
                mConexionLANLENORControle.closeConexionPostgreControle();
            }

            // With no active parts there is nothing to grant, so the permission phase is skipped.
            if (parteLista.Count == 0)
            {
                return 0;
            }

            // 5) Insert incremental das permissoes de cada parte para o grupo.
            try
            {
                // Fallback name for rps_r_grupo_acesso, used when the group id has no row or its
                // ga_nome is NULL.
                string nomeGrupo = "ADMINISTRADOR";
                object valorGrupo = new NpgsqlCommand("SELECT ga_nome FROM grupo_acesso WHERE " +
                    "id_grupo_acesso = @idGrupo", mConexion.getConexionPostgreSQL())
                { Parameters = { new NpgsqlParameter("@idGrupo", idGrupoAcesso) } }.ExecuteScalar();
                if (valorGrupo != null && valorGrupo != DBNull.Value)
                {
                    nomeGrupo = valorGrupo.ToString();
                }

                // Eight permission flags are set to 1 and rps_excluir_role to 0. The id is the
                // current highest id plus one, computed per statement, so each part gets its own
                // command and consecutive inserts receive consecutive ids. The NOT EXISTS on
                // company, group and part makes a repeated run insert nothing.
                string sqlPermissao =
                    "INSERT INTO role_permissao_sistema (id_role_permissao_sistema, rps_r_parte_sistema, rps_r_grupo_acesso, " +
                    " rps_acessar, rps_somente_leitura, rps_agregar, rps_alterar, rps_excluir, " +
                    " rps_excluir_permanente, rps_recuperar, rps_ativar_role, rps_excluir_role, " +
                    " rps_id_parte_sistema, rps_id_grupo_acesso, rps_id_login_password, rps_id_company) " +
                    "SELECT (SELECT COALESCE(MAX(x.id_role_permissao_sistema), 0) + 1 FROM role_permissao_sistema x), " +
                    " @nomeParte, @nomeGrupo, 1, 1, 1, 1, 1, 1, 1, 1, 0, " +
                    " @idParte, @idGrupo, @idLoginPassword, @idEmpresa " +
                    "WHERE NOT EXISTS (SELECT 1 FROM role_permissao_sistema d WHERE d.rps_id_company = @idEmpresa " +
                    " AND d.rps_id_grupo_acesso = @idGrupo AND d.rps_id_parte_sistema = @idParte)";

                for (int i = 0; i < parteLista.Count; i++)
                {
                    NpgsqlCommand cmdPermissao = new NpgsqlCommand(sqlPermissao, mConexion.getConexionPostgreSQL());
                    cmdPermissao.Parameters.Add(new NpgsqlParameter("@nomeParte", parteLista[i].sps_nome));
                    cmdPermissao.Parameters.Add(new NpgsqlParameter("@nomeGrupo", nomeGrupo));
                    cmdPermissao.Parameters.Add(new NpgsqlParameter("@idParte", parteLista[i].id_sia_parte_sistema));
                    cmdPermissao.Parameters.Add(new NpgsqlParameter("@idGrupo", idGrupoAcesso));
                    cmdPermissao.Parameters.Add(new NpgsqlParameter("@idLoginPassword", idLoginPassword));
                    cmdPermissao.Parameters.Add(new NpgsqlParameter("@idEmpresa", idEmpresa));
                    // ExecuteNonQuery returns 1 for an inserted part and 0 for one skipped by NOT
                    // EXISTS, so the sum counts only new permissions; for example, 12 parts with 4
                    // already granted give 8.
                    inserted += cmdPermissao.ExecuteNonQuery();
                }

                // Apos os inserts explicitos, realinha a sequence para o MAX(PK) atual.
                fa_RealinharSequenceRolePermissaoSistema();
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar((Exception)ex, "Error al generar los permisos del sistema");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return inserted;
        }

        /// <summary>
        /// Após INSERT com PK explícita, realinha a sequence de role_permissao_sistema para MAX(PK).
        /// </summary>
        private void fa_RealinharSequenceRolePermissaoSistema()
        {
            // setval with is_called true makes the sequence's next value MAX + 1; for example, the
            // next id is 58 after rows up to 57, so later inserts that use the sequence do not
            // reuse an explicit id. The WHERE skips the call when the column has no owned sequence
            // or the table is empty. Errors go to ErroHelper.Registrar instead of Mostrar. The
            // connection is not closed here; the caller closes it in its finally.
            string sql =
                "SELECT setval(t.s, t.m, true) FROM (" +
                "SELECT pg_get_serial_sequence('role_permissao_sistema', 'id_role_permissao_sistema') AS s," +
                "       (SELECT MAX(id_role_permissao_sistema) FROM role_permissao_sistema) AS m) t " +
                "WHERE t.s IS NOT NULL AND t.m IS NOT NULL";
            try
            {
                new NpgsqlCommand(sql, mConexion.getConexionPostgreSQL()).ExecuteNonQuery();
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Registrar((Exception)ex, "frmAtivaSoftware.fa_RealinharSequenceRolePermissaoSistema");
            }
        }
        //--------------------------------------------------
        // Atualiza o registro de ativa_software.
        // Parametros: identificador da ativacao, chave, empresa,
        // login_password e flag de ativacao.
        //--------------------------------------------------

        public bool alterarAtivaSoftware(long idKeyAtivaSoftware, string kasKey, long kasIdEmpresa, long kasIdLoginPassword, bool kasAtivar)
        {
            // Rewrites the key, company, login and active flag of one activation and stamps
            // kas_timestamp with the server's CURRENT_TIMESTAMP. It then marks every other
            // non-deleted activation with the same kas_id_empresa as deleted. The return value
            // reflects only the first UPDATE; the second one's row count is not read.
            bool retorno = false;

            var sql = " UPDATE ativa_software SET kas_key = @kas_key, kas_id_empresa = @kas_id_empresa, kas_id_login_password = @kas_id_login_password, kas_ativar = @kas_ativar, kas_timestamp = CURRENT_TIMESTAMP WHERE id_key_ativa_software = @id_key_ativa_software; ";

            // Invalida (excluir logico) qualquer outra ativacao desta empresa.
            var sqlInvalida =
                "UPDATE ativa_software SET kas_excluir = TRUE " +
                "WHERE id_key_ativa_software <> @id_key_ativa_software " +
                "AND kas_id_empresa = @kas_id_empresa " +
                "AND COALESCE(kas_excluir, FALSE) = FALSE; ";

            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(sql, mConexion.getConexionPostgreSQL());
                cmd.Parameters.Add(new NpgsqlParameter("@kas_key", kasKey));
                cmd.Parameters.Add(new NpgsqlParameter("@kas_id_empresa", kasIdEmpresa));
                cmd.Parameters.Add(new NpgsqlParameter("@kas_id_login_password", kasIdLoginPassword));
                // The flag is typed Boolean explicitly so the parameter matches kas_ativar, which
                // the listings read with GetBoolean.
                cmd.Parameters.Add(new NpgsqlParameter { ParameterName = "@kas_ativar", Value = kasAtivar, NpgsqlDbType = NpgsqlTypes.NpgsqlDbType.Boolean });
                cmd.Parameters.Add(new NpgsqlParameter("@id_key_ativa_software", idKeyAtivaSoftware));

                retorno = cmd.ExecuteNonQuery() > 0;

                // Esconde as outras ativacoes para que a listagem exiba apenas a atual da empresa.
                NpgsqlCommand cmdInvalida = new NpgsqlCommand(sqlInvalida, mConexion.getConexionPostgreSQL());
                cmdInvalida.Parameters.Add(new NpgsqlParameter("@id_key_ativa_software", idKeyAtivaSoftware));
                cmdInvalida.Parameters.Add(new NpgsqlParameter("@kas_id_empresa", kasIdEmpresa));
                cmdInvalida.ExecuteNonQuery();
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar((Exception)ex);
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return retorno;
        }

        //--------------------------------------------------
        // Exclusao permanente de ativa_software.
        // Remove o registro definitivamente (DELETE).
        //--------------------------------------------------

        public bool excluirPermanenteAtivaSoftware(long idKeyAtivaSoftware)
        {
            // Removes the row for good with DELETE, unlike the kas_excluir flag used by the other
            // methods. It returns true when a row was deleted and false when none matched or the
            // query failed.
            bool retorno = false;

            var sql = " DELETE FROM ativa_software WHERE id_key_ativa_software = @id_key_ativa_software; ";

            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(sql, mConexion.getConexionPostgreSQL());
                cmd.Parameters.Add(new NpgsqlParameter("@id_key_ativa_software", idKeyAtivaSoftware));

                retorno = cmd.ExecuteNonQuery() > 0;
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar((Exception)ex);
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return retorno;
        }

        //--------------------------------------------------
        // Insere um novo registro em ativa_software.
        // Retorna o id_key_ativa_software gerado ou 0 em caso de falha.
        //--------------------------------------------------

        public long agregarAtivaSoftware(string kasKey, long kasIdEmpresa, long kasIdLoginPassword, bool kasAtivar)
        {
            // kas_timestamp is not listed, so its value comes from the database, and kas_excluir
            // is always sent as false. RETURNING yields the new id through ExecuteScalar. The
            // result stays 0 on failure or a missing value, which ExecutarAtivacaoAutomatica reads
            // as not stored.
            long idGerado = 0;

            var sql = "INSERT INTO ativa_software ( kas_key, kas_id_empresa, kas_id_login_password, kas_ativar, kas_excluir ) " +
                      " VALUES ( @kas_key, @kas_id_empresa, @kas_id_login_password, @kas_ativar, @kas_excluir) " +
                      "RETURNING id_key_ativa_software; ";

            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(sql, mConexion.getConexionPostgreSQL());
                cmd.Parameters.Add(new NpgsqlParameter("@kas_key", kasKey));
                cmd.Parameters.Add(new NpgsqlParameter("@kas_id_empresa", kasIdEmpresa));
                cmd.Parameters.Add(new NpgsqlParameter("@kas_id_login_password", kasIdLoginPassword));
                cmd.Parameters.Add(new NpgsqlParameter { ParameterName = "@kas_ativar", Value = kasAtivar, NpgsqlDbType = NpgsqlTypes.NpgsqlDbType.Boolean });
                cmd.Parameters.Add(new NpgsqlParameter { ParameterName = "@kas_excluir", Value = false, NpgsqlDbType = NpgsqlTypes.NpgsqlDbType.Boolean });

                object valor = cmd.ExecuteScalar();
                // Both null and DBNull leave idGerado at 0, the value callers check for failure.
                if (valor != null && valor != DBNull.Value)
                {
                    idGerado = Convert.ToInt64(valor);
                }
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar((Exception)ex);
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return idGerado;
        }
    }
}
