namespace Peca3D
{
    /// <summary>
    /// Par de planos exibido.
    /// </summary>
    public enum ParDePlanos
    {
        /// <summary>
        /// Automatico is zero, so a default ParDePlanos holds it.
        /// </summary>
        Automatico = 0,
        XZeYZ = 1,
        XYeYZ = 2,
        XYeXZ = 3,

        // Os nomes que o programa usa: o par que contém o eixo (Sonda = o par da normal da sonda).
        Sonda = Automatico,
        DoZ = XZeYZ,
        DoY = XYeYZ,
        DoX = XYeXZ
    }
}
