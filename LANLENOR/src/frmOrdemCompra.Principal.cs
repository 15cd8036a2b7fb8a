/*
 * Lists the rows of the ordem_compra table in dgvDatos and edits them through text boxes and date
 * pickers that can be left blank, with toolbar actions to insert, update, soft-delete, restore and
 * permanently delete records of the logged-in company. With _modoAssincrono set,
 * cargarVirtualOrdemCompra bumps a generation counter and one background worker pages through
 * consultaGetSetGlobal 200 rows at a time. Each page is sent back with BeginInvoke into a string
 * cache that CellValueNeeded and RowPrePaint read; the other path, CargarAsync, appends 32-row
 * pages straight into Rows. A row click copies its cells into elementList and the editors, and the
 * write handlers read elementList, then reload the grid and clear the fields. Opened with
 * HidePanel or an opacity, the form drops its write buttons, and with ExecuteCellDoubleClick a
 * double click raises CodigoSelecionado and closes.
 */
using FontAwesome.Sharp;
using Microsoft.VisualBasic;
using LANLENOR.Class;
using LANLENOR.Visual;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using static gv.GlobalVariables;

namespace LANLENOR
{
    public partial class frmOrdemCompra : Form
    {
        /// <summary>
        /// Row height in pixels written to dgvDatos.RowTemplate before rows are added, both in
        /// OtimizarRenderizacaoGrid and inside each append loop; being public static, a change made
        /// elsewhere applies to rows added afterwards.
        /// </summary>
        public static int ROW_HEIGTH = 20;

        /// <summary>
        /// Child tables that hold an ordem_compra id, each given as a label from LanguageManager.T,
        /// a table name and the referencing column. The same array feeds the read-only check in
        /// tsbExcluirPerm_Click and both guarded delete calls, so a table added here makes every
        /// permanent delete refuse an order still referenced from it.
        /// </summary>
        private static readonly VinculoInternoDef[] _mapaVinculosInternosOrdemCompra = new VinculoInternoDef[]
        {
            VinculoInternoDef.Direto(LanguageManager.T("tx_bf6ea2fded"), "produto_ordem_compra", "poc_fk_id_ordem_compra"),
            VinculoInternoDef.Direto(LanguageManager.T("tx_f584fec3fb"), "registro_dispositivo", "rd_id_ordem_compra"),
            VinculoInternoDef.Direto(LanguageManager.T("vinculo_cronogramas"), "cronograma", "crg_fk_id_ordem_compra"),
            VinculoInternoDef.Direto(LanguageManager.T("vinculo_diario_cotizacao"), "cotizacao_diario", "cdi_fk_id_ordem_compra")
        };

        /// <summary>
        /// Data access object used on the UI thread for paged queries, totals, single-record reads
        /// and duplicate checks; the virtual worker uses mclassTblOrdemCompraAsync and CargarAsync
        /// builds its own per task, so this one is not touched off the UI thread.
        /// </summary>
        private classTblOrdemCompra mclassTblOrdemCompra;
        /// <summary>
        /// The selected order: the row click fills id_ordem_compra, oc_id_cliente and
        /// oc_id_arquivo, carregarDadosFormularioParaVariavelElementList copies the editors into
        /// the rest, and the write handlers read from it. An id_ordem_compra of 0 means nothing is
        /// selected, and validaDados then blocks update, delete and restore.
        /// </summary>
        private GetSetManagement.GetSetGlobal elementList;
        private List<GetSetManagement.GetSetGlobal> mGetSetGlobal;
        /// <summary>
        /// Debounce timer for the search box, set up in the constructor.
        /// </summary>
        private Timer timerBusca;
        /// <summary>
        /// Paging state for the non-virtual path: offset = paginaAtual * registrosPorPagina, so
        /// paginaAtual 2 starts at offset 64. carregandoDados stops a second request while a page
        /// is in flight; isLastPage stops requests after an empty page until a reload resets it.
        /// </summary>
        private int paginaAtual = 0;
        private const int registrosPorPagina = 32;
        private bool carregandoDados = false;
        private bool isLastPage = false;
        /// <summary>
        /// Total row count for the current filter, written by PrecarregarTotalRegistros and by the
        /// virtual worker.
        /// </summary>
        private int _totalRegistrosOC;
        private string filtroAtual = "";
        /// <summary>
        /// Ranking per area id, filled lazily by ObterRankingComCache and seeded from rankings
        /// computed off the UI thread; PrecarregarCacheRankingArea empties it during Load.
        /// </summary>
        private Dictionary<int, int> _cacheRankingArea = new Dictionary<int, int>();
        /// <summary>
        /// Incremented with Interlocked.Increment by each CargarAsync call; a page whose captured
        /// number no longer matches when it reaches the UI thread is discarded.
        /// </summary>
        private int _geracaoCarregamento = 0;
        private readonly object _lockCargaAsync = new object();
        /// <summary>
        /// String columns per cached row; SerializarItemParaCache fills indexes 0 to 19 and
        /// CellValueNeeded uses the grid column index directly, so a new grid column needs both a
        /// larger count and a new cols entry.
        /// </summary>
        private const int _colunasCacheGrid = 20;
        /// <summary>
        /// Virtual-mode store: one string array per loaded record, visible or not. _indicesVisiveis
        /// maps a grid row to a position here and _mapaIdOcParaLinhaVisivel maps an order id to its
        /// grid row. Example: records A, B, C with B hidden give cache [A, B, C], visible [0, 2]
        /// and map {A:0, C:1}.
        /// </summary>
        private List<String[]> _cacheGridStrings = new List<String[]>();
        private List<int> _indicesVisiveis = new List<int>();
        private Dictionary<int, int> _mapaIdOcParaLinhaVisivel = new Dictionary<int, int>();
        private bool _virtualModeAtivo = false;
        /// <summary>
        /// Permission-matrix position sent to getVisibilidadeBotoesCRUDSistema for the toolbar and,
        /// when ExecuteCellDoubleClick is false, to the row-visibility check.
        /// </summary>
        private const int _posicaoMatrizParteSistemaOrdemCompra = 23;
        private const int _scrollPreloadMargin = 50;
        /// <summary>
        /// True loads through the virtual-mode worker; false loads 32-row pages with CargarAsync
        /// and fetches more on scroll.
        /// </summary>
        private bool _modoAssincrono = true;
        /// <summary>
        /// Guards _geracaoCargaVirtual, _cargaVirtualEmAndamento, _filtroPendenteVirtual and
        /// _formEncerradoVirtual, which the UI thread, the worker and queued BeginInvoke callbacks
        /// all share. Each reload request increments the generation; work carrying an older number
        /// stops or is dropped.
        /// </summary>
        private readonly object _lockCargaVirtual = new object();
        private int _geracaoCargaVirtual = 0;
        private bool _cargaVirtualEmAndamento = false;
        private string _filtroPendenteVirtual = "";
        /// <summary>
        /// Rows per query in the virtual worker; a page shorter than this ends the pass.
        /// </summary>
        private const int _pageSizeVirtual = 200;
        /// <summary>
        /// Back colour per visible grid row, appended in the same order as _indicesVisiveis, so
        /// entry i paints row i in dgvDatos_RowPrePaintVirtual.
        /// </summary>
        private List<Color> _cacheCoresLinhas = new List<Color>();
        /// <summary>
        /// Data access object used only from the virtual worker thread, kept apart from the
        /// UI-thread instance.
        /// </summary>
        private classTblOrdemCompra mclassTblOrdemCompraAsync = new classTblOrdemCompra();
        /// <summary>
        /// Set when the form closes; the worker and every queued UI callback test it under
        /// _lockCargaVirtual and stop, so no page or progress reaches a closed form.
        /// </summary>
        private volatile bool _formEncerradoVirtual = false;

        /// <summary>
        /// When true, Load collapses the edit row, hides the edit panel and removes the write
        /// buttons.
        /// </summary>
        public bool HidePanel { get; set; }

        /// <summary>
        /// True makes a double click return the row through CodigoSelecionado and close the form;
        /// false ignores double clicks and makes f_PosicaoMatrizLinhasDoGrid return
        /// _posicaoMatrizParteSistemaOrdemCompra.
        /// </summary>
        public bool ExecuteCellDoubleClick { get; set; } = true;

