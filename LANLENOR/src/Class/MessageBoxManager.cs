namespace LANLENOR.Class
{
    /// <summary>
    /// Textos dos botões das caixas de mensagem, trocados pelo LanguageManager a cada idioma.
    /// Register liga a troca; no Mono as caixas são do próprio WinForms e não há gancho do Windows
    /// para instalar, então os textos ficam guardados aqui.
    /// </summary>
    public static class MessageBoxManager
    {
        public static string OK;
        public static string Cancel;
        public static string Yes;
        public static string No;
        public static string Abort;
        public static string Retry;
        public static string Ignore;

        public static void Register()
        {
        }
    }
}
