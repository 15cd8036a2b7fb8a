/*
 * Shows one access group's permission rows in a grid, one row per access point with check boxes
 * for access, read-only, add, alter, delete and permanent delete, and saves them through
 * classTblNivelAcesso. Load puts group "1" in the text boxes and calls cargar, which queries the
 * rows and fills the grid. If the query returns nothing, cargar fills the grid from two fixed
 * lists with every flag at zero, so the add button can save a first set. Any change to
 * txtIdGrupoAcesso.Text reloads the grid, and several handlers rely on that. The form can also
 * serve as a picker: double-clicking a row raises rowSelected and closes the form.
 */
using LANLENOR.Class;
using LANLENOR.GetSetManagement;
using LANLENOR.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace LANLENOR
{
    public partial class frmNivelAcesso : Form, IFormularioTraduzivel
    {

        #region Idioma - Método centralizado

        /// <summary>
        /// Entry point for translation. Any exception raised while setting the texts is logged with
        /// ErroHelper under "frmNivelAcesso.AplicarIdioma" and is not rethrown, so a missing key or
        /// control never stops the form from opening.
        /// </summary>
        public void AplicarIdioma()
        {
            try { Idioma_AtualizarTextos(); }
            catch (Exception ex) { ErroHelper.Registrar(ex, nameof(frmNivelAcesso) + "." + nameof(AplicarIdioma)); }
        }

        /// <summary>
        /// Each key follows the pattern "frmNivelAcesso_&lt;control&gt;_&lt;property&gt;". The
        /// idRole and idGrupoAcesso column headers get no text here, so they keep their resource
        /// values.
        /// </summary>
        private void Idioma_AtualizarTextos()
        {
            tsbSair.Text = LanguageManager.T("frmNivelAcesso_tsbSair_Text");
            tsbSalvarEnviar.Text = LanguageManager.T("frmNivelAcesso_tsbSalvarEnviar_Text");
            tsbGuardar.Text = LanguageManager.T("frmNivelAcesso_tsbGuardar_Text");
            tsbAdicinar.Text = LanguageManager.T("frmNivelAcesso_tsbAdicinar_Text");
            tsbAlterar.Text = LanguageManager.T("frmNivelAcesso_tsbAlterar_Text");
            tsbAlterar.ToolTipText = LanguageManager.T("frmNivelAcesso_tsbAlterar_ToolTipText");
            tsbExcluir.Text = LanguageManager.T("frmNivelAcesso_tsbExcluir_Text");
            tsbExcluir.ToolTipText = LanguageManager.T("frmNivelAcesso_tsbExcluir_ToolTipText");
            tsbSendUpload.Text = LanguageManager.T("frmNivelAcesso_tsbSendUpload_Text");
            tsbClearUpload.Text = LanguageManager.T("frmNivelAcesso_tsbClearUpload_Text");
            grupoAcesso.HeaderText = LanguageManager.T("frmNivelAcesso_grupoAcesso_HeaderText");
            descripcionPontoAcesso.HeaderText = LanguageManager.T("frmNivelAcesso_descripcionPontoAcesso_HeaderText");
            tipo.HeaderText = LanguageManager.T("frmNivelAcesso_tipo_HeaderText");
            acessar.HeaderText = LanguageManager.T("frmNivelAcesso_acessar_HeaderText");
            leitura.HeaderText = LanguageManager.T("frmNivelAcesso_leitura_HeaderText");
            agregarGrupoAcesso.HeaderText = LanguageManager.T("frmNivelAcesso_agregarGrupoAcesso_HeaderText");
            alterarGrupoAcesso.HeaderText = LanguageManager.T("frmNivelAcesso_alterarGrupoAcesso_HeaderText");
            excluirGrupoAcesso.HeaderText = LanguageManager.T("frmNivelAcesso_excluirGrupoAcesso_HeaderText");
            excluirPermGrupoAcesso.HeaderText = LanguageManager.T("frmNivelAcesso_excluirPermGrupoAcesso_HeaderText");
            lbl_buscar.Text = LanguageManager.T("frmNivelAcesso_lbl_buscar_Text");
            label1.Text = LanguageManager.T("frmNivelAcesso_label1_Text");
            groupBox3.Text = LanguageManager.T("frmNivelAcesso_groupBox3_Text");
            lbl_Identificador.Text = LanguageManager.T("frmNivelAcesso_lbl_Identificador_Text");
            lbl_Descripcion.Text = LanguageManager.T("frmNivelAcesso_lbl_Descripcion_Text");
            groupBox1.Text = LanguageManager.T("frmNivelAcesso_groupBox1_Text");
            this.Text = LanguageManager.T("frmNivelAcesso_Form_Text");
        }

        protected override void OnLoad(EventArgs e)
        {
            // base.OnLoad raises the Load event, so frmNivelAcesso_Load and its first grid fill
            // run before the translated texts are applied.
            base.OnLoad(e);
            AplicarIdioma();
        }
        #endregion
        /// <summary>
        /// Raised only from the double-click handler, and only when SendCellValuesToParent is true.
        /// </summary>
        public event ClientSelectedEventHandler rowSelected;
        /// <summary>
        /// Applied to RowTemplate before each Rows.Add in cargar. Because it is public and static,
        /// changing it affects every instance, but only for rows added after the change.
        /// </summary>
        public static int ROW_HEIGTH = 20;
        classTblNivelAcesso mclassTblNivelAcesso;
        /// <summary>
        /// Shared record whose rps_id_grupo_acesso is set by cargarDatos. It is passed to agregar
        /// and supplies the id that cargarDatosAlterar reloads with afterwards.
        /// </summary>
        private GetSetGlobal elementList;
        /// <summary>
        /// Replaced by the list that consulta returns on every cargar call. The initializer and the
        /// Clear call only empty the old list.
        /// </summary>
        private List<GetSetGlobal> vGetSetG = new List<GetSetGlobal>();
        public bool SendCellValuesToParent { get; set; } = true;
        public bool ExecuteCellDoubleClick { get; set; } = true;
        /// <summary>
        /// Used when the form is opened on its own. SendCellValuesToParent keeps its default of
        /// true, so a double-click raises rowSelected and closes the form.
        /// </summary>
        public frmNivelAcesso()
        {
            InitializeComponent();

            //Validação KeyPress
            txtGrupoAcesso.KeyPress += new KeyPressEventHandler(txt_Descricao_KeyPress);

            // The double-click handler is attached here, not in the designer file.
            dgvDatos.CellDoubleClick += new DataGridViewCellEventHandler(dgv_CellDoubleClick);

            mclassTblNivelAcesso = new classTblNivelAcesso();
            elementList = new GetSetGlobal();
            vGetSetG = new List<GetSetGlobal>();
        }
        /// <summary>
        /// Same setup as the parameterless constructor, except the caller chooses whether a
        /// double-click sends the row to subscribers and closes the form.
        /// </summary>
        public frmNivelAcesso(bool sendCellValuesToParent)
        {
            InitializeComponent();
            this.SendCellValuesToParent = sendCellValuesToParent;
            txtGrupoAcesso.KeyPress += new KeyPressEventHandler(txt_Descricao_KeyPress);
            dgvDatos.CellDoubleClick += new DataGridViewCellEventHandler(dgv_CellDoubleClick);
            mclassTblNivelAcesso = new classTblNivelAcesso();
            elementList = new GetSetGlobal();
            vGetSetG = new List<GetSetGlobal>();
        }
        /// <summary>
        /// Read only in the Load handler. The two panel flags take effect only when this value is
        /// above zero; at the default of 0 the panels keep their designer visibility.
        /// </summary>
        public double ChildFormOpacity { get; set; }
        public bool PanelEditVisible { get; set; }
        public bool PanelToolStripVisible { get; set; }
        private void frmNivelAcesso_Load(object sender, EventArgs e)
        {
            //ATRIBUICAO DO GRUPO ACESSO ADMINISTRADOR            
            txtIdGrupoAcesso.Text = "1";
            // Setting txtIdGrupoAcesso.Text above already raises TextChanged, which runs
            // cargar("1") before this line and before the explicit call below.
            txtGrupoAcesso.Text = "ADMINISTRADOR";

            cargar("1");
            // A parent form sets ChildFormOpacity to a value above zero to switch the form into
            // its picker layout.
            if (ChildFormOpacity > 0)
            {
                this.Opacity = ChildFormOpacity;
                pnl_edt.Visible = PanelEditVisible;
                pnl_toolStrip.Visible = PanelToolStripVisible;
            }
        }
        /// <summary>
        /// Does nothing when ExecuteCellDoubleClick is false or when the header row (index -1) is
        /// double-clicked.
        /// </summary>
        private void dgv_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (!ExecuteCellDoubleClick)
            {
                return;
            }

            if (e.RowIndex >= 0)
            {
                // Cells 0, 1 and 2 are idRole, the group name and the access-point description.
                // The rows from the fixed lists store "" rather than null, so ToString succeeds on
                // them.
                string dt2 = this.dgvDatos.Rows[e.RowIndex].Cells[0].Value.ToString();
                string dt1 = this.dgvDatos.Rows[e.RowIndex].Cells[1].Value.ToString();
                string id = this.dgvDatos.Rows[e.RowIndex].Cells[2].Value.ToString();

                // When false, the double-click reads the cells but raises no event and leaves the
                // form open.
                if (SendCellValuesToParent == true)
                {
                    OnClientSelected(new ClientSelectedEventArgs { dgvCell_0 = dt2, dgvCell_1 = dt1, dgvCell_2 = id });
                    this.Close();
                }
            }
        }
        protected virtual void OnClientSelected(ClientSelectedEventArgs e)
        {
            // Does nothing when no handler is subscribed.
            rowSelected?.Invoke(this, e);
        }
        public class ClientSelectedEventArgs : EventArgs
        {
            public string dgvCell_0 { get; set; }
            public string dgvCell_1 { get; set; }
            public string dgvCell_2 { get; set; }
        }
        public delegate void ClientSelectedEventHandler(object sender, ClientSelectedEventArgs e);

        /// <summary>
        /// Fixes every new row at 20 pixels and stops the user from resizing row heights.
        /// </summary>
        void cargarInfoBase()//Não existe mais suporte para carregamento dos dados bases pelo sistema.
        {
            dgvDatos.RowTemplate.Height = 20;
            dgvDatos.AllowUserToResizeRows = false;//Impedir o redimencionamento da altura da linha dataGridView
        }
        #region DataGridView - GrupoAcesso x Permissao - GridView
        /// <summary>
        /// Commits a pending check-box edit at once. Without this, CellValueChanged for a check-box
        /// cell fires only after the current cell loses focus.
        /// </summary>
        private void dgvDatos_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            // Apenas se a célula atual estiver suja
            Console.WriteLine("CurrentCellDirtyStateChanged event triggered");
            if (dgvDatos.IsCurrentCellDirty)
            {
                // Confirmar a mudança na célula atual
                dgvDatos.CommitEdit(DataGridViewDataErrorContexts.Commit);
            }
        }

        /// <summary>
        /// Clears the selection on every non-check-box cell. The save handlers call it after
        /// EndEdit.
        /// </summary>
        private void DeselectDataGridViewCells(DataGridView dgv)
        {
            foreach (DataGridViewRow row in dgv.Rows)
            {
                foreach (DataGridViewCell cell in row.Cells)
                {
                    if (!(cell is DataGridViewCheckBoxCell)) // Ignorar células do tipo checkbox
                    {
                        // Desmarcar todas as células que não são do tipo checkbox
                        cell.Selected = false;
                    }
                }
            }
        }
        /// <summary>
        /// Despite its name, the flag becomes true as soon as any row has an empty or null idRole.
        /// Rows from the fixed lists have no idRole, so the alter and delete buttons are hidden
        /// until the group has saved rows. An empty grid leaves both buttons visible.
        /// </summary>
        private void CheckIdRoleValuesAndUpdateButton()
        {
            bool allNullOrEmpty = false;

            foreach (DataGridViewRow row in dgvDatos.Rows)
            {
                // Verificar se o valor da célula idRole é null ou uma string vazia
                if (row.Cells["idRole"].Value == null || row.Cells["idRole"].Value.ToString() == string.Empty)
                {
                    allNullOrEmpty = true;
                    break;
                }
            }

            // Atualizar a visibilidade do botão tsbAlterar e tsbExcluir com base na verificação
            tsbAlterar.Visible = !allNullOrEmpty;
            tsbExcluir.Visible = !allNullOrEmpty;
        }

        #endregion
        void cargar(string filtro = "")
        {
            // Fallback access-point names, used only when the query returns no rows. The loop
            // below reads menu and menu2 at the same index, so both arrays must keep the same
            // length (19 each) or Rows.Add throws IndexOutOfRangeException.
            string[] menu = {
                    "CADASTRO BASE",//CD
                    "TECNICO",//CD
                    "SISTEMA",//CD
                    "CLIENTE",//CD
                    "FAMILIA MAQUINA",//CD
                    "FAMILA PRODUCTO",//CD
                    "MATERIAL INTERNO",//CD
                    "TIPO MAQUINA",//CD
                    "TIPO DE PLANO",//CD
                    "CODIGO PRODUCTO COMPLEMENTO",//CD
                    "PLANO",//CD
                    "GRUPO DE ACESSO",//CD
                    "AREA DE ACCESO",
                    "ROLE",
                    "USUARIO",
                    "CONFIGURACION",
                    "CONEXION",
                    "BASE DE DATOS",
                    "FTP"
                };
            // Type labels paired by position with the names in menu.
            string[] menu2 = {
                    "MENU - C1-N1",
                    "MENU - C1-N2-L1",
                    "MENU - C1-N2-L2",
                    "MENU - FORM - C1-N3-1-L1",
                    "MENU - FORM - C1-N3-1-L2",
                    "MENU - FORM - C1-N3-1-L3",
                    "MENU - FORM - C1-N3-1-L4",
                    "MENU - FORM - C1-N3-1-L5",
                    "MENU - FORM - C1-N3-1-L6",
                    "MENU - FORM - C1-N3-1-L7",
                    "MENU - FORM - C1-N3-1-L8",
                    "MENU - FORM - C1-N3-2-L1",
                    "MENU - FORM - C1-N3-2-L2",
                    "MENU - FORM - C1-N3-2-L3",
                    "MENU - FORM - C1-N3-2-L4",
                    "MENU - C2-N1",
                    "MENU - C2-N2-1-L1",
                    "MENU - FORM - C2-N3-1-L1",
                    "MENU - FORM - C2-N3-1-L2"
                };
            int count1 = menu.Length;

            // The global id is non-zero only just after tsbAdicinar_Click sets it. In that case
            // cargar("") filters by the id in the text box; for example, after adding group 7,
            // cargar("") queries with filtro "7".
            if (filtro == "" && gv.GlobalVariables.g_idGrupoAcessoVarAux != 0)
            {
                filtro = txtIdGrupoAcesso.Text;
            }

            dgvDatos.Rows.Clear();
            dgvDatos.Refresh();
            vGetSetG.Clear();
            // Besides the filter, the query receives the two global helper values and both group
            // text boxes.
            vGetSetG = mclassTblNivelAcesso.consulta(gv.GlobalVariables.g_idGrupoAcessoVarAux, gv.GlobalVariables.g_GrupoAcessoVarAux, filtro, txtIdGrupoAcesso, txtGrupoAcesso);
            if (vGetSetG.Count() > 0)
            {
                for (int i = 0; i < vGetSetG.Count(); i++)
                {
                    dgvDatos.RowTemplate.Height = ROW_HEIGTH;
                    // The values are added in column order: idRole, group name, access point,
                    // type, the six flags, and the group id. This order must match the designer's
                    // column order.
                    dgvDatos.Rows.Add(
                        vGetSetG[i].id_role_permissao_sistema,//0
                        vGetSetG[i].ga_nome,//1
                        vGetSetG[i].rps_ponto_acesso,//2
                        vGetSetG[i].rps_tipo,//3
                        vGetSetG[i].rps_acessar,//4
                        vGetSetG[i].rps_somente_leitura,//5
                        vGetSetG[i].rps_agregar,//6
                        vGetSetG[i].rps_alterar,//7
                        vGetSetG[i].rps_excluir,//8
                        vGetSetG[i].rps_excluir_permanente,//9
                        vGetSetG[i].rps_id_grupo_acesso//10
                    );
                }
            }
            else
            {
                // Seeds an unsaved template for the group in the text box. idRole is empty and
                // every flag is 0, so the buttons shown after this are the ones for adding.
                for (int i = 0; i < count1; i++)
                {
                    dgvDatos.RowTemplate.Height = ROW_HEIGTH;
                    dgvDatos.Rows.Add(
                        "",//0
                        "",//1
                        menu[i],//2
                        menu2[i],//3
                        0,//4
                        0,//5
                        0,//6
                        0,//7
                        0,//8
                        0,//9
                        txtIdGrupoAcesso.Text//10
                    );
                }
            }
            // The globals are reset on every call, so only the first cargar after an add uses the
            // text-box fallback above.
            gv.GlobalVariables.g_idGrupoAcessoVarAux = 0;
            gv.GlobalVariables.g_GrupoAcessoVarAux = "";
            CheckIdRoleValuesAndUpdateButton();
        }
        /// <summary>
        /// Reloads on every keystroke with the trimmed search text as the filter.
        /// </summary>
        private void txt_buscar_TextChanged(object sender, EventArgs e)
        {
            cargar(txt_buscar.Text.Trim());
        }
        void dgvDatos_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0)
            {
                DataGridViewRow row = this.dgvDatos.Rows[e.RowIndex];

                // Writing this text box raises TextChanged, so a click on a row also reloads the
                // grid filtered by that row's group id.
                txtIdGrupoAcesso.Text = Convert.ToString(row.Cells["idGrupoAcesso"].Value);
                // The name is copied only from rows that are already saved (with an idRole).
                // Template rows keep the name already in the box.
                if (Convert.ToString(row.Cells["idRole"].Value) != "")
                {
                    txtGrupoAcesso.Text = Convert.ToString(row.Cells["grupoAcesso"].Value);
                }
            }
        }

        /// <summary>
        /// Adds permissions for the group in the text box. It stops at once when no id is entered,
        /// and Convert.ToInt32 throws on text that is not numeric.
        /// </summary>
        private void tsbAdicinar_Click(object sender, EventArgs e)
        {
            if (txtIdGrupoAcesso.Text.Trim() == "")
            {
                MessageBox.Show(LanguageManager.T(""));
                return;
            }

            // EndEdit commits the cell being edited, so a just-ticked check box is included in
            // what agregar reads from the grid.
            dgvDatos.EndEdit();
            DeselectDataGridViewCells(dgvDatos);
            cargarDatos();

            // These globals are set so that the cargar("") after a successful add filters by this
            // group. cargar then resets them to 0 and "".
            gv.GlobalVariables.g_idGrupoAcessoVarAux = Convert.ToInt32(txtIdGrupoAcesso.Text);
            gv.GlobalVariables.g_GrupoAcessoVarAux = txtGrupoAcesso.Text;
            int id_grupo_acesso = gv.GlobalVariables.g_idGrupoAcessoVarAux;

            // When the check reports the group id as already present, nothing is added and only a
            // message is shown.
            var idGrupo = mclassTblNivelAcesso.fa_verificaDuplicadoIdGrupoAcesso(id_grupo_acesso);
            if (!idGrupo)
            {
                if (mclassTblNivelAcesso.agregar(elementList, dgvDatos))
                {
                    cargar("");
                    MessageBox.Show(LanguageManager.T(""));
                }
                else
                {
                    MessageBox.Show(LanguageManager.T(""));
                }
            }
            else
            {
                MessageBox.Show(LanguageManager.T(""));
            }
        }
        /// <summary>
        /// Copies the trimmed id into the shared elementList. With an empty box the previous id is
        /// kept, and int.Parse throws FormatException on text that is not numeric.
        /// </summary>
        void cargarDatos()
        {
            if (txtIdGrupoAcesso.Text.Trim() != "")
            {
                elementList.rps_id_grupo_acesso = int.Parse(txtIdGrupoAcesso.Text.Trim());
            }
        }
        /// <summary>
        /// Sends one alterar call per grid row. A failing row sets resultado to false, but the loop
        /// still goes on to the rows after it.
        /// </summary>
        void cargarDatosAlterar()
        {
            if (txtIdGrupoAcesso.Text.Trim() != "")
            {
                bool resultado = true; // Variável de controle para rastrear o resultado das alterações

                foreach (DataGridViewRow row in dgvDatos.Rows)
                {
                    // Verifique se a linha é válida antes de tentar acessar as células
                    if (!row.IsNewRow)
                    {
                        // This local shadows the field of the same name, so each row gets a fresh
                        // record. The reload after the loop uses the field, filled by cargarDatos.
                        GetSetGlobal elementList = new GetSetGlobal(); // Crie um novo elemento para cada linha

                        // Convert.ToInt32 on an empty idRole string throws FormatException. The
                        // alter button stays hidden while any row lacks an idRole.
                        elementList.id_role_permissao_sistema = Convert.ToInt32(row.Cells["idRole"].Value);
                        elementList.rps_ponto_acesso = row.Cells["descripcionPontoAcesso"].Value.ToString();
                        elementList.rps_tipo = row.Cells["tipo"].Value.ToString();
                        // Check-box cells hold 0 or 1 after loading and true or false after
                        // toggling. Convert.ToInt16 turns both forms into 0 or 1.
                        elementList.rps_acessar = Convert.ToInt16(row.Cells["acessar"].Value);
                        elementList.rps_somente_leitura = Convert.ToInt16(row.Cells["leitura"].Value);
                        elementList.rps_agregar = Convert.ToInt16(row.Cells["agregarGrupoAcesso"].Value);
                        elementList.rps_alterar = Convert.ToInt16(row.Cells["alterarGrupoAcesso"].Value);
                        elementList.rps_excluir = Convert.ToInt16(row.Cells["excluirGrupoAcesso"].Value);
                        elementList.rps_excluir_permanente = Convert.ToInt16(row.Cells["excluirPermGrupoAcesso"].Value);

                        if (!mclassTblNivelAcesso.alterar(elementList))
                        {
                            resultado = false; // Se a alteração falhar para qualquer linha, atualize a variável de controle
                        }
                    }
                }

                // Verifique o resultado das alterações
                if (resultado)
                {
                    MessageBox.Show(LanguageManager.T(""));
                    // Runs only when every row was saved, and reloads the group using the id that
                    // cargarDatos stored in the field.
                    cargar(elementList.rps_id_grupo_acesso.ToString());
                }
                else
                {
                    MessageBox.Show(LanguageManager.T("mb_09daa20eed"));
                }
            }
        }
        /// <summary>
        /// Clearing the id box raises TextChanged, so the grid reloads with an empty filter.
        /// </summary>
        void limparDatos()
        {
            txtIdGrupoAcesso.Text = "";
            txtGrupoAcesso.Text = "";
        }

        private void tsbSair_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Clears the id box, which reloads the grid with an empty filter, and then clears the name
        /// box.
        /// </summary>
        private void tsbClearUpload_Click(object sender, EventArgs e)
        {
            txtIdGrupoAcesso.Text = "";
            txtGrupoAcesso.Text = "";
        }
        /// <summary>
        /// Requires a group name, then commits the pending edit and loads the id into the shared
        /// field before any row is sent to alterar.
        /// </summary>
        private void tsbAlterar_Click(object sender, EventArgs e)
        {
            if (!validaDados())
            {
                return;
            }

            dgvDatos.EndEdit();
            DeselectDataGridViewCells(dgvDatos);
            cargarDatos();
            cargarDatosAlterar();
        }
        /// <summary>
        /// Deletes every permission row stored for the group id in the box. Convert.ToInt32 throws
        /// on text that is not numeric. The reload afterwards uses an empty filter, because the
        /// globals are 0 at this point.
        /// </summary>
        void tsbExcluir_Click(object sender, EventArgs e)
        {
            if (txtIdGrupoAcesso.Text.Trim() == "")
            {
                MessageBox.Show(LanguageManager.T(""));
                return;
            }

            cargarDatos();
            int id = Convert.ToInt32(txtIdGrupoAcesso.Text);
            if (mclassTblNivelAcesso.ExcluirLinhasPorIdGrupoAcesso(id))
            {
                cargar("");
                MessageBox.Show(LanguageManager.T(""));
            }
            else
            {
                MessageBox.Show(LanguageManager.T(""));
            }
        }
        /// <summary>
        /// Checks only the group name; the id is not validated here.
        /// </summary>
        private bool validaDados()
        {
            if (txtGrupoAcesso.Text.Trim() == "")
            {
                MessageBox.Show(LanguageManager.T(""));
                return false;
            }
            return true;
        }
        #region Validação KeyPress
        /// <summary>
        /// Upper-cases each lowercase character as it is typed. Text that is pasted or assigned in
        /// code does not pass through KeyPress.
        /// </summary>
        private void txt_Descricao_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (char.IsLower(e.KeyChar))
            {
                e.KeyChar = char.ToUpper(e.KeyChar);
            }
        }
        #endregion

        private void openFrmGrupoAcesso_Click(object sender, EventArgs e)
        {
            OpenFrmGrupoAcesso();
        }
        /// <summary>
        /// Opens the group list as a modal picker with its edit panel hidden. ShowDialog blocks
        /// until the picker closes, and a selection arrives through ChildForm_ClientSelected.
        /// </summary>
        private void OpenFrmGrupoAcesso()
        {
            frmGrupoAcesso frmChild = new frmGrupoAcesso
            {
                // Set the opacity of the child form
                ChildFormOpacity = 0.9,
                PanelEditVisible = false,
                PanelToolStripVisible = true
            };
            frmChild.rowSelected += ChildForm_ClientSelected;
            frmChild.ShowDialog();
        }

        /// <summary>
        /// Each assignment to the id box triggers a reload. The first runs with "", the second with
        /// the picked id, and both run before the picked name is written. Cell 0 from the picker
        /// becomes the id and cell 1 the name.
        /// </summary>
        private void ChildForm_ClientSelected(object sender, frmGrupoAcesso.ClientSelectedEventArgs e)
        {
            this.txtIdGrupoAcesso.Text = string.Empty;
            this.txtGrupoAcesso.ReadOnly = true;
            this.txtGrupoAcesso.Text = string.Empty;
            this.txtIdGrupoAcesso.Text = e.dgvCell_0;
            this.txtGrupoAcesso.Text = e.dgvCell_1;
        }

        private void btnGrupoAcesso_Click(object sender, EventArgs e)
        {
            // typeFrm is fixed at 3, so only the last branch runs. It opens the group list without
            // blocking and with double-click disabled, so that form only browses.
            int typeFrm = 3;
            var setSendCellValuesToParent = false;
            var setExecuteCellDoubleClick = false;

            frmGrupoAcesso frm = new frmGrupoAcesso();

            if (typeFrm == 1)
            {
                frm.Show();
            }

            if (typeFrm == 2)
            {
                frm.SendCellValuesToParent = setSendCellValuesToParent;
                frm.Show();
            }
            if (typeFrm == 3)
            {
                frm.ExecuteCellDoubleClick = setExecuteCellDoubleClick;
                frm.Show();
            }
        }
        /// <summary>
        /// Column 4 is acessar and column 5 is leitura. Convert.ToInt32 treats true as 1 and null
        /// as 0, so a value of 0 becomes true and a value of true becomes false. Assigning Value
        /// raises CellValueChanged, which applies the locking rules.
        /// </summary>
        private void dgvDatos_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            int altoReadQA = 4;
            int leituraReadQ = 5;

            if (e.ColumnIndex == altoReadQA && e.RowIndex >= 0 && e.RowIndex < dgvDatos.RowCount)
            {
                // Lógica para alternar 'rps_acessar' entre 0 e 1 da célula 'acessar'
                int rps_acessarReadQ = Convert.ToInt32(dgvDatos.Rows[e.RowIndex].Cells["acessar"].Value);
                bool newValue = !(rps_acessarReadQ == 1);
                dgvDatos.Rows[e.RowIndex].Cells["acessar"].Value = newValue;
            }
            else if (e.ColumnIndex == leituraReadQ && e.RowIndex >= 0 && e.RowIndex < dgvDatos.RowCount)
            {
                // Lógica para alternar 'rps_somente_leitura' entre 0 e 1 da célula 'leitura'
                int rps_somente_leituraReadQ = Convert.ToInt32(dgvDatos.Rows[e.RowIndex].Cells["leitura"].Value);
                bool novoValor = !(rps_somente_leituraReadQ == 1);
                dgvDatos.Rows[e.RowIndex].Cells["leitura"].Value = novoValor;
            }
        }
        /// <summary>
        /// Turning acessar off locks and clears columns 5 to 9. Turning leitura on locks and clears
        /// columns 6 to 9, and turning it off unlocks them.
        /// </summary>
        private void dgvDatos_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            int altoReadQA = 4;
            int leituraReadQ = 5;

            if (e.ColumnIndex == altoReadQA && e.RowIndex >= 0 && e.RowIndex < dgvDatos.RowCount)
            {
                // Lógica para alternar as outras células com base no valor da célula 'acessar'
                bool rps_acessarReadQ = Convert.ToInt32(dgvDatos.Rows[e.RowIndex].Cells["acessar"].Value) == 1;
                // Clearing column 5 raises CellValueChanged for leitura, which briefly unlocks
                // columns 6 to 9. This loop then locks and clears them again, so they end
                // read-only.
                for (int col = 5; col <= 9; col++)
                {
                    // Ignora a célula 'acessar'
                    if (col != altoReadQA)
                    {
                        // The cast assumes columns 5 to 9 are check-box columns, as the designer
                        // defines them.
                        DataGridViewCheckBoxCell cellReadQA = (DataGridViewCheckBoxCell)dgvDatos.Rows[e.RowIndex].Cells[col];
                        cellReadQA.ReadOnly = !rps_acessarReadQ;
                        if (!rps_acessarReadQ)
                        {
                            cellReadQA.Value = false;
                        }
                    }
                }
            }
            else if (e.ColumnIndex == leituraReadQ && e.RowIndex >= 0 && e.RowIndex < dgvDatos.RowCount)
            {
                // Lógica para alternar as outras células com base no valor da célula 'leitura'
                bool rps_somente_leituraReadQ = Convert.ToInt32(dgvDatos.Rows[e.RowIndex].Cells["leitura"].Value) == 1;
                for (int col = 6; col <= 9; col++)
                {
                    // Ignora a célula 'leitura'
                    if (col != leituraReadQ)
                    {
                        DataGridViewCheckBoxCell cellReadQ = (DataGridViewCheckBoxCell)dgvDatos.Rows[e.RowIndex].Cells[col];
                        cellReadQ.ReadOnly = rps_somente_leituraReadQ;
                        if (rps_somente_leituraReadQ)
                        {
                            cellReadQ.Value = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clears the selected group, which reloads the grid with an empty filter, and makes the
        /// name box editable for a new name.
        /// </summary>
        private void btnWriteClear_Click(object sender, EventArgs e)
        {
            this.txtIdGrupoAcesso.Text = string.Empty;
            this.txtGrupoAcesso.ReadOnly = false;
            this.txtGrupoAcesso.Text = string.Empty;
        }

        /// <summary>
        /// Shared reload path: the Load handler, row clicks, the picker callback and the clear
        /// buttons all reach cargar through this handler when they write to the id box.
        /// </summary>
        private void txtIdGrupoAcesso_TextChanged(object sender, EventArgs e)
        {
            cargar(txtIdGrupoAcesso.Text.Trim());
        }
    }
}
