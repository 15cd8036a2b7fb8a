/*
 * Shuts CefSharp down at most once per process, skips the call when CefSharp was never
 * initialized, and logs the outcome without letting any exception escape.
 */
using System;
using CefSharp;

namespace LANLENOR.Class
{
    /// <summary>
    /// Encerramento unico do CefSharp, liberando o libcef.dll.
    /// </summary>
    public static class CefCicloDeVida
    {
        private static bool _encerrado;

        public static void Encerrar()
        {
            try
            {
                if (_encerrado)
                {
                    return;
                }
                // Set before the initialization check, so even a call that finds Cef uninitialized
                // makes every later call return at once.
                _encerrado = true;

                if (Cef.IsInitialized != true)
                {
                    return;
                }
                Cef.Shutdown();
                AtualizacaoLog.Registrar("CefSharp encerrado (libcef.dll liberado)");
            }
            catch (Exception ex)
            {
                AtualizacaoLog.Registrar("falha ao encerrar o CefSharp", ex);
            }
        }
    }
}
