/*
 * Recovers and recomposes file approval cycles stored in PostgreSQL through Npgsql. It removes a
 * cycle abandoned while waiting for storage, checks whether a requester may change a cycle's
 * functional groups, and applies such changes. Each public method takes mTravaOperacao, opens a
 * connection from mConexion, does all reads and writes in one transaction, and in finally disposes
 * the transaction and calls FecharConexao. Group changes flow from LerContextoDaComposicao to
 * AvaliarComposicao, then to RetirarGrupoDoCiclo for removed groups and to
 * AdicionarOuReadicionarGrupo for added ones, which inserts a new cycle group or reactivates a
 * cancelled one. An exception in any helper reaches the public method's catch and is rolled back,
 * so a partial change is never committed.
 */
using System;
using System.Data;
using Npgsql;
using LANLENOR.Class;

namespace LANLENOR
{
    // ------------------------------------------------------------------
    // Recuperacao e composicao do ciclo.
    // ------------------------------------------------------------------
    internal partial class AprovacaoServicoNpgsql : IAprovacaoServicoFluxo, IAprovacaoServico
    {
        // ------------------------------------------------------------------
        // CompensarPreparacaoAbandonada
        //
        // Remove um ciclo que ficou parado em AGUARDANDO_ARMAZENAMENTO depois de uma
        // preparacao abandonada. So o administrador da empresa do processo
        // pode executar a compensacao.
        //
        // O que este servico faz, e em que ordem (foreign keys sem CASCADE):
        //   1. bloqueia o ciclo e o processo e le o contexto;
        //   2. confere o administrador e o estado do ciclo;
        //   3. remove responsabilidades, grupos, o ciclo, os vinculos do
        //      arquivo com grupos funcionais e o arquivo. A
        //      arquivo_aprovacao_processo so e apagada se o processo nao
        //      tiver mais nada (ciclo, interacao).
        // ------------------------------------------------------------------
        public AprovacaoResultado CompensarPreparacaoAbandonada(int idCiclo, int idAdministrador)
        {
            // The same lock object guards every public method in this file, so only one of these
            // operations runs at a time on this instance.
            lock (mTravaOperacao)
            {
                NpgsqlConnection conexao = null;
                NpgsqlTransaction transacao = null;
                try
                {
                    // Every check and delete below runs in this one transaction. A failure at any
                    // step therefore leaves the cycle, its groups and the file untouched.
                    conexao = mConexion.getConexionPostgreSQL();
                    transacao = conexao.BeginTransaction();

                    // A null context means the cycle could not be read. The method rolls back and
                    // returns an error before any permission or state check.
                    ContextoCiclo contexto = BloquearCicloEProcesso(conexao, transacao, idCiclo);
                    if (contexto == null)
                    {
                        transacao.Rollback();
                        return AprovacaoResultado.Erro(LanguageManager.T("mb_fc8e97e968"));
                    }

                    // Permission is checked against the company recorded in the locked context,
                    // not against a value sent by the caller.
                    if (!EhAdministradorDaEmpresa(conexao, transacao, idAdministrador, contexto.IdEmpresa))
                    {
                        transacao.Rollback();
                        return AprovacaoResultado.Erro(LanguageManager.T("mb_0099d55e0e"));
                    }

                    // Only a cycle still in AguardandoArmazenamento can be compensated. A cycle
                    // already prepared, active or finished is refused before anything is deleted.
                    if (contexto.Estado != EstadoCicloAprovacao.AguardandoArmazenamento)
                    {
                        transacao.Rollback();
                        return AprovacaoResultado.Erro(LanguageManager.T("mb_2327b46030"));
                    }

                    // The ids are copied before the rows are deleted, so the audit log after the
                    // commit can still report them.
                    int idArquivo = contexto.IdArquivo;
                    int idProcesso = contexto.IdProcesso;

                    // Any failed step in the delete sequence throws into the catch below, and the
                    // catch rolls everything back.
                    ExcluirPreparacaoNaOrdem(conexao, transacao, contexto);

                    // The commit runs only after the whole delete sequence has finished, so no
                    // file is left half removed.
                    transacao.Commit();

                    // The info entry is written only after the commit succeeds, so a compensation
                    // that was rolled back never appears as done in the log.
                    ErroHelper.RegistrarInfo(
                        "Recuperacion aprobacion",
                        "COMPENSADA administrador=" + idAdministrador.ToString()
                        + " processo=" + idProcesso.ToString()
                        + " ciclo=" + idCiclo.ToString()
                        + " arquivo=" + idArquivo.ToString()
                        + " resultado=preparacao removida");
                    return AprovacaoResultado.Ok(LanguageManager.T("mb_08a6780657"));
                }
                catch (Exception ex)
                {
                    // transacao may still be null here if opening the connection failed, which is
                    // why rollback goes through ReverterComSeguranca and not a direct Rollback
                    // call.
                    ReverterComSeguranca(transacao);
                    ErroHelper.Mostrar(ex, "Erro ao compensar a preparacao abandonada");
                    return AprovacaoResultado.Erro(LanguageManager.T("mb_dfae3379e4"));
                }
                finally
                {
                    // This runs on success, refusal and error alike, so the connection is closed
                    // even after an early return.
                    DescartarTransacao(transacao);
                    FecharConexao();
                }
            }
        }

