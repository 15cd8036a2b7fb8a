using System;
using System.Drawing;
using System.Windows.Forms;

namespace LANLENOR.Class
{
    /// <summary>
    /// Um item da lista de revisões.
    /// </summary>
    internal sealed class ItemRevisao4X
    {
        /// <summary>
        /// The list does not interpret this key; it travels with the item back to whoever handles
        /// the event.
        /// </summary>
        public object Chave;
        public string Titulo;

        /// <summary>
        /// Marca a revisão atual.
        /// </summary>
        public bool Atual;

        public string TextoAtual;

        /// <summary>
        /// Texto do selo do item.
        /// </summary>
        public string Selo;

        /// <summary>
        /// These are the text and background colours of the Selo capsule.
        /// </summary>
        public Color SeloTexto;
        public Color SeloFundo;
        public string Linha2;
        public string Linha3;
    }

    internal sealed class ItemRevisaoEventArgs4X : EventArgs
    {
        public ItemRevisaoEventArgs4X(ItemRevisao4X item)
        {
            // The event carries the item instance itself, so the handler can read Chave and the
            // other fields.
            Item = item;
        }

        public ItemRevisao4X Item { get; private set; }
    }
}
