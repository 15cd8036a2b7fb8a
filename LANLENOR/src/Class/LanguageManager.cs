/*
 * Keeps the application's interface language as one of twelve supported codes and serves
 * translated strings for it. At startup, Inicializar takes the code saved in a per-user file, or
 * else one matched from the Windows UI culture. It then validates the code and applies it without
 * saving or notifying anyone. AplicarIdioma runs the same path but also saves the code, asks open
 * translatable forms to refresh and raises IdiomaAlterado. The static fields mCulturaRecursos and
 * IdiomaAtual hold the active state, which T reads on every lookup.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Resources;
using System.Threading;
using System.Windows.Forms;

namespace LANLENOR.Class
{
    public static class LanguageManager
    {
        public const string IdiomaPadrao = "en-US";

        /// <summary>
        /// Parallel to mNomesNativos: index i of each array describes the same language, so both
        /// must keep the same order and length.
        /// </summary>
        private static readonly string[] mCodigos = new string[]
        {
            "en-US", "fr-FR", "de-DE", "hi-IN", "id-ID", "it-IT",
            "ja-JP", "ko-KR", "pt-BR", "es-419", "es-ES", "zh-CN"
        };

        private static readonly string[] mNomesNativos = new string[]
        {
            "English (United States)", "Français (France)", "Deutsch (Deutschland)", "हिन्दी (भारत)", "Indonesia (Indonesia)", "Italiano (Italia)",
            "日本語 (日本)", "한국어(대한민국)", "Português (Brasil)", "Español (Latinoamérica)", "Español (España)",
            "中文 (简体)"
        };

        /// <summary>
        /// Resources are looked up under the base name "SIA.Idiomas.Resources" in this class's own
        /// assembly.
        /// </summary>
        private static readonly ResourceManager mResourceManager = new ResourceManager("SIA.Idiomas.Resources", typeof(LanguageManager).Assembly);
        /// <summary>
        /// Culture passed to every GetString call in T. It starts as en-US, so T works even before
        /// Inicializar runs.
        /// </summary>
        private static CultureInfo mCulturaRecursos = CultureInfo.GetCultureInfo(IdiomaPadrao);

        /// <summary>
        /// Always holds a code from mCodigos, for example "es-419", even when the culture actually
        /// applied is es-MX.
        /// </summary>
        public static string IdiomaAtual { get; private set; } = IdiomaPadrao;

        public static event EventHandler IdiomaAlterado;

        public static string[] ObterCodigosSuportados()
        {
            // Cópia para impedir que o chamador altere a lista interna.
            return (string[])mCodigos.Clone();
        }

        public static string[] ObterNomesNativos()
        {
            return (string[])mNomesNativos.Clone();
        }

        /// <summary>
        /// Blank input gives the English name for the default code. An unknown code comes back
        /// trimmed and unchanged, so "xx-YY" returns "xx-YY".
        /// </summary>
        public static string ObterNomeNativo(string codigo)
        {
            string cod = string.IsNullOrWhiteSpace(codigo) ? IdiomaPadrao : codigo.Trim();
            for (int i = 0; i < mCodigos.Length && i < mNomesNativos.Length; i++)
            {
                if (string.Equals(mCodigos[i], cod, StringComparison.OrdinalIgnoreCase))
                {
                    return mNomesNativos[i];
                }
            }
            return cod;
        }

        /// <summary>
        /// If anything throws, only IdiomaAtual is reset to the default, and whatever culture was
        /// already applied stays in place.
        /// </summary>
        public static void Inicializar()
        {
            // Liga o ErroHelper a este gerenciador como seu tradutor padrão.
            ErroHelper.Tradutor = T;

            try
            {
                string idiomaSalvo = LerIdiomaSalvo();
                if (string.IsNullOrWhiteSpace(idiomaSalvo))
                {
                    idiomaSalvo = DetectarIdiomaDoWindows();
                }

                string codigoValido = ValidarIdioma(idiomaSalvo);
                AplicarIdiomaInterno(codigoValido, salvar: false, notificarForms: false);
            }
            catch (Exception ex)
            {
                ErroHelper.Registrar(ex, "LanguageManager.Inicializar");
                IdiomaAtual = IdiomaPadrao;
            }
        }

        /// <summary>
        /// An unsupported or blank code is silently replaced by en-US, which is then saved and
        /// broadcast like any choice.
        /// </summary>
        public static void AplicarIdioma(string codigo)
        {
            string codigoValido = ValidarIdioma(codigo);
            AplicarIdiomaInterno(codigoValido, salvar: true, notificarForms: true);
        }

        /// <summary>
        /// A key with no entry in any resource fallback returns the key itself, so missing
        /// translations show up as raw keys such as "comum_btn_ok".
        /// </summary>
        public static string T(string chave)
        {
            try
            {
                string traduzido = mResourceManager.GetString(chave, mCulturaRecursos);
                return traduzido ?? chave;
            }
            catch (Exception ex)
            {
                ErroHelper.Registrar(ex, "LanguageManager.T: " + chave);
                return chave;
            }
        }

        /// <summary>
        /// The order matters here. ObterCultura may rewrite codigoValido to en-US through ref, so
        /// IdiomaAtual and the saved file always match the culture really applied. mCulturaRecursos
        /// is set before the message box captions are rebuilt because T reads it. Notifications
        /// come last, so listeners see the final state.
        /// </summary>
        private static void AplicarIdiomaInterno(string codigoValido, bool salvar, bool notificarForms)
        {
            CultureInfo cultura = ObterCultura(ref codigoValido);

            AplicarCultura(cultura);
            mCulturaRecursos = cultura;
            IdiomaAtual = codigoValido;

            AtualizarBotoesMessageBox();

            if (salvar)
            {
                SalvarIdioma(codigoValido);
            }

            if (notificarForms)
            {
                NotificarFormsAbertos();
                NotificarAssinantesExternos();
            }
        }

        // Avisa quem se inscreveu em IdiomaAlterado de que o idioma mudou.
        // Usa lista de invocação para se um assinante lançar uma exceção, os demais continuam sendo notificados.
        private static void NotificarAssinantesExternos()
        {
            // Taking a local copy means a subscriber removed during notification does not change
            // the list being walked.
            EventHandler assinantes = IdiomaAlterado;
            if (assinantes == null)
            {
                return;
            }

            foreach (EventHandler assinante in assinantes.GetInvocationList())
            {
                try
                {
                    // The sender is null because the event belongs to a static class.
                    assinante(null, EventArgs.Empty);
                }
                catch (Exception ex)
                {
                    ErroHelper.Registrar(ex, "LanguageManager.NotificarAssinantesExternos");
                }
            }
        }

        private static string CaminhoArquivoIdioma()
        {
            // Resolves to the user's roaming AppData folder plus SIA\idioma.txt.
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "SIA", "idioma.txt");
        }

        private static string LerIdiomaSalvo()
        {
            try
            {
                string caminho = CaminhoArquivoIdioma();
                if (!File.Exists(caminho))
                {
                    return null;
                }

                // Trimming removes a trailing newline left by hand editing; a missing file or a
                // read error yields null, which leads to OS detection.
                return File.ReadAllText(caminho).Trim();
            }
            catch (Exception ex)
            {
                ErroHelper.Registrar(ex, "LanguageManager.LerIdiomaSalvo");
                return null;
            }
        }

        private static string ValidarIdioma(string codigo)
        {
            if (string.IsNullOrWhiteSpace(codigo))
            {
                return IdiomaPadrao;
            }

            // Returns the list's own casing, so "PT-br" becomes "pt-BR"; anything unmatched falls
            // back to en-US.
            string encontrado = mCodigos.FirstOrDefault(c => string.Equals(c, codigo.Trim(), StringComparison.OrdinalIgnoreCase));
            return encontrado ?? IdiomaPadrao;
        }

        private static string DetectarIdiomaDoWindows()
        {
            try
            {
                // The invariant culture has an empty Name, and in that case detection falls back
                // to the installed UI culture.
                CultureInfo culturaAtual = CultureInfo.CurrentUICulture;
                if (culturaAtual != null && !string.IsNullOrWhiteSpace(culturaAtual.Name))
                {
                    return CasarComSuportados(culturaAtual);
                }

                return CasarComSuportados(CultureInfo.InstalledUICulture);
            }
            catch (Exception ex)
            {
                ErroHelper.Registrar(ex, "LanguageManager.DetectarIdiomaDoWindows");
                return null;
            }
        }

        // Localiza uma cultura suportada a partir da cultura informada pelo SO.
        // 1) Casamento exato pelo nome completo da cultura (ex.: "pt-BR", "es-419", "en-US").
        // 2) Casamento por idioma de duas letras (ex.: "fr"): usa o primeiro código
        //    da lista que comece com esse idioma.
        // Quando o idioma é "es" (es-ES e es-419), usa-se desempate extra (abaixo).
        private static string CasarComSuportados(CultureInfo cultura)
        {
            if (cultura == null || string.IsNullOrWhiteSpace(cultura.Name))
            {
                return null;
            }

            // An exact name match wins before any language-only matching, so "es-ES" and "zh-CN"
            // never reach the fallback.
            string casamentoExato = mCodigos.FirstOrDefault(c => string.Equals(c, cultura.Name, StringComparison.OrdinalIgnoreCase));
            if (casamentoExato != null)
            {
                return casamentoExato;
            }

            return CasarPorIdiomaDeDuasLetras(cultura);
        }

        private static string CasarPorIdiomaDeDuasLetras(CultureInfo cultura)
        {
            string duasLetras = cultura.TwoLetterISOLanguageName;
            if (string.IsNullOrWhiteSpace(duasLetras))
            {
                return null;
            }

            if (string.Equals(duasLetras, "es", StringComparison.OrdinalIgnoreCase))
            {
                return DesempatarEspanhol(cultura);
            }

            // Takes the first listed code with that language prefix: "fr-CA" gives "fr-FR",
            // "en-GB" gives "en-US" and "zh-TW" gives "zh-CN". A language not in the list, such as
            // "ru", gives null, and ValidarIdioma later turns that into en-US.
            return mCodigos.FirstOrDefault(c => c.StartsWith(duasLetras + "-", StringComparison.OrdinalIgnoreCase));
        }

        // Escolhe entre "es-ES" e "es-419": o "es" puro sem informação de região → "es-ES";
        // qualquer outra variante ("es-MX", "es-AR" e similares) → "es-419".
        private static string DesempatarEspanhol(CultureInfo cultura)
        {
            // es-ES is already taken by the exact match, so only the neutral "es" or another
            // Spanish region such as "es-US" gets this far.
            if (string.Equals(cultura.Name, "es", StringComparison.OrdinalIgnoreCase))
            {
                return "es-ES";
            }

            return "es-419";
        }

        private static CultureInfo ObterCultura(ref string codigoValido)
        {
            try
            {
                if (string.Equals(codigoValido, "es-419", StringComparison.OrdinalIgnoreCase))
                {
                    // Usa "es-MX" como cultura de formatação numérica/de regras regionais
                    // para o espanhol da América Latina.
                    return CultureInfo.GetCultureInfo("es-MX");
                }

                // Only CultureNotFoundException is handled; the ref update lets the caller record
                // en-US instead of the code it asked for.
                return CultureInfo.GetCultureInfo(codigoValido);
            }
            catch (CultureNotFoundException ex)
            {
                ErroHelper.Registrar(ex, "LanguageManager.ObterCultura: cultura '" + codigoValido + "' indisponível; usando en-US");
                codigoValido = IdiomaPadrao;
                return CultureInfo.GetCultureInfo(IdiomaPadrao);
            }
        }

        private static void AtualizarBotoesMessageBox()
        {
            // Each caption goes through T, so a missing key shows the key text on the button.
            MessageBoxManager.OK = T("comum_btn_ok");
            MessageBoxManager.Cancel = T("comum_btn_cancel");
            MessageBoxManager.Yes = T("comum_btn_yes");
            MessageBoxManager.No = T("comum_btn_no");
            MessageBoxManager.Abort = T("comum_btn_abort");
            MessageBoxManager.Retry = T("comum_btn_retry");
            MessageBoxManager.Ignore = T("comum_btn_ignore");
        }

        private static void AplicarCultura(CultureInfo cultura)
        {
            // Modelo clássico WinForms: o Thread.CurrentThread.CurrentUICulture alterado
            // antes da construção dos controles é o que o ResourceManager usa por padrão.
            CultureInfo.DefaultThreadCurrentUICulture = cultura;
            // DefaultThreadCurrentUICulture only affects threads that have not set their own
            // culture, so the calling thread is set explicitly as well. Only UI culture properties
            // are changed here, and CurrentCulture is not touched.
            Thread.CurrentThread.CurrentUICulture = cultura;
        }

        private static void SalvarIdioma(string codigo)
        {
            try
            {
                string caminho = CaminhoArquivoIdioma();
                // CreateDirectory does nothing when the folder exists, and WriteAllText replaces
                // any earlier code. Failures are logged, and the language stays applied for this
                // session.
                Directory.CreateDirectory(Path.GetDirectoryName(caminho));
                File.WriteAllText(caminho, codigo);
            }
            catch (Exception ex)
            {
                ErroHelper.Registrar(ex, "LanguageManager.SalvarIdioma");
            }
        }

        private static void NotificarFormsAbertos()
        {
            // Apenas formulários criados nesta thread (thread de UI) são seguros de
            // tocar — garante que nunca fazemos cross-thread em controles WinForms.
            List<Form> abertos = FormsAbertosHelper.ObterFormsDaThreadAtual();
            foreach (Form formulario in abertos)
            {
                // Forms that do not implement IFormularioTraduzivel are skipped, and one form that
                // throws does not stop the remaining forms from refreshing.
                if (formulario is IFormularioTraduzivel traduzivel)
                {
                    try
                    {
                        traduzivel.AplicarIdioma();
                    }
                    catch (Exception ex)
                    {
                        ErroHelper.Registrar(ex, "LanguageManager.NotificarFormsAbertos: " + formulario.Name);
                    }
                }
            }
        }
    }
}
