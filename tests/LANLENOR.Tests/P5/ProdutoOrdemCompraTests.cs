/*
 * Covers the screen that lists a purchase order's products. Tests seed a client, order, product
 * code and file through Tela, fill the first row of the entry grid dgvInseriCodigo by calling its
 * double-click handler once per picker column, and save. Later steps select a saved row and use
 * the tool buttons to edit, delete logically, recover and delete permanently, checking
 * produto_ordem_compra after each step. A schedule row tied to the product is expected to block
 * permanent deletion until it is removed, and a last test calls the data class directly in a loop.
 */
using System;
using System.Windows.Forms;
using LANLENOR.Tests.Infra;
using Xunit;
using static LANLENOR.Tests.P5.Tela;

namespace LANLENOR.Tests.P5
{
    /// <summary>Products of a purchase order (frmPrincipal: tsmiProdutosPorOrdemDeCompra).</summary>
    public class ProdutoOrdemCompraTests : IClassFixture<SessaoTeste>
    {
        private readonly SessaoTeste mSessao;

        public ProdutoOrdemCompraTests(SessaoTeste sessao)
        {
            mSessao = sessao;
            // Runs before every test, since xUnit creates a new instance for each one.
            sessao.Aplicar();
        }

        private static frmProdutoOrdemCompra Abrir()
        {
            // Same opening sequence as the budget screen: automatic double-click handling off,
            // then Show, then one pass of the message loop.
            var form = new frmProdutoOrdemCompra { ExecuteCellDoubleClick = false };
            form.Show();
            Application.DoEvents();
            return form;
        }

        /// <summary>
        /// Opens the picker for one column of the entry grid's row 0 and answers it with the given
        /// picker action; the row must already exist.
        /// </summary>
        private static void DuploCliqueNaEntrada(frmProdutoOrdemCompra form, string coluna, Action<Form> seletor)
        {
            DataGridView entrada = Campo<DataGridView>(form, "dgvInseriCodigo");
            Responder(() => Chamar(form, "dgvInseriCodigo_CellDoubleClick", entrada, new DataGridViewCellEventArgs(entrada.Columns[coluna].Index, 0)), seletor);
        }

        /// <summary>
        /// The column name is concatenated into the SQL, so only fixed column names belong here;
        /// returns the raw value, or null when no row has the id.
        /// </summary>
        private static object Coluna(string coluna, int id) =>
            Escalar("SELECT " + coluna + " FROM produto_ordem_compra WHERE id_produto_ordem_compra = @id", ("@id", id));

        [Fact]
        public void IncluiProdutoPelosSeletoresEAbreAConfiguracaoDaCotizacao()
        {
            int ordem = Ordem(mSessao, Cliente(mSessao));
            int codigo = Codigo(mSessao, "FLANGE");
            int arquivo = Arquivo(mSessao, "p.stp");
            // Filled inside the picker callback and checked after Responder returns.
            string[] configuracao = null;
            using (var form = Abrir())
            {
                Responder(() => Campo<Button>(form, "btnOpenFrmOrdemCompra").PerformClick(), Escolher("dgvDatos", "id_ordem_compra", ordem));
                // Adds the entry row that both double-clicks below target.
                Campo<DataGridView>(form, "dgvInseriCodigo").Rows.Add();
                DuploCliqueNaEntrada(form, "idCodigoProduto", Escolher("dgvDatos", "cp_id_codigo_produto", codigo));
                DuploCliqueNaEntrada(form, "idArquivoIndividual", Escolher("dgvDatos", "id_arquivo", arquivo));
                Campo<DataGridView>(form, "dgvInseriCodigo").Rows[0].Cells["quantidadeProduto"].Value = "4";
                Responder(() => Campo<ToolStripButton>(form, "tsbAdicinar").PerformClick(), DialogResult.Yes);
                // Matches every value the test entered, including the quantity 4; if no row
                // matches, Id yields 0 and the later steps fail looking for that id.
                int produto = Id("SELECT id_produto_ordem_compra FROM produto_ordem_compra WHERE poc_fk_id_ordem_compra = @o AND poc_fk_id_codigo_produto = @c " +
                    "AND poc_id_arquivo_individual = @a AND poc_quantidade_produto = 4", ("@o", ordem), ("@c", codigo), ("@a", arquivo));

                ClicarLinha(form, "dgvDatos", "id_produto_ordem_compra", produto);
                // Items[0] is the first context-menu entry; the callback reads the window and then
                // closes it, so Responder has nothing left to cancel.
                Responder(() => Campo<ContextMenuStrip>(form, "cmtDGVDatos").Items[0].PerformClick(), (Action<Form>)(janela =>
                {
                    // Captures the element name, the order id and the selected product id the
                    // configuration window opened with.
                    configuracao = new[] { Campo<TextBox>(janela, "txtNomeElementoEnCotizacion").Text, Campo<TextBox>(janela, "txtIdOrdenDeCompra").Text,
                        Campo<DataGridView>(janela, "dgvProdutosOrdem").SelectedRows[0].Cells["colIdProdutoOrdemCompra"].Value.ToString() };
                    janela.Close();
                }));
                // "FLANGE" is the name given to the product code, which the window is expected to
                // show as the element name.
                Assert.Equal(new[] { "FLANGE", ordem.ToString(), produto.ToString() }, configuracao);
            }
        }

