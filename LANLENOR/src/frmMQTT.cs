/*
 * Shows client records from the store behind classTblMQTT in a read-only grid that can be filtered
 * by a search box. An edit panel holds an uppercase name and unit, and the toolbar runs add,
 * alter, soft delete, restore and permanent delete against those records. A grid click copies the
 * row into the boxes and stores its id in the shared elementList. Every write reads the boxes into
 * elementList, calls the data class and, on success, reloads the grid and clears the boxes.
 * Double-clicking a row raises ClientSelected and closes the form, so an opener can use it as a
 * picker.
 */
using Newtonsoft.Json.Linq;
using LANLENOR.Class;
using LANLENOR.GetSetManagement;
using LANLENOR.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Windows.Forms;
using Velopack.Locators;
using static gv.GlobalVariables;
namespace LANLENOR
{
    public partial class frmMQTT : Form, IFormularioTraduzivel
    {
        /// <summary>
        /// Entry point required by IFormularioTraduzivel. Any exception from the text lookups is
        /// logged through ErroHelper under "frmMQTT.AplicarIdioma" and not rethrown, so a bad key
        /// does not stop the form from loading or switching language.
        /// </summary>
        public void AplicarIdioma()
        {
            try
            {
                Idioma_AtualizarTextos();
            }
            catch (Exception ex) { ErroHelper.Registrar(ex, nameof(frmMQTT) + ".AplicarIdioma"); }
        }

        /// <summary>
        /// Overwrites the texts applied from resources in InitializeComponent, so it must run after
        /// the constructor. Controls not set here keep their resource text: label9, statusConexao,
        /// button1 and the three access-related grid column headers.
        /// </summary>
        private void Idioma_AtualizarTextos()
        {
            label5.Text = LanguageManager.T("frmMQTT_label5_Text");
            label4.Text = LanguageManager.T("frmMQTT_label4_Text");
            label3.Text = LanguageManager.T("frmMQTT_label3_Text");
            label2.Text = LanguageManager.T("frmMQTT_label2_Text");
            label8.Text = LanguageManager.T("frmMQTT_label8_Text");
            label6.Text = LanguageManager.T("frmMQTT_label6_Text");
            label1.Text = LanguageManager.T("frmMQTT_label1_Text");

            Id.HeaderText = LanguageManager.T("frmMQTT_Id_HeaderText");
            Cliente.HeaderText = LanguageManager.T("frmMQTT_Cliente_HeaderText");
            cli_unidade.HeaderText = LanguageManager.T("frmMQTT_cli_unidade_HeaderText");

            // The exit button uses a shared key marked with '@' instead of a key specific to this
            // form.
            tsbSair.Text = LanguageManager.T("@Sair");
            tsbSalvarEnviar.Text = LanguageManager.T("frmMQTT_tsbSalvarEnviar_Text");
            tsbGuardar.Text = LanguageManager.T("frmMQTT_tsbGuardar_Text");
            tsbAdicinar.Text = LanguageManager.T("frmMQTT_tsbAdicinar_Text");
            tsbAlterar.Text = LanguageManager.T("frmMQTT_tsbAlterar_Text");
            tsbAlterar.ToolTipText = LanguageManager.T("frmMQTT_tsbAlterar_ToolTipText");
            tsbExcluir.Text = LanguageManager.T("frmMQTT_tsbExcluir_Text");
            tsbExcluir.ToolTipText = LanguageManager.T("frmMQTT_tsbExcluir_ToolTipText");
            tsbSendUpload.Text = LanguageManager.T("frmMQTT_tsbSendUpload_Text");
            tsbClearUpload.Text = LanguageManager.T("frmMQTT_tsbClearUpload_Text");
            this.Text = LanguageManager.T("frmMQTT_Form_Text");

            tsbRecuperarExcluido.Text = LanguageManager.T("frmMQTT_tsbRecuperarExcluido_Text");
            tsbAtualizar.Text = LanguageManager.T("frmMQTT_tsbAtualizar_Text");
            tsbAtualizar.ToolTipText = LanguageManager.T("frmMQTT_tsbAtualizar_ToolTipText");
            tsbRecuperarExcluido.ToolTipText = LanguageManager.T("frmMQTT_tsbRecuperarExcluido_ToolTipText");
            tsbExcluirPerm.ToolTipText = LanguageManager.T("frmMQTT_tsbExcluirPerm_ToolTipText");
            tsbClearUpload.ToolTipText = LanguageManager.T("frmMQTT_tsbClearUpload_ToolTipText");
            tsbAdicinar.ToolTipText = LanguageManager.T("frmMQTT_tsbAdicinar_ToolTipText");
        }

