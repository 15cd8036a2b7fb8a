/*
 * Edits alert profiles in a form built entirely in code. A virtual-mode grid on the left lists the
 * loaded records, plus a Standard item that has no database record, filtered by the search box. A
 * card on the right edits the title and two to twenty levels, each with a name, a color and a
 * start value, and shows a live preview bar. Pages are read from mFonte on a pool thread by
 * CarregarAsync and merged into mTodos, and PreencherLista rebuilds mVisiveis and the grid from
 * them. Selecting a row sets mAtual and rebuilds the card. Toolbar commands validate with
 * LerFicha, write through GravarAsync on a pool thread, then reload and reselect through
 * mEscolherDepois. A positive ChildFormOpacity switches to apoio mode, where only the list remains
 * and choosing a row raises ClientSelected and closes.
 */
using LANLENOR.Class;
using LANLENOR.GetSetManagement;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace LANLENOR
{
    /// <summary>
    /// Cadastro dos perfis de alerta: a lista paginada dos perfis à esquerda e a
    /// ficha com o título e os níveis (nome, cor e início) à direita.
    /// Em modo apoio a tela só lista e devolve o perfil escolhido por ClientSelected.
    /// </summary>
    [DesignerCategory("Code")]
    public class frmPerfilAlerta : Form, LANLENOR.Class.IFormularioTraduzivel
    {
        #region "Dados"
        /// <summary>
        /// The source of profile pages and of every write. Pagina is called inside Task.Run from
        /// CarregarAsync. Adicionar, Alterar, Excluir, ExcluirPermanente and Recuperar are called
        /// inside Task.Run from GravarAsync. So its calls run off the UI thread.
        /// </summary>
        private readonly IFontePerfilAlerta mFonte = classTblPerfilAlerta.Criar();

        /// <summary>
        /// The number of rows requested per page. ConsultarPagina treats a shorter reply as the
        /// last page. A reply of 500 rows leads to another request after the last key, and 499 ends
        /// the loop. A table of exactly 1000 kept-or-skipped rows costs a third query that returns
        /// none.
        /// </summary>
        private const int TAMANHO_PAGINA = 500;

        ///<summary>
        /// O Standard não está no banco: não tem registro nem id.
        /// </summary>
        private sealed class ItemPerfil
        {
            /// <summary>
            /// The database record. It is null only for the Standard item, so code that reaches
            /// Gravado checks EhStandard or Id first.
            /// </summary>
            public PerfilAlertaGravado Gravado;
            /// <summary>
            /// The profile that the list and the card show. It is built by gravado.Perfil() for
            /// records and by PerfilAlerta4X.Standard() for the Standard item.
            /// </summary>
            public LANLENOR.Class.PerfilAlerta4X Perfil;

            ///<summary>Sem registro é o Standard.</summary>
            public bool EhStandard
            {
                get { return Gravado == null; }
            }

            public int? Id
            {
                // Null for the Standard. Comparisons such as Id == id use lifted nullable
                // equality, so a null id never equals a record's id.
                get { return Gravado == null ? (int?)null : Gravado.Id; }
            }
        }

        /// <summary>
        /// Botoes gives the button flags for an access area. LinhaVisivel decides whether a row
        /// shows and with which background color. ConsultarPagina calls this object from a pool
        /// thread, while AtualizarBotoes and Permitido call it from the UI thread.
        /// </summary>
        private readonly PermissaoPerfilAlerta mPermissao = new PermissaoPerfilAlerta();

        /// <summary>
        /// A página sai do banco em fundo e só depois entra na lista.
        /// </summary>
        private sealed class PaginaCarregada
        {
            /// <summary>
            /// Only the records that passed every filter in ConsultarPagina, kept in the order the
            /// source returned them.
            /// </summary>
            public readonly List<PerfilAlertaGravado> Perfis = new List<PerfilAlertaGravado>();
            /// <summary>
            /// The row background per record id, as returned by LinhaVisivel. It is merged into
            /// mCorPorPerfil.
            /// </summary>
            public readonly Dictionary<int, Color> Cores = new Dictionary<int, Color>();
            /// <summary>
            /// The key and id of the last row read, even if that row was filtered out. This lets
            /// the next page continue after that row instead of reading it again.
            /// </summary>
            public string UltimaChave;
            public int UltimoId;
            /// <summary>
            /// True when the source returned fewer than TAMANHO_PAGINA rows.
            /// </summary>
            public bool Fim;
        }

        /// <summary>
        /// Built by MontarStandard in OnLoad and rebuilt in place on a language change. It is never
        /// stored in mTodos; only PreencherLista puts it into mVisiveis, at the front.
        /// </summary>
        private frmPerfilAlerta.ItemPerfil mStandard;

        /// <summary>
        /// O perfil da ficha. Fica à parte da grade, que é virtual.
        /// </summary>
        private frmPerfilAlerta.ItemPerfil mAtual;

        ///<summary>A cor de fundo de cada perfil na lista.</summary>
        private readonly Dictionary<int, Color> mCorPorPerfil = new Dictionary<int, Color>();

        /// <summary>
        /// Todos os perfis que chegaram do banco.
        /// </summary>
        private readonly List<frmPerfilAlerta.ItemPerfil> mTodos = new List<frmPerfilAlerta.ItemPerfil>();

        /// <summary>
        /// O que a busca deixou. A grade é virtual, então ela não guarda linha
        /// nenhuma: pede o valor a cada célula que entra no campo de visão.
        /// </summary>
        private readonly List<frmPerfilAlerta.ItemPerfil> mVisiveis = new List<frmPerfilAlerta.ItemPerfil>();

        /// <summary>
        /// Incremented by each CarregarAsync call. A load whose number no longer matches after an
        /// await stops without touching the lists, so a second refresh supersedes the first.
        /// </summary>
        private int mGeracaoLista;
        /// <summary>
        /// Set in OnFormClosing once closing is not cancelled. Async paths read it through
        /// TelaAtiva after every await.
        /// </summary>
        private bool mFechando;
        /// <summary>
        /// True while GravarAsync runs. It locks the card, disables the grid and commands, and
        /// makes AoMudarSelecao ignore selection changes.
        /// </summary>
        private bool mOcupado;
        /// <summary>
        /// True while pages are still arriving. AtualizarBotoes keeps Add and Alter disabled until
        /// the last page is in.
        /// </summary>
        private bool mCarregando;
        /// <summary>
        /// Becomes true with the first page of the first load. Until then AtualizarBotoes hides
        /// every write button.
        /// </summary>
        private bool mPermissaoPronta;
        /// <summary>
        /// Makes the PerfilAtual preselection in apoio mode apply to the first load only.
        /// </summary>
        private bool mJaCarregou;
        /// <summary>
        /// The id to select after the next load, set by RecarregarEscolhendo. CarregarAsync
        /// consumes it once, and it overrides the current card.
        /// </summary>
        private int? mEscolherDepois;

        /// <summary>
        /// Layout sizes in units that are passed through E before use.
        /// </summary>
        private const int ESPACO = 10;
        private const int MARGEM_FICHA = 20;
        private const int ALTURA_TITULO = 46;
        private const int ALTURA_BUSCA = 50;
        private const int ALTURA_LINHA_LISTA = 56;
        private const int ALTURA_RODAPE_LISTA = 32;
        private const int LARGURA_LISTA = 360;
        private const int ALTURA_CAMPO_TITULO = 32;

        /// <summary>
        /// Only ever compared with zero: any positive value switches the form into apoio mode. It
        /// is never applied to Opacity.
        /// </summary>
        private double mChildFormOpacity;

        public event EventHandler<ClientSelectedEventArgs> ClientSelected;

        public double ChildFormOpacity
        {
            get { return mChildFormOpacity; }
            // Set this before the form is shown, because OnLoad, ConsultarPagina and the command
            // code all read ModoApoio. The setter itself only updates taskbar visibility and the
            // minimize box.
            set
            {
                mChildFormOpacity = value;
                ShowInTaskbar = !ModoApoio;
                MinimizeBox = !ModoApoio;
            }
        }

        ///<summary>No modo apoio, o perfil que a lista abre selecionado.</summary>
        public int? PerfilAtual { get; set; }

        private bool ModoApoio
        {
            get { return ChildFormOpacity > 0f; }
        }

        private bool TelaAtiva
        {
            // False after a close that went ahead, or once the form is disposed. Async paths check
            // it after each await before touching controls.
            get { return !mFechando && !IsDisposed; }
        }
        #endregion

        #region "Construtor"
        public frmPerfilAlerta()
        {
            // The whole interface is built here, so every control exists before OnLoad applies the
            // mode, the language and the empty card.
            MontarLayout();
        }
        #endregion

        #region "Tela"
        protected override void OnLoad(EventArgs e)
        {
            // Each step runs through Executar, so a failure is logged and the later steps still
            // run. AplicarModo runs first so apoio mode hides the card and removes write buttons
            // before anything else. MontarStandard runs before any list fill so the Standard row
            // can be listed.
            base.OnLoad(e);
            Executar(AplicarModo, "AplicarModo");
            Executar(AplicarIdioma, "AplicarIdioma");
            Executar(MontarStandard, "MontarStandard");
            Executar(LimparFicha, "LimparFicha");
        }

        protected override async void OnShown(EventArgs e)
        {
            // Loading starts only after the window is visible. CarregarAsync catches and shows
            // exceptions from its page loop itself.
            base.OnShown(e);
            await CarregarAsync();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // The base call runs first so FormClosing handlers can still cancel. Only a close that
            // goes ahead marks the form as closing and drops the color menu.
            base.OnFormClosing(e);
            mFechando = !e.Cancel;
            if (mFechando)
            {
                FecharMenuCor();
            }
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Ctrl+F vai para a busca; em modo apoio, Esc fecha.
            if (keyData == (Keys.F | Keys.Control))
            {
                txt_buscar.Focus();
                txt_buscar.SelectAll();
                return true;
            }
            if (keyData == Keys.Escape && ModoApoio)
            {
                Close();
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }
        #endregion

        private void MontarStandard()
        {
            // The same ItemPerfil instance is kept and only its Perfil is replaced. References
            // held in mVisiveis and mAtual therefore stay valid and pick up the Standard built for
            // the new language.
            if (mStandard == null) mStandard = new ItemPerfil();
            mStandard.Perfil = LANLENOR.Class.PerfilAlerta4X.Standard();
        }

        /// <summary>
        /// As páginas saem do banco em fundo, cada uma a partir da chave da última
        /// linha da anterior, e a lista cresce a cada página.
        /// </summary>
        private async Task CarregarAsync()
        {
            // Picks the row to select afterwards. A pending mEscolherDepois wins; next comes
            // PerfilAtual on the first load in apoio mode; otherwise the current card is kept.
            // Each page is then read on a pool thread, merged into mTodos and the grid refilled,
            // until a short page ends the loop.
            int geracao = ++mGeracaoLista;
            int? idAtual = mAtual == null ? (int?)null : mAtual.Id;
            bool standardAtual = mAtual != null && mAtual.EhStandard;
            if (mEscolherDepois.HasValue)
            {
                idAtual = mEscolherDepois;
                standardAtual = false;
                mEscolherDepois = null;
            }
            else if (ModoApoio && !mJaCarregou)
            {
                idAtual = PerfilAtual;
                standardAtual = !idAtual.HasValue;
            }

            var primeira = true;
            // While searching, each page refills the list but changes the card only once the
            // target is found or the last page arrives. Example: a target on the third page leaves
            // the old card in place through pages one and two, then selects it. If no page holds
            // it, the last page clears the card.
            var procurando = idAtual.HasValue || standardAtual;
            var depoisDe = string.Empty;
            var depoisDoId = 0;
            var visiveis = 0;

            // Progress shows 0 now and 60 after each page that is not the last. The finally block
            // sets it to 100.
            mCarregando = true;
            MostrarProgresso(0);
            try
            {
                while (true)
                {
                    // Copies for the lambda, so the closure does not see depoisDe, depoisDoId or
                    // visiveis after the loop advances them.
                    var inicio = depoisDe;
                    var id = depoisDoId;
                    var indice = visiveis;
                    var pagina = await Task.Run(() => ConsultarPagina(inicio, id, indice));
                    // After the await the form may be closed, or a newer load may have started. In
                    // either case this load quits without touching anything.
                    if (!TelaAtiva || geracao != mGeracaoLista) return;

                    if (primeira)
                    {
                        // Clearing waits for the first new page, so a refresh never shows an empty
                        // list while the query runs.
                        mTodos.Clear();
                        mCorPorPerfil.Clear();
                        // From here on, AtualizarBotoes stops hiding the write buttons and applies
                        // the permission flags.
                        mPermissaoPronta = true;
                    }
                    foreach (var cor in pagina.Cores)
                    {
                        mCorPorPerfil[cor.Key] = cor.Value;
                    }

                    foreach (var gravado in pagina.Perfis)
                    {
                        mTodos.Add(new ItemPerfil { Gravado = gravado, Perfil = gravado.Perfil() });
                    }
                    // A running count of kept profiles. It is passed to the next query as the
                    // index at which that page's rows start.
                    visiveis += pagina.Perfis.Count;

                    if (procurando)
                    {
                        // The Standard is never in the database, so it counts as found
                        // immediately. A final page also ends the search even without a match,
                        // which makes PreencherLista clear the card.
                        var encontrou = standardAtual || mTodos.Exists(x => x.Id == idAtual) || pagina.Fim;
                        PreencherLista(idAtual, standardAtual, encontrou);
                        procurando = !encontrou;
                    }
                    else
                    {
                        // Used once the target is found, or when there was none. Later pages keep
                        // the current selection and scroll position; only a first page may change
                        // the card.
                        PreencherLista(mAtual == null ? (int?)null : mAtual.Id,
                            mAtual != null && mAtual.EhStandard, primeira);
                    }
                    primeira = false;
                    mJaCarregou = true;

                    if (pagina.Fim) break;

                    depoisDe = pagina.UltimaChave;
                    depoisDoId = pagina.UltimoId;
                    MostrarProgresso(60);
                }
            }
            catch (Exception exErro)
            {
                // Errors are shown only while the form is open. The finally block still runs
                // either way.
                if (TelaAtiva) LANLENOR.Class.ErroHelper.Mostrar(exErro, "frmPerfilAlerta.CarregarAsync", this);
            }
            finally
            {
                // Only the current load resets the busy state and buttons. A superseded load
                // therefore cannot clear mCarregando for the load that replaced it.
                if (TelaAtiva && geracao == mGeracaoLista)
                {
                    mCarregando = false;
                    MostrarProgresso(100);
                    AtualizarBotoes();
                }
            }
        }

        /// <summary>
        /// Lê uma página da fonte e deixa só os perfis que a tela pode mostrar.
        /// </summary>
        private PaginaCarregada ConsultarPagina(string depoisDe, int depoisDoId, int indice)
        {
            // Runs on a pool thread and reads no control. A row is skipped when it has fewer than
            // two levels, when apoio mode meets a deleted or inactive record, or when LinhaVisivel
            // rejects it. The key and id fields still advance past skipped rows.
            var pagina = new PaginaCarregada();
            if (!ModoApoio)
            {
                mPermissao.Botoes(gv.GlobalVariables.g_IdAreaAcesso);
            }
            var perfis = mFonte.Pagina(depoisDe, depoisDoId, TAMANHO_PAGINA);
            // The end is judged on the raw row count, before filtering. A full page of 500 where
            // every row is skipped still leads to another request.
            pagina.Fim = perfis.Count < TAMANHO_PAGINA;
            foreach (var gravado in perfis)
            {
                pagina.UltimaChave = gravado.ChaveDaPagina;
                pagina.UltimoId = gravado.Id;
                // Perfil de alerta tem pelo menos duas faixas.
                if (gravado.Niveis.Count < 2) continue;
                if (ModoApoio && (gravado.Excluido || !gravado.Ativo)) continue;

                Color cor;
                // The index passed counts all profiles kept so far, not just this page. With 480
                // kept earlier, the third row kept on this page is passed 480 + 2 = 482.
                if (!mPermissao.LinhaVisivel(gravado, indice + pagina.Perfis.Count, out cor)) continue;

                if (!ModoApoio)
                {
                    mPermissao.Botoes(gravado.IdAreaAcesso);
                }
                pagina.Cores[gravado.Id] = cor;
                pagina.Perfis.Add(gravado);
            }
            return pagina;
        }

        private void Selecionar(ItemPerfil item)
        {
            // The color menu closes first because the level rows it edits are about to be rebuilt.
            FecharMenuCor();
            mAtual = item;
            PreencherFicha();
            AtualizarBotoes();
        }

        /// <summary>
        /// Em modo apoio, devolve o perfil à tela chamadora. Id vazio é o Standard.
        /// </summary>
        private void Escolher(ItemPerfil item)
        {
            // Outside apoio mode, double-click and Enter do nothing here. The event carries a null
            // id for the Standard, and the dialog result is set before Close so the caller sees
            // OK.
            if (!ModoApoio || item == null) return;
            OnClientSelected(new ClientSelectedEventArgs(item.Id, item.Perfil.Titulo));
            DialogResult = DialogResult.OK;
            Close();
        }

        protected virtual void OnClientSelected(ClientSelectedEventArgs e)
        {
            // The local copy keeps the null check and the call on the same delegate, even if a
            // handler is removed in between.
            var eventoLocal = ClientSelected;
            if (eventoLocal != null) eventoLocal(this, e);
        }

        private static void Executar(Action passo, string nome)
        {
            try
            {
                // Failures are only logged through ErroHelper.Registrar and no message is shown.
                // Event handlers and layout steps in this form go through here.
                passo();
            }
            catch (Exception exErro)
            {
                LANLENOR.Class.ErroHelper.Registrar(exErro, "frmPerfilAlerta." + nome);
            }
        }

        private async void ExecutarAsync(Func<Task> passo, string nome)
        {
            try
            {
                // Used for toolbar commands. Errors from the async work are shown to the user
                // unless the form has closed in the meantime.
                await passo();
            }
            catch (Exception exErro)
            {
                if (TelaAtiva) LANLENOR.Class.ErroHelper.Mostrar(exErro, "frmPerfilAlerta." + nome, this);
            }
        }

        #region "Layout"
        /// <summary>
        /// Forwards to mEstilo, which MontarLayout creates before any call here.
        /// </summary>
        private int E(int px) { return mEstilo.E(px); }

        private Estilo4X mEstilo;
        private ToolTip mDica;

        private readonly DataGridView dgvDatos = new DataGridView();
        private readonly TextBox txt_buscar = new TextBox();
        private readonly TextBox txtTitulo = new TextBox();

        private static readonly Color CorIconeAlerta = Color.FromArgb(212, 154, 0);
        /// <summary>
        /// Twenty-four entries, shown as three rows of eight in PainelCor. ProximaCor hands them to
        /// new levels in this order.
        /// </summary>
        private static readonly string[] PALETA = new string[]
        {
            "#1F9D63", "#2BB3A3", "#2F80ED", "#5B3FD6", "#6E56CF", "#D49A00", "#E8590C", "#C42B1C",
            "#8E1E3F", "#0F7490", "#1D6FD8", "#7C3AED", "#A16207", "#C2410C", "#C8143C", "#4B5563",
            "#86EFAC", "#5EEAD4", "#93C5FD", "#C4B5FD", "#FDE68A", "#FDBA74", "#FCA5A5", "#D1D5DB"
        };
        private Image mIconeAlerta;
        private Image mIconeNovoNivel;
        /// <summary>
        /// The hit area of the add-level link, recomputed on every card paint. The mouse handlers
        /// on pnlFicha test against the last painted value, which is empty whenever no level may be
        /// added.
        /// </summary>
        private Rectangle mAreaNovoNivel;

        private PainelEstilo4X pnlEspacoLista;
        private PainelEstilo4X pnlCartaoLista;
        private PainelEstilo4X pnlCabecalhoLista;
        private PainelEstilo4X pnlBuscaLista;
        private PainelEstilo4X pnlRodapeLista;
        private PainelEstilo4X pnlFicha;
        private MolduraCampos4X mMolduraLista;
        private MolduraCampos4X mMolduraFicha;
        private ColunasNivel ColunasDosNiveis(int largura)
        {
            var col = default(ColunasNivel);
            // Columns are laid out right to left from the row width. Taking E(n) as n with a width
            // of 600: Remover at 570, Até at 466 with width 96, Início at 302 with width 150, Nome
            // at 46 with width 244. Below a width of 436 the name width holds at its minimum of
            // 80.
            col.Remover = largura - E(30);
            col.LarguraAte = E(96);
            col.Ate = col.Remover - E(8) - col.LarguraAte;
            col.LarguraInicio = E(150);
            col.Inicio = col.Ate - E(14) - col.LarguraInicio;
            col.Nome = E(46);
            col.LarguraNome = Math.Max(E(80), col.Inicio - E(12) - col.Nome);
            return col;
        }

        private const int ALTURA_LINHA_NIVEL = 40;
        private const int ALTURA_CAMPO_NIVEL = 28;
        /// <summary>
        /// The cap for the start of an added level. LerFicha accepts the same 99999.99 as the
        /// highest start.
        /// </summary>
        private const double INICIO_MAXIMO = 99999.99;

        private PainelEstilo4X pnlNiveis;
        /// <summary>
        /// One entry per level row, in level order, at most 20. Index 0 is treated everywhere as
        /// starting at zero.
        /// </summary>
        private readonly List<LinhaNivel> mLinhas = new List<LinhaNivel>();
        private ToolStripDropDown mMenuCor;
        /// <summary>
        /// The row whose swatch is drawn with the accent border while the color menu is open for
        /// it.
        /// </summary>
        private LinhaNivel mLinhaDoMenu;

        private Image mIconeRemover;
        private Image mIconeRemoverSobre;
        private Image mIconeRemoverApagado;

        /// <summary>
        /// Set while code changes the grid selection, so SelectionChanged does not reopen the card.
        /// </summary>
        private bool mPreenchendo;
        /// <summary>
        /// Set while code writes into the card's text boxes, so the title, name and start handlers
        /// skip their relayout.
        /// </summary>
        private bool mPreenchendoFicha;

        private void MontarLayout()
        {
            Name = "frmPerfilAlerta";
            AutoScaleMode = AutoScaleMode.None;
            Font = SystemFonts.MessageBoxFont;
            BackColor = Estilo4X.FundoArea;
            KeyPreview = true;
            StartPosition = FormStartPosition.CenterScreen;
            // mEstilo must exist before AjustarJanela and before every E call below.
            mEstilo = new Estilo4X(Estilo4X.EscalaDaTela());
            mDica = mEstilo.Guardar(new ToolTip());
            mIconeAlerta = mEstilo.Icone("alerta", 16, CorIconeAlerta, Tema4X.Fundo);
            mIconeNovoNivel = mEstilo.Icone("adicionar", 16, Tema4X.Acento, Tema4X.Fundo);
            Icone4X.Aplicar(this);
            AjustarJanela();

            var pnlRaiz = Estilo4X.NovoPainel("pnlRaiz", Estilo4X.FundoArea, DockStyle.Fill);
            pnlRaiz.Padding = new Padding(E(ESPACO));
            MontarLista();
            MontarFicha();
            pnlEspacoLista = Estilo4X.NovoPainel("pnlEspacoLista", Estilo4X.FundoArea, DockStyle.Left);
            pnlEspacoLista.Width = E(ESPACO);
            // Docking follows the reverse order of addition. The list card, added last, docks left
            // first, then the spacer, and the card added first fills what remains. Likewise the
            // toolbar, added after pnlRaiz, takes the bottom before pnlRaiz fills.
            pnlRaiz.Controls.Add(pnlFicha);
            pnlRaiz.Controls.Add(pnlEspacoLista);
            pnlRaiz.Controls.Add(pnlCartaoLista);
            MontarBarra();
            Controls.Add(pnlRaiz);
            Controls.Add(toolStrip1);

            // LanguageManager's event is static, so the handler is removed on close and again on
            // dispose. Removing a handler that is already gone does nothing.
            LanguageManager.IdiomaAlterado += AoTrocarIdioma;
            FormClosed += delegate
            {
                LanguageManager.IdiomaAlterado -= AoTrocarIdioma;
            };
            Disposed += delegate
            {
                LanguageManager.IdiomaAlterado -= AoTrocarIdioma;
                FecharMenuCor();
                mEstilo.Dispose();
            };
        }
        #endregion
        #region "Barra"
        private readonly ToolStrip toolStrip1 = new ToolStrip();
        private readonly ToolStripProgressBar toolStripProgressBar = new ToolStripProgressBar();
        private readonly ToolStripLabel toolStripLabel = new ToolStripLabel();
        private readonly ToolStripSeparator toolStripSeparator1 = new ToolStripSeparator();
        private readonly ToolStripSeparator toolStripSeparator2 = new ToolStripSeparator();
        private readonly ToolStripLabel tslId = new ToolStripLabel();
        private readonly ToolStripLabel tslTotalResultado = new ToolStripLabel();
        private readonly ToolStripButton tsbSair = new ToolStripButton();
        private readonly ToolStripButton tsbAdicinar = new ToolStripButton();
        private readonly ToolStripButton tsbAlterar = new ToolStripButton();
        private readonly ToolStripButton tsbExcluir = new ToolStripButton();
        private readonly ToolStripButton tsbExcluirPerm = new ToolStripButton();
        private readonly ToolStripButton tsbRecuperarExcluido = new ToolStripButton();
        private readonly ToolStripButton tsbAtualizar = new ToolStripButton();
        private readonly ToolStripButton tsbClear = new ToolStripButton();
        private readonly List<ToolStripItem> mItensQueGravam = new List<ToolStripItem>();
        private ToolStripSeparator mSeparadorQueGrava;
        private BarraComandos4X mBarra;
        #endregion

        #region "A medida e os ícones"
        /// <summary>
        /// A janela nasce no tamanho dela, limitada à área de trabalho do monitor
        /// onde está o cursor.
        /// </summary>
        private void AjustarJanela()
        {
            // Example, taking E(n) as n, on a 1366 by 728 work area: width is min(1240, 1326) =
            // 1240 and height is min(820, 688) = 688. The minimum size is 960 by 600, and on
            // smaller areas it shrinks with the window so it never exceeds it.
            var area = Screen.FromPoint(Cursor.Position).WorkingArea;
            int largura = Math.Min(E(1240), area.Width - E(40));
            int altura = Math.Min(E(820), area.Height - E(40));
            MinimumSize = new Size(Math.Min(E(960), largura), Math.Min(E(600), altura));
            Size = new Size(largura, altura);
        }

        private void AplicarModo()
        {
            // In apoio mode only the list remains. The window shrinks to at most 520 by 720 and
            // the write buttons are removed from the toolbar.
            if (!ModoApoio) return;
            pnlFicha.Visible = false;
            pnlEspacoLista.Visible = false;
            pnlCartaoLista.Dock = DockStyle.Fill;
            MinimumSize = new Size(Math.Min(E(400), Width), Math.Min(E(480), Height));
            Size = new Size(Math.Min(E(520), Width), Math.Min(E(720), Height));
            // Centers the window over the owner when one is set, since StartPosition centers only
            // on the screen.
            if (Owner != null) Location = new Point(
                Owner.Left + (Owner.Width - Width) / 2,
                Owner.Top + (Owner.Height - Height) / 2);
            RemoverBotoesQueGravam();
        }
        #endregion

        #region "A lista"
        private void MontarLista()
        {
            pnlCartaoLista = Estilo4X.NovoCartao("pnlCartaoLista", DockStyle.Left);
            pnlCartaoLista.Width = E(LARGURA_LISTA);

            pnlCabecalhoLista = Estilo4X.NovoPainel("pnlCabecalhoLista",
                Estilo4X.FundoRodape, DockStyle.Top);
            pnlCabecalhoLista.Height = E(ALTURA_TITULO);
            pnlCabecalhoLista.Paint += DesenharCabecalhoDaLista;

            pnlBuscaLista = Estilo4X.NovoPainel("pnlBuscaLista", Tema4X.Fundo, DockStyle.Top);
            pnlBuscaLista.Height = E(ALTURA_BUSCA);
            pnlBuscaLista.Paint += Estilo4X.DesenharLinhaDeBaixo;
            mMolduraLista = mEstilo.Guardar(new MolduraCampos4X(pnlBuscaLista, mEstilo.Escala));
            txt_buscar.Name = "txt_buscar";
            pnlBuscaLista.Controls.Add(txt_buscar);
            mMolduraLista.Registrar(txt_buscar, mEstilo.Icone("pesquisar", 16,
                Tema4X.Texto3, Tema4X.Fundo));
            txt_buscar.TextChanged += delegate
            {
                // Refilters using the current card's id without changing the card. If the current
                // profile is filtered out, no row is selected but the card keeps showing it.
                Executar(() => PreencherLista(mAtual == null ? (int?)null : mAtual.Id,
                    mAtual != null && mAtual.EhStandard, false), "PreencherLista");
            };
            txt_buscar.HandleCreated += delegate
            {
                Estilo4X.DicaDaCaixa(txt_buscar, TextosPerfil.T("pesquisar"));
            };
            pnlBuscaLista.Resize += delegate
            {
                Executar(DisporBusca, "DisporBusca");
            };

            pnlRodapeLista = Estilo4X.NovoPainel("pnlRodapeLista",
                Estilo4X.FundoRodape, DockStyle.Bottom);
            pnlRodapeLista.Height = E(ALTURA_RODAPE_LISTA);
            pnlRodapeLista.Paint += DesenharRodapeDaLista;

            MontarGradeDaLista();

            // Added in reverse of the visual order. The header, added last, docks to the top
            // first, the search bar goes below it, the footer docks to the bottom and the grid
            // fills the middle.
            pnlCartaoLista.Controls.Add(dgvDatos);
            pnlCartaoLista.Controls.Add(pnlRodapeLista);
            pnlCartaoLista.Controls.Add(pnlBuscaLista);
            pnlCartaoLista.Controls.Add(pnlCabecalhoLista);
        }

        private void DisporBusca()
        {
            // Centers a 30-unit box vertically above the one-unit bottom line. With a 50-unit
            // panel the top is (50 - 1 - 30) / 2 = 9. The width is the panel minus 14 on each
            // side, at least 60.
            int margem = E(14);
            int altura = E(30);
            mMolduraLista.DefinirArea(txt_buscar, new Rectangle(
                margem, (pnlBuscaLista.Height - 1 - altura) / 2,
                Math.Max(E(60), pnlBuscaLista.ClientSize.Width - margem * 2), altura));
        }

        private void DesenharCabecalhoDaLista(object sender, PaintEventArgs e)
        {
            // Draws the icon, the title and then a badge with the visible row count, which
            // includes the Standard when it passes the search.
            var g = e.Graphics;
            int altura = pnlCabecalhoLista.Height;
            Estilo4X.DesenharLinhaDeBaixo(sender, e);

            g.DrawImage(mIconeAlerta, E(16), (altura - mIconeAlerta.Height) / 2,
                mIconeAlerta.Width, mIconeAlerta.Height);
            int x = E(16) + mIconeAlerta.Width + E(ESPACO);
            x += Estilo4X.Escrever(g, TextosPerfil.T("perfis"), mEstilo.FonteTitulo,
                Tema4X.Texto, x, 0, pnlCabecalhoLista.Width - x, altura - 1) + E(8);
            mEstilo.Contagem(g, mVisiveis.Count.ToString("N0", CultureInfo.CurrentCulture),
                x, altura / 2, Estilo4X.FundoContagem, Tema4X.Texto2);
        }

        private void DesenharRodapeDaLista(object sender, PaintEventArgs e)
        {
            var g = e.Graphics;
            int altura = pnlRodapeLista.Height;
            Estilo4X.DesenharLinhaDeCima(g, pnlRodapeLista.Width);

            // The count is right-aligned first. The legends are then laid out leftward from its
            // left edge, each Legenda return value minus 12 becoming the right limit of the next.
            string contagem = TextosPerfil.Plural("perfilUm", "perfisVarios", mVisiveis.Count);
            int larguraContagem = Estilo4X.Medir(g, contagem, mEstilo.FontePequena).Width;
            int limite = pnlRodapeLista.Width - E(14);
            Estilo4X.Escrever(g, contagem, mEstilo.FontePequena, Tema4X.Texto2,
                limite - larguraContagem, 1, larguraContagem, altura - 1);
            limite -= larguraContagem + E(16);

            // Apoio mode shows a hint instead of the deleted and inactive legends, because
            // ConsultarPagina filters such records out in that mode.
            if (ModoApoio)
            {
                Estilo4X.Escrever(g, TextosPerfil.T("rodapeApoio"), mEstilo.FontePequena,
                    Tema4X.Texto2, E(14), 1, limite - E(14), altura - 1);
                return;
            }

            limite = mEstilo.Legenda(g, TextosPerfil.T("legendaExcluido"),
                    ColorTranslator.FromHtml("#FFB4B4"), limite, altura) - E(12);
            mEstilo.Legenda(g, TextosPerfil.T("legendaInativo"), Color.Yellow, limite, altura);
        }

        private void MontarGradeDaLista()
        {
            // A virtual, read-only, single-selection grid with one column and hidden headers. Rows
            // hold no data; AoPintarLista draws them.
            dgvDatos.Name = "dgvDatos";
            dgvDatos.Dock = DockStyle.Fill;
            dgvDatos.ReadOnly = true;
            dgvDatos.MultiSelect = false;
            dgvDatos.AllowUserToAddRows = false;
            dgvDatos.AllowUserToDeleteRows = false;
            dgvDatos.AllowUserToResizeRows = false;
            dgvDatos.AllowUserToResizeColumns = false;
            dgvDatos.AutoGenerateColumns = false;
            dgvDatos.VirtualMode = true;
            dgvDatos.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            mEstilo.EstilizarGrade(dgvDatos, ALTURA_LINHA_LISTA, 30);
            dgvDatos.ColumnHeadersVisible = false;
            dgvDatos.CellBorderStyle = DataGridViewCellBorderStyle.None;
            dgvDatos.DefaultCellStyle.SelectionBackColor = Estilo4X.AcentoClaro;
            dgvDatos.DefaultCellStyle.SelectionForeColor = Tema4X.Texto;

            var colPerfil = new DataGridViewTextBoxColumn
            {
                Name = "colPerfil",
                AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill,
                SortMode = DataGridViewColumnSortMode.NotSortable
            };
            dgvDatos.Columns.Add(colPerfil);

            dgvDatos.CellValueNeeded += delegate (object s, DataGridViewCellValueEventArgs e)
            {
                // Supplies the title as the cell value. Painting does not use it and draws
                // straight from the item.
                var item = ItemDaLinha(e.RowIndex);
                e.Value = item == null ? null : item.Perfil.Titulo;
            };
            dgvDatos.CellPainting += AoPintarLista;
            dgvDatos.SelectionChanged += delegate { Executar(AoMudarSelecao, "AoMudarSelecao"); };
            dgvDatos.CellDoubleClick += delegate (object s, DataGridViewCellEventArgs e)
            {
                // Double-click goes through Escolher, which acts only in apoio mode.
                Executar(() => Escolher(ItemDaLinha(e.RowIndex)), "Escolher");
            };
            dgvDatos.KeyDown += AoTeclarNaLista;
        }

        private ItemPerfil ItemDaLinha(int indice)
        {
            // Returns null for the header row (-1) and for any index outside mVisiveis.
            return indice >= 0 && indice < mVisiveis.Count ? mVisiveis[indice] : null;
        }

        private void AoTeclarNaLista(object sender, KeyEventArgs e)
        {
            // Reacts only to plain Enter. Suppressing the key stops the grid from moving to the
            // next row before the current one is chosen.
            if (e.KeyCode != Keys.Return || e.Modifiers != Keys.None) return;
            e.Handled = true;
            e.SuppressKeyPress = true;
            if (dgvDatos.CurrentRow != null)
            {
                Escolher(ItemDaLinha(dgvDatos.CurrentRow.Index));
            }
        }

        private void AoMudarSelecao()
        {
            // Ignored during programmatic refills and while a write runs. Reselecting the current
            // item is skipped, so the card is not rebuilt and typed edits are not lost.
            if (mPreenchendo || mOcupado) return;
            var item = dgvDatos.SelectedRows.Count == 0 ? null : ItemDaLinha(dgvDatos.SelectedRows[0].Index);
            if (item != null && !ReferenceEquals(item, mAtual)) Selecionar(item);
        }

        /// <summary>
        /// A grade é virtual: preencher é trocar a contagem. CellValueNeeded entrega o
        /// texto de cada linha enquanto ela aparece, e CellPainting a desenha.
        /// A linha selecionada é achada pelo id ou pelo Standard, nunca pelo índice.
        /// </summary>
        private void PreencherLista(int? id, bool standard, bool trocarFicha)
        {
            // Rebuilds mVisiveis from the Standard and mTodos through the current search. It then
            // finds the row to select by identity: with standard true only the Standard matches;
            // otherwise it is the row whose Id equals id, and a null id matches nothing.
            mVisiveis.Clear();
            if (mStandard != null && PassaNaBusca(mStandard)) mVisiveis.Add(mStandard);
            foreach (var item in mTodos)
            {
                if (PassaNaBusca(item)) mVisiveis.Add(item);
            }

            var selecionado = -1;
            for (var i = 0; i < mVisiveis.Count; i++)
            {
                if (standard ? !mVisiveis[i].EhStandard : !id.HasValue || mVisiveis[i].Id != id) continue;
                selecionado = i;
                break;
            }

            // A posição de rolagem de antes volta quando a ficha não muda.
            int visaoAtual = dgvDatos.RowCount > 0 ? dgvDatos.FirstDisplayedScrollingRowIndex : -1;
            mPreenchendo = true;
            try
            {
                // Zeroing RowCount first makes the grid drop all its rows, so cell values are
                // requested again even when the count is unchanged.
                dgvDatos.RowCount = 0;
                dgvDatos.RowCount = mVisiveis.Count;
                dgvDatos.ClearSelection();
                dgvDatos.CurrentCell = null;
                // The old scroll position comes back only when the card is not changing and that
                // row still exists. Setting CurrentCell afterwards brings the selected row into
                // view.
                if (!trocarFicha && visaoAtual >= 0 && visaoAtual < mVisiveis.Count)
                {
                    dgvDatos.FirstDisplayedScrollingRowIndex = visaoAtual;
                }
                if (selecionado >= 0)
                {
                    dgvDatos.CurrentCell = dgvDatos.Rows[selecionado].Cells[0];
                    dgvDatos.Rows[selecionado].Selected = true;
                }
            }
            finally
            {
                mPreenchendo = false;
            }

            tslTotalResultado.Text = TextosPerfil.Formatar("total", mVisiveis.Count.ToString("N0", CultureInfo.CurrentCulture));
            pnlCabecalhoLista.Invalidate();
            pnlRodapeLista.Invalidate();
            dgvDatos.Invalidate();

            // With trocarFicha false the card is left alone. Otherwise the found row opens, or,
            // when nothing matches, an open card is cleared to a new profile.
            if (!trocarFicha) return;
            if (selecionado >= 0) Selecionar(mVisiveis[selecionado]);
            else if (mAtual != null) LimparFicha();
        }

        private bool PassaNaBusca(ItemPerfil item)
        {
            // Matches the trimmed search text against the title, the id as invariant digits, or
            // any level name; an empty search passes everything. Searching 42 finds id 42 and id
            // 1420 alike, and the Standard has no id to match.
            var chave = txt_buscar.Text.Trim();
            if (chave.Length == 0) return true;
            if (Contem(item.Perfil.Titulo, chave)) return true;
            if (item.Id.HasValue && Contem(item.Id.Value.ToString(CultureInfo.InvariantCulture), chave)) return true;
            foreach (var nivel in item.Perfil.Niveis)
            {
                if (Contem(nivel.Nome, chave)) return true;
            }
            return false;
        }

        private static bool Contem(string texto, string parte)
        {
            // The comparison is culture-aware and ignores case and diacritics: "cafe" finds "Café"
            // and "ALTO" finds "alto". Null or empty text never matches.
            return !string.IsNullOrEmpty(texto)
                && CultureInfo.CurrentCulture.CompareInfo.IndexOf(texto, parte,
                    CompareOptions.IgnoreCase | CompareOptions.IgnoreNonSpace) >= 0;
        }


        private string ResumoDaLinha(ItemPerfil item)
        {
            // The Standard gets a fixed label. Records show the Sondas count from Gravado, with
            // zero given its own text.
            var niveis = TextosPerfil.Formatar("niveisVarios", item.Perfil.Niveis.Count);
            if (item.EhStandard) return TextosPerfil.T("padraoSistema") + " · " + niveis;
            var sondas = item.Gravado.Sondas;
            var situacao = sondas == 0 ? TextosPerfil.T("nenhumaSonda")
                : TextosPerfil.Plural("sondaUm", "sondasVarios", sondas);
            return niveis + " · " + situacao;
        }

        /// <summary>
        /// Cada linha da lista: o fundo, o título, o resumo e, à direita, uma barra
        /// por nível na cor dele.
        /// </summary>
        private void AoPintarLista(object sender, DataGridViewCellPaintingEventArgs e)
        {
            // Header cells and rows without an item fall back to default painting. Everything else
            // is drawn here and marked as handled.
            if (e.RowIndex < 0 || e.ColumnIndex < 0) return;
            var item = ItemDaLinha(e.RowIndex);
            if (item == null) return;
            e.Handled = true;

            var g = e.Graphics;
            var retangulo = e.CellBounds;
            var selecionada = (e.State & DataGridViewElementStates.Selected) == DataGridViewElementStates.Selected;
            // Background priority: the selection accent first, then the color LinhaVisivel gave
            // the record unless it is white, then the theme background. The Standard has no id and
            // so no stored color.
            var fundo = Tema4X.Fundo;
            if (selecionada) fundo = Estilo4X.AcentoClaro;
            else if (item.Id.HasValue)
            {
                Color cor;
                if (mCorPorPerfil.TryGetValue(item.Id.Value, out cor) && cor.ToArgb() != Color.White.ToArgb())
                    fundo = cor;
            }
            using (var brocha = new SolidBrush(fundo)) g.FillRectangle(brocha, retangulo);
            if (selecionada)
            {
                using (var acento = new SolidBrush(Tema4X.Acento))
                    g.FillRectangle(acento, retangulo.Left, retangulo.Top, E(3), retangulo.Height - 1);
            }
            using (var linha = new Pen(Tema4X.Separador))
                g.DrawLine(linha, retangulo.Left, retangulo.Bottom - 1, retangulo.Right, retangulo.Bottom - 1);

            // The bars are drawn first because their left edge limits the width of the title and
            // summary.
            int direita = DesenharBarrasDeCor(g, item.Perfil, retangulo.Right - E(16), retangulo.Top + retangulo.Height / 2);
            int esquerda = retangulo.Left + E(18);
            int largura = Math.Max(0, direita - E(10) - esquerda);
            Estilo4X.Escrever(g, item.Perfil.Titulo, mEstilo.FonteAba,
                Tema4X.Texto, esquerda, retangulo.Top + E(8), largura, E(22));
            Estilo4X.Escrever(g, ResumoDaLinha(item), mEstilo.FontePequena,
                Tema4X.Texto3, esquerda, retangulo.Top + E(30), largura, E(18));
        }

        ///<summary>Uma barra a partir da direita, na ordem das faixas. Devolve onde o texto pode acabar.</summary>
        private int DesenharBarrasDeCor(Graphics g, LANLENOR.Class.PerfilAlerta4X perfil, int direita, int centroY)
        {
            // Up to four levels get bars 6 wide. More levels share about 52 with gaps of 2, never
            // below 3 each. Taking E(n) as n: 5 levels give (52 - 8) / 5 = 8, 10 levels give (52 -
            // 18) / 10 = 3, and 20 levels drop to the minimum of 3 and span 98.
            int quantos = perfil.Niveis.Count;
            if (quantos == 0) return direita;
            int margem = E(2);
            int cada = quantos <= 4 ? E(6) : Math.Max(E(3), (E(52) - margem * (quantos - 1)) / quantos);
            int altura = E(18);
            int esquerda = direita - (cada * quantos + margem * (quantos - 1));
            for (int i = 0; i < quantos; i++)
            {
                Estilo4X.Preencher(g, new Rectangle(esquerda + i * (cada + margem), centroY - altura / 2, cada, altura), E(2), perfil.Niveis[i].Cor);
            }
            return esquerda;
        }
        #endregion

        #region "A ficha"
        private void MontarFicha()
        {
            // The card fills the space to the right of the list. The add-level link is painted on
            // the card itself, so hover and click are tested here against mAreaNovoNivel.
            pnlFicha = Estilo4X.NovoCartao("pnlFicha", DockStyle.Fill);
            mMolduraFicha = mEstilo.Guardar(new MolduraCampos4X(pnlFicha, mEstilo.Escala));

            txtTitulo.Name = "txtTitulo";
            // Fifteen characters, the same figure SubtituloDaFicha passes into its text.
            txtTitulo.MaxLength = 15;
            pnlFicha.Controls.Add(txtTitulo);
            mMolduraFicha.Registrar(txtTitulo, null);
            txtTitulo.TextChanged += delegate { Executar(AoMudarTitulo, "AoMudarTitulo"); };

            MontarNiveis();

            pnlFicha.Paint += DesenharFicha;
            pnlFicha.Resize += delegate { Executar(DisporFicha, "DisporFicha"); };
            pnlFicha.MouseMove += delegate (object sender, MouseEventArgs e)
            {
                pnlFicha.Cursor = PodeAcrescentarNivel() && mAreaNovoNivel.Contains(e.Location)
                    ? Cursors.Hand : Cursors.Default;
            };
            pnlFicha.MouseClick += delegate (object sender, MouseEventArgs e)
            {
                if (e.Button != MouseButtons.Left) return;
                if (PodeAcrescentarNivel() && mAreaNovoNivel.Contains(e.Location)) Executar(AcrescentarNivel, "AcrescentarNivel");
            };
        }

        private void AoMudarTitulo()
        {
            // Skipped while PreencherFicha writes the title.
            if (mPreenchendoFicha) return;
            // Só o cabeçalho e o contador do título mudam.
            pnlFicha.Invalidate(new Rectangle(0, 0, pnlFicha.Width,
                mMolduraFicha.AreaDe(txtTitulo).Bottom + E(4)));
        }

        private int Margem
        {
            get { return E(MARGEM_FICHA); }
        }

        private Rectangle AreaDoTitulo()
        {
            // The top is fixed at 86, below the 46-high header band with room for the label that
            // DesenharFicha draws 20 above the field. The width is the card minus both margins, at
            // least 120.
            return new Rectangle(Margem, E(86), Math.Max(E(120), pnlFicha.ClientSize.Width - Margem * 2), E(ALTURA_CAMPO_TITULO));
        }

        private int TopoDosNiveis()
        {
            // The levels heading sits 14 below the title field and the column titles 30 below
            // that. DisporAreaDosNiveis places the rows panel 26 lower still.
            return AreaDoTitulo().Bottom + E(14);
        }

        private int TopoDasColunas()
        {
            return TopoDosNiveis() + E(30);
        }

        ///<summary>
        /// Posiciona as peças da ficha conforme o tamanho. Acontece a cada Resize.
        ///</summary>
        private void DisporFicha()
        {
            // Nothing to lay out while the card has no width.
            if (pnlFicha.ClientSize.Width <= 0) return;
            var area = AreaDoTitulo();
            mMolduraFicha.DefinirArea(txtTitulo, area);
            int larguraDoContador = Estilo4X.Medir(ContadorDe(txtTitulo),
                mEstilo.FontePequena).Width + E(12);
            // The text box is narrowed so the counter drawn at the right end of its frame does not
            // sit under the typed text.
            txtTitulo.Width = Math.Max(E(40), area.Right - E(8) - larguraDoContador - txtTitulo.Left);
            DisporAreaDosNiveis();
            pnlFicha.Invalidate();
        }

        /// <summary>
        /// O contador do campo: digitados e o máximo vêm do que a caixa tem.
        /// </summary>
        private static string ContadorDe(TextBox campo)
        {
            // A title of 7 characters with MaxLength 15 gives 7/15.
            return campo.TextLength.ToString(CultureInfo.CurrentCulture)
                + "/" + campo.MaxLength.ToString(CultureInfo.CurrentCulture);
        }

        private void DesenharFicha(object sender, PaintEventArgs e)
        {
            // Paint failures are logged and swallowed, so one bad draw does not raise out of the
            // Paint event.
            try
            {
                var g = e.Graphics;
                DesenharTituloDaFicha(g);

                var area = mMolduraFicha.AreaDe(txtTitulo);
                Estilo4X.Escrever(g, TextosPerfil.T("tituloAlerta"), mEstilo.FontePequena,
                    Tema4X.Texto2, area.Left, area.Top - E(20), area.Width, E(17));
                string contadorTitulo = ContadorDe(txtTitulo);
                int larguraContador = Estilo4X.Medir(g, contadorTitulo, mEstilo.FontePequena).Width;
                Estilo4X.Escrever(g, contadorTitulo, mEstilo.FontePequena, Tema4X.Texto3,
                    area.Right - E(ESPACO) - larguraContador, area.Top, larguraContador, area.Height);

                DesenharCabecalhoDosNiveis(g);
                DesenharComoFica(g);
            }
            catch (Exception exErro)
            {
                LANLENOR.Class.ErroHelper.Registrar(exErro, "frmPerfilAlerta.DesenharFicha");
            }
        }

        private void DesenharTituloDaFicha(Graphics g)
        {
            int altura = E(46);
            using (var fundo = new SolidBrush(Estilo4X.FundoRodape))
                g.FillRectangle(fundo, 1, 1, pnlFicha.Width - 2, altura - 2);
            g.DrawImage(mIconeAlerta, Margem, (altura - mIconeAlerta.Height) / 2,
                mIconeAlerta.Width, mIconeAlerta.Height);
            int x = Margem + mIconeAlerta.Width + E(ESPACO);
            int limite = pnlFicha.Width - E(120);
            // The header shows the saved title from mAtual, not the text box. Typing does not
            // change it until the profile is saved and reloaded.
            string titulo = mAtual == null ? TextosPerfil.T("perfilNovo") : mAtual.Perfil.Titulo;
            x += Estilo4X.Escrever(g, titulo, mEstilo.FonteTitulo,
                Tema4X.Texto, x, 0, limite - x, altura) + E(ESPACO);
            Estilo4X.Escrever(g, SubtituloDaFicha(), mEstilo.FonteTexto,
                Tema4X.Texto3, x, 0, limite - x, altura);
            using (var pen = new Pen(Tema4X.Borda))
                g.DrawLine(pen, 1, altura - 1, pnlFicha.Width - 2, altura - 1);
            DesenharSelo(g, altura);
        }

        private string SubtituloDaFicha()
        {
            if (mAtual == null)
                return TextosPerfil.Formatar("subtituloNovo", 20, 15);
            if (mAtual.EhStandard) return TextosPerfil.T("subtituloStandard");
            var sondas = mAtual.Gravado.Sondas;
            var situacao = sondas == 0 ? TextosPerfil.T("nenhumaSonda")
                : TextosPerfil.Plural("sondaUm", "sondasVarios", sondas);
            return TextosPerfil.Formatar("id", mAtual.Gravado.Id) + " · " + situacao;
        }

        private void DesenharSelo(Graphics g, int altura)
        {
            // Only saved records that are deleted or inactive get a badge. Deleted takes
            // precedence and uses its own pale red background.
            if (mAtual == null || mAtual.EhStandard) return;
            if (!mAtual.Gravado.Excluido && mAtual.Gravado.Ativo) return;
            var excluido = mAtual.Gravado.Excluido;
            var texto = TextosPerfil.T(excluido ? "seloExcluido" : "seloInativo");
            var fundo = excluido ? Color.FromArgb(253, 231, 231) : Estilo4X.FundoAviso;
            var cor = excluido ? Estilo4X.Erro : Estilo4X.TextoAviso;
            int largura = Estilo4X.Medir(g, texto, mEstilo.FontePequenaNegrito).Width + E(26);
            mEstilo.Selo(g, texto, pnlFicha.Width - Margem - largura, altura / 2,
                pnlFicha.Width, fundo, cor);
        }

        /// <summary>
        /// Monta a ficha a partir do perfil atual. Sem perfil, a ficha nova traz
        /// o título vazio e os níveis do Standard.
        /// </summary>
        private void PreencherFicha()
        {
            // Text-change handlers are suppressed while the title and rows are rebuilt.
            // AplicarEdicao then sets the read-only state for the new rows, and DisporFicha lays
            // them out.
            mPreenchendoFicha = true;
            try
            {
                txtTitulo.Text = mAtual == null ? string.Empty : mAtual.Perfil.Titulo;
                // A new profile starts from the Standard's levels, read fresh from
                // PerfilAlerta4X.Standard() rather than taken from mStandard.
                var niveis = mAtual == null
                    ? LANLENOR.Class.PerfilAlerta4X.Standard().Niveis
                    : mAtual.Perfil.Niveis;
                MontarLinhasDosNiveis(niveis);
            }
            finally
            {
                mPreenchendoFicha = false;
            }
            AplicarEdicao();
            tslId.Text = TextoDoId();
            DisporFicha();
        }

        private string TextoDoId()
        {
            // In apoio mode a new card shows no id text at all.
            if (mAtual == null) return ModoApoio ? string.Empty : TextosPerfil.T("idNovo");
            return mAtual.EhStandard ? TextosPerfil.T("idStandard")
                : TextosPerfil.Formatar("id", mAtual.Gravado.Id);
        }
        #endregion

        private bool Editavel
        {
            get
            {
                // Editable only when idle, outside apoio mode, and either new or a saved record
                // that is not deleted. The Standard and deleted records are locked; inactive
                // records are not.
                return !mOcupado && !ModoApoio && (mAtual == null || (!mAtual.EhStandard && !mAtual.Gravado.Excluido));
            }
        }

        ///<summary>Standard e excluído abrem com todo campo bloqueado.</summary>
        private void AplicarEdicao()
        {
            var editavel = Editavel;
            txtTitulo.ReadOnly = !editavel;
            // Rows can be removed only while more than two exist, matching the two-level minimum
            // that LerFicha enforces.
            foreach (var linha in mLinhas) linha.DefinirEdicao(editavel, mLinhas.Count > 2);
            pnlFicha.Invalidate();
        }

        private void LimparFicha()
        {
            // The grid selection is cleared under mPreenchendo so AoMudarSelecao does not reopen
            // the profile being cleared.
            mPreenchendo = true;
            try
            {
                dgvDatos.ClearSelection();
                dgvDatos.CurrentCell = null;
            }
            finally
            {
                mPreenchendo = false;
            }
            FecharMenuCor();
            mAtual = null;
            PreencherFicha();
            AtualizarBotoes();
        }

        #region "Os níveis"
        /// <summary>
        /// As linhas da ficha: uma amostra de cor, o nome e onde a faixa começa.
        /// São peças filhas de um painel com scroll, pintadas por dentro.
        /// </summary>
        private void MontarNiveis()
        {
            // The rows panel is placed by DisporAreaDosNiveis rather than docked. A scrollbar
            // appearing changes its client width, which re-lays the rows through
            // ClientSizeChanged.
            pnlNiveis = Estilo4X.NovoPainel("pnlNiveis", Tema4X.Fundo, DockStyle.None);
            pnlNiveis.AutoScroll = true;
            pnlNiveis.ClientSizeChanged += delegate { Executar(DisporLinhas, "DisporLinhas"); };
            pnlFicha.Controls.Add(pnlNiveis);

            // Three remove icons: the normal one, the hovered one, and the dimmed one used when a
            // row cannot be removed.
            mIconeRemover = mEstilo.Icone("fechar", 16, Tema4X.Texto3, Tema4X.Fundo);
            mIconeRemoverSobre = mEstilo.Icone("fechar", 16, Estilo4X.Erro, Tema4X.Fundo);
            mIconeRemoverApagado = mEstilo.Icone("fechar", 16, Tema4X.BordaCampo, Tema4X.Fundo);
        }

        private void MontarLinhasDosNiveis(IList<LANLENOR.Class.NivelAlerta4X> niveis)
        {
            // The color menu is closed first because it points at a row that is about to be
            // disposed.
            FecharMenuCor();
            pnlNiveis.SuspendLayout();
            try
            {
                foreach (var linha in mLinhas)
                {
                    pnlNiveis.Controls.Remove(linha.Painel);
                    linha.Descartar();
                }
                mLinhas.Clear();
                // The scroll is reset before the new rows are added, because DisporLinhas places
                // rows from the current scroll offset.
                pnlNiveis.AutoScrollPosition = Point.Empty;
                // At most 20 rows are built; any further levels in the profile get no row.
                for (int i = 0; i < niveis.Count && i < 20; i++)
                {
                    mLinhas.Add(CriarLinha(niveis[i], i == 0));
                }
            }
            finally
            {
                // ResumeLayout(false) skips an immediate layout; PreencherFicha calls DisporFicha
                // afterwards.
                pnlNiveis.ResumeLayout(false);
            }
        }

        private LinhaNivel CriarLinha(LANLENOR.Class.NivelAlerta4X nivel, bool primeira)
        {
            var linha = new LinhaNivel();
            // The first row always shows 0 as its start, whatever value the level holds.
            linha.Primeira = primeira;
            linha.Cor = nivel.Cor;
            linha.Painel = Estilo4X.NovoPainel("pnlNivel", Tema4X.Fundo, DockStyle.None);
            linha.Moldura = new MolduraCampos4X(linha.Painel, mEstilo.Escala);
            linha.Nome = new TextBox { Name = "txtNomeNivel", MaxLength = 15, Text = nivel.Nome };
            linha.Inicio = new TextBox
            {
                Name = "txtInicioNivel",
                MaxLength = 9,
                Text = primeira ? "0" : Numero(nivel.InicioPercentual)
            };
            linha.Painel.Controls.Add(linha.Nome);
            linha.Painel.Controls.Add(linha.Inicio);
            linha.Moldura.Registrar(linha.Nome, null);
            linha.Moldura.Registrar(linha.Inicio, null);
            linha.Painel.Paint += delegate (object s, PaintEventArgs e)
            {
                DesenharLinha(linha, e.Graphics);
            };
            linha.Painel.MouseMove += delegate (object s, MouseEventArgs e)
            {
                AoPassarNaLinha(linha, e.Location);
            };
            linha.Painel.MouseLeave += delegate { AoPassarNaLinha(linha, new Point(-1, -1)); };
            linha.Painel.MouseClick += delegate (object s, MouseEventArgs e)
            {
                Executar(delegate { AoClicarNaLinha(linha, e); }, "AoClicarNaLinha");
            };
            // The handlers are attached after the initial Text is set in the initializers, so
            // building a row fires none of them.
            linha.Nome.TextChanged += delegate { Executar(delegate { AoMudarNome(linha); }, "AoMudarNome"); };
            linha.Inicio.TextChanged += delegate { Executar(delegate { AoMudarInicio(linha); }, "AoMudarInicio"); };
            // Só número.
            linha.Inicio.KeyPress += AoTeclarNumero;
            // Removal is allowed provisionally here. The callers run AplicarEdicao afterwards,
            // which sets the real value once the row count is known.
            linha.DefinirEdicao(Editavel, true);
            pnlNiveis.Controls.Add(linha.Painel);
            return linha;
        }

        private static void AoTeclarNumero(object sender, KeyPressEventArgs e)
        {
            char c = e.KeyChar;
            // Digits, comma, period and control characters pass, so Backspace and clipboard
            // shortcuts keep working. Pasted text is not filtered here; LerNumero checks it later.
            if (!char.IsControl(c) && !char.IsDigit(c) && c != ',' && c != '.') e.Handled = true;
        }

        /// <summary>
        /// A altura do painel dos níveis: o que sobra da ficha depois do cabeçalho
        /// e da prévia, com pelo menos duas linhas à vista.
        /// </summary>
        private void DisporAreaDosNiveis()
        {
            // The panel shows every row when they fit; otherwise it takes the room left above the
            // preview. It never drops below two rows (or all rows, when fewer) or below one row
            // high. Taking E(n) as n with five rows (200): 150 available gives 150 with a
            // scrollbar, and 50 available gives 80.
            int largura = Math.Max(E(200), pnlFicha.ClientSize.Width - Margem * 2);
            int topo = TopoDasColunas() + E(26);
            int alturaDasLinhas = mLinhas.Count * E(ALTURA_LINHA_NIVEL);
            // The space left after the rows' top, two gaps of 16 and the preview, whose height
            // depends on how the level names wrap into pills.
            int disponivel = pnlFicha.ClientSize.Height - topo - E(16) - E(16) - AlturaComoFica(largura);
            int altura = Math.Max(Math.Min(alturaDasLinhas, E(ALTURA_LINHA_NIVEL) * 2),
                Math.Min(alturaDasLinhas, disponivel));
            pnlNiveis.Bounds = new Rectangle(Margem, topo, largura,
                Math.Max(E(ALTURA_LINHA_NIVEL), altura));
            // The scroll extent is the full height of all rows, because the rows are positioned by
            // hand rather than docked.
            pnlNiveis.AutoScrollMinSize = new Size(0, alturaDasLinhas);
            DisporLinhas();
        }

        /// <summary>
        /// Cada linha ocupa a largura toda do painel, com as colunas de ColunasDosNiveis.
        /// </summary>
        private void DisporLinhas()
        {
            // Rows are placed by hand at the scroll offset. AutoScrollPosition.Y is zero or
            // negative, so with Y = -80 and rows 40 high, row 2 lands at 0.
            int largura = pnlNiveis.ClientSize.Width;
            if (largura <= 0) return;
            var c = ColunasDosNiveis(largura);
            int altura = E(ALTURA_LINHA_NIVEL);
            int rolagem = pnlNiveis.AutoScrollPosition.Y;
            for (int i = 0; i < mLinhas.Count; i++)
            {
                var linha = mLinhas[i];
                linha.Painel.Bounds = new Rectangle(0, rolagem + i * altura, largura, altura);
                DisporLinha(linha, c);
            }
            pnlFicha.Invalidate();
        }

        private void DisporLinha(LinhaNivel linha, ColunasNivel c)
        {
            int altura = E(ALTURA_LINHA_NIVEL);
            int campo = E(ALTURA_CAMPO_NIVEL);
            // Fields are centered vertically in the row. Taking E(n) as n, a 40-high row and a
            // 28-high field leave 6 above the field.
            int centro = (altura - campo) / 2;

            linha.AreaCor = new Rectangle(E(2), (altura - E(ALTURA_CAMPO_NIVEL)) / 2,
                E(ALTURA_CAMPO_NIVEL), E(ALTURA_CAMPO_NIVEL));
            var areaNome = new Rectangle(c.Nome, centro, c.LarguraNome, campo);
            linha.Moldura.DefinirArea(linha.Nome, areaNome);
            int larguraDoContador = Estilo4X.Medir(ContadorDe(linha.Nome),
                mEstilo.FontePequena).Width + E(12);
            // Narrowed so the name counter drawn at the right end of the frame stays clear of the
            // text.
            linha.Nome.Width = Math.Max(E(30), areaNome.Right - E(8) - larguraDoContador - linha.Nome.Left);

            linha.AreaInicio = new Rectangle(c.Inicio, centro, c.LarguraInicio, campo);
            linha.Moldura.DefinirArea(linha.Inicio, linha.AreaInicio);
            AjustarCampoDoInicio(linha);

            linha.AreaAte = new Rectangle(c.Ate, 0, c.LarguraAte, altura);
            // The remove button is a 24-unit square, centered vertically and placed 3 to the right
            // of the Remover column.
            linha.AreaRemover = new Rectangle(c.Remover + E(3), (altura - E(24)) / 2, E(24), E(24));
        }

        /// <summary>
        /// A caixa do início acompanha o texto digitado, sem passar do espaço
        /// que sobra antes do sufixo.
        /// </summary>
        private void AjustarCampoDoInicio(LinhaNivel linha)
        {
            // The start box grows with its text, up to a ceiling that leaves room for the suffix
            // drawn after it, and never shrinks below 16.
            if (linha.AreaInicio.Width <= 0) return;
            int larguraDoSufixo = Estilo4X.Medir(SufixoDoInicio(linha), mEstilo.FonteTexto).Width + E(4);
            int teto = Math.Max(E(20), linha.AreaInicio.Right - E(8) - larguraDoSufixo - linha.Inicio.Left);
            int sugerida = TextRenderer.MeasureText(linha.Inicio.Text, linha.Inicio.Font).Width + E(6);
            linha.Inicio.Width = Math.Max(E(16), Math.Min(teto, sugerida));
            linha.Painel.Invalidate(linha.AreaInicio);
        }

        private static string SufixoDoInicio(LinhaNivel linha)
        {
            // The first row shows the doLimite text instead of a percent sign, because its start
            // is fixed at zero.
            return linha.Primeira ? TextosPerfil.T("doLimite") : "%";
        }

        /// <summary>
        /// A amostra de cor, o contador do nome, o sufixo do início, o "Até" e o
        /// botão de remover.
        /// </summary>
        private void DesenharLinha(LinhaNivel linha, Graphics g)
        {
            try
            {
                // Paints each row panel: the swatch, the name counter, the start suffix right
                // after the start box, the next row's start as this row's end, and on editable
                // rows the remove icon.
                var area = linha.Painel.ClientRectangle;
                DesenharAmostra(g, linha.AreaCor, linha.Cor, linha == mLinhaDoMenu, linha.Edita);

                var caixa = linha.Moldura.AreaDe(linha.Nome);
                string contador = ContadorDe(linha.Nome);
                int larguraDoContador = Estilo4X.Medir(g, contador, mEstilo.FontePequena).Width;
                Estilo4X.Escrever(g, contador, mEstilo.FontePequena, Tema4X.Texto3,
                    caixa.Right - E(10) - larguraDoContador, caixa.Top, larguraDoContador, caixa.Height);

                // The suffix follows the box's right edge, which AjustarCampoDoInicio moves as the
                // text grows.
                int aposInicio = linha.Inicio.Right + E(3);
                Estilo4X.Escrever(g, SufixoDoInicio(linha), mEstilo.FonteTexto,
                    linha.Primeira ? Tema4X.Texto : Tema4X.Texto2,
                    aposInicio, linha.AreaInicio.Top,
                    linha.AreaInicio.Right - E(6) - aposInicio, linha.AreaInicio.Height);

                Estilo4X.Escrever(g, TextoDoAte(linha), mEstilo.FonteTexto,
                    Tema4X.Texto3, linha.AreaAte.Left, 0, linha.AreaAte.Width, area.Height);

                if (linha.Edita)
                {
                    // The icon is dimmed when removal is not allowed and red while hovered.
                    var icone = !linha.PodeRemover ? mIconeRemoverApagado
                        : linha.SobreRemover ? mIconeRemoverSobre : mIconeRemover;
                    g.DrawImage(icone, linha.AreaRemover.Left + (linha.AreaRemover.Width - icone.Width) / 2,
                        linha.AreaRemover.Top + (linha.AreaRemover.Height - icone.Height) / 2,
                        icone.Width, icone.Height);
                }
                using (var pen = new Pen(Tema4X.Separador))
                    g.DrawLine(pen, 0, area.Bottom - 1, area.Right, area.Bottom - 1);
            }
            catch (Exception exErro)
            {
                LANLENOR.Class.ErroHelper.Registrar(exErro, "frmPerfilAlerta.DesenharLinha");
            }
        }

        private void DesenharAmostra(Graphics g, Rectangle area, Color cor, bool marcada, bool edita)
        {
            // The graphics state is saved and restored so anti-aliasing applies only to the
            // rounded frame. The accent border is 2 wide while the menu is open for this row.
            var anterior = g.Save();
            g.SmoothingMode = SmoothingMode.AntiAlias;
            using (var caminho = Estilo4X.Caminho(new Rectangle(area.X, area.Y,
                area.Width - 1, area.Height - 1), E(5)))
            using (var fundo = new SolidBrush(edita ? Tema4X.Fundo : Estilo4X.FundoRodape))
            using (var borda = new Pen(marcada ? Tema4X.Acento : Tema4X.BordaCampo, marcada ? E(2) : 1))
            {
                g.FillPath(fundo, caminho);
                g.DrawPath(borda, caminho);
            }
            g.Restore(anterior);

            // Por dentro, com espaço até a borda: a caixa arredondada cortaria a cor.
            var quadrado = Rectangle.Inflate(area, -E(5), -E(5));
            Estilo4X.Preencher(g, quadrado, E(3), cor);
        }

        /// <summary>
        /// O nível vai do seu início até o início do próximo; o último não tem fim.
        /// </summary>
        private string TextoDoAte(LinhaNivel linha)
        {
            // A row ends where the next one starts. Rows starting at 0, 50 and 80 show ends of 50
            // % and 80 %, and the last row shows the semFim text. An unreadable next start shows a
            // dash.
            int pos = mLinhas.IndexOf(linha);
            if (pos < 0 || pos == mLinhas.Count - 1) return TextosPerfil.T("semFim");
            double fim;
            if (!LerNumero(mLinhas[pos + 1].Inicio.Text, out fim)) return "–";
            return Numero(fim) + " %";
        }

        private void AoPassarNaLinha(LinhaNivel linha, Point ponto)
        {
            // Hovering over remove counts only when the row is editable and removable. The icon
            // area is repainted only when that state changes.
            bool remover = linha.Edita && linha.PodeRemover && linha.AreaRemover.Contains(ponto);
            if (remover != linha.SobreRemover)
            {
                linha.SobreRemover = remover;
                linha.Painel.Invalidate(linha.AreaRemover);
            }
            bool cor = remover || (linha.Edita && linha.AreaCor.Contains(ponto));
            linha.Painel.Cursor = cor ? Cursors.Hand : Cursors.Default;
            var dica = remover ? TextosPerfil.T("removerNivel")
                : (linha.Edita && linha.AreaCor.Contains(ponto)) ? TextosPerfil.T("escolherCor") : null;
            // GetToolTip returns an empty string when no tip is set, hence the comparison with
            // dica ?? empty. The tip is set only when it changes.
            if (mDica.GetToolTip(linha.Painel) != (dica ?? string.Empty)) mDica.SetToolTip(linha.Painel, dica);
        }

        private void AoClicarNaLinha(LinhaNivel linha, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left) return;
            // Tests the swatch first, then the remove button. A click elsewhere inside the start
            // area focuses the start box, which may be narrower than its area.
            if (linha.Edita && linha.AreaCor.Contains(e.Location))
            {
                AbrirMenuCor(linha);
                return;
            }
            if (linha.Edita && linha.PodeRemover && linha.AreaRemover.Contains(e.Location))
            {
                RemoverNivel(linha);
                return;
            }
            if (linha.AreaInicio.Contains(e.Location) && !linha.Inicio.ReadOnly)
            {
                linha.Inicio.Focus();
                linha.Inicio.SelectAll();
            }
        }

        private void AoMudarNome(LinhaNivel linha)
        {
            // A name change can change how the preview pills wrap, so the height of the rows panel
            // is recomputed.
            if (mPreenchendoFicha) return;
            linha.Painel.Invalidate();
            DisporAreaDosNiveis();
        }

        private void AoMudarInicio(LinhaNivel linha)
        {
            if (mPreenchendoFicha) return;
            AjustarCampoDoInicio(linha);
            // Every row's end column is repainted, because the previous row shows this start as
            // its end.
            foreach (var outra in mLinhas)
            {
                outra.Painel.Invalidate(outra.AreaAte);
            }
            pnlFicha.Invalidate();
        }

        private bool PodeAcrescentarNivel()
        {
            // The same 20-row cap used by MontarLinhasDosNiveis and LerFicha.
            return Editavel && mLinhas.Count < 20;
        }

        /// <summary>O próximo começa na dezena seguinte ao início do último.</summary>
        private void AcrescentarNivel()
        {
            if (!PodeAcrescentarNivel()) return;
            // The last start, or 0 when it is unreadable, is rounded down to its ten and 10 is
            // added, capped at INICIO_MAXIMO. So 37.5 gives 40, 40 gives 50, and 99995 gives
            // 99999.99.
            double ultimo = mLinhas.Count == 0 ? 0 : (LerNumero(mLinhas[mLinhas.Count - 1].Inicio.Text, out double valor) ? valor : 0);
            double inicio = Math.Min(INICIO_MAXIMO, Math.Floor(ultimo / 10) * 10 + 10);
            // The new level has an empty name, so LerFicha refuses to save until one is typed.
            // With no rows at all, it becomes the first row and shows 0.
            var linha = CriarLinha(new LANLENOR.Class.NivelAlerta4X(string.Empty, inicio, ProximaCor()), mLinhas.Count == 0);
            mLinhas.Add(linha);
            // AplicarEdicao re-enables remove on every row once the count exceeds two.
            AplicarEdicao();
            DisporAreaDosNiveis();
            // The new row is scrolled into view before DisporLinhas runs, since rows are placed
            // from the scroll offset.
            pnlNiveis.ScrollControlIntoView(linha.Painel);
            DisporLinhas();
            linha.Nome.Focus();
        }

        private void RemoverNivel(LinhaNivel linha)
        {
            // Two rows are the floor. Removing the first row promotes the next one to start at
            // zero, with the start handler suppressed while its text is reset. AplicarEdicao then
            // makes that box read-only.
            if (!Editavel || mLinhas.Count <= 2) return;
            FecharMenuCor();
            int pos = mLinhas.IndexOf(linha);
            mLinhas.Remove(linha);
            pnlNiveis.Controls.Remove(linha.Painel);
            linha.Descartar();
            if (pos == 0 && mLinhas.Count > 0)
            {
                var nova = mLinhas[0];
                nova.Primeira = true;
                mPreenchendoFicha = true;
                try { nova.Inicio.Text = "0"; }
                finally { mPreenchendoFicha = false; }
            }
            AplicarEdicao();
            DisporAreaDosNiveis();
        }

        private Color ProximaCor()
        {
            // Returns the first palette color that no row uses, compared as ARGB. If every palette
            // color is taken, it cycles through the palette by row count.
            foreach (var hex in PALETA)
            {
                var c = classTblPerfilAlerta.CorDoTexto(hex);
                if (!mLinhas.Exists(x => x.Cor.ToArgb() == c.ToArgb())) return c;
            }
            return classTblPerfilAlerta.CorDoTexto(PALETA[mLinhas.Count % PALETA.Length]);
        }

        private void DefinirCor(LinhaNivel linha, Color cor)
        {
            // Ignored when the row is no longer in mLinhas or is locked. The alpha channel is
            // dropped, so the stored color is opaque.
            if (!mLinhas.Contains(linha) || !linha.Edita) return;
            linha.Cor = Color.FromArgb(cor.R, cor.G, cor.B);
            linha.Painel.Invalidate();
            pnlFicha.Invalidate();
        }

        /// <summary>
        /// O título da seção, a contagem, o "+ Nível" e os títulos das colunas,
        /// alinhados pelas mesmas colunas das linhas.
        /// </summary>
        private void DesenharCabecalhoDosNiveis(Graphics g)
        {
            // Also sets mAreaNovoNivel. The link is right-aligned to the card margin, and its hit
            // area extends 4 units to the left of the icon.
            int topo = TopoDosNiveis();
            int x = Margem;
            x += Estilo4X.Escrever(g, TextosPerfil.T("niveisTitulo"), mEstilo.FonteNegrito,
                Tema4X.Texto2, x, topo, E(200), E(24)) + E(8);
            Estilo4X.Escrever(g, TextosPerfil.Formatar("niveisContagem", mLinhas.Count, 20),
                mEstilo.FonteTexto, Tema4X.Texto3, x, topo, E(200), E(24));
            mAreaNovoNivel = Rectangle.Empty;
            if (PodeAcrescentarNivel())
            {
                string texto = TextosPerfil.T("nivel");
                int larguraTexto = Estilo4X.Medir(g, texto, mEstilo.FonteNegrito).Width;
                int limite = pnlFicha.ClientSize.Width - Margem;
                int textoX = limite - larguraTexto;
                int iconeX = textoX - E(6) - mIconeNovoNivel.Width;
                g.DrawImage(mIconeNovoNivel, iconeX,
                    topo + (E(24) - mIconeNovoNivel.Height) / 2,
                    mIconeNovoNivel.Width, mIconeNovoNivel.Height);
                Estilo4X.Escrever(g, texto, mEstilo.FonteNegrito, Tema4X.Acento, textoX, topo, larguraTexto, E(24));
                mAreaNovoNivel = new Rectangle(iconeX - E(4), topo, limite - iconeX + E(4), E(24));
            }

            int y = TopoDasColunas();
            // Columns come from the client width of pnlNiveis and are offset by its left edge, so
            // the titles line up with the row fields below.
            var c = ColunasDosNiveis(pnlNiveis.ClientSize.Width);
            int x0 = pnlNiveis.Left;
            Estilo4X.Escrever(g, TextosPerfil.T("colCor"), mEstilo.FontePequena, Tema4X.Texto2, x0, y, c.Nome - E(4), E(22));
            Estilo4X.Escrever(g, TextosPerfil.T("colNome"), mEstilo.FontePequena, Tema4X.Texto2, x0 + c.Nome, y, c.LarguraNome, E(22));
            Estilo4X.Escrever(g, TextosPerfil.T("colComeca"), mEstilo.FontePequena, Tema4X.Texto2, x0 + c.Inicio, y, c.LarguraInicio, E(22));
            Estilo4X.Escrever(g, TextosPerfil.T("colAte"), mEstilo.FontePequena, Tema4X.Texto2, x0 + c.Ate, y, c.LarguraAte, E(22));
            using (var pen = new Pen(Tema4X.Borda))
                g.DrawLine(pen, x0, y + E(24), x0 + pnlNiveis.Width, y + E(24));
        }

        /// <summary>
        /// Os níveis como estão na tela: o início que ainda não é número repete
        /// o do nível anterior.
        /// </summary>
        private List<NivelVisto> NiveisVistos()
        {
            // Reads the live text boxes for the preview. The first start is always 0. An
            // unreadable start copies the previous one, which gives that level no width in the
            // bar. Empty names show as a dash.
            var lista = new List<NivelVisto>();
            double limite = 0;
            for (int i = 0; i < mLinhas.Count; i++)
            {
                double inicio;
                if (i == 0 || !LerNumero(mLinhas[i].Inicio.Text, out inicio)) inicio = i == 0 ? 0 : limite;
                var nome = mLinhas[i].Nome.Text.Trim();
                lista.Add(new NivelVisto
                {
                    Nome = nome.Length == 0 ? "–" : nome,
                    Inicio = inicio,
                    Cor = mLinhas[i].Cor
                });
                limite = inicio;
            }
            return lista;
        }

        private int AlturaComoFica(int largura)
        {
            // Taking E(n) as n: heading 24, bar 26, gap 12, then 30 per pill row, so two pill rows
            // give 122.
            return E(24) + E(26) + E(12) + LinhasDePilulas(largura) * E(30);
        }

        private int LinhasDePilulas(int largura)
        {
            int linhas = 1, fim = 0;
            foreach (var nivel in NiveisVistos())
            {
                var pilula = LarguraDaPilula(nivel.Nome);
                // The same wrap rule as DesenharPilulas: a pill moves to a new line only when it
                // is not first on its line and would pass the width. If the two rules differ, the
                // reserved height no longer matches what is drawn.
                if (fim > 0 && fim + pilula > largura) { linhas++; fim = 0; }
                fim += pilula + E(8);
            }
            return linhas;
        }

        private int LarguraDaPilula(string nome)
        {
            // The text width plus 32 for the dot and padding.
            return Estilo4X.Medir(nome, mEstilo.FonteTexto).Width + E(32);
        }

        private void DesenharComoFica(Graphics g)
        {
            var niveis = NiveisVistos();
            if (niveis.Count == 0) return;
            // The bar spans from 0 to a tail past the highest start: the highest start plus 25 %
            // of it, at least 20. Starts of 0, 50 and 80 give a tail of 100, so the segments take
            // 50 %, 30 % and 20 %. Starts of 0 and 10 give a tail of 30, so the first segment
            // takes a third.
            int largura = pnlNiveis.Width;
            int y = pnlNiveis.Bottom + E(16);
            Estilo4X.Escrever(g, TextosPerfil.T("comoFica"), mEstilo.FonteNegrito,
                Tema4X.Texto2, Margem, y, largura, E(22));
            var faixa = new Rectangle(Margem, y + E(24), largura, E(26));

            // Até onde cada faixa vai, e a cauda além da última.
            double limite = 0;
            foreach (var nivel in niveis) limite = Math.Max(limite, nivel.Inicio);
            double cauda = limite + Math.Max(20, limite * 0.25);

            var anterior = g.Save();
            using (var area = Estilo4X.Caminho(faixa, E(5)))
            {
                g.SetClip(area);
                for (int i = 0; i < niveis.Count; i++)
                {
                    double inicio = niveis[i].Inicio;
                    // Taking the max with the current start gives a lower next start zero width,
                    // and such segments are skipped. The last segment always runs to the bar's
                    // right edge.
                    double fim = i + 1 < niveis.Count ? Math.Max(inicio, niveis[i + 1].Inicio) : cauda;
                    int esquerda = faixa.Left + (int)Math.Round(inicio / cauda * faixa.Width);
                    int direita = i + 1 < niveis.Count ? faixa.Left + (int)Math.Round(fim / cauda * faixa.Width) : faixa.Right;
                    if (direita <= esquerda) continue;
                    var pedaco = new Rectangle(esquerda, faixa.Top, direita - esquerda, faixa.Height);
                    using (var brocha = new SolidBrush(niveis[i].Cor)) g.FillRectangle(brocha, pedaco);

                    // Names are drawn only on segments wider than 24. They are white when that
                    // color's contrast with white is at least 3.0, and the theme text color
                    // otherwise.
                    if (pedaco.Width > E(24))
                    {
                        var corDoNome = LANLENOR.Class.PerfilAlerta4X.Contraste(niveis[i].Cor, Color.White) >= 3.0 ? Color.White : Tema4X.Texto;
                        TextRenderer.DrawText(g, niveis[i].Nome, mEstilo.FontePequenaNegrito,
                            Rectangle.Inflate(pedaco, -E(4), 0), corDoNome,
                            TextFormatFlags.EndEllipsis | TextFormatFlags.HorizontalCenter | TextFormatFlags.NoPrefix |
                            TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.PreserveGraphicsClipping);
                    }
                }
            }
            g.Restore(anterior);

            DesenharPilulas(g, niveis, faixa.Left, faixa.Bottom + E(12), largura);
        }

        private void DesenharPilulas(Graphics g, List<NivelVisto> niveis, int esquerda, int topo, int largura)
        {
            int x = esquerda, linha = topo;
            int altura = E(24);
            foreach (var nivel in niveis)
            {
                // A NivelAlerta4X is built only to get the pill's background and text colors for
                // this level color.
                var cores = new LANLENOR.Class.NivelAlerta4X(nivel.Nome, nivel.Inicio, nivel.Cor);
                int pilula = LarguraDaPilula(nivel.Nome);
                if (x > esquerda && x + pilula > esquerda + largura)
                {
                    x = esquerda;
                    linha += E(30);
                }
                var area = new Rectangle(x, linha, pilula, altura);
                Estilo4X.Preencher(g, area, altura / 2, cores.FundoPilula);
                Estilo4X.Ponto(g, area.Left + E(12), area.Top + altura / 2, E(7), nivel.Cor);
                TextRenderer.DrawText(g, nivel.Nome, mEstilo.FonteTexto,
                    new Rectangle(area.Left + E(20), area.Top, pilula - E(24), altura), cores.TextoPilula,
                    TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter);
                x += pilula + E(8);
            }
        }

        private void AbrirMenuCor(LinhaNivel linha)
        {
            // The color panel is hosted in an auto-closing drop-down below the swatch. On close, a
            // valid typed hex is committed, and the swatch highlight is removed unless it has
            // since moved to another row.
            FecharMenuCor();
            var painel = new PainelCor(this, linha);
            var host = new ToolStripControlHost(painel);
            host.Margin = Padding.Empty;
            host.Padding = Padding.Empty;
            host.AutoSize = false;
            host.Size = painel.Size;
            mMenuCor = new ToolStripDropDown();
            mMenuCor.Padding = Padding.Empty;
            mMenuCor.AutoClose = true;
            mMenuCor.DropShadowEnabled = true;
            mMenuCor.Items.Add(host);
            mMenuCor.Closed += delegate
            {
                painel.ConfirmarHex();
                if (ReferenceEquals(mLinhaDoMenu, linha))
                {
                    mLinhaDoMenu = null;
                    if (!linha.Painel.IsDisposed) linha.Painel.Invalidate();
                }
            };
            mLinhaDoMenu = linha;
            linha.Painel.Invalidate();
            mMenuCor.Show(linha.Painel, new Point(linha.AreaCor.Left, linha.AreaCor.Bottom + E(4)));
            // Focus goes to the hex box so a code can be typed at once.
            painel.FocarHex();
        }

        private void FecharMenuCor()
        {
            // The field is cleared before Close so any re-entrant call during closing sees no
            // menu. Close raises the Closed handler, which commits the hex value, before Dispose
            // runs.
            if (mMenuCor == null) return;
            var aberto = mMenuCor;
            mMenuCor = null;
            aberto.Close();
            aberto.Dispose();
        }

        private void OutraCor(LinhaNivel linha)
        {
            // The drop-down is closed before the modal dialog opens. The chosen color goes through
            // DefinirCor, which rechecks the row.
            FecharMenuCor();
            using (var seletor = new ColorDialog())
            {
                seletor.Color = linha.Cor;
                seletor.FullOpen = true;
                seletor.AnyColor = true;
                if (seletor.ShowDialog(this) == DialogResult.OK) DefinirCor(linha, seletor.Color);
            }
        }

        private static string Numero(double valor)
        {
            // Up to two decimals in the current culture, with no trailing zeros. Under a
            // comma-decimal culture 12.5 prints as 12,5, and 40 prints as 40.
            return valor.ToString("0.##", CultureInfo.CurrentCulture);
        }

        private static bool LerNumero(string texto, out double valor)
        {
            // Percent signs and surrounding spaces are stripped, then the current culture is
            // tried. Failing that, the invariant culture is tried with commas turned into periods.
            // Only a decimal point is allowed, so signs and thousands separators fail: under
            // en-US, 12,5 fails the first try and reads as 12.5 on the second.
            var limpo = (texto ?? string.Empty).Replace("%", string.Empty).Trim();
            if (!double.TryParse(limpo, NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture, out valor)
                && !double.TryParse(limpo.Replace(',', '.'), NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out valor))
            {
                return false;
            }
            return !double.IsNaN(valor) && !double.IsInfinity(valor);
        }

        private bool LerFicha(out string titulo, out List<LANLENOR.Class.NivelAlerta4X> niveis)
        {
            // Checks run in order and stop at the first failure through Recusar. The title must be
            // present, differ from the Standard's, and not be used by another non-deleted loaded
            // record. There must be 2 to 20 levels, and each name must be present and unique
            // regardless of case.
            niveis = new List<LANLENOR.Class.NivelAlerta4X>();
            titulo = txtTitulo.Text.Trim();
            if (titulo.Length == 0) return Recusar(TextosPerfil.T("digiteTitulo"), txtTitulo);
            if (string.Equals(titulo, LANLENOR.Class.PerfilAlerta4X.Standard().Titulo,
                StringComparison.CurrentCultureIgnoreCase)) return Recusar(TextosPerfil.Formatar("tituloStandard", titulo), txtTitulo);

            int? id = mAtual == null ? (int?)null : mAtual.Id;
            // Only records already loaded into mTodos are compared, and the record being edited is
            // skipped by its id.
            foreach (var item in mTodos)
            {
                if (item.Id == id || item.Gravado.Excluido) continue;
                if (string.Equals(item.Perfil.Titulo, titulo, StringComparison.CurrentCultureIgnoreCase))
                    return Recusar(TextosPerfil.Formatar("tituloRepetido", titulo), txtTitulo);
            }
            if (mLinhas.Count < 2 || mLinhas.Count > 20)
                return Recusar(TextosPerfil.Formatar("quantidadeNiveis", 2, 20), null);

            var nomes = new HashSet<string>(StringComparer.CurrentCultureIgnoreCase);
            double ultimo = -1;
            string ultimoNome = string.Empty;
            for (int i = 0; i < mLinhas.Count; i++)
            {
                var linha = mLinhas[i];
                var nome = linha.Nome.Text.Trim();
                if (nome.Length == 0) return Recusar(TextosPerfil.Formatar("nomeVazio", i + 1), linha.Nome);
                if (!nomes.Add(nome)) return Recusar(TextosPerfil.Formatar("nomeRepetido", nome), linha.Nome);

                // The first level's start is taken as 0 whatever its box holds. Later starts must
                // read as numbers from 0 to 99999.99.
                double inicio = 0;
                if (i > 0)
                {
                    if (!LerNumero(linha.Inicio.Text, out inicio) || inicio < 0 || inicio > 99999.99)
                        return Recusar(TextosPerfil.Formatar("inicioInvalido", nome, Numero(99999.99)), linha.Inicio);
                }
                // Starts are rounded before the order check, so 10.004 following 10.001 both
                // become 10 and the second is refused as not greater.
                inicio = Math.Round(inicio, 2);
                if (i > 0 && inicio <= ultimo)
                    return Recusar(TextosPerfil.Formatar("inicioOrdem", nome, ultimoNome, Numero(ultimo)), linha.Inicio);

                niveis.Add(new LANLENOR.Class.NivelAlerta4X(nome, inicio, linha.Cor));
                ultimo = inicio;
                ultimoNome = nome;
            }
            return true;
        }

        private bool Recusar(string texto, TextBox campo)
        {
            // Warns first, then focuses and selects the field when one is given and still alive.
            // It always returns false, so callers can return its result directly.
            Avisar(texto);
            if (campo != null && !campo.IsDisposed)
            {
                // Campo de uma linha de nível: rola até ela antes de focar.
                if (campo.Parent != null && ReferenceEquals(campo.Parent.Parent, pnlNiveis))
                {
                    pnlNiveis.ScrollControlIntoView(campo.Parent);
                    DisporLinhas();
                }
                campo.Focus();
                campo.SelectAll();
            }
            return false;
        }
        #endregion

        #region "Comandos"
        private void MontarBarra()
        {
            // Status items go on the left and command buttons are right-aligned. Right-aligned
            // items are laid out from the right edge in the order they are added, so Sair, added
            // first, ends up rightmost.
            toolStrip1.Name = "toolStrip1";
            toolStrip1.Dock = DockStyle.Bottom;
            toolStripProgressBar.Name = "toolStripProgressBar";
            toolStripLabel.Name = "toolStripLabel";
            toolStripSeparator1.Name = "toolStripSeparator1";
            toolStripSeparator2.Name = "toolStripSeparator2";
            tslId.Name = "tslId";
            tslTotalResultado.Name = "tslTotalResultado";

            toolStrip1.Items.AddRange(new ToolStripItem[]
            {
                toolStripProgressBar, toolStripLabel, toolStripSeparator1, tslId,
                toolStripSeparator2, tslTotalResultado
            });

            AcrescentarBotao(tsbSair, "tsbSair", () => Close());
            AcrescentarBotao(tsbAdicinar, "tsbAdicinar", delegate
            {
                ExecutarAsync(AdicionarAsync, "AdicionarAsync");
            });
            AcrescentarBotao(tsbAlterar, "tsbAlterar", delegate
            {
                ExecutarAsync(AlterarAsync, "AlterarAsync");
            });
            AcrescentarBotao(tsbExcluir, "tsbExcluir", delegate
            {
                ExecutarAsync(ExcluirAsync, "ExcluirAsync");
            });
            AcrescentarBotao(tsbExcluirPerm, "tsbExcluirPerm", delegate
            {
                ExecutarAsync(ExcluirPermanenteAsync, "ExcluirPermanenteAsync");
            });
            AcrescentarBotao(tsbRecuperarExcluido, "tsbRecuperarExcluido", delegate
            {
                ExecutarAsync(RecuperarAsync, "RecuperarAsync");
            });
            AcrescentarBotao(tsbAtualizar, "tsbAtualizar", delegate
            {
                ExecutarAsync(CarregarAsync, "CarregarAsync");
            });
            AcrescentarBotao(tsbClear, "tsbClear", delegate { Executar(LimparTudo, "LimparTudo"); });

            mBarra = new BarraComandos4X(toolStrip1, mEstilo, tsbAdicinar);
            mBarra.Botao(tsbClear, "limpar");
            mBarra.Botao(tsbAtualizar, "atualizar");
            mBarra.Botao(tsbRecuperarExcluido, "recuperar-excluido");
            mBarra.Botao(tsbExcluirPerm, "excluir-permanente");
            mBarra.Botao(tsbExcluir, "excluir");
            mBarra.Botao(tsbAlterar, "editar");
            mBarra.Botao(tsbAdicinar, "adicionar", Color.White);
            mBarra.Botao(tsbSair, "sair");
            mSeparadorQueGrava = mBarra.SeparadorAEsquerdaDe(tsbRecuperarExcluido);
            mBarra.SeparadorAEsquerdaDe(tsbSair);
            // The write buttons and their separator are collected for AtualizarBotoes and
            // RemoverBotoesQueGravam.
            mItensQueGravam.Add(mSeparadorQueGrava);
            mItensQueGravam.AddRange(new ToolStripItem[]
            {
                tsbAdicinar, tsbAlterar, tsbExcluir, tsbExcluirPerm, tsbRecuperarExcluido
            });
            mBarra.Carga(toolStripProgressBar, toolStripLabel, toolStripLabel);
        }

        private void AcrescentarBotao(ToolStripButton botao, string nome, Action acao)
        {
            botao.Name = nome;
            botao.Alignment = ToolStripItemAlignment.Right;
            botao.Click += delegate { acao(); };
            toolStrip1.Items.Add(botao);
        }

        ///<summary>
        /// Em modo apoio esta barra não grava nada: os botões que gravam saem.
        ///</summary>
        private void RemoverBotoesQueGravam()
        {
            // AplicarModo calls this once, during OnLoad.
            foreach (var item in mItensQueGravam) toolStrip1.Items.Remove(item);
        }

        private void MostrarProgresso(int percentual)
        {
            // The value must be within the progress bar's range; the callers pass 0, 60 and 100.
            toolStripProgressBar.Value = percentual;
            toolStripLabel.Text = percentual.ToString() + "%";
        }

        private void AtualizarBotoes()
        {
            // Refresh and Clear depend only on the busy flag. The write buttons follow the
            // permissions and the current card.
            var pronto = !mOcupado;
            tsbAtualizar.Enabled = pronto;
            tsbClear.Enabled = pronto;
            if (ModoApoio) return;
            if (!mPermissaoPronta)
            {
                // Antes da primeira página as permissões não são conhecidas.
                mItensQueGravam.ForEach(x => x.Visible = false);
                return;
            }

            // Add uses the user's own area. The other buttons use the area of the selected record,
            // or the user's own area for a new card or the Standard.
            var propria = mPermissao.Botoes(gv.GlobalVariables.g_IdAreaAcesso);
            var deste = mAtual == null || mAtual.EhStandard
                ? propria
                : mPermissao.Botoes(mAtual.Gravado.IdAreaAcesso);

            tsbAdicinar.Visible = propria.visibilidadeTSBbAdicinar;
            tsbAlterar.Visible = deste.visibilidadeTSBAlterar;
            tsbExcluir.Visible = deste.visibilidadeTSBExcluir;
            tsbExcluirPerm.Visible = deste.visibilidadeTSBExcluirPerm;
            tsbRecuperarExcluido.Visible = deste.visibilidadeTSBRecuperarExcluido;
            mSeparadorQueGrava.Visible = tsbAlterar.Visible || tsbExcluir.Visible
                || tsbExcluirPerm.Visible || tsbRecuperarExcluido.Visible;

            var custom = mAtual != null && !mAtual.EhStandard;
            var excluido = custom && mAtual.Gravado.Excluido;
            // Add is enabled for a new card or a saved, non-deleted record, never for the
            // Standard. Alter needs a saved non-deleted record and waits until loading ends.
            // Delete needs a non-deleted record, permanent delete accepts any saved record, and
            // Recover accepts only a deleted one.
            tsbAdicinar.Enabled = pronto && !mCarregando && (mAtual == null || (custom && !excluido));
            tsbAlterar.Enabled = pronto && !mCarregando && custom && !excluido;
            tsbExcluir.Enabled = pronto && custom && !excluido;
            tsbExcluirPerm.Enabled = pronto && custom;
            tsbRecuperarExcluido.Enabled = pronto && excluido;
        }

        private void LimparTudo()
        {
            // Clearing the search refills the list first. The card is then emptied for a new
            // profile and focus goes to the title.
            txt_buscar.Clear();
            LimparFicha();
            txtTitulo.Focus();
        }
        #endregion

        #region "Banco"
        private async Task AdicionarAsync()
        {
            // Rechecks the mode, the busy state and the permission before reading the card. With
            // the Standard open, adding is refused outright with a warning.
            if (ModoApoio || mOcupado) return;
            if (!mPermissao.Botoes(gv.GlobalVariables.g_IdAreaAcesso).visibilidadeTSBbAdicinar) return;
            if (mAtual != null && mAtual.EhStandard)
            {
                Avisar(TextosPerfil.T("standardNaoMuda"));
                return;
            }
            string titulo;
            List<LANLENOR.Class.NivelAlerta4X> niveis;
            if (!LerFicha(out titulo, out niveis)) return;
            if (!Confirmar(TextosPerfil.Formatar("confirmaAdicionar", titulo, niveis.Count), MessageBoxIcon.Question)) return;

            // Set inside the background command and read after the await; the reload then selects
            // the new record.
            var novo = 0;
            if (await GravarAsync(() =>
            {
                novo = mFonte.Adicionar(titulo, niveis);
                return true;
            }, titulo)) await RecarregarEscolhendo(novo);
        }

        private async Task AlterarAsync()
        {
            // mAtual is captured once, so a selection change during the awaits does not redirect
            // the write or the reload.
            var item = mAtual;
            if (item == null || item.EhStandard || !Permitido(b => b.visibilidadeTSBAlterar)) return;
            string titulo;
            List<LANLENOR.Class.NivelAlerta4X> niveis;
            if (!LerFicha(out titulo, out niveis)) return;

            // A profile whose Sondas count is above zero gets a confirmation that names that
            // count.
            var texto = item.Gravado.Sondas > 0
                ? TextosPerfil.Formatar("confirmaAlterarEmUso", item.Perfil.Titulo, item.Gravado.Sondas)
                : TextosPerfil.Formatar("confirmaAlterar", item.Perfil.Titulo);
            var confirmou = Confirmar(texto, MessageBoxIcon.Question);

            if (confirmou) confirmou = await GravarAsync(() => mFonte.Alterar(item.Gravado.Id, titulo, niveis), titulo);
            if (confirmou) await RecarregarEscolhendo(item.Gravado.Id);
        }

        private async Task ExcluirAsync()
        {
            var item = mAtual;
            var confirmou = item != null && !item.EhStandard
                && Permitido(b => b.visibilidadeTSBExcluir)
                && Confirmar(TextosPerfil.Formatar("confirmaExcluir", item.Perfil.Titulo), MessageBoxIcon.Question);
            // A soft delete: after the reload the same id is selected again, now showing the
            // deleted badge and a locked card.
            if (confirmou) confirmou = await GravarAsync(() => mFonte.Excluir(item.Gravado.Id), null);
            if (confirmou) await RecarregarEscolhendo(item.Gravado.Id);
        }

        private async Task ExcluirPermanenteAsync()
        {
            var item = mAtual;
            if (item == null || item.EhStandard || !Permitido(b => b.visibilidadeTSBExcluirPerm)) return;
            // Refused before any confirmation when Usos shows the profile is in use.
            if (item.Gravado.Usos > 0)
            {
                Avisar(TextosPerfil.Formatar("emUso", item.Perfil.Titulo, item.Gravado.Usos));
                return;
            }
            if (!Confirmar(TextosPerfil.Formatar("confirmaExcluirPerm", item.Perfil.Titulo),
                MessageBoxIcon.Warning)) return;

            var resultado = 0;
            if (!await GravarAsync(() =>
            {
                resultado = mFonte.ExcluirPermanente(item.Gravado.Id);
                // The source returns a positive count when the profile is still in use, and that
                // counts as not written. titulo is null, so GravarAsync shows no message of its
                // own, and the count is reported below.
                return resultado <= 0;
            }, null))
            {
                if (resultado > 0) Avisar(TextosPerfil.Formatar("emUso", item.Perfil.Titulo, resultado));
                await CarregarAsync();
                return;
            }
            // On success the card is dropped before the reload so nothing reselects the removed
            // id, and it is then cleared to a new profile.
            mAtual = null;
            await CarregarAsync();
            LimparFicha();
        }

        private async Task RecuperarAsync()
        {
            var item = mAtual;
            var confirmou = item != null && !item.EhStandard
                && Permitido(b => b.visibilidadeTSBRecuperarExcluido)
                && Confirmar(TextosPerfil.Formatar("confirmaRecuperar", item.Perfil.Titulo), MessageBoxIcon.Question);
            // The title is passed so that a false result reports the record as changed in the
            // meantime.
            if (confirmou) confirmou = await GravarAsync(() => mFonte.Recuperar(item.Gravado.Id), item.Perfil.Titulo);
            if (confirmou) await RecarregarEscolhendo(item.Gravado.Id);
        }

        private async Task RecarregarEscolhendo(int id)
        {
            mEscolherDepois = id;
            await CarregarAsync();
        }

        private bool Permitido(Func<GetSetGlobal, bool> qual)
        {
            // False in apoio mode, while busy, or without a saved record. Otherwise the result is
            // the chosen flag for that record's area.
            return !ModoApoio && !mOcupado && mAtual != null && !mAtual.EhStandard
                && qual(mPermissao.Botoes(mAtual.Gravado.IdAreaAcesso));
        }

        /// <summary>
        /// Grava em fundo com a tela ocupada e avisa quando não gravou.
        /// </summary>
        private async Task<bool> GravarAsync(Func<bool> comando, string titulo)
        {
            // The command runs on a pool thread while the form is busy. A false result with a
            // title means the record changed meanwhile, and a duplicate-title exception gets its
            // own message. Any other exception passes on to ExecutarAsync. Returns true only when
            // the command wrote and the form is still open.
            string erro = null;
            var gravou = false;
            Ocupar(true);
            try
            {
                gravou = await Task.Run(comando);
                if (!gravou && titulo != null) erro = TextosPerfil.T("jaMudou");
            }
            catch (ExcecaoTituloDePerfil)
            {
                erro = TextosPerfil.Formatar("tituloRepetido", titulo);
            }
            finally
            {
                // The busy state is cleared before any message, so the warning appears over an
                // enabled form.
                if (TelaAtiva) Ocupar(false);
            }
            if (TelaAtiva && erro != null) Avisar(erro);
            return gravou && TelaAtiva;
        }

        private void Ocupar(bool ocupado)
        {
            // Disabling the grid and re-running AplicarEdicao lock the list and card together;
            // AtualizarBotoes then disables the commands.
            mOcupado = ocupado;
            Cursor = ocupado ? Cursors.AppStarting : Cursors.Default;
            dgvDatos.Enabled = !ocupado;
            AplicarEdicao();
            AtualizarBotoes();
        }

        private bool Confirmar(string texto, MessageBoxIcon icone)
        {
            // No is the default button, so pressing Enter alone does not confirm.
            return MessageBox.Show(this, texto, TextosPerfil.T("titulo"), MessageBoxButtons.YesNo, icone, MessageBoxDefaultButton.Button2) == DialogResult.Yes;
        }

        private void Avisar(string texto)
        {
            MessageBox.Show(this, texto, TextosPerfil.T("titulo"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
        #endregion

        #region "Idioma"
        /// <summary>Texto e dica de cada comando pelo idioma ativo.</summary>
        public void AplicarIdioma()
        {
            // Called from OnLoad and on every language change. The Standard is rebuilt here so its
            // title follows the new language.
            Text = TextosPerfil.T("titulo");
            Dica(tsbClear, "dicaLimpar");
            Dica(tsbAtualizar, "dicaAtualizar");
            Dica(tsbRecuperarExcluido, "dicaRecuperar");
            Dica(tsbExcluirPerm, "dicaExcluirPerm");
            Dica(tsbExcluir, "dicaExcluir");
            Dica(tsbAlterar, "dicaAlterar");
            Dica(tsbAdicinar, "dicaAdicionar");
            Dica(tsbSair, "dicaSair");
            mBarra.TextoCarregado(GradeParametros4X.Texto("carregado"));

            if (mStandard != null) MontarStandard();
            tslId.Text = TextoDoId();
            tslTotalResultado.Text = TextosPerfil.Formatar("total", mVisiveis.Count.ToString("N0", CultureInfo.CurrentCulture));
            Estilo4X.DicaDaCaixa(txt_buscar, TextosPerfil.T("pesquisar"));
            if (IsHandleCreated)
            {
                // O padrão mudou de nome no outro idioma.
                if (mAtual != null && mAtual.EhStandard)
                {
                    mAtual = mStandard;
                    PreencherFicha();
                }
                // Text widths change with the language, so the card and each start box are laid
                // out again.
                DisporFicha();
                foreach (var linha in mLinhas) AjustarCampoDoInicio(linha);
            }

            Invalidate(true);
        }

        private static void Dica(ToolStripItem item, string chave)
        {
            // The text and the tooltip get the same string.
            item.Text = item.ToolTipText = TextosPerfil.T(chave);
        }

        private void AoTrocarIdioma(object sender, EventArgs e)
        {
            // The static event can still fire for a closed form that has not yet unsubscribed.
            if (!TelaAtiva) return;
            Executar(AplicarIdioma, "AoTrocarIdioma");
        }
        #endregion
        #region "Auxiliares"
        public class ClientSelectedEventArgs : EventArgs
        {
            /// <summary>
            /// IdPerfil is null when the Standard was chosen.
            /// </summary>
            public ClientSelectedEventArgs(int? idPerfil, string titulo)
            {
                IdPerfil = idPerfil;
                Titulo = titulo;
            }

            public int? IdPerfil { get; private set; }

            public string Titulo { get; private set; }
        }

        private sealed class LinhaNivel
        {
            /// <summary>
            /// One level row: its panel, text boxes, color, state flags, and hit areas in the row
            /// panel's coordinates, all set by DisporLinha.
            /// </summary>
            public PainelEstilo4X Painel;
            public MolduraCampos4X Moldura;
            public TextBox Nome;
            public TextBox Inicio;
            public Color Cor;
            public bool Primeira;
            public bool Edita;
            public bool PodeRemover;
            /// <summary>
            /// The hover state of the remove button, kept so AoPassarNaLinha repaints only when it
            /// changes.
            /// </summary>
            public bool SobreRemover;

            public Rectangle AreaCor;
            public Rectangle AreaInicio;
            public Rectangle AreaAte;
            public Rectangle AreaRemover;

            public void DefinirEdicao(bool edita, bool podeRemover)
            {
                Edita = edita;
                PodeRemover = podeRemover;
                Nome.ReadOnly = !edita;
                // A primeira faixa sempre começa em zero.
                Inicio.ReadOnly = !edita || Primeira;
                // The first row's start is also skipped by Tab.
                Inicio.TabStop = !Primeira;
                Painel.Invalidate();
            }

            public void Descartar()
            {
                // The frame is disposed first, then the panel, which also disposes the text boxes
                // it contains.
                Moldura.Dispose();
                Painel.Dispose();
            }
        }

        private struct ColunasNivel
        {
            /// <summary>
            /// X offsets and widths in row-panel coordinates, computed by ColunasDosNiveis.
            /// </summary>
            public int Nome;
            public int LarguraNome;
            public int Inicio;
            public int LarguraInicio;
            public int Ate;
            public int LarguraAte;
            public int Remover;
        }

        private sealed class NivelVisto
        {
            /// <summary>
            /// A level as currently typed, used only by the preview.
            /// </summary>
            public string Nome;
            public double Inicio;
            public Color Cor;
        }

        /// <summary>
        /// O conteúdo do menu de cor, dentro de um ToolStripControlHost: a paleta,
        /// a caixa Hex e o "Outra cor...". Escolher uma cor fecha o menu.
        /// </summary>
        private sealed class PainelCor : Control
        {
            /// <summary>
            /// Eight swatches per row, so the 24 palette colors form a 3 by 8 grid that sets the
            /// panel width.
            /// </summary>
            private const int COLUNAS = 8;

            private readonly frmPerfilAlerta mTela;
            private readonly LinhaNivel mLinha;
            private readonly TextBox mHex;
            private readonly MolduraCampos4X mMoldura;
            private readonly Color mInicial;
            private readonly List<Rectangle> mAmostras = new List<Rectangle>();
            private Rectangle mAreaAtual;
            private Rectangle mAreaOutra;
            private Color mAtual;
            /// <summary>
            /// Set once a color is picked or the other-color dialog is requested, so closing the
            /// menu does not also commit the hex box.
            /// </summary>
            private bool mConfirmado;
            /// <summary>
            /// The index of the hovered swatch, or -1 for none.
            /// </summary>
            private int mSobre = -1;

            public PainelCor(frmPerfilAlerta tela, LinhaNivel linha)
            {
                mTela = tela;
                mLinha = linha;
                mInicial = linha.Cor;
                mAtual = linha.Cor;
                SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint
                    | ControlStyles.OptimizedDoubleBuffer, true);
                Tag = "keep-font";
                BackColor = Tema4X.Fundo;

                // Swatches start one row height down, leaving room for the title. The preview
                // square and hex box sit under a divider, and the panel size is derived from these
                // positions.
                int tamanho = E(ALTURA_CAMPO_NIVEL);
                int espaco = E(6);
                int margem = E(14);
                int topo = E(ALTURA_LINHA_NIVEL);
                for (int i = 0; i < PALETA.Length; i++)
                {
                    int coluna = i % COLUNAS, linha2 = i / COLUNAS;
                    mAmostras.Add(new Rectangle(margem + coluna * (tamanho + espaco),
                        topo + linha2 * (tamanho + espaco), tamanho, tamanho));
                }
                int largura = margem * 2 + COLUNAS * tamanho + (COLUNAS - 1) * espaco;
                int abaixoDasCores = mAmostras[mAmostras.Count - 1].Bottom + E(12);
                mAreaAtual = new Rectangle(margem, abaixoDasCores + E(ESPACO), tamanho, tamanho);
                Size = new Size(largura, mAreaAtual.Bottom + E(14));

                mHex = new TextBox { Name = "txtCorHex", MaxLength = 7,
                    CharacterCasing = CharacterCasing.Upper,
                    Text = classTblPerfilAlerta.TextoDaCor(mAtual) };
                mHex.Font = tela.mEstilo.FonteCodigo;
                Controls.Add(mHex);
                mMoldura = new MolduraCampos4X(this, tela.mEstilo.Escala);
                mMoldura.Registrar(mHex, null);
                mMoldura.DefinirArea(mHex, new Rectangle(mAreaAtual.Right + E(ESPACO), mAreaAtual.Top,
                    E(100), tamanho));
                mHex.TextChanged += delegate { AoMudarHex(); };
                mHex.KeyDown += AoTeclarHex;
                Disposed += delegate { mMoldura.Dispose(); };
            }

            private int E(int px) { return mTela.E(px); }

            public void FocarHex()
            {
                mHex.Focus();
                mHex.SelectAll();
            }

            /// <summary>
            /// Ao fechar o menu sem escolher, vale a cor que a caixa Hex já tem,
            /// se for válida e diferente da inicial.
            /// </summary>
            public void ConfirmarHex()
            {
                // Runs once per menu. After a pick the flag is already set, so only a menu closed
                // without a pick commits the typed color.
                if (mConfirmado) return;
                mConfirmado = true;
                Color digitada;
                if (classTblPerfilAlerta.TentarCor(mHex.Text, out digitada)
                    && digitada.ToArgb() != mInicial.ToArgb()) mTela.DefinirCor(mLinha, digitada);
            }

            private void AoMudarHex()
            {
                Color cor;
                // Unreadable partial input leaves the preview unchanged; only a readable color
                // repaints it.
                if (!classTblPerfilAlerta.TentarCor(mHex.Text, out cor)) return;
                mAtual = cor;
                Invalidate(mAreaAtual);
            }

            private void AoTeclarHex(object sender, KeyEventArgs e)
            {
                if (e.KeyCode != Keys.Return) return;
                e.Handled = true;
                e.SuppressKeyPress = true;
                Color cor;
                // Enter picks a valid color and closes the menu. Otherwise it beeps and the menu
                // stays open.
                if (classTblPerfilAlerta.TentarCor(mHex.Text, out cor)) Escolher(cor);
                else System.Media.SystemSounds.Beep.Play();
            }

            private void Escolher(Color cor)
            {
                mConfirmado = true;
                mTela.DefinirCor(mLinha, cor);
                // FecharMenuCor disposes this panel, so the call is posted with BeginInvoke to run
                // after the current handler returns.
                mTela.BeginInvoke((Action)mTela.FecharMenuCor);
            }

            protected override void OnMouseMove(MouseEventArgs e)
            {
                base.OnMouseMove(e);
                // The panel repaints only when the hovered swatch changes.
                int sobre = mAmostras.FindIndex(r => r.Contains(e.Location));
                Cursor = sobre >= 0 || mAreaOutra.Contains(e.Location) ? Cursors.Hand : Cursors.Default;
                if (sobre == mSobre) return;
                mSobre = sobre;
                Invalidate();
            }

            protected override void OnMouseClick(MouseEventArgs e)
            {
                base.OnMouseClick(e);
                if (e.Button != MouseButtons.Left) return;
                int indice = mAmostras.FindIndex(r => r.Contains(e.Location));
                if (indice >= 0)
                {
                    Escolher(classTblPerfilAlerta.CorDoTexto(PALETA[indice]));
                    return;
                }
                if (mAreaOutra.Contains(e.Location))
                {
                    // Marked confirmed so the hex box is not also applied, then the dialog is
                    // posted to open after this click finishes.
                    mConfirmado = true;
                    var linha = mLinha;
                    var tela = mTela;
                    tela.BeginInvoke((Action)delegate { tela.OutraCor(linha); });
                }
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                try
                {
                    var g = e.Graphics;
                    using (var borda = new Pen(Tema4X.Borda))
                        g.DrawRectangle(borda, 0, 0, Width - 1, Height - 1);
                    // The title names the level from its name box, or shows a dash when the name
                    // is empty.
                    var doNivel = mLinha.Nome.Text.Trim().Length == 0 ? "–" : mLinha.Nome.Text.Trim();
                    var titulo = TextosPerfil.Formatar("corDoNivel", doNivel);
                    Estilo4X.Escrever(g, titulo, mTela.mEstilo.FonteNegrito, Tema4X.Texto,
                        E(14), E(8), Width - E(28), E(26));

                    // A paleta, com a cor atual e a apontada marcadas.
                    for (int i = 0; i < mAmostras.Count; i++)
                    {
                        var cor = classTblPerfilAlerta.CorDoTexto(PALETA[i]);
                        // The row's current color gets the accent ring; the hovered swatch gets a
                        // plain ring.
                        bool escolhida = cor.ToArgb() == mLinha.Cor.ToArgb();
                        var area = mAmostras[i];
                        if (escolhida || i == mSobre)
                        {
                            var ante = g.Save();
                            g.SmoothingMode = SmoothingMode.AntiAlias;
                            using (var marca = Estilo4X.Caminho(Rectangle.Inflate(area, E(2), E(2)), E(7)))
                            using (var pen = new Pen(escolhida ? Tema4X.Acento : Tema4X.BordaCampo, E(2)))
                                g.DrawPath(pen, marca);
                            g.Restore(ante);
                        }
                        Estilo4X.Preencher(g, area, E(5), cor);
                    }

                    int abaixoDasCores = mAmostras[mAmostras.Count - 1].Bottom + E(12);
                    using (var pen = new Pen(Tema4X.Separador))
                        g.DrawLine(pen, E(14), abaixoDasCores, Width - E(14), abaixoDasCores);
                    Estilo4X.Preencher(g, mAreaAtual, E(5), mAtual);
                    var outra = TextosPerfil.T("outraCor");
                    int larguraDoLink = Estilo4X.Medir(g, outra, mTela.mEstilo.FonteTexto).Width;
                    // mAreaOutra is known only after a paint, so clicks test the last painted
                    // position.
                    mAreaOutra = new Rectangle(Width - E(14) - larguraDoLink, mAreaAtual.Top,
                        larguraDoLink, mAreaAtual.Height);
                    Estilo4X.Escrever(g, outra, mTela.mEstilo.FonteTexto, Tema4X.Acento,
                        mAreaOutra.Left, mAreaOutra.Top, larguraDoLink, mAreaOutra.Height);
                }
                catch (Exception exErro)
                {
                    LANLENOR.Class.ErroHelper.Registrar(exErro, "frmPerfilAlerta.PainelCor.OnPaint");
                }
            }
        }
        #endregion
    }
}
