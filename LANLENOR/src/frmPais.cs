/*
 * Runs a country maintenance form: it lists countries in a grid, fills an edit panel from the
 * clicked row, and adds, updates, deletes, recovers or permanently removes rows through the
 * classTblPaisCad instances. Loading normally runs in the grid's VirtualMode: cargar clears four
 * parallel caches, a background worker reads pages of 200 rows, filters each row against the role
 * matrices in gv.GlobalVariables, and posts the visible rows back to the UI thread, which appends
 * them to the caches and raises RowCount. A generation counter guarded by _lockCargaVirtual lets
 * newer searches and form closing discard stale pages and progress updates. Toolbar buttons are
 * shown or hidden from the same role matrices, both at load and on each row click.
 */
using LANLENOR.BD;
using LANLENOR.Class;
using LANLENOR.GetSetManagement;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Linq;
using gv;

namespace LANLENOR
{
    public partial class frmPais : Form, LANLENOR.Class.IFormularioTraduzivel
    {
        /// <summary>
        /// Data access used on the UI thread for the synchronous paths and all write operations;
        /// the background worker uses mclassTblPaisAsync instead, so the two threads never share
        /// this instance.
        /// </summary>
        private classTblPaisCad mclassTblPais;
        /// <summary>
        /// Holds the record being edited; CargarDatosPais copies the text boxes into it and
        /// dgvDatos_CellClick sets its id_pais.
        /// </summary>
        private GetSetGlobal elementList;
        /// <summary>
        /// In virtual mode this collects the rows that passed the visibility filter, appended page
        /// by page on the UI thread; in the direct path it holds the full query result.
        /// </summary>
        private List<GetSetGlobal> mGetSetGlobal;
        /// <summary>
        /// Created by InicializarDebounceBusca; while it is null the debounce handler queries
        /// immediately instead of waiting.
        /// </summary>
        private Timer _debounceBuscaTimer;
        private const int DEBOUNCE_BUSCA_INTERVALO_MS = 300;
        /// <summary>
        /// Last trimmed search text seen by the debounce handler; the tick queries with this value,
        /// not with the live text box.
        /// </summary>
        private string _debounceUltimoTexto = string.Empty;
        /// <summary>
        /// Index-aligned with _cacheCoresLinhas, _cacheIdsPaises and _cacheLinhaPublica: entry i of
        /// each list describes grid row i, so the four lists must always be cleared and appended
        /// together.
        /// </summary>
        private List<object[]> _cacheLinhasGrid;
        private List<Color> _cacheCoresLinhas;
        private List<int> _cacheIdsPaises;
        /// <summary>
        /// True at index i when row i belongs to the system company (company id zero or below);
        /// dgvDatos_CellClick uses it to restrict the toolbar.
        /// </summary>
        private List<bool> _cacheLinhaPublica;
        private bool _virtualModoEventosRegistrados;
        /// <summary>
        /// Rows per page requested from the database; a page shorter than this ends the paging
        /// loops.
        /// </summary>
        private const int _pageSizeVirtual = 200;
        /// <summary>
        /// Incremented on every virtual load request; work tagged with an older value is dropped by
        /// the worker, the UI appends and the progress updates.
        /// </summary>
        private int _geracaoCargaVirtual;
        /// <summary>
        /// True while a worker task is running; only the request that flips it from false starts a
        /// new Task.Run, later requests just bump the generation and filter.
        /// </summary>
        private bool _cargaVirtualEmAndamento;
        /// <summary>
        /// Set once by FormClosed; every check under the lock exits when it is true, so no page or
        /// progress is applied to a closed form.
        /// </summary>
        private bool _formEncerradoVirtual;
        /// <summary>
        /// Turned off only if wiring VirtualMode fails, which sends cargar to the direct row-by-row
        /// path.
        /// </summary>
        private bool _virtualModoAtivo = true;
        private classTblPaisCad mclassTblPaisAsync;
        private bool _modoAssincrono = true;
        /// <summary>
        /// Guards the generation, pending filter, running flag and closed flag, which are read by
        /// the worker thread and written by the UI thread.
        /// </summary>
        private readonly object _lockCargaVirtual = new object();
        /// <summary>
        /// Filter for the next worker pass; a worker that finishes a pass re-reads it if the
        /// generation moved meanwhile.
        /// </summary>
        private string _filtroPendenteVirtual = "";
        /// <summary>
        /// Maps id_area_acesso to its zero-based position among the company's areas; null until
        /// cargarAsync finishes, in which case lookups fall back to
        /// complexClass.ObterPosicaoRanking.
        /// </summary>
        private Dictionary<int, int> _rankingAreaAcesso = null;
        private const int _posicaoMatrizParteSistemaCliente = 2;
        /// <summary>
        /// Row of this form in the role matrices; used for module access, button visibility and row
        /// visibility.
        /// </summary>
        private const int _posicaoMatrizParteSistemaPais = 38;

        /// <summary>
        /// Height applied to the row template in pixels; both AplicarOtimizacoesVisuaisDgv and the
        /// direct loading path set it.
        /// </summary>
        public static int ROW_HEIGTH = 20;

        /// <summary>
        /// Reapplies every translated caption and tooltip, then reloads the grid with the current
        /// search text so cell text produced during loading follows the new language.
        /// </summary>
        private void Idioma_AtualizarTextos()
        {
            tsbSair.Text = LANLENOR.Class.LanguageManager.T("");
            tsbSalvarEnviar.Text = LANLENOR.Class.LanguageManager.T("frmPais_tsbSalvarEnviar_Text");
            tsbGuardar.Text = LANLENOR.Class.LanguageManager.T("frmPais_tsbGuardar_Text");
            tsbAdicinar.Text = LANLENOR.Class.LanguageManager.T("frmPais_tsbAdicinar_Text");
            tsbAlterar.Text = LANLENOR.Class.LanguageManager.T("frmPais_tsbAlterar_Text");
            tsbExcluir.Text = LANLENOR.Class.LanguageManager.T("frmPais_tsbExcluir_Text");
            tsbExcluirPerm.Text = LANLENOR.Class.LanguageManager.T("frmPais_tsbExcluirPerm_Text");
            tsbRecuperarExcluido.Text = LANLENOR.Class.LanguageManager.T("frmPais_tsbRecuperarExcluido_Text");
            tsbAtualizar.Text = LANLENOR.Class.LanguageManager.T("frmPais_tsbAtualizar_Text");
            tsbClearUpload.Text = LANLENOR.Class.LanguageManager.T("frmPais_tsbClearUpload_Text");
            tsbSendUpload.Text = LANLENOR.Class.LanguageManager.T("frmPais_tsbSendUpload_Text");
            tsbAlterar.ToolTipText = LANLENOR.Class.LanguageManager.T("frmPais_tsbAlterar_ToolTipText");
            tsbExcluir.ToolTipText = LANLENOR.Class.LanguageManager.T("frmPais_tsbExcluir_ToolTipText");
            tsbExcluirPerm.ToolTipText = LANLENOR.Class.LanguageManager.T("frmPais_tsbExcluirPerm_ToolTipText");
            tsbRecuperarExcluido.ToolTipText = LANLENOR.Class.LanguageManager.T("frmPais_tsbRecuperarExcluido_ToolTipText");
            tsbAtualizar.ToolTipText = LANLENOR.Class.LanguageManager.T("frmPais_tsbAtualizar_ToolTipText");
            tsbClearUpload.ToolTipText = LANLENOR.Class.LanguageManager.T("frmPais_tsbClearUpload_ToolTipText");
            tsbAdicinar.ToolTipText = LANLENOR.Class.LanguageManager.T("frmPais_tsbAdicinar_ToolTipText");
            Id.HeaderText = LANLENOR.Class.LanguageManager.T("frmPais_Id_HeaderText");
            Nome.HeaderText = LANLENOR.Class.LanguageManager.T("frmPais_Nome_HeaderText");
            Iso2.HeaderText = LANLENOR.Class.LanguageManager.T("frmPais_Iso2_HeaderText");
            Iso3.HeaderText = LANLENOR.Class.LanguageManager.T("frmPais_Iso3_HeaderText");
            CodigoNumerico.HeaderText = LANLENOR.Class.LanguageManager.T("frmPais_CodigoNumerico_HeaderText");
            Comentario.HeaderText = LANLENOR.Class.LanguageManager.T("frmPais_Comentario_HeaderText");
            lblBuscarPais.Text = LANLENOR.Class.LanguageManager.T("frmPais_lblBuscarPais_Text");
            lblIdentificadorPais.Text = LANLENOR.Class.LanguageManager.T("frmPais_lblIdentificadorPais_Text");
            lblDescricaoPais.Text = LANLENOR.Class.LanguageManager.T("frmPais_lblDescricaoPais_Text");
            label1.Text = LANLENOR.Class.LanguageManager.T("frmPais_label1_Text");
            lblIso3.Text = LANLENOR.Class.LanguageManager.T("");
            lblCodigoNumerico.Text = LANLENOR.Class.LanguageManager.T("frmPais_lblCodigoNumerico_Text");
            lblComentario.Text = LANLENOR.Class.LanguageManager.T("frmPais_lblComentario_Text");
            this.Text = LANLENOR.Class.LanguageManager.T("frmPais_Form_Text");
            complexClass.reemitirTotalResultadoIdioma(tslTotalResultado);
            // The handle check keeps a call made before the window exists or after disposal from
            // touching the grid.
            if (this.IsHandleCreated && !this.IsDisposed)
                cargar(txtBuscarPais.Text.Trim());
        }