        /// <summary>
        /// base.OnLoad raises Load first, so frmMQTT_Load fills the toolbar and grid before
        /// translated texts are applied.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            AplicarIdioma();
        }
        /// <summary>
        /// When false, double-clicking a row does nothing: ClientSelected is not raised and the
        /// form stays open. It defaults to true.
        /// </summary>
        public bool ExecuteCellDoubleClick { get; set; } = true;

        /// <summary>
        /// Data access object for the grid query and for every add, alter, delete and restore call.
        /// </summary>
        classTblMQTT mclassTblMQTT;
        /// <summary>
        /// Single record reused by all actions. cli_id_client is set only by a grid click, and
        /// cli_nome and cli_unidade are set only by CargarDatosCliente. Clearing the boxes leaves
        /// the id in place, so the last clicked id is kept until another row is clicked.
        /// </summary>
        GetSetGlobal elementList;  
        /// <summary>
        /// Rows returned by the last query. cargar replaces it each time it runs.
        /// </summary>
        List<GetSetGlobal> mGetSetGlobal;
        /// <summary>
        /// Carries the text of grid cells 1 and 0 (the Cliente and Id columns) as strings, not as
        /// typed values.
        /// </summary>
        public class ClientSelectedEventArgs : EventArgs
        {
            public string ClientName { get; set; }
            public string ClientId { get; set; }
        }
        public delegate void ClientSelectedEventHandler(object sender, ClientSelectedEventArgs e);
        /// <summary>
        /// Applied to RowTemplate before each row is added, so a change affects rows added after
        /// it.
        /// </summary>
        public static int ROW_HEIGTH = 20;

        // Mapa de vínculos internos do cliente (cliente excluído permanente).
        private static readonly VinculoInternoDef[] _mapaVinculosInternosCliente =
        {
            VinculoInternoDef.Direto(LanguageManager.T("@Produto"), "codigo_produto", "cp_fk_id_cliente"),
            VinculoInternoDef.Direto(LanguageManager.T("@Arquivo"), "arquivo", "arquivo_fk_id_cliente"),
            VinculoInternoDef.Direto(LanguageManager.T("@DesenhoTecnico"), "desenho_tecnico", "desenho_fk_id_cliente"),
            VinculoInternoDef.Direto(LanguageManager.T("mb_d121881ac7"), "ordem_compra", "oc_id_cliente"),
            VinculoInternoDef.Direto(LanguageManager.T("mb_9fabfdc542"), "ordem_compra2", "oc_id_cliente"),
            VinculoInternoDef.Direto(LanguageManager.T("@Peca"), "produto", "pdt_id_cliente"),
        };
        /// <summary>
        /// InitializeComponent must run first because every later line touches designer controls.
        /// The double-click handler is attached here in code, and the data objects are created
        /// before Load uses them.
        /// </summary>
        public frmMQTT()
        {
            InitializeComponent();
            complexClass.aplicarCorSelecaoLinhaDataGrid(dgvDatos);
            dgvDatos.CellDoubleClick += dgvDatos_CellDoubleClick;
            mclassTblMQTT = new classTblMQTT();
            elementList = new GetSetGlobal();
            mGetSetGlobal = new List<GetSetGlobal>();
            txtDescricao.TextChanged += Txt_frmMQTT_Descricao_TextChanged;
            txtUnidade.TextChanged += TxtfrmMQTTUnidade_TextChanged;
        }

