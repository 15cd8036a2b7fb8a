/*
 * Owner-draws a themed login window and keeps that drawing in step with user input. LigarEventos4X
 * connects the form, text boxes, language label, window buttons, progress bar, timer and the
 * static LanguageManager event to handlers here. Those handlers update hover flags and field
 * colors, then invalidate only the strip that changed: a field row or the footer.
 * DesenharFormulario4X and DesenharPainelMarca4X repaint the window and the side panel from those
 * flags and from the fonts and bitmaps that AoFecharJanela4X later disposes. Both paint handlers
 * do nothing while mFonteTexto4X is null.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using LANLENOR.Class;

namespace LANLENOR.Visual
{
    public partial class FormLogin4 : Form, LANLENOR.Class.IFormularioTraduzivel
    {
        /// <summary>
        /// The code point is outside the Basic Multilingual Plane, so ConvertFromUtf32 returns a
        /// two-char surrogate pair rather than a single char.
        /// </summary>
        private static readonly string mPrefixoGloboIdioma = char.ConvertFromUtf32(0x1F310) + " ";
        private static readonly string mSufixoSetaIdioma = " ▾";

        /// <summary>
        /// Call this once: each call adds another copy of every handler. Enter, Leave and
        /// TextChanged share one handler per box, so color and repaint are recomputed on focus
        /// moves as well as edits.
        /// </summary>
        private void LigarEventos4X()
        {
            Paint += DesenharFormulario4X;
            KeyUp += AoSoltarTecla4X;
            Activated += AoAtivarJanela4X;
            FormClosed += AoFecharJanela4X;

            panel1.Paint += DesenharPainelMarca4X;

            txtuser.Enter += AoMudarCampoUsuario4X;
            txtuser.Leave += AoMudarCampoUsuario4X;
            txtuser.TextChanged += AoMudarCampoUsuario4X;
            txtpass.Enter += AoMudarCampoSenha4X;
            txtpass.Leave += AoMudarCampoSenha4X;
            txtpass.TextChanged += AoMudarCampoSenha4X;

            lblIdiomaLogin.MouseEnter += AoEntrarIdioma4X;
            lblIdiomaLogin.MouseLeave += AoSairIdioma4X;

            btnminimizar.Paint += DesenharBotaoJanela4X;
            btncerrar.Paint += DesenharBotaoJanela4X;
            btnminimizar.MouseEnter += AoEntrarBotaoJanela4X;
            btnminimizar.MouseLeave += AoSairBotaoJanela4X;
            btncerrar.MouseEnter += AoEntrarBotaoJanela4X;
            btncerrar.MouseLeave += AoSairBotaoJanela4X;

            mBtnSair4X.Click += AoClicarSair4X;
            mPicOlho4X.Click += AoClicarOlho4X;

            pgbLogin.VisibleChanged += AoMudarProgresso4X;
            mTimerProgresso4X.Tick += AoPulsarProgresso4X;

            // The static event holds a reference to this form until AoFecharJanela4X removes the
            // handler.
            LANLENOR.Class.LanguageManager.IdiomaAlterado += AoTrocarIdioma4X;
        }

        /// <summary>
        /// Returns early until the themed visual is applied and the exit button exists. Otherwise
        /// it refreshes the translated texts and invalidates the whole form and panel, because
        /// almost every owner-drawn string comes from Texto4X. The label color keeps the current
        /// hover state.
        /// </summary>
        private void Visual4X_AtualizarTextos()
        {
            if (!mVisual4XAplicado || mBtnSair4X == null)
                return;

            mBtnSair4X.Text = Texto4X("sair");
            lblIdiomaLogin.ForeColor = mIdiomaSobMouse4X ? Tema4X.Acento : Tema4X.Texto;
            AtualizarCorCampos4X();
            this.Invalidate();
            panel1.Invalidate();
        }

        /// <summary>
        /// Theme keys share the V4X_PREFIXO_TEXTO prefix, so Texto4X("sair") looks up that prefix
        /// followed by "sair".
        /// </summary>
        private static string Texto4X(string chave)
        {
            return LanguageManager.T(V4X_PREFIXO_TEXTO + chave);
        }

        private void AtualizarCorCampos4X()
        {
            AtualizarCorCampo4X(txtuser, mPlaceholderUsuario);
            AtualizarCorCampo4X(txtpass, mPlaceholderSenha);
        }

        /// <summary>
        /// The placeholder is detected only by text equality, so typing exactly the placeholder
        /// text also shows the dimmed Texto3 color.
        /// </summary>
        private static void AtualizarCorCampo4X(TextBox campo, string placeholder)
        {
            Color cor = campo.Text == placeholder ? Tema4X.Texto3 : Tema4X.Texto;
            if (campo.ForeColor != cor)
                campo.ForeColor = cor; // so muda quando o estado mudou
        }

        /// <summary>
        /// While the placeholder is shown, the visible flag is forced off. The icon shows the
        /// closed eye when the password is visible and the open eye when it is hidden.
        /// </summary>
        private void SincronizarOlho4X()
        {
            if (txtpass.Text == mPlaceholderSenha)
                mSenhaVisivel4X = false;
            mPicOlho4X.Image = mSenhaVisivel4X ? mIconeOlhoFechado4X : mIconeOlho4X;
        }

        private void AoMudarCampoUsuario4X(object sender, EventArgs e)
        {
            AtualizarCorCampo4X(txtuser, mPlaceholderUsuario);
            // Repaints only the user row so its focus ring or border color follows the new state.
            InvalidarLinha4X(V4X_Y_USUARIO);
        }

        private void AoMudarCampoSenha4X(object sender, EventArgs e)
        {
            AtualizarCorCampo4X(txtpass, mPlaceholderSenha);
            // The eye must be resynced on every change because returning to the placeholder resets
            // mSenhaVisivel4X.
            SincronizarOlho4X();
            InvalidarLinha4X(V4X_Y_SENHA);
        }

        /// <summary>
        /// Clicks are ignored while the placeholder is shown. Otherwise the flag flips, masking
        /// follows its inverse, and the caret moves to the end after focus so typing continues.
        /// Errors are logged instead of thrown.
        /// </summary>
        private void AoClicarOlho4X(object sender, EventArgs e)
        {
            try
            {
                if (txtpass.Text == mPlaceholderSenha)
                    return;
                mSenhaVisivel4X = !mSenhaVisivel4X;
                txtpass.UseSystemPasswordChar = !mSenhaVisivel4X;
                SincronizarOlho4X();
                txtpass.Focus();
                txtpass.SelectionStart = txtpass.TextLength;
            }
            catch (Exception ex)
            {
                ErroHelper.Registrar(ex, "FormLogin4.AoClicarOlho4X");
            }
        }

        private void AoClicarSair4X(object sender, EventArgs e)
        {
            // reaproveita o fluxo original de fechar a janela
            btncerrar_Click(btncerrar, EventArgs.Empty);
        }

        /// <summary>
        /// The hover flag is read later by DesenharFormulario4X to pick the language row's border
        /// color.
        /// </summary>
        private void AoEntrarIdioma4X(object sender, EventArgs e)
        {
            mIdiomaSobMouse4X = true;
            lblIdiomaLogin.ForeColor = Tema4X.Acento;
            InvalidarLinha4X(V4X_Y_IDIOMA);
        }

        private void AoSairIdioma4X(object sender, EventArgs e)
        {
            mIdiomaSobMouse4X = false;
            lblIdiomaLogin.ForeColor = Tema4X.Texto;
            InvalidarLinha4X(V4X_Y_IDIOMA);
        }

        private void AoEntrarBotaoJanela4X(object sender, EventArgs e)
        {
            DefinirBotaoJanelaSobMouse4X(sender as PictureBox, true);
        }

        private void AoSairBotaoJanela4X(object sender, EventArgs e)
        {
            DefinirBotaoJanelaSobMouse4X(sender as PictureBox, false);
        }

        /// <summary>
        /// The close button is recognized by reference equality with btncerrar; any other
        /// PictureBox is treated as minimize. The flag set here decides in DesenharBotaoJanela4X
        /// whether the close glyph turns white. Leaving always restores Tema4X.Janela.
        /// </summary>
        private void DefinirBotaoJanelaSobMouse4X(PictureBox botao, bool sobMouse)
        {
            if (botao == null)
                return;
            bool fechar = botao == btncerrar;
            if (fechar)
                mFecharSobMouse4X = sobMouse;
            else
                mMinimizarSobMouse4X = sobMouse;
            Color corSobMouse = fechar ? Tema4X.FecharSobMouse : Tema4X.BotaoJanelaSobMouse;
            botao.BackColor = sobMouse ? corSobMouse : Tema4X.Janela;
            botao.Invalidate();
        }

        /// <summary>
        /// DesenharBarraStatus4X reads Caps Lock at paint time, so a toggle only needs the footer
        /// repainted.
        /// </summary>
        private void AoSoltarTecla4X(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.CapsLock)
                InvalidarRodape4X(); // o aviso do Caps Lock desenhado mora no rodape
        }

        private void AoAtivarJanela4X(object sender, EventArgs e)
        {
            InvalidarRodape4X(); // o estado do Caps Lock pode ter mudado fora desta janela
        }

        /// <summary>
        /// The timer runs only while the progress bar is visible. Each tick repaints the footer, so
        /// the drawn strip follows pgbLogin.Value.
        /// </summary>
        private void AoMudarProgresso4X(object sender, EventArgs e)
        {
            if (pgbLogin.Visible)
                mTimerProgresso4X.Start();
            else
                mTimerProgresso4X.Stop();
            InvalidarRodape4X();
        }

        private void AoPulsarProgresso4X(object sender, EventArgs e)
        {
            InvalidarRodape4X();
        }

        /// <summary>
        /// The static event can reach a form that is already disposed, so this returns before
        /// touching controls.
        /// </summary>
        private void AoTrocarIdioma4X(object sender, EventArgs e)
        {
            if (IsDisposed)
                return;
            Visual4X_AtualizarTextos();
        }

        /// <summary>
        /// Unsubscribing first stops later language changes from calling into a closed form.
        /// </summary>
        private void AoFecharJanela4X(object sender, FormClosedEventArgs e)
        {
            LANLENOR.Class.LanguageManager.IdiomaAlterado -= AoTrocarIdioma4X;
            LiberarRecursos4X();
        }

        /// <summary>
        /// The timer is stopped before disposal and each field is nulled, so a second call does
        /// nothing. Nulling mFonteTexto4X also makes both paint handlers return early. The eye
        /// image is cleared from the PictureBox before its bitmap is disposed so the control never
        /// paints a disposed image.
        /// </summary>
        private void LiberarRecursos4X()
        {
            if (mTimerProgresso4X != null)
            {
                mTimerProgresso4X.Stop();
                mTimerProgresso4X.Dispose();
                mTimerProgresso4X = null;
            }
            DescartarFonte4X(ref mFonteTitulo4X);
            DescartarFonte4X(ref mFonteTexto4X);
            DescartarFonte4X(ref mFonteLema4X);
            DescartarFonte4X(ref mFontePequena4X);
            if (mPicOlho4X != null)
                mPicOlho4X.Image = null; // o bitmap compartilhado fica nos campos mIconeOlho4X
            DescartarImagem4X(ref mIconeOlho4X);
            DescartarImagem4X(ref mIconeOlhoFechado4X);
            DescartarImagem4X(ref mIconeInfo4X);
            DescartarImagem4X(ref mIconeProducao4X);
            DescartarImagem4X(ref mIconeQualidade4X);
            DescartarImagem4X(ref mIconeLogistica4X);
            if (mMenuIdioma4X != null)
            {
                mMenuIdioma4X.Dispose();
                mMenuIdioma4X = null;
            }
        }

        /// <summary>
        /// The ref parameter lets the helper null the caller's field after disposing it.
        /// </summary>
        private static void DescartarFonte4X(ref Font fonte)
        {
            if (fonte != null)
            {
                fonte.Dispose();
                fonte = null;
            }
        }

        private static void DescartarImagem4X(ref Bitmap imagem)
        {
            if (imagem != null)
            {
                imagem.Dispose();
                imagem = null;
            }
        }

        /// <summary>
        /// Adds a 4 px margin on each side of the field box, from topoLinha - 4 down to topoLinha +
        /// V4X_ALTURA_LINHA + 4. This covers the focus halo, which is inflated by 2 px and drawn
        /// with a 2 px pen.
        /// </summary>
        private void InvalidarLinha4X(int topoLinha)
        {
            Invalidate(new Rectangle(V4X_X_CAMPO - 4, topoLinha - 4, 408, V4X_ALTURA_LINHA + 8));
        }

        /// <summary>
        /// Covers rows 373 to 399: the 3 px progress strip at 373 and the 24 px status bar from
        /// 376.
        /// </summary>
        private void InvalidarRodape4X()
        {
            int topo = 373;
            Invalidate(new Rectangle(0, topo, V4X_LARGURA_JANELA, 27));
        }

        #region Pintura (owner-draw do tema 4X)

        /// <summary>
        /// Later steps paint over earlier ones, so the outline is drawn last, on top of the status
        /// bar fill. Exceptions are logged so a drawing error does not break the paint loop.
        /// </summary>
        private void DesenharFormulario4X(object sender, PaintEventArgs e)
        {
            if (mFonteTexto4X == null)
                return; // ainda nao aplicado (ou aplicacao falhou)
            try
            {
                Graphics g = e.Graphics;
                DesenharBarraTitulo4X(g);
                DesenharCabecalho4X(g);
                DesenharLinhaCampo4X(g, V4X_Y_IDIOMA, Texto4X("idioma"), mIdiomaSobMouse4X, false);
                // The user and password rows use the placeholder translations as labels. The focus
                // ring comes from each box's Focused state at paint time.
                DesenharLinhaCampo4X(g, V4X_Y_USUARIO, LanguageManager.T("login_txtUsuarioPlaceholder"), false, txtuser.Focused);
                DesenharLinhaCampo4X(g, V4X_Y_SENHA, LanguageManager.T("login_txtSenhaPlaceholder"), false, txtpass.Focused);
                DesenharDica4X(g);
                DesenharProgresso4X(g);
                DesenharBarraStatus4X(g);
                DesenharContornoJanela4X(g);
            }
            catch (Exception ex)
            {
                ErroHelper.Registrar(ex, "FormLogin4.DesenharFormulario4X");
            }
        }

        private void DesenharBarraTitulo4X(Graphics g)
        {
            Rectangle barra = new Rectangle(0, 0, V4X_LARGURA_JANELA, V4X_ALTURA_TITULO);
            using (SolidBrush pincel = new SolidBrush(Tema4X.Janela))
                g.FillRectangle(pincel, barra);
            using (Pen pen = new Pen(Tema4X.Borda))
                g.DrawLine(pen, 0, V4X_ALTURA_TITULO - 1, V4X_LARGURA_JANELA, V4X_ALTURA_TITULO - 1);

            Marca4X.Desenhar(g, 12, 10f, 20, Tema4X.Texto, Tema4X.Acento);
            // The caption starts at x = 40 and is centered vertically within the title bar above
            // its bottom border line.
            TextRenderer.DrawText(g, Texto4X("janela"), mFonteTexto4X, new Rectangle(40, 0, 400, V4X_ALTURA_TITULO - 1),
                Tema4X.Texto, TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
        }

        private void DesenharCabecalho4X(Graphics g)
        {
            // The text width is the gap between the label and field columns plus 400, so the
            // header reaches about the field's right edge. EndEllipsis trims longer translations.
            int larguraTexto = V4X_X_CAMPO - V4X_X_ROTULO + 400;
            TextRenderer.DrawText(g, Texto4X("titulo"), mFonteTitulo4X, new Rectangle(V4X_X_ROTULO, V4X_Y_TITULO, larguraTexto, V4X_ALTURA_LINHA),
                Tema4X.Texto, TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPadding);
            TextRenderer.DrawText(g, Texto4X("subtitulo"), mFonteTexto4X, new Rectangle(V4X_X_ROTULO, V4X_Y_SUBTITULO, larguraTexto, 20),
                Tema4X.Texto2, TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPadding);
        }

        private void DesenharLinhaCampo4X(Graphics g, int topo, string rotulo, bool sobMouse, bool comFoco)
        {
            // The label box stops 8 px short of the field column, leaving a gap. EndEllipsis trims
            // long labels.
            TextRenderer.DrawText(g, rotulo, mFonteTexto4X, new Rectangle(V4X_X_ROTULO, topo, V4X_X_CAMPO - V4X_X_ROTULO - 8, V4X_ALTURA_LINHA),
                Tema4X.Texto, TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPadding);

            // The field is 399 px wide and one pixel shorter than the row, so its border stays
            // inside the row.
            Rectangle campo = new Rectangle(V4X_X_CAMPO, topo, 407 - 8, V4X_ALTURA_LINHA - 1);
            // Saving and restoring the graphics state keeps antialiasing from affecting text drawn
            // later.
            GraphicsState saved = g.Save();
            try
            {
                g.SmoothingMode = SmoothingMode.AntiAlias;
                if (comFoco)
                    using (GraphicsPath halo = CriarRetanguloArredondado4X(Rectangle.Inflate(campo, 2, 2), 4))
                    using (Pen pen = new Pen(Tema4X.AnelFoco, 2f))
                        g.DrawPath(pen, halo);
                // Border color priority is focus first, then hover, then the normal field border.
                Color corBorda = comFoco ? Tema4X.Acento : sobMouse ? Tema4X.Texto3 : Tema4X.BordaCampo;
                using (GraphicsPath path = CriarRetanguloArredondado4X(campo, 3))
                using (SolidBrush pincel = new SolidBrush(Tema4X.Fundo))
                using (Pen pen = new Pen(corBorda, 1f))
                {
                    g.FillPath(pincel, path);
                    g.DrawPath(pen, path);
                }
            }
            finally
            {
                g.Restore(saved);
            }
        }

        private void DesenharDica4X(Graphics g)
        {
            // The hint box is drawn at a fixed 509 × 29 size at the label column.
            Rectangle caixa = new Rectangle(V4X_X_ROTULO, V4X_Y_DICA, 509, 29);
            GraphicsState saved = g.Save();
            try
            {
                g.SmoothingMode = SmoothingMode.AntiAlias;
                using (GraphicsPath path = CriarRetanguloArredondado4X(caixa, 3))
                using (SolidBrush pincel = new SolidBrush(Tema4X.DicaFundo))
                using (Pen pen = new Pen(Tema4X.DicaBorda, 1f))
                {
                    g.FillPath(pincel, path);
                    g.DrawPath(pen, path);
                }
            }
            finally
            {
                g.Restore(saved);
            }

            // Centers the 16 px icon in the 29 px box: (29 - 16) / 2 = 6 in integer math, plus 1,
            // gives 7 px below the top.
            int centro = caixa.Top + (caixa.Height - 16) / 2 + 1;
            g.DrawImage(mIconeInfo4X, caixa.Left + 10, centro, 16, 16);
            // The text starts 34 px in, after the 10 px margin, the 16 px icon and an 8 px gap.
            // The width minus 42 leaves 8 px on the right: 34 + 467 = 501 of 509.
            TextRenderer.DrawText(g, Texto4X("dica"), mFonteTexto4X, new Rectangle(caixa.Left + 34, caixa.Top, caixa.Width - 42, caixa.Height),
                Tema4X.Texto2, TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPadding);
        }

        private void DesenharProgresso4X(Graphics g)
        {
            if (!pgbLogin.Visible)
                return;

            int topo = 373; // logo acima da barra de status
            int larguraTotal = V4X_LARGURA_JANELA - 2;
            // The divisor is at least 1, so equal Minimum and Maximum cannot divide by zero. The
            // fraction is clamped to 0–1. Example: Min 0, Max 100, Value 40 gives 0.4, and the
            // filled width is (int)(0.4 × (width − 2)).
            int divisor = Math.Max(1, pgbLogin.Maximum - pgbLogin.Minimum);
            float fracao = Math.Max(0f, Math.Min(1f, (float)(pgbLogin.Value - pgbLogin.Minimum) / divisor));
            using (SolidBrush trilha = new SolidBrush(Tema4X.Separador))
            using (SolidBrush preenchido = new SolidBrush(Tema4X.Acento))
            {
                // The 3 px strip starts at x = 1 and is two pixels narrower than the window,
                // keeping it inside the 1 px outline.
                g.FillRectangle(trilha, 1, topo, larguraTotal, 3);
                g.FillRectangle(preenchido, 1, topo, (int)(larguraTotal * fracao), 3);
            }
        }

        private void DesenharBarraStatus4X(Graphics g)
        {
            // The bar starts 3 px below the progress strip's top, so the strip at 373–375 sits
            // directly above the bar's separator line.
            int topo = 376;
            // The status bar is 24 px tall.
            Rectangle barra = new Rectangle(0, topo, V4X_LARGURA_JANELA, 24);
            using (SolidBrush pincel = new SolidBrush(Tema4X.Janela))
            using (Pen pen = new Pen(Tema4X.Borda))
            {
                g.FillRectangle(pincel, barra);
                g.DrawLine(pen, 0, topo, V4X_LARGURA_JANELA, topo);
            }

            TextFormatFlags formato = TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding;
            // The status text switches to "validando" exactly while the progress bar is visible.
            string estado = pgbLogin.Visible ? Texto4X("validando") : Texto4X("pronto");
            TextRenderer.DrawText(g, estado, mFonteTexto4X,
                new Rectangle(10, topo, 400, 24),
                Tema4X.Texto2, formato);

            bool capsLigado = Control.IsKeyLocked(Keys.CapsLock);
            string caps = capsLigado ? Texto4X("capsLigado") : Texto4X("capsDesligado");
            Color corCaps = capsLigado ? Tema4X.Atencao : Tema4X.Texto2;
            int direita = V4X_LARGURA_JANELA - 1;
            // Segments are laid out right to left. Each call returns its left edge, which becomes
            // the right edge of the next segment.
            direita = DesenharSegmentoStatus4X(g, caps, corCaps, direita, topo, formato);

            string ip = lblIp.Text;
            // The IP segment is skipped while the label is empty or still holds the "ip..." text.
            if (!string.IsNullOrEmpty(ip) && ip != "ip...")
                DesenharSegmentoStatus4X(g, Texto4X("ip") + " " + ip, Tema4X.Texto2, direita, topo, formato);
        }

        /// <summary>
        /// Adds 10 px of padding on each side of the measured text and draws a divider at the left
        /// edge. Example: text 60 px wide with direita = 599 gives largura 80, esquerda 519, text
        /// from 529, divider at x = 519, and 519 returned.
        /// </summary>
        private int DesenharSegmentoStatus4X(Graphics g, string texto, Color cor, int direita, int topo, TextFormatFlags formato)
        {
            Size medida = TextRenderer.MeasureText(g, texto, mFonteTexto4X, Size.Empty, formato);
            int largura = medida.Width + 20;
            int esquerda = direita - largura;
            TextRenderer.DrawText(g, texto, mFonteTexto4X, new Rectangle(esquerda + 10, topo, medida.Width + 2, 24), cor, formato);
            using (Pen pen = new Pen(Tema4X.Borda))
                g.DrawLine(pen, esquerda, topo + 1, esquerda, topo + 24);
            return esquerda;
        }

        private void DesenharContornoJanela4X(Graphics g)
        {
            using (Pen pen = new Pen(Tema4X.BordaCampo))
                g.DrawRectangle(pen, 0, 0, V4X_LARGURA_JANELA - 1, 399);
        }

        private void DesenharPainelMarca4X(object sender, PaintEventArgs e)
        {
            if (mFonteTexto4X == null)
                return;
            try
            {
                Graphics g = e.Graphics;
                int largura = panel1.Width;
                // Leaves 32 px on each side of the panel for text and module rows.
                int larguraTexto = largura - 64;
                // a borda da janela so enxerga as divisas de cima e baixo do painel:
                // sem este separador a marca 4X se fundia com o resto da tela
                using (Pen pen = new Pen(Tema4X.Borda))
                    g.DrawLine(pen, largura - 1, 0, largura - 1, panel1.Height);
                // The panel's text and module rows start at x = 32, so they line up
                // with the brand mark's left offset.
                Marca4X.Desenhar(g, 32, 30f, 64, Tema4X.Texto, Tema4X.Acento);
                TextRenderer.DrawText(g, Texto4X("lema"), mFonteLema4X, new Rectangle(32, 84, larguraTexto, 24),
                    Tema4X.Texto, TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPadding);
                TextRenderer.DrawText(g, Texto4X("frase"), mFonteTexto4X, new Rectangle(32, 112, larguraTexto, 40),
                    Tema4X.Texto2, TextFormatFlags.WordBreak | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPadding);

                // Module rows are 30 px tall and placed 30 px apart from y = 166, so each row's
                // separator at topo + 29 sits directly above the next row.
                DesenharModulo4X(g, mIconeProducao4X, Texto4X("producao"), 32, 166, larguraTexto);
                DesenharModulo4X(g, mIconeQualidade4X, Texto4X("qualidade"), 32, 196, larguraTexto);
                DesenharModulo4X(g, mIconeLogistica4X, Texto4X("logistica"), 32, 226, larguraTexto);

                // This line is anchored to the panel bottom, 36 px above it, so it moves with the
                // panel height.
                TextRenderer.DrawText(g, "© 2026 4X", mFontePequena4X, new Rectangle(32, panel1.Height - 12 - 24, larguraTexto, 18),
                    Tema4X.Texto2, TextFormatFlags.SingleLine | TextFormatFlags.NoPadding);
            }
            catch (Exception ex)
            {
                ErroHelper.Registrar(ex, "FormLogin4.DesenharPainelMarca4X");
            }
        }

        private void DesenharModulo4X(Graphics g, Bitmap icone, string texto, int esquerda, int topo, int largura)
        {
            // The 24 px icon is offset 3 px down to center it in the 30 px row. Text starts 34 px
            // in, leaving a 10 px gap after the icon.
            g.DrawImage(icone, esquerda, topo + 3, 24, 24);
            TextRenderer.DrawText(g, texto, mFonteTexto4X, new Rectangle(esquerda + 34, topo, largura - 34, 30),
                Tema4X.Texto, TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPadding);
            using (Pen pen = new Pen(Tema4X.Separador))
                g.DrawLine(pen, esquerda, topo + 30 - 1, esquerda + largura, topo + 30 - 1);
        }

        /// <summary>
        /// A fresh glyph bitmap is made and disposed on every paint. The close glyph is white only
        /// while hovered; the minimize glyph always uses Tema4X.Texto. It is centered with integer
        /// math: (Width − 16) / 2.
        /// </summary>
        private void DesenharBotaoJanela4X(object sender, PaintEventArgs e)
        {
            PictureBox botao = sender as PictureBox;
            if (botao == null)
                return;
            bool fechar = botao == btncerrar;
            Color cor = fechar && mFecharSobMouse4X ? Color.White : Tema4X.Texto;
            string icone = fechar ? "fechar" : "minimizar";
            int tamanho = 16;
            using (Bitmap bmp = FamiliaIcones4X.Criar(icone, tamanho, cor))
                e.Graphics.DrawImage(bmp, (botao.Width - tamanho) / 2, (botao.Height - tamanho) / 2, tamanho, tamanho);
        }

        /// <summary>
        /// Adds four quarter arcs clockwise from the top-left corner; CloseFigure joins them with
        /// straight edges. The caller owns the returned path and must dispose it, as the callers
        /// here do with using.
        /// </summary>
        private static GraphicsPath CriarRetanguloArredondado4X(Rectangle area, int raio)
        {
            int diametro = raio * 2;
            GraphicsPath path = new GraphicsPath();
            path.AddArc(area.Left, area.Top, diametro, diametro, 180, 90);
            path.AddArc(area.Right - diametro, area.Top, diametro, diametro, 270, 90);
            path.AddArc(area.Right - diametro, area.Bottom - diametro, diametro, diametro, 0, 90);
            path.AddArc(area.Left, area.Bottom - diametro, diametro, diametro, 90, 90);
            path.CloseFigure();
            return path;
        }

        #endregion

        internal partial class classAuxLogin
        {
            private const int SEQ_PARTE_SISTEMA_ATIVA_SOFTWARE = 29;

            /// <summary>
            /// Creates the two connection objects and an empty GetSetGlobal list, so these members
            /// are set as soon as an instance exists.
            /// </summary>
            public classAuxLogin()
            {
                this.mConexion = new LANLENOR.BD.ConexionNpgsqlPostgreSQL();
                this.vGetSetG = new List<LANLENOR.GetSetManagement.GetSetGlobal>();
                this.mConexionSIAControle = new LANLENOR.BD.ConexionNpgsqlPostgreControle();
            }
        }
    }
}
