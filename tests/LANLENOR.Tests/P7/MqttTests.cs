using System;
using System.Linq;
using System.Windows.Forms;
using LANLENOR.Tests.Infra;
using Npgsql;
using Xunit;

namespace LANLENOR.Tests.P7
{
    /// <summary>frmMQTT, the hidden test menu's copy of the client screen over table client.</summary>
    public class MqttTests : IClassFixture<SessaoTeste>
    {
        private readonly SessaoTeste mSessao;

        public MqttTests(SessaoTeste sessao) { mSessao = sessao; }

        /// <summary>
        /// The caller supplies the SELECT part. ExecuteScalar returns null when no client has that
        /// name.
        /// </summary>
        private static object Cliente(string sql, string nome)
        {
            using (var bd = new NpgsqlConnection(SessaoTeste.ConexaoPrincipal))
            {
                bd.Open();
                var comando = new NpgsqlCommand(sql + " FROM client WHERE cli_nome = @nome", bd);
                comando.Parameters.AddWithValue("nome", nome);
                return comando.ExecuteScalar();
            }
        }

        /// <summary>Clicks the client's row, as the user picks it before each command.</summary>
        private static void Escolher(frmMQTT tela, string nome)
        {
            DataGridView grade = Tela.Campo<DataGridView>(tela, "dgvDatos");
            // First throws if the client is not in the grid.
            DataGridViewRow linha = grade.Rows.Cast<DataGridViewRow>().First(l => (string)l.Cells["Cliente"].Value == nome);
            // The cell-click handler is called directly, on column 1 of the client's row.
            Tela.Chamar(tela, "dgvDatos_CellClick", grade, new DataGridViewCellEventArgs(1, linha.Index));
        }

        private static void Comando(frmMQTT tela, string botao)
        {
            Tela.Responder(DialogResult.Yes);
            Tela.Campo<ToolStripButton>(tela, botao).PerformClick();
        }

        [Fact]
        public void ClienteEAdicionadoAlteradoExcluidoRecuperadoEExcluidoDefinitivamente()
        {
            mSessao.Aplicar();
            // The name is typed in lower case but looked up in upper case, so adding is expected
            // to store it upper-cased. novo is upper case too.
            string nome = "MQTT " + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpper(), novo = nome + " B";
            using (var tela = new frmMQTT())
            {
                tela.Show();
                Tela.Campo<TextBox>(tela, "txtDescricao").Text = nome.ToLower();
                Comando(tela, "tsbAdicinar");
                // A new client belongs to the session's company.
                Assert.Equal(mSessao.IdEmpresa, Convert.ToInt32(Cliente("SELECT cli_fk_empresa", nome)));

                Escolher(tela, nome);
                Tela.Campo<TextBox>(tela, "txtDescricao").Text = novo;
                Comando(tela, "tsbAlterar");
                Assert.NotNull(Cliente("SELECT cli_id_client", novo));

                Escolher(tela, novo);
                Comando(tela, "tsbExcluir");
                Assert.Equal(1, Convert.ToInt32(Cliente("SELECT cli_excluir", novo)));

                // The row is picked again before every command, as the user would.
                Escolher(tela, novo);
                Comando(tela, "tsbRecuperarExcluido");
                Assert.Equal(0, Convert.ToInt32(Cliente("SELECT cli_excluir", novo)));

                Escolher(tela, novo);
                Comando(tela, "tsbExcluirPerm");
                // A permanent delete removes the row, so the lookup returns null.
                Assert.Null(Cliente("SELECT cli_id_client", novo));
            }
        }
    }
}