        // Remocao na ordem permitida pelas foreign keys (sem CASCADE).
        private void ExcluirPreparacaoNaOrdem(
            NpgsqlConnection conexao,
            NpgsqlTransaction transacao,
            ContextoCiclo ciclo)
        {
            // Responsabilidades dos grupos do ciclo.
            ExecutarComando(
                conexao, transacao,
                " DELETE FROM public.arquivo_aprovacao_responsabilidade "
                + "  WHERE aar_fk_id_grupo IN (SELECT id_arquivo_aprovacao_grupo "
                + "                              FROM public.arquivo_aprovacao_grupo "
                + "                             WHERE aag_fk_id_ciclo = @idCiclo)",
                new NpgsqlParameter("@idCiclo", ciclo.IdCiclo));

            // Grupos do ciclo.
            ExecutarComando(
                conexao, transacao,
                " DELETE FROM public.arquivo_aprovacao_grupo "
                + " WHERE aag_fk_id_ciclo = @idCiclo",
                new NpgsqlParameter("@idCiclo", ciclo.IdCiclo));

            // The state filter repeats the AguardandoArmazenamento check at the SQL level. The
            // affected-row count is handed to ExigirExatamenteUmaLinha together with a label
            // naming this step.
            ExigirExatamenteUmaLinha(
                ExecutarComando(
                    conexao, transacao,
                    " DELETE FROM public.arquivo_aprovacao_ciclo "
                    + "  WHERE id_arquivo_aprovacao_ciclo = @idCiclo "
                    + "    AND aac_estado = 'AGUARDANDO_ARMAZENAMENTO'",
                    new NpgsqlParameter("@idCiclo", ciclo.IdCiclo)),
                "remocao do ciclo abandonado");

            // Vinculos do arquivo com os grupos funcionais.
            ExecutarComando(
                conexao, transacao,
                " DELETE FROM public.arquivo_grupo_funcional "
                + " WHERE agf_fk_id_arquivo = @idArquivo",
                new NpgsqlParameter("@idArquivo", ciclo.IdArquivo));

            // Processo: so e apagado se nao tiver mais nenhum ciclo nem
            // nenhuma interacao (historico de revisoes anteriores fica).
            ExecutarComando(
                conexao, transacao,
                " DELETE FROM public.arquivo_aprovacao_processo p "
                + "  WHERE p.id_arquivo_aprovacao_processo = @idProcesso "
                + "    AND NOT EXISTS (SELECT 1 FROM public.arquivo_aprovacao_ciclo c "
                + "                     WHERE c.aac_fk_id_processo = p.id_arquivo_aprovacao_processo) "
                + "    AND NOT EXISTS (SELECT 1 FROM public.arquivo_aprovacao_interacao i "
                + "                     WHERE i.aai_fk_id_processo = p.id_arquivo_aprovacao_processo)",
                new NpgsqlParameter("@idProcesso", ciclo.IdProcesso));

            // The file row goes last because the cycle and the functional-group links that pointed
            // to it were deleted above. The process delete runs after the cycle delete so its NOT
            // EXISTS no longer sees this cycle. Example: a process whose only cycle is this one
            // and which has no interactions is removed. A process with an earlier cycle or any
            // interaction is kept.
            ExecutarComando(
                conexao, transacao,
                " DELETE FROM public.arquivo WHERE id_arquivo = @idArquivo",
                new NpgsqlParameter("@idArquivo", ciclo.IdArquivo));
        }

        // ============================================================
        // Edicao dos grupos apos o ciclo ter sido distribuido.
        // ============================================================

        // Verifica, sem gravar nada, se o usuario pode alterar os grupos do
        // ciclo do arquivo. Arquivo sem ciclo e tratado como legado.
        //
        // Travas avaliadas:
        //   - mesma empresa;
        //   - solicitante do ciclo;
        //   - ciclo em PREPARADO ou ATIVO;
        //   - nenhuma aprovacao emitida no ciclo;
        //   - matriz de autorizacao pelo ranking da area do criador.
        public AprovacaoComposicaoGrupos ValidarAlteracaoDeGrupos(
            int idArquivo, int idUsuario, int idEmpresa)
        {
            // Validation shares the operation lock with the writers, so it never reads a cycle in
            // the middle of a synchronization.
            lock (mTravaOperacao)
            {
                NpgsqlConnection conexao = null;
                NpgsqlTransaction transacao = null;
                try
                {
                    conexao = mConexion.getConexionPostgreSQL();
                    transacao = conexao.BeginTransaction();

                    // A null context means the file has no approval cycle. It is reported as
                    // legacy, not as a refusal.
                    ContextoComposicao contexto =
                        LerContextoDaComposicao(conexao, transacao, idArquivo);
                    if (contexto == null)
                    {
                        transacao.Rollback();
                        return AprovacaoComposicaoGrupos.Legado();
                    }

                    // The checks run inside a transaction only so their reads are consistent.
                    // Nothing is written.
                    AprovacaoComposicaoGrupos autorizacao =
                        AvaliarComposicao(conexao, transacao, contexto, idUsuario, idEmpresa);

                    // The transaction is rolled back even on success because validation must not
                    // persist anything.
                    transacao.Rollback();
                    return autorizacao;
                }
                catch (Exception ex)
                {
                    // Errors here are recorded with Registrar, not shown with Mostrar. The caller
                    // only receives a Negado result that closes the change.
                    ReverterComSeguranca(transacao);
                    ErroHelper.Registrar(ex, "Erro ao validar a alteracao dos grupos do ciclo");
                    // A falha tecnica de validacao deve fechar a alteracao,
                    // sem ser confundida com uma revisao bloqueada.
                    return AprovacaoComposicaoGrupos.Negado(LanguageManager.T("mb_3d904beb29"));
                }
                finally
                {
                    DescartarTransacao(transacao);
                    FecharConexao();
                }
            }
        }

