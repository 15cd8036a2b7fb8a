using System;
using System.Collections.Generic;
using System.Linq;

namespace Peca3D
{
    // ------------------------------------------------------------------
    // A sonda e a peça, em forma de CALCULO.
    //
    // Tudo aqui é conta pura: nenhum tipo de janela ou de 3D entra neste
    // ficheiro.
    //
    // A unidade é a que está no CAD. Nenhuma conta aqui espera milímetro, metro
    // ou polegada.
    // ------------------------------------------------------------------

    /// <summary>
    /// A sonda da peça.
    ///
    /// Ela é um PONTO (Centro) e um raio. Normal diz para qual lado se mede
    /// a espessura.
    /// </summary>
    public sealed class SondaPeca
    {
        public string Id { get; set; }
        public string Nome { get; set; }
        public V3 Centro { get; set; }
        public double Raio { get; set; }

        /// <summary>
        /// Para que lado a sonda toca.
        ///
        /// Null quando não é conhecida: aí não há análise do ponto.
        /// </summary>
        public V3? Normal { get; set; }

        /// <summary>
        /// A malha que esta sonda mede. Vazia é "qualquer uma".
        /// </summary>
        public string ModelId { get; set; }

        /// <summary>
        /// Se verdadeiro e houver ModelId, a sonda mede só as malhas desse modelo.
        /// </summary>
        public bool MalhaVinculada { get; set; }

        /// <summary>
        /// A espessura que a sonda usa, lida no CAD.
        ///
        /// Null quando a sonda não a traz.
        /// </summary>
        public double? EspessuraCad { get; set; }
    }

    /// <summary>
    /// A peça medida: uma ou mais malhas, e as sondas sobre ela.
    /// </summary>
    public sealed class Peca
    {
        public Peca()
        {
            Malhas = new List<MalhaStl>();
            Sondas = new List<SondaPeca>();
        }

        public List<MalhaStl> Malhas { get; private set; }
        public List<SondaPeca> Sondas { get; private set; }

        /// <summary>Acha a sonda pelo Id. Null se não houver.</summary>
        public SondaPeca Sonda(string id)
        {
            foreach (SondaPeca s in Sondas)
                if (string.Equals(s.Id, id, StringComparison.Ordinal))
                    return s;
            return null;
        }

        /// <summary>Quais malhas esta sonda mede.</summary>
        public IList<MalhaStl> MalhasDe(SondaPeca sonda)
        {
            // Unbound, or bound without a ModelId, returns the shared Malhas list itself, not a
            // copy; callers must not change it.
            if (!sonda.MalhaVinculada || string.IsNullOrEmpty(sonda.ModelId))
                return Malhas;
            var doModelo = new List<MalhaStl>();
            foreach (MalhaStl m in Malhas)
                if (string.Equals(m.ModelId, sonda.ModelId, StringComparison.Ordinal))
                    doModelo.Add(m);
            return doModelo;
        }

        /// <summary>A caixa que envolve todas as malhas.</summary>
        public V3 Minimo
        {
            get
            {
                V3 m = new V3(double.MaxValue, double.MaxValue, double.MaxValue);
                foreach (MalhaStl malha in Malhas)
                    m = new V3(Math.Min(m.X, malha.Minimo.X), Math.Min(m.Y, malha.Minimo.Y), Math.Min(m.Z, malha.Minimo.Z));
                // With no meshes the loop leaves MaxValue in every axis, so the empty case returns
                // the origin instead.
                return Malhas.Count == 0 ? new V3(0, 0, 0) : m;
            }
        }

        public V3 Maximo
        {
            get
            {
                V3 m = new V3(double.MinValue, double.MinValue, double.MinValue);
                foreach (MalhaStl malha in Malhas)
                    m = new V3(Math.Max(m.X, malha.Maximo.X), Math.Max(m.Y, malha.Maximo.Y), Math.Max(m.Z, malha.Maximo.Z));
                // Same rule as Minimo: without meshes, the origin rather than MinValue.
                return Malhas.Count == 0 ? new V3(0, 0, 0) : m;
            }
        }
    }

    // ------------------------------------------------------------------
    // O ponto visto na peça: a espessura e dois cortes, cada com sua faixa.
    // ------------------------------------------------------------------

    /// <summary>O corte que cai em um ponto, num dos dois pares.</summary>
    public sealed class CorteDoPonto
    {
        /// <summary>A ou B.</summary>
        public char Letra { get; internal set; }

        /// <summary>“XY”, “XZ” ou “YZ”. Vazio quando é um corte inclinado.</summary>
        public string Plano { get; internal set; }

        /// <summary>O eixo que o plano não tem.</summary>
        public char EixoConstante { get; internal set; }

        /// <summary>Onde o plano passa nesse eixo.</summary>
        public double Posicao { get; internal set; }

        /// <summary>Ponto do plano.</summary>
        public V3 Origem { get; internal set; }

        /// <summary>Direção da horizontal dele.</summary>
        public V3 EixoX { get; internal set; }

        /// <summary>Direção da vertical.</summary>
        public V3 EixoY { get; internal set; }

