/*
 * Tests the simple user screen as the main menu and the user pickers open it, driving it through
 * Tela, which clicks toolbar buttons and answers the dialogs they raise from a queue. The first
 * test takes one user through add, edit, soft delete, restore and permanent delete, checking the
 * login_password and pessoa rows after each step. The second checks that an e-mail already in use
 * is refused. The third checks that Enter in multi-select mode hands the chosen user back through
 * usuariosSelecionados.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using LANLENOR.Tests.Infra;
using Xunit;

namespace LANLENOR.Tests.P2
{
    public class UsuarioSimplesTests : IClassFixture<SessaoTeste>
    {
        private readonly SessaoTeste _sessao;

        public UsuarioSimplesTests(SessaoTeste sessao)
        {
            _sessao = sessao;
        }

        /// <summary>
        /// Aplicar runs before the form is built, so whatever its constructor reads comes from the
        /// fixture's session.
        /// </summary>
        private Tela AbrirComoMenu()
        {
            _sessao.Aplicar();
            // As frmPrincipal.tsmiUsuario_Click opens it.
            var form = new frmUsuarioSimples();
            form.ExecuteCellDoubleClick = false;
            return new Tela(form).Mostrar();
        }

        /// <summary>
        /// The three access ids come from the fixture, so the new user refers to group, area and
        /// post rows that already exist.
        /// </summary>
        private void Preencher(Tela tela, string email)
        {
            tela.Escrever("txt_Nome", "Ana");
            tela.Escrever("txt_Sobrenome", "Lima");
            tela.Escrever("txt_Email", email);
            tela.Escrever("txt_Senha", "segredo");
            tela.Escrever("txt_IdGrupoAcesso", _sessao.IdGrupoAcesso);
            tela.Escrever("txt_IdAreaAcesso", _sessao.IdAreaAcesso);
            tela.Escrever("txt_IdPostoAcesso", _sessao.IdPostoAcesso);
        }

        /// <summary>
        /// COALESCE with MAX yields 0 when no login matches, so a missing row fails the id &gt; 0
        /// check instead of throwing on a database null.
        /// </summary>
        private static int IdDoLogin(string login)
            => Convert.ToInt32(Tela.Valor("SELECT COALESCE(MAX(id_login_password), 0) FROM login_password WHERE lp_login = @l", ("l", login)));

        [Fact]
        public void UsuarioEAdicionadoAlteradoExcluidoRecuperadoEExcluidoDefinitivamente()
        {
            // Eight random hex characters keep the e-mail unique; it is also the login that
            // IdDoLogin looks up.
            string email = "ana." + Guid.NewGuid().ToString("N").Substring(0, 8) + "@lanlenor.local";
            using (Tela tela = AbrirComoMenu())
            {
                Preencher(tela, email);
                // The queued Yes answers the dialog the add raises; the DialogosSemResposta check
                // at the end shows that no dialog went unanswered.
                tela.Clicar("tsbAdicinar", DialogResult.Yes);
                int id = IdDoLogin(email);
                Assert.True(id > 0);
                Assert.Equal("Ana", Tela.Valor("SELECT pessoa_nome FROM pessoa WHERE fk_pessoa_id_login_password = @id", ("id", id)));
                Assert.Equal(1L, Tela.Valor("SELECT COUNT(*) FROM login_empresa WHERE logemp_fk_id_login_password = @id AND logemp_fk_id_empresa = @e", ("id", id), ("e", _sessao.IdEmpresa)));
                Assert.True(tela.TemLinha(id));

                // Before each action, the row is selected again through the screen's own CellClick
                // handler.
                tela.SelecionarLinha(id);
                tela.Escrever("txt_Nome", "Ana Maria");
                tela.Clicar("tsbAlterar", DialogResult.Yes);
                Assert.Equal("Ana Maria", Tela.Valor("SELECT pessoa_nome FROM pessoa WHERE fk_pessoa_id_login_password = @id", ("id", id)));

                tela.SelecionarLinha(id);
                tela.Clicar("tsbExcluir", DialogResult.Yes);
                // The expected 1 is an int, so the column value must come back as an Int32 for the
                // comparison to match.
                Assert.Equal(1, Tela.Valor("SELECT lp_excluir FROM login_password WHERE id_login_password = @id", ("id", id)));

                tela.SelecionarLinha(id);
                tela.Clicar("tsbRecuperarExcluido", DialogResult.Yes);
                Assert.Equal(0, Tela.Valor("SELECT lp_excluir FROM login_password WHERE id_login_password = @id", ("id", id)));

                tela.SelecionarLinha(id);
                tela.Clicar("tsbExcluirPerm", DialogResult.Yes);
                Assert.Equal(0L, Tela.Valor("SELECT COUNT(*) FROM login_password WHERE id_login_password = @id", ("id", id)));
                Assert.Equal(0L, Tela.Valor("SELECT COUNT(*) FROM pessoa WHERE fk_pessoa_id_login_password = @id", ("id", id)));
                Assert.Equal(0, tela.DialogosSemResposta);
            }
        }

        [Fact]
        public void EmailJaUsadoRecusaONovoUsuario()
        {
            using (Tela tela = AbrirComoMenu())
            {
                // The fixture's own login, upper-cased, so the duplicate check must ignore case;
                // the count below applies lower() to both sides.
                Preencher(tela, _sessao.Login.ToUpperInvariant());
                // Yes confirms the add and OK closes the message that follows. A Dialogos count of
                // 2 means exactly those two boxes opened.
                tela.Clicar("tsbAdicinar", DialogResult.Yes, DialogResult.OK);
                Assert.Equal(1L, Tela.Valor("SELECT COUNT(*) FROM login_password WHERE lower(lp_login) = lower(@l)", ("l", _sessao.Login)));
                Assert.Equal(2, tela.Dialogos);
            }
        }

        [Fact]
        public void SeletorMultiploEntregaOsUsuariosMarcadosComEnter()
        {
            _sessao.Aplicar();
            var recebidos = new List<frmUsuarioSimples.UsuarioSelecionadoInfo>();
            // As ServicosHospedeiroGantt.SelecionarResponsaveis and frmGrupoFuncional open it.
            var form = new frmUsuarioSimples
            {
                ModoSelecaoMultipla = true,
                ExecuteCellDoubleClick = false,
                ChildFormOpacity = 0.9,
                PanelEditVisible = false,
                PanelToolStripVisible = true,
                ManterSomenteBotaoSair = true
            };
            // recebidos is checked only after the Tela is disposed, so the event must have fired
            // during the Enter.
            form.usuariosSelecionados += (s, e) => recebidos.AddRange(e.Usuarios);
            using (Tela tela = new Tela(form).Mostrar())
            {
                // With these settings toolStrip1 must hold exactly one ToolStripButton.
                Assert.Single(tela.Campo<ToolStrip>("toolStrip1").Items.OfType<ToolStripButton>());
                tela.SelecionarLinha(_sessao.IdLoginPassword);
                // Calls the multi-select key handler directly with Return; null stands for the
                // sender.
                tela.Invocar("dgvDatos_KeyDownSelecaoMultipla", null, new KeyEventArgs(Keys.Return));
            }
            var usuario = Assert.Single(recebidos);
            Assert.Equal(_sessao.IdLoginPassword, usuario.IdLoginPassword);
            Assert.Equal(_sessao.AreaAcessoNome, usuario.AaNome);
            Assert.Equal(_sessao.Login, usuario.PessoaEmail);
        }
    }
}
