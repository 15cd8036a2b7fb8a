/*
 * Lists device models in the shared catalogue window, with the type filter turned on. Each row
 * shows a subtitle of the type, the entry count and any measured quantities, plus one colour mark
 * per quantity. Each quantity id picks its mark colour from a fixed palette.
 */
using System.Collections.Generic;
using System.Drawing;

namespace LANLENOR
{
    /// <summary>
    /// Janela Catalogo4X dos modelos de dispositivo, com o filtro pelo tipo.
    /// </summary>
    [System.ComponentModel.DesignerCategory("Code")]
    public class frmModeloDispositivo : JanelaCatalogo4X
    {
        public frmModeloDispositivo() : base("Catalogo4X_modelos", "modelo-dispositivo")
        {
        }

        protected override bool TemFiltroDeTipo { get { return true; } }

        protected override System.Collections.Generic.List<ItemCatalogo4X> Ler(IFonteCatalogo4X fonte)
        {
            return fonte.ModelosDispositivo();
        }

        protected override string Subtitulo(ItemCatalogo4X item)
        {
            // Plural picks between the singular and plural text keys from the entry count.
            // Measured quantities are appended only when the model has any.
            string texto = item.NomeTipo + " · " + Plural("entradaUm", "entradasVarias", item.Entradas);
            return item.Grandezas.Count == 0 ? texto : texto + " · " + string.Join(", ", item.Grandezas);
        }

        /// <summary>
        /// Uma cor por grandeza que o modelo mede, na ordem do catalogo.
        /// </summary>
        protected override IList<Color> Marcas(ItemCatalogo4X item)
        {
            var cores = new List<Color>();
            foreach (int id in item.IdsGrandeza)
                cores.Add(CoresGrandeza[(id - 1 + CoresGrandeza.Length * 100) % CoresGrandeza.Length]);
            return cores;
        }

        private static readonly Color[] CoresGrandeza = new Color[]
        {
            Class.Tema4X.Acento,
            Color.FromArgb(230, 112, 30),
            Color.FromArgb(30, 111, 217),
            Color.FromArgb(31, 157, 99),
            Color.FromArgb(196, 43, 28),
            Color.FromArgb(120, 120, 135)
        };
    }
}
