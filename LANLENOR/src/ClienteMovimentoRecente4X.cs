/*
 * Collects a client's most recent movements from up to three sources: archived files, purchase
 * orders and product codes. A source is queried only when the logged-in user's role matrix grants
 * its module. Consultar merges the per-source lists, sorts them newest first with
 * CompararMaisRecentePrimeiro and trims the result to the requested count. Each source filters its
 * rows through complexClass.getVisibilidadeLinhaDataGrid, passing a row position, the author
 * area's ranking (cached per instance) and the number of rows already accepted. The two SQL
 * sources buffer every reader row before checking permissions, and close the shared connection in
 * a finally block.
 */
using System;
using System.Collections.Generic;
using Npgsql;
using LANLENOR.BD;
using LANLENOR.Class;

namespace LANLENOR
{
    /// <summary>
    /// Declaration order matters because CompararMaisRecentePrimeiro breaks date ties with
    /// Tipo.CompareTo. Arquivo sorts before OrdemCompra, which sorts before CodigoProduto, so
    /// reordering these members changes the merged output.
    /// </summary>
    internal enum TipoMovimentoCliente4X
    {
        Arquivo,
        OrdemCompra,
        CodigoProduto
    }

    /// <summary>
    /// One merged result row. Revisao is filled only for files and Descricao only for product
    /// codes. Data stays null when the source value is missing or cannot be parsed.
    /// </summary>
    internal sealed class MovimentoCliente4X
    {
        public TipoMovimentoCliente4X Tipo;
        public int Id;
        public string Codigo;
        public string Revisao;
        public string Descricao;
        /// <summary>
        /// A null Data sorts after every dated movement in the merged list.
        /// </summary>
        public DateTime? Data;
    }

    internal sealed class ClienteMovimentoRecente4X
    {
        // Ordem dos módulos na matriz de acesso herdada do Aplicativo 3.x.
        // Não valem os rótulos visuais antigos da aba "Cliente"; por exemplo,
        // a ordem 8 ("Ordem Serviço") é, na prática, o código de produto/desenho.
        public const int ORDEM_MODULO_CODIGO_PRODUTO = 8;
        public const int ORDEM_MODULO_ARQUIVO = 9;
        public const int ORDEM_MODULO_ORDEM_COMPRA = 23;
        private const int LINHA_MATRIZ_GRADE_CODIGO_PRODUTO = 8;
        private const int LINHA_MATRIZ_GRADE_ARQUIVO = 9;

        /// <summary>
        /// Row cap on each SQL query, independent of quantidade. If quantidade is 30, purchase
        /// orders and product codes can still contribute at most 20 each, and fewer once permission
        /// filtering removes rows.
        /// </summary>
        private const int LIMITE_CONSULTA = 20;
        /// <summary>
        /// Files are read 50 rows per page. With MAXIMO_PAGINAS_ARQUIVO at most 300 rows are
        /// scanned, so a client with sparse matches may get fewer files than requested.
        /// </summary>
        private const int PAGINA_ARQUIVO = 50;
        private const int MAXIMO_PAGINAS_ARQUIVO = 6;

        /// <summary>
        /// Tried in order under the invariant culture: a zero-padded day-first slash form, an ISO
        /// form, and an unpadded day/month form. Any other text yields null.
        /// </summary>
        private static readonly string[] FORMATOS_DATA = new[]
        {
            "dd/MM/yyyy", "yyyy-MM-dd", "d/M/yyyy"
        };

        /// <summary>
        /// Holds one reader row together with its permission inputs, so the visibility checks can
        /// run after the reader and connection are closed.
        /// </summary>
        private sealed class LinhaPermissao4X
        {
            public int Excluir;
            public int Ativo;
            public int IdArea;
            /// <summary>
            /// Created together with the row so the reader loop fills it directly. This same
            /// instance is the one added to the results.
            /// </summary>
            public readonly MovimentoCliente4X Movimento = new MovimentoCliente4X();
        }

