/*
 * Result and context types for the corrective flow: the file-id chain for a cycle, the
 * observations behind a revision with their attachments, and the ids a new revision or new process
 * starts from. The constructors create the collections up front and default SucessoConsulta to
 * true.
 */
using System;
using System.Collections.Generic;

namespace LANLENOR
{
    /// <summary>Ids de arquivo da cadeia consultada para o ciclo.</summary>
    public class AprovacaoCadeiaArquivos
    {
        public bool SucessoConsulta { get; set; }
        public bool Autorizado { get; set; }
        public int[] IdsArquivo { get; set; }
        public AprovacaoCadeiaArquivos()
        {
            SucessoConsulta = true;
            // IdsArquivo starts as an empty array, not null.
            // AprovacaoCorrecaoCalculos.MontarClausulaCadeia turns an empty array into 1=0 but
            // null into no filter.
            IdsArquivo = new int[0];
        }
    }

    /// <summary>Observação ou solicitação que motivou a revisão.</summary>
    public class AprovacaoObservacaoItem
    {
        public int IdInteracao { get; set; }
        public int IdCiclo { get; set; }
        public string Texto { get; set; }
        public string Autor { get; set; }
        public DateTime DataHora { get; set; }
        public string Revisao { get; set; }
        /// <summary>
        /// The private setter fixes the list instance: callers can add attachments to it but cannot
        /// replace it.
        /// </summary>
        public IList<AprovacaoAnexoObservacao> Anexos { get; private set; }

        public AprovacaoObservacaoItem()
        {
            Anexos = new List<AprovacaoAnexoObservacao>();
        }
    }

    public class AprovacaoObservacaoCorrecao
    {
        public bool SucessoConsulta { get; set; }
        public bool Autorizado { get; set; }
        public bool TemObservacao { get; set; }
        /// <summary>
        /// Observacoes likewise can be filled but not reassigned from outside.
        /// </summary>
        public IList<AprovacaoObservacaoItem> Observacoes { get; private set; }

        public AprovacaoObservacaoCorrecao()
        {
            // As in AprovacaoCadeiaArquivos, a new instance reports a successful query until told
            // otherwise.
            SucessoConsulta = true;
            Observacoes = new List<AprovacaoObservacaoItem>();
        }
    }

    public class AprovacaoNovaRevisaoContexto
    {
        public int IdProcesso { get; set; }
        public int IdCicloObservado { get; set; }
        public int IdArquivoObservado { get; set; }
        public int NumeroCicloAnterior { get; set; }
    }

    /// <summary>Processo de origem de um novo processo.</summary>
    public class AprovacaoNovoProcessoContexto
    {
        public int IdProcessoOrigem { get; set; }
    }
}
