/*
 * Outcome of resolving an attachment download. Negado is a refusal where the query itself worked,
 * and FalhaTecnica marks a query that failed.
 */
namespace LANLENOR
{
    /// <summary>Dados de download de um anexo da observação.</summary>
    public class AprovacaoDownloadInfo
    {
        public bool Autorizado { get; set; }
        public string Mensagem { get; set; }
        public bool SucessoConsulta { get; set; }

        public AprovacaoDownloadInfo()
        {
            // SucessoConsulta defaults to true, so Negado and any initializer that omits it report
            // a successful query. Only FalhaTecnica clears it here.
            SucessoConsulta = true;
        }

        public int IdCiclo { get; set; }
        public string NomeRemoto { get; set; }
        public string HashEsperado { get; set; }
        public string NomeLocalSugerido { get; set; }

        public static AprovacaoDownloadInfo Negado(string mensagem)
        {
            return new AprovacaoDownloadInfo
            {
                Autorizado = false,
                Mensagem = mensagem
            };
        }

        public static AprovacaoDownloadInfo FalhaTecnica(string mensagem)
        {
            return new AprovacaoDownloadInfo
            {
                Autorizado = false,
                SucessoConsulta = false,
                Mensagem = mensagem
            };
        }
    }
}
