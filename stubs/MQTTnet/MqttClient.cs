// Stand-in for MQTTnet 4's client (no net48 build is served): a small working MQTT 3.1.1 client
// over WebSocket (subprotocol "mqtt") with only the members that the program calls: connect with
// client id and credentials, subscribe, publish at QoS 0, receive, keepalive and the
// connected/disconnected events. Own code written from its callers.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace MQTTnet.Client
{
    /// <summary>
    /// This interface has only three events and three calls. MQTTnet's IMqttClient also offers
    /// DisconnectAsync, IsConnected, Options and more, and its subscribe and publish calls return
    /// result objects, where these return plain tasks.
    /// </summary>
    public interface IMqttClient
    {
        event Func<MqttClientConnectedEventArgs, Task> ConnectedAsync;
        event Func<MqttClientDisconnectedEventArgs, Task> DisconnectedAsync;
        event Func<MqttApplicationMessageReceivedEventArgs, Task> ApplicationMessageReceivedAsync;
        Task ConnectAsync(MqttClientOptions options, CancellationToken cancellationToken);
        Task SubscribeAsync(MqttTopicFilter topicFilter, CancellationToken cancellationToken = default);
        Task PublishAsync(MqttApplicationMessage applicationMessage, CancellationToken cancellationToken = default);
    }

    internal class MqttClient : IMqttClient
    {
        /// <summary>
        /// The keepalive period is fixed at 15 seconds here. MQTTnet takes it from the client
        /// options, where WithKeepAlivePeriod sets it.
        /// </summary>
        private const int KEEPALIVE_SEGUNDOS = 15;
        private readonly SemaphoreSlim mEnvio = new SemaphoreSlim(1, 1);
        private readonly ConcurrentDictionary<int, TaskCompletionSource<byte[]>> mAguardandoSubAck = new ConcurrentDictionary<int, TaskCompletionSource<byte[]>>();
        private ClientWebSocket mSocket;
        private byte[] mRecebido = new byte[0];
        private int mPosicao;
        private int mProximoId;

        public event Func<MqttClientConnectedEventArgs, Task> ConnectedAsync;
        public event Func<MqttClientDisconnectedEventArgs, Task> DisconnectedAsync;
        public event Func<MqttApplicationMessageReceivedEventArgs, Task> ApplicationMessageReceivedAsync;

        public async Task ConnectAsync(MqttClientOptions options, CancellationToken cancellationToken)
        {
            var socket = new ClientWebSocket();
            try
            {
                socket.Options.AddSubProtocol("mqtt");
                await socket.ConnectAsync(new Uri(options.Uri), cancellationToken).ConfigureAwait(false);
                mSocket = socket;
                mRecebido = new byte[0];
                mPosicao = 0;

                // CONNECT: protocol "MQTT" level 4, clean session, user name/password when given.
                var corpo = new MemoryStream();
                EscreverTexto(corpo, "MQTT");
                corpo.WriteByte(4);
                byte flags = 0x02;
                if (!string.IsNullOrEmpty(options.UserName)) flags |= 0x80;
                if (options.Password != null && (flags & 0x80) != 0) flags |= 0x40;
                corpo.WriteByte(flags);
                corpo.WriteByte(0);
                corpo.WriteByte(KEEPALIVE_SEGUNDOS);
                EscreverTexto(corpo, options.ClientId ?? "");
                if ((flags & 0x80) != 0) EscreverTexto(corpo, options.UserName);
                if ((flags & 0x40) != 0) EscreverTexto(corpo, options.Password);
                await EnviarAsync(0x10, corpo.ToArray(), cancellationToken).ConfigureAwait(false);

                var (tipo, connack) = await LerPacoteAsync(socket, cancellationToken).ConfigureAwait(false);
                if ((tipo >> 4) != 2 || connack.Length < 2)
                    throw new IOException("MQTT: CONNACK expected");
                if (connack[1] != 0)
                    throw new IOException("MQTT: connection refused, return code " + connack[1]);
            }
            catch (Exception)
            {
                socket.Dispose();
                mSocket = null;
                // A failed connect is reported as a disconnect too, on another thread, so a handler
                // that reconnects does not hold up this call.
                _ = Task.Run(() => DispararAsync(DisconnectedAsync, new MqttClientDisconnectedEventArgs()));
                throw;
            }

            var sessao = new CancellationTokenSource();
            _ = Task.Run(() => ReceberAsync(socket, sessao));
            _ = Task.Run(() => ManterVivoAsync(sessao.Token));
            await DispararAsync(ConnectedAsync, new MqttClientConnectedEventArgs()).ConfigureAwait(false);
        }

        public async Task SubscribeAsync(MqttTopicFilter topicFilter, CancellationToken cancellationToken = default)
        {
            int id = Interlocked.Increment(ref mProximoId) & 0xFFFF;
            if (id == 0) id = Interlocked.Increment(ref mProximoId) & 0xFFFF;
            var espera = new TaskCompletionSource<byte[]>(TaskCreationOptions.RunContinuationsAsynchronously);
            mAguardandoSubAck[id] = espera;

            var corpo = new MemoryStream();
            corpo.WriteByte((byte)(id >> 8));
            corpo.WriteByte((byte)id);
            EscreverTexto(corpo, topicFilter.Topic);
            corpo.WriteByte((byte)topicFilter.QualityOfServiceLevel);
            await EnviarAsync(0x82, corpo.ToArray(), cancellationToken).ConfigureAwait(false);

            using (cancellationToken.Register(() => espera.TrySetCanceled()))
            {
                byte[] suback = await espera.Task.ConfigureAwait(false);
                // A refused filter (return code 0x80) throws here. MQTTnet instead reports the
                // code in its subscribe result and does not throw.
                if (suback.Length < 3 || suback[2] == 0x80)
                    throw new IOException("MQTT: subscription to '" + topicFilter.Topic + "' refused");
            }
        }

        /// <summary>
        /// Every PUBLISH goes out at QoS 0 without retain (header 0x30), whatever the message
        /// holds, and no result object comes back. MQTTnet's PublishAsync honours the message's QoS
        /// and returns a publish result.
        /// </summary>
        public Task PublishAsync(MqttApplicationMessage applicationMessage, CancellationToken cancellationToken = default)
        {
            var corpo = new MemoryStream();
            EscreverTexto(corpo, applicationMessage.Topic);
            ArraySegment<byte> carga = applicationMessage.PayloadSegment;
            if (carga.Array != null) corpo.Write(carga.Array, carga.Offset, carga.Count);
            return EnviarAsync(0x30, corpo.ToArray(), cancellationToken);
        }

        private async Task ReceberAsync(ClientWebSocket socket, CancellationTokenSource sessao)
        {
            try
            {
                while (true)
                {
                    var (tipo, corpo) = await LerPacoteAsync(socket, sessao.Token).ConfigureAwait(false);
                    switch (tipo >> 4)
                    {
                        // No PUBACK or PUBREC is sent back for a QoS 1 or 2 message in this stub,
                        // unlike MQTTnet, which acknowledges such messages by default.
                        case 3: // PUBLISH: topic, packet id when QoS > 0, payload.
                            int tamanhoTopico = (corpo[0] << 8) | corpo[1];
                            int inicio = 2 + tamanhoTopico + (((tipo >> 1) & 3) > 0 ? 2 : 0);
                            var mensagem = new MqttApplicationMessage
                            {
                                Topic = Encoding.UTF8.GetString(corpo, 2, tamanhoTopico),
                                PayloadSegment = new ArraySegment<byte>(corpo, inicio, corpo.Length - inicio)
                            };
                            await DispararAsync(ApplicationMessageReceivedAsync, new MqttApplicationMessageReceivedEventArgs { ApplicationMessage = mensagem }).ConfigureAwait(false);
                            break;
                        case 9: // SUBACK
                            if (mAguardandoSubAck.TryRemove((corpo[0] << 8) | corpo[1], out var espera))
                                espera.TrySetResult(corpo);
                            break;
                    }
                }
            }
            catch (Exception)
            {
            }

            sessao.Cancel();
            foreach (var espera in mAguardandoSubAck.Values) espera.TrySetException(new IOException("MQTT: connection closed"));
            mAguardandoSubAck.Clear();
            socket.Dispose();
            if (mSocket == socket) mSocket = null;
            await DispararAsync(DisconnectedAsync, new MqttClientDisconnectedEventArgs()).ConfigureAwait(false);
        }

        private async Task ManterVivoAsync(CancellationToken sessao)
        {
            try
            {
                while (true)
                {
                    await Task.Delay(TimeSpan.FromSeconds(KEEPALIVE_SEGUNDOS), sessao).ConfigureAwait(false);
                    await EnviarAsync(0xC0, new byte[0], sessao).ConfigureAwait(false); // PINGREQ
                }
            }
            catch (Exception)
            {
            }
        }

        private async Task EnviarAsync(byte cabecalho, byte[] corpo, CancellationToken cancellationToken)
        {
            ClientWebSocket socket = mSocket ?? throw new InvalidOperationException("MQTT: the client is not connected");
            var pacote = new MemoryStream();
            pacote.WriteByte(cabecalho);
            int restante = corpo.Length;
            do
            {
                byte digito = (byte)(restante % 128);
                restante /= 128;
                pacote.WriteByte(restante > 0 ? (byte)(digito | 0x80) : digito);
            } while (restante > 0);
            pacote.Write(corpo, 0, corpo.Length);

            await mEnvio.WaitAsync(cancellationToken).ConfigureAwait(false);
            try
            {
                await socket.SendAsync(new ArraySegment<byte>(pacote.ToArray()), WebSocketMessageType.Binary, true, cancellationToken).ConfigureAwait(false);
            }
            finally
            {
                mEnvio.Release();
            }
        }

        // Reads one MQTT packet from the WebSocket stream: a packet may span several frames and a
        // frame may hold several packets.
        private async Task<(byte, byte[])> LerPacoteAsync(ClientWebSocket socket, CancellationToken cancellationToken)
        {
            byte tipo = await LerByteAsync(socket, cancellationToken).ConfigureAwait(false);
            int tamanho = 0;
            for (int multiplicador = 1; ; multiplicador *= 128)
            {
                byte digito = await LerByteAsync(socket, cancellationToken).ConfigureAwait(false);
                tamanho += (digito & 0x7F) * multiplicador;
                if ((digito & 0x80) == 0) break;
            }
            var corpo = new byte[tamanho];
            for (int i = 0; i < tamanho; i++)
                corpo[i] = await LerByteAsync(socket, cancellationToken).ConfigureAwait(false);
            return (tipo, corpo);
        }

        private async Task<byte> LerByteAsync(ClientWebSocket socket, CancellationToken cancellationToken)
        {
            while (mPosicao >= mRecebido.Length)
            {
                var buffer = new byte[8192];
                WebSocketReceiveResult resultado = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), cancellationToken).ConfigureAwait(false);
                if (resultado.MessageType == WebSocketMessageType.Close)
                    throw new IOException("MQTT: the broker closed the connection");
                mRecebido = new byte[resultado.Count];
                Array.Copy(buffer, mRecebido, resultado.Count);
                mPosicao = 0;
            }
            return mRecebido[mPosicao++];
        }

        private static void EscreverTexto(Stream destino, string texto)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(texto);
            destino.WriteByte((byte)(bytes.Length >> 8));
            destino.WriteByte((byte)bytes.Length);
            destino.Write(bytes, 0, bytes.Length);
        }

        private static async Task DispararAsync<T>(Func<T, Task> evento, T argumentos)
        {
            if (evento == null) return;
            foreach (Func<T, Task> tratador in evento.GetInvocationList())
            {
                try
                {
                    await tratador(argumentos).ConfigureAwait(false);
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