        // Avalia as travas sobre um contexto ja carregado.
        //
        // idEmpresa e comparado com a aap_fk_id_company do processo gravado
        // na criacao, para que a revisao nao seja alterada a partir de outra
        // empresa.
        private AprovacaoComposicaoGrupos AvaliarComposicao(
            NpgsqlConnection conexao,
            NpgsqlTransaction transacao,
            ContextoComposicao contexto,
            int idUsuario,
            int idEmpresa)
        {
            // The cheap in-memory checks on company, requester and state run first, before the two
            // checks that query the database. Each refusal returns at once with its own message.
            if (contexto.IdEmpresa != idEmpresa)
            {
                // The log keeps both company ids so a cross-company attempt can be traced later.
                ErroHelper.RegistrarInfo(
                    "Composicao de grupos negada: empresa",
                    "arquivo=" + contexto.IdArquivo.ToString()
                    + " empresaProcesso=" + contexto.IdEmpresa.ToString()
                    + " empresaUsuario=" + idEmpresa.ToString()
                    + " usuario=" + idUsuario.ToString());
                return AprovacaoComposicaoGrupos.Negado(LanguageManager.T("mb_d5aa365dfa"));
            }

            // Somente o solicitante do processo pode alterar a lista.
            if (contexto.IdSolicitante != idUsuario)
            {
                ErroHelper.RegistrarInfo(
                    "Composicao de grupos negada: solicitante",
                    "arquivo=" + contexto.IdArquivo.ToString()
                    + " solicitante=" + contexto.IdSolicitante.ToString()
                    + " usuarioConectado=" + idUsuario.ToString());
                return AprovacaoComposicaoGrupos.Negado(LanguageManager.T("mb_009bc650eb"));
            }

            // Only Preparado and Ativo cycles accept group changes. Every other state returns
            // Negado without logging.
            if (contexto.EstadoCiclo != EstadoCicloAprovacao.Preparado
                && contexto.EstadoCiclo != EstadoCicloAprovacao.Ativo)
            {
                return AprovacaoComposicaoGrupos.Negado(LanguageManager.T("mb_e99856e045"));
            }

            // Nenhuma aprovacao ou rejeicao ja emitida.
            if (ExisteAprovacaoNoCiclo(conexao, transacao, contexto.IdCiclo))
            {
                // Once any decision exists in the cycle, the composition is frozen.
                return AprovacaoComposicaoGrupos.Negado(LanguageManager.T("mb_9926ab5dcc"));
            }

            // The ranking position comes from the area of the file's creator in the caller's
            // company. It is not taken from the user making the change.
            int posicao = ObterPosicaoRankingDaAreaDoCriador(
                conexao, transacao, contexto.IdArquivo, idEmpresa);
            // mAutorizacao decides from the position alone. A refusal is logged with the ranking
            // value so the matrix decision can be checked afterwards.
            if (!mAutorizacao.PermiteAlterarComposicao(posicao))
            {
                ErroHelper.RegistrarInfo(
                    "Composicao de grupos negada: matriz",
                    "arquivo=" + contexto.IdArquivo.ToString()
                    + " usuario=" + idUsuario.ToString()
                    + " empresa=" + idEmpresa.ToString()
                    + " ranking=" + posicao.ToString());
                return AprovacaoComposicaoGrupos.Negado(LanguageManager.T("mb_314a3649a5"));
            }

            // The success result carries ExigeAprovacao forward. SincronizarGruposDoCiclo uses it
            // to block leaving a cycle that requires approval with an empty group list.
            return new AprovacaoComposicaoGrupos
            {
                PermiteAlterar = true,
                Motivo = string.Empty,
                IdProcesso = contexto.IdProcesso,
                IdCiclo = contexto.IdCiclo,
                EstadoCiclo = contexto.EstadoCiclo,
                EhArquivoLegado = false,
                ExigeAprovacao = contexto.ExigeAprovacao
            };
        }