        /// <summary>
        /// Wires the editors: the three text boxes force upper case, each date picker starts blank
        /// with Tag false, and a timer debounces the search box; the Scroll handler drives page
        /// loading only on the non-virtual path.
        /// </summary>
        public frmOrdemCompra()
        {
            InitializeComponent();
            LANLENOR.Class.complexClass.aplicarCorSelecaoLinhaDataGrid(dgvDatos);
            // Remove o handler antes de conectar para nao registrar o duplo clique duas vezes.
            this.dgvDatos.CellDoubleClick -= this.dgvDatos_CellDoubleClick;
            this.dgvDatos.CellDoubleClick += new DataGridViewCellEventHandler(this.dgvDatos_CellDoubleClick);
            this.mclassTblOrdemCompra = new classTblOrdemCompra();
            this.elementList = new GetSetManagement.GetSetGlobal();
            this.mGetSetGlobal = new List<GetSetManagement.GetSetGlobal>();
            txtOrdemCompra.TextChanged += new EventHandler(this.Txt_frmOrdemCompra_Descricao_TextChanged);
            this.txtNomeCliente.TextChanged += new EventHandler(this.TxtfrmOrdemCompraUnidade_TextChanged);
            this.txtComentario.TextChanged += new EventHandler(this.TxtfrmOrdemCompraComentario_TextChanged);
            this.dtpDataOrdemCompra.Format = DateTimePickerFormat.Custom;
            // A CustomFormat of one space makes the picker display nothing, and Tag false records
            // that state. carregarDadosFormularioParaVariavelElementList reads that whitespace
            // Text as a null date.
            this.dtpDataOrdemCompra.CustomFormat = " ";
            dtpDataOrdemCompra.Tag = false;
            this.dtpDataRecebimento.Format = DateTimePickerFormat.Custom;
            this.dtpDataRecebimento.CustomFormat = " ";
            dtpDataRecebimento.Tag = false;
            this.dtpDataDivulgacaoInterna.Format = DateTimePickerFormat.Custom;
            this.dtpDataDivulgacaoInterna.CustomFormat = " ";
            dtpDataDivulgacaoInterna.Tag = false;
            this.dtpDataEntregaCliente.Format = DateTimePickerFormat.Custom;
            this.dtpDataEntregaCliente.CustomFormat = " ";
            dtpDataEntregaCliente.Tag = false;
            this.dtpDataEntregaProveedor.Format = DateTimePickerFormat.Custom;
            this.dtpDataEntregaProveedor.CustomFormat = " ";
            dtpDataEntregaProveedor.Tag = false;
            // The handlers added here unbox Tag as bool, so each picker's Tag is set to false
            // above before these calls.
            ConfigurarDataPicker(dtpDataOrdemCompra);
            ConfigurarDataPicker(dtpDataRecebimento);
            ConfigurarDataPicker(dtpDataDivulgacaoInterna);
            ConfigurarDataPicker(dtpDataEntregaCliente);
            ConfigurarDataPicker(dtpDataEntregaProveedor);
            this.elementList.id_ordem_compra = 0;
            // Each keystroke restarts the timer, so TimerBusca_Tick reloads once, 1000 ms after
            // the last change.
            timerBusca = new Timer();
            timerBusca.Interval = 1000;
            timerBusca.Tick += TimerBusca_Tick;
            // OPTIMIZED: Adicionar detecção de scroll para pré-carregamento
            this.dgvDatos.Scroll += new ScrollEventHandler(this.dgvDatos_Scroll);

        }
        /// <summary>
        /// Blank-date behaviour driven by Tag: entering a blank picker switches it to the short
        /// date format and sets Tag true; leaving with Value equal to
        /// DateTimePicker.MinimumDateTime blanks it again; a click while blank sends F4, which
        /// opens the drop-down calendar of the focused picker.
        /// </summary>
        private void ConfigurarDataPicker(DateTimePicker dtp)
        {
            dtp.Enter += delegate
            {
                if (!(bool)dtp.Tag)
                {
                    dtp.Format = DateTimePickerFormat.Short;
                    dtp.Tag = true;
                }
            };
            dtp.Leave += delegate (object s, EventArgs ev)
            {
                if (dtp.Value == DateTimePicker.MinimumDateTime)
                {
                    dtp.Format = DateTimePickerFormat.Custom;
                    dtp.CustomFormat = " ";
                    dtp.Tag = false;
                }
            };
            dtp.Click += delegate (object s, EventArgs ev)
            {
                if (!(bool)dtp.Tag)
                {
                    SendKeys.Send("{F4}");
                }
            };
        }
        /// <summary>
        /// Forces the order code to upper case while typing. Replacing Text moves the caret to the
        /// start, so SelectionStart is put back at the end and typing continues in place.
        /// </summary>
        private void Txt_frmOrdemCompra_Descricao_TextChanged(object sender, EventArgs e)
        {
            txtOrdemCompra.Text = txtOrdemCompra.Text.ToUpper();
            txtOrdemCompra.SelectionStart = txtOrdemCompra.Text.Length;
        }
        /// <summary>
        /// Same upper-casing and caret restore for the client name box.
        /// </summary>
        private void TxtfrmOrdemCompraUnidade_TextChanged(object sender, EventArgs e)
        {
            txtNomeCliente.Text = txtNomeCliente.Text.ToUpper();
            txtNomeCliente.SelectionStart = txtNomeCliente.Text.Length;
        }
        /// <summary>
        /// Same upper-casing and caret restore for the comment box.
        /// </summary>
        private void TxtfrmOrdemCompraComentario_TextChanged(object sender, EventArgs e)
        {
            txtComentario.Text = txtComentario.Text.ToUpper();
            txtComentario.SelectionStart = txtComentario.Text.Length;
        }
        /// <summary>
        /// A value above 0 makes Load apply it as the form opacity and treat the form as an
        /// embedded selector; PanelEditVisible then decides whether the edit row stays.
        /// </summary>
        public double ChildFormOpacity { get; set; }
        public bool PanelEditVisible { get; set; }
        public bool PanelToolStripVisible { get; set; }
        public event ClientSelectedEventHandler ClientSelected;
        /// <summary>
        /// When true, AplicarModoSomenteBotaoSair strips every toolbar button except tsbSair during
        /// Load.
        /// </summary>
        public bool ManterSomenteBotaoSair { get; set; }
        /// <summary>
        /// Walks the toolbar from the last item down because RemoveAt shifts later items left, and
        /// a forward walk would skip the item after each removal. Only ToolStripButton items other
        /// than tsbSair go; separators, labels and other item types stay.
        /// </summary>
        private void AplicarModoSomenteBotaoSair()
        {
            if (!ManterSomenteBotaoSair) return;
            for (int i = this.toolStrip1.Items.Count - 1; i >= 0; i--)
            {
                if (this.toolStrip1.Items[i] is ToolStripButton && this.toolStrip1.Items[i] != this.tsbSair)
                {
                    this.toolStrip1.Items.RemoveAt(i);
                }
            }
        }
        /// <summary>
        /// Load order: layout, CRUD button visibility, removal of buttons for the exit-only and
        /// selector modes, grid tuning, ranking cache reset, then the first load. Removed items are
        /// off the toolbar, so later Visible changes from cargarBotao or a row click do not bring
        /// them back.
        /// </summary>
        private void frmOrdemCompra_Load(object sender, EventArgs e)
        {
            // Row 0 holds the edit panel; Absolute sizing with height 0 collapses it.
            if (HidePanel)
            {
                tableLayoutPanel1.RowStyles[0].Height = 0;
                tableLayoutPanel1.RowStyles[0].SizeType = SizeType.Absolute;
            }
            // Row 3 is fixed at 25 pixels, outer columns 0 and 21 at 8 pixels, and row 2 takes 100
            // percent of the remaining height.
            tableLayoutPanel1.RowStyles[3].SizeType = SizeType.Absolute;
            tableLayoutPanel1.RowStyles[3].Height = 25;
            tableLayoutPanel1.ColumnStyles[0].SizeType = SizeType.Absolute;
            tableLayoutPanel1.ColumnStyles[0].Width = 8;
            tableLayoutPanel1.ColumnStyles[21].SizeType = SizeType.Absolute;
            tableLayoutPanel1.ColumnStyles[21].Width = 8;
            tableLayoutPanel1.RowStyles[2].SizeType = SizeType.Percent;
            tableLayoutPanel1.RowStyles[2].Height = 100;
            // An empty bottom-anchored panel placed in column 0, row 2.
            Panel panelV = new Panel();
            panelV.Anchor = AnchorStyles.Bottom;
            tableLayoutPanel1.Controls.Add(panelV, 0, 2);
            this.cargarBotao();
            this.AplicarModoSomenteBotaoSair();
            // Seletores embutidos (HidePanel/ChildFormOpacity) nao gravam: remove os botoes de gravacao.
            this.RemoverBotoesGravacaoSeletor();
            OtimizarRenderizacaoGrid();
            PrecarregarCacheRankingArea();
            // The virtual path reads the search box and counts rows itself; the other path needs
            // the total first and then asks for the first 32-row page.
            if (_modoAssincrono)
            {
                AtivarPipelineVirtualAssincrono();
                cargarVirtualOrdemCompra();
            }
            else
            {
                PrecarregarTotalRegistros("");
                CargarAsync("");
            }

            // With an opacity set the form is shown as a child; unless PanelEditVisible, its edit
            // row is collapsed as well.
            if (ChildFormOpacity > 0)
            {
                this.Opacity = ChildFormOpacity;
                if (!PanelEditVisible)
                {
                    this.tableLayoutPanel1.RowStyles[0].Height = 0;
                    this.tableLayoutPanel1.RowStyles[0].SizeType = SizeType.Absolute;
                }
            }
            pnl_frmOrdemCompra_edt.Visible = !HidePanel;
        }

        // Quando a tela abre como seletor embutido (HidePanel / ChildFormOpacity), remove os botoes
        // de gravacao do toolbar. Sair, limpar campos e atualizar grid permanecem.
        private void RemoverBotoesGravacaoSeletor()
        {
            // Either a positive ChildFormOpacity or HidePanel counts as selector mode.
            if (ChildFormOpacity <= 0 && !HidePanel)
            {
                return;
            }
            ToolStripItem[] botoesGravacao = new ToolStripItem[]
            {
                tsbAdicinar, tsbAlterar, tsbExcluir, tsbExcluirPerm,
                tsbRecuperarExcluido, tsbSalvarEnviar, tsbGuardar, tsbSendUpload
            };
            // The null and Contains checks let this run after AplicarModoSomenteBotaoSair has
            // already removed some of these buttons.
            foreach (ToolStripItem btn in botoesGravacao)
            {
                if (btn != null && toolStrip1.Items.Contains(btn))
                {
                    toolStrip1.Items.Remove(btn);
                }
            }
        }

        /// <summary>
        /// The null-conditional call does nothing when no handler is attached.
        /// </summary>
        protected virtual void OnClientSelected(ClientSelectedEventArgs e)
        {
            ClientSelected?.Invoke(this, e);
        }

        /// <summary>
        /// Retorna a posição te parte em que ocorre a seleção das linhas de dataGrid.
        /// </summary>
        private int f_PosicaoMatrizLinhasDoGrid()
        {
            // Em modo de selecao (ExecuteCellDoubleClick == false) usa a posicao desta tela.
            return ExecuteCellDoubleClick ? 9 : _posicaoMatrizParteSistemaOrdemCompra;
        }

        /// <summary>
        /// Sets the five CRUD buttons from the permission lookup for this form's matrix position
        /// and the user's area g_IdAreaAcesso; dgvDatos_CellClick repeats the lookup with the
        /// clicked row's area.
        /// </summary>
        private void cargarBotao()
        {
            complexClass handBtn = new complexClass();
            int posicaoMatrizParteSistema = _posicaoMatrizParteSistemaOrdemCompra;
            int posicaoMatrizNiveisUsuario = 1;
            int tamanhoAtualMatriz = 1;
            int idAreaAcesso = g_IdAreaAcesso;

            GetSetManagement.GetSetGlobal gsg = handBtn.getVisibilidadeBotoesCRUDSistema(posicaoMatrizParteSistema, posicaoMatrizNiveisUsuario, tamanhoAtualMatriz, idAreaAcesso);

            this.tsbAdicinar.Visible = gsg.visibilidadeTSBbAdicinar;
            this.tsbAlterar.Visible = gsg.visibilidadeTSBAlterar;
            this.tsbExcluir.Visible = gsg.visibilidadeTSBExcluir;
            this.tsbExcluirPerm.Visible = gsg.visibilidadeTSBExcluirPerm;
            this.tsbRecuperarExcluido.Visible = gsg.visibilidadeTSBRecuperarExcluido;
        }
        /// <summary>
        /// Synchronous page load on the UI thread: queries 32 records at offset paginaAtual * 32,
        /// appends each one the visibility check accepts with its status colour, then advances
        /// paginaAtual. An empty result sets isLastPage, so later calls return at once until a
        /// reload resets it.
        /// </summary>
        private void cargar(string filtro = "")
        {
            if (carregandoDados || isLastPage)
                return;
            carregandoDados = true;
            int offset = paginaAtual * registrosPorPagina;

            Console.WriteLine($"paginaAtual: " + paginaAtual.ToString());
            Console.WriteLine($"registrosPorPagina: " + registrosPorPagina.ToString());
            Console.WriteLine($"offset: " + offset.ToString());

            var resultado = mclassTblOrdemCompra.consultaGetSetGlobal(filtro, registrosPorPagina, offset);
            if (resultado.Count == 0)
            {
                isLastPage = true;
                carregandoDados = false;
                return;
            }

            var complexClass = new complexClass();
            for (int i = 0; i < resultado.Count; i++)
            {
                dgvDatos.RowTemplate.Height = ROW_HEIGTH;
                int idArea = resultado[i].lp_fk_id_area_acesso;
                int ranking = ObterRankingComCache(idArea);
                var item = resultado[i];
                int oc_excluir = item.oc_excluir;
                int oc_ativo = item.oc_ativo;
                int dataGridCount = dgvDatos.Rows.Count;

                // The page-relative index and the current grid row count go to the check; only a
                // result of 1 adds the row.
                var ident = complexClass.getVisibilidadeLinhaDataGrid(i, ranking, oc_excluir, oc_ativo, dataGridCount);
                int visi = ident.visibilidadeLinhaDataGrid;
                if (visi == 1)
                {
                    mclassTblOrdemCompra.AdicionarLinhaAoDataGridView(dgvDatos, item);
                    // The row just appended is the last one, so it takes the colour returned by
                    // the check.
                    var linhaJustAdded = dgvDatos.Rows[dgvDatos.Rows.Count - 1];
                    linhaJustAdded.DefaultCellStyle.BackColor = ident.statusLinhaColor;
                }
            }
            paginaAtual++;
            tslTotalResultado.Text = LanguageManager.T("comum_total_prefijo") + dgvDatos.Rows.Count;
            carregandoDados = false;
        }
        /// <summary>
        /// Limpa o cache local de ranking por área.
        /// </summary>
        private void PrecarregarCacheRankingArea()
        {
            try
            {
                // Rankings are filled again on demand by ObterRankingComCache or copied in from
                // pages loaded in the background.
                _cacheRankingArea.Clear();
            }
            catch (Exception ex)
            {
                Console.WriteLine("PrecarregarCacheRankingArea: " + ex.Message);
            }
        }

