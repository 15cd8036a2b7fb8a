using System;
using System.Configuration;
using System.IO;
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
                Assert.Equal(1, tela.Dialogos);
            }
            Assert.Equal(0L, Tela.Valor("SELECT COUNT(*) FROM setup_banco_dados WHERE sbd_nome_conexao = @n", ("n", nome)));
        }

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
                Assert.Equal(new[] { "LANLENOR" }, tela.Titulos);

                string nome = tela.Campo<TextBox>("txt_NomeConexao").Text;
                tela.Clicar("tsbAdicinar", DialogResult.OK);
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
                Assert.Equal(new[] { "SIA" }, tela.Titulos);
            }
        }

        [Fact]
        public void ArquivoDeConexaoCifradoVazioAvisaSemQuebrar()
        {
            // The path the connection reads: under Mono, a file of that name in the working folder. An empty
            // file is moved there, as MONO_IOMAP maps the backslashes when writing but not in File.Exists.
            string arquivo = @"C:\Downloads\config_2.txt";
            File.Move(Path.GetTempFileName(), arquivo);
            try
            {
                using (Tela tela = new Tela(new Form()).Mostrar())
                {
                    new LANLENOR.BD.Conexion();
                    Assert.Equal(1, tela.Dialogos);
                }
            }
            finally
            {
                File.Delete(arquivo);
            }
        }
    }
}
