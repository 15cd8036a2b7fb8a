/*
 * Tests the incoterm form. Adding saves the text typed in txtDescricao as the row's inc_sigla.
 * After a saved row is selected and the fields are cleared, Alterar leaves that row's acronym as
 * it was. Both tests count rows by a unique acronym, so rows from earlier runs do not affect the
 * counts.
 */
using System.Windows.Forms;
using LANLENOR.Tests.Infra;
using Xunit;

namespace LANLENOR.Tests.P3
{
    public class IncotermTests : IClassFixture<SessaoTeste>
    {
        /// <summary>
        /// Applies the shared session before each test, as the other P3 suites do.
        /// </summary>
        public IncotermTests(SessaoTeste sessao) { sessao.Aplicar(); }

        [Fact]
        public void AdicionaIncotermPeloMenuDoSistema()
        {
            using (var tela = new Tela())
            {
                var form = new frmIncoterm();
                form.Show();
                Tela.Processar();
                string sigla = Tela.Unico("X");
                Tela.Campo<TextBox>(form, "txtDescricao").Text = sigla;
                Tela.Campo<TextBox>(form, "txtUnidade").Text = "TESTE";
                tela.Responder(DialogResult.Yes);
                Tela.Campo<ToolStripButton>(form, "tsbAdicinar").PerformClick();
                Assert.Equal(1L, Tela.Escalar("SELECT COUNT(*) FROM incoterm WHERE inc_sigla = @s", ("@s", sigla)));
            }
        }

        [Fact]
        public void ComOsCamposLimposAlterarNaoMudaOIncotermEscolhidoAntes()
        {
            string sigla = Tela.Unico("ANTES");
            using (var tela = new Tela())
            {
                var form = new frmIncoterm();
                form.Show();
                Tela.Processar();
                Tela.Campo<TextBox>(form, "txtDescricao").Text = sigla;
                tela.Responder(DialogResult.Yes);
                Tela.Campo<ToolStripButton>(form, "tsbAdicinar").PerformClick();
                // The grid's Incoterm column holds the acronym, compared as a string.
                Tela.ClicarLinha(Tela.Campo<DataGridView>(form, "dgvDatos"), r => System.Convert.ToString(r.Cells["Incoterm"].Value) == sigla);
                Tela.Campo<ToolStripButton>(form, "tsbClearUpload").PerformClick();
                Tela.Campo<TextBox>(form, "txtDescricao").Text = Tela.Unico("DIGITADO");
                tela.Responder(DialogResult.Yes);
                Tela.Campo<ToolStripButton>(form, "tsbAlterar").PerformClick();
                // Still exactly one row with the first acronym, so the cleared Alterar did not
                // rename the row selected earlier.
                Assert.Equal(1L, Tela.Escalar("SELECT COUNT(*) FROM incoterm WHERE inc_sigla = @s", ("@s", sigla)));
            }
        }
    }
}