        private readonly ConexionNpgsqlPostgreSQL mConexion;
        private readonly LANLENOR.Class.complexClass mRegras;
        /// <summary>
        /// Created on the first file query and reused by later Consultar calls on this instance.
        /// </summary>
        private LANLENOR.Visual.classTblAddArquivo mArquivos;
        /// <summary>
        /// Maps an area id to its ranking for the lifetime of this instance. An area id of 0,
        /// produced from a database null, is cached like any other id.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<int, int> mRankingPorArea =
            new System.Collections.Generic.Dictionary<int, int>();

        public ClienteMovimentoRecente4X()
        {
            mConexion = new ConexionNpgsqlPostgreSQL();
            mRegras = new LANLENOR.Class.complexClass();
        }

        /// <summary>
        /// Reads column 0 of row ordemParteSistema and grants access only when it equals 1. It
        /// returns false for a null matrix, a negative or out-of-range row, or a matrix with no
        /// columns. For example, order 23 against a 20-row matrix is false rather than an index
        /// error.
        /// </summary>
        public static bool ModuloAcessivel(int ordemParteSistema)
        {
            int[,] matriz = gv.GlobalVariables.g_MatrizRole;
            return matriz != null
                && ordemParteSistema >= 0
                && ordemParteSistema < matriz.GetLength(0)
                && matriz.GetLength(1) > 0
                && matriz[ordemParteSistema, 0] == 1;
        }

        /// <summary>
        /// Checks the same three modules that Consultar checks, and stops at the first one granted.
        /// </summary>
        public static bool AlgumModuloAcessivel()
        {
            return ModuloAcessivel(ORDEM_MODULO_ARQUIVO)
                || ModuloAcessivel(ORDEM_MODULO_ORDEM_COMPRA)
                || ModuloAcessivel(ORDEM_MODULO_CODIGO_PRODUTO);
        }

        /// <summary>
        /// Returns an empty list for a non-positive client id or quantity. Each source already
        /// stops at quantidade, so the merge holds at most three times that before trimming. For
        /// example, with quantidade 5 and sources yielding 5, 5 and 3 rows, the 13 rows are sorted
        /// and the first 5 are kept.
        /// </summary>
        public List<MovimentoCliente4X> Consultar(int idCliente, string nomeCliente, int quantidade)
        {
            List<MovimentoCliente4X> movimentos = new List<MovimentoCliente4X>();
            if (idCliente <= 0 || quantidade <= 0)
            {
                return movimentos;
            }

            if (ModuloAcessivel(ORDEM_MODULO_ARQUIVO))
            {
                movimentos.AddRange(ConsultarArquivos(idCliente, nomeCliente, quantidade));
            }

            if (ModuloAcessivel(ORDEM_MODULO_ORDEM_COMPRA))
            {
                movimentos.AddRange(ConsultarOrdensCompra(idCliente, quantidade));
            }

            if (ModuloAcessivel(ORDEM_MODULO_CODIGO_PRODUTO))
            {
                movimentos.AddRange(ConsultarCodigosProduto(idCliente, quantidade));
            }

            // List.Sort is not stable, but the comparer orders by date, then type, then id, so
            // only rows with the same type and id can compare equal.
            movimentos.Sort(CompararMaisRecentePrimeiro);
            if (movimentos.Count > quantidade)
            {
                movimentos.RemoveRange(quantidade, movimentos.Count - quantidade);
            }

            return movimentos;
        }

