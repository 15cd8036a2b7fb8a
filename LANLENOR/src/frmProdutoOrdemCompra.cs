/*
 * Holds the state, translation and small UI helpers of a Windows Forms screen that lists
 * purchase-order product lines in dgvDatos, with a second grid, dgvInseriCodigo, alongside. The
 * constructor builds the data-access objects and the shared GetSetGlobal record, hooks the
 * double-click and scroll handlers, and prepares a one-second search timer. It also calls
 * ConfigurarVirtualModeSeAtivo before any rows are requested. OnLoad lets the base class raise
 * Load and then applies translated texts; any exception during translation is logged instead of
 * stopping the form. A host form can keep only the exit button, pin the list to one purchase order
 * through FiltroIdOrdemCompra, and subscribe to ProdutoOrdemCompraSelecionado. The remaining
 * fields keep paging counters, row and colour caches, and a lock with a generation counter for
 * loading rows in virtual mode.
 */
namespace LANLENOR
{
    using FontAwesome.Sharp;
    using Microsoft.VisualBasic.ApplicationServices;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO.Compression;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Runtime.Remoting;
    using System.Runtime.Remoting.Contexts;
    using System.Threading;
    using System.Windows.Forms;
    using static LANLENOR.frmProdutoOrdemCompra;

    public partial class frmProdutoOrdemCompra : Form, LANLENOR.Class.IFormularioTraduzivel
    {
        /// <summary>
        /// Data-access object created in the constructor, separate from the instance below.
        /// </summary>
        private classTblProdutoOrdemCompra mclassTblProdutoOrdemCompra;
        /// <summary>
        /// A second instance of the same class, also created in the constructor, so the two never
        /// share any state held inside the object.
        /// </summary>
        private classTblProdutoOrdemCompra mclassTblProdutoOrdemCompraAsync;
        /// <summary>
        /// Shared record for the current selection; the constructor resets its id_ordem_compra to 0
        /// after ConfigurarVirtualModeSeAtivo runs.
        /// </summary>
        private LANLENOR.GetSetManagement.GetSetGlobal elementList;
        private IContainer components;
        private List<LANLENOR.GetSetManagement.GetSetGlobal> mGetSetGlobal;
        /// <summary>
        /// Row cache built at field initialisation, so it is never null even before the first load.
        /// </summary>
        private System.Collections.Generic.List<object[]> _cacheLinhasGrid = new System.Collections.Generic.List<object[]>();
        /// <summary>
        /// Colour cache kept beside the row cache; it is also created empty at field
        /// initialisation.
        /// </summary>
        private System.Collections.Generic.List<System.Drawing.Color> _cacheCoresLinhas = new System.Collections.Generic.List<System.Drawing.Color>();
        /// <summary>
        /// Starts true, so the asynchronous path is the default until something turns it off.
        /// </summary>
        private bool _modoAssincrono = true;
        /// <summary>
        /// Empty string means no search text has been applied yet.
        /// </summary>
        private string filtroAtual = "";
        /// <summary>
        /// Created in the constructor with a 1000 ms interval and TimerBusca_Tick as its handler;
        /// the constructor does not start it.
        /// </summary>
        private System.Windows.Forms.Timer timerBusca;
        /// <summary>
        /// Page counter, starting at 0 for the first page.
        /// </summary>
        private int paginaAtual = 0;
        /// <summary>
        /// Fixed page size of 32 records for the paged, non-virtual loading.
        /// </summary>
        private const int registrosPorPagina = 32;
        /// <summary>
        /// False until a load is under way; it starts cleared, so the first request is not blocked.
        /// </summary>
        private bool carregandoDados = false;
        /// <summary>
        /// Starts false, meaning more pages may still follow.
        /// </summary>
        private bool isLastPage = false;
        /// <summary>
        /// Virtual mode is on by default; the constructor calls ConfigurarVirtualModeSeAtivo, which
        /// reads this state.
        /// </summary>
        private bool _virtualModoAtivo = true;
        /// <summary>
        /// Starts false, meaning no virtual-mode event handlers have been attached yet.
        /// </summary>
        private bool _virtualModoEventosRegistrados;
        /// <summary>
        /// Block size of 200 rows for virtual-mode loading, larger than the 32-row page used
        /// otherwise.
        /// </summary>
        private const int _pageSizeVirtual = 200;
        /// <summary>
        /// Readonly lock object, so every lock on it uses the same instance for the life of the
        /// form.
        /// </summary>
        private readonly object _lockCargaVirtual = new object();
        private string _filtroPendenteVirtual = "";
        /// <summary>
        /// Generation counter for virtual loads, starting at 0; as an int it can be compared to
        /// tell one load request from an earlier one.
        /// </summary>
        private int _geracaoCargaVirtual;
        private bool _cargaVirtualEmAndamento;
        /// <summary>
        /// Starts false and marks, once set, that the form has closed for the virtual-mode logic.
        /// </summary>
        private bool _formEncerradoVirtual;
        private int _idOCPendenteVirtual;

