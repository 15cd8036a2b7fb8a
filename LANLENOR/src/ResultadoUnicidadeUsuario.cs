namespace LANLENOR
{
    /// <summary>
    /// Resultado da resolucao de login/e-mail de classTblUsuarioSimples.agregarTransacional/alterarTransacional.
    /// </summary>
    public enum ResultadoUnicidadeUsuario
    {
        Sucesso,
        Falha,
        EmailDuplicado,
        LoginDuplicado
    }
}
