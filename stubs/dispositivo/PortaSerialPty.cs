// Stand-in wiring for the serial stand-in device (dispositivo.py): maps MonoPosixHelper's set_signal
// to libptyserial.so (pty_serial.c) in the running Mono process, so SerialPort.Open() accepts the
// device's pseudo-terminal. Outside Mono it does nothing.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Stubs.Dispositivo
{
    public static class PortaSerialPty
    {
        private static bool sPermitido;

        [DllImport("__Internal")]
        private static extern void mono_dllmap_insert(IntPtr imagem, string dll, string funcao, string destino, string funcaoDestino);

        /// <summary>Call once before the first SerialPort.Open() on the stand-in's port.</summary>
        public static void Permitir()
        {
            if (sPermitido || Type.GetType("Mono.Runtime") == null) return;
            string biblioteca = Path.Combine(Path.GetDirectoryName(typeof(PortaSerialPty).Assembly.Location), "libptyserial.so");
            // The entry for the one function first, then the library for all the others: Mono takes
            // the first library it finds for a name and keeps looking for an entry of the function.
            mono_dllmap_insert(IntPtr.Zero, "MonoPosixHelper", "set_signal", biblioteca, "set_signal");
            mono_dllmap_insert(IntPtr.Zero, "MonoPosixHelper", null, "libMonoPosixHelper.so", null);
            sPermitido = true;
        }
    }
}
