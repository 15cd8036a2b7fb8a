using System.Windows.Forms;

namespace LANLENOR.Class
{
    // Painel desenhado por conta própria e fora do ajuste de fonte ('keep-font').
    internal sealed class PainelEstilo4X : Panel
    {
        public PainelEstilo4X()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            // The tag keeps the form's font scaling from changing this panel, so its sizes stay
            // under the owner's control.
            Tag = "keep-font";
        }
    }
}
