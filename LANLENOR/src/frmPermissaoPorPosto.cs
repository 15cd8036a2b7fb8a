/*
 * Edits the permission flags one access post holds for every access area, shown as one grid row
 * per area with one checkbox column per permission. On load, the add, change and delete buttons
 * are shown or hidden from a visibility lookup, area rows are filled in for posts already listed,
 * and the grid is drawn. The post is picked in a modal frmPostoAcesso; its id in txt_Id is the key
 * that every query and save reads back through IdPostoSelecionado. Every save path first runs
 * ValidarPostoSelecionado, which copies the post into globals and commits any pending cell edit,
 * then reloads the grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using LANLENOR.Class;
using gv;

namespace LANLENOR
{
    /// <summary>
    /// Permissoes por posto de acesso: grade area de acesso x permissoes (role_permissao_posto) do posto
    /// escolhido, sobre classTblPermissaoPorPosto, no padrao de frmPermissaoSistema.
    /// </summary>
    public partial class frmPermissaoPorPosto : Form
    {
        private const int _posicaoMatrizParteSistemaPermissaoPorPosto = 15;

        /// <summary>
        /// Shared by the add, change and delete handlers; the load and refresh paths create their
        /// own instances.
        /// </summary>
        private classTblPermissaoPorPosto mclassTblPermissaoPorPosto;

        public frmPermissaoPorPosto()
        {
            InitializeComponent();
            mclassTblPermissaoPorPosto = new classTblPermissaoPorPosto();
        }

        public bool SendCellValuesToParent { get; set; } = true;
        public bool ExecuteCellDoubleClick { get; set; } = true;

        private void frmPermissaoPorPosto_Load(object sender, EventArgs e)
        {
            // The constant is the first argument to this lookup; only these three buttons depend
            // on its result.
            GetSetManagement.GetSetGlobal visibilidadeBotoesCRUD = new complexClass().getVisibilidadeBotoesCRUDSistema(_posicaoMatrizParteSistemaPermissaoPorPosto, 1, 1, gv.GlobalVariables.g_IdAreaAcesso);
            tsbAdicinar.Visible = visibilidadeBotoesCRUD.visibilidadeTSBbAdicinar;
            tsbAlterar.Visible = visibilidadeBotoesCRUD.visibilidadeTSBAlterar;
            tsbExcluir.Visible = visibilidadeBotoesCRUD.visibilidadeTSBExcluir;

            cargarDatosFormLoad();
        }

        /// <summary>
        /// Completa, para cada posto que ja tem permissoes, as linhas das areas criadas depois dele.
        /// </summary>
        private void cargarDatosFormLoad()
        {
            // Areas are read once and reused for every post, so the insert call runs posts × areas
            // times, e.g. 3 posts and 5 areas give 15 calls.
            List<GetSetManagement.GetSetGlobal> areas = new classTblPermissaoPorPosto().f_BuscaAreaAcesso();
            foreach (GetSetManagement.GetSetGlobal posto in new classTblPermissaoPorPosto().fa_ListaPostoAcessoLastAdd())
            {
                foreach (GetSetManagement.GetSetGlobal area in areas)
                {
                    mclassTblPermissaoPorPosto.fa_InserirNovoPostoAcessoAux(posto.rpp_id_posto_acesso, posto.rpp_r_posto_acesso, area.id_area_acesso, area.aa_nome);
                }
            }
            // The grid is drawn only after the inserts, so it already includes the rows they add.
            cargar();
        }

        private int IdPostoSelecionado()
        {
            // Returns 0 when the box is empty or not a number, e.g. "" gives 0 and " 42 " gives
            // 42; 0 means no post is picked.
            return int.TryParse(txt_Id.Text.Trim(), out int id) ? id : 0;
        }

        /// <summary>
        /// Uma linha por area de acesso ativa, com as permissoes gravadas para o posto escolhido.
        /// </summary>
        private void cargar()
        {
            dgvDatos.Rows.Clear();

            Dictionary<int, GetSetManagement.GetSetGlobal> permissoes = new Dictionary<int, GetSetManagement.GetSetGlobal>();
            // Keyed by area id, so if two records share an area the later one wins.
            foreach (GetSetManagement.GetSetGlobal permissao in new classTblPermissaoPorPosto().consulta(IdPostoSelecionado().ToString()))
            {
                permissoes[permissao.rpp_id_area_acesso] = permissao;
            }

            foreach (GetSetManagement.GetSetGlobal area in new classTblPermissaoPorPosto().f_BuscaAreaAcesso())
            {
                permissoes.TryGetValue(area.id_area_acesso, out GetSetManagement.GetSetGlobal p);
                // Areas with no stored record get a blank object, so they still get a row instead
                // of failing on null.
                p = p ?? new GetSetManagement.GetSetGlobal();
                dgvDatos.RowTemplate.Height = frmGrupoAcesso.ROW_HEIGTH;
                // The argument order must match the designer's column order, from area name and
                // area id through the nine checkbox columns.
                dgvDatos.Rows.Add(area.aa_nome, area.id_area_acesso, p.rpp_acessar == 1, p.rpp_somente_leitura == 1, p.rpp_agregar == 1, p.rpp_alterar == 1,
                    p.rpp_excluir == 1, p.rpp_excluir_permanente == 1, p.rpp_recuperar == 1, p.rpp_acessar_arq_nao_ativo == 1, p.rpp_somente_leitura_arq_nao_ativo == 1);
            }

            toolStripProgressBar.Value = 100;
            toolStripLabel.Text = "100%";
        }

        private bool ValidarPostoSelecionado()
        {
            if (IdPostoSelecionado() > 0)
            {
                // The globals are set before any save call, and agregar gets only a blank object
                // and the grid besides.
                gv.GlobalVariables.g_idPostoAcessoVarAux = IdPostoSelecionado();
                gv.GlobalVariables.g_PostoAcessoVarAux = txt_Descricao.Text;
                // Commits a checkbox still being edited, so the last click is included when the
                // rows are read.
                dgvDatos.EndEdit();
                return true;
            }

            MessageBox.Show(LanguageManager.T("mb_bd4563e37f"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            return false;
        }

        private void tsbAdicinar_Click(object sender, EventArgs e)
        {
            if (!ValidarPostoSelecionado()) { return; }

            // Adding is refused when the post already has records; changing them goes through
            // tsbAlterar instead.
            if (mclassTblPermissaoPorPosto.fa_ExisteDuplicadoIdPostoAcesso(IdPostoSelecionado()))
            {
                MessageBox.Show(LanguageManager.T(""), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }

            // The second button, No, is the default, and && means agregar runs only after a Yes;
            // the grid reloads only if it succeeds.
            if (MessageBox.Show(LanguageManager.T("mb_2421d42139"), LanguageManager.T(""), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes
                && mclassTblPermissaoPorPosto.agregar(new GetSetManagement.GetSetGlobal(), dgvDatos))
            {
                cargar();
            }
        }

        private void tsbAlterar_Click(object sender, EventArgs e)
        {
            if (!ValidarPostoSelecionado()) { return; }

            // Changing needs existing records, the opposite of the check in tsbAdicinar.
            if (!mclassTblPermissaoPorPosto.fa_ExisteIdPostoAcesso(IdPostoSelecionado()))
            {
                MessageBox.Show(LanguageManager.T(""), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }

            if (MessageBox.Show(LanguageManager.T("mb_6682612c56"), LanguageManager.T(""), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
            {
                return;
            }

            bool alterado = true;
            foreach (DataGridViewRow linha in dgvDatos.Rows.Cast<DataGridViewRow>().Where(l => !l.IsNewRow))
            {
                // Convert.ToInt16 turns a checked cell into 1 and an unchecked one into 0, and it
                // also gives 0 for a null cell value.
                GetSetManagement.GetSetGlobal permissao = new GetSetManagement.GetSetGlobal
                {
                    id_area_acesso = Convert.ToInt32(linha.Cells["idAreaAcesso"].Value),
                    rpp_id_posto_acesso = IdPostoSelecionado(),
                    rpp_acessar = Convert.ToInt16(linha.Cells["acessar"].Value),
                    rpp_somente_leitura = Convert.ToInt16(linha.Cells["leitura"].Value),
                    rpp_agregar = Convert.ToInt16(linha.Cells["agregar"].Value),
                    rpp_alterar = Convert.ToInt16(linha.Cells["alterar"].Value),
                    rpp_excluir = Convert.ToInt16(linha.Cells["excluir"].Value),
                    rpp_excluir_permanente = Convert.ToInt16(linha.Cells["excluirPerm"].Value),
                    rpp_recuperar = Convert.ToInt16(linha.Cells["recuperar"].Value),
                    rpp_acessar_arq_nao_ativo = Convert.ToInt16(linha.Cells["acessarArqNaoAtivo"].Value),
                    rpp_somente_leitura_arq_nao_ativo = Convert.ToInt16(linha.Cells["leituraArqNaoAtivo"].Value)
                };
                // &= always runs the call on its right, so every row is still saved after one
                // fails. With three rows where the second fails, the third is saved and alterado
                // ends false.
                alterado &= mclassTblPermissaoPorPosto.alterar(permissao);
            }

            if (!alterado)
            {
                MessageBox.Show(LanguageManager.T(""), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            // Reloads even after a failure, so the grid shows what was actually stored.
            cargar();
        }

        private void tsbExcluir_Click(object sender, EventArgs e)
        {
            if (!ValidarPostoSelecionado()) { return; }

            if (MessageBox.Show(LanguageManager.T("mb_cd98797e52"), LanguageManager.T(""), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
            {
                return;
            }

            // Removes every record of this post in one call, not only the visible rows.
            if (mclassTblPermissaoPorPosto.ExcluirLinhasPorIdPostoAcesso(IdPostoSelecionado()))
            {
                cargar();
            }
            else
            {
                MessageBox.Show(LanguageManager.T("mb_d81237067f"), LanguageManager.T("mb_c43f072238"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        private void btnPostoAcesso_Click(object sender, EventArgs e)
        {
            frmPostoAcesso seletor = new frmPostoAcesso { ChildFormOpacity = 0.9, PanelEditVisible = false, PanelToolStripVisible = true };
            // Runs while the picker is still open, so each chosen row replaces the post and
            // redraws the grid at once.
            seletor.rowSelected += (remetente, linha) =>
            {
                txt_Id.Text = linha.dgvCell_0;
                txt_Descricao.Text = linha.dgvCell_1;
                cargar();
            };
            // Modal, with this form as owner; control returns here once the picker closes.
            seletor.ShowDialog(this);
        }

        private void tsbClearUpload_Click(object sender, EventArgs e)
        {
            // With the id cleared, IdPostoSelecionado returns 0, so cargar queries post "0".
            txt_Id.Text = "";
            txt_Descricao.Text = "";
            cargar();
        }

        private void tsbAtualizarForm_Click(object sender, EventArgs e)
        {
            cargar();
        }

        private void tsbSair_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
