/*
 * Draws a draggable legend box with a title, a grip of dots, a minimize icon, a horizontal color
 * bar from VisualizadorPeca3D.CorDaEscala and five labels below it. The mouse handlers work around
 * mArrastando: a left press outside AreaMinimizar starts a drag in screen coordinates, moves call
 * MoverPara to keep the box inside the parent, and the release ends the drag and raises Movida; a
 * left press and release on AreaMinimizar raises Minimizar instead. OnSizeChanged keeps the window
 * Region matched to the size.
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
    /// Régua de calor do gráfico: faixa de cor 0-100% que serve de legenda da escala de cor.
    /// Pode ser arrastada dentro do controle pai e minimizada.
    /// </summary>
    internal sealed class ReguaCalor4X : Control
    {
        private const int LARGURA = 372;
        private const int ALTURA = 58;
        /// <summary>
        /// Width of the left strip holding the grip dots; the title and color bar start after it,
        /// and it is also the height of AreaMinimizar.
        /// </summary>
        private const int ALCA = 22;
        private readonly Estilo4X mEstilo;
        private readonly Image mIconeMinimizar;
        private bool mArrastando;
        /// <summary>
        /// Screen position of the cursor and control Location captured at the start of a drag; each
        /// move adds the cursor's screen offset to mInicioLocal.
        /// </summary>
        private Point mInicioMouse;
        private Point mInicioLocal;

        public event EventHandler Movida;
        public event EventHandler Minimizar;

        private string mTitulo = string.Empty;
        private string[] mMarcas = { "0%", "25%", "50%", "75%", "100%" };

        public ReguaCalor4X(Estilo4X estilo)
        {
            mEstilo = estilo;
            mIconeMinimizar = estilo.Icone("minimizar", 16, Tema4X.Texto2, Tema4X.Fundo);
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw
                | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            SetStyle(ControlStyles.Selectable, false);
            Tag = "keep-font";
            BackColor = Tema4X.Fundo;
            Size = new Size(estilo.E(LARGURA), estilo.E(ALTURA));
            Cursor = Cursors.SizeAll;
            AtualizarRegiao();
        }

        /// <summary>Título da faixa.</summary>
        public string Titulo
        {
            get { return mTitulo; }
            set
            {
                string entrada = value ?? string.Empty;
                // Repaints only when the title actually changes.
                if (mTitulo != entrada)
                {
                    mTitulo = entrada;
                    Invalidate();
                }
            }
        }

        /// <summary>Cinco rótulos do eixo: 0%, 25%, 50%, 75% e 100%.</summary>
        public string[] Marcas
        {
            get { return mMarcas; }
            set
            {
                // A null array or one without exactly five entries is ignored and the previous
                // labels stay, because OnPaint reads indexes 0 to 4; the given array itself is
                // kept, not a copy.
                if (value != null && value.Length == 5)
                {
                    mMarcas = value;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Top-right hit box of the minimize icon, shared by OnPaint for centering the icon and by
        /// the mouse handlers for hit tests.
        /// </summary>
        internal Rectangle AreaMinimizar
        {
            get { return new Rectangle(Width - E(28), E(4), E(24), E(ALCA)); }
        }

        private int E(int px)
        {
            return mEstilo.E(px);
        }

        private void AtualizarRegiao()
        {
            using (GraphicsPath caminho = Estilo4X.Caminho(new Rectangle(0, 0, Width, Height), E(8)))
                Region = new Region(caminho);
        }

        /// <summary>
        /// Rebuilds the Region on every resize so the clipped shape always matches the current
        /// size.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            AtualizarRegiao();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            try
            {
                Graphics g = e.Graphics;
                g.SmoothingMode = SmoothingMode.AntiAlias;
                using (GraphicsPath caminho = Estilo4X.Caminho(new Rectangle(0, 0, Width - 1, Height - 1), E(8)))
                using (Pen borda = new Pen(mArrastando ? Tema4X.Acento : Tema4X.Borda))
                {
                    g.FillPath(Brushes.White, caminho);
                    g.DrawPath(borda, caminho);
                }
                // Three rows by two columns of small dots inside the left strip mark where to grab
                // the box.
                for (int l = 0; l < 3; l++)
                    for (int c = 0; c < 2; c++)
                        Estilo4X.Ponto(g, E(9) + c * E(5), E(21) + l * E(6), E(3), Tema4X.Texto3);
                g.SmoothingMode = SmoothingMode.None;

                // The title width leaves E(32) on the right for the minimize icon, so long titles
                // end in an ellipsis before it.
                Rectangle areaTexto = new Rectangle(E(ALCA), E(5), Width - E(ALCA) - E(32), E(18));
                TextRenderer.DrawText(g, mTitulo, mEstilo.FontePequenaNegrito, areaTexto, Tema4X.Texto,
                    TextFormatFlags.NoPadding | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine
                        | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);

                Rectangle area = AreaMinimizar;
                g.DrawImage(mIconeMinimizar, area.Left + (area.Width - mIconeMinimizar.Width) / 2,
                    area.Top + (area.Height - mIconeMinimizar.Height) / 2, mIconeMinimizar.Width, mIconeMinimizar.Height);

                int xInicio = E(ALCA);
                int xFim = Width - E(12);
                int yBarra = E(27);
                int alturaBarra = E(8);
                for (int x = xInicio; x < xFim; x++)
                {
                    // Each column gets (x - xInicio)/(xFim - xInicio - 1), clamped to 0..1; with
                    // xInicio 22 and xFim 360, x = 22 gives 0 and x = 359 gives 337/337 = 1.
                    // Math.Max(1, ...) avoids dividing by zero when the bar is one pixel or less
                    // wide.
                    double posicao = Math.Max(0, Math.Min(1.0, (x - xInicio) / (double)Math.Max(1, xFim - xInicio - 1)));
                    using (Pen pen = new Pen(VisualizadorPeca3D.CorDaEscala(posicao)))
                        g.DrawLine(pen, x, yBarra, x, yBarra + alturaBarra);
                }

                for (int i = 0; i < 5; i++)
                {
                    // Multiplying before dividing keeps integer precision; with a 338-pixel bar, i
                    // = 1 gives 338/4 = 84 and i = 2 gives 169 pixels past xInicio.
                    int xMarca = xInicio + (xFim - xInicio) * i / 4;
                    TextFormatFlags alinhamento = i == 0 ? TextFormatFlags.Left
                        : (i == 4 ? TextFormatFlags.Right : TextFormatFlags.HorizontalCenter);
                    int larguraMarca = E(80);
                    // The first label starts at its mark and the last ends at its mark, while the
                    // middle ones are centered, so the end labels stay within the bar's width.
                    Rectangle area2 = i == 4
                        ? new Rectangle(xMarca - larguraMarca, yBarra + alturaBarra + E(2), larguraMarca, E(16))
                        : (i == 0
                            ? new Rectangle(xMarca, yBarra + alturaBarra + E(2), larguraMarca, E(16))
                            : new Rectangle(xMarca - larguraMarca / 2, yBarra + alturaBarra + E(2), larguraMarca, E(16)));
                    TextRenderer.DrawText(g, mMarcas[i], mEstilo.FontePequena, area2, Tema4X.Texto2,
                        TextFormatFlags.NoPadding | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine
                            | TextFormatFlags.VerticalCenter | alinhamento);
                }
            }
            catch (Exception erro)
            {
                LANLENOR.Class.ErroHelper.Registrar(erro, "ReguaCalor4X.OnPaint");
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // Ignores other buttons, presses on the minimize icon so the release can raise
            // Minimizar, and the no-parent case because MoverPara needs Parent to clamp.
            if (e.Button != MouseButtons.Left || AreaMinimizar.Contains(e.Location) || Parent == null)
                return;
            mArrastando = true;
            // Screen coordinates are used because the control moves during the drag, which would
            // shift e.Location with it; the screen offset stays steady.
            mInicioMouse = Cursor.Position;
            mInicioLocal = Location;
            // Capture keeps move and release events coming even when the cursor leaves the box
            // faster than it follows.
            Capture = true;
            Invalidate();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (!mArrastando)
            {
                // When not dragging, only the cursor shape is updated, and only when it differs,
                // so the hand appears over the icon and the move cursor elsewhere.
                Cursor cursor = AreaMinimizar.Contains(e.Location) ? Cursors.Hand : Cursors.SizeAll;
                if (Cursor != cursor)
                    Cursor = cursor;
                return;
            }
            Point atual = Cursor.Position;
            MoverPara(new Point(
                mInicioLocal.X + atual.X - mInicioMouse.X,
                mInicioLocal.Y + atual.Y - mInicioMouse.Y));
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            // A finished drag raises Movida and returns, so releasing over the icon after a drag
            // never also raises Minimizar.
            if (mArrastando)
            {
                mArrastando = false;
                Capture = false;
                Invalidate();
                EventHandler evento = Movida;
                if (evento != null)
                    evento(this, EventArgs.Empty);
                return;
            }
            // Reached only when no drag started, as with a left press on AreaMinimizar, which
            // OnMouseDown skips.
            if (e.Button == MouseButtons.Left && AreaMinimizar.Contains(e.Location))
            {
                EventHandler evento = Minimizar;
                if (evento != null)
                    evento(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Clamps the requested point so the box stays E(6) inside the parent's client area; with
        /// parent width 800, Width 372 and margem 6, x = 500 becomes 422 and x = -10 becomes 6. If
        /// the parent is narrower than the box plus both margins, Math.Max wins and the box sits at
        /// margem. It raises no event itself.
        /// </summary>
        internal void MoverPara(Point local)
        {
            if (Parent == null)
                return;
            int margem = E(6);
            int x = Math.Max(margem, Math.Min(local.X, Parent.ClientSize.Width - Width - margem));
            int y = Math.Max(margem, Math.Min(local.Y, Parent.ClientSize.Height - Height - margem));
            // Location is set only when it changes, to skip needless moves and repaints during
            // small mouse movements.
            if (x != Left || y != Top)
                Location = new Point(x, y);
        }
    }
}
