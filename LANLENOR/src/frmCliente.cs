/*
 * Lists, filters and maintains client records in PostgreSQL, and also works as a picker that
 * raises ClientSelected and closes when a row is double-clicked. Load sets button visibility,
 * enables virtual mode and loads rows. The asynchronous path runs one background worker that reads
 * results 200 at a time and posts each page to the UI thread, where a generation counter under
 * _lockCargaVirtual drops superseded loads. Rows live in three parallel cache lists read by
 * CellValueNeeded and RowPrePaint. The 4X section rebuilds the window into drawn cards and,
 * outside picker mode, adds a card counting the selected client's links and recent activity
 * through generation-guarded background queries.
 */
using Npgsql;
using System;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Windows.Forms;
using LANLENOR.GetSetManagement;
using LANLENOR.Class;
using System.Collections.Generic;
using gv;
using LANLENOR.BD;
using System.Linq;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Cursors = System.Windows.Forms.Cursors;
using Timer = System.Windows.Forms.Timer;

namespace LANLENOR
{
    public class frmCliente : Form, IFormularioTraduzivel
    {

        /// <summary>
        /// Serves every query and write made on the UI thread. The background loader uses
        /// mclassTblClienteAsync instead, so the two threads never call into the same instance.
        /// </summary>
        classTblCliente mclassTblCliente;
        /// <summary>
        /// The single record object that every write button fills through CargarDatosCliente before
        /// calling the data layer; dgvDatos_CellClick also stores the clicked row's id in it.
        /// </summary>
        private GetSetGlobal elementList;
        /// <summary>
        /// Rows behind the grid. The synchronous path stores the whole query result; the
        /// asynchronous path appends, page by page, only the rows that passed the visibility check.
        /// The 4X header status and the recent-activity name lookup search it by client id.
        /// </summary>
        private List<GetSetGlobal> mGetSetGlobal;
        /// <summary>
        /// Created once by InicializarDebounceBusca during Load; while it is still null, a search
        /// change reloads immediately instead of waiting.
        /// </summary>
        private Timer _debounceBuscaTimer;
        /// <summary>
        /// Latest trimmed search text, read when the debounce timer fires, so only the final text
        /// of a burst of typing is searched.
        /// </summary>
        private string _debounceUltimoTexto = string.Empty;
        private const int DEBOUNCE_BUSCA_INTERVALO_MS = 300;
        /// <summary>
        /// Parallel caches for virtual mode: index i in each list is grid row i, holding its six
        /// cell values, its back color and its client id. AdicionarLinhaAoCacheCliente appends to
        /// all three together and PrepararCacheGridClienteSeAtivo clears all three together, so
        /// their counts stay equal.
        /// </summary>
        private List<object[]> _cacheLinhasGrid;
        private List<Color> _cacheCoresLinhas;
        private List<int> _cacheIdsClientes;
        /// <summary>
        /// Starts true and turns false only when ConfigurarVirtualModeSeAtivo fails. After that,
        /// cargar adds rows straight to the grid.
        /// </summary>
        private bool _virtualModoAtivo = true;
        private bool _virtualModoEventosRegistrados;
        /// <summary>
        /// Page size for both paged loaders; a page shorter than this ends the read loop.
        /// </summary>
        private const int _pageSizeVirtual = 200;
        /// <summary>
        /// Bumped by each asynchronous load request. A load compares the value it captured with
        /// this one: once a newer request exists, the load stops and its queued UI updates do
        /// nothing.
        /// </summary>
        private int _geracaoCargaVirtual;
        /// <summary>
        /// True while a worker task runs, so at most one worker exists. Newer requests only update
        /// the filter and generation for that worker to pick up.
        /// </summary>
        private bool _cargaVirtualEmAndamento;
        /// <summary>
        /// Set on FormClosed so the worker stops at its next page and queued UI updates are
        /// skipped.
        /// </summary>
        private bool _formEncerradoVirtual;
        /// <summary>
        /// Guards _geracaoCargaVirtual, _cargaVirtualEmAndamento, _formEncerradoVirtual and
        /// _filtroPendenteVirtual, which both the UI thread and the worker read and write.
        /// </summary>
        private readonly object _lockCargaVirtual = new object();
        /// <summary>
        /// Together with _virtualModoAtivo, selects the paged background load in cargar.
        /// </summary>
        private bool _modoAssincrono = true;
        /// <summary>
        /// Used only by the background worker in ProcessarCargaCompletaAssincrona, so worker
        /// queries never run on the instance the UI thread uses.
        /// </summary>
        private classTblCliente mclassTblClienteAsync;
        private string _filtroPendenteVirtual = "";
        /// <summary>
        /// Row of g_MatrizRole that holds this screen's permissions. Both the toolbar set-up at
        /// load and the per-row check on click use it.
        /// </summary>
        private const int _posicaoMatrizParteSistemaCliente = 2;
        /// <summary>
        /// Maps an area id to its zero-based position among the company's areas sorted by id. That
        /// position is the row read from g_MatrizRolePermissaoPosto and the ranking passed to the
        /// row-visibility check.
        /// </summary>
        private Dictionary<int, int> _rankingAreaAcesso;
        /// <summary>
        /// Per-area result of GetVisibilidadeBotoesCRUDComCacheLocal. It is keyed by area id alone
        /// because every caller passes the same matrix row and columns, so repeat clicks on rows of
        /// one area skip the matrix reads.
        /// </summary>
        private Dictionary<int, GetSetGlobal> _cacheVisibilidadeCRUDPorArea = new Dictionary<int, GetSetGlobal>();
        /// <summary>
        /// When false, a double-click neither raises ClientSelected nor closes the form, and the
        /// footer shows the click hint instead of the double-click one.
        /// </summary>
        public bool ExecuteCellDoubleClick { get; set; } = true;
        /// <summary>
        /// Row height in pixels assigned to the row template by AplicarOtimizacoesVisuaisDgv and by
        /// the synchronous load.
        /// </summary>
        public static int ROW_HEIGTH = 20;

        private IContainer components;
        private ToolStrip toolStrip1;
        private ToolStripProgressBar toolStripProgressBar;
        private ToolStripLabel toolStripLabel;
        private ToolStripLabel tslTotalResultado;
        private ToolStripSeparator tssTotalResultado;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripButton tsbSair;
        private ToolStripButton tsbSalvarEnviar;
        private ToolStripButton tsbGuardar;
        private ToolStripButton tsbAdicinar;
        private ToolStripButton tsbSendUpload;
        private ToolStripButton tsbClearUpload;
        private Panel panel1;
        private DataGridView dgvDatos;
        private TextBox txt_frmCliente_buscar;
        private Panel pnl_frmCliente_edt;
        private Label lbl_frmCliente_Descripcion;
        private TextBox txt_frmCliente_Id;
        private TextBox txtDescricao;
        private Panel pnl_toolStrip;
        private ToolStripButton tsbAlterar;
        private ToolStripButton tsbExcluir;
        private Label label1;
        private TextBox txtUnidade;
        private DataGridViewTextBoxColumn Id;
        private DataGridViewTextBoxColumn Cliente;
        private DataGridViewTextBoxColumn cli_unidade;
        private DataGridViewTextBoxColumn lp_fk_id_area_acesso;
        private DataGridViewTextBoxColumn lp_fk_id_posto_acesso;
        private DataGridViewTextBoxColumn lp_fk_id_grupo_acesso;
        private ToolStripButton tsbExcluirPerm;
        private ToolStripButton tsbRecuperarExcluido;
        private ToolStripButton tsbAtualizar;

        /// <summary>
        /// Entry point for language changes. Any failure is logged through ErroHelper rather than
        /// thrown, so a missing key or control cannot break the caller.
        /// </summary>
        public void AplicarIdioma()
        {
            try { Idioma_AtualizarTextos(); }
            catch (Exception ex) { ErroHelper.Registrar(ex, GetType().Name + ".AplicarIdioma"); }
        }
        /// <summary>
        /// Each control's text comes from a key built as frmCliente_, the control name and the
        /// property; the total label goes to complexClass last.
        /// </summary>
        private void Idioma_AtualizarTextos()
        {
            tsbSair.Text = LanguageManager.T("frmCliente_tsbSair_Text");
            tsbSalvarEnviar.Text = LanguageManager.T("frmCliente_tsbSalvarEnviar_Text");
            tsbGuardar.Text = LanguageManager.T("frmCliente_tsbGuardar_Text");
            tsbAdicinar.Text = LanguageManager.T("frmCliente_tsbAdicinar_Text");
            tsbAlterar.Text = LanguageManager.T("frmCliente_tsbAlterar_Text");
            tsbAlterar.ToolTipText = LanguageManager.T("frmCliente_tsbAlterar_ToolTipText");
            tsbExcluir.Text = LanguageManager.T("frmCliente_tsbExcluir_Text");
            tsbExcluir.ToolTipText = LanguageManager.T("frmCliente_tsbExcluir_ToolTipText");
            tsbSendUpload.Text = LanguageManager.T("frmCliente_tsbSendUpload_Text");
            tsbClearUpload.Text = LanguageManager.T("frmCliente_tsbClearUpload_Text");
            Id.HeaderText = LanguageManager.T("frmCliente_Id_HeaderText");
            Cliente.HeaderText = LanguageManager.T("frmCliente_Cliente_HeaderText");
            cli_unidade.HeaderText = LanguageManager.T("frmCliente_cli_unidade_HeaderText");
            label1.Text = LanguageManager.T("frmCliente_label1_Text");
            lbl_frmCliente_Descripcion.Text = LanguageManager.T("frmCliente_lbl_frmCliente_Descripcion_Text");
            Text = LanguageManager.T("frmCliente_Form_Text");
            tsbRecuperarExcluido.Text = LanguageManager.T("frmCliente_tsbRecuperarExcluido_Text");
            tsbAtualizar.Text = LanguageManager.T("frmCliente_tsbAtualizar_Text");
            tsbAtualizar.ToolTipText = LanguageManager.T("frmCliente_tsbAtualizar_ToolTipText");
            tsbRecuperarExcluido.ToolTipText = LanguageManager.T("frmCliente_tsbRecuperarExcluido_ToolTipText");
            tsbExcluirPerm.ToolTipText = LanguageManager.T("frmCliente_tsbExcluirPerm_ToolTipText");
            tsbClearUpload.ToolTipText = LanguageManager.T("frmCliente_tsbClearUpload_ToolTipText");
            tsbAdicinar.ToolTipText = LanguageManager.T("frmCliente_tsbAdicinar_ToolTipText");
            complexClass.reemitirTotalResultadoIdioma(tslTotalResultado);
        }
        /// <summary>
        /// base.OnLoad raises Load, which starts the async frmCliente_Load. That handler returns at
        /// its first await, so the texts are applied while the first query may still be running.
        /// </summary>
        protected override void OnLoad(EventArgs e) { base.OnLoad(e); AplicarIdioma(); }
        /// <summary>
        /// InitializeComponent must run first because every following line touches designer
        /// controls. PrepararVisual4X comes last because it moves the edit and list panels into the
        /// runtime cards.
        /// </summary>
        public frmCliente()
        {
            InitializeComponent();
            complexClass.aplicarCorSelecaoLinhaDataGrid(dgvDatos);
            dgvDatos.CellDoubleClick += dgvDatos_CellDoubleClick;
            mclassTblCliente = new classTblCliente();
            mclassTblClienteAsync = new classTblCliente();
            elementList = new GetSetGlobal();
            mGetSetGlobal = new List<GetSetGlobal>();
            txtDescricao.TextChanged += Txt_frmCliente_Descricao_TextChanged;
            txtUnidade.TextChanged += TxtFrmClienteUnidade_TextChanged;
            PrepararVisual4X();
        }

        /// <summary>
        /// Forces upper case as the user types. Replacing Text puts the caret back at the start, so
        /// it is moved to the end to keep typing in place.
        /// </summary>
        private void Txt_frmCliente_Descricao_TextChanged(object sender, EventArgs e)
        {
            txtDescricao.Text = txtDescricao.Text.ToUpper();
            txtDescricao.SelectionStart = txtDescricao.Text.Length;
        }

        /// <summary>
        /// Same upper-case rule and caret handling for the unit field.
        /// </summary>
        private void TxtFrmClienteUnidade_TextChanged(object sender, EventArgs e)
        {
            txtUnidade.Text = txtUnidade.Text.ToUpper();
            txtUnidade.SelectionStart = txtUnidade.Text.Length;
        }

        /// <summary>
        /// Set by the opener before showing. A value above zero marks picker mode, is applied as
        /// the window opacity after the first load, and is the only case in which PanelEditVisible
        /// and PanelToolStripVisible take effect.
        /// </summary>
        public double ChildFormOpacity { get; set; }
        public bool PanelEditVisible { get; set; }
        public bool PanelToolStripVisible { get; set; }
        /// <summary>
        /// When true, AplicarModoSomenteBotaoSair strips every toolbar button except tsbSair at the
        /// end of Load.
        /// </summary>
        public bool ManterSomenteBotaoSair { get; set; }

        /// <summary>
        /// Walks the items from the end because RemoveAt shifts later indexes. Labels, separators
        /// and the progress bar stay, since only ToolStripButton items are removed.
        /// </summary>
        private void AplicarModoSomenteBotaoSair()
        {
            if (!ManterSomenteBotaoSair) return;
            for (int i = toolStrip1.Items.Count - 1; i >= 0; i--)
                if (toolStrip1.Items[i] is ToolStripButton && toolStrip1.Items[i] != tsbSair) toolStrip1.Items.RemoveAt(i);
        }

        /// <summary>
        /// Raised by dgvDatos_CellDoubleClick with the clicked row's name and id as strings, just
        /// before the form closes.
        /// </summary>
        public event ClientSelectedEventHandler ClientSelected;
        public delegate void ClientSelectedEventHandler(object sender, ClientSelectedEventArgs e);

        public class ClientSelectedEventArgs : EventArgs
        {
            public string ClientName { get; set; }
            public string ClientId { get; set; }
        }

        /// <summary>
        /// Order matters here. Button visibility is set first, then virtual mode before the first
        /// cargar so that rows go to the cache, then progress and debounce set-up, then the initial
        /// unfiltered load. Picker settings and AplicarModoSomenteBotaoSair run after the await,
        /// and AoConcluirLoad4X then resyncs the runtime layout with the panel visibility just set.
        /// </summary>
        private async void frmCliente_Load(object sender, EventArgs e)
        {
            cargarBotao();
            AplicarOtimizacoesVisuaisDgv();
            ConfigurarVirtualModeSeAtivo();
            InicializarIndicadoresProgressoGrid();
            InicializarDebounceBusca();
            await cargarAsync("");
            // Only callers that set ChildFormOpacity change opacity and panel visibility; all
            // others keep the designer defaults.
            if (ChildFormOpacity > 0d)
            {
                Opacity = ChildFormOpacity;
                pnl_frmCliente_edt.Visible = PanelEditVisible;
                pnl_toolStrip.Visible = PanelToolStripVisible;
            }
            AplicarModoSomenteBotaoSair();
            AoConcluirLoad4X();
        }

        /// <summary>
        /// Reads the company's area ids in id order and numbers them from zero: for ids 4, 7 and 9
        /// the map is {4:0, 7:1, 9:2}. The connection is closed in finally whether or not the query
        /// succeeds.
        /// </summary>
        private Dictionary<int, int> CarregarRankingAreaAcesso()
        {
            Dictionary<int, int> ranking = new Dictionary<int, int>();
            ConexionNpgsqlPostgreSQL conexao = new ConexionNpgsqlPostgreSQL();
            try
            {
                using (NpgsqlCommand comando = new NpgsqlCommand(
                    "SELECT id_area_acesso FROM area_acesso WHERE aa_fk_id_company = @idEmpresa ORDER BY id_area_acesso",
                    conexao.getConexionPostgreSQL()))
                {
                    comando.Parameters.AddWithValue("@idEmpresa", GlobalVariables.g_LoginPasswordIdEmpresa);
                    using (NpgsqlDataReader leitor = comando.ExecuteReader())
                    {
                        int posicao = 0;
                        while (leitor.Read())
                        {
                            int idArea = leitor.GetInt32(leitor.GetOrdinal("id_area_acesso"));
                            // A repeated id keeps its first position, yet posicao still advances,
                            // so every position equals the row's index in the result.
                            if (!ranking.ContainsKey(idArea))
                                ranking[idArea] = posicao;
                            posicao++;
                        }
                    }
                }
            }
            catch (NpgsqlException ex)
            {
                // Only Npgsql errors are caught here. The partial or empty map is returned, and
                // callers fall back to complexClass.ObterPosicaoRanking for any id it lacks.
                Console.WriteLine("Erro ao carregar ranking area_acesso: " + ex.Message);
            }
            finally
            {
                conexao.closeConexionPostgreSQL();
            }
            return ranking;
        }

        /// <summary>
        /// The ranking query runs on a pool thread so the window stays responsive. The await
        /// resumes on the UI thread, where cargar touches the grid. A null result becomes an empty
        /// map, so later lookups need no null check.
        /// </summary>
        private async Task cargarAsync(string filtro = "")
        {
            Dictionary<int, int> ranking = null;
            await Task.Run(() => { ranking = CarregarRankingAreaAcesso(); });
            _rankingAreaAcesso = ranking ?? new Dictionary<int, int>();
            cargar(filtro);
        }

        /// <summary>
        /// Header double-clicks arrive with RowIndex -1 and are ignored. Cells 0 and 1 are the Id
        /// and Cliente columns in designer order; in virtual mode their Value comes from
        /// DgvDatos_CellValueNeeded.
        /// </summary>
        private void dgvDatos_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (!ExecuteCellDoubleClick) return;
            if (e.RowIndex >= 0)
            {
                string nomeCliente = dgvDatos.Rows[e.RowIndex].Cells[1].Value.ToString();
                string idCliente = dgvDatos.Rows[e.RowIndex].Cells[0].Value.ToString();
                OnClientSelected(new ClientSelectedEventArgs { ClientName = nomeCliente, ClientId = idCliente });
                Close();
            }
        }

        /// <summary>
        /// Raises ClientSelected only when something subscribed; a derived form can override it to
        /// intercept the selection.
        /// </summary>
        protected virtual void OnClientSelected(ClientSelectedEventArgs e)
        {
            ClientSelected?.Invoke(this, e);
        }

        /// <summary>
        /// Sets the write buttons from the logged-in user's own area at load. Every call to
        /// getVisibilidadeBotoesCRUDSistema uses identical arguments, and only one flag of each
        /// result is read. dgvDatos_CellClick later replaces these values with the clicked row's
        /// area.
        /// </summary>
        private void cargarBotao()
        {
            complexClass visibilidade = new complexClass();
            int posicaoMatriz = _posicaoMatrizParteSistemaCliente;
            int colunaPermissao = 1;
            int colunaPosto = 1;
            int idAreaAcesso = GlobalVariables.g_IdAreaAcesso;
            tsbAdicinar.Visible = visibilidade.getVisibilidadeBotoesCRUDSistema(posicaoMatriz, colunaPermissao, colunaPosto, idAreaAcesso).visibilidadeTSBbAdicinar;
            tsbAlterar.Visible = visibilidade.getVisibilidadeBotoesCRUDSistema(posicaoMatriz, colunaPermissao, colunaPosto, idAreaAcesso).visibilidadeTSBAlterar;
            tsbExcluir.Visible = visibilidade.getVisibilidadeBotoesCRUDSistema(posicaoMatriz, colunaPermissao, colunaPosto, idAreaAcesso).visibilidadeTSBExcluir;
            tsbExcluirPerm.Visible = visibilidade.getVisibilidadeBotoesCRUDSistema(posicaoMatriz, colunaPermissao, colunaPosto, idAreaAcesso).visibilidadeTSBExcluirPerm;
            tsbRecuperarExcluido.Visible = visibilidade.getVisibilidadeBotoesCRUDSistema(posicaoMatriz, colunaPermissao, colunaPosto, idAreaAcesso).visibilidadeTSBRecuperarExcluido;
        }

        /// <summary>
        /// DoubleBuffered is a non-public property, so it is set through reflection to cut flicker
        /// while scrolling. Each step swallows its own failure: a missing property or a refused row
        /// height leaves the grid as designed.
        /// </summary>
        private void AplicarOtimizacoesVisuaisDgv()
        {
            try
            {
                if (dgvDatos == null) return;
                try
                {
                    PropertyInfo dupla = typeof(DataGridView).GetProperty(
                        "DoubleBuffered", BindingFlags.Instance | BindingFlags.NonPublic);
                    if (dupla != null) dupla.SetValue(dgvDatos, true, null);
                }
                catch { }
                try { dgvDatos.RowTemplate.Height = ROW_HEIGTH; }
                catch { }
            }
            catch { }
        }

        /// <summary>
        /// Single entry point for reloading. With both virtual mode and the asynchronous flag on,
        /// it hands off to cargarVirtualCliente and returns. Otherwise it queries the whole
        /// filtered list on the UI thread and checks it row by row.
        /// </summary>
        private void cargar(string filtro = "")
        {
            if (_virtualModoAtivo && _modoAssincrono)
            {
                cargarVirtualCliente(filtro);
                return;
            }

            int excluido = 0;
            int ativo = 0;
            int linhasGrid = 0;
            // Clears grid rows, the row list and the virtual caches before the query, so no row
            // from the previous filter survives.
            dgvDatos.Rows.Clear();
            dgvDatos.Refresh();
            mGetSetGlobal.Clear();
            PrepararCacheGridClienteSeAtivo();
            mGetSetGlobal = mclassTblCliente.consultaGetSetGlobal(filtro);
            complexClass complex = new complexClass();
            for (int i = 0; i < mGetSetGlobal.Count; i++)
            {
                // The template height is reset on each pass; it affects only rows added after this
                // point.
                dgvDatos.RowTemplate.Height = ROW_HEIGTH;
                int idArea = mGetSetGlobal[i].id_area_acesso;
                int posicaoRanking;
                // A missing ranking entry, including the case where the map was never loaded,
                // falls back to ObterPosicaoRanking for that area.
                if (_rankingAreaAcesso == null || !_rankingAreaAcesso.TryGetValue(idArea, out posicaoRanking))
                    posicaoRanking = complex.ObterPosicaoRanking(idArea);
                GetSetGlobal item = mGetSetGlobal[i];
                excluido = item.cli_excluir;
                ativo = item.cli_ativo;
                // The current grid row count goes to the visibility check. In virtual mode it
                // stays 0 during this loop, because rows go to the cache until
                // AplicarCacheNoGridSeAtivo sets RowCount.
                linhasGrid = dgvDatos.Rows.Count;
                // Only rows the check marks with 1 are shown; every other row is skipped.
                if (complex.getVisibilidadeLinhaDataGrid(i, posicaoRanking, excluido, ativo, linhasGrid).visibilidadeLinhaDataGrid == 1)
                {
                    // Virtual mode stores the values and color in the caches; the other branch
                    // lets classTblCliente add the row to the grid directly.
                    if (_virtualModoAtivo)
                        AdicionarLinhaAoCacheCliente(item, ObterCorLinhaCliente(item));
                    else
                        mclassTblCliente.AdicionarLinhaAoDataGridView(dgvDatos, item);
                }
            }
            // Publishes the cache count as RowCount so the grid starts requesting values; it does
            // nothing outside virtual mode.
            AplicarCacheNoGridSeAtivo();
        }

        /// <summary>
        /// Restarts the timer on every change, so the reload runs once the text has stayed
        /// unchanged for DEBOUNCE_BUSCA_INTERVALO_MS (300 ms). Until InicializarDebounceBusca has
        /// created the timer, it reloads at once with the trimmed text.
        /// </summary>
        private void txt_frmCliente_buscar_TextChanged(object sender, EventArgs e)
        {
            if (_debounceBuscaTimer == null)
            {
                cargar(txt_frmCliente_buscar.Text.Trim());
                return;
            }
            _debounceUltimoTexto = txt_frmCliente_buscar.Text.Trim();
            _debounceBuscaTimer.Stop();
            _debounceBuscaTimer.Start();
        }

        /// <summary>
        /// A second call keeps the existing timer, so the Tick handler is attached only once.
        /// </summary>
        private void InicializarDebounceBusca()
        {
            if (_debounceBuscaTimer != null) return;
            _debounceBuscaTimer = new Timer();
            _debounceBuscaTimer.Interval = DEBOUNCE_BUSCA_INTERVALO_MS;
            _debounceBuscaTimer.Tick += DebounceBuscaTimer_Tick;
        }

        /// <summary>
        /// Stops the timer first so each pause in typing fires exactly one reload. The reload is
        /// skipped if the form has no handle or has been disposed.
        /// </summary>
        private void DebounceBuscaTimer_Tick(object sender, EventArgs e)
        {
            _debounceBuscaTimer.Stop();
            if (!IsHandleCreated || IsDisposed) return;
            cargar(_debounceUltimoTexto);
        }

