/*
 * Shows the incoterm records of the logged-in company in a grid with a text filter, and lets the
 * user add, change, soft-delete, permanently delete and recover them according to a role matrix
 * and an access-post matrix held in gv.GlobalVariables. On load the form sets toolbar permissions,
 * switches the grid to virtual mode, reads an access-area ranking off the UI thread and then loads
 * rows. By default each load runs on a background worker that queries pages of 200 and filters
 * each row. The worker posts the visible rows to the UI thread, where they land in four parallel
 * caches read by the grid's CellValueNeeded and RowPrePaint events. A lock-guarded generation
 * counter lets a newer load replace an older one and lets a closed form stop pending work. When
 * ChildFormOpacity is above zero the form acts as a selector: write buttons are removed, and a
 * double-click raises ClientSelected with the row's id and code and then closes the form.
 */
using Microsoft.Win32;
using MySqlX.XDevAPI.Relational;
using Npgsql;
using LANLENOR.BD;
using LANLENOR.Class;
using LANLENOR.GetSetManagement;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;


namespace LANLENOR
{
    /// <summary>
    /// Implements IFormularioTraduzivel through AplicarIdioma, which reads every visible caption
    /// again from LanguageManager.
    /// </summary>
    public class frmIncoterm : Form, LANLENOR.Class.IFormularioTraduzivel
    {
        /// <summary>
        /// Used on the UI thread for the synchronous grid query, inserts, updates, deletes and
        /// recovery; the background load uses mclassTblIncotermAsync instead.
        /// </summary>
        private classTblIncotermCad mclassTblIncoterm;//variable instanciada para poder utilizar as varieveis de construtor
        /// <summary>
        /// Working record shared by the edit actions: CargarDatosIncoterm fills it from the text
        /// boxes, dgvDatos_CellClick sets its id, and the insert, update and delete calls read it.
        /// </summary>
        private GetSetGlobal elementList;
        /// <summary>
        /// In the background path it collects the visible rows of each applied page; the
        /// synchronous path replaces it with the full query result.
        /// </summary>
        private List<GetSetGlobal> mGetSetGlobal;//variable para manipular a lista dos itens de classe de consulta
        /// <summary>
        /// Created once by InicializarDebounceBusca; each tick reloads the grid with the last
        /// stored search text.
        /// </summary>
        private System.Windows.Forms.Timer _debounceBuscaTimer;
        private const int DEBOUNCE_BUSCA_INTERVALO_MS = 300;
        /// <summary>
        /// Filter stored when the timer was last restarted and used when it fires.
        /// </summary>
        private string _debounceUltimoTexto = string.Empty;
        /// <summary>
        /// Row cells in grid column order, one object[] per visible row; the next three lists are
        /// appended in the same call, so index i describes the same row in all four.
        /// </summary>
        private List<object[]> _cacheLinhasGrid;
        /// <summary>
        /// Background colour per cached row; Color.Empty means leave the row's style as it is.
        /// </summary>
        private List<Color> _cacheCoresLinhas;
        private List<int> _cacheIdsIncoterms;
        /// <summary>
        /// True where the row's company id is zero or less; dgvDatos_CellClick reads it to lock the
        /// edit buttons.
        /// </summary>
        private List<bool> _cacheLinhaPublica;
        /// <summary>
        /// Set to false when virtual-mode setup throws, which sends cargar down the path that adds
        /// rows straight to the grid.
        /// </summary>
        private bool _virtualModoAtivo = true;
        /// <summary>
        /// Together with _virtualModoAtivo this selects the background paged load in cargar; with
        /// either one false, cargar queries everything synchronously.
        /// </summary>
        private bool _modoAssincrono = true;
        /// <summary>
        /// Guards ConfigurarVirtualModeSeAtivo so the grid and close events are hooked only once.
        /// </summary>
        private bool _virtualModoEventosRegistrados;
        /// <summary>
        /// Rows requested per page query; a page shorter than this ends the paging loop.
        /// </summary>
        private const int _pageSizeVirtual = 200;
        /// <summary>
        /// Guards the next four fields, which are read and written by the UI thread, the worker
        /// task and the posted UI callbacks.
        /// </summary>
        private readonly object _lockCargaVirtual = new object();
        /// <summary>
        /// Incremented by each background load request; work tagged with an older value stops or
        /// throws away its results.
        /// </summary>
        private int _geracaoCargaVirtual;
        /// <summary>
        /// True while a worker task is running, so a new request only updates the pending filter
        /// instead of starting a second worker.
        /// </summary>
        private bool _cargaVirtualEmAndamento;
        /// <summary>
        /// Set on FormClosed; the worker and the posted callbacks check it before they touch any
        /// state.
        /// </summary>
        private bool _formEncerradoVirtual;
        /// <summary>
        /// Latest requested filter; the worker reads it at the start of each pass.
        /// </summary>
        private string _filtroPendenteVirtual = "";
        /// <summary>
        /// Button visibility per access-area id, filled by GetVisibilidadeBotoesCRUDComCacheLocal;
        /// entries last for the form's lifetime, and only in-range results are stored.
        /// </summary>
        private Dictionary<int, GetSetGlobal> _cacheVisibilidadeCRUDPorArea = new Dictionary<int, GetSetGlobal>();
        /// <summary>
        /// Separate query instance used only by the background worker for the count and page
        /// queries.
        /// </summary>
        private classTblIncotermCad mclassTblIncotermAsync;
        /// <summary>
        /// When false, double-clicking a row does nothing, so a host can show the grid without a
        /// selection closing it.
        /// </summary>
        public bool ExecuteCellDoubleClick { get; set; } = true;
        // Posições na matriz de permissões de sistema/grupos (fixas no SIA)
        private const int _posicaoMatrizParteSistemaCliente = 2;   // Parte Parceiro
        /// <summary>
        /// Row index into gv.GlobalVariables.g_MatrizRole for this form: column 0 decides access to
        /// public rows, column 1 is the read flag, and later columns hold the action flags.
        /// </summary>
        private const int _posicaoMatrizParteSistemaIncoterm = 34;  // Módulo Incoterm
        /// <summary>
        /// Maps an access-area id to its 0-based position in ascending id order; cargarAsync fills
        /// it once at load, and every later load and button check reuses it.
        /// </summary>
        private Dictionary<int, int> _rankingAreaAcesso;

        /// <summary>
        /// Row height in pixels for the grid template; it is static and public, so a change affects
        /// every form that loads after it.
        /// </summary>
        public static int ROW_HEIGTH = 20;

        /// <summary>
        /// Tables and foreign-key columns that reference an incoterm, used to list links or block a
        /// permanent delete. Being a static initializer, the labels are translated once, in the
        /// language that is active when the class is first used.
        /// </summary>
        private static readonly VinculoInternoDef[] _mapaVinculosInternosIncoterm = new VinculoInternoDef[]
        {
            VinculoInternoDef.Direto(LanguageManager.T("vinculo_orcamentos"), "orcamento", "orc_fk_id_incoterm"),
            VinculoInternoDef.Direto(LanguageManager.T("vinculo_info_cliente"), "cliente_info_auxiliar", "cia_fk_id_incoterm"),
            VinculoInternoDef.Direto(LanguageManager.T("vinculo_fornecedores"), "fornecedor", "for_fk_id_incoterm")
        };

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripProgressBar toolStripProgressBar;
        private System.Windows.Forms.ToolStripLabel toolStripLabel;
        private System.Windows.Forms.ToolStripLabel tslTotalResultado;
        private System.Windows.Forms.ToolStripSeparator tssTotalResultado;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton tsbSair;
        private System.Windows.Forms.ToolStripButton tsbSalvarEnviar;
        private System.Windows.Forms.ToolStripButton tsbGuardar;
        private System.Windows.Forms.ToolStripButton tsbAdicinar;
        private System.Windows.Forms.ToolStripButton tsbSendUpload;
        private System.Windows.Forms.ToolStripButton tsbClearUpload;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.DataGridView dgvDatos;
        private System.Windows.Forms.Label lblBuscarIncoterm;
        private System.Windows.Forms.TextBox txtBuscarIncoterm;
        private System.Windows.Forms.Panel pnlEdicaoIncoterm;
        private System.Windows.Forms.Label lblDescricaoIncoterm;
        private System.Windows.Forms.TextBox txtIdIncoterm;
        private System.Windows.Forms.TextBox txtDescricao;
        private System.Windows.Forms.Label lblIdentificadorIncoterm;
        private System.Windows.Forms.Panel pnl_toolStrip;
        private System.Windows.Forms.ToolStripButton tsbAlterar;
        private System.Windows.Forms.ToolStripButton tsbExcluir;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txtUnidade;
        /// <summary>
        /// Grid columns in this order; the object[] built in AdicionarLinhaAoCacheIncoterm and the
        /// Cells[0]/Cells[1] reads in the double-click handler depend on it.
        /// </summary>
        private System.Windows.Forms.DataGridViewTextBoxColumn Id;
        private System.Windows.Forms.DataGridViewTextBoxColumn Incoterm;
        private System.Windows.Forms.DataGridViewTextBoxColumn inc_nome;
        private System.Windows.Forms.DataGridViewTextBoxColumn lp_fk_id_area_acesso;
        private System.Windows.Forms.DataGridViewTextBoxColumn lp_fk_id_posto_acesso;
        private System.Windows.Forms.DataGridViewTextBoxColumn lp_fk_id_grupo_acesso;
        private System.Windows.Forms.ToolStripButton tsbExcluirPerm;
        private System.Windows.Forms.ToolStripButton tsbRecuperarExcluido;
        private System.Windows.Forms.ToolStripButton tsbAtualizar;