        private ToolStrip toolStrip1;
        private ToolStripProgressBar toolStripProgressBar;
        private ToolStripLabel toolStripLabel;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripButton tsbSair;
        private ToolStripButton tsbSalvarEnviar;
        private ToolStripButton tsbGuardar;
        private ToolStripButton tsbAdicinar;
        private ToolStripButton tsbSendUpload;
        private ToolStripButton tsbClearUpload;
        private DataGridView dgvDatos;
        private TextBox txt_frmProdutoOrdemCompra_buscar;
        private Panel pnl_frmProdutoOrdemCompra_edt;
        private ToolStripButton tsbAlterar;
        private ToolStripButton tsbExcluir;
        private Label label1;
        private TextBox txtNomeCliente;
        private ToolStripButton tsbExcluirPerm;
        private ToolStripButton tsbRecuperarExcluido;
        private TableLayoutPanel tableLayoutPanel1;
        private Button btnOpenFrmOrdemCompra;
        private Label label7;
        private TextBox txtReferenciaCotizacion;
        private Label label8;
        private TextBox txtComentario;
        private ToolStripLabel tslTotalResultado;
        private ToolStripSeparator tssTotalResultado;
        private ToolStripButton tsbAtualizaGrid;
        private Label label6;
        private DataGridView dgvInseriCodigo;
        private Label label2;
        private TextBox txtId;
        private Panel panel2;
        private Panel panel1;
        private Panel panel3;
        private Panel panel4;
        private Panel panel5;
        private ContextMenuStrip cmtDGVDatos;
        private DataGridViewTextBoxColumn idProdutoOrdemCompra;
        private DataGridViewTextBoxColumn idCodigoProduto;
        private DataGridViewTextBoxColumn codigoProduto_1;
        private DataGridViewTextBoxColumn codigoProduto_2;
        private DataGridViewTextBoxColumn codigoProduto_3;
        private DataGridViewTextBoxColumn codigoProduto_4;
        private DataGridViewTextBoxColumn codigoProduto_5;
        private DataGridViewTextBoxColumn quantidadeProduto;
        private DataGridViewComboBoxColumn tipoNovoRepetido;
        private DataGridViewTextBoxColumn idMaterialInterno;
        private DataGridViewTextBoxColumn materialInterno;
        private DataGridViewTextBoxColumn idFornecedor;
        private DataGridViewTextBoxColumn nomeFornecedor;
        private DataGridViewTextBoxColumn idArquivoGeral;
        private DataGridViewTextBoxColumn codigoArquivoGeral;
        private DataGridViewTextBoxColumn revisaoArquivoGeral;
        private DataGridViewTextBoxColumn idTipoArquivo;
        private DataGridViewTextBoxColumn tipoArquivo;
        private DataGridViewTextBoxColumn idArquivoIndividual;
        private DataGridViewTextBoxColumn arquivoCodigoArquivo;
        private DataGridViewTextBoxColumn arquivoNomeArquivo;
        private DataGridViewTextBoxColumn arquivoRevisao;
        private DataGridViewTextBoxColumn arquivoDataRevisao;
        private DataGridViewTextBoxColumn arquivoRevisaoDescricao;
        private DataGridViewTextBoxColumn arquivoComentario;
        private DataGridViewTextBoxColumn arquivoTamanhoArquivo;
        private DataGridViewTextBoxColumn arquivoTimestamp;
        private DataGridViewTextBoxColumn arquivo_peso_produto;
        private DataGridViewTextBoxColumn id_grupo_acesso;
        private DataGridViewTextBoxColumn id_area_acesso;
        private DataGridViewTextBoxColumn id_posto_acesso;
        private DataGridViewTextBoxColumn idSTL_edt;
        private DataGridViewTextBoxColumn arquivoSTL_edt;
        private DataGridViewTextBoxColumn idTipoArquivo_2edt;
        private DataGridViewTextBoxColumn tipoArquivo_2edt;
        private DataGridViewTextBoxColumn cp_codigo_produto_1_2edt;
        private DataGridViewTextBoxColumn cp_codigo_produto_2_2edt;
        private DataGridViewTextBoxColumn cp_codigo_produto_3_2edt;
        private DataGridViewTextBoxColumn cp_codigo_produto_4_2edt;
        private DataGridViewTextBoxColumn cp_codigo_produto_5_2edt;
        private DataGridViewTextBoxColumn codArquivo_2edt;
        private DataGridViewTextBoxColumn uploadCrypto_2edt;
        private DataGridViewTextBoxColumn megabyteArquivo_2edt;
        private DataGridViewTextBoxColumn id_produto_ordem_compra;
        private DataGridViewTextBoxColumn cp_id_codigo_produto;
        private DataGridViewTextBoxColumn cp_codigo_produto_1;
        private DataGridViewTextBoxColumn cp_codigo_produto_2;
        private DataGridViewTextBoxColumn cp_codigo_produto_3;
        private DataGridViewTextBoxColumn cp_codigo_produto_4;
        private DataGridViewTextBoxColumn cp_codigo_produto_5;
        private DataGridViewTextBoxColumn cp_nome_produto;
        private DataGridViewTextBoxColumn poc_quantidade_produto;
        private DataGridViewTextBoxColumn id_material_produto_fabricante;
        private DataGridViewTextBoxColumn mp_nome;
        private DataGridViewTextBoxColumn poc_fk_id_fornecedor;
        private DataGridViewTextBoxColumn for_razao_social;
        private DataGridViewTextBoxColumn poc_comentario;
        private DataGridViewTextBoxColumn id_tipo_desenho;
        private DataGridViewTextBoxColumn tide_nome;
        private DataGridViewTextBoxColumn id_tipo_maquina;
        private DataGridViewTextBoxColumn tima_nome;
        private DataGridViewTextBoxColumn id_familia_produto;
        private DataGridViewTextBoxColumn fprod_nome;
        private DataGridViewTextBoxColumn id_familia_maquina;
        private DataGridViewTextBoxColumn fmaq_nome;
        private DataGridViewTextBoxColumn id_ordem_compra;
        private DataGridViewTextBoxColumn oc_codigo;
        private DataGridViewTextBoxColumn oc_status_percent;
        private DataGridViewTextBoxColumn oc_local_entrega;
        private DataGridViewTextBoxColumn oc_data_ordem_compra;
        private DataGridViewTextBoxColumn oc_data_recebimento;
        private DataGridViewTextBoxColumn oc_data_divulgacao_interna;
        private DataGridViewTextBoxColumn oc_data_entrega_cliente;
        private DataGridViewTextBoxColumn oc_data_entrega_proveedor;
        private DataGridViewTextBoxColumn oc_status_ordem_compra;
        private DataGridViewTextBoxColumn oc_comentario;
        private DataGridViewTextBoxColumn oc_id_cliente;
        private DataGridViewTextBoxColumn oc_id_login_password;
        private DataGridViewTextBoxColumn oc_excluir;
        private DataGridViewTextBoxColumn oc_ativo;
        private DataGridViewTextBoxColumn cli_nome;
        private DataGridViewTextBoxColumn cli_unidade;
        private DataGridViewTextBoxColumn cli_id_client;
        private DataGridViewTextBoxColumn poc_timestamp;
        private DataGridViewTextBoxColumn poc_fk_id_ordem_compra;
        private DataGridViewTextBoxColumn poc_fk_id_codigo_produto;
        private DataGridViewTextBoxColumn poc_fk_id_material_produto_fabricante;
        private DataGridViewTextBoxColumn poc_id_arquivo_geral;
        private DataGridViewTextBoxColumn codigo_arquivo_geral;
        private DataGridViewTextBoxColumn revisao_arquivo_geral;
        private DataGridViewTextBoxColumn poc_id_arquivo_individual;
        private DataGridViewTextBoxColumn poc_ativar_produto;
        private DataGridViewTextBoxColumn poc_exluir_produto;
        private DataGridViewTextBoxColumn poc_fk_id_company;
        private DataGridViewTextBoxColumn poc_fk_id_login_password;
        private DataGridViewTextBoxColumn id_arquivo;
        private DataGridViewTextBoxColumn arquivo_codigo_arquivo;
        private DataGridViewTextBoxColumn arquivo_nome_arquivo;
        private DataGridViewTextBoxColumn arquivo_revisao;
        private DataGridViewTextBoxColumn arquivo_data_revisao;
        private DataGridViewTextBoxColumn arquivo_revisao_descricao;
        private DataGridViewTextBoxColumn arquivo_comentario;
        private DataGridViewTextBoxColumn arquivo_tamanho_arquivo;
        private DataGridViewTextBoxColumn arquivo_timestamp;
        private DataGridViewTextBoxColumn arquivo_peso_produto_kg;
        private DataGridViewTextBoxColumn pessoa_email;
        private DataGridViewTextBoxColumn pessoa_nome;
        private DataGridViewTextBoxColumn pessoa_sobrenome;
        private DataGridViewTextBoxColumn lp_fk_id_grupo_acesso;
        private DataGridViewTextBoxColumn lp_fk_id_area_acesso;
        private DataGridViewTextBoxColumn lp_fk_id_posto_acesso;
        private DataGridViewTextBoxColumn idSTL;
        private DataGridViewTextBoxColumn arquivoSTL;
        private DataGridViewTextBoxColumn idTipoArquivo_2;
        private DataGridViewTextBoxColumn tipoArquivo_2;
        private DataGridViewTextBoxColumn cp_codigo_produto_1_2;
        private DataGridViewTextBoxColumn cp_codigo_produto_2_2;
        private DataGridViewTextBoxColumn cp_codigo_produto_3_2;
        private DataGridViewTextBoxColumn cp_codigo_produto_4_2;
        private DataGridViewTextBoxColumn cp_codigo_produto_5_2;
        private DataGridViewTextBoxColumn codArquivo_2;
        private DataGridViewTextBoxColumn uploadCrypto_2;
        private DataGridViewTextBoxColumn megabyteArquivo_2;

