/*
 * Wraps another configuration channel and passes through its port state, session calls and sends.
 * It also times how long each sent line takes to get its first reply. A send restarts a stopwatch.
 * The inner channel's line event stops the stopwatch on a line that holds the marker, stores the
 * elapsed milliseconds and hands every line on to the listeners. The wrapper is subscribed to that
 * event only while it has listeners. One lock guards the stopwatch, the stored time and the
 * listener list.
 */
using System;
using System.Diagnostics;

namespace LANLENOR
{
    /// <summary>
    /// Canal que embrulha outro e mede o tempo entre o envio de uma linha de
    /// configuração e a primeira linha recebida que traz a marca de resposta.
    /// Só assina o evento do canal de dentro enquanto houver ouvintes.
    /// </summary>
    internal sealed class CanalMedido4X : ICanalConfiguracaoDispositivo
    {
        private const string MARCA_RESPOSTA_LOCAL = "\"cmd\"";

        private readonly ICanalConfiguracaoDispositivo mCanal;
        /// <summary>
        /// Null while no send is waiting for a reply, so only the first matching line after a send
        /// is measured.
        /// </summary>
        private Stopwatch mRelogio;
        /// <summary>
        /// Keeps the last measured time across later sends, and stays null until a reply is
        /// measured.
        /// </summary>
        private int? mUltimaRespostaMs;
        private Action<string> mOuvintes;
        private readonly object mTrava = new object();

        public CanalMedido4X(ICanalConfiguracaoDispositivo canal)
        {
            if (canal == null)
            {
                throw new ArgumentNullException("canal");
            }
            mCanal = canal;
        }

        public event Action<string> LinhaSerialRecebida
        {
            add
            {
                lock (mTrava)
                {
                    // The inner handler is attached once, on the first listener, however many
                    // listeners join later.
                    if (mOuvintes == null)
                    {
                        mCanal.LinhaSerialRecebida += AoReceberLinha;
                    }
                    mOuvintes += value;
                }
            }
            remove
            {
                lock (mTrava)
                {
                    mOuvintes -= value;
                    // Removing the last listener leaves the delegate null, which detaches the
                    // wrapper from the inner channel.
                    if (mOuvintes == null)
                    {
                        mCanal.LinhaSerialRecebida -= AoReceberLinha;
                    }
                }
            }
        }

        public string PortaAtual
        {
            get { return mCanal.PortaAtual; }
        }

        public bool PortaAberta
        {
            get { return mCanal.PortaAberta; }
        }

        public int? UltimaRespostaMs
        {
            get
            {
                lock (mTrava)
                {
                    return mUltimaRespostaMs;
                }
            }
        }

        public bool EnviarLinhaConfiguracao(string linha)
        {
            lock (mTrava)
            {
                // A new send restarts timing even if the previous send never got a reply.
                mRelogio = Stopwatch.StartNew();
            }
            return mCanal.EnviarLinhaConfiguracao(linha);
        }

        public void IniciarSessaoConfiguracao()
        {
            mCanal.IniciarSessaoConfiguracao();
        }

        public void EncerrarSessaoConfiguracao()
        {
            mCanal.EncerrarSessaoConfiguracao();
        }

        private void AoReceberLinha(string linha)
        {
            Action<string> repassar;
            lock (mTrava)
            {
                if (mRelogio != null && linha != null && linha.IndexOf(MARCA_RESPOSTA_LOCAL, StringComparison.Ordinal) >= 0)
                {
                    // For example, a reply 350 ms after the send stores 350. Clearing the
                    // stopwatch keeps later marked lines from overwriting it.
                    mUltimaRespostaMs = (int)mRelogio.ElapsedMilliseconds;
                    mRelogio = null;
                }
                // Listeners are copied under the lock and called after it is released.
                repassar = mOuvintes;
            }
            if (repassar != null)
            {
                repassar(linha);
            }
        }
    }
}
