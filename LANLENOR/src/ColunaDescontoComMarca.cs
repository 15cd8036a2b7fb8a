using System;
using System.Drawing;
using System.Windows.Forms;

namespace LANLENOR
{
    /// <summary>
    /// DataGridViewColumn para la columna DESCONTO.
    /// CellTemplate usa CelulaDescontoComMarca (TextBoxCell + Clone con estado + Paint marca).
    /// </summary>
    internal class ColunaDescontoComMarca : DataGridViewTextBoxColumn
    {
        public ColunaDescontoComMarca()
        {
            CellTemplate = new CelulaDescontoComMarca();
        }

        // La célula dispara este evento al togglear la marca.
        public event EventHandler MarcaAlterada;

        internal void NotificarMarcaAlterada()
        {
            MarcaAlterada?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// TextBoxCell con estado de marca propio por celda.
    /// La marca se persiste a través de Clone() (cada fila tiene su propia instancia).
    /// </summary>
    internal class CelulaDescontoComMarca : DataGridViewTextBoxCell
    {
        private const int LarguraAreaMarca = 20;
        private static readonly Size TamanhoGlifo = new Size(13, 13);

        public bool Marcado { get; set; }

        public override object Clone()
        {
            // Clone() conserva Marcado.
            CelulaDescontoComMarca copia = (CelulaDescontoComMarca)base.Clone();
            copia.Marcado = this.Marcado;
            return copia;
        }

        private static Rectangle ObterRetanguloDoGlifo(Rectangle limitesDaCelula)
        {
            // Glifo occpa siempre LarguraAreaMarca + alto completo de la célula.
            // Centrado horizontal y vertical dentro de ese área.
            int left = limitesDaCelula.X + (LarguraAreaMarca - TamanhoGlifo.Width) / 2;
            int top = limitesDaCelula.Y + (limitesDaCelula.Height - TamanhoGlifo.Height) / 2;
            return new Rectangle(left, top, TamanhoGlifo.Width, TamanhoGlifo.Height);
        }

        private static Rectangle ReservarFaixaDaMarca(Rectangle limites)
        {
            // Empuja el cell content para que NO se pinte debajo del área del glifo.
            // El base.Paint pinta aquí el texto sin interferir con la marca.
            if (limites.Width <= LarguraAreaMarca)
                return limites;
            limites.X += LarguraAreaMarca;
            limites.Width -= LarguraAreaMarca;
            return limites;
        }

        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds,
            int rowIndex, DataGridViewElementStates cellState, object value, object formattedValue,
            string errorText, DataGridViewCellStyle cellStyle,
            DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            // Separamos el pintado: primero el base pinta todo menos el contenido,
            // luego el glifo y al final el contenido en la faixa restante.
            DataGridViewPaintParts partesDelFondo = paintParts & ~DataGridViewPaintParts.ContentForeground;
            if (partesDelFondo != DataGridViewPaintParts.None)
            {
                base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue,
                    errorText, cellStyle, advancedBorderStyle, partesDelFondo);
            }

            // Primer dibujo de la marca: el glifo se pinta ANTES del contenido para que
            // el texto de la célula (si existe) aparezca por encima.
            DesenharMarca(graphics, cellBounds, cellState);

            // Segundo dibujo: cell content con rectángulo "corrido" para no solaparse con el glifo.
            DataGridViewPaintParts partesDelContenido = paintParts & DataGridViewPaintParts.ContentForeground;
            if (partesDelContenido != DataGridViewPaintParts.None)
            {
                base.Paint(graphics, clipBounds, ReservarFaixaDaMarca(cellBounds), rowIndex, cellState,
                    value, formattedValue, errorText, cellStyle, advancedBorderStyle, partesDelContenido);
            }
        }

        private void DesenharMarca(Graphics graphics, Rectangle cellBounds, DataGridViewElementStates cellState)
        {
            if (cellBounds.Width <= LarguraAreaMarca || cellBounds.Height <= 0)
                return;

            bool deshabilitado = (cellState & DataGridViewElementStates.ReadOnly) != 0;
            System.Windows.Forms.VisualStyles.CheckBoxState estadoVisual;
            if (Marcado)
                estadoVisual = deshabilitado
                    ? System.Windows.Forms.VisualStyles.CheckBoxState.CheckedDisabled
                    : System.Windows.Forms.VisualStyles.CheckBoxState.CheckedNormal;
            else
                estadoVisual = deshabilitado
                    ? System.Windows.Forms.VisualStyles.CheckBoxState.UncheckedDisabled
                    : System.Windows.Forms.VisualStyles.CheckBoxState.UncheckedNormal;

            var origen = ObterRetanguloDoGlifo(cellBounds).Location;
            CheckBoxRenderer.DrawCheckBox(graphics, origen, estadoVisual);
        }

        protected override void OnMouseClick(DataGridViewCellMouseEventArgs e)
        {
            // Click en la franja izquierda = toggle; el resto delega al comportamiento base
            // (seleccionar celda, iniciar edicion manual si ReadOnly=false).
            if ((Control.ModifierKeys & (Keys.Shift | Keys.Control)) == 0 &&
                e.Button == MouseButtons.Left &&
                e.X >= 0 && e.X < LarguraAreaMarca)
            {
                Marcado = !Marcado;

                // Repintar esta celda y propagar notificación a través de la columna.
                if (DataGridView != null && this.RowIndex >= 0)
                {
                    DataGridView.InvalidateCell(this.ColumnIndex, this.RowIndex);
                }

                var columnaPropietaria = this.OwningColumn as ColunaDescontoComMarca;
                columnaPropietaria?.NotificarMarcaAlterada();
                return;
            }

            base.OnMouseClick(e);
        }

        public override void PositionEditingControl(bool setLocation, bool setSize,
            Rectangle cellBounds, Rectangle cellClip, DataGridViewCellStyle cellStyle,
            bool singleVerticalBorderAdded, bool singleHorizontalBorderAdded,
            bool isFirstDisplayedColumn, bool isFirstDisplayedRow)
        {
            // El editor de texto (cuando ReadOnly=false y el usuario tipea) no debe pintar
            // sobre la faixa reservada del glifo ni crecer desde ese punto.
            base.PositionEditingControl(setLocation, setSize,
                ReservarFaixaDaMarca(cellBounds), ReservarFaixaDaMarca(cellClip),
                cellStyle, singleVerticalBorderAdded, singleHorizontalBorderAdded,
                isFirstDisplayedColumn, isFirstDisplayedRow);
        }
    }
}
