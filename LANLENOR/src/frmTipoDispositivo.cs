/*
 * Lists device types in the shared catalogue window, with no type filter. The subtitle shows how
 * many models each type has.
 */
namespace LANLENOR
{
    /// <summary>
    /// Janela Catalogo4X dos tipos de dispositivo. So leitura.
    /// </summary>
    [System.ComponentModel.DesignerCategory("Code")]
    public class frmTipoDispositivo : JanelaCatalogo4X
    {
        public frmTipoDispositivo() : base("Catalogo4X_tipos", "tipo-dispositivo")
        {
        }

        protected override System.Collections.Generic.List<ItemCatalogo4X> Ler(IFonteCatalogo4X fonte)
        {
            return fonte.TiposDispositivo();
        }

        protected override string Subtitulo(ItemCatalogo4X item)
        {
            // Zero uses its own text key instead of the plural form, so a type without models gets
            // a dedicated message.
            return item.Modelos == 0
                ? T("nenhumModelo")
                : Plural("modeloUm", "modelosVarios", item.Modelos);
        }
    }
}
