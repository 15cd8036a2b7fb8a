/*
 * Implements the administrative and access-control operations of the PostgreSQL approval service.
 * These cover replacing an undecided approver, telling whether a file has entered approval,
 * authorizing reads of list attachments and revision downloads, and a two-step recovery of an
 * abandoned storage preparation. Each public method does all of its database work while holding
 * mTravaOperacao and calls FecharConexao in its finally block. The two writing methods run inside
 * a transaction, roll back explicitly before each refusal, revert on exceptions and show the
 * error, while the reading methods log and deny on any exception. Reads grant access only when the
 * company matches and the caller is the requester, a responsible user or an administrator of that
 * company.
 */
using System;
using System.Collections.Generic;
using Npgsql;
using LANLENOR.BD;
using LANLENOR.Class;

namespace LANLENOR
{
    // Implementacao do fluxo de aprovacao sobre PostgreSQL.
    // Paralelismo e quorum sao sempre por grupo (aag_ordem).
    internal partial class AprovacaoServicoNpgsql : IAprovacaoServicoFluxo, IAprovacaoServico
    {
        // Administracao: substituicao
        // ----------------------------------------------------------------------
        // Uma responsabilidade disponibilizada (ou aguardando) pode ser substituida por
        // um membro substituto, atomicamente, com registro em auditoria: a
        // responsabilidade antiga e encerrada como SUBSTITUIDA e uma nova responsabilidade
        // do mesmo grupo e criada para o substituto, no estado que a antiga tinha.
        public AprovacaoResultado Substituir(int idResponsabilidade, int idSubstituto, int idAdministrador, string justificativa)
        {
            // Validar a justificativa antes de iniciar a transacao: rejeicao sem efeito colateral.
            if (string.IsNullOrEmpty(justificativa) || justificativa.Trim().Length == 0)
                return AprovacaoResultado.Erro(LanguageManager.T(""));
            // The lock is taken after the justification check, so a blank justification costs no
            // connection. It is held across the whole transaction, including the commit and the
            // closing of the connection in finally.
            lock (mTravaOperacao)
            {
                // Declared outside the try so that the catch and finally blocks can reach them;
                // transacao is still null if opening the connection or starting the transaction
                // throws.
                NpgsqlConnection conexao = null;
                NpgsqlTransaction transacao = null;
                try
                {
                    conexao = mConexion.getConexionPostgreSQL();
                    transacao = conexao.BeginTransaction();

                    // Loads, inside the transaction, everything the later steps read from
                    // contexto: group, cycle, process, company, level, current responsible user
                    // and state. A null result means the id did not resolve, and nothing has been
                    // written yet.
                    ContextoDecisao contexto = BloquearContextoDaResponsabilidade(conexao, transacao, idResponsabilidade);
                    // Every refusal below follows the same pattern: an explicit Rollback, then an
                    // error result. The checks run in this order: context found, caller
                    // administers the process's company, responsibility still undecided, a
                    // different user, a valid user of that company, not already in the group.
                    if (contexto == null) { transacao.Rollback(); return AprovacaoResultado.Erro(LanguageManager.T("")); }
                    // Apenas um administrador da empresa do processo pode substituir.
                    if (!EhAdministradorDaEmpresa(conexao, transacao, idAdministrador, contexto.IdEmpresa)) { transacao.Rollback(); return AprovacaoResultado.Erro(LanguageManager.T("")); }
                    // So se substitui responsabilidade ainda nao decidida.
                    if (contexto.EstadoResponsabilidade != EstadoResponsabilidadeAprovacao.Aguardando
                        && contexto.EstadoResponsabilidade != EstadoResponsabilidadeAprovacao.Disponivel)
                    { transacao.Rollback(); return AprovacaoResultado.Erro(LanguageManager.T("")); }
                    // O substituto nao pode ser o mesmo usuario que esta sendo substituido.
                    if (idSubstituto == contexto.IdUsuarioResponsavel)
                    { transacao.Rollback(); return AprovacaoResultado.Erro(LanguageManager.T("mb_b1f1512cca")); }
                    // O substituto deve ser um usuario valido da mesma empresa.
                    string nomeSubstituto = LerUsuarioValidoDaEmpresa(conexao, transacao, idSubstituto, contexto.IdEmpresa);
                    // The name returned here becomes the name snapshot of the new responsibility.
                    // A null means the substitute id failed the company check for
                    // contexto.IdEmpresa.
                    if (nomeSubstituto == null) { transacao.Rollback(); return AprovacaoResultado.Erro(LanguageManager.T("")); }
                    // O substituto nao pode ja ter responsabilidade NESTE MESMO grupo.
                    if (UsuarioJaParticipaDoGrupo(conexao, transacao, contexto.IdGrupo, idSubstituto))
                    { transacao.Rollback(); return AprovacaoResultado.Erro(LanguageManager.T("")); }

                    // Substituicao atomica: a substituta nasce no estado que a antiga tinha.
                    AplicarSubstituicao(conexao, transacao, contexto, idSubstituto, nomeSubstituto, idAdministrador, justificativa.Trim());
                    // Os anexos ainda nao vinculados da responsabilidade substituida sao descartados.
                    CancelarAnexosNaoVinculadosDaResponsabilidade(conexao, transacao, contexto.IdResponsabilidade, idAdministrador,
                        "Responsabilidad sustituida: adjuntos preparados descartados.");

                    // The commit comes only after both the substitution and the discarding of
                    // unlinked attachments, so the two take effect together. An exception in
                    // either one reaches the catch and is reverted.
                    transacao.Commit();
                    return AprovacaoResultado.Ok(LanguageManager.T(""));
                }
                catch (Exception ex)
                {
                    // transacao is still null here when the failure happened before
                    // BeginTransaction. This writing path uses ErroHelper.Mostrar, while the
                    // read-only methods below use ErroHelper.Registrar.
                    ReverterComSeguranca(transacao);
                    ErroHelper.Mostrar(ex, "Erro ao substituir o aprovador");
                    return AprovacaoResultado.Erro(LanguageManager.T("mb_ae24357570"));
                }
                finally
                {
                    // Runs on every exit: the early returns after Rollback, the return after
                    // Commit and the catch.
                    DescartarTransacao(transacao);
                    FecharConexao();
                }
            }
        }

