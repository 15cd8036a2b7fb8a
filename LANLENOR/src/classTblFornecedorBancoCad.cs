/*
 * Reads and writes a supplier's bank accounts in the fornecedor_banco table through Npgsql. It
 * covers insert, update, soft delete and restore, hard delete, lookup by id, grid listings (one
 * full and two paged, the paged ones sharing one WHERE builder with their count) and several exact
 * and fuzzy existence checks. Most queries are limited to the company in
 * gv.GlobalVariables.id_empresaUsuarioLogado. The grid, paged and duplicate queries are also
 * limited to _idFornecedorDono, so the caller must set that field before using them. Each database
 * method opens the connection when it runs and closes it before returning. Insert and update run
 * in a transaction that first records the logged-in user as the author of the change.
 */
using Npgsql;
using NpgsqlTypes;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using LANLENOR.BD;
using LANLENOR.GetSetManagement;
using LANLENOR.Class;


namespace LANLENOR
{
    /// <summary>
    /// Keeps no open connection between calls. The only state shared across methods is the
    /// connection helper, the list last built by consultaGetSetGlobal and the owner id in
    /// _idFornecedorDono.
    /// </summary>
    class classTblFornecedorBancoCad
    {
        /// <summary>
        /// Created once in the constructor. Methods get the live connection from it and mostly
        /// release it with closeConexionPostgreSQL in a finally block, so each public call stands
        /// alone.
        /// </summary>
        private ConexionNpgsqlPostgreSQL mConexion;
        /// <summary>
        /// Replaced with a new list at the start of every consultaGetSetGlobal call. The list that
        /// method returns is this same instance and stays held here until the next call.
        /// </summary>
        private List<GetSetGlobal> mGetSetGlobal;

        // Dono deste array (fba_fk_id_fornecedor = _idFornecedorDono). Setado pelo frm antes de operar.
        public int _idFornecedorDono = 0;

        /// <summary>
        /// Correlated subquery that yields the currency code of the row's fba_fk_id_moeda, or ''
        /// when no currency row matches. It names fornecedor_banco directly, so it only works in a
        /// query whose FROM uses that table without an alias.
        /// </summary>
        private const string SELECT_MOEDA_CODIGO = " COALESCE((SELECT mb.mo_codigo FROM moeda mb WHERE mb.id_moeda = fornecedor_banco.fba_fk_id_moeda), '') AS fba_moeda_codigo ";
        private const string SELECT_PAIS_BANCO_NOME = " COALESCE((SELECT COALESCE(   (SELECT t1.ptr_nome FROM pais_traducao t1 WHERE t1.ptr_fk_id_pais = pb.id_pais AND t1.ptr_cultura = @cultura AND t1.ptr_excluir = 0 AND (t1.ptr_fk_id_empresa = @idEmpresaDerivados OR t1.ptr_fk_id_empresa = 0) ORDER BY t1.ptr_fk_id_empresa DESC LIMIT 1),   (SELECT t2.ptr_nome FROM pais_traducao t2 WHERE t2.ptr_fk_id_pais = pb.id_pais AND t2.ptr_cultura = @idioma  AND t2.ptr_excluir = 0 AND (t2.ptr_fk_id_empresa = @idEmpresaDerivados OR t2.ptr_fk_id_empresa = 0) ORDER BY t2.ptr_fk_id_empresa DESC LIMIT 1),   pb.pai_nome)  FROM pais pb WHERE pb.id_pais = fornecedor_banco.fba_fk_id_pais_banco AND (pb.pai_fk_id_empresa = @idEmpresaDerivados OR pb.pai_fk_id_empresa = 0)), '') AS fba_pais_nome ";

        /// <summary>
        /// Only builds the helpers. _idFornecedorDono stays 0 until the caller assigns it, so
        /// owner-scoped queries match owner 0 until then.
        /// </summary>
        public classTblFornecedorBancoCad()
        {
            mConexion = new ConexionNpgsqlPostgreSQL();
            mGetSetGlobal = new List<GetSetGlobal>();
        }

        // ---------------------------------------------------------------
        // Parametros derivados do pais nas consultas do CAD
        // ---------------------------------------------------------------

        // Cultura ("en-US") e idioma ("en") atuais, para nomear o pais do banco
        // pela traducao do idioma da operadora atual.
        private static void AdicionarParametrosDerivados(NpgsqlCommand mCommand)
        {
            // The invariant culture has an empty Name, which is why an empty value falls back to
            // "en-US".
            string cultura = System.Threading.Thread.CurrentThread.CurrentUICulture.Name;
            if (string.IsNullOrEmpty(cultura)) cultura = "en-US";
            // The language is the first two letters in lower case. Example: "pt-BR" gives "pt",
            // "EN-gb" gives "en", and a name shorter than two characters gives "en".
            string idioma = cultura.Length >= 2 ? cultura.Substring(0, 2).ToLowerInvariant() : "en";
            mCommand.Parameters.AddWithValue("@cultura", cultura);
            mCommand.Parameters.AddWithValue("@idioma", idioma);
            // The company id gets its own parameter name so it can sit beside @idEmpresaLogada in
            // the same command without a name clash.
            mCommand.Parameters.AddWithValue("@idEmpresaDerivados", gv.GlobalVariables.id_empresaUsuarioLogado);
        }

        // Mascara numero_conta quando a operadora atual nao tem o poder
        // "Dados sensiveis (contas)" (frmFornecedorBanco.MascararSensivel).
        // No banco o valor segue integro.
        private static string MascararSensivel(string valor)
        {
            // Only consultaGetSetGlobalPaginadoStr passes values through here. The other listing
            // and lookup methods return fba_numero_conta as read from the table.
            return frmFornecedorBanco.MascararSensivel(valor);
        }

        // Campo opcional vazio envia NULL em vez de string vazia.
        private static object TextoOuDBNull(string valor)
        {
            // Whitespace-only input also becomes NULL, and other text is trimmed. Example: "  ABC
            // " is stored as "ABC" and "   " as NULL.
            return string.IsNullOrWhiteSpace(valor) ? (object)DBNull.Value : valor.Trim();
        }

        /// <summary>
        /// ADO.NET parameters take DBNull.Value to mean SQL NULL, so an empty int? becomes NULL in
        /// the column.
        /// </summary>
        private static object ValorOuDBNull(int? valor)
        {
            return valor.HasValue ? (object)valor.Value : DBNull.Value;
        }

        /// <summary>
        /// Same conversion as ValorOuDBNull, for dates such as fba_verificado_em.
        /// </summary>
        private static object DataOuDBNull(DateTime? valor)
        {
            return valor.HasValue ? (object)valor.Value : DBNull.Value;
        }

        // Aceita apenas nomes de tabela/coluna simples (letras, digitos, '_' e '.').
        private static bool IdentificadorValido(string nome)
        {
            // Table and column names cannot be passed as parameters, so fa_EntidadeExiste and
            // fa_EntidadeExisteTesteLevenshtein splice them into the SQL text. Only names that
            // match this pattern reach the query: a letter or underscore first, then letters,
            // digits, underscores or dots. Example: "pais" and "public.pais" pass, while "pais x",
            // "1pais" and "pais;" fail.
            return !string.IsNullOrEmpty(nome) && Regex.IsMatch(nome, @"^[A-Za-z_][A-Za-z0-9_\.]*$");
        }

        // ---------------------------------------------------------------
        // Helpers de leitura
        // ---------------------------------------------------------------

        private static string Txt(NpgsqlDataReader r, string coluna)
        {
            // NULL becomes "" and any other value goes through Convert.ToString, so numeric
            // columns can be read as text too. GetOrdinal throws if the column is not in the
            // result.
            int o = r.GetOrdinal(coluna);
            return r.IsDBNull(o) ? "" : Convert.ToString(r.GetValue(o));
        }

        /// <summary>
        /// Convert.ToInt32 accepts any integer-like column type. A value outside int range throws
        /// OverflowException, which the callers' NpgsqlException handlers do not catch.
        /// </summary>
        private static int? Num(NpgsqlDataReader r, string coluna)
        {
            int o = r.GetOrdinal(coluna);
            return r.IsDBNull(o) ? (int?)null : Convert.ToInt32(r.GetValue(o));
        }

