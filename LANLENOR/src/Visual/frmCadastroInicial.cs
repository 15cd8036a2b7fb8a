/*
 * Shows a fixed-size registration dialog with name, surname, e-mail and password fields, and turns
 * a valid, non-duplicate entry into a new record through classAuxCadastro. The constructor builds
 * the controls and then applies the translated texts. On Cadastrar, the click handler checks the
 * fields, then checks the e-mail for duplicates, then saves. It sets DialogResult to OK only when
 * the save succeeds, so the dialog closes only then.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using LANLENOR.Class;
using LANLENOR.GetSetManagement;
using Npgsql;

namespace LANLENOR.Visual
{
    /// <summary>
    /// Cadastro inicial (link "fazer cadastro" do login): nome, sobrenome, e-mail (o login) e senha,
    /// gravados por classAuxCadastro em login_password, pessoa e login_empresa. O acesso (grupo,
    /// área, empresa) é dado depois pelo administrador.
    /// </summary>
    public class frmCadastroInicial : Form
    {
        private TextBox txtNome;
        private TextBox txtSobrenome;
        private TextBox txtEmail;
        private TextBox txtSenha;
        private Button btnCadastrar;
        private Button btnCancelar;

        public frmCadastroInicial()
        {
            InitializeComponent();
            Text = LanguageManager.T("frmCadastroInicial_Form_Text");
            btnCadastrar.Text = LanguageManager.T("frmCadastroInicial_btnCadastrar_Text");
            btnCancelar.Text = LanguageManager.T("frmCadastroInicial_btnCancelar_Text");
        }

        /// <summary>
        /// Each field is built by Campo with its row index, which sets both its vertical position
        /// and its tab order (0 to 3), so the buttons take tab indexes 4 and 5.
        /// </summary>
        private void InitializeComponent()
        {
            txtNome = Campo("txtNome", 0);
            txtSobrenome = Campo("txtSobrenome", 1);
            txtEmail = Campo("txtEmail", 2);
            txtSenha = Campo("txtSenha", 3);
            txtSenha.UseSystemPasswordChar = true;
            btnCadastrar = new Button { Name = "btnCadastrar", Location = new Point(186, 196), Size = new Size(110, 28), TabIndex = 4 };
            btnCancelar = new Button { Name = "btnCancelar", Location = new Point(306, 196), Size = new Size(110, 28), TabIndex = 5, DialogResult = DialogResult.Cancel };
            btnCadastrar.Click += new EventHandler(btnCadastrar_Click);
            Controls.Add(btnCadastrar);
            Controls.Add(btnCancelar);
            AcceptButton = btnCadastrar;
            CancelButton = btnCancelar;
            BackColor = Tema4X.Fundo;
            ClientSize = new Size(440, 244);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "frmCadastroInicial";
            StartPosition = FormStartPosition.CenterScreen;
        }

        /// <summary>
        /// The label's name and translation key come from the field name minus its first three
        /// characters, so "txtEmail" gives "lblEmail" and "frmCadastroInicial_lblEmail_Text". Row 3
        /// sits at y = 24 + 3 × 40 = 144, above the buttons at 196.
        /// </summary>
        private TextBox Campo(string nome, int linha)
        {
            Controls.Add(new Label
            {
                Name = "lbl" + nome.Substring(3),
                Text = LanguageManager.T("frmCadastroInicial_lbl" + nome.Substring(3) + "_Text"),
                Location = new Point(20, 24 + linha * 40),
                Size = new Size(160, 20),
                TextAlign = ContentAlignment.MiddleLeft
            });
            TextBox campo = new TextBox { Name = nome, Location = new Point(186, 24 + linha * 40), Size = new Size(230, 20), TabIndex = linha };
            Controls.Add(campo);
            return campo;
        }

        /// <summary>
        /// The password is checked and saved untrimmed, while the names and e-mail are trimmed.
        /// </summary>
        private void btnCadastrar_Click(object sender, EventArgs e)
        {
            string email = txtEmail.Text.Trim();
            string aviso = null;
            if (txtNome.Text.Trim().Length == 0 || txtSobrenome.Text.Trim().Length == 0 || email.Length == 0 || txtSenha.Text.Length == 0)
                aviso = "frmCadastroInicial_CamposObrigatorios";
            try
            {
                classAuxCadastro cadastro = new classAuxCadastro();
                // The duplicate queries run only when no field is empty, and the same e-mail is
                // tested both as login and as e-mail.
                if (aviso == null && (cadastro.fa_verificaDuplicadoLogin(0, email) || cadastro.fa_verificaDuplicadoEmail(0, email)))
                    aviso = "frmCadastroInicial_EmailExistente";
                if (aviso != null)
                {
                    MessageBox.Show(this, LanguageManager.T(aviso), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                GetSetGlobal novo = new GetSetGlobal
                {
                    lp_login = email,
                    lp_password = txtSenha.Text,
                    pessoa_nome = txtNome.Text.Trim(),
                    pessoa_sobrenome = txtSobrenome.Text.Trim(),
                    pessoa_email = email
                };
                // When agregar returns false, no message appears and the dialog stays open.
                if (cadastro.agregar(novo))
                {
                    MessageBox.Show(this, LanguageManager.T("frmCadastroInicial_CadastroConcluido"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    DialogResult = DialogResult.OK;
                }
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "frmCadastroInicial.btnCadastrar_Click", this);
            }
        }
    }
}
