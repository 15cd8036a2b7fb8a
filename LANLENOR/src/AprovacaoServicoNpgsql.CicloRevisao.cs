/*
 * Drives the approval workflow's state changes for a file revision in PostgreSQL: observing a
 * cycle, starting a correction, confirming remote storage, activating a prepared cycle and
 * cancelling a process. Each public method takes the instance lock, opens a connection, begins a
 * transaction, loads the process or cycle context, validates the caller and the current state, and
 * then either rolls back with an error result or applies the changes and commits. The apply steps
 * are private helpers that run inside the caller's open transaction and never commit themselves.
 * Repeated storage confirmations and activations are compared against what is already stored and
 * recorded, and an exact repeat is answered without writing anything.
 */
using Npgsql;
using LANLENOR.Class;
using System;
using System.Windows.Forms;

namespace LANLENOR
{
    /// <summary>
    /// Implementacao PostgreSQL/Npgsql do fluxo de aprovacao de arquivos.
    /// Toda operacao usa transacao explicita e SQL parametrizado.
    /// </summary>
    internal partial class AprovacaoServicoNpgsql : IAprovacaoServicoFluxo, IAprovacaoServico
    {
        #region Observacao e correcao

        /// <summary>
        /// Passo executado dentro da transacao ja aberta. Fecha o ciclo como
        /// observado e bloqueia o arquivo nessa revisao.
        /// </summary>
        private int AplicarObservacao(Npgsql.NpgsqlConnection conexao, Npgsql.NpgsqlTransaction transacao, ContextoDecisao contexto, int idUsuario, string observacao)
        {
            // A resposta observada fica registrada na propria responsabilidade.
            ExigirExatamenteUmaLinha(ExecutarComando(conexao, transacao,
                " UPDATE public.arquivo_aprovacao_responsabilidade " +
                "    SET aar_estado = 'OBSERVADA', aar_data_decisao = CURRENT_TIMESTAMP, " +
                "        aar_texto_decisao = @texto " +
                "  WHERE id_arquivo_aprovacao_responsabilidade = @id AND aar_estado = 'DISPONIVEL'",
                new NpgsqlParameter("@id", contexto.IdResponsabilidade),
                new NpgsqlParameter("@texto", observacao)), "observacao da responsabilidade");

            // The origin group is updated by id alone, with no state condition, so the only state
            // guard on this path is the one on the responsibility update above.
            ExigirExatamenteUmaLinha(ExecutarComando(conexao, transacao,
                " UPDATE public.arquivo_aprovacao_grupo " +
                "    SET aag_estado = 'OBSERVADO', aag_data_estado = CURRENT_TIMESTAMP " +
                "  WHERE id_arquivo_aprovacao_grupo = @idGrupo",
                new NpgsqlParameter("@idGrupo", contexto.IdGrupo)), "observacao do grupo de origem");

            // Os grupos nao decididos sao cancelados na mesma transacao: nao pode
            // restar responsabilidade disponivel depois de o ciclo ser observado.
            ExecutarComando(conexao, transacao,
                " UPDATE public.arquivo_aprovacao_responsabilidade " +
                "    SET aar_estado = 'CANCELADA', aar_data_decisao = CURRENT_TIMESTAMP " +
                "  WHERE aar_estado IN ('AGUARDANDO','DISPONIVEL') " +
                "    AND aar_fk_id_grupo IN (SELECT id_arquivo_aprovacao_grupo " +
                "                              FROM public.arquivo_aprovacao_grupo " +
                "                             WHERE aag_fk_id_ciclo = @idCiclo)",
                new NpgsqlParameter("@idCiclo", contexto.IdCiclo));
            // The origin group was already set to OBSERVADO in the step above, so this filter
            // leaves it and any approved group untouched. If the order were swapped, the origin
            // group would end up CANCELADO.
            ExecutarComando(conexao, transacao,
                " UPDATE public.arquivo_aprovacao_grupo " +
                "    SET aag_estado = 'CANCELADO', aag_data_estado = CURRENT_TIMESTAMP " +
                "  WHERE aag_fk_id_ciclo = @idCiclo " +
                "    AND aag_estado NOT IN ('APROVADO','OBSERVADO')",
                new NpgsqlParameter("@idCiclo", contexto.IdCiclo));

            // The 'ATIVO' condition makes a cycle that was already closed update zero rows, and
            // that count goes to the exactly-one-row check. The cycle is also flagged obsolete
            // here.
            ExigirExatamenteUmaLinha(ExecutarComando(conexao, transacao,
                " UPDATE public.arquivo_aprovacao_ciclo " +
                "    SET aac_estado = 'OBSERVADO', aac_obsoleto = 1, aac_data_conclusao = CURRENT_TIMESTAMP " +
                "  WHERE id_arquivo_aprovacao_ciclo = @idCiclo AND aac_estado = 'ATIVO'",
                new NpgsqlParameter("@idCiclo", contexto.IdCiclo)), "observacao do ciclo");

            // The file is marked as observed, blocked from release and flagged as an obsolete
            // revision, filtered only by file id.
            ExigirExatamenteUmaLinha(ExecutarComando(conexao, transacao,
                " UPDATE public.arquivo " +
                "    SET arquivo_estado_aprovacao = 'OBSERVADO', " +
                "        arquivo_estado_liberacao = 'BLOQUEADO', " +
                "        arquivo_revisao_obsoleta = 1 " +
                "  WHERE id_arquivo = @idArquivo",
                new NpgsqlParameter("@idArquivo", contexto.IdArquivo)), "bloqueio do arquivo observado");

            // Only a process in EM_REVISAO moves to OBSERVADO, so a process already in another
            // state gives a zero count for the check.
            ExigirExatamenteUmaLinha(ExecutarComando(conexao, transacao,
                " UPDATE public.arquivo_aprovacao_processo " +
                "    SET aap_estado = 'OBSERVADO', aap_data_estado = CURRENT_TIMESTAMP " +
                "  WHERE id_arquivo_aprovacao_processo = @idProcesso AND aap_estado = 'EM_REVISAO'",
                new NpgsqlParameter("@idProcesso", contexto.IdProcesso)), "observacao do processo");

            // The observation text is recorded as an interaction tied to the process, cycle and
            // responsibility, and the id of that interaction is this method's return value.
            return InserirInteracaoRetornandoId(conexao, transacao, contexto.IdProcesso,
                contexto.IdCiclo, contexto.IdResponsabilidade, TipoInteracaoAprovacao.Observacao,
                observacao, idUsuario);
        }

