/*
 * Reads and writes client records and purchase-order product rows in a PostgreSQL database, scoped
 * to the company and user of the logged-in session held in GlobalVariables. Clients are inserted,
 * renamed, flagged as excluded or deleted. Duplicates are checked either by exact SQL equality or
 * by a Levenshtein edit distance kept under a limit proportional to the searched text's length.
 * The product rows of one order are read a page at a time through many LEFT OUTER joins into flat
 * GetSetGlobal objects, counted with the same filter for paging, and copied into a DataGridView
 * one row at a time. Each database method gets its connection from a ConexionNpgsqlPostgreSQL
 * helper and releases it in a finally block.
 */
using Npgsql;
using LANLENOR.BD;
using LANLENOR.Class;
using LANLENOR.GetSetManagement;
using gv;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace LANLENOR
{
    /// <summary>
    /// Holds one connection helper per instance. The Levenshtein checks share normalizarDado,
    /// valoresSimilares and CalcularDistanciaLevenshtein, and the list and count queries must keep
    /// identical filters so that page counts match the listed rows.
    /// </summary>
    internal class classTblSetupConfiguraCotizacao
    {
        /// <summary>
        /// Connection helper used by every query here. Most methods release it through
        /// closeConexionPostgreSQL, while ObterPosicaoRanking and excluirPermanente close the
        /// returned connection object directly.
        /// </summary>
        private ConexionNpgsqlPostgreSQL mConexion;
        private List<GetSetGlobal> mGetSetGlobal;

        /// <summary>
        /// Each instance builds its own connection helper, and all of its database methods go
        /// through that helper.
        /// </summary>
        public classTblSetupConfiguraCotizacao()
        {
            mConexion = new ConexionNpgsqlPostgreSQL();
            mGetSetGlobal = new List<GetSetGlobal>();
        }

        /// <summary>
        /// Inserts a new client for the logged-in company and user. It returns true when the INSERT
        /// affects a row, and false after showing the error when Npgsql throws.
        /// </summary>
        public bool agregarInfoBancoDados(GetSetGlobal elementList)
        {
            string vSQLINSERT = "INSERT INTO client (cli_nome, cli_unidade, cli_ativo, cli_excluir, cli_fk_empresa, cli_fk_id_login_password) " +
                "values (@cli_nome, @cli_unidade, @cli_ativo, @cli_excluir, @cli_fk_empresa, @cli_fk_id_login_password);";

            try
            {
                NpgsqlCommand comandoSQL = new NpgsqlCommand(vSQLINSERT, mConexion.getConexionPostgreSQL());
                comandoSQL.Parameters.AddWithValue("@cli_nome", elementList.cli_nome);
                comandoSQL.Parameters.AddWithValue("@cli_unidade", elementList.cli_unidade);
                // A new client starts with the active flag at 1 and the exclusion flag at 0.
                // Company and owner come from GlobalVariables rather than from elementList, so
                // only name and unit are taken from the argument.
                comandoSQL.Parameters.AddWithValue("@cli_ativo", 1);
                comandoSQL.Parameters.AddWithValue("@cli_excluir", 0);
                comandoSQL.Parameters.AddWithValue("@cli_fk_empresa", GlobalVariables.id_empresaUsuarioLogado);
                comandoSQL.Parameters.AddWithValue("@cli_fk_id_login_password", GlobalVariables.idUsuarioLogado);
                // ExecuteNonQuery returns the affected row count, which is one for this single
                // VALUES row, so the comparison turns success into true.
                return comandoSQL.ExecuteNonQuery() > 0;
            }
            catch (NpgsqlException e)
            {
                // Only NpgsqlException is caught here; any other exception passes to the caller
                // after the finally block runs.
                ErroHelper.Mostrar(e, "Erro ao inserir no banco de dados");
                return false;
            }
            finally
            {
                // Runs on success, on a caught error and on an uncaught throw alike, so the
                // connection is released in every case.
                mConexion.closeConexionPostgreSQL();
            }
        }

        /// <summary>
        /// Runs the same insert as agregarInfoBancoDados, written with an object initializer but
        /// with no catch block. An NpgsqlException therefore reaches the caller instead of being
        /// shown and turned into false.
        /// </summary>
        public bool agregarInfoBancoDados__(GetSetGlobal elementList)
        {
            string vSQLINSERT = "INSERT INTO client (cli_nome, cli_unidade, cli_ativo, cli_excluir, cli_fk_empresa, cli_fk_id_login_password) " +
                "values (@cli_nome, @cli_unidade, @cli_ativo, @cli_excluir, @cli_fk_empresa, @cli_fk_id_login_password);";

            // The (object)0 cast below is required. A bare literal 0 converts implicitly to any
            // enum, so new NpgsqlParameter(name, 0) would bind to the (string, NpgsqlDbType)
            // overload and set a type instead of a value. The literal 1 has no such conversion and
            // binds to the object overload.
            try
            {
            // The command is built, filled and executed in one expression, and the finally block
            // releases the connection whatever the outcome.
            return new NpgsqlCommand(vSQLINSERT, mConexion.getConexionPostgreSQL())
            {
                Parameters =
            {
                new NpgsqlParameter("@cli_nome", elementList.cli_nome),
                new NpgsqlParameter("@cli_unidade", elementList.cli_unidade),
                new NpgsqlParameter("@cli_ativo", 1),
                new NpgsqlParameter("@cli_excluir", (object)0),
                new NpgsqlParameter("@cli_fk_empresa", GlobalVariables.id_empresaUsuarioLogado),
                new NpgsqlParameter("@cli_fk_id_login_password", GlobalVariables.idUsuarioLogado)
            }
            }.ExecuteNonQuery() > 0;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
        }

        /// <summary>
        /// Renames a client and changes its unit, matching the row by cli_id_client only. It
        /// returns true when a row changed, and any exception propagates once the connection has
        /// been released.
        /// </summary>
        public bool alteraCliente(GetSetGlobal elementList)
        {
            try
            {
            // Only name and unit are written; the flags, company and owner keep their stored
            // values.
            return new NpgsqlCommand(" UPDATE client SET cli_nome = @cli_nome, cli_unidade = @cli_unidade WHERE cli_id_client = @cli_id_client", mConexion.getConexionPostgreSQL())
            {
                Parameters =
            {
                new NpgsqlParameter("@cli_nome", elementList.cli_nome),
                new NpgsqlParameter("@cli_unidade", elementList.cli_unidade),
                new NpgsqlParameter("@cli_id_client", elementList.cli_id_client)}
            }.ExecuteNonQuery() > 0;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
        }

        /// <summary>
        /// Marks a client as excluded by setting cli_excluir to 1 instead of deleting the row;
        /// excluirPermanente is the method that actually removes it.
        /// </summary>
        public bool excluirCliente(GetSetGlobal elementList)
        {
            // The value 1 is the excluded state, the opposite of the 0 that agregarInfoBancoDados
            // writes for a new client.
            int excluirCliente = 1;
            try
            {
            // The row is matched by cli_id_client alone. The method returns true when at least one
            // row was updated, and exceptions reach the caller.
            return new NpgsqlCommand(" UPDATE client SET cli_excluir = @excluirCliente WHERE cli_id_client = @cli_id_client", mConexion.getConexionPostgreSQL())
            {
                Parameters =
            {
                new NpgsqlParameter("@excluirCliente", excluirCliente),
                new NpgsqlParameter("@cli_id_client", elementList.cli_id_client)
            }
            }.ExecuteNonQuery() > 0;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
        }


        /// <summary>
        /// Returns one page of product rows for order filtroIDOC in the logged-in company, each
        /// flattened into a GetSetGlobal with its order, client, material, product code, files and
        /// user data. With the defaults, limite 5 and offset 0 give the first five rows, and
        /// filtroIDOC 0 selects only products whose order key is 0.
        /// </summary>
        public List<GetSetGlobal> consultaGetSetGlobal(
            string filtro, int limite = 5, int offset = 0, int filtroIDOC = 0)
        {
            int ativarProduto = 1;
            int excluirProduto = 0;
            // The company id is read once and bound as @idEmpresaUsuarioLogado, so every returned
            // product row belongs to that company.
            int idEmpresaUsuarioLogado = GlobalVariables.id_empresaUsuarioLogado;

            var complexClass = new LANLENOR.Class.complexClass();

            // Starts from produto_ordem_compra and reaches every other table by LEFT OUTER JOIN,
            // so a product row survives a missing order, client, file or user, with those columns
            // NULL. Several joins also match the product's company column. The arquivo table is
            // joined twice: as arquivo for the product's own file, and as arquivo_geral_oc for the
            // order's general file, whose columns get the geral aliases. PredicadoLiberacao text
            // is concatenated into both of those ON clauses, so a condition it adds can null the
            // file columns but cannot drop the product row.
            string sql = @"
                                SELECT
                                    ordem_compra.id_ordem_compra,
                                    ordem_compra.oc_codigo,
                                    ordem_compra.oc_status_percent,
                                    ordem_compra.oc_local_entrega,
                                    ordem_compra.oc_data_ordem_compra,
                                    ordem_compra.oc_data_recebimento,
                                    ordem_compra.oc_data_divulgacao_interna,
                                    ordem_compra.oc_data_entrega_cliente,
                                    ordem_compra.oc_data_entrega_proveedor,
                                    ordem_compra.oc_status_ordem_compra,
                                    ordem_compra.oc_comentario,
                                    ordem_compra.oc_id_cliente,
                                    ordem_compra.oc_id_login_password,
                                    ordem_compra.oc_excluir,
                                    ordem_compra.oc_ativo,

                                    client.cli_nome,
                                    client.cli_unidade,
                                    client.cli_id_client,

                                    produto_ordem_compra.id_produto_ordem_compra,
                                    produto_ordem_compra.poc_quantidade_produto,
                                    produto_ordem_compra.poc_comentario,
                                    produto_ordem_compra.poc_timestamp,
                                    produto_ordem_compra.poc_fk_id_ordem_compra,
                                    produto_ordem_compra.poc_fk_id_codigo_produto,
                                    produto_ordem_compra.poc_fk_id_material_produto_fabricante,
                                    produto_ordem_compra.poc_id_arquivo_geral,
                                    produto_ordem_compra.poc_id_arquivo_individual,
                                    produto_ordem_compra.poc_ativar_produto,
                                    produto_ordem_compra.poc_exluir_produto,
                                    produto_ordem_compra.poc_fk_id_company,
                                    produto_ordem_compra.poc_fk_id_login_password,

                                    material_produto_fabricante.id_material_produto_fabricante,
                                    material_produto_fabricante.mp_nome,

                                    codigo_produto.cp_id_codigo_produto,
                                    codigo_produto.cp_codigo_produto_1,
                                    codigo_produto.cp_codigo_produto_2,
                                    codigo_produto.cp_codigo_produto_3,
                                    codigo_produto.cp_codigo_produto_4,
                                    codigo_produto.cp_codigo_produto_5,
                                    codigo_produto.cp_nome_produto,

                                    grupo_acesso.id_grupo_acesso,
                                    area_acesso.id_area_acesso,
                                    posto_acesso.id_posto_acesso,

                                    tipo_desenho.id_tipo_desenho,
                                    tipo_desenho.tide_nome,
                                    tipo_maquina.id_tipo_maquina,
                                    tipo_maquina.tima_nome,

                                    familia_produto.id_familia_produto,
                                    familia_produto.fprod_nome,
                                    familia_maquina.id_familia_maquina,
                                    familia_maquina.fmaq_nome,

                                    arquivo.arquivo_codigo_arquivo,
                                    arquivo.arquivo_nome_arquivo,
                                    arquivo.arquivo_revisao,
                                    arquivo.arquivo_data_revisao,
                                    arquivo.arquivo_revisao_descricao,
                                    arquivo.arquivo_comentario,
                                    arquivo.arquivo_tamanho_arquivo,
                                    arquivo.arquivo_timestamp,
                                    arquivo.arquivo_peso_produto_kg,
                                    arquivo.id_arquivo,

                                    pessoa.pessoa_email,
                                    pessoa.pessoa_nome,
                                    pessoa.pessoa_sobrenome,
                                    pessoa.id_pessoa,
                                    pessoa.pessoa_foto_url,

                                    arquivo_geral_oc.id_arquivo AS id_arquivo_geral,
                                    arquivo_geral_oc.arquivo_codigo_arquivo AS arquivo_geral_codigo,
                                    arquivo_geral_oc.arquivo_revisao AS arquivo_geral_revisao,

                                    login_password.id_login_password
                                FROM produto_ordem_compra
                                LEFT OUTER JOIN ordem_compra
                                    ON produto_ordem_compra.poc_fk_id_ordem_compra = ordem_compra.id_ordem_compra
                                    AND ordem_compra.oc_fk_id_empresa = produto_ordem_compra.poc_fk_id_company
                                LEFT OUTER JOIN client
                                    ON client.cli_id_client = ordem_compra.oc_id_cliente
                                    AND client.cli_fk_empresa = produto_ordem_compra.poc_fk_id_company
                                LEFT OUTER JOIN material_produto_fabricante
                                    ON material_produto_fabricante.id_material_produto_fabricante = produto_ordem_compra.poc_fk_id_material_produto_fabricante
                                    AND material_produto_fabricante.mp_fk_id_empresa = produto_ordem_compra.poc_fk_id_company
                                LEFT OUTER JOIN codigo_produto
                                    ON produto_ordem_compra.poc_fk_id_codigo_produto = codigo_produto.cp_id_codigo_produto
                                    AND codigo_produto.cp_fk_id_company = produto_ordem_compra.poc_fk_id_company
                                LEFT OUTER JOIN arquivo
                                    ON produto_ordem_compra.poc_id_arquivo_individual = arquivo.id_arquivo " + AprovacaoFiltroSql.PredicadoLiberacao("arquivo") + @"
                                LEFT OUTER JOIN login_password
                                    ON produto_ordem_compra.poc_fk_id_login_password = login_password.id_login_password
                                LEFT OUTER JOIN grupo_acesso
                                    ON login_password.lp_fk_id_grupo_acesso = grupo_acesso.id_grupo_acesso
                                LEFT OUTER JOIN area_acesso
                                    ON login_password.lp_fk_id_area_acesso = area_acesso.id_area_acesso
                                LEFT OUTER JOIN posto_acesso
                                    ON login_password.lp_fk_id_posto_acesso = posto_acesso.id_posto_acesso
                                LEFT OUTER JOIN tipo_desenho
                                    ON arquivo.arquivo_fk_id_tipo_arquivo = tipo_desenho.id_tipo_desenho
                                LEFT OUTER JOIN tipo_maquina
                                    ON arquivo.arquivo_fk_id_tipo_maquina = tipo_maquina.id_tipo_maquina
                                    AND tipo_maquina.tima_fk_id_company = produto_ordem_compra.poc_fk_id_company
                                LEFT OUTER JOIN familia_maquina
                                    ON familia_maquina.id_familia_maquina = arquivo.arquivo_fk_id_familia_maquina
                                    AND familia_maquina.fmaq_fk_id_company = produto_ordem_compra.poc_fk_id_company
                                LEFT OUTER JOIN familia_produto
                                    ON arquivo.arquivo_fk_id_familia_produto = familia_produto.id_familia_produto
                                    AND familia_produto.fprod_fk_id_empresa = produto_ordem_compra.poc_fk_id_company
                                LEFT OUTER JOIN pessoa
                                    ON login_password.id_login_password = pessoa.fk_pessoa_id_login_password
                                    AND pessoa.pessoa_id_empresa = produto_ordem_compra.poc_fk_id_company
                                LEFT OUTER JOIN arquivo arquivo_geral_oc
                                    ON ordem_compra.oc_id_arquivo = arquivo_geral_oc.id_arquivo " + AprovacaoFiltroSql.PredicadoLiberacao("arquivo_geral_oc") + @"
                                WHERE produto_ordem_compra.poc_fk_id_company = @idEmpresaUsuarioLogado
                                AND produto_ordem_compra.poc_fk_id_ordem_compra = @filtroIDOC";


            // The text filter is optional. When present it matches the order id, order code,
            // client name, client unit or product-row id, with the ids cast to text so LIKE can
            // apply. PostgreSQL LIKE is case-sensitive, so 'abc' does not match 'ABC'.
            if (!string.IsNullOrEmpty(filtro))
            {
                sql += " AND (CAST(ordem_compra.id_ordem_compra AS TEXT) LIKE @filtro OR ordem_compra.oc_codigo LIKE @filtro OR client.cli_nome LIKE @filtro OR client.cli_unidade LIKE @filtro OR CAST(produto_ordem_compra.id_produto_ordem_compra AS TEXT) LIKE @filtro)";
            }

            // Paging is applied after sorting by product code key, descending. For example, limite
            // 5 with offset 10 returns the 11th to 15th rows, which is the third page;
            // consultaGetSetGlobalCount gives the total for the same filter.
            sql += " ORDER BY produto_ordem_compra.poc_fk_id_codigo_produto DESC LIMIT @limite OFFSET @offset";

            // Stays empty, not null, when no row matches.
            List<GetSetGlobal> getSetGlobalList = new List<GetSetGlobal>();

            try
            {
            // The using blocks dispose the command and the reader even when reading throws; the
            // connection is released separately in finally.
            using (var command = new NpgsqlCommand(sql, mConexion.getConexionPostgreSQL()))
            {
                command.Parameters.AddWithValue("@idEmpresaUsuarioLogado", idEmpresaUsuarioLogado);
                command.Parameters.AddWithValue("@ativarProduto", ativarProduto);
                command.Parameters.AddWithValue("@excluirProduto", excluirProduto);
                // Wraps the filter in % for a contains match, so 'ab' becomes '%ab%'. It is bound
                // even when the filter clause was not appended, and in that case the query simply
                // does not reference it.
                command.Parameters.AddWithValue("@filtro", "%" + filtro + "%");
                command.Parameters.AddWithValue("@limite", limite);
                command.Parameters.AddWithValue("@offset", offset);
                // Bound as an int, so the order key comparison is numeric; 0 matches only products
                // stored with order key 0.
                command.Parameters.AddWithValue("@filtroIDOC", filtroIDOC);

                using (var reader = command.ExecuteReader(CommandBehavior.Default))
                {
                    while (reader.Read())
                    {
                        // Each column is read by name through GetOrdinal, which throws when the
                        // name is not in the SELECT list, so a column renamed or removed in the
                        // query must be changed here too. NULL becomes 0, 0f or an empty string,
                        // so callers cannot tell NULL from a stored zero or empty text. The five
                        // order dates go through GetSafeDateTime in mode 1 and stay null when
                        // missing. Timestamps become yyyy-MM-dd HH:mm:ss text, and the revision
                        // date becomes dd/MM/yyyy.
                        var getSetGlobal = new GetSetGlobal
                        {
                            lp_fk_id_grupo_acesso = reader.IsDBNull(reader.GetOrdinal("id_grupo_acesso")) ? 0 : reader.GetInt32(reader.GetOrdinal("id_grupo_acesso")),
                            lp_fk_id_area_acesso = reader.IsDBNull(reader.GetOrdinal("id_area_acesso")) ? 0 : reader.GetInt32(reader.GetOrdinal("id_area_acesso")),
                            lp_fk_id_posto_acesso = reader.IsDBNull(reader.GetOrdinal("id_posto_acesso")) ? 0 : reader.GetInt32(reader.GetOrdinal("id_posto_acesso")),

                            id_ordem_compra = reader.IsDBNull(reader.GetOrdinal("id_ordem_compra")) ? 0 : reader.GetInt32(reader.GetOrdinal("id_ordem_compra")),
                            oc_codigo = reader.IsDBNull(reader.GetOrdinal("oc_codigo")) ? string.Empty : reader.GetString(reader.GetOrdinal("oc_codigo")),
                            oc_status_percent = reader.IsDBNull(reader.GetOrdinal("oc_status_percent")) ? 0f : (float?)reader.GetFloat(reader.GetOrdinal("oc_status_percent")),
                            oc_local_entrega = reader.IsDBNull(reader.GetOrdinal("oc_local_entrega")) ? string.Empty : reader.GetString(reader.GetOrdinal("oc_local_entrega")),

                            oc_data_ordem_compra = GetSafeDateTime(reader, "oc_data_ordem_compra", 1),
                            oc_data_recebimento = GetSafeDateTime(reader, "oc_data_recebimento", 1),
                            oc_data_divulgacao_interna = GetSafeDateTime(reader, "oc_data_divulgacao_interna", 1),
                            oc_data_entrega_cliente = GetSafeDateTime(reader, "oc_data_entrega_cliente", 1),
                            oc_data_entrega_proveedor = GetSafeDateTime(reader, "oc_data_entrega_proveedor", 1),

                            oc_status_ordem_compra = reader.IsDBNull(reader.GetOrdinal("oc_status_ordem_compra")) ? string.Empty : reader.GetString(reader.GetOrdinal("oc_status_ordem_compra")),
                            oc_comentario = reader.IsDBNull(reader.GetOrdinal("oc_comentario")) ? string.Empty : reader.GetString(reader.GetOrdinal("oc_comentario")),
                            oc_id_cliente = reader.IsDBNull(reader.GetOrdinal("oc_id_cliente")) ? 0 : reader.GetInt32(reader.GetOrdinal("oc_id_cliente")),
                            oc_id_login_password = reader.IsDBNull(reader.GetOrdinal("oc_id_login_password")) ? 0 : reader.GetInt32(reader.GetOrdinal("oc_id_login_password")),
                            oc_excluir = reader.IsDBNull(reader.GetOrdinal("oc_excluir")) ? 0 : reader.GetInt32(reader.GetOrdinal("oc_excluir")),
                            oc_ativo = reader.IsDBNull(reader.GetOrdinal("oc_ativo")) ? 0 : reader.GetInt32(reader.GetOrdinal("oc_ativo")),

                            cli_nome = reader.IsDBNull(reader.GetOrdinal("cli_nome")) ? string.Empty : reader.GetString(reader.GetOrdinal("cli_nome")),
                            cli_unidade = reader.IsDBNull(reader.GetOrdinal("cli_unidade")) ? string.Empty : reader.GetString(reader.GetOrdinal("cli_unidade")),
                            cli_id_client = reader.IsDBNull(reader.GetOrdinal("cli_id_client")) ? 0 : reader.GetInt32(reader.GetOrdinal("cli_id_client")),

                            id_produto_ordem_compra = reader.IsDBNull(reader.GetOrdinal("id_produto_ordem_compra")) ? 0 : reader.GetInt32(reader.GetOrdinal("id_produto_ordem_compra")),
                            poc_quantidade_produto = reader.IsDBNull(reader.GetOrdinal("poc_quantidade_produto")) ? 0 : reader.GetInt32(reader.GetOrdinal("poc_quantidade_produto")),
                            poc_comentario = reader.IsDBNull(reader.GetOrdinal("poc_comentario")) ? string.Empty : reader.GetString(reader.GetOrdinal("poc_comentario")),
                            poc_timestamp = reader.IsDBNull(reader.GetOrdinal("poc_timestamp")) ? string.Empty : reader.GetDateTime(reader.GetOrdinal("poc_timestamp")).ToString("yyyy-MM-dd HH:mm:ss"),

                            poc_fk_id_ordem_compra = reader.IsDBNull(reader.GetOrdinal("poc_fk_id_ordem_compra")) ? 0 : reader.GetInt32(reader.GetOrdinal("poc_fk_id_ordem_compra")),
                            poc_fk_id_codigo_produto = reader.IsDBNull(reader.GetOrdinal("poc_fk_id_codigo_produto")) ? 0 : reader.GetInt32(reader.GetOrdinal("poc_fk_id_codigo_produto")),
                            poc_fk_id_material_produto_fabricante = reader.IsDBNull(reader.GetOrdinal("poc_fk_id_material_produto_fabricante")) ? 0 : reader.GetInt32(reader.GetOrdinal("poc_fk_id_material_produto_fabricante")),
                            poc_id_arquivo_geral = reader.IsDBNull(reader.GetOrdinal("id_arquivo_geral")) ? 0 : reader.GetInt32(reader.GetOrdinal("id_arquivo_geral")),
                            codigo_arquivo_geral = reader.IsDBNull(reader.GetOrdinal("arquivo_geral_codigo")) ? string.Empty : reader.GetString(reader.GetOrdinal("arquivo_geral_codigo")),
                            revisao_arquivo_geral = reader.IsDBNull(reader.GetOrdinal("arquivo_geral_revisao")) ? string.Empty : reader.GetString(reader.GetOrdinal("arquivo_geral_revisao")),
                            poc_id_arquivo_individual = reader.IsDBNull(reader.GetOrdinal("poc_id_arquivo_individual")) ? 0 : reader.GetInt32(reader.GetOrdinal("poc_id_arquivo_individual")),

                            poc_ativar_produto = reader.IsDBNull(reader.GetOrdinal("poc_ativar_produto")) ? 0 : reader.GetInt32(reader.GetOrdinal("poc_ativar_produto")),
                            poc_exluir_produto = reader.IsDBNull(reader.GetOrdinal("poc_exluir_produto")) ? 0 : reader.GetInt32(reader.GetOrdinal("poc_exluir_produto")),
                            poc_fk_id_company = reader.IsDBNull(reader.GetOrdinal("poc_fk_id_company")) ? 0 : reader.GetInt32(reader.GetOrdinal("poc_fk_id_company")),
                            poc_fk_id_login_password = reader.IsDBNull(reader.GetOrdinal("poc_fk_id_login_password")) ? 0 : reader.GetInt32(reader.GetOrdinal("poc_fk_id_login_password")),

                            id_material_produto_fabricante = reader.IsDBNull(reader.GetOrdinal("id_material_produto_fabricante")) ? 0 : reader.GetInt32(reader.GetOrdinal("id_material_produto_fabricante")),
                            mp_nome = reader.IsDBNull(reader.GetOrdinal("mp_nome")) ? string.Empty : reader.GetString(reader.GetOrdinal("mp_nome")),

                            cp_id_codigo_produto = reader.IsDBNull(reader.GetOrdinal("cp_id_codigo_produto")) ? 0 : reader.GetInt32(reader.GetOrdinal("cp_id_codigo_produto")),
                            cp_codigo_produto_1 = reader.IsDBNull(reader.GetOrdinal("cp_codigo_produto_1")) ? string.Empty : reader.GetString(reader.GetOrdinal("cp_codigo_produto_1")),
                            cp_codigo_produto_2 = reader.IsDBNull(reader.GetOrdinal("cp_codigo_produto_2")) ? string.Empty : reader.GetString(reader.GetOrdinal("cp_codigo_produto_2")),
                            cp_codigo_produto_3 = reader.IsDBNull(reader.GetOrdinal("cp_codigo_produto_3")) ? string.Empty : reader.GetString(reader.GetOrdinal("cp_codigo_produto_3")),
                            cp_codigo_produto_4 = reader.IsDBNull(reader.GetOrdinal("cp_codigo_produto_4")) ? string.Empty : reader.GetString(reader.GetOrdinal("cp_codigo_produto_4")),
                            cp_codigo_produto_5 = reader.IsDBNull(reader.GetOrdinal("cp_codigo_produto_5")) ? string.Empty : reader.GetString(reader.GetOrdinal("cp_codigo_produto_5")),
                            cp_nome_produto = reader.IsDBNull(reader.GetOrdinal("cp_nome_produto")) ? string.Empty : reader.GetString(reader.GetOrdinal("cp_nome_produto")),


                            id_tipo_desenho = reader.IsDBNull(reader.GetOrdinal("id_tipo_desenho")) ? 0 : reader.GetInt32(reader.GetOrdinal("id_tipo_desenho")),
                            tide_nome = reader.IsDBNull(reader.GetOrdinal("tide_nome")) ? string.Empty : reader.GetString(reader.GetOrdinal("tide_nome")),
                            id_tipo_maquina = reader.IsDBNull(reader.GetOrdinal("id_tipo_maquina")) ? 0 : reader.GetInt32(reader.GetOrdinal("id_tipo_maquina")),
                            tima_nome = reader.IsDBNull(reader.GetOrdinal("tima_nome")) ? string.Empty : reader.GetString(reader.GetOrdinal("tima_nome")),
                            id_familia_produto = reader.IsDBNull(reader.GetOrdinal("id_familia_produto")) ? 0 : reader.GetInt32(reader.GetOrdinal("id_familia_produto")),
                            fprod_nome = reader.IsDBNull(reader.GetOrdinal("fprod_nome")) ? string.Empty : reader.GetString(reader.GetOrdinal("fprod_nome")),
                            id_familia_maquina = reader.IsDBNull(reader.GetOrdinal("id_familia_maquina")) ? 0 : reader.GetInt32(reader.GetOrdinal("id_familia_maquina")),
                            fmaq_nome = reader.IsDBNull(reader.GetOrdinal("fmaq_nome")) ? string.Empty : reader.GetString(reader.GetOrdinal("fmaq_nome")),

                            id_arquivo = reader.IsDBNull(reader.GetOrdinal("id_arquivo")) ? 0 : reader.GetInt32(reader.GetOrdinal("id_arquivo")),
                            arquivo_codigo_arquivo = reader.IsDBNull(reader.GetOrdinal("arquivo_codigo_arquivo")) ? string.Empty : reader.GetString(reader.GetOrdinal("arquivo_codigo_arquivo")),
                            arquivo_nome_arquivo = reader.IsDBNull(reader.GetOrdinal("arquivo_nome_arquivo")) ? string.Empty : reader.GetString(reader.GetOrdinal("arquivo_nome_arquivo")),
                            arquivo_revisao = reader.IsDBNull(reader.GetOrdinal("arquivo_revisao")) ? string.Empty : reader.GetString(reader.GetOrdinal("arquivo_revisao")),
                            arquivo_data_revisao = reader.IsDBNull(reader.GetOrdinal("arquivo_data_revisao")) ? string.Empty : reader.GetDateTime(reader.GetOrdinal("arquivo_data_revisao")).ToString("dd/MM/yyyy"),
                            arquivo_revisao_descricao = reader.IsDBNull(reader.GetOrdinal("arquivo_revisao_descricao")) ? string.Empty : reader.GetString(reader.GetOrdinal("arquivo_revisao_descricao")),
                            arquivo_comentario = reader.IsDBNull(reader.GetOrdinal("arquivo_comentario")) ? string.Empty : reader.GetString(reader.GetOrdinal("arquivo_comentario")),
                            arquivo_tamanho_arquivo = reader.IsDBNull(reader.GetOrdinal("arquivo_tamanho_arquivo")) ? 0f : reader.GetFloat(reader.GetOrdinal("arquivo_tamanho_arquivo")),
                            arquivo_timestamp = reader.IsDBNull(reader.GetOrdinal("arquivo_timestamp")) ? string.Empty : reader.GetDateTime(reader.GetOrdinal("arquivo_timestamp")).ToString("yyyy-MM-dd HH:mm:ss"),
                            arquivo_peso_produto_kg = reader.IsDBNull(reader.GetOrdinal("arquivo_peso_produto_kg")) ? 0f : reader.GetFloat(reader.GetOrdinal("arquivo_peso_produto_kg")),


                            pessoa_email = reader.IsDBNull(reader.GetOrdinal("pessoa_email")) ? string.Empty : reader.GetString(reader.GetOrdinal("pessoa_email")),
                            pessoa_nome = reader.IsDBNull(reader.GetOrdinal("pessoa_nome")) ? string.Empty : reader.GetString(reader.GetOrdinal("pessoa_nome")),
                            pessoa_sobrenome = reader.IsDBNull(reader.GetOrdinal("pessoa_sobrenome")) ? string.Empty : reader.GetString(reader.GetOrdinal("pessoa_sobrenome")),
                        };

                        // One GetSetGlobal is added per product row, in the query's sort order.
                        getSetGlobalList.Add(getSetGlobal);
                    }
                }
            }
            }
            finally
            {
                // Releases the connection whether reading succeeded or threw. There is no catch,
                // so a database error reaches the caller and no partial list is returned.
                mConexion.closeConexionPostgreSQL();
            }
            return getSetGlobalList;
        }



        /// <summary>
        /// Reads a date or time column and shapes it by mode: 1 keeps only the date part, 2 puts
        /// the stored time of day on today's date, and 3 returns the value unchanged. For a value
        /// at 14:30 on some day, mode 1 gives midnight of that day and mode 2 gives 14:30 today. A
        /// NULL column, text that TryParse rejects, an unknown mode or any exception all yield
        /// null.
        /// </summary>
        private DateTime? GetSafeDateTime(NpgsqlDataReader reader, string columnName, int mode)
        {
            try
            {
                if (reader.IsDBNull(reader.GetOrdinal(columnName)))
                {
                    // Logs and returns before any parsing, so the mode is never checked for NULL
                    // values.
                    Console.WriteLine($"A coluna '{columnName}' contém um valor nulo.");
                    return null;
                }

                // The value is turned into text and parsed back, so any column whose text
                // DateTime.TryParse accepts can be read. A failed parse falls through to the null
                // below without a console message.
                string columnValue = reader.GetValue(reader.GetOrdinal(columnName)).ToString();
                if (DateTime.TryParse(columnValue, out DateTime parsedDateTime))
                {
                    switch (mode)
                    {
                        case 1:
                            return parsedDateTime.Date;
                        case 2:
                            return DateTime.Today.Add(parsedDateTime.TimeOfDay);
                        case 3:
                            return parsedDateTime;
                        default:
                            // This exception is caught by the handler below, so an invalid mode
                            // produces a console message and null instead of a throw to the
                            // caller.
                            throw new ArgumentException($"Modo inválido: {mode}. Use 1, 2 ou 3.");
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Erro ao processar a coluna '{columnName}': {ex.Message}");
                return null;
            }
        }

        /// <summary>
        /// Counts the product rows of order filtroIDOC in the logged-in company that pass the same
        /// text filter as consultaGetSetGlobal, so its pages can be sized. It returns 0 when
        /// nothing matches or when Npgsql throws.
        /// </summary>
        public int consultaGetSetGlobalCount(string filtro, int filtroIDOC = 0)
        {

            int ativarProduto = 1;
            int excluirProduto = 0;
            int idEmpresaUsuarioLogado = GlobalVariables.id_empresaUsuarioLogado;
            int totalProdutos = 0;

            // Joins only ordem_compra and client, the two tables the text filter refers to; the
            // list query's other joins add no condition to its WHERE clause.
            string sql = @"
                                SELECT COUNT(*)
                                FROM produto_ordem_compra
                                LEFT OUTER JOIN ordem_compra
                                    ON produto_ordem_compra.poc_fk_id_ordem_compra = ordem_compra.id_ordem_compra
                                    AND ordem_compra.oc_fk_id_empresa = produto_ordem_compra.poc_fk_id_company
                                LEFT OUTER JOIN client
                                    ON client.cli_id_client = ordem_compra.oc_id_cliente
                                    AND client.cli_fk_empresa = produto_ordem_compra.poc_fk_id_company
                                WHERE produto_ordem_compra.poc_fk_id_company = @idEmpresaUsuarioLogado
                                AND produto_ordem_compra.poc_fk_id_ordem_compra = @filtroIDOC";


            // This clause must stay identical to the one in consultaGetSetGlobal, or the count and
            // the listed rows will disagree.
            if (!string.IsNullOrEmpty(filtro))
            {
                sql += " AND (CAST(ordem_compra.id_ordem_compra AS TEXT) LIKE @filtro OR ordem_compra.oc_codigo LIKE @filtro OR client.cli_nome LIKE @filtro OR client.cli_unidade LIKE @filtro OR CAST(produto_ordem_compra.id_produto_ordem_compra AS TEXT) LIKE @filtro)";
            }

            try
            {
                using (var command = new NpgsqlCommand(sql, mConexion.getConexionPostgreSQL()))
                {
                    command.Parameters.AddWithValue("@idEmpresaUsuarioLogado", idEmpresaUsuarioLogado);
                    command.Parameters.AddWithValue("@ativarProduto", ativarProduto);
                    command.Parameters.AddWithValue("@excluirProduto", excluirProduto);
                    command.Parameters.AddWithValue("@filtroIDOC", filtroIDOC);

                    // @filtro is bound only when the clause above references it, with the same
                    // %...% wrapping as the list query.
                    if (!string.IsNullOrEmpty(filtro))
                    {
                        command.Parameters.AddWithValue("@filtro", "%" + filtro + "%");
                    }

                    // COUNT(*) comes back as a 64-bit bigint value, and Convert.ToInt32 narrows it
                    // to int.
                    totalProdutos = Convert.ToInt32(command.ExecuteScalar());
                }
            }
            catch (NpgsqlException e)
            {
                // The error is only written to the console, and totalProdutos keeps its initial 0.
                Console.WriteLine("Erro ao contar produto_ordem_compra: " + e.Message);
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return totalProdutos;
        }

        /// <summary>
        /// Looks up one product row by id within the logged-in company and returns a GetSetGlobal
        /// with only the ids and flags filled. It returns null when no row matches, or when Npgsql
        /// throws, after the error has been shown.
        /// </summary>
        public GetSetGlobal consultarProdutoOrdemCompraPorId(int idProdutoOrdemCompra)
        {
            GetSetGlobal getSetGlobal = null;

            string sql = @"SELECT
                                  produto_ordem_compra.id_produto_ordem_compra,
                                  produto_ordem_compra.poc_fk_id_ordem_compra,
                                  produto_ordem_compra.poc_fk_id_codigo_produto,
                                  produto_ordem_compra.poc_ativar_produto,
                                  produto_ordem_compra.poc_exluir_produto
                                FROM produto_ordem_compra
                                WHERE produto_ordem_compra.id_produto_ordem_compra = @id
                                  AND produto_ordem_compra.poc_fk_id_company = @idEmpresaLogada";

            NpgsqlDataReader dataReader = null;

            try
            {
                NpgsqlCommand command = new NpgsqlCommand(sql)
                {
                    Connection = mConexion.getConexionPostgreSQL()
                };

                command.Parameters.AddWithValue("@id", idProdutoOrdemCompra);
                command.Parameters.AddWithValue("@idEmpresaLogada", GlobalVariables.id_empresaUsuarioLogado);

                dataReader = command.ExecuteReader(CommandBehavior.Default);

                // The id is the lookup key, so at most the first row is read.
                if (dataReader.Read())
                {
                    getSetGlobal = new GetSetGlobal();
                    // Read without a NULL check: the WHERE clause matched this column against a
                    // bound value, so it cannot be NULL here.
                    getSetGlobal.id_produto_ordem_compra = dataReader.GetInt32(dataReader.GetOrdinal("id_produto_ordem_compra"));
                    getSetGlobal.poc_fk_id_ordem_compra = dataReader.IsDBNull(dataReader.GetOrdinal("poc_fk_id_ordem_compra")) ? 0 : dataReader.GetInt32(dataReader.GetOrdinal("poc_fk_id_ordem_compra"));
                    getSetGlobal.poc_fk_id_codigo_produto = dataReader.IsDBNull(dataReader.GetOrdinal("poc_fk_id_codigo_produto")) ? 0 : dataReader.GetInt32(dataReader.GetOrdinal("poc_fk_id_codigo_produto"));
                    getSetGlobal.poc_ativar_produto = dataReader.IsDBNull(dataReader.GetOrdinal("poc_ativar_produto")) ? 0 : dataReader.GetInt32(dataReader.GetOrdinal("poc_ativar_produto"));
                    getSetGlobal.poc_exluir_produto = dataReader.IsDBNull(dataReader.GetOrdinal("poc_exluir_produto")) ? 0 : dataReader.GetInt32(dataReader.GetOrdinal("poc_exluir_produto"));
                }

                // Closes the reader before the finally block releases the connection.
                dataReader.Close();
            }
            catch (NpgsqlException e)
            {
                ErroHelper.Mostrar(e, "Erro ao consultar produto da ordem de compra");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return getSetGlobal;
        }

        /// <summary>
        /// Generic existence check: returns true when at least one row of tabela has campo equal to
        /// valor, optionally also requiring condicaoAdicional to equal valorCondicaoAdicional. Only
        /// the values are bound as parameters. The table and column names are written into the SQL
        /// text because PostgreSQL does not accept identifiers as parameters, so callers must pass
        /// literal names.
        /// </summary>
        public bool fa_EntidadeExiste(string tabela, string campo, string valor, string condicaoAdicional, string valorCondicaoAdicional)
        {
            string selectSQL = $"SELECT COUNT(*) FROM {tabela} WHERE {campo} = @valor";
            // An empty or null condicaoAdicional skips both the clause and its parameter, so
            // valorCondicaoAdicional is ignored in that case.
            if (!string.IsNullOrEmpty(condicaoAdicional))
            {
                selectSQL += $" AND {condicaoAdicional} = @valorCondicaoAdicional";
            }
            int count = 0;

            try
            {
                NpgsqlCommand command = new NpgsqlCommand(selectSQL, mConexion.getConexionPostgreSQL());
                command.Parameters.AddWithValue("@valor", valor);
                if (!string.IsNullOrEmpty(condicaoAdicional))
                {
                    command.Parameters.AddWithValue("@valorCondicaoAdicional", valorCondicaoAdicional);
                }
                count = Convert.ToInt32(command.ExecuteScalar());
            }
            catch (NpgsqlException e)
            {
                // After the message, count stays 0, so a database error reads as "does not exist".
                ErroHelper.Mostrar(e, "Erro ao consultar o banco de dados");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            return count > 0;
        }

        /// <summary>
        /// Exact duplicate check of a client name within the logged-in company. The comparison is
        /// plain SQL equality, so unlike the Levenshtein checks it does not trim, ignore case or
        /// tolerate typos.
        /// </summary>
        public bool fa_ClienteExiste(string nomeCliente)
        {
            string selectSQL = "SELECT COUNT(*) FROM client WHERE cli_nome = @cli_nome AND cli_fk_empresa = @cli_fk_empresa";
            int count = 0;
            try
            {
                NpgsqlCommand command = new NpgsqlCommand(selectSQL, mConexion.getConexionPostgreSQL());
                command.Parameters.AddWithValue("@cli_nome", nomeCliente);
                command.Parameters.AddWithValue("@cli_fk_empresa", GlobalVariables.id_empresaUsuarioLogado);
                count = Convert.ToInt32(command.ExecuteScalar());
            }
            catch (NpgsqlException e)
            {
                // A failure leaves count at 0, so the method returns false.
                ErroHelper.Mostrar(e, "Erro ao consultar o banco de dados");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            return count > 0;
        }

        /// <summary>
        /// Fuzzy counterpart of fa_EntidadeExiste: reads campo from every row of tabela where
        /// condicaoAdicional equals valorCondicaoAdicional. It returns true at the first value
        /// within the Levenshtein limit of valor. Here the condition is required, since it always
        /// appears in the WHERE clause.
        /// </summary>
        public bool fa_EntidadeExisteTesteLevenshtein(string tabela, string campo, string valor, string condicaoAdicional, string valorCondicaoAdicional)
        {
            // Normalized once, outside the loop and the try block, so a null valor throws to the
            // caller. Each stored value gets the same trim and lowercasing, so ' Alpha ' and
            // 'alpha' compare at distance 0.
            string valorBuscadoNormalizado = normalizarDado(valor);

            string selectSQL = $"SELECT {campo} FROM {tabela} WHERE {condicaoAdicional} = @valorCondicaoAdicional";

            try
            {
                NpgsqlCommand command = new NpgsqlCommand(selectSQL, mConexion.getConexionPostgreSQL());
                command.Parameters.AddWithValue("@valorCondicaoAdicional", valorCondicaoAdicional);
                NpgsqlDataReader reader = command.ExecuteReader(CommandBehavior.Default);
                while (reader.Read())
                {
                    // Read with GetString and no NULL check, so campo is expected to hold text in
                    // every selected row.
                    string nomeClienteExistenteNormalizado = normalizarDado(reader.GetString(reader.GetOrdinal(campo)));
                    if (valoresSimilares(valorBuscadoNormalizado, nomeClienteExistenteNormalizado))
                    {
                        // Closes the reader before returning; the finally block still runs after
                        // this return and releases the connection.
                        reader.Close();
                        return true;
                    }
                }
                reader.Close();
            }
            catch (NpgsqlException e)
            {
                ErroHelper.Mostrar(e, "Erro ao consultar o banco de dados");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            // Reached when no stored value is close enough, or after an error has been shown.
            return false;
        }

        /// <summary>
        /// Fuzzy duplicate check of a client name against the cli_nome values of the logged-in
        /// company. It reads names until one has a distance under the limit from valoresSimilares,
        /// and returns false if none does.
        /// </summary>
        public bool fa_ClienteExisteTesteLevenshtein(string nomeCliente)
        {
            string nomeBuscadoNormalizado = normalizarDado(nomeCliente);
            string selectSQL = "SELECT cli_nome FROM client WHERE cli_fk_empresa = @cli_fk_empresa";

            try
            {
                NpgsqlCommand command = new NpgsqlCommand(selectSQL, mConexion.getConexionPostgreSQL());
                command.Parameters.AddWithValue("@cli_fk_empresa", GlobalVariables.id_empresaUsuarioLogado);
                NpgsqlDataReader reader = command.ExecuteReader(CommandBehavior.Default);
                while (reader.Read())
                {
                    string nomeClienteExistenteNormalizado = normalizarDado(reader.GetString(reader.GetOrdinal("cli_nome")));
                    if (valoresSimilares(nomeBuscadoNormalizado, nomeClienteExistenteNormalizado))
                    {
                        // On a match the connection is released here, and the finally block runs
                        // once more before true is returned.
                        mConexion.closeConexionPostgreSQL();
                        return true;
                    }
                }
                reader.Close();
            }
            catch (NpgsqlException e)
            {
                ErroHelper.Mostrar(e, "Erro ao consultar o banco de dados");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return false;
        }

        /// <summary>
        /// Two normalized values count as similar when their edit distance is strictly below
        /// nome1's length times GlobalVariables.g_FatorDistanciaLevenshtein. With a factor of 0.25
        /// and a 12-character nome1, the limit is 3.0, so distances 0, 1 and 2 match and 3 does
        /// not. The limit scales with nome1 only, so swapping the arguments can change the answer.
        /// An empty nome1 gives a limit of 0 and never matches.
        /// </summary>
        private bool valoresSimilares(string nome1, string nome2)
        {
            int distancia = CalcularDistanciaLevenshtein(nome1, nome2);

            double limite = contaCaracteres(nome1) * GlobalVariables.g_FatorDistanciaLevenshtein;

            return distancia < limite;
        }

        /// <summary>
        /// Length counts UTF-16 code units, so a character outside the basic plane counts as two.
        /// </summary>
        private int contaCaracteres(string nome)
        {
            return nome.Length;
        }

        /// <summary>
        /// Trims surrounding whitespace and lowercases with the invariant culture, so comparisons
        /// do not depend on the machine's locale; a null argument throws NullReferenceException.
        /// </summary>
        private string normalizarDado(string nome)
        {
            return nome.Trim().ToLowerInvariant();
        }

        /// <summary>
        /// Dynamic-programming edit distance: distancia[i, j] is the least number of
        /// single-character insertions, deletions and substitutions that turn the first i
        /// characters of s into the first j of t. For 'casa' and 'caso' only the last characters
        /// differ, so the result is 1; for 'kitten' and 'sitting' it is 3. Time and memory grow
        /// with the product of the two lengths.
        /// </summary>
        private int CalcularDistanciaLevenshtein(string s, string t)
        {
            int n = s.Length;
            int m = t.Length;

            int[,] distancia = new int[n + 1, m + 1];

            // An empty string is exactly as many insertions away as the other string is long, so
            // the table is not needed.
            if (n == 0)
            {
                return m;
            }

            if (m == 0)
            {
                return n;
            }

            // First column: turning i characters of s into nothing takes i deletions. The loop's
            // increment step stores i and then increments it, which is why the body is empty.
            for (int i = 0; i <= n; distancia[i, 0] = i++)
            {
            }

            // First row: building j characters of t from nothing takes j insertions.
            for (int j = 0; j <= m; distancia[0, j] = j++)
            {
            }

            for (int i = 1; i <= n; i++)
            {
                for (int j = 1; j <= m; j++)
                {
                    // Substitution costs nothing when the two characters are equal.
                    int custo = (t[j - 1] == s[i - 1]) ? 0 : 1;

                    // Keeps the cheapest of three options: deleting from s (the cell above plus
                    // 1), inserting from t (the cell to the left plus 1), or a substitution or
                    // match (the diagonal plus custo).
                    distancia[i, j] = Math.Min(
                        Math.Min(distancia[i - 1, j] + 1, distancia[i, j - 1] + 1),
                        distancia[i - 1, j - 1] + custo);
                }
            }

            // The bottom-right cell covers both complete strings.
            return distancia[n, m];
        }

        /// <summary>
        /// Exact check of a unit name among the company's clients, the unit counterpart of
        /// fa_ClienteExiste. It returns false when none matches, or after a database error has been
        /// shown.
        /// </summary>
        public bool fa_ClienteUnidadeExiste(string cli_unidade)
        {
            string selectSQL = "SELECT COUNT(*) FROM client WHERE cli_unidade = @cli_unidade AND cli_fk_empresa = @cli_fk_empresa";
            int count = 0;
            try
            {
                NpgsqlCommand command = new NpgsqlCommand(selectSQL, mConexion.getConexionPostgreSQL());
                command.Parameters.AddWithValue("@cli_unidade", cli_unidade);
                command.Parameters.AddWithValue("@cli_fk_empresa", GlobalVariables.id_empresaUsuarioLogado);
                count = Convert.ToInt32(command.ExecuteScalar());
            }
            catch (NpgsqlException e)
            {
                ErroHelper.Mostrar(e, "Erro 1 ao consultar o banco de dados");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            return count > 0;
        }

        /// <summary>
        /// This compares the given text against cli_unidade of the company's clients, with the same
        /// threshold as fa_ClienteExisteTesteLevenshtein.
        /// </summary>
        public bool fa_ClienteExisteUnidadeTesteLevenshtein(string nomeCliente)
        {
            // The searched value is trimmed and lowercased, like each stored cli_unidade below,
            // before distances are compared.
            string nomeBuscadoNormalizado = normalizarDado(nomeCliente);

            string selectSQL = "SELECT cli_unidade FROM client WHERE cli_fk_empresa = @cli_fk_empresa";

            try
            {
                NpgsqlCommand command = new NpgsqlCommand(selectSQL, mConexion.getConexionPostgreSQL());
                command.Parameters.AddWithValue("@cli_fk_empresa", GlobalVariables.id_empresaUsuarioLogado);
                NpgsqlDataReader reader = command.ExecuteReader(CommandBehavior.Default);
                while (reader.Read())
                {
                    // Stored units are read with GetString and no NULL check, so every client row
                    // of the company is expected to have a unit.
                    string nomeClienteExistenteNormalizado = normalizarDado(reader.GetString(reader.GetOrdinal("cli_unidade")));
                    if (valoresSimilares(nomeBuscadoNormalizado, nomeClienteExistenteNormalizado))
                    {
                        mConexion.closeConexionPostgreSQL();
                        return true;
                    }
                }
                reader.Close();
            }
            catch (NpgsqlException e)
            {
                ErroHelper.Mostrar(e, "Erro ao consultar o banco de dados");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            return false;
        }

        /// <summary>
        /// Returns the zero-based position of id among the company's area_acesso ids sorted
        /// ascending, or -1 when the id is absent or the query fails. With stored ids 3, 7 and 12,
        /// id 7 gives 1 and id 5 gives -1. The company comes from
        /// GlobalVariables.g_LoginPasswordIdEmpresa, not from the id_empresaUsuarioLogado used
        /// elsewhere in this class.
        /// </summary>
        public int ObterPosicaoRanking(int id)
        {
            int posicao = -1;

            string query = @"SELECT id_area_acesso FROM area_acesso WHERE aa_fk_id_company = @idEmpresa ORDER BY id_area_acesso";
            // The connection is obtained and the command built before the try block, so a failure
            // here reaches the caller without the finally clean-up.
            var connection = mConexion.getConexionPostgreSQL();
            var command = new NpgsqlCommand(query, connection);
            command.Parameters.AddWithValue("@idEmpresa", GlobalVariables.g_LoginPasswordIdEmpresa);

            try
            {
                NpgsqlDataReader reader = command.ExecuteReader(CommandBehavior.Default);

                int index = 0;
                // Rows arrive in ascending id order, so the counter equals the rank; the loop
                // stops at the first match.
                while (reader.Read())
                {
                    if (reader.GetInt32(reader.GetOrdinal("id_area_acesso")) == id)
                    {
                        posicao = index;
                        break;
                    }
                    index++;
                }
            }
            catch (NpgsqlException e)
            {
                // The error is only logged to the console, and posicao stays -1.
                Console.WriteLine("Erro ao acessar o banco de dados: " + e.Message);
            }
            finally
            {
                // Closes the connection object directly instead of through the helper, and only
                // when it is open.
                if (connection.State == ConnectionState.Open)
                {
                    connection.Close();
                }
            }

            return posicao;
        }

        /// <summary>
        /// Appends one grid row from a GetSetGlobal, passing the values positionally. Their order
        /// must match the column order of dgvDatos, so a column added to the grid needs its value
        /// inserted here at the same place. The five order dates are shown as dd/MM/yyyy, or as an
        /// empty cell when null. The other values go in as stored, including the text conversions
        /// already made in consultaGetSetGlobal.
        /// </summary>
        public void AdicionarLinhaAoDataGridView(DataGridView dgvDatos, GetSetGlobal vGetSetGItem)
        {
            dgvDatos.Rows.Add(
                vGetSetGItem.id_produto_ordem_compra,
                vGetSetGItem.cp_id_codigo_produto,
                vGetSetGItem.cp_codigo_produto_1,
                vGetSetGItem.cp_codigo_produto_2,
                vGetSetGItem.cp_codigo_produto_3,
                vGetSetGItem.cp_codigo_produto_4,
                vGetSetGItem.cp_codigo_produto_5,
                vGetSetGItem.cp_nome_produto,
                vGetSetGItem.poc_quantidade_produto,
                vGetSetGItem.id_material_produto_fabricante,
                vGetSetGItem.mp_nome,
                vGetSetGItem.poc_comentario,
                vGetSetGItem.id_tipo_desenho,
                vGetSetGItem.tide_nome,
                vGetSetGItem.id_tipo_maquina,
                vGetSetGItem.tima_nome,
                vGetSetGItem.id_familia_produto,
                vGetSetGItem.fprod_nome,
                vGetSetGItem.id_familia_maquina,
                vGetSetGItem.fmaq_nome,
                vGetSetGItem.id_ordem_compra,
                vGetSetGItem.oc_codigo,
                vGetSetGItem.oc_status_percent,
                vGetSetGItem.oc_local_entrega,
                vGetSetGItem.oc_data_ordem_compra.HasValue ? vGetSetGItem.oc_data_ordem_compra.Value.ToString("dd/MM/yyyy") : string.Empty,
                vGetSetGItem.oc_data_recebimento.HasValue ? vGetSetGItem.oc_data_recebimento.Value.ToString("dd/MM/yyyy") : string.Empty,
                vGetSetGItem.oc_data_divulgacao_interna.HasValue ? vGetSetGItem.oc_data_divulgacao_interna.Value.ToString("dd/MM/yyyy") : string.Empty,
                vGetSetGItem.oc_data_entrega_cliente.HasValue ? vGetSetGItem.oc_data_entrega_cliente.Value.ToString("dd/MM/yyyy") : string.Empty,
                vGetSetGItem.oc_data_entrega_proveedor.HasValue ? vGetSetGItem.oc_data_entrega_proveedor.Value.ToString("dd/MM/yyyy") : string.Empty,
                vGetSetGItem.oc_status_ordem_compra,
                vGetSetGItem.oc_comentario,
                vGetSetGItem.oc_id_cliente,
                vGetSetGItem.oc_id_login_password,
                vGetSetGItem.oc_excluir,
                vGetSetGItem.oc_ativo,
                vGetSetGItem.cli_nome,
                vGetSetGItem.cli_unidade,
                vGetSetGItem.cli_id_client,
                vGetSetGItem.poc_timestamp,
                vGetSetGItem.poc_fk_id_ordem_compra,
                vGetSetGItem.poc_fk_id_codigo_produto,
                vGetSetGItem.poc_fk_id_material_produto_fabricante,
                vGetSetGItem.poc_id_arquivo_geral,
                vGetSetGItem.codigo_arquivo_geral,
                vGetSetGItem.revisao_arquivo_geral,
                vGetSetGItem.poc_id_arquivo_individual,
                vGetSetGItem.poc_ativar_produto,
                vGetSetGItem.poc_exluir_produto,
                vGetSetGItem.poc_fk_id_company,
                vGetSetGItem.poc_fk_id_login_password,
                vGetSetGItem.id_arquivo,
                vGetSetGItem.arquivo_codigo_arquivo,
                vGetSetGItem.arquivo_nome_arquivo,
                vGetSetGItem.arquivo_revisao,
                vGetSetGItem.arquivo_data_revisao,
                vGetSetGItem.arquivo_revisao_descricao,
                vGetSetGItem.arquivo_comentario,
                vGetSetGItem.arquivo_tamanho_arquivo,
                vGetSetGItem.arquivo_timestamp,
                vGetSetGItem.arquivo_peso_produto_kg,
                vGetSetGItem.pessoa_email,
                vGetSetGItem.pessoa_nome,
                vGetSetGItem.pessoa_sobrenome,
                vGetSetGItem.lp_fk_id_grupo_acesso,
                vGetSetGItem.lp_fk_id_area_acesso,
                vGetSetGItem.lp_fk_id_posto_acesso
            );
        }

        /// <summary>
        /// Deletes the client row permanently, restricted to the logged-in company, and returns
        /// true only when a row was removed. A missing id, or an NpgsqlException that is shown to
        /// the user, gives false.
        /// </summary>
        public bool excluirPermanente(int id)
        {
            bool exito = false;
            NpgsqlConnection conn = null;

            string excluir = "DELETE FROM client WHERE cli_id_client = @cli_id_client AND cli_fk_empresa = @idEmpresaLogada";

            try
            {
                conn = mConexion.getConexionPostgreSQL();
                // The using block disposes the command; the connection itself is closed in
                // finally.
                using (NpgsqlCommand comandoSQL = new NpgsqlCommand(excluir, conn))
                {

                    comandoSQL.Parameters.Add(new NpgsqlParameter("@cli_id_client", id));
                    comandoSQL.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);

                    exito = comandoSQL.ExecuteNonQuery() > 0;
                }
            }
            catch (NpgsqlException e)
            {
                ErroHelper.Mostrar(e, "Erro ao excluir permanentemente o elemento no banco de dados");
            }
            finally
            {
                // The null-conditional covers the case where getConexionPostgreSQL threw before
                // conn was assigned.
                conn?.Close();
            }

            return exito;
        }
    }
}
