using System;
using System.IO;
using Newtonsoft.Json.Linq;

namespace LANLENOR.Class
{
    /// <summary>
    /// Pontos unicos de decisao: canal, caminhos, guardas e detecao
    /// do tipo de instalacao. Mantido em um unico lugar para que canal, feed e
    /// caminhos andem juntos e nao haja divergencia entre chamadas.
    /// </summary>
    public static class AtualizacaoAmbiente
    {
        /// <summary>Identificador do pacote Velopack; tambem nome da pasta de estado local.</summary>
        public const string PackId = "SIA-ERP";

        /// <summary>Canal usado quando nenhum canal valido e informado.</summary>
        public const string CanalPadrao = "estavel";

        /// <summary>
        /// URL de feed usada quando scv_url_feed estiver vazia no banco.
        /// </summary>
        public const string UrlFeedFallback = "https://updates.example/download/";

        /// <summary>Canais aceitos; qualquer outro valor cai no padrao.</summary>
        public static readonly string[] CanaisPermitidos = new string[] { "estavel", "beta" };

        /// <summary>
        /// Allowlist de hosts permitidos para o feed de atualizacao. Vazia,
        /// qualquer host de uma URI absoluta e aceito.
        /// </summary>
        public static readonly string[] HostsPermitidos =
        {
        };

        /// <summary>Liga o botao de atualizacao na tela principal.</summary>
        public static readonly bool BotaoAtualizacaoAtivo = true;

        /// <summary>Liga a exibicao do progresso do download.</summary>
        public static readonly bool BotaoProgressoDownloadAtivo = true;