        /// <summary>
        /// Entry point of LANLENOR.Class.IFormularioTraduzivel. Any exception thrown while texts
        /// are set is logged with this method name and swallowed, so controls already translated
        /// keep their new text and the rest keep the old.
        /// </summary>
        public void AplicarIdioma()
        {
            try { Idioma_AtualizarTextos(); } catch (Exception ex) { Class.ErroHelper.Registrar(ex, "frmProdutoOrdemCompra.AplicarIdioma"); }
        }

        /// <summary>
        /// Each text is looked up by a key of the form
        /// frmProdutoOrdemCompra_&lt;control&gt;_&lt;property&gt; and assigned in order; one
        /// failing lookup stops the remaining assignments.
        /// </summary>
        private void Idioma_AtualizarTextos()
        {
            tsbSair.Text = LANLENOR.Class.LanguageManager.T("frmProdutoOrdemCompra_tsbSair_Text");
            tsbSalvarEnviar.Text = LANLENOR.Class.LanguageManager.T("frmProdutoOrdemCompra_tsbSalvarEnviar_Text");
            tsbGuardar.Text = LANLENOR.Class.LanguageManager.T("frmProdutoOrdemCompra_tsbGuardar_Text");
            tsbAdicinar.Text = LANLENOR.Class.LanguageManager.T("frmProdutoOrdemCompra_tsbAdicinar_Text");
            tsbAlterar.Text = LANLENOR.Class.LanguageManager.T("frmProdutoOrdemCompra_tsbAlterar_Text");
            tsbAlterar.ToolTipText = LANLENOR.Class.LanguageManager.T("frmProdutoOrdemCompra_tsbAlterar_ToolTipText");
            tsbClearUpload.Text = LANLENOR.Class.LanguageManager.T("frmProdutoOrdemCompra_tsbClearUpload_Text");
            tsbExcluir.Text = LANLENOR.Class.LanguageManager.T("frmProdutoOrdemCompra_tsbExcluir_Text");
            tsbExcluir.ToolTipText = LANLENOR.Class.LanguageManager.T("frmProdutoOrdemCompra_tsbExcluir_ToolTipText");
            tsbSendUpload.Text = LANLENOR.Class.LanguageManager.T("frmProdutoOrdemCompra_tsbSendUpload_Text");
            arquivoSTL.HeaderText = LANLENOR.Class.LanguageManager.T("frmProdutoOrdemCompra_arquivoSTL_HeaderText");
            // The columns with suffix _2 are given the same keys as the matching _2edt columns
            // further down, so the two sets of headers always show identical texts.
            idTipoArquivo_2.HeaderText = LANLENOR.Class.LanguageManager.T("frmProdutoOrdemCompra_idTipoArquivo_2edt_HeaderText");
            tipoArquivo_2.HeaderText = LANLENOR.Class.LanguageManager.T("frmProdutoOrdemCompra_tipoArquivo_2edt_HeaderText");
            cp_codigo_produto_1_2.HeaderText = LANLENOR.Class.LanguageManager.T("frmProdutoOrdemCompra_cp_codigo_produto_1_2edt_HeaderText");
            cp_codigo_produto_2_2.HeaderText = LANLENOR.Class.LanguageManager.T("frmProdutoOrdemCompra_cp_codigo_produto_2_2edt_HeaderText");
            cp_codigo_produto_3_2.HeaderText = LANLENOR.Class.LanguageManager.T("frmProdutoOrdemCompra_cp_codigo_produto_3_2edt_HeaderText");
            cp_codigo_produto_4_2.HeaderText = LANLENOR.Class.LanguageManager.T("frmProdutoOrdemCompra_cp_codigo_produto_4_2edt_HeaderText");
            cp_codigo_produto_5_2.HeaderText = LANLENOR.Class.LanguageManager.T("frmProdutoOrdemCompra_cp_codigo_produto_5_2edt_HeaderText");
            codArquivo_2.HeaderText = LANLENOR.Class.LanguageManager.T("frmProdutoOrdemCompra_codArquivo_2edt_HeaderText");
            uploadCrypto_2.HeaderText = LANLENOR.Class.LanguageManager.T("frmProdutoOrdemCompra_uploadCrypto_2edt_HeaderText");
            megabyteArquivo_2.HeaderText = LANLENOR.Class.LanguageManager.T("frmProdutoOrdemCompra_megabyteArquivo_2edt_HeaderText");
            label2.Text = LANLENOR.Class.LanguageManager.T("frmProdutoOrdemCompra_label2_Text");
            label7.Text = LANLENOR.Class.LanguageManager.T("frmProdutoOrdemCompra_label7_Text");
            label8.Text = LANLENOR.Class.LanguageManager.T("frmProdutoOrdemCompra_label8_Text");
            label1.Text = LANLENOR.Class.LanguageManager.T("frmProdutoOrdemCompra_label1_Text");
            label6.Text = LANLENOR.Class.LanguageManager.T("frmProdutoOrdemCompra_label6_Text");
            // The five product-code headers come from global variables, not from the translation
            // table, so they show the configured names whatever the language.
            codigoProduto_1.HeaderText = gv.GlobalVariables.g_nlcNome_1;
            codigoProduto_2.HeaderText = gv.GlobalVariables.g_nlcNome_2;
            codigoProduto_3.HeaderText = gv.GlobalVariables.g_nlcNome_3;
            codigoProduto_4.HeaderText = gv.GlobalVariables.g_nlcNome_4;
            codigoProduto_5.HeaderText = gv.GlobalVariables.g_nlcNome_5;
            quantidadeProduto.HeaderText = LANLENOR.Class.LanguageManager.T("frmProdutoOrdemCompra_quantidadeProduto_HeaderText");
            arquivoSTL_edt.HeaderText = LANLENOR.Class.LanguageManager.T("frmProdutoOrdemCompra_arquivoSTL_edt_HeaderText");
            idTipoArquivo_2edt.HeaderText = LANLENOR.Class.LanguageManager.T("frmProdutoOrdemCompra_idTipoArquivo_2edt_HeaderText");
            tipoArquivo_2edt.HeaderText = LANLENOR.Class.LanguageManager.T("frmProdutoOrdemCompra_tipoArquivo_2edt_HeaderText");
            cp_codigo_produto_1_2edt.HeaderText = LANLENOR.Class.LanguageManager.T("frmProdutoOrdemCompra_cp_codigo_produto_1_2edt_HeaderText");
            cp_codigo_produto_2_2edt.HeaderText = LANLENOR.Class.LanguageManager.T("frmProdutoOrdemCompra_cp_codigo_produto_2_2edt_HeaderText");
            cp_codigo_produto_3_2edt.HeaderText = LANLENOR.Class.LanguageManager.T("frmProdutoOrdemCompra_cp_codigo_produto_3_2edt_HeaderText");
            cp_codigo_produto_4_2edt.HeaderText = LANLENOR.Class.LanguageManager.T("frmProdutoOrdemCompra_cp_codigo_produto_4_2edt_HeaderText");
            cp_codigo_produto_5_2edt.HeaderText = LANLENOR.Class.LanguageManager.T("frmProdutoOrdemCompra_cp_codigo_produto_5_2edt_HeaderText");
            codArquivo_2edt.HeaderText = LANLENOR.Class.LanguageManager.T("frmProdutoOrdemCompra_codArquivo_2edt_HeaderText");
            uploadCrypto_2edt.HeaderText = LANLENOR.Class.LanguageManager.T("frmProdutoOrdemCompra_uploadCrypto_2edt_HeaderText");
            megabyteArquivo_2edt.HeaderText = LANLENOR.Class.LanguageManager.T("frmProdutoOrdemCompra_megabyteArquivo_2edt_HeaderText");
            this.Text = LANLENOR.Class.LanguageManager.T("frmProdutoOrdemCompra_Form_Text");
            tsbRecuperarExcluido.Text = LANLENOR.Class.LanguageManager.T("frmProdutoOrdemCompra_tsbRecuperarExcluido_Text");
            tsbAdicinar.ToolTipText = LANLENOR.Class.LanguageManager.T("frmProdutoOrdemCompra_tsbAdicinar_ToolTipText");
            tsbExcluirPerm.ToolTipText = LANLENOR.Class.LanguageManager.T("frmProdutoOrdemCompra_tsbExcluirPerm_ToolTipText");
            tsbRecuperarExcluido.ToolTipText = LANLENOR.Class.LanguageManager.T("frmProdutoOrdemCompra_tsbRecuperarExcluido_ToolTipText");
            tsbAtualizaGrid.ToolTipText = LANLENOR.Class.LanguageManager.T("frmProdutoOrdemCompra_tsbAtualizaGrid_ToolTipText");
            tsbClearUpload.ToolTipText = LANLENOR.Class.LanguageManager.T("frmProdutoOrdemCompra_tsbClearUpload_ToolTipText");
            // The total-results label is rebuilt last through the shared helper, after all the
            // other texts.
            LANLENOR.Class.complexClass.reemitirTotalResultadoIdioma(tslTotalResultado);
        }
        /// <summary>
        /// base.OnLoad raises the Load event first; texts are applied afterwards, so any text a
        /// Load handler sets on these controls is overwritten by the translation.
        /// </summary>
        protected override void OnLoad(EventArgs e) { base.OnLoad(e); AplicarIdioma(); }
        public bool ExecuteCellDoubleClick { get; set; } = true;
        private const int _posicaoMatrizParteSistemaProdutoOrdemCompra = 24;

