using System;

namespace Peca3D
{
    /// <summary>
    /// Disparado durante o mover do mouse. indica se ele esta na peca e em qual ponto.
    /// </summary>
    public sealed class MouseNaPecaEventArgs : EventArgs
    {
        /// <summary>
        /// When naPeca is false the point is still stored, so readers must check NaPeca before
        /// using Ponto; the screen position is valid either way.
        /// </summary>
        public MouseNaPecaEventArgs(bool naPeca, V3 ponto, System.Drawing.Point naTela)
        {
            NaPeca = naPeca;
            Ponto = ponto;
            NaTela = naTela;
        }

        public bool NaPeca { get; private set; }

        /// <summary>
        /// ponto na peca, valido se NaPeca.
        /// </summary>
        public V3 Ponto { get; private set; }

        /// <summary>
        /// posicao na tela.
        /// </summary>
        public System.Drawing.Point NaTela { get; private set; }
    }
}
