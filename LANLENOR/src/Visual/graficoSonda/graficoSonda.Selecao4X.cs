/*
 * Selects one LinhaSonda4X row as the chosen sonda, moves the shared gspDesgasteTempo plot into
 * that row, and paints each row's info, value and clock area, plus the empty-list and footer
 * texts. Selection arrives from row clicks (AoClicarLinha4X) and from grid selection changes
 * (AoMudarSelecaoGrade4X). Both pass through ExecutarPasso4X to SelecionarSonda4X, which updates
 * mSondaEscolhido4X, reparents the plot, redraws the row that lost it and may replot. A
 * restartable timer (AgendarSincronia4X, then AoSincronizar4X) copies the main plot's X range into
 * the shared range and triggers RedesenharLinhas4X. CalcularEscalas4X must set mYMin4X and mYMax4X
 * before EstilizarPlot4X builds Y ticks from them.
 */
using LANLENOR.Class;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace LANLENOR.Visual.graficoSonda
{
    public partial class graficoSonda : Form, Class.IFormularioTraduzivel
    {
        /// <summary>
        /// Row click handler, shared by each control whose Tag holds a LinhaSonda4X; a click either
        /// opens the empty-reading menu or makes that row the chosen sonda.
        /// </summary>
        private void AoClicarLinha4X(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left) return;
            LinhaSonda4X linha = ((Control)sender).Tag as LinhaSonda4X;
            if (linha == null) return;
            // AreaRelogio is in the panel's coordinates, so the clock test is made only when the
            // panel itself raised the event; a click on a child control with the same Tag always
            // selects the row.
            if (sender == linha.Painel && linha.AreaRelogio.Contains(e.Location))
            {
                ExecutarPasso4X(() => AbrirMenuVazio4X(linha), "menuVazio");
                return;
            }
            // Passing true marks the selection as coming from a row, so SelecionarSonda4X also
            // clears a grid selection that belongs to another sonda.
            ExecutarPasso4X(() => SelecionarSonda4X(linha.IdSonda, true), "escolher");
        }

        private void AoMoverNaLinha4X(object sender, MouseEventArgs e)
        {
            Control painel = (Control)sender;
            LinhaSonda4X linha = painel.Tag as LinhaSonda4X;
            if (linha == null) return;
            bool sobreRelogio = linha.AreaRelogio.Contains(e.Location);
            bool escolhida = string.Equals(linha.IdSonda, mSondaEscolhido4X, StringComparison.Ordinal);
            // The hand cursor marks something clickable: the clock area, or any row that is not
            // yet chosen.
            painel.Cursor = sobreRelogio || !escolhida ? Cursors.Hand : Cursors.Default;
            string dica = sobreRelogio ? Texto4X("botaoVazios") : string.Empty;
            // The tooltip is set only when its text changes, so moving inside one area does not
            // reset the tooltip on every mouse event.
            if (mDica4X.GetToolTip(painel) != dica) mDica4X.SetToolTip(painel, dica);
        }

        private void AoMudarSelecaoGrade4X(object sender, EventArgs e)
        {
            // With no mouse button down and no key flagged in the grid, the selection change did
            // not come from the user, so the grid must not move the chosen sonda.
            if (Control.MouseButtons == MouseButtons.None && !mTeclaNaGrade4X)
            {
                // When a list highlight is showing, the grid's own selection is undone after the
                // current event finishes, and the list highlight is shown again.
                if (!mMisturado4X && mDestaqueLista4X != null && dgvDatosDesgasteTempo.SelectedRows.Count > 0 && this.IsHandleCreated)
                {
                    this.BeginInvoke(new System.Action(() =>
                    {
                        // The deferred call runs later, so the form and the highlight state are
                        // checked again before touching the grid.
                        if (this.IsDisposed || mMisturado4X || mDestaqueLista4X == null) return;
                        dgvDatosDesgasteTempo.ClearSelection();
                        ApresentarDestaqueDaLista4X(true);
                    }));
                }
                return;
            }
            // A user-driven grid selection replaces the highlight that was coming from the list.
            LimparDestaqueDaLista4X();
            int linhaIdx;
            // Only materialized rows have cells in _cacheGridDesgaste, so other indexes are
            // ignored.
            if (!TryObterRowIndexSelecionadoValido(out linhaIdx) || !_linhasMaterializadas.Contains(linhaIdx)) return;
            string[] celulas = _cacheGridDesgaste[linhaIdx];
            string id = celulas != null && celulas.Length > V4X_COLUNA_SONDA_GRADE ? celulas[V4X_COLUNA_SONDA_GRADE] : null;
            // Empty ids, the current sonda, and ids that have no row are skipped, so selecting in
            // the grid never picks a sonda that is missing from the list.
            if (string.IsNullOrEmpty(id) || string.Equals(id, mSondaEscolhido4X, StringComparison.Ordinal) || LinhaDe4X(id) == null) return;
            ExecutarPasso4X(() => SelecionarSonda4X(id, false), "escolherPelaGrade");
        }

        /// <summary>
        /// Central selection step: both the row and grid paths end here, and the order below
        /// matters because later steps read the new mSondaEscolhido4X.
        /// </summary>
        private void SelecionarSonda4X(string id, bool pelaLinha)
        {
            // Choosing the current sonda again does nothing, so repeated clicks cost no redraw.
            if (string.Equals(id, mSondaEscolhido4X, StringComparison.Ordinal)) return;
            LinhaSonda4X anterior = LinhaDe4X(mSondaEscolhido4X);
            LinhaSonda4X linha = LinhaDe4X(id);
            // An unknown id leaves mSondaEscolhido4X and the plot untouched.
            if (linha == null) return;

            mSondaEscolhido4X = id;
            AoEscolherSondaNoGrafico4X(id);
            PintarPeca4X();
            // The shared plot moves into the new row before times and series are redrawn, so they
            // land in the right control.
            ColocarGraficoPrincipal4X(linha);

            // The main time range is reset only when the old or the new row has its own period;
            // otherwise the shared range stays as it is.
            if ((anterior != null && anterior.PeriodoProprio) || linha.PeriodoProprio)
                DefinirTempoDoPrincipal4X(linha);
            if (anterior != null)
            {
                // The previous row loses the shared plot, so its own small chart is redrawn and
                // its panel repainted to remove the accent bar.
                DesenharGraficoLinha4X(anterior);
                anterior.Painel.Invalidate();
            }
            if (pelaLinha) LimparSelecaoDeOutraSondaNaGrade4X(id);
            if (TemCacheParaReplotar()) ReplotarAdaptativoPreservandoZoom();
            // Repainting the new row draws its accent bar and the default cursor state.
            linha.Painel.Invalidate();
        }

        /// <summary>
        /// Keeps a grid row selected only while it belongs to the sonda just chosen from the list;
        /// any other grid selection is cleared.
        /// </summary>
        private void LimparSelecaoDeOutraSondaNaGrade4X(string id)
        {
            int row;
            if (!TryObterRowIndexSelecionadoValido(out row)) return;
            string[] celulas = _cacheGridDesgaste[row];
            string idDaSelecao = celulas != null && celulas.Length > V4X_COLUNA_SONDA_GRADE ? celulas[V4X_COLUNA_SONDA_GRADE] : null;
            if (!string.Equals(idDaSelecao, id, StringComparison.Ordinal)) dgvDatosDesgasteTempo.ClearSelection();
        }

        /// <summary>
        /// Restyles every row and hosts gspDesgasteTempo in the given row; a null row hides the
        /// shared plot.
        /// </summary>
        private void ColocarGraficoPrincipal4X(LinhaSonda4X linha)
        {
            foreach (LinhaSonda4X item in mLinhas4X)
            {
                bool principal = ReferenceEquals(item, linha);
                Color fundo = principal ? V4X_FUNDO_ESCOLHIDA : Tema4X.Fundo;
                // Colors are assigned only when they differ, so an unchanged row is not
                // invalidated.
                if (item.Painel.BackColor != fundo)
                {
                    item.Painel.BackColor = fundo;
                    item.AreaGrafico.BackColor = fundo;
                }
                item.Painel.Cursor = principal ? Cursors.Default : Cursors.Hand;
                item.AreaGrafico.Cursor = item.Painel.Cursor;
                // The chosen row hides its own chart because the shared plot takes its place in
                // AreaGrafico.
                if (principal && item.Grafico != null) ((Control)item.Grafico).Visible = false;
            }

            if (linha == null)
            {
                ((Control)gspDesgasteTempo).Visible = false;
                return;
            }

            // The plot is reparented only when needed; adding it to a new parent removes it from
            // the old row.
            if (!ReferenceEquals(((Control)gspDesgasteTempo).Parent, linha.AreaGrafico))
            {
                linha.AreaGrafico.Controls.Add((Control)gspDesgasteTempo);
                ((Control)gspDesgasteTempo).Dock = DockStyle.Fill;
            }
            ((Control)gspDesgasteTempo).BringToFront();
            ((Control)gspDesgasteTempo).Visible = !mDadosCarregados4X || linha.Leituras > 0;
        }

        /// <summary>
        /// Builds a hash over the identity of each time list in _dadosPorSonda; it changes when a
        /// list object is replaced, but not when a list's contents change in place.
        /// </summary>
        private long AssinaturaListas4X()
        {
            long assinatura = 23;
            if (_dadosPorSonda == null) return assinatura;
            foreach (var par in _dadosPorSonda.Values)
                assinatura = assinatura * 31 + (par.Item2 == null ? 0 : RuntimeHelpers.GetHashCode(par.Item2));
            return assinatura;
        }

        /// <summary>
        /// Removes the rule stored in mTravaY4X from the plot and forgets it; this method adds no
        /// new rule.
        /// </summary>
        private void AplicarTravaY4X(ScottPlot.Plot plot)
        {
            if (mTravaY4X != null) plot.Axes.Rules.Remove(mTravaY4X);
            mTravaY4X = null;
        }

        private void EsconderDestaqueDeOutraSonda4X()
        {
            // Marker and crosshair stay visible when no highlight sonda or no chosen sonda is
            // known, or when the two ids match; they are hidden only when the highlight belongs to
            // another sonda.
            bool visivel = string.IsNullOrEmpty(_ultimoDestaqueIdSonda)
                || string.IsNullOrEmpty(mSondaEscolhido4X)
                || string.Equals(_ultimoDestaqueIdSonda, mSondaEscolhido4X, StringComparison.Ordinal);
            if (_marcadorSelecao != null) _marcadorSelecao.IsVisible = visivel;
            if (_crosshairSelecao != null) _crosshairSelecao.IsVisible = visivel;
        }

        private void AgendarSincronia4X()
        {
            // After DescartarLinhas4X nulls the timer, scheduling does nothing.
            if (mTimerSincronia4X == null || this.IsDisposed) return;
            // Stopping and restarting resets the interval, so a burst of calls yields a single
            // tick after the last one.
            mTimerSincronia4X.Stop();
            mTimerSincronia4X.Start();
        }

        private void AoSincronizar4X(object sender, EventArgs e)
        {
            // The tick stops the timer first, so each schedule runs at most once.
            mTimerSincronia4X.Stop();
            if (this.IsDisposed) return;
            try
            {
                // The pending flag is consumed here, so a redraw request made before this tick is
                // served only once.
                bool redesenhar = mRedesenhoPendente4X;
                mRedesenhoPendente4X = false;
                bool detalhar = false;
                if (((Control)gspDesgasteTempo).Visible && PlotPronto())
                {
                    ScottPlot.AxisLimits faixa = ((ScottPlot.WinForms.FormsPlotBase)gspDesgasteTempo).Plot.Axes.GetLimits();
                    // Only a real, changed range is accepted: right must exceed left, and left
                    // must lie after V4X_OADATE_ANO_2000, which screens out an axis still at
                    // near-zero default limits.
                    if (faixa.Right > faixa.Left && faixa.Left > V4X_OADATE_ANO_2000
                        && (faixa.Left != mFaixaPrincipalXMin4X || faixa.Right != mFaixaPrincipalXMax4X))
                    {
                        detalhar = true;
                        mFaixaPrincipalXMin4X = faixa.Left;
                        mFaixaPrincipalXMax4X = faixa.Right;
                        LinhaSonda4X principal = LinhaDe4X(mSondaEscolhido4X);
                        // A chosen row with its own period keeps its range private; otherwise the
                        // main range becomes the shared range, and the other rows are redrawn with
                        // it.
                        if (principal == null || !principal.PeriodoProprio)
                        {
                            mUltimoXMin4X = faixa.Left;
                            mUltimoXMax4X = faixa.Right;
                            redesenhar = true;
                        }
                    }
                }
                if (redesenhar) RedesenharLinhas4X();
                if (detalhar)
                {
                    // A changed visible range also re-runs downsampling and asks for detail for
                    // that range.
                    AgendarRecomputoDownsample();
                    PedirDetalheDaFaixa4X();
                }
            }
            catch (Exception erro)
            {
                Class.ErroHelper.Registrar(erro, "graficoSonda.AoSincronizar4X");
            }
        }

        /// <summary>
        /// Paint handler for one row: separator, accent bar when chosen, info column on the left
        /// and value column on the right.
        /// </summary>
        private void DesenharLinha4X(object sender, PaintEventArgs e)
        {
            Control painel = (Control)sender;
            LinhaSonda4X linha = painel.Tag as LinhaSonda4X;
            if (linha == null) return;
            Graphics g = e.Graphics;
            bool escolhida = string.Equals(linha.IdSonda, mSondaEscolhido4X, StringComparison.Ordinal);
            using (Pen pen = new Pen(Tema4X.Separador)) g.DrawLine(pen, 0, painel.Height - 1, painel.Width, painel.Height - 1);
            if (escolhida)
            {
                using (SolidBrush brush = new SolidBrush(Tema4X.Acento)) g.FillRectangle(brush, 0, 0, E4X(3), painel.Height);
            }

            // The info column starts at E4X(18) and ends E4X(8) before V4X_LARGURA_INFO; the text
            // widths below are derived from this span.
            int informacaoX = E4X(18);
            int informacaoLargura = E4X(V4X_LARGURA_INFO) - informacaoX - E4X(8);
            Color cor = linha.Nivel != null ? linha.Nivel.Cor : Tema4X.Texto3;
            Estilo4X.Ponto(g, informacaoX + E4X(5), E4X(24), E4X(10), cor);
            Estilo4X.Escrever(g, linha.Nome, mEstilo4X.FonteNegrito, Tema4X.Texto, informacaoX + E4X(16), E4X(14), informacaoLargura - E4X(16), E4X(20));
            // The measured name width is capped at the text box width, so the calibration seal
            // never starts beyond the info column.
            int larguraNome = System.Math.Min(Estilo4X.Medir(g, linha.Nome ?? string.Empty, mEstilo4X.FonteNegrito).Width, informacaoLargura - E4X(16));
            DesenharSeloCalibracao4X(g, linha, informacaoX + E4X(16) + larguraNome + E4X(8), E4X(24), informacaoX + informacaoLargura);
            Estilo4X.Escrever(g, LinhaDeBaixo4X(linha), mEstilo4X.FontePequena, Tema4X.Texto3, informacaoX, E4X(38), informacaoLargura, E4X(18));
            if (mDadosCarregados4X)
            {
                string texto;
                Color fundo;
                Color corTexto;
                TextoDoEstado4X(linha, out texto, out fundo, out corTexto);
                int larguraSelo = mEstilo4X.Selo(g, texto, informacaoX - E4X(2), E4X(70), E4X(V4X_LARGURA_INFO) - E4X(30), fundo, corTexto);
                // The clock rectangle is stored on each paint, right after the status pill;
                // AoClicarLinha4X and AoMoverNaLinha4X test clicks and moves against it.
                linha.AreaRelogio = DesenharRelogioDaLinha4X(g, linha, informacaoX - E4X(2) + larguraSelo + E4X(6), E4X(70));
                string regra = TextoRegraDaLinha4X(linha.IdSonda);
                if (!string.IsNullOrEmpty(regra)) Estilo4X.Escrever(g, regra, mEstilo4X.FontePequena, Tema4X.Acento, informacaoX, E4X(88), informacaoLargura, E4X(18));
                // The profile text moves from E4X(88) down to E4X(106) when a rule line already
                // occupies E4X(88).
                if (linha.Perfil != null && !linha.Perfil.EhStandard)
                    Estilo4X.Escrever(g, Texto4X("perfilDaSonda", linha.Perfil.Titulo), mEstilo4X.FontePequena, Tema4X.Acento, informacaoX, E4X(string.IsNullOrEmpty(regra) ? 88 : 106), informacaoLargura, E4X(18));
            }
            else linha.AreaRelogio = Rectangle.Empty;

            // The value column is right-aligned to E4X(16) from the panel edge, and each text box
            // in it is E4X(V4X_LARGURA_VALOR) - E4X(20) wide.
            int valorFim = painel.Width - E4X(16);
            int valorLargura = E4X(V4X_LARGURA_VALOR) - E4X(20);
            string numero = linha.UltimoValor.HasValue ? Texto4X("valorMm", Numero4X(linha.UltimoValor.Value)) : Texto4X("valorVazio");
            Color corNumero = linha.UltimoValor.HasValue ? Tema4X.Texto : Tema4X.Texto3;
            TextRenderer.DrawText(g, numero, mFonteValor4X, new Rectangle(valorFim - valorLargura, E4X(12), valorLargura, E4X(28)), corNumero, TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.Right | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
            if (linha.LimiteMm.HasValue)
                TextRenderer.DrawText(g, Texto4X("deLimite", Numero4X(linha.LimiteMm.Value)), mEstilo4X.FontePequena, new Rectangle(valorFim - valorLargura, E4X(42), valorLargura, E4X(18)), Tema4X.Texto3, TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.Right | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
            else
                TextRenderer.DrawText(g, Texto4X("semLimite"), mEstilo4X.FontePequena, new Rectangle(valorFim - valorLargura, E4X(42), valorLargura, E4X(34)), Tema4X.Texto3, TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.Right | TextFormatFlags.WordBreak);
            if (linha.Percentual.HasValue) TextRenderer.DrawText(g, Texto4X("percentual", linha.Percentual.Value.ToString("0", System.Globalization.CultureInfo.CurrentCulture)), mEstilo4X.FontePequena, new Rectangle(valorFim - valorLargura, E4X(60), valorLargura, E4X(18)), Tema4X.Texto3, TextFormatFlags.NoPrefix | TextFormatFlags.Right | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
        }

        /// <summary>
        /// Joins serial number, registry entry text and last reading time with " · "; parts that
        /// are absent are left out, and no parts yields an empty string.
        /// </summary>
        private string LinhaDeBaixo4X(LinhaSonda4X linha)
        {
            List<string> partes = new List<string>();
            if (!string.IsNullOrWhiteSpace(linha.NumeroSerie)) partes.Add(Texto4X("numeroSerie", linha.NumeroSerie.Trim()));
            RegistroSonda4X registro;
            if (linha.IdSonda != null && mRegistros4X.TryGetValue(linha.IdSonda, out registro))
            {
                string entrada = TextoEntradaDoRegistro4X(registro);
                if (entrada.Length > 0) partes.Add(entrada);
            }
            // The last-reading part appears only after data is loaded; before that, nothing is
            // said about readings.
            if (mDadosCarregados4X) partes.Add(linha.Ultima.HasValue ? Texto4X("ultima", HoraCurta4X(linha.Ultima.Value)) : Texto4X("semLeituraLinha"));
            return string.Join(" · ", partes);
        }

        /// <summary>
        /// A reading on the same calendar date as mUltimaGeral4X shows only "HH:mm"; e.g. overall
        /// last 14:00 and reading 09:30 that day gives "09:30". Any other date, or no overall time,
        /// prefixes the translated "formatoDia" pattern.
        /// </summary>
        private string HoraCurta4X(DateTime horario)
        {
            return mUltimaGeral4X.HasValue && horario.Date == mUltimaGeral4X.Value.Date
                ? horario.ToString("HH:mm", System.Globalization.CultureInfo.CurrentCulture)
                : horario.ToString(Texto4X("formatoDia") + " HH:mm", System.Globalization.CultureInfo.CurrentCulture);
        }

        private void TextoDoEstado4X(LinhaSonda4X linha, out string texto, out Color fundo, out Color cor)
        {
            if (linha.Nivel != null)
            {
                texto = linha.Nivel.Nome;
                fundo = linha.Nivel.FundoPilula;
                cor = linha.Nivel.TextoPilula;
                return;
            }
            // Without a level, zero readings and missing limit get different texts, both on
            // V4X_FUNDO_SEM_ESTADO.
            texto = linha.Leituras == 0 ? Texto4X("estadoSemLeitura") : Texto4X("estadoSemLimite");
            fundo = V4X_FUNDO_SEM_ESTADO;
            cor = Tema4X.Texto2;
        }

        private static string Numero4X(double valor)
        {
            // Up to two decimals with no trailing zeros in the current culture: 7.0 gives "7",
            // 12.5 gives "12.5", 3.456 gives "3.46".
            return valor.ToString("0.##", System.Globalization.CultureInfo.CurrentCulture);
        }

        private void DesenharSemLeitura4X(object sender, PaintEventArgs e)
        {
            Control painel = (Control)sender;
            LinhaSonda4X linha = painel.Tag as LinhaSonda4X;
            // Paints only once data is loaded and the row has no readings, matching the case where
            // ColocarGraficoPrincipal4X hides the plot.
            if (linha == null || !mDadosCarregados4X || linha.Leituras > 0) return;
            string texto = Texto4X("nenhumaLeitura");
            Size medida = Estilo4X.Medir(e.Graphics, texto, mEstilo4X.FonteTexto);
            int iconeLargura = mIconeInfo4X == null ? 0 : mIconeInfo4X.Width + E4X(8);
            // Icon plus text are centered as one block: a 400-wide panel, a 120-wide text and a
            // 24-wide icon block give x = (400 - 120 - 24) / 2 = 128.
            int x = (painel.Width - medida.Width - iconeLargura) / 2;
            int y = painel.Height / 2;
            if (mIconeInfo4X != null) e.Graphics.DrawImage(mIconeInfo4X, x, y - mIconeInfo4X.Height / 2);
            TextRenderer.DrawText(e.Graphics, texto, mEstilo4X.FonteTexto, new Rectangle(x + iconeLargura, y - E4X(12), medida.Width + E4X(8), E4X(24)), Tema4X.Texto2, TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
        }

        private void DesenharListaVazia4X(object sender, PaintEventArgs e)
        {
            // Paints only when the list has no rows; the text tells loading apart from an empty
            // result.
            if (mLinhas4X.Count > 0) return;
            Control painel = (Control)sender;
            string texto = mDadosCarregados4X ? Texto4X("nenhumaSonda") : Texto4X("carregandoSondas");
            TextRenderer.DrawText(e.Graphics, texto, mEstilo4X.FonteTexto, painel.ClientRectangle, Tema4X.Texto2, TextFormatFlags.HorizontalCenter | TextFormatFlags.NoPrefix | TextFormatFlags.VerticalCenter);
        }

        private void DesenharRodapeDesgaste4X(object sender, PaintEventArgs e)
        {
            Control rodape = (Control)sender;
            Estilo4X.DesenharLinhaDeCima(e.Graphics, rodape.Width);
            int direita = 0;
            string aviso = AvisoDoRodapeDesgaste4X();
            string dicas = (mLinhas4X.Count > 1 ? Texto4X("dicaLinhas") + " · " : string.Empty) + Texto4X("dicaMouseGrafico");
            // When a warning is present, the hints get about 60% of the width; without one they
            // get the full width minus both margins.
            int disponivel = aviso.Length > 0 ? (int)(rodape.Width * 0.6) - E4X(16) : rodape.Width - E4X(32);
            direita = Estilo4X.Escrever(e.Graphics, dicas, mEstilo4X.FontePequena, Tema4X.Texto2, E4X(16), 0, disponivel, rodape.Height);
            if (aviso.Length > 0)
            {
                // Escrever's return value is treated as the right edge of the hints; the warning
                // uses what remains minus E4X(48), clamped at zero, and ends E4X(16) from the
                // right edge.
                int avisoMaximo = System.Math.Max(0, rodape.Width - E4X(48) - direita);
                TextRenderer.DrawText(e.Graphics, aviso, mEstilo4X.FontePequena, new Rectangle(rodape.Width - E4X(16) - avisoMaximo, 0, avisoMaximo, rodape.Height), Tema4X.Texto2, TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.Right | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
            }
        }

        private void DescartarLinhas4X()
        {
            // Stops and disposes the sync timer; nulling it makes later AgendarSincronia4X calls
            // no-ops.
            if (mTimerSincronia4X != null)
            {
                mTimerSincronia4X.Stop();
                mTimerSincronia4X.Dispose();
                mTimerSincronia4X = null;
            }
        }

        private static ScottPlot.Color Cor4X(Color cor)
        {
            return ScottPlot.Color.FromColor(cor);
        }

        private static ScottPlot.Color Cor4X(Color cor, double alfa)
        {
            return ScottPlot.Color.FromColor(cor).WithAlpha(alfa);
        }

        /// <summary>
        /// Returns cached double arrays for one sonda's times and values; it returns false with
        /// null outputs when the id is empty, no data exists, the time list is empty, or the value
        /// count differs from the time count.
        /// </summary>
        private bool SerieDaSonda4X(string idSonda, out double[] xs, out double[] ys)
        {
            xs = null; ys = null;
            Tuple<string, List<DateTime>, List<double>> origem;
            if (string.IsNullOrEmpty(idSonda) || _dadosPorSonda == null || !_dadosPorSonda.TryGetValue(idSonda, out origem) || origem.Item2 == null || origem.Item2.Count == 0 || origem.Item3 == null || origem.Item3.Count != origem.Item2.Count)
                return false;
            SerieCache4X cache;
            // The cache is reused only while it points at the same time-list instance with the
            // same count; replacing or growing the list rebuilds both arrays.
            if (!mSeries4X.TryGetValue(idSonda, out cache) || !ReferenceEquals(cache.Origem, origem.Item2) || cache.Contagem != origem.Item2.Count)
            {
                cache = new SerieCache4X
                {
                    Origem = origem.Item2,
                    Contagem = origem.Item2.Count,
                    Xs = ConverterDateTimeParaDoubleArray(origem.Item2),
                    Ys = origem.Item3.ToArray()
                };
                mSeries4X[idSonda] = cache;
            }
            xs = cache.Xs; ys = cache.Ys;
            return true;
        }

        /// <summary>
        /// Data version hash over key, time count and time-list identity; it changes when a sonda
        /// is added or removed, or when a list is replaced or changes length.
        /// </summary>
        private long VersaoDados4X()
        {
            long assinatura = 17;
            if (_dadosPorSonda == null) return assinatura;
            foreach (var par in _dadosPorSonda)
            {
                assinatura = assinatura * 31 + par.Key.GetHashCode();
                assinatura = assinatura * 31 + (par.Value.Item2 == null ? 0 : par.Value.Item2.Count);
                assinatura = assinatura * 31 + (par.Value.Item2 == null ? 0 : RuntimeHelpers.GetHashCode(par.Value.Item2));
            }
            return assinatura;
        }

        /// <summary>
        /// Computes the shared axis limits for all rows: Y from every finite value and limit, X
        /// from the valid time span.
        /// </summary>
        private void CalcularEscalas4X()
        {
            // Both Y bounds start at zero, so zero is always inside the range, and mYMin4X stays 0
            // unless some value is negative.
            double alturaMaxima = 0;
            double alturaMinima = 0;
            double xMinimo = double.MaxValue;
            double xMaximo = double.MinValue;
            foreach (LinhaSonda4X linha in mLinhas4X)
            {
                double[] xs;
                double[] ys;
                if (SerieDaSonda4X(linha.IdSonda, out xs, out ys))
                {
                    // Times before V4X_OADATE_ANO_2000 are skipped, together with their values;
                    // the first valid time and the last time are taken as the extent, which
                    // assumes ascending times.
                    int inicio = PrimeiroHorarioValido4X(xs);
                    if (inicio < xs.Length)
                    {
                        xMinimo = System.Math.Min(xMinimo, xs[inicio]);
                        xMaximo = System.Math.Max(xMaximo, xs[xs.Length - 1]);
                    }
                    for (int i = inicio; i < ys.Length; i++)
                    {
                        double valor = ys[i];
                        if (double.IsNaN(valor) || double.IsInfinity(valor)) continue;
                        alturaMaxima = System.Math.Max(alturaMaxima, valor);
                        alturaMinima = System.Math.Min(alturaMinima, valor);
                    }
                }
                // A row's limit raises the top even when that row has no series, so the limit line
                // stays in view.
                if (linha.LimiteMm.HasValue) alturaMaxima = System.Math.Max(alturaMaxima, linha.LimiteMm.Value);
            }
            // An empty or flat range becomes min..min+10, so the step below never gets a zero
            // span.
            if (alturaMaxima <= alturaMinima) alturaMaxima = alturaMinima + 10d;
            // The step aims at two divisions over the range plus 5% headroom; the top and a
            // negative bottom are then rounded outward to whole steps.
            double passo = PassoBonito4X((alturaMaxima - alturaMinima) * 1.05 / 2d);
            mYMax4X = System.Math.Ceiling(alturaMaxima * 1.05 / passo) * passo;
            mYMin4X = alturaMinima < 0 ? System.Math.Floor(alturaMinima * 1.05 / passo) * passo : 0;
            // A real span gets 1% padding on each side; a single time gets one hour (1/24 of an
            // OADate day) on each side; no valid time leaves both X bounds NaN.
            if (xMinimo < xMaximo)
            {
                double folga = (xMaximo - xMinimo) * 0.01d;
                mXMin4X = xMinimo - folga;
                mXMax4X = xMaximo + folga;
            }
            else if (xMinimo == xMaximo && xMinimo != double.MaxValue)
            {
                mXMin4X = xMinimo - 1d / 24d;
                mXMax4X = xMaximo + 1d / 24d;
            }
            else
            {
                mXMin4X = double.NaN;
                mXMax4X = double.NaN;
            }
        }

        /// <summary>
        /// Index of the first time at or after V4X_OADATE_ANO_2000; it returns xs.Length when none
        /// qualifies.
        /// </summary>
        private static int PrimeiroHorarioValido4X(double[] xs)
        {
            int i = 0;
            while (i < xs.Length && xs[i] < V4X_OADATE_ANO_2000) i++;
            return i;
        }

        private static double PassoBonito4X(double minimo)
        {
            // A nonpositive, NaN or infinite minimum returns step 1.
            if (minimo <= 0 || double.IsNaN(minimo) || double.IsInfinity(minimo)) return 1;
            // The decade is the power of 10 at or below the minimum; the first
            // entry of V4X_PASSOS_BONITOS that reaches the minimum is then scaled by it, and the
            // return after the loop falls back to one step past the last entry.
            double dezena = System.Math.Pow(10d, System.Math.Floor(System.Math.Log10(minimo)));
            for (int i = 0; i < V4X_PASSOS_BONITOS.Length; i++)
                if (V4X_PASSOS_BONITOS[i] * dezena >= minimo - 1e-9) return V4X_PASSOS_BONITOS[i] * dezena;
            return 10d * dezena;
        }

        /// <summary>
        /// Tells whether a step equals a V4X_PASSOS_BONITOS entry, or 10, times a power of ten,
        /// within 1e-6.
        /// </summary>
        private static bool PassoEhBonito4X(double passo)
        {
            if (passo <= 0) return false;
            // The 1e-9 nudge keeps exact powers such as 1000, whose Log10 may come out just under
            // 3, in the right decade; e.g. 0.25 gives decade 0.1 and mantissa 2.5.
            double dezena = System.Math.Pow(10d, System.Math.Floor(System.Math.Log10(passo) + 1e-9));
            double correcao = passo / dezena;
            for (int i = 0; i < V4X_PASSOS_BONITOS.Length; i++)
                if (System.Math.Abs(correcao - V4X_PASSOS_BONITOS[i]) < 0.000001d) return true;
            return System.Math.Abs(correcao - 10d) < 0.000001d;
        }

        /// <summary>
        /// Applies the shared look to a plot: one background color, no titles or legend, and only a
        /// bottom frame line.
        /// </summary>
        private void EstilizarPlot4X(ScottPlot.Plot plot, Color fundo, double alturaPx)
        {
            plot.FigureBackground.Color = Cor4X(fundo);
            plot.DataBackground.Color = Cor4X(fundo);
            plot.Title(string.Empty);
            plot.XLabel(string.Empty);
            plot.YLabel(string.Empty);
            plot.HideLegend();
            // Fixed padding keeps the data area at the same offsets whatever the tick label widths
            // are.
            plot.Layout.Fixed(new ScottPlot.PixelPadding(V4X_GRAFICO_ESQUERDA, V4X_GRAFICO_DIREITA, V4X_GRAFICO_BAIXO, 8f));
            plot.Axes.Left.FrameLineStyle.Width = 0f;
            plot.Axes.Right.FrameLineStyle.Width = 0f;
            plot.Axes.Top.FrameLineStyle.Width = 0f;
            plot.Axes.Bottom.FrameLineStyle.Width = 1f;
            plot.Axes.Bottom.FrameLineStyle.Color = Cor4X(Tema4X.Borda);
            plot.Axes.Left.MajorTickStyle.Length = 0f;
            plot.Axes.Left.MinorTickStyle.Length = 0f;
            plot.Axes.Bottom.MajorTickStyle.Length = 3f;
            plot.Axes.Bottom.MajorTickStyle.Color = Cor4X(Tema4X.Borda);
            plot.Axes.Bottom.MinorTickStyle.Length = 0f;
            EstilizarTextoEixo4X(plot.Axes.Left.TickLabelStyle, Tema4X.Texto3);
            EstilizarTextoEixo4X(plot.Axes.Bottom.TickLabelStyle, Tema4X.Texto2);
            plot.Grid.MajorLineColor = Cor4X(V4X_COR_GRADE);
            plot.Grid.MinorLineWidth = 0f;
            plot.Grid.XAxisStyle.MajorLineStyle.Width = 0f;
            // The bottom axis is swapped for a DateTime axis only once, and the new axis gets its
            // label style again.
            if (!(plot.Axes.Bottom is ScottPlot.AxisPanels.DateTimeXAxis))
            {
                plot.Axes.DateTimeTicksBottom();
                EstilizarTextoEixo4X(plot.Axes.Bottom.TickLabelStyle, Tema4X.Texto2);
            }
            var dataEixo = plot.Axes.Bottom as ScottPlot.AxisPanels.DateTimeXAxis;
            var geradorData = dataEixo == null ? null : dataEixo.TickGenerator as ScottPlot.TickGenerators.DateTimeAutomatic;
            if (geradorData != null) geradorData.LabelFormatter = FormatarHora4X;
            // Y ticks come from mYMin4X and mYMax4X, so CalcularEscalas4X must run before this
            // call.
            plot.Axes.Left.TickGenerator = MarcasDesgaste4X(alturaPx);
        }

        private static void EstilizarTextoEixo4X(ScottPlot.LabelStyle estilo, Color cor)
        {
            estilo.FontName = "Segoe UI";
            estilo.FontSize = 11f;
            estilo.ForeColor = Cor4X(cor);
        }

        /// <summary>
        /// Builds manual Y ticks from mYMin4X to mYMax4X, using the most divisions that fit the
        /// pixel height and still give a nice step.
        /// </summary>
        private ScottPlot.TickGenerators.NumericManual MarcasDesgaste4X(double alturaPx)
        {
            double intervalo = mYMax4X - mYMin4X;
            // 24 and 8 pixels are taken off the height, with at least 20 kept, before dividing by
            // V4X_ALTURA_TICK_Y; at least two divisions are allowed.
            double disponivel = System.Math.Max(20d, alturaPx - 24d - 8d);
            int maximoDivisoes = System.Math.Max(2, (int)(disponivel / V4X_ALTURA_TICK_Y));
            int divisoes = 2;
            // Searches from the most divisions down; e.g. range 40 with five allowed tries step 8,
            // then 10, and so on. If none is nice, two divisions are used.
            for (int candidata = maximoDivisoes; candidata >= 2; candidata--)
            {
                if (PassoEhBonito4X(intervalo / candidata)) { divisoes = candidata; break; }
            }
            double passo = intervalo / divisoes;
            var gerador = new ScottPlot.TickGenerators.NumericManual();
            for (int i = 0; i <= divisoes; i++)
            {
                double valor = mYMin4X + passo * i;
                string texto = valor.ToString("0.##", System.Globalization.CultureInfo.CurrentCulture);
                // Only the top tick carries the millimetre text from "valorMm"; the others show
                // the bare number.
                gerador.AddMajor(valor, i == divisoes ? Texto4X("valorMm", texto) : texto);
            }
            return gerador;
        }
    }
}
