/*
 * Drives frmPerfilAlerta through Tela against the database of the shared SessaoTeste fixture.
 * Tests add and rename a profile through the toolbar, try a permanent deletion while a device
 * record refers to the profile, then soft-delete, recover and permanently delete it, and check the
 * picker mode lists only active profiles. Helpers either fill or select on the form (Preencher,
 * Selecionar) or read and write rows directly (Tela.Valor, CriarPerfil, Coluna). Each test calls
 * _sessao.Aplicar first and uses random title suffixes so rows from other runs don't match.
 */
using System;
using System.Collections;
using System.Linq;
using System.Windows.Forms;
using LANLENOR.Tests.Infra;
using Xunit;

namespace LANLENOR.Tests.P8
{
    public class PerfilAlertaTests : IClassFixture<SessaoTeste>
    {
        private readonly SessaoTeste _sessao;

        public PerfilAlertaTests(SessaoTeste sessao)
        {
            _sessao = sessao;
        }

        // Opened as frmPrincipal's "Perfis de alerta" opens it, after the first load.
        private static Tela Abrir(frmPerfilAlerta form)
        {
            var tela = new Tela(form);
            form.Show();
            // The form loads asynchronously; fields are only touched once the load flag is down
            // and permissions are ready.
            tela.Esperar(() => !tela.Campo<bool>("mCarregando") && tela.Campo<bool>("mPermissaoPronta"), "carga");
            return tela;
        }

        /// <summary>
        /// One level name per row of mLinhas, by index, so niveis needs at least as many entries as
        /// the form has rows.
        /// </summary>
        private static void Preencher(Tela tela, string titulo, params string[] niveis)
        {
            tela.Campo<TextBox>("txtTitulo").Text = titulo;
            var linhas = tela.Campo<IList>("mLinhas");
            for (int i = 0; i < linhas.Count; i++)
                ((TextBox)Tela.Membro(linhas[i], "Nome")).Text = niveis[i];
        }

        /// <summary>
        /// Searches by the numeric id, then picks the row whose first cell equals that profile's
        /// title; First throws if no such row appears.
        /// </summary>
        private static void Selecionar(Tela tela, int id)
        {
            tela.Campo<TextBox>("txt_buscar").Text = id.ToString();
            tela.Esperar(() => tela.Campo<DataGridView>("dgvDatos").RowCount > 0, "busca");
            var grade = tela.Campo<DataGridView>("dgvDatos");
            int linha = Enumerable.Range(0, grade.RowCount).First(i => Equals(grade.Rows[i].Cells[0].Value, TituloDe(id)));
            grade.CurrentCell = grade.Rows[linha].Cells[0];
            grade.Rows[linha].Selected = true;
        }

        /// <summary>
        /// ExecuteScalar returns null when no row matches, which the cast keeps as null.
        /// </summary>
        private static string TituloDe(int id) => (string)Tela.Valor("SELECT pa_titulo FROM perfil_alerta WHERE id_perfil_alerta = @id", ("id", id));

        private static int IdDe(string titulo) => Convert.ToInt32(Tela.Valor(
            "SELECT id_perfil_alerta FROM perfil_alerta WHERE pa_titulo = @t", ("t", titulo)));

        // A profile as a user leaves it: two levels, in the session's company.
        private int CriarPerfil(string titulo, int excluir = 0)
        {
            // Written straight to the database, bypassing the form; excluir 1 gives a profile
            // already soft-deleted.
            int id = Convert.ToInt32(Tela.Valor(
                "INSERT INTO perfil_alerta (pa_titulo, pa_excluir, pa_id_usuario, pa_fk_id_company) VALUES (@t, @x, @u, @e) RETURNING id_perfil_alerta",
                ("t", titulo), ("x", excluir), ("u", _sessao.IdLoginPassword), ("e", _sessao.IdEmpresa)));
            // Two levels: "Bom" from 0 % and "Ruim" from 70 %.
            Tela.Valor("INSERT INTO perfil_alerta_nivel (pan_fk_id_perfil_alerta, pan_ordem, pan_nome, pan_inicio_percentual, pan_cor) " +
                "VALUES (@id, 1, 'Bom', 0, '#1F9D63'), (@id, 2, 'Ruim', 70, '#C42B1C')", ("id", id));
            return id;
        }

        /// <summary>
        /// The column name is pasted into the SQL text; the result is null once the row is gone,
        /// which the deletion test waits for.
        /// </summary>
        private static object Coluna(string coluna, int id) =>
            Tela.Valor("SELECT " + coluna + " FROM perfil_alerta WHERE id_perfil_alerta = @id", ("id", id));

