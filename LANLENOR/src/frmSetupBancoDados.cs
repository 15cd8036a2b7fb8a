/*
 * Manages the database connection records in a grid and the text boxes beside it, with add, edit,
 * delete, recover and permanent-delete actions. Load sets which toolbar buttons are visible, then
 * cargar pages through the connections, filters each row by access ranking and fills the grid
 * while keeping vGetSetG aligned with the grid rows. Clicking a row copies its connection into the
 * text boxes, and cargarDatos copies those boxes into the shared elementList before each save or
 * delete call. After each successful save or delete, the grid is reloaded and the fields are
 * cleared.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using LANLENOR.Class;
using gv;
using Microsoft.VisualBasic;

namespace LANLENOR
{
    /// <summary>
    /// Conexoes de banco de dados (setup_banco_dados) sobre classTblSetupBancoDados, no padrao de
    /// frmGrupoAcesso. A inclusao respeita a quantidade da licenca (sia_controle_acesso).
    /// </summary>
    public partial class frmSetupBancoDados : Form
    {
        /// <summary>
        /// Position of this part of the system, passed to complexClass both for the toolbar button
        /// visibility and for the visibility of each row.
        /// </summary>
        private const int _posicaoMatrizParteSistemaBancoDados = 20;
        /// <summary>
        /// Page size for consultaSetupBancoDadosPaginadoStr. Paging stops after the first page that
        /// comes back short. For example, 450 rows are read as pages of 200, 200 and 50. Exactly
        /// 400 rows need a third query that returns 0.
        /// </summary>
        private const int _pageSizeBancoDados = 200;

        private classTblSetupBancoDados mclassTblSetupBancoDados;
        /// <summary>
        /// One record reused by every action: cargarDatos overwrites it from the text boxes just
        /// before agregar, alterar, excluir or excluirPerm receives it.
        /// </summary>
        private GetSetManagement.GetSetGlobal elementList;

        /// <summary>
        /// Conexoes das linhas do grid, na mesma ordem.
        /// </summary>
        private List<GetSetManagement.GetSetGlobal> vGetSetG;

        /// <summary>
        /// The data access object and both buffers are created here, so they exist before the Load
        /// handler first calls cargar.
        /// </summary>
        public frmSetupBancoDados()
        {
            InitializeComponent();
            complexClass.aplicarCorSelecaoLinhaDataGrid(dgvDatos);

            mclassTblSetupBancoDados = new classTblSetupBancoDados();
            elementList = new GetSetManagement.GetSetGlobal();
            vGetSetG = new List<GetSetManagement.GetSetGlobal>();
        }

        public bool SendCellValuesToParent { get; set; } = true;
        public bool ExecuteCellDoubleClick { get; set; } = true;

        private void frmSetupBancoDados_Load(object sender, EventArgs e)
        {
            // The result only sets Visible on the five CRUD toolbar buttons. Refresh, exit and
            // clear stay as the designer left them.
            GetSetManagement.GetSetGlobal visibilidadeBotoesCRUD = new complexClass().getVisibilidadeBotoesCRUDSistema(_posicaoMatrizParteSistemaBancoDados, 1, 1, gv.GlobalVariables.g_IdAreaAcesso);

            tsbAdicinar.Visible = visibilidadeBotoesCRUD.visibilidadeTSBbAdicinar;
            tsbAlterar.Visible = visibilidadeBotoesCRUD.visibilidadeTSBAlterar;
            tsbExcluir.Visible = visibilidadeBotoesCRUD.visibilidadeTSBExcluir;
            tsbExcluirPerm.Visible = visibilidadeBotoesCRUD.visibilidadeTSBExcluirPerm;
            tsbRecuperarExcluido.Visible = visibilidadeBotoesCRUD.visibilidadeTSBRecuperarExcluido;

            cargar();
        }

        /// <summary>
        /// The filter is passed through to the paged query unchanged. An empty string is the
        /// default used by Load and by the reloads after a save.
        /// </summary>
        private void cargar(string filtro = "")
        {
            // The grid and vGetSetG are cleared together because CellClick uses the grid row index
            // as the index into vGetSetG.
            dgvDatos.Rows.Clear();
            vGetSetG.Clear();

            complexClass _complexClass = new complexClass();
            // Caches one ranking per id_area_acesso for this load. With 200 rows spread over 3
            // areas, ObterPosicaoRanking runs only 3 times.
            Dictionary<int, int> rankingPorAreaAcesso = new Dictionary<int, int>();
            int offset = 0;
            List<GetSetManagement.GetSetGlobal> pagina;
            do
            {
                pagina = mclassTblSetupBancoDados.consultaSetupBancoDadosPaginadoStr(offset, _pageSizeBancoDados, filtro);
                for (int i = 0; i < pagina.Count; i++)
                {
                    GetSetManagement.GetSetGlobal item = pagina[i];
                    if (!rankingPorAreaAcesso.TryGetValue(item.id_area_acesso, out int posicaoRanking))
                    {
                        posicaoRanking = _complexClass.ObterPosicaoRanking(item.id_area_acesso);
                        rankingPorAreaAcesso[item.id_area_acesso] = posicaoRanking;
                    }

                    // offset + i is the record's absolute position across all pages, and
                    // dgvDatos.Rows.Count is the number of rows shown so far. Hidden rows still
                    // count toward the first value but not toward the second.
                    GetSetManagement.GetSetGlobal status = _complexClass.getVisibilidadeLinhaDataGrid(offset + i, posicaoRanking, item.sbd_excluir, item.sbd_ativar_bd, dgvDatos.Rows.Count, _posicaoMatrizParteSistemaBancoDados);
                    // Only a visibility of exactly 1 shows the row. Any other value skips it, and
                    // the record is then left out of vGetSetG too.
                    if (status.visibilidadeLinhaDataGrid != 1)
                    {
                        continue;
                    }

                    // Set before Rows.Add so the new row takes this height from the template.
                    dgvDatos.RowTemplate.Height = frmGrupoAcesso.ROW_HEIGTH;
                    // Values are added by position, so their order must follow the grid's column
                    // order. Password and comment are not shown in the grid.
                    int linha = dgvDatos.Rows.Add(item.id_setup_banco_dados, item.sbd_nome_conexao, item.sbd_categoria_ambiente, item.sbd_host, item.sbd_porta, item.sbd_nome_banco_dados, item.sbd_usuario, item.sbd_ativar);
                    dgvDatos.Rows[linha].DefaultCellStyle.BackColor = status.statusLinhaColor;
                    // Added only after the row is added, which keeps list index and row index
                    // equal.
                    vGetSetG.Add(item);
                }

                // offset advances by the records read, not by the rows shown, so the next page
                // starts after everything already fetched.
                offset += pagina.Count;
            } while (pagina.Count >= _pageSizeBancoDados);

            // The progress bar is not advanced during paging. It is set to full once the whole
            // load is done.
            toolStripProgressBar.Value = 100;
            toolStripLabel.Text = "100%";
        }

        /// <summary>
        /// Every keystroke reloads all pages with the trimmed text as the filter.
        /// </summary>
        private void txt_buscar_TextChanged(object sender, EventArgs e)
        {
            cargar(txt_buscar.Text.Trim());
        }

        private void dgvDatos_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // Rejects the header row (index -1) and any index with no matching connection.
            if (e.RowIndex < 0 || e.RowIndex >= vGetSetG.Count)
            {
                return;
            }

            // Reads from vGetSetG instead of the grid cells, because password and comment exist
            // only in the record.
            GetSetManagement.GetSetGlobal item = vGetSetG[e.RowIndex];
            txt_Id.Text = Convert.ToString(item.id_setup_banco_dados);
            txt_NomeConexao.Text = item.sbd_nome_conexao;
            txt_CategoriaAmbiente.Text = item.sbd_categoria_ambiente;
            txt_Host.Text = item.sbd_host;
            txt_Porta.Text = item.sbd_porta;
            txt_NomeBancoDados.Text = item.sbd_nome_banco_dados;
            txt_Usuario.Text = item.sbd_usuario;
            txt_Senha.Text = item.sbd_senha;
            txt_Comentario.Text = item.sbd_comentario;
            // The checkbox follows sbd_ativar_bd, while the grid column shows sbd_ativar.
            chk_Ativo.Checked = item.sbd_ativar_bd == 1;
        }

        private void cargarDatos()
        {
            // An empty id becomes 0, which is the value a new record is sent with. A filled id is
            // parsed as an integer.
            elementList.id_setup_banco_dados = txt_Id.Text.Trim() != "" ? int.Parse(txt_Id.Text.Trim()) : 0;
            elementList.sbd_nome_conexao = txt_NomeConexao.Text.Trim();
            elementList.sbd_categoria_ambiente = txt_CategoriaAmbiente.Text.Trim();
            elementList.sbd_host = txt_Host.Text.Trim();
            elementList.sbd_porta = txt_Porta.Text.Trim();
            elementList.sbd_nome_banco_dados = txt_NomeBancoDados.Text.Trim();
            elementList.sbd_usuario = txt_Usuario.Text.Trim();
            // The password is the only field not trimmed, so its spaces are kept exactly as typed.
            elementList.sbd_senha = txt_Senha.Text;
            elementList.sbd_comentario = txt_Comentario.Text.Trim();
            elementList.sbd_ativar_bd = chk_Ativo.Checked ? 1 : 0;
        }

        private void limparDatos()
        {
            // Clearing txt_Id also makes alter, delete, recover and permanent delete return early
            // until another row is clicked.
            foreach (TextBox campo in new TextBox[] { txt_Id, txt_NomeConexao, txt_CategoriaAmbiente, txt_Host, txt_Porta, txt_NomeBancoDados, txt_Usuario, txt_Senha, txt_Comentario })
            {
                campo.Text = "";
            }
            chk_Ativo.Checked = false;
        }

        private bool validaDados()
        {
            // Only connection name, host and database name are required. Port, user, password and
            // comment may be blank.
            if (txt_NomeConexao.Text.Trim() == "" || txt_Host.Text.Trim() == "" || txt_NomeBancoDados.Text.Trim() == "")
            {
                MessageBox.Show(LanguageManager.T(""));
                return false;
            }

            return true;
        }

        private void tsbAdicinar_Click(object sender, EventArgs e)
        {
            if (!validaDados()) { return; }

            /* licenca: quantidade de conexoes contratadas para a empresa */
            int idEmpresa = gv.GlobalVariables.id_empresaUsuarioLogado;
            // Adding is blocked when the first count reaches the second. For example, 5 against 5
            // stops here, and 4 against 5 continues.
            if (mclassTblSetupBancoDados.consultaQuantidadeLoginLogado(idEmpresa) >= mclassTblSetupBancoDados.consultaQuantidadeBancoDados(idEmpresa))
            {
                MessageBox.Show(LanguageManager.T(""), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // Button2 makes No the default, so pressing Enter does not confirm.
            if (MessageBox.Show(LanguageManager.T("mb_19dbfdaab8"), LanguageManager.T(""), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
            {
                return;
            }

            // Filled only after confirmation, so elementList holds the text as it is at this
            // moment.
            cargarDatos();
            // The duplicate check uses the connection name alone, before anything is inserted.
            if (mclassTblSetupBancoDados.fa_verificaDuplicadoNomeConexao(elementList.sbd_nome_conexao))
            {
                MessageBox.Show(LanguageManager.T("mb_b468154366"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            else if (mclassTblSetupBancoDados.agregar(elementList))
            {
                // Reloads with no filter, whatever txt_buscar currently holds.
                this.cargar();
                this.limparDatos();
            }
            else
            {
                MessageBox.Show(LanguageManager.T("mb_3af0322306"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void tsbAlterar_Click(object sender, EventArgs e)
        {
            // Editing needs a selected row, and its fields must pass the same validation as
            // adding.
            if (txt_Id.Text.Trim() == "" || !validaDados()) { return; }

            if (MessageBox.Show(LanguageManager.T("mb_6682612c56"), LanguageManager.T(""), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
            {
                return;
            }

            cargarDatos();
            if (mclassTblSetupBancoDados.alterar(elementList))
            {
                this.cargar();
                this.limparDatos();
            }
            else
            {
                MessageBox.Show(LanguageManager.T("mb_eda154d78e"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void tsbExcluir_Click(object sender, EventArgs e)
        {
            if (txt_Id.Text.Trim() == "") { return; }

            if (MessageBox.Show(LanguageManager.T(""), LanguageManager.T(""), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                // The whole record is loaded, but excluir decides what it uses. On failure the
                // form is left as it is.
                cargarDatos();
                if (mclassTblSetupBancoDados.excluir(elementList))
                {
                    this.cargar();
                    this.limparDatos();
                }
            }
        }

        /// <summary>
        /// Recupera uma conexao excluida; com o nome ja em uso por outra ativa, pede um novo nome.
        /// </summary>
        private void tsbRecuperarExcluido_Click(object sender, EventArgs e)
        {
            if (txt_Id.Text.Trim() == "")
            {
                MessageBox.Show(LanguageManager.T("mb_11286bc617"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // The id comes from the selected row, then the record is read again so its current
            // deleted flag is checked.
            int idConexao = int.Parse(txt_Id.Text.Trim());
            GetSetManagement.GetSetGlobal excluida = mclassTblSetupBancoDados.consultarSetupBancoDadosPorId(idConexao);
            // Only records with sbd_excluir equal to 1 can be recovered.
            if (excluida == null || excluida.sbd_excluir != 1)
            {
                MessageBox.Show(LanguageManager.T(""), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            bool recuperado;
            // With no active conflict, the record is recovered under its own name after a Yes.
            // Otherwise the user is asked for a new name.
            if (!mclassTblSetupBancoDados.fa_VerificaDuplicadoConexaoBancoDadosAtivo(idConexao, excluida.sbd_nome_conexao))
            {
                if (MessageBox.Show(LanguageManager.T("mb_a324da4876"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                {
                    return;
                }
                recuperado = mclassTblSetupBancoDados.recuperarExcluidoSetupBancoDados(idConexao);
            }
            else
            {
                // The old name is offered as the default. InputBox returns an empty string on
                // Cancel, and that aborts the recovery below.
                string novoNome = Interaction.InputBox(LanguageManager.T("mb_e80cf7991e"), gv.GlobalVariables.g_TextoGeralMensagem, excluida.sbd_nome_conexao, -1, -1).Trim();
                if (novoNome == "")
                {
                    return;
                }
                // The new name is checked again. Keeping the default name unchanged hits the same
                // conflict and ends with this warning.
                if (mclassTblSetupBancoDados.fa_VerificaDuplicadoConexaoBancoDadosAtivo(idConexao, novoNome))
                {
                    MessageBox.Show(LanguageManager.T("'") + novoNome + LanguageManager.T("'."), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                recuperado = mclassTblSetupBancoDados.recuperarExcluidoComNovoNomeSetupBancoDados(idConexao, novoNome);
            }

            // Both recovery paths meet here, so success and failure are handled the same way.
            if (recuperado)
            {
                this.cargar();
                this.limparDatos();
            }
            else
            {
                MessageBox.Show(LanguageManager.T("mb_81793b09cf"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void tsbExcluirPerm_Click(object sender, EventArgs e)
        {
            if (txt_Id.Text.Trim() == "") { return; }

            if (MessageBox.Show(LanguageManager.T(""), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                cargarDatos();
                // Like excluir, a failure leaves the grid and fields unchanged.
                if (mclassTblSetupBancoDados.excluirPermanente(elementList))
                {
                    this.cargar();
                    this.limparDatos();
                }
            }
        }

        private void tsbAtualizar_Click(object sender, EventArgs e)
        {
            // Unlike the reloads after a save, a manual refresh keeps the current search filter.
            cargar(txt_buscar.Text.Trim());
        }

        private void tsbSair_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void tsbClearUpload_Click(object sender, EventArgs e)
        {
            // Only the edit fields are cleared. The grid and vGetSetG are left unchanged.
            limparDatos();
        }
    }
}
