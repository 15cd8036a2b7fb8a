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
            sessao.Aplicar();
        }

        private (string, object) Empresa => ("@e", mSessao.IdEmpresa);
        private (string, object) Usuario => ("@u", mSessao.IdLoginPassword);

        private int Ordem()
        {
            int cliente = Id("INSERT INTO client (cli_nome, cli_unidade, cli_ativo, cli_excluir, cli_fk_empresa, cli_fk_id_login_password) VALUES (@n, 'U', 1, 0, @e, @u) " +
                "RETURNING cli_id_client", ("@n", "CLIENTE " + Marca()), Empresa, Usuario);
            return Id("INSERT INTO ordem_compra (oc_codigo, oc_id_cliente, oc_fk_id_empresa, oc_id_login_password) VALUES (@c, @cli, @e, @u) RETURNING id_ordem_compra",
                ("@c", "OC-" + Marca()), ("@cli", cliente), Empresa, Usuario);
        }

        private int Codigo() => Id("INSERT INTO codigo_produto (cp_codigo_produto_1, cp_nome_produto, cp_ativo, cp_excluir, cp_fk_id_company, cp_fk_id_login_password) " +
            "VALUES (@c, 'FLANGE', 1, 0, @e, @u) RETURNING cp_id_codigo_produto", ("@c", "P-" + Marca()), Empresa, Usuario);

        private static frmProdutoOrdemCompra Abrir()
        {
            var form = new frmProdutoOrdemCompra { ExecuteCellDoubleClick = false };
            form.Show();
            Application.DoEvents();
            return form;
        }

        private static void DuploCliqueNaEntrada(frmProdutoOrdemCompra form, string coluna, Action<Form> seletor)
        {
            DataGridView entrada = Campo<DataGridView>(form, "dgvInseriCodigo");
            Responder(() => Chamar(form, "dgvInseriCodigo_CellDoubleClick", entrada, new DataGridViewCellEventArgs(entrada.Columns[coluna].Index, 0)), seletor);
        }

        private static object Coluna(string coluna, int id) =>
            Escalar("SELECT " + coluna + " FROM produto_ordem_compra WHERE id_produto_ordem_compra = @id", ("@id", id));

        [Fact]
        public void IncluiProdutoPelosSeletoresEAbreAConfiguracaoDaCotizacao()
        {
            int ordem = Ordem();
            int codigo = Codigo();
            int arquivo = Id("INSERT INTO arquivo (arquivo_codigo_arquivo, arquivo_revisao, arquivo_nome_arquivo, arquivo_ativo, arquivo_excluir, arquivo_stop_download, " +
                "arquivo_fk_id_company, arquivo_fk_id_login_senha) VALUES (@c, 'A', 'p.stp', 1, 0, 0, @e, @u) RETURNING id_arquivo", ("@c", "DES-" + Marca()), Empresa, Usuario);
            string[] configuracao = null;
            using (var form = Abrir())
            {
                Responder(() => Campo<Button>(form, "btnOpenFrmOrdemCompra").PerformClick(), Escolher("dgvDatos", "id_ordem_compra", ordem));
                Campo<DataGridView>(form, "dgvInseriCodigo").Rows.Add();
                DuploCliqueNaEntrada(form, "idCodigoProduto", Escolher("dgvDatos", "cp_id_codigo_produto", codigo));
                DuploCliqueNaEntrada(form, "idArquivoIndividual", Escolher("dgvDatos", "id_arquivo", arquivo));
                Campo<DataGridView>(form, "dgvInseriCodigo").Rows[0].Cells["quantidadeProduto"].Value = "4";
                Responder(() => Campo<ToolStripButton>(form, "tsbAdicinar").PerformClick(), DialogResult.Yes);
                int produto = Id("SELECT id_produto_ordem_compra FROM produto_ordem_compra WHERE poc_fk_id_ordem_compra = @o AND poc_fk_id_codigo_produto = @c " +
                    "AND poc_id_arquivo_individual = @a AND poc_quantidade_produto = 4", ("@o", ordem), ("@c", codigo), ("@a", arquivo));

                ClicarLinha(form, "dgvDatos", "id_produto_ordem_compra", produto);
                Responder(() => Campo<ContextMenuStrip>(form, "cmtDGVDatos").Items[0].PerformClick(), (Action<Form>)(janela =>
                {
                    configuracao = new[] { Campo<TextBox>(janela, "txtNomeElementoEnCotizacion").Text, Campo<TextBox>(janela, "txtIdOrdenDeCompra").Text,
                        Campo<DataGridView>(janela, "dgvProdutosOrdem").SelectedRows[0].Cells["colIdProdutoOrdemCompra"].Value.ToString() };
                    janela.Close();
                }));
                Assert.Equal(new[] { "FLANGE", ordem.ToString(), produto.ToString() }, configuracao);
            }
        }

        [Fact]
        public void AlteraExcluiRecuperaEExcluiPermanenteSoSemCronograma()
        {
            int ordem = Ordem();
            int produto = Id("INSERT INTO produto_ordem_compra (poc_fk_id_ordem_compra, poc_fk_id_codigo_produto, poc_quantidade_produto, poc_id_arquivo_individual, " +
                "poc_fk_id_company, poc_fk_id_login_password) VALUES (@o, @c, 1, 0, @e, @u) RETURNING id_produto_ordem_compra", ("@o", ordem), ("@c", Codigo()), Empresa, Usuario);
            int cronograma = Id("INSERT INTO cronograma (crg_fk_id_empresa, crg_fk_id_ordem_compra, crg_fk_id_produto_ordem_compra) VALUES (@e, @o, @p) RETURNING id_cronograma",
                Empresa, ("@o", ordem), ("@p", produto));
            using (var form = Abrir())
            {
                Action escolherLinha = () =>
                {
                    ClicarLinha(form, "dgvDatos", "id_produto_ordem_compra", produto);
                    DataGridView entrada = Campo<DataGridView>(form, "dgvInseriCodigo");
                    entrada.CurrentCell = entrada.Rows[0].Cells["quantidadeProduto"];
                };
                Campo<TextBox>(form, "txtId").Text = ordem.ToString();
                escolherLinha();
                Campo<DataGridView>(form, "dgvInseriCodigo").Rows[0].Cells["quantidadeProduto"].Value = "7";
                Responder(() => Campo<ToolStripButton>(form, "tsbAlterar").PerformClick(), DialogResult.Yes);
                Assert.Equal(7, Coluna("poc_quantidade_produto", produto));

                escolherLinha();
                Responder(() => Campo<ToolStripButton>(form, "tsbExcluir").PerformClick(), DialogResult.Yes);
                Assert.Equal(1, Coluna("poc_exluir_produto", produto));

                escolherLinha();
                Responder(() => Campo<ToolStripButton>(form, "tsbRecuperarExcluido").PerformClick(), DialogResult.Yes);
                Assert.Equal(0, Coluna("poc_exluir_produto", produto));

                escolherLinha();
                Responder(() => Campo<ToolStripButton>(form, "tsbExcluirPerm").PerformClick(), DialogResult.OK);
                Assert.Equal(0, Coluna("poc_exluir_produto", produto));

                Escalar("DELETE FROM cronograma WHERE id_cronograma = @c", ("@c", cronograma));
                escolherLinha();
                Responder(() => Campo<ToolStripButton>(form, "tsbExcluirPerm").PerformClick(), DialogResult.Yes);
                Assert.Null(Coluna("poc_exluir_produto", produto));
            }
        }
    }
}
