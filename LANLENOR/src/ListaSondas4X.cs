/*
 * Draws a scrollable list of probes, one fixed-height row each, and raises Escolheu when a row is
 * clicked or Up/Down is pressed. It never moves the highlight itself: the caller must call Marcar
 * with the id it accepted. Mostrar fills the rows and sets the scroll height, and Vazia swaps them
 * for a title and text. Paint and input share the chosen id and the hovered row index, and
 * hit-testing works it out from the scroll offset instead of from stored rectangles.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using LANLENOR.Class;

namespace LANLENOR
{
    /// <summary>Uma sonda na lista de troca.</summary>
    internal sealed class ItemSonda4X
    {
        public string Id;
        public string Nome;

        /// <summary>Texto discreto depois do nome.</summary>
        public string Detalhe;

        /// <summary>
        /// Without Pareado, this picks the green dot and the "semDispositivo" label; otherwise the
        /// row shows "cadastrar".
        /// </summary>
        public bool TemRegistro;
        public bool Pareado;
    }

    internal sealed class ItemSonda4XEventArgs : EventArgs
    {
        public ItemSonda4XEventArgs(ItemSonda4X item)
        {
            Item = item;
        }

        public ItemSonda4X Item { get; private set; }
    }

    /// <summary>
    /// Lista das sondas, para o técnico escolher uma com o mouse ou as setas.
    /// Uma linha por sonda: um ponto de estado (acento na escolhida, verde com registro),
    /// o nome, o detalhe e, à direita, um selo "pareado" ou um rótulo de ação. Sem sondas,
    /// a lista mostra o título e o texto dados em <see cref="Vazia"/>.
    /// </summary>
    internal sealed class ListaSondas4X : ScrollableControl
    {
        private const int ALTURA_LINHA = 24;

        private readonly Estilo4X mEstilo;
        /// <summary>
        /// Only the keys "pareado", "semDispositivo" and "cadastrar" are looked up.
        /// </summary>
        private readonly Func<string, string> mTexto;
        private readonly List<ItemSonda4X> mItens = new List<ItemSonda4X>();
        /// <summary>
        /// Compared ordinally with each Id. When no item matches, no row is highlighted and
        /// scrolling to it does nothing.
        /// </summary>
        private string mEscolhido;
        /// <summary>
        /// Row index from the last mouse move; -1 means none.
        /// </summary>
        private int mSob = -1;
        private string mTituloVazio = string.Empty;
        private string mTextoVazio = string.Empty;

        public event EventHandler<ItemSonda4XEventArgs> Escolheu;

        /// <param name="texto">Traduz as chaves de texto da lista.</param>
        public ListaSondas4X(Estilo4X estilo, Func<string, string> texto)
        {
            mEstilo = estilo;
            mTexto = texto;
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.Selectable
                     | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            Tag = "keep-font";
            BackColor = Tema4X.Fundo;
            AutoScroll = true;
            TabStop = true;
        }

        public IList<ItemSonda4X> Itens
        {
            get { return mItens; }
        }

        public string Escolhido
        {
            get { return mEscolhido; }
        }

        /// <summary>Troca a lista e rola até a sonda escolhida.</summary>
        public void Mostrar(IEnumerable<ItemSonda4X> itens, string escolhido)
        {
            mItens.Clear();
            mItens.AddRange(itens);
            mEscolhido = escolhido;
            mTituloVazio = string.Empty;
            mTextoVazio = string.Empty;
            // One scaled row height per item with zero width, so only a vertical bar appears. For
            // example, 10 items at 24px give 240px.
            AutoScrollMinSize = new Size(0, mItens.Count * E(ALTURA_LINHA));
            // Runs after the new scroll size is set, so it can scroll to a row past the old
            // bottom.
            MostrarEscolhido();
            Invalidate();
        }

        /// <summary>Esvazia a lista e mostra no lugar o título e o texto dados.</summary>
        public void Vazia(string titulo, string texto)
        {
            mItens.Clear();
            mTituloVazio = titulo;
            mTextoVazio = texto;
            // An empty size drops the scrollbars for the empty message.
            AutoScrollMinSize = Size.Empty;
            Invalidate();
        }

        /// <summary>Marca a sonda escolhida e a traz à vista, sem refazer a lista.</summary>
        public void Marcar(string id)
        {
            // Re-marking the same id leaves the user's scroll position alone.
            if (mEscolhido == id) return;
            mEscolhido = id;
            MostrarEscolhido();
            Invalidate();
        }

        private int E(int px)
        {
            return mEstilo.E(px);
        }

        private int IndiceDe(string id)
        {
            // Returns -1 when no item has that id.
            return mItens.FindIndex(delegate (ItemSonda4X i) { return string.Equals(i.Id, id, StringComparison.Ordinal); });
        }

        private void MostrarEscolhido()
        {
            int indice = IndiceDe(mEscolhido);
            // A zero-height client area (for example before layout) has no viewport to fit the row
            // into.
            if (indice < 0 || ClientSize.Height <= 0) return;
            int y = indice * E(ALTURA_LINHA);
            // AutoScrollPosition.Y is negative once scrolled, so negating it gives the offset;
            // setting it takes the positive value. Example: row 5 at y=120, offset 0, client
            // height 100. Since 120+24 > 100, the position becomes 44, which puts the row's bottom
            // at the viewport's bottom.
            int rola = -AutoScrollPosition.Y;
            if (y < rola) AutoScrollPosition = new Point(0, y);
            else if (y + E(ALTURA_LINHA) > rola + ClientSize.Height)
                AutoScrollPosition = new Point(0, y + E(ALTURA_LINHA) - ClientSize.Height);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            try
            {
                if (mItens.Count == 0) { PintarVazia(e.Graphics); return; }
                int altura = E(ALTURA_LINHA);
                for (int i = 0; i < mItens.Count; i++)
                {
                    // Rows are shifted up by the scroll offset, and rows wholly outside the client
                    // area are skipped.
                    Rectangle linha = new Rectangle(0, i * altura + AutoScrollPosition.Y, ClientSize.Width, altura);
                    if (linha.Bottom < 0 || linha.Top > ClientSize.Height) continue;
                    PintarLinha(e.Graphics, linha, mItens[i], i == mSob);
                }
            }
            catch (Exception erro)
            {
                ErroHelper.Registrar(erro, "ListaSondas4X.OnPaint");
            }
        }

        /// <summary>Lista sem nenhuma sonda — o título e o texto dados em <see cref="Vazia"/>.</summary>
        private void PintarVazia(Graphics g)
        {
            // Inset 16px on the sides and 12px top and bottom. The title takes 20px and the
            // wrapped text starts 23px down.
            Rectangle area = Rectangle.Inflate(ClientRectangle, -E(16), -E(12));
            Estilo4X.Escrever(g, mTituloVazio, mEstilo.FonteNegrito, Tema4X.Texto,
                area.Left, area.Top, area.Width, E(20));
            TextRenderer.DrawText(g, mTextoVazio, mEstilo.FonteTexto,
                new Rectangle(area.Left, area.Top + E(23), area.Width, Math.Max(1, area.Height - E(23))),
                Tema4X.Texto2, TextFormatFlags.WordBreak | TextFormatFlags.NoPrefix | TextFormatFlags.NoPadding);
        }

        private void PintarLinha(Graphics g, Rectangle linha, ItemSonda4X item, bool sob)
        {
            bool escolhido = string.Equals(item.Id, mEscolhido, StringComparison.Ordinal);
            // The chosen colour wins over the hover colour.
            using (SolidBrush fundo = new SolidBrush(escolhido ? Estilo4X.AcentoClaro
                       : sob ? Estilo4X.FundoRodape : Tema4X.Fundo))
                g.FillRectangle(fundo, linha);
            using (Pen separa = new Pen(Tema4X.Separador))
                g.DrawLine(separa, linha.Left, linha.Bottom - 1, linha.Right, linha.Bottom - 1);
            if (escolhido)
            {
                // Faixa de destaque à esquerda da sonda escolhida.
                using (SolidBrush faixa = new SolidBrush(Tema4X.Acento))
                    g.FillRectangle(faixa, linha.Left, linha.Top, E(3), linha.Height);
            }

            Color estado = escolhido ? Tema4X.Acento
                : (item.TemRegistro ? Estilo4X.Ok : Tema4X.Texto3);
            Estilo4X.Ponto(g, linha.Left + E(16), linha.Top + linha.Height / 2, E(8), estado);

            // Laid out right to left: the badge or label first, then the name and detail share
            // what remains.
            int direita = linha.Right - E(10);
            if (item.Pareado)
            {
                string selo = mTexto("pareado");
                int largura = Estilo4X.Medir(g, selo, mEstilo.FontePequenaNegrito).Width + E(26);
                // The badge starts at its measured width plus 26px padding left of the margin, and
                // may run up to the row's right edge.
                mEstilo.Selo(g, selo, direita - largura, linha.Top + linha.Height / 2, linha.Right,
                    Estilo4X.FundoOk, Estilo4X.Ok);
                direita -= largura + E(6);
            }
            else
            {
                // Unpaired probes get an action label instead: a warning colour with a record, the
                // accent colour without one.
                string rotulo = mTexto(item.TemRegistro ? "semDispositivo" : "cadastrar");
                int largura = Estilo4X.Medir(g, rotulo, mEstilo.FontePequenaNegrito).Width;
                Estilo4X.Escrever(g, rotulo, mEstilo.FontePequenaNegrito,
                    item.TemRegistro ? Tema4X.Atencao : Tema4X.Acento,
                    direita - largura, linha.Top, largura + E(2), linha.Height);
                direita -= largura + E(6);
            }

            int esquerda = linha.Left + E(28);
            // Advances by the width Escrever returns plus a 7px gap, so the detail follows the
            // name directly.
            esquerda += Estilo4X.Escrever(g, item.Nome, mEstilo.FonteNegrito, Tema4X.Texto,
                esquerda, linha.Top, direita - esquerda, linha.Height) + E(7);
            Estilo4X.Escrever(g, item.Detalhe, mEstilo.FontePequena, Tema4X.Texto3,
                esquerda, linha.Top + 1, direita - esquerda, linha.Height - 1);
        }

        /// <summary>Sonda sob o cursor, descontada a rolagem.</summary>
        private int IndiceEm(Point p)
        {
            // Converts to content coordinates and divides by the row height; Math.Max guards
            // against a zero scaled height. Example: p.Y=30 at offset -48 gives (30+48)/24 = 3.
            int indice = (p.Y - AutoScrollPosition.Y) / Math.Max(1, E(ALTURA_LINHA));
            // Integer division truncates toward zero, so a negative y would give 0; the explicit
            // sign check returns -1 instead.
            return p.Y - AutoScrollPosition.Y < 0 || indice >= mItens.Count ? -1 : indice;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            int indice = IndiceEm(e.Location);
            if (indice == mSob) return;
            // Only changes of row repaint, so moving within one row costs nothing.
            mSob = indice;
            Cursor = indice >= 0 ? Cursors.Hand : Cursors.Default;
            Invalidate();
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            mSob = -1;
            Invalidate();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // Takes focus so the arrow keys come here next.
            Focus();
            int indice = IndiceEm(e.Location);
            if (e.Button == MouseButtons.Left && indice >= 0) Escolher(indice);
        }

        internal void Escolher(int indice)
        {
            // The handler is copied once so the null check and the call see the same delegate.
            EventHandler<ItemSonda4XEventArgs> manda = Escolheu;
            if (indice >= 0 && indice < mItens.Count && manda != null)
                manda(this, new ItemSonda4XEventArgs(mItens[indice]));
        }

        protected override bool IsInputKey(Keys keyData)
        {
            // Without this, Up and Down would move focus between controls and never reach
            // OnKeyDown.
            return keyData == Keys.Up || keyData == Keys.Down || base.IsInputKey(keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.KeyCode != Keys.Up && e.KeyCode != Keys.Down || mItens.Count == 0) return;
            int atual = IndiceDe(mEscolhido);
            // With no chosen row, atual is -1, so Down gives 0 and Up clamps to 0. At either end
            // proximo equals atual and no event fires, but the key is still marked handled.
            int proximo = Math.Max(0, Math.Min(mItens.Count - 1, atual + (e.KeyCode == Keys.Down ? 1 : -1)));
            if (proximo != atual) Escolher(proximo);
            e.Handled = true;
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            // Rows are placed from AutoScrollPosition, so every scroll needs a full repaint.
            Invalidate();
        }

        protected override void OnScroll(ScrollEventArgs se)
        {
            base.OnScroll(se);
            Invalidate();
        }
    }
}
