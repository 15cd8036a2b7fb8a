/*
 * Runs the serial side of the form. It elects which open COM port is the active one by what each
 * port sends, writes command lines through it, and exposes it to the gateway and reader screens
 * through ICanalConfiguracaoDispositivo. Incoming text enters ProcessarDadosRecebidosPortaCOM. The
 * active port's text is routed straight on. Candidate ports are buffered and scanned for a
 * receiver packet until one wins or a timer elects a fallback, and observed ports are evaluated
 * again. The active port, the candidate and observed sets, the fallback ports and the election
 * window are all read and changed under _lockPortaCOM, while announcing and routing happen outside
 * it. Under Mono, a 100 ms timer polls the ports in place of DataReceived.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LANLENOR.Class;

namespace LANLENOR
{
    public partial class frmCadastroNovoDispositivo : Form, IFormularioTraduzivel, ICanalConfiguracaoDispositivo
    {
        #region Canal de configuração (ICanalConfiguracaoDispositivo)

        /// <summary>Cada linha recebida na porta ativa, crua, para as telas de gateway e reader.</summary>
        public event Action<string> LinhaSerialRecebida;

        /// <summary>O nome da porta ativa; vazio sem porta.</summary>
        public string PortaAtual
        {
            get
            {
                // The lock keeps the name and open state consistent with an election that may be
                // swapping _portaCOMAtiva on another thread.
                lock (_lockPortaCOM)
                {
                    return _portaCOMAtiva != null ? _portaCOMAtiva.PortName : string.Empty;
                }
            }
        }

        public bool PortaAberta
        {
            get
            {
                lock (_lockPortaCOM)
                {
                    return _portaCOMAtiva != null && _portaCOMAtiva.IsOpen;
                }
            }
        }

        public bool EnviarLinhaConfiguracao(string linha)
        {
            return EnviarComandoSerialPortaAtiva(linha);
        }

        /// <summary>Enquanto houver sessão aberta, a porta ativa não muda e os comandos digitados esperam.</summary>
        public void IniciarSessaoConfiguracao()
        {
            // The count is changed with Interlocked, so sessions opened and closed from different
            // threads are not lost. Nested sessions each need their own
            // EncerrarSessaoConfiguracao.
            Interlocked.Increment(ref _sessoesConfiguracaoAbertas);
        }

        public void EncerrarSessaoConfiguracao()
        {
            Interlocked.Decrement(ref _sessoesConfiguracaoAbertas);
        }

        private void NotificarLinhaConfiguracao(string linha)
        {
            // Copying the delegate first keeps an unsubscribe between the check and the call from
            // leaving a null. Listeners run on the thread that received the data.
            Action<string> ouvintes = LinhaSerialRecebida;
            if (ouvintes != null) ouvintes(linha);
        }

        #endregion

        #region Eleição da porta pelo conteúdo

        /// <summary>
        /// Cada porta aberta fala por si: a primeira que mostra um pacote recebido pelo receptor
        /// (com RSSI/SNR) vira a ativa. Sem receptor na janela de eleição, a porta que mandou JSON (ou,
        /// sem ela, texto) fica ativa de reserva e as outras seguem em observação. Só a ativa chega às
        /// caixas e às telas de configuração.
        /// </summary>
        private void ProcessarDadosRecebidosPortaCOM(SerialPort porta, string dados)
        {
            ResultadoEleicaoPortaCOM eleicao;
            // Which case applies is decided under the lock. The work for the active port and for
            // announcing happens after it is released.
            lock (_lockPortaCOM)
            {
                // Text from the active port needs no evaluation. A null result here means route it
                // as is.
                if (ReferenceEquals(porta, _portaCOMAtiva))
                {
                    eleicao = null;
                }
                else if (_portasCOMObservadas.Contains(porta))
                {
                    // For an observed port, null means nothing changed and the text is dropped.
                    eleicao = AvaliarPortaObservadaCOM(porta, dados);
                    if (eleicao == null) return;
                }
                else if (_portaCOMAtiva == null && _portasCOMCandidatas.Contains(porta))
                {
                    eleicao = AvaliarPortaCandidataCOM(porta, dados);
                    if (eleicao == null) return;
                }
                else
                {
                    return;
                }
            }
            if (eleicao == null)
            {
                RotearConteudoRecebidoSerial(dados);
                return;
            }
            AnunciarEleicaoCOM(eleicao);
        }

        private ResultadoEleicaoPortaCOM AvaliarPortaCandidataCOM(SerialPort porta, string dados)
        {
            // State left over from ports outside the current round is discarded before this port's
            // state is fetched.
            DescartarEstadoPortasForaDaRodada();
            EstadoPortaCandidataCOM estado = ObterEstadoPortaCandidata(porta);
            // Only complete lines are taken out. The leftover partial line stays in the buffer,
            // whose length is then capped.
            estado.Buffer.Append(dados);
            List<string> linhas = ExtrairLinhasCompletasPortaCandidata(estado.Buffer);
            LimitarBufferPortaCandidata(estado.Buffer);
            // The first candidate data of a round opens the window and starts a one-shot timer at
            // window plus margin. Timeout.Infinite as the period makes it fire once.
            if (!_inicioJanelaEleicaoUtc.HasValue)
            {
                _inicioJanelaEleicaoUtc = DateTime.UtcNow;
                DescartarTimerPlanoBEleicaoCOM();
                _timerPlanoBEleicaoCOM = new System.Threading.Timer(AoTerminarJanelaEleicaoCOM, null,
                    JANELA_ELEICAO_RECEPTOR_MS + MARGEM_TIMER_ELEICAO_MS, Timeout.Infinite);
            }
            bool receptor = false;
            foreach (string linha in linhas)
            {
                // Every line is kept as pending, so if this port wins, what it sent before winning
                // still reaches the boxes.
                GuardarLinhaPendente(estado, linha);
                if (EhPacoteRecebidoPorReceptor(linha))
                {
                    receptor = true;
                }
                else if (linha.TrimStart().StartsWith("{", StringComparison.Ordinal))
                {
                    // Only the first port to send JSON, and below only the first to send text,
                    // become fallbacks. Later ports never replace them, and a receiver line never
                    // counts as JSON.
                    if (_portaPlanoBJson == null) _portaPlanoBJson = porta;
                }
                else if (_portaPlanoBTexto == null)
                {
                    _portaPlanoBTexto = porta;
                }
            }
            // A receiver packet wins at once, as a non-fallback election that closes the other
            // candidates.
            return receptor ? ElegerPortaCOM(porta, "receptor: chegou pacote com RSSI/SNR", false) : null;
        }

        /// <summary>Fim da janela sem receptor: a reserva assume; as demais ficam em observação.</summary>
        private void AoTerminarJanelaEleicaoCOM(object estado)
        {
            ResultadoEleicaoPortaCOM eleicao = null;
            lock (_lockPortaCOM)
            {
                // A closed screen or an already elected port leaves the timer nothing to do.
                if (_telaFechadaCOM || _portaCOMAtiva != null)
                {
                    return;
                }
                // A JSON port is preferred over a text port, but it must still be a candidate.
                SerialPort reserva = _portaPlanoBJson ?? _portaPlanoBTexto;
                if (reserva != null && _portasCOMCandidatas.Contains(reserva))
                {
                    // The reason uses whole seconds by integer division. A 5500 ms window reads
                    // "sem receptor em 5 s: porta com JSON".
                    eleicao = ElegerPortaCOM(reserva, "sem receptor em " + JANELA_ELEICAO_RECEPTOR_MS / 1000
                        + " s: porta com " + (ReferenceEquals(reserva, _portaPlanoBJson) ? "JSON" : "texto"), true);
                }
                else
                {
                    // Nothing spoke: the next data that arrives opens a new window.
                    _inicioJanelaEleicaoUtc = null;
                }
            }
            if (eleicao != null)
            {
                AnunciarEleicaoCOM(eleicao);
            }
        }

        private ResultadoEleicaoPortaCOM ElegerPortaCOM(SerialPort porta, string motivo, bool reserva)
        {
            EstadoPortaCandidataCOM estado = ObterEstadoPortaCandidata(porta);
            // Pending lines are joined with "\n", followed by the partial buffer. Lines "a" and
            // "b" with buffer "c" give "a\nb\nc". With no pending lines, only the buffer is passed
            // on.
            string pendente = estado.LinhasPendentes.Count > 0
                ? string.Join("\n", estado.LinhasPendentes) + "\n" + estado.Buffer
                : estado.Buffer.ToString();
            _portaCOMAtiva = porta;
            // A fallback keeps the other candidates watched, so a receiver that speaks later can
            // still be found. A receiver election closes the rest.
            if (reserva)
            {
                ManterCandidatasEmObservacaoCOM(porta);
            }
            else
            {
                FecharPortasCandidatasExceto(porta);
            }
            // The election state and any half-routed fragment are cleared, so old partial lines do
            // not mix with the new port's text.
            LimparEstadoEleicaoCOM();
            DescartarFragmentoRoteamentoSerialCOM();
            return new ResultadoEleicaoPortaCOM { NomePorta = porta.PortName, Motivo = motivo, ConteudoPendente = pendente };
        }

        private void AnunciarEleicaoCOM(ResultadoEleicaoPortaCOM eleicao)
        {
            // The info line is written before the pending content, so the log shows which port the
            // following text came from.
            AnexarTextoRecebido("[INFO] Porta ativa identificada: " + eleicao.NomePorta + " (" + eleicao.Motivo + ")" + Environment.NewLine);
            RotearConteudoRecebidoSerial(eleicao.ConteudoPendente);
            if (!IsDisposed && IsHandleCreated)
            {
                // The bar and the receiver identity are refreshed on the UI thread, and skipped
                // once the form is disposed or has no handle.
                BeginInvoke((Action)(() => { AtualizarBarra4X(); GarantirIdentidadeReceptorDispDisp(); }));
            }
        }

        private void DescartarTimerPlanoBEleicaoCOM()
        {
            // The field is cleared before Dispose, so code running meanwhile sees no timer rather
            // than a disposed one.
            System.Threading.Timer timer = _timerPlanoBEleicaoCOM;
            _timerPlanoBEleicaoCOM = null;
            if (timer != null)
            {
                timer.Dispose();
            }
        }

        private void FecharPortasCandidatasExceto(SerialPort manter)
        {
            lock (_lockPortaCOM)
            {
                // Every other candidate is closed, and the set is reduced to the kept port alone.
                foreach (SerialPort porta in _portasCOMCandidatas)
                {
                    if (!ReferenceEquals(porta, manter))
                    {
                        FecharPortaSerialCOM(porta, "frmCadastroNovoDispositivo.FecharPortasCandidatasExceto");
                    }
                }
                _portasCOMCandidatas.Clear();
                _portasCOMCandidatas.Add(manter);
            }
        }

        /// <summary>Pacote que o receptor recebeu pelo rádio: traz a análise da recepção (RSSI/SNR).</summary>
        private static bool EhPacoteRecebidoPorReceptor(string linha)
        {
            // The key is matched with its quotes, so only a JSON key or string equal to it counts,
            // not the bare word inside other text. Null is never a receiver packet.
            return linha != null && linha.IndexOf("\"" + CHAVE_PACOTE_RECEBIDO_RECEPTOR + "\"", StringComparison.Ordinal) >= 0;
        }

        /// <summary>DTR e RTS descem antes de fechar, para a placa não reiniciar.</summary>
        private static void BaixarLinhasControleAntesDeFechar(SerialPort porta)
        {
            try
            {
                // Only an open port is touched. Errors are logged and not thrown, so the close
                // that follows still runs.
                if (porta != null && porta.IsOpen)
                {
                    porta.DtrEnable = false;
                    porta.RtsEnable = false;
                }
            }
            catch (Exception ex)
            {
                ErroHelper.Registrar(ex, "frmCadastroNovoDispositivo.BaixarLinhasControleAntesDeFechar");
            }
        }

        #endregion

        /// <summary>
        /// Polling timer, created only under Mono.
        /// </summary>
        private System.Threading.Timer _leituraPortasCOM;
        /// <summary>
        /// Reentry flag: 1 while a poll is running, 0 otherwise.
        /// </summary>
        private int _lendoPortasCOM;

        /// <summary>O Mono nunca dispara SerialPort.DataReceived: nele, as portas abertas são lidas aqui.</summary>
        private void IniciarLeituraPortasCOM()
        {
            // Polling starts once, and only when the Mono.Runtime type exists.
            if (_leituraPortasCOM != null || Type.GetType("Mono.Runtime") == null)
            {
                return;
            }
            // The timer first fires after 100 ms and then every 100 ms. It is disposed when the
            // form closes.
            _leituraPortasCOM = new System.Threading.Timer(LerPortasCOM, null, 100, 100);
            FormClosed += (s, e) => _leituraPortasCOM.Dispose();
        }

        private void LerPortasCOM(object estado)
        {
            // Exchange sets the flag and returns its old value, so a tick that overlaps a slow
            // poll returns at once.
            if (Interlocked.Exchange(ref _lendoPortasCOM, 1) == 1)
            {
                return;
            }
            try
            {
                List<SerialPort> portas;
                lock (_lockPortaCOM)
                {
                    // The ports are copied under the lock, so OnSerialDataReceived runs without
                    // holding it while the sets keep changing.
                    portas = new List<SerialPort>(_portasCOMCandidatas);
                    portas.AddRange(_portasCOMObservadas);
                }
                foreach (SerialPort porta in portas)
                {
                    try
                    {
                        // Only ports with bytes waiting are read, and the event args are null
                        // here.
                        if (porta.IsOpen && porta.BytesToRead > 0) OnSerialDataReceived(porta, null);
                    }
                    catch (Exception)
                    {
                        // A port closed under the read is dropped by the detection.
                    }
                }
            }
            finally
            {
                // The flag is released in finally, so one failing poll does not block every later
                // tick.
                Interlocked.Exchange(ref _lendoPortasCOM, 0);
            }
        }

        #region Comandos pela porta ativa

        /// <summary>Uma linha terminada em \n para a porta ativa; false sem porta aberta ou se a escrita falha.</summary>
        private bool EnviarComandoSerialPortaAtiva(string texto)
        {
            lock (_lockPortaCOM)
            {
                // No port or a closed port returns false without writing anything.
                if (_portaCOMAtiva == null || !_portaCOMAtiva.IsOpen)
                {
                    return false;
                }
                try
                {
                    // Writing under the lock keeps an election from swapping the port mid-write.
                    // Null text sends just "\n".
                    _portaCOMAtiva.Write((texto ?? string.Empty) + "\n");
                    return true;
                }
                catch (Exception ex)
                {
                    ErroHelper.Registrar(ex, "frmCadastroNovoDispositivo.EnviarComandoSerialPortaAtiva");
                    return false;
                }
            }
        }

        private void EcoarComandoEnviadoNaInterface(string comando)
        {
            AnexarTextoComando(comando + Environment.NewLine);
        }

        private void LimparCampoComandoSerial()
        {
            txtComandoSerial.Clear();
            // The box is emptied and focused, ready for the next command.
            txtComandoSerial.Focus();
        }

        /// <summary>JSON indentado; com erro, null e o motivo em erro.</summary>
        private static string FormatarJson(string texto, out string erro)
        {
            try
            {
                erro = null;
                // JToken.Parse accepts any JSON value, not only objects. Only JsonException is
                // caught, and erro is null on success.
                return JToken.Parse(texto).ToString(Formatting.Indented);
            }
            catch (JsonException ex)
            {
                erro = ex.Message;
                return null;
            }
        }

        /// <summary>Os títulos das quatro caixas da porta serial, com a dica do que cada uma recebe.</summary>
        private void CriarTitulosPortaSerial()
        {
            // The tooltip belongs to components, so it is disposed with the form.
            _toolTipTitulosSerial = new ToolTip(components);
            lblTituloComando = NovoTituloPortaSerial("lblTituloComando", txtComando);
            lblTituloRespostas = NovoTituloPortaSerial("lblTituloRespostas", txtRespostaComando);
            lblTituloRecebidos = NovoTituloPortaSerial("lblTituloRecebidos", txtRecebeInfoCOM);
            lblTituloOutrasMensagens = NovoTituloPortaSerial("lblTituloOutrasMensagens", txtRecebeInfoCOMSecundario);
            AtualizarTitulosPortaSerial();
        }

        private Label NovoTituloPortaSerial(string nome, TextBox caixa)
        {
            Label titulo = new Label { Name = nome, AutoSize = true };
            // The title sits 18 px above its box, clamped at 0. It is added to the box's parent so
            // it shares that container.
            titulo.Location = new System.Drawing.Point(caixa.Left, Math.Max(0, caixa.Top - 18));
            caixa.Parent.Controls.Add(titulo);
            return titulo;
        }

        private void AtualizarTitulosPortaSerial()
        {
            foreach (Label titulo in new[] { lblTituloComando, lblTituloRespostas, lblTituloRecebidos, lblTituloOutrasMensagens })
            {
                // Keys come from the label name. lblTituloComando reads
                // "frmCadastroNovoDispositivo_lblTituloComando_Text" for its text and the matching
                // "_Dica" key for its tooltip.
                titulo.Text = LanguageManager.T("frmCadastroNovoDispositivo_" + titulo.Name + "_Text");
                _toolTipTitulosSerial.SetToolTip(titulo, LanguageManager.T("frmCadastroNovoDispositivo_" + titulo.Name + "_Dica"));
            }
        }

        #endregion
    }
}
