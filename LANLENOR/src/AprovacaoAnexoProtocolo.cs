/*
 * Carries an attachment from local measurement to its database reservation. AprovacaoAnexoMedido
 * describes the file on disk, and AprovacaoAnexoPreparado carries the outcome, built only through
 * its Ok and Erro factories.
 */
using System;

namespace LANLENOR
{
    /// <summary>Identidade local do anexo preparado para importação.</summary>
    public class AprovacaoAnexoMedido
    {
        public string CaminhoLocal { get; set; }
        public string NomeOriginal { get; set; }
        public string Extensao { get; set; }
        public string HashSha256 { get; set; }
        public long TamanhoBytes { get; set; }
        public string Nota { get; set; }
        public Guid ChaveIdempotencia { get; set; }
    }

    /// <summary>Resultado de reservar/confirmar um anexo no banco.</summary>
    public class AprovacaoAnexoPreparado
    {
        public bool Sucesso { get; set; }
        public string Mensagem { get; set; }
        public int IdAnexo { get; set; }
        public string NomeRemoto { get; set; }
        public Guid ChaveIdempotencia { get; set; }

        public static AprovacaoAnexoPreparado Ok(
            int idAnexo, string nomeRemoto, Guid chave)
        {
            // Mensagem is set to an empty string rather than left null.
            return new AprovacaoAnexoPreparado
            {
                Sucesso = true,
                IdAnexo = idAnexo,
                NomeRemoto = nomeRemoto,
                ChaveIdempotencia = chave,
                Mensagem = string.Empty
            };
        }

        /// <summary>
        /// Erro leaves IdAnexo at 0, NomeRemoto null and ChaveIdempotencia as Guid.Empty, so these
        /// are meaningful only when Sucesso is true.
        /// </summary>
        public static AprovacaoAnexoPreparado Erro(string mensagem)
        {
            return new AprovacaoAnexoPreparado { Sucesso = false, Mensagem = mensagem };
        }
    }
}
