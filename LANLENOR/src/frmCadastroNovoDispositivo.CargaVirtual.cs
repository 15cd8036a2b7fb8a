/*
 * Fills the registered-device grid in virtual mode and copies a clicked row into the edit fields.
 * Rows live only in _cacheVirtualMode, and CellValueNeeded, RowPrePaint and CellClick read it by
 * row index, so every load path sets dgvDatos.RowCount to match it. When _modoAssincrono is set,
 * each refresh bumps a generation number under _lockCargaVirtual and one background worker fetches
 * 200-row pages, posting pages and progress to the UI thread, which drops any from a stale
 * generation. Otherwise cargar pulls 32-row pages synchronously as scrolling reaches the end.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO.Ports;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LANLENOR.Class;
using LANLENOR.GetSetManagement;
using LANLENOR.Properties;

namespace LANLENOR
{
    public partial class frmCadastroNovoDispositivo : Form, IFormularioTraduzivel, ICanalConfiguracaoDispositivo
    {
        private readonly Dictionary<string, decimal> _nominalPorSonda = new Dictionary<string, decimal>(StringComparer.Ordinal);
        private readonly List<Control> mCopiar4X = new List<Control>();
        private readonly Rectangle[] mAreasAbas4X = new Rectangle[2];
        private readonly Dictionary<string, RegistroDaSonda4X> mRegistros4X =
            new Dictionary<string, RegistroDaSonda4X>(StringComparer.Ordinal);
        private readonly Dictionary<string, UsoDoDispositivo4X> mUsos4X =
            new Dictionary<string, UsoDoDispositivo4X>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, int> mCapacidade4X = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        private string mOuvidosConsultados4X = string.Empty;
        private string mHoraResposta4X = string.Empty;
        private bool mConversaAberta4X = true;
        private string mChipDaEntrada4X = string.Empty;
        private readonly List<Tuple<ToolStripMenuItem, EntradaDoAparelho4X, string, long>> mItensAoVivo4X =
            new List<Tuple<ToolStripMenuItem, EntradaDoAparelho4X, string, long>>();
        private string mSituacaoCalibracao4X = string.Empty;
        private readonly Dictionary<string, Dictionary<short, LeituraAoVivo4X>> mLeiturasAoVivo4X =
            new Dictionary<string, Dictionary<short, LeituraAoVivo4X>>(StringComparer.OrdinalIgnoreCase);
        private readonly object mTravaLeiturasAoVivo4X = new object();
        private long mRegistroQuePediuEntrada4X = -1;
        private readonly Dictionary<int, PerfilAlerta4X> mPerfisDosCortes4X =
            new Dictionary<int, PerfilAlerta4X>();
        private readonly Dictionary<SerialPort, EstadoPortaCandidataCOM> _estadoPortasCandidatasCOM =
            new Dictionary<SerialPort, EstadoPortaCandidataCOM>();

        private readonly List<SerialPort> _portasCOMObservadas = new List<SerialPort>();

        private readonly Dictionary<SerialPort, StringBuilder> _buffersPortasObservadasCOM =
            new Dictionary<SerialPort, StringBuilder>();

        private readonly HashSet<string> _aberturasEmAndamentoCOM = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, Task> _portasMudasCOM = new Dictionary<string, Task>(StringComparer.OrdinalIgnoreCase);

        private readonly object _lockReceptorDispDisp = new object();
        private string _receptorDeviceIdDispDisp = string.Empty;
        private string _receptorApelidoDispDisp = string.Empty;
        private DateTime _receptorUltimoPedidoUtcDispDisp = DateTime.MinValue;

        // ---- exibição em modo virtual com paginação ----
        private string _filtroAtual = "";
        /// <summary>
        /// Backing store of the virtual grid: row i of dgvDatos shows _cacheVirtualMode[i]. It is
        /// modified on the UI thread, and worker pages are appended through BeginInvoke, so
        /// RowCount can be kept equal to its Count.
        /// </summary>
        private List<GetSetGlobal> _cacheVirtualMode = new List<GetSetGlobal>();
        /// <summary>
        /// True routes every refresh to the background worker, and dgvDatos_Scroll then ignores
        /// scrolling. False uses the synchronous 32-row paging in cargar.
        /// </summary>
        private bool _modoAssincrono = true;
        /// <summary>
        /// Guards the generation number, the pending filter and file id, the worker-running flag
        /// and the form-closed flag, which the UI thread and the worker both read and write.
        /// </summary>
        private readonly object _lockCargaVirtual = new object();
        /// <summary>
        /// Latest filter requested by the UI. The worker reads it at the start of each pass, so
        /// only the newest value survives several quick refreshes.
        /// </summary>
        private string _filtroPendenteVirtual = "";
        /// <summary>
        /// File id paired with _filtroPendenteVirtual. It is taken from _idArquivoExterno and never
        /// null, because cargarVirtualCadastroNovoDispositivo stores "" in its place.
        /// </summary>
        private string _idArquivoPendenteVirtual = "";

        private readonly List<SerialPort> _portasCOMCandidatas = new List<SerialPort>();
        private readonly object _lockPortaCOM = new object();
        private readonly object _lockDiagDispDisp = new object();
        private readonly HashSet<string> _diagDispDispDeviceIdsVisiveis = new HashSet<string>(StringComparer.Ordinal);
        private readonly StringBuilder _bufferJsonDispDisp = new StringBuilder();
        private readonly object _lockBufferJsonDispDisp = new object();
        private string _ultimoTextoCOMProcessado = string.Empty;
        private readonly Dictionary<string, EstadoDispositivoDispDisp> _estadoDispositivosDispDisp =
            new Dictionary<string, EstadoDispositivoDispDisp>(StringComparer.Ordinal);
        private readonly object _lockEstadoDispDisp = new object();
        private DateTime _ultimoDadoCOMUtc = DateTime.UtcNow;

        private readonly List<string> _historicoComandosLista = new List<string>();
        private readonly object _lockHistoricoComandos = new object();
        private int _indiceHistoricoNavegacao = -1;

        private readonly StringBuilder _bufferLinhaRecebimentoSerial = new StringBuilder();
        private readonly object _lockBufferRecebimentoSerial = new object();
        private readonly object _lockConfigTextBoxesSerial = new object();

        // ------------------------------------------------------------------
        // Construtores
        // ------------------------------------------------------------------
        public frmCadastroNovoDispositivo()
        {
            // Must run first: every following line touches controls that InitializeComponent
            // creates.
            InitializeComponent();
            complexClass.aplicarCorSelecaoLinhaDataGrid(dgvDatos);
            complexClass.aplicarCorSelecaoLinhaDataGrid(dgvDispositivosDisponiveis);
            dgvDatos.CellDoubleClick += dgvDatos_CellDoubleClick;
            dgvDatos.CellClick += dgvDatos_CellClick;
            dgvDatos.Scroll += dgvDatos_Scroll;
            dgvDatos.Dock = DockStyle.Fill;

            // ---- virtual mode ----
            dgvDatos.VirtualMode = true;
            dgvDatos.CellValueNeeded += dgvDatos_CellValueNeeded;
            dgvDatos.RowPrePaint += dgvDatos_RowPrePaintRecuperar;
            // Auto-sizing of columns and rows makes the grid measure cell contents, which in
            // virtual mode means asking for values of rows that are not on screen. A fixed row
            // height avoids that.
            dgvDatos.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.None;
            dgvDatos.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.None;
            dgvDatos.RowTemplate.Height = ROW_HEIGTH;

            // Two separate instances: this one serves the UI-thread calls in cargar, and the
            // second serves only the background worker, so the worker never shares the object the
            // UI thread uses.
            mclassTblCadastroNovoDispositivo = new classCadastroNovoDispositivo();
            mclassCadastroNovoDispositivoAsync = new classCadastroNovoDispositivo();
            elementList = new GetSetGlobal();
            mGetSetGlobal = new List<GetSetGlobal>();
            elementList.id_ordem_compra = 0;

            // Sets the closed flag that the worker and the posted UI delegates check before
            // touching the grid.
            FormClosed += frmCadastroNovoDispositivo_FormClosedVirtual;
            // Debounce timer: TextChanged restarts it, so a search runs once, 1000 ms after the
            // last keystroke, and the tick handler stops it to make it one-shot.
            timerBusca = new System.Windows.Forms.Timer();
            timerBusca.Interval = 1000;
            timerBusca.Tick += TimerBusca_Tick;
            ConfigurarEventosDesgaste();
            this.tsbResultados.Click += new System.EventHandler(this.tsbResultados_Click);
            CriarTitulosPortaSerial();
            PrepararVisual4X();
        }

        public frmCadastroNovoDispositivo(string idArquivo, string idModelo)
            : this()
        {
            // Null arguments become "", so PreencherCamposExternos and the worker receive non-null
            // values.
            _idArquivoExterno = idArquivo ?? "";
            _idModeloExterno = idModelo ?? "";
        }

        public frmCadastroNovoDispositivo(string idArquivo, string idModelo, string idSonda, string nomeSonda)
            : this()
        {
            // Same null-to-empty rule as the two-argument overload, extended to the probe id and
            // name.
            _idArquivoExterno = idArquivo ?? "";
            _idModeloExterno = idModelo ?? "";
            _idSondaExterno = idSonda ?? "";
            _nomeSondaExterno = nomeSonda ?? "";
        }

        private void frmCadastroNovoDispositivo_Load(object sender, EventArgs e)
        {
            // When FecharSeHouverOutroRegistro returns true, the rest of the setup, including data
            // loading and serial port detection, is skipped.
            if (FecharSeHouverOutroRegistro()) return;

            // painel de busca inicia fechado
            if (HidePanel)
            {
                // A row height of 0 in Absolute mode collapses the search/edit panel row.
                tableLayoutPanel1.RowStyles[0].SizeType = SizeType.Absolute;
                tableLayoutPanel1.RowStyles[0].Height = 0;
            }

            // painel de consulta/pesquisa fechado
            tableLayoutPanel1.RowStyles[3].SizeType = SizeType.Absolute;
            // The query row is kept at a fixed 25 pixels.
            tableLayoutPanel1.RowStyles[3].Height = 25;

            // grid ocupa todo o espaco restante
            tableLayoutPanel1.RowStyles[2].SizeType = SizeType.Percent;
            // In Percent mode with 100 the grid row takes all the height the absolute rows leave.
            tableLayoutPanel1.RowStyles[2].Height = 100;

            // trata parametros recebidos pelo construtor
            if (ChildFormOpacity > 0)
            {
                // Opacity is applied only when ChildFormOpacity is positive. In that case the edit
                // row is also collapsed whenever PanelEditVisible is false, even if HidePanel is
                // false.
                this.Opacity = ChildFormOpacity;
                if (!PanelEditVisible)
                {
                    tableLayoutPanel1.RowStyles[0].SizeType = SizeType.Absolute;
                    tableLayoutPanel1.RowStyles[0].Height = 0;
                }
            }

            pnl_frmCadastroNovoDispositivo_edt.Visible = !HidePanel;

            try
            {
                // Any exception from building the token leaves the field empty instead of stopping
                // the form load.
                txtTokenRaiz.Text = GerarTokenRaiz(txtTipoDispositivo.Text, txtModeloDispositivo.Text);
            }
            catch (Exception)
            {
                txtTokenRaiz.Text = "";
            }
            pbxStatus.Image = Resources.icons8_circulo_25;

            // Runs before AtualizarDataGridView because it sets _podeVerExcluidosRecuperar, which
            // both load paths use to decide whether rows marked as deleted are kept.
            cargarBotao();
            InicializarIndicadoresProgressoGrid();
            AtualizarDataGridView();
            // Clears the selected registration id after the grid load, so the form opens with no
            // row bound to the edit fields.
            txtIdRegistro.Text = string.Empty;
            PreencherCamposExternos();

            tabControl1.TabPages.Remove(tabPage2);
            ConfigurarTextBoxRecebeInfoCOM();
            // A second FormClosed handler, added here in Load and not in the constructor, next to
            // the serial port detection it belongs with.
            FormClosed += frmCadastroNovoDispositivo_FormClosed_PortaCOM;
            IniciarDeteccaoPortaCOM();
        }

        /// <summary>
        /// Only non-empty values overwrite the text boxes. An empty external value leaves whatever
        /// the field already holds.
        /// </summary>
        private void PreencherCamposExternos()
        {
            if (!string.IsNullOrEmpty(_idArquivoExterno))
                txtIdArquivo.Text = _idArquivoExterno;

            if (!string.IsNullOrEmpty(_idModeloExterno))
                txtIdModelo.Text = _idModeloExterno;

            if (!string.IsNullOrEmpty(_idSondaExterno))
                txtIdSonda.Text = _idSondaExterno;

            if (!string.IsNullOrEmpty(_nomeSondaExterno))
                txtNomeSonda.Text = _nomeSondaExterno;

            if (!string.IsNullOrEmpty(DistanciaSondaPlano))
                txtEspessuraMaxima.Text = DistanciaSondaPlano;

            CarregarEspessuraDaAbertura();
        }

        /// <summary>
        /// Builds a one-off token: blank type or model becomes "NA", then the type, model, UTC
        /// timestamp and Base64 of 32 random bytes are joined with colons and hashed with SHA-256.
        /// Two calls differ even with equal inputs because of the random bytes.
        /// </summary>
        private static string GerarTokenRaiz(string tipo, string modelo)
        {
            string tipoSeguro = string.IsNullOrWhiteSpace(tipo) ? "NA" : tipo;
            string modeloSeguro = string.IsNullOrWhiteSpace(modelo) ? "NA" : modelo;
            string timestamp = DateTime.UtcNow.ToString("yyyyMMddHHmmss");

            byte[] random = new byte[32];
            using (System.Security.Cryptography.RNGCryptoServiceProvider rng =
                new System.Security.Cryptography.RNGCryptoServiceProvider())
            {
                rng.GetBytes(random);
            }

            string raw = tipoSeguro + ":" + modeloSeguro + ":" + timestamp + ":" + Convert.ToBase64String(random);

            using (System.Security.Cryptography.SHA256 sha = System.Security.Cryptography.SHA256.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(raw));
                // The 32-byte hash encodes to 44 Base64 characters, the last being one "=" pad.
                // After "+", "/" and "=" are removed the token has 43 characters or fewer,
                // depending on how many "+" or "/" occurred.
                return Convert.ToBase64String(hash)
                    .Replace("+", "")
                    .Replace("/", "")
                    .Replace("=", "");
            }
        }

        private void cargarBotao()
        {
            complexClass complexclass = new complexClass();
            // Asks for the CRUD button visibility of menu option 26 for the current access area,
            // with both the view and permission flags set to 1.
            int menuOpcao = 26;
            int visualiza = 1;
            int permissao = 1;
            int idAreaAcesso = gv.GlobalVariables.g_IdAreaAcesso;
            GetSetGlobal mGetSet = complexclass.getVisibilidadeBotoesCRUDSistema(menuOpcao, visualiza, permissao, idAreaAcesso);
            tsbAdicinar.Visible = mGetSet.visibilidadeTSBbAdicinar;
            tsbAlterar.Visible = mGetSet.visibilidadeTSBAlterar;
            tsbExcluir.Visible = mGetSet.visibilidadeTSBExcluir;
            tsbExcluirPerm.Visible = mGetSet.visibilidadeTSBExcluirPerm;
            tsbRecuperarExcluido.Visible = mGetSet.visibilidadeTSBRecuperarExcluido;
            // Rows marked deleted are shown only to users who may either delete permanently or
            // restore.
            _podeVerExcluidosRecuperar = mGetSet.visibilidadeTSBExcluirPerm || mGetSet.visibilidadeTSBRecuperarExcluido;
        }

        /// <summary>
        /// Colours rows from the cached item: rd_excluir == 1 gives pink, otherwise rd_ativo == 0
        /// gives yellow, otherwise the grid default. A row both deleted and inactive is pink
        /// because the deleted check comes first.
        /// </summary>
        private void dgvDatos_RowPrePaintRecuperar(object sender, DataGridViewRowPrePaintEventArgs e)
        {
            if (e.RowIndex < 0) return;
            GetSetGlobal item = ObterItemCachePorLinha(e.RowIndex);
            if (item == null) return;
            Color bg;
            if (item.rd_excluir == 1)
                bg = ColorTranslator.FromHtml("#FFB4B4");
            else if (item.rd_ativo == 0)
                bg = Color.Yellow;
            else
                bg = dgvDatos.DefaultCellStyle.BackColor;
            // Assigning only on change avoids a row style update, and the repaint it causes, on
            // every paint pass.
            if (dgvDatos.Rows[e.RowIndex].DefaultCellStyle.BackColor != bg)
                dgvDatos.Rows[e.RowIndex].DefaultCellStyle.BackColor = bg;
        }

        private void AtualizarDataGridView()
        {
            VinculoDispositivo.AvisarMudanca();
            // The asynchronous path does its own cache reset and total update, so the rest of this
            // method applies only to synchronous paging.
            if (_modoAssincrono)
            {
                cargarVirtualCadastroNovoDispositivo();
                return;
            }
            // Paging restarts at offset 0, and the cache and RowCount are emptied before cargar so
            // the first page is not appended after old rows.
            paginaAtual = 0;
            isLastPage = false;
            _cacheVirtualMode.Clear();
            dgvDatos.RowCount = 0;
            dgvDatos.Refresh();
            _filtroAtual = txt_frmCadastroNovoDispositivo_buscar.Text.Trim();
            cargar(_filtroAtual);
            tslTotalResultado.Text = LanguageManager.T("comum_total_prefijo") + _cacheVirtualMode.Count;
        }

        private void TimerBusca_Tick(object sender, EventArgs e)
        {
            // Stopping first makes the timer fire once per burst of typing.
            timerBusca.Stop();
            if (_modoAssincrono) { cargarVirtualCadastroNovoDispositivo(); return; }
            paginaAtual = 0;
            isLastPage = false;
            dgvDatos.Rows.Clear();
            _filtroAtual = txt_frmCadastroNovoDispositivo_buscar.Text.Trim();
            cargar(_filtroAtual);
        }

        private void dgvDatos_Scroll(object sender, ScrollEventArgs e)
        {
            if (_modoAssincrono) return;
            if (e.ScrollOrientation != ScrollOrientation.VerticalScroll) return;
            int visibleRows = dgvDatos.DisplayedRowCount(true);
            // Example: with 32 cached rows, first displayed row 20 and 12 rows on screen, 20 + 12
            // >= 32 fetches the next page. carregandoDados and isLastPage stop overlapping or
            // useless fetches.
            if (dgvDatos.FirstDisplayedScrollingRowIndex + visibleRows >= _cacheVirtualMode.Count
                && !carregandoDados && !isLastPage)
            {
                cargar(_filtroAtual);
            }
        }

        private void txt_frmCadastroNovoDispositivo_buscar_TextChanged(object sender, EventArgs e)
        {
            // Stop then Start restarts the 1000 ms interval, so each keystroke postpones the
            // search.
            timerBusca.Stop();
            timerBusca.Start();
        }

        private void cargar(string filtro = "")
        {
            // Re-entry during a fetch and calls after the last page are ignored.
            if (carregandoDados || isLastPage) return;
            carregandoDados = true;
            // Fixed page size of 32: with paginaAtual 2 the query skips 64 rows. The offset counts
            // rows fetched, deleted ones included, so a page can add fewer than 32 rows to the
            // cache.
            int offset = paginaAtual * 32;
            List<GetSetGlobal> resultado = mclassTblCadastroNovoDispositivo.consultaGetSetGlobal(filtro, 32, offset, _idArquivoExterno);
            // Only a null or empty result ends paging. A short page does not, so the call after
            // it, which returns nothing, sets isLastPage.
            if (resultado == null || resultado.Count == 0) { isLastPage = true; carregandoDados = false; return; }
            foreach (var item in resultado)
            {
                if (item.rd_excluir == 0 || _podeVerExcluidosRecuperar)
                    _cacheVirtualMode.Add(item);
            }
            // RowCount follows the cache so the grid asks for values of the new rows only.
            dgvDatos.RowCount = _cacheVirtualMode.Count;
            paginaAtual++;
            tslTotalResultado.Text = LanguageManager.T("comum_total_prefijo") + _cacheVirtualMode.Count;
            carregandoDados = false;
        }

        private void InicializarIndicadoresProgressoGrid()
        {
            toolStripProgressBar.Visible = true;
            toolStripProgressBar.Value = 0;
            toolStripLabel.Visible = true;
            toolStripLabel.Text = "0%";
            tslTotalResultado.Text = LanguageManager.T("comum_total_prefijo") + "0";
        }

        // =====================================================================
        // MODO VIRTUAL
        // =====================================================================

        private void cargarVirtualCadastroNovoDispositivo()
        {
            // The cache and RowCount are reset on the UI thread before any worker runs, so old
            // rows disappear at once and later pages append to an empty list.
            _filtroAtual = txt_frmCadastroNovoDispositivo_buscar.Text.Trim();
            _cacheVirtualMode.Clear();
            dgvDatos.RowCount = 0;
            dgvDatos.Refresh();
            toolStripProgressBar.Value = 0;
            toolStripLabel.Text = "0%";
            tslTotalResultado.Text = LanguageManager.T("comum_total_prefijo") + "0";

            // Without a window handle BeginInvoke cannot post pages, so only the first 32-row page
            // is loaded synchronously and progress is shown as complete.
            if (!dgvDatos.IsHandleCreated)
            {
                // sem handle visual ainda – carrega de forma síncrona como fallback
                paginaAtual = 0;
                isLastPage = false;
                cargar(_filtroAtual);
                toolStripProgressBar.Value = 100;
                toolStripLabel.Text = "100%";
                return;
            }

            // Thread-safe: incrementa a geração e inicia o worker se ainda não estiver rodando
            bool iniciarWorker = false;
            lock (_lockCargaVirtual)
            {
                // After the form has closed no new load is started.
                if (_formEncerradoVirtual) return;
                // Each refresh gets a new generation. Work tagged with an older number is
                // abandoned by the worker and discarded by the UI delegates.
                _geracaoCargaVirtual++;
                _filtroPendenteVirtual  = _filtroAtual;
                _idArquivoPendenteVirtual = _idArquivoExterno ?? "";
                // At most one worker runs. A worker that is already running picks up the new
                // filter and generation on its next pass, so none is started here.
                if (!_cargaVirtualEmAndamento)
                {
                    _cargaVirtualEmAndamento = true;
                    iniciarWorker = true;
                }
            }

            // Started outside the lock so the worker's own lock calls never wait on this thread.
            if (iniciarWorker)
                Task.Run(ExecutarCargaVirtualWorker);
        }

        // Loop do worker: busca a geração mais nova entre iterações e nunca abandona carga pendente.
        private void ExecutarCargaVirtualWorker()
        {
            try
            {
                while (true)
                {
                    string filtro, idArquivo;
                    int geracaoLocal;
                    lock (_lockCargaVirtual)
                    {
                        filtro     = _filtroPendenteVirtual;
                        idArquivo  = _idArquivoPendenteVirtual;
                        geracaoLocal = _geracaoCargaVirtual;
                    }

                    ProcessarCargaCompletaAssincrona(filtro, idArquivo, geracaoLocal);

                    lock (_lockCargaVirtual)
                    {
                        // Checking the generation and clearing the running flag in one locked step
                        // means a refresh that arrives in between either sees the flag still set
                        // and is served by the next pass, or sees it cleared and starts a new
                        // worker.
                        if (_formEncerradoVirtual || geracaoLocal == _geracaoCargaVirtual)
                        {
                            _cargaVirtualEmAndamento = false;
                            return;
                        }
                    }
                    // Cache descartado por filtro mais recente — processa a nova geração
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Falha na carga assincrona do grid de dispositivos: " + ex.Message);
                // The flag is cleared on failure so the next refresh can start a fresh worker.
                lock (_lockCargaVirtual) { _cargaVirtualEmAndamento = false; }
            }
        }

        // Executa no thread de fundo: conta e carrega todas as páginas.
        // Atualiza o progresso a cada página; aplica cada página imediatamente na UI.
        private void ProcessarCargaCompletaAssincrona(string filtro, string idArquivo, int geracao)
        {
            // The total count is used only as the progress denominator. Math.Max(1, …) below keeps
            // a count of 0 from dividing by zero.
            int totalRegistros = mclassCadastroNovoDispositivoAsync.consultaGetSetGlobalCount(filtro, idArquivo);
            AtualizarProgressoCargaVirtual(5, geracao);
            int carregados = 0;

            List<GetSetGlobal> pagina;
            do
            {
                // Checked before every page so a newer filter or a closed form stops the loop
                // without further queries.
                lock (_lockCargaVirtual) { if (_formEncerradoVirtual || geracao != _geracaoCargaVirtual) return; }

                pagina = mclassCadastroNovoDispositivoAsync.consultaGetSetGlobal(
                    filtro, 200, carregados, idArquivo);
                if (pagina == null || pagina.Count == 0) break;

                // Pages span 5 to 95 percent. Example: total 1000, 200 already loaded and a
                // 200-row page give a base of 23 and a slice of 18, so 26 is reported before the
                // page is applied and 41 after.
                double percBase  = 5d + 90d * carregados / System.Math.Max(1, totalRegistros);
                double percFatia = 90d * pagina.Count / System.Math.Max(1, totalRegistros);
                AtualizarProgressoCargaVirtual((int)(percBase + percFatia * 0.2), geracao);

                var visiveis = new List<GetSetGlobal>(pagina.Count);
                // Deleted rows are filtered here with the same rule as cargar, so a page can post
                // fewer rows than were fetched.
                foreach (var item in pagina)
                    if (item.rd_excluir == 0 || _podeVerExcluidosRecuperar)
                        visiveis.Add(item);

                // Aplica a página na UI imediatamente (UI vê dados aos poucos)
                AplicarPaginaVirtualNaUI(visiveis, geracao);

                AtualizarProgressoCargaVirtual((int)(percBase + percFatia), geracao);
                // The offset advances by rows fetched, not rows kept, so filtered rows do not
                // shift the next page.
                carregados += pagina.Count;
            }
            while (pagina.Count >= 200);

            AtualizarProgressoCargaVirtual(100, geracao);
        }

        // Marshalia para thread principal e anexa a página ao cache da grade virtual.
        // Verifica a geração dentro do Invoke para descartar páginas de filtros antigos.
        private void AplicarPaginaVirtualNaUI(List<GetSetGlobal> visiveis, int geracao)
        {
            if (!dgvDatos.IsHandleCreated || dgvDatos.IsDisposed) return;
            try
            {
                // BeginInvoke queues the append without blocking the worker, so later pages can be
                // fetched while the UI applies earlier ones.
                dgvDatos.BeginInvoke(new MethodInvoker(() =>
                {
                    // The generation is checked again when the delegate runs, because a refresh
                    // may have cleared the cache after the page was posted. Appending it then
                    // would mix rows from two filters.
                    lock (_lockCargaVirtual) { if (_formEncerradoVirtual || geracao != _geracaoCargaVirtual) return; }

                    int antes = _cacheVirtualMode.Count;
                    _cacheVirtualMode.AddRange(visiveis);
                    dgvDatos.RowCount = _cacheVirtualMode.Count;
                    // Only the new rows are invalidated, so they pull their values through
                    // CellValueNeeded and the rows already shown are not redrawn.
                    for (int i = antes; i < dgvDatos.RowCount; i++)
                        dgvDatos.InvalidateRow(i);
                    tslTotalResultado.Text = LanguageManager.T("comum_total_prefijo") + _cacheVirtualMode.Count;
                }));
            }
            catch (ObjectDisposedException d) { Console.WriteLine("Apply de pagina virtual ignorado (objeto descartado): " + d.Message); }
            catch (InvalidOperationException d) { Console.WriteLine("Apply de pagina virtual ignorado (UI indisponivel): " + d.Message); }
        }

        // Atualiza barra de progresso + rótulo, com clamping e Invoke seguro.
        private void AtualizarProgressoCargaVirtual(int percentual, int geracao)
        {
            // The percentage is kept within 0..100 before it is assigned to the progress bar.
            if (percentual < 0) percentual = 0;
            if (percentual > 100) percentual = 100;

            if (!this.IsHandleCreated || this.IsDisposed) return;
            try
            {
                this.BeginInvoke(new MethodInvoker(() =>
                {
                    // Same generation check as the page delegate, so progress from an abandoned
                    // load cannot overwrite that of the current one.
                    lock (_lockCargaVirtual) { if (_formEncerradoVirtual || geracao != _geracaoCargaVirtual) return; }
                    if (toolStripProgressBar.Value != percentual) toolStripProgressBar.Value = percentual;
                    toolStripLabel.Text = percentual + "%";
                }));
            }
            catch (ObjectDisposedException) { }
            catch (InvalidOperationException) { }
        }

        // Sinaliza fim de vida do form para que workers e Invokes abortem cedo.
        private void frmCadastroNovoDispositivo_FormClosedVirtual(object sender, FormClosedEventArgs e)
        {
            // Written under the same lock the worker and delegates read it with, so each of them
            // sees the closed state on its next check.
            lock (_lockCargaVirtual) { _formEncerradoVirtual = true; }
        }

        // Handler CellValueNeeded: popula cada célula a partir do objeto cacheado
        private void dgvDatos_CellValueNeeded(object sender, DataGridViewCellValueEventArgs e)
        {
            // The range check covers moments when RowCount and the cache briefly disagree during a
            // reset.
            if (e.RowIndex < 0 || e.RowIndex >= _cacheVirtualMode.Count) return;
            var obj = _cacheVirtualMode[e.RowIndex];
            // Values are chosen by column Name. A column whose name is not listed here gets no
            // value and stays blank.
            switch (dgvDatos.Columns[e.ColumnIndex].Name)
            {
                case "rd_id_registro_dispositivo":    e.Value = obj.rd_id_registro_dispositivo;    break;
                case "rd_id_arquivo":                 e.Value = obj.rd_id_arquivo;                 break;
                case "rd_id_modelo":                  e.Value = obj.rd_id_modelo;                  break;
                case "rd_id_sonda":                   e.Value = obj.rd_id_sonda;                   break;
                case "rd_nome_sonda":                 e.Value = obj.rd_nome_sonda;                 break;
                case "rd_id_tipo_sensor":             e.Value = obj.rd_id_tipo_sensor;             break;
                case "rd_id_modelo_sensor":           e.Value = obj.rd_id_modelo_sensor;           break;
                case "rd_id_dispositivo":             e.Value = obj.rd_id_dispositivo;             break;
                case "rd_id_ordem_compra":            e.Value = obj.rd_id_ordem_compra;            break;
                case "rd_id_codigo_produto":          e.Value = obj.rd_id_codigo_produto;          break;
                case "rd_versao_produto":             e.Value = obj.rd_versao_produto;             break;
                case "rd_numero_serie":               e.Value = obj.rd_numero_serie;               break;
                case "rd_espessura_maxima_mm":        e.Value = obj.rd_espessura_maxima_mm;        break;
                case "rd_espessura_minima_mm":        e.Value = obj.rd_espessura_minima_mm;        break;
                case "rd_desgaste_maximo_mm":         e.Value = obj.rd_desgaste_maximo_mm;         break;
                case "rd_desgaste_maximo_percentual": e.Value = obj.rd_desgaste_maximo_percentual; break;
                case "rd_comentario":                 e.Value = obj.rd_comentario;                 break;
                case "rd_timestamp_utc":              e.Value = obj.rd_timestamp_utc;              break;
                case "rd_id_empresa":                 e.Value = obj.rd_id_empresa;                 break;
                case "rd_id_login":                   e.Value = obj.rd_id_login;                   break;
                case "rd_ativo":                      e.Value = obj.rd_ativo;                      break;
                case "rd_excluir":                    e.Value = obj.rd_excluir;                    break;
            }
        }

        private GetSetGlobal ObterItemCachePorLinha(int rowIndex)
        {
            // Returns null for a header index or any row the cache does not hold, and callers stop
            // on null.
            if (rowIndex < 0 || rowIndex >= _cacheVirtualMode.Count) return null;
            return _cacheVirtualMode[rowIndex];
        }

        private void dgvDatos_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0) { return; }
            GetSetGlobal itemSelecionado = ObterItemCachePorLinha(e.RowIndex);
            if (itemSelecionado == null) { return; }

            // Nullable numeric fields become "" when missing instead of throwing.
            txtIdRegistro.Text = itemSelecionado.rd_id_registro_dispositivo?.ToString() ?? string.Empty;
            txtIdArquivo.Text = itemSelecionado.rd_id_arquivo ?? string.Empty;
            txtIdModelo.Text = itemSelecionado.rd_id_modelo ?? string.Empty;
            txtIdSonda.Text = itemSelecionado.rd_id_sonda ?? string.Empty;
            txtNomeSonda.Text = itemSelecionado.rd_nome_sonda ?? string.Empty;
            txtIdTipoDispositivo.Text = itemSelecionado.rd_id_tipo_sensor?.ToString() ?? string.Empty;
            txtIdModeloDispositivo.Text = itemSelecionado.rd_id_modelo_sensor?.ToString() ?? string.Empty;
            txtIdDispositivo.Text = itemSelecionado.rd_id_dispositivo ?? string.Empty;
            txtIdOrdemCompra.Text = itemSelecionado.rd_id_ordem_compra?.ToString() ?? string.Empty;
            txtIdProduto.Text = itemSelecionado.rd_id_codigo_produto?.ToString() ?? string.Empty;
            txtVersionProducto.Text = itemSelecionado.rd_versao_produto ?? string.Empty;
            txtNumeroSerie.Text = itemSelecionado.rd_numero_serie ?? string.Empty;
            // The wear fields are filled with _atualizandoDesgaste raised, and its previous value
            // is restored in finally even if an assignment throws, so a nested call keeps the
            // outer state.
            bool desgasteAnterior = _atualizandoDesgaste;
            _atualizandoDesgaste = true;
            try
            {
                txtEspessuraMaxima.Text = itemSelecionado.rd_espessura_maxima_mm?.ToString() ?? string.Empty;
                txtEspessuraMinima.Text = itemSelecionado.rd_espessura_minima_mm?.ToString() ?? string.Empty;
                txtDegasteMaximoMM.Text = itemSelecionado.rd_desgaste_maximo_mm?.ToString() ?? string.Empty;
                txtDegasteMaximoPerc.Text = itemSelecionado.rd_desgaste_maximo_percentual?.ToString() ?? string.Empty;
            }
            finally
            {
                _atualizandoDesgaste = desgasteAnterior;
            }
            txtComentario.Text = itemSelecionado.rd_comentario ?? string.Empty;

            // Runs after all text boxes hold the row's values, and the same selected item is
            // passed to each loader in turn.
            CarregarEspessuraDoRegistro(itemSelecionado);
            CarregarNomesDoRegistro(itemSelecionado);
            CarregarPerfilDoRegistro(itemSelecionado);
            CarregarEntradaDoRegistro4X(itemSelecionado);
        }
    }
}
