/*
 * Loads the grid page by page for the virtual-mode grid, normally on a background worker. Each
 * request bumps a generation number and stores the newest filter under a lock, and at most one
 * worker runs at a time. The worker reruns while newer requests arrive, filters each page for
 * visibility off the UI thread, and posts pages and progress back with BeginInvoke. UI callbacks
 * drop results from an older generation or after the form has closed. When the grid has no window
 * handle yet, the same paging runs synchronously.
 */
using Npgsql;
using LANLENOR.BD;
using LANLENOR.Class;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using LANLENOR.GetSetManagement;


namespace LANLENOR
{
    public partial class frmFornecedorBanco : Form, IFormularioTraduzivel
    {
        /// <summary>
        /// Data-access object for UI-thread queries. The background worker uses
        /// mclassTblFornecedorBancoAsync.
        /// </summary>
        classTblFornecedorBancoCad mclassTblFornecedorBanco;
        /// <summary>
        /// Shared record reused by every toolbar action. CargarDatosFornecedorBanco overwrites it
        /// before each save.
        /// </summary>
        GetSetGlobal elementList;
        /// <summary>
        /// Rows currently loaded. The async path appends only the visible items of each page.
        /// </summary>
        System.Collections.Generic.List<GetSetGlobal> mGetSetGlobal;

        System.Windows.Forms.Timer _debounceBuscaTimer;
        /// <summary>
        /// Search pause, in milliseconds, before the debounce tick reloads the grid.
        /// </summary>
        const int DEBOUNCE_BUSCA_INTERVALO_MS = 300;

        // Cache das linhas montadas (array de valores por coluna), cor e id por linha,
        // lido pelo grid em VirtualMode.
        System.Collections.Generic.List<object[]> _cacheLinhasGrid;
        /// <summary>
        /// Back colour per cached row, at the same index as _cacheLinhasGrid.
        /// </summary>
        System.Collections.Generic.List<System.Drawing.Color> _cacheCoresLinhas;
        /// <summary>
        /// Record id per cached row, at the same index as _cacheLinhasGrid.
        /// </summary>
        System.Collections.Generic.List<int> _cacheIdsFornecedorBancos;
        // Indica, por linha, se ela pertence ao catálogo público do sistema.
        System.Collections.Generic.List<bool> _cacheLinhaPublica;

        // Estado da carga assíncrona em VirtualMode.
        bool _virtualModoEventosRegistrados;
        /// <summary>
        /// Rows per query. A page shorter than this ends the paging loop.
        /// </summary>
        const int _pageSizeVirtual = 200;
        /// <summary>
        /// Raised by every load request. Work tagged with an older value stops or is dropped.
        /// </summary>
        int _geracaoCargaVirtual;
        /// <summary>
        /// True while a worker runs. It stops a second worker from starting.
        /// </summary>
        bool _cargaVirtualEmAndamento;
        /// <summary>
        /// Set when the form closes, under the lock. It stops the worker and every posted UI
        /// update.
        /// </summary>
        bool _formEncerradoVirtual;
        /// <summary>
        /// Data-access object used only by the background worker's count and page queries.
        /// </summary>
        classTblFornecedorBancoCad mclassTblFornecedorBancoAsync;

        // Posições na matriz de parte_sistema da parte-pai (cliente) e deste formulário.
        const int _posicaoMatrizParteSistemaCliente = 2;
        /// <summary>
        /// This form's row index into g_MatrizRole, used by every permission check in the form.
        /// </summary>
        const int _posicaoMatrizParteSistemaFornecedorBanco = 41;

        // Vínculos internos que bloqueiam a exclusão permanente; por ora nenhum.
        private static readonly VinculoInternoDef[] _mapaVinculosInternosFornecedorBanco = new VinculoInternoDef[]
        {
        };

