/*
 * Turns a line-based device configuration channel into request/response exchanges: each public
 * method sends one text line (a plain command or compact JSON) and waits for a JSON line that a
 * per-request predicate accepts as the end of the reply. Every received line is parsed in
 * AoReceberLinha, raised through PacoteRecebido when it carries "grupos_envio", and, while a
 * request is pending, handed to that request's collector and tested by its end predicate.
 * ExecutarAsync admits one request at a time and shares the predicate, collector and pending task
 * with the receive handler under a lock. Callers get null, a RespostaDispositivo built from the
 * final line, or values gathered along the way.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LANLENOR
{
    public sealed class ConversaGateway : IDisposable
    {
        /// <summary>
        /// Operation numbers that replies carry as an integer "op"; CasaRemoto and CasaLote compare
        /// them to tell which request a line answers.
        /// </summary>
        public const int OpGet = 16;
        public const int OpSet = 17;
        public const int OpSave = 18;
        public const int OpReboot = 19;
        public const int OpDump = 20;
        public const int OpSetLote = 21;

        /// <summary>
        /// Character budget for one serialized set_lote request; DividirLote splits values so each
        /// chunk stays within it when possible.
        /// </summary>
        public const int LinhaLoteMaxCaracteres = 900;

        /// <summary>
        /// Waits passed to ExecutarAsync; if one elapses before the end line arrives, the call
        /// yields null or RespostaDispositivo.SemResposta().
        /// </summary>
        private const int TempoLimiteLoteMs = 45000;
        private const int TempoLimiteRemotoMs = 8000;
        private const int TempoLimiteLocalMs = 4000;
        private const int TempoLimiteListaMs = 20000;
        private const int TempoLimiteReinicioMs = 15000;

        private readonly ICanalConfiguracaoDispositivo _canal;
        /// <summary>
        /// Serializes ExecutarAsync so only one predicate, collector and pending task is installed
        /// at a time and lines are not attributed to the wrong request.
        /// </summary>
        private readonly SemaphoreSlim _umPorVez = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Guards _fim, _coletor and _pendente, which the requesting thread and the channel's
        /// receive callback both touch.
        /// </summary>
        private readonly object _lock = new object();
        private Func<JObject, bool> _fim;
        private Action<JObject> _coletor;
        /// <summary>
        /// Non-null only while a request waits; cleared when the end line matches, on send failure,
        /// on timeout, or on Dispose.
        /// </summary>
        private TaskCompletionSource<JObject> _pendente;
        private bool _descartado;

        /// <summary>
        /// Raised from the receive callback, outside the lock, for every parsed line with
        /// "grupos_envio", whether or not a request is pending.
        /// </summary>
        public event Action<JObject> PacoteRecebido;

        public ConversaGateway(ICanalConfiguracaoDispositivo canal)
        {
            _canal = canal ?? throw new ArgumentNullException("canal");
            // The subscription made here is removed only in Dispose.
            _canal.LinhaSerialRecebida += AoReceberLinha;
        }

        public bool PortaAberta { get { return _canal.PortaAberta; } }

        public void Dispose()
        {
            if (_descartado) return;
            _descartado = true;

            _canal.LinhaSerialRecebida -= AoReceberLinha;
            lock (_lock)
            {
                // Completing with null makes a waiting ExecutarAsync return null, the same result
                // as no reply.
                if (_pendente != null) _pendente.TrySetResult(null);
                _pendente = null;
            }
        }

        private void AoReceberLinha(string linha)
        {
            JObject pacote = LerJson(linha);
            if (pacote == null) return;

            if (pacote["grupos_envio"] != null)
            {
                Action<JObject> ouvintes = PacoteRecebido;
                if (ouvintes != null) ouvintes(pacote);
            }

            lock (_lock)
            {
                // With nothing pending, the line is dropped here; only the event above has seen
                // it.
                if (_pendente == null) return;
                // The collector runs before the end test, so it also sees the final line, and it
                // runs under the lock on the receive thread.
                if (_coletor != null) _coletor(pacote);
                if (_fim != null && _fim(pacote))
                {
                    TaskCompletionSource<JObject> tcs = _pendente;
                    // Clearing _pendente first means later lines return at the check above, so the
                    // collector and predicate stop running and the task is completed once.
                    _pendente = null;
                    tcs.TrySetResult(pacote);
                }
            }
        }

        private static JObject LerJson(string linha)
        {
            if (string.IsNullOrEmpty(linha)) return null;
            string bruto = linha.Trim();
            // Only trimmed text starting with '{' is parsed, so plain-text log lines are skipped
            // cheaply; malformed JSON also yields null rather than an exception.
            if (bruto.Length < 2 || bruto[0] != '{') return null;

            try { return JObject.Parse(bruto); }
            catch (JsonException) { return null; }
        }

        // ---- primitiva unica: enviar uma linha, anotar tudo que chegar, parar no sentinela ----

        private async Task<JObject> ExecutarAsync(
            string enviar, Func<JObject, bool> fim, Action<JObject> coletor, int tempoLimiteMs)
        {
            // Waits without a time limit for any earlier request to finish.
            await _umPorVez.WaitAsync().ConfigureAwait(false);
            try
            {
                // Checked after the semaphore is taken, so a request queued before Dispose returns
                // null instead of sending.
                if (_descartado) return null;

                // Continuations run asynchronously so the awaiting code does not resume inline on
                // the receive thread while _lock is held.
                var tcs = new TaskCompletionSource<JObject>(TaskCreationOptions.RunContinuationsAsynchronously);
                // Installed before sending so a reply that arrives immediately is not missed.
                lock (_lock)
                {
                    _fim = fim;
                    _coletor = coletor;
                    _pendente = tcs;
                }

                if (!_canal.EnviarLinhaConfiguracao(enviar))
                {
                    // A failed send returns null at once without waiting for the timeout.
                    LimparPendente();
                    return null;
                }

                Task concluida = await Task.WhenAny(tcs.Task, Task.Delay(tempoLimiteMs)).ConfigureAwait(false);
                // Cleared after the race in both outcomes, so lines arriving after a timeout are
                // ignored.
                LimparPendente();

                // Result does not block because the winning task has already completed; a
                // Dispose-completed task also yields null here.
                return ReferenceEquals(concluida, tcs.Task) ? tcs.Task.Result : null;
            }
            finally { _umPorVez.Release(); }
        }

        private void LimparPendente()
        {
            lock (_lock)
            {
                _fim = null;
                _coletor = null;
                _pendente = null;
            }
        }

        // ---- catalogo completo ----

        public async Task<CatalogoDispositivo> CarregarCatalogoAsync(string idioma)
        {
            MontadorCatalogo montador = new MontadorCatalogo();
            // The end predicate ignores the line and asks the builder whether it has finished;
            // because the collector feeds it first, the line that completes the catalog also ends
            // the wait.
            JObject final = await ExecutarAsync(
                "CATALOGO=" + idioma,
                o => montador.Concluido,
                o => montador.AdicionarLinha(o),
                TempoLimiteListaMs).ConfigureAwait(false);

            // A timeout discards whatever the builder gathered.
            return final == null ? null : montador.Resultado;
        }

        // ---- operacoes remotas ----

        public Task<RespostaDispositivo> LerRemotoAsync(long dst, string chave)
        {
            JObject pedido = new JObject { ["op"] = "get", ["dst"] = dst, ["p"] = chave };
            return PedirRemotoAsync(pedido, OpGet, dst, chave);
        }

        public Task<RespostaDispositivo> AlterarRemotoAsync(long dst, string chave, JToken valor)
        {
            JObject pedido = new JObject { ["op"] = "set", ["dst"] = dst, ["p"] = chave, ["v"] = valor };
            return PedirRemotoAsync(pedido, OpSet, dst, chave);
        }

        public Task<RespostaDispositivo> GravarRemotoAsync(long dst)
        {
            JObject pedido = new JObject { ["op"] = "save", ["dst"] = dst };
            return PedirRemotoAsync(pedido, OpSave, dst, null);
        }

        public Task<RespostaDispositivo> ReiniciarRemotoAsync(long dst)
        {
            JObject pedido = new JObject { ["op"] = "reboot", ["dst"] = dst };
            return PedirRemotoAsync(pedido, OpReboot, dst, null);
        }

        private async Task<RespostaDispositivo> PedirRemotoAsync(JObject pedido, int op, long dst, string chave)
        {
            // No collector: only the single matching reply is kept.
            JObject final = await ExecutarAsync(
                pedido.ToString(Formatting.None),
                o => CasaRemoto(o, op, dst, chave),
                null,
                TempoLimiteRemotoMs).ConfigureAwait(false);

            if (final == null) return RespostaDispositivo.SemResposta();

            RespostaDispositivo r = new RespostaDispositivo
            {
                Ok = final["ok"] != null && final["ok"].Type == JTokenType.Boolean && (bool)final["ok"],
                Erro = MontadorCatalogo.Texto(final, "err"),
                Valor = final["v"],
                NaFila = MontadorCatalogo.Booleano(final, "fila") || MontadorCatalogo.Booleano(final, "via_fila"),
                Linha = final
            };

            long? nack = MontadorCatalogo.Longo(final, "nack_cod");
            // The nack code is narrowed to int with a plain cast.
            if (nack.HasValue) r.NackCodigo = (int)nack.Value;

            return r;
        }

        private static bool CasaRemoto(JObject o, int op, long dst, string chave)
        {
            // Lines without "ok" never match, so unrelated traffic cannot end a remote request.
            if (o["ok"] == null) return false;

            JToken cmd = o["op"];
            // With an integer op the reply must carry the same op; "dst" and "p" are checked only
            // when present, so a reply missing either still matches.
            if (cmd != null && cmd.Type == JTokenType.Integer)
            {
                if ((int)cmd != op) return false;

                long? dstResposta = MontadorCatalogo.Longo(o, "dst");
                if (dstResposta.HasValue && dstResposta.Value != dst) return false;

                if (chave == null) return true;
                string pResposta = MontadorCatalogo.Texto(o, "p");
                return pResposta == null ||
                    string.Equals(pResposta, chave, StringComparison.OrdinalIgnoreCase);
            }

            // Lines with no op or a non-integer op match only as error replies that carry "err"
            // and no "cmd".
            if (o["err"] == null || o["cmd"] != null) return false;

            string p = MontadorCatalogo.Texto(o, "p");
            // An error that names a key must name this request's key, case-insensitively.
            if (chave != null && p != null)
                return string.Equals(p, chave, StringComparison.OrdinalIgnoreCase);

            string erro = MontadorCatalogo.Texto(o, "err");
            // Errors without a key are accepted only for these three codes; for example
            // {"ok":false,"err":"json_invalido"} ends any pending remote request.
            return erro == "dst_ausente" || erro == "json_invalido" || erro == "op_ausente";
        }

        public Task<RespostaDispositivo> LerTudoRemotoAsync(long dst)
        {
            JObject pedido = new JObject { ["op"] = "dump", ["dst"] = dst };
            // dump uses the batch matcher and its longer timeout.
            return PedirLoteAsync(pedido, OpDump, "dump", dst);
        }

        public Task<RespostaDispositivo> AlterarLoteRemotoAsync(long dst, JObject valores)
        {
            JObject pedido = new JObject
            {
                ["op"] = "set_lote",
                ["dst"] = dst,
                ["v"] = valores ?? new JObject()
            };
            return PedirLoteAsync(pedido, OpSetLote, "set_lote", dst);
        }

        private async Task<RespostaDispositivo> PedirLoteAsync(JObject pedido, int op, string nomeOp, long dst)
        {
            JObject final = await ExecutarAsync(
                pedido.ToString(Formatting.None),
                o => CasaLote(o, op, nomeOp, dst),
                null,
                TempoLimiteLoteMs).ConfigureAwait(false);

            // Same construction as PedirRemotoAsync but without NaFila.
            if (final == null) return RespostaDispositivo.SemResposta();

            RespostaDispositivo r = new RespostaDispositivo
            {
                Ok = final["ok"] != null && final["ok"].Type == JTokenType.Boolean && (bool)final["ok"],
                Erro = MontadorCatalogo.Texto(final, "err"),
                Valor = final["v"],
                Linha = final
            };

            long? nack = MontadorCatalogo.Longo(final, "nack_cod");
            if (nack.HasValue) r.NackCodigo = (int)nack.Value;

            return r;
        }

        private static bool CasaLote(JObject o, int op, string nomeOp, long dst)
        {
            // Requires "ok" and rejects "cmd" lines, so local command replies cannot end a batch
            // request.
            if (o["ok"] == null || o["cmd"] != null) return false;

            JToken cmd = o["op"];
            string erro = MontadorCatalogo.Texto(o, "err");

            if (cmd == null)
            {
                // A reply without op is accepted only for these generic error codes, including
                // dst_colide_com_broadcast, which the remote matcher does not accept.
                return erro == "dst_ausente" ||
                       erro == "json_invalido" ||
                       erro == "op_ausente" ||
                       erro == "dst_colide_com_broadcast";
            }

            if (cmd.Type == JTokenType.Integer)
            {
                // An integer op must match; "dst" must equal the target only when the reply
                // includes it.
                if ((int)cmd != op) return false;

                long? dstResposta = MontadorCatalogo.Longo(o, "dst");
                return !dstResposta.HasValue || dstResposta.Value == dst;
            }

            // A string op is accepted only as op_desconhecida echoing this operation's name
            // case-insensitively, which lets SemSuporteRapido detect the missing operation.
            if (cmd.Type == JTokenType.String &&
                erro == "op_desconhecida" &&
                string.Equals((string)cmd, nomeOp, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            return false;
        }

        public static bool SemSuporteRapido(RespostaDispositivo r)
        {
            // Null responses and successes return false; of the failures, only these cases return
            // true.
            if (r == null || r.Ok) return false;

            if (r.Erro == "op_desconhecida" || r.Erro == "tabela_diferente") return true;
            // A "nack" error counts only when its code is present and equals 3.
            if (r.Erro == "nack" && r.NackCodigo.HasValue) return r.NackCodigo.Value == 3;

            return false;
        }

        /// <summary>
        /// Returns only the "v" objects, not full requests; callers wrap each in a set_lote request
        /// such as AlterarLoteRemotoAsync builds.
        /// </summary>
        public static List<JObject> DividirLote(IEnumerable<KeyValuePair<string, JToken>> valores, long dst)
        {
            List<JObject> lotes = new List<JObject>();

            JObject esqueleto = new JObject
            {
                ["op"] = "set_lote",
                ["dst"] = dst,
                ["v"] = new JObject()
            };
            // For dst 5 the skeleton {"op":"set_lote","dst":5,"v":{}} is 32 characters, so baseLen
            // is 32.
            int baseLen = esqueleto.ToString(Formatting.None).Length;

            JObject corrente = new JObject();
            int tamanho = baseLen;

            foreach (KeyValuePair<string, JToken> par in valores)
            {
                // Each pair costs its serialized "key":value length plus one for a separating
                // comma.
                int cabecalho = new JProperty(par.Key, par.Value).ToString(Formatting.None).Length + 1;

                // With baseLen 32 and pairs costing 101, eight pairs reach 840 and the ninth would
                // make 941, so a new chunk starts; a lone oversized pair is still placed alone,
                // since the current chunk must be non-empty to split.
                if (corrente.Count > 0 && tamanho + cabecalho > LinhaLoteMaxCaracteres)
                {
                    lotes.Add(corrente);
                    corrente = new JObject();
                    tamanho = baseLen;
                }

                // A repeated key overwrites the earlier value in the chunk, but its cost is still
                // added.
                corrente[par.Key] = par.Value;
                tamanho += cabecalho;
            }

            if (corrente.Count > 0) lotes.Add(corrente);
            return lotes;
        }

        public async Task<Dictionary<string, JToken>> LerLocalTodosAsync()
        {
            // Keys compare ignoring case, so a later line for the same key replaces the earlier
            // value.
            Dictionary<string, JToken> valores = new Dictionary<string, JToken>(StringComparer.OrdinalIgnoreCase);

            JObject final = await ExecutarAsync(
                "PARAM_LER=TODOS",
                o => Cmd(o) == "param_ler" && MontadorCatalogo.Booleano(o, "fim"),
                o =>
                {
                    if (Cmd(o) != "param_ler") return;
                    string p = MontadorCatalogo.Texto(o, "p");
                    if (p != null && o["v"] != null) valores[p] = o["v"];
                },
                TempoLimiteListaMs).ConfigureAwait(false);

            // A timeout yields null, not the partial dictionary.
            return final == null ? null : valores;
        }

        public async Task<RespostaDispositivo> AlterarLocalAsync(string chave, string valorTexto)
        {
            JObject r = await ExecutarAsync(
                "PARAM_ALTERAR=" + chave + "," + (valorTexto ?? string.Empty),
                o => Cmd(o) == "param_alterar" &&
                     string.Equals(MontadorCatalogo.Texto(o, "p"), chave, StringComparison.OrdinalIgnoreCase),
                null,
                TempoLimiteLocalMs).ConfigureAwait(false);

            return ParaResposta(r);
        }

        public async Task<RespostaDispositivo> GravarLocalAsync()
        {
            JObject r = await ExecutarAsync(
                "SAVE_ALL",
                o => Cmd(o) == "save_all",
                null,
                TempoLimiteLocalMs).ConfigureAwait(false);

            return ParaResposta(r);
        }

        public async Task<RespostaDispositivo> AplicarRadioLocalAsync()
        {
            JObject r = await ExecutarAsync(
                "APPLY_LORA",
                o => string.Equals(MontadorCatalogo.Texto(o, "acao"), "apply_lora", StringComparison.OrdinalIgnoreCase),
                null,
                TempoLimiteLocalMs).ConfigureAwait(false);

            return ParaResposta(r);
        }

        public Task<JObject> SensoresListaAsync()
        {
            // Returns the raw final line, or null on send failure, timeout or Dispose.
            return ExecutarAsync(
                "SENSORES_LISTA",
                o => Cmd(o) == "sensores_lista",
                null,
                TempoLimiteLocalMs);
        }

        public Task<JObject> FilaStatusAsync()
        {
            return ExecutarAsync(
                "FILA_STATUS",
                o => Cmd(o) == "fila_status",
                null,
                TempoLimiteLocalMs);
        }

        public async Task<RespostaDispositivo> FilaLimparAsync()
        {
            JObject r = await ExecutarAsync(
                "FILA_LIMPAR",
                o => Cmd(o) == "fila_limpar",
                null,
                TempoLimiteLocalMs).ConfigureAwait(false);

            return ParaResposta(r);
        }

        public async Task<ResultadoReinicio> ReiniciarLocalAsync()
        {
            ResultadoReinicio resultado = new ResultadoReinicio();

            JObject linhaBoot = await ExecutarAsync(
                "REBOOT",
                o => MontadorCatalogo.Booleano(o, "boot"),
                o =>
                {
                    if (string.Equals(MontadorCatalogo.Texto(o, "acao"), "reboot", StringComparison.OrdinalIgnoreCase))
                        resultado.Confirmou = true;
                },
                TempoLimiteReinicioMs).ConfigureAwait(false);

            resultado.LinhaBoot = linhaBoot;
            resultado.Voltou = linhaBoot != null;
            // A boot line counts as confirmation even if no acknowledgement line was seen; with no
            // boot line within the timeout, Voltou is false and Confirmou reflects only the
            // acknowledgement.
            if (resultado.Voltou) resultado.Confirmou = true;

            return resultado;
        }

        private static RespostaDispositivo ParaResposta(JObject r)
        {
            if (r == null) return RespostaDispositivo.SemResposta();

            bool ok = r["ok"] != null && r["ok"].Type == JTokenType.Boolean && (bool)r["ok"];
            return new RespostaDispositivo
            {
                Ok = ok,
                Erro = MontadorCatalogo.Texto(r, "err") ?? MontadorCatalogo.Texto(r, "erro"),
                Valor = r["v"],
                Linha = r
            };
        }

        public sealed class ResultadoReinicio
        {
            public bool Confirmou { get; set; }
            public bool Voltou { get; set; }
            public JObject LinhaBoot { get; set; }
        }

        private static string Cmd(JObject o)
        {
            string v = MontadorCatalogo.Texto(o, "cmd");
            // Lowercased so callers can compare against lowercase literals regardless of how the
            // device cased "cmd".
            return v == null ? null : v.ToLowerInvariant();
        }

        public static string IdiomaCatalogo(string idiomaSia)
        {
            // Matches on prefix after lowercasing: "pt-BR" gives "pt", "ES" gives "es", and null
            // or any other text gives "en".
            string chave = (idiomaSia ?? string.Empty).ToLowerInvariant();
            if (chave.StartsWith("pt", StringComparison.Ordinal)) return "pt";
            if (chave.StartsWith("es", StringComparison.Ordinal)) return "es";
            if (chave.StartsWith("zh", StringComparison.Ordinal)) return "zh";
            return "en";
        }

        public static string TextoParaSerial(JToken valor)
        {
            // Null and JSON null become empty text; integers are written with invariant digits,
            // strings without quotes, and anything else as compact JSON, so true becomes "true"
            // and {"a":1} stays {"a":1}.
            if (valor == null || valor.Type == JTokenType.Null) return string.Empty;
            if (valor.Type == JTokenType.Integer)
                return ((long)valor).ToString(System.Globalization.CultureInfo.InvariantCulture);
            if (valor.Type == JTokenType.String) return (string)valor;
            return valor.ToString(Formatting.None);
        }
    }

    public sealed class AlteracaoParametro
    {
        public ParametroCatalogo Parametro { get; set; }

        public JToken Valor { get; set; }

        public string ErroChave { get; set; }
    }
}
