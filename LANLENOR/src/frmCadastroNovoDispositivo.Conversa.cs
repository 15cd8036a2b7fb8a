/*
 * Draws the side receiver panel footers, the serial conversation card, the response viewer and the
 * collapsible strip that replaces the conversation when it is closed. CriarConversa4X builds the
 * controls and EstilizarConversa4X then styles them, hooks up the divider and restores the
 * per-user open flag and width through Interruptor4X. DisporConversa4X and LarguraConversa4X size
 * the cards from mConversaAberta4X and mLarguraArrastada4X, and the divider drag handlers change
 * that width. Choosing a conversation line sends it through MostrarResposta4X, which builds RTF
 * (coloured for JSON) with CabecalhoRtf4X and EscaparRtf4X. Last-seen times are read under
 * _lockEstadoDispDisp and the receiver name under _lockReceptorDispDisp.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using LANLENOR.Class;

namespace LANLENOR
{
    public partial class frmCadastroNovoDispositivo : Form, IFormularioTraduzivel, ICanalConfiguracaoDispositivo
    {
        #region Receptor ao lado

        private void PintarRodapeDisponiveis4X(object sender, PaintEventArgs e)
        {
            // Each Legenda call draws one legend ending at the current right edge and returns its
            // new left edge. Subtracting E4X(14) leaves a gap, so the legends stack from right to
            // left and the label gets whatever width remains.
            Estilo4X.DesenharLinhaDeCima(e.Graphics, mRodapeDisponiveis4X.Width);
            int altura = mRodapeDisponiveis4X.Height;
            int direita = mRodapeDisponiveis4X.Width - E4X(12);
            direita = mEstilo4X.Legenda(e.Graphics, Texto4X("legenda5"), V4X_LINHA_VERMELHA, direita, altura) - E4X(14);
            direita = mEstilo4X.Legenda(e.Graphics, Texto4X("legenda2"), V4X_LINHA_AMARELA, direita, altura) - E4X(14);
            string receptor = NomeDoReceptor4X();
            string porta = PortaAtual;
            // With no port the label is the "semPorta" text; with a receiver name and a port it is
            // "name · port"; with only a port it is the port alone.
            string rotulo = porta.Length == 0 ? Texto4X("semPorta") : receptor.Length > 0 ? receptor + " · " + porta : porta;
            Estilo4X.Escrever(e.Graphics, rotulo, mEstilo4X.FontePequena, Tema4X.Texto2, E4X(12), 0, direita - E4X(12), altura);
        }

        private void PintarRodapeEmUso4X(object sender, PaintEventArgs e)
        {
            Estilo4X.DesenharLinhaDeCima(e.Graphics, mRodapeEmUso4X.Width);
            int nesteArquivo = 0;
            // Only rows whose Tag is a UsoDoDispositivo4X of this file are counted. Every other
            // row, including one with no such Tag, ends up in the "other pieces" figure below.
            foreach (DataGridViewRow linha in mGradeEmUso4X.Rows)
            {
                UsoDoDispositivo4X uso = linha.Tag as UsoDoDispositivo4X;
                if (uso != null && EhDesteArquivo4X(uso)) nesteArquivo++;
            }
            int altura = mRodapeEmUso4X.Height;
            int x = E4X(12);
            // Escrever returns the drawn width, so x moves past each count plus a 16 gap, ready
            // for the next text.
            x += Estilo4X.Escrever(e.Graphics, Texto4X("nesteArquivo", nesteArquivo), mEstilo4X.FontePequena, Tema4X.Texto2, x, 0, mRodapeEmUso4X.Width, altura) + E4X(16);
            x += Estilo4X.Escrever(e.Graphics, Texto4X("emOutrasPecas", mGradeEmUso4X.RowCount - nesteArquivo), mEstilo4X.FontePequena, Tema4X.Texto2, x, 0, mRodapeEmUso4X.Width - x, altura) + E4X(16);
            if (PodeLiberar4X)
            {
                string aviso = Texto4X("liberarPedeConfirmacao");
                int largura = Estilo4X.Medir(e.Graphics, aviso, mEstilo4X.FontePequena).Width;
                int esquerda = mRodapeEmUso4X.Width - E4X(12) - largura;
                // The warning is right-aligned and drawn only when its left edge clears the end of
                // the counts, so it never overlaps them on a narrow footer.
                if (esquerda > x) Estilo4X.Escrever(e.Graphics, aviso, mEstilo4X.FontePequena, Tema4X.Texto3, esquerda, 0, largura + E4X(2), altura);
            }
        }

        private string VistoHa4X(string idDispositivo)
        {
            DateTime? visto = null;
            lock (_lockEstadoDispDisp)
            {
                EstadoDispositivoDispDisp estado;
                // The state map is shared with code that takes the same lock, so the last-seen
                // time is copied out inside the lock and formatted outside it.
                if (_estadoDispositivosDispDisp.TryGetValue(idDispositivo, out estado) && estado != null) visto = estado.LastSeenUtc;
            }
            if (!visto.HasValue) return string.Empty;
            // A last-seen time later than now gives a negative span, which is clamped to 0
            // seconds. From 60 seconds on, whole minutes are shown: 125 s gives 2 minutes, 59 s
            // gives 59 seconds.
            int segundos = Math.Max(0, (int)(DateTime.UtcNow - visto.Value).TotalSeconds);
            if (segundos >= 60) return Texto4X("haMinutos", segundos / 60);
            return Texto4X("haSegundos", segundos);
        }

        private void AtualizarTemposDosDispositivos4X()
        {
            // The visto column index is looked up by name, so nothing runs until the
            // available-device columns exist.
            if (!mColunasDisponiveisProntas4X) return;
            // In the available grid only the seen column is repainted. The in-use grid keeps the
            // text in its cells, so those values are rewritten here.
            dgvDispositivosDisponiveis.InvalidateColumn(dgvDispositivosDisponiveis.Columns[V4X_COL_VISTO].Index);
            foreach (DataGridViewRow linha in mGradeEmUso4X.Rows)
            {
                string visto = VistoHa4X(IdDaLinha4X(linha));
                // A cell is written only when its text changed, so rows whose time has not moved
                // cause no cell update.
                if (ValorDa4X(linha, "visto") != visto) linha.Cells["visto"].Value = visto;
            }
            mRodapeDisponiveis4X.Invalidate();
            mGradeEmUso4X.Invalidate();
        }

        private string NomeDoReceptor4X()
        {
            // Falls back to the device id when the nickname is empty. The read sits inside the
            // lock that guards both receptor fields.
            lock (_lockReceptorDispDisp) return _receptorApelidoDispDisp.Length > 0 ? _receptorApelidoDispDisp : _receptorDeviceIdDispDisp;
        }

        /// <summary>
        /// Apelido do aparelho, lido da linha que ja esta na grade dos disponiveis.
        /// </summary>
        private string ApelidoDoDispositivo4X(string idDispositivo)
        {
            if (!mColunasDisponiveisProntas4X) return string.Empty;
            // Matches the id without regard to case and returns the nickname of the first matching
            // row.
            foreach (DataGridViewRow linha in dgvDispositivosDisponiveis.Rows)
                if (string.Equals(IdDaLinha4X(linha), idDispositivo, StringComparison.OrdinalIgnoreCase)) return ValorDa4X(linha, "apelido");
            return string.Empty;
        }

        private void ConfigurarGateway4X()
        {
            // The gateway dialog needs an open port; without one the user only gets an information
            // message.
            if (!PortaAberta)
            {
                MessageBox.Show(this, Texto4X("gatewayPrecisaDaPorta"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // Reuses the menu item's click handler so both entry points run the same configuration
            // path.
            MnuConfigurarGateway_Click(_mnuConfigurarGateway, EventArgs.Empty);
        }

        #endregion

        #region Conversa na USB

        private void CriarConversa4X()
        {
            // The header title is a delegate (TituloConversa4X), so every repaint shows the
            // current device without the text being stored.
            mCabecalhoConversa4X = new CabecalhoCartao4X(mEstilo4X, mDica4X, "enviar-comando");
            mCabecalhoConversa4X.Titulo = TituloConversa4X;
            mCabecalhoConversa4X.Acrescentar(new AcaoCartao4X
            {
                Seta = SentidoSeta4X.Direita, Fundo = Estilo4X.AcentoClaro,
                Dica = () => Texto4X("recolherConversa"), Clique = (s, e) => AbrirConversa4X(false)
            });
            mCabecalhoConversa4X.Acrescentar(new AcaoCartao4X
            {
                Icone = mEstilo4X.Icone("limpar-console", 16, null, Tema4X.Janela),
                Dica = () => Texto4X("limparConversa"), Clique = (s, e) => LimparConversa4X()
            });
            mCabecalhoConversa4X.Acrescentar(new AcaoCartao4X
            {
                Icone = mEstilo4X.Icone("exportar", 16, null, Tema4X.Janela),
                Dica = () => Texto4X("salvarConversa"), Clique = (s, e) => mCasca4X.Executar(SalvarConversa4X, "SalvarConversa4X")
            });
            // This toggle has no icon; Marcada reports the live RolarSozinho state, so the
            // button's checked look follows the conversation control.
            mCabecalhoConversa4X.Acrescentar(new AcaoCartao4X
            {
                Marcada = () => mConversa4X.RolarSozinho,
                Texto = () => Texto4X("rolarSozinho"), Dica = () => Texto4X("rolarSozinho"),
                Clique = (s, e) => mConversa4X.RolarSozinho = !mConversa4X.RolarSozinho
            });

            mConversa4X = new ConversaSerial4X(mEstilo4X, Texto4X);
            mConversa4X.Name = "conversaSerial4X";
            mConversa4X.Dock = DockStyle.Fill;
            // Picking a line in the conversation fills the response card below it.
            mConversa4X.LinhaEscolhida += (s, e) => MostrarResposta4X(e.Linha);
            // The collapsed strip shows the line count, so it is repainted whenever the count
            // changes.
            mConversa4X.QuantidadeMudou += (s, e) => mTira4X.Invalidate();

            mPeConversa4X = Estilo4X.NovoPainel("pnlPeConversa4X", Tema4X.Fundo, DockStyle.Bottom);
            mHostComando4X = Estilo4X.NovoPainel("pnlComando4X", Tema4X.Fundo, DockStyle.Top);
            mHostComando4X.Height = E4X(44);
            mHostComando4X.Resize += (s, e) => DisporComando4X();
            mHostComando4X.Paint += (s, e) => Estilo4X.DesenharLinhaDeCima(e.Graphics, mHostComando4X.Width);

            mAtalhos4X = new FaixaPilulas4X(mEstilo4X.Escala);
            mAtalhos4X.Name = "pilulasAtalhos4X";
            mAtalhos4X.Dock = DockStyle.Fill;
            // Clicking a shortcut pill only puts its command in the text box; the user still sends
            // it.
            mAtalhos4X.PilulaAcionada += (s, e) => PreencherComando4X(e.Pilula.Chave);
            PainelEstilo4X faixa = Estilo4X.NovoPainel("pnlAtalhos4X", Tema4X.Fundo, DockStyle.Fill);
            faixa.Padding = new Padding(E4X(11), 0, E4X(11), 0);
            faixa.Controls.Add(mAtalhos4X);

            mPeConversa4X.Controls.Add(faixa);
            mPeConversa4X.Controls.Add(mHostComando4X);
            // The footer height depends on how many rows the pills need at the current width, so
            // it is recomputed on every resize.
            mPeConversa4X.Resize += (s, e) => AjustarAtalhos4X();
            // The Fill control is added before the docked footer and header, so WinForms docks the
            // header and footer first and the conversation takes the space left between them.
            mCartaoConversa4X.Controls.Add(mConversa4X);
            mCartaoConversa4X.Controls.Add(mPeConversa4X);
            mCartaoConversa4X.Controls.Add(mCabecalhoConversa4X);

            mCabecalhoResposta4X = new CabecalhoCartao4X(mEstilo4X, mDica4X, "formatar-json");
            mCabecalhoResposta4X.Titulo = () => Texto4X("resposta");
            // The subtitle shows the time of the line currently displayed; it is empty until one
            // is chosen.
            mCabecalhoResposta4X.Subtitulo = () => mHoraResposta4X;
            mCabecalhoResposta4X.Acrescentar(new AcaoCartao4X
            {
                Icone = mEstilo4X.Icone("colar", 16, null, Tema4X.Janela),
                Texto = () => Texto4X("copiar"), Dica = () => Texto4X("copiarResposta"),
                Clique = (s, e) => mCasca4X.Executar(CopiarResposta4X, "CopiarResposta4X")
            });

            mResposta4X = new RichTextBox();
            mResposta4X.Name = "rtbResposta4X";
            mResposta4X.Tag = "keep-font";
            mResposta4X.Font = mEstilo4X.FonteCodigo;
            mResposta4X.ReadOnly = true;
            mResposta4X.BorderStyle = BorderStyle.None;
            mResposta4X.BackColor = Tema4X.Fundo;
            mResposta4X.ForeColor = Tema4X.Texto;
            mResposta4X.DetectUrls = false;
            mResposta4X.WordWrap = false;
            mResposta4X.Dock = DockStyle.Fill;

            PainelEstilo4X margemResposta = Estilo4X.NovoPainel("pnlMargemResposta4X", Tema4X.Fundo, DockStyle.Fill);
            margemResposta.Padding = new Padding(E4X(12), E4X(8), E4X(4), E4X(6));
            margemResposta.Controls.Add(mResposta4X);

            mCartaoResposta4X.Controls.Add(margemResposta);
            mCartaoResposta4X.Controls.Add(mCabecalhoResposta4X);

            mTira4X.Cursor = Cursors.Hand;
            mTira4X.Paint += PintarTira4X;
            // Any click on the collapsed strip reopens the conversation.
            mTira4X.MouseClick += (s, e) => AbrirConversa4X(true);
        }

        private void EstilizarConversa4X()
        {
            // This needs mHostComando4X, which CriarConversa4X creates, so CriarConversa4X has to
            // run first.
            mMolduraComando4X = mEstilo4X.Guardar(new MolduraCampos4X(mHostComando4X, mEstilo4X.Escala));
            mMolduraComando4X.Registrar(txtComandoSerial, null, "↑↓");
            txtComandoSerial.Tag = "keep-font";
            txtComandoSerial.Font = mEstilo4X.FonteCodigo;
            AplicarIconesConversa4X();
            DisporComando4X();
            AjustarAtalhos4X();

            LigarDivisoria4X();
            // With no stored value the default "1" opens the conversation.
            mConversaAberta4X = Interruptor4X.Ler(ChaveConversa4X("aberta"), "1") == "1";
            int largura;
            // Only a positive integer parsed with the invariant culture is accepted. The stored
            // width has Escala divided out (see SoltarDivisoria4X), and E4X converts it back here.
            if (int.TryParse(Interruptor4X.Ler(ChaveConversa4X("largura"), string.Empty), NumberStyles.Integer, CultureInfo.InvariantCulture, out largura) && largura > 0) mLarguraArrastada4X = E4X(largura);
        }

        private void AplicarIconesConversa4X()
        {
            // Returns early until EstilizarConversa4X has created the frame, so an earlier call
            // changes nothing.
            if (mMolduraComando4X == null) return;

            Button enviar = btnEnviaComandoSerial;
            enviar.FlatStyle = FlatStyle.Flat;
            enviar.FlatAppearance.BorderSize = 0;
            enviar.FlatAppearance.MouseOverBackColor = Tema4X.AcentoSobMouse;
            enviar.FlatAppearance.MouseDownBackColor = Tema4X.AcentoPressionado;
            enviar.UseVisualStyleBackColor = false;
            enviar.BackColor = Tema4X.Acento;
            enviar.ForeColor = Color.White;
            enviar.Text = string.Empty;
            enviar.BackgroundImage = null;
            enviar.Image = mEstilo4X.Icone("enviar-comando", 20, Color.White, Tema4X.Acento);
            enviar.ImageAlign = ContentAlignment.MiddleCenter;
            enviar.Padding = Padding.Empty;
            enviar.Visible = true;
        }

        private void DisporComando4X()
        {
            // Skipped before styling and while the host has no width yet, so no negative sizes are
            // computed.
            if (mMolduraComando4X == null || mHostComando4X.ClientSize.Width <= 0) return;

            int alturaCampo = E4X(30);
            // Centres the 30-high field vertically and nudges it down by one pixel.
            int top = (mHostComando4X.ClientSize.Height - alturaCampo) / 2 + 1;
            int larguraBotao = E4X(40);
            int direita = mHostComando4X.ClientSize.Width - E4X(12);

            // Only Top|Left anchoring, because the bounds are set by hand on every host resize and
            // anchoring would shift them again.
            btnEnviaComandoSerial.Anchor = AnchorStyles.Top | AnchorStyles.Left;
            btnEnviaComandoSerial.Bounds = new Rectangle(direita - larguraBotao, top, larguraBotao, alturaCampo);
            // With the E4X sizes at 1:1 and a host 400 wide: right edge 388, button 348–388, field
            // from 12 with width 388−40−8−12 = 328. The field never gets narrower than E4X(80).
            mMolduraComando4X.DefinirArea(txtComandoSerial, new Rectangle(E4X(12), top, Math.Max(E4X(80), direita - larguraBotao - E4X(8) - E4X(12)), alturaCampo));
        }

        private void AjustarAtalhos4X()
        {
            if (mAtalhos4X == null || mPeConversa4X.ClientSize.Width <= 0) return;

            // The 22 subtracted matches the 11 left and 11 right padding of the pill panel.
            int alturaFaixa = mAtalhos4X.AlturaPara(mPeConversa4X.ClientSize.Width - E4X(22));
            int alturaPe = mHostComando4X.Height + alturaFaixa + E4X(10);
            // Setting Height raises Resize, which calls this method again. The equality check ends
            // that loop once the height is stable.
            if (mPeConversa4X.Height != alturaPe) mPeConversa4X.Height = alturaPe;
        }

        private void PreencherComando4X(string comando)
        {
            txtComandoSerial.Text = comando;
            // Puts the caret after the inserted command so typing continues at the end.
            txtComandoSerial.SelectionStart = comando.Length;
            txtComandoSerial.Focus();
        }

        private void LimparConversa4X()
        {
            // Clears the tab page text fields as well as the conversation and the response.
            LimparCamposTextoTabPage5();
            mConversa4X.Limpar();
            mResposta4X.Clear();
            mHoraResposta4X = string.Empty;
            // Repaints the header so the cleared time vanishes from its subtitle.
            mCabecalhoResposta4X.Invalidate();
        }

        private void SalvarConversa4X()
        {
            using (SaveFileDialog janela = new SaveFileDialog())
            {
                janela.Filter = Texto4X("filtroTexto");
                // The suggested name uses the local time with invariant digits, so it does not
                // depend on culture.
                janela.FileName = "conversa_" + DateTime.Now.ToString("yyyyMMdd_HHmmss", CultureInfo.InvariantCulture) + ".txt";
                // new UTF8Encoding(true) writes a byte-order mark before the text.
                if (janela.ShowDialog(this) == DialogResult.OK) File.WriteAllText(janela.FileName, mConversa4X.TextoParaSalvar(), new UTF8Encoding(true));
            }
        }

        /// <summary>
        /// Mostra a resposta escolhida; quando e JSON, sobe com a indentacao e as cores.
        /// O texto volta intacto caso o JSON nao feche.
        /// </summary>
        private void MostrarResposta4X(LinhaConversa4X linha)
        {
            string texto = linha.Texto.Trim();
            // The text is cut to V4X_MAXIMO_RESPOSTA before formatting, so a very long line never
            // reaches the JSON formatter or the RTF builder in full.
            if (texto.Length > V4X_MAXIMO_RESPOSTA) texto = texto.Substring(0, V4X_MAXIMO_RESPOSTA);
            // Only the first character decides. If formatting then fails, the raw text is kept but
            // is still coloured by RtfDoJson4X.
            bool jsonDeVerdade = texto.StartsWith("{", StringComparison.Ordinal) || texto.StartsWith("[", StringComparison.Ordinal);
            if (jsonDeVerdade)
            {
                string erro;
                string indentado = FormatarJson(texto, out erro);
                if (string.IsNullOrEmpty(erro) && !string.IsNullOrEmpty(indentado)) texto = indentado;
            }
            mResposta4X.Rtf = jsonDeVerdade ? RtfDoJson4X(texto) : RtfSimples4X(texto);
            mHoraResposta4X = linha.Quando.ToString("HH:mm:ss", CultureInfo.InvariantCulture);
            mCabecalhoResposta4X.Invalidate();
        }

        private void CopiarResposta4X()
        {
            if (mResposta4X.TextLength == 0) return;
            try
            {
                // The RichTextBox returns bare "\n" line breaks, which are turned into the
                // platform newline before copying.
                Clipboard.SetText(mResposta4X.Text.Replace("\n", Environment.NewLine));
                mDica4X.Show(Texto4X("copiado"), mCabecalhoResposta4X, mCabecalhoResposta4X.Width - E4X(80), mCabecalhoResposta4X.Height, 1500);
            }
            catch (ExternalException erro) { ErroHelper.Registrar(erro, "frmCadastroNovoDispositivo.CopiarResposta4X"); }
        }

        private string CabecalhoRtf4X()
        {
            // RTF \fs counts half points, so a 9 pt font becomes \fs18.
            int tamanho = (int)Math.Round(mEstilo4X.FonteCodigo.SizeInPoints * 2.0); // o RTF escreve em meio ponto
            // Colour 0 of the table is left empty. \cf1 is the normal text colour, and \cf2, \cf3
            // and \cf4 are the key, string and other-value colours used by RtfDoJson4X.
            return @"{\rtf1\ansi\deff0{\fonttbl{\f0 " + mEstilo4X.FonteCodigo.Name + @";}}{\colortbl;\red26\green31\blue43;\red91\green63\blue217;\red20\green112\blue74;\red180\green83\blue9;}\f0\fs" + tamanho.ToString(CultureInfo.InvariantCulture) + @"\cf1 ";
        }

        private string RtfSimples4X(string texto)
        {
            // The closing brace ends the group opened by the header.
            return CabecalhoRtf4X() + EscaparRtf4X(texto) + "}";
        }

        /// <summary>
        /// Pinta o JSON sem trocar uma letra: as chaves em roxo, os textos em verde e os demais valores em laranja.
        /// EscaparRtf4X cobre os caracteres fora do ASCII (viram \u).
        /// </summary>
        private string RtfDoJson4X(string json)
        {
            StringBuilder rtf = new StringBuilder(CabecalhoRtf4X());
            int i = 0;
            while (i < json.Length)
            {
                char c = json[i];
                if (c == '"')
                {
                    int fim = i + 1;
                    while (fim < json.Length && json[fim] != '"') fim += json[fim] == '\\' ? 2 : 1;
                    // An unclosed string runs to the end of the text; the clamp keeps the
                    // Substring inside the text.
                    fim = Math.Min(fim, json.Length - 1);
                    string texto = json.Substring(i, fim - i + 1);
                    int prox = fim + 1;
                    while (prox < json.Length && char.IsWhiteSpace(json[prox])) prox++;
                    // Looks past whitespace after the string. A following colon makes it a key
                    // (\cf2); otherwise it is a string value (\cf3).
                    bool chave = prox < json.Length && json[prox] == ':';
                    // Each coloured run ends with \cf1, so punctuation and whitespace return to
                    // the normal colour.
                    rtf.Append(chave ? @"\cf2 " : @"\cf3 ").Append(EscaparRtf4X(texto)).Append(@"\cf1 ");
                    i = fim + 1;
                    continue;
                }
                // Bare tokens cover numbers and true, false and null; '+' and '.' are allowed
                // after the first character for forms like 1.5e+3. For {"a": 1}, the brace is
                // escaped as \{, "a" is coloured as a key and 1 as a value.
                if (char.IsLetterOrDigit(c) || c == '-')
                {
                    int fim = i;
                    while (fim < json.Length && (char.IsLetterOrDigit(json[fim]) || json[fim] == '-' || json[fim] == '+' || json[fim] == '.')) fim++;
                    rtf.Append(@"\cf4 ").Append(EscaparRtf4X(json.Substring(i, fim - i))).Append(@"\cf1 ");
                    i = fim;
                    continue;
                }
                // Braces, commas, colons and whitespace pass one character at a time through the
                // escaper.
                rtf.Append(EscaparRtf4X(c.ToString()));
                i++;
            }
            return rtf.Append("}").ToString();
        }

        private static string EscaparRtf4X(string texto)
        {
            StringBuilder escapado = new StringBuilder(texto.Length + 16);
            foreach (char letra in texto)
            {
                // These three characters are RTF control characters, so each gets a backslash in
                // front.
                if (letra == '\\' || letra == '{' || letra == '}') { escapado.Append('\\').Append(letra); continue; }
                // \n becomes an RTF line break and \r is dropped, so CRLF and LF both give one
                // break.
                if (letra == '\n') escapado.Append(@"\line ");
                else if (letra == '\r') continue;
                else if (letra > '~') escapado.Append("\\u").Append(((short)letra).ToString(CultureInfo.InvariantCulture)).Append('?');
                else escapado.Append(letra);
            }
            return escapado.ToString();
        }

        /// <summary>
        /// Chave guardada por usuário.
        /// </summary>
        private static string ChaveConversa4X(string nome)
        {
            // Example: nome "aberta" for user 7 gives
            // "conversa.aberta.frmCadastroNovoDispositivo.u7".
            return "conversa." + nome + "." + nameof(frmCadastroNovoDispositivo) + ".u" + gv.GlobalVariables.idUsuarioLogado.ToString(CultureInfo.InvariantCulture);
        }

        private void AbrirConversa4X(bool abrir)
        {
            // Repeated calls with the same state do no layout and no write to storage.
            if (abrir == mConversaAberta4X) return;
            mConversaAberta4X = abrir;
            DisporTela4X();
            Interruptor4X.Gravar(ChaveConversa4X("aberta"), abrir ? "1" : "0");
        }

        private int LarguraConversa4X(int larguraTotal)
        {
            // A closed conversation uses only the fixed strip width.
            if (!mConversaAberta4X) return E4X(V4X_CONVERSA_FECHADA);
            // The reserve is V4X_MEIO_MINIMO once the user has dragged and 700 before that, plus a
            // 10 gap. Math.Max is applied last, so V4X_CONVERSA_MINIMA wins when the window is too
            // narrow for both.
            int maximo = larguraTotal - E4X(10) - E4X(mLarguraArrastada4X.HasValue ? V4X_MEIO_MINIMO : 700);
            return Math.Max(E4X(V4X_CONVERSA_MINIMA), Math.Min(mLarguraArrastada4X ?? E4X(V4X_CONVERSA_ABERTA), maximo));
        }

        private void DisporConversa4X(Rectangle area, int espaco)
        {
            // Open shows the conversation and response cards; closed shows only the strip.
            mTira4X.Visible = !mConversaAberta4X;
            mCartaoConversa4X.Visible = mConversaAberta4X;
            mCartaoResposta4X.Visible = mConversaAberta4X;
            mDivisoria4X.Cursor = mConversaAberta4X ? Cursors.VSplit : Cursors.Default;

            if (!mConversaAberta4X)
            {
                mTira4X.Bounds = area;
                mDivisoria4X.Invalidate();
                return;
            }
            // The response card gets a quarter of the area, at least 90 and at most
            // V4X_ALTURA_RESPOSTA. For an area 600 high: quarter 150, then max(90,150) = 150, then
            // capped by the constant.
            int alturaResposta = Math.Min(E4X(V4X_ALTURA_RESPOSTA), Math.Max(E4X(90), area.Height / 4));
            // The conversation card gets the rest above, leaving the gap espaco before the
            // response card.
            mCartaoConversa4X.Bounds = new Rectangle(area.Left, area.Top, area.Width, area.Height - alturaResposta - espaco);
            mCartaoResposta4X.Bounds = new Rectangle(area.Left, area.Bottom - alturaResposta, area.Width, alturaResposta);
            mDivisoria4X.Invalidate();
        }

        private void LigarDivisoria4X()
        {
            mDivisoria4X.Paint += PintarDivisoria4X;
            mDivisoria4X.MouseDown += AoPegarDivisoria4X;
            mDivisoria4X.MouseMove += AoMoverDivisoria4X;
            mDivisoria4X.MouseUp += (s, e) => SoltarDivisoria4X();
            // Capture loss (focus change, another window) ends the drag the same way a release
            // does. The flag in SoltarDivisoria4X makes the second of the two calls do nothing.
            mDivisoria4X.MouseCaptureChanged += (s, e) => SoltarDivisoria4X();
            mDivisoria4X.MouseEnter += (s, e) => MarcarDivisoria4X(true);
            mDivisoria4X.MouseLeave += (s, e) => MarcarDivisoria4X(false);
        }

        private void AoPegarDivisoria4X(object sender, MouseEventArgs e)
        {
            // Only the left button starts a drag, and only while the conversation is open.
            if (!mConversaAberta4X || e.Button != MouseButtons.Left) return;
            mArrastandoDivisoria4X = true;
            // Screen coordinates are used because the divider itself is relaid out during the
            // drag, which would shift its client coordinates.
            mArrasteX4X = mDivisoria4X.PointToScreen(e.Location).X;
            mArrasteLargura4X = mCartaoConversa4X.Width;
            // Capturing the mouse keeps move events arriving when the pointer leaves the thin
            // divider.
            mDivisoria4X.Capture = true;
            mDivisoria4X.Invalidate();
        }

        private void AoMoverDivisoria4X(object sender, MouseEventArgs e)
        {
            if (!mArrastandoDivisoria4X) return;
            int posicao = mDivisoria4X.PointToScreen(e.Location).X;
            int maximo = mRaiz4X.ClientSize.Width - E4X(10) * 3 - E4X(V4X_MEIO_MINIMO);
            // Moving left widens the conversation: start width 400 grabbed at screen x 900 and
            // moved to 850 gives 450. The result is then limited to the range from
            // V4X_CONVERSA_MINIMA up to what leaves V4X_MEIO_MINIMO and three gaps.
            mLarguraArrastada4X = Math.Max(E4X(V4X_CONVERSA_MINIMA), Math.Min(mArrasteLargura4X + mArrasteX4X - posicao, maximo));
            DisporTela4X();
            // Update repaints at once so the layout keeps up with the pointer.
            mRaiz4X.Update();
        }

        private void SoltarDivisoria4X()
        {
            if (!mArrastandoDivisoria4X) return;
            mArrastandoDivisoria4X = false;
            mDivisoria4X.Invalidate();
            if (mLarguraArrastada4X.HasValue)
                Interruptor4X.Gravar(ChaveConversa4X("largura"), ((int)Math.Round(mLarguraArrastada4X.Value / mEstilo4X.Escala)).ToString(CultureInfo.InvariantCulture));
        }

        private void MarcarDivisoria4X(bool sobre)
        {
            mSobreDivisoria4X = sobre;
            mDivisoria4X.Invalidate();
        }

        private void PintarDivisoria4X(object sender, PaintEventArgs e)
        {
            if (!mConversaAberta4X) return;
            // The dots use the accent colour while the pointer hovers over the divider or drags
            // it.
            Color cor = mArrastandoDivisoria4X || mSobreDivisoria4X ? Tema4X.Acento : Tema4X.BordaCampo;
            int centroX = mDivisoria4X.Width / 2;
            int centroY = mDivisoria4X.Height / 2;
            // Five dots spaced 7 apart, centred on the divider.
            for (int indice = -2; indice <= 2; indice++)
                Estilo4X.Ponto(e.Graphics, centroX, centroY + indice * E4X(7), E4X(3), cor);
        }

        private void PintarTira4X(object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            Rectangle botao = new Rectangle((mTira4X.Width - E4X(26)) / 2, E4X(9), E4X(26), E4X(26));
            Estilo4X.Preencher(g, botao, E4X(6), Estilo4X.AcentoClaro);
            mEstilo4X.Seta(g, botao, SentidoSeta4X.Esquerda, Tema4X.Acento);

            // The status dot uses the Ok colour while the port is open and a muted text colour
            // otherwise.
            Estilo4X.Ponto(g, mTira4X.Width / 2, E4X(50), E4X(8), PortaAberta ? Estilo4X.Ok : Tema4X.Texto3);

            // The state is saved so the translate and 90° rotation below affect only the vertical
            // title and count.
            GraphicsState antes = g.Save();
            g.TranslateTransform(mTira4X.Width / 2f, E4X(66));
            g.RotateTransform(90f);
            string titulo = TituloConversa4X();
            using (SolidBrush cor = new SolidBrush(Tema4X.Texto))
            using (StringFormat centrado = new StringFormat { LineAlignment = StringAlignment.Center })
            {
                g.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
                g.DrawString(titulo, mEstilo4X.FonteNegrito, cor, 0, 0, centrado);
                SizeF medidaTitulo = g.MeasureString(titulo, mEstilo4X.FonteNegrito);
                string contagem = mConversa4X.Total.ToString(CultureInfo.CurrentCulture);
                SizeF medidaContagem = g.MeasureString(contagem, mEstilo4X.FonteCodigoNegrito);
                // The count pill sits 10 past the end of the title in rotated coordinates and is
                // centred on the title line, 18 high.
                RectangleF pastilha = new RectangleF(medidaTitulo.Width + E4X(10), -E4X(9), medidaContagem.Width + E4X(12), E4X(18));
                Estilo4X.Preencher(g, Rectangle.Round(pastilha), E4X(9), Estilo4X.AcentoClaro);
                using (SolidBrush corDestaque = new SolidBrush(Tema4X.Acento)) g.DrawString(contagem, mEstilo4X.FonteCodigoNegrito, corDestaque, pastilha.Left + E4X(6), 0, centrado);
            }
            // Restores the unrotated state for anything painted later.
            g.Restore(antes);
        }

        private string TituloConversa4X()
        {
            string id = txtIdDispositivo.Text.Trim();
            // With no device id the generic title is used; otherwise the nickname from the
            // available grid, falling back to the id.
            if (id.Length == 0) return Texto4X("conversa");
            string apelido = ApelidoDoDispositivo4X(id);
            return Texto4X("conversaCom", apelido.Length > 0 ? apelido : id);
        }

        private void AtualizarTituloConversa4X()
        {
            // Both titles come from TituloConversa4X at paint time, so repainting the header and
            // the strip is enough to show a new device.
            mCabecalhoConversa4X.Invalidate();
            mTira4X.Invalidate();
        }

        #endregion
    }
}
