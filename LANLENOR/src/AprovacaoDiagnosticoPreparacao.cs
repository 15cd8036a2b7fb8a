/*
 * Snapshot taken before a cycle is prepared. It records authorization and a message, the process,
 * cycle and file ids, and the expected remote name and stored hash for comparison, along with the
 * cycle's creation time and a threshold flag.
 */
using System;

namespace LANLENOR
{
    /// <summary>
    /// Snapshot do arquivo e do ciclo consultado antes da preparação.
    /// </summary>
    public class AprovacaoDiagnosticoPreparacao
    {
        public bool Autorizado { get; set; }
        public string Mensagem { get; set; }
        public int IdProcesso { get; set; }
        public int IdCiclo { get; set; }
        public int IdArquivo { get; set; }
        public string NomeRemotoEsperado { get; set; }
        public string HashGravado { get; set; }
        public DateTime DataCriacaoCiclo { get; set; }
        public bool LimiarAtingido { get; set; }

        /// <summary>
        /// Only Autorizado and Mensagem are set. The ids stay 0, DataCriacaoCiclo stays
        /// DateTime.MinValue and LimiarAtingido stays false.
        /// </summary>
        public static AprovacaoDiagnosticoPreparacao Negado(string mensagem)
        {
            return new AprovacaoDiagnosticoPreparacao
            {
                Autorizado = false,
                Mensagem = mensagem
            };
        }
    }
}
