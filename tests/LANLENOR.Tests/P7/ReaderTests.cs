using System;
using System.Linq;
using System.Windows.Forms;
using LANLENOR.Tests.Infra;
using Newtonsoft.Json.Linq;
using Npgsql;
using Xunit;

namespace LANLENOR.Tests.P7
{
    /// <summary>frmConfiguracaoReader on the reader behind the stand-in gateway, opened as the registration screen opens it.</summary>
    public class ReaderTests : IClassFixture<SessaoTeste>
    {
        private readonly SessaoTeste mSessao;

        public ReaderTests(SessaoTeste sessao) { mSessao = sessao; }

        private static GridParametros Grade(frmConfiguracaoReader tela) => Tela.Campo<GridParametros>(tela, "_gridParametros");

        private static GridRecebendoAgora Recebendo(frmConfiguracaoReader tela) => Tela.Campo<GridRecebendoAgora>(tela, "_gridRecebendo");

        private static bool Livre(frmConfiguracaoReader tela) => !Tela.Campo<bool>(tela, "_ocupado");

        private static void Clicar(frmConfiguracaoReader tela, string botao) => Tela.Campo<ToolStripItem>(tela, botao).PerformClick();

        /// <summary>Opens the reader the way the registration screen's calibration button does, and waits for the first read.</summary>
        private frmConfiguracaoReader Abrir(DispositivoSimulado dispositivo, DispositivoSimulado.Canal canal, short? entrada = null)
        {
            mSessao.Aplicar();
            var tela = new frmConfiguracaoReader(canal, dispositivo.Reader, "Reader " + dispositivo.Reader);
            tela.AbrirNaCalibracao(entrada);
            tela.Show();
            Assert.True(Tela.Esperar(() => Grade(tela).ValorLido("versao_firmware") != null && Livre(tela)));
            return tela;
        }

        [Fact]
        public void LeRapidoEMostraOQueChegaAgora()
        {
            using (var dispositivo = new DispositivoSimulado())
            using (var canal = dispositivo.AbrirCanal())
            using (frmConfiguracaoReader tela = Abrir(dispositivo, canal))
            {
                GridParametros grade = Grade(tela);
                Assert.Equal(3L, (long)grade.ValorLido("intervalo_envio"));
                Assert.Equal(EstadoParametro.Lido, grade.Estado("cal_modelo_1"));
                Assert.Equal("4X 2.3.0", Tela.Campo<TextBox>(tela, "txtFirmware").Text);

                GridRecebendoAgora recebendo = Recebendo(tela);
                Assert.True(Tela.Esperar(() => recebendo.EstaChegando(10)));
                CampoCatalogo apelido = recebendo.Linhas.Select(l => (CampoCatalogo)l.Tag).Single(c => c.Chave == "apelido");
                Assert.Equal("Reader " + dispositivo.Reader, (string)recebendo.ValorRecebido(apelido));
                Assert.False(recebendo.EstaChegando(11));
                Assert.Equal("-71", Tela.Campo<TextBox>(tela, "txtRssi").Text);
            }
        }

        /// <summary>The reader's values as another conversation on the cable reads them (the screen keeps running).</summary>
        private static JToken NoReader(DispositivoSimulado dispositivo, DispositivoSimulado.Canal canal, string chave, bool reiniciar = false)
        {
            using (var conversa = new ConversaGateway(canal))
            {
                var tarefa = System.Threading.Tasks.Task.Run(async () =>
                {
                    if (reiniciar) { await conversa.ReiniciarRemotoAsync(dispositivo.Reader); await System.Threading.Tasks.Task.Delay(2500); }
                    return (await conversa.LerRemotoAsync(dispositivo.Reader, chave)).Valor;
                });
                Assert.True(Tela.Esperar(() => tarefa.IsCompleted));
                return tarefa.Result;
            }
        }

        [Fact]
        public void ModoLentoLeUmAUmEAsEdicoesSoSeDescartamComConfirmacao()
        {
            using (var dispositivo = new DispositivoSimulado())
            using (var canal = dispositivo.AbrirCanal())
            using (frmConfiguracaoReader tela = Abrir(dispositivo, canal))
            {
                GridParametros grade = Grade(tela);
                ToolStripComboBox modo = Tela.Campo<ToolStripComboBox>(tela, "tscModoLeitura");
                Assert.Equal((int)ModoLeituraReader.Rapido, modo.SelectedIndex);
                grade.LinhaDe("intervalo_envio").Cells["colNovo"].Value = "9";

                Tela.Responder(DialogResult.No);
                modo.ComboBox.SelectedIndex = (int)ModoLeituraReader.Lento;
                Assert.Equal((int)ModoLeituraReader.Rapido, modo.SelectedIndex);
                Assert.Equal(EstadoParametro.Alterado, grade.Estado("intervalo_envio"));

                Tela.Responder(DialogResult.Yes);
                modo.ComboBox.SelectedIndex = (int)ModoLeituraReader.Lento;
                ToolStripItem tempo = Tela.Campo<ToolStripItem>(tela, "tslTempoLeitura");
                Assert.True(Tela.Esperar(() => tempo.Text.StartsWith("ConfigDispositivo_Modo_Lido_Lento") && Livre(tela), 60000));
                Assert.Equal(EstadoParametro.Lido, grade.Estado("intervalo_envio"));
            }
        }

