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

        private static object Banco(string sql, params object[] valores)
        {
            using (var bd = new NpgsqlConnection(SessaoTeste.ConexaoPrincipal))
            {
                bd.Open();
                var comando = new NpgsqlCommand(sql, bd);
                for (int i = 0; i < valores.Length; i++) comando.Parameters.AddWithValue("p" + i, valores[i]);
                return comando.ExecuteScalar();
            }
        }

        /// <summary>The reader's chip for the company, with probe <paramref name="sonda"/> on input 1 (none when null).</summary>
        private int Cadastrar(DispositivoSimulado dispositivo, string sonda)
        {
            string chip = dispositivo.Reader.ToString();
            Banco("INSERT INTO dispositivo (id_dispositivo, di_fk_id_company) VALUES (@p0, @p1)", chip, mSessao.IdEmpresa);
            return sonda == null ? 0 : Convert.ToInt32(Banco(@"INSERT INTO registro_dispositivo (rd_id_dispositivo, rd_numero_entrada, rd_nome_sonda,
                    rd_espessura_maxima_mm, rd_desgaste_maximo_mm, rd_id_empresa) VALUES (@p0, 1, @p1, 25.4, 5, @p2) RETURNING rd_id_registro_dispositivo",
                chip, sonda, mSessao.IdEmpresa));
        }

        /// <summary>In the probe-model picker: searches the model by name and takes it with Enter, as a user would.</summary>
        private static bool EscolherModelo(Form janela, string nome)
        {
            TextBox busca = Tela.Campo<TextBox>(janela, "txt_buscar");
            DataGridView lista = Tela.Campo<DataGridView>(janela, "dgvDatos");
            if (busca.Text != nome) { busca.Text = nome; return false; }
            if (lista.RowCount != 1) return false;
            lista.CurrentCell = lista.Rows[0].Cells[0];
            Tela.Chamar(janela, "AoTeclarNaLista", lista, new KeyEventArgs(Keys.Return));
            return true;
        }

        [Fact]
        public void CalibraAEntradaComOModeloEscolhidoEConfirmaAInstalacao()
        {
            using (var dispositivo = new DispositivoSimulado())
            using (var canal = dispositivo.AbrirCanal())
            {
                string modeloNome = "Modelo " + Guid.NewGuid().ToString("N").Substring(0, 8);
                object tipo = Banco("SELECT id_tipo_sonda FROM tipo_sonda WHERE ts_codigo_firmware = 3")
                    ?? Banco("INSERT INTO tipo_sonda (ts_nome, ts_codigo_firmware) VALUES ('Ultrassom', 3) RETURNING id_tipo_sonda");
                int modelo = Convert.ToInt32(Banco("INSERT INTO modelo_sonda (ms_nome, ms_fk_id_tipo_sonda) VALUES (@p0, @p1) RETURNING id_modelo_sonda", modeloNome, tipo));
                Banco("INSERT INTO modelo_sonda_valor (msv_fk_id_modelo_sonda, msv_chave, msv_valor) VALUES (@p0, 'cal_ganho', 1.234), (@p0, 'cal_offset', 0.5)", modelo);
                mSessao.Aplicar();
                int registro = Cadastrar(dispositivo, "Sonda parede");
                int calibracao;
                using (frmConfiguracaoReader tela = Abrir(dispositivo, canal, 1))
                {
                    GridParametros grade = Grade(tela);
                    DataGridView dgv = Tela.Campo<DataGridView>(tela, "dgvParametros");
                    DataGridViewRow linhaModelo = grade.LinhaDe("cal_modelo_1");
                    Tela.Responder((Func<Form, bool>)(janela => EscolherModelo(janela, modeloNome)));
                    Tela.Chamar(tela, "AoDuploCliqueModelo4X", dgv, new DataGridViewCellEventArgs(dgv.Columns["colNovo"].Index, linhaModelo.Index));
                    Assert.Equal(EstadoParametro.Alterado, grade.Estado("cal_modelo_1"));
                    Assert.Equal(EstadoParametro.Alterado, grade.Estado("cal_espessura_1"));

                    grade.LinhaDe("cal_calibrar_1").Cells["colNovo"].Value = true;
                    Clicar(tela, "tsbSendUpload");
                    Assert.True(Tela.Esperar(() => grade.Estado("cal_numero_1") == EstadoParametro.Confirmado && Livre(tela), 60000));
                    calibracao = Convert.ToInt32(grade.ValorLido("cal_numero_1"));

                    grade.LinhaDe("cal_confirmar_1").Cells["colNovo"].Value = true;
                    Clicar(tela, "tsbSendUpload");
                    Assert.True(Tela.Esperar(() => (string)Banco("SELECT ca_situacao FROM calibracao WHERE id_calibracao = @p0", calibracao) == "instalada", 60000));
                }
                Assert.Equal(registro, Convert.ToInt32(Banco("SELECT ca_fk_id_registro_dispositivo FROM calibracao WHERE id_calibracao = @p0 AND ca_fk_id_modelo_sonda = @p1 AND ca_resultado = 1", calibracao, modelo)));
                Assert.Equal(1.234m, Convert.ToDecimal(Banco("SELECT cv_valor FROM calibracao_valor WHERE cv_fk_id_calibracao = @p0 AND cv_chave = 'cal_ganho'", calibracao)));
                Assert.Equal(25.4m, Convert.ToDecimal(Banco("SELECT cv_valor FROM calibracao_valor WHERE cv_fk_id_calibracao = @p0 AND cv_chave = 'cal_espessura'", calibracao)));
                Assert.Equal((long)calibracao, (long)NoReader(dispositivo, canal, "cal_numero_1"));
            }
        }

        [Fact]
        public void ApelidoDaEntradaSoSeGravaParaUmAparelhoDaEmpresa()
        {
            using (var dispositivo = new DispositivoSimulado())
            using (var canal = dispositivo.AbrirCanal())
            using (frmConfiguracaoReader tela = Abrir(dispositivo, canal, 1))
            {
                Func<string, Func<Form, bool>> digitar = apelido => janela =>
                {
                    janela.Controls.OfType<TextBox>().Single().Text = apelido;
                    janela.AcceptButton.PerformClick();
                    return true;
                };
                Action clicarNaEntrada = () =>
                {
                    Control faixa = Tela.Campo<Control>(tela, "mFaixaEntradas4X");
                    faixa.Refresh();
                    var area = Tela.Campo<System.Collections.Generic.List<Tuple<System.Drawing.Rectangle, short>>>(tela, "mAreasEntradas4X").Single(a => a.Item2 == 1).Item1;
                    Tela.Chamar(tela, "AoClicarFaixaEntradas4X", faixa, new MouseEventArgs(MouseButtons.Left, 1, area.X + 2, area.Y + 2, 0));
                };
                string chip = dispositivo.Reader.ToString();

                Tela.Responder(digitar("Parede norte"), DialogResult.OK);
                clicarNaEntrada();
                Assert.Null(Banco("SELECT de_apelido FROM dispositivo_entrada WHERE de_fk_id_dispositivo = @p0", chip));

                Cadastrar(dispositivo, null);
                Tela.Responder(digitar("Parede norte"));
                clicarNaEntrada();
                Assert.Equal("Parede norte", Banco("SELECT de_apelido FROM dispositivo_entrada WHERE de_fk_id_dispositivo = @p0 AND de_numero_entrada = 1 AND de_fk_id_company = @p1", chip, mSessao.IdEmpresa));
            }
        }
    }
}
