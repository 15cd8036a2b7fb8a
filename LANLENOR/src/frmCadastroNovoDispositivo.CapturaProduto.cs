/*
 * Lets the device registration form pick up a product chosen in another form's grid. It finds the
 * grid named "dgvDatos" inside the given form, and a double-click on a row copies that row's id,
 * code and revision cells into the three product text boxes. Every cell read goes through a helper
 * that turns any missing grid, column, row or null value into an empty string, and every error in
 * setup or in the handler is swallowed.
 */
using System;
using System.Windows.Forms;
using LANLENOR.Class;


namespace LANLENOR
{
    public partial class frmCadastroNovoDispositivo : Form, IFormularioTraduzivel, ICanalConfiguracaoDispositivo
    {

        // ── Helpers de leitura segura de DataGridView ────────────────────────
        private string LerCelulaSeguraDgv(DataGridView dgv, int rowIndex, string nomeColuna)
        {
            if (dgv == null) return "";
            if (string.IsNullOrEmpty(nomeColuna)) return "";
            // Out-of-range rows give an empty string; with 3 rows, index 3 returns "".
            if (rowIndex < 0 || rowIndex >= dgv.Rows.Count) return "";
            if (!dgv.Columns.Contains(nomeColuna)) return "";
            object v = dgv.Rows[rowIndex].Cells[nomeColuna].Value;
            return v == null ? "" : v.ToString();
        }

        private void ConfigurarCapturaProdutoSelecionado(frmProdutoOrdemCompra frm)
        {
            try
            {
                if (frm == null || frm.IsDisposed) return;
                // Passing true also searches nested containers, and only the first match is used.
                Control[] ctrls = frm.Controls.Find("dgvDatos", true);
                if (ctrls == null || ctrls.Length == 0) return;
                DataGridView dgv = ctrls[0] as DataGridView;
                if (dgv == null) return;

                // Each call attaches one more handler, and the lambda keeps reading the captured
                // grid.
                dgv.CellDoubleClick += (s, evArgs) =>
                {
                    try
                    {
                        // A double-click on the column header arrives with RowIndex -1 and is
                        // ignored here.
                        if (evArgs.RowIndex < 0) return;
                        if (dgv.Rows == null || evArgs.RowIndex >= dgv.Rows.Count) return;

                        string v_idProduto = LerCelulaSeguraDgv(dgv, evArgs.RowIndex, "id_produto_ordem_compra");
                        string v_codigoProduto = LerCelulaSeguraDgv(dgv, evArgs.RowIndex, "cp_codigo_produto_1");
                        string v_versaoProduto = LerCelulaSeguraDgv(dgv, evArgs.RowIndex, "arquivo_revisao");

                        if (txtIdProduto != null) txtIdProduto.Text = v_idProduto;
                        if (txtCodigoProduto != null) txtCodigoProduto.Text = v_codigoProduto;
                        if (txtVersionProducto != null) txtVersionProducto.Text = v_versaoProduto;
                    }
                    catch (Exception) { }
                };
            }
            catch (Exception) { }
        }

        protected override void Dispose(bool disposing)
        {
            // Dispose(false) skips this block and goes straight to the base call.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
