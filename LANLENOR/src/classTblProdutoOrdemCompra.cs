/*
 * Reads and writes purchase-order product rows and client rows in PostgreSQL through Npgsql,
 * mostly scoped to the logged-in company taken from gv.GlobalVariables. Each database method takes
 * the connection from the shared mConexion helper, runs one command whose values are bound as
 * parameters, and closes the connection in a finally block, so only that helper carries over from
 * one call to the next. consultaGetSetGlobalCount and consultaGetSetGlobal use the same WHERE and
 * filter text: the first gives the total for paging, and the second fetches one page of joined
 * order, client, product, file and user data. AdicionarLinhaAoDataGridView then writes one such
 * record into a grid row by column position. The fa_ methods answer whether a value already
 * exists, either by exact match or by Levenshtein distance after trimming and lowercasing.
 */
using Npgsql;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using LANLENOR.BD;
using LANLENOR.GetSetManagement;
using gv;
using LANLENOR.Class;

namespace LANLENOR
{
    class classTblProdutoOrdemCompra
    {
        /// <summary>
        /// Connection helper shared by every database method of the instance. It is created once in
        /// the constructor, and each method closes the connection it hands out before returning.
        /// </summary>
        private ConexionNpgsqlPostgreSQL mConexion;

        private List<GetSetManagement.GetSetGlobal> mGetSetGlobal;

        public classTblProdutoOrdemCompra()
        {
            // Creates the connection helper used by every query method of this instance.
            mConexion = new ConexionNpgsqlPostgreSQL();
            this.mGetSetGlobal = new List<GetSetManagement.GetSetGlobal>();
        }

