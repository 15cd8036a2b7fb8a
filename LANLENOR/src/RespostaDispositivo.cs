using Newtonsoft.Json.Linq;

namespace LANLENOR
{
    /// <summary>
    /// Resposta de uma operação no dispositivo.
    /// </summary>
    public sealed class RespostaDispositivo
    {
        public bool Ok { get; set; }
        public string Erro { get; set; }

        /// <summary>Valor heterogêneo do dispositivo: número ou texto.</summary>
        public JToken Valor { get; set; }

        /// <summary>Código do NACK.</summary>
        public int? NackCodigo { get; set; }

        /// <summary>
        /// Set when the operation was accepted for later execution instead of answered at once.
        /// </summary>
        public bool NaFila { get; set; }

        /// <summary>Linha bruta completa da resposta.</summary>
        public JObject Linha { get; set; }

        /// <summary>
        /// Used when the device did not answer; Valor, NackCodigo and Linha stay null.
        /// </summary>
        public static RespostaDispositivo SemResposta()
            => new RespostaDispositivo { Ok = false, Erro = "sem_resposta" };
    }
}