        // Aplica a decisao da tela: idsOriginais e a lista que o ciclo ja
        // tinha ao abrir o dialogo e idsFinais e a que ficou apos o operador
        // mudar. Cada grupo retirado exige justificativa.
        public AprovacaoResultado SincronizarGruposDoCiclo(
            int idArquivo,
            System.Collections.Generic.IList<int> idsOriginais,
            System.Collections.Generic.IList<int> idsFinais,
            int idUsuario,
            int idEmpresa,
            System.Collections.Generic.IDictionary<int, string> justificativasPorGrupo)
        {
            // Both lists are normalized before the lock is taken, since this step does not touch
            // the database.
            System.Collections.Generic.List<int> original = NormalizarIds(idsOriginais);
            System.Collections.Generic.List<int> final = NormalizarIds(idsFinais);

            lock (mTravaOperacao)
            {
                NpgsqlConnection conexao = null;
                NpgsqlTransaction transacao = null;
                try
                {
                    conexao = mConexion.getConexionPostgreSQL();
                    transacao = conexao.BeginTransaction();

                    ContextoComposicao contexto =
                        LerContextoDaComposicao(conexao, transacao, idArquivo);
                    if (contexto == null)
                    {
                        transacao.Rollback();
                        return AprovacaoResultado.Erro(LanguageManager.T("mb_5933683419"));
                    }

                    // The process, cycle and file are locked in one fixed order before any check,
                    // so concurrent writers that follow the same order wait for each other instead
                    // of crossing.
                    AplicarOrdemGlobalDeBloqueio(
                        conexao, transacao,
                        contexto.IdProcesso, contexto.IdCiclo, contexto.IdArquivo);

                    // The context is read again under the locks, because the first read happened
                    // before locking and the state or requester may have changed since.
                    contexto = LerContextoDaComposicao(conexao, transacao, idArquivo);

                    // Authorization is evaluated on the fresh context with the same checks
                    // ValidarAlteracaoDeGrupos uses. This keeps the screen's earlier approval from
                    // being relied on.
                    AprovacaoComposicaoGrupos autorizacao =
                        AvaliarComposicao(conexao, transacao, contexto, idUsuario, idEmpresa);
                    if (!autorizacao.PermiteAlterar)
                    {
                        transacao.Rollback();
                        return AprovacaoResultado.Erro(autorizacao.Motivo);
                    }

                    // A lista que a tela enviou como "original" tem que
                    // bater com o que o ciclo tem agora. Se outro
                    // processo/thread mudou entre a abertura da tela e
                    // este Apply (ex.: re-armazenamento), o Apply falha
                    // explicitamente para o operador recarregar a lista,
                    // em vez de aplicar um diff baseado em estado stale.
                    System.Collections.Generic.List<int> atual =
                        LerComposicaoAtual(conexao, transacao, contexto.IdCiclo);
                    // Example: the screen opened with {1,2} but the cycle now has {1,2,5}. The
                    // sets differ, so nothing is applied and the operator must reload.
                    if (!ConjuntosIguais(original, atual))
                    {
                        transacao.Rollback();
                        return AprovacaoResultado.Erro(
                            LanguageManager.T("mb_2b9e940d9a"));
                    }

                    // Both differences are taken against the original list. Example: original
                    // {1,2,3} and final {2,3,4} give remover {1} and adicionar {4}.
                    System.Collections.Generic.List<int> remover = Subtrair(original, final);
                    System.Collections.Generic.List<int> adicionar = Subtrair(final, original);

                    // Identical lists return Ok without writing anything, and the transaction is
                    // rolled back because nothing needs to be kept.
                    if (remover.Count == 0 && adicionar.Count == 0)
                    {
                        transacao.Rollback();
                        return AprovacaoResultado.Ok(LanguageManager.T("mb_043c6d8f92"));
                    }

                    // Um quadro que exige aprovacao nao pode ficar sem grupo.
                    if (autorizacao.ExigeAprovacao && final.Count == 0)
                    {
                        // The check uses the final list, so removing every group and adding none
                        // is refused when the file requires approval.
                        transacao.Rollback();
                        return AprovacaoResultado.Erro(LanguageManager.T("mb_e8eab2584a"));
                    }

                    // Todos os grupos a adicionar precisam ser validos para a empresa.
                    string grupoInvalido =
                        LocalizarGrupoInvalido(conexao, transacao, adicionar, idEmpresa);
                    // A non-null return names the first group that fails validation for the
                    // company. It is formatted into the message, and none of the changes are
                    // applied.
                    if (grupoInvalido != null)
                    {
                        transacao.Rollback();
                        return AprovacaoResultado.Erro(
                            string.Format(
                                LanguageManager.T("mb_f1288e4c00"),
                                grupoInvalido));
                    }

                    // Each removed group gets its justification looked up by functional-group id.
                    // A missing or blank one makes RetirarGrupoDoCiclo throw, which rolls back the
                    // whole synchronization, including removals already made.
                    for (int i = 0; i < remover.Count; i++)
                    {
                        RetirarGrupoDoCiclo(
                            conexao, transacao, contexto, remover[i], idUsuario,
                            ObterJustificativa(justificativasPorGrupo, remover[i]));
                    }

                    // Additions run after all removals. A failure in any addition also undoes the
                    // removals.
                    for (int i = 0; i < adicionar.Count; i++)
                    {
                        AdicionarOuReadicionarGrupo(
                            conexao, transacao, contexto, adicionar[i], idUsuario, idEmpresa);
                    }

                    // The single commit covers every removal, addition and interaction row written
                    // above.
                    transacao.Commit();
                    return AprovacaoResultado.Ok(LanguageManager.T("mb_be5a2da3ad"));
                }
                catch (Exception ex)
                {
                    ReverterComSeguranca(transacao);
                    ErroHelper.Mostrar(ex, "Erro ao sincronizar os grupos do ciclo");
                    return AprovacaoResultado.Erro(LanguageManager.T("mb_b5704d0146"));
                }
                finally
                {
                    DescartarTransacao(transacao);
                    FecharConexao();
                }
            }
        }

        // Retirada reversivel, sempre com justificativa. O grupo do ciclo nao e
        // excluido fisicamente, para que o ciclo continue historicamente fiel
        // mesmo depois da retirada.
        private void RetirarGrupoDoCiclo(
            NpgsqlConnection conexao,
            NpgsqlTransaction transacao,
            ContextoComposicao contexto,
            int idGrupoFuncional,
            int idUsuario,
            string justificativa)
        {
            // An id of zero or less means the functional group has no row in this cycle.
            int idGrupoCiclo = ObterIdGrupoDoCiclo(
                conexao, transacao, contexto.IdCiclo, idGrupoFuncional);
            if (idGrupoCiclo <= 0)
            {
                throw new InvalidOperationException(
                    "El grupo " + idGrupoFuncional.ToString()
                    + " no participa de esta revisión.");
            }
            // A justification made only of spaces is rejected just like a null or empty one.
            if (string.IsNullOrEmpty(justificativa) || justificativa.Trim().Length == 0)
            {
                throw new InvalidOperationException(
                    "La justificación es obligatoria para retirar un grupo funcional.");
            }

            // O grupo deixa de ser ficha do arquivo, mas a tabela
            // arquivo_aprovacao_grupo preserva a participacao historica.
            ExecutarComando(
                conexao, transacao,
                " DELETE FROM public.arquivo_grupo_funcional "
                + "  WHERE agf_fk_id_arquivo = @idArquivo AND agf_fk_id_grupo_funcional = @idGrupo",
                new NpgsqlParameter("@idArquivo", contexto.IdArquivo),
                new NpgsqlParameter("@idGrupo", idGrupoFuncional));

            // Only pending responsibilities (AGUARDANDO or DISPONIVEL) are cancelled.
            // Responsibilities already decided keep their state and date.
            ExecutarComando(
                conexao, transacao,
                " UPDATE public.arquivo_aprovacao_responsabilidade "
                + "    SET aar_estado = 'CANCELADA', aar_data_decisao = CURRENT_TIMESTAMP "
                + "  WHERE aar_fk_id_grupo = @idGrupoCiclo "
                + "    AND aar_estado IN ('AGUARDANDO','DISPONIVEL')",
                new NpgsqlParameter("@idGrupoCiclo", idGrupoCiclo));

            // The cycle group must still be AGUARDANDO or EM_ANDAMENTO. A group already CANCELADO
            // matches no row, and the count goes to ExigirExatamenteUmaLinha.
            ExigirExatamenteUmaLinha(
                ExecutarComando(
                    conexao, transacao,
                    " UPDATE public.arquivo_aprovacao_grupo "
                    + "    SET aag_estado = 'CANCELADO', aag_nivel_ativo = NULL, "
                    + "        aag_data_estado = CURRENT_TIMESTAMP "
                    + "  WHERE id_arquivo_aprovacao_grupo = @idGrupoCiclo "
                    + "    AND aag_estado IN ('AGUARDANDO','EM_ANDAMENTO')",
                    new NpgsqlParameter("@idGrupoCiclo", idGrupoCiclo)),
                "retirada do grupo do ciclo");

            // The justification is stored on the RemocaoGrupo interaction, attached to the
            // cycle-group row that was kept, not deleted.
            InserirInteracaoDeGrupo(
                conexao, transacao, contexto.IdProcesso, contexto.IdCiclo,
                idGrupoCiclo, TipoInteracaoAprovacao.RemocaoGrupo, justificativa, idUsuario);
        }

