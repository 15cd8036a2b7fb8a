/*
 * Lists, searches and maintains the records of the tipo_maquina table in a Windows Forms grid, and
 * can also serve as an embedded picker that hands a chosen row back to its caller. The grid runs
 * in virtual mode: every fetched record is kept as strings in a cache, and an index list maps each
 * grid row to its cache slot. CellValueNeeded and CellFormatting read from that cache. Loads go
 * page by page, usually on a background task whose results are posted to the UI thread and dropped
 * once a newer load or the form closing has made them stale. The add, update, delete and recover
 * actions copy the edit fields into one shared object, run duplicate or link checks, call the
 * table class and then reload the grid.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using LANLENOR.Class;
using GlobalVariables = gv.GlobalVariables;

namespace LANLENOR
{
    public partial class frmTipoMaquina : Form, LANLENOR.Class.IFormularioTraduzivel
    {
        /// <summary>
        /// Table access used on the UI thread for inserts, updates, deletes, recovery and the
        /// synchronous loads; the background worker uses its own instance instead.
        /// </summary>
        private classTbl mclassTbl;
        /// <summary>
        /// Single reusable record that cargarDatos fills from the edit fields before each add,
        /// update, delete or recovery; each action overwrites its id, name and comment.
        /// </summary>
        private LANLENOR.GetSetManagement.GetSetGlobal elementList;
        /// <summary>
        /// Full result list, used only by the legacy paths that fetch every row in one query.
        /// </summary>
        private List<LANLENOR.GetSetManagement.GetSetGlobal> vGetSetG;
        /// <summary>
        /// Guards ConfigurarGridVirtual so the value handlers, the timer and the FormClosed hook
        /// are attached only once; attaching them again would make each handler run twice.
        /// </summary>
        private bool _gridVirtualConfigurado = false;
        private const int _colunasCacheGridVirtual = 3;
        /// <summary>
        /// One-shot debounce timer created by ConfigurarGridVirtual; its Tick runs the search.
        /// </summary>
        private System.Windows.Forms.Timer _timerBuscaVirtual = null;
        private const int _debounceBuscaMs = 250;
        /// <summary>
        /// Number of rows requested per query; a page shorter than this ends the paging loop.
        /// </summary>
        private const int _pageSizeVirtual = 200;   // Tamanho de pagina para consulta paginada
        /// <summary>
        /// Assigned only by the synchronous paginated load, from consultaTotal.
        /// </summary>
        private int _totalRegistrosPaginado = 0;    // Cache do COUNT(*) por filtro
        /// <summary>
        /// Incremented on every asynchronous load request; work tagged with an older value is
        /// discarded, both in the worker and in the UI updates it posts.
        /// </summary>
        private int _geracaoCargaVirtual = 0;       // Identificador da carga assincrona mais recente
        /// <summary>
        /// True while a worker task is alive, so a new request only updates the pending filter and
        /// generation instead of starting a second task.
        /// </summary>
        private bool _cargaVirtualEmAndamento = false; // Evita reentrada da thread de carga
        /// <summary>
        /// Set to true by the FormClosed handler and never cleared; the worker and every posted UI
        /// update check it under the lock and stop.
        /// </summary>
        private bool _formEncerradoVirtual = false; // Sinaliza fechamento da tela para cancelar a carga paginada
        private const int _posicaoMatrizParteSistemaTipoMaquina = 6;

        /// <summary>
        /// Aplica as traduções do idioma atual aos textos da tela.
        /// </summary>
        public void AplicarIdioma()
        {
            // An error while translating is logged through ErroHelper instead of propagating out
            // of OnLoad.
            try
            {
                Idioma_AtualizarTextos();
            }
            catch (Exception ex)
            {
                LANLENOR.Class.ErroHelper.Registrar(ex, "frmTipoMaquina.AplicarIdioma");
            }
        }
        
        // Atualiza os textos dos botões, colunas, rótulos e título do formulário conforme o idioma.
        private void Idioma_AtualizarTextos()
        {
            // Every text comes from LanguageManager.T using a key built from the form name, the
            // control name and the property; a new control needs a matching key here to be
            // translated.
            this.tsbSair.Text           = LANLENOR.Class.LanguageManager.T("frmTipoMaquina_tsbSair_Text");
            this.tsbSalvarEnviar.Text   = LANLENOR.Class.LanguageManager.T("frmTipoMaquina_tsbSalvarEnviar_Text");
            this.tsbGuardar.Text        = LANLENOR.Class.LanguageManager.T("frmTipoMaquina_tsbGuardar_Text");
            this.tsbAdicinar.Text       = LANLENOR.Class.LanguageManager.T("frmTipoMaquina_tsbAdicinar_Text");
            this.tsbAlterar.Text        = LANLENOR.Class.LanguageManager.T("frmTipoMaquina_tsbAlterar_Text");
            this.tsbAlterar.ToolTipText = LANLENOR.Class.LanguageManager.T("frmTipoMaquina_tsbAlterar_ToolTipText");
            this.tsbExcluir.Text        = LANLENOR.Class.LanguageManager.T("frmTipoMaquina_tsbExcluir_Text");
            this.tsbExcluir.ToolTipText = LANLENOR.Class.LanguageManager.T("frmTipoMaquina_tsbExcluir_ToolTipText");
            this.tsbRecuperarExcluido.Text = LANLENOR.Class.LanguageManager.T("frmTipoMaquina_tsbRecuperarExcluido_Text");
            this.tsbRecuperarExcluido.ToolTipText = LANLENOR.Class.LanguageManager.T("frmTipoMaquina_tsbRecuperarExcluido_ToolTipText");
            this.tsbSendUpload.Text     = LANLENOR.Class.LanguageManager.T("frmTipoMaquina_tsbSendUpload_Text");
            this.tsbClearUpload.Text    = LANLENOR.Class.LanguageManager.T("frmTipoMaquina_tsbClearUpload_Text");
            // Cabeçalhos das colunas do grid
            this.Col1.HeaderText        = LANLENOR.Class.LanguageManager.T("frmTipoMaquina_Col1_HeaderText");
            this.Col2.HeaderText        = LANLENOR.Class.LanguageManager.T("frmTipoMaquina_Col2_HeaderText");
            this.Col3.HeaderText        = LANLENOR.Class.LanguageManager.T("frmTipoMaquina_Col3_HeaderText");
            this.lbl_buscar.Text        = LANLENOR.Class.LanguageManager.T("frmTipoMaquina_lbl_buscar_Text");
            this.label1.Text            = LANLENOR.Class.LanguageManager.T("frmTipoMaquina_label1_Text");
            this.lbl_Descripcion.Text   = LANLENOR.Class.LanguageManager.T("frmTipoMaquina_lbl_Descripcion_Text");
            this.lbl_Identificador.Text = LANLENOR.Class.LanguageManager.T("frmTipoMaquina_lbl_Identificador_Text");
            this.Text                   = LANLENOR.Class.LanguageManager.T("frmTipoMaquina_Form_Text");
            this.tsbExcluirPerm.Text    = LANLENOR.Class.LanguageManager.T("frmTipoMaquina_tsbExcluirPerm_Text");
            this.tsbExcluirPerm.ToolTipText = LANLENOR.Class.LanguageManager.T("frmTipoMaquina_tsbExcluirPerm_ToolTipText");
            this.tsbAtualizar.Text      = LANLENOR.Class.LanguageManager.T("frmTipoMaquina_tsbAtualizar_Text");
            this.tsbAtualizar.ToolTipText = LANLENOR.Class.LanguageManager.T("frmTipoMaquina_tsbAtualizar_ToolTipText");
            this.tsbClearUpload.ToolTipText = LANLENOR.Class.LanguageManager.T("frmTipoMaquina_tsbClearUpload_ToolTipText");
            this.tsbAdicinar.ToolTipText = LANLENOR.Class.LanguageManager.T("frmTipoMaquina_tsbAdicinar_ToolTipText");
            // The total label holds a prefix plus a count that is set during loads, so it is
            // passed to complexClass instead of receiving a fixed key like the other captions.
            LANLENOR.Class.complexClass.reemitirTotalResultadoIdioma(this.tslTotalResultado);
        }

        // Aplica o idioma ao carregar o formulário.
        protected override void OnLoad(EventArgs e)
        {
            // base.OnLoad raises the Load event first, so frmTipoMaquina_Load has applied
            // permissions and selector settings before the captions are translated.
            base.OnLoad(e);
            AplicarIdioma();
        }
        /// <summary>
        /// Switches between the virtual grid and the older path that adds rows one at a time;
        /// cargar, txt_buscar_TextChanged and the grid handlers all branch on it.
        /// </summary>
        private bool _usarGridVirtual = true; // Ativa o modo grid virtual com cache/filtro
        /// <summary>
        /// One entry per fetched record, visible or not, in query order; the positions stored in
        /// _indicesVisiveis point into this list.
        /// </summary>
        private List<string[]> _cacheGridVirtual = new List<string[]>(); // Cache das linhas exibidas no grid
        /// <summary>
        /// Back colour per record, kept parallel to _cacheGridVirtual so both share one index.
        /// </summary>
        private List<Color> _coresGridVirtual = new List<Color>();       // Cor de cada linha do cache
        /// <summary>
        /// Maps grid row n to the cache position of the n-th visible record; its Count is what
        /// dgvDatos.RowCount is set to.
        /// </summary>
        private List<int> _indicesVisiveis = new List<int>();             // Indices reais dos registros visiveis apos filtro
        /// <summary>
        /// Together with _modoAssincrono, it decides in cargarVirtual between the background paged
        /// load, the synchronous paged load and the single full query.
        /// </summary>
        private bool _modoPaginado = true;                               // Usar consulta paginada (reduz RAM em bases grandes)
        private bool _modoAssincrono = true;                             // Carregar paginas em background (Task.Run)
        /// <summary>
        /// Guards the generation counter, the pending filter and the running and closed flags,
        /// which the worker task reads and the UI thread writes.
        /// </summary>
        private readonly object _lockCargaVirtual = new object();        // Lock para estado compartilhado da carga assincrona
        /// <summary>
        /// Filter of the newest request; the worker reads it at the start of each pass, so a burst
        /// of searches results in loading only the latest text.
        /// </summary>
        private string _filtroPendenteVirtual = "";                     // Ultimo filtro solicitado durante carga em andamento
        /// <summary>
        /// Separate table object for the worker task, so background queries do not share mclassTbl
        /// with the UI thread.
        /// </summary>
        private classTbl mclassTblAsync = new classTbl();               // Instancia exclusiva da thread de carga (separacao da UI)

        // Cache por area de acesso para reduzir chamadas repetidas aos metodos de permissao.
        private Dictionary<int, LANLENOR.GetSetManagement.GetSetGlobal> _cachePermissaoCRUDPorAreaAcesso = new Dictionary<int, LANLENOR.GetSetManagement.GetSetGlobal>();
        /// <summary>
        /// Ranking position per access area, filled as needed by
        /// ResolverPosicaoRankingPorAreaAcesso and used only on the UI thread; the worker keeps its
        /// own local copy.
        /// </summary>
        private Dictionary<int, int> _cachePosicaoRankingPorAreaAcesso = new Dictionary<int, int>();
        /// <summary>
        /// Access area per record. In virtual mode it is indexed like _cacheGridVirtual, by record
        /// position whether the record is visible or not; in the legacy path it is indexed by grid
        /// row. That is why TentarObterAreaAcessoDaLinha reads it in two ways.
        /// </summary>
        private List<int> _areasPorLinhaVisivel = new List<int>();

        /// <summary>
        /// When true, a double click raises rowSelected with the row's cells and then closes the
        /// form.
        /// </summary>
        public bool SendCellValuesToParent { get; set; } = true;
        /// <summary>
        /// Master switch for the double-click handler; when false, a double click does nothing.
        /// </summary>
        public bool ExecuteCellDoubleClick { get; set; } = true;

        // Construtor do formulário (inicializa componentes e estado).
        public frmTipoMaquina()
        {
            // InitializeComponent has to run first because the following lines use the designer's
            // controls; cargar runs last, after the table objects it queries exist.
            InitializeComponent();
            LANLENOR.Class.complexClass.aplicarCorSelecaoLinhaDataGrid(this.dgvDatos);
            this.txt_Descricao.KeyPress += new KeyPressEventHandler(txt_Descricao_KeyPress);
            this.dgvDatos.CellDoubleClick += new DataGridViewCellEventHandler(dgv_CellDoubleClick);
            mclassTbl = new classTbl();
            elementList = new LANLENOR.GetSetManagement.GetSetGlobal();
            vGetSetG = new List<LANLENOR.GetSetManagement.GetSetGlobal>();
            // The initial load starts here, before the form is shown; if the grid has no window
            // handle yet, cargarVirtualAssincrono falls back to the synchronous paged load, so the
            // rows are already in place when Load fires.
            cargar();
        }

        // Construtor de seleção (fluxo "cadastrar e selecionar").
        public frmTipoMaquina(bool sendCellValuesToParent)
        {
            InitializeComponent();
            LANLENOR.Class.complexClass.aplicarCorSelecaoLinhaDataGrid(this.dgvDatos);
            // Same setup as the default constructor, except that the caller decides, before the
            // first load, whether a double click returns the row.
            this.SendCellValuesToParent = sendCellValuesToParent;
            this.txt_Descricao.KeyPress += new KeyPressEventHandler(txt_Descricao_KeyPress);
            this.dgvDatos.CellDoubleClick += new DataGridViewCellEventHandler(dgv_CellDoubleClick);
            mclassTbl = new classTbl();
            elementList = new LANLENOR.GetSetManagement.GetSetGlobal();
            vGetSetG = new List<LANLENOR.GetSetManagement.GetSetGlobal>();
            cargar();
        }

        /// <summary>
        /// When the caller sets this above zero, Load applies this opacity and the two panel flags
        /// below, and the toolbar loses its recording buttons; at zero or below, the designer's
        /// opacity and panel visibility stay.
        /// </summary>
        public double ChildFormOpacity { get; set; }
        public bool PanelEditVisible { get; set; }
        public bool PanelToolStripVisible { get; set; }

        /// <summary>
        /// Signature of rowSelected; its arguments carry the three cell texts of the chosen row.
        /// </summary>
        public delegate void ClientSelectedEventHandler(object sender, ClientSelectedEventArgs e);

        /// <summary>
        /// Raised by OnClientSelected on a double click when SendCellValuesToParent is true; the
        /// form closes right after the handlers return.
        /// </summary>
        public event ClientSelectedEventHandler rowSelected;

        /// <summary>
        /// Carrega dados/recursos iniciais do formulário.
        /// </summary>
        private void frmTipoMaquina_Load(object sender, EventArgs e)
        {
            // Button visibility first follows the logged-in user's access area;
            // RemoverBotoesGravacaoSeletor then runs, so in selector mode the removed buttons are
            // gone from the strip whatever visibility was set.
            cargarBotao();
            // A positive ChildFormOpacity is the only signal for embedded selector mode, and the
            // panel visibility flags are applied only in that case.
            if (ChildFormOpacity > 0)
            {
                this.Opacity = ChildFormOpacity;
                this.pnl_edt.Visible = PanelEditVisible;
                this.pnl_toolStrip.Visible = PanelToolStripVisible;
            }
            RemoverBotoesGravacaoSeletor();
        }

        /// <summary>
        /// Remove do seletor interno os botões de manutenção que não se aplicam ao cadastro pai.
        /// </summary>
        private void RemoverBotoesGravacaoSeletor()
        {
            // Outside selector mode the toolbar keeps all its buttons.
            if (ChildFormOpacity <= 0)
            {
                return;
            }

            // tsbSair, tsbAtualizar and tsbClearUpload are not in this list, so an embedded picker
            // can still close, refresh and clear.
            ToolStripItem[] itensRemover = new ToolStripItem[]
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

            foreach (ToolStripItem item in itensRemover)
            {
                // The Contains check makes a repeated call harmless, because an item that was
                // already removed is skipped.
                if (item != null && toolStrip1.Items.Contains(item))
                {
                    toolStrip1.Items.Remove(item);
                }
            }
        }

        /// <summary>
        /// Trata o clique duplo no grid para selecionar e devolver o registro.
        /// </summary>
        private void dgv_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (!this.ExecuteCellDoubleClick)
                return;

            // RowIndex is -1 for a double click on the header, which is ignored.
            if (e.RowIndex >= 0)
            {
                // Cells 0 to 2 follow Col1 to Col3, which hold the id, name and comment in the
                // order built by MontarLinhaCacheVirtual; in virtual mode reading Value raises
                // CellValueNeeded to get them.
                string dgvCell_0 = dgvDatos.Rows[e.RowIndex].Cells[0].Value.ToString();
                string dgvCell_1 = dgvDatos.Rows[e.RowIndex].Cells[1].Value.ToString();
                string dgvCell_2 = dgvDatos.Rows[e.RowIndex].Cells[2].Value.ToString();

                if (SendCellValuesToParent)
                {
                    OnClientSelected(new ClientSelectedEventArgs { dgvCell_0 = dgvCell_0, dgvCell_1 = dgvCell_1, dgvCell_2 = dgvCell_2 });
                    // The event is raised synchronously, so subscribers have finished with the
                    // values before the form closes.
                    this.Close();
                }
            }
        }

        /// <summary>
        /// Dispara o evento que devolve o item selecionado ao chamador.
        /// </summary>
        protected virtual void OnClientSelected(ClientSelectedEventArgs e)
        {
            // The null-conditional call keeps a double click harmless when nothing has subscribed.
            rowSelected?.Invoke(this, e);
        }

        /// <summary>
        /// Aplica as permissões dos botões da tela de acordo com o usuário.
        /// </summary>
        private void cargarBotao()
        {
            // 6, 1 and 1 are the positions passed at every place in this form that asks for CRUD
            // permissions; only the access area changes.
            int posicaoIDFomularioMatrizParteSistema = 6;
            int posicaoColunaLeituraPermissaoSistema = 1;
            int posicaoColunaLeituraPostoAcesso = 1;
            int idAreaAcesso = gv.GlobalVariables.g_IdAreaAcesso;

            // The result may come from the per-area cache, so loading again for the same area does
            // not query complexClass a second time.
            LANLENOR.GetSetManagement.GetSetGlobal retornoVisibilidadeBotoesCRUDSistema = ResolverPermissaoCRUDPorAreaAcesso(
                posicaoIDFomularioMatrizParteSistema,
                posicaoColunaLeituraPermissaoSistema,
                posicaoColunaLeituraPostoAcesso,
                idAreaAcesso);

            this.tsbAdicinar.Visible = retornoVisibilidadeBotoesCRUDSistema.visibilidadeTSBbAdicinar;
            this.tsbAlterar.Visible = retornoVisibilidadeBotoesCRUDSistema.visibilidadeTSBAlterar;
            this.tsbExcluir.Visible = retornoVisibilidadeBotoesCRUDSistema.visibilidadeTSBExcluir;
            this.tsbExcluirPerm.Visible = retornoVisibilidadeBotoesCRUDSistema.visibilidadeTSBExcluirPerm;
            this.tsbRecuperarExcluido.Visible = retornoVisibilidadeBotoesCRUDSistema.visibilidadeTSBRecuperarExcluido;
        }

        /// <summary>
        /// Resolve as regras de visibilidade de CRUD por area de acesso.
        /// </summary>
        private LANLENOR.GetSetManagement.GetSetGlobal ResolverPermissaoCRUDPorAreaAcesso(int posicaoIDFomularioMatrizParteSistema, int posicaoColunaLeituraPermissaoSistema, int posicaoColunaLeituraPostoAcesso, int idAreaAcesso)
        {
            // The cache key is the access area alone, and the three position arguments are ignored
            // on a hit. This holds because every call in this form passes 6, 1 and 1; a call with
            // other positions would still receive the first cached result for that area.
            LANLENOR.GetSetManagement.GetSetGlobal permissaoEmCache;
            if (_cachePermissaoCRUDPorAreaAcesso.TryGetValue(idAreaAcesso, out permissaoEmCache))
            {
                return permissaoEmCache;
            }

            LANLENOR.Class.complexClass objClassComplexClass = new LANLENOR.Class.complexClass();
            LANLENOR.GetSetManagement.GetSetGlobal permissaoConsultada = objClassComplexClass.getVisibilidadeBotoesCRUDSistema(
                posicaoIDFomularioMatrizParteSistema,
                posicaoColunaLeituraPermissaoSistema,
                posicaoColunaLeituraPostoAcesso,
                idAreaAcesso);

            // The result is stored even when it grants nothing, so each area is queried at most
            // once while the form is open.
            _cachePermissaoCRUDPorAreaAcesso[idAreaAcesso] = permissaoConsultada;
            return permissaoConsultada;
        }

        /// <summary>
        /// Pre-aquece permissao CRUD para todas as areas distintas recebidas.
        /// </summary>
        private void PreaquecerCachePermissaoCRUDPorAreas(List<int> areasAcesso)
        {
            // A null list is ignored; duplicate areas cost nothing extra because of the
            // ContainsKey check, so each area triggers at most one query.
            if (areasAcesso == null)
            {
                return;
            }

            int posicaoIDFomularioMatrizParteSistema = 6;
            int posicaoColunaLeituraPermissaoSistema = 1;
            int posicaoColunaLeituraPostoAcesso = 1;

            // Callers pass area lists holding one area per record, so a page of 200 rows from 3
            // areas costs at most 3 permission queries, and later row clicks are served from the
            // cache.
            for (int indiceArea = 0; indiceArea < areasAcesso.Count; indiceArea++)
            {
                int idAreaAcessoAtual = areasAcesso[indiceArea];
                if (!_cachePermissaoCRUDPorAreaAcesso.ContainsKey(idAreaAcessoAtual))
                {
                    ResolverPermissaoCRUDPorAreaAcesso(
                        posicaoIDFomularioMatrizParteSistema,
                        posicaoColunaLeituraPermissaoSistema,
                        posicaoColunaLeituraPostoAcesso,
                        idAreaAcessoAtual);
                }
            }
        }

        /// <summary>
        /// Resolve a posicao ranking da area com cache para evitar repetidas consultas por linha.
        /// </summary>
        private int ResolverPosicaoRankingPorAreaAcesso(int idAreaAcesso)
        {
            int posicaoRanking;
            // Called once per record during UI-thread loads; with the cache, 200 rows spread over
            // 2 areas cost 2 ObterPosicaoRanking calls instead of 200.
            if (_cachePosicaoRankingPorAreaAcesso.TryGetValue(idAreaAcesso, out posicaoRanking))
            {
                return posicaoRanking;
            }

            LANLENOR.Class.complexClass objClassComplexClass = new LANLENOR.Class.complexClass();
            posicaoRanking = objClassComplexClass.ObterPosicaoRanking(idAreaAcesso);
            _cachePosicaoRankingPorAreaAcesso[idAreaAcesso] = posicaoRanking;
            return posicaoRanking;
        }

        /// <summary>
        /// Popula a DataGridView de tipo de máquina com filtro aplicado.
        /// </summary>
        private void cargar(string filtro = "")
        {
            // The virtual grid is the default, so the rest of this method runs only when
            // _usarGridVirtual is switched off.
            if (_usarGridVirtual)
            {
                cargarVirtual(filtro);
                return;
            }

            // Legacy path: clears the grid and rebuilds it row by row from a single full query.
            dgvDatos.Rows.Clear();
            dgvDatos.Refresh();
            vGetSetG.Clear();

            vGetSetG = mclassTbl.consulta(filtro);

            LANLENOR.Class.complexClass objClassComplexClass = new LANLENOR.Class.complexClass();
            _areasPorLinhaVisivel.Clear();

            for (int i = 0; i < vGetSetG.Count(); i++)
            {
                // getVisibilidadeLinhaDataGrid decides whether a record shows and in which colour,
                // using the record index, the area's ranking position, the delete and active
                // flags, the current row count and 6.
                int posicaoRankingAreaAcesso = ResolverPosicaoRankingPorAreaAcesso(vGetSetG[i].id_area_acesso);
                int status_excluir = vGetSetG[i].tima_excluir;
                int status_ativo = vGetSetG[i].tima_ativo;

                LANLENOR.GetSetManagement.GetSetGlobal retornoLinhaDataGrid =
                    objClassComplexClass.getVisibilidadeLinhaDataGrid(i, posicaoRankingAreaAcesso, status_excluir, status_ativo, dgvDatos.Rows.Count, 6);

                // Only rows flagged 1 are added, and the area list grows in step with them, so
                // grid row n and _areasPorLinhaVisivel[n] describe the same record.
                if (retornoLinhaDataGrid.visibilidadeLinhaDataGrid == 1)
                {
                    // ROW_HEIGTH is set on the template before each Add, so the new row gets that
                    // height.
                    dgvDatos.RowTemplate.Height = ROW_HEIGTH;
                    dgvDatos.Rows.Add(new object[] {
                        vGetSetG[i].id_tipo_maquina,
                        vGetSetG[i].tima_nome,
                        vGetSetG[i].tima_comentario
                    });
                    // The colour is applied to the row that was just added, which is the last row
                    // in the grid.
                    dgvDatos.Rows[dgvDatos.Rows.Count - 1].DefaultCellStyle.BackColor = retornoLinhaDataGrid.statusLinhaColor;
                    _areasPorLinhaVisivel.Add(vGetSetG[i].id_area_acesso);
                }
            }
        }

        /// <summary>
        /// Dispara a busca automática por tipo de máquina conforme o texto digitado.
        /// </summary>
        private void txt_buscar_TextChanged(object sender, EventArgs e)
        {
            // In virtual mode each keystroke only restarts the debounce timer, and the load
            // happens on its Tick; otherwise every change reloads at once.
            if (_usarGridVirtual)
            {
                ReiniciarDebounceBusca();
                return;
            }

            cargar(txt_buscar.Text.Trim());
        }

        /// <summary>
        /// Carrega o grid em modo virtual usando cache em memória.
        /// </summary>
        private void cargarVirtual(string filtro = "")
        {
            // Configuration runs before the first RowCount change, so the grid is already in
            // virtual mode and has its value handlers.
            ConfigurarGridVirtual();

            // All caches and the row count are reset before any branch, so a query that returns
            // nothing leaves an empty grid instead of the previous rows; the async branch depends
            // on this because its pages are appended to these lists.
            dgvDatos.RowCount = 0;
            _cacheGridVirtual.Clear();
            _coresGridVirtual.Clear();
            _indicesVisiveis.Clear();
            _areasPorLinhaVisivel.Clear();
            toolStripProgressBar.Value = 0;
            // Progress and total are reset at once, so the bar shows 0% while a background load is
            // still pending.
            toolStripLabel.Text = "0%";
            tslTotalResultado.Text = LANLENOR.Class.LanguageManager.T("comum_total_prefijo") + "0";

            // Modo assincrono em paginas: melhor uso de RAM e UI responsiva
            if (_modoPaginado && _modoAssincrono)
            {
                // Returns at once; the rows arrive later through AplicarPaginaVirtualNaUI.
                cargarVirtualAssincrono(filtro);
                return;
            }

            // Modo paginado sincrono (fallback quando assincrono estiver desligado)
            if (_modoPaginado)
            {
                cargarVirtualPaginado(filtro);
                return;
            }

            // Modo legado: recarrega tudo em lista única (consome mais RAM em tabelas grandes)
            vGetSetG.Clear();
            // Legacy virtual mode: one query for every row, then the whole cache is built in a
            // single pass.
            vGetSetG = mclassTbl.consulta(filtro);
            MontarCacheVirtual();
            dgvDatos.RowCount = _indicesVisiveis.Count;
            // RowCount is set from the visible count, and Invalidate repaints the grid from the
            // new cache.
            dgvDatos.Invalidate();
            // Permissions for all areas are loaded now, so later row clicks do not query.
            PreaquecerCachePermissaoCRUDPorAreas(_areasPorLinhaVisivel);
        }

        /// <summary>
        /// Configura o grid para modo virtual e registra os handlers necessários.
        /// </summary>
        private void ConfigurarGridVirtual()
        {
            // Runs once per form; later calls return immediately.
            if (_gridVirtualConfigurado)
            {
                return;
            }

            dgvDatos.AutoGenerateColumns = false;
            dgvDatos.RowTemplate.Height = ROW_HEIGTH;
            dgvDatos.VirtualMode = true;
            // In VirtualMode the grid asks for each displayed cell through CellValueNeeded instead
            // of storing values, and CellFormatting supplies the row colour from the cache.
            dgvDatos.CellValueNeeded += dgvDatos_CellValueNeeded;
            dgvDatos.CellFormatting += dgvDatos_CellFormatting;

            if (_timerBuscaVirtual == null)
            {
                _timerBuscaVirtual = new System.Windows.Forms.Timer();
                _timerBuscaVirtual.Interval = _debounceBuscaMs;
                _timerBuscaVirtual.Tick += timerBuscaVirtual_Tick;
            }

            // Sinaliza fim do form para tasks background pararem de atualizar UI
            this.FormClosed += frmTipoMaquina_FormClosedVirtual;

            // Double buffering is set up together with virtual mode, so a form with
            // _usarGridVirtual off never receives it.
            AtivarDoubleBufferGrid();
            _gridVirtualConfigurado = true;
        }

        /// <summary>
        /// Monta cache visível a partir da lista atual filtrada.
        /// </summary>
        private void MontarCacheVirtual()
        {
            // Every record goes into the text, colour and area caches, but only visible ones get
            // an entry in _indicesVisiveis; for example, records 0, 1 and 2 with record 1 hidden
            // give _indicesVisiveis = [0, 2], so grid row 1 shows cache entry 2.
            LANLENOR.Class.complexClass objClassComplexClass = new LANLENOR.Class.complexClass();

            for (int i = 0; i < vGetSetG.Count; i++)
            {
                LANLENOR.GetSetManagement.GetSetGlobal item = vGetSetG[i];
                int posicaoRankingAreaAcesso = ResolverPosicaoRankingPorAreaAcesso(item.id_area_acesso);
                int status_excluir = item.tima_excluir;
                int status_ativo = item.tima_ativo;

                // _indicesVisiveis.Count is passed as the number of rows shown so far, which is
                // the role the grid row count plays in the legacy path.
                LANLENOR.GetSetManagement.GetSetGlobal retornoLinhaDataGrid =
                    objClassComplexClass.getVisibilidadeLinhaDataGrid(i, posicaoRankingAreaAcesso, status_excluir, status_ativo, _indicesVisiveis.Count, 6);

                _cacheGridVirtual.Add(MontarLinhaCacheVirtual(item));
                _coresGridVirtual.Add(retornoLinhaDataGrid.statusLinhaColor);
                _areasPorLinhaVisivel.Add(item.id_area_acesso);
                if (retornoLinhaDataGrid.visibilidadeLinhaDataGrid == 1)
                {
                    _indicesVisiveis.Add(i);
                }
            }
        }

        /// <summary>
        /// Carrega o grid em modo virtual paginado (reduz pico de RAM).
        /// </summary>
        private void cargarVirtualPaginado(string filtro = "")
        {
            _totalRegistrosPaginado = mclassTbl.consultaTotal(filtro);

            // Pages are read until one comes back empty or shorter than _pageSizeVirtual. With 450
            // matching rows the loop reads 200, 200 and 50; with exactly 400 it reads 200, 200 and
            // then an empty page that breaks out.
            int offset = 0;
            List<LANLENOR.GetSetManagement.GetSetGlobal> pagina;
            do
            {
                // Queries run on the UI thread here, so the form does not respond until the last
                // page is in.
                pagina = mclassTbl.consultaPaginada(filtro, _pageSizeVirtual, offset);
                if (pagina.Count == 0) break;

                // offset is the absolute position of the page's first record, so the indices
                // stored for visible rows stay valid across pages.
                ProcessarPaginaVirtual(pagina, offset);
                offset += pagina.Count;
            }
            while (pagina.Count >= _pageSizeVirtual);

            // The grid is sized only after all pages have been read, so no rows appear until the
            // whole load is done.
            dgvDatos.RowCount = _indicesVisiveis.Count;
            dgvDatos.Invalidate();
            PreaquecerCachePermissaoCRUDPorAreas(_areasPorLinhaVisivel);

            // Progress jumps straight to 100% because the bar is not updated between pages in this
            // path.
            toolStripProgressBar.Value = 100;
            toolStripLabel.Text = "100%";
            tslTotalResultado.Text = LANLENOR.Class.LanguageManager.T("comum_total_prefijo") + _indicesVisiveis.Count.ToString();
        }

        /// <summary>
        /// Processa uma pagina de registros: filtra inativos e adiciona ao cache visivel.
        /// </summary>
        private void ProcessarPaginaVirtual(List<LANLENOR.GetSetManagement.GetSetGlobal> pagina, int offset)
        {
            // Applies the same rules as MontarCacheVirtual to one page; indices are offset + i, so
            // the page's records land at the cache positions that the index list points to.
            LANLENOR.Class.complexClass objClassComplexClass = new LANLENOR.Class.complexClass();

            for (int i = 0; i < pagina.Count; i++)
            {
                LANLENOR.GetSetManagement.GetSetGlobal item = pagina[i];
                // For example, the fourth record of the third 200-row page has offset 400 and i 3,
                // giving 403, which is also its position in _cacheGridVirtual because every
                // earlier record was appended.
                int indiceAbsoluto = offset + i;

                int posicaoRankingAreaAcesso = ResolverPosicaoRankingPorAreaAcesso(item.id_area_acesso);
                int status_excluir = item.tima_excluir;
                int status_ativo = item.tima_ativo;

                LANLENOR.GetSetManagement.GetSetGlobal retornoLinhaDataGrid =
                    objClassComplexClass.getVisibilidadeLinhaDataGrid(indiceAbsoluto, posicaoRankingAreaAcesso, status_excluir, status_ativo, _indicesVisiveis.Count, 6);

                _cacheGridVirtual.Add(MontarLinhaCacheVirtual(item));
                _coresGridVirtual.Add(retornoLinhaDataGrid.statusLinhaColor);
                _areasPorLinhaVisivel.Add(item.id_area_acesso);
                if (retornoLinhaDataGrid.visibilidadeLinhaDataGrid == 1)
                {
                    _indicesVisiveis.Add(indiceAbsoluto);
                }
            }
        }

        /// <summary>
        /// Inicia carregamento paginado assincrono sem bloquear a UI.
        /// </summary>
        private void cargarVirtualAssincrono(string filtro = "")
        {
            // Sem handle do grid, carrega de forma sincrona
            if (!dgvDatos.IsHandleCreated)
            {
                // Without a handle, BeginInvoke cannot post results to the grid, so the load runs
                // synchronously instead.
                cargarVirtualPaginado(filtro);
                return;
            }

            bool iniciarWorker = false;

            // Under the lock, each request increments the generation and replaces the pending
            // filter; only a request made while no worker runs starts one, and later requests are
            // picked up by that worker's loop.
            lock (_lockCargaVirtual)
            {
                // Requests made after the form has closed are ignored.
                if (_formEncerradoVirtual)
                {
                    return;
                }

                _geracaoCargaVirtual++;
                _filtroPendenteVirtual = filtro;

                if (!_cargaVirtualEmAndamento)
                {
                    _cargaVirtualEmAndamento = true;
                    iniciarWorker = true;
                }
            }

            if (iniciarWorker)
            {
                // Started outside the lock; the worker takes the lock itself when it reads the
                // pending work.
                Task.Run(new Action(ExecutarCargaVirtualWorker));
            }
        }

        /// <summary>
        /// Worker de carga: consome filtros pendentes ate ficar sem alteracoes.
        /// </summary>
        private void ExecutarCargaVirtualWorker()
        {
            try
            {
                // Each pass loads the snapshot of filter and generation taken at its start.
                while (true)
                {
                    string filtroAtual;
                    int geracaoAtual;

                    lock (_lockCargaVirtual)
                    {
                        filtroAtual = _filtroPendenteVirtual;
                        geracaoAtual = _geracaoCargaVirtual;
                    }

                    // Returns early at the next page boundary if a newer request or the form
                    // closing has made this generation stale.
                    ProcessarCargaCompletaAssincrona(filtroAtual, geracaoAtual);

                    // Se houve novo filtro durante a carga, executa novamente.
                    // Tambem encerra quando o form foi fechado.
                    lock (_lockCargaVirtual)
                    {
                        // The worker exits only if no request arrived during the pass. For
                        // example, if the pass ran generation 3 while two searches raised it to 5,
                        // the loop runs again with the filter of generation 5, and generation 4 is
                        // never loaded. Clearing the flag inside this lock means any request made
                        // after this point starts a new worker.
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
                // The failure is only written to the console; the flag is reset so the next
                // request can start a fresh worker, but the failed load is not retried.
                Console.WriteLine("Falha na carga assincrona do grid: " + ex.Message);
                lock (_lockCargaVirtual)
                {
                    _cargaVirtualEmAndamento = false;
                }
            }
        }

        /// <summary>
        /// Executa a carga completa paginada e aplica ao cache.
        /// </summary>
        private void ProcessarCargaCompletaAssincrona(string filtro, int geracao)
        {
            // The local ranking cache and complexClass instance keep this background code away
            // from the form's dictionaries, which are used on the UI thread.
            Dictionary<int, int> cachePosicaoRankingPorAreaLocal = new Dictionary<int, int>();
            LANLENOR.Class.complexClass objClassComplexClassLocal = new LANLENOR.Class.complexClass();

            // The total only scales the progress bar; the loop ends on a short or empty page, as
            // in cargarVirtualPaginado.
            int totalParaCarga = mclassTblAsync.consultaTotal(filtro);
            // 5% marks the count query as finished.
            AtualizarProgressoCargaVirtual(5, geracao);

            int offset = 0;
            int totalVisiveisLocal = 0;
            List<LANLENOR.GetSetManagement.GetSetGlobal> pagina;

            do
            {
                // Checked before each page query, so a superseded or closed load stops within one
                // page.
                lock (_lockCargaVirtual)
                {
                    if (_formEncerradoVirtual || geracao != _geracaoCargaVirtual)
                    {
                        return;
                    }
                }

                pagina = mclassTblAsync.consultaPaginada(filtro, _pageSizeVirtual, offset);
                if (pagina.Count == 0) break;

                // Pages share 90% of the bar after the first 5%, and Math.Max avoids dividing by a
                // zero total. With 1000 rows, page size 200 and offset 400, the base is 5 +
                // 90*400/1000 = 41 and the page share is 90*200/1000 = 18, so the bar shows 44 (41
                // + 3.6, truncated) before the page is built and 59 after it.
                double progressoBasePagina = 5d + ((90d * offset) / Math.Max(1, totalParaCarga));
                double progressoPagina = (90d * pagina.Count) / Math.Max(1, totalParaCarga);

                AtualizarProgressoCargaVirtual((int)(progressoBasePagina + (progressoPagina * 0.2d)), geracao);

                // Prepara o lote completo da pagina antes de aplicar na UI (atualizacao em lote)
                List<string[]> linhasPagina = new List<string[]>(pagina.Count);
                List<int> areasPagina = new List<int>(pagina.Count);
                // Built in local lists so the UI thread receives the whole page in one posted call
                // instead of one call per row.
                List<int> visiveisPagina = new List<int>();
                List<Color> coresPagina = new List<Color>(pagina.Count);

                for (int i = 0; i < pagina.Count; i++)
                {
                    LANLENOR.GetSetManagement.GetSetGlobal item = pagina[i];
                    int indiceAbsoluto = offset + i;

                    // The ranking cache lives only for this pass, so each new search queries each
                    // area's ranking again.
                    int idAreaAcesso = item.id_area_acesso;
                    int posicaoRankingAreaAcesso;
                    if (!cachePosicaoRankingPorAreaLocal.TryGetValue(idAreaAcesso, out posicaoRankingAreaAcesso))
                    {
                        posicaoRankingAreaAcesso = objClassComplexClassLocal.ObterPosicaoRanking(idAreaAcesso);
                        cachePosicaoRankingPorAreaLocal[idAreaAcesso] = posicaoRankingAreaAcesso;
                    }

                    int status_excluir = item.tima_excluir;
                    int status_ativo = item.tima_ativo;

                    // totalVisiveisLocal counts visible rows across this load's pages and stands
                    // in for _indicesVisiveis.Count, which only the UI thread changes.
                    LANLENOR.GetSetManagement.GetSetGlobal retornoLinhaDataGrid =
                        objClassComplexClassLocal.getVisibilidadeLinhaDataGrid(indiceAbsoluto, posicaoRankingAreaAcesso, status_excluir, status_ativo, totalVisiveisLocal, 6);

                    // Every record is kept, hidden or not, so absolute indices line up with cache
                    // positions after the page is appended.
                    linhasPagina.Add(MontarLinhaCacheVirtual(item));
                    areasPagina.Add(item.id_area_acesso);
                    coresPagina.Add(retornoLinhaDataGrid.statusLinhaColor);
                    if (retornoLinhaDataGrid.visibilidadeLinhaDataGrid == 1)
                    {
                        // These are absolute indices, so they match the cache positions once the
                        // page is appended on the UI thread.
                        visiveisPagina.Add(indiceAbsoluto);
                        totalVisiveisLocal += 1;
                    }
                }

                // Aplica a pagina inteira na UI em um unico lote
                AplicarPaginaVirtualNaUI(linhasPagina, areasPagina, visiveisPagina, coresPagina, geracao);

                AtualizarProgressoCargaVirtual((int)(progressoBasePagina + progressoPagina), geracao);

                offset += pagina.Count;
            }
            while (pagina.Count >= _pageSizeVirtual);

            // 100% is posted even when the filter matched nothing.
            AtualizarProgressoCargaVirtual(100, geracao);
        }

        /// <summary>
        /// Aplica uma pagina inteira no grid virtual em uma unica operacao na UI (batch).
        /// </summary>
        private void AplicarPaginaVirtualNaUI(List<string[]> linhas, List<int> areas, List<int> visiveis, List<Color> cores, int geracao)
        {
            // Without a live handle nothing can be posted, and the page is dropped.
            if (!dgvDatos.IsHandleCreated || dgvDatos.IsDisposed)
            {
                return;
            }

            try
            {
                // BeginInvoke queues the delegate on the grid's thread and returns at once; the
                // queued calls run in order, so pages are appended in offset order.
                dgvDatos.BeginInvoke(new MethodInvoker(delegate ()
                {
                    lock (_lockCargaVirtual)
                    {
                        // Checked again on the UI thread because cargarVirtual may have cleared
                        // the caches for a newer load after this page was posted; appending it
                        // then would mix old rows into the new list.
                        if (_formEncerradoVirtual || geracao != _geracaoCargaVirtual)
                        {
                            return;
                        }
                    }

                    // Position of the first new grid row, used to redraw only this page's rows.
                    int indiceInicioPagina = _indicesVisiveis.Count;

                    // Adiciona o lote inteiro ao cache e aos visiveis de uma vez
                    _cacheGridVirtual.AddRange(linhas);
                    // The four lists grow together: the cache, colours and areas by the page's
                    // record count, and the index list by its visible count only.
                    _coresGridVirtual.AddRange(cores);
                    _areasPorLinhaVisivel.AddRange(areas);
                    _indicesVisiveis.AddRange(visiveis);

                    // Define a contagem e forca redesenho apenas das novas linhas
                    dgvDatos.RowCount = _indicesVisiveis.Count;
                    // Raising RowCount adds rows at the end, and invalidating them makes them ask
                    // for values right away; for example, with 150 visible rows followed by a page
                    // of 180 more, rows 150 to 329 are redrawn.
                    for (int i = indiceInicioPagina; i < _indicesVisiveis.Count && i < dgvDatos.RowCount; i++)
                    {
                        if (i >= 0)
                        {
                            dgvDatos.InvalidateRow(i);
                        }
                    }

                    // The total shows the visible rows so far, so it rises page by page.
                    tslTotalResultado.Text = LANLENOR.Class.LanguageManager.T("comum_total_prefijo") + _indicesVisiveis.Count.ToString();

                    // Mantem cache de CRUD quente para o restante das linhas
                    PreaquecerCachePermissaoCRUDPorAreas(areas);
                }));
            }
            catch (ObjectDisposedException ex)
            {
                // The form closing between the handle check and BeginInvoke can throw; a page in
                // that case is only logged and skipped.
                Console.WriteLine("Apply de pagina virtual ignorado (objeto descartado): " + ex.Message);
            }
            catch (InvalidOperationException ex)
            {
                Console.WriteLine("Apply de pagina virtual ignorado (UI indisponivel): " + ex.Message);
            }
        }

        /// <summary>
        /// Atualiza a barra de progresso da carga virtual de forma segura.
        /// </summary>
        private void AtualizarProgressoCargaVirtual(int percentual, int geracao)
        {
            // Clamped to 0..100, the range the percentage label assumes; a value outside the bar's
            // range would make the Value setter throw.
            if (percentual < 0) percentual = 0;
            if (percentual > 100) percentual = 100;

            // Posted through the form instead of the grid; without a handle, the update is
            // dropped.
            if (!this.IsHandleCreated || this.IsDisposed)
            {
                return;
            }

            try
            {
                this.BeginInvoke(new MethodInvoker(delegate ()
                {
                    lock (_lockCargaVirtual)
                    {
                        // Stale generations cannot move the bar; for example, an old load's 59%
                        // arriving after a new load reset it to 0 is ignored.
                        if (_formEncerradoVirtual || geracao != _geracaoCargaVirtual)
                        {
                            return;
                        }
                    }

                    // Skipping an unchanged value avoids setting the bar again when the same
                    // percentage is posted twice.
                    if (toolStripProgressBar.Value != percentual)
                    {
                        toolStripProgressBar.Value = percentual;
                    }

                    toolStripLabel.Text = percentual.ToString() + "%";
                }));
            }
            catch (ObjectDisposedException)
            {
                // Form fechou durante a carga
            }
            catch (InvalidOperationException)
            {
                // Handle indisponivel (form em descarte)
            }
        }

        /// <summary>
        /// Handler de fechamento: sinaliza cancelamento de tasks background para evitar
        /// atualizacao de UI descartada.
        /// </summary>
        private void frmTipoMaquina_FormClosedVirtual(object sender, FormClosedEventArgs e)
        {
            // Set under the same lock the worker reads, so the next page check in
            // ProcessarCargaCompletaAssincrona and any queued UI update see it and stop.
            lock (_lockCargaVirtual)
            {
                _formEncerradoVirtual = true;
            }
        }

        /// <summary>
        /// Converte um registro para vetor de strings do cache virtual.
        /// </summary>
        private string[] MontarLinhaCacheVirtual(LANLENOR.GetSetManagement.GetSetGlobal item)
        {
            // The element order has to match Col1, Col2 and Col3, because CellValueNeeded picks by
            // column index; a null comment becomes an empty cell.
            return new string[]
            {
                item.id_tipo_maquina.ToString(),
                item.tima_nome,
                item.tima_comentario ?? ""
            };
        }

        /// <summary>
        /// Entrega valores para o grid quando no modo virtual.
        /// </summary>
        private void dgvDatos_CellValueNeeded(object sender, DataGridViewCellValueEventArgs e)
        {
            if (!_usarGridVirtual)
            {
                return;
            }

            // Each lookup is bounds-checked, so a row requested while pages are still arriving, or
            // just after a reset, gets no value instead of throwing.
            if (e.RowIndex < 0 || e.RowIndex >= _indicesVisiveis.Count)
            {
                return;
            }

            // Two-step lookup: grid row to record position through _indicesVisiveis, then record
            // position to its three strings.
            int indice = _indicesVisiveis[e.RowIndex];

            if (indice < 0 || indice >= _cacheGridVirtual.Count)
            {
                return;
            }

            string[] linha = _cacheGridVirtual[indice];
            if (linha == null)
            {
                return;
            }

            // The column guard also covers any column beyond the three cached strings.
            if (e.ColumnIndex < 0 || e.ColumnIndex >= linha.Length)
            {
                return;
            }

            e.Value = linha[e.ColumnIndex];
        }

        /// <summary>
        /// Aplica cor da linha (status) no modo virtual.
        /// </summary>
        private void dgvDatos_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            if (!_usarGridVirtual)
            {
                return;
            }

            if (e.RowIndex < 0 || e.RowIndex >= _indicesVisiveis.Count)
            {
                return;
            }

            // The colour uses the same record position as the text; colours of hidden records are
            // stored but never looked up.
            int indice = _indicesVisiveis[e.RowIndex];
            if (indice < 0 || indice >= _coresGridVirtual.Count)
            {
                return;
            }

            e.CellStyle.BackColor = _coresGridVirtual[indice];
        }

        /// <summary>
        /// Debounce da busca em modo virtual por tipo de máquina.
        /// </summary>
        private void ReiniciarDebounceBusca()
        {
            // Creates the timer if the grid has not been configured yet, so Stop and Start below
            // always have a timer.
            if (_timerBuscaVirtual == null)
            {
                ConfigurarGridVirtual();
            }

            // Stop followed by Start restarts the 250 ms wait; typing three letters quickly fires
            // one Tick 250 ms after the last key, so only one load runs.
            _timerBuscaVirtual.Stop();
            _timerBuscaVirtual.Start();
        }

        /// <summary>
        /// Executa a busca após o intervalo de debounce.
        /// </summary>
        private void timerBuscaVirtual_Tick(object sender, EventArgs e)
        {
            // Stopped first, so the timer acts as a one-shot until the next keystroke.
            _timerBuscaVirtual.Stop();
            // The text is trimmed, so leading or trailing spaces do not start a different search;
            // an empty box loads with the same empty filter as the initial load.
            cargar(txt_buscar.Text.Trim());
        }

        /// <summary>
        /// Ativa double buffering do grid para reduzir cintilação no redimensionamento.
        /// </summary>
        private void AtivarDoubleBufferGrid()
        {
            try
            {
                // DoubleBuffered is protected on Control, so it is set through reflection with
                // NonPublic binding.
                typeof(DataGridView).InvokeMember(
                    "DoubleBuffered",
                    System.Reflection.BindingFlags.SetProperty | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic,
                    null,
                    dgvDatos,
                    new object[] { true });
            }
            catch (Exception ex)
            {
                // A failure only costs smoother repainting; it is logged and the grid keeps
                // working.
                Console.WriteLine("Falha ao ativar DoubleBuffered no dgvDatos: " + ex.Message);
            }
        }

        /// <summary>
        /// Carrega os dados do registro clicado e atualiza permissões da tela.
        /// </summary>
        private void dgvDatos_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // Same fixed positions as cargarBotao; here the area comes from the clicked record
            // instead of the logged-in user.
            int posicaoIDFomularioMatrizParteSistema = 6;
            int posicaoColunaLeituraPermissaoSistema = 1;
            int posicaoColunaLeituraPostoAcesso = 1;

            if (e.RowIndex >= 0)
            {
                DataGridViewRow row = this.dgvDatos.Rows[e.RowIndex];
                // Cells are read by column name; in virtual mode these values come from
                // CellValueNeeded, which means from the cached strings.
                txt_Id.Text = Convert.ToString(row.Cells["Col1"].Value);
                txt_Descricao.Text = Convert.ToString(row.Cells["Col2"].Value);
                txt_Comentario.Text = Convert.ToString(row.Cells["Col3"].Value);

                int idAreaAcessoRegistro;
                // If the record's area cannot be found, the fields stay filled but the buttons
                // keep their previous visibility.
                if (!TentarObterAreaAcessoDaLinha(e.RowIndex, out idAreaAcessoRegistro))
                {
                    return;
                }

                LANLENOR.GetSetManagement.GetSetGlobal retornoVisibilidadeBotoesCRUDSistema = ResolverPermissaoCRUDPorAreaAcesso(
                    posicaoIDFomularioMatrizParteSistema,
                    posicaoColunaLeituraPermissaoSistema,
                    posicaoColunaLeituraPostoAcesso,
                    idAreaAcessoRegistro);

                // Buttons removed in selector mode stay off the strip even though Visible is set
                // here.
                this.tsbAdicinar.Visible = retornoVisibilidadeBotoesCRUDSistema.visibilidadeTSBbAdicinar;
                this.tsbAlterar.Visible = retornoVisibilidadeBotoesCRUDSistema.visibilidadeTSBAlterar;
                this.tsbExcluir.Visible = retornoVisibilidadeBotoesCRUDSistema.visibilidadeTSBExcluir;
                this.tsbExcluirPerm.Visible = retornoVisibilidadeBotoesCRUDSistema.visibilidadeTSBExcluirPerm;
                this.tsbRecuperarExcluido.Visible = retornoVisibilidadeBotoesCRUDSistema.visibilidadeTSBRecuperarExcluido;
            }
        }

        /// <summary>
        /// Obtem id_area_acesso da linha visivel atual, tanto no modo paginado quanto no legado.
        /// </summary>
        private bool TentarObterAreaAcessoDaLinha(int rowIndex, out int idAreaAcesso)
        {
            // In virtual mode the grid row is first mapped to its record position, because the
            // area list holds every record, visible or not; with _indicesVisiveis = [0, 2], row 1
            // reads area entry 2. In the legacy path the list already has one entry per grid row.
            idAreaAcesso = 0;

            if (_usarGridVirtual)
            {
                if (rowIndex < 0 || rowIndex >= _indicesVisiveis.Count)
                {
                    return false;
                }

                int indiceReal = _indicesVisiveis[rowIndex];
                if (indiceReal < 0 || indiceReal >= _areasPorLinhaVisivel.Count)
                {
                    return false;
                }

                idAreaAcesso = _areasPorLinhaVisivel[indiceReal];
                return true;
            }

            if (rowIndex < 0 || rowIndex >= _areasPorLinhaVisivel.Count)
            {
                return false;
            }

            idAreaAcesso = _areasPorLinhaVisivel[rowIndex];
            return true;
        }

        /// <summary>
        /// Adiciona um novo tipo de máquina após confirmar.
        /// </summary>
        private void tsbAdicinar_Click(object sender, EventArgs e)
        {
            // Adding needs a Yes on a dialog whose default button is No.
            if (MessageBox.Show(LANLENOR.Class.LanguageManager.T("mb_19dbfdaab8"),
                LANLENOR.Class.LanguageManager.T(""), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                // The fields are copied before the checks, so the duplicate conditions use the
                // trimmed name.
                cargarDatos();

                LANLENOR.Class.complexClass objComplexClass = new LANLENOR.Class.complexClass();
                // Conditions are triples of column, operator and value: the same name within the
                // logged-in user's company.
                List<Tuple<string, string, string>> conditions = new List<Tuple<string, string, string>>
                {
                    Tuple.Create("tima_nome", "=", elementList.tima_nome),
                    Tuple.Create("tima_fk_id_company", "=", GlobalVariables.id_empresaUsuarioLogado.ToString()),
                };

                // Both an exact match and a match from the second, near-name check block the
                // insert; either one shows the information message and nothing is saved.
                bool registroAtivoDuplicado = objComplexClass.fa_EntidadeExiste("tipo_maquina", conditions);
                bool registroQuaseDuplicadoAtivo = objComplexClass.fa_EntidadeExisteTesteLevenshtein("tipo_maquina", conditions);

                if (!registroAtivoDuplicado && !registroQuaseDuplicadoAtivo)
                {
                    if (mclassTbl.agregar(elementList))
                    {
                        // cargar is called with no filter, so the grid reloads in full whatever
                        // the search box holds.
                        cargar();
                        limparDatos();
                    }
                    else
                    {
                        MessageBox.Show(LANLENOR.Class.LanguageManager.T(""), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                else
                {
                    MessageBox.Show(LANLENOR.Class.LanguageManager.T(""), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }

        /// <summary>
        /// Converte os campos da tela em um objeto de tipo de máquina.
        /// </summary>
        private void cargarDatos()
        {
            // An empty id becomes 0; txt_Id is read-only and is filled from the numeric id in
            // Col1, so int.Parse receives either that number or nothing.
            if (txt_Id.Text.Trim() != "")
            {
                elementList.id_tipo_maquina = int.Parse(txt_Id.Text.Trim());
            }
            else
            {
                elementList.id_tipo_maquina = 0;
            }

            // Name and comment are trimmed; the KeyPress handler has already uppercased any
            // letters that were typed.
            elementList.tima_nome = txt_Descricao.Text.Trim();
            elementList.tima_comentario = txt_Comentario.Text.Trim();
        }

        /// <summary>
        /// Limpa os campos do formulário.
        /// </summary>
        private void limparDatos()
        {
            txt_Id.Text = "";
            txt_Descricao.Text = "";
            txt_Comentario.Text = "";
        }

        /// <summary>
        /// Exclui permanentemente o registro selecionado.
        /// </summary>
        private void tsbExcluirPerm_Click(object sender, EventArgs e)
        {
            // Works on the record last clicked in the grid; without one there is nothing to
            // delete.
            if (txt_Id.Text.Trim() == "")
            {
                MessageBox.Show(LANLENOR.Class.LanguageManager.T("mb_11286bc617"), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            cargarDatos();

            // Links are queried before the user is asked, so a record still referenced from
            // codigo_produto, arquivo or desenho_tecnico is refused without a confirmation prompt.
            ResultadoConsultaVinculos consultaVinculos = new complexClass().consultarVinculosInternos(
                _mapaVinculosInternosTipoMaquina,
                elementList.id_tipo_maquina);

            // Only a Sucesso result lets the flow continue; any other status shows a warning and
            // stops before deletion.
            if (consultaVinculos.Status != StatusConsultaVinculos.Sucesso)
            {
                MessageBox.Show(LANLENOR.Class.LanguageManager.T(""), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // Existing links are listed for the user through FormatarListaVinculos.
            if (consultaVinculos.Vinculos.Count > 0)
            {
                MessageBox.Show(LANLENOR.Class.LanguageManager.T("") + LANLENOR.Class.LanguageManager.T("")
                    + complexClass.FormatarListaVinculos(consultaVinculos.Vinculos),
                    GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            if (MessageBox.Show(LANLENOR.Class.LanguageManager.T(""),
                GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                // The delete call receives the link map again and can still report
                // BloqueadoPorVinculos, so links are checked once more at delete time.
                ResultadoExclusaoPermanente resultadoExclusao = new complexClass().excluirPermanenteComGuardaVinculos(
                    "tipo_maquina",
                    "id_tipo_maquina",
                    elementList.id_tipo_maquina,
                    _mapaVinculosInternosTipoMaquina);

                // Only Sucesso reloads the grid and clears the fields; each failure status leaves
                // them as they are.
                if (resultadoExclusao.Status == StatusExclusaoPermanente.Sucesso)
                {
                    cargar();
                    limparDatos();
                }
                else if (resultadoExclusao.Status == StatusExclusaoPermanente.BloqueadoPorVinculos)
                {
                    // The links are listed only when the result carries any; otherwise a general
                    // warning is shown.
                    MessageBox.Show(resultadoExclusao.Vinculos.Count > 0
                        ? LANLENOR.Class.LanguageManager.T("mb_7110f0372c") + complexClass.FormatarListaVinculos(resultadoExclusao.Vinculos)
                        : LANLENOR.Class.LanguageManager.T(""),
                        GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                else if (resultadoExclusao.Status == StatusExclusaoPermanente.FalhaVerificacao)
                {
                    MessageBox.Show(LANLENOR.Class.LanguageManager.T(""),
                        GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                else
                {
                    MessageBox.Show(LANLENOR.Class.LanguageManager.T(""), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Atualiza os dados exibidos no grid.
        /// </summary>
        private void tsbAtualizar_Click(object sender, EventArgs e)
        {
            // Refresh keeps the current search text as the filter.
            this.cargar(this.txt_buscar.Text.Trim());
        }

        /// <summary>
        /// Fecha o formulário atual.
        /// </summary>
        private void tsbSair_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Limpa os campos principais do formulário.
        /// </summary>
        private void tsbClearUpload_Click(object sender, EventArgs e)
        {
            // Only the id and the description are cleared; the comment field keeps its text.
            txt_Id.Text = "";
            txt_Descricao.Text = "";
        }

        /// <summary>
        /// Atualiza o registro selecionado após confirmação.
        /// </summary>
        private void tsbAlterar_Click(object sender, EventArgs e)
        {
            // An update needs a non-empty description.
            if (!this.validaDados())
            {
                return;
            }

            if (MessageBox.Show(LANLENOR.Class.LanguageManager.T("mb_6682612c56"),
                LANLENOR.Class.LanguageManager.T(""), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                cargarDatos();

                LANLENOR.Class.complexClass objComplexClass = new LANLENOR.Class.complexClass();
                // The id != condition excludes the record itself, so saving it with an unchanged
                // name does not count as a duplicate.
                List<Tuple<string, string, string>> conditions = new List<Tuple<string, string, string>>
                {
                    Tuple.Create("tima_nome", "=", elementList.tima_nome),
                    Tuple.Create("id_tipo_maquina", "!=", elementList.id_tipo_maquina.ToString()),
                    Tuple.Create("tima_fk_id_company", "=", GlobalVariables.id_empresaUsuarioLogado.ToString()),
                };

                bool registroAtivoDuplicado = objComplexClass.fa_EntidadeExiste("tipo_maquina", conditions);
                bool registroQuaseDuplicadoAtivo = objComplexClass.fa_EntidadeExisteTesteLevenshtein("tipo_maquina", conditions);

                if (!registroAtivoDuplicado && !registroQuaseDuplicadoAtivo)
                {
                    // The update goes through only when neither check finds another record of the
                    // company with that name or a near match.
                    if (mclassTbl.alterar(elementList))
                    {
                        cargar();
                        limparDatos();
                    }
                    else
                    {
                        MessageBox.Show(LANLENOR.Class.LanguageManager.T(""), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                else
                {
                    MessageBox.Show(LANLENOR.Class.LanguageManager.T(""), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }

        /// <summary>
        /// Executa a exclusão lógica do item atual após confirmação.
        /// </summary>
        private void tsbExcluir_Click(object sender, EventArgs e)
        {
            if (!this.validaDados())
            {
                return;
            }

            if (MessageBox.Show(LANLENOR.Class.LanguageManager.T(""),
                GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                // elementList is refilled so the delete uses the id currently in txt_Id.
                cargarDatos();

                // Logical delete through mclassTbl.excluir; tsbRecuperarExcluido treats a record
                // as recoverable only when its tima_excluir is 1.
                if (mclassTbl.excluir(elementList))
                {
                    cargar();
                    limparDatos();
                }
                else
                {
                    MessageBox.Show(LANLENOR.Class.LanguageManager.T(""), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Recupera o registro selecionado da lixeira após confirmação.
        /// </summary>
        private void tsbRecuperarExcluido_Click(object sender, EventArgs e)
        {
            // Recovery needs a selected record.
            if (txt_Id.Text.Trim() == "")
            {
                MessageBox.Show(LANLENOR.Class.LanguageManager.T("mb_11286bc617"), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            cargarDatos();

            int id_tipo_maquina = elementList.id_tipo_maquina;
            // The record is fetched again by id, so the decision uses the stored delete flag and
            // name, not the grid text.
            LANLENOR.GetSetManagement.GetSetGlobal retornoExcluido = mclassTbl.consultarTipoMaquinaPorId(id_tipo_maquina);

            if (retornoExcluido == null)
            {
                MessageBox.Show(LANLENOR.Class.LanguageManager.T("mb_81793b09cf"), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // Only records whose tima_excluir is 1 can be recovered; any other value is reported
            // and nothing changes.
            if (retornoExcluido.tima_excluir != 1)
            {
                MessageBox.Show(LANLENOR.Class.LanguageManager.T(""), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // Checks whether another active record, not this id, already uses the deleted record's
            // name.
            bool existeNomeAtivo = mclassTbl.fa_VerificaDuplicadoTipoMaquinaAtivo(id_tipo_maquina, retornoExcluido.tima_nome);

            // No conflict: after confirmation the record is restored under its current name.
            if (!existeNomeAtivo)
            {
                if (MessageBox.Show(LANLENOR.Class.LanguageManager.T("mb_a324da4876"),
                    GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                {
                    return;
                }

                if (mclassTbl.recuperarExcluidoTipoMaquina(id_tipo_maquina))
                {
                    cargar();
                    limparDatos();
                }
                else
                {
                    MessageBox.Show(LANLENOR.Class.LanguageManager.T("mb_81793b09cf"), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

                return;
            }

            // Conflict: Yes renames and recovers, No deletes permanently, and Cancel, the default
            // button, leaves the record as it is.
            DialogResult dialogResult = MessageBox.Show(LANLENOR.Class.LanguageManager.T("mb_a0578b28ae") + retornoExcluido.tima_nome + "'.\n"
                + LANLENOR.Class.LanguageManager.T("") + LANLENOR.Class.LanguageManager.T("")
                + LANLENOR.Class.LanguageManager.T("") + LANLENOR.Class.LanguageManager.T(""),
                GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button3);

            if (dialogResult == DialogResult.Yes)
            {
                RenomearERecuperarTipoMaquina(id_tipo_maquina, retornoExcluido.tima_nome);
            }
            else if (dialogResult == DialogResult.No)
            {
                ExcluirPermanenteTipoMaquinaRecuperacaoBloqueada(id_tipo_maquina);
            }
        }

        /// <summary>
        /// Solicita novo nome e tenta recuperar o tipo de máquina excluído.
        /// </summary>
        private void RenomearERecuperarTipoMaquina(int idTipoMaquina, string nomeAtual)
        {
            string novoNome;
            while (true)
            {
                // The box opens with the current name; Interaction.InputBox returns an empty
                // string when cancelled, which the check below treats as giving up.
                novoNome = Microsoft.VisualBasic.Interaction.InputBox(
                    LANLENOR.Class.LanguageManager.T("mb_e80cf7991e"),
                    GlobalVariables.g_TextoGeralMensagem,
                    nomeAtual);

                // Normalised to trimmed uppercase, like typed input; " prensa 2 " becomes "PRENSA
                // 2" before the duplicate check.
                novoNome = novoNome.Trim().ToUpper();

                if (novoNome == "")
                {
                    return;
                }

                // Loops until the user enters a name that no other active record uses, or gives
                // up.
                if (!mclassTbl.fa_VerificaDuplicadoTipoMaquinaAtivo(idTipoMaquina, novoNome))
                {
                    break;
                }

                MessageBox.Show(LANLENOR.Class.LanguageManager.T("") + novoNome + LANLENOR.Class.LanguageManager.T(""),
                    GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            // Recovery and rename happen in one call with the accepted name.
            if (mclassTbl.recuperarExcluidoComNovoNomeTipoMaquina(idTipoMaquina, novoNome))
            {
                cargar();
                limparDatos();
            }
            else
            {
                MessageBox.Show(LANLENOR.Class.LanguageManager.T("mb_81793b09cf"), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Exclui permanentemente um tipo de máquina que não pode ser recuperado por duplicidade ativa.
        /// </summary>
        private void ExcluirPermanenteTipoMaquinaRecuperacaoBloqueada(int idTipoMaquina)
        {
            // Asks for a second confirmation before the permanent removal.
            if (MessageBox.Show(LANLENOR.Class.LanguageManager.T(""),
                GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
            {
                return;
            }

            complexClass objClassComplexClass = new complexClass();
            // Same link guard as tsbExcluirPerm, but here any status other than Sucesso, including
            // a block by links, shows the generic error.
            if (objClassComplexClass.excluirPermanenteComGuardaVinculos("tipo_maquina", "id_tipo_maquina", idTipoMaquina, _mapaVinculosInternosTipoMaquina).Status == StatusExclusaoPermanente.Sucesso)
            {
                cargar();
                limparDatos();
            }
            else
            {
                MessageBox.Show(LANLENOR.Class.LanguageManager.T(""), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Valida se os campos obrigatórios estão preenchidos.
        /// </summary>
        private bool validaDados()
        {
            // Only the description is checked; the comment may be left empty.
            if (txt_Descricao.Text.Trim() == "")
            {
                MessageBox.Show(LANLENOR.Class.LanguageManager.T(""));
                return false;
            }
            else
                return true;
        }

        /// <summary>
        /// Replaces a lowercase KeyChar with its uppercase form before the TextBox receives it; the
        /// handler is attached to both the description box and the comment box.
        /// </summary>
        private void txt_Descricao_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (char.IsLower(e.KeyChar))
            {
                e.KeyChar = char.ToUpper(e.KeyChar);
            }
        }

        /// <summary>
        /// Row height applied to the row template in both grid modes; because it is static, a
        /// change affects every instance of this form.
        /// </summary>
        public static int ROW_HEIGTH = 20;

        // Tabelas que referenciam o tipo de máquina e bloqueiam a exclusão permanente.
        private static readonly VinculoInternoDef[] _mapaVinculosInternosTipoMaquina = new VinculoInternoDef[]
        {
            VinculoInternoDef.Direto(LANLENOR.Class.LanguageManager.T(""), "codigo_produto", "cp_fk_id_tipo_maquina"),
            VinculoInternoDef.Direto(LANLENOR.Class.LanguageManager.T(""), "arquivo", "arquivo_fk_id_tipo_maquina"),
            VinculoInternoDef.Direto(LANLENOR.Class.LanguageManager.T(""), "desenho_tecnico", "desenho_fk_id_tipo_maquina")
        };

        /// <summary>
        /// Carries the double-clicked row's three cell texts: the id, the name and the comment, in
        /// the order of Col1 to Col3.
        /// </summary>
        public class ClientSelectedEventArgs : EventArgs
        {
            public string dgvCell_0 { get; set; }
            public string dgvCell_1 { get; set; }
            public string dgvCell_2 { get; set; }
        }

    }
}
