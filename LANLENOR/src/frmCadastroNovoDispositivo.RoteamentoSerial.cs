/*
 * Takes raw text chunks from a serial port and buffers them until a newline arrives. It splits out
 * the complete lines and sorts each one as a JSON response (a root "ok" key), a JSON command (a
 * root "op" key without "ok"), other JSON telemetry, a plain-text command recognised by its first
 * token, or unrecognised. Each line is appended to its own text box, moving to the UI thread first
 * when needed, and is mirrored into the 4X conversation view when that view is active. The file
 * also wires Enter and double-click on the available-devices grid to the connect handler, and
 * declares the data holders and constants that the other parts of this partial form use.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SqlClient;
using System.Drawing;
using System.IO.Ports;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace LANLENOR
{
    public partial class frmCadastroNovoDispositivo : Form, LANLENOR.Class.IFormularioTraduzivel, ICanalConfiguracaoDispositivo
    {
        /// <summary>
        /// Groups everything belonging to one field: its text box, label text, unit text, an
        /// attached button, a measurement label and the rectangle set aside for drawing the label.
        /// </summary>
        private sealed class CampoFicha4X
        {
            public TextBox Caixa;
            public string Rotulo;
            public string Unidade;
            public Control Botao;
            public Label Medida;
            public Rectangle AreaRotulo;
        }

        /// <summary>
        /// Pairs a CampoFicha4X with sizing values: a fixed width, a fractional weight and a
        /// minimum.
        /// </summary>
        private sealed class LugarFicha4X
        {
            public CampoFicha4X Campo;
            public int Largura;
            public double Peso;
            public int Minimo;
        }

        /// <summary>
        /// Entrada is nullable, so a record can exist without an input number.
        /// </summary>
        private sealed class RegistroDaSonda4X
        {
            public long IdRegistro;
            public string IdSonda;
            public string Serie;
            public string IdDispositivo;
            public short? Entrada;
        }

        /// <summary>
        /// Like RegistroDaSonda4X, Entrada is nullable here and may be absent.
        /// </summary>
        private sealed class UsoDoDispositivo4X
        {
            public long IdRegistro;
            public string IdDispositivo;
            public string NomeSonda;
            public string Versao;
            public string Serie;
            public string IdArquivo;
            public string CodigoProduto;
            public short? Entrada;
            public string Chave;
        }

        private sealed class EntradaDoAparelho4X
        {
            public short Numero;
            public string NomeFabrica;
            public string Apelido;
            /// <summary>
            /// Falls back to the factory name when Apelido is null or empty; with Apelido "" and
            /// NomeFabrica "IN1" it returns "IN1".
            /// </summary>
            public string Rotulo
            {
                get { return string.IsNullOrEmpty(Apelido) ? NomeFabrica : Apelido; }
            }
            public long IdRegistro;
            public string NomeSonda;
        }

        /// <summary>
        /// Existe tells a found catalog entry from an empty result; the other fields only mean
        /// something when it is true.
        /// </summary>
        internal sealed class AparelhoNoCatalogo4X
        {
            public bool Existe;
            public int IdTipo;
            public string NomeTipo;
            public int IdModelo;
            public string NomeModelo;
            public int Entradas;
        }

        /// <summary>
        /// Desgaste is nullable, so a reading can carry a state without a value.
        /// </summary>
        private sealed class LeituraAoVivo4X
        {
            public int Tipo;
            public string Estado;
            public decimal? Desgaste;
            public DateTime Quando;
        }

        private static readonly Color V4X_LINHA_AMARELA = Color.FromArgb(0xFF, 0xF7, 0xC2);
        private static readonly Color V4X_LINHA_VERMELHA = Color.FromArgb(0xF9, 0xD0, 0xCB);
        /// <summary>
        /// Shortcut command names; DUMP_CONFIG is in neither list of EhComandoTextoPuro, so a
        /// plain-text echo of it is routed to the secondary box.
        /// </summary>
        private static readonly string[] V4X_ATALHOS_COMANDO = new string[] { "DUMP_CONFIG", "STATS", "DUMP_STATS", "SOC_TEMP", "GUARD_STATUS", "REBOOT" };

        #region ConfiguraçãoViaUsb_UI

        /// <summary>
        /// Removes each handler before adding it, so calling this more than once still leaves one
        /// subscription per event; a null grid does nothing and exceptions are swallowed.
        /// </summary>
        private void ConfigurarAtalhosGridDispositivosDisponiveis()
        {
            try
            {
                if (dgvDispositivosDisponiveis == null) return;
                dgvDispositivosDisponiveis.KeyDown -= DgvDispositivosDisponiveis_KeyDownConecta;
                dgvDispositivosDisponiveis.KeyDown += DgvDispositivosDisponiveis_KeyDownConecta;
                dgvDispositivosDisponiveis.CellDoubleClick -= DgvDispositivosDisponiveis_CellDoubleClickConecta;
                dgvDispositivosDisponiveis.CellDoubleClick += DgvDispositivosDisponiveis_CellDoubleClickConecta;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Setting Handled and SuppressKeyPress stops the grid's default Enter behaviour of moving
        /// to the next row, so Enter only triggers the connect action; the grid, not the button, is
        /// passed as sender.
        /// </summary>
        private void DgvDispositivosDisponiveis_KeyDownConecta(object sender, KeyEventArgs e)
        {
            try
            {
                if (e == null) return;
                if (e.KeyCode != Keys.Return) return;
                e.Handled = true;
                e.SuppressKeyPress = true;
                btnConectaIdDevice_Click(sender, EventArgs.Empty);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// RowIndex is negative for a header double-click, which is ignored so only data rows start
        /// a connection.
        /// </summary>
        private void DgvDispositivosDisponiveis_CellDoubleClickConecta(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                if (e == null) return;
                if (e.RowIndex < 0) return;
                btnConectaIdDevice_Click(sender, EventArgs.Empty);
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region ConfiguraçãoSerial_UI

        /// <summary>
        /// Does nothing until the 4X visual is applied and the conversation control is alive.
        /// Telemetry starting with "{" is tagged JsonDeRede, other telemetry Texto, and anything
        /// unlisted Outra. The text, which still carries the newline added by the dispatcher, is
        /// passed through ResumirLinhaCalibracao4X before being stored. Responses are also shown
        /// separately, timestamped and trimmed.
        /// </summary>
        private void AoAnexarLinhaSerial4X(TipoConteudoSerial tipo, string texto)
        {
            if (!mVisual4XAplicado || mConversa4X == null || mConversa4X.IsDisposed) return;

            TipoLinhaConversa4X papel;
            switch (tipo)
            {
                case TipoConteudoSerial.Comando:
                    papel = TipoLinhaConversa4X.Comando;
                    break;
                case TipoConteudoSerial.RespostaComando:
                    papel = TipoLinhaConversa4X.Resposta;
                    break;
                case TipoConteudoSerial.InfoTelemetria:
                    papel = texto.TrimStart().StartsWith("{", StringComparison.Ordinal) ? TipoLinhaConversa4X.JsonDeRede : TipoLinhaConversa4X.Texto;
                    break;
                default:
                    papel = TipoLinhaConversa4X.Outra;
                    break;
            }

            texto = ResumirLinhaCalibracao4X(texto);
            mConversa4X.Acrescentar(papel, texto);
            if (papel == TipoLinhaConversa4X.Resposta) MostrarResposta4X(new LinhaConversa4X
            {
                Quando = DateTime.Now,
                Tipo = papel,
                Texto = texto.Trim()
            });
        }

        /// <summary>
        /// Entry point for raw serial data. An empty chunk is ignored, and any exception is
        /// swallowed so the caller never sees a failure.
        /// </summary>
        private void RotearConteudoRecebidoSerial(string conteudoBruto)
        {
            if (string.IsNullOrEmpty(conteudoBruto)) return;

            try
            {
                string[] linhas = AcumularEExtrairLinhasCompletas(conteudoBruto);
                if (linhas == null || linhas.Length == 0) return;

                foreach (string linha in linhas)
                {
                    DespacharLinhaPorTipoConteudo(linha);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Example: buffer holds "PI" and the chunk is "NG\r\nST". The accumulated text is
        /// "PING\r\nST" with its last '\n' at index 5, so "PING\r\n" is split out and "ST" stays
        /// buffered for the next call. The lock serialises callers so that two chunks cannot
        /// interleave in the shared buffer.
        /// </summary>
        private string[] AcumularEExtrairLinhasCompletas(string conteudoBruto)
        {
            lock (_lockBufferRecebimentoSerial)
            {
                _bufferLinhaRecebimentoSerial.Append(conteudoBruto);

                string acumulado = _bufferLinhaRecebimentoSerial.ToString();
                int posUltimoQuebraLinha = acumulado.LastIndexOf('\n');
                // With no newline yet, everything stays buffered and no lines are returned.
                if (posUltimoQuebraLinha < 0)
                {
                    return new string[0];
                }

                string linhasCompletas = acumulado.Substring(0, posUltimoQuebraLinha + 1);
                string restante = (posUltimoQuebraLinha + 1) < acumulado.Length
                    ? acumulado.Substring(posUltimoQuebraLinha + 1)
                    : string.Empty;

                // Clears the shared buffer before putting back only the trailing partial line.
                _bufferLinhaRecebimentoSerial.Length = 0;
                if (!string.IsNullOrEmpty(restante))
                {
                    _bufferLinhaRecebimentoSerial.Append(restante);
                }

                // "\r\n" is listed before "\n" so a CRLF splits once and leaves no stray '\r'.
                // Because the text always ends with a newline, the last element is an empty
                // string, which the dispatcher drops after trimming.
                return linhasCompletas.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None);
            }
        }

        /// <summary>
        /// Every line, including blank ones and with its original spacing, reaches
        /// NotificarLinhaConfiguracao before classification. Classification uses the trimmed text,
        /// but the untrimmed line plus Environment.NewLine is what gets appended.
        /// </summary>
        private void DespacharLinhaPorTipoConteudo(string linha)
        {
            if (linha == null) return;

            NotificarLinhaConfiguracao(linha);

            string linhaTrim = linha.Trim();
            if (linhaTrim.Length == 0) return;

            TipoConteudoSerial tipo = ClassificarTipoConteudoSerial(linhaTrim);
            string linhaComQuebra = linha + Environment.NewLine;

            switch (tipo)
            {
                case TipoConteudoSerial.Comando:
                    AnexarTextoComando(linhaComQuebra);
                    break;
                case TipoConteudoSerial.RespostaComando:
                    AnexarTextoRespostaComando(linhaComQuebra);
                    break;
                case TipoConteudoSerial.InfoTelemetria:
                    AnexarTextoRecebido(linhaComQuebra);
                    break;
                case TipoConteudoSerial.NaoReconhecido:
                default:
                    AnexarTextoRecebidoSecundario(linhaComQuebra);
                    break;
            }
        }

        /// <summary>
        /// The order matters. The JSON shape is checked first, and inside JSON "ok" wins over "op",
        /// so {"op":"x","ok":true} counts as a response. A line that starts with '{' but fails the
        /// balance check is not a command either, because EhComandoTextoPuro rejects a leading '{'
        /// or '['.
        /// </summary>
        private TipoConteudoSerial ClassificarTipoConteudoSerial(string linhaTrim)
        {
            if (string.IsNullOrEmpty(linhaTrim)) return TipoConteudoSerial.NaoReconhecido;

            bool ehJson = ClassificarConteudoRecebidoComoJson(linhaTrim);
            if (ehJson)
            {
                if (EhRespostaJson(linhaTrim))
                {
                    return TipoConteudoSerial.RespostaComando;
                }
                if (EhComandoJson(linhaTrim))
                {
                    return TipoConteudoSerial.Comando;
                }
                return TipoConteudoSerial.InfoTelemetria;
            }

            if (EhComandoTextoPuro(linhaTrim))
            {
                return TipoConteudoSerial.Comando;
            }

            return TipoConteudoSerial.NaoReconhecido;
        }

        private bool EhRespostaJson(string jsonTrim)
        {
            return JsonContemChaveDeNivelRaiz(jsonTrim, "ok");
        }

        private bool EhComandoJson(string jsonTrim)
        {
            // Keeps the method correct when called alone; through ClassificarTipoConteudoSerial an
            // "ok" line never gets here.
            if (JsonContemChaveDeNivelRaiz(jsonTrim, "ok")) return false;
            return JsonContemChaveDeNivelRaiz(jsonTrim, "op");
        }

        /// <summary>
        /// Walks the text tracking nesting depth and whether it is inside a string. A quote at
        /// depth 1 outside a string is read as a candidate name: its end is found, and it counts as
        /// a key only if the next non-space character is ':' and the name matches
        /// case-insensitively. Example: {"data":{"ok":1}} puts "ok" at depth 2, so the result is
        /// false. Names are compared raw, without decoding escapes.
        /// </summary>
        private bool JsonContemChaveDeNivelRaiz(string jsonTrim, string chave)
        {
            if (string.IsNullOrEmpty(jsonTrim) || string.IsNullOrEmpty(chave)) return false;

            int profundidade = 0;
            bool emString = false;
            bool proximoEscapado = false;

            for (int i = 0; i < jsonTrim.Length; i++)
            {
                char c = jsonTrim[i];
                if (proximoEscapado)
                {
                    proximoEscapado = false;
                    continue;
                }
                // A backslash outside a string is ordinary text and escapes nothing.
                if (c == '\\' && emString)
                {
                    proximoEscapado = true;
                    continue;
                }
                if (c == '"')
                {
                    if (!emString && profundidade == 1)
                    {
                        int posFim = LocalizarFimDeString(jsonTrim, i);
                        if (posFim > i)
                        {
                            string nome = jsonTrim.Substring(i + 1, posFim - i - 1);
                            int posDepoisDoFim = ProximoNaoEspaco(jsonTrim, posFim + 1);
                            if (posDepoisDoFim >= 0 && jsonTrim[posDepoisDoFim] == ':'
                                && string.Equals(nome, chave, StringComparison.OrdinalIgnoreCase))
                            {
                                return true;
                            }
                            // Jumps past the whole string without toggling emString, because the
                            // closing quote has already been consumed; this also covers string
                            // values at depth 1.
                            i = posFim;
                            continue;
                        }
                    }
                    // Reached for strings at other depths and for an unterminated string at depth
                    // 1 (posFim -1), which toggles the in-string state.
                    emString = !emString;
                    continue;
                }
                if (emString) continue;

                if (c == '{' || c == '[') profundidade++;
                else if (c == '}' || c == ']') profundidade--;
            }
            return false;
        }

        /// <summary>
        /// Returns the index of the closing quote, skipping any character that follows a backslash.
        /// For the text "a\"b" plus a closing quote, the escaped quote is skipped. Returns -1 when
        /// the string never closes.
        /// </summary>
        private int LocalizarFimDeString(string s, int indiceAspasAbertura)
        {
            bool escapado = false;
            for (int i = indiceAspasAbertura + 1; i < s.Length; i++)
            {
                char c = s[i];
                if (escapado)
                {
                    escapado = false;
                    continue;
                }
                if (c == '\\')
                {
                    escapado = true;
                    continue;
                }
                if (c == '"') return i;
            }
            return -1;
        }

        /// <summary>
        /// Returns -1 when only whitespace remains up to the end.
        /// </summary>
        private int ProximoNaoEspaco(string s, int inicio)
        {
            for (int i = inicio; i < s.Length; i++)
            {
                if (!char.IsWhiteSpace(s[i])) return i;
            }
            return -1;
        }

        /// <summary>
        /// Only the first token is compared, case-insensitively: first against exact names, then
        /// against prefixes. "set_freq=868" gives the token "set_freq", which matches the prefix
        /// "SET_". "PINGX" matches neither list and is not a command. Both arrays are rebuilt on
        /// every call.
        /// </summary>
        private bool EhComandoTextoPuro(string linhaTrim)
        {
            if (string.IsNullOrEmpty(linhaTrim)) return false;
            char primeiro = linhaTrim[0];
            if (primeiro == '{' || primeiro == '[') return false;

            string primeiroToken = ExtrairPrimeiroTokenComando(linhaTrim);
            if (string.IsNullOrEmpty(primeiroToken)) return false;

            string[] igualaExato = new string[]
            {
                "PING", "REBOOT", "TEMP", "SOC_TEMP", "STATS", "FLUSH_ESTADO",
                COMANDO_IDENTIDADE_RECEPTOR_DISP_DISP, "DUMP_STATS",
                "FEATURES_ON", "FEATURES_OFF", "POWER_STATUS",
                "METRICS", "METRICS_PROM", "METRICS_RESET", "METRICS_STATUS",
                "APPLY_LORA",
                "WIFI_STATUS", "WIFI_CONNECT", "WIFI_PORTAL_ON", "WIFI_PORTAL_OFF",
                "BLE_STATUS",
                "154_STATUS", "IEEE154_STATUS",
                "UPLINK_STATUS", "UPLINK_TEST",
                "DOWNLINK_STATUS", "DOWNLINK_POLL",
                "SLEEP_STATUS", "SLEEP_NOW",
                "OTA_STATUS", "OTA_CONFIRM", "OTA_ROLLBACK", "OTA_ROLLBACK_STATUS",
                "ACK_STATUS", "GUARD_STATUS", "GUARD_RESET_EST",
                "CRYPT_STATUS",
                "CANAL_STATUS", "CANAL_PAISES",
                "PERM_OPEN", "PERM_LOCK", "PERM_STATUS",
                "LOG_DUMP", "LOG_CLEAR",
                "SHOW_PROFILE"
            };
            foreach (string cmd in igualaExato)
            {
                if (string.Equals(primeiroToken, cmd, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }

            string[] prefixos = new string[]
            {
                "SET_", "SAVE_", "RESET_",
                "SLEEP_", "SLEEP_INHIBIT",
                "WIFI_", "BLE_", "OTA_", "ACK_", "GUARD_", "CRYPT_",
                "CANAL_", "PERM_", "LOG_",
                "METRICS_", "UPLINK_", "DOWNLINK_",
                "IEEE154_", "154_"
            };
            foreach (string prefixo in prefixos)
            {
                if (primeiroToken.StartsWith(prefixo, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The token ends at the first '=', space or tab. "WIFI_CONNECT ssid" gives "WIFI_CONNECT",
        /// and "=x" gives an empty token, which the caller rejects.
        /// </summary>
        private string ExtrairPrimeiroTokenComando(string linhaTrim)
        {
            if (string.IsNullOrEmpty(linhaTrim)) return string.Empty;

            int tam = linhaTrim.Length;
            for (int i = 0; i < linhaTrim.Length; i++)
            {
                char c = linhaTrim[i];
                if (c == '=' || c == ' ' || c == '\t')
                {
                    tam = i;
                    break;
                }
            }
            return linhaTrim.Substring(0, tam);
        }

        /// <summary>
        /// A structural check, not a full parse. The first and last characters must form a {} or []
        /// pair, braces and brackets are counted separately and must never go negative, and no
        /// string may be left open. {"a":"}"} passes because the brace inside quotes is ignored,
        /// while "{abc}" also passes because content is not validated.
        /// </summary>
        private bool ClassificarConteudoRecebidoComoJson(string texto)
        {
            if (string.IsNullOrEmpty(texto)) return false;

            char primeiro = texto[0];
            char ultimo = texto[texto.Length - 1];

            bool iniciaObjeto = primeiro == '{' && ultimo == '}';
            bool iniciaArray = primeiro == '[' && ultimo == ']';
            if (!iniciaObjeto && !iniciaArray) return false;

            int balancoChaves = 0;
            int balancoColchetes = 0;
            bool dentroDeString = false;
            bool proximoCarEscapado = false;

            for (int i = 0; i < texto.Length; i++)
            {
                char c = texto[i];

                if (proximoCarEscapado)
                {
                    proximoCarEscapado = false;
                    continue;
                }
                if (c == '\\' && dentroDeString)
                {
                    proximoCarEscapado = true;
                    continue;
                }
                if (c == '"')
                {
                    dentroDeString = !dentroDeString;
                    continue;
                }

                if (dentroDeString) continue;

                if (c == '{') balancoChaves++;
                else if (c == '}') balancoChaves--;
                else if (c == '[') balancoColchetes++;
                else if (c == ']') balancoColchetes--;

                if (balancoChaves < 0 || balancoColchetes < 0) return false;
            }

            if (dentroDeString) return false;
            if (balancoChaves != 0 || balancoColchetes != 0) return false;

            return true;
        }

        /// <summary>
        /// When called off the UI thread, it posts itself through BeginInvoke and returns at once.
        /// Posts from one thread run in queue order, so line order is kept. On the UI thread it
        /// prepares the boxes, appends, scrolls to the end and mirrors the line into the 4X view as
        /// unrecognised.
        /// </summary>
        private void AnexarTextoRecebidoSecundario(string texto)
        {
            if (string.IsNullOrEmpty(texto)) return;
            if (txtRecebeInfoCOMSecundario == null) return;

            try
            {
                if (txtRecebeInfoCOMSecundario.IsDisposed) return;

                if (txtRecebeInfoCOMSecundario.InvokeRequired)
                {
                    txtRecebeInfoCOMSecundario.BeginInvoke(new Action<string>(AnexarTextoRecebidoSecundario), texto);
                    return;
                }

                GarantirConfiguracaoTextBoxesSerial();
                txtRecebeInfoCOMSecundario.AppendText(texto);
                RolarTextBoxParaFim(txtRecebeInfoCOMSecundario);
                AoAnexarLinhaSerial4X(TipoConteudoSerial.NaoReconhecido, texto);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Uses the same thread hand-off as AnexarTextoRecebidoSecundario, then appends to the
        /// command box and mirrors the line as a command.
        /// </summary>
        private void AnexarTextoComando(string texto)
        {
            if (string.IsNullOrEmpty(texto)) return;
            if (txtComando == null) return;

            try
            {
                if (txtComando.IsDisposed) return;

                if (txtComando.InvokeRequired)
                {
                    txtComando.BeginInvoke(new Action<string>(AnexarTextoComando), texto);
                    return;
                }

                GarantirConfiguracaoTextBoxesSerial();
                txtComando.AppendText(texto);
                RolarTextBoxParaFim(txtComando);
                AoAnexarLinhaSerial4X(TipoConteudoSerial.Comando, texto);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Uses the same thread hand-off, then appends to the response box; the mirror call here is
        /// the route that also displays the response separately in the 4X view.
        /// </summary>
        private void AnexarTextoRespostaComando(string texto)
        {
            if (string.IsNullOrEmpty(texto)) return;
            if (txtRespostaComando == null) return;

            try
            {
                if (txtRespostaComando.IsDisposed) return;

                if (txtRespostaComando.InvokeRequired)
                {
                    txtRespostaComando.BeginInvoke(new Action<string>(AnexarTextoRespostaComando), texto);
                    return;
                }

                GarantirConfiguracaoTextBoxesSerial();
                txtRespostaComando.AppendText(texto);
                RolarTextBoxParaFim(txtRespostaComando);
                AoAnexarLinhaSerial4X(TipoConteudoSerial.RespostaComando, texto);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Double-checked flag. The unlocked check skips the lock after the first run, and the flag
        /// is set only after all four boxes are configured, so no caller sees it as true early.
        /// </summary>
        private void GarantirConfiguracaoTextBoxesSerial()
        {
            if (_textBoxesSerialConfigurados) return;

            lock (_lockConfigTextBoxesSerial)
            {
                if (_textBoxesSerialConfigurados) return;

                AplicarPropriedadesScrollTextBox(txtComando);
                AplicarPropriedadesScrollTextBox(txtRespostaComando);
                AplicarPropriedadesScrollTextBox(txtRecebeInfoCOM);
                AplicarPropriedadesScrollTextBox(txtRecebeInfoCOMSecundario);

                _textBoxesSerialConfigurados = true;
            }
        }

        /// <summary>
        /// Forces multiline, a vertical scrollbar, word wrap and read-only mode, writing each
        /// property only when it differs so that repeat calls change nothing. A null or disposed
        /// box is skipped.
        /// </summary>
        private void AplicarPropriedadesScrollTextBox(TextBox alvo)
        {
            if (alvo == null) return;
            try
            {
                if (alvo.IsDisposed) return;

                if (!alvo.Multiline) alvo.Multiline = true;
                if (alvo.ScrollBars != ScrollBars.Vertical) alvo.ScrollBars = ScrollBars.Vertical;
                if (!alvo.WordWrap) alvo.WordWrap = true;
                if (!alvo.ReadOnly) alvo.ReadOnly = true;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Putting an empty selection at the end of the text and calling ScrollToCaret keeps the
        /// newest appended line in view.
        /// </summary>
        private void RolarTextBoxParaFim(TextBox alvo)
        {
            if (alvo == null) return;
            try
            {
                if (alvo.IsDisposed) return;
                alvo.SelectionStart = alvo.TextLength;
                alvo.SelectionLength = 0;
                alvo.ScrollToCaret();
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region ConfiguraçãoViaUsb_DescobertaImpetuosaDeEntradas

        private static readonly decimal LIMITE_DIFERENCA_DA_NOMINAL = 0.10m;
        private static readonly decimal ESPESSURA_MAXIMA_DO_BANCO = 99999999m;

        /// <summary>
        /// Static, so it is shared by every instance of the form. The outer key compares
        /// case-insensitively, and each inner map is keyed by input number.
        /// </summary>
        private static readonly Dictionary<string, Dictionary<short, string>> mApelidosEntrada4X =
            new Dictionary<string, Dictionary<short, string>>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Matches a lowercase quoted key that is either "cal_" followed by letters or underscores,
        /// or "sonda", then an optional '_', one or two captured digits and an optional "_tipo".
        /// Examples: "cal_offset_3" captures "3" and "sonda12_tipo" captures "12".
        /// </summary>
        private static readonly Regex mChaveCalibracao4X = new Regex(
            "\"(?:cal_[a-z_]+?|sonda)_?(\\d{1,2})(?:_tipo)?\"",
            RegexOptions.CultureInvariant);

        #endregion

        #region ConfiguraçãoSerial_LeituraSemReset

        private static readonly bool ELEICAO_PORTA_COM_POR_CONTEUDO = true;
        private static readonly bool ABRIR_PORTA_COM_SEM_RESET = true;
        private static readonly bool PROMOCAO_PORTA_RECEPTOR = true;
        private static readonly bool ABRIR_PORTA_COM_FORA_DA_TELA = true;

        private sealed class VinculoDispositivoOutroRegistro
        {
            public long IdRegistro { get; set; }
            public string NomeSonda { get; set; }
        }

        /// <summary>
        /// Each candidate port gets its own text buffer and list of pending lines, created with the
        /// instance and never replaced.
        /// </summary>
        private class EstadoPortaCandidataCOM
        {
            public readonly StringBuilder Buffer = new StringBuilder();
            public readonly List<string> LinhasPendentes = new List<string>();
        }

        /// <summary>
        /// Holds the chosen port's name, the reason it was chosen and any content received but not
        /// yet processed.
        /// </summary>
        private class ResultadoEleicaoPortaCOM
        {
            public string NomePorta { get; set; }
            public string Motivo { get; set; }
            public string ConteudoPendente { get; set; }
        }

        /// <summary>
        /// Tracks one attempt to open a port: the port object, the task doing the open, and whether
        /// the attempt finished or ran out of time.
        /// </summary>
        private sealed class TentativaAberturaCOM
        {
            public string Nome;
            public SerialPort Porta;
            public Task Tarefa;
            public bool Concluida;
            public bool Expirou;
        }

        #endregion

        internal partial class classCadastroNovoDispositivo
        {
            public classCadastroNovoDispositivo() { }
        }

        /// <summary>
        /// Public, static and writable, so a change affects every user of the value.
        /// </summary>
        public static int ROW_HEIGTH = 20;


        /// <summary>
        /// Copies id and codigo into the two order text boxes; it sets control text directly, so it
        /// must run on the UI thread.
        /// </summary>
        private void PreencherOrdemCompra(string id, string codigo, string nomeCliente)
        {
            this.txtIdOrdemCompra.Text = id;
            this.txtOrdemCompra.Text = codigo;
        }
    }
}
