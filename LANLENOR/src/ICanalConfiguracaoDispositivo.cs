using System;

namespace LANLENOR
{
    /// <summary>
    /// O canal serial pelo qual as telas de configuração (gateway e reader) conversam com o
    /// dispositivo: a porta aberta pelo cadastro de dispositivo, ou um CanalMedido4X sobre ela.
    /// </summary>
    public interface ICanalConfiguracaoDispositivo
    {
        event Action<string> LinhaSerialRecebida;

        string PortaAtual { get; }

        bool PortaAberta { get; }

        bool EnviarLinhaConfiguracao(string linha);

        void IniciarSessaoConfiguracao();

        void EncerrarSessaoConfiguracao();
    }
}
