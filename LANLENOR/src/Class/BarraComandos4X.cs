/*
 * Styles a WinForms ToolStrip as a command bar, paints a tab header strip over a TabControl, lays
 * out text with asterisk-marked bold runs, and paints a close button on a notice strip.
 * BarraComandos4X sizes and positions strip items with the scale helper E, and swaps a progress
 * bar and percentage label for a "loaded" label once the percentage text reads "100%" and a timer
 * fires. FaixaAbas4X rebuilds a list of tab rectangles on every paint and uses that list for mouse
 * hit testing, so hits always reflect the last paint. TextoRico4X runs one layout loop both to
 * measure and to draw, so the measured height and the drawn text agree. BotaoFecharAviso4X hooks
 * mouse events on a host control until it is disposed.
 */
namespace LANLENOR.Class
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Globalization;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    /// <summary>
    /// Wraps one ToolStrip given at construction; Carga must run before the progress, loaded-label
    /// and timer fields are used, while TextoCarregado and MostrarConexao only act once their
    /// labels exist.
    /// </summary>
    internal sealed class BarraComandos4X
    {
        private const int ALTURA = 42;

        // Mensagens da comctl32 para as cores da barra de progresso.
        private const int PBM_SETBARCOLOR = 0x0409;
        private const int PBM_SETBKCOLOR = 0x2001;

        // Espera depois dos 100% antes de trocar a barra de progresso pelo rotulo de carregado.
        private const int ESPERA_CARREGADO_MS = 2500;

        private const string CEM_POR_CENTO = "100%";

        /// <summary>
        /// Reuses the two status icons built here for the connection label, so every switch between
        /// ok and alert shares the same two images.
        /// </summary>
        public BarraComandos4X(
            ToolStrip barra,
            Estilo4X estilo,
            ToolStripItem destaque = null)
        {
            mBarra = barra;
            mEstilo = estilo;
            mIconeOk = estilo.Icone("status-ok", 16, Estilo4X.Ok, Tema4X.Fundo);
            mIconeAlerta = estilo.Icone("alerta-triangulo", 16, System.Drawing.Color.FromArgb(0xB4, 0x53, 0x09), Tema4X.Fundo);
            barra.Renderer = new RenderizadorBarraComandos4X(destaque);
            barra.GripStyle = ToolStripGripStyle.Hidden;
            barra.ShowItemToolTips = true;
            barra.Padding = new System.Windows.Forms.Padding(estilo.E(8), 0, estilo.E(8), 0);
            // AutoSize is turned off first so the scaled fixed Height set next is not replaced by
            // a height computed from the items.
            barra.AutoSize = false;
            barra.Height = estilo.E(ALTURA);
        }

        /// <summary>
        /// Makes the item a fixed icon-only button; at unscaled size the 32 px height plus 5 px top
        /// and bottom margins gives 42, exactly the bar's ALTURA. Overflow Never keeps it on the
        /// bar instead of the overflow menu.
        /// </summary>
        public void Botao(ToolStripItem item, string icone, System.Drawing.Color? corUnica = null)
        {
            item.DisplayStyle = ToolStripItemDisplayStyle.Image;
            item.Image = mEstilo.Icone(icone, 20, corUnica, Tema4X.Fundo);
            item.ImageScaling = ToolStripItemImageScaling.None;
            item.AutoSize = false;
            item.Size = new System.Drawing.Size(mEstilo.E(34), mEstilo.E(32));
            item.Margin = new System.Windows.Forms.Padding(mEstilo.E(2), mEstilo.E(5), mEstilo.E(2), mEstilo.E(5));
            item.Overflow = ToolStripItemOverflow.Never;
        }

        /// <summary>
        /// Right-aligned items are laid out from the right edge in collection order, so inserting
        /// the separator just after item places it to item's left on screen. If item is not on the
        /// bar, IndexOf gives -1 and the separator goes to index 0.
        /// </summary>
        public ToolStripSeparator SeparadorAEsquerdaDe(ToolStripItem item)
        {
            System.Windows.Forms.ToolStripSeparator separador = new System.Windows.Forms.ToolStripSeparator();
            separador.Alignment = ToolStripItemAlignment.Right;
            separador.AutoSize = false;
            separador.Size = new System.Drawing.Size(mEstilo.E(13), mEstilo.E(32));
            separador.Overflow = ToolStripItemOverflow.Never;
            mBarra.Items.Insert(mBarra.Items.IndexOf(item) + 1, separador);
            return separador;
        }

        /// <summary>
        /// Removing novo before looking up referencia matters: if novo sat before referencia, the
        /// removal shifts referencia's index down by one, and reading the index afterwards keeps
        /// the insert right after it.
        /// </summary>
        public void PorAEsquerdaDe(ToolStripItem novo, ToolStripItem referencia)
        {
            mBarra.Items.Remove(novo);
            mBarra.Items.Insert(mBarra.Items.IndexOf(referencia) + 1, novo);
        }

        // Barra de progresso e percentual enquanto carrega; ao chegar a 100% dao lugar ao rotulo de
        // carregado, inserido logo depois do item informado.
        public void Carga(ToolStripProgressBar progresso, ToolStripLabel percentual, ToolStripItem depoisDe)
        {
            mProgresso = progresso;
            mPercentual = percentual;
            progresso.AutoSize = false;
            progresso.Size = new System.Drawing.Size(mEstilo.E(90), mEstilo.E(8));
            progresso.Margin = new System.Windows.Forms.Padding(mEstilo.E(4), 0, mEstilo.E(6), 0);
            // ProgressBar is the hosted native control and may be null, in which case only size
            // and margin are applied.
            ProgressBar barra = progresso.ProgressBar;
            if (barra != null)
            {
                barra.ForeColor = Tema4X.Acento;
                barra.BackColor = Tema4X.Separador;
                // Colors sent as window messages live in the native handle, so they are sent again
                // whenever a new handle is created; the direct call below only works if a handle
                // already exists.
                barra.HandleCreated += delegate { AplicarCores(barra); };
                progresso.Style = ProgressBarStyle.Continuous;
                AplicarCores(barra);
            }

            mCarregado = NovoRotulo("tslCarregado4X", mIconeOk);
            // Fica oculto ate a carga terminar.
            mCarregado.Visible = false;
            // The loaded label starts hidden and sits right after depoisDe; Mostrar later flips it
            // against the progress bar and percentage label.
            mBarra.Items.Insert(mBarra.Items.IndexOf(depoisDe) + 1, mCarregado);

            mTempo = mEstilo.Guardar(new Timer());
            // The timer is used as a one-shot delay: it is stopped on each tick, so each start
            // gives one wait of ESPERA_CARREGADO_MS.
            mTempo.Interval = ESPERA_CARREGADO_MS;
            mTempo.Tick += AoPassarTempo;
            // Progress is driven only by whoever writes the percentage label's text; this class
            // never reads the progress bar's value.
            percentual.TextChanged += AoMudarPercentual;
        }

        public ToolStripLabel NovoRotulo(string nome, System.Drawing.Image imagem = null)
        {
            return new System.Windows.Forms.ToolStripLabel()
            {
                Name = nome,
                Image = imagem,
                ImageScaling = ToolStripItemImageScaling.None,
                TextImageRelation = TextImageRelation.ImageBeforeText,
                Margin = new System.Windows.Forms.Padding(mEstilo.E(4), 1, mEstilo.E(4), 2)
            };
        }

        /// <summary>
        /// Each text change stops any pending wait and shows the bar again; only the exact text
        /// "100%" starts the wait and raises Concluiu, so a text like "100 %" never completes.
        /// Concluiu fires right away, before the label swap 2.5 seconds later.
        /// </summary>
        private void AoMudarPercentual(object sender, System.EventArgs e)
        {
            mTempo.Stop();
            // A cada avanco a barra e o percentual reaparecem, inclusive se a espera ainda estava
            // correndo - carga nova vence a mensagem antiga.
            Mostrar(true);
            if (mPercentual.Text != CEM_POR_CENTO)
            {
                return;
            }

            // Start after the Stop above restarts the full interval, so a second "100%" after a
            // brief change waits the whole 2500 ms again.
            mTempo.Start();
            if (Concluiu != null)
            {
                Concluiu.Invoke(this, EventArgs.Empty);
            }
        }

        private void AoPassarTempo(object sender, System.EventArgs e)
        {
            mTempo.Stop();
            // The tick can arrive after the strip has been disposed; in that case the items are
            // left untouched.
            if (mBarra.IsDisposed)
            {
                return;
            }

            Mostrar(false);
        }

        /// <summary>
        /// Keeps the three items mutually exclusive: the progress bar and percentage share one
        /// visibility and the loaded label always has the opposite one.
        /// </summary>
        private void Mostrar(bool carregando)
        {
            mProgresso.Visible = carregando;
            mPercentual.Visible = carregando;
            mCarregado.Visible = !carregando;
        }

        /// <summary>
        /// Without a handle there is nothing to send to, so it returns and relies on the
        /// HandleCreated hook. Empty theme names turn off visual styles for this one control,
        /// because a themed progress bar ignores PBM_SETBARCOLOR; ColorTranslator.ToWin32 gives the
        /// COLORREF the messages expect.
        /// </summary>
        private void AplicarCores(ProgressBar barra)
        {
            if (!barra.IsHandleCreated)
            {
                return;
            }

            SetWindowTheme(barra.Handle, string.Empty, string.Empty);
            SendMessage(barra.Handle, PBM_SETBARCOLOR, IntPtr.Zero, (IntPtr)ColorTranslator.ToWin32(Tema4X.Acento));
            SendMessage(barra.Handle, PBM_SETBKCOLOR, IntPtr.Zero, (IntPtr)ColorTranslator.ToWin32(Tema4X.Separador));
        }

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern System.IntPtr SendMessage(System.IntPtr janela, int mensagem, System.IntPtr parametro, System.IntPtr valor);

        [DllImport("uxtheme.dll", CharSet = CharSet.Unicode)]
        private static extern int SetWindowTheme(System.IntPtr janela, string aplicacao, string lista);

        /// <summary>
        /// Adds a separator and a label after item and starts the label with the ok icon;
        /// MostrarConexao updates this label afterwards.
        /// </summary>
        public ToolStripLabel ConexaoDepoisDe(ToolStripItem item)
        {
            mConexao = TextoDepoisDe(item, "tslConexao4X");
            mConexao.Image = mIconeOk;
            return mConexao;
        }

        // Aberta com o icone de ok; fechada com o icone de alerta, que acompanha o texto no mesmo rotulo.
        public void MostrarConexao(string texto, bool aberta)
        {
            // Does nothing before ConexaoDepoisDe has run. The icon is only reassigned together
            // with a text change, so a call with the same text and a different aberta leaves the
            // icon as it was.
            if (mConexao != null && mConexao.Text != texto)
            {
                mConexao.Text = texto;
                mConexao.Image = aberta ? mIconeOk : mIconeAlerta;
            }
        }

        public void TextoCarregado(string texto)
        {
            if (mCarregado != null)
            {
                mCarregado.Text = texto;
            }
        }

        /// <summary>
        /// Separator goes at item's index + 1 and the label at + 2, so the label follows the
        /// separator; for a missing item they land at indexes 0 and 1.
        /// </summary>
        public ToolStripLabel TextoDepoisDe(ToolStripItem item, string nome)
        {
            System.Windows.Forms.ToolStripSeparator separador = new System.Windows.Forms.ToolStripSeparator();
            System.Windows.Forms.ToolStripLabel texto = NovoRotulo(nome, null);
            int posicao = mBarra.Items.IndexOf(item);
            mBarra.Items.Insert(posicao + 1, separador);
            mBarra.Items.Insert(posicao + 2, texto);
            return texto;
        }

        public event EventHandler Concluiu;

        private readonly ToolStrip mBarra;
        private readonly Estilo4X mEstilo;
        private readonly Image mIconeOk;
        private readonly Image mIconeAlerta;
        private System.Windows.Forms.Timer mTempo;
        private System.Windows.Forms.ToolStripProgressBar mProgresso;
        private System.Windows.Forms.ToolStripLabel mPercentual;
        private System.Windows.Forms.ToolStripLabel mCarregado;
        private System.Windows.Forms.ToolStripLabel mConexao;
    }

    /// <summary>
    /// Paints its own tab headers for the TabControl and drives its SelectedIndex from keys and
    /// clicks; Recortar pushes the TabControl's own headers out of view.
    /// </summary>
    internal sealed class FaixaAbas4X : Control
    {
        private const int ALTURA = 36;

        public FaixaAbas4X(TabControl abas, Estilo4X estilo)
        {
            mAbas = abas;
            mEstilo = estilo;
            // Selectable lets the strip take focus for arrow keys; double buffering and painting
            // only in WM_PAINT avoid flicker on the frequent hover repaints.
            SetStyle(
                ControlStyles.UserPaint |
                ControlStyles.ResizeRedraw |
                ControlStyles.Selectable |
                ControlStyles.AllPaintingInWmPaint |
                ControlStyles.OptimizedDoubleBuffer,
                true);
            Tag = "keep-font";
            TabStop = true;
            BackColor = Tema4X.Fundo;
            Height = estilo.E(ALTURA);
            AccessibleRole = AccessibleRole.PageTabList;
            // Repaints on any selection change, including ones made directly on the TabControl.
            mAbas.SelectedIndexChanged += delegate { Invalidate(); };
        }

        /// <summary>
        /// Called on every paint, so the text stays current without the strip being told it
        /// changed.
        /// </summary>
        public Func<string> TextoDireita { get; set; }

        public Image IconeDireita { get; set; }

        // Total de uma aba (null esconde).
        public void Contagem(TabPage pagina, Func<int?> quantos)
        {
            // Replaces any earlier function for the same page; the function runs on every paint,
            // and a null result hides the count badge.
            mContagens[pagina] = quantos;
        }

        /// <summary>
        /// Records how far the page area sits inside the TabControl on each side. Example: a
        /// 400x300 TabControl with DisplayRectangle (4, 24, 392, 272) gives left 4, top 24, right
        /// 4, bottom 4. Must run before Recortar, which otherwise uses zero margins.
        /// </summary>
        public void MedirOrelhas()
        {
            Rectangle area = mAbas.DisplayRectangle;
            mMargemDasOrelhas = new System.Windows.Forms.Padding(
                area.Left,
                area.Top,
                mAbas.Width - area.Right,
                mAbas.Height - area.Bottom);
        }

        // Estica o TabControl sobre o host com a medida de MedirOrelhas: as orelhas ficam de fora da
        // area visivel.
        public void Recortar(Control host)
        {
            // With the margins above and a 500x350 host, bounds become (-4, -24, 508, 378), so the
            // page area lands at the host's origin with exactly the host's size and the tab
            // headers fall outside it.
            Size tamanho = host.ClientSize;
            mAbas.Bounds = new Rectangle(
                -mMargemDasOrelhas.Left,
                -mMargemDasOrelhas.Top,
                tamanho.Width + mMargemDasOrelhas.Horizontal,
                tamanho.Height + mMargemDasOrelhas.Vertical);
        }

        /// <summary>
        /// Left and Right are claimed as input keys; otherwise dialog navigation would consume them
        /// and OnKeyDown would never see them.
        /// </summary>
        protected override bool IsInputKey(Keys keyData)
        {
            switch (keyData)
            {
                case Keys.Left:
                case Keys.Right:
                    return true;
            }

            return base.IsInputKey(keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.KeyCode == Keys.Left || e.KeyCode == Keys.Right)
            {
                // There is no wrap-around at either end; the key is still marked handled so focus
                // does not move off the strip.
                int proximo = mAbas.SelectedIndex + (e.KeyCode == Keys.Right ? 1 : -1);
                if (proximo >= 0 && proximo < mAbas.TabCount)
                {
                    mAbas.SelectedIndex = proximo;
                }

                e.Handled = true;
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            DefinirSobre(IndiceEm(e.Location));
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            DefinirSobre(-1);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            int indice = IndiceEm(e.Location);
            // The index is also checked against TabCount because the rectangles come from the last
            // paint and a tab may have been removed since.
            if (e.Button == MouseButtons.Left && indice >= 0 && indice < mAbas.TabCount)
            {
                mAbas.SelectedIndex = indice;
            }
        }

        /// <summary>
        /// Repaints on focus changes so the focus rectangle drawn in DesenharAba appears or
        /// disappears.
        /// </summary>
        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            Invalidate();
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            Invalidate();
        }

        /// <summary>
        /// Invalidates only when the hovered tab changes, not on every mouse move; -1 means no tab
        /// and restores the default cursor.
        /// </summary>
        private void DefinirSobre(int indice)
        {
            if (mSobre != indice)
            {
                mSobre = indice;
                Cursor = indice >= 0 ? Cursors.Hand : Cursors.Default;
                Invalidate();
            }
        }

        /// <summary>
        /// Rectangles are added in tab order during paint, so position i in the list is tab i;
        /// returns -1 before the first paint or outside every tab.
        /// </summary>
        private int IndiceEm(Point ponto)
        {
            for (int i = 0; i < mAreas.Count; i++)
            {
                if (mAreas[i].Contains(ponto))
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Returns Rectangle.Empty for an index outside the last painted tabs, including before the
        /// first paint.
        /// </summary>
        public Rectangle AreaDa(int indice)
        {
            if (indice < 0 || indice >= mAreas.Count)
            {
                return Rectangle.Empty;
            }

            return mAreas[indice];
        }

        /// <summary>
        /// Draws the bottom divider, then lays tabs out left to right from E(11), rebuilding the
        /// hit-test list. Any exception is passed to ErroHelper.Registrar with a tag instead of
        /// propagating from the paint handler.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            try
            {
                Graphics g = e.Graphics;
                using (Pen divisoria = new Pen(Tema4X.Borda))
                {
                    g.DrawLine(divisoria, 0, Height - 1, Width, Height - 1);
                }

                mAreas.Clear();
                int x = mEstilo.E(11);
                for (int i = 0; i < mAbas.TabCount; i++)
                {
                    x = DesenharAba(g, i, x);
                }

                DesenharDireita(g, x);
            }
            catch (Exception erro)
            {
                ErroHelper.Registrar(erro, "FaixaAbas4X.OnPaint");
            }
        }

        /// <summary>
        /// Tab width is 10 padding, the text width returned by Escrever, optionally 8 plus the
        /// badge, then 10 padding; the next tab starts 6 later. At scale 1, starting at 11 with 60
        /// px of text and no badge: the area spans 11 to 91 and the next tab starts at 97.
        /// </summary>
        private int DesenharAba(Graphics g, int indice, int x)
        {
            TabPage pagina = mAbas.TabPages[indice];
            bool aberta = mAbas.SelectedIndex == indice;
            System.Drawing.Font fonte = aberta ? mEstilo.FonteAba : mEstilo.FonteAbaComum;
            // The selected tab uses the main text color, a hovered unselected tab the accent, and
            // the rest the secondary color.
            System.Drawing.Color cor = aberta
                ? Tema4X.Texto
                : mSobre == indice ? Tema4X.Acento : Tema4X.Texto2;
            int inicio = x;
            x += mEstilo.E(10);
            // Text is laid out in Height - E(2) so it stays clear of the 2 px selection underline
            // at the bottom.
            x += Estilo4X.Escrever(g, pagina.Text, fonte, cor, x, 0, Math.Max(0, Width - x), Height - mEstilo.E(2));
            Func<int?> quantos;
            int? n = null;
            if (mContagens.TryGetValue(pagina, out quantos))
            {
                n = quantos();
            }

            if (n != null)
            {
                x += mEstilo.E(8);
                x += mEstilo.Contagem(
                    g,
                    n.Value.ToString("N0", CultureInfo.CurrentCulture),
                    x,
                    Height / 2 - 1,
                    aberta ? Estilo4X.AcentoClaro : Estilo4X.FundoContagem,
                    aberta ? Tema4X.Acento : Tema4X.Texto2);
            }

            x += mEstilo.E(10);
            // The area is added before the focus rectangle reads mAreas[indice]; the list was
            // cleared at the start of this paint and filled in order, so that index is this tab.
            mAreas.Add(new Rectangle(inicio, 0, x - inicio, Height));
            if (aberta)
            {
                using (SolidBrush marca = new SolidBrush(Tema4X.Acento))
                {
                    g.FillRectangle(marca, inicio, Height - mEstilo.E(2), x - inicio, mEstilo.E(2));
                }

                // The focus rectangle is drawn only when the strip has focus and Windows asks for
                // keyboard cues.
                if (Focused && ShowFocusCues)
                {
                    ControlPaint.DrawFocusRectangle(
                        g,
                        Rectangle.Inflate(mAreas[indice], -mEstilo.E(3), -mEstilo.E(5)));
                }
            }

            return x + mEstilo.E(6);
        }

        // Texto e icone na ponta da direita da faixa. So aparece quando cabe depois das abas.
        private void DesenharDireita(Graphics g, int fimDasAbas)
        {
            // Text is right-anchored E(13) from the edge with the icon E(6) to its left. Example
            // at scale 1: width 800, 120 px text, 16 px icon gives text at 667 and icon at 645; it
            // is drawn only if the tabs end at 631 or earlier, else nothing is drawn.
            string texto = TextoDireita == null ? string.Empty : TextoDireita();
            if (string.IsNullOrEmpty(texto))
            {
                return;
            }

            var s = Estilo4X.Medir(g, texto, mEstilo.FonteTexto);
            int larguraTexto = s.Width;
            int larguraIcone = IconeDireita == null ? 0 : IconeDireita.Width + mEstilo.E(6);
            int esquerda = Width - mEstilo.E(13) - larguraTexto;
            if (esquerda - larguraIcone < fimDasAbas + mEstilo.E(14))
            {
                return;
            }

            Estilo4X.Escrever(g, texto, mEstilo.FonteTexto, Tema4X.Texto2, esquerda, 0, larguraTexto, Height - mEstilo.E(2));
            if (IconeDireita != null)
            {
                // The icon is centered vertically in the same band as the text, above the 2 px
                // underline.
                g.DrawImage(
                    IconeDireita,
                    esquerda - larguraIcone,
                    (Height - mEstilo.E(2) - IconeDireita.Height) / 2,
                    IconeDireita.Width,
                    IconeDireita.Height);
            }
        }

        private readonly TabControl mAbas;
        private readonly Estilo4X mEstilo;
        // Quanto o TabControl vaza para fora do host (orelhas) - preenchido por MedirOrelhas.
        private System.Windows.Forms.Padding mMargemDasOrelhas;
        /// <summary>
        /// Keyed by TabPage reference, set through Contagem; pages without an entry show no badge.
        /// </summary>
        private readonly Dictionary<TabPage, Func<int?>> mContagens = new Dictionary<TabPage, Func<int?>>();
        private readonly List<Rectangle> mAreas = new List<Rectangle>();
        /// <summary>
        /// Index of the hovered tab in mAreas, or -1 for none.
        /// </summary>
        private int mSobre = -1;
    }

    // Texto com *negrito* marcado por asteriscos, quebrado em linhas pela largura disponivel.
    internal sealed class TextoRico4X
    {
        /// <summary>
        /// Each asterisk toggles bold and is never drawn; there is no escape for a literal
        /// asterisk.
        /// </summary>
        private const char MARCA = '*';

        // Caracteres a partir daqui (ideogramas) quebram linha um a um, sem espaco entre eles.
        private const char INICIO_LARGOS = '\u2E80';

        /// <summary>
        /// alturaLinha is the fixed line advance for both fonts; lines never grow to fit the bold
        /// font.
        /// </summary>
        public TextoRico4X(System.Drawing.Font fonte, System.Drawing.Font negrito, int alturaLinha)
        {
            mFonte = fonte;
            mNegrito = negrito;
            mAlturaLinha = alturaLinha;
        }

        /// <summary>
        /// EspacoAntes says whether a space separated this word from the previous one; words split
        /// only by a bold toggle or a wide character have none.
        /// </summary>
        private struct Palavra
        {
            public string Texto;
            public bool Negrito;
            public bool EspacoAntes;
        }

        /// <summary>
        /// Asterisks become spaces and only the ends are trimmed, so "a *b* c" becomes "a  b  c"
        /// with double inner spaces.
        /// </summary>
        public static string Limpar(string texto)
        {
            return (texto ?? string.Empty).Replace(MARCA, ' ').Trim();
        }

        /// <summary>
        /// Measures with an unbounded height and the same loop as drawing; null or empty text still
        /// counts as one line and returns alturaLinha.
        /// </summary>
        public int Altura(Graphics g, string texto, int largura)
        {
            return Percorrer(g, texto, new Rectangle(0, 0, largura, int.MaxValue), Color.Empty, Color.Empty, false);
        }

        public int Desenhar(Graphics g, string texto, Rectangle area, Color cor, Color corNegrito)
        {
            return Percorrer(g, texto, area, cor, corNegrito, true);
        }

        /// <summary>
        /// Greedy wrap: each newline-separated line starts at x = 0 and adds one line height even
        /// when empty. A word that does not fit moves to a new line unless it is first on the line,
        /// so a word wider than the area is placed anyway and overflows. area.Height is never used
        /// to clip.
        /// </summary>
        private int Percorrer(Graphics g, string texto, Rectangle area, Color cor, Color corNegrito, bool desenhar)
        {
            int y = 0;
            foreach (string linha in (texto ?? string.Empty).Replace("\r", string.Empty).Split('\n'))
            {
                int x = 0;
                foreach (Palavra palavra in Palavras(linha))
                {
                    System.Drawing.Font fonte = palavra.Negrito ? mNegrito : mFonte;
                    // The space is measured in the word's own font and dropped at the start of a
                    // line.
                    int espaco = palavra.EspacoAntes && x > 0 ? Estilo4X.Medir(g, " ", fonte).Width : 0;
                    int largura = Estilo4X.Medir(g, palavra.Texto, fonte).Width;
                    // Example: width 100, x = 70, space 4, word 30 gives 104 > 100, so the word
                    // starts a new line with no space.
                    if (x > 0 && x + espaco + largura > area.Width)
                    {
                        x = 0;
                        espaco = 0;
                        y += mAlturaLinha;
                    }

                    x += espaco;
                    if (desenhar)
                    {
                        Estilo4X.Escrever(
                            g,
                            palavra.Texto,
                            fonte,
                            palavra.Negrito ? corNegrito : cor,
                            area.Left + x,
                            area.Top + y,
                            area.Width - x,
                            mAlturaLinha);
                    }

                    x += largura;
                }

                y += mAlturaLinha;
            }

            return y;
        }

        /// <summary>
        /// Scans to one past the end with a synthetic space so the last word is flushed. For "ab
        /// *cd*e" it yields "ab" normal, "cd" bold with a space before, and "e" normal with none,
        /// so "cd" and "e" render joined. Runs of spaces collapse to one flag, and bold resets on
        /// each line because this runs per line.
        /// </summary>
        private static IEnumerable<Palavra> Palavras(string linha)
        {
            bool negrito = false;
            bool espacoAntes = false;
            int inicio = 0;
            for (int i = 0; i <= linha.Length; i++)
            {
                bool fim = i == linha.Length;
                char c = fim ? ' ' : linha[i];
                // Every char at or above U+2E80 is emitted as its own word with no space flag, so
                // such text packs tightly yet may wrap between any two characters.
                bool larga = !fim && c >= INICIO_LARGOS;
                if (fim || c == ' ' || c == MARCA || larga)
                {
                    if (i > inicio)
                    {
                        yield return new Palavra { Texto = linha.Substring(inicio, i - inicio), Negrito = negrito, EspacoAntes = espacoAntes };
                        espacoAntes = false;
                    }

                    if (larga)
                    {
                        yield return new Palavra { Texto = c.ToString(), Negrito = negrito, EspacoAntes = espacoAntes };
                        espacoAntes = false;
                    }
                    else if (c == ' ')
                    {
                        espacoAntes = true;
                    }
                    else
                    {
                        negrito = !negrito;
                    }

                    inicio = i + 1;
                }
            }
        }

        private readonly System.Drawing.Font mFonte;
        private readonly System.Drawing.Font mNegrito;
        private readonly int mAlturaLinha;
    }

    // Botao de fechar desenhado no canto direito de uma faixa de aviso.
    internal sealed class BotaoFecharAviso4X : IDisposable
    {
        /// <summary>
        /// Unscaled pixel sizes: the button side and its gap from the strip's right and top edges.
        /// </summary>
        private const int LADO = 20;
        private const int MARGEM = 6;

        /// <summary>
        /// Hooks the host's mouse events, which stay hooked until Dispose. The hover fill is the
        /// icon color at alpha 36, a faint tint of it.
        /// </summary>
        public BotaoFecharAviso4X(
            Control faixa,
            float escala,
            Color cor,
            Color fundo,
            Func<Rectangle> areaDaFaixa,
            Action fechar,
            Action<bool> aoMudarSobre)
        {
            mFaixa = faixa;
            mEscala = escala;
            mRealce = Color.FromArgb(36, cor);
            mAreaDaFaixa = areaDaFaixa;
            mFechar = fechar;
            mAoMudarSobre = aoMudarSobre;
            mIcone = FamiliaIcones4X.Criar("fechar", FamiliaIcones4X.Escalar(16, escala), cor, fundo);
            mFaixa.MouseMove += AoMoverMouse;
            mFaixa.MouseLeave += AoSairMouse;
            mFaixa.MouseClick += AoClicar;
        }

        public int ReservaDireita
        {
            // At scale 1 this is 32, the 6 px margin plus 20 px button plus 6 px on the other
            // side.
            get { return Escalar(32); }
        }

        public Rectangle Area
        {
            // Recomputed from the callback on every use, so it follows the strip as it resizes.
            // Example at scale 1, strip (0, 0, 400, 60): half the spare height is 20, capped by
            // the margin to 6, giving (374, 6, 20, 20); a 16 px tall strip gives -2, which
            // Math.Max raises to the strip's top.
            get
            {
                Rectangle faixa = mAreaDaFaixa();
                int lado = Escalar(LADO);
                int topo = faixa.Top + Math.Min((faixa.Height - lado) / 2, Escalar(MARGEM));
                return new Rectangle(faixa.Right - Escalar(MARGEM) - lado, Math.Max(faixa.Top, topo), lado, lado);
            }
        }

        public void Desenhar(Graphics g)
        {
            Rectangle area = Area;
            if (mSobre)
            {
                using (SolidBrush realce = new SolidBrush(mRealce))
                {
                    g.FillRectangle(realce, area);
                }
            }

            g.DrawImage(
                mIcone,
                area.Left + (area.Width - mIcone.Width) / 2,
                area.Top + (area.Height - mIcone.Height) / 2,
                mIcone.Width,
                mIcone.Height);
        }

        /// <summary>
        /// Rounds the scaled value, e.g. 32 at 1.25 becomes 40.
        /// </summary>
        private int Escalar(int px)
        {
            return (int)Math.Round((double)(px * mEscala));
        }

        private void AoMoverMouse(object sender, MouseEventArgs e)
        {
            DefinirSobre(Area.Contains(e.Location));
        }

        private void AoSairMouse(object sender, EventArgs e)
        {
            DefinirSobre(false);
        }

        /// <summary>
        /// Invalidates the whole host and calls the hover callback only when the state actually
        /// changes.
        /// </summary>
        private void DefinirSobre(bool sobre)
        {
            if (mSobre == sobre)
            {
                return;
            }

            mSobre = sobre;
            mFaixa.Invalidate();
            if (mAoMudarSobre != null)
            {
                mAoMudarSobre(sobre);
            }
        }

        private void AoClicar(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left && Area.Contains(e.Location))
            {
                // Hover is cleared before closing so the button is not drawn highlighted the next
                // time the strip is painted.
                DefinirSobre(false);
                mFechar();
            }
        }

        /// <summary>
        /// Unhooks the three handlers added in the constructor and frees the icon bitmap.
        /// </summary>
        public void Dispose()
        {
            mFaixa.MouseMove -= AoMoverMouse;
            mFaixa.MouseLeave -= AoSairMouse;
            mFaixa.MouseClick -= AoClicar;
            mIcone.Dispose();
        }

        private readonly Control mFaixa;
        private readonly float mEscala;
        private readonly Color mRealce;
        private readonly Func<Rectangle> mAreaDaFaixa;
        private readonly Action mFechar;
        private readonly Action<bool> mAoMudarSobre;
        private readonly Bitmap mIcone;
        private bool mSobre;
    }
}
