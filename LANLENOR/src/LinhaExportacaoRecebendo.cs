using Newtonsoft.Json.Linq;

namespace LANLENOR
{
    /// <summary>
    /// Uma linha da aba "Recebendo agora" como sai na exportação (GridRecebendoAgora.LinhasParaExportar).
    /// </summary>
    public sealed class LinhaExportacaoRecebendo
    {
        public int GrupoId { get; set; }
        public string Grupo { get; set; }
        public CampoCatalogo Campo { get; set; }
        public JToken Valor { get; set; }
        public string ValorExibido { get; set; }
        public string HaTexto { get; set; }
        public int? HaSegundos { get; set; }
        public bool Chegando { get; set; }
    }
}
