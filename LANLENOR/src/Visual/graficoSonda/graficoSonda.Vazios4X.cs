/*
 * Draws one probe's time series on a ScottPlot chart, with gaps in the readings found by per-user
 * rules, and loads and saves those rules in PostgreSQL. DesenharSerie4X splits the visible index
 * range into groups wherever two readings lie farther apart than the rule allows. It hatches the
 * gaps and draws each group as a line, a min–max band with a median, or an isolated marker. It
 * then adds the probe's limit line and a label on the widest visible gap. Rules are read once by a
 * background task that AplicarRegrasCarregadas4X waits on, then kept in mRegraGeral4X and
 * mRegrasSonda4X, and changes are upserted in a background transaction. The limit labels sit in
 * mTextosNaBorda4X so ReposicionarTextosNaBorda4X can pin them to the left axis edge after pan or
 * zoom.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Threading.Tasks;
using Npgsql;
using Peca3D;
using LANLENOR.BD;
using LANLENOR.Class;
using ScottPlot;
using ScottPlot.Colormaps;
using ScottPlot.Plottables;
using ScottPlot.WinForms;
namespace LANLENOR.Visual.graficoSonda
{
    public partial class graficoSonda : Form, LANLENOR.Class.IFormularioTraduzivel
    {
        /// <summary>
        /// Picks a label format from mSpanVisivel4X: up to 0.01 it shows seconds; up to 2 it shows
        /// hours and minutes, with an exact midnight shown in the day format instead; up to 120 it
        /// uses the day format; above that the month format.
        /// </summary>
        private string FormatarHora4X(DateTime horario)
        {
            if (mSpanVisivel4X <= 0.01)
            {
                return horario.ToString("HH:mm:ss", System.Globalization.CultureInfo.CurrentCulture);
            }
            if (mSpanVisivel4X <= 2d)
            {
                return horario.TimeOfDay == TimeSpan.Zero
                    ? horario.ToString(Texto4X("formatoDia"), System.Globalization.CultureInfo.CurrentCulture)
                    : horario.ToString("HH:mm", System.Globalization.CultureInfo.CurrentCulture);
            }
            return horario.ToString(mSpanVisivel4X <= 120d
                ? Texto4X("formatoDia")
                : Texto4X("formatoMes"), System.Globalization.CultureInfo.CurrentCulture);
        }
        /// <summary>
        /// Builds every plottable for one probe; x values are in days, as the division by 86400 and
        /// TimeSpan.FromDays below show.
        /// </summary>
        private void DesenharSerie4X(ScottPlot.Plot plot, LinhaSonda4X linha, double xMin, double xMax, double larguraPx, double alturaPx, System.Drawing.Color fundo)
        {
            // The negated comparison also returns when either bound is NaN, not only when the
            // range is empty or reversed.
            if (linha == null || !SerieDaSonda4X(linha.IdSonda, out var xs, out var ys) || !(xMax > xMin))
            {
                return;
            }

            // Takes 62 px off the width (52 + 10) but keeps at least 50 px, so unidadesPorPx stays
            // finite and positive.
            larguraPx = Math.Max(50d, larguraPx - 52d - 10d);
            // Example: a 1-day view over 1000 usable px gives 0.001 day, about 86 s, per pixel.
            double unidadesPorPx = (xMax - xMin) / larguraPx;
            // Converts the rule from seconds to days to match xs; for example, 1200 s gives about
            // 0.0139 day.
            double limiteDiasRegra = RegraVazioSegundos4X(linha.IdSonda) / 86400d;

            bool eliminar = EliminarVazios4X(linha.IdSonda);
            // Widens the scanned range by one full view width on each side, so lines that run past
            // the edges are still drawn and shown when panning.
            double xMargem = xMax - xMin;
            // Steps one index before the first x at or after the widened start, but never before
            // the index PrimeiroHorarioValido4X returns.
            int inicio = Math.Max(PrimeiroHorarioValido4X(xs), IndiceAPartirDe4X(xs, xMin - xMargem) - 1);
            int fim = Math.Min(xs.Length - 1, IndiceAPartirDe4X(xs, xMax + xMargem));
            // Also covers an xs whose widened range holds no readings, and a first valid index
            // past the end.
            if (inicio > fim || inicio >= xs.Length)
            {
                return;
            }

            // grupos holds inclusive [start, end] index pairs with no gap inside; hachuras holds
            // the merged gap spans in x units; maiorVazio is the gap with the widest visible part.
            var grupos = new List<int[]>();
            var hachuras = new List<double[]>();
            double[] maiorVazio = null;
            int primeiroGrupo = inicio;

            // When elimination is on, nothing splits, so the whole range becomes one group and no
            // hatch or gap label is made.
            for (int i = inicio; i < fim; i++)
            {
                // A gap must be strictly longer than the rule; readings exactly at the limit stay
                // joined.
                if (eliminar || !(xs[i + 1] - xs[i] > limiteDiasRegra))
                {
                    continue;
                }

                grupos.Add(new[] { primeiroGrupo, i });
                AcrescentarVazio4X(hachuras, xs[i], xs[i + 1], unidadesPorPx);
                // The strict comparison keeps the earlier gap on a tie, and a gap wholly
                // off-screen scores 0.
                if (maiorVazio == null || VisivelEm4X(xs[i], xs[i + 1], xMin, xMax) > VisivelEm4X(maiorVazio[0], maiorVazio[1], xMin, xMax))
                {
                    maiorVazio = new[] { xs[i], xs[i + 1] };
                }
                primeiroGrupo = i + 1;
            }
            // Closes the last run at fim, so there is at least one group even when no gap was
            // found.
            grupos.Add(new[] { primeiroGrupo, fim });

            // Hatches are added before the lines so they render beneath them; disabling autoscale
            // keeps a long gap from stretching the axes.
            foreach (var span in hachuras)
            {
                var faixa = plot.Add.HorizontalSpan(span[0], span[1]);
                faixa.FillStyle.Color = Cor4X(fundo);
                faixa.FillStyle.Hatch = new ScottPlot.Hatches.Striped();
                faixa.FillStyle.HatchColor = Cor4X(V4X_COR_HACHURA);
                faixa.LineWidth = 0f;
                faixa.EnableAutoscale = false;
            }

            // Companion series are added after the hatches and before this probe's own lines,
            // which sets their stacking order.
            DesenharCompanheiras4X(plot, linha, xMin, xMax, larguraPx);

            var xsLinha = new List<double>();
            var ysLinha = new List<double>();
            var xsMediana = new List<double>();

            // Each group is drawn one of three ways: a lone point, a dense band with median, or a
            // plain line.
            foreach (var grupo in grupos)
            {
                int a = grupo[0];
                int b = grupo[1];

                // Single readings are gathered and drawn together as one marker scatter below;
                // ys[b] equals ys[a] here.
                if (a == b)
                {
                    xsLinha.Add(xs[a]);
                    ysLinha.Add(ys[b]);
                    continue;
                }

                // porPixel is the group's width in pixels, at least 1. Example: 600 points over
                // 200 px gives 3 points per pixel, above 2, so a band is drawn in 3-px buckets;
                // 100 points over 200 px gives 0.5, so a plain line is drawn.
                double porPixel = Math.Max(1d, (xs[b] - xs[a]) / unidadesPorPx);
                int pontos = b - a + 1;

                if (pontos / porPixel > 2d)
                {
                    // xsMediana is passed only as a reusable buffer that the callee clears for
                    // each bucket.
                    DesenharFaixaEMediana4X(plot, xs, ys, a, b, unidadesPorPx * 3d, xsMediana);
                    continue;
                }

                var grupoX = new double[pontos];
                var grupoY = new double[pontos];
                Array.Copy(xs, a, grupoX, 0, pontos);
                Array.Copy(ys, a, grupoY, 0, pontos);
                var linhaGrupo = plot.Add.ScatterLine(grupoX, grupoY, Cor4X(V4X_COR_LINHA));
                linhaGrupo.LineWidth = 1.5f;
                // Markers appear only when each point has at least 8 px of room; for example, 10
                // points across 100 px gives 10 px each.
                linhaGrupo.MarkerSize = porPixel / pontos >= 8d ? 4f : 0f;
                linhaGrupo.MarkerColor = Cor4X(V4X_COR_LINHA);
            }

            if (xsLinha.Count > 0)
            {
                var marcadores = plot.Add.Scatter(xsLinha.ToArray(), ysLinha.ToArray(), Cor4X(V4X_COR_LINHA));
                marcadores.LineWidth = 0f;
                // Isolated points per pixel across their own spread, with that spread clamped to
                // between 1 px and the plot width. Example: 20 points over 40 px gives 0.5, above
                // 0.25, so the smaller 3-px markers are used.
                double porPixelGeral = xsLinha.Count / Math.Max(1d, Math.Min(larguraPx, (xsLinha[xsLinha.Count - 1] - xsLinha[0]) / unidadesPorPx));
                marcadores.MarkerSize = porPixelGeral > 0.25d ? 3 : 5;
            }

            // The limit label is recorded so it can be moved back to the left edge when the x
            // range changes.
            var limite4X = DesenharLimite4X(plot, linha, xMin, alturaPx);
            if (limite4X != null)
            {
                mTextosNaBorda4X.Add(limite4X);
            }
            // Added last so the gap label sits above the lines and hatches.
            DesenharTextoDoVazio4X(plot, maiorVazio, xMin, xMax, unidadesPorPx, alturaPx, fundo);
        }

        /// <summary>
        /// Drops texts no longer in the plot, for example after it was cleared, and moves the rest
        /// to the current left axis limit, keeping their y.
        /// </summary>
        private void ReposicionarTextosNaBorda4X(ScottPlot.Plot plot)
        {
            if (mTextosNaBorda4X.Count == 0)
            {
                return;
            }

            double xMin = plot.Axes.Bottom.Min;
            mTextosNaBorda4X.RemoveAll(t => !plot.PlottableList.Contains(t));
            foreach (var texto in mTextosNaBorda4X)
            {
                texto.Location = new ScottPlot.Coordinates(xMin, texto.Location.Y);
            }
        }
        /// <summary>
        /// Length of the overlap of [de, ate] with the view, 0 if they don't meet. Example: a gap
        /// 2..5 in a view 4..10 gives 1.
        /// </summary>
        private static double VisivelEm4X(double de, double ate, double xMin, double xMax)
        {
            return Math.Max(0d, Math.Min(ate, xMax) - Math.Max(de, xMin));
        }

        // Dois vazios quase contínuos são a mesma mancha.
        private static void AcrescentarVazio4X(List<double[]> vazios, double de, double ate, double unidadesPorPx)
        {
            // Depends on gaps arriving in increasing x order. Example: at 0.001 per px, a previous
            // span ending at 1.000 and a new gap starting at 1.0015 are within 0.002, so the
            // previous span is stretched to the new end.
            if (vazios.Count > 0)
            {
                var anterior = vazios[vazios.Count - 1];
                if (de - anterior[1] <= unidadesPorPx * 2d)
                {
                    anterior[1] = ate;
                    return;
                }
            }
            vazios.Add(new[] { de, ate });
        }
        /// <summary>
        /// Cuts indices a..b into buckets of larguraFaixa starting at each bucket's first x. For
        /// each bucket it records the mean x, the min, the max and the median of the non-NaN y
        /// values, then draws a translucent min–max band and a median line.
        /// </summary>
        private static void DesenharFaixaEMediana4X(Plot plot, double[] xs, double[] ys, int a, int b, double larguraFaixa, List<double> valores)
        {
            var xsMediana = new List<double>();
            var minimos = new List<double>();
            var maximos = new List<double>();
            var medianas = new List<double>();

            for (int i = a; i <= b;)
            {
                double limite = xs[i] + larguraFaixa;
                valores.Clear();
                double somaX = 0d;
                int j = i;
                // The j == i clause makes each bucket take at least one index, so the outer loop
                // always advances.
                while (j <= b && (xs[j] < limite || j == i))
                {
                    // NaN readings are left out of the statistics, but their x still counts toward
                    // the bucket's mean x.
                    if (!double.IsNaN(ys[j]))
                    {
                        valores.Add(ys[j]);
                    }
                    somaX += xs[j];
                    j++;
                }

                // A bucket holding only NaN values adds no column, so the band and median join
                // straight across it.
                if (valores.Count > 0)
                {
                    valores.Sort();
                    xsMediana.Add(somaX / (j - i));
                    minimos.Add(valores[0]);
                    maximos.Add(valores[valores.Count - 1]);
                    // Example: sorted values [1, 3, 7, 9] give (3 + 7) / 2 = 5, and [1, 3, 7] give
                    // 3.
                    medianas.Add(valores.Count % 2 == 1
                        ? valores[valores.Count / 2]
                        : (valores[valores.Count / 2 - 1] + valores[valores.Count / 2]) / 2d);
                }
                i = j;
            }

            if (xsMediana.Count == 0)
            {
                return;
            }

            var colunas = xsMediana.ToArray();
            // A fill needs at least two columns; with a single column only the median is drawn, as
            // a 5-px marker.
            if (colunas.Length >= 2)
            {
                var faixa = plot.Add.FillY(colunas, minimos.ToArray(), maximos.ToArray());
                faixa.FillStyle.Color = Cor4X(V4X_COR_LINHA, 0.16);
                faixa.LineWidth = 0f;
                faixa.MarkerSize = 0f;
            }

            var mediana = plot.Add.ScatterLine(colunas, medianas.ToArray(), Cor4X(V4X_COR_LINHA));
            mediana.LineWidth = 1.5f;
            mediana.MarkerSize = colunas.Length == 1 ? 5f : 0f;
        }

        /// <summary>
        /// Returns null when the probe has no limit. Otherwise it adds a dashed horizontal line and
        /// a label at the left edge, and returns the label for repositioning.
        /// </summary>
        private ScottPlot.Plottables.Text DesenharLimite4X(Plot plot, LinhaSonda4X linha, double xMin, double alturaPx)
        {
            if (!linha.LimiteMm.HasValue)
            {
                return null;
            }

            double mm = linha.LimiteMm.Value;
            var linhaH = plot.Add.HorizontalLine(mm, 1.5f, Cor4X(V4X_COR_LIMITE), LinePattern.Dashed);
            // With autoscale off, a limit far from the data does not pull the y axis out to it.
            linhaH.EnableAutoscale = false;
            linhaH.ExcludeFromLegend = true;
            // Up to two decimals in the current culture; for example, 12.5 prints as "12.5" or
            // "12,5".
            string mmTexto = mm.ToString("0.##", System.Globalization.CultureInfo.CurrentCulture);
            // On tall plots the longer label with "mm" is used. Below 220 px
            // the short one is used.
            string texto = alturaPx >= 220d
                ? Texto4X("limiteGraficoMm", new object[] { mmTexto })
                : Texto4X("limiteGrafico", new object[] { mmTexto });
            var rotulo = plot.Add.Text(texto, xMin, mm);
            rotulo.LabelAlignment = Alignment.LowerLeft;
            rotulo.LabelFontName = FonteDoTexto4X(texto);
            rotulo.LabelFontSize = 11f;
            rotulo.LabelFontColor = Cor4X(V4X_COR_LIMITE);
            // The opaque background keeps the dashed line from running through the text.
            rotulo.LabelBackgroundColor = Cor4X(Tema4X.Fundo);
            rotulo.LabelPadding = 3f;
            rotulo.LabelOffsetX = 4f;
            rotulo.LabelOffsetY = -2f;
            return rotulo;
        }

        /// <summary>
        /// Labels the gap at the centre of its visible part. It tries the text with the duration
        /// first, falls back to the short text, and draws nothing if even that is wider than the
        /// visible gap.
        /// </summary>
        private void DesenharTextoDoVazio4X(Plot plot, double[] vazio, double xMin, double xMax, double unidadesPorPx, double alturaPx, System.Drawing.Color fundo)
        {
            if (vazio == null)
            {
                return;
            }

            double dentroInicio = Math.Max(vazio[0], xMin);
            double dentroFim = Math.Min(vazio[1], xMax);
            // Example: 0.05 day visible at 0.001 day per px gives 50 px of room.
            double visibilidadePx = (dentroFim - dentroInicio) / unidadesPorPx;

            var largura = new[] { dentroInicio, dentroFim };
            // The duration comes from the whole gap, not only its visible part.
            string texto = Texto4X("semLeituraDuracao", new object[] { DuracaoTexto4X(TimeSpan.FromDays(vazio[1] - vazio[0])) });
            // Example: a 20-character text is estimated at 20 × 6.5 + 28 = 158 px, more than 50,
            // so the short text is tried.
            if (LarguraEstimada4X(texto) > visibilidadePx)
            {
                texto = Texto4X("semLeitura");
                if (LarguraEstimada4X(texto) > visibilidadePx)
                {
                    return;
                }
            }

            // Places the label at 45% of the way from mYMin4X to mYMax4X on tall plots and at 55%
            // on short ones.
            double y = mYMin4X + (mYMax4X - mYMin4X) * (alturaPx >= 220d ? 0.45 : 0.55);
            var rotulo = plot.Add.Text(texto, (largura[0] + largura[1]) / 2d, y);
            rotulo.LabelAlignment = Alignment.MiddleCenter;
            rotulo.LabelFontName = FonteDoTexto4X(texto);
            rotulo.LabelFontSize = 11f;
            rotulo.LabelFontColor = Cor4X(Tema4X.Texto2);
            rotulo.LabelBackgroundColor = Cor4X(Tema4X.Fundo);
            rotulo.LabelBorderColor = Cor4X(Tema4X.Borda);
            rotulo.LabelBorderWidth = 1f;
            rotulo.LabelBorderRadius = 10f;
            rotulo.LabelPadding = 5f;
        }

        /// <summary>
        /// Returns a font for the first character found in a listed Unicode block: Devanagari gives
        /// Nirmala UI; Hangul syllables or Jamo give Malgun Gothic; Hiragana or Katakana give Yu
        /// Gothic UI; CJK ideographs give Yu Gothic UI under a Japanese UI culture, else Microsoft
        /// YaHei UI. Anything else, including null, gives Segoe UI.
        /// </summary>
        private static string FonteDoTexto4X(string texto)
        {
            string valor = texto ?? string.Empty;
            for (int i = 0; i < valor.Length; i++)
            {
                char caractere = valor[i];
                if (caractere >= 0x900 && caractere <= 0x97F)
                {
                    return "Nirmala UI";
                }
                if ((caractere >= 0xAC00 && caractere <= 0xD7AF) || (caractere >= 0x1100 && caractere <= 0x11FF) || (caractere >= 0x3130 && caractere <= 0x318F))
                {
                    return "Malgun Gothic";
                }
                if (caractere >= 0x3040 && caractere <= 0x30FF)
                {
                    return "Yu Gothic UI";
                }
                if (caractere >= 0x4E00 && caractere <= 0x9FFF)
                {
                    return string.Equals(CultureInfo.CurrentUICulture.TwoLetterISOLanguageName, "ja", StringComparison.Ordinal)
                        ? "Yu Gothic UI"
                        : "Microsoft YaHei UI";
                }
            }
            return "Segoe UI";
        }

        /// <summary>
        /// A fixed 6.5 px per character plus 28 px of padding, whatever the font; null counts as
        /// 28.
        /// </summary>
        private static double LarguraEstimada4X(string texto)
        {
            return (texto == null ? 0 : texto.Length) * 6.5d + 28d;
        }
        /// <summary>
        /// Example: 1.5 days gives days 1, hours 12; 90 minutes gives hours 1, minutes 30; 20
        /// seconds rounds to 0 minutes and is raised to 1.
        /// </summary>
        private static string DuracaoTexto4X(TimeSpan duracao)
        {
            if (duracao.TotalDays >= 1d)
            {
                return Texto4X("duracaoDias", new object[] { (int)duracao.TotalDays, duracao.Hours });
            }
            if (duracao.TotalHours >= 1d)
            {
                return Texto4X("duracaoHoras", new object[] { (int)duracao.TotalHours, duracao.Minutes });
            }
            return Texto4X("duracaoMinutos", new object[] { Math.Max(1, (int)Math.Round(duracao.TotalMinutes)) });
        }

        // Primeiro indice de xs que nao fica antes de valor.
        private static int IndiceAPartirDe4X(double[] xs, double valor)
        {
            // xs must be sorted ascending. A negative result is the complement of the first larger
            // index; for example, 2.5 in {1, 2, 2, 3} gives 3, and a value past the end gives
            // xs.Length.
            int indice = Array.BinarySearch(xs, valor);
            if (indice < 0)
            {
                return ~indice;
            }
            // On an exact match the search may land on any equal element, so this steps back to
            // the first; 2 in {1, 2, 2, 3} gives 1.
            while (indice > 0 && xs[indice - 1] == valor)
            {
                indice--;
            }
            return indice;
        }
        // Sem regra geral, o limite e de 20 minutos.
        private int LimiteGeralSegundos4X()
        {
            return mRegraGeral4X != null ? mRegraGeral4X.LimiteSegundos : V4X_REGRA_VAZIO_PADRAO_SEGUNDOS;
        }
        /// <summary>
        /// Returns null for a null or empty id or when no per-probe rule is loaded.
        /// </summary>
        private RegraVazio4X RegraDaSonda4X(string idSonda)
        {
            return !string.IsNullOrEmpty(idSonda) && mRegrasSonda4X.TryGetValue(idSonda, out var regra) ? regra : null;
        }
        /// <summary>
        /// A probe's own limit counts only when UsaPropria is set; a rule that only sets Eliminar
        /// still uses the general limit.
        /// </summary>
        private int RegraVazioSegundos4X(string idSonda)
        {
            var regra = RegraDaSonda4X(idSonda);
            return regra != null && regra.UsaPropria ? regra.LimiteSegundos : LimiteGeralSegundos4X();
        }
        private bool EliminarVazios4X(string idSonda)
        {
            var propria = RegraDaSonda4X(idSonda);
            // Elimination is OR-ed: a general rule that eliminates gaps applies to every probe,
            // whatever its own rule says.
            return (mRegraGeral4X != null && mRegraGeral4X.Eliminar) || (propria != null && propria.Eliminar);
        }
        private bool TemRegraPropria4X(string idSonda)
        {
            var regra = RegraDaSonda4X(idSonda);
            // Counts a rule as the probe's own when it sets either its own limit or elimination;
            // this drives the highlighted clock icon.
            return regra != null && (regra.UsaPropria || regra.Eliminar);
        }
        private string TextoRegraDaLinha4X(string idSonda)
        {
            var regra = RegraDaSonda4X(idSonda);
            if (regra == null)
            {
                return null;
            }
            // Elimination takes precedence over a custom limit in the text.
            if (regra.Eliminar)
            {
                return Texto4X("vaziosEliminados");
            }
            if (!regra.UsaPropria)
            {
                return null;
            }
            return Texto4X("vazioAPartirDe", new object[] { MinutosSegundos4X(regra.LimiteSegundos) });
        }
        /// <summary>
        /// Example: 1200 gives "20:00" and 75 gives "1:15".
        /// </summary>
        internal static string MinutosSegundos4X(int segundos)
        {
            return (segundos / 60).ToString(CultureInfo.InvariantCulture)
                + ":" + (segundos % 60).ToString("00", CultureInfo.InvariantCulture);
        }
        /// <summary>
        /// Accepts "m" or "m:s", with ',' or '.' also taken as the separator; NumberStyles.None
        /// rejects signs and spaces inside a part.
        /// </summary>
        internal static bool LerMinutosSegundos4X(string texto, out int segundos)
        {
            segundos = 0;
            string valor = (texto ?? string.Empty).Trim().Replace(',', ':').Replace('.', ':');
            if (valor.Length == 0)
            {
                return false;
            }

            string[] partes = valor.Split(':');
            if (partes.Length > 2 || !int.TryParse(partes[0], NumberStyles.None, CultureInfo.InvariantCulture, out int minutos))
            {
                return false;
            }
            int resto = 0;
            if (partes.Length == 2 && (!int.TryParse(partes[1], NumberStyles.None, CultureInfo.InvariantCulture, out resto) || resto > 59 || partes[1].Length > 2))
            {
                return false;
            }
            // One seconds digit is read as tens, so "1:5" and "1.5" both give 1 min 50 s = 110 s;
            // "1:05" gives 65 s.
            if (partes.Length == 2 && partes[1].Length == 1)
            {
                resto *= 10;
            }

            segundos = minutos * 60 + resto;
            // Zero, as from "0" or "0:00", is rejected, as is anything above V4X_SEGUNDOS_MAXIMO.
            return segundos > 0 && segundos <= V4X_SEGUNDOS_MAXIMO;
        }
        /// <summary>
        /// Rules are stored per company and per user; these read the logged-in ids from the global
        /// state.
        /// </summary>
        private static int EmpresaRegras4X()
        {
            return gv.GlobalVariables.id_empresaUsuarioLogado;
        }

        private static int UsuarioRegras4X()
        {
            return gv.GlobalVariables.idUsuarioLogado;
        }
        /// <summary>
        /// Starts the rule load at most once, because the stored task is never reset here. The ids
        /// are read on the calling thread before the task runs. The result tuple is (table exists,
        /// general rule, per-probe rules); any failure is logged and yields false with an empty
        /// map, and the connection is closed in every case.
        /// </summary>
        private void IniciarCargaRegras4X()
        {
            if (mCargaRegras4X != null)
            {
                return;
            }
            int empresa = EmpresaRegras4X();
            int usuario = UsuarioRegras4X();
            mCargaRegras4X = Task.Run<Tuple<bool, RegraVazio4X, Dictionary<string, RegraVazio4X>>>(() =>
            {
                ConexionNpgsqlPostgreSQL conexao = null;
                try
                {
                    conexao = new ConexionNpgsqlPostgreSQL();
                    var conn = conexao.getConexionPostgreSQL();
                    bool existe = TabelaRegrasExiste4X(conn, null);
                    if (!existe)
                    {
                        return Tuple.Create(false, (RegraVazio4X)null, new Dictionary<string, RegraVazio4X>(StringComparer.Ordinal));
                    }
                    RegraVazio4X geral;
                    Dictionary<string, RegraVazio4X> porSonda = LerRegrasDoBanco4X(conn, null, empresa, usuario, out geral);
                    return Tuple.Create(true, geral, porSonda);
                }
                catch (Exception ex)
                {
                    LANLENOR.Class.ErroHelper.Registrar(ex, "graficoSonda.IniciarCargaRegras4X");
                    return Tuple.Create(false, (RegraVazio4X)null, new Dictionary<string, RegraVazio4X>(StringComparer.Ordinal));
                }
                finally
                {
                    if (conexao != null)
                    {
                        conexao.closeConexionPostgreSQL();
                    }
                }
            });
        }
        /// <summary>
        /// Blocks the caller for up to 3 s. On timeout it returns false and leaves the current
        /// rules untouched, and a later call can still pick up the finished task.
        /// </summary>
        private bool AplicarRegrasCarregadas4X()
        {
            if (mCargaRegras4X == null)
            {
                return false;
            }
            try
            {
                if (!mCargaRegras4X.Wait(3000))
                {
                    return false;
                }
                var resultado = mCargaRegras4X.Result;
                // mTabelaRegras4X gates later saves, so a failed or missing table also turns off
                // writing.
                mTabelaRegras4X = resultado.Item1;
                mRegraGeral4X = resultado.Item2;
                // Refills the existing dictionary instead of replacing it, so any code holding
                // mRegrasSonda4X sees the new rules.
                mRegrasSonda4X.Clear();
                foreach (var par in resultado.Item3)
                {
                    mRegrasSonda4X[par.Key] = par.Value;
                }
                // True only when at least one rule was actually loaded.
                return mRegraGeral4X != null || mRegrasSonda4X.Count > 0;
            }
            catch (Exception ex)
            {
                LANLENOR.Class.ErroHelper.Registrar(ex, "graficoSonda.AplicarRegrasCarregadas4X");
                return false;
            }
        }

        internal static bool TabelaRegrasExiste4X(NpgsqlConnection conn, NpgsqlTransaction transacao)
        {
            // to_regclass yields NULL for a missing relation, so this checks for the table without
            // raising an error.
            using (var cmd = new NpgsqlCommand("SELECT to_regclass('public.grafico_regra_vazio') IS NOT NULL", conn, transacao))
            {
                return Convert.ToBoolean(cmd.ExecuteScalar(), System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// A row whose probe id is null or empty becomes the general rule, and the last such row
        /// read wins; per-probe rows are keyed by ordinal id, and duplicates overwrite.
        /// </summary>
        internal static Dictionary<string, RegraVazio4X> LerRegrasDoBanco4X(NpgsqlConnection conn, NpgsqlTransaction transacao, int empresa, int usuario, out RegraVazio4X geral)
        {
            geral = null;
            var porSonda = new Dictionary<string, RegraVazio4X>(StringComparer.Ordinal);
            const string sql = @"SELECT grv_id_sonda, grv_usa_propria, grv_limite_segundos, grv_eliminar_vazios
                                   FROM grafico_regra_vazio
                                  WHERE grv_id_empresa = @empresa AND grv_id_usuario = @usuario";
            using (var cmd = new NpgsqlCommand(sql, conn, transacao))
            {
                cmd.Parameters.AddWithValue("@empresa", empresa);
                cmd.Parameters.AddWithValue("@usuario", usuario);
                using (var leitura = cmd.ExecuteReader())
                {
                    while (leitura.Read())
                    {
                        var regra = new RegraVazio4X();
                        bool ehGeral = leitura.IsDBNull(0) || leitura.GetString(0).Length == 0;
                        regra.UsaPropria = leitura.GetBoolean(1);
                        regra.LimiteSegundos = leitura.GetInt32(2);
                        regra.Eliminar = leitura.GetBoolean(3);
                        if (ehGeral)
                        {
                            geral = regra;
                        }
                        else
                        {
                            porSonda[leitura.GetString(0)] = regra;
                        }
                    }
                }
            }
            return porSonda;
        }

        internal static void GravarRegrasNoBanco4X(NpgsqlConnection conn, NpgsqlTransaction transacao, int empresa, int usuario, IEnumerable<KeyValuePair<string, RegraVazio4X>> regras)
        {
            // Upsert: the conflict target uses coalesce(grv_id_sonda, '') so the general rule,
            // stored as NULL, is unique per company and user. PostgreSQL needs a unique index on
            // exactly these columns and that expression for this to work.
            const string sql = @"INSERT INTO grafico_regra_vazio (grv_id_empresa, grv_id_usuario, grv_id_sonda, grv_usa_propria, grv_limite_segundos, grv_eliminar_vazios, grv_alterado_em)
                                 VALUES (@empresa, @usuario, @sonda, @propria, @limite, @eliminar, now())
                                 ON CONFLICT (grv_id_empresa, grv_id_usuario, (coalesce(grv_id_sonda, '')))
                                 DO UPDATE SET grv_usa_propria = EXCLUDED.grv_usa_propria, grv_limite_segundos = EXCLUDED.grv_limite_segundos,
                                               grv_eliminar_vazios = EXCLUDED.grv_eliminar_vazios, grv_alterado_em = now()";
            foreach (var item in regras)
            {
                var regra = item.Value;
                using (var cmd = new NpgsqlCommand(sql, conn, transacao))
                {
                    cmd.Parameters.AddWithValue("@empresa", empresa);
                    cmd.Parameters.AddWithValue("@usuario", usuario);
                    // An empty or null key is written as NULL, matching how LerRegrasDoBanco4X
                    // recognises the general rule.
                    cmd.Parameters.Add(new NpgsqlParameter("@sonda", NpgsqlTypes.NpgsqlDbType.Text)
                    {
                        Value = string.IsNullOrEmpty(item.Key) ? (object)DBNull.Value : item.Key
                    });
                    cmd.Parameters.AddWithValue("@propria", regra.UsaPropria);
                    // Clamps the stored limit to between 1 and V4X_SEGUNDOS_MAXIMO seconds.
                    cmd.Parameters.AddWithValue("@limite", Math.Max(1, Math.Min(V4X_SEGUNDOS_MAXIMO, regra.LimiteSegundos)));
                    cmd.Parameters.AddWithValue("@eliminar", regra.Eliminar);
                    cmd.ExecuteNonQuery();
                }
            }
        }
        /// <summary>
        /// Does nothing when the rules table was not found at load or the list is empty. Each rule
        /// is replaced by its Copia() result before the task starts, and the write runs
        /// fire-and-forget in a single transaction.
        /// </summary>
        private void GravarRegrasEmSegundoPlano4X(List<KeyValuePair<string, RegraVazio4X>> regras)
        {
            if (!mTabelaRegras4X || regras == null || regras.Count == 0)
            {
                return;
            }
            int empresa = EmpresaRegras4X();
            int usuario = UsuarioRegras4X();
            var copia = regras.Select(r => new KeyValuePair<string, RegraVazio4X>(r.Key, r.Value.Copia())).ToList();
            Task.Run(() =>
            {
                ConexionNpgsqlPostgreSQL conexao = null;
                NpgsqlTransaction transacao = null;
                try
                {
                    conexao = new ConexionNpgsqlPostgreSQL();
                    var conn = conexao.getConexionPostgreSQL();
                    transacao = conn.BeginTransaction();
                    GravarRegrasNoBanco4X(conn, transacao, empresa, usuario, copia);
                    transacao.Commit();
                    // Cleared after commit so the catch block never tries to roll back a committed
                    // transaction.
                    transacao = null;
                }
                catch (Exception ex)
                {
                    LANLENOR.Class.ErroHelper.Registrar(ex, "graficoSonda.GravarRegrasEmSegundoPlano4X");
                    if (transacao != null)
                    {
                        try { transacao.Rollback(); }
                        catch (Exception exVolta) { LANLENOR.Class.ErroHelper.Registrar(exVolta, "graficoSonda.GravarRegrasEmSegundoPlano4X.volta"); }
                    }
                }
                finally
                {
                    if (conexao != null)
                    {
                        conexao.closeConexionPostgreSQL();
                    }
                }
            });
        }

        /// <summary>
        /// Redraws the line list and replots, keeping the zoom, before the rules are saved, so the
        /// screen updates without waiting for the database.
        /// </summary>
        private void AoMudarRegras4X(List<KeyValuePair<string, RegraVazio4X>> gravar)
        {
            RedesenharLinhas4X();
            if (TemCacheParaReplotar())
            {
                ReplotarAdaptativoPreservandoZoom();
            }
            GravarRegrasEmSegundoPlano4X(gravar);
        }
        /// <summary>
        /// Draws the rule clock in a scaled 24-px box centred on centroY. It highlights the box
        /// with a rounded background and accent border when the probe has its own rule, and returns
        /// the box.
        /// </summary>
        private System.Drawing.Rectangle DesenharRelogioDaLinha4X(Graphics g, LinhaSonda4X linha, int x, int centroY)
        {
            // Both icon variants are built together on first use and reused afterwards.
            if (mIconeRelogio4X == null)
            {
                mIconeRelogio4X = mEstilo4X.Icone("relogio", 16, Tema4X.Texto3, Tema4X.Fundo);
                mIconeRelogioProprio4X = mEstilo4X.Icone("relogio", 16, Tema4X.Acento, Tema4X.Fundo);
            }
            int tamanho = E4X(24);
            var area = new System.Drawing.Rectangle(x, centroY - tamanho / 2, tamanho, tamanho);
            bool propria = TemRegraPropria4X(linha.IdSonda);
            if (propria)
            {
                // Saving and restoring the graphics state keeps the antialiasing change from
                // affecting later drawing on g.
                var salvar = g.Save();
                g.SmoothingMode = SmoothingMode.AntiAlias;
                // One pixel is taken off the width and height so the pen's border stays inside the
                // returned area.
                using (var caminho = Estilo4X.Caminho(new System.Drawing.Rectangle(area.X, area.Y, area.Width - 1, area.Height - 1), E4X(5)))
                using (var fundo = new SolidBrush(Tema4X.DicaFundo))
                using (var borda = new Pen(Tema4X.Acento))
                {
                    g.FillPath(fundo, caminho);
                    g.DrawPath(borda, caminho);
                }
                g.Restore(salvar);
            }
            var icone = propria ? mIconeRelogioProprio4X : mIconeRelogio4X;
            g.DrawImage(icone, area.X + (tamanho - icone.Width) / 2, area.Y + (tamanho - icone.Height) / 2,
                icone.Width, icone.Height);
            return area;
        }
    }
}
