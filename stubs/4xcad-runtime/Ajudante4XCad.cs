// Stand-in for the 4XCAD helper program (4XCAD.exe, a CAD system that can't be had here). It is not a
// CAD: it connects to the host's named pipe (--pipe NAME), says hello, answers the host's requests
// (ping, peca.pedir with the STL of a plain 100 x 50 x 20 plate and its two probes, fechar-pedido)
// and sends, after hello, the messages of the file named by XCAD_ROTEIRO (one JSON object a line, as a
// CAD user's clicks would: dispositivo.cadastrar, dispositivo.resultados, dispositivo.excluir,
// dispositivos.consultar, arquivo.adicionar). Every message received is appended to the file named by
// XCAD_REGISTRO, when set.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Web.Script.Serialization;

namespace Ajudante4XCad
{
    internal static class Programa
    {
        private static readonly JavaScriptSerializer Json = new JavaScriptSerializer();
        private static StreamWriter mSaida;

        private static int Main(string[] argumentos)
        {
            using (var pipe = new NamedPipeClientStream(".", argumentos[Array.IndexOf(argumentos, "--pipe") + 1], PipeDirection.InOut))
            {
                pipe.Connect(10000);
                var utf8 = new UTF8Encoding(false);
                mSaida = new StreamWriter(pipe, utf8) { AutoFlush = true };
                Enviar(new Dictionary<string, object> { { "tipo", "hello" } });
                string roteiro = Environment.GetEnvironmentVariable("XCAD_ROTEIRO");
                if (!string.IsNullOrEmpty(roteiro) && File.Exists(roteiro))
                {
                    foreach (string linha in File.ReadAllLines(roteiro))
                    {
                        if (linha.Trim().Length > 0) { Enviar(Json.Deserialize<Dictionary<string, object>>(linha)); }
                    }
                }
                var leitor = new StreamReader(pipe, utf8);
                string recebida;
                while ((recebida = leitor.ReadLine()) != null)
                {
                    Registrar(recebida);
                    var mensagem = Json.Deserialize<Dictionary<string, object>>(recebida);
                    switch (Texto(mensagem, "tipo"))
                    {
                        case "fechar-pedido":
                            return 0;
                        case "ping":
                            Enviar(new Dictionary<string, object> { { "tipo", "pong" } });
                            break;
                        case "peca.pedir":
                            Enviar(Peca(Texto(mensagem, "fileId"), Texto(mensagem, "pedido"), Texto(mensagem, "pasta")));
                            break;
                    }
                }
            }
            return 0;
        }

        private static string Texto(Dictionary<string, object> mensagem, string chave)
        {
            object valor;
            return mensagem.TryGetValue(chave, out valor) && valor != null ? Convert.ToString(valor, CultureInfo.InvariantCulture) : "";
        }

        private static void Enviar(Dictionary<string, object> mensagem)
        {
            mSaida.WriteLine(Json.Serialize(mensagem));
        }

        private static void Registrar(string linha)
        {
            string registro = Environment.GetEnvironmentVariable("XCAD_REGISTRO");
            if (!string.IsNullOrEmpty(registro)) { File.AppendAllText(registro, linha + Environment.NewLine); }
        }

        // A peca do documento: sem documento (fileId vazio) nao ha peca.
        private static Dictionary<string, object> Peca(string fileId, string pedido, string pasta)
        {
            var resposta = new Dictionary<string, object> { { "tipo", "peca.pronta" }, { "pedido", pedido } };
            if (fileId.Length == 0)
            {
                resposta["erro"] = "documento-fechado";
                return resposta;
            }
            string arquivo = pedido + "-1.stl";
            File.WriteAllText(Path.Combine(pasta, arquivo), Caixa(100, 50, 20), Encoding.ASCII);
            resposta["erro"] = "";
            resposta["malhas"] = new object[] { new Dictionary<string, object> { { "arquivo", arquivo }, { "modelId", "placa" }, { "nome", "Placa" } } };
            resposta["sondas"] = new object[]
            {
                Sonda("S1", "Sonda 1", 25, 25),
                Sonda("S2", "Sonda 2", 75, 25)
            };
            return resposta;
        }

        // Sonda na face de cima da placa, medindo para baixo.
        private static Dictionary<string, object> Sonda(string id, string nome, double x, double y)
        {
            return new Dictionary<string, object>
            {
                { "id", id }, { "nome", nome }, { "modelId", "placa" }, { "espessura", "20" },
                { "centro", new[] { x, y, 20.0 } }, { "normal", new[] { 0.0, 0.0, 1.0 } },
                { "raio", 2.0 }, { "malhaVinculada", true }
            };
        }

        // STL ASCII de uma caixa de (0,0,0) a (x,y,z), 12 triangulos com a normal para fora.
        private static string Caixa(double x, double y, double z)
        {
            double[][] v =
            {
                new[] { 0.0, 0, 0 }, new[] { x, 0, 0 }, new[] { x, y, 0 }, new[] { 0.0, y, 0 },
                new[] { 0.0, 0, z }, new[] { x, 0, z }, new[] { x, y, z }, new[] { 0.0, y, z }
            };
            int[] faces = { 0, 2, 1, 0, 3, 2, 4, 5, 6, 4, 6, 7, 0, 1, 5, 0, 5, 4, 1, 2, 6, 1, 6, 5, 2, 3, 7, 2, 7, 6, 3, 0, 4, 3, 4, 7 };
            var stl = new StringBuilder("solid placa\n");
            for (int i = 0; i < faces.Length; i += 3)
            {
                stl.Append("facet normal 0 0 0\nouter loop\n");
                for (int k = 0; k < 3; k++)
                {
                    double[] p = v[faces[i + k]];
                    stl.AppendFormat(CultureInfo.InvariantCulture, "vertex {0} {1} {2}\n", p[0], p[1], p[2]);
                }
                stl.Append("endloop\nendfacet\n");
            }
            return stl.Append("endsolid placa\n").ToString();
        }
    }
}
