/*
 * Runs a single-instance named pipe server, waits on a background thread for the 4XCAD client,
 * then reads one JSON object per line and raises MensagemRecebida with its "tipo" and the whole
 * object, posted to the given SynchronizationContext when there is one. Enviar writes the reverse
 * way, one line per message. Iniciar must run first; until the client connects, Enviar returns
 * false. The _escrita lock is shared by the reader's writer setup, Enviar and Dispose.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace _4XCAD
{
    // O canal com o 4XCAD: pipe nomeado, o hospedeiro e o servidor e o 4XCAD conecta.
    // Cada mensagem e um objeto JSON numa linha: {"tipo": "...", ...dados}.
    public sealed class XCadCanal : IDisposable
    {
        private readonly string _nome;
        private readonly SynchronizationContext _contexto;
        /// <summary>
        /// Guards _escritor and _pipe across the reader thread, senders and Dispose, so Enviar
        /// never writes to a writer that Dispose is clearing.
        /// </summary>
        private readonly object _escrita = new object();
        private NamedPipeServerStream _pipe;
        private StreamWriter _escritor;

        // Recebida na thread do contexto dado (a da tela), ou na do canal quando nao ha contexto.
        public event Action<string, JObject> MensagemRecebida;

        public XCadCanal(string nome, SynchronizationContext contexto)
        {
            _nome = nome;
            _contexto = contexto;
        }

        public bool Conectado { get { return _escritor != null && _pipe != null && _pipe.IsConnected; } }

        // Abre o pipe e espera o 4XCAD em segundo plano.
        public void Iniciar()
        {
            // One server instance, so only one client can connect.
            _pipe = new NamedPipeServerStream(_nome, PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
            var leitura = new Thread(Ouvir) { IsBackground = true, Name = _nome };
            leitura.Start(_pipe);
        }

        private void Ouvir(object estado)
        {
            var pipe = (NamedPipeServerStream)estado;
            try
            {
                // Blocks until the client connects; if Dispose runs first, the resulting exception
                // is caught below and the thread ends without ever setting _escritor.
                pipe.WaitForConnection();
                // No byte order mark, so the first line sent starts directly with the JSON.
                var utf8 = new UTF8Encoding(false);
                lock (_escrita) { _escritor = new StreamWriter(pipe, utf8) { AutoFlush = true }; }
                var leitor = new StreamReader(pipe, utf8);
                string linha;
                // ReadLine returns null once the client closes the pipe; the thread then ends and
                // nothing reconnects.
                while ((linha = leitor.ReadLine()) != null)
                {
                    if (linha.Trim().Length == 0) { continue; }
                    JObject mensagem;
                    // A line that is not valid JSON is dropped and reading continues.
                    try { mensagem = JObject.Parse(linha); }
                    catch (JsonException) { continue; }
                    Avisar((string)mensagem["tipo"] ?? "", mensagem);
                }
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
            catch (InvalidOperationException) { }
        }

        private void Avisar(string tipo, JObject mensagem)
        {
            if (_contexto != null)
            {
                // Post does not wait, so the reader keeps reading while the handler runs on the
                // screen's thread.
                _contexto.Post(delegate { Entregar(tipo, mensagem); }, null);
            }
            else
            {
                Entregar(tipo, mensagem);
            }
        }

        private void Entregar(string tipo, JObject mensagem)
        {
            // Copied to a local so an unsubscribe between the check and the call cannot leave a
            // null delegate.
            var recebida = MensagemRecebida;
            if (recebida != null) { recebida(tipo, mensagem); }
        }

        // False quando o 4XCAD ainda nao conectou ou o pipe caiu.
        public bool Enviar(string tipo, object dados)
        {
            JObject mensagem = dados != null ? JObject.FromObject(dados) : new JObject();
            // Set after the conversion, so it overrides any "tipo" property in dados.
            mensagem["tipo"] = tipo;
            lock (_escrita)
            {
                if (!Conectado) { return false; }
                try
                {
                    // Formatting.None keeps the message on one line, which the reader splits on.
                    _escritor.WriteLine(mensagem.ToString(Formatting.None));
                    return true;
                }
                catch (IOException) { return false; }
                catch (ObjectDisposedException) { return false; }
            }
        }

        public void Dispose()
        {
            lock (_escrita)
            {
                _escritor = null;
                if (_pipe != null) { _pipe.Dispose(); _pipe = null; }
            }
        }
    }
}
