using System.Globalization;
using LANLENOR.Class;

namespace LANLENOR {
    /// <summary>
    /// Os textos da tela de setup do dispositivo, buscados no catalogo de idiomas
    /// com o prefixo da tela.
    /// </summary>
    internal static class TextosSetup {
        /// <summary>
        /// Every key is looked up with this prefix, so "senhasDeFora" becomes
        /// frmSetupDispositivo_senhasDeFora.
        /// </summary>
        private const string PREFIXO = "frmSetupDispositivo_";

        public static string T(string chave) {
            return LanguageManager.T(PREFIXO + chave);
        }

        public static string Formatar(string chave, params object[] valores) {
            // The translated text is the format string, so its placeholders must match the values
            // passed.
            return string.Format(CultureInfo.CurrentCulture, T(chave), valores);
        }

        public static string Plural(string chaveUm, string chaveVarios, int n) {
            // Exactly 1 takes the singular key; 0 and more than 1 take the plural.
            return Formatar(n == 1 ? chaveUm : chaveVarios, n);
        }
    }
}