        /// <summary>
        /// Entry point of the translation interface; any exception is logged and swallowed, so a
        /// missing text cannot stop the form.
        /// </summary>
        public void AplicarIdioma()
        {
            try { Idioma_AtualizarTextos(); }
            catch (Exception ex) { ErroHelper.Registrar(ex, nameof(frmIncoterm) + "." + nameof(AplicarIdioma)); }
        }
        /// <summary>
        /// Assigns translated captions, tooltips and column headers; a control added to the toolbar
        /// or grid needs its own key here to follow the language.
        /// </summary>
        private void Idioma_AtualizarTextos()
        {
            tsbSair.Text = LanguageManager.T("frmIncoterm_tsbSair_Text");
            tsbSalvarEnviar.Text = LanguageManager.T("frmIncoterm_tsbSalvarEnviar_Text");
            tsbGuardar.Text = LanguageManager.T("frmIncoterm_tsbGuardar_Text");
            tsbAdicinar.Text = LanguageManager.T("frmIncoterm_tsbAdicinar_Text");
            tsbAlterar.Text = LanguageManager.T("frmIncoterm_tsbAlterar_Text");
            tsbAlterar.ToolTipText = LanguageManager.T("frmIncoterm_tsbAlterar_ToolTipText");
            tsbExcluir.Text = LanguageManager.T("frmIncoterm_tsbExcluir_Text");
            tsbExcluir.ToolTipText = LanguageManager.T("frmIncoterm_tsbExcluir_ToolTipText");
            tsbSendUpload.Text = LanguageManager.T("frmIncoterm_tsbSendUpload_Text");
            tsbClearUpload.Text = LanguageManager.T("frmIncoterm_tsbClearUpload_Text");
            Id.HeaderText = LanguageManager.T("frmIncoterm_Id_HeaderText");
            Incoterm.HeaderText = LanguageManager.T("frmIncoterm_Incoterm_HeaderText");
            inc_nome.HeaderText = LanguageManager.T("frmIncoterm_inc_nome_HeaderText");
            lblBuscarIncoterm.Text = LanguageManager.T("frmIncoterm_lblBuscarIncoterm_Text");
            label1.Text = LanguageManager.T("frmIncoterm_label1_Text");
            lblDescricaoIncoterm.Text = LanguageManager.T("frmIncoterm_lblDescricaoIncoterm_Text");
            lblIdentificadorIncoterm.Text = LanguageManager.T("frmIncoterm_lblIdentificadorIncoterm_Text");
            this.Text = LanguageManager.T("frmIncoterm_Form_Text");
            tsbRecuperarExcluido.Text = LanguageManager.T("frmIncoterm_tsbRecuperarExcluido_Text");
            tsbAtualizar.Text = LanguageManager.T("frmIncoterm_tsbAtualizar_Text");
            tsbAtualizar.ToolTipText = LanguageManager.T("frmIncoterm_tsbAtualizar_ToolTipText");
            tsbRecuperarExcluido.ToolTipText = LanguageManager.T("frmIncoterm_tsbRecuperarExcluido_ToolTipText");
            tsbExcluirPerm.ToolTipText = LanguageManager.T("frmIncoterm_tsbExcluirPerm_ToolTipText");
            tsbClearUpload.ToolTipText = LanguageManager.T("frmIncoterm_tsbClearUpload_ToolTipText");
            tsbAdicinar.ToolTipText = LanguageManager.T("frmIncoterm_tsbAdicinar_ToolTipText");
            complexClass.reemitirTotalResultadoIdioma(tslTotalResultado);
        }
        /// <summary>
        /// base.OnLoad raises Load, so frmIncoterm_Load runs up to its first await before these
        /// texts are applied; the captions are therefore set while the ranking query is still
        /// running.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            this.AplicarIdioma();
        }
        /// <summary>
        /// Rows whose company id is 0 or negative belong to the system and not to a company: -1 and
        /// 0 are public, 5 is not.
        /// </summary>
        private static bool EhLinhaPublicaDoSistema(int idEmpresaDaLinha)
        {
            return idEmpresaDaLinha <= 0;
        }
        /// <summary>
        /// Public rows are shown only when column 0 of this form's row in the role matrix is
        /// non-zero; a missing or too small matrix denies them.
        /// </summary>
        private static bool UsuarioAcessaModuloDoFormulario()
        {
            var m = gv.GlobalVariables.g_MatrizRole;
            if (m == null || _posicaoMatrizParteSistemaIncoterm >= m.GetLength(0) || m.GetLength(1) < 1)
                return false;
            return m[_posicaoMatrizParteSistemaIncoterm, 0] != 0;
        }

        /// <summary>
        /// Designer setup comes first so the grid and text boxes exist before handlers are attached
        /// and the selection colour is applied.
        /// </summary>
        public frmIncoterm()
        {

            InitializeComponent();
            LANLENOR.Class.complexClass.aplicarCorSelecaoLinhaDataGrid(dgvDatos);
            // The lambda forwards to the handler, and ExecuteCellDoubleClick can turn the action
            // off at run time.
            this.dgvDatos.CellDoubleClick += (s, e) => dgvDatos_CellDoubleClick(s, e);
            mclassTblIncoterm = new classTblIncotermCad();
            this.mclassTblIncotermAsync = new classTblIncotermCad();
            elementList = new GetSetGlobal();
            mGetSetGlobal = new List<GetSetGlobal>();
            this.txtDescricao.TextChanged += new EventHandler(Txt_frmIncoterm_Descricao_TextChanged);
            this.txtUnidade.TextChanged += new EventHandler(TxtFrmIncotermUnidade_TextChanged);
        }
        /// <summary>
        /// Forces upper case. Assigning Text puts the caret at the start, so it is moved back to
        /// the end to keep typing in place.
        /// </summary>
        private void Txt_frmIncoterm_Descricao_TextChanged(object sender, EventArgs e)
        {
            txtDescricao.Text = txtDescricao.Text.ToUpper();
            txtDescricao.SelectionStart = txtDescricao.Text.Length;
        }
        /// <summary>
        /// Same upper-casing rule for the name field.
        /// </summary>
        private void TxtFrmIncotermUnidade_TextChanged(object sender, EventArgs e)
        {
            txtUnidade.Text = txtUnidade.Text.ToUpper();
            txtUnidade.SelectionStart = txtUnidade.Text.Length;
        }
        /// <summary>
        /// Signature of ClientSelected, which is raised with the chosen row's id and code.
        /// </summary>
        public delegate void ClientSelectedEventHandler(object sender, ClientSelectedEventArgs e);

        public event ClientSelectedEventHandler ClientSelected;

        /// <summary>
        /// A value above zero marks selector use: the form takes this opacity, write buttons are
        /// removed and the two Visible properties below are applied; at zero or below all three are
        /// ignored.
        /// </summary>
        public double ChildFormOpacity { get; set; }
        public bool PanelEditVisible { get; set; }
        public bool PanelToolStripVisible { get; set; }

        /// <summary>
        /// Order matters. Permissions are set before selector mode removes the write buttons, and
        /// virtual mode and its caches must exist before the first load. The progress bar is reset
        /// before the load reports into it. Selector opacity and panel visibility are applied only
        /// after the first load ends, and hiding all buttons runs last so it also removes buttons
        /// made visible above.
        /// </summary>
        private async void frmIncoterm_Load(object sender, EventArgs e)
        {
            cargarBotao();
            RemoverBotoesGravacaoSeletor();
            AplicarOtimizacoesVisuaisDgv();
            ConfigurarVirtualModeSeAtivo();
            InicializarIndicadoresProgressoGrid();
            InicializarDebounceBusca();
            await cargarAsync("");
            if (ChildFormOpacity > 0)
            {
                Opacity = ChildFormOpacity;
                pnlEdicaoIncoterm.Visible = PanelEditVisible;
                pnl_toolStrip.Visible = PanelToolStripVisible;
            }

            AplicarOcultacaoDeBotoesAcao();
        }

        /// <summary>
        /// Removes the buttons rather than hiding them, so later Visible assignments from
        /// cargarBotao or dgvDatos_CellClick cannot bring them back; Sair, Atualizar and
        /// ClearUpload stay on the strip.
        /// </summary>
        private void RemoverBotoesGravacaoSeletor()
        {
            if (ChildFormOpacity <= 0)
                return;

            foreach (ToolStripItem item in new ToolStripItem[]
            {
                tsbAdicinar,
                tsbAlterar,
                tsbExcluir,
                tsbExcluirPerm,
                tsbRecuperarExcluido,
                tsbSalvarEnviar,
                tsbGuardar,
                tsbSendUpload
            })
            {
                // The Contains check makes a second call harmless.
                if (item != null && toolStrip1.Items.Contains(item))
                    toolStrip1.Items.Remove(item);
            }
        }

