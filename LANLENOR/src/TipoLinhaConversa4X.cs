namespace LANLENOR
{
    /// <summary>
    /// De que tipo é uma linha da conversa serial (ConversaSerial4X conta uma por valor, 0 a 3).
    /// O cadastro de dispositivo chama o pacote JSON da rede de JsonDeRede e o texto solto de Texto.
    /// </summary>
    internal enum TipoLinhaConversa4X
    {
        Comando = 0,
        Resposta = 1,
        Pacote = 2,
        Outra = 3,
        JsonDeRede = Pacote,
        Texto = Outra
    }
}