        /// <summary>
        /// An empty or whitespace name returns nothing even when the file module is granted. The
        /// name only narrows the paginated query. Rows are then kept only when their client foreign
        /// key equals idCliente exactly.
        /// </summary>
        private List<MovimentoCliente4X> ConsultarArquivos(
            int idCliente,
            string nomeCliente,
            int quantidade)
        {
            List<MovimentoCliente4X> movimentos = new List<MovimentoCliente4X>();
            string filtro = (nomeCliente ?? string.Empty).Trim();
            if (filtro.Length == 0)
            {
                return movimentos;
            }

            if (mArquivos == null)
            {
                mArquivos = new LANLENOR.Visual.classTblAddArquivo();
            }

            // Not reset between pages, so positions run on across the whole scan. The first row
            // kept on page two gets the position that follows the last row kept on page one.
            int posicaoLinhaMatriz = 0;
            for (int pagina = 0;
                 pagina < MAXIMO_PAGINAS_ARQUIVO && movimentos.Count < quantidade;
                 pagina++)
            {
                // The offset grows by one page each pass; page 2 starts at row 100. The trimmed
                // name is passed as the eighth text argument, and every other text filter is left
                // empty.
                System.Collections.Generic.List<LANLENOR.GetSetManagement.GetSetGlobal> lote = mArquivos.consultaAddArquivoPaginado(
                    pagina * PAGINA_ARQUIVO,
                    PAGINA_ARQUIVO,
                    string.Empty,
                    string.Empty,
                    string.Empty,
                    string.Empty,
                    string.Empty,
                    filtro,
                    string.Empty,
                    string.Empty,
                    string.Empty,
                    string.Empty,
                    string.Empty,
                    string.Empty,
                    string.Empty,
                    0);

                // A null or empty batch means there is nothing further to read.
                if (lote == null || lote.Count == 0)
                {
                    break;
                }

                foreach (LANLENOR.GetSetManagement.GetSetGlobal g in lote)
                {
                    // Null rows, rows of other clients and deleted rows are skipped before they
                    // take a matrix position.
                    if (g == null
                        || g.arquivo_fk_id_cliente != idCliente
                        || g.arquivo_excluir == 1)
                    {
                        continue;
                    }

                    // Passes the count of rows already made visible and the file module order. For
                    // rows that survive the filter above, the deleted flag passed here is never 1.
                    LANLENOR.GetSetManagement.GetSetGlobal permissao =
                        mRegras.getVisibilidadeLinhaDataGrid(
                            posicaoLinhaMatriz,
                            PosicaoRanking(g.rpp_id_area_acesso),
                            g.arquivo_excluir,
                            g.arquivo_ativo_bd,
                            movimentos.Count,
                            ORDEM_MODULO_ARQUIVO);
                    // A matriz de permissões é indexada pela posição visual do
                    // DataGrid original, preservando as mesmas linhas de grade.
                    posicaoLinhaMatriz++;

                    if (permissao != null && permissao.visibilidadeLinhaDataGrid == 1)
                    {
                        MovimentoCliente4X movimento = new MovimentoCliente4X();
                        movimento.Tipo = TipoMovimentoCliente4X.Arquivo;
                        movimento.Id = g.id_arquivo;
                        movimento.Codigo = g.arquivo_codigo_arquivo;
                        movimento.Revisao = g.arquivo_revisao;
                        movimento.Data = LerData(g.arquivo_data_revisao);
                        movimentos.Add(movimento);
                        // This break leaves only the foreach loop. The outer loop then stops on
                        // its count condition.
                        if (movimentos.Count >= quantidade)
                        {
                            break;
                        }
                    }
                }

                // A page shorter than 50 rows is the last one, which saves one empty round trip.
                if (lote.Count < PAGINA_ARQUIVO)
                {
                    break;
                }
            }

            return movimentos;
        }

