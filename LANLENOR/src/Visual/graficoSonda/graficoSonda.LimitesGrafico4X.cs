/*
 * Keeps the chart's 4X view within sensible bounds on each render. The horizontal range is clamped
 * to the whole period plus padding. The vertical range then comes either from an automatic height
 * computed for the visible time span or from clamping the current manual window around the data
 * range. The rule reads and writes state held by the enclosing form through mTela, including a
 * saved manual tick generator that is swapped out while the full height is off screen. Small enums
 * and a value struct for the 4X view are declared alongside.
 */
using ScottPlot;
using ScottPlot.Plottables;
using ScottPlot.Plottables.Interactive;
using ScottPlot.TickGenerators;
using System;
using System.Linq;

namespace LANLENOR.Visual.graficoSonda
{
    public partial class graficoSonda : System.Windows.Forms.Form, LANLENOR.Class.IFormularioTraduzivel
    {
        private sealed partial class RegraLimitesDoGrafico4X : IAxisRule
        {
            public void Apply(RenderPack rp, bool beforeLayout)
            {
                Plot plot = rp.Plot;
                // The time axis is constrained only when the form reports a whole period. The
                // minimum window is capped at the period length, so a short period can still be
                // shown whole.
                if (mTela.PeriodoInteiro4X(out double inicio, out double fim))
                {
                    LimitarComFolga(
                        plot.Axes.Bottom.Range.Min,
                        plot.Axes.Bottom.Range.Max,
                        inicio,
                        fim,
                        Math.Min(fim - inicio, V4X_MENOR_JANELA_DIAS),
                        out double novoMin,
                        out double novoMax);
                    plot.Axes.Bottom.Range.Set(novoMin, novoMax);
                }

                // The negated comparison also skips the height step when the limits are equal or
                // either is NaN, which would otherwise give a zero amplitude and zero tolerance.
                if (!(mTela.mYMax4X > mTela.mYMin4X)) return;

                double amplitude = mTela.mYMax4X - mTela.mYMin4X;
                double alturaMin, alturaMax;
                // Manual clamping is the fallback both when automatic height is off and when
                // AlturaAutomatica4X fails. That call uses the time span that was just set above.
                if (!(mTela.mAlturaAuto4X && mTela.AlturaAutomatica4X(
                    plot.Axes.Bottom.Range.Min, plot.Axes.Bottom.Range.Max,
                    out alturaMin, out alturaMax)))
                {
                    LimitarAlturaManual(
                        plot.Axes.Left.Range.Min, plot.Axes.Left.Range.Max,
                        mTela.mYMin4X, mTela.mYMax4X,
                        out alturaMin, out alturaMax);
                }

                plot.Axes.Left.Range.Set(alturaMin, alturaMax);
                // Tick generators are swapped only in the pass before layout, so tick labels are
                // measured with the generator that will draw them.
                if (beforeLayout)
                {
                    // The view counts as full height when both ends lie within amplitude times
                    // TOLERANCIA_Y_RELATIVA of the data limits.
                    bool inteira = Math.Abs(alturaMin - mTela.mYMin4X) < amplitude * TOLERANCIA_Y_RELATIVA
                        && Math.Abs(alturaMax - mTela.mYMax4X) < amplitude * TOLERANCIA_Y_RELATIVA;
                    TrocarMarcasDaAltura(plot, inteira);
                }
            }

            // Fora da altura inteira, troca as marcas manuais da altura pelas automaticas;
            // devolve as manuais quando a altura inteira volta a aparecer.
            private void TrocarMarcasDaAltura(Plot plot, bool inteira)
            {
                ITickGenerator gerador = plot.Axes.Left.TickGenerator;
                bool manual = gerador is NumericManual;
                // The manual generator is saved in the form's field so it can be put back later.
                // Restoring requires one to have been saved first.
                if (!inteira && manual)
                {
                    mTela.mMarcasAlturaToda4X = gerador;
                    plot.Axes.Left.TickGenerator = new NumericAutomatic();
                }
                else if (inteira && !manual && mTela.mMarcasAlturaToda4X != null)
                {
                    plot.Axes.Left.TickGenerator = mTela.mMarcasAlturaToda4X;
                }
            }