        /// <summary>
        /// When true, AplicarOcultacaoDeBotoesAcao removes every ToolStripButton at load, Sair
        /// included; labels, separators and the progress bar stay.
        /// </summary>
        public bool OcultarBotoesAcao { get; set; } = false;
        private void AplicarOcultacaoDeBotoesAcao()
        {
            if (!OcultarBotoesAcao) return;
            // Walks backwards so RemoveAt does not shift the items that are still to be checked.
            for (int i = toolStrip1.Items.Count - 1; i >= 0; i--)
            {
                if (toolStrip1.Items[i] is ToolStripButton)
                {
                    toolStrip1.Items.RemoveAt(i);
                }
            }
        }
        /// Ranking de painel no seletor (ORDER BY 0-based). <c>credencial_sistema_acesso_grupo</c> e FKs usam o id real.
        private Dictionary<int, int> CarregarRankingAreaAcesso()
        {
            // Runs on a worker thread from cargarAsync, so it must not touch controls. For
            // example, area ids 3, 7 and 12 give 3→0, 7→1 and 12→2.
            var ranking = new Dictionary<int, int>();
            ConexionNpgsqlPostgreSQL bd = new ConexionNpgsqlPostgreSQL();
            try
            {
                string sql = "SELECT id_area_acesso FROM area_acesso WHERE aa_fk_id_company = @idEmpresa ORDER BY id_area_acesso";
                using (NpgsqlCommand cmd = new NpgsqlCommand(sql, bd.getConexionPostgreSQL()))
                {
                    cmd.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.g_LoginPasswordIdEmpresa);
                    using (NpgsqlDataReader r = cmd.ExecuteReader())
                    {
                        int pos = 0;
                        while (r.Read())
                        {
                            int id = r.GetInt32(r.GetOrdinal("id_area_acesso"));
                            // A repeated id keeps its first position, but pos still advances, so
                            // later ids keep their place in the order.
                            if (!ranking.ContainsKey(id))
                                ranking[id] = pos;
                            pos++;
                        }
                    }
                }
            }
            catch (NpgsqlException ex)
            {
                // A database error is only logged. The method returns what was read so far,
                // possibly nothing, and callers fall back to complexClass.ObterPosicaoRanking for
                // missing areas.
                Console.WriteLine("Erro ao carregar ranking area_acesso: " + ex.Message);
            }
            finally
            {
                // Runs on success and on failure, so the connection is released in both cases.
                bd.closeConexionPostgreSQL();
            }
            return ranking;
        }
        /// <summary>
        /// The ranking query runs on the thread pool, and await resumes on the UI thread, where
        /// cargar can touch the grid. A null result becomes an empty map, so lookups fall back area
        /// by area.
        /// </summary>
        private async System.Threading.Tasks.Task cargarAsync(string filtro = "")
        {
            Dictionary<int, int> ranking = null;
            await System.Threading.Tasks.Task.Run(() => { ranking = CarregarRankingAreaAcesso(); });
            _rankingAreaAcesso = ranking ?? new Dictionary<int, int>();
            cargar(filtro);
        }

        // Manipula o evento DoubleClick do DataGridView
        private void dgvDatos_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (!ExecuteCellDoubleClick)
                return;
            if (e.RowIndex >= 0)
            {
                // Column 1 holds the incoterm code and column 0 its id; the event passes them in
                // its ClientName and ClientId pair.
                string clientName = dgvDatos.Rows[e.RowIndex].Cells[1].Value.ToString();
                string clientID = dgvDatos.Rows[e.RowIndex].Cells[0].Value.ToString();

                // Dispara o evento ClientSelected com os dados do cliente
                OnClientSelected(new ClientSelectedEventArgs
                {
                    ClientName = clientName,
                    ClientId = clientID
                });
                // The form closes right after the event, so subscribers run while it is still
                // open.
                this.Close();
            }
        }
        // Método para disparar o evento
        protected virtual void OnClientSelected(ClientSelectedEventArgs e)
        {
            // With no subscriber, a double-click only closes the form.
            ClientSelected?.Invoke(this, e);
        }
        // Cargo os botoes do usuario logado
        private void cargarBotao()
        {
            // Sets toolbar visibility for the user's own access area (g_IdAreaAcesso) before any
            // row is chosen; dgvDatos_CellClick later works it out again for each row's area.
            complexClass Complex = new complexClass();
            int posicaoIDFomularioMatrizParteSistema = _posicaoMatrizParteSistemaIncoterm;
            int posicaoColunaLeituraPermissaoSistema = 1;
            int posicaoColunaLeituraPostoAcesso = 1;
            int idAreaAcesso = gv.GlobalVariables.g_IdAreaAcesso;

            // Resolver permissões baseado na área de acesso passada
            var perm = Complex.getVisibilidadeBotoesCRUDSistema(
                posicaoIDFomularioMatrizParteSistema,
                posicaoColunaLeituraPermissaoSistema,
                posicaoColunaLeituraPostoAcesso,
                idAreaAcesso
            );

            tsbAdicinar.Visible = perm.visibilidadeTSBbAdicinar;
            tsbAlterar.Visible = perm.visibilidadeTSBAlterar;
            tsbExcluir.Visible = perm.visibilidadeTSBExcluir;
            tsbExcluirPerm.Visible = perm.visibilidadeTSBExcluirPerm;
            tsbRecuperarExcluido.Visible = perm.visibilidadeTSBRecuperarExcluido;
        }
        /// <summary>
        /// DoubleBuffered is protected on DataGridView, so it is set through reflection. Each step
        /// swallows its own errors, so a failure here never stops the load.
        /// </summary>
        private void AplicarOtimizacoesVisuaisDgv()
        {
            try
            {
                if (dgvDatos == null)
                    return;

                try
                {
                    var prop = typeof(DataGridView).GetProperty("DoubleBuffered", BindingFlags.NonPublic | BindingFlags.Instance);
                    if (prop != null)
                        prop.SetValue(dgvDatos, true, null);
                }
                catch { }

                try
                {
                    dgvDatos.RowTemplate.Height = ROW_HEIGTH;
                }
                catch { }
            }
            catch { }
        }
        private void cargar(string filtro = "")
        {
            // With the default flags every call takes the background path; the rest of the method
            // runs only after virtual-mode setup failed or _modoAssincrono was turned off.
            if (_virtualModoAtivo && _modoAssincrono)
            {
                cargarVirtualIncoterm(filtro);
                return;
            }

            int inc_excluir = 0;
            int inc_ativo = 0;
            int currentRowCount = 0;


            // Limpa o grid antes de recarregar a lista.
            this.dgvDatos.Rows.Clear();
            this.dgvDatos.Refresh();
            mGetSetGlobal.Clear();
            // In virtual mode this also empties the four caches and sets RowCount to 0 before the
            // query.
            PrepararCacheGridIncotermSeAtivo();
            // Loads the whole filtered result in one query on the UI thread.
            this.mGetSetGlobal = mclassTblIncoterm.consultaGetSetGlobal(filtro);//consulta do banco de dados
            complexClass complex = new complexClass();
            Dictionary<int, int> rankingLocal = _rankingAreaAcesso;
            for (int i = 0; i < mGetSetGlobal.Count(); i++)
            {
                dgvDatos.RowTemplate.Height = ROW_HEIGTH;
                int areaLinha = mGetSetGlobal[i].id_area_acesso;
                int posicaoAreaAcesso;
                // The position comes from the load-time ranking; an area missing from it is
                // resolved through complexClass.ObterPosicaoRanking.
                if (rankingLocal == null || !rankingLocal.TryGetValue(areaLinha, out posicaoAreaAcesso))
                    posicaoAreaAcesso = complex.ObterPosicaoRanking(areaLinha);
                GetSetGlobal getVisibilidadeLinhaDataGrid = mGetSetGlobal[i];
                inc_excluir = mGetSetGlobal[i].inc_excluir;
                inc_ativo = mGetSetGlobal[i].inc_ativo;
                // In virtual mode this count stays 0, because rows go to the cache and reach the
                // grid only in AplicarCacheNoGridSeAtivo.
                currentRowCount = dgvDatos.Rows.Count;
                // Unlike the paged path, this call passes no module position and treats public
                // rows the same as company rows.
                if (complex.getVisibilidadeLinhaDataGrid(i, posicaoAreaAcesso, inc_excluir, inc_ativo, currentRowCount).visibilidadeLinhaDataGrid == 1)
                {
                    if (_virtualModoAtivo)
                        AdicionarLinhaAoCacheIncoterm(getVisibilidadeLinhaDataGrid, ObterCorLinhaIncoterm(getVisibilidadeLinhaDataGrid));
                    else
                        mclassTblIncoterm.AdicionarLinhaAoDataGridView(dgvDatos, getVisibilidadeLinhaDataGrid);
                }
            }
            AplicarCacheNoGridSeAtivo();
        }
        private void txtBuscarIncoterm_TextChangedComDebounce(object sender, EventArgs e)
        {
            if (_debounceBuscaTimer == null)
            {
                cargar(txtBuscarIncoterm.Text.Trim());
                return;
            }

            _debounceUltimoTexto = txtBuscarIncoterm.Text.Trim();
            _debounceBuscaTimer.Stop();
            _debounceBuscaTimer.Start();
        }

        /// <summary>
        /// Calling it again keeps the existing timer, so Tick is never subscribed twice. Being a
        /// WinForms timer, Tick runs on the UI thread.
        /// </summary>
        private void InicializarDebounceBusca()
        {
            if (_debounceBuscaTimer != null)
                return;
            _debounceBuscaTimer = new System.Windows.Forms.Timer();
            _debounceBuscaTimer.Interval = DEBOUNCE_BUSCA_INTERVALO_MS;
            _debounceBuscaTimer.Tick += DebounceBuscaTimer_Tick;
        }

        private void DebounceBuscaTimer_Tick(object sender, EventArgs e)
        {
            // Stopping first makes each run fire once; the handle check drops a tick that arrives
            // after the form has closed.
            _debounceBuscaTimer.Stop();
            if (!this.IsHandleCreated || this.IsDisposed)
                return;

            this.cargar(_debounceUltimoTexto);
        }

        /// <summary>
        /// Worked case: the role row for this form has column 1 non-zero and columns 2..5 =
        /// 1,1,0,1, and the area's post row has columns 2..5 = 1,0,1,1. The result is add allowed,
        /// alter denied, delete denied and permanent delete allowed.
        /// </summary>
        private GetSetGlobal GetVisibilidadeBotoesCRUDComCacheLocal(int posicaoIDFomularioMatrizParteSistema, int posicaoColunaLeituraPermissaoSistema, int posicaoColunaLeituraPostoAcesso, int idAreaAcesso)
        {
            GetSetGlobal cache;
            // The cache key is the area id alone; the three position arguments are the same
            // constants at the only call in this form.
            if (_cacheVisibilidadeCRUDPorArea.TryGetValue(idAreaAcesso, out cache))
                return cache;

            int posicao;
            // The area id is turned into its row in the post matrix through the load-time ranking,
            // with complexClass.ObterPosicaoRanking as the fallback.
            if (_rankingAreaAcesso == null || !_rankingAreaAcesso.TryGetValue(idAreaAcesso, out posicao))
            {
                posicao = new complexClass().ObterPosicaoRanking(idAreaAcesso);
            }

            // Any missing matrix or out-of-range index denies every action; this result is not
            // cached, so a later call tries again.
            if (gv.GlobalVariables.g_MatrizRolePermissaoPosto == null ||
                gv.GlobalVariables.g_MatrizRole == null ||
                posicao < 0 ||
                posicao >= gv.GlobalVariables.g_MatrizRolePermissaoPosto.GetLength(0) ||
                posicaoColunaLeituraPostoAcesso < 0 ||
                posicaoColunaLeituraPostoAcesso >= gv.GlobalVariables.g_MatrizRolePermissaoPosto.GetLength(1) ||
                posicaoIDFomularioMatrizParteSistema < 0 ||
                posicaoIDFomularioMatrizParteSistema >= gv.GlobalVariables.g_MatrizRole.GetLength(0) ||
                posicaoColunaLeituraPermissaoSistema < 0 ||
                posicaoColunaLeituraPermissaoSistema >= gv.GlobalVariables.g_MatrizRole.GetLength(1))
            {
                return new GetSetGlobal { visibilidadeTSBbAdicinar = false, visibilidadeTSBAlterar = false, visibilidadeTSBExcluir = false, visibilidadeTSBExcluirPerm = false, visibilidadeTSBRecuperarExcluido = false };
            }

            int leituraSistema = gv.GlobalVariables.g_MatrizRole[posicaoIDFomularioMatrizParteSistema, posicaoColunaLeituraPermissaoSistema];
            bool adicionar = false, alterar = false, excluir = false, excluirPerm = false, recuperarExcluido = false;
            // Column 1 of the role row is the read flag: when it is 0, all actions stay false.
            if (leituraSistema != 0)
            {
                int leituraAutorizado = 0;
                // Columns 2 to 5 map to add, alter, delete and permanent delete; each needs a
                // non-zero flag in both the area's post row and the form's role row.
                for (int i = 2; i < 8; i++)
                {
                    int leituraPosto = gv.GlobalVariables.g_MatrizRolePermissaoPosto[posicao, i];
                    if (i < 6) leituraAutorizado = gv.GlobalVariables.g_MatrizRole[posicaoIDFomularioMatrizParteSistema, i];
                    bool permitido = leituraPosto != 0 && leituraAutorizado != 0;
                    if (i == 2) adicionar = permitido;
                    else if (i == 3) alterar = permitido;
                    else if (i == 4) excluir = permitido;
                    else if (i == 5) excluirPerm = permitido;
                }
                // Recovery uses role column 6 and post column 8, read only when both matrices are
                // wide enough; otherwise it stays false.
                if (gv.GlobalVariables.g_MatrizRole.GetLength(1) > 6 && gv.GlobalVariables.g_MatrizRolePermissaoPosto.GetLength(1) > 8)
                {
                    int leituraAutorizadoRecuperar = gv.GlobalVariables.g_MatrizRole[posicaoIDFomularioMatrizParteSistema, 6];
                    recuperarExcluido = gv.GlobalVariables.g_MatrizRolePermissaoPosto[posicao, 8] != 0 && leituraAutorizadoRecuperar != 0;
                }
            }
            var vis = new GetSetGlobal
            {
                visibilidadeTSBbAdicinar = adicionar,
                visibilidadeTSBAlterar = alterar,
                visibilidadeTSBExcluir = excluir,
                visibilidadeTSBExcluirPerm = excluirPerm,
                visibilidadeTSBRecuperarExcluido = recuperarExcluido
            };
            _cacheVisibilidadeCRUDPorArea[idAreaAcesso] = vis;
            return vis;
        }
        /// <summary>
        /// Runs once per form: it creates the four row caches, puts the grid in virtual mode, and
        /// hooks the cell-value, row-paint and close events. Any exception turns virtual mode off
        /// for good, so cargar then uses the direct row path.
        /// </summary>
        private void ConfigurarVirtualModeSeAtivo()
        {
            if (!_virtualModoAtivo)
                return;

            if (_virtualModoEventosRegistrados)
                return;

            try
            {
                _cacheLinhasGrid = new List<object[]>();
                _cacheCoresLinhas = new List<Color>();
                _cacheIdsIncoterms = new List<int>();
                _cacheLinhaPublica = new List<bool>();

                dgvDatos.VirtualMode = true;
                dgvDatos.CellValueNeeded += DgvDatos_CellValueNeeded;
                dgvDatos.RowPrePaint += DgvDatos_RowPrePaint;

                this.FormClosed += frmIncoterm_FormClosedVirtual;

                _virtualModoEventosRegistrados = true;
            }
            catch
            {
                _virtualModoAtivo = false;
            }
        }

        /// <summary>
        /// The null checks create the lists again if ConfigurarVirtualModeSeAtivo did not run;
        /// clearing all four together keeps them parallel.
        /// </summary>
        private void PrepararCacheGridIncotermSeAtivo()
        {
            if (!_virtualModoAtivo)
                return;

            if (_cacheLinhasGrid == null) _cacheLinhasGrid = new List<object[]>();
            if (_cacheCoresLinhas == null) _cacheCoresLinhas = new List<Color>();
            if (_cacheIdsIncoterms == null) _cacheIdsIncoterms = new List<int>();
            if (_cacheLinhaPublica == null) _cacheLinhaPublica = new List<bool>();

            _cacheLinhasGrid.Clear();
            _cacheCoresLinhas.Clear();
            _cacheIdsIncoterms.Clear();
            _cacheLinhaPublica.Clear();

            // RowCount 0 drops the grid's virtual rows, so no CellValueNeeded call reads a cleared
            // cache.
            if (dgvDatos.VirtualMode)
                dgvDatos.RowCount = 0;
        }
        /// <summary>
        /// Appends one row to all four caches; a null item adds nothing, so the lists keep the same
        /// length.
        /// </summary>
        private void AdicionarLinhaAoCacheIncoterm(GetSetGlobal item, Color cor)
        {
            if (!_virtualModoAtivo)
                return;

            if (item == null)
                return;

            // The order must match the grid columns Id, Incoterm, inc_nome and the three access
            // columns, because CellValueNeeded looks values up by column index.
            var linha = new object[]
            {
                item.id_incoterm,
                item.inc_sigla,
                item.inc_nome,
                item.lp_fk_id_area_acesso,
                item.lp_fk_id_posto_acesso,
                item.lp_fk_id_grupo_acesso
            };

            _cacheLinhasGrid.Add(linha);
            _cacheCoresLinhas.Add(cor);
            _cacheIdsIncoterms.Add(item.id_incoterm);
            _cacheLinhaPublica.Add(EhLinhaPublicaDoSistema(item.inc_fk_id_empresa));
        }

        /// <summary>
        /// Publishes the cache by setting RowCount, which makes the grid ask CellValueNeeded for
        /// the visible cells; errors are swallowed.
        /// </summary>
        private void AplicarCacheNoGridSeAtivo()
        {
            if (!_virtualModoAtivo)
                return;
            if (_cacheLinhasGrid == null)
                return;

            try
            {
                dgvDatos.RowCount = _cacheLinhasGrid.Count;
                dgvDatos.Invalidate();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Serves cell values from the cache; a request outside the cache or past the row's six
        /// values leaves e.Value unset.
        /// </summary>
        private void DgvDatos_CellValueNeeded(object sender, DataGridViewCellValueEventArgs e)
        {
            if (!_virtualModoAtivo)
                return;

            if (_cacheLinhasGrid == null)
                return;

            if (e.RowIndex < 0 || e.RowIndex >= _cacheLinhasGrid.Count)
                return;

            object[] linha = _cacheLinhasGrid[e.RowIndex];
            if (e.ColumnIndex < 0 || e.ColumnIndex >= linha.Length)
                return;

            e.Value = linha[e.ColumnIndex];
        }

        /// <summary>
        /// Soft-deleted rows (inc_excluir 1) get the fixed HTML colour and inactive rows (inc_ativo
        /// 0) get yellow; deleted wins when both apply, and all other rows return Color.Empty.
        /// </summary>
        private Color ObterCorLinhaIncoterm(GetSetGlobal item)
        {
            if (item.inc_excluir == 1)
                return System.Drawing.ColorTranslator.FromHtml("#FFB4B4");

            if (item.inc_ativo == 0)
                return Color.Yellow;

            return Color.Empty;
        }

        /// <summary>
        /// Paints only rows that have a cached colour; Color.Empty leaves the row's current style
        /// alone.
        /// </summary>
        private void DgvDatos_RowPrePaint(object sender, DataGridViewRowPrePaintEventArgs e)
        {
            if (!_virtualModoAtivo)
                return;

            if (_cacheCoresLinhas == null)
                return;

            if (e.RowIndex < 0 || e.RowIndex >= _cacheCoresLinhas.Count)
                return;

            Color cor = _cacheCoresLinhas[e.RowIndex];
            if (cor == Color.Empty)
                return;

            dgvDatos.Rows[e.RowIndex].DefaultCellStyle.BackColor = cor;
        }
        //--------------------------------------------------------------------

        private void InicializarIndicadoresProgressoGrid()
        {
            // Resets the bar, the percent label and the total before the first load, so they start
            // from 0.
            toolStripProgressBar.Visible = true;
            toolStripProgressBar.Value = 0;
            toolStripLabel.Visible = true;
            toolStripLabel.Text = "0%";
            tslTotalResultado.Text = LanguageManager.T("comum_total_prefijo") + "0";
        }

        /// <summary>
        /// Clears the caches and counters on the UI thread before any background work starts.
        /// </summary>
        private void cargarVirtualIncoterm(string filtro)
        {
            PrepararCacheGridIncotermSeAtivo();
            dgvDatos.Refresh();
            mGetSetGlobal.Clear();
            toolStripProgressBar.Value = 0;
            toolStripLabel.Text = "0%";
            tslTotalResultado.Text = LanguageManager.T("comum_total_prefijo") + "0";

            // Before the grid has a window handle, BeginInvoke cannot post results, so the load
            // runs synchronously instead.
            if (!dgvDatos.IsHandleCreated)
            {
                cargarVirtualPaginado(filtro);
                return;
            }

            bool iniciarWorker = false;
            // Each call bumps the generation and stores its filter, but only a call made while
            // idle starts a worker. A running worker sees the new generation, drops its pass at
            // the next page and then loads the latest filter.
            lock (_lockCargaVirtual)
            {
                if (_formEncerradoVirtual)
                    return;

                _geracaoCargaVirtual++;
                _filtroPendenteVirtual = filtro;

                if (!_cargaVirtualEmAndamento)
                {
                    _cargaVirtualEmAndamento = true;
                    iniciarWorker = true;
                }
            }

            if (iniciarWorker)
                System.Threading.Tasks.Task.Run(ExecutarCargaVirtualWorker);
        }

        /// <summary>
        /// Synchronous form of the paged load, used before the handle exists; rows go straight to
        /// the cache, and the grid is updated once at the end.
        /// </summary>
        private void cargarVirtualPaginado(string filtro)
        {
            // Stores area positions for this load only.
            Dictionary<int, int> rankingLocal = new Dictionary<int, int>();
            complexClass complexLocal = new complexClass();
            int offset = 0;
            int rowIndex = 0;
            List<GetSetGlobal> pagina;
            do
            {
                // Paging stops on an empty page or on one shorter than 200. For example, 450
                // matching rows are read as 200, 200 and 50; with exactly 400, a third query
                // returns nothing and breaks the loop.
                pagina = mclassTblIncoterm.consultaGetSetGlobalPaginado(filtro, _pageSizeVirtual, offset);
                if (pagina.Count == 0)
                    break;

                for (int i = 0; i < pagina.Count; i++)
                {
                    GetSetGlobal item = pagina[i];
                    // absoluteIndex counts every fetched row and rowIndex only the rows shown so
                    // far; both go to the row-visibility check.
                    int absoluteIndex = offset + i;
                    int posicaoAreaAcesso = ResolverRankingComCacheLocal(item.id_area_acesso, rankingLocal, complexLocal);
                    GetSetGlobal getVisibilidadeLinhaDataGrid = complexLocal.getVisibilidadeLinhaDataGrid(absoluteIndex, posicaoAreaAcesso, item.inc_excluir, item.inc_ativo, rowIndex, _posicaoMatrizParteSistemaIncoterm);
                    // Public system rows follow only the role matrix's module flag; company rows
                    // follow complexClass.getVisibilidadeLinhaDataGrid.
                    bool mostrarLinha = EhLinhaPublicaDoSistema(item.inc_fk_id_empresa) ? UsuarioAcessaModuloDoFormulario() : getVisibilidadeLinhaDataGrid.visibilidadeLinhaDataGrid == 1;
                    if (mostrarLinha)
                    {
                        AdicionarLinhaAoCacheIncoterm(item, ObterCorLinhaIncoterm(item));
                        rowIndex++;
                    }
                }
                offset += pagina.Count;
            }
            while (pagina.Count >= _pageSizeVirtual);

            AplicarCacheNoGridSeAtivo();
            toolStripProgressBar.Value = 100;
            toolStripLabel.Text = "100%";
            tslTotalResultado.Text = LanguageManager.T("comum_total_prefijo") + (_cacheLinhasGrid != null ? _cacheLinhasGrid.Count : 0).ToString();
        }

        /// <summary>
        /// Three-level lookup: this load's map, then the load-time ranking, then
        /// complexClass.ObterPosicaoRanking. The last two results are stored in the local map, so
        /// each area is resolved once per load.
        /// </summary>
        private int ResolverRankingComCacheLocal(int idAreaAcesso, Dictionary<int, int> rankingLocal, complexClass complexClassInstance)
        {
            int posicaoAreaAcesso;
            if (rankingLocal.TryGetValue(idAreaAcesso, out posicaoAreaAcesso))
                return posicaoAreaAcesso;

            if (_rankingAreaAcesso != null && _rankingAreaAcesso.TryGetValue(idAreaAcesso, out posicaoAreaAcesso))
            {
                rankingLocal[idAreaAcesso] = posicaoAreaAcesso;
                return posicaoAreaAcesso;
            }

            posicaoAreaAcesso = complexClassInstance.ObterPosicaoRanking(idAreaAcesso);
            rankingLocal[idAreaAcesso] = posicaoAreaAcesso;
            return posicaoAreaAcesso;
        }

        /// <summary>
        /// Loops until a pass ends with no newer request: it copies the filter and generation under
        /// the lock, loads, then exits only if the generation is unchanged or the form has closed.
        /// For example, a request that arrives mid-pass raises the generation from 3 to 4, so the
        /// loop runs again with the newer filter.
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
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // On failure the running flag is cleared so the next request can start a new
                // worker; rows already applied stay in the grid.
                Console.WriteLine("Falha na carga assincrona do grid de incoterms: " + ex.Message);
                lock (_lockCargaVirtual)
                {
                    _cargaVirtualEmAndamento = false;
                }
            }
        }

        /// <summary>
        /// Runs on the worker thread and never touches controls directly; each page's visible rows
        /// and every progress update are posted to the UI thread.
        /// </summary>
        private void ProcessarCargaCompletaAssincrona(string filtro, int geracao)
        {
            Dictionary<int, int> rankingLocal = new Dictionary<int, int>();
            complexClass complexLocal = new complexClass();
            // The total only scales the progress; Math.Max(1, …) below avoids dividing by zero
            // when nothing matches.
            int totalResultado = mclassTblIncotermAsync.consultaGetSetGlobalCount(filtro);
            AtualizarProgressoCargaVirtual(5, geracao);

            int offset = 0;
            int rowIndex = 0;
            List<GetSetGlobal> pagina;

            do
            {
                // Checked before every page query, so a replaced or closed load stops without
                // fetching more.
                lock (_lockCargaVirtual)
                {
                    if (_formEncerradoVirtual || geracao != _geracaoCargaVirtual)
                        return;
                }

                pagina = mclassTblIncotermAsync.consultaGetSetGlobalPaginado(filtro, _pageSizeVirtual, offset);
                if (pagina == null || pagina.Count == 0)
                    break;

                // Progress spans 5 to 95 across the pages. For total 450, the second page (offset
                // 200, 200 rows) gives base 5 + 90·200/450 = 45 and a page share of 40, so 53
                // shows while filtering and 85 after the page is applied. The last 50 rows move it
                // to 87, then 95, then 100.
                double progressoBase = 5d + ((90d * offset) / Math.Max(1, totalResultado));
                double progressoPagina = (90d * pagina.Count) / Math.Max(1, totalResultado);
                AtualizarProgressoCargaVirtual((int)(progressoBase + (progressoPagina * 0.2)), geracao);

                List<GetSetGlobal> itensVisiveis = new List<GetSetGlobal>(pagina.Count);
                for (int i = 0; i < pagina.Count; i++)
                {
                    GetSetGlobal item = pagina[i];
                    int absoluteIndex = offset + i;
                    int posicaoAreaAcesso = ResolverRankingComCacheLocal(item.id_area_acesso, rankingLocal, complexLocal);
                    GetSetGlobal getVisibilidadeLinhaDataGrid = complexLocal.getVisibilidadeLinhaDataGrid(absoluteIndex, posicaoAreaAcesso, item.inc_excluir, item.inc_ativo, rowIndex, _posicaoMatrizParteSistemaIncoterm);
                    bool mostrarLinha = EhLinhaPublicaDoSistema(item.inc_fk_id_empresa) ? UsuarioAcessaModuloDoFormulario() : getVisibilidadeLinhaDataGrid.visibilidadeLinhaDataGrid == 1;
                    if (mostrarLinha)
                    {
                        itensVisiveis.Add(item);
                        rowIndex++;
                    }
                }

                // Rows are filtered here, on the worker, and only the visible ones are handed to
                // the UI thread.
                AplicarPaginaVirtualNaUI(itensVisiveis, geracao);
                AtualizarProgressoCargaVirtual((int)(progressoBase + progressoPagina), geracao);

                offset += pagina.Count;
            }
            while (pagina.Count >= _pageSizeVirtual);

            AtualizarProgressoCargaVirtual(100, geracao);
        }

        /// <summary>
        /// Posts the append without waiting; the handle check avoids posting to a grid that has no
        /// window or was disposed.
        /// </summary>
        private void AplicarPaginaVirtualNaUI(List<GetSetGlobal> itensVisiveis, int geracao)
        {
            if (!dgvDatos.IsHandleCreated || dgvDatos.IsDisposed)
                return;

            try
            {
                dgvDatos.BeginInvoke((MethodInvoker)(() =>
                {
                    // Checked again on the UI thread, because a newer load may have cleared the
                    // cache after this page was queued.
                    lock (_lockCargaVirtual)
                    {
                        if (_formEncerradoVirtual || geracao != _geracaoCargaVirtual)
                            return;
                    }

                    // Only rows added by this page are invalidated, so earlier rows are not
                    // repainted.
                    int inicioNovosItens = _cacheLinhasGrid.Count;

                    for (int i = 0; i < itensVisiveis.Count; i++)
                    {
                        GetSetGlobal item = itensVisiveis[i];
                        AdicionarLinhaAoCacheIncoterm(item, ObterCorLinhaIncoterm(item));
                    }
                    mGetSetGlobal.AddRange(itensVisiveis);

                    // Raising RowCount makes the new rows exist for CellValueNeeded and
                    // RowPrePaint.
                    dgvDatos.RowCount = _cacheLinhasGrid.Count;
                    for (int i = inicioNovosItens; i < dgvDatos.RowCount; i++)
                        dgvDatos.InvalidateRow(i);

                    tslTotalResultado.Text = LanguageManager.T("comum_total_prefijo") + _cacheLinhasGrid.Count.ToString();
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
        /// Clamps to 0..100, because a ToolStripProgressBar value outside its range throws, then
        /// posts the update to the UI thread.
        /// </summary>
        private void AtualizarProgressoCargaVirtual(int percentual, int geracao)
        {
            if (percentual < 0) percentual = 0;
            if (percentual > 100) percentual = 100;

            if (!this.IsHandleCreated || this.IsDisposed)
                return;

            try
            {
                this.BeginInvoke((MethodInvoker)(() =>
                {
                    lock (_lockCargaVirtual)
                    {
                        if (_formEncerradoVirtual || geracao != _geracaoCargaVirtual)
                            return;
                    }

                    // Skips the assignment when the value has not changed.
                    if (toolStripProgressBar.Value != percentual)
                        toolStripProgressBar.Value = percentual;
                    toolStripLabel.Text = percentual.ToString() + "%";
                }));
            }
            catch (ObjectDisposedException)
            {
                // Form encerrado durante atualizacao de progresso (race condition esperada).
            }
            catch (InvalidOperationException)
            {
                // Handle nao esta pronto no momento; ignorar atualizacoes intermediarias de progresso.
            }
        }

        /// <summary>
        /// Marks the form closed under the lock; the worker then stops at its next check, and
        /// queued page and progress callbacks do nothing.
        /// </summary>
        private void frmIncoterm_FormClosedVirtual(object sender, FormClosedEventArgs e)
        {
            lock (_lockCargaVirtual)
            {
                _formEncerradoVirtual = true;
            }
        }
        //--------------------------------------------------------------------
        //inicia a busca textual palavra a palavra
        private void txtBuscarIncoterm_TextChanged(object sender, EventArgs e)
        {
            //realiza consulta no banco de dados usuario digitou algo.
            cargar(txtBuscarIncoterm.Text.Trim());
        }
        //--------------------------------------------------------------------
        // Usuario clica no dgv e carrega os dados nos txtbox 
        private void dgvDatos_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // Defina os índices das matrizes de permissões de sistema e grupos de acesso
            int posicaoIDFomularioMatrizParteSistema = _posicaoMatrizParteSistemaIncoterm;
            // These two columns and the form's matrix row are the only inputs to the cached
            // visibility lookup below.
            int posicaoColunaLeituraPermissaoSistema = 1;
            int posicaoColunaLeituraPostoAcesso = 1;

            if (e.RowIndex >= 0)
            {
                DataGridViewRow row = this.dgvDatos.Rows[e.RowIndex];

                // Carrega dados e visibilidade dos botões
                txtIdIncoterm.Text = Convert.ToString(row.Cells["Id"].Value);
                txtDescricao.Text = Convert.ToString(row.Cells["Incoterm"].Value);
                txtUnidade.Text = Convert.ToString(row.Cells["inc_nome"].Value);
                // Cells are read by column name; in virtual mode their values come from
                // CellValueNeeded.
                int linhaAreaAcesso = Convert.ToInt32(row.Cells["lp_fk_id_area_acesso"].Value);
                // The public flag comes from the cache by row index; when the cache is absent or
                // shorter, the row counts as a company row.
                bool linhaPublica = _cacheLinhaPublica != null && e.RowIndex < _cacheLinhaPublica.Count && _cacheLinhaPublica[e.RowIndex];
                // A public row is checked against the user's own area instead of the row's area.
                if (linhaPublica)
                    linhaAreaAcesso = gv.GlobalVariables.g_IdAreaAcesso;
                elementList.id_incoterm = Convert.ToInt32(row.Cells["Id"].Value);
                GetSetGlobal visibilidade = GetVisibilidadeBotoesCRUDComCacheLocal(posicaoIDFomularioMatrizParteSistema, posicaoColunaLeituraPermissaoSistema, posicaoColunaLeituraPostoAcesso, linhaAreaAcesso);

                tsbAdicinar.Visible = visibilidade.visibilidadeTSBbAdicinar;
                tsbAlterar.Visible = visibilidade.visibilidadeTSBAlterar;
                tsbExcluir.Visible = visibilidade.visibilidadeTSBExcluir;
                tsbExcluirPerm.Visible = visibilidade.visibilidadeTSBExcluirPerm;
                tsbRecuperarExcluido.Visible = visibilidade.visibilidadeTSBRecuperarExcluido;

                // For a public row only Add can stay visible: alter, delete, permanent delete and
                // recover are hidden whatever the matrices say.
                if (linhaPublica)
                {
                    tsbAlterar.Visible = false;
                    tsbExcluir.Visible = false;
                    tsbExcluirPerm.Visible = false;
                    tsbRecuperarExcluido.Visible = false;
                }
            }
        }
        //--------------------------------------------------------------------

        //Adiciona dados nova no banco
        private void tsbAdicinar_Click(object sender, EventArgs e)
        {
            // Asks for confirmation with No as the default button; nothing happens unless the user
            // answers Yes.
            DialogResult resultado = MessageBox.Show(LanguageManager.T("mb_19dbfdaab8"), LanguageManager.T(""), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
            if (resultado == DialogResult.Yes)
            {
                CargarDatosIncoterm();
                complexClass complexClassInstance = new complexClass();

                // Code and name are checked for an existing record separately, each limited to the
                // logged-in user's company.
                var conditions1 = new List<Tuple<string, string, string>>
                {
                    new Tuple<string, string, string>("inc_sigla", "=", elementList.inc_sigla),
                    new Tuple<string, string, string>("inc_fk_id_empresa", "=", gv.GlobalVariables.id_empresaUsuarioLogado.ToString())
                };

                var conditions2 = new List<Tuple<string, string, string>>
                {
                    new Tuple<string, string, string>("inc_nome", "=", elementList.inc_nome),
                    new Tuple<string, string, string>("inc_fk_id_empresa", "=", gv.GlobalVariables.id_empresaUsuarioLogado.ToString())
                };
                bool result1 = complexClassInstance.fa_EntidadeExiste("incoterm", conditions1);
                bool result2 = complexClassInstance.fa_EntidadeExiste("incoterm", conditions2);
                complexClassInstance.fa_EntidadeExisteTesteLevenshtein("incoterm", conditions1);
                complexClassInstance.fa_EntidadeExisteTesteLevenshtein("incoterm", conditions2);

                // The test reduces to this: insert when the code is not found, or when the code is
                // found but the name is not and the name is non-empty. A found code with an empty
                // name is refused, and so is a found code with a found name.
                if ((result1 != true && elementList.inc_nome == "")
                    || (result1 != true && elementList.inc_nome != "")
                    || ((result1 == true & result2 != true) && elementList.inc_nome != "")
                    || ((result1 != true & result2 == true)))
                {
                    // On success the grid is reloaded without a filter and the edit boxes are
                    // cleared.
                    if (mclassTblIncoterm.agregarIncoterm(elementList))
                    {
                        cargar();
                        LimpiarDatosIncoterm();
                    }
                    else
                    {
                        MessageBox.Show(LanguageManager.T("Não foi realizada a operação com sucesso. Reporta a incidencia, por favor."), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                else { MessageBox.Show(LanguageManager.T("Esta note Já existe cadastro."), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information); }



            }
        }
        // Helper compartilhado por tsbAdicinar, tsbAlterar e fluxo de recuperacao.
        private void CargarDatosIncoterm()
        {
            // An empty id box gives 0, the value an insert sends; the box is read-only and filled
            // from the grid.
            if (txtIdIncoterm.Text.Trim() != "")
            {
                elementList.id_incoterm = int.Parse(txtIdIncoterm.Text.Trim());
            }
            else
            {
                elementList.id_incoterm = 0;
            }
            // The code comes from txtDescricao and the name from txtUnidade, both already
            // upper-cased by their TextChanged handlers.
            elementList.inc_sigla = txtDescricao.Text;
            elementList.inc_nome = txtUnidade.Text;
        }
        // Helper compartilhado - limpa os 3 inputs do painel de edicao.
        private void LimpiarDatosIncoterm()
        {
            txtIdIncoterm.Text = "";
            txtDescricao.Text = "";
            txtUnidade.Text = "";
        }
        // Atualiza o grid e cai em cargar para refletir alteracoes externas.
        private void tsbAtualizar_Click(object sender, EventArgs e)
        {
            // Reloads with the current search text, while the write actions reload without a
            // filter.
            cargar(txtBuscarIncoterm.Text.Trim());
        }
        private void tsbSair_Click(object sender, EventArgs e)
        {
            this.Close();
        }
        /// <summary>
        /// Clears the three edit boxes; the toolbar visibility from the last row click stays as it
        /// was.
        /// </summary>
        private void tsbClearUpload_Click(object sender, EventArgs e)//click clear
        {
            txtIdIncoterm.Text = "";
            txtDescricao.Text = "";
            txtUnidade.Text = "";
        }
        //--------------------------------------------------------------------

        // altera dados no banco
        private void tsbAlterar_Click(object sender, EventArgs e)
        {
            // An empty code stops the update before the confirmation is shown.
            if (!validaDados()) return;
            DialogResult resultado = MessageBox.Show(LanguageManager.T("mb_6682612c56"), LanguageManager.T(""), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
            if (resultado == DialogResult.Yes)
            {
                CargarDatosIncoterm();
                complexClass complexClassInstance = new complexClass();



                // Same duplicate checks as the insert, but the record's own id is excluded, so
                // saving it unchanged is not taken as a duplicate.
                var conditions1 = new List<Tuple<string, string, string>>
                {
                   Tuple.Create("inc_sigla", "=", elementList.inc_sigla),
                   Tuple.Create("id_incoterm", "!=", elementList.id_incoterm.ToString()),
                    new Tuple<string, string, string>("inc_fk_id_empresa", "=", gv.GlobalVariables.id_empresaUsuarioLogado.ToString())
                };

                var conditions2 = new List<Tuple<string, string, string>>
                {
                   Tuple.Create("inc_nome", "=", elementList.inc_nome),
                   Tuple.Create("id_incoterm", "!=", elementList.id_incoterm.ToString()),
                    new Tuple<string, string, string>("inc_fk_id_empresa", "=", gv.GlobalVariables.id_empresaUsuarioLogado.ToString())

                };

                bool result1 = complexClassInstance.fa_EntidadeExiste("incoterm", conditions1);
                bool result2 = complexClassInstance.fa_EntidadeExiste("incoterm", conditions2);
                complexClassInstance.fa_EntidadeExisteTesteLevenshtein("incoterm", conditions1);
                complexClassInstance.fa_EntidadeExisteTesteLevenshtein("incoterm", conditions2);

                // Same acceptance rule as in tsbAdicinar_Click.
                if ((result1 != true && elementList.inc_nome == "")
                    || (result1 != true && elementList.inc_nome != "")
                    || ((result1 == true & result2 != true) && elementList.inc_nome != "")
                    || ((result1 != true & result2 == true)))
                {
                    if (mclassTblIncoterm.alteraIncoterm(elementList))
                    {
                        cargar();
                        LimpiarDatosIncoterm();
                    }
                    else
                    {
                        MessageBox.Show(LanguageManager.T("Não foi realizada a operação com sucesso. Reporta a incidencia, por favor."), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                else { MessageBox.Show(LanguageManager.T("Esta note Já existe cadastro."), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information); }

            }
        }
        //--------------------------------------------------------------------

        // deleta dados no banco
        private void tsbExcluir_Click(object sender, EventArgs e)
        {
            if (!validaDados()) return;
            DialogResult resultado = MessageBox.Show(mensagens.mensagens.msg11, gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
            if (resultado == DialogResult.Yes)
            {
                CargarDatosIncoterm();//Carrega elementList.id_incoterm para a exclusao
                // The delete call uses only the id in elementList; on success the grid reloads and
                // the boxes are cleared.
                if (mclassTblIncoterm.excluirIncoterm(elementList))
                {
                    cargar();
                    LimpiarDatosIncoterm();
                }
                else
                {
                    MessageBox.Show(LanguageManager.T("Não foi realizada a operação com sucesso. Reporta a incidencia, por favor."), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }
        //--------------------------------------------------------------------
        /// <summary>Recupera registro excluido logicamente (<c>incoterm.inc_excluir = 0</c>).</summary>
        private void tsbRecuperarExcluido_Click(object sender, EventArgs e)
        {
            // Needs a chosen row, because the id box is filled only by clicking one.
            if (txtIdIncoterm.Text.Trim() == "")
            {
                MessageBox.Show(LanguageManager.T("mb_11286bc617"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            CargarDatosIncoterm();

            int idIncoterm = elementList.id_incoterm;
            // Reads the record again by id, so the checks use its current state and not the grid's
            // cached copy.
            GetSetGlobal atual = mclassTblIncoterm.consultarIncotermPorId(idIncoterm);
            if (atual == null)
            {
                MessageBox.Show(LanguageManager.T("mb_81793b09cf"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // Only records with inc_excluir equal to 1 can be recovered; any other value gets an
            // information message.
            if (atual.inc_excluir != 1)
            {
                MessageBox.Show(mensagens.mensagens.msgRecupExcluidoJaAtivo, gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // When no active record uses the same code, the user confirms and the record is
            // recovered unchanged.
            if (!mclassTblIncoterm.fa_VerificaDuplicadoIncotermAtivo(idIncoterm, atual.inc_sigla))
            {
                DialogResult r = MessageBox.Show(LanguageManager.T("mb_a324da4876"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
                if (r != DialogResult.Yes) return;

                if (mclassTblIncoterm.recuperarExcluidoIncoterm(idIncoterm))
                {
                    cargar();
                    LimpiarDatosIncoterm();
                }
                else
                {
                    MessageBox.Show(LanguageManager.T("mb_81793b09cf"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                return;
            }

            // On a clash the user picks: Yes recovers under a new code, No offers a permanent
            // delete, and Cancel, the default, leaves the record as it is.
            DialogResult resposta = MessageBox.Show(
                mensagens.mensagens.msgRecupExcluidoDuplicadoAtivo1 + atual.inc_sigla + "'.\n" +
                LanguageManager.T("mb_ebe060e3fe") + mensagens.mensagens.msgRecupExcluidoDuplicadoAtivo2 + mensagens.mensagens.msgRecupExcluidoDuplicadoAtivo3,
                gv.GlobalVariables.g_TextoGeralMensagem,
                MessageBoxButtons.YesNoCancel,
                MessageBoxIcon.Warning,
                MessageBoxDefaultButton.Button3);

            if (resposta == DialogResult.Yes)
            {
                RenomearERecuperarIncoterm(idIncoterm, atual.inc_sigla);
            }
            else if (resposta == DialogResult.No)
            {
                ExcluirPermanenteIncotermRecuperacaoBloqueada(idIncoterm);
            }
        }
        /// <summary>
        /// Asks for a new code, starting from the current one, until no active record uses it.
        /// Input is trimmed and upper-cased, and an empty answer, which the VB InputBox also
        /// returns on Cancel, stops without changes.
        /// </summary>
        private void RenomearERecuperarIncoterm(int idIncoterm, string nomeAtual)
        {
            string entrada;
            do
            {
                entrada = Microsoft.VisualBasic.Interaction.InputBox(
                    mensagens.mensagens.msgRecupExcluidoNovaSigla,
                    gv.GlobalVariables.g_TextoGeralMensagem,
                    nomeAtual).Trim().ToUpper();
                if (entrada == "") return;

                if (!mclassTblIncoterm.fa_VerificaDuplicadoIncotermAtivo(idIncoterm, entrada)) break;

                MessageBox.Show(mensagens.mensagens.msgRecupExcluidoNomeEmUso1 + entrada + LanguageManager.T("mb_121c985456"),
                    gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            } while (true);

            // Recovery and renaming happen in one call with the accepted code.
            if (mclassTblIncoterm.recuperarExcluidoComNovoNomeIncoterm(idIncoterm, entrada))
            {
                cargar();
                LimpiarDatosIncoterm();
            }
            else
            {
                MessageBox.Show(LanguageManager.T("mb_81793b09cf"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Reached when an active duplicate blocks recovery; a second Yes/No confirmation guards
        /// the delete, and any status other than Sucesso shows the generic error.
        /// </summary>
        private void ExcluirPermanenteIncotermRecuperacaoBloqueada(int idIncoterm)
        {
            DialogResult r = MessageBox.Show(LanguageManager.T("mb_bb9ba22983"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
            if (r != DialogResult.Yes) return;

            complexClass helper = new complexClass();
            if (helper.excluirPermanenteComGuardaVinculos("incoterm", "id_incoterm", idIncoterm, _mapaVinculosInternosIncoterm).Status == StatusExclusaoPermanente.Sucesso)
            {
                cargar();
                LimpiarDatosIncoterm();
            }
            else
            {
                MessageBox.Show(LanguageManager.T("Não foi realizada a operação com sucesso. Reporta a incidencia, por favor."), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        //--------------------------------------------------------------------
        //se o nome do Incoterm estiver vazio retorna false
        private bool validaDados()
        {
            // Only the code field is required; the name may be empty.
            if (txtDescricao.Text.Trim() == "")
            {
                MessageBox.Show(LanguageManager.T("Identificação do Incoterm vazia!"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return false;
            }
            return true;
        }
        //--------------------------------------------------------------------
        //limpar os txtbox do frmIncoterm
        public void limparDatos()
        {
            this.txtIdIncoterm.Text = "";
            this.txtDescricao.Text = "";
            this.txtUnidade.Text = "";
        }
        /// <summary>
        /// Exclusão permanente (<c>DELETE</c>) na tabela <c>incoterm</c>, somente após consulta de vínculos internos retornar vazia.
        /// </summary>
        private void tsbExcluirPerm_Click(object sender, EventArgs e)
        {
            // The link check runs before the confirmation, so the user sees existing links without
            // first being asked to confirm.
            if (!validaDados()) return;
            CargarDatosIncoterm();

            complexClass complexClassInstance = new complexClass();
            // A failed link query stops the action with a warning instead of being treated as no
            // links.
            ResultadoConsultaVinculos resConsulta = complexClassInstance.consultarVinculosInternos(_mapaVinculosInternosIncoterm, elementList.id_incoterm);
            if (resConsulta.Status != StatusConsultaVinculos.OK)
            {
                MessageBox.Show(LanguageManager.T("Não foi realizada a operação com sucesso. Reporta a incidencia, por favor."), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // Any link blocks the delete, and the links are listed in the message.
            if (resConsulta.Vinculos.Count > 0)
            {
                MessageBox.Show(LanguageManager.T("Remova essas associações antes de excluir definitivamente e tente novamente.") + Environment.NewLine + Environment.NewLine
                    + complexClass.FormatarListaVinculos(resConsulta.Vinculos), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            DialogResult resultado = MessageBox.Show(mensagens.mensagens.msg12, gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
            if (resultado != DialogResult.Yes) return;

            // The delete call returns its own status, with any links it found, and each status
            // gets its own message.
            ResultadoExclusaoPermanente resExcl = complexClassInstance.excluirPermanenteComGuardaVinculos("incoterm", "id_incoterm", elementList.id_incoterm, _mapaVinculosInternosIncoterm);
            switch (resExcl.Status)
            {
                case StatusExclusaoPermanente.Sucesso:
                    cargar();
                    limparDatos();
                    break;
                case StatusExclusaoPermanente.BloqueadoPorVinculos:
                    // A block with an empty link list shows a generic text instead of an empty
                    // list.
                    if (resExcl.Vinculos.Count > 0)
                    {
                        MessageBox.Show(LanguageManager.T("Remova essas associações antes de excluir definitivamente e tente novamente.") + Environment.NewLine + Environment.NewLine
                            + complexClass.FormatarListaVinculos(resExcl.Vinculos), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                    else
                    {
                        MessageBox.Show(LanguageManager.T("Ainda existem vínculos internos associados a este registro.") + Environment.NewLine + Environment.NewLine
                            + LanguageManager.T("Tente novamente após remover o(s) registro(s) associado(s)."), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                    break;
                case StatusExclusaoPermanente.FalhaVerificacao:
                    MessageBox.Show(LanguageManager.T("Não foi possível confirmar a ausência de vínculos antes de excluir definitivamente. Tente novamente."),
                        gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    break;
                // No row was deleted; the user gets an information message and the grid is not
                // reloaded.
                case StatusExclusaoPermanente.NadaExcluido:
                    MessageBox.Show(LanguageManager.T("mb_ed286ddc2c"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    break;
                default:
                    MessageBox.Show(LanguageManager.T("Não foi realizada a operação com sucesso. Reporta a incidencia, por favor."), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    break;
            }
        }

        /// <summary>
        /// Carries the chosen row's id in ClientId and its incoterm code in ClientName.
        /// </summary>
        public class ClientSelectedEventArgs : EventArgs
        {
            public string ClientName { get; set; }
            public string ClientId { get; set; }
        }

        /// <summary>
        /// Standard designer dispose: components are released only when disposing is true.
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
        /// Designer-built layout: creates the toolbar items in display order, the six read-only
        /// grid columns and the edit panel. It wires the click handlers, the grid's CellClick, the
        /// search box's TextChanged (txtBuscarIncoterm_TextChanged, which reloads on every change)
        /// and the form's Load. Layout and texts come from the form's resource file, and
        /// Idioma_AtualizarTextos later replaces the captions with translated ones.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmIncoterm));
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
            this.panel1 = new System.Windows.Forms.Panel();
            this.dgvDatos = new System.Windows.Forms.DataGridView();
            this.Id = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Incoterm = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.inc_nome = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.lp_fk_id_area_acesso = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.lp_fk_id_posto_acesso = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.lp_fk_id_grupo_acesso = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.lblBuscarIncoterm = new System.Windows.Forms.Label();
            this.txtBuscarIncoterm = new System.Windows.Forms.TextBox();
            this.pnlEdicaoIncoterm = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.lblDescricaoIncoterm = new System.Windows.Forms.Label();
            this.txtIdIncoterm = new System.Windows.Forms.TextBox();
            this.txtUnidade = new System.Windows.Forms.TextBox();
            this.txtDescricao = new System.Windows.Forms.TextBox();
            this.lblIdentificadorIncoterm = new System.Windows.Forms.Label();
            this.pnl_toolStrip.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvDatos)).BeginInit();
            this.pnlEdicaoIncoterm.SuspendLayout();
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
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.SystemColors.Window;
            this.panel1.Controls.Add(this.dgvDatos);
            this.panel1.Controls.Add(this.lblBuscarIncoterm);
            this.panel1.Controls.Add(this.txtBuscarIncoterm);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // dgvDatos
            // 
            this.dgvDatos.AllowUserToAddRows = false;
            this.dgvDatos.AllowUserToDeleteRows = false;
            resources.ApplyResources(this.dgvDatos, "dgvDatos");
            this.dgvDatos.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dgvDatos.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvDatos.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Id,
            this.Incoterm,
            this.inc_nome,
            this.lp_fk_id_area_acesso,
            this.lp_fk_id_posto_acesso,
            this.lp_fk_id_grupo_acesso});
            this.dgvDatos.Name = "dgvDatos";
            this.dgvDatos.ReadOnly = true;
            this.dgvDatos.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvDatos_CellClick);
            // 
            // Id
            // 
            resources.ApplyResources(this.Id, "Id");
            this.Id.Name = "Id";
            this.Id.ReadOnly = true;
            // 
            // Incoterm
            // 
            resources.ApplyResources(this.Incoterm, "Incoterm");
            this.Incoterm.Name = "Incoterm";
            this.Incoterm.ReadOnly = true;
            // 
            // inc_nome
            // 
            resources.ApplyResources(this.inc_nome, "inc_nome");
            this.inc_nome.Name = "inc_nome";
            this.inc_nome.ReadOnly = true;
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
            // lblBuscarIncoterm
            // 
            resources.ApplyResources(this.lblBuscarIncoterm, "lblBuscarIncoterm");
            this.lblBuscarIncoterm.Name = "lblBuscarIncoterm";
            // 
            // txtBuscarIncoterm
            // 
            resources.ApplyResources(this.txtBuscarIncoterm, "txtBuscarIncoterm");
            this.txtBuscarIncoterm.Name = "txtBuscarIncoterm";
            this.txtBuscarIncoterm.TextChanged += new System.EventHandler(this.txtBuscarIncoterm_TextChanged);
            // 
            // pnlEdicaoIncoterm
            // 
            this.pnlEdicaoIncoterm.BackColor = System.Drawing.SystemColors.Window;
            this.pnlEdicaoIncoterm.Controls.Add(this.label1);
            this.pnlEdicaoIncoterm.Controls.Add(this.lblDescricaoIncoterm);
            this.pnlEdicaoIncoterm.Controls.Add(this.txtIdIncoterm);
            this.pnlEdicaoIncoterm.Controls.Add(this.txtUnidade);
            this.pnlEdicaoIncoterm.Controls.Add(this.txtDescricao);
            this.pnlEdicaoIncoterm.Controls.Add(this.lblIdentificadorIncoterm);
            resources.ApplyResources(this.pnlEdicaoIncoterm, "pnlEdicaoIncoterm");
            this.pnlEdicaoIncoterm.Name = "pnlEdicaoIncoterm";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // lblDescricaoIncoterm
            // 
            resources.ApplyResources(this.lblDescricaoIncoterm, "lblDescricaoIncoterm");
            this.lblDescricaoIncoterm.Name = "lblDescricaoIncoterm";
            // 
            // txtIdIncoterm
            // 
            resources.ApplyResources(this.txtIdIncoterm, "txtIdIncoterm");
            this.txtIdIncoterm.Name = "txtIdIncoterm";
            this.txtIdIncoterm.ReadOnly = true;
            // 
            // txtUnidade
            // 
            resources.ApplyResources(this.txtUnidade, "txtUnidade");
            this.txtUnidade.Name = "txtUnidade";
            this.txtUnidade.TextChanged += new System.EventHandler(this.TxtFrmIncotermUnidade_TextChanged);
            // 
            // txtDescricao
            // 
            resources.ApplyResources(this.txtDescricao, "txtDescricao");
            this.txtDescricao.Name = "txtDescricao";
            this.txtDescricao.TextChanged += new System.EventHandler(this.Txt_frmIncoterm_Descricao_TextChanged);
            // 
            // lblIdentificadorIncoterm
            // 
            resources.ApplyResources(this.lblIdentificadorIncoterm, "lblIdentificadorIncoterm");
            this.lblIdentificadorIncoterm.Name = "lblIdentificadorIncoterm";
            // 
            // frmIncoterm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pnl_toolStrip);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.pnlEdicaoIncoterm);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "frmIncoterm";
            this.Opacity = 0.95D;
            this.ShowIcon = false;
            this.Load += new System.EventHandler(this.frmIncoterm_Load);
            this.pnl_toolStrip.ResumeLayout(false);
            this.pnl_toolStrip.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvDatos)).EndInit();
            this.pnlEdicaoIncoterm.ResumeLayout(false);
            this.pnlEdicaoIncoterm.PerformLayout();
            this.ResumeLayout(false);

        }
    }
}