        // Cria a responsabilidade substituta e encerra a atual como SUBSTITUIDA,
        // registrando a justificativa. A data de disponibilizacao da nova e carimbada agora
        // quando o grupo ja havia sido disponibilizado.
        private void AplicarSubstituicao(NpgsqlConnection conexao, NpgsqlTransaction transacao,
            ContextoDecisao contexto, int idSubstituto, string nomeSubstituto, int idAdministrador, string justificativa)
        {
            // The old responsibility's state decides the new one's. DISPONIVEL means the group was
            // already made available, so the substitute starts DISPONIVEL with its availability
            // date set to now. AGUARDANDO gives AGUARDANDO with a NULL date. Substituir lets only
            // these two states reach this method.
            bool grupoJaNivelado = contexto.EstadoResponsabilidade == EstadoResponsabilidadeAprovacao.Disponivel;
            int idNovaResponsabilidade;
            // The INSERT ... SELECT reads from login_password, so if no login row has the
            // substitute's id nothing is inserted and RETURNING yields no row. The LEFT JOIN on
            // pessoa keeps the insert for a user without a pessoa row, storing a NULL email
            // snapshot. The group and level are copied from the replaced responsibility.
            const string sqlCriarSubstituta =
                " INSERT INTO public.arquivo_aprovacao_responsabilidade " +
                " (aar_fk_id_grupo, aar_fk_id_usuario, aar_usuario_nome_snapshot, aar_usuario_email_snapshot,  " +
                " aar_nivel, aar_estado, aar_data_disponibilizacao) " +
                " SELECT @idGrupo, @idSubstituto, @nome, pe.pessoa_email, @nivel, @estado, @dataDisponibilizacao   " +
                " FROM public.login_password lp   " +
                " LEFT JOIN public.pessoa pe ON pe.fk_pessoa_id_login_password = lp.id_login_password  " +
                " WHERE lp.id_login_password = @idSubstituto " +
                " RETURNING id_arquivo_aprovacao_responsabilidade";
            using (NpgsqlCommand cmdNova = new NpgsqlCommand(sqlCriarSubstituta, conexao))
            {
                // The command must be enlisted in the open transaction, or it would not run as
                // part of the substitution.
                cmdNova.Transaction = transacao;
                cmdNova.Parameters.Add(new NpgsqlParameter("@idGrupo", contexto.IdGrupo));
                cmdNova.Parameters.Add(new NpgsqlParameter("@idSubstituto", idSubstituto));
                cmdNova.Parameters.Add(new NpgsqlParameter("@nome", nomeSubstituto));
                cmdNova.Parameters.Add(new NpgsqlParameter("@nivel", contexto.NivelResponsabilidade));
                cmdNova.Parameters.Add(new NpgsqlParameter("@estado", AprovacaoTextos.De(grupoJaNivelado
                    ? EstadoResponsabilidadeAprovacao.Disponivel : EstadoResponsabilidadeAprovacao.Aguardando)));
                // The cast to object gives both branches of the conditional a common type
                // (DateTime and DBNull). This date uses the application clock, while the decision
                // date written by the UPDATE below uses the database's CURRENT_TIMESTAMP.
                cmdNova.Parameters.Add(new NpgsqlParameter("@dataDisponibilizacao", grupoJaNivelado ? (object)DateTime.Now : DBNull.Value));
                object valor = cmdNova.ExecuteScalar();
                // ExecuteScalar returns null when the SELECT produced no row. Throwing here sends
                // control to Substituir's catch, which rolls back the whole transaction.
                if (valor == null || valor == DBNull.Value)
                    throw new InvalidOperationException("A responsabilidade substituta nao foi criada.");
                // The new id is needed both by the UPDATE that links the old row to it and by the
                // audit interaction.
                idNovaResponsabilidade = Convert.ToInt32(valor);
            }
            // The INSERT has to come first because this UPDATE stores the new id in
            // aar_fk_id_responsabilidade_substituta. The WHERE repeats the AGUARDANDO/DISPONIVEL
            // condition, so only a still-undecided row is updated. The affected-row count goes to
            // ExigirExatamenteUmaLinha together with a label.
            ExigirExatamenteUmaLinha(ExecutarComando(conexao, transacao,
                " UPDATE public.arquivo_aprovacao_responsabilidade " +
                "    SET aar_estado = 'SUBSTITUIDA', " +
                "        aar_fk_id_responsabilidade_substituta = @idNova, " +
                "        aar_fk_id_executor_substituicao = @idAdministrador, " +
                "        aar_justificativa_substituicao = @justificativa, " +
                "        aar_data_decisao = CURRENT_TIMESTAMP " +
                "  WHERE id_arquivo_aprovacao_responsabilidade = @id " +
                "    AND aar_estado IN ('AGUARDANDO','DISPONIVEL')",
                new NpgsqlParameter("@id", contexto.IdResponsabilidade),
                new NpgsqlParameter("@idNova", idNovaResponsabilidade),
                new NpgsqlParameter("@idAdministrador", idAdministrador),
                new NpgsqlParameter("@justificativa", justificativa)), "substituicao da responsabilidade");
            // The audit interaction is recorded against the new responsibility's id, not the
            // replaced one. It carries the Substituicao type, the trimmed justification and the
            // administrator id.
            InserirInteracao(conexao, transacao, contexto.IdProcesso, contexto.IdCiclo, idNovaResponsabilidade,
                TipoInteracaoAprovacao.Substituicao, justificativa, idAdministrador);
        }

