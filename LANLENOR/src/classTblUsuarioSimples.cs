/*
 * Manages user accounts held in the login_password, pessoa and login_empresa tables, scoped to the
 * company in GlobalVariables.id_empresaUsuarioLogado. It creates, edits, soft-deletes, recovers
 * and permanently deletes accounts, checks for duplicates and lists them. Creation and editing
 * come in two forms. agregarTransacional and alterarTransacional resolve a unique login and write
 * every table inside one serializable transaction, retrying on serialization aborts, while
 * agregar, alterarPessoa and alterarLoginPassword issue separate statements. The deleting methods
 * first call f_EhUsuarioAdministrador and refuse administrators. The list queries share the same
 * joins and WHERE so that a page and its total agree, and the paged query can be cancelled from
 * another thread.
 */
using LANLENOR.Class;
using LANLENOR.BD;
using gv;
using Npgsql;
using LANLENOR.GetSetManagement;
using System.Data;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Forms;
namespace LANLENOR
{
    /// <summary>
    /// Keeps only the connection wrapper, the last consulta result and the command of the running
    /// paged query. Every method reads the company and user ids from GlobalVariables at the moment
    /// it is called, not when the instance is built.
    /// </summary>
    class classTblUsuarioSimples
    {
        //Variáveis 
        ConexionNpgsqlPostgreSQL mConexion;
        /// <summary>
        /// List returned by consulta. Each call replaces it with a new list, so a caller still
        /// holding the previous result keeps that earlier list unchanged.
        /// </summary>
        List<GetSetManagement.GetSetGlobal> vGetSetG;

        //Construtor
        public classTblUsuarioSimples()
        {
            // One wrapper per instance. Every method takes its NpgsqlConnection from it, and most
            // release it through closeConexionPostgreSQL when done.
            mConexion = new ConexionNpgsqlPostgreSQL();
            vGetSetG = new List<GetSetManagement.GetSetGlobal>();
        }

        // Comando de la consulta paginada en curso [consultaUsuarioSimplesPaginadoStr].
        private volatile NpgsqlCommand _comandoPaginadoAtual;

        // Reintentos ante aborto de serializacion (40001).
        private const int MaxTentativasSerializacao = 3;

        // Cancela la consulta paginada en curso.
        public void CancelarConsultaPaginadaAtual()
        {
            try
            {
                // The volatile field is copied to a local once, so the null test and Cancel act on
                // the same command even if consultaUsuarioSimplesPaginadoStr clears the field in
                // its finally at the same moment.
                NpgsqlCommand cmd = _comandoPaginadoAtual;
                if (cmd != null)
                {
                    // consultaUsuarioSimplesPaginadoStr treats PostgreSQL error 57014
                    // (query_canceled) coming from this cancel as a normal end rather than an
                    // error.
                    cmd.Cancel();
                }
            }
            catch (Exception ex)
            {
                // Any exception from Cancel is only written to the console, so a caller of this
                // method never sees a failure.
                Console.WriteLine("Cancelamento de consulta paginada ignorado: " + ex.Message);
            }
        }

        //Function remover pessoa duplicada
        public int removerPessoaDuplicada(int id_login_password)
        {
            int rows_afected = 0;
            // Self-join delete: for the given login id, every pessoa row with a higher id_pessoa
            // than another row of the same login is removed, keeping only the lowest. Example:
            // rows 10, 11 and 12 linked to login 7 leave only row 10, and the method returns 2.
            string query = "DELETE FROM pessoa a USING pessoa b " +
                           "WHERE a.fk_pessoa_id_login_password = @id " +
                           "AND b.fk_pessoa_id_login_password = @id " +
                           "AND a.id_pessoa > b.id_pessoa";

            try
            {
                // The connection is not closed here. agregar calls this between its other
                // statements and closes the connection later through agregarLoginEmpresa.
                NpgsqlCommand cmd = new NpgsqlCommand(query, mConexion.getConexionPostgreSQL());
                cmd.Parameters.AddWithValue("@id", id_login_password);

                // Returns the number of deleted rows. A database error is passed to
                // ErroHelper.Mostrar and the method returns 0, the same value as finding no
                // duplicates.
                rows_afected = cmd.ExecuteNonQuery();
                if (rows_afected > 0)
                {
                    Console.WriteLine("removerPessoaDuplicada: " + rows_afected + " duplicata(s) de pessoa removida(s) para o login " + id_login_password);
                }
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao verificar duplicidade de pessoa");
            }

            return rows_afected;
        }

        // Verifica se o valor ja esta em uso como email de pessoa ou como login.
        private bool ExisteEmailOuLoginEmUso(
            NpgsqlConnection conexao,
            NpgsqlTransaction transacao,
            int idLoginPassword,
            string valor)
        {
            // A positive idLoginPassword excludes that account's own pessoa and login rows, so an
            // edit does not collide with its current email or login. Passing 0, as creation does,
            // checks the value against every row.
            string filtroPessoa = idLoginPassword > 0
                ? " AND pessoa.fk_pessoa_id_login_password <> @id"
                : "";
            string filtroLogin = idLoginPassword > 0
                ? " AND login_password.id_login_password <> @id"
                : "";

            // Adds two counts in one scalar: matches among pessoa emails plus matches among
            // logins. Both sides are compared after f_norm_texto, and only the searched value is
            // trimmed. Example: one matching pessoa email and no matching login give a total of 1,
            // so the value is in use. Neither count is limited to a company.
            string sql =
                "SELECT (" +
                "   (SELECT COUNT(*) FROM pessoa " +
                "    WHERE f_norm_texto(pessoa.pessoa_email) = f_norm_texto(TRIM(@valor))" + filtroPessoa + ")" +
                " + (SELECT COUNT(*) FROM login_password " +
                "    WHERE f_norm_texto(login_password.lp_login) = f_norm_texto(TRIM(@valor))" + filtroLogin + ")" +
                " ) AS total";

            NpgsqlCommand cmd = new NpgsqlCommand(sql, conexao);
            // Running in the caller's transaction makes the check read the same snapshot as the
            // writes that follow. Under Serializable isolation, PostgreSQL can then abort one of
            // two concurrent creations of the same login.
            if (transacao != null)
            {
                cmd.Transaction = transacao;
            }
            cmd.Parameters.Add(new NpgsqlParameter("@valor", Convert.ToString(valor)));
            cmd.Parameters.Add(new NpgsqlParameter("@idEmpresa", GlobalVariables.id_empresaUsuarioLogado));
            if (idLoginPassword > 0)
            {
                cmd.Parameters.Add(new NpgsqlParameter("@id", idLoginPassword));
            }

            // COUNT(*) yields bigint, hence Convert.ToInt64; any positive total means the value is
            // taken.
            return Convert.ToInt64(cmd.ExecuteScalar()) > 0;
        }

        // Resolve o login dentro da transacao informada.
        private bool ResolverLoginNaTransacao(
            NpgsqlConnection conexao,
            NpgsqlTransaction transacao,
            int idLoginPassword,
            string emailPuro,
            bool ehFornecedor,
            string chaveAtual,
            out string loginResolvido,
            out ResultadoUnicidadeUsuario resultado)
        {
            // Both outputs start as an empty login and Falha, so every return path leaves them
            // defined.
            loginResolvido = "";
            resultado = ResultadoUnicidadeUsuario.Falha;

            // The plain email is checked first for both kinds of account. A match against any
            // pessoa email or any login gives EmailDuplicado before a login is built.
            if (ExisteEmailOuLoginEmUso(conexao, transacao, idLoginPassword, emailPuro))
            {
                resultado = ResultadoUnicidadeUsuario.EmailDuplicado;
                return false;
            }

            // Accounts that are not suppliers use the email itself as their login; the check just
            // above already proved it free.
            if (!ehFornecedor)
            {
                loginResolvido = emailPuro;
                resultado = ResultadoUnicidadeUsuario.Sucesso;
                return true;
            }

            // Spec: conservar la clave en alteracao; primer alta sin clave genera, hasta 10 candidatos.
            string chave = chaveAtual;

            // Tries up to 10 candidates. The first uses chaveAtual when one is given, so an edit
            // keeps its key if the resulting login is still free; every later attempt, and the
            // first when chaveAtual is empty, asks GerarChaveOitoDigitos for a new key. Example:
            // if key "K" is taken on attempt 1, attempts 2 to 10 each build a login from a newly
            // generated key.
            for (int tentativa = 1; tentativa <= 10; tentativa++)
            {
                if (string.IsNullOrEmpty(chave))
                {
                    chave = LoginProveedorUtil.GerarChaveOitoDigitos();
                }

                string loginCandidato = LoginProveedorUtil.MontarLoginProveedor(emailPuro, chave);
                // An empty login from MontarLoginProveedor ends the search with Falha instead of
                // trying more keys.
                if (string.IsNullOrEmpty(loginCandidato))
                {
                    resultado = ResultadoUnicidadeUsuario.Falha;
                    return false;
                }

                if (!ExisteEmailOuLoginEmUso(conexao, transacao, idLoginPassword, loginCandidato))
                {
                    loginResolvido = loginCandidato;
                    resultado = ResultadoUnicidadeUsuario.Sucesso;
                    return true;
                }

                // Clearing the key forces a newly generated one on the next pass.
                chave = "";
            }

            // All ten candidate logins were already in use.
            resultado = ResultadoUnicidadeUsuario.LoginDuplicado;
            return false;
        }

