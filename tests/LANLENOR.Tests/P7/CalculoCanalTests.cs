/*
 * Checks the channel-calculation screen by writing values into its text boxes and reading its
 * result labels, with no database, device or Roteiro involved. Abrir fixes the thread culture and
 * shows the screen, and DigitarExemplo fills in the full example. The second test then changes
 * single boxes on top of that example.
 */
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace LANLENOR.Tests.P7
{
    public class CalculoCanalTests
    {
        private static frmCalculoCanal Abrir()
        {
            // Set before the screen is created, so that "0.5" is read with a decimal point and
            // results are printed with one too.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            var tela = new frmCalculoCanal();
            tela.Show();
            return tela;
        }

        private static void Digitar(frmCalculoCanal tela, string caixa, string texto)
        {
            Tela.Campo<TextBox>(tela, caixa).Text = texto;
        }

        private static string Resultado(frmCalculoCanal tela, string rotulo)
        {
            return Tela.Campo<Label>(tela, rotulo).Text;
        }

        /// <summary>The worked example of the screen's own manual (tab 3), typed in as a user would.</summary>
        private static void DigitarExemplo(frmCalculoCanal tela)
        {
            Digitar(tela, "txtPesoPeca", "3490");
            Digitar(tela, "txtPesoCanal", "2104");
            Digitar(tela, "txtTempoEnchimento", "50");
            Digitar(tela, "txtAlturaQuedaAteFunil", "400");
            Digitar(tela, "txtAlturaQuedaMaxCanal", "750");
            Digitar(tela, "txtLarguraCanalAtaque", "170");
            Digitar(tela, "txtAlturaCanalAtaque", "25");
            Digitar(tela, "txtVelocidadeObjetivoCanalEntrada", "0.5");
        }

        [Fact]
        public void ExemploDoManualDaOsCanaisEODiametroDaDescida()
        {
            using (frmCalculoCanal tela = Abrir())
            {
                DigitarExemplo(tela);

                // The total is part weight plus channel weight: 3490 + 2104 = 5594.
                Assert.Equal("5594.000 kg", Resultado(tela, "lblPesoTotal"));
                // The channel count is shown with two decimals and then rounded up to whole units.
                Assert.Equal("7.52 → 8 un", Resultado(tela, "lblQntCanalEntrada"));
                Assert.Equal("0.470 m/s", Resultado(tela, "lblQntCanalEntradaTeste"));
                Assert.Equal("3.80 m/s", Resultado(tela, "lblVazaoCanalDescida"));
                // Only the leading digits are fixed here, so this check does not depend on later
                // decimals.
                Assert.StartsWith("73.", Resultado(tela, "lblDiametroCanalDescida"));
                Assert.Equal("1 : 8.1", Tela.Campo<Label>(tela, "lblRelacaoChokeAtaques").Text);
            }
        }

        [Fact]
        public void SemTempoUsaKRaizDoPesoEComPecaAcimaDoAtaqueReduzAVelocidade()
        {
            using (frmCalculoCanal tela = Abrir())
            {
                DigitarExemplo(tela);
                // Clearing the box leaves the screen without a filling time, which the next assert
                // expects it to derive from the total weight.
                Digitar(tela, "txtTempoEnchimento", "");
                // t = 1.40 · √5594 = 104.710 s
                Assert.Equal("104.710 s", Resultado(tela, "lblTempoEnchimentoMedio"));

                Digitar(tela, "txtAlturaPecaAcimaAtaque", "600");
                Digitar(tela, "txtAlturaTotalPeca", "800");
                // H.ef = 1.15 − 0.6²/1.6 = 0.925 m → Vcd = 0.80 · √(2·g·0.925) = 3.41 m/s
                Assert.Equal("3.41 m/s", Resultado(tela, "lblVazaoCanalDescida"));
            }
        }
    }
}
