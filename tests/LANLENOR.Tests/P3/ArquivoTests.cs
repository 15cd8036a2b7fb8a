/*
 * Tests the file screen frmAddArquivo and its helpers against the live database shared through
 * SessaoTeste. Most tests seed rows with SQL, open the form, fill its private controls and click
 * toolbar buttons, then check the database, the mail folder, a downloaded copy or the messages the
 * Tela recorded. Dialog answers are queued on the Tela before the click that opens the dialog,
 * because the dialog appears while PerformClick is still running. NovoTipoArquivo,
 * NovoGrupoComOUsuario and AbrirComArquivo build the type, group and filled form that several
 * tests share.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using LANLENOR.Tests.Infra;
using LANLENOR.Visual;
using Xunit;

namespace LANLENOR.Tests.P3
{
    /// <summary>
    /// IClassFixture makes xUnit build one SessaoTeste for the whole class and pass that same
    /// instance to every test's constructor.
    /// </summary>
    public class ArquivoTests : IClassFixture<SessaoTeste>
    {
        /// <summary>
        /// The upload test counts the .eml files here before and after the upload, and reads the
        /// newest one to find the notice.
        /// </summary>
        private const string PastaEmails = "/var/lib/lanlenor/mail";
        private readonly SessaoTeste mSessao;

        /// <summary>
        /// xUnit creates a new instance for each test, so Aplicar and the sending account are set
        /// again before every test, even if an earlier test changed them.
        /// </summary>
        public ArquivoTests(SessaoTeste sessao)
        {
            mSessao = sessao;
            sessao.Aplicar();
            // Conta de envio da empresa, como o login a lê do registro de acesso.
            gv.GlobalVariables.g_ScaEmailGestorAuxiliar = "arquivos@lanlenor.local";
            gv.GlobalVariables.g_ScaSenhaEmailGestorAuxiliar = "senha";
        }

        /// <summary>
        /// Inserts an active file type owned by the session user and company, and returns its new
        /// id through RETURNING, so a test can select that id in cboTipoArquivo.
        /// </summary>
        private int NovoTipoArquivo()
        {
            return (int)Tela.Escalar("INSERT INTO tipo_desenho (tide_nome, tide_comentario, tide_ativo, tide_excluir, tide_id_client, tide_fk_id_company) " +
                "VALUES (@n, '', 1, 0, @u, @e) RETURNING id_tipo_desenho", ("@n", Tela.Unico("TIPO")), ("@u", mSessao.IdLoginPassword), ("@e", mSessao.IdEmpresa));
        }

        /// <summary>
        /// Creates an active group, adds the session user to it at level 1 and returns the group id
        /// to tick in clbGrupos. The membership insert has no RETURNING, so its result is ignored.
        /// </summary>
        private int NovoGrupoComOUsuario()
        {
            int grupo = (int)Tela.Escalar("INSERT INTO grupo_funcional (gf_nome_grupo_funcional, gf_objetivo, gf_ativar, gf_excluir, gf_id_usuario, gf_fk_id_company) " +
                "VALUES (@n, '', 1, 0, @u, @e) RETURNING id_grupo_funcional", ("@n", Tela.Unico("GRUPO")), ("@u", mSessao.IdLoginPassword), ("@e", mSessao.IdEmpresa));
            Tela.Escalar("INSERT INTO grupo_funcional_usuario (gfu_fk_id_grupo_funcional, gfu_fk_id_login_password, gfu_id_usuario, gfu_nivel, gfu_fk_id_company) " +
                "VALUES (@g, @u, @u, 1, @e)", ("@g", grupo), ("@u", mSessao.IdLoginPassword), ("@e", mSessao.IdEmpresa));
            return grupo;
        }

        /// <summary>
        /// Processar runs after Show so the form's load work has run before the fields are filled.
        /// The revision is always "A", and the type combo is set by id through SelectedValue.
        /// </summary>
        private static frmAddArquivo AbrirComArquivo(string codigo, int idTipo, string caminho)
        {
            var form = new frmAddArquivo();
            form.Show();
            Tela.Processar();
            Tela.Campo<TextBox>(form, "txtCodigo").Text = codigo;
            Tela.Campo<TextBox>(form, "txtRevisao").Text = "A";
            Tela.Campo<ComboBox>(form, "cboTipoArquivo").SelectedValue = idTipo;
            Tela.Campo<TextBox>(form, "txtArquivo").Text = caminho;
            return form;
        }

        /// <summary>
        /// Full path: register with one group ticked, wait for the e-mail notice, then download the
        /// file back from FTP and compare it with the original.
        /// </summary>
        [Fact]
        public void RegistraArquivoEnviaAoFtpAvisaOGrupoPorEmailEBaixaDeVolta()
        {
            int idTipo = NovoTipoArquivo();
            int idGrupo = NovoGrupoComOUsuario();
            // The content carries a fresh Guid, so a matching download can only have come from
            // this upload.
            string caminho = Path.Combine(Path.GetTempPath(), Tela.Unico("peca").Replace(" ", "_") + ".txt");
            File.WriteAllText(caminho, "conteudo " + Guid.NewGuid());
            string codigo = Tela.Unico("DES");
            // Taken before the form opens, so any mail the upload writes raises the count checked
            // later.
            int emailsAntes = Directory.GetFiles(PastaEmails, "*.eml").Length;
            using (var tela = new Tela())
            {
                frmAddArquivo form = AbrirComArquivo(codigo, idTipo, caminho);
                var grupos = Tela.Campo<CheckedListBox>(form, "clbGrupos");
                // The list's items are KeyValuePair<int, string> keyed by group id, so the new
                // group's position is found by its key and that item is ticked.
                grupos.SetItemChecked(grupos.Items.Cast<System.Collections.Generic.KeyValuePair<int, string>>().ToList().FindIndex(g => g.Key == idGrupo), true);
                tela.Responder(DialogResult.Yes);
                Tela.Campo<ToolStripButton>(form, "tsbAdicinar").PerformClick();

                // Polls until the notification row for this code reads "Enviada", before the mail
                // folder is read.
                Tela.Esperar(() => "Enviada".Equals(Tela.Escalar("SELECT an_status FROM arquivo_notificacao n JOIN arquivo a ON a.id_arquivo = n.an_fk_id_arquivo " +
                    "WHERE a.arquivo_codigo_arquivo = @c", ("@c", codigo))));
                // The .eml with the latest write time is taken as this test's notice, and it must
                // name the session login.
                string email = File.ReadAllText(Directory.GetFiles(PastaEmails, "*.eml").OrderBy(f => File.GetLastWriteTimeUtc(f)).Last());
                Assert.True(Directory.GetFiles(PastaEmails, "*.eml").Length > emailsAntes);
                Assert.Contains(mSessao.Login, email);

                // O arquivo volta do FTP igual ao enviado.
                var grade = Tela.Campo<DataGridView>(form, "dgvDatos");
                // The download button acts on the selected row, so the row for this code is
                // clicked first.
                Tela.ClicarLinha(grade, r => (string)r.Cells["arquivo_codigo_arquivo"].Value == codigo);
                string baixado = Path.Combine(gv.GlobalVariables.g_FTPLocalDownload, Path.GetFileName(caminho));
                // Deleting the old copy first means the comparison cannot pass on a file left by
                // an earlier run.
                File.Delete(baixado);
                Tela.Campo<ToolStripButton>(form, "tsbDownload").PerformClick();
                Assert.Equal(File.ReadAllText(caminho), File.ReadAllText(baixado));
            }
        }

        /// <summary>
        /// Sets the global app-server FTP flag to 1 and expects a refusal with no arquivo row
        /// written. The finally block puts the flag back to 0 so later tests do not inherit it.
        /// </summary>
        [Fact]
        public void ServidorFtpDoSoftwareSemArmazenamentoContratadoRecusaOArquivo()
        {
            string caminho = Path.GetTempFileName();
            File.WriteAllText(caminho, "x");
            string codigo = Tela.Unico("SEMCOTA");
            gv.GlobalVariables.g_FTPConectaServidorApp = 1;
            try
            {
                using (var tela = new Tela())
                {
                    frmAddArquivo form = AbrirComArquivo(codigo, NovoTipoArquivo(), caminho);
                    Tela.Campo<ToolStripButton>(form, "tsbAdicinar").PerformClick();
                    Assert.Contains("frmAddArquivo_msg_sem_armazenamento", tela.Mensagens);
                    // COUNT(*) in PostgreSQL is bigint, so it arrives as a long and is compared
                    // with 0L rather than 0.
                    Assert.Equal(0L, Tela.Escalar("SELECT COUNT(*) FROM arquivo WHERE arquivo_codigo_arquivo = @c", ("@c", codigo)));
                }
            }
            finally
            {
                gv.GlobalVariables.g_FTPConectaServidorApp = 0;
            }
        }

        /// <summary>
        /// Uses the form as a picker. An arquivo row with revision B is inserted directly, and the
        /// picker calls are made before Show. Double-clicking the row must raise ArquivoSelecionado
        /// with that row's id, code and revision.
        /// </summary>
        [Fact]
        public void SeletorDevolveOArquivoEscolhidoComoAOrdemDeCompraPede()
        {
            string codigo = Tela.Unico("SEL");
            int idArquivo = (int)Tela.Escalar("INSERT INTO arquivo (arquivo_codigo_arquivo, arquivo_revisao, arquivo_nome_arquivo, arquivo_ativo, arquivo_excluir, " +
                "arquivo_stop_download, arquivo_fk_id_company, arquivo_fk_id_login_senha) VALUES (@c, 'B', 'x.pdf', 1, 0, 0, @e, @u) RETURNING id_arquivo",
                ("@c", codigo), ("@e", mSessao.IdEmpresa), ("@u", mSessao.IdLoginPassword));
            // Stays null if the event never fires, and the final Assert.Equal then fails.
            string[] escolhido = null;
            using (var tela = new Tela())
            {
                var form = new frmAddArquivo();
                form.TriggerExpandeBusca();
                form.SetToolStripVisibility(false);
                form.SetBtnExpandeBuscaVisibility(false);
                form.ArquivoSelecionado += (id, idTipo, tipo, cod, nome, revisao, data, descricao, comentario, mb, gravacao, peso) => escolhido = new[] { id, cod, revisao };
                form.Show();
                Tela.Processar();
                Tela.DuploClique(Tela.Campo<DataGridView>(form, "dgvDatos"), r => (string)r.Cells["arquivo_codigo_arquivo"].Value == codigo);
            }
            // The handler builds a string array from the event's id, so the expected id is the
            // inserted int turned into text.
            Assert.Equal(new[] { idArquivo.ToString(), codigo, "B" }, escolhido);
        }

        /// <summary>
        /// Registers a file that needs approval for a group whose only member is a new approver,
        /// and expects the approval cycle row to be in state "PREPARADO".
        /// </summary>
        [Fact]
        public void ArquivoQueNecessitaAprovacaoAbreOProcessoEConfirmaOArmazenamento()
        {
            int aprovador = (int)Tela.Escalar("INSERT INTO login_password (lp_login, lp_password, lp_ativar, lp_excluir, lp_tipo_usuario, lp_is_administrador, " +
                "lp_fk_id_area_acesso, lp_fk_id_posto_acesso, lp_fk_id_company) VALUES (@l, 'x', 1, 0, 1, 0, @a, @p, @e) RETURNING id_login_password",
                ("@l", Tela.Unico("aprovador").Replace(" ", ".") + "@lanlenor.local"), ("@a", mSessao.IdAreaAcesso), ("@p", mSessao.IdPostoAcesso), ("@e", mSessao.IdEmpresa));
            int idGrupo = NovoGrupoComOUsuario();
            // Repoints every membership row of the new group from the session user to the approver
            // at level 0, so the approver becomes the group's only member.
            Tela.Escalar("UPDATE grupo_funcional_usuario SET gfu_fk_id_login_password = @a, gfu_id_usuario = @a, gfu_nivel = 0 WHERE gfu_fk_id_grupo_funcional = @g",
                ("@a", aprovador), ("@g", idGrupo));
            string caminho = Path.Combine(Path.GetTempPath(), Tela.Unico("revisao").Replace(" ", "_") + ".pdf");
            File.WriteAllText(caminho, "revisao " + Guid.NewGuid());
            string codigo = Tela.Unico("APROV");
            using (var tela = new Tela())
            {
                frmAddArquivo form = AbrirComArquivo(codigo, NovoTipoArquivo(), caminho);
                var grupos = Tela.Campo<CheckedListBox>(form, "clbGrupos");
                grupos.SetItemChecked(grupos.Items.Cast<System.Collections.Generic.KeyValuePair<int, string>>().ToList().FindIndex(g => g.Key == idGrupo), true);
                Tela.Campo<CheckBox>(form, "chkNecessitaAprovacao").Checked = true;
                tela.Responder(DialogResult.Yes);
                Tela.Campo<ToolStripButton>(form, "tsbAdicinar").PerformClick();
            }
            // Checked after the using block has disposed the form, because only the stored cycle
            // row matters.
            Assert.Equal("PREPARADO", Tela.Escalar("SELECT c.aac_estado FROM arquivo_aprovacao_ciclo c JOIN arquivo a ON a.id_arquivo = c.aac_fk_id_arquivo " +
                "WHERE a.arquivo_codigo_arquivo = @c AND a.arquivo_necessita_aprovacao = 1", ("@c", codigo)));
        }

        /// <summary>
        /// Encrypting the same instant twice must give different bytes, and decrypting the second
        /// result must give the instant back.
        /// </summary>
        [Fact]
        public void CifraDoMesmoInstanteMudaACadaVezEDecifraDeVolta()
        {
            // The instant that getServerTime.GetCurrentServerTimeCryptography encrypts to name an upload.
            string instante = DateTime.Now.ToString("o");
            byte[] primeira = LANLENOR.Class.AesEncryption.Encrypt(instante);
            byte[] segunda = LANLENOR.Class.AesEncryption.Encrypt(instante);
            Assert.NotEqual(primeira, segunda);
            Assert.Equal(instante, LANLENOR.Class.AesEncryption.Decrypt(segunda));
        }

        /// <summary>
        /// Searches users by the session surname. The first call's result is discarded, and
        /// Assert.Single requires exactly one user with the session's login id in the second
        /// result.
        /// </summary>
        [Fact]
        public void BuscaDeUsuariosComFiltroEncontraOUsuario()
        {
            using (var tela = new Tela())
            {
                var busca = new classTblAddArquivo();
                busca.consultaUsuario(mSessao.Sobrenome);
                var usuarios = busca.consultaUsuario(mSessao.Sobrenome);
                Assert.Single(usuarios, u => u.id_login_password == mSessao.IdLoginPassword);
            }
        }

        /// <summary>
        /// Two clicks on the add-info button leave three blocks at indexes 0 to 2. The third block
        /// gets text, the second is deleted with its btnDelete2, and saving must show the remaining
        /// block's text.
        /// </summary>
        [Fact]
        public void PlanoMostraAoSalvarOBlocoDeInformacaoQueFicaAposExcluirOutro()
        {
            using (var tela = new Tela())
            {
                var form = new frmAddDesenho();
                form.Show();
                Tela.Processar();
                Tela.Campo<ToolStripButton>(form, "toolStrip_btn_add_info").PerformClick();
                Tela.Campo<ToolStripButton>(form, "toolStrip_btn_add_info").PerformClick();
                var blocos = Tela.Campo<System.Collections.Generic.List<GroupBox>>(form, "groupBoxes");
                blocos[2].Controls["textBox3"].Text = "bloco restante";
                ((Button)blocos[1].Controls["btnDelete2"]).PerformClick();
                Tela.Campo<ToolStripButton>(form, "toolStrip_btn_SalvarEnviar").PerformClick();
                Assert.Contains("bloco restante", tela.Mensagens);
            }
        }
    }
}