        /// <summary>
        /// Inicia a correcao de um ciclo observado. Passa o processo de OBSERVADO
        /// para EM_CORRECAO e registra o inicio da correcao; o ciclo observado
        /// fica preservado integralmente.
        /// </summary>
        public AprovacaoResultado IniciarCorrecao(int idProcesso, int idUsuario)
        {
            // The lock on mTravaOperacao serializes every operation of this instance that takes
            // it, so two of these workflow methods on the same object never interleave their
            // transactions.
            lock (mTravaOperacao)
            {
                Npgsql.NpgsqlConnection conexao = null;
                Npgsql.NpgsqlTransaction transacao = null;

                try
                {
                    // A connection and a transaction are obtained on every call. Both are released
                    // in the finally block, whichever return path is taken.
                    conexao = mConexion.getConexionPostgreSQL();
                    transacao = conexao.BeginTransaction();

                    // The process is loaded inside the transaction before any check. A null result
                    // is reported as a not-found error after rolling back.
                    ContextoProcesso processo = BloquearProcesso(conexao, transacao, idProcesso);
                    if (processo == null)
                    {
                        transacao.Rollback();
                        return AprovacaoResultado.Erro(LanguageManager.T("mb_edecc79ce1"));
                    }

                    // Only the requester recorded on the process may start a correction. There is
                    // no administrator override here, unlike Cancelar.
                    if (processo.IdSolicitante != idUsuario)
                    {
                        transacao.Rollback();
                        return AprovacaoResultado.Erro(LanguageManager.T("aprv_sba_apenas_solicitante_pode_corrigir"));
                    }

                    // Correction can start only from the observed state. For example, a process
                    // still in EM_REVISAO or already EM_CORRECAO is rejected here without writes.
                    if (processo.Estado != EstadoProcessoAprovacao.Observado)
                    {
                        transacao.Rollback();
                        return AprovacaoResultado.Erro(LanguageManager.T("aprv_sba_so_possivel_iniciar_correcao_observado"));
                    }

                    // Localiza o ultimo ciclo observado para amarrar o evento de correcao.
                    int idCicloObservado = ObterUltimoCicloObservado(conexao, transacao, idProcesso);
                    // Any id of zero or below is treated as "no observed cycle found". That way
                    // the correction event is never written without a cycle to attach it to.
                    if (idCicloObservado <= 0)
                    {
                        transacao.Rollback();
                        return AprovacaoResultado.Erro(LanguageManager.T("aprv_sba_ciclo_observado_nao_encontrado"));
                    }

                    // The SQL repeats the OBSERVADO condition already checked in memory, so the
                    // update only matches while the process is still in that state.
                    ExigirExatamenteUmaLinha(ExecutarComando(conexao, transacao,
                        @" UPDATE public.arquivo_aprovacao_processo
                            SET aap_estado = 'EM_CORRECAO', aap_data_estado = CURRENT_TIMESTAMP
                          WHERE id_arquivo_aprovacao_processo = @idProcesso AND aap_estado = 'OBSERVADO'",
                        new NpgsqlParameter("@idProcesso", idProcesso)), "inicio da correcao");

                    // The event is tied to the observed cycle and to no responsibility, with a
                    // fixed text. The observed cycle itself is not modified by this method.
                    InserirInteracao(conexao, transacao, idProcesso, idCicloObservado, null,
                        TipoInteracaoAprovacao.InicioCorrecao, "Correction started.", idUsuario);

                    // Commit happens only after both the state change and the event were written,
                    // so either both are stored or neither is.
                    transacao.Commit();
                    return AprovacaoResultado.Ok(LanguageManager.T("aprv_sba_correcao_iniciada"));
                }
                catch (Exception ex)
                {
                    // Any exception from a query or from a row-count check lands here. The
                    // transaction is reverted, the error is shown to the user and a generic error
                    // result is returned instead of propagating.
                    ReverterComSeguranca(transacao);
                    ErroHelper.Mostrar(ex, "Erro ao iniciar a correcao");
                    return AprovacaoResultado.Erro(LanguageManager.T("mb_be21302267"));
                }
                finally
                {
                    // Runs on every exit, including the early returns after Rollback, so the
                    // transaction and the connection are always released.
                    DescartarTransacao(transacao);
                    FecharConexao();
                }
            }
        }

