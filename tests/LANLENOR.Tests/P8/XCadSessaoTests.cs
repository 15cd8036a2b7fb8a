using System;
using System.IO;
using System.Threading;
using _4XCAD;
using Xunit;

namespace LANLENOR.Tests.P8
{
    // The CAD link against the helper stand-in (stubs/4xcad-runtime, copied to <bin>/4xcad/bin).
    public class XCadSessaoTests
    {
        // Until Class/ServicosHospedeiro4XCad is in the build: the host the session needs installed.
        private sealed class Hospedeiro : I4XCadHospedeiro
        {
            public void CadastrarDispositivo(DispositivoSonda4XCad sonda) { }
            public void MostrarResultados(DispositivoSonda4XCad sonda) { }
            public int ExcluirDispositivo(string fileId, string sondaId) { return 0; }
            public void ArquivoGuardado(string caminho, string fileId) { }
            public string IdiomaAtual { get { return ""; } }
            public string TemaAtual { get { return "claro"; } }
            public string NomeUsuario { get { return "teste"; } }
            public void RegistrarErro(Exception erro, string contexto) { }
        }

        private static void Esperar(Func<bool> condicao, string oQue)
        {
            for (int i = 0; i < 200 && !condicao(); i++) { Thread.Sleep(50); }
            Assert.True(condicao(), oQue);
        }

        [Fact]
        public void PedirPecaTrazAsMalhasEAsSondasDoCadEFechaASessao()
        {
            PecaXCad recebida = null;
            EventHandler<PecaXCadEventArgs> aoChegar = (s, e) => recebida = e.Peca;
            XCadSessao.PecaPronta += aoChegar;
            Servicos4XCad.Atual = new Hospedeiro();
            try
            {
                XCadSessao sessao = XCadSessao.AbrirOuAtivar(null);
                Esperar(() => sessao.Conectado, "hello");
                string pasta = Path.Combine(Path.GetTempPath(), "p8-peca-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(pasta);

                Assert.True(sessao.PedirPeca("arquivo-1", "pedido1", pasta));
                Esperar(() => recebida != null, "peca.pronta");

                Assert.Equal("pedido1", recebida.Pedido);
                Assert.Equal("", recebida.Erro);
                Peca3D.MalhaStl malha = Peca3D.MalhaStl.Ler(Path.Combine(pasta, recebida.Malhas[0].Arquivo));
                Assert.Equal(12, malha.QuantosTriangulos);
                Assert.Equal(2, recebida.Sondas.Count);
                Assert.Equal(new[] { 0.0, 0, 1 }, recebida.Sondas[0].Normal);

                Assert.True(XCadSessao.PedirFechamento());
                Assert.Null(XCadSessao.Atual);
            }
            finally
            {
                XCadSessao.PecaPronta -= aoChegar;
                if (XCadSessao.Atual != null) { XCadSessao.Atual.Dispose(); }
            }
        }
    }
}