        /// <summary>“X”, “Y”, “Z”, ou “u” no corte inclinado.</summary>
        public string NomeEixoX { get; internal set; }
        public string NomeEixoY { get; internal set; }

        /// <summary>
        /// Se a direção da espessura está no plano: só aí se procura a faixa de desgaste.
        /// </summary>
        public bool ContemEspessura { get; internal set; }

        public CortePeca Corte { get; internal set; }
        public FaixaDesgaste Faixa { get; internal set; }
    }

    /// <summary>
    /// Tudo o que a janela mostra de um ponto: a espessura, e os dois cortes.
    /// </summary>
    public sealed class AnaliseDoPonto
    {
        /// <summary>A partir desse valor do produto escalar a direção conta como “alinhada com um eixo”.</summary>
        private const double ALINHADO = 0.9995;

        private static readonly V3[] EIXOS = { new V3(1, 0, 0), new V3(0, 1, 0), new V3(0, 0, 1) };
        private static readonly string[] NOMES = { "X", "Y", "Z" };

        private AnaliseDoPonto() { }

        public EspessuraPeca Espessura { get; private set; }

        /// <summary>
        /// O par que contém a direção da espessura, quando ela está alinhada com um eixo.
        /// </summary>
        public ParDePlanos? ParCerto { get; private set; }

        /// <summary>Que par foi usado.</summary>
        public ParDePlanos ParUsado { get; private set; }

        /// <summary>O corte A do par em uso.</summary>
        public CorteDoPonto A { get; private set; }

        /// <summary>O corte B do par em uso.</summary>
        public CorteDoPonto B { get; private set; }

        /// <param name="peca">O que foi medido.</param>
        /// <param name="sonda">A sonda. Sem normal não há análise.</param>
        /// <param name="par">O par de planos. Se for Automatico e a direção estiver alinhada com um eixo, usa o par certo; senão, o escolhido.</param>
        public static AnaliseDoPonto Calcular(Peca peca, SondaPeca sonda, ParDePlanos par)
        {
            // No normal means no direction to measure along, so the whole analysis is null rather
            // than partial.
            if (sonda == null || sonda.Normal == null)
                return null;

            IList<MalhaStl> malhas = peca.MalhasDe(sonda);
            EspessuraPeca espessura = EspessuraPeca.Medir(sonda.Centro, sonda.Normal.Value, malhas);
            // No pair of crossings along the normal leaves nothing to cut around, so the result is
            // null.
            if (!espessura.Existe)
                return null;

            var a = new AnaliseDoPonto();
            a.Espessura = espessura;

            // ParaDentro points into the material, so its negative points outward, the side the
            // probe touches.
            V3 fora = espessura.ParaDentro * -1.0;
            // The far face: the entry point moved in by the thickness. For a thickness of 3 along
            // +Z from z = 10, this is z = 13.
            V3 costas = espessura.Superficie + espessura.ParaDentro * espessura.Valor;

            int eixo = EixoDe(fora);
            // ParCerto exists only when the outward direction lies within about 1.8 degrees of an
            // axis (dot product 0.9995).
            a.ParCerto = eixo >= 0 ? new ParDePlanos?(ParQueContem(eixo)) : (ParDePlanos?)null;
            // A pair chosen by hand always wins; Automatico falls back to ParCerto when there is
            // one.
            a.ParUsado = a.ParCerto.HasValue && par == ParDePlanos.Automatico
                ? a.ParCerto.Value
                : par;

            // Automático sem eixo alinhado: os dois cortes são inclinados.
            if (a.ParUsado == ParDePlanos.Automatico)
            {
                // Automatico with no aligned axis: A uses the axis least aligned with the normal,
                // made perpendicular to it, and B uses the cross product of the two. Both planes
                // then contain the normal and are perpendicular to each other.
                V3 mais = MaisAfastadoDe(fora);
                a.A = Inclinado('A', malhas, costas, mais, fora, espessura.Valor);
                a.B = Inclinado('B', malhas, costas, V3.Vetorial(fora, mais).Unitario(), fora, espessura.Valor);
                return a;
            }

            int[] planos = PlanosDoPar(a.ParUsado);
            a.A = Alinhado('A', planos[0], malhas, espessura, costas, fora, eixo);
            a.B = Alinhado('B', planos[1], malhas, espessura, costas, fora, eixo);

            return a;
        }

        /// <summary>Em que eixo a direção aponta, se é em um só. Senão, -1.</summary>
        private static int EixoDe(V3 direcao)
        {
            for (int eixo = 0; eixo < 3; eixo++)
                if (Math.Abs(V3.Escalar(direcao, EIXOS[eixo])) >= ALINHADO)
                    return eixo;
            return -1;
        }

        /// <summary>O par cujos dois planos contêm o eixo.</summary>
        private static ParDePlanos ParQueContem(int eixo)
        {
            switch (eixo)
            {
                // Each plane of the returned pair contains the axis: Z is in XZ and YZ, Y in XY
                // and YZ, X in XY and XZ.
                case 2: return ParDePlanos.XZeYZ;
                case 1: return ParDePlanos.XYeYZ;
                default: return ParDePlanos.XYeXZ;
            }
        }

