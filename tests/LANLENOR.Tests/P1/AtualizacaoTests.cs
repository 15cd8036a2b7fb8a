/*
 * Tests for the update paths: the background scheduler downloading a Velopack package from a local
 * feed, the legacy update window, session renewal when a published version is older than the
 * installed one, and reading a version row that has no video or notes. The tests share static
 * state (gv.GlobalVariables, AtualizacaoAgendador's events and flags, Velopack's current locator),
 * so each undoes its changes in a finally block. Rows go into sia_controle_versao through
 * ConexaoControle and are deleted afterwards by id. Dispose closes any main windows a test opened.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Security.Cryptography;
using System.Threading;
using LANLENOR.Class;
using LANLENOR.Tests.Infra;
using Npgsql;
using Xunit;

namespace LANLENOR.Tests.P1
{
    public class AtualizacaoTests : IClassFixture<SessaoTeste>, IDisposable
    {
        private readonly SessaoTeste mSessao;

        public AtualizacaoTests(SessaoTeste sessao) { mSessao = sessao; }

        /// <summary>
        /// Runs after every test, because xUnit creates one instance per test, and closes windows
        /// opened through PrincipalTests.Abrir.
        /// </summary>
        public void Dispose() => PrincipalTests.FecharPrincipais();

        [Fact]
        public void AgendadorBaixaAVersaoAlvoDoFeedEAvisa()
        {
            // A GUID-named temp root keeps concurrent or repeated runs from sharing a feed.
            string raiz = Path.Combine(Path.GetTempPath(), "lanlenor-feed-" + Guid.NewGuid().ToString("N"));
            string feed = Directory.CreateDirectory(Path.Combine(raiz, "feed")).FullName;
            string pacotes = Directory.CreateDirectory(Path.Combine(raiz, "packages")).FullName;
            // The name PackId-9.1.0-full.nupkg has to match the FileName written into the releases
            // JSON below.
            string pacote = Path.Combine(feed, AtualizacaoAmbiente.PackId + "-9.1.0-full.nupkg");
            // Builds a minimal zip package holding a single entry whose text is the version.
            using (ZipArchive zip = ZipFile.Open(pacote, ZipArchiveMode.Create))
                using (StreamWriter escritor = new StreamWriter(zip.CreateEntry("lib/app/LANLENOR.txt").Open()))
                    escritor.Write("9.1.0");
            // The hashes and Size are computed from the exact bytes on disk, so the feed entry
            // matches the package file.
            byte[] bytes = File.ReadAllBytes(pacote);
            // The estavel suffix matches the scv_canal value inserted below; the feed lists one
            // Full asset at 9.1.0.
            File.WriteAllText(Path.Combine(feed, "releases.estavel.json"),
                "{\"Assets\":[{\"PackageId\":\"" + AtualizacaoAmbiente.PackId + "\",\"Version\":\"9.1.0\",\"Type\":\"Full\"," +
                "\"FileName\":\"" + Path.GetFileName(pacote) + "\",\"SHA1\":\"" + Hex(SHA1.Create().ComputeHash(bytes)) + "\"," +
                "\"SHA256\":\"" + Hex(SHA256.Create().ComputeHash(bytes)) + "\",\"Size\":" + bytes.Length + "}]}");

            // As VelopackApp.Run does for an installed copy (Run itself would call shell32 here).
            DefinirInstalacao(new Velopack.Locators.TestVelopackLocator(AtualizacaoAmbiente.PackId, "9.0.0", pacotes, null));
            int idVersao;
            // Publishes a target version of 9.1.0 that points at the local feed folder, with
            // silent update on, rollout set to 100 and channel estavel.
            using (var controle = new NpgsqlConnection(SessaoTeste.ConexaoControle))
            {
                controle.Open();
                using (var comando = new NpgsqlCommand(
                    "INSERT INTO sia_controle_versao (scv_url_feed, scv_versao_alvo, scv_atualizacao_silenciosa, scv_percentual_rollout, scv_canal) " +
                    "VALUES (@feed, '9.1.0', 1, 100, 'estavel') RETURNING id_sia_controle_versao", controle))
                {
                    comando.Parameters.AddWithValue("feed", feed);
                    idVersao = Convert.ToInt32(comando.ExecuteScalar());
                }
            }
            // The handler sets this event, so the test blocks until AtualizacaoPronta fires or 60
            // seconds pass.
            var pronta = new ManualResetEventSlim();
            EventHandler avisar = (s, e) => pronta.Set();
            // Subscribing before the scheduler starts means the event cannot fire unobserved.
            AtualizacaoAgendador.AtualizacaoPronta += avisar;
            try
            {
                AtualizacaoAgendador.IniciarEmSegundoPlano();

                Assert.True(pronta.Wait(TimeSpan.FromSeconds(60)));
                Assert.Equal("9.1.0", AtualizacaoAgendador.VersaoPronta);
                Assert.False(AtualizacaoAgendador.BaixandoAgora);
                // The package must end up in the locator's packages folder under the same file
                // name.
                Assert.True(File.Exists(Path.Combine(pacotes, Path.GetFileName(pacote))));
                // The main window shows the "version ready" card and the restart notice.
                using (new Dialogos())
                {
                    var principal = PrincipalTests.Abrir(mSessao);
                    // Private fields are read by name through reflection, so renaming
                    // mCartaoAtualizacao4X, mPainelAvisos4X or mLinhas breaks this test.
                    Assert.True(PrincipalTests.Campo<System.Windows.Forms.Panel>(principal, "mCartaoAtualizacao4X").Visible);
                    var avisos = (System.Collections.Generic.List<LinhaPainel4X>)typeof(PainelLista4X)
                        .GetField("mLinhas", BindingFlags.NonPublic | BindingFlags.Instance)
                        .GetValue(PrincipalTests.Campo<PainelLista4X>(principal, "mPainelAvisos4X"));
                    // Looks for a panel row whose Dados is the string reiniciar.
                    Assert.Contains(avisos, l => (l.Dados as string) == "reiniciar");
                }
            }
            finally
            {
                // Cleanup unsubscribes, cancels the scheduler, clears the locator, deletes the
                // version row and then removes the temp tree.
                AtualizacaoAgendador.AtualizacaoPronta -= avisar;
                AtualizacaoAgendador.Cancelar();
                DefinirInstalacao(null);
                ExcluirVersao(idVersao);
                Directory.Delete(raiz, true);
            }
        }

        [Fact]
        public void AtualizadorLegadoMostraVersaoENotas()
        {
            // A unique note text keeps the assertion from matching text left over from an earlier
            // run.
            gv.GlobalVariables.g_scg_descricao_atualizacao = "Notas " + Guid.NewGuid().ToString("N");
            gv.GlobalVariables.g_SoftwareVersaoPrincipal = 3;
            gv.GlobalVariables.g_SoftwareVersaoMenor = 4;

            // As frmPrincipal.versionSoftwareToolStripMenuItem_Click opens it.
            using (var tela = new frmAtualizaSoftware(true))
            {
                tela.Show();
                // Find searches child controls as well, and indexing [0] throws if the control is
                // missing.
                Assert.Equal(gv.GlobalVariables.g_scg_descricao_atualizacao, tela.Controls.Find("txtDescricaoAtualizacao", true)[0].Text);
                // The label is expected to include the major and minor numbers set above, as 3.4.
                Assert.Contains("3.4.", tela.Controls.Find("lblVersaoSoftware", true)[0].Text);
            }
        }

        [Fact]
        public void RenovarSessaoNaoOfereceVersaoPublicadaMaisAntigaQueAInstalada()
        {
            // Published 2.9.0.0.0: a lower major number than the installed 3.4.0.0.0, a higher minor.
            int idVersao = InserirVersao("0, 1, 0, 2, 9, 0, 0, 0, 'Beta'");
            try
            {
                using (var dialogos = new Dialogos())
                {
                    var principal = PrincipalTests.Abrir(mSessao);
                    gv.GlobalVariables.g_SoftwareVersaoPrincipal = 3;
                    gv.GlobalVariables.g_SoftwareVersaoMenor = 4;
                    // The chained assignment zeroes patch, build and revision, giving an installed
                    // version of 3.4.0.0.0.
                    gv.GlobalVariables.g_SoftwareVersaoParche = gv.GlobalVariables.g_SoftwareVersaoBuild = gv.GlobalVariables.g_SoftwareVersaoRevision = 0;
                    // Set to 1 so the test can observe the renewal resetting it to 0.
                    gv.GlobalVariables.g_AtivarAtualizacao = 1;
                    PrincipalTests.Campo<System.Windows.Forms.ToolStripMenuItem>(principal, "tsmiRenovarSessao").PerformClick();
                    // Waits until the captured dialog texts include that message key.
                    Assert.True(Dialogos.Esperar(() => dialogos.Textos.Contains("mb_65273b346b")));
                    Assert.Equal(0, gv.GlobalVariables.g_AtivarAtualizacao);
                }
            }
            finally
            {
                ExcluirVersao(idVersao);
            }
        }

        [Fact]
        public void VersaoSemVideoNemNotasLidaComTextosVazios()
        {
            // The video URL and short description columns are left out of the insert, so the row
            // holds nulls, and the reader is expected to turn them into empty strings.
            int idVersao = InserirVersao("0, 0, 0, 0, 0, 0, 0, 0, 'Beta'");
            try
            {
                var versao = new LANLENOR.Visual.FormLogin4.classAuxLogin().sc_ControleVersao();
                // Expects the row just inserted to be the first one sc_ControleVersao returns.
                Assert.Equal(idVersao, versao[0].id_sia_controle_versao);
                Assert.Equal("", versao[0].scv_url_video);
                Assert.Equal("", versao[0].scv_descricao_reduzida_atualizacao);
            }
            finally
            {
                ExcluirVersao(idVersao);
            }
        }

        /// <summary>
        /// valores is pasted into the SQL as is; callers pass nine comma-separated literals in the
        /// column order listed. Returns the new row's id.
        /// </summary>
        private static int InserirVersao(string valores)
        {
            using (var controle = new NpgsqlConnection(SessaoTeste.ConexaoControle))
            {
                controle.Open();
                using (var comando = new NpgsqlCommand(
                    "INSERT INTO sia_controle_versao (scv_atualizacao_obrigatoria, scv_ativar_atualizacao, scv_ativar_video, scv_versao_principal, " +
                    "scv_versao_menor, scv_versao_parche, scv_versao_build, scv_versao_revisao, scv_estado_desenvolvimento) " +
                    "VALUES (" + valores + ") RETURNING id_sia_controle_versao", controle))
                    return Convert.ToInt32(comando.ExecuteScalar());
            }
        }

        private static void ExcluirVersao(int idVersao)
        {
            using (var controle = new NpgsqlConnection(SessaoTeste.ConexaoControle))
            {
                controle.Open();
                using (var comando = new NpgsqlCommand("DELETE FROM sia_controle_versao WHERE id_sia_controle_versao = @id", controle))
                {
                    comando.Parameters.AddWithValue("id", idVersao);
                    comando.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Calls Velopack's non-public static SetCurrentLocator to fake or clear an installation,
        /// then resets AtualizacaoAmbiente's cached _ehVelopackCalculado flag to false so the next
        /// check is computed again against the new locator.
        /// </summary>
        private static void DefinirInstalacao(Velopack.Locators.IVelopackLocator instalacao)
        {
            const BindingFlags estatico = BindingFlags.NonPublic | BindingFlags.Static;
            typeof(Velopack.Locators.VelopackLocator).GetMethod("SetCurrentLocator", estatico).Invoke(null, new object[] { instalacao });
            typeof(AtualizacaoAmbiente).GetField("_ehVelopackCalculado", estatico).SetValue(null, false);
        }

        /// <summary>
        /// BitConverter produces text such as AB-CD; removing the dashes leaves uppercase hex such
        /// as ABCD.
        /// </summary>
        private static string Hex(byte[] hash) => BitConverter.ToString(hash).Replace("-", string.Empty);
    }
}
