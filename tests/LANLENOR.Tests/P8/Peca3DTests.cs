/*
 * Tests Peca3D's STL reading and probe analysis on a 100 x 50 x 20 box that the class writes
 * itself, once as ASCII STL (Texto, also used by CorteEspessuraTests) and once as binary STL. Both
 * writers walk the same Faces index list over the Cantos corner table, three indices per triangle.
 * The analysis test reads the ASCII file, places a probe on the top face and checks thickness,
 * chosen plane pair and the two cuts. The binary test checks that a binary file whose header
 * begins with "solid" still yields the 12 triangles.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using Peca3D;
using Xunit;

namespace LANLENOR.Tests.P8
{
    // Peca3D's maths on a plate of 100 x 50 x 20 that the test writes as STL.
    public class Peca3DTests
    {
        /// <summary>
        /// Corners 0 to 3 are the bottom face at z = 0 and 4 to 7 the top face at z = 20, in the
        /// same order, so corner k + 4 sits above corner k.
        /// </summary>
        private static readonly double[][] Cantos =
        {
            new[] { 0.0, 0, 0 }, new[] { 100.0, 0, 0 }, new[] { 100.0, 50, 0 }, new[] { 0.0, 50, 0 },
            new[] { 0.0, 0, 20 }, new[] { 100.0, 0, 20 }, new[] { 100.0, 50, 20 }, new[] { 0.0, 50, 20 }
        };
        /// <summary>
        /// 36 indices, so 12 triangles: two per face of the box.
        /// </summary>
        private static readonly int[] Faces = { 0, 2, 1, 0, 3, 2, 4, 5, 6, 4, 6, 7, 0, 1, 5, 0, 5, 4, 1, 2, 6, 1, 6, 5, 2, 3, 7, 2, 7, 6, 3, 0, 4, 3, 4, 7 };

        /// <summary>
        /// Invariant culture keeps "." as the decimal separator whatever the machine's locale; each
        /// facet's normal is written as 0 0 0.
        /// </summary>
        internal static string Texto()
        {
            var stl = new StringBuilder("solid placa\n");
            for (int i = 0; i < Faces.Length; i += 3)
            {
                stl.Append("facet normal 0 0 0\nouter loop\n");
                for (int k = 0; k < 3; k++)
                    stl.AppendFormat(CultureInfo.InvariantCulture, "vertex {0} {1} {2}\n", Cantos[Faces[i + k]][0], Cantos[Faces[i + k]][1], Cantos[Faces[i + k]][2]);
                stl.Append("endloop\nendfacet\n");
            }
            return stl.Append("endsolid placa\n").ToString();
        }

        // Binary STL whose 80-byte header starts with "solid", as some exporters write it.
        private static byte[] Binario()
        {
            // Layout: 80-byte header, a uint count, then per triangle 12 floats (normal, three
            // vertices) and a ushort, 50 bytes each; for 12 triangles that is 84 + 600 = 684
            // bytes.
            var dados = new MemoryStream();
            var escrita = new BinaryWriter(dados);
            // PadRight(80) makes the header exactly 80 ASCII bytes, its first five being "solid".
            escrita.Write(Encoding.ASCII.GetBytes("solid placa".PadRight(80)));
            escrita.Write((uint)(Faces.Length / 3));
            for (int i = 0; i < Faces.Length; i += 3)
            {
                for (int k = 0; k < 3; k++) escrita.Write(0f);
                for (int k = 0; k < 3; k++)
                    foreach (double c in Cantos[Faces[i + k]]) escrita.Write((float)c);
                escrita.Write((ushort)0);
            }
            return dados.ToArray();
        }

        [Fact]
        public void AnaliseDaSondaMedeAEspessuraECortaAPlacaComAFaixaDeDesgaste()
        {
            string arquivo = Path.Combine(Path.GetTempPath(), "p8-placa-" + Guid.NewGuid().ToString("N") + ".stl");
            File.WriteAllText(arquivo, Texto(), Encoding.ASCII);
            var peca = new Peca();
            peca.Malhas.Add(MalhaStl.Ler(arquivo));
            // The probe sits at (25, 25, 20), on the top face, pointing out along +Z.
            var sonda = new SondaPeca { Id = "S1", Centro = new V3(25, 25, 20), Normal = new V3(0, 0, 1), Raio = 2 };
            peca.Sondas.Add(sonda);

            Assert.Equal(12, peca.Malhas[0].QuantosTriangulos);
            AnaliseDoPonto analise = AnaliseDoPonto.Calcular(peca, sonda, ParDePlanos.Sonda);

            // Thickness is the plate's full 20 mm, measured inward along -Z from the top face.
            Assert.Equal(20, analise.Espessura.Valor, 6);
            Assert.Equal(-1, analise.Espessura.ParaDentro.Z, 6);
            // Sonda was requested, yet the pair reported as used is DoZ.
            Assert.Equal(ParDePlanos.DoZ, analise.ParUsado);
            Assert.True(analise.A.ContemEspessura && analise.B.ContemEspessura);
            // Each cut holds the 20 mm of material under the probe, and the wear band runs along the
            // whole face the probe touches (A across the plate's width, B along its length).
            var trechos = analise.A.Corte.Trechos(0);
            Assert.Single(trechos);
            Assert.Equal(20, trechos[0].Alto - trechos[0].Baixo, 6);
            Assert.Equal(50, analise.A.Faixa.Direita - analise.A.Faixa.Esquerda, 6);
            Assert.Equal(100, analise.B.Faixa.Direita - analise.B.Faixa.Esquerda, 6);
        }

        [Fact]
        public void StlBinarioComCabecalhoSolidELidoPeloTamanho()
        {
            // Read from bytes, not a file; the 684-byte length matches the binary layout for the
            // count in the header.
            MalhaStl malha = MalhaStl.Ler(Binario());
            Assert.Equal(12, malha.QuantosTriangulos);
            // 12 triangles reference only 8 distinct corners, and Vertices holds three coordinates
            // per vertex, so shared corners are stored once.
            Assert.Equal(8, malha.Vertices.Length / 3);
            Assert.Equal(100, malha.Maximo.X, 6);
        }
    }
}
