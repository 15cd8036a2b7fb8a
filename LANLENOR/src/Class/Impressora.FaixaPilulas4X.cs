/*
 * Paints a row of clickable pills that wrap onto further lines and reports which one was chosen.
 * Definir loads the list, and Dispor runs Arranjar twice: first to find the total height, then to
 * assign each pill's Area, centred vertically. That Area then serves painting, mouse hit testing
 * and keyboard movement. Layout, EncurtarParaCaber and painting all size the text with the same
 * Medir call, so widths agree. A left click, or Enter or Space on the focused pill, raises
 * PilulaAcionada; separators are painted as thin lines but are never hovered or fired.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace LANLENOR.Class
{
    // Linha de pílulas-botão do Ajuste do Dispositivo: fundo quase branco, lilás quando
    // marcada.
    internal sealed class FaixaPilulas4X : Control
    {
        /// <summary>
        /// Sizes in unscaled pixels; E() applies the scale where they are used.
        /// </summary>
        private const int ALTURA_PILULA = 24;
        private const int ESPACO = 7;
        private const int ESPACO_LINHAS = 6;
        private const int MARGEM_TEXTO = 10;
        /// <summary>
        /// The same flags are used for measuring and drawing, so reserved and painted widths match.
        /// </summary>
        private const TextFormatFlags LINHA =
            TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding;
        private static readonly Color FUNDO_MARCADA = Color.FromArgb(239, 235, 255);
        private static readonly Color BORDA_MARCADA = Color.FromArgb(201, 189, 246);
        private static readonly Color FUNDO_SOB_MOUSE = Color.FromArgb(247, 248, 250);

        private readonly Font mFonteTexto;
        private readonly Font mFonteContagem;
        private readonly float mEscala;
        private readonly List<Pilula4X> mPilulas = new List<Pilula4X>();
        /// <summary>
        /// Index of the hovered pill, or -1 for none.
        /// </summary>
        private int mSobMouse = -1;
        /// <summary>
        /// Index of the pill that shows the focus ring and is fired by Enter or Space.
        /// </summary>
        private int mFoco;
        public event EventHandler<Pilula4XEventArgs> PilulaAcionada;

        /// <summary>
        /// A zero or negative scale falls back to 1, so sizes never collapse to zero.
        /// </summary>
        public FaixaPilulas4X(float escala)
        {
            // Fontes em pontos: 8,75 nas pílulas e 8,5 no número.
            mEscala = escala > 0 ? escala : 1;
            mFonteTexto = new Font("Segoe UI", 8.75f, FontStyle.Regular, GraphicsUnit.Point);
            mFonteContagem = new Font("Segoe UI Semibold", 8.5f, FontStyle.Regular, GraphicsUnit.Point);
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.Selectable
                     | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            // Fora do redimensionamento em escala, que mudaria a altura e os pontos por conta própria.
            Tag = "keep-font";
            TabStop = true;
            BackColor = Tema4X.Fundo;
        }

        /// <summary>
        /// Math.Round takes a .5 to the even neighbour: at scale 1.25, E(24) is 30 but E(10) is 12,
        /// not 13.
        /// </summary>
        private int E(int px) { return (int)Math.Round(px * mEscala); }

        public void Definir(IEnumerable<Pilula4X> pilulas)
        {
            mPilulas.Clear();
            mPilulas.AddRange(pilulas);
            mSobMouse = -1;
            // The focused index survives a reload only if it is still inside the list and not on a
            // separator; otherwise focus goes back to the first pill.
            if (mFoco >= mPilulas.Count || mFoco < 0 || (mPilulas.Count > 0 && mPilulas[mFoco].Separador))
                mFoco = 0;
            Dispor();
            Invalidate();
        }

        public Pilula4X Buscar(string chave)
        {
            // Separators are skipped even when their key matches; the first match wins.
            foreach (Pilula4X p in mPilulas)
                if (!p.Separador && p.Chave == chave)
                    return p;
            return null;
        }

        /// <summary>Onde a pílula caiu na última disposição; vazio quando ela não apareceu.</summary>
        public Rectangle AreaDe(Pilula4X pilula)
        {
            // Reads the Area set by the last Dispor; layout is not recomputed here.
            return pilula != null ? pilula.Area : Rectangle.Empty;
        }

        /// <summary>Quanto a pílula toma na primeira linha, intervalo deles incluso.</summary>
        public int LarguraDe(Pilula4X pilula)
        {
            return LarguraPilula(pilula) + E(ESPACO);
        }

        /// <summary>
        /// Corta o texto da pílula (até a reticência) até ela caber na largura — retorna se coube.
        /// O que mede o corte é o mesmo que desenha.
        /// </summary>
        public bool EncurtarParaCaber(Pilula4X pilula, int larguraMaxima, int minimoLetras)
        {
            // Null, separators and pills that already fit count as fitting and are left unchanged.
            if (pilula == null || pilula.Separador || LarguraPilula(pilula) <= larguraMaxima)
                return true;
            string texto = pilula.Texto ?? string.Empty;
            // Tries shorter prefixes one letter at a time, never below minimoLetras or one letter.
            // Example: "Impressoras" with minimoLetras 4 tries "Impressora…" down to "Impr…".
            for (int n = texto.Length - 1; n >= Math.Max(1, minimoLetras); n--)
            {
                // Trailing spaces are dropped so the ellipsis does not follow a gap.
                pilula.Texto = texto.Substring(0, n).TrimEnd() + "…";
                if (LarguraPilula(pilula) <= larguraMaxima)
                    return true;
            }
            // No length fitted: the full text is restored and the caller gets false.
            pilula.Texto = texto;
            return false;
        }

        private int LarguraPilula(Pilula4X pilula)
        {
            // A separator takes one scaled pixel, plus the usual gap in the row.
            if (pilula.Separador)
                return E(1);
            // Example at scale 1: text 50 wide, count "12" 14 wide and an arrow give 20 + 50 + 5 +
            // 14 + 14 = 103.
            int largura = E(MARGEM_TEXTO) * 2 + Medir(pilula.Texto, mFonteTexto);
            string numero = TextoContagem(pilula);
            if (numero.Length > 0)
                largura += E(5) + Medir(numero, mFonteContagem);
            if (pilula.Seta)
                largura += E(14);
            return largura;
        }

        private static int Medir(string texto, Font fonte)
        {
            // Size.Empty with SingleLine measures the text on one unbounded line.
            return TextRenderer.MeasureText(texto ?? string.Empty, fonte, Size.Empty, LINHA).Width;
        }

        private static string TextoContagem(Pilula4X pilula)
        {
            if (!pilula.Contagem.HasValue) { return string.Empty; }
            // Grouped by the current culture: 1234 gives "1.234" in Brazilian Portuguese and
            // "1,234" in US English.
            return pilula.Contagem.Value.ToString("N0", System.Globalization.CultureInfo.CurrentCulture);
        }

        public int LarguraTotal
        {
            get
            {
                int largura = 0;
                foreach (Pilula4X pilula in mPilulas)
                    largura += LarguraDe(pilula);
                // Every pill adds a trailing gap, so the last gap is taken back. Example: pills 60
                // and 40 wide at scale 1 give 67 + 47 − 7 = 107.
                return Math.Max(0, largura - E(ESPACO));
            }
        }

        public int AlturaPara(int largura)
        {
            // Example at scale 1 with three rows: the last row starts at 2 × (24 + 6) = 60, so the
            // height is 84; an empty list still yields 24.
            return Arranjar(largura, 0, null) + E(ALTURA_PILULA);
        }

        private void Dispor()
        {
            // The first pass only measures; the second assigns Areas offset to the vertical
            // middle. Example: one 24-high row in a 40-pixel control starts at y = 8.
            int altura = Arranjar(Width, 0, null) + E(ALTURA_PILULA);
            Arranjar(Width, Math.Max(0, (Height - altura) / 2), AplicarArea);
        }

        private static void AplicarArea(Pilula4X pilula, Rectangle area) { pilula.Area = area; }

        private int Arranjar(int larguraTotal, int y, Action<Pilula4X, Rectangle> aplicar)
        {
            int x = 0;
            int altura = E(ALTURA_PILULA);
            foreach (Pilula4X pilula in mPilulas)
            {
                int largura = LarguraPilula(pilula);
                // The first pill of a row is placed even when wider than the row, so no row stays
                // empty; a pill ending at most one pixel past the width stays on its row.
                if (x > 0 && x + largura > larguraTotal + 1)
                {
                    x = 0;
                    y += altura + E(ESPACO_LINHAS);
                }
                if (aplicar != null)
                    aplicar(pilula, new Rectangle(x, y, largura, altura));
                x += largura + E(ESPACO);
            }
            // Returns the top of the last row, not the total height.
            return y;
        }

        /// <summary>
        /// Areas are recalculated on every resize, and ResizeRedraw then repaints with them.
        /// </summary>
        protected override void OnResize(EventArgs e) { base.OnResize(e); Dispor(); }

        private int IndiceEm(Point ponto)
        {
            for (int n = 0; n < mPilulas.Count; n++)
                if (!mPilulas[n].Separador && mPilulas[n].Area.Contains(ponto))
                    return n;
            return -1;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            int loc = IndiceEm(e.Location);
            // Repaints only when the hovered pill changes, not on every move.
            if (loc != mSobMouse)
            {
                mSobMouse = loc;
                Cursor = loc >= 0 ? Cursors.Hand : Cursors.Default;
                Invalidate();
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            if (mSobMouse != -1) { mSobMouse = -1; Invalidate(); }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button != MouseButtons.Left) { return; }
            int indice = IndiceEm(e.Location);
            if (indice >= 0)
            {
                // Taking focus also moves the focus ring to the clicked pill before the event
                // fires.
                Focus();
                mFoco = indice;
                Acionar(indice);
            }
        }

        protected override bool IsInputKey(Keys keyData)
        {
            // Arrow keys and Enter are claimed as input keys so they reach OnKeyDown instead of
            // being used by the form to move between controls or press a default button.
            switch (keyData)
            {
                case Keys.Left:
                case Keys.Right:
                case Keys.Return:
                    return true;
            }
            return base.IsInputKey(keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            switch (e.KeyCode)
            {
                case Keys.Left:
                    MoverFoco(-1);
                    e.Handled = true;
                    break;
                case Keys.Right:
                    MoverFoco(1);
                    e.Handled = true;
                    break;
                case Keys.Return:
                case Keys.Space:
                    Acionar(mFoco);
                    e.Handled = true;
                    break;
            }
        }

        private void MoverFoco(int passo)
        {
            // Walks in one direction past separators and pills without an Area; at either end it
            // stops without wrapping and keeps the current focus.
            for (int n = mFoco + passo; n >= 0 && n < mPilulas.Count; n += passo)
                if (!mPilulas[n].Separador && mPilulas[n].Area != Rectangle.Empty)
                {
                    mFoco = n;
                    Invalidate();
                    return;
                }
        }

        private void Acionar(int indice)
        {
            if (indice < 0 || indice >= mPilulas.Count || mPilulas[indice].Separador) { return; }
            // Copied to a local before the null check so a handler removed in between cannot cause
            // a null call.
            EventHandler<Pilula4XEventArgs> acionada = PilulaAcionada;
            if (acionada != null)
                acionada(this, new Pilula4XEventArgs(mPilulas[indice]));
        }

        /// <summary>
        /// Repaints so the focus ring appears or disappears with keyboard focus.
        /// </summary>
        protected override void OnGotFocus(EventArgs e) { base.OnGotFocus(e); Invalidate(); }
        protected override void OnLostFocus(EventArgs e) { base.OnLostFocus(e); Invalidate(); }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            try
            {
                // Only pills with an assigned Area are painted; an exception is logged instead of
                // breaking the paint.
                for (int n = 0; n < mPilulas.Count; n++)
                    if (mPilulas[n].Area != Rectangle.Empty)
                        Desenhar(e.Graphics, mPilulas[n], n);
            }
            catch (Exception ex) { ErroHelper.Registrar(ex, "FaixaPilulas4X.OnPaint"); }
        }

        private void Desenhar(Graphics g, Pilula4X pilula, int indice)
        {
            Rectangle area = pilula.Area;

            if (pilula.Separador)
            {
                // A separator is a vertical line inset E(2) from the top and bottom of its slot.
                using (Pen linha = new Pen(Tema4X.Borda))
                    g.DrawLine(linha, area.Left, area.Top + E(2), area.Left, area.Bottom - E(2));
                return;
            }

            GraphicsState estado = g.Save();
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            // The path is one pixel smaller so the border stays inside the Area; a radius of half
            // the height gives round ends.
            using (System.Drawing.Drawing2D.GraphicsPath caminho = Arredondado(new Rectangle(area.X, area.Y, area.Width - 1, area.Height - 1), area.Height / 2))
            {
                // Fill priority: marked, then hovered, then the plain background.
                using (SolidBrush fundo = new SolidBrush(pilula.Marcada ? FUNDO_MARCADA
                    : (indice == mSobMouse ? FUNDO_SOB_MOUSE : Tema4X.Fundo)))
                    g.FillPath(fundo, caminho);
                bool comFoco = Focused && indice == mFoco;
                // The focus ring uses the accent colour and a thicker pen, and takes over the
                // marked border.
                using (Pen borda = new Pen(comFoco ? Tema4X.Acento : (pilula.Marcada ? BORDA_MARCADA : Tema4X.BordaCampo), comFoco ? 1.6f : 1f))
                    g.DrawPath(borda, caminho);
            }
            // Restores the smoothing mode so later drawing is not antialiased by this pill.
            g.Restore(estado);

            Color cor = pilula.Marcada ? Tema4X.Acento : Tema4X.Texto;
            int x = area.Left + E(MARGEM_TEXTO);
            // Measured as in LarguraPilula, so the text, count and arrow land where their width
            // was reserved.
            int largura = Medir(pilula.Texto, mFonteTexto);
            TextRenderer.DrawText(g, pilula.Texto, mFonteTexto,
                new Rectangle(x, area.Top, largura, area.Height), cor, LINHA);
            x += largura;
            string numero = TextoContagem(pilula);
            if (numero.Length > 0)
            {
                x += E(5);
                int numeroLargura = Medir(numero, mFonteContagem);
                TextRenderer.DrawText(g, numero, mFonteContagem,
                    new Rectangle(x, area.Top, numeroLargura, area.Height), cor, LINHA);
                x += numeroLargura;
            }
            // The arrow centre sits E(9) past the text or count, inside the E(14) reserved for it.
            if (pilula.Seta)
                DesenharSeta(g, x + E(9), area.Top + area.Height / 2, pilula.Marcada ? Tema4X.Acento : Tema4X.Texto2);
        }

        private void DesenharSeta(Graphics g, int cx, int cy, Color cor)
        {
            GraphicsState estado = g.Save();
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            // Half-width of the chevron; the three points form a V pointing down. Example at scale
            // 1: v = 3.5, so it is 7 pixels wide and 3.5 high.
            float v = E(3) + 0.5f;
            // The pen is never thinner than 1.3 pixels and grows with the scale.
            using (Pen caneta = new Pen(cor, Math.Max(1.3f, 1.3f * mEscala)))
                g.DrawLines(caneta, new[] {
                    new PointF(cx - v, cy - v / 2),
                    new PointF(cx, cy + v / 2),
                    new PointF(cx + v, cy - v / 2) });
            g.Restore(estado);
        }

        private static System.Drawing.Drawing2D.GraphicsPath Arredondado(Rectangle area, int raio)
        {
            // The diameter is capped by the smaller side and kept at least 2. Example: a 24-high
            // pill gives a 23-high path with radius 12, so the diameter is 23 and both ends are
            // full semicircles.
            int diametro = Math.Max(2, Math.Min(raio * 2, Math.Min(area.Width, area.Height)));
            System.Drawing.Drawing2D.GraphicsPath caminho = new System.Drawing.Drawing2D.GraphicsPath();
            // Arcs run clockwise from the top-left corner; CloseFigure joins them with the
            // straight edges.
            caminho.AddArc(area.Left, area.Top, diametro, diametro, 180, 90);
            caminho.AddArc(area.Right - diametro, area.Top, diametro, diametro, 270, 90);
            caminho.AddArc(area.Right - diametro, area.Bottom - diametro, diametro, diametro, 0, 90);
            caminho.AddArc(area.Left, area.Bottom - diametro, diametro, diametro, 90, 90);
            caminho.CloseFigure();
            return caminho;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Only the two fonts created in the constructor are disposed here; the rest is
                // left to the base class.
                mFonteTexto.Dispose();
                mFonteContagem.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
