/*
 * Draws the reader configuration form's header card, its warning strip and its restyled command
 * toolbar, reading every displayed value from the form's text boxes and labels. The Criar methods
 * build the card, the strip and their icons, and they must run before LigarCabecalho4X, which
 * hooks text-change events and then syncs the initial state. The header painter first draws the
 * metrics right to left and uses the returned left edge as the limit for the identification block.
 * ReestilizarBarra4X replaces the toolbar icons, reorders the items, adds separators and status
 * labels, and drives the progress bar and its "loaded" indicator from a shared timer.
 */
using Peca3D;
using LANLENOR.Class;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Reflection;
using System.Windows.Forms;

namespace LANLENOR
{
    // Versão 4X do formulário Configuração de Reader.
    //
    // Esta parte desenha o cabeçalho num cartão, a faixa de aviso e aplica
    // ícones finos e o visual do tema à barra de comandos.
    public partial class frmConfiguracaoReader
    {
        /// <summary>
        /// Uses the same single-line, no-padding flags as EscreverTexto4X, so a measured width
        /// matches what is drawn. A null text is measured as an empty string, and Size.Empty places
        /// no width constraint on the result.
        /// </summary>
        private static Size MedirTexto4X(Graphics g, string texto, Font fonte)
        {
            return TextRenderer.MeasureText(g, texto ?? string.Empty, fonte, Size.Empty,
                TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter
                | TextFormatFlags.NoPadding);
        }

