using System.Collections.Generic;
using LANLENOR.BD;

namespace LANLENOR.Class
{
    /// <summary>
    /// Item do indice de busca do sistema (menus nativos e formularios abertos).
    /// </summary>
    public class ItemBuscaSistema
    {
        public string Texto { get; set; }
        public string Caminho { get; set; }
        public System.Drawing.Image Icone { get; set; }

        /// <summary>
        /// Apontador do menu nativo (ou null para item de tela).
        /// </summary>
        public System.Windows.Forms.ToolStripMenuItem Item { get; set; }

        /// <summary>Apelidos de busca do item.</summary>
        public List<string> Apelidos { get; set; }

        // Versoes normalizadas do texto, do caminho e dos apelidos, usadas pelo filtro da busca.
        internal string TextoNormalizado { get; set; }
        internal string CaminhoNormalizado { get; set; }
        internal List<string> ApelidosNormalizados { get; set; }
    }
}
