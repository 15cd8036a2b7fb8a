/*
 * Drives the purchase order window through its toolbar and checks the ordem_compra table after
 * each action. Each test builds its data from the shared session and opens the form with Abrir. It
 * selects a row with ClicarLinha before acting on it, answers confirmations through Responder
 * around the click, and reads results back with Coluna or a direct count. The cases cover the
 * include, change and soft-delete cycle, a delete after the form is cleared, recovery when the
 * code is already taken, and a permanent delete blocked by a linked product.
 */
using System.Windows.Forms;
using LANLENOR.Tests.Infra;
using Xunit;
using static LANLENOR.Tests.P5.Tela;

namespace LANLENOR.Tests.P5
{
    /// <summary>Purchase orders (frmPrincipal: tsmiOrdemDeCompra).</summary>
    public class OrdemCompraTests : IClassFixture<SessaoTeste>
    {
        private readonly SessaoTeste mSessao;

        /// <summary>
        /// xUnit builds a new instance for each test but passes the same SessaoTeste fixture.
        /// Calling Aplicar here means every test starts with the session applied.
        /// </summary>
        public OrdemCompraTests(SessaoTeste sessao)
        {
            mSessao = sessao;
            sessao.Aplicar();
        }

        /// <summary>
        /// Returns only once toolStripLabel reads 100%, so the grid and buttons are ready before
        /// the test touches them.
        /// </summary>
        private static frmOrdemCompra Abrir()
        {
            var form = new frmOrdemCompra { ExecuteCellDoubleClick = false };
            form.Show();
            Esperar(() => Campo<ToolStripLabel>(form, "toolStripLabel").Text == "100%");
            return form;
        }

        /// <summary>
        /// The column name is spliced into the SQL text, so callers pass literal column names; only
        /// the id goes as a parameter.
        /// </summary>
        private static object Coluna(string coluna, int id) => Escalar("SELECT " + coluna + " FROM ordem_compra WHERE id_ordem_compra = @id", ("@id", id));

        [Fact]
        public void IncluiComClienteEDocumentoAlteraEExclui()
        {
            int cliente = Cliente(mSessao);
            int arquivo = Arquivo(mSessao, "oc.pdf");
            // The Marca suffix gives a code unique to this run, so the lookup below finds this
            // test's row.
            string codigo = "OC-" + Marca();
            using (var form = Abrir())
            {
                // The client and the document are picked in the windows these buttons open, by
                // matching the given id in that window's dgvDatos column.
                Responder(() => Campo<Button>(form, "btnOpenFrmCliente").PerformClick(), Escolher("dgvDatos", "Id", cliente));
                Responder(() => Campo<Button>(form, "btnDocOrdemCompra").PerformClick(), Escolher("dgvDatos", "id_arquivo", arquivo));
                Campo<TextBox>(form, "txtOrdemCompra").Text = codigo;
                Responder(() => Campo<ToolStripButton>(form, "tsbAdicinar").PerformClick(), DialogResult.Yes);
                // Matching on code, client and file together also proves that the save kept both
                // picks.
                int ordem = Id("SELECT id_ordem_compra FROM ordem_compra WHERE oc_codigo = @c AND oc_id_cliente = @cli AND oc_id_arquivo = @a",
                    ("@c", codigo), ("@cli", cliente), ("@a", arquivo));

                // The row is clicked again before each action because the action works on the
                // selected order.
                ClicarLinha(form, "dgvDatos", "id_ordem_compra", ordem);
                Campo<TextBox>(form, "txtComentario").Text = "entrega parcial";
                Responder(() => Campo<ToolStripButton>(form, "tsbAlterar").PerformClick(), DialogResult.Yes);
                // The comment was typed in lower case and is expected back in upper case.
                Assert.Equal("ENTREGA PARCIAL", Coluna("oc_comentario", ordem));

                ClicarLinha(form, "dgvDatos", "id_ordem_compra", ordem);
                Responder(() => Campo<ToolStripButton>(form, "tsbExcluir").PerformClick(), DialogResult.Yes);
                // Deleting only flags the row: oc_excluir becomes 1 and the row stays in the
                // table.
                Assert.Equal(1, Coluna("oc_excluir", ordem));
            }
        }

        [Fact]
        public void ComOFormularioLimpoExcluirNaoApagaAOrdemEscolhidaAntes()
        {
            int ordem = Ordem(mSessao, Cliente(mSessao));
            using (var form = Abrir())
            {
                ClicarLinha(form, "dgvDatos", "id_ordem_compra", ordem);
                // tsbClearUpload empties the form after the row was chosen, so the delete that
                // follows must leave oc_excluir at 0.
                Campo<ToolStripButton>(form, "tsbClearUpload").PerformClick();
                Responder(() => Campo<ToolStripButton>(form, "tsbExcluir").PerformClick(), DialogResult.Yes);
                Assert.Equal(0, Coluna("oc_excluir", ordem));
            }
        }

        [Fact]
        public void RecuperarComCodigoJaEmUsoPedeNovoCodigo()
        {
            int cliente = Cliente(mSessao);
            string codigo = "OC-" + Marca();
            // Two orders share one code, and the first one is the order being recovered, so its
            // code is already in use by the second.
            int excluida = Ordem(mSessao, cliente, codigo, 1);
            Ordem(mSessao, cliente, codigo);
            using (var form = Abrir())
            {
                ClicarLinha(form, "dgvDatos", "id_ordem_compra", excluida);
                // The new code is given in lower case and stored in upper case: for a code OC-X
                // the reply is oc-x-b and the column ends as OC-X-B.
                Responder(() => Campo<ToolStripButton>(form, "tsbRecuperarExcluido").PerformClick(), DialogResult.Yes, codigo.ToLowerInvariant() + "-b");
                Assert.Equal(0, Coluna("oc_excluir", excluida));
                Assert.Equal(codigo + "-B", Coluna("oc_codigo", excluida));
            }
        }

        [Fact]
        public void ExclusaoPermanenteRecusaOrdemComProdutoEApagaSemEle()
        {
            int ordem = Ordem(mSessao, Cliente(mSessao), null, 1);
            // This product row points at the order and must stop the permanent delete.
            int produto = Id("INSERT INTO produto_ordem_compra (poc_fk_id_ordem_compra, poc_fk_id_company) VALUES (@o, @e) RETURNING id_produto_ordem_compra", ("@o", ordem), ("@e", mSessao.IdEmpresa));
            using (var form = Abrir())
            {
                ClicarLinha(form, "dgvDatos", "id_ordem_compra", ordem);
                // With the product linked, the reply is OK to a notice and the row stays. COUNT(*)
                // comes back as a long, hence 1L and 0L.
                Responder(() => Campo<ToolStripButton>(form, "tsbExcluirPerm").PerformClick(), DialogResult.OK);
                Assert.Equal(1L, Escalar("SELECT COUNT(*) FROM ordem_compra WHERE id_ordem_compra = @id", ("@id", ordem)));

                // Escalar also runs the DELETE. Once the link is gone, the same button answered
                // with Yes removes the row.
                Escalar("DELETE FROM produto_ordem_compra WHERE id_produto_ordem_compra = @p", ("@p", produto));
                Responder(() => Campo<ToolStripButton>(form, "tsbExcluirPerm").PerformClick(), DialogResult.Yes);
                Assert.Equal(0L, Escalar("SELECT COUNT(*) FROM ordem_compra WHERE id_ordem_compra = @id", ("@id", ordem)));
            }
        }
    }
}
