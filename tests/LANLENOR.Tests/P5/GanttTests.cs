/*
 * Runs one end-to-end scenario on the Gantt schedule screen. The test seeds a client, purchase
 * order, product and two tasks straight in the database, installs ServicosHospedeiroGantt as
 * ServicosGantt.Atual, and drives frmGraficoGantt by clicking its tool buttons through
 * Tela.Responder, answering each picker window with a row choice. After the first save it reads
 * back the version, task, precedence and resource rows with SQL and checks that the grids show
 * them. It then publishes the version, toggles its visibility and saves again, expecting a new
 * version number.
 */
using System;
using System.Windows.Forms;
using Braincase.GanttChart;
using LANLENOR.Class;
using LANLENOR.Tests.Infra;
using Xunit;
using static LANLENOR.Tests.P5.Tela;

namespace LANLENOR.Tests.P5
{
    /// <summary>Gantt chart (frmPrincipal: tsmiGanttChart) over ServicosHospedeiroGantt.</summary>
    public class GanttTests : IClassFixture<SessaoTeste>
    {
        /// <summary>
        /// Shared across the class through xUnit's IClassFixture; supplies the company and login
        /// ids that every seeded row and assertion uses.
        /// </summary>
        private readonly SessaoTeste mSessao;

        public GanttTests(SessaoTeste sessao)
        {
            mSessao = sessao;
            // xUnit builds a new test-class instance per test, so Aplicar runs before every test,
            // not once per fixture.
            sessao.Aplicar();
        }

        [Fact]
        public void GravaPublicaEReabreVersaoDoCronogramaDeUmProduto()
        {
            int ordem = Ordem(mSessao, Cliente(mSessao));
            int produto = Produto(mSessao, ordem, "EIXO");
            // Marca adds a random eight-character suffix so task names don't clash between runs;
            // the precedence check below reads only the first word.
            int corte = Tarefa(mSessao, "CORTE " + Marca());
            int solda = Tarefa(mSessao, "SOLDA " + Marca());

            // Both are set before the form is created and shown, so the screen finds the host
            // services already in place.
            CompatibilidadeArquivosSalvos.Registrar();
            ServicosGantt.Atual = new ServicosHospedeiroGantt();
            using (var form = new frmGraficoGantt())
            {
                form.Show();
                // The order picker opens first and the product picker second; Responder hands out
                // answers in the order windows appear, so these two Escolher answers must stay in
                // this order.
                Responder(() => Campo<ToolStripButton>(form, "tsbOrdemCompra").PerformClick(),
                    Escolher("dgvDatos", "id_ordem_compra", ordem), Escolher("dgvDatos", "id_produto_ordem_compra", produto));
                // No answers are given: any modal box this click shows is cancelled by Responder
                // and recorded as "(extra)", and the returned list is not checked.
                Responder(() => Campo<ToolStripButton>(form, "tsbNovaVersao").PerformClick());
                // CORTE is added before SOLDA, and the precedence assertion below expects SOLDA to
                // be the dependent task, so this order is part of what is tested.
                Responder(() => Campo<ToolStripButton>(form, "tsbTarefa").PerformClick(), Escolher("dgvDatos", "Id", corte));
                Responder(() => Campo<ToolStripButton>(form, "tsbTarefa").PerformClick(), Escolher("dgvDatos", "Id", solda));
                Responder(() => Campo<ToolStripButton>(form, "tsbResponsaveis").PerformClick(), (Action<Form>)(janela =>
                {
                    DataGridView usuarios = Campo<DataGridView>(janela, "dgvDatos");
                    // Waits with the message loop running until the user grid has rows, since it
                    // may still be empty when the window first becomes visible.
                    Esperar(() => usuarios.RowCount > 0);
                    usuarios.ClearSelection();
                    foreach (DataGridViewRow linha in usuarios.Rows)
                        linha.Selected = Convert.ToInt32(linha.Cells["ColId"].Value) == mSessao.IdLoginPassword;
                    // Return is delivered by calling the multi-select key handler through
                    // reflection rather than through a real key press.
                    Chamar(janela, "dgvDatos_KeyDownSelecaoMultipla", usuarios, new KeyEventArgs(Keys.Return));
                }));
                Campo<TextBox>(form, "txtComentario").Text = "primeiro plano";
                Responder(() => Campo<ToolStripButton>(form, "tsbGravar").PerformClick());

                // If no row matched, ExecuteScalar would give null and Convert.ToInt32 would turn
                // it into 0, so the later queries would simply find nothing.
                int versao = Id("SELECT v.id_cronograma_versao FROM cronograma_versao v JOIN cronograma c ON c.id_cronograma = v.crv_fk_id_cronograma " +
                    "WHERE c.crg_fk_id_produto_ordem_compra = @p AND v.crv_numero_versao = 1", ("@p", produto));
                // PostgreSQL returns COUNT(*) as bigint, hence 2L: one row each for CORTE and
                // SOLDA.
                Assert.Equal(2L, Escalar("SELECT COUNT(*) FROM cronograma_versao_tarefa WHERE cvt_fk_id_cronograma_versao = @v AND cvt_fk_id_company = @e", ("@v", versao), ("@e", mSessao.IdEmpresa)));
                // split_part drops the random suffix; the join on cvp_indice_dependente =
                // cvt_indice_local finds the task recorded as a dependent.
                Assert.Equal("SOLDA", Escalar("SELECT split_part(t.cvt_nome, ' ', 1) FROM cronograma_versao_tarefa t JOIN cronograma_versao_precedente p " +
                    "ON p.cvp_fk_id_cronograma_versao = t.cvt_fk_id_cronograma_versao AND p.cvp_indice_dependente = t.cvt_indice_local WHERE t.cvt_fk_id_cronograma_versao = @v", ("@v", versao)));
                Assert.Equal(mSessao.IdLoginPassword, Escalar("SELECT cvr_fk_id_login_password FROM cronograma_versao_recurso WHERE cvr_fk_id_cronograma_versao = @v", ("@v", versao)));
                // The saved version is listed and opened again from the database with its tasks.
                Assert.Equal(2, Campo<DataGridView>(form, "dgvTarefas").RowCount);
                Assert.Equal(1, Campo<DataGridView>(form, "dgvVersoes").RowCount);

                Responder(() => Campo<ToolStripButton>(form, "tsbPublicar").PerformClick());
                // Assert.Equal(1, object) compares a boxed int with the column value, so it passes
                // only if the driver returns the column as a 32-bit integer.
                Assert.Equal(1, Escalar("SELECT crv_publicado FROM cronograma_versao WHERE id_cronograma_versao = @v", ("@v", versao)));
                Responder(() => Campo<ToolStripButton>(form, "tsbVisibilidade").PerformClick());
                // After the visibility toggle the test expects the version to be marked inactive.
                Assert.Equal(0, Escalar("SELECT crv_ativo FROM cronograma_versao WHERE id_cronograma_versao = @v", ("@v", versao)));

                // A published version is not saved over: the next save is version 2.
                Responder(() => Campo<ToolStripButton>(form, "tsbGravar").PerformClick());
                Assert.Equal(2, Escalar("SELECT MAX(v.crv_numero_versao) FROM cronograma_versao v JOIN cronograma c ON c.id_cronograma = v.crv_fk_id_cronograma " +
                    "WHERE c.crg_fk_id_produto_ordem_compra = @p", ("@p", produto)));
            }
        }
    }
}
