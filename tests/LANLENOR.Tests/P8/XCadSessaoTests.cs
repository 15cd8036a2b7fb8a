/*
 * Starts a session with the CAD helper the way the main screen does and checks the messages
 * exchanged with it. Abrir writes the helper's script file, points XCAD_ROTEIRO and XCAD_REGISTRO
 * at this test's temp folder, installs host services and a Windows Forms synchronization context,
 * opens the session and waits for it to connect. One test asks for a part and checks meshes and
 * probes arriving through the static PecaPronta event, then closes the session; the other seeds a
 * device, a package and a reading, scripts two CAD queries and reads the helper's log of host
 * replies. Dispose clears the variables and any session left open.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using _4XCAD;
using LANLENOR.Class;
using LANLENOR.Tests.Infra;
using LANLENOR.Visual.graficoSonda;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LANLENOR.Tests.P8
{
    // The CAD link as frmPrincipal › Dispositivo › 4XCAD starts it (host services installed, then
    // AbrirOuAtivar on the screen's thread), against the helper stand-in (stubs/4xcad-runtime,
    // copied to <bin>/4xcad/bin). What a CAD user would click is the helper's XCAD_ROTEIRO file.
    public class XCadSessaoTests : IClassFixture<SessaoTeste>, IDisposable
    {
        private readonly SessaoTeste _sessao;
        /// <summary>
        /// A fresh folder per test instance, holding the script, the log and the mesh files the
        /// helper writes.
        /// </summary>
        private readonly string _pasta = Path.Combine(Path.GetTempPath(), "p8-cad-" + Guid.NewGuid().ToString("N"));

        public XCadSessaoTests(SessaoTeste sessao)
        {
            _sessao = sessao;
            Directory.CreateDirectory(_pasta);
        }

        /// <summary>
        /// Runs after each test: a session left open would otherwise be found by the next
        /// AbrirOuAtivar.
        /// </summary>
        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XCAD_ROTEIRO", null);
            Environment.SetEnvironmentVariable("XCAD_REGISTRO", null);
            if (XCadSessao.Atual != null) XCadSessao.Atual.Dispose();
        }

        private static void Esperar(Func<bool> condicao, string oQue)
        {
            // 400 rounds of 25 ms give about 10 s, pumping messages between checks.
            for (int i = 0; i < 400 && !condicao(); i++) { Application.DoEvents(); Thread.Sleep(25); }
            Assert.True(condicao(), oQue);
        }

        private XCadSessao Abrir(params string[] roteiro)
        {
            _sessao.Aplicar();
            string arquivo = Path.Combine(_pasta, "roteiro.jsonl");
            File.WriteAllLines(arquivo, roteiro);
            Environment.SetEnvironmentVariable("XCAD_ROTEIRO", arquivo);
            Environment.SetEnvironmentVariable("XCAD_REGISTRO", Path.Combine(_pasta, "registro.jsonl"));
            // Callbacks posted to the current context then run on this thread while Esperar pumps
            // messages.
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            Servicos4XCad.Atual = new ServicosHospedeiro4XCad();
            XCadSessao sessao = XCadSessao.AbrirOuAtivar(null);
            // Conectado only turns true after the helper's greeting.
            Esperar(() => sessao.Conectado, "hello");
            return sessao;
        }

        // The messages the host sent to the helper, of one type.
        private JObject[] Recebidas(string tipo)
        {
            // The helper appends each message it receives here; no file yet means nothing has
            // arrived.
            string registro = Path.Combine(_pasta, "registro.jsonl");
            if (!File.Exists(registro)) return new JObject[0];
            return File.ReadAllLines(registro).Select(JObject.Parse).Where(m => (string)m["tipo"] == tipo).ToArray();
        }

        [Fact]
        public void PedirPecaTrazAsMalhasEAsSondasDoCadEFechaASessao()
        {
            PecaXCad recebida = null;
            EventHandler<PecaXCadEventArgs> aoChegar = (s, e) => recebida = e.Peca;
            // PecaPronta is static, so the handler is removed in finally to keep it from outliving
            // this test.
            XCadSessao.PecaPronta += aoChegar;
            try
            {
                // An empty script: the helper sends nothing on its own and only answers the
                // request.
                XCadSessao sessao = Abrir();
                Assert.True(sessao.PedirPeca("arquivo-1", "pedido1", _pasta));
                Esperar(() => recebida != null, "peca.pronta");

                Assert.Equal("pedido1", recebida.Pedido);
                Assert.Equal("", recebida.Erro);
                // Mesh file names come relative to the folder given in PedirPeca.
                Peca3D.MalhaStl malha = Peca3D.MalhaStl.Ler(Path.Combine(_pasta, recebida.Malhas[0].Arquivo));
                Assert.Equal(12, malha.QuantosTriangulos);
                Assert.Equal(2, recebida.Sondas.Count);
                Assert.Equal(new[] { 0.0, 0, 1 }, recebida.Sondas[0].Normal);

                // Closing clears Atual, which also leaves Dispose nothing to do.
                Assert.True(XCadSessao.PedirFechamento());
                Assert.Null(XCadSessao.Atual);
            }
            finally
            {
                XCadSessao.PecaPronta -= aoChegar;
            }
        }

        [Fact]
        public void ConsultaDoCadRecebeASituacaoDasSondasDoArquivoEResultadosAbreOGrafico()
        {
            _sessao.Aplicar();
            string arquivo = "F" + Guid.NewGuid().ToString("N").Substring(0, 8);
            string sonda = "S" + Guid.NewGuid().ToString("N").Substring(0, 8);
            // A device with 10 mm maximum wear, whose file and probe ids are the random values the
            // script uses.
            int registro = Convert.ToInt32(Tela.Valor(
                "INSERT INTO registro_dispositivo (rd_id_arquivo, rd_id_sonda, rd_nome_sonda, rd_desgaste_maximo_mm, rd_id_empresa) " +
                "VALUES (@a, @s, @s, 10, @e) RETURNING rd_id_registro_dispositivo", ("a", arquivo), ("s", sonda), ("e", _sessao.IdEmpresa)));
            long pid = Convert.ToInt64(Tela.Valor("INSERT INTO \"pacoteInfoDesgaste\" (pid_timestamp_utc, pid_id_empresa, pid_status) " +
                "VALUES (now(), @e, 'OK') RETURNING pid_id", ("e", _sessao.IdEmpresa)));
            // One reading of 4.5 tied to a package and to that device, so it becomes the probe's
            // latest value.
            Tela.Valor("INSERT INTO leitura_sonda (ls_fk_pid_id, ls_fk_id_registro_dispositivo, ls_id_empresa, ls_timestamp_utc, ls_valor) " +
                "VALUES (@p, @r, @e, now(), 4.5)", ("p", pid), ("r", registro), ("e", _sessao.IdEmpresa));

            // First query asks for the state of the file's probes, second asks to show results for
            // one probe.
            Abrir("{\"tipo\":\"dispositivos.consultar\",\"fileId\":\"" + arquivo + "\"}",
                  "{\"tipo\":\"dispositivo.resultados\",\"fileId\":\"" + arquivo + "\",\"sondaId\":\"" + sonda + "\"}");

            Esperar(() => Recebidas("dispositivos.situacao").Length == 1, "dispositivos.situacao");
            JToken situacao = Recebidas("dispositivos.situacao")[0]["sondas"].Single();
            Assert.Equal(sonda, (string)situacao["sondaId"]);
            // The value travels as an invariant-culture string, "4.5".
            Assert.Equal(4.5, double.Parse((string)situacao["ultimoDado"], System.Globalization.CultureInfo.InvariantCulture));

            // The chart must be one opened for this CAD file, not any chart left open.
            Esperar(() => Application.OpenForms.OfType<graficoSonda>().Any(g => g.AbertoPeloCad4X && g.ArquivoCad4X == arquivo), "resultados");
            // Closing every chart keeps open windows from reaching later tests.
            foreach (graficoSonda grafico in Application.OpenForms.OfType<graficoSonda>().ToList()) grafico.Close();
        }
    }
}
