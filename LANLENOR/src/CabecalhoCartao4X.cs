using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using LANLENOR.Class;

namespace LANLENOR
{
    /// <summary>Cabeçalho dos cartões de ativo do mapa 4X.</summary>
    /// <remarks>
    /// Uma faixa de 31px com o ícone do ativo, o <b>título</b>, uma <b>contagem</b> em
    /// cápsula, o <b>subtítulo</b> discreto e, à direita, um <b>selo de estado</b>. As
    /// <b>ações do cartão</b> vivem aqui mesmo, alinhadas à direita: ao lado delas o título e
    /// o subtítulo perdem o lugar. O título e o subtítulo são lidos a cada desenho, pelos
    /// delegates — basta repintar o cabeçalho para mostrar um texto novo.
    /// </remarks>
    internal sealed class CabecalhoCartao4X : Control
    {
        /// <summary>
        /// Header height in unscaled pixels; E() scales it, and the bottom pixel row holds the
        /// border line, so content centres on Height - 1.
        /// </summary>
        private const int ALTURA = 31;

        private readonly Estilo4X mEstilo;
        private readonly ToolTip mDica;
        private readonly Image mIcone;
        private readonly List<AcaoCartao4X> mAcoes = new List<AcaoCartao4X>();
        /// <summary>
        /// Action under the mouse, or null; set only by mouse moves and reset on leave, it drives
        /// the hover fill.
        /// </summary>
        private AcaoCartao4X mSob;

        /// <summary>Texto do título — lido a cada desenho.</summary>
        public Func<string> Titulo { get; set; }

        /// <summary>Número logo depois do título (contagem, distância); null, sem número.</summary>
        public Func<int?> Contagem { get; set; }

        /// <summary>Texto discreto depois do título e da contagem.</summary>
        public Func<string> Subtitulo { get; set; }

        /// <summary>Texto do selo de estado; vazio, não desenha nada.</summary>
        public Func<string> Selo { get; set; }

        /// <summary>Ok (verde)? De outra forma, desligado (neutro). Sem delegate, ok.</summary>
        public Func<bool> SeloOk { get; set; }

        /// <param name="icone">nome do ícone; null, sem ícone.</param>
        public CabecalhoCartao4X(Estilo4X estilo, ToolTip dica, string icone)
        {
            mEstilo = estilo;
            mDica = dica;
            // The icon is built once with the window background, so changing the icon later needs
            // a new header.
            mIcone = icone == null ? null : estilo.Icone(icone, 16, null, Tema4X.Janela);

            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw |
                     ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            SetStyle(ControlStyles.Selectable, false);
            // Marks the control so its fonts are kept as set here rather than replaced from
            // outside.
            Tag = "keep-font";
            BackColor = Tema4X.Janela;
            Dock = DockStyle.Top;
            Height = E(ALTURA);
        }

        private int E(int px)
        {
            return mEstilo.E(px);
        }

        /// <summary>Guarda a ação no fim da fila e repinta o cabeçalho.</summary>
        public AcaoCartao4X Acrescentar(AcaoCartao4X acao)
        {
            mAcoes.Add(acao);
            Invalidate();
            return acao;
        }

        /// <summary>Põe a ação na ponta da direita do cabeçalho.</summary>
        public AcaoCartao4X AcrescentarNaPonta(AcaoCartao4X acao)
        {
            // Actions are laid out from index 0 leftwards, so inserting at 0 puts this one at the
            // far right, before any added earlier.
            mAcoes.Insert(0, acao);
            Invalidate();
            return acao;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            try
            {
                // Actions are drawn first because their leftmost edge bounds the room left for the
                // badge, title and subtitle.
                int direita = DesenharAcoes(e.Graphics);
                DesenharTextos(e.Graphics, direita);

                using (Pen borda = new Pen(Tema4X.Borda))
                {
                    e.Graphics.DrawLine(borda, 0, Height - 1, Width, Height - 1);
                }
            }
            catch (Exception erro)
            {
                // A failing delegate or measure is logged here, so one bad header does not bring
                // down the paint of the whole form.
                ErroHelper.Registrar(erro, "CabecalhoCartao4X.OnPaint");
            }
        }

