/*
 * Starts the executable that XCadLocalizador found, passing "--pipe" with the pipe name and an
 * optional file, all quoted. It runs from the runtime folder with the given environment variables
 * added, and it raises Encerrado when the process exits.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace _4XCAD
{
    // O processo do 4XCAD: recebe o nome do pipe (--pipe) e, se houver, o arquivo a abrir.
    public sealed class XCadProcesso : IDisposable
    {
        private Process _processo;

        public event EventHandler Encerrado;

        public bool EmExecucao { get { return _processo != null && !_processo.HasExited; } }

        public void Iniciar(XCadLocalizador local, string pipe, IDictionary<string, string> ambiente, string arquivo)
        {
            var inicio = new ProcessStartInfo(local.Caminho)
            {
                Arguments = "--pipe \"" + pipe + "\"" + (string.IsNullOrEmpty(arquivo) ? "" : " \"" + arquivo + "\""),
                UseShellExecute = false,
                WorkingDirectory = local.Origem
            };
            foreach (KeyValuePair<string, string> par in ambiente)
            {
                // A null value is stored as an empty string.
                inicio.EnvironmentVariables[par.Key] = par.Value ?? "";
            }
            // Without EnableRaisingEvents, Exited never fires.
            _processo = new Process { StartInfo = inicio, EnableRaisingEvents = true };
            // Exited is raised on a thread-pool thread, so Encerrado handlers do not run on the
            // screen's thread.
            _processo.Exited += delegate
            {
                var encerrado = Encerrado;
                if (encerrado != null) { encerrado(this, EventArgs.Empty); }
            };
            _processo.Start();
        }

        // True quando o processo terminou dentro do prazo.
        public bool EsperarSaida(int milissegundos)
        {
            // With no process started, it counts as already exited and returns true.
            return _processo == null || _processo.WaitForExit(milissegundos);
        }

        public void Dispose()
        {
            if (_processo != null)
            {
                _processo.Dispose();
                _processo = null;
            }
        }
    }
}