        #endregion

        #region Preparacao

        /// <summary>
        /// Confirma, em uma unica transacao, a presenca fisica do arquivo remoto e
        /// a abertura do ciclo preparado.
        ///
        /// Uma chamada repetida com os mesmos nome e hash e aceita como retorno
        /// seguro; a mesma chamada com dados diferentes e rejeitada como conflito.
        /// </summary>
        public AprovacaoPreparacaoResultado ConfirmarArmazenamento(int idCiclo, int idUsuario, string nomeRemoto, string hash)
        {
            // A null name becomes empty and surrounding spaces are trimmed. A name made only of
            // whitespace therefore fails the length check below.
            string nomeNormalizado = nomeRemoto == null ? string.Empty : nomeRemoto.Trim();
            // The hash is normalized and validated before the lock is taken, so malformed input
            // returns without touching the database.
            string hashNormalizado = AprovacaoTextos.NormalizarHash(hash);

            if (nomeNormalizado.Length == 0)
            {
                return AprovacaoPreparacaoResultado.Erro(LanguageManager.T("mb_866732bbd9"));
            }

            if (!AprovacaoTextos.HashValido(hashNormalizado))
            {
                return AprovacaoPreparacaoResultado.Erro(LanguageManager.T("aprv_sba_hash_sha256_invalido"));
            }

            lock (mTravaOperacao)
            {
                Npgsql.NpgsqlConnection conexao = null;
                Npgsql.NpgsqlTransaction transacao = null;

                try
                {
                    conexao = mConexion.getConexionPostgreSQL();
                    transacao = conexao.BeginTransaction();

                    ContextoCiclo ciclo = BloquearCicloEProcesso(conexao, transacao, idCiclo);
                    if (ciclo == null)
                    {
                        transacao.Rollback();
                        return AprovacaoPreparacaoResultado.Erro(LanguageManager.T("aprv_sba_ciclo_nao_encontrado"));
                    }

                    // The cycle must belong to the logged user's company. The same company id is
                    // also repeated as a SQL filter in the update helper.
                    if (ciclo.IdEmpresa != gv.GlobalVariables.id_empresaUsuarioLogado)
                    {
                        transacao.Rollback();
                        return AprovacaoPreparacaoResultado.Erro(LanguageManager.T("aprv_sba_processo_outra_empresa"));
                    }

                    // Any state other than AGUARDANDO_ARMAZENAMENTO is treated as a possible
                    // repeat. The transaction is rolled back even when the evaluation returns Ok,
                    // because nothing is written on that path.
                    if (ciclo.Estado != EstadoCicloAprovacao.AguardandoArmazenamento)
                    {
                        AprovacaoPreparacaoResultado repetida = AvaliarConfirmacaoIdempotente(
                            conexao, transacao, ciclo, nomeNormalizado, hashNormalizado);
                        transacao.Rollback();
                        return repetida;
                    }

                    // The cycle creator is recorded as author of the new-revision event and the
                    // current user as the one confirming storage. The false flag selects the
                    // normal confirmation text rather than the administrative-recovery text.
                    AplicarConfirmacaoDeArmazenamento(conexao, transacao, ciclo,
                        nomeNormalizado, hashNormalizado,
                        ciclo.IdCriador, idUsuario, false);

                    transacao.Commit();

                    // The reported state is PREPARADO because the helper just moved the cycle from
                    // AGUARDANDO_ARMAZENAMENTO to that state.
                    return AprovacaoPreparacaoResultado.Ok(ciclo.IdProcesso, ciclo.IdCiclo,
                        EstadoCicloAprovacao.Preparado, LanguageManager.T("aprv_sba_armazenamento_confirmado"));
                }
                catch (Exception ex)
                {
                    ReverterComSeguranca(transacao);
                    ErroHelper.Mostrar(ex, "Erro ao confirmar o armazenamento da revisao");
                    return AprovacaoPreparacaoResultado.Erro(LanguageManager.T("mb_2ad912257a"));
                }
                finally
                {
                    DescartarTransacao(transacao);
                    FecharConexao();
                }
            }
        }