        private static int EscreverTexto4X(Graphics g, string texto, Font fonte, Color cor,
                                           int x, int y, int largura, int altura)
        {
            // Returns 0 when there is no room or nothing to write, so callers can add the result
            // to an x position without checking.
            if (largura <= 0 || string.IsNullOrEmpty(texto)) return 0;
            // The rectangle takes the natural text width, clamped to the available width. For
            // example, text 120 px wide in 80 px gets an 80 px box with an ellipsis, and the
            // method returns 80.
            int nat = Math.Min(MedirTexto4X(g, texto, fonte).Width, largura);
            TextRenderer.DrawText(g, texto, fonte, new Rectangle(x, y, nat, altura), cor,
                TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine
                | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
            return nat;
        }

        /// <summary>Escreve um texto numa pílula arredondada e devolve a largura usada.</summary>
        private int DesenharContagem4X(Graphics g, string texto, int x, int centroY,
                                       Color fundo, Color cor)
        {
            // The pill is E4X(14) wider than the bold code text. Its corner radius is half its
            // height, so both ends come out fully round.
            Size dim = MedirTexto4X(g, texto, mFonteCodigoNegrito4X);
            int altura = E4X(18);
            Rectangle area = new Rectangle(x, centroY - altura / 2, dim.Width + E4X(14), altura);
            PreencherArredondado4X(g, area, altura / 2, fundo);
            TextRenderer.DrawText(g, texto, mFonteCodigoNegrito4X, area, cor,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine
                | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
            return area.Width;
        }

        private static void PreencherArredondado4X(Graphics g, Rectangle area, int raio, Color cor)
        {
            // Saving and restoring the state keeps AntiAlias from leaking into the caller's later
            // drawing.
            GraphicsState estado = g.Save();
            g.SmoothingMode = SmoothingMode.AntiAlias;
            using (GraphicsPath caminho = CaminhoArredondado4X(area, raio))
            using (SolidBrush pincel = new SolidBrush(cor))
            {
                g.FillPath(pincel, caminho);
            }
            g.Restore(estado);
        }

        private static GraphicsPath CaminhoArredondado4X(Rectangle area, int raio)
        {
            // The diameter is clamped to the shorter side and to at least 2. A radius of 9 on a
            // 60×18 area gives diameter 18, which makes a full pill. A radius of 0 still gives
            // diameter 2.
            int diametro = Math.Max(2, Math.Min(raio * 2, Math.Min(area.Width, area.Height)));
            GraphicsPath caminho = new GraphicsPath();
            // Adds the four corner arcs clockwise from the top-left, starting at 180°. CloseFigure
            // then adds the straight edges between them.
            caminho.AddArc(area.Left, area.Top, diametro, diametro, 180, 90);
            caminho.AddArc(area.Right - diametro, area.Top, diametro, diametro, 270, 90);
            caminho.AddArc(area.Right - diametro, area.Bottom - diametro, diametro, diametro, 0, 90);
            caminho.AddArc(area.Left, area.Bottom - diametro, diametro, diametro, 90, 90);
            caminho.CloseFigure();
            return caminho;
        }

        /// <summary>
        /// Desenha uma seta de traços no sentido pedido, centrada na área.
        /// </summary>
        private void DesenharSeta4X(Graphics g, Rectangle area, Seta4X sentido, Color cor)
        {
            GraphicsState estado = g.Save();
            g.SmoothingMode = SmoothingMode.AntiAlias;

            float cx = area.Left + area.Width / 2f;
            float cy = area.Top + area.Height / 2f;
            // The half-height of the chevron is E4X(3) plus half a pixel.
            float semiEspessura = E4X(3) + 0.5f;
            float espessura = semiEspessura / 1f;

            PointF[] traco;
            // Each case builds a three-point chevron whose tip points in the requested direction.
            // The default case handles Baixo and any other value.
            switch (sentido)
            {
                case Seta4X.Direita:
                    traco = new[]
                    {
                        new PointF(cx - espessura / 2, cy - semiEspessura),
                        new PointF(cx + espessura / 2, cy),
                        new PointF(cx - espessura / 2, cy + semiEspessura)
                    };
                    break;

                case Seta4X.Esquerda:
                    traco = new[]
                    {
                        new PointF(cx + espessura / 2, cy - semiEspessura),
                        new PointF(cx - espessura / 2, cy),
                        new PointF(cx + espessura / 2, cy + semiEspessura)
                    };
                    break;

                default: // Baixo
                    traco = new[]
                    {
                        new PointF(cx - semiEspessura, cy - espessura / 2),
                        new PointF(cx, cy + espessura / 2),
                        new PointF(cx + semiEspessura, cy - espessura / 2)
                    };
                    break;
            }

            // The pen width is never below 1.4. Round caps and joins keep the chevron ends soft.
            using (Pen pluma = new Pen(cor, Math.Max(1.4f, 1.5f * mEscala4X)))
            {
                pluma.StartCap = LineCap.Round;
                pluma.EndCap = LineCap.Round;
                pluma.LineJoin = LineJoin.Round;
                g.DrawLines(pluma, traco);
            }

            g.Restore(estado);
        }

        private static void AtivarBufferDuplo4X(Control controle)
        {
            // A propriedade DoubleBuffered não é pública.
            try
            {
                // DoubleBuffered is protected on Control, so it is reached through non-public
                // instance reflection. A missing property is skipped, and any failure is logged
                // rather than thrown.
                PropertyInfo propriedade = typeof(Control).GetProperty("DoubleBuffered",
                    BindingFlags.NonPublic | BindingFlags.Instance);
                if (propriedade != null) propriedade.SetValue(controle, true, null);
            }
            catch (Exception ex) { ErroHelper.Registrar(ex, "frmConfiguracaoReader.AtivarBufferDuplo4X"); }
        }

        #region O cabeçalho

        private void CriarCabecalho4X()
        {
            // The icons are built before the card exists, because DesenharCabecalhoReader4X draws
            // mIconeDispositivo4X on every paint.
            mIconeDispositivo4X = Icone4X("dispositivo", 20, LANLENOR.Class.Tema4X.Acento, V4X_ACENTO_CLARO);
            mIconeAlerta4X = Icone4X("alerta-triangulo", 16, Color.FromArgb(180, 83, 9), LANLENOR.Class.Tema4X.Fundo);

            mCartaoCabecalho4X = NovoCartao4X("pnlCabecalhoReader4X", DockStyle.Top);
            // The card draws everything itself in DesenharCabecalhoReader4X. Its height is fixed
            // from V4X_ALTURA_CABECALHO.
            mCartaoCabecalho4X.Height = E4X(V4X_ALTURA_CABECALHO);
            mCartaoCabecalho4X.Paint += DesenharCabecalhoReader4X;
        }

        private void CriarFaixaAviso4X()
        {
            // The strip starts hidden with zero height. AjustarFaixaAviso4X only shows it and
            // sizes it once lblAviso holds non-blank text.
            mFaixaAviso4X = NovoPainel4X("pnlAviso4X", V4X_FUNDO_AREA, DockStyle.Top);
            mFaixaAviso4X.Height = 0;
            mFaixaAviso4X.Visible = false;
            mFaixaAviso4X.Paint += DesenharAviso4X;
        }

        /// <summary>Liga os eventos do cabeçalho, do menu de cópia e da faixa de aviso.</summary>
        private void LigarCabecalho4X()
        {
            // The tooltip is created before AoMudarAviso4X runs at the end of this method, so
            // AjustarFaixaAviso4X can set the warning's full text on the strip.
            mDica4X = Guardar4X(new ToolTip());

            // Every field shown in the header only needs a repaint when it changes. txtApelido
            // also gets a second handler below, which updates the window title.
            foreach (TextBox txtCampo in new[] { txtApelido, txtDeviceId, txtFirmware, txtPerfil,
                                                 txtRssi, txtSnr, txtVistoHa, txtPacotes, txtPorta })
            {
                txtCampo.TextChanged += AoMudarCabecalho4X;
            }
            txtApelido.TextChanged += AoMudarApelido4X;
            txtOrigem.TextChanged += AoMudarOrigem4X;
            LigarAvisos4X();
            lblAviso.TextChanged += AoMudarAviso4X;
            // Resizing the strip changes how many lines the warning wraps to, so its height is
            // recalculated.
            mFaixaAviso4X.Resize += AoRedimensionarAviso4X;

            mMenuCopiar4X = Guardar4X(new ContextMenuStrip());
            mMenuCopiar4X.Opening += AoAbrirMenuCopiar4X;
            // The copy menu is attached to the card. Its items are rebuilt each time it opens.
            mCartaoCabecalho4X.ContextMenuStrip = mMenuCopiar4X;

            Guardar4X(new MenuLista4X(mMenuCopiar4X, mEscala4X) { IconePadrao = "copiar" });

            LigarVinculo4X();
            // These handlers only react to later changes, so they are called once here to apply
            // the current origin and warning text.
            AoMudarOrigem4X(this, EventArgs.Empty);
            AoMudarAviso4X(this, EventArgs.Empty);
        }

        private void AtualizarTextosCabecalho4X()
        {
            // Repaints both surfaces because they read their texts directly from the controls
            // during Paint.
            AtualizarTextosVinculo4X();
            mCartaoCabecalho4X.Invalidate();
            mFaixaAviso4X.Invalidate();
        }

        private void AoMudarCabecalho4X(object sender, EventArgs e)
        {
            mCartaoCabecalho4X.Invalidate();
        }

        private void AoMudarApelido4X(object sender, EventArgs e)
        {
            ExecutarAcabamento4X(AtualizarTituloJanela4X, "AoMudarApelido4X");
        }

        private void AoMudarOrigem4X(object sender, EventArgs e)
        {
            // The origin counts as simulated only when the text is non-empty and equals exactly
            // what TextoOrigem(true) returns.
            mOrigemSimulada4X = txtOrigem.Text.Length > 0 && txtOrigem.Text == TextoOrigem(true);
            mCartaoCabecalho4X.Invalidate();
            ExecutarAcabamento4X(AtualizarAvisoSimulada4X, "AtualizarAvisoSimulada4X");
        }

        #endregion

        #region Copiar texto do cabeçalho

        private void AoAbrirMenuCopiar4X(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The list is cleared first so values that changed or became empty since the last
            // opening do not linger.
            mMenuCopiar4X.Items.Clear();

            AcrescentarCopia4X(lblDeviceId, txtDeviceId);
            AcrescentarCopia4X(lblApelido, txtApelido);
            AcrescentarCopia4X(lblFirmware, txtFirmware);
            AcrescentarCopia4X(lblPerfil, txtPerfil);
            AcrescentarCopia4X(lblOrigem, txtOrigem);
            AcrescentarCopia4X(lblRssi, txtRssi);
            AcrescentarCopia4X(lblSnr, txtSnr);
            AcrescentarCopia4X(lblPacotes, txtPacotes);
            AcrescentarCopia4X(lblPorta, txtPorta);
            AcrescentarCopiasVinculo4X();

            // Cancelling stops an empty menu from popping up when every field is blank.
            e.Cancel = mMenuCopiar4X.Items.Count == 0;
        }

        private void AcrescentarCopia4X(Label rotulo, TextBox campo)
        {
            // Blank fields get no item. The trimmed value is captured by the click lambda, so a
            // click copies the value as it was when the menu opened.
            string valor = campo.Text.Trim();
            if (valor.Length == 0) return;

            // The caption comes from the "copiar" format text, filled with the label text and the
            // value, using the current culture.
            string itemTexto = string.Format(System.Globalization.CultureInfo.CurrentCulture,
                Texto4X("copiar"), rotulo.Text, valor);

            mMenuCopiar4X.Items.Add(itemTexto, null, (s, a) => CopiarTexto4X(valor));
        }

        private static void CopiarTexto4X(string texto)
        {
            // Clipboard errors are logged and swallowed, so a failed copy does not interrupt the
            // menu.
            try { Clipboard.SetText(texto); }
            catch (Exception ex) { ErroHelper.Registrar(ex, "frmConfiguracaoReader.CopiarTexto4X"); }
        }

        #endregion

        #region Desenho do cabeçalho

        private void DesenharCabecalhoReader4X(object sender, PaintEventArgs e)
        {
            // Any paint exception is logged instead of propagating out of the Paint event.
            try
            {
                // As medidas ocupam a direita; a identificação usa o espaço que sobra à esquerda.
                int limite = DesenharMedidas4X(e.Graphics);

                // A gap of E4X(16) separates the identification block from the metrics.
                DesenharIdentificacao4X(e.Graphics, limite - E4X(16));
            }
            catch (Exception ex) { ErroHelper.Registrar(ex, "frmConfiguracaoReader.DesenharCabecalhoReader4X"); }
        }

        private void DesenharIdentificacao4X(Graphics g, int limite)
        {
            int altura = mCartaoCabecalho4X.Height;
            int diametro = E4X(38);

            // The icon tile is vertically centred on the card. The device icon is centred inside
            // the tile using its own pixel size.
            Rectangle iconeArea = new Rectangle(E4X(14), (altura - diametro) / 2,
                diametro, diametro);
            PreencherArredondado4X(g, iconeArea, E4X(7), V4X_ACENTO_CLARO);
            g.DrawImage(mIconeDispositivo4X,
                iconeArea.Left + (diametro - mIconeDispositivo4X.Width) / 2,
                iconeArea.Top + (diametro - mIconeDispositivo4X.Height) / 2,
                mIconeDispositivo4X.Width, mIconeDispositivo4X.Height);

            int x = iconeArea.Right + E4X(12);

            string apelido = txtApelido.Text.Trim();
            // When the trimmed nickname is empty, the title falls back to the untrimmed device ID.
            string titulo = apelido.Length > 0 ? apelido : txtDeviceId.Text;

            int centroY = altura / 2;
            // The title sits above the centre line and the identification line below it. Both are
            // clipped to the limit returned by the metrics block.
            int usado = EscreverTexto4X(g, titulo, mFonteTitulo4X, LANLENOR.Class.Tema4X.Texto,
                x, centroY - E4X(21), limite - x, E4X(20));

            string identificacao = txtDeviceId.Text;
            // The firmware part reuses lblFirmware's text, lowercased, as its caption. Firmware
            // and profile are each appended only when not blank, joined with " · ".
            if (txtFirmware.Text.Trim().Length > 0)
                identificacao += " · " + lblFirmware.Text.ToLower(System.Globalization.CultureInfo.CurrentUICulture) + " " + txtFirmware.Text;
            if (txtPerfil.Text.Trim().Length > 0)
                identificacao += " · " + txtPerfil.Text;

            int larguraDesenho = EscreverTexto4X(g, identificacao, mFontePequena4X, LANLENOR.Class.Tema4X.Texto2,
                x, centroY + E4X(1), limite - x, E4X(18));

            // usarAte tracks the right end of the title line, extended by the simulated-data seal
            // and its E4X(10) gap only when the seal reports a non-zero width.
            int usarAte = x + usado;
            if (mOrigemSimulada4X)
            {
                int larguraSelo = DesenharSeloNaLinhaDoNome4X(g, usarAte + E4X(10), centroY, limite);
                usarAte += larguraSelo > 0 ? E4X(10) + larguraSelo : 0;
            }

            // The link section starts after whichever line reaches further right: the title line,
            // including any seal, or the identification line.
            DesenharVinculo4X(g, Math.Max(usarAte, x + larguraDesenho), limite);
        }

        /// <summary>
        /// Desenha o selo de dados simulados; não desenha nada se ele não couber até o limite.
        /// </summary>
        private void DesenharSeloSimulado4X(Graphics g, int x, int limite, int altura)
        {
            string rotulo = Texto4X("dadosSimulados");
            // E4X(32) leaves room for the dot and padding around the label. If the result would
            // pass the limit, the seal is dropped entirely rather than clipped.
            int largura = MedirTexto4X(g, rotulo, mFonteNegrito4X).Width + E4X(32);
            if (x + largura > limite) return;

            int pilula = E4X(24);
            Rectangle area = new Rectangle(x, (altura - pilula) / 2, largura, pilula);
            PreencherArredondado4X(g, area, pilula / 2, Color.FromArgb(255, 241, 204));
            // The dot is centred at E4X(13) from the pill's left edge, and the label starts at
            // E4X(21), just past it.
            DesenharPonto4X(g, area.Left + E4X(13), area.Top + pilula / 2, E4X(7), V4X_TEXTO_AVISO);
            TextRenderer.DrawText(g, rotulo, mFonteNegrito4X,
                new Rectangle(area.Left + E4X(21), area.Top, area.Width - E4X(21), area.Height),
                V4X_TEXTO_AVISO,
                TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter
                | TextFormatFlags.NoPadding);
        }

        private static void DesenharPonto4X(Graphics g, int cx, int cy, int diametro, Color cor)
        {
            // A square with a radius of half its side makes the rounded fill a circle.
            PreencherArredondado4X(g, new Rectangle(cx - diametro / 2, cy - diametro / 2, diametro, diametro),
                diametro / 2, cor);
        }

        /// <summary>Desenha as medidas alinhadas à direita e devolve o X onde o bloco começa.</summary>
        private int DesenharMedidas4X(Graphics g)
        {
            // Metrics are laid out from the right edge leftward. Each call returns the next right
            // edge, so gateway ends up rightmost and signal leftmost. The final return value is
            // the left boundary of the whole block.
            int direita = mCartaoCabecalho4X.Width - E4X(16);

            direita = DesenharMedida4X(g, Texto4X("gateway"), txtPorta.Text, string.Empty, direita, false);
            direita = DesenharMedida4X(g, Texto4X("pacotes"), txtPacotes.Text, string.Empty, direita, false);
            direita = DesenharMedida4X(g, lblVistoHa.Text, txtVistoHa.Text, string.Empty, direita, false);
            direita = DesenharMedida4X(g, "SNR", txtSnr.Text, "dB", direita, false);
            return DesenharMedida4X(g, Texto4X("sinal"), txtRssi.Text, "dBm", direita, true);
        }

        private int DesenharMedida4X(Graphics g, string rotulo, string valor, string unidade, int direita, bool barras)
        {
            // A blank value shows "–" and hides its unit. For example, an empty SNR draws "–"
            // without "dB".
            string texto = valor.Trim().Length > 0 ? valor.Trim() : "–";
            bool temUnidade = unidade.Length > 0 && texto != "–";

            // Com as barras de sinal, o valor é escrito depois delas.
            int reserva = barras ? E4X(24) : 0;

            // The column width is the larger of value plus unit plus bar reserve, and of the
            // label, but never below E4X(46).
            int largura = Math.Max(Math.Max(MedirTexto4X(g, texto, mFonteCodigoNegrito4X).Width
                    + (temUnidade ? MedirTexto4X(g, unidade, mFonteTexto4X).Width + E4X(5) : 0) + reserva,
                MedirTexto4X(g, rotulo, mFontePequena4X).Width), E4X(46));

            // The column is right-aligned: it ends at direita and starts the computed width before
            // it.
            int x = direita - largura;
            int centroY = mCartaoCabecalho4X.Height / 2;

            EscreverTexto4X(g, rotulo, mFontePequena4X, LANLENOR.Class.Tema4X.Texto3, x, centroY - E4X(20), largura, E4X(18));

            int ancoraX = x;
            if (barras)
            {
                DesenharBarrasSinal4X(g, x, centroY + E4X(15));
                ancoraX += reserva;
            }

            // The unit is placed right after the value's actual drawn width, not its measured
            // width, so it still follows the value when the value is clipped.
            int larguraValor = EscreverTexto4X(g, texto, mFonteCodigoNegrito4X, LANLENOR.Class.Tema4X.Texto, ancoraX, centroY,
                direita - ancoraX, E4X(19));

            if (temUnidade)
                EscreverTexto4X(g, unidade, mFonteTexto4X, LANLENOR.Class.Tema4X.Texto3, ancoraX + larguraValor + E4X(5),
                    centroY, direita - ancoraX - larguraValor, E4X(19));

            // The separator sits E4X(14) left of the column, and the next column ends another
            // E4X(14) beyond it.
            int proximaDireita = x - E4X(14);

            // Separador fino entre as medidas.
            using (Pen pluma = new Pen(LANLENOR.Class.Tema4X.Separador))
            {
                g.DrawLine(pluma, proximaDireita, E4X(12), proximaDireita, mCartaoCabecalho4X.Height - E4X(12));
            }
            return proximaDireita - E4X(14);
        }

        private void DesenharBarrasSinal4X(Graphics g, int x, int baseY)
        {
            double rssi;
            // A decimal comma is turned into a point before invariant parsing. For example,
            // "-45,5" becomes -45.5 and gives 4 bars, "-72" gives 2, "-90" gives 1, and unparsable
            // text gives 0.
            int barras = !double.TryParse(txtRssi.Text.Replace(',', '.'),
                System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture,
                out rssi)
                ? 0
                : rssi >= -50 ? 4 : rssi >= -65 ? 3 : rssi >= -80 ? 2 : 1;

            // Three or four bars use the OK colour, two use amber, and one or zero use the error
            // colour. With zero bars, every bar is drawn in the border colour.
            Color preenchida = barras >= 3 ? V4X_OK : barras == 2 ? Color.FromArgb(217, 154, 0) : V4X_ERRO;

            for (int n = 0; n < 4; n++)
            {
                // Bars grow by E4X(3) steps from E4X(4) and stand side by side on a shared
                // baseline, E4X(5) apart.
                int altura = E4X(4 + n * 3);
                using (SolidBrush pincel = new SolidBrush(n < barras ? preenchida : LANLENOR.Class.Tema4X.Borda))
                {
                    g.FillRectangle(pincel, x + n * E4X(5), baseY - altura, E4X(3), altura);
                }
            }
        }

        #endregion

        #region A faixa de aviso

        private void AoMudarAviso4X(object sender, EventArgs e)
        {
            ExecutarAcabamento4X(AjustarFaixaAviso4X, "AjustarFaixaAviso4X");
        }

        private void AoRedimensionarAviso4X(object sender, EventArgs e)
        {
            ExecutarAcabamento4X(AjustarFaixaAviso4X, "AjustarFaixaAviso4X");
        }

        /// <summary>Ajusta a altura da faixa conforme o texto do aviso, reservando espaço para o botão fechar.</summary>
        private void AjustarFaixaAviso4X()
        {
            string aviso = lblAviso.Text.Trim();
            bool mostrar = aviso.Length > 0;

            if (mostrar)
            {
                // The wrap width mirrors the paint layout: root width less padding, E4X(40) of
                // icon margin and the close button's reserve. It is at least E4X(100).
                int larguraTexto = Math.Max(E4X(100), mRaiz4X.ClientSize.Width - mRaiz4X.Padding.Horizontal
                    - E4X(40) - mFecharAviso4X.ReservaDireita);
                int alturaLinha = TextRenderer.MeasureText("Ag", mFonteTexto4X).Height;
                int altura = TextRenderer.MeasureText(aviso, mFonteTexto4X,
                        new Size(larguraTexto, 0), TextFormatFlags.NoPrefix | TextFormatFlags.WordBreak).Height;

                // The height is capped at three lines. The top E4X(8) matches the gap that
                // DesenharAviso4X leaves above the box, and longer text is cut with an ellipsis
                // while the tooltip holds the full message.
                int alturaFaixa = E4X(8)
                    + Math.Min(altura, alturaLinha * 3)
                    + E4X(12);

                if (mFaixaAviso4X.Height != alturaFaixa) mFaixaAviso4X.Height = alturaFaixa;
                if (mDica4X != null) mDica4X.SetToolTip(mFaixaAviso4X, aviso);
            }

            // When the text becomes empty, only visibility is switched off and the last height is
            // kept. The property checks avoid needless layout passes.
            if (mFaixaAviso4X.Visible != mostrar) mFaixaAviso4X.Visible = mostrar;
            mFaixaAviso4X.Invalidate();
        }

        private void DesenharAviso4X(object sender, PaintEventArgs e)
        {
            try
            {
                Graphics g = e.Graphics;
                int topo = E4X(8);
                // Subtracting 1 from each side keeps DrawRectangle's border inside the control. A
                // strip of height E4X(8) or less draws nothing.
                Rectangle area = new Rectangle(0, topo, mFaixaAviso4X.Width - 1, mFaixaAviso4X.Height - topo - 1);
                if (area.Height <= 0) return;

                using (SolidBrush pincel = new SolidBrush(V4X_FUNDO_AVISO))
                using (Pen pluma = new Pen(V4X_BORDA_AVISO))
                {
                    g.FillRectangle(pincel, area);
                    g.DrawRectangle(pluma, area);
                }

                g.DrawImage(mIconeAlerta4X, E4X(14), area.Top + E4X(6), mIconeAlerta4X.Width, mIconeAlerta4X.Height);

                // Text starts at E4X(38), after the alert icon at E4X(14). The width leaves room
                // for the close button, which is drawn last so it sits above the text.
                Rectangle areaTexto = new Rectangle(E4X(38), area.Top + E4X(5),
                    mFaixaAviso4X.Width - E4X(40) - mFecharAviso4X.ReservaDireita,
                    area.Height - E4X(8));

                TextRenderer.DrawText(g, lblAviso.Text.Trim(), mFonteTexto4X, areaTexto, V4X_TEXTO_AVISO,
                    TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.WordBreak
                    | TextFormatFlags.NoPadding);

                mFecharAviso4X.Desenhar(g);
            }
            catch (Exception ex) { ErroHelper.Registrar(ex, "frmConfiguracaoReader.DesenharAviso4X"); }
        }
        #endregion

        #region A barra de comandos

        /// <summary>
        /// Refaz a barra de comandos no visual 4X: ícones finos, separadores, barra de progresso
        /// e rótulos de estado.
        /// </summary>
        private void ReestilizarBarra4X()
        {
            // The renderer receives tsbSalvarEnviar, the only button given a fixed white icon
            // colour below.
            toolStrip1.Renderer = new RenderizadorBarraComandos4X(tsbSalvarEnviar);
            toolStrip1.GripStyle = ToolStripGripStyle.Hidden;
            toolStrip1.ShowItemToolTips = true;
            toolStrip1.Padding = new Padding(E4X(8), 0, E4X(8), 0);
            // Icons must be set before OrdenarBotoesBarra4X reorders the items.
            // PrenderBotoesNaBarra4X runs after all separators exist, so the new right-aligned
            // separators are also kept out of overflow.
            ConfigurarBotaoBarra4X(tsbReiniciar, "reiniciar-dispositivo", null);
            ConfigurarBotaoBarra4X(tsbImportarDeReader, "importar-reader", null);
            ConfigurarBotaoBarra4X(tsbImportarDeGateway, "importar-gateway", null);
            ConfigurarBotaoBarra4X(tsbExportarParametros, "exportar-parametros", null);
            ConfigurarBotaoBarra4X(tsbExportarRecebendo, "exportar-recebendo", null);
            ConfigurarBotaoBarra4X(tsbClear, "limpar", null);
            ConfigurarBotaoBarra4X(tsbAtualizar, "atualizar", null);
            ConfigurarBotaoBarra4X(tsbSendUpload, "enviar-upload", null);
            ConfigurarBotaoBarra4X(tsbGuardar, "salvar", null);
            ConfigurarBotaoBarra4X(tsbSalvarEnviar, "salvar-enviar", Color.White);
            ConfigurarBotaoBarra4X(tsbSair, "sair", null);
            OrdenarBotoesBarra4X();

            EstilizarStatusBarra4X();
            PrenderBotoesNaBarra4X();

            // AutoSize is turned off first; otherwise the strip would recompute its own height and
            // undo the fixed E4X(42).
            toolStrip1.AutoSize = false;
            toolStrip1.Height = E4X(42);
        }

        /// <summary>
        /// Configura o visual dos botões da toolbar mantendo o texto original em um tooltip.
        /// </summary>
        private void ConfigurarBotaoBarra4X(ToolStripItem item, string icone, Color? corUnica)
        {
            // Image-only display hides the item text, which still appears as a tooltip because
            // ShowItemToolTips is set on the strip. A null corUnica is passed through to Icone4X
            // unchanged.
            item.DisplayStyle = ToolStripItemDisplayStyle.Image;
            item.Image = Icone4X(icone, 20, corUnica, LANLENOR.Class.Tema4X.Fundo);
            item.ImageScaling = ToolStripItemImageScaling.None;
            item.AutoSize = false;
            item.Size = new Size(E4X(34), E4X(32));
            item.Margin = new Padding(E4X(2), E4X(5), E4X(2), E4X(5));
        }

        /// <summary>
        /// Move o SendUpload para logo depois do Guardar e insere os separadores da barra.
        /// </summary>
        private void OrdenarBotoesBarra4X()
        {
            // The index of tsbGuardar is read after the removal, so the insertion lands right
            // after it whatever the two buttons' original positions were.
            toolStrip1.Items.Remove(tsbSendUpload);
            toolStrip1.Items.Insert(toolStrip1.Items.IndexOf(tsbGuardar) + 1, tsbSendUpload);

            InserirSeparadorDepois4X(tsbSair);
            ToolStripSeparator separadorEnviar = InserirSeparadorDepois4X(tsbSendUpload);
            // The separator after SendUpload follows _permissaoAgregar and is kept in
            // mSeparadorAntesDeEnviar4X, so its visibility can be changed later.
            separadorEnviar.Visible = _permissaoAgregar;
            mSeparadorAntesDeEnviar4X = separadorEnviar;

            ToolStripSeparator antesDoDesfazer = InserirSeparadorDepois4X(tsbClear);
            // The setup buttons are placed relative to the separator that follows tsbClear, so
            // that separator must be inserted first.
            ExecutarAcabamento4X(() => AcrescentarBotoesSetup4X(antesDoDesfazer), "AcrescentarBotoesSetup4X");
            InserirSeparadorDepois4X(tsbImportarDeReader);
        }

        /// <summary>
        /// Impede que os itens alinhados à direita passem para o menu de excesso da barra.
        /// </summary>
        private void PrenderBotoesNaBarra4X()
        {
            foreach (ToolStripItem item in toolStrip1.Items)
            {
                // Only right-aligned items are pinned. Left-aligned ones can still move into the
                // overflow menu.
                if (item.Alignment == ToolStripItemAlignment.Right) item.Overflow = ToolStripItemOverflow.Never;
            }
        }

        private ToolStripSeparator InserirSeparadorDepois4X(ToolStripItem item)
        {
            // Separators are right-aligned with a fixed E4X(13)×E4X(32) size, so they sit among
            // the right-aligned buttons.
            ToolStripSeparator separador = new ToolStripSeparator
            {
                Alignment = ToolStripItemAlignment.Right,
                AutoSize = false,
                Size = new Size(E4X(13), E4X(32))
            };

            // If the item is not in the strip, IndexOf returns -1 and the separator is inserted at
            // position 0.
            toolStrip1.Items.Insert(toolStrip1.Items.IndexOf(item) + 1, separador);
            return separador;
        }

        /// <summary>
        /// Estiliza a barra de progresso, cria os rótulos de carregado e de conexão e liga os
        /// eventos de progresso, total e relógio.
        /// </summary>
        private void EstilizarStatusBarra4X()
        {
            // The OK icon must exist before the two NovoRotuloOk4X calls below, which share this
            // same image.
            mIconeOk4X = Icone4X("status-ok", 16, V4X_OK, LANLENOR.Class.Tema4X.Fundo);

            toolStripProgressBar.AutoSize = false;
            toolStripProgressBar.Size = new Size(E4X(90), E4X(8));
            toolStripProgressBar.Margin = new Padding(E4X(4), 0, E4X(6), 0);

            // A cor da barra de progresso do Windows é definida por mensagens próprias,
            // reenviadas sempre que o handle é criado.
            ProgressBar barra = toolStripProgressBar.ProgressBar;
            if (barra != null)
            {
                // The colours are also applied immediately, in case the handle already exists.
                barra.HandleCreated += (s, e) => AplicarCoresProgresso4X(barra);
                toolStripProgressBar.Style = ProgressBarStyle.Continuous;
                AplicarCoresProgresso4X(barra);
            }

            mRotuloCarregado4X = NovoRotuloOk4X("tslCarregado4X");
            mRotuloCarregado4X.Visible = false;
            // The "loaded" label starts hidden right after the percentage label.
            // MostrarProgresso4X swaps between them.
            toolStrip1.Items.Insert(toolStrip1.Items.IndexOf(toolStripLabel) + 1, mRotuloCarregado4X);

            mRotuloConexao4X = NovoRotuloOk4X("tslConexao4X");
            // A plain separator and the connection label are inserted right after the reading-time
            // label, in that order.
            int posicao = toolStrip1.Items.IndexOf(tslTempoLeitura) + 1;
            toolStrip1.Items.Insert(posicao, new ToolStripSeparator());
            toolStrip1.Items.Insert(posicao + 1, mRotuloConexao4X);

            tscModoLeitura.FlatStyle = FlatStyle.Flat;
            tscModoLeitura.ComboBox.BackColor = LANLENOR.Class.Tema4X.Fundo;
            tslTempoLeitura.Margin = new Padding(E4X(8), 1, 0, 2);

            mTempoCarregado4X = Guardar4X(new Timer());
            mTempoCarregado4X.Interval = V4X_ESPERA_CARREGADO_MS;
            mTempoCarregado4X.Tick += AoPassarTempoCarregado4X;
            // The timer stays idle until the progress text reads 100%, and each tick hides the
            // progress display.
            toolStripLabel.TextChanged += AoMudarProgresso4X;

            tslTotalResultado.TextChanged += AoMudarTotal4X;
            timerTela.Tick += AoPassarSegundo4X;
        }

        private ToolStripLabel NovoRotuloOk4X(string nome)
        {
            return new ToolStripLabel()
            {
                Name = nome,
                Image = mIconeOk4X,
                ImageScaling = ToolStripItemImageScaling.None,
                TextImageRelation = TextImageRelation.ImageBeforeText,
                Margin = new Padding(E4X(4), 1, E4X(4), 2)
            };
        }

        #region A barra de progresso

        /// <summary>
        /// Pinta a barra de progresso do Windows nas cores do tema. Só age quando o handle
        /// já foi criado.
        /// </summary>
        private static void AplicarCoresProgresso4X(ProgressBar barra)
        {
            // Reading Handle would create the handle, so the method does nothing until it exists.
            // The HandleCreated hook calls it again once the handle is created.
            if (barra == null || !barra.IsHandleCreated) return;

            // Sem o tema visual, a barra passa a respeitar as cores enviadas pelas mensagens.
            DefinirTemaJanela4X(barra.Handle, string.Empty, string.Empty);

            // The theme accent becomes the bar colour and the separator colour becomes the
            // background, both converted to Win32 colour values.
            EnviarMensagemNumero4X(barra.Handle, V4X_PBM_SETBARCOLOR, IntPtr.Zero,
                (IntPtr)ColorTranslator.ToWin32(LANLENOR.Class.Tema4X.Acento));
            EnviarMensagemNumero4X(barra.Handle, V4X_PBM_SETBKCOLOR, IntPtr.Zero,
                (IntPtr)ColorTranslator.ToWin32(LANLENOR.Class.Tema4X.Separador));
        }
        /// <summary>
        /// Mostra a barra de progresso e, quando ela chega a 100%, agenda a troca pelo
        /// indicador de carregado.
        /// </summary>
        private void AoMudarProgresso4X(object sender, EventArgs e)
        {
            // Stopping first restarts the countdown on every text change, so the "loaded" state
            // appears only after the text has stayed at 100% for the whole interval.
            mTempoCarregado4X.Stop();

            MostrarProgresso4X(true);
            if (toolStripLabel.Text == V4X_CEM_POR_CENTO) mTempoCarregado4X.Start();
        }

        private void AoPassarTempoCarregado4X(object sender, EventArgs e)
        {
            // The timer is stopped so it fires only once. The swap only happens while TelaAtiva is
            // true, and otherwise the progress stays visible until the next change.
            mTempoCarregado4X.Stop();

            if (TelaAtiva) MostrarProgresso4X(false);
        }

        private void MostrarProgresso4X(bool carregando)
        {
            // The progress bar and the percentage label are always shown together, and the
            // "loaded" label is shown exactly when they are hidden.
            toolStripProgressBar.Visible = carregando;
            toolStripLabel.Visible = carregando;
            mRotuloCarregado4X.Visible = !carregando;
        }
        #endregion
        #endregion
    }
}
