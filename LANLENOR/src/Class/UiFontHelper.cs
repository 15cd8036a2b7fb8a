/*
 * Keeps the forms of the calling UI thread on the system message-box font by polling. Initialize
 * starts a 300 ms Windows Forms timer once, and each tick walks the forms that FormsAbertosHelper
 * returns, recursing through child controls. Family and size are replaced while each control's own
 * style, such as bold, is kept. Tool strip items and grid cell styles are not child controls, so
 * they get their own passes. A font that already matches within 0.1 point is left alone, so
 * repeated ticks do not keep creating fonts.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace LANLENOR.Class
{
    /// <summary>
    /// Aplica a fonte padrão do sistema aos controles dos forms abertos e dispensa a
    /// alteração manual em cada form que venha a ser implementado depois.
    /// </summary>
    internal static class UiFontHelper
    {
        /// <summary>
        /// Read once when the type is initialized, so a later change of the system font is not
        /// picked up.
        /// </summary>
        private static readonly Font BaseFont = SystemFonts.MessageBoxFont;
        private static Timer _timer;

        /// <summary>
        /// Must run on the UI thread that owns the forms, because this timer raises Tick on that
        /// thread's message loop. Later calls return at once.
        /// </summary>
        public static void Initialize()
        {
            if (_timer != null)
                return;

            _timer = new Timer();
            _timer.Interval = 300;
            _timer.Tick += delegate { ApplyToOpenForms(); };
            _timer.Start();
        }

        private static void ApplyToOpenForms()
        {
            foreach (Form form in FormsAbertosHelper.ObterFormsDaThreadAtual())
                ApplyToControl(form);
        }

        private static void ApplyToControl(Control control)
        {
            if (control == null || control.IsDisposed)
                return;

            ApplyFont(control);

            // These calls run even when ApplyFont skipped the control because of its tag, since
            // they are made independently of that check.
            if (control is ToolStrip toolStrip)
                ApplyToToolStrip(toolStrip);

            if (control is DataGridView dataGridView)
                ApplyToDataGridView(dataGridView);

            // Children are always visited, so a keep-font tag protects only the control that
            // carries it.
            foreach (Control child in control.Controls)
                ApplyToControl(child);
        }

        private static void ApplyFont(Control control)
        {
            // Tag must be a string containing keep-font, for example "grid keep-font"; tags of any
            // other type are ignored.
            if (control.Tag is string tag && tag.Contains("keep-font"))
                return;

            var currentFont = control.Font ?? BaseFont;
            // Example with a 9 pt base of the same family: an 8.25 pt label is replaced with 9 pt,
            // while 9.05 pt differs by 0.05 and is left as is.
            if (currentFont.FontFamily.Name == BaseFont.FontFamily.Name &&
                Math.Abs(currentFont.Size - BaseFont.Size) < 0.1f)
                return;

            control.Font = new Font(BaseFont.FontFamily, BaseFont.Size, currentFont.Style, GraphicsUnit.Point);
        }

        /// <summary>
        /// Same test as in ApplyFont, except that null counts as not applied, because cell-style
        /// fonts are null when unset.
        /// </summary>
        private static bool FonteJaAplicada(Font fonteAtual)
        {
            return fonteAtual != null &&
                   fonteAtual.FontFamily.Name == BaseFont.FontFamily.Name &&
                   Math.Abs(fonteAtual.Size - BaseFont.Size) < 0.1f;
        }

        private static void ApplyToToolStrip(ToolStrip toolStrip)
        {
            var currentFont = toolStrip.Font ?? BaseFont;
            // ApplyFont has usually set this already, so this mainly takes effect when a keep-font
            // tag made ApplyFont skip the tool strip.
            if (!FonteJaAplicada(toolStrip.Font))
                toolStrip.Font = new Font(BaseFont.FontFamily, BaseFont.Size, currentFont.Style, GraphicsUnit.Point);

            foreach (ToolStripItem item in toolStrip.Items)
                ApplyToToolStripItem(item);
        }

        private static void ApplyToToolStripItem(ToolStripItem item)
        {
            if (item == null)
                return;

            var currentFont = item.Font ?? BaseFont;
            if (!FonteJaAplicada(item.Font))
                item.Font = new Font(BaseFont.FontFamily, BaseFont.Size, currentFont.Style, GraphicsUnit.Point);

            // Only drop-down items have sub-items, and the recursion reaches menus nested to any
            // depth.
            if (!(item is ToolStripDropDownItem dropDownItem))
                return;

            foreach (ToolStripItem subItem in dropDownItem.DropDownItems)
                ApplyToToolStripItem(subItem);
        }

        private static void ApplyToDataGridView(DataGridView dataGridView)
        {
            // A null style font means the grid inherits it; it is replaced with an explicit base
            // font carrying the cell's style.
            var cellFont = dataGridView.DefaultCellStyle.Font ?? BaseFont;
            if (!FonteJaAplicada(dataGridView.DefaultCellStyle.Font))
            {
                dataGridView.DefaultCellStyle.Font =
                    new Font(BaseFont.FontFamily, BaseFont.Size, cellFont.Style, GraphicsUnit.Point);
            }

            var headerFont = dataGridView.ColumnHeadersDefaultCellStyle.Font ?? BaseFont;
            if (!FonteJaAplicada(dataGridView.ColumnHeadersDefaultCellStyle.Font))
            {
                dataGridView.ColumnHeadersDefaultCellStyle.Font =
                    new Font(BaseFont.FontFamily, BaseFont.Size, headerFont.Style, GraphicsUnit.Point);
            }

            var rowHeaderFont = dataGridView.RowHeadersDefaultCellStyle.Font ?? BaseFont;
            if (!FonteJaAplicada(dataGridView.RowHeadersDefaultCellStyle.Font))
            {
                dataGridView.RowHeadersDefaultCellStyle.Font =
                    new Font(BaseFont.FontFamily, BaseFont.Size, rowHeaderFont.Style, GraphicsUnit.Point);
            }
        }
    }
}