        //Function Inserir
        // Inclusao normalizada: resolucion y duplicados dentro da mesma transaccion que lp/pessoa/login_empresa.
        public bool agregarTransacional(
            GetSetManagement.GetSetGlobal elementList,
            string emailPuro,
            bool ehFornecedor,
            string chaveAtual,
            out string loginGravado,
            out ResultadoUnicidadeUsuario resultado)
        {
            loginGravado = "";
            resultado = ResultadoUnicidadeUsuario.Falha;

            // Makes up to MaxTentativasSerializacao (3) full attempts. Each attempt opens a new
            // transaction and resolves the login again, so a supplier without a fixed key may get
            // a different generated login on a retry. Only serialization failures (SQLSTATE 40001)
            // reach this catch, because ExecutarInclusaoSerializavel handles every other exception
            // itself and returns false.
            for (int tentativa = 1; tentativa <= MaxTentativasSerializacao; tentativa++)
            {
                try
                {
                    return ExecutarInclusaoSerializavel(
                        elementList, emailPuro, ehFornecedor, chaveAtual,
                        out loginGravado, out resultado);
                }
                catch (PostgresException pgex) when (pgex.SqlState == "40001")
                {
                    // On the third abort the error goes to ErroHelper.Registrar and Falha is
                    // returned. Earlier aborts fall through straight to the next iteration with no
                    // delay.
                    if (tentativa >= MaxTentativasSerializacao)
                    {
                        resultado = ResultadoUnicidadeUsuario.Falha;
                        ErroHelper.Registrar(pgex, "classTblUsuarioSimples.agregarTransacional (40001)");
                        return false;
                    }
                    // reintenta
                }
            }

            return false;
        }

        // Inclusao em uma transacao serializable.
        private bool ExecutarInclusaoSerializavel(
            GetSetManagement.GetSetGlobal elementList,
            string emailPuro,
            bool ehFornecedor,
            string chaveAtual,
            out string loginGravado,
            out ResultadoUnicidadeUsuario resultado)
        {
            loginGravado = "";
            resultado = ResultadoUnicidadeUsuario.Falha;
            // Fixed values for a new account: lp_excluir 0 and lp_ativar 1 go to both
            // login_password and pessoa, and lp_tipo_usuario is always 2.
            int lp_exclu = 0; // can excluded
            int lp_ativ = 1; // can ative
            int lp_tipo_usuario = 2; // Type employee

            // RETURNING makes ExecuteScalar yield the new id_login_password, which keys every
            // later statement in the transaction.
            string query_login_password = "INSERT INTO login_password ( lp_login, lp_password, lp_ativar, lp_excluir, lp_tipo_usuario, lp_fk_id_grupo_acesso, lp_fk_id_area_acesso, lp_fk_id_posto_acesso, lp_fk_id_company ) " +
                                   " VALUES ( @lp_login, @lp_password, @lp_ativar, @lp_excluir, @lp_tipo_usuario, @lp_fk_id_grupo_acesso, @lp_fk_id_area_acesso, @lp_fk_id_posto_acesso, @lp_fk_id_company) RETURNING id_login_password; ";
            // Same self-join delete as removerPessoaDuplicada, here run inside the transaction.
            string query_removerPessoaDuplicada = "DELETE FROM pessoa a USING pessoa b " +
                                                   "WHERE a.fk_pessoa_id_login_password = @id " +
                                                   "AND b.fk_pessoa_id_login_password = @id " +
                                                   "AND a.id_pessoa > b.id_pessoa";
            // Unlike alterarCadastroInicialPessoa, this also writes the supplier link and the
            // supplier system-access flag.
            string query_alterarPessoa = " UPDATE pessoa SET pessoa_nome = @pessoa_nome, pessoa_sobrenome = @pessoa_sobrenome, pessoa_email = @pessoa_email, " +
                                   "pessoa_data = @pessoa_data, pessoa_hora = @pessoa_hora, pessoa_id_login_senha = @pessoa_id_login_senha, " +
                                   "pessoa_id_empresa = @pessoa_id_empresa, pessoa_ativar = @pessoa_ativar, pessoa_excluir = @pessoa_excluir, " +
                                   "pessoa_fk_id_fornecedor = @pessoa_fk_id_fornecedor, pessoa_fornecedor_acesso_sistema = @pessoa_fornecedor_acesso_sistema " +
                                   "WHERE fk_pessoa_id_login_password = @fk_pessoa_id_login_password; ";
            string query_agregarLoginEmpresa = "INSERT INTO login_empresa (logemp_data, logemp_hora, logemp_ativar, logemp_excluir, logemp_fk_id_login_password, logemp_fk_id_empresa) " +
                                        "VALUES (@logemp_data, @logemp_hora, @logemp_ativar, @logemp_excluir, @logemp_fk_id_login_password, @logemp_fk_id_empresa);";

            NpgsqlConnection conexao = mConexion.getConexionPostgreSQL();
            NpgsqlTransaction transacao = null;
            bool confirmado = false;

            try
            {
                // Serializable isolation treats the uniqueness check and the writes as one unit. A
                // conflicting concurrent transaction makes PostgreSQL raise 40001 on one side, and
                // the loop in agregarTransacional retries it.
                transacao = conexao.BeginTransaction(System.Data.IsolationLevel.Serializable);

                // La resolucion se hace en la misma transaccion que la escritura.
                string loginResolvido;
                ResultadoUnicidadeUsuario resolucao;
                // Passes 0 as the account id because the account does not exist yet, so no rows
                // are excluded from the duplicate check.
                if (!ResolverLoginNaTransacao(
                        conexao, transacao, 0, emailPuro, ehFornecedor, chaveAtual,
                        out loginResolvido, out resolucao))
                {
                    // A duplicate or failed resolution rolls back before anything is written; the
                    // finally still closes the connection.
                    resultado = resolucao;
                    transacao.Rollback();
                    return false;
                }

                // The resolved login overwrites the caller's lp_login, so the object carries it
                // even if a later step fails.
                elementList.lp_login = loginResolvido;

                // Escritura: credencial + RETURNING id + limpieza + pessoa + login_empresa,
                // sin otro codigo en medio.
                NpgsqlCommand cmdInsert = new NpgsqlCommand(query_login_password, conexao, transacao)
                {
                    Parameters =
                    {
                        new NpgsqlParameter("@lp_login", elementList.lp_login),
                        new NpgsqlParameter("@lp_password", elementList.lp_password),
                        new NpgsqlParameter("@lp_ativar", lp_ativ),
                        new NpgsqlParameter("@lp_excluir", lp_exclu),
                        new NpgsqlParameter("@lp_tipo_usuario", lp_tipo_usuario),
                        new NpgsqlParameter("@lp_fk_id_grupo_acesso", elementList.lp_fk_id_grupo_acesso),
                        new NpgsqlParameter("@lp_fk_id_area_acesso", elementList.lp_fk_id_area_acesso),
                        new NpgsqlParameter("@lp_fk_id_posto_acesso", elementList.lp_fk_id_posto_acesso),
                        new NpgsqlParameter("@lp_fk_id_company", GlobalVariables.id_empresaUsuarioLogado)
                    }
                };
                int idInserido = Convert.ToInt32(cmdInsert.ExecuteScalar());
                // A non-positive id throws, and the general catch below turns that into a rollback
                // and Falha.
                if (idInserido <= 0)
                {
                    throw new InvalidOperationException(
                        "El INSERT de login_password no devolvio un id valido.");
                }
                // The new id is also written back into the caller's object.
                elementList.fk_pessoa_id_login_password = idInserido;

                NpgsqlCommand cmdLimpeza = new NpgsqlCommand(query_removerPessoaDuplicada, conexao, transacao)
                {
                    Parameters = { new NpgsqlParameter("@id", idInserido) }
                };
                // The number of deleted rows is not checked. This step only leaves at most one
                // pessoa row for the UPDATE that follows.
                cmdLimpeza.ExecuteNonQuery();

                NpgsqlCommand cmdPessoa = new NpgsqlCommand(query_alterarPessoa, conexao, transacao)
                {
                    Parameters =
                    {
                        new NpgsqlParameter("@fk_pessoa_id_login_password", idInserido),
                        new NpgsqlParameter("@pessoa_nome", elementList.pessoa_nome),
                        new NpgsqlParameter("@pessoa_sobrenome", elementList.pessoa_sobrenome),
                        new NpgsqlParameter("@pessoa_email", elementList.pessoa_email),
                        new NpgsqlParameter("@pessoa_data", Convert.ToDateTime(getServerTime.GetLocalData())),
                        new NpgsqlParameter("@pessoa_hora", getServerTime.GetLocalHora()),
                        new NpgsqlParameter("@pessoa_id_login_senha", GlobalVariables.idUsuarioLogado),
                        new NpgsqlParameter("@pessoa_id_empresa", GlobalVariables.id_empresaUsuarioLogado),
                        new NpgsqlParameter("@pessoa_ativar", lp_ativ),
                        new NpgsqlParameter("@pessoa_excluir", lp_exclu),
                        new NpgsqlParameter("@pessoa_fk_id_fornecedor",
                            (object)elementList.pessoa_fk_id_fornecedor ?? DBNull.Value),
                        new NpgsqlParameter("@pessoa_fornecedor_acesso_sistema",
                            elementList.pessoa_fornecedor_acesso_sistema)
                    }
                };
                // The code inserts no pessoa row itself, so exactly one row must already be linked
                // to the new id at this point. Zero or several rows throw, which also undoes the
                // login_password insert.
                int filasPessoa = cmdPessoa.ExecuteNonQuery();
                if (filasPessoa != 1)
                {
                    throw new InvalidOperationException(
                        "El UPDATE de pessoa afecto " + filasPessoa +
                        " linea(s); se esperaba exactamente 1.");
                }

                NpgsqlCommand cmdEmpresa = new NpgsqlCommand(query_agregarLoginEmpresa, conexao, transacao)
                {
                    Parameters =
                    {
                        new NpgsqlParameter("@logemp_data", Convert.ToDateTime(getServerTime.GetLocalData())),
                        new NpgsqlParameter("@logemp_hora", getServerTime.GetLocalHora()),
                        new NpgsqlParameter("@logemp_ativar", lp_ativ),
                        new NpgsqlParameter("@logemp_excluir", lp_exclu),
                        new NpgsqlParameter("@logemp_fk_id_login_password", idInserido),
                        new NpgsqlParameter("@logemp_fk_id_empresa", GlobalVariables.id_empresaUsuarioLogado)
                    }
                };
                int filasEmpresa = cmdEmpresa.ExecuteNonQuery();
                // Exactly one login_empresa row must link the new account to the logged company,
                // or everything rolls back.
                if (filasEmpresa != 1)
                {
                    throw new InvalidOperationException(
                        "El INSERT de login_empresa afecto " + filasEmpresa +
                        " linea(s); se esperaba exactamente 1.");
                }

                // The outputs are set only after Commit succeeds, so loginGravado stays empty on
                // every failure path.
                transacao.Commit();
                loginGravado = loginResolvido;
                resultado = ResultadoUnicidadeUsuario.Sucesso;
                confirmado = true;
                return true;
            }
            catch (PostgresException pgex) when (pgex.SqlState == "40001")
            {
                // Aborto serializable (lo captura agregarTransacional para reintentar).
                if (transacao != null) { try { transacao.Rollback(); } catch { } }
                // Rethrown so agregarTransacional can retry. Any error from Rollback is swallowed
                // so the original exception is what propagates.
                throw;
            }
            catch (Exception ex)
            {
                // Every other failure ends here, including the row-count checks above: rollback,
                // Falha, a record through ErroHelper.Registrar, and false.
                if (transacao != null) { try { transacao.Rollback(); } catch { } }
                resultado = ResultadoUnicidadeUsuario.Falha;
                ErroHelper.Registrar(ex, "classTblUsuarioSimples.ExecutarInclusaoSerializavel");
                return false;
            }
            finally
            {
                // Runs on every path, including the early return after a failed resolution and the
                // rethrow of 40001.
                mConexion.closeConexionPostgreSQL();
            }
        }

