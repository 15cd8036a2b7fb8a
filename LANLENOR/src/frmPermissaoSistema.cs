/*
 * Shows one grid row per system part with seven permission checkboxes, and lets the user view,
 * add, alter or delete the permissions of one access group. All reads and writes go through one
 * classTblPermissaoSistema instance. The lists vGetSetParteSistema, vGetSetGrupoAcesso and
 * vGetSetRolePermissaoSistema are shared by the loaders. A group is chosen in a frmGrupoAcesso
 * dialog; its id lands in txtId, whose TextChanged handler reloads the grid through cargar. The
 * constructor loads once; then Load applies the toolbar permissions, shows every group's rows,
 * inserts missing permission records and reloads from txtId. The translated texts are applied only
 * after all of that.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
namespace LANLENOR
{
    public partial class frmPermissaoSistema : Form, LANLENOR.Class.IFormularioTraduzivel
    {
        #region ajustar

        /// <summary>
        /// Row height used by cargar and cargarListaFull___. cargarListaFull and cargarInfoBase use
        /// a literal 20 instead, so changing this field does not reach them.
        /// </summary>
        public static int ROW_HEIGTH = 20;

        #endregion
        /// <summary>
        /// Any exception thrown while setting the texts is logged through ErroHelper.Registrar with
        /// the form and method name, so it does not escape out of OnLoad.
        /// </summary>
        public void AplicarIdioma()
        {
            try
            {
                Idioma_AtualizarTextos();
            }
            catch (Exception ex)
            {
                LANLENOR.Class.ErroHelper.Registrar(ex, nameof(frmPermissaoSistema) + "." + nameof(AplicarIdioma));
            }
        }

        /// <summary>
        /// Replaces the resource texts with LanguageManager.T lookups keyed as
        /// frmPermissaoSistema_&lt;control&gt;_&lt;property&gt;. The idParteDoSistema and
        /// idGrupoAcesso headers and tsbAtualizarForm are not listed here, so they keep their
        /// resource texts.
        /// </summary>
        private void Idioma_AtualizarTextos()
        {
            tsbSair.Text = LANLENOR.Class.LanguageManager.T("frmPermissaoSistema_tsbSair_Text");
            tsbSalvarEnviar.Text = LANLENOR.Class.LanguageManager.T("frmPermissaoSistema_tsbSalvarEnviar_Text");
            tsbGuardar.Text = LANLENOR.Class.LanguageManager.T("frmPermissaoSistema_tsbGuardar_Text");
            tsbAdicinar.Text = LANLENOR.Class.LanguageManager.T("frmPermissaoSistema_tsbAdicinar_Text");
            tsbAlterar.Text = LANLENOR.Class.LanguageManager.T("frmPermissaoSistema_tsbAlterar_Text");
            tsbAlterar.ToolTipText = LANLENOR.Class.LanguageManager.T("frmPermissaoSistema_tsbAlterar_ToolTipText");
            tsbExcluir.Text = LANLENOR.Class.LanguageManager.T("frmPermissaoSistema_tsbExcluir_Text");
            tsbExcluir.ToolTipText = LANLENOR.Class.LanguageManager.T("frmPermissaoSistema_tsbExcluir_ToolTipText");
            tsbSendUpload.Text = LANLENOR.Class.LanguageManager.T("frmPermissaoSistema_tsbSendUpload_Text");
            tsbClearUpload.Text = LANLENOR.Class.LanguageManager.T("frmPermissaoSistema_tsbClearUpload_Text");
            nomeParteDoSistema.HeaderText = LANLENOR.Class.LanguageManager.T("frmPermissaoSistema_nomeParteDoSistema_HeaderText");
            nomeGrupoAcesso.HeaderText = LANLENOR.Class.LanguageManager.T("frmPermissaoSistema_nomeGrupoAcesso_HeaderText");
            acessar.HeaderText = LANLENOR.Class.LanguageManager.T("frmPermissaoSistema_acessar_HeaderText");
            leitura.HeaderText = LANLENOR.Class.LanguageManager.T("frmPermissaoSistema_leitura_HeaderText");
            agregar.HeaderText = LANLENOR.Class.LanguageManager.T("frmPermissaoSistema_agregar_HeaderText");
            alterar.HeaderText = LANLENOR.Class.LanguageManager.T("frmPermissaoSistema_alterar_HeaderText");
            excluir.HeaderText = LANLENOR.Class.LanguageManager.T("frmPermissaoSistema_excluir_HeaderText");
            excluirPerm.HeaderText = LANLENOR.Class.LanguageManager.T("frmPermissaoSistema_excluirPerm_HeaderText");
            recuperar.HeaderText = LANLENOR.Class.LanguageManager.T("frmPermissaoSistema_recuperar_HeaderText");
            lbl_buscar.Text = LANLENOR.Class.LanguageManager.T("frmPermissaoSistema_lbl_buscar_Text");
            label1.Text = LANLENOR.Class.LanguageManager.T("frmPermissaoSistema_label1_Text");
            groupBox3.Text = LANLENOR.Class.LanguageManager.T("frmPermissaoSistema_groupBox3_Text");
            lbl_Identificador.Text = LANLENOR.Class.LanguageManager.T("frmPermissaoSistema_lbl_Identificador_Text");
            lbl_Descripcion.Text = LANLENOR.Class.LanguageManager.T("frmPermissaoSistema_lbl_Descripcion_Text");
            groupBox1.Text = LANLENOR.Class.LanguageManager.T("frmPermissaoSistema_groupBox1_Text");
            this.Text = LANLENOR.Class.LanguageManager.T("frmPermissaoSistema_Form_Text");
        }

        /// <summary>
        /// base.OnLoad raises Load first, so frmPermissaoSistema_Load (button permissions and grid
        /// data) finishes before the translated texts are applied.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            AplicarIdioma();
        }

        /// <summary>
        /// Created once per form in the constructors. It must exist before the first cargar call,
        /// which queries through it.
        /// </summary>
        classTblPermissaoSistema mclassTblPermissaoSistema;

        /// <summary>
        /// Form-level record. cargarDatos sets its rps_id_grupo_acesso, and tsbAdicinar_Click
        /// passes it to agregar. Inside cargarDatosAlterar a local of the same name hides it within
        /// the row loop.
        /// </summary>
        LANLENOR.GetSetManagement.GetSetGlobal elementList;
        /// <summary>
        /// Each query result replaces this list instead of being copied into it, so after a load it
        /// is the object returned by the data class.
        /// </summary>
        List<LANLENOR.GetSetManagement.GetSetGlobal> vGetSetRolePermissaoSistema;
        /// <summary>
        /// One entry per system part; every part becomes one grid row (one row per group in the
        /// full list). cargarDatosFormLoad reads the copy left here by cargarListaFull.
        /// </summary>
        List<LANLENOR.GetSetManagement.GetSetGlobal> vGetSetParteSistema;
        /// <summary>
        /// Groups in the order returned by fa_ListaGrupoAcessoLastAdd; cargarListaFull builds one
        /// block of rows per entry in this order.
        /// </summary>
        List<LANLENOR.GetSetManagement.GetSetGlobal> vGetSetGrupoAcesso;

        // Controle de Ativar botão
        private bool _permissaoTsbAdicinar = true;
        /// <summary>
        /// These default to true, so the buttons stay visible until cargarBotao stores the real
        /// flags. CheckidParteSistemaValuesAndUpdateButton ANDs with them, so hiding for empty ids
        /// can never re-show a button the user is denied.
        /// </summary>
        private bool _permissaoTsbAlterar = true;
        private bool _permissaoTsbExcluir = true;

        /// <summary>
        /// When false, a double-click still reads the row but raises no rowSelected and keeps the
        /// form open. ExecuteCellDoubleClick = false makes the double-click do nothing at all.
        /// </summary>
        public bool SendCellValuesToParent { get; set; } = true;
        public bool ExecuteCellDoubleClick { get; set; } = true;

        /// <summary>
        /// Same setup as the parameterless constructor, except that the columns keep their designer
        /// sort modes, so header clicks can reorder the rows. The extra KeyPress subscription makes
        /// txt_Descricao_KeyPress run twice per key on txtDescricao; the second run sees an already
        /// upper-case char. The lists must be created before cargar("1") runs.
        /// </summary>
        public frmPermissaoSistema(bool sendCellValuesToParent)
        {
            InitializeComponent();

            SendCellValuesToParent = sendCellValuesToParent;
            txtDescricao.KeyPress += new KeyPressEventHandler(txt_Descricao_KeyPress);
            dgvDatos.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgv_CellDoubleClick);

            mclassTblPermissaoSistema = new classTblPermissaoSistema();
            elementList = new LANLENOR.GetSetManagement.GetSetGlobal();
            vGetSetRolePermissaoSistema = new List<LANLENOR.GetSetManagement.GetSetGlobal>();
            vGetSetParteSistema = new List<LANLENOR.GetSetManagement.GetSetGlobal>();
            vGetSetGrupoAcesso = new List<LANLENOR.GetSetManagement.GetSetGlobal>();

            // Load init default values
            cargar("1");
        }
        /// <summary>
        /// Used by callers that do not set SendCellValuesToParent, which therefore stays true.
        /// </summary>
        public frmPermissaoSistema()
        {
            InitializeComponent();
            txtDescricao.KeyPress += new KeyPressEventHandler(txt_Descricao_KeyPress);
            dgvDatos.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgv_CellDoubleClick);

            mclassTblPermissaoSistema = new classTblPermissaoSistema();
            elementList = new LANLENOR.GetSetManagement.GetSetGlobal();
            vGetSetRolePermissaoSistema = new List<LANLENOR.GetSetManagement.GetSetGlobal>();
            vGetSetParteSistema = new List<LANLENOR.GetSetManagement.GetSetGlobal>();
            vGetSetGrupoAcesso = new List<LANLENOR.GetSetManagement.GetSetGlobal>();


            // Load init default values
            cargar("1");


            // With sorting off, the row order built by cargar and f_AplicarOrdemExibicaoGrid stays
            // on screen; f_CalcularBlocosPorGrupo reads that order to find the group blocks.
            foreach (DataGridViewColumn column in this.dgvDatos.Columns)
            {
                column.SortMode = DataGridViewColumnSortMode.NotSortable;
            }

        }

        /// <summary>
        /// Set by the opener before showing the form. Load applies all three only when
        /// ChildFormOpacity &gt; 0, so with the default 0 the panels keep their designer visibility
        /// whatever PanelEditVisible says.
        /// </summary>
        public double ChildFormOpacity { get; set; }
        public bool PanelEditVisible { get; set; }
        public bool PanelToolStripVisible { get; set; }


        // Declare the delegate
        public delegate void ClientSelectedEventHandler(object sender, ClientSelectedEventArgs e);

        // Declare the event
        public event ClientSelectedEventHandler rowSelected;

        // Event arguments
        public class ClientSelectedEventArgs : EventArgs
        {
            /// <summary>
            /// Text of cells 0, 1 and 2 of the double-clicked row: the part id, the part name and
            /// the column named nomeGrupoAcesso, which the loaders fill with sps_comentario.
            /// </summary>
            public string dgvCell_0 { get; set; }
            public string dgvCell_1 { get; set; }
            public string dgvCell_2 { get; set; }
        }




        #region frm Load
        /// <summary>
        /// frm Form Load [Carrega os botões permitidos e os dados da grid]
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void frmPermissaoSistema_Load(object sender, EventArgs e)
        {
            // Permissions must be loaded first: cargarDatosFormLoad ends in cargar, which calls
            // CheckidParteSistemaValuesAndUpdateButton, and that method reads the _permissao
            // flags.
            cargarBotao();
            cargarDatosFormLoad();
            if (ChildFormOpacity > 0)
            {
                this.Opacity = ChildFormOpacity;
                pnl_edt.Visible = PanelEditVisible;
                pnl_toolStrip.Visible = PanelToolStripVisible;
            }
        }

        #endregion

        /// <summary>
        /// Header double-clicks arrive with RowIndex -1 and are ignored by the check below.
        /// </summary>
        private void dgv_CellDoubleClick(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
        {
            if (!ExecuteCellDoubleClick)
                return;

            if (e.RowIndex >= 0) // Verifica se o clique foi em uma linha válida
            {
                // Retrieve cell values
                string dgvCell0_ID = dgvDatos.Rows[e.RowIndex].Cells[0].Value.ToString();
                string dgvCell1_ID = dgvDatos.Rows[e.RowIndex].Cells[1].Value.ToString();
                string dgvCell2_ID = dgvDatos.Rows[e.RowIndex].Cells[2].Value.ToString();
                if (SendCellValuesToParent)
                {
                    OnClientSelected(new ClientSelectedEventArgs { dgvCell_0 = dgvCell0_ID, dgvCell_1 = dgvCell1_ID, dgvCell_2 = dgvCell2_ID });

                    // Closing comes after the event, so the subscriber reads the values while this
                    // form still exists.
                    this.Close(); // ok
                }
            }
        }

        protected virtual void OnClientSelected(ClientSelectedEventArgs e)
        {
            // The null-conditional call lets the form run with no subscriber.
            rowSelected?.Invoke(this, e);
        }


        #region cargar graid,comboBox infoDaGraid

        /// <summary>
        /// Fixes new rows at 20 pixels and stops the user from resizing rows.
        /// </summary>
        private void cargarInfoBase()
        {
            dgvDatos.RowTemplate.Height = 20;
            dgvDatos.AllowUserToResizeRows = false;
        }

        /// <summary>
        /// CommitEdit on a dirty current cell moves a checkbox toggle into the cell value at once,
        /// instead of waiting until the cell is left.
        /// </summary>
        private void dgvDatos_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            Console.WriteLine("CurrentCellDirtyStateChanged event triggered");
            if (dgvDatos.IsCurrentCellDirty)
            {
                dgvDatos.CommitEdit(DataGridViewDataErrorContexts.Commit);
            }
        }
        /// <summary>
        /// Clears the selection of every text cell. Checkbox cells keep their selected state.
        /// </summary>
        private void DeselectDataGridViewCells(DataGridView dgv)
        {
            foreach (DataGridViewRow row in dgv.Rows)
            {
                foreach (DataGridViewCell cell in row.Cells)
                {
                    if (!(cell is DataGridViewCheckBoxCell))
                    {
                        cell.Selected = false;
                    }
                }
            }
        }
        /// <summary>
        /// Stops at the first row whose part id is null or empty and hides Alter and Delete. With
        /// zero rows the flag stays false, so visibility equals the stored permission flags.
        /// Example: ids 3, "", 5 → both buttons hidden.
        /// </summary>
        private void CheckidParteSistemaValuesAndUpdateButton()
        {
            bool hasEmptyOrNullId = false;

            foreach (DataGridViewRow row in dgvDatos.Rows)
            {
                var idValue = row.Cells["idParteDoSistema"].Value;

                if (idValue == null || idValue.ToString() == string.Empty)
                {
                    hasEmptyOrNullId = true;
                    break;
                }
            }

            tsbAlterar.Visible = !hasEmptyOrNullId && _permissaoTsbAlterar;
            tsbExcluir.Visible = !hasEmptyOrNullId && _permissaoTsbExcluir;
        }
        #endregion

        #region tsb
        /// <summary>
        /// Asks complexClass for CRUD visibility, using fixed part, post and area ids and
        /// GlobalVariables.g_IdAreaAcesso as the last argument. Only Add, Alter and Delete are
        /// driven by it; Save, Send and Upload keep their designer visibility.
        /// </summary>
        private void cargarBotao()
        {
            /* Controle Visibilidade Botões na Barra de Ferramentas */
            LANLENOR.Class.complexClass mclassComplex = new LANLENOR.Class.complexClass();

            int idLANLENOR_parte_sistema = 16;
            int idLANLENOR_posto_acesso = 1;
            int idLANLENOR_area_acesso = 1;
            int idLANLENOR_usuario = gv.GlobalVariables.g_IdAreaAcesso;

            var BotoesCRUD = mclassComplex.getVisibilidadeBotoesCRUDSistema(idLANLENOR_parte_sistema, idLANLENOR_posto_acesso, idLANLENOR_area_acesso, idLANLENOR_usuario);

            // The flags are kept in fields so later grid reloads can reapply them through
            // CheckidParteSistemaValuesAndUpdateButton.
            _permissaoTsbAdicinar = BotoesCRUD.visibilidadeTSBbAdicinar;
            _permissaoTsbAlterar = BotoesCRUD.visibilidadeTSBAlterar;
            _permissaoTsbExcluir = BotoesCRUD.visibilidadeTSBExcluir;

            // Entrar nos dados do form
            tsbAdicinar.Visible = _permissaoTsbAdicinar;
            tsbAlterar.Visible = _permissaoTsbAlterar;
            tsbExcluir.Visible = _permissaoTsbExcluir;
        }

        #endregion

        #region cargar graid,comboBox infoDaGraid
        /// <summary>
        /// Esta a e uma pesquisa normal mas so defato para parar dados para a grid.
        /// </summary>
        /// <param name="filtro"></param>
        private void cargar(string filtro = "")
        {
            // Stays 0 when txtId is empty or not numeric. The query then runs with "0", and
            // matched rows show 0 in the group column.
            int idGrupoAcesso = 0;

            if (filtro != "")
            {
                filtro = txtId.Text;
            }


            // TryParse provides better error handling and returns a bool indicating success or failure.
            if (!string.IsNullOrEmpty(txtId.Text) && int.TryParse(txtId.Text, out int id))
            {
                // Successfully parsed the integer
                gv.GlobalVariables.g_idPostoAcessoVarAux = id;
                gv.GlobalVariables.g_PostoAcessoVarAux = txtDescricao.Text;
                idGrupoAcesso = id;
            }

            // The grid is rebuilt from scratch on every call, so unsaved checkbox edits are lost
            // on reload.
            dgvDatos.Rows.Clear();
            dgvDatos.Refresh();

            vGetSetRolePermissaoSistema.Clear();
            // The id goes to consulta as text; the returned list replaces the field's current
            // list.
            vGetSetRolePermissaoSistema = mclassTblPermissaoSistema.consulta(idGrupoAcesso.ToString());

            vGetSetParteSistema.Clear();
            vGetSetParteSistema = mclassTblPermissaoSistema.f_BuscaParteSistema();

            // Lookup by part id. If two permissions share a part id, the later one wins.
            Dictionary<int, LANLENOR.GetSetManagement.GetSetGlobal> permissoesPorParte = f_IndexarPermissaoPorParte(vGetSetRolePermissaoSistema);

            if (vGetSetParteSistema.Count() > 0)
            {

                for (int i = 0; i < vGetSetParteSistema.Count(); i++)
                {
                    dgvDatos.RowTemplate.Height = ROW_HEIGTH;
                    // Parts with a permission show the txtId group id and their stored flags; the
                    // other parts get 0 in the group column and in all seven checkboxes. Example:
                    // parts 3 and 5, a permission only for 5 → row 3 is [3, name, comment, 0,
                    // 0…0].
                    if (permissoesPorParte.TryGetValue(vGetSetParteSistema[i].id_sia_parte_sistema, out LANLENOR.GetSetManagement.GetSetGlobal permissao))
                    {
                        dgvDatos.Rows.Add(new object[] { vGetSetParteSistema[i].id_sia_parte_sistema, vGetSetParteSistema[i].sps_nome, vGetSetParteSistema[i].sps_comentario, idGrupoAcesso, permissao.rps_acessar, permissao.rps_somente_leitura, permissao.rps_agregar, permissao.rps_alterar, permissao.rps_excluir, permissao.rps_excluir_permanente, permissao.rps_recuperar });
                    }
                    else
                    {
                        dgvDatos.Rows.Add(new object[] { vGetSetParteSistema[i].id_sia_parte_sistema, vGetSetParteSistema[i].sps_nome, vGetSetParteSistema[i].sps_comentario, 0, 0, 0, 0, 0, 0, 0, 0 });

                    }
                }
            }

            // The auxiliary group id and name are reset after every load, whether or not a group
            // was found.
            gv.GlobalVariables.g_idGrupoAcessoVarAux = 0;
            gv.GlobalVariables.g_GrupoAcessoVarAux = "";
            // Reorders by display order before the empty-id check; the check scans every row, so
            // the order does not change its result.
            f_AplicarOrdemExibicaoGrid();
            CheckidParteSistemaValuesAndUpdateButton();
        }

        /// <summary>
        /// Builds one block per group: each block lists every part, so 2 groups and 3 parts give 6
        /// rows. All groups' permissions come from one call, keyed by group id.
        /// </summary>
        private void cargarListaFull()
        {

            dgvDatos.Rows.Clear();
            dgvDatos.Refresh();

            vGetSetParteSistema.Clear();
            vGetSetParteSistema = mclassTblPermissaoSistema.f_BuscaParteSistema();

            vGetSetGrupoAcesso.Clear();
            vGetSetGrupoAcesso = mclassTblPermissaoSistema.fa_ListaGrupoAcessoLastAdd();

            Dictionary<int, List<LANLENOR.GetSetManagement.GetSetGlobal>> mapaPermissoesPorGrupo =
                mclassTblPermissaoSistema.fa_ConsultaListaFullTodosGrupos();

            if (vGetSetParteSistema.Count() > 0)
            {
                foreach (LANLENOR.GetSetManagement.GetSetGlobal grupo in vGetSetGrupoAcesso)
                {
                    vGetSetRolePermissaoSistema.Clear();
                    // A group missing from the map gets an empty list, so every row in its block
                    // takes the zero branch, including a 0 group id.
                    if (!mapaPermissoesPorGrupo.TryGetValue(grupo.rps_id_grupo_acesso, out List<LANLENOR.GetSetManagement.GetSetGlobal> permissoesDoGrupo))
                    {
                        permissoesDoGrupo = new List<LANLENOR.GetSetManagement.GetSetGlobal>();
                    }
                    vGetSetRolePermissaoSistema = permissoesDoGrupo;

                    Dictionary<int, LANLENOR.GetSetManagement.GetSetGlobal> permissoesPorParte =
                        f_IndexarPermissaoPorParte(vGetSetRolePermissaoSistema);

                    for (int i = 0; i < vGetSetParteSistema.Count(); i++)
                    {
                        dgvDatos.RowTemplate.Height = 20;
                        if (permissoesPorParte.TryGetValue(vGetSetParteSistema[i].id_sia_parte_sistema, out LANLENOR.GetSetManagement.GetSetGlobal permissao))
                        {
                            // Unlike cargar, the group column here comes from the permission
                            // record itself.
                            dgvDatos.Rows.Add(new object[] { vGetSetParteSistema[i].id_sia_parte_sistema, vGetSetParteSistema[i].sps_nome, vGetSetParteSistema[i].sps_comentario, permissao.rps_id_grupo_acesso, permissao.rps_acessar, permissao.rps_somente_leitura, permissao.rps_agregar, permissao.rps_alterar, permissao.rps_excluir, permissao.rps_excluir_permanente, permissao.rps_recuperar });
                        }
                        else
                        {
                            dgvDatos.Rows.Add(new object[] { vGetSetParteSistema[i].id_sia_parte_sistema, vGetSetParteSistema[i].sps_nome, vGetSetParteSistema[i].sps_comentario, 0, 0, 0, 0, 0, 0, 0, 0 });

                        }
                    }
                }
            }
            gv.GlobalVariables.g_idGrupoAcessoVarAux = 0;
            gv.GlobalVariables.g_GrupoAcessoVarAux = "";
            f_AplicarOrdemExibicaoGrid();
            CheckidParteSistemaValuesAndUpdateButton();
        }

        private void cargarListaFull___()
        {

            dgvDatos.Rows.Clear();
            dgvDatos.Refresh();

            vGetSetParteSistema.Clear();
            vGetSetParteSistema = mclassTblPermissaoSistema.f_BuscaParteSistema();

            vGetSetGrupoAcesso.Clear();
            vGetSetGrupoAcesso = mclassTblPermissaoSistema.fa_ListaGrupoAcessoLastAdd();

            if (vGetSetParteSistema.Count() > 0)
            {
                for (int j = 0; j < vGetSetGrupoAcesso.Count(); j++)
                {
                    vGetSetRolePermissaoSistema.Clear();
                    vGetSetRolePermissaoSistema = mclassTblPermissaoSistema.consultaListaFull(vGetSetGrupoAcesso[j].rps_id_grupo_acesso);

                    for (int i = 0; i < vGetSetParteSistema.Count(); i++)
                    {
                        dgvDatos.RowTemplate.Height = ROW_HEIGTH;
                        if (i >= vGetSetRolePermissaoSistema.Count())
                        {
                            dgvDatos.Rows.Add(new object[] { vGetSetParteSistema[i].id_sia_parte_sistema, vGetSetParteSistema[i].sps_nome, vGetSetParteSistema[i].sps_comentario, 0, 0, 0, 0, 0, 0, 0, 0 });

                        }
                    }
                }
            }
            gv.GlobalVariables.g_idGrupoAcessoVarAux = 0;
            gv.GlobalVariables.g_GrupoAcessoVarAux = "";
            CheckidParteSistemaValuesAndUpdateButton();
        }

        /// <summary>
        /// Maps rps_id_parte_sistema to its record. Duplicate part ids overwrite earlier entries,
        /// and an empty list gives an empty map, so every part falls to the zero branch.
        /// </summary>
        private Dictionary<int, LANLENOR.GetSetManagement.GetSetGlobal> f_IndexarPermissaoPorParte(List<LANLENOR.GetSetManagement.GetSetGlobal> permissoes)
        {
            Dictionary<int, LANLENOR.GetSetManagement.GetSetGlobal> permissoesPorParte = new Dictionary<int, LANLENOR.GetSetManagement.GetSetGlobal>();

            foreach (LANLENOR.GetSetManagement.GetSetGlobal permissao in permissoes)
            {
                permissoesPorParte[permissao.rps_id_parte_sistema] = permissao;
            }

            return permissoesPorParte;
        }

        /// <summary>
        /// Reorders the rows inside each group block by the display order returned for each part
        /// id. A null map or an empty grid leaves the rows as they are.
        /// </summary>
        private void f_AplicarOrdemExibicaoGrid()
        {
            Dictionary<int, int> mapaOrdem = mclassTblPermissaoSistema.fa_BuscaOrdemExibicaoParteSistema();

            if (mapaOrdem == null || dgvDatos.Rows.Count == 0)
            {
                return;
            }

            List<DataGridViewRow> linhas = new List<DataGridViewRow>();
            foreach (DataGridViewRow row in dgvDatos.Rows)
            {
                // The new-row placeholder is skipped; AllowUserToAddRows is false, so it is not
                // expected anyway.
                if (!row.IsNewRow)
                    linhas.Add(row);
            }

            // Calcula um índice de bloco para cada linha com base na mudança de id_grupo_acesso.
            // Isso preserva o agrupamento por perfil: dentro de cada bloco, ordena por ordem_exibicao.
            Dictionary<DataGridViewRow, int> blocoPorLinha = f_CalcularBlocosPorGrupo(linhas);

            // LINQ OrderBy/ThenBy is stable, so rows with the same block and the same order keep
            // their relative order. Example: block 0 holds parts 7 and 2 with orders 2 and 1 →
            // part 2 comes first; block 1 stays after.
            List<DataGridViewRow> linhasOrdenadas = linhas
                .OrderBy(row => blocoPorLinha[row])
                .ThenBy(row => f_OrdemExibicaoDaLinha(row, mapaOrdem))
                .ToList();

            // Compares row objects position by position. If nothing moved, the grid is not
            // cleared, which avoids a redraw.
            bool ordemJaCorreta = true;
            for (int i = 0; i < linhas.Count; i++)
            {
                if (!ReferenceEquals(linhas[i], linhasOrdenadas[i]))
                {
                    ordemJaCorreta = false;
                    break;
                }
            }

            if (ordemJaCorreta)
            {
                return;
            }

            // Reinserts the same row objects in sorted order, so their cell values are kept.
            dgvDatos.Rows.Clear();
            dgvDatos.Rows.AddRange(linhasOrdenadas.ToArray());
        }

        /// <summary>
        /// The block index rises each time the group column text differs from the previous row.
        /// Example: values 4, 4, 0, 4 give blocks 0, 0, 1, 2, so zero rows inside a group's run
        /// split it into separate blocks.
        /// </summary>
        private Dictionary<DataGridViewRow, int> f_CalcularBlocosPorGrupo(List<DataGridViewRow> linhas)
        {
            Dictionary<DataGridViewRow, int> blocos = new Dictionary<DataGridViewRow, int>();
            int indiceBloco = 0;
            string grupoAnterior = null;

            foreach (DataGridViewRow row in linhas)
            {
                // Convert.ToString turns a null cell into an empty string, so null and empty group
                // cells count as the same group.
                string grupoAtual = Convert.ToString(row.Cells["idGrupoAcesso"].Value);
                if (grupoAnterior != null && grupoAtual != grupoAnterior)
                {
                    indiceBloco++;
                }
                blocos[row] = indiceBloco;
                grupoAnterior = grupoAtual;
            }

            return blocos;
        }

        /// <summary>
        /// A row with an unparsable part id, or an id missing from the map, returns int.MaxValue
        /// and sorts last in its block.
        /// </summary>
        private int f_OrdemExibicaoDaLinha(DataGridViewRow row, Dictionary<int, int> mapaOrdem)
        {
            if (int.TryParse(Convert.ToString(row.Cells["idParteDoSistema"].Value), out int idParte)
                && mapaOrdem.TryGetValue(idParte, out int ordem))
            {
                return ordem;
            }

            return int.MaxValue;
        }

        #endregion

        #region txt buscar e txt status
        private void txt_buscar_TextChanged(object sender, EventArgs e)
        {
            // Every change to the search box triggers a full reload through cargar.
            cargar(txt_buscar.Text.Trim());
        }
        #endregion

        #region función para los botones (adicionar, alterar, excluir, Gravar)
        #region ajustar funciones
        private void dgvDatos_CellClick(object sender, DataGridViewCellEventArgs e)
        {

        }

        /// <summary>
        /// EndEdit commits a pending checkbox before anything is read. cargarDatos then copies the
        /// txtId group into elementList, and agregar receives both elementList and the grid.
        /// </summary>
        private void tsbAdicinar_Click(object sender, EventArgs e)
        {
            int idGrupoAcesso = 0;
            // Finaliza la edición de la celda actual del DataGridView
            dgvDatos.EndEdit();
            DeselectDataGridViewCells(dgvDatos);
            cargarDatos();
            // para garantir que não vai dar erro (aqui grento que sempre vai ser numero)
            if (!string.IsNullOrEmpty(txtId.Text) && int.TryParse(txtId.Text, out int id))
            {
                gv.GlobalVariables.g_idPostoAcessoVarAux = id;
                gv.GlobalVariables.g_PostoAcessoVarAux = txtDescricao.Text;
                idGrupoAcesso = id;
                if (txtId.Text != "" || txtId.Text != null)
                {
                    // The record is inserted only when the duplicate check returns false and the
                    // user confirms; No is the default button. If the check returns true, only a
                    // message is shown and nothing is written.
                    bool vChkIdPostoAcesso = mclassTblPermissaoSistema.fa_ExisteDuplicadoIdPostoAcesso(idGrupoAcesso);
                    if (vChkIdPostoAcesso == false)
                    {
                        if (MessageBox.Show(LANLENOR.Class.LanguageManager.T("mb_2421d42139"), LANLENOR.Class.LanguageManager.T(""), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                        {
                            if (mclassTblPermissaoSistema.agregar(elementList, dgvDatos))
                            {
                                // cargar takes its group from txtId, so passing "" still reloads
                                // the same group.
                                cargar("");

                                MessageBox.Show(LANLENOR.Class.LanguageManager.T(""), gv.GlobalVariables.g_TextoGeralMensagem,
                                MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            }
                        }
                    }
                    else
                    {

                        MessageBox.Show(LANLENOR.Class.LanguageManager.T(""), gv.GlobalVariables.g_TextoGeralMensagem,
                                MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }

                }
                else
                {
                    MessageBox.Show(LANLENOR.Class.LanguageManager.T("mb_bd4563e37f"), gv.GlobalVariables.g_TextoGeralMensagem,
                 MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

                }
            }
            else
            {
                MessageBox.Show(LANLENOR.Class.LanguageManager.T("mb_bd4563e37f"), gv.GlobalVariables.g_TextoGeralMensagem,
                 MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }



        }

        /// <summary>
        /// A non-numeric or empty txtId leaves elementList holding the group id from the previous
        /// call.
        /// </summary>
        private void cargarDatos()
        {

            if (!string.IsNullOrEmpty(txtId.Text) && int.TryParse(txtId.Text, out int id))
            {
                gv.GlobalVariables.g_idPostoAcessoVarAux = id;
                gv.GlobalVariables.g_PostoAcessoVarAux = txtDescricao.Text;
                elementList.rps_id_grupo_acesso = id;
            }
        }
        /// <summary>
        /// int.Parse expects txtId to hold only digits; any other non-blank text throws here.
        /// Nothing is written unless fa_ExisteIdPostoAcesso confirms the group.
        /// </summary>
        private void cargarDatosAlterar()
        {
            if (txtId.Text.Trim() != "")
            {
                bool flagAlterar = true;
                int idGrupoAcessoAlterar = int.Parse(txtId.Text);
                bool vChkIdPostoAcesso = mclassTblPermissaoSistema.fa_ExisteIdPostoAcesso(idGrupoAcessoAlterar);

                if (vChkIdPostoAcesso)
                {
                    for (int i = 0; i < dgvDatos.Rows.Count; i++)
                    {
                        if (!dgvDatos.Rows[i].IsNewRow)
                        {
                            // A fresh record per row. Checkbox cells are converted with
                            // Convert.ToInt16, so true becomes 1 and false becomes 0, and the
                            // original 0/1 values pass through unchanged.
                            LANLENOR.GetSetManagement.GetSetGlobal elementList = new LANLENOR.GetSetManagement.GetSetGlobal();
                            elementList.id_sia_parte_sistema = Convert.ToInt32(dgvDatos.Rows[i].Cells["idParteDoSistema"].Value);
                            elementList.rps_r_parte_sistema = dgvDatos.Rows[i].Cells["nomeParteDoSistema"].Value.ToString();
                            elementList.rps_acessar = Convert.ToInt16(dgvDatos.Rows[i].Cells["acessar"].Value);
                            elementList.rps_somente_leitura = Convert.ToInt16(dgvDatos.Rows[i].Cells["leitura"].Value);
                            elementList.rps_agregar = Convert.ToInt16(dgvDatos.Rows[i].Cells["agregar"].Value);
                            elementList.rps_alterar = Convert.ToInt16(dgvDatos.Rows[i].Cells["alterar"].Value);
                            elementList.rps_excluir = Convert.ToInt16(dgvDatos.Rows[i].Cells["excluir"].Value);
                            elementList.rps_excluir_permanente = Convert.ToInt16(dgvDatos.Rows[i].Cells["excluirPerm"].Value);
                            elementList.rps_recuperar = Convert.ToInt16(dgvDatos.Rows[i].Cells["recuperar"].Value);
                            // Convert.ToInt16 throws OverflowException for group ids above 32767.
                            elementList.rps_id_grupo_acesso = Convert.ToInt16(dgvDatos.Rows[i].Cells["idGrupoAcesso"].Value);
                            // A 0 group id marks a part that had no permission record when cargar
                            // built the row. An auxiliary record for this group and part is
                            // inserted first, so that alterar has a row to update.
                            if (elementList.rps_id_grupo_acesso == 0)
                            {
                                mclassTblPermissaoSistema.fa_InserirNovoPostoAcessoAux(idGrupoAcessoAlterar, txtDescricao.Text, elementList.id_sia_parte_sistema, elementList.rps_r_parte_sistema);
                                elementList.rps_id_grupo_acesso = idGrupoAcessoAlterar;
                                if (!mclassTblPermissaoSistema.alterar(elementList))
                                {
                                    flagAlterar = false;
                                }
                            }
                            else
                            {
                                if (!mclassTblPermissaoSistema.alterar(elementList))
                                {
                                    flagAlterar = false;
                                }
                            }
                        }
                    }

                    // Every row is attempted even after a failure; one failed alterar makes the
                    // whole operation report failure.
                    if (flagAlterar)
                    {
                        // This elementList is the form field set by cargarDatos, because the
                        // per-row local is out of scope here; cargar then reloads from txtId.
                        cargar(elementList.rps_id_grupo_acesso.ToString());
                    }
                    else
                    {
                        MessageBox.Show(LANLENOR.Class.LanguageManager.T(""), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

                    }
                }
                else
                {
                    MessageBox.Show(LANLENOR.Class.LanguageManager.T(""), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

                }
            }

        }
        /// <summary>
        /// Shows every group's rows, then inserts auxiliary records for each part a group is
        /// missing. Groups absent from the permission map are skipped completely, unlike in
        /// cargarListaFull, which still renders them with zeros. The final cargar("") replaces the
        /// full list with the txtId view; on a fresh form that is group 0.
        /// </summary>
        private void cargarDatosFormLoad()
        {

            vGetSetGrupoAcesso = mclassTblPermissaoSistema.fa_ListaGrupoAcessoLastAdd();
            cargarListaFull();

            Dictionary<int, List<LANLENOR.GetSetManagement.GetSetGlobal>> mapaPermissoesPorGrupo =
                mclassTblPermissaoSistema.fa_ConsultaListaFullTodosGrupos();

            foreach (LANLENOR.GetSetManagement.GetSetGlobal grupo in vGetSetGrupoAcesso)
            {
                List<LANLENOR.GetSetManagement.GetSetGlobal> permissoesDoGrupo;
                if (mapaPermissoesPorGrupo == null
                    || !mapaPermissoesPorGrupo.TryGetValue(grupo.rps_id_grupo_acesso, out permissoesDoGrupo))
                {
                    continue;
                }

                Dictionary<int, LANLENOR.GetSetManagement.GetSetGlobal> permissoesPorParte =
                    f_IndexarPermissaoPorParte(permissoesDoGrupo);

                foreach (LANLENOR.GetSetManagement.GetSetGlobal vGetSetParte in vGetSetParteSistema)
                {
                    // Only parts with no entry for this group are inserted, so running the load
                    // again adds nothing for parts already present.
                    if (!permissoesPorParte.ContainsKey(vGetSetParte.id_sia_parte_sistema))
                    {
                        mclassTblPermissaoSistema.fa_InserirNovoPostoAcessoAux(
                            grupo.rps_id_grupo_acesso,
                            grupo.rps_r_grupo_acesso,
                            vGetSetParte.id_sia_parte_sistema,
                            vGetSetParte.sps_nome);
                    }
                }
            }
            cargar("");
        }

        /// <summary>
        /// Conta quantas linhas do grid (não-nova-linha) estão com idGrupoAcesso = 0.
        /// Essas são as linhas que precisam de inserção no banco.
        /// </summary>
        private int fa_ContarGruposAcessoComIdZero(DataGridView dgv)
        {
            // Counts rows whose group column converts to 0. Example: group values 4, 0, 0 → 2.
            int contador = 0;
            foreach (DataGridViewRow vRow in dgv.Rows)
            {
                if (!vRow.IsNewRow)
                {
                    LANLENOR.GetSetManagement.GetSetGlobal vGetSetElementList = new LANLENOR.GetSetManagement.GetSetGlobal();
                    vGetSetElementList.rps_id_grupo_acesso = Convert.ToInt16(vRow.Cells["idGrupoAcesso"].Value);
                    vGetSetElementList.rps_r_grupo_acesso = vRow.Cells["nomeGrupoAcesso"].Value.ToString();
                    vGetSetElementList.id_sia_parte_sistema = Convert.ToInt32(vRow.Cells["idParteDoSistema"].Value);
                    vGetSetElementList.rps_r_parte_sistema = vRow.Cells["nomeParteDoSistema"].Value.ToString();
                    if (vGetSetElementList.rps_id_grupo_acesso == 0)
                    {
                        contador++;
                    }
                }
            }
            return contador;
        }

        private void cargarDatosFormLoad_()
        {
            // Contador de registros GrupoAcesso
            int vcount = 0;
            int idGrupoAcesso = 0;
            string nameGrupoAcesso = "";

            if (txtId.Text == "")
            {
                vGetSetGrupoAcesso.Clear();
                vGetSetGrupoAcesso = mclassTblPermissaoSistema.fa_ListaGrupoAcessoLastAdd();

                txtId.Text = vGetSetGrupoAcesso[0].rps_id_grupo_acesso.ToString();
                txtDescricao.Text = vGetSetGrupoAcesso[0].rps_r_grupo_acesso;
                cargarListaFull();
                if (txtId.Text != "")
                {
                    for (int i = 0; i < dgvDatos.Rows.Count; i++)
                    {
                        if (!dgvDatos.Rows[i].IsNewRow)
                        {
                            LANLENOR.GetSetManagement.GetSetGlobal elementList = new LANLENOR.GetSetManagement.GetSetGlobal();
                            elementList.rps_id_grupo_acesso = Convert.ToInt16(dgvDatos.Rows[i].Cells["idGrupoAcesso"].Value);
                            elementList.rps_r_grupo_acesso = dgvDatos.Rows[i].Cells["nomeGrupoAcesso"].Value.ToString();
                            elementList.id_sia_parte_sistema = Convert.ToInt32(dgvDatos.Rows[i].Cells["idParteDoSistema"].Value);
                            elementList.rps_r_parte_sistema = dgvDatos.Rows[i].Cells["nomeParteDoSistema"].Value.ToString();
                            if (elementList.rps_id_grupo_acesso == 0)
                            {
                                try
                                {
                                    idGrupoAcesso = vGetSetGrupoAcesso[vcount].rps_id_grupo_acesso;
                                    nameGrupoAcesso = vGetSetGrupoAcesso[vcount].rps_r_grupo_acesso;
                                    mclassTblPermissaoSistema.fa_InserirNovoPostoAcessoAux(idGrupoAcesso, nameGrupoAcesso, elementList.id_sia_parte_sistema, elementList.rps_r_parte_sistema);
                                    vcount = vcount + 1;
                                }
                                catch (Exception ex)
                                {
                                    LANLENOR.Class.ErroHelper.Mostrar(ex, "Erro");
                                }
                            }
                        }
                    }
                }
            }

            cargar("1");
        }

        /// <summary>
        /// Clearing txtId raises its TextChanged event, which reloads the grid.
        /// </summary>
        private void limparDatos()
        {
            txtId.Text = "";
            txtDescricao.Text = "";
        }

        #endregion

        #region BOTÕES

        #region tsbSair
        private void tsbSair_Click(object sender, EventArgs e)
        {
            // Close raises the usual closing events; nothing is saved here.
            Close();
        }
        #endregion

        #region tsbClearUpload
        private void tsbClearUpload_Click(object sender, EventArgs e)
        {
            // If txtId held a value, clearing it triggers a reload through
            // txtIdGrupoAcesso_TextChanged.
            txtId.Text = "";
            txtDescricao.Text = "";
        }
        #endregion

        #region tsbAlterar - Altera a informação na base de dados (ok)
        /// <summary>
        /// Needs a non-empty txtId and a Yes answer (No is the default). EndEdit commits the
        /// current checkbox before cargarDatos and cargarDatosAlterar read the grid.
        /// </summary>
        private void tsbAlterar_Click(object sender, EventArgs e)
        {

            // Valida que o identificador de grupo exista
            if (txtId.Text == "")
            {
                MessageBox.Show(
                LANLENOR.Class.LanguageManager.T("mb_bd4563e37f"),
                gv.GlobalVariables.g_TextoGeralMensagem,
                MessageBoxButtons.OK,
                MessageBoxIcon.Asterisk);
                return;
            }

            if (MessageBox.Show(LANLENOR.Class.LanguageManager.T("mb_6682612c56"),
                LANLENOR.Class.LanguageManager.T(""), MessageBoxButtons.YesNo,
                MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                // Completa informações no form
                dgvDatos.EndEdit();
                DeselectDataGridViewCells(dgvDatos);

                cargarDatos();
                cargarDatosAlterar();
            }
        }
        #endregion

        #region tsbExcluir - Eliminar da base de dados
        /// <summary>
        /// TryParse failure leaves the id at 0, so an empty or non-numeric txtId is rejected by the
        /// same check as a non-positive id.
        /// </summary>
        private void tsbExcluir_Click(object sender, EventArgs e)
        {
            cargarDatos();

            int.TryParse(txtId.Text, out int idGrupoAcesso);

            if (idGrupoAcesso <= 0)
            {
                MessageBox.Show(LANLENOR.Class.LanguageManager.T("mb_3274977c97"),
                    LANLENOR.Class.LanguageManager.T(""), MessageBoxButtons.OK,
                    MessageBoxIcon.Asterisk);
                return;
            }

            if (MessageBox.Show(LANLENOR.Class.LanguageManager.T("mb_cd98797e52"),
                LANLENOR.Class.LanguageManager.T(""), MessageBoxButtons.YesNo,
                MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                // All rows of the group are removed in one call; on success the grid reloads from
                // txtId.
                if (mclassTblPermissaoSistema.ExcluirLinhasPorIdGrupoAcesso(idGrupoAcesso))
                {
                    cargar("");
                }
                else
                {
                    MessageBox.Show(LANLENOR.Class.LanguageManager.T("mb_d81237067f"),
                        LANLENOR.Class.LanguageManager.T("mb_c43f072238"),
                        MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
        }
        #endregion


        #region Validar Dados
        /// <summary>
        /// Fails when the description is blank or only spaces.
        /// </summary>
        private bool validaDados()
        {
            if (txtDescricao.Text.Trim() == "")
            {
                MessageBox.Show(LANLENOR.Class.LanguageManager.T(""));
                return false;
            }

            return true;
        }
        #endregion
        #endregion

        #region Form - pode deletar
        #region Validador de escritura
        /// <summary>
        /// Only lower-case letters are changed; digits and symbols pass as typed. The designer
        /// attaches this to txtGrupoAcessoDesc and txtDescricao, and both start read-only.
        /// </summary>
        private void txt_Descricao_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (Char.IsLower(e.KeyChar))
            {
                e.KeyChar = Char.ToUpper(e.KeyChar);
            }
        }

        #endregion




        #endregion

        #region Form APLICATIVE - open other form (BUTTON)
        private void openFrmGrupoAcesso_Click(object sender, EventArgs e)
        {
            OpenFrmGrupoAcesso();
        }
        /// <summary>
        /// The handler is subscribed before ShowDialog, so a selection raised while the dialog is
        /// open reaches ChildForm_ClientSelected. ShowDialog blocks until the child closes.
        /// </summary>
        private void OpenFrmGrupoAcesso()
        {
            // Create an instance of the child form
            frmGrupoAcesso displayChildForm = new frmGrupoAcesso();
            // A positive opacity is what makes the child apply the two panel flags, if it follows
            // the same rule as this form's Load.
            displayChildForm.ChildFormOpacity = 0.9;
            displayChildForm.PanelEditVisible = false;
            displayChildForm.PanelToolStripVisible = true;

            // Subscribe to the event
            displayChildForm.rowSelected += ChildForm_ClientSelected;

            // Show the child form
            displayChildForm.ShowDialog();
        }

        // Event handler method to receive the data from the child form
        private void ChildForm_ClientSelected(object sender, frmGrupoAcesso.ClientSelectedEventArgs e)
        {
            // Clearing txtId first and then setting it can reload the grid twice. During the
            // second reload txtDescricao is still empty, so cargar stores an empty name in the
            // auxiliary global.
            txtId.Text = String.Empty;
            txtDescricao.ReadOnly = true;
            txtDescricao.Text = String.Empty;

            // Handle the received data in the parent form
            txtId.Text = e.dgvCell_0;
            txtDescricao.Text = e.dgvCell_1;
        }



        #endregion

        /// <summary>
        /// Toggles only columns 4 and 5 (acessar and leitura) by code, and writes a bool back.
        /// Example: a value of 1 gives false; a value of false converts to 0 and gives true.
        /// Columns 6 to 10 are not handled here.
        /// </summary>
        private void dgvDatos_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            // Índices das colunas que você deseja alternar
            int col4Index = 4;
            int col5Index = 5;

            // Verificar se a coluna atual é col4 (index 4) e se a linha é válida
            if (e.ColumnIndex == col4Index && e.RowIndex >= 0 && e.RowIndex < dgvDatos.RowCount)
            {
                // Alterna o valor da célula
                bool newCellValue = !(Convert.ToInt32(dgvDatos.Rows[e.RowIndex].Cells[col4Index].Value) == 1);
                dgvDatos.Rows[e.RowIndex].Cells[col4Index].Value = newCellValue;
            }
            // Verificar se a coluna atual é col5 (index 5) e se a linha é válida
            else if (e.ColumnIndex == col5Index && e.RowIndex >= 0 && e.RowIndex < dgvDatos.RowCount)
            {
                // Alterna o valor da célula
                bool newCellValue = !(Convert.ToInt32(dgvDatos.Rows[e.RowIndex].Cells[col5Index].Value) == 1);
                dgvDatos.Rows[e.RowIndex].Cells[col5Index].Value = newCellValue;
            }
        }

        private void dgvDatos_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
        }

        /// <summary>
        /// Unlocks the description box so a new name can be typed, upper-cased by
        /// txt_Descricao_KeyPress. Clearing the id reloads the grid if it held a value.
        /// </summary>
        private void btnWriteClear_Click(object sender, EventArgs e)
        {
            txtId.Text = string.Empty;
            txtDescricao.ReadOnly = false;
            txtDescricao.Text = string.Empty;
        }

        /// <summary>
        /// Fires on user and programmatic changes alike, so every assignment to txtId reloads the
        /// grid.
        /// </summary>
        private void txtIdGrupoAcesso_TextChanged(object sender, EventArgs e)
        {
            cargar(txtId.Text.Trim());
        }

        /// <summary>
        /// Both branches reload through cargar, which reads txtId itself.
        /// </summary>
        private void tsbAtualizarForm_Click(object sender, EventArgs e)
        {
            if (txtId.Text.Trim() != "")
            {
                cargar(txtId.Text.Trim());
            }
            else
            {
                cargar("");
            }
        }

        /// <summary>
        /// openFormWindow is fixed at 3, so only the last branch runs: the child opens modeless
        /// with its double-click disabled and no rowSelected subscription. flagSetCellsToParent is
        /// used only in branch 2.
        /// </summary>
        private void btnGrupoAcceso_Click(object sender, EventArgs e)
        {
            int openFormWindow = 3;

            bool flagSetCellsToParent = false;

            frmGrupoAcesso openChildFrmGrupoAcesso = new frmGrupoAcesso();

            if (openFormWindow == 1)
            {
                openChildFrmGrupoAcesso.Show();
            }

            if (openFormWindow == 2)
            {
                /**************************************************************
                 *                       Funções 
                 * Set Cell values in frmGrupoAcesso to Parent (this) Form *
                 * ************************************************************/
                openChildFrmGrupoAcesso.SendCellValuesToParent = flagSetCellsToParent;
                openChildFrmGrupoAcesso.Show();
            }
            if (openFormWindow == 3)
            {
                /**************************************************************
                 *              Disable dgv_CellDoubleClick                 *
                 * ************************************************************/
                openChildFrmGrupoAcesso.ExecuteCellDoubleClick = false;
                openChildFrmGrupoAcesso.Show();
            }
        }



        private void toolStrip1_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
        }
    }
}
#endregion
