/*
 * Translates the purchase-order form's visible texts through a language lookup and runs that
 * translation when the form loads. OnLoad lets the base class raise Load first, then calls
 * AplicarIdioma, which guards Idioma_AtualizarTextos against exceptions. Idioma_AtualizarTextos
 * copies translated strings onto labels, grid column headers, toolbar buttons and the window
 * title, using keys built as "frmOrdemCompra_" plus control name plus property name.
 */
namespace LANLENOR
{
    using System;
    using System.Windows.Forms;
    using FontAwesome.Sharp;
    using Microsoft.VisualBasic;
    using LANLENOR.Class;
    using gv;
    using LANLENOR.Visual;

    public partial class frmOrdemCompra : Form, LANLENOR.Class.IFormularioTraduzivel
    {
        /// <summary>
        /// Public entry point of IFormularioTraduzivel, so other code can re-apply the language to
        /// this open form, not only at load time.
        /// </summary>
        public void AplicarIdioma()
        {
            // An exception stops the remaining assignments, so controls after the failing one keep
            // their earlier text. The error is logged with this method's name as context and is
            // not rethrown, so loading or re-translating the form carries on.
            try { Idioma_AtualizarTextos(); } catch (Exception ex) { LANLENOR.Class.ErroHelper.Registrar(ex, "frmOrdemCompra.AplicarIdioma"); }
        }

