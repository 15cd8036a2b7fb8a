using System.Drawing;

namespace LANLENOR.Class
{
    /// <summary> Para onde aponta a seta desenhada por Estilo4X.Seta. </summary>
    public enum SentidoSeta4X
    {
        Baixo,
        Direita,
        Esquerda
    }

    /// <summary> Como um aviso da barra (Avisos4X) sai: condição, espera de resposta, fica ou resultado. </summary>
    public enum TipoAviso4X
    {
        Condicao,
        EsperaResposta,
        Fica,
        Resultado
    }

    /// <summary> Quanto um nome bate com outro, do mais fraco ao mais forte (a ordem importa). </summary>
    public enum NivelCoincidencia
    {
        Nenhuma,
        Parecida,
        EscritaDiferente,
        MesmoNome
    }

    /// <summary> Uma pílula da FaixaPilulas4X. </summary>
    public sealed class Pilula4X
    {
        public string Chave { get; set; }
        public string Texto { get; set; }
        public int? Contagem { get; set; }
        public bool Marcada { get; set; }
        public object Dados { get; set; }
        public bool Separador { get; set; }
        public bool Seta { get; set; }
        /// <summary> Onde a faixa a desenhou por último. </summary>
        public Rectangle Area { get; set; }
    }

    public sealed class Pilula4XEventArgs : System.EventArgs
    {
        public Pilula4XEventArgs(Pilula4X pilula) { Pilula = pilula; }

        public Pilula4X Pilula { get; }
    }
}
