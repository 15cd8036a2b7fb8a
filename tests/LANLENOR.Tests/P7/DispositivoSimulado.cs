using System;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Text;
using System.Threading;

namespace LANLENOR.Tests.P7
{
    /// <summary>
    /// Starts the serial stand-in device (stubs/dispositivo/dispositivo.py: a USB gateway with a reader
    /// of its own id behind it) on a pseudo-terminal of its own (at <paramref name="porta"/>: a /dev/ttyUSB*
    /// link is one the registration screen finds by itself), and hands the screens a channel on that port the
    /// way the registration screen does: 9600 8N1, UTF-8, DTR/RTS, lines split on '\n'.
    /// </summary>
    public sealed class DispositivoSimulado : IDisposable
    {
        private readonly Process mProcesso;

        public DispositivoSimulado(string porta = null)
        {
            Guid marca = Guid.NewGuid();
            Porta = porta ?? Path.Combine(Path.GetTempPath(), "lanlenor-dispositivo-" + marca.ToString("N").Substring(0, 8));
            Reader = new Random(marca.GetHashCode()).Next(100000, 999999);
            string raiz = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(raiz, "stubs", "dispositivo", "dispositivo.py")))
                raiz = Path.GetDirectoryName(raiz.TrimEnd(Path.DirectorySeparatorChar));
            mProcesso = Process.Start(new ProcessStartInfo("python3",
                "\"" + Path.Combine(raiz, "stubs", "dispositivo", "dispositivo.py") + "\" --porta \"" + Porta + "\" --reader " + Reader + " --dono " + Process.GetCurrentProcess().Id)
            { UseShellExecute = false, RedirectStandardOutput = true });
            for (int i = 0; i < 100 && !File.Exists(Porta); i++) Thread.Sleep(50);
        }

        public string Porta { get; }

        /// <summary>Device id of the reader behind the gateway (unique per test, so its database rows are too).</summary>
        public long Reader { get; }

        public Canal AbrirCanal() => new Canal(Porta);

        public void Dispose()
        {
            try { mProcesso.Kill(); } catch (InvalidOperationException) { }
            mProcesso.Dispose();
            File.Delete(Porta);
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

            public bool EnviarLinhaConfiguracao(string linha)
            {
                if (!mPorta.IsOpen) return false;
                mPorta.WriteLine(linha);
                return true;
            }

            public void IniciarSessaoConfiguracao() { }

            public void EncerrarSessaoConfiguracao() { }

            private void Ler()
            {
                // Bytes, not ReadLine: Mono's ReadLine drops what it had read when it times out.
                Decoder decodificador = Encoding.UTF8.GetDecoder();
                byte[] bytes = new byte[4096];
                char[] letras = new char[4096];
                var linha = new StringBuilder();
                while (mPorta.IsOpen)
                {
                    int lidos;
                    try { lidos = mPorta.Read(bytes, 0, bytes.Length); }
                    catch (TimeoutException) { continue; }
                    catch (Exception) when (!mPorta.IsOpen) { return; }
                    int n = decodificador.GetChars(bytes, 0, lidos, letras, 0);
                    for (int i = 0; i < n; i++)
                    {
                        if (letras[i] != '\n') { linha.Append(letras[i]); continue; }
                        LinhaSerialRecebida?.Invoke(linha.ToString().TrimEnd('\r'));
                        linha.Clear();
                    }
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
