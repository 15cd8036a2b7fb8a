/*
 * Gives the login form its 4X look and holds the small handlers around it. The constructor runs in
 * a fixed order: designer controls first, then the last login read from a file pre-filled into the
 * user box. After that AplicarVisual4X builds the fonts, icons, extra controls, timer and language
 * menu once, then the events are wired, and finally the translated texts are set. The pixel
 * constants below also position the designer controls. The last login is kept in a one-line "set
 * username=..." file under the roaming application data folder.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using LANLENOR.Class;

namespace LANLENOR.Visual
{
    public partial class FormLogin4
    {
        // Medidas da tela 4X (px). Rótulos numa coluna, campos de 399 px na outra; a dica ocupa as duas.
        private const string V4X_PREFIXO_TEXTO = "FormLogin4_V4X_";
        /// <summary>
        /// The designer puts the minimise and close buttons at 852-93 and 852-47, each 46 px wide,
        /// so the close button ends at 851.
        /// </summary>
        private const int V4X_LARGURA_JANELA = 852;
        /// <summary>
        /// The side panel starts at this height and runs to 376, i.e. 344 px tall.
        /// </summary>
        private const int V4X_ALTURA_TITULO = 32;
        private const int V4X_ALTURA_LINHA = 32;
        /// <summary>
        /// Label column; the two links under the tip also sit at this x.
        /// </summary>
        private const int V4X_X_ROTULO = 312;
        /// <summary>
        /// Field column. Fields are 399 px wide, so their right edge is at 821.
        /// </summary>
        private const int V4X_X_CAMPO = 422;
        private const int V4X_Y_TITULO = 52;
        private const int V4X_Y_SUBTITULO = 86;
        private const int V4X_Y_IDIOMA = 124;
        private const int V4X_Y_USUARIO = 166;
        private const int V4X_Y_SENHA = 208;
        private const int V4X_Y_DICA = 256;

        private classAuxLogin mclassAuxLogin;
        private List<GetSetManagement.GetSetGlobal> vGetSetG;

        /// <summary>
        /// Set before the try, so a failed build is never attempted again.
        /// </summary>
        private bool mVisual4XAplicado;
        private bool mIdiomaSobMouse4X;
        private bool mSenhaVisivel4X;
        private bool mFecharSobMouse4X;
        private bool mMinimizarSobMouse4X;
        // Os campos começam vazios: vazio é o estado "dica" (texto na cor apagada).
        private string mPlaceholderUsuario = string.Empty;
        private string mPlaceholderSenha = string.Empty;
        /// <summary>
        /// Created once in AplicarVisual4X; any that come after a failing step stay null.
        /// </summary>
        private Font mFonteTitulo4X;
        private Font mFonteTexto4X;
        private Font mFonteLema4X;
        private Font mFontePequena4X;
        /// <summary>
        /// The open and closed eye icons for the password box; the open one is shown first.
        /// </summary>
        private Bitmap mIconeOlho4X;
        private Bitmap mIconeOlhoFechado4X;
        private Bitmap mIconeInfo4X;
        private Bitmap mIconeProducao4X;
        private Bitmap mIconeQualidade4X;
        private Bitmap mIconeLogistica4X;
        /// <summary>
        /// Added in code, not by the designer.
        /// </summary>
        private Button mBtnSair4X;
        private PictureBox mPicOlho4X;
        private ContextMenuStrip mMenuIdioma4X;
        private Timer mTimerProgresso4X;

        public FormLogin4()
        {
            InitializeComponent();
            mclassAuxLogin = new classAuxLogin();
            // Filled before the visual setup, so the user box starts with the saved login.
            txtuser.Text = LerUsernameDoArquivoBat();
            AplicarVisual4X();
            LigarEventos4X();
            // Runs last because it writes the texts of the controls created above.
            AplicarIdioma();
        }

        public void AplicarIdioma()
        {
            Text = Texto4X("janela");
            // Shows the native name of the current language between the prefix and suffix fields.
            lblIdiomaLogin.Text = mPrefixoGloboIdioma + LanguageManager.ObterNomeNativo(LanguageManager.IdiomaAtual) + mSufixoSetaIdioma;
            lblFazerCadastro.Text = LanguageManager.T("login_lblFazerCadastro");
            lblRecuperarSenha.Text = LanguageManager.T("login_lblRecuperarSenha");
            Visual4X_AtualizarTextos();
        }

        private void AplicarVisual4X()
        {
            // Same rule as frmPrincipal.AplicarVisual4X: built once; a failure is logged and the
            // plain controls stay usable.
            if (mVisual4XAplicado)
                return;
            mVisual4XAplicado = true;
            try
            {
                DoubleBuffered = true;
                BackColor = Tema4X.Fundo;
                mFonteTitulo4X = new Font("Segoe UI Semibold", 15f, FontStyle.Regular, GraphicsUnit.Point);
                mFonteTexto4X = new Font("Segoe UI", 9f, FontStyle.Regular, GraphicsUnit.Point);
                mFonteLema4X = new Font("Segoe UI Semibold", 12f, FontStyle.Regular, GraphicsUnit.Point);
                mFontePequena4X = new Font("Segoe UI", 8.25f, FontStyle.Regular, GraphicsUnit.Point);
                mIconeOlho4X = FamiliaIcones4X.Criar("olho", 16, Tema4X.Texto2, Tema4X.Fundo);
                mIconeOlhoFechado4X = FamiliaIcones4X.Criar("olho-fechado", 16, Tema4X.Texto2, Tema4X.Fundo);
                // The info icon uses the tip background colour; the three 24 px icons use the
                // window colour.
                mIconeInfo4X = FamiliaIcones4X.Criar("informacao", 16, Tema4X.Acento, Tema4X.DicaFundo);
                mIconeProducao4X = FamiliaIcones4X.Criar("engrenagens", 24, null, Tema4X.Janela);
                mIconeQualidade4X = FamiliaIcones4X.Criar("qualidade", 24, null, Tema4X.Janela);
                mIconeLogistica4X = FamiliaIcones4X.Criar("logistica", 24, null, Tema4X.Janela);
                Icone4X.Aplicar(this);

                panel1.BackColor = Tema4X.Janela;
                btnminimizar.BackColor = Tema4X.Janela;
                btncerrar.BackColor = Tema4X.Janela;
                foreach (Control campo in new Control[] { txtuser, txtpass, lblIdiomaLogin, lblFazerCadastro, lblRecuperarSenha })
                {
                    campo.BackColor = Tema4X.Fundo;
                    campo.Font = mFonteTexto4X;
                }
                lblFazerCadastro.LinkColor = Tema4X.Acento;
                lblRecuperarSenha.LinkColor = Tema4X.Acento;

                // The x is 422+399-28 = 793, inside the right end of the password row, and the y
                // is 216, the same as txtpass.
                mPicOlho4X = new PictureBox
                {
                    Name = "picOlho4X",
                    Location = new Point(V4X_X_CAMPO + 399 - 28, V4X_Y_SENHA + 8),
                    Size = new Size(16, 16),
                    BackColor = Tema4X.Fundo,
                    Cursor = Cursors.Hand,
                    Image = mIconeOlho4X
                };
                // The x is 422+399-110 = 711, so the button is right-aligned to the field column.
                // Its y is 292, beside the links at 294 and 316.
                mBtnSair4X = new Button
                {
                    Name = "btnSair4X",
                    Location = new Point(V4X_X_CAMPO + 399 - 110, V4X_Y_DICA + 36),
                    Size = new Size(110, 28),
                    FlatStyle = FlatStyle.Flat,
                    FlatAppearance = { BorderColor = Tema4X.BordaCampo, MouseOverBackColor = Tema4X.Janela },
                    BackColor = Tema4X.Fundo,
                    ForeColor = Tema4X.Texto,
                    Font = mFonteTexto4X,
                    Image = FamiliaIcones4X.Criar("sair", 16, null, Tema4X.Fundo),
                    ImageAlign = ContentAlignment.MiddleLeft,
                    TextImageRelation = TextImageRelation.ImageBeforeText,
                    TabIndex = 4
                };
                Controls.Add(mPicOlho4X);
                Controls.Add(mBtnSair4X);
                // Ticks every 50 ms; it is not started here.
                mTimerProgresso4X = new Timer { Interval = 50 };
                mMenuIdioma4X = CriarMenuIdioma4X();

                // The same lookup as the main window's IP finder.
                gv.GlobalVariables.g_IpLogado = lblIp.Text = frmPrincipal.ObterEnderecoIPLocal();
            }
            catch (Exception ex)
            {
                // Steps after the failing one are skipped. For example, if the language menu was
                // never made, a click on the language label does nothing.
                ErroHelper.Registrar(ex, "FormLogin4.AplicarVisual4X");
            }
        }

        /// <summary>
        /// One item per supported code, with the code in Tag; a click applies that language.
        /// </summary>
        private ContextMenuStrip CriarMenuIdioma4X()
        {
            ContextMenuStrip menu = new ContextMenuStrip { Font = mFonteTexto4X };
            string[] codigos = LanguageManager.ObterCodigosSuportados();
            for (int i = 0; i < codigos.Length; i++)
            {
                ToolStripMenuItem item = new ToolStripMenuItem(LanguageManager.ObterNomeNativo(codigos[i])) { Tag = codigos[i] };
                item.Click += (s, e) => LanguageManager.AplicarIdioma((string)((ToolStripItem)s).Tag);
                menu.Items.Add(item);
            }
            menu.Opening += (s, e) =>
            {
                // The check marks are recomputed on every opening, with a case-insensitive match
                // against the current language.
                foreach (ToolStripMenuItem item in menu.Items)
                    item.Checked = string.Equals((string)item.Tag, LanguageManager.IdiomaAtual, StringComparison.OrdinalIgnoreCase);
            };
            return menu;
        }

        private void lblIdiomaLogin_Click(object sender, EventArgs e)
        {
            if (mMenuIdioma4X != null)
                mMenuIdioma4X.Show(lblIdiomaLogin, new Point(0, lblIdiomaLogin.Height));
        }

        // Enter on the password signs in (the form has no sign-in button).
        private async void txtpass_KeyDown(object sender, KeyEventArgs e)
        {
            // Other keys pass through untouched.
            if (e.KeyCode == Keys.Enter)
                await ExecutarLoginAsync();
        }

        private void btncerrar_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void btnminimizar_Click(object sender, EventArgs e)
        {
            WindowState = FormWindowState.Minimized;
        }

        // O último login digitado, guardado como "set username=..." para o próximo início.
        private static string ArquivoUsernameBat
        {
            // The file is "username.bat" inside a folder under the roaming application data
            // folder.
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "SIA", "username.bat"); }
        }

        private static void SalvarUsernameEmArquivoBat(string username)
        {
            try
            {
                // Creates the folder when it is missing; if it already exists, nothing changes.
                Directory.CreateDirectory(Path.GetDirectoryName(ArquivoUsernameBat));
                // Overwrites any earlier content with a single line, e.g. "set username=op1".
                File.WriteAllText(ArquivoUsernameBat, "set username=" + username + Environment.NewLine);
            }
            catch (Exception ex)
            {
                ErroHelper.Registrar(ex, "FormLogin4.SalvarUsernameEmArquivoBat");
            }
        }

        private static string LerUsernameDoArquivoBat()
        {
            try
            {
                // A missing file leaves the user box empty.
                if (File.Exists(ArquivoUsernameBat))
                {
                    string linha = File.ReadAllText(ArquivoUsernameBat).Trim();
                    // Takes the text after the first '=', so "set username=op1" gives "op1".
                    // Without an '=', IndexOf gives -1, so the whole trimmed text comes back.
                    return linha.Substring(linha.IndexOf('=') + 1);
                }
            }
            catch (Exception ex)
            {
                ErroHelper.Registrar(ex, "FormLogin4.LerUsernameDoArquivoBat");
            }
            return string.Empty;
        }
    }
}
