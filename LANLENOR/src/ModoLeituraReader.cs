namespace LANLENOR
{
    /// <summary>
    /// Como a tela do reader lê os parâmetros; o valor é o índice do seletor tscModoLeitura.
    /// </summary>
    public enum ModoLeituraReader
    {
        Automatico = 0,
        Rapido = 1,
        Lento = 2
    }
}
