/*
 * Reads and writes supplier rows in the PostgreSQL table fornecedor through Npgsql, and most
 * statements are limited to the company id held in gv.GlobalVariables.id_empresaUsuarioLogado. An
 * insert runs in a transaction: it takes an advisory lock for that company, computes the next
 * numeric code and then inserts the row. Updates, soft deletes (for_excluir), restores and hard
 * deletes each run as a single statement. Reads append SQL fragments that derive the country name,
 * origin, currency code, incoterm and fiscal address, and those fragments only run after
 * AdicionarParametrosDerivados has added their parameters. The count and both paged reads share
 * the WHERE text and parameters from MontarWhereConsulta, and the duplicate checks compare values
 * either exactly or by Levenshtein distance.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Npgsql;
using LANLENOR.BD;
using LANLENOR.Class;
using LANLENOR.GetSetManagement;

namespace LANLENOR
{
    /// <summary>
    /// Keeps no per-record state. Callers pass GetSetGlobal items in and get new ones back. The one
    /// exception is consultaGetSetGlobal, which also leaves its last result in mGetSetGlobal. Most
    /// public methods ask mConexion for a connection when called and call closeConexionPostgreSQL
    /// in a finally block, so nothing opened by one call is meant to outlive it.
    /// </summary>
    internal class classTblFornecedorCad
    {
        #region Atributos
        // Stores a connection to the PostgreSQL database
        // Armazena uma conexão ao banco de dados PostgreSQL
        ConexionNpgsqlPostgreSQL mConexion;
        // Stores a list of instances of the GetSetGlobal class
        // Armazena uma lista de instâncias da classe GetSetGlobal
        private List<GetSetGlobal> mGetSetGlobal;
        #endregion

        #region Constructor
        // Constructor
        // Construtor
        public classTblFornecedorCad()
        {
            // Created once per instance. Every method asks it for its NpgsqlConnection at call
            // time instead of keeping a connection in a field.
            mConexion = new ConexionNpgsqlPostgreSQL();
            // This list is filled only by consultaGetSetGlobal, which starts it anew on each call.
            mGetSetGlobal = new List<GetSetGlobal>();
        }
        #endregion

        #region Derivados - campos calculados a partir da tabela fornecedor
        // Pais (com traducao via pais_traducao), origem, moeda, incoterm e endereco fiscal.
        // Parametros: @cultura, @idioma, @empresaIso2, @idEmpresaDerivados.
        private const string SELECT_PAIS_NOME = " COALESCE((" + 
            "SELECT COALESCE(" +
            "   (SELECT t1.ptr_nome FROM pais_traducao t1 WHERE t1.ptr_fk_id_pais = pc.id_pais AND t1.ptr_cultura = @cultura AND t1.ptr_excluir = 0" +
            " AND (t1.ptr_fk_id_empresa = @idEmpresaDerivados OR t1.ptr_fk_id_empresa = 0) ORDER BY t1.ptr_fk_id_empresa DESC LIMIT 1)," +
            "   (SELECT t2.ptr_nome FROM pais_traducao t2 WHERE t2.ptr_fk_id_pais = pc.id_pais AND t2.ptr_cultura = @idioma  AND t2.ptr_excluir = 0" +
            " AND (t2.ptr_fk_id_empresa = @idEmpresaDerivados OR t2.ptr_fk_id_empresa = 0) ORDER BY t2.ptr_fk_id_empresa DESC LIMIT 1)," +
            "   pc.pai_nome)" +
            "  FROM pais pc WHERE pc.id_pais = fornecedor.for_fk_id_pais_constituicao AND (pc.pai_fk_id_empresa = @idEmpresaDerivados OR pc.pai_fk_id_empresa = 0)), '') AS for_pais_nome ";

        private const string SELECT_ORIGEM = " CASE WHEN @empresaIso2 IS NULL OR @empresaIso2 = '' THEN 'no_definido' " +
            "     WHEN fornecedor.for_fk_id_pais_constituicao IS NULL THEN 'no_definido' " +
            "     WHEN (SELECT po.pai_iso2 FROM pais po WHERE po.id_pais = fornecedor.for_fk_id_pais_constituicao AND (po.pai_fk_id_empresa = @idEmpresaDerivados OR po.pai_fk_id_empresa = 0)) = @empresaIso2 " +
            "          THEN 'nacional' " +
            "     ELSE 'internacional' END AS for_origem ";

        /// <summary>
        /// A scalar subquery per row. A NULL for_fk_id_moeda, or a currency owned by another
        /// company (not the current one or the shared id 0), leaves the subquery empty, and
        /// COALESCE turns that into ''.
        /// </summary>
        private const string SELECT_MOEDA_CODIGO = " COALESCE((SELECT m.mo_codigo FROM moeda m WHERE m.id_moeda = fornecedor.for_fk_id_moeda AND (m.mo_fk_id_empresa = @idEmpresaDerivados OR m.mo_fk_id_empresa = 0)), '') AS for_moeda_codigo ";
        /// <summary>
        /// Same pattern as the currency fragment. A missing incoterm, or one from another company,
        /// becomes '' rather than NULL, so Txt never has to handle NULL for this column.
        /// </summary>
        private const string SELECT_INCOTERM_SIGLA = " COALESCE((SELECT ic.inc_sigla FROM incoterm ic WHERE ic.id_incoterm = fornecedor.for_fk_id_incoterm AND (ic.inc_fk_id_empresa = @idEmpresaDerivados OR ic.inc_fk_id_empresa = 0)), '') AS for_incoterm_sigla ";

        // Endereco fiscal vem sempre da tabela fornecedor_endereco (tipo 'fiscal'), resumido em uma string.
        private const string SELECT_ENDERECO_FISCAL = " COALESCE((SELECT TRIM(BOTH ', ' FROM CONCAT_WS(', ', e.fen_endereco, e.fen_cidade, e.fen_estado)) " +
            " FROM fornecedor_endereco e " +
            " WHERE e.fen_fk_id_fornecedor = fornecedor.id_fornecedor " +
            "   AND e.fen_fk_id_empresa = @idEmpresaDerivados " +
            "   AND e.fen_tipo = 'fiscal' AND e.fen_excluir = 0 LIMIT 1), '') AS for_endereco_fiscal ";

        /// <summary>
        /// Adds the four parameters that the derived SQL fragments reference. It must be called on
        /// any command whose text includes SELECT_PAIS_NOME, SELECT_ORIGEM, SELECT_MOEDA_CODIGO,
        /// SELECT_INCOTERM_SIGLA or SELECT_ENDERECO_FISCAL, or the statement fails on an unknown
        /// parameter. The country name fragment first tries a pais_traducao row for the full
        /// culture, then one for the two-letter language, and finally falls back to pais.pai_nome.
        /// Within each try, ORDER BY ptr_fk_id_empresa DESC LIMIT 1 prefers the company's own
        /// translation over the shared row with id 0.
        /// </summary>
        private static void AdicionarParametrosDerivados(NpgsqlCommand mCommand)
        {
            // The culture comes from the current thread's UI culture, so the same supplier can
            // show a different country name on threads set to different cultures.
            string cultura = System.Threading.Thread.CurrentThread.CurrentUICulture.Name;
            // The invariant culture has an empty Name. That case falls back to "en-US", so the
            // idioma step below still has at least two characters to cut.
            if (string.IsNullOrEmpty(cultura)) { cultura = "en-US"; }
            // Worked example: "pt-BR" gives idioma "pt", and "en-US" gives "en". The Length check
            // only protects against a one-character culture name.
            string idioma = cultura.Length >= 2 ? cultura.Substring(0, 2).ToLowerInvariant() : "en";
            // The full culture name is matched against ptr_cultura in the first translation
            // lookup.
            mCommand.Parameters.AddWithValue("@cultura", cultura);
            // Used by the second translation lookup, which runs only when no row matches the full
            // culture name.
            mCommand.Parameters.AddWithValue("@idioma", idioma);

            // Country ISO2 for the current user's company.
            // Empty/Unknown => 'origem' is derived per-supplier as 'no_definido' (see SQL CASE).
            mCommand.Parameters.AddWithValue("@empresaIso2", gv.GlobalVariables.paisIso2EmpresaUsuarioLogado ?? "");
            // Every fragment accepts rows of this company or rows whose company column is 0. Id 0
            // therefore acts as data shared by all companies.
            mCommand.Parameters.AddWithValue("@idEmpresaDerivados", gv.GlobalVariables.id_empresaUsuarioLogado);
        }
        /// <summary>
        /// Maps blank input to SQL NULL and trims the rest. For example, "  " becomes DBNull and "
        /// Acme " becomes "Acme". It is used for the optional text columns so that empty form
        /// fields are stored as NULL, not as empty strings.
        /// </summary>
        private static object TextoOuDBNull(string valor) { return string.IsNullOrWhiteSpace(valor) ? (object)DBNull.Value : valor.Trim(); }
        /// <summary>
        /// Passes a missing int? as DBNull.Value, because the boxed value of a null Nullable is not
        /// accepted as a database NULL by the parameter.
        /// </summary>
        private static object ValorOuDBNull(int? valor) { return valor == null ? (object)DBNull.Value : valor.Value; }

        // Aceita apenas nomes simples de tabela/coluna (opcionalmente "tabela.coluna").
        private static bool IdentificadorValido(string nome)
        {
            // Table and column names cannot be bound as parameters, so any name that
            // fa_EntidadeExiste or fa_EntidadeExisteTesteLevenshtein interpolates into SQL must
            // pass this pattern first. The pattern accepts "fornecedor" and
            // "fornecedor.for_codigo". It rejects "a b", "x;y", "a.b.c", "1col" and an empty or
            // null name.
            return !string.IsNullOrEmpty(nome) && Regex.IsMatch(nome, "^[A-Za-z_][A-Za-z0-9_]*(\\.[A-Za-z_][A-Za-z0-9_]*)?$");
        }
        #endregion

        /// <summary>
        /// Inserts a new supplier and assigns its code. The steps are: begin a transaction, take a
        /// transaction-scoped advisory lock keyed by the company, read the highest numeric code and
        /// add one, format the result to six digits, and insert. It has a side effect:
        /// elementList.for_codigo is overwritten with the generated code before the INSERT runs, so
        /// the caller sees the new code even if the insert then fails. An NpgsqlException returns
        /// false after a rollback. The InvalidOperationException thrown by the guards is not caught
        /// here; it propagates after the finally block has rolled back.
        /// </summary>
        public bool agregarFornecedor(GetSetGlobal elementList)
        {
            // Codigo (for_codigo) gerado sequencialmente por empresa
            // (trava advisory + consulta, na mesma transacao do INSERT).
            const string sql =
                "INSERT INTO fornecedor ( " +
                " for_codigo, for_razao_social, for_nome_comercial, for_tipo, for_situacao, for_cadastro_provisorio, " +
                " for_fk_id_pais_constituicao, for_tipo_identificacao_fiscal, for_identificacao_fiscal, for_identificacao_fiscal_outro, " +
                " for_site, for_idioma, for_observacao, " +
                " for_categoria, for_descricao_fornecimento, for_condicao_pagamento, for_fk_id_moeda, for_tipo_documento_fiscal, " +
                " for_prazo_medio_dias, for_fk_id_incoterm, for_observacao_comercial, " +
                " for_ativo, for_excluir, for_fk_id_empresa, for_fk_id_login_password) " +
                "VALUES ( @for_codigo, @for_razao_social, @for_nome_comercial, @for_tipo, @for_situacao, @for_cadastro_provisorio, " +
                " @for_fk_id_pais_constituicao, @for_tipo_identificacao_fiscal, @for_identificacao_fiscal, @for_identificacao_fiscal_outro, " +
                " @for_site, @for_idioma, @for_observacao, " +
                " @for_categoria, @for_descricao_fornecimento, @for_condicao_pagamento, @for_fk_id_moeda, @for_tipo_documento_fiscal, " +
                " @for_prazo_medio_dias, @for_fk_id_incoterm, @for_observacao_comercial, " +
                " @for_ativo, 0, @for_fk_id_empresa, @for_fk_id_login_password);";

            // tx doubles as a state flag. It is non-null while a transaction is open, and it is
            // set to null right after Commit, so the finally block can tell whether a rollback is
            // still needed.
            NpgsqlTransaction tx = null;
            try
            {
                NpgsqlConnection connection = mConexion.getConexionPostgreSQL();
                // The lock and the code query must share this transaction. pg_advisory_xact_lock
                // holds the lock only until the transaction ends, so without the transaction the
                // lock would be released before the INSERT runs.
                tx = connection.BeginTransaction();

                // 1) Reserva exclusiva por empresa (libera ao commitar/rollar)
                using (var lockCmd = new NpgsqlCommand(
                    "SELECT pg_advisory_xact_lock(hashtext('fornecedor_codigo'), @for_fk_id_empresa)", connection, tx))
                {
                    // The second lock key is the company id. Concurrent inserts for the same
                    // company wait for each other, while inserts for different companies use
                    // different keys and do not block each other.
                    lockCmd.Parameters.AddWithValue("@for_fk_id_empresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                    // Blocks here until any other transaction holding the same
                    // (hashtext('fornecedor_codigo'), company) key has committed or rolled back.
                    lockCmd.ExecuteNonQuery();
                }

                // 2) Maior numero puramente numerico desta empresa + 1
                //    (codigos nao numericos como "ABC" sao ignorados no calculo)
                int nextCodigo;
                // Only codes made entirely of digits take part, so the CAST never sees text such
                // as "ABC". Worked example: codes '000007', '000012' and 'ABC' give MAX = 12, and
                // the next code is 13. A company with no numeric codes gets COALESCE(NULL, 0) + 1
                // = 1.
                const string sqlMax =
                    "SELECT COALESCE(MAX(CAST(for_codigo AS INTEGER)), 0) + 1 " +
                    " FROM fornecedor WHERE for_fk_id_empresa = @for_fk_id_empresa " +
                    "   AND for_codigo ~ '^[0-9]+$'";
                using (var maxCmd = new NpgsqlCommand(sqlMax, connection, tx))
                {
                    maxCmd.Parameters.AddWithValue("@for_fk_id_empresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                    // ExecuteScalar returns the single value of the single row. It is an integer
                    // expression, so Convert.ToInt32 below turns it into an int.
                    object maxRes = maxCmd.ExecuteScalar();
                    // The COALESCE in the query already replaces NULL, so this branch only fires
                    // if the command returns no value at all. The exception it throws skips the
                    // INSERT and leaves the transaction for the finally block.
                    if (maxRes == null || maxRes is DBNull)
                    {
                        throw new InvalidOperationException(
                            "Nao foi possivel gerar o codigo do fornecedor (consulta nao devolveu valor).");
                    }
                    nextCodigo = Convert.ToInt32(maxRes);
                }
                // Guards against a non-positive result before it is formatted. The format "D6"
                // pads to at least six digits without truncating, so 13 becomes "000013" and
                // 1234567 stays "1234567".
                if (nextCodigo <= 0)
                {
                    throw new InvalidOperationException(
                        "Codigo de fornecedor invalido calculado: " + nextCodigo);
                }
                // 6 caracteres com zeros a esquerda.
                elementList.for_codigo = nextCodigo.ToString("D6", CultureInfo.InvariantCulture);

                // 3) INSERT dentro da mesma transacao (a trava esta junto do INSERT, sem corrida entre usuarios)
                using (var cmd = new NpgsqlCommand(sql, connection, tx))
                {
                    // Adds the parameters shared with the UPDATE, including @for_ativo and
                    // @for_fk_id_empresa. The code and the creating user are added after it
                    // because PreencherParametrosFornecedor deliberately leaves them out. The
                    // parameters are named, so the order of the Add calls does not matter.
                    PreencherParametrosFornecedor(cmd, elementList);
                    // Uses the code computed above under the lock, not anything the caller put in
                    // elementList.for_codigo beforehand.
                    cmd.Parameters.AddWithValue("@for_codigo", elementList.for_codigo);
                    // Records the logged-in user as the creator. The list queries later join
                    // login_password through this column to get the access area, post and group
                    // ids.
                    cmd.Parameters.AddWithValue("@for_fk_id_login_password", gv.GlobalVariables.idUsuarioLogado);

                    // Runs inside tx. Until the Commit below, other sessions cannot see the row,
                    // and the advisory lock is still held.
                    int filasAfetadas = cmd.ExecuteNonQuery();
                    // The commit makes the row visible and releases the advisory lock together, so
                    // the next waiting insert reads a MAX that already includes this code.
                    tx.Commit();
                    // Clearing tx stops the finally block from rolling back a transaction that has
                    // already been committed.
                    tx = null;
                    return filasAfetadas > 0;
                }
            }
            catch (NpgsqlException ex)
            {
                // Reached when any database call fails. At this point tx is still set, so a
                // rollback is attempted.
                if (tx != null)
                {
                    // A failed rollback is swallowed so that the original database error is the
                    // one shown to the user.
                    try { tx.Rollback(); } catch { }
                }
                // Shows the error to the user and reports failure through the return value instead
                // of throwing.
                ErroHelper.Mostrar(ex, "Erro ao inserir no banco de dados");
                return false;
            }
            finally
            {
                // Reached with tx still set on every path except a successful commit. This
                // includes the InvalidOperationException from the code guards, which propagates
                // after this rollback has released the advisory lock.
                if (tx != null)
                {
                    try { tx.Rollback(); } catch { }
                    // Disposed only while tx is still set. After a successful commit, tx is null
                    // and this cleanup is skipped.
                    tx.Dispose();
                }
                // Runs on every path, including success and rethrown exceptions.
                mConexion.closeConexionPostgreSQL();
            }
        }

        /// <summary>
        /// A simpler insert that writes only the code, company name, active and deleted flags,
        /// company and creating user. It takes for_codigo exactly as the caller set it: there is no
        /// lock, no transaction and no code generation, so two calls can store the same code. Any
        /// exception propagates to the caller after the finally block.
        /// </summary>
        public bool agregarFornecedor__(GetSetGlobal elementList)
        {
            // Create the SQL string
            string sqlComand = "INSERT INTO fornecedor (for_codigo, for_razao_social, for_ativo, for_excluir, for_fk_id_empresa, for_fk_id_login_password) values (@for_codigo, @for_razao_social, @for_ativo, @for_excluir, @for_fk_id_empresa, @for_fk_id_login_password);";

            // Create a new NpgsqlCommand from the query and connection
            NpgsqlCommand cmd = new NpgsqlCommand(sqlComand, mConexion.getConexionPostgreSQL())
            {
                Parameters =
                {
                    new NpgsqlParameter("@for_codigo", elementList.for_codigo),
                    new NpgsqlParameter("@for_razao_social", elementList.for_razao_social),
                    new NpgsqlParameter("@for_ativo", 1),
                    new NpgsqlParameter("@for_excluir", (object)0),
                    new NpgsqlParameter("@for_fk_id_empresa", gv.GlobalVariables.id_empresaUsuarioLogado),
                    new NpgsqlParameter("@for_fk_id_login_password", gv.GlobalVariables.idUsuarioLogado)
                }
            };

            // Returns true when at least one row was inserted.
            try
            {
                // Assign the value to the result variable
                bool result = cmd.ExecuteNonQuery() > 0;
                // Return the value
                return result;
            }
            finally
            {
                // Runs even if ExecuteNonQuery throws. The exception is not caught here.
                mConexion.closeConexionPostgreSQL();
            }
        }

        // Fills the params shared by INSERT and UPDATE. The code (for_codigo) is NOT set here.
        // Preenche os parametros comuns ao INSERT e ao UPDATE. O codigo (for_codigo) NAO e tratado aqui.
        private static void PreencherParametrosFornecedor(NpgsqlCommand cmd, GetSetGlobal f)
        {
            // The company name is the only text field sent as "" instead of NULL when it is
            // missing, so a null for_razao_social still satisfies a NOT NULL column.
            cmd.Parameters.AddWithValue("@for_razao_social", f.for_razao_social ?? "");
            // Optional text fields go through TextoOuDBNull, so blank input is stored as NULL and
            // other input is stored trimmed.
            cmd.Parameters.AddWithValue("@for_nome_comercial", TextoOuDBNull(f.for_nome_comercial));
            // An empty or null tipo defaults to "produtos".
            cmd.Parameters.AddWithValue("@for_tipo", string.IsNullOrEmpty(f.for_tipo) ? "produtos" : f.for_tipo);
            // An empty or null situacao defaults to "ativo" in the stored column.
            cmd.Parameters.AddWithValue("@for_situacao", string.IsNullOrEmpty(f.for_situacao) ? "ativo" : f.for_situacao);
            // Sent as the raw int from the item, with no default.
            cmd.Parameters.AddWithValue("@for_cadastro_provisorio", f.for_cadastro_provisorio);
            // Optional foreign keys and numbers are stored as NULL when the int? has no value.
            cmd.Parameters.AddWithValue("@for_fk_id_pais_constituicao", ValorOuDBNull(f.for_fk_id_pais_constituicao));
            cmd.Parameters.AddWithValue("@for_tipo_identificacao_fiscal", TextoOuDBNull(f.for_tipo_identificacao_fiscal));
            cmd.Parameters.AddWithValue("@for_identificacao_fiscal", TextoOuDBNull(f.for_identificacao_fiscal));
            cmd.Parameters.AddWithValue("@for_identificacao_fiscal_outro", TextoOuDBNull(f.for_identificacao_fiscal_outro));
            cmd.Parameters.AddWithValue("@for_site", TextoOuDBNull(f.for_site));
            cmd.Parameters.AddWithValue("@for_idioma", TextoOuDBNull(f.for_idioma));
            cmd.Parameters.AddWithValue("@for_observacao", TextoOuDBNull(f.for_observacao));
            cmd.Parameters.AddWithValue("@for_categoria", TextoOuDBNull(f.for_categoria));
            cmd.Parameters.AddWithValue("@for_descricao_fornecimento", TextoOuDBNull(f.for_descricao_fornecimento));
            cmd.Parameters.AddWithValue("@for_condicao_pagamento", TextoOuDBNull(f.for_condicao_pagamento));
            // A NULL currency key makes SELECT_MOEDA_CODIGO return '' when the supplier is read
            // back.
            cmd.Parameters.AddWithValue("@for_fk_id_moeda", ValorOuDBNull(f.for_fk_id_moeda));
            cmd.Parameters.AddWithValue("@for_tipo_documento_fiscal", TextoOuDBNull(f.for_tipo_documento_fiscal));
            cmd.Parameters.AddWithValue("@for_prazo_medio_dias", ValorOuDBNull(f.for_prazo_medio_dias));
            // A NULL incoterm key likewise reads back as an empty for_incoterm_sigla.
            cmd.Parameters.AddWithValue("@for_fk_id_incoterm", ValorOuDBNull(f.for_fk_id_incoterm));
            cmd.Parameters.AddWithValue("@for_observacao_comercial", TextoOuDBNull(f.for_observacao_comercial));
            // 'ativo' apenas deriva do campo de situacao de negocio.
            cmd.Parameters.AddWithValue("@for_ativo", (f.for_situacao == "ativo") ? 1 : 0);
            // The company always comes from the logged-in user, never from f.for_fk_id_empresa, so
            // a caller cannot write a row into another company.
            cmd.Parameters.AddWithValue("@for_fk_id_empresa", gv.GlobalVariables.id_empresaUsuarioLogado);
        }

        /// <summary>
        /// Overwrites every editable column of one supplier. It leaves for_codigo, for_excluir and
        /// for_fk_id_login_password unchanged. The WHERE clause requires both the id and the
        /// logged-in company, so an id belonging to another company updates nothing and the method
        /// returns false. Exceptions are not caught here.
        /// </summary>
        public bool alteraFornecedor(GetSetGlobal elementList)
        {
            string sqlComand = " UPDATE fornecedor SET for_razao_social = @for_razao_social, for_nome_comercial = @for_nome_comercial, for_tipo = @for_tipo, for_situacao = @for_situacao, " +
                "for_cadastro_provisorio = @for_cadastro_provisorio, for_fk_id_pais_constituicao = @for_fk_id_pais_constituicao, for_tipo_identificacao_fiscal = @for_tipo_identificacao_fiscal, " +
                "for_identificacao_fiscal = @for_identificacao_fiscal, for_identificacao_fiscal_outro = @for_identificacao_fiscal_outro, for_site = @for_site, for_idioma = @for_idioma, for_observacao = @for_observacao, " +
                "for_categoria = @for_categoria, for_descricao_fornecimento = @for_descricao_fornecimento, for_condicao_pagamento = @for_condicao_pagamento, " +
                "for_fk_id_moeda = @for_fk_id_moeda, for_tipo_documento_fiscal = @for_tipo_documento_fiscal, for_prazo_medio_dias = @for_prazo_medio_dias, for_fk_id_incoterm = @for_fk_id_incoterm, " +
                "for_observacao_comercial = @for_observacao_comercial, for_ativo = @for_ativo " +
                "WHERE id_fornecedor = @id_fornecedor AND for_fk_id_empresa = @idEmpresaLogada";

            using (var cmd = new NpgsqlCommand(sqlComand, mConexion.getConexionPostgreSQL()))
            {
                PreencherParametrosFornecedor(cmd, elementList);
                // The row is identified by elementList.id_fornecedor. If the id is 0 or unknown,
                // no row matches.
                cmd.Parameters.AddWithValue("@id_fornecedor", elementList.id_fornecedor);
                cmd.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                try
                {
                    // True only when a row of this company with that id was changed.
                    return cmd.ExecuteNonQuery() > 0;
                }
                finally
                {
                    // Runs before the using block disposes the command, on both success and
                    // failure.
                    mConexion.closeConexionPostgreSQL();
                }
            }
        }

        // Exclusao logica
        public bool excluirFornecedor(GetSetGlobal elementList)
        {
            // Excluir atualiza apenas for_excluir.
            int valorNo = 1;
            // A soft delete that sets for_excluir to 1 and keeps the row, so
            // recuperarExcluidoFornecedor can set it back to 0. excluirPermanente is the method
            // that removes the row. Exceptions propagate after the finally block.
            NpgsqlCommand cmd = new NpgsqlCommand(
                " UPDATE fornecedor SET for_excluir = @excluirFornecedor WHERE id_fornecedor = @id_fornecedor AND for_fk_id_empresa = @idEmpresaLogada", mConexion.getConexionPostgreSQL())
            {
                Parameters = {
                    new NpgsqlParameter("@excluirFornecedor", valorNo),
                    new NpgsqlParameter("@id_fornecedor", elementList.id_fornecedor)
                }
            };
            // The company filter makes a delete aimed at another company's id affect zero rows and
            // return false.
            cmd.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);

            try
            {
                bool result = cmd.ExecuteNonQuery() > 0;
                return result;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
        }

        // Helpers de leitura segura do reader (NULL -> "" ou null para int?).
        private static string Txt(NpgsqlDataReader r, string coluna)
        {
            // Converts whatever the column type is to text, so numeric columns read through Txt
            // come back as their string form. NULL becomes "" instead of null, which lets UI
            // bindings skip null checks.
            int o = r.GetOrdinal(coluna);
            return r.IsDBNull(o) ? "" : Convert.ToString(r.GetValue(o));
        }
        /// <summary>
        /// The int? counterpart of Txt. NULL becomes null, and any other value goes through
        /// Convert.ToInt32, so smallint and bigint values in range are accepted as well.
        /// </summary>
        private static int? Num(NpgsqlDataReader r, string coluna)
        {
            int o = r.GetOrdinal(coluna);
            return r.IsDBNull(o) ? (int?)null : Convert.ToInt32(r.GetValue(o));
        }

        // Carrega todos os campos de um fornecedor (edicao), incluindo os campos derivados.
        public GetSetGlobal consultarFornecedorPorId(int idFornecedor)
        {
            // Stays null when no row matches the id and company, or when a database error is
            // shown. Callers must therefore check for null.
            GetSetGlobal fornecedor = null;

            // Takes every fornecedor column plus the five derived columns, with each fragment
            // separated by a comma. The fragments' parameters are added by
            // AdicionarParametrosDerivados below. The company condition stops an id from another
            // company from loading.
            string sql = "SELECT fornecedor.*," + SELECT_PAIS_NOME + "," + SELECT_ORIGEM + "," + SELECT_MOEDA_CODIGO + "," + SELECT_INCOTERM_SIGLA + "," + SELECT_ENDERECO_FISCAL +
                         " FROM fornecedor WHERE fornecedor.id_fornecedor = @id AND fornecedor.for_fk_id_empresa = @idEmpresaLogada";
            NpgsqlDataReader reader = null;

            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(sql)
                {
                    Connection = mConexion.getConexionPostgreSQL()
                };
                cmd.Parameters.AddWithValue("@id", idFornecedor);
                cmd.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                // Required because the derived fragments reference @cultura, @idioma, @empresaIso2
                // and @idEmpresaDerivados.
                AdicionarParametrosDerivados(cmd);

                reader = cmd.ExecuteReader();
                // At most one row is expected for an id. Only the first row is read.
                if (reader.Read())
                {
                    // for_cadastro_provisorio, for_ativo, for_excluir and for_fk_id_empresa are
                    // read with GetInt32 directly, so they must be non-NULL in the table. The
                    // nullable foreign keys use Num, and the text columns use Txt.
                    fornecedor = new GetSetGlobal
                    {
                        id_fornecedor = reader.GetInt32(reader.GetOrdinal("id_fornecedor")),
                        for_codigo = Txt(reader, "for_codigo"),
                        for_razao_social = Txt(reader, "for_razao_social"),
                        for_nome_comercial = Txt(reader, "for_nome_comercial"),
                        for_tipo = Txt(reader, "for_tipo"),
                        for_situacao = Txt(reader, "for_situacao"),
                        for_cadastro_provisorio = reader.GetInt32(reader.GetOrdinal("for_cadastro_provisorio")),
                        for_fk_id_pais_constituicao = Num(reader, "for_fk_id_pais_constituicao"),
                        for_tipo_identificacao_fiscal = Txt(reader, "for_tipo_identificacao_fiscal"),
                        for_identificacao_fiscal = Txt(reader, "for_identificacao_fiscal"),
                        for_identificacao_fiscal_outro = Txt(reader, "for_identificacao_fiscal_outro"),
                        for_site = Txt(reader, "for_site"),
                        for_idioma = Txt(reader, "for_idioma"),
                        for_observacao = Txt(reader, "for_observacao"),
                        for_categoria = Txt(reader, "for_categoria"),
                        for_descricao_fornecimento = Txt(reader, "for_descricao_fornecimento"),
                        for_condicao_pagamento = Txt(reader, "for_condicao_pagamento"),
                        for_fk_id_moeda = Num(reader, "for_fk_id_moeda"),
                        for_tipo_documento_fiscal = Txt(reader, "for_tipo_documento_fiscal"),
                        for_prazo_medio_dias = Num(reader, "for_prazo_medio_dias"),
                        for_fk_id_incoterm = Num(reader, "for_fk_id_incoterm"),
                        for_observacao_comercial = Txt(reader, "for_observacao_comercial"),
                        for_ativo = reader.GetInt32(reader.GetOrdinal("for_ativo")),
                        for_excluir = reader.GetInt32(reader.GetOrdinal("for_excluir")),
                        for_fk_id_empresa = reader.GetInt32(reader.GetOrdinal("for_fk_id_empresa")),
                        for_pais_nome = Txt(reader, "for_pais_nome"),
                        for_origem = Txt(reader, "for_origem"),
                        for_moeda_codigo = Txt(reader, "for_moeda_codigo"),
                        for_incoterm_sigla = Txt(reader, "for_incoterm_sigla"),
                        for_endereco_fiscal = Txt(reader, "for_endereco_fiscal")
                    };
                }

                reader.Close();
            }
            catch (NpgsqlException ex)
            {
                // Shows the error. The method then returns null just as if the supplier was not
                // found.
                ErroHelper.Mostrar(ex, "Erro ao consultar fornecedor");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return fornecedor;
        }

        // Verifica se já existe outro fornecedor ativo (for_excluir = 0) com o mesmo codigo (for_codigo).
        public bool fa_VerificaDuplicadoFornecedorAtivo(int idFornecedorIgnorar, string nomeFornecedor)
        {
            // Checks whether another row of the same company with for_excluir = 0 has the same
            // code. The comparison runs both the stored for_codigo and nomeFornecedor through the
            // database function f_norm_texto. Rows that are soft-deleted do not count as
            // duplicates.
            bool existe = false;
            string sql = @"SELECT COUNT(*)
                                FROM fornecedor
                                WHERE f_norm_texto(fornecedor.for_codigo) = f_norm_texto(@nome)
                                  AND fornecedor.for_fk_id_empresa = @idEmpresa
                                  AND fornecedor.for_excluir = 0";

            // When editing an existing supplier, pass its id so that the row does not count as a
            // duplicate of itself. Pass 0 or a negative id for a new record, and every active row
            // of the company is compared.
            if (idFornecedorIgnorar > 0)
            {
                sql += " AND fornecedor.id_fornecedor != @idIgnorar";
            }
            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(sql);
                cmd.Connection = mConexion.getConexionPostgreSQL();
                cmd.Parameters.AddWithValue("@nome", nomeFornecedor);
                cmd.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);

                // This must stay in step with the SQL branch above. The parameter is added only
                // when the clause that uses it was appended.
                if (idFornecedorIgnorar > 0)
                {
                    cmd.Parameters.AddWithValue("@idIgnorar", idFornecedorIgnorar);
                }

                // COUNT(*) always returns one row, so the scalar is never null here.
                int cnt = Convert.ToInt32(cmd.ExecuteScalar());
                existe = (cnt > 0);
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao verificar duplicidade del proveedor");
                // On a database error the method reports a duplicate, which blocks a save rather
                // than allowing a possible duplicate through.
                existe = true;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return existe;
        }

        // Recupera fornecedor que estava Excluido (for_excluir=1)
        public bool recuperarExcluidoFornecedor(int idFornecedor)
        {
            // The reverse of excluirFornecedor. The restored row keeps its old code. It is false
            // when no row of this company has the id or when a database error was shown.
            bool sucesso = false;
            // Recuperar atualiza apenas for_excluir.
            string sql = @"UPDATE fornecedor
                              SET for_excluir = 0
                              WHERE id_fornecedor = @id
                                AND for_fk_id_empresa = @idEmpresaLogada;";

            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(sql, mConexion.getConexionPostgreSQL());
                cmd.Parameters.AddWithValue("@id", idFornecedor);
                cmd.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                sucesso = cmd.ExecuteNonQuery() > 0;
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao recuperar fornecedor excluido");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return sucesso;
        }

        // Recupera fornecedor excluido trocando o codigo (for_codigo) para um novo valor.
        public bool recuperarExcluidoComNovoNomeFornecedor(int idFornecedor, string novoNome)
        {
            // Restores a soft-deleted supplier and replaces its code in the same statement. This
            // lets a row come back under a code other than its old one. novoNome is stored exactly
            // as given: it is not generated, padded or checked here.
            bool sucesso = false;
            // Recuperar atualiza apenas for_excluir + for_codigo.
            string sql = @"UPDATE fornecedor
                              SET for_excluir = 0,
                                  for_codigo = @novoNome
                              WHERE id_fornecedor = @id
                                AND for_fk_id_empresa = @idEmpresaLogada;";

            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(sql, mConexion.getConexionPostgreSQL());
                cmd.Parameters.AddWithValue("@novoNome", novoNome);
                cmd.Parameters.AddWithValue("@id", idFornecedor);
                cmd.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                sucesso = cmd.ExecuteNonQuery() > 0;
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao recuperar fornecedor con nuevo nombre");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return sucesso;
        }

        // Read the company's suppliers matching the filter and add the data to the GetSetGlobal list
        // Ler os fornecedores da empresa que batem no filtro e adicionar os dados à lista GetSetGlobal
        public List<GetSetGlobal> consultaGetSetGlobal(string filtro)
        {
            // Passed as a parameter that the SQL text below does not reference, so the list is not
            // filtered by for_excluir.
            int excluirFornecedor = 0;
            // A new list is created on every call, so a list returned by an earlier call is not
            // cleared or changed by a later one.
            mGetSetGlobal = new List<GetSetGlobal>();

            // LEFT JOINs follow for_fk_id_login_password, which holds the user who created the
            // supplier, to that user's group, post and area. The COALESCE calls keep suppliers
            // without such a link, giving them 0 and '' instead of dropping the row.
            // SELECT_PAIS_NOME is appended last and needs AdicionarParametrosDerivados.
            string sql = @"SELECT
                                  COALESCE(login_password.id_login_password, 0) AS id_login_password,
                                  fornecedor.id_fornecedor,
                                  fornecedor.for_codigo,
                                  fornecedor.for_razao_social,
                                  fornecedor.for_nome_comercial,
                                  fornecedor.for_identificacao_fiscal,
                                  fornecedor.for_tipo,
                                  fornecedor.for_situacao,
                                  fornecedor.for_ativo,
                                  fornecedor.for_excluir,
                                  fornecedor.for_timestamp,
                                  fornecedor.for_fk_id_empresa,
                                  fornecedor.for_fk_id_login_password,
                                  COALESCE(area_acesso.id_area_acesso, 0) AS id_area_acesso,
                                  COALESCE(area_acesso.aa_nome, '') AS aa_nome,
                                  COALESCE(grupo_acesso.id_grupo_acesso, 0) AS id_grupo_acesso,
                                  COALESCE(grupo_acesso.ga_nome, '') AS ga_nome,
                                  COALESCE(posto_acesso.id_posto_acesso, 0) AS id_posto_acesso,
                                  COALESCE(posto_acesso.pa_nome, '') AS pa_nome," + SELECT_PAIS_NOME + @"
                                FROM fornecedor
                                  LEFT JOIN login_password ON fornecedor.for_fk_id_login_password = login_password.id_login_password
                                  LEFT JOIN grupo_acesso ON login_password.lp_fk_id_grupo_acesso = grupo_acesso.id_grupo_acesso
                                  LEFT JOIN posto_acesso ON login_password.lp_fk_id_posto_acesso = posto_acesso.id_posto_acesso
                                  LEFT JOIN area_acesso ON login_password.lp_fk_id_area_acesso = area_acesso.id_area_acesso";

            // Scope: rows of the logged-in user's company.
            if (filtro != "")
            {
                // Worked example: filtro "12" becomes "%12%". That matches ids 12, 112 and 120
                // through the text cast with LIKE, and codes or names containing "12" with ILIKE,
                // which ignores case. A '%' or '_' typed into filtro also acts as a wildcard.
                sql += @" WHERE fornecedor.for_fk_id_empresa = @idEmpresa
                                    AND (CAST(fornecedor.id_fornecedor AS TEXT) LIKE @filtro
                                      OR fornecedor.for_codigo               ILIKE @filtro
                                      OR fornecedor.for_razao_social         ILIKE @filtro
                                      OR fornecedor.for_nome_comercial       ILIKE @filtro
                                      OR fornecedor.for_identificacao_fiscal ILIKE @filtro)";
            }
            else
            {
                // An empty filter returns every supplier of the company, including rows with
                // for_excluir = 1. Each item carries for_excluir, so the caller can tell the two
                // kinds apart.
                sql += " WHERE fornecedor.for_fk_id_empresa = @idEmpresa";
            }

            NpgsqlDataReader reader = null;

            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(sql)
                {
                    Connection = mConexion.getConexionPostgreSQL(),
                    Parameters = {
                        new NpgsqlParameter("@excluirFornecedor", excluirFornecedor)
                    }
                };
                cmd.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                // The filter value is wrapped in % on both sides for a contains-match. The
                // parameter is added in both branches.
                cmd.Parameters.AddWithValue("@filtro", "%" + filtro + "%");
                // Needed because the SELECT includes SELECT_PAIS_NOME.
                AdicionarParametrosDerivados(cmd);

                reader = cmd.ExecuteReader();

                while (reader.Read())
                {
                    GetSetGlobal GetSetGItem = new GetSetGlobal();
                    GetSetGItem.id_fornecedor = reader.GetInt32(reader.GetOrdinal("id_fornecedor"));
                    // GetString is used directly, so for_codigo must be a text column.
                    GetSetGItem.for_codigo = reader.IsDBNull(reader.GetOrdinal("for_codigo")) ? "" : reader.GetString(reader.GetOrdinal("for_codigo"));
                    GetSetGItem.for_razao_social = reader.IsDBNull(reader.GetOrdinal("for_razao_social")) ? "" : reader.GetString(reader.GetOrdinal("for_razao_social"));
                    GetSetGItem.for_nome_comercial = Txt(reader, "for_nome_comercial");
                    GetSetGItem.for_identificacao_fiscal = Txt(reader, "for_identificacao_fiscal");
                    GetSetGItem.for_tipo = Txt(reader, "for_tipo");
                    GetSetGItem.for_situacao = Txt(reader, "for_situacao");
                    GetSetGItem.for_pais_nome = Txt(reader, "for_pais_nome");
                    GetSetGItem.for_excluir = reader.GetInt32(reader.GetOrdinal("for_excluir"));
                    GetSetGItem.for_ativo = reader.GetInt32(reader.GetOrdinal("for_ativo"));
                    // Empresa vinculada ao registro (tenant).
                    GetSetGItem.for_fk_id_empresa = reader.IsDBNull(reader.GetOrdinal("for_fk_id_empresa")) ? 0 : reader.GetInt32(reader.GetOrdinal("for_fk_id_empresa"));
                    // The id_* values are never NULL because the query applies COALESCE to each
                    // with 0.
                    GetSetGItem.id_area_acesso = reader.GetInt32(reader.GetOrdinal("id_area_acesso"));
                    GetSetGItem.id_grupo_acesso = reader.GetInt32(reader.GetOrdinal("id_grupo_acesso"));
                    GetSetGItem.id_posto_acesso = reader.GetInt32(reader.GetOrdinal("id_posto_acesso"));
                    // Compatibilidade: copia os ids para os campos lp_fk_* do vínculo.
                    GetSetGItem.lp_fk_id_area_acesso = GetSetGItem.id_area_acesso;
                    GetSetGItem.lp_fk_id_posto_acesso = GetSetGItem.id_posto_acesso;
                    GetSetGItem.lp_fk_id_grupo_acesso = GetSetGItem.id_grupo_acesso;
                    // mGetSetGlobal is an instance field, started anew at the top of each call.
                    mGetSetGlobal.Add(GetSetGItem);
                }

                reader.Close();
            }
            catch (NpgsqlException ex)
            {
                // A database error is shown. The method then returns whatever rows were added
                // before the error, which may be none.
                ErroHelper.Mostrar(ex);
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return mGetSetGlobal;
        }

        // Monta o trecho WHERE (com parametros) usado pelas consultas paginadas e o count real.
        // Retorna a cláusula WHERE e uma lista de NpgsqlParameter a serem adicionados ao comando.
        // Filtro: busca com ILIKE por texto em id, codigo, razao social, nome comercial, identificacao fiscal,
        // categoria e país. Quando o texto é vazio, retorna apenas o filtro da empresa.
        private Tuple<string, List<NpgsqlParameter>> MontarWhereConsulta(string filtro)
        {
            // Builds the shared WHERE text and a fresh list of parameter objects on each call. The
            // count query and the page query therefore each attach their own parameter instances
            // while filtering identically.
            List<NpgsqlParameter> parametros = new List<NpgsqlParameter>();

            parametros.Add(new NpgsqlParameter("@excluirFornecedor", (object)0));
            // This parameter is always present because both branches filter by the logged-in
            // company.
            parametros.Add(new NpgsqlParameter("@idEmpresaUsuario", gv.GlobalVariables.id_empresaUsuarioLogado));

            string whereSql;
            // A null or empty filter takes the company-only branch.
            if (!string.IsNullOrEmpty(filtro))
            {
                // The OR group sits inside parentheses so the trailing company condition applies
                // to every alternative. Without them, a text match from another company could slip
                // through. The country alternative matches pai_nome, not the translated names. For
                // example, "bras" finds suppliers whose constitution country is named "Brasil" in
                // pais, but not a name that only appears in pais_traducao.
                whereSql = " WHERE (CAST(fornecedor.id_fornecedor AS TEXT) LIKE @filtroLike "
                    + "    OR fornecedor.for_codigo               ILIKE @filtroLike "
                    + "    OR fornecedor.for_razao_social         ILIKE @filtroLike "
                    + "    OR fornecedor.for_nome_comercial       ILIKE @filtroLike "
                    + "    OR fornecedor.for_identificacao_fiscal ILIKE @filtroLike "
                    + "    OR fornecedor.for_categoria            ILIKE @filtroLike "
                    + "    OR EXISTS (SELECT 1 FROM pais pb "
                    + "                WHERE pb.id_pais = fornecedor.for_fk_id_pais_constituicao "
                    + "                  AND (pb.pai_fk_id_empresa = @idEmpresaUsuario OR pb.pai_fk_id_empresa = 0) "
                    + "                  AND pb.pai_nome ILIKE @filtroLike)) "
                    + " AND fornecedor.for_fk_id_empresa = @idEmpresaUsuario";
                // Only added when the filter branch references it.
                parametros.Add(new NpgsqlParameter("@filtroLike", "%" + filtro + "%"));
            }
            else
            {
                whereSql = " WHERE fornecedor.for_fk_id_empresa = @idEmpresaUsuario";
            }

            return Tuple.Create(whereSql, parametros);
        }

        // Retorna o total real de linhas que batem no filtro (usa para paginar e mostrar total).
        // Se o NpgsqlException ocorrer, retorna 0 e mostra o erro.
        public int consultaGetSetGlobalCount(string filtro)
        {
            // Uses the same FROM and LEFT JOINs as the page queries, so the total is counted over
            // the same row set the pages come from.
            string joinsAtivos = " FROM fornecedor "
                               + " LEFT JOIN login_password ON fornecedor.for_fk_id_login_password = login_password.id_login_password "
                               + " LEFT JOIN grupo_acesso ON login_password.lp_fk_id_grupo_acesso = grupo_acesso.id_grupo_acesso "
                               + " LEFT JOIN posto_acesso ON login_password.lp_fk_id_posto_acesso = posto_acesso.id_posto_acesso "
                               + " LEFT JOIN area_acesso  ON login_password.lp_fk_id_area_acesso  = area_acesso.id_area_acesso";

            // Item1 holds the WHERE text and Item2 holds its parameters. Both must go onto the
            // same command.
            var whereInfo = MontarWhereConsulta(filtro);
            string sqlCount = "SELECT COUNT(*)" + joinsAtivos + whereInfo.Item1;

            int total = 0;
            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(sqlCount, mConexion.getConexionPostgreSQL());
                foreach (NpgsqlParameter p in whereInfo.Item2)
                {
                    cmd.Parameters.Add(p);
                }

                object resultado = cmd.ExecuteScalar();
                // COUNT(*) returns a value even when no row matches. This check keeps total at 0
                // if nothing comes back.
                if (resultado != null && resultado != DBNull.Value)
                {
                    total = Convert.ToInt32(resultado);
                }
            }
            catch (NpgsqlException ex)
            {
                // On a database error the total stays 0 and the error is shown.
                ErroHelper.Mostrar(ex);
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return total;
        }

        // Consulta as linhas de uma única página já como strings prontas para exibir na tabela.
        public List<string[]> consultaGetSetGlobalPaginadoStr(string filtro, int offset, int limit)
        {
            // Note the argument order (filtro, offset, limit). It differs from
            // consultaGetSetGlobalPaginado, which takes (filtro, limit, offset), so swapping them
            // makes the page size come from the offset.
            List<string[]> resultado = new List<string[]>();

            string sqlSelect = "SELECT "
                + "   fornecedor.id_fornecedor, "
                + "   fornecedor.for_codigo, "
                + "   fornecedor.for_razao_social, "
                + "   fornecedor.for_nome_comercial, "
                + "   fornecedor.for_identificacao_fiscal, "
                + "   fornecedor.for_tipo, "
                + "   fornecedor.for_situacao," + SELECT_PAIS_NOME + " ,"
                + "   COALESCE(area_acesso.id_area_acesso, 0) AS id_area_acesso, "
                + "   COALESCE(posto_acesso.id_posto_acesso, 0) AS id_posto_acesso, "
                + "   COALESCE(grupo_acesso.id_grupo_acesso, 0) AS id_grupo_acesso, "
                + "   COALESCE(fornecedor.for_fk_id_empresa, 0) AS for_fk_id_empresa ";

            string joinsAtivos = " FROM fornecedor "
                               + " LEFT JOIN login_password ON fornecedor.for_fk_id_login_password = login_password.id_login_password "
                               + " LEFT JOIN grupo_acesso ON login_password.lp_fk_id_grupo_acesso = grupo_acesso.id_grupo_acesso "
                               + " LEFT JOIN posto_acesso ON login_password.lp_fk_id_posto_acesso = posto_acesso.id_posto_acesso "
                               + " LEFT JOIN area_acesso  ON login_password.lp_fk_id_area_acesso  = area_acesso.id_area_acesso";

            var whereInfo = MontarWhereConsulta(filtro);

            // ORDER BY id makes the pages deterministic. With limit 50 and offset 100, the query
            // returns the 101st to 150th matching suppliers in id order.
            string sql = sqlSelect + joinsAtivos + whereInfo.Item1
                       + " ORDER BY fornecedor.id_fornecedor ASC LIMIT @limit OFFSET @offset";

            NpgsqlDataReader reader = null;
            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(sql, mConexion.getConexionPostgreSQL());
                foreach (NpgsqlParameter p in whereInfo.Item2)
                {
                    cmd.Parameters.Add(p);
                }
                cmd.Parameters.Add(new NpgsqlParameter("@limit", limit));
                cmd.Parameters.Add(new NpgsqlParameter("@offset", offset));
                // Needed for the country-name fragment in the SELECT.
                AdicionarParametrosDerivados(cmd);

                reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    // Fixed layout: 0 id, 1 code, 2 company name, 3 trade name, 4 country, 5
                    // fiscal id, 6 type, 7 situation, 8 area, 9 post, 10 group. A grid filled from
                    // these arrays must use the same column order.
                    string[] item = new string[11];

                    // The int id is converted with ToString, which uses the current culture. For
                    // an int this produces plain digits.
                    item[0] = reader.GetInt32(reader.GetOrdinal("id_fornecedor")).ToString();
                    item[1] = Txt(reader, "for_codigo");
                    item[2] = Txt(reader, "for_razao_social");
                    item[3] = Txt(reader, "for_nome_comercial");
                    item[4] = Txt(reader, "for_pais_nome");
                    item[5] = Txt(reader, "for_identificacao_fiscal");
                    item[6] = Txt(reader, "for_tipo");
                    item[7] = Txt(reader, "for_situacao");
                    item[8] = reader.GetInt32(reader.GetOrdinal("id_area_acesso")).ToString();
                    item[9] = reader.GetInt32(reader.GetOrdinal("id_posto_acesso")).ToString();
                    item[10] = reader.GetInt32(reader.GetOrdinal("id_grupo_acesso")).ToString();

                    resultado.Add(item);
                }
                reader.Close();
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex);
            }
            finally
            {
                // Closes a reader left open when an exception interrupted the loop, before the
                // connection is released.
                if (reader != null && !reader.IsClosed)
                {
                    reader.Close();
                }
                mConexion.closeConexionPostgreSQL();
            }

            return resultado;
        }

        // Versão paginada da consulta: retorna apenas a página solicitada
        // Parâmetros: filtro (texto ou "" para tudo), limit (registros por página), offset (início da página)
        // Monta o SELECT com LIMIT e OFFSET e filtro opcional (ver MontarWhereConsulta).
        // Retorna somente os registros da página atual (não materializa todos em memória).
        public List<GetSetGlobal> consultaGetSetGlobalPaginado(string filtro, int limit, int offset)
        {
            // The same filter, joins, order and paging as consultaGetSetGlobalPaginadoStr, but it
            // returns GetSetGlobal items and also reads for_ativo and for_excluir. The parameters
            // are (filtro, limit, offset). Only the requested page is read from the database.
            List<GetSetGlobal> resultado = new List<GetSetGlobal>();

            string sqlSelect = "SELECT "
                + "   fornecedor.id_fornecedor, "
                + "   fornecedor.for_codigo, "
                + "   fornecedor.for_razao_social, "
                + "   fornecedor.for_nome_comercial, "
                + "   fornecedor.for_identificacao_fiscal, "
                + "   fornecedor.for_tipo, "
                + "   fornecedor.for_situacao," + SELECT_PAIS_NOME + " ,"
                + "   fornecedor.for_ativo, "
                + "   fornecedor.for_excluir, "
                + "   COALESCE(area_acesso.id_area_acesso, 0) AS id_area_acesso, "
                + "   COALESCE(posto_acesso.id_posto_acesso, 0) AS id_posto_acesso, "
                + "   COALESCE(grupo_acesso.id_grupo_acesso, 0) AS id_grupo_acesso, "
                + "   COALESCE(fornecedor.for_fk_id_empresa, 0) AS for_fk_id_empresa ";

            string joinsAtivos = " FROM fornecedor "
                               + " LEFT JOIN login_password ON fornecedor.for_fk_id_login_password = login_password.id_login_password "
                               + " LEFT JOIN grupo_acesso ON login_password.lp_fk_id_grupo_acesso = grupo_acesso.id_grupo_acesso "
                               + " LEFT JOIN posto_acesso ON login_password.lp_fk_id_posto_acesso = posto_acesso.id_posto_acesso "
                               + " LEFT JOIN area_acesso  ON login_password.lp_fk_id_area_acesso  = area_acesso.id_area_acesso";

            var whereInfo = MontarWhereConsulta(filtro);

            // With limit 20 and offset 0, the query returns the first 20 matching suppliers by
            // ascending id. For offset 20 it returns the next 20.
            string sql = sqlSelect + joinsAtivos + whereInfo.Item1
                       + " ORDER BY fornecedor.id_fornecedor ASC LIMIT @limit OFFSET @offset";

            NpgsqlDataReader reader = null;

            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(sql, mConexion.getConexionPostgreSQL());
                foreach (NpgsqlParameter p in whereInfo.Item2)
                {
                    cmd.Parameters.Add(p);
                }
                cmd.Parameters.Add(new NpgsqlParameter("@limit", limit));
                cmd.Parameters.Add(new NpgsqlParameter("@offset", offset));
                // Needed because SELECT_PAIS_NOME is part of the SELECT list.
                AdicionarParametrosDerivados(cmd);

                reader = cmd.ExecuteReader();

                while (reader.Read())
                {
                    GetSetGlobal GetSetGItem = new GetSetGlobal();
                    GetSetGItem.id_fornecedor = reader.GetInt32(reader.GetOrdinal("id_fornecedor"));
                    GetSetGItem.for_codigo = reader.IsDBNull(reader.GetOrdinal("for_codigo")) ? "" : reader.GetString(reader.GetOrdinal("for_codigo"));
                    GetSetGItem.for_razao_social = reader.IsDBNull(reader.GetOrdinal("for_razao_social")) ? "" : reader.GetString(reader.GetOrdinal("for_razao_social"));
                    GetSetGItem.for_nome_comercial = Txt(reader, "for_nome_comercial");
                    GetSetGItem.for_identificacao_fiscal = Txt(reader, "for_identificacao_fiscal");
                    GetSetGItem.for_tipo = Txt(reader, "for_tipo");
                    GetSetGItem.for_situacao = Txt(reader, "for_situacao");
                    GetSetGItem.for_pais_nome = Txt(reader, "for_pais_nome");
                    // Read with GetInt32, so for_ativo and for_excluir must be non-NULL in the
                    // table.
                    GetSetGItem.for_ativo = reader.GetInt32(reader.GetOrdinal("for_ativo"));
                    GetSetGItem.for_excluir = reader.GetInt32(reader.GetOrdinal("for_excluir"));
                    // Empresa vinculada ao registro (tenant).
                    GetSetGItem.for_fk_id_empresa = reader.IsDBNull(reader.GetOrdinal("for_fk_id_empresa")) ? 0 : reader.GetInt32(reader.GetOrdinal("for_fk_id_empresa"));
                    GetSetGItem.id_area_acesso = reader.GetInt32(reader.GetOrdinal("id_area_acesso"));
                    GetSetGItem.id_grupo_acesso = reader.GetInt32(reader.GetOrdinal("id_grupo_acesso"));
                    GetSetGItem.id_posto_acesso = reader.GetInt32(reader.GetOrdinal("id_posto_acesso"));
                    // Compatibilidade: copia os ids para os campos lp_fk_* do vínculo.
                    GetSetGItem.lp_fk_id_area_acesso = GetSetGItem.id_area_acesso;
                    GetSetGItem.lp_fk_id_posto_acesso = GetSetGItem.id_posto_acesso;
                    GetSetGItem.lp_fk_id_grupo_acesso = GetSetGItem.id_grupo_acesso;

                    resultado.Add(GetSetGItem);
                }

                reader.Close();
            }
            catch (NpgsqlException ex)
            {
                // Shows the error. The method then returns the rows collected before it.
                ErroHelper.Mostrar(ex);
            }
            finally
            {
                if (reader != null && !reader.IsClosed)
                {
                    reader.Close();
                }
                mConexion.closeConexionPostgreSQL();
            }

            return resultado;
        }

        // Pergunta genérica para verificar se uma entidade existe (campo/valor) na tabela informada
        public bool fa_EntidadeExiste(string tabela, string campo, string valor, string condicaoAdicional, string valorCondicaoAdicional)
        {
            // The names are checked before they are interpolated into SQL. An invalid table,
            // column or optional condition name returns false without querying. An empty
            // condicaoAdicional means no second condition. This query adds no company filter
            // beyond what the caller passes as the condition.
            if (!IdentificadorValido(tabela) || !IdentificadorValido(campo)
                || (!string.IsNullOrEmpty(condicaoAdicional) && !IdentificadorValido(condicaoAdicional)))
            {
                return false;
            }

            // Worked example: tabela "fornecedor", campo "for_codigo" and condicaoAdicional
            // "for_fk_id_empresa" produce SELECT COUNT(*) FROM fornecedor WHERE for_codigo =
            // @valor AND for_fk_id_empresa = @valorCondicaoAdicional.
            string sql = $"SELECT COUNT(*) FROM {tabela} WHERE {campo} = @valor";
            if (!string.IsNullOrEmpty(condicaoAdicional))
            {
                sql += $" AND {condicaoAdicional} = @valorCondicaoAdicional";
            }

            int count = 0;

            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(sql, mConexion.getConexionPostgreSQL());
                cmd.Parameters.AddWithValue("@valor", valor);
                if (!string.IsNullOrEmpty(condicaoAdicional))
                {
                    // Added only when the matching clause was appended, so the parameters always
                    // agree with the SQL text.
                    cmd.Parameters.AddWithValue("@valorCondicaoAdicional", valorCondicaoAdicional);
                }
                count = Convert.ToInt32(cmd.ExecuteScalar());
            }
            catch (NpgsqlException ex)
            {
                // On error, count stays 0 and the method returns false.
                ErroHelper.Mostrar(ex, "Erro ao consultar o banco de dados");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return count > 0;
        }

        // Pergunta para verificar se já existe um fornecedor com o mesmo codigo (exato)
        public bool fa_FornecedorExiste(string nomeFornecedor)
        {
            // An exact, case-sensitive match on for_codigo within the company. Unlike
            // fa_VerificaDuplicadoFornecedorAtivo, it also counts soft-deleted rows and applies no
            // normalization.
            string sql = "SELECT COUNT(*) FROM fornecedor WHERE for_codigo = @for_codigo AND for_fk_id_empresa = @idEmpresa";
            int count = 0;
            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(sql, mConexion.getConexionPostgreSQL());
                cmd.Parameters.AddWithValue("@for_codigo", nomeFornecedor);
                cmd.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                count = Convert.ToInt32(cmd.ExecuteScalar());
            }
            catch (NpgsqlException ex)
            {
                // On error the method returns false.
                ErroHelper.Mostrar(ex, "Erro ao consultar o banco de dados");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            return count > 0;
        }

        // Pergunta para verificar se já existe uma entidade com valor parecido no campo informado - algoritmo Levenshtein
        public bool fa_EntidadeExisteTesteLevenshtein(string tabela, string campo, string valor, string condicaoAdicional, string valorCondicaoAdicional)
        {
            // Normaliza a entrada
            string nomeNormalizado = normalizarDado(valor);

            // Unlike fa_EntidadeExiste, the condition column is required here. A null or empty
            // condicaoAdicional fails validation and returns false.
            if (!IdentificadorValido(tabela) || !IdentificadorValido(campo) || !IdentificadorValido(condicaoAdicional))
            {
                return false;
            }

            // Reads every value of campo for rows that meet the condition. The similarity test
            // runs in C#, one row at a time.
            string sql = $"SELECT {campo} FROM {tabela} WHERE {condicaoAdicional} = @valorCondicaoAdicional";
            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(sql, mConexion.getConexionPostgreSQL());
                cmd.Parameters.AddWithValue("@valorCondicaoAdicional", valorCondicaoAdicional);

                // This reader is not in a using block, so both exit paths below close it
                // explicitly.
                NpgsqlDataReader reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    // Normaliza o campo retornado
                    string campoNormalizado = normalizarDado(reader.GetString(reader.GetOrdinal(campo)));
                    // Realiza a comparação normalizada
                    if (valoresSimilares(nomeNormalizado, campoNormalizado))
                    {
                        // Stops at the first similar value. Later rows are not read.
                        reader.Close();
                        return true;
                    }
                }
                reader.Close();
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao consultar o banco de dados");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            return false;
        }

        // Pergunta para verificar se já existe um fornecedor com codigo parecido - algoritmo Levenshtein
        public bool fa_FornecedorExisteTesteLevenshtein(string nomeFornecedor)
        {
            // Normaliza a entrada do nome do fornecedor
            string nomeNormalizado = normalizarDado(nomeFornecedor);

            // Compares against every code of the company, including soft-deleted rows.
            string sql = "SELECT for_codigo FROM fornecedor WHERE for_fk_id_empresa = @idEmpresa";
            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(sql, mConexion.getConexionPostgreSQL());
                cmd.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                // Rows are compared one by one in C#, so the cost grows with the company's
                // supplier count times the length of the codes.
                NpgsqlDataReader reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    // Normaliza o nome retornado do banco de dados
                    string nomeVendedorNormalizado = normalizarDado(reader.GetString(reader.GetOrdinal("for_codigo")));
                    // Realiza a comparação normalizada
                    if (valoresSimilares(nomeNormalizado, nomeVendedorNormalizado))
                    {
                        // Returns on the first similar code. The finally block calls
                        // closeConexionPostgreSQL again after this.
                        mConexion.closeConexionPostgreSQL();
                        return true;
                    }
                }
                reader.Close();
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao consultar o banco de dados");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            return false;
        }

        // Verifica se dois nomes são parecidos
        private bool valoresSimilares(string nome1, string nome2)
        {
            // Calcula a distância
            int distancia = CalcularDistanciaLevenshtein(nome1, nome2);

            // Calcula o limiar multiplicando o tamanho do nome1 pelo fatorDistanciaLevenshtein
            double limiar = contaCaracteres(nome1) * gv.GlobalVariables.g_FatorDistanciaLevenshtein;

            // Retorna true se a distância for menor (mais parecida) que o limiar
            return distancia < limiar;
        }
        // Retorna o tamanho da palavra
        private int contaCaracteres(string nome)
        {
            // Calcula o tamanho da palavra
            int count = nome.Length;

            // valoresSimilares multiplies this length by g_FatorDistanciaLevenshtein to get the
            // threshold and requires distance < threshold. Worked example: if the factor were 0.3,
            // then "fornecedor" (10 chars) gives a threshold of 3.0, so a distance of 2 counts as
            // similar and 3 does not. An empty nome1 gives a threshold of 0, which no distance can
            // be below.
            return count;
        }

        // Normaliza o nome, removendo espaços em excesso e convertendo para minúsculas
        private string normalizarDado(string nome)
        {
            // Only the ends are trimmed and letters lowered, culture-invariantly. "  ACME  Ltda "
            // becomes "acme  ltda", keeping the inner double space. A null input throws
            // NullReferenceException.
            return nome.Trim().ToLowerInvariant();
        }

        // Algoritmo de Levenshtein para verificar se existe algum fornecedor parecido com o fornecedor em questão
        private int CalcularDistanciaLevenshtein(string s, string t)
        {
            // Dynamic programming: d[i, j] is the edit distance between the first i characters of
            // s and the first j characters of t. Insert, delete and substitute each cost 1.
            int n = s.Length;
            int m = t.Length;
            int[,] d = new int[n + 1, m + 1];

            // An empty string needs one insertion per character of the other string.
            if (n == 0) return m;
            if (m == 0) return n;

            // The first column holds the cost of deleting i characters. These empty-bodied for
            // loops fill it by assigning and incrementing in the loop header.
            for (int i = 0; i <= n; d[i, 0] = i++) ;
            // The first row holds the cost of inserting j characters.
            for (int j = 0; j <= m; d[0, j] = j++) ;

            for (int i = 1; i <= n; i++)
            {
                for (int j = 1; j <= m; j++)
                {
                    // Characters are compared by exact code unit. Case differences count unless
                    // the strings were normalized first.
                    int custo = (t[j - 1] == s[i - 1]) ? 0 : 1;
                    // The cell takes the cheapest of deleting, inserting, or substituting (free if
                    // the characters are equal). Worked example: "kitten" to "sitting" costs 3,
                    // made of two substitutions and one insertion.
                    d[i, j] = Math.Min(Math.Min(d[i - 1, j] + 1,
                                                d[i, j - 1] + 1),
                                       d[i - 1, j - 1] + custo);
                }
            }
            // The bottom-right cell is the distance between the full strings.
            return d[n, m];
        }

        // Pergunta para verificar se já existe um fornecedor com a mesma razão social (exato)
        public bool fa_FornecedorRazaoSocialExiste(string for_razao_social)
        {
            // An exact, case-sensitive match on the company name within the company, including
            // soft-deleted rows.
            string sql = "SELECT COUNT(*) FROM fornecedor WHERE for_razao_social = @for_razao_social AND for_fk_id_empresa = @idEmpresa";
            int count = 0;
            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(sql, mConexion.getConexionPostgreSQL());
                cmd.Parameters.AddWithValue("@for_razao_social", for_razao_social);
                cmd.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                count = Convert.ToInt32(cmd.ExecuteScalar());
            }
            catch (NpgsqlException ex)
            {
                // On error the method returns false.
                ErroHelper.Mostrar(ex, "Erro 1 ao consultar o banco de dados");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            return count > 0;
        }

        // Pergunta para verificar se já existe um fornecedor com a mesma razão social - algoritmo Levenshtein
        public bool fa_FornecedorRazaoSocialExisteTesteLevenshtein(string nomeFornecedor)
        {
            // Normaliza a entrada do nome do fornecedor
            string nomeNormalizado = normalizarDado(nomeFornecedor);

            // Compares against every company name in the company, including soft-deleted rows.
            string sql = "SELECT for_razao_social FROM fornecedor WHERE for_fk_id_empresa = @idEmpresa";
            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(sql, mConexion.getConexionPostgreSQL());
                cmd.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                NpgsqlDataReader reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    // Normaliza o nome retornado do banco de dados
                    string nomeVendedorNormalizado = normalizarDado(Txt(reader, "for_razao_social"));
                    // Realiza a comparação normalizada
                    if (valoresSimilares(nomeNormalizado, nomeVendedorNormalizado))
                    {
                        // Returns on the first similar name. The finally block then runs as well.
                        mConexion.closeConexionPostgreSQL();
                        return true;
                    }
                }
                reader.Close();
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao consultar o banco de dados");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            return false;
        }

        /// <summary>
        /// Returns the zero-based position of id among the area_acesso ids of the company in
        /// g_LoginPasswordIdEmpresa, in ascending order. This is a different global from the one
        /// the supplier queries use. Worked example: stored ids 3, 7 and 9 give 1 for id 7 and -1
        /// for id 5. Errors only go to the console, so they also yield -1 unless the id was already
        /// found.
        /// </summary>
        public int ObterPosicaoRanking(int id)
        {
            int posicaoDestaque = -1; // Definir -1 caso o id não seja encontrado
            // The ascending order on id_area_acesso is what makes the counted position meaningful.
            string sql = "SELECT id_area_acesso FROM area_acesso WHERE aa_fk_id_company = @idEmpresa ORDER BY id_area_acesso";

            NpgsqlConnection connection = mConexion.getConexionPostgreSQL();
            NpgsqlCommand cmd = new NpgsqlCommand(sql, connection);
            cmd.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.g_LoginPasswordIdEmpresa);
            try
            {
                NpgsqlDataReader reader = cmd.ExecuteReader();
                // Counts the rows read before the match, which equals the zero-based index.
                int i = 0;

                while (reader.Read())
                {
                    int idAtual = reader.GetInt32(reader.GetOrdinal("id_area_acesso"));
                    if (idAtual == id)
                    {
                        posicaoDestaque = i;
                        // Stops reading once the id is found. Rows after it do not affect the
                        // result.
                        break; // Encontrou o id, pode parar de ler
                    }
                    i++;
                }
            }
            catch (NpgsqlException e)
            {
                Console.WriteLine("Erro ao acessar o banco de dados: " + e.Message);
            }
            finally
            {
                // Garantir a liberação de recursos
                if (connection.State == ConnectionState.Open)
                {
                    // This method closes the connection directly, and only when it is open,
                    // instead of calling closeConexionPostgreSQL.
                    connection.Close();
                }
            }

            return posicaoDestaque;
        }

        /// <summary>
        /// Adds six cells in a fixed order: id, code, company name, then the access area, post and
        /// group ids. dgvDatos must have at least these columns in that order. The lp_fk_* values
        /// are the copies that consultaGetSetGlobal and consultaGetSetGlobalPaginado make from the
        /// id_* columns.
        /// </summary>
        public void AdicionarLinhaAoDataGridView(DataGridView dgvDatos, GetSetGlobal vGetSetGItem)
        {
            dgvDatos.Rows.Add(vGetSetGItem.id_fornecedor, 
                              vGetSetGItem.for_codigo,
                              vGetSetGItem.for_razao_social,
                              vGetSetGItem.lp_fk_id_area_acesso,
                              vGetSetGItem.lp_fk_id_posto_acesso,
                              vGetSetGItem.lp_fk_id_grupo_acesso);
        }

        /// <summary>
        /// Removes the row for good, unlike excluirFornecedor, which only sets for_excluir. The
        /// company condition means an id from another company deletes nothing. It returns false
        /// when no row was removed or when a database error was shown. The connection is closed
        /// directly rather than through closeConexionPostgreSQL.
        /// </summary>
        public bool excluirPermanente(int id)
        {
            bool result = false;
            NpgsqlConnection connection = null;
            string sql = "DELETE FROM fornecedor WHERE id_fornecedor = @id_fornecedor AND for_fk_id_empresa = @idEmpresaLogada";

            try
            {
                connection = mConexion.getConexionPostgreSQL();

                using (NpgsqlCommand cmd = new NpgsqlCommand(sql, connection))
                {
                    // The id is bound as a parameter. Together with the company filter, at most
                    // the rows of that id in this company can match.
                    cmd.Parameters.Add(new NpgsqlParameter("@id_fornecedor", id));
                    cmd.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                    // True only when at least one row was deleted.
                    result = cmd.ExecuteNonQuery() > 0;
                }
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao excluir permanentemente o elemento no banco de dados");
            }
            finally
            {
                if (connection != null)
                {
                    connection.Close();
                }
            }

            return result;
        }
    }
}
