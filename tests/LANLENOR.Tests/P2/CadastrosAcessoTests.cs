/*
 * Drives the access-area, access-group, station and machine-family screens through Tela. Text is
 * typed into named fields, toolbar buttons are clicked along with the answers their dialogs should
 * get, and rows are read back with Tela.Valor. CicloCompleto runs the shared sequence of add,
 * soft-delete, rename, recover and permanent delete on any of these screens, given the table and
 * its column prefix. Id finds a row by name within the session's company. Each test calls Aplicar
 * on the fixture before opening a screen.
 */
using System;
using System.Windows.Forms;
using LANLENOR.Tests.Infra;
using Xunit;

namespace LANLENOR.Tests.P2
{
    /// <summary>Access areas, access groups and stations, each opened as the Sistema menu opens it (and Modelo_1, the machine-family template form no menu opens).</summary>
    public class CadastrosAcessoTests : IClassFixture<SessaoTeste>
    {
        private readonly SessaoTeste _sessao;

        public CadastrosAcessoTests(SessaoTeste sessao)
        {
            _sessao = sessao;
        }

        /// <summary>
        /// Returns the highest id among rows with this name in this company, or 0 through COALESCE
        /// when there are none. Table and prefix are spliced into the SQL: for example, area_acesso
        /// with aa queries id_area_acesso by aa_nome and aa_fk_id_company.
        /// </summary>
        private static int Id(string tabela, string prefixo, string nome, int empresa)
            => Convert.ToInt32(Tela.Valor($"SELECT COALESCE(MAX(id_{tabela}), 0) FROM {tabela} WHERE {prefixo}_nome = @n AND {prefixo}_fk_id_company = @e", ("n", nome), ("e", empresa)));

        /// <summary>
        /// Add two, soft-delete the first, rename the second (to the first's name where the screen allows
        /// it), recover the first (then under a new name typed in the input box), delete it permanently.
        /// </summary>
        private void CicloCompleto(Form form, string tabela, string prefixo, bool conflito = true)
        {
            // Six upper-case hex characters keep the three names unique for this run, for example
            // A 1B2C3D, B 1B2C3D and C 1B2C3D.
            string marca = Guid.NewGuid().ToString("N").Substring(0, 6).ToUpperInvariant();
            string a = "A " + marca, b = "B " + marca, c = "C " + marca;
            using (Tela tela = new Tela(form).Mostrar())
            {
                tela.Escrever("txt_Descricao", a);
                // DialogResult.Yes is the answer given to the dialog that the add raises.
                tela.Clicar("tsbAdicinar", DialogResult.Yes);
                tela.Escrever("txt_Descricao", b);
                tela.Clicar("tsbAdicinar", DialogResult.Yes);
                int idA = Id(tabela, prefixo, a, _sessao.IdEmpresa), idB = Id(tabela, prefixo, b, _sessao.IdEmpresa);
                // Both adds must have written a row, because Id returns 0 for a name that is
                // missing.
                Assert.True(idA > 0 && idB > 0);

                tela.SelecionarLinha(idA);
                tela.Clicar("tsbExcluir", DialogResult.Yes);
                // A soft delete only sets the _excluir flag to 1 and leaves the row in place.
                Assert.Equal(1, Tela.Valor($"SELECT {prefixo}_excluir FROM {tabela} WHERE id_{tabela} = @id", ("id", idA)));

                tela.SelecionarLinha(idB);
                // With conflito, B takes A's name while A is only flagged as deleted, so A's later
                // recovery runs into a name clash. Without it, B gets a name no other row holds.
                string nomeB = conflito ? a : b + " 2";
                tela.Escrever("txt_Descricao", nomeB);
                tela.Clicar("tsbAlterar", DialogResult.Yes);
                Assert.Equal(nomeB, Tela.Valor($"SELECT {prefixo}_nome FROM {tabela} WHERE id_{tabela} = @id", ("id", idB)));

                tela.SelecionarLinha(idA);
                // With a clash, recovering A asks for a new name, and the second answer, c, is
                // what gets typed in. Without a clash, a single confirmation is enough.
                tela.Clicar("tsbRecuperarExcluido", conflito ? new object[] { DialogResult.Yes, c } : new object[] { DialogResult.Yes });
                // The row must be active again, with _excluir 0, and must carry either c or its
                // original name.
                Assert.Equal(conflito ? c : a, Tela.Valor($"SELECT {prefixo}_nome FROM {tabela} WHERE id_{tabela} = @id AND {prefixo}_excluir = 0", ("id", idA)));

                tela.SelecionarLinha(idA);
                tela.Clicar("tsbExcluirPerm", DialogResult.Yes);
                // A permanent delete removes the row outright. COUNT(*) comes back from PostgreSQL
                // as bigint, which is a long, hence 0L.
                Assert.Equal(0L, Tela.Valor($"SELECT COUNT(*) FROM {tabela} WHERE id_{tabela} = @id", ("id", idA)));
            }
        }

