using System;
using System.Windows.Forms;
using LANLENOR.Class;

namespace LANLENOR
{
    /// <summary>Uma linha da conversa: quando, de que tipo e o texto.</summary>
    internal sealed class LinhaConversa4X
    {
        /// <summary>
        /// Time the line was logged.
        /// </summary>
        public DateTime Quando;
        public TipoLinhaConversa4X Tipo;
        public string Texto;
    }

    internal sealed class LinhaConversa4XEventArgs : EventArgs
    {
        public LinhaConversa4XEventArgs(LinhaConversa4X linha)
        {
            Linha = linha;
        }

        /// <summary>
        /// The conversation line this event carries.
        /// </summary>
        public LinhaConversa4X Linha { get; private set; }
    }
}
