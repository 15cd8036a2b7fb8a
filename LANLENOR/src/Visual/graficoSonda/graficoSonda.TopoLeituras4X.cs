/*
 * Loads and shows the per-probe reading lists of the 4X view and wires the card header toggles
 * around them. Each query runs on a worker thread through ExecutarConsultaLeituras4X, which hands
 * the rows, or null on failure, back to the UI thread. Callers first copy mGeracaoLeituras4X and
 * the filter values, so late results for a changed filter are dropped. Each probe's Leituras list
 * is newest first and grows three ways: a five-row top, 200-row pages older than its last row, and
 * newer rows above its first row. Label and cutting-plane toggles persist per user through
 * Interruptor4X keys.
 */
using System;
using System.Collections.Generic;
using FontAwesome.Sharp;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Npgsql;
using NpgsqlTypes;
using LANLENOR.BD;
using LANLENOR.Class;

namespace LANLENOR.Visual.graficoSonda
{
    public partial class graficoSonda : Form, IFormularioTraduzivel
    {
        /// <summary>
        /// Carrega as 5 ultimas leituras de cada sonda assim que o preparo das
        /// colunas termina. Uma consulta so (CROSS JOIN LATERAL) para o grupo inteiro:
        /// todas as sondas viram UMA ida ao servidor. "Carregando = true" evita
        /// que as barras viajem vazias enquanto os dados nao chegam.
        /// Nunca bloqueia o Load principal e ignora resultado de um filtro que
        /// ja foi trocado (geracao).
        /// </summary>
        private void CarregarTopoLeituras4X()
        {
            // Only probes with no readings yet are requested; probes that already hold a list keep
            // it, so a repeated call fetches just the empty ones.
            string[] ids = mSensoresLista4X.Values
                .Where(s => s.Leituras.Count == 0)
                .Select(s => s.Id)
                .ToArray();
            // The flag is raised before the empty check, so the group counts as requested even
            // when no probe needed a top; AplicarTopo4X lowers it only on failure, and
            // BuscarLeiturasNovasDaLista4X lowers it before calling back in.
            mTopoPedido4X = true; // topo de TODO o grupo barrado
            if (ids.Length == 0) return;
            // While marked as loading, these probes are skipped by CarregarPaginaSonda4X and
            // BuscarLeiturasNovasDaLista4X until AplicarTopo4X clears the mark.
            foreach (string id in ids) mSensoresLista4X[id].Carregando = true;

            // Generation and filter values are copied on the UI thread before the worker starts,
            // so the SQL parameters match the filter at request time and the callback can tell
            // whether that filter is still current.
            int geracao = mGeracaoLeituras4X;
            int empresa = _filtroIdEmpresa;
            bool porData = _modoFiltroData;
            DateTime inicio = _ultimoFiltroDataInicio;
            DateTime fim = _ultimoFiltroDataFim;
            const int TAM = 5;
            // Built with the alias p, the name the lateral subquery receives below; the
            // single-probe page query has no such subquery and passes null.
            string filtroExtra = FiltroExtraLeituras4X("p");
            string cols = V4X_SELECT_LEITURA;

            ExecutarConsultaLeituras4X(conn =>
            {
                // The column list is completed inside the worker because
                // InserirColunas4XMQTTNaConsulta needs the open connection.
                cols = InserirColunas4XMQTTNaConsulta(cols, conn);
                // Subquery correlated on s.id: newest first, with pid_id breaking ties between
                // equal timestamps so the order is stable, capped at TAM; InvariantCulture keeps
                // the number free of culture formatting.
                string lateral = cols
                    + " WHERE pid_id_sensor_software = s.id" + filtroExtra
                    + " ORDER BY pid_timestamp_utc DESC, pid_id DESC LIMIT "
                    + TAM.ToString(CultureInfo.InvariantCulture);
                // unnest turns the id array into one row per probe and CROSS JOIN LATERAL runs the
                // subquery once for each, so 12 probes return up to 60 rows in one round trip,
                // each tagged in sonda_4x; a probe with no matching rows contributes none.
                using (NpgsqlCommand cmd = new NpgsqlCommand(PorSonda4X(
                    "SELECT s.id AS sonda_4x, p.* FROM unnest(@ids) AS s(id)"
                    + " CROSS JOIN LATERAL (" + lateral + ") p"), conn))
                {
                    // The ids travel as one typed text array parameter instead of being spliced
                    // into the SQL text.
                    cmd.Parameters.Add(new NpgsqlParameter("@ids", NpgsqlDbType.Array | NpgsqlDbType.Text) { Value = ids });
                    // Adds the parameters that filtroExtra refers to, from the company and date
                    // values captured on the UI thread.
                    ParametrosExtraLeituras4X(cmd, empresa, porData, inicio, fim);
                    // Rows are keyed by sonda_4x so AplicarTopo4X can split them back per probe.
                    return LerLeituras4X(cmd, "sonda_4x");
                }
            }, lidas => AplicarTopo4X(geracao, ids, lidas));
        }

