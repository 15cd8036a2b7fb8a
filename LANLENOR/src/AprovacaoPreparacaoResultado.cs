/*
 * Outcome of preparing a new approval cycle, built through Ok with the process, cycle and state,
 * or through Erro with only a message.
 */
namespace LANLENOR
{
    /// <summary>Resultado da preparação de um novo ciclo.</summary>
    public class AprovacaoPreparacaoResultado
    {
        public bool Sucesso { get; set; }
        public string Mensagem { get; set; }
        public int IdProcesso { get; set; }
        public int IdCiclo { get; set; }
        public EstadoCicloAprovacao EstadoCiclo { get; set; }

        /// <summary>
        /// The message is supplied by the caller, so a successful result may still carry text.
        /// </summary>
        public static AprovacaoPreparacaoResultado Ok(
            int idProcesso, int idCiclo, EstadoCicloAprovacao estado, string mensagem)
        {
            return new AprovacaoPreparacaoResultado
            {
                Sucesso = true,
                Mensagem = mensagem,
                IdProcesso = idProcesso,
                IdCiclo = idCiclo,
                EstadoCiclo = estado
            };
        }

        /// <summary>
        /// Erro leaves the ids at 0 and EstadoCiclo at the enum's default value, so these are
        /// meaningful only when Sucesso is true.
        /// </summary>
        public static AprovacaoPreparacaoResultado Erro(string mensagem)
        {
            return new AprovacaoPreparacaoResultado
            {
                Sucesso = false,
                Mensagem = mensagem
            };
        }
    }
}