        /// <summary>
        /// Entry point for language changes; any exception while translating is logged through
        /// ErroHelper and swallowed so a missing key never breaks the form.
        /// </summary>
        public void AplicarIdioma()
        {
            try
            {
                Idioma_AtualizarTextos();
            }
            catch (Exception ex)
            {
                LANLENOR.Class.ErroHelper.Registrar(ex, "frmPais.AplicarIdioma");
            }
        }

        /// <summary>
        /// base.OnLoad raises Load, so frmPais_Load runs until its first await before the texts are
        /// applied; the cargar inside AplicarIdioma can therefore start before the area ranking has
        /// loaded.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            AplicarIdioma();
        }

        /// <summary>
        /// Paises de sistema (empresa do servidor = 0).
        /// </summary>
        private static bool EhLinhaPublicaDoSistema(int idEmpresaDaLinha)
        {
            // Example: a row with company id 0 is public, a row with company id 12 is not.
            return idEmpresaDaLinha <= 0;
        }

        /// <summary>
        /// Verifica na matriz de papeis (linha do formulario de paises, primeira coluna) se o utilizador acessa o modulo.
        /// </summary>
        private static bool UsuarioAcessaModuloDoFormulario()
        {
            // With no matrix, too few rows to reach row 38, or no columns, access is denied.
            if (gv.GlobalVariables.g_MatrizRole == null
                || _posicaoMatrizParteSistemaPais >= gv.GlobalVariables.g_MatrizRole.GetLength(0)
                || gv.GlobalVariables.g_MatrizRole.GetLength(1) < 1)
            {
                return false;
            }
            // Any nonzero value in column 0 of row 38 grants access to public rows.
            return gv.GlobalVariables.g_MatrizRole[_posicaoMatrizParteSistemaPais, 0] != 0;
        }

        /// <summary>
        /// Button visibility per access area, filled by GetVisibilidadeBotoesCRUDComCacheLocal; the
        /// key is only the area id, so every caller in this form passes the same matrix row and
        /// columns.
        /// </summary>
        private Dictionary<int, GetSetGlobal> _cacheVisibilidadeCRUDPorArea = new Dictionary<int, GetSetGlobal>();

        /// <summary>
        /// When false, double-clicking a row neither raises ClientSelected nor closes the form.
        /// </summary>
        public bool ExecuteCellDoubleClick { get; set; } = true;