        /// <summary>
        /// Runs on the UI thread; lidas is null when the query threw.
        /// </summary>
        private void AplicarTopo4X(int geracao, string[] ids, List<KeyValuePair<string, LeituraLista4X>> lidas)
        {
            // Results for an outdated generation are discarded before any probe is touched.
            if (geracao != mGeracaoLeituras4X) return; // filtro trocado enquanto vinha
            foreach (string id in ids)
            {
                // A probe no longer in the dictionary is skipped.
                if (!mSensoresLista4X.TryGetValue(id, out SondaLeituras4X sonda)) continue;
                // Loading is cleared on success and on failure alike, so the probe can be
                // requested again.
                sonda.Carregando = false;
                if (lidas != null)
                {
                    // Rows keep their query order, newest first, so propria[0] is the latest
                    // reading.
                    List<LeituraLista4X> propria = lidas.Where(l => l.Key == id).Select(l => l.Value).ToList();
                    // The list is replaced, not appended to, so it holds exactly this top.
                    sonda.Leituras.Clear();
                    sonda.Leituras.AddRange(propria);
                    sonda.Ultima = propria.Count > 0 ? propria[0] : null;
                    // Fewer than five rows means the history is exhausted: 3 rows set Fim and stop
                    // scrolling loads, exactly 5 leave paging open.
                    sonda.Fim = propria.Count < 5;
                }
            }
            // Only a failure reopens the group request so another trigger may ask for the top
            // again; on success the flag stays raised.
            if (lidas == null) mTopoPedido4X = false; // falhou: o outro canal tenta de novo
            // The list is repainted before the initial pick, so EscolherLeituraInicial4X selects a
            // row that is already shown.
            mListaLeituras4X.Atualizar();
            EscolherLeituraInicial4X();
        }

        /// <summary>
        /// A primeira leitura da sonda escolhida abre sozinha. So vale no modo
        /// detalhe e quando nenhuma leitura da lista ja esta destacada.
        /// </summary>
        private void EscolherLeituraInicial4X()
        {
            // Nothing opens in mixed mode, without a chosen probe, or when a reading is already
            // highlighted, so a later load never replaces the user's own pick.
            if (mDestaqueLista4X != null || mMisturado4X || string.IsNullOrEmpty(mSondaEscolhido4X)) return;
            if (mSensoresLista4X.TryGetValue(mSondaEscolhido4X, out SondaLeituras4X sonda)
                && sonda.Leituras.Count > 0)
            {
                // Marks the newest reading in the list, then opens it the same way a click does.
                mListaLeituras4X.Escolher(sonda.Id, sonda.Leituras[0]);
                AoClicarLeituraDaLista4X(sonda.Id, sonda.Leituras[0]);
            }
        }

