/*
 * Tests the database and FTP connection screens and the classes that read saved connection
 * settings. The screen tests fill the fields through Tela and check that saves are refused without
 * a licence; the FTP ones use the server given in AppSettings. The file tests write a connection
 * file where the connection reads it, then build a Conexion and read its private password by
 * reflection, deleting the files in finally. The last test loads a private list of configurations
 * into an uninitialised controle connection and runs its private initialiser.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows.Forms;
using LANLENOR.Tests.Infra;
using Xunit;

namespace LANLENOR.Tests.P2
{
    /// <summary>Configuración › Conexión: database and FTP connections, behind the licence limits.</summary>
    public class ConexoesTests : IClassFixture<SessaoTeste>
    {
        private readonly SessaoTeste _sessao;

        public ConexoesTests(SessaoTeste sessao)
        {
            _sessao = sessao;
        }

        [Fact]
        public void SemLicencaNovaConexaoDeBancoERecusada()
        {
            _sessao.Aplicar();
            string nome = "BD " + Guid.NewGuid().ToString("N").Substring(0, 6);
            using (Tela tela = new Tela(new frmSetupBancoDados { ExecuteCellDoubleClick = false }).Mostrar())
            {
                tela.Escrever("txt_NomeConexao", nome);
                tela.Escrever("txt_Host", "localhost");
                tela.Escrever("txt_Porta", "5432");
                tela.Escrever("txt_NomeBancoDados", "outro");
                tela.Clicar("tsbAdicinar", DialogResult.OK);
                // The single dialog is the refusal, and the count at the end confirms that nothing
                // was saved.
                Assert.Equal(1, tela.Dialogos);

                // Um nome de banco ja gravado e visto como repetido pela checagem da classe de FTP.
                Tela.Valor("INSERT INTO setup_banco_dados (sbd_nome_banco_dados, sbd_fk_id_company) VALUES (@n, @e)", ("n", nome), ("e", _sessao.IdEmpresa));
                // Both here and in the final count, a row that sets only the database name leaves
                // sbd_nome_conexao unset, so it does not count as a saved connection.
                Assert.True(new classTblSetupFTP().fa_verificaDuplicadoNomeBancoDados(nome));
            }
            Assert.Equal(0L, Tela.Valor("SELECT COUNT(*) FROM setup_banco_dados WHERE sbd_nome_conexao = @n", ("n", nome)));
        }

        /// <summary>
        /// Returns a shown screen filled from AppSettings, with a random connection name and the
        /// given password, and the caller disposes it. The host is written as server:port/, so an
        /// FtpServer of x with an FtpPort of 21 becomes x:21/.
        /// </summary>
        private static Tela AbrirFtp(string senha)
        {
            var ajustes = ConfigurationManager.AppSettings;
            Tela tela = new Tela(new frmSetupFTP { ExecuteCellDoubleClick = false }).Mostrar();
            tela.Escrever("txt_NomeConexao", "FTP " + Guid.NewGuid().ToString("N").Substring(0, 6));
            tela.Escrever("txt_Host", ajustes["FtpServer"] + ":" + ajustes["FtpPort"] + "/");
            tela.Escrever("txt_Porta", ajustes["FtpPort"]);
            tela.Escrever("txt_Usuario", ajustes["FtpUser"]);
            tela.Escrever("txt_Senha", senha);
            return tela;
        }

        [Fact]
        public void FtpTestaAConexaoNoServidorLocalESemLicencaNaoGrava()
        {
            _sessao.Aplicar();
            using (Tela tela = AbrirFtp(ConfigurationManager.AppSettings["FtpPassword"]))
            {
                tela.Clicar("btnTestarConexao", DialogResult.OK);
                // Titulos lists the titles of the dialogs that were shown. A successful test is
                // told apart from the wrong-password case only by its title.
                Assert.Equal(new[] { "LANLENOR" }, tela.Titulos);

                string nome = tela.Campo<TextBox>("txt_NomeConexao").Text;
                tela.Clicar("tsbAdicinar", DialogResult.OK);
                // Without a licence the add writes nothing, even after a successful connection
                // test.
                Assert.Equal(0L, Tela.Valor("SELECT COUNT(*) FROM setup_ftp WHERE sftp_nome_conexao = @n", ("n", nome)));
            }
        }

        [Fact]
        public void FtpComSenhaErradaMostraOErro()
        {
            _sessao.Aplicar();
            using (Tela tela = AbrirFtp("senha-errada"))
            {
                tela.Clicar("btnTestarConexao", DialogResult.OK);
                // A wrong password gives one dialog whose title differs from the one in the
                // success case.
                Assert.Equal(new[] { "SIA" }, tela.Titulos);
            }
        }

        [Fact]
        public void ArquivoDeConexaoCifradoVazioAvisaSemQuebrar()
        {
            // The path the connection reads: under Mono, a file of that name in the working folder. An empty
            // file is moved there, as MONO_IOMAP maps the backslashes when writing but not in File.Exists.
            string arquivo = @"C:\Downloads\config_2.txt";
            // GetTempFileName creates an empty file, so the file moved into place is empty.
            File.Move(Path.GetTempFileName(), arquivo);
            try
            {
                using (Tela tela = new Tela(new Form()).Mostrar())
                {
                    // Building Conexion reads the empty file, must raise exactly one warning, and
                    // must not throw.
                    new LANLENOR.BD.Conexion();
                    Assert.Equal(1, tela.Dialogos);
                }
            }
            finally
            {
                // finally removes the file even when an assert fails, so later connections do not
                // read it.
                File.Delete(arquivo);
            }
        }

        /// <summary>Writes a connection file under the name the connection reads and returns the password it takes from it.</summary>
        private static object SenhaLida(string nome, string[] linhas)
        {
            // File.Exists takes the name as it stands, the reader the path MONO_IOMAP maps it to: the lines go to both.
            string arquivo = @"C:\Downloads\" + nome, lido = "C:/Downloads/" + nome, temporario = Path.GetTempFileName();
            // Creates the folder for the mapped path, which may not exist yet.
            Directory.CreateDirectory(Path.GetDirectoryName(lido));
            File.WriteAllText(lido, string.Join("\n", linhas));
            File.WriteAllText(temporario, string.Join("\n", linhas));
            File.Move(temporario, arquivo);
            try
            {
                var conexao = new LANLENOR.BD.Conexion();
                // GetField with NonPublic and Instance finds the private password field; if that
                // field is renamed, GetField returns null and the call fails.
                return typeof(LANLENOR.BD.Conexion).GetField("password", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(conexao);
            }
            finally
            {
                File.Delete(arquivo);
                File.Delete(lido);
            }
        }

        [Fact]
        public void ArquivoDeConexaoSimplesGuardaASenhaComSinalDeIgual()
        {
            // The password holds its own '=', so the reader must keep everything after the key's
            // separator: txtpassword = "ab=cd" must yield ab=cd.
            Assert.Equal("ab=cd", SenhaLida("config_1.txt", new[] { "txtserver = \"localhost\"", "txtdatabase = \"base\"", "txtuser = \"usuario\"", "txtpassword = \"ab=cd\"" }));
        }

        [Fact]
        public void ArquivoDeConexaoCifradoGuardaASenhaComBarraVertical()
        {
            // Encrypted as the update screen writes it.
            Assert.Equal("ab|cd", SenhaLida("config_2.txt", new[] { new frmAtualizaSoftware(false).ConcatenarEEncriptar("localhost", "base", "usuario", "ab|cd") }));
        }

        [Fact]
        public void ConexaoDeControleUsaAConfiguracaoSeguinteQuandoAPrimeiraFalha()
        {
            // Built without its constructor, so that the list of configurations can be set before the search runs.
            var conexao = (LANLENOR.BD.ConexionNpgsqlPostgreControle)FormatterServices.GetUninitializedObject(typeof(LANLENOR.BD.ConexionNpgsqlPostgreControle));
            var ajustes = ConfigurationManager.AppSettings;
            var valida = (ajustes["DbHost"], ajustes["DbNameControle"], ajustes["DbUser"], ajustes["DbPassword"]);
            // The field is declared on the base ConexionPostgreControle, so it is looked up there.
            // The first entry names a database that does not exist and must fail, and the second
            // is the valid configuration.
            typeof(LANLENOR.BD.ConexionPostgreControle).GetField("conexoesPostgreControle", BindingFlags.Instance | BindingFlags.NonPublic)
                .SetValue(conexao, new List<(string, string, string, string)> { (valida.Item1, "base_inexistente", valida.Item3, valida.Item4), valida });
            typeof(LANLENOR.BD.ConexionNpgsqlPostgreControle).GetMethod("InicializarConexion", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(conexao, null);
            // An open connection shows that the search moved on from the failing entry to the next
            // one.
            Assert.Equal(ConnectionState.Open, conexao.getConexionPostgreControle().State);
            conexao.closeConexionPostgreControle();
        }
    }
}
