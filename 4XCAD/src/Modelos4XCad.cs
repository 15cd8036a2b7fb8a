using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace _4XCAD
{
    // A sonda que o 4XCAD manda cadastrar, mostrar ou excluir (dispositivo.*).
    public sealed class DispositivoSonda4XCad
    {
        public string FileId { get; set; }
        public string ModelId { get; set; }
        public string SondaId { get; set; }
        public string Nome { get; set; }
        public int TotalSondas { get; set; }
        public string DistanciaPlano { get; set; }
        // Janela do CAD (HWND); 0 quando nao veio.
        public long JanelaCad { get; set; }
    }

    // Uma linha da resposta "dispositivos.situacao": textos como sairam do banco (null = sem valor).
    public sealed class SituacaoDispositivo4XCad
    {
        public string SondaId { get; set; }
        public string NomeSonda { get; set; }
        public string IdDispositivo { get; set; }
        public string NumeroSerie { get; set; }
        public string EspessuraMaximaMm { get; set; }
        public string EspessuraMinimaMm { get; set; }
        public string DesgasteMaximoMm { get; set; }
        public string DesgasteMaximoPercentual { get; set; }
        public string UltimoDado { get; set; }
        public string UltimoDadoUtc { get; set; }
        public string Status { get; set; }
        public string VidaBateria { get; set; }
        public string NumeroEntrada { get; set; }
        public string ApelidoEntrada { get; set; }
    }

    // Uma malha da peca: o STL que o 4XCAD gravou na pasta do pedido.
    public sealed class MalhaXCad
    {
        public string Arquivo { get; set; }
        public string ModelId { get; set; }
        public string Nome { get; set; }
    }

    // Uma sonda da peca, nas unidades do CAD.
    public sealed class SondaXCad
    {
        public string Id { get; set; }
        public string Nome { get; set; }
        public string ModelId { get; set; }
        public string Espessura { get; set; }
        public double[] Centro { get; set; }
        // Null quando o CAD nao conhece a normal.
        public double[] Normal { get; set; }
        public double Raio { get; set; }
        public bool MalhaVinculada { get; set; }
    }

    // A resposta "peca.pronta" a um "peca.pedir".
    public sealed class PecaXCad
    {
        public string Pedido { get; set; }
        // "" quando deu certo; senao o codigo ("documento-fechado", "sem-malha", ...).
        public string Erro { get; set; }
        public List<MalhaXCad> Malhas { get; set; }
        public List<SondaXCad> Sondas { get; set; }

        public static PecaXCad Ler(JObject mensagem)
        {
            var peca = new PecaXCad
            {
                Pedido = (string)mensagem["pedido"] ?? "",
                Erro = (string)mensagem["erro"] ?? "",
                Malhas = new List<MalhaXCad>(),
                Sondas = new List<SondaXCad>()
            };
            foreach (JObject m in (mensagem["malhas"] as JArray ?? new JArray()).OfType<JObject>())
            {
                peca.Malhas.Add(new MalhaXCad
                {
                    Arquivo = (string)m["arquivo"] ?? "",
                    ModelId = (string)m["modelId"] ?? "",
                    Nome = (string)m["nome"] ?? ""
                });
            }
            foreach (JObject s in (mensagem["sondas"] as JArray ?? new JArray()).OfType<JObject>())
            {
                peca.Sondas.Add(new SondaXCad
                {
                    Id = (string)s["id"] ?? "",
                    Nome = (string)s["nome"] ?? "",
                    ModelId = (string)s["modelId"] ?? "",
                    Espessura = (string)s["espessura"] ?? "",
                    Centro = Vetor(s["centro"]) ?? new double[3],
                    Normal = Vetor(s["normal"]),
                    Raio = (double?)s["raio"] ?? 0,
                    MalhaVinculada = (bool?)s["malhaVinculada"] ?? false
                });
            }
            return peca;
        }

        // Tres numeros, ou null (o vetor chega inteiro ou nao chega).
        private static double[] Vetor(JToken valor)
        {
            var lista = valor as JArray;
            return lista != null && lista.Count == 3 ? lista.Select(v => (double)v).ToArray() : null;
        }
    }

    public sealed class PecaXCadEventArgs : System.EventArgs
    {
        public PecaXCadEventArgs(PecaXCad peca)
        {
            Peca = peca;
        }

        public PecaXCad Peca { get; private set; }
    }
}
