/*
 * Maintains the list of access posts stored through classTblPostoAcesso, and can also serve as a
 * picker that hands a chosen row to a parent form. cargar fills dgvDatos page by page, and
 * complexClass decides each row's visibility and colour. A grid click copies the row into the edit
 * boxes. cargarDatos copies those boxes into the shared elementList, which every add, change,
 * delete and recover handler then passes to classTblPostoAcesso. After a successful operation the
 * handler reloads the grid and clears the boxes. Setting ChildFormOpacity above zero before Load
 * switches to picker mode, where a double-click raises rowSelected and closes the form.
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
    /// Postos de acesso sobre classTblPostoAcesso, no padrao de frmGrupoAcesso (tambem seletor: rowSelected).
    /// </summary>
    public partial class frmPostoAcesso : Form
    {
        /// <summary>
        /// Passed as the system-part position to both getVisibilidadeBotoesCRUDSistema and
        /// getVisibilidadeLinhaDataGrid, so toolbar buttons and grid rows are judged against the
        /// same part.
        /// </summary>
        private const int _posicaoMatrizParteSistemaPostoAcesso = 13;
        /// <summary>
        /// Rows requested per query in cargar; a page shorter than this ends the loading loop.
        /// </summary>
        private const int _pageSizePostoAcesso = 200;

        /// <summary>
        /// Tables and columns that reference a post. Any match blocks permanent deletion, both in
        /// the pre-check and inside excluirPermanenteComGuardaVinculos.
        /// </summary>
        private static readonly VinculoInternoDef[] _mapaVinculosInternosPostoAcesso = new VinculoInternoDef[]
        {
            VinculoInternoDef.Direto(LanguageManager.T("mb_c9b5a676f8"), "login_password", "lp_fk_id_posto_acesso"),
            VinculoInternoDef.Direto(LanguageManager.T("tx_f584fec3fb"), "registro_dispositivo", "rd_id_posto_acesso"),
        };

        /// <summary>
        /// Association rows handed to excluirPermanenteComGuardaVinculos together with the post
        /// being removed.
        /// </summary>
        private static readonly AssociacaoExclusaoDef[] _associacoesExclusaoPostoAcesso = new AssociacaoExclusaoDef[]
        {
            AssociacaoExclusaoDef.Por("role_permissao_posto", "rpp_id_posto_acesso"),
        };

        private classTblPostoAcesso mclassTblPostoAcesso;
        /// <summary>
        /// Shared buffer written by cargarDatos and read by the CRUD handlers. Its id is replaced
        /// only when txt_Id has text, otherwise it keeps the id from the previous call.
        /// </summary>
        private GetSetManagement.GetSetGlobal elementList;

        public frmPostoAcesso()
        {
            InitializeComponent();
            // These handlers are wired here rather than in the designer file, so renaming them
            // only touches this file.
            complexClass.aplicarCorSelecaoLinhaDataGrid(dgvDatos);
            this.txt_Descricao.KeyPress += new KeyPressEventHandler(txt_Descricao_KeyPress);
            this.dgvDatos.CellDoubleClick += new DataGridViewCellEventHandler(dgv_CellDoubleClick);

            mclassTblPostoAcesso = new classTblPostoAcesso();
            elementList = new GetSetManagement.GetSetGlobal();
        }

        /// <summary>
        /// Set by the parent before showing the form; both flags must be true for a double-click to
        /// send a row.
        /// </summary>
        public bool SendCellValuesToParent { get; set; } = true;
        public bool ExecuteCellDoubleClick { get; set; } = true;
        /// <summary>
        /// Zero (the default) keeps normal mode; any positive value turns on picker mode in
        /// frmPostoAcesso_Load and also becomes the form's opacity.
        /// </summary>
        public double ChildFormOpacity { get; set; }
        public bool PanelEditVisible { get; set; }
        public bool PanelToolStripVisible { get; set; }

        public delegate void ClientSelectedEventHandler(object sender, ClientSelectedEventArgs e);

        public class ClientSelectedEventArgs : EventArgs
        {
            public string dgvCell_0 { get; set; }
            public string dgvCell_1 { get; set; }
            public string dgvCell_2 { get; set; }
        }

        /// <summary>
        /// Raised only from dgv_CellDoubleClick, with the first three cells as text.
        /// </summary>
        public event ClientSelectedEventHandler rowSelected;

        private void frmPostoAcesso_Load(object sender, EventArgs e)
        {
            // Button visibility is applied first; in picker mode the loop below then removes the
            // CRUD buttons anyway.
            cargarBotao();
            cargar();

            /* modo de exibicao como formulario filho */
            if (ChildFormOpacity > 0d)
            {
                Opacity = ChildFormOpacity;
                pnl_edt.Visible = PanelEditVisible;
                pnl_toolStrip.Visible = PanelToolStripVisible;

                // Removing the items, not just hiding them, overrides whatever visibility
                // cargarBotao set a moment earlier.
                foreach (ToolStripItem botao in new ToolStripItem[] { tsbAdicinar, tsbAlterar, tsbExcluir, tsbExcluirPerm, tsbRecuperarExcluido })
                {
                    toolStrip1.Items.Remove(botao);
                }
            }
        }

        private void cargarBotao()
        {
            // Button visibility comes from the current access area in g_IdAreaAcesso for this
            // form's system part.
            GetSetManagement.GetSetGlobal visibilidadeBotoesCRUD = new complexClass().getVisibilidadeBotoesCRUDSistema(_posicaoMatrizParteSistemaPostoAcesso, 1, 1, gv.GlobalVariables.g_IdAreaAcesso);

            tsbAdicinar.Visible = visibilidadeBotoesCRUD.visibilidadeTSBbAdicinar;
            tsbAlterar.Visible = visibilidadeBotoesCRUD.visibilidadeTSBAlterar;
            tsbExcluir.Visible = visibilidadeBotoesCRUD.visibilidadeTSBExcluir;
            tsbExcluirPerm.Visible = visibilidadeBotoesCRUD.visibilidadeTSBExcluirPerm;
            tsbRecuperarExcluido.Visible = visibilidadeBotoesCRUD.visibilidadeTSBRecuperarExcluido;
        }

        private void dgv_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // RowIndex is -1 for the header row, so header double-clicks are ignored.
            if (!ExecuteCellDoubleClick || e.RowIndex < 0 || !SendCellValuesToParent)
            {
                return;
            }

            DataGridViewRow linha = dgvDatos.Rows[e.RowIndex];
            // Cells 0 to 2 hold id, name and comment in the order cargar adds them.
            // Convert.ToString turns a null cell into an empty string. The form closes even when
            // no one has subscribed.
            rowSelected?.Invoke(this, new ClientSelectedEventArgs
            {
                dgvCell_0 = Convert.ToString(linha.Cells[0].Value),
                dgvCell_1 = Convert.ToString(linha.Cells[1].Value),
                dgvCell_2 = Convert.ToString(linha.Cells[2].Value)
            });
            this.Close();
        }

        /// <summary>
        /// Carga paginada, com a visibilidade e a cor de cada linha pelo ranking da area do criador.
        /// </summary>
        private void cargar(string filtro = "")
        {
            // Clearing first matters because cargar runs on every search keystroke and after each
            // operation; without it rows would pile up.
            dgvDatos.Rows.Clear();
            toolStripProgressBar.Value = 0;

            complexClass _complexClass = new complexClass();
            // Caches ranking per area id, so ObterPosicaoRanking runs once per distinct area per
            // load instead of once per row.
            Dictionary<int, int> rankingPorAreaAcesso = new Dictionary<int, int>();
            // The total is used only to scale the progress bar.
            int total = mclassTblPostoAcesso.consultaGetSetGlobalCount(filtro);
            int offset = 0;
            List<GetSetManagement.GetSetGlobal> pagina;
            do
            {
                pagina = mclassTblPostoAcesso.consultaGetSetGlobalPaginadoStr(offset, _pageSizePostoAcesso, filtro);
                for (int i = 0; i < pagina.Count; i++)
                {
                    GetSetManagement.GetSetGlobal item = pagina[i];
                    if (!rankingPorAreaAcesso.TryGetValue(item.id_area_acesso, out int posicaoRanking))
                    {
                        posicaoRanking = _complexClass.ObterPosicaoRanking(item.id_area_acesso);
                        rankingPorAreaAcesso[item.id_area_acesso] = posicaoRanking;
                    }

                    // offset + i is the row's position in the whole result, while
                    // dgvDatos.Rows.Count is how many rows are shown so far; these differ once
                    // rows are skipped.
                    GetSetManagement.GetSetGlobal status = _complexClass.getVisibilidadeLinhaDataGrid(offset + i, posicaoRanking, item.pa_excluir, item.pa_ativo, dgvDatos.Rows.Count, _posicaoMatrizParteSistemaPostoAcesso);
                    // Skipped rows still advance offset, because offset counts fetched rows, not
                    // shown rows.
                    if (status.visibilidadeLinhaDataGrid != 1)
                    {
                        continue;
                    }

                    // RowTemplate affects only rows added afterwards, so it is set before
                    // Rows.Add.
                    dgvDatos.RowTemplate.Height = frmGrupoAcesso.ROW_HEIGTH;
                    int linha = dgvDatos.Rows.Add(item.id_posto_acesso, item.pa_nome, item.pa_comentario);
                    dgvDatos.Rows[linha].DefaultCellStyle.BackColor = status.statusLinhaColor;
                }

                offset += pagina.Count;
                // With a total of 450, the bar shows 44 after page one (200), 88 after page two
                // (400), and 100 after the third page of 50 rows, which also ends the loop. A
                // total of 0 shows 100 directly. When the total is an exact multiple of 200, one
                // extra empty page ends the loop.
                toolStripProgressBar.Value = total > 0 ? Math.Min(100, offset * 100 / total) : 100;
            } while (pagina.Count >= _pageSizePostoAcesso);

            toolStripProgressBar.Value = 100;
            toolStripLabel.Text = "100%";
        }

        private void txt_buscar_TextChanged(object sender, EventArgs e)
        {
            // Each change to the search text reloads every page with the trimmed filter.
            cargar(txt_buscar.Text.Trim());
        }

        private void dgvDatos_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0)
            {
                DataGridViewRow linha = dgvDatos.Rows[e.RowIndex];
                // Reads by column name, whereas dgv_CellDoubleClick reads the same data by index 0
                // to 2.
                txt_Id.Text = Convert.ToString(linha.Cells["Col1"].Value);
                txt_Descricao.Text = Convert.ToString(linha.Cells["Col2"].Value);
                txt_Comentario.Text = Convert.ToString(linha.Cells["Col3"].Value);
            }
        }

        private void cargarDatos()
        {
            if (txt_Id.Text.Trim() != "")
            {
                // int.Parse is reached only with non-blank text; the box is filled from the grid's
                // id column.
                elementList.id_posto_acesso = int.Parse(this.txt_Id.Text.Trim());
            }

            elementList.pa_nome = this.txt_Descricao.Text.Trim();
            elementList.pa_comentario = this.txt_Comentario.Text.Trim();
        }

        private void limparDatos()
        {
            txt_Id.Text = "";
            txt_Descricao.Text = "";
            txt_Comentario.Text = "";
        }

        private bool validaDados()
        {
            // Only the name is required; an empty comment is accepted.
            if (txt_Descricao.Text.Trim() == "")
            {
                MessageBox.Show(LanguageManager.T(""));
                return false;
            }

            return true;
        }

        private void txt_Descricao_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Forces typed letters to upper case, the same case PedirNovoNome applies, so names
            // are stored and compared in one case.
            if (Char.IsLower(e.KeyChar))
            {
                e.KeyChar = char.ToUpper(e.KeyChar);
            }
        }

        private void tsbAdicinar_Click(object sender, EventArgs e)
        {
            // Button2 makes No the default, so pressing Enter cancels.
            if (MessageBox.Show(LanguageManager.T("mb_19dbfdaab8"), LanguageManager.T(""), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
            {
                return;
            }

            cargarDatos();
            // Duplicate names are rejected before agregar is ever called.
            if (mclassTblPostoAcesso.fa_verificaDuplicadoPostoAcesso(elementList.pa_nome))
            {
                MessageBox.Show(LanguageManager.T(""), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            else if (mclassTblPostoAcesso.agregar(elementList))
            {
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
            if (!validaDados()) { return; }

            if (MessageBox.Show(LanguageManager.T("mb_6682612c56"), LanguageManager.T(""), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                cargarDatos();

                if (mclassTblPostoAcesso.alterar(elementList))
                {
                    this.cargar();
                    this.limparDatos();
                }
                else
                {
                    MessageBox.Show(LanguageManager.T("mb_eda154d78e"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        private void tsbExcluir_Click(object sender, EventArgs e)
        {
            if (!validaDados()) { return; }

            if (MessageBox.Show(LanguageManager.T(""), LanguageManager.T(""), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                cargarDatos();

                // Because of &&, the role permission rows are updated only after excluir succeeds;
                // a false from either call shows the error message.
                if (mclassTblPostoAcesso.excluir(elementList)
                    && mclassTblPostoAcesso.AlteraLinhasPorIdPostoAcessoPermissaoPostorExcluirRole(elementList.id_posto_acesso))
                {
                    this.cargar();
                    this.limparDatos();
                }
                else
                {
                    MessageBox.Show(LanguageManager.T(""), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Recupera um posto excluido. Se o nome ja estiver ocupado por outro posto ativo, oferece
        /// renomear e recuperar, ou excluir o posto permanentemente.
        /// </summary>
        private void tsbRecuperarExcluido_Click(object sender, EventArgs e)
        {
            // Recovery needs a post selected from the grid.
            if (txt_Id.Text.Trim() == "")
            {
                MessageBox.Show(LanguageManager.T("mb_11286bc617"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            cargarDatos();
            int idPosto = elementList.id_posto_acesso;
            // The post is re-read from storage so that only a post actually marked pa_excluir = 1
            // is recovered.
            GetSetManagement.GetSetGlobal postoExcluido = mclassTblPostoAcesso.consultarPostoAcessoPorId(idPosto);

            if (postoExcluido == null || postoExcluido.pa_excluir != 1)
            {
                MessageBox.Show(LanguageManager.T(""), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            string novoNome = null;
            // A false result takes the plain confirmation path; a true result reaches the conflict
            // dialog below, which offers renaming or permanent deletion.
            if (!mclassTblPostoAcesso.fa_VerificaDuplicadoPostoAcessoAtivo(idPosto, postoExcluido.pa_nome))
            {
                if (MessageBox.Show(LanguageManager.T("mb_a324da4876"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                {
                    return;
                }
            }
            else
            {
                DialogResult resposta = MessageBox.Show(LanguageManager.T("mb_a0578b28ae") + postoExcluido.pa_nome + "'.\n",
                    gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button3);

                // Yes asks for a new name, No deletes permanently, and Cancel maps to "" and
                // aborts.
                if (resposta == DialogResult.No)
                {
                    ExcluirPermanentePostoAcesso(idPosto);
                    return;
                }

                // null means recover under the old name, while "" means the user gave up; the
                // check below relies on that difference.
                novoNome = resposta == DialogResult.Yes ? PedirNovoNome(idPosto, postoExcluido.pa_nome) : "";
                if (novoNome == "")
                {
                    return;
                }
            }

            bool recuperado = novoNome == null
                ? mclassTblPostoAcesso.recuperarExcluidoPostoAcesso(idPosto)
                : mclassTblPostoAcesso.recuperarExcluidoComNovoNomePostoAcesso(idPosto, novoNome);

            // Role permission rows are restored only when the post itself was recovered.
            if (recuperado && mclassTblPostoAcesso.RecuperaLinhasPorIdPostoAcessoPermissaoPostoRecuperarRole(idPosto))
            {
                this.cargar();
                this.limparDatos();
            }
            else
            {
                MessageBox.Show(LanguageManager.T("mb_81793b09cf"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private string PedirNovoNome(int idPosto, string nomeAtual)
        {
            while (true)
            {
                // InputBox returns "" on Cancel. Because the suggested default is the current,
                // conflicting name, confirming it unchanged triggers the warning again.
                string novoNome = Interaction.InputBox(LanguageManager.T("mb_e80cf7991e"), gv.GlobalVariables.g_TextoGeralMensagem, nomeAtual, -1, -1).Trim().ToUpper();

                // Loops until the name is free or empty, so the caller gets either a usable name
                // or "" to abort.
                if (novoNome == "" || !mclassTblPostoAcesso.fa_VerificaDuplicadoPostoAcessoAtivo(idPosto, novoNome))
                {
                    return novoNome;
                }

                MessageBox.Show(LanguageManager.T("'") + novoNome + LanguageManager.T("'."), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private void tsbExcluirPerm_Click(object sender, EventArgs e)
        {
            // Only the name is validated here; the id comes from txt_Id through cargarDatos.
            if (!validaDados()) { return; }

            cargarDatos();
            ExcluirPermanentePostoAcesso(elementList.id_posto_acesso);
        }

        /// <summary>
        /// Exclui definitivamente o posto (e suas linhas de role_permissao_posto), somente quando
        /// nenhum usuario ou registro de dispositivo o usa.
        /// </summary>
        private void ExcluirPermanentePostoAcesso(int idPosto)
        {
            complexClass _complexClass = new complexClass();
            // Pre-check before asking for confirmation. A failed query blocks the deletion just as
            // found links do, and then the listed links may be empty.
            ResultadoConsultaVinculos consultaVinculos = _complexClass.consultarVinculosInternos(_mapaVinculosInternosPostoAcesso, idPosto);

            if (consultaVinculos.Status != StatusConsultaVinculos.Sucesso || consultaVinculos.Vinculos.Count > 0)
            {
                MessageBox.Show(LanguageManager.T("") + complexClass.FormatarListaVinculos(consultaVinculos.Vinculos), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            if (MessageBox.Show(LanguageManager.T(""), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
            {
                return;
            }

            // Links are checked again inside this call, so a link created after the pre-check
            // still yields BloqueadoPorVinculos.
            ResultadoExclusaoPermanente resultado = _complexClass.excluirPermanenteComGuardaVinculos(
                "posto_acesso", "id_posto_acesso", idPosto, _mapaVinculosInternosPostoAcesso, _associacoesExclusaoPostoAcesso);

            if (resultado.Status == StatusExclusaoPermanente.Sucesso)
            {
                this.cargar();
                this.limparDatos();
            }
            else if (resultado.Status == StatusExclusaoPermanente.BloqueadoPorVinculos)
            {
                MessageBox.Show(LanguageManager.T("mb_7110f0372c") + complexClass.FormatarListaVinculos(resultado.Vinculos), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            else
            {
                MessageBox.Show(LanguageManager.T(""), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void tsbAtualizar_Click(object sender, EventArgs e)
        {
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
