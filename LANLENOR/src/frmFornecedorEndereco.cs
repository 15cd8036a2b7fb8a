/*
 * Windows Forms screen that lists, filters and edits the addresses of the supplier whose id is
 * passed to the constructor, and raises ClientSelected when a row is double-clicked. On load it
 * sets CRUD button visibility from the role matrices, loads an access-area ranking on a thread
 * pool thread, then fills a virtual-mode DataGridView from parallel cache lists, normally through
 * a background worker that reads pages of 200 rows and posts each page to the UI thread. A
 * generation counter guarded by a lock lets a newer search supersede a running load, and closing
 * the form stops pending work. Clicking a row reloads that record into the edit panel and
 * recomputes button visibility for its access area, while the add, change, delete, restore and
 * permanent-delete actions copy the panel into a shared data object, call the data class and
 * reload the grid.
 */
using LANLENOR.Class;
using LANLENOR.GetSetManagement;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using LANLENOR.BD;
using Npgsql;
using static LANLENOR.Class.complexClass;
using System.Reflection;

namespace LANLENOR
{
    public class frmFornecedorEndereco : Form, LANLENOR.Class.IFormularioTraduzivel
    {
        /// <summary>
        /// Address type slugs in combo order: the combo item at index i is the translated label of
        /// slug i, and the slug itself, not the label, is what is stored in fen_tipo and read back,
        /// so reordering this array changes which label maps to which stored value.
        /// </summary>
        private static readonly string[] SLUGS_TIPO_ENDERECO = new[] { "fiscal", "comercial", "operacional", "cobranca", "retirada" };
        /// <summary>
        /// Empty link map handed to consultarVinculosInternos and
        /// excluirPermanenteComGuardaVinculos, so the permanent-delete path checks links against no
        /// configured tables.
        /// </summary>
        private static readonly LANLENOR.Class.VinculoInternoDef[] _mapaVinculosInternosFornecedorEndereco = new LANLENOR.Class.VinculoInternoDef[0];
        private readonly int _idFornecedor;
        private readonly string _rotuloFornecedor;
        /// <summary>
        /// Id of the country chosen in the picker or loaded from the record; 0 means no country and
        /// is sent as null by CargarDatosFornecedorEndereco.
        /// </summary>
        private int _idPais;
        /// <summary>
        /// Data access instance used by UI-thread calls: synchronous loads, lookups by id and all
        /// CRUD actions. Both instances get the owning supplier id in the parameterized
        /// constructor.
        /// </summary>
        private classTblFornecedorEnderecoCad mclassTblFornecedorEndereco;
        /// <summary>
        /// Single data object reused by every action: CargarDatosFornecedorEndereco overwrites its
        /// fields from the edit panel right before each add, change or delete, and row clicks set
        /// its id.
        /// </summary>
        private GetSetGlobal elementList;
        /// <summary>
        /// Rows loaded for the current filter; the synchronous path replaces it, and the async path
        /// clears it on the UI thread and appends each visible page.
        /// </summary>
        private List<GetSetGlobal> mGetSetGlobal;
        private Timer _debounceBuscaTimer;
        private const int DEBOUNCE_BUSCA_INTERVALO_MS = 300;

