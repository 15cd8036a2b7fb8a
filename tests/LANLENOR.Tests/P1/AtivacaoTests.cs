/*
 * Checks that an activation key with no matching control record is refused and that nothing is
 * stored. With the session applied, the activation screen opens with an empty grid and is given a
 * random key. Its save button is then clicked while Dialogos answers the message boxes. The test
 * ends by counting the company's ativa_software rows in the main database.
 */
using System;
using System.Windows.Forms;
using LANLENOR.Tests.Infra;
using Npgsql;
using Xunit;

namespace LANLENOR.Tests.P1
{
    public class AtivacaoTests : IClassFixture<SessaoTeste>
    {
        private readonly SessaoTeste mSessao;

        public AtivacaoTests(SessaoTeste sessao) { mSessao = sessao; }

        [Fact]
        public void ChaveDigitadaSemRegistroDeControleERecusadaENadaGrava()
        {
            // The fixture is shared, so the globals are restored here in case another fixture
            // changed them in between.
            mSessao.Aplicar();
            using (var dialogos = new Dialogos())
            {
                // As frmPrincipal.activarProductoToolStripMenuItem_Click opens it.
                using (var tela = new frmAtivaSoftware { ExecuteCellDoubleClick = false })
                {
                    tela.Show();
                    Assert.Equal(0, ((DataGridView)tela.Controls.Find("dgvDatos", true)[0]).RowCount);
                    tela.Controls.Find("txtKeyAtivacao", true)[0].Text = "CHAVE-" + Guid.NewGuid().ToString("N");
                    ToolStripItem guardar = ((ToolStrip)tela.Controls.Find("toolStrip1", true)[0]).Items["tsbGuardar"];

                    guardar.PerformClick();

                    // Waits both for a message and for the save button to be enabled, so the check
                    // runs after the save has finished. Exactly one message, with empty text, is
                    // expected.
                    Assert.True(Dialogos.Esperar(() => dialogos.Textos.Count > 0 && guardar.Enabled));
                    Assert.Equal(new[] { "" }, dialogos.Textos);
                }
            }
            using (var conexao = new NpgsqlConnection(SessaoTeste.ConexaoPrincipal))
            {
                conexao.Open();
                using (var comando = new NpgsqlCommand("SELECT COUNT(*) FROM ativa_software WHERE kas_id_empresa = @empresa", conexao))
                {
                    comando.Parameters.AddWithValue("empresa", (long)mSessao.IdEmpresa);
                    Assert.Equal(0L, Convert.ToInt64(comando.ExecuteScalar()));
                }
            }
        }
    }
}
