/*
 * Builds the detail view of an approval process and records the approve and observe decisions on a
 * single responsibility. For the view, LerCadeiaDeProcessos gathers the process ids linked by
 * revision. CarregarRevisoes and CarregarInteracoes then query every process in that list, and
 * CarregarGruposDoCiclo loads the groups of one cycle into the same AprovacaoDetalheFluxo.
 * CalcularAcoesDisponiveis reads detalhe.Revisoes and detalhe.Grupos, so it gives meaningful flags
 * only after those loads have run for the same cycle. AprovarResponsabilidade and Observar both
 * hold mTravaOperacao and open one transaction, load and check the decision context, and apply
 * their steps in a fixed order. They commit at the end, and any exception rolls the whole decision
 * back.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using Npgsql;
using NpgsqlTypes;
using LANLENOR.BD;
using LANLENOR.Class;
namespace LANLENOR
{
    // AprovacaoServicoNpgsql.DetalheDecisao.cs
    // Implementacao do aplication service de aprovacao de arquivos. Orquestra as transacoes de aprovacao,
    // observacao, despacho, substituicao e cancelamento, e o resumo do dashboard, formulario principal e
    // tela de detalhe.
    // Regras de negocio:
    // Aprovacao unanime sequencial dentro do grupo; o ciclo encerra o arquivo como aprovado.
    internal partial class AprovacaoServicoNpgsql : IAprovacaoServicoFluxo, IAprovacaoServico
    {
        // Le todos os processos do mesmo arquivo, percorrendo recursivamente os dois sentidos do vinculo de
        // revisao (processo de origem e processos descendentes). Nunca retorna uma lista vazia.
        private List<int> LerCadeiaDeProcessos(NpgsqlConnection conexao, int idProcesso)
        {
            // Collects the ids; the final UNION drops duplicates, and without an ORDER BY the
            // order of the ids is not defined.
            List<int> processos = new List<int>();
            // The anchor rows of both CTEs need the row of @idProcesso to exist. ancestrais climbs
            // through aap_fk_id_processo_origem and descendentes walks down to children of the
            // start only. Example: 10 <- 11 <- 12, starting at 11, gives ancestrais {11,10},
            // descendentes {11,12} and a result of {10,11,12}. A second child 13 of process 10
            // would not be reached from 11. Each recursive UNION also removes rows it has already
            // produced.
            using (NpgsqlCommand comando = new NpgsqlCommand(
                " WITH RECURSIVE ancestrais AS (" + 
                "       SELECT id_arquivo_aprovacao_processo, aap_fk_id_processo_origem " + 
                "         FROM public.arquivo_aprovacao_processo " + 
                "        WHERE id_arquivo_aprovacao_processo = @idProcesso " + 
                "       UNION " + 
                "       SELECT p.id_arquivo_aprovacao_processo, p.aap_fk_id_processo_origem " + 
                "         FROM public.arquivo_aprovacao_processo p " + 
                "         JOIN ancestrais a ON a.aap_fk_id_processo_origem = p.id_arquivo_aprovacao_processo " + 
                " ), descendentes AS (" + 
                "       SELECT id_arquivo_aprovacao_processo " + 
                "         FROM public.arquivo_aprovacao_processo " + 
                "        WHERE id_arquivo_aprovacao_processo = @idProcesso " + 
                "       UNION " + 
                "       SELECT p.id_arquivo_aprovacao_processo " + 
                "         FROM public.arquivo_aprovacao_processo p " + 
                "         JOIN descendentes d ON p.aap_fk_id_processo_origem = d.id_arquivo_aprovacao_processo " + 
                " ) " + 
                " SELECT id_arquivo_aprovacao_processo FROM ancestrais " + 
                " UNION " + 
                " SELECT id_arquivo_aprovacao_processo FROM descendentes", conexao))
            {
                // One parameter serves both anchors because each compares against @idProcesso.
                comando.Parameters.Add(new NpgsqlParameter("@idProcesso", idProcesso));

                using (NpgsqlDataReader leitor = comando.ExecuteReader())
                {
                    // The ordinal is resolved once before the loop rather than looked up by name
                    // on each row.
                    int indiceId = leitor.GetOrdinal("id_arquivo_aprovacao_processo");
                    while (leitor.Read())
                    {
                        processos.Add(leitor.GetInt32(indiceId));
                    }
                }
            }

            // An empty result here means the row for idProcesso was not found, since both CTE
            // anchors start from it.
            if (processos.Count == 0)
            {
                // Defensivo: o processo aberto pelo dashboard sempre existe, mas nunca retornar lista vazia.
                processos.Add(idProcesso);
            }

            return processos;
        }

        // Preenche a lista de revisoes do processo. Sem alcance total, limita os ciclos ao que o usuario
        // recebeu: revisoes em cujos grupos foi designado.
        private void CarregarRevisoes(NpgsqlConnection conexao, AprovacaoDetalheFluxo detalhe, List<int> processos, bool alcanceTotal, int idUsuario)
        {
            // The IN list holds one placeholder per process id; a null list is passed as count 0.
            // Without full scope, the EXISTS keeps only cycles that have at least one group with a
            // responsibility for @idUsuario. Rows are sorted by process id and then by cycle
            // number, so the order follows ids, not the position in the revision chain.
            using (NpgsqlCommand comando = new NpgsqlCommand(
                " SELECT c.id_arquivo_aprovacao_ciclo, c.aac_fk_id_arquivo, c.aac_numero_ciclo, " + 
                "        c.aac_revisao_snapshot, c.aac_estado, c.aac_obsoleto, " + 
                "        c.aac_nome_local_snapshot, c.aac_nome_remoto_snapshot, c.aac_hash_sha256, " + 
                "        c.aac_resposta, c.aac_data_armazenamento, c.aac_data_ativacao, c.aac_data_conclusao " + 
                "   FROM public.arquivo_aprovacao_ciclo c " + 
                "  WHERE c.aac_fk_id_processo IN " + PlaceholdersDeInteiros("@proc", processos == null ? 0 : processos.Count) + " " + (alcanceTotal ? "" : 
                "    AND EXISTS (SELECT 1 " + 
                "                  FROM public.arquivo_aprovacao_grupo gp " + 
                "                  JOIN public.arquivo_aprovacao_responsabilidade rp " + 
                "                    ON rp.aar_fk_id_grupo = gp.id_arquivo_aprovacao_grupo " + 
                "                 WHERE gp.aag_fk_id_ciclo = c.id_arquivo_aprovacao_ciclo " + 
                "                   AND rp.aar_fk_id_usuario = @idUsuario) ") + 
                "  ORDER BY c.aac_fk_id_processo, c.aac_numero_ciclo", conexao))
            {
                // The same "@proc" prefix and the same list feed both the placeholder text and the
                // parameters, so that their names match.
                AdicionarInteiros(comando, "@proc", processos);
                // @idUsuario is added only when the EXISTS clause, which refers to it, has been
                // put into the SQL.
                if (!alcanceTotal)
                {
                    comando.Parameters.Add(new NpgsqlParameter("@idUsuario", idUsuario));
                }

                using (NpgsqlDataReader leitor = comando.ExecuteReader())
                {
                    // All ordinals are resolved once against the result schema before rows are
                    // read.
                    int indiceIdCiclo = leitor.GetOrdinal("id_arquivo_aprovacao_ciclo");
                    int indiceIdArquivo = leitor.GetOrdinal("aac_fk_id_arquivo");
                    int indiceNumero = leitor.GetOrdinal("aac_numero_ciclo");
                    int indiceRevisao = leitor.GetOrdinal("aac_revisao_snapshot");
                    int indiceEstado = leitor.GetOrdinal("aac_estado");
                    int indiceObsoleto = leitor.GetOrdinal("aac_obsoleto");
                    int indiceNomeLocal = leitor.GetOrdinal("aac_nome_local_snapshot");
                    int indiceNomeRemoto = leitor.GetOrdinal("aac_nome_remoto_snapshot");
                    int indiceHash = leitor.GetOrdinal("aac_hash_sha256");
                    int indiceResposta = leitor.GetOrdinal("aac_resposta");
                    int indiceArmazenamento = leitor.GetOrdinal("aac_data_armazenamento");
                    int indiceAtivacao = leitor.GetOrdinal("aac_data_ativacao");
                    int indiceConclusao = leitor.GetOrdinal("aac_data_conclusao");

                    while (leitor.Read())
                    {
                        // Each row is appended to detalhe.Revisoes. The list is not cleared here,
                        // so a second call on the same detail object would add the revisions
                        // again.
                        AprovacaoRevisaoResumo revisao = new AprovacaoRevisaoResumo();
                        revisao.IdCiclo = leitor.GetInt32(indiceIdCiclo);
                        revisao.IdArquivo = leitor.GetInt32(indiceIdArquivo);
                        revisao.NumeroCiclo = leitor.GetInt32(indiceNumero);
                        revisao.Revisao = TextoOuVazio(leitor, indiceRevisao);
                        // NULL columns are read as text through TextoOuVazio before
                        // AprovacaoTextos.ParaCiclo maps them to the enum.
                        revisao.EstadoCiclo = AprovacaoTextos.ParaCiclo(TextoOuVazio(leitor, indiceEstado));
                        // aac_obsoleto is read as a smallint; NULL and any value other than 1 give
                        // false.
                        revisao.Obsoleta = !leitor.IsDBNull(indiceObsoleto) && leitor.GetInt16(indiceObsoleto) == 1;
                        revisao.NomeLocal = TextoOuVazio(leitor, indiceNomeLocal);
                        revisao.NomeRemoto = TextoOuVazio(leitor, indiceNomeRemoto);
                        revisao.HashSha256 = TextoOuVazio(leitor, indiceHash);
                        revisao.Resposta = TextoOuVazio(leitor, indiceResposta);
                        revisao.DataArmazenamento = DataOuNulo(leitor, indiceArmazenamento);
                        revisao.DataAtivacao = DataOuNulo(leitor, indiceAtivacao);
                        revisao.DataConclusao = DataOuNulo(leitor, indiceConclusao);
                        detalhe.Revisoes.Add(revisao);
                    }
                }
            }
        }

        // Le o historico de interacoes do processo. Com tipo, ciclo e revisao explicitos para exibicao.
        private void CarregarInteracoes(NpgsqlConnection conexao, AprovacaoDetalheFluxo detalhe, List<int> processos, bool alcanceTotal, int idUsuario)
        {
            // COALESCE shows the numeric user id as text when no pessoa row matches the user. The
            // LEFT JOIN on the group keeps interactions that have no group. Without full scope,
            // interactions with no cycle are dropped and the rest must belong to a cycle where
            // @idUsuario holds a responsibility. The interaction id breaks ties between equal
            // timestamps.
            using (NpgsqlCommand comando = new NpgsqlCommand(
                " SELECT i.aai_fk_id_ciclo, i.aai_tipo, i.aai_texto, i.aai_data, " + 
                "        COALESCE(pe.pessoa_nome, CAST(i.aai_fk_id_usuario AS VARCHAR)) AS responsavel, " + 
                "        i.aai_fk_id_grupo, ag.aag_grupo_nome_snapshot AS nome_grupo " + 
                "   FROM public.arquivo_aprovacao_interacao i " + 
                "   LEFT JOIN public.pessoa pe ON pe.fk_pessoa_id_login_password = i.aai_fk_id_usuario " + 
                "   LEFT JOIN public.arquivo_aprovacao_grupo ag " + 
                "     ON ag.id_arquivo_aprovacao_grupo = i.aai_fk_id_grupo " + 
                "  WHERE i.aai_fk_id_processo IN " + PlaceholdersDeInteiros("@proc", processos == null ? 0 : processos.Count) + " " + (alcanceTotal ? "" : 
                "    AND i.aai_fk_id_ciclo IS NOT NULL " + 
                "    AND EXISTS (SELECT 1 " + 
                "                  FROM public.arquivo_aprovacao_grupo gp " + 
                "                  JOIN public.arquivo_aprovacao_responsabilidade rp " + 
                "                    ON rp.aar_fk_id_grupo = gp.id_arquivo_aprovacao_grupo " + 
                "                 WHERE gp.aag_fk_id_ciclo = i.aai_fk_id_ciclo " + 
                "                   AND rp.aar_fk_id_usuario = @idUsuario) ") + 
                "  ORDER BY i.aai_data, i.id_arquivo_aprovacao_interacao", conexao))
            {
                // Placeholders and parameters are built from the same list here too, as in
                // CarregarRevisoes.
                AdicionarInteiros(comando, "@proc", processos);
                if (!alcanceTotal)
                {
                    comando.Parameters.Add(new NpgsqlParameter("@idUsuario", idUsuario));
                }

                using (NpgsqlDataReader leitor = comando.ExecuteReader())
                {
                    int indiceIdCiclo = leitor.GetOrdinal("aai_fk_id_ciclo");
                    int indiceTipo = leitor.GetOrdinal("aai_tipo");
                    int indiceTexto = leitor.GetOrdinal("aai_texto");
                    int indiceData = leitor.GetOrdinal("aai_data");
                    int indiceResponsavel = leitor.GetOrdinal("responsavel");
                    int indiceIdGrupo = leitor.GetOrdinal("aai_fk_id_grupo");
                    int indiceNomeGrupo = leitor.GetOrdinal("nome_grupo");

                    while (leitor.Read())
                    {
                        AprovacaoInteracaoResumo interacao = new AprovacaoInteracaoResumo();
                        // A NULL cycle, which can only come back with full scope, is stored as 0;
                        // a NULL group below is treated the same way.
                        interacao.IdCiclo = leitor.IsDBNull(indiceIdCiclo) ? 0 : leitor.GetInt32(indiceIdCiclo);
                        interacao.Tipo = AprovacaoTextos.ParaInteracao(TextoOuVazio(leitor, indiceTipo));
                        interacao.Texto = TextoOuVazio(leitor, indiceTexto);
                        // aai_data is read with no NULL check, unlike the other nullable columns.
                        interacao.DataHora = leitor.GetDateTime(indiceData);
                        interacao.Responsavel = TextoOuVazio(leitor, indiceResponsavel);
                        interacao.IdGrupo = leitor.IsDBNull(indiceIdGrupo) ? 0 : leitor.GetInt32(indiceIdGrupo);
                        interacao.NomeGrupo = TextoOuVazio(leitor, indiceNomeGrupo);
                        detalhe.Interacoes.Add(interacao);
                    }
                }
            }
        }

        // Le apenas os grupos e responsabilidades do ciclo inspecionado, em ordem de nivel.
        private void CarregarGruposDoCiclo(NpgsqlConnection conexao, AprovacaoDetalheFluxo detalhe, int idCiclo)
        {
            // The LEFT JOIN keeps a group with no responsibilities as one row whose responsibility
            // columns are NULL. Sorting by group id first keeps each group's rows together, which
            // the grouping loop below depends on. Only groups of the cycle whose aag_fk_id_company
            // equals gv.GlobalVariables.id_empresaUsuarioLogado are returned.
            using (NpgsqlCommand comando = new NpgsqlCommand(
                " SELECT g.id_arquivo_aprovacao_grupo, g.aag_grupo_nome_snapshot, g.aag_estado, g.aag_nivel_ativo, " + 
                "        r.id_arquivo_aprovacao_responsabilidade, r.aar_fk_id_usuario, " + 
                "        r.aar_usuario_nome_snapshot, r.aar_nivel, r.aar_estado, " + 
                "        r.aar_texto_decisao, r.aar_data_decisao " + 
                "   FROM public.arquivo_aprovacao_grupo g " + 
                "   LEFT JOIN public.arquivo_aprovacao_responsabilidade r " + 
                "     ON r.aar_fk_id_grupo = g.id_arquivo_aprovacao_grupo " + 
                "  WHERE g.aag_fk_id_ciclo = @idCiclo " + 
                "    AND g.aag_fk_id_company = @idEmpresaLogada " + 
                "  ORDER BY g.id_arquivo_aprovacao_grupo, r.aar_nivel, r.id_arquivo_aprovacao_responsabilidade", conexao))
            {
                comando.Parameters.Add(new NpgsqlParameter("@idCiclo", idCiclo));
                comando.Parameters.Add(new NpgsqlParameter("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado));

                using (NpgsqlDataReader leitor = comando.ExecuteReader())
                {
                    int indiceIdGrupo = leitor.GetOrdinal("id_arquivo_aprovacao_grupo");
                    int indiceNomeGrupo = leitor.GetOrdinal("aag_grupo_nome_snapshot");
                    int indiceEstadoGrupo = leitor.GetOrdinal("aag_estado");
                    int indiceNivelAtivo = leitor.GetOrdinal("aag_nivel_ativo");
                    int indiceIdResponsabilidade = leitor.GetOrdinal("id_arquivo_aprovacao_responsabilidade");
                    int indiceIdUsuario = leitor.GetOrdinal("aar_fk_id_usuario");
                    int indiceUsuario = leitor.GetOrdinal("aar_usuario_nome_snapshot");
                    int indiceNivel = leitor.GetOrdinal("aar_nivel");
                    int indiceEstadoResp = leitor.GetOrdinal("aar_estado");
                    int indiceTextoDecisao = leitor.GetOrdinal("aar_texto_decisao");
                    int indiceDataDecisao = leitor.GetOrdinal("aar_data_decisao");

                    // Tracks the group being filled; a new group object starts whenever the group
                    // id changes. Example: rows (5,r1), (5,r2), (7,NULL) give group 5 with two
                    // responsibilities and group 7 with none.
                    AprovacaoGrupoDetalhe grupoAtual = null;
                    int idGrupoAtual = -1;

                    while (leitor.Read())
                    {
                        int idGrupo = leitor.GetInt32(indiceIdGrupo);
                        if (grupoAtual == null || idGrupo != idGrupoAtual)
                        {
                            grupoAtual = new AprovacaoGrupoDetalhe();
                            grupoAtual.IdGrupo = idGrupo;
                            grupoAtual.Nome = TextoOuVazio(leitor, indiceNomeGrupo);
                            grupoAtual.Estado = AprovacaoTextos.ParaGrupo(TextoOuVazio(leitor, indiceEstadoGrupo));
                            // A NULL active level stays null instead of being turned into 0.
                            grupoAtual.NivelAtivo = leitor.IsDBNull(indiceNivelAtivo) ? (int?)null : leitor.GetInt32(indiceNivelAtivo);
                            detalhe.Grupos.Add(grupoAtual);
                            idGrupoAtual = idGrupo;
                        }

                        // A NULL responsibility id marks the single row of a group for which the
                        // LEFT JOIN found no responsibility.
                        if (!leitor.IsDBNull(indiceIdResponsabilidade))
                        {
                            AprovacaoResponsabilidadeResumo responsabilidade = new AprovacaoResponsabilidadeResumo();
                            responsabilidade.IdResponsabilidade = leitor.GetInt32(indiceIdResponsabilidade);
                            responsabilidade.IdUsuario = leitor.GetInt32(indiceIdUsuario);
                            responsabilidade.Usuario = TextoOuVazio(leitor, indiceUsuario);
                            responsabilidade.Nivel = leitor.GetInt32(indiceNivel);
                            responsabilidade.Estado = AprovacaoTextos.ParaResponsabilidade(TextoOuVazio(leitor, indiceEstadoResp));
                            responsabilidade.TextoDecisao = TextoOuVazio(leitor, indiceTextoDecisao);
                            responsabilidade.DataDecisao = DataOuNulo(leitor, indiceDataDecisao);
                            grupoAtual.Responsabilidades.Add(responsabilidade);
                        }
                    }
                }
            }
        }

        // Calcula as flags de acao disponiveis para o usuario no processo atual, sempre baseado no ciclo
        // que o usuario esta inspecionando.
        private void CalcularAcoesDisponiveis(NpgsqlConnection conexao, AprovacaoDetalheFluxo detalhe, int idCiclo, int idUsuario, bool solicitante, bool administrador)
        {
            // These defaults apply when idCiclo is not in detalhe.Revisoes, for example when the
            // restricted scope filtered it out. With them, cicloExiste is false, so PodeAprovar,
            // PodeEnviarParaRevisao and PodeBaixarRevisao are false and RespostaObrigatoria is
            // false.
            EstadoCicloAprovacao estadoCiclo = EstadoCicloAprovacao.AguardandoArmazenamento;
            int numeroCiclo = 1;
            bool cicloExiste = false;
            // The first revision with the inspected cycle id supplies the state and number.
            foreach (AprovacaoRevisaoResumo revisao in detalhe.Revisoes)
            {
                if (revisao.IdCiclo == idCiclo)
                {
                    estadoCiclo = revisao.EstadoCiclo;
                    numeroCiclo = revisao.NumeroCiclo;
                    cicloExiste = true;
                    break;
                }
            }

            // O avaliador tem decisao disponivel em algum grupo carregado.
            bool ehAvaliador = false;
            // The break exits only the inner loop; the outer loop keeps running, but the flag
            // stays true once set. Grupos holds only what CarregarGruposDoCiclo loaded, so the
            // check covers the cycle that was loaded there.
            foreach (AprovacaoGrupoDetalhe grupo in detalhe.Grupos)
            {
                foreach (AprovacaoResponsabilidadeResumo responsabilidade in grupo.Responsabilidades)
                {
                    if (responsabilidade.IdUsuario == idUsuario &&
                        responsabilidade.Estado == EstadoResponsabilidadeAprovacao.Disponivel)
                    {
                        ehAvaliador = true;
                        break;
                    }
                }
            }

            bool processoEmRevisao = detalhe.EstadoProcesso == EstadoProcessoAprovacao.EmRevisao;
            // Asked of the database on every call, whatever the user's role.
            bool existeCicloAberto = ExisteCicloAberto(conexao, detalhe.IdProcesso);

            // Approving needs all three conditions at once: a Disponivel responsibility of the
            // user, the process EmRevisao and the inspected cycle Ativo. Observing uses exactly
            // the same rule.
            detalhe.PodeAprovar = ehAvaliador && processoEmRevisao && estadoCiclo == EstadoCicloAprovacao.Ativo;
            detalhe.PodeObservar = detalhe.PodeAprovar;
            // The correction path runs in two steps: Observado lets the requester start a
            // correction, and EmCorrecao with no open cycle lets them create a new revision.
            detalhe.PodeIniciarCorrecao = solicitante && detalhe.EstadoProcesso == EstadoProcessoAprovacao.Observado;
            detalhe.PodeCriarNovaRevisao = solicitante && detalhe.EstadoProcesso == EstadoProcessoAprovacao.EmCorrecao && !existeCicloAberto;
            // Because of && short-circuiting, ProcessoJaTemSucessor queries only for a requester
            // whose process is Cancelado. In the same way, LimiarDeAbandonoAtingido below runs
            // only for an administrator with a cycle in AguardandoArmazenamento.
            detalhe.PodeCriarNovoProcesso = solicitante &&
                                            detalhe.EstadoProcesso == EstadoProcessoAprovacao.Cancelado &&
                                            !ProcessoJaTemSucessor(conexao, detalhe.IdProcesso);
            detalhe.PodeEnviarParaRevisao = solicitante && cicloExiste && estadoCiclo == EstadoCicloAprovacao.Preparado;
            // A response is required from the second cycle on: cycle 2 gives true, and cycle 1 or
            // the default number 1 gives false.
            detalhe.RespostaObrigatoria = numeroCiclo > 1;
            detalhe.PodeCancelar = (solicitante || administrador) && PermiteCancelamento(detalhe.EstadoProcesso, estadoCiclo, existeCicloAberto);
            // Substitution depends on the administrator role alone, in any process or cycle state.
            detalhe.PodeSubstituir = administrador;
            detalhe.PodeRecuperarPreparacao = administrador && estadoCiclo == EstadoCicloAprovacao.AguardandoArmazenamento &&
                                              LimiarDeAbandonoAtingido(conexao, idCiclo);
            // Download needs a cycle that is in the list and has left AguardandoArmazenamento.
            detalhe.PodeBaixarRevisao = cicloExiste && estadoCiclo != EstadoCicloAprovacao.AguardandoArmazenamento;
        }

        // Define se o cancelamento do processo e permitido no estado atual do ciclo.
        private static bool PermiteCancelamento(EstadoProcessoAprovacao estadoProcesso, EstadoCicloAprovacao estadoCiclo, bool existeCicloAberto)
        {
            // Approved and cancelled processes are terminal states for cancellation, whatever the
            // cycle state is.
            if (estadoProcesso == EstadoProcessoAprovacao.Aprovado || estadoProcesso == EstadoProcessoAprovacao.Cancelado)
            {
                return false;
            }

            // Both conditions must hold. An AguardandoArmazenamento state with no open cycle, such
            // as the default state when the cycle was not found, still allows cancelling.
            if (existeCicloAberto && estadoCiclo == EstadoCicloAprovacao.AguardandoArmazenamento)
            {
                // Ciclo em preparacao ainda sem arquivo armazenado nao pode ser cancelado pelo botao de cancelar comum.
                return false;
            }

            return true;
        }

        // ---------------
        // AprovarResponsabilidade: aprovacao unanime sequencial. Aprova a responsabilidade do usuario,
        // aguarda a unanimidade do nivel, promove o nivel seguinte e, ao aprovar todos os grupos do ciclo,
        // encerra o arquivo como aprovado.
        public AprovacaoResultado AprovarResponsabilidade(int idResponsabilidade, int idUsuario, string observacao)
        {
            // The lock lets only one decision on this object run at a time; the database
            // transaction also groups all of its writes.
            lock (mTravaOperacao)
            {
                NpgsqlConnection conexao = null;
                NpgsqlTransaction transacao = null;
                try
                {
                    conexao = mConexion.getConexionPostgreSQL();
                    transacao = conexao.BeginTransaction();

                    // The decision context is loaded inside the transaction. A null context ends
                    // with a rollback and an error result, before any write.
                    ContextoDecisao contexto = BloquearContextoDaResponsabilidade(conexao, transacao, idResponsabilidade);
                    if (contexto == null)
                    {
                        transacao.Rollback();
                        return AprovacaoResultado.Erro(LanguageManager.T(""));
                    }

                    // Only the user assigned to the responsibility may decide it.
                    if (contexto.IdUsuarioResponsavel != idUsuario)
                    {
                        transacao.Rollback();
                        return AprovacaoResultado.Erro(LanguageManager.T(""));
                    }

                    // The same three states that CalcularAcoesDisponiveis uses for PodeAprovar are
                    // checked again here against the data read in the transaction.
                    if (contexto.EstadoResponsabilidade != EstadoResponsabilidadeAprovacao.Disponivel ||
                        contexto.EstadoCiclo != EstadoCicloAprovacao.Ativo ||
                        contexto.EstadoProcesso != EstadoProcessoAprovacao.EmRevisao)
                    {
                        transacao.Rollback();
                        return AprovacaoResultado.Erro(LanguageManager.T(""));
                    }

                    // The order matters because each step reads what the one before it wrote in
                    // this transaction. Promotion counts pending rows after this responsibility is
                    // APROVADA, and the cycle check counts groups after the group may have become
                    // APROVADO. With the steps swapped, the last approval would not close its
                    // group or cycle.
                    AplicarAprovacaoDaResponsabilidade(conexao, transacao, contexto, idUsuario, observacao);
                    PromoverNivelOuConcluirGrupo(conexao, transacao, contexto);
                    ConcluirCicloSeTodosOsGruposAprovaram(conexao, transacao, contexto, idUsuario);
                    // Attachments prepared for this responsibility are cancelled after an
                    // approval, scoped to the responsibility rather than to the whole cycle as in
                    // Observar.
                    CancelarAnexosNaoVinculadosDaResponsabilidade(conexao, transacao, contexto.IdResponsabilidade, idUsuario,
                        "Responsabilidad aprobada sin observación: adjuntos preparados descartados.");

                    transacao.Commit();
                    return AprovacaoResultado.Ok(LanguageManager.T(""));
                }
                catch (Exception ex)
                {
                    // Any failure in the steps above rolls back the whole decision, so no partial
                    // promotion or release is kept. Errors here go to ErroHelper.Mostrar, while
                    // Observar uses ErroHelper.Registrar.
                    ReverterComSeguranca(transacao);
                    ErroHelper.Mostrar(ex, "Erro ao registrar a aprovacao");
                    return AprovacaoResultado.Erro(LanguageManager.T(""));
                }
                finally
                {
                    // Runs on every path, including the early returns after a rollback.
                    DescartarTransacao(transacao);
                    FecharConexao();
                }
            }
        }

        // Marca a responsabilidade como aprovada e registra a interacao formal da decisao.
        private void AplicarAprovacaoDaResponsabilidade(NpgsqlConnection conexao, NpgsqlTransaction transacao, ContextoDecisao contexto, int idUsuario, string observacao)
        {
            // The guard aar_estado = 'DISPONIVEL' makes the update touch no rows if the state
            // changed after the context was read. A null observation is stored as an empty string,
            // while the interaction below gets observacao unchanged.
            int linhas = ExecutarComando(
                conexao,
                transacao,
                " UPDATE public.arquivo_aprovacao_responsabilidade " + 
                "    SET aar_estado = 'APROVADA', " + 
                "        aar_data_decisao = CURRENT_TIMESTAMP, " + 
                "        aar_texto_decisao = @texto " + 
                "  WHERE id_arquivo_aprovacao_responsabilidade = @id " + 
                "    AND aar_estado = 'DISPONIVEL'",
                new NpgsqlParameter("@id", contexto.IdResponsabilidade),
                new NpgsqlParameter("@texto", observacao ?? string.Empty));

            // The row count goes to ExigirExatamenteUmaLinha before the interaction is recorded.
            ExigirExatamenteUmaLinha(linhas, "aprovacao da responsabilidade");
            InserirInteracao(conexao, transacao, contexto.IdProcesso, contexto.IdCiclo, contexto.IdResponsabilidade,
                TipoInteracaoAprovacao.Aprovacao, observacao, idUsuario);
        }

        // Quando todas as responsabilidades do nivel atual estao APROVADA, promove o proximo nivel do mesmo
        // grupo ou, se nao houver mais niveis, encerra o grupo como APROVADO.
        private void PromoverNivelOuConcluirGrupo(NpgsqlConnection conexao, NpgsqlTransaction transacao, ContextoDecisao contexto)
        {
            // Counts rows at the same level that are neither approved nor out of play. Example:
            // level 2 with APROVADA, APROVADA and SUBSTITUIDA gives 0 and goes on; adding one
            // DISPONIVEL gives 1 and returns.
            int pendenciasNoNivel = Convert.ToInt32(ExecutarEscalar(
                conexao,
                transacao,
                " SELECT COUNT(*) FROM public.arquivo_aprovacao_responsabilidade WHERE aar_fk_id_grupo = @idGrupo AND aar_nivel = @nivel AND aar_estado NOT IN ('SUBSTITUIDA','CANCELADA') AND aar_estado <> 'APROVADA'",
                new NpgsqlParameter("@idGrupo", contexto.IdGrupo),
                new NpgsqlParameter("@nivel", contexto.NivelResponsabilidade)));

            if (pendenciasNoNivel > 0)
            {
                // Ainda faltam aprovacoes neste nivel.
                return;
            }

            // MIN of the higher levels, not level + 1, so gaps are skipped: with levels 1 and 3,
            // the level after 1 is 3. Substituted and cancelled rows do not count as a level.
            object proximoNivelObj = ExecutarEscalar(
                conexao,
                transacao,
                " SELECT MIN(aar_nivel) FROM public.arquivo_aprovacao_responsabilidade WHERE aar_fk_id_grupo = @idGrupo AND aar_nivel > @nivel AND aar_estado NOT IN ('SUBSTITUIDA','CANCELADA')",
                new NpgsqlParameter("@idGrupo", contexto.IdGrupo),
                new NpgsqlParameter("@nivel", contexto.NivelResponsabilidade));

            // MIN over no rows returns SQL NULL, so the result is checked for both null and DBNull
            // before conversion.
            if (proximoNivelObj == null || proximoNivelObj == DBNull.Value)
            {
                // Nao ha mais niveis: encerra o grupo.
                int linhas = ExecutarComando(
                    conexao,
                    transacao,
                    " UPDATE public.arquivo_aprovacao_grupo " + 
                    "    SET aag_estado = 'APROVADO', aag_data_estado = CURRENT_TIMESTAMP " + 
                    "  WHERE id_arquivo_aprovacao_grupo = @idGrupo AND aag_estado = 'EM_ANDAMENTO'",
                    new NpgsqlParameter("@idGrupo", contexto.IdGrupo));
                ExigirExatamenteUmaLinha(linhas, "conclusao do grupo");
                return;
            }

            int proximoNivel = Convert.ToInt32(proximoNivelObj);
            // Only a group still EM_ANDAMENTO can move to the next level.
            int linhasGrupo = ExecutarComando(
                conexao,
                transacao,
                " UPDATE public.arquivo_aprovacao_grupo " + 
                "    SET aag_nivel_ativo = @proximo, aag_data_estado = CURRENT_TIMESTAMP " + 
                "  WHERE id_arquivo_aprovacao_grupo = @idGrupo AND aag_estado = 'EM_ANDAMENTO'",
                new NpgsqlParameter("@idGrupo", contexto.IdGrupo),
                new NpgsqlParameter("@proximo", proximoNivel));
            ExigirExatamenteUmaLinha(linhasGrupo, "promocao de nivel do grupo");

            // Opens the next level by turning its AGUARDANDO rows into DISPONIVEL. The row count
            // is not checked, so a level with no AGUARDANDO rows still counts as promoted.
            ExecutarComando(
                conexao,
                transacao,
                " UPDATE public.arquivo_aprovacao_responsabilidade " + 
                "    SET aar_estado = 'DISPONIVEL', aar_data_disponibilizacao = CURRENT_TIMESTAMP " + 
                "  WHERE aar_fk_id_grupo = @idGrupo AND aar_nivel = @proximo AND aar_estado = 'AGUARDANDO'",
                new NpgsqlParameter("@idGrupo", contexto.IdGrupo),
                new NpgsqlParameter("@proximo", proximoNivel));
        }

        // Quando todos os grupos do ciclo estao APROVADO, encerra o ciclo, o processo e o arquivo.
        private void ConcluirCicloSeTodosOsGruposAprovaram(NpgsqlConnection conexao, NpgsqlTransaction transacao, ContextoDecisao contexto, int idUsuario)
        {
            // Any group not APROVADO or CANCELADO keeps the cycle open.
            int gruposEmAberto = Convert.ToInt32(ExecutarEscalar(
                conexao,
                transacao,
                " SELECT COUNT(*) FROM public.arquivo_aprovacao_grupo WHERE aag_fk_id_ciclo = @idCiclo AND aag_estado NOT IN ('APROVADO','CANCELADO')",
                new NpgsqlParameter("@idCiclo", contexto.IdCiclo)));

            if (gruposEmAberto > 0)
            {
                return;
            }

            // Example: a cycle whose groups are all CANCELADO has 0 open and 0 approved, so it is
            // not concluded.
            int gruposAprovados = Convert.ToInt32(ExecutarEscalar(
                conexao,
                transacao,
                " SELECT COUNT(*) FROM public.arquivo_aprovacao_grupo WHERE aag_fk_id_ciclo = @idCiclo AND aag_estado = 'APROVADO'",
                new NpgsqlParameter("@idCiclo", contexto.IdCiclo)));

            if (gruposAprovados == 0)
            {
                // Ciclo sem grupos aprovados nao pode ser considerado aprovado automaticamente.
                return;
            }

            // Each state change is guarded by the expected prior state: the cycle goes from ATIVO
            // and the process from EM_REVISAO, with each row count checked. The file update below
            // has no state guard.
            int linhasCiclo = ExecutarComando(
                conexao,
                transacao,
                " UPDATE public.arquivo_aprovacao_ciclo " + 
                "    SET aac_estado = 'APROVADO', aac_data_conclusao = CURRENT_TIMESTAMP " + 
                "  WHERE id_arquivo_aprovacao_ciclo = @idCiclo AND aac_estado = 'ATIVO'",
                new NpgsqlParameter("@idCiclo", contexto.IdCiclo));
            ExigirExatamenteUmaLinha(linhasCiclo, "conclusao do ciclo");

            int linhasProcesso = ExecutarComando(
                conexao,
                transacao,
                " UPDATE public.arquivo_aprovacao_processo " + 
                "    SET aap_estado = 'APROVADO', aap_data_estado = CURRENT_TIMESTAMP, " + 
                "        aap_data_conclusao = CURRENT_TIMESTAMP " + 
                "  WHERE id_arquivo_aprovacao_processo = @idProcesso AND aap_estado = 'EM_REVISAO'",
                new NpgsqlParameter("@idProcesso", contexto.IdProcesso));
            ExigirExatamenteUmaLinha(linhasProcesso, "conclusao do processo");

            // Releasing the file also sets arquivo_revisao_obsoleta back to 0 and stamps the
            // release time.
            int linhasArquivo = ExecutarComando(
                conexao,
                transacao,
                " UPDATE public.arquivo " + 
                "    SET arquivo_estado_aprovacao = 'APROVADO', " + 
                "        arquivo_estado_liberacao = 'LIBERADO', " + 
                "        arquivo_revisao_obsoleta = 0, " + 
                "        arquivo_data_liberacao = CURRENT_TIMESTAMP " + 
                "  WHERE id_arquivo = @idArquivo",
                new NpgsqlParameter("@idArquivo", contexto.IdArquivo));
            ExigirExatamenteUmaLinha(linhasArquivo, "liberacao do arquivo");

            // The release interaction belongs to the cycle but not to a responsibility, so that
            // reference is null.
            InserirInteracao(conexao, transacao, contexto.IdProcesso, contexto.IdCiclo, null,
                TipoInteracaoAprovacao.Liberacao, "File released.", idUsuario);
        }

        // Observar(int,int,string) repassa para a sobrecarga com lista de anexos nula.
        public AprovacaoResultado Observar(int idResponsabilidade, int idUsuario, string observacao)
        {
            // Passing null as the list means no attachments are linked.
            return Observar(idResponsabilidade, idUsuario, observacao, null);
        }

        // ---------------
        // Observar: registra a observacao da responsabilidade do usuario. Os anexos informados em idsAnexos
        // sao vinculados a observacao recem-registrada, na mesma transacao, e os anexos do ciclo que nao
        // foram vinculados sao cancelados.
        public AprovacaoResultado Observar(int idResponsabilidade, int idUsuario, string observacao, IList<int> idsAnexos)
        {
            // IsNullOrEmpty runs first, so Trim is never called on null. A text of spaces only is
            // rejected before the lock or any database work.
            if (string.IsNullOrEmpty(observacao) || observacao.Trim().Length == 0)
            {
                return AprovacaoResultado.Erro(LanguageManager.T("mb_504870bbc7"));
            }

            lock (mTravaOperacao)
            {
                NpgsqlConnection conexao = null;
                NpgsqlTransaction transacao = null;
                try
                {
                    conexao = mConexion.getConexionPostgreSQL();
                    transacao = conexao.BeginTransaction();

                    ContextoDecisao contexto = BloquearContextoDaResponsabilidade(conexao, transacao, idResponsabilidade);
                    if (contexto == null)
                    {
                        transacao.Rollback();
                        return AprovacaoResultado.Erro(LanguageManager.T(""));
                    }

                    if (contexto.IdUsuarioResponsavel != idUsuario)
                    {
                        transacao.Rollback();
                        return AprovacaoResultado.Erro(LanguageManager.T(""));
                    }

                    if (contexto.EstadoResponsabilidade != EstadoResponsabilidadeAprovacao.Disponivel ||
                        contexto.EstadoCiclo != EstadoCicloAprovacao.Ativo ||
                        contexto.EstadoProcesso != EstadoProcessoAprovacao.EmRevisao)
                    {
                        transacao.Rollback();
                        return AprovacaoResultado.Erro(LanguageManager.T(""));
                    }

                    // Runs before any write, so a rejection only needs a rollback and nothing is
                    // undone.
                    if (ExistemAnexosDoObservadorForaDaLista(conexao, transacao, idResponsabilidade, idsAnexos))
                    {
                        // Defensivo: nunca cancela um anexo do observador que nao pertence a esta responsabilidade.
                        transacao.Rollback();
                        return AprovacaoResultado.Erro(LanguageManager.T("mb_90422e5dad"));
                    }

                    // The trimmed text is stored, and the returned interaction id is what the
                    // attachments are linked to next.
                    int idInteracao = AplicarObservacao(conexao, transacao, contexto, idUsuario, observacao.Trim());
                    // Linking comes before the cycle-wide cancellation, so the attachments just
                    // tied to idInteracao are already linked when unlinked ones are cancelled.
                    VincularAnexosDaObservacao(conexao, transacao, idInteracao, contexto, idUsuario, idsAnexos);
                    // Unlike approval, this cancels unlinked attachments across the whole cycle,
                    // and no level promotion or cycle conclusion follows an observation here.
                    CancelarAnexosNaoVinculadosDoCiclo(conexao, transacao, contexto.IdCiclo, idUsuario, "Responsabilidad cancelada por la observación del ciclo.");

                    transacao.Commit();
                    return AprovacaoResultado.Ok(LanguageManager.T("mb_c543245214"));
                }
                catch (Exception ex)
                {
                    // A failure anywhere, including linking or cancelling attachments, rolls back
                    // the observation itself.
                    ReverterComSeguranca(transacao);
                    ErroHelper.Registrar(ex, "Erro ao registrar a observacao");
                    return AprovacaoResultado.Erro(LanguageManager.T("mb_b180521e1e"));
                }
                finally
                {
                    DescartarTransacao(transacao);
                    FecharConexao();
                }
            }
        }
    }
}
