/*
 * Base form for the setup dialogs. It is fixed-size, centered on its parent and closed by Escape,
 * with a fill panel Corpo holding a cancel and a confirm button. Sizes are written in design
 * pixels and converted by E through an Estilo4X built from the current screen scale. AutoScaleMode
 * is off, so WinForms does not scale them again. Subclasses size content with AlturaDoQuadro and
 * AlturaDosAvisos and call DisporRodape last, since it sets ClientSize. In Paint they draw with
 * DesenharQuadro, DesenharAvisos and Rotulo, which use the same insets as the height methods.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using LANLENOR.Class;

namespace LANLENOR
{
    /// <summary>
    /// Base dos diálogos do setup.
    ///
    /// Trabalho de GDI e tipografia que eles compartilham: a faixa de texto com banda de ícone à
    /// esquerda, a área para os avisos em prosa e o rodapé de botões.
    /// A escala nasce da DPI atual da tela.
    /// </summary>
    [System.ComponentModel.DesignerCategory("Code")]
    internal class DialogoSetup : Form
    {
        /// <summary>
        /// Design pixels; always pass them through E before use.
        /// </summary>
        protected const int MARGEM = 18;
        protected const int ESPACO = 12;
        private const int ALTURA_BOTAO = 30;
        private const int ALTURA_LINHA = 18;

        protected readonly Estilo4X Estilo;
        protected readonly Button btnCancelar;
        protected readonly Button btnConfirmar;
        protected readonly PainelEstilo4X Corpo;

        private readonly TextoRico4X mTexto;
        private readonly Image mIconeAlerta;
        /// <summary>
        /// Null until DefinirIcone; DesenharQuadro then draws no icon.
        /// </summary>
        private Image mIcone;

        protected DialogoSetup()
        {
            Text = string.Empty;
            AutoScaleMode = AutoScaleMode.None;
            BackColor = Tema4X.Fundo;
            Font = SystemFonts.MessageBoxFont;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            // Lets OnKeyDown see Escape even while a text box has focus.
            KeyPreview = true;
            Icone4X.Aplicar(this);

            Estilo = new Estilo4X(Estilo4X.EscalaDaTela());
            mTexto = new TextoRico4X(Estilo.FonteTexto, Estilo.FonteNegrito, E(ALTURA_LINHA));
            mIconeAlerta = Estilo.Icone("alerta-triangulo", 16, Color.FromArgb(0xB4, 0x53, 0x09), Estilo4X.FundoAviso);

            Corpo = Estilo4X.NovoPainel("pnlCorpo", Tema4X.Fundo, DockStyle.Fill);
            Controls.Add(Corpo);

            btnCancelar = NovoBotao("btnCancelar");
            btnConfirmar = NovoBotao("btnConfirmar");
            btnConfirmar.BackColor = Tema4X.Acento;
            btnConfirmar.ForeColor = Color.White;
            btnConfirmar.FlatAppearance.BorderColor = Tema4X.Acento;
            btnConfirmar.FlatAppearance.MouseOverBackColor = Tema4X.AcentoSobMouse;
            btnConfirmar.FlatAppearance.MouseDownBackColor = Tema4X.AcentoPressionado;

            btnCancelar.Text = TextosSetup.T("cancelar");
            // Cancel just closes the form without setting an OK result.
            btnCancelar.Click += (s, e) => Close();
            // Estilo owns fonts and images, so it is disposed with the form.
            Disposed += (s, e) => Estilo.Dispose();
        }

        protected int E(int px)
        {
            return Estilo.E(px);
        }

        private Button NovoBotao(string nome)
        {
            var botao = new Button
            {
                Name = nome,
                FlatStyle = FlatStyle.Flat,
                BackColor = Tema4X.Fundo,
                ForeColor = Tema4X.Texto,
                UseVisualStyleBackColor = false,
                TextImageRelation = TextImageRelation.ImageBeforeText
            };
            botao.FlatAppearance.BorderColor = Tema4X.BordaCampo;
            botao.FlatAppearance.MouseOverBackColor = Tema4X.BotaoJanelaSobMouse;
            // The buttons live in Corpo, so they sit above what the subclass paints there.
            Corpo.Controls.Add(botao);
            return botao;
        }

        protected void DefinirIcone(string id)
        {
            mIcone = Estilo.Icone(id, 24, null, Tema4X.Janela);
            // The confirm button gets the same icon in white on the accent color.
            btnConfirmar.Image = Estilo.Icone(id, 16, Color.White, Tema4X.Acento);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            // Only a bare Escape closes; Shift+Escape is ignored.
            if (e.KeyCode == Keys.Escape && e.Modifiers == Keys.None)
            {
                e.Handled = true;
                Close();
            }
        }

        // Botões alinhados à direita; a janela termina uma margem abaixo deles.
        protected void DisporRodape(int larguraJanela, int y)
        {
            int altura = E(ALTURA_BOTAO);
            // At scale 1 with width 520 the right edge is 502; a confirm text 60 wide gives
            // max(92, 106) = 106, so confirm starts at 396 and cancel ends 8 pixels before it.
            int direita = larguraJanela - E(MARGEM);

            int larguraConfirmar = LarguraDe(btnConfirmar, E(46));
            int larguraCancelar = LarguraDe(btnCancelar, E(34));

            btnConfirmar.Bounds = new Rectangle(direita - larguraConfirmar, y, larguraConfirmar, altura);
            btnCancelar.Bounds = new Rectangle(btnConfirmar.Left - E(8) - larguraCancelar, y, larguraCancelar, altura);

            // The height is derived from the footer, so this must run after every other area is
            // placed.
            ClientSize = new Size(larguraJanela, y + altura + E(MARGEM));
        }

        private int LarguraDe(Button botao, int folga)
        {
            return Math.Max(E(92), TextRenderer.MeasureText(botao.Text, botao.Font).Width + folga);
        }

        // --- Área dos avisos ---

        protected int AlturaDoQuadro(string texto, int largura)
        {
            // The text width leaves 48 on the left for the icon band and 14 on the right; 20 is
            // added as padding and the result is at least 48.
            using (var g = CreateGraphics())
                return Math.Max(E(48), mTexto.Altura(g, texto, largura - E(62)) + E(20));
        }

        protected int AlturaDosAvisos(ICollection<string> avisos, int largura)
        {
            // Zero for no warnings lets the caller skip the area entirely.
            if (avisos.Count == 0) return 0;

            using (var g = CreateGraphics())
            {
                // 14 covers the 7 top and 7 bottom padding used by DesenharAvisos; the width minus
                // 44 matches its 34 left and 10 right insets.
                int total = E(14);
                foreach (string aviso in avisos)
                    total += mTexto.Altura(g, aviso, largura - E(44));
                return total;
            }
        }

        // --- Desenho ---

        protected void DesenharQuadro(Graphics g, Rectangle area, string texto)
        {
            Moldura(g, area, Tema4X.Janela, Tema4X.Borda);

            if (mIcone != null)
                g.DrawImage(mIcone, area.Left + E(14), area.Top + (area.Height - mIcone.Height) / 2, mIcone.Width, mIcone.Height);

            // The text height is measured again so the text can be centered vertically.
            int altura = mTexto.Altura(g, texto, area.Width - E(62));
            mTexto.Desenhar(g, texto,
                new Rectangle(area.Left + E(48), area.Top + (area.Height - altura) / 2, area.Width - E(62), altura),
                Tema4X.Texto2, Tema4X.Texto);
        }

        protected void DesenharAvisos(Graphics g, Rectangle area, IEnumerable<string> avisos)
        {
            Moldura(g, area, Estilo4X.FundoAviso, Estilo4X.BordaAviso);

            int y = area.Top + E(7);
            foreach (string aviso in avisos)
            {
                // The alert icon is centered on the first line of each warning.
                g.DrawImage(mIconeAlerta, area.Left + E(ESPACO), y + (E(ALTURA_LINHA) - mIconeAlerta.Height) / 2,
                    mIconeAlerta.Width, mIconeAlerta.Height);
                // Desenhar returns the height drawn, which moves y to the next warning.
                y += mTexto.Desenhar(g, aviso, new Rectangle(area.Left + E(34), y, area.Width - E(44), area.Height),
                    Estilo4X.TextoAviso, Estilo4X.TextoAviso);
            }
        }

        protected void Moldura(Graphics g, Rectangle area, Color fundo, Color borda)
        {
            // Filling the border color first and then a 1-pixel-inset fill with a smaller radius
            // leaves a 1-pixel rounded border.
            Estilo4X.Preencher(g, area, E(5), borda);

            var interna = area;
            interna.Inflate(-1, -1);
            Estilo4X.Preencher(g, interna, E(4), fundo);
        }

        protected void Rotulo(Graphics g, string texto, int x, int y, int largura, bool obrigatorio)
        {
            int ancho = Estilo4X.Escrever(g, texto, Estilo.FontePequena, Tema4X.Texto2, x, y, largura, E(16));
            // The asterisk is drawn just after the measured label width.
            if (obrigatorio)
                Estilo4X.Escrever(g, "*", Estilo.FontePequenaNegrito, Tema4X.Acento, x + ancho + E(2), y, largura, E(16));
        }
    }
}
