/*
 * Builds a fixed-size dialog for editing a general time limit, typed as minutes and seconds, along
 * with an "eliminate all" toggle and one row per SondaDaJanela. Each row either follows the
 * general limit, uses its own M:SS value, or is eliminated. The constructor creates the cards and
 * text boxes, Dispor lays them out once from scaled design sizes, and AtualizarCampos keeps the
 * text boxes in step with the toggles. The paint handlers draw the labels and record the clickable
 * rectangles that the mouse handlers hit-test, so clicks only work after a paint has happened.
 * Salvar validates all input, writes the results back into the row objects and
 * LimiteGeralSegundos, and closes with OK.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace LANLENOR.Visual.graficoSonda
{
    /// <summary>
    /// Diálogo de vazios no 4X/WinForms. A regra geral e a regra por sonda
    /// usam campos M:SS.
    /// </summary>
    [DesignerCategory("Code")]
    sealed class dlgVaziosGrafico4X : Form
    {
        /// <summary>
        /// Every translation key passed to the T helpers is prefixed with this before the
        /// LanguageManager lookup.
        /// </summary>
        const string PREFIXO = "graficoSonda_V4X_";
        const int LARGURA = 660;
        const int MARGEM = 14;
        const int ALTURA_GERAL = 150;
        const int ALTURA_LINHA = 34;
        const int ALTURA_TITULOS = 30;
        const int ALTURA_RODAPE = 58;
        /// <summary>
        /// Caps how many rows the list height is sized for; any rows beyond this are reached by
        /// scrolling the list panel.
        /// </summary>
        const int LINHAS_SEM_ROLAGEM = 6;

        readonly LANLENOR.Class.Estilo4X mEstilo;
        readonly List<SondaDaJanela> mSondas;
        readonly int mPadraoSegundos;
        readonly TextBox mMinutos;
        readonly TextBox mSegundos;
        readonly LANLENOR.Class.PainelEstilo4X mCartaoGeral;
        readonly LANLENOR.Class.PainelEstilo4X mCartaoSondas;
        readonly LANLENOR.Class.PainelEstilo4X mListaSondas;
        readonly LANLENOR.Class.PainelEstilo4X mRodape;
        readonly Button mCancelar;
        readonly Button mSalvar;
        readonly Image mIconeGeral;
        readonly Image mIconeSondas;
        bool mEliminarTodos;
        /// <summary>
        /// These hit rectangles are assigned during painting. Until then they are empty, and an
        /// empty Rectangle's Contains is false, so early clicks are ignored.
        /// </summary>
        Rectangle mAreaEliminarTodos;
        Rectangle mAreaAplicarTodos;
        /// <summary>
        /// When null or empty, the general card shows its explanatory text in the muted color;
        /// otherwise this message is shown in the error color. Only Salvar sets it.
        /// </summary>
        string mAviso;

        public dlgVaziosGrafico4X(int limiteGeralSegundos, bool eliminarTodos, int padraoSegundos, List<SondaDaJanela> sondas)
        {
            // A null list becomes an empty one. The list and its SondaDaJanela objects are not
            // copied: they are edited in place and exposed again through Sondas.
            mSondas = sondas ?? new List<SondaDaJanela>();
            mPadraoSegundos = padraoSegundos;
            mEliminarTodos = eliminarTodos;
            Name = "dlgVaziosGrafico4X";
            Text = T("vaziosJanela");
            // Scaling is done by hand through E(), so automatic form scaling is turned off to
            // avoid scaling twice.
            AutoScaleMode = AutoScaleMode.None;
            BackColor = LANLENOR.Class.Tema4X.Janela;
            Font = SystemFonts.MessageBoxFont;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            KeyPreview = true;
            LANLENOR.Class.Icone4X.Aplicar(this);

            mEstilo = new LANLENOR.Class.Estilo4X(LANLENOR.Class.Estilo4X.EscalaDaTela());
            Disposed += delegate { mEstilo.Dispose(); };
            mIconeGeral = mEstilo.Icone("relogio", 20, LANLENOR.Class.Tema4X.Acento, LANLENOR.Class.Tema4X.Fundo);
            mIconeSondas = mEstilo.Icone("resultados", 20, LANLENOR.Class.Tema4X.Acento, LANLENOR.Class.Tema4X.Fundo);

            mCartaoGeral = LANLENOR.Class.Estilo4X.NovoCartao("pnlRegraGeral4X", DockStyle.None);
            mCartaoGeral.Paint += DesenharGeral;
            mCartaoGeral.MouseUp += AoClicarGeral;
            mCartaoGeral.MouseMove += delegate(object s, MouseEventArgs e)
            {
                mCartaoGeral.Cursor = mAreaEliminarTodos.Contains(e.Location) ? Cursors.Hand : Cursors.Default;
            };
            // Splits the general limit into the two fields; for example 125 seconds gives "2" and
            // "05".
            mMinutos = NovoCampo("txtMinutosGeral4X", (limiteGeralSegundos / 60).ToString(CultureInfo.InvariantCulture));
            mSegundos = NovoCampo("txtSegundosGeral4X", (limiteGeralSegundos % 60).ToString("00", CultureInfo.InvariantCulture));
            mCartaoGeral.Controls.Add(mMinutos);
            mCartaoGeral.Controls.Add(mSegundos);
            // Editing the general fields re-runs AtualizarCampos, so rows that follow the general
            // rule show the new value as it is typed.
            mMinutos.TextChanged += delegate { AtualizarCampos(); };
            mSegundos.TextChanged += delegate { AtualizarCampos(); };

            mCartaoSondas = LANLENOR.Class.Estilo4X.NovoCartao("pnlPorSonda4X", DockStyle.None);
            mCartaoSondas.Paint += DesenharCartaoSondas;
            mCartaoSondas.MouseUp += AoClicarCartaoSondas;
            mCartaoSondas.MouseMove += delegate(object s, MouseEventArgs e)
            {
                mCartaoSondas.Cursor = mAreaAplicarTodos.Contains(e.Location) ? Cursors.Hand : Cursors.Default;
            };
            mListaSondas = LANLENOR.Class.Estilo4X.NovoPainel("pnlListaSondas4X", LANLENOR.Class.Tema4X.Fundo, DockStyle.None);
            mListaSondas.AutoScroll = true;
            mListaSondas.Paint += DesenharSondas;
            mListaSondas.MouseUp += AoClicarSondas;
            mListaSondas.MouseMove += AoMoverSondas;
            foreach (SondaDaJanela sonda in mSondas)
            {
                // Each row gets a new TextBox in Campo. The row text boxes have no TextChanged
                // handler, so AtualizarCampos can rewrite them without triggering itself.
                sonda.Campo = NovoCampo("txtVazioSonda4X", MinutosSegundos(sonda.LimiteSegundos));
                mListaSondas.Controls.Add(sonda.Campo);
            }
            mCartaoSondas.Controls.Add(mListaSondas);

            mRodape = LANLENOR.Class.Estilo4X.NovoPainel("pnlRodapeVazios4X", LANLENOR.Class.Tema4X.Fundo, DockStyle.Bottom);
            mRodape.Height = E(ALTURA_RODAPE);
            mRodape.Paint += DesenharRodape;
            mCancelar = NovoBotao("btnCancelar4X", T("cancelar"), false);
            mCancelar.Click += delegate { DialogResult = DialogResult.Cancel; Close(); };
            mSalvar = NovoBotao("btnSalvar4X", T("salvar"), true);
            mSalvar.Click += AoSalvar;
            mRodape.Controls.Add(mCancelar);
            mRodape.Controls.Add(mSalvar);

            Controls.Add(mCartaoGeral);
            Controls.Add(mCartaoSondas);
            Controls.Add(mRodape);
            // Enter clicks Salvar. Because that button has no DialogResult of its own, the form
            // stays open unless Salvar succeeds; Esc clicks Cancelar.
            AcceptButton = mSalvar;
            CancelButton = mCancelar;
            // Layout has to come before AtualizarCampos, which relies on the text boxes already
            // being placed inside their panels.
            Dispor();
            AtualizarCampos();
        }

        /// <summary>
        /// This is set only by a successful Salvar. The constructor's limiteGeralSegundos argument
        /// only seeds the text fields and does not set this property.
        /// </summary>
        public int LimiteGeralSegundos { get; private set; }
        public bool EliminarTodos { get { return mEliminarTodos; } }
        public IList<SondaDaJanela> Sondas { get { return mSondas; } }

        /// <summary>
        /// Converts a design-time pixel size to the current screen scale; every position and size
        /// in the layout goes through it.
        /// </summary>
        int E(int px)
        {
            return mEstilo.E(px);
        }

        static string T(string chave)
        {
            return LANLENOR.Class.LanguageManager.T(PREFIXO + chave);
        }

        /// <summary>
        /// Formats the translated pattern with the current culture, so numeric arguments such as
        /// the row count follow the user's locale.
        /// </summary>
        static string T(string chave, params object[] valores)
        {
            return string.Format(CultureInfo.CurrentCulture, LANLENOR.Class.LanguageManager.T(PREFIXO + chave), valores);
        }

        static string MinutosSegundos(int segundos)
        {
            return graficoSonda.MinutosSegundos4X(segundos);
        }

        TextBox NovoCampo(string nome, string texto)
        {
            return new TextBox
            {
                Name = nome,
                BorderStyle = BorderStyle.FixedSingle,
                Font = mEstilo.FonteCodigo,
                TextAlign = HorizontalAlignment.Center,
                Text = texto
            };
        }

        Button NovoBotao(string nome, string texto, bool principal)
        {
            Button botao = new Button();
            botao.Name = nome;
            botao.Text = texto;
            botao.FlatStyle = FlatStyle.Flat;
            botao.Font = mEstilo.FonteNegrito;
            botao.BackColor = principal ? LANLENOR.Class.Tema4X.Acento : LANLENOR.Class.Tema4X.Fundo;
            botao.ForeColor = principal ? Color.White : LANLENOR.Class.Tema4X.Texto;
            botao.Size = new Size(E(110), E(32));
            botao.Cursor = Cursors.Hand;
            botao.UseVisualStyleBackColor = false;
            botao.FlatAppearance.BorderColor = principal ? LANLENOR.Class.Tema4X.Acento : LANLENOR.Class.Tema4X.BordaCampo;
            botao.FlatAppearance.MouseOverBackColor = principal ? LANLENOR.Class.Tema4X.AcentoSobMouse : LANLENOR.Class.Tema4X.BotaoJanelaSobMouse;
            botao.FlatAppearance.MouseDownBackColor = principal ? LANLENOR.Class.Tema4X.AcentoPressionado : LANLENOR.Class.Tema4X.Separador;
            return botao;
        }

        void Dispor()
        {
            int largura = E(LARGURA);
            // The list is sized for 1 to 6 rows. For example, 0 rows still reserves one row of
            // height, and 10 rows reserve 6 and scroll the rest.
            int linhas = Math.Max(1, Math.Min(LINHAS_SEM_ROLAGEM, mSondas.Count));
            int alturaLista = linhas * E(ALTURA_LINHA);
            // The list starts below a 16+28+8 design-pixel title band plus the column header. The
            // final 44 leaves room for the note, which DesenharCartaoSondas draws 8 px below the
            // list with a height of 32.
            int alturaCartaoSondas = E(16 + 28 + 8) + E(ALTURA_TITULOS) + alturaLista + E(44);
            ClientSize = new Size(
                largura,
                E(MARGEM) + E(ALTURA_GERAL) + E(MARGEM) + alturaCartaoSondas + E(MARGEM) + E(ALTURA_RODAPE));
            mCartaoGeral.SetBounds(E(MARGEM), E(MARGEM), largura - 2 * E(MARGEM), E(ALTURA_GERAL));
            mCartaoSondas.SetBounds(
                E(MARGEM),
                mCartaoGeral.Bottom + E(MARGEM),
                largura - 2 * E(MARGEM),
                alturaCartaoSondas);
            mListaSondas.SetBounds(
                E(16),
                E(16 + 28 + 8) + E(ALTURA_TITULOS),
                mCartaoSondas.Width - E(32),
                alturaLista);
            mMinutos.SetBounds(E(150), E(48), E(44), E(26));
            mSegundos.SetBounds(E(234), E(48), E(44), E(26));
            mSalvar.Location = new Point(largura - E(MARGEM) - mSalvar.Width, (E(ALTURA_RODAPE) - mSalvar.Height) / 2);
            mCancelar.Location = new Point(mSalvar.Left - E(10) - mCancelar.Width, mSalvar.Top);
            // The row text boxes are placed using the same width-based column formula as
            // DesenharSondas, so each box lines up under the header's value column.
            int larguraLista = mListaSondas.ClientSize.Width;
            for (int i = 0; i < mSondas.Count; i++)
            {
                SondaDaJanela sonda = mSondas[i];
                // AutoScrollPosition.Y is zero or negative once the list is scrolled, so adding it
                // shifts rows up. DesenharSondas uses the same formula.
                int y = i * E(ALTURA_LINHA) + mListaSondas.AutoScrollPosition.Y;
                sonda.Campo.SetBounds(ColunaVazio(larguraLista), y + (E(ALTURA_LINHA) - E(26)) / 2, E(76), E(26));
            }
        }

        /// <summary>
        /// The columns sit at fixed fractions of the width: 0.30, 0.53 and 0.78. For a width of 600
        /// they start at 180, 318 and 468.
        /// </summary>
        int ColunaRegra(int largura)
        {
            return (int)(largura * 0.3);
        }

        int ColunaVazio(int largura)
        {
            return (int)(largura * 0.53);
        }

        int ColunaEliminar(int largura)
        {
            return (int)(largura * 0.78);
        }

        void AtualizarCampos()
        {
            foreach (SondaDaJanela sonda in mSondas)
            {
                // A row's box is editable only when it uses its own rule and neither that row nor
                // all rows are eliminated.
                bool ativo = sonda.UsaPropria && !sonda.Eliminar && !mEliminarTodos;
                sonda.Campo.Enabled = ativo;
                sonda.Campo.BackColor = ativo ? LANLENOR.Class.Tema4X.Fundo : LANLENOR.Class.Tema4X.Janela;
                if (sonda.Eliminar || mEliminarTodos)
                {
                    // The dash marks an eliminated row. The last branch below also treats the dash
                    // as a placeholder that must be replaced.
                    sonda.Campo.Text = "–";
                }
                else if (!sonda.UsaPropria)
                {
                    int geral;
                    // A row following the general rule mirrors the current general value, or shows
                    // nothing while the general fields are invalid.
                    sonda.Campo.Text = LerGeral(out geral) ? MinutosSegundos(geral) : string.Empty;
                }
                else if (sonda.Campo.Text == "–" || sonda.Campo.Text.Length == 0)
                {
                    sonda.Campo.Text = MinutosSegundos(sonda.LimiteSegundos);
                }
            }
            mListaSondas.Invalidate();
            mCartaoGeral.Invalidate();
        }

        void DesenharGeral(object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            Control campo = (Control)sender;
            g.DrawImage(mIconeGeral, E(16), E(MARGEM), mIconeGeral.Width, mIconeGeral.Height);
            LANLENOR.Class.Estilo4X.Escrever(g, T("vaziosGeralTitulo"), mEstilo.FonteTitulo, LANLENOR.Class.Tema4X.Texto,
                E(16) + mIconeGeral.Width + E(10), E(10), campo.Width - E(60), E(28));
            LANLENOR.Class.Estilo4X.Escrever(g, T("vazioAPartirDeRotulo"), mEstilo.FonteTexto, LANLENOR.Class.Tema4X.Texto,
                E(16), E(48), E(130), E(26));
            LANLENOR.Class.Estilo4X.Escrever(g, T("min"), mEstilo.FonteTexto, LANLENOR.Class.Tema4X.Texto, E(200), E(48), E(30), E(26));
            LANLENOR.Class.Estilo4X.Escrever(g, T("seg"), mEstilo.FonteTexto, LANLENOR.Class.Tema4X.Texto, E(284), E(48), E(20), E(26));
            // The default is shown in whole minutes using integer division; for example, 150
            // seconds displays as 2.
            LANLENOR.Class.Estilo4X.Escrever(g, T("padraoSoftware", T("duracaoMinutos", mPadraoSegundos / 60)), mEstilo.FonteTexto, LANLENOR.Class.Tema4X.Texto3,
                E(316), E(48), campo.Width - E(330), E(26));

            int caixa = E(16);
            // The whole row for "eliminate all" is clickable, not just the box. AoClicarGeral and
            // the MouseMove handler both test against this rectangle.
            mAreaEliminarTodos = new Rectangle(E(12), E(80), campo.Width - E(24), E(28));
            mEstilo.Caixa(g, new Rectangle(E(16), mAreaEliminarTodos.Top + (mAreaEliminarTodos.Height - caixa) / 2, caixa - 1, caixa - 1), mEliminarTodos);
            LANLENOR.Class.Estilo4X.Escrever(g, T("eliminarTodos"), mEstilo.FonteTexto, LANLENOR.Class.Tema4X.Texto,
                E(42), mAreaEliminarTodos.Top, campo.Width - E(56), mAreaEliminarTodos.Height);

            Rectangle area = new Rectangle(E(16), E(110), campo.Width - E(32), E(36));
            string aviso = string.IsNullOrEmpty(mAviso) ? T("vaziosExplica") : mAviso;
            TextRenderer.DrawText(g, aviso, mEstilo.FontePequena, area,
                string.IsNullOrEmpty(mAviso) ? LANLENOR.Class.Tema4X.Texto3 : LANLENOR.Class.Estilo4X.Erro,
                TextFormatFlags.NoPrefix | TextFormatFlags.WordBreak);
        }

        void DesenharCartaoSondas(object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            Control cartao = (Control)sender;
            g.DrawImage(mIconeSondas, E(16), E(16), mIconeSondas.Width, mIconeSondas.Height);
            LANLENOR.Class.Estilo4X.Escrever(g, T("porSonda"), mEstilo.FonteTitulo, LANLENOR.Class.Tema4X.Texto,
                E(16) + mIconeSondas.Width + E(10), E(12), E(200), E(28));
            string aplicar = T("aplicarGeralTodos");
            int larguraBotao = LANLENOR.Class.Estilo4X.Medir(g, aplicar, mEstilo.FonteTexto).Width;
            // The link text is measured and right-aligned, and the resulting rectangle is what
            // AoClicarCartaoSondas hit-tests.
            mAreaAplicarTodos = new Rectangle(cartao.Width - E(16) - larguraBotao, E(12), larguraBotao, E(28));
            LANLENOR.Class.Estilo4X.Escrever(g, aplicar, mEstilo.FonteTexto, LANLENOR.Class.Tema4X.Acento,
                mAreaAplicarTodos.Left, mAreaAplicarTodos.Top, larguraBotao + E(2), mAreaAplicarTodos.Height);
            Rectangle cabecalho = new Rectangle(E(16), E(16 + 28 + 8), cartao.Width - E(32), E(ALTURA_TITULOS));
            using (SolidBrush fundo = new SolidBrush(LANLENOR.Class.Estilo4X.FundoGrupo))
                g.FillRectangle(fundo, cabecalho);
            using (Pen linha = new Pen(LANLENOR.Class.Tema4X.Borda))
                g.DrawLine(linha, cabecalho.Left, cabecalho.Bottom - 1, cabecalho.Right, cabecalho.Bottom - 1);
            int largura = cabecalho.Width;
            LANLENOR.Class.Estilo4X.Escrever(g, T("colSonda"), mEstilo.FonteNegrito, LANLENOR.Class.Tema4X.Texto2,
                cabecalho.Left + E(12), cabecalho.Top, ColunaRegra(largura) - E(16), cabecalho.Height);
            LANLENOR.Class.Estilo4X.Escrever(g, T("colRegra"), mEstilo.FonteNegrito, LANLENOR.Class.Tema4X.Texto2,
                cabecalho.Left + ColunaRegra(largura), cabecalho.Top, ColunaVazio(largura) - ColunaRegra(largura), cabecalho.Height);
            LANLENOR.Class.Estilo4X.Escrever(g, T("colVazio"), mEstilo.FonteNegrito, LANLENOR.Class.Tema4X.Texto2,
                cabecalho.Left + ColunaVazio(largura), cabecalho.Top, ColunaEliminar(largura) - ColunaVazio(largura), cabecalho.Height);
            LANLENOR.Class.Estilo4X.Escrever(g, T("colEliminar"), mEstilo.FonteNegrito, LANLENOR.Class.Tema4X.Texto2,
                cabecalho.Left + ColunaEliminar(largura), cabecalho.Top, largura - ColunaEliminar(largura), cabecalho.Height);
            // The note is placed relative to the list's bottom edge, inside the 44 px that Dispor
            // reserves below the list.
            Rectangle nota = new Rectangle(E(16), mListaSondas.Bottom + E(8), cartao.Width - E(32), E(32));
            TextRenderer.DrawText(g, T("vaziosNota"), mEstilo.FontePequena, nota,
                LANLENOR.Class.Tema4X.Texto3, TextFormatFlags.NoPrefix | TextFormatFlags.WordBreak);
        }

        void DesenharSondas(object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            int largura = mListaSondas.ClientSize.Width;
            for (int i = 0; i < mSondas.Count; i++)
            {
                SondaDaJanela sonda = mSondas[i];
                int y = i * E(ALTURA_LINHA) + mListaSondas.AutoScrollPosition.Y;
                Rectangle linha = new Rectangle(0, y, largura, E(ALTURA_LINHA));
                // Odd rows get a tinted background, giving alternating stripes.
                if ((i % 2) == 1)
                    using (SolidBrush fundo = new SolidBrush(LANLENOR.Class.Estilo4X.FundoRodape))
                        g.FillRectangle(fundo, linha);
                using (Pen separador = new Pen(LANLENOR.Class.Tema4X.Separador))
                    g.DrawLine(separador, 0, linha.Bottom - 1, largura, linha.Bottom - 1);

                int meio = linha.Top + linha.Height / 2;
                LANLENOR.Class.Estilo4X.Ponto(g, E(18), meio, E(10), sonda.Cor);
                LANLENOR.Class.Estilo4X.Escrever(g, sonda.Nome, mEstilo.FonteNegrito, LANLENOR.Class.Tema4X.Texto,
                    E(30), linha.Top, ColunaRegra(largura) - E(36), linha.Height);

                string geral = T("geral");
                string propria = T("propria");
                int larguraGeral = LANLENOR.Class.Estilo4X.Medir(g, geral, mEstilo.FonteTexto).Width + E(20);
                int larguraPropria = LANLENOR.Class.Estilo4X.Medir(g, propria, mEstilo.FonteTexto).Width + E(20);
                int origemRegra = ColunaRegra(largura);
                // Each segment is its measured text plus 20 scaled px wide, placed side by side at
                // the start of the rule column. The rectangles are stored on the row for the mouse
                // handlers.
                sonda.AreaGeral = new Rectangle(origemRegra, meio - E(12), larguraGeral, E(24));
                sonda.AreaPropria = new Rectangle(origemRegra + larguraGeral, meio - E(12), larguraPropria, E(24));

                Segmento(g, sonda.AreaGeral, geral, !sonda.UsaPropria);
                Segmento(g, sonda.AreaPropria, propria, sonda.UsaPropria);
                using (Pen borda = new Pen(LANLENOR.Class.Tema4X.BordaCampo))
                {
                    // A single outline surrounds both segments, and a vertical line at the second
                    // segment's left edge divides them.
                    g.DrawRectangle(borda, sonda.AreaGeral.Left, sonda.AreaGeral.Top,
                        larguraGeral + larguraPropria - 1, E(24) - 1);
                    g.DrawLine(borda, sonda.AreaPropria.Left, sonda.AreaPropria.Top,
                        sonda.AreaPropria.Left, sonda.AreaPropria.Bottom - 1);
                }

                int caixa = E(18);
                sonda.AreaEliminar = new Rectangle(ColunaEliminar(largura), meio - caixa / 2, caixa, caixa);
                // The checkbox shows as checked when either the row itself or "eliminate all" is
                // set.
                mEstilo.Caixa(g, new Rectangle(sonda.AreaEliminar.Left, sonda.AreaEliminar.Top, caixa - 1, caixa - 1),
                    sonda.Eliminar || mEliminarTodos);
            }
        }

        void Segmento(Graphics g, Rectangle area, string texto, bool escolhido)
        {
            if (escolhido)
                using (SolidBrush ativo = new SolidBrush(LANLENOR.Class.Estilo4X.AcentoClaro))
                    g.FillRectangle(ativo, area);
            TextRenderer.DrawText(g, texto, escolhido ? mEstilo.FonteNegrito : mEstilo.FonteTexto, area,
                escolhido ? LANLENOR.Class.Tema4X.Acento : LANLENOR.Class.Tema4X.Texto2,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine |
                TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
        }

        void DesenharRodape(object sender, PaintEventArgs e)
        {
            Control rodape = (Control)sender;
            LANLENOR.Class.Estilo4X.DesenharLinhaDeCima(e.Graphics, rodape.Width);
            // Picks the singular text for exactly one row; otherwise the count is passed as a
            // format argument to the plural text.
            string quantidade = mSondas.Count == 1
                ? T("sondasAbertosUm")
                : T("sondasAbertosVarios", mSondas.Count);
            LANLENOR.Class.Estilo4X.Escrever(e.Graphics, quantidade, mEstilo.FonteTexto,
                LANLENOR.Class.Tema4X.Texto, E(MARGEM), 0, mCancelar.Left - E(28), rodape.Height);
        }

        void AoClicarGeral(object sender, MouseEventArgs e)
        {
            // Only a left click inside the recorded toggle row flips "eliminate all".
            // AtualizarCampos then disables or restores every row box.
            if (e.Button != MouseButtons.Left || !mAreaEliminarTodos.Contains(e.Location))
                return;
            mEliminarTodos = !mEliminarTodos;
            AtualizarCampos();
        }

        void AoClicarCartaoSondas(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left || !mAreaAplicarTodos.Contains(e.Location))
                return;
            AplicarGeralATodos();
        }

        /// <summary>
        /// Saves any valid own value that was typed before switching every row to the general rule
        /// and clearing its eliminate flag, so those typed values stay in LimiteSegundos if the row
        /// is switched back.
        /// </summary>
        public void AplicarGeralATodos()
        {
            foreach (SondaDaJanela sonda in mSondas)
            {
                LerCampoDaSonda(sonda);
                sonda.UsaPropria = false;
                sonda.Eliminar = false;
            }
            AtualizarCampos();
        }

        void AoMoverSondas(object sender, MouseEventArgs e)
        {
            // The hand cursor appears over any row's general segment, own segment or checkbox.
            bool area = mSondas.Any(s => s.AreaGeral.Contains(e.Location) || s.AreaPropria.Contains(e.Location) || s.AreaEliminar.Contains(e.Location));
            mListaSondas.Cursor = area ? Cursors.Hand : Cursors.Default;
        }

        void AoClicarSondas(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
                return;
            // The first row whose area contains the point handles the click and the method
            // returns. Clicks outside every area fall through without changes.
            foreach (SondaDaJanela sonda in mSondas)
            {
                if (sonda.AreaGeral.Contains(e.Location))
                {
                    // The typed own value is captured first, because after switching, the box will
                    // show the general value instead.
                    LerCampoDaSonda(sonda);
                    sonda.UsaPropria = false;
                }
                else if (sonda.AreaPropria.Contains(e.Location))
                {
                    sonda.UsaPropria = true;
                    // Switching to the own rule reloads the stored LimiteSegundos into the box,
                    // replacing the general value it was mirroring.
                    sonda.Campo.Text = MinutosSegundos(sonda.LimiteSegundos);
                }
                else if (sonda.AreaEliminar.Contains(e.Location) && !mEliminarTodos)
                {
                    LerCampoDaSonda(sonda);
                    sonda.Eliminar = !sonda.Eliminar;
                }
                else
                {
                    continue;
                }
                AtualizarCampos();
                // Focus and selection go to the box only when it is editable after the change,
                // ready for typing.
                if (sonda.Campo.Enabled)
                {
                    sonda.Campo.Focus();
                    sonda.Campo.SelectAll();
                }
                return;
            }
        }

        void LerCampoDaSonda(SondaDaJanela sonda)
        {
            int segundos;
            // The value is committed only from an editable own-rule box whose text parses; invalid
            // text leaves LimiteSegundos as it was.
            if (sonda.UsaPropria && sonda.Campo.Enabled &&
                graficoSonda.LerMinutosSegundos4X(sonda.Campo.Text, out segundos))
                sonda.LimiteSegundos = segundos;
        }

        bool LerGeral(out int segundos)
        {
            segundos = 0;
            // NumberStyles.None rejects signs, decimals and group separators. Blank seconds count
            // as 0, minutes may go up to 9999 and seconds up to 59. For example, "2" and "5" give
            // 125; "0" and "0" give 0, which is rejected.
            if (!int.TryParse(mMinutos.Text.Trim(), NumberStyles.None, CultureInfo.InvariantCulture, out int min) ||
                !int.TryParse(mSegundos.Text.Trim().Length == 0 ? "0" : mSegundos.Text.Trim(), NumberStyles.None, CultureInfo.InvariantCulture, out int seg) ||
                min > 9999 || seg > 59)
                return false;
            segundos = (min * 60) + seg;
            return segundos > 0;
        }

        void AoSalvar(object sender, EventArgs e)
        {
            Salvar();
        }

        /// <summary>
        /// Validates the general fields and every editable own-rule box, coloring invalid ones in
        /// the error color. Valid own values are written to their rows even when another field
        /// fails. Only when everything is valid does it set the results and close with OK.
        /// </summary>
        public bool Salvar()
        {
            bool ok = LerGeral(out int geral);
            mMinutos.ForeColor = ok ? LANLENOR.Class.Tema4X.Texto : LANLENOR.Class.Estilo4X.Erro;
            mSegundos.ForeColor = mMinutos.ForeColor;
            foreach (SondaDaJanela sonda in mSondas)
            {
                if (!sonda.UsaPropria || sonda.Eliminar || mEliminarTodos)
                    continue;
                bool valida = graficoSonda.LerMinutosSegundos4X(sonda.Campo.Text, out int segundos);
                sonda.Campo.ForeColor = valida ? LANLENOR.Class.Tema4X.Texto : LANLENOR.Class.Estilo4X.Erro;
                if (valida)
                    sonda.LimiteSegundos = segundos;
                // Using &= instead of stopping early means every row is checked, so all invalid
                // boxes get colored in a single pass.
                ok &= valida;
            }
            // On success the message is cleared, and the card repaint shows the explanatory text
            // again.
            mAviso = ok ? null : T("tempoInvalido");
            mCartaoGeral.Invalidate();
            if (!ok)
                return false;
            LimiteGeralSegundos = geral;
            DialogResult = DialogResult.OK;
            Close();
            return true;
        }

        /// <summary>
        /// State for one row: the input values passed in and returned, its text box, and the hit
        /// rectangles that DesenharSondas fills while painting.
        /// </summary>
        internal sealed class SondaDaJanela
        {
            public string IdSonda;
            public string Nome;
            public Color Cor;
            public bool UsaPropria;
            public int LimiteSegundos;
            public bool Eliminar;
            public TextBox Campo;
            public Rectangle AreaGeral;
            public Rectangle AreaPropria;
            public Rectangle AreaEliminar;
        }
    }
}