        [Fact]
        public void AdicionarGravaOPerfilComSeusNiveisEAlterarMudaOTitulo()
        {
            _sessao.Aplicar();
            // The "PA" prefix plus 8 hex digits gives a title no other run shares.
            string titulo = "PA" + Guid.NewGuid().ToString("N").Substring(0, 8);
            using (Tela tela = Abrir(new frmPerfilAlerta()))
            {
                Preencher(tela, titulo, "Bom", "Olhar", "Trocar", "Parar");
                // Yes answers the confirmation the add button opens.
                tela.Clicar("tsbAdicinar", DialogResult.Yes);
                // mAtual becomes non-null once the saved profile is loaded back into the form.
                tela.Esperar(() => tela.Campo<object>("mAtual") != null && !tela.Campo<bool>("mCarregando"), "gravar");

                int id = IdDe(titulo);
                Assert.Equal(_sessao.IdEmpresa, Convert.ToInt32(Tela.Valor("SELECT pa_fk_id_company FROM perfil_alerta WHERE id_perfil_alerta = @id", ("id", id))));
                Assert.Equal("Bom,Olhar,Trocar,Parar", Tela.Valor(
                    "SELECT string_agg(pan_nome, ',' ORDER BY pan_ordem) FROM perfil_alerta_nivel WHERE pan_fk_id_perfil_alerta = @id", ("id", id)));
                Assert.Equal(titulo, tela.Campo<TextBox>("txtTitulo").Text);

                // Alterar only becomes usable once the saved record is shown.
                tela.Esperar(() => tela.Campo<ToolStripItem>("tsbAlterar").Enabled, "ficha");
                // Same suffix with "PE" in place of "PA", so the update is found by id, not by
                // title.
                tela.Campo<TextBox>("txtTitulo").Text = "PE" + titulo.Substring(2);
                tela.Clicar("tsbAlterar", DialogResult.Yes);
                tela.Esperar(() => Equals(Coluna("pa_titulo", id), "PE" + titulo.Substring(2)), "alterar");
                // Every message box met a queued answer, none was closed by default.
                Assert.Equal(0, tela.DialogosSemResposta);
            }
        }
    

        [Fact]
        public void ExcluirPermanenteERecusadoEnquantoUmCadastroUsaOPerfilEExcluirRecuperaVoltam()
        {
            _sessao.Aplicar();
            int id = CriarPerfil("PB" + Guid.NewGuid().ToString("N").Substring(0, 8));
            // A live device record pointing at the profile is what blocks the permanent deletion
            // below.
            int registro = Convert.ToInt32(Tela.Valor(
                "INSERT INTO registro_dispositivo (rd_id_empresa, rd_excluir, rd_id_perfil_alerta) VALUES (@e, false, @id) RETURNING rd_id_registro_dispositivo",
                ("e", _sessao.IdEmpresa), ("id", id)));
            using (Tela tela = Abrir(new frmPerfilAlerta()))
            {
                Selecionar(tela, id);
                tela.Clicar("tsbExcluirPerm", DialogResult.OK);
                // The refusal appears as exactly one message box, answered with OK, and the row
                // stays.
                Assert.Single(tela.Textos);
                // count(*) comes back as a long, hence 1L.
                Assert.Equal(1L, Tela.Valor("SELECT count(*) FROM perfil_alerta WHERE id_perfil_alerta = @id", ("id", id)));

                Tela.Valor("DELETE FROM registro_dispositivo WHERE rd_id_registro_dispositivo = @r", ("r", registro));
                // Plain delete is soft: it sets pa_excluir to 1 and keeps the row.
                tela.Clicar("tsbExcluir", DialogResult.Yes);
                tela.Esperar(() => Equals(Coluna("pa_excluir", id), 1), "excluir");
                // The form reloads after each action; recovery is only clicked once reloading ends
                // and its button is enabled.
                tela.Esperar(() => !tela.Campo<bool>("mCarregando") && tela.Campo<ToolStripItem>("tsbRecuperarExcluido").Enabled, "recarga");
                tela.Clicar("tsbRecuperarExcluido", DialogResult.Yes);
                tela.Esperar(() => Equals(Coluna("pa_excluir", id), 0), "recuperar");
                tela.Esperar(() => !tela.Campo<bool>("mCarregando") && tela.Campo<ToolStripItem>("tsbExcluirPerm").Enabled, "recarga");
                tela.Clicar("tsbExcluirPerm", DialogResult.Yes);
                // Permanent deletion removes the row itself, so Coluna returns null, and its
                // levels go with it.
                tela.Esperar(() => Coluna("id_perfil_alerta", id) == null, "excluir permanente");
                Assert.Equal(0L, Tela.Valor("SELECT count(*) FROM perfil_alerta_nivel WHERE pan_fk_id_perfil_alerta = @id", ("id", id)));
                Assert.Equal(0, tela.DialogosSemResposta);
            }
        }

        // The registration screen's picker (P6's test chooses through it) lists no deleted profile.
        [Fact]
        public void EmModoApoioListaSoOsAtivos()
        {
            _sessao.Aplicar();
            string marca = Guid.NewGuid().ToString("N").Substring(0, 8);
            // Two profiles share the marker, one active and one soft-deleted, so a search for the
            // marker separates them.
            CriarPerfil("PC" + marca);
            CriarPerfil("PD" + marca, excluir: 1);
            // ChildFormOpacity = 1 opens the form in the picker mode this test covers.
            using (Tela tela = Abrir(new frmPerfilAlerta { ChildFormOpacity = 1 }))
            {
                tela.Campo<TextBox>("txt_buscar").Text = marca;
                // Only the active profile may appear.
                tela.Esperar(() => tela.Campo<DataGridView>("dgvDatos").RowCount == 1, "busca");
            }
        }
    }
}
