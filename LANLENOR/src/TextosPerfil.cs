/*
 * Builds localized alert texts: each key gets a fixed prefix before lookup, and the result can be
 * formatted with values or chosen by count.
 */
using LANLENOR.Class;

namespace LANLENOR
{
    // Mapeamento das chaves i18n com prefixo frmPerfilAlerta_
    internal static class TextosPerfil
    {
        private const string PREFIXO = "frmPerfilAlerta_";
        public static string T(string chave) => LanguageManager.T(PREFIXO + chave);
        public static string Formatar(string chave, params object[] valores)
            => string.Format(System.Globalization.CultureInfo.CurrentCulture, T(chave), valores);
        /// <summary>
        /// n = 1 picks chaveUm; n = 1200 picks chaveVarios and passes "1,200" under en-US as
        /// argument {0}.
        /// </summary>
        public static string Plural(string chaveUm, string chaveVarios, int n)
            => Formatar(n == 1 ? chaveUm : chaveVarios, n.ToString("N0", System.Globalization.CultureInfo.CurrentCulture));
    }
}
