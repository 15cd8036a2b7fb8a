/*
 * Reads an STL as raw bytes, picks the binary or the ASCII parser, and turns the file into an
 * indexed mesh with a bounding box. Both parsers pass the nine coordinates of each triangle to
 * Montador.Juntar. Montador merges corners whose coordinates are equal and drops triangles that
 * have non-finite values or repeated corners. Terminar then builds the arrays and the bounds once
 * all triangles are in. The bytes-to-mesh path is Ler, then EhBinario, then LerBinario or
 * LerTexto, then Juntar for each triangle, then Terminar.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace Peca3D
{
    /// <summary>Malha indexada lida de um .stl.</summary>
    public sealed class MalhaStl
    {
        /// <summary>
        /// Vertex i sits at positions 3i, 3i+1 and 3i+2 of this flat array, which is the layout
        /// Vertice reads.
        /// </summary>
        public float[] Vertices { get; private set; }   // x,y,z por vertice
        public int[] Triangulos { get; private set; }   // trincas de tres indices
        public string ModelId { get; set; }
        public string Nome { get; set; }
        public V3 Minimo { get; private set; }
        public V3 Maximo { get; private set; }

        /// <summary>
        /// The count comes from the index array, so triangles dropped by Montador are not counted.
        /// </summary>
        public int QuantosTriangulos { get { return Triangulos.Length / 3; } }

        private MalhaStl() { }

        public static MalhaStl Ler(string caminho)
        {
            return Ler(File.ReadAllBytes(caminho));
        }

        public static MalhaStl Ler(byte[] dados)
        {
            // STL das duas familias: binario primeiro, ASCII como alternativa.
            if (EhBinario(dados)) return LerBinario(dados);
            return LerTexto(dados);
        }

        // Cabecalho de 80 bytes e 50 bytes por triangulo.
        private const int CABECALHO = 80;
        private const int BYTES_POR_TRIANGULO = 50;

        // Teto de triangulos lidos: cabecalho corrompido nao pode pedir mais.
        public const int MaximoDeTriangulos = 20000000;

        private static bool EhBinario(byte[] dados)
        {
            if (dados.Length < 84) return false;
            // The count stored at offset 80 is read as an unsigned 32-bit value and widened to
            // long so the size product cannot overflow. For example, a count of 2 gives 84 + 100 =
            // 184 bytes.
            long declarados = BitConverter.ToUInt32(dados, 80);
            long peloTamanho = 84 + declarados * 50L;
            // An exact size match means binary, even when the header happens to start with
            // "solid".
            if (peloTamanho == dados.Length) return true;
            // so e texto se comeca com 'solid' e tem facet no trecho lido
            string inicio = Encoding.ASCII.GetString(dados, 0, Math.Min(dados.Length, 512));
            // Without a size match the data is still treated as binary unless the first 512 bytes,
            // after leading whitespace, start with "solid" and also contain "facet".
            return !inicio.TrimStart().StartsWith("solid", StringComparison.OrdinalIgnoreCase)
                || inicio.IndexOf("facet", StringComparison.OrdinalIgnoreCase) < 0;
        }

        private static MalhaStl LerBinario(byte[] dados)
        {
            long declarado = BitConverter.ToUInt32(dados, 80);
            // The loop count is the smallest of the declared count, the records that fit and the
            // cap. For example, 200 bytes with 10 declared gives (200-84)/50 = 2 triangles.
            long cabe = (dados.Length - 84) / 50;
            int n = (int)Math.Min(Math.Min(declarado, cabe), MaximoDeTriangulos);
            var montador = new Montador(n);
            int posicao = 84;
            var tri = new float[9];
            for (int i = 0; i < n; i++)
            {
                // A record holds a 12-byte normal, then nine floats in 36 bytes, then 2 trailing
                // bytes that the 50-byte step skips over. BlockCopy copies the raw bytes in
                // machine byte order.
                Buffer.BlockCopy(dados, posicao + 12, tri, 0, 36); // pula a normal
                montador.Juntar(tri);
                posicao += BYTES_POR_TRIANGULO;
            }
            return montador.Terminar();
        }

        private static MalhaStl LerTexto(byte[] dados)
        {
            var montador = new Montador(1024);
            var tri = new float[9];
            int preenchido = 0;
            using (var leitor = new StreamReader(new MemoryStream(dados), Encoding.ASCII))
            {
                string linha;
                while ((linha = leitor.ReadLine()) != null)
                {
                    linha = linha.Trim();
                    // Only "vertex" lines are used, and every three in a row make one triangle.
                    // Facet, loop and endsolid lines are ignored.
                    if (!linha.StartsWith("vertex", StringComparison.OrdinalIgnoreCase)) continue;
                    var partes = linha.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                    if (partes.Length < 4) continue;
                    for (int k = 0; k < 3; k++)
                    {
                        float valor;
                        // If parsing fails, valor stays 0, so an unreadable coordinate becomes 0
                        // and the triangle is kept.
                        float.TryParse(partes[k + 1], NumberStyles.Float, CultureInfo.InvariantCulture, out valor);
                        tri[preenchido * 3 + k] = valor;
                    }
                    preenchido++;
                    // One or two vertex lines left over at the end of the file never reach Juntar.
                    if (preenchido == 3)
                    {
                        preenchido = 0;
                        montador.Juntar(tri);
                    }
                }
            }
            return montador.Terminar();
        }

        // Identidade de vertice: coordenadas iguais bit a bit.
        private struct Chave : IEquatable<Chave>
        {
            private readonly float mX, mY, mZ;
            public Chave(float x, float y, float z) { mX = x; mY = y; mZ = z; }
            /// <summary>
            /// Equality uses float ==, so a NaN key never matches anything; Juntar rejects NaN
            /// before keys are built.
            /// </summary>
            public bool Equals(Chave outra) { return mX == outra.mX && mY == outra.mY && mZ == outra.mZ; }
            public override bool Equals(object obj) { return obj is Chave && Equals((Chave)obj); }
            public override int GetHashCode() { return (mX.GetHashCode() * 397 ^ mY.GetHashCode()) * 397 ^ mZ.GetHashCode(); }
        }

        private sealed class Montador
        {
            private readonly Dictionary<Chave, int> mIndices;
            private readonly List<float> mVertices;
            private readonly List<int> mTriangulos;

            public Montador(int triangulos)
            {
                // The capacities are estimates from the triangle count and have a small floor, so
                // a count of 0 still works.
                mIndices = new Dictionary<Chave, int>(Math.Max(16, triangulos / 2 + 16));
                mVertices = new List<float>(Math.Max(48, triangulos * 3 / 2 + 48));
                mTriangulos = new List<int>(Math.Max(48, triangulos * 3));
            }

            public void Juntar(float[] p)
            {
                for (int i = 0; i < 9; i++)
                    if (float.IsNaN(p[i]) || float.IsInfinity(p[i])) return;
                int a = Indice(p[0], p[1], p[2]);
                int b = Indice(p[3], p[4], p[5]);
                int c = Indice(p[6], p[7], p[8]);
                // A triangle whose corners repeat, such as two identical points, is dropped here.
                // Its corners stay in the vertex list, because Indice has already registered them.
                if (a == b || b == c || a == c) return; // casca degenerada
                mTriangulos.Add(a);
                mTriangulos.Add(b);
                mTriangulos.Add(c);
            }

            private int Indice(float x, float y, float z)
            {
                // chave normalizada: 0f e -0f batem
                Chave chave = new Chave(x == 0f ? 0f : x, y == 0f ? 0f : y, z == 0f ? 0f : z);
                int indice;
                if (!mIndices.TryGetValue(chave, out indice))
                {
                    // The new index equals the current count, so indices are dense and follow
                    // first-seen order. This matches each vertex's position divided by 3 in
                    // mVertices.
                    indice = mIndices.Count;
                    mIndices[chave] = indice;
                    mVertices.Add(x);
                    mVertices.Add(y);
                    mVertices.Add(z);
                }
                return indice;
            }

            public MalhaStl Terminar()
            {
                var malha = new MalhaStl();
                malha.Vertices = mVertices.ToArray();
                malha.Triangulos = mTriangulos.ToArray();
                // The bounds are gathered in double, starting from the extremes, so the first
                // vertex replaces them.
                double minX = double.MaxValue, minY = double.MaxValue, minZ = double.MaxValue;
                double maxX = double.MinValue, maxY = double.MinValue, maxZ = double.MinValue;
                var v = malha.Vertices;
                for (int i = 0; i < v.Length; i += 3)
                {
                    minX = Math.Min(minX, v[i]);     maxX = Math.Max(maxX, v[i]);
                    minY = Math.Min(minY, v[i + 1]); maxY = Math.Max(maxY, v[i + 1]);
                    minZ = Math.Min(minZ, v[i + 2]); maxZ = Math.Max(maxZ, v[i + 2]);
                }
                // A mesh with no vertices gets zero bounds instead of the MaxValue and MinValue
                // sentinels.
                if (v.Length == 0) { minX = minY = minZ = maxX = maxY = maxZ = 0; }
                malha.Minimo = new V3(minX, minY, minZ);
                malha.Maximo = new V3(maxX, maxY, maxZ);
                return malha;
            }
        }

        public V3 Vertice(int indice)
        {
            // Index 2 reads elements 6, 7 and 8. An index outside the mesh throws from the array
            // access.
            int b = indice * 3;
            return new V3(Vertices[b], Vertices[b + 1], Vertices[b + 2]);
        }
    }
}
