/*
 * Holds one alert level: its name, the percentage where it begins and its colour, with pill
 * colours derived from that colour.
 */
using System.Drawing;

namespace LANLENOR.Class
{
    internal sealed class NivelAlerta4X
    {
        public NivelAlerta4X(string nome, double inicioPercentual, Color cor)
        {
            // Null names become empty.
            Nome = nome ?? string.Empty;
            InicioPercentual = inicioPercentual;
            Cor = cor;
        }

        public string Nome { get; private set; }
        public double InicioPercentual { get; private set; }
        public Color Cor { get; private set; }
        /// <summary>
        /// Both pill colours are recomputed on every read; TextoPilula derives from Cor and this
        /// background with 4.5 as its contrast target.
        /// </summary>
        public Color FundoPilula { get { return PerfilAlerta4X.Misturar(Cor, Color.White, 0.86); } }
        public Color TextoPilula { get { return PerfilAlerta4X.EscurecerAteContraste(Cor, FundoPilula, 4.5); } }
    }
}
