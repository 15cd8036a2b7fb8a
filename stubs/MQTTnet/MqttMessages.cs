// Stand-in for part of MQTTnet 4 (no net48 build is served): the message, topic-filter and
// factory types that the program calls. It is a stand-in with only those members; the client
// itself (MqttClient.cs) really speaks MQTT 3.1.1 over WebSocket.
using System;
using System.Text;
using MQTTnet.Client;
using MQTTnet.Protocol;

namespace MQTTnet.Protocol
{
    /// <summary>
    /// Only AtMostOnce exists in this stub. MQTTnet also defines AtLeastOnce (1) and ExactlyOnce
    /// (2).
    /// </summary>
    public enum MqttQualityOfServiceLevel { AtMostOnce = 0 }
}

namespace MQTTnet
{
    public class MqttFactory
    {
        public IMqttClient CreateMqttClient() => new MqttClient();
    }

    public class MqttApplicationMessage
    {
        /// <summary>
        /// Topic is an internal field here, so code outside this assembly cannot read it, unlike
        /// MQTTnet's public Topic property.
        /// </summary>
        internal string Topic;
        public ArraySegment<byte> PayloadSegment { get; set; }
    }

    public class MqttApplicationMessageBuilder
    {
        private readonly MqttApplicationMessage mMensagem = new MqttApplicationMessage { PayloadSegment = new ArraySegment<byte>(new byte[0]) };

        public MqttApplicationMessageBuilder WithTopic(string topic) { mMensagem.Topic = topic; return this; }
        public MqttApplicationMessageBuilder WithPayload(string payload) { mMensagem.PayloadSegment = new ArraySegment<byte>(Encoding.UTF8.GetBytes(payload ?? "")); return this; }
        // Only QoS 0 exists here, and it is what PUBLISH sends.
        public MqttApplicationMessageBuilder WithQualityOfServiceLevel(MqttQualityOfServiceLevel qos) => this;
        public MqttApplicationMessage Build() => mMensagem;
    }

    public class MqttTopicFilter
    {
        internal string Topic;
        internal MqttQualityOfServiceLevel QualityOfServiceLevel;
    }

    public class MqttTopicFilterBuilder
    {
        private readonly MqttTopicFilter mFiltro = new MqttTopicFilter();

        public MqttTopicFilterBuilder WithTopic(string topic) { mFiltro.Topic = topic; return this; }
        public MqttTopicFilterBuilder WithQualityOfServiceLevel(MqttQualityOfServiceLevel qos) { mFiltro.QualityOfServiceLevel = qos; return this; }
        public MqttTopicFilter Build() => mFiltro;
    }
}

namespace MQTTnet.Client
{
    public class MqttClientOptions
    {
        /// <summary>
        /// These options are internal fields in this stub, unlike MQTTnet, whose options expose
        /// them as public properties.
        /// </summary>
        internal string Uri, ClientId, UserName, Password;
    }

    public class MqttClientWebSocketOptionsBuilder
    {
        internal string Uri;

        public MqttClientWebSocketOptionsBuilder WithUri(string uri) { Uri = uri; return this; }
    }

    public class MqttClientOptionsBuilder
    {
        private readonly MqttClientOptions mOpcoes = new MqttClientOptions { ClientId = Guid.NewGuid().ToString("N") };

        public MqttClientOptionsBuilder WithWebSocketServer(Action<MqttClientWebSocketOptionsBuilder> configurar)
        {
            var ws = new MqttClientWebSocketOptionsBuilder();
            configurar(ws);
            mOpcoes.Uri = ws.Uri;
            return this;
        }

        public MqttClientOptionsBuilder WithClientId(string clientId) { mOpcoes.ClientId = clientId; return this; }
        public MqttClientOptionsBuilder WithCredentials(string userName, string password) { mOpcoes.UserName = userName; mOpcoes.Password = password; return this; }
        public MqttClientOptions Build() => mOpcoes;
    }

    public class MqttClientConnectedEventArgs : EventArgs { }

    public class MqttClientDisconnectedEventArgs : EventArgs { }

    public class MqttApplicationMessageReceivedEventArgs : EventArgs
    {
        public MqttApplicationMessage ApplicationMessage { get; set; }
    }
}
