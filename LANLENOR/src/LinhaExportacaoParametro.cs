using Newtonsoft.Json.Linq;

namespace LANLENOR
{
    /// <summary>
    /// Uma linha da aba de parâmetros como sai na exportação (GridParametros.LinhasParaExportar):
    /// o parâmetro, o valor lido do dispositivo e os textos das colunas da grade.
    /// </summary>
    public sealed class LinhaExportacaoParametro
    {
        public ParametroCatalogo Parametro { get; set; }

        public string Categoria { get; set; }

        public JToken ValorDispositivo { get; set; }

        public string ValorExibido { get; set; }

        public string NovoValor { get; set; }

        public string Faixa { get; set; }

        public EstadoParametro Estado { get; set; }

        public string EstadoTexto { get; set; }
    }
}