        /// <summary>
        /// Decide se uma confirmacao repetida e a mesma operacao ja duravel ou uma
        /// tentativa de sobrescrita. So a repeticao exatamente igual e aceita.
        /// </summary>
        private AprovacaoPreparacaoResultado AvaliarConfirmacaoIdempotente(Npgsql.NpgsqlConnection conexao, Npgsql.NpgsqlTransaction transacao, ContextoCiclo ciclo, string nomeRemoto, string hash)
        {
            // A repeat matches only if storage was already dated and a remote name is stored. The
            // trimmed stored name must also equal the input with case-sensitive ordinal
            // comparison, and both hashes must match after the same normalization. For example, a
            // stored "R1.pdf " matches an input " R1.pdf", but not "r1.pdf".
            bool mesmoArmazenamento = ciclo.DataArmazenamento.HasValue
                && !string.IsNullOrEmpty(ciclo.NomeRemoto)
                && string.Equals(ciclo.NomeRemoto.Trim(), nomeRemoto, StringComparison.Ordinal)
                && string.Equals(AprovacaoTextos.NormalizarHash(ciclo.Hash), hash, StringComparison.Ordinal);

            if (!mesmoArmazenamento)
            {
                return AprovacaoPreparacaoResultado.Erro(LanguageManager.T("aprv_sba_ciclo_ja_confirmado"));
            }

            // Even with matching data, the cycle must hold exactly one new-revision event and
            // exactly one storage-confirmed event. Counts of 0 or 2 mean a partial or doubled
            // record, which is reported as an error rather than as a repeat.
            int eventosRevisao = ContarInteracoes(conexao, transacao, ciclo.IdCiclo, TipoInteracaoAprovacao.NovaRevisao);
            int eventosArmazenamento = ContarInteracoes(conexao, transacao, ciclo.IdCiclo, TipoInteracaoAprovacao.ArmazenamentoConfirmado);

            if (eventosRevisao != 1 || eventosArmazenamento != 1)
            {
                return AprovacaoPreparacaoResultado.Erro(LanguageManager.T("mb_46d432594c"));
            }

            // The cycle's current state is reported rather than PREPARADO, because a repeated
            // confirmation can arrive after the cycle has already moved on, for example to ATIVO.
            return AprovacaoPreparacaoResultado.Ok(ciclo.IdProcesso, ciclo.IdCiclo, ciclo.Estado,
                LanguageManager.T("aprv_sba_armazenamento_ja_confirmado"));
        }

