/*
 * Exercises the budget screen in three scenarios that seed rows in the database, drive
 * frmOrcamento with Tela's helpers and then check the stored rows with SQL. The first saves a
 * numbered budget with one item and a chosen currency, then creates a revision. The second tries
 * to attach a file to an item and expects the cell to stay empty. The third edits a budget whose
 * item points to a unit marked deleted, then deletes and recovers it logically. Abrir opens each
 * form with ExecuteCellDoubleClick off, and the tests call the grid handlers themselves through
 * reflection.
 */
using System;
using System.Windows.Forms;
using LANLENOR.Tests.Infra;
using Xunit;
using static LANLENOR.Tests.P5.Tela;

namespace LANLENOR.Tests.P5
{
    /// <summary>Budgets (frmPrincipal: tsmiOrcamento).</summary>
    public class OrcamentoTests : IClassFixture<SessaoTeste>
    {
        private readonly SessaoTeste mSessao;

        public OrcamentoTests(SessaoTeste sessao)
        {
            mSessao = sessao;
            // Runs before every test, since xUnit creates a new instance for each one.
            sessao.Aplicar();
        }

        /// <summary>
        /// Named parameter pairs reused in the SQL below; each use reads the current fixture ids.
        /// </summary>
        private (string, object) Empresa => ("@e", mSessao.IdEmpresa);
        private (string, object) Usuario => ("@u", mSessao.IdLoginPassword);

        /// <summary>
        /// Seeds an active, not-deleted unit for the session's company, with the symbol used as
        /// both symbol and name, and returns the id from RETURNING.
        /// </summary>
        private int Unidade(string simbolo) => Id("INSERT INTO unidade (uni_simbolo, uni_nome, uni_ativo, uni_excluir, uni_fk_id_empresa, uni_fk_id_login_password) " +
            "VALUES (@s, @s, 1, 0, @e, @u) RETURNING id_unidade", ("@s", simbolo), Empresa, Usuario);

        private static frmOrcamento Abrir()
        {
            // ExecuteCellDoubleClick is switched off before Show; the tests raise
            // dgvItens_CellDoubleClick themselves with the column they want.
            var form = new frmOrcamento { ExecuteCellDoubleClick = false };
            form.Show();
            // Lets the messages queued by Show be processed before the caller touches the
            // controls.
            Application.DoEvents();
            return form;
        }

        [Fact]
        public void GravaOrcamentoNumeradoComItensEDadosDoClienteEUmaRevisao()
        {
            int cliente = Cliente(mSessao);
            int codigo = Codigo(mSessao, "BUCHA");
            // "PC" plus three random characters keeps the unit symbol apart between runs; the same
            // text is typed into the unit cell, so the saved item is expected to link to this
            // unit.
            string simbolo = "PC" + Marca().Substring(0, 3);
            int unidade = Unidade(simbolo);
            // Adds an EUR currency for the company; the INSERT's scalar result is ignored. The
            // combo is later searched with the prefix "EUR|".
            Escalar("INSERT INTO moeda (mo_codigo, mo_nome, mo_simbolo, mo_ativo, mo_excluir, mo_fk_id_empresa) VALUES ('EUR', 'Euro', 'E$', 1, 0, @e)", Empresa);
            using (var form = Abrir())
            {
                // Read before saving: the code shown when the form opens is the number the saved
                // budget is expected to carry.
                string numeroPrevisto = Campo<TextBox>(form, "txtCodigo").Text;
                Responder(() => Campo<Button>(form, "btnCliente").PerformClick(), Escolher("dgvDatos", "Id", cliente));
                ComboBox moeda = Campo<ComboBox>(form, "cmbMoeda");
                // FindString matches by prefix and returns -1 when nothing matches, which clears
                // the selection. Setting SelectedIndex in code does not raise
                // SelectionChangeCommitted, so the handler is called by hand on the next line.
                moeda.SelectedIndex = moeda.FindString("EUR|");
                Chamar(form, "cmbMoeda_SelectionChangeCommitted", moeda, EventArgs.Empty);
                Assert.Equal("E$", Campo<Label>(form, "lblSimboloMoeda").Text);

                DataGridView itens = Campo<DataGridView>(form, "dgvItens");
                // Creates row 0, the row the double-click event args below point at.
                itens.Rows.Add();
                Responder(() => Chamar(form, "dgvItens_CellDoubleClick", itens, new DataGridViewCellEventArgs(itens.Columns["colItemCodigo"].Index, 0)),
                    Escolher("dgvDatos", "cp_id_codigo_produto", codigo));
                // Quantity 3 at unit price 10 gives the total of 30 that both the budget query and
                // the item query look for.
                itens.Rows[0].Cells["colItemDescricao"].Value = "BUCHA 40 MM";
                itens.Rows[0].Cells["colItemQuantidade"].Value = "3";
                itens.Rows[0].Cells["colItemUnidade"].Value = simbolo;
                itens.Rows[0].Cells["colItemPrecoUnitario"].Value = "10";
                // Yes answers the single confirmation the save shows; any further box would be
                // cancelled and noted "(extra)".
                Responder(() => Campo<ToolStripButton>(form, "tsbAdicinar").PerformClick(), DialogResult.Yes);

                // Every filter is a value the test set: the client, the previewed number, revision
                // 1, EUR and the 3 × 10 = 30 total; Id yields 0 if nothing matches.
                int orcamento = Id("SELECT id_orcamento FROM orcamento WHERE orc_fk_id_client = @c AND orc_codigo = @n AND orc_revisao = 1 AND orc_moeda = 'EUR' " +
                    "AND orc_valor_total = 30 AND orc_fk_id_empresa = @e", ("@c", cliente), ("@n", numeroPrevisto), Empresa);
                Assert.Equal(1L, Escalar("SELECT COUNT(*) FROM orcamento_item WHERE ori_fk_id_orcamento = @o AND ori_fk_id_codigo_produto = @cp " +
                    "AND ori_fk_id_unidade = @un AND ori_preco_total = 30 AND ori_fk_id_company = @e", ("@o", orcamento), ("@cp", codigo), ("@un", unidade), Empresa));
                // The chosen currency is also expected to be stored in the client's auxiliary info
                // row.
                Assert.Equal("EUR", Escalar("SELECT cia_moeda FROM cliente_info_auxiliar WHERE cia_fk_id_client = @c AND cia_fk_id_empresa = @e", ("@c", cliente), Empresa));

                Responder(() => Campo<ToolStripButton>(form, "tsbNovaRevisao").PerformClick(), DialogResult.Yes);
                // The revision keeps the same number, is revision 2 and points back to the first
                // budget through orc_fk_id_orcamento.
                Assert.Equal(1L, Escalar("SELECT COUNT(*) FROM orcamento WHERE orc_codigo = @n AND orc_revisao = 2 AND orc_fk_id_orcamento = @o AND orc_fk_id_empresa = @e",
                    ("@n", numeroPrevisto), ("@o", orcamento), Empresa));
                // One item is expected to be carried into the revision, counted as the grid's rows
                // less one.
                Assert.Equal(1, Campo<DataGridView>(form, "dgvItens").Rows.Count - 1);
            }
        }

