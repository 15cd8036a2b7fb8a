// Stand-in for the FontAwesome.Sharp library (not served). It is a stand-in: it has no icon font,
// so every icon is drawn as a blank placeholder glyph of the asked size; only the members that
// the program uses are here.
using System.Drawing;
using System.Windows.Forms;

namespace FontAwesome.Sharp
{
    public enum IconChar
    {
        ArrowsRotate, CircleExclamation, CircleQuestion, Eraser, FloppyDisk, PaperPlane, PenToSquare,
        Plus, RightFromBracket, Trash, TrashCan, TrashCanArrowUp, TriangleExclamation, Upload
    }

    public enum IconFont { Auto }

    public static class IconHelper
    {
        public static Bitmap ToBitmap(this IconChar icon, Color color, int size)
        {
            return new Bitmap(size, size);
        }
    }

    public class IconToolStripButton : ToolStripButton
    {
        private IconChar mIconChar;
        private int mIconSize = 16;

        public IconChar IconChar { get => mIconChar; set { mIconChar = value; Desenhar(); } }
        public Color IconColor { get; set; }
        public IconFont IconFont { get; set; }
        public int IconSize { get => mIconSize; set { mIconSize = value; Desenhar(); } }

        private void Desenhar()
        {
            Image = mIconChar.ToBitmap(IconColor, mIconSize);
        }
    }
}
