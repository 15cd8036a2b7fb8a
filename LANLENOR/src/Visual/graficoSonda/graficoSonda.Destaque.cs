/*
 * Shows the grid row the user selects as a red square marker and a red crosshair on the
 * wear-over-time plot, and reduces a visible slice of a series to a bounded number of points. A
 * selection goes from the grid's SelectionChanged handler through row validation and reading the
 * row's timestamp and value from the cached grid strings. That pair is then matched to a point in
 * the per-probe series cache or the general cache before anything is drawn. The marker, the
 * crosshair and the last highlighted probe, x and y are shared state: ApresentarDestaque skips the
 * redraw when the same point is already shown, and LimparDestaquesEReferencias resets all of them.
 * Plot calls are checked with PlotPronto and wrapped in try/catch, so a plotting failure leaves
 * the form running without a highlight.
 */
using ScottPlot;
using ScottPlot.Plottables;
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Security.Policy;
using System.Windows.Forms;
using ListView = System.Windows.Forms.ListView;
using LANLENOR.Class;
using System.Collections.Concurrent;
using System.Data.SqlClient;
using System.IO.Pipes;
using System.Media;
using Color = System.Drawing.Color;
using Point = System.Drawing.Point;

namespace LANLENOR.Visual.graficoSonda {
    public partial class graficoSonda : Form, IFormularioTraduzivel {
        /// <summary>
        /// The designer component container is released only on an explicit Dispose, not from the
        /// finalizer path; the Form base then releases its own resources.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Returns an inclusive index range that spans one sample past each edge of the window;
        /// e.g. xs={1,2,3,4,5}, xMin=2.5, xMax=4.5 gives idxInicio=1 (value 2) and idxFim=4 (value
        /// 5).
        /// </summary>
        private void LocalizarFatiaVisivel(double[] xs, double xMin, double xMax, out int idxInicio, out int idxFim) {
            // xs esta ordenado (timestamps OADate); BinarySearch + expande 1 ponto p/ garantir gaps na borda.
            idxInicio = Array.BinarySearch(xs, xMin);
            // A negative result is the complement of the insertion index, the first element
            // greater than the searched value.
            if (idxInicio < 0) idxInicio = ~idxInicio;
            if (idxInicio > 0) idxInicio--;            // pega 1 ponto antes (nao corta linha na borda)

            idxFim = Array.BinarySearch(xs, xMax);
            if (idxFim < 0) idxFim = ~idxFim;
            // Window extends past the last sample: clamp to the last valid index.
            if (idxFim >= xs.Length) idxFim = xs.Length - 1;

            if (idxInicio < 0) idxInicio = 0;
            // Keeps the range ordered even when xMin is greater than xMax.
            if (idxFim < idxInicio) idxFim = idxInicio;
        }

