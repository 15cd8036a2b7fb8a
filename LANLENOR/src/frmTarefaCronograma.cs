/*
 * Maintains the tarefa_cronograma records in a Windows Forms window that also works as a picker. A
 * grid lists the rows and the edit panel feeds add, alter, soft delete, recover and permanent
 * delete; a double-click, or Enter when enabled, raises ClientSelected with the row's id and name
 * and then closes the window. In the default mode, cargar clears a set of parallel caches and
 * starts a background worker. The worker reads the query 200 rows at a time and posts each visible
 * page to the UI thread, where the virtual-mode grid reads its cells from those caches; a
 * generation counter under a lock drops pages from loads that were superseded. Button visibility
 * comes from the global role and post matrices, evaluated per clicked row and cached by access
 * area. Typing in Tarefa or Etapa ranks similar existing names into an owner-drawn drop-down, and
 * a close match on Tarefa disables add and alter.
 */
using FontAwesome.Sharp;
using Npgsql;
using LANLENOR;
using LANLENOR.BD;
using LANLENOR.Class;
using LANLENOR.GetSetManagement;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace LANLENOR
{
    /// <summary>
    /// Formulario de manutencao da tabela tarefa_cronograma.
    /// </summary>
    public class frmTarefaCronograma : Form, IFormularioTraduzivel
    {
        /// <summary>
        /// Alertas de similaridade dos campos Tarefa e Etapa, na ordem de exibição.
        /// </summary>
        private AlertaCampoSimilar _alertaTarefa;
        /// <summary>
        /// Alert state for the Etapa field; unlike the Tarefa alert it shows suggestions but never
        /// blocks saving.
        /// </summary>
        private AlertaCampoSimilar _alertaEtapa;
        /// <summary>
        /// Both alert states in display order. AlertaDoCampo and AlertaDaLista search this array by
        /// reference so the shared event handlers reach the right state. It stays null until
        /// InicializarAlertaSimilar runs, and that null check is what makes the setup run only
        /// once.
        /// </summary>
        private AlertaCampoSimilar[] _alertasSimilar;
        /// <summary>
        /// One bitmap per match level, drawn beside each row of the alert list; filled in
        /// MontarIconesAlertaSimilar and disposed when the form closes.
        /// </summary>
        private Dictionary<NivelCoincidencia, Image> _iconesAlertaSimilar;
        /// <summary>
        /// Fonts for the two text lines of each alert row, the name and the reason. They are
        /// created with the icons and disposed on close.
        /// </summary>
        private Font _fonteNomeAlertaSimilar;
        private Font _fonteMotivoAlertaSimilar;
        /// <summary>
        /// Id de uma tarefa escolhida no alerta que ainda nao esta no grid. O grid seleciona
        /// essa linha assim que ela chegar na pagina virtual.
        /// </summary>
        private int _idTarefaSelecaoPendente;
        /// <summary>
        /// Name of the pending task, kept only to fill the "not accessible" warning if the load
        /// finishes without ever reaching that row.
        /// </summary>
        private string _nomeTarefaSelecaoPendente = string.Empty;
        /// <summary>
        /// Cor original do campo nome para restaurar quando a gravacao deixar de bloquear.
        /// </summary>
        private Color _corOriginalCampoTarefa = SystemColors.Window;
        /// <summary>
        /// Verdadeiro enquanto ha uma tarefa quase duplicada:
        /// incluir e alterar ficam bloqueados ate decidir.
        /// </summary>
        private bool _gravacaoBloqueadaPorTarefa;

        /// <summary>Limite de linhas visiveis na lista suspensa do alerta.</summary>
        private const int MAX_LINHAS_ALERTA_SIMILAR = 10;

        /// <summary>Altura de cada linha do alerta de similaridade.</summary>
        private const int ALTURA_LINHA_ALERTA_SIMILAR = 38;

        /// <summary>Margem esquerda do icone na linha do alerta.</summary>
        private const int RECUO_ICONE_ALERTA_SIMILAR = 6;

        /// <summary>Margem esquerda do texto na linha do alerta.</summary>
        private const int RECUO_TEXTO_ALERTA_SIMILAR = 30;

        /// <summary>Tamanho (em pixels) dos icones da lista do alerta.</summary>
        private const int TAMANHO_ICONE_ALERTA_SIMILAR = 16;

        /// <summary>
        /// Colours per match level, shared by the icon bitmaps and the name text of each row;
        /// levels other than the first two fall back to the SteelBlue one.
        /// </summary>
        private static readonly Color _cAlertaMesmoNome = Color.Firebrick;
        private static readonly Color _cAlertaEscritaDiferente = Color.Goldenrod;
        private static readonly Color _cAlertaParecida = Color.SteelBlue;
        private static readonly Color _cAlertaMotivo = Color.DimGray;
        /// <summary>
        /// Background of the highlighted alert row, whether it was selected with the arrow keys or
        /// by hovering.
        /// </summary>
        private static readonly Color _cAlertaLinhaSelecionada = ColorTranslator.FromHtml("#E8EEF7");
        /// <summary>
        /// Background put on the Tarefa field while saving is blocked by a near-duplicate name.
        /// </summary>
        private static readonly Color _cCampoBloqueado = ColorTranslator.FromHtml( "#FFB4B4" );

        /// <summary>
        /// Data access object used on the UI thread for synchronous queries, every write and the
        /// alert universes.
        /// </summary>
        private classTblTarefaCronogramaCad mclassTblTarefaCronograma;
        /// <summary>
        /// Single record buffer reused for every write. CargarDatosTarefaCronograma overwrites its
        /// fields from the edit panel before each action, and a row click stores the row id in it.
        /// </summary>
        private GetSetGlobal elementList;
        /// <summary>
        /// Rows of the last load. In async mode the UI callback grows it page by page, and
        /// cargarVirtualTarefaCronograma clears it at the start of each load.
        /// </summary>
        private List<GetSetGlobal> mGetSetGlobal;
        /// <summary>
        /// When false, double-clicking a row neither raises ClientSelected nor closes the window;
        /// Enter is governed separately by ConfirmarSelecaoComEnter.
        /// </summary>
        public bool ExecuteCellDoubleClick { get; set; } = true;
        private Timer _debounceBuscaTimer;
        private string _debounceUltimoTexto = string.Empty;
        private const int DEBOUNCE_BUSCA_INTERVALO_MS = 300;
        /// <summary>
        /// Button visibility per access area id, filled by GetVisibilidadeBotoesCRUDComCacheLocal
        /// and kept for the life of the form, so permission changes made during the session are not
        /// seen here.
        /// </summary>
        private Dictionary<int, GetSetGlobal> _cacheVisibilidadeCRUDPorArea = new Dictionary<int, GetSetGlobal>();
        /// <summary>
        /// Parallel caches with one entry per visible grid row at the same index: cell values, back
        /// colour, task id and the public-row flag. They are only ever appended together in
        /// AdicionarLinhaAoCacheTarefaCronograma and cleared together, which keeps the indexes
        /// aligned with grid rows.
        /// </summary>
        private List<object[]> _cacheLinhasGrid;
        private List<Color> _cacheCoresLinhas;
        private List<int> _cacheIdsTarefasCronograma;
        private List<bool> _cacheLinhaPublica;
        /// <summary>
        /// Turned off only if configuring virtual mode throws; cargar then takes the synchronous
        /// path and adds rows directly to the grid.
        /// </summary>
        private bool _virtualModoAtivo = true;
        /// <summary>
        /// Selects the paged background load while virtual mode is on; nothing in the form changes
        /// it.
        /// </summary>
        private bool _modoAssincrono = true;
        /// <summary>
        /// Prevents attaching the virtual-mode handlers a second time if
        /// ConfigurarVirtualModeSeAtivo is called again.
        /// </summary>
        private bool _virtualModoEventosRegistrados;
        /// <summary>
        /// Rows per paged query. A page shorter than this ends the paging loop; a full last page
        /// costs one extra, empty query.
        /// </summary>
        private const int _pageSizeVirtual = 200;
        /// <summary>
        /// Guards the generation counter, the running flag, the closed flag and the pending filter,
        /// which both the UI thread and the worker read and write.
        /// </summary>
        private readonly object _lockCargaVirtual = new object();
        /// <summary>
        /// Incremented by every load request. A worker pass or a queued UI callback holding an
        /// older value stops or drops its work.
        /// </summary>
        private int _geracaoCargaVirtual;
        /// <summary>
        /// True while a worker task exists, so further requests only bump the generation and update
        /// the filter instead of starting a second worker.
        /// </summary>
        private bool _cargaVirtualEmAndamento;
        /// <summary>
        /// Set on FormClosed. The worker and every queued callback check it under the lock and then
        /// stop touching controls.
        /// </summary>
        private bool _formEncerradoVirtual;
        /// <summary>
        /// Filter of the most recent request. The worker reads it together with the generation at
        /// the start of each pass, so intermediate filters can be skipped.
        /// </summary>
        private string _filtroPendenteVirtual = "";

        /// <summary>
        /// Separate data access instance used only by the background worker, so its paged queries
        /// never share an object with UI-thread calls.
        /// </summary>
        private classTblTarefaCronogramaCad mclassTblTarefaCronogramaAsync;
        private const int _posicaoMatrizParteSistemaCliente = 2;
        /// <summary>
        /// Row of this form in the role matrix, passed to the row visibility rule, to the button
        /// checks and to UsuarioAcessaModuloDoFormulario.
        /// </summary>
        private const int _posicaoMatrizParteSistemaTarefaCronograma = 36;

        /// <summary>
        /// Builds the designer controls, applies the shared grid selection colour and attaches the
        /// double-click picker handler. The data objects and the record buffer are created here so
        /// that the Load handler can use them.
        /// </summary>
        public frmTarefaCronograma()
        {
            InitializeComponent();
            complexClass.aplicarCorSelecaoLinhaDataGrid(dgvDatos);
            dgvDatos.CellDoubleClick += dgvDatos_CellDoubleClick;

            mclassTblTarefaCronograma = new classTblTarefaCronogramaCad();
            mclassTblTarefaCronogramaAsync = new classTblTarefaCronogramaCad();
            elementList = new GetSetGlobal();
            mGetSetGlobal = new List<GetSetGlobal>();
        }

        private void Txt_frmTarefaCronograma_Tarefa_TextChanged(object sender, EventArgs e)
        {
            txtTarefa.Text = txtTarefa.Text.ToUpper();
            txtTarefa.SelectionStart = txtTarefa.Text.Length;
        }

        private void TxtFrmTarefaCronogramaComentario_TextChanged(object sender, EventArgs e)
        {
            txtComentario.Text = txtComentario.Text.ToUpper();
            txtComentario.SelectionStart = txtComentario.Text.Length;
        }

        #region Idioma

        /// <summary>
        /// Entry point for language changes. Any exception while setting texts is logged through
        /// ErroHelper and is not rethrown to the caller.
        /// </summary>
        public void AplicarIdioma()
        {
            try
            {
                Idioma_AtualizarTextos();
            }
            catch (Exception ex)
            {
                ErroHelper.Registrar(ex, "frmTarefaCronograma.AplicarIdioma");
            }
        }

        /// <summary>
        /// Sets each caption, tooltip and column header from its LanguageManager key, then asks
        /// complexClass to re-emit the total label in the current language.
        /// </summary>
        private void Idioma_AtualizarTextos()
        {
            tsbSair.Text = LANLENOR.Class.LanguageManager.T("frmTarefaCronograma_tsbSair_Text");
            tsbSalvarEnviar.Text = LANLENOR.Class.LanguageManager.T("frmTarefaCronograma_tsbSalvarEnviar_Text");
            tsbGuardar.Text = LANLENOR.Class.LanguageManager.T("frmTarefaCronograma_tsbGuardar_Text");
            tsbAdicinar.Text = LANLENOR.Class.LanguageManager.T("frmTarefaCronograma_tsbAdicinar_Text");
            tsbAlterar.Text = LANLENOR.Class.LanguageManager.T("frmTarefaCronograma_tsbAlterar_Text");
            tsbAlterar.ToolTipText = LANLENOR.Class.LanguageManager.T("frmTarefaCronograma_tsbAlterar_ToolTipText");
            tsbExcluir.Text = LANLENOR.Class.LanguageManager.T("frmTarefaCronograma_tsbExcluir_Text");
            tsbExcluir.ToolTipText = LANLENOR.Class.LanguageManager.T("frmTarefaCronograma_tsbExcluir_ToolTipText");
            tsbSendUpload.Text = LANLENOR.Class.LanguageManager.T("frmTarefaCronograma_tsbSendUpload_Text");
            tsbClearUpload.Text = LANLENOR.Class.LanguageManager.T("frmTarefaCronograma_tsbClearUpload_Text");
            Id.HeaderText = LANLENOR.Class.LanguageManager.T("frmTarefaCronograma_Id_HeaderText");
            Sequencia.HeaderText = LANLENOR.Class.LanguageManager.T("frmTarefaCronograma_Sequencia_HeaderText");
            Tarefa.HeaderText = LANLENOR.Class.LanguageManager.T("frmTarefaCronograma_Tarefa_HeaderText");
            Etapa.HeaderText = LANLENOR.Class.LanguageManager.T("frmTarefaCronograma_Etapa_HeaderText");
            Comentario.HeaderText = LANLENOR.Class.LanguageManager.T("frmTarefaCronograma_Comentario_HeaderText");
            lblBuscarTarefaCronograma.Text = LANLENOR.Class.LanguageManager.T("frmTarefaCronograma_lblBuscarTarefaCronograma_Text");
            label1.Text = LANLENOR.Class.LanguageManager.T("frmTarefaCronograma_label1_Text");
            label2.Text = LANLENOR.Class.LanguageManager.T("frmTarefaCronograma_label2_Text");
            lblDescricaoTarefaCronograma.Text = LANLENOR.Class.LanguageManager.T("frmTarefaCronograma_lblDescricaoTarefaCronograma_Text");
            lblEtapaTarefaCronograma.Text = LANLENOR.Class.LanguageManager.T("frmTarefaCronograma_lblEtapaTarefaCronograma_Text");
            lblIdentificadorTarefaCronograma.Text = LANLENOR.Class.LanguageManager.T("frmTarefaCronograma_lblIdentificadorTarefaCronograma_Text");
            this.Text = LANLENOR.Class.LanguageManager.T("frmTarefaCronograma_Form_Text");
            tsbRecuperarExcluido.Text = LANLENOR.Class.LanguageManager.T("frmTarefaCronograma_tsbRecuperarExcluido_Text");
            tsbAtualizar.Text = LANLENOR.Class.LanguageManager.T("frmTarefaCronograma_tsbAtualizar_Text");
            tsbAtualizar.ToolTipText = LANLENOR.Class.LanguageManager.T("frmTarefaCronograma_tsbAtualizar_ToolTipText");
            tsbRecuperarExcluido.ToolTipText = LANLENOR.Class.LanguageManager.T("frmTarefaCronograma_tsbRecuperarExcluido_ToolTipText");
            tsbExcluirPerm.ToolTipText = LANLENOR.Class.LanguageManager.T("frmTarefaCronograma_tsbExcluirPerm_ToolTipText");
            tsbClearUpload.ToolTipText = LANLENOR.Class.LanguageManager.T("frmTarefaCronograma_tsbClearUpload_ToolTipText");
            tsbAdicinar.ToolTipText = LANLENOR.Class.LanguageManager.T("frmTarefaCronograma_tsbAdicinar_ToolTipText");
            complexClass.reemitirTotalResultadoIdioma(tslTotalResultado);
        }

        /// <summary>
        /// base.OnLoad raises Load, whose handler is async, so AplicarIdioma runs once that handler
        /// reaches its first await, before the data load finishes.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            AplicarIdioma();
        }

        #endregion

        /// <summary>
        /// A value above zero puts the window in selector mode. RemoverBotoesGravacaoSeletor then
        /// strips the write buttons, and after loading the opacity and the two panel flags below
        /// are applied; with zero the panel flags are ignored.
        /// </summary>
        public double ChildFormOpacity { get; set; }
        public bool PanelEditVisible { get; set; }
        public bool PanelToolStripVisible { get; set; }

        /// <summary>
        /// Raised with the row's name and id just before the window closes, by double-click or,
        /// when enabled, by Enter.
        /// </summary>
        public event ClientSelectedEventHandler ClientSelected;

        /// <summary>
        /// Setup order matters. Permissions set button visibility before the selector and hide
        /// options remove buttons, and virtual mode with its caches must exist before the first
        /// load fills them. In async mode the awaited load returns as soon as the worker is
        /// started, so the later steps run while pages may still be arriving.
        /// </summary>
        private async void frmTarefaCronograma_Load(object sender, EventArgs e)
        {
            cargarBotao();
            RemoverBotoesGravacaoSeletor();
            AplicarOtimizacoesVisuaisDgv();
            ConfigurarVirtualModeSeAtivo();
            InicializarIndicadoresProgressoGrid();
            InicializarDebounceBusca();
            // Loads the area ranking on a worker thread, then calls cargar back on the UI thread.
            await cargarAsync();
            if (ChildFormOpacity > 0)
            {
                this.Opacity = ChildFormOpacity;
                pnlEdicaoTarefaCronograma.Visible = PanelEditVisible;
                pnl_toolStrip.Visible = PanelToolStripVisible;
            }

            AplicarOcultacaoDeBotoesAcao();
            AplicarModoSomenteBotaoSair();
            AplicarOcultacaoDaColunaSequencia();
            AplicarConfirmacaoPorEnterSeAtivo();
            InicializarAlertaSimilar();
        }

        /// <summary>
        /// Em modo seletor (ChildFormOpacity > 0), a janela serve apenas para escolher uma
        /// tarefa e devolve-la por evento - nenhum botao da barra deve gravar, incluir ou
        /// excluir nada na propria tela. Remove-os da barra de botoes.
        /// </summary>
        private void RemoverBotoesGravacaoSeletor()
        {
            // Selector mode only; a normal window keeps all its buttons.
            if (ChildFormOpacity <= 0)
            {
                return;
            }

            ToolStripItem[] botoesGravacao = new ToolStripItem[]
            {
                tsbAdicinar,
                tsbAlterar,
                tsbExcluir,
                tsbExcluirPerm,
                tsbRecuperarExcluido,
                tsbSalvarEnviar,
                tsbGuardar,
                tsbSendUpload
            };

            // Removing the items takes them out of the strip rather than hiding them, so the
            // Visible changes made later by row clicks cannot bring them back; Contains skips
            // items that are already gone.
            foreach (ToolStripItem botao in botoesGravacao)
            {
                if (botao != null && toolStrip1.Items.Contains(botao))
                {
                    toolStrip1.Items.Remove(botao);
                }
            }
        }

        /// <summary>
        /// Set by the caller before the window is shown; it is applied once, at the end of Load.
        /// </summary>
        public bool OcultarBotoesAcao { get; set; }

        /// <summary>
        /// Removes every ToolStripButton, tsbSair included. The progress bar, labels and separators
        /// are other item types and stay.
        /// </summary>
        private void AplicarOcultacaoDeBotoesAcao()
        {
            if (!OcultarBotoesAcao)
            {
                return;
            }

            // Walks backwards so that removing an item does not shift the next one into an index
            // already visited.
            for (int i = toolStrip1.Items.Count - 1; i >= 0; i--)
            {
                if (toolStrip1.Items[i] is ToolStripButton)
                {
                    toolStrip1.Items.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Set by the caller before showing; if OcultarBotoesAcao is also set, that one runs first
        /// and has already removed tsbSair.
        /// </summary>
        public bool ManterSomenteBotaoSair { get; set; }

        /// <summary>
        /// Same removal as above, but it keeps tsbSair, leaving the close button as the only
        /// button.
        /// </summary>
        private void AplicarModoSomenteBotaoSair()
        {
            if (!ManterSomenteBotaoSair)
            {
                return;
            }

            for (int i = toolStrip1.Items.Count - 1; i >= 0; i--)
            {
                if (toolStrip1.Items[i] is ToolStripButton && toolStrip1.Items[i] != tsbSair)
                {
                    toolStrip1.Items.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Esconde a coluna Sequencia do DataGridView.
        /// </summary>
        public bool OcultarColunaSequencia { get; set; }

        /// <summary>
        /// Skipped when the option is off or when the grid has no column named Sequencia.
        /// </summary>
        private void AplicarOcultacaoDaColunaSequencia()
        {
            if (!OcultarColunaSequencia || !dgvDatos.Columns.Contains("Sequencia"))
            {
                return;
            }

            dgvDatos.Columns["Sequencia"].Visible = false;
        }

        /// <summary>
        /// Maps an area id to its position in the company's ordered area list. cargarAsync fills
        /// it, and the row and button visibility checks read it, falling back to
        /// complexClass.ObterPosicaoRanking for ids that are not in it.
        /// </summary>
        private Dictionary<int, int> _rankingAreaAcesso;


        /// <summary>
        /// Carrega o ranking id_area_acesso -> indice filtrando por aa_fk_id_company
        /// da empresa logada.
        /// </summary>
        private Dictionary<int, int> CarregarRankingAreaAcesso()
        {
            // The position is the index in the ordered result: ids 3, 7 and 9 give 3→0, 7→1 and
            // 9→2. A repeated id keeps its first position but still advances the counter.
            Dictionary<int, int> ranking = new Dictionary<int, int>();
            ConexionNpgsqlPostgreSQL conexion = new ConexionNpgsqlPostgreSQL();
            try
            {
                string sqlAreaAcesso = @"SELECT id_area_acesso FROM area_acesso WHERE aa_fk_id_company = @idEmpresa ORDER BY id_area_acesso";
                using (NpgsqlCommand cmdAreaAcesso = new NpgsqlCommand(sqlAreaAcesso, conexion.getConexionPostgreSQL()))
                {
                    // Filters by the logged-in company taken from the global session values.
                    cmdAreaAcesso.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.g_LoginPasswordIdEmpresa);
                    using (NpgsqlDataReader readerAreaAcesso = cmdAreaAcesso.ExecuteReader())
                    {
                        int posicaoRanking = 0;
                        while (readerAreaAcesso.Read())
                        {
                            int idAreaAcesso = readerAreaAcesso.GetInt32(readerAreaAcesso.GetOrdinal("id_area_acesso"));
                            if (!ranking.ContainsKey(idAreaAcesso))
                            {
                                ranking[idAreaAcesso] = posicaoRanking;
                            }
                            posicaoRanking++;
                        }
                    }
                }
            }
            catch (NpgsqlException ex)
            {
                // Only Npgsql errors are caught; the partial or empty dictionary is returned and
                // callers fall back per id. Other exceptions propagate to the caller.
                Console.WriteLine($"Erro ao carregar ranking area_acesso: {ex.Message}");
            }
            finally
            {
                // Closes the connection whether the read succeeded or not.
                conexion.closeConexionPostgreSQL();
            }

            return ranking;
        }

        /// <summary>
        /// Refreshes the ranking away from the UI thread before the load. The await resumes on the
        /// UI thread, which cargar needs because it touches controls.
        /// </summary>
        private async Task cargarAsync(string filtro = "")
        {
            Dictionary<int, int> rankingCarregado = null;
            await Task.Run(() =>
            {
                rankingCarregado = CarregarRankingAreaAcesso();
            });

            // The ranking is replaced as a whole, so readers never see it half filled.
            _rankingAreaAcesso = rankingCarregado ?? new Dictionary<int, int>();
            cargar(filtro);
        }

        // Comportamento do evento "CellDoubleClick" da DataGridView.
        private void dgvDatos_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // The caller can switch the picker action off.
            if (!ExecuteCellDoubleClick)
            {
                return;
            }
            // Header clicks have a RowIndex of -1 and are ignored.
            if (e.RowIndex >= 0)
            {
                DataGridViewRow row = dgvDatos.Rows[e.RowIndex];
                // In virtual mode these reads are served by CellValueNeeded from the row cache.
                string tarefaName = Convert.ToString(row.Cells["Tarefa"].Value);
                string tarefaId = Convert.ToString(row.Cells["Id"].Value);
                OnClientSelected(new ClientSelectedEventArgs
                {
                    ClientName = tarefaName,
                    ClientId = tarefaId
                });
                // The window closes right after the event, so handlers must read the values during
                // the call.
                this.Close();
            }
        }

        // Metodo para levantar o evento "ClientSelected"
        protected virtual void OnClientSelected(ClientSelectedEventArgs e)
        {
            ClientSelected?.Invoke(this, e);
        }

        /// <summary>
        /// Quando true, a janela de seleção responde ao Enter igual ao duplo-clique.
        /// Usado pelos formulários que chamam frmTarefaCronograma como modo seletor.
        /// </summary>
        public bool ConfirmarSelecaoComEnter { get; set; }

        /// <summary>
        /// Attaches the Enter handler once, at the end of Load. Setting the property to true later
        /// does not attach it.
        /// </summary>
        private void AplicarConfirmacaoPorEnterSeAtivo()
        {
            if (!ConfirmarSelecaoComEnter)
            {
                return;
            }

            dgvDatos.KeyDown += dgvDatos_KeyDownConfirmarSelecao;
        }

        private void dgvDatos_KeyDownConfirmarSelecao(object sender, KeyEventArgs e)
        {
            // The property is checked again here, so turning it off after load disables the
            // shortcut.
            if (e.KeyCode != Keys.Return || !ConfirmarSelecaoComEnter)
            {
                return;
            }

            e.Handled = true;
            e.SuppressKeyPress = true;

            // With no current row, as in an empty grid, there is nothing to select.
            if (dgvDatos.CurrentRow == null || dgvDatos.CurrentRow.Index < 0)
            {
                return;
            }

            object valorId = dgvDatos.Rows[dgvDatos.CurrentRow.Index].Cells["Id"].Value;
            // A row without an id value is not returned; a missing name is sent as an empty
            // string.
            if (valorId == null)
            {
                return;
            }

            object valorNome = dgvDatos.Rows[dgvDatos.CurrentRow.Index].Cells["Tarefa"].Value;
            OnClientSelected(new ClientSelectedEventArgs
            {
                ClientName = valorNome == null ? string.Empty : valorNome.ToString(),
                ClientId = valorId.ToString()
            });
            this.Close();
        }

        #region Logica original

        /// <summary>
        /// Sets the initial button visibility for the logged-in user's own area, before any row is
        /// clicked, using form row 36 and column positions 1 from
        /// complexClass.getVisibilidadeBotoesCRUDSistema.
        /// </summary>
        private void cargarBotao()
        {
            complexClass objComplexo = new complexClass();
            int formularioId = _posicaoMatrizParteSistemaTarefaCronograma;
            int indicePermissaoSistema = 1;
            int indiceRegraUsuario = 1;
            int idAreaAcesso = gv.GlobalVariables.g_IdAreaAcesso;

            bool visibilidadeTSBbAdicinar = objComplexo.getVisibilidadeBotoesCRUDSistema(formularioId, indicePermissaoSistema, indiceRegraUsuario, idAreaAcesso).visibilidadeTSBbAdicinar;
            bool visibilidadeTSBAlterar = objComplexo.getVisibilidadeBotoesCRUDSistema(formularioId, indicePermissaoSistema, indiceRegraUsuario, idAreaAcesso).visibilidadeTSBAlterar;
            bool visibilidadeTSBExcluir = objComplexo.getVisibilidadeBotoesCRUDSistema(formularioId, indicePermissaoSistema, indiceRegraUsuario, idAreaAcesso).visibilidadeTSBExcluir;
            bool visibilidadeTSBExcluirPerm = objComplexo.getVisibilidadeBotoesCRUDSistema(formularioId, indicePermissaoSistema, indiceRegraUsuario, idAreaAcesso).visibilidadeTSBExcluirPerm;

            tsbAdicinar.Visible = objComplexo.getVisibilidadeBotoesCRUDSistema(formularioId, indicePermissaoSistema, indiceRegraUsuario, idAreaAcesso).visibilidadeTSBbAdicinar;
            tsbAlterar.Visible = objComplexo.getVisibilidadeBotoesCRUDSistema(formularioId, indicePermissaoSistema, indiceRegraUsuario, idAreaAcesso).visibilidadeTSBAlterar;
            tsbExcluir.Visible = objComplexo.getVisibilidadeBotoesCRUDSistema(formularioId, indicePermissaoSistema, indiceRegraUsuario, idAreaAcesso).visibilidadeTSBExcluir;
            tsbExcluirPerm.Visible = objComplexo.getVisibilidadeBotoesCRUDSistema(formularioId, indicePermissaoSistema, indiceRegraUsuario, idAreaAcesso).visibilidadeTSBExcluirPerm;
            tsbRecuperarExcluido.Visible = objComplexo.getVisibilidadeBotoesCRUDSistema(formularioId, indicePermissaoSistema, indiceRegraUsuario, idAreaAcesso).visibilidadeTSBRecuperarExcluido;
        }

        /// <summary>
        /// Cosmetic grid setup. Every step swallows its own exceptions, so a failure only loses
        /// that effect.
        /// </summary>
        private void AplicarOtimizacoesVisuaisDgv()
        {
            try
            {
                if (dgvDatos == null) return;

                // Ativa DoubleBuffered (reduz flicker durante pintura)
                try
                {
                    // DoubleBuffered is a protected property of DataGridView, so it is set through
                    // reflection.
                    var prop = typeof(System.Windows.Forms.DataGridView).GetProperty("DoubleBuffered", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                    if (prop != null) prop.SetValue(dgvDatos, true, null);
                }
                catch { }

                // Ajusta a altura padrão das linhas
                try
                {
                    // ROW_HEIGTH is the shared default row height, also applied per row in the
                    // synchronous load.
                    dgvDatos.RowTemplate.Height = frmTarefaCronograma.ROW_HEIGTH;
                }
                catch { }
            }
            catch { }
        }

        /// <summary>
        /// Single entry point for reloading. With virtual and async modes on, which is the default,
        /// it hands off to the background paged load and returns at once. Otherwise it queries
        /// everything synchronously and passes each row through the visibility rule, adding it
        /// either to the caches or straight to the grid.
        /// </summary>
        private void cargar(string filtro = "")
        {
            if (_virtualModoAtivo && _modoAssincrono)
            {
                cargarVirtualTarefaCronograma(filtro);
                return;
            }

            int visibilidadeLinhaDataGrid = 0;
            int parTcrExcluir = 0;
            int parTcrAtivo = 0;

            // Synchronous path: clears grid rows and caches before querying, so nothing from the
            // previous filter remains.
            dgvDatos.Rows.Clear();
            dgvDatos.Refresh();
            mGetSetGlobal.Clear();
            PrepararCacheGridTarefaCronogramaSeAtivo();

            mGetSetGlobal = mclassTblTarefaCronograma.consultaGetSetGlobal(filtro);
            complexClass complexClassInstance = new complexClass();

            for (int i = 0; i < mGetSetGlobal.Count(); i++)
            {
                dgvDatos.RowTemplate.Height = frmTarefaCronograma.ROW_HEIGTH;

                int idAreaAcessoLinha = mGetSetGlobal[i].id_area_acesso;
                int posicaoRanking;
                // Uses the ranking from the preloaded dictionary, or asks complexClass per id when
                // the area is missing.
                if (_rankingAreaAcesso == null || !_rankingAreaAcesso.TryGetValue(idAreaAcessoLinha, out posicaoRanking))
                {
                    posicaoRanking = complexClassInstance.ObterPosicaoRanking(idAreaAcessoLinha);
                }
                GetSetGlobal item = mGetSetGlobal[i];
                parTcrExcluir = mGetSetGlobal[i].tcr_excluir;
                parTcrAtivo = mGetSetGlobal[i].tcr_ativo;
                // Index the row would get in the grid, passed to the visibility rule.
                int rowIndex = dgvDatos.Rows.Count;

                // Only a result of 1 shows the row.
                visibilidadeLinhaDataGrid = complexClassInstance.getVisibilidadeLinhaDataGrid(i, posicaoRanking, parTcrExcluir, parTcrAtivo, rowIndex).visibilidadeLinhaDataGrid;
                if (visibilidadeLinhaDataGrid == 1)
                {
                    // Reached with _virtualModoAtivo true only when _modoAssincrono is false;
                    // after a failed virtual-mode setup, rows go straight into the grid.
                    if (_virtualModoAtivo)
                    {
                        Color cor = ObterCorLinhaTarefaCronograma(item);
                        AdicionarLinhaAoCacheTarefaCronograma(item, cor);
                    }
                    else
                    {
                        mclassTblTarefaCronograma.AdicionarLinhaAoDataGridView(dgvDatos, item);
                    }
                }
            }

            // Publishes the cache size as the grid row count; it does nothing outside virtual
            // mode.
            AplicarCacheNoGridSeAtivo();
        }

        /// <summary>Aplaca leituras repetidas de parametros durante a mesma abertura.</summary>
        private GetSetGlobal GetVisibilidadeBotoesCRUDComCacheLocal(int posicaoIDFomularioMatrizParteSistema, int posicaoColunaLeituraPermissaoSistema, int posicaoColunaLeituraPostoAcesso, int idAreaAcesso)
        {
            // Cached per access area id alone; the other arguments are not part of the key, and
            // the only caller, CellClick, always passes the same constants.
            if (_cacheVisibilidadeCRUDPorArea.TryGetValue(idAreaAcesso, out GetSetGlobal cached))
            {
                return cached;
            }

            // The ranking position of the area selects the row of the post permission matrix.
            int posicao;
            if (_rankingAreaAcesso == null || !_rankingAreaAcesso.TryGetValue(idAreaAcesso, out posicao))
            {
                posicao = new complexClass().ObterPosicaoRanking(idAreaAcesso);
            }
            // A missing matrix or an out-of-range index hides all five buttons. This fallback is
            // returned without being cached, so the next click checks again.
            if (gv.GlobalVariables.g_MatrizRolePermissaoPosto == null || gv.GlobalVariables.g_MatrizRole == null ||
                posicao < 0 || posicao >= gv.GlobalVariables.g_MatrizRolePermissaoPosto.GetLength(0) ||
                posicaoColunaLeituraPostoAcesso < 0 || posicaoColunaLeituraPostoAcesso >= gv.GlobalVariables.g_MatrizRolePermissaoPosto.GetLength(1) ||
                posicaoIDFomularioMatrizParteSistema < 0 || posicaoIDFomularioMatrizParteSistema >= gv.GlobalVariables.g_MatrizRole.GetLength(0) ||
                posicaoColunaLeituraPermissaoSistema < 0 || posicaoColunaLeituraPermissaoSistema >= gv.GlobalVariables.g_MatrizRole.GetLength(1))
            {
                return new GetSetGlobal
                {
                    visibilidadeTSBbAdicinar = false,
                    visibilidadeTSBAlterar = false,
                    visibilidadeTSBExcluir = false,
                    visibilidadeTSBExcluirPerm = false,
                    visibilidadeTSBRecuperarExcluido = false
                };
            }

            // Column 1 of the form row gates everything: zero leaves every button hidden, and that
            // all-hidden result is cached.
            int leituraPermissaoSistema = gv.GlobalVariables.g_MatrizRole[posicaoIDFomularioMatrizParteSistema, posicaoColunaLeituraPermissaoSistema];
            bool visibilidadeTSBbAdicinar = false;
            bool visibilidadeTSBAlterar = false;
            bool visibilidadeTSBExcluir = false;
            bool visibilidadeTSBExcluirPerm = false;
            bool visibilidadeTSBRecuperarExcluido = false;

            if (leituraPermissaoSistema != 0)
            {
                int leituraPerfil = 0;
                // Columns 2 to 5 of both matrices map to add, alter, delete and permanent delete.
                // A button shows only when the post value for the area and the role value for the
                // form are both nonzero. For example, post values 1, 1, 0, 1 with role values 1,
                // 1, 1, 0 show add and alter only.
                for (int posicaoColunaUsuario = 2; posicaoColunaUsuario < 8; posicaoColunaUsuario++)
                {
                    int leituraUsuario = gv.GlobalVariables.g_MatrizRolePermissaoPosto[posicao, posicaoColunaUsuario];
                    if (posicaoColunaUsuario < 6)
                    {
                        leituraPerfil = gv.GlobalVariables.g_MatrizRole[posicaoIDFomularioMatrizParteSistema, posicaoColunaUsuario];
                    }
                    bool permitido = leituraUsuario != 0 && leituraPerfil != 0;

                    if (posicaoColunaUsuario == 2) visibilidadeTSBbAdicinar = permitido;
                    else if (posicaoColunaUsuario == 3) visibilidadeTSBAlterar = permitido;
                    else if (posicaoColunaUsuario == 4) visibilidadeTSBExcluir = permitido;
                    else if (posicaoColunaUsuario == 5) visibilidadeTSBExcluirPerm = permitido;
                }

                // Recover uses role column 6 and post column 8, and is checked only when both
                // matrices are wide enough to hold those columns.
                if (gv.GlobalVariables.g_MatrizRole.GetLength(1) > 6 && gv.GlobalVariables.g_MatrizRolePermissaoPosto.GetLength(1) > 8)
                {
                    int leituraPerfilRecuperar = gv.GlobalVariables.g_MatrizRole[posicaoIDFomularioMatrizParteSistema, 6];
                    visibilidadeTSBRecuperarExcluido = gv.GlobalVariables.g_MatrizRolePermissaoPosto[posicao, 8] != 0 && leituraPerfilRecuperar != 0;
                }
            }

            GetSetGlobal resultado = new GetSetGlobal
            {
                visibilidadeTSBbAdicinar = visibilidadeTSBbAdicinar,
                visibilidadeTSBAlterar = visibilidadeTSBAlterar,
                visibilidadeTSBExcluir = visibilidadeTSBExcluir,
                visibilidadeTSBExcluirPerm = visibilidadeTSBExcluirPerm,
                visibilidadeTSBRecuperarExcluido = visibilidadeTSBRecuperarExcluido
            };

            _cacheVisibilidadeCRUDPorArea[idAreaAcesso] = resultado;
            return resultado;
        }

        /// <summary>
        /// Switches the grid to virtual mode once. It creates the four caches and attaches the cell
        /// value, row colour and FormClosed handlers. If anything throws, virtual mode is turned
        /// off and loads fill grid rows directly.
        /// </summary>
        private void ConfigurarVirtualModeSeAtivo()
        {
            if (!_virtualModoAtivo)
            {
                return;
            }
            if (_virtualModoEventosRegistrados)
            {
                return;
            }

            try
            {
                _cacheLinhasGrid = new List<object[]>();
                _cacheCoresLinhas = new List<Color>();
                _cacheIdsTarefasCronograma = new List<int>();
                _cacheLinhaPublica = new List<bool>();
                // From here on the grid stores no values; every displayed cell is requested
                // through CellValueNeeded.
                dgvDatos.VirtualMode = true;
                dgvDatos.CellValueNeeded += DgvDatos_CellValueNeeded;
                dgvDatos.RowPrePaint += DgvDatos_RowPrePaint;
                this.FormClosed += frmTarefaCronograma_FormClosedVirtual;
                _virtualModoEventosRegistrados = true;
            }
            catch
            {
                _virtualModoAtivo = false;
            }
        }

        /// <summary>
        /// Empties all four caches and, in virtual mode, sets RowCount to 0 so the grid stops
        /// asking for indexes that no longer exist. It runs before each load.
        /// </summary>
        private void PrepararCacheGridTarefaCronogramaSeAtivo()
        {
            if (!_virtualModoAtivo)
            {
                return;
            }

            if (_cacheLinhasGrid == null)
            {
                _cacheLinhasGrid = new List<object[]>();
            }
            if (_cacheCoresLinhas == null)
            {
                _cacheCoresLinhas = new List<Color>();
            }
            if (_cacheIdsTarefasCronograma == null)
            {
                _cacheIdsTarefasCronograma = new List<int>();
            }
            if (_cacheLinhaPublica == null)
            {
                _cacheLinhaPublica = new List<bool>();
            }

            _cacheLinhasGrid.Clear();
            _cacheCoresLinhas.Clear();
            _cacheIdsTarefasCronograma.Clear();
            _cacheLinhaPublica.Clear();

            if (dgvDatos.VirtualMode)
            {
                dgvDatos.RowCount = 0;
            }
        }

        /// <summary>
        /// Adds one row to all four caches at the same index. The object array order must match the
        /// grid column order from InitializeComponent, because CellValueNeeded reads by column
        /// index: Id, Sequencia, Tarefa, Etapa, Comentario, then the three access columns.
        /// </summary>
        private void AdicionarLinhaAoCacheTarefaCronograma(GetSetGlobal item, Color cor)
        {
            if (!_virtualModoAtivo)
            {
                return;
            }
            if (item == null)
            {
                return;
            }

            object[] linha = new object[]
            {
                item.id_tarefa_cronograma,
                item.tcr_ordem_exibicao,
                item.tcr_nome,
                item.tcr_etapa,
                item.tcr_comentario,
                item.lp_fk_id_area_acesso,
                item.lp_fk_id_posto_acesso,
                item.lp_fk_id_grupo_acesso
            };

            _cacheLinhasGrid.Add(linha);
            _cacheCoresLinhas.Add(cor);
            _cacheIdsTarefasCronograma.Add(item.id_tarefa_cronograma);
            // The public flag is stored so CellClick can restrict the write buttons for that row.
            _cacheLinhaPublica.Add(EhLinhaPublicaDoSistema(item.tcr_fk_id_empresa));
        }

        /// <summary>
        /// Tells the grid how many rows the cache holds and repaints it; a UI error here leaves the
        /// grid as it was.
        /// </summary>
        private void AplicarCacheNoGridSeAtivo()
        {
            if (!_virtualModoAtivo)
            {
                return;
            }

            if (_cacheLinhasGrid == null)
            {
                return;
            }

            try
            {
                dgvDatos.RowCount = _cacheLinhasGrid.Count;
                dgvDatos.Invalidate();
            }
            catch
            {
                // Segue em branco ao erro de UI
            }
        }

        /// <summary>
        /// Cell source for virtual mode. It returns the cached value at the row and column index
        /// and leaves the cell empty for any index outside the cache, such as a column beyond the
        /// array length.
        /// </summary>
        private void DgvDatos_CellValueNeeded(object sender, DataGridViewCellValueEventArgs e)
        {
            if (!_virtualModoAtivo)
            {
                return;
            }

            if (_cacheLinhasGrid == null)
            {
                return;
            }

            if (e.RowIndex < 0 || e.RowIndex >= _cacheLinhasGrid.Count)
            {
                return;
            }

            object[] linha = _cacheLinhasGrid[e.RowIndex];
            if (e.ColumnIndex < 0 || e.ColumnIndex >= linha.Length)
            {
                return;
            }

            e.Value = linha[e.ColumnIndex];
        }

        /// <summary>
        /// Soft-deleted rows (tcr_excluir 1) get the pink background even when they are also
        /// inactive; inactive rows (tcr_ativo 0) get yellow; Color.Empty means the default style is
        /// kept.
        /// </summary>
        private Color ObterCorLinhaTarefaCronograma(GetSetGlobal item)
        {
            if (item.tcr_excluir == 1)
            {
                return ColorTranslator.FromHtml("#FFB4B4");
            }

            if (item.tcr_ativo == 0)
            {
                return Color.Yellow;
            }

            return Color.Empty;
        }

        /// <summary>
        /// Applies the cached colour before the row paints; rows whose cached colour is Color.Empty
        /// keep their current style.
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

            if (e.RowIndex < 0 || e.RowIndex >= _cacheCoresLinhas.Count)
            {
                return;
            }

            Color cor = _cacheCoresLinhas[e.RowIndex];
            if (cor == Color.Empty)
            {
                return;
            }

            dgvDatos.Rows[e.RowIndex].DefaultCellStyle.BackColor = cor;
        }

        /// <summary>
        /// Resets the progress bar, the percentage and the total to zero before the first load.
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
        /// Background load request. It resets the caches and indicators on the UI thread, then,
        /// under the lock, bumps the generation and stores the filter. A worker is started only if
        /// none is running; otherwise the running worker notices the new generation and starts over
        /// with the newest filter.
        /// </summary>
        private void cargarVirtualTarefaCronograma(string filtro)
        {
            PrepararCacheGridTarefaCronogramaSeAtivo();
            dgvDatos.Refresh();
            mGetSetGlobal.Clear();
            toolStripProgressBar.Value = 0;
            toolStripLabel.Text = "0%";
            tslTotalResultado.Text = LANLENOR.Class.LanguageManager.T("comum_total_prefijo") + "0";

            // Before the grid has a window handle, BeginInvoke cannot be used, so the load runs
            // synchronously on this thread instead.
            if (!dgvDatos.IsHandleCreated)
            {
                cargarVirtualPaginado(filtro);
                return;
            }

            bool dispararWorker = false;
            lock (_lockCargaVirtual)
            {
                // Once the form is closed, no new load is started.
                if (_formEncerradoVirtual)
                {
                    return;
                }

                _geracaoCargaVirtual++;
                _filtroPendenteVirtual = filtro;

                if (!_cargaVirtualEmAndamento)
                {
                    _cargaVirtualEmAndamento = true;
                    dispararWorker = true;
                }
            }

            if (dispararWorker)
            {
                // Not awaited. The worker catches its own exceptions and clears the running flag
                // itself.
                Task.Run(ExecutarCargaVirtualWorker);
            }
        }

        /// <summary>
        /// Synchronous version of the paged load, used when the grid handle does not exist yet.
        /// Each page goes through the same visibility rules as the async worker and straight into
        /// the caches, and progress jumps to 100 at the end.
        /// </summary>
        private void cargarVirtualPaginado(string filtro)
        {
            Dictionary<int, int> rankingLocal = new Dictionary<int, int>();
            complexClass complexClassInstance = new complexClass();

            int offsetConsulta = 0;
            int contagemLinhagem = 0;
            List<GetSetGlobal> paginaItens;
            do
            {
                paginaItens = mclassTblTarefaCronograma.consultaGetSetGlobalPaginado(filtro, _pageSizeVirtual, offsetConsulta);
                if (paginaItens.Count == 0)
                {
                    break;
                }

                for (int i = 0; i < paginaItens.Count; i++)
                {
                    GetSetGlobal item = paginaItens[i];
                    int indiceGlobal = offsetConsulta + i;
                    int posicaoRanking = ResolverRankingComCacheLocal(item.id_area_acesso, rankingLocal, complexClassInstance);
                    GetSetGlobal resultado = complexClassInstance.getVisibilidadeLinhaDataGrid(indiceGlobal, posicaoRanking, item.tcr_excluir, item.tcr_ativo, contagemLinhagem, _posicaoMatrizParteSistemaTarefaCronograma);
                    // Public rows (company id 0 or less) show whenever the user can access the
                    // module; other rows show when the shared rule returns 1.
                    bool linhaVisivel = EhLinhaPublicaDoSistema(item.tcr_fk_id_empresa) ? UsuarioAcessaModuloDoFormulario() : resultado.visibilidadeLinhaDataGrid == 1;
                    if (linhaVisivel)
                    {
                        AdicionarLinhaAoCacheTarefaCronograma(item, ObterCorLinhaTarefaCronograma(item));
                        // Count of rows kept so far, passed to the rule as the row's grid index.
                        contagemLinhagem++;
                    }
                }

                // The offset advances by the rows read, not the rows kept, so rows hidden by the
                // rule are not fetched again in the next page.
                offsetConsulta += paginaItens.Count;
            }
            while (paginaItens.Count >= _pageSizeVirtual);

            AplicarCacheNoGridSeAtivo();
            toolStripProgressBar.Value = 100;
            toolStripLabel.Text = "100%";
            tslTotalResultado.Text = LANLENOR.Class.LanguageManager.T("comum_total_prefijo") + (_cacheLinhasGrid != null ? _cacheLinhasGrid.Count : 0).ToString();
        }

        /// <summary>
        /// Looks up an area's ranking first in the per-load dictionary, then in the preloaded one,
        /// then through complexClass. The answer is stored locally, so each area is resolved at
        /// most once per load.
        /// </summary>
        private int ResolverRankingComCacheLocal(int idAreaAcesso, Dictionary<int, int> rankingLocal, complexClass complexClassInstance)
        {
            int posicaoRanking;
            if (rankingLocal.TryGetValue(idAreaAcesso, out posicaoRanking))
            {
                return posicaoRanking;
            }

            if (_rankingAreaAcesso != null && _rankingAreaAcesso.TryGetValue(idAreaAcesso, out posicaoRanking))
            {
                rankingLocal[idAreaAcesso] = posicaoRanking;
                return posicaoRanking;
            }

            posicaoRanking = complexClassInstance.ObterPosicaoRanking(idAreaAcesso);
            rankingLocal[idAreaAcesso] = posicaoRanking;
            return posicaoRanking;
        }

        /// <summary>
        /// Loops until a pass finishes with no newer request. It reads the filter and the
        /// generation together under the lock, runs a full pass, and exits if the generation is
        /// unchanged or the form closed. For example, with requests for A and then AB during A's
        /// pass, the A pass stops at its next page check and the loop reruns with AB.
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
                        // The running flag is cleared under the same lock that new requests take.
                        // A request therefore either sees the flag set, and this loop picks up its
                        // generation, or sees it clear and starts a new worker.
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
                // Any exception ends the worker, and the flag is reset so the next request starts
                // a fresh one.
                Console.WriteLine("Falha na carga assincrona do grid de tarefasCronograma: " + ex.Message);
                lock (_lockCargaVirtual)
                {
                    _cargaVirtualEmAndamento = false;
                }
            }
        }

        /// <summary>
        /// One full paged pass on the worker thread. It counts the matching rows to scale progress,
        /// reads pages of 200, filters them with the visibility rules and queues each visible page
        /// to the UI thread. Before each query it returns if the form closed or a newer request
        /// exists.
        /// </summary>
        private void ProcessarCargaCompletaAssincrona(string filtro, int geracao)
        {
            Dictionary<int, int> rankingLocal = new Dictionary<int, int>();
            complexClass complexClassLocal = new complexClass();

            // The total only scales the progress bar; paging ends on a short page, not on this
            // count.
            int totalRegistros = mclassTblTarefaCronogramaAsync.consultaGetSetGlobalCount(filtro);
            AtualizarProgressoCargaVirtual(5, geracao);

            int offsetConsulta = 0;
            int contagemLinhagem = 0;
            List<GetSetGlobal> paginaItens;
            do
            {
                lock (_lockCargaVirtual)
                {
                    if (_formEncerradoVirtual || geracao != _geracaoCargaVirtual)
                    {
                        return;
                    }
                }

                paginaItens = mclassTblTarefaCronogramaAsync.consultaGetSetGlobalPaginado(filtro, _pageSizeVirtual, offsetConsulta);
                if (paginaItens == null || paginaItens.Count == 0)
                {
                    break;
                }

                // Pages fill the 5 to 95 range in proportion to rows read. With 500 rows, page one
                // shows 12 after its query and 41 after being applied, page two shows 48 then 77,
                // and the last 100 rows show 80 then 95; then 100. Math.Max(1, …) avoids dividing
                // by zero when the count is 0.
                double percentualInicio = 5.0 + (90.0 * offsetConsulta / Math.Max(1, totalRegistros));
                double percentualIncremento = 90.0 * paginaItens.Count / Math.Max(1, totalRegistros);
                AtualizarProgressoCargaVirtual((int)(percentualInicio + (percentualIncremento * 0.2)), geracao);

                List<GetSetGlobal> itensVisiveis = new List<GetSetGlobal>(paginaItens.Count);
                for (int i = 0; i < paginaItens.Count; i++)
                {
                    GetSetGlobal item = paginaItens[i];
                    int indiceGlobal = offsetConsulta + i;
                    int posicaoRanking = ResolverRankingComCacheLocal(item.id_area_acesso, rankingLocal, complexClassLocal);
                    GetSetGlobal resultado = complexClassLocal.getVisibilidadeLinhaDataGrid(indiceGlobal, posicaoRanking, item.tcr_excluir, item.tcr_ativo, contagemLinhagem, _posicaoMatrizParteSistemaTarefaCronograma);
                    bool linhaVisivel = EhLinhaPublicaDoSistema(item.tcr_fk_id_empresa) ? UsuarioAcessaModuloDoFormulario() : resultado.visibilidadeLinhaDataGrid == 1;
                    if (linhaVisivel)
                    {
                        itensVisiveis.Add(item);
                        contagemLinhagem++;
                    }
                }

                // Only the visible items go to the UI; cache changes are made there and never on
                // this thread.
                AplicarPaginaVirtualNaUI(itensVisiveis, geracao);
                AtualizarProgressoCargaVirtual((int)(percentualInicio + percentualIncremento), geracao);

                offsetConsulta += paginaItens.Count;
            }
            while (paginaItens.Count >= _pageSizeVirtual);

            // The 100% update also gives up any pending alert selection that no page reached; it
            // is queued after the last page.
            AtualizarProgressoCargaVirtual(100, geracao);
        }

        /// <summary>
        /// Queues one page onto the UI thread. The callback checks the generation and the closed
        /// flag again, so a page from a superseded load is dropped after the caches were reset for
        /// the new one.
        /// </summary>
        private void AplicarPaginaVirtualNaUI(List<GetSetGlobal> itensVisiveis, int geracao)
        {
            if (!dgvDatos.IsHandleCreated || dgvDatos.IsDisposed)
            {
                return;
            }

            try
            {
                dgvDatos.BeginInvoke(new MethodInvoker(() =>
                {
                    lock (_lockCargaVirtual)
                    {
                        if (_formEncerradoVirtual || geracao != _geracaoCargaVirtual)
                        {
                            return;
                        }
                    }

                    // New rows start at the current end of the cache, and only those rows are
                    // invalidated after RowCount grows.
                    int primeiraPosicao = _cacheLinhasGrid.Count;
                    for (int i = 0; i < itensVisiveis.Count; i++)
                    {
                        GetSetGlobal item = itensVisiveis[i];
                        Color cor = ObterCorLinhaTarefaCronograma(item);
                        AdicionarLinhaAoCacheTarefaCronograma(item, cor);
                    }
                    mGetSetGlobal.AddRange(itensVisiveis);

                    dgvDatos.RowCount = _cacheLinhasGrid.Count;
                    for (int indiceLinha = primeiraPosicao; indiceLinha < dgvDatos.RowCount; indiceLinha++)
                    {
                        dgvDatos.InvalidateRow(indiceLinha);
                    }

                    tslTotalResultado.Text = LANLENOR.Class.LanguageManager.T("comum_total_prefijo") + _cacheLinhasGrid.Count.ToString();
                    // Any page may contain the task picked in the alert list, so the pending
                    // selection is retried after each one.
                    ConsumirSelecaoPendenteAlertaSimilar();
                }));
            }
            catch (ObjectDisposedException ex)
            {
                // A form closed between the handle check and BeginInvoke ends up here, and the
                // page is simply dropped.
                Console.WriteLine("Apply de pagina virtual ignorado (objeto descartado): " + ex.Message);
            }
            catch (InvalidOperationException ex)
            {
                Console.WriteLine("Apply de pagina virtual ignorado (UI indisponivel): " + ex.Message);
            }
        }

        /// <summary>
        /// Clamps the value to 0–100 and queues the progress update on the UI thread, ignoring it
        /// if a newer load started or the form closed.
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

            if (!this.IsHandleCreated || this.IsDisposed)
            {
                return;
            }

            try
            {
                this.BeginInvoke(new MethodInvoker(() =>
                {
                    lock (_lockCargaVirtual)
                    {
                        if (_formEncerradoVirtual || geracao != _geracaoCargaVirtual)
                        {
                            return;
                        }
                    }

                    if (toolStripProgressBar.Value != percentual)
                    {
                        toolStripProgressBar.Value = percentual;
                    }
                    toolStripLabel.Text = percentual.ToString() + "%";
                    // At 100 the load is complete, so a pending alert selection that never matched
                    // is given up with a warning.
                    if (percentual >= 100)
                    {
                        DesistirDaSelecaoPendenteAlertaSimilar();
                    }
                }));
            }
            catch (ObjectDisposedException)
            {
                // Form ja fechado
            }
            catch (InvalidOperationException)
            {
                // UI ainda nao pronta
            }
        }

        /// <summary>
        /// Marks the form closed under the lock so the worker and the queued callbacks stop.
        /// </summary>
        private void frmTarefaCronograma_FormClosedVirtual(object sender, FormClosedEventArgs e)
        {
            lock (_lockCargaVirtual)
            {
                _formEncerradoVirtual = true;
            }
        }

        /// <summary>
        /// Every text change reloads at once with the trimmed filter. In async mode, successive
        /// keystrokes supersede one another through the generation counter.
        /// </summary>
        private void txtBuscarTarefaCronograma_TextChanged(object sender, EventArgs e)
        {
            cargar(txtBuscarTarefaCronograma.Text.Trim());
        }

        private void txtBuscarTarefaCronograma_TextChangedComDebounce(object sender, EventArgs e)
        {
            if (_debounceBuscaTimer == null)
            {
                cargar(txtBuscarTarefaCronograma.Text.Trim());
                return;
            }

            _debounceUltimoTexto = txtBuscarTarefaCronograma.Text.Trim();
            _debounceBuscaTimer.Stop();
            _debounceBuscaTimer.Start();
        }

        private void InicializarDebounceBusca()
        {
            if (_debounceBuscaTimer != null)
            {
                return;
            }
            _debounceBuscaTimer = new Timer();
            _debounceBuscaTimer.Interval = DEBOUNCE_BUSCA_INTERVALO_MS;
            _debounceBuscaTimer.Tick += DebounceBuscaTimer_Tick;
        }

        private void DebounceBuscaTimer_Tick(object sender, EventArgs e)
        {
            _debounceBuscaTimer.Stop();
            if (!this.IsHandleCreated || this.IsDisposed)
            {
                return;
            }
            cargar(_debounceUltimoTexto);
        }

        /// <summary>
        /// Copies the clicked row into the edit fields and recomputes button visibility for that
        /// row's access area.
        /// </summary>
        private void dgvDatos_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            int posicaoIDFomularioMatrizParteSistema = _posicaoMatrizParteSistemaTarefaCronograma;
            int posicaoColunaLeituraPermissaoSistema = 1;
            int posicaoColunaLeituraPostoAcesso = 1;

            if (e.RowIndex >= 0)
            {
                DataGridViewRow row = this.dgvDatos.Rows[e.RowIndex];
                txtIdTarefaCronograma.Text = Convert.ToString(row.Cells["Id"].Value);
                // A sequence of 0 or less, or a non-numeric one, shows as blank, matching the 0
                // that is stored for an undefined sequence.
                txtSequenciaTarefa.Text = int.TryParse(Convert.ToString(row.Cells["Sequencia"].Value), out int sequenciaLinha) && sequenciaLinha > 0 ? sequenciaLinha.ToString() : "";
                txtTarefa.Text = Convert.ToString(row.Cells["Tarefa"].Value);
                txtEtapa.Text = Convert.ToString(row.Cells["Etapa"].Value);
                txtComentario.Text = Convert.ToString(row.Cells["Comentario"].Value);

                // Visibilidade de botao conforme regra CRUD por linha.
                int idAreaAcessoLinha = Convert.ToInt32(row.Cells["lp_fk_id_area_acesso"].Value);
                // The public flag comes from the cache at the same index; outside virtual mode the
                // cache is empty and every row counts as non-public.
                bool linhaPublica = _cacheLinhaPublica != null && e.RowIndex < _cacheLinhaPublica.Count && _cacheLinhaPublica[e.RowIndex];
                if (linhaPublica)
                {
                    // Linha publica (tcr_fk_id_empresa <= 0): anula restricao de area do usuario na avaliacao visual do botao.
                    idAreaAcessoLinha = gv.GlobalVariables.g_IdAreaAcesso;
                }
                // Stored in the shared buffer; CargarDatosTarefaCronograma reads the id again from
                // txtIdTarefaCronograma before any write.
                elementList.id_tarefa_cronograma = Convert.ToInt32(row.Cells["Id"].Value);
                // Avalia a regra por linha sem sobrescrever as variaveis globais.
                GetSetGlobal getVisibilidadeBotoesCRUD = GetVisibilidadeBotoesCRUDComCacheLocal(posicaoIDFomularioMatrizParteSistema, posicaoColunaLeituraPermissaoSistema, posicaoColunaLeituraPostoAcesso, idAreaAcessoLinha);

                tsbAdicinar.Visible = getVisibilidadeBotoesCRUD.visibilidadeTSBbAdicinar;
                tsbAlterar.Visible = getVisibilidadeBotoesCRUD.visibilidadeTSBAlterar;
                tsbExcluir.Visible = getVisibilidadeBotoesCRUD.visibilidadeTSBExcluir;
                tsbExcluirPerm.Visible = getVisibilidadeBotoesCRUD.visibilidadeTSBExcluirPerm;
                tsbRecuperarExcluido.Visible = getVisibilidadeBotoesCRUD.visibilidadeTSBRecuperarExcluido;

                // Add keeps its computed visibility; only actions on the existing public row are
                // hidden.
                if (linhaPublica)
                {
                    // Acoes de gravacao continuam exclusivas da empresa dona da linha publica.
                    tsbAlterar.Visible = false;
                    tsbExcluir.Visible = false;
                    tsbExcluirPerm.Visible = false;
                    tsbRecuperarExcluido.Visible = false;
                }
            }
        }

        /// <summary>
        /// Add flow: validate, confirm, read the fields into the buffer, stop on a similar task
        /// name, then check exact duplicates within the logged-in company before inserting. On
        /// success the list reloads and the fields are cleared.
        /// </summary>
        private void tsbAdicinar_Click(object sender, EventArgs e)
        {
            if (!validaDados())
            {
                return;
            }

            if (MessageBox.Show(LANLENOR.Class.LanguageManager.T("mb_19dbfdaab8"), LANLENOR.Class.LanguageManager.T(""), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                if (!SequenciaDigitadaEhValida())
                {
                    return;
                }

                // The buffer must be filled before the similarity check, which reads the name from
                // it.
                CargarDatosTarefaCronograma();
                // Id 0 means no existing record is excluded from the similarity comparison.
                if (!ConfirmarGravacaoComTarefaSimilar(elementList.tcr_nome, 0))
                {
                    return;
                }

                complexClass ObjComplexo = new complexClass();
                List<Tuple<string, string, string>> colunaTabelaNome = new List<Tuple<string, string, string>>
                {
                    new Tuple<string, string, string>("tcr_nome", "=", elementList.tcr_nome),
                    new Tuple<string, string, string>("tcr_fk_id_empresa", "=", gv.GlobalVariables.id_empresaUsuarioLogado.ToString())
                };
                List<Tuple<string, string, string>> colunaTabelaComentario = new List<Tuple<string, string, string>>
                {
                    new Tuple<string, string, string>("tcr_comentario", "=", elementList.tcr_comentario),
                    new Tuple<string, string, string>("tcr_fk_id_empresa", "=", gv.GlobalVariables.id_empresaUsuarioLogado.ToString())
                };
                // Exact matches on the name and on the comment, within the user's company only.
                bool existeTarefa = ObjComplexo.fa_EntidadeExiste("tarefa_cronograma", colunaTabelaNome);
                // The four cases in the condition below reduce to this: insert when the name is
                // new for the company, or when it exists but the comment is non-empty and used by
                // no other row. For example, an existing name with an empty comment is refused.
                bool existeComentario = ObjComplexo.fa_EntidadeExiste("tarefa_cronograma", colunaTabelaComentario);
                ObjComplexo.fa_EntidadeExisteTesteLevenshtein("tarefa_cronograma", colunaTabelaNome);
                ObjComplexo.fa_EntidadeExisteTesteLevenshtein("tarefa_cronograma", colunaTabelaComentario);

                // Inserir se:
                // Arquivo Tarefa nao existe E e sem comentario
                // OU Tarefa nao existe E e com comentario 
                // OU Tarefa existe E comentario nao existe E e com comentario
                // OU Tarefa nao existe E comentario existe
                if (!existeTarefa && elementList.tcr_comentario == "" ||
                    !existeTarefa && elementList.tcr_comentario != "" ||
                    existeTarefa && !existeComentario && elementList.tcr_comentario != "" ||
                    !existeTarefa && existeComentario)
                {
                    if (mclassTblTarefaCronograma.agregarTarefaCronograma(elementList))
                    {
                        // Reloads without a filter; the search box text is left as it is.
                        cargar();
                        LimpiarDatosTarefaCronograma();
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
        /// Valida apenas quando o usuário digita sequência; campo vazio = 0 (não definido).
        /// </summary>
        private bool SequenciaDigitadaEhValida()
        {
            string txt = txtSequenciaTarefa.Text.Trim();
            if (txt.Length == 0)
            {
                return true;
            }

            // Any text must parse as a positive integer. Inputs such as "0", "-2" or "1a" are
            // rejected, and focus returns to the field with its text selected.
            if (!int.TryParse(txt, out int seq) || seq <= 0)
            {
                MessageBox.Show(LANLENOR.Class.LanguageManager.T("frmTarefaCronograma_sequencia_invalida"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                txtSequenciaTarefa.Focus();
                txtSequenciaTarefa.SelectAll();
                return false;
            }

            return true;
        }

        private void CargarDatosTarefaCronograma()
        {
            // The id comes from the read-only id field, which is filled only by selecting a row; a
            // blank field means a new record, stored as id 0.
            if (txtIdTarefaCronograma.Text.Trim() != "")
            {
                elementList.id_tarefa_cronograma = int.Parse(txtIdTarefaCronograma.Text.Trim());
            }
            else
            {
                elementList.id_tarefa_cronograma = 0;
            }

            elementList.tcr_nome = txtTarefa.Text;
            elementList.tcr_etapa = txtEtapa.Text;
            // Vazio, inválido, zero ou negativo: coluna zerada (NOT NULL).
            elementList.tcr_ordem_exibicao = int.TryParse(txtSequenciaTarefa.Text.Trim(), out int ordemExib) && ordemExib > 0 ? ordemExib : 0;
            elementList.tcr_comentario = txtComentario.Text;
        }

        private void LimpiarDatosTarefaCronograma()
        {
            txtIdTarefaCronograma.Text = "";
            txtTarefa.Text = "";
            txtEtapa.Text = "";
            txtComentario.Text = "";
            txtSequenciaTarefa.Text = "";
        }

        // Logica de tsbAtualizar_Click "Carrega a lista novamente conforme a filtragem na pesquisa".
        private void tsbAtualizar_Click( object sender, EventArgs e )
        {
            cargar( txtBuscarTarefaCronograma.Text.Trim() );
        }// fim de tsbAtualizar_Click

        // Logica de tsbSair_Click para fechar a tela.
        private void tsbSair_Click(object sender, EventArgs e)
        {
            this.Close();
        }// fim de tsbSair_Click

        /// <summary>
        /// Clears the edit fields as LimpiarDatosTarefaCronograma does; the shared buffer keeps its
        /// last values until the next action.
        /// </summary>
        private void tsbClearUpload_Click(object sender, EventArgs e)
        {
            txtIdTarefaCronograma.Text = "";
            txtTarefa.Text = "";
            txtEtapa.Text = "";
            txtComentario.Text = "";
            txtSequenciaTarefa.Text = "";
        }

        // Logica de tsbAlterar_Click
        private void tsbAlterar_Click(object sender, EventArgs e)
        {
            // Same flow as add, but the similarity check ignores the record being edited and the
            // duplicate checks exclude its id, so keeping its own name or comment is not a
            // conflict.
            if (!validaDados())
            {
                return;
            }

            if (MessageBox.Show(LANLENOR.Class.LanguageManager.T("mb_6682612c56"), LANLENOR.Class.LanguageManager.T(""), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == System.Windows.Forms.DialogResult.Yes)
            {
                CargarDatosTarefaCronograma();
                if (!ConfirmarGravacaoComTarefaSimilar(elementList.tcr_nome, elementList.id_tarefa_cronograma))
                {
                    return;
                }

                complexClass ObjComplexo = new complexClass();
                List<Tuple<string, string, string>> colunaTabelaNome = new List<Tuple<string, string, string>>
                {
                    Tuple.Create<string, string, string>("tcr_nome", "=", elementList.tcr_nome),
                    Tuple.Create<string, string, string>("id_tarefa_cronograma", "!=", elementList.id_tarefa_cronograma.ToString()),
                    Tuple.Create<string, string, string>("tcr_fk_id_empresa", "=", gv.GlobalVariables.id_empresaUsuarioLogado.ToString())
                };
                List<Tuple<string, string, string>> colunaTabelaComentario = new List<Tuple<string, string, string>>
                {
                    Tuple.Create<string, string, string>("tcr_comentario", "=", elementList.tcr_comentario),
                    Tuple.Create<string, string, string>("id_tarefa_cronograma", "!=", elementList.id_tarefa_cronograma.ToString()),
                    Tuple.Create<string, string, string>("tcr_fk_id_empresa", "=", gv.GlobalVariables.id_empresaUsuarioLogado.ToString())
                };
                bool existeTarefa = ObjComplexo.fa_EntidadeExiste("tarefa_cronograma", colunaTabelaNome);
                bool existeComentario = ObjComplexo.fa_EntidadeExiste("tarefa_cronograma", colunaTabelaComentario);
                ObjComplexo.fa_EntidadeExisteTesteLevenshtein("tarefa_cronograma", colunaTabelaNome);
                ObjComplexo.fa_EntidadeExisteTesteLevenshtein("tarefa_cronograma", colunaTabelaComentario);

                // Alterar se:
                // Arquivo Tarefa nao existe E e sem comentario
                // OU Tarefa nao existe E e com comentario 
                // OU Tarefa existe E comentario nao existe E e com comentario
                // OU Tarefa nao existe E comentario existe
                if (!existeTarefa && elementList.tcr_comentario == "" ||
                    !existeTarefa && elementList.tcr_comentario != "" ||
                    existeTarefa && !existeComentario && elementList.tcr_comentario != "" ||
                    !existeTarefa && existeComentario)
                {
                    if (mclassTblTarefaCronograma.alteraTarefaCronograma(elementList))
                    {
                        cargar();
                        LimpiarDatosTarefaCronograma();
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
        }// fim de tsbAlterar_Click

        // Logica de tsbExcluir_Click
        private void tsbExcluir_Click(object sender, EventArgs e)
        {
            // Requires the same field validation as add before the soft delete; the record sent is
            // the buffer filled from the fields.
            if (!validaDados())
            {
                return;
            }

            if (MessageBox.Show(LANLENOR.Class.LanguageManager.T(""), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == System.Windows.Forms.DialogResult.Yes)
            {
                CargarDatosTarefaCronograma();
                if (mclassTblTarefaCronograma.excluirTarefaCronograma(elementList))
                {
                    cargar();
                    LimpiarDatosTarefaCronograma();
                }
                else
                {
                    MessageBox.Show(LANLENOR.Class.LanguageManager.T(""), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }// fim de tsbExcluir_Click

        /// <summary>
        /// Recover flow. It needs a selected id, reads the record again and requires it to be
        /// soft-deleted, then checks for an active task with the same name. With no conflict it
        /// asks and recovers. With a conflict, Yes renames and recovers, No offers permanent
        /// deletion, and Cancel, the default, does nothing.
        /// </summary>
        private void tsbRecuperarExcluido_Click(object sender, EventArgs e)
        {
            if (txtIdTarefaCronograma.Text.Trim() == "")
            {
                MessageBox.Show(LANLENOR.Class.LanguageManager.T("mb_11286bc617"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            CargarDatosTarefaCronograma();
            int idTarefaCronograma = elementList.id_tarefa_cronograma;

            // The record is read again from the database, so the decision uses its current state
            // rather than the grid.
            GetSetGlobal registro = mclassTblTarefaCronograma.consultarTarefaCronogramaPorId(idTarefaCronograma);
            if (registro == null)
            {
                MessageBox.Show(LANLENOR.Class.LanguageManager.T("mb_81793b09cf"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            if (registro.tcr_excluir != 1)
            {
                MessageBox.Show(LANLENOR.Class.LanguageManager.T("mb_ebe060e3fe"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // True when another active task already has this name.
            bool conflitoNome = mclassTblTarefaCronograma.fa_VerificaDuplicadoTarefaCronogramaAtivo(idTarefaCronograma, registro.tcr_nome);
            if (!conflitoNome)
            {
                DialogResult confirmacao = MessageBox.Show(
                    LANLENOR.Class.LanguageManager.T("mb_a324da4876"),
                    gv.GlobalVariables.g_TextoGeralMensagem,
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Question,
                    MessageBoxDefaultButton.Button2);

                if (confirmacao != DialogResult.Yes)
                {
                    return;
                }

                if (mclassTblTarefaCronograma.recuperarExcluidoTarefaCronograma(idTarefaCronograma))
                {
                    cargar();
                    LimpiarDatosTarefaCronograma();
                    return;
                }

                MessageBox.Show(LANLENOR.Class.LanguageManager.T("mb_81793b09cf"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            DialogResult escolha = MessageBox.Show(
                LANLENOR.Class.LanguageManager.T("") + registro.tcr_nome + "'.\n" +
                LANLENOR.Class.LanguageManager.T("mb_ebe060e3fe") + LANLENOR.Class.LanguageManager.T("") + LANLENOR.Class.LanguageManager.T("") + LANLENOR.Class.LanguageManager.T(""),
                gv.GlobalVariables.g_TextoGeralMensagem,
                MessageBoxButtons.YesNoCancel,
                MessageBoxIcon.Warning,
                MessageBoxDefaultButton.Button3);

            if (escolha == DialogResult.Yes)
            {
                RenomearERecuperarTarefaCronograma(idTarefaCronograma, registro.tcr_nome);
                return;
            }

            if (escolha == DialogResult.No)
            {
                ExcluirPermanenteTarefaCronogramaRecuperacaoBloqueada(idTarefaCronograma);
            }
        }

        /// <summary>
        /// Asks for a new name, pre-filled with the current one, until it clashes with no active
        /// task. An empty answer, which is also what Cancel returns, ends without recovering.
        /// </summary>
        private void RenomearERecuperarTarefaCronograma(int idTarefaCronograma, string nomeAtual)
        {
            string novoNome;
            while (true)
            {
                novoNome = Microsoft.VisualBasic.Interaction.InputBox(LANLENOR.Class.LanguageManager.T(""), gv.GlobalVariables.g_TextoGeralMensagem, nomeAtual).Trim();
                if (novoNome == "")
                {
                    return;
                }

                if (!mclassTblTarefaCronograma.fa_VerificaDuplicadoTarefaCronogramaAtivo(idTarefaCronograma, novoNome))
                {
                    break;
                }

                MessageBox.Show(
                    LANLENOR.Class.LanguageManager.T("") + novoNome + LANLENOR.Class.LanguageManager.T("mb_121c985456"),
                    gv.GlobalVariables.g_TextoGeralMensagem,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
            }

            // Recovers the record and renames it in one call once a free name is found.
            if (mclassTblTarefaCronograma.recuperarExcluidoComNovoNomeTarefaCronograma(idTarefaCronograma, novoNome))
            {
                cargar();
                LimpiarDatosTarefaCronograma();
                return;
            }

            MessageBox.Show(LANLENOR.Class.LanguageManager.T("mb_81793b09cf"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Permanent delete offered when recovery is blocked by a name clash; it asks for
        /// confirmation a second time before deleting.
        /// </summary>
        private void ExcluirPermanenteTarefaCronogramaRecuperacaoBloqueada(int idTarefaCronograma)
        {
            if (MessageBox.Show(
                LANLENOR.Class.LanguageManager.T("mb_bb9ba22983"),
                gv.GlobalVariables.g_TextoGeralMensagem,
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Question,
                MessageBoxDefaultButton.Button2) != DialogResult.Yes)
            {
                return;
            }

            complexClass objComplexo = new complexClass();
            if (objComplexo.excluirPermanente("tarefa_cronograma", "id_tarefa_cronograma", idTarefaCronograma))
            {
                cargar();
                LimpiarDatosTarefaCronograma();
                return;
            }

            MessageBox.Show(LANLENOR.Class.LanguageManager.T(""), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Shared check for add, alter, soft delete and permanent delete: a name is required after
        /// trimming, and the sequence must be blank or positive.
        /// </summary>
        private bool validaDados()
        {
            if (txtTarefa.Text.Trim() == "")
            {
                MessageBox.Show(LANLENOR.Class.LanguageManager.T(""), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return false;
            }

            if (!SequenciaDigitadaEhValida())
            {
                return false;
            }

            return true;
        }

        /// <summary>Apaga os dados da tela</summary>
        public void limparDatos()
        {
            // Public version of the field clearing, also used after a successful permanent delete.
            txtIdTarefaCronograma.Text = "";
            txtTarefa.Text = "";
            txtEtapa.Text = "";
            txtComentario.Text = "";
            txtSequenciaTarefa.Text = "";
        }// fim de limparDatos

        // Logica de tsbExcluirPerm_Click
        private void tsbExcluirPerm_Click(object sender, EventArgs e)
        {
            if (!validaDados())
            {
                return;
            }

            // Permanent delete runs in guarded steps. consultarVinculosInternos must succeed and
            // report no links; after confirmation, excluirPermanenteComGuardaVinculos deletes
            // while checking the same map again.
            CargarDatosTarefaCronograma();

            ResultadoConsultaVinculos consultaVinculos = new complexClass().consultarVinculosInternos(_mapaVinculosInternosTarefaCronograma, elementList.id_tarefa_cronograma);
            // A failed link query blocks the deletion instead of going ahead.
            if (consultaVinculos.Status != StatusConsultaVinculos.Sucesso)
            {
                MessageBox.Show(LANLENOR.Class.LanguageManager.T(""), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            if (consultaVinculos.Vinculos.Count > 0)
            {
                MessageBox.Show(
                    LANLENOR.Class.LanguageManager.T("") + LANLENOR.Class.LanguageManager.T("") + complexClass.FormatarListaVinculos(consultaVinculos.Vinculos),
                    gv.GlobalVariables.g_TextoGeralMensagem,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                return;
            }

            if (MessageBox.Show(
                LANLENOR.Class.LanguageManager.T(""),
                gv.GlobalVariables.g_TextoGeralMensagem,
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Question,
                MessageBoxDefaultButton.Button2) != DialogResult.Yes)
            {
                return;
            }

            ResultadoExclusaoPermanente resultado = new complexClass().excluirPermanenteComGuardaVinculos("tarefa_cronograma", "id_tarefa_cronograma", elementList.id_tarefa_cronograma, _mapaVinculosInternosTarefaCronograma);
            // Each status gets its own message; only Sucesso reloads the list and clears the
            // fields.
            switch (resultado.Status)
            {
                case StatusExclusaoPermanente.Sucesso:
                    cargar();
                    limparDatos();
                    break;
                case StatusExclusaoPermanente.BloqueadoPorVinculos:
                    if (resultado.Vinculos.Count > 0)
                    {
                        MessageBox.Show(
                            LANLENOR.Class.LanguageManager.T("") + LANLENOR.Class.LanguageManager.T("") + complexClass.FormatarListaVinculos(resultado.Vinculos),
                            gv.GlobalVariables.g_TextoGeralMensagem,
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Warning);
                    }
                    else
                    {
                        MessageBox.Show(LANLENOR.Class.LanguageManager.T("") + LANLENOR.Class.LanguageManager.T(""), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                    break;
                case StatusExclusaoPermanente.FalhaVerificacao:
                    MessageBox.Show(LANLENOR.Class.LanguageManager.T(""), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    break;
                case StatusExclusaoPermanente.NadaExcluido:
                    MessageBox.Show(LANLENOR.Class.LanguageManager.T("mb_ed286ddc2c"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    break;
                default:
                    MessageBox.Show(LANLENOR.Class.LanguageManager.T(""), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    break;
            }
        }// fim de tsbExcluirPerm_Click

        #endregion


        #region Alerta de tarefa com nome similar

        /// <summary>
        /// Prepara alerta e listas na inicialização da janela.
        /// </summary>
        private void InicializarAlertaSimilar()
        {
            // Runs once; a non-null array means setup already happened.
            if (_alertasSimilar != null)
            {
                return;
            }

            try
            {
                // Icons and fonts come first, because the list's DrawItem handler uses them.
                MontarIconesAlertaSimilar();

                // A ordem dos campos é a ordem de exibição da lista: Tarefa primeiro.
                _alertaTarefa = new AlertaCampoSimilar
                {
                    Campo = txtTarefa,
                    Bloqueia = true,
                    Carregar = () => mclassTblTarefaCronograma.listarTarefasParaAlertaSimilaridade()
                };
                _alertaEtapa = new AlertaCampoSimilar
                {
                    Campo = txtEtapa,
                    Bloqueia = false,
                    Carregar = () => mclassTblTarefaCronograma.listarEtapasParaAlertaSimilaridade()
                };
                _alertasSimilar = new AlertaCampoSimilar[] { _alertaTarefa, _alertaEtapa };
                // The Tarefa colour is saved before any blocking changes it, so unblocking can
                // restore it.
                _corOriginalCampoTarefa = txtTarefa.BackColor;

                for (int indice = 0; indice < _alertasSimilar.Length; indice++)
                {
                    MontarListaAlertaSimilar(_alertasSimilar[indice]);
                    ConfigurarEventosAlertaSimilar(_alertasSimilar[indice]);
                    // Initial universe load; the universe is loaded again each time the field
                    // gains focus.
                    RecarregarUniversoAlertaSimilar(_alertasSimilar[indice]);
                }

                FormClosed += FrmTarefaCronograma_FormClosedAlertaSimilar;
                // CharacterCasing upper-cases text as it is typed, keeping the cursor where it is.
                AplicarMascaraMaiuscula();
                // Evaluates the block for whatever Tarefa text is already present.
                AtualizarBloqueioGravacao();
            }
            catch (Exception ex)
            {
                // A setup failure is logged, and the form keeps working without suggestions.
                ErroHelper.Registrar(ex, "frmTarefaCronograma.InicializarAlertaSimilar");
            }
        }

        /// <summary>
        /// Monta os icones da lista do alerta.
        /// </summary>
        private void MontarIconesAlertaSimilar()
        {
            // These objects are created once and disposed in
            // FrmTarefaCronograma_FormClosedAlertaSimilar.
            _fonteNomeAlertaSimilar = new Font("Segoe UI", 9f, FontStyle.Regular, GraphicsUnit.Point);
            _fonteMotivoAlertaSimilar = new Font("Segoe UI", 7.5f, FontStyle.Regular, GraphicsUnit.Point);
            _iconesAlertaSimilar = new Dictionary<NivelCoincidencia, Image>();
            _iconesAlertaSimilar[NivelCoincidencia.MesmoNome] = FontAwesome.Sharp.IconChar.CircleExclamation.ToBitmap(_cAlertaMesmoNome, TAMANHO_ICONE_ALERTA_SIMILAR);
            _iconesAlertaSimilar[NivelCoincidencia.EscritaDiferente] = FontAwesome.Sharp.IconChar.TriangleExclamation.ToBitmap(_cAlertaEscritaDiferente, TAMANHO_ICONE_ALERTA_SIMILAR);
            _iconesAlertaSimilar[NivelCoincidencia.Parecida] = FontAwesome.Sharp.IconChar.CircleQuestion.ToBitmap(_cAlertaParecida, TAMANHO_ICONE_ALERTA_SIMILAR);
        }

        /// <summary>
        /// Cria a lista suspensa do alerta, comum aos dois campos.
        /// </summary>
        private void MontarListaAlertaSimilar(AlertaCampoSimilar estado)
        {
            // Each field gets its own ListBox, added to the form itself rather than to the edit
            // panel so it can overlay other panels; for that reason PosicionarAlertaSimilar works
            // in form client coordinates.
            estado.Lista = new ListBox();
            estado.Lista.Name = "lstAlertaSimilar_" + estado.Campo.Name;
            estado.Lista.BorderStyle = BorderStyle.FixedSingle;
            estado.Lista.BackColor = Color.White;
            // Owner-drawn fixed rows of 38 pixels hold an icon and two lines of text.
            estado.Lista.DrawMode = DrawMode.OwnerDrawFixed;
            estado.Lista.ItemHeight = ALTURA_LINHA_ALERTA_SIMILAR;
            // With IntegralHeight off, PosicionarAlertaSimilar can set the height exactly.
            estado.Lista.IntegralHeight = false;
            estado.Lista.Visible = false;
            estado.Lista.TabStop = false;
            estado.Lista.Tag = "keep-font";
            Controls.Add(estado.Lista);
            estado.Lista.BringToFront();
        }

        /// <summary>
        /// Liga os eventos comuns de digitacao, foco, teclado e clique da lista.
        /// </summary>
        private void ConfigurarEventosAlertaSimilar(AlertaCampoSimilar estado)
        {
            // The handlers are shared by both fields and find their state through AlertaDoCampo or
            // AlertaDaLista.
            estado.Campo.TextChanged += TxtCampo_TextChangedAlertaSimilar;
            estado.Campo.KeyDown += TxtCampo_KeyDownAlertaSimilar;
            estado.Campo.Enter += TxtCampo_EnterAlertaSimilar;
            estado.Campo.Leave += TxtCampo_LeaveAlertaSimilar;
            estado.Lista.DrawItem += LstAlertaSimilar_DrawItem;
            estado.Lista.MouseMove += LstAlertaSimilar_MouseMove;
            estado.Lista.MouseClick += LstAlertaSimilar_MouseClick;
        }

        /// <summary>
        /// Recarrega o universo de um campo do banco ao receber foco, para enxergar cadastros recem incluidos pelo usuario.
        /// </summary>
        private void RecarregarUniversoAlertaSimilar(AlertaCampoSimilar estado)
        {
            try
            {
                // A null result or a failing load leaves an empty universe, which means no
                // suggestions and no block.
                estado.Universo = estado.Carregar() ?? new List<Coincidencia>();
            }
            catch (Exception ex)
            {
                ErroHelper.Registrar(ex, "frmTarefaCronograma.RecarregarUniversoAlertaSimilar");
                estado.Universo = new List<Coincidencia>();
            }
        }

        /// <summary>
        /// Pede ao controle para entregar ja em maiusculas, sem forcar o cursor a sair do meio do texto.
        /// </summary>
        private void AplicarMascaraMaiuscula()
        {
            // The search box is upper-cased too, along with the three edit fields.
            TextBox[] campos = new TextBox[] { txtTarefa, txtEtapa, txtComentario, txtBuscarTarefaCronograma };
            for (int indice = 0; indice < campos.Length; indice++)
            {
                if (campos[indice] != null)
                {
                    campos[indice].CharacterCasing = CharacterCasing.Upper;
                }
            }
        }

        /// <summary>
        /// Maps a sender TextBox to its alert state by reference; any other control gives null.
        /// </summary>
        private AlertaCampoSimilar AlertaDoCampo(object remetente)
        {
            if (_alertasSimilar == null)
            {
                return null;
            }
            for (int indice = 0; indice < _alertasSimilar.Length; indice++)
            {
                if (ReferenceEquals(_alertasSimilar[indice].Campo, remetente))
                {
                    return _alertasSimilar[indice];
                }
            }
            return null;
        }

        /// <summary>
        /// Maps a sender ListBox to its alert state by reference; any other control gives null.
        /// </summary>
        private AlertaCampoSimilar AlertaDaLista(object remetente)
        {
            if (_alertasSimilar == null)
            {
                return null;
            }
            for (int indice = 0; indice < _alertasSimilar.Length; indice++)
            {
                if (ReferenceEquals(_alertasSimilar[indice].Lista, remetente))
                {
                    return _alertasSimilar[indice];
                }
            }
            return null;
        }

        /// <summary>
        /// Every text change reranks, including changes made by code such as row clicks; the list
        /// is only shown while the field has focus.
        /// </summary>
        private void TxtCampo_TextChangedAlertaSimilar(object sender, EventArgs e)
        {
            AtualizarAlertaSimilar(AlertaDoCampo(sender));
        }

        /// <summary>
        /// Gaining focus reloads from the database, so the universe includes records saved since it
        /// was last loaded.
        /// </summary>
        private void TxtCampo_EnterAlertaSimilar(object sender, EventArgs e)
        {
            AlertaCampoSimilar estado = AlertaDoCampo(sender);
            if (estado == null)
            {
                return;
            }
            estado.EmFoco = true;
            RecarregarUniversoAlertaSimilar(estado);
            AtualizarAlertaSimilar(estado);
        }

        /// <summary>
        /// The close is deferred with BeginInvoke so that focus has already moved when it runs; if
        /// focus went to the list, for a click on a suggestion, the list stays open.
        /// </summary>
        private void TxtCampo_LeaveAlertaSimilar(object sender, EventArgs e)
        {
            AlertaCampoSimilar estado = AlertaDoCampo(sender);
            if (estado == null)
            {
                return;
            }
            estado.EmFoco = false;
            try
            {
                if (IsHandleCreated && !IsDisposed)
                {
                    BeginInvoke(new MethodInvoker(() => FecharAlertaSimilarSeForaDele(estado)));
                }
            }
            catch (Exception ex)
            {
                ErroHelper.Registrar(ex, "frmTarefaCronograma.TxtCampo_LeaveAlertaSimilar");
            }
        }

        private void FecharAlertaSimilarSeForaDele(AlertaCampoSimilar estado)
        {
            if (estado == null || estado.Lista == null || estado.Lista.IsDisposed)
            {
                return;
            }
            if (estado.Lista.Focused)
            {
                return;
            }
            OcultarAlertaSimilar(estado);
        }

        private void AtualizarAlertaSimilar(AlertaCampoSimilar estado)
        {
            if (estado == null || estado.Lista == null || estado.Lista.IsDisposed)
            {
                return;
            }

            try
            {
                // Ranks the current text against the filtered universe and keeps at most 10
                // suggestions.
                List<Coincidencia> sugestoes = SimilaridadeTexto.Ranquear(estado.Campo.Text, UniversoUtil(estado), MAX_LINHAS_ALERTA_SIMILAR);
                // BeginUpdate and EndUpdate avoid a redraw for each added item.
                estado.Lista.BeginUpdate();
                estado.Lista.Items.Clear();
                for (int indice = 0; indice < sugestoes.Count; indice++)
                {
                    estado.Lista.Items.Add(sugestoes[indice]);
                }
                estado.Lista.EndUpdate();

                // The list is hidden when nothing matched or the field has lost focus. Otherwise
                // the first suggestion is preselected, so Enter opens it.
                if (sugestoes.Count == 0 || !estado.EmFoco)
                {
                    OcultarAlertaSimilar(estado);
                }
                else
                {
                    estado.Lista.SelectedIndex = 0;
                    PosicionarAlertaSimilar(estado);
                    estado.Lista.Visible = true;
                    estado.Lista.BringToFront();
                    estado.Aberto = true;
                }

                // Only Tarefa blocks. Saving is blocked when the best match is EscritaDiferente or
                // any level ordered above it in the enum; weaker levels only appear in the list.
                if (estado.Bloqueia)
                {
                    AplicarBloqueioGravacao(sugestoes.Count > 0 && sugestoes[0].Nivel >= NivelCoincidencia.EscritaDiferente);
                }
            }
            catch (Exception ex)
            {
                ErroHelper.Registrar(ex, "frmTarefaCronograma.AtualizarAlertaSimilar");
                // On a ranking error the list is hidden and the block state stays as it was.
                OcultarAlertaSimilar(estado);
            }
        }

        /// <summary>
        /// Remove da lista sugestoes a propria tarefa em edicao e repetidos.
        /// </summary>
        private List<Coincidencia> UniversoUtil(AlertaCampoSimilar estado)
        {
            // The current id comes from the edit field; when it is blank, 0 keeps every item.
            int idAtual;
            if (!int.TryParse(txtIdTarefaCronograma.Text.Trim(), out idAtual))
            {
                idAtual = 0;
            }

            HashSet<string> vistos = new HashSet<string>(StringComparer.Ordinal);
            List<Coincidencia> resultado = new List<Coincidencia>();
            for (int indice = 0; indice < estado.Universo.Count; indice++)
            {
                Coincidencia item = estado.Universo[indice];
                if (item == null || string.IsNullOrEmpty(item.Texto))
                {
                    continue;
                }
                if (idAtual > 0 && item.Id == idAtual)
                {
                    continue;
                }
                // Items are compared by normalized text, and only the first of several that
                // normalize the same is kept.
                if (!vistos.Add(IndiceBuscaSistema.Normalizar(item.Texto)))
                {
                    continue;
                }
                resultado.Add(item);
            }
            return resultado;
        }

        /// <summary>
        /// Posiciona a lista logo abaixo do campo, cobrindo o que vier em baixo, alinhada a esquerda e com a mesma largura.
        /// </summary>
        private void PosicionarAlertaSimilar(AlertaCampoSimilar estado)
        {
            if (estado.Campo == null || estado.Campo.Parent == null)
            {
                return;
            }
            // The field's location is relative to its parent, so it is converted to screen
            // coordinates and back to the form's client area.
            Point ancoraTela = estado.Campo.Parent.PointToScreen(estado.Campo.Location);
            Point ancoraCliente = PointToClient(ancoraTela);

            int linhasVisiveis = estado.Lista.Items.Count;
            if (linhasVisiveis > MAX_LINHAS_ALERTA_SIMILAR)
            {
                linhasVisiveis = MAX_LINHAS_ALERTA_SIMILAR;
            }
            // The height fits the row count, capped at 10 rows, plus 2 for the border: 3
            // suggestions give 3×38+2 = 116 pixels.
            int alturaLista = linhasVisiveis * ALTURA_LINHA_ALERTA_SIMILAR + 2;
            int topo = ancoraCliente.Y + estado.Campo.Height;
            int espacoAbaixo = ClientSize.Height - topo - 8;
            // The height shrinks to the space left above the form's bottom edge minus 8 pixels;
            // with no space at all, the full height is kept.
            if (espacoAbaixo > 0 && alturaLista > espacoAbaixo)
            {
                alturaLista = espacoAbaixo;
            }
            estado.Lista.Bounds = new Rectangle(ancoraCliente.X, topo, estado.Campo.Width, alturaLista);
        }

        /// <summary>
        /// Aberto is cleared even when the list is gone, so the key handler stops intercepting
        /// arrows and Enter.
        /// </summary>
        private void OcultarAlertaSimilar(AlertaCampoSimilar estado)
        {
            if (estado == null)
            {
                return;
            }
            estado.Aberto = false;
            if (estado.Lista == null || estado.Lista.IsDisposed)
            {
                return;
            }
            estado.Lista.Visible = false;
        }

        /// <summary>
        /// Liga ou desliga a gravacao de acordo com a indicacao vinda do alerta.
        /// </summary>
        private void AplicarBloqueioGravacao(bool bloquear)
        {
            // The flag, the two buttons and the pink field colour always change together.
            _gravacaoBloqueadaPorTarefa = bloquear;
            tsbAdicinar.Enabled = !bloquear;
            tsbAlterar.Enabled = !bloquear;
            if (txtTarefa != null && !txtTarefa.IsDisposed)
            {
                txtTarefa.BackColor = bloquear ? _cCampoBloqueado : _corOriginalCampoTarefa;
            }
        }

        /// <summary>
        /// Reavalia o bloqueio a partir do texto atual da tarefa.
        /// </summary>
        private void AtualizarBloqueioGravacao()
        {
            if (_alertaTarefa == null)
            {
                return;
            }
            // Same rule as the live alert, but only the best match matters, so it ranks with a
            // limit of 1.
            List<Coincidencia> sugestoes = SimilaridadeTexto.Ranquear(_alertaTarefa.Campo.Text, UniversoUtil(_alertaTarefa), 1);
            AplicarBloqueioGravacao(sugestoes.Count > 0 && sugestoes[0].Nivel >= NivelCoincidencia.EscritaDiferente);
        }

        /// <summary>
        /// Ultima checagem antes do INSERT/UPDATE, contra o universo recarregado do alerta. Devolve false se a
        /// gravacao deve ser abortada porque ha tarefa parecida.
        /// </summary>
        private bool ConfirmarGravacaoComTarefaSimilar(string nomeDigitado, int idIgnorar)
        {
            try
            {
                // With no alert set up, the save goes ahead.
                if (_alertaTarefa == null)
                {
                    return true;
                }
                // The universe is reloaded first, so records saved since the field last gained
                // focus are compared too.
                RecarregarUniversoAlertaSimilar(_alertaTarefa);
                List<Coincidencia> universoSemProprio = new List<Coincidencia>();
                for (int indice = 0; indice < _alertaTarefa.Universo.Count; indice++)
                {
                    // Drops the record being edited when idIgnorar is positive; for an add, with
                    // id 0, the whole universe is used.
                    if (idIgnorar <= 0 || _alertaTarefa.Universo[indice].Id != idIgnorar)
                    {
                        universoSemProprio.Add(_alertaTarefa.Universo[indice]);
                    }
                }
                List<Coincidencia> sugestoes = SimilaridadeTexto.Ranquear(nomeDigitado, universoSemProprio, 1);
                if (sugestoes.Count == 0 || sugestoes[0].Nivel < NivelCoincidencia.EscritaDiferente)
                {
                    return true;
                }
                // Shows the closest existing name and keeps add and alter disabled.
                MessageBox.Show(this, string.Format(LANLENOR.Class.LanguageManager.T("frmTarefaCronograma_alerta_gravar_corpo_fmt"), sugestoes[0].Texto), LANLENOR.Class.LanguageManager.T("frmTarefaCronograma_alerta_gravar_titulo"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                AplicarBloqueioGravacao(true);
                return false;
            }
            catch (Exception ex)
            {
                ErroHelper.Registrar(ex, "frmTarefaCronograma.ConfirmarGravacaoComTarefaSimilar");
                // Any exception is logged and true is returned, so the save goes on.
                return true;
            }
        }

        /// <summary>
        /// Desenha cada linha do alerta com icone, cor e motivo da coincidencia.
        /// </summary>
        private void LstAlertaSimilar_DrawItem(object sender, DrawItemEventArgs e)
        {
            ListBox lista = sender as ListBox;
            // The background is filled first, then the level icon is centred vertically, 11 pixels
            // down in a 38-pixel row, with the name and the reason text to its right.
            if (lista == null || e.Index < 0 || e.Index >= lista.Items.Count)
            {
                return;
            }
            Coincidencia item = lista.Items[e.Index] as Coincidencia;
            if (item == null)
            {
                return;
            }

            // Rows selected by the arrow keys or by mouse hover get the light highlight
            // background.
            using (SolidBrush pincelFundo = new SolidBrush((e.State & DrawItemState.Selected) == DrawItemState.Selected ? _cAlertaLinhaSelecionada : Color.White))
            {
                e.Graphics.FillRectangle(pincelFundo, e.Bounds);
            }

            Image icone;
            if (_iconesAlertaSimilar.TryGetValue(item.Nivel, out icone) && icone != null)
            {
                e.Graphics.DrawImage(icone, e.Bounds.X + RECUO_ICONE_ALERTA_SIMILAR, e.Bounds.Y + ((e.Bounds.Height - TAMANHO_ICONE_ALERTA_SIMILAR) / 2), TAMANHO_ICONE_ALERTA_SIMILAR, TAMANHO_ICONE_ALERTA_SIMILAR);
            }

            using (SolidBrush pincelNome = new SolidBrush(CorDoNivelAlertaSimilar(item.Nivel)))
            using (SolidBrush pincelMotivo = new SolidBrush(_cAlertaMotivo))
            {
                // The name sits at 4 pixels and the reason at 21 pixels from the row top, so both
                // lines fit in the 38-pixel height.
                e.Graphics.DrawString(item.Texto, _fonteNomeAlertaSimilar, pincelNome, e.Bounds.X + RECUO_TEXTO_ALERTA_SIMILAR, e.Bounds.Y + 4);
                e.Graphics.DrawString(MotivoDoNivelAlertaSimilar(item.Nivel), _fonteMotivoAlertaSimilar, pincelMotivo, e.Bounds.X + RECUO_TEXTO_ALERTA_SIMILAR, e.Bounds.Y + 21);
            }
        }

        /// <summary>
        /// Levels other than MesmoNome and EscritaDiferente fall back to the Parecida colour.
        /// </summary>
        private static Color CorDoNivelAlertaSimilar(NivelCoincidencia nivel)
        {
            if (nivel == NivelCoincidencia.MesmoNome)
            {
                return _cAlertaMesmoNome;
            }
            if (nivel == NivelCoincidencia.EscritaDiferente)
            {
                return _cAlertaEscritaDiferente;
            }
            return _cAlertaParecida;
        }

        /// <summary>
        /// The same fallback applies to the reason text.
        /// </summary>
        private static string MotivoDoNivelAlertaSimilar(NivelCoincidencia nivel)
        {
            if (nivel == NivelCoincidencia.MesmoNome)
            {
                return LANLENOR.Class.LanguageManager.T("frmTarefaCronograma_alerta_mesmo_nome");
            }
            if (nivel == NivelCoincidencia.EscritaDiferente)
            {
                return LANLENOR.Class.LanguageManager.T("frmTarefaCronograma_alerta_escrita_diferente");
            }
            return LANLENOR.Class.LanguageManager.T("frmTarefaCronograma_alerta_parecida");
        }

        /// <summary>
        /// Atalhos do campo em foco: seta para cima e para baixo mudam a linha selecionada; enter traz o registro; esc fecha a lista.
        /// </summary>
        private void TxtCampo_KeyDownAlertaSimilar(object sender, KeyEventArgs e)
        {
            // Keys are only intercepted while the list is open and has items; otherwise the field
            // behaves normally.
            AlertaCampoSimilar estado = AlertaDoCampo(sender);
            if (estado == null || !estado.Aberto || estado.Lista.Items.Count == 0)
            {
                return;
            }

            switch (e.KeyCode)
            {
                case Keys.Down:
                    MoverSelecaoAlertaSimilar(estado, 1);
                    e.Handled = true;
                    e.SuppressKeyPress = true;
                    break;
                case Keys.Up:
                    MoverSelecaoAlertaSimilar(estado, -1);
                    e.Handled = true;
                    e.SuppressKeyPress = true;
                    break;
                case Keys.Return:
                    AbrirRegistroDoAlertaSelecionado(estado);
                    e.Handled = true;
                    e.SuppressKeyPress = true;
                    break;
                case Keys.Escape:
                    OcultarAlertaSimilar(estado);
                    e.Handled = true;
                    e.SuppressKeyPress = true;
                    break;
            }
        }

        /// <summary>
        /// Moves the selection by passo with wrap-around: with 3 items, Down from index 2 goes to 0
        /// and Up from 0 goes to 2.
        /// </summary>
        private void MoverSelecaoAlertaSimilar(AlertaCampoSimilar estado, int passo)
        {
            int novoIndice = estado.Lista.SelectedIndex + passo;
            if (novoIndice < 0)
            {
                novoIndice = estado.Lista.Items.Count - 1;
            }
            if (novoIndice >= estado.Lista.Items.Count)
            {
                novoIndice = 0;
            }
            estado.Lista.SelectedIndex = novoIndice;
        }

        /// <summary>
        /// Hovering selects the row under the pointer, so the highlight follows the mouse.
        /// </summary>
        private void LstAlertaSimilar_MouseMove(object sender, MouseEventArgs e)
        {
            ListBox lista = sender as ListBox;
            if (lista == null)
            {
                return;
            }
            // IndexFromPoint gives a negative value below the last item, and that value is
            // ignored.
            int indice = lista.IndexFromPoint(e.Location);
            if (indice >= 0 && indice < lista.Items.Count && indice != lista.SelectedIndex)
            {
                lista.SelectedIndex = indice;
            }
        }

        /// <summary>
        /// Clicking a row opens it the same way Enter does.
        /// </summary>
        private void LstAlertaSimilar_MouseClick(object sender, MouseEventArgs e)
        {
            AlertaCampoSimilar estado = AlertaDaLista(sender);
            if (estado == null)
            {
                return;
            }
            int indice = estado.Lista.IndexFromPoint(e.Location);
            if (indice < 0 || indice >= estado.Lista.Items.Count)
            {
                return;
            }
            estado.Lista.SelectedIndex = indice;
            AbrirRegistroDoAlertaSelecionado(estado);
        }

        /// <summary>
        /// Traz para o foco o registro escolhido na lista: seleciona a linha do grid se ela ja estiver carregada;
        /// senao, com busca preenchida, limpa a busca e deixa a selecao pendente; caso contrario avisa que nao esta acessivel.
        /// </summary>
        private void AbrirRegistroDoAlertaSelecionado(AlertaCampoSimilar estado)
        {
            Coincidencia escolhido = estado.Lista.SelectedItem as Coincidencia;
            if (escolhido == null)
            {
                return;
            }
            // The list closes whatever the outcome.
            OcultarAlertaSimilar(estado);

            // If the row is already loaded, it is selected right away.
            int linha = LinhaDoGridPorIdTarefa(escolhido.Id);
            if (linha >= 0)
            {
                SelecionarLinhaDoGridTarefa(linha);
                return;
            }

            // With a search active the task may be filtered out, so the choice is kept as pending
            // and the search is cleared. The trimmed text was non-empty, so clearing it fires
            // TextChanged and reloads, and each arriving page tries
            // ConsumirSelecaoPendenteAlertaSimilar.
            if (txtBuscarTarefaCronograma.Text.Trim().Length > 0)
            {
                _idTarefaSelecaoPendente = escolhido.Id;
                _nomeTarefaSelecaoPendente = escolhido.Texto;
                txtBuscarTarefaCronograma.Text = string.Empty;
                return;
            }
            // The list has no filter and still lacks the task, so it cannot be reached from this
            // window.
            AvisarTarefaInacessivel(escolhido.Texto);
        }

        /// <summary>
        /// Linha do grid (virtual) que esta exibindo a tarefa, ou -1 se ela nao esta na pagina aberta.
        /// </summary>
        private int LinhaDoGridPorIdTarefa(int idTarefa)
        {
            // Scans only indexes the grid already exposes, the smaller of the cache size and
            // RowCount, using a linear search over the cached ids.
            if (_cacheIdsTarefasCronograma == null || idTarefa <= 0)
            {
                return -1;
            }
            int linhas = _cacheIdsTarefasCronograma.Count;
            if (dgvDatos.RowCount < linhas)
            {
                linhas = dgvDatos.RowCount;
            }
            for (int indice = 0; indice < linhas; indice++)
            {
                if (_cacheIdsTarefasCronograma[indice] == idTarefa)
                {
                    return indice;
                }
            }
            return -1;
        }

        /// <summary>
        /// Seleciona e carrega a linha como se o usuario tivesse clicado nela, para os campos da tela seguirem
        /// a mesma logica do clique comum.
        /// </summary>
        private void SelecionarLinhaDoGridTarefa(int linha)
        {
            // Selects the row, scrolls it to the top and makes its Tarefa cell current, then runs
            // the click handler so fields and buttons update exactly as on a real click.
            if (linha < 0 || linha >= dgvDatos.RowCount)
            {
                return;
            }
            if (!dgvDatos.Columns.Contains("Tarefa"))
            {
                return;
            }
            int colunaTarefa = dgvDatos.Columns["Tarefa"].Index;
            dgvDatos.ClearSelection();
            dgvDatos.Rows[linha].Selected = true;
            dgvDatos.FirstDisplayedScrollingRowIndex = linha;
            dgvDatos.CurrentCell = dgvDatos[colunaTarefa, linha];
            dgvDatos_CellClick(dgvDatos, new DataGridViewCellEventArgs(colunaTarefa, linha));
        }

        /// <summary>
        /// No momento em que a pagina trazida da busca chega no grid, conclui a ida ate o registro
        /// que o usuario escolheu na lista.
        /// </summary>
        private void ConsumirSelecaoPendenteAlertaSimilar()
        {
            // With no pending id, or with the row not loaded yet, it waits for the next page.
            if (_idTarefaSelecaoPendente <= 0)
            {
                return;
            }
            int linha = LinhaDoGridPorIdTarefa(_idTarefaSelecaoPendente);
            if (linha < 0)
            {
                return;
            }
            // The pending id is cleared before selecting, so a later page does not select the row
            // again.
            _idTarefaSelecaoPendente = 0;
            _nomeTarefaSelecaoPendente = string.Empty;
            SelecionarLinhaDoGridTarefa(linha);
        }

        /// <summary>
        /// A carga terminou sem trazer o registro escolhido na lista: desiste da selecao pendente
        /// e avisa que ele nao esta acessivel.
        /// </summary>
        private void DesistirDaSelecaoPendenteAlertaSimilar()
        {
            if (_idTarefaSelecaoPendente <= 0)
            {
                return;
            }
            // The name is copied before the fields it comes from are cleared.
            string nome = _nomeTarefaSelecaoPendente;
            _idTarefaSelecaoPendente = 0;
            _nomeTarefaSelecaoPendente = string.Empty;
            AvisarTarefaInacessivel(nome);
        }

        /// <summary>
        /// Avisa que o registro escolhido na lista nao esta acessivel nesta tela.
        /// </summary>
        private void AvisarTarefaInacessivel(string nomeTarefa)
        {
            MessageBox.Show(this, string.Format(LANLENOR.Class.LanguageManager.T("frmTarefaCronograma_alerta_inacessivel_fmt"), nomeTarefa), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Disposes the icons and fonts created for the alert; exceptions are only logged.
        /// </summary>
        private void FrmTarefaCronograma_FormClosedAlertaSimilar(object sender, FormClosedEventArgs e)
        {
            try
            {
                if (_iconesAlertaSimilar != null)
                {
                    foreach (Image icone in _iconesAlertaSimilar.Values)
                    {
                        if (icone != null)
                        {
                            icone.Dispose();
                        }
                    }
                    _iconesAlertaSimilar.Clear();
                }
                if (_fonteNomeAlertaSimilar != null)
                {
                    _fonteNomeAlertaSimilar.Dispose();
                }
                if (_fonteMotivoAlertaSimilar != null)
                {
                    _fonteMotivoAlertaSimilar.Dispose();
                }
            }
            catch (Exception ex)
            {
                ErroHelper.Registrar(ex, "frmTarefaCronograma.FormClosedAlertaSimilar");
            }
        }

        /// <summary>
        /// Per-field alert state: the watched field, its drop-down list, the loaded universe and
        /// the loader that refills it, plus whether the list is open, whether the field has focus,
        /// and whether a strong match blocks saving.
        /// </summary>
        private sealed class AlertaCampoSimilar
        {
            public TextBox Campo;
            public ListBox Lista;
            public List<Coincidencia> Universo = new List<Coincidencia>();
            public Func<List<Coincidencia>> Carregar;
            public bool Aberto;
            public bool EmFoco;
            public bool Bloqueia;
        }

        #endregion



        #region Alinhando formulário a orientação a objeto

        /// <summary>
        /// Linha pública do sistema: tcr_fk_id_empresa menor ou igual a zero.
        /// </summary>
        private static bool EhLinhaPublicaDoSistema(int idEmpresaDaLinha)
        {
            return idEmpresaDaLinha <= 0;
        }
        /// <summary>
        /// Verifica se o usuário tem acesso a este módulo (coluna 0 da matriz/perfil),
        /// independentemente da área - usada para exibir linhas públicas (empresa <= 0)
        /// apenas a usuários que acessam o módulo, com restrição operacional nas ações.
        /// </summary>
        private static bool UsuarioAcessaModuloDoFormulario()
        {
            // A missing matrix, a form row past its end or a matrix with no columns denies access.
            if (gv.GlobalVariables.g_MatrizRole == null ||
                _posicaoMatrizParteSistemaTarefaCronograma >= gv.GlobalVariables.g_MatrizRole.GetLength(0) ||
                gv.GlobalVariables.g_MatrizRole.GetLength(1) < 1)
            {
                return false;
            }

            // Column 0 of this form's row decides access to the module.
            return gv.GlobalVariables.g_MatrizRole[_posicaoMatrizParteSistemaTarefaCronograma, 0] != 0;
        }

        /// <summary>
        /// Mapa de vínculos de integridade referencial para a entidade "tarefa_cronograma" (vazio).
        /// </summary>
        private static readonly VinculoInternoDef[] _mapaVinculosInternosTarefaCronograma = new VinculoInternoDef[]
        {
        };

        /// <summary>
        /// Altura padrão das linhas do DataGridView.
        /// </summary>
        public static int ROW_HEIGTH = 20;

        #endregion

        #region Designer

        /// <summary>
        /// Designer container, disposed together with the form.
        /// </summary>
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
        private System.Windows.Forms.Label lblBuscarTarefaCronograma;
        private System.Windows.Forms.TextBox txtBuscarTarefaCronograma;
        private System.Windows.Forms.Panel pnlEdicaoTarefaCronograma;
        private System.Windows.Forms.Label lblDescricaoTarefaCronograma;
        private System.Windows.Forms.TextBox txtIdTarefaCronograma;
        private System.Windows.Forms.TextBox txtTarefa;
        private System.Windows.Forms.Label lblIdentificadorTarefaCronograma;
        private System.Windows.Forms.Panel pnl_toolStrip;
        private System.Windows.Forms.ToolStripButton tsbAlterar;
        private System.Windows.Forms.ToolStripButton tsbExcluir;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txtComentario;
        private System.Windows.Forms.TextBox txtEtapa;
        private System.Windows.Forms.Label lblEtapaTarefaCronograma;
        private System.Windows.Forms.ToolStripButton tsbExcluirPerm;
        private System.Windows.Forms.ToolStripButton tsbRecuperarExcluido;
        private System.Windows.Forms.ToolStripButton tsbAtualizar;
        private System.Windows.Forms.DataGridViewTextBoxColumn Id;
        private System.Windows.Forms.DataGridViewTextBoxColumn Sequencia;
        private System.Windows.Forms.DataGridViewTextBoxColumn Tarefa;
        private System.Windows.Forms.DataGridViewTextBoxColumn Etapa;
        private System.Windows.Forms.DataGridViewTextBoxColumn Comentario;
        private System.Windows.Forms.DataGridViewTextBoxColumn lp_fk_id_area_acesso;
        private System.Windows.Forms.DataGridViewTextBoxColumn lp_fk_id_posto_acesso;
        private System.Windows.Forms.DataGridViewTextBoxColumn lp_fk_id_grupo_acesso;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox txtSequenciaTarefa;

        /// <summary>
        /// Only the designer container is disposed here; the alert icons and fonts are disposed on
        /// FormClosed.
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
        /// Creates the controls and applies their layout from the form resources. The grid column
        /// order set here (Id, Sequencia, Tarefa, Etapa, Comentario, then area, post and group) is
        /// the index order the virtual-mode cache arrays rely on, and the search box TextChanged is
        /// wired to the immediate reload.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmTarefaCronograma));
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
            this.Id = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Sequencia = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Tarefa = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Etapa = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Comentario = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.lp_fk_id_area_acesso = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.lp_fk_id_posto_acesso = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.lp_fk_id_grupo_acesso = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.lblBuscarTarefaCronograma = new System.Windows.Forms.Label();
            this.txtBuscarTarefaCronograma = new System.Windows.Forms.TextBox();
            this.pnlEdicaoTarefaCronograma = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.lblDescricaoTarefaCronograma = new System.Windows.Forms.Label();
            this.txtIdTarefaCronograma = new System.Windows.Forms.TextBox();
            this.txtComentario = new System.Windows.Forms.TextBox();
            this.txtTarefa = new System.Windows.Forms.TextBox();
            this.lblIdentificadorTarefaCronograma = new System.Windows.Forms.Label();
            this.txtEtapa = new System.Windows.Forms.TextBox();
            this.lblEtapaTarefaCronograma = new System.Windows.Forms.Label();
            this.txtSequenciaTarefa = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.pnl_toolStrip.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvDatos)).BeginInit();
            this.pnlEdicaoTarefaCronograma.SuspendLayout();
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
            // tssTotalResultado
            // 
            this.tssTotalResultado.Name = "tssTotalResultado";
            resources.ApplyResources(this.tssTotalResultado, "tssTotalResultado");
            // 
            // tslTotalResultado
            // 
            this.tslTotalResultado.Name = "tslTotalResultado";
            resources.ApplyResources(this.tslTotalResultado, "tslTotalResultado");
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
            this.tsbExcluirPerm.Click += new System.EventHandler(this.tsbExcluirPerm_Click);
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
            // tsbClearUpload
            // 
            this.tsbClearUpload.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbClearUpload.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbClearUpload.Image = global::LANLENOR.Properties.Resources.clear_upload;
            resources.ApplyResources(this.tsbClearUpload, "tsbClearUpload");
            this.tsbClearUpload.Name = "tsbClearUpload";
            this.tsbClearUpload.Click += new System.EventHandler(this.tsbClearUpload_Click);
            // 
            // tsbSendUpload
            // 
            this.tsbSendUpload.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbSendUpload.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbSendUpload.Image = global::LANLENOR.Properties.Resources.send_upload;
            resources.ApplyResources(this.tsbSendUpload, "tsbSendUpload");
            this.tsbSendUpload.Name = "tsbSendUpload";
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.SystemColors.Window;
            this.panel1.Controls.Add(this.dgvDatos);
            this.panel1.Controls.Add(this.lblBuscarTarefaCronograma);
            this.panel1.Controls.Add(this.txtBuscarTarefaCronograma);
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
            this.Sequencia,
            this.Tarefa,
            this.Etapa,
            this.Comentario,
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
            // Sequencia
            // 
            resources.ApplyResources(this.Sequencia, "Sequencia");
            this.Sequencia.Name = "Sequencia";
            this.Sequencia.ReadOnly = true;
            // 
            // Tarefa
            // 
            resources.ApplyResources(this.Tarefa, "Tarefa");
            this.Tarefa.Name = "Tarefa";
            this.Tarefa.ReadOnly = true;
            // 
            // Etapa
            // 
            resources.ApplyResources(this.Etapa, "Etapa");
            this.Etapa.Name = "Etapa";
            this.Etapa.ReadOnly = true;
            // 
            // Comentario
            // 
            resources.ApplyResources(this.Comentario, "Comentario");
            this.Comentario.Name = "Comentario";
            this.Comentario.ReadOnly = true;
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
            // lblBuscarTarefaCronograma
            // 
            resources.ApplyResources(this.lblBuscarTarefaCronograma, "lblBuscarTarefaCronograma");
            this.lblBuscarTarefaCronograma.Name = "lblBuscarTarefaCronograma";
            // 
            // txtBuscarTarefaCronograma
            // 
            resources.ApplyResources(this.txtBuscarTarefaCronograma, "txtBuscarTarefaCronograma");
            this.txtBuscarTarefaCronograma.Name = "txtBuscarTarefaCronograma";
            this.txtBuscarTarefaCronograma.TextChanged += new System.EventHandler(this.txtBuscarTarefaCronograma_TextChanged);
            // 
            // pnlEdicaoTarefaCronograma
            // 
            this.pnlEdicaoTarefaCronograma.BackColor = System.Drawing.SystemColors.Window;
            this.pnlEdicaoTarefaCronograma.Controls.Add(this.label1);
            this.pnlEdicaoTarefaCronograma.Controls.Add(this.label2);
            this.pnlEdicaoTarefaCronograma.Controls.Add(this.lblDescricaoTarefaCronograma);
            this.pnlEdicaoTarefaCronograma.Controls.Add(this.txtIdTarefaCronograma);
            this.pnlEdicaoTarefaCronograma.Controls.Add(this.txtComentario);
            this.pnlEdicaoTarefaCronograma.Controls.Add(this.txtSequenciaTarefa);
            this.pnlEdicaoTarefaCronograma.Controls.Add(this.txtTarefa);
            this.pnlEdicaoTarefaCronograma.Controls.Add(this.lblIdentificadorTarefaCronograma);
            this.pnlEdicaoTarefaCronograma.Controls.Add(this.txtEtapa);
            this.pnlEdicaoTarefaCronograma.Controls.Add(this.lblEtapaTarefaCronograma);
            resources.ApplyResources(this.pnlEdicaoTarefaCronograma, "pnlEdicaoTarefaCronograma");
            this.pnlEdicaoTarefaCronograma.Name = "pnlEdicaoTarefaCronograma";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // lblDescricaoTarefaCronograma
            // 
            resources.ApplyResources(this.lblDescricaoTarefaCronograma, "lblDescricaoTarefaCronograma");
            this.lblDescricaoTarefaCronograma.Name = "lblDescricaoTarefaCronograma";
            // 
            // txtIdTarefaCronograma
            // 
            resources.ApplyResources(this.txtIdTarefaCronograma, "txtIdTarefaCronograma");
            this.txtIdTarefaCronograma.Name = "txtIdTarefaCronograma";
            this.txtIdTarefaCronograma.ReadOnly = true;
            // 
            // txtComentario
            // 
            resources.ApplyResources(this.txtComentario, "txtComentario");
            this.txtComentario.Name = "txtComentario";
            // 
            // txtTarefa
            // 
            resources.ApplyResources(this.txtTarefa, "txtTarefa");
            this.txtTarefa.Name = "txtTarefa";
            // 
            // lblIdentificadorTarefaCronograma
            // 
            resources.ApplyResources(this.lblIdentificadorTarefaCronograma, "lblIdentificadorTarefaCronograma");
            this.lblIdentificadorTarefaCronograma.Name = "lblIdentificadorTarefaCronograma";
            // 
            // txtEtapa
            // 
            resources.ApplyResources(this.txtEtapa, "txtEtapa");
            this.txtEtapa.Name = "txtEtapa";
            // 
            // lblEtapaTarefaCronograma
            // 
            resources.ApplyResources(this.lblEtapaTarefaCronograma, "lblEtapaTarefaCronograma");
            this.lblEtapaTarefaCronograma.Name = "lblEtapaTarefaCronograma";
            // 
            // txtSequenciaTarefa
            // 
            resources.ApplyResources(this.txtSequenciaTarefa, "txtSequenciaTarefa");
            this.txtSequenciaTarefa.Name = "txtSequenciaTarefa";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // frmTarefaCronograma
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pnl_toolStrip);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.pnlEdicaoTarefaCronograma);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "frmTarefaCronograma";
            this.Opacity = 0.95D;
            this.ShowIcon = false;
            this.Load += new System.EventHandler(this.frmTarefaCronograma_Load);
            this.pnl_toolStrip.ResumeLayout(false);
            this.pnl_toolStrip.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvDatos)).EndInit();
            this.pnlEdicaoTarefaCronograma.ResumeLayout(false);
            this.pnlEdicaoTarefaCronograma.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        /// <summary>
        /// Payload of ClientSelected: the task name and its id, both as text.
        /// </summary>
        public class ClientSelectedEventArgs : EventArgs
        {
            public string ClientName { get; set; }
            public string ClientId { get; set; }
        }

        /// <summary>
        /// Handler signature for ClientSelected.
        /// </summary>
        public delegate void ClientSelectedEventHandler(object sender, ClientSelectedEventArgs e);
    }
}
