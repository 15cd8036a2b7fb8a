/*
 * Drives the real login window and its links with the fixture's user. Entrar fills in the user and
 * password, raises Enter through the protected OnKeyDown and pumps the UI until the progress bar
 * hides and a message has appeared. The tests check that the program's entry point shows the
 * login, that a correct login loads the session but stops at the licence count, and that wrong
 * credentials load nothing. They also check that the recovery and sign-up links open their forms
 * without changing the stored password. Dialogos answers each message box and keeps the texts in
 * the order shown.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using LANLENOR.Tests.Infra;
using LANLENOR.Visual;
using Npgsql;
using Xunit;

namespace LANLENOR.Tests.P1
{
    public class LoginTests : IClassFixture<SessaoTeste>
    {
        private readonly SessaoTeste mSessao;

        public LoginTests(SessaoTeste sessao) { mSessao = sessao; }

        /// <summary> Opens the login as Program.Main does, types the user and password and presses Enter. </summary>
        private static FormLogin4 Entrar(string usuario, string senha, Dialogos dialogos)
        {
            var login = new FormLogin4();
            login.Show();
            var txtuser = (TextBox)login.Controls.Find("txtuser", true)[0];
            var txtpass = (TextBox)login.Controls.Find("txtpass", true)[0];
            txtuser.Text = usuario;
            txtpass.Text = senha;
            // OnKeyDown is protected on Control, so reflection calls it on the password box with
            // an Enter key, running the box's key handlers.
            typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(txtpass, new object[] { new KeyEventArgs(Keys.Enter) });
            var progresso = (ProgressBar)login.Controls.Find("pgbLogin", true)[0];
            // The hidden progress bar marks the end of the login attempt and the message gives its
            // outcome; Esperar returns false, failing the test, after its 30-second default.
            Assert.True(Dialogos.Esperar(() => !progresso.Visible && dialogos.Textos.Count > 0));
            return login;
        }

        [Fact]
        public void InicioDoProgramaMostraOLogin()
        {
            string titulo = null;
            using (var fechar = new Timer { Interval = 100 })
            {
                // The timer ticks on the UI thread inside Main's message loop, records the title
                // of each visible login window and closes it.
                fechar.Tick += (s, e) =>
                {
                    foreach (FormLogin4 login in Application.OpenForms.OfType<FormLogin4>().Where(f => f.Visible).ToList())
                    {
                        titulo = login.Text;
                        login.Close();
                    }
                };
                fechar.Start();
                // Program.Main, as the exe runs it: it returns once the login window closes.
                typeof(FormLogin4).Assembly.EntryPoint.Invoke(null, null);
            }
            // The title is expected to be the text key itself, as T returns for keys without text
            // in the language test.
            Assert.Equal("FormLogin4_V4X_janela", titulo);
        }

        [Fact]
        public void LoginCertoCarregaASessaoEParaNaContagemDeLicencas()
        {
            // Both globals are reset first, so the asserts below pass only if this login filled
            // them in.
            gv.GlobalVariables.g_IdLoginPassword = 0;
            gv.GlobalVariables.g_MatrizRole = null;
            using (var dialogos = new Dialogos())
            using (FormLogin4 login = Entrar(mSessao.Login, mSessao.Senha, dialogos))
            {
                // No licence row for the company: the count refuses (its text is hidden: T("")).
                Assert.Equal("", dialogos.Textos.Last());
                // The login window stays open and no main window exists, since the flow stopped at
                // the licence count.
                Assert.True(login.Visible);
                Assert.DoesNotContain(Application.OpenForms.Cast<Form>(), f => f is frmPrincipal);
            }
            Assert.Equal(mSessao.IdLoginPassword, gv.GlobalVariables.g_IdLoginPassword);
            Assert.Equal(mSessao.IdEmpresa, gv.GlobalVariables.g_LoginPasswordIdEmpresa);
            // The matrix the login read must equal the one LerMatrizRole builds by direct SQL.
            Assert.Equal(mSessao.LerMatrizRole(), gv.GlobalVariables.g_MatrizRole);
            // False even though the fixture's Aplicar set it to true, so the login overwrote it.
            Assert.False(gv.GlobalVariables.g_SoftwareAtivado);
            using (var controle = new NpgsqlConnection(SessaoTeste.ConexaoControle))
            {
                controle.Open();
                // No licence-login row was written for the user in the control database.
                using (var comando = new NpgsqlCommand("SELECT COUNT(*) FROM sia_controle_licenca_login WHERE scll_id_login_password = @id", controle))
                {
                    comando.Parameters.AddWithValue("id", mSessao.IdLoginPassword);
                    Assert.Equal(0L, Convert.ToInt64(comando.ExecuteScalar()));
                }
            }
        }

        [Fact]
        public void SenhaErradaOuLoginDesconhecidoERecusadoSemCarregarASessao()
        {
            gv.GlobalVariables.g_IdLoginPassword = 0;
            using (var dialogos = new Dialogos())
            {
                // The user is an administrator: a wrong password is checked against the control
                // database's admin (none there) and refused.
                using (Entrar(mSessao.Login, mSessao.Senha + "x", dialogos))
                    Assert.Equal(new[] { "mb_ef765af576" }, dialogos.Textos);
                // Texts accumulate across both logins in one Dialogos, so the first check takes
                // the whole list and this one only the last text.
                using (Entrar("ninguem." + Guid.NewGuid().ToString("N") + "@lanlenor.local", "x", dialogos))
                    Assert.Equal("mb_c52664813e", dialogos.Textos.Last());
            }
            // Neither attempt set the user id, which stays at the 0 written above.
            Assert.Equal(0, gv.GlobalVariables.g_IdLoginPassword);
        }
    
        /// <summary>
        /// Raises the protected OnClick by reflection, as a click on the label would.
        /// </summary>
        private static void Clicar(Control link)
            => typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(link, new object[] { EventArgs.Empty });

        [Fact]
        public void LinksAbremCadastroERecuperacaoQueSemContaDeEmailDaEmpresaNaoTrocaASenha()
        {
            using (var dialogos = new Dialogos())
            {
                var login = new FormLogin4();
                login.Show();
                Clicar(login.Controls.Find("lblRecuperarSenha", true)[0]);
                // The recovery form opens without blocking, so it is found among the open forms
                // right after the click.
                frmRecuperarSenha recuperar = Application.OpenForms.OfType<frmRecuperarSenha>().Single();
                recuperar.Controls.Find("txtEmail", true)[0].Text = "ninguem." + Guid.NewGuid().ToString("N") + "@lanlenor.local";
                ((Button)recuperar.Controls.Find("btnEnviar", true)[0]).PerformClick();
                recuperar.Controls.Find("txtEmail", true)[0].Text = mSessao.Login;
                ((Button)recuperar.Controls.Find("btnEnviar", true)[0]).PerformClick();
                // The unknown e-mail and then the session's login each give one message, in this
                // order; the second arises because the company has no e-mail account.
                Assert.Equal(new[] { "frmRecuperarSenha_LoginNaoEncontrado", "frmRecuperarSenha_SemContaEmail" }, dialogos.Textos);
                recuperar.Close();

                // The sign-up link hides the login, shows the sign-up modally and then closes the login.
                string aberta = null;
                // The sign-up form is shown modally, so Clicar does not return until this timer,
                // ticking inside the modal loop, records the form's Name and closes it.
                using (var fechar = new Timer { Interval = 100 })
                {
                    fechar.Tick += (s, e) =>
                    {
                        foreach (var cadastro in Application.OpenForms.OfType<frmCadastroInicial>().ToList())
                        {
                            aberta = cadastro.Name;
                            cadastro.Close();
                        }
                    };
                    fechar.Start();
                    Clicar(login.Controls.Find("lblFazerCadastro", true)[0]);
                }
                Assert.Equal("frmCadastroInicial", aberta);
                // Once the sign-up closes, the login has been closed and disposed.
                Assert.True(login.IsDisposed);
            }
            using (var conexao = new NpgsqlConnection(SessaoTeste.ConexaoPrincipal))
            {
                conexao.Open();
                using (var comando = new NpgsqlCommand("SELECT lp_password FROM login_password WHERE id_login_password = @id", conexao))
                {
                    comando.Parameters.AddWithValue("id", mSessao.IdLoginPassword);
                    // The stored password is still the one the session created, so neither
                    // recovery attempt changed it.
                    Assert.Equal(mSessao.Senha, comando.ExecuteScalar());
                }
            }
        }
    }
}
