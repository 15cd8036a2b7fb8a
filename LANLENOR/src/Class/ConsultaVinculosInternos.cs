using System.Collections.Generic;

namespace LANLENOR.Class
{
    // ---- Objetos de dados do recurso "vínculos internos" ----
    // Reutilizados pela exclusão permanente.

    // Um vínculo interno encontrado.
    public class VinculoInternoEncontrado
    {
        public string Rotulo { get; set; }    // rótulo legível do vínculo
        /// <summary>
        /// Count of rows found for this reference; long so large tables do not overflow.
        /// </summary>
        public long Quantidade { get; set; }
    }

    // Resultado da consulta de vínculos.
    public class ResultadoConsultaVinculos
    {
        public StatusConsultaVinculos Status { get; set; }
        public List<VinculoInternoEncontrado> Vinculos { get; set; }

        /// <summary>
        /// Starts with an empty list, so "no references found" is an empty list rather than null.
        /// </summary>
        public ResultadoConsultaVinculos()
        {
            Vinculos = new List<VinculoInternoEncontrado>();
        }
    }
}
