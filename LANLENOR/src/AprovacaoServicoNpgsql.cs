/*
 * Serves the approval screen's data from PostgreSQL. It lists the user's functional groups, counts
 * and pages the per-cycle approval flow, and assembles the detail of one approval process. Each
 * query operation follows the same pattern: take the instance lock, get a connection from
 * mConexion, run parameterized SQL, log any exception through ErroHelper.Registrar, return an
 * empty, zero or null result, and call FecharConexao in finally. Counting and paging build their
 * SQL from the same string builders and fill parameters from one method, so the total and the page
 * rows share one predicate. The legacy actions Rejeitar and AbrirArquivo return a translated
 * error, and Aprovar forwards to AprovarResponsabilidade.
 */
using Npgsql;
using NpgsqlTypes;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using LANLENOR.Class;

namespace LANLENOR
{
    // Servico de dados da tela de Aprovacao.
    // Separado da Form para que a tela nao converse com o banco diretamente.
    internal partial class AprovacaoServicoNpgsql : IAprovacaoServicoFluxo, IAprovacaoServico
    {
        /// <summary>
        /// Connection provider shared by every query method. Each method fetches its connection
        /// from it only while holding mTravaOperacao and calls FecharConexao in finally.
        /// </summary>
        private readonly LANLENOR.BD.ConexionNpgsqlPostgreSQL mConexion;
        private const int LIMIAR_ABANDONO_PREPARACAO_MINUTOS = 30;
        private const string MENSAGEM_USE_OBSERVAR = "La operación 'Rechazar' no existe en el flujo nuevo. Utilice 'Observar'.";
        private const string MENSAGEM_USE_DOWNLOAD_POR_CICLO =
            "La apertura por archivo no está disponible: el flujo nuevo autoriza la descarga revisión por revisión.";

        private readonly IAutorizacaoComposicaoGrupos mAutorizacao;

        // Mensagens exibidas ao usuario. Mantidas em constantes para garantir que o
        // mesmo texto apareca nos pontos de decisao de permissao.
        private const string MENSAGEM_SEM_PERMISSAO = "El usuario conectado no tiene permiso para esta operación.";
        private const string MENSAGEM_EMPRESA_DIFERENTE = "El registro pertenece a otra empresa.";
        private const string MENSAGEM_SOMENTE_SOLICITANTE = "Solo el solicitante del documento puede cambiar los grupos de aprobación.";
        private const string MENSAGEM_ESTADO_MUDOU =
            "El estado del proceso cambió mientras la pantalla estaba abierta. Actualice la consulta e intente nuevamente.";
        private const int ANEXO_ADVISORY_LOCK_CLASSE = 730023;

        /// <summary>
        /// Instance-wide lock held for the whole of each query method, from getting the connection
        /// through FecharConexao, so two calls on the same service never interleave on mConexion.
        /// </summary>
        private readonly object mTravaOperacao = new object();

        /// <summary>
        /// Chains to the injectable constructor with the default AutorizacaoComposicaoGruposMatriz.
        /// </summary>
        public AprovacaoServicoNpgsql()
            : this(new AutorizacaoComposicaoGruposMatriz())
        {
        }

        public AprovacaoServicoNpgsql(IAutorizacaoComposicaoGrupos autorizacao)
        {
            mConexion = new LANLENOR.BD.ConexionNpgsqlPostgreSQL();
            // A null argument falls back to the default matrix, so mAutorizacao is never null
            // after construction.
            mAutorizacao = autorizacao ?? new AutorizacaoComposicaoGruposMatriz();
        }

        #region Operacoes do contrato anterior

        // Lista os grupos em que o usuario tem responsabilidade, alimentando o
        // filtro de grupo. So grupos onde ele deve agir, nao o catalogo inteiro.
        public IList<AprovacaoGrupoResumo> ConsultarGruposDoUsuario(int idUsuario)
        {
            // Created before the lock, so a failure still returns a list instead of null. Rows
            // added before an exception stay in it.
            List<AprovacaoGrupoResumo> resultado = new List<AprovacaoGrupoResumo>();

            lock (mTravaOperacao)
            {
                NpgsqlConnection lConexao = null;
                try
                {
                    lConexao = mConexion.getConexionPostgreSQL();
                    // DISTINCT collapses a group where the user holds several responsibilities
                    // into one entry. Ordering by name gives the group filter a stable
                    // alphabetical order.
                    using (NpgsqlCommand lComando = new NpgsqlCommand(
                        " SELECT DISTINCT gf.id_grupo_funcional, gf.gf_nome_grupo_funcional " +
                        "   FROM public.grupo_funcional gf " +
                        "   JOIN public.arquivo_aprovacao_grupo g " +
                        "     ON g.aag_fk_id_grupo_funcional = gf.id_grupo_funcional " +
                        "   JOIN public.arquivo_aprovacao_responsabilidade r " +
                        "     ON r.aar_fk_id_grupo = g.id_arquivo_aprovacao_grupo " +
                        "  WHERE r.aar_fk_id_usuario = @idUsuario " +
                        "  ORDER BY gf.gf_nome_grupo_funcional", lConexao))
                    {
                        lComando.Parameters.Add(new NpgsqlParameter("@idUsuario", idUsuario));
                        using (NpgsqlDataReader lLeitor = lComando.ExecuteReader())
                        {
                            // Ordinals are resolved once, before the loop. If a column alias is
                            // renamed in the SQL, GetOrdinal throws and the caller gets an empty
                            // list after the error is logged.
                            int lColId = lLeitor.GetOrdinal("id_grupo_funcional");
                            int lColNome = lLeitor.GetOrdinal("gf_nome_grupo_funcional");
                            while (lLeitor.Read())
                            {
                                // Null group names become an empty string. The id is read without
                                // a null check.
                                resultado.Add(new AprovacaoGrupoResumo
                                {
                                    IdGrupo = lLeitor.GetInt32(lColId),
                                    Nome = lLeitor.IsDBNull(lColNome) ? string.Empty : lLeitor.GetString(lColNome)
                                });
                            }
                        }
                    }
                }
                catch (Exception lErro)
                {
                    // Failures are only logged, so the caller cannot tell them apart from a user
                    // who has no groups.
                    ErroHelper.Registrar(lErro, "Erro ao consultar os grupos do usuario na aprovacao");
                }
                finally
                {
                    FecharConexao();
                }
            }

            return resultado;
        }