        /// <summary>Retorna posicao no ranking de privilegios do usuario, com cache local (Dictionary).</summary>
        private int ObterRankingComCache(int idArea)
        {
            // Memoizes ObterPosicaoRanking per area: a 32-row page spread over 3 areas costs 3
            // lookups, not 32, and later pages reuse them until the cache is cleared.
            if (_cacheRankingArea.TryGetValue(idArea, out int cached))
                return cached;
            var complexClass = new complexClass();
            int ranking = complexClass.ObterPosicaoRanking(idArea);
            _cacheRankingArea[idArea] = ranking;
            return ranking;
        }

        private void OtimizarRenderizacaoGrid()
        {
            // DoubleBuffered is protected on Control, so it is set through reflection with
            // NonPublic and Instance binding; a failure is only logged and the grid keeps drawing
            // unbuffered.
            try
            {
                // Habilita double-buffering (não suportado nativamente em alguns WinForms puros; ignoramos erro)
                typeof(DataGridView).InvokeMember("DoubleBuffered",
                    BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.SetProperty,
                    null, dgvDatos, new object[] { true });
            }
            catch (Exception ex)
            {
                Console.WriteLine("OtimizarRenderizacaoGrid (DoubleBuffered): " + ex.Message);
            }
            try
            {
                // Desabilita recálculo de layout pesado durante append
                dgvDatos.RowTemplate.Height = ROW_HEIGTH;
                // With automatic column and row sizing off, appending rows does not re-measure
                // cells; widths stay as set and heights come from RowTemplate.
                dgvDatos.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.None;
                dgvDatos.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.None;
            }
            catch (Exception ex)
            {
                Console.WriteLine("OtimizarRenderizacaoGrid (AutoSize): " + ex.Message);
            }
        }

        /// <summary>
        /// Consulta o total de registros do grid para o filtro informado.
        /// </summary>
        private void PrecarregarTotalRegistros(string filtro)
        {
            try
            {
                // On failure the exception is logged and _totalRegistrosOC keeps its previous
                // value.
                _totalRegistrosOC = mclassTblOrdemCompra.ConsultarTotalRegistrosGrid(filtro);
                Console.WriteLine($"PrecarregarTotalRegistros: _totalRegistrosOC = {_totalRegistrosOC}");
            }
            catch (Exception ex)
            {
                Console.WriteLine("PrecarregarTotalRegistros: " + ex.Message);
            }
        }