        // Validacao de imutabilidade
        // ----------------------------------------------------------------------
        // Indica se o arquivo ja entrou em aprovacao e nao pode mais ser excluido ou
        // substituido por upload comum.
        public AprovacaoResultado ValidarArquivoEditavel(int idArquivo)
        {
            // Uses no transaction: a single COUNT read decides the result.
            lock (mTravaOperacao)
            {
                NpgsqlConnection conexao = null;
                try
                {
                    conexao = mConexion.getConexionPostgreSQL();
                    using (NpgsqlCommand cmd = new NpgsqlCommand(
                        " SELECT COUNT(*) FROM public.arquivo_aprovacao_ciclo " +
                        "  WHERE aac_fk_id_arquivo = @idArquivo", conexao))
                    {
                        cmd.Parameters.Add(new NpgsqlParameter("@idArquivo", idArquivo));
                        // Any cycle row for the file makes it non-editable, whatever that cycle's
                        // state. With zero cycles the method returns Ok with an empty message.
                        if (Convert.ToInt32(cmd.ExecuteScalar()) > 0)
                            return AprovacaoResultado.Erro(LanguageManager.T("mb_f8cd233059"));
                    }
                    return AprovacaoResultado.Ok(string.Empty);
                }
                catch (Exception ex)
                {
                    // A database failure also returns Erro rather than Ok, so the file is reported
                    // as not editable when the check cannot run.
                    ErroHelper.Registrar(ex, "Erro ao validar a imutabilidade do arquivo");
                    return AprovacaoResultado.Erro(LanguageManager.T("mb_fc21cea923"));
                }
                finally
                {
                    FecharConexao();
                }
            }
        }