        [Fact]
        public void EnviaEmLoteOQueCabeUmAUmORestoEGrava()
        {
            using (var dispositivo = new DispositivoSimulado())
            using (var canal = dispositivo.AbrirCanal())
            {
                using (frmConfiguracaoReader tela = Abrir(dispositivo, canal))
                {
                    GridParametros grade = Grade(tela);
                    grade.LinhaDe("intervalo_envio").Cells["colNovo"].Value = "7";
                    grade.LinhaDe("tx_potencia").Cells["colNovo"].Value = "5";
                    Clicar(tela, "tsbSalvarEnviar");
                    Assert.True(Tela.Esperar(() => grade.Estado("intervalo_envio") == EstadoParametro.Gravado
                        && grade.Estado("tx_potencia") == EstadoParametro.Gravado && Livre(tela)));
                    Assert.StartsWith("ConfigDispositivo_Modo_Enviado_Rapido", Tela.Campo<ToolStripItem>(tela, "tslTempoLeitura").Text);
                }
                Assert.Equal(5L, (long)NoReader(dispositivo, canal, "tx_potencia", reiniciar: true));
                Assert.Equal(7L, (long)NoReader(dispositivo, canal, "intervalo_envio"));
            }
        }

        [Fact]
        public void ReiniciaEsperaOPacoteDeVoltaERele()
        {
            using (var dispositivo = new DispositivoSimulado())
            using (var canal = dispositivo.AbrirCanal())
            using (frmConfiguracaoReader tela = Abrir(dispositivo, canal))
            {
                GridParametros grade = Grade(tela);
                grade.LinhaDe("intervalo_envio").Cells["colNovo"].Value = "8";
                Clicar(tela, "tsbSendUpload");
                Assert.True(Tela.Esperar(() => grade.Estado("intervalo_envio") == EstadoParametro.Confirmado && Livre(tela)));

                Tela.Responder(DialogResult.Yes);
                Clicar(tela, "tsbReiniciar");
                Label aviso = Tela.Campo<Label>(tela, "lblAviso");
                Assert.True(Tela.Esperar(() => aviso.Text.StartsWith("ConfigDispositivo_ReinicioReader_Concluido") && Livre(tela), 30000));
                Assert.Contains("ConfigDispositivo_ReinicioReader_LerDeNovo", aviso.Text);
                Clicar(tela, "tsbAtualizar");
                Assert.True(Tela.Esperar(() => (long)grade.ValorLido("intervalo_envio") == 3 && Livre(tela)));
            }
        }

        [Fact]
        public void ExportaParametrosERecebendoEImportaOsParametros()
        {
            string pasta = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "lanlenor-p7-" + Guid.NewGuid().ToString("N"));
            System.IO.Directory.CreateDirectory(pasta);
            using (var dispositivo = new DispositivoSimulado())
            using (var canal = dispositivo.AbrirCanal())
            using (frmConfiguracaoReader tela = Abrir(dispositivo, canal))
            {
                string parametros = System.IO.Path.Combine(pasta, "parametros.xlsx"), recebendo = System.IO.Path.Combine(pasta, "recebendo.json");
                Assert.True(Tela.Esperar(() => Recebendo(tela).EstaChegando(10)));
                Tela.Responder(recebendo);
                Clicar(tela, "tsbExportarRecebendo");
                JObject json = JObject.Parse(System.IO.File.ReadAllText(recebendo));
                Assert.Contains(json["grupos"], g => (int)g["id"] == 10 && (bool)g["chegando"]
                    && g["campos"].Any(c => (string)c["chave"] == "c1_sinal_mv" && (long)c["valor"] == 812));

                Tela.Responder(parametros);
                Clicar(tela, "tsbExportarParametros");
                GridParametros grade = Grade(tela);
                grade.LinhaDe("intervalo_envio").Cells["colNovo"].Value = "9";
                Clicar(tela, "tsbSendUpload");
                Assert.True(Tela.Esperar(() => (long)grade.ValorLido("intervalo_envio") == 9 && Livre(tela)));

                Tela.Responder(parametros, DialogResult.OK);
                Clicar(tela, "tsbImportarDeReader");
                Assert.Equal(EstadoParametro.Alterado, grade.Estado("intervalo_envio"));
                Assert.Equal("3", Convert.ToString(grade.LinhaDe("intervalo_envio").Cells["colNovo"].Value));
            }
            System.IO.Directory.Delete(pasta, true);
        }
    }
}