        [Fact]
        public void AreaDeAcessoCompletaCicloECriaAsPermissoesPorPosto()
        {
            _sessao.Aplicar();
            string marca = "N " + Guid.NewGuid().ToString("N").Substring(0, 6).ToUpperInvariant();
            using (Tela tela = new Tela(new frmAreaAcesso { ExecuteCellDoubleClick = false }).Mostrar())
            {
                tela.Escrever("txt_Descricao", marca);
                tela.Clicar("tsbAdicinar", DialogResult.Yes);
            }
            int id = Id("area_acesso", "aa", marca, _sessao.IdEmpresa);
            // Adding an area must also create exactly one permission row linking it to the
            // session's station.
            Assert.Equal(1L, Tela.Valor("SELECT COUNT(*) FROM role_permissao_posto WHERE rpp_id_area_acesso = @a AND rpp_id_posto_acesso = @p", ("a", id), ("p", _sessao.IdPostoAcesso)));
            // The area screen refuses a name that any area, even a deleted one, holds: no conflict to recover from.
            CicloCompleto(new frmAreaAcesso { ExecuteCellDoubleClick = false }, "area_acesso", "aa", false);
        }

        [Fact]
        public void SeletorDeAreaDeAcessoListaEDevolveALinhaDoDuploClique()
        {
            _sessao.Aplicar();
            // Built with true, the screen acts as a selector: a double-click raises rowSelected,
            // and dgvCell_0 carries the first cell of the clicked row, here the id.
            var seletor = new frmAreaAcesso(true);
            string escolhida = null;
            seletor.rowSelected += (s, e) => escolhida = e.dgvCell_0;
            using (Tela tela = new Tela(seletor).Mostrar())
                tela.DuploClique(tela.Linha(_sessao.IdAreaAcesso));
            Assert.Equal(_sessao.IdAreaAcesso.ToString(), escolhida);
        }

        [Fact]
        public void FamiliaDeMaquinaComCamposLimposNaoAlteraALinhaEscolhidaAntes()
        {
            _sessao.Aplicar();
            string marca = "F " + Guid.NewGuid().ToString("N").Substring(0, 6).ToUpperInvariant();
            using (Tela tela = new Tela(new Modelo_1 { ExecuteCellDoubleClick = false }).Mostrar())
            {
                tela.Escrever("txt_Descricao", marca);
                tela.Clicar("tsbAdicinar", DialogResult.Yes);
                int id = Id("familia_maquina", "fmaq", marca, _sessao.IdEmpresa);
                tela.SelecionarLinha(id);
                // Clearing the fields leaves no row chosen, so the following Alterar must keep the
                // saved name.
                tela.Clicar("tsbClearUpload");
                tela.Escrever("txt_Descricao", "OUTRA " + Guid.NewGuid().ToString("N").Substring(0, 6).ToUpperInvariant());
                tela.Clicar("tsbAlterar", DialogResult.Yes);
                Assert.Equal(marca, Tela.Valor("SELECT fmaq_nome FROM familia_maquina WHERE id_familia_maquina = @id", ("id", id)));
            }
        }

        [Fact]
        public void GrupoDeAcessoCompletaCiclo()
        {
            _sessao.Aplicar();
            CicloCompleto(new frmGrupoAcesso { ExecuteCellDoubleClick = false }, "grupo_acesso", "ga");
        }

        [Fact]
        public void SeletorDeGrupoDeAcessoListaEDevolveALinhaDoDuploClique()
        {
            _sessao.Aplicar();
            var seletor = new frmGrupoAcesso(true);
            string escolhido = null;
            seletor.rowSelected += (s, e) => escolhido = e.dgvCell_0;
            using (Tela tela = new Tela(seletor).Mostrar())
                tela.DuploClique(tela.Linha(_sessao.IdGrupoAcesso));
            Assert.Equal(_sessao.IdGrupoAcesso.ToString(), escolhido);
        }

