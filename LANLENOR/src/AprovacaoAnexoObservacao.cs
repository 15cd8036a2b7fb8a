/*
 * Plain data for one attachment on an observation: its cycle, display order, file metadata,
 * author, state and remote storage name, with no logic of its own.
 */
using System;

namespace LANLENOR
{
    public class AprovacaoAnexoObservacao
    {
        public int IdAnexo { get; set; }
        public int IdCiclo { get; set; }
        public int Ordem { get; set; }
        public string Revisao { get; set; }
        public string NomeOriginal { get; set; }
        public string Nota { get; set; }
        public long TamanhoBytes { get; set; }
        /// <summary>
        /// Null when no timestamp is known.
        /// </summary>
        public DateTime? DataHora { get; set; }
        public string Autor { get; set; }
        public EstadoAnexoObservacao Estado { get; set; }
        public string NomeRemoto { get; set; }
        public int NumeroCiclo { get; set; }
    }
}
