using System;
using System.Threading;
using System.Windows.Forms;

namespace LANLENOR.Class
{
    /// <summary>
    /// Encerramento limpo coordenado. Aplica a atualizacao somente no
    /// encerramento REAL da aplicacao — nunca em desligamento do Windows ou
    /// fechamento pelo Gerenciador de Tarefas. Nao aplica com outro processo
    /// ativo na instalacao, maquina gerenciada ou politica que nao permita.
    /// </summary>
    public static class AtualizacaoEncerramento
    {
        /// <summary>Timeout maximo da re-checagem tardia no encerramento.</summary>
        public static int TimeoutRevalidacaoMilissegundos { get { return TimeoutRevalidacaoMs; } }

        /// <summary>
        /// Usuario confirmou "Atualizar e reiniciar": depois do encerramento
        /// limpo o SIA volta a ser iniciado apos aplicar a atualizacao.
        /// </summary>
        public static void SolicitarReinicioAposAplicar()
        {
            _reinicioSolicitado = true;
            AtualizacaoLog.Registrar("usuario pediu reinicio para atualizar pelo botao da tela principal");
        }

        /// <summary>
        /// Marca o encerramento REAL da aplicacao e registra o motivo.
        /// Desligamento do Windows ou Gerenciador de Tarefas adiam a
        /// atualizacao. Tambem cancela o agendamento do self-update.
        /// </summary>
        public static void MarcarEncerramentoReal(CloseReason motivo)
        {
            try
            {
                // This is set for every close reason; AplicarSePermitido does nothing until this
                // method has run.
                _encerramentoReal = true;
                // Windows shutdown and Task Manager closing both defer the update; every other
                // CloseReason allows it.
                _desligamentoDoWindows = motivo == CloseReason.WindowsShutDown
                    || motivo == CloseReason.TaskManagerClosing;
                if (_desligamentoDoWindows)
                {
                    AtualizacaoLog.Registrar(string.Format(
                        "encerramento por {0}: atualizacao adiada para o proximo arranque", motivo));
                }
                AtualizacaoAgendador.Cancelar();
            }
            catch (Exception ex)
            {
                AtualizacaoLog.Registrar("falha ao marcar o encerramento", ex);
            }
        }

        /// <summary>
        /// Ponto unico de aplicacao no encerramento. Fail-open
        /// local: policy em timeout entra como NaoAtualizar e cancela.
        /// </summary>
        public static void AplicarSePermitido()
        {
            try
            {
                // The cheap in-memory checks come first, so a deferred close never waits on the
                // database.
                if (!_encerramentoReal)
                {
                    return;
                }
                if (_desligamentoDoWindows)
                {
                    return;
                }
                if (!AtualizacaoAmbiente.EhInstalacaoVelopack)
                {
                    return;
                }
                if (AtualizacaoAmbiente.AtualizacaoGerenciadaExternamente)
                {
                    AtualizacaoLog.Registrar("maquina managed; aplicacao no encerramento ignorada (D4)");
                    return;
                }

                // The database re-check is capped at 2000 ms, so a slow server delays closing by
                // at most that before the update is given up.
                AtualizacaoPolitica politica = AtualizacaoPolitica.CarregarComTimeout(TimeoutRevalidacaoMs);
                if (!politica.PermiteAtualizarAgora())
                {
                    return;
                }

                Velopack.VelopackAsset ativo = AtualizacaoServico.ObterAtualizacaoPendente(politica.UrlFeed, politica.Canal);
                if (ativo == null)
                {
                    return;
                }

                // Com reinicio pedido, espera a instalacao ficar livre antes de agendar.
                if (_reinicioSolicitado)
                {
                    // This waits up to 6000 ms. Its result is ignored because the scan just below
                    // makes the decision.
                    AtualizacaoInstanciaUnica.AguardarLiberacaoDaInstalacao(EsperaLiberacaoMs);
                }
                // This scan runs with or without a restart request; any other process in the
                // installation defers the update to a later close.
                if (AtualizacaoInstanciaUnica.ExisteOutroProcessoNaInstalacao())
                {
                    AtualizacaoLog.Registrar("adiado_multi_instancia: outro processo ativo na instalacao (D2)");
                    return;
                }

                AtualizacaoServico.AgendarAplicacaoAposSair(politica.UrlFeed, politica.Canal, ativo, _reinicioSolicitado);
            }
            catch (Exception ex)
            {
                AtualizacaoLog.Registrar("falha ao aplicar a atualizacao no encerramento", ex);
            }
        }

        /// <summary>Orcamento da re-checagem de URL/politica.</summary>
        private const int TimeoutRevalidacaoMs = 2000;
        /// <summary>Orcamento da espera pela liberacao da instalacao antes de agendar.</summary>
        private const int EsperaLiberacaoMs = 6000;

        private static bool _encerramentoReal = false;
        private static bool _desligamentoDoWindows = false;
        private static bool _reinicioSolicitado = false;
    }
}