        /// <summary>
        /// Computes which write buttons a row of the given area may show and caches the result per
        /// area. Columns 2 to 5 of the screen's g_MatrizRole row pair with the same columns of the
        /// area's g_MatrizRolePermissaoPosto row for add, alter, delete and permanent delete. A
        /// button shows only when both cells are nonzero and the read permission in column 1 is
        /// nonzero.
        /// </summary>
        private GetSetGlobal GetVisibilidadeBotoesCRUDComCacheLocal(int posicaoIDFomularioMatrizParteSistema, int posicaoColunaLeituraPermissaoSistema, int posicaoColunaLeituraPostoAcesso, int idAreaAcesso)
        {
            GetSetGlobal emCache;
            if (_cacheVisibilidadeCRUDPorArea.TryGetValue(idAreaAcesso, out emCache))
                return emCache;

            int posicaoRanking;
            if (_rankingAreaAcesso == null || !_rankingAreaAcesso.TryGetValue(idAreaAcesso, out posicaoRanking))
                posicaoRanking = new complexClass().ObterPosicaoRanking(idAreaAcesso);

            // Column 1 is the read permission; when it is 0, all five flags stay false.
            int permissaoLeitura = GlobalVariables.g_MatrizRole[posicaoIDFomularioMatrizParteSistema, posicaoColunaLeituraPermissaoSistema];
            bool adicionar = false;
            bool alterar = false;
            bool excluir = false;
            bool excluirPerm = false;
            bool recuperar = false;
            if (permissaoLeitura != 0)
            {
                int permissaoFormulario = 0;
                // The area row is read at columns 2 to 7, so g_MatrizRolePermissaoPosto needs at
                // least eight columns; only columns 2 to 5 set a flag.
                for (int coluna = 2; coluna < 8; coluna++)
                {
                    int permissaoPosto = GlobalVariables.g_MatrizRolePermissaoPosto[posicaoRanking, coluna];
                    if (coluna < 6)
                        permissaoFormulario = GlobalVariables.g_MatrizRole[posicaoIDFomularioMatrizParteSistema, coluna];
                    bool permitido = permissaoPosto != 0 && permissaoFormulario != 0;
                    if (coluna == 2) adicionar = permitido;
                    else if (coluna == 3) alterar = permitido;
                    else if (coluna == 4) excluir = permitido;
                    else if (coluna == 5) excluirPerm = permitido;
                }
                // Recover is read from role column 6 and area column 8, and only when both
                // matrices are wide enough. With narrower matrices it stays false.
                if (GlobalVariables.g_MatrizRole.GetLength(1) > 6 && GlobalVariables.g_MatrizRolePermissaoPosto.GetLength(1) > 8)
                {
                    int permissaoRecuperar = GlobalVariables.g_MatrizRole[posicaoIDFomularioMatrizParteSistema, 6];
                    recuperar = GlobalVariables.g_MatrizRolePermissaoPosto[posicaoRanking, 8] != 0 && permissaoRecuperar != 0;
                }
            }

            GetSetGlobal resultado = new GetSetGlobal
            {
                visibilidadeTSBbAdicinar = adicionar,
                visibilidadeTSBAlterar = alterar,
                visibilidadeTSBExcluir = excluir,
                visibilidadeTSBExcluirPerm = excluirPerm,
                visibilidadeTSBRecuperarExcluido = recuperar
            };
            // The result is stored even when every flag is false, so a denied area is not
            // recomputed either.
            _cacheVisibilidadeCRUDPorArea[idAreaAcesso] = resultado;
            return resultado;
        }

        /// <summary>
        /// Runs once: the registered flag prevents duplicate CellValueNeeded, RowPrePaint and
        /// FormClosed handlers. Any exception turns virtual mode off, and cargar then falls back to
        /// adding rows directly.
        /// </summary>
        private void ConfigurarVirtualModeSeAtivo()
        {
            if (!_virtualModoAtivo) return;
            if (_virtualModoEventosRegistrados) return;
            try
            {
                _cacheLinhasGrid = new List<object[]>();
                _cacheCoresLinhas = new List<Color>();
                _cacheIdsClientes = new List<int>();
                dgvDatos.VirtualMode = true;
                dgvDatos.CellValueNeeded += DgvDatos_CellValueNeeded;
                dgvDatos.RowPrePaint += DgvDatos_RowPrePaint;
                FormClosed += frmCliente_FormClosedVirtual;
                _virtualModoEventosRegistrados = true;
            }
            catch
            {
                _virtualModoAtivo = false;
            }
        }

        /// <summary>
        /// Clears all three caches together. RowCount is reset to 0 so the grid stops asking for
        /// indexes that the emptied cache no longer holds.
        /// </summary>
        private void PrepararCacheGridClienteSeAtivo()
        {
            if (!_virtualModoAtivo) return;
            if (_cacheLinhasGrid == null) _cacheLinhasGrid = new List<object[]>();
            if (_cacheCoresLinhas == null) _cacheCoresLinhas = new List<Color>();
            if (_cacheIdsClientes == null) _cacheIdsClientes = new List<int>();
            _cacheLinhasGrid.Clear();
            _cacheCoresLinhas.Clear();
            _cacheIdsClientes.Clear();
            if (dgvDatos.VirtualMode)
                dgvDatos.RowCount = 0;
        }

        /// <summary>
        /// Value order must match the designer column order (Id, Cliente, cli_unidade, then the
        /// three access ids), because DgvDatos_CellValueNeeded indexes this array by ColumnIndex.
        /// </summary>
        private void AdicionarLinhaAoCacheCliente(GetSetGlobal item, Color cor)
        {
            if (!_virtualModoAtivo) return;
            if (item == null) return;
            object[] linha =
            {
                item.cli_id_client, item.cli_nome, item.cli_unidade,
                item.lp_fk_id_area_acesso, item.lp_fk_id_posto_acesso, item.lp_fk_id_grupo_acesso
            };
            _cacheLinhasGrid.Add(linha);
            _cacheCoresLinhas.Add(cor);
            _cacheIdsClientes.Add(item.cli_id_client);
        }

        /// <summary>
        /// Setting RowCount to the cache size makes the grid request cell values only for the rows
        /// it paints; Invalidate repaints the rows already on screen.
        /// </summary>
        private void AplicarCacheNoGridSeAtivo()
        {
            if (!_virtualModoAtivo) return;
            if (_cacheLinhasGrid == null) return;
            try
            {
                dgvDatos.RowCount = _cacheLinhasGrid.Count;
                dgvDatos.Invalidate();
            }
            catch { }
        }

        /// <summary>
        /// Answers the grid's request for one cell from the cache. The guards leave Value unset for
        /// any row or column the cache does not have.
        /// </summary>
        private void DgvDatos_CellValueNeeded(object sender, DataGridViewCellValueEventArgs e)
        {
            if (!_virtualModoAtivo) return;
            if (_cacheLinhasGrid == null) return;
            if (e.RowIndex < 0 || e.RowIndex >= _cacheLinhasGrid.Count) return;
            object[] linha = _cacheLinhasGrid[e.RowIndex];
            if (e.ColumnIndex < 0 || e.ColumnIndex >= linha.Length) return;
            e.Value = linha[e.ColumnIndex];
        }

        /// <summary>
        /// A deleted row (cli_excluir 1) is tinted #FFB4B4 even when it is also inactive, and an
        /// inactive one (cli_ativo 0) is yellow. Color.Empty marks rows that keep the grid's
        /// default colors.
        /// </summary>
        private Color ObterCorLinhaCliente(GetSetGlobal item)
        {
            if (item.cli_excluir == 1) return ColorTranslator.FromHtml("#FFB4B4");
            if (item.cli_ativo == 0) return Color.Yellow;
            return Color.Empty;
        }

        /// <summary>
        /// Applies the cached back color before each row paints. Empty colors are skipped, so
        /// normal rows keep the alternating-row style.
        /// </summary>
        private void DgvDatos_RowPrePaint(object sender, DataGridViewRowPrePaintEventArgs e)
        {
            if (!_virtualModoAtivo) return;
            if (_cacheCoresLinhas == null) return;
            if (e.RowIndex < 0 || e.RowIndex >= _cacheCoresLinhas.Count) return;
            Color cor = _cacheCoresLinhas[e.RowIndex];
            if (cor == Color.Empty) return;
            dgvDatos.Rows[e.RowIndex].DefaultCellStyle.BackColor = cor;
        }

        /// <summary>
        /// Resets the progress bar, percentage and total to zero before the first load starts.
        /// </summary>
        private void InicializarIndicadoresProgressoGrid()
        {
            toolStripProgressBar.Visible = true;
            toolStripProgressBar.Value = 0;
            toolStripLabel.Visible = true;
            toolStripLabel.Text = "0%";
            tslTotalResultado.Text = LanguageManager.T("comum_total_prefijo") + "0";
        }

        /// <summary>
        /// Resets caches and indicators on the UI thread. It then either loads synchronously, when
        /// the grid has no handle, or queues the filter for the background worker.
        /// </summary>
        private void cargarVirtualCliente(string filtro)
        {
            PrepararCacheGridClienteSeAtivo();
            dgvDatos.Refresh();
            mGetSetGlobal.Clear();
            toolStripProgressBar.Value = 0;
            toolStripLabel.Text = "0%";
            tslTotalResultado.Text = LanguageManager.T("comum_total_prefijo") + "0";
            // BeginInvoke needs a window handle, so without one the pages are read here on the
            // calling thread.
            if (!dgvDatos.IsHandleCreated)
            {
                cargarVirtualPaginado(filtro);
                return;
            }

            bool iniciarWorker = false;
            lock (_lockCargaVirtual)
            {
                // After FormClosed, no new load starts.
                if (_formEncerradoVirtual) return;
                // The new generation invalidates any running load, and the worker picks up this
                // filter on its next pass.
                _geracaoCargaVirtual++;
                _filtroPendenteVirtual = filtro;
                // Only the first request while idle starts a worker; later requests just update
                // the shared filter and generation.
                if (!_cargaVirtualEmAndamento)
                {
                    _cargaVirtualEmAndamento = true;
                    iniciarWorker = true;
                }
            }
            if (iniciarWorker)
                Task.Run(new Action(ExecutarCargaVirtualWorker));
        }

        /// <summary>
        /// Synchronous paged read: it asks for 200 rows at a time and stops when a page comes back
        /// shorter or empty. 450 matching rows take pages of 200, 200 and 50; exactly 400 rows take
        /// a third query that returns nothing.
        /// </summary>
        private void cargarVirtualPaginado(string filtro)
        {
            Dictionary<int, int> rankingLocal = new Dictionary<int, int>();
            complexClass complex = new complexClass();
            int deslocamento = 0;
            int linhasVisiveis = 0;
            List<GetSetGlobal> pagina;
            do
            {
                pagina = mclassTblCliente.consultaGetSetGlobalPaginado(filtro, _pageSizeVirtual, deslocamento);
                if (pagina.Count == 0) break;
                for (int i = 0; i < pagina.Count; i++)
                {
                    GetSetGlobal item = pagina[i];
                    // indiceGlobal is the row's position in the whole result, while linhasVisiveis
                    // counts the rows already kept. Both go to the visibility check, with the same
                    // trailing argument 2 that the background path uses.
                    int indiceGlobal = deslocamento + i;
                    int posicaoRanking = ResolverRankingComCacheLocal(item.id_area_acesso, rankingLocal, complex);
                    if (complex.getVisibilidadeLinhaDataGrid(indiceGlobal, posicaoRanking, item.cli_excluir, item.cli_ativo, linhasVisiveis, 2).visibilidadeLinhaDataGrid == 1)
                    {
                        AdicionarLinhaAoCacheCliente(item, ObterCorLinhaCliente(item));
                        linhasVisiveis++;
                    }
                }
                deslocamento += pagina.Count;
            } while (pagina.Count >= _pageSizeVirtual);

            // The total shows the rows kept, not the rows read.
            AplicarCacheNoGridSeAtivo();
            toolStripProgressBar.Value = 100;
            toolStripLabel.Text = "100%";
            tslTotalResultado.Text = LanguageManager.T("comum_total_prefijo") + (_cacheLinhasGrid != null ? _cacheLinhasGrid.Count : 0).ToString();
        }

        /// <summary>
        /// Three-level lookup: the per-load map, then the map read at Load, then
        /// ObterPosicaoRanking. Whatever is found is stored in the per-load map, so later rows of
        /// the same area skip the outer lookups.
        /// </summary>
        private int ResolverRankingComCacheLocal(int idAreaAcesso, Dictionary<int, int> rankingLocal, complexClass complexClassInstance)
        {
            int posicao;
            if (rankingLocal.TryGetValue(idAreaAcesso, out posicao)) return posicao;
            if (_rankingAreaAcesso != null && _rankingAreaAcesso.TryGetValue(idAreaAcesso, out posicao))
            {
                rankingLocal[idAreaAcesso] = posicao;
                return posicao;
            }
            posicao = complexClassInstance.ObterPosicaoRanking(idAreaAcesso);
            rankingLocal[idAreaAcesso] = posicao;
            return posicao;
        }

