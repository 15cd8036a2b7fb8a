/*
 * Plain data holders with public fields and no behaviour: one links a numbered input to a record
 * and its nullable thickness and limit, one holds a single keyed value, and one gathers a
 * calibration to be saved with its values.
 */
using System.Collections.Generic;

namespace LANLENOR
{
    internal sealed class VinculoEntrada4X
    {
        public short Entrada;
        public long IdRegistro;
        public string NomeSonda = string.Empty;
        public string Apelido = string.Empty;
        public string Situacao = string.Empty;
        public string Peca = string.Empty;
        public decimal? EspessuraReal;
        public decimal? Limite;
        public int IdEmpresa;
        public int IdCalibracao;
    }

    internal sealed class ValorCalibracao4X
    {
        public string Chave;
        public string Papel;
        public decimal? Valor;
    }

    internal sealed class CalibracaoParaGravar4X
    {
        /// <summary>
        /// This field is readonly and created with the object, so it is never null and cannot be
        /// replaced; callers fill it in place.
        /// </summary>
        public readonly List<ValorCalibracao4X> Valores = new List<ValorCalibracao4X>();
        public long IdRegistro;
        public string Chip;
        public short Entrada;
        public int IdTipoSonda;
        public int IdModeloSonda;
        public int Resultado;
        public int IdEmpresa;
    }
}