        // Leitura confidencial de anexos da lista oficial
        // ----------------------------------------------------------------------
        // So o solicitante, os responsaveis de um ciclo do arquivo e o administrador
        // da empresa obtem a lista. Falha de leitura do banco nega o acesso.
        public AprovacaoArquivosDaLista ObterArquivosDaListaDoArquivo(int idArquivo, int idUsuario, int idEmpresa)
        {
            lock (mTravaOperacao)
            {
                NpgsqlConnection conexao = null;
                try
                {
                    conexao = mConexion.getConexionPostgreSQL();

                    // Um unico comando coleta, para o arquivo, a empresa da lista (do processo
                    // quando houver, senao a do proprio arquivo), se o chamador e o
                    // solicitante de algum ciclo e o numero de participacoes do chamador
                    // nas responsabilidades dos ciclos do arquivo.
                    bool arquivoExiste = false;
                    // The defaults stay in place when no row is read. It is arquivoExiste that
                    // tells a missing file apart from an empty result.
                    int empresaDoProcesso = 0;
                    bool chamadorSolicitante = false;
                    bool chamadorParticipa = false;
                    // The LEFT JOINs keep a row for a file with no cycle, and COALESCE then falls
                    // back to the file's own company. With several cycles the joins return one row
                    // per cycle. The solicitante and participacoes subqueries correlate only on
                    // a.id_arquivo, so they give the same values on each of those rows.
                    using (NpgsqlCommand cmd = new NpgsqlCommand(
                        " SELECT a.arquivo_fk_id_company, " +
                        "        EXISTS (SELECT 1 FROM public.arquivo_aprovacao_ciclo c2 " +
                        "                  JOIN public.arquivo_aprovacao_processo p2 " +
                        "                    ON p2.id_arquivo_aprovacao_processo = c2.aac_fk_id_processo " +
                        "                 WHERE c2.aac_fk_id_arquivo = a.id_arquivo " +
                        "                   AND p2.aap_fk_id_solicitante = @idUsuario) AS solicitante, " +
                        "        COALESCE(p.aap_fk_id_company, a.arquivo_fk_id_company) AS empresa_processo, " +
                        "        (SELECT COUNT(*) " +
                        "           FROM public.arquivo_aprovacao_grupo g " +
                        "           JOIN public.arquivo_aprovacao_responsabilidade r " +
                        "             ON r.aar_fk_id_grupo = g.id_arquivo_aprovacao_grupo " +
                        "           JOIN public.arquivo_aprovacao_ciclo c2 " +
                        "             ON c2.id_arquivo_aprovacao_ciclo = g.aag_fk_id_ciclo " +
                        "          WHERE c2.aac_fk_id_arquivo = a.id_arquivo " +
                        "            AND r.aar_fk_id_usuario = @idUsuario) AS participacoes " +
                        "   FROM public.arquivo a " +
                        "   LEFT JOIN public.arquivo_aprovacao_ciclo c ON c.aac_fk_id_arquivo = a.id_arquivo " +
                        "   LEFT JOIN public.arquivo_aprovacao_processo p " +
                        "     ON p.id_arquivo_aprovacao_processo = c.aac_fk_id_processo " +
                        "  WHERE a.id_arquivo = @idArquivo", conexao))
                    {
                        cmd.Parameters.Add(new NpgsqlParameter("@idArquivo", idArquivo));
                        cmd.Parameters.Add(new NpgsqlParameter("@idUsuario", idUsuario));
                        using (NpgsqlDataReader leitor = cmd.ExecuteReader())
                        {
                            // Only the first row is read.
                            if (leitor.Read())
                            {
                                arquivoExiste = true;
                                // If neither the process nor the file has a company, the value is
                                // DBNull and Convert.ToInt32 throws InvalidCastException; the
                                // catch turns that into a denial.
                                empresaDoProcesso = Convert.ToInt32(leitor.GetValue(leitor.GetOrdinal("empresa_processo")));
                                chamadorSolicitante = leitor.GetBoolean(leitor.GetOrdinal("solicitante"));
                                chamadorParticipa = Convert.ToInt32(leitor.GetValue(leitor.GetOrdinal("participacoes"))) > 0;
                            }
                        }
                    }
                    // Checks run in this order: the file exists, the company matches, then the
                    // role check. Because of && short-circuiting, the administrator query runs
                    // only when the caller is neither requester nor participant.
                    if (!arquivoExiste)
                        return AprovacaoArquivosDaLista.Negado(LanguageManager.T("mb_a120420484"));
                    if (empresaDoProcesso != idEmpresa)
                        return AprovacaoArquivosDaLista.Negado(LanguageManager.T(""));
                    if (!chamadorSolicitante && !chamadorParticipa
                        && !EhAdministradorDaEmpresa(conexao, idUsuario, idEmpresa))
                        return AprovacaoArquivosDaLista.Negado(LanguageManager.T(""));

                    // Lista do arquivo, na ordem da lista. O nome remoto
                    // (crypto + "_" + codigo do item + "_" + nome) e montado aqui; hashes e nomes
                    // seguem apenas em memoria.
                    List<AprovacaoArquivoItemLista> itens = new List<AprovacaoArquivoItemLista>();
                    // The inner join to lista_arquivo_item drops uploads whose required item no
                    // longer resolves. Ordering by lai_sequencia and then by item id keeps several
                    // uploads for the same required item in ascending id order. The autor column
                    // falls back to the user id as text when no pessoa name exists.
                    using (NpgsqlCommand cmd = new NpgsqlCommand(
                        " SELECT i.id_arquivo_lista_item, i.ali_fk_id_lista_arquivo_item, " +
                        "        i.ali_nome_arquivo, i.ali_tamanho_arquivo, i.ali_upload_crypto, " +
                        "        i.ali_hash_sha256, i.ali_timestamp, " +
                        "        li.lai_sequencia, li.lai_nome_arquivo AS nome_item_exigido, " +
                        "        COALESCE(pe.pessoa_nome, CAST(i.ali_fk_id_usuario AS VARCHAR)) AS autor " +
                        "   FROM public.arquivo_lista_item i " +
                        "   JOIN public.lista_arquivo_item li " +
                        "     ON li.id_lista_arquivo_item = i.ali_fk_id_lista_arquivo_item " +
                        "   LEFT JOIN public.pessoa pe ON pe.fk_pessoa_id_login_password = i.ali_fk_id_usuario " +
                        "  WHERE i.ali_fk_id_arquivo = @idArquivo " +
                        "  ORDER BY li.lai_sequencia, i.id_arquivo_lista_item", conexao))
                    {
                        cmd.Parameters.Add(new NpgsqlParameter("@idArquivo", idArquivo));
                        using (NpgsqlDataReader leitor = cmd.ExecuteReader())
                        {
                            // The column ordinals are resolved once, before the loop, and reused
                            // for every row.
                            int posId = leitor.GetOrdinal("id_arquivo_lista_item");
                            int posIdLai = leitor.GetOrdinal("ali_fk_id_lista_arquivo_item");
                            int posNome = leitor.GetOrdinal("ali_nome_arquivo");
                            int posTamanho = leitor.GetOrdinal("ali_tamanho_arquivo");
                            int posCrypto = leitor.GetOrdinal("ali_upload_crypto");
                            int posHash = leitor.GetOrdinal("ali_hash_sha256");
                            int posTimestamp = leitor.GetOrdinal("ali_timestamp");
                            int posSequencia = leitor.GetOrdinal("lai_sequencia");
                            int posNomeItem = leitor.GetOrdinal("nome_item_exigido");
                            int posAutor = leitor.GetOrdinal("autor");
                            while (leitor.Read())
                            {
                                AprovacaoArquivoItemLista item = new AprovacaoArquivoItemLista();
                                item.IdArquivoListaItem = leitor.GetInt32(posId);
                                item.IdListaArquivoItem = leitor.GetInt32(posIdLai);
                                item.NomeArquivo = TextoOuVazio(leitor, posNome);
                                item.TamanhoMb = leitor.IsDBNull(posTamanho) ? 0 : Convert.ToDouble(leitor.GetValue(posTamanho));
                                item.HashSha256 = AprovacaoTextos.NormalizarHash(TextoOuVazio(leitor, posHash));
                                item.DataHora = leitor.IsDBNull(posTimestamp) ? (DateTime?)null : leitor.GetDateTime(posTimestamp);
                                item.Sequencia = leitor.GetInt32(posSequencia);
                                item.NomeItemExigido = TextoOuVazio(leitor, posNomeItem);
                                item.Autor = TextoOuVazio(leitor, posAutor);
                                // For crypto "ab12", required item 7 and file "plan.pdf" this
                                // gives "ab12_7_plan.pdf". An empty crypto still yields
                                // "_7_plan.pdf".
                                item.NomeRemoto = TextoOuVazio(leitor, posCrypto) + "_" + item.IdListaArquivoItem.ToString() + "_" + item.NomeArquivo;
                                itens.Add(item);
                            }
                        }
                    }
                    // A file with no uploaded items gives Autorizado true with an empty list.
                    return new AprovacaoArquivosDaLista { Autorizado = true, Mensagem = string.Empty, Itens = itens };
                }
                catch (Exception ex)
                {
                    ErroHelper.Registrar(ex, "Erro ao consultar os arquivos da lista do registro");
                    // Any exception, including the cast failure above, results in a denial.
                    return AprovacaoArquivosDaLista.Negado(LanguageManager.T("mb_803eb4184c"));
                }
                finally
                {
                    FecharConexao();
                }
            }
        }

