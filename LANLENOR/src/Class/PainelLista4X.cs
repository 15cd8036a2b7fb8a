/*
 * Paints a list card in Windows Forms: a header with an optional icon, title, count badge,
 * subtitle and right-aligned link, then optional column titles, rows and a footer, and turns left
 * clicks into events. Callers fill Colunas and pass rows to DefinirLinhas. Paint and click both
 * get column spans from AreasColunas, and those spans depend only on Width and Colunas, so clicks
 * land on the same columns that were drawn. OnPaint records where the header link was drawn in
 * mAreaLink, and mouse move and click read that field, so the link responds only after a paint has
 * placed it. The mouse handlers keep the hovered row index, and DesenharLinha highlights that row.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace LANLENOR.Class
{
    /// <summary> Uma coluna do PainelLista4X. Largura 0 divide o espaço que sobra. </summary>
    public sealed class ColunaPainel4X
    {
        public string Titulo { get; set; }
        /// <summary>
        /// Width in pixels. Any value that is not greater than zero makes this a free column that
        /// shares the leftover width.
        /// </summary>
        public int Largura { get; set; }
        public bool Direita { get; set; }
        /// <summary> A célula desta coluna é um link: o clique dispara AcaoClicada. </summary>
        public bool Acao { get; set; }
    }

    /// <summary> Uma linha do PainelLista4X: textos por coluna, cor opcional por célula e o dado do chamador. </summary>
    public sealed class LinhaPainel4X
    {
        /// <summary>
        /// Indexed by column. If the array is null or too short, those columns draw no text.
        /// </summary>
        public string[] Celulas { get; set; }
        /// <summary>
        /// A null entry, a missing entry or a null array falls back to the accent colour in action
        /// columns and to the normal text colour elsewhere.
        /// </summary>
        public Color?[] Cores { get; set; }
        /// <summary>
        /// Drawn at 16x16 in the first column only. That column's text then starts 22 px further
        /// right.
        /// </summary>
        public Image Icone { get; set; }
        public object Dados { get; set; }
    }

    public sealed class LinhaPainel4XEventArgs : EventArgs
    {
        public LinhaPainel4XEventArgs(LinhaPainel4X linha) { Linha = linha; }

        public LinhaPainel4X Linha { get; }
    }

    /// <summary>
    /// Cartão da tela de início do 4X: cabeçalho (ícone, título, selo, subtítulo e link),
    /// cabeçalho de colunas, linhas e rodapé, tudo desenhado aqui. Clicar numa linha dispara
    /// LinhaAtivada; clicar na célula de uma coluna de ação dispara AcaoClicada.
    /// </summary>
    public sealed class PainelLista4X : Control
    {
        private const int ALTURA_CABECALHO = 40;
        private const int ALTURA_COLUNAS = 26;
        /// <summary>
        /// LinhaEm divides by this height, so painting and hit testing must use the same value.
        /// </summary>
        private const int ALTURA_LINHA = 32;
        private const int ALTURA_RODAPE = 26;
        private const int MARGEM = 12;

        /// <summary>
        /// The control creates these fonts and releases them in Dispose.
        /// </summary>
        private readonly Font mFonteTexto = new Font("Segoe UI", 9f, FontStyle.Regular, GraphicsUnit.Point);
        private readonly Font mFonteTitulo = new Font("Segoe UI Semibold", 9.75f, FontStyle.Regular, GraphicsUnit.Point);
        private readonly Font mFontePequena = new Font("Segoe UI", 8.25f, FontStyle.Regular, GraphicsUnit.Point);
        private List<LinhaPainel4X> mLinhas = new List<LinhaPainel4X>();
        /// <summary>
        /// Set again on every paint. It is Empty when there is no link text or before the first
        /// paint, and then no point counts as the link.
        /// </summary>
        private Rectangle mAreaLink;
        /// <summary>
        /// Index into mLinhas of the row under the mouse, or -1 for none.
        /// </summary>
        private int mLinhaSobMouse = -1;
        private string mTitulo, mSubtitulo, mSelo, mRodape, mMensagemVazia, mTextoLink;
        private bool mMostrarCabecalhoColunas = true;

        public PainelLista4X()
        {
            // The whole control is drawn in OnPaint with double buffering. ResizeRedraw is needed
            // because free column widths change with Width.
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer
                | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
            BackColor = Tema4X.Fundo;
            ForeColor = Tema4X.Texto;
        }

        public event EventHandler<LinhaPainel4XEventArgs> LinhaAtivada;
        public event EventHandler<LinhaPainel4XEventArgs> AcaoClicada;
        public event EventHandler LinkCabecalhoClicado;

        /// <summary>
        /// Changing this list does not call Invalidate. The new columns show on the next paint.
        /// </summary>
        public List<ColunaPainel4X> Colunas { get; } = new List<ColunaPainel4X>();
        public Image Icone { get; set; }
        public string Titulo { get { return mTitulo; } set { mTitulo = value; Invalidate(); } }
        public string Subtitulo { get { return mSubtitulo; } set { mSubtitulo = value; Invalidate(); } }
        /// <summary> Contagem mostrada num balão ao lado do título; null esconde. </summary>
        public string Selo { get { return mSelo; } set { mSelo = value; Invalidate(); } }
        public string Rodape { get { return mRodape; } set { mRodape = value; Invalidate(); } }
        public string MensagemVazia { get { return mMensagemVazia; } set { mMensagemVazia = value; Invalidate(); } }
        public string TextoLinkCabecalho { get { return mTextoLink; } set { mTextoLink = value; Invalidate(); } }
        public bool MostrarCabecalhoColunas { get { return mMostrarCabecalhoColunas; } set { mMostrarCabecalhoColunas = value; Invalidate(); } }

        /// <summary> Troca as linhas (uma cópia da lista do chamador) e redesenha. </summary>
        public void DefinirLinhas(List<LinhaPainel4X> linhas)
        {
            // Copies the list, so later adds or removes on the caller's list do not affect the
            // panel. The row objects themselves are shared.
            mLinhas = linhas == null ? new List<LinhaPainel4X>() : new List<LinhaPainel4X>(linhas);
            // The old hover index could point to a different row or past the new end.
            mLinhaSobMouse = -1;
            Invalidate();
        }

        /// <summary>
        /// With the column header the rows start at 40 + 26 = 66. Without it they start at 40.
        /// </summary>
        private int TopoLinhas { get { return ALTURA_CABECALHO + (mMostrarCabecalhoColunas ? ALTURA_COLUNAS : 0); } }

        /// <summary>
        /// Bottom edge of the row area. The footer takes 26 px only when its text is not empty.
        /// </summary>
        private int FundoLinhas { get { return Height - (string.IsNullOrEmpty(mRodape) ? 0 : ALTURA_RODAPE); } }

        /// <summary> Esquerda e largura de cada coluna: as fixas primeiro, o resto dividido entre as de largura 0. </summary>
        private Rectangle[] AreasColunas(int topo, int altura)
        {
            Rectangle[] areas = new Rectangle[Colunas.Count];
            // Example: Width 400 gives util 376. Columns 100, 0, 0 give fixas 100 and livres 2.
            int util = Width - 2 * MARGEM, fixas = 0, livres = 0;
            foreach (ColunaPainel4X coluna in Colunas)
            {
                if (coluna.Largura > 0) fixas += coluna.Largura; else livres++;
            }
            // In the example, (376 - 100) / 2 = 138 for each free column, so the lefts are 12, 112
            // and 250. If the fixed widths exceed util, free columns get 0. Integer division can
            // leave a few pixels unused on the right.
            int larguraLivre = livres == 0 ? 0 : Math.Max(0, util - fixas) / livres;
            int x = MARGEM;
            for (int i = 0; i < Colunas.Count; i++)
            {
                int largura = Colunas[i].Largura > 0 ? Colunas[i].Largura : larguraLivre;
                areas[i] = new Rectangle(x, topo, largura, altura);
                x += largura;
            }
            return areas;
        }

        /// <summary> Índice da linha no ponto, ou -1. </summary>
        private int LinhaEm(Point ponto)
        {
            // Points over the header, over the column titles or over the footer are not rows.
            if (ponto.Y < TopoLinhas || ponto.Y >= FundoLinhas)
                return -1;
            // Example: with the column header on, Y = 100 gives (100 - 66) / 32 = 1, the second
            // row.
            int indice = (ponto.Y - TopoLinhas) / ALTURA_LINHA;
            return indice < mLinhas.Count ? indice : -1;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            int linha = LinhaEm(e.Location);
            bool sobLink = !mAreaLink.IsEmpty && mAreaLink.Contains(e.Location);
            Cursor = linha >= 0 || sobLink ? Cursors.Hand : Cursors.Default;
            // Repaints only when the hovered row changes, not on every mouse move.
            if (linha != mLinhaSobMouse)
            {
                mLinhaSobMouse = linha;
                Invalidate();
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            // Clears the highlight when the mouse leaves. The check skips a repaint when nothing
            // was highlighted.
            if (mLinhaSobMouse >= 0)
            {
                mLinhaSobMouse = -1;
                Invalidate();
            }
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            if (e.Button != MouseButtons.Left)
                return;
            // A click on the header link ends here. Rows start below the header, so this click
            // never reaches a row.
            if (!mAreaLink.IsEmpty && mAreaLink.Contains(e.Location))
            {
                LinkCabecalhoClicado?.Invoke(this, EventArgs.Empty);
                return;
            }
            int indice = LinhaEm(e.Location);
            if (indice < 0)
                return;
            LinhaPainel4X linha = mLinhas[indice];
            // Only the horizontal spans are used here, so top 0 and full height are enough.
            Rectangle[] areas = AreasColunas(0, Height);
            // The first action column whose span contains X and whose cell has text takes the
            // click.
            for (int i = 0; i < areas.Length; i++)
            {
                // An action cell without text is not a link: the click counts for the row.
                if (Colunas[i].Acao && areas[i].Left <= e.X && e.X < areas[i].Right && !string.IsNullOrEmpty(Celula(linha, i)))
                {
                    AcaoClicada?.Invoke(this, new LinhaPainel4XEventArgs(linha));
                    return;
                }
            }
            LinhaAtivada?.Invoke(this, new LinhaPainel4XEventArgs(linha));
        }

        private static string Celula(LinhaPainel4X linha, int coluna)
        {
            // Tolerates a null array and an index past its end by returning null.
            return linha.Celulas != null && coluna < linha.Celulas.Length ? linha.Celulas[coluna] : null;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.Clear(BackColor);
            TextFormatFlags formato = TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPadding;

            // Cabeçalho: ícone, título, selo, subtítulo e, à direita, o link.
            using (SolidBrush pincel = new SolidBrush(Tema4X.Janela))
                g.FillRectangle(pincel, 0, 0, Width, ALTURA_CABECALHO);
            int x = MARGEM;
            if (Icone != null)
            {
                // The 20 px icon is centred in the 40 px header (top 10). The title then starts 28
                // px after the icon's left edge.
                g.DrawImage(Icone, x, (ALTURA_CABECALHO - 20) / 2, 20, 20);
                x += 28;
            }
            // Reset here so that removing the link text also stops the old area from taking
            // clicks.
            mAreaLink = Rectangle.Empty;
            int direita = Width - MARGEM;
            if (!string.IsNullOrEmpty(mTextoLink))
            {
                Size medida = TextRenderer.MeasureText(g, mTextoLink, mFonteTexto, Size.Empty, formato);
                // Right-aligned at the margin and as tall as the header, which gives a larger
                // click target than the text itself.
                mAreaLink = new Rectangle(direita - medida.Width, 0, medida.Width, ALTURA_CABECALHO);
                TextRenderer.DrawText(g, mTextoLink, mFonteTexto, mAreaLink, Tema4X.Acento, formato);
                // The title and subtitle are cut off 8 px before the link.
                direita = mAreaLink.Left - 8;
            }
            // DesenharTexto returns the right edge it drew to, so the badge follows the title
            // directly.
            x = DesenharTexto(g, mTitulo, mFonteTitulo, Tema4X.Texto, x, direita, formato);
            if (!string.IsNullOrEmpty(mSelo))
            {
                Size medida = TextRenderer.MeasureText(g, mSelo, mFontePequena, Size.Empty, formato);
                // The badge starts 6 px after the title. It is 18 px tall and centred (top 11),
                // and 12 px wider than its text.
                Rectangle selo = new Rectangle(x + 6, (ALTURA_CABECALHO - 18) / 2, medida.Width + 12, 18);
                using (SolidBrush pincel = new SolidBrush(Tema4X.Acento))
                    g.FillRectangle(pincel, selo);
                TextRenderer.DrawText(g, mSelo, mFontePequena, selo, Color.White, formato | TextFormatFlags.HorizontalCenter);
                x = selo.Right;
            }
            DesenharTexto(g, mSubtitulo, mFonteTexto, Tema4X.Texto2, x + 8, direita, formato);
            using (Pen lapis = new Pen(Tema4X.Borda))
            {
                g.DrawRectangle(lapis, 0, 0, Width - 1, Height - 1);
                g.DrawLine(lapis, 0, ALTURA_CABECALHO - 1, Width, ALTURA_CABECALHO - 1);
            }

            if (mMostrarCabecalhoColunas)
            {
                Rectangle[] titulos = AreasColunas(ALTURA_CABECALHO, ALTURA_COLUNAS);
                for (int i = 0; i < titulos.Length; i++)
                    TextRenderer.DrawText(g, Colunas[i].Titulo, mFontePequena, Recuo(titulos[i]), Tema4X.Texto3,
                        formato | (Colunas[i].Direita ? TextFormatFlags.Right : TextFormatFlags.Left));
            }

            int topo = TopoLinhas;
            // Math.Max keeps the height at zero or more when the control is too short for any
            // rows.
            if (mLinhas.Count == 0 && !string.IsNullOrEmpty(mMensagemVazia))
            {
                TextRenderer.DrawText(g, mMensagemVazia, mFonteTexto, new Rectangle(MARGEM, topo, Width - 2 * MARGEM, Math.Max(0, FundoLinhas - topo)),
                    Tema4X.Texto3, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak);
            }
            // Draws only rows that fit fully above FundoLinhas. Example: Height 200 with a footer
            // gives FundoLinhas 174, so rows start at 66, 98 and 130, and the next one (162 + 32 =
            // 194) is skipped.
            for (int indice = 0; indice < mLinhas.Count && topo + ALTURA_LINHA <= FundoLinhas; indice++, topo += ALTURA_LINHA)
                DesenharLinha(g, mLinhas[indice], indice, topo, formato);

            if (!string.IsNullOrEmpty(mRodape))
            {
                // The footer uses the bottom 26 px, the same space FundoLinhas takes off the row
                // area.
                int topoRodape = Height - ALTURA_RODAPE;
                using (Pen lapis = new Pen(Tema4X.Separador))
                    g.DrawLine(lapis, 1, topoRodape, Width - 2, topoRodape);
                TextRenderer.DrawText(g, mRodape, mFontePequena, new Rectangle(MARGEM, topoRodape, Width - 2 * MARGEM, ALTURA_RODAPE), Tema4X.Texto3, formato);
            }
        }

        private void DesenharLinha(Graphics g, LinhaPainel4X linha, int indice, int topo, TextFormatFlags formato)
        {
            // The hovered row is filled with the header background colour, inset 1 px so the
            // border stays visible.
            if (indice == mLinhaSobMouse)
                using (SolidBrush pincel = new SolidBrush(Tema4X.Janela))
                    g.FillRectangle(pincel, 1, topo, Width - 2, ALTURA_LINHA);
            using (Pen lapis = new Pen(Tema4X.Separador))
                g.DrawLine(lapis, MARGEM, topo + ALTURA_LINHA - 1, Width - MARGEM, topo + ALTURA_LINHA - 1);

            Rectangle[] areas = AreasColunas(topo, ALTURA_LINHA);
            for (int i = 0; i < areas.Length; i++)
            {
                Rectangle area = Recuo(areas[i]);
                if (i == 0 && linha.Icone != null)
                {
                    g.DrawImage(linha.Icone, area.Left, topo + (ALTURA_LINHA - 16) / 2, 16, 16);
                    area = new Rectangle(area.Left + 22, area.Top, Math.Max(0, area.Width - 22), area.Height);
                }
                Color? cor = linha.Cores != null && i < linha.Cores.Length ? linha.Cores[i] : null;
                // The order is the row's own cell colour first, then the accent colour for action
                // columns, then normal text.
                Color texto = cor ?? (Colunas[i].Acao ? Tema4X.Acento : Tema4X.Texto);
                TextRenderer.DrawText(g, Celula(linha, i), mFonteTexto, area, texto,
                    formato | (Colunas[i].Direita ? TextFormatFlags.Right : TextFormatFlags.Left));
            }
        }

        private static Rectangle Recuo(Rectangle area)
        {
            // Pads 2 px on each side. The width is clamped at 0 for very narrow columns.
            return new Rectangle(area.Left + 2, area.Top, Math.Max(0, area.Width - 4), area.Height);
        }

        private int DesenharTexto(Graphics g, string texto, Font fonte, Color cor, int x, int direita, TextFormatFlags formato)
        {
            // When there is no text or no room, it returns x unchanged so the next piece starts in
            // the same place.
            if (string.IsNullOrEmpty(texto) || x >= direita)
                return x;
            Size medida = TextRenderer.MeasureText(g, texto, fonte, Size.Empty, formato);
            // Caps the width at the room left before direita, so the text ends with an ellipsis
            // instead of running into the link.
            int largura = Math.Min(medida.Width, direita - x);
            TextRenderer.DrawText(g, texto, fonte, new Rectangle(x, 0, largura, ALTURA_CABECALHO), cor, formato);
            return x + largura;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Releases the fonts created in the field initialisers. The base class disposes
                // the rest.
                mFonteTexto.Dispose();
                mFonteTitulo.Dispose();
                mFontePequena.Dispose();
            }
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// A árvore de navegação do 4X. Os nós são desenhados por quem a usa (DrawNode do
    /// frmPrincipal); aqui só o buffer duplo, para a árvore não piscar ao passar o mouse.
    /// </summary>
    public sealed class ArvoreNavegacao4X : TreeView
    {
        public ArvoreNavegacao4X()
        {
            // Double buffering stops the owner-drawn nodes from flickering on hover.
            DoubleBuffered = true;
        }
    }
}
