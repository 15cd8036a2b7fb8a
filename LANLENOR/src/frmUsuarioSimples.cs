/*
 * Lists users in a grid and lets them be added, edited, soft-deleted, recovered or permanently
 * deleted, or lets the form act as a picker of one or more users. cargar reads the users page by
 * page and keeps vGetSetG index-aligned with the grid rows. A row click copies that record into
 * the edit panel, and the toolbar handlers read the panel back through validaDados and cargarDatos
 * before calling mclassTblUsuarioSimples. They reload the grid only on success. When
 * ChildFormOpacity is above zero the form becomes a picker: write buttons are removed, and a
 * double-click or Enter raises usuariosSelecionados and then closes the form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using LANLENOR.Class;
using gv;
using Microsoft.VisualBasic;

namespace LANLENOR
{
    /// <summary>
    /// Usuarios (login_password + pessoa + login_empresa) sobre classTblUsuarioSimples, no padrao de
    /// frmGrupoAcesso; tambem seletor de um ou varios usuarios (evento usuariosSelecionados).
    /// </summary>
    public partial class frmUsuarioSimples : Form
    {
        /// <summary>
        /// Passed both to getVisibilidadeBotoesCRUDSistema and to getVisibilidadeLinhaDataGrid, so
        /// the button rules and the row rules come from the same entry.
        /// </summary>
        private const int _posicaoMatrizParteSistemaUsuario = 17;
        /// <summary>
        /// Paging stops at the first page shorter than this. For example, 450 users load as pages
        /// of 200, 200 and 50. With exactly 400 users, a third query returns 0 rows and ends the
        /// loop.
        /// </summary>
        private const int _pageSizeUsuario = 200;

        /// <summary>
        /// Every table and column that can hold a user id. The same array feeds the pre-check in
        /// ExcluirPermanenteUsuario and the guarded delete in the data layer, so an entry added
        /// here is enforced by both. The last entry is built with Especial rather than Direto.
        /// </summary>
        private static readonly VinculoInternoDef[] _mapaVinculosInternosUsuario = new VinculoInternoDef[]
        {
            VinculoInternoDef.Direto(LanguageManager.T(""), "company", "fk_cpn_id_login_password"),
            VinculoInternoDef.Direto(LanguageManager.T(""), "grupo_acesso", "ga_fk_id_login_password"),
            VinculoInternoDef.Direto(LanguageManager.T(""), "area_acesso", "aa_fk_id_login_password"),
            VinculoInternoDef.Direto(LanguageManager.T(""), "posto_acesso", "pa_fk_id_login_password"),
            VinculoInternoDef.Direto(LanguageManager.T(""), "setup_ftp", "sftp_fk_id_login_password"),
            VinculoInternoDef.Direto(LanguageManager.T(""), "setup_banco_dados", "sbd_fk_id_login_password"),
            VinculoInternoDef.Direto(LanguageManager.T(""), "nome_label_codigo", "nlc_fk_id_login_password"),
            VinculoInternoDef.Direto(LanguageManager.T(""), "role_permissao_sistema", "rps_id_login_password"),
            VinculoInternoDef.Direto(LanguageManager.T(""), "role_permissao_posto", "rpp_id_login_password"),
            VinculoInternoDef.Direto(LanguageManager.T(""), "grupo_funcional", "gf_id_usuario"),
            VinculoInternoDef.Direto(LanguageManager.T(""), "grupo_funcional_usuario", "gfu_fk_id_login_password"),
            VinculoInternoDef.Direto(LanguageManager.T(""), "grupo_funcional_usuario", "gfu_id_usuario"),
            VinculoInternoDef.Direto(LanguageManager.T(""), "ativa_software", "kas_id_login_password"),
            VinculoInternoDef.Direto(LanguageManager.T(""), "sia_controle_acesso_usuario", "sca_id_login_password"),
            VinculoInternoDef.Direto(LanguageManager.T(""), "ordem_compra", "oc_id_login_password"),
            VinculoInternoDef.Direto(LanguageManager.T(""), "produto_ordem_compra", "poc_fk_id_login_password"),
            VinculoInternoDef.Direto(LanguageManager.T(""), "arquivo_aprovacao_processo", "aap_fk_id_solicitante"),
            VinculoInternoDef.Direto(LanguageManager.T(""), "arquivo_aprovacao_processo", "aap_fk_id_executor_cancelamento"),
            VinculoInternoDef.Direto(LanguageManager.T(""), "arquivo_aprovacao_ciclo", "aac_fk_id_criador"),
            VinculoInternoDef.Direto(LanguageManager.T(""), "arquivo_aprovacao_responsabilidade", "aar_fk_id_usuario"),
            VinculoInternoDef.Direto(LanguageManager.T(""), "arquivo_aprovacao_responsabilidade", "aar_fk_id_executor_substituicao"),
            VinculoInternoDef.Direto(LanguageManager.T(""), "arquivo_aprovacao_interacao", "aai_fk_id_usuario"),
            VinculoInternoDef.Especial(LanguageManager.T(""), "pessoa.pessoa_id_login_senha(registrador)"),
        };

        /// <summary>
        /// Data-access object used for every query and write on this form.
        /// </summary>
        private classTblUsuarioSimples mclassTblUsuarioSimples;
        /// <summary>
        /// Created once and refilled by cargarDatos before each add or alter. Only the fields
        /// cargarDatos assigns are refreshed, and any other field keeps whatever an earlier call
        /// left in it.
        /// </summary>
        private GetSetManagement.GetSetGlobal elementList;

        /// <summary>
        /// Usuarios das linhas do grid, na mesma ordem.
        /// </summary>
        private List<GetSetManagement.GetSetGlobal> vGetSetG;

        /// <summary>
        /// InitializeComponent must run first, because the row colour and the double-click handler
        /// are attached to the dgvDatos instance it creates.
        /// </summary>
        public frmUsuarioSimples()
        {
            InitializeComponent();
            complexClass.aplicarCorSelecaoLinhaDataGrid(dgvDatos);
            this.dgvDatos.CellDoubleClick += new DataGridViewCellEventHandler(dgv_CellDoubleClick);

            mclassTblUsuarioSimples = new classTblUsuarioSimples();
            elementList = new GetSetManagement.GetSetGlobal();
            vGetSetG = new List<GetSetManagement.GetSetGlobal>();
        }

        /// <summary>
        /// Must be true together with ExecuteCellDoubleClick for a double-click to send the row.
        /// </summary>
        public bool SendCellValuesToParent { get; set; } = true;
        public bool ExecuteCellDoubleClick { get; set; } = true;
        /// <summary>
        /// Any value above zero switches the form into child or picker mode. At the default of
        /// zero, the three properties below are ignored.
        /// </summary>
        public double ChildFormOpacity { get; set; }
        public bool PanelEditVisible { get; set; }
        public bool PanelToolStripVisible { get; set; }

        /// <summary>
        /// No seletor, deixa na barra apenas o botao Sair.
        /// </summary>
        public bool ManterSomenteBotaoSair { get; set; }

        /// <summary>
        /// Seletor de varios usuarios: Enter envia as linhas marcadas por usuariosSelecionados.
        /// </summary>
        public bool ModoSelecaoMultipla { get; set; }

        /// <summary>
        /// Raised with at least one user, just before the form closes.
        /// </summary>
        public event EventHandler<UsuariosSelecionadosEventArgs> usuariosSelecionados;

        public class UsuariosSelecionadosEventArgs : EventArgs
        {
            public List<UsuarioSelecionadoInfo> Usuarios { get; set; }
        }

        /// <summary>
        /// Carries only identity, name, e-mail and area fields, not the login or the password.
        /// </summary>
        public class UsuarioSelecionadoInfo
        {
            public int IdLoginPassword { get; set; }
            public string PessoaNome { get; set; }
            public string PessoaSobrenome { get; set; }
            public string PessoaEmail { get; set; }
            public int IdAreaAcesso { get; set; }
            public string AaNome { get; set; }
        }

        private void frmUsuarioSimples_Load(object sender, EventArgs e)
        {
            // Button visibility is set before loading. Picker mode then removes items outright,
            // whatever their visibility.
            cargarBotao();
            cargar();

            if (ModoSelecaoMultipla)
            {
                dgvDatos.MultiSelect = true;
                dgvDatos.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
                // Attached only in multi-select mode, so in other modes Enter keeps the grid's
                // default behaviour.
                dgvDatos.KeyDown += dgvDatos_KeyDownSelecaoMultipla;
            }

            /* modo de exibicao como formulario filho */
            if (ChildFormOpacity > 0d)
            {
                Opacity = ChildFormOpacity;
                pnl_edt.Visible = PanelEditVisible;
                pnl_toolStrip.Visible = PanelToolStripVisible;
            }

            RemoverBotoesGravacaoSeletor();
        }

        /// <summary>
        /// Remove os botoes de gravacao quando o form e usado como seletor.
        /// </summary>
        private void RemoverBotoesGravacaoSeletor()
        {
            // Outside child mode every button stays, subject only to cargarBotao's visibility.
            if (ChildFormOpacity <= 0d)
            {
                return;
            }

            // ToList takes a snapshot, so items can be removed without altering the collection
            // being enumerated. The progress bar, label and separator are not ToolStripButtons and
            // are never touched. Atualizar and ClearUpload survive unless ManterSomenteBotaoSair
            // is set.
            foreach (ToolStripItem botao in toolStrip1.Items.OfType<ToolStripButton>().ToList())
            {
                bool gravacao = botao == tsbAdicinar || botao == tsbAlterar || botao == tsbExcluir || botao == tsbExcluirPerm || botao == tsbRecuperarExcluido;
                if (gravacao || (ManterSomenteBotaoSair && botao != tsbSair))
                {
                    toolStrip1.Items.Remove(botao);
                }
            }
        }

        /// <summary>
        /// Carrega os botões CRUD deste form.
        /// </summary>
        private void cargarBotao()
        {
            // The area used is the global current area, so button rights depend on the logged-in
            // user's area rather than on any row.
            GetSetManagement.GetSetGlobal visibilidadeBotoesCRUD = new complexClass().getVisibilidadeBotoesCRUDSistema(_posicaoMatrizParteSistemaUsuario, 1, 1, gv.GlobalVariables.g_IdAreaAcesso);

            tsbAdicinar.Visible = visibilidadeBotoesCRUD.visibilidadeTSBbAdicinar;
            tsbAlterar.Visible = visibilidadeBotoesCRUD.visibilidadeTSBAlterar;
            tsbExcluir.Visible = visibilidadeBotoesCRUD.visibilidadeTSBExcluir;
            tsbExcluirPerm.Visible = visibilidadeBotoesCRUD.visibilidadeTSBExcluirPerm;
            tsbRecuperarExcluido.Visible = visibilidadeBotoesCRUD.visibilidadeTSBRecuperarExcluido;
        }

        /// <summary>
        /// Carga paginada (200 por pagina), com a visibilidade e a cor de cada linha pelo ranking da area.
        /// </summary>
        private void cargar(string filtro = "")
        {
            // The grid and vGetSetG are cleared together so their indices stay aligned.
            dgvDatos.Rows.Clear();
            vGetSetG.Clear();
            toolStripProgressBar.Value = 0;

            complexClass _complexClass = new complexClass();
            // Caches ObterPosicaoRanking per area id. For example, 200 users spread over 3 areas
            // cost 3 ranking lookups instead of 200.
            Dictionary<int, int> rankingPorAreaAcesso = new Dictionary<int, int>();
            // Used only to scale the progress bar. The stop condition depends on page length
            // alone.
            int total = mclassTblUsuarioSimples.consultaUsuarioSimplesCount(filtro);
            int offset = 0;
            List<GetSetManagement.GetSetGlobal> pagina;
            do
            {
                pagina = mclassTblUsuarioSimples.consultaUsuarioSimplesPaginadoStr(offset, _pageSizeUsuario, filtro);
                for (int i = 0; i < pagina.Count; i++)
                {
                    GetSetManagement.GetSetGlobal item = pagina[i];
                    if (!rankingPorAreaAcesso.TryGetValue(item.id_area_acesso, out int posicaoRanking))
                    {
                        posicaoRanking = _complexClass.ObterPosicaoRanking(item.id_area_acesso);
                        rankingPorAreaAcesso[item.id_area_acesso] = posicaoRanking;
                    }

                    // Receives the absolute position offset+i and the current grid row count. Only
                    // a result of 1 adds the row, so hidden users are skipped in both the grid and
                    // vGetSetG.
                    GetSetManagement.GetSetGlobal status = _complexClass.getVisibilidadeLinhaDataGrid(offset + i, posicaoRanking, item.lp_excluir, item.lp_ativar, dgvDatos.Rows.Count, _posicaoMatrizParteSistemaUsuario);
                    if (status.visibilidadeLinhaDataGrid != 1)
                    {
                        continue;
                    }

                    // Set before Rows.Add, because a new row takes its height from the template.
                    dgvDatos.RowTemplate.Height = frmGrupoAcesso.ROW_HEIGTH;
                    int linha = dgvDatos.Rows.Add(item.id_login_password, item.lp_login, item.pessoa_nome, item.pessoa_sobrenome, item.pessoa_email, item.ga_nome, item.aa_nome, item.pa_nome);
                    dgvDatos.Rows[linha].DefaultCellStyle.BackColor = status.statusLinhaColor;
                    // Added in the same iteration as the grid row, which keeps vGetSetG[n]
                    // matching grid row n.
                    vGetSetG.Add(item);
                }

                offset += pagina.Count;
                // With total 450, the first page gives 200*100/450 = 44. Math.Min caps the value
                // at 100 if more rows arrive than the count reported. A zero total maps to 100
                // instead of dividing by zero.
                toolStripProgressBar.Value = total > 0 ? Math.Min(100, offset * 100 / total) : 100;
            } while (pagina.Count >= _pageSizeUsuario);

            toolStripProgressBar.Value = 100;
            toolStripLabel.Text = "100%";
        }

        private void txt_buscar_TextChanged(object sender, EventArgs e)
        {
            // Every keystroke runs a full count plus a paged reload with the trimmed text as the
            // filter.
            cargar(txt_buscar.Text.Trim());
        }

        private void dgvDatos_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // Header clicks give -1. The upper bound is checked against vGetSetG, the list the row
            // is read from.
            if (e.RowIndex < 0 || e.RowIndex >= vGetSetG.Count)
            {
                return;
            }

            GetSetManagement.GetSetGlobal usuario = vGetSetG[e.RowIndex];
            txt_Id.Text = Convert.ToString(usuario.id_login_password);
            txt_Nome.Text = usuario.pessoa_nome;
            txt_Sobrenome.Text = usuario.pessoa_sobrenome;
            txt_Email.Text = usuario.pessoa_email;
            // The stored password is loaded into the edit field, so an alter resends it unless the
            // user changes it.
            txt_Senha.Text = usuario.lp_password;
            txt_IdGrupoAcesso.Text = Convert.ToString(usuario.id_grupo_acesso);
            txt_GrupoAcesso.Text = usuario.ga_nome;
            txt_IdAreaAcesso.Text = Convert.ToString(usuario.id_area_acesso);
            txt_AreaAcesso.Text = usuario.aa_nome;
            txt_IdPostoAcesso.Text = Convert.ToString(usuario.id_posto_acesso);
            txt_PostoAcesso.Text = usuario.pa_nome;
        }

        private void dgv_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // A header double-click gives RowIndex -1 and is ignored.
            if (!ExecuteCellDoubleClick || e.RowIndex < 0 || !SendCellValuesToParent)
            {
                return;
            }

            EnviarUsuariosSelecionados(new List<int> { e.RowIndex });
        }

        private void dgvDatos_KeyDownSelecaoMultipla(object sender, KeyEventArgs e)
        {
            if (e.KeyCode != Keys.Return)
            {
                return;
            }

            // Marking the key handled stops the grid from also moving to the next row on Enter.
            e.Handled = true;
            e.SuppressKeyPress = true;
            // Rows are gathered from the selected cells, so with FullRowSelect a row contributes
            // many cells. For example, cells in rows 5, 2 and 5 become [2, 5].
            EnviarUsuariosSelecionados(dgvDatos.SelectedCells.Cast<DataGridViewCell>().Select(c => c.RowIndex).Where(i => i >= 0).Distinct().OrderBy(i => i).ToList());
        }

        private void EnviarUsuariosSelecionados(List<int> linhas)
        {
            // Indices outside vGetSetG are dropped, and each remaining row is mapped to the public
            // payload.
            List<UsuarioSelecionadoInfo> lista = linhas.Where(i => i < vGetSetG.Count).Select(i => vGetSetG[i]).Select(u => new UsuarioSelecionadoInfo
            {
                IdLoginPassword = u.id_login_password,
                PessoaNome = u.pessoa_nome,
                PessoaSobrenome = u.pessoa_sobrenome,
                PessoaEmail = u.pessoa_email,
                IdAreaAcesso = u.id_area_acesso,
                AaNome = u.aa_nome
            }).ToList();

            // With nothing valid, no event is raised and the form stays open.
            if (lista.Count == 0)
            {
                return;
            }

            usuariosSelecionados?.Invoke(this, new UsuariosSelecionadosEventArgs { Usuarios = lista });
            // Closes after the handlers return, so subscribers run while this form is still open.
            this.Close();
        }

        private void cargarDatos()
        {
            // An empty Id becomes 0, as used for inserts.
            elementList.id_login_password = txt_Id.Text.Trim() != "" ? int.Parse(txt_Id.Text.Trim()) : 0;
            elementList.pessoa_nome = txt_Nome.Text.Trim();
            elementList.pessoa_sobrenome = txt_Sobrenome.Text.Trim();
            elementList.pessoa_email = txt_Email.Text.Trim();
            // Unlike the other fields the password is not trimmed, and validaDados checks it
            // untrimmed too.
            elementList.lp_password = txt_Senha.Text;
            // These parses assume validaDados already confirmed the three id boxes are non-empty.
            // The boxes are read-only and filled only from the grid or the lookup pickers.
            elementList.lp_fk_id_grupo_acesso = int.Parse(txt_IdGrupoAcesso.Text.Trim());
            elementList.lp_fk_id_area_acesso = int.Parse(txt_IdAreaAcesso.Text.Trim());
            elementList.lp_fk_id_posto_acesso = int.Parse(txt_IdPostoAcesso.Text.Trim());
        }

        private void limparDatos()
        {
            // The hidden id boxes are cleared along with the visible names, so each lookup pair
            // stays consistent.
            foreach (TextBox campo in new TextBox[] { txt_Id, txt_Nome, txt_Sobrenome, txt_Email, txt_Senha, txt_IdGrupoAcesso, txt_GrupoAcesso, txt_IdAreaAcesso, txt_AreaAcesso, txt_IdPostoAcesso, txt_PostoAcesso })
            {
                campo.Text = "";
            }
        }

        private bool validaDados()
        {
            // Requires a name, a password, an e-mail that EmailValido accepts, and all three
            // access ids.
            if (txt_Nome.Text.Trim() == "" || txt_Senha.Text == "" || !LoginProveedorUtil.EmailValido(txt_Email.Text.Trim())
                || txt_IdGrupoAcesso.Text.Trim() == "" || txt_IdAreaAcesso.Text.Trim() == "" || txt_IdPostoAcesso.Text.Trim() == "")
            {
                MessageBox.Show(LanguageManager.T(""));
                return false;
            }

            return true;
        }

        private void MostrarResultadoUnicidade(ResultadoUnicidadeUsuario resultado, string chaveFalha)
        {
            // Both duplicate outcomes share one warning. Any other result shows the caller's key
            // as an error.
            if (resultado == ResultadoUnicidadeUsuario.EmailDuplicado || resultado == ResultadoUnicidadeUsuario.LoginDuplicado)
            {
                MessageBox.Show(LanguageManager.T("mb_b468154366"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            MessageBox.Show(LanguageManager.T(chaveFalha), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        private void tsbAdicinar_Click(object sender, EventArgs e)
        {
            if (!validaDados()) { return; }

            if (MessageBox.Show(LanguageManager.T("mb_19dbfdaab8"), LanguageManager.T(""), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
            {
                return;
            }

            // Cleared before cargarDatos so the record goes in with id 0 even if a grid row was
            // selected.
            txt_Id.Text = "";
            cargarDatos();
            // Passes false and an empty key in the positions where tsbAlterar passes the extracted
            // key.
            if (mclassTblUsuarioSimples.agregarTransacional(elementList, elementList.pessoa_email, false, "", out string loginGravado, out ResultadoUnicidadeUsuario resultado))
            {
                // Reloads without the search filter even if txt_buscar still holds text.
                this.cargar();
                this.limparDatos();
            }
            else
            {
                MostrarResultadoUnicidade(resultado, "mb_3af0322306");
            }
        }

        private void tsbAlterar_Click(object sender, EventArgs e)
        {
            if (txt_Id.Text.Trim() == "" || !validaDados()) { return; }

            if (MessageBox.Show(LanguageManager.T("mb_6682612c56"), LanguageManager.T(""), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
            {
                return;
            }

            cargarDatos();

            /* login de fornecedor (e-mail + chave): a chave e mantida */
            GetSetManagement.GetSetGlobal atual = vGetSetG.FirstOrDefault(u => u.id_login_password == elementList.id_login_password);
            string chaveAtual = atual == null ? "" : LoginProveedorUtil.ExtrairChaveDoLogin(atual.lp_login, atual.pessoa_email);

            // The boolean argument is true only when a key was extracted from the current login.
            if (mclassTblUsuarioSimples.alterarTransacional(elementList, elementList.pessoa_email, chaveAtual != "", chaveAtual, out string loginGravado, out ResultadoUnicidadeUsuario resultado))
            {
                this.cargar();
                this.limparDatos();
            }
            else
            {
                MostrarResultadoUnicidade(resultado, "mb_eda154d78e");
            }
        }

        private void tsbExcluir_Click(object sender, EventArgs e)
        {
            if (txt_Id.Text.Trim() == "") { return; }

            if (MessageBox.Show(LanguageManager.T(""), LanguageManager.T(""), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
            {
                return;
            }

            // Only a successful result reloads the grid and clears the fields. On false, nothing
            // is shown.
            if (mclassTblUsuarioSimples.excluir(int.Parse(txt_Id.Text.Trim())))
            {
                this.cargar();
                this.limparDatos();
            }
        }

        /// <summary>
        /// Recupera um usuario excluido. Se o login ja estiver em uso por outra conta ativa,
        /// oferece recuperar com outro login, ou excluir o usuario permanentemente.
        /// </summary>
        private void tsbRecuperarExcluido_Click(object sender, EventArgs e)
        {
            if (txt_Id.Text.Trim() == "")
            {
                MessageBox.Show(LanguageManager.T("mb_11286bc617"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            int idUsuario = int.Parse(txt_Id.Text.Trim());
            // Re-read from the database, so the deleted flag checked is the stored one rather than
            // the grid's copy.
            GetSetManagement.GetSetGlobal usuarioExcluido = mclassTblUsuarioSimples.consultarUsuarioPorId(idUsuario);

            // Only a record whose lp_excluir equals 1 can be recovered.
            if (usuarioExcluido == null || usuarioExcluido.lp_excluir != 1)
            {
                MessageBox.Show(LanguageManager.T(""), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            bool recuperado;
            // When no active account uses the stored login, the user is restored as-is after a
            // confirmation.
            if (!mclassTblUsuarioSimples.fa_VerificaDuplicadoLoginAtivo(idUsuario, usuarioExcluido.lp_login))
            {
                if (MessageBox.Show(LanguageManager.T("mb_a324da4876"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                {
                    return;
                }

                recuperado = mclassTblUsuarioSimples.recuperarExcluidoUsuario(idUsuario);
            }
            else
            {
                // Yes asks for a new login, No goes to permanent deletion, and Cancel, the
                // default, stops.
                DialogResult resposta = MessageBox.Show(LanguageManager.T("mb_a0578b28ae") + usuarioExcluido.lp_login + "'.\n",
                    gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button3);

                if (resposta == DialogResult.No)
                {
                    ExcluirPermanenteUsuario(idUsuario);
                    return;
                }

                // Cancel and an empty reply from PedirNovoLogin both end up here as "" and abort.
                string novoLogin = resposta == DialogResult.Yes ? PedirNovoLogin(idUsuario, usuarioExcluido.lp_login) : "";
                if (novoLogin == "")
                {
                    return;
                }

                recuperado = mclassTblUsuarioSimples.recuperarExcluidoComNovoLoginUsuario(idUsuario, novoLogin);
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

        private string PedirNovoLogin(int idUsuario, string loginAtual)
        {
            // Repeats until the reply is empty, which is what InputBox returns on cancel, or is a
            // login no active account uses. The stored login is offered as the default text.
            while (true)
            {
                string novoLogin = Interaction.InputBox(LanguageManager.T("mb_e80cf7991e"), gv.GlobalVariables.g_TextoGeralMensagem, loginAtual, -1, -1).Trim();

                if (novoLogin == "" || !mclassTblUsuarioSimples.fa_VerificaDuplicadoLoginAtivo(idUsuario, novoLogin))
                {
                    return novoLogin;
                }

                // A duplicate reply is reported and the prompt shown again.
                MessageBox.Show(LanguageManager.T("'") + novoLogin + LanguageManager.T("'."), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private void tsbExcluirPerm_Click(object sender, EventArgs e)
        {
            // An empty Id does nothing, with no message.
            if (txt_Id.Text.Trim() != "")
            {
                ExcluirPermanenteUsuario(int.Parse(txt_Id.Text.Trim()));
            }
        }

        /// <summary>
        /// Exclui definitivamente o usuario (com pessoa, login_empresa e login_password_reset_senha),
        /// somente quando nenhum registro o referencia.
        /// </summary>
        private void ExcluirPermanenteUsuario(int idUsuario)
        {
            // Pre-checks every link in the map before asking for confirmation.
            ResultadoConsultaVinculos consultaVinculos = new complexClass().consultarVinculosInternos(_mapaVinculosInternosUsuario, idUsuario);

            // A failed lookup blocks deletion just as found links do, and the message lists
            // whatever links were returned.
            if (consultaVinculos.Status != StatusConsultaVinculos.Sucesso || consultaVinculos.Vinculos.Count > 0)
            {
                MessageBox.Show(LanguageManager.T("") + complexClass.FormatarListaVinculos(consultaVinculos.Vinculos), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            if (MessageBox.Show(LanguageManager.T(""), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
            {
                return;
            }

            // The data layer checks the same map again and can still return BloqueadoPorVinculos
            // with its own list of links.
            ResultadoExclusaoPermanente resultado = mclassTblUsuarioSimples.excluirPermanenteComGuardaVinculosUsuario(idUsuario, _mapaVinculosInternosUsuario);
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
            // Unlike the reloads after saves, this keeps the current search filter.
            cargar(txt_buscar.Text.Trim());
        }

        private void tsbSair_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void tsbClearUpload_Click(object sender, EventArgs e)
        {
            // Clears the edit fields only. The grid and its selection are unchanged.
            limparDatos();
        }

        private void btnGrupoAcesso_Click(object sender, EventArgs e)
        {
            // Opened modally as a child with edit panel hidden. The handler copies cell 0 into the
            // hidden id box and cell 1 into the name box that validaDados and cargarDatos read.
            frmGrupoAcesso seletor = new frmGrupoAcesso { ChildFormOpacity = 0.9, PanelEditVisible = false, PanelToolStripVisible = true };
            seletor.rowSelected += (remetente, linha) => { txt_IdGrupoAcesso.Text = linha.dgvCell_0; txt_GrupoAcesso.Text = linha.dgvCell_1; };
            seletor.ShowDialog(this);
        }

        private void btnAreaAcesso_Click(object sender, EventArgs e)
        {
            // Same pattern as the group lookup, filling the area id and name pair.
            frmAreaAcesso seletor = new frmAreaAcesso { ChildFormOpacity = 0.9, PanelEditVisible = false, PanelToolStripVisible = true };
            seletor.rowSelected += (remetente, linha) => { txt_IdAreaAcesso.Text = linha.dgvCell_0; txt_AreaAcesso.Text = linha.dgvCell_1; };
            seletor.ShowDialog(this);
        }

        private void btnPostoAcesso_Click(object sender, EventArgs e)
        {
            // Same pattern, filling the posto id and name pair.
            frmPostoAcesso seletor = new frmPostoAcesso { ChildFormOpacity = 0.9, PanelEditVisible = false, PanelToolStripVisible = true };
            seletor.rowSelected += (remetente, linha) => { txt_IdPostoAcesso.Text = linha.dgvCell_0; txt_PostoAcesso.Text = linha.dgvCell_1; };
            seletor.ShowDialog(this);
        }
    }
}
