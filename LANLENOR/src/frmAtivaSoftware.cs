/*
 * Shows software activation records in a grid and lets the user enter an activation key to save,
 * or permanently delete the selected record. cargar fills the grid. With the field values as set
 * here, it uses virtual mode: each record becomes an object array in _cacheLinhasGrid, and the
 * grid reads it back through CellValueNeeded. Loading uses pages of 200, fetched on a background
 * worker that a generation counter restarts or cancels. Search typing restarts a 300 ms timer, so
 * only the last text triggers a load. Saving compares the typed key with the access-control key,
 * inserts or updates the activation row off the UI thread and, on a match, runs the administrator
 * group, area, post and permission setup calls before reloading. The existing activation id is
 * fetched at construction and refreshed after each save or delete, and it picks the save button's
 * image.
 */
using FontAwesome.Sharp;
using LANLENOR.Class;
using LANLENOR.GetSetManagement;
using LANLENOR.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace LANLENOR
{
    /// <summary>
    /// Implements IFormularioTraduzivel through AplicarIdioma, which OnLoad calls so translated
    /// texts replace the designer resource texts.
    /// </summary>
    public class frmAtivaSoftware : Form, LANLENOR.Class.IFormularioTraduzivel
    {

        /// <summary>
        /// Data-access object used from the UI thread and inside the Task.Run blocks of save and
        /// delete. The paged worker and the opening activation check each use their own instance
        /// instead.
        /// </summary>
        private classTblAtivaSoftware mclassTblAtivaSoftware;
        private GetSetGlobal elementList;
        /// <summary>
        /// GetSetGlobal items behind the rows currently loaded, in grid order. It is cleared before
        /// each load and then either replaced by the full query result or appended to page by page.
        /// </summary>
        List<GetSetGlobal> vGetSetG;

        /// <summary>
        /// Keyed only by area id, so later calls for the same area return the first resolved object
        /// whatever positions they pass.
        /// </summary>
        private readonly Dictionary<int, GetSetGlobal> _cachePermissaoCRUDPorAreaAcesso
            = new Dictionary<int, GetSetGlobal>();
        /// <summary>
        /// When true, a double-click raises rowSelected with the row's first four cells and then
        /// closes the form.
        /// </summary>
        public bool SendCellValuesToParent { get; set; } = true;
        /// <summary>
        /// When false, dgv_CellDoubleClick returns at once and double-clicks do nothing.
        /// </summary>
        public bool ExecuteCellDoubleClick { get; set; } = true;
        /// <summary>
        /// Static and public, so it is shared by every instance; it is the pixel height given to
        /// the grid's row template.
        /// </summary>
        public static int ROW_HEIGTH = 20;

        //CODIGO DA POSIÇAO DENTRO DA MATRIZ ONDE ESTA O ID DE PARTE DE SISTEMA
        private const int _posicaoMatrizParteSistemaAtivaSoftware = 28;

        // Flags de controle do modo virtual
        private bool _virtualModoAtivo = true;
        /// <summary>
        /// Guards ConfigurarVirtualModeSeAtivo so CellValueNeeded and FormClosed are subscribed at
        /// most once, even if it is called again.
        /// </summary>
        private bool _virtualModoEventosRegistrados = false;
        /// <summary>
        /// One object[] per grid row, where the list index is the row index and the array order is
        /// the column order (nine values).
        /// </summary>
        private List<object[]> _cacheLinhasGrid = new List<object[]>();

        // Busca incremental com debounce: cada tecla reinicia o timer e a consulta
        // só é disparada depois do intervalo sem digitação.
        private Timer _debounceBuscaTimer;
        /// <summary>
        /// Last trimmed search text; the timer tick reads it, so only the text present when typing
        /// pauses is searched.
        /// </summary>
        private string _debounceUltimoTexto = string.Empty;
        /// <summary>
        /// Together with _virtualModoAtivo, this sends cargar to the paged virtual load.
        /// </summary>
        private bool _modoPaginado = true;
        /// <summary>
        /// Chooses the background worker over the synchronous page loop inside
        /// cargarVirtualAtivaSoftware.
        /// </summary>
        private bool _modoAssincrono = true;
        private const int DEBOUNCE_BUSCA_INTERVALO_MS = 300;

        // Carga virtual paginada / assincrona
        private readonly object _lockCargaVirtual = new object();
        /// <summary>
        /// A page shorter than this ends the load loop. For example, 450 matching rows are fetched
        /// as 200, 200 and 50, and the loop stops after the third page.
        /// </summary>
        private const int _pageSizeVirtual = 200;
        /// <summary>
        /// Written and logged only by the synchronous path; the page loop itself does not use it.
        /// </summary>
        private int _totalRegistrosPaginado = 0;
        /// <summary>
        /// Incremented under the lock for each async load request. The worker and queued UI
        /// deliveries compare their captured value with it to drop pages that belong to an older
        /// request.
        /// </summary>
        private int _geracaoCargaVirtual = 0;
        /// <summary>
        /// True while a worker Task is running, which limits the form to one worker. Later requests
        /// only update the filter and generation for that worker to pick up.
        /// </summary>
        private bool _cargaVirtualEmAndamento = false;
        /// <summary>
        /// Filter of the newest request; the worker reads it under the lock at the start of each
        /// pass.
        /// </summary>
        private string _filtroPendenteVirtual = "";
        /// <summary>
        /// Set under the lock by FormClosed; once true, the worker stops and queued page deliveries
        /// discard themselves.
        /// </summary>
        private bool _formEncerradoVirtual = false;

        // Service dedicado ao worker assíncrono:
        // evita instanciar classTblAtivaSoftware a cada paginação dentro da Task.
        private classTblAtivaSoftware mclassAtivaSoftwareAsync = new classTblAtivaSoftware();

        // Pool de strings: Nome e Sobrenome se repetem em muitas linhas;
        // Dictionary<string,string> estilo String.Intern compartilha a mesma referência.
        private readonly Dictionary<string, string> _poolStringsCacheGrid = new Dictionary<string, string>();

        // Service dedicado ao check de ativação já existente: a checagem é disparada
        // uma vez em background ao abrir o form e o resultado fica cacheado.
        private classTblAtivaSoftware mclassAtivaSoftwareCheckAtivacao = new classTblAtivaSoftware();
        /// <summary>
        /// A value above zero means an activation record exists. It is set by the background check,
        /// after a save and after a delete, and it selects the save button's image.
        /// </summary>
        private long _idAtivacaoExistente = 0;

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// The order matters here. InitializeComponent must come first because every later step
        /// touches controls. Virtual mode and the debounce timer are set up before cargar, so the
        /// first load goes to the row cache. CarregarModoBotaoGuardarAsync is async void, so the
        /// constructor continues once it reaches its first await.
        /// </summary>
        public frmAtivaSoftware()
        {
            InitializeComponent();
            complexClass.aplicarCorSelecaoLinhaDataGrid(dgvDatos);
            // The double-click, save and permanent-delete handlers are attached only in this
            // constructor; InitializeComponent wires none of them.
            dgvDatos.CellDoubleClick += new DataGridViewCellEventHandler(dgv_CellDoubleClick);
            
            tsbGuardar.Click += new EventHandler(tsbGuardar_Click);
            tsbExcluirPerm.Click += new EventHandler(tsbExcluirPerm_Click);
            
            mclassTblAtivaSoftware = new classTblAtivaSoftware();
            elementList = new GetSetGlobal();
            vGetSetG = new List<GetSetGlobal>();
            AplicarOtimizacoesVisuaisDgv();
            ConfigurarVirtualModeSeAtivo();
            InicializarDebounceBusca();
            cargar("");
            CarregarModoBotaoGuardarAsync();
        }

        /// <summary>
        /// This overload only builds the controls, applies the selection colour and sets the flag.
        /// It does not attach the extra handlers, create the data objects, set up virtual mode or
        /// the timer, or load rows.
        /// </summary>
        public frmAtivaSoftware(bool sendCellValuesToParent)
        {
            InitializeComponent();
            complexClass.aplicarCorSelecaoLinhaDataGrid(dgvDatos);
            SendCellValuesToParent = sendCellValuesToParent;
        }


        #region ARRASTA_FORM_PARA_FORM

        /// <summary>
        /// Signature of rowSelected, which carries the double-clicked row's first four cell texts
        /// to whoever opened this form.
        /// </summary>
        public delegate void ClientSelectedEventHandler(object sender, ClientSelectedEventArgs e);
        public event ClientSelectedEventHandler rowSelected;

        /// <summary>
        /// When a caller sets this above zero, Load applies it together with the two panel flags;
        /// at the default 0 the designer opacity and panel visibility remain.
        /// </summary>
        public double ChildFormOpacity { get; set; }
        public bool PanelEditVisible { get; set; }
        public bool PanelToolStripVisible { get; set; }

        
        #endregion ARRASTA_FORM_PARA_FORM


        /// <summary>
        /// Runs after the handle exists. Button visibility is set first, then the optional
        /// child-form overrides are applied.
        /// </summary>
        private void frmAtivaSoftware_Load(object sender, EventArgs e)
        {
            cargarBotao();

            if (ChildFormOpacity > 0)
            {
                this.Opacity = ChildFormOpacity;
                this.pnl_edt.Visible = this.PanelEditVisible;
                this.pnl_toolStrip.Visible = this.PanelToolStripVisible;
            }
        }

        /// <summary>
        /// Resolves CRUD visibility for this form's matrix position and the current area, which
        /// also fills the permission cache. The unconditional assignments that follow decide the
        /// final state whatever the permissions: Guardar, ClearUpload and ExcluirPerm visible;
        /// Adicinar, Alterar, Excluir, SendUpload and SalvarEnviar hidden.
        /// </summary>
        private void cargarBotao()
        {
            int _posicaoMatrizPS = _posicaoMatrizParteSistemaAtivaSoftware;
            int _colunaAcessoPermissao = 1;
            int _colunaAcessoPosto = 1;
            // The global area id becomes the cache key in ResolverPermissaoCRUDPorAreaAcesso.
            int _idAreaAcesso = (int)gv.GlobalVariables.g_IdAreaAcesso;

            GetSetGlobal elementListVisibilidadeBotoesTSBsCRUD = ResolverPermissaoCRUDPorAreaAcesso(_posicaoMatrizPS, _colunaAcessoPermissao, _colunaAcessoPosto, _idAreaAcesso);

            this.tsbAdicinar.Visible = elementListVisibilidadeBotoesTSBsCRUD.visibilidadeTSBbAdicinar;
            this.tsbExcluir.Visible = elementListVisibilidadeBotoesTSBsCRUD.visibilidadeTSBExcluir;
            this.tsbExcluirPerm.Visible = elementListVisibilidadeBotoesTSBsCRUD.visibilidadeTSBExcluirPerm;

            this.tsbAlterar.Visible = false;
            this.tsbGuardar.Visible = elementListVisibilidadeBotoesTSBsCRUD.visibilidadeTSBbAdicinar || elementListVisibilidadeBotoesTSBsCRUD.visibilidadeTSBAlterar;
            this.tsbAdicinar.Visible = false;
            this.tsbAlterar.Visible = false;
            this.tsbExcluir.Visible = false;
            this.tsbSendUpload.Visible = false;
            this.tsbSalvarEnviar.Visible = false;

            // These three assignments come last, so they override the permission-based values set
            // above.
            this.tsbGuardar.Visible = true;
            this.tsbClearUpload.Visible = true;
            this.tsbExcluirPerm.Visible = true;
        }

        /// <summary>
        /// The first call for an area id creates a complexClass, asks it for the visibility flags
        /// and stores the result. Later calls for that id return the same cached object without
        /// querying again.
        /// </summary>
        private GetSetGlobal ResolverPermissaoCRUDPorAreaAcesso(int posicaoIDFomularioMatrizParteSistema,
                                                                int posicaoColunaLeituraPermissaoSistema,
                                                                int posicaoColunaLeituraPostoAcesso,
                                                                int idAreaAcesso)
        {
            if (_cachePermissaoCRUDPorAreaAcesso.TryGetValue(idAreaAcesso, out GetSetGlobal cache))
            {
                return cache;
            }

            complexClass varComplexClass = new complexClass();
            GetSetGlobal resolvido = varComplexClass.getVisibilidadeBotoesCRUDSistema(posicaoIDFomularioMatrizParteSistema,
                                                                                      posicaoColunaLeituraPermissaoSistema,
                                                                                      posicaoColunaLeituraPostoAcesso,
                                                                                      idAreaAcesso);

            _cachePermissaoCRUDPorAreaAcesso[idAreaAcesso] = resolvido;
            return resolvido;
        }

        /// <summary>
        /// DoubleBuffered is a protected member of Control, so it is set through reflection with
        /// NonPublic and SetProperty. A failure is only logged, and the grid then works without
        /// double buffering.
        /// </summary>
        private void AplicarOtimizacoesVisuaisDgv()
        {
            // Habilita DoubleBuffered via reflexion para eliminar flicker durante refresh do grid
            try
            {
                typeof(DataGridView).InvokeMember("DoubleBuffered",
                    System.Reflection.BindingFlags.Instance |
                    System.Reflection.BindingFlags.NonPublic |
                    System.Reflection.BindingFlags.SetProperty,
                    null, dgvDatos, new object[] { true });
            }
            catch (Exception ex)
            {
                Console.WriteLine("Falha ao habilitar DoubleBuffered no dgvDatos: " + ex.Message);
            }

            // Reduz a altura visual das linhas
            this.dgvDatos.RowTemplate.Height = frmAtivaSoftware.ROW_HEIGTH;
        }

        /// <summary>
        /// Returns at once when virtual mode is off. Otherwise it switches the grid to virtual mode
        /// and subscribes the cell and close handlers, but only the first time.
        /// </summary>
        private void ConfigurarVirtualModeSeAtivo()
        {
            if (!_virtualModoAtivo)
            {
                return;
            }

            if (!_virtualModoEventosRegistrados)
            {
                // In virtual mode the grid stores no cell values. It asks CellValueNeeded for each
                // visible cell, and RowCount alone sets how many rows exist.
                dgvDatos.VirtualMode = true;
                dgvDatos.CellValueNeeded += DgvDatos_CellValueNeeded;
                // Encerra a Task em background ao fechar o form para evitar tentar aplicar
                // paginas em um dgvDatos descartado.
                this.FormClosed += frmAtivaSoftware_FormClosedVirtual;
                _virtualModoEventosRegistrados = true;
            }
        }

        /// <summary>
        /// Sets the grid to zero rows before emptying the cache, so no row index is left pointing
        /// past the end of the cleared list.
        /// </summary>
        private void PrepararCacheGridAtivaSoftwareSeAtivo()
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
        }

        // Aceita qualquer tipo boxed preservando o tipo nativo para o DgvDatos_CellValueNeeded.
        private void AdicionarLinhaAoCacheAtivaSoftware(object[] valores)
        {
            _cacheLinhasGrid.Add(valores);
        }

        /// <summary>
        /// Sets the row count to the number of cached rows, then invalidates the grid so visible
        /// cells are requested again through CellValueNeeded.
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
        /// Serves each cell from _cacheLinhasGrid[row][column]. A row or column index out of range,
        /// or a null row, leaves e.Value unset and the cell appears empty. Column indices must
        /// follow the order MontarLinhaCacheAtivaSoftware builds.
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

            object[] linha = _cacheLinhasGrid[e.RowIndex];
            if (linha == null || e.ColumnIndex < 0 || e.ColumnIndex >= linha.Length)
            {
                return;
            }

            e.Value = linha[e.ColumnIndex];
        }

        /// <summary>
        /// The WinForms Timer ticks on the UI thread, so cargar runs there. A new timer starts
        /// stopped until the first keystroke starts it.
        /// </summary>
        private void InicializarDebounceBusca()
        {
            _debounceBuscaTimer = new Timer();
            _debounceBuscaTimer.Interval = DEBOUNCE_BUSCA_INTERVALO_MS;
            _debounceBuscaTimer.Tick += DebounceBuscaTimer_Tick;
        }

        private void DebounceBuscaTimer_Tick(object sender, EventArgs e)
        {
            // Stopping first makes the timer fire once per pause instead of every 300 ms.
            _debounceBuscaTimer.Stop();
            cargar(_debounceUltimoTexto);
        }

        // Reusa a mesma referencia de string para valores repetidos (Nome, Sobrenome).
        private string ReusarStringCacheGrid(string s)
        {
            if (s == null) return null;
            if (_poolStringsCacheGrid.TryGetValue(s, out string existente))
            {
                return existente;
            }
            _poolStringsCacheGrid[s] = s;
            return s;
        }

        private bool DeveUsarCargaPaginadaVirtual()
        {
            return _virtualModoAtivo && _modoPaginado;
        }

        /// <summary>
        /// Both the async and sync paths start from an empty grid, an empty row cache and an empty
        /// vGetSetG.
        /// </summary>
        private void cargarVirtualAtivaSoftware(string filtro)
        {
            PrepararCacheGridAtivaSoftwareSeAtivo();
            dgvDatos.Refresh();
            vGetSetG.Clear();

            if (_modoAssincrono)
            {
                cargarVirtualAssincrono(filtro);
            }
            else
            {
                cargarVirtualPaginado(filtro);
            }
        }

        /// <summary>
        /// Runs the count query only for the log line, then fetches pages on the calling thread.
        /// With exactly 400 rows, it fetches pages of 200 and 200, and a third call returns 0 and
        /// breaks. Rows appear only when AplicarCacheNoGridSeAtivo runs at the end.
        /// </summary>
        private void cargarVirtualPaginado(string filtro)
        {
            _totalRegistrosPaginado = mclassTblAtivaSoftware.consultaAtivaSoftwareCount(filtro);
            Console.WriteLine($"frmAtivaSoftware: carga paginada sincrona, total bruto = {_totalRegistrosPaginado}");

            int offset = 0;
            List<GetSetGlobal> pagina;
            do
            {
                pagina = mclassTblAtivaSoftware.consultaAtivaSoftwarePaginado(filtro, _pageSizeVirtual, offset);
                // An empty page ends the loop early. This matters when the total is an exact
                // multiple of the page size.
                if (pagina.Count == 0) break;

                ProcessarPaginaAtivaSoftware(pagina);
                vGetSetG.AddRange(pagina);
                // The offset advances by the rows actually received, so the next page starts right
                // after them.
                offset += pagina.Count;
            } while (pagina.Count >= _pageSizeVirtual);

            AplicarCacheNoGridSeAtivo();
        }

        /// <summary>
        /// Appends one cache row per item, in page order, so cache indices stay aligned with
        /// vGetSetG.
        /// </summary>
        private void ProcessarPaginaAtivaSoftware(List<GetSetGlobal> pagina)
        {
            for (int i = 0; i < pagina.Count; i++)
            {
                AdicionarLinhaAoCacheAtivaSoftware(MontarLinhaCacheAtivaSoftware(pagina[i]));
            }
        }

        // Materializa uma linha do cache do ativa_software preservando tipos nativos para a VM do grid.
        // Nome e Sobrenome passam por ReusarStringCacheGrid.
        private object[] MontarLinhaCacheAtivaSoftware(GetSetGlobal item)
        {
            // The element order must match the designer column order and the Rows.Add order in
            // cargar. Double-click reads cells 0 to 3 by index, and CellClick and delete read
            // cells 1 and 0.
            return new object[]
            {
                item.id_key_ativa_software,
                item.kas_key,
                item.kas_id_empresa,
                item.kas_id_login_password,
                ReusarStringCacheGrid(item.pessoa_nome),
                ReusarStringCacheGrid(item.pessoa_sobrenome),
                item.kas_timestamp,
                item.kas_ativar,
                item.kas_excluir
            };
        }

        /// <summary>
        /// Without a window handle, BeginInvoke cannot deliver pages to the grid, so the load runs
        /// synchronously on the calling thread instead.
        /// </summary>
        private void cargarVirtualAssincrono(string filtro)
        {
            if (!dgvDatos.IsHandleCreated)
            {
                cargarVirtualPaginado(filtro);
                return;
            }

            bool disparar = false;
            // Each request bumps the generation and stores its filter. If a worker is already
            // running, its next check sees the newer generation, stops the current pass and starts
            // again with this filter. A new Task is started only when none is running.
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
                    disparar = true;
                }
            }

            if (disparar)
            {
                // The method group runs as the Task's Action on a thread-pool thread.
                Task.Run(ExecutarCargaVirtualWorker);
            }
        }

        /// <summary>
        /// Each pass takes a snapshot of the filter and generation under the lock and loads every
        /// page. It exits only if the form has closed or no newer request arrived meanwhile;
        /// otherwise it loops with the newer filter. The flag is cleared in the same lock as that
        /// check, so a request arriving afterwards sees no worker and starts one.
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
                            return;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // On an exception, the flag is cleared so later requests can start a new worker.
                // Rows already delivered for the failed pass stay in the grid.
                Console.WriteLine($"Falha na carga assincrona do grid de ativacao de software: {ex.Message}");
                lock (_lockCargaVirtual)
                {
                    _cargaVirtualEmAndamento = false;
                }
            }
        }

        /// <summary>
        /// Checks the generation and close flag before each page query, so a superseded or closed
        /// load stops at the next page boundary. Pages are queued to the UI as they arrive, without
        /// waiting for the UI to apply them.
        /// </summary>
        private void ProcessarCargaCompletaAssincrona(string filtro, int geracao)
        {
            int offset = 0;
            List<GetSetGlobal> pagina;

            do
            {
                // Aborta se foi invalidado por outra geracao no meio do caminho.
                lock (_lockCargaVirtual)
                {
                    if (_formEncerradoVirtual || geracao != _geracaoCargaVirtual)
                    {
                        break;
                    }
                }

                pagina = mclassAtivaSoftwareAsync.consultaAtivaSoftwarePaginado(filtro, _pageSizeVirtual, offset);
                if (pagina.Count == 0) break;

                // Pre-monta as linhas antes do BeginInvoke.
                var linhas = new System.Collections.Generic.List<object[]>(pagina.Count);
                for (int i = 0; i < pagina.Count; i++)
                {
                    linhas.Add(MontarLinhaCacheAtivaSoftware(pagina[i]));
                }

                AplicarPaginaVirtualNaUI(linhas, pagina, geracao);

                offset += pagina.Count;
            } while (pagina.Count >= _pageSizeVirtual);
        }

        /// <summary>
        /// BeginInvoke posts the append to the UI thread. The generation is checked again inside
        /// the delegate because a newer load may have cleared the cache between queuing and
        /// running. Only new rows are invalidated: with 200 cached rows and a page of 200, RowCount
        /// becomes 400 and rows 200 to 399 are repainted.
        /// </summary>
        private void AplicarPaginaVirtualNaUI(System.Collections.Generic.List<object[]> linhas, List<GetSetGlobal> paginaOrigem, int geracao)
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

                    int antes = _cacheLinhasGrid.Count;
                    _cacheLinhasGrid.AddRange(linhas);
                    vGetSetG.AddRange(paginaOrigem);

                    this.dgvDatos.RowCount = _cacheLinhasGrid.Count;
                    for (int rowIdx = antes; rowIdx < dgvDatos.RowCount; rowIdx++)
                    {
                        this.dgvDatos.InvalidateRow(rowIdx);
                    }
                }));
            }
            catch (ObjectDisposedException exDisp)
            {
                Console.WriteLine($"Apply de pagina virtual ignorado (objeto descartado): {exDisp.Message}");
            }
            catch (InvalidOperationException exNaoIndisponivel)
            {
                Console.WriteLine($"Apply de pagina virtual ignorado (UI indisponivel): {exNaoIndisponivel.Message}");
            }
        }

        /// <summary>
        /// Setting the flag under the lock makes the worker stop at its next check, and makes
        /// queued deliveries return without touching the grid.
        /// </summary>
        private void frmAtivaSoftware_FormClosedVirtual(object sender, FormClosedEventArgs e)
        {
            lock (_lockCargaVirtual)
            {
                _formEncerradoVirtual = true;
            }
        }

        /// <summary>
        /// In virtual mode these Value reads are answered through CellValueNeeded from the row
        /// cache. The four texts are sent only when SendCellValuesToParent is true, and the form
        /// closes after the event is raised.
        /// </summary>
        private void dgv_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (!ExecuteCellDoubleClick)
                return;
            if (e.RowIndex >= 0)
            {
                string rowCell_0 = dgvDatos.Rows[e.RowIndex].Cells[0].Value.ToString();
                string rowCell_1 = dgvDatos.Rows[e.RowIndex].Cells[1].Value.ToString();
                string rowCell_2 = dgvDatos.Rows[e.RowIndex].Cells[2].Value.ToString();
                string rowCell_3 = dgvDatos.Rows[e.RowIndex].Cells[3].Value.ToString();
                if (SendCellValuesToParent)
                {
                    OnClientSelected(new ClientSelectedEventArgs()
                    {
                        dgvCell_0 = rowCell_0,
                        dgvCell_1 = rowCell_1,
                        dgvCell_2 = rowCell_2,
                        dgvCell_3 = rowCell_3
                    });
                    Close();
                }
            }
        }

        /// <summary>
        /// The null-conditional call makes a double-click with no subscribers do nothing.
        /// </summary>
        protected virtual void OnClientSelected(ClientSelectedEventArgs e)
        {
            rowSelected?.Invoke(this, e);
        }

        //CARGA OS DADOS NO DATAGRIDVIEW
        private void cargar(string filtro = "")
        {
            // The virtual path returns here. The code below fills grid rows directly from one
            // unpaged query.
            if (DeveUsarCargaPaginadaVirtual())
            {
                cargarVirtualAtivaSoftware(filtro);
                return;
            }

            dgvDatos.Rows.Clear();
            dgvDatos.Refresh();
            vGetSetG.Clear();
            // Replaces the list with the query result, so vGetSetG and the grid rows share the
            // same order.
            vGetSetG = mclassTblAtivaSoftware.consultaAtivaSoftware(filtro);

            for (int i = 0; i < vGetSetG.Count(); i++)
            {
                dgvDatos.RowTemplate.Height = frmAtivaSoftware.ROW_HEIGTH;
                dgvDatos.Rows.Add(
                    vGetSetG[i].id_key_ativa_software,
                    vGetSetG[i].kas_key,
                    vGetSetG[i].kas_id_empresa,
                    vGetSetG[i].kas_id_login_password,
                    vGetSetG[i].pessoa_nome,
                    vGetSetG[i].pessoa_sobrenome,
                    vGetSetG[i].kas_timestamp,
                    vGetSetG[i].kas_ativar,
                    vGetSetG[i].kas_excluir);
            }
        }

        /// <summary>
        /// Trims the text and restarts the countdown on every change. For example, three keys typed
        /// 100 ms apart produce a single load 300 ms after the last key. Without a timer, as in the
        /// second constructor, each change loads at once.
        /// </summary>
        private void txt_buscar_TextChanged(object sender, EventArgs e)
        {
            _debounceUltimoTexto = txt_buscar.Text.Trim();
            if (_debounceBuscaTimer != null)
            {
                _debounceBuscaTimer.Stop();
                _debounceBuscaTimer.Start();
            }
            else
            {
                cargar(_debounceUltimoTexto);
            }
        }

        /// <summary>
        /// Copies column 1 of the clicked row into the key box; a null value becomes an empty
        /// string.
        /// </summary>
        private void dgvDatos_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            //SE O INDICE DE LINHA ESTIVER SELECIONADO > QUE ZERO ENTÃO CARREGA A KEY NO CAMPO DE ATIVAÇÃO
            if (e.RowIndex >= 0)
            {
                var kasKey = dgvDatos.Rows[e.RowIndex].Cells[1].Value;
                txtKeyAtivacao.Text = kasKey == null ? "" : kasKey.ToString();
            }
        }

        private void tsbAdicinar_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// This is an async void event handler. The button is disabled while the save is awaited,
        /// so it cannot start twice, and finally re-enables it even if the save throws.
        /// </summary>
        private async void tsbGuardar_Click(object sender, EventArgs e)
        {
            // Guarda contra clique duplo.
            if (!tsbGuardar.Enabled)
            {
                return;
            }

            tsbGuardar.Enabled = false;
            try
            {
                await ativarSoftwareAsync();
            }
            finally
            {
                tsbGuardar.Enabled = true;
            }
        }

        // Busca em background se ja existe um registro de ativacao no banco e
        // ajusta o modo do botao de gravar (atualizar ou gravar).
        private async void CarregarModoBotaoGuardarAsync()
        {
            // The lookup runs on the thread pool. After the await, execution returns to the UI
            // thread, so the button can be updated directly. On failure the error is only logged
            // and the button keeps the designer's save image.
            try
            {
                long idExistente = 0;
                await Task.Run(() =>
                {
                    GetSetGlobal existente = mclassAtivaSoftwareCheckAtivacao.f_BuscaAtivacaoExistente();
                    if (existente != null)
                    {
                        idExistente = existente.id_key_ativa_software;
                    }
                });

                _idAtivacaoExistente = idExistente;
                AtualizarModoBotaoGuardar();
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Falha ao definir o modo do botao de gravar: {ex.Message}");
            }
        }

        /// <summary>
        /// Any id above zero selects the update image; zero selects the save image.
        /// </summary>
        private void AtualizarModoBotaoGuardar()
        {
            bool existeAtivacao = _idAtivacaoExistente > 0;
            // Imagem de atualização quando já existe ativação no banco; de salvar quando ainda não existe.
            tsbGuardar.Image = existeAtivacao ? Resources.alterar : Resources.salvar;
            tsbGuardar.ToolTipText = existeAtivacao
                ? LanguageManager.T("")
                : LanguageManager.T("");
        }

        /// <summary>
        /// The flow is: validate the typed key; fetch the access-control row off the UI thread;
        /// compare keys and optionally let the user continue on a mismatch; insert or update the
        /// activation in the background; then, when the key matched, create the administrator
        /// setup. Each database step runs in Task.Run, while message boxes and control updates
        /// happen back on the UI thread after each await.
        /// </summary>
        private async Task ativarSoftwareAsync()
        {
            string keyDigitada = txtKeyAtivacao.Text.Trim();

            // A key that is only spaces counts as empty after the trim, and the save stops here.
            if (keyDigitada == "")
            {
                MessageBox.Show(LanguageManager.T("mb_4d7180821c"));
                return;
            }

            // Dispara I/O em background para não travar o form
            GetSetGlobal infoControle = null;
            // The lambda writes the captured local, and awaiting the Task ensures the write is
            // finished before it is read below.
            await Task.Run(() =>
            {
                infoControle = mclassTblAtivaSoftware.f_BuscaControleAcessoEmpresa();
            });

            // With no access-control row there is nothing to compare or link, so the save stops.
            if (infoControle == null)
            {
                MessageBox.Show(LanguageManager.T(""));
                return;
            }

            // A null server key counts as empty. Both sides are trimmed, and == on strings is an
            // ordinal, case-sensitive comparison. Typed " ABC " becomes "ABC" and matches a server
            // "ABC", while "abc" does not.
            string keyServidor = (infoControle.sca_key ?? "").Trim();

            // Key incorreta → avisa e pergunta se o usuário quer continuar
            bool keyValida = (keyDigitada == keyServidor);
            // On a mismatch the user may still save; keyValida is then stored as false and the
            // setup block below is skipped.
            if (!keyValida)
            {
                DialogResult resp = MessageBox.Show(
                    LanguageManager.T("") +
                    LanguageManager.T("") +
                    LanguageManager.T(""),
                    gv.GlobalVariables.g_TextoGeralMensagem,
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Warning);

                if (resp != DialogResult.Yes)
                {
                    return;
                }
            }

            bool operacaoOk = false;
            long idAtivacao = 0;
            await Task.Run(() =>
            {
                // Vincula o controle de acesso ao usuário logado quando ainda não há login vinculado
                // e o usuário é administrador.
                long scaIdLogin = infoControle.sca_id_login_password;
                // Evaluation short-circuits, so f_VincularScaIdLoginPassword runs only for an
                // unlinked row and an administrator user. The logged-in id is used only when that
                // call reports success.
                if (scaIdLogin == 0 &&
                    gv.GlobalVariables.g_UsuarioAdministrador &&
                    mclassTblAtivaSoftware.f_VincularScaIdLoginPassword(infoControle.id_sia_controle_acesso,
                        gv.GlobalVariables.g_IdLoginPassword))
                {
                    scaIdLogin = gv.GlobalVariables.g_IdLoginPassword;
                }

                // Decide Insert/Update diretamente aqui.
                GetSetGlobal existente = mclassTblAtivaSoftware.f_BuscaAtivacaoExistente();
                if (existente == null)
                {
                    idAtivacao = mclassTblAtivaSoftware.agregarAtivaSoftware(keyDigitada,
                        infoControle.id_sia_controle_acesso, scaIdLogin, keyValida);
                    // An insert counts as successful only when it returns a positive id.
                    operacaoOk = idAtivacao > 0;
                }
                else
                {
                    // An update keeps the existing id, which is then stored in
                    // _idAtivacaoExistente below.
                    idAtivacao = existente.id_key_ativa_software;
                    operacaoOk = mclassTblAtivaSoftware.alterarAtivaSoftware(idAtivacao,
                        keyDigitada, infoControle.id_sia_controle_acesso, scaIdLogin, keyValida);
                }
            });

            if (operacaoOk)
            {
                // Administrator setup runs only after a successful save of a matching key.
                if (keyValida)
                {
                    // Gera permissões de sistema para o Administrador da empresa do login atual.
                    int permissoesGeradas = 0;
                    int permissoesPostoGeradas = 0;
                    int permissoesGrupoEmpresaGeradas = 0;
                    // The first permission pass targets this fixed group id, and only when
                    // f_GrupoAcessoEhDaEmpresa confirms it for the current company.
                    int idGrupoAcessoAdministrador = 1;

                    // Toda a sequência roda em background para a UI seguir respondendo.
                    await Task.Run(() =>
                    {
                        // The global company and user ids are read once and passed to every step
                        // below, so all setup calls target the same company.
                        int empresaProgGrupoAdmin = gv.GlobalVariables.g_LoginPasswordIdEmpresa;
                        int usuarioProg = gv.GlobalVariables.g_IdLoginPassword;

                        if (mclassTblAtivaSoftware.f_GrupoAcessoEhDaEmpresa(idGrupoAcessoAdministrador, empresaProgGrupoAdmin))
                        {
                            permissoesGeradas = mclassTblAtivaSoftware.f_GerarPermissoesSistemaAdministrador(
                                                    empresaProgGrupoAdmin, idGrupoAcessoAdministrador, usuarioProg);
                        }

                        // 1) Cria grupo de acesso "Administrador" na empresa caso ainda não exista
                        mclassTblAtivaSoftware.f_GerarGrupoAcessoAdministrador(empresaProgGrupoAdmin, usuarioProg);

                        // 2) Busca o grupo de acesso "Administrador" específico da empresa
                        int idGrupoAcessoAdmin = mclassTblAtivaSoftware.f_BuscarIdGrupoAcessoAdminDaEmpresa(empresaProgGrupoAdmin);

                        // 3) Gera permissões de sistema no grupo específico
                        if (idGrupoAcessoAdmin > 0)
                        {
                            permissoesGrupoEmpresaGeradas = mclassTblAtivaSoftware.f_GerarPermissoesSistemaAdministrador(
                                                                empresaProgGrupoAdmin, idGrupoAcessoAdmin, usuarioProg);
                        }

                        // 4) Cria área de acesso e posto de acesso "Administrador" na empresa
                        mclassTblAtivaSoftware.f_GerarAreaAcessoAdministrador(empresaProgGrupoAdmin, usuarioProg);
                        mclassTblAtivaSoftware.f_GerarPostoAcessoAdministrador(empresaProgGrupoAdmin, usuarioProg);

                        // 5) Vincula área de acesso "Administrador" na empresa
                        mclassTblAtivaSoftware.f_VincularAdminAreaAcessoEmpresa(empresaProgGrupoAdmin, usuarioProg);

                        // 6) Vincula posto de acesso "Administrador" na empresa
                        mclassTblAtivaSoftware.f_VincularAdminPostoAcessoEmpresa(empresaProgGrupoAdmin, usuarioProg);

                        // 7) Vincula grupo de acesso "Administrador" na empresa
                        mclassTblAtivaSoftware.f_VincularAdminGrupoAcessoEmpresa(empresaProgGrupoAdmin, usuarioProg);

                        // 8) Gera permissões de posto para o grupo de acesso "Administrador"
                        permissoesPostoGeradas = mclassTblAtivaSoftware.f_GerarPermissoesPostoAdministrador(empresaProgGrupoAdmin, usuarioProg);
                    });

                    // Only one message is shown. Counts from the first pass take precedence;
                    // otherwise any post or company-group permissions trigger the second message;
                    // if every count is zero, no message appears.
                    if (permissoesGeradas > 0)
                    {
                        MessageBox.Show(string.Format(
                                LanguageManager.T(""),
                                permissoesGeradas),
                            "LANLENOR",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Information);
                    }
                    else if (permissoesPostoGeradas > 0 || permissoesGrupoEmpresaGeradas > 0)
                    {
                        MessageBox.Show(LanguageManager.T("mb_52904198a8") +
                            LanguageManager.T(""),
                            "LANLENOR",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Information);
                    }
                }
                else
                {
                    MessageBox.Show(LanguageManager.T(""));
                }

                // The saved id switches the button to update mode, and the grid is reloaded
                // without a filter to show the saved row.
                _idAtivacaoExistente = idAtivacao;
                AtualizarModoBotaoGuardar();

                cargar("");
            }
            else
            {
                // Covers both a failed insert (id not positive) and a failed update.
                MessageBox.Show(LanguageManager.T(""));
            }
        }

        /// <summary>
        /// Same guard as the save button: disabled while the delete is awaited and re-enabled in
        /// finally.
        /// </summary>
        private async void tsbExcluirPerm_Click(object sender, EventArgs e)
        {
            // Guarda contra duplo clique.
            if (!tsbExcluirPerm.Enabled)
            {
                return;
            }

            tsbExcluirPerm.Enabled = false;
            try
            {
                await excluirPermanenteAsync();
            }
            finally
            {
                tsbExcluirPerm.Enabled = true;
            }
        }

        /// <summary>
        /// Reads the id from column 0 of the current row, asks for confirmation, and then deletes
        /// and rechecks for remaining activations in one background step. The button mode and the
        /// grid are refreshed only after a successful delete.
        /// </summary>
        private async Task excluirPermanenteAsync()
        {
            // CurrentRow is null when the grid has no rows or no current cell.
            if (dgvDatos.CurrentRow == null || dgvDatos.CurrentRow.Index < 0)
            {
                MessageBox.Show(LanguageManager.T(""));
                return;
            }

            object idRaw = dgvDatos.CurrentRow.Cells[0].Value;
            // Both a missing value and a database null stop the delete before confirmation.
            if (idRaw == null || idRaw == DBNull.Value)
            {
                MessageBox.Show(LanguageManager.T(""));
                return;
            }

            // Convert.ToInt64 accepts any boxed integer type the cache holds for the id column.
            long idKeyAtivaSoftware = Convert.ToInt64(idRaw);

            DialogResult resp = MessageBox.Show(
                LanguageManager.T(""),
                gv.GlobalVariables.g_TextoGeralMensagem,
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Warning);

            if (resp != DialogResult.Yes)
            {
                return;
            }

            bool excluiuOk = false;
            long idAtivacaoRestante = 0;
            await Task.Run(() =>
            {
                // The delete and the recheck run in the same background step, so the id stored
                // below reflects the table after the delete.
                excluiuOk = mclassTblAtivaSoftware.excluirPermanenteAtivaSoftware(idKeyAtivaSoftware);

                // Re-checa se sobrou alguma ativação para ajustar o modo do botão gravar
                // antes de recarregar o grid.
                GetSetGlobal restante = mclassTblAtivaSoftware.f_BuscaAtivacaoExistente();
                if (restante != null)
                {
                    idAtivacaoRestante = restante.id_key_ativa_software;
                }
            });

            // On failure the button mode and grid are left as they were and only a message is
            // shown.
            if (excluiuOk)
            {
                _idAtivacaoExistente = idAtivacaoRestante;
                AtualizarModoBotaoGuardar();

                cargar("");
            }
            else
            {
                MessageBox.Show(LanguageManager.T("mb_3487c9841a"));
            }
        }



        private void cargarDatos()
        {
        }

        private void limparDatos()
        {
        }

        private void tsbSair_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Clears the typed activation key; limparDatos has an empty body.
        /// </summary>
        private void tsbClearUpload_Click(object sender, EventArgs e)
        {
            txtKeyAtivacao.Clear();
            limparDatos();
        }

        private void tsbAlterar_Click(object sender, EventArgs e)
        {
        }

        private void tsbExcluir_Click(object sender, EventArgs e)
        {
        }

        private bool validaDados()
        {
            return true;
        }

        private void txt_Descricao_KeyPress(object sender, KeyPressEventArgs e)
        {
            //TORNA AS LETRAS EM MAISCULAS
            if (char.IsLower(e.KeyChar))
                e.KeyChar = char.ToUpper(e.KeyChar);
        }

        private void btnOpenFrmAreaAcessoUsuario_Click(object sender, EventArgs e)
        {
            openFrmAreaAcesso();
        }
        /// <summary>
        /// The child is opened modally as a picker with its edit panel hidden. The subscription is
        /// made before ShowDialog so a selection raised while it is open reaches
        /// ChildForm_ClientSelected, and ShowDialog blocks until the child closes.
        /// </summary>
        private void openFrmAreaAcesso()
        {
            frmAreaAcesso childForm = new frmAreaAcesso();
            childForm.ChildFormOpacity = 0.90;
            childForm.PanelEditVisible = false;
            childForm.PanelToolStripVisible = true;
            childForm.rowSelected += new frmAreaAcesso.ClientSelectedEventHandler(ChildForm_ClientSelected);
            childForm.ShowDialog();
        }
        private void ChildForm_ClientSelected(object sender, frmAreaAcesso.ClientSelectedEventArgs e)
        {
        }

        private void btnOpenFrmGrupoAcessoUsuario_Click(object sender, EventArgs e)
        {
            openFrmGrupoAcesso();
        }
        /// <summary>
        /// Same modal picker pattern as openFrmAreaAcesso, using frmGrupoAcesso and its own event
        /// argument type.
        /// </summary>
        private void openFrmGrupoAcesso()
        {
            frmGrupoAcesso childForm = new frmGrupoAcesso();
            childForm.ChildFormOpacity = 0.90;
            childForm.PanelEditVisible = false;
            childForm.PanelToolStripVisible = true;
            childForm.rowSelected += new frmGrupoAcesso.ClientSelectedEventHandler(ChildForm_ClientSelected);
            childForm.ShowDialog();
        }
        private void ChildForm_ClientSelected(object sender, frmGrupoAcesso.ClientSelectedEventArgs e)
        {
        }

        /// <summary>
        /// Disposes the designer components container when present, then lets the base form dispose
        /// its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout. ApplyResources supplies sizes, positions and default texts from the
        /// form's resources. The order in Columns.AddRange sets column indices 0 to 8, which the
        /// cache row arrays and the index-based cell reads depend on.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmAtivaSoftware));
            this.pnl_toolStrip = new System.Windows.Forms.Panel();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripProgressBar = new System.Windows.Forms.ToolStripProgressBar();
            this.toolStripLabel = new System.Windows.Forms.ToolStripLabel();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.tsbSair = new System.Windows.Forms.ToolStripButton();
            this.tsbGuardar = new System.Windows.Forms.ToolStripButton();
            this.tsbSalvarEnviar = new System.Windows.Forms.ToolStripButton();
            this.tsbAlterar = new System.Windows.Forms.ToolStripButton();
            this.tsbExcluir = new System.Windows.Forms.ToolStripButton();
            this.tsbExcluirPerm = new System.Windows.Forms.ToolStripButton();
            this.tsbAdicinar = new System.Windows.Forms.ToolStripButton();
            this.tsbSendUpload = new System.Windows.Forms.ToolStripButton();
            this.tsbClearUpload = new System.Windows.Forms.ToolStripButton();
            this.dgvDatos = new System.Windows.Forms.DataGridView();
            this.id_key_ativa_software = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Key = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.kas_id_empresa = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.kas_id_login_password = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.pessoa_nome = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.pessoa_sobrenome = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.sca_timestamp = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.kas_ativar = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.kas_excluir = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.lbl_buscar = new System.Windows.Forms.Label();
            this.txt_buscar = new System.Windows.Forms.TextBox();
            this.pnl_edt = new System.Windows.Forms.Panel();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.txtKeyAtivacao = new System.Windows.Forms.TextBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.pnl_toolStrip.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvDatos)).BeginInit();
            this.pnl_edt.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnl_toolStrip
            // 
            this.pnl_toolStrip.BackColor = System.Drawing.SystemColors.Window;
            this.pnl_toolStrip.Controls.Add(this.toolStrip1);
            resources.ApplyResources(this.pnl_toolStrip, "pnl_toolStrip");
            this.pnl_toolStrip.Name = "pnl_toolStrip";
            // 
            // toolStrip1
            // 
            resources.ApplyResources(this.toolStrip1, "toolStrip1");
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripProgressBar,
            this.toolStripLabel,
            this.toolStripSeparator1,
            this.tsbSair,
            this.tsbGuardar,
            this.tsbSalvarEnviar,
            this.tsbAlterar,
            this.tsbExcluir,
            this.tsbExcluirPerm,
            this.tsbAdicinar,
            this.tsbSendUpload,
            this.tsbClearUpload});
            this.toolStrip1.Name = "toolStrip1";
            // 
            // toolStripProgressBar
            // 
            this.toolStripProgressBar.Name = "toolStripProgressBar";
            resources.ApplyResources(this.toolStripProgressBar, "toolStripProgressBar");
            // 
            // toolStripLabel
            // 
            this.toolStripLabel.Name = "toolStripLabel";
            resources.ApplyResources(this.toolStripLabel, "toolStripLabel");
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // tsbSair
            // 
            this.tsbSair.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbSair.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbSair.Image = global::LANLENOR.Properties.Resources.Sair_cancelar;
            resources.ApplyResources(this.tsbSair, "tsbSair");
            this.tsbSair.Name = "tsbSair";
            this.tsbSair.Click += new System.EventHandler(this.tsbSair_Click);
            // 
            // tsbGuardar
            // 
            this.tsbGuardar.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbGuardar.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbGuardar.Image = global::LANLENOR.Properties.Resources.salvar;
            resources.ApplyResources(this.tsbGuardar, "tsbGuardar");
            this.tsbGuardar.Name = "tsbGuardar";
            // 
            // tsbSalvarEnviar
            // 
            this.tsbSalvarEnviar.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbSalvarEnviar.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbSalvarEnviar.Image = global::LANLENOR.Properties.Resources.salvar_enviar;
            resources.ApplyResources(this.tsbSalvarEnviar, "tsbSalvarEnviar");
            this.tsbSalvarEnviar.Name = "tsbSalvarEnviar";
            // 
            // tsbAlterar
            // 
            this.tsbAlterar.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbAlterar.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbAlterar.Image = global::LANLENOR.Properties.Resources.alterar;
            resources.ApplyResources(this.tsbAlterar, "tsbAlterar");
            this.tsbAlterar.Name = "tsbAlterar";
            this.tsbAlterar.Click += new System.EventHandler(this.tsbAlterar_Click);
            // 
            // tsbExcluir
            // 
            this.tsbExcluir.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbExcluir.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbExcluir.Image = global::LANLENOR.Properties.Resources.deletar;
            resources.ApplyResources(this.tsbExcluir, "tsbExcluir");
            this.tsbExcluir.Name = "tsbExcluir";
            this.tsbExcluir.Click += new System.EventHandler(this.tsbExcluir_Click);
            // 
            // tsbExcluirPerm
            // 
            this.tsbExcluirPerm.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbExcluirPerm.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbExcluirPerm.Image = global::LANLENOR.Properties.Resources.deletar_permanente;
            resources.ApplyResources(this.tsbExcluirPerm, "tsbExcluirPerm");
            this.tsbExcluirPerm.Name = "tsbExcluirPerm";
            // 
            // tsbAdicinar
            // 
            this.tsbAdicinar.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbAdicinar.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbAdicinar.Image = global::LANLENOR.Properties.Resources.agregar;
            resources.ApplyResources(this.tsbAdicinar, "tsbAdicinar");
            this.tsbAdicinar.Name = "tsbAdicinar";
            this.tsbAdicinar.Click += new System.EventHandler(this.tsbAdicinar_Click);
            // 
            // tsbSendUpload
            // 
            this.tsbSendUpload.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbSendUpload.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbSendUpload.Image = global::LANLENOR.Properties.Resources.send_upload;
            resources.ApplyResources(this.tsbSendUpload, "tsbSendUpload");
            this.tsbSendUpload.Name = "tsbSendUpload";
            // 
            // tsbClearUpload
            // 
            this.tsbClearUpload.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbClearUpload.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbClearUpload.Image = global::LANLENOR.Properties.Resources.clear_upload;
            resources.ApplyResources(this.tsbClearUpload, "tsbClearUpload");
            this.tsbClearUpload.Name = "tsbClearUpload";
            this.tsbClearUpload.Click += new System.EventHandler(this.tsbClearUpload_Click);
            // 
            // dgvDatos
            // 
            this.dgvDatos.AllowUserToAddRows = false;
            this.dgvDatos.AllowUserToDeleteRows = false;
            resources.ApplyResources(this.dgvDatos, "dgvDatos");
            this.dgvDatos.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dgvDatos.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvDatos.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.id_key_ativa_software,
            this.Key,
            this.kas_id_empresa,
            this.kas_id_login_password,
            this.pessoa_nome,
            this.pessoa_sobrenome,
            this.sca_timestamp,
            this.kas_ativar,
            this.kas_excluir});
            this.dgvDatos.Name = "dgvDatos";
            this.dgvDatos.ReadOnly = true;
            this.dgvDatos.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvDatos_CellClick);
            // 
            // id_key_ativa_software
            // 
            resources.ApplyResources(this.id_key_ativa_software, "id_key_ativa_software");
            this.id_key_ativa_software.Name = "id_key_ativa_software";
            this.id_key_ativa_software.ReadOnly = true;
            // 
            // Key
            // 
            resources.ApplyResources(this.Key, "Key");
            this.Key.Name = "Key";
            this.Key.ReadOnly = true;
            // 
            // kas_id_empresa
            // 
            resources.ApplyResources(this.kas_id_empresa, "kas_id_empresa");
            this.kas_id_empresa.Name = "kas_id_empresa";
            this.kas_id_empresa.ReadOnly = true;
            // 
            // kas_id_login_password
            // 
            resources.ApplyResources(this.kas_id_login_password, "kas_id_login_password");
            this.kas_id_login_password.Name = "kas_id_login_password";
            this.kas_id_login_password.ReadOnly = true;
            // 
            // pessoa_nome
            // 
            resources.ApplyResources(this.pessoa_nome, "pessoa_nome");
            this.pessoa_nome.Name = "pessoa_nome";
            this.pessoa_nome.ReadOnly = true;
            // 
            // pessoa_sobrenome
            // 
            resources.ApplyResources(this.pessoa_sobrenome, "pessoa_sobrenome");
            this.pessoa_sobrenome.Name = "pessoa_sobrenome";
            this.pessoa_sobrenome.ReadOnly = true;
            // 
            // sca_timestamp
            // 
            resources.ApplyResources(this.sca_timestamp, "sca_timestamp");
            this.sca_timestamp.Name = "sca_timestamp";
            this.sca_timestamp.ReadOnly = true;
            // 
            // kas_ativar
            // 
            resources.ApplyResources(this.kas_ativar, "kas_ativar");
            this.kas_ativar.Name = "kas_ativar";
            this.kas_ativar.ReadOnly = true;
            // 
            // kas_excluir
            // 
            resources.ApplyResources(this.kas_excluir, "kas_excluir");
            this.kas_excluir.Name = "kas_excluir";
            this.kas_excluir.ReadOnly = true;
            // 
            // lbl_buscar
            // 
            resources.ApplyResources(this.lbl_buscar, "lbl_buscar");
            this.lbl_buscar.Name = "lbl_buscar";
            // 
            // txt_buscar
            // 
            resources.ApplyResources(this.txt_buscar, "txt_buscar");
            this.txt_buscar.Name = "txt_buscar";
            this.txt_buscar.TextChanged += new System.EventHandler(this.txt_buscar_TextChanged);
            // 
            // pnl_edt
            // 
            this.pnl_edt.BackColor = System.Drawing.SystemColors.Window;
            this.pnl_edt.Controls.Add(this.tabControl1);
            resources.ApplyResources(this.pnl_edt, "pnl_edt");
            this.pnl_edt.Name = "pnl_edt";
            // 
            // tabControl1
            // 
            resources.ApplyResources(this.tabControl1, "tabControl1");
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.label2);
            this.tabPage1.Controls.Add(this.label3);
            this.tabPage1.Controls.Add(this.label1);
            this.tabPage1.Controls.Add(this.label4);
            this.tabPage1.Controls.Add(this.txtKeyAtivacao);
            resources.ApplyResources(this.tabPage1, "tabPage1");
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // txtKeyAtivacao
            // 
            resources.ApplyResources(this.txtKeyAtivacao, "txtKeyAtivacao");
            this.txtKeyAtivacao.Name = "txtKeyAtivacao";
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.SystemColors.Window;
            this.panel1.Controls.Add(this.dgvDatos);
            this.panel1.Controls.Add(this.lbl_buscar);
            this.panel1.Controls.Add(this.txt_buscar);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // frmAtivaSoftware
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.pnl_toolStrip);
            this.Controls.Add(this.pnl_edt);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmAtivaSoftware";
            this.Opacity = 0.95D;
            this.ShowIcon = false;
            this.Load += new System.EventHandler(this.frmAtivaSoftware_Load);
            this.pnl_toolStrip.ResumeLayout(false);
            this.pnl_toolStrip.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvDatos)).EndInit();
            this.pnl_edt.ResumeLayout(false);
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage1.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);

        }
        #region PROPREIDADES DA CLASSE
        #region PROPRIEDADE ELEMENTOS ENVIO DE DADOS PARA O FORM


        /// <summary>
        /// Carries the text of cells 0 to 3 of the double-clicked row, in column order: activation
        /// id, key, company id and login id.
        /// </summary>
        public class ClientSelectedEventArgs : EventArgs
        {
            public string dgvCell_0 { get; set; }
            public string dgvCell_1 { get; set; }
            public string dgvCell_2 { get; set; }
            public string dgvCell_3 { get; set; }
        }

        #endregion PROPRIEDADE ELEMENTOS ENVIO DE DADOS PARA O FORM
        #region PROPRIEDADE COMPONENTES DA UI
        private Panel pnl_toolStrip;
        private ToolStrip toolStrip1;
        private DataGridView dgvDatos;
        private Label lbl_buscar;
        private TextBox txt_buscar;
        private Panel pnl_edt;
        private ToolStripProgressBar toolStripProgressBar;
        private ToolStripLabel toolStripLabel;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripButton tsbSair;
        private ToolStripButton tsbSalvarEnviar;
        private ToolStripButton tsbGuardar;
        private ToolStripButton tsbAdicinar;
        private ToolStripButton tsbSendUpload;
        private ToolStripButton tsbClearUpload;
        private ToolStripButton tsbAlterar;
        private ToolStripButton tsbExcluir;
        private Panel panel1;
        private TabControl tabControl1;
        private TabPage tabPage1;
        private Label label2;
        private Label label3;
        private Label label1;
        private Label label4;
        private TextBox txtKeyAtivacao;
        #endregion PROPRIEDADE COMPONENTES DA UI

        #region PROPRIEDADE PARA DGVDatos
        /// <summary>
        /// The permanent-delete button's Click is attached in the default constructor rather than
        /// in InitializeComponent.
        /// </summary>
        private ToolStripButton tsbExcluirPerm;
        private DataGridViewTextBoxColumn id_key_ativa_software;
        private DataGridViewTextBoxColumn Key;
        private DataGridViewTextBoxColumn kas_id_empresa;
        private DataGridViewTextBoxColumn kas_id_login_password;
        private DataGridViewTextBoxColumn pessoa_nome;
        private DataGridViewTextBoxColumn pessoa_sobrenome;
        private DataGridViewTextBoxColumn sca_timestamp;
        private DataGridViewTextBoxColumn kas_ativar;
        private DataGridViewTextBoxColumn kas_excluir;
        #endregion PROPRIEDADE PARA DGVDatos
        #endregion PROPREIDADES DA CLASSE

        /// <summary>
        /// Public entry point of the translation interface. Any exception is recorded through
        /// ErroHelper and never escapes to the caller.
        /// </summary>
        public void AplicarIdioma()
        {
            try { Idioma_AtualizarTextos(); } catch (Exception ex) { LANLENOR.Class.ErroHelper.Registrar(ex, "frmAtivaSoftware.AplicarIdioma"); }
        }

        /// <summary>
        /// Replaces button, label, tab, form and three column header texts with translations looked
        /// up by fixed keys. The other column headers keep their resource texts.
        /// </summary>
        private void Idioma_AtualizarTextos()
        {
            tsbSair.Text = LanguageManager.T("frmAtivaSoftware_tsbSair_Text");
            tsbGuardar.Text = LanguageManager.T("frmAtivaSoftware_tsbGuardar_Text");
            tsbSalvarEnviar.Text = LanguageManager.T("frmAtivaSoftware_tsbSalvarEnviar_Text");
            tsbAlterar.Text = LanguageManager.T("frmAtivaSoftware_tsbAlterar_Text");
            tsbAlterar.ToolTipText = LanguageManager.T("frmAtivaSoftware_tsbAlterar_ToolTipText");
            tsbExcluir.Text = LanguageManager.T("frmAtivaSoftware_tsbExcluir_Text");
            tsbExcluir.ToolTipText = LanguageManager.T("frmAtivaSoftware_tsbExcluir_ToolTipText");
            tsbAdicinar.Text = LanguageManager.T("frmAtivaSoftware_tsbAdicinar_Text");
            tsbSendUpload.Text = LanguageManager.T("frmAtivaSoftware_tsbSendUpload_Text");
            tsbClearUpload.Text = LanguageManager.T("frmAtivaSoftware_tsbClearUpload_Text");
            sca_timestamp.HeaderText = LanguageManager.T("frmAtivaSoftware_sca_timestamp_HeaderText");
            kas_ativar.HeaderText = LanguageManager.T("frmAtivaSoftware_kas_ativar_HeaderText");
            kas_excluir.HeaderText = LanguageManager.T("frmAtivaSoftware_kas_excluir_HeaderText");
            lbl_buscar.Text = LanguageManager.T("frmAtivaSoftware_lbl_buscar_Text");
            label2.Text = LanguageManager.T("frmAtivaSoftware_label2_Text");
            label3.Text = LanguageManager.T("frmAtivaSoftware_label3_Text");
            label4.Text = LanguageManager.T("frmAtivaSoftware_label4_Text");
            tabPage1.Text = LanguageManager.T("frmAtivaSoftware_tabPage1_Text");
            this.Text = LanguageManager.T("frmAtivaSoftware_Form_Text");
        }

        /// <summary>
        /// base.OnLoad raises Load first, so frmAtivaSoftware_Load sets button visibility before
        /// the translated texts are applied.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            AplicarIdioma();
        }
    }
}
