using System;
using System.Collections.Generic;
using System.Linq;

namespace Peca3D
{
    /// <summary>
    /// A espessura da peça num ponto: medida por um raio que cruza as malhas
    /// na direção da normal, nos dois sentidos.
    /// </summary>
    public sealed class EspessuraPeca
    {
        /// <summary>Cruzamentos mais perto do que isto contam como um só.</summary>
        private const double TOLERANCIA_REPETIDO = 1e-3;
        /// <summary>Folga para um raio que passa na borda de um triângulo.</summary>
        private const double TOLERANCIA_BORDA = 1e-9;
        private const int CASAS = 4;

        private EspessuraPeca() { }

        public double Valor { get; private set; }

        /// <summary>Onde a reta entra na peça, do lado da sonda.</summary>
        public V3 Superficie { get; private set; }

        /// <summary>Da superfície para dentro do material. Unitário.</summary>
        public V3 ParaDentro { get; private set; }

        public bool Existe { get { return Valor > 0; } }

        /// <summary>
        /// Toma o cruzamento mais perto do centro e o seu par (entrada e saída
        /// do material): a distância entre os dois é a espessura.
        /// </summary>
        public static EspessuraPeca Medir(V3 centro, V3 normal, IList<MalhaStl> malhas)
        {
            var espessura = new EspessuraPeca();
            V3 direcao = normal.Unitario();
            // Unitario returns zero for a null normal, so this catches a zero-length direction.
            if (direcao.Comprimento < 0.5)
                return espessura;

            List<double> cruzamentos = Cruzamentos(centro, direcao, malhas);
            if (cruzamentos.Count < 2)
                return espessura;

            // Nearest by absolute t, so the surface can lie either ahead of the center or behind
            // it.
            int maisPerto = 0;
            for (int i = 1; i < cruzamentos.Count; i++)
                if (Math.Abs(cruzamentos[i]) < Math.Abs(cruzamentos[maisPerto]))
                    maisPerto = i;

            double outro;
            // Crossings alternate entry and exit, so an even index pairs with the next one and an
            // odd with the previous. A final even index with no successor falls back to the one
            // before.
            if (maisPerto % 2 == 0)
                outro = maisPerto + 1 < cruzamentos.Count ? cruzamentos[maisPerto + 1] : cruzamentos[maisPerto - 1];
            else
                outro = cruzamentos[maisPerto - 1];

            double perto = cruzamentos[maisPerto];
            // Rounded to 4 decimals. A result that rounds to zero makes Existe false.
            espessura.Valor = Math.Round(Math.Abs(outro - perto), CASAS);
            espessura.Superficie = centro + direcao * perto;
            // Points from the near crossing toward its pair, so it always heads into the material.
            espessura.ParaDentro = outro > perto ? direcao : direcao * -1.0;
            return espessura;
        }

        /// <summary>Onde a reta origem + direcao*t cruza as malhas: os t, em ordem, sem repetidos.</summary>
        public static List<double> Cruzamentos(V3 origem, V3 direcao, IList<MalhaStl> malhas)
        {
            var todos = new List<double>();
            foreach (MalhaStl malha in malhas)
                Cruzar(origem, direcao, malha, todos);
            todos.Sort();

            var unicos = new List<double>(todos.Count);
            foreach (double t in todos)
                if (unicos.Count == 0 || Math.Abs(t - unicos[unicos.Count - 1]) > TOLERANCIA_REPETIDO)
                    unicos.Add(t);
            return unicos;
        }