        // Alteracao normalizada: resolucao do login e updates de pessoa/login_password na mesma transacao;
        // se um update nao afetar exatamente uma linha, rollback.
        public bool alterarTransacional(
            GetSetManagement.GetSetGlobal elementList,
            string emailPuro,
            bool ehFornecedor,
            string chaveAtual,
            out string loginGravado,
            out ResultadoUnicidadeUsuario resultado)
        {
            loginGravado = "";
            resultado = ResultadoUnicidadeUsuario.Falha;

            // Same retry pattern as agregarTransacional: three attempts, each in a new
            // transaction, and only 40001 is retried.
            for (int tentativa = 1; tentativa <= MaxTentativasSerializacao; tentativa++)
            {
                try
                {
                    return ExecutarAlteracaoSerializavel(
                        elementList, emailPuro, ehFornecedor, chaveAtual,
                        out loginGravado, out resultado);
                }
                catch (PostgresException pgex) when (pgex.SqlState == "40001")
                {
                    if (tentativa >= MaxTentativasSerializacao)
                    {
                        resultado = ResultadoUnicidadeUsuario.Falha;
                        ErroHelper.Registrar(pgex, "classTblUsuarioSimples.alterarTransacional (40001)");
                        return false;
                    }
                }
            }

            return false;
        }

        // Alteracao em uma transacao serializable.
        private bool ExecutarAlteracaoSerializavel(
            GetSetManagement.GetSetGlobal elementList,
            string emailPuro,
            bool ehFornecedor,
            string chaveAtual,
            out string loginGravado,
            out ResultadoUnicidadeUsuario resultado)
        {
            loginGravado = "";
            resultado = ResultadoUnicidadeUsuario.Falha;

            // Both UPDATEs also match on the logged company. An id from another company therefore
            // updates no row, and the exactly-one check rolls back.
            string query_alterarPessoa =
                " UPDATE pessoa SET pessoa_nome = @pessoa_nome, pessoa_sobrenome = @pessoa_sobrenome, pessoa_email = @pessoa_email " +
                "WHERE fk_pessoa_id_login_password = @fk_pessoa_id_login_password AND pessoa_id_empresa = @idEmpresaLogada; ";

            string query_alterarLoginPassword =
                "UPDATE login_password SET lp_login = @lp_login, lp_password = @lp_password, " +
                "lp_fk_id_grupo_acesso = @lp_fk_id_grupo_acesso, " +
                "lp_fk_id_area_acesso = @lp_fk_id_area_acesso, lp_fk_id_posto_acesso = @lp_fk_id_posto_acesso " +
                "WHERE id_login_password = @id_login_password AND lp_fk_id_company = @idEmpresaLogada;";

            NpgsqlConnection conexao = mConexion.getConexionPostgreSQL();
            NpgsqlTransaction transacao = null;
            bool confirmado = false;

            try
            {
                transacao = conexao.BeginTransaction(System.Data.IsolationLevel.Serializable);

                string loginResolvido;
                ResultadoUnicidadeUsuario resolucao;
                // Passes the account's own id so its current email and login are not counted as
                // duplicates of themselves. For a supplier, chaveAtual lets the login keep its key
                // while that login is still free.
                if (!ResolverLoginNaTransacao(
                        conexao, transacao, elementList.id_login_password, emailPuro,
                        ehFornecedor, chaveAtual, out loginResolvido, out resolucao))
                {
                    resultado = resolucao;
                    transacao.Rollback();
                    return false;
                }

                elementList.lp_login = loginResolvido;

                NpgsqlCommand cmdPessoa = new NpgsqlCommand(query_alterarPessoa, conexao, transacao)
                {
                    Parameters =
                    {
                        new NpgsqlParameter("@fk_pessoa_id_login_password", elementList.id_login_password)
                    }
                };
                cmdPessoa.Parameters.AddWithValue("@idEmpresaLogada", GlobalVariables.id_empresaUsuarioLogado);
                cmdPessoa.Parameters.Add(new NpgsqlParameter("@pessoa_nome", elementList.pessoa_nome));
                cmdPessoa.Parameters.Add(new NpgsqlParameter("@pessoa_sobrenome", elementList.pessoa_sobrenome));
                cmdPessoa.Parameters.Add(new NpgsqlParameter("@pessoa_email", elementList.pessoa_email));

                // Zero rows means this account has no pessoa in the logged company, and several
                // rows means duplicates exist; both cases throw and roll back.
                int filasPessoa = cmdPessoa.ExecuteNonQuery();
                if (filasPessoa != 1)
                {
                    throw new InvalidOperationException(
                        "El UPDATE de pessoa afecto " + filasPessoa +
                        " linea(s); se esperaba exactamente 1.");
                }

                // The login written is loginResolvido, not whatever lp_login the caller passed in.
                // Password, group, area and post come from the object as given.
                NpgsqlCommand cmdLogin = new NpgsqlCommand(query_alterarLoginPassword, conexao, transacao)
                {
                    Parameters =
                    {
                        new NpgsqlParameter("@lp_login", loginResolvido),
                        new NpgsqlParameter("@lp_password", elementList.lp_password),
                        new NpgsqlParameter("@lp_fk_id_grupo_acesso", elementList.lp_fk_id_grupo_acesso),
                        new NpgsqlParameter("@lp_fk_id_area_acesso", elementList.lp_fk_id_area_acesso),
                        new NpgsqlParameter("@lp_fk_id_posto_acesso", elementList.lp_fk_id_posto_acesso),
                        new NpgsqlParameter("@id_login_password", elementList.id_login_password)
                    }
                };
                cmdLogin.Parameters.AddWithValue("@idEmpresaLogada", GlobalVariables.id_empresaUsuarioLogado);

                // A login_password row outside the logged company, or a missing one, gives 0 rows
                // and undoes the pessoa update made just before.
                int filasLogin = cmdLogin.ExecuteNonQuery();
                if (filasLogin != 1)
                {
                    throw new InvalidOperationException(
                        "El UPDATE de login_password afecto " + filasLogin +
                        " linea(s); se esperaba exactamente 1.");
                }

                // Commit covers both UPDATEs together; the outputs are filled only after it
                // succeeds.
                transacao.Commit();
                loginGravado = loginResolvido;
                resultado = ResultadoUnicidadeUsuario.Sucesso;
                confirmado = true;
                return true;
            }
            catch (PostgresException pgex) when (pgex.SqlState == "40001")
            {
                // Mismo corte serializable que agregarTransacional.
                if (transacao != null) { try { transacao.Rollback(); } catch { } }
                throw;
            }
            catch (Exception ex)
            {
                if (transacao != null) { try { transacao.Rollback(); } catch { } }
                resultado = ResultadoUnicidadeUsuario.Falha;
                ErroHelper.Registrar(ex, "classTblUsuarioSimples.ExecutarAlteracaoSerializavel");
                return false;
            }
            finally
            {
                // Closes the connection on success, on every caught failure and on the rethrown
                // 40001.
                mConexion.closeConexionPostgreSQL();
            }
        }

        //Function Inserir
        public bool agregar(GetSetManagement.GetSetGlobal elementList)
        {
            // Creates an account without a transaction: each step is its own statement, so a
            // failure after the INSERT leaves the login_password row in place. This method
            // performs no uniqueness check.
            int lp_exclu = 0; // can excluded
            int lp_ativ = 1; // can ative
            int lp_tipo_usuario = 2; // Type employee
            string query_login_password = "INSERT INTO login_password ( lp_login, lp_password, lp_ativar, lp_excluir, lp_tipo_usuario, lp_fk_id_grupo_acesso, lp_fk_id_area_acesso, lp_fk_id_posto_acesso, lp_fk_id_company ) " +
                                   " VALUES ( @lp_login, @lp_password, @lp_ativar, @lp_excluir, @lp_tipo_usuario, @lp_fk_id_grupo_acesso, @lp_fk_id_area_acesso, @lp_fk_id_posto_acesso, @lp_fk_id_company) RETURNING id_login_password; ";

            NpgsqlCommand cmd_login_password = new NpgsqlCommand(query_login_password, mConexion.getConexionPostgreSQL());
            cmd_login_password.Parameters.Add(new NpgsqlParameter("@lp_login", elementList.lp_login));
            cmd_login_password.Parameters.Add(new NpgsqlParameter("@lp_password", elementList.lp_password));
            cmd_login_password.Parameters.Add(new NpgsqlParameter("@lp_ativar", lp_ativ));
            cmd_login_password.Parameters.Add(new NpgsqlParameter("@lp_excluir", lp_exclu));
            cmd_login_password.Parameters.Add(new NpgsqlParameter("@lp_tipo_usuario", lp_tipo_usuario));
            cmd_login_password.Parameters.Add(new NpgsqlParameter("@lp_fk_id_grupo_acesso", elementList.lp_fk_id_grupo_acesso));
            cmd_login_password.Parameters.Add(new NpgsqlParameter("@lp_fk_id_area_acesso", elementList.lp_fk_id_area_acesso));
            cmd_login_password.Parameters.Add(new NpgsqlParameter("@lp_fk_id_posto_acesso", elementList.lp_fk_id_posto_acesso));
            cmd_login_password.Parameters.Add(new NpgsqlParameter("@lp_fk_id_company", GlobalVariables.id_empresaUsuarioLogado));

            // The returned id becomes the pessoa link used by the three calls below.
            int idLastLPa = Convert.ToInt32(cmd_login_password.ExecuteScalar());
            elementList.fk_pessoa_id_login_password = idLastLPa;

            // Order matters. Duplicates are removed first so the pessoa UPDATE in
            // alterarCadastroInicialPessoa touches a single row, and only then is the
            // login_empresa link added.
            removerPessoaDuplicada(idLastLPa);
            alterarCadastroInicialPessoa(elementList);
            agregarLoginEmpresa(elementList, idLastLPa);
            mConexion.closeConexionPostgreSQL();
            // Success reflects only the id from the INSERT; the results of the three later steps
            // are not examined.
            return idLastLPa > 0;
        }