        /// <summary>
        /// Inserts one client for the logged-in company and user, taking only cli_nome and
        /// cli_unidade from elementList. Returns true when PostgreSQL reports an inserted row. An
        /// NpgsqlException is shown through ErroHelper.Mostrar and yields false, while any other
        /// exception type leaves the method after finally has closed the connection.
        /// </summary>
        public bool agregarInfoBancoDados(GetSetManagement.GetSetGlobal elementList)
        {
            string inserirCliente = "INSERT INTO client (cli_nome, cli_unidade, cli_ativo, cli_excluir, cli_fk_empresa, cli_fk_id_login_password) values (@cli_nome, @cli_unidade, @cli_ativo, @cli_excluir, @cli_fk_empresa, @cli_fk_id_login_password);";

            try
            {
                NpgsqlCommand command = new NpgsqlCommand(inserirCliente, mConexion.getConexionPostgreSQL());

                command.Parameters.AddWithValue("@cli_nome", elementList.cli_nome);
                command.Parameters.AddWithValue("@cli_unidade", elementList.cli_unidade);
                // New clients start active (cli_ativo 1) and not flagged for deletion (cli_excluir
                // 0); excluirCliente later sets cli_excluir to 1.
                command.Parameters.AddWithValue("@cli_ativo", 1);
                command.Parameters.AddWithValue("@cli_excluir", 0);
                // Company and user come from session globals, not from elementList, so the caller
                // cannot choose them; whatever the globals hold at call time is written.
                command.Parameters.AddWithValue("@cli_fk_empresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                command.Parameters.AddWithValue("@cli_fk_id_login_password", gv.GlobalVariables.idUsuarioLogado);

                // ExecuteNonQuery returns the affected-row count, 1 for this single-row INSERT, so
                // the comparison is true only when the row was stored.
                return command.ExecuteNonQuery() > 0;
            }
            catch (NpgsqlException e)
            {
                // The false result that follows tells the caller nothing was inserted; the user
                // has already seen the message.
                ErroHelper.Mostrar(e, "Erro ao inserir no banco de dados");
                return false;
            }
            finally
            {
                // Runs after the return value is computed and after the catch, so the connection
                // is closed on success and on error alike.
                mConexion.closeConexionPostgreSQL();
            }
        }


        /// <summary>
        /// Same INSERT and values as agregarInfoBancoDados, but with no catch: an NpgsqlException
        /// reaches the caller after finally has closed the connection, instead of becoming a
        /// message and false.
        /// </summary>
        public bool agregarInfoBancoDados__(GetSetManagement.GetSetGlobal elementList)
        {
            string inserirCliente = "INSERT INTO client (cli_nome, cli_unidade, cli_ativo, cli_excluir, cli_fk_empresa, cli_fk_id_login_password) values (@cli_nome, @cli_unidade, @cli_ativo, @cli_excluir, @cli_fk_empresa, @cli_fk_id_login_password);";

            try
            {
            // The parameters are added through the collection initializer. The cast on the 0 for
            // cli_excluir matters: a literal 0 converts implicitly to any enum, so without it the
            // compiler would pick the NpgsqlParameter(string, NpgsqlDbType) overload and treat 0
            // as a type code rather than a value. The 1 for cli_ativo has no such conversion and
            // needs no cast.
            return new NpgsqlCommand(inserirCliente, mConexion.getConexionPostgreSQL())
            {
                Parameters =
                {
                    new NpgsqlParameter("@cli_nome", elementList.cli_nome),
                    new NpgsqlParameter("@cli_unidade", elementList.cli_unidade),
                    new NpgsqlParameter("@cli_ativo", 1),
                    new NpgsqlParameter("@cli_excluir", (object)0),
                    new NpgsqlParameter("@cli_fk_empresa", gv.GlobalVariables.id_empresaUsuarioLogado),
                    new NpgsqlParameter("@cli_fk_id_login_password", gv.GlobalVariables.idUsuarioLogado)
                }
            }.ExecuteNonQuery() > 0;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

        }

        /// <summary>
        /// Renames a client by writing cli_nome and cli_unidade from elementList to the row whose
        /// cli_id_client matches. Returns true when a row changed. Errors are not caught here and
        /// pass to the caller once finally has closed the connection.
        /// </summary>
        public bool alteraCliente(GetSetManagement.GetSetGlobal elementList)
        {
            // The row is matched on cli_id_client alone, so elementList.cli_id_client must hold
            // the id of an existing client; an id with no matching row updates nothing and gives
            // false.
            string alterar = " UPDATE client SET cli_nome = @cli_nome, cli_unidade = @cli_unidade WHERE cli_id_client = @cli_id_client";
            try
            {
            return new NpgsqlCommand(alterar, mConexion.getConexionPostgreSQL())
            {
                Parameters =
                {
                    new NpgsqlParameter("@cli_nome", elementList.cli_nome),
                    new NpgsqlParameter("@cli_unidade", elementList.cli_unidade),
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
        /// Soft-deletes a client by setting cli_excluir on the row with elementList.cli_id_client;
        /// the row stays in the table, while excluirPermanente removes it. Returns true when a row
        /// was updated, and errors pass to the caller after the connection is closed.
        /// </summary>
        public bool excluirCliente(GetSetManagement.GetSetGlobal elementList)
        {
            // 1 is the deleted marker here; agregarInfoBancoDados writes 0 for a new client.
            int excluir = 1;
            string alterar = " UPDATE client SET cli_excluir = @excluirCliente WHERE cli_id_client = @cli_id_client";
            try
            {
            return new NpgsqlCommand(alterar, mConexion.getConexionPostgreSQL())
            {
                Parameters =
                {
                    new NpgsqlParameter("@excluirCliente", excluir),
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
        /// Fetches one page of the product rows of a single purchase order. Each row is joined with
        /// its order, client, product code, material, supplier, file, file classifications and
        /// user, then mapped into a GetSetGlobal. filtroIDOC selects the order, filtro narrows by
        /// substring, and limite with offset pick the page. consultaGetSetGlobalCount gives the
        /// matching total for the same filtro and filtroIDOC. Exceptions are not caught here and
        /// pass to the caller after finally closes the connection.
        /// </summary>
        public List<GetSetManagement.GetSetGlobal> consultaGetSetGlobal(string filtro, int limite = 5, int offset = 0, int filtroIDOC = 0)
        {
            int ativarProduto = 1;
            int excluirProduto = 0;
            // The company id is read once, so the whole query runs against the company that was
            // logged in when the call began.
            int vIDEmpresaUsuarioLogado = gv.GlobalVariables.id_empresaUsuarioLogado;
            LANLENOR.Class.complexClass cc = new LANLENOR.Class.complexClass();

            // Each LEFT JOIN to a lookup table that also tests a company column matches it against
            // the product row's company, so a related row from another company is not joined and
            // its columns read as 0 or empty. LEFT joins keep each product row even when its
            // order, code or file is missing. The file table is joined twice, as arquivo for
            // poc_id_arquivo_individual and as arquivo_geral_oc for the order's oc_id_arquivo. Its
            // AS names avoid clashing column names. Text from PredicadoLiberacao sits inside both
            // ON conditions, so any restriction it adds blanks the file columns without dropping
            // the product row.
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

                                    produto_ordem_compra.poc_fk_id_fornecedor,
                                    fornecedor.for_razao_social,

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
                                LEFT OUTER JOIN fornecedor
                                    ON fornecedor.id_fornecedor = produto_ordem_compra.poc_fk_id_fornecedor
                                    AND fornecedor.for_fk_id_empresa = produto_ordem_compra.poc_fk_id_company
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


            // The substring filter is added only for a non-empty filtro; a null or empty filtro
            // lists every product row of the order.
            if (!string.IsNullOrEmpty(filtro))
            {
                // Ids are cast to text so the same pattern can match them: filtro 12 matches order
                // 12, 112 or 1205. PostgreSQL's LIKE is case-sensitive, so filtro loja does not
                // match a client named Loja.
                sql += " AND (CAST(ordem_compra.id_ordem_compra AS TEXT) LIKE @filtro OR ordem_compra.oc_codigo LIKE @filtro OR client.cli_nome LIKE @filtro OR client.cli_unidade LIKE @filtro OR CAST(produto_ordem_compra.id_produto_ordem_compra AS TEXT) LIKE @filtro)";
            }

            // Rows are sorted by product code id, highest first, before the page is cut: with
            // limite 5 and offset 10 the query returns the 11th to 15th rows of that order.
            sql += " ORDER BY produto_ordem_compra.poc_fk_id_codigo_produto DESC LIMIT @limite OFFSET @offset";

            var lista = new List<GetSetManagement.GetSetGlobal>();

            try
            {
            using (var command = new NpgsqlCommand(sql, mConexion.getConexionPostgreSQL()))
            {
                command.Parameters.AddWithValue("@idEmpresaUsuarioLogado", vIDEmpresaUsuarioLogado);
                command.Parameters.AddWithValue("@ativarProduto", ativarProduto);
                command.Parameters.AddWithValue("@excluirProduto", excluirProduto);
                // Wrapping filtro in % makes the LIKE a substring match; a null filtro
                // concatenates as an empty string, giving %%.
                command.Parameters.AddWithValue("@filtro", "%" + filtro + "%");
                command.Parameters.AddWithValue("@limite", limite);
                command.Parameters.AddWithValue("@offset", offset);
                // With the default filtroIDOC of 0, the WHERE matches only product rows whose
                // order id is 0, so listing an order's products needs its real id.
                command.Parameters.AddWithValue("@filtroIDOC", filtroIDOC);

                // The reader is disposed by its using block before the command, and both go before
                // finally closes the connection.
                using (NpgsqlDataReader reader = command.ExecuteReader(System.Data.CommandBehavior.Default))
                {
                    // One GetSetGlobal per result row; an order with no matching product rows
                    // gives an empty list, not null.
                    while (reader.Read())
                    {
                        // Each column follows one rule: NULL, as a LEFT JOIN with no match yields,
                        // becomes 0, 0.0f or an empty string, so a missing relation reads the same
                        // as a stored zero. The five order dates go through GetSafeDateTime in
                        // mode 1 and stay nullable with the time dropped. poc_timestamp and
                        // arquivo_timestamp become text as yyyy-MM-dd HH:mm:ss, and
                        // arquivo_data_revisao becomes dd/MM/yyyy. poc_id_arquivo_geral,
                        // codigo_arquivo_geral and revisao_arquivo_geral come from the aliased
                        // arquivo_geral_oc columns, that is from the order's general file.
                        GetSetManagement.GetSetGlobal vGetSetGItem = new GetSetManagement.GetSetGlobal
                        {
                            lp_fk_id_grupo_acesso = reader.IsDBNull(reader.GetOrdinal("id_grupo_acesso")) ? 0 : reader.GetInt32(reader.GetOrdinal("id_grupo_acesso")),
                            lp_fk_id_area_acesso = reader.IsDBNull(reader.GetOrdinal("id_area_acesso")) ? 0 : reader.GetInt32(reader.GetOrdinal("id_area_acesso")),
                            lp_fk_id_posto_acesso = reader.IsDBNull(reader.GetOrdinal("id_posto_acesso")) ? 0 : reader.GetInt32(reader.GetOrdinal("id_posto_acesso")),
                            id_ordem_compra = reader.IsDBNull(reader.GetOrdinal("id_ordem_compra")) ? 0 : reader.GetInt32(reader.GetOrdinal("id_ordem_compra")),
                            oc_codigo = reader.IsDBNull(reader.GetOrdinal("oc_codigo")) ? "" : reader.GetString(reader.GetOrdinal("oc_codigo")),
                            oc_status_percent = reader.IsDBNull(reader.GetOrdinal("oc_status_percent")) ? 0 : reader.GetFloat(reader.GetOrdinal("oc_status_percent")),
                            oc_local_entrega = reader.IsDBNull(reader.GetOrdinal("oc_local_entrega")) ? "" : reader.GetString(reader.GetOrdinal("oc_local_entrega")),

                            oc_data_ordem_compra = GetSafeDateTime(reader, "oc_data_ordem_compra",1),
                            oc_data_recebimento = GetSafeDateTime(reader, "oc_data_recebimento",1),
                            oc_data_divulgacao_interna = GetSafeDateTime(reader, "oc_data_divulgacao_interna",1),
                            oc_data_entrega_cliente = GetSafeDateTime(reader, "oc_data_entrega_cliente",1),
                            oc_data_entrega_proveedor = GetSafeDateTime(reader, "oc_data_entrega_proveedor",1),

                            oc_status_ordem_compra = reader.IsDBNull(reader.GetOrdinal("oc_status_ordem_compra")) ? "" : reader.GetString(reader.GetOrdinal("oc_status_ordem_compra")),
                            oc_comentario = reader.IsDBNull(reader.GetOrdinal("oc_comentario")) ? "" : reader.GetString(reader.GetOrdinal("oc_comentario")),
                            oc_id_cliente = reader.IsDBNull(reader.GetOrdinal("oc_id_cliente")) ? 0 : reader.GetInt32(reader.GetOrdinal("oc_id_cliente")),
                            oc_id_login_password = reader.IsDBNull(reader.GetOrdinal("oc_id_login_password")) ? 0 : reader.GetInt32(reader.GetOrdinal("oc_id_login_password")),
                            oc_excluir = reader.IsDBNull(reader.GetOrdinal("oc_excluir")) ? 0 : reader.GetInt32(reader.GetOrdinal("oc_excluir")),
                            oc_ativo = reader.IsDBNull(reader.GetOrdinal("oc_ativo")) ? 0 : reader.GetInt32(reader.GetOrdinal("oc_ativo")),

                            cli_nome = reader.IsDBNull(reader.GetOrdinal("cli_nome")) ? "" : reader.GetString(reader.GetOrdinal("cli_nome")),
                            cli_unidade = reader.IsDBNull(reader.GetOrdinal("cli_unidade")) ? "" : reader.GetString(reader.GetOrdinal("cli_unidade")),
                            cli_id_client = reader.IsDBNull(reader.GetOrdinal("cli_id_client")) ? 0 : reader.GetInt32(reader.GetOrdinal("cli_id_client")),

                            id_produto_ordem_compra = reader.IsDBNull(reader.GetOrdinal("id_produto_ordem_compra")) ? 0 : reader.GetInt32(reader.GetOrdinal("id_produto_ordem_compra")),
                            poc_quantidade_produto = reader.IsDBNull(reader.GetOrdinal("poc_quantidade_produto")) ? 0 : reader.GetInt32(reader.GetOrdinal("poc_quantidade_produto")),
                            poc_comentario = reader.IsDBNull(reader.GetOrdinal("poc_comentario")) ? "" : reader.GetString(reader.GetOrdinal("poc_comentario")),
                            poc_timestamp = reader.IsDBNull(reader.GetOrdinal("poc_timestamp")) ? "" : reader.GetDateTime(reader.GetOrdinal("poc_timestamp")).ToString("yyyy-MM-dd HH:mm:ss"),
                            poc_fk_id_ordem_compra = reader.IsDBNull(reader.GetOrdinal("poc_fk_id_ordem_compra")) ? 0 : reader.GetInt32(reader.GetOrdinal("poc_fk_id_ordem_compra")),
                            poc_fk_id_codigo_produto = reader.IsDBNull(reader.GetOrdinal("poc_fk_id_codigo_produto")) ? 0 : reader.GetInt32(reader.GetOrdinal("poc_fk_id_codigo_produto")),
                            poc_fk_id_material_produto_fabricante = reader.IsDBNull(reader.GetOrdinal("poc_fk_id_material_produto_fabricante")) ? 0 : reader.GetInt32(reader.GetOrdinal("poc_fk_id_material_produto_fabricante")),
                            poc_id_arquivo_geral = reader.IsDBNull(reader.GetOrdinal("id_arquivo_geral")) ? 0 : reader.GetInt32(reader.GetOrdinal("id_arquivo_geral")),
                            codigo_arquivo_geral = reader.IsDBNull(reader.GetOrdinal("arquivo_geral_codigo")) ? "" : reader.GetString(reader.GetOrdinal("arquivo_geral_codigo")),
                            revisao_arquivo_geral = reader.IsDBNull(reader.GetOrdinal("arquivo_geral_revisao")) ? "" : reader.GetString(reader.GetOrdinal("arquivo_geral_revisao")),
                            poc_id_arquivo_individual = reader.IsDBNull(reader.GetOrdinal("poc_id_arquivo_individual")) ? 0 : reader.GetInt32(reader.GetOrdinal("poc_id_arquivo_individual")),
                            poc_ativar_produto = reader.IsDBNull(reader.GetOrdinal("poc_ativar_produto")) ? 0 : reader.GetInt32(reader.GetOrdinal("poc_ativar_produto")),
                            poc_exluir_produto = reader.IsDBNull(reader.GetOrdinal("poc_exluir_produto")) ? 0 : reader.GetInt32(reader.GetOrdinal("poc_exluir_produto")),
                            poc_fk_id_company = reader.IsDBNull(reader.GetOrdinal("poc_fk_id_company")) ? 0 : reader.GetInt32(reader.GetOrdinal("poc_fk_id_company")),
                            poc_fk_id_login_password = reader.IsDBNull(reader.GetOrdinal("poc_fk_id_login_password")) ? 0 : reader.GetInt32(reader.GetOrdinal("poc_fk_id_login_password")),
                            id_material_produto_fabricante = reader.IsDBNull(reader.GetOrdinal("id_material_produto_fabricante")) ? 0 : reader.GetInt32(reader.GetOrdinal("id_material_produto_fabricante")),
                            mp_nome = reader.IsDBNull(reader.GetOrdinal("mp_nome")) ? "" : reader.GetString(reader.GetOrdinal("mp_nome")),
                            poc_fk_id_fornecedor = reader.IsDBNull(reader.GetOrdinal("poc_fk_id_fornecedor")) ? 0 : reader.GetInt32(reader.GetOrdinal("poc_fk_id_fornecedor")),
                            for_razao_social = reader.IsDBNull(reader.GetOrdinal("for_razao_social")) ? "" : reader.GetString(reader.GetOrdinal("for_razao_social")),
                            cp_id_codigo_produto = reader.IsDBNull(reader.GetOrdinal("cp_id_codigo_produto")) ? 0 : reader.GetInt32(reader.GetOrdinal("cp_id_codigo_produto")),
                            cp_codigo_produto_1 = reader.IsDBNull(reader.GetOrdinal("cp_codigo_produto_1")) ? "" : reader.GetString(reader.GetOrdinal("cp_codigo_produto_1")),
                            cp_codigo_produto_2 = reader.IsDBNull(reader.GetOrdinal("cp_codigo_produto_2")) ? "" : reader.GetString(reader.GetOrdinal("cp_codigo_produto_2")),
                            cp_codigo_produto_3 = reader.IsDBNull(reader.GetOrdinal("cp_codigo_produto_3")) ? "" : reader.GetString(reader.GetOrdinal("cp_codigo_produto_3")),
                            cp_codigo_produto_4 = reader.IsDBNull(reader.GetOrdinal("cp_codigo_produto_4")) ? "" : reader.GetString(reader.GetOrdinal("cp_codigo_produto_4")),
                            cp_codigo_produto_5 = reader.IsDBNull(reader.GetOrdinal("cp_codigo_produto_5")) ? "" : reader.GetString(reader.GetOrdinal("cp_codigo_produto_5")),
                            cp_nome_produto = reader.IsDBNull(reader.GetOrdinal("cp_nome_produto")) ? "" : reader.GetString(reader.GetOrdinal("cp_nome_produto")),
                            id_tipo_desenho = reader.IsDBNull(reader.GetOrdinal("id_tipo_desenho")) ? 0 : reader.GetInt32(reader.GetOrdinal("id_tipo_desenho")),
                            tide_nome = reader.IsDBNull(reader.GetOrdinal("tide_nome")) ? "" : reader.GetString(reader.GetOrdinal("tide_nome")),
                            id_tipo_maquina = reader.IsDBNull(reader.GetOrdinal("id_tipo_maquina")) ? 0 : reader.GetInt32(reader.GetOrdinal("id_tipo_maquina")),
                            tima_nome = reader.IsDBNull(reader.GetOrdinal("tima_nome")) ? "" : reader.GetString(reader.GetOrdinal("tima_nome")),
                            id_familia_produto = reader.IsDBNull(reader.GetOrdinal("id_familia_produto")) ? 0 : reader.GetInt32(reader.GetOrdinal("id_familia_produto")),
                            fprod_nome = reader.IsDBNull(reader.GetOrdinal("fprod_nome")) ? "" : reader.GetString(reader.GetOrdinal("fprod_nome")),
                            id_familia_maquina = reader.IsDBNull(reader.GetOrdinal("id_familia_maquina")) ? 0 : reader.GetInt32(reader.GetOrdinal("id_familia_maquina")),
                            fmaq_nome = reader.IsDBNull(reader.GetOrdinal("fmaq_nome")) ? "" : reader.GetString(reader.GetOrdinal("fmaq_nome")),
                            id_arquivo = reader.IsDBNull(reader.GetOrdinal("id_arquivo")) ? 0 : reader.GetInt32(reader.GetOrdinal("id_arquivo")),
                            arquivo_codigo_arquivo = reader.IsDBNull(reader.GetOrdinal("arquivo_codigo_arquivo")) ? "" : reader.GetString(reader.GetOrdinal("arquivo_codigo_arquivo")),
                            arquivo_nome_arquivo = reader.IsDBNull(reader.GetOrdinal("arquivo_nome_arquivo")) ? "" : reader.GetString(reader.GetOrdinal("arquivo_nome_arquivo")),
                            arquivo_revisao = reader.IsDBNull(reader.GetOrdinal("arquivo_revisao")) ? "" : reader.GetString(reader.GetOrdinal("arquivo_revisao")),
                            arquivo_data_revisao = reader.IsDBNull(reader.GetOrdinal("arquivo_data_revisao")) ? "" : reader.GetDateTime(reader.GetOrdinal("arquivo_data_revisao")).ToString("dd/MM/yyyy"),
                            arquivo_revisao_descricao = reader.IsDBNull(reader.GetOrdinal("arquivo_revisao_descricao")) ? "" : reader.GetString(reader.GetOrdinal("arquivo_revisao_descricao")),
                            arquivo_comentario = reader.IsDBNull(reader.GetOrdinal("arquivo_comentario")) ? "" : reader.GetString(reader.GetOrdinal("arquivo_comentario")),
                            arquivo_tamanho_arquivo = reader.IsDBNull(reader.GetOrdinal("arquivo_tamanho_arquivo")) ? 0.0f : reader.GetFloat(reader.GetOrdinal("arquivo_tamanho_arquivo")),
                            arquivo_timestamp = reader.IsDBNull(reader.GetOrdinal("arquivo_timestamp")) ? "" : reader.GetDateTime(reader.GetOrdinal("arquivo_timestamp")).ToString("yyyy-MM-dd HH:mm:ss"),
                            arquivo_peso_produto_kg = reader.IsDBNull(reader.GetOrdinal("arquivo_peso_produto_kg")) ? 0.0f : reader.GetFloat(reader.GetOrdinal("arquivo_peso_produto_kg")),
                            pessoa_email = reader.IsDBNull(reader.GetOrdinal("pessoa_email")) ? "" : reader.GetString(reader.GetOrdinal("pessoa_email")),
                            pessoa_nome = reader.IsDBNull(reader.GetOrdinal("pessoa_nome")) ? "" : reader.GetString(reader.GetOrdinal("pessoa_nome")),
                            pessoa_sobrenome = reader.IsDBNull(reader.GetOrdinal("pessoa_sobrenome")) ? "" : reader.GetString(reader.GetOrdinal("pessoa_sobrenome")),
                        };

                        // Records are appended in ORDER BY sequence, so the list index follows the
                        // sort.
                        lista.Add(vGetSetGItem);
                    }
                }
            }
            }
            finally
            {
                // Closes the connection whether the read finished or threw.
                mConexion.closeConexionPostgreSQL();
            }

            return lista;
        }

        /// <summary>
        /// Reads a date column by name and returns it as a nullable DateTime trimmed by mode: 1
        /// keeps only the date, 2 keeps only the time placed on today's date, and 3 keeps both. It
        /// never throws to the caller. A NULL, a value that does not parse, a missing column or an
        /// unknown mode all give null, and every case except a failed parse also writes a line to
        /// the console.
        /// </summary>
        private DateTime? GetSafeDateTime(NpgsqlDataReader reader, string columnName, int mode)
        {
            try
            {
                // NULL is reported and returned as null before any conversion, so the caller's
                // field stays without a value rather than getting DateTime.MinValue.
                if (reader.IsDBNull(reader.GetOrdinal(columnName)))
                {
                    Console.WriteLine($"A coluna '{columnName}' contém um valor nulo.");
                    return null;
                }

                // The raw value is turned into text and parsed back. ToString and TryParse both
                // use the current culture, so a DateTime value parses back again, while text
                // columns parse only if written in a form that culture accepts.
                var value = reader.GetValue(reader.GetOrdinal(columnName));
                Console.WriteLine($"Valor bruto da coluna '{columnName}': {value}");

                // Tenta converter o valor para DateTime
                if (DateTime.TryParse(value.ToString(), out DateTime parsedDate))
                {
                    // Worked example for a value at 14:30 on some day: mode 1 gives that day at
                    // 00:00, mode 2 gives today at 14:30, and mode 3 gives that day at 14:30
                    // unchanged. consultaGetSetGlobal always passes 1.
                    switch (mode)
                    {
                        case 1: return parsedDate.Date; // Somente data
                        case 2: return DateTime.Today.Add(parsedDate.TimeOfDay); // Somente hora
                        case 3: return parsedDate; // Data e hora completas
                        // This throw is inside the try, so the catch below turns an unknown mode
                        // into a console line and a null result instead of an exception for the
                        // caller.
                        default: throw new ArgumentException($"Modo inválido: {mode}. Use 1, 2 ou 3.");
                    }
                }
                else
                {
                    // Text that does not parse gives null without a console line, unlike the NULL
                    // and exception cases.
                    return null; // Retorna null caso a conversão falhe
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a column name the reader does not have, ends here as a
                // console line and null.
                Console.WriteLine($"Erro ao processar a coluna '{columnName}': {ex.Message}");
                return null; // Retorna null em caso de erro
            }
        }



        /// <summary>
        /// Counts the product rows of order filtroIDOC in the logged-in company that match filtro,
        /// to size the pages of consultaGetSetGlobal. It has the same WHERE and filter clause but
        /// no ORDER BY, LIMIT or OFFSET, and joins only ordem_compra and client, the two tables the
        /// filter refers to. An NpgsqlException is written to the console and the method returns 0,
        /// so an error looks like an empty order.
        /// </summary>
        public int consultaGetSetGlobalCount(string filtro, int filtroIDOC = 0)
        {
            int ativarProduto = 1;
            int excluirProduto = 0;
            int vIDEmpresaUsuarioLogado = gv.GlobalVariables.id_empresaUsuarioLogado;
            int totalRegistros = 0;

            // Consulta somente para contagem de registros
            string sqlCount = @"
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

            // Appended under the same condition and with the same text as in consultaGetSetGlobal.
            if (!string.IsNullOrEmpty(filtro))
            {
                sqlCount += " AND (CAST(ordem_compra.id_ordem_compra AS TEXT) LIKE @filtro OR ordem_compra.oc_codigo LIKE @filtro OR client.cli_nome LIKE @filtro OR client.cli_unidade LIKE @filtro OR CAST(produto_ordem_compra.id_produto_ordem_compra AS TEXT) LIKE @filtro)";
            }

            try
            {
                // The command is disposed by the using block; the connection itself is closed in
                // finally.
                using (NpgsqlCommand command = new NpgsqlCommand(sqlCount, mConexion.getConexionPostgreSQL()))
                {
                    // Adicionar parâmetros existentes
                    command.Parameters.AddWithValue("@idEmpresaUsuarioLogado", vIDEmpresaUsuarioLogado);
                    command.Parameters.AddWithValue("@ativarProduto", ativarProduto);
                    command.Parameters.AddWithValue("@excluirProduto", excluirProduto);
                    command.Parameters.AddWithValue("@filtroIDOC", filtroIDOC);

                    // Adicionar parâmetro para o filtro, caso usado
                    if (!string.IsNullOrEmpty(filtro))
                    {
                        // Here the pattern is bound only when the clause that uses it was added.
                        command.Parameters.AddWithValue("@filtro", "%" + filtro + "%");
                    }

                    // Executar a contagem
                    totalRegistros = Convert.ToInt32(command.ExecuteScalar());
                }

            }
            catch (NpgsqlException ex)
            {
                // totalRegistros keeps its initial 0 in this path, and that is what the method
                // returns.
                Console.WriteLine("Erro ao contar produto_ordem_compra: " + ex.Message);
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return totalRegistros;
        }

        /// <summary>
        /// Loads the identifying fields of one product row by its id, restricted to the logged-in
        /// company. Returns null when no such row exists in that company, or when an
        /// NpgsqlException occurs, which is also shown through ErroHelper.Mostrar. Otherwise only
        /// the id, order id, product code id and the two flags are filled, and every other field
        /// keeps its default.
        /// </summary>
        public GetSetManagement.GetSetGlobal consultarProdutoOrdemCompraPorId(int idProdutoOrdemCompra)
        {
            // null is both the not-found and the failure result, so a caller has to check it
            // before use.
            GetSetManagement.GetSetGlobal produto = null;

            string sql = @"SELECT
                                  produto_ordem_compra.id_produto_ordem_compra,
                                  produto_ordem_compra.poc_fk_id_ordem_compra,
                                  produto_ordem_compra.poc_fk_id_codigo_produto,
                                  produto_ordem_compra.poc_ativar_produto,
                                  produto_ordem_compra.poc_exluir_produto
                                FROM produto_ordem_compra
                                WHERE produto_ordem_compra.id_produto_ordem_compra = @id
                                  AND produto_ordem_compra.poc_fk_id_company = @idEmpresaLogada";

            NpgsqlDataReader vNpgsqlDataReader = null;

            try
            {

                NpgsqlCommand command = new NpgsqlCommand(sql)
                {
                    Connection = mConexion.getConexionPostgreSQL()
                };

                command.Parameters.AddWithValue("@id", idProdutoOrdemCompra);
                // The company condition means an id belonging to another company reads as not
                // found.
                command.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);

                vNpgsqlDataReader = command.ExecuteReader(System.Data.CommandBehavior.Default);

                if (vNpgsqlDataReader.Read())
                {
                    produto = new GetSetManagement.GetSetGlobal();
                    // The id needs no NULL check: the row was found by this same id, so the column
                    // holds it.
                    produto.id_produto_ordem_compra = vNpgsqlDataReader.GetInt32(vNpgsqlDataReader.GetOrdinal("id_produto_ordem_compra"));
                    produto.poc_fk_id_ordem_compra = vNpgsqlDataReader.IsDBNull(vNpgsqlDataReader.GetOrdinal("poc_fk_id_ordem_compra")) ? 0 : vNpgsqlDataReader.GetInt32(vNpgsqlDataReader.GetOrdinal("poc_fk_id_ordem_compra"));
                    produto.poc_fk_id_codigo_produto = vNpgsqlDataReader.IsDBNull(vNpgsqlDataReader.GetOrdinal("poc_fk_id_codigo_produto")) ? 0 : vNpgsqlDataReader.GetInt32(vNpgsqlDataReader.GetOrdinal("poc_fk_id_codigo_produto"));
                    produto.poc_ativar_produto = vNpgsqlDataReader.IsDBNull(vNpgsqlDataReader.GetOrdinal("poc_ativar_produto")) ? 0 : vNpgsqlDataReader.GetInt32(vNpgsqlDataReader.GetOrdinal("poc_ativar_produto"));
                    produto.poc_exluir_produto = vNpgsqlDataReader.IsDBNull(vNpgsqlDataReader.GetOrdinal("poc_exluir_produto")) ? 0 : vNpgsqlDataReader.GetInt32(vNpgsqlDataReader.GetOrdinal("poc_exluir_produto"));
                }

                // Closes the reader on the normal path before finally closes the connection.
                vNpgsqlDataReader.Close();
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao consultar produto da ordem de compra");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return produto;
        }

        /// <summary>
        /// Counts rows of tabela where campo equals valor, and, when condicaoAdicional is given,
        /// where that column also equals valorCondicaoAdicional; one or more rows give true.
        /// tabela, campo and condicaoAdicional are written into the SQL text, so they must be plain
        /// table and column names chosen by the program; only the two values go as parameters. On
        /// an NpgsqlException the message is shown and the result is false.
        /// </summary>
        public bool fa_EntidadeExiste(string tabela, string campo, string valor, string condicaoAdicional, string valorCondicaoAdicional)
        {
            string sql = $"SELECT COUNT(*) FROM {tabela} WHERE {campo} = @valor";

            // A null or empty condicaoAdicional leaves a single condition, and
            // valorCondicaoAdicional is then not used.
            if (!string.IsNullOrEmpty(condicaoAdicional))
            {
                sql += $" AND {condicaoAdicional} = @valorCondicaoAdicional";
            }

            int count = 0;

            try
            {
                NpgsqlCommand command = new NpgsqlCommand(sql, mConexion.getConexionPostgreSQL());

                // valor is bound as a string, so campo must be a column PostgreSQL can compare
                // with a text value.
                command.Parameters.AddWithValue("@valor", valor);

                if (!string.IsNullOrEmpty(condicaoAdicional))
                {
                    command.Parameters.AddWithValue("@valorCondicaoAdicional", valorCondicaoAdicional);
                }

                // COUNT(*) always yields one row holding a bigint, which Convert.ToInt32 narrows.
                count = Convert.ToInt32(command.ExecuteScalar());
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao consultar o banco de dados");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            // count stays 0 after a caught error, so a failed query reads as not existing.
            return count > 0;
        }

        /// <summary>
        /// Exact match of nomeCliente against cli_nome within the logged-in company; the fuzzy
        /// variant is fa_ClienteExisteTesteLevenshtein. Returns false when no row matches or after
        /// an NpgsqlException has been shown.
        /// </summary>
        public bool fa_ClienteExiste(string nomeCliente)
        {
            // A plain = comparison, so letter case and surrounding spaces count: a trailing space
            // makes the name differ from one stored without it.
            string sql = "SELECT COUNT(*) FROM client WHERE cli_nome = @cli_nome AND cli_fk_empresa = @cli_fk_empresa";

            int count = 0;

            try
            {
                NpgsqlCommand command = new NpgsqlCommand(sql, mConexion.getConexionPostgreSQL());

                command.Parameters.AddWithValue("@cli_nome", nomeCliente);
                command.Parameters.AddWithValue("@cli_fk_empresa", gv.GlobalVariables.id_empresaUsuarioLogado);

                count = Convert.ToInt32(command.ExecuteScalar());
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao consultar o banco de dados");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return count > 0;
        }

        /// <summary>
        /// Fuzzy existence check: loads campo from each row of tabela where condicaoAdicional
        /// equals valorCondicaoAdicional, normalises each value and valor with normalizarDado, and
        /// returns true at the first value valoresSimilares accepts. Unlike fa_EntidadeExiste,
        /// condicaoAdicional is required here. An empty one leaves the WHERE without a column,
        /// PostgreSQL rejects the text, and the caught NpgsqlException gives false.
        /// </summary>
        public bool fa_EntidadeExisteTesteLevenshtein(string tabela, string campo, string valor, string condicaoAdicional, string valorCondicaoAdicional)
        {
            // Normalised once, before the query and outside the try, so a null valor throws to the
            // caller.
            string nomeClienteNormalizado = normalizarDado(valor);
            // The identifiers go into the SQL text as given, while the condition value is bound as
            // a parameter.
            string sql = $"SELECT {campo} FROM {tabela} WHERE {condicaoAdicional} = @valorCondicaoAdicional";

            try
            {
                NpgsqlCommand command = new NpgsqlCommand(sql, mConexion.getConexionPostgreSQL());
                command.Parameters.AddWithValue("@valorCondicaoAdicional", valorCondicaoAdicional);

                NpgsqlDataReader reader = command.ExecuteReader(System.Data.CommandBehavior.Default);

                // Rows are scanned in the order PostgreSQL returns them, and the scan stops at the
                // first close value. When nothing matches, every row is compared, each at a cost
                // proportional to the product of the two string lengths.
                while (reader.Read())
                {
                    string clienteExistenteNormalizado = normalizarDado(reader.GetString(reader.GetOrdinal(campo)));
                    if (valoresSimilares(nomeClienteNormalizado, clienteExistenteNormalizado))
                    {
                            // The reader is closed before returning true; the return still runs
                            // finally, which closes the connection.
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



        /// <summary>
        /// Fuzzy scan over cli_nome of the logged-in company's clients. It returns true when any
        /// stored name, trimmed and lowercased, is within the Levenshtein tolerance of nomeCliente,
        /// and false when none is or after an NpgsqlException has been shown. Clients with
        /// cli_excluir set are included, since the query does not look at that column.
        /// </summary>
        public bool fa_ClienteExisteTesteLevenshtein(string nomeCliente)
        {
            string nomeClienteNormalizado = normalizarDado(nomeCliente);
            // All names of the company are brought back and compared in memory, because the
            // distance is computed in C#, not in SQL.
            string sql = "SELECT cli_nome FROM client WHERE cli_fk_empresa = @cli_fk_empresa";

            try
            {
                NpgsqlCommand command = new NpgsqlCommand(sql, mConexion.getConexionPostgreSQL());
                command.Parameters.AddWithValue("@cli_fk_empresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                NpgsqlDataReader reader = command.ExecuteReader(System.Data.CommandBehavior.Default);

                while (reader.Read())
                {
                    string clienteExistenteNormalizado = normalizarDado(reader.GetString(reader.GetOrdinal("cli_nome")));
                    if (valoresSimilares(nomeClienteNormalizado, clienteExistenteNormalizado))
                    {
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
        /// Verifica se dois valores são similares pela distância de Levenshtein.
        /// </summary>
        private bool valoresSimilares(string nome1, string nome2)
        {
            // Worked example: casa and caso differ by one substitution, so the distance is 1. With
            // length 4 the tolerance is 4 times g_FatorDistanciaLevenshtein. A factor of 0.3 gives
            // 1.2, and 1 < 1.2 counts as similar; a factor of 0.25 gives exactly 1.0, which the
            // strict comparison rejects.
            int distancia = CalcularDistanciaLevenshtein(nome1, nome2);
            // The tolerance scales with nome1 only, so the test is not symmetric: swapping a short
            // and a long name can change the answer.
            double tolerancia = contaCaracteres(nome1) * gv.GlobalVariables.g_FatorDistanciaLevenshtein;

            // Strict less-than: a factor of 0 or an empty nome1 makes the tolerance 0, and then
            // even identical strings are not similar.
            return distancia < tolerancia;
        }

        /// <summary>
        /// Counts UTF-16 code units, so a character outside the basic multilingual plane counts as
        /// two.
        /// </summary>
        private int contaCaracteres(string nome)
        {
            int caracteres = nome.Length;
            return caracteres;
        }

        /// <summary>
        /// Trims surrounding whitespace and lowercases with the invariant culture, so "  Loja " and
        /// "loja" become equal and reach distance 0; inner spaces and accents are kept. A null
        /// argument throws.
        /// </summary>
        private string normalizarDado(string nome)
        {
            return nome.Trim().ToLowerInvariant();
        }

        /// <summary>
        /// Dynamic-programming edit distance: matriz[i, j] holds the fewest single-character
        /// insertions, deletions and substitutions that turn the first i characters of s into the
        /// first j of t. The answer is the bottom-right cell. Time and memory grow with n times m.
        /// </summary>
        private int CalcularDistanciaLevenshtein(string s, string t)
        {
            int[,] matriz;
            int n = s.Length;
            int m = t.Length;

            // An empty string is as far from the other as that string's length, since reaching it
            // takes that many deletions or insertions.
            if (n == 0) return m;
            if (m == 0) return n;

            matriz = new int[n + 1, m + 1];

            // Inicializa a matriz
            for (int i = 0; i <= n; i++) matriz[i, 0] = i;
            // Row 0 and column 0 hold the cost from or to an empty prefix, i deletions or j
            // insertions, which every later cell builds on.
            for (int j = 0; j <= m; j++) matriz[0, j] = j;

            // Preenche a matriz
            for (int i = 1; i <= n; i++)
            {
                for (int j = 1; j <= m; j++)
                {
                    // Zero when the two current characters match, so the diagonal move is free.
                    int custo = (t[j - 1] == s[i - 1]) ? 0 : 1;
                    // Takes the cheapest of deleting s[i-1] (cell above plus 1), inserting t[j-1]
                    // (cell to the left plus 1) or keeping or substituting (diagonal plus custo).
                    // For kitten and sitting the table ends at 3: two substitutions and one
                    // insertion.
                    matriz[i, j] = Math.Min(Math.Min(matriz[i - 1, j] + 1, matriz[i, j - 1] + 1), matriz[i - 1, j - 1] + custo);
                }
            }

            // The last cell covers the whole of both strings.
            return matriz[n, m];
        }

        /// <summary>
        /// Exact match of cli_unidade within the logged-in company; true for one or more rows,
        /// false for none or after an NpgsqlException has been shown.
        /// </summary>
        public bool fa_ClienteUnidadeExiste(string cli_unidade)
        {
            string sql = "SELECT COUNT(*) FROM client WHERE cli_unidade = @cli_unidade AND cli_fk_empresa = @cli_fk_empresa";

            int count = 0;

            try
            {
                NpgsqlCommand command = new NpgsqlCommand(sql, mConexion.getConexionPostgreSQL());

                command.Parameters.AddWithValue("@cli_unidade", cli_unidade);
                command.Parameters.AddWithValue("@cli_fk_empresa", gv.GlobalVariables.id_empresaUsuarioLogado);

                count = Convert.ToInt32(command.ExecuteScalar());
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro 1 ao consultar o banco de dados");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return count > 0;
        }

        /// <summary>
        /// Same fuzzy check as fa_ClienteExisteTesteLevenshtein, over client units. It selects
        /// cli_unidade of the logged-in company.
        /// </summary>
        public bool fa_ClienteExisteUnidadeTesteLevenshtein(string nomeCliente)
        {
            // Normalised before the try, so a null nomeCliente throws to the caller.
            string nomeClienteNormalizado = normalizarDado(nomeCliente);
            // Reads every unit of the company's clients; the distance test then runs in memory on
            // each.
            string sql = "SELECT cli_unidade FROM client WHERE cli_fk_empresa = @cli_fk_empresa";

            try
            {
                NpgsqlCommand command = new NpgsqlCommand(sql, mConexion.getConexionPostgreSQL());
                command.Parameters.AddWithValue("@cli_fk_empresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                NpgsqlDataReader reader = command.ExecuteReader(System.Data.CommandBehavior.Default);

                while (reader.Read())
                {
                    string clienteExistenteNormalizado = normalizarDado(reader.GetString(reader.GetOrdinal("cli_unidade")));
                    if (valoresSimilares(nomeClienteNormalizado, clienteExistenteNormalizado))
                    {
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
        /// g_LoginPasswordIdEmpresa, sorted ascending, or -1 when id is absent or the query fails.
        /// Example: stored ids 3, 7 and 9 give 0 for 3, 2 for 9 and -1 for 5.
        /// </summary>
        public int ObterPosicaoRanking(int id)
        {
            int posicao = -1;

            // ORDER BY on the id fixes the ranking, so the position equals the number of smaller
            // ids of that company.
            string sqlSelect = "SELECT id_area_acesso FROM area_acesso WHERE aa_fk_id_company = @idEmpresa ORDER BY id_area_acesso";
            // The connection and command are obtained before the try, so a failure while getting
            // the connection reaches the caller.
            NpgsqlConnection conn = mConexion.getConexionPostgreSQL();
            NpgsqlCommand command = new NpgsqlCommand(sqlSelect, conn);
            // This reads g_LoginPasswordIdEmpresa, a different global from the
            // id_empresaUsuarioLogado used by the other queries in this class.
            command.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.g_LoginPasswordIdEmpresa);

            try
            {
                NpgsqlDataReader reader = command.ExecuteReader(System.Data.CommandBehavior.Default);
                int posicaoRank = 0;

                while (reader.Read())
                {
                    if (reader.GetInt32(reader.GetOrdinal("id_area_acesso")) == id)
                    {
                        posicao = posicaoRank;
                        // Stops reading at the match; the remaining rows are left when the
                        // connection closes.
                        break;
                    }
                    posicaoRank++;
                }
            }
            catch (NpgsqlException ex)
            {
                Console.WriteLine("Erro ao acessar o banco de dados: " + ex.Message);
            }
            finally
            {
                // Closes the connection object directly rather than through mConexion, and only
                // when it is open.
                if (conn.State == System.Data.ConnectionState.Open) conn.Close();
            }

            return posicao;
        }

        /// <summary>
        /// Appends one grid row from a GetSetGlobal filled by consultaGetSetGlobal, without reading
        /// the database. Values are passed by position, so their order must match the order of
        /// dgvDatos's columns. Adding, removing or moving a value here without changing the grid's
        /// columns shifts every later cell.
        /// </summary>
        public void AdicionarLinhaAoDataGridView(DataGridView dgvDatos, GetSetManagement.GetSetGlobal vGetSetGItem)
        {
            // The five order dates are shown as dd/MM/yyyy, with an empty cell standing for a null
            // date. The other values go in as they are, so missing relations appear as id 0 or
            // empty text.
            dgvDatos.Rows.Add(

                vGetSetGItem.id_produto_ordem_compra, //id_produto_ordem_compra
                vGetSetGItem.cp_id_codigo_produto, //id_codigo_produto
                vGetSetGItem.cp_codigo_produto_1, //cp_codigo_produto_1
                vGetSetGItem.cp_codigo_produto_2, //cp_codigo_produto_2
                vGetSetGItem.cp_codigo_produto_3, //cp_codigo_produto_3
                vGetSetGItem.cp_codigo_produto_4, //cp_codigo_produto_4
                vGetSetGItem.cp_codigo_produto_5, //cp_codigo_produto_5
                vGetSetGItem.cp_nome_produto, //cp_nome_produto

                vGetSetGItem.poc_quantidade_produto, //poc_quantidade_produto
                vGetSetGItem.id_material_produto_fabricante, //id_material_produto_fabricante
                vGetSetGItem.mp_nome,                 //mp_nome
                vGetSetGItem.poc_comentario,         //poc_comentario
                vGetSetGItem.poc_fk_id_fornecedor, //poc_fk_id_fornecedor
                vGetSetGItem.for_razao_social, //for_razao_social

                vGetSetGItem.id_tipo_desenho, //tide_fk_id_tipo_desenho
                vGetSetGItem.tide_nome, //tide_nome
                vGetSetGItem.id_tipo_maquina, //tima_fk_id_tipo_maquina
                vGetSetGItem.tima_nome,               //tima_fk_nome_tipo_maquina
                vGetSetGItem.id_familia_produto, //fprod_fk_id_familia_produto
                vGetSetGItem.fprod_nome,             //fprod_nome
                vGetSetGItem.id_familia_maquina, //fmaq_fk_id_familia_maquina
                vGetSetGItem.fmaq_nome,         //fmaq_nome

                vGetSetGItem.id_ordem_compra, //id_ordem_compra
                vGetSetGItem.oc_codigo, //oc_codigo
                vGetSetGItem.oc_status_percent, //oc_status_percent
                vGetSetGItem.oc_local_entrega, //oc_local_entrega
                vGetSetGItem.oc_data_ordem_compra.HasValue ? vGetSetGItem.oc_data_ordem_compra.Value.ToString("dd/MM/yyyy") : string.Empty, //oc_data_ordem_compra
                vGetSetGItem.oc_data_recebimento.HasValue ? vGetSetGItem.oc_data_recebimento.Value.ToString("dd/MM/yyyy") : string.Empty, //oc_data_recebimento
                vGetSetGItem.oc_data_divulgacao_interna.HasValue ? vGetSetGItem.oc_data_divulgacao_interna.Value.ToString("dd/MM/yyyy") : string.Empty, //oc_data_divulgacao_interna
                vGetSetGItem.oc_data_entrega_cliente.HasValue ? vGetSetGItem.oc_data_entrega_cliente.Value.ToString("dd/MM/yyyy") : string.Empty, //oc_data_entrega_cliente
                vGetSetGItem.oc_data_entrega_proveedor.HasValue ? vGetSetGItem.oc_data_entrega_proveedor.Value.ToString("dd/MM/yyyy") : string.Empty, //oc_data_entrega_proveedor
                vGetSetGItem.oc_status_ordem_compra, //oc_status_ordem_compra
                vGetSetGItem.oc_comentario, //oc_comentario
                vGetSetGItem.oc_id_cliente, //oc_id_cliente
                vGetSetGItem.oc_id_login_password, //oc_id_login_password
                vGetSetGItem.oc_excluir, //oc_excluir
                vGetSetGItem.oc_ativo, //oc_ativo

                vGetSetGItem.cli_nome, //cli_nome
                vGetSetGItem.cli_unidade, //cli_unidade
                vGetSetGItem.cli_id_client, //cli_id_client

                vGetSetGItem.poc_timestamp,                 //poc_timestamp
                vGetSetGItem.poc_fk_id_ordem_compra, //poc_fk_id_ordem_compra
                vGetSetGItem.poc_fk_id_codigo_produto, //poc_fk_id_codigo_produto
                vGetSetGItem.poc_fk_id_material_produto_fabricante, //poc_fk_id_material_produto_fabricante
                vGetSetGItem.poc_id_arquivo_geral, //id_arquivo_geral
                vGetSetGItem.codigo_arquivo_geral, //arquivo_geral_codigo
                vGetSetGItem.revisao_arquivo_geral, //arquivo_geral_revisao
                vGetSetGItem.poc_id_arquivo_individual, //id_arquivo_individual
                vGetSetGItem.poc_ativar_produto, //poc_ativar_produto
                vGetSetGItem.poc_exluir_produto, //poc_exluir_produto
                vGetSetGItem.poc_fk_id_company, //poc_fk_id_company
                vGetSetGItem.poc_fk_id_login_password, //poc_fk_id_login_password

                vGetSetGItem.id_arquivo, //id_arquivo
                vGetSetGItem.arquivo_codigo_arquivo, //arquivo_codigo_arquivo
                vGetSetGItem.arquivo_nome_arquivo, //arquivo_nome_arquivo
                vGetSetGItem.arquivo_revisao, //arquivo_revisao
                vGetSetGItem.arquivo_data_revisao, //arquivo_data_revisao
                vGetSetGItem.arquivo_revisao_descricao, //arquivo_revisao_descricao
                vGetSetGItem.arquivo_comentario, //arquivo_comentario
                vGetSetGItem.arquivo_tamanho_arquivo, //arquivo_tamanho_arquivo
                vGetSetGItem.arquivo_timestamp, //arquivo_timestamp
                vGetSetGItem.arquivo_peso_produto_kg, //arquivo_peso_produto_kg

                vGetSetGItem.pessoa_email,                    //pessoa_email
                vGetSetGItem.pessoa_nome, //pessoa_nome
                vGetSetGItem.pessoa_sobrenome, //pessoa_sobrenome
                vGetSetGItem.lp_fk_id_grupo_acesso, //lp_fk_id_grupo_acesso
                vGetSetGItem.lp_fk_id_area_acesso, //lp_fk_id_area_acesso
                vGetSetGItem.lp_fk_id_posto_acesso //lp_fk_id_posto_acesso
               );
        }

        /// <summary>
        /// Deletes the client row with id from the table, restricted to the logged-in company,
        /// while excluirCliente only sets the flag. Returns true when a row was removed, and false
        /// when none matched or after an NpgsqlException has been shown.
        /// </summary>
        public bool excluirPermanente(int id)
        {
            bool result = false;
            NpgsqlConnection conn = null;
            // The company condition means an id from another company deletes nothing and gives
            // false.
            string deleteSQL = "DELETE FROM client WHERE cli_id_client = @cli_id_client AND cli_fk_empresa = @idEmpresaLogada";

            try
            {
                conn = mConexion.getConexionPostgreSQL();
                using (var cmd = new NpgsqlCommand(deleteSQL, conn))
                {
                    // id is an int variable, not the constant 0, so this constructor binds it as
                    // the parameter value.
                    cmd.Parameters.Add(new NpgsqlParameter("@cli_id_client", id));
                    cmd.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                    result = cmd.ExecuteNonQuery() > 0;
                }
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao excluir permanentemente o elemento no banco de dados");
            }
            finally
            {
                // Closes the connection object itself; conn stays null if getting it threw, which
                // the check covers.
                if (conn != null) conn.Close();
            }

            // result is still false when the delete failed and was caught.
            return result;
        }
    }
}
