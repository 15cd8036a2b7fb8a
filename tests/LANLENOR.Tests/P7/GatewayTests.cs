using System;
using System.IO;
using System.Windows.Forms;
using LANLENOR.Tests.Infra;
using Newtonsoft.Json.Linq;
using Npgsql;
using Xunit;

namespace LANLENOR.Tests.P7
{
    /// <summary>frmConfiguracaoGateway on the stand-in gateway, opened with the registration screen's serial channel.</summary>
    public class GatewayTests : IClassFixture<SessaoTeste>
    {
        private readonly SessaoTeste mSessao;

        public GatewayTests(SessaoTeste sessao) { mSessao = sessao; }

        private static GridParametros Grade(frmConfiguracaoGateway tela) => Tela.Campo<GridParametros>(tela, "_gridParametros");

        /// <summary>
        /// Combined into most waits, so that asserts run only once the screen has finished its last
        /// exchange.
        /// </summary>
        private static bool Livre(frmConfiguracaoGateway tela) => !Tela.Campo<bool>(tela, "_ocupado");

        private static void Clicar(frmConfiguracaoGateway tela, string botao) => Tela.Campo<ToolStripButton>(tela, botao).PerformClick();

        private static DataGridView Grid(frmConfiguracaoGateway tela, string nome) => Tela.Campo<DataGridView>(tela, nome);

        /// <summary>Opens the screen as the registration screen does and waits for catalogue, values, readers and queue.</summary>
        private frmConfiguracaoGateway Abrir(DispositivoSimulado.Canal canal)
        {
            mSessao.Aplicar();
            // Built on the channel the test opened, as the registration screen builds it.
            var tela = new frmConfiguracaoGateway(canal);
            tela.Show();
            // The wait ends when the readers grid has rows and the screen is no longer busy, so
            // the values read at opening are in place.
            Assert.True(Tela.Esperar(() => Grid(tela, "dgvReaders").Rows.Count > 0 && Livre(tela)));
            return tela;
        }

        /// <summary>A second conversation on the same port, as another program on the cable would talk (the screen keeps running).</summary>
        private static JToken NoGateway(DispositivoSimulado.Canal canal, string chave, string novo = null)
        {
            using (var conversa = new ConversaGateway(canal))
            {
                // Runs on the thread pool so the test thread can wait on it while the screen keeps
                // running. When novo is given, the change must report Ok before all local values
                // are read and the value for chave is returned.
                var tarefa = System.Threading.Tasks.Task.Run(async () =>
                {
                    if (novo != null) Assert.True((await conversa.AlterarLocalAsync(chave, novo)).Ok);
                    return (await conversa.LerLocalTodosAsync())[chave];
                });
                Assert.True(Tela.Esperar(() => tarefa.IsCompleted));
                return tarefa.Result;
            }
        }

        [Fact]
        public void CarregaEnviaEGravaAlteracoes()
        {
            using (var dispositivo = new DispositivoSimulado())
            using (var canal = dispositivo.AbrirCanal())
            {
                using (frmConfiguracaoGateway tela = Abrir(canal))
                {
                    GridParametros grade = Grade(tela);
                    Assert.Equal("oficina", (string)grade.ValorLido("wifi"));
                    Assert.Equal("Gateway bancada", Tela.Campo<TextBox>(tela, "txtApelido").Text);

                    // Writing the cell directly marks the row Alterado, as the next assert shows.
                    grade.LinhaDe("wifi").Cells["colNovo"].Value = "fabrica";
                    Assert.Equal(EstadoParametro.Alterado, grade.Estado("wifi"));
                    Clicar(tela, "tsbSalvarEnviar");
                    // Waits until the send has completed and the row is marked Gravado.
                    Assert.True(Tela.Esperar(() => grade.Estado("wifi") == EstadoParametro.Gravado));
                    Assert.Equal("fabrica", Tela.Campo<TextBox>(tela, "txtWifi").Text);
                }
                // Read through a separate conversation, so the value comes from the device and not
                // from the screen.
                Assert.Equal("fabrica", (string)NoGateway(canal, "wifi"));
            }
        }