        private List<MovimentoCliente4X> ConsultarOrdensCompra(int idCliente, int quantidade)
        {
            // Lê DataReader inteiro primeiro; permissões consultam outras
            // tabelas e, com ConexionNpgsqlPostgreSQL desta aplicação, não
            // podem reutilizar a conexão enquanto um reader estiver aberto.
            List<LinhaPermissao4X> linhas = new List<LinhaPermissao4X>();
            // Joining client on the logged-in company restricts the results to that company. The
            // inner joins to login, area, group and post drop any order whose creator lacks one of
            // those links. Rows come newest id first, capped at LIMITE_CONSULTA.
            string sql = "SELECT ordem_compra.id_ordem_compra, ordem_compra.oc_codigo, "
                + "ordem_compra.oc_data_ordem_compra, "
                + "ordem_compra.oc_excluir, ordem_compra.oc_ativo, "
                + "login_password.lp_fk_id_area_acesso "
                + "FROM ordem_compra "
                + "INNER JOIN client ON ordem_compra.oc_id_cliente = client.cli_id_client "
                + "AND client.cli_fk_empresa = @idEmpresa "
                + "INNER JOIN login_password ON ordem_compra.oc_id_login_password = login_password.id_login_password "
                + "INNER JOIN area_acesso ON login_password.lp_fk_id_area_acesso = area_acesso.id_area_acesso "
                + "INNER JOIN grupo_acesso ON login_password.lp_fk_id_grupo_acesso = grupo_acesso.id_grupo_acesso "
                + "INNER JOIN posto_acesso ON login_password.lp_fk_id_posto_acesso = posto_acesso.id_posto_acesso "
                + "WHERE ordem_compra.oc_fk_id_empresa = @idEmpresa "
                + "  AND ordem_compra.oc_id_cliente = @idCliente "
                + "ORDER BY ordem_compra.id_ordem_compra DESC "
                + "LIMIT @limite";

            try
            {
                // If the command fails, the finally block still closes the connection, and the
                // exception reaches the caller of Consultar.
                using (NpgsqlCommand comando = new NpgsqlCommand(sql, mConexion.getConexionPostgreSQL()))
                {
                    comando.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                    comando.Parameters.AddWithValue("@idCliente", idCliente);
                    comando.Parameters.AddWithValue("@limite", LIMITE_CONSULTA);
                    using (NpgsqlDataReader leitor = comando.ExecuteReader())
                    {
                        int oIdOrdem = leitor.GetOrdinal("id_ordem_compra");
                        int oCodigo = leitor.GetOrdinal("oc_codigo");
                        int oData = leitor.GetOrdinal("oc_data_ordem_compra");
                        int oExcluir = leitor.GetOrdinal("oc_excluir");
                        int oAtivo = leitor.GetOrdinal("oc_ativo");
                        int oArea = leitor.GetOrdinal("lp_fk_id_area_acesso");
                        while (leitor.Read())
                        {
                            LinhaPermissao4X linha = new LinhaPermissao4X();
                            linha.Movimento.Tipo = TipoMovimentoCliente4X.OrdemCompra;
                            linha.Movimento.Id = Convert.ToInt32(leitor.GetValue(oIdOrdem));
                            linha.Movimento.Codigo = leitor.IsDBNull(oCodigo)
                                ? string.Empty
                                : Convert.ToString(leitor.GetValue(oCodigo));
                            linha.Movimento.Data = leitor.IsDBNull(oData)
                                ? (DateTime?)null
                                : Convert.ToDateTime(leitor.GetValue(oData));
                            // A null deleted flag or active flag becomes 0, so the row counts as
                            // not deleted.
                            linha.Excluir = leitor.IsDBNull(oExcluir)
                                ? 0 : Convert.ToInt32(leitor.GetValue(oExcluir));
                            linha.Ativo = leitor.IsDBNull(oAtivo)
                                ? 0 : Convert.ToInt32(leitor.GetValue(oAtivo));
                            // A null area becomes 0, and its ranking is then looked up for area 0.
                            linha.IdArea = leitor.IsDBNull(oArea)
                                ? 0 : Convert.ToInt32(leitor.GetValue(oArea));
                            linhas.Add(linha);
                        }
                    }
                }
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            List<MovimentoCliente4X> movimentos = new List<MovimentoCliente4X>();
            // The position passed is i, the index in the buffered list, which includes deleted
            // rows. A skipped deleted row therefore leaves a gap: if row 0 is deleted, the next
            // row is checked at position 1.
            for (int i = 0; i < linhas.Count && movimentos.Count < quantidade; i++)
            {
                LinhaPermissao4X linha = linhas[i];
                // Because deleted rows are skipped here, the Excluir passed to the permission call
                // is never 1.
                if (linha.Excluir == 1)
                {
                    continue;
                }
                LANLENOR.GetSetManagement.GetSetGlobal permissao = mRegras.getVisibilidadeLinhaDataGrid(
                    i, PosicaoRanking(linha.IdArea), linha.Excluir, linha.Ativo, movimentos.Count);
                if (permissao != null && permissao.visibilidadeLinhaDataGrid == 1)
                {
                    movimentos.Add(linha.Movimento);
                }
            }
            return movimentos;
        }

        /// <summary>
        /// Has the same shape as ConsultarOrdensCompra. Company and client are filtered directly on
        /// codigo_produto, with no join to client.
        /// </summary>
        private List<MovimentoCliente4X> ConsultarCodigosProduto(
            int idCliente,
            int quantidade)
        {
            List<LinhaPermissao4X> linhas = new List<LinhaPermissao4X>();
            // The same inner joins to login, area, group and post drop rows whose creator lacks
            // one of those links. Results are newest id first, capped at LIMITE_CONSULTA.
            string sql = "SELECT codigo_produto.cp_id_codigo_produto, "
                + "codigo_produto.cp_codigo_produto_1, "
                + "codigo_produto.cp_codigo_produto_2, "
                + "codigo_produto.cp_codigo_produto_3, "
                + "codigo_produto.cp_codigo_produto_4, "
                + "codigo_produto.cp_codigo_produto_5, "
                + "codigo_produto.cp_nome_produto, "
                + "codigo_produto.cp_data_criacao, "
                + "codigo_produto.cp_ativo, "
                + "codigo_produto.cp_excluir, "
                + "area_acesso.id_area_acesso "
                + "FROM codigo_produto "
                + "INNER JOIN login_password ON codigo_produto.cp_fk_id_login_password = login_password.id_login_password "
                + "INNER JOIN area_acesso ON login_password.lp_fk_id_area_acesso = area_acesso.id_area_acesso "
                + "INNER JOIN grupo_acesso ON login_password.lp_fk_id_grupo_acesso = grupo_acesso.id_grupo_acesso "
                + "INNER JOIN posto_acesso ON login_password.lp_fk_id_posto_acesso = posto_acesso.id_posto_acesso "
                + "WHERE codigo_produto.cp_fk_id_company = @idEmpresa "
                + "  AND codigo_produto.cp_fk_id_cliente = @idCliente "
                + "ORDER BY codigo_produto.cp_id_codigo_produto DESC "
                + "LIMIT @limite";

            try
            {
                using (NpgsqlCommand comando = new NpgsqlCommand(sql, mConexion.getConexionPostgreSQL()))
                {
                    comando.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                    comando.Parameters.AddWithValue("@idCliente", idCliente);
                    comando.Parameters.AddWithValue("@limite", LIMITE_CONSULTA);
                    using (NpgsqlDataReader leitor = comando.ExecuteReader())
                    {
                        int oId = leitor.GetOrdinal("cp_id_codigo_produto");
                        // Ordem exata da lista do DataGrid: CodigoProduto1,
                        // CodigoProduto5, CodigoProduto2, ... CodigoProduto4.
                        int[] oCodigos = new[]
                        {
                            leitor.GetOrdinal("cp_codigo_produto_1"),
                            leitor.GetOrdinal("cp_codigo_produto_5"),
                            leitor.GetOrdinal("cp_codigo_produto_2"),
                            leitor.GetOrdinal("cp_codigo_produto_3"),
                            leitor.GetOrdinal("cp_codigo_produto_4")
                        };
                        int oNome = leitor.GetOrdinal("cp_nome_produto");
                        int oData = leitor.GetOrdinal("cp_data_criacao");
                        int oAtivo = leitor.GetOrdinal("cp_ativo");
                        int oExcluir = leitor.GetOrdinal("cp_excluir");
                        int oArea = leitor.GetOrdinal("id_area_acesso");
                        while (leitor.Read())
                        {
                            LinhaPermissao4X linha = new LinhaPermissao4X();
                            linha.Movimento.Tipo = TipoMovimentoCliente4X.CodigoProduto;
                            linha.Movimento.Id = Convert.ToInt32(leitor.GetValue(oId));
                            // Takes the first non-blank code in the order of oCodigos.
                            linha.Movimento.Codigo = PrimeiroCodigoPreenchido(leitor, oCodigos);
                            linha.Movimento.Descricao = leitor.IsDBNull(oNome)
                                ? string.Empty
                                : Convert.ToString(leitor.GetValue(oNome));
                            linha.Movimento.Data = leitor.IsDBNull(oData)
                                ? (DateTime?)null
                                : Convert.ToDateTime(leitor.GetValue(oData));
                            linha.Ativo = leitor.IsDBNull(oAtivo)
                                ? 0 : Convert.ToInt32(leitor.GetValue(oAtivo));
                            linha.Excluir = leitor.IsDBNull(oExcluir)
                                ? 0 : Convert.ToInt32(leitor.GetValue(oExcluir));
                            linha.IdArea = leitor.IsDBNull(oArea)
                                ? 0 : Convert.ToInt32(leitor.GetValue(oArea));
                            linhas.Add(linha);
                        }
                    }
                }
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            // Na interface 3.x, LinhasDataGrid acumula apenas linhas visíveis.
            // Isto importa quando um usuário não tem acesso à linha mais nova:
            // Ativo/negado não pode consumir o limite da lista consultada.
            List<MovimentoCliente4X> movimentos = new List<MovimentoCliente4X>();
            // As with purchase orders, i counts deleted rows too, so positions keep their place in
            // the buffered list.
            for (int i = 0; i < linhas.Count && movimentos.Count < quantidade; i++)
            {
                LinhaPermissao4X linha = linhas[i];
                if (linha.Excluir == 1)
                {
                    continue;
                }
                LANLENOR.GetSetManagement.GetSetGlobal permissao = mRegras.getVisibilidadeLinhaDataGrid(
                    i,
                    PosicaoRanking(linha.IdArea),
                    linha.Excluir,
                    linha.Ativo,
                    movimentos.Count,
                    ORDEM_MODULO_CODIGO_PRODUTO);
                if (permissao != null && permissao.visibilidadeLinhaDataGrid == 1)
                {
                    movimentos.Add(linha.Movimento);
                }
            }
            return movimentos;
        }

        /// <summary>
        /// Calls complexClass.ObterPosicaoRanking once per area id. Later calls for the same area
        /// read the cache instead.
        /// </summary>
        private int PosicaoRanking(int idArea)
        {
            int posicao;
            if (!mRankingPorArea.TryGetValue(idArea, out posicao))
            {
                posicao = mRegras.ObterPosicaoRanking(idArea);
                mRankingPorArea[idArea] = posicao;
            }
            return posicao;
        }

        /// <summary>
        /// Returns the trimmed value of the first column that is neither null nor blank after
        /// trimming, or an empty string when all are blank. For example, if code 1 is null, code 5
        /// is spaces and code 2 is "X", the result is "X".
        /// </summary>
        private static string PrimeiroCodigoPreenchido(
            NpgsqlDataReader leitor,
            int[] ordinais)
        {
            foreach (int ordinal in ordinais)
            {
                if (!leitor.IsDBNull(ordinal))
                {
                    string valor = Convert.ToString(leitor.GetValue(ordinal)).Trim();
                    if (valor.Length > 0)
                    {
                        return valor;
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Null or whitespace text returns null. The text is trimmed first because
        /// DateTimeStyles.None rejects surrounding whitespace.
        /// </summary>
        private static DateTime? LerData(string texto)
        {
            DateTime data;
            if (!string.IsNullOrWhiteSpace(texto) && DateTime.TryParseExact(
                    texto.Trim(),
                    FORMATOS_DATA,
                    System.Globalization.CultureInfo.InvariantCulture,
                    System.Globalization.DateTimeStyles.None,
                    out data))
            {
                return data;
            }
            return null;
        }

        /// <summary>
        /// Orders dated movements before undated ones, and later dates first. Equal dates fall back
        /// to enum order, then to the higher Id. For example, two undated Arquivo rows with ids 7
        /// and 12 sort as 12, then 7. The result is 0 only when date state, type and Id all match.
        /// </summary>
        private static int CompararMaisRecentePrimeiro(
            MovimentoCliente4X a,
            MovimentoCliente4X b)
        {
            if (a.Data.HasValue != b.Data.HasValue)
            {
                return a.Data.HasValue ? -1 : 1;
            }
            if (a.Data.HasValue && a.Data.Value != b.Data.Value)
            {
                return b.Data.Value.CompareTo(a.Data.Value);
            }
            if (a.Tipo != b.Tipo)
            {
                return a.Tipo.CompareTo(b.Tipo);
            }
            return b.Id.CompareTo(a.Id);
        }
    }
}