        // Vincula o grupo ao arquivo e o coloca no ciclo. Se o grupo ja
        // participou do ciclo (CANCELADO), a operacao passa a ser uma
        // reativacao.
        private void AdicionarOuReadicionarGrupo(
            NpgsqlConnection conexao,
            NpgsqlTransaction transacao,
            ContextoComposicao contexto,
            int idGrupoFuncional,
            int idUsuario,
            int idEmpresa)
        {
            // The file-group link is inserted first. On a reactivation it replaces the link that
            // RetirarGrupoDoCiclo had deleted.
            ExecutarComando(
                conexao, transacao,
                " INSERT INTO public.arquivo_grupo_funcional "
                + " (agf_fk_id_arquivo, agf_fk_id_grupo_funcional, agf_fk_id_usuario) "
                + " VALUES (@idArquivo, @idGrupo, @idUsuario)",
                new NpgsqlParameter("@idArquivo", contexto.IdArquivo),
                new NpgsqlParameter("@idGrupo", idGrupoFuncional),
                new NpgsqlParameter("@idUsuario", idUsuario));

            // The lookup also finds cancelled cycle groups. That is how a group that was once
            // removed is reactivated rather than duplicated.
            int idGrupoCiclo = ObterIdGrupoDoCiclo(
                conexao, transacao, contexto.IdCiclo, idGrupoFuncional);
            string nomeDoGrupo = ObterNomeDoGrupoFuncional(
                conexao, transacao, idGrupoFuncional);

            // No existing cycle-group row means this is a first addition. A new row is created and
            // an AdicaoGrupo interaction is logged with the group's name.
            if (idGrupoCiclo <= 0)
            {
                idGrupoCiclo = InserirGrupoNoCiclo(
                    conexao, transacao, contexto, idGrupoFuncional, idEmpresa);
                InserirInteracaoDeGrupo(
                    conexao, transacao, contexto.IdProcesso, contexto.IdCiclo,
                    idGrupoCiclo, TipoInteracaoAprovacao.AdicaoGrupo,
                    "Group added to the revision: " + nomeDoGrupo, idUsuario);
                return;
            }

            // An existing row is reactivated and logged as ReadicaoGrupo. The row keeps its id, so
            // its earlier history stays attached.
            ReativarGrupoNoCiclo(
                conexao, transacao, contexto, idGrupoCiclo, idGrupoFuncional, idEmpresa);
            InserirInteracaoDeGrupo(
                conexao, transacao, contexto.IdProcesso, contexto.IdCiclo,
                idGrupoCiclo, TipoInteracaoAprovacao.ReadicaoGrupo,
                "Group reinstated in the revision: " + nomeDoGrupo, idUsuario);
        }

        // Cria o grupo no ciclo com as responsabilidades dos aprovadores
        // validos (usuario da mesma empresa, ativo, nao excluido, com nivel
        // maior ou igual a zero). Sem aprovador valido a operacao falha.
        private int InserirGrupoNoCiclo(
            NpgsqlConnection conexao,
            NpgsqlTransaction transacao,
            ContextoComposicao contexto,
            int idGrupoFuncional,
            int idEmpresa)
        {
            // In an Ativo cycle the new group starts EM_ANDAMENTO with a level opened at once. In
            // a Preparado cycle it starts AGUARDANDO with no active level.
            bool cicloJaComecou = (contexto.EstadoCiclo == EstadoCicloAprovacao.Ativo);
            int idGrupoCiclo;

            // INSERT ... SELECT copies the group's current name into the snapshot column, so later
            // renames do not change the cycle's history.
            using (NpgsqlCommand comando = new NpgsqlCommand(
                " INSERT INTO public.arquivo_aprovacao_grupo "
                + " (aag_fk_id_ciclo, aag_fk_id_grupo_funcional, aag_grupo_nome_snapshot, aag_estado) "
                + " SELECT @idCiclo, gf.id_grupo_funcional, gf.gf_nome_grupo_funcional, @estado "
                + "   FROM public.grupo_funcional gf WHERE gf.id_grupo_funcional = @idGrupo "
                + " RETURNING id_arquivo_aprovacao_grupo",
                conexao))
            {
                comando.Transaction = transacao;
                comando.Parameters.Add(new NpgsqlParameter("@idCiclo", contexto.IdCiclo));
                comando.Parameters.Add(new NpgsqlParameter("@idGrupo", idGrupoFuncional));
                // The text state written here must match the strings that the UPDATE statements in
                // this file filter on.
                comando.Parameters.Add(
                    new NpgsqlParameter("@estado", cicloJaComecou ? "EM_ANDAMENTO" : "AGUARDANDO"));
                idGrupoCiclo = Convert.ToInt32(comando.ExecuteScalar());
            }

            // Each eligible member becomes a responsibility at its group level. A member with no
            // pessoa row gets its login id as the name snapshot; for example, user 42 is stored as
            // "42".
            int responsabilidadesCriadas = ExecutarComando(
                conexao, transacao,
                " INSERT INTO public.arquivo_aprovacao_responsabilidade "
                + " (aar_fk_id_grupo, aar_fk_id_usuario, aar_usuario_nome_snapshot, "
                + "  aar_usuario_email_snapshot, aar_nivel, aar_estado) "
                + " SELECT @idGrupoCiclo, lp.id_login_password, "
                + "        COALESCE(pe.pessoa_nome, CAST(lp.id_login_password AS VARCHAR)), "
                + "        pe.pessoa_email, gfu.gfu_nivel, 'AGUARDANDO' "
                + "   FROM public.grupo_funcional_usuario gfu "
                + "   JOIN public.login_password lp ON lp.id_login_password = gfu.gfu_fk_id_login_password "
                + "   LEFT JOIN public.pessoa pe ON pe.fk_pessoa_id_login_password = lp.id_login_password "
                + "  WHERE gfu.gfu_fk_id_grupo_funcional = @idGrupo "
                + "    AND COALESCE(lp.lp_excluir, 0) = 0 "
                + "    AND COALESCE(lp.lp_ativar, 0) = 1 "
                + "    AND lp.lp_fk_id_company = @idEmpresa "
                + "    AND gfu.gfu_nivel >= 0",
                new NpgsqlParameter("@idGrupoCiclo", idGrupoCiclo),
                new NpgsqlParameter("@idGrupo", idGrupoFuncional),
                new NpgsqlParameter("@idEmpresa", idEmpresa));

            // A group with no eligible approver throws. The new cycle-group row inserted above is
            // undone by the caller's rollback.
            if (responsabilidadesCriadas == 0)
            {
                throw new InvalidOperationException(
                    "El grupo funcional " + idGrupoFuncional.ToString()
                    + " no tiene aprobadores válidos.");
            }

            // The level is set only after the responsibilities exist, because the active level is
            // the minimum among them.
            AjustarNivelAtivoDoGrupo(conexao, transacao, idGrupoCiclo, cicloJaComecou);

            return idGrupoCiclo;
        }