        /// <summary>
        /// Aplica a confirmacao de armazenamento e os dois eventos do ciclo. E
        /// chamada apenas quando o ciclo esta AGUARDANDO_ARMAZENAMENTO: NUNCA em
        /// repeticao idempotente. A condicao 'aac_estado = AGUARDANDO_ARMAZENAMENTO'
        /// protege contra sobrescrita concorrente; um zero linha aqui e uma falha
        /// de consistencia.
        /// </summary>
        private void AplicarConfirmacaoDeArmazenamento(Npgsql.NpgsqlConnection conexao, Npgsql.NpgsqlTransaction transacao, ContextoCiclo ciclo, string nomeRemoto, string hash, int idAutorNovaRevisao, int idAutorConfirmacao, bool recuperacaoAdministrativa)
        {
            // The company and state conditions make this update match only a cycle of the logged
            // company that is still waiting for storage. A concurrent confirmation that already
            // moved it yields a zero count for the check.
            ExigirExatamenteUmaLinha(ExecutarComando(conexao, transacao,
                " UPDATE public.arquivo_aprovacao_ciclo " +
                "    SET aac_estado = 'PREPARADO', " +
                "        aac_nome_remoto_snapshot = @nomeRemoto, " +
                "        aac_hash_sha256 = @hash, " +
                "        aac_data_armazenamento = CURRENT_TIMESTAMP " +
                "  WHERE id_arquivo_aprovacao_ciclo = @idCiclo " +
                "    AND aac_fk_id_company = @idEmpresaLogada " +
                "    AND aac_estado = 'AGUARDANDO_ARMAZENAMENTO'",
                new NpgsqlParameter("@idCiclo", ciclo.IdCiclo),
                new NpgsqlParameter("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado),
                new NpgsqlParameter("@nomeRemoto", nomeRemoto),
                new NpgsqlParameter("@hash", hash)), "confirmacao do armazenamento");

            // The file copies the confirmed hash and stays blocked from release while the cycle is
            // only prepared.
            ExigirExatamenteUmaLinha(ExecutarComando(conexao, transacao,
                " UPDATE public.arquivo " +
                "    SET arquivo_estado_aprovacao = 'PREPARADO', " +
                "        arquivo_estado_liberacao = 'BLOQUEADO', " +
                "        arquivo_hash_sha256 = @hash " +
                "  WHERE id_arquivo = @idArquivo " +
                "    AND arquivo_fk_id_company = @idEmpresaLogada",
                new NpgsqlParameter("@idArquivo", ciclo.IdArquivo),
                new NpgsqlParameter("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado),
                new NpgsqlParameter("@hash", hash)), "marcacao do arquivo preparado");

            // Both events are written only after the two updates, so a failed update leaves no
            // events behind once the caller rolls back. For example, Revisao 3 yields the text
            // "Revision 3 registered."
            InserirInteracao(conexao, transacao, ciclo.IdProcesso, ciclo.IdCiclo, null,
                TipoInteracaoAprovacao.NovaRevisao, "Revision " + ciclo.Revisao + " registered.", idAutorNovaRevisao);

            InserirInteracao(conexao, transacao, ciclo.IdProcesso, ciclo.IdCiclo, null,
                TipoInteracaoAprovacao.ArmazenamentoConfirmado,
                recuperacaoAdministrativa
                    ? "Storage confirmed by administrative recovery."
                    : "Storage confirmed.",
                idAutorConfirmacao);
        }

        /// <summary>
        /// Ativa o ciclo preparado e o envia a analise. A revisao inicial nao
        /// aceita resposta; as seguintes exigem resposta. A ativacao, os eventos,
        /// os grupos e o arquivo ficam em uma unica transacao.
        /// </summary>
        public AprovacaoResultado AtivarCicloPreparado(int idCiclo, int idUsuario, string resposta)
        {
            // A null response becomes empty, and the trimmed value is what gets compared against
            // the stored response and what gets written.
            string respostaNormalizada = resposta == null ? string.Empty : resposta.Trim();

            lock (mTravaOperacao)
            {
                Npgsql.NpgsqlConnection conexao = null;
                Npgsql.NpgsqlTransaction transacao = null;

                try
                {
                    conexao = mConexion.getConexionPostgreSQL();
                    transacao = conexao.BeginTransaction();

                    ContextoCiclo ciclo = BloquearCicloEProcesso(conexao, transacao, idCiclo);
                    if (ciclo == null)
                    {
                        transacao.Rollback();
                        return AprovacaoResultado.Erro(LanguageManager.T("aprv_sba_ciclo_nao_encontrado"));
                    }

                    // Only the process requester can activate the cycle, and the requester id is
                    // read from the cycle context.
                    if (ciclo.IdSolicitante != idUsuario)
                    {
                        transacao.Rollback();
                        return AprovacaoResultado.Erro(LanguageManager.T("aprv_sba_apenas_solicitante_ativa_ciclo"));
                    }

                    // Both counts are taken before any writes, so they describe the cycle as it
                    // was when this call started. They are what tells a fresh activation apart
                    // from a repeat or a partial record.
                    int envios = ContarInteracoes(conexao, transacao, idCiclo, TipoInteracaoAprovacao.EnvioRevisao);
                    int respostas = ContarInteracoes(conexao, transacao, idCiclo, TipoInteracaoAprovacao.Resposta);

                    // A non-null result ends the call, and that includes Ok results for exact
                    // repeats. The rollback then discards nothing, because no writes have happened
                    // yet at this point.
                    AprovacaoResultado estadoNaoNormal = AvaliarAtivacaoNaoNormal(conexao, transacao,
                        ciclo, envios, respostas, respostaNormalizada);

                    if (estadoNaoNormal != null)
                    {
                        transacao.Rollback();
                        return estadoNaoNormal;
                    }

                    // From the second cycle on, a non-empty response is required. On cycle 1 any
                    // response text is accepted here, but AtivarCiclo does not write it.
                    if (ciclo.NumeroCiclo > 1 && respostaNormalizada.Length == 0)
                    {
                        transacao.Rollback();
                        return AprovacaoResultado.Erro(LanguageManager.T("mb_aaa62eef96"));
                    }

                    // Activation, response, events, file, process, groups and responsibilities are
                    // committed together or not at all.
                    AtivarCiclo(conexao, transacao, ciclo, idUsuario, respostaNormalizada);
                    transacao.Commit();
                    return AprovacaoResultado.Ok(LanguageManager.T("mb_8445ce7328"));
                }
                catch (Exception ex)
                {
                    ReverterComSeguranca(transacao);
                    ErroHelper.Mostrar(ex, "Erro ao enviar a revisao para analise");
                    return AprovacaoResultado.Erro(LanguageManager.T("mb_783ab04ceb"));
                }
                finally
                {
                    DescartarTransacao(transacao);
                    FecharConexao();
                }
            }
        }

        /// <summary>
        /// Avalia a ativacao quando o ciclo ja saiu de PREPARADO. So e aceita a
        /// repeticao exatamente igual a operacao original; qualquer sobrescrita do
        /// envio original ou da resposta da revisao (R2 em diante) e rejeitada.
        /// Retornar null significa que o estado permite a ativacao normal.
        /// </summary>
        private AprovacaoResultado AvaliarAtivacaoNaoNormal(Npgsql.NpgsqlConnection conexao, Npgsql.NpgsqlTransaction transacao, ContextoCiclo ciclo, int envios, int respostas, string respostaInformada)
        {
            // In PREPARADO, only a cycle with no submission and no response events may be
            // activated normally. For example, a cycle with respostas = 1 and envios = 0 shows a
            // partial earlier attempt and is rejected.
            if (ciclo.Estado == EstadoCicloAprovacao.Preparado)
            {
                // Sem envio nem resposta: ativacao normal; evento parcial e reprocesso inseguro.
                if (envios == 0 && respostas == 0)
                {
                    return null;
                }

                return AprovacaoResultado.Erro(LanguageManager.T("aprv_sba_ciclo_preparado_incompleto"));
            }

            // A cancelled cycle is never reactivated. If it had been sent before with the same
            // data, the repeat is answered with Ok, and otherwise it is an error.
            if (ciclo.Estado == EstadoCicloAprovacao.Cancelado)
            {
                if (envios == 0 && respostas == 0)
                {
                    return AprovacaoResultado.Erro(LanguageManager.T("aprv_sba_ciclo_cancelado_sem_envio"));
                }

                if (ConjuntoDeAtivacaoCompleto(conexao, transacao, ciclo, envios, respostas, respostaInformada))
                {
                    return AprovacaoResultado.Ok(LanguageManager.T("aprv_sba_ciclo_cancelado_ja_enviado"));
                }

                return AprovacaoResultado.Erro(LanguageManager.T("aprv_sba_ciclo_jamais_reativado"));
            }

            // Any other state, such as ATIVO or OBSERVADO, is accepted only as an exact repeat of
            // the original activation. For example, on cycle 2 in ATIVO with envios = 1, respostas
            // = 1 and a stored response "adjusted", the input "adjusted" gets Ok.
            if (ConjuntoDeAtivacaoCompleto(conexao, transacao, ciclo, envios, respostas, respostaInformada))
            {
                return AprovacaoResultado.Ok(LanguageManager.T("aprv_sba_ciclo_ja_enviado_analise"));
            }

            // With no submission event at all, the cycle left PREPARADO without a recorded
            // submission, which gets its own error message.
            if (envios == 0)
            {
                return AprovacaoResultado.Erro(LanguageManager.T("aprv_sba_ciclo_sem_envio_registrado"));
            }

            // What remains is a submission record that does not match the call. For example, cycle
            // 2 in ATIVO with a stored "adjusted" and the input "other" ends here.
            return AprovacaoResultado.Erro(LanguageManager.T("mb_b70011d15e"));
        }

        /// <summary>
        /// Indica se o ciclo preserva exatamente o que a ativacao original teria
        /// gravado: envio original e, a partir do segundo ciclo, a mesma resposta
        /// da revisao. Uma resposta diferente nunca completa este estado.
        /// </summary>
        private bool ConjuntoDeAtivacaoCompleto(Npgsql.NpgsqlConnection conexao, Npgsql.NpgsqlTransaction transacao, ContextoCiclo ciclo, int envios, int respostas, string respostaInformada)
        {
            // Cycle 1 is complete only with a single submission event and no response event. A
            // response count of 1 on cycle 1 therefore makes it incomplete.
            if (ciclo.NumeroCiclo == 1)
            {
                // Inicial: o envio original e o evento unico; nao existe resposta.
                return envios == 1 && respostas == 0;
            }

            // Later cycles need exactly one submission and exactly one response. Counts of 0 or 2
            // are treated as a partial record, so the operation is not replayed on top of it.
            if (envios != 1 || respostas != 1)
            {
                return false; // reprocesso inseguro: evento parcial
            }

            // The stored response is trimmed, with null taken as empty, and compared ordinally
            // with the already trimmed input. For example, a stored "Fixed " matches "Fixed" but
            // not "fixed".
            return string.Equals(
                ciclo.Resposta == null ? string.Empty : ciclo.Resposta.Trim(),
                respostaInformada,
                StringComparison.Ordinal);
        }

        /// <summary>
        /// Aplicacao compartilhada da ativacao, executada apenas no estado
        /// PREPARADO: grava a resposta da revisao quando exigida, ativa o ciclo,
        /// registra o envio e move o arquivo, o processo, os grupos aguardando e
        /// o nivel inicial de suas responsabilidades.
        /// </summary>
        private void AtivarCiclo(Npgsql.NpgsqlConnection conexao, Npgsql.NpgsqlTransaction transacao, ContextoCiclo ciclo, int idUsuario, string resposta)
        {
            // Only cycles after the first store a response and a response event. Both are written
            // before the state change, while the 'PREPARADO' condition on the update still holds.
            if (ciclo.NumeroCiclo > 1)
            {
                ExigirExatamenteUmaLinha(ExecutarComando(conexao, transacao,
                    " UPDATE public.arquivo_aprovacao_ciclo SET aac_resposta = @resposta " +
                    "  WHERE id_arquivo_aprovacao_ciclo = @idCiclo AND aac_estado = 'PREPARADO'",
                    new NpgsqlParameter("@idCiclo", ciclo.IdCiclo),
                    new NpgsqlParameter("@resposta", resposta)), "gravacao da resposta");

                InserirInteracao(conexao, transacao, ciclo.IdProcesso, ciclo.IdCiclo, null,
                    TipoInteracaoAprovacao.Resposta, resposta, idUsuario);
            }

            // The state moves to ATIVO only from PREPARADO, so a cycle changed by another
            // transaction gives a zero count for the check.
            ExigirExatamenteUmaLinha(ExecutarComando(conexao, transacao,
                " UPDATE public.arquivo_aprovacao_ciclo " +
                "    SET aac_estado = 'ATIVO', aac_data_ativacao = CURRENT_TIMESTAMP " +
                "  WHERE id_arquivo_aprovacao_ciclo = @idCiclo AND aac_estado = 'PREPARADO'",
                new NpgsqlParameter("@idCiclo", ciclo.IdCiclo)), "ativacao do ciclo");

            ExigirExatamenteUmaLinha(ExecutarComando(conexao, transacao,
                " UPDATE public.arquivo " +
                "    SET arquivo_estado_aprovacao = 'EM_REVISAO', arquivo_estado_liberacao = 'BLOQUEADO' " +
                "  WHERE id_arquivo = @idArquivo",
                new NpgsqlParameter("@idArquivo", ciclo.IdArquivo)), "marcacao do arquivo em revisao");

            // This update is not row-count checked. It sets the process to EM_REVISAO by id
            // whatever its current state, for example EM_CORRECAO after an observation.
            ExecutarComando(conexao, transacao,
                " UPDATE public.arquivo_aprovacao_processo " +
                "    SET aap_estado = 'EM_REVISAO', aap_data_estado = CURRENT_TIMESTAMP " +
                "  WHERE id_arquivo_aprovacao_processo = @idProcesso",
                new NpgsqlParameter("@idProcesso", ciclo.IdProcesso));

            // Only groups still AGUARDANDO start. Their active level is the lowest level among
            // their responsibilities that are neither replaced nor cancelled. For example, levels
            // 1, 1 and 2 give an active level of 1. If every responsibility is excluded, MIN
            // yields NULL.
            ExecutarComando(conexao, transacao,
                " UPDATE public.arquivo_aprovacao_grupo g " +
                "    SET aag_estado = 'EM_ANDAMENTO', " +
                "        aag_data_estado = CURRENT_TIMESTAMP, " +
                "        aag_nivel_ativo = (SELECT MIN(r.aar_nivel) " +
                "                             FROM public.arquivo_aprovacao_responsabilidade r " +
                "                            WHERE r.aar_fk_id_grupo = g.id_arquivo_aprovacao_grupo " +
                "                              AND r.aar_estado NOT IN ('SUBSTITUIDA','CANCELADA')) " +
                "  WHERE g.aag_fk_id_ciclo = @idCiclo " +
                "    AND g.aag_estado = 'AGUARDANDO'",
                new NpgsqlParameter("@idCiclo", ciclo.IdCiclo));
            // This must run after the group update, because it reads the aag_nivel_ativo just set
            // there. With the levels 1, 1 and 2 example, the two level-1 responsibilities become
            // DISPONIVEL and the level-2 one stays AGUARDANDO. A NULL active level never equals
            // any level, so no responsibility becomes available in that group.
            ExecutarComando(conexao, transacao,
                " UPDATE public.arquivo_aprovacao_responsabilidade r " +
                "    SET aar_estado = 'DISPONIVEL', aar_data_disponibilizacao = CURRENT_TIMESTAMP " +
                "   FROM public.arquivo_aprovacao_grupo g " +
                "  WHERE g.id_arquivo_aprovacao_grupo = r.aar_fk_id_grupo " +
                "    AND g.aag_fk_id_ciclo = @idCiclo " +
                "    AND r.aar_nivel = g.aag_nivel_ativo " +
                "    AND r.aar_estado = 'AGUARDANDO'",
                new NpgsqlParameter("@idCiclo", ciclo.IdCiclo));

            // The submission event is written last. Together with the counts read before
            // activation, it is what marks a later identical call as a repeat.
            InserirInteracao(conexao, transacao, ciclo.IdProcesso, ciclo.IdCiclo, null,
                TipoInteracaoAprovacao.EnvioRevisao, "Revision submitted for review.", idUsuario);
        }

        #endregion

        #region Cancelamento

        /// <summary>
        /// Cancela o processo de aprovacao de todas as partes. A justificativa e
        /// obrigatoria e e registrada no processo e em um evento de cancelamento.
        /// O arquivo permanece bloqueado.
        /// </summary>
        public AprovacaoResultado Cancelar(int idProcesso, int idUsuario, string justificativa)
        {
            // A null, empty or whitespace-only justification is rejected before the lock and the
            // connection are taken.
            if (string.IsNullOrEmpty(justificativa) || justificativa.Trim().Length == 0)
            {
                return AprovacaoResultado.Erro(LanguageManager.T("aprv_sba_justificativa_cancelamento_obrigatoria"));
            }

            lock (mTravaOperacao)
            {
                Npgsql.NpgsqlConnection conexao = null;
                Npgsql.NpgsqlTransaction transacao = null;

                try
                {
                    conexao = mConexion.getConexionPostgreSQL();
                    transacao = conexao.BeginTransaction();

                    ContextoProcesso processo = BloquearProcesso(conexao, transacao, idProcesso);
                    if (processo == null)
                    {
                        transacao.Rollback();
                        return AprovacaoResultado.Erro(LanguageManager.T("mb_edecc79ce1"));
                    }

                    // Administrator status is checked against the process's company. Either the
                    // requester or an administrator of that company may cancel.
                    bool administrador = EhAdministradorDaEmpresa(conexao, transacao, idUsuario, processo.IdEmpresa);
                    if (processo.IdSolicitante != idUsuario && !administrador)
                    {
                        transacao.Rollback();
                        return AprovacaoResultado.Erro(LanguageManager.T("aprv_sba_apenas_solicitante_admin_cancela"));
                    }

                    // Approved and already cancelled processes are final, so cancelling them is
                    // refused without writes.
                    if (processo.Estado == EstadoProcessoAprovacao.Aprovado
                        || processo.Estado == EstadoProcessoAprovacao.Cancelado)
                    {
                        transacao.Rollback();
                        return AprovacaoResultado.Erro(LanguageManager.T("aprv_sba_estado_final_sem_cancelamento"));
                    }

                    // The open cycle may be absent, in which case only the process is cancelled. A
                    // cycle still waiting for storage blocks cancellation entirely.
                    ContextoCiclo cicloAberto = BloquearCicloAbertoDoProcesso(conexao, transacao, idProcesso);
                    if (cicloAberto != null && cicloAberto.Estado == EstadoCicloAprovacao.AguardandoArmazenamento)
                    {
                        transacao.Rollback();
                        return AprovacaoResultado.Erro(LanguageManager.T("aprv_sba_preparacao_abortada"));
                    }

                    // The trimmed justification is what gets stored on the process and in the
                    // cancellation event.
                    AplicarCancelamento(conexao, transacao, processo, cicloAberto, idUsuario, justificativa.Trim());
                    transacao.Commit();
                    return AprovacaoResultado.Ok(LanguageManager.T("aprv_sba_processo_cancelado"));
                }
                catch (Exception ex)
                {
                    ReverterComSeguranca(transacao);
                    ErroHelper.Mostrar(ex, "Erro ao cancelar o processo de aprovacao");
                    return AprovacaoResultado.Erro(LanguageManager.T("aprv_sba_erro_cancelar_processo"));
                }
                finally
                {
                    DescartarTransacao(transacao);
                    FecharConexao();
                }
            }
        }

        /// <summary>
        /// Aplica o cancelamento dentro da transacao ja aberta. Cancela as
        /// responsabilidades abertas, fecha os grupos ainda pendentes, cancela o
        /// ciclo (preparado ou ativo) e move o arquivo para o estado de cancelado.
        /// </summary>
        private void AplicarCancelamento(Npgsql.NpgsqlConnection conexao, Npgsql.NpgsqlTransaction transacao, ContextoProcesso processo, ContextoCiclo cicloAberto, int idUsuario, string justificativa)
        {
            // The condition repeats the final-state check in SQL, so a process that reached
            // APROVADO or CANCELADO meanwhile gives a zero count for the check.
            ExigirExatamenteUmaLinha(ExecutarComando(conexao, transacao,
                " UPDATE public.arquivo_aprovacao_processo " +
                "    SET aap_estado = 'CANCELADO', aap_data_estado = CURRENT_TIMESTAMP, " +
                "        aap_data_cancelamento = CURRENT_TIMESTAMP, " +
                "        aap_fk_id_executor_cancelamento = @idExecutor, " +
                "        aap_justificativa_cancelamento = @justificativa " +
                "  WHERE id_arquivo_aprovacao_processo = @idProcesso " +
                "    AND aap_estado NOT IN ('APROVADO','CANCELADO')",
                new NpgsqlParameter("@idProcesso", processo.IdProcesso),
                new NpgsqlParameter("@idExecutor", idUsuario),
                new NpgsqlParameter("@justificativa", justificativa)), "cancelamento do processo");

            // Without an open cycle, the cancellation event is recorded with no cycle and no
            // responsibility, and nothing else is touched.
            if (cicloAberto == null)
            {
                InserirInteracao(conexao, transacao, processo.IdProcesso, null, null,
                    TipoInteracaoAprovacao.Cancelamento, justificativa, idUsuario);
                return;
            }

            // Open responsibilities of every group in the cycle are cancelled before their groups.
            // This update and the group update below may match zero rows, so neither is row-count
            // checked.
            ExecutarComando(conexao, transacao,
                " UPDATE public.arquivo_aprovacao_responsabilidade " +
                "    SET aar_estado = 'CANCELADA', aar_data_decisao = CURRENT_TIMESTAMP " +
                "  WHERE aar_estado IN ('AGUARDANDO','DISPONIVEL') " +
                "    AND aar_fk_id_grupo IN (SELECT id_arquivo_aprovacao_grupo " +
                "                              FROM public.arquivo_aprovacao_grupo " +
                "                             WHERE aag_fk_id_ciclo = @idCiclo)",
                new NpgsqlParameter("@idCiclo", cicloAberto.IdCiclo));

            // Groups already approved or observed keep their state, and every other group in the
            // cycle is cancelled.
            ExecutarComando(conexao, transacao,
                " UPDATE public.arquivo_aprovacao_grupo " +
                "    SET aag_estado = 'CANCELADO', aag_data_estado = CURRENT_TIMESTAMP " +
                "  WHERE aag_fk_id_ciclo = @idCiclo " +
                "    AND aag_estado NOT IN ('APROVADO','OBSERVADO')",
                new NpgsqlParameter("@idCiclo", cicloAberto.IdCiclo));

            // Only a prepared or active cycle can be cancelled here. Any other state yields zero
            // rows for the check, which fails the whole cancellation.
            ExigirExatamenteUmaLinha(ExecutarComando(conexao, transacao,
                " UPDATE public.arquivo_aprovacao_ciclo " +
                "    SET aac_estado = 'CANCELADO', aac_data_conclusao = CURRENT_TIMESTAMP " +
                "  WHERE id_arquivo_aprovacao_ciclo = @idCiclo " +
                "    AND aac_estado IN ('PREPARADO','ATIVO')",
                new NpgsqlParameter("@idCiclo", cicloAberto.IdCiclo)), "cancelamento do ciclo");

            // The file stays blocked from release and is marked with the cancelled approval state.
            ExigirExatamenteUmaLinha(ExecutarComando(conexao, transacao,
                " UPDATE public.arquivo " +
                "    SET arquivo_estado_aprovacao = 'CANCELADO', arquivo_estado_liberacao = 'BLOQUEADO' " +
                "  WHERE id_arquivo = @idArquivo",
                new NpgsqlParameter("@idArquivo", cicloAberto.IdArquivo)), "bloqueio do arquivo cancelado");

            // Attachments of this cycle are handled inside the same transaction, so they are kept
            // or discarded together with the cancellation.
            CancelarAnexosNaoVinculadosDoCiclo(conexao, transacao, cicloAberto.IdCiclo, idUsuario,
                "Proceso cancelado: adjuntos preparados descartados.");

            // This time the event is tied to the cancelled cycle, unlike the process-only event
            // written when no cycle is open.
            InserirInteracao(conexao, transacao, processo.IdProcesso, cicloAberto.IdCiclo, null,
                TipoInteracaoAprovacao.Cancelamento, justificativa, idUsuario);
        }

        #endregion
    }
}
