namespace Peca3D
{
    /// <summary>
    /// Um ponto no mapa térmico com a fração que ele representa.
    /// </summary>
    public sealed class PontoDeCalor
    {
        /// <summary>
        /// The constructor stores both values unchecked, so a fraction outside any range is kept as
        /// given; the setters are private, so nothing changes it afterwards.
        /// </summary>
        public PontoDeCalor(V3 centro, double fracao)
        {
            Centro = centro;
            Fracao = fracao;
        }

        public V3 Centro { get; private set; }

        /// <summary>
        /// fração do mapa neste ponto.
        /// </summary>
        public double Fracao { get; private set; }
    }
}