        // Reativa um grupo CANCELADO do ciclo, reconcilia as responsabilidades
        // com a composicao atual do grupo funcional e exige ao menos um
        // aprovador valido (ativo, mesma empresa, nivel >= 0). Se nao houver
        // candidato valido, a operacao falha e a transacao e revertida.
        private void ReativarGrupoNoCiclo(
            NpgsqlConnection conexao,
            NpgsqlTransaction transacao,
            ContextoComposicao contexto,
            int idGrupoCiclo,
            int idGrupoFuncional,
            int idEmpresa)
        {
            // The new state follows the same rule as a fresh insert: EM_ANDAMENTO in an Ativo
            // cycle, AGUARDANDO otherwise.
            bool cicloJaComecou = (contexto.EstadoCiclo == EstadoCicloAprovacao.Ativo);
            // Only a row in CANCELADO is reactivated. A count other than one is handed to
            // ExigirExatamenteUmaLinha with this step's label.
            ExigirExatamenteUmaLinha(
                ExecutarComando(
                    conexao, transacao,
                    " UPDATE public.arquivo_aprovacao_grupo "
                    + "    SET aag_estado = @estado, aag_data_estado = CURRENT_TIMESTAMP "
                    + "  WHERE id_arquivo_aprovacao_grupo = @idGrupoCiclo AND aag_estado = 'CANCELADO'",
                    new NpgsqlParameter("@idGrupoCiclo", idGrupoCiclo),
                    new NpgsqlParameter(
                        "@estado", cicloJaComecou ? "EM_ANDAMENTO" : "AGUARDANDO")),
                "reativacao do grupo no ciclo");

            // reconcilia aprovadores antes de tentar reabrir o grupo.
            ReconciliarResponsabilidades(
                conexao, transacao, idGrupoCiclo, idGrupoFuncional, idEmpresa, cicloJaComecou);

            // The level is recomputed after reconciliation so that it reflects the approvers that
            // were restored or added.
            AjustarNivelAtivoDoGrupo(conexao, transacao, idGrupoCiclo, cicloJaComecou);

            // valida que ha pelo menos um candidato apto.
            if (ContarResponsabilidadesEfetivas(conexao, transacao, idGrupoCiclo) == 0)
            {
                // The count is taken after reconciliation. A group whose former approvers are all
                // inactive or gone, and which has no new eligible member, fails here and the whole
                // call rolls back.
                throw new InvalidOperationException(
                    "El grupo funcional " + idGrupoFuncional.ToString()
                    + " no tiene aprobadores válidos.");
            }
        }

