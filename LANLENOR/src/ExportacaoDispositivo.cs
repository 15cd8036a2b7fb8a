using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using OfficeOpenXml;

namespace LANLENOR
{
    /// <summary>
    /// Grava o que as telas de configuração exportam: JSON ou Excel (.xlsx, EPPlus). A planilha tem o
    /// cabeçalho do dispositivo (rótulo na coluna A, valor na B: device id na linha 1, apelido na 2),
    /// uma linha em branco, os títulos e as linhas; é o que ImportacaoDispositivo lê de volta.
    /// </summary>
    public static class ExportacaoDispositivo
    {
        /// <summary>apelido_deviceid_tipo_aaaammdd_hhmmss, sem os caracteres que o nome de arquivo não aceita.</summary>
        public static string NomeSugerido(string apelido, long deviceId, string tipo, DateTime quando)
        {
            string nome = (string.IsNullOrWhiteSpace(apelido) ? string.Empty : apelido.Trim() + "_")
                + deviceId.ToString(CultureInfo.InvariantCulture) + "_" + tipo + "_"
                + quando.ToString("yyyyMMdd_HHmmss", CultureInfo.InvariantCulture);
            foreach (char c in Path.GetInvalidFileNameChars())
                nome = nome.Replace(c, '_');
            return nome;
        }

        /// <summary>Filtro 2 é JSON; o resto, Excel.</summary>
        public static string AjustarExtensao(string caminho, int indiceFiltro)
        {
            return Path.ChangeExtension(caminho, indiceFiltro == 2 ? ".json" : ".xlsx");
        }

        public static bool EhJson(string caminho)
        {
            return string.Equals(Path.GetExtension(caminho), ".json", StringComparison.OrdinalIgnoreCase);
        }

        public static void SalvarJson(string caminho, JObject json)
        {
            File.WriteAllText(caminho, json.ToString(Formatting.Indented), new UTF8Encoding(false));
        }

        public static string DataHoraLocal()
        {
            return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }

        /// <summary>ISO 8601 com o fuso (Z para UTC).</summary>
        public static string DataHoraJson(DateTime quando)
        {
            return quando.ToString("yyyy-MM-ddTHH:mm:ssK", CultureInfo.InvariantCulture);
        }

        public static void SalvarExcel(string caminho, string nomeAba, List<string[]> cabecalho,
            List<string> titulos, List<object[]> linhas)
        {
            using (ExcelPackage pacote = new ExcelPackage())
            {
                ExcelWorksheet aba = pacote.Workbook.Worksheets.Add(NomeDeAba(nomeAba));
                int r = 1;
                foreach (string[] par in cabecalho)
                {
                    for (int c = 0; c < par.Length; c++)
                        aba.Cells[r, c + 1].Value = par[c];
                    r++;
                }
                // The blank row is how the import finds the titles.
                r++;
                for (int c = 0; c < titulos.Count; c++)
                    aba.Cells[r, c + 1].Value = titulos[c];
                aba.Row(r).Style.Font.Bold = true;
                foreach (object[] linha in linhas)
                {
                    r++;
                    for (int c = 0; c < linha.Length; c++)
                        aba.Cells[r, c + 1].Value = linha[c];
                }
                pacote.SaveAs(new FileInfo(caminho));
            }
        }

        /// <summary>O Excel não aceita : \ / ? * [ ] nem mais de 31 letras no nome da aba.</summary>
        private static string NomeDeAba(string nome)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in nome ?? string.Empty)
                if (":\\/?*[]".IndexOf(c) < 0) sb.Append(c);
            string limpo = sb.ToString().Trim();
            if (limpo.Length > 31) limpo = limpo.Substring(0, 31);
            return limpo.Length == 0 ? "1" : limpo;
        }
    }
}
