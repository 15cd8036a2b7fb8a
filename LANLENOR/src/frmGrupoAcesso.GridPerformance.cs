/*
 * Loads access-group rows into dgvDatos through a virtual-mode pipeline. cargarVirtualGrupoAcesso
 * resets the row and color caches, then either pages through the query on the UI thread or hands
 * the work to a single background worker. Each page of 200 rows is filtered and colored via
 * complexClass and appended to _cacheLinhasGrid and _cacheCoresLinhas, which CellValueNeeded and
 * RowPrePaint read by row index. The two caches must stay the same length and are changed only on
 * the UI thread. A generation counter under _lockCargaVirtual lets a newer filter or a form close
 * discard older pages and progress updates, and a 300 ms timer debounces search typing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using LANLENOR.Class;

namespace LANLENOR
{
    public partial class frmGrupoAcesso
    {
        /// <summary>
        /// Cache de permissoes CRUD (tsb) por area/grupo de acesso, evitando
        /// recalcular getVisibilidadeBotoesCRUDSistema para cada linha do grid.
        /// </summary>
        private Dictionary<int, GetSetManagement.GetSetGlobal> _cachePermissaoCRUDPorAreaAcesso
            = new Dictionary<int, GetSetManagement.GetSetGlobal>();

        /// <summary>
        /// Cache do ranking (posicao de acesso) por area/grupo de acesso.
        /// </summary>
        private Dictionary<int, int> _cachePosicaoRankingPorAreaAcesso
            = new Dictionary<int, int>();

        /// <summary>
        /// Quando true, habilita o pipeline otimizado:
        /// - dgvDatos em VirtualMode + CellValueNeeded + RowPrePaint
        /// - cache de permissoes CRUD por area/grupo de acesso
        /// - cache do ranking por area/grupo de acesso
        /// Quando false, usa o comportamento legado (insercao via dgvDatos.Rows.Add).
        /// </summary>
        private bool _virtualModoAtivo = true;

        /// <summary>
        /// Cache das linhas (valores de celula) ja validadas e prontas para
        /// serem exibidas no modo virtual.
        /// </summary>
        private List<object[]> _cacheLinhasGrid = new List<object[]>();

        /// <summary>
        /// Cache da cor da linha (visibilidadeLinhaDataGrid->statusLinhaColor).
        /// </summary>
        private List<Color> _cacheCoresLinhas = new List<Color>();

        /// <summary>
        /// Turns on double buffering for dgvDatos and sets the height used for rows created
        /// afterwards. DoubleBuffered is a protected Control property, so it is set through
        /// reflection. If that fails, the message goes to the console and the grid runs unbuffered;
        /// the row height is set outside the try, so it is applied either way.
        /// </summary>
        private void AplicarOtimizacoesVisuaisDgv()
        {
            try
            {
                typeof(DataGridView).InvokeMember(
                    "DoubleBuffered",
                    System.Reflection.BindingFlags.Instance
                        | System.Reflection.BindingFlags.NonPublic
                        | System.Reflection.BindingFlags.SetProperty,
                    null,
                    dgvDatos,
                    new object[] { true });
            }
            catch (Exception ex)
            {
                Console.WriteLine("Falha ao habilitar DoubleBuffered no dgvDatos: " + ex.Message);
            }
            
            /* Definir altura da linha */
            dgvDatos.RowTemplate.Height = ROW_HEIGTH;
        }

        /// <summary>
        /// Switches the grid into virtual mode and attaches the cache-reading handlers and the
        /// close handler. _virtualModoEventosRegistrados makes repeat calls do nothing, so each
        /// handler is attached once. With _virtualModoAtivo false the grid keeps ordinary rows and
        /// nothing is attached.
        /// </summary>
        private void ConfigurarVirtualModeSeAtivo()
        {
            if (!_virtualModoAtivo)
            {
                return;
            }

            if (!_virtualModoEventosRegistrados)
            {
                dgvDatos.VirtualMode = true;
                dgvDatos.CellValueNeeded += DgvDatos_CellValueNeeded;
                dgvDatos.RowPrePaint += DgvDatos_RowPrePaint;
                FormClosed += frmGrupoAcesso_FormClosedVirtual;
                _virtualModoEventosRegistrados = true;
            }
        }

        /// <summary>
        /// Empties the grid and both caches before a new load. RowCount goes to zero first, so the
        /// grid stops showing rows whose cache entries are about to be removed.
        /// </summary>
        private void PrepararCacheGridGrupoAcessoSeAtivo()
        {
            if (!_virtualModoAtivo)
            {
                return;
            }

            if (dgvDatos.RowCount > 0)
            {
                dgvDatos.RowCount = 0;
            }

            _cacheLinhasGrid.Clear();
            _cacheCoresLinhas.Clear();
        }

        /// <summary>
        /// Appends one row's cell values and its back color together. Both lists are indexed by
        /// grid row, so adding to only one would shift the color of every later row.
        /// </summary>
        private void AdicionarLinhaAoCacheGrupoAcesso(object[] valores, Color cor)
        {
            _cacheLinhasGrid.Add(valores);
            _cacheCoresLinhas.Add(cor);
        }

        /// <summary>
        /// Publishes the accumulated cache by setting RowCount to its size. Invalidate then forces
        /// a repaint, so every visible row asks CellValueNeeded again and shows the new values.
        /// </summary>
        private void AplicarCacheNoGridSeAtivo()
        {
            if (!_virtualModoAtivo)
            {
                return;
            }

            dgvDatos.RowCount = _cacheLinhasGrid.Count;
            dgvDatos.Invalidate();
        }

        /// <summary>
        /// Supplies a cell value on demand from _cacheLinhasGrid. An out-of-range row or column, or
        /// a null row entry, leaves e.Value unset, so the cell shows nothing instead of throwing.
        /// Column order is that of MontarLinhaCacheGrupoAcesso: id, name, comment.
        /// </summary>
        private void DgvDatos_CellValueNeeded(object sender, DataGridViewCellValueEventArgs e)
        {
            if (!_virtualModoAtivo)
            {
                return;
            }

            if (e.RowIndex < 0 || e.RowIndex >= _cacheLinhasGrid.Count)
            {
                return;
            }

            var valoresLinha = _cacheLinhasGrid[e.RowIndex];
            if (valoresLinha == null || e.ColumnIndex < 0 || e.ColumnIndex >= valoresLinha.Length)
            {
                return;
            }

            e.Value = valoresLinha[e.ColumnIndex];
        }

        /// <summary>
        /// Applies the cached color as the row's back color just before the row is painted. The
        /// comparison avoids rewriting the style on every repaint when the color is already set.
        /// Color.Empty, used by the non-paged load, leaves the row on the grid's default color.
        /// </summary>
        private void DgvDatos_RowPrePaint(object sender, DataGridViewRowPrePaintEventArgs e)
        {
            if (!_virtualModoAtivo)
            {
                return;
            }

            if (e.RowIndex < 0 || e.RowIndex >= _cacheCoresLinhas.Count)
            {
                return;
            }

            var corLinha = _cacheCoresLinhas[e.RowIndex];
            if (dgvDatos.Rows[e.RowIndex].DefaultCellStyle.BackColor != corLinha)
            {
                dgvDatos.Rows[e.RowIndex].DefaultCellStyle.BackColor = corLinha;
            }
        }

        // =================================================================
        // Debounce do filtro de busca: evita disparar consulta SQL a cada
        // tecla digitada. O filtro so e aplicado apos o usuario parar de
        // digitar (DEBOUNCE_BUSCA_INTERVALO_MS sem eventos).
        // =================================================================
        private System.Windows.Forms.Timer _debounceBuscaTimer;
        /// <summary>
        /// Quiet period after the last keystroke before the search runs. Each TextChanged restarts
        /// the countdown, so typing "abc" with less than 300 ms between keys triggers a single
        /// cargar("abc").
        /// </summary>
        private const int DEBOUNCE_BUSCA_INTERVALO_MS = 300;
        /// <summary>
        /// Latest trimmed search text, read when the timer fires.
        /// </summary>
        private string _debounceUltimoTexto = string.Empty;

        /// <summary>
        /// Creates the debounce timer. Until Load calls this, txt_buscar_TextChanged finds the
        /// timer null and loads at once.
        /// </summary>
        private void InicializarDebounceBusca()
        {
            _debounceBuscaTimer = new System.Windows.Forms.Timer();
            _debounceBuscaTimer.Interval = DEBOUNCE_BUSCA_INTERVALO_MS;
            _debounceBuscaTimer.Tick += DebounceBuscaTimer_Tick;
        }

        /// <summary>
        /// The timer is stopped first so it fires once per quiet period instead of every 300 ms;
        /// then the last recorded text is loaded.
        /// </summary>
        private void DebounceBuscaTimer_Tick(object sender, EventArgs e)
        {
            _debounceBuscaTimer.Stop();
            cargar(_debounceUltimoTexto);
        }

        // =================================================================
        // Carga paginada + assincrona: traz so uma janela de linhas por
        // consulta e processa o proximo lote fora da UI thread enquanto o
        // grid consome o lote anterior. O grid virtual usa o tamanho
        // declarado em RowCount, entao o cache e acumulado gradualmente e
        // RowCount e atualizado ao fim de cada pagina.
        // =================================================================
        private bool _modoPaginado = true;
        /// <summary>
        /// When paging is on, this flag chooses between the background worker and the synchronous
        /// page loop.
        /// </summary>
        private bool _modoAssincrono = true;
        /// <summary>
        /// Rows per query page. A page with fewer rows than this marks the end of the data.
        /// </summary>
        private const int _pageSizeVirtual = 200;
        /// <summary>
        /// Count for the filter from the last synchronous paged load; here it is written to the
        /// console.
        /// </summary>
        private int _totalRegistrosPaginado = 0;

        /// <summary>
        /// Guards the generation counter, the running flag, the closed flag and the pending filter,
        /// which the UI thread and the worker both read and write.
        /// </summary>
        private readonly object _lockCargaVirtual = new object();
        /// <summary>
        /// Each async load request increments this value, and work tagged with an older value is
        /// dropped. For example, a load for "A" runs as generation 1; typing "AB" makes it 2, so
        /// pages of "A" still queued on the UI thread find 1 != 2 and are skipped.
        /// </summary>
        private int _geracaoCargaVirtual = 0;
        /// <summary>
        /// True while a worker task exists. It keeps at most one worker running; later requests
        /// only update the pending filter.
        /// </summary>
        private bool _cargaVirtualEmAndamento = false;
        /// <summary>
        /// Set on FormClosed. It stops the worker at its next check and makes new async requests
        /// return.
        /// </summary>
        private bool _formEncerradoVirtual = false;
        /// <summary>
        /// Filter the worker picks up on its next pass. Only the newest request's filter is kept.
        /// </summary>
        private string _filtroPendenteVirtual = "";

        /// <summary>
        /// Paged loading needs virtual mode, because pages are appended to the cache rather than
        /// added as grid rows.
        /// </summary>
        private bool DeveUsarCargaPaginadaVirtual()
        {
            return _virtualModoAtivo && _modoPaginado;
        }

        /// <summary>
        /// Starts a paged load. On the UI thread it clears the grid, both caches and vGetSetG and
        /// resets the progress display, then runs the async or sync variant. The clearing happens
        /// before any worker is started, so the worker's pages are appended to an empty cache.
        /// </summary>
        private void cargarVirtualGrupoAcesso(string filtro)
        {
            PrepararCacheGridGrupoAcessoSeAtivo();
            dgvDatos.Refresh();
            vGetSetG.Clear();
            toolStripProgressBar.Value = 0;
            toolStripLabel.Text = "0%";

            if (_modoAssincrono)
            {
                cargarVirtualAssincrono(filtro);
                return;
            }

            cargarVirtualPaginado(filtro);
        }

        /// <summary>
        /// Loads every page on the calling thread with the main table instance. Pages of 200 are
        /// fetched until one comes back short or empty; for example, 450 matching rows give pages
        /// of 200, 200 and 50, while exactly 400 rows need a third, empty query. RowCount is set
        /// only after the last page, so the grid shows nothing new until the whole load ends, and
        /// the progress bar jumps from 0 to 100.
        /// </summary>
        private void cargarVirtualPaginado(string filtro)
        {
            var rankingPorAreaAcesso = new Dictionary<int, int>();
            var complexClassInstance = new complexClass();

            // Count with the same filter; this path uses it only for the console message.
            _totalRegistrosPaginado = mclassTblGrupoAcesso.consultaGetSetGlobalCount(filtro);
            Console.WriteLine("frmGrupoAcesso: carga paginada sincrona, total bruto = " + _totalRegistrosPaginado);

            int offset = 0;
            List<GetSetManagement.GetSetGlobal> paginaAtual;
            do
            {
                paginaAtual = mclassTblGrupoAcesso.consultaGetSetGlobalPaginadoStr(offset, _pageSizeVirtual, filtro);
                // An empty page ends the loop before anything is processed.
                if (paginaAtual.Count == 0) break;

                // offset is passed so each item's absolute position in the query result reaches
                // the visibility check.
                ProcessarPaginaGrupoAcesso(paginaAtual, offset, rankingPorAreaAcesso, complexClassInstance);
                // vGetSetG receives every fetched record, including the hidden ones, so grid row
                // numbers do not index it.
                vGetSetG.AddRange(paginaAtual);
                offset += paginaAtual.Count;
            } while (paginaAtual.Count >= _pageSizeVirtual);

            AplicarCacheNoGridSeAtivo();
            // Fills the CRUD permission cache for every area seen in this load.
            PreaquecerCachePermissaoCRUD(vGetSetG);
            toolStripProgressBar.Value = 100;
            toolStripLabel.Text = "100%";
        }

        /// <summary>
        /// Filters one page into the caches and colors each row. The ranking of each area is looked
        /// up once per load through rankingPorAreaAcesso, so a page of 200 rows from 3 areas calls
        /// ObterPosicaoRanking three times. A row is cached only when the visibility result equals
        /// 1. indiceLinhaDataGrid is the number of rows already kept, which is the grid index the
        /// row will get.
        /// </summary>
        private void ProcessarPaginaGrupoAcesso(List<GetSetManagement.GetSetGlobal> pagina, int offset, Dictionary<int, int> rankingPorAreaAcesso, complexClass complexClassInstance)
        {
            for (int i = 0; i < pagina.Count; i++)
            {
                var item = pagina[i];
                int indiceLinha = offset + i;
                int idAreaAcesso = item.id_area_acesso;
                if (!rankingPorAreaAcesso.TryGetValue(idAreaAcesso, out int posicaoRanking))
                {
                    posicaoRanking = complexClassInstance.ObterPosicaoRanking(idAreaAcesso);
                    rankingPorAreaAcesso[idAreaAcesso] = posicaoRanking;
                }

                int gaExcluir = item.ga_excluir;
                int gaAtivo = item.ga_ativo;
                int indiceLinhaDataGrid = _cacheLinhasGrid.Count;

                GetSetManagement.GetSetGlobal visibilidadeLinha = complexClassInstance.getVisibilidadeLinhaDataGrid(indiceLinha, posicaoRanking, gaExcluir, gaAtivo, indiceLinhaDataGrid, _posicaoMatrizParteSistemaGrupoAcesso);
                if (visibilidadeLinha.visibilidadeLinhaDataGrid != 1)
                {
                    continue;
                }

                AdicionarLinhaAoCacheGrupoAcesso(MontarLinhaCacheGrupoAcesso(item), visibilidadeLinha.statusLinhaColor);
            }
        }

        /// <summary>
        /// Cell values in the order Col1, Col2, Col3. dgvDatos_CellClick and dgv_CellDoubleClick
        /// read the cells in this order.
        /// </summary>
        private object[] MontarLinhaCacheGrupoAcesso(GetSetManagement.GetSetGlobal item)
        {
            return new object[]
            {
                item.id_grupo_acesso,
                item.ga_nome,
                item.ga_comentario
            };
        }

        // -----------------------------------------------------------------
        // Modo assincrono: paginado, com o worker fazendo consulta e
        // classificacao e a UI consumindo cada lote do cache e atualizando
        // RowCount. Ao trocar o filtro com uma consulta em andamento, a
        // consulta atual e cancelada.
        // -----------------------------------------------------------------
        private classTblGrupoAcesso mclassGrupoAcessoAsync = new classTblGrupoAcesso();
        /// <summary>
        /// Enables cancelling the running page query when a newer filter arrives or the form
        /// closes. The worker and these cancellations use mclassGrupoAcessoAsync, a table instance
        /// separate from mclassTblGrupoAcesso, which the UI thread keeps using.
        /// </summary>
        private bool _cancelamentoRealAtivo = true;

        /// <summary>
        /// Requests an async load for filtro. Without a grid handle, BeginInvoke cannot deliver
        /// pages, so the load runs synchronously instead. Under the lock the request bumps the
        /// generation and records the filter, and it starts a worker only when none is running.
        /// Otherwise the running worker picks up the new filter when its current pass ends.
        /// </summary>
        private void cargarVirtualAssincrono(string filtro)
        {
            if (!dgvDatos.IsHandleCreated)
            {
                cargarVirtualPaginado(filtro);
                return;
            }

            bool iniciarWorker = false;
            lock (_lockCargaVirtual)
            {
                if (_formEncerradoVirtual)
                {
                    return;
                }

                _geracaoCargaVirtual++;
                _filtroPendenteVirtual = filtro;
                if (!_cargaVirtualEmAndamento)
                {
                    _cargaVirtualEmAndamento = true;
                    iniciarWorker = true;
                }
            }

            // Se ja existe consulta em andamento e o filtro mudou, cancela a
            // consulta atual para nao esperar um resultado que sera descartado.
            if (_cancelamentoRealAtivo && !iniciarWorker)
            {
                mclassGrupoAcessoAsync.CancelarConsultaPaginadaAtual();
            }

            if (iniciarWorker)
            {
                // The worker runs on the thread pool. The running flag was set under the lock
                // before this call, so a request arriving now does not start a second worker.
                System.Threading.Tasks.Task.Run(ExecutarCargaVirtualWorker);
            }
        }

        /// <summary>
        /// Worker loop: it takes the newest filter and generation and runs a full load. It stops
        /// only if no newer request came in meanwhile or the form closed; otherwise it loops with
        /// the latest filter. Requests made in between collapse: filters "A", "AB" and "ABC" typed
        /// during one load cause just one extra pass, for "ABC".
        /// </summary>
        private void ExecutarCargaVirtualWorker()
        {
            try
            {
                while (true)
                {
                    string filtro;
                    int geracao;
                    lock (_lockCargaVirtual)
                    {
                        filtro = _filtroPendenteVirtual;
                        geracao = _geracaoCargaVirtual;
                    }

                    ProcessarCargaCompletaAssincrona(filtro, geracao);

                    lock (_lockCargaVirtual)
                    {
                        if (_formEncerradoVirtual || geracao == _geracaoCargaVirtual)
                        {
                            _cargaVirtualEmAndamento = false;
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // On any exception the running flag is cleared so the next request can start a new
                // worker. The interrupted load is not retried.
                Console.WriteLine("Falha na carga assincrona do grid de grupo de acesso: " + ex.Message);
                ErroHelper.Registrar(ex, "frmGrupoAcesso.ExecutarCargaVirtualWorker");
                lock (_lockCargaVirtual)
                {
                    _cargaVirtualEmAndamento = false;
                }
            }
        }

        /// <summary>
        /// Runs one full load on the worker thread. Each page is fetched, filtered and colored into
        /// local lists, then handed to the UI thread to append. The generation is checked before
        /// each query, so a superseded load stops fetching at its next page. indiceLinhaDataGrid
        /// counts the rows kept so far in this load, taking the place of the cache length used by
        /// the sync path.
        /// </summary>
        private void ProcessarCargaCompletaAssincrona(string filtro, int geracao)
        {
            var rankingPorAreaAcesso = new Dictionary<int, int>();
            var complexClassInstance = new complexClass();

            int offset = 0;
            int indiceLinhaDataGrid = 0;

            // Conta o total dos dados filtrados para calcular o progresso
            // da carga (barra de progresso na toolStrip).
            int totalDados = mclassGrupoAcessoAsync.consultaGetSetGlobalCount(filtro);

            List<GetSetManagement.GetSetGlobal> paginaAtual;
            do
            {
                lock (_lockCargaVirtual)
                {
                    if (_formEncerradoVirtual || geracao != _geracaoCargaVirtual)
                    {
                        return;
                    }
                }

                paginaAtual = mclassGrupoAcessoAsync.consultaGetSetGlobalPaginadoStr(offset, _pageSizeVirtual, filtro);
                if (paginaAtual.Count == 0) break;

                // Classifica a pagina completa em memoria (worker thread).
                var linhasClassificadas = new List<object[]>(paginaAtual.Count);
                var coresClassificadas = new List<Color>(paginaAtual.Count);

                for (int i = 0; i < paginaAtual.Count; i++)
                {
                    var item = paginaAtual[i];
                    int indiceLinha = offset + i;

                    int idAreaAcesso = item.id_area_acesso;
                    if (!rankingPorAreaAcesso.TryGetValue(idAreaAcesso, out int posicaoRanking))
                    {
                        posicaoRanking = complexClassInstance.ObterPosicaoRanking(idAreaAcesso);
                        rankingPorAreaAcesso[idAreaAcesso] = posicaoRanking;
                    }

                    GetSetManagement.GetSetGlobal visibilidadeLinha = complexClassInstance.getVisibilidadeLinhaDataGrid(indiceLinha, posicaoRanking, item.ga_excluir, item.ga_ativo, indiceLinhaDataGrid, _posicaoMatrizParteSistemaGrupoAcesso);
                    if (visibilidadeLinha.visibilidadeLinhaDataGrid != 1)
                    {
                        continue;
                    }

                    linhasClassificadas.Add(MontarLinhaCacheGrupoAcesso(item));
                    coresClassificadas.Add(visibilidadeLinha.statusLinhaColor);
                    indiceLinhaDataGrid++;
                }

                AplicarPaginaVirtualNaUI(linhasClassificadas, coresClassificadas, paginaAtual, geracao);

                offset += paginaAtual.Count;

                // Calcula e propaga o progresso para a UI, limitado a 99%
                // ate a carga terminar.
                if (totalDados > 0)
                {
                    // 100L makes the product a long, so large offsets cannot overflow int. With
                    // 450 rows, offsets 200, 400 and 450 give 44%, 88% and 100%. The last is held
                    // at 99 until the final 100 sent after the loop. With a zero total, no
                    // progress is sent inside the loop.
                    int percentual = (int)((offset * 100L) / totalDados);
                    if (percentual > 99) percentual = 99;
                    AtualizarProgressoCargaVirtual(percentual, geracao);
                }
            } while (paginaAtual.Count >= _pageSizeVirtual);

            // Finaliza a barra de progresso apos a carga completa
            AtualizarProgressoCargaVirtual(100, geracao);
        }

        /// <summary>
        /// Atualiza o componente de progresso da toolStrip (porcentagem)
        /// a partir do worker thread, usando BeginInvoke para nao travar a UI.
        /// </summary>
        private void AtualizarProgressoCargaVirtual(int percentual, int geracao)
        {
            // Keeps the percentage within 0–100 before it reaches ToolStripProgressBar.Value,
            // which rejects values outside its range.
            if (percentual < 0) percentual = 0;
            if (percentual > 100) percentual = 100;

            // Without a handle BeginInvoke cannot run, so the update is dropped.
            if (!IsHandleCreated || IsDisposed) return;

            try
            {
                // The lambda runs later on the UI thread and checks the generation again there,
                // because a newer load may have reset the bar to 0 after this update was queued.
                BeginInvoke((MethodInvoker)(() =>
                {
                    lock (_lockCargaVirtual)
                    {
                        if (_formEncerradoVirtual || geracao != _geracaoCargaVirtual)
                        {
                            return;
                        }
                    }

                    if (toolStripProgressBar.Value != percentual)
                    {
                        toolStripProgressBar.Value = percentual;
                    }
                    toolStripLabel.Text = percentual + "%";
                }));
            }
            catch (ObjectDisposedException)
            {
                // O form foi fechado enquanto o worker ainda enviava
                // progresso; nao ha UI para atualizar.
            }
            catch (InvalidOperationException)
            {
                // Resize/close em andamento; proxima chamada do worker resolve.
            }
        }

        /// <summary>
        /// Queues one classified page for the UI thread. There, if the page still belongs to the
        /// current generation, its rows, colors and raw records are appended and RowCount grows to
        /// the new cache size. The permission cache is filled in the same callback, so that
        /// dictionary is touched only on the UI thread.
        /// </summary>
        private void AplicarPaginaVirtualNaUI(List<object[]> linhas, List<Color> cores, List<GetSetManagement.GetSetGlobal> paginaOrigem, int geracao)
        {
            if (!dgvDatos.IsHandleCreated || dgvDatos.IsDisposed)
            {
                return;
            }

            try
            {
                dgvDatos.BeginInvoke((MethodInvoker)(() =>
                {
                    lock (_lockCargaVirtual)
                    {
                        if (_formEncerradoVirtual || geracao != _geracaoCargaVirtual)
                        {
                            return;
                        }
                    }

                    int indiceInicio = _cacheLinhasGrid.Count;
                    _cacheLinhasGrid.AddRange(linhas);
                    _cacheCoresLinhas.AddRange(cores);
                    vGetSetG.AddRange(paginaOrigem);
                    dgvDatos.RowCount = _cacheLinhasGrid.Count;
                    // Only the newly added rows are invalidated, so rows already on screen are not
                    // repainted; a cache going from 200 to 400 rows invalidates indexes 200 to
                    // 399.
                    for (int i = indiceInicio; i < dgvDatos.RowCount; i++)
                    {
                        dgvDatos.InvalidateRow(i);
                    }
                    PreaquecerCachePermissaoCRUD(paginaOrigem);
                }));
            }
            catch (ObjectDisposedException ex)
            {
                Console.WriteLine("Apply de pagina virtual ignorado (objeto descartado): " + ex.Message);
            }
            catch (InvalidOperationException ex)
            {
                Console.WriteLine("Apply de pagina virtual ignorado (UI indisponivel): " + ex.Message);
            }
        }

        /// <summary>
        /// On close, the flag is set under the lock. The worker then exits at its next check, and
        /// queued UI callbacks do nothing. The running query is also cancelled, so the worker does
        /// not wait for its result.
        /// </summary>
        private void frmGrupoAcesso_FormClosedVirtual(object sender, FormClosedEventArgs e)
        {
            // Sinaliza o worker a parar no proximo ponto de checagem
            lock (_lockCargaVirtual)
            {
                _formEncerradoVirtual = true;
            }

            // Alem de sinalizar o worker, cancela a consulta em andamento.
            if (_cancelamentoRealAtivo)
            {
                mclassGrupoAcessoAsync.CancelarConsultaPaginadaAtual();
            }
        }
    }
}
