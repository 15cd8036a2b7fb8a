/*
 * Plain data holders: one list reading with a timestamp, a long identifier and its cell texts, and
 * a per-Sonda container collecting readings with display name, color, total, last reading and
 * loading flags.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace LANLENOR.Visual.graficoSonda
{
    internal sealed class LeituraLista4X
    {
        public DateTime Horario;
        public long PidId;
        public string[] Celulas;
    }

    internal sealed class SondaLeituras4X
    {
        public string Id;
        public string Nome;
        public Color Cor;
        public int Total;
        public DateTime? Desde;
        public readonly List<LeituraLista4X> Leituras = new List<LeituraLista4X>();
        public LeituraLista4X Ultima;
        public bool Fim;
        public bool Carregando;
    }
}
