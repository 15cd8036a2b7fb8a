using System;

namespace Peca3D
{
    // Evento de sonda clicada; carrega o identificador da sonda.
    public sealed class SondaClicadoEventArgs : EventArgs
    {
        public SondaClicadoEventArgs(string id) { Id = id; }
        public string Id { get; private set; }
    }
}
