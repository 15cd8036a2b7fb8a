/*
 * Builds a CorteEspessura4X in a shown window and feeds it, in order, the first cut of a probe
 * analysis over the STL plate from Peca3DTests (Mostrar) and editable dimension values
 * (MostrarDados). It then edits the wear dimension twice through the control's own Editar, Digitar
 * and Confirmar calls. The AoConfirmar callback records every confirmed text and decides the
 * outcome: a non-null return keeps the editor open, a null return closes it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using LANLENOR.Class;
using Peca3D;
using Xunit;

namespace LANLENOR.Tests.P8
{
    // A cut of the thickness board as the board and the chart's cut view show it (Mostrar, then
    // MostrarDados): its dimensions edited in place. The board itself takes the part with its WPF
    // meshes (MostrarPeca), which can't be loaded here.
    public class CorteEspessuraTests
    {
        [Fact]
        public void CotaEditadaNoCorteVaiParaQuemConfirmaERecusadaFicaAberta()
        {
            var confirmadas = new List<string>();
            using (var estilo = new Estilo4X(1f))
            using (var dica = new ToolTip())
            using (var janela = new Form { ClientSize = new Size(600, 500) })
            {
                // The third argument hands each key back unchanged, so the control's texts are its
                // raw keys.
                var corte = new CorteEspessura4X(estilo, dica, chave => chave)
                {
                    Dock = DockStyle.Fill,
                    AoConfirmar = (cota, texto) => { confirmadas.Add(cota + "=" + texto); return texto == "x" ? "recusado" : null; }
                };
                janela.Controls.Add(corte);
                janela.Show();
                var peca = new Peca();
                peca.Malhas.Add(MalhaStl.Ler(System.Text.Encoding.ASCII.GetBytes(Peca3DTests.Texto())));
                var sonda = new SondaPeca { Id = "S1", Centro = new V3(25, 25, 20), Normal = new V3(0, 0, 1), Raio = 2 };
                peca.Sondas.Add(sonda);
                AnaliseDoPonto analise = AnaliseDoPonto.Calcular(peca, sonda, ParDePlanos.Sonda);

                // The scale is pixels per unit of thickness chosen so the 20 mm thickness fills
                // 0.4 of the drawing height, whatever that height is after docking.
                corte.Mostrar(analise.A, analise.Espessura.Valor, 0.4 * corte.AlturaDoDesenho / analise.Espessura.Valor);
                corte.MostrarDados(new DadosCotas4X { Nominal = 20m, Real = 19.5m, Desgaste = 2m, PodeEditar = true });
                corte.Refresh();
                corte.Editar(CotaEditavel4X.Desgaste);
                Assert.True(corte.Editando);
                // The refused "x" must leave Editando true, so the second Digitar types into the
                // same open editor.
                corte.Digitar("x");
                corte.Confirmar(true);
                Assert.True(corte.Editando);
                corte.Digitar("3");
                corte.Confirmar(true);
                Assert.False(corte.Editando);
                // Both attempts reach the callback, refused one included, each as
                // "dimension=text".
                Assert.Equal(new[] { "Desgaste=x", "Desgaste=3" }, confirmadas);
            }
        }
    }
}