        /// <summary>
        /// Both inicio and fim are inclusive; the output always keeps the first and last samples
        /// and fills the interior with at most two points per bucket, so its length never exceeds
        /// buckets*2+2.
        /// </summary>
        private void ReduzirPontosMinMaxFaixa(double[] xs, double[] ys, int inicio, int fim, int maxPontos, out double[] outX, out double[] outY) {
            int N = fim - inicio + 1;

            // Sem reducao se ja ha poucos pontos no zoom: mostra serie completa (nenhum sorteio, sem gap).
            if (maxPontos <= 0 || N <= maxPontos) {
                outX = new double[N];
                outY = new double[N];
                Array.Copy(xs, inicio, outX, 0, N);
                Array.Copy(ys, inicio, outY, 0, N);
                return;
            }

            // Bucket MIN-MAX: preserva extremos locais (picos/vales) -> mais fiel que 'OnceEvery'.
            // Orcamento (maxPontos - 2) distribuido em buckets, cada um contribui 2 pontos (MIN e MAX).
            int buckets = Math.Max(1, (maxPontos - 2) / 2);
            // Buckets cover only the N-2 interior points; e.g. N=100, maxPontos=10 gives 4
            // buckets, passo=24.5, and the last bucket spans inicio+74 up to fim, with fim
            // excluded because it is added separately.
            double passo = (double)(N - 2) / buckets;

            var lstX = new System.Collections.Generic.List<double>(buckets * 2 + 2);
            var lstY = new System.Collections.Generic.List<double>(buckets * 2 + 2);

            // Primeiro ponto da fatia: referencia visual da linha comecar na esquerda.
            lstX.Add(xs[inicio]);
            lstY.Add(ys[inicio]);

            for (int b = 0; b < buckets; b++) {
                int iIni = inicio + 1 + (int)Math.Floor(b * passo);
                int iFim = inicio + 1 + (int)Math.Floor((b + 1) * passo);
                // Keeps a bucket from running past the slice end after floor rounding.
                if (iFim > fim) iFim = fim;
                // A bucket can be empty when passo is below 1; e.g. maxPontos=1 makes (1-2)/2
                // truncate to 0, so there is 1 bucket, and with N=2 passo is 0 and iIni equals
                // iFim.
                if (iIni >= iFim) continue;

                int imin = iIni, imax = iIni;
                double vmin = ys[iIni], vmax = ys[iIni];
                // iFim is exclusive, so each interior point belongs to exactly one bucket.
                for (int p = iIni + 1; p < iFim; p++) {
                    double v = ys[p];
                    if (v < vmin) { vmin = v; imin = p; }
                    if (v > vmax) { vmax = v; imax = p; }
                }

                // MIN and MAX are emitted in index order so that x stays ascending and the line
                // does not double back.
                if (imin < imax) {
                    lstX.Add(xs[imin]); lstY.Add(vmin);
                    lstX.Add(xs[imax]); lstY.Add(vmax);
                } else if (imax < imin) {
                    lstX.Add(xs[imax]); lstY.Add(vmax);
                    lstX.Add(xs[imin]); lstY.Add(vmin);
                } else {
                    // Same index for both extremes (one-point bucket or flat values): emit a
                    // single point.
                    lstX.Add(xs[imin]); lstY.Add(vmin);
                }
            }

            // Ultimo ponto da fatia: ancora visual na borda direita.
            lstX.Add(xs[fim]);
            lstY.Add(ys[fim]);

            outX = lstX.ToArray();
            outY = lstY.ToArray();
        }

        /// <summary>
        /// If GetLimits throws, default(AxisLimits) is returned instead of the exception.
        /// </summary>
        private ScottPlot.AxisLimits ObterLimitesAtuaisSeguro() {
            try {
                return gspDesgasteTempo.Plot.Axes.GetLimits();
            } catch {
                return default;
            }
        }

        /// <summary>
        /// Any exception from SetLimits is discarded, so the limits simply stay as they were.
        /// </summary>
        private void RestaurarLimitesSeguro(ScottPlot.AxisLimits limites) {
            try { gspDesgasteTempo.Plot.Axes.SetLimits(limites); }
            catch (Exception) { }
        }
        /// <summary>
        /// With no valid single selection, the highlight is removed and the plot refreshed so the
        /// old marker disappears.
        /// </summary>
        private void dgvDatosDesgasteTempo_SelectionChanged(object sender, EventArgs e) {
            if (!PlotPronto()) return;
            if (!TryObterRowIndexSelecionadoValido(out int rowIndex)) {
                LimparDestaquesEReferencias();
                try { gspDesgasteTempo.Refresh(); } catch (Exception) { }
                return;
            }
            AplicarDestaquePorRowIndex(rowIndex);
        }

        /// <summary>
        /// Unlike the SelectionChanged handler, this keeps the current highlight when there is no
        /// valid selection.
        /// </summary>
        private void AplicarDestaquePorLinhaSelecionada() {
            if (!PlotPronto()) return;
            if (!TryObterRowIndexSelecionadoValido(out int rowIndex)) return;
            AplicarDestaquePorRowIndex(rowIndex);
        }