        // ANCHOR: [alterarPessoa]
        // NOTE: [ALTER (PESSOA)]
        //Function Alterar
        public int[] alterarPessoa(GetSetManagement.GetSetGlobal elementList)
        {
            // Index 0 holds 1 when at least one pessoa row changed, otherwise 0. Index 1 is never
            // set and stays 0.
            int[] vetor = new int[2];
            int numRows = 0;

            // Filters by company as well as by account, so an account of another company yields 0.
            string query_alterarPessoa = " UPDATE pessoa SET pessoa_nome = @pessoa_nome, pessoa_sobrenome = @pessoa_sobrenome, pessoa_email = @pessoa_email WHERE fk_pessoa_id_login_password = @fk_pessoa_id_login_password AND pessoa_id_empresa = @idEmpresaLogada; ";

            // PARAMETERS
            NpgsqlCommand cmd_alterarPessoa = new NpgsqlCommand(query_alterarPessoa, mConexion.getConexionPostgreSQL());
            cmd_alterarPessoa.Parameters.Add(new NpgsqlParameter("@fk_pessoa_id_login_password", elementList.id_login_password));
            cmd_alterarPessoa.Parameters.Add(new NpgsqlParameter("@pessoa_nome", elementList.pessoa_nome));
            cmd_alterarPessoa.Parameters.Add(new NpgsqlParameter("@pessoa_sobrenome", elementList.pessoa_sobrenome));
            cmd_alterarPessoa.Parameters.Add(new NpgsqlParameter("@pessoa_email", elementList.pessoa_email));
            cmd_alterarPessoa.Parameters.AddWithValue("@idEmpresaLogada", GlobalVariables.id_empresaUsuarioLogado);

            // There is no try block, so a database exception here reaches the caller.
            numRows = cmd_alterarPessoa.ExecuteNonQuery();

            vetor[0] = numRows > 0 ? 1 : 0;
            mConexion.closeConexionPostgreSQL();

            return vetor;
        }

