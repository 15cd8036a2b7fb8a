/*
 * Tests the initial sign-up screen and the helper classes behind it, against the main database.
 * Each test builds its own e-mail from a GUID slice, so rows left by earlier runs do not match.
 * Preencher fills the screen, a Cadastrar click saves it, and Contar reads the result back with a
 * scalar query on a separate connection. The shared SessaoTeste fixture supplies an existing login
 * and its ids. Dialogos wraps the screen actions, and its Textos list shows which message key the
 * screen raised.
 */
using System;
using System.Windows.Forms;
using LANLENOR.Tests.Infra;
using LANLENOR.Visual;
using Npgsql;
using Xunit;

namespace LANLENOR.Tests.P1
{
    /// <summary>
    /// IClassFixture makes xUnit build one SessaoTeste for the whole class and pass it to each test
    /// instance through the constructor.
    /// </summary>
    public class CadastroInicialTests : IClassFixture<SessaoTeste>
    {
        private readonly SessaoTeste mSessao;

        public CadastroInicialTests(SessaoTeste sessao)
        {
            mSessao = sessao;
        }

        /// <summary>
        /// Returns the screen already shown and filled with a fixed name and surname, and the
        /// caller must dispose it, as the tests do with using. Find with searchAllChildren true
        /// also looks inside nested containers, and [0] throws if no control has that name.
        /// </summary>
        private static Form Preencher(string email, string senha)
        {
            // As the login's "fazer cadastro" link opens it (modal there; shown here so the test drives it).
            var tela = new frmCadastroInicial();
            tela.Show();
            tela.Controls.Find("txtNome", true)[0].Text = "Nova";
            tela.Controls.Find("txtSobrenome", true)[0].Text = "Pessoa";
            tela.Controls.Find("txtEmail", true)[0].Text = email;
            tela.Controls.Find("txtSenha", true)[0].Text = senha;
            return tela;
        }

        private static long Contar(string sql, string email)
        {
            using (var conexao = new NpgsqlConnection(SessaoTeste.ConexaoPrincipal))
            {
                conexao.Open();
                using (var comando = new NpgsqlCommand(sql, conexao))
                {
                    comando.Parameters.AddWithValue("email", email);
                    return Convert.ToInt64(comando.ExecuteScalar());
                }
            }
        }

        [Fact]
        public void CadastroGravaLoginPessoaEEmpresaEUmSegundoComOMesmoEmailERecusado()
        {
            // An eight-hex-digit slice of a new GUID makes the address unique for this run.
            string email = "cadastro." + Guid.NewGuid().ToString("N").Substring(0, 8) + "@lanlenor.local";
            using (var dialogos = new Dialogos())
            {
                using (Form tela = Preencher(email, "segredo"))
                {
                    ((Button)tela.Controls.Find("btnCadastrar", true)[0]).PerformClick();
                    // The screen signals a completed sign-up to its opener by setting DialogResult
                    // to OK.
                    Assert.Equal(DialogResult.OK, tela.DialogResult);
                }
                // The three-table join returns a row only when the login, the pessoa row with the
                // typed e-mail and name, and the login_empresa row all share one login_password
                // id.
                Assert.Equal(1, Contar("SELECT COUNT(*) FROM login_password lp JOIN pessoa p ON p.fk_pessoa_id_login_password = lp.id_login_password " +
                    "JOIN login_empresa le ON le.logemp_fk_id_login_password = lp.id_login_password " +
                    "WHERE lp.lp_login = @email AND lp.lp_password = 'segredo' AND p.pessoa_email = @email AND p.pessoa_nome = 'Nova'", email));

                // The same address in upper case, with a different password, must still be
                // refused, so the duplicate check ignores letter case and looks at the e-mail
                // alone.
                using (Form tela = Preencher(email.ToUpperInvariant(), "outra"))
                {
                    ((Button)tela.Controls.Find("btnCadastrar", true)[0]).PerformClick();
                    Assert.NotEqual(DialogResult.OK, tela.DialogResult);
                }
                // The last recorded text must be the existing-e-mail key, which shows that the
                // refusal came from that check and not from some other failure.
                Assert.Equal("frmCadastroInicial_EmailExistente", dialogos.Textos[dialogos.Textos.Count - 1]);
                // Applying lower() to both sides confirms that no second login was written under
                // any casing.
                Assert.Equal(1, Contar("SELECT COUNT(*) FROM login_password WHERE lower(lp_login) = lower(@email)", email));
            }
        }

