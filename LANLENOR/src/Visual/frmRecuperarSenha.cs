/*
 * Resets a password for a login typed as an e-mail. It finds the active login and the person's
 * e-mail, then picks the company's mail account from the access-control rows. It sends a temporary
 * password from that account, and only after the send completes does it write the password and a
 * reset record. The button handler awaits RecuperarSenha, which returns a translation key. The
 * handler shows that key as a message and closes the form only on success.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Drawing;
using System.Net.Mail;
using System.Threading.Tasks;
using System.Windows.Forms;
using LANLENOR.BD;
using LANLENOR.Class;
using LANLENOR.GetSetManagement;
using Npgsql;

namespace LANLENOR.Visual
{
    /// <summary>
    /// Recuperar senha (link do login): para o login (e-mail) informado, gera uma senha
    /// temporária, envia-a ao e-mail da pessoa pela conta de e-mail da empresa (o gestor auxiliar
    /// de sia_controle_acesso, a mesma que o programa usa para avisos) e, enviado o e-mail, grava a
    /// nova senha e o pedido em login_password_reset_senha. Sem conta de e-mail da empresa, nada muda.
    /// </summary>
    public class frmRecuperarSenha : Form
    {
        private Label lblEmail;
        private TextBox txtEmail;
        private Button btnEnviar;

        public frmRecuperarSenha()
        {
            InitializeComponent();
            Text = LanguageManager.T("frmRecuperarSenha_Form_Text");
            lblEmail.Text = LanguageManager.T("frmRecuperarSenha_lblEmail_Text");
            btnEnviar.Text = LanguageManager.T("frmRecuperarSenha_btnEnviar_Text");
        }

        private void InitializeComponent()
        {
            lblEmail = new Label { Name = "lblEmail", Location = new Point(20, 24), Size = new Size(400, 20) };
            txtEmail = new TextBox { Name = "txtEmail", Location = new Point(20, 48), Size = new Size(400, 20), TabIndex = 0 };
            btnEnviar = new Button { Name = "btnEnviar", Location = new Point(310, 84), Size = new Size(110, 28), TabIndex = 1 };
            btnEnviar.Click += new EventHandler(btnEnviar_Click);
            Controls.Add(lblEmail);
            Controls.Add(txtEmail);
            Controls.Add(btnEnviar);
            AcceptButton = btnEnviar;
            BackColor = Tema4X.Fundo;
            ClientSize = new Size(440, 130);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "frmRecuperarSenha";
            StartPosition = FormStartPosition.CenterScreen;
        }

        /// <summary>
        /// Database and SMTP errors go to ErroHelper and end the handler without a message box. The
        /// success key is the only one that gets the information icon and closes the form.
        /// </summary>
        private async void btnEnviar_Click(object sender, EventArgs e)
        {
            string aviso;
            try
            {
                aviso = await RecuperarSenha(txtEmail.Text.Trim());
            }
            catch (Exception ex) when (ex is NpgsqlException || ex is SmtpException)
            {
                ErroHelper.Mostrar(ex, "frmRecuperarSenha.btnEnviar_Click", this);
                return;
            }
            MessageBox.Show(this, LanguageManager.T(aviso), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK,
                aviso == "frmRecuperarSenha_SenhaEnviada" ? MessageBoxIcon.Information : MessageBoxIcon.Warning);
            if (aviso == "frmRecuperarSenha_SenhaEnviada")
                Close();
        }

        /// <summary>Devolve a chave do aviso ao usuário.</summary>
        private async Task<string> RecuperarSenha(string login)
        {
            // One ConexionNpgsqlPostgreSQL is closed in the finally block on every path, including
            // the early returns.
            ConexionNpgsqlPostgreSQL conexao = new ConexionNpgsqlPostgreSQL();
            try
            {
                int idLogin = 0, idEmpresa = 0;
                string email = null;
                // The login match ignores case and takes only active, non-deleted logins that have
                // a linked pessoa row. Only the first returned row is read.
                using (NpgsqlCommand comando = new NpgsqlCommand(
                    "SELECT lp.id_login_password, lp.lp_fk_id_company, p.pessoa_email FROM login_password lp " +
                    "INNER JOIN pessoa p ON p.fk_pessoa_id_login_password = lp.id_login_password " +
                    "WHERE LOWER(lp.lp_login) = LOWER(@login) AND lp.lp_ativar = 1 AND lp.lp_excluir = 0", conexao.getConexionPostgreSQL()))
                {
                    comando.Parameters.AddWithValue("@login", login);
                    using (NpgsqlDataReader leitor = comando.ExecuteReader())
                    {
                        // A matching row whose pessoa_email is null is treated as not found,
                        // because email stays null.
                        if (leitor.Read() && !leitor.IsDBNull(2))
                        {
                            idLogin = leitor.GetInt32(0);
                            // A null company id becomes 0, and that 0 is used both for the account
                            // lookup and in the reset record.
                            idEmpresa = leitor.IsDBNull(1) ? 0 : leitor.GetInt32(1);
                            email = leitor.GetString(2);
                        }
                    }
                }
                if (email == null)
                    return "frmRecuperarSenha_LoginNaoEncontrado";

                // Takes the first access-control row of the company whose auxiliary manager e-mail
                // is not blank. That address is the sender, and the row's own password
                // authenticates it.
                GetSetGlobal conta = new FormLogin4.classAuxLogin().consultaControleAcessoPorEmpresa(idEmpresa).Find(
                    c => !string.IsNullOrWhiteSpace(c.sca_email_gestor_auxiliar));
                if (conta == null)
                    return "frmRecuperarSenha_SemContaEmail";

                // The shared sender that throws when the mail is not sent (then nothing is stored).
                string senhaTemporaria = LoginProveedorUtil.GerarChaveOitoDigitos();
                // The port is parsed from the SmtpPort app setting on every request. The mail goes
                // only to the person's e-mail, and the temporary password is appended on a new
                // line after the translated body.
                await new complexClass().enviaEmailMultiploBccAsync(int.Parse(ConfigurationManager.AppSettings["SmtpPort"]),
                    conta.sca_email_gestor_auxiliar, new List<string> { email }, LanguageManager.T("frmRecuperarSenha_EmailAssunto"),
                    LanguageManager.T("frmRecuperarSenha_EmailTexto") + Environment.NewLine + senhaTemporaria, conta.sca_senha_email_gestor_auxiliar);

                // Both statements travel in one command text and run only after the send
                // completed, so a failed send leaves the stored password unchanged.
                using (NpgsqlCommand comando = new NpgsqlCommand(
                    "UPDATE login_password SET lp_password = @senha WHERE id_login_password = @id; " +
                    "INSERT INTO login_password_reset_senha (lprs_fk_id_login_password, lprs_fk_id_company) VALUES (@id, @empresa)",
                    conexao.getConexionPostgreSQL()))
                {
                    comando.Parameters.AddWithValue("@senha", senhaTemporaria);
                    comando.Parameters.AddWithValue("@id", idLogin);
                    comando.Parameters.AddWithValue("@empresa", idEmpresa);
                    comando.ExecuteNonQuery();
                }
                return "frmRecuperarSenha_SenhaEnviada";
            }
            finally
            {
                conexao.closeConexionPostgreSQL();
            }
        }
    }
}
