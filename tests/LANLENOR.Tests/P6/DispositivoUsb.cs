using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace LANLENOR.Tests.P6
{
    /// <summary>
    /// The serial stand-in device (stubs/dispositivo/dispositivo.py: a USB gateway with reader 1001
    /// behind it) on a port the registration screen finds by itself: a /dev/ttyUSB* link.
    /// </summary>
    internal sealed class DispositivoUsb : IDisposable
    {
        private readonly Process mProcesso;

        public DispositivoUsb()
        {
            Porta = "/dev/ttyUSB" + (9000 + Process.GetCurrentProcess().Id % 1000);
            string raiz = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(raiz, "stubs", "dispositivo", "dispositivo.py")))
                raiz = Path.GetDirectoryName(raiz.TrimEnd(Path.DirectorySeparatorChar));
            mProcesso = Process.Start(new ProcessStartInfo("python3",
                "\"" + Path.Combine(raiz, "stubs", "dispositivo", "dispositivo.py") + "\" --porta " + Porta + " --dono " + Process.GetCurrentProcess().Id)
            { UseShellExecute = false, RedirectStandardOutput = true });
            for (int i = 0; i < 100 && !File.Exists(Porta); i++) Thread.Sleep(50);
        }

        public string Porta { get; }

        public void Dispose()
        {
            try { mProcesso.Kill(); mProcesso.WaitForExit(2000); } catch (InvalidOperationException) { }
            mProcesso.Dispose();
            if (File.Exists(Porta)) File.Delete(Porta);
        }
    }
}
