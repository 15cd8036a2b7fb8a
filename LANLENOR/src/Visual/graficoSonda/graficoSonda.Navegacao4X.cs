/*
 * Draws the companion probes' series over the wear-over-time chart and gives that chart its own
 * mouse controls in place of ScottPlot's built-in ones. ConfigurarControleDoGrafico4X must run
 * first, once: it removes the default responses and wires the wheel, press, move, release and
 * leave handlers. A press either detects a double click, which resets a scale by region, or
 * snapshots the limits into the drag fields (mArrasto4X, mArrastoLimites4X, mArrastoArea4X), which
 * MoverArrasto4X reads until TerminarArrasto4X clears them. mAlturaAuto4X is shared by the wheel,
 * the drags, the header toggle and the per-user preference, and a separate divider handler resizes
 * and persists the right column width.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace LANLENOR.Visual.graficoSonda
{
    public partial class graficoSonda : Form, LANLENOR.Class.IFormularioTraduzivel
    {
        /// <summary>
        /// Scans one view width beyond each side of the visible range. It groups each companion's
        /// samples into buckets about 4 pixels wide and draws the median of each bucket. It breaks
        /// the line wherever two samples are further apart than the probe's empty-gap window. For
        /// example, a 10-day view at 800 px gives buckets of 10/800*4 = 0.05 day; at 20 px the
        /// width is floored to 50, giving 0.8 day.
        /// </summary>
        private void DesenharCompanheiras4X(ScottPlot.Plot plot, LinhaSonda4X linha, double xMin, double xMax, double larguraPx)
        {
            // The negated comparison also returns when either bound is NaN, since any comparison
            // with NaN is false.
            if (!mSondasJuntas4X || plot == null || !(xMax > xMin))
            {
                return;
            }
            // The margin equals the whole visible width, so points just off screen still get
            // connected when the view is panned.
            double folga = xMax - xMin;
            double distanciaMinima = Math.Max(1e-09, (xMax - xMin) / Math.Max(50d, larguraPx) * 4d);
            foreach (LinhaSonda4X companheira in CompanheirasDe4X(linha))
            {
                if (!SerieDaSonda4X(companheira.IdSonda, out double[] companheiraDias, out double[] companheiraValores) || companheiraDias.Length == 0)
                {
                    continue;
                }
                // The extra -1 pulls in one sample before the margin, so the first segment starts
                // outside the scanned range instead of at its edge.
                int inicio = Math.Max(0, IndiceAPartirDe4X(companheiraDias, xMin - folga) - 1);
                int fim = Math.Min(companheiraDias.Length - 1, IndiceAPartirDe4X(companheiraDias, xMax + folga));
                if (inicio > fim)
                {
                    continue;
                }
                // Dividing by 86400 turns the rule's seconds into the day units used on the X
                // axis.
                double janela = RegraVazioSegundos4X(companheira.IdSonda) / 86400d;
                List<double> tx = new List<double>();
                List<double> ty = new List<double>();
                List<double> bucket = new List<double>();
                double bucketX = companheiraDias[inicio];
                double ultimoX = companheiraDias[inicio];
                double ultimoY = companheiraValores[inicio];
                for (int i = inicio; i <= fim; i++)
                {
                    // A gap wider than the window starts a new segment; the first sample of the
                    // range never does.
                    bool novoTrecho = i > inicio && companheiraDias[i] - companheiraDias[i - 1] > janela;
                    // A bucket is flushed on a new segment or once the current sample lies more
                    // than one bucket width past the bucket's first X.
                    if (bucket.Count > 0 && (novoTrecho || companheiraDias[i] - bucketX > distanciaMinima))
                    {
                        // The point's X is halfway between the bucket's first sample and the
                        // previous sample, i.e. the last one in the bucket.
                        tx.Add(bucketX + (companheiraDias[i - 1] - bucketX) / 2d);
                        ty.Add(Mediana4X(bucket));
                        bucket.Clear();
                        bucketX = companheiraDias[i];
                    }
                    // Draws what has built up before the gap and starts empty lists, so no line
                    // bridges the gap.
                    if (novoTrecho)
                    {
                        DesenharTrechoCompanheira4X(plot, tx, ty);
                        tx.Clear();
                        ty.Clear();
                    }
                    bucket.Add(companheiraValores[i]);
                    ultimoX = companheiraDias[i];
                    ultimoY = companheiraValores[i];
                }
                // The last bucket has no following sample, so its midpoint uses the last sample
                // seen.
                if (bucket.Count > 0)
                {
                    tx.Add(bucketX + (ultimoX - bucketX) / 2d);
                    ty.Add(Mediana4X(bucket));
                }
                DesenharTrechoCompanheira4X(plot, tx, ty);
                // The label sits on the last raw sample in the scanned range, not on the last
                // median point, and falls back to the id when the name is null.
                ScottPlot.Plottables.Text etiqueta = plot.Add.Text(companheira.Nome != null ? companheira.Nome : companheira.IdSonda, ultimoX, ultimoY);
                etiqueta.LabelFontColor = Cor4X(V4X_COR_COMPANHEIRA);
                etiqueta.LabelFontSize = 10;
                etiqueta.LabelAlignment = ScottPlot.Alignment.LowerRight;
            }
        }

        /// <summary>
        /// Empty segments draw nothing; a segment with a single point gets a size-3 marker, since a
        /// one-point line would be invisible.
        /// </summary>
        private void DesenharTrechoCompanheira4X(ScottPlot.Plot plot, List<double> tx, List<double> ty)
        {
            if (tx.Count == 0)
            {
                return;
            }
            ScottPlot.Plottables.Scatter linha = plot.Add.ScatterLine(tx.ToArray(), ty.ToArray(), Cor4X(V4X_COR_COMPANHEIRA, 0.75));
            linha.LineWidth = 1f;
            linha.MarkerSize = (float)(tx.Count == 1 ? 3 : 0);
            linha.MarkerColor = Cor4X(V4X_COR_COMPANHEIRA, 0.75);
        }

        /// <summary>
        /// Returns the localized entry number, with the trimmed nickname in parentheses when there
        /// is one; it returns an empty string when there is no record or no entry number.
        /// </summary>
        private string TextoEntradaDoRegistro4X(RegistroSonda4X registro)
        {
            if (registro == null || !registro.Entrada.HasValue)
            {
                return string.Empty;
            }
            string texto = Texto4X("entradaN", registro.Entrada.Value);
            return string.IsNullOrWhiteSpace(registro.ApelidoEntrada) ? texto : texto + " (" + registro.ApelidoEntrada.Trim() + ")";
        }

        /// <summary>
        /// Returns the no-device text when the probe has no line; otherwise it passes the entry
        /// text, or null when that text is empty, to AcrescentarCalorNaEtiqueta4X.
        /// </summary>
        private string TextoDaSondaNaPeca4X(string idSonda)
        {
            if (LinhaDe4X(idSonda) == null)
            {
                return Texto4X("semDispositivo");
            }
            RegistroSonda4X registro;
            // A null id or an id without a record yields an empty entry text.
            string entrada = idSonda != null && mRegistros4X.TryGetValue(idSonda, out registro) ? TextoEntradaDoRegistro4X(registro) : string.Empty;
            return AcrescentarCalorNaEtiqueta4X(idSonda, entrada.Length > 0 ? entrada : null);
        }

        /// <summary>
        /// Draws a badge only for the exact values "instalada" and "bancada"; any other calibration
        /// value, or a missing record, draws nothing.
        /// </summary>
        private void DesenharSeloCalibracao4X(Graphics g, LinhaSonda4X linha, int x, int centroY, int limite)
        {
            RegistroSonda4X registro;
            if (linha == null || linha.IdSonda == null || !mRegistros4X.TryGetValue(linha.IdSonda, out registro))
            {
                return;
            }
            if (registro.Calibracao == "instalada")
            {
                mEstilo4X.Selo(g, Texto4X("calibracaoInstalada"), x, centroY, limite, V4X_FUNDO_INSTALADA, V4X_TEXTO_INSTALADA);
                return;
            }
            if (registro.Calibracao == "bancada")
            {
                mEstilo4X.Selo(g, Texto4X("calibracaoBancada"), x, centroY, limite, V4X_FUNDO_BANCADA, V4X_TEXTO_BANCADA);
            }
        }

        /// <summary>
        /// Sorts a copy, so the caller's bucket keeps its order, and needs at least one value.
        /// Example: [3,1,2] sorts to [1,2,3] and returns 2; [4,1,3,2] sorts to [1,2,3,4] and
        /// returns (2+3)/2 = 2.5.
        /// </summary>
        private static double Mediana4X(List<double> valores)
        {
            List<double> ordenados = new List<double>(valores);
            ordenados.Sort();
            int meio = ordenados.Count / 2;
            return ordenados.Count % 2 != 1 ? (ordenados[meio - 1] + ordenados[meio]) / 2d : ordenados[meio];
        }

        /// <summary>
        /// Runs its body once per form, because the flag is set before any wiring; calling it again
        /// adds no duplicate handlers.
        /// </summary>
        private void ConfigurarControleDoGrafico4X()
        {
            if (mControleGrafico4X || gspDesgasteTempo == null)
            {
                return;
            }
            mControleGrafico4X = true;
            // When nothing has been stored, the default "sim" turns automatic height on.
            mAlturaAuto4X = LANLENOR.Class.Interruptor4X.Ler(ChaveAlturaAuto4X(), "sim") == "sim";
            ScottPlot.Interactivity.UserInputProcessor entradas = gspDesgasteTempo.UserInputProcessor;
            // Removing these built-in responses leaves wheel, drag, click and keyboard behavior
            // entirely to the handlers wired below.
            entradas.RemoveAll<ScottPlot.Interactivity.UserActionResponses.DoubleClickBenchmark>();
            entradas.RemoveAll<ScottPlot.Interactivity.UserActionResponses.SingleClickAutoscale>();
            entradas.RemoveAll<ScottPlot.Interactivity.UserActionResponses.MouseDragZoom>();
            entradas.RemoveAll<ScottPlot.Interactivity.UserActionResponses.KeyboardAutoscale>();
            entradas.RemoveAll<ScottPlot.Interactivity.UserActionResponses.MouseWheelZoom>();
            entradas.RemoveAll<ScottPlot.Interactivity.UserActionResponses.MouseDragZoomRectangle>();
            entradas.RemoveAll<ScottPlot.Interactivity.UserActionResponses.MouseDragPan>();
            gspDesgasteTempo.MouseWheel += AoRodarGrafico4X;
            gspDesgasteTempo.MouseDown += AoApertarGrafico4X;
            gspDesgasteTempo.MouseMove += AoMoverNoGrafico4X;
            gspDesgasteTempo.MouseUp += AoSoltarGrafico4X;
            // Leaving the control hides the crosshair, so it does not stay frozen at the last
            // position.
            gspDesgasteTempo.MouseLeave += delegate { EsconderMira4X(); };
            gspDesgasteTempo.Plot.Axes.Rules.Add(new RegraLimitesDoGrafico4X(this));
            ScottPlot.Rendering.RenderManager renderizador = gspDesgasteTempo.Plot.RenderManager;
            // Before every render the crosshair is recreated, re-added or moved on top, so
            // anything that clears or adds plottables cannot hide it.
            renderizador.RenderStarting += delegate (object sender, ScottPlot.RenderPack pacote)
            {
                GarantirMira4X();
            };
        }

        /// <summary>
        /// The user id is formatted with the invariant culture so the key text does not change with
        /// the locale.
        /// </summary>
        private string ChaveAlturaAuto4X()
        {
            return V4X_PREFERENCIA_AUTO + UsuarioRegras4X().ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Adds three header actions: show all, jump to latest, and the auto-height toggle, whose
        /// checked state reads mAlturaAuto4X. Texts and tips are delegates, so they are looked up
        /// each time the header asks for them.
        /// </summary>
        private void AcrescentarVerTudo4X(CabecalhoCartao4X cabecalho)
        {
            cabecalho.Acrescentar(new AcaoCartao4X
            {
                Icone = mEstilo4X.Icone("ver-tudo", 16, LANLENOR.Class.Tema4X.Texto2, LANLENOR.Class.Tema4X.Janela),
                Texto = delegate { return Texto4X("verTudo"); },
                Dica = delegate { return Texto4X("dicaVerTudo"); },
                Clique = delegate { VerTudo4X(); }
            });
            cabecalho.Acrescentar(new AcaoCartao4X
            {
                Texto = delegate { return Texto4X("maisRecente"); },
                Dica = delegate { return Texto4X("dicaMaisRecente"); },
                Clique = delegate { IrAoMaisRecente4X(); }
            });
            cabecalho.Acrescentar(new AcaoCartao4X
            {
                Texto = delegate { return Texto4X("alturaAuto"); },
                Dica = delegate { return Texto4X("dicaAlturaAuto"); },
                Escolhida = delegate { return mAlturaAuto4X; },
                Clique = delegate
                {
                    // The toggle goes through ExecutarPasso4X under the step name "alturaAuto" and
                    // redraws immediately.
                    ExecutarPasso4X(delegate
                    {
                        DefinirAlturaAuto4X(!mAlturaAuto4X, true);
                    }, "alturaAuto");
                }
            });
        }

        // Liga ou desliga a altura automática, guarda a escolha do operador (um valor por usuário) e
        // redesenha o cartão e o gráfico.
        private void DefinirAlturaAuto4X(bool ligada, bool redesenhar)
        {
            // The preference is written and the header repainted only on a real change; the chart
            // refresh depends only on redesenhar.
            if (mAlturaAuto4X != ligada)
            {
                mAlturaAuto4X = ligada;
                LANLENOR.Class.Interruptor4X.Gravar(ChaveAlturaAuto4X(), ligada ? "sim" : "nao");
                if (mCabecalhoDesgaste4X != null)
                {
                    mCabecalhoDesgaste4X.Invalidate();
                }
            }
            if (redesenhar)
            {
                gspDesgasteTempo.Refresh();
            }
        }

        // O período inteiro que está em tela: o da sonda escolhida se ela trouxer o dela,
        // o comum caso contrário.
        private bool PeriodoInteiro4X(out double inicio, out double fim)
        {
            LinhaSonda4X linha = LinhaDe4X(mSondaEscolhido4X);
            // A probe's own period is used only when it is flagged and not empty; otherwise the
            // common bounds are used, and false means they are empty too.
            if (linha != null && linha.PeriodoProprio && linha.XMax > linha.XMin)
            {
                inicio = linha.XMin;
                fim = linha.XMax;
                return true;
            }
            inicio = mComumXMin4X;
            fim = mComumXMax4X;
            return fim > inicio;
        }

        private void VerTudo4X()
        {
            // Resets X to the full period. Y is set to the stored limits only when automatic
            // height is off and those limits are valid. It then redraws and schedules a downsample
            // recompute for the new range.
            ExecutarPasso4X(delegate
            {
                VerTempoInteiro4X();
                if (!mAlturaAuto4X && mYMax4X > mYMin4X)
                {
                    gspDesgasteTempo.Plot.Axes.SetLimitsY(mYMin4X, mYMax4X);
                }
                gspDesgasteTempo.Refresh();
                AgendarRecomputoDownsample();
            }, "verTudo");
        }

        private void VerTempoInteiro4X()
        {
            double inicio;
            double fim;
            if (PeriodoInteiro4X(out inicio, out fim))
            {
                gspDesgasteTempo.Plot.Axes.SetLimitsX(inicio, fim);
                return;
            }
            // Without a valid period, ScottPlot fits X to the data.
            gspDesgasteTempo.Plot.Axes.AutoScaleX();
        }

        // Mais recente: o trecho mais novo da sonda, com 5% de respiro à frente
        // do último ponto.
        private void IrAoMaisRecente4X()
        {
            ExecutarPasso4X(delegate
            {
                double inicio;
                double fim;
                if (!PeriodoInteiro4X(out inicio, out fim))
                {
                    return;
                }
                ScottPlot.AxisLimits vista = gspDesgasteTempo.Plot.Axes.GetLimits();
                // Keeps the current zoom width unless it exceeds the period. Example: a 30-day
                // view over a 10-day period gives a 10-day window; a last point at day 45000 gives
                // a right edge of 45000.5 and limits from 44990.5 to 45000.5.
                double janela = Math.Min(vista.Right - vista.Left, fim - inicio);
                double direita = fim;
                double[] serieDias;
                double[] serieValores;
                if (SerieDaSonda4X(mSondaEscolhido4X, out serieDias, out serieValores) && serieDias.Length > 0)
                {
                    // Without a series for the chosen probe, the right edge stays at the period
                    // end with no margin.
                    direita = serieDias[serieDias.Length - 1] + janela * 0.05;
                }
                gspDesgasteTempo.Plot.Axes.SetLimitsX(direita - janela, direita);
                gspDesgasteTempo.Refresh();
                AgendarRecomputoDownsample();
            }, "maisRecente");
        }

        private PointF PontoLogico4X(Point ponto)
        {
            // Divides control pixels by the display scale to get the logical pixels the plot uses;
            // the 0.5 floor keeps the divisor away from zero. Example: at scale 1.5, (300,150)
            // becomes (200,100).
            float escala = Math.Max(0.5f, gspDesgasteTempo.DisplayScale);
            return new PointF(ponto.X / escala, ponto.Y / escala);
        }

        // A área dos dados do gráfico, em pixels lógicos.
        private ScottPlot.PixelRect AreaDosDados4X()
        {
            try
            {
                // If reading the last render throws, an empty rectangle is returned;
                // RegiaoDoPonto4X then reports Nenhum and the wheel zooms around the center.
                return gspDesgasteTempo.Plot.RenderManager.LastRender.DataRect;
            }
            catch (Exception)
            {
                return new ScottPlot.PixelRect(0f, 0f, 0f, 0f);
            }
        }

        /// <summary>
        /// Edges count as inside. A point inside the data area is Tempo; one left of it at data
        /// height is EscalaAltura; one below it at data width is EscalaTempo. Corners and points
        /// above or to the right give Nenhum.
        /// </summary>
        private static ArrastoGrafico4X RegiaoDoPonto4X(PointF p, ScottPlot.PixelRect area)
        {
            if (area.Width <= 0f || area.Height <= 0f)
            {
                return ArrastoGrafico4X.Nenhum;
            }
            bool naAreaEmX = p.X >= area.Left && p.X <= area.Right;
            bool naAreaEmY = p.Y >= area.Top && p.Y <= area.Bottom;
            if (naAreaEmX && naAreaEmY)
            {
                return ArrastoGrafico4X.Tempo;
            }
            if (p.X < area.Left && naAreaEmY)
            {
                return ArrastoGrafico4X.EscalaAltura;
            }
            if (p.Y > area.Bottom && naAreaEmX)
            {
                return ArrastoGrafico4X.EscalaTempo;
            }
            return ArrastoGrafico4X.Nenhum;
        }

        private void AoApertarGrafico4X(object sender, MouseEventArgs e)
        {
            try
            {
                if (e.Button != MouseButtons.Left || !PlotPronto())
                {
                    return;
                }
                // Um segundo clique perto do primeiro, dentro do tempo de duplo clique do sistema,
                // conta como duplo clique.
                PointF pontoLogico = PontoLogico4X(e.Location);
                // The && terms bind before ||, so a press counts as a double click when Windows
                // reports two clicks, or when it comes within the system double-click time and
                // within 4 logical pixels on both axes.
                bool duploClique = e.Clicks >= 2 || (DateTime.Now - mUltimoApertar4X).TotalMilliseconds <= SystemInformation.DoubleClickTime && Math.Abs(pontoLogico.X - mUltimoPontoApertar4X.X) <= 4f && Math.Abs(pontoLogico.Y - mUltimoPontoApertar4X.Y) <= 4f;
                // After a double click the time is reset to MinValue, so a third quick click
                // starts a drag instead of another double click.
                mUltimoApertar4X = duploClique ? DateTime.MinValue : DateTime.Now;
                mUltimoPontoApertar4X = pontoLogico;
                if (duploClique)
                {
                    DuploCliqueNoGrafico4X(pontoLogico);
                    return;
                }
                IniciarArrasto4X(pontoLogico);
            }
            catch (Exception erro)
            {
                LANLENOR.Class.ErroHelper.Registrar(erro, "graficoSonda.AoApertarGrafico4X");
            }
        }

        private void AoMoverNoGrafico4X(object sender, MouseEventArgs e)
        {
            try
            {
                PointF p = PontoLogico4X(e.Location);

                // Com o gesto aberto, o mouse empurra os limites que ele mesmo pegou no aperto; a
                // mira e a troca de cursor ficam paradas até soltar.
                if (mArrasto4X != ArrastoGrafico4X.Nenhum)
                {
                    MoverArrasto4X(p);
                    return;
                }

                ArrastoGrafico4X regiao = RegiaoDoPonto4X(p, AreaDosDados4X());
                Cursor cursor;
                switch (regiao)
                {
                    case ArrastoGrafico4X.EscalaTempo:
                        cursor = Cursors.SizeWE;
                        break;
                    case ArrastoGrafico4X.EscalaAltura:
                        cursor = Cursors.SizeNS;
                        break;
                    case ArrastoGrafico4X.Tempo:
                        cursor = Cursors.Cross;
                        break;
                    default:
                        cursor = Cursors.Default;
                        break;
                }
                // Assigning the cursor only when it differs avoids resetting it on every mouse
                // move.
                if (gspDesgasteTempo.Cursor != cursor)
                {
                    gspDesgasteTempo.Cursor = cursor;
                }
                // The crosshair follows the mouse only inside the data area and is hidden anywhere
                // else.
                MostrarMira4X(regiao == ArrastoGrafico4X.Tempo ? (PointF?)p : null);
            }
            catch (Exception erro)
            {
                LANLENOR.Class.ErroHelper.Registrar(erro, "graficoSonda.AoMoverNoGrafico4X");
            }
        }

        private void AoSoltarGrafico4X(object sender, MouseEventArgs e)
        {
            // Any button release ends an open drag; TerminarArrasto4X ignores the release when
            // none is open.
            TerminarArrasto4X();
        }

        // O duplo clique por região: a altura volta ao automático, o eixo do tempo ao período
        // inteiro, e a área dos dados mostra tudo.
        private void DuploCliqueNoGrafico4X(PointF p)
        {
            // A double click on the height scale turns automatic height back on; on the time scale
            // it shows the full period; inside the data it does both through VerTudo4X.
            ArrastoGrafico4X regiao = RegiaoDoPonto4X(p, AreaDosDados4X());
            if (regiao == ArrastoGrafico4X.EscalaAltura)
            {
                DefinirAlturaAuto4X(true, true);
                return;
            }
            if (regiao == ArrastoGrafico4X.EscalaTempo)
            {
                VerTempoInteiro4X();
                gspDesgasteTempo.Refresh();
                AgendarRecomputoDownsample();
                return;
            }
            if (regiao == ArrastoGrafico4X.Tempo)
            {
                VerTudo4X();
            }
        }

        /// <summary>
        /// Snapshots the press point, the axis limits and the data area, so each move is computed
        /// from the press state rather than built up step by step. Grabbing the height scale turns
        /// automatic height off without a redraw.
        /// </summary>
        private void IniciarArrasto4X(PointF p)
        {
            ScottPlot.PixelRect area = AreaDosDados4X();
            ArrastoGrafico4X regiao = RegiaoDoPonto4X(p, area);
            if (regiao == ArrastoGrafico4X.Nenhum)
            {
                return;
            }
            mArrasto4X = regiao;
            mArrastoInicio4X = p;
            mArrastoLimites4X = gspDesgasteTempo.Plot.Axes.GetLimits();
            mArrastoArea4X = area;
            if (regiao == ArrastoGrafico4X.EscalaAltura)
            {
                DefinirAlturaAuto4X(false, false);
            }
            // A mira não duela com o gesto.
            EsconderMira4X();
        }

        private void MoverArrasto4X(PointF p)
        {
            ScottPlot.AxisLimits vista = mArrastoLimites4X;
            ScottPlot.PixelRect area = mArrastoArea4X;
            double deltaX = p.X - mArrastoInicio4X.X;
            double deltaY = p.Y - mArrastoInicio4X.Y;
            ScottPlot.Plot plot = gspDesgasteTempo.Plot;

            if (mArrasto4X == ArrastoGrafico4X.Tempo)
            {
                // Data units per logical pixel. Example: 10 days over 500 px is 0.02 day per
                // pixel, so dragging 50 px right moves both limits 1 day earlier and the content
                // follows the mouse.
                double deslocamentoX = (vista.Right - vista.Left) / Math.Max(1d, area.Width);
                plot.Axes.SetLimitsX(vista.Left - deltaX * deslocamentoX, vista.Right - deltaX * deslocamentoX);
                if (!mAlturaAuto4X)
                {
                    double deslocamentoY = (vista.Top - vista.Bottom) / Math.Max(1d, area.Height);
                    // Adding deltaY works because pixel Y grows downward: dragging down raises
                    // both limits, so the content moves down with the mouse. This only happens
                    // when automatic height is off.
                    plot.Axes.SetLimitsY(vista.Bottom + deltaY * deslocamentoY, vista.Top + deltaY * deslocamentoY);
                }
            }
            else if (mArrasto4X == ArrastoGrafico4X.EscalaAltura)
            {
                // Dragging down by V4X_PX_POR_DOBRO_ALTURA pixels doubles the height span around
                // its center, and dragging up by the same amount halves it.
                double fator = Math.Pow(2d, deltaY / V4X_PX_POR_DOBRO_ALTURA);
                double meio = (vista.Top + vista.Bottom) / 2d;
                double metade = (vista.Top - vista.Bottom) / 2d * fator;
                plot.Axes.SetLimitsY(meio - metade, meio + metade);
            }
            else if (mArrasto4X == ArrastoGrafico4X.EscalaTempo)
            {
                // The minus sign means dragging left widens the time span and dragging right
                // narrows it; the right edge stays fixed as the anchor.
                double fator = Math.Pow(2d, -deltaX / V4X_PX_POR_DOBRO_TEMPO);
                double larguraAntiga = vista.Right - vista.Left;
                double larguraNova = larguraAntiga * fator;
                plot.Axes.SetLimitsX(vista.Right - larguraNova, vista.Right);
            }
            gspDesgasteTempo.Refresh();
        }

        private void TerminarArrasto4X()
        {
            // Only a real drag schedules a downsample recompute, so plain clicks do not trigger
            // one.
            if (mArrasto4X == ArrastoGrafico4X.Nenhum)
            {
                return;
            }
            mArrasto4X = ArrastoGrafico4X.Nenhum;
            AgendarRecomputoDownsample();
        }

        private void AoRodarGrafico4X(object sender, MouseEventArgs e)
        {
            try
            {
                // When the arguments support it, an event already handled is ignored, and this one
                // is marked handled so default wheel processing does not also act on it.
                HandledMouseEventArgs bruto = e as HandledMouseEventArgs;
                if (bruto != null)
                {
                    if (bruto.Handled)
                    {
                        return;
                    }
                    bruto.Handled = true;
                }
                if (e.Delta == 0 || !PlotPronto())
                {
                    return;
                }
                PointF pontoLogico = PontoLogico4X(e.Location);
                ScottPlot.PixelRect area = AreaDosDados4X();
                // fx and fy are the mouse position as fractions of the data area, clamped to 0..1,
                // with fy counted from the top. Both are 0.5 when the area is empty.
                double fx = area.Width > 0f ? Math.Max(0f, Math.Min(1f, (pontoLogico.X - area.Left) / area.Width)) : 0.5;
                double fy = area.Height > 0f ? Math.Max(0f, Math.Min(1f, (pontoLogico.Y - area.Top) / area.Height)) : 0.5;
                AplicarRoda4X(e.Delta, fx, fy, ModifierKeys);
            }
            catch (Exception erro)
            {
                LANLENOR.Class.ErroHelper.Registrar(erro, "graficoSonda.AoRodarGrafico4X");
            }
        }

        private void AplicarRoda4X(int delta, double fx, double fy, Keys teclas)
        {
            ScottPlot.Plot plot = gspDesgasteTempo.Plot;
            ScottPlot.AxisLimits vista = plot.Axes.GetLimits();
            // Wheel up uses V4X_FATOR_RODA and wheel down widens the span by 25%.
            double fator = delta > 0 ? V4X_FATOR_RODA : 1.25;
            if ((teclas & Keys.Shift) == Keys.Shift)
            {
                // Shift pans by a fixed fraction of the visible width; wheel up moves toward
                // earlier times.
                double passo = (vista.Right - vista.Left) * V4X_PASSO_SHIFT * (delta > 0 ? -1 : 1);
                plot.Axes.SetLimitsX(vista.Left + passo, vista.Right + passo);
            }
            else if ((teclas & Keys.Control) == Keys.Control)
            {
                DefinirAlturaAuto4X(false, false);
                // Ctrl zooms height around the value under the mouse and turns automatic height
                // off. Example: Y 0..10 with fy 0.25 gives a center of 7.5; a factor of 1.25 gives
                // -1.875..10.625.
                double centroY = vista.Top - fy * (vista.Top - vista.Bottom);
                plot.Axes.SetLimitsY(centroY - (centroY - vista.Bottom) * fator, centroY + (vista.Top - centroY) * fator);
            }
            else
            {
                // A plain wheel zooms time around the date under the mouse, which stays at the
                // same screen position.
                double centroX = vista.Left + fx * (vista.Right - vista.Left);
                plot.Axes.SetLimitsX(centroX - (centroX - vista.Left) * fator, centroX + (vista.Right - centroX) * fator);
            }
            gspDesgasteTempo.Refresh();
            AgendarRecomputoDownsample();
        }

        /// <summary>
        /// On its first call it creates the crosshair hidden and excluded from autoscale. Later
        /// calls move it on top if it is still in the plot's list, or add it back if the plot was
        /// cleared.
        /// </summary>
        private void GarantirMira4X()
        {
            ScottPlot.Plot plot = gspDesgasteTempo.Plot;
            if (mMira4X == null)
            {
                mMira4X = plot.Add.Crosshair(0d, 0d);
                mMira4X.IsVisible = false;
                mMira4X.EnableAutoscale = false;
                mMira4X.LineColor = Cor4X(LANLENOR.Class.Tema4X.Texto3);
                mMira4X.LineWidth = 1f;
                mMira4X.LinePattern = ScottPlot.LinePattern.Dashed;
                foreach (ScottPlot.Plottables.AxisLine linhaEixo in new ScottPlot.Plottables.AxisLine[] { mMira4X.VerticalLine, mMira4X.HorizontalLine })
                {
                    linhaEixo.LabelBackgroundColor = Cor4X(LANLENOR.Class.Tema4X.Texto);
                    linhaEixo.LabelFontColor = Cor4X(Color.White);
                    linhaEixo.LabelFontSize = 11f;
                    linhaEixo.LabelBorderRadius = 3f;
                    linhaEixo.LabelPadding = 3f;
                }
                return;
            }
            foreach (ScottPlot.IPlottable pintavel in plot.GetPlottables())
            {
                if (object.ReferenceEquals(pintavel, mMira4X))
                {
                    plot.MoveToTop(mMira4X);
                    return;
                }
            }
            plot.Add.Plottable(mMira4X);
        }

        private void MostrarMira4X(PointF? p)
        {
            if (mMira4X == null)
            {
                return;
            }
            if (!p.HasValue)
            {
                EsconderMira4X();
                return;
            }
            // Converts the logical pixel to data coordinates. X is read as an OLE Automation date
            // for the vertical label and Y is shown with one decimal; each visible move forces a
            // refresh.
            ScottPlot.Coordinates pos = gspDesgasteTempo.Plot.GetCoordinates(new ScottPlot.Pixel(p.Value.X, p.Value.Y));
            mMira4X.Position = pos;
            mMira4X.VerticalLine.Text = DateTime.FromOADate(pos.X).ToString(Texto4X("formatoDia") + " HH:mm:ss", System.Globalization.CultureInfo.CurrentCulture);
            mMira4X.HorizontalLine.Text = Texto4X("valorMm", pos.Y.ToString("0.0", System.Globalization.CultureInfo.CurrentCulture));
            mMira4X.IsVisible = true;
            gspDesgasteTempo.Refresh();
        }

        private void EsconderMira4X()
        {
            // Refreshes only when the crosshair was visible, so repeated hides cost no extra
            // render.
            if (mMira4X != null && mMira4X.IsVisible)
            {
                mMira4X.IsVisible = false;
                gspDesgasteTempo.Refresh();
            }
        }

        // O vão da altura: do menor ao maior dado que aparece na janela de tempo em tela, com
        // uma folga em cada lado.
        private bool AlturaAutomatica4X(double xMin, double xMax, out double baixo, out double alto)
        {
            // Returns false when the chosen probe has no series or the window holds no finite
            // value. Example: values 10..20 get a margin of max(1.2, 0.5), giving 8.8..21.2 before
            // clamping to the stored limits.
            baixo = alto = 0d;
            double[] dias;
            double[] valores;
            if (!SerieDaSonda4X(mSondaEscolhido4X, out dias, out valores) || dias.Length == 0)
            {
                return false;
            }
            int inicio = IndiceAPartirDe4X(dias, xMin);
            int fim = Math.Min(dias.Length - 1, IndiceAPartirDe4X(dias, xMax));
            // Steps the end back when the found index lies past xMax, so only samples inside the
            // window count.
            if (fim >= 0 && dias[fim] > xMax)
            {
                fim -= 1;
            }
            double menor = double.MaxValue;
            double maior = double.MinValue;
            for (int i = inicio; i <= fim; i++)
            {
                double v = valores[i];
                if (double.IsNaN(v) || double.IsInfinity(v))
                {
                    continue;
                }
                if (v < menor)
                {
                    menor = v;
                }
                if (v > maior)
                {
                    maior = v;
                }
            }
            if (menor > maior)
            {
                return false;
            }
            double folga = Math.Max((maior - menor) * 0.12, 0.5);
            baixo = Math.Max(mYMin4X, menor - folga);
            alto = Math.Min(mYMax4X, maior + folga);
            // Spans under 1 are widened to 1 within the stored limits. Example: constant 5 with a
            // top limit of 5.2 gives 4.5..5.2, which becomes 4.2..5.2.
            if (alto - baixo < 1d)
            {
                alto = Math.Min(mYMax4X, baixo + 1d);
                baixo = Math.Max(mYMin4X, alto - 1d);
            }
            return alto > baixo;
        }

        // A tela está no período inteiro (com folga)?
        private static bool VistaEhOPeriodoComFolga4X(double xMin, double xMax, double inicio, double fim)
        {
            // True only when both view edges match the period extended by V4X_FOLGA_PERIODO of its
            // length on each side, within a millionth of the period. An empty period or a NaN edge
            // gives false.
            double periodo = fim - inicio;
            if (!(periodo > 0d) || double.IsNaN(xMin) || double.IsNaN(xMax))
            {
                return false;
            }
            double folga = periodo * V4X_FOLGA_PERIODO;
            double tolerancia = periodo * 0.000001d;
            return Math.Abs(xMin - (inicio - folga)) <= tolerancia && Math.Abs(xMax - (fim + folga)) <= tolerancia;
        }

        private string ChaveColuna4X()
        {
            return V4X_PREFERENCIA_COLUNA + UsuarioRegras4X().ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        private void PrepararDivisoriaColuna4X()
        {
            // The divider is looked up by control name in the root; without it, or without the
            // right column, nothing is wired.
            mDivisoriaColuna4X = mRaiz4X == null ? null : mRaiz4X.Controls["pnlEspacoColuna4X"] as Control;
            if (mDivisoriaColuna4X == null || mColunaDireita4X == null)
            {
                return;
            }
            mLarguraColunaDesejada4X = mColunaDireita4X.Width;
            int largura;
            // A preferência está salva em pixels lógicos; E4X a põe na escala da tela.
            if (int.TryParse(LANLENOR.Class.Interruptor4X.Ler(ChaveColuna4X(), String.Empty), System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out largura) && largura >= 300)
            {
                mLarguraColunaDesejada4X = E4X(largura);
                mColunaDireita4X.Width = mLarguraColunaDesejada4X;
            }
            mDivisoriaColuna4X.Cursor = Cursors.SizeWE;
            mDivisoriaColuna4X.Paint += DesenharDivisoriaColuna4X;

            mDivisoriaColuna4X.MouseDown += delegate (object sender, MouseEventArgs e)
            {
                if (e.Button == MouseButtons.Left)
                {
                    // Screen coordinates are used so the divider moving under the mouse does not
                    // skew the delta; a negative start marks no drag in progress.
                    mArrasteInicioX4X = Control.MousePosition.X;
                    mArrasteLargura4X = mColunaDireita4X.Width;
                }
            };
            // Arrasta para a esquerda, alarga a direita.
            mDivisoriaColuna4X.MouseMove += delegate
            {
                if (mArrasteInicioX4X >= 0)
                {
                    // Example: a press at screen X 800 with width 400, then moving to 750, asks
                    // for 450.
                    mLarguraColunaDesejada4X = mArrasteLargura4X - (Control.MousePosition.X - mArrasteInicioX4X);
                    AjustarLarguraColuna4X();
                }
            };
            mDivisoriaColuna4X.MouseUp += delegate
            {
                if (mArrasteInicioX4X < 0)
                {
                    return;
                }
                mArrasteInicioX4X = -1;
                mLarguraColunaDesejada4X = mColunaDireita4X.Width;
                // Grava em pixels lógicos: divide pela escala.
                int larguraLogica = (int)Math.Round(mColunaDireita4X.Width / Math.Max(0.5f, mEstilo4X.Escala));
                LANLENOR.Class.Interruptor4X.Gravar(ChaveColuna4X(), larguraLogica.ToString(System.Globalization.CultureInfo.InvariantCulture));
            };

            // Duplo clique volta ao padrão.
            mDivisoriaColuna4X.DoubleClick += delegate
            {
                mLarguraColunaDesejada4X = E4X(V4X_COLUNA_DIREITA);
                AjustarLarguraColuna4X();
                // An empty value fails the parse on the next load, so the default width is kept.
                LANLENOR.Class.Interruptor4X.Gravar(ChaveColuna4X(), String.Empty);
            };

            // Each resize of the root re-clamps the column to the new bounds.
            mRaiz4X.Resize += delegate { AjustarLarguraColuna4X(); };
        }

        // Ajusta a coluna direita à largura desejada, dentro dos limites do painel.
        private void AjustarLarguraColuna4X()
        {
            if (mDivisoriaColuna4X == null || mRaiz4X.ClientSize.Width <= 0)
            {
                return;
            }
            // The room left after padding and the divider. The maximum keeps the central area at
            // least E4X(V4X_DESGASTE_MINIMO) wide. When the window is too narrow, the maximum
            // falls back to the minimum and the column stays at E4X(300).
            int larguraCentral = mRaiz4X.ClientSize.Width - mRaiz4X.Padding.Horizontal - mDivisoriaColuna4X.Width;
            int minimaDireita = E4X(300);
            int maximaDireita = Math.Max(minimaDireita, larguraCentral - E4X(V4X_DESGASTE_MINIMO));
            int desejada = Math.Max(minimaDireita, Math.Min(maximaDireita, mLarguraColunaDesejada4X));
            if (desejada != mColunaDireita4X.Width)
            {
                mColunaDireita4X.Width = desejada;
            }
        }
    }

}
