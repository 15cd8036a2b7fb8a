/*
 * Tests the community form against PostgreSQL. Each test seeds rows through its own control
 * connection, opens frmComunidade, works its controls, and then reads the tables back through that
 * same connection to see what the form wrote. The shared fixture supplies the company and login
 * ids. One test checks the support button's label for a publication the user already supports. The
 * other toggles support twice, sends feedback with the log attached, and compares the stored
 * excerpt with the tail of the newest error log file.
 */
using System.Linq;
using System.Windows.Forms;
using LANLENOR.Tests.Infra;
using LANLENOR.Visual.comunidade;
using Npgsql;
using Xunit;

namespace LANLENOR.Tests.P3
{
    public class ComunidadeTests : IClassFixture<SessaoTeste>
    {
        private readonly SessaoTeste mSessao;

        public ComunidadeTests(SessaoTeste sessao)
        {
            mSessao = sessao;
            // xUnit builds a new instance of this class for each test, while the fixture is shared
            // by the whole class, so Aplicar runs before every test and before any form is built.
            sessao.Aplicar();
        }

        /// <summary>
        /// Opens a new connection on every call and binds each (name, value) pair. It returns the
        /// first column of the first row, or null when no row comes back. INSERT … RETURNING
        /// therefore yields the new id, and COUNT(*) yields a long, which is why the asserts
        /// compare with 1L and 0L.
        /// </summary>
        private static object Controle(string sql, params (string Nome, object Valor)[] parametros)
        {
            using (var conexao = new NpgsqlConnection(SessaoTeste.ConexaoControle))
            {
                conexao.Open();
                using (var comando = new NpgsqlCommand(sql, conexao))
                {
                    foreach (var p in parametros) comando.Parameters.AddWithValue(p.Nome, p.Valor);
                    return comando.ExecuteScalar();
                }
            }
        }

        [Fact]
        public void AoAbrirOBotaoDaPublicacaoJaApoiadaOfereceRetirarOApoio()
        {
            // Em destaque e na primeira ordem: é a linha corrente ao abrir.
            int idScp = (int)Controle("INSERT INTO sia_controle_publicacao (scp_titulo, scp_resumo, scp_tipo, scp_status, scp_publicado, scp_permite_voto, scp_destaque, scp_ordem) " +
                "VALUES (@t, 'resumo', 'melhoria', 'planejado', true, true, true, -1000000) RETURNING id_scp", ("@t", Tela.Unico("APOIADA")));
            // The vote is stored under the fixture's own company and login, so when the form
            // opens, the seeded publication already counts as supported by the current user.
            Controle("INSERT INTO sia_controle_publicacao_voto (scv_fk_id_scp, scv_id_empresa, scv_id_login_password) VALUES (@s, @e, @u)",
                ("@s", idScp), ("@e", mSessao.IdEmpresa), ("@u", mSessao.IdLoginPassword));
            using (new Tela())
            {
                var form = new frmComunidade();
                form.Show();
                Tela.Processar();
                var roadmap = Tela.Campo<DataGridView>(form, "dgvRoadmap");
                // The column is found by field name and its Index is used, so column order does
                // not matter. Both sides are compared as strings because the cell value need not
                // be an int.
                Assert.Equal(idScp.ToString(), System.Convert.ToString(roadmap.CurrentRow.Cells[Tela.Campo<DataGridViewColumn>(form, "colIdScp").Index].Value));
                // The expected text comes from the translation lookup, not a literal, so the check
                // follows the active language.
                Assert.Equal(LANLENOR.Class.LanguageManager.T("frmComunidade_btnApoiar_Retirar"), Tela.Campo<Button>(form, "btnApoiar").Text);
            }
        }