        public IList<AprovacaoItem> ConsultarAprovacoes(AprovacaoFiltro filtro)
        {
            // Consulta existente mantida no contrato por compatibilidade da tela atual.
            return new List<AprovacaoItem>();
        }

        public AprovacaoDetalhe ConsultarDetalhe(int idResponsabilidade)
        {
            return null;
        }

        #endregion

        #region Acoes

        // Aprovar delega a gravacao para AprovarResponsabilidade.
        public AprovacaoResultado Aprovar(int idResponsabilidade, int idUsuario, string observacao)
        {
            // Arguments are forwarded unchanged, so Aprovar always returns exactly what
            // AprovarResponsabilidade returns.
            return AprovarResponsabilidade(idResponsabilidade, idUsuario, observacao);
        }

        public AprovacaoResultado Rejeitar(int idResponsabilidade, int idUsuario, string justificativa)
        {
            // Both arguments are ignored and nothing is written. The translated message points the
            // user to Observar.
            return AprovacaoResultado.Erro(LanguageManager.T(MENSAGEM_USE_OBSERVAR));
        }

        public AprovacaoResultado AbrirArquivo(int idArquivo)
        {
            // Returned for every file id, translated through LanguageManager.T.
            return AprovacaoResultado.Erro(LanguageManager.T(MENSAGEM_USE_DOWNLOAD_POR_CICLO));
        }

        #endregion

        #region Fluxo por processo e ciclo

        // Conta os registros que casam com o filtro, para paginar no banco inteiro
        // e nao so na pagina em memoria. Usa o mesmo predicado da consulta da pagina,
        // garantindo que total e itens concordem.
        public int ContarFluxo(AprovacaoFiltroFluxo filtro)
        {
            // A null filter returns zero without taking the lock or touching the database.
            if (filtro == null)
            {
                return 0;
            }

            lock (mTravaOperacao)
            {
                NpgsqlConnection lConexao = null;
                try
                {
                    lConexao = mConexion.getConexionPostgreSQL();
                    IgnorarTodosOsProcessosSemDireito(lConexao, filtro);
                    // PendentesParaMim is a UNION ALL of two row sources, so it is counted as a
                    // subquery. The other profiles count directly over the shared FROM/WHERE. In
                    // responsibility profiles one row is one responsibility of the user; in
                    // MinhasSolicitacoes one row is one cycle.
                    string lCondicao = filtro.Perfil == PerfilConsultaAprovacao.PendentesParaMim
                        ? " SELECT COUNT(*) FROM (" + MontarLinhasPendentesParaMim(filtro) + ") pendencias "
                        : " SELECT COUNT(*) " + MontarOrigemEFiltro(filtro);
                    using (NpgsqlCommand lComando = new NpgsqlCommand(lCondicao, lConexao))
                    {
                        AdicionarParametrosDoFiltro(lComando, filtro);
                        object lValor = lComando.ExecuteScalar();
                        // COUNT(*) comes back as a 64-bit integer and Convert.ToInt32 narrows it.
                        // A null or DBNull result falls back to 0.
                        return lValor == null || lValor is DBNull ? 0 : Convert.ToInt32(lValor);
                    }
                }
                catch (Exception lErro)
                {
                    ErroHelper.Registrar(lErro, "Erro ao contar os registros da aprovacao");
                    // A failure reports 0, the same as an empty result, so the screen shows no
                    // rows rather than an error.
                    return 0;
                }
                finally
                {
                    FecharConexao();
                }
            }
        }

        // Consulta uma pagina do fluxo por ciclo, com a paginacao feita no banco:
        // respeita os mesmos filtros de empresa e perfil da contagem
        // e devolve apenas o recorte pedido, sem materializar a tabela inteira.
        public AprovacaoPagina<AprovacaoItemFluxo> ConsultarFluxo(AprovacaoFiltroFluxo filtro)
        {
            // The page object exists before the null check, so callers always receive one. With a
            // null filter, Itens stays empty and IdGeracao keeps its default.
            AprovacaoPagina<AprovacaoItemFluxo> resultado = new AprovacaoPagina<AprovacaoItemFluxo>();
            if (filtro == null)
            {
                return resultado;
            }
            // Copied before the query runs, so the page carries the request's IdGeracao even when
            // the query later fails.
            resultado.IdGeracao = filtro.IdGeracao;

            lock (mTravaOperacao)
            {
                NpgsqlConnection lConexao = null;
                try
                {
                    lConexao = mConexion.getConexionPostgreSQL();
                    IgnorarTodosOsProcessosSemDireito(lConexao, filtro);
                    string lSelecao;
                    if (filtro.Perfil == PerfilConsultaAprovacao.PendentesParaMim)
                    {
                        // The union is wrapped so ORDER BY, LIMIT and OFFSET apply to both sources
                        // together and can use the output aliases. Requester rows carry
                        // id_responsabilidade 0, so at equal data_hora they sort after real
                        // responsibilities, and id_ciclo breaks their ties. Paging relies on this
                        // fixed order.
                        lSelecao = " SELECT * FROM ("
                            + MontarLinhasPendentesParaMim(filtro)
                            + ") pendencias "
                            + " ORDER BY data_hora DESC NULLS LAST, id_responsabilidade DESC, id_ciclo DESC "
                            + " LIMIT @limite OFFSET @deslocamento";
                    }
                    else
                    {
                        // The column list refers to the aliases r, g, c, p, a and td, which are
                        // declared in MontarOrigemEFiltro. Change both builders together.
                        lSelecao = MontarSelecaoDeColunas(filtro)
                            + MontarOrigemEFiltro(filtro)
                            + MontarOrdenacao(filtro)
                            + " LIMIT @limite OFFSET @deslocamento";
                    }
                    using (NpgsqlCommand lComando = new NpgsqlCommand(lSelecao, lConexao))
                    {
                        AdicionarParametrosDoFiltro(lComando, filtro);
                        // PaginaIndex is zero-based. Example: PaginaIndex 2 with TamanhoPagina 25
                        // gives LIMIT 25 OFFSET 50, which returns rows 51 to 75 of the ordered
                        // result. The product is computed in int.
                        lComando.Parameters.Add(new NpgsqlParameter("@limite", filtro.TamanhoPagina));
                        lComando.Parameters.Add(new NpgsqlParameter("@deslocamento",
                            filtro.PaginaIndex * filtro.TamanhoPagina));
                        using (NpgsqlDataReader lLeitor = lComando.ExecuteReader())
                        {
                            // The user id lets each item be marked when the connected user is the
                            // process requester.
                            LerItensDoFluxo(lLeitor, resultado.Itens, filtro.IdUsuario);
                        }
                    }
                }
                catch (Exception lErro)
                {
                    // Rows read before a failure stay in resultado.Itens, so a failed page can be
                    // partial.
                    ErroHelper.Registrar(lErro, "Erro ao consultar a pagina da aprovacao");
                }
                finally
                {
                    FecharConexao();
                }
            }

            return resultado;
        }

