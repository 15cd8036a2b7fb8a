/*
 * Result types for two lookups: the items a cycle's list must deliver, and the state of one
 * attachment. Each carries an authorization flag next to its data.
 */
using System.Collections.Generic;

namespace LANLENOR
{
    /// <summary>Lista e itens que o ciclo precisa entregar.</summary>
    public class AprovacaoArquivosDaLista
    {
        public bool Autorizado { get; set; }
        public string Mensagem { get; set; }
        public IList<AprovacaoArquivoItemLista> Itens { get; set; }

        public static AprovacaoArquivosDaLista Negado(string mensagem)
        {
            return new AprovacaoArquivosDaLista
            {
                Autorizado = false,
                Mensagem = mensagem,
                Itens = new List<AprovacaoArquivoItemLista>()
            };
        }
    }

    /// <summary>Consulta de estado de um anexo.</summary>
    public class AprovacaoAnexoEstado
    {
        public int IdAnexo { get; set; }
        /// <summary>
        /// Unlike AprovacaoDownloadInfo, there is no constructor here, so SucessoConsulta defaults
        /// to false unless it is set.
        /// </summary>
        public bool SucessoConsulta { get; set; }
        public bool Encontrado { get; set; }
        public bool Autorizado { get; set; }
        /// <summary>
        /// Estado is a plain string here, not the EstadoAnexoObservacao enum used on
        /// AprovacaoAnexoObservacao.
        /// </summary>
        public string Estado { get; set; }
        public int IdExecutorCancelamento { get; set; }
        public string NomeRemoto { get; set; }
        public System.Nullable<System.DateTime> DataArmazenamento { get; set; }
        public System.Nullable<System.DateTime> DataRemocaoRemoto { get; set; }
    }
}
