using System;
using System.Collections.Generic;
using System.Linq;

namespace Peca3D
{
    /// <summary>Um ponto do corte, sobre os eixos do plano dele.</summary>
    public struct P2
    {
        public readonly double X;
        public readonly double Y;

        public P2(double x, double y)
        {
            X = x;
            Y = y;
        }
    }

    /// <summary>
    /// Uma curva do corte: uma polilinha aberta ou fechada.
    /// </summary>
    public sealed class Contorno
    {
        public Contorno() { Pontos = new List<P2>(); }

        public bool Fechado { get; internal set; }

        /// <summary>Em ordem. Se for aberta, o primeiro e o último são as pontas.</summary>
        public List<P2> Pontos { get; private set; }
    }

    public struct Trecho
    {
        public readonly double Baixo;
        public readonly double Alto;
        public Trecho(double baixo, double alto) { Baixo = baixo; Alto = alto; }
    }

    /// <summary>
    /// A peça cortada por um plano, em 2D.
    /// </summary>
    public sealed class CortePeca
    {
        /// <summary>Vértice mais perto do plano do que isto conta como do lado positivo.</summary>
        private const double FORA_DO_PLANO = 1e-7;
        /// <summary>A distância abaixo da qual duas pontas de contornos diferentes contam como a mesma.</summary>
        private const double COSTURA = 1e-3;

        private struct Segmento { public ulong ChaveA, ChaveB; public P2 A, B; }

        private CortePeca() { Contornos = new List<Contorno>(); }

        public List<Contorno> Contornos { get; private set; }

        /// <param name="malhas">As malhas a cortar, como uma peça só.</param>
        /// <param name="origem">Um ponto do plano.</param>
        /// <param name="eixoX">Direção da horizontal no desenho.</param>
        /// <param name="eixoY">Direção da vertical no desenho.</param>
        public static CortePeca Cortar(IList<MalhaStl> malhas, V3 origem, V3 eixoX, V3 eixoY)
        {
            var corte = new CortePeca();
            V3 normal = V3.Vetorial(eixoX, eixoY).Unitario();

            foreach (MalhaStl malha in malhas)
                corte.Contornos.AddRange(CortarMalha(malha, origem, eixoX, eixoY, normal));
            return corte;
        }

        private static List<Contorno> CortarMalha(MalhaStl malha, V3 origem, V3 ex, V3 ey, V3 normal)
        {
            float[] v = malha.Vertices;
            int[] tris = malha.Triangulos;
            int vertices = v.Length / 3;

            var lado = new double[vertices];
            double d0 = V3.Escalar(origem, normal);
            for (int i = 0; i < vertices; i++)
            {
                double s = v[i * 3] * normal.X + v[i * 3 + 1] * normal.Y + v[i * 3 + 2] * normal.Z - d0;
                // Vertices on the plane are pushed to the positive side. No crossing then falls
                // exactly on a vertex, and each cut triangle has exactly one lone vertex.
                lado[i] = Math.Abs(s) < FORA_DO_PLANO ? FORA_DO_PLANO : s;
            }

            var porAresta = new List<Segmento>();
            for (int i = 0; i < tris.Length; i += 3)
            {
                int a = tris[i], b = tris[i + 1], c = tris[i + 2];
                bool da = lado[a] > 0, db = lado[b] > 0, dc = lado[c] > 0;
                if (da == db && db == dc)
                    continue;

                // Acha quem está sozinho do lado dele.
                int solo, outroA, outroB;
                // The lone vertex is the one on its own side; both edges that leave it cross the
                // plane.
                if (db == dc) { solo = a; outroA = b; outroB = c; }
                else if (da == dc) { solo = b; outroA = c; outroB = a; }
                else { solo = c; outroA = a; outroB = b; }

                // Each point is keyed by its mesh edge, so the two triangles sharing that edge
                // give the same key and chain together.
                porAresta.Add(new Segmento
                {
                    ChaveA = Chave(solo, outroA),
                    ChaveB = Chave(solo, outroB),
                    A = Projetar(Interpolar(malha, lado, solo, outroA), origem, ex, ey),
                    B = Projetar(Interpolar(malha, lado, solo, outroB), origem, ex, ey)
                });
            }

            return Encadear(porAresta);
        }

