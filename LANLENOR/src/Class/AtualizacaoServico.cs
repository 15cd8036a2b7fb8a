using System;
using System.Threading.Tasks;

namespace LANLENOR.Class
{
    /// <summary>
    /// Camada de servico do auto-update: consulta, download e agendamento de
    /// aplicacao via Velopack.
    /// </summary>
    public static class AtualizacaoServico
    {
        private static readonly object _lock = new object();
        private static Velopack.UpdateManager _gerenciador = null;
        private static string _canalDoGerenciador = null;
        private static string _urlDoGerenciador = null;

        /// <summary>
        /// UpdateManager configurado com a URL do banco e o canal resolvido.
        /// Mantido em cache e reconstruido so se a URL ou o canal mudarem
        /// entre chamadas.
        /// </summary>
        private static Velopack.UpdateManager ObterGerenciador(string urlFeed, string canal)
        {
            // Validation runs before the lock on every call, so a URL rejected now is refused even
            // if a cached manager exists for it.
            if (!AtualizacaoAmbiente.ValidarUrlFeed(urlFeed))
            {
                return null;
            }
            lock (_lock)
            {
                // The cache key is exact text: a URL differing only by a trailing slash or letter
                // case builds a new manager.
                if (_gerenciador != null
                    && string.Equals(_canalDoGerenciador, canal, StringComparison.Ordinal)
                    && string.Equals(_urlDoGerenciador, urlFeed, StringComparison.Ordinal))
                {
                    return _gerenciador;
                }
                Velopack.UpdateOptions opcoes = new Velopack.UpdateOptions();
                // Downgrades are refused here and again in VerificarAsync through IsDowngrade.
                opcoes.AllowVersionDowngrade = false; // D1: nunca voltar
                opcoes.ExplicitChannel = canal;       // canal sai do banco
                // The security message is logged only once per process, on the first manager
                // built.
                AtualizacaoAmbiente.RegistrarDividaDeSegurancaUmaVez();
                _gerenciador = new Velopack.UpdateManager(urlFeed, opcoes, null);
                _canalDoGerenciador = canal;
                _urlDoGerenciador = urlFeed;
                return _gerenciador;
            }
        }

        /// <summary>
        /// True se ja existe uma atualizacao baixada aguardando reinicio.
        /// </summary>
        public static bool ExisteAtualizacaoPendente(string urlFeed, string canal)
        {
            try
            {
                Velopack.UpdateManager gerenciador = ObterGerenciador(urlFeed, canal);
                // Any exception is reported as no pending update.
                return gerenciador != null
                    && gerenciador.IsInstalled
                    && gerenciador.UpdatePendingRestart != null;
            }
            catch (Exception ex)
            {
                AtualizacaoLog.Registrar("falha ao consultar atualizacao pendente", ex);
                return false;
            }
        }

        /// <summary>Ativo baixado aguardando reinicio; null se nenhum.</summary>
        public static Velopack.VelopackAsset ObterAtualizacaoPendente(string urlFeed, string canal)
        {
            try
            {
                Velopack.UpdateManager gerenciador = ObterGerenciador(urlFeed, canal);
                if (gerenciador == null || !gerenciador.IsInstalled)
                {
                    return null;
                }
                // This is null when nothing has been downloaded; the close path treats null as
                // nothing to apply.
                return gerenciador.UpdatePendingRestart;
            }
            catch (Exception ex)
            {
                AtualizacaoLog.Registrar("falha ao obter atualizacao pendente", ex);
                return null;
            }
        }

