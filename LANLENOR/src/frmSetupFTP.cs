/*
 * Maintains the company's FTP connections on a Windows Forms screen. On load, the access matrix
 * decides which toolbar buttons show, the transfer-mode combo is filled, and the per-company
 * server-app flag is read; then cargar pages through classTblSetupFTP 200 rows at a time and keeps
 * only the rows the visibility check accepts. vGetSetG holds the shown records in grid order, so a
 * cell click copies the matching record into the edit fields. Before every add, alter or delete,
 * cargarDatos copies the fields into the shared elementList. After a successful add or alter,
 * ManterSomenteEstaConexaoAtiva deactivates the company's other connections when the saved one is
 * marked active, and the grid is reloaded and the fields cleared.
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
    /// Conexoes FTP (setup_ftp) sobre classTblSetupFTP, no padrao de frmGrupoAcesso: teste da conexao,
    /// uma so conexao ativa por empresa, e a quantidade e o acesso pelo servidor da aplicacao lidos
    /// da licenca (sia_controle_acesso).
    /// </summary>
    public partial class frmSetupFTP : Form
    {
        /// <summary>
        /// Matrix position of this screen, passed both to the toolbar-visibility query and to the
        /// per-row visibility check.
        /// </summary>
        private const int _posicaoMatrizParteSistemaFTP = 21;
        /// <summary>
        /// Page size for consultaSetupFTPPaginadoStr; cargar stops paging once a page returns fewer
        /// rows than this.
        /// </summary>
        private const int _pageSizeFTP = 200;

        private classTblSetupFTP mclassTblSetupFTP;
        /// <summary>
        /// One instance reused by every operation: cargarDatos overwrites its fields before each
        /// data call, and ManterSomenteEstaConexaoAtiva reads it afterwards.
        /// </summary>
        private GetSetManagement.GetSetGlobal elementList;

        /// <summary>
        /// Conexoes das linhas do grid, na mesma ordem.
        /// </summary>
        private List<GetSetManagement.GetSetGlobal> vGetSetG;

        public frmSetupFTP()
        {
            InitializeComponent();
            complexClass.aplicarCorSelecaoLinhaDataGrid(dgvDatos);

            mclassTblSetupFTP = new classTblSetupFTP();
            elementList = new GetSetManagement.GetSetGlobal();
            vGetSetG = new List<GetSetManagement.GetSetGlobal>();
        }

        public bool SendCellValuesToParent { get; set; } = true;
        public bool ExecuteCellDoubleClick { get; set; } = true;

        private void frmSetupFTP_Load(object sender, EventArgs e)
        {
            // The flags on the returned record decide which toolbar buttons the logged user's
            // access area may see.
            GetSetManagement.GetSetGlobal visibilidadeBotoesCRUD = new complexClass().getVisibilidadeBotoesCRUDSistema(_posicaoMatrizParteSistemaFTP, 1, 1, gv.GlobalVariables.g_IdAreaAcesso);

            tsbAdicinar.Visible = visibilidadeBotoesCRUD.visibilidadeTSBbAdicinar;
            tsbAlterar.Visible = visibilidadeBotoesCRUD.visibilidadeTSBAlterar;
            tsbExcluir.Visible = visibilidadeBotoesCRUD.visibilidadeTSBExcluir;
            tsbExcluirPerm.Visible = visibilidadeBotoesCRUD.visibilidadeTSBExcluirPerm;
            tsbRecuperarExcluido.Visible = visibilidadeBotoesCRUD.visibilidadeTSBRecuperarExcluido;

            cmb_ModoTransferencia.Items.AddRange(new object[] { "Passivo", "Ativo" });
            cmb_ModoTransferencia.SelectedIndex = 0;
            // Read once here; only a stored 1 checks the box.
            chk_ConectaServidorApp.Checked = mclassTblSetupFTP.consultaScaConectaFTPServidorApp(gv.GlobalVariables.id_empresaUsuarioLogado) == 1;
            // Subscribed after the initial Checked assignment, so loading the stored value does
            // not immediately write it back through alterarScaConectaFTPServidorApp.
            chk_ConectaServidorApp.CheckedChanged += chk_ConectaServidorApp_CheckedChanged;
            cargar();
        }

        private void cargar(string filtro = "")
        {
            // The grid and vGetSetG are cleared together because dgvDatos_CellClick indexes
            // vGetSetG by grid row index, so the two must stay in step.
            dgvDatos.Rows.Clear();
            vGetSetG.Clear();

            complexClass _complexClass = new complexClass();
            // Caches ObterPosicaoRanking per access area, so each area is looked up once per
            // reload however many rows share it.
            Dictionary<int, int> rankingPorAreaAcesso = new Dictionary<int, int>();
            // Counts every fetched row, hidden ones included; it serves both as the query offset
            // and as the base of each record's absolute position.
            int offset = 0;
            List<GetSetManagement.GetSetGlobal> pagina;
            do
            {
                pagina = mclassTblSetupFTP.consultaSetupFTPPaginadoStr(offset, _pageSizeFTP, filtro);
                for (int i = 0; i < pagina.Count; i++)
                {
                    GetSetManagement.GetSetGlobal item = pagina[i];
                    if (!rankingPorAreaAcesso.TryGetValue(item.id_area_acesso, out int posicaoRanking))
                    {
                        posicaoRanking = _complexClass.ObterPosicaoRanking(item.id_area_acesso);
                        rankingPorAreaAcesso[item.id_area_acesso] = posicaoRanking;
                    }

                    // offset + i is the record's position across all pages (e.g. the sixth row of
                    // the second page is 200 + 5 = 205), while dgvDatos.Rows.Count is how many
                    // rows are actually shown so far.
                    GetSetManagement.GetSetGlobal status = _complexClass.getVisibilidadeLinhaDataGrid(offset + i, posicaoRanking, item.sftp_excluir, item.sftp_ativar_bd, dgvDatos.Rows.Count, _posicaoMatrizParteSistemaFTP);
                    // Rejected rows are added neither to the grid nor to vGetSetG, so both keep
                    // matching indices.
                    if (status.visibilidadeLinhaDataGrid != 1)
                    {
                        continue;
                    }

                    // Set before Add so the new row takes the shared row height.
                    dgvDatos.RowTemplate.Height = frmGrupoAcesso.ROW_HEIGTH;
                    // Add returns the new row's index, which is used to colour that row.
                    int linha = dgvDatos.Rows.Add(item.id_setup_ftp, item.sftp_nome_conexao, item.sftp_categoria_ambiente, item.sftp_host, item.sftp_porta, item.sftp_usuario, item.sftp_modo_transferencia, item.sftp_ativar);
                    dgvDatos.Rows[linha].DefaultCellStyle.BackColor = status.statusLinhaColor;
                    vGetSetG.Add(item);
                }

                offset += pagina.Count;
            } while (pagina.Count >= _pageSizeFTP);

            // Progress is set straight to complete after loading; no intermediate progress is
            // reported.
            toolStripProgressBar.Value = 100;
            toolStripLabel.Text = "100%";
        }

        private void txt_buscar_TextChanged(object sender, EventArgs e)
        {
            // Every text change reloads from the first page, using the trimmed text as the filter.
            cargar(txt_buscar.Text.Trim());
        }

        private void dgvDatos_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // Header clicks give RowIndex -1; the upper bound keeps the index inside the cached
            // records.
            if (e.RowIndex < 0 || e.RowIndex >= vGetSetG.Count)
            {
                return;
            }

            GetSetManagement.GetSetGlobal item = vGetSetG[e.RowIndex];
            txt_Id.Text = Convert.ToString(item.id_setup_ftp);
            txt_NomeConexao.Text = item.sftp_nome_conexao;
            txt_CategoriaAmbiente.Text = item.sftp_categoria_ambiente;
            txt_Host.Text = item.sftp_host;
            txt_Porta.Text = item.sftp_porta;
            txt_Usuario.Text = item.sftp_usuario;
            txt_Senha.Text = item.sftp_senha;
            txt_Comentario.Text = item.sftp_comentario;
            cmb_ModoTransferencia.SelectedItem = item.sftp_modo_transferencia;
            txt_LocalDownload.Text = item.sftp_local_download;
            // The checkbox follows sftp_ativar_bd, not the sftp_ativar value shown in the grid
            // column.
            chk_Ativo.Checked = item.sftp_ativar_bd == 1;
        }

        private void cargarDatos()
        {
            // An empty id becomes 0, meaning not yet saved; ManterSomenteEstaConexaoAtiva relies
            // on this to find a new row by name. int.Parse throws on non-numeric text.
            elementList.id_setup_ftp = txt_Id.Text.Trim() != "" ? int.Parse(txt_Id.Text.Trim()) : 0;
            elementList.sftp_nome_conexao = txt_NomeConexao.Text.Trim();
            elementList.sftp_categoria_ambiente = txt_CategoriaAmbiente.Text.Trim();
            elementList.sftp_host = txt_Host.Text.Trim();
            elementList.sftp_porta = txt_Porta.Text.Trim();
            elementList.sftp_usuario = txt_Usuario.Text.Trim();
            // The password is the only field that is not trimmed, so leading and trailing spaces
            // are kept.
            elementList.sftp_senha = txt_Senha.Text;
            elementList.sftp_comentario = txt_Comentario.Text.Trim();
            // Convert.ToString turns a null selection into an empty string.
            elementList.sftp_modo_transferencia = Convert.ToString(cmb_ModoTransferencia.SelectedItem);
            elementList.sftp_local_download = txt_LocalDownload.Text.Trim();
            elementList.sftp_ativar_bd = chk_Ativo.Checked ? 1 : 0;
        }

        private void limparDatos()
        {
            // Clearing the id as well makes the next add insert a new record.
            foreach (TextBox campo in new TextBox[] { txt_Id, txt_NomeConexao, txt_CategoriaAmbiente, txt_Host, txt_Porta, txt_Usuario, txt_Senha, txt_Comentario, txt_LocalDownload })
            {
                campo.Text = "";
            }
            // The transfer-mode combo keeps its current selection.
            chk_Ativo.Checked = false;
        }

        private bool validaDados()
        {
            // Only name and host are required; port, user and password may be empty.
            if (txt_NomeConexao.Text.Trim() == "" || txt_Host.Text.Trim() == "")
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
            // Licence check: once the company's existing count reaches the contracted count, the
            // add stops before any confirmation. With 3 contracted and 3 existing, for example, it
            // is refused.
            if (mclassTblSetupFTP.consultaQuantidadeFTPLogado(idEmpresa) >= mclassTblSetupFTP.consultaQuantidadeFTPServer(idEmpresa))
            {
                MessageBox.Show(LanguageManager.T(""), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // The default button is No, so pressing Enter cancels.
            if (MessageBox.Show(LanguageManager.T("mb_19dbfdaab8"), LanguageManager.T(""), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
            {
                return;
            }

            cargarDatos();
            // Runs after cargarDatos, so the check uses the trimmed name.
            if (mclassTblSetupFTP.fa_verificaDuplicadoNomeConexaoFTP(elementList.sftp_nome_conexao))
            {
                MessageBox.Show(LanguageManager.T("mb_b468154366"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            else if (mclassTblSetupFTP.agregar(elementList))
            {
                // Must run before cargar so the reloaded grid already shows the other connections
                // deactivated; it relies on elementList still holding the saved values.
                ManterSomenteEstaConexaoAtiva();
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
            // The short-circuit skips validation when no record is selected.
            if (txt_Id.Text.Trim() == "" || !validaDados()) { return; }

            if (MessageBox.Show(LanguageManager.T("mb_6682612c56"), LanguageManager.T(""), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
            {
                return;
            }

            cargarDatos();
            if (mclassTblSetupFTP.alterar(elementList))
            {
                ManterSomenteEstaConexaoAtiva();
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
            // Only a selected id is needed; a soft delete does not validate name or host.
            if (txt_Id.Text.Trim() == "") { return; }

            if (MessageBox.Show(LanguageManager.T(""), LanguageManager.T(""), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                cargarDatos();
                // On a false result nothing is shown and the fields keep their values.
                if (mclassTblSetupFTP.excluir(elementList))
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

            int idConexao = int.Parse(txt_Id.Text.Trim());
            // The state is re-read from the database rather than taken from the grid; only a
            // record flagged sftp_excluir 1 proceeds.
            GetSetManagement.GetSetGlobal excluida = mclassTblSetupFTP.consultarSetupFTPPorId(idConexao);
            if (excluida == null || excluida.sftp_excluir != 1)
            {
                MessageBox.Show(LanguageManager.T(""), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            bool recuperado;
            // If no active connection uses the name, the record is restored as it is after a
            // confirmation; otherwise a new name is asked for, with the old one prefilled.
            if (!mclassTblSetupFTP.fa_verificaDuplicadoNomeConexaoFTP(excluida.sftp_nome_conexao))
            {
                if (MessageBox.Show(LanguageManager.T("mb_a324da4876"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                {
                    return;
                }
                recuperado = mclassTblSetupFTP.recuperarExcluidoSetupFTP(idConexao);
            }
            else
            {
                string novoNome = Interaction.InputBox(LanguageManager.T("mb_e80cf7991e"), gv.GlobalVariables.g_TextoGeralMensagem, excluida.sftp_nome_conexao, -1, -1).Trim();
                // A cancelled InputBox returns empty text, which aborts here.
                if (novoNome == "")
                {
                    return;
                }
                // The new name is checked once; a duplicate shows a warning and stops rather than
                // prompting again.
                if (mclassTblSetupFTP.fa_verificaDuplicadoNomeConexaoFTP(novoNome))
                {
                    MessageBox.Show(LanguageManager.T("'") + novoNome + LanguageManager.T("'."), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                recuperado = mclassTblSetupFTP.recuperarExcluidoComNovoNomeSetupFTP(idConexao, novoNome);
            }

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

            // Confirmation defaults to No.
            if (MessageBox.Show(LanguageManager.T(""), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                cargarDatos();
                if (mclassTblSetupFTP.excluirPermanente(elementList))
                {
                    this.cargar();
                    this.limparDatos();
                }
            }
        }

        /// <summary>
        /// A conexao gravada como ativa passa a ser a unica ativa da empresa.
        /// </summary>
        private void ManterSomenteEstaConexaoAtiva()
        {
            // Does nothing unless the saved record is marked active, so saving an inactive
            // connection leaves the others untouched.
            if (elementList.sftp_ativar_bd != 1)
            {
                return;
            }

            int idEmpresa = gv.GlobalVariables.id_empresaUsuarioLogado;
            int idMantida = elementList.id_setup_ftp;
            // For a new record elementList still has id 0, so its id is taken from the first
            // non-excluded row whose name matches.
            if (idMantida == 0)
            {
                GetSetManagement.GetSetGlobal gravada = mclassTblSetupFTP.consulta(elementList.sftp_nome_conexao).Find(c => c.sftp_nome_conexao == elementList.sftp_nome_conexao && c.sftp_excluir == 0);
                // If no row matches, 0 is passed on to desativarOutrasConexoesFTP.
                idMantida = gravada == null ? 0 : gravada.id_setup_ftp;
            }
            mclassTblSetupFTP.desativarOutrasConexoesFTP(idEmpresa, idMantida);
        }

        private void btnTestarConexao_Click(object sender, EventArgs e)
        {
            // Tests the typed field values, not the saved record; port and download folder are not
            // passed. A false result shows nothing here.
            if (mclassTblSetupFTP.testeConexaoFTP(txt_Host.Text.Trim(), txt_Usuario.Text.Trim(), txt_Senha.Text, Convert.ToString(cmb_ModoTransferencia.SelectedItem)))
            {
                MessageBox.Show(LanguageManager.T(""), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        private void chk_ConectaServidorApp_CheckedChanged(object sender, EventArgs e)
        {
            // Saved immediately on every toggle, independent of the add and alter buttons.
            mclassTblSetupFTP.alterarScaConectaFTPServidorApp(gv.GlobalVariables.id_empresaUsuarioLogado, chk_ConectaServidorApp.Checked ? 1 : 0);
        }

        private void tsbAtualizar_Click(object sender, EventArgs e)
        {
            // Reloads while keeping the current filter text.
            cargar(txt_buscar.Text.Trim());
        }

        private void tsbSair_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void tsbClearUpload_Click(object sender, EventArgs e)
        {
            limparDatos();
        }
    }
}
