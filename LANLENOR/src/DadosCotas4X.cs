using System;

namespace LANLENOR
{
    internal sealed class DadosCotas4X
    {
        public Decimal? Nominal;
        public Decimal? Real;
        public Decimal? Desgaste;
        public Boolean PodeEditar;

        /// <summary>O que vale: a real se existe, senao a nominal.</summary>
        public Decimal? Vale { get { return Real ?? Nominal; } }

        /// <summary>
        /// The missing wear counts as zero. It is null only when there is no real and no nominal
        /// value. For example, real 10.00 with wear 0.15 gives 9.85.
        /// </summary>
        public Decimal? Minima { get { return Vale.HasValue ? Vale.Value - Desgaste.GetValueOrDefault() : (Decimal?)null; } }
    }
}
