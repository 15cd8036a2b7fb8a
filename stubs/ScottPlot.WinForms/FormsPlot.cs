// Stand-in for ScottPlot.WinForms 5.1.59 (FormsPlotBase/FormsPlot), which is not served for .NET Framework
// here. The ScottPlot 5.1.59 core does the work: the control renders its Multiplot with SkiaSharp into a
// bitmap drawn in OnPaint, and hands mouse and keyboard input, in the plot's own units (pixels / DisplayScale),
// to the core's UserInputProcessor (pan, zoom, wheel, double-click autoscale...). No context menu.
using System;
using System.Drawing;
using System.Windows.Forms;
using ScottPlot.Interactivity;
using ScottPlot.Interactivity.UserActions;
using SkiaSharp;

namespace ScottPlot.WinForms
{
    public abstract class FormsPlotBase : UserControl, IPlotControl
    {
        private Plot mPlot;

        protected FormsPlotBase()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint
                | ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
            DisplayScale = DetectDisplayScale();
            Reset();
            UserInputProcessor = new UserInputProcessor(this);
        }

        public Plot Plot { get { return mPlot; } }
        public IMultiplot Multiplot { get; set; }
        public UserInputProcessor UserInputProcessor { get; private set; }
        /// <summary>
        /// Nothing sets this in the constructor, so ShowContextMenu does nothing until a caller
        /// assigns a menu. ScottPlot's FormsPlot installs its own right-click menu by default.
        /// </summary>
        public IPlotMenu Menu { get; set; }
        public GRContext GRContext { get { return null; } }
        public float DisplayScale { get; set; }

        public float DetectDisplayScale()
        {
            using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
                return g.DpiX / 96f;
        }

        public void Reset()
        {
            Reset(new Plot());
        }

        public void Reset(Plot plot)
        {
            mPlot = plot;
            Multiplot = new Multiplot(plot);
        }

        public void ShowContextMenu(Pixel position)
        {
            if (Menu != null) Menu.ShowContextMenu(position);
        }

        public void SetCursor(ScottPlot.Cursor cursor)
        {
            switch (cursor)
            {
                case ScottPlot.Cursor.Hand: Cursor = Cursors.Hand; break;
                case ScottPlot.Cursor.Cross: Cursor = Cursors.Cross; break;
                case ScottPlot.Cursor.SizeAll: Cursor = Cursors.SizeAll; break;
                case ScottPlot.Cursor.SizeNorthSouth: Cursor = Cursors.SizeNS; break;
                case ScottPlot.Cursor.SizeWestEast: Cursor = Cursors.SizeWE; break;
                case ScottPlot.Cursor.Wait: Cursor = Cursors.WaitCursor; break;
                case ScottPlot.Cursor.No: Cursor = Cursors.No; break;
                default: Cursor = Cursors.Default; break;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            int largura = Math.Max(1, ClientSize.Width), altura = Math.Max(1, ClientSize.Height);
            using (var imagem = new SKBitmap(new SKImageInfo(largura, altura, SKColorType.Bgra8888, SKAlphaType.Premul)))
            using (var tela = new SKCanvas(imagem))
            {
                Plot.ScaleFactor = DisplayScale;
                Multiplot.Render(tela, new PixelRect(0, largura, altura, 0));
                tela.Flush();
                using (var quadro = new Bitmap(largura, altura, imagem.RowBytes, System.Drawing.Imaging.PixelFormat.Format32bppPArgb, imagem.GetPixels()))
                    e.Graphics.DrawImageUnscaled(quadro, 0, 0);
            }
        }

        private Pixel Ponto(MouseEventArgs e)
        {
            return new Pixel(e.X / DisplayScale, e.Y / DisplayScale);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            Focus();
            Pixel p = Ponto(e);
            if (e.Button == MouseButtons.Left) UserInputProcessor.Process(new LeftMouseDown(p));
            else if (e.Button == MouseButtons.Right) UserInputProcessor.Process(new RightMouseDown(p));
            else if (e.Button == MouseButtons.Middle) UserInputProcessor.Process(new MiddleMouseDown(p));
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            Pixel p = Ponto(e);
            if (e.Button == MouseButtons.Left) UserInputProcessor.Process(new LeftMouseUp(p));
            else if (e.Button == MouseButtons.Right) UserInputProcessor.Process(new RightMouseUp(p));
            else if (e.Button == MouseButtons.Middle) UserInputProcessor.Process(new MiddleMouseUp(p));
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            UserInputProcessor.Process(new MouseMove(Ponto(e)));
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            Pixel p = Ponto(e);
            if (e.Delta > 0) UserInputProcessor.Process(new MouseWheelUp(p));
            else if (e.Delta < 0) UserInputProcessor.Process(new MouseWheelDown(p));
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            UserInputProcessor.Process(new KeyDown(Tecla(e.KeyCode)));
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
            UserInputProcessor.Process(new KeyUp(Tecla(e.KeyCode)));
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            UserInputProcessor.ProcessLostFocus();
        }

        private static Key Tecla(Keys tecla)
        {
            switch (tecla)
            {
                case Keys.ControlKey: case Keys.LControlKey: case Keys.RControlKey: return StandardKeys.Control;
                case Keys.ShiftKey: case Keys.LShiftKey: case Keys.RShiftKey: return StandardKeys.Shift;
                case Keys.Menu: case Keys.LMenu: case Keys.RMenu: return StandardKeys.Alt;
                case Keys.Up: return StandardKeys.Up;
                case Keys.Down: return StandardKeys.Down;
                case Keys.Left: return StandardKeys.Left;
                case Keys.Right: return StandardKeys.Right;
                default: return new Key(tecla.ToString());
            }
        }
    }

    public class FormsPlot : FormsPlotBase
    {
    }
}
