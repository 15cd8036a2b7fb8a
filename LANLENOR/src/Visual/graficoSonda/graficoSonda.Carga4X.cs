/*
 * Manages the heat-scale legend over the part panel (a full ruler or a minimized chip, placed by
 * stored fractions of the free space) and the maximize/restore toggle of the right column, which
 * Escape can also undo. Background loading uses a generation counter and a
 * CancellationTokenSource, so a newer load or closing the form makes older results be discarded.
 * The results are copied into the form's lists and dictionaries, plotted, and followed by the
 * grid's paging setup. The database queries first summarize each probe and then read either raw
 * rows or per-probe time bins built with PostgreSQL date_bin, depending on the total row count.
 */
using Npgsql;
using LANLENOR.BD;
using LANLENOR.Class;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace LANLENOR.Visual.graficoSonda
{
    public partial class graficoSonda : System.Windows.Forms.Form, LANLENOR.Class.IFormularioTraduzivel
    {
        /// <summary>
        /// When mostrar is false, both the ruler and the chip are hidden. Otherwise the controls
        /// are created if needed, the title and five tick labels are set for the current mode, and
        /// exactly one of ruler or chip is shown, chosen by mReguaMinimizada4X. Example in MistoMm
        /// mode with a largest thickness of 2.0: the marks become "0 mm", "0.5 mm", "1.0 mm", "1.5
        /// mm" and "2.0 mm", using the current culture's decimal separator.
        /// </summary>
        private void AtualizarRegua4X(bool mostrar)
        {
            if (!mostrar)
            {
                // The point label is hidden together with the legend, so it never remains on
                // screen without it.
                EsconderEtiquetaPonto4X();
                if (mRegua4X != null && mRegua4X.Visible)
                {
                    mRegua4X.Visible = false;
                }

                if (mChipRegua4X != null && mChipRegua4X.Visible)
                {
                    mChipRegua4X.Visible = false;
                }

                return;
            }

            // After this call mRegua4X and mChipRegua4X are non-null, which the property
            // assignments below rely on.
            GarantirRegua4X();
            if (mModoCalor4X == ModoCalor4X.MistoMm)
            {
                double? maior = MaiorEspessuraCalor4X();
                mRegua4X.Titulo = maior.HasValue
                    ? Texto4X("reguaTituloMm", maior.Value.ToString("0.00", CultureInfo.CurrentCulture))
                    : Texto4X("calorMistoMmSemEspessura");
                // The marks sit at 0, 1/4, 2/4, 3/4 and 4/4 of the largest thickness. Only the
                // first is formatted without decimals, and every mark shows "-" when there is no
                // thickness.
                string[] marcas = new string[5];
                for (int i = 0; i < 5; i++)
                {
                    marcas[i] = maior.HasValue
                        ? (maior.Value * i / 4.0).ToString(i == 0 ? "0" : "0.0", CultureInfo.CurrentCulture) + " mm"
                        : "-";
                }

                mRegua4X.Marcas = marcas;
            }
            else
            {
                mRegua4X.Titulo = Texto4X("reguaTituloLimite");
                mRegua4X.Marcas = new[] { "0%", "25%", "50%", "75%", "100%" };
            }

            mChipRegua4X.Texto = Texto4X("reguaEscala");
            // Each control is positioned before it is made visible and then brought to the front,
            // so it stays above the panel's other children.
            if (mReguaMinimizada4X)
            {
                mRegua4X.Visible = false;
                PosicionarChipRegua4X();
                mChipRegua4X.Visible = true;
                mChipRegua4X.BringToFront();
            }
            else
            {
                mChipRegua4X.Visible = false;
                PosicionarRegua4X();
                mRegua4X.Visible = true;
                mRegua4X.BringToFront();
            }
        }

        /// <summary>
        /// Creates the ruler and chip only once, which also keeps their event handlers from being
        /// attached more than once. Minimize and restore flip mReguaMinimizada4X, persist it with
        /// GravarRegua4X and rerun AtualizarRegua4X(true) to swap which control is visible.
        /// </summary>
        private void GarantirRegua4X()
        {
            if (mRegua4X != null)
            {
                return;
            }

            mRegua4X = new ReguaCalor4X(mEstilo4X) { Name = "reguaCalor4X", Visible = false };
            mChipRegua4X = new ChipReguaCalor4X(mEstilo4X) { Name = "chipReguaCalor4X", Visible = false };
            // Once the ruler has been dragged, its new place is converted to fractions and saved,
            // so later resizes keep the same relative position.
            mRegua4X.Movida += (s, e) => ExecutarPasso4X(() => GuardarPosicaoRegua4X(), "reguaMovida");
            mRegua4X.Minimizar += (s, e) => ExecutarPasso4X(() =>
            {
                mReguaMinimizada4X = true;
                GravarRegua4X();
                AtualizarRegua4X(true);
            }, "reguaMinimizar");
            mChipRegua4X.Restaurar += (s, e) => ExecutarPasso4X(() =>
            {
                mReguaMinimizada4X = false;
                GravarRegua4X();
                AtualizarRegua4X(true);
            }, "reguaRestaurar");
            mDica4X.SetToolTip(mRegua4X, Texto4X("dicaReguaMover"));
            mDica4X.SetToolTip(mChipRegua4X, Texto4X("dicaReguaMostrar"));
            mCorpoPeca4X.Controls.Add(mRegua4X);
            mCorpoPeca4X.Controls.Add(mChipRegua4X);
            // On every resize of the panel, the stored fractions are reapplied to the visible
            // control, so the ruler keeps its relative place and the chip stays at the top-right
            // corner.
            mCorpoPeca4X.Resize += (s, e) =>
            {
                if (mRegua4X.Visible)
                {
                    PosicionarRegua4X();
                }

                if (mChipRegua4X.Visible)
                {
                    PosicionarChipRegua4X();
                }
            };
        }

        /// <summary>
        /// Maps the stored fractions to pixels inside the free space left after the ruler's size
        /// and both margins. Example: client width 800, ruler width 200 and margin 10 give 580 free
        /// pixels, so Fx 0.5 puts the left edge at 10 + 290 = 300. If the ruler is wider than the
        /// panel, the free space clamps to 0 and the ruler sits at the margin.
        /// </summary>
        private void PosicionarRegua4X()
        {
            int margem = E4X(V4X_MARGEM_REGUA);
            int larguraDisponivel = Math.Max(0, mCorpoPeca4X.ClientSize.Width - mRegua4X.Width - 2 * margem);
            int alturaDisponivel = Math.Max(0, mCorpoPeca4X.ClientSize.Height - mRegua4X.Height - 2 * margem);
            mRegua4X.MoverPara(new Point(margem + (int)Math.Round(larguraDisponivel * mReguaFx4X),
                margem + (int)Math.Round(alturaDisponivel * mReguaFy4X)));
        }

        /// <summary>
        /// This is the inverse of PosicionarRegua4X. Max(1) avoids dividing by zero when there is
        /// no free space, and the results are clamped to [0, 1]. Example: left 300, margin 10 and
        /// 580 free pixels give Fx = 290 / 580 = 0.5.
        /// </summary>
        private void GuardarPosicaoRegua4X()
        {
            int margem = E4X(V4X_MARGEM_REGUA);
            int larguraDisponivel = Math.Max(1, mCorpoPeca4X.ClientSize.Width - mRegua4X.Width - 2 * margem);
            int alturaDisponivel = Math.Max(1, mCorpoPeca4X.ClientSize.Height - mRegua4X.Height - 2 * margem);
            mReguaFx4X = Math.Max(0, Math.Min(1, (mRegua4X.Left - margem) / (double)larguraDisponivel));
            mReguaFy4X = Math.Max(0, Math.Min(1, (mRegua4X.Top - margem) / (double)alturaDisponivel));
            GravarRegua4X();
        }

        /// <summary>
        /// Pins the chip to the top-right corner at one spacing from the edges. Its left edge never
        /// goes past the margin, even in a narrow panel.
        /// </summary>
        private void PosicionarChipRegua4X()
        {
            int margem = E4X(V4X_ESPACO);
            mChipRegua4X.Location = new Point(
                Math.Max(margem, mCorpoPeca4X.ClientSize.Width - mChipRegua4X.Width - margem),
                margem);
        }

        /// <summary>
        /// Toggles the right column between filling the root panel and its docked-right layout. The
        /// call does nothing unless the column, root and both cards exist. Layout is suspended
        /// inside try/finally, so it always resumes even if a step throws, and the heat appearance
        /// is reapplied afterwards for the new size.
        /// </summary>
        private void AlternarMaximizar4X()
        {
            if (mColunaDireita4X == null || mRaiz4X == null || mCartaoDesgaste4X == null || mCartaoLeituras4X == null)
            {
                return;
            }

            // The spacer and divider are looked up by name and may be absent, which is why each is
            // null-checked before use.
            Control espaco = mRaiz4X.Controls["pnlEspacoColuna4X"];
            Control divisoria = mColunaDireita4X.Controls["pnlDivisoria4X"];
            mRaiz4X.SuspendLayout();
            try
            {
                if (!mQuadroMaximizado4X)
                {
                    // The width is saved before Dock.Fill changes it, because restoring with
                    // DockStyle.Right needs it to get the old column width back.
                    mLarguraColunaAntesMax4X = mColunaDireita4X.Width;
                    mCartaoDesgaste4X.Visible = false;
                    mCartaoLeituras4X.Visible = false;
                    if (espaco != null)
                    {
                        espaco.Visible = false;
                    }

                    if (divisoria != null)
                    {
                        divisoria.Visible = false;
                    }

                    mColunaDireita4X.Dock = DockStyle.Fill;
                    mQuadroMaximizado4X = true;
                }
                else
                {
                    mColunaDireita4X.Dock = DockStyle.Right;
                    mColunaDireita4X.Width = mLarguraColunaAntesMax4X;
                    mCartaoDesgaste4X.Visible = true;
                    mCartaoLeituras4X.Visible = true;
                    if (espaco != null)
                    {
                        espaco.Visible = true;
                    }

                    if (divisoria != null)
                    {
                        divisoria.Visible = true;
                    }

                    mQuadroMaximizado4X = false;
                }
            }
            finally
            {
                mRaiz4X.ResumeLayout(true);
            }

            AplicarAparenciaCalor4X();
        }

        /// <summary>
        /// Escape is consumed only while the column is maximized, where it restores the layout. In
        /// every other case the key goes to the base handling unchanged.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == Keys.Escape && mQuadroMaximizado4X)
            {
                ExecutarPasso4X(() => AlternarMaximizar4X(), "restaurarQuadroEsc");
                return true;
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        #region Consulta do quadro em segundo plano

        /// <summary>
        /// With no probe filter, the deferred flag is cleared and only AposCarga4X runs. Otherwise
        /// each call takes a new generation number and cancels the previous token source. The first
        /// call also reads the part's records off the UI thread. After every await, a disposed form
        /// or a changed generation ends the method, so only the latest load touches the UI. A
        /// cancelled or failed query leaves carga null, which finalizes progress without applying
        /// data.
        /// </summary>
        private async void CarregarEmSegundoPlano4X()
        {
            if (_filtroIdSondas == null || _filtroIdSondas.Count == 0)
            {
                mCargaAdiada4X = false;
                ExecutarPasso4X(() => AposCarga4X(), "aposCarga");
                return;
            }

            LigarCancelamento4X();
            // The generation is incremented before the old load is cancelled, so continuations of
            // that load see the mismatch and return.
            int geracao = ++mGeracaoCarga4X;
            CancelarCarga4X();
            CancellationTokenSource cancela = new CancellationTokenSource();
            mCancelaCarga4X = cancela;
            // The flag is set before the await, so the record query and PrepararSondasDaPeca4X run
            // at most once per form, even if another load starts meanwhile.
            if (!mRegistrosLidos4X)
            {
                mRegistrosLidos4X = true;
                AquecerConexoes4X();
                string[] doFiltro = SondasDosRegistros4X();
                string arquivo = ArquivoDosRegistros4X();
                List<RegistroSonda4X> registros = await Task.Run(() => ConsultarRegistros4X(doFiltro, arquivo));
                if (IsDisposed || geracao != mGeracaoCarga4X)
                {
                    return;
                }

                ExecutarPasso4X(() => PrepararSondasDaPeca4X(registros), "sondasPeca");
            }

            // The filter values are copied into locals before Task.Run, so the worker thread reads
            // no form fields.
            string[] sondas = _filtroIdSondas.ToArray();
            int empresa = _filtroIdEmpresa;
            long limite = LimiteLeiturasCruas4X;
            IniciarProgresso();
            AtualizarProgresso(10, LanguageManager.T(""));

            CargaLeituras4X carga = null;
            try
            {
                carga = await Task.Run(() => ConsultarLeiturasAtual4XOuNulo(sondas, empresa, limite, cancela.Token));
            }
            catch (OperationCanceledException)
            {
                carga = null;
            }
            catch (Exception ex)
            {
                // An error is shown only while this load is still the current one. A superseded
                // load fails silently.
                if (!IsDisposed && geracao == mGeracaoCarga4X)
                {
                    ErroHelper.Mostrar(ex, "Erro ao consultar dados de desgaste", this);
                }
            }

            // A stale or disposed load stops here, before touching the progress bar or the data.
            if (IsDisposed || geracao != mGeracaoCarga4X)
            {
                return;
            }

            try
            {
                if (carga != null)
                {
                    ExecutarPasso4X(() => AplicarCarga4X(carga), "aplicarCarga");
                }
                else
                {
                    FinalizarProgresso4X();
                }
            }
            finally
            {
                // The deferred flag is cleared in a finally block, so it is reset whether the
                // result is applied or progress is just finalized.
                mCargaAdiada4X = false;
            }

            // Both steps run for each current load, whether data arrived or not.
            ExecutarPasso4X(() => AposCarga4X(), "aposCarga");
            ExecutarPasso4X(() => PedirDetalheDaFaixa4X(), "restoDoHistorico");
        }

        /// <summary>
        /// Copies a finished load into the form's state. The existing lists and dictionaries are
        /// cleared and refilled rather than replaced. PrimeiraLeitura4X is overwritten only when
        /// the load has a first reading, so an empty result keeps the previous value. Then the plot
        /// is rebuilt (per probe when any probe data exists, otherwise as one series), live and
        /// grid state are restarted, and caches and highlighting are refreshed.
        /// </summary>
        private void AplicarCarga4X(CargaLeituras4X carga)
        {
            _listaTimestamps.Clear();
            _listaTimestamps.AddRange(carga.Tempos);
            _listaDesgaste.Clear();
            _listaDesgaste.AddRange(carga.Desgastes);
            _dadosPorSonda.Clear();
            foreach (KeyValuePair<string, Tuple<string, List<DateTime>, List<double>>> par in carga.PorSonda)
            {
                _dadosPorSonda[par.Key] = par.Value;
            }

            mAgregada4X = carga.Agregada;
            mPassoVisaoGeral4X = carga.Passo;
            if (carga.PrimeiraLeitura.HasValue)
            {
                mPrimeiraLeitura4X = carga.PrimeiraLeitura;
            }

            mVisaoGeral4X.Clear();
            foreach (KeyValuePair<string, List<FaixaLeitura4X>> faixa in carga.Faixas)
            {
                mVisaoGeral4X[faixa.Key] = faixa.Value;
            }

            mTotalReal4X.Clear();
            foreach (KeyValuePair<string, long> total in carga.Totais)
            {
                mTotalReal4X[total.Key] = total.Value;
            }

            // In aggregated loads this keeps the very list objects held in _dadosPorSonda, which
            // AgregadaValida4X later compares by reference.
            mListasAgregadas4X.Clear();
            if (carga.Agregada)
            {
                foreach (KeyValuePair<string, Tuple<string, List<DateTime>, List<double>>> par in carga.PorSonda)
                {
                    mListasAgregadas4X[par.Key] = par.Value.Item2;
                }
            }

            // Detail entries belong to the previous data, so the detail cache and its order are
            // both emptied.
            mCacheDetalhe4X.Clear();
            mOrdemCacheDetalhe4X.Clear();
            mMsUltimaCarga4X = carga.Milissegundos;
            AtualizarProgresso(40, LanguageManager.T(""));
            gspDesgasteTempo.Plot.Clear();
            ConfigurarGrafico();
            if (_dadosPorSonda.Count > 0) PlotarDadosPorSonda(); else PlotarDados();
            gspDesgasteTempo.Refresh();
            AtualizarProgresso(60, LanguageManager.T(""));
            ResetarEstadoIncremental();
            IniciarGradeEmSegundoPlano4X();
            FinalizarProgresso4X();
            if (_dadosPorSonda.Count > 0) AtualizarCachesAposPlotarDadosPorSonda(); else AtualizarCachesAposPlotarDados();
            AplicarDestaquePorLinhaSelecionada();
        }

        /// <summary>
        /// Restarts the live-update bookkeeping and the grid for the current load. A new live
        /// generation invalidates older runs, and the grid PID limit is set to -1 until the base is
        /// known. The base (grid limit, largest plotted PID) is fetched in the background, and the
        /// cursor starts at the smaller of the two; for example, a limit of 5000 and a largest PID
        /// of 4800 give 4800. The row count is then fetched, and the grid is emptied or sized and
        /// given its first page.
        /// </summary>
        private async void IniciarGradeEmSegundoPlano4X()
        {
            int geracaoCarga = mGeracaoCarga4X;
            ++_aoVivoGeracao;
            _aoVivoBaseValida = false;
            _aoVivoReplotPendente = false;
            _aoVivoXMinAntes = double.NaN;
            _aoVivoXMaxAntes = double.NaN;
            _aoVivoPendentesGrid.Clear();
            AtualizarAvisoLeiturasNovas();
            DefinirPidLimiteGrid(-1);
            int geracaoVivo = _aoVivoGeracao;
            ResetarEstadoIncremental();

            try
            {
                Tuple<long, long> basePid = await Task.Run(() =>
                {
                    long limiteGrid;
                    long maiorPid;
                    ConsultarBaseAtualizacaoAutomatica(out limiteGrid, out maiorPid);
                    return Tuple.Create(limiteGrid, maiorPid);
                });
                if (IsDisposed || geracaoVivo != _aoVivoGeracao)
                {
                    return;
                }

                DefinirPidLimiteGrid(basePid.Item1);
                _aoVivoUltimoPidGrafico = basePid.Item2;
                _aoVivoCursorPid = Math.Min(basePid.Item1, basePid.Item2);
                _aoVivoBaseValida = true;
            }
            catch (Exception ex)
            {
                // A failed base query is logged and the row count step still runs, with
                // _aoVivoBaseValida left false.
                LANLENOR.Class.ErroHelper.Registrar(ex, "graficoSonda.IniciarGradeEmSegundoPlano4X (base)");
                if (IsDisposed)
                {
                    return;
                }
            }

            try
            {
                int total = await Task.Run(() => ConsultarTotalRegistrosGrid());
                // This step is also abandoned when a newer data load started, not only a newer
                // live generation.
                if (IsDisposed || geracaoVivo != _aoVivoGeracao || geracaoCarga != mGeracaoCarga4X)
                {
                    return;
                }

                _totalRowCountDesgaste = total;
                if (total <= 0)
                {
                    dgvDatosDesgasteTempo.RowCount = 0;
                }
                else
                {
                    // Placeholder entries for every row are filled before RowCount exposes the
                    // rows, and then page 0 is requested.
                    PreencherCachePlaceholder(total);
                    dgvDatosDesgasteTempo.RowCount = total;
                    CarregarPaginaGrid(0);
                }
            }
            catch (Exception ex)
            {
                if (!IsDisposed)
                {
                    ErroHelper.Mostrar(ex, "Erro ao iniciar carregamento do grid", this);
                }
            }
        }

        /// <summary>
        /// Sets the progress bar to 100 and the label to the completion text, then hides both.
        /// </summary>
        private void FinalizarProgresso4X()
        {
            tsbProgressBar.Value = 100;
            toolStripLabel.Text = LanguageManager.T(V4X_TEXTO_CARGA_CONCLUIDA);
            tsbProgressBar.Visible = false;
            toolStripLabel.Visible = false;
        }

        /// <summary>
        /// The flag makes the FormClosed handler attach only once per form. Closing then cancels
        /// both the pending load and any pending detail query.
        /// </summary>
        private void LigarCancelamento4X()
        {
            if (mCancelamentoLigado4X)
            {
                return;
            }

            mCancelamentoLigado4X = true;
            FormClosed += (s, e) =>
            {
                CancelarCarga4X();
                CancelarDetalhe4X();
            };
        }

        /// <summary>
        /// The field is cleared before Cancel, so a second call finds null and does not cancel the
        /// same source again. CancelarDetalhe4X follows the same pattern.
        /// </summary>
        private void CancelarCarga4X()
        {
            CancellationTokenSource cancela = mCancelaCarga4X;
            mCancelaCarga4X = null;
            if (cancela != null)
            {
                cancela.Cancel();
            }
        }

        private void CancelarDetalhe4X()
        {
            CancellationTokenSource cancela = mCancelaDetalhe4X;
            mCancelaDetalhe4X = null;
            if (cancela != null)
            {
                cancela.Cancel();
            }
        }

        /// <summary>
        /// Returns the database row total for a probe only while its aggregated data is still the
        /// current one. Otherwise the given point count is returned. The long total is capped, so
        /// 3,000,000,000 becomes int.MaxValue.
        /// </summary>
        private int ContagemReal4X(string idSonda, int pontos)
        {
            long total;
            if (AgregadaValida4X(idSonda) && mTotalReal4X.TryGetValue(idSonda, out total))
            {
                return (int)Math.Min(int.MaxValue, total);
            }

            return pontos;
        }

        /// <summary>
        /// True only if the last load was aggregated and the probe's time list in _dadosPorSonda is
        /// the exact object stored at that load. Once the probe's data is replaced by other lists,
        /// the reference check fails.
        /// </summary>
        private bool AgregadaValida4X(string idSonda)
        {
            List<DateTime> lista;
            Tuple<string, List<DateTime>, List<double>> dado;
            return mAgregada4X
                && idSonda != null
                && mListasAgregadas4X.TryGetValue(idSonda, out lista)
                && _dadosPorSonda != null
                && _dadosPorSonda.TryGetValue(idSonda, out dado)
                && ReferenceEquals(dado.Item2, lista);
        }

        #endregion

        #region Consulta do banco

        private static string FiltroSondas4X(string[] sondas, int empresa)
        {
            List<string> parametros = new List<string>();
            for (int i = 0; i < sondas.Length; i++)
            {
                parametros.Add("@filtroSonda" + i.ToString(CultureInfo.InvariantCulture));
            }

            string sql = "pid_id_sensor_software IN (" + string.Join(", ", parametros) + ")";
            if (empresa > 0)
            {
                sql += " AND pid_id_empresa = @filtroIdEmpresa";
            }

            return sql;
        }

        /// <summary>
        /// The parameter names and the empresa &gt; 0 condition must match FiltroSondas4X exactly,
        /// or the placeholders go unbound. The command timeout is 120 seconds.
        /// </summary>
        private static NpgsqlCommand Comando4X(NpgsqlConnection conn, string sql, string[] sondas, int empresa, CancellationToken cancela)
        {
            NpgsqlCommand cmd = new NpgsqlCommand(sql, conn);
            cmd.CommandTimeout = 120;
            for (int i = 0; i < sondas.Length; i++)
            {
                cmd.Parameters.AddWithValue("@filtroSonda" + i.ToString(CultureInfo.InvariantCulture), sondas[i]);
            }

            if (empresa > 0)
            {
                cmd.Parameters.AddWithValue("@filtroIdEmpresa", empresa);
            }

            return cmd;
        }

        /// <summary>
        /// While the reader runs, cancelling the token calls cmd.Cancel to stop the server query,
        /// and errors from Cancel itself are ignored. Each row goes to the callback in order. The
        /// final check throws when cancellation was requested, even if reading ended normally.
        /// </summary>
        private static void Executar4X(NpgsqlCommand cmd, CancellationToken cancela, Action<NpgsqlDataReader> linha)
        {
            using (cancela.Register(() => { try { cmd.Cancel(); } catch { } }))
            using (NpgsqlDataReader r = cmd.ExecuteReader(CommandBehavior.Default))
            {
                while (r.Read())
                {
                    linha(r);
                }
            }

            cancela.ThrowIfCancellationRequested();
        }

        /// <summary>
        /// Turns cancellation into a null result. Other exceptions still propagate to the caller.
        /// </summary>
        private static CargaLeituras4X ConsultarLeituras4XOuNulo(string[] sondas, int empresa, long limite, CancellationToken cancela)
        {
            try
            {
                return ConsultarLeituras4X(sondas, empresa, limite, cancela);
            }
            catch (OperationCanceledException)
            {
                return null;
            }
        }

        /// <summary>
        /// Same pattern for detail queries: cancellation yields null, and other errors are
        /// rethrown.
        /// </summary>
        private static Dictionary<string, DetalheLeituras4X> ConsultarDetalhes4XOuNulo(List<PedidoDetalhe4X> pedidos, int empresa, CancellationToken cancela)
        {
            try
            {
                return ConsultarDetalhes4X(pedidos, empresa, cancela);
            }
            catch (OperationCanceledException)
            {
                return null;
            }
        }

        /// <summary>
        /// First a per-probe summary (count, first and last timestamp) gives Totais, the overall
        /// total and the overall time span. Raw rows are read when the total fits the limit.
        /// Otherwise readings are grouped into time bins per probe and each bin is expanded into
        /// points. Any exception raised after cancellation becomes OperationCanceledException, and
        /// the connection is closed in every case.
        /// </summary>
        private static CargaLeituras4X ConsultarLeituras4X(string[] sondas, int empresa, long limite, CancellationToken cancela)
        {
            CargaLeituras4X carga = new CargaLeituras4X();
            Stopwatch cronometro = Stopwatch.StartNew();
            ConexionNpgsqlPostgreSQL bdSia = null;
            try
            {
                bdSia = new ConexionNpgsqlPostgreSQL();
                NpgsqlConnection conn = bdSia.getConexionPostgreSQL();
                string filtro = FiltroSondas4X(sondas, empresa);
                DateTime? primeira = null;
                DateTime? ultima = null;
                string resumo = "SELECT pid_id_sensor_software, COUNT(*), MIN(pid_timestamp_utc), MAX(pid_timestamp_utc) FROM " + FONTE_LEITURAS_POR_SONDA4X + " WHERE " + filtro + " GROUP BY 1";
                using (NpgsqlCommand cmd = Comando4X(conn, resumo, sondas, empresa, cancela))
                {
                    Executar4X(cmd, cancela, r =>
                    {
                        // Summary rows with a null probe id are skipped and add nothing to the
                        // totals.
                        if (r.IsDBNull(0))
                        {
                            return;
                        }

                        long total = Convert.ToInt64(r.GetValue(1), CultureInfo.InvariantCulture);
                        carga.Totais[r.GetString(0)] = total;
                        carga.Leituras += total;
                        if (!r.IsDBNull(2))
                        {
                            DateTime a = r.GetDateTime(2);
                            DateTime z = r.GetDateTime(3);
                            // Keeps the earliest first timestamp and the latest last timestamp
                            // across all probes.
                            primeira = !primeira.HasValue || a < primeira.Value ? a : primeira;
                            ultima = !ultima.HasValue || z > ultima.Value ? z : ultima;
                        }
                    });
                }

                carga.PrimeiraLeitura = primeira;
                // Raw rows are also read when no probe has timestamps at all, since bins would
                // need a start. Example: with a limit of 100000, a total of 80000 reads raw rows,
                // while 250000 uses bins.
                if (carga.Leituras <= limite || !primeira.HasValue)
                {
                    LerCruas4X(conn, filtro, sondas, empresa, cancela, carga);
                }
                else
                {
                    carga.Agregada = true;
                    carga.Passo = PassoDasFaixas4X(primeira.Value, ultima.Value, 300);
                    Dictionary<string, string> nomesHistorico = new Dictionary<string, string>(StringComparer.Ordinal);
                    // Null de and ate mean the whole history is binned. The probe names are
                    // collected on the way.
                    LerFaixas4X(conn, filtro, sondas, empresa, null, null, carga.Passo, primeira.Value, cancela, carga.Faixas, nomesHistorico);
                    foreach (KeyValuePair<string, List<FaixaLeitura4X>> par in carga.Faixas)
                    {
                        List<DateTime> tempos = new List<DateTime>();
                        List<double> desgastes = new List<double>();
                        foreach (FaixaLeitura4X faixa in par.Value)
                        {
                            AcrescentarPontosDaFaixa4X(faixa, tempos, desgastes);
                        }

                        string nome;
                        nomesHistorico.TryGetValue(par.Key, out nome);
                        // When the probe has no name, its id is used as the display name.
                        carga.PorSonda[par.Key] = Tuple.Create(string.IsNullOrEmpty(nome) ? par.Key : nome, tempos, desgastes);
                        carga.Tempos.AddRange(tempos);
                        carga.Desgastes.AddRange(desgastes);
                    }

                    // The combined lists are appended probe by probe, so they are out of time
                    // order until this call.
                    OrdenarPorHorario4X(carga.Tempos, carga.Desgastes);
                }
            }
            catch (Exception) when (cancela.IsCancellationRequested)
            {
                throw new OperationCanceledException(cancela);
            }
            finally
            {
                if (bdSia != null)
                {
                    bdSia.closeConexionPostgreSQL();
                }
            }

            carga.Milissegundos = (int)cronometro.ElapsedMilliseconds;
            return carga;
        }

        /// <summary>
        /// Rows come ordered by timestamp and then pid_id, so the combined list and each probe's
        /// list are in chronological order. A null timestamp becomes DateTime.MinValue and a null
        /// value becomes 0. Rows without a probe id still enter the combined list but no per-probe
        /// list. Each probe's display name is taken from its first row.
        /// </summary>
        private static void LerCruas4X(NpgsqlConnection conn, string filtro, string[] sondas, int empresa, CancellationToken cancela, CargaLeituras4X carga)
        {
            string sql = "SELECT pid_timestamp_utc, pid_dado_atual, pid_id_sensor_software, pid_nome_sensor_software FROM " + FONTE_LEITURAS_POR_SONDA4X + " WHERE " + filtro + " ORDER BY pid_timestamp_utc ASC, pid_id ASC";
            using (NpgsqlCommand cmd = Comando4X(conn, sql, sondas, empresa, cancela))
            {
                Executar4X(cmd, cancela, r =>
                {
                    DateTime data = r.IsDBNull(0) ? DateTime.MinValue : r.GetDateTime(0);
                    double valor = r.IsDBNull(1) ? 0 : Convert.ToDouble(r.GetValue(1), CultureInfo.InvariantCulture);
                    carga.Tempos.Add(data);
                    carga.Desgastes.Add(valor);

                    string idSonda = r.IsDBNull(2) ? null : r.GetString(2);
                    if (string.IsNullOrEmpty(idSonda))
                    {
                        return;
                    }

                    Tuple<string, List<DateTime>, List<double>> lista;
                    if (!carga.PorSonda.TryGetValue(idSonda, out lista))
                    {
                        string nome = r.IsDBNull(3) ? null : r.GetString(3);
                        lista = new Tuple<string, List<DateTime>, List<double>>(string.IsNullOrEmpty(nome) ? idSonda : nome, new List<DateTime>(), new List<double>());
                        carga.PorSonda[idSonda] = lista;
                    }

                    lista.Item2.Add(data);
                    lista.Item3.Add(valor);
                });
            }
        }

        /// <summary>
        /// Each result row is one bin of one probe: date_bin aligns buckets of width passo to
        /// origem, and the row holds the first and last values (ties broken by pid_id), the
        /// minimum, the maximum and the count. Example: with a one-hour step and origem 08:00,
        /// readings at 08:10 and 08:50 share a bin and 09:05 starts the next. Rows are ordered by
        /// probe and bin start, so each list is chronological.
        /// </summary>
        private static void LerFaixas4X(NpgsqlConnection conn, string filtro, string[] sondas, int empresa,
            DateTime? de, DateTime? ate, TimeSpan passo, DateTime origem, CancellationToken cancela,
            Dictionary<string, List<FaixaLeitura4X>> destino, Dictionary<string, string> nomes)
        {
            string sql = @"SELECT pid_id_sensor_software, MAX(pid_nome_sensor_software),
                                  MIN(pid_timestamp_utc), MAX(pid_timestamp_utc),
                                  (array_agg(pid_dado_atual ORDER BY pid_timestamp_utc, pid_id))[1],
                                  (array_agg(pid_dado_atual ORDER BY pid_timestamp_utc DESC, pid_id DESC))[1],
                                  MIN(pid_dado_atual), MAX(pid_dado_atual), COUNT(*)
                             FROM " + FONTE_LEITURAS_POR_SONDA4X + @"
                            WHERE " + filtro + (de.HasValue ? " AND pid_timestamp_utc >= @de AND pid_timestamp_utc <= @ate" : string.Empty) + @"
                            GROUP BY pid_id_sensor_software, date_bin(@passo, pid_timestamp_utc, @origem)
                            ORDER BY pid_id_sensor_software, MIN(pid_timestamp_utc)";
            using (NpgsqlCommand cmd = Comando4X(conn, sql, sondas, empresa, cancela))
            {
                // Both origem and the optional bounds pass through Utc4X and are sent as
                // timestamptz values.
                cmd.Parameters.AddWithValue("@passo", NpgsqlTypes.NpgsqlDbType.Interval, passo);
                cmd.Parameters.AddWithValue("@origem", NpgsqlTypes.NpgsqlDbType.TimestampTz, Utc4X(origem));
                if (de.HasValue)
                {
                    // ate.Value is read whenever de is set, so callers that give a start must also
                    // give an end. Both bounds are inclusive.
                    cmd.Parameters.AddWithValue("@de", NpgsqlTypes.NpgsqlDbType.TimestampTz, Utc4X(de.Value));
                    cmd.Parameters.AddWithValue("@ate", NpgsqlTypes.NpgsqlDbType.TimestampTz, Utc4X(ate.Value));
                }

                Executar4X(cmd, cancela, r =>
                {
                    // Bins without a probe id or first timestamp are skipped.
                    if (r.IsDBNull(0) || r.IsDBNull(2))
                    {
                        return;
                    }

                    string idSonda = r.GetString(0);
                    List<FaixaLeitura4X> lista;
                    if (!destino.TryGetValue(idSonda, out lista))
                    {
                        lista = new List<FaixaLeitura4X>();
                        destino[idSonda] = lista;
                        // The name is recorded only when a probe's list is first created, and only
                        // if a names dictionary was passed.
                        if (nomes != null && !r.IsDBNull(1))
                        {
                            nomes[idSonda] = r.GetString(1);
                        }
                    }

                    lista.Add(new FaixaLeitura4X
                    {
                        Primeira = r.GetDateTime(2),
                        Ultima = r.GetDateTime(3),
                        ValorPrimeira = Numero4X(r, 4),
                        ValorUltima = Numero4X(r, 5),
                        Minimo = Numero4X(r, 6),
                        Maximo = Numero4X(r, 7),
                        Quantidade = Convert.ToInt64(r.GetValue(8), CultureInfo.InvariantCulture)
                    });
                });
            }
        }

        #endregion
    }
}
