using System;
using System.Windows.Forms;
using LANLENOR.Tests.Infra;
using Xunit;
using static LANLENOR.Tests.P5.Tela;

namespace LANLENOR.Tests.P5
{
    /// <summary>Schedule tasks screen (frmPrincipal: tsmiTarefaCronograma).</summary>
    public class TarefaCronogramaTests : IClassFixture<SessaoTeste>
    {
        public TarefaCronogramaTests(SessaoTeste sessao)
        {
            sessao.Aplicar();
        }

        private static frmTarefaCronograma Abrir()
        {
            var form = new frmTarefaCronograma();
            form.Show();
            Esperar(() => Campo<ToolStripLabel>(form, "toolStripLabel").Text == "100%");
            return form;
        }

        private static void Preencher(frmTarefaCronograma form, string id, string tarefa, string etapa)
        {
            Campo<TextBox>(form, "txtIdTarefaCronograma").Text = id;
            Campo<TextBox>(form, "txtTarefa").Text = tarefa;
            Campo<TextBox>(form, "txtEtapa").Text = etapa;
        }

        private static int IdDa(string tarefa) =>
            Convert.ToInt32(Escalar("SELECT id_tarefa_cronograma FROM tarefa_cronograma WHERE tcr_nome = @n", ("@n", tarefa)));

        [Fact]
        public void IncluiAlteraExcluiERecuperaTarefa()
        {
            string tarefa = "USINAGEM " + Marca();
            using (var form = Abrir())
            {
                Preencher(form, "", tarefa, "FABRICACAO");
                Responder(() => Campo<ToolStripButton>(form, "tsbAdicinar").PerformClick(), DialogResult.Yes);
                int id = IdDa(tarefa);
                Assert.Equal("FABRICACAO", Escalar("SELECT tcr_etapa FROM tarefa_cronograma WHERE id_tarefa_cronograma = @id", ("@id", id)));
                Esperar(() => Campo<DataGridView>(form, "dgvDatos").RowCount > 0);

                Preencher(form, id.ToString(), tarefa + " FINA", "ACABAMENTO");
                Responder(() => Campo<ToolStripButton>(form, "tsbAlterar").PerformClick(), DialogResult.Yes);
                Assert.Equal("ACABAMENTO", Escalar("SELECT tcr_etapa FROM tarefa_cronograma WHERE id_tarefa_cronograma = @id", ("@id", id)));

                Preencher(form, id.ToString(), tarefa + " FINA", "ACABAMENTO");
                Responder(() => Campo<ToolStripButton>(form, "tsbExcluir").PerformClick(), DialogResult.Yes);
                Assert.Equal(1, Escalar("SELECT tcr_excluir FROM tarefa_cronograma WHERE id_tarefa_cronograma = @id", ("@id", id)));

                Preencher(form, id.ToString(), "", "");
                Responder(() => Campo<ToolStripButton>(form, "tsbRecuperarExcluido").PerformClick(), DialogResult.Yes);
                Assert.Equal(0, Escalar("SELECT tcr_excluir FROM tarefa_cronograma WHERE id_tarefa_cronograma = @id", ("@id", id)));
            }
        }
    
        private static int Inserir(string tarefa, int excluir)
        {
            return Convert.ToInt32(Escalar(
                "INSERT INTO tarefa_cronograma (tcr_nome, tcr_etapa, tcr_comentario, tcr_ativo, tcr_excluir, tcr_fk_id_empresa, tcr_fk_id_login_password) " +
                "VALUES (@n, '', '', 1, @x, @e, @u) RETURNING id_tarefa_cronograma",
                ("@n", tarefa), ("@x", excluir), ("@e", gv.GlobalVariables.id_empresaUsuarioLogado), ("@u", gv.GlobalVariables.idUsuarioLogado)));
        }

        [Fact]
        public void NomeQuaseIgualAUmaTarefaExistenteBloqueiaAGravacao()
        {
            string tarefa = "SOLDAGEM " + Marca();
            Inserir(tarefa, 0);
            using (var form = Abrir())
            {
                Preencher(form, "", tarefa.ToLowerInvariant() + " ", "");
                Assert.False(Campo<ToolStripButton>(form, "tsbAdicinar").Enabled);

                Preencher(form, "", "PINTURA " + Marca(), "");
                Assert.True(Campo<ToolStripButton>(form, "tsbAdicinar").Enabled);
            }
        }

        [Fact]
        public void RecuperarComNomeJaEmUsoPedeNovoNome()
        {
            string tarefa = "MONTAGEM " + Marca();
            int excluida = Inserir(tarefa, 1);
            Inserir(tarefa, 0);
            using (var form = Abrir())
            {
                Preencher(form, excluida.ToString(), "", "");
                Responder(() => Campo<ToolStripButton>(form, "tsbRecuperarExcluido").PerformClick(), DialogResult.Yes, tarefa + " B");

                Assert.Equal(tarefa + " B", Escalar("SELECT tcr_nome FROM tarefa_cronograma WHERE id_tarefa_cronograma = @id AND tcr_excluir = 0", ("@id", excluida)));
            }
        }
    }
}
