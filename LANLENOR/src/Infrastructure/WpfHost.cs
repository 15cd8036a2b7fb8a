/*
 * Makes sure a WPF Application object exists in the process. It creates one on the calling STA
 * thread when none exists, or else reuses the current one.
 */
using System.Windows;
using System.Windows.Threading;
using System.Threading;

namespace LANLENOR.Infrastructure
{
    // Inicializa App WPF se necessário.
    internal static class WpfHost
    {
        /// <summary>
        /// Holds the application once it is found or created; from then on Ensure returns at once.
        /// </summary>
        private static Application _wpfApp;

        public static void Ensure()
        {
            // The apartment check comes before the cached-instance check, so a call from a non-STA
            // thread throws even after setup.
            if (Thread.CurrentThread.GetApartmentState() != ApartmentState.STA)
                throw new System.InvalidOperationException("WPF Application deve ser criada na thread STA.");

            if (_wpfApp != null) return;

            // Cria App mínima se não existir
            if (Application.Current == null)
            {
                _wpfApp = new Application();
                // With this mode the created application is not shut down when its windows close;
                // it ends only on an explicit Shutdown call.
                _wpfApp.ShutdownMode = ShutdownMode.OnExplicitShutdown;
            }
            else
            {
                _wpfApp = Application.Current;
            }
        }
    }
}
