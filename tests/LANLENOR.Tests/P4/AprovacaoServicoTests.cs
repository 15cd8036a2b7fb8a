/*
 * Checks the approval service's queries and actions directly against the database. Each test
 * builds its data through CenarioAprovacao: users, functional groups, sent files and their
 * approval cycles. The statically imported helpers (Escalar, Texto, P, EstadoCiclo, Hash) seed
 * extra rows and read states back. Results of AprovacaoServicoNpgsql calls are then compared with
 * the rows left behind.
 */
using System.Collections.Generic;
using LANLENOR.Tests.Infra;
using Xunit;
using static LANLENOR.Tests.P4.CenarioAprovacao;

namespace LANLENOR.Tests.P4
{
    public class AprovacaoServicoTests : IClassFixture<SessaoTeste>
    {
        private readonly SessaoTeste mSessao;
        /// <summary>
        /// xUnit creates a new test-class instance for each test, so each test gets a fresh
        /// scenario built on the shared session.
        /// </summary>
        private readonly CenarioAprovacao mCenario;

        public AprovacaoServicoTests(SessaoTeste sessao)
        {
            mSessao = sessao;
            mCenario = new CenarioAprovacao(sessao);
        }

        [Fact]
        public void PainelInicialContaEListaAPendenciaDoAprovador()
        {
            EnvioAprovacao envio = mCenario.EnvioAtivo("painel", out int aprovador);

            // The home panel's query (frmPrincipal.ConsultarPendencias4X): count and first page.
            var filtro = new AprovacaoFiltroFluxo
            {
                IdUsuario = aprovador, IdEmpresa = mSessao.IdEmpresa, Perfil = PerfilConsultaAprovacao.PendentesParaMim, TamanhoPagina = 10
            };
            var servico = new AprovacaoServicoNpgsql();
            // The approver must see exactly one pending item for this send, and its file name must
            // match.
            Assert.Equal(1, servico.ContarFluxo(filtro));
            Assert.Equal(envio.Nome, Assert.Single(servico.ConsultarFluxo(filtro).Itens).NomeArquivo);
        }

        [Fact]
        public void FiltrosDeGrupoSituacaoEPeriodoRestringemAsSolicitacoes()
        {
            EnvioAprovacao envio = mCenario.EnvioAtivo("filtros", out int aprovador);
            var servico = new AprovacaoServicoNpgsql();
            // Builds a filter for the requester's own requests, narrowed by the scenario's
            // "filtros-" text, then applies one change and returns the count.
            System.Func<System.Action<AprovacaoFiltroFluxo>, int> contar = ajuste =>
            {
                var filtro = new AprovacaoFiltroFluxo
                {
                    IdUsuario = mCenario.Solicitante, IdEmpresa = mSessao.IdEmpresa, Perfil = PerfilConsultaAprovacao.MinhasSolicitacoes,
                    Texto = "filtros-" + mCenario.Marca
                };
                ajuste(filtro);
                return servico.ContarFluxo(filtro);
            };

            Assert.Equal(1, contar(f => { }));
            // A newly created group that the request was not sent through excludes it.
            Assert.Equal(0, contar(f => f.IdGrupo = mCenario.CriarGrupoFuncional("Vacio", aprovador, 0)));
            // The lowercase "ativo" still matches the active cycle, while "APROVADO" does not.
            Assert.Equal(1, contar(f => f.SituacoesCiclo = new List<string> { "ativo" }));
            Assert.Equal(0, contar(f => f.SituacoesCiclo = new List<string> { "APROVADO" }));
            // A window ending yesterday excludes today's request. A window of today alone includes
            // it, so both ends are inclusive.
            Assert.Equal(0, contar(f => { f.PeriodoInicio = System.DateTime.Today.AddDays(-3); f.PeriodoFim = System.DateTime.Today.AddDays(-1); }));
            Assert.Equal(1, contar(f => { f.PeriodoInicio = System.DateTime.Today; f.PeriodoFim = System.DateTime.Today; }));
            // "All processes" is an administrator's view: for the approver it stays "my requests".
            Assert.Equal(0, contar(f => { f.IdUsuario = aprovador; f.TodosOsProcessos = true; }));
        }

        [Fact]
        public void NiveisDoGrupoAprovamEmSequencia()
        {
            int primeiro = mCenario.CriarUsuario("nivel0");
            int segundo = mCenario.CriarUsuario("nivel1");
            EnvioAprovacao envio = mCenario.Enviar("niveis", new List<int> { mCenario.CriarGrupoFuncional("Niveis", primeiro, 0, segundo, 1) });
            mCenario.Ativar(envio);
            var servico = new AprovacaoServicoNpgsql();
            int respSegundo = mCenario.ResponsabilidadeDe(envio.IdCiclo, segundo);

            // The level-1 user cannot approve before level 0, and cannot approve level 0's
            // responsibility either.
            Assert.False(servico.AprovarResponsabilidade(respSegundo, segundo, "").Sucesso);
            Assert.False(servico.AprovarResponsabilidade(mCenario.ResponsabilidadeDe(envio.IdCiclo, primeiro), segundo, "").Sucesso);
            Assert.True(servico.AprovarResponsabilidade(mCenario.ResponsabilidadeDe(envio.IdCiclo, primeiro), primeiro, "ok").Sucesso);

            // After level 0 approves, level 1 becomes DISPONIVEL while the cycle stays ATIVO. Only
            // the second approval turns the cycle APROVADO.
            Assert.Equal("DISPONIVEL", Texto("SELECT aar_estado FROM arquivo_aprovacao_responsabilidade WHERE id_arquivo_aprovacao_responsabilidade = @id", P("id", respSegundo)));
            Assert.Equal("ATIVO", EstadoCiclo(envio.IdCiclo));
            Assert.True(servico.AprovarResponsabilidade(respSegundo, segundo, "").Sucesso);
            Assert.Equal("APROVADO", EstadoCiclo(envio.IdCiclo));
        }

