/*
 * Plain data holder for one card action: an image, delegates read on demand for its text, hint and
 * flags, a click handler, colours, visibility and enabled flags, and an internal rectangle.
 */
using System;
using System.Drawing;
using LANLENOR.Class;

namespace LANLENOR
{
    internal sealed class AcaoCartao4X
    {
        public Image Icone;
        public Func<string> Texto;
        public Func<string> Dica;
        public Func<bool> Marcada;
        public SentidoSeta4X? Seta;
        public EventHandler Clique;
        public Func<bool> Escolhida;
        public Color Fundo = Color.Empty;
        public bool Visivel = true;
        public bool Ligada = true;

        internal Rectangle Area;
    }
}
