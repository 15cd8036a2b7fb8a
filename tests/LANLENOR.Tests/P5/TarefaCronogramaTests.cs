/*
 * Drives the schedule task window and checks tarefa_cronograma after each action. Forms are opened
 * with Abrir, which waits for the load label, and filled with Preencher. An empty id box means a
 * new task, while a typed id targets an existing one, as recovery does. IdDa finds a task by name,
 * and each test makes names unique with Marca. The cases cover the full life of a task, a delete
 * after clearing, the near-duplicate name check that disables Add, and recovery under a name
 * already in use.
 */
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
        private readonly SessaoTeste mSessao;

        /// <summary>
        /// xUnit creates a new instance per test with the shared fixture, so the session is applied
        /// before each test.
        /// </summary>
        public TarefaCronogramaTests(SessaoTeste sessao)
        {
            mSessao = sessao;
            sessao.Aplicar();
        }

        /// <summary>
        /// Returns only once toolStripLabel reads 100%, so the grid is loaded before rows are
        /// clicked.
        /// </summary>
        private static frmTarefaCronograma Abrir()
        {
            var form = new frmTarefaCronograma();
            form.Show();
            Esperar(() => Campo<ToolStripLabel>(form, "toolStripLabel").Text == "100%");
            return form;
        }

        /// <summary>
        /// Sets the id, name and stage together, so a call also clears every box passed as empty.
        /// </summary>
        private static void Preencher(frmTarefaCronograma form, string id, string tarefa, string etapa)
        {
            Campo<TextBox>(form, "txtIdTarefaCronograma").Text = id;
            Campo<TextBox>(form, "txtTarefa").Text = tarefa;
            Campo<TextBox>(form, "txtEtapa").Text = etapa;
        }

        /// <summary>
        /// Looks the task up by name, which is why every test builds its names with Marca.
        /// </summary>
        private static int IdDa(string tarefa) =>
            Convert.ToInt32(Escalar("SELECT id_tarefa_cronograma FROM tarefa_cronograma WHERE tcr_nome = @n", ("@n", tarefa)));

        [Fact]
        public void IncluiAlteraExcluiERecuperaTarefa()
        {
            string tarefa = "USINAGEM " + Marca();
            using (var form = Abrir())
            {
                // An empty id makes Add create a new task.
                Preencher(form, "", tarefa, "FABRICACAO");
                Responder(() => Campo<ToolStripButton>(form, "tsbAdicinar").PerformClick(), DialogResult.Yes);
                int id = IdDa(tarefa);
                Assert.Equal("FABRICACAO", Escalar("SELECT tcr_etapa FROM tarefa_cronograma WHERE id_tarefa_cronograma = @id", ("@id", id)));

                // Sequence left empty (stored as 0): clicking the row must not bring back a "0" the save refuses.
                ClicarLinha(form, "dgvDatos", "Id", id);
                // Only the stage changes; the other values come from the clicked row.
                Campo<TextBox>(form, "txtEtapa").Text = "ACABAMENTO";
                Responder(() => Campo<ToolStripButton>(form, "tsbAlterar").PerformClick(), DialogResult.Yes);
                Assert.Equal("ACABAMENTO", Escalar("SELECT tcr_etapa FROM tarefa_cronograma WHERE id_tarefa_cronograma = @id", ("@id", id)));

                ClicarLinha(form, "dgvDatos", "Id", id);
                Responder(() => Campo<ToolStripButton>(form, "tsbExcluir").PerformClick(), DialogResult.Yes);
                // Deleting flags tcr_excluir with 1 and keeps the row.
                Assert.Equal(1, Escalar("SELECT tcr_excluir FROM tarefa_cronograma WHERE id_tarefa_cronograma = @id", ("@id", id)));

                // Recovery is aimed by typing the id with name and stage empty, not by clicking a
                // row.
                Preencher(form, id.ToString(), "", "");
                Responder(() => Campo<ToolStripButton>(form, "tsbRecuperarExcluido").PerformClick(), DialogResult.Yes);
                Assert.Equal(0, Escalar("SELECT tcr_excluir FROM tarefa_cronograma WHERE id_tarefa_cronograma = @id", ("@id", id)));
            }
        }
    
        [Fact]
        public void ComOIdLimpoExcluirNaoApagaATarefaEscolhidaAntes()
        {
            string tarefa = "RETIFICA " + Marca();
            int id = Tarefa(mSessao, tarefa);
            using (var form = Abrir())
            {
                ClicarLinha(form, "dgvDatos", "Id", id);
                // After clearing, the id box stays empty and a different name is typed. The
                // delete, answered with Yes and then OK, must leave the earlier task unflagged.
                Campo<ToolStripButton>(form, "tsbClearUpload").PerformClick();
                Preencher(form, "", "OUTRA " + Marca(), "");
                Responder(() => Campo<ToolStripButton>(form, "tsbExcluir").PerformClick(), DialogResult.Yes, DialogResult.OK);
                Assert.Equal(0, Escalar("SELECT tcr_excluir FROM tarefa_cronograma WHERE id_tarefa_cronograma = @id", ("@id", id)));
            }
        }

        [Fact]
        public void NomeQuaseIgualAUmaTarefaExistenteBloqueiaAGravacao()
        {
            string tarefa = "SOLDAGEM " + Marca();
            Tarefa(mSessao, tarefa);
            using (var form = Abrir())
            {
                // Lower case plus a trailing space still counts as the same name, so Add is
                // disabled without any click. A fresh name enables it again.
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
            // Two tasks share the name, and the first one is the task being recovered.
            int excluida = Tarefa(mSessao, tarefa, 1);
            Tarefa(mSessao, tarefa);
            using (var form = Abrir())
            {
                Preencher(form, excluida.ToString(), "", "");
                // The reply supplies the new name.
                Responder(() => Campo<ToolStripButton>(form, "tsbRecuperarExcluido").PerformClick(), DialogResult.Yes, tarefa + " B");

                // The query also requires tcr_excluir = 0, so a match proves both the rename and
                // the recovery.
                Assert.Equal(tarefa + " B", Escalar("SELECT tcr_nome FROM tarefa_cronograma WHERE id_tarefa_cronograma = @id AND tcr_excluir = 0", ("@id", excluida)));
            }
        }
    }
}
