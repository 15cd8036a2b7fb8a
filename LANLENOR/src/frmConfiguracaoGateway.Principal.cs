/*
 * Keeps the form in the current language. AplicarIdioma rewrites every fixed text on the screen.
 * When a catalog is loaded in a language different from the one now selected, it also starts a
 * background download of the catalog in the new language. That reload saves the values read from
 * the device, rebuilds the grid from the new catalog, then puts the values back and refreshes the
 * header fields. It is skipped while the form is busy or while the grid holds unsent edits.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LANLENOR.Class;
using LANLENOR.Properties;

namespace LANLENOR
{
    public partial class frmConfiguracaoGateway
    {
        // Traducao: ligada aos textos fixos da tela e repetida quando o idioma global troca.
        /// <summary>Prepara na tela os textos que dependem do idioma atual</summary>
        public void AplicarIdioma()
        {
            try
            {
                // The fixed texts are updated first, so labels change even when the catalog is not
                // reloaded.
                Idioma_AtualizarTextos();
                // O catalogo vem do aparelho no idioma pedido: com o idioma trocado, a grade de
                // parametros e descricoes vem nova. Os valores lidos do aparelho sao guardados
                // e devolvidos por cima do catalogo recem-baixado.
                if (_catalogo != null
                    && !string.Equals(_catalogo.Idioma,
                        ConversaGateway.IdiomaCatalogo(LanguageManager.IdiomaAtual),
                        StringComparison.OrdinalIgnoreCase))
                {
                    // The task is discarded on purpose. RecarregarTextosDoCatalogoAsync catches
                    // and logs its own exceptions and always releases the busy flag.
                    _ = RecarregarTextosDoCatalogoAsync();
                }
            }
            catch (Exception erro)
            {
                // Language errors are logged and never shown, so switching language cannot
                // interrupt the user.
                ErroHelper.Registrar(erro, "frmConfiguracaoGateway.AplicarIdioma");
            }
        }

        private void Idioma_AtualizarTextos()
        {
            // The plain title is set here. When the 4X layout is active, AtualizarTituloJanela4X
            // appends the port to it.
            Text = LanguageManager.T("frmConfiguracaoGateway_Form_Text");
            tabPage1.Text = LanguageManager.T("frmConfiguracaoGateway_tabPage1_Text");
            lblDeviceId.Text = LanguageManager.T("frmConfiguracaoGateway_lblDeviceId_Text");
            lblApelido.Text = LanguageManager.T("frmConfiguracaoGateway_lblApelido_Text");
            lblPorta.Text = LanguageManager.T("frmConfiguracaoGateway_lblPorta_Text");
            lblFirmware.Text = LanguageManager.T("frmConfiguracaoGateway_lblFirmware_Text");
            lblPerfil.Text = LanguageManager.T("frmConfiguracaoGateway_lblPerfil_Text");
            lblWifi.Text = LanguageManager.T("frmConfiguracaoGateway_lblWifi_Text");
            lblServidor.Text = LanguageManager.T("frmConfiguracaoGateway_lblServidor_Text");
            tabParametros.Text = LanguageManager.T("frmConfiguracaoGateway_tabParametros_Text");
            tabReaders.Text = LanguageManager.T("frmConfiguracaoGateway_tabReaders_Text");
            tabFila.Text = LanguageManager.T("frmConfiguracaoGateway_tabFila_Text");
            btnLimparFila.Text = LanguageManager.T("frmConfiguracaoGateway_btnLimparFila_Text");
            tsbSair.ToolTipText = LanguageManager.T("frmConfiguracaoGateway_tsbSair_ToolTipText");
            tsbSalvarEnviar.ToolTipText = LanguageManager.T("frmConfiguracaoGateway_tsbSalvarEnviar_ToolTipText");
            tsbGuardar.ToolTipText = LanguageManager.T("frmConfiguracaoGateway_tsbGuardar_ToolTipText");
            tsbAtualizar.ToolTipText = LanguageManager.T("frmConfiguracaoGateway_tsbAtualizar_ToolTipText");
            tsbClear.ToolTipText = LanguageManager.T("frmConfiguracaoGateway_tsbClear_ToolTipText");
            tsbSendUpload.ToolTipText = LanguageManager.T("frmConfiguracaoGateway_tsbSendUpload_ToolTipText");
            tsbExportarParametros.Text = LanguageManager.T("frmConfiguracaoGateway_tsbExportarParametros_Text");
            tsbExportarParametros.ToolTipText = LanguageManager.T("frmConfiguracaoGateway_tsbExportarParametros_ToolTipText");
            tsbExportarReaders.Text = LanguageManager.T("frmConfiguracaoGateway_tsbExportarReaders_Text");
            tsbExportarReaders.ToolTipText = LanguageManager.T("frmConfiguracaoGateway_tsbExportarReaders_ToolTipText");
            tsbReiniciar.Text = LanguageManager.T("frmConfiguracaoGateway_tsbReiniciar_Text");
            tsbReiniciar.ToolTipText = LanguageManager.T("frmConfiguracaoGateway_tsbReiniciar_ToolTipText");
            tsbImportarDeReader.Text = LanguageManager.T("frmConfiguracaoGateway_tsbImportarDeReader_Text");
            tsbImportarDeReader.ToolTipText = LanguageManager.T("frmConfiguracaoGateway_tsbImportarDeReader_ToolTipText");
            tsbImportarDeGateway.Text = LanguageManager.T("frmConfiguracaoGateway_tsbImportarDeGateway_Text");
            tsbImportarDeGateway.ToolTipText = LanguageManager.T("frmConfiguracaoGateway_tsbImportarDeGateway_ToolTipText");

            // The readers and queue column titles are rebuilt from their own key prefixes.
            AplicarTitulosGridsExtras();
            // The parameterless constructor never creates _gridParametros, so it may be null here.
            if (_gridParametros != null)
            {
                _gridParametros.AplicarTitulos();
            }
            // The total label is shown only once a catalog has filled the grid.
            if (_catalogo != null)
            {
                ConfiguracaoDispositivoTela.MostrarTotal(tslTotalResultado, _gridParametros.Total);
            }
        }

        /// <summary>Baixa o catalogo no idioma novo e refaz a grade mantendo os valores lidos do aparelho</summary>
        private async System.Threading.Tasks.Task RecarregarTextosDoCatalogoAsync()
        {
            // Rebuilding the grid would throw away typed but unsent values, so the reload waits
            // for the next read in that case. Busy also blocks it, so it never overlaps another
            // device operation.
            if (_ocupado || _gridParametros.ObterAlteracoes().Count > 0)
            {
                // Com alteracao ainda nao enviada nao se refaz a grade: se jogaria a edicao fora.
                // O catalogo novo fica para a proxima leitura.
                return;
            }
            // Busy is set before the device call, so buttons stay disabled until the grid has been
            // rebuilt.
            DefinirOcupado(true);
            try
            {
                var novo = await _conversa.CarregarCatalogoAsync(
                    ConversaGateway.IdiomaCatalogo(LanguageManager.IdiomaAtual));
                // The form may have closed during the download. A null catalog keeps the old grid
                // as it was.
                if (!TelaAtiva || novo == null)
                {
                    return;
                }
                // The device values are saved before MontarComCatalogo rebuilds the grid, because
                // the rebuild starts from the catalog alone.
                Dictionary<string, JToken> guardados = _gridParametros.ValoresDispositivo();
                MontarComCatalogo(novo);
                // Each saved value goes back into the new grid and updates the nickname, profile,
                // Wi-Fi and server fields of the header.
                foreach (KeyValuePair<string, JToken> item in guardados)
                {
                    _gridParametros.DefinirValorDispositivo(item.Key, item.Value);
                    AtualizarCabecalhoComValor(item.Key, item.Value);
                }
            }
            catch (Exception erro)
            {
                // Failures are only logged. The old grid was replaced only if MontarComCatalogo
                // had already run.
                ErroHelper.Registrar(erro, "frmConfiguracaoGateway.RecarregarTextosDoCatalogo");
            }
            finally
            {
                // The busy flag is cleared on every path, including the early returns.
                DefinirOcupado(false);
            }
        }
    }
}
