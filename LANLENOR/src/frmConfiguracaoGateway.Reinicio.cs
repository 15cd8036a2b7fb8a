using System;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using LANLENOR.Class;
using LANLENOR.Properties;

namespace LANLENOR
{
    public partial class frmConfiguracaoGateway
    {
        /// <summary>Liga o botao de reinicio aos eventos da tela</summary>
        private void ConfigurarReinicio()
        {
            tsbReiniciar.Click += TsbReiniciar_Click;
        }

        /// <summary>So com a sessao local aberta: fora dela nao ha cabo para reiniciar</summary>
        private void AtualizarBotaoReinicio()
        {
            // Only needs the session open, not the catalog, so restart works even when the catalog
            // failed to load.
            tsbReiniciar.Enabled = !_ocupado && _sessaoAberta;
        }

        private async void TsbReiniciar_Click(object sender, EventArgs e)
        {
            await ExecutarComTratamentoAsync(ReiniciarDispositivoAsync, "frmConfiguracaoGateway.Reiniciar");
        }

        /// <summary>Confirma, reinicia e volta a ler depois que o aparelho responde</summary>
        private async System.Threading.Tasks.Task ReiniciarDispositivoAsync()
        {
            // The restart is confirmed before asking about edits, so declining it does not ask
            // twice.
            if (_ocupado || !_sessaoAberta || !ConfirmarReinicio() || !PodeDescartarAlteracoes())
            {
                return;
            }
            ConversaGateway.ResultadoReinicio resultado = await EnviarReinicioAsync();
            if (!TelaAtiva)
            {
                return;
            }
            // No confirm means the device did not acknowledge; confirmed but not back means it did
            // not return in time.
            if (!resultado.Confirmou)
            {
                lblAviso.Text = LanguageManager.T("ConfigDispositivo_Reinicio_SemResposta");
                return;
            }
            if (!resultado.Voltou)
            {
                lblAviso.Text = LanguageManager.T("ConfigDispositivo_Reinicio_SemVolta");
                return;
            }
            lblAviso.Text = LanguageManager.T("ConfigDispositivo_Reinicio_Concluido");
            await LerDepoisDoReinicioAsync();
        }

        private bool ConfirmarReinicio()
        {
            return MessageBox.Show(this,
                LanguageManager.T("ConfigDispositivo_Reinicio_Confirmar"),
                LanguageManager.T("ConfigDispositivo_Confirmar_Titulo"),
                MessageBoxButtons.YesNo, MessageBoxIcon.Warning,
                MessageBoxDefaultButton.Button2) == DialogResult.Yes;
        }

        private async System.Threading.Tasks.Task<ConversaGateway.ResultadoReinicio> EnviarReinicioAsync()
        {
            DefinirOcupado(true);
            try
            {
                lblAviso.Text = LanguageManager.T("ConfigDispositivo_Reinicio_Aguardando");
                return await _conversa.ReiniciarLocalAsync();
            }
            finally
            {
                DefinirOcupado(false);
            }
        }

        /// <summary>Depois da volta le de novo a configuracao, como ao abrir a tela</summary>
        private async System.Threading.Tasks.Task LerDepoisDoReinicioAsync()
        {
            // If the catalog failed before the restart, it is loaded now.
            if (_catalogo == null)
            {
                // Sem catalogo ainda: carrega o catalogo primeiro e so depois le os valores.
                if (await CarregarCatalogoAsync())
                {
                    await LerConfiguracaoAsync();
                }
                return;
            }
            await LerConfiguracaoAsync();
        }
    }
}