        private void AplicarDestaquePorRowIndex(int rowIndex) {
            if (!PlotPronto()) return;
            if (rowIndex < 0 || rowIndex >= _cacheGridDesgaste.Count) return;
            // Linha ainda nao materializada no grid: guarda a selecao pendente e garante a pagina da linha.
            if (!_linhasMaterializadas.Contains(rowIndex)) {
                _selecaoPendenteRowIndex = rowIndex;
                GarantirPaginaParaLinha(rowIndex);
                return;
            }
            // Cached row layout used here: column 0 holds the timestamp text, column 2 the plotted
            // value, and V4X_COLUNA_SONDA_GRADE the probe id when the row is long enough.
            string[] valores = _cacheGridDesgaste[rowIndex];
            if (valores == null || valores.Length < 3) return;
            // Preferencia ao timestamp tipado; texto da grade so como alternativa.
            DateTime tsUtc;
            if (TryObterTimestampUtcTipado(rowIndex, out DateTime tsUtcTipado)) {
                tsUtc = tsUtcTipado;
            } else if (!TryLerTimestampUtc(valores[0], out tsUtc)) {
                return;
            }
            if (!TryLerDoubleInvariant(valores[2], out double yGrid)) return;
            // A missing probe column gives null, which makes the lookup skip the per-probe cache.
            string idSondaGrid = valores.Length > V4X_COLUNA_SONDA_GRADE ? valores[V4X_COLUNA_SONDA_GRADE] : null;
            LocalizarPontoNoCache(idSondaGrid, tsUtc, yGrid, out double x, out double y);
            if (double.IsNaN(x)) return;
            ApresentarDestaque(idSondaGrid, x, y);
        }

        /// <summary>
        /// Search order: this probe's series, then the general series, then the grid's own
        /// timestamp and value, so x and y are always filled on return.
        /// </summary>
        private void LocalizarPontoNoCache(string idSonda, DateTime tsUtc, double yGrid, out double x, out double y) {
            x = double.NaN;
            y = double.NaN;
            // Converted to OLE Automation days, the unit used by the cached X arrays.
            double xOADate = tsUtc.ToOADate();
            if (!string.IsNullOrEmpty(idSonda) && _cachePorSonda != null && _cachePorSonda.Count > 0 && _cachePorSonda.ContainsKey(idSonda)) {
                var serieSonda = _cachePorSonda[idSonda];
                if (TentarLocalizarEmSerie(serieSonda.Item1, serieSonda.Item2, xOADate, yGrid, out x, out y)) {
                    return;
                }
            }
            if (_cacheXGeral != null && _cacheYGeral != null && _cacheXGeral.Length > 0) {
                if (TentarLocalizarEmSerie(_cacheXGeral, _cacheYGeral, xOADate, yGrid, out x, out y)) {
                    return;
                }
            }
            // Ponto nao encontrado nas series: usa o timestamp e o valor da grade.
            x = xOADate;
            y = yGrid;
        }

        /// <summary>
        /// Picks the sample nearest in x and accepts it if its y is within tolerance of the grid
        /// value; otherwise it tries the closest-in-y of the neighbours at -1 and +1, and fails if
        /// that one is still outside tolerance.
        /// </summary>
        private bool TentarLocalizarEmSerie(double[] xs, double[] ys, double xAlvo, double yAlvo, out double x, out double y) {
            x = double.NaN;
            y = double.NaN;
            if (xs == null || ys == null || xs.Length == 0 || ys.Length != xs.Length) return false;

            int iMelhor = BuscarIndiceMaisProximo(xs, xAlvo);
            if (iMelhor < 0 || iMelhor >= xs.Length) return false;

            double yCache = ys[iMelhor];
            if (ToleranciaYAceitavel(yCache, yAlvo)) {
                x = xs[iMelhor];
                y = yCache;
                return true;
            }
            // yCache diverge: vizinho +/- 1. Se ainda assim diverge, sai sem highlight.
            int melhorVizinho = iMelhor;
            double menorDelta = Math.Abs(yCache - yAlvo);
            if (iMelhor - 1 >= 0) {
                double d = Math.Abs(ys[iMelhor - 1] - yAlvo);
                if (d < menorDelta) { menorDelta = d; melhorVizinho = iMelhor - 1; }
            }
            if (iMelhor + 1 < xs.Length) {
                double d = Math.Abs(ys[iMelhor + 1] - yAlvo);
                if (d < menorDelta) { menorDelta = d; melhorVizinho = iMelhor + 1; }
            }
            // Even the best neighbour diverges: report failure so the caller tries the next
            // series.
            if (!ToleranciaYAceitavel(ys[melhorVizinho], yAlvo)) return false;
            x = xs[melhorVizinho];
            y = ys[melhorVizinho];
            return true;
        }

