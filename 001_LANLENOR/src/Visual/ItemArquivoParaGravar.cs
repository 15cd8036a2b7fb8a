namespace LANLENOR.Visual
{
    internal class ItemArquivoParaGravar
    {
        public int IdListaArquivoItem { get; set; }
        public string NomeArquivo { get; set; }
        public string CaminhoLocal { get; set; }
        public double TamanhoMb { get; set; }
        public string UploadCrypto { get; set; }
        public string HashSha256 { get; set; }
    }
}