        /// <summary>Raio contra cada triângulo da malha (Möller–Trumbore).</summary>
        private static void Cruzar(V3 o, V3 d, MalhaStl malha, List<double> ts)
        {
            float[] v = malha.Vertices;
            int[] tris = malha.Triangulos;
            for (int i = 0; i < tris.Length; i += 3)
            {
                int ia = tris[i] * 3, ib = tris[i + 1] * 3, ic = tris[i + 2] * 3;

                double ax = v[ia], ay = v[ia + 1], az = v[ia + 2];
                double e1x = v[ib] - ax, e1y = v[ib + 1] - ay, e1z = v[ib + 2] - az;
                double e2x = v[ic] - ax, e2y = v[ic + 1] - ay, e2z = v[ic + 2] - az;

                // p = d × e2
                double px = d.Y * e2z - d.Z * e2y;
                double py = d.Z * e2x - d.X * e2z;
                double pz = d.X * e2y - d.Y * e2x;

                double det = e1x * px + e1y * py + e1z * pz;
                // The threshold grows with the edge sizes, so the parallel test does not depend on
                // the CAD unit.
                double escala = (Math.Abs(e1x) + Math.Abs(e1y) + Math.Abs(e1z)) * (Math.Abs(e2x) + Math.Abs(e2y) + Math.Abs(e2z));
                if (Math.Abs(det) <= escala * 1e-12)
                    continue; // raio paralelo ao triângulo, ou triângulo degenerado

                double inverso = 1.0 / det;
                double sx = o.X - ax, sy = o.Y - ay, sz = o.Z - az;

                double u = (sx * px + sy * py + sz * pz) * inverso;
                if (u < -TOLERANCIA_BORDA || u > 1 + TOLERANCIA_BORDA)
                    continue;

                // q = s × e1
                double qx = sy * e1z - sz * e1y;
                double qy = sz * e1x - sx * e1z;
                double qz = sx * e1y - sy * e1x;

                double w = (d.X * qx + d.Y * qy + d.Z * qz) * inverso;
                if (w < -TOLERANCIA_BORDA || u + w > 1 + TOLERANCIA_BORDA)
                    continue;

                // Hits behind the origin (negative t) are kept too; the ray runs both ways.
                ts.Add((e2x * qx + e2y * qy + e2z * qz) * inverso);
            }
        }
    }

    /// <summary>
    /// A face da peça num corte, a partir do ponto da sonda, até onde ela segue
    /// sem degrau.
    /// </summary>
    public sealed class FaixaDesgaste
    {
        /// <summary>Quanto a face pode recuar sem interromper a faixa.</summary>
        private const double RECUO_ACEITO = 0.75;

        /// <summary>Maior variação de altura aceita sem interromper a faixa: relativa à espessura, com um mínimo.</summary>
        private const double DEGRAU_RELATIVO = 0.1;
        private const double DEGRAU_MINIMO = 2.0;

        /// <summary>O quanto a sonda pode estar separada de uma linha sem deixar de ser ela.</summary>
        private const double TOLERANCIA_DA_SONDA = 0.05;

        private FaixaDesgaste() { Face = new List<P2>(); }

        /// <summary>
        /// A face, da esquerda para a direita, passando pela sonda.
        /// </summary>
        public List<P2> Face { get; private set; }

        /// <summary>
        /// Se a face tem ao menos dois pontos.
        /// </summary>
        public bool Existe { get { return Face.Count > 1; } }

        /// <summary>x das pontas da face.</summary>
        public double Esquerda { get { return Face.Count == 0 ? 0 : Face[0].X; } }
        public double Direita { get { return Face.Count == 0 ? 0 : Face[Face.Count - 1].X; } }

