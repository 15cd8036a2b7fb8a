/*
 * Shows a floating panel with two text lines and a color dot near the mouse. A caller passes the
 * content and the cursor position to Mostrar, which sizes the control to fit the text, places it
 * beside the cursor inside the parent, shows it and brings it to the front. WndProc answers hit
 * tests as transparent so mouse input reaches the control underneath, and OnPaint draws from the
 * fields Mostrar last set.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using LANLENOR.Class;

namespace LANLENOR.Visual.graficoSonda
{
    /// <summary>
    /// Painel flutuante de informação do ponto sob o mouse nos gráficos do ensaio.
    /// Mostra duas linhas de texto ao lado da cor do ponto; é transparente ao mouse
    /// (os eventos caem no gráfico).
    /// </summary>
    internal sealed class EtiquetaPonto4X : Control
    {
        /// <summary>
        /// Win32 hit-test message and the answer that makes Windows pass the mouse to the window
        /// below.
        /// </summary>
        private const int WM_NCHITTEST = 0x84;
        private const int HTTRANSPARENT = -1;
        private readonly Estilo4X mEstilo;
        private string mLinha1 = string.Empty;
        private string mLinha2 = string.Empty;
        private Color mCor = Color.Gray;

        public EtiquetaPonto4X(Estilo4X estilo)
        {
            mEstilo = estilo;
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw
                | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            SetStyle(ControlStyles.Selectable, false);
            Tag = "keep-font";
            BackColor = Tema4X.Fundo;
            Visible = false;
        }

        public string Linha1 { get { return mLinha1; } }
        public string Linha2 { get { return mLinha2; } }

        /// <summary>Mostra a etiqueta perto do cursor e regenera o recorte.</summary>
        public void Mostrar(string linha1, string linha2, Color cor, Point mouse)
        {
            mLinha1 = linha1 ?? string.Empty;
            mLinha2 = linha2 ?? string.Empty;
            mCor = cor;
            // The first line is measured with the bold font it is painted in, the second with the
            // regular font, so the width fits whichever line is longer plus E(40) for the dot and
            // padding.
            Size medidaTexto = TextRenderer.MeasureText(mLinha1, mEstilo.FontePequenaNegrito);
            Size medidaLegenda = TextRenderer.MeasureText(mLinha2, mEstilo.FontePequena);
            Size novo = new Size(Math.Max(medidaTexto.Width, medidaLegenda.Width) + mEstilo.E(40),
                mEstilo.E(44));
            // Region is rebuilt only when the size changes, so repeated calls with text of the
            // same width do not allocate a new Region each time.
            if (Size != novo)
            {
                Size = novo;
                using (GraphicsPath caminho = Estilo4X.Caminho(new Rectangle(0, 0, Width, Height), mEstilo.E(8)))
                    Region = new Region(caminho);
            }
            // The mouse point is compared with Parent.ClientSize, so it must be in the parent's
            // client coordinates; with no parent the control keeps its last Location.
            if (Parent != null)
            {
                int folga = mEstilo.E(18);
                int margem = mEstilo.E(4);
                int x = mouse.X + folga;
                int y = mouse.Y + folga;
                // Flips the panel to the left or above the cursor when it would pass the right or
                // bottom margin; for example with folga 18, margem 4, mouse X 500, Width 150 and
                // parent width 600, 518 + 150 > 596 so x becomes 500 - 18 - 150 = 332.
                if (x + Width > Parent.ClientSize.Width - margem)
                    x = mouse.X - folga - Width;
                if (y + Height > Parent.ClientSize.Height - margem)
                    y = mouse.Y - folga - Height;
                // After flipping, Math.Max keeps the panel at least margem from the left and top
                // edges, even if that leaves it under the cursor in a small parent.
                Location = new Point(Math.Max(margem, x), Math.Max(margem, y));
            }
            // Repaint always, since the text or color can change while the size stays the same.
            Invalidate();
            if (!Visible)
                Visible = true;
            // Puts the panel above sibling controls such as the chart it describes.
            BringToFront();
        }

        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_NCHITTEST)
            {
                // Returning HTTRANSPARENT makes the panel invisible to the mouse, so hovering over
                // it does not steal move events from the chart and cause flicker.
                m.Result = (IntPtr)HTTRANSPARENT;
                return;
            }
            base.WndProc(ref m);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            try
            {
                Graphics g = e.Graphics;
                g.SmoothingMode = SmoothingMode.AntiAlias;
                using (GraphicsPath caminho = Estilo4X.Caminho(new Rectangle(0, 0, Width - 1, Height - 1), mEstilo.E(8)))
                using (Pen borda = new Pen(Tema4X.Borda))
                {
                    g.FillPath(Brushes.White, caminho);
                    g.DrawPath(borda, caminho);
                }
                // Color dot on the left; the two text rectangles start at E(28) so they sit to its
                // right.
                Estilo4X.Ponto(g, mEstilo.E(17), mEstilo.E(15), mEstilo.E(10), mCor);
                g.SmoothingMode = SmoothingMode.None;
                TextRenderer.DrawText(g, mLinha1, mEstilo.FontePequenaNegrito,
                    new Rectangle(mEstilo.E(28), mEstilo.E(4), Width - mEstilo.E(32), mEstilo.E(20)),
                    Tema4X.Texto, TextFormatFlags.NoPadding | TextFormatFlags.NoPrefix
                        | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter);
                // The second line is drawn in the regular font and Texto2 color, just below the
                // bold first line.
                TextRenderer.DrawText(g, mLinha2, mEstilo.FontePequena,
                    new Rectangle(mEstilo.E(28), mEstilo.E(22), Width - mEstilo.E(32), mEstilo.E(18)),
                    Tema4X.Texto2, TextFormatFlags.NoPadding | TextFormatFlags.NoPrefix
                        | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter);
            }
            catch (Exception erro)
            {
                LANLENOR.Class.ErroHelper.Registrar(erro, "EtiquetaPonto4X.OnPaint");
            }
        }
    }
}
