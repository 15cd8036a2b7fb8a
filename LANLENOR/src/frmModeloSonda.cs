/*
 * Lists probe models in the shared catalogue window, with the type filter turned on. The subtitle
 * shows the model summary when there is one, otherwise the type name.
 */
namespace LANLENOR
{
    /// <summary>
    /// Janela Catalogo4X dos modelos de sonda, filtrados pelo tipo.
    /// </summary>
    [System.ComponentModel.DesignerCategory("Code")]
    public class frmModeloSonda : JanelaCatalogo4X
    {
        public frmModeloSonda() : base("Catalogo4X_sondas", "modelo-sonda")
        {
        }

        protected override bool TemFiltroDeTipo { get { return true; } }

        protected override System.Collections.Generic.List<ItemCatalogo4X> Ler(IFonteCatalogo4X fonte)
        {
            return fonte.ModelosSonda();
        }

        protected override string Subtitulo(ItemCatalogo4X item)
        {
            return string.IsNullOrEmpty(item.Resumo) ? item.NomeTipo : item.Resumo;
        }
    }
}
