using System;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Text;
using System.Threading;

namespace LANLENOR.Tests.P7
{
    /// <summary>
    /// Starts the serial stand-in device (stubs/dispositivo/dispositivo.py: a USB gateway with reader
    /// 1001 behind it) on a pseudo-terminal of its own, and hands the screens a channel on that port the
    /// way the registration screen does: 9600 8N1, UTF-8, DTR/RTS, lines split on '\n'.
    /// </summary>
    public sealed class DispositivoSimulado : IDisposable
    {
        public const long Reader = 1001;

        private readonly Process mProcesso;

        public DispositivoSimulado()
        {
            Porta = Path.Combine(Path.GetTempPath(), "lanlenor-dispositivo-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            string raiz = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(raiz, "stubs", "dispositivo", "dispositivo.py")))
                raiz = Path.GetDirectoryName(raiz.TrimEnd(Path.DirectorySeparatorChar));
            mProcesso = Process.Start(new ProcessStartInfo("python3",
                "\"" + Path.Combine(raiz, "stubs", "dispositivo", "dispositivo.py") + "\" --porta \"" + Porta + "\"")
            { UseShellExecute = false, RedirectStandardOutput = true });
            for (int i = 0; i < 100 && !File.Exists(Porta); i++) Thread.Sleep(50);
            Stubs.Dispositivo.PortaSerialPty.Permitir();
        }

        public string Porta { get; }

        public Canal AbrirCanal() => new Canal(Porta);

        public void Dispose()
        {
            try { mProcesso.Kill(); } catch (InvalidOperationException) { }
            mProcesso.Dispose();
        }

        /// <summary>The serial channel (ICanalConfiguracaoDispositivo) on the stand-in's port.</summary>
        public sealed class Canal : ICanalConfiguracaoDispositivo, IDisposable
        {
            private readonly SerialPort mPorta;
            private readonly Thread mLeitura;

            public Canal(string porta)
            {
                mPorta = new SerialPort(porta, 9600, Parity.None, 8, StopBits.One)
                { Encoding = Encoding.UTF8, NewLine = "\n", DtrEnable = true, RtsEnable = true, ReadTimeout = 200 };
                mPorta.Open();
                // Mono never raises DataReceived: lines are read here.
                mLeitura = new Thread(Ler) { IsBackground = true };
                mLeitura.Start();
            }

            public event Action<string> LinhaSerialRecebida;

            public string PortaAtual => mPorta.PortName;

            public bool PortaAberta => mPorta.IsOpen;

            public int Sessoes { get; private set; }

            public bool EnviarLinhaConfiguracao(string linha)
            {
                if (!mPorta.IsOpen) return false;
                mPorta.WriteLine(linha);
                return true;
            }

            public void IniciarSessaoConfiguracao() => Sessoes++;

            public void EncerrarSessaoConfiguracao() => Sessoes--;

            private void Ler()
            {
                while (mPorta.IsOpen)
                {
                    try { LinhaSerialRecebida?.Invoke(mPorta.ReadLine().TrimEnd('\r')); }
                    catch (TimeoutException) { }
                    catch (Exception) when (!mPorta.IsOpen) { }
                }
            }

            public void Dispose()
            {
                mPorta.Close();
                mLeitura.Join(1000);
            }
        }
    }
}