            private static void LimitarAlturaManual(
                double min, double max, double yMin, double yMax,
                out double novoMin, out double novoMax)
            {
                double amplitude = yMax - yMin;
                double alturaJanela = max - min;
                // An empty or NaN window falls back to the whole data range.
                if (alturaJanela <= 0 || double.IsNaN(alturaJanela))
                {
                    novoMin = yMin; novoMax = yMax; return;
                }

                // Height is held between a fraction and a multiple of the data amplitude. The
                // centre is held within four amplitudes beyond either data limit. For example,
                // with data 0..10 a window centred at 110 moves to centre 50 and keeps its clamped
                // height.
                alturaJanela = Math.Max(amplitude * V4X_MENOR_ALTURA_FRACAO,
                    Math.Min(amplitude * V4X_MAIOR_ALTURA_VEZES, alturaJanela));
                double centro = Math.Max(yMin - 4 * amplitude,
                    Math.Min(yMax + 4 * amplitude, (min + max) / 2));
                novoMin = centro - alturaJanela / 2;
                novoMax = centro + alturaJanela / 2;
            }

            private static void LimitarComFolga(
                double min, double max, double inicio, double fim, double menor,
                out double novoMin, out double novoMax)
            {
                double folga = (fim - inicio) * V4X_FOLGA_PERIODO;
                double alturaAtual = max - min;
                // An invalid window, or one at least as wide as the period, shows the whole period
                // padded on each side by V4X_FOLGA_PERIODO times its length.
                if (alturaAtual <= 0 || double.IsNaN(alturaAtual) || alturaAtual >= fim - inicio)
                {
                    novoMin = inicio - folga;
                    novoMax = fim + folga;
                    return;
                }

                // Windows narrower than menor grow symmetrically about their own centre.
                if (alturaAtual < menor)
                {
                    double centro = (min + max) / 2;
                    min = centro - menor / 2; max = centro + menor / 2;
                    alturaAtual = menor;
                }

                // Folga de meia janela em cada lado do periodo.
                double folgaJanela = alturaAtual * 0.5;
                // The bounds passed on are the period widened by half the window, so a zoomed view
                // can scroll that far past either end.
                Limitar(min, max, inicio - folgaJanela, fim + folgaJanela, menor, out novoMin, out novoMax);
            }

            private static void Limitar(
                double min, double max, double inicio, double fim, double menor,
                out double novoMin, out double novoMax)
            {
                double alturaAtual = max - min;
                double alturaPeriodo = fim - inicio;
                // Janela vazia, NaN ou maior que o periodo: mostra o periodo todo.
                if (alturaAtual <= 0 || double.IsNaN(alturaAtual) || alturaAtual >= alturaPeriodo)
                {
                    novoMin = inicio; novoMax = fim; return;
                }

                if (alturaAtual < menor)
                {
                    double centro = (min + max) / 2;
                    min = centro - menor / 2; max = centro + menor / 2;
                    alturaAtual = menor;
                }

                // Clamping shifts the window rather than shrinking it. With bounds 0..10, a window
                // of -3..2 becomes 0..5, and 8..13 becomes 5..10.
                if (min < inicio) { min = inicio; max = inicio + alturaAtual; }
                if (max > fim) { max = fim; min = fim - alturaAtual; }
                novoMin = min; novoMax = max;
            }
        }
        private enum ArrastoGrafico4X
        {
            Nenhum,
            Tempo,
            EscalaAltura,
            EscalaTempo
        }

        /// <summary>
        /// Pairs a timestamp with one numeric value. Being a struct, each assignment copies both
        /// fields.
        /// </summary>
        private struct DetalheCru4X
        {
            public DateTime Horario;
            public double Valor;
        }

        private enum ModoCalor4X
        {
            Desligado,
            MistoLimite,
            MistoMm,
            Individual
        }

        private enum VistaPeca4X
        {
            Tres,
            CorteA,
            CorteB
        }
    }
}
