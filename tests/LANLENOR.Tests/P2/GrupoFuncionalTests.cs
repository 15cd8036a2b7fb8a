/*
 * Tests the functional-group screen, first as an editor and then as a selector. The editor test
 * sets Tela.AoAbrirModal to drive the member picker the screen opens, saves the group with a level
 * for that member, and checks the rows, the soft delete and the recovery. The selector test
 * inserts a group directly and checks that choosing its row fills the objective field.
 */
using System;
using System.Windows.Forms;
using LANLENOR.Tests.Infra;
using Xunit;

namespace LANLENOR.Tests.P2
{
    public class GrupoFuncionalTests : IClassFixture<SessaoTeste>
    {
        private readonly SessaoTeste _sessao;

        public GrupoFuncionalTests(SessaoTeste sessao)
        {
            _sessao = sessao;
        }

        [Fact]
        public void GrupoFuncionalGravaMembrosComNivelDaEmpresaEVoltaAMostraLos()
        {
            _sessao.Aplicar();
            string nome = "GF " + Guid.NewGuid().ToString("N").Substring(0, 6).ToUpperInvariant();
            // As frmPrincipal.tsmiGrupoFuncional_Click opens it.
            using (Tela tela = new Tela(new frmGrupoFuncional()).Mostrar())
            {
                // The member picker (frmUsuarioSimples in multi-select mode): mark the session user, press Enter.
                tela.AoAbrirModal = seletor =>
                {
                    var usuarios = new Tela(seletor, false);
                    usuarios.SelecionarLinha(_sessao.IdLoginPassword);
                    // Invocar calls the picker's Enter handler by name, with a null sender and a
                    // Return key event, as a real key press would.
                    usuarios.Invocar("dgvDatos_KeyDownSelecaoMultipla", null, new KeyEventArgs(Keys.Return));
                };
                tela.Escrever("txtDescricao", nome);
                tela.Escrever("txtObjetivo", "objetivo");
                tela.Clicar("btnOpenFrmUsuarioSimples");
                DataGridView membros = tela.Campo<DataGridView>("agvTemporariaUsuario");
                // Exactly the one user marked in the picker must be listed as a member.
                Assert.Equal(1, membros.Rows.Count);
                // The level is set in the grid before saving, and the check below expects
                // gfu_nivel to be 2.
                membros.Rows[0].Cells["nivel"].Value = 2;
                tela.Clicar("tsbAdicinar", DialogResult.Yes);

                // MAX picks the newest group with this name, and COALESCE turns no match into 0,
                // which the next assert rejects.
                int id = Convert.ToInt32(Tela.Valor("SELECT COALESCE(MAX(id_grupo_funcional), 0) FROM grupo_funcional WHERE gf_nome_grupo_funcional = @n AND gf_fk_id_company = @e", ("n", nome), ("e", _sessao.IdEmpresa)));
                Assert.True(id > 0);
                Assert.Equal(1L, Tela.Valor("SELECT COUNT(*) FROM grupo_funcional_usuario WHERE gfu_fk_id_grupo_funcional = @g AND gfu_fk_id_login_password = @u AND gfu_nivel = 2 AND gfu_fk_id_company = @e",
                    ("g", id), ("u", _sessao.IdLoginPassword), ("e", _sessao.IdEmpresa)));

                tela.SelecionarLinha(id);
                // Choosing the saved group reloads its single member into the grid.
                Assert.Equal(1, membros.Rows.Count);
                tela.Clicar("tsbExcluir", DialogResult.Yes);
                Assert.Equal(1, Tela.Valor("SELECT gf_excluir FROM grupo_funcional WHERE id_grupo_funcional = @g", ("g", id)));

                tela.SelecionarLinha(id);
                tela.Clicar("tsbRecuperarExcluido", DialogResult.Yes);
                Assert.Equal(0, Tela.Valor("SELECT gf_excluir FROM grupo_funcional WHERE id_grupo_funcional = @g", ("g", id)));
            }
        }

        [Fact]
        public void GrupoFuncionalAbertoComoSeletorMostraOGrupoDaLinhaClicada()
        {
            _sessao.Aplicar();
            // Inserted directly with RETURNING, so the test knows both the id and the objective
            // text to expect.
            int id = Convert.ToInt32(Tela.Valor("INSERT INTO grupo_funcional (gf_nome_grupo_funcional, gf_objetivo, gf_ativar, gf_excluir, gf_id_usuario, gf_fk_id_company) " +
                "VALUES (@n, 'objetivo do seletor', 1, 0, @u, @e) RETURNING id_grupo_funcional",
                ("n", "GF " + Guid.NewGuid().ToString("N").Substring(0, 6).ToUpperInvariant()), ("u", _sessao.IdLoginPassword), ("e", _sessao.IdEmpresa)));
            using (Tela tela = new Tela(new frmGrupoFuncional(true)).Mostrar())
            {
                tela.SelecionarLinha(id);
                Assert.Equal("objetivo do seletor", tela.Campo<TextBox>("txtObjetivo").Text);
            }
        }
    }
}