        [Fact]
        public void ResponsavelDeQualquerCicloDoArquivoObtemAListaDoArquivo()
        {
            // A file with a second approval cycle, whose approver is another user.
            EnvioAprovacao envio = mCenario.EnvioAtivo("ciclos", out int aprovador);
            int segundo = mCenario.CriarUsuario("ciclo2");
            // Adds cycle 2 to the same file, with a group and an AGUARDANDO responsibility for the
            // second user.
            object ciclo = Escalar("INSERT INTO arquivo_aprovacao_ciclo (aac_fk_id_processo, aac_fk_id_arquivo, aac_numero_ciclo, aac_estado) " +
                "VALUES (@p, @a, 2, 'PREPARADO') RETURNING id_arquivo_aprovacao_ciclo", P("p", envio.IdProcesso), P("a", envio.IdArquivo));
            object grupo = Escalar("INSERT INTO arquivo_aprovacao_grupo (aag_fk_id_ciclo) VALUES (@c) RETURNING id_arquivo_aprovacao_grupo", P("c", ciclo));
            Escalar("INSERT INTO arquivo_aprovacao_responsabilidade (aar_fk_id_grupo, aar_fk_id_usuario, aar_nivel, aar_estado) VALUES (@g, @u, 0, 'AGUARDANDO')",
                P("g", grupo), P("u", segundo));
            var servico = new AprovacaoServicoNpgsql();

            // Both the first cycle's approver and the second cycle's user are authorized for the
            // file's list.
            Assert.True(servico.ObterArquivosDaListaDoArquivo(envio.IdArquivo, aprovador, mSessao.IdEmpresa).Autorizado);
            Assert.True(servico.ObterArquivosDaListaDoArquivo(envio.IdArquivo, segundo, mSessao.IdEmpresa).Autorizado);
        }

        [Fact]
        public void DownloadDoAnexoVinculadoDevolveOCicloDoAnexo()
        {
            // The row a linked observation attachment leaves (tests cannot prepare one: no storage quota).
            EnvioAprovacao envio = mCenario.EnvioAtivo("baixar", out int aprovador);
            object idAnexo = Escalar("INSERT INTO arquivo_aprovacao_interacao_anexo (aaia_fk_id_ciclo, aaia_fk_id_usuario, aaia_estado, aaia_nome_remoto, " +
                "aaia_nome_original, aaia_hash_sha256) VALUES (@c, @u, 'VINCULADO', 'remoto_foto.png', 'foto.png', @h) RETURNING id_arquivo_aprovacao_interacao_anexo",
                P("c", envio.IdCiclo), P("u", aprovador), P("h", Hash(new byte[0])));

            // The (int) cast unboxes the returned id, which therefore has to be an Int32.
            AprovacaoDownloadInfo info = new AprovacaoServicoNpgsql().ObterDownloadAnexo((int)idAnexo, aprovador, mSessao.IdEmpresa);

            Assert.True(info.Autorizado);
            Assert.Equal(envio.IdCiclo, info.IdCiclo);
        }

        [Fact]
        public void AnexoDaObservacaoEhRecusadoSemCotaDeArmazenamentoDaEmpresa()
        {
            // The company's FTP quota comes from its licence record, which tests never write: the
            // preparation fails closed and records nothing.
            EnvioAprovacao envio = mCenario.EnvioAtivo("anexo", out int aprovador);
            byte[] conteudo = System.Text.Encoding.UTF8.GetBytes("foto");
            // The measured size is the UTF-8 byte length of "foto", 4 bytes. A fresh Guid gives
            // each run its own idempotency key.
            var anexo = new AprovacaoAnexoMedido
            {
                NomeOriginal = "foto.png", TamanhoBytes = conteudo.Length, HashSha256 = Hash(conteudo), ChaveIdempotencia = System.Guid.NewGuid()
            };

            AprovacaoAnexoPreparado preparado = new AprovacaoServicoNpgsql().PrepararAnexoDaObservacao(
                anexo, mCenario.ResponsabilidadeDe(envio.IdCiclo, aprovador), aprovador, mSessao.IdEmpresa);

            Assert.False(preparado.Sucesso);
            // No attachment row may be recorded for the cycle after the refused preparation.
            Assert.Equal(0L, Escalar("SELECT COUNT(*) FROM arquivo_aprovacao_interacao_anexo WHERE aaia_fk_id_ciclo = @id", P("id", envio.IdCiclo)));
        }
    }
}