        private void IgnorarTodosOsProcessosSemDireito(
            NpgsqlConnection conexao,
            AprovacaoFiltroFluxo filtro)
        {
            if (filtro.TodosOsProcessos &&
                !EhAdministradorDaEmpresa(conexao, filtro.IdUsuario, filtro.IdEmpresa))
            {
                filtro.TodosOsProcessos = false;
            }
        }

        // Pendentes para mim: responsabilidades disponiveis do usuario somadas aos
        // ciclos observados ou em correcao dos processos que ele mesmo solicitou.
        private string MontarLinhasPendentesParaMim(AprovacaoFiltroFluxo filtro)
        {
            // UNION ALL needs the same column count, order and compatible types in both halves.
            // MontarLinhaPendenciaDoSolicitante mirrors MontarSelecaoDeColunas column by column,
            // so a column added to one must be added to the other in the same position.
            return MontarSelecaoDeColunas(filtro) + MontarOrigemEFiltro(filtro)
                + " UNION ALL " + MontarLinhaPendenciaDoSolicitante(filtro);
        }

        private string MontarLinhaPendenciaDoSolicitante(AprovacaoFiltroFluxo filtro)
        {
            // The requester has no responsibility row, so this source selects literal 0 and
            // AGUARDANDO, the cycle's maximum level and its pending groups. data_hora here is the
            // cycle creation time, not the availability-based expression used by the other half.
            string lSql =
                " SELECT p.id_arquivo_aprovacao_processo AS id_processo, "
                + "        c.id_arquivo_aprovacao_ciclo    AS id_ciclo, "
                + "        c.aac_fk_id_arquivo             AS id_arquivo, "
                + "        0 AS id_responsabilidade, "
                + "        CAST('AGUARDANDO' AS VARCHAR(30)) AS estado_responsabilidade, "
                + MontarNivelMaximoDoCiclo() + ", "
                + MontarGruposPendentesDoCiclo() + ", "
                + "        a.arquivo_nome_arquivo          AS nome_arquivo, "
                + "        a.arquivo_descricao_produto     AS descricao, "
                + "        c.aac_revisao_snapshot          AS revisao, "
                + "        c.aac_estado                    AS estado_ciclo, "
                + "        c.aac_obsoleto                  AS obsoleta, "
                + "        p.aap_estado                    AS estado_processo, "
                + "        p.aap_solicitante_nome_snapshot AS solicitante, "
                + "        p.aap_fk_id_solicitante         AS id_solicitante, "
                + "        COALESCE(td.tide_nome, '')      AS tipo_arquivo, "
                + "        COALESCE(p.aap_solicitante_email_snapshot, '') AS email_solicitante, "
                + "        COALESCE(a.arquivo_revisao_descricao, '') AS descricao_revisao, "
                + "        COALESCE(TO_CHAR(a.arquivo_data_revisao, 'DD/MM/YYYY'), '') AS data_revisao, "
                + "        COALESCE(a.arquivo_codigo_arquivo, '') AS codigo_arquivo, "
                + "        c.aac_numero_ciclo              AS numero_ciclo, "
                + "        c.aac_data_criacao              AS data_hora "
                + "   FROM public.arquivo_aprovacao_ciclo c "
                + "   JOIN public.arquivo_aprovacao_processo p "
                + "     ON p.id_arquivo_aprovacao_processo = c.aac_fk_id_processo "
                + "   JOIN public.arquivo a ON a.id_arquivo = c.aac_fk_id_arquivo "
                + "   LEFT JOIN public.tipo_desenho td ON td.id_tipo_desenho = a.arquivo_fk_id_tipo_arquivo "
                + "  WHERE p.aap_fk_id_company = @idEmpresa "
                + "    AND p.aap_fk_id_solicitante = @idUsuario "
                + "    AND c.id_arquivo_aprovacao_ciclo = "
                + "        (SELECT c_atual.id_arquivo_aprovacao_ciclo "
                + "           FROM public.arquivo_aprovacao_ciclo c_atual "
                + "          WHERE c_atual.aac_fk_id_processo = p.id_arquivo_aprovacao_processo "
                + "          ORDER BY c_atual.aac_numero_ciclo DESC, "
                + "                   c_atual.id_arquivo_aprovacao_ciclo DESC "
                + "          LIMIT 1) "
                + "    AND ((p.aap_estado = 'OBSERVADO' "
                + "          AND c.aac_estado = 'OBSERVADO') "
                + "         OR (p.aap_estado = 'EM_CORRECAO' "
                + "             AND c.aac_estado IN ('OBSERVADO','PREPARADO'))) ";

            if (filtro.IdGrupo.HasValue)
            {
                lSql +=
                    "    AND EXISTS (SELECT 1 FROM public.arquivo_aprovacao_grupo gf " +
                    "                 WHERE gf.aag_fk_id_ciclo = c.id_arquivo_aprovacao_ciclo " +
                    "                   AND gf.aag_fk_id_grupo_funcional = @idGrupo) ";
            }

            // Applies the same text, period and situation predicates as MontarOrigemEFiltro, so
            // requester rows also obey the screen filters.
            if (!string.IsNullOrEmpty(filtro.Texto))
            {
                lSql +=
                    "    AND ( a.arquivo_codigo_arquivo ILIKE @texto " +
                    "          OR a.arquivo_nome_arquivo ILIKE @texto " +
                    "          OR a.arquivo_descricao_produto ILIKE @texto " +
                    "          OR c.aac_revisao_snapshot ILIKE @texto ) ";
            }

            if (filtro.PeriodoInicio.HasValue && filtro.PeriodoFim.HasValue)
            {
                lSql += "    AND c.aac_data_criacao >= @periodoInicio " +
                        "    AND c.aac_data_criacao < (@periodoFim + INTERVAL '1 day') ";
            }

            // The @sit placeholders appear in both halves of the union. Named parameters can be
            // referenced more than once, so AdicionarParametrosDoFiltro adds them only once.
            lSql += MontarPredicadoDeSituacao(filtro);
            return lSql;
        }