        /// <summary>
        /// Consulta o feed (URL e canal vindos do banco) e devolve a atualizacao
        /// encontrada, ou null quando nao ha nova versao, o feed oferece
        /// downgrade ou outra versao que nao a alvo, ou ha qualquer falha.
        /// Nunca lanca para o chamador.
        /// </summary>
        public static async Task<Velopack.UpdateInfo> VerificarAsync(string urlFeed, string canal, string versaoAlvo)
        {
            try
            {
                Velopack.UpdateManager gerenciador = ObterGerenciador(urlFeed, canal);
                if (gerenciador == null || !gerenciador.IsInstalled)
                {
                    AtualizacaoLog.Registrar(
                        "verificacao ignorada: nao e instalacao Velopack ou URL recusada");
                    return null;
                }
                // Because of ConfigureAwait(false), the rest of this method does not resume on the
                // UI context.
                Velopack.UpdateInfo info = await gerenciador.CheckForUpdatesAsync()
                    .ConfigureAwait(false);
                if (info == null)
                {
                    return null;
                }
                if (info.IsDowngrade)
                {
                    AtualizacaoLog.Registrar("feed ofereceu downgrade; recusado (D1)");
                    return null;
                }
                // An empty target skips this check. Otherwise the full release on offer must match
                // the target as text, so "1.2" does not match "1.2.0".
                if (!string.IsNullOrWhiteSpace(versaoAlvo))
                {
                    string oferecida = info.TargetFullRelease != null && info.TargetFullRelease.Version != null
                        ? info.TargetFullRelease.Version.ToString()
                        : null;
                    if (!string.Equals(oferecida, versaoAlvo.Trim(), StringComparison.OrdinalIgnoreCase))
                    {
                        AtualizacaoLog.Registrar(string.Format(
                            "feed ofereceu {0} mas a versao alvo anunciada e {1}; recusado (D1)",
                            oferecida ?? "(nula)", versaoAlvo));
                        return null;
                    }
                }
                AtualizacaoLog.Registrar(string.Format(
                    "atualizacao disponivel: {0} (deltas={1})",
                    info.TargetFullRelease != null ? info.TargetFullRelease.Version.ToString() : "(nula)",
                    info.DeltasToTarget != null ? info.DeltasToTarget.Length : 0));
                return info;
            }
            catch (Exception ex)
            {
                AtualizacaoLog.Registrar("falha ao verificar atualizacoes", ex);
                return null;
            }
        }

        /// <summary>
        /// Baixa a atualizacao. O encerramento do SIA cancela o download via
        /// token. Falha nao corrompe a instalacao atual.
        /// </summary>
        public static async Task<bool> BaixarAsync(
            string urlFeed,
            string canal,
            Velopack.UpdateInfo info,
            Action<int> progresso,
            System.Threading.CancellationToken cancelamento)
        {
            // A null info returns false without creating or touching a manager.
            if (info == null)
            {
                return false;
            }
            try
            {
                Velopack.UpdateManager gerenciador = ObterGerenciador(urlFeed, canal);
                if (gerenciador == null)
                {
                    return false;
                }
                // progresso receives values from the library. Cancelling ends the download with
                // OperationCanceledException, which is caught separately below.
                await gerenciador.DownloadUpdatesAsync(info, progresso, cancelamento).ConfigureAwait(false);
                AtualizacaoLog.Registrar(string.Format(
                    "download concluido: {0}",
                    info.TargetFullRelease != null ? info.TargetFullRelease.Version.ToString() : "(nula)"));
                return true;
            }
            catch (OperationCanceledException)
            {
                // A cancellation is logged as information, not as an error.
                AtualizacaoLog.Registrar("download cancelado (encerramento do SIA)");
                return false;
            }
            catch (Exception ex)
            {
                AtualizacaoLog.Registrar("falha no download da atualizacao", ex);
                return false;
            }
        }

        /// <summary>
        /// Agenda a aplicacao silenciosa da atualizacao baixada para depois
        /// que o processo sair, reiniciando o SIA se pedido. Chamado so no
        /// encerramento, depois da revalidacao da politica.
        /// </summary>
        public static bool AgendarAplicacaoAposSair(
            string urlFeed,
            string canal,
            Velopack.VelopackAsset ativo,
            bool reiniciar = false)
        {
            if (ativo == null)
            {
                return false;
            }
            try
            {
                Velopack.UpdateManager gerenciador = ObterGerenciador(urlFeed, canal);
                if (gerenciador == null)
                {
                    return false;
                }
                // With silent true, no updater UI is shown. The update is applied only after this
                // process exits, and restart follows the user's request.
                gerenciador.WaitExitThenApplyUpdates(ativo, silent: true, restart: reiniciar);
                AtualizacaoLog.Registrar(string.Format(
                    "aplicacao agendada para apos a saida: {0} (reiniciar={1})",
                    ativo.Version != null ? ativo.Version.ToString() : "(nula)",
                    reiniciar));
                return true;
            }
            catch (Exception ex)
            {
                AtualizacaoLog.Registrar("falha ao agendar a aplicacao da atualizacao", ex);
                return false;
            }
        }
    }
}
