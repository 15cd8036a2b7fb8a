/*
 * Lists product codes from classTablesCodigoProduto in a grid and lets the user add, change or
 * delete one, or pick one by double-click. The constructor loads every code at once, and each
 * keystroke in the search box reloads the grid with the trimmed text as the filter. A single click
 * copies the row's id and code into the edit boxes; CargarDatosCodigoProduto then copies those
 * boxes into the shared mcodigoProduto, which each toolbar action passes to the data class. A
 * successful action reloads the full list and clears the boxes. A double-click raises rowSelected
 * with the row's values and closes the form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using LANLENOR.Class;

namespace LANLENOR
{
    public partial class frmCodigoProduto : Form, LANLENOR.Class.IFormularioTraduzivel
    {
        /// <summary>
        /// Data access object kept for the form's lifetime; every load, add, change and delete goes
        /// through it.
        /// </summary>
        classTablesCodigoProduto mclassTablesCodigoProduto;
        /// <summary>
        /// The single record reused by every add, change and delete: it is overwritten from the
        /// edit boxes just before each call, so the boxes are its only source.
        /// </summary>
        GetSetManagement.CodigoProduto mcodigoProduto;
        /// <summary>
        /// Holds the records behind the grid rows, in the same order, so row i matches
        /// mcodigoProdutos[i] right after a load.
        /// </summary>
        List<GetSetManagement.CodigoProduto> mcodigoProdutos;

        /// <summary>
        /// Static, so a change applies to every instance; it is applied to the row template before
        /// each row is added.
        /// </summary>
        static public int ROW_HEIGTH = 20;

        /// <summary>
        /// When false, a double-click does nothing and the form stays open, so it can be used for
        /// browsing without picking.
        /// </summary>
        public bool ExecuteCellDoubleClick { get; set; } = true;


        /// <summary>
        /// Raised only from a double-click, before the form closes, so handlers run while the form
        /// still exists.
        /// </summary>
        public event ClientSelectedEventHandler rowSelected;

        #region CONFIGURACOES DO FORMULARIO - I
        public frmCodigoProduto()
        {
            InitializeComponent();

            // The grid's event handlers are attached after InitializeComponent, because the grid
            // does not exist before it.
            complexClass.aplicarCorSelecaoLinhaDataGrid(dgv_frmCliente_ListaCliente); // define a cor quando seleciona uma linha do data grid

            dgv_frmCliente_ListaCliente.CellDoubleClick += new DataGridViewCellEventHandler(dgv_frmCliente_ListaCliente_CellDoubleClick);

            mclassTablesCodigoProduto = new classTablesCodigoProduto();
            mcodigoProduto = new LANLENOR.GetSetManagement.CodigoProduto();
            mcodigoProdutos = new List<LANLENOR.GetSetManagement.CodigoProduto>();
            // Runs in the constructor with an empty filter, so the grid is filled before the
            // caller sets any property or shows the form.
            CargarCodigoProduto();
        }

        /// <summary>
        /// These three values are read only in the Load handler, so they must be set before the
        /// form is shown; later changes have no effect.
        /// </summary>
        public double ChildFormOpacity { get; set; }
        public bool PanelEditVisible { get; set; }
        public bool PanelToolStripVisible { get; set; }

        private void frmCodigoProduto_Load(object sender, EventArgs e)
        {
            // The default 0 leaves the designer values: opacity 0.95 and both panels with their
            // designer visibility. Only a positive value applies the two visibility flags as well.
            if (ChildFormOpacity > 0)
            {
                this.Opacity = ChildFormOpacity;
                pnlEdicaoCodigoProduto.Visible = PanelEditVisible;  // ocultar o pnl de edição do codigo produto
                pnl_toolStrip.Visible = PanelToolStripVisible;
            }
        }
        #endregion


        #region CLIENTE SELECIONADO - II
        private void dgv_frmCliente_ListaCliente_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {

            // Checked first, so no cell values are read and the event is not raised when picking
            // is turned off.
            if (ExecuteCellDoubleClick == false) return;

            // A header cell gives RowIndex -1; it is skipped so no row lookup happens.
            if (e.RowIndex >= 0)
            {
                // dgvCell_0 gets column 1, the code text, and dgvCell_1 gets column 0, the id;
                // handlers must read the fields in that order.
                string dgvCell_0 = dgv_frmCliente_ListaCliente.Rows[e.RowIndex].Cells[1].Value.ToString();
                string dgvCell_1 = dgv_frmCliente_ListaCliente.Rows[e.RowIndex].Cells[0].Value.ToString();
                OnClientSelected(new ClientSelectedEventArgs { dgvCell_0 = dgvCell_0, dgvCell_1 = dgvCell_1 });
                this.Close();
            }
        }

        protected virtual void OnClientSelected(ClientSelectedEventArgs e)
        {
            // The null-conditional call makes raising safe when no handler is attached.
            rowSelected?.Invoke(this, e);
        }

        public class ClientSelectedEventArgs : EventArgs
        {
            public string dgvCell_0 { get; set; }
            public string dgvCell_1 { get; set; }
        }

        public delegate void ClientSelectedEventHandler(object sender, ClientSelectedEventArgs e);
        #endregion

        #region CODIGO PRODUTO - IV

        private void CargarCodigoProduto( string filtro = "" )
        {
            // Rows are cleared before the query so results from an earlier filter never mix with
            // the new ones.
            dgv_frmCliente_ListaCliente.Rows.Clear();
            dgv_frmCliente_ListaCliente.Refresh();

            mcodigoProdutos.Clear();
            // The result replaces the list object, so the Clear above only empties the earlier
            // list.
            mcodigoProdutos = mclassTablesCodigoProduto.consultaCodigoProduto( filtro );

            for( int i = 0; i < mcodigoProdutos.Count(); i++ )
            {
                dgv_frmCliente_ListaCliente.RowTemplate.Height = ROW_HEIGTH;
                // Values are added in column order: the id goes to "Id" and the code to "Cliente",
                // the names the click handler reads.
                dgv_frmCliente_ListaCliente.Rows.Add(new object[] { mcodigoProdutos[i].cp_id_codigo_produto,
                                                                    mcodigoProdutos[i].cp_codigo_produto
                                                              });  
            }

        }


        /// <summary>
        /// Evento do TextBox "txtBuscarCodigoProduto" para ir carregando os dados enquanto digita.
        /// </summary>
        private void txtBuscarCodigoProduto_TextChangedComDebounce(object sender, EventArgs e)
        {
            CargarCodigoProduto(txtBuscarCodigoProduto.Text.Trim()); // carrega o texto para buscar o codigo produto
        }

        /// <summary>
        /// Evento para buscar o codigo produto que o usuario quer
        /// </summary>
        private void txtBuscarCodigoProduto_TextChanged(object sender, EventArgs e)
        {
            // Each keystroke queries again; the text is trimmed, so typing a space alone reloads
            // the same list as an empty box.
            CargarCodigoProduto(txtBuscarCodigoProduto.Text.Trim()); // carrega o texto para buscar o codigo produto
        }


        private void dgv_frmCliente_ListaCliente_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0)
            {
                DataGridViewRow row = dgv_frmCliente_ListaCliente.Rows[e.RowIndex];

                // Convert.ToString turns a null cell value into an empty string, so the boxes are
                // cleared and nothing throws.
                txtIdCodigoProduto.Text = Convert.ToString(row.Cells["Id"].Value);
                txtDescricaoCodigoProduto.Text = Convert.ToString(row.Cells["Cliente"].Value);

            }
        }

        private void tsbAdicinar_Click(object sender, EventArgs e)
        {

            // Button2 is the default, so pressing Enter answers No and nothing is added.
            if (MessageBox.Show(LANLENOR.Class.LanguageManager.T("mb_19dbfdaab8"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                CargarDatosCodigoProduto();
                    
                // Any result other than true keeps the boxes filled, so the user can retry.
                if( mclassTablesCodigoProduto.agregarCodigoProduto(mcodigoProduto) ) // adiciona um novo codigo produto
                {
                    // Reloads with no filter, so the grid shows all codes even if the search box
                    // still holds text.
                    CargarCodigoProduto();
                    LimpiarDatosCodigoProduto();
                }
                else
                {
                    MessageBox.Show(LANLENOR.Class.LanguageManager.T(""));
                }                             

            }              
                
       }


        /// <summary>
        /// Metodo para carregar os dados dos campos de edicao para as variaveis
        /// </summary>
        private void CargarDatosCodigoProduto()
        {

            // The id box is read-only and filled only from a grid click, so here it holds either a
            // grid id or nothing.
            if (txtIdCodigoProduto.Text.Trim() != "")
            {
                // For example, "12 " is trimmed and parsed to 12; an empty box gives 0 in the else
                // branch.
                mcodigoProduto.cp_id_codigo_produto = Int32.Parse(txtIdCodigoProduto.Text.Trim());
            }
            else
            {
                mcodigoProduto.cp_id_codigo_produto = 0;
            }

            mcodigoProduto.cp_codigo_produto = txtDescricaoCodigoProduto.Text.Trim();
        }

        private void LimpiarDatosCodigoProduto()
        {
            txtIdCodigoProduto.Text = "";
            txtDescricaoCodigoProduto.Text = "";
        }


        private void tsbSair_Click(object sender, EventArgs e)
        {
            Close();
        }
        

        private void tsbClearUpload_Click(object sender, EventArgs e)
        {
            txtIdCodigoProduto.Text = "";
            txtDescricaoCodigoProduto.Text = "";
        }

        private void tsbAlterar_Click(object sender, EventArgs e)
        {
            // The confirmation comes first; on No, validaDados is not called, so no validation
            // message appears.
            if (MessageBox.Show(LANLENOR.Class.LanguageManager.T("mb_6682612c56"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                return;
            // Stops when the code text is empty, before the record is built or sent.
            if(validaDados() == false)
                return;
            CargarDatosCodigoProduto();
            // Uses the id copied from the last clicked row, so a row must have been clicked after
            // the last load.
            if( mclassTablesCodigoProduto.alteraCodigoProduto(mcodigoProduto) )
            {
                CargarCodigoProduto();
                LimpiarDatosCodigoProduto();
            }
            else
            {
                MessageBox.Show(LANLENOR.Class.LanguageManager.T(""));
            }
        }

        private void tsbExcluir_Click(object sender, EventArgs e)
        {
            // Same order as the change action: confirm, validate, copy the boxes, then call the
            // data class.
            if (MessageBox.Show(LANLENOR.Class.LanguageManager.T(""), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                return;
            if(validaDados() == false)
                return;
            CargarDatosCodigoProduto();
            if( mclassTablesCodigoProduto.excluirCodigoProduto(mcodigoProduto) )
            {
                CargarCodigoProduto();
                LimpiarDatosCodigoProduto();
            }
            else
            {
                MessageBox.Show(LANLENOR.Class.LanguageManager.T(""));
            }
        }

        private bool validaDados()
        {
            // Only the code text is checked; an empty id box still passes and gives id 0 in
            // CargarDatosCodigoProduto.
            if( txtDescricaoCodigoProduto.Text.Trim() == "" )
            {
                MessageBox.Show(LANLENOR.Class.LanguageManager.T(""));
                return false;
            }
            
            return true;
        }

        #endregion


        // Idioma
        public void AplicarIdioma()
        {
            // Any exception from updating the texts is logged and ignored, so it cannot escape
            // from OnLoad and stop the form from opening.
            try
            {
                Idioma_AtualizarTextos();
            }
            catch (Exception erroLocal)
            {
                LANLENOR.Class.ErroHelper.Registrar(erroLocal, "frmCodigoProduto.AplicarIdioma");
            }
        }

        private void Idioma_AtualizarTextos()
        {
            // Every call uses a key built as form name, control name and property, so each key
            // matches its control.
            tsbSair.Text = LanguageManager.T("frmCodigoProduto_tsbSair_Text");
            tsbSalvarEnviar.Text = LanguageManager.T("frmCodigoProduto_tsbSalvarEnviar_Text");
            tsbGuardar.Text = LanguageManager.T("frmCodigoProduto_tsbGuardar_Text");
            tsbAdicinar.Text = LanguageManager.T("frmCodigoProduto_tsbAdicinar_Text");
            tsbAlterar.Text = LanguageManager.T("frmCodigoProduto_tsbAlterar_Text");
            tsbAlterar.ToolTipText = LanguageManager.T("frmCodigoProduto_tsbAlterar_ToolTipText");
            tsbExcluir.Text = LanguageManager.T("frmCodigoProduto_tsbExcluir_Text");
            tsbExcluir.ToolTipText = LanguageManager.T("frmCodigoProduto_tsbExcluir_ToolTipText");
            tsbSendUpload.Text = LanguageManager.T("frmCodigoProduto_tsbSendUpload_Text");
            tsbClearUpload.Text = LanguageManager.T("frmCodigoProduto_tsbClearUpload_Text");
            Id.HeaderText = LanguageManager.T("frmCodigoProduto_Id_HeaderText");
            Cliente.HeaderText = LanguageManager.T("frmCodigoProduto_Cliente_HeaderText");
            lblBuscarCodigoProduto.Text = LanguageManager.T("frmCodigoProduto_lblBuscarCodigoProduto_Text");
            lblDescricaoCodigoProduto.Text = LanguageManager.T("frmCodigoProduto_lblDescricaoCodigoProduto_Text");
            lblIdentificadorCodigoProduto.Text = LanguageManager.T("frmCodigoProduto_lblIdentificadorCodigoProduto_Text");
            this.Text = LanguageManager.T("frmCodigoProduto_Form_Text");
        }

        protected override void OnLoad(EventArgs e)
        {
            // base.OnLoad raises Load, so frmCodigoProduto_Load runs before the texts are
            // translated.
            base.OnLoad(e);
            AplicarIdioma();
        }

    }
}