        /// <summary>
        /// InitializeComponent must run first, because every later line uses controls it creates,
        /// such as dgvDatos.
        /// </summary>
        public frmProdutoOrdemCompra()
        {
            this.InitializeComponent();
            // Applies the shared row-selection colour before any rows exist, so the first loaded
            // rows already use it.
            LANLENOR.Class.complexClass.aplicarCorSelecaoLinhaDataGrid(this.dgvDatos);
            this.dgvDatos.CellDoubleClick += dgvDatos_CellDoubleClick;
            this.mclassTblProdutoOrdemCompra = new classTblProdutoOrdemCompra();
            this.mclassTblProdutoOrdemCompraAsync = new classTblProdutoOrdemCompra();
            this.elementList = new LANLENOR.GetSetManagement.GetSetGlobal();
            this.mGetSetGlobal = new List<LANLENOR.GetSetManagement.GetSetGlobal>();
            // Runs after both data-access objects and the shared record exist, so virtual-mode
            // setup can rely on them.
            ConfigurarVirtualModeSeAtivo();
            this.elementList.id_ordem_compra = 0;
            this.timerBusca = new System.Windows.Forms.Timer();
            // A 1000 ms interval: one second must pass after the timer starts before
            // TimerBusca_Tick runs.
            this.timerBusca.Interval = 1000;
            this.timerBusca.Tick += TimerBusca_Tick;
            this.dgvDatos.Scroll += dgvDatos_Scroll;
        }