        // Monta a lista de colunas comum as consultas do fluxo. Nos perfis com
        // responsabilidade, nivel e grupo vem da responsabilidade do usuario;
        // em "Minhas solicitações" IdResponsabilidade vira 0 e vem o nivel maximo
        // e os grupos pendentes do ciclo, mantendo a mesma ordem de leitura.
        private string MontarSelecaoDeColunas(AprovacaoFiltroFluxo filtro)
        {
            // Every profile other than MinhasSolicitacoes, including unrecognized values, takes
            // the responsibility columns. These depend on the r and g aliases that only the
            // responsibility origin declares.
            bool lTemResponsabilidade = filtro.Perfil != PerfilConsultaAprovacao.MinhasSolicitacoes;
            string lSql =
                " SELECT p.id_arquivo_aprovacao_processo AS id_processo, "
                + "        c.id_arquivo_aprovacao_ciclo    AS id_ciclo, "
                + "        c.aac_fk_id_arquivo             AS id_arquivo, "
                + (lTemResponsabilidade
                    ? "        r.id_arquivo_aprovacao_responsabilidade AS id_responsabilidade, "
                      + "        r.aar_estado AS estado_responsabilidade, "
                      + "        r.aar_nivel  AS nivel, "
                      + "        g.aag_grupo_nome_snapshot AS grupo, "
                    : "        0 AS id_responsabilidade, "
                      + "        CAST('AGUARDANDO' AS VARCHAR(30)) AS estado_responsabilidade, "
                      + MontarNivelMaximoDoCiclo() + ", "
                      + MontarGruposPendentesDoCiclo() + ", ") +
                "        a.arquivo_nome_arquivo    AS nome_arquivo, "
                + "        a.arquivo_descricao_produto AS descricao, "
                + "        c.aac_revisao_snapshot    AS revisao, "
                + "        c.aac_estado              AS estado_ciclo, "
                + "        c.aac_obsoleto            AS obsoleta, "
                + "        p.aap_estado              AS estado_processo, "
                + "        p.aap_solicitante_nome_snapshot AS solicitante, "
                + "        p.aap_fk_id_solicitante   AS id_solicitante, "
                + "        COALESCE(td.tide_nome, '') AS tipo_arquivo, "
                + "        COALESCE(p.aap_solicitante_email_snapshot, '') AS email_solicitante, "
                + "        COALESCE(a.arquivo_revisao_descricao, '') AS descricao_revisao, "
                + "        COALESCE(TO_CHAR(a.arquivo_data_revisao, 'DD/MM/YYYY'), '') AS data_revisao, "
                + "        COALESCE(a.arquivo_codigo_arquivo, '') AS codigo_arquivo, "
                + "        c.aac_numero_ciclo        AS numero_ciclo, "
                + MontarExpressaoDataHora(filtro) + " AS data_hora ";

            return lSql;
        }

        // Escolhe o timestamp exibido por perfil, desde que o valor exista.
        // Pendentes: disponibilização; Aprovadas/Observadas: decisão;
        // Minhas solicitações: criação do ciclo.
        private string MontarExpressaoDataHora(AprovacaoFiltroFluxo filtro)
        {
            // Example: in PendentesParaMim, a responsibility with no availability date on a cycle
            // with an activation date shows the activation date. If both are null, it shows the
            // cycle creation date. The default branch is the only expression that needs no r
            // alias, which MinhasSolicitacoes requires.
            switch (filtro.Perfil)
            {
                case PerfilConsultaAprovacao.PendentesParaMim:
                    return " COALESCE(r.aar_data_disponibilizacao, c.aac_data_ativacao, c.aac_data_criacao) ";
                case PerfilConsultaAprovacao.AprovadasPorMim:
                case PerfilConsultaAprovacao.ObservadasPorMim:
                    return " COALESCE(r.aar_data_decisao, c.aac_data_criacao) ";
                default:
                    return " c.aac_data_criacao ";
            }
        }

