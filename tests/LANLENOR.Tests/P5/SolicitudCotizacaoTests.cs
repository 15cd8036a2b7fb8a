/*
 * Exercises the quote request window: picking a client, sending a file to the FTP server named in
 * the application settings, the notice shown when a send is refused, and which blocks Save
 * reports. The tests check sends from outside the form by reading the file back with BaixarDoFtp.
 * That method returns null until the file can be read, so it serves as the wait condition. Files
 * are written in the temp folder with a Marca suffix, so each run uploads a new name.
 */
using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Windows.Forms;
using LANLENOR.Tests.Infra;
using LANLENOR.Visual;
using Xunit;
using static LANLENOR.Tests.P5.Tela;

namespace LANLENOR.Tests.P5
{
    /// <summary>Quote request prototype (frmPrincipal: cotizacionToolStripMenuItem, a hidden menu).</summary>
    public class SolicitudCotizacaoTests : IClassFixture<SessaoTeste>
    {
        private readonly SessaoTeste mSessao;

        /// <summary>
        /// Each test gets the shared fixture and applies the session before it runs.
        /// </summary>
        public SolicitudCotizacaoTests(SessaoTeste sessao)
        {
            mSessao = sessao;
            sessao.Aplicar();
        }

        /// <summary>
        /// Builds the address from FtpServer, a slash and the name, logs in with FtpUser and
        /// FtpPassword, and reads the whole response stream as text.
        /// </summary>
        private static string BaixarDoFtp(string nome)
        {
            var ajustes = ConfigurationManager.AppSettings;
            var pedido = (FtpWebRequest)WebRequest.Create(ajustes["FtpServer"] + "/" + nome);
            pedido.Credentials = new NetworkCredential(ajustes["FtpUser"], ajustes["FtpPassword"]);
            try
            {
                using (var resposta = pedido.GetResponse())
                using (var leitor = new StreamReader(resposta.GetResponseStream()))
                    return leitor.ReadToEnd();
            }
            catch (WebException)
            {
                // Any WebException, such as the file not being on the server yet, gives null
                // instead of failing the test.
                return null;
            }
        }

        [Fact]
        public void EscolheClienteEEnviaOArquivoAoServidorFtp()
        {
            int cliente = Cliente(mSessao);
            string nome = "sc-" + Marca() + ".txt";
            string arquivo = Path.Combine(Path.GetTempPath(), nome);
            File.WriteAllText(arquivo, "pedido de cotacao");
            using (var form = new frm_solicitud_cotizacion())
            {
                form.Show();
                // The client is picked in the window the button opens, by its id in that window's
                // dgvDatos.
                Responder(() => Campo<Button>(form, "btn_sc_cliente").PerformClick(), Escolher("dgvDatos", "Id", cliente));
                Responder(() => Campo<Button>(form, "btnUpload_1").PerformClick(), EscolherArquivo(arquivo));
                Campo<ToolStripButton>(form, "toolStrip_btn_send_upload").PerformClick();
                // The test polls the server, with 20000 as the limit, until the uploaded file can
                // be read.
                Esperar(() => BaixarDoFtp(nome) != null, 20000);
                // The picked client shows up in ClientName, which starts with "CLIENTE ".
                Assert.StartsWith("CLIENTE ", form.ClientName);
            }
            // Checked after the form is disposed: the server copy holds exactly the text that was
            // written locally.
            Assert.Equal("pedido de cotacao", BaixarDoFtp(nome));
        }

        [Fact]
        public void EnvioRecusadoPeloServidorFtpAvisaOUsuario()
        {
            string arquivo = Path.Combine(Path.GetTempPath(), "sc-" + Marca() + ".txt");
            File.WriteAllText(arquivo, "pedido de cotacao");
            using (var form = new frm_solicitud_cotizacion())
            {
                form.Show();
                // A wrong password in the form's own box makes the send fail.
                Campo<TextBox>(form, "txtPassword").Text = "senha errada";
                Responder(() => Campo<Button>(form, "btnUpload_1").PerformClick(), EscolherArquivo(arquivo));
                var avisos = Responder(() =>
                {
                    Campo<ToolStripButton>(form, "toolStrip_btn_send_upload").PerformClick();
                    // Waiting inside the Responder call for lbl_Status to empty keeps the notice
                    // from the failed send within it, so that notice is counted in avisos.
                    Esperar(() => Campo<Label>(form, "lbl_Status").Text == "", 20000);
                }, DialogResult.OK);
                // Exactly one notice must appear for the refused send.
                Assert.Single(avisos);
            }
        }

        [Fact]
        public void SalvarMostraOBlocoQueFicaAposExcluirOutro()
        {
            using (var form = new frm_solicitud_cotizacion())
            {
                form.Show();
                Campo<ToolStripButton>(form, "toolStrip_btn_add_info").PerformClick();
                Campo<ToolStripButton>(form, "toolStrip_btn_add_info").PerformClick();
                // After two adds, index 2 exists. Block 2 gets a description and block 1 is
                // removed through its own delete button.
                var blocos = Campo<System.Collections.Generic.List<GroupBox>>(form, "groupBoxes");
                blocos[2].Controls["textBox3"].Text = "bloco restante";
                ((Button)blocos[1].Controls["btnDelete2"]).PerformClick();
                // Save shows one box per block with a description: here only the remaining one.
                Assert.Single(Responder(() => Campo<ToolStripButton>(form, "toolStrip_btn_SalvarEnviar").PerformClick(), DialogResult.OK));
            }
        }
    }
}
