/*
 * Draws a small fixed-size control with a color strip taken from VisualizadorPeca3D.CorDaEscala, a
 * caller-set text and a restore icon, and raises Restaurar when it is released under the left
 * button. Size and window Region are set once in the constructor, Texto stores its string and asks
 * for a repaint, and OnPaint draws everything from current state, sending any exception to
 * ErroHelper instead of letting it leave the paint handler.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Peca3D;
using LANLENOR.Class;

namespace LANLENOR.Visual.graficoSonda
{
    /// <summary>
    /// Chip compacto que substitui a régua de calor minimizada: faixa de cor 0-100% e
    /// botão de restaurar.
    /// </summary>
    internal sealed class ChipReguaCalor4X : Control
    {
        private const int LARGURA = 112;
        private const int ALTURA = 24;
        private readonly Estilo4X mEstilo;
        private readonly Image mIconeVoltar;

        public event EventHandler Restaurar;

        private string mTexto = string.Empty;

        public ChipReguaCalor4X(Estilo4X estilo)
        {
            mEstilo = estilo;
            mIconeVoltar = estilo.Icone("maximizar-quadro", 16, Tema4X.Acento, Tema4X.Fundo);
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw
                | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            // Keeps the chip from taking keyboard focus when clicked.
            SetStyle(ControlStyles.Selectable, false);
            Tag = "keep-font";
            BackColor = Tema4X.Fundo;
            Size = new Size(estilo.E(LARGURA), estilo.E(ALTURA));
            Cursor = Cursors.Hand;
            // The Region is built from the Width and Height assigned just above, so it must come
            // after Size; pixels outside the path are neither drawn nor hit by the mouse.
            using (GraphicsPath caminho = Estilo4X.Caminho(new Rectangle(0, 0, Width, Height), Height / 2))
                Region = new Region(caminho);
        }

        public string Texto
        {
            get { return mTexto; }
            // Null becomes an empty string so OnPaint never draws a null text; every assignment
            // repaints, even if the value did not change.
            set { mTexto = value ?? string.Empty; Invalidate(); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            try
            {
                Graphics g = e.Graphics;
                g.SmoothingMode = SmoothingMode.AntiAlias;
                // The path is one pixel smaller than the control so the border pen stays inside
                // the visible Region.
                using (GraphicsPath caminho = Estilo4X.Caminho(new Rectangle(0, 0, Width - 1, Height - 1), (Height - 1) / 2))
                using (Pen borda = new Pen(Tema4X.Borda))
                {
                    g.FillPath(Brushes.White, caminho);
                    g.DrawPath(borda, caminho);
                }
                g.SmoothingMode = SmoothingMode.None;
                int xFaixa = mEstilo.E(10), largura = mEstilo.E(36);
                int y = Height / 2 - mEstilo.E(3);
                // One vertical line per column, with position i/(largura - 1) running from 0 to 1;
                // with largura = 36, column 0 gets 0 and column 35 gets 35/35 = 1.0.
                for (int i = 0; i < largura; i++)
                    using (Pen pen = new Pen(VisualizadorPeca3D.CorDaEscala(i / (double)(largura - 1))))
                        g.DrawLine(pen, xFaixa + i, y, xFaixa + i, y + mEstilo.E(6));
                // The text starts E(6) after the strip and its width leaves E(30) on the right for
                // the icon, so EndEllipsis cuts long text before it reaches the icon.
                Rectangle area = new Rectangle(xFaixa + largura + mEstilo.E(6), 0, Width - xFaixa - largura - mEstilo.E(30), Height);
                TextRenderer.DrawText(g, mTexto, mEstilo.FontePequenaNegrito, area, Tema4X.Texto,
                    TextFormatFlags.NoPadding | TextFormatFlags.NoPrefix
                        | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
                g.DrawImage(mIconeVoltar, Width - mEstilo.E(22), (Height - mIconeVoltar.Height) / 2,
                    mIconeVoltar.Width, mIconeVoltar.Height);
            }
            catch (Exception erro)
            {
                LANLENOR.Class.ErroHelper.Registrar(erro, "ChipReguaCalor4X.OnPaint");
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            // Any left-button release raises Restaurar; other buttons are ignored.
            if (e.Button != MouseButtons.Left) return;
            EventHandler evento = Restaurar;
            if (evento != null)
                evento(this, EventArgs.Empty);
        }
    }
}
