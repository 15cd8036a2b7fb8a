/*
 * Manages the access-area list screen. It loads records from classTblAreaAcesso into a
 * three-column grid, filtered by the search box, and adds each row only when complexClass reports
 * it visible, coloring it with the color that check returns. Clicking a row copies its cells into
 * the edit fields, and cargarDatos turns those fields into the shared elementList record. Add,
 * change, delete and recover all pass that record to the data class, then reload the grid and
 * clear the fields. Permanent deletion is guarded by a list of internal links that block it. When
 * ChildFormOpacity is above zero the form acts as a selector: write buttons are removed, and a
 * double-click raises rowSelected with the row's three cell texts and closes the form.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using LANLENOR.GetSetManagement;
using LANLENOR.Class;
using gv;
using System.Linq;

namespace LANLENOR
{
    public partial class frmAreaAcesso : Form, IFormularioTraduzivel
    {
        #region Globals

        /// <summary>
        /// Data-access object used for every query and write on this screen; each constructor
        /// creates it once per form.
        /// </summary>
        private classTblAreaAcesso mclassTblAreaAcesso;
        /// <summary>
        /// Scratch record that cargarDatos refills from the edit fields before each write. Add,
        /// change and delete all pass this same instance, so it reflects the fields at the moment
        /// of the last button press.
        /// </summary>
        private GetSetGlobal elementList;
        /// <summary>
        /// Holds the result of the latest consulta call. cargar replaces it on every reload and
        /// walks it by index to build the grid.
        /// </summary>
        private List<GetSetGlobal> vGetSetG;
        private GetSetGlobal elementListAreaAcesso;
        private List<GetSetGlobal> vGetSetGAreaAcesso;

        /// <summary>
        /// Fixed value passed as the last argument of getVisibilidadeLinhaDataGrid for every row
        /// this screen loads.
        /// </summary>
        private const int _posicaoMatrizParteSistemaAreaAcesso = 11;

        // Cache por ID: evita re-chamadas redundantes ao banco na mesma passagem do grid/cor.
        private Dictionary<int, int> _cachePosicaoRankingPorAreaAcesso =
            new Dictionary<int, int>();
        #endregion

        #region Idioma

        /// <summary>
        /// Public entry point of IFormularioTraduzivel. Any exception thrown while setting texts is
        /// logged through ErroHelper and swallowed, so a translation problem does not stop the form
        /// from loading.
        /// </summary>
        public void AplicarIdioma()
        {
            try
            {
                Idioma_AtualizarTextos();
            }
            catch (Exception ex)
            {
                ErroHelper.Registrar(ex, nameof(frmAreaAcesso) + ".AplicarIdioma");
            }
        }

        /// <summary>
        /// Sets every caption, header and tooltip from LanguageManager keys. Buttons that
        /// RemoverBotoesGravacaoSeletor took off the strip still get their text, because the fields
        /// keep the item objects.
        /// </summary>
        private void Idioma_AtualizarTextos()
        {
            // toolStrip1
            tsbSair.Text = LanguageManager.T("frmAreaAcesso_tsbSair_Text");
            tsbSalvarEnviar.Text = LanguageManager.T("frmAreaAcesso_tsbSalvarEnviar_Text");
            tsbGuardar.Text = LanguageManager.T("frmAreaAcesso_tsbGuardar_Text");
            tsbAdicinar.Text = LanguageManager.T("frmAreaAcesso_tsbAdicinar_Text");
            tsbAlterar.Text = LanguageManager.T("frmAreaAcesso_tsbAlterar_Text");
            tsbAlterar.ToolTipText = LanguageManager.T("frmAreaAcesso_tsbAlterar_ToolTipText");
            tsbExcluir.Text = LanguageManager.T("frmAreaAcesso_tsbExcluir_Text");
            tsbExcluir.ToolTipText = LanguageManager.T("frmAreaAcesso_tsbExcluir_ToolTipText");
            tsbSendUpload.Text = LanguageManager.T("frmAreaAcesso_tsbSendUpload_Text");
            tsbClearUpload.Text = LanguageManager.T("frmAreaAcesso_tsbClearUpload_Text");

            // dgvDatos
            Col1.HeaderText = LanguageManager.T("frmAreaAcesso_Col1_HeaderText");
            Col2.HeaderText = LanguageManager.T("frmAreaAcesso_Col2_HeaderText");
            Col3.HeaderText = LanguageManager.T("frmAreaAcesso_Col3_HeaderText");

            // panel1
            lbl_buscar.Text = LanguageManager.T("frmAreaAcesso_lbl_buscar_Text");

            // panel2
            label1.Text = LanguageManager.T("frmAreaAcesso_label1_Text");
            lbl_Descripcion.Text = LanguageManager.T("frmAreaAcesso_lbl_Descripcion_Text");
            lbl_Identificador.Text = LanguageManager.T("frmAreaAcesso_lbl_Identificador_Text");

            // form
            this.Text = LanguageManager.T("frmAreaAcesso_Form_Text");
            tsbRecuperarExcluido.Text = LanguageManager.T("frmAreaAcesso_tsbRecuperarExcluido_Text");
            tsbAtualizar.Text = LanguageManager.T("frmAreaAcesso_tsbAtualizar_Text");
            tsbAtualizar.ToolTipText = LanguageManager.T("frmAreaAcesso_tsbAtualizar_ToolTipText");
            tsbRecuperarExcluido.ToolTipText = LanguageManager.T("frmAreaAcesso_tsbRecuperarExcluido_ToolTipText");
            tsbExcluirPerm.ToolTipText = LanguageManager.T("frmAreaAcesso_tsbExcluirPerm_ToolTipText");
            tsbClearUpload.ToolTipText = LanguageManager.T("frmAreaAcesso_tsbClearUpload_ToolTipText");
            tsbAdicinar.ToolTipText = LanguageManager.T("frmAreaAcesso_tsbAdicinar_ToolTipText");
        }

        /// <summary>
        /// base.OnLoad raises the Load event first, so frmAreaAcesso_Load (opacity, panel
        /// visibility, button removal) runs before the captions are applied.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            AplicarIdioma();
        }
        #endregion

        #region Client Selected Event

        /// <summary>
        /// Payload of rowSelected: the text of grid columns 0, 1 and 2 of the double-clicked row,
        /// which hold the three values cargar put there.
        /// </summary>
        public class ClientSelectedEventArgs : EventArgs
        {
            public string dgvCell_0 { get; set; }
            public string dgvCell_1 { get; set; }
            public string dgvCell_2 { get; set; }
        }

        public delegate void ClientSelectedEventHandler(object sender, ClientSelectedEventArgs e);

        #endregion

        #region Hard Global Variables

        /// <summary>
        /// Shared by all instances because it is static. cargar copies it into the row template
        /// before each added row, so a change affects rows added afterwards in any open instance of
        /// this form.
        /// </summary>
        public static int ROW_HEIGTH = 20;

        /// <summary>
        /// Propriedade que define se os valores da celula serão enviados ao formulário pai quando estiver em modo de seleção.
        /// </summary>
        public bool SendCellValuesToParent { get; set; } = true;
        /// <summary>
        /// When false, dgv_CellDoubleClick returns at once, so neither the event nor the close
        /// happens.
        /// </summary>
        public bool ExecuteCellDoubleClick { get; set; } = true;

        #endregion

        #region Form Constructor

        /// <summary>
        /// Builds the form and loads the whole list, with an empty filter, before it is shown. The
        /// selector properties are still at their defaults here; they only take effect later, in
        /// Load.
        /// </summary>
        public frmAreaAcesso()
        {
            InitializeComponent();
            complexClass.aplicarCorSelecaoLinhaDataGrid(dgvDatos);

            // Atribui o manipulador de evento
            txt_Descricao.KeyPress += new KeyPressEventHandler(txt_Descricao_KeyPress);

            // Adiciona manipulador de eventos para o evento CellDoubleClick
            dgvDatos.CellDoubleClick += new DataGridViewCellEventHandler(dgv_CellDoubleClick);
            mclassTblAreaAcesso = new classTblAreaAcesso();
            elementList = new GetSetGlobal();
            vGetSetG = new List<GetSetGlobal>();
            this.elementListAreaAcesso = new GetSetGlobal();
            this.vGetSetGAreaAcesso = new List<GetSetGlobal>();
            this.cargar();
        }

        /// <summary>
        /// Same setup as the parameterless constructor, but sets SendCellValuesToParent before
        /// loading. Passing false keeps a double-click from raising rowSelected or closing the
        /// form.
        /// </summary>
        public frmAreaAcesso(bool sendCellValuesToParent)
        {
            this.InitializeComponent();
            complexClass.aplicarCorSelecaoLinhaDataGrid(dgvDatos);
            // Atribui o valor da propriedade pública
            this.SendCellValuesToParent = sendCellValuesToParent;
            txt_Descricao.KeyPress += new KeyPressEventHandler(txt_Descricao_KeyPress);
            dgvDatos.CellDoubleClick += new DataGridViewCellEventHandler(dgv_CellDoubleClick);
            mclassTblAreaAcesso = new classTblAreaAcesso();
            elementList = new GetSetGlobal();
            vGetSetG = new List<GetSetGlobal>();
            this.cargar();
        }

        #endregion

        #region Child Form functions

        /// <summary>
        /// Switch for selector mode: only a value above zero makes Load apply it and the two panel
        /// flags, and causes the write buttons to be removed.
        /// </summary>
        public double ChildFormOpacity { get; set; }
        /// <summary>
        /// Copied to pnl_edt.Visible once, in Load, and only in selector mode, so it must be set
        /// before the form is shown.
        /// </summary>
        public bool PanelEditVisible { get; set; }
        public bool PanelToolStripVisible { get; set; }

        // Declaração do evento no formulário pai
        public event ClientSelectedEventHandler rowSelected;

        /// <summary>
        /// In normal mode (ChildFormOpacity zero or below) the designer's opacity and panel
        /// visibility stay unchanged.
        /// </summary>
        private void frmAreaAcesso_Load(object sender, EventArgs e)
        {
            if (this.ChildFormOpacity > 0)
            {
                this.Opacity = ChildFormOpacity;
                this.pnl_edt.Visible = PanelEditVisible;
                this.pnl_toolStrip.Visible = PanelToolStripVisible;
            }
            // Runs after the visibility settings. It checks ChildFormOpacity again itself, so it
            // does nothing outside selector mode.
            RemoverBotoesGravacaoSeletor();
        }

        /// <summary>
        /// Takes the write actions off the strip so a selector cannot change data. Sair, Atualizar,
        /// ClearUpload, the progress bar, the label and the separator stay.
        /// </summary>
        private void RemoverBotoesGravacaoSeletor()
        {
            if (ChildFormOpacity <= 0)
            {
                return;
            }

            ToolStripItem[] botoesGravacao = new ToolStripItem[]
            {
                tsbAdicinar,
                tsbAlterar,
                tsbExcluir,
                tsbExcluirPerm,
                tsbRecuperarExcluido,
                tsbSalvarEnviar,
                tsbGuardar,
                tsbSendUpload
            };

            foreach (ToolStripItem botao in botoesGravacao)
            {
                // The Contains check makes the loop skip items that are already gone from the
                // strip.
                if (botao != null && toolStrip1.Items.Contains(botao))
                {
                    toolStrip1.Items.Remove(botao);
                }
            }
        }

        private void dgv_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (!ExecuteCellDoubleClick)
            {
                return;
            }

            // RowIndex is -1 for a header double-click, which is ignored.
            if (e.RowIndex >= 0)
            {
                // Obtém os valores das células da linha selecionada
                string cellValue0 = dgvDatos.Rows[e.RowIndex].Cells[0].Value.ToString();
                string cellValue1 = dgvDatos.Rows[e.RowIndex].Cells[1].Value.ToString();
                string cellValue2 = dgvDatos.Rows[e.RowIndex].Cells[2].Value.ToString();

                // With SendCellValuesToParent false, the cell values are read but nothing is
                // raised and the form stays open.
                if (this.SendCellValuesToParent)
                {
                    // Dispara o evento com os valores das células
                    OnClientSelected(new ClientSelectedEventArgs
                    {
                        dgvCell_0 = cellValue0,
                        dgvCell_1 = cellValue1,
                        dgvCell_2 = cellValue2
                    });

                    // The form closes only after every rowSelected handler has returned, so a
                    // parent handler still sees it open.
                    this.Close();
                }
            }
        }

        // Método que dispara o evento
        protected virtual void OnClientSelected(ClientSelectedEventArgs e)
        {
            // With no subscriber, nothing is raised and the double-click only closes the form.
            rowSelected?.Invoke(this, e);
        }
        #endregion

        /// <summary>
        /// Posicao de ranking por area de acesso (via ObterPosicaoRanking), com cache por ID
        /// para evitar repeticao na mesma passagem do grid/cor.
        /// </summary>
        private int ResolverPosicaoRankingPorAreaAcesso(int idAreaAcesso)
        {
            // Example: a grid with three rows for area 4 calls ObterPosicaoRanking once and reads
            // the cache twice. Entries are not removed in this class, so a reload or filter change
            // reuses the ranking first read for each id.
            if (_cachePosicaoRankingPorAreaAcesso.TryGetValue(idAreaAcesso, out int cached))
                return cached;

            var c = new complexClass();
            // A new complexClass is created on each cache miss. The result is stored whatever its
            // value, so zero or negative rankings are reused too.
            int posicao = c.ObterPosicaoRanking(idAreaAcesso);
            _cachePosicaoRankingPorAreaAcesso[idAreaAcesso] = posicao;
            return posicao;
        }

        private void cargar(string filtro = "")
        {
            // The grid is emptied before the query, so any selection is lost while the edit fields
            // keep their text.
            this.dgvDatos.Rows.Clear();
            this.dgvDatos.Refresh();

            // The bar steps only through 0, 50 and 100. Each Refresh repaints the strip, because
            // cargar runs synchronously on the UI thread.
            this.toolStripProgressBar.Value = 0;
            this.toolStripLabel.Text = "0%";
            toolStrip1.Refresh();

            this.vGetSetG.Clear();
            // Callers pass the filter already trimmed; the matching rule lives inside consulta.
            this.vGetSetG = this.mclassTblAreaAcesso.consulta(filtro);

            this.toolStripProgressBar.Value = 50;
            this.toolStripLabel.Text = "50%";
            toolStrip1.Refresh();

            // One helper instance serves every row of this pass.
            complexClass c = new complexClass();
            for (int i = 0; i < vGetSetG.Count(); i++)
            {
                int posicaoRankingAlvo = this.ResolverPosicaoRankingPorAreaAcesso(vGetSetG[i].id_area_acesso);
                int g_excluir = vGetSetG[i].ga_excluir;
                int g_ativo = vGetSetG[i].ga_ativo;

                // Passes the record index i and the grid's current row count, which differ once a
                // record has been skipped. Example: after records 0 and 1 are shown and record 2
                // is hidden, record 3 is checked with i=3 and a row count of 2.
                GetSetGlobal status = c.getVisibilidadeLinhaDataGrid(
                    i, posicaoRankingAlvo, g_excluir, g_ativo, dgvDatos.Rows.Count, _posicaoMatrizParteSistemaAreaAcesso);

                // Records with any other visibility value are skipped entirely, so the grid can
                // hold fewer rows than vGetSetG.
                if (status.visibilidadeLinhaDataGrid == 1)
                {
                    // Set before Add because the new row takes its height from the template at
                    // that moment.
                    dgvDatos.RowTemplate.Height = ROW_HEIGTH;
                    // Column order matters: Col1 gets id_grupo_acesso, Col2 ga_nome and Col3
                    // ga_comentario, and dgvDatos_CellClick and dgv_CellDoubleClick read them back
                    // in this order.
                    this.dgvDatos.Rows.Add(
                        vGetSetG[i].id_grupo_acesso,
                        vGetSetG[i].ga_nome,
                        vGetSetG[i].ga_comentario);
                    // The row just added is the last one, so Count - 1 addresses it when applying
                    // the color from the visibility check.
                    dgvDatos.Rows[dgvDatos.Rows.Count - 1].DefaultCellStyle.BackColor = status.statusLinhaColor;
                }
            }

            this.toolStripProgressBar.Value = 100;
            this.toolStripLabel.Text = "100%";
            toolStrip1.Refresh();
        }

        private void txt_buscar_TextChanged(object sender, EventArgs e)
        {
            // Reloads on every change of the search text, one full query per keystroke.
            this.cargar(this.txt_buscar.Text.Trim());
        }

        private void dgvDatos_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // Header clicks (RowIndex -1) are ignored.
            if (e.RowIndex >= 0)
            {
                // Obtém a linha inteira e exibe seu conteúdo
                DataGridViewRow row = dgvDatos.Rows[e.RowIndex];
                // Convert.ToString turns a null cell into an empty string, so the edit fields
                // never receive null. txt_Id is read-only, so this copy is how an id reaches it.
                this.txt_Id.Text = Convert.ToString(row.Cells["Col1"].Value);
                this.txt_Descricao.Text = Convert.ToString(row.Cells["Col2"].Value);
                this.txt_Comentario.Text = Convert.ToString(row.Cells["Col3"].Value);
            }
        }

        private void tsbAdicinar_Click(object sender, EventArgs e)
        {
            // The default button is No, so pressing Enter cancels.
            if (MessageBox.Show(LanguageManager.T("mb_19dbfdaab8"), LanguageManager.T(""), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
                return;

            // Fills elementList from the fields; with txt_Id empty, the id passed on is 0.
            this.cargarDatos();

            string g_nome = this.elementList.aa_nome;
            int iD_area_acesso = this.elementList.id_area_acesso;
            // Nothing is written unless this check, on the id and the trimmed name, reports no
            // duplicate.
            if (!this.mclassTblAreaAcesso.fa_verificaDuplicadoAreaAcesso(iD_area_acesso, g_nome))
            {
                var resultadoAgregar = this.mclassTblAreaAcesso.agregar(this.elementList);
                var agregou = resultadoAgregar.resultadoAgregarAreaAcesso;

                if (agregou)
                {
                    // Runs only after agregar reports success, so the permission-and-role rows are
                    // added for a record that is already saved.
                    this.mclassTblAreaAcesso.AdicionarAreaAcessoPermissaoPostoRole(this.elementList);
                    // Calls cargar() without the search text, so the grid shows the unfiltered
                    // list even while txt_buscar still holds a filter.
                    this.cargar();
                    this.limparDatos();
                }
                else
                {
                    MessageBox.Show(LanguageManager.T("mb_3af0322306"), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            else
            {
                MessageBox.Show(LanguageManager.T("mb_b468154366") + LanguageManager.T("") + LanguageManager.T("") + LanguageManager.T(""), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// txt_Id is read-only and only filled by dgvDatos_CellClick or cleared, so int.Parse gets
        /// either Col1's text or nothing. Example: selecting a row whose Col1 is "12" gives
        /// id_area_acesso 12; an empty field gives 0.
        /// </summary>
        private void cargarDatos()
        {
            if (this.txt_Id.Text.Trim() != "")
                this.elementList.id_area_acesso = int.Parse(this.txt_Id.Text.Trim());
            else
                this.elementList.id_area_acesso = 0;

            // Name and comment are stored trimmed; they are uppercased by the KeyPress handler as
            // they are typed.
            this.elementList.aa_nome = this.txt_Descricao.Text.Trim();
            this.elementList.aa_comentario = this.txt_Comentario.Text.Trim();
        }

        /// <summary>
        /// Also runs after every successful write, so no id stays selected and the next Add starts
        /// from 0.
        /// </summary>
        private void limparDatos()
        {
            txt_Id.Text = "";
            txt_Descricao.Text = "";
            txt_Comentario.Text = "";
        }

        /// <summary>
        /// Keeps the current search filter, unlike the reload after a write.
        /// </summary>
        private void tsbAtualizar_Click(object sender, EventArgs e)
        {
            this.cargar(this.txt_buscar.Text.Trim());
        }

        private void tsbSair_Click(object sender, EventArgs e)
        {
            // Fecha a janela
            this.Close();
        }

        /// <summary>
        /// Clears only the id and the description; txt_Comentario keeps its text.
        /// </summary>
        private void tsbClearUpload_Click(object sender, EventArgs e)
        {
            txt_Id.Text = "";
            txt_Descricao.Text = "";
        }

        private void tsbAlterar_Click(object sender, EventArgs e)
        {
            // Validation runs before the confirmation, so an empty description is rejected without
            // asking.
            if (!this.validaDados())
                return;
            // Anything but Yes cancels, including Enter on the default No button.
            if (MessageBox.Show(LanguageManager.T("mb_6682612c56"), LanguageManager.T(""), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != System.Windows.Forms.DialogResult.Yes)
                return;

            this.cargarDatos();

            string g_nome = this.elementList.aa_nome;
            int iD_area_acesso = this.elementList.id_area_acesso;
            // Same duplicate check as Add, using the id of the selected row.
            if (!this.mclassTblAreaAcesso.fa_verificaDuplicadoAreaAcesso(iD_area_acesso, g_nome))
            {
                bool resultado = this.mclassTblAreaAcesso.alterar(this.elementList);
                if (resultado)
                {
                    this.cargar();
                    this.limparDatos();
                }
                else
                {
                    MessageBox.Show(LanguageManager.T(""), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            else
            {
                MessageBox.Show(LanguageManager.T("mb_b468154366") + LanguageManager.T("") + LanguageManager.T("") + LanguageManager.T(""));
            }
        }

        private void tsbExcluir_Click(object sender, EventArgs e)
        {
            if (!this.validaDados())
                return;

            if (MessageBox.Show(LanguageManager.T(""), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != System.Windows.Forms.DialogResult.Yes)
                return;

            // The id comes from the selected row; with no row selected but a description typed, it
            // is 0.
            this.cargarDatos();

            int iD_area_acesso = this.elementList.id_area_acesso;

            // Executar ambas as funções separadamente
            bool excluirResult = this.mclassTblAreaAcesso.excluir(this.elementList);
            // The && short-circuits, so the role-permission rows are only updated when excluir has
            // succeeded. If excluir succeeds and this call fails, the record stays changed and the
            // error message is still shown.
            bool updateResult = excluirResult && this.mclassTblAreaAcesso.AlteraLinhasPorIdAreaAcessoPermissaoPostorExcluirRole(iD_area_acesso);

            // Verificar se ambas as operações foram bem-sucedidas
            if (excluirResult && updateResult)
            {
                this.cargar(); // Recarregar os dados
                this.limparDatos(); // Limpar os dados após a exclusão
            }
            else
            {
                MessageBox.Show(LanguageManager.T(""), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void tsbRecuperarExcluido_Click(object sender, EventArgs e)
        {
            // Recupera a área de acesso excluída. Se o nome já estiver em uso por outra área ativa,
            // o operador escolhe entre recuperar com novo nome ou excluir permanentemente.
            if (this.txt_Id.Text.Trim() == "")
            {
                // Without a selected row there is no id to recover.
                MessageBox.Show(LanguageManager.T("mb_11286bc617"), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            this.cargarDatos();
            int iD_area_acesso = this.elementList.id_area_acesso;

            // Reads the record again from the database rather than from the grid, so the checks
            // below use the stored deletion flag and name.
            var area = this.mclassTblAreaAcesso.consultarAreaAcessoPorId(iD_area_acesso);
            if (area == null)
            {
                MessageBox.Show(LanguageManager.T("mb_81793b09cf"), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            // Only a record whose ga_excluir is 1 can be recovered; any other value just shows a
            // message.
            if (area.ga_excluir != 1)
            {
                MessageBox.Show(LANLENOR.Class.LanguageManager.T(""), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // When no active area already uses this name, the record comes back unchanged after
            // one confirmation.
            if (!this.mclassTblAreaAcesso.fa_VerificaDuplicadoAreaAcessoAtivo(iD_area_acesso, area.ga_nome))
            {
                if (MessageBox.Show(LANLENOR.Class.LanguageManager.T("mb_a324da4876"), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                {
                    return;
                }

                // The record is recovered first; && skips the role-permission rows if that fails.
                // A failure of either step shows the same error.
                if (this.mclassTblAreaAcesso.recuperarExcluidoAreaAcesso(iD_area_acesso)
                    && this.mclassTblAreaAcesso.RecuperaLinhasPorIdAreaAcessoPermissaoPostoRecuperarRole(iD_area_acesso))
                {
                    this.cargar();
                    this.limparDatos();
                }
                else
                {
                    MessageBox.Show(LanguageManager.T("mb_81793b09cf"), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                return;
            }

            // On a name clash there are three choices, with Cancel (the third button) as default.
            // Yes renames and recovers, No offers permanent deletion, and Cancel or closing leaves
            // everything unchanged.
            DialogResult escolha = MessageBox.Show(
                LANLENOR.Class.LanguageManager.T("mb_a0578b28ae") + area.ga_nome + "'.\n" +
                LANLENOR.Class.LanguageManager.T("") + LANLENOR.Class.LanguageManager.T("") + LANLENOR.Class.LanguageManager.T("") + LANLENOR.Class.LanguageManager.T(""),
                GlobalVariables.g_TextoGeralMensagem,
                MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button3);

            if (escolha == DialogResult.Yes)
            {
                RenomearERecuperarAreaAcesso(iD_area_acesso, area.ga_nome);
                return;
            }
            if (escolha == DialogResult.No)
            {
                ExcluirPermanenteAreaAcessoRecuperacaoBloqueada(iD_area_acesso);
            }
        }

        /// <summary>
        /// Loops until the operator gives a name that no active area uses, or gives up. InputBox
        /// returns an empty string on Cancel, so Cancel and a blank entry both end here with
        /// nothing changed. The name is trimmed and uppercased, so "  sala a " is checked and
        /// stored as "SALA A".
        /// </summary>
        private void RenomearERecuperarAreaAcesso(int idAreaAcesso, string nomeAtual)
        {
            string novoNome;
            while (true)
            {
                novoNome = Microsoft.VisualBasic.Interaction.InputBox(
                    LANLENOR.Class.LanguageManager.T("mb_e80cf7991e"),
                    GlobalVariables.g_TextoGeralMensagem,
                    nomeAtual).Trim().ToUpper();

                if (novoNome == "")
                {
                    return; // Operador desistiu — nada foi alterado.
                }
                // Uses the same check, with the id being recovered, that detected the clash.
                if (!this.mclassTblAreaAcesso.fa_VerificaDuplicadoAreaAcessoAtivo(idAreaAcesso, novoNome))
                {
                    break;
                }
                MessageBox.Show(LANLENOR.Class.LanguageManager.T("") + novoNome + LANLENOR.Class.LanguageManager.T(""),
                    GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            // The record is recovered under its new name first; && skips the role-permission rows
            // when that fails.
            if (this.mclassTblAreaAcesso.recuperarExcluidoComNovoNomeAreaAcesso(idAreaAcesso, novoNome)
                && this.mclassTblAreaAcesso.RecuperaLinhasPorIdAreaAcessoPermissaoPostoRecuperarRole(idAreaAcesso))
            {
                this.cargar();
                this.limparDatos();
            }
            else
            {
                MessageBox.Show(LanguageManager.T("mb_81793b09cf"), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Offered when recovery is blocked by a name clash. It asks once more, with No as the
        /// default.
        /// </summary>
        private void ExcluirPermanenteAreaAcessoRecuperacaoBloqueada(int idAreaAcesso)
        {
            if (MessageBox.Show(LANLENOR.Class.LanguageManager.T(""), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
            {
                return;
            }

            // Uses the same table, key column, link map and association list as
            // tsbExcluirPerm_Click, but without the pre-check that lists links. Any status other
            // than Excluido, including a block by links, shows one error message.
            if (new complexClass().excluirPermanenteComGuardaVinculos("area_acesso", "id_area_acesso", idAreaAcesso, _mapaVinculosInternosAreaAcesso, _associacoesExclusaoAreaAcesso).Status == StatusExclusaoPermanente.Excluido)
            {
                this.cargar();
                this.limparDatos();
            }
            else
            {
                MessageBox.Show(LanguageManager.T(""), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Only the description is checked. With no row selected, change and delete receive id 0
        /// from cargarDatos.
        /// </summary>
        private bool validaDados()
        {
            if (this.txt_Descricao.Text.Trim() == "")
            {
                MessageBox.Show(LanguageManager.T(""));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Shared by txt_Descricao and txt_Comentario. It uppercases lowercase letters as they are
        /// typed and leaves other keys alone.
        /// </summary>
        private void txt_Descricao_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Verifica se o caracter é uma letra minúscula
            if (char.IsLower(e.KeyChar))
            {
                e.KeyChar = char.ToUpper(e.KeyChar);
            }
        }

        // ==============================================================
        // tsbExcluirPerm — APAGAMENTO FÍSICO (DELETE), não UPDATE ga_excluir.
        // É diferente da "Excluir área de acesso" (UPDATE ga_excluir=1): lá o
        // registro fica no banco e é recuperável com "Recuperar área de acesso".
        // Aqui a exclusão é bloqueada enquanto houver vínculos internos.
        // ==============================================================
        private void tsbExcluirPerm_Click(object sender, EventArgs e)
        {
            // Mesma validação da "Excluir área de acesso".
            if (!this.validaDados())
                return;

            // The id comes from the selected row, and both link checks below refer to it.
            this.cargarDatos();
            int iD_area_acesso = this.elementList.id_area_acesso;

            // Se a consulta de vínculos não puder ser feita, o operador é informado e a
            // exclusão é cancelada.
            var resultadoConsulta = new complexClass().consultarVinculosInternos(_mapaVinculosInternosAreaAcesso, iD_area_acesso);
            // Any status other than Ok cancels before the operator is asked anything.
            if (resultadoConsulta.Status != StatusConsultaVinculos.Ok)
            {
                MessageBox.Show(
                    LANLENOR.Class.LanguageManager.T(""),
                    GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            var vinculos = resultadoConsulta.Vinculos;
            // Pre-check: existing links are listed and the delete is not offered.
            if (vinculos.Count > 0)
            {
                MessageBox.Show(
                    LANLENOR.Class.LanguageManager.T("") + LANLENOR.Class.LanguageManager.T("") + complexClass.FormatarListaVinculos(vinculos),
                    GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // The default button is No, so Enter cancels.
            if (MessageBox.Show(
                    LANLENOR.Class.LanguageManager.T(""),
                    GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != System.Windows.Forms.DialogResult.Yes)
                return;

            // excluirPermanenteComGuardaVinculos verifica os vínculos internos antes do DELETE.
            var resultado = new complexClass().excluirPermanenteComGuardaVinculos(
                "area_acesso",
                "id_area_acesso",
                iD_area_acesso,
                _mapaVinculosInternosAreaAcesso,
                _associacoesExclusaoAreaAcesso);

            // Only a successful delete reloads the grid and clears the fields; every other status
            // leaves them as they are.
            if (resultado.Status == StatusExclusaoPermanente.Excluido)
            {
                this.cargar();
                this.limparDatos();
            }
            else if (resultado.Status == StatusExclusaoPermanente.BloqueadoPorVinculos)
            {
                // The guarded delete checks links again just before deleting, so this branch
                // reports links found at that point. With an empty list, a generic text is shown
                // instead.
                string msg = resultado.Vinculos.Count > 0
                    ? (LANLENOR.Class.LanguageManager.T("mb_7110f0372c") + complexClass.FormatarListaVinculos(resultado.Vinculos))
                    : LANLENOR.Class.LanguageManager.T("");
                MessageBox.Show(msg, GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            else if (resultado.Status == StatusExclusaoPermanente.FalhaVerificacao)
            {
                // The link check failed during the delete; this is shown as a warning rather than
                // an error.
                MessageBox.Show(
                    LANLENOR.Class.LanguageManager.T(""),
                    GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            else
            {
                // Any other status falls through to a single error message.
                MessageBox.Show(LANLENOR.Class.LanguageManager.T(""), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        // Mapa literal das dependências internas.
        private static readonly VinculoInternoDef[] _mapaVinculosInternosAreaAcesso =
        {
            VinculoInternoDef.Direto(LANLENOR.Class.LanguageManager.T(""), "login_password", "lp_fk_id_area_acesso"),
            VinculoInternoDef.Direto(LANLENOR.Class.LanguageManager.T("tx_f584fec3fb"), "registro_dispositivo", "rd_id_area_acesso")
        };
        /// <summary>
        /// Passed only to excluirPermanenteComGuardaVinculos, never to consultarVinculosInternos,
        /// so role_permissao_posto never appears in the pre-check list. Both static arrays are
        /// built once per run, so the link labels from LanguageManager.T are translated once and
        /// are not refreshed by AplicarIdioma.
        /// </summary>
        private static readonly AssociacaoExclusaoDef[] _associacoesExclusaoAreaAcesso =
        {
            AssociacaoExclusaoDef.Por("role_permissao_posto", "rpp_id_area_acesso")
        };
    }
}
