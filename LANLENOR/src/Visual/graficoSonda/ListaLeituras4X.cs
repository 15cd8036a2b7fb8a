/*
 * Draws a scrollable list of probes as a WinForms control. Each probe has a header row and,
 * depending on the mode, either up to five inline readings plus a "more" row, or, for the one open
 * probe, a fixed-height region whose readings scroll on their own. Dispor turns Sondas into a flat
 * list of rows with content-space Y and height, and sizes the three scrollbars. Painting, mouse
 * hit tests and keyboard selection all read that list together with the scrollbar values. Pages
 * are pulled: whenever layout or region scrolling changes, VerSePrecisaPagina raises
 * PrecisaDePagina while the visible end is near the last loaded reading. The owner then calls
 * Atualizar, or AoInserirNoTopo for rows added at the start, and supplies every title and cell
 * text through delegate properties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using LANLENOR.Class;

namespace LANLENOR.Visual.graficoSonda
{
    /// <summary>
    /// Lista virtual das leituras de cada sonda, com desenho próprio.
    /// Rola as linhas com duas barras: <c>mBarra</c> na janela e <c>mBarraRegiao</c>
    /// dentro da sonda aberta. Quando a região chega perto do fim das linhas já
    /// recebidas, <see cref="PrecisaDePagina"/> pede mais.
    /// </summary>
    [DesignerCategory("Code")]
    internal sealed class ListaLeituras4X : Control
    {
        /// <summary>
        /// Sizes are in unscaled pixels, and every use passes them through E, so the layout follows
        /// the style's scaling.
        /// </summary>
        private const int ALTURA_TITULOS = 30;
        private const int ALTURA_TOPICO = 40;
        private const int ALTURA_LEITURA = 30;
        private const int ALTURA_MAIS = 32;
        private const int LARGURA_SONDA = 112;
        /// <summary>
        /// In all-open mode each probe shows at most this many readings inline; the rest are
        /// reached only through the "more" row.
        /// </summary>
        private const int LEITURAS_ABRIR_TODAS = 5;
        /// <summary>
        /// The open region is never shorter than this many rows, even when the window leaves less
        /// room; the main bar then scrolls to reach the rest of it.
        /// </summary>
        private const int LINHAS_MINIMAS_REGIAO = 4;
        /// <summary>
        /// A page is requested while the last visible region row is within this many rows of the
        /// loaded count. With 30 px rows, region value 600 and region height 300, the last row is
        /// (600+300)/30 = 30, and 30+20 &gt;= 50 raises the request when 50 readings are loaded.
        /// </summary>
        private const int ANTECIPAR_PAGINA = 20;
        /// <summary>
        /// Cell index of the time column; the Colunas setter always puts it first.
        /// </summary>
        private const int COLUNA_HORARIO = 0;

        /// <summary>
        /// Kinds of row built by Dispor; a single Regiao row stands for the whole scrolling area of
        /// the open probe.
        /// </summary>
        private enum TipoItem
        {
            Topico,
            Leitura,
            Mais,
            Carregando,
            Regiao
        }

        /// <summary>
        /// One laid-out row. Y is in content coordinates, with 0 at the top of the first row just
        /// below the title strip, so its window Y is the title height plus Y minus the main bar
        /// value. Indice is read only for Leitura rows.
        /// </summary>
        private sealed class Item
        {
            public TipoItem Tipo;
            public SondaLeituras4X Sonda;
            public int Indice;
            public int Y;
            public int Altura;
        }

        private readonly Estilo4X mEstilo;
        /// <summary>
        /// Scrolls headers and rows vertically; its value is the content offset used by painting,
        /// hit tests and the placement of the region bar.
        /// </summary>
        private readonly VScrollBar mBarra;
        /// <summary>
        /// Scrolls only inside the region; its value is in pixels of region content, one reading
        /// per scaled row height.
        /// </summary>
        private readonly VScrollBar mBarraRegiao;
        /// <summary>
        /// Scrolls only the cell columns; the probe name column on the left stays fixed.
        /// </summary>
        private readonly HScrollBar mBarraH;
        /// <summary>
        /// Cleared and rebuilt by each Dispor in ascending Y order; OnMouseUp and OnMouseMove take
        /// the first row that contains the point.
        /// </summary>
        private readonly List<Item> mItens = new List<Item>();
        private readonly List<int> mColunas = new List<int> {COLUNA_HORARIO, 2, 4, 6};
        /// <summary>
        /// The Regiao row of the open probe, or null when no probe is open, all are open, or the
        /// open probe has Total 0.
        /// </summary>
        private Item mRegiao;
        /// <summary>
        /// Total height of all rows in content coordinates; it sets the range of the main bar.
        /// </summary>
        private int mAlturaConteudo;
        /// <summary>
        /// Sum of the widths of the visible columns; compared with the body width to decide on the
        /// horizontal bar.
        /// </summary>
        private int mLarguraColunas;
        private SondaLeituras4X mEscolhidaSonda;
        /// <summary>
        /// The reading is compared by reference when painting, so the highlight follows the object
        /// even if its index in Leituras changes.
        /// </summary>
        private LeituraLista4X mEscolhida;
        /// <summary>
        /// Id of the probe shown in the region; ignored for layout while mTodasAbertas is true.
        /// </summary>
        private string mAberto;
        private bool mTodasAbertas;

        public ListaLeituras4X(Estilo4X estilo)
        {
            mEstilo = estilo;
            SetStyle(
                ControlStyles.UserPaint
                | ControlStyles.ResizeRedraw
                | ControlStyles.Selectable
                | ControlStyles.AllPaintingInWmPaint
                | ControlStyles.OptimizedDoubleBuffer, true);
            Tag = "keep-font";
            BackColor = Tema4X.Fundo;
            Sondas = new List<SondaLeituras4X>();
            // SmallChange of one reading row, so the arrow buttons step one row at a time.
            mBarra = new VScrollBar { Name = "vsbLeituras4X", Visible = false, SmallChange = E(ALTURA_LEITURA) };
            mBarraRegiao = new VScrollBar { Name = "vsbRegiao4X", Visible = false, SmallChange = E(ALTURA_LEITURA) };
            mBarraH = new HScrollBar { Name = "hsbLeituras4X", Visible = false, SmallChange = E(24) };
            // The region bar is a child control placed in window coordinates, so moving the main
            // bar must move it too.
            mBarra.ValueChanged += (s, e) => { Invalidate(); DisporBarraRegiao(); };
            // Region scrolling can bring rows near the loaded end into view, hence the page check.
            mBarraRegiao.ValueChanged += (s, e) => { Invalidate(); VerSePrecisaPagina(); };
            mBarraH.ValueChanged += (s, e) => { Invalidate(); };
            Controls.Add(mBarra);
            Controls.Add(mBarraRegiao);
            Controls.Add(mBarraH);
        }

        public List<SondaLeituras4X> Sondas { get; private set; }

        public string Aberto
        {
            get { return mAberto; }
            set
            {
                // Assigning the same id does nothing; a different id starts the new region from
                // its top.
                if (mAberto != value)
                {
                    mAberto = value;
                    mBarraRegiao.Value = 0;
                    Atualizar();
                }
            }
        }

        public bool TodasAbertas
        {
            get { return mTodasAbertas; }
            set
            {
                if (mTodasAbertas != value)
                {
                    mTodasAbertas = value;
                    // Changing mode resets the main scroll, since every row's Y changes.
                    mBarra.Value = 0;
                    Atualizar();
                }
            }
        }

        /// <summary>
        /// Quais colunas aparecem, em que ordem. O índice guardado é o da célula na
        /// leitura, nunca a posição na tela. A coluna do horário é fixa e anda sempre primeiro.
        /// </summary>
        public IList<int> Colunas
        {
            get { return mColunas.AsReadOnly(); }
            set
            {
                // The list is rebuilt with the time column first whatever the input holds:
                // duplicates and any time column in value are dropped, and null leaves only the
                // time column. For example {4, 0, 2, 4} gives {0, 4, 2}.
                mColunas.Clear();
                mColunas.Add(COLUNA_HORARIO);
                foreach (var coluna in value ?? new int[0])
                {
                    if (coluna != COLUNA_HORARIO && !mColunas.Contains(coluna))
                    {
                        mColunas.Add(coluna);
                    }
                }
                Atualizar();
            }
        }

        /// <summary>
        /// When these delegates are null, titles fall back to the column number, cells show their
        /// raw text, and the other texts are left blank.
        /// </summary>
        public Func<int, string> TituloDaColuna { get; set; }
        public Func<int, string, string> TextoDaCelula { get; set; }
        public Func<SondaLeituras4X, string> TextoDoTopicoAberto { get; set; }
        public Func<SondaLeituras4X, int, string> TextoMais { get; set; }
        public string TextoCarregando { get; set; }
        public string TextoSemLeitura { get; set; }
        public string TituloSonda { get; set; }

        /// <summary>Clique na linha da sonda.</summary>
        public event Action<string> SondaClicado;

        /// <summary>Clique numa leitura, na direta ou numa das expandidas.</summary>
        public event Action<string, LeituraLista4X> LeituraClicada;

        /// <summary>Pede a próxima página da sonda.</summary>
        public event Action<string> PrecisaDePagina;

        /// <summary>Clique na linha "mais" de uma sonda.</summary>
        public event Action<string> AbrirSondaInteiro;

        /// <summary>Leitura realçada. O realce segue a escolha, não o mouse passando por cima.</summary>
        public LeituraLista4X Escolhida { get { return mEscolhida; } }
        public string SondaDaEscolhida { get { return mEscolhidaSonda == null ? null : mEscolhidaSonda.Id; } }

        /// <summary>
        /// Scales a design pixel value through the style; all sizes in this class go through it.
        /// </summary>
        private int E(int px)
        {
            return mEstilo.E(px);
        }

        /// <summary>Realça a leitura dada por referência.</summary>
        public void Escolher(string idSonda, LeituraLista4X leitura)
        {
            // The selection takes hold only if the reading is not null and the probe id is found
            // in Sondas; otherwise both fields are cleared. The reading itself is stored as given.
            mEscolhidaSonda = leitura == null ? null : Sondas.FirstOrDefault(s => s.Id == idSonda);
            mEscolhida = mEscolhidaSonda == null ? null : leitura;
            Invalidate();
        }

        /// <summary>Recalcula as alturas e manda redesenhar.</summary>
        public void Atualizar()
        {
            // Layout runs first because both painting and the page check read mItens and mRegiao.
            Dispor();
            Invalidate();
            VerSePrecisaPagina();
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // No Invalidate here: the ResizeRedraw style set in the constructor already repaints
            // on resize.
            Dispor();
        }

        /// <summary>
        /// A few columns have fixed widths; any other is sized to its bold title plus 22, clamped
        /// between 70 and 170 (scaled). A title 100 px wide gives 122.
        /// </summary>
        private int LarguraDaColuna(int coluna)
        {
            switch (coluna)
            {
                case COLUNA_HORARIO: return E(76);
                case 2: return E(74);
                case 4: return E(58);
                case 6: return E(72);
                case 24: return E(220);
                default:
                    var titulo = TituloDaColuna == null ? string.Empty : TituloDaColuna(coluna);
                    return Math.Max(E(70), Math.Min(E(170), Estilo4X.Medir(titulo, mEstilo.FonteNegrito).Width + E(22)));
            }
        }

        /// <summary>Empilha as linhas, calcula o conteúdo e só mostra cada barra se for preciso.</summary>
        private void Dispor()
        {
            // While the control has no size, nothing is laid out and mItens keeps its previous
            // rows.
            if (Width <= 0 || Height <= 0) return;
            mLarguraColunas = mColunas.Sum(LarguraDaColuna);
            var larguraBarra = SystemInformation.VerticalScrollBarWidth;
            var larguraH = SystemInformation.HorizontalScrollBarHeight;
            var larguraCorpo = Width - E(LARGURA_SONDA);
            // The horizontal bar is decided first, with room kept for a possible vertical bar, so
            // the height left for rows is known before they are stacked.
            var barraH = mLarguraColunas > larguraCorpo - larguraBarra;
            var altura = Height - E(ALTURA_TITULOS) - (barraH ? larguraH : 0);

            mItens.Clear();
            mRegiao = null;
            var y = 0;
            foreach (var sonda in Sondas)
            {
                // Each probe gets a header row in both modes.
                mItens.Add(new Item {Tipo = TipoItem.Topico, Sonda = sonda, Y = y, Altura = E(ALTURA_TOPICO)});
                y += E(ALTURA_TOPICO);

                if (mTodasAbertas)
                {
                    var abertas = Math.Min(LEITURAS_ABRIR_TODAS, sonda.Leituras.Count);
                    for (var i = 0; i < abertas; i++)
                    {
                        mItens.Add(new Item {Tipo = TipoItem.Leitura, Sonda = sonda, Indice = i, Y = y, Altura = E(ALTURA_LEITURA)});
                        y += E(ALTURA_LEITURA);
                    }
                    // The placeholder row appears only when nothing is loaded yet, Fim is false
                    // and Total is above zero.
                    if (abertas == 0 && !sonda.Fim && sonda.Total > 0)
                    {
                        mItens.Add(new Item {Tipo = TipoItem.Carregando, Sonda = sonda, Y = y, Altura = E(ALTURA_LEITURA)});
                        y += E(ALTURA_LEITURA);
                    }
                    // The "more" row tests Total, not the loaded count, so it appears even when
                    // fewer than five readings have arrived.
                    if (sonda.Total > LEITURAS_ABRIR_TODAS)
                    {
                        mItens.Add(new Item {Tipo = TipoItem.Mais, Sonda = sonda, Y = y, Altura = E(ALTURA_MAIS)});
                        y += E(ALTURA_MAIS);
                    }
                }
                else if (sonda.Id == mAberto && sonda.Total > 0)
                {
                    // The region is stacked with height 0 because its height depends on the count
                    // of all headers; rows after it keep that Y and are shifted once the height is
                    // known.
                    mRegiao = new Item {Tipo = TipoItem.Regiao, Sonda = sonda, Y = y};
                    mItens.Add(mRegiao);
                }
            }
            if (mRegiao != null)
            {
                // The region fills what the headers leave of the visible height, with four rows as
                // a floor. With 400 px available and 5 probes of 40 px, it gets max(120, 200) =
                // 200, so headers and region fit exactly with no main bar.
                var antes = Sondas.Count * E(ALTURA_TOPICO);
                mRegiao.Altura = Math.Max(LINHAS_MINIMAS_REGIAO * E(ALTURA_LEITURA), altura - antes);
                // Rows after the region were placed with its zero height, so they have a greater
                // or equal Y; the region itself is left out by reference.
                foreach (var outro in mItens.Where(i => i.Y > mRegiao.Y || (i.Y == mRegiao.Y && !ReferenceEquals(i, mRegiao))))
                {
                    outro.Y += mRegiao.Altura;
                }
                y += mRegiao.Altura;
            }
            mAlturaConteudo = y;
            var barraV = mAlturaConteudo > altura;
            var largura = barraV ? larguraBarra : 0;

            mBarra.Visible = barraV;
            if (barraV)
            {
                mBarra.SetBounds(Width - larguraBarra, E(ALTURA_TITULOS), larguraBarra, altura);
                // A WinForms scrollbar only reaches Maximum - LargeChange + 1, so Maximum =
                // content - 1 and LargeChange = viewport let Value reach content - viewport. Value
                // is clamped back when the content shrinks.
                mBarra.Maximum = Math.Max(0, mAlturaConteudo - 1);
                mBarra.LargeChange = Math.Max(1, altura);
                if (mBarra.Value > Math.Max(0, mAlturaConteudo - altura)) mBarra.Value = Math.Max(0, mAlturaConteudo - altura);
            }
            else
            {
                mBarra.Value = 0;
            }

            mBarraH.Visible = barraH;
            if (barraH)
            {
                // Width visible for columns, less the vertical bar when it shows; it is the
                // horizontal page size.
                var un = Math.Max(1, larguraCorpo - largura);
                mBarraH.SetBounds(E(LARGURA_SONDA), Height - larguraH, Width - E(LARGURA_SONDA) - largura, larguraH);
                mBarraH.Maximum = Math.Max(0, mLarguraColunas - 1);
                mBarraH.LargeChange = un;
                if (mBarraH.Value > Math.Max(0, mLarguraColunas - un)) mBarraH.Value = Math.Max(0, mLarguraColunas - un);
            }
            else
            {
                mBarraH.Value = 0;
            }

            // Runs last because it needs the region's final Y and the main bar's final visibility
            // and value.
            DisporBarraRegiao();
        }

        private void DisporBarraRegiao()
        {
            if (mRegiao == null)
            {
                mBarraRegiao.Visible = false;
                return;
            }
            // Region content counts one extra row for the loading placeholder while Fim is false.
            var total = LinhasDaRegiao(mRegiao.Sonda) * E(ALTURA_LEITURA);
            var mostrar = total > mRegiao.Altura;
            mBarraRegiao.Visible = mostrar;
            if (!mostrar)
            {
                mBarraRegiao.Value = 0;
                return;
            }
            var largura = SystemInformation.VerticalScrollBarWidth;
            // The region bar sits at the right edge of the region, just left of the main bar when
            // that is shown.
            var esquerda = mBarra.Visible ? Width - mBarra.Width : Width;
            // The region scrollbar is placed in window coordinates, so it has to follow the main
            // scroll; that is why every change of the main bar's value calls this method again.
            var y = E(ALTURA_TITULOS) + mRegiao.Y - mBarra.Value;
            mBarraRegiao.SetBounds(esquerda - largura, y, largura, mRegiao.Altura);
            mBarraRegiao.Maximum = Math.Max(0, total - 1);
            mBarraRegiao.LargeChange = Math.Max(1, mRegiao.Altura);
            // Clamped back when the region content has shrunk.
            if (mBarraRegiao.Value > Math.Max(0, total - mRegiao.Altura)) mBarraRegiao.Value = Math.Max(0, total - mRegiao.Altura);
        }

        private static int LinhasDaRegiao(SondaLeituras4X sonda)
        {
            // Loaded readings plus one trailing placeholder row while more pages may come.
            return sonda.Leituras.Count + (sonda.Fim ? 0 : 1);
        }

        private void VerSePrecisaPagina()
        {
            // No request while there is no region, the probe is finished or already loading, or
            // nobody listens. Only Carregando stops repeat requests from later scrolls or
            // Atualizar calls.
            if (mRegiao == null || mRegiao.Sonda.Fim || mRegiao.Sonda.Carregando || PrecisaDePagina == null) return;
            // Index of the row at the region's visible bottom, counted from the region top.
            var ultima = (mBarraRegiao.Value + mRegiao.Altura) / Math.Max(1, E(ALTURA_LEITURA));
            if (ultima + ANTECIPAR_PAGINA >= mRegiao.Sonda.Leituras.Count)
            {
                PrecisaDePagina(mRegiao.Sonda.Id);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // Painting errors are logged and swallowed, so a failing delegate does not raise out
            // of OnPaint; the rest of that paint is skipped.
            try
            {
                Desenhar(e.Graphics);
            }
            catch (Exception ex)
            {
                ErroHelper.Registrar(ex, "ListaLeituras4X.OnPaint");
            }
        }

        private void Desenhar(Graphics g)
        {
            var largura = mBarra.Visible ? Width - mBarra.Width : Width;
            // Offset that maps a row's content Y to window Y.
            var deslocamento = E(ALTURA_TITULOS) - mBarra.Value;
            var fim = Height - (mBarraH.Visible ? mBarraH.Height : 0);
            var antes = g.Clip;
            // Rows are clipped to the band between the title strip and the horizontal bar, left of
            // the main bar.
            g.SetClip(new Rectangle(0, E(ALTURA_TITULOS), largura, fim - E(ALTURA_TITULOS)));
            foreach (var item in mItens)
            {
                var y = deslocamento + item.Y;
                // Rows wholly above or below the visible band are skipped.
                if (y + item.Altura < E(ALTURA_TITULOS) || y > fim) continue;
                var area = new Rectangle(0, y, largura, item.Altura);
                switch (item.Tipo)
                {
                    case TipoItem.Topico: DesenharTopico(g, item.Sonda, area); break;
                    case TipoItem.Leitura: DesenharLeitura(g, item.Sonda, item.Sonda.Leituras[item.Indice], area); break;
                    case TipoItem.Mais: DesenharMais(g, item.Sonda, area); break;
                    case TipoItem.Carregando: DesenharCarregando(g, area); break;
                    case TipoItem.Regiao: DesenharRegiao(g, item.Sonda, area); break;
                }
            }
            g.Clip = antes;
            // Titles are drawn after the clip is restored, on top of the rows' band.
            DesenharTitulos(g, largura);
        }

        private void DesenharTitulos(Graphics g, int larguraUtil)
        {
            var area = new Rectangle(0, 0, Width, E(ALTURA_TITULOS));
            using (var brush = new SolidBrush(Tema4X.Fundo))
            {
                g.FillRectangle(brush, area);
            }
            using (var pen = new Pen(Tema4X.Borda))
            {
                g.DrawLine(pen, 0, area.Bottom - 1, Width, area.Bottom - 1);
            }
            var antes = g.Clip;
            // Column titles scroll with the horizontal bar and are clipped between the probe
            // column and the main bar; the probe title drawn below stays fixed.
            g.SetClip(new Rectangle(E(LARGURA_SONDA), 0, larguraUtil - E(LARGURA_SONDA), area.Height));
            var x = E(LARGURA_SONDA) - mBarraH.Value;
            foreach (var coluna in mColunas)
            {
                var largura = LarguraDaColuna(coluna);
                var titulo = TituloDaColuna == null ? coluna.ToString(System.Globalization.CultureInfo.InvariantCulture) : TituloDaColuna(coluna);
                TextRenderer.DrawText(g, titulo, mEstilo.FonteNegrito, new Rectangle(x + E(6), 0, largura - E(12), area.Height), Tema4X.Texto2, TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.PreserveGraphicsClipping | TextFormatFlags.NoPadding | (Numerica(coluna) ? TextFormatFlags.Right : TextFormatFlags.Left));
                x += largura;
            }
            g.Clip = antes;
            Escrever(g, TituloSonda ?? string.Empty, mEstilo.FonteNegrito, Tema4X.Texto2, E(14), 0, E(LARGURA_SONDA) - E(18), area.Height);
        }

        /// <summary>
        /// Decides right alignment; titles and cells use the same test, so they line up.
        /// </summary>
        private static bool Numerica(int coluna)
        {
            return coluna != COLUNA_HORARIO
                && coluna != 1
                && coluna != 11
                && (coluna < 12 || coluna > 24
                    || coluna == 20 || coluna == 21 || coluna == 22);
        }

        /// <summary>
        /// Open headers are tinted; the accent stripe marks only the single opened probe, not
        /// all-open mode. The arrow points down when open.
        /// </summary>
        private void DesenharTopico(Graphics g, SondaLeituras4X sonda, Rectangle area)
        {
            var aberto = mTodasAbertas || sonda.Id == mAberto;
            if (aberto)
            {
                using (var brush = new SolidBrush(Tema4X.DicaFundo))
                {
                    g.FillRectangle(brush, area);
                }
                if (sonda.Id == mAberto && !mTodasAbertas)
                {
                    using (var brush = new SolidBrush(Tema4X.Acento))
                    {
                        g.FillRectangle(brush, 0, area.Top, E(3), area.Height);
                    }
                }
            }
            using (var pen = new Pen(Tema4X.Separador))
            {
                g.DrawLine(pen, 0, area.Bottom - 1, area.Width, area.Bottom - 1);
            }
            var meio = area.Top + area.Height / 2;
            mEstilo.Seta(g, new Rectangle(E(6), meio - E(8), E(16), E(16)), aberto ? SentidoSeta4X.Baixo : SentidoSeta4X.Direita, Tema4X.Texto2);
            Estilo4X.Ponto(g, E(30), meio, E(9), sonda.Cor);
            Escrever(g, sonda.Nome, mEstilo.FonteNegrito, Tema4X.Texto, E(40), area.Top, E(LARGURA_SONDA) - E(42), area.Height);

            var areaCelulas = new Rectangle(E(LARGURA_SONDA), area.Top, area.Width - E(LARGURA_SONDA), area.Height);
            // Cell area precedence: the empty text when nothing exists, then the open-header text,
            // then the cells of the last reading.
            if (sonda.Total == 0 && sonda.Ultima == null)
            {
                Escrever(g, TextoSemLeitura ?? string.Empty, mEstilo.FonteTexto, Tema4X.Texto3, areaCelulas.Left + E(6), area.Top, areaCelulas.Width - E(12), area.Height);
            }
            else if (aberto && TextoDoTopicoAberto != null)
            {
                Escrever(g, TextoDoTopicoAberto(sonda), mEstilo.FonteTexto, Tema4X.Texto3, areaCelulas.Left + E(6), area.Top, areaCelulas.Width - E(12), area.Height);
            }
            else if (sonda.Ultima != null)
            {
                DesenharCelulas(g, sonda.Ultima, areaCelulas, false, false);
            }
        }

        /// <summary>
        /// Shared by inline rows and region rows; the highlight is chosen by reference to the
        /// selected reading.
        /// </summary>
        private void DesenharLeitura(Graphics g, SondaLeituras4X sonda, LeituraLista4X leitura, Rectangle area)
        {
            var escolhida = ReferenceEquals(leitura, mEscolhida);
            if (escolhida)
            {
                using (var brush = new SolidBrush(Estilo4X.AcentoClaro))
                {
                    g.FillRectangle(brush, area);
                }
                using (var brush = new SolidBrush(Tema4X.Acento))
                {
                    g.FillRectangle(brush, 0, area.Top, E(3), area.Height);
                }
            }
            using (var pen = new Pen(Tema4X.Separador))
            {
                g.DrawLine(pen, E(LARGURA_SONDA) / 4, area.Bottom - 1, area.Width, area.Bottom - 1);
            }
            using (var brush = new SolidBrush(sonda.Cor))
            {
                g.FillRectangle(brush, E(28), area.Top, E(3), area.Height);
            }
            // DateTime.MinValue means no timestamp and leaves the day blank; the day format comes
            // from the translation resource and uses the current culture.
            var dia = leitura.Horario == DateTime.MinValue ? string.Empty : leitura.Horario.ToString(LanguageManager.T("graficoSonda_V4X_formatoDia"), System.Globalization.CultureInfo.CurrentCulture);
            Escrever(g, dia, mEstilo.FonteTexto, Tema4X.Texto3, E(40), area.Top, E(LARGURA_SONDA) - E(44), area.Height);
            DesenharCelulas(g, leitura, new Rectangle(E(LARGURA_SONDA), area.Top, area.Width - E(LARGURA_SONDA), area.Height), true, escolhida);
        }

        /// <summary>
        /// The clip is intersected with the current one so cells of a region row stay inside the
        /// region clip. Columns start at area.Left minus the horizontal scroll; off-screen columns
        /// are skipped but still advance x.
        /// </summary>
        private void DesenharCelulas(Graphics g, LeituraLista4X leitura, Rectangle area, bool leituraAberta, bool escolhida)
        {
            var antes = g.Clip;
            g.SetClip(Rectangle.Intersect(area, Rectangle.Round(g.ClipBounds)));
            var x = area.Left - mBarraH.Value;
            foreach (var coluna in mColunas)
            {
                var largura = LarguraDaColuna(coluna);
                if (x + largura >= area.Left && x <= area.Right)
                {
                    // Cells are looked up by column number; a null or too short array gives empty
                    // text.
                    var texto = leitura.Celulas != null && coluna < leitura.Celulas.Length ? leitura.Celulas[coluna] : string.Empty;
                    // The time column shows Horario as HH:mm:ss when set, falling back to the cell
                    // text; TextoDaCelula is never applied to it.
                    var exibido = coluna == COLUNA_HORARIO
                        ? (leitura.Horario == DateTime.MinValue ? texto : leitura.Horario.ToString("HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture))
                        : TextoDaCelula == null ? texto : TextoDaCelula(coluna, texto);
                    // Column 2 is bold only in reading rows, not in the header's summary cells.
                    var fonte = coluna == COLUNA_HORARIO ? mEstilo.FonteCodigo
                        : coluna == 2 && leituraAberta ? mEstilo.FonteNegrito
                        : mEstilo.FonteTexto;
                    var cor = coluna == COLUNA_HORARIO && escolhida ? Tema4X.Acento : Tema4X.Texto;
                    TextRenderer.DrawText(g, exibido, fonte, new Rectangle(x + E(6), area.Top, largura - E(12), area.Height), cor, TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.PreserveGraphicsClipping | TextFormatFlags.NoPadding | (Numerica(coluna) ? TextFormatFlags.Right : TextFormatFlags.Left));
                }
                x += largura;
            }
            g.Clip = antes;
        }

        private void DesenharMais(Graphics g, SondaLeituras4X sonda, Rectangle area)
        {
            using (var pen = new Pen(Tema4X.Separador))
            {
                g.DrawLine(pen, 0, area.Bottom - 1, area.Width, area.Bottom - 1);
            }
            // Count passed to TextoMais is the readings beyond the first five, never below 0.
            var texto = TextoMais == null ? string.Empty : TextoMais(sonda, Math.Max(0, sonda.Total - LEITURAS_ABRIR_TODAS));
            Escrever(g, texto, mEstilo.FonteTexto, Tema4X.Acento, E(LARGURA_SONDA), area.Top, area.Width - E(LARGURA_SONDA) - E(8), area.Height);
        }

        private void DesenharCarregando(Graphics g, Rectangle area)
        {
            Escrever(g, TextoCarregando ?? string.Empty, mEstilo.FonteTexto, Tema4X.Texto3, E(LARGURA_SONDA), area.Top, area.Width - E(LARGURA_SONDA), area.Height);
        }

        /// <summary>
        /// Only rows from the first visible one are drawn: primeira = value / row height. With
        /// value 95 and 30 px rows, primeira is 3 and it starts at top + 90 - 95, so that row is
        /// cut by 5 px.
        /// </summary>
        private void DesenharRegiao(Graphics g, SondaLeituras4X sonda, Rectangle area)
        {
            // Rows are narrowed by the region bar so they do not paint under it.
            var largura = mBarraRegiao.Visible ? area.Width - mBarraRegiao.Width : area.Width;
            var antes = g.Clip;
            g.SetClip(Rectangle.Intersect(new Rectangle(area.Left, area.Top, largura, area.Height), Rectangle.Round(g.ClipBounds)));
            var total = LinhasDaRegiao(sonda);
            int altura = E(ALTURA_LEITURA);
            int primeira = mBarraRegiao.Value / altura;
            for (var i = primeira; i < total; i++)
            {
                var y = area.Top + i * altura - mBarraRegiao.Value;
                // Drawing stops at the first row starting below the region.
                if (y > area.Bottom) break;
                var lugar = new Rectangle(area.Left, y, largura, altura);
                if (i < sonda.Leituras.Count)
                {
                    DesenharLeitura(g, sonda, sonda.Leituras[i], lugar);
                }
                else
                {
                    DesenharCarregando(g, lugar);
                }
            }
            g.Clip = antes;
            // The bottom border is drawn after the clip is restored, so it spans the full width
            // under the region bar too.
            using (var pen = new Pen(Tema4X.Borda))
            {
                g.DrawLine(pen, 0, area.Bottom - 1, area.Width, area.Bottom - 1);
            }
        }

        private static void Escrever(Graphics g, string texto, Font fonte, Color cor, int x, int y, int largura, int altura)
        {
            // Nothing is drawn for empty text or a width that layout has pushed to zero or below.
            if (largura <= 0 || string.IsNullOrEmpty(texto)) return;
            TextRenderer.DrawText(g, texto, fonte, new Rectangle(x, y, largura, altura), cor, TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.PreserveGraphicsClipping | TextFormatFlags.NoPadding);
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            // The wheel goes to the region bar when the pointer is within its vertical band, at
            // any x; otherwise to the main bar if shown.
            var barra = mBarraRegiao.Visible && mBarraRegiao.Bounds.Top <= e.Y && e.Y <= mBarraRegiao.Bounds.Bottom
                ? (ScrollBar)mBarraRegiao
                : mBarra.Visible ? mBarra : null;
            if (barra == null) return;
            // Three rows per event; only the sign of Delta is used.
            var passo = E(ALTURA_LEITURA) * 3 * (e.Delta > 0 ? -1 : 1);
            // Same reachable maximum as in Dispor, so the wheel cannot scroll past the last page.
            var maximo = Math.Max(0, barra.Maximum - barra.LargeChange + 1);
            barra.Value = Math.Max(0, Math.Min(maximo, barra.Value + passo));
            if (ReferenceEquals(barra, mBarra)) DisporBarraRegiao();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // Taking focus lets the arrow keys reach OnKeyDown.
            Focus();
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            // Acts on release of the left button; clicks on the title strip are ignored.
            if (e.Button != MouseButtons.Left || e.Y < E(ALTURA_TITULOS)) return;
            // Converts to content coordinates, the same mapping as painting.
            var y = e.Y - E(ALTURA_TITULOS) + mBarra.Value;
            var item = mItens.FirstOrDefault(i => y >= i.Y && y < i.Y + i.Altura);
            if (item == null) return;
            switch (item.Tipo)
            {
                case TipoItem.Topico:
                    // A header click only raises the event; opening happens when the subscriber
                    // sets Aberto or TodasAbertas.
                    if (SondaClicado != null) SondaClicado(item.Sonda.Id);
                    break;
                case TipoItem.Leitura:
                    EscolherEAvisar(item.Sonda, item.Sonda.Leituras[item.Indice]);
                    break;
                case TipoItem.Mais:
                    if (AbrirSondaInteiro != null) AbrirSondaInteiro(item.Sonda.Id);
                    break;
                case TipoItem.Regiao:
                    // Row index inside the region from the offset plus the region scroll; the
                    // loading placeholder falls past Leituras.Count and is ignored.
                    var indice = (y - item.Y + mBarraRegiao.Value) / Math.Max(1, E(ALTURA_LEITURA));
                    if (indice >= 0 && indice < item.Sonda.Leituras.Count) EscolherEAvisar(item.Sonda, item.Sonda.Leituras[indice]);
                    break;
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            var y = e.Y - E(ALTURA_TITULOS) + mBarra.Value;
            var item = e.Y < E(ALTURA_TITULOS) ? null : mItens.FirstOrDefault(i => y >= i.Y && y < i.Y + i.Altura);
            // Hand over clickable rows; a Regiao row shows it even over its placeholder.
            Cursor = item == null || item.Tipo == TipoItem.Carregando ? Cursors.Default : Cursors.Hand;
        }

        /// <summary>
        /// Selection is set before the event, so handlers already see the new Escolhida.
        /// </summary>
        private void EscolherEAvisar(SondaLeituras4X sonda, LeituraLista4X leitura)
        {
            mEscolhidaSonda = sonda;
            mEscolhida = leitura;
            Invalidate();
            if (LeituraClicada != null) LeituraClicada(sonda.Id, leitura);
        }

        protected override bool IsInputKey(Keys keyData)
        {
            // Up and Down count as input keys so they reach OnKeyDown instead of moving focus.
            if (keyData == Keys.Up || keyData == Keys.Down) return true;
            return base.IsInputKey(keyData);
        }

        /// <summary>
        /// Seta para baixo e para cima trocam a leitura escolhida sem o mouse.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.KeyCode != Keys.Up && e.KeyCode != Keys.Down) return;
            if (mEscolhidaSonda == null || mEscolhida == null) return;
            // IndexOf gives -1 when the selected reading is no longer in the list, and the key is
            // then ignored.
            var indice = mEscolhidaSonda.Leituras.IndexOf(mEscolhida);
            var proximo = indice + (e.KeyCode == Keys.Down ? 1 : -1);
            // Com todas as sondas abertas só as primeiras leituras de cada uma estão na tela.
            int limite = mTodasAbertas ? Math.Min(LEITURAS_ABRIR_TODAS, mEscolhidaSonda.Leituras.Count) : mEscolhidaSonda.Leituras.Count;
            if (indice < 0 || proximo < 0 || proximo >= limite) return;
            // The key counts as handled only when the selection actually moves.
            e.Handled = true;
            EscolherEAvisar(mEscolhidaSonda, mEscolhidaSonda.Leituras[proximo]);
            // Only the region is scrolled; inline rows in all-open mode are not brought into view
            // by the main bar.
            GarantirAVista(proximo);
        }

        /// <summary>A leitura escolhida pelo teclado rola para dentro da região se sair dela.</summary>
        private void GarantirAVista(int indice)
        {
            if (mRegiao == null || !ReferenceEquals(mRegiao.Sonda, mEscolhidaSonda) || !mBarraRegiao.Visible) return;
            int altura = E(ALTURA_LEITURA);
            // Row position in region content. For index 12, 30 px rows, a 200 px region and value
            // 100: y = 360, and 390 > 300, so value becomes 390 - 200 = 190.
            var y = indice * altura;
            if (y < mBarraRegiao.Value)
            {
                mBarraRegiao.Value = y;
            }
            else if (y + altura > mBarraRegiao.Value + mRegiao.Altura)
            {
                // The new value is clamped to the reachable maximum.
                mBarraRegiao.Value = Math.Min(Math.Max(0, mBarraRegiao.Maximum - mBarraRegiao.LargeChange + 1), y + altura - mRegiao.Altura);
            }
        }

        /// <summary>
        /// Leituras novas entraram no começo da sonda. Se a região aberta já estava rolada,
        /// desloca a rolagem para continuar mostrando as mesmas linhas.
        /// </summary>
        public void AoInserirNoTopo(SondaLeituras4X sonda, int quantas)
        {
            // Only a region of this probe that is already scrolled needs correcting; at value 0
            // the new rows simply appear at the top.
            if (mRegiao != null && ReferenceEquals(mRegiao.Sonda, sonda) && mBarraRegiao.Value > 0)
            {
                // Layout runs first so Maximum includes the new rows before the shift; 3 new rows
                // of 30 px add 90 to the value.
                Dispor();
                var maximo = Math.Max(0, mBarraRegiao.Maximum - mBarraRegiao.LargeChange + 1);
                mBarraRegiao.Value = Math.Min(maximo, mBarraRegiao.Value + quantas * E(ALTURA_LEITURA));
                Invalidate();
            }
            else
            {
                // In every other case a full refresh is enough.
                Atualizar();
            }
        }
    }
}
