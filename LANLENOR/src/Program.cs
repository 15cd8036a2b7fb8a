/*
 * Starts the Windows Forms application. It runs the Velopack startup hook without auto-applying
 * updates, installs global exception handlers, initialises the UI helpers and shows the login
 * form. When the message loop ends, it calls the shutdown routines.
 */
using System;
using System.Windows.Forms;
using LANLENOR.Class;
using LANLENOR.Visual;

namespace LANLENOR
{
    static class Program
    {
        /// <summary>
        /// Ponto de entrada principal do aplicativo.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Inicializa o Velopack: em uma execução normal (sem hooks de
            // instalação/atualização) é praticamente um no-op de milissegundos.
            Velopack.VelopackApp.Build()
                .SetAutoApplyOnStartup(false)
                .SetLogger(AtualizacaoLog.Instancia)
                .Run();

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // With CatchException, UI-thread exceptions reach the ThreadException handler, which
            // shows them. Exceptions from other threads reach only the AppDomain handler, which
            // records them.
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);

            Application.ThreadException += delegate(object s, System.Threading.ThreadExceptionEventArgs e)
            {
                ErroHelper.Mostrar(e.Exception, "Erro inesperado");
            };
            AppDomain.CurrentDomain.UnhandledException += delegate(object s, UnhandledExceptionEventArgs e)
            {
                ErroHelper.Registrar(e.ExceptionObject as Exception, "Erro fatal");
            };

            UiFontHelper.Initialize();
            FecharFormEscDuplo.Registrar(
                typeof(frmPrincipal),
                typeof(FormLogin4));
            LanguageManager.Inicializar();
            MessageBoxManager.Register();
            // Application.Run blocks until this form's message loop ends, so the two calls below
            // run only after the UI has closed.
            Application.Run(new FormLogin4());
            CefCicloDeVida.Encerrar();
            AtualizacaoEncerramento.AplicarSePermitido();
        }
    }
}
