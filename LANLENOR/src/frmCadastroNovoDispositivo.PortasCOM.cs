/*
 * Chooses which serial port the form listens to and keeps that choice current as ports are plugged
 * in or removed. Ports are opened on background tasks with a time limit and become candidates.
 * When the winning port is only a fallback, the other open ports stay under observation, and the
 * first one that shows a packet received by a receptor is promoted to active. The candidate list,
 * observed set and pending-open collections are shared and guarded by _lockPortaCOM, while the
 * receptor identity has its own lock. Once a port is active, its receptor identity is requested
 * with a configuration command and parsed from the JSON reply to fill the receptor column of the
 * available-devices grid.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Drawing.Drawing2D;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml.Linq;
using LANLENOR.Class;
using Npgsql;
using ScottPlot.Plottables;

namespace LANLENOR
{
    public partial class frmCadastroNovoDispositivo : Form, IFormularioTraduzivel, LANLENOR.ICanalConfiguracaoDispositivo
    {
        #region Variáveis
        public double ChildFormOpacity { get; set; }
        public bool PanelEditVisible { get; set; }
        public bool PanelToolStripVisible { get; set; }
        public string DistanciaSondaPlano { get; set; }
        public int TotalSondasProjeto { get; set; }
        public bool HidePanel { get; set; }
        #endregion

        #region COM

        /// <summary>
        /// Returns the election state for this port, creating and storing a new one on first use or
        /// when a null entry was stored. Callers can therefore mutate the result without a null
        /// check.
        /// </summary>
        private EstadoPortaCandidataCOM ObterEstadoPortaCandidata(SerialPort porta)
        {
            EstadoPortaCandidataCOM estado;
            if (!_estadoPortasCandidatasCOM.TryGetValue(porta, out estado) || estado == null)
            {
                estado = new EstadoPortaCandidataCOM();
                _estadoPortasCandidatasCOM[porta] = estado;
            }

            return estado;
        }

        /// <summary>
        /// Moves every complete line, up to and including the last '\n', out of the buffer and
        /// leaves the trailing partial line for the next chunk. Example: "A\r\nB\n\nC" returns
        /// ["A","B"] and leaves "C" in the buffer. With no '\n' at all, nothing is consumed and the
        /// list is empty.
        /// </summary>
        private static List<string> ExtrairLinhasCompletasPortaCandidata(StringBuilder buffer)
        {
            List<string> linhas = new List<string>();
            string texto = buffer.ToString();
            int ultimaLinhaCompleta = texto.LastIndexOf('\n');
            if (ultimaLinhaCompleta < 0)
            {
                return linhas;
            }

            string completo = texto.Substring(0, ultimaLinhaCompleta + 1);
            buffer.Remove(0, ultimaLinhaCompleta + 1);
            // "\r\n" is listed before "\n" so a CRLF ending leaves no stray '\r' on the line. The
            // empty entry after the final '\n' and any blank or whitespace-only lines are dropped
            // by the check below.
            foreach (string linha in completo.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None))
            {
                if (linha.Trim().Length == 0)
                {
                    continue;
                }

                linhas.Add(linha);
            }

            return linhas;
        }

        /// <summary>
        /// Keeps only the 200 newest pending lines per port: adding the 201st drops the oldest, so
        /// a noisy port cannot grow this list without bound.
        /// </summary>
        private void GuardarLinhaPendente(EstadoPortaCandidataCOM estado, string linha)
        {
            estado.LinhasPendentes.Add(linha);
            if (estado.LinhasPendentes.Count > 200)
            {
                estado.LinhasPendentes.RemoveAt(0);
            }
        }

        /// <summary>
        /// Caps a partial-line buffer. Once it exceeds 32768 chars it is cut to its newest 16384,
        /// so 40000 chars lose the first 23616. Cutting to half rather than to the limit means the
        /// trim does not run again on every small append.
        /// </summary>
        private static void LimitarBufferPortaCandidata(StringBuilder buffer)
        {
            const int MaxBuffer = 32768;
            const int KeepBuffer = 16384;

            if (buffer.Length <= MaxBuffer)
            {
                return;
            }

            buffer.Remove(0, buffer.Length - KeepBuffer);
        }

        /// <summary>
        /// Drops election state for ports that are no longer candidates. Keys are collected first
        /// because removing from the dictionary while enumerating its Keys would throw.
        /// </summary>
        private void DescartarEstadoPortasForaDaRodada()
        {
            List<SerialPort> remover = new List<SerialPort>();
            foreach (SerialPort porta in _estadoPortasCandidatasCOM.Keys)
            {
                if (_portasCOMCandidatas.Contains(porta))
                {
                    continue;
                }
                remover.Add(porta);
            }

            foreach (SerialPort porta in remover)
            {
                _estadoPortasCandidatasCOM.Remove(porta);
            }

            // If either plan-B port (text or JSON) has left the round, both are reset together
            // with the election window start and its timer, so the fallback pair is not left
            // pointing at a port that is gone.
            if ((_portaPlanoBTexto != null && !_portasCOMCandidatas.Contains(_portaPlanoBTexto)) ||
                (_portaPlanoBJson != null && !_portasCOMCandidatas.Contains(_portaPlanoBJson)))
            {
                _portaPlanoBTexto = null;
                _portaPlanoBJson = null;
                _inicioJanelaEleicaoUtc = null;
                DescartarTimerPlanoBEleicaoCOM();
            }
        }

        /// <summary>
        /// Resets the whole election: all per-port state, both plan-B ports, the window start and
        /// the plan-B timer.
        /// </summary>
        private void LimparEstadoEleicaoCOM()
        {
            _estadoPortasCandidatasCOM.Clear();
            _portaPlanoBTexto = null;
            _portaPlanoBJson = null;
            _inicioJanelaEleicaoUtc = null;
            DescartarTimerPlanoBEleicaoCOM();
        }

        /// <summary>
        /// Runs with the port that won the election. Every other open candidate is moved from the
        /// candidate list into the observed set, so it stays open and can still replace the winner.
        /// </summary>
        private void ManterCandidatasEmObservacaoCOM(SerialPort eleita)
        {
            if (!PROMOCAO_PORTA_RECEPTOR || eleita == null)
            {
                return;
            }

            // Ports are gathered first because the candidate list cannot be modified while it is
            // enumerated. Null and already closed ports are left where they are.
            List<SerialPort> mover = new List<SerialPort>();
            foreach (SerialPort porta in _portasCOMCandidatas)
            {
                if (porta != null && !ReferenceEquals(porta, eleita) && porta.IsOpen)
                {
                    mover.Add(porta);
                }
            }

            List<string> nomesMovidos = new List<string>();
            foreach (SerialPort porta in mover)
            {
                _portasCOMCandidatas.Remove(porta);
                AdicionarPortaObservadaCOM(porta);
                nomesMovidos.Add(porta.PortName);
            }

            // The fallback flag is set even when no port was moved. This lets a port plugged in
            // later still be opened and observed instead of ignored.
            _portaAtivaPorReservaCOM = true;
            if (nomesMovidos.Count > 0)
            {
                AnexarTextoRecebido("[INFO] Sem receptor por enquanto: " + string.Join(", ", nomesMovidos)
                    + " continua(m) aberta(s) em observacao; a primeira porta que mostrar um pacote recebido passa a ser a ativa."
                    + Environment.NewLine);
            }
        }

        /// <summary>
        /// Feeds data from an observed port into that port's own line buffer. It returns a
        /// promotion result only when a complete line is recognized as a packet received by a
        /// receptor. It returns null when promotion is off, the port is not observed, no such line
        /// arrived, or a configuration session is open.
        /// </summary>
        private ResultadoEleicaoPortaCOM AvaliarPortaObservadaCOM(SerialPort porta, string dados)
        {
            if (!PROMOCAO_PORTA_RECEPTOR || porta == null || !_portasCOMObservadas.Contains(porta))
            {
                return null;
            }

            StringBuilder buffer = ObterBufferPortaObservadaCOM(porta);
            buffer.Append(dados);
            List<string> linhas = ExtrairLinhasCompletasPortaCandidata(buffer);
            // The cap is applied after extraction, so only the leftover partial line is ever
            // trimmed.
            LimitarBufferPortaCandidata(buffer);

            bool recebeuPacote = false;
            foreach (string linha in linhas)
            {
                if (EhPacoteRecebidoPorReceptor(linha))
                {
                    recebeuPacote = true;
                    break;
                }
            }

            if (!recebeuPacote)
            {
                return null;
            }

            // While a configuration session is open, promotion is held off. The lines already
            // taken from the buffer are not put back, so this packet will not trigger promotion
            // later.
            if (_sessoesConfiguracaoAbertas > 0)
            {
                return null;
            }

            return PromoverPortaObservadaCOM(porta, linhas, buffer.ToString());
        }

        /// <summary>
        /// Makes the observed port the active one and the only candidate, then closes every other
        /// candidate and observed port. It also clears the shared serial line fragment, so text
        /// from the old port is not joined to the new port's text.
        /// </summary>
        private ResultadoEleicaoPortaCOM PromoverPortaObservadaCOM(SerialPort porta, List<string> linhas, string fragmento)
        {
            string nomeAnterior = _portaCOMAtiva != null ? _portaCOMAtiva.PortName : "-";
            // The port is removed from the observed set before EncerrarPortasObservadasCOM runs,
            // so that call does not close the port being promoted.
            _portasCOMObservadas.Remove(porta);
            _buffersPortasObservadasCOM.Remove(porta);
            _portaCOMAtiva = porta;
            FecharPortasCandidatasExceto(porta);
            _portasCOMCandidatas.Clear();
            _portasCOMCandidatas.Add(porta);
            EncerrarPortasObservadasCOM();
            DescartarFragmentoRoteamentoSerialCOM();

            // The consumed lines plus the unterminated tail are rebuilt into ConteudoPendente, so
            // the caller can process the data that caused the promotion. Example: lines ["X","Y"]
            // and tail "Z" give "X\nY\nZ".
            StringBuilder pendente = new StringBuilder();
            foreach (string linha in linhas)
            {
                pendente.Append(linha).Append('\n');
            }
            pendente.Append(fragmento);

            return new ResultadoEleicaoPortaCOM
            {
                NomePorta = porta.PortName,
                Motivo = "receptor: chegou pacote com RSSI/SNR; " + nomeAnterior + " (sem receptor) foi fechada",
                ConteudoPendente = pendente.ToString()
            };
        }

        /// <summary>
        /// Under the port lock, closes and forgets every observed port and its buffer, and clears
        /// the fallback flag. After this, no set of ports remains that could replace the active
        /// one.
        /// </summary>
        private void EncerrarPortasObservadasCOM()
        {
            lock (_lockPortaCOM)
            {
                foreach (SerialPort porta in _portasCOMObservadas)
                {
                    FecharPortaSerialCOM(porta, "frmCadastroNovoDispositivo.EncerrarPortasObservadasCOM");
                }

                _portasCOMObservadas.Clear();
                _buffersPortasObservadasCOM.Clear();
                _portaAtivaPorReservaCOM = false;
            }
        }

        /// <summary>
        /// Compares the current port listing with the one from the previous call. Observed ports
        /// missing from the listing are closed, and names that are new since the last call are
        /// opened in name order. On the first call portasAnteriores is null, so ports present from
        /// the start are only recorded, not treated as newly plugged.
        /// </summary>
        private void VerificarPortasLigadasDesligadasCOM()
        {
            if (!PROMOCAO_PORTA_RECEPTOR)
            {
                return;
            }

            // A null listing is treated as empty. Names compare case-insensitively, so "com3" and
            // "COM3" count as the same port.
            HashSet<string> portasAtuais = new HashSet<string>(ListarPortasCOM() ?? new string[0], StringComparer.OrdinalIgnoreCase);
            HashSet<string> portasAnteriores = _portasListadasAnteriorCOM;
            _portasListadasAnteriorCOM = portasAtuais;
            DescartarObservadasDesligadasCOM(portasAtuais);
            if (portasAnteriores == null)
            {
                return;
            }

            List<string> novas = new List<string>();
            foreach (string nome in portasAtuais)
            {
                if (!portasAnteriores.Contains(nome))
                {
                    novas.Add(nome);
                }
            }

            novas.Sort(StringComparer.OrdinalIgnoreCase);
            foreach (string nome in novas)
            {
                AbrirPortaLigadaDepoisCOM(nome);
            }
        }

        /// <summary>
        /// Opens a newly plugged port only when this form does not already hold it and either no
        /// port is active or the active one is a fallback. When the active port is not a fallback,
        /// the new port is ignored.
        /// </summary>
        private void AbrirPortaLigadaDepoisCOM(string nome)
        {
            bool jaAberta;
            bool semAtiva;
            bool ativaPorReserva;
            // All three flags are read together under the lock, so the decision uses one
            // consistent snapshot.
            lock (_lockPortaCOM)
            {
                jaAberta = PortaAbertaPorEsteFormularioCOM(nome);
                semAtiva = _portaCOMAtiva == null;
                ativaPorReserva = _portaCOMAtiva != null && _portaAtivaPorReservaCOM;
            }

            if (jaAberta || (!semAtiva && !ativaPorReserva))
            {
                return;
            }

            AnexarTextoRecebido("[INFO] Porta " + nome + " ligada: "
                + (ativaPorReserva ? "em observacao (a porta ativa nao e receptor)." : "entra na escolha da porta ativa.")
                + Environment.NewLine);
            TentarAbrirPortaCOM(nome);
            // With a fallback active, the new port is moved from the candidates into observation.
            // If it is not a candidate yet, MoverCandidataParaObservacaoCOM changes nothing, and
            // ConcluirAberturaCOM repeats the move when a background open finishes.
            if (ativaPorReserva)
            {
                lock (_lockPortaCOM)
                {
                    MoverCandidataParaObservacaoCOM(nome);
                }
            }
        }

        /// <summary>
        /// Adds the port to the observed set only once and makes sure it has a line buffer.
        /// </summary>
        private void AdicionarPortaObservadaCOM(SerialPort porta)
        {
            if (!_portasCOMObservadas.Contains(porta))
            {
                _portasCOMObservadas.Add(porta);
            }

            ObterBufferPortaObservadaCOM(porta);
        }

        /// <summary>
        /// Returns the observed port's line buffer, creating and storing one when it is missing or
        /// null.
        /// </summary>
        private StringBuilder ObterBufferPortaObservadaCOM(SerialPort porta)
        {
            StringBuilder buffer;
            if (!_buffersPortasObservadasCOM.TryGetValue(porta, out buffer) || buffer == null)
            {
                buffer = new StringBuilder();
                _buffersPortasObservadasCOM[porta] = buffer;
            }

            return buffer;
        }

        /// <summary>
        /// Moves the candidate with this name (case-insensitive, skipping the active port itself)
        /// into observation. This only happens while the active port is a fallback; otherwise, or
        /// when no such candidate exists, nothing changes. Both callers here hold _lockPortaCOM.
        /// </summary>
        private void MoverCandidataParaObservacaoCOM(string nome)
        {
            if (_portaCOMAtiva == null || !_portaAtivaPorReservaCOM)
            {
                return;
            }

            SerialPort encontrada = null;
            foreach (SerialPort porta in _portasCOMCandidatas)
            {
                if (porta != null && !ReferenceEquals(porta, _portaCOMAtiva) &&
                    string.Equals(porta.PortName, nome, StringComparison.OrdinalIgnoreCase))
                {
                    encontrada = porta;
                    break;
                }
            }

            if (encontrada == null)
            {
                return;
            }

            _portasCOMCandidatas.Remove(encontrada);
            AdicionarPortaObservadaCOM(encontrada);
        }

        /// <summary>
        /// Returns true when the name (ignoring case) matches the active port, a candidate or an
        /// observed port. This prevents a second handle from being opened for a port this form
        /// already holds.
        /// </summary>
        private bool PortaAbertaPorEsteFormularioCOM(string nome)
        {
            if (_portaCOMAtiva != null && string.Equals(_portaCOMAtiva.PortName, nome, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            foreach (SerialPort porta in _portasCOMCandidatas)
            {
                if (porta != null && string.Equals(porta.PortName, nome, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }

            foreach (SerialPort porta in _portasCOMObservadas)
            {
                if (porta != null && string.Equals(porta.PortName, nome, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Closes observed ports whose names are missing from the current listing. The messages are
        /// written after the lock is released, so the text output does not run while _lockPortaCOM
        /// is held.
        /// </summary>
        private void DescartarObservadasDesligadasCOM(HashSet<string> conjuntoAtual)
        {
            List<SerialPort> desligadas = new List<SerialPort>();
            List<string> nomesDesligados = new List<string>();
            lock (_lockPortaCOM)
            {
                foreach (SerialPort porta in _portasCOMObservadas)
                {
                    if (porta != null && !conjuntoAtual.Contains(porta.PortName))
                    {
                        desligadas.Add(porta);
                        nomesDesligados.Add(porta.PortName);
                    }
                }

                foreach (SerialPort porta in desligadas)
                {
                    _portasCOMObservadas.Remove(porta);
                    _buffersPortasObservadasCOM.Remove(porta);
                    FecharPortaSerialCOM(porta, "frmCadastroNovoDispositivo.DescartarObservadasDesligadasCOM");
                }
            }

            foreach (string nome in nomesDesligados)
            {
                AnexarTextoRecebido("[INFO] Porta " + nome + " desligada: saiu da observacao." + Environment.NewLine);
            }
        }

        /// <summary>
        /// Detaches both event handlers first, so no further data or error callbacks reach the form
        /// from this port. It then closes the port if it is open and disposes it. Any exception is
        /// logged under the given context instead of propagating, so one failing port does not stop
        /// a loop that closes the others.
        /// </summary>
        private void FecharPortaSerialCOM(SerialPort porta, string contexto)
        {
            if (porta == null)
            {
                return;
            }

            try
            {
                porta.DataReceived -= OnSerialDataReceived;
                porta.ErrorReceived -= OnSerialErrorReceived;
                BaixarLinhasControleAntesDeFechar(porta);
                if (porta.IsOpen)
                {
                    porta.Close();
                }
                porta.Dispose();
            }
            catch (Exception ex)
            {
                ErroHelper.Registrar(ex, contexto);
            }
        }

        /// <summary>
        /// Empties the shared line buffer used for routing received serial text, under its own
        /// lock.
        /// </summary>
        private void DescartarFragmentoRoteamentoSerialCOM()
        {
            lock (_lockBufferRecebimentoSerial)
            {
                _bufferLinhaRecebimentoSerial.Length = 0;
            }
        }

        /// <summary>
        /// Opens a port without blocking the form. Three pieces race on one TentativaAberturaCOM:
        /// the open task, its continuation ConcluirAberturaCOM, and a delay of
        /// TEMPO_LIMITE_ABRIR_PORTA_COM_MS that calls ExpirarAberturaCOM. Whichever of the last two
        /// takes _lockPortaCOM first decides whether the attempt counts as finished or expired.
        /// </summary>
        private void AbrirPortaCOMForaDaTela(string nomePorta)
        {
            if (!RegistrarAberturaCOM(nomePorta))
            {
                return;
            }

            // FormClosed is subscribed before any open starts, so closing the form sets
            // _telaFechadaCOM and late opens close their port instead of keeping it.
            AssinarFechamentoTelaCOM();
            TentativaAberturaCOM tentativa = new TentativaAberturaCOM { Nome = nomePorta };
            try
            {
                tentativa.Porta = CriarPortaSerialCOM(nomePorta);
                // LongRunning gives the blocking Open call its own thread rather than a pool
                // thread. AbrirPortaSerialSemLancarCOM returns any exception instead of throwing
                // it, so the continuation normally receives it as t.Result.
                Task<Exception> tarefa = Task.Factory.StartNew<Exception>(
                    () => AbrirPortaSerialSemLancarCOM(tentativa.Porta),
                    CancellationToken.None,
                    TaskCreationOptions.LongRunning,
                    TaskScheduler.Default);
                tentativa.Tarefa = tarefa;
                tarefa.ContinueWith(
                    t => ConcluirAberturaCOM(tentativa, t.IsFaulted ? t.Exception.GetBaseException() : t.Result),
                    TaskScheduler.Default);
                Task.Delay(TEMPO_LIMITE_ABRIR_PORTA_COM_MS).ContinueWith(
                    t => ExpirarAberturaCOM(tentativa),
                    TaskScheduler.Default);
            }
            catch (Exception ex)
            {
                // Reached if creating the port or scheduling the tasks fails. The name reservation
                // is released so a later detection can retry, and FecharPortaSerialCOM ignores a
                // port that was never created.
                ErroHelper.Registrar(ex, "frmCadastroNovoDispositivo.AbrirPortaCOMForaDaTela " + nomePorta);
                lock (_lockPortaCOM)
                {
                    _aberturasEmAndamentoCOM.Remove(nomePorta);
                }
                FecharPortaSerialCOM(tentativa.Porta, "frmCadastroNovoDispositivo.AbrirPortaCOMForaDaTela");
                AnexarTextoRecebido(
                    "[INFO] Porta " + nomePorta + " indisponivel: " + ex.Message + Environment.NewLine);
            }
        }

        /// <summary>
        /// Reserves the name for a single open attempt. The reservation is refused when the form
        /// has closed, an attempt for the same name is in progress, or an earlier attempt timed out
        /// and its Open call is still running (_portasMudasCOM). Once that earlier task completes,
        /// its entry is dropped and the name can be tried again.
        /// </summary>
        private bool RegistrarAberturaCOM(string nomePorta)
        {
            lock (_lockPortaCOM)
            {
                if (_telaFechadaCOM || _aberturasEmAndamentoCOM.Contains(nomePorta))
                {
                    return false;
                }

                Task tarefaAntiga;
                if (_portasMudasCOM.TryGetValue(nomePorta, out tarefaAntiga))
                {
                    if (!tarefaAntiga.IsCompleted)
                    {
                        return false;
                    }
                    _portasMudasCOM.Remove(nomePorta);
                }

                _aberturasEmAndamentoCOM.Add(nomePorta);
                return true;
            }
        }

        private SerialPort CriarPortaSerialCOM(string nomePorta)
        {
            // Creates the port at the default baud rate with no parity, 8 data bits, 1 stop bit,
            // 500 ms read and write timeouts and UTF-8 text. Handlers are attached before opening.
            // DTR and RTS are raised unless ABRIR_PORTA_COM_SEM_RESET is set, in which case both
            // stay low.
            SerialPort porta = new SerialPort(nomePorta, COM_BAUD_RATE_PADRAO, Parity.None, 8, StopBits.One);
            porta.ReadTimeout = 500;
            porta.WriteTimeout = 500;
            porta.DtrEnable = true;
            porta.RtsEnable = true;
            if (ABRIR_PORTA_COM_SEM_RESET)
            {
                porta.DtrEnable = false;
                porta.RtsEnable = false;
            }
            porta.Encoding = Encoding.UTF8;
            porta.DataReceived += OnSerialDataReceived;
            porta.ErrorReceived += OnSerialErrorReceived;
            return porta;
        }

        /// <summary>
        /// When _abrirPortaSerialCOM is set, it replaces SerialPort.Open as the open action.
        /// </summary>
        private void AbrirPortaSerialCOM(SerialPort porta)
        {
            if (_abrirPortaSerialCOM != null)
            {
                _abrirPortaSerialCOM(porta);
                return;
            }
            porta.Open();
        }

        private Exception AbrirPortaSerialSemLancarCOM(SerialPort porta)
        {
            try
            {
                AbrirPortaSerialCOM(porta);
                return null;
            }
            catch (Exception ex)
            {
                return ex;
            }
        }

        /// <summary>
        /// Runs when the background open ends. Only a successful open that beat the timeout, on a
        /// form that is still open, keeps the port as a candidate. Every other outcome closes the
        /// port and, unless the form has closed, writes a message explaining why.
        /// </summary>
        private void ConcluirAberturaCOM(TentativaAberturaCOM tentativa, Exception erro)
        {
            bool expirou;
            bool fechada;
            bool deixar = false;
            string motivo;
            lock (_lockPortaCOM)
            {
                tentativa.Concluida = true;
                expirou = tentativa.Expirou;
                fechada = _telaFechadaCOM;
                if (expirou)
                {
                    Task registrada;
                    // If the timeout already fired, the name sits in _portasMudasCOM instead of
                    // the in-progress set. ReferenceEquals ensures only this attempt's own entry
                    // is removed, not one recorded by a newer attempt on the same name.
                    if (_portasMudasCOM.TryGetValue(tentativa.Nome, out registrada) && ReferenceEquals(registrada, tentativa.Tarefa))
                    {
                        _portasMudasCOM.Remove(tentativa.Nome);
                    }
                }
                else
                {
                    _aberturasEmAndamentoCOM.Remove(tentativa.Nome);
                }

                if (erro == null && !expirou && !fechada)
                {
                    _portasCOMCandidatas.Add(tentativa.Porta);
                    if (PROMOCAO_PORTA_RECEPTOR)
                    {
                        MoverCandidataParaObservacaoCOM(tentativa.Nome);
                    }
                    deixar = true;
                }
            }

            if (deixar)
            {
                return;
            }

            FecharPortaSerialCOM(tentativa.Porta, "frmCadastroNovoDispositivo.ConcluirAberturaCOM");
            if (fechada)
            {
                return;
            }

            // An attempt that timed out but then opened successfully has a null erro, so its
            // message says "abriu depois do tempo".
            motivo = erro != null ? erro.Message : "abriu depois do tempo";
            if (expirou)
            {
                string recado = "[INFO] Porta " + tentativa.Nome + ": o Windows soltou a porta (" + motivo
                    + "). Ela volta a ser tentada na proxima deteccao.";
                AnexarTextoRecebido(recado + Environment.NewLine);
                ErroHelper.RegistrarInfo("frmCadastroNovoDispositivo.ConcluirAberturaCOM", recado);
            }
            else
            {
                AnexarTextoRecebido("[INFO] Porta " + tentativa.Nome + " indisponivel: " + motivo + Environment.NewLine);
            }
        }

        /// <summary>
        /// Timer callback that does nothing if the open already finished. Otherwise it marks the
        /// attempt expired, releases the in-progress reservation and records the still-running
        /// task, which blocks new attempts on that name until the task completes.
        /// </summary>
        private void ExpirarAberturaCOM(TentativaAberturaCOM tentativa)
        {
            lock (_lockPortaCOM)
            {
                if (tentativa.Concluida)
                {
                    return;
                }

                tentativa.Expirou = true;
                _aberturasEmAndamentoCOM.Remove(tentativa.Nome);
                _portasMudasCOM[tentativa.Nome] = tentativa.Tarefa;
                if (_telaFechadaCOM)
                {
                    return;
                }
            }

            // The seconds shown use integer division, so a limit of 5500 ms would be shown as 5 s.
            string recado = "[AVISO] Porta " + tentativa.Nome + " nao respondeu em "
                + TEMPO_LIMITE_ABRIR_PORTA_COM_MS / 1000 + " s ao abrir (o driver nao respondeu): fica de fora ate ser desligada e religada. A tela segue normal.";
            AnexarTextoRecebido(recado + Environment.NewLine);
            ErroHelper.RegistrarInfo("frmCadastroNovoDispositivo.ExpirarAberturaCOM", recado);
        }

        /// <summary>
        /// Reports whether any background open is still pending. It is always false when background
        /// opening is turned off.
        /// </summary>
        private bool AberturaCOMEmAndamento()
        {
            if (!ABRIR_PORTA_COM_FORA_DA_TELA)
            {
                return false;
            }

            lock (_lockPortaCOM)
            {
                return _aberturasEmAndamentoCOM.Count > 0;
            }
        }

        /// <summary>
        /// Subscribes to FormClosed only once, however many ports are opened.
        /// </summary>
        private void AssinarFechamentoTelaCOM()
        {
            if (_fechamentoAssinadoCOM)
            {
                return;
            }

            _fechamentoAssinadoCOM = true;
            this.FormClosed += AoFecharTelaAberturaCOM;
        }

        /// <summary>
        /// The closed flag is set under the lock first, so concurrent completions see it and close
        /// their own ports. EncerrarPortasCOM then closes the rest.
        /// </summary>
        private void AoFecharTelaAberturaCOM(object sender, FormClosedEventArgs e)
        {
            lock (_lockPortaCOM)
            {
                _telaFechadaCOM = true;
            }

            EncerrarPortasCOM();
        }

        /// <summary>
        /// Adds the receptor column once, widens it and places it right after the "apelido" column
        /// when that column exists. It then refreshes the headers and subscribes the identity
        /// handler; repeated calls only redo those last two steps.
        /// </summary>
        private void ConfigurarColunasReceptorDispDisp()
        {
            if (dgvDispositivosDisponiveis == null)
            {
                return;
            }

            if (!dgvDispositivosDisponiveis.Columns.Contains(COLUNA_RECEPTOR_DISP_DISP))
            {
                AdicionarColunaDispDisp(COLUNA_RECEPTOR_DISP_DISP, LanguageManager.T("frmCadastroNovoDispositivo_DispDisp_Receptor"));
                AumentarLarguraColunaDispDisp(COLUNA_RECEPTOR_DISP_DISP, FATOR_LARGURA_RECEPTOR_DISP_DISP);

                DataGridViewColumn colunaApelido = dgvDispositivosDisponiveis.Columns["apelido"];
                if (colunaApelido != null)
                {
                    dgvDispositivosDisponiveis.Columns[COLUNA_RECEPTOR_DISP_DISP].DisplayIndex = colunaApelido.DisplayIndex + 1;
                }
            }

            AplicarCabecalhosDispDisp();
            AssinarIdentidadeReceptorDispDisp();
        }

        /// <summary>
        /// Sets the translated header and tooltip (the key plus "_Dica") on each known column.
        /// DefinirCabecalhoDispDisp skips any column that is missing from the grid.
        /// </summary>
        private void AplicarCabecalhosDispDisp()
        {
            try
            {
                if (dgvDispositivosDisponiveis == null || dgvDispositivosDisponiveis.Columns.Count == 0)
                {
                    return;
                }

                DefinirCabecalhoDispDisp(ColunaDeviceIdConectaIdDevice, "frmCadastroNovoDispositivo_DispDisp_IdEmissor");
                DefinirCabecalhoDispDisp("apelido", "frmCadastroNovoDispositivo_DispDisp_ApelidoEmissor");
                DefinirCabecalhoDispDisp(COLUNA_RECEPTOR_DISP_DISP, "frmCadastroNovoDispositivo_DispDisp_Receptor");
                DefinirCabecalhoDispDisp("porta_serial", "frmCadastroNovoDispositivo_DispDisp_PortaReceptor");
                DefinirCabecalhoDispDisp("rssi_dbm", "frmCadastroNovoDispositivo_DispDisp_RssiReceptor");
                DefinirCabecalhoDispDisp("snr_db", "frmCadastroNovoDispositivo_DispDisp_SnrReceptor");
            }
            catch (Exception ex)
            {
                ErroHelper.Registrar(ex, "frmCadastroNovoDispositivo.AplicarCabecalhosDispDisp");
            }
        }

        private void DefinirCabecalhoDispDisp(string nomeColuna, string chave)
        {
            DataGridViewColumn coluna = dgvDispositivosDisponiveis.Columns[nomeColuna];
            if (coluna == null)
            {
                return;
            }

            coluna.HeaderText = LanguageManager.T(chave);
            coluna.ToolTipText = LanguageManager.T(chave + "_Dica");
            // Width only grows to fit the translated header, so a column that is already wider is
            // not shrunk.
            int larguraPreferida = coluna.GetPreferredWidth(DataGridViewAutoSizeColumnMode.ColumnHeader, true);
            if (larguraPreferida > coluna.Width)
            {
                coluna.Width = larguraPreferida;
            }
        }

        /// <summary>
        /// Updates the receptor cell of one device row, first making sure the receptor identity is
        /// known or being requested. A device id with no matching row (index below 0) is skipped.
        /// </summary>
        private void AtualizarReceptorLinhaDispDisp(string deviceId)
        {
            try
            {
                if (dgvDispositivosDisponiveis == null || !dgvDispositivosDisponiveis.Columns.Contains(COLUNA_RECEPTOR_DISP_DISP))
                {
                    return;
                }

                GarantirIdentidadeReceptorDispDisp();
                int indice = LocalizarLinhaPorDeviceIdDispDisp(deviceId);
                if (indice < 0)
                {
                    return;
                }

                dgvDispositivosDisponiveis.Rows[indice].Cells[COLUNA_RECEPTOR_DISP_DISP].Value = TextoReceptorDispDisp();
            }
            catch (Exception ex)
            {
                ErroHelper.Registrar(ex, "frmCadastroNovoDispositivo.AtualizarReceptorLinhaDispDisp");
            }
        }

        /// <summary>
        /// Writes the same receptor text into every row except the new-row placeholder.
        /// </summary>
        private void AtualizarReceptorTodasLinhasDispDisp()
        {
            try
            {
                if (this.IsDisposed || dgvDispositivosDisponiveis == null || !dgvDispositivosDisponiveis.Columns.Contains(COLUNA_RECEPTOR_DISP_DISP))
                {
                    return;
                }

                string texto = TextoReceptorDispDisp();
                foreach (DataGridViewRow linha in dgvDispositivosDisponiveis.Rows)
                {
                    if (linha.IsNewRow)
                    {
                        continue;
                    }
                    linha.Cells[COLUNA_RECEPTOR_DISP_DISP].Value = texto;
                }
            }
            catch (Exception ex)
            {
                ErroHelper.Registrar(ex, "frmCadastroNovoDispositivo.AtualizarReceptorTodasLinhasDispDisp");
            }
        }

        /// <summary>
        /// Formats the receptor as "apelido (deviceId)", or just whichever of the two is non-empty.
        /// Example: "Base" and "A1" give "Base (A1)", and two empty values give an empty string.
        /// </summary>
        private string TextoReceptorDispDisp()
        {
            lock (_lockReceptorDispDisp)
            {
                if (_receptorApelidoDispDisp.Length == 0)
                {
                    return _receptorDeviceIdDispDisp;
                }
                if (_receptorDeviceIdDispDisp.Length == 0)
                {
                    return _receptorApelidoDispDisp;
                }

                return _receptorApelidoDispDisp + " (" + _receptorDeviceIdDispDisp + ")";
            }
        }

        /// <summary>
        /// When the active port has changed since the last identity, the stored identity and retry
        /// counters are reset. A new request goes out only if the identity is unknown, none was
        /// sent in the last 5000 ms, fewer than 3 were made for this port, and no configuration
        /// session is open. With frequent calls, requests go out at about 0 s, 5 s and 10 s and
        /// then stop until the port changes.
        /// </summary>
        private void GarantirIdentidadeReceptorDispDisp()
        {
            SerialPort porta;
            lock (_lockPortaCOM)
            {
                porta = _portaCOMAtiva;
            }

            if (porta == null)
            {
                return;
            }

            bool pedir = false;
            lock (_lockReceptorDispDisp)
            {
                if (!ReferenceEquals(porta, _receptorPortaDispDisp))
                {
                    _receptorPortaDispDisp = porta;
                    _receptorDeviceIdDispDisp = string.Empty;
                    _receptorApelidoDispDisp = string.Empty;
                    _receptorTentativasDispDisp = 0;
                    _receptorUltimoPedidoUtcDispDisp = DateTime.MinValue;
                }

                bool conhecida = _receptorDeviceIdDispDisp.Length > 0;
                bool pedindo = (DateTime.UtcNow - _receptorUltimoPedidoUtcDispDisp).TotalMilliseconds < 5000;
                if (!conhecida && !pedindo && _receptorTentativasDispDisp < 3 && _sessoesConfiguracaoAbertas == 0)
                {
                    _receptorTentativasDispDisp++;
                    _receptorUltimoPedidoUtcDispDisp = DateTime.UtcNow;
                    pedir = true;
                }
            }

            if (!pedir)
            {
                return;
            }

            string nomePorta = porta.PortName;
            // The request is posted to the UI thread because it writes form text and sends a
            // configuration line. The port name is captured now, so the message names the port
            // that was active when the decision was made.
            this.BeginInvoke(new Action(() => PedirIdentidadeReceptorDispDisp(nomePorta)));
        }

        private void PedirIdentidadeReceptorDispDisp(string nomePorta)
        {
            try
            {
                if (this.IsDisposed)
                {
                    return;
                }

                AnexarTextoRecebido(
                    string.Format(LanguageManager.T("frmCadastroNovoDispositivo_DispDisp_IdentificandoReceptor"), nomePorta)
                    + Environment.NewLine);
                EnviarLinhaConfiguracao(COMANDO_IDENTIDADE_RECEPTOR_DISP_DISP);
            }
            catch (Exception ex)
            {
                ErroHelper.Registrar(ex, "frmCadastroNovoDispositivo.PedirIdentidadeReceptorDispDisp");
            }
        }

        /// <summary>
        /// Subscribes the identity handler to LinhaSerialRecebida only once.
        /// </summary>
        private void AssinarIdentidadeReceptorDispDisp()
        {
            if (_receptorEventoAssinadoDispDisp)
            {
                return;
            }

            LinhaSerialRecebida += LinhaSerial_IdentidadeReceptorDispDisp;
            _receptorEventoAssinadoDispDisp = true;
        }

        /// <summary>
        /// Picks the identity reply out of received serial lines. Only a line starting with "{"
        /// that contains the "firmware", "papel" and "ident" keys and has a non-blank device id is
        /// used. When "apelido" is blank, the "papel" value is used as the nickname.
        /// </summary>
        private void LinhaSerial_IdentidadeReceptorDispDisp(string linha)
        {
            try
            {
                if (string.IsNullOrEmpty(linha))
                {
                    return;
                }

                string texto = linha.Trim();
                if (!texto.StartsWith("{"))
                {
                    return;
                }

                // Identidade é o Dump com contexto do receptor.
                if (texto.IndexOf("\"firmware\"", StringComparison.Ordinal) < 0 ||
                    texto.IndexOf("\"papel\"", StringComparison.Ordinal) < 0 ||
                    texto.IndexOf("\"ident\"", StringComparison.Ordinal) < 0)
                {
                    return;
                }

                string deviceId = ExtrairValorCampoJsonDispDisp(texto, ColunaDeviceIdConectaIdDevice);
                if (string.IsNullOrWhiteSpace(deviceId))
                {
                    return;
                }

                string apelido = ExtrairValorCampoJsonDispDisp(texto, "apelido");
                if (string.IsNullOrWhiteSpace(apelido))
                {
                    apelido = ExtrairValorCampoJsonDispDisp(texto, "papel");
                }

                SerialPort porta;
                lock (_lockPortaCOM)
                {
                    porta = _portaCOMAtiva;
                }

                // The identity is tied to the port active right now, so
                // GarantirIdentidadeReceptorDispDisp discards it once a different port becomes
                // active.
                lock (_lockReceptorDispDisp)
                {
                    _receptorPortaDispDisp = porta;
                    _receptorDeviceIdDispDisp = deviceId.Trim();
                    _receptorApelidoDispDisp = (apelido ?? string.Empty).Trim();
                }

                // The grid refresh is posted to the UI thread, and only once the form has a
                // handle, because BeginInvoke throws without one.
                if (!this.IsDisposed && this.IsHandleCreated)
                {
                    this.BeginInvoke(new Action(AtualizarReceptorTodasLinhasDispDisp));
                }
            }
            catch (Exception ex)
            {
                ErroHelper.Registrar(ex, "frmCadastroNovoDispositivo.LinhaSerial_IdentidadeReceptorDispDisp");
            }
        }

        public event Action<string, string, string> CodigoSelecionado;

        #endregion
    }
}
