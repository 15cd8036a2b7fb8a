namespace LANLENOR
{
    /// <summary>Resultado da verificação antes de alterar.</summary>
    public class AprovacaoComposicaoGrupos
    {
        public bool PermiteAlterar { get; set; }
        public string Motivo { get; set; }
        public int IdProcesso { get; set; }
        public int IdCiclo { get; set; }
        public EstadoCicloAprovacao EstadoCiclo { get; set; }
        public bool EhArquivoLegado { get; set; }
        public bool ExigeAprovacao { get; set; }

        /// <summary>
        /// A legacy file may be changed without any approval. The ids and EstadoCiclo stay at their
        /// defaults.
        /// </summary>
        public static AprovacaoComposicaoGrupos Legado()
        {
            return new AprovacaoComposicaoGrupos
            {
                PermiteAlterar = true,
                EhArquivoLegado = true,
                ExigeAprovacao = false,
                Motivo = string.Empty
            };
        }

        /// <summary>
        /// Negado leaves every other field at its default, so only Motivo is meaningful.
        /// </summary>
        public static AprovacaoComposicaoGrupos Negado(string motivo)
        {
            return new AprovacaoComposicaoGrupos
            {
                PermiteAlterar = false,
                Motivo = motivo
            };
        }
    }
}