        /// <summary>
        /// Returns null for a NULL column so that a missing verification date stays distinguishable
        /// from a real date.
        /// </summary>
        private static DateTime? Data(NpgsqlDataReader r, string coluna)
        {
            int o = r.GetOrdinal(coluna);
            return r.IsDBNull(o) ? (DateTime?)null : r.GetDateTime(o);
        }

        // Colunas legiveis do grid, alem das de controle (id_login_password, acessos, ativo, excluir)
        private static void LerCamposGrid(NpgsqlDataReader r, GetSetGlobal b)
        {
            // Requires all seven columns in the reader's SELECT. Both consultaGetSetGlobal and
            // consultaGetSetGlobalPaginado select them.
            b.fba_banco_nome = Txt(r, "fba_banco_nome");
            b.fba_titular = Txt(r, "fba_titular");
            b.fba_numero_conta = Txt(r, "fba_numero_conta");
            b.fba_tipo_conta = Txt(r, "fba_tipo_conta");
            // fba_principal is read with GetInt32 and no NULL check, so a NULL in the result
            // throws instead of defaulting.
            b.fba_principal = r.GetInt32(r.GetOrdinal("fba_principal"));
            b.fba_verificacao_situacao = Txt(r, "fba_verificacao_situacao");
            b.fba_moeda_codigo = Txt(r, "fba_moeda_codigo");
        }

        // Abre transacao com SET app.id_login_password (autor da alteracao para a auditoria).
        private NpgsqlTransaction AbrirTransacaoComAutor(NpgsqlConnection cn)
        {
            // set_config with true as the third argument makes the setting local to this
            // transaction. Statements run later in the same transaction see the logged-in user's
            // id, and the setting is cleared on commit or rollback. Because of that, it must be
            // set again in every new transaction before the write.
            NpgsqlTransaction tx = cn.BeginTransaction();
            using (NpgsqlCommand setAutor = new NpgsqlCommand(
                "SELECT set_config('app.id_login_password', @u, true)", cn, tx))
            {
                // set_config takes text, hence the ToString on the user id.
                setAutor.Parameters.AddWithValue("@u", gv.GlobalVariables.idUsuarioLogado.ToString());
                setAutor.ExecuteNonQuery();
            }
            // Returns an open transaction on the connection. The caller must commit or roll it
            // back, and then dispose it.
            return tx;
        }

        // Preenche os 20 campos escalares de fornecedorBanco (parametros prefixados fba_*).
        private void PreencherParametrosBanco(NpgsqlCommand cmd, GetSetGlobal b)
        {
            // fba_banco_nome and fba_numero_conta go in as "" when null rather than NULL. The
            // other optional text fields go through TextoOuDBNull. fba_fk_id_moeda and
            // fba_principal are sent as they are.
            cmd.Parameters.AddWithValue("@fba_banco_nome", b.fba_banco_nome ?? "");
            cmd.Parameters.AddWithValue("@fba_titular", TextoOuDBNull(b.fba_titular));
            cmd.Parameters.AddWithValue("@fba_fk_id_pais_banco", ValorOuDBNull(b.fba_fk_id_pais_banco));
            cmd.Parameters.AddWithValue("@fba_agencia", TextoOuDBNull(b.fba_agencia));
            cmd.Parameters.AddWithValue("@fba_tipo_conta", TextoOuDBNull(b.fba_tipo_conta));
            cmd.Parameters.AddWithValue("@fba_numero_conta", b.fba_numero_conta ?? "");
            cmd.Parameters.AddWithValue("@fba_fk_id_moeda", b.fba_fk_id_moeda);
            cmd.Parameters.AddWithValue("@fba_codigo_banco", TextoOuDBNull(b.fba_codigo_banco));
            cmd.Parameters.AddWithValue("@fba_codigo_interbancario", TextoOuDBNull(b.fba_codigo_interbancario));
            cmd.Parameters.AddWithValue("@fba_swift_bic", TextoOuDBNull(b.fba_swift_bic));
            cmd.Parameters.AddWithValue("@fba_iban", TextoOuDBNull(b.fba_iban));
            cmd.Parameters.AddWithValue("@fba_aba_routing", TextoOuDBNull(b.fba_aba_routing));
            cmd.Parameters.AddWithValue("@fba_banco_intermediario", TextoOuDBNull(b.fba_banco_intermediario));
            cmd.Parameters.AddWithValue("@fba_conta_detracao", TextoOuDBNull(b.fba_conta_detracao));
            cmd.Parameters.AddWithValue("@fba_principal", b.fba_principal);
            // A null or empty status is stored as "pendente". A whitespace-only status is not
            // caught by this check and is stored as given.
            cmd.Parameters.AddWithValue("@fba_verificacao_situacao", string.IsNullOrEmpty(b.fba_verificacao_situacao) ? "pendente" : b.fba_verificacao_situacao);
            cmd.Parameters.AddWithValue("@fba_verificado_por", ValorOuDBNull(b.fba_verificado_por));
            cmd.Parameters.AddWithValue("@fba_verificado_em", DataOuDBNull(b.fba_verificado_em));
            cmd.Parameters.AddWithValue("@fba_verificacao_origem", TextoOuDBNull(b.fba_verificacao_origem));
            cmd.Parameters.AddWithValue("@fba_observacao", TextoOuDBNull(b.fba_observacao));
        }

        // ---------------------------------------------------------------
        // CRUD
        // ---------------------------------------------------------------