        private string MontarNivelMaximoDoCiclo()
        {
            // Example: a cycle with responsibilities at levels 1, 2 and 3, where the level-3 one
            // is CANCELADA, reports 2. A cycle with no remaining responsibilities reports 0
            // instead of NULL, which matters because LerItensDoFluxo reads nivel with GetInt32.
            return
                " COALESCE((SELECT MAX(r_max.aar_nivel) " +
                "             FROM public.arquivo_aprovacao_responsabilidade r_max " +
                "             JOIN public.arquivo_aprovacao_grupo g_max " +
                "               ON g_max.id_arquivo_aprovacao_grupo = r_max.aar_fk_id_grupo " +
                "            WHERE g_max.aag_fk_id_ciclo = c.id_arquivo_aprovacao_ciclo " +
                "              AND r_max.aar_estado NOT IN ('SUBSTITUIDA','CANCELADA')), 0) AS nivel ";
        }

        private string MontarGruposPendentesDoCiclo()
        {
            // Joins the names of groups still AGUARDANDO or EM_ANDAMENTO in alphabetical order,
            // separated by comma and space, e.g. "Engenharia, Qualidade". COALESCE turns no
            // pending groups into an empty string. LEFT and the VARCHAR(300) cast cap the text at
            // 300 characters and give the column a fixed type.
            return
                " CAST(LEFT(COALESCE((SELECT STRING_AGG(g_pend.aag_grupo_nome_snapshot, ', ' " +
                "                                       ORDER BY g_pend.aag_grupo_nome_snapshot) " +
                "                       FROM public.arquivo_aprovacao_grupo g_pend " +
                "                      WHERE g_pend.aag_fk_id_ciclo = c.id_arquivo_aprovacao_ciclo " +
                "                        AND g_pend.aag_estado IN ('AGUARDANDO','EM_ANDAMENTO')), ''), 300) " +
                "      AS VARCHAR(300)) AS grupo ";
        }

        // Origem comum das linhas do fluxo e filtros aplicados.
        // O filtro de perfil e o que delimita o escopo do usuario: sem isso a
        // consulta devolveria registros que esse usuario nao pode ver.
        private string MontarOrigemEFiltro(AprovacaoFiltroFluxo filtro)
        {
            string lDe;
            string lWhere;

            if (filtro.Perfil == PerfilConsultaAprovacao.MinhasSolicitacoes)
            {
                // Sem responsabilidade: o usuario so ve os processos que solicitou.
                lDe =
                    "   FROM public.arquivo_aprovacao_ciclo c " +
                    "   JOIN public.arquivo_aprovacao_processo p " +
                    "     ON p.id_arquivo_aprovacao_processo = c.aac_fk_id_processo " +
                    "   JOIN public.arquivo a ON a.id_arquivo = c.aac_fk_id_arquivo " +
                    "   LEFT JOIN public.tipo_desenho td ON td.id_tipo_desenho = a.arquivo_fk_id_tipo_arquivo ";
                lWhere = "  WHERE p.aap_fk_id_company = @idEmpresa " +
                         (
                             // 'Todos os processos' usa a mesma origem e o mesmo filtro
                             // de empresa; retira apenas o filtro pelo solicitante.
                             filtro.TodosOsProcessos
                                ? ""
                                : "    AND p.aap_fk_id_solicitante = @idUsuario "
                        );
                // This origin has no g alias. EXISTS keeps cycles that have any group of that
                // functional group, and still yields one row per cycle even if several groups
                // match.
                if (filtro.IdGrupo.HasValue)
                {
                    lWhere +=
                        "    AND EXISTS (SELECT 1 FROM public.arquivo_aprovacao_grupo gf " +
                        "                 WHERE gf.aag_fk_id_ciclo = c.id_arquivo_aprovacao_ciclo " +
                        "                   AND gf.aag_fk_id_grupo_funcional = @idGrupo) ";
                }
            }
            else
            {
                // Com perfil de aprovador: so chegam linhas vindas da responsabilidade
                // do usuario conectado, o que ja implementa o teto do perfil.
                lDe =
                    "   FROM public.arquivo_aprovacao_responsabilidade r " +
                    "   JOIN public.arquivo_aprovacao_grupo g " +
                    "     ON g.id_arquivo_aprovacao_grupo = r.aar_fk_id_grupo " +
                    "   JOIN public.arquivo_aprovacao_ciclo c " +
                    "     ON c.id_arquivo_aprovacao_ciclo = g.aag_fk_id_ciclo " +
                    "   JOIN public.arquivo_aprovacao_processo p " +
                    "     ON p.id_arquivo_aprovacao_processo = c.aac_fk_id_processo " +
                    "   JOIN public.arquivo a ON a.id_arquivo = c.aac_fk_id_arquivo " +
                    "   LEFT JOIN public.tipo_desenho td ON td.id_tipo_desenho = a.arquivo_fk_id_tipo_arquivo ";
                // Company and user conditions apply to every responsibility profile. A profile
                // value that MontarPredicadoDoPerfil does not recognize adds nothing, so it lists
                // every responsibility of the user in the company.
                lWhere = "  WHERE p.aap_fk_id_company = @idEmpresa " +
                         "    AND r.aar_fk_id_usuario = @idUsuario " +
                         MontarPredicadoDoPerfil(filtro.Perfil);

                if (filtro.IdGrupo.HasValue)
                {
                    // Here the group is the one the responsibility belongs to. Rows narrow to the
                    // user's responsibilities in that functional group, not to cycles that merely
                    // contain it.
                    lWhere += "    AND g.aag_fk_id_grupo_funcional = @idGrupo ";
                }
            }

            // AdicionarParametrosDoFiltro wraps @texto in %, so ILIKE does a case-insensitive
            // substring match over code, name, product description and revision snapshot.
            if (!string.IsNullOrEmpty(filtro.Texto))
            {
                lWhere +=
                    "    AND ( a.arquivo_codigo_arquivo ILIKE @texto " +
                    "          OR a.arquivo_nome_arquivo ILIKE @texto " +
                    "          OR a.arquivo_descricao_produto ILIKE @texto " +
                    "          OR c.aac_revisao_snapshot ILIKE @texto ) ";
            }

            // The period applies only when both bounds are set; with just one, there is no date
            // restriction. Adding one day to @periodoFim keeps the range half-open but includes
            // the whole end day. For a period ending on day D, creation times up to, but not
            // including, midnight of D+1 qualify.
            if (filtro.PeriodoInicio.HasValue && filtro.PeriodoFim.HasValue)
            {
                lWhere +=
                    "    AND c.aac_data_criacao >= @periodoInicio " +
                    "    AND c.aac_data_criacao < (@periodoFim + INTERVAL '1 day') ";
            }

            // The situation predicate is appended with AND and grouped in parentheses, so it can
            // only narrow the profile's rows, never widen them.
            lWhere += MontarPredicadoDeSituacao(filtro);

            // Origem e filtros ficam separados da selecao para reaproveitar o mesmo
            // criterio tanto na contagem quanto na consulta da pagina, sem duplicar logica.
            return lDe + lWhere;
        }