        // Download da revisao em aprovacao
        // ----------------------------------------------------------------------
        // Devolve o nome remoto, o hash gravado e o nome local sugerido. Autoriza so o
        // solicitante, um responsavel do ciclo ou o administrador da empresa.
        // Falha de leitura do banco nega o acesso.
        public AprovacaoDownloadInfo ObterDownloadRevisao(int idCiclo, int idUsuario, int idEmpresa)
        {
            lock (mTravaOperacao)
            {
                NpgsqlConnection conexao = null;
                try
                {
                    conexao = mConexion.getConexionPostgreSQL();

                    bool cicloExiste = false;
                    int empresaDoCiclo = 0;
                    bool chamadorSolicitante = false;
                    bool chamadorParticipa = false;
                    string nomeRemoto = string.Empty;
                    string nomeLocal = string.Empty;
                    string hashEsperado = string.Empty;
                    // The inner joins mean that a cycle whose process or file row is missing
                    // returns no row and is refused like an unknown cycle. participacoes counts
                    // the caller's responsibilities in every group of this cycle, with no filter
                    // on their state.
                    using (NpgsqlCommand cmd = new NpgsqlCommand(
                        " SELECT c.id_arquivo_aprovacao_ciclo, c.aac_nome_remoto_snapshot, c.aac_hash_sha256, " +
                        "        c.aac_nome_local_snapshot, a.arquivo_nome_arquivo, " +
                        "        p.aap_fk_id_solicitante, p.aap_fk_id_company, " +
                        "        (SELECT COUNT(*) " +
                        "           FROM public.arquivo_aprovacao_grupo g " +
                        "           JOIN public.arquivo_aprovacao_responsabilidade r " +
                        "             ON r.aar_fk_id_grupo = g.id_arquivo_aprovacao_grupo " +
                        "          WHERE g.aag_fk_id_ciclo = c.id_arquivo_aprovacao_ciclo " +
                        "            AND r.aar_fk_id_usuario = @idUsuario) AS participacoes " +
                        "   FROM public.arquivo_aprovacao_ciclo c " +
                        "   JOIN public.arquivo_aprovacao_processo p " +
                        "     ON p.id_arquivo_aprovacao_processo = c.aac_fk_id_processo " +
                        "   JOIN public.arquivo a ON a.id_arquivo = c.aac_fk_id_arquivo " +
                        "  WHERE c.id_arquivo_aprovacao_ciclo = @idCiclo", conexao))
                    {
                        cmd.Parameters.Add(new NpgsqlParameter("@idCiclo", idCiclo));
                        cmd.Parameters.Add(new NpgsqlParameter("@idUsuario", idUsuario));
                        using (NpgsqlDataReader leitor = cmd.ExecuteReader())
                        {
                            if (leitor.Read())
                            {
                                cicloExiste = true;
                                int posRemoto = leitor.GetOrdinal("aac_nome_remoto_snapshot");
                                int posHash = leitor.GetOrdinal("aac_hash_sha256");
                                int posNomeLocal = leitor.GetOrdinal("aac_nome_local_snapshot");
                                int posNomeArquivo = leitor.GetOrdinal("arquivo_nome_arquivo");
                                int posSolicitante = leitor.GetOrdinal("aap_fk_id_solicitante");
                                int posEmpresa = leitor.GetOrdinal("aap_fk_id_company");
                                int posParticipacoes = leitor.GetOrdinal("participacoes");
                                // GetInt32 throws on a NULL company or requester, and the catch
                                // then denies access.
                                empresaDoCiclo = leitor.GetInt32(posEmpresa);
                                chamadorSolicitante = leitor.GetInt32(posSolicitante) == idUsuario;
                                chamadorParticipa = Convert.ToInt32(leitor.GetValue(posParticipacoes)) > 0;
                                nomeRemoto = TextoOuVazio(leitor, posRemoto);
                                nomeLocal = TextoOuVazio(leitor, posNomeLocal);
                                hashEsperado = TextoOuVazio(leitor, posHash);
                                // When the cycle has no local-name snapshot, the suggested name
                                // falls back to the file's current name.
                                if (nomeLocal.Length == 0)
                                    nomeLocal = TextoOuVazio(leitor, posNomeArquivo);
                            }
                        }
                    }
                    // The checks run in this order: the cycle exists, the company matches, a
                    // remote name is recorded, then the role check. A cycle without a remote-name
                    // snapshot is refused even for callers who would otherwise be authorized.
                    if (!cicloExiste)
                        return AprovacaoDownloadInfo.Negado(LanguageManager.T(""));
                    if (empresaDoCiclo != idEmpresa)
                        return AprovacaoDownloadInfo.Negado(LanguageManager.T(""));
                    if (nomeRemoto.Length == 0)
                        return AprovacaoDownloadInfo.Negado(LanguageManager.T("mb_25d14001bd"));
                    if (!chamadorSolicitante && !chamadorParticipa
                        && !EhAdministradorDaEmpresa(conexao, idUsuario, idEmpresa))
                        return AprovacaoDownloadInfo.Negado(LanguageManager.T(""));

                    // The recorded hash goes through NormalizarHash before it is returned, as the
                    // hashes in the list and diagnostic results do.
                    return new AprovacaoDownloadInfo
                    {
                        Autorizado = true,
                        IdCiclo = idCiclo,
                        NomeRemoto = nomeRemoto,
                        HashEsperado = AprovacaoTextos.NormalizarHash(hashEsperado),
                        NomeLocalSugerido = nomeLocal,
                        Mensagem = string.Empty
                    };
                }
                catch (Exception ex)
                {
                    ErroHelper.Registrar(ex, "Erro ao autorizar o download da revisao");
                    // Every exception yields a denial, never partial download data.
                    return AprovacaoDownloadInfo.Negado(LanguageManager.T(""));
                }
                finally
                {
                    FecharConexao();
                }
            }
        }