        /// <summary>
        /// Rolagem infinita da lista: pagina a partir do CURSOR da ultima linha,
        /// nunca por OFFSET - percorre qualquer historico com consulta constante,
        /// e insercoes novas nao criam pagina repetida nem puladas.
        /// Um scroll so carrega UMA pagina; o evento dispara em toda rolada.
        /// </summary>
        private void CarregarPaginaSonda4X(string id)
        {
            // Skips unknown probes, exhausted histories, a page already in flight (one page per
            // burst of scroll events) and empty lists, which the top load fills first.
            if (string.IsNullOrEmpty(id)
                || !mSensoresLista4X.TryGetValue(id, out SondaLeituras4X sonda)
                || sonda.Fim || sonda.Carregando || sonda.Leituras.Count == 0) return;

            // The last row is the oldest loaded and serves as the cursor.
            LeituraLista4X ultima = sonda.Leituras[sonda.Leituras.Count - 1];
            // A row without a timestamp cannot act as a cursor, so paging stops for this probe.
            if (ultima.Horario == DateTime.MinValue) { sonda.Fim = true; return; }
            sonda.Carregando = true;
            int geracao = mGeracaoLeituras4X;
            int empresa = _filtroIdEmpresa;
            bool porData = _modoFiltroData;
            DateTime inicio = _ultimoFiltroDataInicio;
            DateTime fim = _ultimoFiltroDataFim;
            const int TAM = 200;
            string filtroExtra = FiltroExtraLeituras4X(null);

            ExecutarConsultaLeituras4X(conn =>
            {
                string cols = InserirColunas4XMQTTNaConsulta(V4X_SELECT_LEITURA, conn);
                // The row comparison keeps only rows strictly older than the cursor, with pid_id
                // deciding between equal timestamps: after a cursor at 10:00 pid 50 comes 10:00
                // pid 49, then rows before 10:00, so rows sharing the cursor's timestamp are
                // neither repeated nor skipped.
                string sql = cols + " WHERE pid_id_sensor_software = @sonda" + filtroExtra
                    + " AND (pid_timestamp_utc, pid_id) < (@horario, @pid)"
                    + " ORDER BY pid_timestamp_utc DESC, pid_id DESC LIMIT "
                    + TAM.ToString(CultureInfo.InvariantCulture);
                using (NpgsqlCommand cmd = new NpgsqlCommand(PorSonda4X(sql), conn))
                {
                    cmd.Parameters.AddWithValue("@sonda", id);
                    cmd.Parameters.AddWithValue("@horario", ultima.Horario);
                    cmd.Parameters.AddWithValue("@pid", ultima.PidId);
                    ParametrosExtraLeituras4X(cmd, empresa, porData, inicio, fim);
                    // A single-probe query, so the key is read from the probe column itself.
                    return LerLeituras4X(cmd, "pid_id_sensor_software");
                }
            }, lidas =>
            {
                // A page for an outdated generation is dropped before anything changes.
                if (geracao != mGeracaoLeituras4X) return;
                sonda.Carregando = false;
                // On failure loading is cleared and Fim left as it was, so the next scroll retries
                // from the same cursor.
                if (lidas == null) return;
                // Older rows are appended at the end, keeping the list newest first.
                sonda.Leituras.AddRange(lidas.Select(l => l.Value));
                // A short page, say 130 of 200, marks the end; a full page of 200 lets the next
                // scroll continue.
                sonda.Fim = lidas.Count < TAM;
                mListaLeituras4X.Atualizar();
            });
        }