        /// <summary>
        /// Clears caches and resets progress on the UI thread before anything starts. If a worker
        /// is already running, only the generation and filter change, and it picks them up on its
        /// next pass.
        /// </summary>
        private void cargarVirtualFornecedorBanco(string filtro)
        {
            // Prepara estado em VirtualMode antes da carga
            PrepararCacheGridFornecedorBancoSeAtivo();
            dgvDatos.Refresh();

            mGetSetGlobal.Clear();
            toolStripProgressBar.Value = 0;
            toolStripLabel.Text = "0%";
            tslTotalResultado.Text = LanguageManager.T("comum_total_prefijo") + "0";

            // BeginInvoke needs a window handle, so without one the load runs synchronously.
            if (!dgvDatos.IsHandleCreated)
            {
                // Grid ainda sem handle: carga síncrona paginada.
                cargarVirtualPaginado(filtro);
                return;
            }

            bool deveIniciarConsumidor = false;

            lock (_lockCargaVirtual)
            {
                // After close no new load is queued.
                if (_formEncerradoVirtual) return;
                _geracaoCargaVirtual++;
                _filtroPendenteVirtual = filtro;

                if (!_cargaVirtualEmAndamento)
                {
                    _cargaVirtualEmAndamento = true;
                    deveIniciarConsumidor = true;
                }
            }

            if (deveIniciarConsumidor)
            {
                // Fire and forget: the worker catches its own exceptions and clears the
                // in-progress flag.
                Task.Run(() => ExecutarCargaVirtualWorker());
            }
        }

        /// <summary>
        /// Carga síncrona paginada do grid: lê páginas de _pageSizeVirtual registros,
        /// aplica a visibilidade de cada linha e preenche o cache.
        /// </summary>
        private void cargarVirtualPaginado(string filtro)
        {
            // Synchronous paging. Example: 450 matching rows give pages of 200, 200 and 50, and
            // the short page ends the loop. With exactly 400 rows a third, empty page breaks the
            // loop. posicaoFinal counts the rows already shown and is passed to each visibility
            // check.
            var rankingLocal = new System.Collections.Generic.Dictionary<int, int>();
            var complexClassInstance = new complexClass();

            int offset = 0;
            int posicaoFinal = 0;
            System.Collections.Generic.List<GetSetGlobal> lote;

            do
            {
                lote = mclassTblFornecedorBanco.consultaGetSetGlobalPaginado(
                    filtro,
                    _pageSizeVirtual,
                    offset
                );
                if (lote.Count == 0) break;

                for (int i = 0; i < lote.Count; i++)
                {
                    var item = lote[i];
                    int indiceOriginal = offset + i;

                    int posicaoRanking = ResolverRankingComCacheLocal(
                        item.id_area_acesso, rankingLocal, complexClassInstance);
                    GetSetGlobal visi = complexClassInstance.getVisibilidadeLinhaDataGrid(
                        indiceOriginal,
                        posicaoRanking,
                        item.fba_excluir,
                        item.fba_ativo,
                        posicaoFinal,
                        _posicaoMatrizParteSistemaFornecedorBanco
                    );

                    bool pubLinha = EhLinhaPublicaDoSistema(item.fba_fk_id_empresa);
                    // EhLinhaPublicaDoSistema returns false for every row, so visibility always
                    // comes from visi.
                    bool podeLinhaPub = pubLinha ? UsuarioAcessaModuloDoFormulario() : (visi.visibilidadeLinhaDataGrid == 1);
                    if (podeLinhaPub)
                    {
                        AdicionarLinhaAoCacheFornecedorBanco(item, ObterCorLinhaFornecedorBanco(item));
                        posicaoFinal++;
                    }
                }

                offset += lote.Count;
            }
            while (lote.Count >= _pageSizeVirtual);

            // Shows the filled cache and sets progress to 100 at the end of the synchronous path.
            AplicarCacheNoGridSeAtivo();
            toolStripProgressBar.Value = 100;
            toolStripLabel.Text = "100%";
            tslTotalResultado.Text = LanguageManager.T("comum_total_prefijo") + (_cacheLinhasGrid != null ? _cacheLinhasGrid.Count : 0);
        }