        /// <summary>A aresta ordenada, para quem emenda triângulo com triângulo achar o outro pelo mesmo nome.</summary>
        private static ulong Chave(int a, int b)
        {
            // Puts the smaller index in the high 32 bits, so (a,b) and (b,a) produce the same key.
            return a < b ? ((ulong)(uint)a << 32) | (uint)b : ((ulong)(uint)b << 32) | (uint)a;
        }

        private static V3 Interpolar(MalhaStl malha, double[] lado, int a, int b)
        {
            // Always interpolates from the lower index. A shared edge then gives bit-identical
            // points from both triangles.
            if (a > b) { int t = a; a = b; b = t; }
            V3 pa = malha.Vertice(a);
            // Fraction of the way from a to b where the signed distance reaches zero. Distances +1
            // and −3 give k = 0.25.
            double k = lado[a] / (lado[a] - lado[b]);
            return pa + (malha.Vertice(b) - pa) * k;
        }

        private static P2 Projetar(V3 p, V3 origem, V3 ex, V3 ey)
        {
            V3 d = p - origem;
            return new P2(V3.Escalar(d, ex), V3.Escalar(d, ey));
        }

        /// <summary>Emenda os segmentos soltos em polilinhas pela aresta da malha, que dá uma chave a cada ponta.</summary>
        private static List<Contorno> Encadear(List<Segmento> segmentos)
        {
            var porChave = new Dictionary<ulong, List<int>>(segmentos.Count * 2);
            for (int i = 0; i < segmentos.Count; i++)
            {
                Registrar(porChave, segmentos[i].ChaveA, i);
                Registrar(porChave, segmentos[i].ChaveB, i);
            }

            var usado = new bool[segmentos.Count];
            var contornos = new List<Contorno>();
            // A key seen only once is an open end. Chains start there first, so open curves are
            // followed from an end and not split in the middle.
            foreach (KeyValuePair<ulong, List<int>> ponta in porChave)
                if (ponta.Value.Count == 1 && !usado[ponta.Value[0]])
                    contornos.Add(Seguir(segmentos, porChave, usado, ponta.Value[0], ponta.Key));

            // O que sobrou são laços.
            for (int i = 0; i < segmentos.Count; i++)
                if (!usado[i])
                    contornos.Add(Seguir(segmentos, porChave, usado, i, segmentos[i].ChaveA));

            return Costurar(contornos);
        }

        private static void Registrar(Dictionary<ulong, List<int>> porChave, ulong chave, int indice)
        {
            List<int> lista;
            if (!porChave.TryGetValue(chave, out lista))
            {
                lista = new List<int>(2);
                porChave[chave] = lista;
            }
            lista.Add(indice);
        }

        /// <summary>Anda de um segmento para o outro pela ponta que está sobrando.</summary>
        private static Contorno Seguir(List<Segmento> segmentos, Dictionary<ulong, List<int>> porChave,
            bool[] usado, int primeiro, ulong entrada)
        {
            var contorno = new Contorno();
            int indice = primeiro;
            ulong saida = entrada;

            contorno.Pontos.Add(segmentos[indice].ChaveA == saida ? segmentos[indice].A : segmentos[indice].B);

            while (true)
            {
                usado[indice] = true;
                Segmento s = segmentos[indice];
                bool pelaA = s.ChaveA == saida;
                saida = pelaA ? s.ChaveB : s.ChaveA;
                contorno.Pontos.Add(pelaA ? s.B : s.A);

                // Reaching the start key again closes the loop. The last point repeats the first
                // and is dropped.
                if (saida == entrada)
                {
                    contorno.Fechado = true;
                    contorno.Pontos.RemoveAt(contorno.Pontos.Count - 1);
                    return contorno;
                }

                int proximo = -1;
                foreach (int candidato in porChave[saida])
                    if (!usado[candidato])
                    {
                        proximo = candidato;
                        break;
                    }
                if (proximo < 0)
                    return contorno; // laço que os triângulos da malha não fecham
                indice = proximo;
            }
        }