        /// <summary>
        /// Modo misturado: le so as leituras NOVAS de cada sonda (mais recentes
        /// que a primeira carregada, atraves do cursor). Uma consulta unica para
        /// todas as sondas.
        /// </summary>
        private void BuscarLeiturasNovasDaLista4X()
        {
            // Only one new-readings request runs at a time; the callback clears the flag whatever
            // the outcome.
            if (mNovasPedidas4X) return;
            // So as que ja tem a primeira pagina.
            List<SondaLeituras4X> comLeituras = mSensoresLista4X.Values.Where(s => s.Leituras.Count > 0 && !s.Carregando && s.Leituras[0].Horario != DateTime.MinValue).ToList();
            // Topo de VARIAS - uma ida ao servidor.
            var semLeitura = mSensoresLista4X.Values.Where(s => s.Leituras.Count == 0 && !s.Carregando && s.Total > 0).ToList();
            // Probes with a positive Total but no loaded rows get their top through
            // CarregarTopoLeituras4X; the group flag is lowered first so that call is not treated
            // as already done.
            if (semLeitura.Count > 0) { mTopoPedido4X = false; CarregarTopoLeituras4X(); }
            // Probes still loading or whose first row lacks a timestamp are excluded from
            // comLeituras, so with none left there is no cursor to query from.
            if (comLeituras.Count == 0) return;
            // Raised before the worker starts so scrolls or timers that arrive meanwhile return at
            // once.
            mNovasPedidas4X = true;
            string[] ids = comLeituras.Select(s => s.Id).ToArray();
            // Parallel arrays: position i of ids, horarios and pids describes the same probe,
            // taken from its newest row, which is its cursor for this query.
            DateTime[] horarios = comLeituras.Select(s => s.Leituras[0].Horario).ToArray();
            long[] pids = comLeituras.Select(s => s.Leituras[0].PidId).ToArray();
            const int TAM = 200;
            int geracao = mGeracaoLeituras4X;
            int empresa = _filtroIdEmpresa;
            bool porData = _modoFiltroData;
            DateTime inicio = _ultimoFiltroDataInicio;
            DateTime fim = _ultimoFiltroDataFim;
            string filtroExtra = FiltroExtraLeituras4X("p");
            string cols = V4X_SELECT_LEITURA;

            ExecutarConsultaLeituras4X(conn =>
            {
                cols = InserirColunas4XMQTTNaConsulta(cols, conn);
                // Strictly newer than each probe's own cursor, newest first, at most 200 rows per
                // probe.
                string lateral = cols
                    + " WHERE pid_id_sensor_software = s.id" + filtroExtra
                    + " AND (pid_timestamp_utc, pid_id) > (s.horario, s.pid)"
                    + " ORDER BY pid_timestamp_utc DESC, pid_id DESC LIMIT "
                    + TAM.ToString(CultureInfo.InvariantCulture);
                // Three-argument unnest zips the arrays row by row into s(id, horario, pid), so
                // each lateral subquery compares against its own probe's cursor.
                using (NpgsqlCommand cmd = new NpgsqlCommand(PorSonda4X(
                    "SELECT s.id AS sonda_4x, p.* FROM unnest(@ids, @horarios, @pids) AS s(id, horario, pid)"
                    + " CROSS JOIN LATERAL (" + lateral + ") p"), conn))
                {
                    cmd.Parameters.Add(new NpgsqlParameter("@ids", NpgsqlDbType.Array | NpgsqlDbType.Text) { Value = ids });
                    // Each array is given an explicit element type so unnest yields typed columns
                    // for the row comparison.
                    cmd.Parameters.Add(new NpgsqlParameter("@horarios", NpgsqlDbType.Array | NpgsqlDbType.TimestampTz) { Value = horarios });
                    cmd.Parameters.Add(new NpgsqlParameter("@pids", NpgsqlDbType.Array | NpgsqlDbType.Bigint) { Value = pids });
                    ParametrosExtraLeituras4X(cmd, empresa, porData, inicio, fim);
                    return LerLeituras4X(cmd, "sonda_4x");
                }
            }, lidas =>
            {
                // Cleared first so a failed or stale result never blocks the next request.
                mNovasPedidas4X = false;
                // A stale generation, a failure or no new rows all leave the lists as they were.
                if (geracao != mGeracaoLeituras4X || lidas == null || lidas.Count == 0) return;
                foreach (SondaLeituras4X sonda in comLeituras)
                {
                    // comLeituras is the list captured at request time; its probe objects are
                    // updated in place.
                    List<LeituraLista4X> novas = lidas.Where(l => l.Key == sonda.Id).Select(l => l.Value).ToList();
                    if (novas.Count == 0) continue;
                    // A full batch of 200 may leave a gap between the new rows and the old first
                    // row, so the old rows are dropped and Fim reopened; fewer than 200 join the
                    // old rows without a gap.
                    if (novas.Count >= TAM)
                    {
                        // Lacuna maior que o lote (rajada, ou conexao caida por horas):
                        // apenas o que chegou - a paginacao por cursor segue o resto
                        // ao descer na lista.
                        sonda.Leituras.Clear();
                        sonda.Fim = false;
                    }
                    // New rows go in front, newest first, so index 0 becomes the cursor for the
                    // next request.
                    sonda.Leituras.InsertRange(0, novas);
                    sonda.Ultima = sonda.Leituras[0];
                    // Reports the number of rows inserted at this probe's top before the final
                    // repaint.
                    mListaLeituras4X.AoInserirNoTopo(sonda, novas.Count);
                }
                mListaLeituras4X.Atualizar();
            });
        }

        /// <summary>
        /// Runs consulta on a thread-pool thread with its own connection and then calls depois on
        /// the UI thread with the rows, or with null if the query threw.
        /// </summary>
        private void ExecutarConsultaLeituras4X(Func<NpgsqlConnection, List<KeyValuePair<string, LeituraLista4X>>> consulta, Action<List<KeyValuePair<string, LeituraLista4X>>> depois)
        {
            Task.Run(() =>
            {
                // null is the failure signal every callback in this class checks.
                List<KeyValuePair<string, LeituraLista4X>> lidas = null;
                ConexionNpgsqlPostgreSQL conx = null;
                try
                {
                    // A fresh connection per query, closed in finally whether the query succeeds
                    // or throws.
                    conx = new ConexionNpgsqlPostgreSQL();
                    lidas = consulta(conx.getConexionPostgreSQL());
                }
                catch (Exception ex)
                {
                    // Exceptions are logged and not rethrown; the callback still runs, with null.
                    ErroHelper.Registrar(ex, "graficoSonda.ExecutarConsultaLeituras4X");
                }
                finally { if (conx != null) conx.closeConexionPostgreSQL(); }
                // A disposed form or one without a handle cannot receive the callback, so the
                // result is dropped.
                if (IsDisposed || !IsHandleCreated) return;
                try
                {
                    // The form can close between the check above and this call; BeginInvoke then
                    // throws InvalidOperationException, which is swallowed below.
                    BeginInvoke(new Action(() =>
                    {
                        // Checked again on the UI thread because the form may close while the
                        // callback waits in the queue.
                        if (IsDisposed) return;
                        ExecutarPasso4X(() => depois(lidas), "leiturasCarregadas");
                    }));
                }
                catch (InvalidOperationException) { }
            });
        }

