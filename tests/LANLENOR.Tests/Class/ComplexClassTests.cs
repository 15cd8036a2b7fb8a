/*
 * Integration tests that run complexClass's dynamic insert and update, its permanent delete
 * guarded by a link map, and its post listing against the PostgreSQL database named by
 * SessaoTeste. Each test builds an access area with a GUID-based name, so repeated runs never
 * clash on the name lookup. Escalar runs raw SQL outside the class under test, both to arrange
 * link rows and to check results. The shared fixture supplies the company, login, area and post
 * ids the tests read.
 */
using System.Collections.Generic;
using LANLENOR.Class;
using LANLENOR.Tests.Infra;
using Npgsql;
using Xunit;

namespace LANLENOR.Tests.Class
{
    public class ComplexClassTests : IClassFixture<SessaoTeste>
    {
        private readonly SessaoTeste mSessao;

        public ComplexClassTests(SessaoTeste sessao)
        {
            mSessao = sessao;
            // xUnit builds a new instance for every test, so Aplicar runs before each test even
            // though the fixture itself is shared.
            mSessao.Aplicar();
        }

        /// <summary>
        /// Opens its own connection per call and returns the first column of the first row, or null
        /// when no row comes back; UPDATE callers ignore the result.
        /// </summary>
        private static object Escalar(string sql, params NpgsqlParameter[] parametros)
        {
            using (var conexao = new NpgsqlConnection(SessaoTeste.ConexaoPrincipal))
            {
                conexao.Open();
                using (var comando = new NpgsqlCommand(sql, conexao))
                {
                    comando.Parameters.AddRange(parametros);
                    return comando.ExecuteScalar();
                }
            }
        }

        private int CriarArea(string nome)
        {
            var complexo = new complexClass();
            Assert.True(complexo.InserirEntidadeDinamica("area_acesso", new List<(string, object)>
            {
                ("aa_nome", nome), ("aa_ativo", 1), ("aa_excluir", 0), ("aa_fk_id_company", mSessao.IdEmpresa)
            }));
            // The lookup by name relies on the GUID making it unique; if the insert left no row,
            // the null result makes the int cast throw.
            return (int)Escalar("SELECT id_area_acesso FROM area_acesso WHERE aa_nome = @n", new NpgsqlParameter("@n", nome));
        }

        [Fact]
        public void InsereEAtualizaPorNomeDeTabela()
        {
            string nome = "Area " + System.Guid.NewGuid().ToString("N");
            int id = CriarArea(nome);

            Assert.True(new complexClass().AtualizarEntidadeDinamica("area_acesso",
                new List<(string, object)> { ("aa_comentario", "alterada") },
                new List<(string, string, object)> { ("id_area_acesso", "=", id) }));

            Assert.Equal("alterada", Escalar("SELECT aa_comentario FROM area_acesso WHERE id_area_acesso = @id", new NpgsqlParameter("@id", id)));
        }

        [Fact]
        public void ExclusaoPermanenteBloqueiaComVinculoEExcluiSemEle()
        {
            int id = CriarArea("Area " + System.Guid.NewGuid().ToString("N"));
            // A single direct link: login_password rows whose lp_fk_id_area_acesso points at the
            // area count as blocking references.
            var mapa = new List<VinculoInternoDef> { VinculoInternoDef.Direto("usuarios", "login_password", "lp_fk_id_area_acesso") };
            // Points the session's login at the new area, so exactly one referencing row exists.
            Escalar("UPDATE login_password SET lp_fk_id_area_acesso = @a WHERE id_login_password = @u",
                new NpgsqlParameter("@a", id), new NpgsqlParameter("@u", mSessao.IdLoginPassword));

            ResultadoExclusaoPermanente bloqueada = new complexClass().excluirPermanenteComGuardaVinculos("area_acesso", "id_area_acesso", id, mapa);

            Assert.Equal(StatusExclusaoPermanente.BloqueadoPorVinculos, bloqueada.Status);
            Assert.Equal(1L, Assert.Single(bloqueada.Vinculos).Quantidade);

            // Restores the fixture's own area, which drops the link count to zero and leaves the
            // login as other tests expect it.
            Escalar("UPDATE login_password SET lp_fk_id_area_acesso = @a WHERE id_login_password = @u",
                new NpgsqlParameter("@a", mSessao.IdAreaAcesso), new NpgsqlParameter("@u", mSessao.IdLoginPassword));
            ResultadoExclusaoPermanente excluida = new complexClass().excluirPermanenteComGuardaVinculos("area_acesso", "id_area_acesso", id, mapa);

            Assert.Equal(StatusExclusaoPermanente.Sucesso, excluida.Status);
            // PostgreSQL COUNT(*) yields a bigint, so the expected value is 0L.
            Assert.Equal(0L, Escalar("SELECT COUNT(*) FROM area_acesso WHERE id_area_acesso = @id", new NpgsqlParameter("@id", id)));
        }

        [Fact]
        public void ListaOsPostosDaEmpresaLogada()
        {
            var postos = new complexClass().f_BuscaPosto();

            // Only checks that the fixture's post is among the results, not the size of the list.
            Assert.Contains(postos, p => p.id_sia_parte_sistema == mSessao.IdPostoAcesso);
        }
    }
}
