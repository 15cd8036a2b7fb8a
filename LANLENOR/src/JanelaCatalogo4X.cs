/*
 * Shows a modal picker over one catalog: the list is read off the UI thread, kept in memory, and
 * narrowed on every keystroke by the search box and an optional type filter, and the chosen row is
 * returned through an event before the window closes. The UI is built once in the constructor.
 * Subclasses supply the rows, a subtitle and colour bands through virtual members, and a prefix
 * for their own text keys. Each load gets a generation number, so a load that finishes late or
 * after closing drops its result. Every refill goes through Preencher, which rebuilds the visible
 * list and keeps or restores the selected row.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows.Forms;
using LANLENOR.Class;

namespace LANLENOR
{
    /// <summary>
    /// ESPINA DORSAL do grupo de catalogos/escolha em 4X — abrir, listar, filtrar,
    /// escolher, carregar fora da UI, busca e prevalencia da ultima escolha.
    /// </summary>
    /// <remarks>
    /// O <see cref="Estilo4X"/> dimensiona tudo e mede as fontes na própria tela do
    /// cliente, e a lista dimensiona cada linha pela fonte que ela usa — todo catálogo
    /// herda o comportamento, sem cada um calcular pixel por pixel.
    ///
    /// A busca é um filtro VIVO (TextChanged) sobre uma lista já carregada, sem novo
    /// acesso ao banco. O carregamento roda fora da UI e é descartado se a janela
    /// fechar no meio ou se outro carregamento começar.
    /// </remarks>
    [System.ComponentModel.DesignerCategory("Code")]
    public class JanelaCatalogo4X : Form
    {
        /// <summary>
        /// Layout sizes in unscaled units; every use except ALTURA_LINHA goes through E before it
        /// reaches a control.
        /// </summary>
        private const int ESPACO            = 10;
        private const int ALTURA_TITULO     = 46;
        private const int ALTURA_BUSCA      = 50;
        private const int ALTURA_FILTRO     = 40;
        private const int ALTURA_LINHA      = 56;
        private const int ALTURA_RODAPE     = 32;

        /// <summary>
        /// Row background for items flagged Excluido; it takes precedence over the inactive and
        /// selected colours in AoPintarLinha.
        /// </summary>
        private static readonly Color CorExcluido = ColorTranslator.FromHtml("#FFB4B4");

        /// <summary>
        /// Prepended with no separator to every key looked up by TP, so any underscore between
        /// prefix and key must be part of this string.
        /// </summary>
        private readonly string mPrefixo;
        private readonly string mIcone;

        /// <summary>
        /// Created in MontarLayout and disposed with the form; every E() call and every font used
        /// in painting comes from it, so it must exist before any layout runs.
        /// </summary>
        private Estilo4X mEstilo;
        private Image mIconeCabecalho;

        // === PAINÉIS DO CARTÃO ==============================================

        private PainelEstilo4X pnlCartao;
        private PainelEstilo4X pnlCabecalho;
        private PainelEstilo4X pnlBusca;
        private PainelEstilo4X pnlFiltro;
        private PainelEstilo4X pnlRodape;
        private MolduraCampos4X mMoldura;
        private Rectangle mAreaFecharFiltro;

        /// <summary>ESPINA DORSAL da barra — mesma largura e tinta de toda tela do grupo.</summary>
        private BarraComandos4X mBarra;

        /// <summary>
        /// Runs in virtual mode: rows hold no data, and CellValueNeeded and AoPintarLinha read the
        /// item for a row index from mVisiveis.
        /// </summary>
        private readonly DataGridView dgvDatos  = new DataGridView();
        private readonly TextBox      txt_buscar = new TextBox();

        /// <summary>Tudo que veio do banco — a fonte da busca viva.</summary>
        private readonly List<ItemCatalogo4X> mTodos   = new List<ItemCatalogo4X>();
        /// <summary>O que passou na busca. É o que a lista mostra.</summary>
        private readonly List<ItemCatalogo4X> mVisiveis = new List<ItemCatalogo4X>();

        // === BARRA ============================================================

        private readonly ToolStrip toolStrip1         = new ToolStrip();
        private readonly ToolStripProgressBar toolStripProgressBar = new ToolStripProgressBar();
        private readonly ToolStripLabel toolStripLabel = new ToolStripLabel();
        private readonly ToolStripSeparator toolStripSeparator1 = new ToolStripSeparator();
        private readonly ToolStripSeparator toolStripSeparator2 = new ToolStripSeparator();
        private readonly ToolStripLabel     tslId = new ToolStripLabel();
        private readonly ToolStripLabel    tslTotalResultado      = new ToolStripLabel();
        private readonly ToolStripButton    tsbSair                = new ToolStripButton();
        private readonly ToolStripButton    tsbAtualizar           = new ToolStripButton();
        private readonly ToolStripButton    tsbClear               = new ToolStripButton();

        /// <summary>
        /// Raised by Escolher just before DialogResult is set to OK, carrying the id and name of
        /// the chosen item.
        /// </summary>
        public event EventHandler<ClientSelectedEventArgs> ClientSelected;

        public double ChildFormOpacity { get; set; }
        /// <summary>
        /// Only used to pick the selected row on the first load; later reloads keep whatever row is
        /// current instead.
        /// </summary>
        public int?   IdAtual          { get; set; }
        /// <summary>
        /// Applies only when TemFiltroDeTipo is true; null means no type restriction and also keeps
        /// the filter band hidden.
        /// </summary>
        public int?   FiltroIdTipo     { get; set; }
        /// <summary>
        /// Shown in the filter pill and the footer; when empty, the pill shows the numeric
        /// FiltroIdTipo instead.
        /// </summary>
        public string FiltroNomeTipo   { get; set; }

        // Designer (Visual Studio) — nunca usado em produção.
        protected JanelaCatalogo4X() : this("Catalogo4X_tipos", "etiqueta") { }

        /// <summary>
        /// O PREFIXO É O CONTRATO COM O IDIOMA: cada catálogo tem suas próprias chaves
        /// (Catalogo4X_heranca_Titulo, …), no prefixo da tabela. Um único
        /// "Catalogo4X_Titulo" seria um identificador partilhado pelo grupo inteiro —
        /// quem o editasse num catálogo mudaria os outros.
        /// </summary>
        protected JanelaCatalogo4X(string prefixoTextos, string icone)
        {
            // The prefix must be stored before MontarLayout, because the search box hint and later
            // texts are looked up through TP.
            mPrefixo = prefixoTextos;
            mIcone   = icone;

            MontarLayout();
        }

        /// <summary>
        /// ROTINA DE LEITURA — roda fora da UI. A página inteira chega de uma vez.
        /// </summary>
        protected virtual List<ItemCatalogo4X> Ler(IFonteCatalogo4X fonte)
        {
            // Runs inside Task.Run in CarregarAsync, so overrides must not touch controls; the
            // returned list replaces mTodos wholesale on the UI thread.
            return new List<ItemCatalogo4X>();
        }

        /// <summary>A segunda linha da lista (cidade, descrição, tipo de pagamento, …).</summary>
        protected virtual string Subtitulo(ItemCatalogo4X item) { return string.Empty; }

        /// <summary>As faixas do lado direito — dias/fases da heranca. Vazio: nenhuma.</summary>
        protected virtual IList<Color> Marcas(ItemCatalogo4X item) { return new Color[0]; }

        /// <summary>Só o avulso tem filtro por tipo.</summary>
        protected virtual bool TemFiltroDeTipo { get { return false; } }

        // === TEXTOS — UM PONTO SÓ ==============================================

        /// <summary>
        /// Chaves COMPLETAS deste catálogo (<c>Catalogo4X_tipos_Titulo</c>): um ponto só,
        /// para cada tela não recompor o prefixo a cada rótulo.</summary>
        internal static string T(string chave)
        {
            // Looks keys up under the group-wide "Catalogo4X_" prefix, so T("total") reads the
            // same entry in every catalog; per-catalog keys go through TP.
            return LanguageManager.T("Catalogo4X_" + chave);
        }

        internal static string Formatar(string chave, params object[] valores)
        {
            // The looked-up text is the format string, so its placeholders must match the number
            // of values passed, or string.Format throws.
            return string.Format(CultureInfo.CurrentCulture, T(chave), valores);
        }

        /// <summary>O número costura no texto — em vez do colchete <c>{5}Produtos[4]:</c> do 3X.</summary>
        internal static string Plural(string chaveUm, string chaveVarios, int n)
        {
            // Only n == 1 picks the singular key; 0 and every other count use the plural one, and
            // n is formatted with group separators in the current culture.
            return Formatar(n == 1 ? chaveUm : chaveVarios,
                            n.ToString("N0", CultureInfo.CurrentCulture));
        }

        /// <summary>
        /// Texto com a chave no prefixo deste catálogo.
        /// </summary>
        protected string TP(string chave)
        {
            // For example, prefix "Catalogo4X_tipos" and key "Titulo" look up
            // "Catalogo4X_tiposTitulo".
            return LanguageManager.T(mPrefixo + chave);
        }

        // === ESPAÇAMENTO =====================================================

        private int E(int px) { return mEstilo.E(px); }

        // === LAYOUT ==========================================================

        private void MontarLayout()
        {
            this.Name = this.GetType().Name;
            // Scaling is left to the E() conversions and the screen-measured font instead of
            // WinForms auto-scaling; both mechanisms at once would size controls twice.
            AutoScaleMode = AutoScaleMode.None;
            // Mede os textos na própria tela do CLIENTE.
            Font = SystemFonts.MessageBoxFont;
            BackColor   = Estilo4X.FundoArea;

            KeyPreview    = true;
            ShowInTaskbar = false;
            MinimizeBox   = false;
            StartPosition = FormStartPosition.CenterParent;

            // The style must exist before any E() call below, since E delegates to it.
            mEstilo = new Estilo4X(Estilo4X.EscalaDaTela());

            // O ícone do cabeçalho se recorta contra o fundo DA FAIXA.
            mIconeCabecalho = mEstilo.Icone(mIcone, 20, null, Estilo4X.FundoRodape);

            Icone4X.Aplicar(this);

            // O tamanho nasce do espaçamento escalado, limitado à área útil da tela.
            var aTela = Screen.FromPoint(Cursor.Position).WorkingArea;
            // Each minimum is capped at the working area of the screen under the cursor, so a
            // small screen never gets a minimum size larger than itself.
            MinimumSize = new Size(Math.Min(E(400), aTela.Width),
                                   Math.Min(E(460), aTela.Height));
            // The starting size keeps an E(40) margin from the working area; for example, a
            // 500-pixel-high area with E(40) = 40 caps the height at 460 even when E(640) is
            // larger.
            Size = new Size(Math.Min(E(560), aTela.Width  - E(40)),
                            Math.Min(E(640), aTela.Height - E(40)));

            var raiz = Estilo4X.NovoPainel("pnlRaiz", Estilo4X.FundoArea, DockStyle.Fill);
            raiz.Padding = new Padding(E(ESPACO));

            // The card is built before it is added to the root, so its children are docked in the
            // order MontarCartao sets.
            MontarCartao();
            raiz.Controls.Add(pnlCartao);

            // ORDEM: o painel de Fill entra antes da barra de baixo.
            MontarBarra();
            // WinForms docks from the end of the Controls collection, so the strip added last
            // takes the bottom edge first and the Fill panel gets the rest; in the reverse order
            // the panel would cover the strip.
            Controls.Add(raiz);
            Controls.Add(toolStrip1);

            // The language event is reached through the type name, so the manager keeps a
            // reference to this form until the handler is removed; it is removed on both close and
            // dispose, whichever comes first.
            LanguageManager.IdiomaAlterado += AoTrocarIdioma;
            FormClosed += delegate
            {
                LanguageManager.IdiomaAlterado -= AoTrocarIdioma;
            };
            Disposed += delegate
            {
                LanguageManager.IdiomaAlterado -= AoTrocarIdioma;
                // The style owns the fonts, icons and objects registered through Guardar, so it is
                // released only when the form is disposed.
                mEstilo.Dispose();
            };
        }

        private void MontarCartao()
        {
            pnlCartao = Estilo4X.NovoCartao("pnlCartao", DockStyle.Fill);

            // --- Faixa escura do cabeçalho: ícone + título + contagem ---
            pnlCabecalho = Estilo4X.NovoPainel("pnlCabecalho", Estilo4X.FundoRodape, DockStyle.Top);
            pnlCabecalho.Height = E(ALTURA_TITULO);
            // The header is drawn entirely in DesenharCabecalho; the panel holds no child
            // controls.
            pnlCabecalho.Paint += DesenharCabecalho;

            // --- Busca: ícone + campo ---
            pnlBusca = Estilo4X.NovoPainel("pnlBusca", Tema4X.Fundo, DockStyle.Top);
            pnlBusca.Height = E(ALTURA_BUSCA);
            pnlBusca.Paint += Estilo4X.DesenharLinhaDeBaixo;

            // UMA MOLDURA DONA DA ÁREA DO TEXTO + o ícone pintado NO FUNDO.
            mMoldura = mEstilo.Guardar(new MolduraCampos4X(pnlBusca, mEstilo.Escala));
            txt_buscar.Name = "txt_buscar";
            pnlBusca.Controls.Add(txt_buscar);
            // The box's bounds are never set here; DisporBusca hands the frame its area each time
            // the panel is resized.
            mMoldura.Registrar(txt_buscar,
                mEstilo.Icone("pesquisar", 16, Tema4X.Texto3, Tema4X.Fundo),
                null);

            // NÃO há botão "Buscar" — a lista filtra enquanto o usuário digita.
            txt_buscar.TextChanged += delegate { Executar(() => Preencher(Escolhido()), "Preencher"); };
            // The hint is set again once the handle exists, since it cannot be applied to a box
            // that has no window handle yet.
            txt_buscar.HandleCreated += delegate
            {
                Estilo4X.DicaDaCaixa(txt_buscar, TP("Pesquisar"));
            };
            pnlBusca.Resize += delegate { Executar(DisporBusca, "DisporBusca"); };

            // --- Faixa do filtro por tipo (só o avulso) ---
            pnlFiltro = Estilo4X.NovoPainel("pnlFiltro", Tema4X.Fundo, DockStyle.Top);
            pnlFiltro.Height = E(ALTURA_FILTRO);
            pnlFiltro.Paint += DesenharFiltro;
            // The close hit area comes from the last paint; until the pill has been drawn the
            // rectangle is empty and no click matches it.
            pnlFiltro.MouseClick += AoClicarNoFiltro;
            pnlFiltro.MouseMove += delegate(object s, MouseEventArgs e)
            {
                pnlFiltro.Cursor = mAreaFecharFiltro.Contains(e.Location) ? Cursors.Hand : Cursors.Default;
            };
            // Hidden at build time; OnLoad decides visibility once the filter properties have been
            // set by the caller.
            pnlFiltro.Visible = false;

            // --- Rodapé discreto: quantos registros e, no avulso, de qual tipo ---
            pnlRodape = Estilo4X.NovoPainel("pnlRodape", Estilo4X.FundoRodape, DockStyle.Bottom);
            pnlRodape.Height = E(ALTURA_RODAPE);
            pnlRodape.Paint += DesenharRodape;

            MontarGrade();

            // Added in reverse of the visual order: the header, added last, docks first at the
            // top, then search and filter stack under it, the footer takes the bottom, and the
            // grid fills what remains.
            pnlCartao.Controls.Add(dgvDatos);
            pnlCartao.Controls.Add(pnlRodape);
            pnlCartao.Controls.Add(pnlFiltro);
            pnlCartao.Controls.Add(pnlBusca);
            pnlCartao.Controls.Add(pnlCabecalho);
        }

        private void MontarGrade()
        {
            dgvDatos.Name = "dgvDatos";
            dgvDatos.Dock = DockStyle.Fill;
            dgvDatos.ReadOnly              = true;
            dgvDatos.MultiSelect           = false;
            dgvDatos.AllowUserToAddRows    = false;
            dgvDatos.AllowUserToDeleteRows = false;
            dgvDatos.AllowUserToResizeRows = false;
            dgvDatos.AllowUserToResizeColumns = false;
            dgvDatos.AutoGenerateColumns   = false;
            // VirtualMode with no data source: RowCount alone sets the number of rows, and values
            // are pulled per cell from mVisiveis.
            dgvDatos.VirtualMode           = true;
            dgvDatos.SelectionMode         = DataGridViewSelectionMode.FullRowSelect;

            // ALTURA_LINHA is passed unconverted, unlike the other heights, so any scaling of the
            // row height is up to EstilizarGrade.
            mEstilo.EstilizarGrade(dgvDatos, ALTURA_LINHA, 30);

            // O cabeçalho some: a faixa escura acima da grade já faz esse papel.
            dgvDatos.ColumnHeadersVisible = false;
            dgvDatos.CellBorderStyle          = DataGridViewCellBorderStyle.None;
            dgvDatos.DefaultCellStyle.SelectionBackColor = Estilo4X.AcentoClaro;
            dgvDatos.DefaultCellStyle.SelectionForeColor = Tema4X.Texto;

            dgvDatos.Columns.Add(new DataGridViewTextBoxColumn
            {
                Name       = "colItem",
                AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill,
                SortMode   = DataGridViewColumnSortMode.NotSortable
            });

            // VIRTUAL: a lista pode ter muitas linhas.
            dgvDatos.CellValueNeeded += delegate(object s, DataGridViewCellValueEventArgs e)
            {
                // ItemDaLinha returns null for out-of-range indices, so a request that arrives
                // while RowCount and mVisiveis disagree yields an empty cell instead of an
                // exception.
                ItemCatalogo4X item = ItemDaLinha(e.RowIndex);
                e.Value = item == null ? null : item.Nome;
            };
            // Painting replaces the cell value entirely; the value from CellValueNeeded only feeds
            // the grid's own behaviour, not what is drawn.
            dgvDatos.CellPainting      += AoPintarLinha;
            // Fires repeatedly while Preencher resets rows; AtualizarId ignores those calls while
            // mPreenchendo is set.
            dgvDatos.SelectionChanged  += delegate { Executar(AtualizarId, "AtualizarId"); };
            // A double-click on a row whose PodeEscolher is false does nothing, because Escolher
            // returns early.
            dgvDatos.CellDoubleClick   += delegate(object s, DataGridViewCellEventArgs e)
            {
                Executar(() => Escolher(ItemDaLinha(e.RowIndex)), "Escolher");
            };
            dgvDatos.KeyDown += AoTeclarNaLista;
        }

        private void MontarBarra()
        {
            toolStrip1.Name = "toolStrip1";
            toolStrip1.Dock = DockStyle.Bottom;

            toolStripProgressBar.Name = "toolStripProgressBar";
            toolStripLabel.Name = "toolStripLabel";
            toolStripSeparator1.Name = "toolStripSeparator1";
            toolStripSeparator2.Name = "toolStripSeparator2";
            tslId.Name = "tslId";
            tslTotalResultado.Name = "tslTotalResultado";
            // The progress bar and its label are added first; the buttons added later are
            // right-aligned, so they sit at the other end of the strip.
            toolStrip1.Items.AddRange(new ToolStripItem[]
            {
                toolStripProgressBar, toolStripLabel, toolStripSeparator1,
                tslId, toolStripSeparator2, tslTotalResultado
            });

            AcrescentarBotao(tsbSair, "tsbSair", delegate    { Close(); });
            AcrescentarBotao(tsbAtualizar, "tsbAtualizar",
                delegate { ExecutarAsync(CarregarAsync, "CarregarAsync"); });
            AcrescentarBotao(tsbClear, "tsbClear", delegate  { Executar(Limpar, "Limpar"); });

            // Icons and the separator are assigned after the buttons are in the strip, since each
            // call receives items already added.
            mBarra = new BarraComandos4X(toolStrip1, mEstilo);
            mBarra.Botao(tsbClear,     "limpar");
            mBarra.Botao(tsbAtualizar, "atualizar");
            mBarra.Botao(tsbSair,      "sair");
            mBarra.SeparadorAEsquerdaDe(tsbSair);
            mBarra.Carga(toolStripProgressBar, toolStripLabel, toolStripLabel);
        }

        private void AcrescentarBotao(ToolStripButton botao, string nome, Action acao)
        {
            botao.Name = nome;
            botao.Alignment = ToolStripItemAlignment.Right;
            // The action is wrapped so each button's click only invokes the delegate passed in,
            // without seeing sender or arguments.
            botao.Click += delegate { acao(); };
            toolStrip1.Items.Add(botao);
        }

        // === CICLO ===========================================================

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // ANTES da primeira pintura: os textos do cabeçalho, da busca e da
            // barra já saem no idioma do cliente.
            Executar(AplicarIdioma, "AplicarIdioma");

            // A FAIXA SO APARECE COM O FILTRO ATIVO.
            pnlFiltro.Visible = TemFiltroDeTipo && FiltroIdTipo.HasValue;

            // Centraliza sobre a janela que a chamou (Owner).
            if (Owner != null)
            {
                // Centres on the owner's bounds; with a large owner offset, the window can end up
                // partly off the owner's screen, since the result is not clamped.
                Location = new Point(
                    Owner.Left + (Owner.Width  - Width)  / 2,
                    Owner.Top  + (Owner.Height - Height) / 2);
            }
        }

        /// <summary>
        /// The first load starts only after the window is visible, so the empty list and progress
        /// bar are drawn before the read begins.
        /// </summary>
        protected override async void OnShown(EventArgs e)
        {
            base.OnShown(e);
            try
            {
                await CarregarAsync();
            }
            catch (Exception ex)
            {
                // A failure that arrives after the window closed is dropped instead of opening a
                // dialog for a disposed form.
                if (TelaAtiva) ErroHelper.Mostrar(ex, Name + ".CarregarAsync", this);
            }
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            // Set after base.OnFormClosing so that a FormClosing handler that cancels leaves the
            // form active; a pending load then still applies its result.
            mFechando = !e.Cancel;
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Returning true consumes the key, so Ctrl+F does not reach the focused control as
            // well.
            if (keyData == (Keys.Control | Keys.F))
            {
                txt_buscar.Focus();
                txt_buscar.SelectAll();
                return true;
            }
            // Escape closes without choosing, so DialogResult is left at whatever value it had.
            if (keyData == Keys.Escape)
            {
                Close();
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Checked after each await and in language callbacks, because those can run after the
        /// window closed or was disposed.
        /// </summary>
        private bool TelaAtiva { get { return !mFechando && !IsDisposed; } }

        #region Idioma

        /// <summary>
        /// Public and repeatable: called once in OnLoad and again on every language change, so it
        /// only overwrites texts and never adds handlers or controls.
        /// </summary>
        public void AplicarIdioma()
        {
            Text = TP("Titulo");

            Dica(tsbClear,     "dicaLimpar");
            Dica(tsbAtualizar, "dicaAtualizar");
            Dica(tsbSair,      "dicaSair");

            mBarra.TextoCarregado(T("carregado"));

            Estilo4X.DicaDaCaixa(txt_buscar, TP("Pesquisar"));

            AtualizarId();
            tslTotalResultado.Text = Formatar("total",
                mVisiveis.Count.ToString("N0", CultureInfo.CurrentCulture));
            Invalidate(true);
        }

        private static void Dica(ToolStripItem item, string chave)
        {
            // The same text is used as caption and tooltip; how much of the caption shows depends
            // on how BarraComandos4X lays out the button.
            item.Text = item.ToolTipText = T(chave);
        }

        private void AoTrocarIdioma(object sender, EventArgs e)
        {
            // The language event can fire after close but before the event is removed, so inactive
            // windows skip the update.
            if (TelaAtiva) Executar(AplicarIdioma, "AoTrocarIdioma");
        }

        #endregion

        #region Carregamento

        /// <summary>
        /// Incremented by every load; a load applies its result and resets the progress bar only
        /// while its own number is still the current one.
        /// </summary>
        private int mGeracao;
        private bool mFechando;
        /// <summary>
        /// True only while Preencher resets the grid, so the selection events it causes do not
        /// update the id label with half-built rows.
        /// </summary>
        private bool mPreenchendo;
        /// <summary>
        /// Decides where the initial selection comes from: IdAtual before the first successful
        /// load, the current row afterwards.
        /// </summary>
        private bool mJaCarregou;

        private async Task CarregarAsync()
        {
            // Taken before the first await, so a later call makes this load stale; for example,
            // load 1 is still reading when load 2 starts, and when load 1 returns it finds
            // mGeracao = 2 and discards its rows.
            int minha = ++mGeracao;

            MostrarProgresso(0);
            tsbAtualizar.Enabled = false;
            try
            {
                // The source is created on the UI thread and then used inside Task.Run, so
                // whatever it returns must tolerate use from another thread.
                IFonteCatalogo4X fonte = CatalogoDados4X.Criar();
                MostrarProgresso(40);

                // Roda FORA da UI.
                List<ItemCatalogo4X> lidos = await Task.Run(() => Ler(fonte));

                // A stale or closed load leaves mTodos untouched; the finally block below then
                // also skips the button and progress updates.
                if (!TelaAtiva || minha != mGeracao) return;

                // Read before mTodos is replaced, so a refresh keeps the row the user had selected
                // if it is still present after reloading.
                int? anterior = mJaCarregou ? Escolhido() : IdAtual;

                mTodos.Clear();
                mTodos.AddRange(lidos);
                mJaCarregou = true;

                // Reapplies the current search text and type filter to the new rows, so refreshing
                // does not clear what the user typed.
                Preencher(anterior);
            }
            finally
            {
                // Only the latest load re-enables the button; an exception in Ler skips Preencher
                // but still restores the button here, and the exception then goes to the caller.
                if (TelaAtiva && minha == mGeracao)
                {
                    tsbAtualizar.Enabled = true;
                    MostrarProgresso(100);
                }
            }
        }

        /// <summary>
        /// PERCENTUAL REAL, na mesma barra e com o mesmo texto das listas do 3X — duas
        /// listas da mesma família não contam o carregamento de jeito diferente.
        /// </summary>
        private void MostrarProgresso(int percentual)
        {
            // The ToolStripProgressBar throws for values outside its Minimum..Maximum, so callers
            // pass only 0, 40 and 100.
            toolStripProgressBar.Value = percentual;
            toolStripLabel.Text = percentual.ToString(CultureInfo.InvariantCulture) + "%";
        }

        #endregion

        #region Lista e busca

        private ItemCatalogo4X ItemDaLinha(int indice)
        {
            // Null covers negative indices, such as header rows, and indices past the end of the
            // visible list.
            return indice < 0 || indice >= mVisiveis.Count ? null : mVisiveis[indice];
        }

        private int? Escolhido()
        {
            // Maps the grid's current row back to its item, so the id comes from the filtered list
            // and not from mTodos.
            ItemCatalogo4X item = dgvDatos.CurrentRow == null ? null : ItemDaLinha(dgvDatos.CurrentRow.Index);
            return item == null ? (int?)null : item.Id;
        }

        /// <summary>
        /// ÚNICO ponto que monta a lista visível. A BUSCA É VIVA: este método roda a
        /// cada tecla, sobre o que já veio do banco — sem novo acesso.
        /// </summary>
        private void Preencher(int? escolher)
        {
            // Rebuilt from mTodos every time, so clearing the search restores every row without a
            // new database read.
            mVisiveis.Clear();
            foreach (ItemCatalogo4X item in mTodos)
            {
                if (PassaNoFiltro(item) && PassaNaBusca(item)) mVisiveis.Add(item);
            }

            // Quando a ÚLTIMA escolha está na lista visível, ela é o registro COLOCADO
            // EM FOCO. Sem ela (ou se ela sumiu pelo filtro), o primeiro registro habilitado.
            int indice = escolher.HasValue ? mVisiveis.FindIndex(x => x.Id == escolher.Value) : -1;
            // Example: escolher = 42 with id 42 filtered out gives -1, so the first row with
            // PodeEscolher is chosen; if no visible row can be chosen, nothing is selected.
            if (indice < 0 && mVisiveis.Count > 0)
            {
                indice = mVisiveis.FindIndex(x => x.PodeEscolher);
            }

            mPreenchendo = true;
            try
            {
                // Dropping to zero first makes the virtual grid discard all its rows and ask for
                // every value again, even when the new count equals the old one.
                dgvDatos.RowCount = 0;
                dgvDatos.RowCount = mVisiveis.Count;
                dgvDatos.ClearSelection();
                // Clears the grid's default current cell, so an index of -1 really leaves nothing
                // current and Escolhido returns null.
                dgvDatos.CurrentCell = null;
                if (indice >= 0)
                {
                    dgvDatos.CurrentCell = dgvDatos.Rows[indice].Cells[0];
                    dgvDatos.Rows[indice].Selected = true;
                }
            }
            finally { mPreenchendo = false; }

            // Run once after the reset, when mPreenchendo is false again, so the label shows the
            // row actually selected.
            AtualizarId();
            tslTotalResultado.Text = Formatar("total",
                mVisiveis.Count.ToString("N0", CultureInfo.CurrentCulture));

            pnlCabecalho.Invalidate();
            pnlRodape.Invalidate();
            dgvDatos.Invalidate();
        }

        private bool PassaNoFiltro(ItemCatalogo4X item)
        {
            // Passes everything when the catalog has no type filter or no type is set; otherwise
            // only items whose IdTipo equals FiltroIdTipo.
            return !TemFiltroDeTipo || !FiltroIdTipo.HasValue || item.IdTipo == FiltroIdTipo.Value;
        }

        private bool PassaNaBusca(ItemCatalogo4X item)
        {
            // The text is read and trimmed once per item; a term of only spaces counts as empty
            // and lets every item through.
            string termo = txt_buscar.Text.Trim();
            return termo.Length == 0
                || Contem(item.Nome, termo)
                || Contem(Subtitulo(item), termo)
                || Contem(item.Id.ToString(CultureInfo.InvariantCulture), termo);
        }

        // Ignora maiúsculas e acentos — "sao paulo" acha "São Paulo".
        private static bool Contem(string texto, string parte)
        {
            // Null or empty text never matches; IgnoreNonSpace makes accented and plain letters
            // compare equal in the current culture.
            return !string.IsNullOrEmpty(texto)
                && CultureInfo.CurrentCulture.CompareInfo.IndexOf(
                       texto, parte, CompareOptions.IgnoreCase | CompareOptions.IgnoreNonSpace) >= 0;
        }

        private void AtualizarId()
        {
            // Skipped while Preencher resets the grid; Preencher calls it again once the new
            // selection is in place.
            if (mPreenchendo) return;
            int? id = Escolhido();
            tslId.Text = id.HasValue ? Formatar("id", id.Value.ToString(CultureInfo.CurrentCulture)) : string.Empty;
        }

        private void AoTeclarNaLista(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return && e.Modifiers == Keys.None)
            {
                // Suppressing the key stops the grid's default Enter behaviour of moving to the
                // next row before the choice is made.
                e.Handled = e.SuppressKeyPress = true;
                if (dgvDatos.CurrentRow != null) Escolher(ItemDaLinha(dgvDatos.CurrentRow.Index));
            }
        }

        private void Limpar()
        {
            // Clearing the text raises TextChanged, which refills the list with every row that
            // passes the type filter and keeps the current selection.
            txt_buscar.Clear();
            txt_buscar.Focus();
        }

        private void Escolher(ItemCatalogo4X item)
        {
            // Null and unselectable items are ignored, so neither Enter nor double-click can close
            // the window on a disabled row.
            if (item == null || !item.PodeEscolher) return;
            // Copied to a local so a handler removed between the check and the call cannot cause a
            // null call.
            EventHandler<ClientSelectedEventArgs> receber = ClientSelected;
            if (receber != null) receber(this, new ClientSelectedEventArgs(item.Id, item.Nome));
            // DialogResult is set before Close, so a caller using ShowDialog receives OK.
            DialogResult = DialogResult.OK;
            Close();
        }

        #endregion

        #region Desenho

        private void DisporBusca()
        {
            // With E returning its input unchanged, a 50-high panel gives (50 - 1 - 30) / 2 = 9 as
            // the top; the 1 leaves out the bottom line drawn on the panel.
            int margem = E(14);
            int altura = E(30);
            // The width never falls below E(60), so a very narrow panel still leaves room to type.
            mMoldura.DefinirArea(txt_buscar,
                new Rectangle(margem, (pnlBusca.Height - 1 - altura) / 2,
                    Math.Max(E(60), pnlBusca.ClientSize.Width - margem * 2), altura));
        }

        private void DesenharCabecalho(object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            int altura = pnlCabecalho.Height;
            Estilo4X.DesenharLinhaDeBaixo(sender, e);

            // The icon is vertically centred at its own pixel size, which was set when it was
            // created in MontarLayout.
            g.DrawImage(mIconeCabecalho, E(16), (altura - mIconeCabecalho.Height) / 2,
                mIconeCabecalho.Width, mIconeCabecalho.Height);

            int x = E(16) + mIconeCabecalho.Width + E(ESPACO);
            // The width returned by Escrever moves x, so the count badge is placed just after the
            // title text, whatever its length in the current language.
            x += Estilo4X.Escrever(g, TP("Cabecalho"), mEstilo.FonteTitulo, Tema4X.Texto,
                x, 0, pnlCabecalho.Width - x, altura - 1) + E(8);

            // Shows the visible count, so it changes with the search and type filter, not with the
            // number of rows loaded.
            mEstilo.Contagem(g, mVisiveis.Count.ToString("N0", CultureInfo.CurrentCulture),
                x, altura / 2, Estilo4X.FundoContagem, Tema4X.Texto2);
        }

        private void DesenharFiltro(object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            int altura = pnlFiltro.Height;
            Estilo4X.DesenharLinhaDeBaixo(sender, e);

            int x = E(16);
            x += Estilo4X.Escrever(g, T("soDoTipo"), mEstilo.FonteTexto, Tema4X.Texto2,
                x, 0, pnlFiltro.Width - x, altura - 1) + E(8);

            // Falls back to the numeric id when no name was given, and to empty text when no type
            // is set either.
            string nome = string.IsNullOrEmpty(FiltroNomeTipo)
                ? (FiltroIdTipo.HasValue ? FiltroIdTipo.Value.ToString(CultureInfo.CurrentCulture) : string.Empty)
                : FiltroNomeTipo;
            int larguraNome = Estilo4X.Medir(g, nome, mEstilo.FontePequenaNegrito).Width;
            int larguraX = Estilo4X.Medir(g, "×", mEstilo.FontePequenaNegrito).Width;
            int altura2 = mEstilo.E(22);
            // The pill is as wide as the name plus the × plus fixed padding, and as tall as E(22);
            // the radius of half its height gives round ends.
            var pilula = new Rectangle(x, (altura - altura2) / 2, larguraNome + larguraX + mEstilo.E(26), altura2);
            Estilo4X.Preencher(g, pilula, altura2 / 2, Estilo4X.AcentoClaro);
            using (var borda = new Pen(ColorTranslator.FromHtml("#CDC4F5")))
            using (GraphicsPath pl = Estilo4X.Caminho(pilula, altura2 / 2))
            {
                g.SmoothingMode = SmoothingMode.AntiAlias;
                g.DrawPath(borda, pl);
                g.SmoothingMode = SmoothingMode.Default;
            }
            Estilo4X.Escrever(g, nome, mEstilo.FontePequenaNegrito, Tema4X.Acento,
                pilula.Left + E(ESPACO), pilula.Top, larguraNome, pilula.Height);
            // The hit area is recomputed on every paint and covers the × plus padding at the right
            // end of the pill, so it follows the pill when the name or the language changes.
            mAreaFecharFiltro = new Rectangle(pilula.Right - larguraX - mEstilo.E(12), pilula.Top, larguraX + mEstilo.E(12), pilula.Height);
            Estilo4X.Escrever(g, "×", mEstilo.FontePequenaNegrito, Tema4X.Acento,
                mAreaFecharFiltro.Left + mEstilo.E(2), pilula.Top, larguraX + mEstilo.E(4), pilula.Height);
        }

        private void AoClicarNoFiltro(object sender, MouseEventArgs e)
        {
            if (mAreaFecharFiltro.Contains(e.Location))
            {
                // Clearing the filter is one-way here: the band hides and Preencher shows every
                // item that matches the search.
                FiltroIdTipo = null;
                pnlFiltro.Visible = false;
                Preencher(Escolhido());
            }
        }

        private void DesenharRodape(object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            int altura = pnlRodape.Height;
            Estilo4X.DesenharLinhaDeCima(g, pnlRodape.Width);

            // The per-catalog key is chosen by count and then formatted with it, for example
            // ContagemVarios with "1,234".
            string contagem = TP(mVisiveis.Count == 1 ? "ContagemUm" : "ContagemVarios");
            contagem = string.Format(CultureInfo.CurrentCulture, contagem,
                mVisiveis.Count.ToString("N0", CultureInfo.CurrentCulture));
            // The type name wraps the count only when filtering applies and a name exists; an
            // id-only filter shows the bare count.
            if (TemFiltroDeTipo && FiltroIdTipo.HasValue
                && !string.IsNullOrEmpty(FiltroNomeTipo))
            {
                contagem = Formatar("contagemDoTipo", contagem, FiltroNomeTipo);
            }

            int larguraContagem = Estilo4X.Medir(g, contagem, mEstilo.FontePequena).Width;
            int x = pnlRodape.Width - E(14);
            Estilo4X.Escrever(g, contagem, mEstilo.FontePequena, Tema4X.Texto2,
                x - larguraContagem, 1, larguraContagem, altura - 1);
            // The count is drawn right-aligned first, and the footer text gets the width that
            // remains to its left, minus a E(16) gap.
            x -= larguraContagem + E(16);
            Estilo4X.Escrever(g, T("rodape"), mEstilo.FontePequena, Tema4X.Texto2,
                E(14), 1, x - E(14), altura - 1);
        }

        private void AoPintarLinha(object sender, DataGridViewCellPaintingEventArgs e)
        {
            // Header cells have negative indices and keep their default painting.
            if (e.RowIndex < 0 || e.ColumnIndex < 0) return;
            ItemCatalogo4X item = ItemDaLinha(e.RowIndex);
            if (item == null) return;
            // Setting Handled stops the grid's own painting, so everything the row shows must be
            // drawn below.
            e.Handled = true;

            Graphics g = e.Graphics;
            Rectangle area = e.CellBounds;
            bool selecionada = (e.State & DataGridViewElementStates.Selected) == DataGridViewElementStates.Selected;

            // Precedence: Excluido wins over inactive, and both win over selection; a selected
            // excluded row keeps its colour and shows only the accent bar.
            Color fundo = Tema4X.Fundo;
            if (item.Excluido)       fundo = CorExcluido;
            else if (!item.Ativo)    fundo = Color.Yellow;
            else if (selecionada)    fundo = Estilo4X.AcentoClaro;
            using (var pincel = new SolidBrush(fundo)) g.FillRectangle(pincel, area);

            if (selecionada)
            {
                using (var barra = new SolidBrush(Tema4X.Acento))
                    g.FillRectangle(barra, area.Left, area.Top, E(3), area.Height - 1);
            }
            using (var linha = new Pen(Tema4X.Separador))
                g.DrawLine(linha, area.Left, area.Bottom - 1, area.Right, area.Bottom - 1);

            // Bands are laid out from the right first; their left edge then limits how wide the
            // name and subtitle may be.
            int larguraMarcas = DesenharMarcas(g, Marcas(item), area.Right - E(16), area.Top + area.Height / 2);

            int esq = area.Left + E(18);
            // Clamped at zero so a narrow row with many bands yields no text rather than a
            // negative width.
            int larguraTexto = Math.Max(0, larguraMarcas - E(ESPACO) - esq);
            // The state label replaces the subtitle for excluded and inactive items.
            string sub = item.Excluido ? T("excluido") : (!item.Ativo ? T("inativo") : Subtitulo(item));

            Estilo4X.Escrever(g, item.Nome, mEstilo.FonteAba, Tema4X.Texto,
                esq, area.Top + E(8), larguraTexto, E(22));
            Estilo4X.Escrever(g, sub, mEstilo.FontePequena, Tema4X.Texto3,
                esq, area.Top + E(30), larguraTexto, E(18));
        }

        /// <summary>
        /// Faixas no lado direito da linha. Devolve a borda esquerda da primeira faixa.
        /// </summary>
        private int DesenharMarcas(Graphics g, IList<Color> cores, int direita, int centroY)
        {
            // A null list counts as no bands; the left edge returned is then just the right limit
            // passed in.
            int n = cores == null ? 0 : cores.Count;
            if (n == 0) return direita;

            int gap    = E(3);
            // Up to six bands keep width E(10); beyond that they share about E(64). With E
            // returning its input and n = 8: (64 - 3 * 7) / 8 = 5; with n = 20 the share is 0, so
            // the E(3) floor applies and the bands grow past 64.
            int largura = n <= 6 ? E(10) : Math.Max(E(3), (E(64) - gap * (n - 1)) / n);
            int altura = E(26);
            // For n = 3 at width 10 and gap 3, the bands start 36 to the left of the right limit.
            int inicio = direita - (largura * n + gap * (n - 1));

            for (int i = 0; i < n; i++)
            {
                Estilo4X.Preencher(g,
                    new Rectangle(inicio + i * (largura + gap), centroY - altura / 2, largura, altura),
                    E(2), cores[i]);
            }
            return inicio;
        }

        #endregion

        #region Execução

        /// <summary>
        /// TUDO passa por aqui — um ponto só para pôr o nome da subrotina no diagnóstico.
        /// </summary>
        private void Executar(Action passo, string nome)
        {
            try
            {
                passo();
            }
            catch (Exception ex)
            {
                // Failures are only logged with the step name; the window stays open and shows no
                // message.
                ErroHelper.Registrar(ex, Name + "." + nome);
            }
        }

        private async void ExecutarAsync(Func<Task> passo, string nome)
        {
            try
            {
                // Async void so it can serve as a click handler; exceptions must therefore be
                // caught here, since no caller can observe them.
                await passo();
            }
            catch (Exception ex)
            {
                // Unlike Executar, failures are shown to the user, but only while the window is
                // still active.
                if (TelaAtiva) ErroHelper.Mostrar(ex, Name + "." + nome, this);
            }
        }

        #endregion

        #region Evento

        // O tipo que os catálogos especializados referenciam.
        public class ClientSelectedEventArgs : EventArgs
        {
            public ClientSelectedEventArgs(int id, string nome)
            {
                Id   = id;
                Nome = nome;
            }

            /// <summary>
            /// Set only by the constructor, so the values a handler receives stay fixed.
            /// </summary>
            public int    Id   { get; private set; }
            public string Nome { get; private set; }
        }

        #endregion
    }
}