        [Fact]
        public void CadastroCujoLoginEmpresaFalhaNaoDeixaOLoginGravado()
        {
            string email = "cadastro." + Guid.NewGuid().ToString("N").Substring(0, 8) + "@lanlenor.local";
            // Builds the record that classAuxCadastro.agregar takes directly, without the screen,
            // so the login_empresa id can be forced to a value that clashes.
            var novo = new LANLENOR.GetSetManagement.GetSetGlobal
            {
                lp_login = email, lp_password = "segredo", pessoa_nome = "Nova", pessoa_sobrenome = "Pessoa", pessoa_email = email,
                // an id login_empresa already holds (the session's), so the last insert fails
                id_login_empresa = (int)Contar("SELECT le.id_login_empresa FROM login_empresa le JOIN login_password lp " +
                    "ON lp.id_login_password = le.logemp_fk_id_login_password WHERE lp.lp_login = @email", mSessao.Login)
            };
            // The PostgresException raised by the last insert must escape agregar.
            using (new Dialogos())
                Assert.Throws<PostgresException>(() => new classAuxCadastro().agregar(novo));

            // Zero rows means the login insert was undone together with the failed login_empresa
            // insert.
            Assert.Equal(0, Contar("SELECT COUNT(*) FROM login_password WHERE lp_login = @email", email));
        }

        [Fact]
        public void CadastroInicialDaPessoaPeloLoginEPeloCadastroAtualizaAPessoaEDevolveSeuId()
        {
            string email = "cadastro." + Guid.NewGuid().ToString("N").Substring(0, 8) + "@lanlenor.local";
            using (new Dialogos())
            {
                // The sign-up creates the pessoa row that both update helpers below then rename to
                // Outra.
                using (Form tela = Preencher(email, "segredo"))
                    ((Button)tela.Controls.Find("btnCadastrar", true)[0]).PerformClick();
                var pessoa = new LANLENOR.GetSetManagement.GetSetGlobal
                {
                    fk_pessoa_id_login_password = (int)Contar("SELECT id_login_password FROM login_password WHERE lp_login = @email", email),
                    pessoa_nome = "Outra", pessoa_sobrenome = "Pessoa", pessoa_email = email
                };

                // The login screen's helper returns a pair, and the assert below expects 1 first
                // and the updated pessoa id second.
                int[] resultado = new FormLogin4.classAuxLogin().alterarCadastroInicialPessoa(pessoa);

                // The id is looked up by the new name Outra, so it matches only if the update was
                // actually written.
                Assert.Equal(new[] { 1, (int)Contar("SELECT id_pessoa FROM pessoa WHERE pessoa_email = @email AND pessoa_nome = 'Outra'", email) }, resultado);
                // The sign-up helper's method of the same name must return the same pair for the
                // same input.
                Assert.Equal(resultado, new classAuxCadastro().alterarCadastroInicialPessoa(pessoa));
            }
        }

        [Fact]
        public void BuscaDeUsuariosPeloTextoAchaOLoginDaEmpresa()
        {
            mSessao.Aplicar();
            using (new Dialogos())
            {
                var logins = new FormLogin4.classAuxLogin().consulta(mSessao.Login);

                // Searching by the session's login text must return a row that carries the
                // session's login_password id.
                Assert.Contains(logins, l => l.id_login_password == mSessao.IdLoginPassword);
            }
        }
    }
}