        public bool agregarFornecedorBanco(GetSetGlobal elementList)
        {
            // Inserts 25 columns. Twenty come from PreencherParametrosBanco, and the owner, the
            // active and deleted flags, the company and the author are added in the method body.
            string insert =
                    "INSERT INTO fornecedor_banco " +
                    "( fba_fk_id_fornecedor, fba_banco_nome, fba_titular, fba_fk_id_pais_banco, fba_agencia, fba_tipo_conta, fba_numero_conta, fba_fk_id_moeda, fba_codigo_banco, fba_codigo_interbancario, fba_swift_bic, fba_iban, fba_aba_routing, fba_banco_intermediario, fba_conta_detracao, fba_principal, fba_verificacao_situacao, fba_verificado_por, fba_verificado_em, fba_verificacao_origem, fba_observacao, fba_ativo, fba_excluir, fba_fk_id_empresa, fba_fk_id_login_password) " +
                    "VALUES (@fba_fk_id_fornecedor, @fba_banco_nome, @fba_titular, @fba_fk_id_pais_banco, @fba_agencia, @fba_tipo_conta, @fba_numero_conta, @fba_fk_id_moeda, @fba_codigo_banco, @fba_codigo_interbancario, @fba_swift_bic, @fba_iban, @fba_aba_routing, @fba_banco_intermediario, @fba_conta_detracao, @fba_principal, @fba_verificacao_situacao, @fba_verificado_por, @fba_verificado_em, @fba_verificacao_origem, @fba_observacao, @fba_ativo, @fba_excluir, @fba_fk_id_empresa, @fba_fk_id_login_password);";

            // The transaction is set to null right after Commit, so the rollback in finally only
            // runs when commit was not reached.
            NpgsqlTransaction mTransaction = null;
            try
            {
                NpgsqlConnection cn = mConexion.getConexionPostgreSQL();
                mTransaction = AbrirTransacaoComAutor(cn);
                using (NpgsqlCommand mCommand = new NpgsqlCommand(insert, cn, mTransaction))
                {
                    PreencherParametrosBanco(mCommand, elementList);
                    // The owner comes from _idFornecedorDono, not from elementList. If the form
                    // has not set it, the row is stored with owner 0.
                    mCommand.Parameters.AddWithValue("@fba_fk_id_fornecedor", _idFornecedorDono);
                    mCommand.Parameters.AddWithValue("@fba_ativo", 1);
                    mCommand.Parameters.AddWithValue("@fba_excluir", 0);
                    mCommand.Parameters.AddWithValue("@fba_fk_id_empresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                    mCommand.Parameters.AddWithValue("@fba_fk_id_login_password", gv.GlobalVariables.idUsuarioLogado);
                    // ok is true when the INSERT affected a row. The commit follows in either
                    // case.
                    bool ok = mCommand.ExecuteNonQuery() > 0;
                    mTransaction.Commit();
                    mTransaction = null;
                    return ok;
                }
            }
            catch (NpgsqlException mErro)
            {
                // Only NpgsqlException is shown to the user and turned into false. Any other
                // exception passes to the caller after finally has rolled back and closed the
                // connection.
                if (mTransaction != null) { try { mTransaction.Rollback(); } catch { } }
                ErroHelper.Mostrar(mErro, "Erro ao gravar a conta bancaria");
                return false;
            }
            finally
            {
                // Runs on every exit. An uncommitted transaction is rolled back, with errors from
                // the rollback ignored, and disposed, and then the connection is closed.
                if (mTransaction != null) { try { mTransaction.Rollback(); } catch { } mTransaction.Dispose(); }
                mConexion.closeConexionPostgreSQL();
            }
        }

        // Insercao simples: grava so nome e numero da conta, sem dono nem transacao.
        public bool agregarFornecedorBanco__(GetSetGlobal elementList)
        {
			// Has no catch, so a database error reaches the caller after the connection is closed.
			// Columns left out of the INSERT take the table's defaults or NULL, including the
			// owner column.
			try
			{
			return new NpgsqlCommand("INSERT INTO fornecedor_banco (fba_banco_nome, fba_numero_conta, fba_ativo, fba_excluir, fba_fk_id_empresa, fba_fk_id_login_password) values (@fba_banco_nome, @fba_numero_conta, @fba_ativo, @fba_excluir, @fba_fk_id_empresa, @fba_fk_id_login_password);", mConexion.getConexionPostgreSQL())
			{
				Parameters =
			{
				new NpgsqlParameter("@fba_banco_nome", elementList.fba_banco_nome),
				new NpgsqlParameter("@fba_numero_conta", elementList.fba_numero_conta),
				new NpgsqlParameter("@fba_ativo", 1),
				new NpgsqlParameter("@fba_excluir", (object)0),
				new NpgsqlParameter("@fba_fk_id_empresa", gv.GlobalVariables.id_empresaUsuarioLogado),
				new NpgsqlParameter("@fba_fk_id_login_password", gv.GlobalVariables.idUsuarioLogado)
			}
				}.ExecuteNonQuery() > 0;
			}
			finally
			{
				mConexion.closeConexionPostgreSQL();
			}
		}

        /// <summary>
        /// Rewrites the same 20 fields the insert takes. Owner, company, author and the ativo and
        /// excluir flags are left unchanged. Returns false when id_fornecedor_banco does not exist
        /// in the logged-in company. Database errors are not caught here; finally rolls back and
        /// closes, and the exception reaches the caller.
        /// </summary>
        public bool alteraFornecedorBanco(GetSetGlobal elementList)
        {
            string update =
                    " UPDATE fornecedor_banco SET " +
                    "fba_banco_nome = @fba_banco_nome, fba_titular = @fba_titular, fba_fk_id_pais_banco = @fba_fk_id_pais_banco, fba_agencia = @fba_agencia, fba_tipo_conta = @fba_tipo_conta, fba_numero_conta = @fba_numero_conta, fba_fk_id_moeda = @fba_fk_id_moeda, fba_codigo_banco = @fba_codigo_banco, fba_codigo_interbancario = @fba_codigo_interbancario, fba_swift_bic = @fba_swift_bic, fba_iban = @fba_iban, fba_aba_routing = @fba_aba_routing, fba_banco_intermediario = @fba_banco_intermediario, fba_conta_detracao = @fba_conta_detracao, fba_principal = @fba_principal, fba_verificacao_situacao = @fba_verificacao_situacao, fba_verificado_por = @fba_verificado_por, fba_verificado_em = @fba_verificado_em, fba_verificacao_origem = @fba_verificacao_origem, fba_observacao = @fba_observacao " +
                    " WHERE id_fornecedor_banco = @id_fornecedor_banco AND fba_fk_id_empresa = @idEmpresaLogada";

            // The same null-after-commit pattern as the insert, so finally can tell a committed
            // transaction from an abandoned one.
            NpgsqlTransaction mTransaction = null;
            try
            {
                NpgsqlConnection cn = mConexion.getConexionPostgreSQL();
                mTransaction = AbrirTransacaoComAutor(cn);
                using (NpgsqlCommand mCommand = new NpgsqlCommand(update, cn, mTransaction))
                {
                    PreencherParametrosBanco(mCommand, elementList);
                    mCommand.Parameters.AddWithValue("@id_fornecedor_banco", elementList.id_fornecedor_banco);
                    mCommand.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                    bool ok = mCommand.ExecuteNonQuery() > 0;
                    mTransaction.Commit();
                    mTransaction = null;
                    return ok;
                }
            }
            finally
            {
                if (mTransaction != null) { try { mTransaction.Rollback(); } catch { } mTransaction.Dispose(); }
                mConexion.closeConexionPostgreSQL();
            }
        }

        /// <summary>
        /// Soft delete that sets fba_excluir to 1 and keeps the row, so
        /// recuperarExcluidoFornecedorBanco can restore it. It returns false when the id is not in
        /// the logged-in company. Errors are not caught and reach the caller after the connection
        /// is closed.
        /// </summary>
        public bool excluirFornecedorBanco(GetSetGlobal elementList)
        {
            // 1 marks the row as deleted, and 0 is the value the restore methods write back.
            int numero = 1;
            NpgsqlCommand mCommand = new NpgsqlCommand(
                    " UPDATE fornecedor_banco SET fba_excluir = @excluirFornecedorBanco " +
                    " WHERE id_fornecedor_banco = @id_fornecedor_banco AND fba_fk_id_empresa = @idEmpresaLogada", // precaucao em tenant principal
                    mConexion.getConexionPostgreSQL())
            {
                Parameters =
                {
                    new NpgsqlParameter("@excluirFornecedorBanco", numero),
                    new NpgsqlParameter("@id_fornecedor_banco", elementList.id_fornecedor_banco)
                }
            };
            mCommand.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
            try { return mCommand.ExecuteNonQuery() > 0; }
            finally { mConexion.closeConexionPostgreSQL(); }
        }

        // ---------------------------------------------------------------
        // Consultas
        // ---------------------------------------------------------------

        // Consulta por PK — devolve a linha COMPLETA da conta bancaria.
        public GetSetGlobal consultarFornecedorBancoPorId(int idFornecedorBanco)
        {
            // Stays null when no row matches inside the logged-in company, or when a database
            // error occurred after the message was shown.
            GetSetGlobal elementList = null;
            // fornecedor_banco.* brings every stored column, and the two constants add
            // fba_moeda_codigo and fba_pais_nome as computed columns for display.
            string query =
                    "SELECT fornecedor_banco.*," + SELECT_MOEDA_CODIGO + "," + SELECT_PAIS_BANCO_NOME +
                    " FROM fornecedor_banco WHERE fornecedor_banco.id_fornecedor_banco = @id" +
                    "   AND fornecedor_banco.fba_fk_id_empresa = @idEmpresaLogada"; // precaucao em tenant principal
            NpgsqlDataReader mReader = null;
            try
            {
                NpgsqlCommand mCommand = new NpgsqlCommand(query)
                {
                    Connection = mConexion.getConexionPostgreSQL()
                };
                mCommand.Parameters.AddWithValue("@id", idFornecedorBanco);
				mCommand.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                // Required because SELECT_PAIS_BANCO_NOME refers to @cultura, @idioma and
                // @idEmpresaDerivados. Without them the command fails on the server.
                AdicionarParametrosDerivados(mCommand);
                mReader = mCommand.ExecuteReader(System.Data.CommandBehavior.Default);
                if (mReader.Read())
                {
                    elementList = new GetSetGlobal();
                    // The ids, currency, principal flag and the ativo and excluir flags are read
                    // with GetInt32 and no NULL check, so those columns must be non-null. Optional
                    // fields go through Txt, Num and Data.
                    elementList.id_fornecedor_banco = mReader.GetInt32(mReader.GetOrdinal("id_fornecedor_banco"));
                    elementList.fba_fk_id_fornecedor = mReader.GetInt32(mReader.GetOrdinal("fba_fk_id_fornecedor"));
                    elementList.fba_banco_nome = Txt(mReader, "fba_banco_nome");
                    elementList.fba_titular = Txt(mReader, "fba_titular");
                    elementList.fba_fk_id_pais_banco = Num(mReader, "fba_fk_id_pais_banco");
                    elementList.fba_agencia = Txt(mReader, "fba_agencia");
                    elementList.fba_tipo_conta = Txt(mReader, "fba_tipo_conta");
                    elementList.fba_numero_conta = Txt(mReader, "fba_numero_conta");
                    elementList.fba_fk_id_moeda = mReader.GetInt32(mReader.GetOrdinal("fba_fk_id_moeda"));
                    elementList.fba_codigo_banco = Txt(mReader, "fba_codigo_banco");
                    elementList.fba_codigo_interbancario = Txt(mReader, "fba_codigo_interbancario");
                    elementList.fba_swift_bic = Txt(mReader, "fba_swift_bic");
                    elementList.fba_iban = Txt(mReader, "fba_iban");
                    elementList.fba_aba_routing = Txt(mReader, "fba_aba_routing");
                    elementList.fba_banco_intermediario = Txt(mReader, "fba_banco_intermediario");
                    elementList.fba_conta_detracao = Txt(mReader, "fba_conta_detracao");
                    elementList.fba_principal = mReader.GetInt32(mReader.GetOrdinal("fba_principal"));
                    elementList.fba_verificacao_situacao = Txt(mReader, "fba_verificacao_situacao");
                    elementList.fba_verificado_por = Num(mReader, "fba_verificado_por");
                    elementList.fba_verificado_em = Data(mReader, "fba_verificado_em");
                    elementList.fba_verificacao_origem = Txt(mReader, "fba_verificacao_origem");
                    elementList.fba_observacao = Txt(mReader, "fba_observacao");
                    elementList.fba_moeda_codigo = Txt(mReader, "fba_moeda_codigo");
                    elementList.fba_pais_nome = Txt(mReader, "fba_pais_nome");
                    elementList.fba_ativo = mReader.GetInt32(mReader.GetOrdinal("fba_ativo"));
                    elementList.fba_excluir = mReader.GetInt32(mReader.GetOrdinal("fba_excluir"));
                }
                mReader.Close();
            }
            catch (NpgsqlException mErro) { ErroHelper.Mostrar(mErro, "Erro ao consultar fornecedorBanco"); }
            finally { mConexion.closeConexionPostgreSQL(); }
            return elementList;
        }

        // Duplicidade do grid: mesmo DONO (_idFornecedorDono), mesma empresa, ATIVO (fba_excluir = 0).
        // Mesma conta num fornecedor diferente NAO choca.
        public bool fa_VerificaDuplicadoFornecedorBancoAtivo(int idFornecedorBancoIgnorar, string nomeFornecedorBanco)
        {
            // A duplicate is a row with the same owner, the same company, not deleted, and a name
            // equal to @nome after f_norm_texto runs on both sides. The account number plays no
            // part in the comparison.
            bool ok = false;
            string verifica = "SELECT COUNT(*)" +
                                "FROM fornecedor_banco " +
                                "WHERE f_norm_texto(fornecedor_banco.fba_banco_nome) = f_norm_texto(@nome)" +
                                "  AND fornecedor_banco.fba_fk_id_empresa = @idEmpresa" +
								"  AND fornecedor_banco.fba_excluir = 0" +
                                "  AND fornecedor_banco.fba_fk_id_fornecedor = @idFornecedorDono";
            // On edit, pass the row's own id so that saving without a rename does not count the
            // row against itself. Pass 0 or less for a new account and no row is excluded.
            if (idFornecedorBancoIgnorar > 0)
                verifica += " AND fornecedor_banco.id_fornecedor_banco != @idIgnorar";

            try
            {
                NpgsqlCommand mCommand = new NpgsqlCommand(verifica);
                mCommand.Connection = mConexion.getConexionPostgreSQL();
                mCommand.Parameters.AddWithValue("@nome", nomeFornecedorBanco);
				mCommand.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                mCommand.Parameters.AddWithValue("@idFornecedorDono", _idFornecedorDono);
                if (idFornecedorBancoIgnorar > 0)
                    mCommand.Parameters.AddWithValue("@idIgnorar", idFornecedorBancoIgnorar);
                ok = Convert.ToInt32(mCommand.ExecuteScalar()) > 0;
            }
            catch (NpgsqlException mErro)
            {
                ErroHelper.Mostrar(mErro, "Erro ao verificar duplicidade del fornecedorBanco");
                // When the check cannot run it reports a duplicate. A caller that blocks on true
                // therefore does not save after a database error.
                ok = true;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            return ok;
        }

        /// <summary>
        /// Sets fba_excluir back to 0 for the id inside the logged-in company. Returns false when
        /// no row matched or when an error was shown.
        /// </summary>
        public bool recuperarExcluidoFornecedorBanco(int idFornecedorBanco)
        {
            bool ok = false;
            // The line breaks and padding inside the SQL are only whitespace to the server.
            string recuperar =
                    "UPDATE fornecedor_banco\r\n" +
                    "                              SET fba_excluir = 0\r\n" +
                    "                              WHERE id_fornecedor_banco = @id\r\n" +
                    "                                AND fba_fk_id_empresa = @idEmpresaLogada;"; // precaucao em tenant principal

            try
            {
                NpgsqlCommand mCommand = new NpgsqlCommand(recuperar, mConexion.getConexionPostgreSQL());
                mCommand.Parameters.AddWithValue("@id", idFornecedorBanco);
				mCommand.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                ok = mCommand.ExecuteNonQuery() > 0;
            }
            catch (NpgsqlException mErro)
            {
                ErroHelper.Mostrar(mErro, "Erro ao recuperar fornecedorBanco excluido");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            return ok;
        }

        /// <summary>
        /// Restores the row and overwrites fba_banco_nome in one statement, so the row comes back
        /// under novoNome. Like the plain restore, it returns false on no match or on error.
        /// </summary>
        public bool recuperarExcluidoComNovoNomeFornecedorBanco(int idFornecedorBanco, string novoNome)
        {
            bool ok = false;
            string recuperar =
                    "UPDATE fornecedor_banco\r\n" +
                    "                              SET fba_excluir = 0,\r\n" +
                    "                                  fba_banco_nome = @novoNome\r\n" +
                    "                              WHERE id_fornecedor_banco = @id\r\n" +
                    "                                AND fba_fk_id_empresa = @idEmpresaLogada;"; // precaucao em tenant principal

            try
            {
                NpgsqlCommand mCommand = new NpgsqlCommand(recuperar, mConexion.getConexionPostgreSQL());
                mCommand.Parameters.AddWithValue("@novoNome", novoNome);
                mCommand.Parameters.AddWithValue("@id", idFornecedorBanco);
				mCommand.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                ok = mCommand.ExecuteNonQuery() > 0;
            }
            catch (NpgsqlException mErro)
            {
                ErroHelper.Mostrar(mErro, "Erro ao recuperar fornecedorBanco con nuevo nombre");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            return ok;
        }

        /// <summary>
        /// Rows are added to the mGetSetGlobal field, which each call starts anew.
        /// </summary>
        public List<GetSetGlobal> consultaGetSetGlobal(string filtro)
        {
            // The WHERE clauses below do not test fba_excluir, so soft-deleted rows are listed
            // too, each carrying its own fba_excluir value.
            int excluirFornecedorBanco = 0; // 0 = não deletado
            mGetSetGlobal = new List<GetSetGlobal>();

            // The LEFT JOINs follow the row's author in login_password to that user's group, post
            // and area. COALESCE turns a missing link into 0 or '', which keeps rows whose author
            // or access data no longer exists.
            string query =
                    "SELECT" +
                    "                                  COALESCE(login_password.id_login_password, 0) AS id_login_password," +

                    "                                  fornecedor_banco.id_fornecedor_banco," +
                    "                                  fornecedor_banco.fba_banco_nome," +
                    "                                  fornecedor_banco.fba_titular," +
                    "                                  fornecedor_banco.fba_numero_conta," +
                    "                                  fornecedor_banco.fba_tipo_conta," +
                    "                                  fornecedor_banco.fba_principal," +
                    "                                  fornecedor_banco.fba_verificacao_situacao," +
                    "                                  fornecedor_banco.fba_ativo," +
                    "                                  fornecedor_banco.fba_excluir," +
                    "                                  fornecedor_banco.fba_timestamp," +
                    "                                  fornecedor_banco.fba_fk_id_empresa," +
                    "                                  fornecedor_banco.fba_fk_id_login_password," +

                    "                                  COALESCE(area_acesso.id_area_acesso, 0) AS id_area_acesso," +
                    "                                  COALESCE(area_acesso.aa_nome, '') AS aa_nome," +
                    "                                  COALESCE(grupo_acesso.id_grupo_acesso, 0) AS id_grupo_acesso," +
                    "                                  COALESCE(grupo_acesso.ga_nome, '') AS ga_nome," +
                    "                                  COALESCE(posto_acesso.id_posto_acesso, 0) AS id_posto_acesso," +
                    "                                  COALESCE(posto_acesso.pa_nome, '') AS pa_nome, COALESCE((SELECT mb.mo_codigo FROM moeda mb WHERE mb.id_moeda = fornecedor_banco.fba_fk_id_moeda), '') AS fba_moeda_codigo " +

                    "                                FROM fornecedor_banco" +
                    "                                  LEFT JOIN login_password ON fornecedor_banco.fba_fk_id_login_password = login_password.id_login_password" +
                    "                                  LEFT JOIN grupo_acesso ON login_password.lp_fk_id_grupo_acesso = grupo_acesso.id_grupo_acesso" +
                    "                                  LEFT JOIN posto_acesso ON login_password.lp_fk_id_posto_acesso = posto_acesso.id_posto_acesso" +
                    "                                  LEFT JOIN area_acesso ON login_password.lp_fk_id_area_acesso = area_acesso.id_area_acesso";

            // Only the exact empty string skips the text filter. A null filtro takes this branch
            // and becomes "%%", which matches every row. Example: filtro "12" matches ids such as
            // 12, 112 or 1203, and any bank or holder name containing "12" in any case.
            if (filtro != "")
            {
                query +=
                    " WHERE fornecedor_banco.fba_fk_id_empresa = @idEmpresa" +
                    "                                    AND fornecedor_banco.fba_fk_id_fornecedor = @idFornecedorDono" +
                    "                                    AND (CAST(fornecedor_banco.id_fornecedor_banco AS TEXT) LIKE @filtro\r\n" +
                    "                                      OR fornecedor_banco.fba_banco_nome ILIKE @filtro\r\n" +
                    "                                      OR fornecedor_banco.fba_titular    ILIKE @filtro)";
            }
            else
            {
                query +=
                    " WHERE fornecedor_banco.fba_fk_id_empresa = @idEmpresa" +
                    "                                    AND fornecedor_banco.fba_fk_id_fornecedor = @idFornecedorDono";
            }

            NpgsqlDataReader mReader = null;
            try
            {
                NpgsqlCommand mCommand = new NpgsqlCommand(query)
                {
                    Connection = mConexion.getConexionPostgreSQL(),
                    Parameters = { new NpgsqlParameter("@excluirFornecedorBanco", excluirFornecedorBanco) }
                };
				mCommand.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                mCommand.Parameters.AddWithValue("@idFornecedorDono", _idFornecedorDono);
                // The wrapping % lets the text match anywhere. A % or _ typed by the user also
                // acts as a LIKE wildcard.
                mCommand.Parameters.AddWithValue("@filtro", "%" + filtro + "%");

                mReader = mCommand.ExecuteReader(System.Data.CommandBehavior.Default);

                while (mReader.Read())
                {
                    GetSetGlobal getsetglobal = new GetSetGlobal();

                    getsetglobal.id_fornecedor_banco = mReader.GetInt32(mReader.GetOrdinal("id_fornecedor_banco"));
                    getsetglobal.fba_banco_nome = mReader.IsDBNull(mReader.GetOrdinal("fba_banco_nome")) ? "" : mReader.GetString(mReader.GetOrdinal("fba_banco_nome"));
                    getsetglobal.fba_numero_conta = mReader.IsDBNull(mReader.GetOrdinal("fba_numero_conta")) ? "" : mReader.GetString(mReader.GetOrdinal("fba_numero_conta"));
                    LerCamposGrid(mReader, getsetglobal);
                    getsetglobal.fba_excluir = mReader.GetInt32(mReader.GetOrdinal("fba_excluir"));
                    getsetglobal.fba_ativo = mReader.GetInt32(mReader.GetOrdinal("fba_ativo"));
                    getsetglobal.fba_fk_id_empresa = mReader.IsDBNull(mReader.GetOrdinal("fba_fk_id_empresa")) ? 0 : mReader.GetInt32(mReader.GetOrdinal("fba_fk_id_empresa"));
                    getsetglobal.id_area_acesso = mReader.GetInt32(mReader.GetOrdinal("id_area_acesso"));
                    getsetglobal.id_grupo_acesso = mReader.GetInt32(mReader.GetOrdinal("id_grupo_acesso"));
                    getsetglobal.id_posto_acesso = mReader.GetInt32(mReader.GetOrdinal("id_posto_acesso"));
                    // Copies the access ids into the lp_fk_* fields, which
                    // AdicionarLinhaAoDataGridView places in grid columns 3 to 5.
                    getsetglobal.lp_fk_id_area_acesso = getsetglobal.id_area_acesso;
                    getsetglobal.lp_fk_id_posto_acesso = getsetglobal.id_posto_acesso;
                    getsetglobal.lp_fk_id_grupo_acesso = getsetglobal.id_grupo_acesso;

                    mGetSetGlobal.Add(getsetglobal);
                }
                mReader.Close();
            }
            catch (NpgsqlException mErro)
            {
				ErroHelper.Mostrar(mErro);
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            // Returns the field's list itself, so the next call to this method replaces it rather
            // than adding to it.
            return mGetSetGlobal;
        }

        // ---------------------------------------------------------------
        // Consulta paginada — WHERE builder reutilizado
        // pelo COUNT e pelos SELECT paginados
        // ---------------------------------------------------------------
        private Tuple<string, List<NpgsqlParameter>> MontarWhereConsulta(string filtro)
        {
            // Builds the WHERE text and a new parameter list for consultaGetSetGlobalCount and
            // both paged selects. A given filtro therefore yields the same conditions in the count
            // and in the pages.
            var ps = new List<NpgsqlParameter>();
            ps.Add(new NpgsqlParameter("@excluirFornecedorBanco", (object)0));
            ps.Add(new NpgsqlParameter("@idEmpresaUsuario", gv.GlobalVariables.id_empresaUsuarioLogado));
            // Contexto do CAD: so os bancos do fornecedor DONO
            ps.Add(new NpgsqlParameter("@idFornecedorDono", _idFornecedorDono));
            string w;
            // Here both null and "" mean no text filter, unlike consultaGetSetGlobal, where only
            // "" does.
            if (!string.IsNullOrEmpty(filtro))
            {
                w = " WHERE (CAST(fornecedor_banco.id_fornecedor_banco AS TEXT) LIKE @filtroLike" +
                    "    OR fornecedor_banco.fba_banco_nome ILIKE @filtroLike" +
                    "    OR fornecedor_banco.fba_titular    ILIKE @filtroLike)" +
                    " AND fornecedor_banco.fba_fk_id_fornecedor = @idFornecedorDono" +
                    " AND fornecedor_banco.fba_fk_id_empresa = @idEmpresaUsuario";
                ps.Add(new NpgsqlParameter("@filtroLike", "%" + filtro + "%"));
            }
            else
            {
                w = " WHERE fornecedor_banco.fba_fk_id_fornecedor = @idFornecedorDono" +
                    "   AND fornecedor_banco.fba_fk_id_empresa = @idEmpresaUsuario";
            }
            return Tuple.Create(w, ps);
        }

        /// <summary>
        /// Uses the same FROM and joins as the paged selects together with the shared WHERE, so the
        /// total counts the same rows that paging walks through.
        /// </summary>
        public int consultaGetSetGlobalCount(string filtro)
        {
            string from = " FROM fornecedor_banco" +
                " LEFT JOIN login_password ON fornecedor_banco.fba_fk_id_login_password = login_password.id_login_password" +
                " LEFT JOIN grupo_acesso ON login_password.lp_fk_id_grupo_acesso = grupo_acesso.id_grupo_acesso" +
                " LEFT JOIN posto_acesso ON login_password.lp_fk_id_posto_acesso = posto_acesso.id_posto_acesso" +
                " LEFT JOIN area_acesso  ON login_password.lp_fk_id_area_acesso  = area_acesso.id_area_acesso";
            var qp = MontarWhereConsulta(filtro);
            string query = "SELECT COUNT(*)" + from + qp.Item1;
            int total = 0;
            try
            {
                NpgsqlCommand mCommand = new NpgsqlCommand(query, mConexion.getConexionPostgreSQL());
                foreach (var p in qp.Item2) { mCommand.Parameters.Add(p); }
                object o = mCommand.ExecuteScalar();
                // Stays 0 when the scalar is null or DBNull, or when a database error was shown.
                if (o != null && o != DBNull.Value) total = Convert.ToInt32(o);
            }
            catch (NpgsqlException mErro)
            {
				ErroHelper.Mostrar(mErro);
            }
            finally { mConexion.closeConexionPostgreSQL(); }
            return total;
        }

        /// <summary>
        /// Takes offset before limit, the reverse of consultaGetSetGlobalPaginado. Returns display
        /// strings instead of objects.
        /// </summary>
        public List<string[]> consultaGetSetGlobalPaginadoStr(string filtro, int offset, int limit)
        {
            List<string[]> lista = new List<string[]>();
            string select = "SELECT " +
                " fornecedor_banco.id_fornecedor_banco," +
                " fornecedor_banco.fba_banco_nome," +
                " fornecedor_banco.fba_titular," +
                " fornecedor_banco.fba_numero_conta," +
                " fornecedor_banco.fba_tipo_conta," +
                " fornecedor_banco.fba_principal," +
                " fornecedor_banco.fba_verificacao_situacao," +
                " COALESCE((SELECT mb.mo_codigo FROM moeda mb WHERE mb.id_moeda = fornecedor_banco.fba_fk_id_moeda), '') AS fba_moeda_codigo " +
                ", " +
                " COALESCE(area_acesso.id_area_acesso, 0) AS id_area_acesso," +
                " COALESCE(posto_acesso.id_posto_acesso, 0) AS id_posto_acesso," +
                " COALESCE(grupo_acesso.id_grupo_acesso, 0) AS id_grupo_acesso, COALESCE(fornecedor_banco.fba_fk_id_empresa, 0) AS fba_fk_id_empresa ";
            string from = " FROM fornecedor_banco" +
                " LEFT JOIN login_password ON fornecedor_banco.fba_fk_id_login_password = login_password.id_login_password" +
                " LEFT JOIN grupo_acesso ON login_password.lp_fk_id_grupo_acesso = grupo_acesso.id_grupo_acesso" +
                " LEFT JOIN posto_acesso ON login_password.lp_fk_id_posto_acesso = posto_acesso.id_posto_acesso" +
                " LEFT JOIN area_acesso  ON login_password.lp_fk_id_area_acesso  = area_acesso.id_area_acesso";
            var qp = MontarWhereConsulta(filtro);
            // Ordering by id makes the pages stable. Example: offset 20 with limit 10 returns the
            // 21st to 30th matching rows in ascending id order.
            string query = select + from + qp.Item1 +
                " ORDER BY fornecedor_banco.id_fornecedor_banco ASC" +
                " LIMIT @limit OFFSET @offset";
            NpgsqlDataReader mReader = null;
            try
            {
                NpgsqlCommand mCommand = new NpgsqlCommand(query, mConexion.getConexionPostgreSQL());
                foreach (var p in qp.Item2) { mCommand.Parameters.Add(p); }
                mCommand.Parameters.Add(new NpgsqlParameter("@limit", limit));
                mCommand.Parameters.Add(new NpgsqlParameter("@offset", offset));
                mReader = mCommand.ExecuteReader(System.Data.CommandBehavior.Default);
                while (mReader.Read())
                {
                    // Column layout of each row: 0 id, 1 bank name, 2 holder, 3 masked account
                    // number, 4 currency code, 5 account type, 6 principal flag, 7 verification
                    // status, 8 area, 9 post, 10 group.
                    var b = new string[11];
                    b[0] = mReader.GetInt32(mReader.GetOrdinal("id_fornecedor_banco")).ToString();
                    b[1] = Txt(mReader, "fba_banco_nome");
                    b[2] = Txt(mReader, "fba_titular");
                    // numero_conta mascarado para quem nao pode ver "Dados sensiveis (contas)"
                    b[3] = MascararSensivel(Txt(mReader, "fba_numero_conta"));
                    b[4] = Txt(mReader, "fba_moeda_codigo");
                    b[5] = Txt(mReader, "fba_tipo_conta");
                    // Only a stored 1 shows as "1". Any other value, 0 included, leaves the cell
                    // empty.
                    b[6] = mReader.GetInt32(mReader.GetOrdinal("fba_principal")) == 1 ? "1" : "";
                    b[7] = Txt(mReader, "fba_verificacao_situacao");
                    b[8] = mReader.GetInt32(mReader.GetOrdinal("id_area_acesso")).ToString();
                    b[9] = mReader.GetInt32(mReader.GetOrdinal("id_posto_acesso")).ToString();
                    b[10] = mReader.GetInt32(mReader.GetOrdinal("id_grupo_acesso")).ToString();
                    lista.Add(b);
                }
                mReader.Close();
            }
            catch (NpgsqlException mErro)
            {
				ErroHelper.Mostrar(mErro);
            }
            finally
            {
                // Closes a reader that an exception left open before the connection is released.
                if (mReader != null && !mReader.IsClosed) mReader.Close();
                mConexion.closeConexionPostgreSQL();
            }
            return lista;
        }

        /// <summary>
        /// Object version of the paged query, with fba_ativo and fba_excluir added. The account
        /// number is returned unmasked.
        /// </summary>
        public List<GetSetGlobal> consultaGetSetGlobalPaginado(string filtro, int limit, int offset)
        {
            List<GetSetGlobal> lista = new List<GetSetGlobal>();
            string select = "SELECT " +
                " fornecedor_banco.id_fornecedor_banco," +
                " fornecedor_banco.fba_banco_nome," +
                " fornecedor_banco.fba_titular," +
                " fornecedor_banco.fba_numero_conta," +
                " fornecedor_banco.fba_tipo_conta," +
                " fornecedor_banco.fba_principal," +
                " fornecedor_banco.fba_verificacao_situacao," +
                " COALESCE((SELECT mb.mo_codigo FROM moeda mb WHERE mb.id_moeda = fornecedor_banco.fba_fk_id_moeda), '') AS fba_moeda_codigo " +
                ", " +
                " fornecedor_banco.fba_ativo," +
                " fornecedor_banco.fba_excluir," +
                " COALESCE(area_acesso.id_area_acesso, 0) AS id_area_acesso," +
                " COALESCE(posto_acesso.id_posto_acesso, 0) AS id_posto_acesso," +
                " COALESCE(grupo_acesso.id_grupo_acesso, 0) AS id_grupo_acesso, COALESCE(fornecedor_banco.fba_fk_id_empresa, 0) AS fba_fk_id_empresa ";
            string from = " FROM fornecedor_banco" +
                " LEFT JOIN login_password ON fornecedor_banco.fba_fk_id_login_password = login_password.id_login_password" +
                " LEFT JOIN grupo_acesso ON login_password.lp_fk_id_grupo_acesso = grupo_acesso.id_grupo_acesso" +
                " LEFT JOIN posto_acesso ON login_password.lp_fk_id_posto_acesso = posto_acesso.id_posto_acesso" +
                " LEFT JOIN area_acesso  ON login_password.lp_fk_id_area_acesso  = area_acesso.id_area_acesso";
            var qp = MontarWhereConsulta(filtro);
            string query = select + from + qp.Item1 +
                " ORDER BY fornecedor_banco.id_fornecedor_banco ASC" +
                " LIMIT @limit OFFSET @offset";
            NpgsqlDataReader mReader = null;
            try
            {
                NpgsqlCommand mCommand = new NpgsqlCommand(query, mConexion.getConexionPostgreSQL());
                foreach (var p in qp.Item2) { mCommand.Parameters.Add(p); }
                mCommand.Parameters.Add(new NpgsqlParameter("@limit", limit));
                mCommand.Parameters.Add(new NpgsqlParameter("@offset", offset));
                mReader = mCommand.ExecuteReader(System.Data.CommandBehavior.Default);
                while (mReader.Read())
                {
                    GetSetGlobal g = new GetSetGlobal();
                    g.id_fornecedor_banco = mReader.GetInt32(mReader.GetOrdinal("id_fornecedor_banco"));
                    g.fba_banco_nome = mReader.IsDBNull(mReader.GetOrdinal("fba_banco_nome")) ? "" : mReader.GetString(mReader.GetOrdinal("fba_banco_nome"));
                    g.fba_numero_conta = mReader.IsDBNull(mReader.GetOrdinal("fba_numero_conta")) ? "" : mReader.GetString(mReader.GetOrdinal("fba_numero_conta"));
                    LerCamposGrid(mReader, g);
                    g.fba_ativo = mReader.GetInt32(mReader.GetOrdinal("fba_ativo"));
                    g.fba_excluir = mReader.GetInt32(mReader.GetOrdinal("fba_excluir"));
                    g.fba_fk_id_empresa = mReader.IsDBNull(mReader.GetOrdinal("fba_fk_id_empresa")) ? 0 : mReader.GetInt32(mReader.GetOrdinal("fba_fk_id_empresa"));
                    g.id_area_acesso = mReader.GetInt32(mReader.GetOrdinal("id_area_acesso"));
                    g.id_grupo_acesso = mReader.GetInt32(mReader.GetOrdinal("id_grupo_acesso"));
                    g.id_posto_acesso = mReader.GetInt32(mReader.GetOrdinal("id_posto_acesso"));
                    g.lp_fk_id_area_acesso = g.id_area_acesso;
                    g.lp_fk_id_posto_acesso = g.id_posto_acesso;
                    g.lp_fk_id_grupo_acesso = g.id_grupo_acesso;
                    lista.Add(g);
                }
                mReader.Close();
            }
            catch (NpgsqlException mErro)
            {
				ErroHelper.Mostrar(mErro);
            }
            finally
            {
                if (mReader != null && !mReader.IsClosed) mReader.Close();
                mConexion.closeConexionPostgreSQL();
            }
            return lista;
        }

        /// <summary>
        /// Counts rows where campo equals valor, optionally also where condicaoAdicional equals
        /// valorCondicaoAdicional. It returns false without querying when any identifier fails
        /// IdentificadorValido. No company filter is added, so any scoping must come through the
        /// extra condition. Both values are sent as text parameters.
        /// </summary>
        public bool fa_EntidadeExiste(string tabela, string campo, string valor, string condicaoAdicional, string valorCondicaoAdicional)
        {
            if (!IdentificadorValido(tabela) || !IdentificadorValido(campo) ||
                (!string.IsNullOrEmpty(condicaoAdicional) && !IdentificadorValido(condicaoAdicional)))
                return false;

            // Example: ("pais", "pai_nome", "Chile", "pai_fk_id_empresa", "3") builds SELECT
            // COUNT(*) FROM pais WHERE pai_nome = @valor AND pai_fk_id_empresa =
            // @valorCondicaoAdicional.
            string query = "SELECT COUNT(*) FROM " + tabela + " WHERE " + campo + " = @valor";

            if (!string.IsNullOrEmpty(condicaoAdicional))
                query += " AND " + condicaoAdicional + " = @valorCondicaoAdicional";

            int contador = 0;

            try
            {
                NpgsqlCommand mCommand = new NpgsqlCommand(query, mConexion.getConexionPostgreSQL());
                mCommand.Parameters.AddWithValue("@valor", valor);

                if (!string.IsNullOrEmpty(condicaoAdicional))
                    mCommand.Parameters.AddWithValue("@valorCondicaoAdicional", valorCondicaoAdicional);

                contador = Convert.ToInt32(mCommand.ExecuteScalar());
            }
            catch (NpgsqlException mErro)
            {
                ErroHelper.Mostrar(mErro, "Erro ao consultar o banco de dados");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            // contador stays 0 after an error, so a failed query reports that nothing exists.
            return contador > 0; // Retorna true se a condição existir
        }

        /// <summary>
        /// Exact, case-sensitive name match inside the company. It spans every supplier and
        /// includes soft-deleted rows, unlike fa_VerificaDuplicadoFornecedorBancoAtivo.
        /// </summary>
        public bool fa_FornecedorBancoExiste(string nomeFornecedorBanco)
        {
            string query = "SELECT COUNT(*) FROM fornecedor_banco WHERE fba_banco_nome = @fba_banco_nome AND fba_fk_id_empresa = @idEmpresa";

            int contador = 0;

            try
            {
                NpgsqlCommand mCommand = new NpgsqlCommand(query, mConexion.getConexionPostgreSQL());
                mCommand.Parameters.AddWithValue("@fba_banco_nome", nomeFornecedorBanco);
                mCommand.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);

                contador = Convert.ToInt32(mCommand.ExecuteScalar());
            }
            catch (NpgsqlException mErro)
            {
                ErroHelper.Mostrar(mErro, "Erro ao consultar o banco de dados");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return contador > 0; // Retorna true se a condição existir
        }

        /// <summary>
        /// Loads campo from every row that passes the extra condition and compares each value in
        /// memory with valor, returning true at the first similar one. Returns false when nothing
        /// is similar, when validation fails, or after a shown error.
        /// </summary>
        public bool fa_EntidadeExisteTesteLevenshtein(string tabela, string campo, string valor, string condicaoAdicional, string valorCondicaoAdicional)
        {
			// Normaliza o valor de entrada antes da comparacao
			string valorNormalizado = normalizarDado(valor);

            // Here the extra condition is required. An empty condicaoAdicional fails
            // IdentificadorValido and the method returns false.
            if (!IdentificadorValido(tabela) || !IdentificadorValido(campo) || !IdentificadorValido(condicaoAdicional))
                return false;

			// valor is not part of the SQL. The similarity test runs in C#, so every value that
			// passes the condition is transferred from the server.
			string query = "SELECT " + campo + " FROM " + tabela + " WHERE " + condicaoAdicional + " = @valorCondicaoAdicional";

            try
            {
                NpgsqlCommand mCommand = new NpgsqlCommand(query, mConexion.getConexionPostgreSQL());
                mCommand.Parameters.AddWithValue("@valorCondicaoAdicional", valorCondicaoAdicional);

                NpgsqlDataReader dados = mCommand.ExecuteReader(System.Data.CommandBehavior.Default);

                while (dados.Read())
                {
					// Normaliza o dado do banco antes da comparacao
					string nomeDoBanco = normalizarDado(dados.GetString(dados.GetOrdinal(campo)));

                    // Stops at the first row within the similarity threshold. The rest of the rows
                    // are not read.
                    if (valoresSimilares(valorNormalizado, nomeDoBanco))
                    {
                        dados.Close();
                        return true;
                    }
                }

                dados.Close();
            }
            catch (NpgsqlException mErro)
            {
                ErroHelper.Mostrar(mErro, "Erro ao consultar o banco de dados");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            return false;
        }

        /// <summary>
        /// Compares the name against every bank name of the company, across all suppliers and
        /// including soft-deleted rows.
        /// </summary>
        public bool fa_FornecedorBancoExisteTesteLevenshtein(string nomeFornecedorBanco)
        {
            string query = "SELECT fba_banco_nome FROM fornecedor_banco WHERE fba_fk_id_empresa = @idEmpresa";

			// Normaliza o valor de entrada antes da comparacao
			string valorNormalizado = normalizarDado(nomeFornecedorBanco);

			try
            {
                NpgsqlCommand mCommand = new NpgsqlCommand(query, mConexion.getConexionPostgreSQL());
                mCommand.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);

                NpgsqlDataReader dados = mCommand.ExecuteReader(System.Data.CommandBehavior.Default);

                while (dados.Read())
                {
					// Normaliza o dado do banco antes da comparacao
					string nomeDoBanco = normalizarDado(dados.GetString(dados.GetOrdinal("fba_banco_nome")));

                    // The threshold scales with the length of the typed name only. For example, if
                    // g_FatorDistanciaLevenshtein were 0.2, "banco azul" (10 characters) would
                    // give a limit of 2.0. Distance 1 would then count as similar, but 2 would
                    // not, because the test is strict less-than.
                    if (valoresSimilares(valorNormalizado, nomeDoBanco))
                    {
                        mConexion.closeConexionPostgreSQL();
                        return true;
                    }
                }

                dados.Close();
            }
            catch (NpgsqlException mErro)
            {
                ErroHelper.Mostrar(mErro, "Erro ao consultar o banco de dados");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            return false;
        }

        //Compara os nomes e verifica se são parecidos.
        private bool valoresSimilares(string nome1, string nome2)
        {
			// Calcular distância de Levenshtein
			int distancia = CalcularDistanciaLevenshtein(nome1, nome2);
			// Verificar similaridade entre uma string e a outra.
			double limiteSimilaridade = contaCaracteres(nome1) * gv.GlobalVariables.g_FatorDistanciaLevenshtein; // ajusta a sensibilidade conforme necessário	
			// Verificar se a distância está dentro do fator de similaridade multiplicado pela contagem de caracteres da string
			return distancia < limiteSimilaridade;
		}

		//Conta a qauntidade de caracteres da string de entrada.
		private int contaCaracteres(string nome)
		{
			// Counts UTF-16 code units, which is the length the similarity threshold is multiplied
			// by.
			return nome.Length;
		}

		//Normaliza dado de entrada em letras minusculas e sem espacos extras.
		private string normalizarDado(string nome)
		{
			// Only trims the ends and lowers the case with invariant rules. Inner spaces and
			// accents are kept, so "Banco  Azul" with two inner spaces is still one edit away from
			// "banco azul".
			return nome.Trim().ToLowerInvariant();
		}

		//Calcula a Distancia de Levenshtein, o total de substituicoes, remocoes e inclusoes para transformar uma string na outra.
		private int CalcularDistanciaLevenshtein(string s, string t)
		{
			// dp[i, j] holds the edit distance between the first i characters of s and the first j
			// characters of t. The answer is read from dp[m, n].
			int m = s.Length;
			int n = t.Length;
			int[,] dp = new int[m + 1, n + 1];

			// With an empty string, the distance is the other string's length. Example: "abc"
			// against "" gives 3.
			if (m == 0) return n;
			if (n == 0) return m;

			// Inicializar a primeira linha e coluna da matriz dp
			for (int i = 0; i <= m; dp[i, 0] = i++) { }
			// The first column (the preceding loop) and this first row hold the cost of building a
			// prefix from nothing: dp[i, 0] = i and dp[0, j] = j. The assignment in the loop
			// header stores the index and then increments it.
			for (int j = 0; j <= n; dp[0, j] = j++) { }

			//Preencher a matriz dp
			for (int i = 1; i <= m; i++)
			{
				for (int j = 1; j <= n; j++)
				{
					// Comparison is ordinal and case-sensitive. The callers lower-case both sides
					// before calling.
					int cost = (t[j - 1] == s[i - 1]) ? 0 : 1;
					// Takes the cheapest of a deletion, an insertion, or a match or substitution
					// on the diagonal. Example: "casa" against "cama" differs only at the third
					// character, so the result is 1.
					dp[i, j] = Math.Min(Math.Min(dp[i - 1, j] + 1, dp[i, j - 1] + 1), dp[i - 1, j - 1] + cost);
				}
			}

			return dp[m, n];
		}
		

		/// <summary>
		/// Exact account-number match inside the company, across all suppliers and including
		/// soft-deleted rows. A database error shows a message and yields false.
		/// </summary>
		public bool fa_FornecedorBancoUnidadeExiste(string fba_numero_conta)
        {
            string query = "SELECT COUNT(*) FROM fornecedor_banco WHERE fba_numero_conta = @fba_numero_conta AND fba_fk_id_empresa = @idEmpresa";

            int contador = 0;

            try
            {
                NpgsqlCommand mCommand = new NpgsqlCommand(query, mConexion.getConexionPostgreSQL());
                mCommand.Parameters.AddWithValue("@fba_numero_conta", fba_numero_conta);
                mCommand.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);

                contador = Convert.ToInt32(mCommand.ExecuteScalar());
            }
            catch (NpgsqlException mErro)
            {
                ErroHelper.Mostrar(mErro, "Erro 1 ao consultar o banco de dados");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return contador > 0; // Retorna true se a condição existir
        }

        /// <summary>
        /// Same company-wide fuzzy name comparison as fa_FornecedorBancoExisteTesteLevenshtein:
        /// every bank name of the company, true at the first similar one.
        /// </summary>
        public bool fa_FornecedorBancoExisteUnidadeTesteLevenshtein(string nomeFornecedorBanco)
        {
            string query = "SELECT fba_banco_nome FROM fornecedor_banco WHERE fba_fk_id_empresa = @idEmpresa";

			// Normaliza o valor de entrada antes da comparacao
			string valorNormalizado = normalizarDado(nomeFornecedorBanco);

			try
            {
                NpgsqlCommand mCommand = new NpgsqlCommand(query, mConexion.getConexionPostgreSQL());
                mCommand.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);

                NpgsqlDataReader dados = mCommand.ExecuteReader(System.Data.CommandBehavior.Default);

                while (dados.Read())
                {
					// Normaliza o dado do banco antes da comparacao
					string nomeDoBanco = normalizarDado(dados.GetString(dados.GetOrdinal("fba_banco_nome")));


                    if (valoresSimilares(valorNormalizado, nomeDoBanco))
                    {
                        mConexion.closeConexionPostgreSQL();
                        return true;
                    }
                }

                dados.Close();
            }
            catch (NpgsqlException mErro)
            {
                ErroHelper.Mostrar(mErro, "Erro ao consultar o banco de dados");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            return false;
        }

        // Função auxiliar para obter a posição da area de acesso no ranking
        public int ObterPosicaoRanking(int id)
        {
            // Returns the zero-based position of id among the company's area_acesso ids in
            // ascending order, or -1 when it is absent or on error. Example: for ids 4, 7 and 9,
            // id 7 gives 1.
            int posicao = -1;

            // Estabelecer a conexão com o banco de dados
            string selectQuery = "SELECT id_area_acesso FROM area_acesso WHERE aa_fk_id_company = @idEmpresa ORDER BY id_area_acesso";
            NpgsqlConnection dbConnection = mConexion.getConexionPostgreSQL();
            NpgsqlCommand command = new NpgsqlCommand(selectQuery, dbConnection);
			// The company here comes from g_LoginPasswordIdEmpresa, not from
			// id_empresaUsuarioLogado like the other queries.
			command.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.g_LoginPasswordIdEmpresa);

			try
            {
                // Executar a consulta
                NpgsqlDataReader reader = command.ExecuteReader(System.Data.CommandBehavior.Default);

                int posAtual = 0;
                while (reader.Read())
                {
                    if (reader.GetInt32(reader.GetOrdinal("id_area_acesso")) == id)
                    {
                        posicao = posAtual;
                        break;
                    }
                    posAtual++;
                }
            }
            catch (NpgsqlException ex)
            {
                // Errors are written to the console instead of shown in a dialog, and the method
                // then returns -1.
                Console.WriteLine("Erro ao acessar o banco de dados: " + ex.Message);
            }
            finally
            {
                // Fechar a conexão
                if (dbConnection.State == System.Data.ConnectionState.Open)
                {
                    // Closes the connection object directly instead of going through
                    // closeConexionPostgreSQL.
                    dbConnection.Close();
                }
            }

            return posicao;
        }

        /// <summary>
        /// Adds one row with six cells in the order given, so the grid needs at least six columns
        /// laid out in that order. The account number is shown unmasked.
        /// </summary>
        public void AdicionarLinhaAoDataGridView(DataGridView dgvDatos, GetSetGlobal vGetSetGItem)
        {
            dgvDatos.Rows.Add(
                vGetSetGItem.id_fornecedor_banco,       // 0
                vGetSetGItem.fba_banco_nome,            // 1
                vGetSetGItem.fba_numero_conta,          // 2
                vGetSetGItem.lp_fk_id_area_acesso,      // 3
                vGetSetGItem.lp_fk_id_posto_acesso,     // 4
                vGetSetGItem.lp_fk_id_grupo_acesso      // 5
            );
        }

        /// <summary>
        /// Physically deletes the row, so the restore methods can no longer bring it back. The
        /// company filter keeps another company's row with the same id untouched. Returns false
        /// when nothing was deleted or after a shown error.
        /// </summary>
        public bool excluirPermanente(int id)
        {
            bool resultado = false;
            NpgsqlConnection cn = null;

            string delete = "DELETE FROM fornecedor_banco WHERE id_fornecedor_banco = @id_fornecedor_banco AND fba_fk_id_empresa = @idEmpresaLogada";

            try
            {
                cn = mConexion.getConexionPostgreSQL();
                using (NpgsqlCommand comando = new NpgsqlCommand(delete, cn))
                {
                    comando.Parameters.Add(new NpgsqlParameter("@id_fornecedor_banco", id));
                    comando.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                    resultado = comando.ExecuteNonQuery() > 0;
                }
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao excluir permanentemente o elemento no banco de dados");
            }
            finally
            {
                if (cn != null)
                {
                    // Closes the connection directly instead of through closeConexionPostgreSQL.
                    cn.Close();
                }
            }

            return resultado;
        }
    }
}