        private void AoClicarLeituraDaLista4X(string id, LeituraLista4X leitura)
        {
            // The clicked reading and its probe are stored so later refreshes can re-apply the
            // highlight.
            mDestaqueListaSonda4X = id;
            mDestaqueLista4X = leitura;
            AtualizarCortes4X();
            // A selected grid row would win over this highlight in ReaplicarDestaqueDaLista4X, so
            // any grid selection is cleared.
            if (TryObterRowIndexSelecionadoValido(out _)
                || dgvDatosDesgasteTempo.SelectedRows.Count > 0)
                dgvDatosDesgasteTempo.ClearSelection();

            // Trocou de sonda: pede os pontos, abrindo a leitura clicada.
            if (!string.Equals(id, mSondaEscolhido4X, StringComparison.Ordinal))
            {
                // The highlight fields were set before switching, so they are already in place
                // when the new probe's points are loaded.
                SelecionarSonda4X(id, false);
                return;
            }
            // Same probe: its points are already cached, so the highlight is painted at once.
            ApresentarDestaqueDaLista4X(true);
        }

        /// <summary>
        /// Ponto da leitura clicada, localizado pelo cache e pelo texto daquela
        /// leitura (coluna de desgaste) - nao por uma consulta nova.
        /// </summary>
        private bool PontoDaLeituraDaLista4X(out double x, out double y)
        {
            // NaN means no point on every early return.
            x = double.NaN;
            y = double.NaN;
            // A timestamp and at least three cells are required because the third cell holds the
            // wear value used to find the point.
            if (mDestaqueLista4X == null || mDestaqueLista4X.Horario == DateTime.MinValue
                || mDestaqueLista4X.Celulas == null || mDestaqueLista4X.Celulas.Length < 3) return false;
            // Parsed with invariant culture; a cell that is not a number yields no point.
            if (!TryLerDoubleInvariant(mDestaqueLista4X.Celulas[2], out double desgaste)) return false;
            LocalizarPontoNoCache(mDestaqueListaSonda4X, mDestaqueLista4X.Horario, desgaste, out x, out y);
            // Success depends only on whether the cache lookup filled x.
            return !double.IsNaN(x);
        }

        private void ApresentarDestaqueDaLista4X(bool comPintura)
        {
            // Nothing happens until the plot is ready and the point is found.
            if (!PlotPronto() || !PontoDaLeituraDaLista4X(out double x, out double y)) return;
            // With painting the full ApresentarDestaque path runs; without it only the marker and
            // crosshair move and the last-highlight fields are updated.
            if (comPintura)
            {
                ApresentarDestaque(mDestaqueListaSonda4X, x, y);
                return;
            }
            AtualizarOuCriarMarcador(x, y);
            AtualizarOuCriarCrosshair(x, y);
            // Recorded so the last highlighted probe and coordinates match the marker just placed.
            _ultimoDestaqueIdSonda = mDestaqueListaSonda4X;
            _ultimoDestaqueX = x;
            _ultimoDestaqueY = y;
        }

        /// <summary>
        /// Chamado apos o refresh: se uma leitura da lista esta aberta, reaplica
        /// o destaque. O clique no grid vence - o destaque da lista so volta
        /// quando nenhuma linha valida esta escolhida.
        /// </summary>
        private void ReaplicarDestaqueDaLista4X()
        {
            // Only a reading from the probe currently chosen is re-applied.
            if (mDestaqueLista4X == null || !string.Equals(mDestaqueListaSonda4X, mSondaEscolhido4X, StringComparison.Ordinal)) return;
            if (TryObterRowIndexSelecionadoValido(out _)) return;
            ApresentarDestaqueDaLista4X(false);
        }

        private void LimparDestaqueDaLista4X()
        {
            // The reading is cleared before AtualizarCortes4X runs, and the probe id only
            // afterwards.
            mDestaqueLista4X = null;
            AtualizarCortes4X();
            mDestaqueListaSonda4X = null;
            // The list control may not exist yet, so it is checked before its selection is
            // cleared.
            if (mListaLeituras4X != null)
                mListaLeituras4X.Escolher(null, null);
        }