        [Fact]
        public void RadioSoVaiDepoisDeConfirmadoEEntaoAplicaOLora()
        {
            using (var dispositivo = new DispositivoSimulado())
            using (var canal = dispositivo.AbrirCanal())
            {
                using (frmConfiguracaoGateway tela = Abrir(canal))
                {
                    GridParametros grade = Grade(tela);
                    grade.LinhaDe("lora_sf").Cells["colNovo"].Value = "10";
                    // Answering No to the radio confirmation sends nothing, so the row stays
                    // Alterado. The second click is answered Yes.
                    Tela.Responder(DialogResult.No);
                    Clicar(tela, "tsbSendUpload");
                    Assert.Equal(EstadoParametro.Alterado, grade.Estado("lora_sf"));

                    Tela.Responder(DialogResult.Yes);
                    Clicar(tela, "tsbSendUpload");
                    Assert.True(Tela.Esperar(() => grade.Estado("lora_sf") == EstadoParametro.Confirmado && Livre(tela)));
                }
                // The device must report the new spreading factor in use.
                Assert.StartsWith("SF10 ", (string)NoGateway(canal, "radio_em_uso"));
            }
        }

        [Fact]
        public void DesfazerVoltaAoLidoEAtualizarReleDoGateway()
        {
            using (var dispositivo = new DispositivoSimulado())
            using (var canal = dispositivo.AbrirCanal())
            using (frmConfiguracaoGateway tela = Abrir(canal))
            {
                GridParametros grade = Grade(tela);
                DataGridViewCell novo = grade.LinhaDe("wifi").Cells["colNovo"];
                novo.Value = "fabrica";
                // Undo puts the read value back into colNovo and returns the row to Lido.
                Clicar(tela, "tsbClear");
                Assert.Equal(EstadoParametro.Lido, grade.Estado("wifi"));
                Assert.Equal("oficina", Convert.ToString(novo.Value));

                // Changes the value on the device behind the screen; Atualizar must then reread
                // it.
                NoGateway(canal, "wifi", "deposito");
                Clicar(tela, "tsbAtualizar");
                Assert.True(Tela.Esperar(() => (string)grade.ValorLido("wifi") == "deposito" && Livre(tela)));
            }
        }

