using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace LANLENOR.Tests.P6
{
    public class ImportacaoTests
    {
        /// <summary>The spreadsheet the gateway/reader screens export is read back by the import: header, key, value, new value.</summary>
        [Fact]
        public void PlanilhaExportadaELidaPelaImportacao()
        {
            string caminho = Path.Combine(Path.GetTempPath(), ExportacaoDispositivo.NomeSugerido("Caldeira/2", 4242, "parametros", DateTime.Now));
            caminho = ExportacaoDispositivo.AjustarExtensao(caminho, 1);
            var cabecalho = new List<string[]>
            {
                new[] { "Device ID", "4242" },
                new[] { "Apelido", "Caldeira 2" },
                new[] { "Firmware", "" },
                new[] { "Exportado em", ExportacaoDispositivo.DataHoraLocal() }
            };
            var titulos = new List<string> { "Cat", "Categoria", "Chave", "Parametro", "Descricao", "Valor", "Novo", "Unidade", "Faixa", "Estado" };
            var linhas = new List<object[]>
            {
                new object[] { 1, "Rede", "intervalo", "Intervalo", "", 60L, "", "s", "10-3600", "" },
                new object[] { 2, "Radio", "apelido", "Apelido", "", "velho", "novo", "", "", "" }
            };
            try
            {
                ExportacaoDispositivo.SalvarExcel(caminho, "Parâmetros: gateway", cabecalho, titulos, linhas);

                ArquivoImportado arquivo = ImportacaoDispositivo.Ler(caminho);

                Assert.False(arquivo.EhJson);
                Assert.Equal(4242, arquivo.DeviceId);
                Assert.Equal("Caldeira 2", arquivo.Apelido);
                Assert.Equal(2, arquivo.Parametros.Count);
                Assert.Equal("intervalo", arquivo.Parametros[0].Chave);
                Assert.Equal("60", arquivo.Parametros[0].TextoValor);
                Assert.Equal("novo", arquivo.Parametros[1].TextoNovo);
            }
            finally
            {
                File.Delete(caminho);
            }
        }
    }
}
