namespace LANLENOR
{
    /// <summary>Um item que o ciclo precisa entregar, ou o arquivo encaixado nele.</summary>
    public class AprovacaoArquivoItemLista
    {
        public int IdArquivoListaItem { get; set; }
        public int IdListaArquivoItem { get; set; }
        public int Sequencia { get; set; }
        public string NomeArquivo { get; set; }
        public string NomeItemExigido { get; set; }
        /// <summary>
        /// The size is in megabytes as a double, unlike the byte counts used by attachments.
        /// </summary>
        public double TamanhoMb { get; set; }
        /// <summary>
        /// Nullable, since the row may describe a required item with no file fitted yet.
        /// </summary>
        public System.DateTime? DataHora { get; set; }
        public string Autor { get; set; }
        public string NomeRemoto { get; set; }
        public string HashSha256 { get; set; }
    }
}
