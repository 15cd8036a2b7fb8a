/*
 * Tests the station-permission, system-permission and access-level screens. Novo inserts a fresh
 * active station or group for the session's company and returns its id. Marcar ticks a cell in the
 * grid row whose id column matches. After each toolbar action the tests count rows in
 * role_permissao_posto or role_permissao_sistema. The last test opens two screens as selectors and
 * compares the double-clicked cell with what rowSelected reports.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using LANLENOR.Tests.Infra;
using Xunit;

namespace LANLENOR.Tests.P2
{
    /// <summary>System permissions per access group and permissions per station, as the Sistema menu opens them.</summary>
    public class PermissoesTests : IClassFixture<SessaoTeste>
    {
        private readonly SessaoTeste _sessao;

        public PermissoesTests(SessaoTeste sessao)
        {
            _sessao = sessao;
        }

        /// <summary>
        /// The name is P followed by six hex characters, for example P 1b2c3d, and RETURNING hands
        /// back the new row's id.
        /// </summary>
        private int Novo(string tabela, string prefixo)
            => Convert.ToInt32(Tela.Valor($"INSERT INTO {tabela} ({prefixo}_nome, {prefixo}_comentario, {prefixo}_ativo, {prefixo}_excluir, {prefixo}_fk_id_login_password, {prefixo}_fk_id_company) " +
                $"VALUES (@n, '', 1, 0, @u, @e) RETURNING id_{tabela}", ("n", "P " + Guid.NewGuid().ToString("N").Substring(0, 6)), ("u", _sessao.IdLoginPassword), ("e", _sessao.IdEmpresa)));

        private static void Marcar(DataGridView grade, string colunaId, int id, string coluna)
        {
            // First throws when no row holds that id, so a row missing from the grid fails the
            // test at once.
            DataGridViewRow linha = grade.Rows.Cast<DataGridViewRow>().First(r => Convert.ToInt32(r.Cells[colunaId].Value) == id);
            linha.Cells[coluna].Value = true;
        }

        [Fact]
        public void PermissoesDoPostoSaoCriadasAlteradasEExcluidas()
        {
            _sessao.Aplicar();
            int posto = Novo("posto_acesso", "pa");
            // The trailing AND takes a condition that each check appends, and appending true
            // counts every row for the station and area pair.
            const string contagem = "SELECT COUNT(*) FROM role_permissao_posto WHERE rpp_id_posto_acesso = @p AND rpp_id_area_acesso = @a AND ";
            using (Tela tela = new Tela(new frmPermissaoPorPosto { ExecuteCellDoubleClick = false }).Mostrar())
            {
                // As the station picker (btnPostoAcesso) fills them.
                tela.Escrever("txt_Id", posto);
                tela.Escrever("txt_Descricao", "P");
                // Refreshing loads the areas for the typed station before any cell is ticked.
                tela.Clicar("tsbAtualizarForm");
                DataGridView grade = tela.Campo<DataGridView>("dgvDatos");
                Marcar(grade, "idAreaAcesso", _sessao.IdAreaAcesso, "acessar");
                tela.Clicar("tsbAdicinar", DialogResult.Yes);
                // Only acessar was ticked, so agregar must still be 0.
                Assert.Equal(1L, Tela.Valor(contagem + "rpp_acessar = 1 AND rpp_agregar = 0", ("p", posto), ("a", _sessao.IdAreaAcesso)));

                Marcar(grade, "idAreaAcesso", _sessao.IdAreaAcesso, "agregar");
                tela.Clicar("tsbAlterar", DialogResult.Yes);
                Assert.Equal(1L, Tela.Valor(contagem + "rpp_acessar = 1 AND rpp_agregar = 1", ("p", posto), ("a", _sessao.IdAreaAcesso)));

                tela.Clicar("tsbExcluir", DialogResult.Yes);
                // The delete removes this station's row for the area entirely.
                Assert.Equal(0L, Tela.Valor(contagem + "true", ("p", posto), ("a", _sessao.IdAreaAcesso)));
            }
        }

        [Fact]
        public void PermissoesDoGrupoPorParteDoSistemaSaoCriadasAlteradasEExcluidas()
        {
            _sessao.Aplicar();
            int grupo = Novo("grupo_acesso", "ga");
            // MIN picks one system part for which the session's group already has a rule.
            int parte = Convert.ToInt32(Tela.Valor("SELECT MIN(rps_id_parte_sistema) FROM role_permissao_sistema WHERE rps_id_grupo_acesso = @g", ("g", _sessao.IdGrupoAcesso)));
            const string contagem = "SELECT COUNT(*) FROM role_permissao_sistema WHERE rps_id_grupo_acesso = @g AND rps_id_parte_sistema = @p AND ";
            // As frmPrincipal.tsmiPermDoSistema_Click opens it.
            using (Tela tela = new Tela(new frmPermissaoSistema { ExecuteCellDoubleClick = false }).Mostrar())
            {
                DataGridView grade = tela.Campo<DataGridView>("dgvDatos");
                Assert.True(grade.Rows.Count > 0);
                // As the group picker fills them (txtId's TextChanged reloads the grid).
                tela.Escrever("txtDescricao", "P");
                tela.Escrever("txtId", grupo);
                Marcar(grade, "idParteDoSistema", parte, "acessar");
                // The add raises two dialogs, which are answered Yes and then OK.
                tela.Clicar("tsbAdicinar", DialogResult.Yes, DialogResult.OK);
                Assert.Equal(1L, Tela.Valor(contagem + "rps_acessar = 1 AND rps_agregar = 0", ("g", grupo), ("p", parte)));

                // Writing the id again reloads the grid with the saved rules before the next tick.
                tela.Escrever("txtId", grupo);
                Marcar(grade, "idParteDoSistema", parte, "agregar");
                tela.Clicar("tsbAlterar", DialogResult.Yes);
                Assert.Equal(1L, Tela.Valor(contagem + "rps_acessar = 1 AND rps_agregar = 1", ("g", grupo), ("p", parte)));

                tela.Clicar("tsbExcluir", DialogResult.Yes);
                Assert.Equal(0L, Tela.Valor(contagem + "true", ("g", grupo), ("p", parte)));
            }
        }

        [Fact]
        public void AlterarComParteSemPermissaoDoGrupoGravaTodasAsLinhasMarcadas()
        {
            _sessao.Aplicar();
            int grupo = Novo("grupo_acesso", "ga");
            const string contagem = "SELECT COUNT(*) FROM role_permissao_sistema WHERE rps_id_grupo_acesso = @g AND rps_id_parte_sistema = @p AND rps_acessar = 1";
            using (Tela tela = new Tela(new frmPermissaoSistema { ExecuteCellDoubleClick = false }).Mostrar())
            {
                tela.Escrever("txtDescricao", "P");
                tela.Escrever("txtId", grupo);
                tela.Clicar("tsbAdicinar", DialogResult.Yes, DialogResult.OK);
                DataGridView grade = tela.Campo<DataGridView>("dgvDatos");
                // The first and last part ids are read before the rule is deleted, so afterwards
                // one of them lacks a rule and the other still has one.
                int primeira = Convert.ToInt32(grade.Rows[0].Cells["idParteDoSistema"].Value);
                int ultima = Convert.ToInt32(grade.Rows[grade.Rows.Count - 1].Cells["idParteDoSistema"].Value);
                // A module added after the group got its rules: the grid shows it with group 0.
                Tela.Valor("DELETE FROM role_permissao_sistema WHERE rps_id_grupo_acesso = @g AND rps_id_parte_sistema = @p", ("g", grupo), ("p", primeira));
                tela.Clicar("tsbAtualizarForm");
                Marcar(grade, "idParteDoSistema", primeira, "acessar");
                Marcar(grade, "idParteDoSistema", ultima, "acessar");
                tela.Clicar("tsbAlterar", DialogResult.Yes);
                // Both ticked rows must be saved, including the part that had no rule before.
                Assert.Equal(1L, Tela.Valor(contagem, ("g", grupo), ("p", primeira)));
                Assert.Equal(1L, Tela.Valor(contagem, ("g", grupo), ("p", ultima)));
            }
        }

        [Fact]
        public void NivelDeAcessoSomenteLeituraDesmarcaAsPermissoesDeGravacao()
        {
            _sessao.Aplicar();
            using (Tela tela = new Tela(new frmNivelAcesso { ExecuteCellDoubleClick = false }).Mostrar())
            {
                DataGridViewRow linha = tela.Campo<DataGridView>("dgvDatos").Rows[0];
                linha.Cells["agregarGrupoAcesso"].Value = true;
                linha.Cells["leitura"].Value = true;
                // Ticking read-only clears the write permission that was already ticked in the
                // same row.
                Assert.False(Convert.ToBoolean(linha.Cells["agregarGrupoAcesso"].Value));
            }
        }

        [Fact]
        public void NivelDeAcessoComCamposLimposListaOsGruposENaoAgregaNemExclui()
        {
            _sessao.Aplicar();
            int[] grupos = { Novo("grupo_acesso", "ga"), Novo("grupo_acesso", "ga") };
            using (Tela tela = new Tela(new frmNivelAcesso { ExecuteCellDoubleClick = false }).Mostrar())
            {
                // Each group gets its levels as the group picker fills the fields.
                foreach (int grupo in grupos)
                {
                    tela.Escrever("txtIdGrupoAcesso", grupo);
                    tela.Escrever("txtGrupoAcesso", "P");
                    tela.Clicar("tsbAdicinar", DialogResult.OK);
                }
                // Cleared fields list the levels of every group; Add and Delete then write nothing.
                object antes = Tela.Valor("SELECT COUNT(*) FROM role_permissao_sistema");
                tela.Clicar("tsbClearUpload");
                DataGridView grade = tela.Campo<DataGridView>("dgvDatos");
                // Every group created above must appear in the grid once the fields are cleared.
                Assert.All(grupos, g => Assert.Contains(grade.Rows.Cast<DataGridViewRow>(), r => Convert.ToInt32(r.Cells["idGrupoAcesso"].Value) == g));
                tela.Clicar("tsbAdicinar", DialogResult.OK);
                tela.Clicar("tsbExcluir", DialogResult.OK);
                // The table's total row count must be unchanged.
                Assert.Equal(antes, Tela.Valor("SELECT COUNT(*) FROM role_permissao_sistema"));
            }
        }

        [Fact]
        public void SeletoresDeNivelEDePermissaoListamEDevolvemALinhaDoDuploClique()
        {
            _sessao.Aplicar();
            string escolhido = null;
            var nivel = new frmNivelAcesso(true);
            nivel.rowSelected += (s, e) => escolhido = e.dgvCell_2;
            // The helper returns the cell as the grid showed it, and this is compared with what
            // rowSelected delivers: column 2 for the level selector and column 0 for the
            // permission one.
            Assert.Equal(DuploCliqueNaPrimeiraLinha(nivel, 2), escolhido);

            var permissao = new frmPermissaoSistema(true);
            permissao.rowSelected += (s, e) => escolhido = e.dgvCell_0;
            Assert.Equal(DuploCliqueNaPrimeiraLinha(permissao, 0), escolhido);
        }

        /// <summary>Opens the selector, double-clicks its first row; returns that row's cell as the grid shows it.</summary>
        private static string DuploCliqueNaPrimeiraLinha(Form seletor, int coluna)
        {
            using (Tela tela = new Tela(seletor).Mostrar())
            {
                DataGridView dgv = tela.Campo<DataGridView>("dgvDatos");
                string celula = Convert.ToString(dgv.Rows[0].Cells[coluna].Value);
                // DuploClique takes a row index, and 0 is the row whose cell was just read.
                tela.DuploClique(0);
                return celula;
            }
        }
    }
}