        /// <summary>
        /// Popup com o seletor de colunas. Abre abaixo do botao, alinhado a
        /// borda direita. AutoClose=true: fecha ao clicar fora.
        /// </summary>
        private void AbrirMenuColunas4X()
        {
            // An open popup is closed and disposed first, so each call builds a fresh panel and at
            // most one popup exists.
            if (mMenuColunas4X != null)
            {
                mMenuColunas4X.Close();
                mMenuColunas4X.Dispose();
                mMenuColunas4X = null;
            }
            PainelColunas4X painel = new PainelColunas4X(this);
            // AutoSize off with the panel's size keeps the host exactly as large as the panel, and
            // zero margin and padding stop the drop-down adding space around it.
            ToolStripControlHost host = new ToolStripControlHost(painel)
            {
                Margin = Padding.Empty,
                Padding = Padding.Empty,
                AutoSize = false,
                Size = painel.Size
            };
            mMenuColunas4X = new ToolStripDropDown
            {
                Padding = Padding.Empty,
                AutoClose = true,
                DropShadowEnabled = true
            };
            mMenuColunas4X.Items.Add(host);
            Rectangle faixa = mAcaoColunas4X.Area;
            // The panel's right edge lines up with the button's right edge, clamped at 0: a button
            // ending at 300 with a 220-wide panel gives x 80; the top sits E4X(4) below the
            // button.
            Point origem = new Point(Math.Max(0, faixa.Right - painel.Width), faixa.Bottom + E4X(4));
            // The origin is in mCabecalhoLeituras4X coordinates, the control the button area
            // belongs to.
            mMenuColunas4X.Show(mCabecalhoLeituras4X, origem);
        }

        /// <summary>
        /// Tira o aviso de leituras novas do toolstrip e o mostra na faixa do
        /// modo misturado, que acompanha a disponibilidade e o texto do aviso.
        /// </summary>
        private void PrepararAvisoNovas4X()
        {
            // Runs only when both the label and the banner exist; otherwise the label stays in the
            // toolstrip.
            if (_tslLeiturasNovas == null || mFaixaNovas4X == null) return;
            // Out of the toolstrip, the label still holds its text and availability, which now
            // drive the banner.
            toolStrip1.Items.Remove(_tslLeiturasNovas);
            // Every change of availability or text re-evaluates the banner.
            _tslLeiturasNovas.AvailableChanged += (s, e) => AtualizarFaixaNovas4X();
            _tslLeiturasNovas.TextChanged += (s, e) => AtualizarFaixaNovas4X();
            AtualizarFaixaNovas4X();
        }

        /// <summary>
        /// Faixa visivel so no misturado, com novas e nao fechada pelo usuario
        /// (fechar esconde; chegando evento novo, volta a aparecer).
        /// </summary>
        private void AtualizarFaixaNovas4X()
        {
            if (mFaixaNovas4X == null || _tslLeiturasNovas == null) return;
            // The pending count doubles as the key for a dismissal.
            int qtd = _aoVivoPendentesGrid.Count;
            // Closing stores the count at that moment; the banner stays hidden until the count
            // differs, e.g. dismissed at 3 and shown again at 4.
            bool visivel = mMisturado4X && _tslLeiturasNovas.Available && qtd > 0 && qtd != mNovasFechadoEm4X;
            // Visible is set only when it changes, while Invalidate always repaints so a new count
            // text is shown.
            if (mFaixaNovas4X.Visible != visivel) mFaixaNovas4X.Visible = visivel;
            mFaixaNovas4X.Invalidate();
        }

        private void DesenharFaixaNovas4X(object sender, PaintEventArgs e)
        {
            Control faixa = (Control)sender;
            Graphics g = e.Graphics;
            // A one-pixel line along the bottom edge separates the banner from the list.
            using (Pen borda = new Pen(Tema4X.DicaBorda))
                g.DrawLine(borda, 0, faixa.Height - 1, faixa.Width, faixa.Height - 1);
            string mensagem = _tslLeiturasNovas == null ? string.Empty : _tslLeiturasNovas.Text;
            // The text is limited to leave E4X(60) on the right for the close box, and the
            // returned value sizes the clickable text area.
            int fim = Estilo4X.Escrever(g, mensagem, mEstilo4X.FonteNegrito, Tema4X.Acento,
                E4X(14), 0, faixa.Width - E4X(60), faixa.Height);
            // Hit areas are recomputed on every paint, so AoClicarFaixaNovas4X always tests
            // against the current layout.
            mAreaVerNovas4X = new Rectangle(E4X(14), 0, fim + E4X(4), faixa.Height);
            int ladoFechar = E4X(22);
            // Square close box E4X(8) from the right edge, centred vertically: a side of 22 in a
            // 40-high banner puts its top at 9.
            mAreaFecharNovas4X = new Rectangle(faixa.Width - ladoFechar - E4X(8), (faixa.Height - ladoFechar) / 2, ladoFechar, ladoFechar);
            // The icon is centred inside the close box at its own size.
            g.DrawImage(mIconeFecharAviso4X, mAreaFecharNovas4X.Left + (ladoFechar - mIconeFecharAviso4X.Width) / 2,
                mAreaFecharNovas4X.Top + (ladoFechar - mIconeFecharAviso4X.Height) / 2, mIconeFecharAviso4X.Width, mIconeFecharAviso4X.Height);
        }