        // O perfil escolhe o conjunto de responsabilidades do usuario
        // (DISPONIVEL em ciclo ativo, APROVADA ou OBSERVADA).
        private string MontarPredicadoDoPerfil(PerfilConsultaAprovacao perfil)
        {
            switch (perfil)
            {
                // All three states must hold together. A DISPONIVEL responsibility on a cycle that
                // is no longer ATIVO, or on a process outside EM_REVISAO, is not listed as
                // pending.
                case PerfilConsultaAprovacao.PendentesParaMim:
                    // Apenas responsabilidade disponivel em ciclo ativo: aguardando o usuario agir.
                    return
                        "    AND r.aar_estado = 'DISPONIVEL' " +
                        "    AND c.aac_estado = 'ATIVO' " +
                        "    AND p.aap_estado = 'EM_REVISAO' ";
                case PerfilConsultaAprovacao.AprovadasPorMim:
                    return "    AND r.aar_estado = 'APROVADA' ";
                case PerfilConsultaAprovacao.ObservadasPorMim:
                    return "    AND r.aar_estado = 'OBSERVADA' ";
                // Any other value adds no restriction. MontarOrigemEFiltro calls this builder only
                // for profiles other than MinhasSolicitacoes.
                default:
                    return string.Empty;
            }
        }

        // Refino opcional pelo estado do ciclo: IN(@sit0,@sit1,...) com as situacoes
        // marcadas e/ou ciclos obsoletos. Sem nenhuma marcada, nao restringe nada.
        private string MontarPredicadoDeSituacao(AprovacaoFiltroFluxo filtro)
        {
            // AdicionarParametrosDoFiltro computes the same list from the same filter. The
            // placeholder count emitted here must match the parameters added there.
            List<string> lSituacoesNormalizadas = ObterSituacoesNormalizadas(filtro);
            bool lHaSituacoesNaoObsoletas = lSituacoesNormalizadas.Count > 0;
            bool lIncluirObsoletas = filtro != null && filtro.IncluirObsoletas;

            // Sem nenhum checkbox marcado, o perfil decide sozinho.
            if (!lHaSituacoesNaoObsoletas && !lIncluirObsoletas)
            {
                return string.Empty;
            }

            // Built before the branches but emitted only when at least one situation is marked.
            // With none marked, the IN list would have no items.
            string lInClausula = " c.aac_estado IN " + PlaceholdersDeTextos("@sit", lSituacoesNormalizadas.Count) + " ";

            // Situacoes e obsoletas marcadas: basta atender uma das duas condicoes.
            if (lHaSituacoesNaoObsoletas && lIncluirObsoletas)
            {
                // The parentheses keep the OR from escaping the preceding AND conditions. Example:
                // two situations plus obsoletes keeps a cycle that is in either situation or is
                // marked obsolete, whatever its state.
                return "    AND ( " + lInClausula + " OR c.aac_obsoleto = 1 ) ";
            }

            // So obsoletas marcadas: busca apenas ciclos marcados como obsoletos.
            if (lIncluirObsoletas)
            {
                // Compares with 1, matching how LerItensDoFluxo reads obsoleta: as a 16-bit
                // integer that is true only when it equals 1.
                return "    AND c.aac_obsoleto = 1 ";
            }

            // So situacoes marcadas: restringe pelo estado do ciclo, sem incluir obsoletos por si so.
            return "    AND " + lInClausula;
        }

        // Ordenacao do fluxo: na origem das responsabilidades segue a data/hora
        // exibida e, no desempate, a responsabilidade; na origem
        // "Minhas solicitações" segue a criacao do ciclo.
        private string MontarOrdenacao(AprovacaoFiltroFluxo filtro)
        {
            if (filtro.Perfil == PerfilConsultaAprovacao.MinhasSolicitacoes)
            {
                // The cycle id breaks ties between equal creation times, so rows do not shift
                // between LIMIT/OFFSET pages.
                return " ORDER BY c.aac_data_criacao DESC, c.id_arquivo_aprovacao_ciclo DESC ";
            }
            // Repeats the data_hora expression so the order follows the displayed time. NULLS LAST
            // overrides PostgreSQL's default of placing nulls first in a descending sort. The
            // responsibility id keeps paging stable on ties.
            return " ORDER BY " + MontarExpressaoDataHora(filtro) + " DESC NULLS LAST, "
                + "r.id_arquivo_aprovacao_responsabilidade DESC ";
        }