        /// <summary>
        /// Uses dtp.Tag as a bool flag meaning a date is shown. Tag must hold a bool before the
        /// first Enter or Click, because casting a null Tag to bool throws a
        /// NullReferenceException.
        /// </summary>
        private void ConfigurarDataPicker(DateTimePicker dtp)
        {
            /* Entrou no DatePicker = formata a data */
            dtp.Enter += (sender, e) =>
            {
                // On entry with no date shown, switch to the short date format and raise the flag,
                // so the value becomes visible for editing.
                if ((bool)dtp.Tag == false)
                {
                    dtp.Format = DateTimePickerFormat.Short;
                    dtp.Tag = true;
                }
            };
            /* Saiu do DatePicker = se estiver vazio, esconde o dd/mm/aaaa */
            dtp.Leave += (s, ev) =>
            {
                // Only a value equal to DateTimePicker.MinimumDateTime counts as empty. A
                // single-space custom format then makes the box look blank and the flag is
                // cleared; any other date stays visible.
                if (dtp.Value == DateTimePicker.MinimumDateTime)
                {
                    dtp.Format = DateTimePickerFormat.Custom;
                    dtp.CustomFormat = " ";
                    dtp.Tag = false;
                }
            };

            /* Clique no calendario = abre o DatePicker */
            dtp.Click += (s, ev) =>
            {
                // While no date is shown, a click sends F4, the key that drops down the calendar
                // of a focused DateTimePicker.
                if ((bool)dtp.Tag == false)
                {
                    System.Windows.Forms.SendKeys.Send("{F4}");
                }
            };
        }