        private void AoClicarFaixaNovas4X(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left) return;
            // The close box is tested first and stores the current count so the banner hides until
            // that count changes.
            if (mAreaFecharNovas4X.Contains(e.Location))
            {
                mNovasFechadoEm4X = _aoVivoPendentesGrid.Count;
                AtualizarFaixaNovas4X();
                return;
            }
            if (mAreaVerNovas4X.Contains(e.Location))
            {
                // Reuses the toolstrip label's click handler, then re-evaluates the banner.
                TslLeiturasNovas_Click(_tslLeiturasNovas, EventArgs.Empty);
                AtualizarFaixaNovas4X();
            }
        }

        /// <summary>Escreve texto numa linha, recortado com reticencias.</summary>
        private static void EscreverRecortado4X(Graphics g, string texto, Font fonte, Color cor, int x, int y, int largura, int altura)
        {
            // A width of zero or less, or empty text, draws nothing.
            if (largura <= 0 || string.IsNullOrEmpty(texto)) return;
            // EndEllipsis trims overflow, NoPrefix keeps ampersands literal and
            // PreserveGraphicsClipping respects the clip already set on g.
            TextRenderer.DrawText(g, texto, fonte, new Rectangle(x, y, largura, altura), cor,
                TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.PreserveGraphicsClipping | TextFormatFlags.NoPadding);
        }

        /// <summary>Fecha e descarta o popup de colunas.</summary>
        private void DescartarLeituras4X()
        {
            // Closing before disposing lets the drop-down hide itself first; the field is nulled
            // so AbrirMenuColunas4X does not touch it again.
            if (mMenuColunas4X != null)
            {
                mMenuColunas4X.Close();
                mMenuColunas4X.Dispose();
                mMenuColunas4X = null;
            }
        }

        /// <summary>Botao que enquadra a peca inteira.</summary>
        private void AcrescentarEnquadrar4X(CabecalhoCartao4X cabecalho)
        {
            // The button starts hidden.
            mAcaoEnquadrar4X = cabecalho.Acrescentar(new AcaoCartao4X
            {
                Icone = mEstilo4X.Icone("enquadrar", 16, Tema4X.Texto2, Tema4X.Janela),
                Dica = () => Texto4X("dicaEnquadrarPeca"),
                Visivel = false,
                Clique = (s, e) => ExecutarPasso4X(EnquadrarPeca4X, "enquadrarPeca")
            });
        }

        private static string ChaveEtiquetas4X()
        {
            // The key carries the logged-in user's id, formatted invariantly, so each user keeps a
            // separate choice.
            return V4X_PREFERENCIA_ETIQUETAS + gv.GlobalVariables.idUsuarioLogado.ToString(CultureInfo.InvariantCulture);
        }