        /// <summary>
        /// Acha a linha do corte que passa pela sonda e anda por ela para os dois lados.
        /// </summary>
        public static FaixaDesgaste Procurar(CortePeca corte, double espessura)
        {
            var faixa = new FaixaDesgaste();

            Contorno cortePeca;
            int indice;
            P2 sonda;
            if (!AcharSonda(corte, espessura, out cortePeca, out indice, out sonda))
                return faixa;

            // A step may be 10% of the thickness but never less than 2. Thickness 30 gives 3,
            // thickness 5 gives 2.
            double degrau = Math.Max(DEGRAU_MINIMO, espessura * DEGRAU_RELATIVO);

            P2 origem = cortePeca.Pontos[indice];
            // Works out which index direction moves toward +x. Each walk then follows its own side
            // of the probe.
            bool avancaPorNumero = cortePeca.Pontos[Proximo(cortePeca, indice)].X > origem.X;

            // On a closed contour Proximo wraps around. On an open contour the edge found always
            // has a following point.
            List<P2> frente = Andar(cortePeca, indice, sonda, avancaPorNumero, +1, degrau);
            List<P2> trasParaFrente = Andar(cortePeca, indice, sonda, !avancaPorNumero, -1, degrau);

            // The backward walk comes out right-to-left; reversing it keeps Face ordered by
            // ascending X.
            for (int i = trasParaFrente.Count - 1; i >= 0; i--)
                faixa.Face.Add(trasParaFrente[i]);
            faixa.Face.Add(sonda);
            faixa.Face.AddRange(frente);
            return faixa;
        }

        /// <summary>O índice seguinte, voltando ao começo no fim.</summary>
        private static int Proximo(Contorno c, int i)
        {
            return i + 1 >= c.Pontos.Count ? 0 : i + 1;
        }

        /// <summary>
        /// Acha a aresta que cruza x = 0 mais perto da altura da espessura.
        /// </summary>
        private static bool AcharSonda(CortePeca corte, double espessura, out Contorno contorno, out int indice, out P2 partida)
        {
            contorno = null;
            indice = -1;
            partida = new P2(0, espessura);

            // Only crossings within max(0.05, 1% of the thickness) of the expected height count as
            // the probe.
            double melhor = Math.Max(TOLERANCIA_DA_SONDA, espessura * 0.01);
            foreach (Contorno c in corte.Contornos)
            {
                List<P2> p = c.Pontos;
                int n = p.Count;
                int arestas = c.Fechado ? n : n - 1;
                for (int i = 0; i < arestas; i++)
                {
                    P2 a = p[i];
                    P2 b = p[Proximo(c, i)];
                    if ((a.X <= 0) == (b.X <= 0))
                        continue;
                    // Height where the edge crosses x = 0, by linear interpolation.
                    double y = a.Y - (b.Y - a.Y) * a.X / (b.X - a.X);
                    if (Math.Abs(y - espessura) >= melhor)
                        continue;
                    melhor = Math.Abs(y - espessura);
                    contorno = c;
                    indice = i;
                    partida = new P2(0, y);
                }
            }
            return contorno != null;
        }

        /// <summary>
        /// Caminha pelo contorno a partir de <paramref name="lado"/> (a aresta onde a sonda pousou), num sentido.
        ///
        /// Os pontos que avançam entram na face. Recuos pequenos ficam presos até
        /// a face voltar a avançar; um degrau maior encerra a caminhada.
        /// </summary>
        private static List<P2> Andar(Contorno c, int lado, P2 partida, bool paraFrente, int sentido, double degrau)
        {
            var face = new List<P2>();
            var preso = new List<P2>();

            int n = c.Pontos.Count;
            // Walking forward starts at the edge's far point, walking back at its own start.
            int indice = paraFrente ? lado + 1 : lado;
            P2 antes = partida;
            P2 confiavel = partida;

            // At most n steps, so a closed contour cannot be walked round forever.
            for (int visitados = 0; visitados < n; visitados++)
            {
                if (c.Fechado)
                    indice = ((indice % n) + n) % n;
                else if (indice < 0 || indice >= n)
                    break;

                P2 ponto = c.Pontos[indice];
                double avanco = (ponto.X - antes.X) * sentido;
                double dentro = Math.Abs(ponto.Y - antes.Y);

                // Counts as advancing only when the x gain exceeds 2% of the height change;
                // near-vertical moves are treated as a retreat.
                if (avanco > 0 && avanco > dentro * 0.02)
                {
                    // Trecho que avança: o que estava preso entra na face.
                    face.AddRange(preso);
                    preso.Clear();
                    // Adds only points strictly past the last one, so Face stays monotonic in X
                    // for the binary search in Altura.
                    if (face.Count == 0 || (ponto.X - face[face.Count - 1].X) * sentido > 0)
                        face.Add(ponto);
                    confiavel = ponto;
                }
                else
                {
                    // Recuo: só segue se a altura e o recuo ficam dentro do aceito.
                    if (!(Math.Abs(ponto.Y - confiavel.Y) <= degrau && (confiavel.X - ponto.X) * sentido <= RECUO_ACEITO))
                        break;

                    P2 limite = preso.Count > 0 ? preso[preso.Count - 1] : confiavel;
                    // Held points are clamped to not go back past the previous one, so once
                    // flushed they keep Face monotonic.
                    double quina = sentido > 0 ? Math.Max(ponto.X, limite.X) : Math.Min(ponto.X, limite.X);
                    preso.Add(new P2(quina, ponto.Y));
                }

                antes = ponto;
                indice += paraFrente ? 1 : -1;
            }

            return face;
        }