        /// <summary>True se a UrlFeed e uma URI absoluta com host aceito.</summary>
        public static bool ValidarUrlFeed(string url)
        {
            // Null, empty and whitespace-only URLs are rejected before parsing, so callers may
            // pass database values unchecked.
            if (string.IsNullOrWhiteSpace(url))
            {
                AtualizacaoLog.Registrar("URL de feed vazia; atualizacao nao sera tentada");
                return false;
            }
            Uri uri;
            // The URL is trimmed only for this check; callers that keep the URL must trim it
            // themselves, as Carregar does.
            if (!Uri.TryCreate(url.Trim(), UriKind.Absolute, out uri))
            {
                AtualizacaoLog.Registrar("URL de feed mal formada: " + url);
                return false;
            }
            // Adding a single host to HostsPermitidos turns this check on for every URL; until
            // then any absolute URI passes.
            if (HostsPermitidos.Length > 0)
            {
                bool achou = false;
                for (int i = 0; i < HostsPermitidos.Length; i++)
                {
                    // Hosts compare ignoring case but must match exactly, so a listed host does
                    // not admit its subdomains.
                    if (string.Equals(HostsPermitidos[i], uri.Host, StringComparison.OrdinalIgnoreCase))
                    {
                        achou = true;
                        break;
                    }
                }
                if (!achou)
                {
                    AtualizacaoLog.Registrar("URL de feed com host fora da allowlist: " + uri.Host);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Registra, uma unica vez por sessao, que o manifesto assinado nao
        /// esta implementado e a autorizacao depende do banco de controle.
        /// </summary>
        public static void RegistrarDividaDeSegurancaUmaVez()
        {
            // The flag is set under the lock and the message is written outside it, so concurrent
            // callers log it at most once per process.
            lock (_lock)
            {
                if (_dividaRegistrada)
                {
                    return;
                }
                _dividaRegistrada = true;
            }
            AtualizacaoLog.Registrar("ATENCAO: manifesto assinado nao implementado (etapa 3a) - a autorizacao do binario depende exclusivamente do banco de controle. Retomar por CONTINUAR_AUTO_UPDATE.md antes de qualquer cliente real (etapa 9).");
        }

        /// <summary>
        /// Pasta local por usuario onde ficam instalacao.id e os logs do updater.
        /// </summary>
        public static string RaizEstadoLocal
        {
            get
            {
                // This is a per-user folder named after PackId. ExisteOutroProcessoNaInstalacao
                // also uses this path as the installation root, so changing it moves both.
                return Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    PackId);
            }
        }

        /// <summary>Subpasta de log, sempre dentro de RaizEstadoLocal.</summary>
        public static string PastaLog { get { return Path.Combine(RaizEstadoLocal, "logs"); } }

        /// <summary>
        /// True quando esta execucao roda a partir de uma instalacao Velopack
        /// nao portatil. Calculado uma vez por sessao; em falha retorna false.
        /// </summary>
        public static bool EhInstalacaoVelopack
        {
            get
            {
                lock (_lock)
                {
                    // The result is cached for the whole session and never recomputed, including a
                    // false caused by an exception.
                    if (_ehVelopackCalculado)
                    {
                        return _ehVelopack;
                    }
                    try
                    {
                        Velopack.Locators.IVelopackLocator loc = Velopack.Locators.VelopackLocator.Current;
                        // Portable copies and runs without an installed version count as
                        // non-Velopack, which turns off applying updates on close.
                        _ehVelopack = loc != null && loc.CurrentlyInstalledVersion != null && !loc.IsPortable;
                    }
                    catch (Exception ex)
                    {
                        AtualizacaoLog.Registrar("EhInstalacaoVelopack indisponivel", ex);
                        _ehVelopack = false;
                    }
                    _ehVelopackCalculado = true;
                    return _ehVelopack;
                }
            }
        }

        /// <summary>
        /// Canal Velopack desta instalacao; null quando indisponivel.
        /// </summary>
        public static string CanalInstalado
        {
            get
            {
                try
                {
                    // Unlike EhInstalacaoVelopack, this property and VersaoInstalada query the
                    // locator on every read.
                    Velopack.Locators.IVelopackLocator loc = Velopack.Locators.VelopackLocator.Current;
                    if (loc == null)
                    {
                        return null;
                    }
                    return loc.Channel;
                }
                catch (Exception ex)
                {
                    AtualizacaoLog.Registrar("CanalInstalado indisponivel", ex);
                    return null;
                }
            }
        }

        /// <summary>
        /// Versao atualmente instalada (release Velopack). Null quando
        /// nao e instalacao Velopack.
        /// </summary>
        public static string VersaoInstalada
        {
            get
            {
                try
                {
                    Velopack.Locators.IVelopackLocator loc = Velopack.Locators.VelopackLocator.Current;
                    if (loc == null || loc.CurrentlyInstalledVersion == null)
                    {
                        return null;
                    }
                    return loc.CurrentlyInstalledVersion.ToString();
                }
                catch (Exception ex)
                {
                    AtualizacaoLog.Registrar("VersaoInstalada indisponivel", ex);
                    return null;
                }
            }
        }

        /// <summary>
        /// True quando update-policy.json declara mode=managed. Default falso
        /// quando o arquivo não existe ou o JSON está ilegível.
        /// </summary>
        public static bool AtualizacaoGerenciadaExternamente
        {
            get { CarregarPoliticaLocal(); return _gerenciadaExternamente; }
        }

        /// <summary>
        /// True quando update-policy.json ativa o canal beta localmente.
        /// </summary>
        public static bool CanalBetaAutorizadoLocalmente
        {
            get { CarregarPoliticaLocal(); return _betaAutorizado; }
        }

        /// <summary>
        /// Resolve o canal: vazio/desconhecido cai em estável; 'beta' sem
        /// autorização local decai em estável em silêncio, nunca com exceção.
        /// </summary>
        public static string ResolverCanal(string canalSolicitado)
        {
            if (string.IsNullOrWhiteSpace(canalSolicitado))
            {
                return CanalPadrao;
            }
            // Input is trimmed and lower-cased before lookup, so " Beta " is treated as "beta".
            string secreto = canalSolicitado.Trim().ToLowerInvariant();
            bool permitido = false;
            for (int i = 0; i < CanaisPermitidos.Length; i++)
            {
                if (string.Equals(CanaisPermitidos[i], secreto, StringComparison.Ordinal))
                {
                    permitido = true;
                    break;
                }
            }
            if (!permitido)
            {
                return CanalPadrao;
            }
            // Beta needs both the database value and the local policy file. Reading this property
            // may load the policy file on first use.
            if (string.Equals(secreto, "beta", StringComparison.Ordinal) && !CanalBetaAutorizadoLocalmente)
            {
                return CanalPadrao;
            }
            return secreto;
        }

        private static void CarregarPoliticaLocal()
        {
            lock (_lock)
            {
                if (_carregado)
                {
                    return;
                }
                // The policy is marked loaded before it is read. A missing or unreadable file is
                // therefore never retried in this session, and both flags keep false.
                _carregado = true;
                try
                {
                    // This is a machine-wide folder (CommonApplicationData\SIA), unlike the
                    // per-user RaizEstadoLocal.
                    string pasta = Path.Combine(
                        Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                        "SIA");
                    string caminho = Path.Combine(pasta, ArquivoPoliticaLocal);
                    if (!File.Exists(caminho))
                    {
                        return;
                    }
                    JObject json = JObject.Parse(File.ReadAllText(caminho));
                    JToken mode = json["mode"];
                    if (mode != null)
                    {
                        // Only a "mode" of "managed", in any letter case, marks the machine as
                        // managed; any other value leaves it unmanaged.
                        _gerenciadaExternamente = string.Equals((string)mode, "managed", StringComparison.OrdinalIgnoreCase);
                    }
                    JToken beta = json["allowBetaChannel"];
                    if (beta != null)
                    {
                        // A non-boolean allowBetaChannel throws here after mode was already
                        // applied, so managed=true can survive a bad beta value.
                        _betaAutorizado = (bool)beta;
                    }
                    AtualizacaoLog.Registrar(string.Format(
                        "politica local lida: managed={0} beta={1}",
                        _gerenciadaExternamente, _betaAutorizado));
                }
                catch (Exception ex)
                {
                    AtualizacaoLog.Registrar("falha ao ler update-policy.json (assumindo maquina nao gerenciada)", ex);
                }
            }
        }

        private const string ArquivoPoliticaLocal = "update-policy.json";

        /// <summary>Exigir HTTPS no feed. Default false.</summary>
        public const bool ExigirHttps = false;

        private static readonly object _lock = new object();
        private static bool _carregado = false;
        private static bool _gerenciadaExternamente = false;
        private static bool _betaAutorizado = false;
        private static bool _dividaRegistrada = false;
        private static bool _ehVelopack = false;
        private static bool _ehVelopackCalculado = false;
    }
}