        /// <summary>
        /// Looks first in the per-load map, then in the preloaded ranking, and last queries the
        /// database. The result is stored in the per-load map, so each area is queried at most once
        /// per load.
        /// </summary>
        private int ResolverRankingComCacheLocal(
            int idAreaAcesso,
            System.Collections.Generic.Dictionary<int, int> rankingLocal,
            complexClass complexClassInstance)
        {
            int posicaoRanking;
            if (rankingLocal.TryGetValue(idAreaAcesso, out posicaoRanking))
            {
                return posicaoRanking;
            }

            if (_rankingAreaAcesso != null
                && _rankingAreaAcesso.TryGetValue(idAreaAcesso, out posicaoRanking))
            {
                rankingLocal[idAreaAcesso] = posicaoRanking;
                return posicaoRanking;
            }

            // Consulta pontual pra id_area_acesso não cacheado — última ordem.
            posicaoRanking = complexClassInstance.ObterPosicaoRanking(idAreaAcesso);
            rankingLocal[idAreaAcesso] = posicaoRanking;
            return posicaoRanking;
        }

        /// <summary>
        /// Example: typing "a" then "ab" starts a pass for generation 1. The second keystroke
        /// raises it to 2, so the first pass stops at its next page check and the loop reruns with
        /// "ab". The worker exits when no request arrived during its pass, or after close. An
        /// exception clears the in-progress flag so the next request can start a new worker.
        /// </summary>
        private void ExecutarCargaVirtualWorker()
        {
            try
            {
                while (true)
                {
                    string filtroAtual;
                    int geracaoAtual;
                    lock (_lockCargaVirtual)
                    {
                        filtroAtual = _filtroPendenteVirtual;
                        geracaoAtual = _geracaoCargaVirtual;
                    }

                    ProcessarCargaCompletaAssincrona(filtroAtual, geracaoAtual);

                    lock (_lockCargaVirtual)
                    {
                        if (_formEncerradoVirtual || geracaoAtual == _geracaoCargaVirtual)
                        {
                            _cargaVirtualEmAndamento = false;
                            return;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Falha na carga assincrona do grid de fornecedorBancos: " + ex.Message);
                lock (_lockCargaVirtual)
                {
                    _cargaVirtualEmAndamento = false;
                }
            }
        }

        /// <summary>
        /// Counts matching rows first so progress can be scaled. The count reserves 0 to 5 percent
        /// and the pages fill 5 to 95. Example: with 500 rows, the page at offset 200 has base 41
        /// and step 36, so it reports 48 before filtering and 77 after. Math.Max avoids dividing by
        /// zero when the count is 0.
        /// </summary>
        private void ProcessarCargaCompletaAssincrona(string filtro, int geracao)
        {
            var rankingLocal = new System.Collections.Generic.Dictionary<int, int>();
            var complexClassInstance = new complexClass();

            int totalRegistros = mclassTblFornecedorBancoAsync.consultaGetSetGlobalCount(filtro);

            AtualizarProgressoCargaVirtual(5, geracao);

            int offset = 0;
            int posicaoFinal = 0;
            System.Collections.Generic.List<GetSetGlobal> lote;

            do
            {
                lock (_lockCargaVirtual)
                {
                    // Checked before every page query, so a newer search or a closed form ends
                    // this pass within one page.
                    if (_formEncerradoVirtual || geracao != _geracaoCargaVirtual) return;
                }

                lote = mclassTblFornecedorBancoAsync.consultaGetSetGlobalPaginado(
                    filtro,
                    _pageSizeVirtual,
                    offset
                );
                if (lote == null || lote.Count == 0) break;

                double percentualBase = 5 + (90.0 * offset / Math.Max(1, totalRegistros));
                double percentualStep = 90.0 * lote.Count / Math.Max(1, totalRegistros);
                AtualizarProgressoCargaVirtual((int)(percentualBase + percentualStep * 0.2), geracao);

                var itensVisiveis = new System.Collections.Generic.List<GetSetGlobal>(lote.Count);

                for (int i = 0; i < lote.Count; i++)
                {
                    var item = lote[i];
                    int indiceOriginal = offset + i;

                    int posicaoRanking = ResolverRankingComCacheLocal(
                        item.id_area_acesso, rankingLocal, complexClassInstance);

                    GetSetGlobal visi = complexClassInstance.getVisibilidadeLinhaDataGrid(
                        indiceOriginal,
                        posicaoRanking,
                        item.fba_excluir,
                        item.fba_ativo,
                        posicaoFinal,
                        _posicaoMatrizParteSistemaFornecedorBanco
                    );

                    bool pubLinha = EhLinhaPublicaDoSistema(item.fba_fk_id_empresa);
                    bool podeLinhaPub = pubLinha ? UsuarioAcessaModuloDoFormulario() : (visi.visibilidadeLinhaDataGrid == 1);
                    if (podeLinhaPub)
                    {
                        itensVisiveis.Add(item);
                        posicaoFinal++;
                    }
                }

                // Posts the page's visible rows, tagged with this pass's generation, to the UI
                // thread.
                AplicarPaginaVirtualNaUI(itensVisiveis, geracao);
                AtualizarProgressoCargaVirtual((int)(percentualBase + percentualStep), geracao);

                offset += lote.Count;
            }
            while (lote.Count >= _pageSizeVirtual);

            AtualizarProgressoCargaVirtual(100, geracao);
        }

        /// <summary>
        /// The generation is checked again on the UI thread because a newer request may have
        /// cleared the caches after this page was posted. New rows are appended, RowCount grows,
        /// and only the new rows are invalidated.
        /// </summary>
        private void AplicarPaginaVirtualNaUI(System.Collections.Generic.List<GetSetGlobal> itensVisiveis, int geracao)
        {
            if (!dgvDatos.IsHandleCreated || dgvDatos.IsDisposed) return;

            try
            {
                dgvDatos.BeginInvoke((MethodInvoker)(() =>
                {
                    lock (_lockCargaVirtual)
                    {
                        if (_formEncerradoVirtual || geracao != _geracaoCargaVirtual) return;
                    }

                    int indiceInicial = _cacheLinhasGrid.Count;
                    for (int i = 0; i < itensVisiveis.Count; i++)
                    {
                        AdicionarLinhaAoCacheFornecedorBanco(
                            itensVisiveis[i],
                            ObterCorLinhaFornecedorBanco(itensVisiveis[i])
                        );
                    }

                    mGetSetGlobal.AddRange(itensVisiveis);
                    dgvDatos.RowCount = _cacheLinhasGrid.Count;
                    for (int i = indiceInicial; i < dgvDatos.RowCount; i++)
                    {
                        dgvDatos.InvalidateRow(i);
                    }
                    tslTotalResultado.Text = LanguageManager.T("comum_total_prefijo") + _cacheLinhasGrid.Count;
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
        /// Clamps to 0 to 100 and posts the update, which is dropped for an old generation or after
        /// close. The catches cover a handle destroyed between the check and the post.
        /// </summary>
        private void AtualizarProgressoCargaVirtual(int percentual, int geracao)
        {
            if (percentual < 0) percentual = 0;
            if (percentual > 100) percentual = 100;
            if (!IsHandleCreated || IsDisposed) return;

            try
            {
                BeginInvoke((MethodInvoker)(() =>
                {
                    lock (_lockCargaVirtual)
                    {
                        if (_formEncerradoVirtual || geracao != _geracaoCargaVirtual) return;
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
                // Form foi fechado durante a carga; ignora update de progresso.
            }
            catch (InvalidOperationException)
            {
                // UI indisponivel durante o fechamento.
            }
        }

        /// <summary>
        /// Sets the closed flag under the lock so the worker and all queued callbacks stop.
        /// </summary>
        private void frmFornecedorBanco_FormClosedVirtual(object sender, FormClosedEventArgs e)
        {
            lock (_lockCargaVirtual)
            {
                _formEncerradoVirtual = true;
            }
        }
    }
}