        [Fact]
        public void AreaEGrupoDeAcessoComCamposLimposNaoAlteramALinhaEscolhidaAntes()
        {
            _sessao.Aplicar();
            // Each case holds a factory, so every iteration gets a fresh form along with its table
            // and prefix.
            var casos = new (Func<Form> form, string tabela, string prefixo)[]
            {
                (() => new frmAreaAcesso { ExecuteCellDoubleClick = false }, "area_acesso", "aa"),
                (() => new frmGrupoAcesso { ExecuteCellDoubleClick = false }, "grupo_acesso", "ga"),
            };
            foreach (var caso in casos)
            {
                string marca = "L " + Guid.NewGuid().ToString("N").Substring(0, 6).ToUpperInvariant();
                using (Tela tela = new Tela(caso.form()).Mostrar())
                {
                    tela.Escrever("txt_Descricao", marca);
                    tela.Clicar("tsbAdicinar", DialogResult.Yes);
                    int id = Id(caso.tabela, caso.prefixo, marca, _sessao.IdEmpresa);
                    tela.SelecionarLinha(id);
                    tela.Escrever("txt_Descricao", marca + " 2");
                    tela.Clicar("tsbAlterar", DialogResult.Yes);
                    // The save cleared the fields; a name typed into them with no row chosen alters nothing.
                    tela.Escrever("txt_Descricao", "OUTRA " + Guid.NewGuid().ToString("N").Substring(0, 6).ToUpperInvariant());
                    tela.Clicar("tsbAlterar", DialogResult.Yes);
                    // The row keeps the first rename, which proves that the second Alterar wrote
                    // nothing.
                    Assert.Equal(marca + " 2", Tela.Valor($"SELECT {caso.prefixo}_nome FROM {caso.tabela} WHERE id_{caso.tabela} = @id", ("id", id)));
                }
            }
        }

        [Fact]
        public void AreaGrupoEFamiliaDeMaquinaExcluidosComNomeEmUsoNaoSaoApagadosDeVezComVinculos()
        {
            _sessao.Aplicar();
            string nome = "V " + Guid.NewGuid().ToString("N").Substring(0, 6).ToUpperInvariant();
            // string.Format fills {0} with the table name, giving for example rd_id_area_acesso.
            // The product-code insert has no placeholder, so Format leaves it unchanged.
            const string registro = "INSERT INTO registro_dispositivo (rd_id_{0}, rd_id_empresa) VALUES (@i, @e)";
            var casos = new (Func<Form> form, string tabela, string prefixo, string vinculo)[]
            {
                (() => new frmAreaAcesso { ExecuteCellDoubleClick = false }, "area_acesso", "aa", registro),
                (() => new frmGrupoAcesso { ExecuteCellDoubleClick = false }, "grupo_acesso", "ga", registro),
                (() => new Modelo_1 { ExecuteCellDoubleClick = false }, "familia_maquina", "fmaq", "INSERT INTO codigo_produto (cp_codigo_produto_1, cp_fk_id_familia_maquina, cp_fk_id_company, cp_ativo, cp_excluir) VALUES ('M', @i, @e, 1, 0)"),
            };
            foreach (var caso in casos)
            {
                // A deleted row and an active one with its name; a device registration or product code still points at the deleted one.
                object id = Tela.Valor($"INSERT INTO {caso.tabela} ({caso.prefixo}_nome, {caso.prefixo}_comentario, {caso.prefixo}_ativo, {caso.prefixo}_excluir, {caso.prefixo}_fk_id_login_password, {caso.prefixo}_fk_id_company) " +
                    "VALUES (@n, '', 1, 1, @u, @e), (@n, '', 1, 0, @u, @e) RETURNING id_" + caso.tabela, ("n", nome), ("u", _sessao.IdLoginPassword), ("e", _sessao.IdEmpresa));
                // id is the one Valor returns from the two-row insert, which is the deleted row's,
                // so the link points at that row.
                Tela.Valor(string.Format(caso.vinculo, caso.tabela), ("i", id), ("e", _sessao.IdEmpresa));
                using (Tela tela = new Tela(caso.form()).Mostrar())
                {
                    tela.SelecionarLinha(id);
                    // Do not recover under a new name; delete for good.
                    tela.Clicar("tsbRecuperarExcluido", DialogResult.No, DialogResult.Yes);
                }
                // The deleted row is still there because the link stops the permanent delete.
                Assert.Equal(1L, Tela.Valor($"SELECT COUNT(*) FROM {caso.tabela} WHERE id_{caso.tabela} = @i", ("i", id)));
            }
        }

        [Fact]
        public void PostoDeAcessoCompletaCiclo()
        {
            _sessao.Aplicar();
            CicloCompleto(new frmPostoAcesso { ExecuteCellDoubleClick = false }, "posto_acesso", "pa");
        }

        [Fact]
        public void ExclusaoDefinitivaDePostoEmUsoEBloqueada()
        {
            _sessao.Aplicar();
            using (Tela tela = new Tela(new frmPostoAcesso { ExecuteCellDoubleClick = false }).Mostrar())
            {
                tela.SelecionarLinha(_sessao.IdPostoAcesso);
                // OK dismisses the message that the blocked delete shows, and Dialogos counts
                // exactly one such dialog.
                tela.Clicar("tsbExcluirPerm", DialogResult.OK);
                Assert.Equal(1, tela.Dialogos);
            }
            // The fixture's station row must survive the attempt.
            Assert.Equal(1L, Tela.Valor("SELECT COUNT(*) FROM posto_acesso WHERE id_posto_acesso = @id", ("id", _sessao.IdPostoAcesso)));
        }
    }
}
