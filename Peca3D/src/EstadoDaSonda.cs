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

        Escolhido,

        // Os nomes que o programa usa, com os mesmos valores.
        Atual = Escolhido,
        Gravada = Cadastrado,
        Pendente = SemRegistro
    }
}
