using LANLENOR.Class;

namespace mensagens
{
    /// <summary>
    /// Mensagens de frmIncoterm. Os textos ficam ocultos atrás de LanguageManager.T: cada membro
    /// entrega o texto da sua chave.
    /// </summary>
    internal static class mensagens
    {
        internal static string msg11 => LanguageManager.T("msg11");
        internal static string msg12 => LanguageManager.T("msg12");
        internal static string msgRecupExcluidoJaAtivo => LanguageManager.T("msgRecupExcluidoJaAtivo");
        internal static string msgRecupExcluidoDuplicadoAtivo1 => LanguageManager.T("msgRecupExcluidoDuplicadoAtivo1");
        internal static string msgRecupExcluidoDuplicadoAtivo2 => LanguageManager.T("msgRecupExcluidoDuplicadoAtivo2");
        internal static string msgRecupExcluidoDuplicadoAtivo3 => LanguageManager.T("msgRecupExcluidoDuplicadoAtivo3");
        internal static string msgRecupExcluidoNovaSigla => LanguageManager.T("msgRecupExcluidoNovaSigla");
        internal static string msgRecupExcluidoNomeEmUso1 => LanguageManager.T("msgRecupExcluidoNomeEmUso1");
    }
}
