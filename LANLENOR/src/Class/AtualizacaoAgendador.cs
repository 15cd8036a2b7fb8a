using System;
using System.Threading;
using System.Threading.Tasks;

namespace LANLENOR.Class
{
    /// <summary>
    /// Self-update em segundo plano: le a politica (sia_controle_versao), consulta o feed,
    /// baixa a nova versao e avisa a tela principal (cartao "versao pronta"). A aplicacao
    /// fica para o encerramento (AtualizacaoEncerramento). Enquanto nada fica pronto, volta
    /// a consultar a cada IntervaloVerificacao.
    /// </summary>
    public static class AtualizacaoAgendador
    {
        private static readonly TimeSpan IntervaloVerificacao = TimeSpan.FromHours(1);
        private static readonly object _lock = new object();
        private static CancellationTokenSource _cancelamento = null;

        /// <summary>Disparado (fora da thread da UI) quando uma versao baixada aguarda reinicio.</summary>
        public static event EventHandler AtualizacaoPronta;

        /// <summary>Disparado (fora da thread da UI) quando um download comeca.</summary>
        public static event EventHandler DownloadIniciado;

        /// <summary>Versao baixada aguardando reinicio; null se nenhuma.</summary>
        public static string VersaoPronta { get; private set; }

        public static string VersaoEmDownload { get; private set; }

        /// <summary>Progresso do download em curso, 0 a 100.</summary>
        public static int ProgressoAtual { get; private set; }

        public static bool BaixandoAgora { get; private set; }

        /// <summary>Inicia o ciclo uma unica vez por sessao; chamadas seguintes nao fazem nada.</summary>
        public static void IniciarEmSegundoPlano()
        {
            CancellationToken token;
            lock (_lock)
            {
                if (_cancelamento != null)
                {
                    return;
                }
                _cancelamento = new CancellationTokenSource();
                token = _cancelamento.Token;
            }
            Task.Run(() => ExecutarAsync(token));
        }

        /// <summary>Interrompe o ciclo e um download em curso (encerramento do SIA).</summary>
        public static void Cancelar()
        {
            lock (_lock)
            {
                if (_cancelamento != null)
                {
                    _cancelamento.Cancel();
                }
            }
        }

        private static async Task ExecutarAsync(CancellationToken token)
        {
            try
            {
                while (!token.IsCancellationRequested && !await VerificarEBaixarAsync(token))
                {
                    await Task.Delay(IntervaloVerificacao, token);
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                AtualizacaoLog.Registrar("falha no agendador de atualizacao", ex);
            }
        }

        /// <summary>True quando uma versao ficou pronta (nao ha mais o que consultar).</summary>
        private static async Task<bool> VerificarEBaixarAsync(CancellationToken token)
        {
            AtualizacaoPolitica politica = AtualizacaoPolitica.Carregar();
            if (!politica.PermiteAtualizarAgora())
            {
                return false;
            }

            Velopack.VelopackAsset pendente = AtualizacaoServico.ObterAtualizacaoPendente(politica.UrlFeed, politica.Canal);
            if (pendente != null)
            {
                MarcarPronta(pendente.Version.ToString());
                return true;
            }

            Velopack.UpdateInfo info = await AtualizacaoServico.VerificarAsync(politica.UrlFeed, politica.Canal, politica.VersaoAlvo);
            if (info == null || token.IsCancellationRequested)
            {
                return false;
            }

            VersaoEmDownload = info.TargetFullRelease.Version.ToString();
            ProgressoAtual = 0;
            BaixandoAgora = true;
            DownloadIniciado?.Invoke(null, EventArgs.Empty);
            bool baixou = await AtualizacaoServico.BaixarAsync(politica.UrlFeed, politica.Canal, info,
                progresso => ProgressoAtual = progresso, token);
            BaixandoAgora = false;
            if (baixou)
            {
                MarcarPronta(VersaoEmDownload);
            }
            return baixou;
        }

        private static void MarcarPronta(string versao)
        {
            VersaoPronta = versao;
            AtualizacaoLog.Registrar("versao pronta para aplicar no encerramento: " + versao);
            AtualizacaoPronta?.Invoke(null, EventArgs.Empty);
        }
    }
}