        [Fact]
        public void AlteraExcluiRecuperaEExcluiPermanenteSoSemCronograma()
        {
            int ordem = Ordem(mSessao, Cliente(mSessao));
            int produto = Produto(mSessao, ordem, "FLANGE");
            // A schedule row linked to the product; it is present for the first permanent delete
            // and removed before the second.
            int cronograma = Id("INSERT INTO cronograma (crg_fk_id_empresa, crg_fk_id_ordem_compra, crg_fk_id_produto_ordem_compra) VALUES (@e, @o, @p) RETURNING id_cronograma",
                ("@e", mSessao.IdEmpresa), ("@o", ordem), ("@p", produto));
            using (var form = Abrir())
            {
                // Selects the saved row in the list, then puts the entry grid's current cell on
                // the quantity before each button click.
                Action escolherLinha = () =>
                {
                    ClicarLinha(form, "dgvDatos", "id_produto_ordem_compra", produto);
                    DataGridView entrada = Campo<DataGridView>(form, "dgvInseriCodigo");
                    entrada.CurrentCell = entrada.Rows[0].Cells["quantidadeProduto"];
                };
                Campo<TextBox>(form, "txtId").Text = ordem.ToString();
                escolherLinha();
                // Changes the quantity from the 3 that Produto seeds to 7.
                Campo<DataGridView>(form, "dgvInseriCodigo").Rows[0].Cells["quantidadeProduto"].Value = "7";
                Responder(() => Campo<ToolStripButton>(form, "tsbAlterar").PerformClick(), DialogResult.Yes);
                Assert.Equal(7, Coluna("poc_quantidade_produto", produto));

                escolherLinha();
                Responder(() => Campo<ToolStripButton>(form, "tsbExcluir").PerformClick(), DialogResult.Yes);
                // Logical delete sets the flag to 1 and keeps the row.
                Assert.Equal(1, Coluna("poc_exluir_produto", produto));

                escolherLinha();
                Responder(() => Campo<ToolStripButton>(form, "tsbRecuperarExcluido").PerformClick(), DialogResult.Yes);
                Assert.Equal(0, Coluna("poc_exluir_produto", produto));

                escolherLinha();
                // With the schedule still present, OK closes the message and the flag stays 0: the
                // row is neither removed nor marked.
                Responder(() => Campo<ToolStripButton>(form, "tsbExcluirPerm").PerformClick(), DialogResult.OK);
                Assert.Equal(0, Coluna("poc_exluir_produto", produto));

                Escalar("DELETE FROM cronograma WHERE id_cronograma = @c", ("@c", cronograma));
                escolherLinha();
                Responder(() => Campo<ToolStripButton>(form, "tsbExcluirPerm").PerformClick(), DialogResult.Yes);
                // Without the schedule, Yes confirms and the row is gone, so the scalar query
                // returns null.
                Assert.Null(Coluna("poc_exluir_produto", produto));
            }
        }

        [Fact]
        public void CarregarAsLinhasDaOrdemMuitasVezesNaoEsgotaAsConexoes()
        {
            int ordem = Ordem(mSessao, Cliente(mSessao));
            int produto = Produto(mSessao, ordem, "FLANGE");
            // Each pass builds a new classTblProdutoOrdemCompra and loads the order's products
            // with the arguments as they stand; every pass must still return the seeded product as
            // its first row.
            for (int i = 0; i < 110; i++)
                Assert.Equal(produto, new classTblProdutoOrdemCompra().consultaGetSetGlobal("", 5, 0, ordem)[0].id_produto_ordem_compra);
        }
    }
}