        /// <summary>
        /// Worker body: it loads with the latest filter, then exits only if no newer request
        /// arrived meanwhile. If the user types A and then AB during the A load, the generation
        /// moves on, the A pass stops at its next page check, and the loop starts over with AB.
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
                        // Filter and generation are read together under the lock, so they always
                        // belong to the same request.
                        filtro = _filtroPendenteVirtual;
                        geracao = _geracaoCargaVirtual;
                    }
                    ProcessarCargaCompletaAssincrona(filtro, geracao);
                    lock (_lockCargaVirtual)
                    {
                        // Exiting and clearing the flag in one locked step means a request
                        // arriving after this point starts a fresh worker instead of being missed.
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
                // An exception ends the worker after clearing the flag, so the next cargar can
                // start a new one. The failed load is not retried.
                Console.WriteLine("Falha na carga assincrona do grid de clientes: " + ex.Message);
                lock (_lockCargaVirtual)
                {
                    _cargaVirtualEmAndamento = false;
                }
            }
        }

        /// <summary>
        /// Counts first so progress can be spread: 5 percent after the count, pages filling 5 to
        /// 95, then 100. Each page is checked on this thread, and only the visible rows are posted
        /// to the UI.
        /// </summary>
        private void ProcessarCargaCompletaAssincrona(string filtro, int geracao)
        {
            Dictionary<int, int> rankingLocal = new Dictionary<int, int>();
            complexClass complex = new complexClass();
            int total = mclassTblClienteAsync.consultaGetSetGlobalCount(filtro);
            AtualizarProgressoCargaVirtual(5, geracao);
            int deslocamento = 0;
            int linhasVisiveis = 0;
            List<GetSetGlobal> pagina;
            do
            {
                lock (_lockCargaVirtual)
                {
                    // Checked before each page, so a closed form or a newer request stops the load
                    // within one page.
                    if (_formEncerradoVirtual || geracao != _geracaoCargaVirtual) return;
                }
                pagina = mclassTblClienteAsync.consultaGetSetGlobalPaginado(filtro, _pageSizeVirtual, deslocamento);
                // A null or empty page ends the loop.
                if (pagina == null || pagina.Count == 0) break;

                // Each page owns a share of the 90 points. With 450 rows, the second page (offset
                // 200) starts at 5 + 90*200/450 = 45 with a share of 90*200/450 = 40, so progress
                // shows 53 after the read and 85 after posting. Math.Max keeps a zero count from
                // dividing by zero.
                double inicio = 5d + 90d * deslocamento / Math.Max(1, total);
                double fatia = 90d * pagina.Count / Math.Max(1, total);
                AtualizarProgressoCargaVirtual((int)(inicio + fatia * 0.2), geracao);

                List<GetSetGlobal> visiveis = new List<GetSetGlobal>(pagina.Count);
                for (int i = 0; i < pagina.Count; i++)
                {
                    GetSetGlobal item = pagina[i];
                    int indiceGlobal = deslocamento + i;
                    int posicaoRanking = ResolverRankingComCacheLocal(item.id_area_acesso, rankingLocal, complex);
                    if (complex.getVisibilidadeLinhaDataGrid(indiceGlobal, posicaoRanking, item.cli_excluir, item.cli_ativo, linhasVisiveis, 2).visibilidadeLinhaDataGrid == 1)
                    {
                        visiveis.Add(item);
                        linhasVisiveis++;
                    }
                }
                // Posted asynchronously; the worker moves on to the next page without waiting for
                // the grid.
                AplicarPaginaVirtualNaUI(visiveis, geracao);
                AtualizarProgressoCargaVirtual((int)(inicio + fatia), geracao);
                deslocamento += pagina.Count;
            } while (pagina.Count >= _pageSizeVirtual);
            AtualizarProgressoCargaVirtual(100, geracao);
        }

        /// <summary>
        /// Runs the append on the UI thread through BeginInvoke. The generation is checked again
        /// there because a newer load may have cleared the cache between posting and running, and
        /// appending stale rows would mix two result sets.
        /// </summary>
        private void AplicarPaginaVirtualNaUI(List<GetSetGlobal> itensVisiveis, int geracao)
        {
            if (!dgvDatos.IsHandleCreated || dgvDatos.IsDisposed) return;
            try
            {
                dgvDatos.BeginInvoke(new MethodInvoker(() =>
                {
                    lock (_lockCargaVirtual)
                    {
                        if (_formEncerradoVirtual || geracao != _geracaoCargaVirtual) return;
                    }
                    // Only the rows added now are invalidated, not the whole grid.
                    int primeiraNova = _cacheLinhasGrid.Count;
                    foreach (GetSetGlobal item in itensVisiveis)
                        AdicionarLinhaAoCacheCliente(item, ObterCorLinhaCliente(item));
                    // Keeps the row list in step with the cache, so the status pill and the name
                    // lookups see the loaded rows.
                    mGetSetGlobal.AddRange(itensVisiveis);
                    dgvDatos.RowCount = _cacheLinhasGrid.Count;
                    for (int linha = primeiraNova; linha < dgvDatos.RowCount; linha++)
                        dgvDatos.InvalidateRow(linha);
                    tslTotalResultado.Text = LanguageManager.T("comum_total_prefijo") + _cacheLinhasGrid.Count.ToString();
                }));
            }
            catch (ObjectDisposedException ex)
            {
                // Either exception means the grid went away between the handle check and
                // BeginInvoke. The page is dropped and the reason is written to the console.
                Console.WriteLine("Apply de pagina virtual ignorado (objeto descartado): " + ex.Message);
            }
            catch (InvalidOperationException ex)
            {
                Console.WriteLine("Apply de pagina virtual ignorado (UI indisponivel): " + ex.Message);
            }
        }

        /// <summary>
        /// Clamps the value to 0–100, then posts the update to the UI thread. The posted code
        /// rechecks the generation, so an old load cannot move the bar of a newer one.
        /// </summary>
        private void AtualizarProgressoCargaVirtual(int percentual, int geracao)
        {
            if (percentual < 0) percentual = 0;
            if (percentual > 100) percentual = 100;
            if (!IsHandleCreated || IsDisposed) return;
            try
            {
                BeginInvoke(new MethodInvoker(() =>
                {
                    lock (_lockCargaVirtual)
                    {
                        if (_formEncerradoVirtual || geracao != _geracaoCargaVirtual) return;
                    }
                    // Skips assigning an unchanged value.
                    if (toolStripProgressBar.Value != percentual)
                        toolStripProgressBar.Value = percentual;
                    toolStripLabel.Text = percentual.ToString() + "%";
                }));
            }
            catch (ObjectDisposedException) { }
            catch (InvalidOperationException) { }
        }

        /// <summary>
        /// Marks the form closed under the lock, so both the worker and any posted updates see it.
        /// </summary>
        private void frmCliente_FormClosedVirtual(object sender, FormClosedEventArgs e)
        {
            lock (_lockCargaVirtual)
            {
                _formEncerradoVirtual = true;
            }
        }

        /// <summary>
        /// Wired to the search box by the designer: every text change reloads at once with the
        /// trimmed text.
        /// </summary>
        private void txt_frmCliente_buscar_TextChanged_1(object sender, EventArgs e)
        {
            cargar(txt_frmCliente_buscar.Text.Trim());
        }

        /// <summary>
        /// Copies the clicked row into the edit fields and resets the write buttons for that row's
        /// area. Cells are read by column name; a null area cell converts to 0, which gets its own
        /// cache entry.
        /// </summary>
        private void dgvDatos_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            int posicaoMatriz = _posicaoMatrizParteSistemaCliente;
            int colunaPermissao = 1;
            int colunaPosto = 1;
            if (e.RowIndex >= 0)
            {
                DataGridViewRow linha = dgvDatos.Rows[e.RowIndex];
                txt_frmCliente_Id.Text = Convert.ToString(linha.Cells["Id"].Value);
                txtDescricao.Text = Convert.ToString(linha.Cells["Cliente"].Value);
                txtUnidade.Text = Convert.ToString(linha.Cells["cli_unidade"].Value);
                int idAreaAcesso = Convert.ToInt32(linha.Cells["lp_fk_id_area_acesso"].Value);
                // The id is stored in elementList here, but each write rereads the id field
                // through CargarDatosCliente.
                elementList.cli_id_client = Convert.ToInt32(linha.Cells["Id"].Value);
                GetSetGlobal visibilidade = GetVisibilidadeBotoesCRUDComCacheLocal(posicaoMatriz, colunaPermissao, colunaPosto, idAreaAcesso);
                tsbAdicinar.Visible = visibilidade.visibilidadeTSBbAdicinar;
                tsbAlterar.Visible = visibilidade.visibilidadeTSBAlterar;
                tsbExcluir.Visible = visibilidade.visibilidadeTSBExcluir;
                tsbExcluirPerm.Visible = visibilidade.visibilidadeTSBExcluirPerm;
                tsbRecuperarExcluido.Visible = visibilidade.visibilidadeTSBRecuperarExcluido;
            }
        }

        /// <summary>
        /// Add flow: validate the name, confirm (No is the default), load the fields into
        /// elementList, check for duplicates within the user's company, then insert and reload.
        /// </summary>
        private void tsbAdicinar_Click(object sender, EventArgs e)
        {
            if (!validaDados()) return;
            if (MessageBox.Show(LanguageManager.T("mb_19dbfdaab8"), LanguageManager.T(""), MessageBoxButtons.YesNo,
                MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                return;

            CargarDatosCliente();
            complexClass complex = new complexClass();
            // Each tuple is column, operator and value; both lookups are limited to the logged-in
            // user's company.
            List<Tuple<string, string, string>> filtroNome = new List<Tuple<string, string, string>>
            {
                new Tuple<string, string, string>("cli_nome", "=", elementList.cli_nome),
                new Tuple<string, string, string>("cli_fk_empresa", "=", GlobalVariables.id_empresaUsuarioLogado.ToString())
            };
            List<Tuple<string, string, string>> filtroUnidade = new List<Tuple<string, string, string>>
            {
                new Tuple<string, string, string>("cli_unidade", "=", elementList.cli_unidade),
                new Tuple<string, string, string>("cli_fk_empresa", "=", GlobalVariables.id_empresaUsuarioLogado.ToString())
            };
            bool nomeExiste = complex.fa_EntidadeExiste("client", filtroNome);
            bool unidadeExiste = complex.fa_EntidadeExiste("client", filtroUnidade);
            complex.fa_EntidadeExisteTesteLevenshtein("client", filtroNome);
            complex.fa_EntidadeExisteTesteLevenshtein("client", filtroUnidade);

            // The four clauses reduce to this: the name is new, or the name exists but the unit is
            // non-empty and new. An existing name with an empty unit, or with a unit already in
            // use, gets the duplicate warning at the end.
            if ((!nomeExiste && elementList.cli_unidade == "")
                || (!nomeExiste && elementList.cli_unidade != "")
                || (nomeExiste && !unidadeExiste && elementList.cli_unidade != "")
                || (!nomeExiste && unidadeExiste))
            {
                if (mclassTblCliente.agregarCliente(elementList))
                {
                    // After a successful insert, the list reloads unfiltered and the fields are
                    // cleared.
                    cargar("");
                    LimpiarDatosCliente();
                    return;
                }
                // Insert failed: the message uses the hand icon, while the duplicate case below
                // uses the asterisk icon.
                MessageBox.Show(LanguageManager.T(""), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }
            MessageBox.Show(LanguageManager.T(""), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        /// <summary>
        /// An empty id field becomes 0; name and unit are copied as typed, and they are already
        /// upper-cased by the TextChanged handlers.
        /// </summary>
        private void CargarDatosCliente()
        {
            if (txt_frmCliente_Id.Text.Trim() != "")
                elementList.cli_id_client = int.Parse(txt_frmCliente_Id.Text.Trim());
            else
                elementList.cli_id_client = 0;
            elementList.cli_nome = txtDescricao.Text;
            elementList.cli_unidade = txtUnidade.Text;
        }

        private void LimpiarDatosCliente()
        {
            txt_frmCliente_Id.Text = "";
            txtDescricao.Text = "";
            txtUnidade.Text = "";
        }

        /// <summary>
        /// Reloads with the current search text, unlike the write buttons, which reload unfiltered.
        /// </summary>
        private void tsbAtualizar_Click(object sender, EventArgs e)
        {
            cargar(txt_frmCliente_buscar.Text.Trim());
        }

        private void tsbSair_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Clears the three edit fields, the same as LimpiarDatosCliente.
        /// </summary>
        private void tsbClearUpload_Click(object sender, EventArgs e)
        {
            txt_frmCliente_Id.Text = "";
            txtDescricao.Text = "";
            txtUnidade.Text = "";
        }

        /// <summary>
        /// The alter flow mirrors add, but both duplicate lookups exclude the client's own id.
        /// Saving a client under its current name or unit is therefore not a conflict.
        /// </summary>
        private void tsbAlterar_Click(object sender, EventArgs e)
        {
            if (!validaDados()) return;
            if (MessageBox.Show(LanguageManager.T("mb_6682612c56"), LanguageManager.T(""), MessageBoxButtons.YesNo,
                MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                return;

            CargarDatosCliente();
            complexClass complex = new complexClass();
            List<Tuple<string, string, string>> filtroNome = new List<Tuple<string, string, string>>
            {
                Tuple.Create("cli_nome", "=", elementList.cli_nome),
                Tuple.Create("cli_id_client", "!=", elementList.cli_id_client.ToString()),
                Tuple.Create("cli_fk_empresa", "=", GlobalVariables.id_empresaUsuarioLogado.ToString())
            };
            List<Tuple<string, string, string>> filtroUnidade = new List<Tuple<string, string, string>>
            {
                Tuple.Create("cli_unidade", "=", elementList.cli_unidade),
                Tuple.Create("cli_id_client", "!=", elementList.cli_id_client.ToString()),
                Tuple.Create("cli_fk_empresa", "=", GlobalVariables.id_empresaUsuarioLogado.ToString())
            };
            bool nomeExiste = complex.fa_EntidadeExiste("client", filtroNome);
            bool unidadeExiste = complex.fa_EntidadeExiste("client", filtroUnidade);
            complex.fa_EntidadeExisteTesteLevenshtein("client", filtroNome);
            complex.fa_EntidadeExisteTesteLevenshtein("client", filtroUnidade);

            if ((!nomeExiste && elementList.cli_unidade == "")
                || (!nomeExiste && elementList.cli_unidade != "")
                || (nomeExiste && !unidadeExiste && elementList.cli_unidade != "")
                || (!nomeExiste && unidadeExiste))
            {
                if (mclassTblCliente.alteraCliente(elementList))
                {
                    cargar("");
                    LimpiarDatosCliente();
                    return;
                }
                MessageBox.Show(LanguageManager.T(""), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }
            MessageBox.Show(LanguageManager.T(""), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        /// <summary>
        /// Delete flow: requires a name, asks for confirmation with No as the default, then hands
        /// elementList to excluirCliente and reloads on success.
        /// </summary>
        private void tsbExcluir_Click(object sender, EventArgs e)
        {
            if (!validaDados()) return;
            if (MessageBox.Show(LanguageManager.T(""), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNo,
                MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                return;

            CargarDatosCliente();
            if (mclassTblCliente.excluirCliente(elementList))
            {
                cargar("");
                LimpiarDatosCliente();
                return;
            }
            MessageBox.Show(LanguageManager.T(""), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Hand);
        }

        /// <summary>
        /// Recover flow for a deleted client. The record is reread by id, and only one flagged
        /// cli_excluir 1 goes on. If no active client uses its name, it is recovered after
        /// confirmation; otherwise the user chooses between renaming it, deleting it permanently or
        /// cancelling.
        /// </summary>
        private void tsbRecuperarExcluido_Click(object sender, EventArgs e)
        {
            if (txt_frmCliente_Id.Text.Trim() == "")
            {
                MessageBox.Show(LanguageManager.T("mb_11286bc617"), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }

            CargarDatosCliente();
            int idCliente = elementList.cli_id_client;
            // Reads the stored record rather than the grid row, so the check uses the current
            // database state.
            GetSetGlobal cliente = mclassTblCliente.consultarClientePorId(idCliente);
            if (cliente == null)
            {
                MessageBox.Show(LanguageManager.T("mb_81793b09cf"), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }
            if (cliente.cli_excluir != 1)
            {
                MessageBox.Show(LanguageManager.T(""), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }

            if (!mclassTblCliente.fa_VerificaDuplicadoClienteAtivo(idCliente, cliente.cli_nome))
            {
                if (MessageBox.Show(LanguageManager.T("mb_a324da4876"), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNo,
                    MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                    return;
                if (mclassTblCliente.recuperarExcluidoCliente(idCliente))
                {
                    cargar("");
                    LimpiarDatosCliente();
                    return;
                }
                MessageBox.Show(LanguageManager.T("mb_81793b09cf"), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }

            // Yes renames and recovers, No offers permanent deletion, and Cancel, the default
            // button, does nothing.
            DialogResult escolha = MessageBox.Show(
                LanguageManager.T("") + cliente.cli_nome + "'.\n" + LanguageManager.T("mb_ebe060e3fe")
                + LanguageManager.T("") + LanguageManager.T("") + LanguageManager.T(""),
                GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNoCancel,
                MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button3);
            if (escolha == DialogResult.Yes)
            {
                RenomearERecuperarCliente(idCliente, cliente.cli_nome);
                return;
            }
            if (escolha == DialogResult.No)
                ExcluirPermanenteClienteRecuperacaoBloqueada(idCliente);
        }

        /// <summary>
        /// Prompts until the name is free among active clients. An empty answer, which is also what
        /// the input box returns on Cancel, aborts without changes. The name is trimmed and
        /// upper-cased to match the edit fields.
        /// </summary>
        private void RenomearERecuperarCliente(int idCliente, string nomeAtual)
        {
            string novoNome;
            while (true)
            {
                novoNome = Microsoft.VisualBasic.Interaction.InputBox(LanguageManager.T("mb_fda0aa5fca"),
                    GlobalVariables.g_TextoGeralMensagem, nomeAtual, -1, -1).Trim().ToUpper();
                if (novoNome == "") return;
                if (!mclassTblCliente.fa_VerificaDuplicadoClienteAtivo(idCliente, novoNome)) break;
                MessageBox.Show(LanguageManager.T("") + novoNome + LanguageManager.T("mb_121c985456"),
                    GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }

            if (mclassTblCliente.recuperarExcluidoComNovoNomeCliente(idCliente, novoNome))
            {
                cargar("");
                LimpiarDatosCliente();
                return;
            }
            MessageBox.Show(LanguageManager.T("mb_81793b09cf"), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Hand);
        }

        /// <summary>
        /// Second confirmation before the permanent delete. excluirPermanenteComGuardaVinculos
        /// receives the link map, and only Sucesso reloads the list.
        /// </summary>
        private void ExcluirPermanenteClienteRecuperacaoBloqueada(int idCliente)
        {
            if (MessageBox.Show(LanguageManager.T("mb_bb9ba22983"), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNo,
                MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                return;
            if (new complexClass().excluirPermanenteComGuardaVinculos("client", "cli_id_client", idCliente, _mapaVinculosInternosCliente).Status == StatusExclusaoPermanente.Sucesso)
            {
                cargar("");
                LimpiarDatosCliente();
                return;
            }
            MessageBox.Show(LanguageManager.T(""), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Hand);
        }

        /// <summary>
        /// Only the name is mandatory, and a name made only of spaces counts as empty.
        /// </summary>
        private bool validaDados()
        {
            if (txtDescricao.Text.Trim() == "")
            {
                MessageBox.Show(LanguageManager.T(""), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Public counterpart of LimpiarDatosCliente for callers outside the form.
        /// </summary>
        public void limparDatos()
        {
            txt_frmCliente_Id.Text = "";
            txtDescricao.Text = "";
            txtUnidade.Text = "";
        }

        /// <summary>
        /// Permanent delete flow: read links through the shared map, refuse while any exist,
        /// confirm, then delete with the guarded call. The guard checks links again at delete time,
        /// so links created after the first check still block the delete.
        /// </summary>
        private void tsbExcluirPerm_Click(object sender, EventArgs e)
        {
            if (!validaDados()) return;
            CargarDatosCliente();

            ResultadoConsultaVinculos consulta = new complexClass().consultarVinculosInternos(_mapaVinculosInternosCliente, elementList.cli_id_client);
            // A failed link query stops the flow rather than treating the client as unlinked.
            if (consulta.Status != StatusConsultaVinculos.Ok)
            {
                MessageBox.Show(LanguageManager.T(""), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            if (consulta.Vinculos.Count > 0)
            {
                MessageBox.Show(LanguageManager.T("") + LanguageManager.T("") + complexClass.FormatarListaVinculos(consulta.Vinculos),
                    GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            if (MessageBox.Show(LanguageManager.T(""), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNo,
                MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                return;

            ResultadoExclusaoPermanente exclusao = new complexClass().excluirPermanenteComGuardaVinculos(
                "client", "cli_id_client", elementList.cli_id_client, _mapaVinculosInternosCliente);
            // Sucesso reloads; BloqueadoPorVinculos lists the links when it has them;
            // FalhaVerificacao and NadaExcluido each get their own message. Any other status falls
            // through to the error message after the switch.
            switch (exclusao.Status)
            {
                case StatusExclusaoPermanente.Sucesso:
                    cargar("");
                    limparDatos();
                    return;
                case StatusExclusaoPermanente.BloqueadoPorVinculos:
                    if (exclusao.Vinculos.Count > 0)
                    {
                        MessageBox.Show(LanguageManager.T("") + LanguageManager.T("") + complexClass.FormatarListaVinculos(exclusao.Vinculos),
                            GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        return;
                    }
                    MessageBox.Show(LanguageManager.T("") + LanguageManager.T(""), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                case StatusExclusaoPermanente.FalhaVerificacao:
                    MessageBox.Show(LanguageManager.T(""), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                case StatusExclusaoPermanente.NadaExcluido:
                    MessageBox.Show(LanguageManager.T("mb_ed286ddc2c"), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return;
            }
            MessageBox.Show(LanguageManager.T(""), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Hand);
        }

        /// <summary>
        /// Disposes the designer container. When the 4X finishing ran, the 4X fonts and images are
        /// released by AoDescartarForm4X, which is hooked to Disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls: a toolbar with progress, percentage and total on the left and
        /// right-aligned buttons, a read-only grid whose column order fixes the indexes used by the
        /// row cache, and the edit panel with id, name and unit fields.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(frmCliente));
            this.pnl_toolStrip = new Panel();
            this.toolStrip1 = new ToolStrip();
            this.tslTotalResultado = new ToolStripLabel();
            this.tssTotalResultado = new ToolStripSeparator();
            this.toolStripProgressBar = new ToolStripProgressBar();
            this.toolStripLabel = new ToolStripLabel();
            this.toolStripSeparator1 = new ToolStripSeparator();
            this.tsbSair = new ToolStripButton();
            this.tsbSalvarEnviar = new ToolStripButton();
            this.tsbGuardar = new ToolStripButton();
            this.tsbAdicinar = new ToolStripButton();
            this.tsbAlterar = new ToolStripButton();
            this.tsbExcluirPerm = new ToolStripButton();
            this.tsbRecuperarExcluido = new ToolStripButton();
            this.tsbAtualizar = new ToolStripButton();
            this.tsbExcluir = new ToolStripButton();
            this.tsbSendUpload = new ToolStripButton();
            this.tsbClearUpload = new ToolStripButton();
            this.panel1 = new Panel();
            this.dgvDatos = new DataGridView();
            this.Id = new DataGridViewTextBoxColumn();
            this.Cliente = new DataGridViewTextBoxColumn();
            this.cli_unidade = new DataGridViewTextBoxColumn();
            this.lp_fk_id_area_acesso = new DataGridViewTextBoxColumn();
            this.lp_fk_id_posto_acesso = new DataGridViewTextBoxColumn();
            this.lp_fk_id_grupo_acesso = new DataGridViewTextBoxColumn();
            this.txt_frmCliente_buscar = new TextBox();
            this.pnl_frmCliente_edt = new Panel();
            this.label1 = new Label();
            this.lbl_frmCliente_Descripcion = new Label();
            this.txt_frmCliente_Id = new TextBox();
            this.txtUnidade = new TextBox();
            this.txtDescricao = new TextBox();
            this.pnl_toolStrip.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.panel1.SuspendLayout();
            ((ISupportInitialize)this.dgvDatos).BeginInit();
            this.pnl_frmCliente_edt.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnl_toolStrip
            // 
            this.pnl_toolStrip.BackColor = SystemColors.Window;
            this.pnl_toolStrip.Controls.Add(this.toolStrip1);
            resources.ApplyResources(this.pnl_toolStrip, "pnl_toolStrip");
            this.pnl_toolStrip.Name = "pnl_toolStrip";
            // 
            // toolStrip1
            // 
            resources.ApplyResources(this.toolStrip1, "toolStrip1");
            this.toolStrip1.Items.AddRange(new ToolStripItem[] {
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
            this.tsbSair.Alignment = ToolStripItemAlignment.Right;
            this.tsbSair.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.tsbSair, "tsbSair");
            this.tsbSair.Name = "tsbSair";
            this.tsbSair.Click += new EventHandler(this.tsbSair_Click);
            // 
            // tsbSalvarEnviar
            // 
            this.tsbSalvarEnviar.Alignment = ToolStripItemAlignment.Right;
            this.tsbSalvarEnviar.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.tsbSalvarEnviar.Image = Properties.Resources.salvar_enviar;
            resources.ApplyResources(this.tsbSalvarEnviar, "tsbSalvarEnviar");
            this.tsbSalvarEnviar.Name = "tsbSalvarEnviar";
            // 
            // tsbGuardar
            // 
            this.tsbGuardar.Alignment = ToolStripItemAlignment.Right;
            this.tsbGuardar.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.tsbGuardar.Image = Properties.Resources.salvar;
            resources.ApplyResources(this.tsbGuardar, "tsbGuardar");
            this.tsbGuardar.Name = "tsbGuardar";
            // 
            // tsbAdicinar
            // 
            this.tsbAdicinar.Alignment = ToolStripItemAlignment.Right;
            this.tsbAdicinar.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.tsbAdicinar, "tsbAdicinar");
            this.tsbAdicinar.Name = "tsbAdicinar";
            this.tsbAdicinar.Click += new EventHandler(this.tsbAdicinar_Click);
            // 
            // tsbAlterar
            // 
            this.tsbAlterar.Alignment = ToolStripItemAlignment.Right;
            this.tsbAlterar.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.tsbAlterar, "tsbAlterar");
            this.tsbAlterar.Name = "tsbAlterar";
            this.tsbAlterar.Click += new EventHandler(this.tsbAlterar_Click);
            // 
            // tsbRecuperarExcluido
            // 
            this.tsbRecuperarExcluido.Alignment = ToolStripItemAlignment.Right;
            this.tsbRecuperarExcluido.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.tsbRecuperarExcluido, "tsbRecuperarExcluido");
            this.tsbRecuperarExcluido.Name = "tsbRecuperarExcluido";
            this.tsbRecuperarExcluido.Click += new EventHandler(this.tsbRecuperarExcluido_Click);
            // 
            // tsbAtualizar
            // 
            this.tsbAtualizar.Alignment = ToolStripItemAlignment.Right;
            this.tsbAtualizar.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.tsbAtualizar, "tsbAtualizar");
            this.tsbAtualizar.Name = "tsbAtualizar";
            this.tsbAtualizar.Click += new EventHandler(this.tsbAtualizar_Click);
            // 
            // tsbExcluirPerm
            // 
            this.tsbExcluirPerm.Alignment = ToolStripItemAlignment.Right;
            this.tsbExcluirPerm.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.tsbExcluirPerm, "tsbExcluirPerm");
            this.tsbExcluirPerm.Name = "tsbExcluirPerm";
            this.tsbExcluirPerm.Click += new EventHandler(this.tsbExcluirPerm_Click);
            // 
            // tsbExcluir
            // 
            this.tsbExcluir.Alignment = ToolStripItemAlignment.Right;
            this.tsbExcluir.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.tsbExcluir, "tsbExcluir");
            this.tsbExcluir.Name = "tsbExcluir";
            this.tsbExcluir.Click += new EventHandler(this.tsbExcluir_Click);
            // 
            // tsbSendUpload
            // 
            this.tsbSendUpload.Alignment = ToolStripItemAlignment.Right;
            this.tsbSendUpload.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.tsbSendUpload.Image = Properties.Resources.send_upload;
            resources.ApplyResources(this.tsbSendUpload, "tsbSendUpload");
            this.tsbSendUpload.Name = "tsbSendUpload";
            // 
            // tsbClearUpload
            // 
            this.tsbClearUpload.Alignment = ToolStripItemAlignment.Right;
            this.tsbClearUpload.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.tsbClearUpload, "tsbClearUpload");
            this.tsbClearUpload.Name = "tsbClearUpload";
            this.tsbClearUpload.Click += new EventHandler(this.tsbClearUpload_Click);
            // 
            // panel1
            // 
            this.panel1.BackColor = SystemColors.Window;
            this.panel1.Controls.Add(this.dgvDatos);
            this.panel1.Controls.Add(this.txt_frmCliente_buscar);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // dgvDatos
            // 
            this.dgvDatos.AllowUserToAddRows = false;
            this.dgvDatos.AllowUserToDeleteRows = false;
            resources.ApplyResources(this.dgvDatos, "dgvDatos");
            this.dgvDatos.BackgroundColor = SystemColors.Window;
            this.dgvDatos.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvDatos.Columns.AddRange(new DataGridViewColumn[] {
            this.Id,
            this.Cliente,
            this.cli_unidade,
            this.lp_fk_id_area_acesso,
            this.lp_fk_id_posto_acesso,
            this.lp_fk_id_grupo_acesso});
            this.dgvDatos.Name = "dgvDatos";
            this.dgvDatos.ReadOnly = true;
            this.dgvDatos.CellClick += new DataGridViewCellEventHandler(this.dgvDatos_CellClick);
            // 
            // Id
            // 
            resources.ApplyResources(this.Id, "Id");
            this.Id.Name = "Id";
            this.Id.ReadOnly = true;
            // 
            // Cliente
            // 
            resources.ApplyResources(this.Cliente, "Cliente");
            this.Cliente.Name = "Cliente";
            this.Cliente.ReadOnly = true;
            // 
            // cli_unidade
            // 
            resources.ApplyResources(this.cli_unidade, "cli_unidade");
            this.cli_unidade.Name = "cli_unidade";
            this.cli_unidade.ReadOnly = true;
            // 
            // lp_fk_id_area_acesso
            // 
            resources.ApplyResources(this.lp_fk_id_area_acesso, "lp_fk_id_area_acesso");
            this.lp_fk_id_area_acesso.Name = "lp_fk_id_area_acesso";
            this.lp_fk_id_area_acesso.ReadOnly = true;
            // 
            // lp_fk_id_posto_acesso
            // 
            resources.ApplyResources(this.lp_fk_id_posto_acesso, "lp_fk_id_posto_acesso");
            this.lp_fk_id_posto_acesso.Name = "lp_fk_id_posto_acesso";
            this.lp_fk_id_posto_acesso.ReadOnly = true;
            // 
            // lp_fk_id_grupo_acesso
            // 
            resources.ApplyResources(this.lp_fk_id_grupo_acesso, "lp_fk_id_grupo_acesso");
            this.lp_fk_id_grupo_acesso.Name = "lp_fk_id_grupo_acesso";
            this.lp_fk_id_grupo_acesso.ReadOnly = true;
            // 
            // txt_frmCliente_buscar
            // 
            resources.ApplyResources(this.txt_frmCliente_buscar, "txt_frmCliente_buscar");
            this.txt_frmCliente_buscar.Name = "txt_frmCliente_buscar";
            this.txt_frmCliente_buscar.TextChanged += new EventHandler(this.txt_frmCliente_buscar_TextChanged_1);
            // 
            // pnl_frmCliente_edt
            // 
            this.pnl_frmCliente_edt.BackColor = SystemColors.Window;
            this.pnl_frmCliente_edt.Controls.Add(this.label1);
            this.pnl_frmCliente_edt.Controls.Add(this.lbl_frmCliente_Descripcion);
            this.pnl_frmCliente_edt.Controls.Add(this.txt_frmCliente_Id);
            this.pnl_frmCliente_edt.Controls.Add(this.txtUnidade);
            this.pnl_frmCliente_edt.Controls.Add(this.txtDescricao);
            resources.ApplyResources(this.pnl_frmCliente_edt, "pnl_frmCliente_edt");
            this.pnl_frmCliente_edt.Name = "pnl_frmCliente_edt";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // lbl_frmCliente_Descripcion
            // 
            resources.ApplyResources(this.lbl_frmCliente_Descripcion, "lbl_frmCliente_Descripcion");
            this.lbl_frmCliente_Descripcion.Name = "lbl_frmCliente_Descripcion";
            // 
            // txt_frmCliente_Id
            // 
            resources.ApplyResources(this.txt_frmCliente_Id, "txt_frmCliente_Id");
            this.txt_frmCliente_Id.Name = "txt_frmCliente_Id";
            this.txt_frmCliente_Id.ReadOnly = true;
            // 
            // txtUnidade
            // 
            resources.ApplyResources(this.txtUnidade, "txtUnidade");
            this.txtUnidade.Name = "txtUnidade";
            this.txtUnidade.TextChanged += new EventHandler(this.TxtFrmClienteUnidade_TextChanged);
            // 
            // txtDescricao
            // 
            resources.ApplyResources(this.txtDescricao, "txtDescricao");
            this.txtDescricao.Name = "txtDescricao";
            this.txtDescricao.TextChanged += new EventHandler(this.Txt_frmCliente_Descricao_TextChanged);
            // 
            // frmCliente
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.pnl_toolStrip);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.pnl_frmCliente_edt);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "frmCliente";
            this.Load += new EventHandler(this.frmCliente_Load);
            this.pnl_toolStrip.ResumeLayout(false);
            this.pnl_toolStrip.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((ISupportInitialize)this.dgvDatos).EndInit();
            this.pnl_frmCliente_edt.ResumeLayout(false);
            this.pnl_frmCliente_edt.PerformLayout();
            this.ResumeLayout(false);
        }

        // ───────────────────────────────────────────────────────────────────
        //  Visual 4X. O layout original continua no Designer; em runtime os blocos
        //  ganham uma janela branca, cartoes, ficha 440px e grade plana.
        // ───────────────────────────────────────────────────────────────────
        private sealed class PosicaoOriginal4X
        {
            /// <summary>
            /// Snapshot of one moved block (parent, z-index, dock, anchor and bounds), replayed by
            /// DesfazerTroca4X to put the block back where it was.
            /// </summary>
            public Control Controle;
            public Control Pai;
            public int Indice;
            public DockStyle Dock;
            public AnchorStyles Anchor;
            public Rectangle Limites;
        }

        private sealed class PainelDesenhado4X : Panel
        {
            /// <summary>
            /// User painting with optimized double buffering and redraw on resize, so the drawn
            /// borders and headers repaint cleanly when the window is resized.
            /// </summary>
            public PainelDesenhado4X()
            {
                SetStyle(ControlStyles.UserPaint
                    | ControlStyles.OptimizedDoubleBuffer
                    | ControlStyles.ResizeRedraw
                    | ControlStyles.AllPaintingInWmPaint, true);
                Tag = "keep-font";
            }
        }

        /// <summary>
        /// Screen DPI divided by 96, set by CapturarEstado4X; every pixel constant passes through
        /// E4X with this value.
        /// </summary>
        private float mEscala4X = 1f;
        /// <summary>
        /// Set before the first build attempt, so a failed attempt is never repeated by
        /// OnCreateControl or OnShown.
        /// </summary>
        private bool mVisual4XTentado;
        /// <summary>
        /// True only after the blocks were moved into the cards; most later 4X steps check it
        /// before doing anything.
        /// </summary>
        private bool mVisual4XAplicado;
        /// <summary>
        /// Set by the temporary Load handler in OnCreateControl.
        /// </summary>
        private bool mLoadConcluido4X;
        /// <summary>
        /// Picker mode means ChildFormOpacity is above zero. In this mode the write buttons are
        /// removed and no links card is built.
        /// </summary>
        private bool mModoSeletor4X;
        private bool mFichaVisivel4X;
        /// <summary>
        /// Set once AjustarAoChamador4X has read the caller's settings. It also lets
        /// AplicarAcabamento4X build the links card at once when the mode is already known.
        /// </summary>
        private bool mModoDoChamadorConhecido4X;
        /// <summary>
        /// Edit panel height captured before the panel is moved; it sizes the form card.
        /// </summary>
        private int mAlturaEdicao4X;
        /// <summary>
        /// Palette for the runtime look; the remaining colors come from Tema4X.
        /// </summary>
        private static readonly Color V4X_FUNDO_AREA = Color.FromArgb(238, 241, 245);
        private static readonly Color V4X_LINHA_PAR = Color.FromArgb(250, 251, 252);
        private static readonly Color V4X_SELECAO = Color.FromArgb(239, 235, 255);
        private static readonly Color V4X_CONTAGEM_FUNDO = Color.FromArgb(227, 231, 238);
        private static readonly Color V4X_COR_EXCLUIDO = Color.FromArgb(255, 180, 180);
        private static readonly Color V4X_OK = Color.FromArgb(31, 157, 99);
        private static readonly Color V4X_OK_FUNDO = Color.FromArgb(230, 245, 238);
        private static readonly Color V4X_ATENCAO_FUNDO = Color.FromArgb(255, 244, 214);
        private static readonly Color V4X_ERRO = Color.FromArgb(196, 43, 28);
        private static readonly Color V4X_ERRO_FUNDO = Color.FromArgb(253, 231, 233);
        private static readonly Color V4X_BARRA_TRILHO = Color.FromArgb(227, 231, 238);
        private static readonly Color V4X_BARRA_VALOR = Color.FromArgb(185, 170, 245);
        /// <summary>
        /// Words skipped when picking monogram letters; see Monograma4X.
        /// </summary>
        private static readonly string[] V4X_PALAVRAS_FORA_MONOGRAMA =
            { "DEL", "DE", "LOS", "LAS", "SAC", "SAA", "LTDA", "CORP", "INC", "THE" };
        /// <summary>
        /// Window bounds, border style, maximize box and minimum size, saved by AjustarJanela4X so
        /// that DesfazerJanela4X can restore them.
        /// </summary>
        private Rectangle mLimitesJanelaOriginais4X;
        private FormBorderStyle mBordaJanelaOriginal4X;
        private bool mMaximizarOriginal4X;
        private Size mTamanhoMinimoOriginal4X;
        private bool mJanelaAjustada4X;
        private PainelDesenhado4X mRaiz4X;
        private Panel mColunaFicha4X;
        private Panel mEspacoColuna4X;
        private PainelDesenhado4X mCartaoFicha4X;
        private PainelDesenhado4X mCabecalhoFicha4X;
        private Panel mCorpoFicha4X;
        private PainelDesenhado4X mCartaoLista4X;
        /// <summary>
        /// Moved blocks in the order they were moved; DesfazerTroca4X undoes them in reverse.
        /// </summary>
        private readonly List<PosicaoOriginal4X> mPosicoes4X = new List<PosicaoOriginal4X>();
        /// <summary>
        /// Bitmaps and other disposables created for the 4X look, released when the form is
        /// disposed.
        /// </summary>
        private readonly List<Image> mImagens4X = new List<Image>();
        private readonly List<IDisposable> mDescartaveis4X = new List<IDisposable>();
        private Font mFonteTitulo4X;
        private Image mIconeFicha4X;
        /// <summary>
        /// Visible is false whenever a parent is hidden, so before the form is shown it reports
        /// false for every child. The non-public Control.GetState with the visible-state flag
        /// returns the control's own setting instead. If reflection fails, the method falls back to
        /// Visible.
        /// </summary>
        private static bool VisivelProprio4X(Control controle)
        {
            try
            {
                // Looked up once and kept in a static field shared by all instances.
                if (mObterEstadoControle4X == null)
                    mObterEstadoControle4X = typeof(Control).GetMethod(
                        "GetState", BindingFlags.Instance | BindingFlags.NonPublic, null,
                        new[] { typeof(int) }, null);
                if (mObterEstadoControle4X != null)
                    return (bool)mObterEstadoControle4X.Invoke(controle, new object[] { V4X_ESTADO_VISIVEL });
            }
            catch (Exception ex) { ErroHelper.Registrar(ex, "frmCliente.VisivelProprio4X"); }
            return controle.Visible;
        }
        /// <summary>
        /// Layout sizes in 96-DPI pixels, scaled through E4X: spacing, form column width, card
        /// header height, target and minimum window sizes for the full and picker layouts, and the
        /// margin kept from the screen edge.
        /// </summary>
        private const int V4X_ESPACO = 10;
        private const int V4X_LARGURA_COLUNA_FICHA = 440;
        private const int V4X_ALTURA_CABECALHO_CARTAO = 46;
        private const int V4X_LARGURA_JANELA = 1200;
        private const int V4X_ALTURA_JANELA = 760;
        private const int V4X_LARGURA_JANELA_SELETOR = 820;
        private const int V4X_ALTURA_JANELA_SELETOR = 620;
        private const int V4X_LARGURA_MINIMA = 900;
        private const int V4X_ALTURA_MINIMA = 560;
        private const int V4X_LARGURA_MINIMA_SELETOR = 560;
        private const int V4X_ALTURA_MINIMA_SELETOR = 420;
        private const int V4X_FOLGA_TELA = 40;
        private const int V4X_ESTADO_VISIVEL = 0x02;
        // Reflection resolvida uma unica vez: o metodo e do .NET Framework e nao
        // muda entre chamadas, nao ha motivo para refazer a pesquisa por membro.
        private static MethodInfo mObterEstadoControle4X;
        /// <summary>
        /// Called from the constructor: applies the form icon, then attempts the runtime layout
        /// once.
        /// </summary>
        private void PrepararVisual4X()
        {
            LANLENOR.Class.Icone4X.Aplicar(this);
            AplicarVisual4X();
        }

        /// <summary>
        /// All 4X texts share the frmCliente_V4X_ key prefix.
        /// </summary>
        private static string Texto4X(string chave)
        {
            return LanguageManager.T(V4X_PREFIXO_TEXTO + chave);
        }

        /// <summary>
        /// Registers a disposable for release on Disposed and returns it, so creation and
        /// registration fit on one line.
        /// </summary>
        private T Guardar4X<T>(T recurso) where T : IDisposable
        {
            mDescartaveis4X.Add(recurso);
            return recurso;
        }

        /// <summary>
        /// For a form, Load is raised inside base.OnCreateControl, and a temporary handler records
        /// whether it fired. Only then has frmCliente_Load run its synchronous part, with the
        /// caller's ChildFormOpacity and PanelEditVisible already in place, so the layout can be
        /// matched to the caller.
        /// </summary>
        protected override void OnCreateControl()
        {
            EventHandler concluirLoad = (s, e) => mLoadConcluido4X = true;
            Load += concluirLoad;
            // The handler is removed in finally, so it cannot stay attached if
            // base.OnCreateControl throws.
            try { base.OnCreateControl(); }
            finally { Load -= concluirLoad; }
            if (mLoadConcluido4X)
            {
                AplicarVisual4X();
                AjustarAoChamador4X();
            }
        }

        /// <summary>
        /// Runs once per form, after Load. It derives picker mode and card visibility from the
        /// caller's properties, resizes the window for that mode, lays out the root again, removes
        /// write buttons in picker mode and builds the links card. Errors are logged so the form
        /// still opens.
        /// </summary>
        private void AjustarAoChamador4X()
        {
            if (!mVisual4XAplicado || mModoDoChamadorConhecido4X) return;
            mModoDoChamadorConhecido4X = true;
            try
            {
                bool seletor = ChildFormOpacity > 0d;
                // Outside picker mode the form card is always shown; in picker mode it is shown
                // only when the caller asked for the edit panel.
                bool fichaVisivel = !seletor || PanelEditVisible;
                mModoSeletor4X = seletor;
                mFichaVisivel4X = fichaVisivel;
                AjustarJanela4X();
                AplicarVisibilidadeFicha4X();
                mRaiz4X.Bounds = AreaDaRaiz4X();
                RemoverBotoesGravacaoSeletor4X();
                ExecutarAcabamento4X(MontarVinculos4X, "MontarVinculos4X");
                AtualizarTextos4X();
            }
            catch (Exception ex) { ErroHelper.Registrar(ex, GetType().Name + ".AjustarAoChamador4X"); }
        }

        /// <summary>
        /// AplicarVisual4X returns at once after its first attempt. TornarOpaca4X runs after
        /// base.OnShown, so the form is already visible when its opacity is raised.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            AplicarVisual4X();
            base.OnShown(e);
            TornarOpaca4X();
        }

        /// <summary>
        /// Ctrl+F focuses the search box and selects its text, but only once the 4X layout is in
        /// place and the box can take focus; every other key goes to the default handling.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (mVisual4XAplicado && keyData == (Keys.F | Keys.Control)
                && txt_frmCliente_buscar.Visible && txt_frmCliente_buscar.Enabled)
            {
                txt_frmCliente_buscar.Focus();
                txt_frmCliente_buscar.SelectAll();
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// After Load the caller may have changed the edit panel's own visibility. The card column
        /// follows that flag, and write buttons are removed again for picker mode.
        /// </summary>
        private void AoConcluirLoad4X()
        {
            if (!mVisual4XAplicado) return;
            try
            {
                TornarOpaca4X();
                bool visivel = VisivelProprio4X(pnl_frmCliente_edt);
                if (visivel != mFichaVisivel4X)
                {
                    mFichaVisivel4X = visivel;
                    AplicarVisibilidadeFicha4X();
                }
                RemoverBotoesGravacaoSeletor4X();
            }
            catch (Exception ex)
            {
                ErroHelper.Registrar(ex, GetType().Name + ".AoConcluirLoad4X");
            }
        }

        /// <summary>
        /// Builds the layout in two phases. First the structure is created and attached hidden, and
        /// any failure there discards it and leaves the designer layout in place. Then
        /// TrocarBlocos4X moves the blocks in, and the finishing steps run only if that succeeds.
        /// </summary>
        private void AplicarVisual4X()
        {
            if (mVisual4XTentado) return;
            mVisual4XTentado = true;
            // A estrutura visual é criada toda fora da árvore visível e arrumada
            // antes de pegar qualquer controle original. Assim, uma falha ao criar
            // a janela central não acontece no meio do layout e não reaparece como
            // tela branca no próximo OnShown.
            try
            {
                AlinharFonteBase4X();
                CapturarEstado4X();
                CarregarRecursos4X();
                MontarEstrutura4X();
                AnexarEstrutura4X();
            }
            catch (Exception ex)
            {
                ErroHelper.Registrar(ex, GetType().Name + ".AplicarVisual4X.Montar");
                DescartarEstrutura4X();
                return;
            }

            if (!TrocarBlocos4X()) return;
            mVisual4XAplicado = true;
            AplicarAcabamento4X();
        }

        /// <summary>
        /// Adopts the system message-box font family and size while keeping the current style.
        /// Nothing changes when the family matches and the sizes differ by less than 0.1 point.
        /// </summary>
        private void AlinharFonteBase4X()
        {
            using (Font fonte = SystemFonts.MessageBoxFont)
            {
                Font atual = Font;
                if (fonte == null || atual == null) return;
                if (atual.FontFamily.Name == fonte.FontFamily.Name
                    && Math.Abs(atual.Size - fonte.Size) < 0.1f) return;
                Font = new Font(fonte.FontFamily, fonte.Size, atual.Style, GraphicsUnit.Point);
            }
        }

        /// <summary>
        /// Captures the mode and the edit panel height before the panel moves, plus the DPI scale:
        /// 120 DPI gives 1.25 and 144 gives 1.5. Without a handle it measures the screen through a
        /// desktop Graphics.
        /// </summary>
        private void CapturarEstado4X()
        {
            mModoSeletor4X = ChildFormOpacity > 0d;
            mFichaVisivel4X = !mModoSeletor4X || PanelEditVisible;
            mAlturaEdicao4X = pnl_frmCliente_edt.Height;
            using (Graphics g = IsHandleCreated ? CreateGraphics() : Graphics.FromHwnd(IntPtr.Zero))
                mEscala4X = g.DpiX > 0 ? g.DpiX / 96f : 1f;
        }

        /// <summary>
        /// Title font and the 20-pixel form icon used by the empty card header.
        /// </summary>
        private void CarregarRecursos4X()
        {
            mFonteTitulo4X = new Font("Segoe UI Semibold", 10.5f, FontStyle.Regular, GraphicsUnit.Point);
            mIconeFicha4X = Icone4X("cliente", 20, null, Tema4X.Fundo);
        }

        /// <summary>
        /// Scales a 96-DPI length and rounds it: at scale 1.5, the 46-pixel header becomes 69 and
        /// the 440-pixel column becomes 660.
        /// </summary>
        private int E4X(int px) { return (int)Math.Round(px * mEscala4X); }

        /// <summary>
        /// Icons are drawn at the scaled size and tracked in mImagens4X for disposal.
        /// </summary>
        private Bitmap Icone4X(string icone, int tamanho, Color? corUnica, Color fundo)
        {
            Bitmap bitmap = FamiliaIcones4X.Criar(icone, E4X(tamanho), corUnica, fundo);
            mImagens4X.Add(bitmap);
            return bitmap;
        }

        /// <summary>
        /// Builds the hidden root: form column on the left, a spacer, and the list card filling the
        /// rest. Docking lays out children from the highest z-index down, so index 2 (the form
        /// column) takes the left edge first, then the spacer, and the Fill card gets what remains.
        /// </summary>
        private void MontarEstrutura4X()
        {
            mRaiz4X = new PainelDesenhado4X();
            mRaiz4X.Name = "pnlRaiz4X";
            mRaiz4X.Dock = DockStyle.Fill;
            mRaiz4X.BackColor = V4X_FUNDO_AREA;
            mRaiz4X.Padding = new Padding(E4X(V4X_ESPACO));
            mRaiz4X.Visible = false;

            CriarColunaFicha4X();
            CriarCartaoLista4X();

            mEspacoColuna4X = new Panel();
            mEspacoColuna4X.Name = "pnlEspacoColuna4X";
            mEspacoColuna4X.Dock = DockStyle.Left;
            mEspacoColuna4X.Width = E4X(V4X_ESPACO);
            mEspacoColuna4X.BackColor = V4X_FUNDO_AREA;
            mEspacoColuna4X.Tag = "keep-font";

            mRaiz4X.Controls.Add(mColunaFicha4X);
            mRaiz4X.Controls.Add(mEspacoColuna4X);
            mRaiz4X.Controls.Add(mCartaoLista4X);
            mRaiz4X.Controls.SetChildIndex(mCartaoLista4X, 0);
            mRaiz4X.Controls.SetChildIndex(mEspacoColuna4X, 1);
            mRaiz4X.Controls.SetChildIndex(mColunaFicha4X, 2);
        }

        /// <summary>
        /// Column holding one card, made of a header strip and a body that will receive the edit
        /// panel. Card height is header plus edit panel plus 2 for the 1-pixel border above and
        /// below, so at scale 1 an edit panel of 134 gives 182.
        /// </summary>
        private void CriarColunaFicha4X()
        {
            mColunaFicha4X = new Panel();
            mColunaFicha4X.Name = "pnlColunaFicha4X";
            mColunaFicha4X.Dock = DockStyle.Left;
            mColunaFicha4X.Width = E4X(V4X_LARGURA_COLUNA_FICHA);
            mColunaFicha4X.BackColor = V4X_FUNDO_AREA;
            mColunaFicha4X.Tag = "keep-font";

            mCartaoFicha4X = NovoCartao4X("pnlCartaoFicha4X");
            mCartaoFicha4X.Dock = DockStyle.Top;
            mCartaoFicha4X.Height = E4X(V4X_ALTURA_CABECALHO_CARTAO) + mAlturaEdicao4X + 2;

            mCabecalhoFicha4X = new PainelDesenhado4X();
            mCabecalhoFicha4X.Name = "pnlCabecalhoFicha4X";
            mCabecalhoFicha4X.Dock = DockStyle.Top;
            mCabecalhoFicha4X.Height = E4X(V4X_ALTURA_CABECALHO_CARTAO);
            mCabecalhoFicha4X.BackColor = Tema4X.Fundo;
            mCabecalhoFicha4X.Paint += DesenharCabecalhoFicha4X;

            mCorpoFicha4X = new Panel();
            mCorpoFicha4X.Name = "pnlCorpoFicha4X";
            mCorpoFicha4X.Dock = DockStyle.Fill;
            mCorpoFicha4X.BackColor = Tema4X.Fundo;
            mCorpoFicha4X.Tag = "keep-font";

            mCartaoFicha4X.Controls.Add(mCabecalhoFicha4X);
            mCartaoFicha4X.Controls.Add(mCorpoFicha4X);
            // The body goes to index 0, so the Top header docks first and the body fills the space
            // below it.
            mCartaoFicha4X.Controls.SetChildIndex(mCorpoFicha4X, 0);
            mColunaFicha4X.Controls.Add(mCartaoFicha4X);
        }

        private void CriarCartaoLista4X()
        {
            mCartaoLista4X = NovoCartao4X("pnlCartaoLista4X");
            mCartaoLista4X.Dock = DockStyle.Fill;
        }

        /// <summary>
        /// Cards pad 1 pixel so docked children leave visible the border drawn by
        /// DesenharBordaCartao4X.
        /// </summary>
        private PainelDesenhado4X NovoCartao4X(string nome)
        {
            PainelDesenhado4X cartao = new PainelDesenhado4X();
            cartao.Name = nome;
            cartao.BackColor = Tema4X.Fundo;
            cartao.Padding = new Padding(1);
            cartao.Paint += DesenharBordaCartao4X;
            return cartao;
        }

        /// <summary>
        /// Width - 1 and Height - 1 keep the 1-pixel rectangle inside the client area.
        /// </summary>
        private void DesenharBordaCartao4X(object sender, PaintEventArgs e)
        {
            Control c = sender as Control;
            if (c == null) return;
            using (Pen pen = new Pen(Tema4X.Borda))
                e.Graphics.DrawRectangle(pen, 0, 0, c.Width - 1, c.Height - 1);
        }

        /// <summary>
        /// Draws the selected client when there is one and the form title otherwise, then the
        /// bottom separator. Errors are logged, so a paint failure does not escape as an exception
        /// on every repaint.
        /// </summary>
        private void DesenharCabecalhoFicha4X(object sender, PaintEventArgs e)
        {
            try
            {
                Graphics g = e.Graphics;
                Control cabecalho = mCabecalhoFicha4X;

                if (!DesenharClienteNoCabecalho4X(g, cabecalho))
                    DesenharCabecalhoVazio4X(g, cabecalho);

                using (Pen pen = new Pen(Tema4X.Borda))
                    g.DrawLine(pen, 0, cabecalho.Height - 1, cabecalho.Width, cabecalho.Height - 1);
            }
            catch (Exception ex) { ErroHelper.Registrar(ex, "frmCliente.DesenharCabecalhoFicha4X"); }
        }

        /// <summary>
        /// Icon first, then the form Text clipped with an ellipsis. The nothing-selected hint is
        /// drawn only when more than 40 scaled pixels remain after the title.
        /// </summary>
        private void DesenharCabecalhoVazio4X(Graphics g, Control cabecalho)
        {
            int x = E4X(14);
            if (mIconeFicha4X != null)
            {
                g.DrawImage(mIconeFicha4X, x, (cabecalho.Height - mIconeFicha4X.Height) / 2, mIconeFicha4X.Width, mIconeFicha4X.Height);
                x += mIconeFicha4X.Width + E4X(V4X_ESPACO);
            }
            int largura = Math.Max(0, cabecalho.Width - E4X(14));
            Size tamanho = TextRenderer.MeasureText(g, Text, mFonteTitulo4X, Size.Empty,
                TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
            Rectangle titulo = new Rectangle(x, 0, Math.Max(0, Math.Min(tamanho.Width, largura - x)), cabecalho.Height);
            TextRenderer.DrawText(g, Text, mFonteTitulo4X, titulo, Tema4X.Texto,
                TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);

            // Só revela o apoio quando o cartão é largo e o nome deixou espaço livre.
            int x2 = titulo.Right + E4X(V4X_ESPACO);
            if (mFonteSub4X != null && largura - x2 > E4X(40))
            {
                Rectangle suporte = new Rectangle(x2, 0, largura - x2, cabecalho.Height);
                TextRenderer.DrawText(g, Texto4X("nenhumSelecionado"), mFonteSub4X, suporte, Tema4X.Texto3,
                    TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
            }
        }

        /// <summary>
        /// Adds the hidden root above the designer panels. When the form already has a handle,
        /// child handles are forced now, so a creation failure happens inside the try of
        /// AplicarVisual4X and the structure is discarded.
        /// </summary>
        private void AnexarEstrutura4X()
        {
            Controls.Add(mRaiz4X);
            mRaiz4X.BringToFront();
            if (!IsHandleCreated) return;

            ForcarHandle4X(mRaiz4X);
            ForcarHandle4X(mColunaFicha4X);
            ForcarHandle4X(mCartaoFicha4X);
            ForcarHandle4X(mCorpoFicha4X);
            ForcarHandle4X(mCartaoLista4X);
        }

        /// <summary>
        /// Reading Handle creates the handle; a zero handle is turned into an exception.
        /// </summary>
        private static void ForcarHandle4X(Control controle)
        {
            if (controle.Handle == IntPtr.Zero)
                throw new InvalidOperationException("Handle nao criado: " + controle.Name);
        }

        /// <summary>
        /// Resizes the window, moves the edit panel into the form card and the list panel into the
        /// list card, then shows the root. Any exception puts every moved block back, restores the
        /// window and discards the structure, returning false so no finishing step runs.
        /// </summary>
        private bool TrocarBlocos4X()
        {
            try
            {
                AjustarJanela4X();
                mRaiz4X.Bounds = AreaDaRaiz4X();
                MoverBloco4X(pnl_frmCliente_edt, mCorpoFicha4X, DockStyle.Fill);
                MoverBloco4X(panel1, mCartaoLista4X, DockStyle.Fill);
                AplicarVisibilidadeFicha4X();
                mRaiz4X.Visible = true;
                return true;
            }
            catch (Exception ex)
            {
                ErroHelper.Registrar(ex, GetType().Name + ".TrocarBlocos4X");
                DesfazerTroca4X();
                return false;
            }
        }

        /// <summary>
        /// Saves the window's state, then sizes it for the mode, capped by the working area minus a
        /// 40-pixel margin. At scale 1 on a 1366x728 area, the full layout gets 1200x688 with a
        /// minimum of 900x560; the minimum never exceeds the target.
        /// </summary>
        private void AjustarJanela4X()
        {
            mLimitesJanelaOriginais4X = Bounds;
            mBordaJanelaOriginal4X = FormBorderStyle;
            mMaximizarOriginal4X = MaximizeBox;
            mTamanhoMinimoOriginal4X = MinimumSize;
            mJanelaAjustada4X = true;

            // Without the form card, the smaller picker sizes are used.
            bool seletor = !mFichaVisivel4X;
            Rectangle area = IsHandleCreated
                ? Screen.FromControl(this).WorkingArea
                : Screen.FromPoint(Cursor.Position).WorkingArea;
            int larguraObjetivo = Math.Min(
                E4X(seletor ? V4X_LARGURA_JANELA_SELETOR : V4X_LARGURA_JANELA),
                area.Width - E4X(V4X_FOLGA_TELA));
            int alturaObjetivo = Math.Min(
                E4X(seletor ? V4X_ALTURA_JANELA_SELETOR : V4X_ALTURA_JANELA),
                area.Height - E4X(V4X_FOLGA_TELA));
            int minimaLargura = Math.Min(E4X(seletor ? V4X_LARGURA_MINIMA_SELETOR : V4X_LARGURA_MINIMA), larguraObjetivo);
            int minimaAltura = Math.Min(E4X(seletor ? V4X_ALTURA_MINIMA_SELETOR : V4X_ALTURA_MINIMA), alturaObjetivo);

            FormBorderStyle = FormBorderStyle.Sizable;
            MaximizeBox = true;
            MinimumSize = new Size(minimaLargura, minimaAltura);
            Size = new Size(larguraObjetivo, alturaObjetivo);
            // With a handle the window is centered now; otherwise the start position centers it
            // when it is shown.
            if (IsHandleCreated)
                CenterToScreen();
            else
                StartPosition = FormStartPosition.CenterScreen;
        }

        /// <summary>
        /// The root covers the client area above the toolbar panel. The toolbar height is left out
        /// only when the panel's own visible flag is set.
        /// </summary>
        private Rectangle AreaDaRaiz4X()
        {
            int alturaBarra = VisivelProprio4X(pnl_toolStrip) ? pnl_toolStrip.Height : 0;
            return new Rectangle(0, 0, ClientSize.Width, Math.Max(0, ClientSize.Height - alturaBarra));
        }

        /// <summary>
        /// The spacer follows the column, so no empty gap remains when the form card is hidden.
        /// </summary>
        private void AplicarVisibilidadeFicha4X()
        {
            if (mColunaFicha4X == null || mEspacoColuna4X == null) return;
            mColunaFicha4X.Visible = mFichaVisivel4X;
            mEspacoColuna4X.Visible = mFichaVisivel4X;
        }

        /// <summary>
        /// Records where the block was, then reparents it and docks it into the card.
        /// </summary>
        private void MoverBloco4X(Control bloco, Control destino, DockStyle encaixe)
        {
            PosicaoOriginal4X posicao = new PosicaoOriginal4X();
            posicao.Controle = bloco;
            posicao.Pai = bloco.Parent;
            posicao.Indice = bloco.Parent != null ? bloco.Parent.Controls.GetChildIndex(bloco) : 0;
            posicao.Dock = bloco.Dock;
            posicao.Anchor = bloco.Anchor;
            posicao.Limites = bloco.Bounds;
            mPosicoes4X.Add(posicao);

            bloco.Parent = destino;
            bloco.Dock = encaixe;
        }

        /// <summary>
        /// Undoes moves newest first. Dock is cleared before reparenting so the saved bounds can be
        /// applied, then anchor and dock are restored. Each block is restored independently, so one
        /// failure does not stop the others.
        /// </summary>
        private void DesfazerTroca4X()
        {
            for (int i = mPosicoes4X.Count - 1; i >= 0; i--)
            {
                PosicaoOriginal4X p = mPosicoes4X[i];
                try
                {
                    p.Controle.Dock = DockStyle.None;
                    p.Controle.Parent = p.Pai;
                    if (p.Pai != null) p.Pai.Controls.SetChildIndex(p.Controle, p.Indice);
                    p.Controle.Bounds = p.Limites;
                    p.Controle.Anchor = p.Anchor;
                    p.Controle.Dock = p.Dock;
                }
                catch (Exception ex) { ErroHelper.Registrar(ex, "frmCliente.DesfazerTroca4X"); }
            }
            mPosicoes4X.Clear();
            DesfazerJanela4X();
            DescartarEstrutura4X();
        }

        /// <summary>
        /// Only undoes a window that AjustarJanela4X changed. MinimumSize is restored before the
        /// bounds, so a smaller saved size is accepted.
        /// </summary>
        private void DesfazerJanela4X()
        {
            if (!mJanelaAjustada4X) return;
            try
            {
                MinimumSize = mTamanhoMinimoOriginal4X;
                FormBorderStyle = mBordaJanelaOriginal4X;
                MaximizeBox = mMaximizarOriginal4X;
                Bounds = mLimitesJanelaOriginais4X;
                mJanelaAjustada4X = false;
            }
            catch (Exception ex) { ErroHelper.Registrar(ex, GetType().Name + ".DesfazerJanela4X"); }
        }

        /// <summary>
        /// Disposing the root would also dispose any designer block still inside it, so if either
        /// block is still there the root is only hidden.
        /// </summary>
        private void DescartarEstrutura4X()
        {
            if (mRaiz4X == null) return;
            try
            {
                Control[] blocosOriginais = { pnl_frmCliente_edt, panel1 };
                foreach (Control bloco in blocosOriginais)
                {
                    if (EstaDentroDe4X(bloco, mRaiz4X))
                    {
                        mRaiz4X.Visible = false;
                        return;
                    }
                }

                Controls.Remove(mRaiz4X);
                mRaiz4X.Dispose();
                mRaiz4X = null;
            }
            catch (Exception ex) { ErroHelper.Registrar(ex, "frmCliente.DescartarEstrutura4X"); }
        }

        /// <summary>
        /// Walks up the parent chain to the top.
        /// </summary>
        private static bool EstaDentroDe4X(Control controle, Control ancestral)
        {
            for (Control atual = controle; atual != null; atual = atual.Parent)
                if (atual == ancestral) return true;
            return false;
        }

        /// <summary>
        /// Each finishing step runs on its own. The links card is built here only if the caller's
        /// mode is already known; otherwise AjustarAoChamador4X builds it.
        /// </summary>
        private void AplicarAcabamento4X()
        {
            ExecutarAcabamento4X(ReestilizarBarra4X, "ReestilizarBarra4X");
            ExecutarAcabamento4X(LigarEventos4X, "LigarEventos4X");
            ExecutarAcabamento4X(EstilizarFicha4X, "EstilizarFicha4X");
            ExecutarAcabamento4X(EstilizarLista4X, "EstilizarLista4X");
            if (mModoDoChamadorConhecido4X)
                ExecutarAcabamento4X(MontarVinculos4X, "MontarVinculos4X");
            ExecutarAcabamento4X(AtualizarTextos4X, "AtualizarTextos4X");
        }

        // Uma falha em um detalhe pontual não devolve a janela para a aparência antiga.
        private static void ExecutarAcabamento4X(Action passo, string nome)
        {
            try { passo(); }
            catch (Exception ex) { ErroHelper.Registrar(ex, "frmCliente." + nome); }
        }

        /// <summary>
        /// Picker callers open the form translucent through ChildFormOpacity. Once the 4X layout is
        /// up and the form is visible, full opacity is restored and the window, its frame and its
        /// children are redrawn through RedrawWindow.
        /// </summary>
        private void TornarOpaca4X()
        {
            if (!mVisual4XAplicado || !IsHandleCreated || !Visible || Opacity >= 1d) return;
            try
            {
                Opacity = 1d;
                RedesenharJanelaNativa4X(Handle, IntPtr.Zero, IntPtr.Zero, V4X_RDW_INVALIDATE | V4X_RDW_ERASE | V4X_RDW_ALLCHILDREN | V4X_RDW_FRAME);
            }
            catch (Exception ex) { ErroHelper.Registrar(ex, GetType().Name + ".TornarOpaca4X"); }
        }

        /// <summary>
        /// IdiomaAlterado is a static event, so the form detaches on close and again on dispose.
        /// Otherwise the event would keep the closed form reachable and keep calling into it.
        /// </summary>
        private void LigarEventos4X()
        {
            LigarEventosBarra4X();
            LanguageManager.IdiomaAlterado += AoTrocarIdioma4X;
            FormClosed += AoFecharForm4X;
            Disposed += AoDescartarForm4X;
        }

        /// <summary>
        /// Refreshes every runtime text in the current language: id label, loaded text, form card,
        /// list hint and links card, then repaints the header.
        /// </summary>
        private void AtualizarTextos4X()
        {
            AtualizarRotuloId4X();
            if (mCarga4X != null)
                mCarga4X.TextoCarregado(Texto4X("carregado"));
            AtualizarTextosFicha4X();
            AtualizarTextosLista4X();
            AtualizarTextosVinculos4X();
            if (mCabecalhoFicha4X != null) mCabecalhoFicha4X.Invalidate();
        }

        /// <summary>
        /// Ignored once the form is disposed.
        /// </summary>
        private void AoTrocarIdioma4X(object sender, EventArgs e)
        {
            if (IsDisposed) return;
            try { AtualizarTextos4X(); }
            catch (Exception ex) { ErroHelper.Registrar(ex, GetType().Name + ".AoTrocarIdioma4X"); }
        }

        private void AoFecharForm4X(object sender, FormClosedEventArgs e)
        {
            LanguageManager.IdiomaAlterado -= AoTrocarIdioma4X;
        }

        /// <summary>
        /// Releases the title font, every tracked icon and every registered disposable, clearing
        /// the lists so a second Disposed call finds nothing left to release.
        /// </summary>
        private void AoDescartarForm4X(object sender, EventArgs e)
        {
            LanguageManager.IdiomaAlterado -= AoTrocarIdioma4X;
            try
            {
                if (mFonteTitulo4X != null) mFonteTitulo4X.Dispose();
                foreach (Image image in mImagens4X)
                    image.Dispose();
                mImagens4X.Clear();
                foreach (IDisposable recurso in mDescartaveis4X)
                    recurso.Dispose();
                mDescartaveis4X.Clear();
            }
            catch (Exception ex) { ErroHelper.Registrar(ex, GetType().Name + ".AoDescartarForm4X"); }
        }

        /// <summary>
        /// Replaces the toolbar renderer, hides the grip, gives each button an icon at a fixed
        /// size, and fixes the bar at 42 scaled pixels with the panel matched to it. In picker mode
        /// it also removes the write buttons.
        /// </summary>
        private void ReestilizarBarra4X()
        {
            toolStrip1.Renderer = new RenderizadorBarraComandos4X(tsbAdicinar);
            toolStrip1.GripStyle = ToolStripGripStyle.Hidden;
            toolStrip1.ShowItemToolTips = true;
            toolStrip1.Padding = new Padding(E4X(8), 0, E4X(8), 0);

            ConfigurarBotaoBarra4X(tsbClearUpload, "limpar", null);
            ConfigurarBotaoBarra4X(tsbAtualizar, "atualizar", null);
            ConfigurarBotaoBarra4X(tsbRecuperarExcluido, "recuperar-excluido", null);
            ConfigurarBotaoBarra4X(tsbExcluirPerm, "excluir-permanente", null);
            ConfigurarBotaoBarra4X(tsbExcluir, "excluir", null);
            ConfigurarBotaoBarra4X(tsbAlterar, "editar", null);
            ConfigurarBotaoBarra4X(tsbAdicinar, "adicionar", Color.White);
            ConfigurarBotaoBarra4X(tsbSair, "sair", null);

            EstilizarStatusBarra4X();

            pnl_toolStrip.BackColor = Tema4X.Fundo;
            toolStrip1.AutoSize = false;
            toolStrip1.Height = E4X(42);
            pnl_toolStrip.Height = toolStrip1.Height;
            RemoverBotoesGravacaoSeletor4X();
        }

        /// <summary>
        /// Removes the buttons rather than hiding them, so later Visible assignments from
        /// cargarBotao or a row click cannot bring them back. The Contains check makes repeated
        /// calls harmless.
        /// </summary>
        private void RemoverBotoesGravacaoSeletor4X()
        {
            if (!mModoSeletor4X) return;
            ToolStripItem[] gravacao = { tsbAdicinar, tsbAlterar, tsbExcluir, tsbExcluirPerm, tsbRecuperarExcluido };
            foreach (ToolStripItem item in gravacao)
                if (item != null && toolStrip1.Items.Contains(item))
                    toolStrip1.Items.Remove(item);
        }

        /// <summary>
        /// Fixed 34x32 buttons with 5-pixel top and bottom margins fill the 42-pixel bar exactly.
        /// Image scaling is off, so the pre-scaled icon is drawn at its own size.
        /// </summary>
        private void ConfigurarBotaoBarra4X(ToolStripItem item, string icone, Color? corUnica)
        {
            item.Image = Icone4X(icone, 20, corUnica, Tema4X.Fundo);
            item.ImageScaling = ToolStripItemImageScaling.None;
            item.AutoSize = false;
            item.Size = new Size(E4X(34), E4X(32));
            item.Margin = new Padding(E4X(2), E4X(5), E4X(2), E4X(5));
        }

        private void EstilizarStatusBarra4X()
        {
            toolStripProgressBar.AutoSize = false;
            toolStripProgressBar.Size = new Size(E4X(90), E4X(8));
            toolStripProgressBar.Margin = new Padding(E4X(4), 0, E4X(6), 0);

            // A ProgressBar comum ignora BackColor/ForeColor enquanto o visual do
            // Windows estiver ativo. O estilo é tirado do handle depois da criação.
            ProgressBar barra = toolStripProgressBar.ProgressBar;
            // Colors are applied now and again whenever the bar's handle is created, because they
            // live on the handle.
            if (barra != null)
            {
                barra.HandleCreated += (s, e) => AplicarCoresProgresso4X(barra);
                toolStripProgressBar.Style = ProgressBarStyle.Continuous;
                AplicarCoresProgresso4X(barra);
            }

            mSeparadorId4X = new ToolStripSeparator();
            mSeparadorId4X.Name = "tssId4X";
            mRotuloId4X = new ToolStripLabel();
            mRotuloId4X.Name = "tslId4X";
            // Puts an id separator and label right after the percentage label. If that label is
            // not found, IndexOf gives -1, posicao becomes 0, and the pair is appended at the end
            // instead.
            int posicao = toolStrip1.Items.IndexOf(toolStripLabel) + 1;
            if (posicao <= 0) posicao = toolStrip1.Items.Count;
            toolStrip1.Items.Insert(posicao, mSeparadorId4X);
            toolStrip1.Items.Insert(posicao + 1, mRotuloId4X);
            AtualizarRotuloId4X();

            // The style object is registered for disposal. BarraComandos4X receives the toolbar,
            // the style and the add button, and takes over the progress bar and percentage label.
            Estilo4X estilo = Guardar4X(new Estilo4X(mEscala4X));
            mCarga4X = new BarraComandos4X(toolStrip1, estilo, tsbAdicinar);
            mCarga4X.Carga(toolStripProgressBar, toolStripLabel, toolStripLabel);
            mCarga4X.TextoCarregado(Texto4X("carregado"));
        }

        /// <summary>
        /// Removing the window theme with empty strings lets the progress bar use the bar and
        /// background colors sent next. Without a handle there is nothing to set.
        /// </summary>
        private static void AplicarCoresProgresso4X(ProgressBar barra)
        {
            if (barra == null || !barra.IsHandleCreated) return;
            DefinirTemaJanela4X(barra.Handle, string.Empty, string.Empty);
            EnviarMensagemNumero4X(barra.Handle, V4X_PBM_SETBARCOLOR, IntPtr.Zero,
                (IntPtr)ColorTranslator.ToWin32(Tema4X.Acento));
            EnviarMensagemNumero4X(barra.Handle, V4X_PBM_SETBKCOLOR, IntPtr.Zero,
                (IntPtr)ColorTranslator.ToWin32(Tema4X.Separador));
        }

        /// <summary>
        /// Keeps the id label on the toolbar in step with the id field.
        /// </summary>
        private void LigarEventosBarra4X()
        {
            txt_frmCliente_Id.TextChanged += AoMudarIdFicha4X;
        }

        private void AoMudarIdFicha4X(object sender, EventArgs e)
        {
            try { AtualizarRotuloId4X(); }
            catch (Exception ex) { ErroHelper.Registrar(ex, GetType().Name + ".AoMudarIdFicha4X"); }
        }

        /// <summary>
        /// Shows the Id column header followed by the id, or a dash when the field is empty, so the
        /// label reuses the grid's translated header.
        /// </summary>
        private void AtualizarRotuloId4X()
        {
            if (mRotuloId4X == null) return;
            string id = txt_frmCliente_Id.Text.Trim();
            mRotuloId4X.Text = Id.HeaderText + " " + (id.Length > 0 ? id : V4X_SEM_ID);
        }
        /// <summary>
        /// Toolbar items and helper added at runtime by EstilizarStatusBarra4X.
        /// </summary>
        private ToolStripSeparator mSeparadorId4X;
        private BarraComandos4X mCarga4X;
        private ToolStripLabel mRotuloId4X;
        private const string V4X_PREFIXO_TEXTO = "frmCliente_V4X_";
        /// <summary>
        /// RedrawWindow flags for invalidate, erase, all children and frame, combined by
        /// TornarOpaca4X.
        /// </summary>
        private const int V4X_RDW_INVALIDATE = 0x0001;
        private const int V4X_RDW_ERASE = 0x0004;
        private const int V4X_RDW_ALLCHILDREN = 0x0080;
        private const int V4X_RDW_FRAME = 0x0400;
        private const int V4X_ALTURA_BARRA = 42;
        /// <summary>
        /// Progress-bar messages for the bar color and the background color, sent by
        /// AplicarCoresProgresso4X.
        /// </summary>
        private const int V4X_PBM_SETBARCOLOR = 0x0409;
        private const int V4X_PBM_SETBKCOLOR = 0x2001;
        private const string V4X_SEM_ID = "—";

        /// <summary>
        /// Native calls: redraw a window together with its children, send numeric or text messages,
        /// and set a window's theme.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "RedrawWindow")]
        private static extern bool RedesenharJanelaNativa4X(IntPtr janela, IntPtr area, IntPtr regiao, int opcoes);
        [DllImport("user32.dll", EntryPoint = "SendMessageW")]
        private static extern IntPtr EnviarMensagemNumero4X(IntPtr janela, int mensagem, IntPtr parametro, IntPtr valor);
        [DllImport("uxtheme.dll", EntryPoint = "SetWindowTheme", CharSet = CharSet.Unicode)]
        private static extern int DefinirTemaJanela4X(IntPtr janela, string aplicacao, string lista);
        [DllImport("user32.dll", EntryPoint = "SendMessageW", CharSet = CharSet.Unicode)]
        private static extern IntPtr EnviarMensagemTexto4X(IntPtr janela, int mensagem, IntPtr parametro, string texto);
        /// <summary>
        /// Form card layout sizes in 96-DPI pixels: side margin, top gap, label height, gap between
        /// label and field, field height and row spacing.
        /// </summary>
        private const int V4X_MARGEM_FICHA = 14;
        private const int V4X_TOPO_FICHA = 12;
        private const int V4X_ALTURA_ROTULO = 16;
        private const int V4X_ESPACO_ROTULO = 3;
        private const int V4X_ALTURA_CAMPO = 30;
        private const int V4X_ENTRE_LINHAS = 10;
        private MolduraCampos4X mMolduraFicha4X;
        private Font mFonteSub4X, mFonteSelo4X, mFonteMonograma4X;
        /// <summary>
        /// Re-entrancy guard and pending flag for DisporFicha4X.
        /// </summary>
        private bool mDispondoFicha4X, mFichaPendente4X;

        /// <summary>
        /// Styles the form card: fonts, double buffering, field frames for name and unit, the
        /// read-only id shown in the code font next to the name, label colors and the
        /// required-field mark. Resize and text changes are hooked so the layout and header stay
        /// current.
        /// </summary>
        private void EstilizarFicha4X()
        {
            mFonteSub4X = Guardar4X(new Font("Segoe UI", 9f, FontStyle.Regular, GraphicsUnit.Point));
            mFonteSelo4X = Guardar4X(new Font("Segoe UI Semibold", 8f, FontStyle.Regular, GraphicsUnit.Point));
            mFonteMonograma4X = Guardar4X(new Font("Segoe UI Semibold", 9.5f, FontStyle.Regular, GraphicsUnit.Point));

            AtivarBufferDuplo4X(pnl_frmCliente_edt);
            pnl_frmCliente_edt.BackColor = Tema4X.Fundo;
            // The code font is shared with the grid's Id column; whichever styling runs first
            // creates it.
            if (mFonteCodigo4X == null) mFonteCodigo4X = Guardar4X(CriarFonteCodigo4X());

            mMolduraFicha4X = Guardar4X(new MolduraCampos4X(pnl_frmCliente_edt, mEscala4X));
            mMolduraFicha4X.Registrar(txtDescricao, null, null);
            mMolduraFicha4X.DefinirPilula(txtDescricao, txt_frmCliente_Id, mFonteCodigo4X);
            mMolduraFicha4X.Registrar(txtUnidade, null, null);

            foreach (Label rotulo in new Label[] { lbl_frmCliente_Descripcion, label1 })
            {
                rotulo.AutoSize = true;
                rotulo.ForeColor = Tema4X.Texto2;
                rotulo.Anchor = AnchorStyles.Top | AnchorStyles.Left;
            }
            // Right padding leaves room for the asterisk that DesenharObrigatorioFicha4X draws
            // after the label text.
            lbl_frmCliente_Descripcion.Padding = new Padding(0, 0, E4X(10), 0);
            lbl_frmCliente_Descripcion.Paint += DesenharObrigatorioFicha4X;

            pnl_frmCliente_edt.Resize += AoRedimensionarFicha4X;
            txtDescricao.TextChanged += AoMudarCampoFicha4X;
            txtUnidade.TextChanged += AoMudarCampoFicha4X;
            txt_frmCliente_Id.TextChanged += AoMudarCampoFicha4X;
            AtualizarTextosFicha4X();
        }

        /// <summary>
        /// The label text is replaced, so the layout is recomputed for the new width.
        /// </summary>
        private void AtualizarTextosFicha4X()
        {
            if (mMolduraFicha4X == null) return;
            lbl_frmCliente_Descripcion.Text = Texto4X("nomeCliente");
            DisporFicha4X();
        }

        private void AoRedimensionarFicha4X(object sender, EventArgs e) { DisporFicha4X(); }
        /// <summary>
        /// Field edits only repaint the header, which shows the name, unit and status.
        /// </summary>
        private void AoMudarCampoFicha4X(object sender, EventArgs e)
        {
            if (mCabecalhoFicha4X != null) mCabecalhoFicha4X.Invalidate();
        }

        /// <summary>
        /// A call made while a layout pass runs, such as the resize caused by AjustarAlturaFicha4X,
        /// only sets the pending flag. The running call then repeats, up to three passes, until no
        /// new request came in.
        /// </summary>
        private void DisporFicha4X()
        {
            if (mMolduraFicha4X == null || pnl_frmCliente_edt.ClientSize.Width <= 0) return;
            if (mDispondoFicha4X) { mFichaPendente4X = true; return; }
            for (int rodada = 0; rodada < 3; rodada++)
            {
                mFichaPendente4X = false;
                DisporFichaUmaVez4X();
                if (!mFichaPendente4X) break;
            }
        }

        /// <summary>
        /// Stacks a label and a field twice. At scale 1: name label at y 12, field at 31 (12+16+3)
        /// with height 30, unit label at 71 (31+30+10), field at 90, content height 134 (90+30+14).
        /// Field width is the panel width minus two 14-pixel margins, never below 160.
        /// </summary>
        private void DisporFichaUmaVez4X()
        {
            mDispondoFicha4X = true;
            try
            {
                int margem = E4X(V4X_MARGEM_FICHA);
                int alturaRotulo = E4X(V4X_ALTURA_ROTULO);
                int espacoRotulo = E4X(V4X_ESPACO_ROTULO);
                int alturaCampo = E4X(V4X_ALTURA_CAMPO);
                int largura = Math.Max(E4X(160), pnl_frmCliente_edt.ClientSize.Width - 2 * margem);

                int y = E4X(V4X_TOPO_FICHA);
                PosicionarRotuloFicha4X(lbl_frmCliente_Descripcion, margem, y);
                mMolduraFicha4X.DefinirArea(txtDescricao, new Rectangle(margem, y + alturaRotulo + espacoRotulo, largura, alturaCampo));
                y += alturaRotulo + espacoRotulo + alturaCampo + E4X(V4X_ENTRE_LINHAS);
                PosicionarRotuloFicha4X(label1, margem, y);
                mMolduraFicha4X.DefinirArea(txtUnidade, new Rectangle(margem, y + alturaRotulo + espacoRotulo, largura, alturaCampo));

                int altura = y + alturaRotulo + espacoRotulo + alturaCampo + E4X(V4X_MARGEM_FICHA);
                AjustarAlturaFicha4X(altura);
                pnl_frmCliente_edt.Invalidate();
            }
            finally { mDispondoFicha4X = false; }
        }

        /// <summary>
        /// Places the label one pixel left of the field margin.
        /// </summary>
        private static void PosicionarRotuloFicha4X(Label rotulo, int x, int y)
        {
            rotulo.Location = new Point(x - 1, y);
        }

        /// <summary>
        /// Card height is the scaled header plus the content plus 2. It is assigned only when it
        /// changes, to avoid extra resize events.
        /// </summary>
        private void AjustarAlturaFicha4X(int alturaEdicao)
        {
            if (mCartaoFicha4X == null) return;
            int alturaCartao = E4X(V4X_ALTURA_CABECALHO_CARTAO) + alturaEdicao + 2;
            if (mCartaoFicha4X.Height != alturaCartao)
                mCartaoFicha4X.Height = alturaCartao;
        }

        /// <summary>
        /// Places a colored asterisk just after the label text. Measured with and without NoPadding
        /// at, say, 54 and 60 pixels, the text's left offset is (60-54)/2 = 3 plus Padding.Left,
        /// and the asterisk goes at 3 + 54 + 2 scaled pixels.
        /// </summary>
        private void DesenharObrigatorioFicha4X(object sender, PaintEventArgs e)
        {
            try
            {
                Label rotulo = lbl_frmCliente_Descripcion;
                if (!rotulo.Visible || mFonteSelo4X == null) return;
                Size comPadding = TextRenderer.MeasureText(e.Graphics, rotulo.Text, rotulo.Font, Size.Empty,
                    TextFormatFlags.SingleLine | TextFormatFlags.NoPadding);
                Size semPadding = TextRenderer.MeasureText(e.Graphics, rotulo.Text, rotulo.Font, Size.Empty,
                    TextFormatFlags.SingleLine);
                int plenoX = rotulo.Padding.Left + Math.Max(0, (semPadding.Width - comPadding.Width) / 2);
                TextRenderer.DrawText(e.Graphics, "*", mFonteSelo4X,
                    new Point(plenoX + comPadding.Width + E4X(2), rotulo.Padding.Top),
                    Tema4X.Acento, TextFormatFlags.NoPadding);
            }
            catch (Exception ex) { ErroHelper.Registrar(ex, "frmCliente.DesenharObrigatorioFicha4X"); }
        }

        /// <summary>
        /// Draws a rounded monogram tile, then the status pill at the right edge, then the name in
        /// the space left, and the unit only when more than 40 scaled pixels remain. It returns
        /// false when the name field is empty, so the empty header is drawn instead.
        /// </summary>
        private bool DesenharClienteNoCabecalho4X(Graphics g, Control cabecalho)
        {
            if (mFonteMonograma4X == null || mFonteSub4X == null) return false;
            string descricao = txtDescricao.Text.Trim();
            string id = txt_frmCliente_Id.Text.Trim();
            if (descricao.Length == 0) return false;

            int margem = E4X(V4X_MARGEM_FICHA);
            int tamanho = E4X(30);
            Rectangle area = new Rectangle(margem, (cabecalho.Height - tamanho) / 2, tamanho, tamanho);
            PreencherArredondado4X(g, area, E4X(6), V4X_SELECAO);
            TextRenderer.DrawText(g, Monograma4X(descricao), mFonteMonograma4X, area, Tema4X.Acento,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter
                | TextFormatFlags.NoPadding);
            margem = area.Right + E4X(10);

            int alturaLinha = cabecalho.Height;
            int fim = cabecalho.Width - E4X(14);
            // The pill is placed first, and the name is clipped to end 10 scaled pixels before it.
            SituacaoCliente4X situacao = ObterSituacao4X(id);
            if (situacao != null)
                fim = DesenharPilulaSituacao4X(g, situacao, fim, alturaLinha) - E4X(10);

            Size tamanhoNome = TextRenderer.MeasureText(g, descricao, mFonteTitulo4X, Size.Empty,
                TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
            Rectangle areaNome = new Rectangle(margem, 0, Math.Max(0, Math.Min(tamanhoNome.Width, fim - margem)), alturaLinha);
            TextRenderer.DrawText(g, descricao, mFonteTitulo4X, areaNome, Tema4X.Texto,
                TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter
                | TextFormatFlags.NoPadding);

            // Só revela o que veio depois de `Unidade` quando há espaço real.
            string unidade = txtUnidade.Text.Trim();
            int inicioUnidade = areaNome.Right + E4X(V4X_ESPACO);
            if (unidade.Length > 0 && fim - inicioUnidade > E4X(40))
            {
                Rectangle areaUnidade = new Rectangle(inicioUnidade, 0, fim - inicioUnidade, alturaLinha);
                TextRenderer.DrawText(g, unidade, mFonteSub4X, areaUnidade, Tema4X.Texto2,
                    TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
            }
            return true;
        }

        /// <summary>
        /// Looks the id up in mGetSetGlobal. A non-numeric id, or a client not in the loaded list,
        /// gives null and no pill. Deleted outranks inactive, as in the grid colors.
        /// </summary>
        private SituacaoCliente4X ObterSituacao4X(string id)
        {
            int idNumerico;
            if (mGetSetGlobal == null || !int.TryParse(id, out idNumerico)) return null;

            foreach (GetSetGlobal item in mGetSetGlobal)
            {
                if (item == null || item.cli_id_client != idNumerico) continue;
                SituacaoCliente4X situacao = new SituacaoCliente4X();
                if (item.cli_excluir == 1) { situacao.Texto = Texto4X("situacaoExcluido"); situacao.Cor = V4X_ERRO; situacao.Fundo = V4X_ERRO_FUNDO; }
                else if (item.cli_ativo == 0) { situacao.Texto = Texto4X("situacaoInativo"); situacao.Cor = Tema4X.Atencao; situacao.Fundo = V4X_ATENCAO_FUNDO; }
                else { situacao.Texto = Texto4X("situacaoAtivo"); situacao.Cor = V4X_OK; situacao.Fundo = V4X_OK_FUNDO; }
                return situacao;
            }
            return null;
        }

        /// <summary>
        /// Pill width is 8 pad + 6 dot + 5 gap + text + 9 pad, so text 40 pixels wide at scale 1
        /// makes a pill 68 wide. It is right-aligned at direita and vertically centered, and its
        /// left edge is returned for the next item.
        /// </summary>
        private int DesenharPilulaSituacao4X(Graphics g, SituacaoCliente4X situacao, int direita, int alturaLinha)
        {
            Size texto = TextRenderer.MeasureText(g, situacao.Texto, mFonteSelo4X, Size.Empty,
                TextFormatFlags.SingleLine | TextFormatFlags.NoPadding);
            int pontos = E4X(6);
            int alturaPilula = E4X(20);
            int larguraPilula = E4X(8) + pontos + E4X(5) + texto.Width + E4X(9);
            Rectangle pilula = new Rectangle(direita - larguraPilula, (alturaLinha - alturaPilula) / 2,
                larguraPilula, alturaPilula);
            PreencherArredondado4X(g, pilula, alturaPilula / 2, situacao.Fundo);

            // Anti-aliasing is switched on only for the dot and restored before the text is drawn.
            GraphicsState estado = g.Save();
            g.SmoothingMode = SmoothingMode.AntiAlias;
            using (SolidBrush brocha = new SolidBrush(situacao.Cor))
                g.FillEllipse(brocha, pilula.Left + E4X(8), pilula.Top + (alturaPilula - pontos) / 2, pontos, pontos);
            g.Restore(estado);

            Rectangle area = new Rectangle(pilula.Left + E4X(8) + pontos + E4X(5), pilula.Top,
                texto.Width + E4X(2), alturaPilula);
            TextRenderer.DrawText(g, situacao.Texto, mFonteSelo4X, area, situacao.Cor,
                TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
            return pilula.Left;
        }

        private sealed class SituacaoCliente4X
        {
            public string Texto;
            public Color Cor;
            public Color Fundo;
        }

        /// <summary>
        /// Picks up to two initials from words that start with a letter, preferring words longer
        /// than two letters that are not in V4X_PALAVRAS_FORA_MONOGRAMA. ALFA DE LOS SANTOS keeps
        /// ALFA and SANTOS and gives AS; 3M LTDA leaves only LTDA and gives L; no usable word gives
        /// a question mark.
        /// </summary>
        private static string Monograma4X(string nome)
        {
            List<string> palavras = new List<string>();
            List<string> todas = new List<string>();
            foreach (string palavra in nome.ToUpperInvariant().Split(
                new[] { ' ', '.', ',', '-', '/', '(', ')', '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (palavra.Length == 0 || !char.IsLetter(palavra[0])) continue;
                todas.Add(palavra);
                if (palavra.Length > 2 && Array.IndexOf(V4X_PALAVRAS_FORA_MONOGRAMA, palavra) < 0)
                    palavras.Add(palavra);
            }

            // Fewer than two preferred words falls back to every word, so NORTE DE gives ND rather
            // than N.
            if (palavras.Count < 2) palavras = todas;
            if (palavras.Count == 0) return "?";
            string monograma = palavras[0].Substring(0, 1);
            if (palavras.Count > 1) monograma += palavras[1].Substring(0, 1);
            return monograma;
        }

        /// <summary>
        /// Builds four corner arcs and closes the path. The diameter is twice the radius, capped by
        /// the shorter side and at least 2, so a pill 20 pixels high with radius 10 gets fully
        /// round ends.
        /// </summary>
        private static void PreencherArredondado4X(Graphics g, Rectangle area, int raio, Color cor)
        {
            GraphicsState estado = g.Save();
            g.SmoothingMode = SmoothingMode.AntiAlias;
            int diametro = Math.Max(2, Math.Min(raio * 2, Math.Min(area.Width, area.Height)));
            using (GraphicsPath path = new GraphicsPath())
            using (SolidBrush brocha = new SolidBrush(cor))
            {
                path.AddArc(area.Left, area.Top, diametro, diametro, 180f, 90f);
                path.AddArc(area.Right - diametro, area.Top, diametro, diametro, 270f, 90f);
                path.AddArc(area.Right - diametro, area.Bottom - diametro, diametro, diametro, 0f, 90f);
                path.AddArc(area.Left, area.Bottom - diametro, diametro, diametro, 90f, 90f);
                path.CloseFigure();
                g.FillPath(brocha, path);
            }
            g.Restore(estado);
        }

        /// <summary>
        /// Same reflection as AplicarOtimizacoesVisuaisDgv, applied to the panels that paint their
        /// own strips.
        /// </summary>
        private static void AtivarBufferDuplo4X(Control controle)
        {
            try
            {
                PropertyInfo dupla = typeof(Control).GetProperty(
                    "DoubleBuffered", BindingFlags.Instance | BindingFlags.NonPublic);
                if (dupla != null) dupla.SetValue(controle, true, null);
            }
            catch (Exception ex) { ErroHelper.Registrar(ex, "frmCliente.AtivarBufferDuplo4X"); }
        }

        /// <summary>
        /// Styles the list card: fonts and icons, a painted title strip and footer around the grid,
        /// and a framed search box with an icon and the Ctrl+F hint. It then applies the grid
        /// styling, the first layout and the cue text.
        /// </summary>
        private void EstilizarLista4X()
        {
            mFonteFaixa4X = Guardar4X(new Font("Segoe UI Semibold", 10f, FontStyle.Regular, GraphicsUnit.Point));
            mFonteRodape4X = Guardar4X(new Font("Segoe UI", 8.25f, FontStyle.Regular, GraphicsUnit.Point));
            mFonteContagem4X = Guardar4X(new Font("Segoe UI Semibold", 8f, FontStyle.Regular, GraphicsUnit.Point));
            mIconeLista4X = Icone4X("pesquisar", 20, null, Tema4X.Janela);
            mIconeBusca4X = Icone4X("pesquisar", 16, Tema4X.Texto3, Tema4X.Fundo);

            AtivarBufferDuplo4X(panel1);
            panel1.BackColor = Tema4X.Fundo;
            panel1.Paint += DesenharFaixaERodapeLista4X;

            mMolduraLista4X = Guardar4X(new MolduraCampos4X(panel1, mEscala4X));
            mMolduraLista4X.Registrar(txt_frmCliente_buscar, mIconeBusca4X, V4X_ATALHO_BUSCA);
            // The cue banner needs the box's handle, so it is sent again whenever the handle is
            // created.
            txt_frmCliente_buscar.HandleCreated += AoCriarCaixaBusca4X;

            EstilizarGrade4X();
            panel1.Resize += AoRedimensionarLista4X;
            // Any change to the total text repaints the strip that holds the count chip.
            tslTotalResultado.TextChanged += AoMudarTotal4X;
            DisporLista4X();
            AplicarDicaBusca4X();
        }

        /// <summary>
        /// Flat grid: horizontal lines only, no row headers, custom header colors
        /// (EnableHeadersVisualStyles is off so they apply), fixed headers of 30 and rows of 28
        /// scaled pixels, an alternating row tint and a light selection color.
        /// </summary>
        private void EstilizarGrade4X()
        {
            dgvDatos.BorderStyle = BorderStyle.None;
            dgvDatos.BackgroundColor = Tema4X.Fundo;
            dgvDatos.GridColor = Tema4X.Separador;
            dgvDatos.CellBorderStyle = DataGridViewCellBorderStyle.SingleHorizontal;
            dgvDatos.RowHeadersVisible = false;

            mFonteCabecalhoGrade4X = Guardar4X(new Font(
                dgvDatos.Font.FontFamily, dgvDatos.Font.Size, FontStyle.Bold, GraphicsUnit.Point));
            dgvDatos.EnableHeadersVisualStyles = false;
            dgvDatos.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
            dgvDatos.ColumnHeadersDefaultCellStyle.BackColor = V4X_LINHA_PAR;
            dgvDatos.ColumnHeadersDefaultCellStyle.ForeColor = Tema4X.Texto2;
            dgvDatos.ColumnHeadersDefaultCellStyle.SelectionBackColor = V4X_LINHA_PAR;
            dgvDatos.ColumnHeadersDefaultCellStyle.SelectionForeColor = Tema4X.Texto2;
            dgvDatos.ColumnHeadersDefaultCellStyle.Font = mFonteCabecalhoGrade4X;
            dgvDatos.ColumnHeadersDefaultCellStyle.Padding = new Padding(E4X(8), 0, E4X(8), 0);
            dgvDatos.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            dgvDatos.ColumnHeadersHeight = E4X(30);

            dgvDatos.RowTemplate.Height = E4X(28);
            dgvDatos.DefaultCellStyle.ForeColor = Tema4X.Texto;
            dgvDatos.DefaultCellStyle.Padding = new Padding(E4X(8), 0, E4X(8), 0);
            dgvDatos.AlternatingRowsDefaultCellStyle.BackColor = V4X_LINHA_PAR;
            dgvDatos.DefaultCellStyle.SelectionBackColor = V4X_SELECAO;
            dgvDatos.DefaultCellStyle.SelectionForeColor = Tema4X.AcentoPressionado;

            // Created here only if the form card did not create it first.
            if (mFonteCodigo4X == null) mFonteCodigo4X = Guardar4X(CriarFonteCodigo4X());
            Id.Width = E4X(70);
            Id.DefaultCellStyle.Font = mFonteCodigo4X;
            cli_unidade.Width = E4X(240);
            // Id and unit get fixed widths, and the client name fills the rest of the width.
            Cliente.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
        }

        // Usa Cascadia Mono quando instalada; caso contrário, Consolas.
        private static Font CriarFonteCodigo4X()
        {
            Font primeira = new Font("Cascadia Mono", 8.5f, FontStyle.Regular, GraphicsUnit.Point);
            // GDI+ substitutes another family when the requested one is missing, so comparing Name
            // shows whether it was found. The unneeded Font is disposed before the fallback is
            // created.
            if (string.Equals(primeira.Name, "Cascadia Mono", StringComparison.OrdinalIgnoreCase))
                return primeira;
            primeira.Dispose();
            return new Font("Consolas", 9.0f, FontStyle.Regular, GraphicsUnit.Point);
        }

        private void AtualizarTextosLista4X()
        {
            if (mMolduraLista4X == null) return;
            AplicarDicaBusca4X();
            panel1.Invalidate();
        }

        private void AoCriarCaixaBusca4X(object sender, EventArgs e) { AplicarDicaBusca4X(); }

        // Marcador (hint) real da caixa, traduzido.
        private void AplicarDicaBusca4X()
        {
            // EM_SETCUEBANNER needs the handle; wParam 1 keeps the hint shown while the box has
            // focus.
            if (!txt_frmCliente_buscar.IsHandleCreated) return;
            EnviarMensagemTexto4X(txt_frmCliente_buscar.Handle, V4X_EM_SETCUEBANNER, (IntPtr)1,
                Texto4X("filtrarIdNome"));
        }

        private void AoRedimensionarLista4X(object sender, EventArgs e) { DisporLista4X(); }
        /// <summary>
        /// Only the top strip is invalidated, since the count chip there is the only part that
        /// shows the total.
        /// </summary>
        private void AoMudarTotal4X(object sender, EventArgs e)
        {
            panel1.Invalidate(new Rectangle(0, 0, panel1.ClientSize.Width, E4X(V4X_ALTURA_FAIXA_LISTA)));
        }

        /// <summary>
        /// Same re-entrancy pattern as DisporFicha4X, with its own guard and pending flag.
        /// </summary>
        private void DisporLista4X()
        {
            if (mMolduraLista4X == null || panel1.ClientSize.Width <= 0) return;
            if (mDispondoLista4X) { mListaPendente4X = true; return; }
            for (int rodada = 0; rodada < 3; rodada++)
            {
                mListaPendente4X = false;
                DisporListaUmaVez4X();
                if (!mListaPendente4X) break;
            }
        }

        /// <summary>
        /// Places the search box right-aligned in the strip, and the grid between the strip and the
        /// footer. Search width is the smaller of 280 and half the panel minus the margin, but at
        /// least 150: at width 700 it is 280 at x 406, and at width 400 it is 186.
        /// </summary>
        private void DisporListaUmaVez4X()
        {
            mDispondoLista4X = true;
            try
            {
                int largura = panel1.ClientSize.Width;
                int altura = panel1.ClientSize.Height;
                int faixa = E4X(V4X_ALTURA_FAIXA_LISTA);
                int rodape = E4X(V4X_ALTURA_RODAPE_LISTA);
                int margem = E4X(V4X_MARGEM_FICHA);
                int alturaCaixa = E4X(30);

                int larguraBusca = Math.Min(E4X(V4X_LARGURA_BUSCA), Math.Max(E4X(150), largura / 2 - margem));
                Rectangle busca = new Rectangle(
                    largura - margem - larguraBusca, (faixa - alturaCaixa) / 2, larguraBusca, alturaCaixa);
                mMolduraLista4X.DefinirArea(txt_frmCliente_buscar, busca);

                // A tela original usa Bottom+Right; com uma moldura desenhada em volta,
                // a grade precisa ser limitada explicitamente.
                dgvDatos.Anchor = AnchorStyles.Top | AnchorStyles.Left;
                // Grid height is the panel height minus strip and footer, never negative.
                dgvDatos.Bounds = new Rectangle(0, faixa, largura, Math.Max(0, altura - faixa - rodape));
                panel1.Invalidate();
            }
            finally { mDispondoLista4X = false; }
        }

        /// <summary>
        /// Paints the strip and footer behind the grid and search box; errors are logged.
        /// </summary>
        private void DesenharFaixaERodapeLista4X(object sender, PaintEventArgs e)
        {
            try
            {
                DesenharFaixaLista4X(e.Graphics);
                DesenharRodapeLista4X(e.Graphics);
            }
            catch (Exception ex) { ErroHelper.Registrar(ex, "frmCliente.DesenharFaixaERodapeLista4X"); }
        }

        /// <summary>
        /// Strip: icon, translated title clipped before the search box, and a count chip drawn only
        /// if it fits entirely before the box.
        /// </summary>
        private void DesenharFaixaLista4X(Graphics g)
        {
            int largura = panel1.ClientSize.Width;
            int faixa = E4X(V4X_ALTURA_FAIXA_LISTA);
            using (SolidBrush brocha = new SolidBrush(Tema4X.Janela)) g.FillRectangle(brocha, 0, 0, largura, faixa);
            using (Pen caneta = new Pen(Tema4X.Borda)) g.DrawLine(caneta, 0, faixa - 1, largura, faixa - 1);

            int x = E4X(14);
            int fim = mMolduraLista4X != null
                ? mMolduraLista4X.AreaDe(txt_frmCliente_buscar).Left - E4X(12)
                : largura - E4X(14);
            if (mIconeLista4X != null)
            {
                g.DrawImage(mIconeLista4X, x, (faixa - mIconeLista4X.Height) / 2, mIconeLista4X.Width, mIconeLista4X.Height);
                x += mIconeLista4X.Width + E4X(8);
            }

            string titulo = Texto4X("clientesCadastrados");
            Size tamanho = TextRenderer.MeasureText(g, titulo, mFonteFaixa4X, Size.Empty,
                TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
            Rectangle areaTitulo = new Rectangle(x, 0, Math.Max(0, Math.Min(tamanho.Width, fim - x)), faixa);
            TextRenderer.DrawText(g, titulo, mFonteFaixa4X, areaTitulo, Tema4X.Texto,
                TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
            x = areaTitulo.Right + E4X(8);

            // The count is the cached row count, the same number of rows the grid shows.
            int total = _cacheLinhasGrid != null ? _cacheLinhasGrid.Count : 0;
            string texto = total.ToString("N0", CultureInfo.CurrentCulture);
            Size numero = TextRenderer.MeasureText(g, texto, mFonteContagem4X, Size.Empty,
                TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
            int larguraChip = numero.Width + E4X(12);
            if (x + larguraChip <= fim)
            {
                int alturaChip = E4X(18);
                Rectangle chip = new Rectangle(x, (faixa - alturaChip) / 2, larguraChip, alturaChip);
                PreencherArredondado4X(g, chip, alturaChip / 2, V4X_CONTAGEM_FUNDO);
                TextRenderer.DrawText(g, texto, mFonteContagem4X, chip, Tema4X.Texto2,
                    TextFormatFlags.HorizontalCenter | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
            }
        }

        /// <summary>
        /// Footer: legend items placed right to left (deleted, then inactive) with margins between
        /// them, then the usage hint in whatever width remains, drawn only if that width is over 40
        /// scaled pixels.
        /// </summary>
        private void DesenharRodapeLista4X(Graphics g)
        {
            int largura = panel1.ClientSize.Width;
            int alturaPanel = panel1.ClientSize.Height;
            int rodape = E4X(V4X_ALTURA_RODAPE_LISTA);
            int topo = alturaPanel - rodape;
            using (SolidBrush brocha = new SolidBrush(V4X_LINHA_PAR)) g.FillRectangle(brocha, 0, topo, largura, rodape);
            using (Pen caneta = new Pen(Tema4X.Borda)) g.DrawLine(caneta, 0, topo, largura, topo);

            int direita = largura - E4X(V4X_MARGEM_FICHA);
            // V4X_COR_EXCLUIDO is 255,180,180, the same color as the #FFB4B4 used for deleted
            // rows, and yellow matches inactive rows.
            direita = DesenharItemLegenda4X(g, Texto4X("legendaExcluido"), V4X_COR_EXCLUIDO, direita, topo, rodape) - E4X(V4X_MARGEM_FICHA);
            direita = DesenharItemLegenda4X(g, Texto4X("legendaInativo"), Color.Yellow, direita, topo, rodape) - E4X(V4X_MARGEM_FICHA);

            // Picker mode with double-click enabled shows the double-click hint; every other case
            // shows the click hint.
            string instrucao = mModoSeletor4X && ExecuteCellDoubleClick ? Texto4X("dicaDuploCliqueSeletor") : Texto4X("dicaCliqueFicha");
            int inicio = E4X(V4X_MARGEM_FICHA);
            if (direita - inicio > E4X(40))
                TextRenderer.DrawText(g, instrucao, mFonteRodape4X, new Rectangle(inicio, topo, direita - inicio, rodape),
                    Tema4X.Texto2, TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine
                    | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
        }

        /// <summary>
        /// Right-aligns the text at direita and draws a 10-pixel swatch with a slightly darker
        /// border 5 pixels to its left. The swatch's left edge is returned for the next item.
        /// </summary>
        private int DesenharItemLegenda4X(Graphics g, string texto, Color cor, int direita, int topo, int altura)
        {
            Size tamanho = TextRenderer.MeasureText(g, texto, mFonteRodape4X, Size.Empty,
                TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
            int x = direita - tamanho.Width;
            TextRenderer.DrawText(g, texto, mFonteRodape4X, new Rectangle(x, topo, tamanho.Width + 1, altura),
                Tema4X.Texto2, TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);

            int lado = E4X(10);
            Rectangle quadrado = new Rectangle(x - E4X(5) - lado, topo + (altura - lado) / 2, lado, lado);
            using (SolidBrush brocha = new SolidBrush(cor)) g.FillRectangle(brocha, quadrado);
            using (Pen caneta = new Pen(ControlPaint.Dark(cor, 0.10f)))
                g.DrawRectangle(caneta, quadrado.X, quadrado.Y, quadrado.Width - 1, quadrado.Height - 1);
            return quadrado.Left;
        }

        private bool mDispondoLista4X, mListaPendente4X;
        private MolduraCampos4X mMolduraLista4X;
        private Font mFonteFaixa4X, mFonteRodape4X, mFonteContagem4X, mFonteCodigo4X, mFonteCabecalhoGrade4X;
        private Image mIconeLista4X, mIconeBusca4X;
        /// <summary>
        /// List card sizes in 96-DPI pixels for the strip, the footer and the maximum search width.
        /// </summary>
        private const int V4X_ALTURA_FAIXA_LISTA = 46;
        private const int V4X_ALTURA_RODAPE_LISTA = 28;
        private const int V4X_LARGURA_BUSCA = 280;
        private const int V4X_ALTURA_LINHA_GRADE = 28;
        private const int V4X_ALTURA_CABECALHO_GRADE = 30;
        private const int V4X_LARGURA_COLUNA_ID = 70;
        private const int V4X_LARGURA_COLUNA_UNIDADE = 240;
        /// <summary>
        /// Edit-control message that sets the search box's cue text.
        /// </summary>
        private const int V4X_EM_SETCUEBANNER = 0x1501;
        private const string V4X_ATALHO_BUSCA = "Ctrl+F";


        // ───────────────────────────────────────────────────────────────────
        //  Vínculos internos. Fonte única: _mapaVinculosInternosCliente (o mesmo mapa que
        //  protege tsbExcluirPerm_Click). Cada entrada conhecida recebe um rótulo
        //  e um ícone.
        // ───────────────────────────────────────────────────────────────────
        private static readonly VinculoInternoDef[] _mapaVinculosInternosCliente =
        {
            VinculoInternoDef.Direto(LanguageManager.T("tx_b23048e45c"), "codigo_produto", "cp_fk_id_cliente"),
            VinculoInternoDef.Direto(LanguageManager.T("tx_4ad92ea826"), "arquivo", "arquivo_fk_id_cliente"),
            VinculoInternoDef.Direto(LanguageManager.T("tx_ec8dbc3db7"), "desenho_tecnico", "desenho_fk_id_cliente"),
            VinculoInternoDef.Direto(LanguageManager.T("tx_d121881ac7"), "ordem_compra", "oc_id_cliente"),
            VinculoInternoDef.Direto(LanguageManager.T("tx_9fabfdc542"), "ordem_compra2", "oc_id_cliente"),
            VinculoInternoDef.Direto(LanguageManager.T("tx_9cfa7ac0a9"), "produto", "pdt_id_cliente"),
        };

        /// <summary>
        /// Display data for one table: icon name, translation key for the row label, and the module
        /// number checked with ClienteMovimentoRecente4X.ModuloAcessivel.
        /// </summary>
        private sealed class VisualVinculo4X
        {
            public readonly string Icone;
            public readonly string ChaveTexto;
            public readonly int OrdemModulo;
            public VisualVinculo4X(string icone, string chaveTexto, int ordemModulo)
            {
                Icone = icone; ChaveTexto = chaveTexto; OrdemModulo = ordemModulo;
            }
        }

        // Ícone, chave de texto e módulo de cada tabela vinculada.
        private static readonly Dictionary<string, VisualVinculo4X> V4X_VISUAL_VINCULOS =
            new Dictionary<string, VisualVinculo4X>(StringComparer.Ordinal)
        {
            { "codigo_produto", new VisualVinculo4X("codigo-barras", "tx_14be8247e6", 8) },
            { "arquivo", new VisualVinculo4X("documento", "tx_81360e3a3a", 9) },
            { "desenho_tecnico", new VisualVinculo4X("plano", "tx_a2c1d3af76", 9) },
            { "ordem_compra", new VisualVinculo4X("ordem-compra", "tx_d121881ac7", 23) },
            { "ordem_compra2", new VisualVinculo4X("ordem-compra", "tx_9fabfdc542", 23) },
            { "produto", new VisualVinculo4X("produto", "tx_53bb7af607", 8) },
        };

        /// <summary>
        /// States shared by the link rows and the recent-activity section: no client, query
        /// running, result ready, query failed.
        /// </summary>
        private enum EstadoVinculos4X
        {
            SemCliente,
            Consultando,
            Pronto,
            Falha
        }

        private PainelDesenhado4X mCartaoVinculos4X;
        private Panel mEspacoVinculos4X;
        /// <summary>
        /// Positions in _mapaVinculosInternosCliente whose table has display data and whose module
        /// is accessible, in map order; rows are drawn in this order.
        /// </summary>
        private readonly List<int> mPosicoesVinculos4X = new List<int>();
        private Image mIconeVinculos4X, mIconeAtualizarVinculos4X;
        /// <summary>
        /// Indexed by map position; only visible positions have an entry.
        /// </summary>
        private Image[] mIconesTabelasVinculos4X;
        private Font mFonteNumeroVinculo4X;
        private ToolTip mDicaVinculos4X;
        private Timer mAtrasoVinculos4X;
        private bool mSobreAtualizarVinculos4X;
        /// <summary>
        /// Query copy of the visible entries with positions as labels; see
        /// CriarMapaConsultaVinculos4X.
        /// </summary>
        private VinculoInternoDef[] mMapaConsultaVinculos4X;
        private EstadoVinculos4X mEstadoVinculos4X = EstadoVinculos4X.SemCliente;
        /// <summary>
        /// Counts by map position, sized to the whole map and cleared before each result is
        /// applied.
        /// </summary>
        private long[] mContagensVinculos4X;
        /// <summary>
        /// Id that the pending or last query is for; 0 when no valid id is selected.
        /// </summary>
        private int mIdVinculos4X = 0;
        /// <summary>
        /// Incremented with Interlocked on every new query, on an id clear and on disposal.
        /// Background work and posted results compare against it and are dropped when it has moved
        /// on.
        /// </summary>
        private int mGeracaoVinculos4X;
        /// <summary>
        /// Held by background queries while they use mDadosVinculos4X or mDadosMovimento4X, so only
        /// one query at a time runs on those shared objects.
        /// </summary>
        private readonly object mTravaVinculos4X = new object();
        private complexClass mDadosVinculos4X;
        private const int V4X_ALTURA_LINHA_VINCULO = 36;
        private const int V4X_LARGURA_BARRA_VINCULO = 90;
        private const int V4X_LARGURA_NUMERO_VINCULO = 52;
        private const int V4X_LADO_BOTAO_VINCULOS = 28;
        /// <summary>
        /// Delay in milliseconds after an id change before querying, so clicking through several
        /// rows queries only the last one.
        /// </summary>
        private const int V4X_ATRASO_CONSULTA_VINCULOS = 250;

        /// <summary>
        /// Builds the links card outside picker mode. It selects the visible tables, checks whether
        /// any recent-activity module is accessible, and stops when there is nothing to show.
        /// Otherwise it prepares the query map, the counts array, icons, the card and its events,
        /// and schedules a first query for the current id.
        /// </summary>
        private void MontarVinculos4X()
        {
            if (mModoSeletor4X || mColunaFicha4X == null || mCartaoFicha4X == null) return;
            CalcularPosicoesVisiveisVinculos4X();
            mMovimentoAtivo4X = ClienteMovimentoRecente4X.AlgumModuloAcessivel();
            if (mPosicoesVinculos4X.Count == 0 && !mMovimentoAtivo4X) return;
            mMapaConsultaVinculos4X = CriarMapaConsultaVinculos4X();
            mContagensVinculos4X = new long[_mapaVinculosInternosCliente.Length];
            CarregarRecursosVinculos4X();
            CarregarRecursosMovimento4X();
            CriarCartaoVinculos4X();
            LigarEventosVinculos4X();
            AgendarConsultaVinculos4X();
        }

        private void CalcularPosicoesVisiveisVinculos4X()
        {
            mPosicoesVinculos4X.Clear();
            for (int posicao = 0; posicao < _mapaVinculosInternosCliente.Length; posicao++)
            {
                VisualVinculo4X visual = VisualDaPosicao4X(posicao);
                if (visual != null && ClienteMovimentoRecente4X.ModuloAcessivel(visual.OrdemModulo))
                    mPosicoesVinculos4X.Add(posicao);
            }
        }

        // A posição preserva o nome técnico estável da tabela. O texto nunca é
        // usado como identificador nem como nome de tabela/coluna.
        // Preserva somente tabela/coluna/chave; rótulos são recalculados no
        // idioma atual em cada desenho.
        private VinculoInternoDef[] CriarMapaConsultaVinculos4X()
        {
            VinculoInternoDef[] mapa = new VinculoInternoDef[mPosicoesVinculos4X.Count];
            for (int i = 0; i < mapa.Length; i++)
            {
                int posicao = mPosicoesVinculos4X[i];
                VinculoInternoDef original = _mapaVinculosInternosCliente[posicao];
                // The label sent to the query is the position as text, for example 3 for
                // ordem_compra. A result row therefore maps back to its slot whatever language the
                // labels are in.
                string rotulo = posicao.ToString(CultureInfo.InvariantCulture);
                mapa[i] = original.EhEspecial
                    ? VinculoInternoDef.Especial(rotulo, original.ChaveConsultaEspecial)
                    : VinculoInternoDef.Direto(rotulo, original.Tabela, original.Coluna);
            }
            return mapa;
        }

        /// <summary>
        /// Bold number font derived from the code font, header and refresh icons, and one 16-pixel
        /// icon per visible table.
        /// </summary>
        private void CarregarRecursosVinculos4X()
        {
            if (mFonteCodigo4X == null) mFonteCodigo4X = Guardar4X(CriarFonteCodigo4X());
            mFonteNumeroVinculo4X = Guardar4X(new Font(mFonteCodigo4X.FontFamily, mFonteCodigo4X.Size, FontStyle.Bold, GraphicsUnit.Point));
            mIconeVinculos4X = Icone4X("anexar", 20, null, Tema4X.Janela);
            mIconeAtualizarVinculos4X = Icone4X("atualizar", 16, Tema4X.Texto2, Tema4X.Janela);
            // Sized to the whole map so a position indexes it directly.
            mIconesTabelasVinculos4X = new Image[_mapaVinculosInternosCliente.Length];
            foreach (int posicao in mPosicoesVinculos4X)
                mIconesTabelasVinculos4X[posicao] = Icone4X(VisualDaPosicao4X(posicao).Icone, 16, Tema4X.Texto2, Tema4X.Fundo);
        }

        /// <summary>
        /// Adds the spacer and the card under the form card. With z-indexes card 0, spacer 1 and
        /// form 2, the Top docks are laid out form card first, then spacer, then the links card
        /// below.
        /// </summary>
        private void CriarCartaoVinculos4X()
        {
            mEspacoVinculos4X = new Panel();
            mEspacoVinculos4X.Name = "pnlEspacoVinculos4X";
            mEspacoVinculos4X.Dock = DockStyle.Top;
            mEspacoVinculos4X.Height = E4X(V4X_ESPACO);
            mEspacoVinculos4X.BackColor = V4X_FUNDO_AREA;
            mEspacoVinculos4X.Tag = "keep-font";

            mCartaoVinculos4X = NovoCartao4X("pnlCartaoVinculos4X");
            mCartaoVinculos4X.Dock = DockStyle.Top;
            mCartaoVinculos4X.Height = AlturaCartaoVinculos4X();

            mColunaFicha4X.Controls.Add(mEspacoVinculos4X);
            mColunaFicha4X.Controls.Add(mCartaoVinculos4X);
            mColunaFicha4X.Controls.SetChildIndex(mCartaoVinculos4X, 0);
            mColunaFicha4X.Controls.SetChildIndex(mEspacoVinculos4X, 1);
            mColunaFicha4X.Controls.SetChildIndex(mCartaoFicha4X, 2);
        }

        /// <summary>
        /// One fixed-height row per visible table.
        /// </summary>
        private int AlturaLinhasVinculos4X()
        {
            return mPosicoesVinculos4X.Count * E4X(V4X_ALTURA_LINHA_VINCULO);
        }

        // Sem movimento ligado, o rodapé é o mesmo de sempre (6px); com ele,
        // o painel acompanha o que cabe até as seis linhas.
        private int AlturaCartaoVinculos4X()
        {
            // At scale 1 with three tables: 2 + 46 + 108 = 156, plus 6 without activity (162), or
            // plus the activity area (30 + rows*32 + 8, which is 230 for six rows).
            int baseCartao = 2 + E4X(V4X_ALTURA_CABECALHO_CARTAO) + AlturaLinhasVinculos4X();
            return mMovimentoAtivo4X ? baseCartao + AlturaMovimento4X() : baseCartao + E4X(6);
        }

        /// <summary>
        /// Recomputes the activity rows first, so the height set below already includes them, then
        /// repaints.
        /// </summary>
        private void AjustarAlturaCartaoVinculos4X()
        {
            if (mCartaoVinculos4X == null) return;
            AjustarLinhasMovimento4X(); // antes do Height: o cartão já nasce na altura final
            int altura = AlturaCartaoVinculos4X();
            if (mCartaoVinculos4X.Height != altura)
                mCartaoVinculos4X.Height = altura;
            mCartaoVinculos4X.Invalidate();
        }

        /// <summary>
        /// Creates the tooltip and the delay timer, and attaches the paint and mouse handlers. It
        /// follows column and form card resizes, listens for id changes and releases on dispose,
        /// then sets the first height.
        /// </summary>
        private void LigarEventosVinculos4X()
        {
            mDicaVinculos4X = Guardar4X(new ToolTip());
            mAtrasoVinculos4X = new Timer();
            mAtrasoVinculos4X.Interval = V4X_ATRASO_CONSULTA_VINCULOS;
            mAtrasoVinculos4X.Tick += AoVencerAtrasoVinculos4X;
            mCartaoVinculos4X.Paint += DesenharCartaoVinculos4X;
            mCartaoVinculos4X.MouseMove += AoMoverMouseVinculos4X;
            mCartaoVinculos4X.MouseLeave += AoSairMouseVinculos4X;
            mCartaoVinculos4X.MouseClick += AoClicarCartaoVinculos4X;

            mColunaFicha4X.Resize += AoRedimensionarColunaVinculos4X;
            mCartaoFicha4X.Resize += AoRedimensionarColunaVinculos4X;
            txt_frmCliente_Id.TextChanged += AoMudarIdVinculos4X;
            Disposed += AoDescartarVinculos4X;
            AjustarAlturaCartaoVinculos4X();
        }

        private void AoRedimensionarColunaVinculos4X(object sender, EventArgs e) { AjustarAlturaCartaoVinculos4X(); }

        private void AtualizarTextosVinculos4X()
        {
            if (mCartaoVinculos4X != null) mCartaoVinculos4X.Invalidate();
        }

        private void AoMudarIdVinculos4X(object sender, EventArgs e) { AgendarConsultaVinculos4X(); }

        /// <summary>
        /// Restarts the delay on every id change. A missing or non-positive id cancels pending
        /// results by bumping the generation and shows the no-client state. A valid id shows the
        /// querying state until the timer fires.
        /// </summary>
        private void AgendarConsultaVinculos4X()
        {
            if (mCartaoVinculos4X == null || mAtrasoVinculos4X == null) return;
            mAtrasoVinculos4X.Stop();

            int id;
            if (!int.TryParse(txt_frmCliente_Id.Text.Trim(), NumberStyles.Integer,
                CultureInfo.InvariantCulture, out id) || id <= 0)
            {
                Interlocked.Increment(ref mGeracaoVinculos4X);
                mIdVinculos4X = 0;
                MudarEstadoMovimento4X(EstadoVinculos4X.SemCliente, null);
                MudarEstadoVinculos4X(EstadoVinculos4X.SemCliente);
                return;
            }

            mIdVinculos4X = id;
            MudarEstadoMovimento4X(EstadoVinculos4X.Consultando, null);
            MudarEstadoVinculos4X(EstadoVinculos4X.Consultando);
            mAtrasoVinculos4X.Start();
        }

        /// <summary>
        /// One-shot: the timer is stopped before querying.
        /// </summary>
        private void AoVencerAtrasoVinculos4X(object sender, EventArgs e)
        {
            mAtrasoVinculos4X.Stop();
            IniciarConsultaVinculos4X();
        }

        /// <summary>
        /// Captures the id, a new generation, the map and the activity flag on the UI thread. It
        /// looks up the name only when activity is shown, then runs the queries on the thread pool.
        /// </summary>
        private void IniciarConsultaVinculos4X()
        {
            if (mIdVinculos4X <= 0 || mMapaConsultaVinculos4X == null) return;
            int id = mIdVinculos4X;
            int geracao = Interlocked.Increment(ref mGeracaoVinculos4X);
            VinculoInternoDef[] mapa = mMapaConsultaVinculos4X;
            bool comMovimento = mMovimentoAtivo4X;
            string nome = comMovimento ? NomeClienteCarregado4X(id) : string.Empty;

            MudarEstadoMovimento4X(EstadoVinculos4X.Consultando, null);
            MudarEstadoVinculos4X(EstadoVinculos4X.Consultando);
            System.Threading.Tasks.Task.Run(() => ConsultarVinculosEmSegundoPlano4X(mapa, id, nome, comMovimento, geracao));
        }

        // O COUNT pausa somente esta execução: a tela continua respondendo.
        private void ConsultarVinculosEmSegundoPlano4X(
            VinculoInternoDef[] mapa, int id, string nome, bool comMovimento, int geracao)
        {
            // The lock serializes queries on the shared mDadosVinculos4X, and the generation check
            // inside it skips queries superseded while they waited.
            ResultadoConsultaVinculos resultado = null;
            try
            {
                lock (mTravaVinculos4X)
                {
                    if (geracao != Volatile.Read(ref mGeracaoVinculos4X)) return;
                    // With no visible tables the result is an empty Ok without a database call, so
                    // the activity part still runs.
                    if (mapa.Length == 0)
                    {
                        resultado = new ResultadoConsultaVinculos();
                        resultado.Status = StatusConsultaVinculos.Ok;
                    }
                    else
                    {
                        if (mDadosVinculos4X == null) mDadosVinculos4X = new complexClass();
                        resultado = mDadosVinculos4X.consultarVinculosInternos(mapa, id);
                    }
                }
            }
            catch (Exception ex)
            {
                ErroHelper.Registrar(ex, GetType().Name + ".ConsultarVinculosEmSegundoPlano4X");
                // Errors become a null result, which the UI shows as a failure.
                resultado = null;
            }

            // Links are delivered before the activity query starts; both carry the same
            // generation.
            EntregarNaTela4X(() => AplicarResultadoVinculos4X(geracao, resultado));
            if (comMovimento)
                ConsultarMovimentoEmSegundoPlano4X(id, nome, geracao);
        }

        // Entrega do resultado com o formulário já fechado é descartada, para que
        // nenhuma exceção fique sem tratamento num thread que ninguém observa.
        private void EntregarNaTela4X(Action aplicar)
        {
            // Nothing is posted once the form is disposed or has no handle. An
            // InvalidOperationException from a handle destroyed in between is swallowed.
            if (IsDisposed || Disposing || !IsHandleCreated) return;
            try { BeginInvoke(new MethodInvoker(() => aplicar())); }
            catch (InvalidOperationException) { }
        }

        // Quantidade descartada de consultas anteriores
        private void AplicarResultadoVinculos4X(int geracao, ResultadoConsultaVinculos resultado)
        {
            if (IsDisposed || mCartaoVinculos4X == null || geracao != Volatile.Read(ref mGeracaoVinculos4X))
                return;
            // Counts are cleared first, so a failed query shows no stale numbers.
            Array.Clear(mContagensVinculos4X, 0, mContagensVinculos4X.Length);
            if (resultado == null || resultado.Status != StatusConsultaVinculos.Ok)
            {
                MudarEstadoVinculos4X(EstadoVinculos4X.Falha);
                return;
            }

            // Leitura pela posição: o rótulo já traduzido não é chave de busca.
            foreach (VinculoInternoEncontrado encontrado in resultado.Vinculos)
            {
                int posicao;
                // Entries whose label is not a valid position are ignored.
                if (encontrado != null && int.TryParse(
                    encontrado.Rotulo, NumberStyles.Integer, CultureInfo.InvariantCulture, out posicao)
                    && posicao >= 0 && posicao < mContagensVinculos4X.Length)
                    mContagensVinculos4X[posicao] = encontrado.Quantidade;
            }
            MudarEstadoVinculos4X(EstadoVinculos4X.Pronto);
        }

        /// <summary>
        /// Entering a state without a refresh button also clears any hover left on it.
        /// </summary>
        private void MudarEstadoVinculos4X(EstadoVinculos4X estado)
        {
            mEstadoVinculos4X = estado;
            if (!AtualizarVinculosDisponivel4X()) SairDoBotaoAtualizarVinculos4X();
            if (mCartaoVinculos4X != null) mCartaoVinculos4X.Invalidate();
        }

        // Somente os dados já carregados: nunca consulta o cliente outra vez.
        private string NomeClienteCarregado4X(int id)
        {
            // Looks in the loaded rows first, then falls back to the name field; the result is
            // never null.
            if (mGetSetGlobal != null)
                foreach (GetSetGlobal item in mGetSetGlobal)
                    if (item != null && item.cli_id_client == id) return item.cli_nome ?? string.Empty;
            return txtDescricao.Text ?? string.Empty;
        }

        /// <summary>
        /// The generation bump makes any query still running deliver nothing; the id handler and
        /// the timer are released.
        /// </summary>
        private void AoDescartarVinculos4X(object sender, EventArgs e)
        {
            Interlocked.Increment(ref mGeracaoVinculos4X); // ignora retornos antigos
            try
            {
                txt_frmCliente_Id.TextChanged -= AoMudarIdVinculos4X;
                if (mAtrasoVinculos4X != null)
                {
                    mAtrasoVinculos4X.Stop();
                    mAtrasoVinculos4X.Tick -= AoVencerAtrasoVinculos4X;
                    mAtrasoVinculos4X.Dispose();
                    mAtrasoVinculos4X = null;
                }
            }
            catch (Exception ex)
            {
                ErroHelper.Registrar(ex, GetType().Name + ".AoDescartarVinculos4X");
            }
        }

        /// <summary>
        /// Draws the header, the table rows and, when active, the activity section under the rows;
        /// errors are logged.
        /// </summary>
        private void DesenharCartaoVinculos4X(object sender, PaintEventArgs e)
        {
            try
            {
                Rectangle area = new Rectangle(1, 1, mCartaoVinculos4X.Width - 2, mCartaoVinculos4X.Height - 2);
                DesenharCabecalhoVinculos4X(e.Graphics, area);
                DesenharLinhasVinculos4X(e.Graphics, area);
                if (mMovimentoAtivo4X)
                {
                    // The activity section starts below the scaled 46-pixel header and all table
                    // rows.
                    int topoMovimento = area.Top + E4X(46) + AlturaLinhasVinculos4X();
                    DesenharMovimento4X(e.Graphics, area, topoMovimento);
                }
            }
            catch (Exception ex)
            {
                ErroHelper.Registrar(ex, GetType().Name + ".DesenharCartaoVinculos4X");
            }
        }

        /// <summary>
        /// Header: background and separator, a refresh button at the right when a client is
        /// selected, icon and title, then a total chip when the result is ready, and a state text
        /// if more than 30 scaled pixels remain.
        /// </summary>
        private void DesenharCabecalhoVinculos4X(Graphics g, Rectangle area)
        {
            int altura = E4X(V4X_ALTURA_CABECALHO_CARTAO);
            Rectangle cabecalho = new Rectangle(area.X, area.Y, area.Width, altura);
            using (SolidBrush brocha = new SolidBrush(Tema4X.Janela))
                g.FillRectangle(brocha, cabecalho);
            using (Pen caneta = new Pen(Tema4X.Borda))
                g.DrawLine(caneta, cabecalho.Left, cabecalho.Bottom - 1, cabecalho.Right, cabecalho.Bottom - 1);

            int direita = cabecalho.Right - E4X(13);
            if (AtualizarVinculosDisponivel4X())
            {
                Rectangle botao = AreaAtualizarVinculos4X();
                DesenharBotaoAtualizarVinculos4X(g, botao);
                direita = botao.Left - E4X(8);
            }

            int x = cabecalho.Left + E4X(13);
            if (mIconeVinculos4X != null)
            {
                g.DrawImage(mIconeVinculos4X, x, cabecalho.Top + (altura - mIconeVinculos4X.Height) / 2,
                    mIconeVinculos4X.Width, mIconeVinculos4X.Height);
                x += mIconeVinculos4X.Width + E4X(8);
            }
            Font fonteTitulo = mFonteFaixa4X ?? mFonteTitulo4X;
            string titulo = Texto4X("ondeEUsado");
            Size tamanhoTitulo = TextRenderer.MeasureText(g, titulo, fonteTitulo, Size.Empty,
                TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
            Rectangle areaTitulo = new Rectangle(x, cabecalho.Top, Math.Max(0, Math.Min(tamanhoTitulo.Width, direita - x)), altura);
            TextRenderer.DrawText(g, titulo, fonteTitulo, areaTitulo, Tema4X.Texto,
                TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
            x = areaTitulo.Right + E4X(8);
            // With no visible tables and a client selected, only the title is drawn; with no
            // client, the no-client text still shows.
            if (mPosicoesVinculos4X.Count == 0 && mEstadoVinculos4X != EstadoVinculos4X.SemCliente) return;

            if (mEstadoVinculos4X == EstadoVinculos4X.Pronto)
                x = DesenharTotalVinculos4X(g, x, direita, cabecalho);
            Color corSituacao;
            string situacao = TextoSituacaoVinculos4X(out corSituacao);
            Font fonteSituacao = mFonteSub4X ?? Font;
            if (direita - x > E4X(30))
                TextRenderer.DrawText(g, situacao, fonteSituacao,
                    new Rectangle(x, cabecalho.Top, direita - x, altura), corSituacao,
                    TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
        }

        /// <summary>
        /// Draws a chip with the sum of counts only if it fits before limite. It returns the x
        /// position after the chip, or the unchanged x when the chip is skipped.
        /// </summary>
        private int DesenharTotalVinculos4X(Graphics g, int x, int limite, Rectangle cabecalho)
        {
            if (mFonteContagem4X == null) return x;
            string texto = SomaVinculos4X().ToString("N0", CultureInfo.CurrentCulture);
            Size numero = TextRenderer.MeasureText(g, texto, mFonteContagem4X, Size.Empty,
                TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
            int largura = numero.Width + E4X(12);
            if (x + largura > limite) return x;
            int alturaChip = E4X(18);
            Rectangle chip = new Rectangle(x, cabecalho.Top + (cabecalho.Height - alturaChip) / 2,
                largura, alturaChip);
            PreencherArredondado4X(g, chip, alturaChip / 2, V4X_CONTAGEM_FUNDO);
            TextRenderer.DrawText(g, texto, mFonteContagem4X, chip, Tema4X.Texto2,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
            return chip.Right + E4X(8);
        }

        /// <summary>
        /// State text and color. When ready, it reports how many visible tables have links out of
        /// the visible tables, or the none text when no table has any.
        /// </summary>
        private string TextoSituacaoVinculos4X(out Color cor)
        {
            cor = Tema4X.Texto3;
            switch (mEstadoVinculos4X)
            {
                case EstadoVinculos4X.Consultando:
                    return Texto4X("vinculosConsultando");
                case EstadoVinculos4X.Falha:
                    cor = V4X_ERRO; return Texto4X("vinculosFalha");
                case EstadoVinculos4X.Pronto:
                    int tabelas = TabelasComVinculo4X();
                    if (tabelas == 0) return Texto4X("vinculosNenhum");
                    return Formatar4X(Texto4X("vinculosEmTabelas"), tabelas, mPosicoesVinculos4X.Count);
                default:
                    return Texto4X("vinculosSemCliente");
            }
        }

        /// <summary>
        /// Hover background is drawn only while the mouse is over the button.
        /// </summary>
        private void DesenharBotaoAtualizarVinculos4X(Graphics g, Rectangle botao)
        {
            if (mSobreAtualizarVinculos4X)
                PreencherArredondado4X(g, botao, E4X(6), Tema4X.BotaoJanelaSobMouse);
            if (mIconeAtualizarVinculos4X != null)
                g.DrawImage(mIconeAtualizarVinculos4X,
                    botao.Left + (botao.Width - mIconeAtualizarVinculos4X.Width) / 2,
                    botao.Top + (botao.Height - mIconeAtualizarVinculos4X.Height) / 2,
                    mIconeAtualizarVinculos4X.Width, mIconeAtualizarVinculos4X.Height);
        }

        /// <summary>
        /// One row per visible position, with separators between rows but not after the last. The
        /// largest count is computed once for all bars.
        /// </summary>
        private void DesenharLinhasVinculos4X(Graphics g, Rectangle area)
        {
            int alturaCabecalho = E4X(V4X_ALTURA_CABECALHO_CARTAO);
            int alturaLinha = E4X(V4X_ALTURA_LINHA_VINCULO);
            long maximo = MaiorContagemVinculos4X();
            for (int indice = 0; indice < mPosicoesVinculos4X.Count; indice++)
            {
                Rectangle linha = new Rectangle(area.Left, area.Top + alturaCabecalho + indice * alturaLinha, area.Width, alturaLinha);
                if (indice < mPosicoesVinculos4X.Count - 1)
                    using (Pen caneta = new Pen(Tema4X.Separador))
                        g.DrawLine(caneta, linha.Left, linha.Bottom - 1, linha.Right, linha.Bottom - 1);
                DesenharLinhaVinculo4X(g, mPosicoesVinculos4X[indice], linha, maximo);
            }
        }

        // Layout em três faixas: rótulo (sobra), trilho raiz quadrada da maior
        // contagem e número à direita. Raiz quadrada evita que uma tabela enorme
        // apague as demais sem declarar o preenchimento como valor absoluto.
        private void DesenharLinhaVinculo4X(Graphics g, int posicao, Rectangle linha, long maximo)
        {
            // Row layout: icon, label in the width left over, then a 90-pixel bar track and a
            // 52-pixel right-aligned number.
            int x = linha.Left + E4X(13);
            Image icone = mIconesTabelasVinculos4X != null && posicao < mIconesTabelasVinculos4X.Length
                ? mIconesTabelasVinculos4X[posicao] : null;
            if (icone != null)
                g.DrawImage(icone, x, linha.Top + (linha.Height - icone.Height) / 2, icone.Width, icone.Height);
            x += E4X(16) + E4X(10);

            Rectangle areaNumero = new Rectangle(
                linha.Right - E4X(13) - E4X(V4X_LARGURA_NUMERO_VINCULO), linha.Top,
                E4X(V4X_LARGURA_NUMERO_VINCULO), linha.Height);
            int alturaBarra = E4X(6);
            Rectangle trilho = new Rectangle(
                areaNumero.Left - E4X(10) - E4X(V4X_LARGURA_BARRA_VINCULO),
                linha.Top + (linha.Height - alturaBarra) / 2,
                E4X(V4X_LARGURA_BARRA_VINCULO), alturaBarra);

            // O rótulo recebe toda a largura que não pertence ao trilho nem ao número.
            Font fonteRotulo = mFonteSub4X ?? Font;
            int larguraRotulo = trilho.Left - E4X(10) - x;
            if (larguraRotulo > 0)
                TextRenderer.DrawText(g, RotuloVinculo4X(posicao), fonteRotulo,
                    new Rectangle(x, linha.Top, larguraRotulo, linha.Height),
                    Tema4X.Texto,
                    TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);

            long contagem = mContagensVinculos4X[posicao];
            PreencherArredondado4X(g, trilho, alturaBarra / 2, V4X_BARRA_TRILHO);
            if (mEstadoVinculos4X == EstadoVinculos4X.Pronto && contagem > 0 && maximo > 0)
            {
                // With a maximum of 100, a count of 4 fills sqrt(4)/sqrt(100) = 0.2 of a 90-pixel
                // track, 18 pixels, and a count of 1 fills 9. Any nonzero count shows at least the
                // bar height or 4 percent of the track, whichever is larger.
                double fracao = Math.Sqrt((double)contagem) / Math.Sqrt((double)maximo);
                int largura = Math.Max(Math.Max(alturaBarra, (int)Math.Round(trilho.Width * 0.04)),
                    (int)Math.Round(trilho.Width * fracao));
                PreencherArredondado4X(g, new Rectangle(trilho.Left, trilho.Top,
                    Math.Min(trilho.Width, largura), trilho.Height), alturaBarra / 2, V4X_BARRA_VALOR);
            }

            string texto;
            Font fonteNumero = mFonteCodigo4X;
            Color corNumero = Tema4X.Texto3;
            if (mEstadoVinculos4X == EstadoVinculos4X.Pronto)
            {
                texto = contagem.ToString("N0", CultureInfo.CurrentCulture);
                if (contagem > 0) { fonteNumero = mFonteNumeroVinculo4X ?? mFonteCodigo4X; corNumero = Tema4X.Texto; }
            }
            else
            {
                // While querying an ellipsis is shown, otherwise a dash, both in the dim color.
                texto = mEstadoVinculos4X == EstadoVinculos4X.Consultando ? "…" : "—";
            }
            TextRenderer.DrawText(g, texto, fonteNumero, areaNumero, corNumero,
                TextFormatFlags.Right | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
        }

        /// <summary>
        /// The refresh button exists only while a valid client id is selected.
        /// </summary>
        private bool AtualizarVinculosDisponivel4X()
        {
            return mEstadoVinculos4X != EstadoVinculos4X.SemCliente && mIdVinculos4X > 0;
        }

        /// <summary>
        /// Square at the right of the header, 9 scaled pixels in from the border and vertically
        /// centered. On a 440-pixel card at scale 1 it spans x 402 to 430, starting at y 10.
        /// </summary>
        private Rectangle AreaAtualizarVinculos4X()
        {
            int alturaCabecalho = E4X(V4X_ALTURA_CABECALHO_CARTAO);
            int lado = E4X(V4X_LADO_BOTAO_VINCULOS);
            return new Rectangle(
                mCartaoVinculos4X.Width - 1 - E4X(9) - lado,
                1 + (alturaCabecalho - lado) / 2, lado, lado);
        }

        /// <summary>
        /// Tracks hover on the refresh button. Entering it shows a hand cursor and a tooltip below
        /// it for 3 seconds; leaving goes through SairDoBotaoAtualizarVinculos4X. Only the button
        /// area is repainted.
        /// </summary>
        private void AoMoverMouseVinculos4X(object sender, MouseEventArgs e)
        {
            bool sobre = AtualizarVinculosDisponivel4X() && AreaAtualizarVinculos4X().Contains(e.Location);
            if (sobre == mSobreAtualizarVinculos4X) return;
            if (!sobre)
            {
                SairDoBotaoAtualizarVinculos4X();
                return;
            }

            mSobreAtualizarVinculos4X = true;
            Rectangle botao = AreaAtualizarVinculos4X();
            mCartaoVinculos4X.Cursor = Cursors.Hand;
            if (mDicaVinculos4X != null)
                mDicaVinculos4X.Show(Texto4X("vinculosAtualizar"), mCartaoVinculos4X,
                    botao.Left, botao.Bottom + E4X(4), 3000);
            mCartaoVinculos4X.Invalidate(botao);
        }

        private void AoSairMouseVinculos4X(object sender, EventArgs e) { SairDoBotaoAtualizarVinculos4X(); }

        /// <summary>
        /// Resets the hover state, cursor and tooltip; does nothing when the mouse was not over the
        /// button.
        /// </summary>
        private void SairDoBotaoAtualizarVinculos4X()
        {
            if (!mSobreAtualizarVinculos4X || mCartaoVinculos4X == null) return;
            mSobreAtualizarVinculos4X = false;
            mCartaoVinculos4X.Cursor = Cursors.Default;
            if (mDicaVinculos4X != null)
                mDicaVinculos4X.Hide(mCartaoVinculos4X);
            mCartaoVinculos4X.Invalidate(AreaAtualizarVinculos4X());
        }

        /// <summary>
        /// A left click on the button queries again immediately and cancels any pending delay.
        /// </summary>
        private void AoClicarCartaoVinculos4X(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left || !AtualizarVinculosDisponivel4X()
                || !AreaAtualizarVinculos4X().Contains(e.Location))
                return;
            if (mAtrasoVinculos4X != null) mAtrasoVinculos4X.Stop();
            IniciarConsultaVinculos4X();
        }

        /// <summary>
        /// Display data for a map position. It returns null for a position out of range, an entry
        /// without a table, or a table with no display data.
        /// </summary>
        private static VisualVinculo4X VisualDaPosicao4X(int posicao)
        {
            VinculoInternoDef definicao = posicao >= 0 && posicao < _mapaVinculosInternosCliente.Length
                ? _mapaVinculosInternosCliente[posicao] : null;
            VisualVinculo4X visual;
            return definicao != null && definicao.Tabela != null
                && V4X_VISUAL_VINCULOS.TryGetValue(definicao.Tabela, out visual) ? visual : null;
        }

        /// <summary>
        /// The label is translated at draw time from the display key, so it follows language
        /// changes.
        /// </summary>
        private string RotuloVinculo4X(int posicao)
        {
            VisualVinculo4X visual = VisualDaPosicao4X(posicao);
            return visual == null ? string.Empty : LanguageManager.T(visual.ChaveTexto);
        }

        /// <summary>
        /// The sum, the maximum and the count of nonzero entries cover visible positions only.
        /// </summary>
        private long SomaVinculos4X()
        {
            long soma = 0;
            foreach (int posicao in mPosicoesVinculos4X) soma += mContagensVinculos4X[posicao];
            return soma;
        }

        private long MaiorContagemVinculos4X()
        {
            long maior = 0;
            foreach (int posicao in mPosicoesVinculos4X) maior = Math.Max(maior, mContagensVinculos4X[posicao]);
            return maior;
        }

        private int TabelasComVinculo4X()
        {
            int quantidade = 0;
            foreach (int posicao in mPosicoesVinculos4X)
                if (mContagensVinculos4X[posicao] > 0) quantidade++;
            return quantidade;
        }

        // Modelo traduzido inválido não derruba a tela: devolve o próprio modelo.
        private static string Formatar4X(string modelo, params object[] valores)
        {
            // Formats with the current culture.
            try { return string.Format(CultureInfo.CurrentCulture, modelo, valores); }
            catch (FormatException ex) { ErroHelper.Registrar(ex, "frmCliente.Formatar4X: " + modelo); return modelo; }
        }
        private Font mFonteRotuloMovimento4X;
        /// <summary>
        /// Recent-activity query helper, created on first use inside the lock.
        /// </summary>
        private ClienteMovimentoRecente4X mDadosMovimento4X;
        private readonly Dictionary<TipoMovimentoCliente4X, Image> mIconesMovimento4X =
            new Dictionary<TipoMovimentoCliente4X, Image>();
        /// <summary>
        /// Last activity rows received; never null.
        /// </summary>
        private List<MovimentoCliente4X> mMovimentos4X = new List<MovimentoCliente4X>();
        /// <summary>
        /// Number of activity rows that fit, between 1 and V4X_QUANTIDADE_MOVIMENTO, set by
        /// AjustarLinhasMovimento4X.
        /// </summary>
        private int mLinhasMovimento4X = 3;
        /// <summary>
        /// True when ClienteMovimentoRecente4X reports an accessible module. It enables the
        /// activity section and its query.
        /// </summary>
        private bool mMovimentoAtivo4X;
        private EstadoVinculos4X mEstadoMovimento4X = EstadoVinculos4X.SemCliente;
        private const int V4X_QUANTIDADE_MOVIMENTO = 6;
        private const int V4X_ALTURA_ROTULO_MOVIMENTO = 30;
        private const int V4X_ALTURA_LINHA_MOVIMENTO = 32;

        /// <summary>
        /// Activity label font and one icon per activity type; skipped when activity is off.
        /// </summary>
        private void CarregarRecursosMovimento4X()
        {
            if (!mMovimentoAtivo4X) return;
            mFonteRotuloMovimento4X = Guardar4X(new Font(
                "Segoe UI Semibold", 8.25f, FontStyle.Regular, GraphicsUnit.Point));
            mIconesMovimento4X[TipoMovimentoCliente4X.Arquivo] = Icone4X("documento", 16, Tema4X.Texto2, Tema4X.Fundo);
            mIconesMovimento4X[TipoMovimentoCliente4X.OrdemCompra] = Icone4X("ordem-compra", 16, Tema4X.Texto2, Tema4X.Fundo);
            mIconesMovimento4X[TipoMovimentoCliente4X.CodigoProduto] = Icone4X("codigo-barras", 16, Tema4X.Texto2, Tema4X.Fundo);
        }
        /// <summary>
        /// Label plus rows plus an 8-pixel bottom gap: six rows at scale 1 give 30 + 192 + 8 = 230.
        /// </summary>
        private int AlturaMovimento4X()
        {
            return E4X(V4X_ALTURA_ROTULO_MOVIMENTO) + mLinhasMovimento4X * E4X(V4X_ALTURA_LINHA_MOVIMENTO) + E4X(8);
        }

        // Quantas linhas de movimento cabem na coluna além das intocáveis:
        // ficha, cabeçalho dos vínculos, linhas de tabela e rótulo do movimento.
        private void AjustarLinhasMovimento4X()
        {
            // Space left after the form card, spacer, card border, header, table rows, label and
            // bottom gap, divided by the row height. A column 700 high with a form card of 182 and
            // three tables at scale 1 uses 182+10+2+46+108+30+8 = 386, leaving 314, which fits 9
            // rows, capped at 6.
            if (!mMovimentoAtivo4X || mColunaFicha4X == null || mCartaoFicha4X == null) return;
            int usado = mCartaoFicha4X.Height + E4X(V4X_ESPACO)
                + 2 + E4X(V4X_ALTURA_CABECALHO_CARTAO) + AlturaLinhasVinculos4X()
                + E4X(V4X_ALTURA_ROTULO_MOVIMENTO) + E4X(8);
            int disponivel = mColunaFicha4X.ClientSize.Height - usado;
            int possiveis = disponivel / Math.Max(1, E4X(V4X_ALTURA_LINHA_MOVIMENTO));
            mLinhasMovimento4X = Math.Max(1, Math.Min(V4X_QUANTIDADE_MOVIMENTO, possiveis));
        }
        /// <summary>
        /// Runs after the links query on the same worker, under the same lock and generation check.
        /// A failure delivers null, which is shown as a failure.
        /// </summary>
        private void ConsultarMovimentoEmSegundoPlano4X(int id, string nome, int geracao)
        {
            List<MovimentoCliente4X> movimentos = null;
            try
            {
                lock (mTravaVinculos4X)
                {
                    if (geracao != Volatile.Read(ref mGeracaoVinculos4X)) return;
                    if (mDadosMovimento4X == null) mDadosMovimento4X = new ClienteMovimentoRecente4X();
                    // Asks for up to six entries; the drawing shows as many of them as fit.
                    movimentos = mDadosMovimento4X.Consultar(
                        id, nome, V4X_QUANTIDADE_MOVIMENTO);
                }
            }
            catch (Exception ex)
            {
                ErroHelper.Registrar(ex, GetType().Name + ".ConsultarMovimentoEmSegundoPlano4X");
                movimentos = null;
            }
            EntregarNaTela4X(() => AplicarMovimento4X(geracao, movimentos));
        }

        /// <summary>
        /// Drops results for an old generation or a disposed form.
        /// </summary>
        private void AplicarMovimento4X(int geracao, List<MovimentoCliente4X> movimentos)
        {
            if (IsDisposed || mCartaoVinculos4X == null
                || geracao != Volatile.Read(ref mGeracaoVinculos4X)) return;
            MudarEstadoMovimento4X(movimentos == null ? EstadoVinculos4X.Falha : EstadoVinculos4X.Pronto, movimentos);
        }

        /// <summary>
        /// A null list becomes empty, so drawing needs no null checks.
        /// </summary>
        private void MudarEstadoMovimento4X(EstadoVinculos4X estado, List<MovimentoCliente4X> movimentos)
        {
            mEstadoMovimento4X = estado;
            mMovimentos4X = movimentos ?? new List<MovimentoCliente4X>();
            if (mCartaoVinculos4X != null) mCartaoVinculos4X.Invalidate();
        }

        /// <summary>
        /// Draws a separator only when table rows are above, then the section label, then either
        /// one status line (querying, failure or nothing found) or up to mLinhasMovimento4X rows.
        /// </summary>
        private void DesenharMovimento4X(Graphics g, Rectangle area, int topo)
        {
            if (mPosicoesVinculos4X.Count > 0)
                using (Pen caneta = new Pen(Tema4X.Borda))
                    g.DrawLine(caneta, area.Left, topo, area.Right, topo);

            int margem = E4X(13);
            Rectangle rotulo = new Rectangle(area.Left + margem, topo,
                Math.Max(0, area.Width - 2 * margem), E4X(V4X_ALTURA_ROTULO_MOVIMENTO));
            TextRenderer.DrawText(g, Texto4X("movimentoRecente"), mFonteRotuloMovimento4X ?? Font, rotulo, Tema4X.Texto2,
                TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);

            int y = topo + E4X(V4X_ALTURA_ROTULO_MOVIMENTO);
            int alturaLinha = E4X(V4X_ALTURA_LINHA_MOVIMENTO);
            Color corAviso;
            string aviso = AvisoMovimento4X(out corAviso);
            if (aviso != null)
            {
                Rectangle area_aviso = new Rectangle(
                    area.Left + margem, y, Math.Max(0, area.Width - 2 * margem), alturaLinha);
                TextRenderer.DrawText(g, aviso, mFonteSub4X ?? Font, area_aviso, corAviso,
                    TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
                return;
            }
            if (mEstadoMovimento4X != EstadoVinculos4X.Pronto) return;

            // Shows no more rows than were received or than fit.
            int limite = Math.Min(mLinhasMovimento4X, mMovimentos4X.Count);
            for (int i = 0; i < limite; i++)
                DesenharLinhaMovimento4X(g, mMovimentos4X[i],
                    new Rectangle(area.Left, y + i * alturaLinha, area.Width, alturaLinha));
        }

        private string AvisoMovimento4X(out Color cor)
        {
            cor = Tema4X.Texto3;
            switch (mEstadoMovimento4X)
            {
                case EstadoVinculos4X.Consultando:
                    return Texto4X("vinculosConsultando");
                case EstadoVinculos4X.Falha:
                    cor = V4X_ERRO;
                    return Texto4X("vinculosFalha");
                case EstadoVinculos4X.Pronto:
                    return mMovimentos4X.Count == 0 ? Texto4X("movimentoNenhum") : null;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Row layout: type icon, date right-aligned when present, title clipped to leave room for
        /// the type text, and the type text only if more than 20 scaled pixels remain.
        /// </summary>
        private void DesenharLinhaMovimento4X(Graphics g, MovimentoCliente4X movimento, Rectangle linha)
        {
            int margem = E4X(13);
            int xIcone = linha.Left + margem;
            int xDireita = linha.Right - margem;

            Image icone;
            if (mIconesMovimento4X.TryGetValue(movimento.Tipo, out icone) && icone != null)
                g.DrawImage(icone, xIcone, linha.Top + (linha.Height - icone.Height) / 2,
                    icone.Width, icone.Height);
            int x = xIcone + E4X(16) + E4X(10);

            Font fonteData = mFonteRodape4X ?? Font;
            if (movimento.Data.HasValue)
            {
                // Short date in the current culture.
                string data = movimento.Data.Value.ToString("d", CultureInfo.CurrentCulture);
                Size tamanhoData = TextRenderer.MeasureText(g, data, fonteData, Size.Empty,
                    TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
                TextRenderer.DrawText(g, data, fonteData,
                    new Rectangle(xDireita - tamanhoData.Width, linha.Top, tamanhoData.Width + 1, linha.Height),
                    Tema4X.Texto3, TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
                // The date's width plus a gap is taken from the space left for title and type.
                xDireita -= tamanhoData.Width + E4X(12);
            }

            Font fonteTitulo = mFonteSub4X ?? Font;
            string titulo = TituloMovimento4X(movimento);
            string tipo = TextoTipoMovimento4X(movimento.Tipo);
            Size tamanhoTipo = TextRenderer.MeasureText(g, tipo, fonteData, Size.Empty,
                TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
            Size tamanhoTitulo = TextRenderer.MeasureText(g, titulo, fonteTitulo, Size.Empty,
                TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
            int larguraTitulo = Math.Min(
                tamanhoTitulo.Width, Math.Max(0, xDireita - x - tamanhoTipo.Width - E4X(6)));
            if (larguraTitulo > 0)
                TextRenderer.DrawText(g, titulo, fonteTitulo,
                    new Rectangle(x, linha.Top, larguraTitulo, linha.Height), Tema4X.Texto,
                    TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
            int xTipo = x + larguraTitulo + E4X(6);
            if (xDireita - xTipo > E4X(20))
                TextRenderer.DrawText(g, tipo, fonteData, new Rectangle(xTipo, linha.Top, xDireita - xTipo, linha.Height),
                    Tema4X.Texto3, TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine
                    | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
        }

        /// <summary>
        /// Code, or a dash when it is blank, plus the revision for files or the description for
        /// product codes, joined by a middle dot.
        /// </summary>
        private static string TituloMovimento4X(MovimentoCliente4X movimento)
        {
            string codigo = string.IsNullOrWhiteSpace(movimento.Codigo) ? V4X_SEM_ID : movimento.Codigo.Trim();
            switch (movimento.Tipo)
            {
                case TipoMovimentoCliente4X.Arquivo:
                    string revisao = (movimento.Revisao ?? string.Empty).Trim();
                    return revisao.Length > 0
                        ? codigo + " · " + Formatar4X(Texto4X("movimentoRevisao"), revisao)
                        : codigo;
                case TipoMovimentoCliente4X.CodigoProduto:
                    string descricao = (movimento.Descricao ?? string.Empty).Trim();
                    return descricao.Length > 0 ? codigo + " · " + descricao : codigo;
                default:
                    return codigo;
            }
        }

        /// <summary>
        /// Any type other than file or purchase order is labelled as a product code.
        /// </summary>
        private static string TextoTipoMovimento4X(TipoMovimentoCliente4X tipo)
        {
            switch (tipo)
            {
                case TipoMovimentoCliente4X.Arquivo: return Texto4X("movimentoTipoArquivo");
                case TipoMovimentoCliente4X.OrdemCompra: return Texto4X("movimentoTipoOrdemCompra");
                default: return Texto4X("movimentoTipoCodigoProduto");
            }
        }
    }
}