        [Fact]
        public void ReadersComSuasEntradasEFilaQueSeLimpa()
        {
            using (var dispositivo = new DispositivoSimulado())
            using (var canal = dispositivo.AbrirCanal())
            {
                string chip = dispositivo.Reader.ToString();
                using (var bd = new NpgsqlConnection(SessaoTeste.ConexaoPrincipal))
                {
                    bd.Open();
                    var sql = new NpgsqlCommand(@"
                        WITH m AS (INSERT INTO modelo_dispositivo (md_nome, md_quantidade_entradas) VALUES ('Reader 2E', 2) RETURNING id_modelo_dispositivo)
                        INSERT INTO dispositivo (id_dispositivo, di_fk_id_modelo_dispositivo, di_fk_id_company) SELECT @chip, id_modelo_dispositivo, @empresa FROM m;
                        INSERT INTO dispositivo_entrada (de_fk_id_dispositivo, de_numero_entrada, de_apelido) VALUES (@chip, 1, 'Parede norte');", bd);
                    sql.Parameters.AddWithValue("chip", chip);
                    sql.Parameters.AddWithValue("empresa", mSessao.IdEmpresa);
                    sql.ExecuteNonQuery();
                }
                using (var conversa = new ConversaGateway(canal))
                    Assert.True(conversa.LerRemotoAsync(55, "apelido").Result.NaFila);

                using (frmConfiguracaoGateway tela = Abrir(canal))
                {
                    DataGridViewRow reader = Grid(tela, "dgvReaders").Rows[0];
                    Assert.Equal(chip, reader.Cells["device_id"].Value);
                    // The reader's inputs column must include input 1's nickname from the
                    // database, in parentheses.
                    Assert.Contains("(Parede norte)", (string)reader.Cells["entradas_4x"].Value);
                    TabControl abas = Tela.Campo<TabControl>(tela, "tabControl2");
                    // Selecting the queue tab comes before the wait, and the first queued row must
                    // show destination 55.
                    abas.SelectedTab = Tela.Campo<TabPage>(tela, "tabFila");
                    DataGridView fila = Grid(tela, "dgvFila");
                    Assert.True(Tela.Esperar(() => Livre(tela)));
                    Assert.Equal("55", fila.Rows[0].Cells["dst"].Value);

                    // Yes answers the confirmation to clear the queue, and the grid must then
                    // become empty.
                    Tela.Responder(DialogResult.Yes);
                    Tela.Campo<Button>(tela, "btnLimparFila").PerformClick();
                    Assert.True(Tela.Esperar(() => fila.Rows.Count == 0 && Livre(tela)));
                }
            }
        }

        [Fact]
        public void ListaSemOpcoesRecusaTextoQueNaoENumero()
        {
            var lista = new ParametroCatalogo { Chave = "uplink_modo", Tipo = "lista" };
            // A list-type parameter with no options must reject the non-numeric text "rede" and
            // return this error key; no screen or device is involved.
            Assert.False(FormatoValorCatalogo.Converter(lista, "rede", 0, out JToken valor, out string erro));
            Assert.Equal("ConfigDispositivo_Erro_ValorInvalido", erro);
        }

        [Fact]
        public void ReiniciaEReleOQueFicouGravado()
        {
            using (var dispositivo = new DispositivoSimulado())
            using (var canal = dispositivo.AbrirCanal())
            using (frmConfiguracaoGateway tela = Abrir(canal))
            {
                GridParametros grade = Grade(tela);
                grade.LinhaDe("wifi").Cells["colNovo"].Value = "fabrica";
                Clicar(tela, "tsbSendUpload");
                // Sent without a confirmation answer, and the row must reach Confirmado.
                Assert.True(Tela.Esperar(() => grade.Estado("wifi") == EstadoParametro.Confirmado && Livre(tela)));

                Tela.Responder(DialogResult.Yes);
                Clicar(tela, "tsbReiniciar");
                Assert.True(Tela.Esperar(() => Tela.Campo<Label>(tela, "lblAviso").Text == "ConfigDispositivo_Reinicio_Concluido" && Livre(tela)));
                // After the restart the read value is expected to be "oficina" again, not the
                // "fabrica" that was sent and confirmed.
                Assert.Equal("oficina", (string)grade.ValorLido("wifi"));
            }
        }

        [Fact]
        public void ExportaParametrosEReadersEImportaOsParametrosDeVolta()
        {
            // A unique temporary folder holds the three exported files. It is deleted after the
            // using block ends.
            string pasta = Path.Combine(Path.GetTempPath(), "lanlenor-p7-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(pasta);
            using (var dispositivo = new DispositivoSimulado())
            using (var canal = dispositivo.AbrirCanal())
            using (frmConfiguracaoGateway tela = Abrir(canal))
            {
                string json = Path.Combine(pasta, "parametros.json"), excel = Path.Combine(pasta, "parametros.xlsx"), readers = Path.Combine(pasta, "readers.json");
                Tela.Responder(json);
                // The same button is used twice, with a .json path and then a .xlsx path. The JSON
                // file is read right after the click, so it must be written by then.
                Clicar(tela, "tsbExportarParametros");
                JObject exportado = JObject.Parse(File.ReadAllText(json));
                Assert.Equal("parametros_gateway", (string)exportado["tipo"]);
                Assert.Contains(exportado["parametros"], p => (string)p["chave"] == "wifi" && (string)p["valor"] == "oficina");

                Tela.Responder(excel);
                Clicar(tela, "tsbExportarParametros");
                Assert.True(File.Exists(excel));

                Tela.Responder(readers);
                Clicar(tela, "tsbExportarReaders");
                // The readers file is waited for before it is read.
                Assert.True(Tela.Esperar(() => File.Exists(readers) && Livre(tela)));
                Assert.Equal(dispositivo.Reader, (long)JObject.Parse(File.ReadAllText(readers))["readers"][0]["device_id"]);

                GridParametros grade = Grade(tela);
                // The device value is changed to "deposito" and reread, so that importing the
                // earlier "oficina" export creates a difference.
                NoGateway(canal, "wifi", "deposito");
                Clicar(tela, "tsbAtualizar");
                Assert.True(Tela.Esperar(() => (string)grade.ValorLido("wifi") == "deposito" && Livre(tela)));
                // Two answers are queued in order: the Excel path, then OK for the dialog that
                // follows.
                Tela.Responder(excel, DialogResult.OK);
                Clicar(tela, "tsbImportarDeGateway");
                Assert.Equal(EstadoParametro.Alterado, grade.Estado("wifi"));
                // The imported "oficina" goes into colNovo while the read value stays "deposito",
                // so the row is Alterado.
                Assert.Equal("oficina", grade.LinhaDe("wifi").Cells["colNovo"].Value);
            }
            Directory.Delete(pasta, true);
        }
    }
}
