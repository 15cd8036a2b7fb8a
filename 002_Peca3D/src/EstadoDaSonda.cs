namespace Peca3D
{
    /// <summary>
    /// Estado da leitura da sonda.
    /// </summary>
    public enum EstadoDaSonda
    {
        /// <summary>
        /// SemRegistro is the first member, so a default EstadoDaSonda holds it.
        /// </summary>
        SemRegistro,

        Cadastrado,

        Escolhido
    }
}