        // Reconcilia as responsabilidades do grupo reativado:
        //
        //   1. Substitutas (responsabilidades apontadas por
        //      aar_fk_id_responsabilidade_substituta) CANCELADAs voltam a
        //      AGUARDANDO, desde que o substituto ainda seja usuario valido;
        //      senao a reativacao falha.
        //   2. Responsabilidades CANCELADAs de usuarios que ainda pertencem a
        //      composicao do grupo e sao elegiveis voltam a AGUARDANDO.
        //   3. Usuarios da composicao atual sem responsabilidade no grupo
        //      recebem uma nova.
        private void ReconciliarResponsabilidades(
            NpgsqlConnection conexao,
            NpgsqlTransaction transacao,
            int idGrupoCiclo,
            int idGrupoFuncional,
            int idEmpresa,
            bool cicloAtivo)
        {
            // Substitutas: colhemos as candidatas e validamos o substituto
            // (lp_excluir=0, lp_ativar=1, mesma empresa).
            System.Collections.Generic.List<int[]> sustituidasCandidatas =
                new System.Collections.Generic.List<int[]>();
            // Selects each substitute responsibility that some responsibility in the same cycle
            // group points to, excluding substitutes that are themselves SUBSTITUIDA. The LEFT
            // JOIN makes a missing login yield valido 0, which blocks the reactivation.
            using (NpgsqlCommand comando = new NpgsqlCommand(
                " SELECT nova.id_arquivo_aprovacao_responsabilidade,"
                + "        nova.aar_fk_id_usuario,"
                + "        CASE WHEN COALESCE(lp.lp_excluir,0) = 0 AND COALESCE(lp.lp_ativar,0) = 1 "
                + "                  AND lp.lp_fk_id_company = @idEmpresa THEN 1 ELSE 0 END AS valido "
                + "   FROM public.arquivo_aprovacao_responsabilidade nova "
                + "   JOIN public.arquivo_aprovacao_responsabilidade antiga "
                + "     ON antiga.aar_fk_id_responsabilidade_substituta "
                + "      = nova.id_arquivo_aprovacao_responsabilidade "
                + "   LEFT JOIN public.login_password lp ON lp.id_login_password = nova.aar_fk_id_usuario "
                + "  WHERE nova.aar_fk_id_grupo = @idGrupoCiclo "
                + "    AND antiga.aar_fk_id_grupo = @idGrupoCiclo "
                + "    AND nova.aar_estado <> 'SUBSTITUIDA'",
                conexao))
            {
                comando.Transaction = transacao;
                comando.Parameters.Add(new NpgsqlParameter("@idGrupoCiclo", idGrupoCiclo));
                comando.Parameters.Add(new NpgsqlParameter("@idEmpresa", idEmpresa));
                // The reader is fully drained and closed before any UPDATE runs on the same
                // connection. The candidates are buffered in a list for that reason.
                using (NpgsqlDataReader reader = comando.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // Each entry holds the substitute responsibility id and the validity flag
                        // computed in SQL.
                        sustituidasCandidatas.Add(new int[]
                        {
                            reader.GetInt32(0),
                            reader.GetInt32(2) // 1 -> valido, 0 -> substituto invalido
                        });
                    }
                }
            }
            // The first invalid substitute throws and aborts the reactivation, so no group comes
            // back with a substitution that can no longer be honored.
            for (int i = 0; i < sustituidasCandidatas.Count; i++)
            {
                if (sustituidasCandidatas[i][1] != 1)
                {
                    throw new InvalidOperationException(
                        "El sustituto designado en esta revisión ya no es un usuario válido."
                        + " Regularice la sustitución antes de reincorporar el grupo.");
                }

                // Only substitutes that were CANCELADA go back to AGUARDANDO, with their decision
                // and availability dates cleared. A substitute in any other state is left as it
                // is. Afterwards, cancelled members still eligible in the group are restored at
                // their current level, and eligible members with no responsibility row at all in
                // this group receive a new one.
                ExecutarComando(
                    conexao, transacao,
                    " UPDATE public.arquivo_aprovacao_responsabilidade "
                    + "    SET aar_estado = @estado, aar_data_decisao = NULL, aar_data_disponibilizacao = NULL "
                    + "  WHERE id_arquivo_aprovacao_responsabilidade = @id "
                    + "    AND aar_estado = 'CANCELADA'",
                    new NpgsqlParameter("@id", sustituidasCandidatas[i][0]),
                    new NpgsqlParameter("@estado", "AGUARDANDO"));
            }

            // Reativar CANCELADAs de usuarios que continuam na composicao e
            // sao elegiveis (nao excluido, ativo, mesma empresa, nivel >= 0).
            ExecutarComando(
                conexao, transacao,
                " UPDATE public.arquivo_aprovacao_responsabilidade r "
                + "    SET aar_estado = @estado, aar_nivel = gfu.gfu_nivel, "
                + "        aar_data_decisao = NULL, aar_data_disponibilizacao = NULL "
                + "   FROM public.grupo_funcional_usuario gfu "
                + "   JOIN public.login_password lp ON lp.id_login_password = gfu.gfu_fk_id_login_password "
                + "  WHERE r.aar_fk_id_grupo = @idGrupoCiclo "
                + "    AND r.aar_estado = 'CANCELADA' "
                + "    AND gfu.gfu_fk_id_grupo_funcional = @idGrupo "
                + "    AND gfu.gfu_fk_id_login_password = r.aar_fk_id_usuario "
                + "    AND COALESCE(lp.lp_excluir, 0) = 0 "
                + "    AND COALESCE(lp.lp_ativar, 0) = 1 "
                + "    AND lp.lp_fk_id_company = @idEmpresa "
                + "    AND gfu.gfu_nivel >= 0",
                new NpgsqlParameter("@idGrupoCiclo", idGrupoCiclo),
                new NpgsqlParameter("@idGrupo", idGrupoFuncional),
                new NpgsqlParameter("@idEmpresa", idEmpresa),
                new NpgsqlParameter("@estado", "AGUARDANDO"));

            // Inserir responsabilidades NOVAS para a composicao atual do grupo.
            // Usuario que ja tem alguma responsabilidade neste grupo e pulado.
            ExecutarComando(
                conexao, transacao,
                " INSERT INTO public.arquivo_aprovacao_responsabilidade "
                + " (aar_fk_id_grupo, aar_fk_id_usuario, aar_usuario_nome_snapshot, "
                + "  aar_usuario_email_snapshot, aar_nivel, aar_estado) "
                + " SELECT @idGrupoCiclo, lp.id_login_password, "
                + "        COALESCE(pe.pessoa_nome, CAST(lp.id_login_password AS VARCHAR)), "
                + "        pe.pessoa_email, gfu.gfu_nivel, @estado "
                + "   FROM public.grupo_funcional_usuario gfu "
                + "   JOIN public.login_password lp ON lp.id_login_password = gfu.gfu_fk_id_login_password "
                + "   LEFT JOIN public.pessoa pe ON pe.fk_pessoa_id_login_password = lp.id_login_password "
                + "  WHERE gfu.gfu_fk_id_grupo_funcional = @idGrupo "
                + "    AND COALESCE(lp.lp_excluir, 0) = 0 "
                + "    AND COALESCE(lp.lp_ativar, 0) = 1 "
                + "    AND lp.lp_fk_id_company = @idEmpresa "
                + "    AND gfu.gfu_nivel >= 0 "
                + "    AND NOT EXISTS (SELECT 1 FROM public.arquivo_aprovacao_responsabilidade j "
                + "                     WHERE j.aar_fk_id_grupo = @idGrupoCiclo "
                + "                       AND j.aar_fk_id_usuario = lp.id_login_password)",
                new NpgsqlParameter("@idGrupoCiclo", idGrupoCiclo),
                new NpgsqlParameter("@idGrupo", idGrupoFuncional),
                new NpgsqlParameter("@idEmpresa", idEmpresa),
                new NpgsqlParameter("@estado", "AGUARDANDO"));
        }