        /// <summary>Ações da direita para a esquerda; uma ação invisível não ocupa lugar.</summary>
        private int DesenharAcoes(Graphics g)
        {
            int direita = Width - E(10);
            // Vertical centre above the border line; with the 31px height scaled 1:1 it is 15.
            int meio = (Height - 1) / 2;
            foreach (AcaoCartao4X acao in mAcoes)
            {
                // Clearing the area first means a hidden action is never hit-tested with a stale
                // rectangle from an earlier paint.
                acao.Area = Rectangle.Empty;
                if (!acao.Visivel) continue;

                string texto = acao.Texto == null ? string.Empty : acao.Texto();
                if (acao.Escolhida != null)
                {
                    direita = DesenharEscolha(g, acao, texto, direita, meio);
                    continue;
                }

                int largura = texto.Length == 0 ? 0
                    : Estilo4X.Medir(g, texto, mEstilo.FontePequena).Width;
                // An icon slot of 24 plus the label and a 3px gap; a 40px label gives 24 + 40 + 3
                // = 67 wide.
                int desenhada = E(24) + (largura == 0 ? 0 : largura + E(3));
                Rectangle area = new Rectangle(direita - desenhada, meio - E(11), desenhada, E(22));
                acao.Area = area;
                // A set background always paints; otherwise only the hovered action fills, and
                // only when it is enabled.
                if (!acao.Fundo.IsEmpty || (ReferenceEquals(mSob, acao) && acao.Ligada))
                {
                    Estilo4X.Preencher(g, area, E(5),
                        acao.Fundo.IsEmpty ? Tema4X.BotaoJanelaSobMouse : acao.Fundo);
                }

                int quadro = E(16);
                Rectangle caixa = new Rectangle(area.Left + E(4), meio - quadro / 2, quadro, quadro);
                if (acao.Marcada != null)
                    mEstilo.Caixa(g, new Rectangle(caixa.Left, caixa.Top, quadro - 1, quadro - 1),
                        acao.Marcada());
                else if (acao.Seta.HasValue)
                    mEstilo.Seta(g, area, acao.Seta.Value, Tema4X.Acento);
                else if (acao.Icone != null)
                {
                    // Disabled icons are drawn greyed against the window colour, so they blend
                    // with the header background.
                    if (acao.Ligada)
                        g.DrawImage(acao.Icone, caixa.Left, caixa.Top, acao.Icone.Width, acao.Icone.Height);
                    else
                        ControlPaint.DrawImageDisabled(g, acao.Icone, caixa.Left, caixa.Top, Tema4X.Janela);
                }

                if (largura > 0)
                    Estilo4X.Escrever(g, texto, mEstilo.FontePequena,
                        acao.Ligada ? Tema4X.Texto2 : Tema4X.Texto3,
                        caixa.Right + E(4), area.Top, largura + E(2), area.Height);

                // Leaves a 3px gap before the next action to the left.
                direita = area.Left - E(3);
            }
            return direita;
        }