        /// <summary>
        /// Acts on txtNomeCliente, whatever the handler name says. Assigning the upper-cased text
        /// resets the caret, so it is moved back to the end; typing "ab" gives "AB" with the caret
        /// at 2. An edit in the middle of the text also leaves the caret at the end.
        /// </summary>
        private void TxtfrmProdutoOrdemCompraUnidade_TextChanged(object sender, EventArgs e)
        {
            this.txtNomeCliente.Text = this.txtNomeCliente.Text.ToUpper();
            this.txtNomeCliente.SelectionStart = this.txtNomeCliente.Text.Length;
        }

        /// <summary>
        /// Same upper-casing for txtComentario: "ok" becomes "OK", and the caret is put back at
        /// position 2 so typing continues at the end.
        /// </summary>
        private void TxtfrmProdutoOrdemCompraComentario_TextChanged(object sender, EventArgs e)
        {
            this.txtComentario.Text = this.txtComentario.Text.ToUpper();
            this.txtComentario.SelectionStart = this.txtComentario.Text.Length;
        }

        public event ClientSelectedEventHandler ClientSelected;
        public event ProdutoOrdemCompraSelecionadoEventHandler ProdutoOrdemCompraSelecionado;
        public double ChildFormOpacity { get; set; }
        public bool PanelEditVisible { get; set; }
        public bool PanelToolStripVisible { get; set; }