        // Nivel ativo de um grupo recem-ativado.
        // Com o ciclo ativo, o menor nivel entre as responsabilidades
        // efetivas passa a ser o nivel ativo e as responsabilidades desse
        // nivel ficam DISPONIVEL. Os demais niveis ficam AGUARDANDO.
        private void AjustarNivelAtivoDoGrupo(
            NpgsqlConnection conexao,
            NpgsqlTransaction transacao,
            int idGrupoCiclo,
            bool cicloAtivo)
        {
            // cicloAtivo decides whether any level may be opened. In a Preparado cycle the level
            // stays empty until the cycle itself starts.
            if (!cicloAtivo)
            {
                // PREPARADO: nenhum nivel fica ativo antes de o ciclo comecar.
                ExecutarComando(
                    conexao, transacao,
                    " UPDATE public.arquivo_aprovacao_grupo SET aag_nivel_ativo = NULL "
                    + "  WHERE id_arquivo_aprovacao_grupo = @id",
                    new NpgsqlParameter("@id", idGrupoCiclo));
                return;
            }

            // Only responsibilities that are neither SUBSTITUIDA nor CANCELADA count toward the
            // minimum. Example: levels 0, 0 and 2 set the active level to 0. If no responsibility
            // counts, MIN yields NULL.
            ExecutarComando(
                conexao, transacao,
                " UPDATE public.arquivo_aprovacao_grupo g "
                + "    SET aag_nivel_ativo = (SELECT MIN(r.aar_nivel) "
                + "                             FROM public.arquivo_aprovacao_responsabilidade r "
                + "                            WHERE r.aar_fk_id_grupo = g.id_arquivo_aprovacao_grupo "
                + "                              AND r.aar_estado NOT IN ('SUBSTITUIDA','CANCELADA')) "
                + "  WHERE g.id_arquivo_aprovacao_grupo = @id",
                new NpgsqlParameter("@id", idGrupoCiclo));

            // Only AGUARDANDO responsibilities at the active level become DISPONIVEL. In the
            // example above, both level-0 approvers are released and the level-2 one waits. A NULL
            // active level matches no row.
            ExecutarComando(
                conexao, transacao,
                " UPDATE public.arquivo_aprovacao_responsabilidade r "
                + "    SET aar_estado = 'DISPONIVEL', aar_data_disponibilizacao = CURRENT_TIMESTAMP "
                + "   FROM public.arquivo_aprovacao_grupo g "
                + "  WHERE g.id_arquivo_aprovacao_grupo = r.aar_fk_id_grupo "
                + "    AND g.id_arquivo_aprovacao_grupo = @id "
                + "    AND r.aar_nivel = g.aag_nivel_ativo "
                + "    AND r.aar_estado = 'AGUARDANDO'",
                new NpgsqlParameter("@id", idGrupoCiclo));
        }

        // ------------------------------------------------------------------
        // Leitura compartilhada por ValidarAlteracaoDeGrupos e
        // SincronizarGruposDoCiclo.
        // ------------------------------------------------------------------
        private ContextoComposicao LerContextoDaComposicao(
            NpgsqlConnection conexao,
            NpgsqlTransaction transacao,
            int idArquivo)
        {
            // The query joins the cycle, its process and the file, so a missing process or file
            // row produces no context at all.
            using (NpgsqlCommand comando = new NpgsqlCommand(
                " SELECT c.id_arquivo_aprovacao_ciclo, c.aac_estado, c.aac_fk_id_processo, "
                + "        p.aap_fk_id_solicitante, p.aap_fk_id_company, "
                + "        COALESCE(a.arquivo_necessita_aprovacao, 0) AS necessita "
                + "   FROM public.arquivo_aprovacao_ciclo c "
                + "   JOIN public.arquivo_aprovacao_processo p "
                + "     ON p.id_arquivo_aprovacao_processo = c.aac_fk_id_processo "
                + "   JOIN public.arquivo a ON a.id_arquivo = c.aac_fk_id_arquivo "
                + "  WHERE c.aac_fk_id_arquivo = @idArquivo",
                conexao))
            {
                comando.Transaction = transacao;
                comando.Parameters.Add(new NpgsqlParameter("@idArquivo", idArquivo));
                // Only the first row of the result is read.
                using (NpgsqlDataReader reader = comando.ExecuteReader())
                {
                    // A null result is treated as legacy by ValidarAlteracaoDeGrupos and as an
                    // error by SincronizarGruposDoCiclo.
                    if (!reader.Read())
                    {
                        return null;
                    }

                    // The state text is mapped through AprovacaoTextos.ParaCiclo. ExigeAprovacao
                    // is true only when the flag equals 1, and a NULL flag is coalesced to 0 in
                    // SQL.
                    return new ContextoComposicao
                    {
                        IdArquivo = idArquivo,
                        IdCiclo = reader.GetInt32(0),
                        EstadoCiclo = AprovacaoTextos.ParaCiclo(TextoOuVazio(reader, 1)),
                        IdProcesso = reader.GetInt32(2),
                        IdSolicitante = reader.GetInt32(3),
                        IdEmpresa = reader.GetInt32(4),
                        ExigeAprovacao = reader.GetInt32(5) == 1
                    };
                }
            }
        }
    }
}