        /// <summary>Ação de seleção: a escolhida acende como um botão em "aperto único".</summary>
        private int DesenharEscolha(Graphics g, AcaoCartao4X acao, string texto, int x, int meio)
        {
            // The delegate is read once per paint so font, width and fill all agree on the same
            // state.
            bool escolhida = acao.Escolhida();
            Font fonte = escolhida ? mEstilo.FontePequenaNegrito : mEstilo.FontePequena;
            // Width follows the font in use, so the bold chosen action is wider than when
            // unchosen, and neighbours shift.
            int largura = Estilo4X.Medir(g, texto, fonte).Width + E(16);
            Rectangle area = new Rectangle(x - largura, meio - E(11), largura, E(22));
            acao.Area = area;
            if (escolhida) Estilo4X.Preencher(g, area, E(5), Estilo4X.AcentoClaro);
            else if (ReferenceEquals(mSob, acao) && acao.Ligada)
                Estilo4X.Preencher(g, area, E(5), Tema4X.BotaoJanelaSobMouse);
            TextRenderer.DrawText(g, texto, fonte, area,
                escolhida ? Tema4X.Acento : Tema4X.Texto2,
                TextFormatFlags.SingleLine | TextFormatFlags.NoPrefix | TextFormatFlags.NoPadding
                | TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            // Selection actions sit 2px apart, tighter than the 3px used for plain actions, so
            // they read as one group.
            return area.Left - E(2);
        }

        /// <summary>Ícone, título, contagem e subtítulo, deixando o selo e as ações à direita.</summary>
        private void DesenharTextos(Graphics g, int direita)
        {
            int esquerda = E(11);
            int altura = Height - 1;
            if (mIcone != null)
            {
                g.DrawImage(mIcone, esquerda, (altura - mIcone.Height) / 2,
                    mIcone.Width, mIcone.Height);
                esquerda += mIcone.Width + E(8);
            }
            // Selo primeiro, encostado à direita; o título e o subtítulo ficam com o que sobrar.
            string selo = Selo == null ? string.Empty : Selo();
            if (selo.Length > 0)
            {
                // With no SeloOk delegate the badge counts as ok and is drawn green.
                bool ok = SeloOk == null || SeloOk();
                int largura = Estilo4X.Medir(g, selo, mEstilo.FontePequenaNegrito).Width + E(26);
                // Clamped so the badge never starts left of the icon, even when the actions leave
                // almost no room.
                int x = Math.Max(esquerda, direita - largura);
                // Room for title and subtitle shrinks only when the badge was actually drawn, as a
                // positive width shows.
                if (mEstilo.Selo(g, selo, x, altura / 2, direita + E(8),
                        ok ? Estilo4X.FundoOk : Estilo4X.FundoContagem,
                        ok ? Estilo4X.Ok : Tema4X.Texto2) > 0)
                    direita = x - E(8);
            }
            string titulo = Titulo == null ? string.Empty : Titulo();
            esquerda += Estilo4X.Escrever(g, titulo, mEstilo.FonteNegrito, Tema4X.Texto,
                esquerda, 0, direita - esquerda, altura) + E(7);
            int? contagem = Contagem == null ? (int?)null : Contagem();
            // The count is skipped unless at least 34px remain, so a cramped header drops it
            // before the subtitle.
            if (contagem.HasValue && esquerda + E(34) < direita)
                esquerda += mEstilo.Contagem(g, contagem.Value.ToString(System.Globalization.CultureInfo.CurrentCulture),
                        esquerda, altura / 2, Estilo4X.FundoContagem, Tema4X.Texto2) + E(7);
            string subtitulo = Subtitulo == null ? string.Empty : Subtitulo();
            // The subtitle needs more than 30px left, otherwise it is omitted instead of being
            // squeezed.
            if (subtitulo.Length > 0 && direita - esquerda > E(30))
                Estilo4X.Escrever(g, subtitulo, mEstilo.FonteTexto, Tema4X.Texto3,
                    esquerda, 0, direita - esquerda, altura);
        }

        /// <summary>Ação sob o ponto, pelas áreas do desenho anterior.</summary>
        private AcaoCartao4X AcaoEm(Point p)
        {
            foreach (AcaoCartao4X acao in mAcoes)
                if (acao.Visivel && acao.Area.Contains(p)) return acao;
            return null;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            AcaoCartao4X acao = AcaoEm(e.Location);
            // Tooltip and repaint change only when the hovered action changes, not on every pixel
            // of movement.
            if (ReferenceEquals(acao, mSob)) return;
            mSob = acao;
            Cursor = acao != null && acao.Ligada ? Cursors.Hand : Cursors.Default;
            mDica.SetToolTip(this, acao == null || acao.Dica == null ? string.Empty : acao.Dica());
            Invalidate();
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            if (mSob == null) return;
            mSob = null;
            Invalidate();
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            AcaoCartao4X acao = e.Button == MouseButtons.Left ? AcaoEm(e.Location) : null;
            if (acao == null || !acao.Ligada || acao.Clique == null) return;
            acao.Clique(this, EventArgs.Empty);
            // The click handler may dispose the header (e.g. by closing the card), so repaint only
            // when it still exists.
            if (!IsDisposed) Invalidate();
        }
    }
}