        /// <summary>
        /// A altura da face em x.
        ///
        /// Null fora da face.
        /// </summary>
        public double? Altura(double x)
        {
            if (!Existe || x < Esquerda || x > Direita)
                return null;

            int lo = 0, hi = Face.Count - 1;
            while (hi - lo > 1)
            {
                int mid = (lo + hi) / 2;
                if (Face[mid].X <= x) lo = mid; else hi = mid;
            }

            P2 a = Face[lo], b = Face[hi];
            // Two points at the same X (a vertical step) give the higher of the two heights.
            return b.X - a.X < 1e-9 ? Math.Max(a.Y, b.Y) : a.Y + (b.Y - a.Y) * (x - a.X) / (b.X - a.X);
        }

        public struct Coluna
        {
            public double X;
            public double Topo;
            public double Limite;
            public double Fundo;
        }

        /// <summary>
        /// A chapa em <paramref name="quantas"/> colunas entre <paramref name="x0"/> e <paramref name="x1"/>: cada uma vai
        /// do fundo do material até o topo da face, com o limite do desgaste entre os dois.
        /// </summary>
        public List<Coluna> Colunas(CortePeca corte, double x0, double x1, int quantas, double desgaste)
        {
            var colunas = new List<Coluna>();
            if (!Existe || quantas < 2)
                return colunas;

            double de = Math.Max(x0, Esquerda);
            double ate = Math.Min(x1, Direita);
            if (ate <= de)
                return colunas;

            for (int i = 0; i < quantas; i++)
            {
                double x = de + (ate - de) * i / (quantas - 1);
                // Samples a hair inside each end, so Altura and the crossings do not land exactly
                // on the band's ends.
                double dentro = Math.Min(Math.Max(x, de + (ate - de) * 1e-6), ate - (ate - de) * 1e-6);

                double? topo = Altura(dentro);
                double fundo;
                if (topo == null || !FundoDoMaterial(corte, dentro, topo.Value, out fundo))
                    continue;

                colunas.Add(new Coluna
                {
                    X = x,
                    Topo = topo.Value,
                    Limite = Math.Max(fundo, topo.Value - Math.Max(0, desgaste)),
                    Fundo = fundo
                });
            }
            return colunas;
        }

        /// <summary>
        /// O fundo do trecho de material cujo topo é o mais perto da face.
        ///
        /// Só vale se esse topo está a menos de uma unidade da face e o fundo
        /// fica abaixo dela.
        /// </summary>
        private static bool FundoDoMaterial(CortePeca corte, double x, double topo, out double fundo)
        {
            fundo = topo;
            double melhor = double.MaxValue;
            foreach (Trecho t in corte.Trechos(x))
            {
                double diferenca = Math.Abs(t.Alto - topo);
                if (diferenca < melhor)
                {
                    melhor = diferenca;
                    fundo = t.Baixo;
                }
            }

            return melhor < 1.0 && fundo < topo;
        }
    }
}