        // Adiciona os parametros do filtro na mesma ordem usada na montagem do SQL.
        // Os parametros sao nomeados, a ordem serve apenas a legibilidade.
        private void AdicionarParametrosDoFiltro(NpgsqlCommand comando, AprovacaoFiltroFluxo filtro)
        {
            // Company and user always go in. Each optional parameter is guarded by the same
            // condition that emits its placeholder in the SQL builders, so every placeholder has a
            // value.
            comando.Parameters.Add(new NpgsqlParameter("@idEmpresa", filtro.IdEmpresa));
            comando.Parameters.Add(new NpgsqlParameter("@idUsuario", filtro.IdUsuario));

            if (filtro.IdGrupo.HasValue)
            {
                comando.Parameters.Add(new NpgsqlParameter("@idGrupo", filtro.IdGrupo.Value));
            }

            if (!string.IsNullOrEmpty(filtro.Texto))
            {
                // Consulta parametrizada: o termo nunca entra na string SQL.
                comando.Parameters.Add(new NpgsqlParameter("@texto", "%" + filtro.Texto + "%"));
            }

            // Uses the same normalized list that MontarPredicadoDeSituacao turns into IN
            // placeholders, so names and count line up.
            AdicionarTextos(comando, "@sit", ObterSituacoesNormalizadas(filtro));

            // Both bounds are required here as in the SQL; a single bound adds no parameter.
            if (filtro.PeriodoInicio.HasValue && filtro.PeriodoFim.HasValue)
            {
                comando.Parameters.Add(new NpgsqlParameter("@periodoInicio", filtro.PeriodoInicio.Value));
                comando.Parameters.Add(new NpgsqlParameter("@periodoFim", filtro.PeriodoFim.Value));
            }
        }

        // Materializa as linhas retornadas em AprovacaoItemFluxo, marcando
        // quando o usuario conectado e o solicitante do processo.
        private void LerItensDoFluxo(NpgsqlDataReader leitor, IList<AprovacaoItemFluxo> destino, int idUsuario)
        {
            // Columns are located by alias. Every source feeding this reader, including the union,
            // must expose all 22 aliases; in a union the first half's column names are used.
            int lColIdProcesso = leitor.GetOrdinal("id_processo");
            int lColIdCiclo = leitor.GetOrdinal("id_ciclo");
            int lColIdArquivo = leitor.GetOrdinal("id_arquivo");
            int lColIdResponsabilidade = leitor.GetOrdinal("id_responsabilidade");
            int lColEstadoResponsabilidade = leitor.GetOrdinal("estado_responsabilidade");
            int lColNivel = leitor.GetOrdinal("nivel");
            int lColGrupo = leitor.GetOrdinal("grupo");
            int lColNomeArquivo = leitor.GetOrdinal("nome_arquivo");
            int lColDescricao = leitor.GetOrdinal("descricao");
            int lColRevisao = leitor.GetOrdinal("revisao");
            int lColEstadoCiclo = leitor.GetOrdinal("estado_ciclo");
            int lColObsoleta = leitor.GetOrdinal("obsoleta");
            int lColEstadoProcesso = leitor.GetOrdinal("estado_processo");
            int lColSolicitante = leitor.GetOrdinal("solicitante");
            int lColIdSolicitante = leitor.GetOrdinal("id_solicitante");
            int lColDataHora = leitor.GetOrdinal("data_hora");
            int lColTipoArquivo = leitor.GetOrdinal("tipo_arquivo");
            int lColEmailSolicitante = leitor.GetOrdinal("email_solicitante");
            int lColDescricaoRevisao = leitor.GetOrdinal("descricao_revisao");
            int lColDataRevisao = leitor.GetOrdinal("data_revisao");
            int lColCodigoArquivo = leitor.GetOrdinal("codigo_arquivo");
            int lColNumeroCiclo = leitor.GetOrdinal("numero_ciclo");

            while (leitor.Read())
            {
                // Ids, id_responsabilidade and nivel are read with GetInt32 without null checks;
                // nivel is COALESCEd to 0 on the sources without a responsibility. Text columns
                // pass through TextoOuVazio, and state texts are mapped by AprovacaoTextos.
                // Obsoleta is false when null or different from 1. GetInt16 requires a
                // smallint-compatible column.
                AprovacaoItemFluxo lItem = new AprovacaoItemFluxo
                {
                    IdProcesso = leitor.GetInt32(lColIdProcesso),
                    IdCiclo = leitor.GetInt32(lColIdCiclo),
                    IdArquivo = leitor.GetInt32(lColIdArquivo),
                    IdResponsabilidade = leitor.GetInt32(lColIdResponsabilidade),
                    EstadoResponsabilidade = AprovacaoTextos.ParaResponsabilidade(TextoOuVazio(leitor, lColEstadoResponsabilidade)),
                    Nivel = leitor.GetInt32(lColNivel),
                    Grupo = TextoOuVazio(leitor, lColGrupo),
                    NomeArquivo = TextoOuVazio(leitor, lColNomeArquivo),
                    Descricao = TextoOuVazio(leitor, lColDescricao),
                    Revisao = TextoOuVazio(leitor, lColRevisao),
                    EstadoCiclo = AprovacaoTextos.ParaCiclo(TextoOuVazio(leitor, lColEstadoCiclo)),
                    Obsoleta = !leitor.IsDBNull(lColObsoleta) && leitor.GetInt16(lColObsoleta) == 1,
                    EstadoProcesso = AprovacaoTextos.ParaProcesso(TextoOuVazio(leitor, lColEstadoProcesso)),
                    Solicitante = TextoOuVazio(leitor, lColSolicitante),
                    IdSolicitante = leitor.IsDBNull(lColIdSolicitante) ? 0 : leitor.GetInt32(lColIdSolicitante),
                    DataHora = leitor.IsDBNull(lColDataHora) ? (DateTime?)null : leitor.GetDateTime(lColDataHora),
                    TipoArquivo = TextoOuVazio(leitor, lColTipoArquivo),
                    EmailSolicitante = TextoOuVazio(leitor, lColEmailSolicitante),
                    DescricaoRevisao = TextoOuVazio(leitor, lColDescricaoRevisao),
                    DataRevisao = TextoOuVazio(leitor, lColDataRevisao),
                    CodigoArquivo = TextoOuVazio(leitor, lColCodigoArquivo),
                    NumeroCiclo = leitor.IsDBNull(lColNumeroCiclo) ? 0 : leitor.GetInt32(lColNumeroCiclo)
                };
                // IdSolicitante falls back to 0 when null, so such a row is marked as the user's
                // own only if idUsuario is 0.
                lItem.UsuarioESolicitante = lItem.IdSolicitante == idUsuario;
                destino.Add(lItem);
            }
        }