        private void Idioma_AtualizarTextos()
        {
            // Each label's Text replaces the value applied from resources in InitializeComponent.
            // If a key is renamed here, the matching entry in the language data must be renamed
            // too.
            label11.Text = LanguageManager.T("frmOrdemCompra_label11_Text");
            label10.Text = LanguageManager.T("frmOrdemCompra_label10_Text");
            label9.Text = LanguageManager.T("frmOrdemCompra_label9_Text");
            label5.Text = LanguageManager.T("frmOrdemCompra_label5_Text");
            label4.Text = LanguageManager.T("frmOrdemCompra_label4_Text");
            label3.Text = LanguageManager.T("frmOrdemCompra_label3_Text");
            label12.Text = LanguageManager.T("frmOrdemCompra_label12_Text");
            label7.Text = LanguageManager.T("frmOrdemCompra_label7_Text");
            label2.Text = LanguageManager.T("frmOrdemCompra_label2_Text");
            label8.Text = LanguageManager.T("frmOrdemCompra_label8_Text");
            label1.Text = LanguageManager.T("frmOrdemCompra_label1_Text");
            // Only these grid columns get translated headers. The id, status, client-id and access
            // columns keep the headers applied from resources.
            oc_codigo.HeaderText = LanguageManager.T("frmOrdemCompra_oc_codigo_HeaderText");
            cli_nome.HeaderText = LanguageManager.T("frmOrdemCompra_cli_nome_HeaderText");
            oc_data_ordem_compra.HeaderText = LanguageManager.T("frmOrdemCompra_oc_data_ordem_compra_HeaderText");
            oc_data_recebimento.HeaderText = LanguageManager.T("frmOrdemCompra_oc_data_recebimento_HeaderText");
            oc_data_divulgacao_interna.HeaderText = LanguageManager.T("frmOrdemCompra_oc_data_divulgacao_interna_HeaderText");
            oc_data_entrega_cliente.HeaderText = LanguageManager.T("frmOrdemCompra_oc_data_entrega_cliente_HeaderText");
            oc_data_entrega_proveedor.HeaderText = LanguageManager.T("frmOrdemCompra_oc_data_entrega_proveedor_HeaderText");
            oc_timestamp.HeaderText = LanguageManager.T("frmOrdemCompra_oc_timestamp_HeaderText");
            oc_comentario.HeaderText = LanguageManager.T("frmOrdemCompra_oc_comentario_HeaderText");
            cli_unidade.HeaderText = LanguageManager.T("frmOrdemCompra_cli_unidade_HeaderText");
            oc_id_arquivo.HeaderText = LanguageManager.T("frmOrdemCompra_oc_id_arquivo_HeaderText");
            arquivo_codigo_arquivo.HeaderText = LanguageManager.T("frmOrdemCompra_arquivo_codigo_arquivo_HeaderText");
            arquivo_revisao.HeaderText = LanguageManager.T("frmOrdemCompra_arquivo_revisao_HeaderText");
            label6.Text = LanguageManager.T("frmOrdemCompra_label6_Text");
            this.tsbSair.Text = LanguageManager.T("frmOrdemCompra_tsbSair_Text");
            this.tsbSair.ToolTipText = LanguageManager.T("frmOrdemCompra_tsbSair_ToolTipText");
            this.tsbSalvarEnviar.Text = LanguageManager.T("frmOrdemCompra_tsbSalvarEnviar_Text");
            this.tsbSalvarEnviar.ToolTipText = LanguageManager.T("frmOrdemCompra_tsbSalvarEnviar_ToolTipText");
            this.tsbGuardar.Text = LanguageManager.T("frmOrdemCompra_tsbGuardar_Text");
            this.tsbGuardar.ToolTipText = LanguageManager.T("frmOrdemCompra_tsbGuardar_ToolTipText");
            this.tsbAdicinar.Text = LanguageManager.T("frmOrdemCompra_tsbAdicinar_Text");
            this.tsbAdicinar.ToolTipText = LanguageManager.T("frmOrdemCompra_tsbAdicinar_ToolTipText");
            this.tsbAlterar.Text = LanguageManager.T("frmOrdemCompra_tsbAlterar_Text");
            this.tsbAlterar.ToolTipText = LanguageManager.T("frmOrdemCompra_tsbAlterar_ToolTipText");
            this.tsbClearUpload.Text = LanguageManager.T("frmOrdemCompra_tsbClearUpload_Text");
            this.tsbClearUpload.ToolTipText = LanguageManager.T("frmOrdemCompra_tsbClearUpload_ToolTipText");
            // This button and the refresh button get only a translated tooltip. Their Text stays
            // as set from resources, and they show just an icon.
            this.tsbExcluirPerm.ToolTipText = LanguageManager.T("frmOrdemCompra_tsbExcluirPerm_ToolTipText");
            this.tsbExcluir.Text = LanguageManager.T("frmOrdemCompra_tsbExcluir_Text");
            this.tsbExcluir.ToolTipText = LanguageManager.T("frmOrdemCompra_tsbExcluir_ToolTipText");
            this.tsbSendUpload.Text = LanguageManager.T("frmOrdemCompra_tsbSendUpload_Text");
            this.tsbSendUpload.ToolTipText = LanguageManager.T("frmOrdemCompra_tsbSendUpload_ToolTipText");
            this.tsbAtualizaGrid.ToolTipText = LanguageManager.T("frmOrdemCompra_tsbAtualizaGrid_ToolTipText");
            // Sets the window title.
            this.Text = LanguageManager.T("frmOrdemCompra_Form_Text");
            this.tsbRecuperarExcluido.Text = LanguageManager.T("frmOrdemCompra_tsbRecuperarExcluido_Text");
            this.tsbRecuperarExcluido.ToolTipText = LanguageManager.T("frmOrdemCompra_tsbRecuperarExcluido_ToolTipText");
            // The result-count label is not set from a key here. It is passed to complexClass so
            // the count text is re-emitted in the current language.
            complexClass.reemitirTotalResultadoIdioma(this.tslTotalResultado);
        }

        protected override void OnLoad(EventArgs e)
        {
            // The base call raises the Load event, so frmOrdemCompra_Load runs before translation.
            // Any text that handler sets on these controls is then overwritten by the translated
            // values.
            base.OnLoad(e);
            this.AplicarIdioma();
        }
    }
}