        /// <summary>
        /// Carrega uma página inteira em background (Task.Run) e atualiza o DataGridView
        /// no UI thread via BeginInvoke.
        /// </summary>
        private void CargarAsync(string filtro = "")
        {
            // Only one page is in flight at a time: the flag is released by
            // AplicarPaginaCargarAsync's finally, or below when the result cannot be sent to the
            // UI thread.
            if (carregandoDados || isLastPage)
                return;
            carregandoDados = true;
            // offset and geracao are captured on the UI thread so the task uses the values current
            // at request time.
            int offset = paginaAtual * registrosPorPagina;
            // OPTIMIZED: geração para descartar resultado obsoleto
            int geracao = System.Threading.Interlocked.Increment(ref _geracaoCarregamento);

            Console.WriteLine($"CargarAsync: paginaAtual={paginaAtual} offset={offset} geracao={geracao}");

            // Runs on a thread-pool thread; no control is touched until the BeginInvoke below.
            Task.Run(() =>
            {
                List<GetSetManagement.GetSetGlobal> dadosBg = null;
                Dictionary<int, int> rankingBg = new Dictionary<int, int>();
                try
                {
                    // A fresh data access object per task keeps this thread off the UI-thread
                    // instance.
                    var dao = new classTblOrdemCompra();
                    dadosBg = dao.consultaGetSetGlobal(filtro, registrosPorPagina, offset);
                    if (dadosBg != null && dadosBg.Count > 0)
                    {
                        // Coleta IDs de área distintos da página e pré-computa
                        // o ranking (1 query por área, fora do UI thread).
                        var idsAreaVistos = new HashSet<int>();
                        for (int i = 0; i < dadosBg.Count; i++)
                            idsAreaVistos.Add(dadosBg[i].lp_fk_id_area_acesso);
                        // One ranking lookup per distinct area on the page, done here so the UI
                        // thread finds them in its cache.
                        foreach (int idArea in idsAreaVistos)
                        {
                            if (!rankingBg.ContainsKey(idArea))
                                rankingBg[idArea] = dao.ObterPosicaoRanking(idArea);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // If the page query threw, dadosBg stays null and the apply step ends paging;
                    // if a ranking lookup threw, the page still goes through and missing rankings
                    // are looked up on the UI thread by ObterRankingComCache.
                    Console.WriteLine("CargarAsync (background): " + ex.Message);
                }

                // Dispatch para o UI thread
                try
                {
                    // Só faz BeginInvoke se o handle existir e o form não estiver descartado.
                    if (this.IsHandleCreated && !this.IsDisposed)
                    {
                        // BeginInvoke queues the apply on the UI thread without waiting; if the
                        // handle is gone by then it throws, and the catch below releases
                        // carregandoDados.
                        this.BeginInvoke((Action)(() =>
                        {
                            AplicarPaginaCargarAsync(geracao, dadosBg, rankingBg);
                        }));
                    }
                    else
                    {
                        // With no handle nothing can be applied, so the flag is released here
                        // rather than in the apply step.
                        carregandoDados = false;
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("CargarAsync (dispatch): " + ex.Message);
                    carregandoDados = false;
                }
            });
        }

        /// <summary>
        /// Aplica ao UI thread os resultados de uma página já carregada em background.
        /// </summary>
        private void AplicarPaginaCargarAsync(int geracao, List<GetSetManagement.GetSetGlobal> dados, Dictionary<int, int> rankingBg)
        {
            // Runs on the UI thread. Every early return below still passes through the finally, so
            // carregandoDados is released whatever happens.
            try
            {
                // Se uma nova carga foi disparada, este resultado já é obsoleto — descarta.
                if (geracao != _geracaoCarregamento)
                {
                    Console.WriteLine($"AplicarPaginaCargarAsync: callback descartado (geracao={geracao}, atual={_geracaoCarregamento})");
                    return;
                }

                // A null list from a failed query and an empty one both set isLastPage, which
                // holds until a reload resets it.
                if (dados == null || dados.Count == 0)
                {
                    isLastPage = true;
                    return;
                }

                // OPTIMIZED: Popular cache de ranking com resultados já computados em background,
                // evitando uma consulta por linha no UI thread.
                if (rankingBg != null)
                {
                    // Areas already cached keep their value; only new ones are copied in.
                    foreach (var kv in rankingBg)
                    {
                        if (!_cacheRankingArea.ContainsKey(kv.Key))
                            _cacheRankingArea[kv.Key] = kv.Value;
                    }
                }

                var complexClass = new complexClass();
                // Same append rule as cargar: page-relative index, current row count, and only a
                // visibility of 1 adds the row with its status colour.
                for (int i = 0; i < dados.Count; i++)
                {
                    dgvDatos.RowTemplate.Height = ROW_HEIGTH;
                    int idArea = dados[i].lp_fk_id_area_acesso;
                    int ranking = ObterRankingComCache(idArea);
                    var item = dados[i];
                    int oc_excluir = item.oc_excluir;
                    int oc_ativo = item.oc_ativo;
                    int dataGridCount = dgvDatos.Rows.Count;

                    var ident = complexClass.getVisibilidadeLinhaDataGrid(i, ranking, oc_excluir, oc_ativo, dataGridCount);
                    int visi = ident.visibilidadeLinhaDataGrid;
                    if (visi == 1)
                    {
                        mclassTblOrdemCompra.AdicionarLinhaAoDataGridView(dgvDatos, item);
                        var linhaJustAdded = dgvDatos.Rows[dgvDatos.Rows.Count - 1];
                        linhaJustAdded.DefaultCellStyle.BackColor = ident.statusLinhaColor;
                    }
                }

                // paginaAtual moves only after a non-empty page is applied, so a failed or
                // discarded page is asked for again at the same offset.
                paginaAtual++;
                tslTotalResultado.Text = LanguageManager.T("comum_total_prefijo") + dgvDatos.Rows.Count;
            }
            catch (Exception ex)
            {
                Console.WriteLine("AplicarPaginaCargarAsync: " + ex.Message);
            }
            finally
            {
                carregandoDados = false;
            }
        }

        // ==============================================================================
        // VIRTUAL MODE COM CARGA ASSÍNCRONA INCREMENTAL
        // ==============================================================================

        /// <summary>
        /// Habilita o modo virtual do DataGridView usando o índice do backing list.
        /// CellValueNeeded só dispara para células visíveis — ideal para datasets grandes.
        /// </summary>
        private void AtivarVirtualMode()
        {
            // Guarded by _virtualModeAtivo, so CellValueNeeded is attached once. With VirtualMode
            // on, the grid keeps no values of its own: RowCount sets how many rows exist and each
            // shown cell is read through CellValueNeeded.
            try
            {
                if (_virtualModeAtivo)
                    return;
                dgvDatos.AutoGenerateColumns = false;
                dgvDatos.VirtualMode = true;
                dgvDatos.RowHeadersVisible = dgvDatos.RowHeadersVisible;
                dgvDatos.CellValueNeeded += dgvDatos_CellValueNeeded;
                _virtualModeAtivo = true;
                Console.WriteLine("AtivarVirtualMode: VirtualMode habilitado.");
            }
            catch (Exception ex)
            {
                Console.WriteLine("AtivarVirtualMode: " + ex.Message);
                _virtualModeAtivo = false;
            }
        }

        private void dgvDatos_CellValueNeeded(object sender, DataGridViewCellValueEventArgs e)
        {
            try
            {
                // Two-step lookup: grid row, then _indicesVisiveis, then the cached array, then
                // the column string. Example: with visible [0, 2], row 1 column 2 reads
                // _cacheGridStrings[2][2], the client name of the third record. Anything out of
                // range leaves the cell empty instead of throwing.
                if (!_virtualModeAtivo) return;
                if (e.RowIndex < 0 || e.RowIndex >= _indicesVisiveis.Count) return;
                int idxCache = _indicesVisiveis[e.RowIndex];
                if (idxCache < 0 || idxCache >= _cacheGridStrings.Count) return;
                String[] cols = _cacheGridStrings[idxCache];
                if (cols == null) return;
                if (e.ColumnIndex < 0 || e.ColumnIndex >= cols.Length) return;
                e.Value = cols[e.ColumnIndex];
            }
            catch (Exception ex)
            {
                Console.WriteLine("dgvDatos_CellValueNeeded: " + ex.Message);
            }
        }

        /// <summary>
        /// Flattens a record into the 20 strings shown, array index equal to grid column index:
        /// null text becomes empty, missing dates become empty, dates use dd/MM/yyyy and the
        /// timestamp adds HH:mm:ss, with DateTime.MinValue shown as empty. If a property read
        /// throws, entries already set are kept and the rest stay null.
        /// </summary>
        private String[] SerializarItemParaCache(GetSetManagement.GetSetGlobal item)
        {
            String[] cols = new String[_colunasCacheGrid];
            try
            {
                cols[0] = item.id_ordem_compra.ToString();
                cols[1] = item.oc_codigo ?? "";
                cols[2] = item.cli_nome ?? "";
                cols[3] = item.oc_status_percent.ToString();
                cols[4] = item.oc_data_ordem_compra.HasValue ? item.oc_data_ordem_compra.Value.ToString("dd/MM/yyyy") : "";
                cols[5] = item.oc_data_recebimento.HasValue ? item.oc_data_recebimento.Value.ToString("dd/MM/yyyy") : "";
                cols[6] = item.oc_data_divulgacao_interna.HasValue ? item.oc_data_divulgacao_interna.Value.ToString("dd/MM/yyyy") : "";
                cols[7] = item.oc_data_entrega_cliente.HasValue ? item.oc_data_entrega_cliente.Value.ToString("dd/MM/yyyy") : "";
                cols[8] = item.oc_data_entrega_proveedor.HasValue ? item.oc_data_entrega_proveedor.Value.ToString("dd/MM/yyyy") : "";
                cols[9] = item.oc_timestamp == DateTime.MinValue ? "" : item.oc_timestamp.ToString("dd/MM/yyyy HH:mm:ss");
                cols[10] = item.oc_comentario ?? "";
                cols[11] = item.oc_status_ordem_compra ?? "";
                cols[12] = item.oc_id_cliente.ToString();
                cols[13] = item.cli_unidade ?? "";
                cols[14] = item.oc_id_arquivo.HasValue ? item.oc_id_arquivo.Value.ToString() : "";
                cols[15] = item.arquivo_codigo_arquivo ?? "";
                cols[16] = item.arquivo_revisao ?? "";
                cols[17] = item.lp_fk_id_area_acesso.ToString();
                cols[18] = item.lp_fk_id_posto_acesso.ToString();
                cols[19] = item.lp_fk_id_grupo_acesso.ToString();
            }
            catch (Exception ex)
            {
                Console.WriteLine("SerializarItemParaCache: " + ex.Message);
            }
            return cols;
        }

        /// <summary>
        /// Every record is cached, but only visible ones get a grid row. Example: with 5 cached and
        /// 3 visible, a visible record X goes to cache index 5, _indicesVisiveis gets 5 at position
        /// 3, and X's id maps to row 3. A repeated id overwrites its map entry with the newer row.
        /// </summary>
        private void RegistrarItemNoCacheVirtual(GetSetManagement.GetSetGlobal item, bool visivel)
        {
            try
            {
                String[] cols = SerializarItemParaCache(item);
                int idxCache = _cacheGridStrings.Count;
                _cacheGridStrings.Add(cols);
                if (visivel)
                {
                    _indicesVisiveis.Add(idxCache);
                    _mapaIdOcParaLinhaVisivel[item.id_ordem_compra] = _indicesVisiveis.Count - 1;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("RegistrarItemNoCacheVirtual: " + ex.Message);
            }
        }

        /// <summary>
        /// Empties the three structures together so their indexes stay consistent; in virtual mode
        /// RowCount 0 also drops every grid row. The caller clears _cacheCoresLinhas separately.
        /// </summary>
        private void ResetarCacheVirtual()
        {
            try
            {
                _cacheGridStrings.Clear();
                _indicesVisiveis.Clear();
                _mapaIdOcParaLinhaVisivel.Clear();
                if (_virtualModeAtivo)
                {
                    dgvDatos.RowCount = 0;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("ResetarCacheVirtual: " + ex.Message);
            }
        }

        /// <summary>
        /// Growing RowCount adds rows whose values the grid then asks for through CellValueNeeded;
        /// outside virtual mode rows live in Rows and nothing is done.
        /// </summary>
        private void SincronizarRowCountVirtual()
        {
            try
            {
                if (!_virtualModeAtivo) return;
                dgvDatos.RowCount = _indicesVisiveis.Count;
            }
            catch (Exception ex)
            {
                Console.WriteLine("SincronizarRowCountVirtual: " + ex.Message);
            }
        }

        /// <summary>
        /// Repaints one row; the bound is RowCount in virtual mode and Rows.Count otherwise, and
        /// out-of-range indexes are ignored.
        /// </summary>
        private void InvalidateRowCirurgico(int rowIdxVisivel)
        {
            try
            {
                if (rowIdxVisivel < 0) return;
                if (_virtualModeAtivo)
                {
                    if (rowIdxVisivel < dgvDatos.RowCount)
                        dgvDatos.InvalidateRow(rowIdxVisivel);
                }
                else
                {
                    if (rowIdxVisivel < dgvDatos.Rows.Count)
                        dgvDatos.InvalidateRow(rowIdxVisivel);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("InvalidateRowCirurgico: " + ex.Message);
            }
        }

        /// <summary>
        /// Replaces one record's cached strings in place and repaints only that row, located
        /// through the id map. Returns false with nothing changed when the item is null, the id has
        /// no visible row or an index is out of range; visibility and colour are not recomputed.
        /// </summary>
        private bool AtualizarLinhaCacheCirurgicamente(int idOrdemCompra, GetSetManagement.GetSetGlobal novoItem)
        {
            try
            {
                if (novoItem == null) return false;
                if (!_mapaIdOcParaLinhaVisivel.TryGetValue(idOrdemCompra, out int rowIdxVisivel))
                    return false;
                if (rowIdxVisivel < 0 || rowIdxVisivel >= _indicesVisiveis.Count)
                    return false;
                int idxCache = _indicesVisiveis[rowIdxVisivel];
                if (idxCache < 0 || idxCache >= _cacheGridStrings.Count)
                    return false;
                _cacheGridStrings[idxCache] = SerializarItemParaCache(novoItem);
                InvalidateRowCirurgico(rowIdxVisivel);
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine("AtualizarLinhaCacheCirurgicamente: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Called from Load before the first cargarVirtualOrdemCompra: virtual mode on, row
        /// colouring and close tracking attached, and the progress bar and label reset to 0
        /// percent.
        /// </summary>
        private void AtivarPipelineVirtualAssincrono()
        {
            AtivarVirtualMode();
            dgvDatos.RowPrePaint += dgvDatos_RowPrePaintVirtual;
            this.FormClosed += frmOrdemCompra_FormClosedVirtual;
            toolStripProgressBar.Visible = true;
            toolStripProgressBar.Value = 0;
            toolStripLabel.Visible = true;
            toolStripLabel.Text = "0%";
            tslTotalResultado.Text = LanguageManager.T("comum_total_prefijo") + "0";
        }

        private void dgvDatos_RowPrePaintVirtual(object sender, DataGridViewRowPrePaintEventArgs e)
        {
            // Virtual rows are created by the grid, so colours come from _cacheCoresLinhas at
            // paint time. BackColor is written only when it differs, so an unchanged row is not
            // restyled on every paint.
            if (!_virtualModeAtivo) return;
            if (e.RowIndex < 0 || e.RowIndex >= _cacheCoresLinhas.Count) return;
            Color cor = _cacheCoresLinhas[e.RowIndex];
            if (dgvDatos.Rows[e.RowIndex].DefaultCellStyle.BackColor != cor)
                dgvDatos.Rows[e.RowIndex].DefaultCellStyle.BackColor = cor;
        }

        private void cargarVirtualOrdemCompra()
        {
            // Full reload for the current search text: the cache, colours, progress and count are
            // cleared on the UI thread, then the filter is handed to the worker.
            filtroAtual = txt_frmOrdemCompra_buscar.Text.Trim();
            ResetarCacheVirtual();
            _cacheCoresLinhas.Clear();
            dgvDatos.Refresh();
            toolStripProgressBar.Value = 0;
            toolStripLabel.Text = "0%";
            tslTotalResultado.Text = LanguageManager.T("comum_total_prefijo") + "0";

            // Without a grid handle BeginInvoke on the grid cannot be used, so paging is reset and
            // the first page goes through CargarAsync instead.
            if (!dgvDatos.IsHandleCreated)
            {
                paginaAtual = 0;
                isLastPage = false;
                CargarAsync(filtroAtual);
                return;
            }

            bool disparar = false;
            // Incrementing the generation makes any running pass stale. If a worker is running,
            // only the pending filter changes and that worker takes it on its next loop; otherwise
            // a new worker starts. Example: generation 4 arrives while generation 3 runs; pass 3
            // stops at its next page check and the worker loops to run 4.
            lock (_lockCargaVirtual)
            {
                // After FormClosed no new load begins.
                if (_formEncerradoVirtual) return;
                _geracaoCargaVirtual++;
                _filtroPendenteVirtual = filtroAtual;
                if (!_cargaVirtualEmAndamento)
                {
                    _cargaVirtualEmAndamento = true;
                    disparar = true;
                }
            }

            if (disparar)
            {
                // Um unico worker processa a carga; pedidos novos apenas trocam o filtro pendente.
                Task.Run(ExecutarCargaVirtualWorkerOC);
            }
        }

        /// <summary>
        /// Loops until a pass ends with no newer request: filter and generation are read under the
        /// lock, a full pass runs, and the worker exits only if the generation is unchanged or the
        /// form closed. Several requests during one pass collapse into a single extra pass with the
        /// latest filter. On an exception the running flag is cleared so the next request can start
        /// a worker.
        /// </summary>
        private void ExecutarCargaVirtualWorkerOC()
        {
            try
            {
                while (true)
                {
                    string filtroLocal;
                    int geracaoLocal;
                    lock (_lockCargaVirtual)
                    {
                        filtroLocal = _filtroPendenteVirtual;
                        geracaoLocal = _geracaoCargaVirtual;
                    }
                    ProcessarCargaCompletaAssincronaOC(filtroLocal, geracaoLocal);
                    lock (_lockCargaVirtual)
                    {
                        // The check and the flag reset share one locked block: a request that got
                        // the lock before it is seen here and causes another pass, and one after
                        // it starts its own worker.
                        if (_formEncerradoVirtual || geracaoLocal == _geracaoCargaVirtual)
                        {
                            _cargaVirtualEmAndamento = false;
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Falha na carga assincrona do grid de ordens de compra: " + ex.Message);
                lock (_lockCargaVirtual)
                {
                    _cargaVirtualEmAndamento = false;
                }
            }
        }

        /// <summary>
        /// Worker-thread pass: reads the total for progress, then pages through
        /// consultaGetSetGlobal 200 rows at a time, decides visibility and colour here, and hands
        /// each page to AplicarPaginaVirtualNaUIOC. Rankings are cached per area for this pass
        /// only.
        /// </summary>
        private void ProcessarCargaCompletaAssincronaOC(string filtro, int geracao)
        {
            var mapaCacheRankingAreaFrm = new Dictionary<int, int>();
            var complexClass = new complexClass();

            // The total only scales progress; Math.Max(1, total) below keeps a total of 0 from
            // dividing by zero.
            int total = mclassTblOrdemCompraAsync.ConsultarTotalRegistrosGrid(filtro);
            _totalRegistrosOC = total;
            AtualizarProgressoCargaVirtual(5, geracao);

            int offset = 0;
            int indiceVisivel = 0;
            List<GetSetManagement.GetSetGlobal> paginaAtual;
            do
            {
                // Tested before each query so a closed form or newer request ends the pass between
                // pages; pages already queued are dropped by the same test in the UI callback.
                lock (_lockCargaVirtual)
                {
                    if (_formEncerradoVirtual || geracao != _geracaoCargaVirtual)
                        return;
                }
                paginaAtual = mclassTblOrdemCompraAsync.consultaGetSetGlobal(filtro, _pageSizeVirtual, offset);
                if (paginaAtual == null || paginaAtual.Count == 0)
                    break;

                // 5 percent after the count, then 90 points spread by offset over total. Example:
                // total 1000, offset 200, page of 200: start 5 + 18 = 23, span 18; progress shows
                // (int)(23 + 3.6) = 26 after the query and 41 once the page is queued, and 100
                // after the last page.
                double faseExtracaoIni = 5 + (90.0 * offset) / Math.Max(1, total);
                double faseExtracaoFim = (90.0 * paginaAtual.Count) / Math.Max(1, total);
                AtualizarProgressoCargaVirtual((int)(faseExtracaoIni + faseExtracaoFim * 0.2), geracao);

                // itens and visibilidade hold one entry per record, cores only one per visible
                // record, matching how the UI side appends _cacheCoresLinhas.
                List<GetSetManagement.GetSetGlobal> itensPaginaValidos = new List<GetSetManagement.GetSetGlobal>(paginaAtual.Count);
                List<bool> visibilidadePagina = new List<bool>(paginaAtual.Count);
                List<Color> coresPagina = new List<Color>();

                for (int i = 0; i < paginaAtual.Count; i++)
                {
                    var item = paginaAtual[i];
                    int indiceGlobal = offset + i;
                    int idArea = item.lp_fk_id_area_acesso;
                    if (!mapaCacheRankingAreaFrm.TryGetValue(idArea, out int ranking))
                    {
                        ranking = mclassTblOrdemCompraAsync.ObterPosicaoRanking(idArea);
                        mapaCacheRankingAreaFrm[idArea] = ranking;
                    }
                    // indiceGlobal counts records since the start of the pass and indiceVisivel
                    // counts rows already visible in it, where cargar passes the page index and
                    // Rows.Count; the last argument comes from f_PosicaoMatrizLinhasDoGrid.
                    var ident = complexClass.getVisibilidadeLinhaDataGrid(
                        indiceGlobal, ranking, item.oc_excluir, item.oc_ativo, indiceVisivel, f_PosicaoMatrizLinhasDoGrid());
                    bool visivelFinal = ident.visibilidadeLinhaDataGrid == 1;
                    // Hidden records are passed on too, so RegistrarItemNoCacheVirtual caches
                    // them.
                    itensPaginaValidos.Add(item);
                    visibilidadePagina.Add(visivelFinal);
                    if (visivelFinal)
                    {
                        coresPagina.Add(ident.statusLinhaColor);
                        indiceVisivel++;
                    }
                }

                AplicarPaginaVirtualNaUIOC(itensPaginaValidos, visibilidadePagina, coresPagina, mapaCacheRankingAreaFrm, geracao);

                AtualizarProgressoCargaVirtual((int)(faseExtracaoIni + faseExtracaoFim), geracao);

                // A full page means more may follow. Example: 450 matching rows give pages of 200,
                // 200 and 50, and the 50 ends the loop; exactly 400 needs a third, empty query,
                // which breaks out above.
                offset += paginaAtual.Count;
            }
            while (paginaAtual.Count >= _pageSizeVirtual);

            AtualizarProgressoCargaVirtual(100, geracao);
        }

        /// <summary>
        /// Queues the page onto the grid's UI thread without waiting. The callback tests generation
        /// and closure first, so a page from a superseded filter never enters a cache a newer load
        /// has cleared. With no grid handle the page is dropped while the worker carries on.
        /// </summary>
        private void AplicarPaginaVirtualNaUIOC(
            List<GetSetManagement.GetSetGlobal> itens,
            List<bool> visibilidade,
            List<Color> cores,
            Dictionary<int, int> rankingBg,
            int geracao)
        {
            if (!dgvDatos.IsHandleCreated || dgvDatos.IsDisposed)
                return;
            try
            {
                dgvDatos.BeginInvoke(new MethodInvoker(() =>
                {
                    lock (_lockCargaVirtual)
                    {
                        if (_formEncerradoVirtual || geracao != _geracaoCargaVirtual)
                            return;
                    }
                    if (rankingBg != null)
                    {
                        foreach (var kv in rankingBg)
                        {
                            if (!_cacheRankingArea.ContainsKey(kv.Key))
                                _cacheRankingArea[kv.Key] = kv.Value;
                        }
                    }
                    // Taken before registering so only the new rows are invalidated. Example: 150
                    // visible rows before and 120 new visible ones repaint rows 150 to 269.
                    int indiceVisivelInicio = _indicesVisiveis.Count;
                    for (int i = 0; i < itens.Count; i++)
                        RegistrarItemNoCacheVirtual(itens[i], visibilidade[i]);
                    // cores has exactly one colour per newly visible record, keeping
                    // _cacheCoresLinhas aligned with grid rows.
                    _cacheCoresLinhas.AddRange(cores);
                    SincronizarRowCountVirtual();
                    for (int i = indiceVisivelInicio; i < dgvDatos.RowCount; i++)
                        dgvDatos.InvalidateRow(i);
                    tslTotalResultado.Text = LanguageManager.T("comum_total_prefijo") + _indicesVisiveis.Count.ToString();
                }));
            }
            catch (ObjectDisposedException ex)
            {
                // BeginInvoke throws these when the grid was disposed or lost its handle after the
                // test above; the page is only logged as skipped.
                Console.WriteLine("Apply de pagina virtual ignorado (objeto descartado): " + ex.Message);
            }
            catch (InvalidOperationException ex)
            {
                Console.WriteLine("Apply de pagina virtual ignorado (UI indisponivel): " + ex.Message);
            }
        }

        /// <summary>
        /// Clamped to 0..100 because ProgressBar.Value throws outside its Minimum..Maximum range
        /// and the bar is driven in percent. Updates from a stale generation are dropped, and
        /// errors from a disposed form are swallowed.
        /// </summary>
        private void AtualizarProgressoCargaVirtual(int percentual, int geracao)
        {
            if (percentual < 0) percentual = 0;
            if (percentual > 100) percentual = 100;
            if (!this.IsHandleCreated || this.IsDisposed)
                return;
            try
            {
                this.BeginInvoke(new MethodInvoker(() =>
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
            }
            catch (InvalidOperationException)
            {
            }
        }

        /// <summary>
        /// Attached by AtivarPipelineVirtualAssincrono; after this the worker exits at its next
        /// test and queued callbacks do nothing.
        /// </summary>
        private void frmOrdemCompra_FormClosedVirtual(object sender, FormClosedEventArgs e)
        {
            lock (_lockCargaVirtual)
            {
                _formEncerradoVirtual = true;
            }
        }

        /// <summary>
        /// Copies the clicked row into elementList and the editors, then reloads button visibility
        /// for the row's access area. In virtual mode a cell's Value is read through
        /// CellValueNeeded, so these are the cached strings. A header click, RowIndex -1, does
        /// nothing.
        /// </summary>
        private void dgvDatos_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            int posicaoMatrizParteSistema = _posicaoMatrizParteSistemaOrdemCompra;
            int posicaoMatrizNiveisUsuario = 1;
            int tamanhoAtualMatriz = 1;

            if (e.RowIndex >= 0)
            {
                DataGridViewRow row = dgvDatos.Rows[e.RowIndex];
                // Verify and update arquivo ID
                if (row.Cells["oc_id_arquivo"]?.Value != null && int.TryParse(row.Cells["oc_id_arquivo"].Value.ToString(), out int arquivoId))
                {
                    elementList.oc_id_arquivo = arquivoId;
                    txtIdDocumentoEntrada.Text = arquivoId.ToString();
                    Console.WriteLine($"elementList.oc_id_arquivo: {elementList.oc_id_arquivo}");
                }
                else
                {
                    // Without a parsable file id the three file boxes are cleared and the id is 0.
                    elementList.oc_id_arquivo = 0;
                    txtIdDocumentoEntrada.Text = string.Empty;
                    Console.WriteLine($"elementList.oc_id_arquivo: {elementList.oc_id_arquivo}");
                }

                // Verify and update arquivo codigo_arquivo
                if (row.Cells["arquivo_codigo_arquivo"]?.Value != null)
                {
                    txtDocumentoEntrada.Text = row.Cells["arquivo_codigo_arquivo"].Value.ToString();
                }
                else
                {
                    txtDocumentoEntrada.Text = string.Empty;
                }

                // Verify and update arquivo revision
                if (row.Cells["arquivo_revisao"]?.Value != null)
                {
                    txtRevisionDocumentoEntrada.Text = row.Cells["arquivo_revisao"].Value.ToString();
                }
                else
                {
                    txtRevisionDocumentoEntrada.Text = string.Empty;
                }

                // Existing logic for other fields
                elementList.id_ordem_compra = Convert.ToInt32(row.Cells["id_ordem_compra"].Value);
                txtOrdemCompra.Text = Convert.ToString(row.Cells["oc_codigo"].Value);

                // Each date cell is parsed with DateTime.TryParse under the current culture; an
                // empty or unparsable cell, or DateTime.MinValue, blanks the picker. A date before
                // the picker's MinDate is raised to MinDate, because assigning Value below MinDate
                // throws.
                if (DateTime.TryParse(Convert.ToString(row.Cells["oc_data_ordem_compra"].Value), out DateTime ocDataOrdemCompra) && ocDataOrdemCompra != DateTime.MinValue)
                {
                    dtpDataOrdemCompra.Value = ocDataOrdemCompra > dtpDataOrdemCompra.MinDate ? ocDataOrdemCompra : dtpDataOrdemCompra.MinDate;
                    dtpDataOrdemCompra.Format = DateTimePickerFormat.Custom;
                    dtpDataOrdemCompra.CustomFormat = "dd/MM/yyyy";
                }
                else
                {
                    dtpDataOrdemCompra.Format = DateTimePickerFormat.Custom;
                    dtpDataOrdemCompra.CustomFormat = " ";
                }

                if (DateTime.TryParse(Convert.ToString(row.Cells["oc_data_recebimento"].Value), out DateTime ocDataRecebimento) && ocDataRecebimento != DateTime.MinValue)
                {
                    dtpDataRecebimento.Value = ocDataRecebimento > dtpDataRecebimento.MinDate ? ocDataRecebimento : dtpDataRecebimento.MinDate;
                    dtpDataRecebimento.Format = DateTimePickerFormat.Custom;
                    dtpDataRecebimento.CustomFormat = "dd/MM/yyyy";
                }
                else
                {
                    dtpDataRecebimento.Format = DateTimePickerFormat.Custom;
                    dtpDataRecebimento.CustomFormat = " ";
                }

                if (DateTime.TryParse(Convert.ToString(row.Cells["oc_data_divulgacao_interna"].Value), out DateTime ocDataDivulgacaoInterna) && ocDataDivulgacaoInterna != DateTime.MinValue)
                {
                    dtpDataDivulgacaoInterna.Value = ocDataDivulgacaoInterna > dtpDataDivulgacaoInterna.MinDate ? ocDataDivulgacaoInterna : dtpDataDivulgacaoInterna.MinDate;
                    dtpDataDivulgacaoInterna.Format = DateTimePickerFormat.Custom;
                    dtpDataDivulgacaoInterna.CustomFormat = "dd/MM/yyyy";
                }
                else
                {
                    dtpDataDivulgacaoInterna.Format = DateTimePickerFormat.Custom;
                    dtpDataDivulgacaoInterna.CustomFormat = " ";
                }

                if (DateTime.TryParse(Convert.ToString(row.Cells["oc_data_entrega_cliente"].Value), out DateTime ocDataEntregaCliente) && ocDataEntregaCliente != DateTime.MinValue)
                {
                    dtpDataEntregaCliente.Value = ocDataEntregaCliente > dtpDataEntregaCliente.MinDate ? ocDataEntregaCliente : dtpDataEntregaCliente.MinDate;
                    dtpDataEntregaCliente.Format = DateTimePickerFormat.Custom;
                    dtpDataEntregaCliente.CustomFormat = "dd/MM/yyyy";
                }
                else
                {
                    dtpDataEntregaCliente.Format = DateTimePickerFormat.Custom;
                    dtpDataEntregaCliente.CustomFormat = " ";
                }

                if (DateTime.TryParse(Convert.ToString(row.Cells["oc_data_entrega_proveedor"].Value), out DateTime ocDataEntregaProveedor) && ocDataEntregaProveedor != DateTime.MinValue)
                {
                    dtpDataEntregaProveedor.Value = ocDataEntregaProveedor > dtpDataEntregaProveedor.MinDate ? ocDataEntregaProveedor : dtpDataEntregaProveedor.MinDate;
                    dtpDataEntregaProveedor.Format = DateTimePickerFormat.Custom;
                    dtpDataEntregaProveedor.CustomFormat = "dd/MM/yyyy";
                }
                else
                {
                    dtpDataEntregaProveedor.Format = DateTimePickerFormat.Custom;
                    dtpDataEntregaProveedor.CustomFormat = " ";
                }

                // The cached strings are parsed back with Convert.ToInt32; the client id is kept
                // in elementList for saving, not shown.
                elementList.oc_id_cliente = Convert.ToInt32(row.Cells["oc_id_cliente"].Value);
                txtNomeCliente.Text = Convert.ToString(row.Cells["cli_nome"].Value);
                txtComentario.Text = Convert.ToString(row.Cells["oc_comentario"].Value);
                var lp_fk_id_area_acesso = Convert.ToInt32(row.Cells["lp_fk_id_area_acesso"].Value);

                // The clicked row's area, not the user's area, decides which CRUD buttons show.
                var complexClass = new complexClass();
                GetSetManagement.GetSetGlobal gsg = complexClass.getVisibilidadeBotoesCRUDSistema(posicaoMatrizParteSistema, posicaoMatrizNiveisUsuario, tamanhoAtualMatriz, lp_fk_id_area_acesso);

                this.tsbAdicinar.Visible = gsg.visibilidadeTSBbAdicinar;
                this.tsbAlterar.Visible = gsg.visibilidadeTSBAlterar;
                this.tsbExcluir.Visible = gsg.visibilidadeTSBExcluir;
                this.tsbExcluirPerm.Visible = gsg.visibilidadeTSBExcluirPerm;
                this.tsbRecuperarExcluido.Visible = gsg.visibilidadeTSBRecuperarExcluido;
            }
        }

        /// <summary>
        /// Insert: confirm, copy the editors into elementList, require code and client, refuse when
        /// the same code exists for the same client and company, then insert with oc_excluir 0,
        /// oc_ativo 1 and oc_status_percent 0. Missing dates are sent as DBNull.
        /// </summary>
        private void tsbAdicinar_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show(LanguageManager.T("mb_19dbfdaab8"), LanguageManager.T(""), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                carregarDadosFormularioParaVariavelElementList();
                var complexClass = new complexClass();
                if (!ValidarNovaOrdemCompra())
                {
                    return;
                }
                // All three columns must match for a record to count as existing; a match shows a
                // message and nothing is inserted.
                if (!complexClass.verificaExistencia("ordem_compra", complexClass.Utilitarios.CriarFiltroEntidadeDinamico(new List<(string, string, object)> { ("oc_codigo", "=", elementList.oc_codigo), ("oc_id_cliente", "=", elementList.oc_id_cliente), ("oc_fk_id_empresa", "=", id_empresaUsuarioLogado) })))
                {
                    // oc_id_arquivo is elementList.oc_id_arquivo, which is null when the file id
                    // box is blank.
                    if (complexClass.InserirEntidadeDinamica("ordem_compra", complexClass.Utilitarios.CriarValoresInsercao(
                        ("oc_codigo", elementList.oc_codigo),
                        ("oc_excluir", 0), ("oc_ativo", 1), ("oc_status_percent", 0),
                        ("oc_local_entrega", ""),
                        ("oc_data_ordem_compra", elementList.oc_data_ordem_compra.HasValue ? (object)elementList.oc_data_ordem_compra.Value : DBNull.Value),
                        ("oc_data_recebimento", elementList.oc_data_recebimento.HasValue ? (object)elementList.oc_data_recebimento.Value : DBNull.Value),
                        ("oc_data_divulgacao_interna", elementList.oc_data_divulgacao_interna.HasValue ? (object)elementList.oc_data_divulgacao_interna.Value : DBNull.Value),
                        ("oc_data_entrega_cliente", elementList.oc_data_entrega_cliente.HasValue ? (object)elementList.oc_data_entrega_cliente.Value : DBNull.Value),
                        ("oc_data_entrega_proveedor", elementList.oc_data_entrega_proveedor.HasValue ? (object)elementList.oc_data_entrega_proveedor.Value : DBNull.Value),
                        ("oc_comentario", elementList.oc_comentario), ("oc_status_ordem_compra", ""),
                        ("oc_id_arquivo", elementList.oc_id_arquivo),
                        ("oc_id_cliente", elementList.oc_id_cliente),
                        ("oc_id_login_password", idUsuarioLogado), ("oc_fk_id_empresa", id_empresaUsuarioLogado))))
                    {
                        // Reload first, then clear, so the new record shows and the editors are
                        // ready for the next one.
                        AtualizarDataGridView();
                        limpaTodosCampos();
                        Console.WriteLine("Inserção realizada com sucesso.");
                    }
                    else
                    {
                        MessageBox.Show(LanguageManager.T("mb_8a8cda7ecf"), g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        Console.WriteLine("Falha na inserção.");
                    }
                }
                else
                {
                    MessageBox.Show(LanguageManager.T(""), g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
        }
        /// <summary>
        /// Reloads with the current search text. The non-virtual path resets paging and clears rows
        /// before CargarAsync; the count set at the end is that of the cleared grid until the page
        /// arrives and updates it.
        /// </summary>
        private void AtualizarDataGridView()
        {
            // Com o pipeline virtual ativo, recarrega pelo modo virtual.
            if (_modoAssincrono)
            {
                cargarVirtualOrdemCompra();
                return;
            }
            paginaAtual = 0;
            isLastPage = false;
            dgvDatos.Rows.Clear();
            dgvDatos.Refresh();
            string filtro = txt_frmOrdemCompra_buscar.Text.Trim();
            PrecarregarTotalRegistros(filtro);
            CargarAsync(filtro);
            tslTotalResultado.Text = LanguageManager.T("comum_total_prefijo") + dgvDatos.Rows.Count;
        }
        /// <summary>
        /// A non-numeric or empty file id becomes null. A blank picker's Text is the single space
        /// of its CustomFormat, which counts as whitespace and gives a null date; any other Text
        /// goes through DateTime.Parse under the current culture. id_ordem_compra and oc_id_cliente
        /// stay as the row click or client picker left them.
        /// </summary>
        private void carregarDadosFormularioParaVariavelElementList()
        {
            // Use a temporary variable for the TryParse result
            if (int.TryParse(txtIdDocumentoEntrada.Text, out int result))
            {
                elementList.oc_id_arquivo = result;
            }
            else
            {
                elementList.oc_id_arquivo = null;
            }
            elementList.oc_codigo = txtOrdemCompra.Text;
            elementList.oc_data_ordem_compra = !string.IsNullOrWhiteSpace(dtpDataOrdemCompra.Text) ? DateTime.Parse(dtpDataOrdemCompra.Text) : (DateTime?)null;
            elementList.oc_data_recebimento = !string.IsNullOrWhiteSpace(dtpDataRecebimento.Text) ? DateTime.Parse(dtpDataRecebimento.Text) : (DateTime?)null;
            elementList.oc_data_divulgacao_interna = !string.IsNullOrWhiteSpace(dtpDataDivulgacaoInterna.Text) ? DateTime.Parse(dtpDataDivulgacaoInterna.Text) : (DateTime?)null;
            elementList.oc_data_entrega_cliente = !string.IsNullOrWhiteSpace(dtpDataEntregaCliente.Text) ? DateTime.Parse(dtpDataEntregaCliente.Text) : (DateTime?)null;
            elementList.oc_data_entrega_proveedor = !string.IsNullOrWhiteSpace(dtpDataEntregaProveedor.Text) ? DateTime.Parse(dtpDataEntregaProveedor.Text) : (DateTime?)null;
            elementList.oc_comentario = txtComentario.Text;
            elementList.oc_id_cliente = elementList.oc_id_cliente;
        }
        /// <summary>
        /// Clears the boxes and the client id; unlike limpaTodosCampos it leaves id_ordem_compra
        /// and writes the pickers through Text instead of blanking their format.
        /// </summary>
        private void LimpiarDatos()
        {
            txtIdDocumentoEntrada.Text = "";
            txtDocumentoEntrada.Text = "";
            txtRevisionDocumentoEntrada.Text = "";
            txtOrdemCompra.Text = "";
            dtpDataOrdemCompra.Text = "";
            txtNomeCliente.Text = "";
            dtpDataRecebimento.Text = "";
            dtpDataDivulgacaoInterna.Text = "";
            dtpDataEntregaCliente.Text = "";
            dtpDataEntregaProveedor.Text = "";
            txtComentario.Text = "";
            elementList.oc_id_cliente = 0;
        }
        private void tsbSair_Click(object sender, EventArgs e)
        {
            this.Close();
        }
        /// <summary>
        /// Resets editors and selection: id_ordem_compra 0 makes validaDados refuse update, delete
        /// and restore until a row is clicked, and each picker is blanked with the one-space
        /// format.
        /// </summary>
        private void limpaTodosCampos()
        {
            txtIdDocumentoEntrada.Text = "";
            txtDocumentoEntrada.Text = "";
            txtRevisionDocumentoEntrada.Text = "";
            txtOrdemCompra.Text = "";
            txtNomeCliente.Text = "";
            txtComentario.Text = "";
            elementList.oc_id_cliente = 0;
            elementList.id_ordem_compra = 0;
            this.dtpDataOrdemCompra.Format = DateTimePickerFormat.Custom;
            this.dtpDataOrdemCompra.CustomFormat = " ";
            this.dtpDataRecebimento.Format = DateTimePickerFormat.Custom;
            this.dtpDataRecebimento.CustomFormat = " ";
            this.dtpDataDivulgacaoInterna.Format = DateTimePickerFormat.Custom;
            this.dtpDataDivulgacaoInterna.CustomFormat = " ";
            this.dtpDataEntregaCliente.Format = DateTimePickerFormat.Custom;
            this.dtpDataEntregaCliente.CustomFormat = " ";
            this.dtpDataEntregaProveedor.Format = DateTimePickerFormat.Custom;
            this.dtpDataEntregaProveedor.CustomFormat = " ";
        }
        private void tsbClearUpload_Click(object sender, EventArgs e)
        {
            limpaTodosCampos();
        }
        /// <summary>
        /// Update: needs a selected id, confirmation, code and client, then writes the editable
        /// columns filtered by id and company, only when fa_VerificaDuplicadoOrdemCompraAtivo
        /// returns false for this id, code and client.
        /// </summary>
        private void tsbAlterar_Click(object sender, EventArgs e)
        {
            if (validaDados())
            {
                if (MessageBox.Show(LanguageManager.T("mb_6682612c56"), g_TextoGeralMensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                {
                    carregarDadosFormularioParaVariavelElementList();
                    var complexClass = new complexClass();
                    if (!ValidarNovaOrdemCompra())
                    {
                        return;
                    }
                    var dup1 = mclassTblOrdemCompra.fa_VerificaDuplicadoOrdemCompraAtivo(elementList.id_ordem_compra, elementList.oc_codigo, elementList.oc_id_cliente);
                    // Debug statement to check the value of elementList.oc_id_arquivo
                    Console.WriteLine($"(ALTERAR) elementList.oc_id_arquivo: {elementList.oc_id_arquivo}");
                    Console.WriteLine("(ALTERAR) txtIdDocumentoEntrada.Text: " + txtIdDocumentoEntrada.Text);
                    if (!dup1)
                    {
                        if (complexClass.AtualizarEntidadeDinamica("ordem_compra",
                            complexClass.Utilitarios.CriarValoresAtualizacao(
                                ("oc_codigo", elementList.oc_codigo), ("oc_id_cliente", elementList.oc_id_cliente),
                                ("oc_data_ordem_compra", elementList.oc_data_ordem_compra.HasValue ? (object)elementList.oc_data_ordem_compra.Value : DBNull.Value),
                                ("oc_data_recebimento", elementList.oc_data_recebimento.HasValue ? (object)elementList.oc_data_recebimento.Value : DBNull.Value),
                                ("oc_data_divulgacao_interna", elementList.oc_data_divulgacao_interna.HasValue ? (object)elementList.oc_data_divulgacao_interna.Value : DBNull.Value),
                                ("oc_data_entrega_cliente", elementList.oc_data_entrega_cliente.HasValue ? (object)elementList.oc_data_entrega_cliente.Value : DBNull.Value),
                                ("oc_data_entrega_proveedor", elementList.oc_data_entrega_proveedor.HasValue ? (object)elementList.oc_data_entrega_proveedor.Value : DBNull.Value),
                                ("oc_comentario", elementList.oc_comentario),
                                ("oc_id_arquivo", elementList.oc_id_arquivo),
                                ("oc_fk_id_empresa", id_empresaUsuarioLogado)),
                            complexClass.Utilitarios.CriarFiltroUpdateEntidadeDinamico(new List<(string, string, object)> { ("id_ordem_compra", "=", elementList.id_ordem_compra), ("oc_fk_id_empresa", "=", id_empresaUsuarioLogado) })))
                        {
                            AtualizarDataGridView();
                            limpaTodosCampos();
                        }
                        else
                        {
                            MessageBox.Show(LanguageManager.T("mb_5be1fdaa79"), g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                    else
                    {
                        MessageBox.Show(LanguageManager.T("mb_85129bf3ee"), g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }
                }
            }
        }
        /// <summary>
        /// Soft delete: sets oc_excluir to 1 for the selected id within the user's company; the
        /// record stays in the table and tsbRecuperarExcluido_Click can clear the flag.
        /// </summary>
        private void tsbExcluir_Click(object sender, EventArgs e)
        {
            if (validaDados())
            {
                if (MessageBox.Show(LanguageManager.T(""), g_TextoGeralMensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                {
                    carregarDadosFormularioParaVariavelElementList();
                    var complexClass = new complexClass();
                    if (complexClass.OcultarEntidadeDinamica("ordem_compra", complexClass.Utilitarios.CriarValoresAtualizacao(("oc_excluir", 1)), complexClass.Utilitarios.CriarFiltroUpdateEntidadeDinamico(new List<(string, string, object)> { ("id_ordem_compra", "=", elementList.id_ordem_compra), ("oc_fk_id_empresa", "=", id_empresaUsuarioLogado) })))
                    {
                        AtualizarDataGridView();
                        limpaTodosCampos();
                    }
                    else
                    {
                        MessageBox.Show(LanguageManager.T(""), g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
        }
        /// <summary>
        /// Reads values already copied into elementList, so
        /// carregarDadosFormularioParaVariavelElementList must run first; a client id of 0, as left
        /// by a failed parse in ChildForm_ClientSelected, fails here.
        /// </summary>
        private bool ValidarNovaOrdemCompra()
        {
            if (string.IsNullOrWhiteSpace(elementList.oc_codigo))
            {
                MessageBox.Show(LanguageManager.T("frmOrdemCompra_msg_codigo_obrigatorio"), g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }
            if (elementList.oc_id_cliente <= 0)
            {
                MessageBox.Show(LanguageManager.T("frmOrdemCompra_msg_cliente_obrigatorio"), g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Only checks that an order is selected, that is id_ordem_compra is not 0.
        /// </summary>
        private bool validaDados()
        {
            if (elementList.id_ordem_compra == 0)
            {
                MessageBox.Show(LanguageManager.T(""), g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Public; clears only the code and client name boxes.
        /// </summary>
        public void limparDatos()
        {
            txtOrdemCompra.Text = "";
            txtNomeCliente.Text = "";
        }
        /// <summary>
        /// Permanent delete in two stages: a read-only link query that aborts when it fails or
        /// finds any link, then, after confirmation, the guarded delete, which checks links again
        /// and reports its own status. Only Excluido reloads the grid.
        /// </summary>
        private void tsbExcluirPerm_Click(object sender, EventArgs e)
        {
            if (!validaDados()) return;
            carregarDadosFormularioParaVariavelElementList();

            // Consulta primeiro os vinculos internos (produto_ordem_compra, registro_dispositivo,
            // cronograma, cotizacao_diario); com vinculos a exclusao permanente nao prossegue.
            var vinculosOC = new complexClass().consultarVinculosInternos(_mapaVinculosInternosOrdemCompra, elementList.id_ordem_compra);
            // A query that did not finish stops the delete instead of counting as no links.
            if (vinculosOC.Status != StatusConsultaVinculos.Concluida)
            {
                MessageBox.Show(LanguageManager.T("frmOrdemCompra_msg_vinculo_consulta_falhou"), g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            if (vinculosOC.Vinculos.Count > 0)
            {
                MessageBox.Show(LanguageManager.T("mb_7dd15ab779") + LanguageManager.T("frmOrdemCompra_msg_vinculo_nao_se_desvincula") + complexClass.FormatarListaVinculos(vinculosOC.Vinculos), g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            if (MessageBox.Show(LanguageManager.T(""), g_TextoGeralMensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                var complexClassX = new complexClass();
                var resExcluir = complexClassX.ExcluirEntidadeDinamicaComGuardaVinculos(
                    "ordem_compra",
                    new List<(string, string, object)> { ("id_ordem_compra", "=", elementList.id_ordem_compra), ("oc_fk_id_empresa", "=", id_empresaUsuarioLogado) },
                    _mapaVinculosInternosOrdemCompra,
                    elementList.id_ordem_compra);
                if (resExcluir.Status == StatusExclusaoPermanente.Excluido)
                {
                    AtualizarDataGridView();
                    limparDatos();
                }
                else if (resExcluir.Status == StatusExclusaoPermanente.BloqueadoPorVinculos)
                {
                    // A blocked status with an empty link list falls back to the general failure
                    // text.
                    MessageBox.Show(
                        resExcluir.Vinculos.Count > 0
                            ? LanguageManager.T("mb_7110f0372c") + complexClass.FormatarListaVinculos(resExcluir.Vinculos)
                            : LanguageManager.T("mb_63dbe325e9"),
                        g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                else if (resExcluir.Status == StatusExclusaoPermanente.FalhaVerificacao)
                {
                    MessageBox.Show(LanguageManager.T("frmOrdemCompra_msg_excluir_falha_verificacao"), g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                else
                {
                    MessageBox.Show(LanguageManager.T("mb_63dbe325e9"), g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }
        /// <summary>
        /// Restore, read from the stored record rather than the editors: no record gives an error,
        /// a record not soft-deleted gives information, and a duplicate check on active orders with
        /// the same code and client chooses between a plain restore and a three-way choice.
        /// </summary>
        private void tsbRecuperarExcluido_Click(object sender, EventArgs e)
        {
            if (!validaDados()) return;

            int idOrdemCompra = elementList.id_ordem_compra;
            var registro = mclassTblOrdemCompra.consultarOrdemCompraPorId(idOrdemCompra);
            if (registro == null)
            {
                MessageBox.Show(LanguageManager.T("mb_81793b09cf"), g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            if (registro.oc_excluir != 1)
            {
                MessageBox.Show(LanguageManager.T("frmOrdemCompra_msg_nao_excluido"), g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            bool codigoDuplicado = mclassTblOrdemCompra.fa_VerificaDuplicadoOrdemCompraAtivo(idOrdemCompra, registro.oc_codigo, registro.oc_id_cliente);
            if (!codigoDuplicado)
            {
                if (MessageBox.Show(LanguageManager.T("mb_a324da4876"), g_TextoGeralMensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                {
                    if (RecuperarExcluidoOrdemCompra(idOrdemCompra, null))
                    {
                        AtualizarDataGridView();
                        limpaTodosCampos();
                    }
                    else
                    {
                        MessageBox.Show(LanguageManager.T("mb_81793b09cf"), g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                return;
            }
            // Yes renames and restores, No deletes permanently, and Cancel, the default button,
            // leaves the record unchanged.
            DialogResult escolha = MessageBox.Show(
                LanguageManager.T("frmOrdemCompra_msg_duplicado_ativo_prefix") + registro.oc_codigo + LanguageManager.T("mb_4378138e87") +
                LanguageManager.T("frmOrdemCompra_msg_duplicado_rename") + LanguageManager.T("frmOrdemCompra_msg_duplicado_rename_continuar") +
                LanguageManager.T("frmOrdemCompra_msg_duplicado_sim") + LanguageManager.T("frmOrdemCompra_msg_duplicado_nao"),
                g_TextoGeralMensagem,
                MessageBoxButtons.YesNoCancel,
                MessageBoxIcon.Warning,
                MessageBoxDefaultButton.Button3);
            if (escolha == DialogResult.Yes)
            {
                RenomearERecuperarOrdemCompra(idOrdemCompra, registro.oc_codigo, registro.oc_id_cliente);
            }
            else if (escolha == DialogResult.No)
            {
                ExcluirPermanenteOrdemCompraRecuperacaoBloqueada(idOrdemCompra);
            }
        }
        /// <summary>
        /// A null novoCodigo clears only the soft-delete flag; otherwise the code is replaced in
        /// the same update. The call is the one the soft delete uses, here writing oc_excluir 0.
        /// </summary>
        private bool RecuperarExcluidoOrdemCompra(int idOrdemCompra, string novoCodigo)
        {
            var complexClassX = new complexClass();
            var update = novoCodigo == null
                ? complexClass.Utilitarios.CriarValoresAtualizacao(("oc_excluir", 0))
                : complexClass.Utilitarios.CriarValoresAtualizacao(("oc_excluir", 0), ("oc_codigo", novoCodigo));
            return complexClassX.OcultarEntidadeDinamica(
                "ordem_compra",
                update,
                complexClass.Utilitarios.CriarFiltroUpdateEntidadeDinamico(new System.Collections.Generic.List<(string campo, string operador, object valor)> { ("id_ordem_compra", "=", idOrdemCompra), ("oc_fk_id_empresa", "=", id_empresaUsuarioLogado) }));
        }
        /// <summary>
        /// Prompts until the code has no active duplicate for this client, offering the current
        /// code; input is trimmed and upper-cased like the editor. An empty answer, which InputBox
        /// also returns on Cancel, leaves without changes.
        /// </summary>
        private void RenomearERecuperarOrdemCompra(int idOrdemCompra, string codigoAtual, int idCliente)
        {
            string novoCodigo;
            while (true)
            {
                novoCodigo = Interaction.InputBox(LanguageManager.T("frmOrdemCompra_msg_novo_codigo_prompt"), g_TextoGeralMensagem, codigoAtual).Trim().ToUpper();
                if (novoCodigo == "") return;
                if (!mclassTblOrdemCompra.fa_VerificaDuplicadoOrdemCompraAtivo(idOrdemCompra, novoCodigo, idCliente))
                    break;
                MessageBox.Show(LanguageManager.T("mb_203ad79233") + novoCodigo + LanguageManager.T("frmOrdemCompra_msg_codigo_duplicado_body"), g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            if (RecuperarExcluidoOrdemCompra(idOrdemCompra, novoCodigo))
            {
                AtualizarDataGridView();
                limpaTodosCampos();
            }
            else
            {
                MessageBox.Show(LanguageManager.T("mb_81793b09cf"), g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Asks once more, then runs the same guarded permanent delete as tsbExcluirPerm_Click, so
        /// links still block it.
        /// </summary>
        private void ExcluirPermanenteOrdemCompraRecuperacaoBloqueada(int idOrdemCompra)
        {
            if (MessageBox.Show(LanguageManager.T("mb_fbd2b5ba3c"), g_TextoGeralMensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                var complexClassX = new complexClass();
                var resX = complexClassX.ExcluirEntidadeDinamicaComGuardaVinculos(
                    "ordem_compra",
                    new List<(string, string, object)> { ("id_ordem_compra", "=", idOrdemCompra), ("oc_fk_id_empresa", "=", id_empresaUsuarioLogado) },
                    _mapaVinculosInternosOrdemCompra,
                    idOrdemCompra);
                if (resX.Status == StatusExclusaoPermanente.BloqueadoPorVinculos)
                {
                    MessageBox.Show(resX.Vinculos.Count > 0
                        ? LanguageManager.T("mb_7110f0372c") + complexClass.FormatarListaVinculos(resX.Vinculos)
                        : LanguageManager.T("mb_63dbe325e9"),
                        g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                else if (resX.Status == StatusExclusaoPermanente.Excluido)
                {
                    AtualizarDataGridView();
                    limpaTodosCampos();
                }
                else
                {
                    MessageBox.Show(LanguageManager.T("mb_63dbe325e9"), g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }
        private void btnOpenFrmCliente_Click(object sender, EventArgs e)
        {
            OpenFrmCliente();
        }
        /// <summary>
        /// Opens frmCliente modally with its edit panel hidden; a chosen client reaches this form
        /// through ClientSelected.
        /// </summary>
        private void OpenFrmCliente()
        {
            frmCliente childForm = new frmCliente();
            childForm.ChildFormOpacity = 0.9;
            childForm.PanelEditVisible = false;
            childForm.PanelToolStripVisible = true;
            childForm.ClientSelected += ChildForm_ClientSelected;
            childForm.ShowDialog();
        }
        /// <summary>
        /// TryParse sets idCliente to 0 when the id is not numeric, so the result is the parsed id
        /// or 0, and 0 then fails ValidarNovaOrdemCompra.
        /// </summary>
        private void ChildForm_ClientSelected(object sender, frmCliente.ClientSelectedEventArgs e)
        {
            txtNomeCliente.Text = e.ClientName;
            elementList.oc_id_cliente = int.TryParse(e.ClientId, out int idCliente) ? idCliente : idCliente;
        }
        /// <summary>
        /// Adds Enter and Leave handlers that switch a blank picker, one whose CustomFormat is a
        /// single space, to the short format on entry and blank it again on leaving at
        /// DateTimePicker.MinimumDateTime; these test CustomFormat where ConfigurarDataPicker tests
        /// Tag.
        /// </summary>
        private void dtpDataOrdemCompra_Enter(object sender, EventArgs e)
        {
            dtpDataOrdemCompra.Enter += (s1, e1) =>
            {
                if (dtpDataOrdemCompra.CustomFormat == " ")
                {
                    dtpDataOrdemCompra.Format = DateTimePickerFormat.Short;
                }
            };
            dtpDataOrdemCompra.Leave += (s2, e2) =>
            {
                if (dtpDataOrdemCompra.Value == DateTimePicker.MinimumDateTime)
                {
                    dtpDataOrdemCompra.Format = DateTimePickerFormat.Custom;
                    dtpDataOrdemCompra.CustomFormat = " ";
                }
            };
        }
        /// <summary>
        /// Same Enter and Leave pair as dtpDataOrdemCompra_Enter, for dtpDataRecebimento.
        /// </summary>
        private void dtpDataRecebimento_Enter(object sender, EventArgs e)
        {
            dtpDataRecebimento.Enter += (s1, e1) =>
            {
                if (dtpDataRecebimento.CustomFormat == " ")
                {
                    dtpDataRecebimento.Format = DateTimePickerFormat.Short;
                }
            };
            dtpDataRecebimento.Leave += (s2, e2) =>
            {
                if (dtpDataRecebimento.Value == DateTimePicker.MinimumDateTime)
                {
                    dtpDataRecebimento.Format = DateTimePickerFormat.Custom;
                    dtpDataRecebimento.CustomFormat = " ";
                }
            };
        }
        /// <summary>
        /// Same Enter and Leave pair, for dtpDataDivulgacaoInterna.
        /// </summary>
        private void dtpDataDivulgacaoInterna_Enter(object sender, EventArgs e)
        {
            dtpDataDivulgacaoInterna.Enter += (s1, e1) =>
            {
                if (dtpDataDivulgacaoInterna.CustomFormat == " ")
                {
                    dtpDataDivulgacaoInterna.Format = DateTimePickerFormat.Short;
                }
            };
            dtpDataDivulgacaoInterna.Leave += (s2, e2) =>
            {
                if (dtpDataDivulgacaoInterna.Value == DateTimePicker.MinimumDateTime)
                {
                    dtpDataDivulgacaoInterna.Format = DateTimePickerFormat.Custom;
                    dtpDataDivulgacaoInterna.CustomFormat = " ";
                }
            };
        }
        /// <summary>
        /// Same Enter and Leave pair, for dtpDataEntregaCliente.
        /// </summary>
        private void btnClearDtpDataEntregaCliente_Enter(object sender, EventArgs e)
        {
            dtpDataEntregaCliente.Enter += (s1, e1) =>
            {
                if (dtpDataEntregaCliente.CustomFormat == " ")
                {
                    dtpDataEntregaCliente.Format = DateTimePickerFormat.Short;
                }
            };
            dtpDataEntregaCliente.Leave += (s2, e2) =>
            {
                if (dtpDataEntregaCliente.Value == DateTimePicker.MinimumDateTime)
                {
                    dtpDataEntregaCliente.Format = DateTimePickerFormat.Custom;
                    dtpDataEntregaCliente.CustomFormat = " ";
                }
            };
        }
        /// <summary>
        /// Same Enter and Leave pair, for dtpDataEntregaProveedor.
        /// </summary>
        private void btnClearDtpDataEntregaProveedor_Enter(object sender, EventArgs e)
        {
            dtpDataEntregaProveedor.Enter += (s1, e1) =>
            {
                if (dtpDataEntregaProveedor.CustomFormat == " ")
                {
                    dtpDataEntregaProveedor.Format = DateTimePickerFormat.Short;
                }
            };
            dtpDataEntregaProveedor.Leave += (s2, e2) =>
            {
                if (dtpDataEntregaProveedor.Value == DateTimePicker.MinimumDateTime)
                {
                    dtpDataEntregaProveedor.Format = DateTimePickerFormat.Custom;
                    dtpDataEntregaProveedor.CustomFormat = " ";
                }
            };
        }
        private void txt_frmOrdemCompra_buscar_VisibleChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// OPTIMIZED: Detecta quando usuário chega ao fim da área exibida e pré-carrega.
        /// </summary>
        private void dgvDatos_Scroll(object sender, ScrollEventArgs e)
        {
            // Pipeline virtual ativo: CellValueNeeded responde ao scroll; sem carga incremental aqui.
            if (_modoAssincrono) return;
            // Only vertical scrolling loads more. The height estimate is displayed rows times
            // template height; example: 25 displayed rows of 20 pixels give 500, so an offset of
            // 120 with a client height of 380 reaches it and the next page loads with filtroAtual.
            if (e.ScrollOrientation == ScrollOrientation.VerticalScroll)
            {
                // Calcula altura total sem precisar iterar todas as linhas
                int totalAltura = dgvDatos.DisplayedRowCount(true) * dgvDatos.RowTemplate.Height;

                // Se o scroll atingiu o limite, pré-carrega página extra
                if (dgvDatos.VerticalScrollingOffset + dgvDatos.ClientSize.Height >= totalAltura)
                {
                    if (!carregandoDados && !isLastPage)
                    {
                        CargarAsync(filtroAtual);
                    }
                }
            }
        }

        /// <summary>
        /// Restarting on each change keeps pushing the reload back until typing pauses for the
        /// timer interval.
        /// </summary>
        private void txt_frmOrdemCompra_buscar_TextChanged(object sender, EventArgs e)
        {
            timerBusca.Stop();
            timerBusca.Start();
        }

        /// <summary>
        /// Blanks the picker; a blank picker is saved as a null date.
        /// </summary>
        private void btnClearDtpDataOrdemCompra_Click(object sender, EventArgs e)
        {
            dtpDataOrdemCompra.Format = DateTimePickerFormat.Custom;
            dtpDataOrdemCompra.CustomFormat = " ";
        }

        private void btnClearDtpDataRecebimento_Click(object sender, EventArgs e)
        {
            dtpDataRecebimento.Format = DateTimePickerFormat.Custom;
            dtpDataRecebimento.CustomFormat = " ";
        }

        private void btnClearDtpDataDivulgacaoInterna_Click(object sender, EventArgs e)
        {
            dtpDataDivulgacaoInterna.Format = DateTimePickerFormat.Custom;
            dtpDataDivulgacaoInterna.CustomFormat = " ";
        }

        private void btnClearDtpDataEntregaCliente_Click(object sender, EventArgs e)
        {
            dtpDataEntregaCliente.Format = DateTimePickerFormat.Custom;
            dtpDataEntregaCliente.CustomFormat = " ";
        }

        private void btnClearDtpDataEntregaProveedor_Click(object sender, EventArgs e)
        {
            dtpDataEntregaProveedor.Format = DateTimePickerFormat.Custom;
            dtpDataEntregaProveedor.CustomFormat = " ";
        }

        /// <summary>
        /// Stops itself so one pause in typing gives one reload. The non-virtual branch resets
        /// paging and rows and reloads from the first page with the trimmed search text.
        /// </summary>
        private void TimerBusca_Tick(object sender, EventArgs e)
        {
            timerBusca.Stop();
            if (_modoAssincrono)
            {
                cargarVirtualOrdemCompra();
                return;
            }
            paginaAtual = 0;
            isLastPage = false;
            dgvDatos.Rows.Clear();
            string filtro = txt_frmOrdemCompra_buscar.Text.Trim();
            PrecarregarTotalRegistros(filtro);
            CargarAsync(filtro);
        }

        /// <summary>
        /// Reload, then clear the editors and the selection.
        /// </summary>
        private void tsbAtualizaGrid_Click(object sender, EventArgs e)
        {
            AtualizarDataGridView();
            limpaTodosCampos();
        }

        // Dispara para qualquer célula do DataGridView
        private void dgvDatos_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // Outside selection mode a double click does nothing.
            if (!this.ExecuteCellDoubleClick)
            {
                return;
            }
            if (e.RowIndex >= 0) // Evita clique fora das linhas (ex: cabeçalho)
            {
                // Values are read from the row as strings and passed to CodigoSelecionado as id,
                // code and client name in that order; the form closes whether or not a handler is
                // attached.
                string id_ordem_compra = dgvDatos.Rows[e.RowIndex].Cells["id_ordem_compra"].Value.ToString();
                string oc_codigo = dgvDatos.Rows[e.RowIndex].Cells["oc_codigo"].Value.ToString();
                string cliName = dgvDatos.Rows[e.RowIndex].Cells["cli_nome"].Value.ToString();

                CodigoSelecionado?.Invoke(id_ordem_compra, oc_codigo, cliName);
                this.Close(); // Fecha o formulário após a ação
            }
        }

        // Evento que será disparado para retornar valores para FormularioPrincipal
        public event Action<string, string, string> CodigoSelecionado;

        /// <summary>
        /// Opens frmAddArquivo modally with its search expanded and its toolbar hidden; a selected
        /// file fills the id, code and revision boxes, and the id text is parsed into oc_id_arquivo
        /// at the next save.
        /// </summary>
        private void btnDocOrdemCompra_Click(object sender, EventArgs e)
        {
            frmAddArquivo childForm = new frmAddArquivo();
            childForm.TriggerExpandeBusca();
            childForm.SetToolStripVisibility(false);
            childForm.SetBtnExpandeBuscaVisibility(false);
            // Subscribe to the ArquivoSelecionado event
            childForm.ArquivoSelecionado += (idListaArquivo, idTipoArquivo, tipoArquivo, codArquivo, descricaoArquivo, revisaoArquivo, dataRevisao, descricaoRevisao, comentarioRevisao, megabyteArquivo, arquivoTimestamp, peso) =>
            {
                // This block is executed when the ArquivoSelecionado event is triggered
                txtIdDocumentoEntrada.Text = idListaArquivo;
                txtDocumentoEntrada.Text = codArquivo;
                txtRevisionDocumentoEntrada.Text = revisaoArquivo;
            };
            childForm.ShowDialog();
        }

        /// <summary>
        /// Payload for ClientSelected, carrying the client name and id as strings.
        /// </summary>
        public class ClientSelectedEventArgs : EventArgs
        {
            public string ClientName { get; set; }
            public string ClientId { get; set; }
        }

        /// <summary>
        /// Handler signature for the ClientSelected event.
        /// </summary>
        public delegate void ClientSelectedEventHandler(object sender, ClientSelectedEventArgs e);
    }
}
