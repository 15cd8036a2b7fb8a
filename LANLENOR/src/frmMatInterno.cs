/*
 * Lists material records in a grid and lets the user add, change, delete, restore and permanently
 * delete them; it can also work as a picker that passes the chosen row's first two cells back
 * through events and then closes. The usual load runs on a background Task. It fetches pages from
 * classTablesMatInterno and asks complexClass whether each row is visible and which colour it
 * gets. Each page is then sent to the UI thread, where it is appended to a row cache that the grid
 * reads in VirtualMode. A generation counter guarded by _lockCargaVirtual makes the newest load
 * win: each new search or refresh increments it, and pages, progress updates and the worker loop
 * drop any work tagged with an older generation. Search typing is debounced by a timer, and CRUD
 * button visibility is resolved per access area and cached for the form's lifetime. Write actions
 * copy the edit boxes into elementList with cargarDatos, call the table class, and reload the grid
 * with an empty filter when they succeed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using LANLENOR.GetSetManagement;
using LANLENOR.Class;
using System.Drawing;
using System.Threading.Tasks;

namespace LANLENOR
{
    public partial class frmMatInterno : Form, LANLENOR.Class.IFormularioTraduzivel
    {
        //____________________________________________________________________//
        [ReservarTextoTraducao("frmMatInterno_tsbSair_Text", "Sair")]
        [ReservarTextoTraducao("frmMatInterno_tsbSalvarEnviar_Text", "Salvar + Enviar")]
        [ReservarTextoTraducao("frmMatInterno_tsbGuardar_Text", "Salvar")]
        [ReservarTextoTraducao("frmMatInterno_tsbAdicinar_Text", "Adicionar")]
        [ReservarTextoTraducao("frmMatInterno_tsbAlterar_Text", "Alterar")]
        [ReservarTextoTraducao("frmMatInterno_tsbAlterar_ToolTipText", "Alterar")]
        [ReservarTextoTraducao("frmMatInterno_tsbExcluir_Text", "Excluir")]
        [ReservarTextoTraducao("frmMatInterno_tsbExcluir_ToolTipText", "Excluir")]
        [ReservarTextoTraducao("frmMatInterno_tsbSendUpload_Text", "Enviar upload")]
        [ReservarTextoTraducao("frmMatInterno_tsbClearUpload_Text", "Limpar Upload")]
        [ReservarTextoTraducao("frmMatInterno_Col1_HeaderText", "Identificador")]
        [ReservarTextoTraducao("frmMatInterno_Col2_HeaderText", "Descriçăo do cliente")]
        [ReservarTextoTraducao("frmMatInterno_lbl_buscar_Text", "Buscar:")]
        [ReservarTextoTraducao("frmMatInterno_lbl_Descripcion_Text", "Identificador DXF:")]
        [ReservarTextoTraducao("frmMatInterno_lbl_Identificador_Text", "Material:")]
        [ReservarTextoTraducao("frmMatInterno_Form_Text", "frmMatInterno")]
        [ReservarTextoTraducao("frmMatInterno_tsbRecuperarExcluido_Text", "Recuperar Excluído")]
        [ReservarTextoTraducao("frmMatInterno_tsbAtualizar_Text", "Atualizar")]
        [ReservarTextoTraducao("frmMatInterno_tsbAtualizar_ToolTipText", "Atualizar")]
        [ReservarTextoTraducao("frmMatInterno_tsbRecuperarExcluido_ToolTipText", "Recuperar Excluído")]
        [ReservarTextoTraducao("frmMatInterno_tsbExcluirPerm_ToolTipText", "Excluir Permanente")]
        [ReservarTextoTraducao("frmMatInterno_tsbClearUpload_ToolTipText", "Limpar Upload")]
        [ReservarTextoTraducao("frmMatInterno_tsbAdicinar_ToolTipText", "Adicionar")]

        public void AplicarIdioma()
        {
            // Any exception raised while refreshing the texts is logged through ErroHelper and
            // swallowed, so applying the language never stops the form from opening.
            try
            {
                // Runs after the Load event, because OnLoad calls base.OnLoad first and that
                // raises Load.
                Idioma_AtualizarTextos();
            }
            catch (Exception erro)
            {
                // The second argument is the location tag that ErroHelper records with the
                // exception.
                LANLENOR.Class.ErroHelper.Registrar(erro, "frmMatInterno.AplicarIdioma");
            }
        }

        /// <summary>
        /// Each key here matches one ReservarTextoTraducao attribute above, so giving a control a
        /// new translated text means adding both an attribute and an assignment here. The last step
        /// passes the total-results label to complexClass so its text can be re-emitted in the
        /// current language, because that label is otherwise only rewritten when a load updates its
        /// count.
        /// </summary>
        private void Idioma_AtualizarTextos()
        {
            this.tsbSair.Text = LANLENOR.Class.LanguageManager.T("frmMatInterno_tsbSair_Text");
            this.tsbSalvarEnviar.Text = LANLENOR.Class.LanguageManager.T("frmMatInterno_tsbSalvarEnviar_Text");
            this.tsbGuardar.Text = LANLENOR.Class.LanguageManager.T("frmMatInterno_tsbGuardar_Text");
            this.tsbAdicinar.Text = LANLENOR.Class.LanguageManager.T("frmMatInterno_tsbAdicinar_Text");
            this.tsbAlterar.Text = LANLENOR.Class.LanguageManager.T("frmMatInterno_tsbAlterar_Text");
            this.tsbAlterar.ToolTipText = LANLENOR.Class.LanguageManager.T("frmMatInterno_tsbAlterar_ToolTipText");
            this.tsbExcluir.Text = LANLENOR.Class.LanguageManager.T("frmMatInterno_tsbExcluir_Text");
            this.tsbExcluir.ToolTipText = LANLENOR.Class.LanguageManager.T("frmMatInterno_tsbExcluir_ToolTipText");
            this.tsbSendUpload.Text = LANLENOR.Class.LanguageManager.T("frmMatInterno_tsbSendUpload_Text");
            this.tsbClearUpload.Text = LANLENOR.Class.LanguageManager.T("frmMatInterno_tsbClearUpload_Text");
            this.Col1.HeaderText = LANLENOR.Class.LanguageManager.T("frmMatInterno_Col1_HeaderText");
            this.Col2.HeaderText = LANLENOR.Class.LanguageManager.T("frmMatInterno_Col2_HeaderText");
            this.lbl_buscar.Text = LANLENOR.Class.LanguageManager.T("frmMatInterno_lbl_buscar_Text");
            this.lbl_Descripcion.Text = LANLENOR.Class.LanguageManager.T("frmMatInterno_lbl_Descripcion_Text");
            this.lbl_Identificador.Text = LANLENOR.Class.LanguageManager.T("frmMatInterno_lbl_Identificador_Text");
            this.Text = LANLENOR.Class.LanguageManager.T("frmMatInterno_Form_Text");
            this.tsbRecuperarExcluido.Text = LANLENOR.Class.LanguageManager.T("frmMatInterno_tsbRecuperarExcluido_Text");
            this.tsbAtualizar.Text = LANLENOR.Class.LanguageManager.T("frmMatInterno_tsbAtualizar_Text");
            this.tsbAtualizar.ToolTipText = LANLENOR.Class.LanguageManager.T("frmMatInterno_tsbAtualizar_ToolTipText");
            this.tsbRecuperarExcluido.ToolTipText = LANLENOR.Class.LanguageManager.T("frmMatInterno_tsbRecuperarExcluido_ToolTipText");
            this.tsbExcluirPerm.ToolTipText = LANLENOR.Class.LanguageManager.T("frmMatInterno_tsbExcluirPerm_ToolTipText");
            this.tsbClearUpload.ToolTipText = LANLENOR.Class.LanguageManager.T("frmMatInterno_tsbClearUpload_ToolTipText");
            this.tsbAdicinar.ToolTipText = LANLENOR.Class.LanguageManager.T("frmMatInterno_tsbAdicinar_ToolTipText");
            // Runs after the captions, so the total label is redone even when no load has touched
            // it since the language changed.
            LANLENOR.Class.complexClass.reemitirTotalResultadoIdioma(tslTotalResultado);
        }

        /// <summary>
        /// base.OnLoad raises Load, so frmMatInterno_Load (grid setup, button permissions and the
        /// first load) completes before the captions are translated.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            AplicarIdioma();
        }
        //____________________________________________________________________//

        public static int ROW_HEIGTH = 20;
        /// <summary>
        /// Table helper used on the UI thread for counts, pages, full queries and every write
        /// action; the background worker uses mclassMatInternoAsync instead.
        /// </summary>
        private classTablesMatInterno mclassTblMatInterno;
        // Object to transfer data between forms
        private GetSetGlobal elementList;
        /// <summary>
        /// Result of the non-paged load path; each consulta call replaces it, and the whole list
        /// then warms the permission cache.
        /// </summary>
        private List<GetSetGlobal> vGetSetG;
        /// <summary>
        /// Prevents CellValueNeeded and RowPrePaint from being subscribed twice, since
        /// ConfigurarVirtualModeSeAtivo runs on load and again at the start of every async load.
        /// </summary>
        private bool _virtualModoEventosRegistrados;

        /// <summary>
        /// CRUD button visibility per access area id, as returned by complexClass. Entries are only
        /// ever added, never cleared, in this class, and every read and write happens on the UI
        /// thread, including from the async path, which fills it inside its BeginInvoke callback.
        /// </summary>
        private readonly Dictionary<int, GetSetGlobal> _cachePermissaoCRUDPorAreaAcesso = new Dictionary<int, GetSetGlobal>();
        /// <summary>
        /// Ranking per access area, used only by the non-paged cargar path; the paged paths keep a
        /// local dictionary for each load instead.
        /// </summary>
        private readonly Dictionary<int, int> _cachePosicaoRankingPorAreaAcesso = new Dictionary<int, int>();
        /// <summary>
        /// When true the grid has no real rows; it shows _cacheLinhasGrid and _cacheCoresLinhas
        /// through VirtualMode events. When false, cargar adds real rows through
        /// AdicionarLinhaAoDataGridView.
        /// </summary>
        private bool _virtualModoAtivo = true;
        /// <summary>
        /// WinForms timer, so its Tick runs on the UI thread and may call cargar directly.
        /// </summary>
        private Timer _debounceBuscaTimer;
        /// <summary>
        /// For example, typing three characters 100 ms apart starts only one load, 300 ms after the
        /// last key.
        /// </summary>
        private const int DEBOUNCE_BUSCA_INTERVALO_MS = 300;
        /// <summary>
        /// One value array per visible grid row, in designer column order: Col1, Col2,
        /// id_area_acesso, id_grupo_acesso, id_posto_acesso. Index i is grid row i, and this list
        /// is only changed on the UI thread.
        /// </summary>
        private readonly List<object[]> _cacheLinhasGrid = new List<object[]>();
        /// <summary>
        /// Kept in step with _cacheLinhasGrid, with the same count and index; Color.Empty means the
        /// row keeps the grid's default back colour.
        /// </summary>
        private readonly List<Color> _cacheCoresLinhas = new List<Color>();

        /// <summary>
        /// Trimmed search text captured on each keystroke and loaded when the debounce timer fires.
        /// </summary>
        private string _debounceUltimoTexto = string.Empty;
        /// <summary>
        /// Together with _virtualModoAtivo, this sends cargar to the paged async path.
        /// </summary>
        private bool _paginacaoAtiva = true;
        /// <summary>
        /// For example, 450 matching records are read at offsets 0, 200 and 400 with three page
        /// queries.
        /// </summary>
        private const int _pageSizeVirtual = 200;       // tamanho de pagina da consulta
        /// <summary>
        /// Guards the generation, the pending filter, the running flag and the closed flag, which
        /// the UI thread and the worker both read and write.
        /// </summary>
        private readonly object _lockCargaVirtual = new object();
        /// <summary>
        /// Every value the worker captures is compared with this field; any mismatch means a newer
        /// load exists and the older work is thrown away.
        /// </summary>
        private int _geracaoCargaVirtual = 0;            // nova carga (entrada/filtro) invalida a anterior
        /// <summary>
        /// Set by the UI thread when it starts a worker and cleared only by that worker, so at most
        /// one Task runs the load loop at a time.
        /// </summary>
        private bool _cargaVirtualEmAndamento = false;   // worker reusavel: no maximo 1
        /// <summary>
        /// Filter of the newest request; the worker reads it at the start of each pass.
        /// </summary>
        private string _filtroPendenteVirtual = string.Empty;
        /// <summary>
        /// Set once by FormClosed; after that no worker pass, page or progress callback does any
        /// more work.
        /// </summary>
        private bool _formEncerradoVirtual = false;

        /// <summary>
        /// Separate instance for the background thread, so worker queries never go through the
        /// object the UI thread uses for its own calls.
        /// </summary>
        private readonly classTablesMatInterno mclassMatInternoAsync = new classTablesMatInterno();

        /// <summary>
        /// Raised by dgvDatos_CellDoubleClick with the Col1 and Col2 text. A subscriber present at
        /// load also puts the form into picker mode, because RemoverBotoesGravacaoSeletor checks
        /// for one during Load; subscribe before the form is shown.
        /// </summary>
        public event Action<string, string> MaterialSelecionado;


        /// <summary>
        /// Payload of rowSelected: the text of the first and second cells of the double-clicked
        /// row.
        /// </summary>
        public class ClientSelectedEventArgs : EventArgs
        {
            public string dgvCell_0 { get; set; }
            public string dgvCell_1 { get; set; }
        }

        /// <summary>
        /// Signature of rowSelected, which dgv_CellDoubleClick raises when SendCellValuesToParent
        /// is true.
        /// </summary>
        public delegate void ClientSelectedEventHandler(object sender, ClientSelectedEventArgs e);
        public event ClientSelectedEventHandler rowSelected;

        /// <summary>
        /// When true, a double-click raises rowSelected and closes the form; when false,
        /// dgv_CellDoubleClick reads the cells and does nothing else.
        /// </summary>
        public bool SendCellValuesToParent { get; set; } = true;
        /// <summary>
        /// When false, both double-click handlers return at once, so the grid can be browsed
        /// without a selection being reported or the form closing.
        /// </summary>
        public bool ExecuteCellDoubleClick { get; set; } = true;
        /// <summary>
        /// Passed as the matrix position to every permission and row-visibility call in this form.
        /// Each of those calls also passes 1 and 1 as the column positions, which is what lets the
        /// permission cache be keyed on the area id alone.
        /// </summary>
        private const int _posicaoMatrizParteSistemaMatInterno = 5;
        /// <summary>
        /// Both double-click handlers end up subscribed: InitializeComponent attaches
        /// dgvDatos_CellDoubleClick first and this line then adds dgv_CellDoubleClick, and the grid
        /// raises them in that order.
        /// </summary>
        public frmMatInterno()
        {
            InitializeComponent();
            complexClass.aplicarCorSelecaoLinhaDataGrid(dgvDatos);
            dgvDatos.CellDoubleClick += new DataGridViewCellEventHandler(dgv_CellDoubleClick);
            mclassTblMatInterno = new classTablesMatInterno();
            elementList = new GetSetGlobal();
            vGetSetG = new List<GetSetGlobal>();
        }

        /// <summary>
        /// Same setup as the parameterless constructor, except it sets SendCellValuesToParent
        /// before the handlers are attached.
        /// </summary>
        public frmMatInterno(bool sendCellValuesToParent)
        {
            InitializeComponent();
            complexClass.aplicarCorSelecaoLinhaDataGrid(dgvDatos);
            SendCellValuesToParent = sendCellValuesToParent;
            dgvDatos.CellDoubleClick += new DataGridViewCellEventHandler(dgv_CellDoubleClick);
            mclassTblMatInterno = new classTablesMatInterno();
            elementList = new GetSetGlobal();
            vGetSetG = new List<GetSetGlobal>();
        }

        /// <summary>
        /// Read only in frmMatInterno_Load. A value above zero replaces the designer opacity of
        /// 0.95, applies the two panel properties below, and puts the form into picker mode.
        /// </summary>
        public double ChildFormOpacity { get; set; }

        /// <summary>
        /// Only applied when ChildFormOpacity is above zero; otherwise the panel keeps its designer
        /// visibility.
        /// </summary>
        public bool PanelEditVisible { get; set; }

        /// <summary>
        /// Only applied when ChildFormOpacity is above zero.
        /// </summary>
        public bool PanelToolStripVisible { get; set; }

        //_____________________________________________________________/
        private void frmMatInterno_Load(object sender, EventArgs e)
        {
            // Habilitar otimizaçőes visuais antes do primeiro preenchimento.
            AplicarOtimizacoesVisuaisDgv();
            // Must come before cargar so the VirtualMode events are wired before the grid is given
            // a RowCount.
            ConfigurarVirtualModeSeAtivo();
            // Creating the timer here means keystrokes before Load, when the timer is still null,
            // trigger an immediate load in txt_buscar_TextChanged instead.
            InicializarDebounceBusca();
            // Sinaliza o encerramento do form ao worker assincrono
            FormClosed += frmMatInterno_FormClosedF;
            // These first button states use the logged-in user's area; clicking a row later
            // replaces them with the permissions of that row's area.
            cargarBotao();
            // An empty filter loads every record. Whether the load runs on a Task or blocks the UI
            // thread depends on whether the grid's handle exists yet.
            cargar("");

            // Any positive opacity counts as the embedded or child-window case, and only then are
            // the two panel visibility properties honoured.
            if (ChildFormOpacity > 0)
            {
                Opacity = ChildFormOpacity;
                pnl_edt.Visible = PanelEditVisible;
                pnl_toolStrip.Visible = PanelToolStripVisible;
            }

            // Seletor (MaterialSelecionado assinado ou Opacity > 0): remove
            // os botőes de gravaçăo/CRUD do ToolStrip - apenas Atualizar e
            // Sair permanecem visíveis.
            RemoverBotoesGravacaoSeletor();
        }

        /// <summary>
        /// Picker mode is ChildFormOpacity above zero or a MaterialSelecionado subscriber. The
        /// buttons are taken out of toolStrip1 rather than hidden, so the Visible changes that
        /// cargarBotao and dgvDatos_CellClick make later cannot bring them back.
        /// </summary>
        private void RemoverBotoesGravacaoSeletor()
        {
            // In normal mode nothing is removed and the permission-based visibility from
            // cargarBotao stands.
            if (ChildFormOpacity <= 0 && MaterialSelecionado == null)
            {
                return;
            }

            // These are the write and CRUD buttons; tsbAtualizar and tsbSair are not in the list,
            // so they stay.
            System.Windows.Forms.ToolStripItem[] botoesRemover = new System.Windows.Forms.ToolStripItem[]
            {
                tsbAdicinar, tsbAlterar, tsbExcluir, tsbExcluirPerm,
                tsbRecuperarExcluido, tsbSalvarEnviar, tsbGuardar,
                tsbSendUpload
            };

            foreach (System.Windows.Forms.ToolStripItem botao in botoesRemover)
            {
                // The Contains check makes a second call harmless, because an item that was
                // already removed is skipped.
                if (botao != null && toolStrip1.Items.Contains(botao))
                {
                    toolStrip1.Items.Remove(botao);
                }
            }
        }

        /// <summary>
        /// Sets the initial CRUD button visibility for the logged-in user's access area, using the
        /// form's matrix position and column positions 1 and 1.
        /// </summary>
        private void cargarBotao()
        {
            int posicaoIDFomularioMatrizParteSistema = _posicaoMatrizParteSistemaMatInterno; // Matriz Parte Sistema
            int posicaoColunaLeituraPermissaoSistema = 1;       // Matriz Permissao Sistema CRS U
            int posicaoColunaLeituraPostoAcesso = 1;            // Matriz Posto Acesso

            // Global area of the logged-in user, not the area of any grid row.
            int idAreaAcesso = gv.GlobalVariables.g_IdAreaAcesso;
            // Goes through the cache, so later row clicks in the same area do not query again.
            GetSetGlobal visibilidadeBotoesCRUDSistema = ResolverPermissaoCRUDPorAreaAcesso(posicaoIDFomularioMatrizParteSistema, posicaoColunaLeituraPermissaoSistema, posicaoColunaLeituraPostoAcesso, idAreaAcesso);

            tsbAdicinar.Visible = visibilidadeBotoesCRUDSistema.visibilidadeTSBbAdicinar;
            tsbAlterar.Visible = visibilidadeBotoesCRUDSistema.visibilidadeTSBAlterar;
            tsbExcluir.Visible = visibilidadeBotoesCRUDSistema.visibilidadeTSBExcluir;
            tsbExcluirPerm.Visible = visibilidadeBotoesCRUDSistema.visibilidadeTSBExcluirPerm;
            tsbRecuperarExcluido.Visible = visibilidadeBotoesCRUDSistema.visibilidadeTSBRecuperarExcluido;
        }

        /// <summary>
        /// Returns the cached result for the area when there is one; otherwise it asks complexClass
        /// once and stores the answer. The key is only idAreaAcesso and ignores the other three
        /// arguments, which is correct only while every caller passes the same matrix and column
        /// positions (5, 1, 1); a call with other positions would get or overwrite an entry meant
        /// for those values.
        /// </summary>
        private GetSetGlobal ResolverPermissaoCRUDPorAreaAcesso(int posicaoIDFomularioMatrizParteSistema, int posicaoColunaLeituraPermissaoSistema, int posicaoColunaLeituraPostoAcesso, int idAreaAcesso)
        {
            if (_cachePermissaoCRUDPorAreaAcesso.TryGetValue(idAreaAcesso, out GetSetGlobal visibilidadeBotoesCRUDSistemaEmCache))
            {
                return visibilidadeBotoesCRUDSistemaEmCache;
            }

            // A new rules object is created only on a cache miss.
            complexClass mRegras = new complexClass();
            GetSetGlobal visibilidadeBotoesCRUDSistema = mRegras.getVisibilidadeBotoesCRUDSistema(posicaoIDFomularioMatrizParteSistema, posicaoColunaLeituraPermissaoSistema, posicaoColunaLeituraPostoAcesso, idAreaAcesso);
            _cachePermissaoCRUDPorAreaAcesso[idAreaAcesso] = visibilidadeBotoesCRUDSistema;
            return visibilidadeBotoesCRUDSistema;
        }

        /// <summary>
        /// Resolves permissions ahead of time for each distinct area in the list, so a later row
        /// click finds them already cached. A null list does nothing, and duplicate areas are
        /// resolved only once.
        /// </summary>
        private void PreaquecerCachePermissaoCRUD(List<GetSetGlobal> listaElementos)
        {
            if (listaElementos == null)
            {
                return;
            }

            int posicaoIDFomularioMatrizParteSistema = _posicaoMatrizParteSistemaMatInterno;
            int posicaoColunaLeituraPermissaoSistema = 1;
            int posicaoColunaLeituraPostoAcesso = 1;

            for (int i = 0; i < listaElementos.Count; i++)
            {
                // Every record counts here, including records the visibility rule hid from the
                // grid.
                int idAreaAcesso = listaElementos[i].mp_id_area_acesso;
                if (_cachePermissaoCRUDPorAreaAcesso.ContainsKey(idAreaAcesso))
                {
                    // Skipping cached areas keeps this at one complexClass call per distinct area;
                    // for example, 500 records spread over 3 areas cost 3 calls.
                    continue;
                }

                // The result is discarded on purpose; the call only fills the cache.
                _ = ResolverPermissaoCRUDPorAreaAcesso(posicaoIDFomularioMatrizParteSistema, posicaoColunaLeituraPermissaoSistema, posicaoColunaLeituraPostoAcesso, idAreaAcesso);
            }
        }

        /// <summary>
        /// Memoises complexClass.ObterPosicaoRanking per area for the form's lifetime. Only the
        /// non-paged cargar path uses it; the paged paths keep a per-load dictionary that the
        /// worker thread can use without touching this one.
        /// </summary>
        private int ResolverPosicaoRankingPorAreaAcesso(int idAreaAcesso)
        {
            if (_cachePosicaoRankingPorAreaAcesso.TryGetValue(idAreaAcesso, out int posicaoRankingEmCache))
            {
                return posicaoRankingEmCache;
            }

            complexClass mRegras = new complexClass();
            int posicaoRanking = mRegras.ObterPosicaoRanking(idAreaAcesso);
            _cachePosicaoRankingPorAreaAcesso[idAreaAcesso] = posicaoRanking;
            return posicaoRanking;
        }

        /// <summary>
        /// DoubleBuffered is a protected property of DataGridView, so it is set through reflection
        /// with NonPublic | Instance | SetProperty. If that fails the grid still works and only the
        /// message is written to the console.
        /// </summary>
        private void AplicarOtimizacoesVisuaisDgv()
        {
            try
            {
                typeof(DataGridView).InvokeMember(
                    "DoubleBuffered",
                    System.Reflection.BindingFlags.SetProperty | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic,
                    null,
                    dgvDatos,
                    new object[] { true });
            }
            catch (Exception erro)
            {
                Console.WriteLine("Falha ao habilitar DoubleBuffered no dgvDatos: " + erro.Message);
            }

            // Set here so virtual rows created later take the height from ROW_HEIGTH, which is 20
            // pixels unless something changes it first.
            dgvDatos.RowTemplate.Height = ROW_HEIGTH;
        }

        /// <summary>
        /// Turns on VirtualMode and wires the two value and colour events once; it is safe to call
        /// repeatedly and does nothing when _virtualModoAtivo is false.
        /// </summary>
        private void ConfigurarVirtualModeSeAtivo()
        {
            if (!_virtualModoAtivo)
            {
                return;
            }

            if (!_virtualModoEventosRegistrados)
            {
                // From here on the grid stores no cell values; each one is requested through
                // CellValueNeeded.
                dgvDatos.VirtualMode = true;
                dgvDatos.CellValueNeeded += DgvDatos_CellValueNeeded;
                dgvDatos.RowPrePaint += DgvDatos_RowPrePaint;
                _virtualModoEventosRegistrados = true;
            }
        }

        /// <summary>
        /// Empties the grid and both caches before the non-paged path rebuilds them. RowCount is
        /// set to zero first so that no grid row still points into the caches while they are being
        /// cleared.
        /// </summary>
        private void PrepararCacheGridSeAtivo()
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
        /// Adds to both lists together to keep them the same length. Leaving out the colour gives
        /// default(Color), which is Color.Empty, so RowPrePaint leaves that row's default colour.
        /// </summary>
        private void AdicionarLinhaAoCache(object[] valores, Color cor = default)
        {
            _cacheLinhasGrid.Add(valores);
            _cacheCoresLinhas.Add(cor);
        }

        /// <summary>
        /// Applies the cached colour to a row just before it is painted, because virtual rows carry
        /// no styles of their own.
        /// </summary>
        private void DgvDatos_RowPrePaint(object sender, DataGridViewRowPrePaintEventArgs e)
        {
            if (!_virtualModoAtivo)
            {
                return;
            }

            if (_cacheCoresLinhas == null)
            {
                return;
            }

            // Rows outside the cache are left alone; this can happen while RowCount and the cache
            // change between paints.
            if (e.RowIndex < 0 || e.RowIndex >= _cacheCoresLinhas.Count)
            {
                return;
            }

            Color cor = _cacheCoresLinhas[e.RowIndex];
            // Color.Empty means the visibility rule gave no colour, so the row keeps whatever
            // style it already has.
            if (cor == Color.Empty)
            {
                return;
            }

            dgvDatos.Rows[e.RowIndex].DefaultCellStyle.BackColor = cor;
        }

        /// <summary>
        /// Setting RowCount to the cache size creates the virtual rows, and Invalidate repaints
        /// rows that were already on screen so they request their new values.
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
        /// Gives the grid the value for a cell from the cache by row and column index. Because
        /// column index i reads element i of the array, the arrays built by the load paths must
        /// follow the designer column order. Any index out of range leaves e.Value unset, and the
        /// cell shows empty.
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

            object[] valores = _cacheLinhasGrid[e.RowIndex];
            if (valores == null || e.ColumnIndex < 0 || e.ColumnIndex >= valores.Length)
            {
                return;
            }

            e.Value = valores[e.ColumnIndex];
        }

        private void InicializarDebounceBusca()
        {
            // Created here but not started; txt_buscar_TextChanged starts it.
            _debounceBuscaTimer = new Timer();
            _debounceBuscaTimer.Interval = DEBOUNCE_BUSCA_INTERVALO_MS;
            _debounceBuscaTimer.Tick += DebounceBuscaTimer_Tick;
        }

        /// <summary>
        /// The timer is stopped before loading, so one pause in typing triggers exactly one load.
        /// </summary>
        private void DebounceBuscaTimer_Tick(object sender, EventArgs e)
        {
            // Without Stop, the timer would go on firing every 300 ms and reload the same text
            // again and again.
            _debounceBuscaTimer.Stop();
            // Uses the text saved at the last keystroke, not the text box, so the load matches
            // what was debounced.
            cargar(_debounceUltimoTexto);
        }

        // ---------------------------------------------------------------
        // Carga "virtual" assincrona do dgvDatos (label/placa)
        // ---------------------------------------------------------------

        // Dispara a carga assincrona por pagina. Latest-wins por geracao:
        // novo filtro/refresh incrementa a geracao e o worker vigente converge
        // para o estado final descartando paginas obsoletas.
        private void CargarPaginadoAssincrono(string filtro)
        {
            // Makes sure the VirtualMode events are wired even if this path is reached before
            // frmMatInterno_Load has run.
            ConfigurarVirtualModeSeAtivo();

            // BeginInvoke on a control needs its window handle; without one, the page callbacks
            // could not reach the UI thread, so the load runs synchronously instead.
            if (!dgvDatos.IsHandleCreated)
            {
                // Sem handle de UI ainda nao ha como despachar via BeginInvoke;
                // cai no caminho sincrono paginado (mantem a lentidao resolvida).
                CargarPaginadoSincrono(filtro);
                // The synchronous path resets and fills the grid itself, so nothing else in this
                // method is needed.
                return;
            }

            // Estado inicial da nova carga: zera grid/cache no thread de UI
            dgvDatos.RowCount = 0;
            // Clearing happens on the UI thread, the only thread that changes these caches, so no
            // lock is needed for them.
            _cacheLinhasGrid.Clear();
            _cacheCoresLinhas.Clear();
            // Progress and total are reset at once so the user sees the new load start before any
            // page arrives.
            toolStripProgressBar.Value = 0;
            toolStripLabel.Text = "0%";
            tslTotalResultado.Text = LanguageManager.T("comum_total_prefijo") + "0";

            bool disparar = false;
            // The flag reads and writes below must be atomic with respect to the worker, which
            // checks the same fields between passes and pages.
            lock (_lockCargaVirtual)
            {
                // After close, the grid is still reset but no new work is scheduled.
                if (_formEncerradoVirtual)
                {
                    return;
                }

                // The reset above and this increment both run on the UI thread before any queued
                // page callback can run. An older page therefore either lands before the reset and
                // is cleared, or arrives after it and is dropped by the generation check.
                _geracaoCargaVirtual++;
                _filtroPendenteVirtual = filtro;
                // When a worker is already running, only the generation and filter change. For
                // example, with generation 1 loading, typing twice moves it to 3 with the latest
                // filter; the worker notices 3 is not 1 after its pass and loops once more with
                // that filter.
                if (!_cargaVirtualEmAndamento)
                {
                    _cargaVirtualEmAndamento = true;
                    disparar = true;
                }
                // Se ja houver worker, ele pega o filtro atualizado na proxima volta.
            }

            if (disparar)
            {
                // Started outside the lock, so the worker's first lock cannot contend with this
                // method while it still holds it.
                Task.Run(ExecutarCargaFWorker);
            }
        }

        // Loop reusavel do worker: processa geracoes ate convergir (drenagem).
        private void ExecutarCargaFWorker()
        {
            // Runs passes until the generation it loaded is still the current one, or the form has
            // closed. Any exception ends the loop and clears the running flag, so the next load
            // can start a fresh worker.
            try
            {
                while (true)
                {
                    string filtro;
                    int geracao;
                    lock (_lockCargaVirtual)
                    {
                        // Filter and generation are read together under the lock, so a pass never
                        // pairs one request's filter with another request's generation.
                        filtro = _filtroPendenteVirtual;
                        geracao = _geracaoCargaVirtual;
                    }

                    // Runs outside the lock; it checks the generation itself and returns early
                    // when a newer load exists.
                    ProcessarCargaFCompleta(filtro, geracao);

                    lock (_lockCargaVirtual)
                    {
                        // The running flag is cleared under the same lock in which the generation
                        // is compared, so a request that comes in right after this check sees the
                        // flag false and starts its own worker.
                        if (_formEncerradoVirtual || geracao == _geracaoCargaVirtual)
                        {
                            _cargaVirtualEmAndamento = false;
                            return;
                        }
                        // Houve nova geracao durante este processamento: repete com a mais recente.
                    }
                }
            }
            catch (Exception erro)
            {
                // The progress bar is not updated here, so after a failure it stays where the last
                // successful page left it.
                Console.WriteLine("Falha na carga assincrona (Etapa F) do dgvDatos: " + erro.Message);
                // Without clearing the flag, every later CargarPaginadoAssincrono call would find
                // it still set and never start a worker again.
                lock (_lockCargaVirtual)
                {
                    _cargaVirtualEmAndamento = false;
                }
            }
        }

        /// <summary>
        /// Loads one generation page by page on the worker thread. It builds the visible rows and
        /// colours for each page and sends them to the UI, reporting progress from 5% after the
        /// count to 100% at the end. Between pages it checks the generation and the closed flag and
        /// returns as soon as either shows the load is no longer current.
        /// </summary>
        private void ProcessarCargaFCompleta(string filtro, int geracao)
        {
            // Per-load ranking cache owned by this thread; the form-level dictionary is only used
            // on the UI thread.
            Dictionary<int, int> cachePosicaoRankingLocal = new Dictionary<int, int>();
            complexClass mRegras = new complexClass();

            // A request may already be out of date by the time the worker picks it up; this avoids
            // even the count query in that case.
            lock (_lockCargaVirtual)
            {
                if (_formEncerradoVirtual || geracao != _geracaoCargaVirtual)
                {
                    return;
                }
            }

            // The count fixes how many records the loop expects; it ends early if a page comes
            // back empty.
            int totalRegistros = mclassMatInternoAsync.consultaTotal(filtro);
            AtualizarProgressoCargaVirtual(5, geracao);

            int offset = 0;
            int visibilidadeIndex = 0;

            // With a count of zero the loop never runs and progress jumps from 5% to 100%.
            while (offset < totalRegistros)
            {
                // Checked before every page query, so a new search stops this load within one page
                // of work.
                lock (_lockCargaVirtual)
                {
                    if (_formEncerradoVirtual || geracao != _geracaoCargaVirtual)
                    {
                        return;
                    }
                }

                List<GetSetGlobal> paginaLocal = mclassMatInternoAsync.consultaPaginada(filtro, _pageSizeVirtual, offset);
                // An empty or null page ends the load even if fewer records than the count have
                // arrived, for example when rows are deleted while the load runs.
                if (paginaLocal == null || paginaLocal.Count == 0)
                {
                    break;
                }

                // Pages take up the range from 5% to 95% in proportion to records read. Example:
                // with 1000 records, offset 200 and a page of 200, the base is 5 + 90·200/1000 =
                // 23 and the page share is 18, so progress shows 26 now (23 + 3.6, truncated) and
                // 41 once the page is handed to the UI. Math.Max keeps the division valid if the
                // count is zero.
                double progessoBase = 5d + (90d * offset) / Math.Max(1, totalRegistros);
                double contribuicaoPipeline = (90d * paginaLocal.Count) / Math.Max(1, totalRegistros);
                AtualizarProgressoCargaVirtual((int)(progessoBase + contribuicaoPipeline * 0.2), geracao);

                List<object[]> linhasPagina = new List<object[]>();
                List<Color> coresPagina = new List<Color>();
                List<int> areasPagina = new List<int>();

                for (int i = 0; i < paginaLocal.Count; i++)
                {
                    GetSetGlobal mElemento = paginaLocal[i];
                    // Position among all fetched records, hidden ones included; the visibility
                    // rule receives it as the style index.
                    int indexEstilo = offset + i;

                    int idAreaAcesso = mElemento.mp_id_area_acesso;
                    // Looks up each area's ranking once per load, so a page with many rows from
                    // the same area makes one call.
                    if (!cachePosicaoRankingLocal.TryGetValue(idAreaAcesso, out int posicaoRanking))
                    {
                        posicaoRanking = mRegras.ObterPosicaoRanking(idAreaAcesso);
                        cachePosicaoRankingLocal[idAreaAcesso] = posicaoRanking;
                    }

                    int excluir = mElemento.fprod_excluir;
                    int ativo = mElemento.fprod_ativo;
                    // Number of rows kept so far across all pages of this load, the same value the
                    // non-paged path gets from the cache count.
                    int visibilidadeIndexAtual = visibilidadeIndex;

                    // Mesma logica recalculada do caminho sincrono para paridade visual.
                    GetSetGlobal statusLinha = mRegras.getVisibilidadeLinhaDataGrid(
                        indexEstilo, posicaoRanking, excluir, ativo, visibilidadeIndexAtual, _posicaoMatrizParteSistemaMatInterno);

                    // Only rows the rule marks with 1 reach the grid; all other rows are skipped,
                    // but they still advance indexEstilo.
                    if (statusLinha.visibilidadeLinhaDataGrid == 1)
                    {
                        // Valores na ordem das colunas do dgvDatos
                       object[] valoresColunaFilhos = new object[]
                        {
                            mElemento.id_material_produto_fabricante,
                            mElemento.mp_nome,
                            mElemento.mp_id_area_acesso,
                            mElemento.mp_id_grupo_acesso,
                            mElemento.mp_id_posto_acesso
                        };

                        // The three lists grow together, so index j in each describes the same
                        // row.
                        linhasPagina.Add(valoresColunaFilhos);
                        coresPagina.Add(statusLinha.statusLinhaColor);
                        areasPagina.Add(mElemento.mp_id_area_acesso);
                        // Counts only kept rows, so the next row's visibility index is the grid
                        // position it would take.
                        visibilidadeIndex++;
                    }
                }

                // Aplica a pagina no grid no thread de UI mantendo a geracao capturada.
                AplicarPaginaFNaUI(linhasPagina, coresPagina, areasPagina, geracao);

                AtualizarProgressoCargaVirtual((int)(progessoBase + contribuicaoPipeline), geracao);

                // Advances by the records actually returned, not by the page size, so a short page
                // is not skipped past.
                offset += paginaLocal.Count;
            }

            // Sent even after an early break, so a finished load always reads 100%.
            AtualizarProgressoCargaVirtual(100, geracao);
        }

        /// <summary>
        /// Queues a page onto the UI thread without waiting, so the worker can fetch the next page
        /// while this one is applied. If the grid has no handle or is disposed, the page is
        /// dropped.
        /// </summary>
        private void AplicarPaginaFNaUI(List<object[]> linhas, List<Color> cores, List<int> areas, int geracao)
        {
            if (!dgvDatos.IsHandleCreated || dgvDatos.IsDisposed)
            {
                return;
            }

            try
            {
                // BeginInvoke returns at once; the lambda runs later on the UI thread, which is
                // why it checks the generation again.
                dgvDatos.BeginInvoke((Action)(() =>
                {
                    lock (_lockCargaVirtual)
                    {
                        // For example, a page of generation 2 that is still queued when the user
                        // types (generation 3, grid reset) is dropped here, so it is never mixed
                        // into the new results.
                        if (_formEncerradoVirtual || geracao != _geracaoCargaVirtual)
                        {
                            return; // pagina obsoleta: carga mais recente vence
                        }
                    }

                    // First row index of this page in the grid, used to limit the repaint to the
                    // new rows.
                    int indiceInicial = _cacheLinhasGrid.Count;
                    _cacheLinhasGrid.AddRange(linhas);
                    _cacheCoresLinhas.AddRange(cores);
                    // Growing RowCount creates virtual rows that fetch their values from the cache
                    // through CellValueNeeded.
                    dgvDatos.RowCount = _cacheLinhasGrid.Count;
                    // Incremental (sem Invalidate total): apenas o lote recem-carregado
                    // e repintado, mantendo as paginas anteriores intactas e evitando o
                    // flicker de repintar o grid inteiro a cada chunk de scroll.
                    for (int r = indiceInicial; r < _cacheLinhasGrid.Count && r < dgvDatos.RowCount; r++)
                    {
                        // Only indices at or above indiceInicial reach here, so this check never
                        // excludes a row.
                        if (r >= 0)
                        {
                            dgvDatos.InvalidateRow(r);
                        }
                    }
                    // Shows the running count of visible rows loaded so far, not the database
                    // total.
                    tslTotalResultado.Text = LanguageManager.T("comum_total_prefijo") + _cacheLinhasGrid.Count.ToString();

                    // Pre-aquece apenas as areas do lote (evita percorrer todas as paginas)
                    for (int i = 0; i < areas.Count; i++)
                    {
                        // Runs on the UI thread inside the callback, which keeps the permission
                        // dictionary single-threaded.
                        int idAreaAcesso = areas[i];
                        if (!_cachePermissaoCRUDPorAreaAcesso.ContainsKey(idAreaAcesso))
                        {
                            // Uses the same fixed arguments 5, 1, 1 as every other caller, which
                            // keeps the area-only cache key correct.
                            _ = ResolverPermissaoCRUDPorAreaAcesso(_posicaoMatrizParteSistemaMatInterno, 1, 1, idAreaAcesso);
                        }
                    }
                }));
            }
            catch (ObjectDisposedException erro)
            {
                // BeginInvoke can throw if the grid is disposed after the handle check above; the
                // page is then discarded.
                Console.WriteLine("Apply de pagina (Etapa F) ignorado (objeto descartado): " + erro.Message);
            }
            catch (InvalidOperationException erro)
            {
                // Thrown when the handle is destroyed between the check and BeginInvoke; the page
                // is discarded.
                Console.WriteLine("Apply de pagina (Etapa F) ignorado (UI indisponivel): " + erro.Message);
            }
        }

        /// <summary>
        /// Blocking version of the paged load, used when the grid has no handle yet. It uses the
        /// same page loop, visibility rule and value order as the async path, but runs on the UI
        /// thread, has no generation checks, and warms the permission cache for each visible row as
        /// it goes.
        /// </summary>
        private void CargarPaginadoSincrono(string filtro)
        {
            // The same reset as the async path, done here because this method can be entered
            // directly from CargarPaginadoAssincrono.
            dgvDatos.RowCount = 0;
            _cacheLinhasGrid.Clear();
            _cacheCoresLinhas.Clear();

            Dictionary<int, int> cachePosicaoRankingLocal = new Dictionary<int, int>();
            complexClass mRegras = new complexClass();

            // Uses the UI-thread table instance, because this whole method runs on the UI thread.
            int totalRegistros = mclassTblMatInterno.consultaTotal(filtro);
            int offset = 0;
            int visibilidadeIndex = 0;

            while (offset < totalRegistros)
            {
                List<GetSetGlobal> paginaLocal = mclassTblMatInterno.consultaPaginada(filtro, _pageSizeVirtual, offset);
                if (paginaLocal == null || paginaLocal.Count == 0)
                {
                    // An empty page ends the loop early, as in the async path.
                    break;
                }

                for (int i = 0; i < paginaLocal.Count; i++)
                {
                    GetSetGlobal mElemento = paginaLocal[i];
                    // Position among all fetched records, hidden ones included, for the rule's
                    // style index.
                    int indexEstilo = offset + i;

                    // Reaproveita ranking por area na carga
                    int idAreaAcesso = mElemento.mp_id_area_acesso;
                    if (!cachePosicaoRankingLocal.TryGetValue(idAreaAcesso, out int posicaoRanking))
                    {
                        posicaoRanking = mRegras.ObterPosicaoRanking(idAreaAcesso);
                        cachePosicaoRankingLocal[idAreaAcesso] = posicaoRanking;
                    }

                    int excluir = mElemento.fprod_excluir;
                    int ativo = mElemento.fprod_ativo;
                    int visibilidadeIndexAtual = visibilidadeIndex;

                    // Regra de visibilidade herdada - mesma logica/parametros do caminho legado
                    GetSetGlobal statusLinha = mRegras.getVisibilidadeLinhaDataGrid(
                        indexEstilo, posicaoRanking, excluir, ativo, visibilidadeIndexAtual, _posicaoMatrizParteSistemaMatInterno);

                    // Only rows marked 1 are cached; hidden rows still advance offset and
                    // indexEstilo.
                    if (statusLinha.visibilidadeLinhaDataGrid == 1)
                    {
                        object[] valoresColunaFilhos = new object[]
                        {
                            mElemento.id_material_produto_fabricante,
                            mElemento.mp_nome,
                            mElemento.mp_id_area_acesso,
                            mElemento.mp_id_grupo_acesso,
                            mElemento.mp_id_posto_acesso
                        };

                        // Goes straight into the form caches; the grid sees the rows only when
                        // RowCount is set after the loop.
                        _cacheLinhasGrid.Add(valoresColunaFilhos);
                        _cacheCoresLinhas.Add(statusLinha.statusLinhaColor);

                        if (!_cachePermissaoCRUDPorAreaAcesso.ContainsKey(mElemento.mp_id_area_acesso))
                        {
                            // The result is discarded; the call only warms the cache for a later
                            // row click.
                            _ = ResolverPermissaoCRUDPorAreaAcesso(_posicaoMatrizParteSistemaMatInterno, 1, 1, mElemento.mp_id_area_acesso);
                        }

                        visibilidadeIndex++;
                    }
                }

                offset += paginaLocal.Count;
            }

            // The grid is sized once at the end, so nothing is shown until every page has been
            // read.
            dgvDatos.RowCount = _cacheLinhasGrid.Count;
            dgvDatos.Invalidate();
            // Progress jumps straight to 100% because the UI thread was busy throughout and could
            // not paint earlier values.
            toolStripProgressBar.Value = 100;
            toolStripLabel.Text = "100%";
            tslTotalResultado.Text = LanguageManager.T("comum_total_prefijo") + _cacheLinhasGrid.Count.ToString();
        }

        /// <summary>
        /// Clamps the percentage to 0..100 and posts it to the UI thread, where it is ignored if a
        /// newer load or the form's closing has made it stale. For example, a computed 104 shows as
        /// 100 and -3 as 0. ToolStripProgressBar.Value throws outside its range, which the clamp
        /// prevents.
        /// </summary>
        private void AtualizarProgressoCargaVirtual(int percentual, int geracao)
        {
            if (percentual < 0)
            {
                percentual = 0;
            }
            if (percentual > 100)
            {
                percentual = 100;
            }

            // Checks the form rather than the grid; without a handle, BeginInvoke could not run,
            // so the update is skipped.
            if (!this.IsHandleCreated || this.IsDisposed)
            {
                return;
            }

            try
            {
                this.BeginInvoke((Action)(() =>
                {
                    lock (_lockCargaVirtual)
                    {
                        // Stops a slow older load from writing its percentage over a newer load's
                        // progress.
                        if (_formEncerradoVirtual || geracao != _geracaoCargaVirtual)
                        {
                            return;
                        }
                    }
                    // Skips the assignment when the value is unchanged, avoiding a repaint.
                    if (toolStripProgressBar.Value != percentual)
                    {
                        toolStripProgressBar.Value = percentual;
                    }
                    toolStripLabel.Text = percentual.ToString() + "%";
                }));
            }
            catch (ObjectDisposedException)
            {
                // Janela fechando: progresso desnecessario
            }
            catch (InvalidOperationException)
            {
                // Handle indisponivel durante disposal: progresso desnecessario
            }
        }

        /// <summary>
        /// Runs on the UI thread when the form closes. A worker that is running sees the flag at
        /// its next check and stops; already queued callbacks return without touching the controls.
        /// </summary>
        private void frmMatInterno_FormClosedF(object sender, FormClosedEventArgs e)
        {
            lock (_lockCargaVirtual)
            {
                _formEncerradoVirtual = true; // worker em andamento aborta e nao agenda trabalho
            }
        }

        //_____________________________________________________________/
        // Passing information for another form
        private void dgv_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // Lets a host open the list for browsing only, with no selection.
            if (!ExecuteCellDoubleClick)
            {
                // not intended for new window click event
                return;
            }

            // A header double-click gives RowIndex -1 and is ignored.
            if (e.RowIndex >= 0) // Check if the row index is not out of bounds
            {
                // In VirtualMode, Value comes from CellValueNeeded and so from the row's cache
                // array.
                string dgvCell_0 = dgvDatos.Rows[e.RowIndex].Cells[0].Value.ToString();
                string dgvCell_1 = dgvDatos.Rows[e.RowIndex].Cells[1].Value.ToString();

                // When this is false the cell values are read but not used, and the form stays
                // open.
                if (SendCellValuesToParent)
                {
                    // Send data to parent form from visible Grid field
                    OnClientSelected(new ClientSelectedEventArgs
                    {
                        dgvCell_0 = dgvCell_0,
                        dgvCell_1 = dgvCell_1
                    });

                    // Closes after raising the event, so subscribers run while the form and its
                    // grid still exist.
                    Close();
                }
            }
        }

        /// <summary>
        /// Raises rowSelected only when a handler is attached; subclasses can override this to
        /// change how the selection is delivered.
        /// </summary>
        protected virtual void OnClientSelected(ClientSelectedEventArgs e)
        {
            rowSelected?.Invoke(this, e);
        }
        //_____________________________________________________________/
        private void cargar(string filtro = "")
        {
            // Both flags start true and nothing in this class sets either to false, so the code
            // after this block runs only if one of them is changed.
            if (_virtualModoAtivo && _paginacaoAtiva)
            {
                CargarPaginadoAssincrono(filtro);
                return;
            }

            int excluir;
            int ativo;
            int indexEstilo;
            // The virtual path empties the caches; the non-virtual path removes real rows.
            if (_virtualModoAtivo)
            {
                PrepararCacheGridSeAtivo();
            }
            else
            {
                dgvDatos.Rows.Clear();
            }
            // Repaints the now-empty grid before the query, which may take time.
            dgvDatos.Refresh();
            vGetSetG.Clear();
            // Loads every matching record in one query rather than in pages.
            vGetSetG = mclassTblMatInterno.consulta(filtro);
            bool statusLinhaVerificacaoVisivel = false;
            complexClass visibilidadeLinhasGrid = new complexClass();
            // Setting the template height on each pass affects only rows created afterwards.
            for (int i = 0; i < vGetSetG.Count(); i++)
            {
                dgvDatos.RowTemplate.Height = ROW_HEIGTH;
                int idAreaAcesso = vGetSetG[i].mp_id_area_acesso;
                // Uses the form-level ranking cache, because this path runs entirely on the UI
                // thread.
                int posicaoRanking = ResolverPosicaoRankingPorAreaAcesso(idAreaAcesso);
                GetSetGlobal mElemento = vGetSetG[i];
                excluir = vGetSetG[i].fprod_excluir;
                ativo = vGetSetG[i].fprod_ativo;
                // Style index is the position in the full result, hidden records included.
                indexEstilo = i;
                // Rows already shown, so the rule receives the grid position this row would take.
                int visibilidadeIndexAnterior = _virtualModoAtivo ? _cacheLinhasGrid.Count : dgvDatos.Rows.Count;
                GetSetGlobal statusLinha = visibilidadeLinhasGrid.getVisibilidadeLinhaDataGrid(indexEstilo, posicaoRanking, excluir, ativo, visibilidadeIndexAnterior, _posicaoMatrizParteSistemaMatInterno);
                // Only rows marked 1 are shown.
                statusLinhaVerificacaoVisivel = statusLinha.visibilidadeLinhaDataGrid == 1;
                if (statusLinhaVerificacaoVisivel)
                {
                    if (_virtualModoAtivo)
                    {
                        object[] valoresColunaFilhos = new object[]
                        {
                            mElemento.id_material_produto_fabricante,
                            mElemento.mp_nome,
                            mElemento.mp_id_area_acesso,
                            mElemento.mp_id_grupo_acesso,
                            mElemento.mp_id_posto_acesso
                        };

                        // Keeps the value order Col1 to id_posto_acesso that CellValueNeeded
                        // expects.
                        AdicionarLinhaAoCache(valoresColunaFilhos, statusLinha.statusLinhaColor);
                    }
                    else
                    {
                        mclassTblMatInterno.AdicionarLinhaAoDataGridView(dgvDatos, mElemento);
                        // The row was just appended, so Count - 1 is its index.
                        dgvDatos.Rows[dgvDatos.Rows.Count - 1].DefaultCellStyle.BackColor = statusLinha.statusLinhaColor;
                    }
                }
            }

            // Creates the virtual rows once, after the loop.
            AplicarCacheNoGridSeAtivo();
            // Warms permissions for every fetched record, including rows the rule hid.
            PreaquecerCachePermissaoCRUD(vGetSetG);
        }
        //_____________________________________________________________/
        private void txt_buscar_TextChanged(object sender, EventArgs e)
        {
            // Leading and trailing spaces are dropped, so "  steel " searches for "steel"; a box
            // that holds only spaces loads everything.
            _debounceUltimoTexto = txt_buscar.Text.Trim();

            // Before Load creates the timer, each change loads straight away.
            if (_debounceBuscaTimer == null)
            {
                cargar(_debounceUltimoTexto);
                return;
            }

            // Stop followed by Start restarts the 300 ms interval, so the load waits until typing
            // pauses.
            _debounceBuscaTimer.Stop();
            _debounceBuscaTimer.Start();
        }
        //_____________________________________________________________/
        private void dgvDatos_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // Same fixed positions as cargarBotao, which keeps the area-only permission cache key
            // valid.
            int posicaoIDFomularioMatrizParteSistema = _posicaoMatrizParteSistemaMatInterno; // Matriz Parte Sistema
            int posicaoColunaLeituraPermissaoSistema = 1;       // Matriz Permissao Sistema CRS U
            int posicaoColunaLeituraPostoAcesso = 1;            // Matriz Posto Acesso

            // Clicking a header (RowIndex -1) leaves the edit boxes and buttons unchanged.
            if (e.RowIndex >= 0)
            {
                DataGridViewRow linha = dgvDatos.Rows[e.RowIndex];

                // Convert.ToString turns a null cell into an empty string, so these assignments
                // never throw.
                txt_Id.Text = Convert.ToString(linha.Cells["Col1"].Value);
                txt_Descricao.Text = Convert.ToString(linha.Cells["Col2"].Value);

                // Reads the area column by name; a null value converts to 0, which is then
                // resolved and cached like any other area.
                int idAreaAcesso = Convert.ToInt32(linha.Cells["id_area_acesso"].Value);
                GetSetGlobal visibilidadeBotoesCRUDSistema = ResolverPermissaoCRUDPorAreaAcesso(posicaoIDFomularioMatrizParteSistema, posicaoColunaLeituraPermissaoSistema, posicaoColunaLeituraPostoAcesso, idAreaAcesso);

                // These replace the load-time visibility based on the user's area with the
                // permissions for the clicked row's area; in picker mode the buttons have already
                // been removed from the strip, so this has no visible effect.
                tsbAdicinar.Visible = visibilidadeBotoesCRUDSistema.visibilidadeTSBbAdicinar;
                tsbAlterar.Visible = visibilidadeBotoesCRUDSistema.visibilidadeTSBAlterar;
                tsbExcluir.Visible = visibilidadeBotoesCRUDSistema.visibilidadeTSBExcluir;
                tsbExcluirPerm.Visible = visibilidadeBotoesCRUDSistema.visibilidadeTSBExcluirPerm;
                tsbRecuperarExcluido.Visible = visibilidadeBotoesCRUDSistema.visibilidadeTSBRecuperarExcluido;
            }
        }

        //_____________________________________________________________/
        private void tsbAdicinar_Click(object sender, EventArgs e)
        {
            // Only the description is required; the id may be empty for a new record.
            if (!validaDados())
            {
                return;
            }

            // Button2 makes No the default, so pressing Enter does not add by accident.
            if (MessageBox.Show(LanguageManager.T("mb_19dbfdaab8"), LanguageManager.T(""), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                // Copies the edit boxes into elementList; an empty id box gives id 0.
                cargarDatos();
                // Chamada da classe nova
                complexClass mRegras = new complexClass();

                // VERIFICAÇĂO DE DUPLICADOS
                // Verifica se já existe um material com o (mesmo identificador) para esta empresa.
                var condicoes = new List<System.Tuple<string, string, string>>
                {
                    Tuple.Create("mp_nome", "=", elementList.mp_nome),
                    Tuple.Create("mp_fk_id_empresa", "=", gv.GlobalVariables.id_empresaUsuarioLogado.ToString()),
                };
                
                // Executa a verificaçăo exata e a levenshtein
                bool registroExisteLev = mRegras.fa_EntidadeExiste("material_produto_fabricante", condicoes);
                bool registroIgualLev = mRegras.fa_EntidadeExisteTesteLevenshtein("material_produto_fabricante", condicoes);

                if (!registroExisteLev && !registroIgualLev)
                {
                    // On success the grid reloads without a filter, even if the search box still
                    // holds text, and the edit boxes are cleared.
                    if (mclassTblMatInterno.agregar(elementList))
                    {
                        cargar(string.Empty);
                        limparDatos();
                    }
                    else
                    {
                        MessageBox.Show(LanguageManager.T(""), gv
                            .GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    }
                    // Returns whether the add succeeded or failed, so the duplicate message below
                    // is shown only when a match was found.
                    return;
                }

                // DUPLICADO ENCONTRADO
                MessageBox.Show(LanguageManager.T(""), gv
                    .GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }
        //_____________________________________________________________/
        private void cargarDatos()
        {
            // txt_Id is read-only and is filled only from Col1 by a row click, so it holds the id
            // the grid showed, or nothing; an empty box becomes id 0. Only the id and name are
            // copied; other elementList fields keep whatever values they already had.
            if (txt_Id.Text.Trim() != "")
            {
                // Int32.Parse throws FormatException on text that is not an integer.
                elementList.id_material_produto_fabricante = Int32.Parse(txt_Id.Text.Trim());
            }
            else
            {
                elementList.id_material_produto_fabricante = 0;
            }
            // The name is trimmed, and that same trimmed value is what the duplicate checks
            // compare.
            elementList.mp_nome = txt_Descricao.Text.Trim();
        }
        //_____________________________________________________________/
        private void limparDatos()
        {
            // Clears both edit boxes after a successful write, so the next action does not reuse
            // the previous selection.
            txt_Id.Text = "";
            txt_Descricao.Text = "";
        }
        //_____________________________________________________________/
        private void tsbAtualizar_Click(object sender, EventArgs e)
        {
            // Reloads straight away with the current search text, without waiting for the debounce
            // timer.
            cargar(txt_buscar.Text.Trim());
        }
        //_____________________________________________________________/
        private void tsbSair_Click(object sender, EventArgs e)
        {
            // Closing raises FormClosed, which stops any background load.
            Close();
        }
        //_____________________________________________________________/
        private void tsbClearUpload_Click(object sender, EventArgs e)
        {
            // Clears the same two boxes as limparDatos; it does not reload the grid.
            txt_Id.Text = "";
            txt_Descricao.Text = "";
        }
        //_____________________________________________________________/
        private void tsbAlterar_Click(object sender, EventArgs e)
        {
            // As with adding, only the description is required.
            if (!validaDados())
            {
                return;
            }

            if (MessageBox.Show(LanguageManager.T("mb_6682612c56"), LanguageManager.T(""), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                // Loads the selected id and the edited name into elementList before the checks.
                cargarDatos();
                // Chamada da classe nova
                complexClass mRegras = new complexClass();

                // VERIFICAÇĂO DE DUPLICADOS
                var condicoes = new List<System.Tuple<string, string, string>>
                {
                    Tuple.Create("mp_nome", "=", elementList.mp_nome),
                    Tuple.Create("id_material_produto_fabricante", "!=", elementList.id_material_produto_fabricante.ToString()),
                    Tuple.Create("mp_fk_id_empresa", "=", gv.GlobalVariables.id_empresaUsuarioLogado.ToString()),
                };

                // Verifica duplicado exato, ignorando o próprio registro
                bool registroExisteLev = mRegras.fa_EntidadeExiste("material_produto_fabricante", condicoes);

                // executa a verificaçăo levenshtein
                bool registroIgualLev = mRegras.fa_EntidadeExisteTesteLevenshtein("material_produto_fabricante", condicoes);

                // The update is sent only when neither check finds another record.
                if (!registroExisteLev && !registroIgualLev)
                {
                    // On success the grid reloads without a filter and the edit boxes are cleared.
                    if (mclassTblMatInterno.alterar(elementList))
                    {
                        cargar(string.Empty);
                        limparDatos();
                    }
                    else
                    {
                        MessageBox.Show(LanguageManager.T(""), gv
                            .GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    }
                    // Returns after either outcome of the update, so the duplicate message only
                    // follows a found match.
                    return;
                }

                // DUPLICADO ENCONTRADO
                MessageBox.Show(LanguageManager.T(""), gv
                    .GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }
        //_____________________________________________________________/
        private void tsbExcluir_Click(object sender, EventArgs e)
        {
            // Requires a description; the id comes from txt_Id and is 0 when no row has been
            // clicked.
            if (!validaDados())
            {
                return;
            }

            // Button2 makes No the default answer.
            if (MessageBox.Show(LanguageManager.T(""), gv
                .GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                cargarDatos();
                // Reloads and clears only when the table class reports success.
                if (mclassTblMatInterno.excluir(elementList))
                {
                    cargar(string.Empty);
                    limparDatos();
                }
                else
                {
                    MessageBox.Show(LanguageManager.T(""), gv
                        .GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
            }
        }
        //_____________________________________________________________/
        private void tsbRecuperarExcluido_Click(object sender, EventArgs e)
        {
            // Restoring needs an id, which comes only from clicking a grid row.
            if (txt_Id.Text.Trim() == "")
            {
                MessageBox.Show(LanguageManager.T("mb_11286bc617"), gv
                    .GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }

            cargarDatos();
            int idMatInterno = elementList.id_material_produto_fabricante;
            // Reads the record again from the database by id, so the checks below use its current
            // stored state rather than what the grid showed.
            GetSetGlobal mEntidade = mclassTblMatInterno.consultarMatInternoPorId(idMatInterno);
            if (mEntidade == null)
            {
                MessageBox.Show(LanguageManager.T("mb_81793b09cf"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }
            // Only records with fprod_excluir equal to 1 can be restored; any other value stops
            // here.
            if (mEntidade.fprod_excluir != 1)
            {
                MessageBox.Show(LanguageManager.T(""), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }

            // When no active record uses the same name, the user confirms and the record is
            // restored as it is.
            if (!mclassTblMatInterno.fa_VerificaDuplicadoMatInternoAtivo(idMatInterno, mEntidade.mp_nome))
            {
                if (MessageBox.Show(LanguageManager.T("mb_a324da4876"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                {
                    return;
                }

                if (mclassTblMatInterno.recuperarExcluidoMatInterno(idMatInterno))
                {
                    cargar(string.Empty);
                    limparDatos();
                }
                else
                {
                    MessageBox.Show(LanguageManager.T("mb_81793b09cf"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
                return;
            }

            // The name is already taken by an active record, so three choices are offered: Yes
            // renames and restores, No deletes permanently, and Cancel (the default, Button3) does
            // nothing.
            DialogResult duplicadoRecuperar = MessageBox.Show(LanguageManager.T("mb_a0578b28ae") + mEntidade.mp_nome + "'." + "\n" +
                    LanguageManager.T("") +
                    LanguageManager.T("") +
                    LanguageManager.T("") +
                    LanguageManager.T(""),
                    gv.GlobalVariables.g_TextoGeralMensagem,
                    MessageBoxButtons.YesNoCancel,
                    MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button3);

            if (duplicadoRecuperar == DialogResult.Yes)
            {
                RenomearERecuperarMatInterno(idMatInterno, mEntidade.mp_nome);
            }
            else if (duplicadoRecuperar == DialogResult.No)
            {
                ExcluirPermanenteMatInternoRecuperacaoBloqueada(idMatInterno);
            }
        }

        /// <summary>
        /// Keeps asking for a new name until one is not used by an active record, then restores the
        /// record under that name. The input is trimmed and upper-cased, and an empty answer, which
        /// includes the dialog's Cancel, leaves without changing anything.
        /// </summary>
        private void RenomearERecuperarMatInterno(int idMatInterno, string nomeAtual)
        {
            string novoNome;
            while (true)
            {
                // The box starts with the current name, so the user can edit it rather than retype
                // it.
                novoNome = Microsoft.VisualBasic.Interaction.InputBox(LanguageManager.T("mb_e80cf7991e"), gv.GlobalVariables.g_TextoGeralMensagem, nomeAtual).Trim().ToUpper();
                if (novoNome == "")
                {
                    return;
                }

                // The duplicate check excludes this record's own id, so only other active records
                // block a name.
                if (!mclassTblMatInterno.fa_VerificaDuplicadoMatInternoAtivo(idMatInterno, novoNome))
                {
                    break;
                }

                MessageBox.Show(LanguageManager.T("") + novoNome + LanguageManager.T(""), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }

            // Restores and renames in one call on the table class.
            if (mclassTblMatInterno.recuperarExcluidoComNovoNomeMatInterno(idMatInterno, novoNome))
            {
                cargar(string.Empty);
                limparDatos();
            }
            else
            {
                MessageBox.Show(LanguageManager.T("mb_81793b09cf"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// Asks for confirmation, then deletes permanently through the same link-guarded call that
        /// tsbExcluirPerm uses; the grid reloads only when the status is Sucesso.
        /// </summary>
        private void ExcluirPermanenteMatInternoRecuperacaoBloqueada(int idMatInterno)
        {
            if (MessageBox.Show(LanguageManager.T(""), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
            {
                return;
            }

            // Passes _mapaVinculosInternosMaterial so the deletion is refused while any listed
            // table still references this id.
            if (new complexClass().excluirPermanenteComGuardaVinculos("material_produto_fabricante", "id_material_produto_fabricante", idMatInterno, _mapaVinculosInternosMaterial).Status == StatusExclusaoPermanente.Sucesso)
            {
                cargar(string.Empty);
                limparDatos();
            }
            else
            {
                MessageBox.Show(LanguageManager.T(""), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }
        //_____________________________________________________________/
        // validando nos evento click
        private bool validaDados()
        {
            // Only the description is checked; the id and the record's state are left to each
            // action.
            if (txt_Descricao.Text.Trim() == "")
            {
                MessageBox.Show(LanguageManager.T(""));
                return false;
            }
            return true;
        }



        /// <summary>
        /// Checks links in two steps: a first query lists any blocking links to the user, and the
        /// delete call checks again when it writes, so links created after the first check still
        /// block the deletion.
        /// </summary>
        private void tsbExcluirPerm_Click(object sender, EventArgs e)
        {
            // Validaçăo de descriçăo obrigatória — consistente com tsbExcluir_Click.
            // Previne EXCLUIR PERMANENTE de registro sem descriçăo (txt_Descricao vazio).
            if (!validaDados())
            {
                return;
            }

            // Garante que elementList esteja populado com o ID do registro selecionado antes
            // da verificaçăo de vínculos (mesmo padrăo usado em tsbExcluir_Click e tsbRecuperarExcluido_Click).
            cargarDatos();

            // Status != Sucesso bloqueia a exclusăo por falta de confiança na verificaçăo.
            ResultadoConsultaVinculos resultadoVinculos = new complexClass()
                .consultarVinculosInternos(_mapaVinculosInternosMaterial, elementList.id_material_produto_fabricante);

            // Any status other than Sucesso, including a failed query, blocks the deletion.
            if (resultadoVinculos.Status != StatusConsultaVinculos.Sucesso)
            {
                MessageBox.Show(LanguageManager.T("mensagem_erro_consultar_vinculos"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // Shows every blocking link, formatted by complexClass, and stops.
            if (resultadoVinculos.Vinculos.Count > 0)
            {
                MessageBox.Show(LanguageManager.T("Mensagemexcluirmatinterno") + LanguageManager.T("mensagem_vinculos_impedem_exclusao") + complexClass.FormatarListaVinculos(resultadoVinculos.Vinculos), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // Button2 makes No the default answer.
            if (MessageBox.Show(LanguageManager.T("mensagem_confirmacao_exclusao_permanente"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                // Exclusăo com nova verificaçăo de vínculos no momento da gravaçăo.
                ResultadoExclusaoPermanente exclusao = new complexClass().excluirPermanenteComGuardaVinculos("material_produto_fabricante", "id_material_produto_fabricante", elementList.id_material_produto_fabricante, _mapaVinculosInternosMaterial);
                // On success the grid reloads without a filter and the edit boxes are cleared.
                if (exclusao.Status == StatusExclusaoPermanente.Sucesso)
                {
                    cargar(string.Empty);
                    limparDatos();
                    return;
                }

                // Links found during the delete itself; the list is shown when there is one,
                // otherwise a generic message.
                if (exclusao.Status == StatusExclusaoPermanente.BloqueadoPorVinculos)
                {
                    MessageBox.Show(exclusao.Vinculos.Count > 0 ? LanguageManager.T("mb_7110f0372c") + complexClass.FormatarListaVinculos(exclusao.Vinculos) : LanguageManager.T("mensagem_vinculos_impedem_exclusao"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                // The check made during the delete failed, so nothing was removed.
                if (exclusao.Status == StatusExclusaoPermanente.FalhaVerificacao)
                {
                    MessageBox.Show(LanguageManager.T("mensagem_verificacao_vinculos_falhou"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                // Any other status is reported as a general deletion error.
                MessageBox.Show(LanguageManager.T("mensagem_erro_excluir_permanente"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// Picker handler: reads Col1 and Col2 by column name, raises MaterialSelecionado and
        /// always closes, whether or not anyone subscribed. It runs before dgv_CellDoubleClick,
        /// because InitializeComponent subscribed it first.
        /// </summary>
        private void dgvDatos_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (!ExecuteCellDoubleClick)
            {
                return;
            }

            if (e.RowIndex >= 0) // Check if the row index is not out of bounds
            {
                // Reads through the VirtualMode cache, as every other cell read in this form does.
                string idMaterial = dgvDatos.Rows[e.RowIndex].Cells["Col1"].Value.ToString();
                string descricaoMaterial = dgvDatos.Rows[e.RowIndex].Cells["Col2"].Value.ToString();

                // Emite o evento para o pai
                MaterialSelecionado?.Invoke(idMaterial, descricaoMaterial);

                // Closes after the event, so the subscriber receives the values while the form
                // still exists.
                Close();
            }
        }

        /// <summary>
        /// Disposes the designer's component container, then lets the base Form dispose the
        /// controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LANLENOR.frmMatInterno));
            this.pnl_toolStrip = new System.Windows.Forms.Panel();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.tslTotalResultado = new System.Windows.Forms.ToolStripLabel();
            this.tssTotalResultado = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripProgressBar = new System.Windows.Forms.ToolStripProgressBar();
            this.toolStripLabel = new System.Windows.Forms.ToolStripLabel();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.tsbSair = new System.Windows.Forms.ToolStripButton();
            this.tsbSalvarEnviar = new System.Windows.Forms.ToolStripButton();
            this.tsbGuardar = new System.Windows.Forms.ToolStripButton();
            this.tsbAdicinar = new System.Windows.Forms.ToolStripButton();
            this.tsbAlterar = new System.Windows.Forms.ToolStripButton();
            this.tsbExcluirPerm = new System.Windows.Forms.ToolStripButton();
            this.tsbRecuperarExcluido = new System.Windows.Forms.ToolStripButton();
            this.tsbAtualizar = new System.Windows.Forms.ToolStripButton();
            this.tsbExcluir = new System.Windows.Forms.ToolStripButton();
            this.tsbSendUpload = new System.Windows.Forms.ToolStripButton();
            this.tsbClearUpload = new System.Windows.Forms.ToolStripButton();
            this.pnl_busca = new System.Windows.Forms.Panel();
            this.dgvDatos = new System.Windows.Forms.DataGridView();
            this.Col1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Col2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.id_area_acesso = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.id_grupo_acesso = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.id_posto_acesso = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.lbl_buscar = new System.Windows.Forms.Label();
            this.txt_buscar = new System.Windows.Forms.TextBox();
            this.pnl_edt = new System.Windows.Forms.Panel();
            this.lbl_Descripcion = new System.Windows.Forms.Label();
            this.txt_Id = new System.Windows.Forms.TextBox();
            this.txt_Descricao = new System.Windows.Forms.TextBox();
            this.lbl_Identificador = new System.Windows.Forms.Label();
            this.pnl_toolStrip.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.pnl_busca.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvDatos)).BeginInit();
            this.pnl_edt.SuspendLayout();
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
            this.tssTotalResultado,
            this.tslTotalResultado,
            this.toolStripSeparator1,
            this.tsbSair,
            this.tsbSalvarEnviar,
            this.tsbGuardar,
            this.tsbAdicinar,
            this.tsbAlterar,
            this.tsbExcluir,
            this.tsbExcluirPerm,
            this.tsbRecuperarExcluido,
            this.tsbAtualizar,
            this.tsbClearUpload,
            this.tsbSendUpload});
            this.toolStrip1.Name = "toolStrip1";
            // 
            // tslTotalResultado
            // 
            this.tslTotalResultado.Name = "tslTotalResultado";
            resources.ApplyResources(this.tslTotalResultado, "tslTotalResultado");
            // 
            // tssTotalResultado
            // 
            this.tssTotalResultado.Name = "tssTotalResultado";
            resources.ApplyResources(this.tssTotalResultado, "tssTotalResultado");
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
            // tsbSalvarEnviar
            // 
            this.tsbSalvarEnviar.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbSalvarEnviar.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbSalvarEnviar.Image = global::LANLENOR.Properties.Resources.salvar_enviar;
            resources.ApplyResources(this.tsbSalvarEnviar, "tsbSalvarEnviar");
            this.tsbSalvarEnviar.Name = "tsbSalvarEnviar";
            // 
            // tsbGuardar
            // 
            this.tsbGuardar.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbGuardar.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbGuardar.Image = global::LANLENOR.Properties.Resources.salvar;
            resources.ApplyResources(this.tsbGuardar, "tsbGuardar");
            this.tsbGuardar.Name = "tsbGuardar";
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
            // tsbAlterar
            // 
            this.tsbAlterar.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbAlterar.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbAlterar.Image = global::LANLENOR.Properties.Resources.alterar;
            resources.ApplyResources(this.tsbAlterar, "tsbAlterar");
            this.tsbAlterar.Name = "tsbAlterar";
            this.tsbAlterar.Click += new System.EventHandler(this.tsbAlterar_Click);
            // 
            // tsbRecuperarExcluido
            // 
            this.tsbRecuperarExcluido.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbRecuperarExcluido.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbRecuperarExcluido.Image = global::LANLENOR.Properties.Resources.icons8_reestablecer_las_bases_de_datos_30;
            resources.ApplyResources(this.tsbRecuperarExcluido, "tsbRecuperarExcluido");
            this.tsbRecuperarExcluido.Name = "tsbRecuperarExcluido";
            this.tsbRecuperarExcluido.Click += new System.EventHandler(this.tsbRecuperarExcluido_Click);
            // 
            // tsbAtualizar
            // 
            this.tsbAtualizar.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbAtualizar.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbAtualizar.Image = global::LANLENOR.Properties.Resources.atualizar;
            resources.ApplyResources(this.tsbAtualizar, "tsbAtualizar");
            this.tsbAtualizar.Name = "tsbAtualizar";
            this.tsbAtualizar.Click += new System.EventHandler(this.tsbAtualizar_Click);
            // 
            // tsbExcluirPerm
            // 
            this.tsbExcluirPerm.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbExcluirPerm.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbExcluirPerm.Image = global::LANLENOR.Properties.Resources.deletar_permanente;
            resources.ApplyResources(this.tsbExcluirPerm, "tsbExcluirPerm");
            this.tsbExcluirPerm.Name = "tsbExcluirPerm";
            this.tsbExcluirPerm.Click += new System.EventHandler(this.tsbExcluirPerm_Click);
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
            // pnl_busca
            // 
            this.pnl_busca.BackColor = System.Drawing.SystemColors.Window;
            this.pnl_busca.Controls.Add(this.dgvDatos);
            this.pnl_busca.Controls.Add(this.lbl_buscar);
            this.pnl_busca.Controls.Add(this.txt_buscar);
            resources.ApplyResources(this.pnl_busca, "pnl_busca");
            this.pnl_busca.Name = "pnl_busca";
            // 
            // dgvDatos
            // 
            this.dgvDatos.AllowUserToAddRows = false;
            this.dgvDatos.AllowUserToDeleteRows = false;
            resources.ApplyResources(this.dgvDatos, "dgvDatos");
            this.dgvDatos.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dgvDatos.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvDatos.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Col1,
            this.Col2,
            this.id_area_acesso,
            this.id_grupo_acesso,
            this.id_posto_acesso});
            this.dgvDatos.Name = "dgvDatos";
            this.dgvDatos.ReadOnly = true;
            this.dgvDatos.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvDatos_CellClick);
            this.dgvDatos.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvDatos_CellDoubleClick);
            // 
            // Col1
            // 
            resources.ApplyResources(this.Col1, "Col1");
            this.Col1.Name = "Col1";
            this.Col1.ReadOnly = true;
            // 
            // Col2
            // 
            resources.ApplyResources(this.Col2, "Col2");
            this.Col2.Name = "Col2";
            this.Col2.ReadOnly = true;
            // 
            // id_area_acesso
            // 
            resources.ApplyResources(this.id_area_acesso, "id_area_acesso");
            this.id_area_acesso.Name = "id_area_acesso";
            this.id_area_acesso.ReadOnly = true;
            // 
            // id_grupo_acesso
            // 
            resources.ApplyResources(this.id_grupo_acesso, "id_grupo_acesso");
            this.id_grupo_acesso.Name = "id_grupo_acesso";
            this.id_grupo_acesso.ReadOnly = true;
            // 
            // id_posto_acesso
            // 
            resources.ApplyResources(this.id_posto_acesso, "id_posto_acesso");
            this.id_posto_acesso.Name = "id_posto_acesso";
            this.id_posto_acesso.ReadOnly = true;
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
            this.pnl_edt.Controls.Add(this.lbl_Descripcion);
            this.pnl_edt.Controls.Add(this.txt_Id);
            this.pnl_edt.Controls.Add(this.txt_Descricao);
            this.pnl_edt.Controls.Add(this.lbl_Identificador);
            resources.ApplyResources(this.pnl_edt, "pnl_edt");
            this.pnl_edt.Name = "pnl_edt";
            // 
            // lbl_Descripcion
            // 
            resources.ApplyResources(this.lbl_Descripcion, "lbl_Descripcion");
            this.lbl_Descripcion.Name = "lbl_Descripcion";
            // 
            // txt_Id
            // 
            resources.ApplyResources(this.txt_Id, "txt_Id");
            this.txt_Id.Name = "txt_Id";
            this.txt_Id.ReadOnly = true;
            // 
            // txt_Descricao
            // 
            resources.ApplyResources(this.txt_Descricao, "txt_Descricao");
            this.txt_Descricao.Name = "txt_Descricao";
            // 
            // lbl_Identificador
            // 
            resources.ApplyResources(this.lbl_Identificador, "lbl_Identificador");
            this.lbl_Identificador.Name = "lbl_Identificador";
            // 
            // frmMatInterno
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pnl_toolStrip);
            this.Controls.Add(this.pnl_busca);
            this.Controls.Add(this.pnl_edt);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "frmMatInterno";
            this.Opacity = 0.95D;
            this.ShowIcon = false;
            this.Load += new System.EventHandler(this.frmMatInterno_Load);
            this.pnl_toolStrip.ResumeLayout(false);
            this.pnl_toolStrip.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.pnl_busca.ResumeLayout(false);
            this.pnl_busca.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvDatos)).EndInit();
            this.pnl_edt.ResumeLayout(false);
            this.pnl_edt.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        /// <summary>
        /// Designer container that Dispose releases.
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Each entry pairs a translated label with a table and the column in it that holds a
        /// material id; both permanent-delete paths use the map to find blocking references. As a
        /// static readonly field it is built once per process, so its labels use the language that
        /// is active when the class is first used.
        /// </summary>
        private static readonly LANLENOR.Class.VinculoInternoDef[] _mapaVinculosInternosMaterial = new LANLENOR.Class.VinculoInternoDef[]
        {
            LANLENOR.Class.VinculoInternoDef.Direto(LANLENOR.Class.LanguageManager.T("tx_9f2ba0b40b"), "arquivo", "arquivo_fk_id_material_produto_fabricante"),
            LANLENOR.Class.VinculoInternoDef.Direto(LANLENOR.Class.LanguageManager.T("tx_0cfc68cd4d"), "desenho_tecnico", "desenho_fk_id_material_produto_fabricante"),
            LANLENOR.Class.VinculoInternoDef.Direto(LANLENOR.Class.LanguageManager.T("tx_bf6ea2fded"), "produto_ordem_compra", "poc_fk_id_material_produto_fabricante"),
            LANLENOR.Class.VinculoInternoDef.Direto(LANLENOR.Class.LanguageManager.T("tx_210117bef9"), "produto", "pdt_id_material_produto_fabricante")
        };

        private System.Windows.Forms.ToolStrip toolStrip1;
        /// <summary>
        /// Shows load progress from 0 to 100; only the clamped progress method and the load paths
        /// set it.
        /// </summary>
        private System.Windows.Forms.ToolStripProgressBar toolStripProgressBar;
        /// <summary>
        /// Text next to the progress bar, written as the percentage followed by "%".
        /// </summary>
        private System.Windows.Forms.ToolStripLabel toolStripLabel;
        /// <summary>
        /// Shows the number of visible rows with a translated prefix; it is updated per page during
        /// async loads.
        /// </summary>
        private ToolStripLabel tslTotalResultado;
        private ToolStripSeparator tssTotalResultado;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton tsbSair;
        private System.Windows.Forms.ToolStripButton tsbSalvarEnviar;
        private System.Windows.Forms.ToolStripButton tsbGuardar;
        private System.Windows.Forms.ToolStripButton tsbAdicinar;
        private System.Windows.Forms.ToolStripButton tsbSendUpload;
        private System.Windows.Forms.ToolStripButton tsbClearUpload;
        private System.Windows.Forms.Panel pnl_busca;
        /// <summary>
        /// Runs in VirtualMode when _virtualModoAtivo is true; its five columns must stay in the
        /// order of the cached value arrays.
        /// </summary>
        private System.Windows.Forms.DataGridView dgvDatos;
        private System.Windows.Forms.Label lbl_buscar;
        /// <summary>
        /// Each change restarts the debounce timer.
        /// </summary>
        private System.Windows.Forms.TextBox txt_buscar;
        private System.Windows.Forms.Panel pnl_edt;
        private System.Windows.Forms.Label lbl_Descripcion;
        /// <summary>
        /// Read-only; only a row click fills it, and cargarDatos parses it as the record id.
        /// </summary>
        private System.Windows.Forms.TextBox txt_Id;
        /// <summary>
        /// Its trimmed text becomes the name that the add, change and duplicate checks use.
        /// </summary>
        private System.Windows.Forms.TextBox txt_Descricao;
        private System.Windows.Forms.Label lbl_Identificador;
        private System.Windows.Forms.Panel pnl_toolStrip;
        private System.Windows.Forms.ToolStripButton tsbAlterar;
        private System.Windows.Forms.ToolStripButton tsbExcluir;
        private System.Windows.Forms.ToolStripButton tsbExcluirPerm;
        private System.Windows.Forms.ToolStripButton tsbRecuperarExcluido;
        private System.Windows.Forms.ToolStripButton tsbAtualizar;
        private System.Windows.Forms.DataGridViewTextBoxColumn Col1;
        private System.Windows.Forms.DataGridViewTextBoxColumn Col2;
        /// <summary>
        /// Read by name in dgvDatos_CellClick to choose which area's permissions control the
        /// buttons.
        /// </summary>
        private System.Windows.Forms.DataGridViewTextBoxColumn id_area_acesso;
        private System.Windows.Forms.DataGridViewTextBoxColumn id_grupo_acesso;
        private System.Windows.Forms.DataGridViewTextBoxColumn id_posto_acesso;
    }
}
//_____________________________________________________________/