        public void AplicarIdioma()
        {
            try
            {
                Idioma_AtualizarTextos();
            }
            catch (Exception ex)
            {
                LANLENOR.Class.ErroHelper.Registrar(ex, "frmFornecedorEndereco.AplicarIdioma");
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            AplicarIdioma();
        }

        private void PopularTodosOsCombos()
        {
            PopularComboSlug(cboTipo, SLUGS_TIPO_ENDERECO, "frmFornecedorEndereco_tipo_");
        }

        /// <summary>
        /// Rebuilds the combo labels in the current language while keeping the selection by slug,
        /// not by text. Example: with "comercial" selected (index 1), the slug is read first, the
        /// five labels are re-added, and index 1 is selected again. Does nothing for a null combo.
        /// </summary>
        private static void PopularComboSlug(ComboBox combo, string[] slugs, string prefixoChave)
        {
            if (combo == null) return;
            // The slug must be captured before Items.Clear, which drops the selection.
            string slugPreservado = SlugSelecionado(combo, slugs);
            combo.BeginUpdate();
            combo.Items.Clear();
            for (int i = 0; i < slugs.Length; i++)
            {
                combo.Items.Add(LANLENOR.Class.LanguageManager.T(prefixoChave + slugs[i]));
            }
            combo.EndUpdate();
            SelecionarSlug(combo, slugs, slugPreservado);
        }

        /// <summary>
        /// Maps the selected index back to its slug; returns "" when nothing is selected or the
        /// index falls outside the slug array, which validaDados treats as a missing type.
        /// </summary>
        private static string SlugSelecionado(ComboBox combo, string[] slugs)
        {
            if (combo == null) return "";
            int idx = combo.SelectedIndex;
            if (idx < 0 || idx >= slugs.Length) return "";
            return slugs[idx];
        }

        /// <summary>
        /// Selects the item whose slug matches case-insensitively; an empty slug, an unknown slug
        /// or an index past the combo's items leaves the combo with no selection.
        /// </summary>
        private static void SelecionarSlug(ComboBox combo, string[] slugs, string slug)
        {
            if (combo == null) return;
            if (string.IsNullOrEmpty(slug))
            {
                combo.SelectedIndex = -1;
                return;
            }
            for (int i = 0; i < slugs.Length; i++)
            {
                if (string.Equals(slugs[i], slug, StringComparison.OrdinalIgnoreCase))
                {
                    if (i < combo.Items.Count) combo.SelectedIndex = i;
                    return;
                }
            }
            combo.SelectedIndex = -1;
        }

        /// <summary>
        /// Copies one database record into the edit panel; a null record clears the panel but
        /// leaves the id box unchanged. Null strings become "", fen_principal 1 checks the box, and
        /// a null country id becomes 0.
        /// </summary>
        private void PreencherPainelDetalhe(GetSetGlobal e)
        {
            if (e == null)
            {
                LimparPainelDetalhe();
                return;
            }
            txtIdFornecedorEndereco.Text = e.id_fornecedor_endereco.ToString();
            txtEndereco.Text = e.fen_endereco ?? "";
            txtComplemento.Text = e.fen_complemento ?? "";
            txtCidade.Text = e.fen_cidade ?? "";
            txtEstado.Text = e.fen_estado ?? "";
            txtDistrito.Text = e.fen_distrito ?? "";
            txtCodigoPostal.Text = e.fen_codigo_postal ?? "";
            txtObservacao.Text = e.fen_observacao ?? "";
            chkPrincipal.Checked = e.fen_principal == 1;
            SelecionarSlug(cboTipo, SLUGS_TIPO_ENDERECO, e.fen_tipo);
            _idPais = e.fen_fk_id_pais ?? 0;
            txtPais.Text = e.fen_pais_nome ?? "";
        }

        /// <summary>
        /// Resets every edit field and the chosen country, but not the id box; callers clear
        /// txtIdFornecedorEndereco themselves when they need a fully empty panel.
        /// </summary>
        private void LimparPainelDetalhe()
        {
            txtEndereco.Text = "";
            txtComplemento.Text = "";
            txtCidade.Text = "";
            txtEstado.Text = "";
            txtDistrito.Text = "";
            txtCodigoPostal.Text = "";
            txtObservacao.Text = "";
            txtPais.Text = "";
            chkPrincipal.Checked = false;
            cboTipo.SelectedIndex = -1;
            _idPais = 0;
        }

        /// <summary>
        /// Forces upper case as the user types in the free-text fields; txtPais is left out because
        /// it is read-only and filled by the country picker.
        /// </summary>
        private void AplicarMascaraMaiuscula()
        {
            TextBox[] campos =
            {
                txtEndereco, txtComplemento, txtCidade, txtEstado, txtDistrito, txtCodigoPostal, txtObservacao
            };
            for (int i = 0; i < campos.Length; i++)
            {
                if (campos[i] != null) campos[i].CharacterCasing = CharacterCasing.Upper;
            }
        }

        /// <summary>
        /// Opens the country list as a modal child with its action buttons hidden and takes the id
        /// and name of the row the user picks there.
        /// </summary>
        private void btnPais_Click(object sender, EventArgs e)
        {
            frmPais f = new frmPais()
            {
                ChildFormOpacity = 0.90,
                PanelEditVisible = false,
                PanelToolStripVisible = true,
                OcultarBotoesAcao = true
            };
            frmPais.ClientSelectedEventHandler handler = (s, ev) =>
            {
                int idLong;
                // A non-numeric id leaves the previous _idPais in place while the name box still
                // shows the new name.
                if (int.TryParse(ev.ClientId, out idLong)) _idPais = idLong;
                txtPais.Text = ev.ClientName;
            };
            // Subscribed just for the modal session; ShowDialog blocks until the picker closes,
            // after which the handler is removed so the picker instance holds no reference back.
            f.ClientSelected += handler;
            f.ShowDialog(this);
            f.ClientSelected -= handler;
        }

        private static bool EhLinhaPublicaDoSistema(int idEmpresaDaLinha)
        {
            return false;
        }

        /// <summary>
        /// Define se o usuario esta autorizado a acessar o formulario fornecedorEndereco (matriz de roles posicao 40).
        /// </summary>
        private static bool UsuarioAcessaModuloDoFormulario()
        {
            // Returns false instead of throwing when the role matrix is missing, has fewer than 41
            // rows or has no columns, so an incomplete login state denies access.
            if (gv.GlobalVariables.g_MatrizRole == null
                || _posicaoMatrizParteSistemaFornecedorEndereco >= gv.GlobalVariables.g_MatrizRole.GetLength(0)
                || gv.GlobalVariables.g_MatrizRole.GetLength(1) < 1)
            {
                return false;
            }

            return gv.GlobalVariables.g_MatrizRole[_posicaoMatrizParteSistemaFornecedorEndereco, 0] != 0;
        }

        /// <summary>
        /// Retranslates every visible text from keys built as prefix + control Name + suffix, for
        /// example "frmFornecedorEndereco_tsbSair_Text" or "frmFornecedorEndereco_Id_HeaderText",
        /// so renaming a control in the designer breaks its lookup key.
        /// </summary>
        private void Idioma_AtualizarTextos()
        {
            const string prefixoChave = "frmFornecedorEndereco_";

            ToolStripButton[] botoes =
            {
                tsbSair, tsbSalvarEnviar, tsbGuardar, tsbAdicinar, tsbAlterar, tsbExcluir,
                tsbExcluirPerm, tsbRecuperarExcluido, tsbAtualizar, tsbClearUpload, tsbSendUpload
            };
            foreach (ToolStripButton botao in botoes)
            {
                botao.Text = LANLENOR.Class.LanguageManager.T(prefixoChave + botao.Name + "_Text");
            }

            // Only these buttons get tooltips; the others keep whatever tooltip text they have.
            ToolStripButton[] botoesComDica =
            {
                tsbAlterar, tsbExcluir, tsbExcluirPerm, tsbRecuperarExcluido, tsbAtualizar, tsbClearUpload, tsbAdicinar
            };
            foreach (ToolStripButton botao in botoesComDica)
            {
                botao.ToolTipText = LANLENOR.Class.LanguageManager.T(prefixoChave + botao.Name + "_ToolTipText");
            }

            DataGridViewColumn[] colunas = { Id, Tipo, Endereco, Cidade, Estado, Pais, CodigoPostal, Principal };
            foreach (DataGridViewColumn coluna in colunas)
            {
                coluna.HeaderText = LANLENOR.Class.LanguageManager.T(prefixoChave + coluna.Name + "_HeaderText");
            }

            Control[] rotulos =
            {
                lblBuscarFornecedorEndereco, lblTipo, chkPrincipal, lblId, lblEndereco, lblComplemento,
                lblCidade, lblEstado, lblDistrito, lblCodigoPostal, lblPais, lblObservacao
            };
            foreach (Control rotulo in rotulos)
            {
                rotulo.Text = LANLENOR.Class.LanguageManager.T(prefixoChave + rotulo.Name + "_Text");
            }

            // The title carries the supplier label after a dash when one was passed to the
            // constructor.
            this.Text = LANLENOR.Class.LanguageManager.T("frmFornecedorEndereco_Form_Text")
                + (string.IsNullOrEmpty(_rotuloFornecedor) ? "" : "  —  " + _rotuloFornecedor);
            // Combos are rebuilt here so their labels follow the language while PopularComboSlug
            // keeps the selected slug.
            PopularTodosOsCombos();
            LANLENOR.Class.complexClass.reemitirTotalResultadoIdioma(tslTotalResultado);
            // Reloading repaints the cells in the new language; it is skipped before the handle
            // exists or after disposal, because the load path touches the grid and posts work to
            // it.
            if (this.IsHandleCreated && !this.IsDisposed)
            {
                cargar(txtBuscarFornecedorEndereco.Text.Trim());
            }
        }


        private string _debounceUltimoTexto = string.Empty;
        /// <summary>
        /// When false, double-clicking a row neither raises ClientSelected nor closes the form.
        /// </summary>
        public bool ExecuteCellDoubleClick { get; set; } = true;

        /// <summary>
        /// Set by the caller before showing the form; the load handler applies the opacity and the
        /// two panel visibilities only when ChildFormOpacity is greater than 0.
        /// </summary>
        public double ChildFormOpacity { get; set; }
        public bool PanelEditVisible { get; set; }
        public bool PanelToolStripVisible { get; set; }
        /// <summary>
        /// When true, every ToolStripButton is removed from the toolbar at the end of loading,
        /// which suits use as a pure selection list.
        /// </summary>
        public bool OcultarBotoesAcao { get; set; }

        public event ClientSelectedEventHandler ClientSelected;

        public class ClientSelectedEventArgs : EventArgs
        {
            public string ClientName { get; set; }
            public string ClientId { get; set; }
        }

        public delegate void ClientSelectedEventHandler(object sender, ClientSelectedEventArgs e);
        /// <summary>
        /// Row height applied to the row template before loading and in the synchronous fill loop.
        /// </summary>
        public static int ROW_HEIGTH = 20;

        /// <summary>
        /// Virtual mode is turned off only if ConfigurarVirtualModeSeAtivo fails, and the
        /// row-adding paths then write straight into the grid.
        /// </summary>
        private bool _virtualModoAtivo = true;
        /// <summary>
        /// When both this and virtual mode are set, cargar hands off to the paged background
        /// loader.
        /// </summary>
        private bool _modoAssincrono = true;
        /// <summary>
        /// Keeps the CellValueNeeded, RowPrePaint and FormClosed handlers from being attached
        /// twice.
        /// </summary>
        private bool _virtualModoEventosRegistrados = false;

        // Cache grid fornecedorEndereco
        private List<object[]> _cacheLinhasGrid;
        /// <summary>
        /// Parallel to _cacheLinhasGrid: entry i is the back color for grid row i, with Color.Empty
        /// meaning keep the default style. All four cache lists are appended together and cleared
        /// together, so their counts match the grid's RowCount.
        /// </summary>
        private List<System.Drawing.Color> _cacheCoresLinhas;
        private List<int> _cacheIdsFornecedorEnderecos;
        private List<bool> _cacheLinhaPublica;
        /// <summary>
        /// Rows requested per query; a page returning fewer than this ends the paging loop.
        /// </summary>
        private const int _pageSizeVirtual = 200;
        /// <summary>
        /// Guards the generation counter, the in-progress flag, the closed flag and the pending
        /// filter, which the UI thread and the worker both read and write.
        /// </summary>
        private readonly object _lockCargaVirtual = new object();
        /// <summary>
        /// Incremented for every async load request; the worker and each posted UI update compare
        /// their own generation against it and drop their work when a newer request has arrived.
        /// </summary>
        private int _geracaoCargaVirtual = 0;
        /// <summary>
        /// True while a worker task is running, so new requests only update the pending filter and
        /// generation instead of starting a second worker.
        /// </summary>
        private bool _cargaVirtualEmAndamento = false;
        /// <summary>
        /// Set by FormClosed; after that the worker stops at its next check and queued UI updates
        /// do nothing.
        /// </summary>
        private bool _formEncerradoVirtual = false;
        /// <summary>
        /// Filter of the latest request; the worker reads it at the start of each pass, so it
        /// always loads the most recent search text.
        /// </summary>
        private string _filtroPendenteVirtual = "";

        /// <summary>
        /// Separate data access instance used only by the background worker, so its queries never
        /// share the instance the UI thread uses for CRUD and lookups.
        /// </summary>
        private classTblFornecedorEnderecoCad mclassTblFornecedorEnderecoAsync;

        // Posicoes canonicas da Matriz_Role.
        private const int _posicaoMatrizParteSistemaCliente = 2;
        /// <summary>
        /// Row of this screen in g_MatrizRole, used for the module access check, the CRUD button
        /// lookups and row visibility.
        /// </summary>
        private const int _posicaoMatrizParteSistemaFornecedorEndereco = 40;

        /// <summary>
        /// Button visibility keyed only by access-area id: the other arguments are not part of the
        /// key, so every caller must pass the same form position and columns, as dgvDatos_CellClick
        /// does.
        /// </summary>
        private readonly Dictionary<int, LANLENOR.GetSetManagement.GetSetGlobal> _cacheVisibilidadeCRUDPorArea = new Dictionary<int, LANLENOR.GetSetManagement.GetSetGlobal>();

        // Cache do ranking area_acesso (id_area_acesso -> posicao local na Matriz_RolePermissaoPosto)
        // Populado uma vez na abertura do form, reusado em todo o grid loop.
        private Dictionary<int, int> _rankingAreaAcesso;
        /// <summary>
        /// Builds the designer controls first, because the selection color and the double-click
        /// handler are applied to the grid they create.
        /// </summary>
        public frmFornecedorEndereco()
        {
            InitializeComponent();
            LANLENOR.Class.complexClass.aplicarCorSelecaoLinhaDataGrid(dgvDatos);
            dgvDatos.CellDoubleClick += dgvDatos_CellDoubleClick;
            mclassTblFornecedorEndereco = new classTblFornecedorEnderecoCad();
            mclassTblFornecedorEnderecoAsync = new classTblFornecedorEnderecoCad();
            elementList = new GetSetGlobal();
            mGetSetGlobal = new List<GetSetGlobal>();
        }
        private void Txt_frmFornecedorEndereco_Descricao_TextChanged(object sender, EventArgs e)
        {
            txtEndereco.Text = txtEndereco.Text.ToUpper();
            txtEndereco.SelectionStart = txtEndereco.Text.Length;
        }
        private void TxtFrmFornecedorEnderecoUnidade_TextChanged(object sender, EventArgs e)
        {
            txtCidade.Text = txtCidade.Text.ToUpper();
            txtCidade.SelectionStart = txtCidade.Text.Length;
        }
        /// <summary>
        /// Set to true after a successful add, change, delete or restore, so the opener can tell
        /// whether to refresh its own data.
        /// </summary>
        public bool HouveAlteracao { get; private set; }
        /// <summary>
        /// Chains to the parameterless constructor first so both data classes exist before they
        /// receive the owning supplier id; an id of 0 or less makes GuardDeAbertura close the form
        /// on load.
        /// </summary>
        public frmFornecedorEndereco(int idFornecedor, string rotuloFornecedor) : this()
        {
            _idFornecedor = idFornecedor;
            _rotuloFornecedor = rotuloFornecedor ?? string.Empty;
            if (mclassTblFornecedorEndereco != null) mclassTblFornecedorEndereco._idFornecedorDono = idFornecedor;
            if (mclassTblFornecedorEnderecoAsync != null) mclassTblFornecedorEnderecoAsync._idFornecedorDono = idFornecedor;
        }

        /// <summary>
        /// Blocks the screen when no supplier was given or the user lacks module access. Close is
        /// posted with BeginInvoke so it runs after the Load handler returns rather than inside it,
        /// and the caller stops loading when this returns false.
        /// </summary>
        private bool GuardDeAbertura()
        {
            if (_idFornecedor <= 0)
            {
                MessageBox.Show(LANLENOR.Class.LanguageManager.T("frmFornecedor_msg_selecione_fornecedor"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                BeginInvoke((Action)Close);
                return false;
            }
            if (!UsuarioAcessaModuloDoFormulario())
            {
                MessageBox.Show(LANLENOR.Class.LanguageManager.T("frmFornecedorEndereco_msg_sem_permissao"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                BeginInvoke((Action)Close);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Setup order matters: buttons, grid buffering, virtual mode and progress indicators are
        /// prepared before the guard, and the grid is filled only after the guard passes. As an
        /// async void handler it returns to OnLoad at the await, so AplicarIdioma can start another
        /// load while cargarAsync is still fetching the ranking.
        /// </summary>
        private async void frmFornecedorEndereco_Load(object sender, EventArgs e)
        {
            cargarBotao();
            AplicarOtimizacoesVisuaisDgv();
            ConfigurarVirtualModeSeAtivo();
            InicializarIndicadoresProgressoGrid();
            InicializarDebounceBusca();
            if (!GuardDeAbertura()) return;
            this.Text = LANLENOR.Class.LanguageManager.T("frmFornecedorEndereco_Form_Text")
                + (string.IsNullOrEmpty(_rotuloFornecedor) ? "" : "  —  " + _rotuloFornecedor);
            PopularTodosOsCombos();
            AplicarMascaraMaiuscula();
            await cargarAsync();
            // Panel and opacity settings apply only when the caller set a positive
            // ChildFormOpacity; otherwise the designer values stay.
            if (ChildFormOpacity > 0)
            {
                this.Opacity = ChildFormOpacity;
                pnlEdicaoFornecedorEndereco.Visible = PanelEditVisible;
                pnl_toolStrip.Visible = PanelToolStripVisible;
            }
            AplicarOcultacaoDeBotoesAcao();
        }

        /// <summary>
        /// Walks the toolbar backwards because RemoveAt shifts later items down; going forwards
        /// would skip the item after each removed button. Only buttons are removed, so the progress
        /// bar, labels and separators stay.
        /// </summary>
        private void AplicarOcultacaoDeBotoesAcao()
        {
            if (!OcultarBotoesAcao) return;
            for (int i = toolStrip1.Items.Count - 1; i >= 0; i--)
            {
                if (toolStrip1.Items[i] is ToolStripButton) toolStrip1.Items.RemoveAt(i);
            }
        }

        /// <summary>
        /// Aplica otimizacoes visuais ao DataGridView: ativa DoubleBuffered (menos flicker)
        /// e configura altura inicial de linha. Executado no Form_Load antes de cargarAsync.
        /// </summary>
        private void AplicarOtimizacoesVisuaisDgv()
        {
            try
            {
                if (dgvDatos == null) return;
                // DataGridView.DoubleBuffered e propriedade protected no .NET Framework 4.7.2.
                try
                {
                    // DoubleBuffered is protected, so it is set through reflection; any failure is
                    // swallowed and the grid simply paints without double buffering.
                    var propDoubleBuffered = typeof(DataGridView).GetProperty("DoubleBuffered", BindingFlags.NonPublic | BindingFlags.Instance);
                    if (propDoubleBuffered != null) propDoubleBuffered.SetValue(dgvDatos, true, null);
                }
                catch { }
                try { dgvDatos.RowTemplate.Height = ROW_HEIGTH; } catch { }
            }
            catch { }
        }

        /// <summary>
        /// Reads the access-area ranking on a thread pool thread so the query does not block the
        /// UI, then calls cargar back on the UI thread after the await. A null ranking becomes an
        /// empty dictionary, after which lookups fall back to ObterPosicaoRanking.
        /// </summary>
        private async System.Threading.Tasks.Task cargarAsync(string filtro = "")
        {
            Dictionary<int, int> ranking = null;
            await System.Threading.Tasks.Task.Run(() => { ranking = CarregarRankingAreaAcesso(); });
            _rankingAreaAcesso = ranking ?? new Dictionary<int, int>();
            cargar(filtro);
        }
        /// <summary>
        /// Reports the clicked row to ClientSelected subscribers, using column 0 (Id) as the id and
        /// column 1 (Tipo) as the name, then closes the form. Header clicks, with RowIndex -1, are
        /// ignored.
        /// </summary>
        private void dgvDatos_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (!ExecuteCellDoubleClick) return;
            if (e.RowIndex >= 0)
            {
                string nameClient = dgvDatos.Rows[e.RowIndex].Cells[1].Value.ToString();
                string idClient = dgvDatos.Rows[e.RowIndex].Cells[0].Value.ToString();
                OnClientSelected(new ClientSelectedEventArgs { ClientName = nameClient, ClientId = idClient });
                this.Close();
            }
        }
        protected virtual void OnClientSelected(ClientSelectedEventArgs e)
        {
            ClientSelected?.Invoke(this, e);
        }
        /// <summary>
        /// Sets the initial visibility of the five CRUD buttons from
        /// getVisibilidadeBotoesCRUDSistema for form position 40, reading column 1 of both the
        /// system and posting matrices and using the logged-in user's access area; row clicks later
        /// recompute it per row area.
        /// </summary>
        private void cargarBotao()
        {
            var complexClassInstance = new complexClass();
            int posicaoFormularioMatrizParteSistema = _posicaoMatrizParteSistemaFornecedorEndereco;
            int numeroColunaLeituraPermissaoSistema = 1;
            int numeroColunaLeituraPostoAcesso = 1;
            int idAreaAcesso = gv.GlobalVariables.g_IdAreaAcesso;
            bool visibilidadeTSBAdicinar = complexClassInstance.getVisibilidadeBotoesCRUDSistema(posicaoFormularioMatrizParteSistema, numeroColunaLeituraPermissaoSistema, numeroColunaLeituraPostoAcesso, idAreaAcesso).visibilidadeTSBbAdicinar;
            bool visibilidadeTSBAlterar = complexClassInstance.getVisibilidadeBotoesCRUDSistema(posicaoFormularioMatrizParteSistema,numeroColunaLeituraPermissaoSistema,numeroColunaLeituraPostoAcesso, idAreaAcesso).visibilidadeTSBAlterar;
            bool visibilidadeTSBExcluir = complexClassInstance.getVisibilidadeBotoesCRUDSistema(posicaoFormularioMatrizParteSistema,numeroColunaLeituraPermissaoSistema,numeroColunaLeituraPostoAcesso, idAreaAcesso).visibilidadeTSBExcluir;
            bool visibilidadeTSBExcluirPerm = complexClassInstance.getVisibilidadeBotoesCRUDSistema(posicaoFormularioMatrizParteSistema,numeroColunaLeituraPermissaoSistema,numeroColunaLeituraPostoAcesso, idAreaAcesso).visibilidadeTSBExcluirPerm;
            tsbAdicinar.Visible = complexClassInstance.getVisibilidadeBotoesCRUDSistema(posicaoFormularioMatrizParteSistema, numeroColunaLeituraPermissaoSistema, numeroColunaLeituraPostoAcesso, idAreaAcesso).visibilidadeTSBbAdicinar;
            tsbAlterar.Visible = complexClassInstance.getVisibilidadeBotoesCRUDSistema(posicaoFormularioMatrizParteSistema, numeroColunaLeituraPermissaoSistema, numeroColunaLeituraPostoAcesso, idAreaAcesso).visibilidadeTSBAlterar;
            tsbExcluir.Visible = complexClassInstance.getVisibilidadeBotoesCRUDSistema(posicaoFormularioMatrizParteSistema, numeroColunaLeituraPermissaoSistema, numeroColunaLeituraPostoAcesso, idAreaAcesso).visibilidadeTSBExcluir;
            tsbExcluirPerm.Visible = complexClassInstance.getVisibilidadeBotoesCRUDSistema(posicaoFormularioMatrizParteSistema, numeroColunaLeituraPermissaoSistema, numeroColunaLeituraPostoAcesso, idAreaAcesso).visibilidadeTSBExcluirPerm;
            tsbRecuperarExcluido.Visible = complexClassInstance.getVisibilidadeBotoesCRUDSistema(posicaoFormularioMatrizParteSistema, numeroColunaLeituraPermissaoSistema, numeroColunaLeituraPostoAcesso, idAreaAcesso).visibilidadeTSBRecuperarExcluido;
        }

        /// <summary>
        /// Maps each access-area id of the logged-in company to its zero-based position in id
        /// order. Example: ids 3, 7 and 12 give 3→0, 7→1, 12→2, and a repeated id keeps its first
        /// position. Only database errors are caught, and a failure part-way returns whatever was
        /// read so far.
        /// </summary>
        private Dictionary<int, int> CarregarRankingAreaAcesso()
        {
            var ranking = new Dictionary<int, int>();
            var bd = new ConexionNpgsqlPostgreSQL();
            try
            {
                using (var cmd = new NpgsqlCommand("SELECT id_area_acesso FROM area_acesso WHERE aa_fk_id_company = @idEmpresa ORDER BY id_area_acesso", bd.getConexionPostgreSQL()))
                {
                    cmd.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.g_LoginPasswordIdEmpresa);
                    using (var reader = cmd.ExecuteReader())
                    {
                        int posicao = 0;
                        while (reader.Read())
                        {
                            int idAreaAcesso = reader.GetInt32(reader.GetOrdinal("id_area_acesso"));
                            if (!ranking.ContainsKey(idAreaAcesso)) ranking[idAreaAcesso] = posicao;
                            posicao++;
                        }
                    }
                }
            }
            catch (NpgsqlException ex)
            {
                Console.WriteLine("Erro ao carregar ranking area_acesso: " + ex.Message);
            }
            finally
            {
                // The connection is closed in finally so a failed query does not leave it open.
                bd.closeConexionPostgreSQL();
            }
            return ranking;
        }

        /// <summary>
        /// Entry point for every reload. With virtual and async mode on it delegates to
        /// cargarVirtualFornecedorEndereco; otherwise it queries all rows at once and keeps only
        /// those for which getVisibilidadeLinhaDataGrid returns 1, filling either the cache or the
        /// grid directly.
        /// </summary>
        private void cargar(string filtro = "")
        {
            if (_virtualModoAtivo && _modoAssincrono)
            {
                cargarVirtualFornecedorEndereco(filtro);
                return;
            }
            int fenExcluir = 0;
            int fenAtivo = 0, visibilidadeLinha = 0, numeroLinhaGrid = 0;
            dgvDatos.Rows.Clear();
            dgvDatos.Refresh();
            mGetSetGlobal.Clear();
            PrepararCacheGridFornecedorEnderecoSeAtivo();
            mGetSetGlobal = mclassTblFornecedorEndereco.consultaGetSetGlobal(filtro);
            var complexClassInstance = new complexClass();
            for (int i = 0; i < mGetSetGlobal.Count(); i++)
            {
                dgvDatos.RowTemplate.Height = ROW_HEIGTH;
                int fkIdAreaAcesso = mGetSetGlobal[i].id_area_acesso;
                int numeroColunaPermissaoPostoLocal;
                // The ranking loaded at opening is tried first; an area missing from it is
                // resolved through ObterPosicaoRanking.
                if (_rankingAreaAcesso == null || !_rankingAreaAcesso.TryGetValue(fkIdAreaAcesso, out numeroColunaPermissaoPostoLocal))
                {
                    numeroColunaPermissaoPostoLocal = complexClassInstance.ObterPosicaoRanking(fkIdAreaAcesso);
                }
                GetSetGlobal el_frmFornecedorEndereco = mGetSetGlobal[i];
                fenExcluir = mGetSetGlobal[i].fen_excluir;
                fenAtivo = mGetSetGlobal[i].fen_ativo;
                // The count of rows already in the grid is passed to the visibility check; in
                // virtual mode rows go to the cache, so this count stays 0 until
                // AplicarCacheNoGridSeAtivo sets RowCount.
                numeroLinhaGrid = dgvDatos.Rows.Count;
                visibilidadeLinha = complexClassInstance.getVisibilidadeLinhaDataGrid(i, numeroColunaPermissaoPostoLocal, fenExcluir, fenAtivo, numeroLinhaGrid).visibilidadeLinhaDataGrid;
                if (visibilidadeLinha == 1)
                {
                    if (_virtualModoAtivo)
                    {
                        AdicionarLinhaAoCacheFornecedorEndereco(el_frmFornecedorEndereco, ObterCorLinhaFornecedorEndereco(el_frmFornecedorEndereco));
                    }
                    else
                    {
                        mclassTblFornecedorEndereco.AdicionarLinhaAoDataGridView(dgvDatos, el_frmFornecedorEndereco);
                    }
                }
            }
            // In virtual mode the grid only learns the row count here, after the whole cache is
            // built.
            AplicarCacheNoGridSeAtivo();
        }

        #region [DEBOUNCE BUSCA]

        private void txtBuscarFornecedorEndereco_TextChangedComDebounce(object sender, EventArgs e)
        {
            if (_debounceBuscaTimer == null)
            {
                cargar(txtBuscarFornecedorEndereco.Text.Trim());
                return;
            }
            _debounceUltimoTexto = txtBuscarFornecedorEndereco.Text.Trim();
            _debounceBuscaTimer.Stop();
            _debounceBuscaTimer.Start();
        }

        /// <summary>
        /// Creates the 300 ms timer once; repeated calls keep the existing timer.
        /// </summary>
        private void InicializarDebounceBusca()
        {
            if (_debounceBuscaTimer != null) return;
            _debounceBuscaTimer = new Timer();
            _debounceBuscaTimer.Interval = DEBOUNCE_BUSCA_INTERVALO_MS;
            _debounceBuscaTimer.Tick += DebounceBuscaTimer_Tick;
        }

        /// <summary>
        /// Stops the timer first so one burst of typing produces a single reload, and skips it when
        /// the form is gone.
        /// </summary>
        private void DebounceBuscaTimer_Tick(object sender, EventArgs e)
        {
            _debounceBuscaTimer.Stop();
            if (!this.IsHandleCreated || this.IsDisposed) return;
            cargar(_debounceUltimoTexto);
        }

        #endregion

        // Cache de visibilidade CRUD por area de acesso.
        private GetSetGlobal GetVisibilidadeBotoesCRUDComCacheLocal(int posicaoIDFomularioMatrizParteSistema, int posicaoColunaLeituraPermissaoSistema, int posicaoColunaLeituraPostoAcesso, int idAreaAcesso)
        {
            if (_cacheVisibilidadeCRUDPorArea.TryGetValue(idAreaAcesso, out var visibilidadeCacheada))
            {
                return visibilidadeCacheada;
            }

            // Se a area nao estiver no ranking carregado na abertura, resolve a posicao pelo complexClass.
            int posicaoAreaAcessoLocal;
            if (_rankingAreaAcesso == null || !_rankingAreaAcesso.TryGetValue(idAreaAcesso, out posicaoAreaAcessoLocal))
            {
                posicaoAreaAcessoLocal = new complexClass().ObterPosicaoRanking(idAreaAcesso);
            }

            if (gv.GlobalVariables.g_MatrizRolePermissaoPosto == null
                || gv.GlobalVariables.g_MatrizRole == null
                || posicaoAreaAcessoLocal < 0
                || posicaoAreaAcessoLocal >= gv.GlobalVariables.g_MatrizRolePermissaoPosto.GetLength(0)
                || posicaoColunaLeituraPostoAcesso < 0
                || posicaoColunaLeituraPostoAcesso >= gv.GlobalVariables.g_MatrizRolePermissaoPosto.GetLength(1)
                || posicaoIDFomularioMatrizParteSistema < 0
                || posicaoIDFomularioMatrizParteSistema >= gv.GlobalVariables.g_MatrizRole.GetLength(0)
                || posicaoColunaLeituraPermissaoSistema < 0
                || posicaoColunaLeituraPermissaoSistema >= gv.GlobalVariables.g_MatrizRole.GetLength(1))
            {
                return new GetSetGlobal { visibilidadeTSBbAdicinar = false, visibilidadeTSBAlterar = false, visibilidadeTSBExcluir = false, visibilidadeTSBExcluirPerm = false, visibilidadeTSBRecuperarExcluido = false };
            }

            // Flag geral do módulo no usuário
            int permissaoSistemaGeral = gv.GlobalVariables.g_MatrizRole[posicaoIDFomularioMatrizParteSistema, posicaoColunaLeituraPermissaoSistema];

            bool visibilidadeTSBbAdicinar = false;
            bool visibilidadeTSBAlterar = false;
            bool visibilidadeTSBExcluir = false;
            bool visibilidadeTSBExcluirPerm = false;
            bool visibilidadeTSBRecuperarExcluido = false;

            if (permissaoSistemaGeral != 0)
            {
                int permissaoMatrizParteSistemaSuperior = 0;
                // Columns 2 to 5 map to add, change, delete and permanent delete in both matrices.
                // Example: role[40,3]=1 and posto[area,3]=0 hide Alterar. Iterations 6 and 7
                // assign no button.
                for (int i = 2; i < 8; i++)
                {
                    int permissaoPostoBoolean = gv.GlobalVariables.g_MatrizRolePermissaoPosto[posicaoAreaAcessoLocal, i];
                    if (i < 6)
                    {
                        permissaoMatrizParteSistemaSuperior = gv.GlobalVariables.g_MatrizRole[posicaoIDFomularioMatrizParteSistema, i];
                    }
                    bool permissaoBotaoHabilitado = (permissaoPostoBoolean != 0) && (permissaoMatrizParteSistemaSuperior != 0);
                    if (i == 2) visibilidadeTSBbAdicinar = permissaoBotaoHabilitado;
                    else if (i == 3) visibilidadeTSBAlterar = permissaoBotaoHabilitado;
                    else if (i == 4) visibilidadeTSBExcluir = permissaoBotaoHabilitado;
                    else if (i == 5) visibilidadeTSBExcluirPerm = permissaoBotaoHabilitado;
                }
                // Restore needs role column 6 and posting column 8, and is evaluated only when
                // both matrices are wide enough; otherwise it stays hidden.
                if (gv.GlobalVariables.g_MatrizRole.GetLength(1) > 6 && gv.GlobalVariables.g_MatrizRolePermissaoPosto.GetLength(1) > 8)
                {
                    int permRestSup = gv.GlobalVariables.g_MatrizRole[posicaoIDFomularioMatrizParteSistema, 6];
                    visibilidadeTSBRecuperarExcluido = (gv.GlobalVariables.g_MatrizRolePermissaoPosto[posicaoAreaAcessoLocal, 8] != 0) && (permRestSup != 0);
                }
            }
            var visibilidadeCacheadaResultado = new GetSetGlobal { visibilidadeTSBbAdicinar = visibilidadeTSBbAdicinar, visibilidadeTSBAlterar = visibilidadeTSBAlterar, visibilidadeTSBExcluir = visibilidadeTSBExcluir, visibilidadeTSBExcluirPerm = visibilidadeTSBExcluirPerm, visibilidadeTSBRecuperarExcluido = visibilidadeTSBRecuperarExcluido };
            _cacheVisibilidadeCRUDPorArea[idAreaAcesso] = visibilidadeCacheadaResultado;
            return visibilidadeCacheadaResultado;
        }

        /// <summary>
        /// Switches the grid to virtual mode, where cells are read from the cache on demand. Any
        /// failure turns virtual mode off so loading falls back to adding real rows.
        /// </summary>
        private void ConfigurarVirtualModeSeAtivo()
        {
            if (!_virtualModoAtivo) return;
            if (_virtualModoEventosRegistrados) return;

            try
            {
                _cacheLinhasGrid = new List<object[]>();
                _cacheCoresLinhas = new List<System.Drawing.Color>();
                _cacheIdsFornecedorEnderecos = new List<int>();
                _cacheLinhaPublica = new List<bool>();
                dgvDatos.VirtualMode = true;
                dgvDatos.CellValueNeeded += DgvDatos_CellValueNeeded;
                dgvDatos.RowPrePaint += DgvDatos_RowPrePaint;
                // FormClosed marks the form as closed so the worker and queued UI updates stop
                // touching disposed controls.
                this.FormClosed += frmFornecedorEndereco_FormClosedVirtual;
                _virtualModoEventosRegistrados = true;
            }
            catch
            {
                _virtualModoAtivo = false;
            }
        }

        /// <summary>
        /// Empties all four parallel caches together and sets RowCount to 0, so the grid never asks
        /// for an index the cache no longer has.
        /// </summary>
        private void PrepararCacheGridFornecedorEnderecoSeAtivo()
        {
            if (!_virtualModoAtivo) return;
            if (_cacheLinhasGrid == null) _cacheLinhasGrid = new List<object[]>();
            if (_cacheCoresLinhas == null) _cacheCoresLinhas = new List<System.Drawing.Color>();
            if (_cacheIdsFornecedorEnderecos == null) _cacheIdsFornecedorEnderecos = new List<int>();
            if (_cacheLinhaPublica == null) _cacheLinhaPublica = new List<bool>();
            _cacheLinhasGrid.Clear();
            _cacheCoresLinhas.Clear();
            _cacheIdsFornecedorEnderecos.Clear();
            _cacheLinhaPublica.Clear();
            if (dgvDatos.VirtualMode) dgvDatos.RowCount = 0;
        }

        /// <summary>
        /// Appends one row to the four parallel caches. The eleven slots follow the grid's column
        /// order, Id through lp_fk_id_grupo_acesso, because CellValueNeeded reads slot
        /// e.ColumnIndex directly. Principal is shown as "1" or blank.
        /// </summary>
        private void AdicionarLinhaAoCacheFornecedorEndereco(GetSetGlobal item, System.Drawing.Color cor)
        {
            if (!_virtualModoAtivo) return;
            if (item == null) return;
            object[] row = new object[11];
            row[0] = item.id_fornecedor_endereco;
            row[1] = item.fen_tipo;
            row[2] = item.fen_endereco;
            row[3] = item.fen_cidade;
            row[4] = item.fen_estado;
            row[5] = item.fen_pais_nome;
            row[6] = item.fen_codigo_postal;
            row[7] = item.fen_principal == 1 ? "1" : "";
            row[8] = item.lp_fk_id_area_acesso;
            row[9] = item.lp_fk_id_posto_acesso;
            row[10] = item.lp_fk_id_grupo_acesso;
            _cacheLinhasGrid.Add(row);
            _cacheCoresLinhas.Add(cor);
            _cacheIdsFornecedorEnderecos.Add(item.id_fornecedor_endereco);
            _cacheLinhaPublica.Add(EhLinhaPublicaDoSistema(item.fen_fk_id_empresa));
        }

        /// <summary>
        /// Publishes the cache size as RowCount and repaints; errors while doing so are swallowed.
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
            catch
            {
            }
        }

        /// <summary>
        /// Serves each visible cell from the cache; indices outside the cache or the row array
        /// leave the value empty instead of throwing.
        /// </summary>
        private void DgvDatos_CellValueNeeded(object sender, DataGridViewCellValueEventArgs e)
        {
            if (!_virtualModoAtivo) return;
            if (_cacheLinhasGrid == null) return;
            if (e.RowIndex < 0 || e.RowIndex >= _cacheLinhasGrid.Count) return;
            object[] row = _cacheLinhasGrid[e.RowIndex];
            if (e.ColumnIndex < 0 || e.ColumnIndex >= row.Length) return;
            e.Value = row[e.ColumnIndex];
        }

        /// <summary>
        /// Deleted rows (fen_excluir 1) get the red tint even when also inactive, inactive rows get
        /// yellow, and all others Color.Empty, meaning no override.
        /// </summary>
        private System.Drawing.Color ObterCorLinhaFornecedorEndereco(GetSetGlobal item)
        {
            if (item.fen_excluir == 1) return System.Drawing.ColorTranslator.FromHtml("#FFB4B4");
            if (item.fen_ativo == 0) return System.Drawing.Color.Yellow;
            return System.Drawing.Color.Empty;
        }

        /// <summary>
        /// Colors are applied only while a row is being painted; an Empty color leaves that row's
        /// style as it is.
        /// </summary>
        private void DgvDatos_RowPrePaint(object sender, DataGridViewRowPrePaintEventArgs e)
        {
            if (!_virtualModoAtivo) return;
            if (_cacheCoresLinhas == null) return;
            if (e.RowIndex < 0 || e.RowIndex >= _cacheCoresLinhas.Count) return;
            System.Drawing.Color cor = _cacheCoresLinhas[e.RowIndex];
            if (cor == System.Drawing.Color.Empty) return;
            dgvDatos.Rows[e.RowIndex].DefaultCellStyle.BackColor = cor;
        }

        /// <summary>
        /// Shows the progress bar and label at 0% and the total as 0 before the first load.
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
        /// Starts an async load on the UI thread: the caches are emptied at once so stale rows
        /// disappear, then the request is recorded under the lock. Before the grid handle exists,
        /// BeginInvoke cannot be used, so the paged load runs synchronously instead.
        /// </summary>
        private void cargarVirtualFornecedorEndereco(string filtro)
        {
            PrepararCacheGridFornecedorEnderecoSeAtivo();
            dgvDatos.Refresh();
            mGetSetGlobal.Clear();
            toolStripProgressBar.Value = 0;
            toolStripLabel.Text = "0%";
            tslTotalResultado.Text = LANLENOR.Class.LanguageManager.T("comum_total_prefijo") + "0";

            if (!dgvDatos.IsHandleCreated)
            {
                cargarVirtualPaginado(filtro);
                return;
            }

            bool dispararWorker = false;
            lock (_lockCargaVirtual)
            {
                if (_formEncerradoVirtual) return;
                // Bumping the generation invalidates whatever the running worker is doing; it
                // notices at its next page or UI callback.
                _geracaoCargaVirtual++;
                _filtroPendenteVirtual = filtro;
                if (!_cargaVirtualEmAndamento)
                {
                    _cargaVirtualEmAndamento = true;
                    dispararWorker = true;
                }
            }

            // The task is started outside the lock; when a worker is already running, it picks up
            // the new filter on its next pass instead.
            if (dispararWorker)
            {
                System.Threading.Tasks.Task.Run(ExecutarCargaVirtualWorker);
            }
        }

        /// <summary>
        /// Synchronous twin of ProcessarCargaCompletaAssincrona, fetching pages of 200 until a page
        /// comes back short. Example: 450 matching rows take pages of 200, 200 and 50; with exactly
        /// 400, a third empty page ends the loop.
        /// </summary>
        private void cargarVirtualPaginado(string filtro)
        {
            Dictionary<int, int> rankingLocal = new Dictionary<int, int>();
            var complexClassInstance = new complexClass();
            int posicaoBanco = 0;
            int numeroLinhaGrid = 0;
            System.Collections.Generic.List<GetSetGlobal> pagina;
            do
            {
                pagina = mclassTblFornecedorEndereco.consultaGetSetGlobalPaginado(filtro, _pageSizeVirtual, posicaoBanco);
                if (pagina.Count == 0) break;
                for (int i = 0; i < pagina.Count; i++)
                {
                    GetSetGlobal item = pagina[i];
                    int posicaoBancoAtual = posicaoBanco + i;
                    int posicaoRankingLinha = ResolverRankingComCacheLocal(item.id_area_acesso, rankingLocal, complexClassInstance);
                    int visibilidadeLinha = complexClassInstance.getVisibilidadeLinhaDataGrid(posicaoBancoAtual, posicaoRankingLinha, item.fen_excluir, item.fen_ativo, numeroLinhaGrid, _posicaoMatrizParteSistemaFornecedorEndereco).visibilidadeLinhaDataGrid;
                    bool linhaPublicaMatrizTabela = EhLinhaPublicaDoSistema(item.fen_fk_id_empresa);
                    // A system-public row is shown whenever the user may open the module; any
                    // other row needs the visibility check to return 1.
                    bool linhaExibida = linhaPublicaMatrizTabela
                        ? UsuarioAcessaModuloDoFormulario()
                        : visibilidadeLinha == 1;
                    if (!linhaExibida) continue;
                    AdicionarLinhaAoCacheFornecedorEndereco(item, ObterCorLinhaFornecedorEndereco(item));
                    // Counts only the rows kept, so the visibility check sees the grid position
                    // the row will actually occupy.
                    numeroLinhaGrid++;
                }
                posicaoBanco += pagina.Count;
            } while (pagina.Count >= _pageSizeVirtual);
            AplicarCacheNoGridSeAtivo();
            toolStripProgressBar.Value = 100;
            toolStripLabel.Text = "100%";
            tslTotalResultado.Text = LANLENOR.Class.LanguageManager.T("comum_total_prefijo") + (_cacheLinhasGrid != null ? _cacheLinhasGrid.Count : 0).ToString();
        }

        /// <summary>
        /// Resolves an area's ranking position from a per-load dictionary, then from the ranking
        /// read at opening, then from ObterPosicaoRanking, storing the answer locally so each area
        /// is resolved at most once per load.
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
        /// Worker loop: takes the latest filter and generation under the lock, loads them, and
        /// stops only when no newer request arrived meanwhile. Example: a load for "a" is running
        /// when the user types "ab"; the "a" pages are dropped and the loop runs again with "ab".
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
                Console.WriteLine("Falha na carga assincrona do grid de fornecedorEnderecos: " + ex.Message);
                lock (_lockCargaVirtual)
                {
                    _cargaVirtualEmAndamento = false;
                }
            }
        }

        /// <summary>
        /// Runs on the worker thread: counts the matching rows for progress, then reads pages,
        /// filters each on the worker and posts the visible rows to the UI. Progress starts at 5%
        /// after the count and each page covers 90×rows/total percent; with 500 rows the second
        /// page moves from 41% through 48% to 77%.
        /// </summary>
        private void ProcessarCargaCompletaAssincrona(string filtro, int geracao)
        {
            Dictionary<int, int> rankingLocal = new Dictionary<int, int>();
            var complexClassInstance = new complexClass();

            int total = mclassTblFornecedorEnderecoAsync.consultaGetSetGlobalCount(filtro);
            AtualizarProgressoCargaVirtual(5, geracao);

            int posicaoBanco = 0;
            int numeroLinhaGrid = 0;
            System.Collections.Generic.List<GetSetGlobal> pagina;
            do
            {
                // Checked before each query, so a superseded or closed load stops within one page.
                lock (_lockCargaVirtual) { if (_formEncerradoVirtual || geracao != _geracaoCargaVirtual) return; }
                pagina = mclassTblFornecedorEnderecoAsync.consultaGetSetGlobalPaginado(filtro, _pageSizeVirtual, posicaoBanco);
                if (pagina == null || pagina.Count == 0) break;

                // Math.Max keeps a total of 0 from dividing by zero; the percentage is then
                // clamped in AtualizarProgressoCargaVirtual.
                double pInicio = 5 + (90.0 * posicaoBanco) / Math.Max(1, total);
                double pTamanhoPagina = (90.0 * pagina.Count) / Math.Max(1, total);
                AtualizarProgressoCargaVirtual((int)(pInicio + (pTamanhoPagina * 0.2)), geracao);

                var itensVisiveisPagina = new System.Collections.Generic.List<GetSetGlobal>(pagina.Count);
                for (int i = 0; i < pagina.Count; i++)
                {
                    GetSetGlobal item = pagina[i];
                    int posicaoBancoAtual = posicaoBanco + i;
                    int posicaoRankingLinha = ResolverRankingComCacheLocal(item.id_area_acesso, rankingLocal, complexClassInstance);
                    int visibilidadeLinha = complexClassInstance.getVisibilidadeLinhaDataGrid(posicaoBancoAtual, posicaoRankingLinha, item.fen_excluir, item.fen_ativo, numeroLinhaGrid, _posicaoMatrizParteSistemaFornecedorEndereco).visibilidadeLinhaDataGrid;
                    bool linhaPublicaMatrizTabela = EhLinhaPublicaDoSistema(item.fen_fk_id_empresa);
                    bool linhaExibida = linhaPublicaMatrizTabela
                        ? UsuarioAcessaModuloDoFormulario()
                        : visibilidadeLinha == 1;
                    if (!linhaExibida) continue;
                    itensVisiveisPagina.Add(item);
                    numeroLinhaGrid++;
                }

                AplicarPaginaVirtualNaUI(itensVisiveisPagina, geracao);

                AtualizarProgressoCargaVirtual((int)(pInicio + pTamanhoPagina), geracao);
                posicaoBanco += pagina.Count;
            } while (pagina.Count >= _pageSizeVirtual);

            AtualizarProgressoCargaVirtual(100, geracao);
        }

        /// <summary>
        /// Appends one filtered page to the caches on the UI thread, since the cache lists and the
        /// grid belong to it. The generation is checked again inside the callback because a newer
        /// load may have cleared the cache after this page was queued; only the newly added rows
        /// are invalidated.
        /// </summary>
        private void AplicarPaginaVirtualNaUI(System.Collections.Generic.List<GetSetGlobal> itensVisiveis, int geracao)
        {
            if (!dgvDatos.IsHandleCreated || dgvDatos.IsDisposed) return;
            try
            {
                dgvDatos.BeginInvoke((MethodInvoker)(() =>
                {
                    lock (_lockCargaVirtual) { if (_formEncerradoVirtual || geracao != _geracaoCargaVirtual) return; }
                    int linhaInicialNova = _cacheLinhasGrid.Count;
                    for (int i = 0; i < itensVisiveis.Count; i++)
                    {
                        AdicionarLinhaAoCacheFornecedorEndereco(itensVisiveis[i], ObterCorLinhaFornecedorEndereco(itensVisiveis[i]));
                    }
                    mGetSetGlobal.AddRange(itensVisiveis);
                    dgvDatos.RowCount = _cacheLinhasGrid.Count;
                    for (int r = linhaInicialNova; r < dgvDatos.RowCount; r++) dgvDatos.InvalidateRow(r);
                    tslTotalResultado.Text = LANLENOR.Class.LanguageManager.T("comum_total_prefijo") + _cacheLinhasGrid.Count.ToString();
                }));
            }
            catch (ObjectDisposedException ex) { Console.WriteLine("Apply de pagina virtual ignorado (objeto descartado): " + ex.Message); }
            catch (InvalidOperationException ex) { Console.WriteLine("Apply de pagina virtual ignorado (UI indisponivel): " + ex.Message); }
        }

        /// <summary>
        /// Clamps the percentage to 0–100 and posts it to the UI thread, where it is dropped if the
        /// load was superseded or the form closed.
        /// </summary>
        private void AtualizarProgressoCargaVirtual(int percentual, int geracao)
        {
            if (percentual < 0) percentual = 0;
            if (percentual > 100) percentual = 100;
            if (!this.IsHandleCreated || this.IsDisposed) return;
            try
            {
                this.BeginInvoke((MethodInvoker)(() =>
                {
                    lock (_lockCargaVirtual) { if (_formEncerradoVirtual || geracao != _geracaoCargaVirtual) return; }
                    if (toolStripProgressBar.Value != percentual) toolStripProgressBar.Value = percentual;
                    toolStripLabel.Text = percentual.ToString() + "%";
                }));
            }
            catch (ObjectDisposedException) { }
            catch (InvalidOperationException) { }
        }

        /// <summary>
        /// Only sets the flag; the worker and posted callbacks read it under the same lock and stop
        /// themselves.
        /// </summary>
        private void frmFornecedorEndereco_FormClosedVirtual(object sender, FormClosedEventArgs e)
        {
            lock (_lockCargaVirtual) { _formEncerradoVirtual = true; }
        }

        private void txtBuscarFornecedorEndereco_TextChanged(object sender, EventArgs e)
        {
            cargar(txtBuscarFornecedorEndereco.Text.Trim());
        }

        /// <summary>
        /// Loads the clicked record from the database into the edit panel, then sets button
        /// visibility for the row's access area read from the hidden lp_fk_id_area_acesso column.
        /// Header clicks and ids that are not positive skip the panel fill.
        /// </summary>
        private void dgvDatos_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            int posicaoIDFomularioMatrizParteSistema = 40;
            int numeroColunaLeituraPermissaoSistema = 1;
            int numeroColunaLeituraPostoAcesso = 1;
            if (e.RowIndex >= 0)
            {
                DataGridViewRow fila = dgvDatos.Rows[e.RowIndex];

                txtIdFornecedorEndereco.Text = Convert.ToString(fila.Cells["Id"].Value);

                // Preenche o painel de edição com os dados da linha selecionada
                int idNoFila;
                if (int.TryParse(Convert.ToString(fila.Cells["Id"].Value), out idNoFila) && idNoFila > 0)
                {
                    GetSetGlobal dadoCompleto = mclassTblFornecedorEndereco.consultarFornecedorEnderecoPorId(idNoFila);
                    PreencherPainelDetalhe(dadoCompleto);
                }

                // Convert.ToInt32 turns an empty cell (null) into 0, which is then looked up like
                // any other area id.
                int idAreaAcesso = Convert.ToInt32(fila.Cells["lp_fk_id_area_acesso"].Value);
                bool linhaPublica = _cacheLinhaPublica != null && e.RowIndex < _cacheLinhaPublica.Count && _cacheLinhaPublica[e.RowIndex];
                // Public rows use the user's own access area for the lookup, and below all buttons
                // except add are hidden for them.
                if (linhaPublica)
                {
                    idAreaAcesso = gv.GlobalVariables.g_IdAreaAcesso;
                }
                elementList.id_fornecedor_endereco = Convert.ToInt32(fila.Cells["Id"].Value);
                var visibilidadeCRUD = GetVisibilidadeBotoesCRUDComCacheLocal(posicaoIDFomularioMatrizParteSistema, numeroColunaLeituraPermissaoSistema, numeroColunaLeituraPostoAcesso, idAreaAcesso);
                tsbAdicinar.Visible = visibilidadeCRUD.visibilidadeTSBbAdicinar;
                tsbAlterar.Visible = visibilidadeCRUD.visibilidadeTSBAlterar;
                tsbExcluir.Visible = visibilidadeCRUD.visibilidadeTSBExcluir;
                tsbExcluirPerm.Visible = visibilidadeCRUD.visibilidadeTSBExcluirPerm;
                tsbRecuperarExcluido.Visible = visibilidadeCRUD.visibilidadeTSBRecuperarExcluido;
                if (linhaPublica)
                {
                    tsbAlterar.Visible = false;
                    tsbExcluir.Visible = false;
                    tsbExcluirPerm.Visible = false;
                    tsbRecuperarExcluido.Visible = false;
                }
            }
        }

        /// <summary>
        /// After confirmation, copies the panel into elementList and checks for an active address
        /// with the same text for this supplier and company, and for a row in the same city. It
        /// saves when no same-address row exists, or when one exists, no same-city row does and the
        /// city is not empty; otherwise it reports an existing record.
        /// </summary>
        private void tsbAdicinar_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show(LANLENOR.Class.LanguageManager.T("mb_19dbfdaab8"),
                    LANLENOR.Class.LanguageManager.T(LANLENOR.Class.ChaveTraducao.Comum.TituloMensagemPadrao),
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                CargarDatosFornecedorEndereco();
                complexClass _complexClass = new complexClass();
                var parametros_ExisteCadastro = new List<Tuple<string, string, string>>
                    {
                        new Tuple<string, string, string>("fen_endereco", "=", elementList.fen_endereco),
                        Tuple.Create("fen_fk_id_fornecedor","=",_idFornecedor.ToString()),
                        Tuple.Create("fen_excluir","=","0"),
                        Tuple.Create("fen_fk_id_empresa","=",gv.GlobalVariables.id_empresaUsuarioLogado.ToString())
                    };
                var parametros_ExisteForaneo = new List<Tuple<string, string, string>>
                    {
                        new Tuple<string, string, string>("fen_cidade", "=", elementList.fen_cidade),
                        Tuple.Create("fen_fk_id_empresa","=",gv.GlobalVariables.id_empresaUsuarioLogado.ToString())
                    };
                bool testaCadasPrinc = _complexClass.fa_EntidadeExiste("fornecedor_endereco", parametros_ExisteCadastro);
                bool testaCadasFora = _complexClass.fa_EntidadeExiste("fornecedor_endereco", parametros_ExisteForaneo);
                _complexClass.fa_EntidadeExisteTesteLevenshtein("fornecedor_endereco", parametros_ExisteForaneo);
                _complexClass.fa_EntidadeExisteTesteLevenshtein("fornecedor_endereco", parametros_ExisteForaneo);

                if ((testaCadasPrinc == false && elementList.fen_cidade == "") ||
                    (testaCadasPrinc == false && elementList.fen_cidade != "") ||
                    (testaCadasPrinc == true && testaCadasFora == false && elementList.fen_cidade != "") ||
                    (testaCadasPrinc == false && testaCadasFora == true))
                {
                    bool bo_SalvarEditar = mclassTblFornecedorEndereco.agregarFornecedorEndereco(elementList);
                    if (bo_SalvarEditar)
                    {
                        HouveAlteracao = true;
                        cargar();
                        LimpiarDatosFornecedorEndereco();
                    }
                    else
                        MessageBox.Show(
                            LANLENOR.Class.LanguageManager.T(LANLENOR.Class.ChaveTraducao.Comum.ErroAplicarAlteracoes),
                            gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    MessageBox.Show(
                        LANLENOR.Class.LanguageManager.T(LANLENOR.Class.ChaveTraducao.Comum.RegistroExistente),
                        gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }
        /// <summary>
        /// Fills elementList from the panel; the id comes from the read-only id box (0 when empty),
        /// the type from the selected slug and the owner from the supplier passed to the
        /// constructor.
        /// </summary>
        private void CargarDatosFornecedorEndereco()
        {
            if (txtIdFornecedorEndereco.Text.Trim() != "")
            {
                elementList.id_fornecedor_endereco = int.Parse(txtIdFornecedorEndereco.Text.Trim());
            }
            else
            {
                elementList.id_fornecedor_endereco = 0;
            }
            elementList.fen_tipo = SlugSelecionado(cboTipo, SLUGS_TIPO_ENDERECO);
            elementList.fen_endereco = txtEndereco.Text.Trim();
            elementList.fen_complemento = txtComplemento.Text.Trim();
            elementList.fen_cidade = txtCidade.Text.Trim();
            elementList.fen_estado = txtEstado.Text.Trim();
            elementList.fen_distrito = txtDistrito.Text.Trim();
            elementList.fen_codigo_postal = txtCodigoPostal.Text.Trim();
            elementList.fen_fk_id_pais = (_idPais > 0) ? (int?)_idPais : null;
            elementList.fen_principal = chkPrincipal.Checked ? 1 : 0;
            elementList.fen_observacao = txtObservacao.Text.Trim();
            elementList.fen_fk_id_fornecedor = _idFornecedor;
        }
        private void LimpiarDatosFornecedorEndereco()
        {
            txtIdFornecedorEndereco.Text = "";
            LimparPainelDetalhe();
        }

        /// <summary>
        /// Reloads with the current search text, so an active filter is kept.
        /// </summary>
        private void tsbAtualizar_Click(object sender, EventArgs e)
        {
            cargar(txtBuscarFornecedorEndereco.Text.Trim());
        }

        private void tsbSair_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Clears the selection and edit panel without touching the grid.
        /// </summary>
        private void tsbClearUpload_Click(object sender, EventArgs e)
        {
            txtIdFornecedorEndereco.Text = "";
            LimparPainelDetalhe();
        }

        /// <summary>
        /// Requires an address and a type, then runs the same duplicate rule as adding, except that
        /// both checks exclude the record being edited through the id "!=" condition, so a record
        /// never counts as a duplicate of itself.
        /// </summary>
        private void tsbAlterar_Click(object sender, EventArgs e)
        {
            if (!validaDados())
            {
                return;
            }

            if (MessageBox.Show(LANLENOR.Class.LanguageManager.T("mb_6682612c56"),
                    LANLENOR.Class.LanguageManager.T(LANLENOR.Class.ChaveTraducao.Comum.TituloMensagemPadrao),
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                CargarDatosFornecedorEndereco();
                complexClass _complexClass = new complexClass();
                var parametros_ExisteCadastro = new List<Tuple<string, string, string>>
                    {
                        Tuple.Create("fen_endereco","=",elementList.fen_endereco),
                        Tuple.Create("fen_fk_id_fornecedor","=",_idFornecedor.ToString()),
                        Tuple.Create("id_fornecedor_endereco", "!=", elementList.id_fornecedor_endereco.ToString()),
                        Tuple.Create("fen_excluir","=","0"),
                        Tuple.Create("fen_fk_id_empresa","=",gv.GlobalVariables.id_empresaUsuarioLogado.ToString())
                    };
                var parametros_ExisteForaneo = new List<Tuple<string, string, string>>
                    {
                        Tuple.Create("fen_cidade","=",elementList.fen_cidade),
                        Tuple.Create("id_fornecedor_endereco", "!=", elementList.id_fornecedor_endereco.ToString()),
                        Tuple.Create("fen_fk_id_empresa","=",gv.GlobalVariables.id_empresaUsuarioLogado.ToString())
                    };
                bool testaCadasPrinc = _complexClass.fa_EntidadeExiste("fornecedor_endereco", parametros_ExisteCadastro);
                bool testaCadasFora = _complexClass.fa_EntidadeExiste("fornecedor_endereco", parametros_ExisteForaneo);
                _complexClass.fa_EntidadeExisteTesteLevenshtein("fornecedor_endereco", parametros_ExisteForaneo);
                _complexClass.fa_EntidadeExisteTesteLevenshtein("fornecedor_endereco", parametros_ExisteForaneo);
                if ((testaCadasPrinc == false && elementList.fen_cidade == "") ||
                    (testaCadasPrinc == false && elementList.fen_cidade != "") ||
                    (testaCadasPrinc == true && testaCadasFora == false && elementList.fen_cidade != "") ||
                    (testaCadasPrinc == false && testaCadasFora == true))
                {
                    bool bo_SalvarEditar = mclassTblFornecedorEndereco.alteraFornecedorEndereco(elementList);
                    if (bo_SalvarEditar)
                    {
                        HouveAlteracao = true;
                        cargar();
                        LimpiarDatosFornecedorEndereco();
                    }
                    else
                        MessageBox.Show(
                            LANLENOR.Class.LanguageManager.T(LANLENOR.Class.ChaveTraducao.Comum.ErroAplicarAlteracoes),
                            gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    MessageBox.Show(
                        LANLENOR.Class.LanguageManager.T(LANLENOR.Class.ChaveTraducao.Comum.RegistroExistente),
                        gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }

        /// <summary>
        /// Requires an address and a type before asking for confirmation, then sends the panel data
        /// with its id to excluirFornecedorEndereco and reloads on success.
        /// </summary>
        private void tsbExcluir_Click(object sender, EventArgs e)
        {
            if (!validaDados())
            {
                return;
            }

            if (MessageBox.Show(LANLENOR.Class.LanguageManager.T(LANLENOR.Class.ChaveTraducao.Fornecedor.PerguntaExcluir), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                CargarDatosFornecedorEndereco();
                bool bo_Salvar = mclassTblFornecedorEndereco.excluirFornecedorEndereco(elementList);
                if (bo_Salvar)
                {
                    HouveAlteracao = true;
                    cargar();
                    LimpiarDatosFornecedorEndereco();
                }
                else
                    MessageBox.Show(LANLENOR.Class.LanguageManager.T(LANLENOR.Class.ChaveTraducao.Comum.ErroAplicarAlteracoes), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Restores a deleted record selected in the panel. The record is reread from the database
        /// and must have fen_excluir 1. With no active address of the same text it asks and
        /// restores; otherwise Yes renames and restores, No deletes permanently, and Cancel, the
        /// default, does nothing.
        /// </summary>
        private void tsbRecuperarExcluido_Click(object sender, EventArgs e)
        {
            if (txtIdFornecedorEndereco.Text.Trim() == "")
            {
                MessageBox.Show(
                    LANLENOR.Class.LanguageManager.T("mb_11286bc617"),
                    gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            CargarDatosFornecedorEndereco();
            int idFornecedorEndereco = elementList.id_fornecedor_endereco;
            GetSetGlobal fornecedorEndereco = mclassTblFornecedorEndereco.consultarFornecedorEnderecoPorId(idFornecedorEndereco);

            if (fornecedorEndereco == null)
            {
                MessageBox.Show(
                    LANLENOR.Class.LanguageManager.T("mb_81793b09cf"),
                    gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            if (fornecedorEndereco.fen_excluir != 1)
            {
                MessageBox.Show(
                    LANLENOR.Class.LanguageManager.T(LANLENOR.Class.ChaveTraducao.Comum.RegistroNaoExcluido),
                    gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            bool existeDuplicado = mclassTblFornecedorEndereco.fa_VerificaDuplicadoFornecedorEnderecoAtivo(idFornecedorEndereco, fornecedorEndereco.fen_endereco);

            if (!existeDuplicado)
            {
                if (MessageBox.Show(
                        LANLENOR.Class.LanguageManager.T("mb_a324da4876"),
                        gv.GlobalVariables.g_TextoGeralMensagem,
                        MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                {
                    if (mclassTblFornecedorEndereco.recuperarExcluidoFornecedorEndereco(idFornecedorEndereco))
                    {
                        HouveAlteracao = true;
                        cargar();
                        LimpiarDatosFornecedorEndereco();
                    }
                    else
                    {
                        MessageBox.Show(
                            LANLENOR.Class.LanguageManager.T("mb_81793b09cf"),
                            gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
            else
            {
                DialogResult resultado = MessageBox.Show(
                    LANLENOR.Class.LanguageManager.T(LANLENOR.Class.ChaveTraducao.Generico.ConflitoRecuperar)
                        + fornecedorEndereco.fen_endereco + "'.\n"
                        + LANLENOR.Class.LanguageManager.T("mb_ebe060e3fe")
                        + LANLENOR.Class.LanguageManager.T(LANLENOR.Class.ChaveTraducao.Generico.RecuperarAlterarNomeFazer)
                        + LANLENOR.Class.LanguageManager.T(LANLENOR.Class.ChaveTraducao.Generico.RecuperarDeletarRegistro)
                        + LANLENOR.Class.LanguageManager.T(LANLENOR.Class.ChaveTraducao.Generico.RecuperarCancelarOperacao),
                    gv.GlobalVariables.g_TextoGeralMensagem,
                    MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button3);

                if (resultado == DialogResult.Yes)
                {
                    RenomearERecuperarFornecedorEndereco(idFornecedorEndereco, fornecedorEndereco.fen_endereco);
                }
                else if (resultado == DialogResult.No)
                {
                    ExcluirPermanenteFornecedorEnderecoRecuperacaoBloqueada(idFornecedorEndereco);
                }
            }
        }

        /// <summary>
        /// Asks for a new address until it no longer clashes with an active one. The box starts
        /// with the current text; an empty answer, which InputBox also returns on Cancel, aborts
        /// without restoring.
        /// </summary>
        private void RenomearERecuperarFornecedorEndereco(int idFornecedorEndereco, string nomeAtual)
        {
            string novoNome;

            while (true)
            {
                novoNome = Microsoft.VisualBasic.Interaction.InputBox(
                    LANLENOR.Class.LanguageManager.T(LANLENOR.Class.ChaveTraducao.Generico.PedirNovoNome),
                    gv.GlobalVariables.g_TextoGeralMensagem,
                    nomeAtual).Trim();

                if (novoNome == "") return;

                if (!mclassTblFornecedorEndereco.fa_VerificaDuplicadoFornecedorEnderecoAtivo(idFornecedorEndereco, novoNome))
                    break;

                MessageBox.Show(
                    LANLENOR.Class.LanguageManager.T(LANLENOR.Class.ChaveTraducao.Generico.RecuperarNovoNomeInvalido1)
                        + novoNome
                        + LANLENOR.Class.LanguageManager.T("mb_121c985456"),
                    gv.GlobalVariables.g_TextoGeralMensagem,
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            if (mclassTblFornecedorEndereco.recuperarExcluidoComNovoNomeFornecedorEndereco(idFornecedorEndereco, novoNome))
            {
                HouveAlteracao = true;
                cargar();
                LimpiarDatosFornecedorEndereco();
            }
            else
            {
                MessageBox.Show(
                    LANLENOR.Class.LanguageManager.T("mb_81793b09cf"),
                    gv.GlobalVariables.g_TextoGeralMensagem,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Asks again before deleting the record for good through the generic permanent delete,
        /// then reloads on success.
        /// </summary>
        private void ExcluirPermanenteFornecedorEnderecoRecuperacaoBloqueada(int idFornecedorEndereco)
        {
            DialogResult confirmacao = MessageBox.Show(
                LANLENOR.Class.LanguageManager.T("mb_bb9ba22983"),
                gv.GlobalVariables.g_TextoGeralMensagem,
                MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);

            if (confirmacao != DialogResult.Yes) return;

            complexClass cx = new complexClass();
            bool excluido = cx.excluirPermanente("fornecedor_endereco", "id_fornecedor_endereco", idFornecedorEndereco);

            if (excluido)
            {
                cargar();
                LimpiarDatosFornecedorEndereco();
            }
            else
            {
                MessageBox.Show(
                    LANLENOR.Class.LanguageManager.T(LANLENOR.Class.ChaveTraducao.Comum.ErroAplicarAlteracoes),
                    gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Rejects the action when the address is blank or no type is selected.
        /// </summary>
        private bool validaDados()
        {
            if (txtEndereco.Text.Trim() == "" || string.IsNullOrEmpty(SlugSelecionado(cboTipo, SLUGS_TIPO_ENDERECO)))
            {
                MessageBox.Show(
                    LANLENOR.Class.LanguageManager.T(LANLENOR.Class.ChaveTraducao.Generico.InformeDadosObrigatorios),
                    gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return false;
            }
            return true;
        }

        public void limparDatos()
        {
            txtIdFornecedorEndereco.Text = "";
            LimparPainelDetalhe();
        }

        /// <summary>
        /// Permanent delete in stages: links are checked first and any failure or existing link
        /// stops it with a warning; then after confirmation the delete is run with the same link
        /// guard, and each result status gets its own message. Only Sucesso reloads and clears the
        /// panel.
        /// </summary>
        private void tsbExcluirPerm_Click(object sender, EventArgs e)
        {
            if (!validaDados())
            {
                return;
            }

            CargarDatosFornecedorEndereco();
            LANLENOR.Class.ResultadoConsultaVinculos consultaVinculos = new complexClass().consultarVinculosInternos(_mapaVinculosInternosFornecedorEndereco, elementList.id_fornecedor_endereco);
            if (consultaVinculos.Status != LANLENOR.Class.StatusConsultaVinculos.Sucesso)
            {
                MessageBox.Show(
                    LANLENOR.Class.LanguageManager.T(""),
                    gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            if (consultaVinculos.Vinculos.Count > 0)
            {
                MessageBox.Show(
                    LANLENOR.Class.LanguageManager.T("")
                        + LANLENOR.Class.LanguageManager.T("")
                        + LANLENOR.Class.complexClass.FormatarListaVinculos(consultaVinculos.Vinculos),
                    gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            if (MessageBox.Show(LANLENOR.Class.LanguageManager.T(""), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                LANLENOR.Class.ResultadoExclusaoPermanente resultado = new complexClass().excluirPermanenteComGuardaVinculos("fornecedor_endereco", "id_fornecedor_endereco", elementList.id_fornecedor_endereco, _mapaVinculosInternosFornecedorEndereco);
                switch (resultado.Status)
                {
                    case LANLENOR.Class.StatusExclusaoPermanente.Sucesso:
                        cargar();
                        limparDatos();
                        return;
                    case LANLENOR.Class.StatusExclusaoPermanente.BloqueadoPorVinculos:
                        if (resultado.Vinculos.Count > 0)
                        {
                            MessageBox.Show(
                                LANLENOR.Class.LanguageManager.T("")
                                    + LANLENOR.Class.LanguageManager.T("")
                                    + LANLENOR.Class.complexClass.FormatarListaVinculos(resultado.Vinculos),
                                gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            return;
                        }
                        MessageBox.Show(
                            LANLENOR.Class.LanguageManager.T("") + LANLENOR.Class.LanguageManager.T(""),
                            gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    case LANLENOR.Class.StatusExclusaoPermanente.FalhaVerificacao:
                        MessageBox.Show(
                            LANLENOR.Class.LanguageManager.T(""),
                            gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    case LANLENOR.Class.StatusExclusaoPermanente.NadaExcluido:
                        MessageBox.Show(
                            LANLENOR.Class.LanguageManager.T("mb_ed286ddc2c"),
                            gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return;
                }
                // Reached only when the status matches none of the cases above.
                MessageBox.Show(
                    LANLENOR.Class.LanguageManager.T(""),
                    gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Panel pnl_toolStrip;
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
        private System.Windows.Forms.ToolStripButton tsbAlterar;
        private System.Windows.Forms.ToolStripButton tsbExcluir;
        private System.Windows.Forms.ToolStripButton tsbExcluirPerm;
        private System.Windows.Forms.ToolStripButton tsbRecuperarExcluido;
        private System.Windows.Forms.ToolStripButton tsbAtualizar;
        private System.Windows.Forms.ToolStripButton tsbClearUpload;
        private System.Windows.Forms.ToolStripButton tsbSendUpload;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.DataGridView dgvDatos;
        private System.Windows.Forms.Label lblBuscarFornecedorEndereco;
        private System.Windows.Forms.TextBox txtBuscarFornecedorEndereco;
        private System.Windows.Forms.Panel pnlEdicaoFornecedorEndereco;
        private System.Windows.Forms.Label lblTipo;
        private System.Windows.Forms.ComboBox cboTipo;
        private System.Windows.Forms.CheckBox chkPrincipal;
        private System.Windows.Forms.Label lblId;
        private System.Windows.Forms.TextBox txtIdFornecedorEndereco;
        private System.Windows.Forms.Label lblEndereco;
        private System.Windows.Forms.TextBox txtEndereco;
        private System.Windows.Forms.Label lblComplemento;
        private System.Windows.Forms.TextBox txtComplemento;
        private System.Windows.Forms.Label lblCidade;
        private System.Windows.Forms.TextBox txtCidade;
        private System.Windows.Forms.Label lblEstado;
        private System.Windows.Forms.TextBox txtEstado;
        private System.Windows.Forms.Label lblDistrito;
        private System.Windows.Forms.TextBox txtDistrito;
        private System.Windows.Forms.Label lblCodigoPostal;
        private System.Windows.Forms.TextBox txtCodigoPostal;
        private System.Windows.Forms.Label lblPais;
        private System.Windows.Forms.TextBox txtPais;
        private System.Windows.Forms.Button btnPais;
        private System.Windows.Forms.Label lblObservacao;
        private System.Windows.Forms.TextBox txtObservacao;
        private System.Windows.Forms.DataGridViewTextBoxColumn Id;
        private System.Windows.Forms.DataGridViewTextBoxColumn Tipo;
        private System.Windows.Forms.DataGridViewTextBoxColumn Endereco;
        private System.Windows.Forms.DataGridViewTextBoxColumn Cidade;
        private System.Windows.Forms.DataGridViewTextBoxColumn Estado;
        private System.Windows.Forms.DataGridViewTextBoxColumn Pais;
        private System.Windows.Forms.DataGridViewTextBoxColumn CodigoPostal;
        private System.Windows.Forms.DataGridViewTextBoxColumn Principal;
        private System.Windows.Forms.DataGridViewTextBoxColumn lp_fk_id_area_acesso;
        private System.Windows.Forms.DataGridViewTextBoxColumn lp_fk_id_posto_acesso;
        private System.Windows.Forms.DataGridViewTextBoxColumn lp_fk_id_grupo_acesso;

        /// <summary>
        /// Disposes the designer component container when disposing managed resources, then lets
        /// the base form release the rest.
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
        /// Builds the layout: the edit panel is docked at the top, the grid and search box fill the
        /// middle, and the toolbar with progress, total and action buttons is docked at the bottom.
        /// The grid columns are created in the same order as the cache slots in
        /// AdicionarLinhaAoCacheFornecedorEndereco, with the three access columns hidden. The
        /// search box's TextChanged reloads immediately, and tsbSalvarEnviar and tsbGuardar start
        /// hidden.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnl_toolStrip = new System.Windows.Forms.Panel();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripProgressBar = new System.Windows.Forms.ToolStripProgressBar();
            this.toolStripLabel = new System.Windows.Forms.ToolStripLabel();
            this.tssTotalResultado = new System.Windows.Forms.ToolStripSeparator();
            this.tslTotalResultado = new System.Windows.Forms.ToolStripLabel();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.tsbSair = new System.Windows.Forms.ToolStripButton();
            this.tsbSalvarEnviar = new System.Windows.Forms.ToolStripButton();
            this.tsbGuardar = new System.Windows.Forms.ToolStripButton();
            this.tsbAdicinar = new System.Windows.Forms.ToolStripButton();
            this.tsbAlterar = new System.Windows.Forms.ToolStripButton();
            this.tsbExcluir = new System.Windows.Forms.ToolStripButton();
            this.tsbExcluirPerm = new System.Windows.Forms.ToolStripButton();
            this.tsbRecuperarExcluido = new System.Windows.Forms.ToolStripButton();
            this.tsbAtualizar = new System.Windows.Forms.ToolStripButton();
            this.tsbClearUpload = new System.Windows.Forms.ToolStripButton();
            this.tsbSendUpload = new System.Windows.Forms.ToolStripButton();
            this.panel1 = new System.Windows.Forms.Panel();
            this.dgvDatos = new System.Windows.Forms.DataGridView();
            this.lblBuscarFornecedorEndereco = new System.Windows.Forms.Label();
            this.txtBuscarFornecedorEndereco = new System.Windows.Forms.TextBox();
            this.pnlEdicaoFornecedorEndereco = new System.Windows.Forms.Panel();
            this.lblTipo = new System.Windows.Forms.Label();
            this.cboTipo = new System.Windows.Forms.ComboBox();
            this.chkPrincipal = new System.Windows.Forms.CheckBox();
            this.lblId = new System.Windows.Forms.Label();
            this.txtIdFornecedorEndereco = new System.Windows.Forms.TextBox();
            this.lblEndereco = new System.Windows.Forms.Label();
            this.txtEndereco = new System.Windows.Forms.TextBox();
            this.lblComplemento = new System.Windows.Forms.Label();
            this.txtComplemento = new System.Windows.Forms.TextBox();
            this.lblCidade = new System.Windows.Forms.Label();
            this.txtCidade = new System.Windows.Forms.TextBox();
            this.lblEstado = new System.Windows.Forms.Label();
            this.txtEstado = new System.Windows.Forms.TextBox();
            this.lblDistrito = new System.Windows.Forms.Label();
            this.txtDistrito = new System.Windows.Forms.TextBox();
            this.lblCodigoPostal = new System.Windows.Forms.Label();
            this.txtCodigoPostal = new System.Windows.Forms.TextBox();
            this.lblPais = new System.Windows.Forms.Label();
            this.txtPais = new System.Windows.Forms.TextBox();
            this.btnPais = new System.Windows.Forms.Button();
            this.lblObservacao = new System.Windows.Forms.Label();
            this.txtObservacao = new System.Windows.Forms.TextBox();
            this.Id = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Tipo = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Endereco = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Cidade = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Estado = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Pais = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.CodigoPostal = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Principal = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.lp_fk_id_area_acesso = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.lp_fk_id_posto_acesso = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.lp_fk_id_grupo_acesso = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.pnl_toolStrip.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvDatos)).BeginInit();
            this.pnlEdicaoFornecedorEndereco.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnl_toolStrip
            // 
            this.pnl_toolStrip.BackColor = System.Drawing.SystemColors.Window;
            this.pnl_toolStrip.Controls.Add(this.toolStrip1);
            this.pnl_toolStrip.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnl_toolStrip.Location = new System.Drawing.Point(0, 589);
            this.pnl_toolStrip.Name = "pnl_toolStrip";
            this.pnl_toolStrip.Size = new System.Drawing.Size(900, 31);
            this.pnl_toolStrip.TabIndex = 0;
            // 
            // toolStrip1
            // 
            this.toolStrip1.Dock = System.Windows.Forms.DockStyle.Fill;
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
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(900, 31);
            this.toolStrip1.TabIndex = 0;
            // 
            // toolStripProgressBar
            // 
            this.toolStripProgressBar.Name = "toolStripProgressBar";
            this.toolStripProgressBar.Size = new System.Drawing.Size(100, 28);
            this.toolStripProgressBar.Visible = false;
            // 
            // toolStripLabel
            // 
            this.toolStripLabel.Name = "toolStripLabel";
            this.toolStripLabel.Size = new System.Drawing.Size(0, 28);
            this.toolStripLabel.Visible = false;
            // 
            // tssTotalResultado
            // 
            this.tssTotalResultado.Name = "tssTotalResultado";
            this.tssTotalResultado.Size = new System.Drawing.Size(6, 31);
            // 
            // tslTotalResultado
            // 
            this.tslTotalResultado.Name = "tslTotalResultado";
            this.tslTotalResultado.Size = new System.Drawing.Size(45, 28);
            this.tslTotalResultado.Text = "Total: 0";
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 31);
            // 
            // tsbSair
            // 
            this.tsbSair.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbSair.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbSair.Image = global::LANLENOR.Properties.Resources.Sair_cancelar;
            this.tsbSair.Name = "tsbSair";
            this.tsbSair.Size = new System.Drawing.Size(23, 28);
            this.tsbSair.Click += new System.EventHandler(this.tsbSair_Click);
            // 
            // tsbSalvarEnviar
            // 
            this.tsbSalvarEnviar.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbSalvarEnviar.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbSalvarEnviar.Image = global::LANLENOR.Properties.Resources.salvar_enviar;
            this.tsbSalvarEnviar.Name = "tsbSalvarEnviar";
            this.tsbSalvarEnviar.Size = new System.Drawing.Size(23, 28);
            this.tsbSalvarEnviar.Visible = false;
            // 
            // tsbGuardar
            // 
            this.tsbGuardar.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbGuardar.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbGuardar.Image = global::LANLENOR.Properties.Resources.salvar;
            this.tsbGuardar.Name = "tsbGuardar";
            this.tsbGuardar.Size = new System.Drawing.Size(23, 28);
            this.tsbGuardar.Visible = false;
            // 
            // tsbAdicinar
            // 
            this.tsbAdicinar.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbAdicinar.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbAdicinar.Image = global::LANLENOR.Properties.Resources.agregar;
            this.tsbAdicinar.Name = "tsbAdicinar";
            this.tsbAdicinar.Size = new System.Drawing.Size(23, 28);
            this.tsbAdicinar.Click += new System.EventHandler(this.tsbAdicinar_Click);
            // 
            // tsbAlterar
            // 
            this.tsbAlterar.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbAlterar.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbAlterar.Image = global::LANLENOR.Properties.Resources.alterar;
            this.tsbAlterar.Name = "tsbAlterar";
            this.tsbAlterar.Size = new System.Drawing.Size(23, 28);
            this.tsbAlterar.Click += new System.EventHandler(this.tsbAlterar_Click);
            // 
            // tsbExcluir
            // 
            this.tsbExcluir.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbExcluir.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbExcluir.Image = global::LANLENOR.Properties.Resources.deletar;
            this.tsbExcluir.Name = "tsbExcluir";
            this.tsbExcluir.Size = new System.Drawing.Size(23, 28);
            this.tsbExcluir.Click += new System.EventHandler(this.tsbExcluir_Click);
            // 
            // tsbExcluirPerm
            // 
            this.tsbExcluirPerm.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbExcluirPerm.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbExcluirPerm.Image = global::LANLENOR.Properties.Resources.deletar_permanente;
            this.tsbExcluirPerm.Name = "tsbExcluirPerm";
            this.tsbExcluirPerm.Size = new System.Drawing.Size(23, 28);
            this.tsbExcluirPerm.Click += new System.EventHandler(this.tsbExcluirPerm_Click);
            // 
            // tsbRecuperarExcluido
            // 
            this.tsbRecuperarExcluido.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbRecuperarExcluido.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbRecuperarExcluido.Image = global::LANLENOR.Properties.Resources.icons8_reestablecer_las_bases_de_datos_30;
            this.tsbRecuperarExcluido.Name = "tsbRecuperarExcluido";
            this.tsbRecuperarExcluido.Size = new System.Drawing.Size(23, 28);
            this.tsbRecuperarExcluido.Click += new System.EventHandler(this.tsbRecuperarExcluido_Click);
            // 
            // tsbAtualizar
            // 
            this.tsbAtualizar.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbAtualizar.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbAtualizar.Image = global::LANLENOR.Properties.Resources.atualizar;
            this.tsbAtualizar.Name = "tsbAtualizar";
            this.tsbAtualizar.Size = new System.Drawing.Size(23, 28);
            this.tsbAtualizar.Click += new System.EventHandler(this.tsbAtualizar_Click);
            // 
            // tsbClearUpload
            // 
            this.tsbClearUpload.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbClearUpload.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbClearUpload.Image = global::LANLENOR.Properties.Resources.clear_upload;
            this.tsbClearUpload.Name = "tsbClearUpload";
            this.tsbClearUpload.Size = new System.Drawing.Size(23, 28);
            this.tsbClearUpload.Click += new System.EventHandler(this.tsbClearUpload_Click);
            // 
            // tsbSendUpload
            // 
            this.tsbSendUpload.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbSendUpload.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbSendUpload.Image = global::LANLENOR.Properties.Resources.send_upload;
            this.tsbSendUpload.Name = "tsbSendUpload";
            this.tsbSendUpload.Size = new System.Drawing.Size(23, 28);
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.SystemColors.Window;
            this.panel1.Controls.Add(this.dgvDatos);
            this.panel1.Controls.Add(this.lblBuscarFornecedorEndereco);
            this.panel1.Controls.Add(this.txtBuscarFornecedorEndereco);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 214);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(900, 406);
            this.panel1.TabIndex = 1;
            // 
            // dgvDatos
            // 
            this.dgvDatos.AllowUserToAddRows = false;
            this.dgvDatos.AllowUserToDeleteRows = false;
            this.dgvDatos.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dgvDatos.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dgvDatos.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvDatos.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Id,
            this.Tipo,
            this.Endereco,
            this.Cidade,
            this.Estado,
            this.Pais,
            this.CodigoPostal,
            this.Principal,
            this.lp_fk_id_area_acesso,
            this.lp_fk_id_posto_acesso,
            this.lp_fk_id_grupo_acesso});
            this.dgvDatos.Location = new System.Drawing.Point(9, 45);
            this.dgvDatos.Name = "dgvDatos";
            this.dgvDatos.ReadOnly = true;
            this.dgvDatos.Size = new System.Drawing.Size(875, 324);
            this.dgvDatos.TabIndex = 0;
            this.dgvDatos.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvDatos_CellClick);
            // 
            // lblBuscarFornecedorEndereco
            // 
            this.lblBuscarFornecedorEndereco.Location = new System.Drawing.Point(12, 3);
            this.lblBuscarFornecedorEndereco.Name = "lblBuscarFornecedorEndereco";
            this.lblBuscarFornecedorEndereco.Size = new System.Drawing.Size(60, 13);
            this.lblBuscarFornecedorEndereco.TabIndex = 1;
            this.lblBuscarFornecedorEndereco.Text = "Buscar";
            // 
            // txtBuscarFornecedorEndereco
            // 
            this.txtBuscarFornecedorEndereco.Location = new System.Drawing.Point(9, 19);
            this.txtBuscarFornecedorEndereco.Name = "txtBuscarFornecedorEndereco";
            this.txtBuscarFornecedorEndereco.Size = new System.Drawing.Size(875, 20);
            this.txtBuscarFornecedorEndereco.TabIndex = 2;
            this.txtBuscarFornecedorEndereco.TextChanged += new System.EventHandler(this.txtBuscarFornecedorEndereco_TextChanged);
            // 
            // pnlEdicaoFornecedorEndereco
            // 
            this.pnlEdicaoFornecedorEndereco.BackColor = System.Drawing.SystemColors.Window;
            this.pnlEdicaoFornecedorEndereco.Controls.Add(this.lblTipo);
            this.pnlEdicaoFornecedorEndereco.Controls.Add(this.cboTipo);
            this.pnlEdicaoFornecedorEndereco.Controls.Add(this.chkPrincipal);
            this.pnlEdicaoFornecedorEndereco.Controls.Add(this.lblId);
            this.pnlEdicaoFornecedorEndereco.Controls.Add(this.txtIdFornecedorEndereco);
            this.pnlEdicaoFornecedorEndereco.Controls.Add(this.lblEndereco);
            this.pnlEdicaoFornecedorEndereco.Controls.Add(this.txtEndereco);
            this.pnlEdicaoFornecedorEndereco.Controls.Add(this.lblComplemento);
            this.pnlEdicaoFornecedorEndereco.Controls.Add(this.txtComplemento);
            this.pnlEdicaoFornecedorEndereco.Controls.Add(this.lblCidade);
            this.pnlEdicaoFornecedorEndereco.Controls.Add(this.txtCidade);
            this.pnlEdicaoFornecedorEndereco.Controls.Add(this.lblEstado);
            this.pnlEdicaoFornecedorEndereco.Controls.Add(this.txtEstado);
            this.pnlEdicaoFornecedorEndereco.Controls.Add(this.lblDistrito);
            this.pnlEdicaoFornecedorEndereco.Controls.Add(this.txtDistrito);
            this.pnlEdicaoFornecedorEndereco.Controls.Add(this.lblCodigoPostal);
            this.pnlEdicaoFornecedorEndereco.Controls.Add(this.txtCodigoPostal);
            this.pnlEdicaoFornecedorEndereco.Controls.Add(this.lblPais);
            this.pnlEdicaoFornecedorEndereco.Controls.Add(this.txtPais);
            this.pnlEdicaoFornecedorEndereco.Controls.Add(this.btnPais);
            this.pnlEdicaoFornecedorEndereco.Controls.Add(this.lblObservacao);
            this.pnlEdicaoFornecedorEndereco.Controls.Add(this.txtObservacao);
            this.pnlEdicaoFornecedorEndereco.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlEdicaoFornecedorEndereco.Location = new System.Drawing.Point(0, 0);
            this.pnlEdicaoFornecedorEndereco.Name = "pnlEdicaoFornecedorEndereco";
            this.pnlEdicaoFornecedorEndereco.Size = new System.Drawing.Size(900, 214);
            this.pnlEdicaoFornecedorEndereco.TabIndex = 2;
            // 
            // lblTipo
            // 
            this.lblTipo.Location = new System.Drawing.Point(130, 6);
            this.lblTipo.Name = "lblTipo";
            this.lblTipo.Size = new System.Drawing.Size(140, 13);
            this.lblTipo.TabIndex = 0;
            this.lblTipo.Text = "Tipo de dirección";
            // 
            // cboTipo
            // 
            this.cboTipo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboTipo.FormattingEnabled = true;
            this.cboTipo.Location = new System.Drawing.Point(130, 23);
            this.cboTipo.Name = "cboTipo";
            this.cboTipo.Size = new System.Drawing.Size(633, 21);
            this.cboTipo.TabIndex = 1;
            // 
            // chkPrincipal
            // 
            this.chkPrincipal.Location = new System.Drawing.Point(769, 24);
            this.chkPrincipal.Name = "chkPrincipal";
            this.chkPrincipal.Size = new System.Drawing.Size(119, 21);
            this.chkPrincipal.TabIndex = 2;
            this.chkPrincipal.Text = "Dirección principal";
            // 
            // lblId
            // 
            this.lblId.Location = new System.Drawing.Point(9, 9);
            this.lblId.Name = "lblId";
            this.lblId.Size = new System.Drawing.Size(103, 13);
            this.lblId.TabIndex = 3;
            this.lblId.Text = "Id";
            // 
            // txtIdFornecedorEndereco
            // 
            this.txtIdFornecedorEndereco.Location = new System.Drawing.Point(12, 24);
            this.txtIdFornecedorEndereco.Name = "txtIdFornecedorEndereco";
            this.txtIdFornecedorEndereco.ReadOnly = true;
            this.txtIdFornecedorEndereco.Size = new System.Drawing.Size(112, 20);
            this.txtIdFornecedorEndereco.TabIndex = 4;
            this.txtIdFornecedorEndereco.TabStop = false;
            // 
            // lblEndereco
            // 
            this.lblEndereco.Location = new System.Drawing.Point(9, 47);
            this.lblEndereco.Name = "lblEndereco";
            this.lblEndereco.Size = new System.Drawing.Size(140, 13);
            this.lblEndereco.TabIndex = 5;
            this.lblEndereco.Text = "Dirección";
            // 
            // txtEndereco
            // 
            this.txtEndereco.Location = new System.Drawing.Point(9, 64);
            this.txtEndereco.Name = "txtEndereco";
            this.txtEndereco.Size = new System.Drawing.Size(580, 20);
            this.txtEndereco.TabIndex = 6;
            // 
            // lblComplemento
            // 
            this.lblComplemento.Location = new System.Drawing.Point(592, 47);
            this.lblComplemento.Name = "lblComplemento";
            this.lblComplemento.Size = new System.Drawing.Size(140, 13);
            this.lblComplemento.TabIndex = 7;
            this.lblComplemento.Text = "Complemento";
            // 
            // txtComplemento
            // 
            this.txtComplemento.Location = new System.Drawing.Point(595, 64);
            this.txtComplemento.Name = "txtComplemento";
            this.txtComplemento.Size = new System.Drawing.Size(290, 20);
            this.txtComplemento.TabIndex = 8;
            // 
            // lblCidade
            // 
            this.lblCidade.Location = new System.Drawing.Point(9, 87);
            this.lblCidade.Name = "lblCidade";
            this.lblCidade.Size = new System.Drawing.Size(140, 13);
            this.lblCidade.TabIndex = 9;
            this.lblCidade.Text = "Ciudad";
            // 
            // txtCidade
            // 
            this.txtCidade.Location = new System.Drawing.Point(9, 104);
            this.txtCidade.Name = "txtCidade";
            this.txtCidade.Size = new System.Drawing.Size(289, 20);
            this.txtCidade.TabIndex = 10;
            // 
            // lblEstado
            // 
            this.lblEstado.Location = new System.Drawing.Point(299, 87);
            this.lblEstado.Name = "lblEstado";
            this.lblEstado.Size = new System.Drawing.Size(140, 13);
            this.lblEstado.TabIndex = 11;
            this.lblEstado.Text = "Estado / provincia / región";
            // 
            // txtEstado
            // 
            this.txtEstado.Location = new System.Drawing.Point(302, 104);
            this.txtEstado.Name = "txtEstado";
            this.txtEstado.Size = new System.Drawing.Size(289, 20);
            this.txtEstado.TabIndex = 12;
            // 
            // lblDistrito
            // 
            this.lblDistrito.Location = new System.Drawing.Point(592, 88);
            this.lblDistrito.Name = "lblDistrito";
            this.lblDistrito.Size = new System.Drawing.Size(140, 13);
            this.lblDistrito.TabIndex = 13;
            this.lblDistrito.Text = "Distrito / municipio";
            // 
            // txtDistrito
            // 
            this.txtDistrito.Location = new System.Drawing.Point(595, 104);
            this.txtDistrito.Name = "txtDistrito";
            this.txtDistrito.Size = new System.Drawing.Size(289, 20);
            this.txtDistrito.TabIndex = 14;
            // 
            // lblCodigoPostal
            // 
            this.lblCodigoPostal.Location = new System.Drawing.Point(9, 127);
            this.lblCodigoPostal.Name = "lblCodigoPostal";
            this.lblCodigoPostal.Size = new System.Drawing.Size(140, 13);
            this.lblCodigoPostal.TabIndex = 15;
            this.lblCodigoPostal.Text = "Código postal";
            // 
            // txtCodigoPostal
            // 
            this.txtCodigoPostal.Location = new System.Drawing.Point(9, 144);
            this.txtCodigoPostal.Name = "txtCodigoPostal";
            this.txtCodigoPostal.Size = new System.Drawing.Size(448, 20);
            this.txtCodigoPostal.TabIndex = 16;
            // 
            // lblPais
            // 
            this.lblPais.Location = new System.Drawing.Point(460, 127);
            this.lblPais.Name = "lblPais";
            this.lblPais.Size = new System.Drawing.Size(140, 13);
            this.lblPais.TabIndex = 17;
            this.lblPais.Text = "País";
            // 
            // txtPais
            // 
            this.txtPais.Location = new System.Drawing.Point(463, 144);
            this.txtPais.Name = "txtPais";
            this.txtPais.ReadOnly = true;
            this.txtPais.Size = new System.Drawing.Size(390, 20);
            this.txtPais.TabIndex = 18;
            this.txtPais.TabStop = false;
            // 
            // btnPais
            // 
            this.btnPais.Location = new System.Drawing.Point(858, 142);
            this.btnPais.Name = "btnPais";
            this.btnPais.Size = new System.Drawing.Size(26, 22);
            this.btnPais.TabIndex = 19;
            this.btnPais.Text = "...";
            this.btnPais.UseVisualStyleBackColor = true;
            this.btnPais.Click += new System.EventHandler(this.btnPais_Click);
            // 
            // lblObservacao
            // 
            this.lblObservacao.Location = new System.Drawing.Point(9, 167);
            this.lblObservacao.Name = "lblObservacao";
            this.lblObservacao.Size = new System.Drawing.Size(140, 13);
            this.lblObservacao.TabIndex = 20;
            this.lblObservacao.Text = "Observaciones";
            // 
            // txtObservacao
            // 
            this.txtObservacao.Location = new System.Drawing.Point(9, 184);
            this.txtObservacao.Name = "txtObservacao";
            this.txtObservacao.Size = new System.Drawing.Size(876, 20);
            this.txtObservacao.TabIndex = 21;
            // 
            // Id
            // 
            this.Id.HeaderText = "Id";
            this.Id.Name = "Id";
            this.Id.ReadOnly = true;
            this.Id.Width = 80;
            // 
            // Tipo
            // 
            this.Tipo.HeaderText = "Tipo";
            this.Tipo.Name = "Tipo";
            this.Tipo.ReadOnly = true;
            this.Tipo.Width = 110;
            // 
            // Endereco
            // 
            this.Endereco.HeaderText = "Dirección";
            this.Endereco.Name = "Endereco";
            this.Endereco.ReadOnly = true;
            this.Endereco.Width = 300;
            // 
            // Cidade
            // 
            this.Cidade.HeaderText = "Ciudad";
            this.Cidade.Name = "Cidade";
            this.Cidade.ReadOnly = true;
            this.Cidade.Width = 150;
            // 
            // Estado
            // 
            this.Estado.HeaderText = "Estado / provincia";
            this.Estado.Name = "Estado";
            this.Estado.ReadOnly = true;
            this.Estado.Width = 180;
            // 
            // Pais
            // 
            this.Pais.HeaderText = "País";
            this.Pais.Name = "Pais";
            this.Pais.ReadOnly = true;
            this.Pais.Width = 120;
            // 
            // CodigoPostal
            // 
            this.CodigoPostal.HeaderText = "Código postal";
            this.CodigoPostal.Name = "CodigoPostal";
            this.CodigoPostal.ReadOnly = true;
            this.CodigoPostal.Width = 150;
            // 
            // Principal
            // 
            this.Principal.HeaderText = "Principal";
            this.Principal.Name = "Principal";
            this.Principal.ReadOnly = true;
            // 
            // lp_fk_id_area_acesso
            // 
            this.lp_fk_id_area_acesso.HeaderText = "lp_fk_id_area_acesso";
            this.lp_fk_id_area_acesso.Name = "lp_fk_id_area_acesso";
            this.lp_fk_id_area_acesso.ReadOnly = true;
            this.lp_fk_id_area_acesso.Visible = false;
            // 
            // lp_fk_id_posto_acesso
            // 
            this.lp_fk_id_posto_acesso.HeaderText = "lp_fk_id_posto_acesso";
            this.lp_fk_id_posto_acesso.Name = "lp_fk_id_posto_acesso";
            this.lp_fk_id_posto_acesso.ReadOnly = true;
            this.lp_fk_id_posto_acesso.Visible = false;
            // 
            // lp_fk_id_grupo_acesso
            // 
            this.lp_fk_id_grupo_acesso.HeaderText = "lp_fk_id_grupo_acesso";
            this.lp_fk_id_grupo_acesso.Name = "lp_fk_id_grupo_acesso";
            this.lp_fk_id_grupo_acesso.ReadOnly = true;
            this.lp_fk_id_grupo_acesso.Visible = false;
            // 
            // frmFornecedorEndereco
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(900, 620);
            this.Controls.Add(this.pnl_toolStrip);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.pnlEdicaoFornecedorEndereco);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "frmFornecedorEndereco";
            this.Opacity = 0.95D;
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Direcciones del proveedor";
            this.Load += new System.EventHandler(this.frmFornecedorEndereco_Load);
            this.pnl_toolStrip.ResumeLayout(false);
            this.pnl_toolStrip.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvDatos)).EndInit();
            this.pnlEdicaoFornecedorEndereco.ResumeLayout(false);
            this.pnlEdicaoFornecedorEndereco.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