        private static string ChaveEtiquetaEscolhida4X()
        {
            return V4X_PREFERENCIA_ETIQUETA_ESCOLHIDA + gv.GlobalVariables.idUsuarioLogado.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Botoes das etiquetas: todas as sondas na peca ("Todas") ou so a
        /// etiqueta da sonda escolhida. A escolha fica gravada por usuario.
        /// </summary>
        private void AcrescentarEtiquetas4X(CabecalhoCartao4X cabecalho)
        {
            // With nothing stored, all labels default to on and the chosen-probe label to off;
            // only the exact value sim counts as on.
            mEtiquetasTodas4X = Interruptor4X.Ler(ChaveEtiquetas4X(), "sim") == "sim";
            mEtiquetaEscolhida4X = Interruptor4X.Ler(ChaveEtiquetaEscolhida4X(), "nao") == "sim";
            // Four icons: a normal and a highlighted variant for each of the two label buttons.
            mIconesEtiquetas4X = new[]
            {
                mEstilo4X.Icone("etiquetas-todas", 16, Tema4X.Texto2, Tema4X.Janela),
                mEstilo4X.Icone("etiquetas-todas", 16, Tema4X.Acento, Estilo4X.AcentoClaro),
                mEstilo4X.Icone("etiqueta-escolhida", 16, Tema4X.Texto2, Tema4X.Janela),
                mEstilo4X.Icone("etiqueta-escolhida", 16, Tema4X.Acento, Estilo4X.AcentoClaro)
            };
            mAcaoEtiquetasTodas4X = cabecalho.Acrescentar(new AcaoCartao4X
            {
                Dica = () => Texto4X(mEtiquetasTodas4X ? "dicaEsconderEtiquetas" : "dicaMostrarEtiquetas"),
                Visivel = false,
                Clique = (s, e) => ExecutarPasso4X(AlternarEtiquetasTodas4X, "etiquetasTodas")
            });
            mAcaoEtiquetaEscolhida4X = cabecalho.Acrescentar(new AcaoCartao4X
            {
                Dica = () => Texto4X(mEtiquetasTodas4X ? "dicaEtiquetaEscolhidaBloqueada" : (mEtiquetaEscolhida4X ? "dicaEsconderEtiquetaEscolhida" : "dicaEtiquetaEscolhida")),
                Visivel = false,
                Clique = (s, e) => ExecutarPasso4X(AlternarEtiquetaEscolhida4X, "etiquetaEscolhida")
            });
            AtualizarBotoesEtiquetas4X();
        }

        private void AlternarEtiquetasTodas4X()
        {
            // Flips the value, persists it, then refreshes the buttons and repaints the part.
            mEtiquetasTodas4X = !mEtiquetasTodas4X;
            Interruptor4X.Gravar(ChaveEtiquetas4X(), mEtiquetasTodas4X ? "sim" : "nao");
            AtualizarBotoesEtiquetas4X();
            PintarPeca4X();
        }

        private void AlternarEtiquetaEscolhida4X()
        {
            // Com "Todas" ligada a etiqueta escolhida nao se alterna.
            if (mEtiquetasTodas4X) return;
            mEtiquetaEscolhida4X = !mEtiquetaEscolhida4X;
            Interruptor4X.Gravar(ChaveEtiquetaEscolhida4X(), mEtiquetaEscolhida4X ? "sim" : "nao");
            AtualizarBotoesEtiquetas4X();
            PintarPeca4X();
        }

        /// <summary>Sonda desenhada na etiqueta de referencia - a fixada pelo clique ate o painel mudar.</summary>
        private string SondaDaEtiqueta4X()
        {
            // A probe pinned by a label click counts only while the chosen probe is still the one
            // chosen at that click: pin B while A is chosen, then choose C, and the label follows
            // C.
            return !string.IsNullOrEmpty(mSondaDaEtiqueta4X) && string.Equals(mEscolhidaNoCliqueDaEtiqueta4X, mSondaEscolhido4X, StringComparison.Ordinal)
                ? mSondaDaEtiqueta4X : mSondaEscolhido4X;
        }

        private void MostrarEtiquetas4X(Func<string, Color?> cor)
        {
            // All labels take precedence over the single label; with both off every name is
            // cleared.
            if (mEtiquetasTodas4X)
            {
                mVisualizador4X.MostrarNomes(cor, TextoDaSondaNaPeca4X);
            }
            else if (mEtiquetaEscolhida4X)
            {
                string escolhida = SondaDaEtiqueta4X();
                // The filter keeps only the label probe, compared ordinally.
                mVisualizador4X.MostrarNomes(cor, TextoDaSondaNaPeca4X, id => string.Equals(id, escolhida, StringComparison.Ordinal));
            }
            else
            {
                mVisualizador4X.LimparNomes();
            }
        }

        private static string ChavePlanos4X()
        {
            return V4X_PREFERENCIA_PLANOS + gv.GlobalVariables.idUsuarioLogado.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Botao dos planos de corte na peca. A escolha fica gravada por usuario.
        /// </summary>
        private void AcrescentarPlanos4X(CabecalhoCartao4X cabecalho)
        {
            // Cutting planes default to off when nothing is stored.
            mPlanos4X = Interruptor4X.Ler(ChavePlanos4X(), "nao") == "sim";
            mIconesPlanos4X = new[]
            {
                mEstilo4X.Icone("planos-corte", 16, Tema4X.Texto2, Tema4X.Janela),
                mEstilo4X.Icone("planos-corte", 16, Tema4X.Acento, Estilo4X.AcentoClaro)
            };
            mAcaoPlanos4X = cabecalho.Acrescentar(new AcaoCartao4X
            {
                Dica = () => Texto4X(mPlanos4X ? "dicaEsconderPlanos" : "dicaMostrarPlanos"),
                Visivel = false,
                Clique = (s, e) => ExecutarPasso4X(AlternarPlanos4X, "planos")
            });
            AtualizarBotaoPlanos4X();
        }

        private void AlternarPlanos4X()
        {
            mPlanos4X = !mPlanos4X;
            Interruptor4X.Gravar(ChavePlanos4X(), mPlanos4X ? "sim" : "nao");
            AtualizarBotaoPlanos4X();
            // Reset before AtualizarPlanos4X so the planes are not treated as current after the
            // toggle.
            mPlanosEmDia4X = false;
            AtualizarPlanos4X();
        }
    }
} // namespace SIA.Visual.graficoSonda