        [Fact]
        public void AnexoDoItemRecusadoSemCotaDeArmazenamentoDaEmpresa()
        {
            // Writes a small file under a random name in the temp folder, so the file picker has a
            // real path to open.
            string arquivo = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "orc-" + Marca() + ".pdf");
            System.IO.File.WriteAllText(arquivo, "cotacao");
            using (var form = Abrir())
            {
                DataGridView itens = Campo<DataGridView>(form, "dgvItens");
                itens.Rows.Add();
                // The attachment column's double-click opens the file picker, answered with the
                // path, and the next box gets OK; caixas collects the text of every modal window
                // seen.
                var caixas = Responder(() => Chamar(form, "dgvItens_CellDoubleClick", itens, new DataGridViewCellEventArgs(itens.Columns["colItemAnexo"].Index, 0)),
                    EscolherArquivo(arquivo), DialogResult.OK);
                // Two windows: the file dialog and the message that follows; an unexpected third
                // would also be counted, marked "(extra)".
                Assert.Equal(2, caixas.Count);
                // The refused attachment leaves the cell empty.
                Assert.Null(itens.Rows[0].Cells["colItemAnexo"].Value);
            }
        }

        [Fact]
        public void NaoRegravaComUnidadeExcluidaEExclusaoLogicaSeRecupera()
        {
            // The unit is created active and only marked deleted after the item references it, so
            // the budget opens with an item whose unit is deleted.
            int unidade = Unidade("UX" + Marca().Substring(0, 3));
            // The fixed description "ORIGINAL" lets the test tell whether the later edit reached
            // the database.
            int orcamento = Id("INSERT INTO orcamento (orc_codigo, orc_revisao, orc_fk_id_client, orc_fk_id_login_password, orc_descricao, orc_fk_id_empresa) " +
                "VALUES (@c, 1, @cli, @u, 'ORIGINAL', @e) RETURNING id_orcamento", ("@c", "900/1999"), ("@cli", Cliente(mSessao)), Usuario, Empresa);
            Escalar("INSERT INTO orcamento_item (ori_fk_id_orcamento, ori_descricao, ori_quantidade, ori_fk_id_unidade) VALUES (@o, 'ITEM', 1, @un)",
                ("@o", orcamento), ("@un", unidade));
            Escalar("UPDATE unidade SET uni_excluir = 1 WHERE id_unidade = @un", ("@un", unidade));
            using (var form = Abrir())
            {
                ClicarLinha(form, "dgvDatos", "colId", orcamento);
                Campo<TextBox>(form, "txtDescricao").Text = "ALTERADA";
                // Yes confirms the edit and OK closes the message that follows; the stored
                // description must stay "ORIGINAL", so the save is expected to be refused.
                Responder(() => Campo<ToolStripButton>(form, "tsbAlterar").PerformClick(), DialogResult.Yes, DialogResult.OK);
                Assert.Equal("ORIGINAL", Escalar("SELECT orc_descricao FROM orcamento WHERE id_orcamento = @o", ("@o", orcamento)));

                Responder(() => Campo<ToolStripButton>(form, "tsbExcluir").PerformClick(), DialogResult.Yes);
                Assert.Equal(1, Escalar("SELECT orc_excluir FROM orcamento WHERE id_orcamento = @o", ("@o", orcamento)));
                // The row is selected again before recovering; ClicarLinha waits until the grid
                // lists it.
                ClicarLinha(form, "dgvDatos", "colId", orcamento);
                Responder(() => Campo<ToolStripButton>(form, "tsbRecuperarExcluido").PerformClick(), DialogResult.Yes);
                Assert.Equal(0, Escalar("SELECT orc_excluir FROM orcamento WHERE id_orcamento = @o", ("@o", orcamento)));
            }
        }
    }
}