        [Fact]
        public void UsuarioApoiaERetiraApoioAUmaPublicacaoEEnviaFeedbackComOLog()
        {
            // Writes a log line first, so there is log content to attach when the feedback is
            // sent; the final asserts require a non-blank excerpt.
            LANLENOR.Class.ErroHelper.RegistrarInfo("ComunidadeTests", "linha de log");
            string titulo = Tela.Unico("NOVIDADE");
            int idScp = (int)Controle("INSERT INTO sia_controle_publicacao (scp_titulo, scp_resumo, scp_tipo, scp_status, scp_publicado, scp_permite_voto) " +
                "VALUES (@t, 'resumo', 'melhoria', 'planejado', true, true) RETURNING id_scp", ("@t", titulo));
            using (var tela = new Tela())
            {
                var form = new frmComunidade();
                form.Show();
                Tela.Processar();
                var roadmap = Tela.Campo<DataGridView>(form, "dgvRoadmap");
                int coluna = Tela.Campo<DataGridViewColumn>(form, "colIdScp").Index;
                // The row is found by id, because its position depends on the other publications
                // in the table.
                int linha = Tela.Linha(roadmap, r => System.Convert.ToString(r.Cells[coluna].Value) == idScp.ToString());
                roadmap.CurrentCell = roadmap.Rows[linha].Cells[0];
                Tela.Campo<Button>(form, "btnApoiar").PerformClick();
                string votos = "SELECT COUNT(*) FROM sia_controle_publicacao_voto WHERE scv_fk_id_scp = @s AND scv_id_login_password = @u";
                // The count filters on both publication and login, so votes by other logins do not
                // change it.
                Assert.Equal(1L, Controle(votos, ("@s", idScp), ("@u", mSessao.IdLoginPassword)));
                // The row is searched again instead of reusing linha, because its index may change
                // after the first click.
                roadmap.CurrentCell = roadmap.Rows[Tela.Linha(roadmap, r => System.Convert.ToString(r.Cells[coluna].Value) == idScp.ToString())].Cells[0];
                Tela.Campo<Button>(form, "btnApoiar").PerformClick();
                Assert.Equal(0L, Controle(votos, ("@s", idScp), ("@u", mSessao.IdLoginPassword)));

                string assunto = Tela.Unico("ASSUNTO");
                Tela.Campo<TabControl>(form, "tabComunidade").SelectedTab = Tela.Campo<TabPage>(form, "tabEnviar");
                Tela.Campo<TextBox>(form, "txtAssunto").Text = assunto;
                Tela.Campo<TextBox>(form, "txtDescricao").Text = "Descricao do problema";
                Tela.Campo<CheckBox>(form, "chkIncluirLog").Checked = true;
                // The Yes answer is registered before the click that raises the prompt.
                tela.Responder(DialogResult.Yes);
                Tela.Campo<ToolStripButton>(form, "tsbAdicinar").PerformClick();
                // O trecho enviado são as últimas linhas do log de erros do dia.
                string trecho = (string)Controle("SELECT scf_log_trecho FROM sia_controle_feedback WHERE scf_assunto = @a AND scf_id_login_password = @u",
                    ("@a", assunto), ("@u", mSessao.IdLoginPassword));
                // Reads the folder under the test user's ApplicationData, where the error log
                // files are expected.
                string pasta = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "SIA", "logs");
                string log;
                // Only the end of the day's log, as the screen reads it (the log grows large).
                using (var fluxo = new System.IO.FileStream(System.IO.Directory.GetFiles(pasta, "erros-*.log").OrderBy(f => f).Last(),
                    System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
                {
                    // Reads from at most 1 MiB before the end. For example, a 3,000,000-byte file
                    // seeks to 3,000,000 − 1,048,576 = 1,951,424. For a file shorter than 1 MiB,
                    // Math.Max clamps the offset to 0 and the whole file is read.
                    fluxo.Seek(System.Math.Max(0, fluxo.Length - (1 << 20)), System.IO.SeekOrigin.Begin);
                    // Reading may start partway through a line, but only the excerpt's last line
                    // is looked for, and that line sits at the end.
                    log = new System.IO.StreamReader(fluxo).ReadToEnd();
                }
                Assert.False(string.IsNullOrWhiteSpace(trecho));
                // Trimming first drops trailing newlines, and the second Trim removes a leftover
                // '\r'. For example, "a\r\nb\r\n" becomes "a\r\nb", its last piece is "b", and "b"
                // must appear in the log tail.
                Assert.Contains(trecho.Trim().Split('\n').Last().Trim(), log);
            }
        }
    }
}
