/*
 * Supplies version numbers and version text for display. The four number getters other than the
 * patch one read the executing assembly's version, and the patch number is a fixed constant. The
 * string builders join a translated prefix from LanguageManager.T with numbers read from
 * gv.GlobalVariables, so they show whatever those fields hold at call time.
 * getAtualVersaoDisponivel prefers the installed package version when the app was installed
 * through the updater.
 */
using System;
using System.Reflection;
using LANLENOR.BD;
using Npgsql;

namespace LANLENOR.Class
{
    public class generalClass
    {
        public static int GetMajorVersionNumber()
        {
            return Assembly.GetExecutingAssembly().GetName().Version.Major;
        }

        public static int GetMinorVersionNumber()
        {
            return Assembly.GetExecutingAssembly().GetName().Version.Minor;
        }

        /// <summary>
        /// This number is a constant, not read from the assembly, so it changes only when this line
        /// is edited.
        /// </summary>
        public static int GetParcheNumber()
        {
            return 14;
        }

        public static int GetBuildNumber()
        {
            return Assembly.GetExecutingAssembly().GetName().Version.Build;
        }

        public static int GetRevisionNumber()
        {
            return Assembly.GetExecutingAssembly().GetName().Version.Revision;
        }

        /// <summary>
        /// Two paths are possible. The installed version and channel are used when this is an
        /// updater install that reports a non-empty version. Otherwise the string falls back to the
        /// five global numbers plus the development state.
        /// </summary>
        public static string getAtualVersaoDisponivel()
        {
            // Instalação por atualizador (Velopack): a versão real é a do pacote
            // instalado neste PC, seguida do canal instalado quando houver.
            if (AtualizacaoAmbiente.EhInstalacaoVelopack)
            {
                string versaoInstalada = AtualizacaoAmbiente.VersaoInstalada;
                if (!string.IsNullOrEmpty(versaoInstalada))
                {
                    string canalInstalado = AtualizacaoAmbiente.CanalInstalado;
                    // For example, version "3.2.1" with channel "beta" gives prefix + "3.2.1
                    // (beta)". An empty channel appends nothing.
                    return LanguageManager.T("comum_version_prefijo") + versaoInstalada
                        + (string.IsNullOrEmpty(canalInstalado) ? "" : " (" + canalInstalado + ")");
                }
            }

            // This gives prefix + "Major.Minor.Patch.Build.Revision (state)", with each part read
            // from the g_SoftwareVersao fields.
            return LanguageManager.T("comum_version_prefijo") +
                   gv.GlobalVariables.g_SoftwareVersaoPrincipal.ToString() + "." +
                   gv.GlobalVariables.g_SoftwareVersaoMenor.ToString() + "." +
                   gv.GlobalVariables.g_SoftwareVersaoParche.ToString() + "." +
                   gv.GlobalVariables.g_SoftwareVersaoBuild.ToString() + "." +
                   gv.GlobalVariables.g_SoftwareVersaoRevision.ToString() + " (" +
                   gv.GlobalVariables.g_SoftwareVersaoEstadoDesenvolvimento.ToString() + ")";
        }

        /// <summary>
        /// The numbers come from the g_AtualizaSoftwareVersao fields. The state comes from
        /// g_EstadoDesenvolvimento, not from the state field used by getAtualVersaoDisponivel.
        /// </summary>
        public static string getUltimaVersaoDisponivel()
        {
            return LanguageManager.T("comum_nueva_version_prefijo") +
                   gv.GlobalVariables.g_AtualizaSoftwareVersaoPrincipal.ToString() + "." +
                   gv.GlobalVariables.g_AtualizaSoftwareVersaoMenor.ToString() + "." +
                   gv.GlobalVariables.g_AtualizaSoftwareVersaoParche.ToString() + "." +
                   gv.GlobalVariables.g_AtualizaSoftwareVersaoBuild.ToString() + "." +
                   gv.GlobalVariables.g_AtualizaSoftwareVersaoRevision.ToString() + " (" +
                   gv.GlobalVariables.g_EstadoDesenvolvimento.ToString() + ")";
        }

        /// <summary>
        /// Both entries are built from the same update fields and state. They differ only in the
        /// prefix key: comum_version_prefijo here, and comum_nueva_version_prefijo for the second
        /// entry.
        /// </summary>
        public static string[] GetUltimaVersaoDisponivelArray()
        {
            string versaoAtual = LanguageManager.T("comum_version_prefijo") +
                                gv.GlobalVariables.g_AtualizaSoftwareVersaoPrincipal.ToString() + "." +
                                gv.GlobalVariables.g_AtualizaSoftwareVersaoMenor.ToString() + "." +
                                gv.GlobalVariables.g_AtualizaSoftwareVersaoParche.ToString() + "." +
                                gv.GlobalVariables.g_AtualizaSoftwareVersaoBuild.ToString() + "." +
                                gv.GlobalVariables.g_AtualizaSoftwareVersaoRevision.ToString() + " (" +
                                gv.GlobalVariables.g_EstadoDesenvolvimento.ToString() + ")";

            string novaVersao = LanguageManager.T("comum_nueva_version_prefijo") +
                               gv.GlobalVariables.g_AtualizaSoftwareVersaoPrincipal.ToString() + "." +
                               gv.GlobalVariables.g_AtualizaSoftwareVersaoMenor.ToString() + "." +
                               gv.GlobalVariables.g_AtualizaSoftwareVersaoParche.ToString() + "." +
                               gv.GlobalVariables.g_AtualizaSoftwareVersaoBuild.ToString() + "." +
                               gv.GlobalVariables.g_AtualizaSoftwareVersaoRevision.ToString() + " (" +
                               gv.GlobalVariables.g_EstadoDesenvolvimento.ToString() + ")";

            // Index 0 holds the string with the version prefix and index 1 the string with the
            // new-version prefix.
            return new string[] { versaoAtual, novaVersao };
        }
    }
}