        // ANCHOR: [alterarLoginPassword]
        // NOTE: [ALTER (LOGIN_PASSWORD)]
        //Function Alterar
        public int[] alterarLoginPassword(GetSetManagement.GetSetGlobal elementList)
        {
            // Same int[2] shape as alterarPessoa: index 0 is 1 if any row changed, and index 1
            // stays 0.
            int[] vetor = new int[2];

            NpgsqlCommand cmdAlterarLP = new NpgsqlCommand(
                "UPDATE login_password SET lp_login = @lp_login, lp_password = @lp_password, lp_fk_id_grupo_acesso = @lp_fk_id_grupo_acesso, lp_fk_id_area_acesso = @lp_fk_id_area_acesso, lp_fk_id_posto_acesso = @lp_fk_id_posto_acesso WHERE id_login_password = @id_login_password AND lp_fk_id_company = @idEmpresaLogada;",
                mConexion.getConexionPostgreSQL());
            cmdAlterarLP.Parameters.Add(new NpgsqlParameter("@lp_login", elementList.lp_login));
            cmdAlterarLP.Parameters.Add(new NpgsqlParameter("@lp_password", elementList.lp_password));
            cmdAlterarLP.Parameters.Add(new NpgsqlParameter("@lp_fk_id_grupo_acesso", elementList.lp_fk_id_grupo_acesso));
            cmdAlterarLP.Parameters.Add(new NpgsqlParameter("@lp_fk_id_area_acesso", elementList.lp_fk_id_area_acesso));
            cmdAlterarLP.Parameters.Add(new NpgsqlParameter("@lp_fk_id_posto_acesso", elementList.lp_fk_id_posto_acesso));
            cmdAlterarLP.Parameters.Add(new NpgsqlParameter("@id_login_password", elementList.id_login_password));
            cmdAlterarLP.Parameters.AddWithValue("@idEmpresaLogada", GlobalVariables.id_empresaUsuarioLogado);

            try
            {
                // Opens the connection only when its State is Closed, so a connection already open
                // is reused.
                if (mConexion.getConexionPostgreSQL().State == ConnectionState.Closed)
                    mConexion.getConexionPostgreSQL().Open();
                int numRow = cmdAlterarLP.ExecuteNonQuery();
                vetor[0] = numRow > 0 ? 1 : 0;
            }
            catch (Exception ex)
            {
                // The error is shown through ErroHelper.Mostrar and reported as 0 in index 0; the
                // finally closes the connection either way.
                ErroHelper.Mostrar(ex, "Erro ao atualizar");
                vetor[0] = 0;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return vetor;
        }

        // NOTE: [ALTER (PESSOA) — cadastro inicial durante criacao]
        public int[] alterarCadastroInicialPessoa(GetSetManagement.GetSetGlobal elementList)
        {
            // Same int[2] shape as alterarPessoa, with index 1 set to 0 explicitly.
            int[] vetor = new int[2];

            // Fixed flags for a person just created: not excluded (0) and active (1).
            const int lp_excluir_ativo = 0;
            const int lp_ativa_ativo = 1;

            // The WHERE matches on fk_pessoa_id_login_password alone, with no company condition.
            // The statement sets pessoa_id_empresa to the logged company and records the logged
            // user plus the date and hour from getServerTime.
            string query_alterarPessoa =
                " UPDATE pessoa SET pessoa_nome = @pessoa_nome, pessoa_sobrenome = @pessoa_sobrenome, pessoa_email = @pessoa_email, " +
                "pessoa_data = @pessoa_data, pessoa_hora = @pessoa_hora, pessoa_id_login_senha = @pessoa_id_login_senha, " +
                "pessoa_id_empresa = @pessoa_id_empresa, pessoa_ativar = @pessoa_ativar, pessoa_excluir = @pessoa_excluir " +
                "WHERE fk_pessoa_id_login_password = @fk_pessoa_id_login_password; ";

            NpgsqlCommand cmdAlterarPessoa = new NpgsqlCommand(query_alterarPessoa, mConexion.getConexionPostgreSQL());
            // Uses fk_pessoa_id_login_password, which agregar fills from the INSERT, not
            // id_login_password.
            cmdAlterarPessoa.Parameters.Add(new NpgsqlParameter("@fk_pessoa_id_login_password", elementList.fk_pessoa_id_login_password));
            cmdAlterarPessoa.Parameters.Add(new NpgsqlParameter("@pessoa_nome", elementList.pessoa_nome));
            cmdAlterarPessoa.Parameters.Add(new NpgsqlParameter("@pessoa_sobrenome", elementList.pessoa_sobrenome));
            cmdAlterarPessoa.Parameters.Add(new NpgsqlParameter("@pessoa_email", elementList.pessoa_email));
            cmdAlterarPessoa.Parameters.Add(new NpgsqlParameter("@pessoa_data", Convert.ToDateTime(getServerTime.GetLocalData())));
            cmdAlterarPessoa.Parameters.Add(new NpgsqlParameter("@pessoa_hora", getServerTime.GetLocalHora()));
            cmdAlterarPessoa.Parameters.Add(new NpgsqlParameter("@pessoa_id_login_senha", GlobalVariables.idUsuarioLogado));
            cmdAlterarPessoa.Parameters.Add(new NpgsqlParameter("@pessoa_id_empresa", GlobalVariables.id_empresaUsuarioLogado));
            cmdAlterarPessoa.Parameters.Add(new NpgsqlParameter("@pessoa_ativar", lp_ativa_ativo));
            // The object cast only boxes the constant; the value sent is 0.
            cmdAlterarPessoa.Parameters.Add(new NpgsqlParameter("@pessoa_excluir", (object)lp_excluir_ativo));

            // The connection is not closed here; within agregar, the following agregarLoginEmpresa
            // call closes it.
            int numRows = cmdAlterarPessoa.ExecuteNonQuery();
            vetor[0] = numRows > 0 ? 1 : 0;
            vetor[1] = 0; // no longer used (login_empresa is handled by agregarLoginEmpresa)
            return vetor;
        }
        public bool agregarLoginEmpresa(GetSetManagement.GetSetGlobal elementList, int idLastLPa)
        {
            // Links the account to the logged company, active 1 and excluded 0, dated with
            // getServerTime. Returns true when the insert added a row and closes the connection
            // afterwards.
            int idLPA = idLastLPa;

            int lp_exclu = 0; // can excluded
            int lp_ativ = 1; // can ative

            string query_agregarLoginEmpresa = "INSERT INTO login_empresa " +
                                               "(logemp_data, logemp_hora, logemp_ativar, logemp_excluir, logemp_fk_id_login_password, logemp_fk_id_empresa) " +
                                               "VALUES (@logemp_data, @logemp_hora, @logemp_ativar, @logemp_excluir, @logemp_fk_id_login_password, @logemp_fk_id_empresa);";

            NpgsqlCommand cmd_agregarLoginEmpresa = new NpgsqlCommand(query_agregarLoginEmpresa, mConexion.getConexionPostgreSQL());
            cmd_agregarLoginEmpresa.Parameters.Add(new NpgsqlParameter("@logemp_data", Convert.ToDateTime(getServerTime.GetLocalData())));
            cmd_agregarLoginEmpresa.Parameters.Add(new NpgsqlParameter("@logemp_hora", getServerTime.GetLocalHora()));
            cmd_agregarLoginEmpresa.Parameters.Add(new NpgsqlParameter("@logemp_ativar", lp_ativ));
            cmd_agregarLoginEmpresa.Parameters.Add(new NpgsqlParameter("@logemp_excluir", lp_exclu));
            cmd_agregarLoginEmpresa.Parameters.Add(new NpgsqlParameter("@logemp_fk_id_login_password", idLPA));
            cmd_agregarLoginEmpresa.Parameters.Add(new NpgsqlParameter("@logemp_fk_id_empresa", GlobalVariables.id_empresaUsuarioLogado));

            int qnt_atualizada = Convert.ToInt32(cmd_agregarLoginEmpresa.ExecuteNonQuery());
            mConexion.closeConexionPostgreSQL();
            return qnt_atualizada > 0;
        }

        // ANCHOR: [verificaDuplicadoLogin]
        //Function verificar se esta cadastrado
        public bool fa_verificaDuplicadoLogin(int id, string valor)
        {
            bool rows_afected = false;
            NpgsqlCommand cmd;

            // With id 0 the count covers every company. With a nonzero id it skips that account
            // and looks only within the logged company. Example: login "joao" held in another
            // company is a duplicate for id 0 but not for id 5.
            if (id == 0)
            {
                cmd = new NpgsqlCommand("SELECT COUNT(*) FROM login_password WHERE f_norm_texto(lp_login) = f_norm_texto(@valor)", mConexion.getConexionPostgreSQL());
                cmd.Parameters.Add(new NpgsqlParameter("@valor", valor));
                cmd.Parameters.Add(new NpgsqlParameter("@idEmpresa", GlobalVariables.id_empresaUsuarioLogado));
            }
            else
            {
                cmd = new NpgsqlCommand("SELECT COUNT(*) FROM login_password WHERE f_norm_texto(lp_login) = f_norm_texto(@valor) and id_login_password != @id AND lp_fk_id_company = @idEmpresa", mConexion.getConexionPostgreSQL());
                cmd.Parameters.Add(new NpgsqlParameter("@id", id));
                cmd.Parameters.Add(new NpgsqlParameter("@valor", valor));
                cmd.Parameters.Add(new NpgsqlParameter("@idEmpresa", GlobalVariables.id_empresaUsuarioLogado));
            }

            try
            {
                // Any count above zero means a duplicate. A database error is shown and the method
                // returns false, the same as finding no duplicate.
                if (Convert.ToInt32(cmd.ExecuteScalar()) > 0)
                    rows_afected = true;
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao verificar valor no banco de dados");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return rows_afected;
        }

        // ANCHOR: [verificaDuplicadoEmail]
        //Function verificar se esta cadastrado
        public bool fa_verificaDuplicadoEmail(int id, string valor)
        {
            bool rows_afected = false;
            NpgsqlCommand cmd;

            // Same rule as fa_verificaDuplicadoLogin, applied to pessoa emails. Id 0 searches
            // every company, and a nonzero id skips that account and stays within
            // pessoa_id_empresa of the logged company.
            if (id == 0)
            {
                cmd = new NpgsqlCommand("SELECT COUNT(*) FROM pessoa WHERE f_norm_texto(pessoa_email) = f_norm_texto(@valor)", mConexion.getConexionPostgreSQL());
                cmd.Parameters.Add(new NpgsqlParameter("@valor", valor));
                cmd.Parameters.Add(new NpgsqlParameter("@idEmpresa", GlobalVariables.id_empresaUsuarioLogado));
            }
            else
            {
                cmd = new NpgsqlCommand("SELECT COUNT(*) FROM pessoa WHERE f_norm_texto(pessoa_email) = f_norm_texto(@valor) AND fk_pessoa_id_login_password != @id AND pessoa_id_empresa = @idEmpresa", mConexion.getConexionPostgreSQL());
                cmd.Parameters.Add(new NpgsqlParameter("@id", id));
                cmd.Parameters.Add(new NpgsqlParameter("@valor", valor));
                cmd.Parameters.Add(new NpgsqlParameter("@idEmpresa", GlobalVariables.id_empresaUsuarioLogado));
            }

            try
            {
                // A database error is shown and leaves false, the same result as a free email.
                if (Convert.ToInt32(cmd.ExecuteScalar()) > 0)
                    rows_afected = true;
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao verificar valor no banco de dados 1");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return rows_afected;
        }

        // ANCHOR: [f_EhUsuarioAdministrador] — NOTE: [SEGURANCA]
        // Devuelve true si el id_login_password es un usuario administrador de la empresa logada.
        // Usado como defensa profunda: el bloqueo en pantalla es el principal, pero las funciones
        // de ejecución crítica (excluir/excluir permanente) verifican también aquí;
        // así no se puede evitar por llamada direta.
        public bool f_EhUsuarioAdministrador(int id_login_password)
        {
            bool ehAdmin = false;
            // An account counts as administrator when it belongs to the logged company and
            // lp_is_administrador is 1, with NULL read as 0. An id from another company yields
            // false.
            string query = "SELECT COUNT(*) FROM login_password " +
                           "WHERE id_login_password = @id AND lp_fk_id_company = @idEmpresaLogada " +
                           "AND COALESCE(lp_is_administrador, 0) = 1";

            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(query, mConexion.getConexionPostgreSQL());
                cmd.Parameters.Add(new NpgsqlParameter("@id", id_login_password));
                cmd.Parameters.AddWithValue("@idEmpresaLogada", GlobalVariables.id_empresaUsuarioLogado);
                ehAdmin = Convert.ToInt32(cmd.ExecuteScalar()) > 0;
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao verificar usuario administrador");
                // En caso de error asumimos true (bloqueo defensivo).
                ehAdmin = true;
            }
            finally
            {
                // Closes the shared connection, so callers such as excluir obtain it again after
                // this check.
                mConexion.closeConexionPostgreSQL();
            }

            return ehAdmin;
        }

        //Function excluir
        public bool excluir(int id_login_password)
        {
            // Soft delete: sets lp_excluir to 1 on the account and logemp_excluir to 1 on its
            // company links. The rows stay in place and recuperarExcluidoUsuario can revert them.
            int lp_exclu = 1; // can excluded
            bool modified_lines = false;

            // BLOQUEO defensa profunda: nadie (ni por pantalla ni por llamada directa) puede excluir un administrador.
            if (f_EhUsuarioAdministrador(id_login_password))
            {
                // The guard runs before any write. It also refuses when the admin check itself
                // fails, because f_EhUsuarioAdministrador returns true on error.
                MessageBox.Show(LanguageManager.T("mb_ff53eacd8c"), "SIA", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            // Both UPDATEs are limited to the logged company, so an id from another company
            // changes nothing and the method returns false.
            string query = " UPDATE login_password SET lp_excluir = @excluir WHERE id_login_password = @id_login_password AND lp_fk_id_company = @idEmpresa";
            string query_login_empresa = " UPDATE login_empresa SET logemp_excluir = @excluir WHERE logemp_fk_id_login_password = @id_login_password AND logemp_fk_id_empresa = @idEmpresa";
            // As duas alteracoes na mesma transacao.
            NpgsqlConnection conn = mConexion.getConexionPostgreSQL();
            NpgsqlTransaction tx = null;
            try
            {
                tx = conn.BeginTransaction();
                
                NpgsqlCommand cmd = new NpgsqlCommand(query, conn, tx);
                cmd.Parameters.Add(new NpgsqlParameter("@excluir", lp_exclu));
                cmd.Parameters.Add(new NpgsqlParameter("@id_login_password", id_login_password));
                cmd.Parameters.Add(new NpgsqlParameter("@idEmpresa", GlobalVariables.id_empresaUsuarioLogado));
                int modified_login_password = cmd.ExecuteNonQuery();

                NpgsqlCommand cmd_le = new NpgsqlCommand(query_login_empresa, conn, tx);
                cmd_le.Parameters.Add(new NpgsqlParameter("@excluir", lp_exclu));
                cmd_le.Parameters.Add(new NpgsqlParameter("@id_login_password", id_login_password));
                cmd_le.Parameters.Add(new NpgsqlParameter("@idEmpresa", GlobalVariables.id_empresaUsuarioLogado));
                cmd_le.ExecuteNonQuery();
                
                tx.Commit();
                
                // The result counts only login_password rows; an account without a login_empresa
                // row still returns true.
                modified_lines = modified_login_password > 0;
            }
            catch (Exception ex)
            {
                // Rollback errors are swallowed so the original error is the one shown.
                if (tx != null) { try { tx.Rollback(); } catch { } }
                ErroHelper.Mostrar(ex, "Erro al excluir usuario");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            
            return modified_lines;
        }

        //Function ConsultarUsuario
        public GetSetManagement.GetSetGlobal consultarUsuarioPorId(int idUsuario)
        {
            GetSetGlobal usuario = null;
            // Returns the id, login and flags only when the account belongs to the logged company;
            // any other id, or a database error, gives null. No condition on the excluded flag
            // exists, so soft-deleted accounts are returned too.
            string query = "SELECT\n" +
                                  "login_password.id_login_password,\n" +
                                  "login_password.lp_login,\n" +
                                  "login_password.lp_ativar,\n" +
                                  "login_password.lp_excluir\n" +
                                 "FROM login_password\n" +
                                "WHERE login_password.id_login_password = @id\n" +
                                  "AND login_password.lp_fk_id_company = @idEmpresa";

            NpgsqlDataReader mResul = null;

            try
            {
                NpgsqlCommand comando = new NpgsqlCommand(query);
                comando.Connection = this.mConexion.getConexionPostgreSQL();
                comando.Parameters.AddWithValue("@id", idUsuario);
                comando.Parameters.AddWithValue("@idEmpresa", GlobalVariables.id_empresaUsuarioLogado);
                mResul = comando.ExecuteReader(CommandBehavior.Default);

                if (mResul.Read())
                {
                    usuario = new GetSetManagement.GetSetGlobal();
                    usuario.id_login_password = mResul.GetInt32(mResul.GetOrdinal("id_login_password"));
                    // A NULL login becomes an empty string, while lp_ativar and lp_excluir are
                    // read directly as integers.
                    usuario.lp_login = mResul.IsDBNull(mResul.GetOrdinal("lp_login")) ? "" : mResul.GetString(mResul.GetOrdinal("lp_login"));
                    usuario.lp_ativar = mResul.GetInt32(mResul.GetOrdinal("lp_ativar"));
                    usuario.lp_excluir = mResul.GetInt32(mResul.GetOrdinal("lp_excluir"));
                }

                mResul.Close();
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao consultar usuario");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return usuario;
        }

        public bool fa_VerificaDuplicadoLoginAtivo(int idUsuarioIgnorar, string loginUsuario)
        {
            bool resultado = false;

            // A verificacao considera todas as empresas e apenas contas nao excluidas.
            string query = "SELECT COUNT(*)\n" +
                          "FROM login_password\n" +
                          "WHERE f_norm_texto(login_password.lp_login) = f_norm_texto(@login)\n" +
                          "  AND login_password.lp_excluir = 0";

            // A positive id excludes that account from the count, for example the account being
            // edited, which already holds the login.
            if (idUsuarioIgnorar > 0)
            {
                query += " AND login_password.id_login_password != @idIgnorar";
            }

            try
            {
                NpgsqlCommand comando = new NpgsqlCommand(query);
                comando.Connection = this.mConexion.getConexionPostgreSQL();
                comando.Parameters.AddWithValue("@login", loginUsuario);
                comando.Parameters.AddWithValue("@idEmpresa", GlobalVariables.id_empresaUsuarioLogado);               
                if (idUsuarioIgnorar > 0)
                {
                    comando.Parameters.AddWithValue("@idIgnorar", idUsuarioIgnorar);
                }

                // Any count above zero means another account that is not excluded already uses the
                // login.
                resultado = Convert.ToInt32(comando.ExecuteScalar()) > 0;
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao verificar duplicidade de login");
                // On a database error the method returns true, so a failed check reports the login
                // as taken.
                resultado = true;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return resultado;
        }

        //Function RecuperarExcluido
        public bool recuperarExcluidoUsuario(int idUsuario)
        {
            // Clears the excluded flags and leaves the login unchanged.
            return f_RecuperarExcluidoUsuarioInterno(idUsuario, null);
        }

        // <summary>
        // Recupera o usuario excluido gravando um novo login.
        // </summary>
        // <param name="idUsuario">Id do usuario.</param>
        // <param name="novoLogin">Novo login da conta.</param>
        public bool recuperarExcluidoComNovoLoginUsuario(int idUsuario, string novoLogin)
        {
            return f_RecuperarExcluidoUsuarioInterno(idUsuario, novoLogin);
        }

        private bool f_RecuperarExcluidoUsuarioInterno(int idUsuario, string novoLogin)
        {
            bool resultado = false;

            // A non-null novoLogin adds lp_login to the same UPDATE, while null leaves the login
            // as it is. Example: novoLogin "ana2" gives SET lp_excluir = 0, lp_login = @novoLogin.
            string query = " UPDATE login_password SET lp_excluir = 0 " +
                                (novoLogin != null ? ", lp_login = @novoLogin " : "") +
                                "WHERE id_login_password = @id AND lp_fk_id_company = @idEmpresa";

            // Also clears logemp_excluir on every link between this account and the logged
            // company.
            string queryEmpresa = " UPDATE login_empresa SET logemp_excluir = 0 WHERE logemp_fk_id_login_password = @id AND logemp_fk_id_empresa = @idEmpresa";
            // As duas alteracoes na mesma transacao.
            NpgsqlConnection conn = mConexion.getConexionPostgreSQL();
            NpgsqlTransaction tx = null;
            try
            {
                tx = conn.BeginTransaction();
                
                NpgsqlCommand comando = new NpgsqlCommand(query, conn, tx);
                if (novoLogin != null)
                {
                    comando.Parameters.AddWithValue("@novoLogin", novoLogin);
                }
                comando.Parameters.AddWithValue("@id", idUsuario);
                comando.Parameters.AddWithValue("@idEmpresa", GlobalVariables.id_empresaUsuarioLogado);
                int linhasLogin = comando.ExecuteNonQuery();

                NpgsqlCommand comandoEmpresa = new NpgsqlCommand(queryEmpresa, conn, tx);
                comandoEmpresa.Parameters.AddWithValue("@id", idUsuario);
                comandoEmpresa.Parameters.AddWithValue("@idEmpresa", GlobalVariables.id_empresaUsuarioLogado);
                comandoEmpresa.ExecuteNonQuery();
                
                tx.Commit();
                
                // Success depends only on the login_password row, which matches just when the
                // account belongs to the logged company.
                resultado = linhasLogin > 0;
            }
            catch (Exception ex)
            {
                if (tx != null) { try { tx.Rollback(); } catch { } }
                ErroHelper.Mostrar(ex, "Erro ao recuperar usuario excluido");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return resultado;
        }



        //Function excluirPermanente_ (procedure DeleteUser)
        public bool excluirPermanente_(int id)
        {
            // Permanent deletion through the database procedure DeleteUser. It runs only after the
            // administrator guard and a company check through consultarUsuarioPorId.
            bool resultado = false;
            NpgsqlConnection conexao = null;

            // BLOQUEO defensa profunda: nadie puede hacer exclusión definitiva sobre un administrador.
            if (f_EhUsuarioAdministrador(id))
            {
                MessageBox.Show(LanguageManager.T("mb_ff53eacd8c"), "SIA", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            // Somente usuarios da empresa logada.
            if (consultarUsuarioPorId(id) == null)
            {
                // Null means the account was not found in the logged company, or the lookup
                // failed; nothing is deleted.
                return false;
            }

            try
            {
                conexao = mConexion.getConexionPostgreSQL();
                using (NpgsqlCommand cmd = new NpgsqlCommand("DeleteUser", conexao))
                {
                    // Runs DeleteUser by name with the single user_id parameter; what it removes
                    // is defined in the database.
                    cmd.CommandType = CommandType.StoredProcedure;

                    // PARAMETROS
                    cmd.Parameters.AddWithValue("user_id", id);

                    // EXECUCAO
                    cmd.ExecuteNonQuery();
                    // True means the call raised no error, not that any row was deleted.
                    resultado = true;
                }
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao excluir usuário permanentemente");
                resultado = false;
            }
            finally
            {
                if (conexao != null)
                {
                    // Closes the connection object directly instead of through mConexion.
                    conexao.Close();
                }
            }

            return resultado;
        }

        // Exclusao definitiva com guarda de vinculos.
        public LANLENOR.Class.ResultadoExclusaoPermanente excluirPermanenteComGuardaVinculosUsuario(
            int id, System.Collections.Generic.IReadOnlyList<LANLENOR.Class.VinculoInternoDef> mapaVinculos)
        {
            // BLOQUEO defensa profunda ANTES de cualquier borrado: la función tiene sus propias transacciones.
            if (f_EhUsuarioAdministrador(id))
            {
                // The guard runs before the delegated deletion, which manages its own
                // transactions.
                MessageBox.Show(LanguageManager.T("mb_ff53eacd8c"), "SIA", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return new LANLENOR.Class.ResultadoExclusaoPermanente { Status = LANLENOR.Class.StatusExclusaoPermanente.NadaExcluido };
            }
            if (consultarUsuarioPorId(id) == null)
            {
                // An id from another company, or a failed lookup, returns NadaExcluido with no
                // further database work.
                return new LANLENOR.Class.ResultadoExclusaoPermanente { Status = LANLENOR.Class.StatusExclusaoPermanente.NadaExcluido };
            }
            // Hands complexClass the parent table, its key column, the id, the caller's link map
            // and the fixed child-table list _associacoesExclusaoUsuario. The returned status
            // comes from there.
            return new LANLENOR.Class.complexClass().excluirPermanenteComGuardaVinculos(
                "login_password", "id_login_password", id,
                mapaVinculos, _associacoesExclusaoUsuario);
        }

        //Function excluirPermanente
        public bool excluirPermanente(int id)
        {
            bool resultado = false;
            NpgsqlConnection conexao = null;
            NpgsqlTransaction transacao = null;

            // BLOQUEO defensa profunda: nadie puede hacer exclusión definitiva sobre un administrador.
            if (f_EhUsuarioAdministrador(id))
            {
                MessageBox.Show(LanguageManager.T("mb_ff53eacd8c"), "SIA", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            try
            {
                conexao = mConexion.getConexionPostgreSQL();
                // The ownership check and all deletes share one transaction, so an error in any
                // delete undoes the earlier ones.
                transacao = conexao.BeginTransaction();

                // Somente usuarios da empresa logada.
                using (NpgsqlCommand cmd0 = new NpgsqlCommand("SELECT COUNT(*) FROM login_password WHERE id_login_password = @userId AND lp_fk_id_company = @idEmpresa", conexao))
                {
                    cmd0.Parameters.AddWithValue("@userId", id);
                    cmd0.Parameters.AddWithValue("@idEmpresa", GlobalVariables.id_empresaUsuarioLogado);
                    cmd0.Transaction = transacao;
                    // A count of zero means the account is not in the logged company. The method
                    // rolls back and returns false, and the finally still closes the connection.
                    if (Convert.ToInt32(cmd0.ExecuteScalar()) == 0)
                    {
                        transacao.Rollback();
                        return false;
                    }
                }

                // Delete from login_password_reset_senha
                using (NpgsqlCommand cmd1 = new NpgsqlCommand("DELETE FROM login_password_reset_senha WHERE lprs_fk_id_login_password = @userId", conexao))
                {
                    // Child rows go first: reset records, company links and pessoa rows keyed by
                    // this id, then the account itself. This is the same order as
                    // _associacoesExclusaoUsuario.
                    cmd1.Parameters.AddWithValue("@userId", id);
                    cmd1.Transaction = transacao;
                    cmd1.ExecuteNonQuery();
                }

                // Delete from login_empresa
                using (NpgsqlCommand cmd2 = new NpgsqlCommand("DELETE FROM login_empresa WHERE logemp_fk_id_login_password = @userId", conexao))
                {
                    cmd2.Parameters.AddWithValue("@userId", id);
                    cmd2.Transaction = transacao;
                    cmd2.ExecuteNonQuery();
                }

                // Delete from pessoa
                using (NpgsqlCommand cmd4 = new NpgsqlCommand("DELETE FROM pessoa WHERE fk_pessoa_id_login_password = @userId", conexao))
                {
                    cmd4.Parameters.AddWithValue("@userId", id);
                    cmd4.Transaction = transacao;
                    cmd4.ExecuteNonQuery();
                }

                // Finally, delete from login_password
                using (NpgsqlCommand cmd5 = new NpgsqlCommand("DELETE FROM login_password WHERE id_login_password = @userId AND lp_fk_id_company = @idEmpresa", conexao))
                {
                    // Only this final delete repeats the company filter; the ownership check above
                    // already scoped the earlier deletes.
                    cmd5.Parameters.AddWithValue("@userId", id);
                    cmd5.Parameters.AddWithValue("@idEmpresa", GlobalVariables.id_empresaUsuarioLogado);
                    cmd5.Transaction = transacao;
                    cmd5.ExecuteNonQuery();
                }

                transacao.Commit();
                resultado = true;
            }
            catch (NpgsqlException ex)
            {
                // The error is shown before rolling back, and a failed rollback is shown as a
                // second message.
                ErroHelper.Mostrar(ex, "Erro ao excluir usuário");
                if (transacao != null)
                {
                    try { transacao.Rollback(); }
                    catch (NpgsqlException e) { ErroHelper.Mostrar(e, "Erro ao reverter transação"); }
                }
            }
            finally
            {
                if (conexao != null)
                {
                    conexao.Close();
                }
            }

            return resultado;
        }

        // Tabelas filhas de login_password removidas na exclusao definitiva, na ordem de remocao.
        private static readonly LANLENOR.Class.AssociacaoExclusaoDef[] _associacoesExclusaoUsuario = new[] {
            LANLENOR.Class.AssociacaoExclusaoDef.Por("login_password_reset_senha", "lprs_fk_id_login_password"),
            LANLENOR.Class.AssociacaoExclusaoDef.Por("login_empresa",              "logemp_fk_id_login_password"),
            LANLENOR.Class.AssociacaoExclusaoDef.Por("pessoa",                     "fk_pessoa_id_login_password"),
        };

        //Function Consultar
        public List<GetSetManagement.GetSetGlobal> consulta(string filtro)
        {
            // Replaces the shared list on each call, so an error leaves only the rows read during
            // this call.
            vGetSetG = new List<GetSetManagement.GetSetGlobal>();
            // Use constants for active/removed flags
            int lp_excluir = 0; // not removed
            int lp_ativar = 1; // active

            // The inner joins keep only accounts that have a grupo, a pessoa, a login_empresa link
            // to their own company, an area and a post. An account missing any of these is absent,
            // and one with two pessoa rows appears twice. The WHERE filters by company and text
            // only, so soft-deleted accounts are listed too.
            string query = "SELECT login_password.id_login_password, login_password.lp_login, login_password.lp_password, pessoa.pessoa_nome, pessoa.pessoa_sobrenome, pessoa.pessoa_email, grupo_acesso.id_grupo_acesso, grupo_acesso.ga_nome, grupo_acesso.ga_comentario, login_password.lp_tipo_usuario, area_acesso.id_area_acesso, area_acesso.aa_nome, area_acesso.aa_comentario, posto_acesso.id_posto_acesso, posto_acesso.pa_nome, posto_acesso.pa_comentario, login_password.lp_ts_salve, login_password.lp_ativar, login_password.lp_excluir, login_password.lp_fk_id_company " +
                "FROM login_password INNER JOIN grupo_acesso ON login_password.lp_fk_id_grupo_acesso = grupo_acesso.id_grupo_acesso INNER JOIN pessoa ON login_password.id_login_password = pessoa.fk_pessoa_id_login_password " +
                "INNER JOIN login_empresa ON login_password.lp_fk_id_company = login_empresa.logemp_fk_id_empresa AND login_password.id_login_password = login_empresa.logemp_fk_id_login_password " +
                "INNER JOIN area_acesso ON area_acesso.id_area_acesso = login_password.lp_fk_id_area_acesso INNER JOIN posto_acesso ON posto_acesso.id_posto_acesso = login_password.lp_fk_id_posto_acesso ";

            /* show only the users of the current empresa */

            NpgsqlDataReader mResul = null;

            try
            {
                // An empty filtro lists the whole company. Otherwise @filtro, built as %filtro%,
                // is matched with LIKE against the id as text, the login, names, email and the
                // group, area and post names. Example: "ana" becomes "%ana%" and matches
                // "Mariana", but because LIKE is case-sensitive it does not match "ANA".
                if (filtro != "")
                {
                    query = query + " WHERE " +
                    " (CAST(login_password.id_login_password AS TEXT) LIKE @filtro OR " +
                    "login_password.lp_login LIKE @filtro OR " +
                    "pessoa.pessoa_nome LIKE @filtro OR " +
                    "pessoa.pessoa_sobrenome LIKE @filtro OR " +
                    "pessoa.pessoa_email LIKE @filtro OR " +
                    "grupo_acesso.ga_nome LIKE @filtro OR " +
                    "area_acesso.aa_nome LIKE @filtro OR " +
                    "posto_acesso.pa_nome LIKE @filtro) AND login_password.lp_fk_id_company = @idEmpresa ORDER BY pessoa.pessoa_nome ASC";
                }
                else
                {
                    query = query + " WHERE " +
                    "login_password.lp_fk_id_company = @idEmpresa " +
                    "ORDER BY pessoa.pessoa_nome ASC";
                }

                NpgsqlCommand comando = new NpgsqlCommand(query);
                comando.Connection = this.mConexion.getConexionPostgreSQL();
                comando.Parameters.AddWithValue("@filtro", "%" + filtro + "%");
                comando.Parameters.AddWithValue("@idEmpresa", GlobalVariables.id_empresaUsuarioLogado);
                comando.Parameters.AddWithValue("@ativar", lp_ativar);
                comando.Parameters.AddWithValue("@excluir", lp_excluir);
                

    
                mResul = comando.ExecuteReader(CommandBehavior.Default);

                // Column ordinals are looked up once before the loop and reused for every row.
                GetSetManagement.GetSetGlobal elementList;

                // Obtener los ordinales de cada columna
                int pos_id_login_password = mResul.GetOrdinal("id_login_password");
                int pos_lp_login = mResul.GetOrdinal("lp_login");
                int pos_lp_password = mResul.GetOrdinal("lp_password");
                int pos_pessoa_nome = mResul.GetOrdinal("pessoa_nome");
                int pos_pessoa_sobrenome = mResul.GetOrdinal("pessoa_sobrenome");
                int pos_pessoa_email = mResul.GetOrdinal("pessoa_email");
                int pos_id_grupo_acesso = mResul.GetOrdinal("id_grupo_acesso");
                int pos_ga_nome = mResul.GetOrdinal("ga_nome");
                int pos_ga_comentario = mResul.GetOrdinal("ga_comentario");
                int pos_lp_tipo_usuario = mResul.GetOrdinal("lp_tipo_usuario");
                int pos_id_area_acesso = mResul.GetOrdinal("id_area_acesso");
                int pos_aa_nome = mResul.GetOrdinal("aa_nome");
                int pos_aa_comentario = mResul.GetOrdinal("aa_comentario");
                int pos_id_posto_acesso = mResul.GetOrdinal("id_posto_acesso");
                int pos_pa_nome = mResul.GetOrdinal("pa_nome");
                int pos_pa_comentario = mResul.GetOrdinal("pa_comentario");
                int pos_lp_ts_salve = mResul.GetOrdinal("lp_ts_salve");

                // Recorrer los resultados
                while (mResul.Read())
                {
                    elementList = new GetSetManagement.GetSetGlobal();
                    // GetString throws on NULL, so these columns must hold values. Only
                    // lp_ts_salve goes through GetValue and Convert.ToString.
                    elementList.id_login_password = mResul.GetInt32(pos_id_login_password);
                    elementList.lp_login = mResul.GetString(pos_lp_login);
                    elementList.lp_password = mResul.GetString(pos_lp_password);
                    elementList.pessoa_nome = mResul.GetString(pos_pessoa_nome);
                    elementList.pessoa_sobrenome = mResul.GetString(pos_pessoa_sobrenome);
                    elementList.pessoa_email = mResul.GetString(pos_pessoa_email);
                    elementList.id_grupo_acesso = mResul.GetInt32(pos_id_grupo_acesso);
                    elementList.ga_nome = mResul.GetString(pos_ga_nome);
                    elementList.ga_comentario = mResul.GetString(pos_ga_comentario);
                    elementList.lp_tipo_usuario = mResul.GetInt32(pos_lp_tipo_usuario);
                    elementList.id_area_acesso = mResul.GetInt32(pos_id_area_acesso);
                    elementList.aa_nome = mResul.GetString(pos_aa_nome);
                    elementList.aa_comentario = mResul.GetString(pos_aa_comentario);
                    elementList.id_posto_acesso = mResul.GetInt32(pos_id_posto_acesso);
                    elementList.pa_nome = mResul.GetString(pos_pa_nome);
                    elementList.pa_comentario = mResul.GetString(pos_pa_comentario);
                    elementList.lp_ts_salve = Convert.ToString(mResul.GetValue(pos_lp_ts_salve));

                    vGetSetG.Add(elementList);
                }

                mResul.Close();
            }
            catch (NpgsqlException ex)
            {
                // A database error is shown, and the rows read before it stay in vGetSetG and are
                // returned.
                ErroHelper.Mostrar(ex);
            }
            finally
            {
                // Close a conexão ao final
                mConexion.closeConexionPostgreSQL();
            }

            return vGetSetG;
        }

        // ANCHOR: [consultaUsuarioPaginado]
        // Consulta de usuarios con LIMIT/OFFSET; misma base que [consulta].

        // NOTE: [WHERE DE FILTRO Y EMPRESA — PAGINACAO]
        // El count y los datos paginados usan esta misma base.
        public string MontarWhereConsultaUsuarioSimples(string filtro)
        {
            // Used by both the count and the paged query, so both bind the same @filtro and
            // @idEmpresa and return matching totals. The company condition is present in both
            // branches.
            if (filtro != "")
            {
                return " WHERE " +
                    " (CAST(login_password.id_login_password AS TEXT) LIKE @filtro OR " +
                    " login_password.lp_login LIKE @filtro OR " +
                    " pessoa.pessoa_nome LIKE @filtro OR " +
                    " pessoa.pessoa_sobrenome LIKE @filtro OR " +
                    " pessoa.pessoa_email LIKE @filtro OR " +
                    " grupo_acesso.ga_nome LIKE @filtro OR " +
                    " area_acesso.aa_nome LIKE @filtro OR " +
                    " posto_acesso.pa_nome LIKE @filtro) " +
                    " AND login_password.lp_fk_id_company = @idEmpresa ";
            }

            return " WHERE login_password.lp_fk_id_company = @idEmpresa ";
        }

        // NOTE: [MISMOS INNER JOINS QUE consulta]
        private string MontarJoinsConsultaUsuarioSimples()
        {
            // These joins must stay identical to those in consulta, and the select list of
            // consultaUsuarioSimplesPaginadoStr depends on these table names.
            return "FROM login_password " +
                   "INNER JOIN grupo_acesso ON login_password.lp_fk_id_grupo_acesso = grupo_acesso.id_grupo_acesso " +
                   "INNER JOIN pessoa ON login_password.id_login_password = pessoa.fk_pessoa_id_login_password " +
                   "INNER JOIN login_empresa ON login_password.lp_fk_id_company = login_empresa.logemp_fk_id_empresa " +
                   "AND login_password.id_login_password = login_empresa.logemp_fk_id_login_password " +
                   "INNER JOIN area_acesso ON area_acesso.id_area_acesso = login_password.lp_fk_id_area_acesso " +
                   "INNER JOIN posto_acesso ON posto_acesso.id_posto_acesso = login_password.lp_fk_id_posto_acesso ";
        }

        // ANCHOR: [consultaUsuarioSimplesCount]
        public int consultaUsuarioSimplesCount(string filtro)
        {
            int lp_ativar = 1; // active
            int lp_excluir = 0; // nao removido
            int total = 0;

            // Mismos INNER JOINs que consulta para que el conteo coincida con la paginada.
            string query = "SELECT COUNT(*) "
            + MontarJoinsConsultaUsuarioSimples();

            // Count and page share the joins and the WHERE, so an account dropped by a join is
            // missing from both.
            query += MontarWhereConsultaUsuarioSimples(filtro);

            try
            {
                NpgsqlCommand comando = new NpgsqlCommand(query);
                comando.Connection = this.mConexion.getConexionPostgreSQL();
                comando.Parameters.AddWithValue("@filtro", "%" + filtro + "%");
                comando.Parameters.AddWithValue("@idEmpresa", GlobalVariables.id_empresaUsuarioLogado);
                comando.Parameters.AddWithValue("@ativar", lp_ativar);
                comando.Parameters.AddWithValue("@excluir", lp_excluir);
                object resultado = comando.ExecuteScalar();
                // A null or DBNull scalar leaves total at 0, and a database error also returns 0.
                if (resultado != null && resultado != DBNull.Value)
                {
                    total = Convert.ToInt32(resultado);
                }
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex);
            }
            finally
            {
                // Closes Conexion
                mConexion.closeConexionPostgreSQL();
            }

            return total;
        }

        // ANCHOR: [consultaUsuarioSimplesPaginadoStr]
        public List<GetSetManagement.GetSetGlobal> consultaUsuarioSimplesPaginadoStr(int offset, int limit, string filtro)
        {
            int lp_excluir = 0; // not removed
            int lp_ativar = 1; // active

            List<GetSetManagement.GetSetGlobal> lista = new List<GetSetManagement.GetSetGlobal>();

            // Mismo FROM/WHERE que el conteo.
            string query = "SELECT login_password.id_login_password, login_password.lp_login, login_password.lp_password, pessoa.pessoa_nome, pessoa.pessoa_sobrenome, pessoa.pessoa_email, grupo_acesso.id_grupo_acesso, grupo_acesso.ga_nome, grupo_acesso.ga_comentario, login_password.lp_tipo_usuario, area_acesso.id_area_acesso, area_acesso.aa_nome, area_acesso.aa_comentario, posto_acesso.id_posto_acesso, posto_acesso.pa_nome, posto_acesso.pa_comentario, login_password.lp_ts_salve, login_password.lp_ativar, login_password.lp_excluir, login_password.lp_fk_id_company "
            + MontarJoinsConsultaUsuarioSimples();

            query += MontarWhereConsultaUsuarioSimples(filtro);
            // Ordering by name and then by id fixes the order even among equal names, so
            // consecutive OFFSET pages neither repeat nor skip rows. Example: limit 20 with offset
            // 40 returns rows 41 to 60 of that order.
            query += " ORDER BY pessoa.pessoa_nome ASC, login_password.id_login_password ASC LIMIT @limit OFFSET @offset ";

            NpgsqlDataReader mResul = null;

            try
            {
                NpgsqlCommand comando = new NpgsqlCommand(query);
                comando.Connection = this.mConexion.getConexionPostgreSQL();
                comando.Parameters.AddWithValue("@filtro", "%" + filtro + "%");
                comando.Parameters.AddWithValue("@idEmpresa", GlobalVariables.id_empresaUsuarioLogado);
                comando.Parameters.AddWithValue("@ativar", lp_ativar);
                comando.Parameters.AddWithValue("@excluir", lp_excluir);
                comando.Parameters.AddWithValue("@limit", limit);
                comando.Parameters.AddWithValue("@offset", offset);

                // Published before executing so CancelarConsultaPaginadaAtual, called from another
                // thread, can stop this query.
                _comandoPaginadoAtual = comando;
                mResul = comando.ExecuteReader(CommandBehavior.Default);

                int pos_id_login_password = mResul.GetOrdinal("id_login_password");
                int pos_lp_login = mResul.GetOrdinal("lp_login");
                int pos_lp_password = mResul.GetOrdinal("lp_password");
                int pos_pessoa_nome = mResul.GetOrdinal("pessoa_nome");
                int pos_pessoa_sobrenome = mResul.GetOrdinal("pessoa_sobrenome");
                int pos_pessoa_email = mResul.GetOrdinal("pessoa_email");
                int pos_id_grupo_acesso = mResul.GetOrdinal("id_grupo_acesso");
                int pos_ga_nome = mResul.GetOrdinal("ga_nome");
                int pos_ga_comentario = mResul.GetOrdinal("ga_comentario");
                int pos_lp_tipo_usuario = mResul.GetOrdinal("lp_tipo_usuario");
                int pos_id_area_acesso = mResul.GetOrdinal("id_area_acesso");
                int pos_aa_nome = mResul.GetOrdinal("aa_nome");
                int pos_aa_comentario = mResul.GetOrdinal("aa_comentario");
                int pos_id_posto_acesso = mResul.GetOrdinal("id_posto_acesso");
                int pos_pa_nome = mResul.GetOrdinal("pa_nome");
                int pos_pa_comentario = mResul.GetOrdinal("pa_comentario");
                int pos_lp_ts_salve = mResul.GetOrdinal("lp_ts_salve");
                // Unlike consulta, this also reads lp_ativar and lp_excluir into each element.
                int pos_lp_ativar = mResul.GetOrdinal("lp_ativar");
                int pos_lp_excluir = mResul.GetOrdinal("lp_excluir");

                GetSetManagement.GetSetGlobal elementList;

                while (mResul.Read())
                {
                    elementList = new GetSetManagement.GetSetGlobal();
                    elementList.id_login_password = mResul.GetInt32(pos_id_login_password);
                    elementList.lp_login = mResul.GetString(pos_lp_login);
                    elementList.lp_password = mResul.GetString(pos_lp_password);
                    elementList.pessoa_nome = mResul.GetString(pos_pessoa_nome);
                    elementList.pessoa_sobrenome = mResul.GetString(pos_pessoa_sobrenome);
                    elementList.pessoa_email = mResul.GetString(pos_pessoa_email);
                    elementList.id_grupo_acesso = mResul.GetInt32(pos_id_grupo_acesso);
                    elementList.ga_nome = mResul.GetString(pos_ga_nome);
                    elementList.ga_comentario = mResul.GetString(pos_ga_comentario);
                    elementList.lp_tipo_usuario = mResul.GetInt32(pos_lp_tipo_usuario);
                    elementList.id_area_acesso = mResul.GetInt32(pos_id_area_acesso);
                    elementList.aa_nome = mResul.GetString(pos_aa_nome);
                    elementList.aa_comentario = mResul.GetString(pos_aa_comentario);
                    elementList.id_posto_acesso = mResul.GetInt32(pos_id_posto_acesso);
                    elementList.pa_nome = mResul.GetString(pos_pa_nome);
                    elementList.pa_comentario = mResul.GetString(pos_pa_comentario);
                    elementList.lp_ts_salve = Convert.ToString(mResul.GetValue(pos_lp_ts_salve));
                    elementList.lp_ativar = mResul.GetInt32(pos_lp_ativar);
                    elementList.lp_excluir = mResul.GetInt32(pos_lp_excluir);

                    lista.Add(elementList);
                }

                mResul.Close();
            }
            catch (PostgresException pgEx) when (pgEx.SqlState == "57014")
            {
                // Consulta cancelada deliberadamente (carga obsoleta); no es un error.
                System.Console.WriteLine("Consulta paginada de usuario cancelada (carga obsoleta).");
            }
            catch (NpgsqlException ex)
            {
                // Other database errors are shown, and the rows read so far are returned.
                ErroHelper.Mostrar(ex);
            }
            finally
            {
                // Cleared before the connection closes, so a late cancel finds null and does
                // nothing.
                _comandoPaginadoAtual = null;
                // Closes Conexion
                mConexion.closeConexionPostgreSQL();
            }

            return lista;
        }
    }
}
