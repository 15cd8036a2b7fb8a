/*
 * Implements IFormularioTraduzivel for the chart form by reading every visible text from
 * LanguageManager. Each key follows the pattern "graficoSonda_<control>_<property>". AplicarIdioma
 * runs on load and can be called again after a language change. It updates the tab titles, the
 * fixed grid column headers, the toolbar buttons and the window title, then the extra columns'
 * headers and the card layout's texts. Errors are logged rather than thrown, so a failed
 * translation never blocks the form from opening.
 */
namespace LANLENOR.Visual.graficoSonda
{
    using System;
    using System.Windows.Forms;
    using LANLENOR.BD;
    using LANLENOR.Class;

    public partial class graficoSonda : IFormularioTraduzivel
    {
        /// <summary>
        /// Public entry point for the interface. An exception is logged and swallowed, so the texts
        /// set before the failing line keep their new values and the ones after it keep their old
        /// values.
        /// </summary>
        public void AplicarIdioma()
        {
            try { Idioma_AtualizarTextos(); }
            catch (Exception ex) { ErroHelper.Registrar(ex, "graficoSonda.AplicarIdioma"); }
        }

        /// <summary>
        /// Each assignment replaces a designer text with the translation for its key. Adding a
        /// control to the form needs a matching key here for it to be translated.
        /// </summary>
        private void Idioma_AtualizarTextos()
        {
            tabPage1.Text = LanguageManager.T("graficoSonda_tabPage1_Text");
            tabPage3.Text = LanguageManager.T("graficoSonda_tabPage3_Text");
            colPidTimestampUtc.HeaderText = LanguageManager.T("graficoSonda_colPidTimestampUtc_HeaderText");
            colPidStatus.HeaderText = LanguageManager.T("graficoSonda_colPidStatus_HeaderText");
            colPidDadoAtual.HeaderText = LanguageManager.T("graficoSonda_colPidDadoAtual_HeaderText");
            colPidWearRateMmH.HeaderText = LanguageManager.T("graficoSonda_colPidWearRateMmH_HeaderText");
            colPidVidaBateria.HeaderText = LanguageManager.T("graficoSonda_colPidVidaBateria_HeaderText");
            colPidBatteryVoltage.HeaderText = LanguageManager.T("graficoSonda_colPidBatteryVoltage_HeaderText");
            colPidRssiIntensidadeSinalRecebido.HeaderText = LanguageManager.T("graficoSonda_colPidRssiIntensidadeSinalRecebido_HeaderText");
            colPidContadorNumeroPacote.HeaderText = LanguageManager.T("graficoSonda_colPidContadorNumeroPacote_HeaderText");
            colPidPacketLossPct.HeaderText = LanguageManager.T("graficoSonda_colPidPacketLossPct_HeaderText");
            colPidLatencyMs.HeaderText = LanguageManager.T("graficoSonda_colPidLatencyMs_HeaderText");
            colPidTemperatureSensor.HeaderText = LanguageManager.T("graficoSonda_colPidTemperatureSensor_HeaderText");
            colPidAlertFlag.HeaderText = LanguageManager.T("graficoSonda_colPidAlertFlag_HeaderText");
            colPidCodigoProduto.HeaderText = LanguageManager.T("graficoSonda_colPidCodigoProduto_HeaderText");
            colPidRevisaoProduto.HeaderText = LanguageManager.T("graficoSonda_colPidRevisaoProduto_HeaderText");
            colPidNomeSensorSoftware.HeaderText = LanguageManager.T("graficoSonda_colPidNomeSensorSoftware_HeaderText");
            colPidNumeroOrdemCompra.HeaderText = LanguageManager.T("graficoSonda_colPidNumeroOrdemCompra_HeaderText");
            colPidIdArquivoProjetoSoftware.HeaderText = LanguageManager.T("graficoSonda_colPidIdArquivoProjetoSoftware_HeaderText");
            colPidIdModelo3dSoftware.HeaderText = LanguageManager.T("graficoSonda_colPidIdModelo3dSoftware_HeaderText");
            colPidIdSensorSoftware.HeaderText = LanguageManager.T("graficoSonda_colPidIdSensorSoftware_HeaderText");
            colPidIdDispositivoHardware.HeaderText = LanguageManager.T("graficoSonda_colPidIdDispositivoHardware_HeaderText");
            colPidDesvioDesgasteVsEsperadoPct.HeaderText = LanguageManager.T("graficoSonda_colPidDesvioDesgasteVsEsperadoPct_HeaderText");
            colPidQuantidadeMedicoesSugeridaRestante.HeaderText = LanguageManager.T("graficoSonda_colPidQuantidadeMedicoesSugeridaRestante_HeaderText");
            colPidIntervaloMedicaoSugeridoHoras.HeaderText = LanguageManager.T("graficoSonda_colPidIntervaloMedicaoSugeridoHoras_HeaderText");
            colPidModoOtimizacaoBateria.HeaderText = LanguageManager.T("graficoSonda_colPidModoOtimizacaoBateria_HeaderText");
            colPidRawPayloadJson.HeaderText = LanguageManager.T("graficoSonda_colPidRawPayloadJson_HeaderText");
            tabPage4.Text = LanguageManager.T("graficoSonda_tabPage4_Text");
            tabPage5.Text = LanguageManager.T("graficoSonda_tabPage5_Text");
            tabPage6.Text = LanguageManager.T("graficoSonda_tabPage6_Text");
            tabPage7.Text = LanguageManager.T("graficoSonda_tabPage7_Text");
            tabPage8.Text = LanguageManager.T("graficoSonda_tabPage8_Text");
            tabPage9.Text = LanguageManager.T("graficoSonda_tabPage9_Text");
            tabPage10.Text = LanguageManager.T("graficoSonda_tabPage10_Text");
            tabPage2.Text = LanguageManager.T("graficoSonda_tabPage2_Text");
            tsbSair.Text = LanguageManager.T("graficoSonda_tsbSair_Text");
            tsbSalvarEnviar.Text = LanguageManager.T("graficoSonda_tsbSalvarEnviar_Text");
            tsbGuardar.Text = LanguageManager.T("graficoSonda_tsbGuardar_Text");
            tsbAdicinar.Text = LanguageManager.T("graficoSonda_tsbAdicinar_Text");
            tsbAlterar.Text = LanguageManager.T("graficoSonda_tsbAlterar_Text");
            // These two buttons also carry a tooltip, which has its own key apart from the button
            // text.
            tsbAlterar.ToolTipText = LanguageManager.T("graficoSonda_tsbAlterar_ToolTipText");
            tsbClearUpload.Text = LanguageManager.T("graficoSonda_tsbClearUpload_Text");
            tsbExcluir.Text = LanguageManager.T("graficoSonda_tsbExcluir_Text");
            tsbExcluir.ToolTipText = LanguageManager.T("graficoSonda_tsbExcluir_ToolTipText");
            tsbSendUpload.Text = LanguageManager.T("graficoSonda_tsbSendUpload_Text");
            tsbFiltro.Text = LanguageManager.T("graficoSonda_tsbFiltro_Text");
            // this.Text is the window title, under the form-level key "graficoSonda_Form_Text".
            this.Text = LanguageManager.T("graficoSonda_Form_Text");
            tsbRecuperarExcluido.Text = LanguageManager.T("graficoSonda_tsbRecuperarExcluido_Text");

            // Runs after the designer texts: the extra columns' headers first, then the card
            // layout's texts. The latter run through ExecutarPasso4X under the step name "idioma",
            // so their errors are logged there rather than by AplicarIdioma.
            Idioma_AtualizarColunas4XMQTT();
            AoAplicarIdioma4X();
        }

        protected override void OnLoad(EventArgs e)
        {
            // The base call comes first, so Load handlers run before the texts are translated. The
            // translations then overwrite anything those handlers set for the same controls.
            base.OnLoad(e);
            AplicarIdioma();
        }
    }
}
