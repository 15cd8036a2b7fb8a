/*
 * Runs one session with the external 4XCAD runtime. It locates the runtime, opens a channel whose
 * pipe name comes from the current process id, and launches the process with language, theme and
 * user environment variables. It then routes each incoming message type to the host in
 * Servicos4XCad.Atual. _pronto is set when the runtime sends "hello" and cleared when the process
 * exits. Until then, a file path and a language code wait in single slots. AbrirOuAtivar creates
 * or reuses the static session, and Dispose releases the channel and the process and clears Atual
 * when it points to this instance.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace _4XCAD
{
    public sealed class XCadSessao : IDisposable
    {
        /// <summary>
        /// Milliseconds PedirFechamento waits for the process to exit (15 s) before reporting the
        /// window as still open.
        /// </summary>
        private const int EsperaFechamentoMs = 15000;

        /// <summary>
        /// Assigned only by AbrirOuAtivar; cleared by PedirFechamento or by Dispose of the same
        /// instance.
        /// </summary>
        public static XCadSessao Atual { get; private set; }

        /// <summary>
        /// Static, so subscribers stay attached across session replacement; raised on
        /// "peca.pronta".
        /// </summary>
        public static event EventHandler<PecaXCadEventArgs> PecaPronta;

        private XCadLocalizador _local;
        private XCadCanal _canal;
        private XCadProcesso _processo;
        /// <summary>
        /// True from "hello" until the process exits; it gates Conectado and decides whether
        /// AbrirArquivo and AvisarIdioma send now or queue.
        /// </summary>
        private bool _pronto;
        /// <summary>
        /// Single slot: if several paths arrive before "hello", only the last one is sent.
        /// </summary>
        private string _arquivoPendente;
        /// <summary>
        /// Last code actually sent, so repeated notifications of the same language are dropped.
        /// </summary>
        private string _idiomaEnviado;
        private string _idiomaPendente;

        public bool EmExecucao { get { return _processo != null && _processo.EmExecucao; } }
        public string OrigemRuntime { get { return _local != null ? _local.Origem : ""; } }

        // Ponto unico de entrada (find-or-activate).
        public static XCadSessao AbrirOuAtivar(string caminhoArquivo = null)
        {
            XCadSessao atual = Atual;
            if (atual != null && atual.EmExecucao)
            {
                atual.Ativar();
                if (!string.IsNullOrEmpty(caminhoArquivo))
                {
                    atual.AbrirArquivo(caminhoArquivo);
                }
                return atual;
            }

            // A session whose process has ended is disposed before a new one replaces it; Dispose
            // also nulls Atual here.
            if (atual != null) { atual.Dispose(); }
            atual = new XCadSessao();
            // If the runtime is not found this throws, and Atual stays null because the old
            // session was already disposed.
            atual.Iniciar(caminhoArquivo);
            Atual = atual;
            return atual;
        }

        // Pede o fechamento da janela da execucao e espera o processo
        // encerrar. False: ainda aberta.
        public static bool PedirFechamento()
        {
            XCadSessao atual = Atual;
            if (atual == null || !atual.EmExecucao) { return true; }
            // If the process does not exit within 15 s, false is returned and the session stays
            // current.
            atual._canal.Enviar("fechar-pedido", null);
            bool encerrou = atual._processo.EsperarSaida(EsperaFechamentoMs);
            if (encerrou)
            {
                atual.Dispose();
                Atual = null;
            }
            return encerrou;
        }

        public void Ativar()
        {
            _canal.Enviar("ativar", null);
        }

        /// <summary>
        /// All four conditions must hold; a session whose process exited, or that never got
        /// "hello", reports false.
        /// </summary>
        public bool Conectado { get { return _pronto && EmExecucao && _canal != null && _canal.Conectado; } }

        public bool PedirPeca(string fileId, string pedido, string pasta)
        {
            // Short-circuits: nothing is sent and false is returned when not connected; a null
            // fileId is sent as "".
            return Conectado
                && _canal.Enviar("peca.pedir", new { fileId = fileId ?? "", pedido = pedido, pasta = pasta });
        }

        public bool PedirFolha(string fileId)
        {
            return Conectado
                && _canal.Enviar("folha.pedir", new { fileId = fileId ?? "" });
        }

        public void AbrirArquivo(string caminho)
        {
            // Before "hello" the path is only stored and later sent by EnviarArquivoPendente.
            if (_pronto)
            {
                _canal.Enviar("abrir", new { caminho = caminho });
                return;
            }
            _arquivoPendente = caminho;
        }

        private void Iniciar(string caminhoArquivo)
        {
            _local = XCadLocalizador.Localizar();
            if (!_local.Encontrado)
            {
                throw new System.IO.FileNotFoundException("Runtime do 4XCAD nao encontrado. "
                    + "Esperado em <SIA>\\4xcad\\bin\\4XCAD.exe ou em Modules\\4XCAD\\runtime\\bin "
                    + "(compilar.ps1 -Instalar).");
            }

            // For example host process 4321 gives "4xcad-4321"; the same name is passed to the
            // runtime by _processo.Iniciar.
            string pipe = "4xcad-" + System.Diagnostics.Process.GetCurrentProcess().Id;
            _canal = new XCadCanal(pipe, SynchronizationContext.Current);
            // The channel is subscribed and started before the process is launched, so the pipe
            // already exists when the runtime starts.
            _canal.MensagemRecebida += TratarMensagem;
            _canal.Iniciar();

            _processo = new XCadProcesso();
            _processo.Encerrado += AoEncerrarProcesso;
            _processo.Iniciar(_local, pipe, MontarAmbiente(), caminhoArquivo);
        }

        /// <summary>
        /// Without a host, the fallbacks are an empty language, theme "claro" and the Windows user
        /// name.
        /// </summary>
        private static IDictionary<string, string> MontarAmbiente()
        {
            var hospedeiro = Servicos4XCad.Atual;
            return new Dictionary<string, string>
            {
                { "XCAD_LANG", hospedeiro != null ? hospedeiro.IdiomaAtual : "" },
                { "XCAD_TEMA", hospedeiro != null ? hospedeiro.TemaAtual : "claro" },
                { "XCAD_USUARIO", hospedeiro != null ? hospedeiro.NomeUsuario : Environment.UserName }
            };
        }

        private void TratarMensagem(string tipo, JObject mensagem)
        {
            // Unknown message types are ignored. "hello" flushes the pending file before the
            // pending language.
            switch (tipo)
            {
                case "hello":
                    _pronto = true;
                    EnviarArquivoPendente();
                    EnviarIdiomaPendente();
                    break;

                case "ping":
                    // Answered directly, without going through the host.
                    _canal.Enviar("pong", null);
                    break;

                case "dispositivo.cadastrar":
                    ComHospedeiro(tipo, delegate(I4XCadHospedeiro h) { h.CadastrarDispositivo(LerSonda(mensagem)); });
                    break;

                case "dispositivo.resultados":
                    ComHospedeiro(tipo, delegate(I4XCadHospedeiro h) { h.MostrarResultados(LerSonda(mensagem)); });
                    break;

                case "dispositivo.excluir":
                    ComHospedeiro(tipo, delegate(I4XCadHospedeiro h)
                    {
                        // Accepts the new key or the legacy one; the reply repeats the id under
                        // both names.
                        string sondaId = TextoNovoOuAntigo(mensagem, "sondaId", "sensorId");
                        int excluidas = h.ExcluirDispositivo(
                            (string)mensagem["fileId"], sondaId);
                        _canal.Enviar("dispositivo.excluido", new { sondaId = sondaId, sensorId = sondaId, excluidas = excluidas });
                    });
                    break;

                case "guardar-no-sia":
                    ComHospedeiro(tipo, delegate(I4XCadHospedeiro h)
                    {
                        h.ArquivoGuardado((string)mensagem["caminho"], (string)mensagem["fileId"]);
                    });
                    break;

                case "dispositivos.consultar":
                    ComHospedeiro(tipo, delegate(I4XCadHospedeiro h)
                    {
                        ResponderSituacaoDispositivos(h, (string)mensagem["fileId"]);
                    });
                    break;

                case "arquivo.adicionar":
                    ComHospedeiro(tipo, delegate(I4XCadHospedeiro h)
                    {
                        AdicionarArquivoNoSia(h, mensagem);
                    });
                    break;

                case "peca.pronta":
                    // The host argument is unused, but ComHospedeiro still requires a host:
                    // without one, PecaPronta is not raised and an error is sent instead.
                    ComHospedeiro(tipo, delegate(I4XCadHospedeiro h) { AvisarPeca(PecaXCad.Ler(mensagem)); });
                    break;

                case "erro":
                    ComHospedeiro(tipo, delegate(I4XCadHospedeiro h)
                    {
                        h.RegistrarErro(new InvalidOperationException(
                            "4XCAD: " + (string)mensagem["mensagem"]), (string)mensagem["origem"]);
                    });
                    break;
            }
        }

        // Idioma do hospedeiro -> idioma do app. Enfileira ate o
        // runtime responder hello.
        public void AvisarIdioma(string codigo)
        {
            // For example, if "pt-br" was already sent, another "pt-br" does nothing.
            if (string.IsNullOrEmpty(codigo) || codigo == _idiomaEnviado) { return; }
            // Only the latest code is kept until "hello".
            if (!_pronto) { _idiomaPendente = codigo; return; }
            _idiomaEnviado = codigo;
            _canal.Enviar("idioma", new { codigo = codigo });
        }

        private void EnviarIdiomaPendente()
        {
            // The slot is cleared before AvisarIdioma, which now sends because _pronto is already
            // true.
            if (string.IsNullOrEmpty(_idiomaPendente)) { return; }
            string codigo = _idiomaPendente;
            _idiomaPendente = null;
            AvisarIdioma(codigo);
        }

        private void EnviarArquivoPendente()
        {
            if (string.IsNullOrEmpty(_arquivoPendente)) { return; }
            string caminho = _arquivoPendente;
            _arquivoPendente = null;
            _canal.Enviar("abrir", new { caminho = caminho });
        }

        /// <summary>
        /// Every host call goes through here. With no host, an "erro" naming the type is sent back.
        /// A host exception is logged through RegistrarErro and echoed as "erro", so exceptions do
        /// not leave the message handler.
        /// </summary>
        private void ComHospedeiro(string tipo, Action<I4XCadHospedeiro> acao)
        {
            I4XCadHospedeiro hospedeiro = Servicos4XCad.Atual;
            if (hospedeiro == null)
            {
                _canal.Enviar("erro", new { tipo = tipo, mensagem = "sem hospedeiro (Servicos4XCad.Atual nao injetado)" });
                return;
            }
            try
            {
                acao(hospedeiro);
            }
            catch (Exception erro)
            {
                hospedeiro.RegistrarErro(erro, "4XCAD " + tipo);
                _canal.Enviar("erro", new { tipo = tipo, mensagem = erro.Message });
            }
        }

        private void ResponderSituacaoDispositivos(I4XCadHospedeiro hospedeiro, string fileId)
        {
            string arquivo = fileId ?? "";
            // Optional capability found by casting the host; when it is absent the runtime still
            // receives a "dispositivos.situacao" reply, with an empty list and an error text.
            var consulta = hospedeiro as I4XCadConsultaDispositivos;
            if (consulta == null)
            {
                _canal.Enviar("dispositivos.situacao", new
                {
                    fileId = arquivo,
                    sondas = new object[0],
                    erro = "hospedeiro sem consulta de dispositivos"
                });
                return;
            }

            List<SituacaoDispositivo4XCad> situacoes;
            try
            {
                // A null result is treated as an empty list.
                situacoes = consulta.ConsultarDispositivos(arquivo) ?? new List<SituacaoDispositivo4XCad>();
            }
            catch (Exception erro)
            {
                hospedeiro.RegistrarErro(erro, "4XCAD dispositivos.consultar");
                _canal.Enviar("dispositivos.situacao", new
                {
                    fileId = arquivo,
                    sondas = new object[0],
                    erro = erro.Message
                });
                return;
            }

            var linhas = new List<object>();
            foreach (SituacaoDispositivo4XCad s in situacoes)
            {
                // Each row carries id and name under both the sonda and sensor keys, so readers of
                // either key get the same values.
                linhas.Add(new
                {
                    sondaId = s.SondaId,
                    nomeSonda = s.NomeSonda,
                    sensorId = s.SondaId,
                    nomeSensor = s.NomeSonda,
                    idDispositivo = s.IdDispositivo,
                    numeroSerie = s.NumeroSerie,
                    espessuraMaximaMm = s.EspessuraMaximaMm,
                    espessuraMinimaMm = s.EspessuraMinimaMm,
                    desgasteMaximoMm = s.DesgasteMaximoMm,
                    desgasteMaximoPercentual = s.DesgasteMaximoPercentual,
                    ultimoDado = s.UltimoDado,
                    ultimoDadoUtc = s.UltimoDadoUtc,
                    status = s.Status,
                    vidaBateria = s.VidaBateria,
                    numeroEntrada = s.NumeroEntrada,
                    apelidoEntrada = s.ApelidoEntrada
                });
            }
            _canal.Enviar("dispositivos.situacao", new { fileId = arquivo, sondas = linhas });
        }

        private void AdicionarArquivoNoSia(I4XCadHospedeiro hospedeiro, JObject mensagem)
        {
            var cadastro = hospedeiro as I4XCadGuardarArquivo;
            // Unlike the device query, a missing capability is reported as a generic "erro"
            // message.
            if (cadastro == null)
            {
                _canal.Enviar("erro", new
                {
                    tipo = "arquivo.adicionar",
                    mensagem = "hospedeiro sem cadastro de arquivos"
                });
                return;
            }

            // Missing fields default to "" and 0.
            cadastro.AdicionarArquivoNoSia(
                (string)mensagem["caminho"] ?? "",
                (string)mensagem["fileId"] ?? "",
                (long?)mensagem["janela"] ?? 0);
        }

        private void AvisarPeca(PecaXCad peca)
        {
            // The delegate is copied first so that an unsubscribe between the null check and the
            // call cannot leave a null invocation.
            var pronta = PecaPronta;
            if (pronta != null) { pronta(this, new PecaXCadEventArgs(peca)); }
        }

        /// <summary>
        /// TotalSondas uses "totalSondas", then "totalSensores", then 0; text fields default to "".
        /// </summary>
        private static DispositivoSonda4XCad LerSonda(JObject mensagem)
        {
            return new DispositivoSonda4XCad
            {
                FileId = (string)mensagem["fileId"] ?? "",
                ModelId = (string)mensagem["modelId"] ?? "",
                // Runtimes antigos enviavam sensorId/totalSensores.
                SondaId = TextoNovoOuAntigo(mensagem, "sondaId", "sensorId"),
                Nome = (string)mensagem["nome"] ?? "",
                TotalSondas = (int?)mensagem["totalSondas"] ?? (int?)mensagem["totalSensores"] ?? 0,
                DistanciaPlano = (string)mensagem["distanciaPlano"] ?? "",
                JanelaCad = (long?)mensagem["janela"] ?? 0
            };
        }

        /// <summary>
        /// For example sondaId "" and sensorId "S1" give "S1"; when both are missing the result is
        /// "".
        /// </summary>
        private static string TextoNovoOuAntigo(JObject mensagem, string chaveNova, string chaveAntiga)
        {
            string valor = (string)mensagem[chaveNova];
            return string.IsNullOrEmpty(valor) ? ((string)mensagem[chaveAntiga] ?? "") : valor;
        }

        private void AoEncerrarProcesso(object remetente, EventArgs e)
        {
            // Only the ready flag changes here; EmExecucao already follows the process itself.
            _pronto = false;
        }

        /// <summary>
        /// Safe to call twice because each field is nulled after release; handlers are detached
        /// first so no message or exit event reaches a disposed session.
        /// </summary>
        public void Dispose()
        {
            if (_canal != null)
            {
                _canal.MensagemRecebida -= TratarMensagem;
                _canal.Dispose();
                _canal = null;
            }
            if (_processo != null)
            {
                _processo.Encerrado -= AoEncerrarProcesso;
                _processo.Dispose();
                _processo = null;
            }
            if (ReferenceEquals(Atual, this)) { Atual = null; }
        }
    }
}
