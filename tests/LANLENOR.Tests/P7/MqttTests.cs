/*
 * Drives frmMQTT through a client's whole lifecycle, and through a recovery that meets a name
 * clash, checking each step against table client with direct SQL. Every command first selects the
 * client's grid row with Escolher, then uses Comando, which queues a Yes answer and clicks the
 * toolbar button. Each test calls mSessao.Aplicar before opening the form and uses a random
 * eight-character name, so rows from other runs cannot match.
 */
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
        /// Appends the FROM and WHERE clause to the given select list and returns the first column
        /// of the first matching row, or null when no client has that name. A fresh connection per
        /// call reads what the form has committed.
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
            DataGridViewRow linha = grade.Rows.Cast<DataGridViewRow>().First(l => (string)l.Cells["Cliente"].Value == nome);
            // Column index 1 and the matched row's index are passed, the same as a click on that
            // row's second cell.
            Tela.Chamar(tela, "dgvDatos_CellClick", grade, new DataGridViewCellEventArgs(1, linha.Index));
        }

        private static void Comando(frmMQTT tela, string botao)
        {
            // The answer is queued before the click because the button's handler shows a
            // confirmation.
            Tela.Responder(DialogResult.Yes);
            Tela.Campo<ToolStripButton>(tela, botao).PerformClick();
        }

        [Fact]
        public void ClienteEAdicionadoAlteradoExcluidoRecuperadoEExcluidoDefinitivamente()
        {
            mSessao.Aplicar();
            string nome = "MQTT " + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpper(), novo = nome + " B";
            using (var tela = new frmMQTT())
            {
                tela.Show();
                // The name is typed in lower case, but every lookup uses the upper-case name, so
                // the asserts pass only if adding stores the name upper-cased.
                Tela.Campo<TextBox>(tela, "txtDescricao").Text = nome.ToLower();
                Comando(tela, "tsbAdicinar");
                Assert.Equal(mSessao.IdEmpresa, Convert.ToInt32(Cliente("SELECT cli_fk_empresa", nome)));

                Escolher(tela, nome);
                Tela.Campo<TextBox>(tela, "txtDescricao").Text = novo;
                Comando(tela, "tsbAlterar");
                Assert.NotNull(Cliente("SELECT cli_id_client", novo));

                Escolher(tela, novo);
                Comando(tela, "tsbExcluir");
                // After a soft delete, cli_excluir holds 1, and recovery puts it back to 0.
                Assert.Equal(1, Convert.ToInt32(Cliente("SELECT cli_excluir", novo)));

                Escolher(tela, novo);
                Comando(tela, "tsbRecuperarExcluido");
                Assert.Equal(0, Convert.ToInt32(Cliente("SELECT cli_excluir", novo)));

                Escolher(tela, novo);
                Comando(tela, "tsbExcluirPerm");
                // The permanent delete removes the row, so the scalar lookup returns null.
                Assert.Null(Cliente("SELECT cli_id_client", novo));
            }
        }

        [Fact]
        public void ClienteExcluidoComNomeEmUsoNaoEApagadoDeVezComVinculos()
        {
            mSessao.Aplicar();
            string nome = "MQTT " + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpper();
            int excluido;
            using (var bd = new NpgsqlConnection(SessaoTeste.ConexaoPrincipal))
            {
                bd.Open();
                // A deleted client and an active one of the same name; a product code still points at the deleted one.
                var comando = new NpgsqlCommand("WITH c AS (INSERT INTO client (cli_nome, cli_unidade, cli_ativo, cli_excluir, cli_fk_empresa, cli_fk_id_login_password) " +
                    "VALUES (@n, 'U', 1, 1, @e, @u), (@n, 'U', 1, 0, @e, @u) RETURNING cli_id_client, cli_excluir) INSERT INTO codigo_produto " +
                    "(cp_codigo_produto_1, cp_fk_id_cliente, cp_fk_id_company, cp_ativo, cp_excluir) SELECT 'C', cli_id_client, @e, 1, 0 FROM c WHERE cli_excluir = 1 RETURNING cp_fk_id_cliente", bd);
                comando.Parameters.AddWithValue("n", nome);
                comando.Parameters.AddWithValue("e", mSessao.IdEmpresa);
                comando.Parameters.AddWithValue("u", mSessao.IdLoginPassword);
                // Only the row inserted with cli_excluir = 1 gets a product code, so the scalar
                // returned is the deleted client's id.
                excluido = Convert.ToInt32(comando.ExecuteScalar());
            }
            using (var tela = new frmMQTT())
            {
                tela.Show();
                DataGridView grade = Tela.Campo<DataGridView>(tela, "dgvDatos");
                // The row is found by Id, because both clients have the same name.
                DataGridViewRow linha = grade.Rows.Cast<DataGridViewRow>().First(l => Convert.ToInt32(l.Cells["Id"].Value) == excluido);
                Tela.Chamar(tela, "dgvDatos_CellClick", grade, new DataGridViewCellEventArgs(1, linha.Index));
                // Not recovered under another name; deleted for good, which the product code's link refuses.
                Tela.Responder(DialogResult.No, DialogResult.Yes, DialogResult.OK);
                Tela.Campo<ToolStripButton>(tela, "tsbRecuperarExcluido").PerformClick();
            }
            // The deleted row is listed first in VALUES and so has the lower id; if the permanent
            // delete had gone through, MIN would give the active client's id instead.
            Assert.Equal(excluido, Convert.ToInt32(Cliente("SELECT MIN(cli_id_client)", nome)));
        }
    }
}