        /// <summary>
        /// Accepts either a small absolute difference or a small difference relative to the larger
        /// magnitude; a NaN on either side makes every comparison false, so it returns false.
        /// </summary>
        private bool ToleranciaYAceitavel(double yCache, double yAlvo) {
            double delta = Math.Abs(yCache - yAlvo);
            if (delta <= TOLERANCIA_Y_ABSOLUTA) return true;
            double escala = Math.Max(Math.Abs(yCache), Math.Abs(yAlvo));
            // escala>0 avoids dividing by zero when both values are 0.
            if (escala > 0 && (delta / escala) <= TOLERANCIA_Y_RELATIVA) return true;
            return false;
        }

        /// <summary>
        /// Returns the nearest index, clamped to the ends; ties go to the earlier sample, e.g.
        /// xs={1,3}, xAlvo=2 returns 0. Callers ensure xs is non-empty.
        /// </summary>
        private int BuscarIndiceMaisProximo(double[] xs, double xAlvo) {
            int indice = Array.BinarySearch(xs, xAlvo);
            if (indice >= 0) return indice;
            int insercao = ~indice;
            if (insercao <= 0) return 0;
            if (insercao >= xs.Length) return xs.Length - 1;
            double deltaAntes = Math.Abs(xs[insercao - 1] - xAlvo);
            double deltaDepois = Math.Abs(xs[insercao] - xAlvo);
            return deltaAntes <= deltaDepois ? insercao - 1 : insercao;
        }

        private void ApresentarDestaque(string idSonda, double x, double y) {
            if (!PlotPronto()) return;
            // Curto-circuito so quando ha destaque vivo no mesmo ponto.
            if (_marcadorSelecao != null && _crosshairSelecao != null
                && string.Equals(idSonda, _ultimoDestaqueIdSonda)
                && x == _ultimoDestaqueX && y == _ultimoDestaqueY) {
                try { gspDesgasteTempo.Refresh(); } catch (Exception) { }
                return;
            }
            try {
                AtualizarOuCriarMarcador(x, y);
                AtualizarOuCriarCrosshair(x, y);
                // The last-highlight values are updated only after both plottables succeed; an
                // exception leaves the old values in place.
                _ultimoDestaqueIdSonda = idSonda;
                _ultimoDestaqueX = x;
                _ultimoDestaqueY = y;
                gspDesgasteTempo.Refresh();
            } catch (Exception) { }
        }

        /// <summary>
        /// The marker is a one-point scatter that is removed and added again on each move, not
        /// repositioned.
        /// </summary>
        private void AtualizarOuCriarMarcador(double x, double y) {
            if (_marcadorSelecao != null) {
                try { gspDesgasteTempo.Plot.Remove(_marcadorSelecao); }
                catch (Exception) { }
                _marcadorSelecao = null;
            }
            _marcadorSelecao = gspDesgasteTempo.Plot.Add.Scatter(new double[] { x }, new double[] { y });
            _marcadorSelecao.LineWidth = 2;
            _marcadorSelecao.MarkerSize = 12;
            _marcadorSelecao.MarkerShape = MarkerShape.FilledSquare;
            _marcadorSelecao.Color = Colors.Red;
        }

        /// <summary>
        /// The crosshair is moved in place; if setting Position throws, it is replaced by a new one
        /// with the same styling.
        /// </summary>
        private void AtualizarOuCriarCrosshair(double x, double y) {
            if (_crosshairSelecao == null) {
                _crosshairSelecao = gspDesgasteTempo.Plot.Add.Crosshair(x, y);
                _crosshairSelecao.LineColor = Colors.Red.WithAlpha(.5);
                return;
            }
            try { _crosshairSelecao.Position = new Coordinates(x, y); }
            catch (Exception) {
                try { gspDesgasteTempo.Plot.Remove(_crosshairSelecao); } catch {}
                _crosshairSelecao = gspDesgasteTempo.Plot.Add.Crosshair(x, y);
                _crosshairSelecao.LineColor = Colors.Red.WithAlpha(.5);
            }
        }