        // Recuperacao guiada de preparacao abandonada
        // ----------------------------------------------------------------------
        // So leitura. Autoriza apenas administrador da empresa do ciclo, ciclo ainda
        // AGUARDANDO_ARMAZENAMENTO, dados do arquivo validos e criacao acima do limiar de abandono.
        public AprovacaoDiagnosticoPreparacao PrepararDiagnosticoRecuperacao(int idCiclo, int idUsuario)
        {
            lock (mTravaOperacao)
            {
                NpgsqlConnection conexao = null;
                try
                {
                    conexao = mConexion.getConexionPostgreSQL();
                    DadosBrutosDiagnostico brutos = null;
                    // The company filter takes the logged-in company from gv.GlobalVariables, not
                    // from a parameter, so a cycle of another company returns no row and is
                    // refused like a missing id. The threshold is evaluated on the database clock:
                    // with a threshold of 30 minutes, for example, a cycle created at 10:00 counts
                    // as reached from 10:30 on.
                    using (NpgsqlCommand cmd = new NpgsqlCommand(
                        " SELECT c.id_arquivo_aprovacao_ciclo, c.aac_fk_id_processo, c.aac_fk_id_arquivo, " +
                        "        c.aac_estado, c.aac_hash_sha256, c.aac_data_criacao, " +
                        "        p.aap_fk_id_company, " +
                        "        a.arquivo_upload_crypto, a.arquivo_nome_arquivo, " +
                        "        (c.aac_data_criacao <= CURRENT_TIMESTAMP - (@limiarMinutos * INTERVAL '1 minute')) AS limiar_atingido " +
                        "   FROM public.arquivo_aprovacao_ciclo c " +
                        "   JOIN public.arquivo_aprovacao_processo p " +
                        "     ON p.id_arquivo_aprovacao_processo = c.aac_fk_id_processo " +
                        "   JOIN public.arquivo a ON a.id_arquivo = c.aac_fk_id_arquivo " +
                        "  WHERE c.id_arquivo_aprovacao_ciclo = @idCiclo " +
                        "    AND p.aap_fk_id_company = @idEmpresaLogada", conexao))
                    {
                        cmd.Parameters.Add(new NpgsqlParameter("@idCiclo", idCiclo));
                        cmd.Parameters.Add(new NpgsqlParameter("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado));
                        // The minute count is multiplied by INTERVAL '1 minute' in SQL, so the
                        // threshold needs no date arithmetic in C#.
                        cmd.Parameters.Add(new NpgsqlParameter("@limiarMinutos", LIMIAR_ABANDONO_PREPARACAO_MINUTOS));
                        // Leitura bruta; a validacao ocorre depois do fechamento do leitor.
                        using (NpgsqlDataReader leitor = cmd.ExecuteReader())
                        {
                            // At most one row is read, and the raw values are copied out so the
                            // reader can be closed.
                            if (leitor.Read())
                                brutos = LerDadosBrutosDoDiagnostico(leitor);
                        }
                    }
                    // A null means no cycle matched both the id and the logged-in company.
                    if (brutos == null)
                        return AprovacaoDiagnosticoPreparacao.Negado(LanguageManager.T(""));
                    // MontarDiagnostico may run EhAdministradorDaEmpresa on the same connection.
                    // Npgsql rejects a new command while a reader is still open on a connection,
                    // which is why this call comes after the using block has disposed the reader.
                    return MontarDiagnostico(brutos, conexao, idCiclo, idUsuario);
                }
                catch (Exception ex)
                {
                    ErroHelper.Registrar(ex, "Erro ao preparar o diagnostico de recuperacao");
                    return AprovacaoDiagnosticoPreparacao.Negado(LanguageManager.T("mb_ced467633e"));
                }
                finally
                {
                    FecharConexao();
                }
            }
        }

        // Le as colunas trazidas pelo SELECT de PrepararDiagnosticoRecuperacao.
        private static DadosBrutosDiagnostico LerDadosBrutosDoDiagnostico(NpgsqlDataReader leitor)
        {
            // Only the columns the diagnostic needs are read. The cycle id comes from the caller,
            // not from the row.
            int posProcesso = leitor.GetOrdinal("aac_fk_id_processo");
            int posArquivo = leitor.GetOrdinal("aac_fk_id_arquivo");
            int posEstado = leitor.GetOrdinal("aac_estado");
            int posHash = leitor.GetOrdinal("aac_hash_sha256");
            int posCriacao = leitor.GetOrdinal("aac_data_criacao");
            int posEmpresa = leitor.GetOrdinal("aap_fk_id_company");
            int posCrypto = leitor.GetOrdinal("arquivo_upload_crypto");
            int posNomeArquivo = leitor.GetOrdinal("arquivo_nome_arquivo");
            int posLimiar = leitor.GetOrdinal("limiar_atingido");
            // A NULL threshold flag, for example from a NULL creation date, becomes false. A NULL
            // creation date itself makes GetDateTime throw, which the caller's catch turns into a
            // denial.
            return new DadosBrutosDiagnostico
            {
                IdProcesso = leitor.GetInt32(posProcesso),
                IdArquivo = leitor.GetInt32(posArquivo),
                IdEmpresa = leitor.GetInt32(posEmpresa),
                Estado = AprovacaoTextos.ParaCiclo(TextoOuVazio(leitor, posEstado)),
                Hash = TextoOuVazio(leitor, posHash),
                DataCriacao = leitor.GetDateTime(posCriacao),
                Crypto = TextoOuVazio(leitor, posCrypto),
                NomeArquivo = TextoOuVazio(leitor, posNomeArquivo),
                LimiarAtingido = !leitor.IsDBNull(posLimiar) && leitor.GetBoolean(posLimiar)
            };
        }

        /// <summary>
        /// Returns at the first failing check. A wrong state gives a bare Negado. After that, a
        /// filled diagnostic is returned even when it is denied, so the caller still receives the
        /// ids, recorded hash, creation date and threshold flag along with the reason.
        /// </summary>
        private AprovacaoDiagnosticoPreparacao MontarDiagnostico(DadosBrutosDiagnostico brutos, NpgsqlConnection conexao, int idCiclo, int idUsuario)
        {
            int idEmpresa = brutos.IdEmpresa;
            // Only a cycle still awaiting storage can be recovered; any other state ends here
            // without filling the diagnostic.
            if (brutos.Estado != EstadoCicloAprovacao.AguardandoArmazenamento)
                return AprovacaoDiagnosticoPreparacao.Negado(LanguageManager.T("mb_c4800f4623"));

            string crypto = brutos.Crypto;
            string nomeArquivo = brutos.NomeArquivo;
            AprovacaoDiagnosticoPreparacao diagnostico = new AprovacaoDiagnosticoPreparacao();
            diagnostico.IdCiclo = idCiclo;
            diagnostico.IdProcesso = brutos.IdProcesso;
            diagnostico.IdArquivo = brutos.IdArquivo;
            diagnostico.HashGravado = AprovacaoTextos.NormalizarHash(brutos.Hash);
            diagnostico.DataCriacaoCiclo = brutos.DataCriacao;
            diagnostico.LimiarAtingido = brutos.LimiarAtingido;
            // Without both the crypto and the file name the expected remote name cannot be built.
            // This check comes before the administrator check, and NomeRemotoEsperado is left
            // empty.
            if (crypto.Length == 0 || nomeArquivo.Length == 0)
            {
                diagnostico.Autorizado = false;
                diagnostico.NomeRemotoEsperado = string.Empty;
                diagnostico.Mensagem = LanguageManager.T("mb_ece9763c36");
                return diagnostico;
            }
            // For example, "ab12" and "plan.pdf" give "ab12_plan.pdf". Unlike list-item names,
            // this name has no item code, and Trim removes only leading and trailing whitespace.
            diagnostico.NomeRemotoEsperado = (crypto + "_" + nomeArquivo).Trim();

            // idEmpresa is the company of the cycle's process, which the query already required to
            // equal the logged-in company.
            if (!EhAdministradorDaEmpresa(conexao, idUsuario, idEmpresa))
            {
                diagnostico.Autorizado = false;
                diagnostico.Mensagem = LanguageManager.T("");
                return diagnostico;
            }
            // The age threshold is checked last, so an administrator can still read the diagnostic
            // of a cycle that is too recent, with Autorizado false.
            if (!diagnostico.LimiarAtingido)
            {
                diagnostico.Autorizado = false;
                diagnostico.Mensagem = LanguageManager.T("");
                return diagnostico;
            }
            diagnostico.Autorizado = true;
            diagnostico.Mensagem = string.Empty;
            return diagnostico;
        }

        // Confirma, em uma transacao, o armazenamento recuperado de um ciclo ainda em
        // preparacao: confere o hash calculado contra o gravado no ciclo e aplica a
        // confirmacao, deixando o ciclo PREPARADO.
        public AprovacaoPreparacaoResultado ConfirmarArmazenamentoRecuperado(int idCiclo, int idAdministrador, string hashCalculado)
        {
            // The hash is normalized and validated before the lock, so a malformed hash is
            // rejected without opening a connection.
            string hashNormalizado = AprovacaoTextos.NormalizarHash(hashCalculado);
            if (!AprovacaoTextos.HashValido(hashNormalizado))
                return AprovacaoPreparacaoResultado.Erro(LanguageManager.T(""));
            lock (mTravaOperacao)
            {
                NpgsqlConnection conexao = null;
                NpgsqlTransaction transacao = null;
                try
                {
                    conexao = mConexion.getConexionPostgreSQL();
                    transacao = conexao.BeginTransaction();
                    // Loads the cycle and its process inside the transaction. A null means the id
                    // did not resolve, and the method rolls back.
                    ContextoCiclo contexto = BloquearCicloEProcesso(conexao, transacao, idCiclo);
                    if (contexto == null)
                    { transacao.Rollback(); return AprovacaoPreparacaoResultado.Erro(LanguageManager.T("")); }
                    // The administrator is checked against the company of the cycle's process,
                    // using the transaction overload.
                    if (!EhAdministradorDaEmpresa(conexao, transacao, idAdministrador, contexto.IdEmpresa))
                    { transacao.Rollback(); return AprovacaoPreparacaoResultado.Erro(LanguageManager.T("")); }
                    // Ciclo nao esta mais em preparacao: negado.
                    if (contexto.Estado != EstadoCicloAprovacao.AguardandoArmazenamento)
                    { transacao.Rollback(); return AprovacaoPreparacaoResultado.Erro(LanguageManager.T("mb_2327b46030")); }
                    // Divergencia de hash do ciclo: negado.
                    if (!string.Equals(AprovacaoTextos.NormalizarHash(contexto.Hash), hashNormalizado, StringComparison.Ordinal))
                    { transacao.Rollback(); return AprovacaoPreparacaoResultado.Erro(LanguageManager.T("")); }
                    // The expected remote name is derived from the file row. An empty value
                    // refuses the confirmation before anything is written.
                    string nomeRemotoEsperado = ObterNomeRemotoEsperado(conexao, transacao, contexto.IdArquivo);
                    if (nomeRemotoEsperado.Length == 0)
                    { transacao.Rollback(); return AprovacaoPreparacaoResultado.Erro(LanguageManager.T("")); }

                    // Passes the process's requester and the administrator as separate ids. The
                    // result returned below reports the cycle as Preparado.
                    AplicarConfirmacaoDeArmazenamento(conexao, transacao, contexto, nomeRemotoEsperado, hashNormalizado,
                        contexto.IdSolicitante, idAdministrador, true);

                    transacao.Commit();
                    // The info log is written only after Commit, so it records a confirmation that
                    // has already been committed.
                    ErroHelper.RegistrarInfo("Recuperacion aprobacion", "CONFIRMADA administrador=" + idAdministrador.ToString()
                        + " processo=" + contexto.IdProcesso.ToString() + " ciclo=" + contexto.IdCiclo.ToString()
                        + " arquivo=" + contexto.IdArquivo.ToString());
                    return AprovacaoPreparacaoResultado.Ok(contexto.IdProcesso, contexto.IdCiclo,
                        EstadoCicloAprovacao.Preparado, LanguageManager.T("mb_47a41100bb"));
                }
                catch (Exception ex)
                {
                    // The catch reverts the transaction and shows the error.
                    ReverterComSeguranca(transacao);
                    ErroHelper.Mostrar(ex, "Erro ao confirmar o armazenamento recuperado");
                    return AprovacaoPreparacaoResultado.Erro(LanguageManager.T(""));
                }
                finally
                {
                    // Runs on every exit from the try.
                    DescartarTransacao(transacao);
                    FecharConexao();
                }
            }
        }
    }
}