        /// <summary>
        /// Emenda os contornos abertos cujas pontas coincidem; o que volta ao
        /// começo fica fechado.
        /// </summary>
        private static List<Contorno> Costurar(List<Contorno> contornos)
        {
            var fechados = new List<Contorno>();
            var abertos = new List<Contorno>();
            foreach (Contorno c in contornos)
                (c.Fechado ? fechados : abertos).Add(c);

            while (abertos.Count > 0)
            {
                Contorno atual = abertos[abertos.Count - 1];
                abertos.RemoveAt(abertos.Count - 1);

                bool emendou = true;
                // Keeps joining onto the tail until nothing matches, or the curve closes on its
                // own start.
                while (emendou && !Perto(atual.Pontos[0], atual.Pontos[atual.Pontos.Count - 1]))
                {
                    emendou = false;
                    P2 fora = atual.Pontos[atual.Pontos.Count - 1];
                    for (int i = 0; i < abertos.Count; i++)
                    {
                        List<P2> p = abertos[i].Pontos;
                        bool pelaFrente = Perto(fora, p[0]);
                        if (!(pelaFrente || Perto(fora, p[p.Count - 1])))
                            continue;
                        // A match at the far end is reversed, so the shared point always comes
                        // first and is then dropped.
                        if (!pelaFrente)
                            p.Reverse();
                        p.RemoveAt(0); // a ponta que já tinha
                        atual.Pontos.AddRange(p);
                        abertos.RemoveAt(i);
                        emendou = true;
                        break;
                    }
                }

                // O que voltou pro lugar que começou é o contorno inteiro.
                if (atual.Pontos.Count > 2 && Perto(atual.Pontos[0], atual.Pontos[atual.Pontos.Count - 1]))
                {
                    atual.Fechado = true;
                    atual.Pontos.RemoveAt(atual.Pontos.Count - 1);
                }

                // A single leftover point is discarded. Note that all kept contours, open ones
                // too, go into the returned list.
                if (atual.Pontos.Count >= 2)
                    fechados.Add(atual);
            }

            return fechados;
        }

        private static bool Perto(P2 a, P2 b)
        {
            // Per-axis check, a square box of side 2·COSTURA rather than a circle.
            return Math.Abs(a.X - b.X) <= COSTURA && Math.Abs(a.Y - b.Y) <= COSTURA;
        }

        /// <summary>
        /// Por onde há material na vertical em x: a reta vertical cruza cada
        /// contorno, e os cruzamentos de baixo para cima, aos pares, são
        /// entrando e saindo da peça.
        /// </summary>
        public List<Trecho> Trechos(double x)
        {
            var cruzamentos = new List<double>();
            foreach (Contorno contorno in Contornos)
            {
                List<P2> p = contorno.Pontos;
                int n = p.Count;
                int arestas = contorno.Fechado ? n : n - 1;
                for (int i = 0; i < arestas; i++)
                {
                    P2 a = p[i];
                    P2 b = p[i + 1 < n ? i + 1 : 0];
                    // Half-open rule (<= on both ends): a vertex exactly at x is counted once, not
                    // twice, by the two edges that share it.
                    if ((a.X <= x) == (b.X <= x))
                        continue;
                    cruzamentos.Add(a.Y + (b.Y - a.Y) * (x - a.X) / (b.X - a.X));
                }
            }
            cruzamentos.Sort();

            var trechos = new List<Trecho>(cruzamentos.Count / 2);
            // Crossings taken in sorted pairs as entry and exit. Pairs under 1e-6 apart are
            // dropped as grazes.
            for (int i = 0; i + 1 < cruzamentos.Count; i += 2)
                if (cruzamentos[i + 1] - cruzamentos[i] > 1e-6)
                    trechos.Add(new Trecho(cruzamentos[i], cruzamentos[i + 1]));
            return trechos;
        }
    }
}