        /// <summary>
        /// Assigning Text moves the caret to the start, so SelectionStart is set back to the end to
        /// keep typing natural. Typing "ab" gives "AB" with the caret at 2.
        /// </summary>
        private void Txt_frmMQTT_Descricao_TextChanged(object sender, EventArgs e)
        {
            txtDescricao.Text = txtDescricao.Text.ToUpper();
            txtDescricao.SelectionStart = txtDescricao.Text.Length;
          }
        /// <summary>
        /// Same uppercase handling for the unit box. Text filled in by code, such as from a grid
        /// click, also ends up uppercase.
        /// </summary>
        private void TxtfrmMQTTUnidade_TextChanged(object sender, EventArgs e)
        {
            txtUnidade.Text = txtUnidade.Text.ToUpper();
            txtUnidade.SelectionStart = txtUnidade.Text.Length;
        }
        /// <summary>
        /// Set by the opener before the form is shown. Load applies it only when it is above zero,
        /// and then also applies PanelEditVisible. With the default of 0, the designer opacity of
        /// 0.95 and a visible edit panel stay in effect.
        /// </summary>
        public double ChildFormOpacity { get; set; }
        public bool PanelEditVisible { get; set; }
        public bool PanelToolStripVisible { get; set; }
        /// <summary>
        /// Raised from a row double-click just before the form closes.
        /// </summary>
        public event ClientSelectedEventHandler ClientSelected;


        /// <summary>
        /// Order matters: toolbar visibility is set from the logged-in user's access area, then the
        /// grid is filled with no filter. The opener's opacity and panel settings are applied last.
        /// </summary>
        private async void frmMQTT_Load(object sender, EventArgs e)
        {
            cargarBotao();
            cargar();
            if (ChildFormOpacity > 0)
            {
                this.Opacity = ChildFormOpacity;
                pnl_frmMQTT_edt.Visible = PanelEditVisible;
            }
        }



