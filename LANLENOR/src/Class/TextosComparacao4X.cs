namespace LANLENOR.Class
{
    // Textos do dialogo ComparacaoRevisoes4X, dados por quem o abre.
    internal sealed class TextosComparacao4X
    {
        public string Titulo { get; set; }
        public string Campo { get; set; }
        public string SoDiferencas { get; set; }
        public string Fechar { get; set; }
    }
}