        /// <summary>
        /// The CellDoubleClick handler is attached here rather than in InitializeComponent; two
        /// separate classTblPaisCad instances are created so the UI thread and the worker each have
        /// their own.
        /// </summary>
        public frmPais()
        {
            InitializeComponent();
            LANLENOR.Class.complexClass.aplicarCorSelecaoLinhaDataGrid(dgvDatos);
            this.dgvDatos.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvDatos_CellDoubleClick);
            this.mclassTblPais = new classTblPaisCad();
            this.mclassTblPaisAsync = new classTblPaisCad();
            this.elementList = new GetSetGlobal();
            this.mGetSetGlobal = new List<GetSetGlobal>();
        }

        private void Txt_frmPais_Descricao_TextChanged(object sender, EventArgs e)
        {
            // Rewriting Text moves the caret to the start, so the next line puts it back at the
            // end to keep typing natural.
            this.txtNome.Text = this.txtNome.Text.ToUpper();
            this.txtNome.SelectionStart = this.txtNome.Text.Length;
        }

        private void TxtFrmPaisUnidade_TextChanged(object sender, EventArgs e)
        {
            this.txtIso2.Text = this.txtIso2.Text.ToUpper();
            this.txtIso2.SelectionStart = this.txtIso2.Text.Length;
        }
        /// <summary>
        /// A value above zero puts the form in selector mode: it becomes the form's opacity, the
        /// panel visibility flags are applied, and the write buttons are removed.
        /// </summary>
        public double ChildFormOpacity { get; set; }
        public bool PanelEditVisible { get; set; }
        public bool PanelToolStripVisible { get; set; }

        /// <summary>
        /// Raised on a row double-click with the clicked row's name and id; the form closes right
        /// after.
        /// </summary>
        public event ClientSelectedEventHandler ClientSelected;

        public class ClientSelectedEventArgs : EventArgs
        {
            public string ClientName { get; set; }
            public string ClientId { get; set; }
        }

        public delegate void ClientSelectedEventHandler(object sender, ClientSelectedEventArgs e);

        /// <summary>
        /// Builds the toolbar, prepares the grid and indicators, then loads the data; the opacity
        /// and panel settings and OcultarBotoesAcao are applied only after the first load returns.
        /// </summary>
        private async void frmPais_Load(object sender, EventArgs e)
        {
            // Sets button visibility from the user's own area before any row is clicked.
            this.cargarBotao();
            RemoverBotoesGravacaoSeletor();
            // The add button is removed on every load, whatever cargarBotao decided.
            this.toolStrip1.Items.Remove(this.tsbAdicinar);

            AplicarOtimizacoesVisuaisDgv();
            ConfigurarVirtualModeSeAtivo();
            InicializarIndicadoresProgressoGrid();
            InicializarDebounceBusca();

            // The area ranking is read off the UI thread; the grid load that follows starts back
            // on the UI thread.
            await this.cargarAsync();

            if (this.ChildFormOpacity > 0)
            {
                this.Opacity = ChildFormOpacity;
                this.pnlEdicaoPais.Visible = PanelEditVisible;
                this.pnl_toolStrip.Visible = PanelToolStripVisible;
            }

            AplicarOcultacaoDeBotoesAcao();
        }
        /// <summary>
        /// In selector mode every button that writes data is removed from the strip, leaving only
        /// navigation ones such as refresh, clear and exit.
        /// </summary>
        private void RemoverBotoesGravacaoSeletor()
        {
            if (this.ChildFormOpacity <= 0)
                return;
            ToolStripItem[] botoesSomenteCadastro = new ToolStripItem[]
            {
                this.tsbAdicinar,
                this.tsbAlterar,
                this.tsbExcluir,
                this.tsbExcluirPerm,
                this.tsbRecuperarExcluido,
                this.tsbSalvarEnviar,
                this.tsbGuardar,
                this.tsbSendUpload
            };
            foreach (ToolStripItem item in botoesSomenteCadastro)
            {
                // Contains avoids removing an item twice, since frmPais_Load may already have
                // taken tsbAdicinar out.
                if (item != null && this.toolStrip1.Items.Contains(item))
                    this.toolStrip1.Items.Remove(item);
            }
        }
        public bool OcultarBotoesAcao { get; set; }

        /// <summary>
        /// Removes every ToolStripButton, exit included; labels, separators and the progress bar
        /// stay. The loop runs backwards so RemoveAt does not shift items not yet visited.
        /// </summary>
        private void AplicarOcultacaoDeBotoesAcao()
        {
            if (!this.OcultarBotoesAcao)
                return;

            for (int i = this.toolStrip1.Items.Count - 1; i >= 0; i--)
            {
                if (this.toolStrip1.Items[i] is ToolStripButton)
                    this.toolStrip1.Items.RemoveAt(i);
            }
        }

        // Calcula ranking area_acesso -> index em matriz (1 query rapida)
        private Dictionary<int, int> CarregarRankingAreaAcesso()
        {
            // Example: areas 3, 7 and 9 in ascending order give {3:0, 7:1, 9:2}; a repeated id
            // keeps its first index while the counter still advances.
            var mapa = new Dictionary<int, int>();
            var pgSQL = new LANLENOR.BD.ConexionNpgsqlPostgreSQL();
            try
            {
                using (var cmd = new Npgsql.NpgsqlCommand(
                    "SELECT id_area_acesso FROM area_acesso WHERE aa_fk_id_company = @idEmpresa ORDER BY id_area_acesso",
                    pgSQL.getConexionPostgreSQL()))
                {
                    cmd.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.g_LoginPasswordIdEmpresa);
                    using (var dr = cmd.ExecuteReader())
                    {
                        int idx = 0;
                        while (dr.Read())
                        {
                            int idArea = dr.GetInt32(dr.GetOrdinal("id_area_acesso"));
                            if (!mapa.ContainsKey(idArea))
                                mapa[idArea] = idx;
                            idx++;
                        }
                    }
                }
            }
            catch (Npgsql.NpgsqlException erro)
            {
                Console.WriteLine("Erro ao carregar ranking area_acesso: " + erro.Message);
            }
            finally
            {
                pgSQL.closeConexionPostgreSQL();
            }
            return mapa;
        }

        private async Task cargarAsync(string filtro = "")
        {
            Dictionary<int, int> ranking = null;
            await Task.Run(() => { ranking = CarregarRankingAreaAcesso(); });
            // Keeps _rankingAreaAcesso non-null after this point so lookups take the TryGetValue
            // path.
            _rankingAreaAcesso = ranking ?? new Dictionary<int, int>();
            cargar(filtro);
        }


        private void dgvDatos_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (!this.ExecuteCellDoubleClick) return;
            if (e.RowIndex >= 0)
            {
                // Column 1 is Nome and column 0 is Id, so the event receives the row's name as
                // ClientName and its id as ClientId despite the local variable names.
                string id = this.dgvDatos.Rows[e.RowIndex].Cells[1].Value.ToString();
                string ClientName = this.dgvDatos.Rows[e.RowIndex].Cells[0].Value.ToString();
                OnClientSelected(new ClientSelectedEventArgs { ClientName = id, ClientId = ClientName });
                this.Close(); // Fecha o formulário atual após selecionar o cliente
            }
        }

        protected virtual void OnClientSelected(ClientSelectedEventArgs e)
        {
            ClientSelected?.Invoke(this, e);
        }

        /// <summary>
        /// Sets the five CRUD buttons from complexClass.getVisibilidadeBotoesCRUDSistema with this
        /// form's matrix row, read column 1 in both matrices, and the logged user's area.
        /// </summary>
        private void cargarBotao()
        {
            complexClass classComplexCls = new complexClass();

            int IDFomularioMatrizParteSistema = _posicaoMatrizParteSistemaPais; // Código do formulario igual na TBLs modulo e TBLs role: frmPais
            int intPosicaodaMatrizPermissaoDoSistemaLeitura = 1;
            int intPosicaodaMatrizPermissaoDoPostoTrabalhoLeitura = 1;
            int idAreaAcesso = gv.GlobalVariables.g_IdAreaAcesso;


            bool valTSBAdicinar = classComplexCls.getVisibilidadeBotoesCRUDSistema(IDFomularioMatrizParteSistema, intPosicaodaMatrizPermissaoDoSistemaLeitura, intPosicaodaMatrizPermissaoDoPostoTrabalhoLeitura, idAreaAcesso).visibilidadeTSBbAdicinar;                //'Insert' (2)
            bool valTSBAlterar = classComplexCls.getVisibilidadeBotoesCRUDSistema(IDFomularioMatrizParteSistema, intPosicaodaMatrizPermissaoDoSistemaLeitura, intPosicaodaMatrizPermissaoDoPostoTrabalhoLeitura, idAreaAcesso).visibilidadeTSBAlterar;                  //'Update' (3)
            bool valTSBExcluir = classComplexCls.getVisibilidadeBotoesCRUDSistema(IDFomularioMatrizParteSistema, intPosicaodaMatrizPermissaoDoSistemaLeitura, intPosicaodaMatrizPermissaoDoPostoTrabalhoLeitura, idAreaAcesso).visibilidadeTSBExcluir;                  //'Delete' (4)
            bool valTSBExcluirPerm = classComplexCls.getVisibilidadeBotoesCRUDSistema(IDFomularioMatrizParteSistema, intPosicaodaMatrizPermissaoDoSistemaLeitura, intPosicaodaMatrizPermissaoDoPostoTrabalhoLeitura, idAreaAcesso).visibilidadeTSBExcluirPerm;         //'Delete' (5)

            this.tsbAdicinar.Visible = classComplexCls.getVisibilidadeBotoesCRUDSistema(IDFomularioMatrizParteSistema, intPosicaodaMatrizPermissaoDoSistemaLeitura, intPosicaodaMatrizPermissaoDoPostoTrabalhoLeitura, idAreaAcesso).visibilidadeTSBbAdicinar;
            this.tsbAlterar.Visible = classComplexCls.getVisibilidadeBotoesCRUDSistema(IDFomularioMatrizParteSistema, intPosicaodaMatrizPermissaoDoSistemaLeitura, intPosicaodaMatrizPermissaoDoPostoTrabalhoLeitura, idAreaAcesso).visibilidadeTSBAlterar;
            this.tsbExcluir.Visible = classComplexCls.getVisibilidadeBotoesCRUDSistema(IDFomularioMatrizParteSistema, intPosicaodaMatrizPermissaoDoSistemaLeitura, intPosicaodaMatrizPermissaoDoPostoTrabalhoLeitura, idAreaAcesso).visibilidadeTSBExcluir;
            this.tsbExcluirPerm.Visible = classComplexCls.getVisibilidadeBotoesCRUDSistema(IDFomularioMatrizParteSistema, intPosicaodaMatrizPermissaoDoSistemaLeitura, intPosicaodaMatrizPermissaoDoPostoTrabalhoLeitura, idAreaAcesso).visibilidadeTSBExcluirPerm;
            this.tsbRecuperarExcluido.Visible = classComplexCls.getVisibilidadeBotoesCRUDSistema(IDFomularioMatrizParteSistema, intPosicaodaMatrizPermissaoDoSistemaLeitura, intPosicaodaMatrizPermissaoDoPostoTrabalhoLeitura, idAreaAcesso).visibilidadeTSBRecuperarExcluido;
        }

        private void AplicarOtimizacoesVisuaisDgv()
        {
            try
            {
                if (this.dgvDatos == null) return;
                try
                {
                    // DoubleBuffered is not public on DataGridView, so reflection sets it to
                    // reduce flicker during scrolling; failures are ignored.
                    var prop = typeof(DataGridView).GetProperty("DoubleBuffered",
                        System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                    if (prop != null)
                        prop.SetValue(this.dgvDatos, true, null);
                }
                catch {}
                try { this.dgvDatos.RowTemplate.Height = ROW_HEIGTH; }
                catch {}
            }
            catch
            {
            }
        }

        /// <summary>
        /// Carrega o grid de paises com filtro opcional.
        /// Usa VirtualMode quando ativo.
        /// </summary>
        private void cargar(string filtro = "")
        {
            // Both flags start true and only a failure in ConfigurarVirtualModeSeAtivo turns one
            // off, so the virtual worker path is the normal route.
            if (_virtualModoAtivo && _modoAssincrono)
            {
                cargarVirtualPais(filtro);
                return;
            }

            // Direct path: the whole filtered result is read in one query and each visible row is
            // added to the grid or to the cache.
            int ativoOUExcluido_3 = 0;
            int ativo_1 = 0;
            int vai_linha_2 = 0;
            dgvDatos.Rows.Clear();
            dgvDatos.Refresh();
            mGetSetGlobal.Clear();
            PrepararCacheGridPaisSeAtivo();

            mGetSetGlobal = mclassTblPais.consultaGetSetGlobal(filtro);

            complexClass classComplexCls = new complexClass();
            for (int i = 0; i < mGetSetGlobal.Count(); i++)
            {
                dgvDatos.RowTemplate.Height = ROW_HEIGTH;

                int posicaoLinhaByidAreaAcesso;
                // Ranking lookup from the preloaded map, falling back to a query per missing area.
                if (_rankingAreaAcesso == null || !_rankingAreaAcesso.TryGetValue(mGetSetGlobal[i].id_area_acesso, out posicaoLinhaByidAreaAcesso))
                    posicaoLinhaByidAreaAcesso = classComplexCls.ObterPosicaoRanking(mGetSetGlobal[i].id_area_acesso);

                GetSetGlobal item = mGetSetGlobal[i];

                ativoOUExcluido_3 = mGetSetGlobal[i].pai_excluir;
                ativo_1 = mGetSetGlobal[i].pai_ativo;
                // The current grid row count is passed so the visibility rule knows how many rows
                // are already shown.
                vai_linha_2 = dgvDatos.Rows.Count;

                if (classComplexCls.getVisibilidadeLinhaDataGrid(i, posicaoLinhaByidAreaAcesso, ativoOUExcluido_3, ativo_1, vai_linha_2).visibilidadeLinhaDataGrid == 1)
                {
                    if (_virtualModoAtivo)
                        AdicionarLinhaAoCachePais(item, ObterCorLinhaPais(item));
                    else
                        mclassTblPais.AdicionarLinhaAoDataGridView(dgvDatos, item);
                }
            }
            // In the direct path with virtual mode off this does nothing; otherwise it sizes the
            // grid to the cache.
            AplicarCacheNoGridSeAtivo();
        }

        /// <summary>
        /// Debounce da busca: agrupa a digitação e consulta uma vez quando o usuário
        /// parar por DEBOUNCE_BUSCA_INTERVALO_MS.
        /// </summary>
        private void txtBuscarPais_TextChangedComDebounce(object sender, EventArgs e)
        {
            // Without a timer the search falls through to an immediate query.
            if (_debounceBuscaTimer == null)
            {
                cargar(txtBuscarPais.Text.Trim());
                return;
            }

            _debounceUltimoTexto = txtBuscarPais.Text.Trim();
            // Stop then Start restarts the countdown, so only a 300 ms pause after the last
            // keystroke triggers a query.
            _debounceBuscaTimer.Stop();
            _debounceBuscaTimer.Start();
        }

        /// <summary>
        /// Creates the timer once; it is not started until the first keystroke.
        /// </summary>
        private void InicializarDebounceBusca()
        {
            if (_debounceBuscaTimer != null) return;

            _debounceBuscaTimer = new Timer();
            _debounceBuscaTimer.Interval = DEBOUNCE_BUSCA_INTERVALO_MS;
            _debounceBuscaTimer.Tick += DebounceBuscaTimer_Tick;
        }

        private void DebounceBuscaTimer_Tick(object sender, EventArgs e)
        {
            // Stopping first makes each pause fire a single query rather than repeating every 300
            // ms.
            _debounceBuscaTimer.Stop();
            if (!this.IsHandleCreated || this.IsDisposed)
                return;
            cargar(_debounceUltimoTexto);
        }

        /// <summary>
        /// Works out the five button flags for an access area from g_MatrizRole (form row) and
        /// g_MatrizRolePermissaoPosto (area row) and caches the result per area id.
        /// </summary>
        private GetSetGlobal GetVisibilidadeBotoesCRUDComCacheLocal(
            int posicaoIDFomularioMatrizParteSistema,
            int posicaoColunaLeituraPermissaoSistema,
            int posicaoColunaLeituraPostoAcesso,
            int idAreaAcesso)
        {
            if (_cacheVisibilidadeCRUDPorArea.TryGetValue(idAreaAcesso, out var cached))
                return cached;

            int posicaoRankingAreaAcesso;
            // Areas not in the preloaded ranking are resolved by one query through complexClass.
            if (_rankingAreaAcesso == null || !_rankingAreaAcesso.TryGetValue(idAreaAcesso, out posicaoRankingAreaAcesso))
            {
                // Fallback: uma consulta local unica se for area fora do ranking carregado
                posicaoRankingAreaAcesso = new complexClass().ObterPosicaoRanking(idAreaAcesso);
            }

            // Indices fora das matrizes: todos os botoes ocultos
            if (gv.GlobalVariables.g_MatrizRolePermissaoPosto == null
                || gv.GlobalVariables.g_MatrizRole == null
                || posicaoRankingAreaAcesso < 0
                || posicaoRankingAreaAcesso >= gv.GlobalVariables.g_MatrizRolePermissaoPosto.GetLength(0)
                || posicaoColunaLeituraPostoAcesso < 0
                || posicaoColunaLeituraPostoAcesso >= gv.GlobalVariables.g_MatrizRolePermissaoPosto.GetLength(1)
                || posicaoIDFomularioMatrizParteSistema < 0
                || posicaoIDFomularioMatrizParteSistema >= gv.GlobalVariables.g_MatrizRole.GetLength(0)
                || posicaoColunaLeituraPermissaoSistema < 0
                || posicaoColunaLeituraPermissaoSistema >= gv.GlobalVariables.g_MatrizRole.GetLength(1))
            {
                // Any index outside either matrix, or a missing matrix, hides every button; this
                // result is returned without being cached.
                return new GetSetGlobal
                {
                    visibilidadeTSBbAdicinar = false,
                    visibilidadeTSBAlterar = false,
                    visibilidadeTSBExcluir = false,
                    visibilidadeTSBExcluirPerm = false,
                    visibilidadeTSBRecuperarExcluido = false
                };
            }

            bool tsbAdd = false; bool tsbUpd = false; bool tsbDel = false; bool tsbDelP = false; bool tsbRec = false;

            // Role = 0 -> todos os botoes ocultos para este recurso
            if (gv.GlobalVariables.g_MatrizRole[posicaoIDFomularioMatrizParteSistema, posicaoColunaLeituraPermissaoSistema] != 0)
            {
                int valorCol = 0;
                // Colunas 2 a 5: adicionar, alterar, excluir, excluir permanente
                for (int posColMatrizPermissaoUsuarioPosto = 2; posColMatrizPermissaoUsuarioPosto < 8; posColMatrizPermissaoUsuarioPosto++)
                {
                    // For columns 2 to 5 a button is shown only if both the area's column and the
                    // form's role column are nonzero; columns 6 and 7 are read but match no case
                    // in the switch.
                    int colPosto = gv.GlobalVariables.g_MatrizRolePermissaoPosto[posicaoRankingAreaAcesso, posColMatrizPermissaoUsuarioPosto];
                    if (posColMatrizPermissaoUsuarioPosto < 6)
                    {
                        valorCol = gv.GlobalVariables.g_MatrizRole[posicaoIDFomularioMatrizParteSistema, posColMatrizPermissaoUsuarioPosto];
                    }

                    // Example: area value 1 and role value 0 in column 3 hide the update button;
                    // both 1 show it.
                    bool visivel = (colPosto != 0 && valorCol != 0);
                    switch (posColMatrizPermissaoUsuarioPosto)
                    {
                        case 2: tsbAdd = visivel; break;
                        case 3: tsbUpd = visivel; break;
                        case 4: tsbDel = visivel; break;
                        case 5: tsbDelP = visivel; break;
                    }
                }
                // Na tabela de permissões de posto (índice 8) vs role no sistema índice 6
                if (gv.GlobalVariables.g_MatrizRole.GetLength(1) > 6 && gv.GlobalVariables.g_MatrizRolePermissaoPosto.GetLength(1) > 8)
                {
                    int valorColRec = gv.GlobalVariables.g_MatrizRole[posicaoIDFomularioMatrizParteSistema, 6];
                    tsbRec = (gv.GlobalVariables.g_MatrizRolePermissaoPosto[posicaoRankingAreaAcesso, 8] != 0 && valorColRec != 0);
                }
            }

            var resultado = new GetSetGlobal
            {
                visibilidadeTSBbAdicinar = tsbAdd,
                visibilidadeTSBAlterar = tsbUpd,
                visibilidadeTSBExcluir = tsbDel,
                visibilidadeTSBExcluirPerm = tsbDelP,
                visibilidadeTSBRecuperarExcluido = tsbRec
            };
            // Later clicks on rows of the same area reuse this result without touching the
            // matrices.
            _cacheVisibilidadeCRUDPorArea[idAreaAcesso] = resultado;
            return resultado;
        }

        /// <summary>
        /// Runs once: switches the grid to VirtualMode, hooks value and color supply from the
        /// caches, and hooks FormClosed to stop background work.
        /// </summary>
        private void ConfigurarVirtualModeSeAtivo()
        {
            if (!_virtualModoAtivo) return;
            if (_virtualModoEventosRegistrados) return;

            try
            {
                _cacheLinhasGrid = new List<object[]>();
                _cacheCoresLinhas = new List<Color>();
                _cacheIdsPaises = new List<int>();
                _cacheLinhaPublica = new List<bool>();
                dgvDatos.VirtualMode = true;
                dgvDatos.CellValueNeeded += DgvDatos_CellValueNeeded;
                dgvDatos.RowPrePaint += DgvDatos_RowPrePaint;
                this.FormClosed += frmPais_FormClosedVirtual;
                _virtualModoEventosRegistrados = true;
            }
            catch
            {
                // On failure the form falls back to non-virtual loading for the rest of its life.
                _virtualModoAtivo = false;
            }
        }

        /// <summary>
        /// Creates missing caches and empties all four together so their indexes stay aligned with
        /// grid rows.
        /// </summary>
        private void PrepararCacheGridPaisSeAtivo()
        {
            if (!_virtualModoAtivo) return;
            if (_cacheLinhasGrid == null)
                _cacheLinhasGrid = new List<object[]>();
            if (_cacheCoresLinhas == null)
                _cacheCoresLinhas = new List<Color>();
            if (_cacheIdsPaises == null)
                _cacheIdsPaises = new List<int>();
            if (_cacheLinhaPublica == null)
                _cacheLinhaPublica = new List<bool>();

            _cacheLinhasGrid.Clear();
            _cacheCoresLinhas.Clear();
            _cacheIdsPaises.Clear();
            _cacheLinhaPublica.Clear();
            // Setting RowCount to zero stops the grid asking CellValueNeeded for rows that no
            // longer exist.
            if (dgvDatos.VirtualMode)
                dgvDatos.RowCount = 0;
        }

        private void AdicionarLinhaAoCachePais(GetSetGlobal item, Color cor)
        {
            if (!_virtualModoAtivo) return;
            if (item == null) return;
            // Array order must match the designer column order, since CellValueNeeded indexes it
            // by column index: Id, display name (falling back to pai_nome when empty), ISO2, ISO3,
            // numeric code, comment, canonical name, then the three access ids.
            _cacheLinhasGrid.Add(new object[]
            {
                item.id_pais,
                string.IsNullOrEmpty(item.pai_nome_exibicao) ? item.pai_nome : item.pai_nome_exibicao,
                item.pai_iso2,
                item.pai_iso3,
                item.pai_codigo_numerico,
                item.pai_comentario,
                item.pai_nome,
                item.lp_fk_id_area_acesso,
                item.lp_fk_id_posto_acesso,
                item.lp_fk_id_grupo_acesso
            });
            _cacheCoresLinhas.Add(cor);
            _cacheIdsPaises.Add(item.id_pais);
            // Appended in step with the other three lists to keep index i meaning the same row
            // everywhere.
            _cacheLinhaPublica.Add(EhLinhaPublicaDoSistema(item.pai_fk_id_empresa));
        }

        private void AplicarCacheNoGridSeAtivo()
        {
            if (!_virtualModoAtivo) return;
            if (_cacheLinhasGrid == null) return;

            try
            {
                // Only the row count is set; cell text is fetched on demand through
                // CellValueNeeded.
                dgvDatos.RowCount = _cacheLinhasGrid.Count;
                dgvDatos.Invalidate();
            }
            catch
            {
            }
        }

        private void DgvDatos_CellValueNeeded(object sender, DataGridViewCellValueEventArgs e)
        {
            if (!_virtualModoAtivo) return;
            if (_cacheLinhasGrid == null) return;
            // Requests outside the cache, which can come in briefly while a reload is clearing it,
            // leave the cell empty.
            if (e.RowIndex < 0 || e.RowIndex >= _cacheLinhasGrid.Count) return;

            var row = _cacheLinhasGrid[e.RowIndex];
            if (e.ColumnIndex < 0 || e.ColumnIndex >= row.Length) return;
            e.Value = row[e.ColumnIndex];
        }

        private Color ObterCorLinhaPais(GetSetGlobal item)
        {
            // Deleted rows take the pink background even when inactive; inactive rows are yellow;
            // Color.Empty means no override.
            if (item.pai_excluir == 1)
                return ColorTranslator.FromHtml("#FFB4B4");
            if (item.pai_ativo == 0)
                return Color.Yellow;
            return Color.Empty;
        }

        private void DgvDatos_RowPrePaint(object sender, DataGridViewRowPrePaintEventArgs e)
        {
            if (!_virtualModoAtivo) return;
            if (_cacheCoresLinhas == null) return;
            if (e.RowIndex < 0 || e.RowIndex >= _cacheCoresLinhas.Count) return;

            Color cor = _cacheCoresLinhas[e.RowIndex];
            // Rows with no override color are left to the grid's default styling.
            if (cor == Color.Empty) return;
            dgvDatos.Rows[e.RowIndex].DefaultCellStyle.BackColor = cor;
        }

        /// <summary>
        /// Shows the progress bar and percentage label at 0 and sets the total to zero before the
        /// first load.
        /// </summary>
        private void InicializarIndicadoresProgressoGrid()
        {
            toolStripProgressBar.Visible = true;
            toolStripProgressBar.Value = 0;

            toolStripLabel.Visible = true;
            toolStripLabel.Text = "0%";

            tslTotalResultado.Text = LANLENOR.Class.LanguageManager.T("comum_total_prefijo") + "0";
        }

        /// <summary>
        /// Starts or redirects a background load; the cache is cleared here on the UI thread before
        /// any page from the new request can be appended.
        /// </summary>
        private void cargarVirtualPais(string filtro)
        {
            PrepararCacheGridPaisSeAtivo();
            dgvDatos.Refresh();
            mGetSetGlobal.Clear();

            toolStripProgressBar.Value = 0;
            toolStripLabel.Text = "0%";
            tslTotalResultado.Text = LANLENOR.Class.LanguageManager.T("comum_total_prefijo") + "0";

            // Handle pode nao existir ainda nos cenarios iniciais
            if (!dgvDatos.IsHandleCreated)
            {
                // Fallback sincrono se handle nao existir (best effort)
                cargarVirtualPaginado(filtro);
                return;
            }

            bool iniciarWorker = false;
            lock (_lockCargaVirtual)
            {
                // Form fechado, sai
                if (_formEncerradoVirtual) return;
                _geracaoCargaVirtual++;
                _filtroPendenteVirtual = filtro;
                // If a worker is already running it will see the new generation and pick up
                // _filtroPendenteVirtual on its next pass.
                if (!_cargaVirtualEmAndamento)
                {
                    _cargaVirtualEmAndamento = true;
                    iniciarWorker = true;
                }
            }

            // Nao trava digitacao: worker reaproveita filtro enquanto geracao avanca
            if (iniciarWorker)
            {
                Task.Run(() => ExecutarCargaVirtualWorker());
            }
        }

        /// <summary>
        /// Synchronous version of the paged load: same filter rules, but rows go straight into the
        /// cache and the grid is sized once at the end.
        /// </summary>
        private void cargarVirtualPaginado(string filtro)
        {
            var rankingLocal = new Dictionary<int, int>();
            var complexClassInstance = new complexClass();
            int offset = 0;
            int visiveisAplicados = 0;

            List<GetSetGlobal> pagina;
            do
            {
                pagina = mclassTblPais.consultaGetSetGlobalPaginado(filtro, _pageSizeVirtual, offset);
                // A zero-row page ends the loop; this covers totals that are exact multiples of
                // the page size.
                if (pagina.Count == 0) break;

                for (int i = 0; i < pagina.Count; i++)
                {
                    var item = pagina[i];
                    int posicaoLinhaGlobal = offset + i;
                    int posicaoLinhaByidAreaAcesso = ResolverRankingComCacheLocal(item.id_area_acesso, rankingLocal, complexClassInstance);
                    var visibilidadeLinha = complexClassInstance.getVisibilidadeLinhaDataGrid(
                        posicaoLinhaGlobal,
                        posicaoLinhaByidAreaAcesso,
                        item.pai_excluir,
                        item.pai_ativo,
                        visiveisAplicados,
                        _posicaoMatrizParteSistemaPais);

                    // Public rows are shown whenever the user has module access; company rows
                    // follow the per-row visibility rule.
                    if (EhLinhaPublicaDoSistema(item.pai_fk_id_empresa)
                        ? UsuarioAcessaModuloDoFormulario()
                        : visibilidadeLinha.visibilidadeLinhaDataGrid == 1)
                    {
                        AdicionarLinhaAoCachePais(item, ObterCorLinhaPais(item));
                        visiveisAplicados++;
                    }
                }

                offset += pagina.Count;
            } while (pagina.Count >= _pageSizeVirtual);

            AplicarCacheNoGridSeAtivo();
            toolStripProgressBar.Value = 100;
            toolStripLabel.Text = "100%";
            tslTotalResultado.Text = LANLENOR.Class.LanguageManager.T("comum_total_prefijo") + ((_cacheLinhasGrid != null) ? _cacheLinhasGrid.Count : 0).ToString();
        }

        // Resolve ranking com cache local, sem compartilhar conexao SQL entre threads
        private int ResolverRankingComCacheLocal(int idAreaAcesso, Dictionary<int, int> rankingLocal, complexClass complexClassInstance)
        {
            if (rankingLocal.TryGetValue(idAreaAcesso, out int idxLocal))
                return idxLocal;

            if (_rankingAreaAcesso != null && _rankingAreaAcesso.TryGetValue(idAreaAcesso, out int idxSnapshot))
            {
                rankingLocal[idAreaAcesso] = idxSnapshot;
                return idxSnapshot;
            }

            int idx = complexClassInstance.ObterPosicaoRanking(idAreaAcesso);
            rankingLocal[idAreaAcesso] = idx;
            return idx;
        }

        /// <summary>
        /// Worker de background: agrupa refresh quando o usuario digita rapido (loop de re-leitura da geracao).
        /// </summary>
        private void ExecutarCargaVirtualWorker()
        {
            try
            {
                while (true)
                {
                    string filtro;
                    int geracao;

                    // Filter and generation are read together under the lock so the pass works on
                    // a consistent pair.
                    lock (_lockCargaVirtual)
                    {
                        filtro = _filtroPendenteVirtual;
                        geracao = _geracaoCargaVirtual;
                    }

                    ProcessarCargaCompletaAssincrona(filtro, geracao);

                    lock (_lockCargaVirtual)
                    {
                        // The running flag is cleared under the same lock that cargarVirtualPais
                        // uses, so a request arriving now either sees a running worker that loops
                        // again or starts a new one.
                        if (_formEncerradoVirtual || geracao == _geracaoCargaVirtual)
                        {
                            _cargaVirtualEmAndamento = false;
                            return;
                        }
                    }
                }
            }
            catch (Exception erro)
            {
                // Any failure ends the worker and clears the running flag so the next search can
                // start a fresh one.
                Console.WriteLine("Falha na carga assincrona do grid de paises: " + erro.Message);

                lock (_lockCargaVirtual)
                {
                    _cargaVirtualEmAndamento = false;
                }
            }
        }

        /// <summary>
        /// One full paged load for a given filter and generation; it reads the total first to
        /// estimate progress and stops as soon as the generation moves on or the form closes.
        /// </summary>
        private void ProcessarCargaCompletaAssincrona(string filtro, int geracao)
        {
            var rankingLocal = new Dictionary<int, int>();
            var complexClassInstance = new complexClass();
            // The total is used only to scale progress; Math.Max below avoids dividing by zero
            // when it is 0.
            int registrosSelecionados = mclassTblPaisAsync.consultaGetSetGlobalCount(filtro);

            AtualizarProgressoCargaVirtual(5, geracao);

            int offset = 0;
            int visiveisAplicados = 0;
            List<GetSetGlobal> pagina;

            do
            {
                lock (_lockCargaVirtual)
                {
                    // Checked before every page so a newer search stops this pass without further
                    // queries.
                    if (_formEncerradoVirtual || geracao != _geracaoCargaVirtual)
                        return;
                }

                pagina = mclassTblPaisAsync.consultaGetSetGlobalPaginado(filtro, _pageSizeVirtual, offset);
                if (pagina == null || pagina.Count == 0)
                    break;

                // Progresso quando o total eh conhecido (estimativa)
                double percentualBase = 5d + (90d * offset / Math.Max(1, registrosSelecionados));
                double percentualLote = 90d * pagina.Count / Math.Max(1, registrosSelecionados);
                AtualizarProgressoCargaVirtual((int)(percentualBase + (percentualLote * 0.2)), geracao);

                // Filtering runs off the UI thread; only visible rows are handed to the UI.
                var itensVisiveis = new List<GetSetGlobal>(pagina.Count);
                for (int i = 0; i < pagina.Count; i++)
                {
                    var item = pagina[i];
                    int posicaoLinhaGlobal = offset + i;
                    int posicaoLinhaByidAreaAcesso = ResolverRankingComCacheLocal(item.id_area_acesso, rankingLocal, complexClassInstance);
                    var visibilidadeLinha = complexClassInstance.getVisibilidadeLinhaDataGrid(
                        posicaoLinhaGlobal,
                        posicaoLinhaByidAreaAcesso,
                        item.pai_excluir,
                        item.pai_ativo,
                        visiveisAplicados,
                        _posicaoMatrizParteSistemaPais);

                    if (EhLinhaPublicaDoSistema(item.pai_fk_id_empresa)
                        ? UsuarioAcessaModuloDoFormulario()
                        : visibilidadeLinha.visibilidadeLinhaDataGrid == 1)
                    {
                        itensVisiveis.Add(item);
                        // The visible count so far is passed into the visibility rule for later
                        // rows.
                        visiveisAplicados++;
                    }
                }

                AplicarPaginaVirtualNaUI(itensVisiveis, geracao);

                AtualizarProgressoCargaVirtual((int)(percentualBase + percentualLote), geracao);
                offset += pagina.Count;
            } while (pagina.Count >= _pageSizeVirtual);

            AtualizarProgressoCargaVirtual(100, geracao);
        }

        /// <summary>
        /// Posts a page to the UI thread; the delegate rechecks the generation because a newer
        /// request may have cleared the cache before it runs.
        /// </summary>
        private void AplicarPaginaVirtualNaUI(List<GetSetGlobal> itensVisiveis, int geracao)
        {
            if (!dgvDatos.IsHandleCreated || dgvDatos.IsDisposed)
                return;

            try
            {
                dgvDatos.BeginInvoke((MethodInvoker)(() =>
                {
                    lock (_lockCargaVirtual)
                    {
                        if (_formEncerradoVirtual || geracao != _geracaoCargaVirtual)
                            return;
                    }

                    // Remembers where this page starts so only the newly added rows are repainted.
                    int indiceInsercaoAnterior = _cacheLinhasGrid.Count;
                    for (int i = 0; i < itensVisiveis.Count; i++)
                    {
                        AdicionarLinhaAoCachePais(itensVisiveis[i], ObterCorLinhaPais(itensVisiveis[i]));
                    }
                    mGetSetGlobal.AddRange(itensVisiveis);
                    // Growing RowCount makes the new rows appear; CellValueNeeded supplies their
                    // text from the cache.
                    dgvDatos.RowCount = _cacheLinhasGrid.Count;
                    for (int rowIdx = indiceInsercaoAnterior; rowIdx < dgvDatos.RowCount; rowIdx++)
                    {
                        dgvDatos.InvalidateRow(rowIdx);
                    }
                    tslTotalResultado.Text = LANLENOR.Class.LanguageManager.T("comum_total_prefijo") + _cacheLinhasGrid.Count.ToString();
                }));
            }
            catch (ObjectDisposedException ex)
            {
                // Form foi descartado antes do Invoke
                Console.WriteLine("Apply de pagina virtual ignorado (objeto descartado): " + ex.Message);
            }
            catch (InvalidOperationException ex)
            {
                // Handle invalido/thread mismatch transitorio
                Console.WriteLine("Apply de pagina virtual ignorado (UI indisponivel): " + ex.Message);
            }
        }

        /// <summary>
        /// Clamps to 0 to 100, the progress bar's range, and posts the update to the UI thread;
        /// stale generations are dropped when the post runs.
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

                    if (toolStripProgressBar.Value != percentual)
                        toolStripProgressBar.Value = percentual;
                    toolStripLabel.Text = percentual.ToString() + "%";
                }));
            }
            catch (ObjectDisposedException)
            {
                // Form encerrado, descarta update de progresso
            }
            catch (InvalidOperationException)
            {
                // Handle ainda nao criado, ignora update de progresso
            }
        }

        /// <summary>
        /// After this flag is set the worker stops at its next page check and pending UI posts do
        /// nothing.
        /// </summary>
        private void frmPais_FormClosedVirtual(object sender, FormClosedEventArgs e)
        {
            lock (_lockCargaVirtual)
            {
                _formEncerradoVirtual = true;
            }
        }

        /// <summary>
        /// The search box is wired to this handler, which reloads on every text change.
        /// </summary>
        private void txtBuscarPais_TextChanged(object sender, EventArgs e)
        {
            cargar(txtBuscarPais.Text.Trim());
        }

        /// <summary>
        /// Copies the clicked row into the edit panel and decides button visibility from the row's
        /// access area.
        /// </summary>
        private void dgvDatos_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            int IDFomularioMatrizParteSistema = _posicaoMatrizParteSistemaPais;  //Código do formulario igual na TBLs modulo e TBLs role: frmPais
            int intPosicaodaMatrizPermissaoDoSistemaLeitura = 1;
            int intPosicaodaMatrizPermissaoDoPostoTrabalhoLeitura = 1;

            if (e.RowIndex >= 0)
            {
                DataGridViewRow selectedRow = dgvDatos.Rows[e.RowIndex];

                this.txtIdPais.Text = Convert.ToString(selectedRow.Cells["Id"].Value);
                // The name box gets the canonical name column, not the display name, so editing
                // saves the stored name.
                this.txtNome.Text = Convert.ToString(selectedRow.Cells["NomeCanonico"].Value);
                this.txtIso2.Text = Convert.ToString(selectedRow.Cells["Iso2"].Value);
                this.txtIso3.Text = Convert.ToString(selectedRow.Cells["Iso3"].Value);
                this.txtCodigoNumerico.Text = Convert.ToString(selectedRow.Cells["CodigoNumerico"].Value);
                this.txtComentario.Text = Convert.ToString(selectedRow.Cells["Comentario"].Value);

                // A null cell converts to 0 here.
                int intIdAreaAcessoLinhaClick = Convert.ToInt32(selectedRow.Cells["lp_fk_id_area_acesso"].Value);
                bool linhaClickPublica = _cacheLinhaPublica != null
                    && e.RowIndex < _cacheLinhaPublica.Count
                    && _cacheLinhaPublica[e.RowIndex];
                // Public rows are judged by the user's own area since their stored area is not the
                // user's.
                if (linhaClickPublica)
                {
                    // Linha publica: avalia os botoes pela area de acesso do utilizador
                    intIdAreaAcessoLinhaClick = gv.GlobalVariables.g_IdAreaAcesso;
                }

                this.elementList.id_pais = Convert.ToInt32(selectedRow.Cells["Id"].Value);

                GetSetGlobal visibilidadeBotoes = GetVisibilidadeBotoesCRUDComCacheLocal(
                    IDFomularioMatrizParteSistema,
                    intPosicaodaMatrizPermissaoDoSistemaLeitura,
                    intPosicaodaMatrizPermissaoDoPostoTrabalhoLeitura,
                    intIdAreaAcessoLinhaClick);

                this.tsbAdicinar.Visible = visibilidadeBotoes.visibilidadeTSBbAdicinar;
                this.tsbAlterar.Visible = visibilidadeBotoes.visibilidadeTSBAlterar;
                this.tsbExcluir.Visible = visibilidadeBotoes.visibilidadeTSBExcluir;
                this.tsbExcluirPerm.Visible = visibilidadeBotoes.visibilidadeTSBExcluirPerm;
                this.tsbRecuperarExcluido.Visible = visibilidadeBotoes.visibilidadeTSBRecuperarExcluido;
                // On public rows only add can remain; update, delete, permanent delete and
                // recovery are always hidden.
                if (linhaClickPublica)
                {
                    tsbAlterar.Visible = false;
                    tsbExcluir.Visible = false;
                    tsbExcluirPerm.Visible = false;
                    tsbRecuperarExcluido.Visible = false;
                }
            }
        }

        /// <summary>
        /// Asks for confirmation with No as default, then checks name and ISO2 duplicates within
        /// the user's company before inserting.
        /// </summary>
        private void tsbAdicinar_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show(LANLENOR.Class.LanguageManager.T("mb_19dbfdaab8"), LANLENOR.Class.LanguageManager.T(""), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                CargarDatosPais();

                LANLENOR.Class.complexClass classComplexCls = new LANLENOR.Class.complexClass();
                List<Tuple<string, string, string>> condiciones1 = new List<Tuple<string, string, string>>
                {
                    new Tuple<string, string, string>("pai_nome", "=", elementList.pai_nome),
                    new Tuple<string, string, string>("pai_fk_id_empresa", "=", gv.GlobalVariables.id_empresaUsuarioLogado.ToString())
                };
                List<Tuple<string, string, string>> condiciones2 = new List<Tuple<string, string, string>>
                {
                    new Tuple<string, string, string>("pai_iso2", "=", elementList.pai_iso2),
                    new Tuple<string, string, string>("pai_fk_id_empresa", "=", gv.GlobalVariables.id_empresaUsuarioLogado.ToString())
                };

                bool existePai_nome = classComplexCls.fa_EntidadeExiste("pais", condiciones1);
                bool existePai_iso2 = classComplexCls.fa_EntidadeExiste("pais", condiciones2);

                classComplexCls.fa_EntidadeExisteTesteLevenshtein("pais", condiciones1);
                classComplexCls.fa_EntidadeExisteTesteLevenshtein("pais", condiciones2);

                // The four cases reduce to: insert when the name is new, or when the name exists
                // but a non-empty ISO2 does not. Example: existing name with empty ISO2 gives
                // false.
                bool podeInserir = (!existePai_nome && elementList.pai_iso2 == "") ||
                                   (!existePai_nome && elementList.pai_iso2 != "") ||
                                   (existePai_nome && !existePai_iso2 && elementList.pai_iso2 != "") ||
                                   (!existePai_nome && existePai_iso2);

                if (podeInserir)
                {
                    // On success the grid reloads unfiltered and the edit panel is emptied.
                    if (mclassTblPais.agregarPais(elementList))
                    {
                        cargar("");
                        LimpiarDatosPais();
                    }
                    else
                    {
                        MessageBox.Show(LANLENOR.Class.LanguageManager.T(""), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                else
                {
                    MessageBox.Show(LANLENOR.Class.LanguageManager.T(""), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }

        /// <summary>
        /// The id is copied only when the box is not empty; an empty box leaves elementList.id_pais
        /// as it was, normally set by the last row click.
        /// </summary>
        private void CargarDatosPais()
        {
            if (txtIdPais.Text.Trim() != "")
                elementList.id_pais = int.Parse(txtIdPais.Text.Trim());
            elementList.pai_nome = txtNome.Text.Trim();
            // ISO codes are stored upper-case whatever casing reaches the text boxes.
            elementList.pai_iso2 = txtIso2.Text.Trim().ToUpperInvariant();
            elementList.pai_iso3 = txtIso3.Text.Trim().ToUpperInvariant();
            elementList.pai_codigo_numerico = txtCodigoNumerico.Text.Trim();
            elementList.pai_comentario = txtComentario.Text.Trim();
        }

        private void LimpiarDatosPais()
        {
            txtIdPais.Text = "";
            txtNome.Text = "";
            txtIso2.Text = "";
            txtIso3.Text = "";
            txtCodigoNumerico.Text = "";
            txtComentario.Text = "";
        }

        /// <summary>
        /// Reloads with the current search text.
        /// </summary>
        private void tsbAtualizar_Click(object sender, EventArgs e)
        {
            cargar(txtBuscarPais.Text.Trim());
        }

        private void tsbSair_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void tsbClearUpload_Click(object sender, EventArgs e)
        {
            this.txtIdPais.Text = "";
            this.txtNome.Text = "";
            this.txtIso2.Text = "";
            this.txtIso3.Text = "";
            this.txtCodigoNumerico.Text = "";
            this.txtComentario.Text = "";
        }

        /// <summary>
        /// Same flow as adding, but each duplicate check excludes the record's own id so an
        /// unchanged name or ISO2 does not count as a clash.
        /// </summary>
        private void tsbAlterar_Click(object sender, EventArgs e)
        {
            if (!validaDados())
            {
                return;
            }

            if (MessageBox.Show(LANLENOR.Class.LanguageManager.T("mb_6682612c56"), LANLENOR.Class.LanguageManager.T(""), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                CargarDatosPais();

                LANLENOR.Class.complexClass classComplexCls = new LANLENOR.Class.complexClass();
                List<Tuple<string, string, string>> condiciones1 = new List<Tuple<string, string, string>>
                {
                    new Tuple<string, string, string>("pai_nome", "=", elementList.pai_nome),
                    new Tuple<string, string, string>("id_pais", "!=", elementList.id_pais.ToString()),
                    new Tuple<string, string, string>("pai_fk_id_empresa", "=", gv.GlobalVariables.id_empresaUsuarioLogado.ToString())
                };
                List<Tuple<string, string, string>> condiciones2 = new List<Tuple<string, string, string>>
                {
                    new Tuple<string, string, string>("pai_iso2", "=", elementList.pai_iso2),
                    new Tuple<string, string, string>("id_pais", "!=", elementList.id_pais.ToString()),
                    new Tuple<string, string, string>("pai_fk_id_empresa", "=", gv.GlobalVariables.id_empresaUsuarioLogado.ToString())
                };

                bool existePai_nome = classComplexCls.fa_EntidadeExiste("pais", condiciones1);
                bool existePai_iso2 = classComplexCls.fa_EntidadeExiste("pais", condiciones2);

                classComplexCls.fa_EntidadeExisteTesteLevenshtein("pais", condiciones1);
                classComplexCls.fa_EntidadeExisteTesteLevenshtein("pais", condiciones2);

                // Same rule as insertion: allowed when the name is unused by other rows, or when
                // it is used but a non-empty ISO2 is unused.
                bool podeAtualizar = (!existePai_nome && elementList.pai_iso2 == "") ||
                                     (!existePai_nome && elementList.pai_iso2 != "") ||
                                     (existePai_nome && !existePai_iso2 && elementList.pai_iso2 != "") ||
                                     (!existePai_nome && existePai_iso2);

                if (podeAtualizar)
                {
                    if (mclassTblPais.alteraPais(elementList))
                    {
                        cargar("");
                        LimpiarDatosPais();
                    }
                    else
                    {
                        MessageBox.Show(LANLENOR.Class.LanguageManager.T(""), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                else
                {
                    MessageBox.Show(LANLENOR.Class.LanguageManager.T(""), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }

        /// <summary>
        /// Requires a name, confirms with No as default, then deletes the record whose id was
        /// loaded from the edit panel.
        /// </summary>
        private void tsbExcluir_Click(object sender, EventArgs e)
        {
            if (!validaDados())
            {
                return;
            }

            if (MessageBox.Show(LANLENOR.Class.LanguageManager.T(""), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                CargarDatosPais();

                if (mclassTblPais.excluirPais(elementList))
                {
                    cargar("");
                    LimpiarDatosPais();
                }
                else
                {
                    MessageBox.Show(LANLENOR.Class.LanguageManager.T(""), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Recovers a deleted country: the id must be filled, the record must exist and be marked
        /// deleted, and an active country with the same name changes the flow.
        /// </summary>
        private void tsbRecuperarExcluido_Click(object sender, EventArgs e)
        {
            if (txtIdPais.Text.Trim() == "")
            {
                MessageBox.Show(LANLENOR.Class.LanguageManager.T("mb_11286bc617"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            CargarDatosPais();
            int paisParaRecuperar = elementList.id_pais;
            // Reloads the record from the database rather than trusting grid values, which may be
            // stale.
            GetSetGlobal paisAlvo = mclassTblPais.consultarPaisPorId(paisParaRecuperar);
            if (paisAlvo == null)
            {
                MessageBox.Show(LANLENOR.Class.LanguageManager.T("mb_81793b09cf"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            // Only rows with pai_excluir equal to 1 can be recovered.
            if (paisAlvo.pai_excluir != 1)
            {
                MessageBox.Show(LANLENOR.Class.LanguageManager.T(""), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // No active name clash: confirm, then recover in place.
            if (!mclassTblPais.fa_VerificaDuplicadoPaisAtivo(paisParaRecuperar, paisAlvo.pai_nome))
            {
                if (MessageBox.Show(LANLENOR.Class.LanguageManager.T("mb_a324da4876"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                {
                    return;
                }

                if (mclassTblPais.recuperarExcluidoPais(paisParaRecuperar))
                {
                    cargar("");
                    LimpiarDatosPais();
                }
                else
                {
                    MessageBox.Show(LANLENOR.Class.LanguageManager.T("mb_81793b09cf"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                return;
            }

            // With an active clash the user picks Yes to rename and recover, No to delete
            // permanently, or Cancel, which is the default and does nothing.
            DialogResult resposta = MessageBox.Show(
                LANLENOR.Class.LanguageManager.T("") + paisAlvo.pai_nome + "'.\n" +
                LANLENOR.Class.LanguageManager.T("mb_ebe060e3fe") +
                LANLENOR.Class.LanguageManager.T("") +
                LANLENOR.Class.LanguageManager.T("") +
                LANLENOR.Class.LanguageManager.T(""),
                gv.GlobalVariables.g_TextoGeralMensagem,
                MessageBoxButtons.YesNoCancel,
                MessageBoxIcon.Warning,
                MessageBoxDefaultButton.Button3);

            if (resposta == DialogResult.Yes)
            {
                RenomearERecuperarPais(paisParaRecuperar, paisAlvo.pai_nome);
            }
            else if (resposta == DialogResult.No)
            {
                ExcluirPermanentePaisRecuperacaoBloqueada(paisParaRecuperar);
            }
        }

        /// <summary>
        /// Prompts until the user enters a name free among active countries or leaves the box
        /// empty; an empty answer, which is also what a cancelled InputBox returns, ends without
        /// changes.
        /// </summary>
        private void RenomearERecuperarPais(int idPais, string nomeAtual)
        {
            while (true)
            {
                string novoNome = Microsoft.VisualBasic.Interaction.InputBox(
                    LANLENOR.Class.LanguageManager.T(""),
                    gv.GlobalVariables.g_TextoGeralMensagem,
                    nomeAtual).Trim();

                if (novoNome == "")
                    break;

                if (mclassTblPais.fa_VerificaDuplicadoPaisAtivo(idPais, novoNome))
                {
                    MessageBox.Show(
                        LANLENOR.Class.LanguageManager.T("") + novoNome + LANLENOR.Class.LanguageManager.T("mb_121c985456"),
                        gv.GlobalVariables.g_TextoGeralMensagem,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);
                    // A taken name shows a warning and asks again with the same starting text.
                    continue;
                }

                if (mclassTblPais.recuperarExcluidoComNovoNomePais(idPais, novoNome))
                {
                    cargar("");
                    LimpiarDatosPais();
                }
                else
                {
                    MessageBox.Show(
                        LANLENOR.Class.LanguageManager.T("mb_81793b09cf"),
                        gv.GlobalVariables.g_TextoGeralMensagem,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                }
                // After one recovery attempt, successful or not, the loop ends.
                return;
            }
        }

        /// <summary>
        /// Confirms, then runs the link-guarded permanent delete with the same link map as the
        /// permanent-delete button; only Sucesso refreshes the grid.
        /// </summary>
        private void ExcluirPermanentePaisRecuperacaoBloqueada(int idPais)
        {
            if (MessageBox.Show(LANLENOR.Class.LanguageManager.T("mb_bb9ba22983"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
            {
                return;
            }

            if (new complexClass().excluirPermanenteComGuardaVinculos("pais", "id_pais", idPais, _mapaVinculosInternosPais).Status == Class.StatusExclusaoPermanente.Sucesso)
            {
                cargar("");
                LimpiarDatosPais();
            }
            else
            {
                MessageBox.Show(LANLENOR.Class.LanguageManager.T(""), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Only the name is required; other fields may be empty.
        /// </summary>
        private bool validaDados()
        {
            if (txtNome.Text.Trim() == "")
            {
                MessageBox.Show(LANLENOR.Class.LanguageManager.T(""), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return false;
            }
            return true;
        }

        public void limparDatos()
        {
            this.txtIdPais.Text = "";
            this.txtNome.Text = "";
            this.txtIso2.Text = "";
            this.txtIso3.Text = "";
            this.txtCodigoNumerico.Text = "";
            this.txtComentario.Text = "";
        }

        /// <summary>
        /// Tables and foreign-key columns that reference a country; a country with rows in any of
        /// them is blocked from permanent deletion. Being static readonly, the labels are
        /// translated once when the class is first used and do not follow later language changes.
        /// </summary>
        private static readonly Class.VinculoInternoDef[] _mapaVinculosInternosPais = new Class.VinculoInternoDef[]
        {
            Class.VinculoInternoDef.Direto(LANLENOR.Class.LanguageManager.T(""), "pais_traducao", "ptr_fk_id_pais"),
            Class.VinculoInternoDef.Direto(LANLENOR.Class.LanguageManager.T(""), "fornecedor", "for_fk_id_pais_constituicao"),
            Class.VinculoInternoDef.Direto(LANLENOR.Class.LanguageManager.T(""), "fornecedor_endereco", "fen_fk_id_pais"),
            Class.VinculoInternoDef.Direto(LANLENOR.Class.LanguageManager.T(""), "fornecedor_banco", "fba_fk_id_pais_banco"),
            Class.VinculoInternoDef.Direto(LANLENOR.Class.LanguageManager.T(""), "fornecedor_certificacao", "fce_fk_id_pais_emissao")
        };

        /// <summary>
        /// Checks links first and stops on a failed check or any link, then confirms and runs the
        /// guarded delete, which checks again before removing.
        /// </summary>
        private void tsbExcluirPerm_Click(object sender, EventArgs e)
        {
            if (!validaDados())
                return;

            CargarDatosPais();

            Class.ResultadoConsultaVinculos resultadoVinculos = new Class.complexClass().consultarVinculosInternos(_mapaVinculosInternosPais, elementList.id_pais);
            // Any status other than Ok stops the delete, so an uncertain check never leads to
            // removal.
            if (resultadoVinculos.Status != Class.StatusConsultaVinculos.Ok)
            {
                MessageBox.Show(LANLENOR.Class.LanguageManager.T(""), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            if (resultadoVinculos.Vinculos.Count > 0)
            {
                MessageBox.Show(
                    LANLENOR.Class.LanguageManager.T("") +
                    LANLENOR.Class.LanguageManager.T("") +
                    Class.complexClass.FormatarListaVinculos(resultadoVinculos.Vinculos),
                    gv.GlobalVariables.g_TextoGeralMensagem,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                return;
            }

            if (MessageBox.Show(LANLENOR.Class.LanguageManager.T(""), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                Class.ResultadoExclusaoPermanente resultado = new Class.complexClass().excluirPermanenteComGuardaVinculos(
                    "pais",
                    "id_pais",
                    elementList.id_pais,
                    _mapaVinculosInternosPais);

                // Each status gets its own message; only Sucesso reloads the grid and clears the
                // panel.
                switch (resultado.Status)
                {
                    case Class.StatusExclusaoPermanente.Sucesso:
                        cargar("");
                        limparDatos();
                        break;
                    case Class.StatusExclusaoPermanente.BloqueadoPorVinculos:
                        // Links found during the guarded delete are listed when present; otherwise
                        // a generic blocked message is shown.
                        if (resultado.Vinculos.Count > 0)
                        {
                            MessageBox.Show(
                                LANLENOR.Class.LanguageManager.T("") +
                                LANLENOR.Class.LanguageManager.T("") +
                                Class.complexClass.FormatarListaVinculos(resultado.Vinculos),
                                gv.GlobalVariables.g_TextoGeralMensagem,
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Warning);
                        }
                        else
                        {
                            MessageBox.Show(
                                LANLENOR.Class.LanguageManager.T("") +
                                LANLENOR.Class.LanguageManager.T(""),
                                gv.GlobalVariables.g_TextoGeralMensagem,
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Warning);
                        }
                        break;
                    case Class.StatusExclusaoPermanente.FalhaVerificacao:
                        MessageBox.Show(LANLENOR.Class.LanguageManager.T(""), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        break;
                    case Class.StatusExclusaoPermanente.NadaExcluido:
                        MessageBox.Show(LANLENOR.Class.LanguageManager.T("mb_ed286ddc2c"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        break;
                    default:
                        MessageBox.Show(LANLENOR.Class.LanguageManager.T(""), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        break;
                }
            }
        }
    }
}