        /// <summary>
        /// RowIndex is -1 for the header, so the check skips header clicks. The cells are read by
        /// position, so reordering columns in the designer changes which values are sent.
        /// </summary>
        private void dgvDatos_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (!ExecuteCellDoubleClick) return;
            if (e.RowIndex >= 0)
            {
                var clientName = dgvDatos.Rows[e.RowIndex].Cells[1].Value.ToString();
                var clientId = dgvDatos.Rows[e.RowIndex].Cells[0].Value.ToString();
                OnClientSelected(new ClientSelectedEventArgs { ClientName = clientName, ClientId = clientId });
                this.Close();

            }
        }
        /// <summary>
        /// The null-conditional call means nothing happens when no handler is attached. Subclasses
        /// can override it to act before or instead of raising the event.
        /// </summary>
        protected virtual void OnClientSelected(ClientSelectedEventArgs e)
        {
            ClientSelected?.Invoke(this, e);
        }

        /// <summary>
        /// Visibility comes from complexClass for the fixed arguments 2, 1, 1 and the global access
        /// area of the logged-in user. The five CRUD buttons are then shown or hidden from the
        /// result.
        /// </summary>
        private void cargarBotao()
        {
            int visReferencia = 2;
            int visProjeto = 1;
            int visPeca = 1;
            int idAreaAcesso = gv.GlobalVariables.g_IdAreaAcesso;
            complexClass c = new complexClass();
            bool visibilidadeTSBbAdicinar = c.getVisibilidadeBotoesCRUDSistema(visReferencia, visProjeto, visPeca, idAreaAcesso).visibilidadeTSBbAdicinar;
            bool visibilidadeTSBAlterar = c.getVisibilidadeBotoesCRUDSistema(visReferencia, visProjeto, visPeca, idAreaAcesso).visibilidadeTSBAlterar;
            bool visibilidadeTSBExcluir = c.getVisibilidadeBotoesCRUDSistema(visReferencia, visProjeto, visPeca, idAreaAcesso).visibilidadeTSBExcluir;
            bool visibilidadeTSBExcluirPerm = c.getVisibilidadeBotoesCRUDSistema(visReferencia, visProjeto, visPeca, idAreaAcesso).visibilidadeTSBExcluirPerm;
            tsbAdicinar.Visible = c.getVisibilidadeBotoesCRUDSistema(visReferencia, visProjeto, visPeca, idAreaAcesso).visibilidadeTSBbAdicinar;
            tsbAlterar.Visible = c.getVisibilidadeBotoesCRUDSistema(visReferencia, visProjeto, visPeca, idAreaAcesso).visibilidadeTSBAlterar;
            tsbExcluir.Visible = c.getVisibilidadeBotoesCRUDSistema(visReferencia, visProjeto, visPeca, idAreaAcesso).visibilidadeTSBExcluir;
            tsbExcluirPerm.Visible = c.getVisibilidadeBotoesCRUDSistema(visReferencia, visProjeto, visPeca, idAreaAcesso).visibilidadeTSBExcluirPerm;
            tsbRecuperarExcluido.Visible = c.getVisibilidadeBotoesCRUDSistema(visReferencia, visProjeto, visPeca, idAreaAcesso).visibilidadeTSBRecuperarExcluido;
        }


        
        /// <summary>
        /// Clears the grid and queries records that match the filter. For each record it gets a
        /// ranking position from that record's access area. getVisibilidadeLinhaDataGrid combines
        /// the ranking with the exclusion and active flags and decides whether the row is shown and
        /// what colour it gets. Whether deleted or inactive records appear is decided there, not in
        /// this form.
        /// </summary>
        private void cargar(string filtro = "")
        {
            int cli_excluir;
            int cli_ativo;
            int rows;
            dgvDatos.Rows.Clear();
            dgvDatos.Refresh();

            mGetSetGlobal.Clear();
            mGetSetGlobal = mclassTblMQTT.consultaGetSetGlobal(filtro);
            complexClass c = new complexClass();
            for (int i = 0; i < mGetSetGlobal.Count(); i++)
            {
                dgvDatos.RowTemplate.Height = ROW_HEIGTH;
                int id_area = mGetSetGlobal[i].lp_fk_id_area_acesso;
                int visibilidadeUsuarioPorRanking = c.ObterPosicaoRanking(id_area);
                var element = mGetSetGlobal[i];
                
                cli_excluir = mGetSetGlobal[i].cli_excluir;
                cli_ativo = mGetSetGlobal[i].cli_ativo;
                // This is the row count before the current record is added. With three rows
                // already shown, the fourth visible record is checked with rows = 3.
                rows = dgvDatos.Rows.Count;
                GetSetGlobal r = c.getVisibilidadeLinhaDataGrid(i, visibilidadeUsuarioPorRanking, cli_excluir, cli_ativo, rows);
                if (r.visibilidadeLinhaDataGrid == 1)
                {
                    mclassTblMQTT.AdicionarLinhaAoDataGridView(dgvDatos, element);
                    // Colours the last grid row, which is taken to be the one
                    // AdicionarLinhaAoDataGridView just added.
                    dgvDatos.Rows[dgvDatos.Rows.Count - 1].DefaultCellStyle.BackColor = r.statusLinhaColor;
                }
            }

        }

        private void txt_frmMQTT_buscar_TextChanged(object sender, EventArgs e)
        {
            cargar(txt_frmMQTT_buscar.Text.Trim());

        }

        /// <summary>
        /// Each keystroke reloads the grid with the trimmed text. For example, "  ab " filters on
        /// "ab", and an empty box reloads every record.
        /// </summary>
        private void txt_frmMQTT_buscar_TextChanged_1(object sender, EventArgs e)
        {
            cargar(txt_frmMQTT_buscar.Text.Trim());
        }

        /// <summary>
        /// Uses the row's own access area, not the user's, to decide which buttons are shown for
        /// the selected client. Convert.ToString turns a null cell into "" and Convert.ToInt32
        /// turns it into 0, so blank cells give empty boxes and id 0. Filling the boxes also runs
        /// the uppercase handlers.
        /// </summary>
        private void dgvDatos_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            int visReferencia = 2;
            int visProjeto = 1;
            int visPeca =  1;
            complexClass c = new complexClass();
            if (e.RowIndex >= 0)
            {

                DataGridViewRow selectedRow = dgvDatos.Rows[e.RowIndex];
                txtDescricao.Text = Convert.ToString(selectedRow.Cells["Cliente"].Value);
                txtUnidade.Text = Convert.ToString(selectedRow.Cells["cli_unidade"].Value);
                int area_acesso_cod = Convert.ToInt32(selectedRow.Cells["lp_fk_id_area_acesso"].Value);
                elementList.cli_id_client = Convert.ToInt32(selectedRow.Cells["Id"].Value);
                tsbAdicinar.Visible = c.getVisibilidadeBotoesCRUDSistema(visReferencia, visProjeto, visPeca, area_acesso_cod).visibilidadeTSBbAdicinar;
                tsbAlterar.Visible = c.getVisibilidadeBotoesCRUDSistema(visReferencia, visProjeto, visPeca, area_acesso_cod).visibilidadeTSBAlterar;
                tsbExcluir.Visible = c.getVisibilidadeBotoesCRUDSistema(visReferencia, visProjeto, visPeca, area_acesso_cod).visibilidadeTSBExcluir;
                tsbExcluirPerm.Visible = c.getVisibilidadeBotoesCRUDSistema(visReferencia, visProjeto, visPeca, area_acesso_cod).visibilidadeTSBExcluirPerm;
                tsbRecuperarExcluido.Visible = c.getVisibilidadeBotoesCRUDSistema(visReferencia, visProjeto, visPeca, area_acesso_cod).visibilidadeTSBRecuperarExcluido;
            }
        }
        /// <summary>
        /// The confirmation defaults to No (Button2). This path has no empty-name check, unlike
        /// alter and delete. Both duplicate lookups are limited to the logged-in user's company.
        /// </summary>
        private void tsbAdicinar_Click(object sender, EventArgs e)
        {
            DialogResult question = MessageBox.Show(LanguageManager.T("mb_19dbfdaab8"), LanguageManager.T("@Aviso"), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
            if (question == DialogResult.No) { return; }
            else
            {
                CargarDatosCliente();
                complexClass c = new complexClass();
                List<Tuple<string, string, string>> conditions = new List<Tuple<string, string, string>>
                {
                    new Tuple<string, string, string>("cli_nome", "=", elementList.cli_nome),
                    new Tuple<string, string, string>("cli_fk_empresa", "=", gv.GlobalVariables.id_empresaUsuarioLogado.ToString())
                };
                List<Tuple<string, string, string>> conditions2 = new List<Tuple<string, string, string>>
                {
                    new Tuple<string, string, string>("cli_unidade", "=", elementList.cli_unidade),
                    new Tuple<string, string, string>("cli_fk_empresa", "=", gv.GlobalVariables.id_empresaUsuarioLogado.ToString())
                };
                bool client_name = c.fa_EntidadeExiste("client", conditions);
                bool client_unity = c.fa_EntidadeExiste("client", conditions2);
                c.fa_EntidadeExisteTesteLevenshtein("client", conditions);
                c.fa_EntidadeExisteTesteLevenshtein("client", conditions2);
                // The four clauses reduce to this rule: add when no client with this name exists,
                // or when the name exists but a non-empty unit does not. Example: "ACME" exists
                // and unit "SP" is new, so it is added. "ACME" exists and the unit is empty, so it
                // is refused. "ACME" exists with unit "SP", so it is refused.
                if ((!client_name && elementList.cli_unidade == "") || (!client_name && elementList.cli_unidade != "") || (client_name && !client_unity && elementList.cli_unidade != "") || (!client_name && client_unity))
                {
                    if (mclassTblMQTT.agregarCliente(elementList))
                    {
                        cargar();
                        LimpiarDatosCliente();
                    }
                    else MessageBox.Show(LanguageManager.T("@AOperacaoNaoPermitidaPorFavor"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    // Nothing is written on this branch. Only an information box is shown.
                    MessageBox.Show(LanguageManager.T("@Cliente"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }

        }
        /// <summary>
        /// Copies the already-uppercase box texts into elementList. cli_id_client is left as the
        /// grid click set it.
        /// </summary>
        private void CargarDatosCliente()
        {
            elementList.cli_nome = txtDescricao.Text;
            elementList.cli_unidade = txtUnidade.Text;
        }
        /// <summary>
        /// Clears only the boxes. The id in elementList is not reset.
        /// </summary>
        private void LimpiarDatosCliente()
        {
            txtDescricao.Text = "";
            txtUnidade.Text = "";
        }
        /// <summary>
        /// Reloads using the current search text, so the active filter is kept.
        /// </summary>
        private void tsbAtualizar_Click(object sender, EventArgs e)
        {
            cargar(txt_frmMQTT_buscar.Text.Trim());
        }

        private void tsbSair_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Has the same effect as LimpiarDatosCliente and limparDatos: both boxes are cleared and
        /// the stored id is kept.
        /// </summary>
        private void tsbClearUpload_Click(object sender, EventArgs e)
        {
            txtDescricao.Text = "";
            txtUnidade.Text = "";
        }

        /// <summary>
        /// Needs a non-empty name first. The duplicate rule is the same as for add, but both
        /// lookups exclude the client's own id with "!=". Example: saving client 7 as "ACME" finds
        /// only other rows named "ACME", so keeping its own name is not counted as a duplicate.
        /// </summary>
        private void tsbAlterar_Click(object sender, EventArgs e)
        {
            if (!validaDados()) return;

            DialogResult question = MessageBox.Show(LanguageManager.T("mb_6682612c56"), LanguageManager.T("@Aviso"), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
            if (question == DialogResult.No) { return; }
            else
            {
                CargarDatosCliente();
                complexClass complexClass = new complexClass();
                List<Tuple<string, string, string>> conditions = new List<Tuple<string, string, string>>
                {
                    Tuple.Create("cli_nome", "=", elementList.cli_nome),
                    Tuple.Create("cli_id_client", "!=", elementList.cli_id_client.ToString()),
                    Tuple.Create("cli_fk_empresa", "=", gv.GlobalVariables.id_empresaUsuarioLogado.ToString())
                };
                List<Tuple<string, string, string>> conditions2 = new List<Tuple<string, string, string>>
                {
                    Tuple.Create("cli_unidade", "=", elementList.cli_unidade),
                    Tuple.Create("cli_id_client", "!=", elementList.cli_id_client.ToString()),
                    Tuple.Create("cli_fk_empresa", "=", gv.GlobalVariables.id_empresaUsuarioLogado.ToString())
                };
                bool client_name = complexClass.fa_EntidadeExiste("client", conditions);
                bool client_unity = complexClass.fa_EntidadeExiste("client", conditions2);
                complexClass.fa_EntidadeExisteTesteLevenshtein("client", conditions);
                complexClass.fa_EntidadeExisteTesteLevenshtein("client", conditions2);
                if ((!client_name && elementList.cli_unidade == "") || (!client_name && elementList.cli_unidade != "") || (client_name && !client_unity && elementList.cli_unidade != "") || (!client_name && client_unity))
                {
                    if (mclassTblMQTT.alteraCliente(elementList))
                    {
                        cargar();
                        LimpiarDatosCliente();
                    }
                    else MessageBox.Show(LanguageManager.T("@AOperacaoNaoPermitidaPorFavor"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    MessageBox.Show(LanguageManager.T("@Cliente"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }

        /// <summary>
        /// Soft delete through excluirCliente with the id from the last grid click. Whether the row
        /// still shows afterwards depends on the visibility rule used in cargar.
        /// </summary>
        private void tsbExcluir_Click(object sender, EventArgs e)
        {
            if (!validaDados()) return;
            if (MessageBox.Show(LanguageManager.T("@DesejaExcluirRegistroSelecionado"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                CargarDatosCliente();
                if (mclassTblMQTT.excluirCliente(elementList))
                {
                    cargar();
                    LimpiarDatosCliente();
                }
                else MessageBox.Show(LanguageManager.T("@AOperacaoNaoPermitidaPorFavor"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Reloads the record by id from the store instead of relying on the grid. Only records
        /// with cli_excluir equal to 1 can be restored, and any other value shows an information
        /// box. A missing record shows an error.
        /// </summary>
        private void tsbRecuperarExcluido_Click(object sender, EventArgs e)
        {
            if (!validaDados()) return;

            CargarDatosCliente();
            int id = elementList.cli_id_client;

            GetSetGlobal row = mclassTblMQTT.consultarClientePorId(id);
            if (row == null)
            {
                MessageBox.Show(LanguageManager.T("mb_81793b09cf"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            if (row.cli_excluir != 1)
            {
                MessageBox.Show(LanguageManager.T("@ONavegadorDoCefSharpNao"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // When the check returns false, restore goes ahead after a Yes/No confirmation.
            if (!mclassTblMQTT.fa_VerificaDuplicadoClienteAtivo(id, row.cli_nome))
            {
                if (MessageBox.Show(LanguageManager.T("mb_a324da4876"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                {
                    if (mclassTblMQTT.recuperarExcluidoCliente(id))
                    {
                        cargar();
                        LimpiarDatosCliente();
                    }
                    else MessageBox.Show(LanguageManager.T("mb_81793b09cf"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                return;
            }

            // Duplicata: cliente ativo com o mesmo nome.
            DialogResult dup = MessageBox.Show(
                LanguageManager.T("mb_a1dee74155") + row.cli_nome + "'.\n" +
                LanguageManager.T("mb_ebe060e3fe") + LanguageManager.T("@DispositivoUSBNaoEstaPronto") + LanguageManager.T("@DesejaRenomearOClienteRecuperado") + LanguageManager.T("@DesejaExcluirOClienteEmVez"),
                gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button3);

            // The dialog defaults to Cancel (Button3). Yes leads to rename and restore, No leads
            // to permanent deletion, and Cancel leaves the record untouched.
            if (dup == DialogResult.Yes)
            {
                RenomearERecuperarCliente(id, row.cli_nome);
            }
            else if (dup == DialogResult.No)
            {
                ExcluirPermanenteClienteRecuperacaoBloqueada(id);
            }
        }

        /// <summary>
        /// Loops until a name is free. The prompt is prefilled with the current name, and the
        /// answer is trimmed and uppercased, so " acme 2" becomes "ACME 2". InputBox returns "" on
        /// Cancel, so cancelling or entering a blank name leaves without restoring.
        /// </summary>
        private void RenomearERecuperarCliente(int idCliente, string nomeAtual)
        {
            string novoNome;
            while (true)
            {
                novoNome = Microsoft.VisualBasic.Interaction.InputBox(
                    LanguageManager.T("mb_fda0aa5fca"),
                    gv.GlobalVariables.g_TextoGeralMensagem, nomeAtual, -1, -1).Trim().ToUpper();
                if (novoNome == "") return;

                // Ends the loop only when no other active client has the proposed name. Otherwise
                // a warning is shown and the user is asked again.
                if (!mclassTblMQTT.fa_VerificaDuplicadoClienteAtivo(idCliente, novoNome))
                    break;

                MessageBox.Show(LanguageManager.T("mb_2ce180e99c") + novoNome + LanguageManager.T("mb_121c985456"),
                                gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            if (mclassTblMQTT.recuperarExcluidoComNovoNomeCliente(idCliente, novoNome))
            {
                cargar();
                LimpiarDatosCliente();
            }
            else MessageBox.Show(LanguageManager.T("mb_81793b09cf"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Needs a Yes answer, then uses the same guarded delete and link map as the toolbar's
        /// permanent delete. Any status other than Sucesso gets one generic error here, while
        /// tsbExcluirPerm_Click reports each status separately.
        /// </summary>
        private void ExcluirPermanenteClienteRecuperacaoBloqueada(int idCliente)
        {
            if (MessageBox.Show(LanguageManager.T("mb_bb9ba22983"), gv.GlobalVariables.g_TextoGeralMensagem,
                                MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2)
                != DialogResult.Yes) return;

            complexClass ca = new complexClass();
            if (ca.excluirPermanenteComGuardaVinculos("client", "cli_id_client", idCliente, _mapaVinculosInternosCliente).Status == StatusExclusaoPermanente.Sucesso)
            {
                cargar();
                LimpiarDatosCliente();
            }
            else MessageBox.Show(LanguageManager.T("mb_c6da1a7fe5"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Checks only the name box, and whitespace-only text counts as empty. The unit may be
        /// empty.
        /// </summary>
        private bool validaDados()
        {
            if (txtDescricao.Text.Trim() == "")
            {
                MessageBox.Show(LanguageManager.T("mb_1a7153b252"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Public, so an opener can clear the boxes. The stored id is kept, as in
        /// LimpiarDatosCliente.
        /// </summary>
        public void limparDatos()
        {
            txtDescricao.Text = "";
            txtUnidade.Text = "";          
        }

        /// <summary>
        /// Works in two stages. First it checks the client's internal links, and any link or a
        /// failed check blocks. After confirmation, the guarded delete checks again, so a link
        /// found at delete time still blocks. Each result status gets its own message.
        /// </summary>
        private void tsbExcluirPerm_Click(object sender, EventArgs e)
        {
            if (!validaDados()) return;

            // Verifica vínculos internos do cliente (codigo_produto, arquivo, desenho técnico, ordem_compra,
            // ordem_compra2, produto.pdt_id_cliente). Se vazio, libera exclusão definitiva.
            CargarDatosCliente();
            complexClass ca = new complexClass();
            // A status other than Ok means the lookup itself did not finish. That is treated as
            // blocking rather than as "no links found".
            ResultadoConsultaVinculos vinculos = ca.consultarVinculosInternos(_mapaVinculosInternosCliente, elementList.cli_id_client);
            if (vinculos.Status != StatusConsultaVinculos.Ok)
            {
                MessageBox.Show(LanguageManager.T("mb_b3612541e1"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            if (vinculos.Vinculos.Count > 0)
            {
                MessageBox.Show(LanguageManager.T("@ContantenteDeModelo")
                                + LanguageManager.T("@ObsAGofysenNaoPodeSerGravada")
                                + complexClass.FormatarListaVinculos(vinculos.Vinculos),
                                gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            if (MessageBox.Show(LanguageManager.T("@DesejaExcluirRegistroPermanemente"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                // Checks the links again at delete time, using the same map and id.
                ResultadoExclusaoPermanente resExcl = ca.excluirPermanenteComGuardaVinculos("client", "cli_id_client", elementList.cli_id_client, _mapaVinculosInternosCliente);
                if (resExcl.Status == StatusExclusaoPermanente.BloqueadoPorVinculos)
                {
                    // A block can come with an empty link list. In that case a generic warning is
                    // shown instead of a formatted list.
                    MessageBox.Show(resExcl.Vinculos.Count > 0
                        ? LanguageManager.T("mb_7110f0372c") + complexClass.FormatarListaVinculos(resExcl.Vinculos)
                        : LanguageManager.T("mb_5dfaca5165"),
                        gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                if (resExcl.Status == StatusExclusaoPermanente.FalhaVerificacao)
                {
                    MessageBox.Show(LanguageManager.T("mb_b3612541e1"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                // Only Sucesso reloads and clears the boxes. Any other status falls through to the
                // generic error.
                if (resExcl.Status == StatusExclusaoPermanente.Sucesso)
                {
                    cargar();
                    this.limparDatos();
                }
                else MessageBox.Show(LanguageManager.T("@AOperacaoNaoPermitidaPorFavor"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
