/*
 * Checks that the device model picker does not hand back an inactive model. The test seeds a
 * device type and an inactive model named with a random mark, opens frmModeloDispositivo filtered
 * to that type, searches for the mark and sends Return on the only row. Escolher passes
 * Roteiro.Rodar the ShowDialog call and a sequence of steps, and records any ClientSelected event
 * raised. The test expects none.
 */
using System;
using System.Windows.Forms;
using LANLENOR.Tests.Infra;
using Npgsql;
using Xunit;

namespace LANLENOR.Tests.P6
{
    public class CatalogoTests : IClassFixture<SessaoTeste>
    {
        private readonly SessaoTeste mSessao;

        public CatalogoTests(SessaoTeste sessao) { mSessao = sessao; }

        internal static int Inserir(string sql, params object[] valores) => Convert.ToInt32(Roteiro.Valor(sql, valores));
        internal static int NovoTipo(string nome, int ativar = 1) =>
            Inserir("INSERT INTO tipo_dispositivo (td_nome, td_ativar, td_excluir) VALUES (@p0, @p1, 0) RETURNING id_tipo_dispositivo", nome, ativar);

        /// <summary>
        /// ativar defaults to 1; the test passes 0 to seed a model that must not be chosen.
        /// </summary>
        internal static int NovoModelo(string nome, int tipo, short entradas, int ativar = 1) =>
            Inserir("INSERT INTO modelo_dispositivo (md_nome, md_fk_id_tipo_dispositivo, md_quantidade_entradas, md_ativar, md_excluir) " +
                    "VALUES (@p0, @p1, @p2, @p3, 0) RETURNING id_modelo_dispositivo", nome, tipo, entradas, ativar);

        /// <summary>The model picker, opened as the registration screen opens it, filtered by the type and searched by name.</summary>
        private static JanelaCatalogo4X.ClientSelectedEventArgs Escolher(int idTipo, string busca, Func<JanelaCatalogo4X, bool> escolher)
        {
            // Stays null unless ClientSelected fires while the dialog is open.
            JanelaCatalogo4X.ClientSelectedEventArgs escolhido = null;
            using (var janela = new frmModeloDispositivo { ChildFormOpacity = 1.0 })
            {
                // The type filter is set before the dialog is shown.
                janela.FiltroIdTipo = idTipo;
                janela.ClientSelected += (_, ev) => escolhido = ev;
                DataGridView grade = Roteiro.Campo<DataGridView>(janela, "dgvDatos");
                // The steps given after ShowDialog are, in this order: rows listed, search text
                // typed, the caller's choice made, and the window closed if still visible.
                Roteiro.Rodar(() => janela.ShowDialog(),
                    () => grade.RowCount > 0,
                    () => { Roteiro.Campo<TextBox>(janela, "txt_buscar").Text = busca; return true; },
                    () => escolher(janela),
                    () => { if (janela.Visible) janela.Close(); return true; });
            }
            return escolhido;
        }

        [Fact]
        public void ModeloInativoNaoEEscolhido()
        {
            // Called inside the test here, since this class's constructor does not call it.
            mSessao.Aplicar();
            // The mark appears in both names, so the search finds only this run's rows.
            string marca = Guid.NewGuid().ToString("N").Substring(0, 8);
            int tipo = NovoTipo("Tipo " + marca);
            NovoModelo("Inativo " + marca, tipo, 1, ativar: 0);

            var escolhido = Escolher(tipo, marca, janela =>
            {
                DataGridView grade = Roteiro.Campo<DataGridView>(janela, "dgvDatos");
                // Returns false unless exactly one row is listed.
                if (grade.RowCount != 1) return false;
                grade.CurrentCell = grade.Rows[0].Cells[0];
                // Return goes straight to AoTeclarNaLista on the first cell; for an inactive model
                // this is expected to raise no ClientSelected.
                Roteiro.Chamar(janela, "AoTeclarNaLista", grade, new KeyEventArgs(Keys.Return));
                return true;
            });

            Assert.Null(escolhido);
        }
    }
}