        #endregion

        #region Detalhe do fluxo por processo

        // Monta o detalhe completo de um processo de aprovacao: cabecalho,
        // revisoes, interacoes, grupos do ciclo pedido, acoes permitidas e
        // anexos da observacao.
        public AprovacaoDetalheFluxo ConsultarDetalheFluxo(
            int idProcesso, int idCiclo, int idUsuario, int idEmpresa)
        {
            // The lock is held across all loaders, so the helpers share one connection for the
            // whole detail.
            lock (mTravaOperacao)
            {
                NpgsqlConnection lConexao = null;
                try
                {
                    lConexao = mConexion.getConexionPostgreSQL();
                    // The header query filters by company, so a process from another company
                    // yields null. That is the same result as a missing process or a failure.
                    AprovacaoDetalheFluxo lDetalhe = LerCabecalhoDoProcesso(lConexao, idProcesso, idEmpresa);
                    if (lDetalhe == null)
                    {
                        return null;
                    }
                    // Stored exactly as passed; it is not checked against the process here.
                    lDetalhe.IdCicloSelecionado = idCiclo;

                    // Solicitante e administrador da empresa enxergam a cadeia inteira
                    // de processos; os demais, apenas o processo pedido.
                    bool lEhSolicitante = EhSolicitanteDoProcesso(lConexao, idProcesso, idUsuario);
                    bool lEhAdministradorDaEmpresa = EhAdministradorDaEmpresa(lConexao, idUsuario, idEmpresa);
                    bool lEhAvaliadorPublico = lEhSolicitante || lEhAdministradorDaEmpresa;
                    // The requester and the company administrator get the process chain from
                    // LerCadeiaDeProcessos; anyone else sees only the requested process.
                    List<int> lEscopoProcessos = lEhAvaliadorPublico
                        ? LerCadeiaDeProcessos(lConexao, idProcesso)
                        : new List<int> { idProcesso };

                    // Revisions and interactions use the process scope. Groups, actions and
                    // attachments use only the requested cycle.
                    CarregarRevisoes(lConexao, lDetalhe, lEscopoProcessos, lEhAvaliadorPublico, idUsuario);
                    CarregarInteracoes(lConexao, lDetalhe, lEscopoProcessos, lEhAvaliadorPublico, idUsuario);
                    CarregarGruposDoCiclo(lConexao, lDetalhe, idCiclo);
                    CalcularAcoesDisponiveis(lConexao, lDetalhe, idCiclo, idUsuario, lEhSolicitante, lEhAdministradorDaEmpresa);
                    CarregarAnexosDaObservacao(lConexao, lDetalhe, idCiclo, idUsuario, lEhSolicitante, lEhAdministradorDaEmpresa);
                    // Computed from the user, company and administrator flag, independent of the
                    // requested process and cycle.
                    lDetalhe.PodeCompensarAnexos = ExistemAnexosParaCompensar(
                        lConexao, idUsuario, idEmpresa, lEhAdministradorDaEmpresa);
                    return lDetalhe;
                }
                catch (Exception lErro)
                {
                    ErroHelper.Registrar(lErro, "Erro ao consultar o detalhe da aprovacao");
                    // A failure in any loader discards the partly built detail and returns null.
                    return null;
                }
                finally
                {
                    FecharConexao();
                }
            }
        }

        // Cabecalho do processo: estado atual, solicitante (snapshot de nome)
        // e, quando houver, o processo de origem.
        private AprovacaoDetalheFluxo LerCabecalhoDoProcesso(NpgsqlConnection conexao, int idProcesso, int idEmpresa)
        {
            // The company condition is in the same WHERE as the id, so a process id alone is not
            // enough to read another company's header.
            const string
                lSqlProcesso =
                " SELECT p.id_arquivo_aprovacao_processo, p.aap_estado, " +
                "         p.aap_solicitante_nome_snapshot, p.aap_fk_id_processo_origem " +
                "   FROM public.arquivo_aprovacao_processo p " +
                "  WHERE p.id_arquivo_aprovacao_processo = @idProcesso " +
                "    AND p.aap_fk_id_company = @idEmpresa"
            ;
            using (NpgsqlCommand lComando = new NpgsqlCommand(lSqlProcesso, conexao))
            {
                lComando.Parameters.Add(new NpgsqlParameter("@idProcesso", idProcesso));
                lComando.Parameters.Add(new NpgsqlParameter("@idEmpresa", idEmpresa));
                using (NpgsqlDataReader lLeitor = lComando.ExecuteReader())
                {
                    // With no matching row the method returns null, and ConsultarDetalheFluxo
                    // stops before loading anything else.
                    if (!lLeitor.Read())
                    {
                        return null;
                    }
                    int lColId = lLeitor.GetOrdinal("id_arquivo_aprovacao_processo");
                    int lColEstadoProcesso = lLeitor.GetOrdinal("aap_estado");
                    int lColSolicitante = lLeitor.GetOrdinal("aap_solicitante_nome_snapshot");
                    int lColProcessoOrigem = lLeitor.GetOrdinal("aap_fk_id_processo_origem");

                    // A null state becomes an empty string before mapping. A null origin stays
                    // null rather than becoming 0, so a process without an origin can be told
                    // apart.
                    return new AprovacaoDetalheFluxo
                    {
                        IdProcesso = lLeitor.GetInt32(lColId),
                        EstadoProcesso = AprovacaoTextos.ParaProcesso(
                            TextoOuVazio(lLeitor, lColEstadoProcesso)),
                        Solicitante = TextoOuVazio(lLeitor, lColSolicitante),
                        IdProcessoOrigem = lLeitor.IsDBNull(lColProcessoOrigem)
                            ? (int?)null
                            : lLeitor.GetInt32(lColProcessoOrigem)
                    };
                }
            }
        }
        #endregion
    }
}