        private void LimparDestaquesEReferencias() {
            // When the plot is unusable, Remove cannot be called, so only the references are
            // dropped.
            if (!PlotPronto()) {
                // Plot indisponivel: apenas descarta as referencias.
                _marcadorSelecao = null;
                _crosshairSelecao = null;
                _ultimoDestaqueIdSonda = null;
                _ultimoDestaqueX = double.NaN;
                _ultimoDestaqueY = double.NaN;
                return;
            }
            try { if (_marcadorSelecao != null) gspDesgasteTempo.Plot.Remove(_marcadorSelecao); }
            catch (Exception) { }
            try { if (_crosshairSelecao != null) gspDesgasteTempo.Plot.Remove(_crosshairSelecao); }
            catch (Exception) { }
            _marcadorSelecao = null;
            _crosshairSelecao = null;
            _ultimoDestaqueIdSonda = null;
            // NaN makes sure the short-circuit in ApresentarDestaque cannot match after a clear.
            _ultimoDestaqueX = double.NaN;
            _ultimoDestaqueY = double.NaN;
        }

        // Guard do estado do plot antes de Add/Remove/Refresh.
        private bool PlotPronto() {
            // All four conditions must hold before Add, Remove or Refresh is called on the plot.
            return gspDesgasteTempo != null
                && !gspDesgasteTempo.IsDisposed
                && gspDesgasteTempo.IsHandleCreated
                && gspDesgasteTempo.Plot != null;
        }

        /// <summary>
        /// Succeeds only when exactly one whole row is selected and its index is inside
        /// _cacheGridDesgaste; otherwise rowIndex stays -1.
        /// </summary>
        private bool TryObterRowIndexSelecionadoValido(out int rowIndex) {
            rowIndex = -1;
            if (dgvDatosDesgasteTempo == null || dgvDatosDesgasteTempo.IsDisposed) return false;
            if (!dgvDatosDesgasteTempo.IsHandleCreated) return false;
            if (dgvDatosDesgasteTempo.RowCount <= 0) return false;
            // So acende com UMA linha selecionada (clique unico, seta, p/ baixo). 0 ou >=2 -> apaga bolinha.
            if (dgvDatosDesgasteTempo.SelectedRows == null) return false;
            if (dgvDatosDesgasteTempo.SelectedRows.Count != 1) return false;
            int candidato = dgvDatosDesgasteTempo.SelectedRows[0].Index;
            if (candidato < 0 || candidato >= _cacheGridDesgaste.Count) return false;
            rowIndex = candidato;
            return true;
        }

        /// <summary>
        /// Tries the exact formats in _formatosTimestampUtc first, then a general invariant parse;
        /// in both, text without an offset is taken as UTC and the result is converted to UTC.
        /// </summary>
        private bool TryLerTimestampUtc(string texto, out DateTime tsUtc) {
            tsUtc = default;
            if (string.IsNullOrWhiteSpace(texto)) return false;
            const DateTimeStyles ESTILO_UTC =
                DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal;
            bool parseOk = DateTime.TryParseExact(
                texto, _formatosTimestampUtc, CultureInfo.InvariantCulture,
                ESTILO_UTC, out tsUtc);
            if (parseOk) return true;
            return DateTime.TryParse(texto, CultureInfo.InvariantCulture, ESTILO_UTC, out tsUtc);
        }

        /// <summary>
        /// Commas become dots before parsing, so "1,5" reads as 1.5, but "1.234,5" becomes
        /// "1.234.5" and fails; NumberStyles.Any also accepts signs, spaces and currency symbols.
        /// </summary>
        private bool TryLerDoubleInvariant(string texto, out double valor) {
            valor = 0.0;
            if (string.IsNullOrWhiteSpace(texto)) return false;
            return double.TryParse(
                texto.Replace(',', '.'),
                NumberStyles.Any,
                CultureInfo.InvariantCulture,
                out valor);
        }
    }
}