        /// <summary>
        /// The null-conditional call makes raising the event a no-op when nothing is subscribed;
        /// being virtual, a derived form can add work around it.
        /// </summary>
        protected virtual void OnProdutoOrdemCompraSelecionado(ProdutoOrdemCompraSelecionadoEventArgs e)
        {
            ProdutoOrdemCompraSelecionado?.Invoke(this, e);
        }

        /// <summary>
        /// Returns "" when dgvDatos has no column with that name or when the cell value is null.
        /// rowIndex is not checked, so an index outside the rows throws an
        /// ArgumentOutOfRangeException.
        /// </summary>
        private string ValorCelulaPorNome(int rowIndex, string nomeColuna)
        {
            if (!this.dgvDatos.Columns.Contains(nomeColuna))
            {
                return "";
            }

            // A cell holding the integer 15 is returned as "15"; a DBNull value gives its own
            // ToString result, not null.
            return this.dgvDatos.Rows[rowIndex].Cells[nomeColuna].Value?.ToString() ?? "";
        }
        /// <summary>
        /// False by default, leaving the full toolbar in place.
        /// </summary>
        public bool ManterSomenteBotaoSair { get; set; } = false;

        /// <summary>
        /// Does nothing unless ManterSomenteBotaoSair is true. Otherwise it removes every
        /// ToolStripButton except tsbSair and keeps separators, labels and the progress bar.
        /// </summary>
        private void AplicarModoSomenteBotaoSair()
        {
            if (!ManterSomenteBotaoSair)
            {
                return;
            }

            // Walking from the last index down means RemoveAt never shifts an item that has not
            // been checked yet. With [tsbSair, separator, tsbGuardar], index 2 is removed, then 1
            // and 0 are kept.
            for (int indice = toolStrip1.Items.Count - 1; indice >= 0; indice--)
            {
                if (!(toolStrip1.Items[indice] is ToolStripButton) || toolStrip1.Items[indice] == tsbSair)
                {
                    continue;
                }

                toolStrip1.Items.RemoveAt(indice);
            }
        }
        /// <summary>
        /// Values of 0 or below mean no fixed purchase order; AplicarFiltroFixoDeOrdemCompra then
        /// returns without change.
        /// </summary>
        public int FiltroIdOrdemCompra { get; set; } = 0;
        /// <summary>
        /// True only while txtId.Text is being set by AplicarFiltroFixoDeOrdemCompra, so code run
        /// synchronously by that assignment can tell it apart from typing.
        /// </summary>
        private bool _aplicandoFiltroFixoDeOrdemCompra;

        private void AplicarFiltroFixoDeOrdemCompra()
        {
            if (FiltroIdOrdemCompra <= 0)
            {
                return;
            }

            // With a positive id such as 57, txtId.Text becomes "57" while the flag is raised.
            _aplicandoFiltroFixoDeOrdemCompra = true;
            try
            {
                this.txtId.Text = FiltroIdOrdemCompra.ToString();
            }
            finally
            {
                _aplicandoFiltroFixoDeOrdemCompra = false;
            }

            // Collapses row 1 of tableLayoutPanel1 to an absolute height of zero, hiding its
            // contents while the filter is fixed. RowStyles must hold at least two entries, or the
            // index throws.
            tableLayoutPanel1.RowStyles[1].SizeType = SizeType.Absolute;
            tableLayoutPanel1.RowStyles[1].Height = 0F;
        }
    }
}