        /// <summary>Os planos de um par, como índice do eixo constante de cada um.</summary>
        private static int[] PlanosDoPar(ParDePlanos par)
        {
            switch (par)
            {
                // Each entry is the constant axis of a plane: XY keeps Z (2), XZ keeps Y (1), YZ
                // keeps X (0). The listed order sets which plane becomes A and which B.
                case ParDePlanos.XYeYZ: return new[] { 0, 2 };
                case ParDePlanos.XYeXZ: return new[] { 1, 2 };
                default: return new[] { 0, 1 };
            }
        }

        /// <summary>
        /// Um corte paralelo a XY, XZ ou YZ.
        ///
        /// Quando a direção da espessura está no plano, o corte parte das costas
        /// da peça com a vertical apontando para fora; senão, passa pelo meio da
        /// espessura, nos eixos do próprio plano.
        /// </summary>
        private static CorteDoPonto Alinhado(char letra, int constante, IList<MalhaStl> malhas, EspessuraPeca espessura,
            V3 costas, V3 fora, int eixo)
        {
            var corte = new CorteDoPonto();
            corte.Letra = letra;
            corte.EixoConstante = "xyz"[constante];

            // b and c are the two axes left in the plane, in ascending order: constant 0 gives YZ,
            // 1 gives XZ, 2 gives XY.
            int b = constante == 0 ? 1 : 0;
            int c = constante == 2 ? 1 : 2;
            corte.Plano = NOMES[b] + NOMES[c];

            // The thickness lies in this plane only when its axis is aligned and is not the
            // plane's constant axis.
            corte.ContemEspessura = eixo >= 0 && eixo != constante;
            if (corte.ContemEspessura)
            {
                // d is the other axis of the plane; it becomes the horizontal, and the vertical is
                // the outward direction.
                int d = eixo == b ? c : b;
                corte.EixoX = EIXOS[d];
                corte.EixoY = fora;
                // Gram–Schmidt step: removes any part of the horizontal along the vertical, so the
                // two stay perpendicular even when fora is only nearly on the axis.
                corte.EixoX = (corte.EixoX - corte.EixoY * V3.Escalar(corte.EixoX, corte.EixoY)).Unitario();
                corte.NomeEixoX = NOMES[d];
                // Marks the vertical as negative when outward points against the positive axis.
                corte.NomeEixoY = (V3.Escalar(fora, EIXOS[eixo]) < 0 ? "−" : "") + NOMES[eixo];
                // Starting at the far face puts the probe's surface at y = Valor in the cut.
                // FaixaDesgaste.AcharSonda looks for it at that height.
                corte.Origem = costas;
            }
            else
            {
                corte.EixoX = EIXOS[b];
                corte.EixoY = EIXOS[c];
                corte.NomeEixoX = NOMES[b];
                corte.NomeEixoY = NOMES[c];
                // A plane that does not contain the thickness is placed halfway through the
                // material.
                corte.Origem = espessura.Superficie + espessura.ParaDentro * (espessura.Valor / 2);
            }

            // Read from the origin after it is chosen, so the position is the plane's actual place
            // on its constant axis.
            corte.Posicao = V3.Escalar(corte.Origem, EIXOS[constante]);

            Cortar(corte, malhas, espessura.Valor);
            return corte;
        }

        /// <summary>
        /// Um corte que contém a direção da espessura, num plano fora dos eixos.
        /// </summary>
        private static CorteDoPonto Inclinado(char letra, IList<MalhaStl> malhas, V3 costas, V3 u, V3 fora, double espessura)
        {
            var corte = new CorteDoPonto
            {
                Letra = letra,
                Plano = string.Empty,
                EixoConstante = '\0',
                EixoX = u,
                EixoY = fora,
                NomeEixoX = "u",
                NomeEixoY = "n",
                Origem = costas,
                ContemEspessura = true
            };
            Cortar(corte, malhas, espessura);
            return corte;
        }

        private static void Cortar(CorteDoPonto corte, IList<MalhaStl> malhas, double espessura)
        {
            corte.Corte = CortePeca.Cortar(malhas, corte.Origem, corte.EixoX, corte.EixoY);
            // The band is only searched where the cut shows the thickness as its vertical.
            corte.Faixa = corte.ContemEspessura ? FaixaDesgaste.Procurar(corte.Corte, espessura) : null;
        }

        private static V3 MaisAfastadoDe(V3 n)
        {
            int melhor = 0;
            for (int i = 1; i < 3; i++)
                if (Math.Abs(V3.Escalar(n, EIXOS[i])) < Math.Abs(V3.Escalar(n, EIXOS[melhor])))
                    melhor = i;
            // The axis is projected onto the plane perpendicular to n; the least aligned axis
            // keeps that projection far from zero.
            return (EIXOS[melhor] - n * V3.Escalar(EIXOS[melhor], n)).Unitario();
        }
    }
}
