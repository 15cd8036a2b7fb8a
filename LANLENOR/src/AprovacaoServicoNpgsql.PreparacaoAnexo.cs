/*
 * Handles the database side of observation attachments in the approval flow: preparing a row
 * before upload, confirming the upload, cancelling a row, and looking up its state. Preparation
 * checks the file, the responsibility's context and the company's storage quota, then inserts a
 * row in AGUARDANDO_ARMAZENAMENTO. Confirmation moves that row to ARMAZENADO, cancellation moves
 * it to CANCELADO, and a VINCULADO row is refused by both re-preparation and cancellation.
 * Preparation, confirmation and cancellation each take mTravaOperacao, open a connection from
 * mConexion and run everything in one transaction. In finally they dispose the transaction and
 * close the connection, while the private helpers run commands inside the caller's connection and
 * transaction.
 */
using System;
using System.Collections.Generic;
using Npgsql;
using LANLENOR.BD;
using LANLENOR.Class;

namespace LANLENOR
{
    // Servico PostgreSQL da area de Aprovacao/Revisao.
    //
    // Toda leitura e escrita de banco fica num unico servico. Cada metodo abre a conexao, executa
    // comandos parametrizados e fecha logo em seguida. A tela nunca fala SQL.
    //
    // Toda operacao que muda mais de uma tabela do fluxo roda numa transacao unica: ou o ciclo inteiro
    // acontece, ou nada muda.
    internal partial class AprovacaoServicoNpgsql : IAprovacaoServicoFluxo, IAprovacaoServico
    {
        // Confirma que o usuario pertence a empresa logada e nao esta excluido.
        private string LerUsuarioValidoDaEmpresa(NpgsqlConnection conexao, NpgsqlTransaction transacao, int idUsuario, int idEmpresa)
        {
            // Returns the person name, or the login id as text when no pessoa row joins, and a
            // NULL lp_excluir counts as not excluded. An unknown id, a login from another company
            // or an excluded login yields no row, so the method returns null and callers test for
            // null to reject.
            const string sql = @" SELECT COALESCE(pe.pessoa_nome, CAST(lp.id_login_password AS VARCHAR)) AS nome
   FROM public.login_password lp
   LEFT JOIN public.pessoa pe ON pe.fk_pessoa_id_login_password = lp.id_login_password
  WHERE lp.id_login_password = @idUsuario
    AND lp.lp_fk_id_company = @idEmpresa
    AND COALESCE(lp.lp_excluir, 0) = 0";

            using (var comando = new NpgsqlCommand(sql, conexao))
            {
                comando.Transaction = transacao;
                comando.Parameters.Add(new NpgsqlParameter("@idUsuario", idUsuario));
                comando.Parameters.Add(new NpgsqlParameter("@idEmpresa", idEmpresa));

                object valor = comando.ExecuteScalar();
                return valor == null || valor == DBNull.Value
                  ? null
                  : Convert.ToString(valor);
            }
        }

        /// <summary>
        /// True when at least one responsibility row links the user to the group. The count runs
        /// inside the caller's transaction, so it also sees rows that transaction inserted earlier.
        /// </summary>
        private bool UsuarioJaParticipaDoGrupo(NpgsqlConnection conexao, NpgsqlTransaction transacao, int idGrupo, int idUsuario)
        {
            const string sql = @" SELECT COUNT(*) FROM public.arquivo_aprovacao_responsabilidade
  WHERE aar_fk_id_grupo = @idGrupo AND aar_fk_id_usuario = @idUsuario";

            int quantidade = Convert.ToInt32(ExecutarEscalar(conexao, transacao, sql,
              new NpgsqlParameter("@idGrupo", idGrupo),
              new NpgsqlParameter("@idUsuario", idUsuario)));
            return quantidade > 0;
        }

        // Executa um UPDATE/DELETE/INSERT comum dentro da conexao/transacao que chegou como parametro,
        // sem abrir conexao propria.
        private int ExecutarComando(NpgsqlConnection conexao, NpgsqlTransaction transacao, string sql, params NpgsqlParameter[] parametros)
        {
            using (var comando = new NpgsqlCommand(sql, conexao))
            {
                if (transacao != null)
                {
                    comando.Transaction = transacao;
                }
                if (parametros != null)
                {
                    comando.Parameters.AddRange(parametros);
                }
                // Returns the affected row count, which ExigirExatamenteUmaLinha checks for the
                // state-changing updates below.
                return comando.ExecuteNonQuery();
            }
        }

        // Mesmo papel de ExecutarComando, mas para as consultas que retornam um unico valor (COUNT, MAX)
        // dentro de uma transacao ja aberta. Volta o objeto cru - cada chamador faz o proprio Convert.
        private object ExecutarEscalar(NpgsqlConnection conexao, NpgsqlTransaction transacao, string sql, params NpgsqlParameter[] parametros)
        {
            using (var comando = new NpgsqlCommand(sql, conexao))
            {
                if (transacao != null)
                {
                    comando.Transaction = transacao;
                }
                if (parametros != null)
                {
                    comando.Parameters.AddRange(parametros);
                }
                // ExecuteScalar gives null when the query returns no row and DBNull for a SQL
                // NULL. The COUNT and COALESCE'd MAX queries return neither, which is why callers
                // convert the result directly.
                return comando.ExecuteScalar();
            }
        }

        // Exige que o comando tenha afetado exatamente uma linha. Qualquer outro numero lanca para
        // acionar o tratamento de erro da operacao (abortar + rollback).
        private static void ExigirExatamenteUmaLinha(int afetadas, string operacao)
        {
            // Example: the storage UPDATE matches 0 rows if the state changed first, so this
            // throws and the caller's catch rolls back and returns an error instead of reporting
            // success.
            if (afetadas != 1)
            {
                throw new InvalidOperationException("A operacao '" + operacao + "' afetou " + afetadas + " linhas; era esperada exatamente 1.");
            }
        }

        // Reverte a transacao sem deixar o erro do proprio Rollback substituir a causa real. Se o
        // Rollback falhar (conexao caida), so registra.
        private static void ReverterComSeguranca(NpgsqlTransaction transacao)
        {
            // The catch blocks call this even when the connection or BeginTransaction failed,
            // leaving the transaction null.
            if (transacao == null)
            {
                return;
            }
            try
            {
                transacao.Rollback();
            }
            catch (Exception erro)
            {
                ErroHelper.Registrar(erro, "Erro ao reverter a transacao da aprovacao");
            }
        }

        // Descarta a transacao sempre, tanto depois de um Commit quanto de um Rollback.
        private static void DescartarTransacao(NpgsqlTransaction transacao)
        {
            // Null-conditional, so the finally blocks can call it when BeginTransaction never ran.
            transacao?.Dispose();
        }

        // Fecha a conexao sem deixar um erro no fechamento escapar para quem chamou.
        private void FecharConexao()
        {
            try
            {
                // Closes through mConexion rather than through a connection variable, so finally
                // can call it even when opening the connection failed.
                mConexion.closeConexionPostgreSQL();
            }
            catch (Exception erro)
            {
                ErroHelper.Registrar(erro, "Erro ao fechar a conexao da aprovacao");
            }
        }

        // Le uma coluna texto de um leitor sem estourar quando o banco devolve NULL.
        private static string TextoOuVazio(NpgsqlDataReader leitor, int ordinal)
        {
            // Convert.ToString on the raw value lets the same helper read non-text columns. NULL
            // becomes an empty string, so later comparisons and Trim calls never see null.
            return !leitor.IsDBNull(ordinal)
              ? Convert.ToString(leitor.GetValue(ordinal))
              : string.Empty;
        }

        // Le uma coluna de data/hora de um leitor, devolvendo null quando o banco a deixou vazia.
        private static DateTime? DataOuNulo(NpgsqlDataReader leitor, int ordinal)
        {
            return !leitor.IsDBNull(ordinal)
              ? leitor.GetDateTime(ordinal)
              : (DateTime?)null;
        }

        // Persiste a interacao dentro da transacao do chamador e devolve o id gerado.
        private int InserirInteracaoRetornandoId(NpgsqlConnection conexao, NpgsqlTransaction transacao, int idProcesso, int? idCiclo, int? idResponsabilidade, TipoInteracaoAprovacao tipo, string texto, int idUsuario)
        {
            // RETURNING makes ExecuteScalar yield the new id in the same round trip. A missing
            // cycle or responsibility is written as SQL NULL, and a null text is written as an
            // empty string.
            const string sql = @" INSERT INTO public.arquivo_aprovacao_interacao
  (aai_fk_id_processo, aai_fk_id_ciclo, aai_fk_id_responsabilidade,
   aai_tipo, aai_texto, aai_fk_id_usuario)
  VALUES (@idProcesso, @idCiclo, @idResponsabilidade,
          @tipo, @texto, @idUsuario)
  RETURNING id_arquivo_aprovacao_interacao";

            using (var comando = new NpgsqlCommand(sql, conexao))
            {
                comando.Transaction = transacao;
                comando.Parameters.Add(new NpgsqlParameter("@idProcesso", idProcesso));
                comando.Parameters.Add(new NpgsqlParameter("@idCiclo", idCiclo.HasValue ? (object)idCiclo.Value : DBNull.Value));
                comando.Parameters.Add(new NpgsqlParameter("@idResponsabilidade", idResponsabilidade.HasValue ? (object)idResponsabilidade.Value : DBNull.Value));
                comando.Parameters.Add(new NpgsqlParameter("@tipo", AprovacaoTextos.De(tipo)));
                comando.Parameters.Add(new NpgsqlParameter("@texto", texto ?? string.Empty));
                comando.Parameters.Add(new NpgsqlParameter("@idUsuario", idUsuario));

                return Convert.ToInt32(comando.ExecuteScalar());
            }
        }

        // Registra o anexo de uma observacao como AGUARDANDO_ARMAZENAMENTO, depois de conferir os
        // limites do arquivo, o contexto da responsabilidade e a cota de armazenamento da empresa.
        // A chave de idempotencia faz um reenvio devolver a mesma preparacao em vez de duplicar.
        public AprovacaoAnexoPreparado PrepararAnexoDaObservacao(AprovacaoAnexoMedido anexo, int idResponsabilidade, int idUsuario, int idEmpresa)
        {
            // Input checks run before any database work, in this order: null object, name,
            // extension, size, hash format and note. The first one that fails decides the error
            // returned.
            if (anexo == null)
            {
                return AprovacaoAnexoPreparado.Erro(LanguageManager.T(""));
            }
            if (!AprovacaoAnexoLimites.NomeOriginalValido(anexo.NomeOriginal))
            {
                return AprovacaoAnexoPreparado.Erro(LanguageManager.T("mb_716fd07656"));
            }
            if (!AprovacaoAnexoLimites.ExtensaoPermitida(anexo.NomeOriginal))
            {
                return AprovacaoAnexoPreparado.Erro(LanguageManager.T("mb_fe24575698"));
            }
            if (!AprovacaoAnexoLimites.TamanhoPermitido(anexo.TamanhoBytes))
            {
                return AprovacaoAnexoPreparado.Erro(LanguageManager.T("mb_072614dc86"));
            }
            if (!AprovacaoTextos.HashValido(anexo.HashSha256))
            {
                return AprovacaoAnexoPreparado.Erro(LanguageManager.T(""));
            }
            if (!AprovacaoAnexosCalculos.NotaValida(anexo.Nota))
            {
                return AprovacaoAnexoPreparado.Erro(LanguageManager.T(""));
            }

            // The limit comes from the control database on its own connection, before the main
            // connection and transaction are opened. If it cannot be read, the method rejects
            // without touching the main database.
            double limiteGb;
            if (!TentarLerLimiteArmazenamentoGb(idEmpresa, out limiteGb))
            {
                return AprovacaoAnexoPreparado.Erro(LanguageManager.T(""));
            }

            // An empty key is replaced by a fresh Guid, which is also written back into anexo. A
            // caller that resends the same object therefore reuses the key and reaches the
            // idempotent path.
            Guid chave = anexo.ChaveIdempotencia == Guid.Empty ? Guid.NewGuid() : anexo.ChaveIdempotencia;
            anexo.ChaveIdempotencia = chave;

            // mTravaOperacao serializes this method with the other operations of this instance
            // that take the same lock. The loop inside allows one retry after a concurrent insert
            // with the same key.
            lock (mTravaOperacao)
            {
                // At most two passes. Pass 0 normally returns, and only a unique violation on the
                // idempotency key sends control to pass 1, where ReencontrarPreparacaoPorChave
                // finds the row the other call inserted.
                for (int tentativa = 0; tentativa <= 1; tentativa++)
                {
                    NpgsqlConnection conexao = null;
                    NpgsqlTransaction transacao = null;
                    try
                    {
                        conexao = mConexion.getConexionPostgreSQL();
                        transacao = conexao.BeginTransaction();

                        SondarPreparacaoPorChave(conexao, transacao, chave);

                        // The context is checked before the key lookup, so a resend is refused if
                        // the user no longer holds the responsibility or the cycle or process left
                        // its open state, even when a preparation already exists.
                        ContextoDecisao contexto = BloquearContextoDaResponsabilidade(conexao, transacao, idResponsabilidade);
                        AprovacaoAnexoPreparado recusa = ValidarContextoDaPreparacao(contexto, idUsuario, idEmpresa);
                        if (recusa != null)
                        {
                            transacao.Rollback();
                            return recusa;
                        }

                        AprovacaoAnexoPreparado existente = ReencontrarPreparacaoPorChave(conexao, transacao, anexo, idResponsabilidade, idUsuario);
                        if (existente != null)
                        {
                            // A found preparation is committed, not rolled back, because
                            // ReencontrarPreparacaoPorChave may have just updated its note.
                            transacao.Commit();
                            return existente;
                        }

                        // pg_advisory_xact_lock holds a lock on the (class, company) pair until
                        // commit or rollback. Concurrent preparations for the same company
                        // therefore read consumption and insert one at a time, so two of them
                        // cannot pass the same quota check together.
                        ExecutarComando(conexao, transacao, " SELECT pg_advisory_xact_lock(@classe, @empresa)",
                          new NpgsqlParameter("@classe", ANEXO_ADVISORY_LOCK_CLASSE),
                          new NpgsqlParameter("@empresa", idEmpresa));

                        double consumoGb = AprovacaoConsumoFtp.SomaGbTotal(conexao, transacao, idEmpresa);
                        // Example: 524288000 bytes / 1048576000 = 0.5. With a limit of 15 and 14.6
                        // already used, 15.1 > 15 is rejected, while a total exactly equal to the
                        // limit is accepted.
                        double tamanhoGb = anexo.TamanhoBytes / 1048576000d;
                        if (consumoGb + tamanhoGb > limiteGb)
                        {
                            transacao.Rollback();
                            return AprovacaoAnexoPreparado.Erro(LanguageManager.T(""));
                        }

                        const string sqlMaiorOrdem = @" SELECT COALESCE(MAX(aaia_ordem), 0)
   FROM public.arquivo_aprovacao_interacao_anexo
  WHERE aaia_fk_id_ciclo = @idCiclo AND aaia_estado <> 'CANCELADO'";

                        AprovacaoAnexosCalculos.CalcularOrdemBase(Convert.ToInt64(ExecutarEscalar(conexao, transacao, sqlMaiorOrdem,
                          new NpgsqlParameter("@idCiclo", contexto.IdCiclo))), 1);

                        // The remote name is fixed here and returned to the caller. The re-found
                        // path returns the stored name instead, so a resend targets the same
                        // remote name.
                        string nomeRemoto = AprovacaoAnexoLimites.MontarNomeRemoto(getServerTime.GetCurrentServerTimeCryptography(), anexo.NomeOriginal);
                        string extensao = AprovacaoAnexoLimites.ExtensaoNormalizada(anexo.NomeOriginal);

                        // The order is computed inside the INSERT as one more than the highest
                        // order among the cycle's non-cancelled attachments. Example: orders 1, 2
                        // and a cancelled 3 give a new order of 3.
                        const string sqlInserir = @" INSERT INTO public.arquivo_aprovacao_interacao_anexo
  (aaia_chave_idempotencia, aaia_fk_id_ciclo, aaia_fk_id_responsabilidade, aaia_fk_id_usuario,
   aaia_estado, aaia_nome_remoto, aaia_nome_original, aaia_extensao, aaia_hash_sha256,
   aaia_tamanho_bytes, aaia_nota, aaia_ordem)
  VALUES (@chave, @idCiclo, @idResp, @idUsuario, 'AGUARDANDO_ARMAZENAMENTO',
          @nomeRemoto, @nomeOriginal, @extensao, @hash, @tamanho, @nota,
          (SELECT COALESCE(MAX(a2.aaia_ordem), 0) + 1
             FROM public.arquivo_aprovacao_interacao_anexo a2
            WHERE a2.aaia_fk_id_ciclo = @idCiclo
              AND a2.aaia_estado <> 'CANCELADO'))
  RETURNING id_arquivo_aprovacao_interacao_anexo";

                        int idAnexo;
                        using (var comando = new NpgsqlCommand(sqlInserir, conexao))
                        {
                            comando.Transaction = transacao;
                            comando.Parameters.Add(new NpgsqlParameter("@chave", chave));
                            comando.Parameters.Add(new NpgsqlParameter("@idCiclo", contexto.IdCiclo));
                            comando.Parameters.Add(new NpgsqlParameter("@idResp", idResponsabilidade));
                            comando.Parameters.Add(new NpgsqlParameter("@idUsuario", idUsuario));
                            comando.Parameters.Add(new NpgsqlParameter("@nomeRemoto", nomeRemoto));
                            // The name is stored trimmed, and ReencontrarPreparacaoPorChave
                            // compares it with the trimmed request name, so extra leading or
                            // trailing spaces on a resend still match.
                            comando.Parameters.Add(new NpgsqlParameter("@nomeOriginal", anexo.NomeOriginal.Trim()));
                            comando.Parameters.Add(new NpgsqlParameter("@extensao", extensao));
                            // The hash is stored normalized. ConfirmarArmazenamentoAnexo compares
                            // the normalized sent hash against this stored value.
                            comando.Parameters.Add(new NpgsqlParameter("@hash", AprovacaoTextos.NormalizarHash(anexo.HashSha256)));
                            comando.Parameters.Add(new NpgsqlParameter("@tamanho", anexo.TamanhoBytes));
                            // A blank note is stored as NULL, not as an empty string.
                            comando.Parameters.Add(new NpgsqlParameter("@nota", (object)NormalizarNotaAnexo(anexo.Nota) ?? DBNull.Value));

                            idAnexo = Convert.ToInt32(comando.ExecuteScalar());
                        }

                        transacao.Commit();
                        return AprovacaoAnexoPreparado.Ok(idAnexo, nomeRemoto, chave);
                    }
                    catch (PostgresException erro)
                    {
                        // Rolls back first, so neither the retry nor the returned error leaves a
                        // partial insert behind.
                        ReverterComSeguranca(transacao);
                        // Outra preparacao com a mesma chave ganhou a corrida: a segunda volta a reencontra.
                        if (tentativa == 0
                          && string.Equals(erro.SqlState, "23505", StringComparison.Ordinal)
                          && string.Equals(erro.ConstraintName, "uq_aaia_chave_idempotencia", StringComparison.Ordinal))
                        {
                            ErroHelper.Registrar(erro, "Retomada da preparacao idempotente concorrente");
                            continue;
                        }
                        ErroHelper.Registrar(erro, "Erro PostgreSQL ao preparar o anexo da observacao");
                        return AprovacaoAnexoPreparado.Erro(LanguageManager.T(""));
                    }
                    catch (Exception erro)
                    {
                        ReverterComSeguranca(transacao);
                        ErroHelper.Registrar(erro, "Erro ao preparar o anexo da observacao");
                        return AprovacaoAnexoPreparado.Erro(LanguageManager.T(""));
                    }
                    finally
                    {
                        // Runs on every exit, including the continue to pass 1, so each pass works
                        // with a fresh connection and transaction.
                        DescartarTransacao(transacao);
                        FecharConexao();
                    }
                }
            }
            return AprovacaoAnexoPreparado.Erro(LanguageManager.T(""));
        }

        // Nota vazia ou so com espacos vira null.
        private static string NormalizarNotaAnexo(string nota)
        {
            // Example: null, "" and "   " all give null, while "  ok " gives "ok". The same result
            // decides both what is stored and the note comparison on a resend.
            string texto = (nota ?? string.Empty).Trim();
            return texto.Length != 0
              ? texto
              : null;
        }

        private void SondarPreparacaoPorChave(NpgsqlConnection conexao, NpgsqlTransaction transacao, Guid chave)
        {
            const string sql = @" SELECT id_arquivo_aprovacao_interacao_anexo
   FROM public.arquivo_aprovacao_interacao_anexo
  WHERE aaia_chave_idempotencia = @chave";

            ExecutarEscalar(conexao, transacao, sql, new NpgsqlParameter("@chave", chave));
        }

        // Devolve o erro quando a responsabilidade nao permite anexar; null quando pode seguir.
        private static AprovacaoAnexoPreparado ValidarContextoDaPreparacao(ContextoDecisao contexto, int idUsuario, int idEmpresa)
        {
            // Checks in order: a context exists, it belongs to this user and company, and the
            // responsibility, cycle and process are Disponivel, Ativo and EmRevisao. Any other
            // combination refuses the attachment.
            if (contexto == null)
            {
                return AprovacaoAnexoPreparado.Erro(LanguageManager.T(""));
            }
            if (contexto.IdUsuarioResponsavel != idUsuario || contexto.IdEmpresa != idEmpresa)
            {
                return AprovacaoAnexoPreparado.Erro(LanguageManager.T(""));
            }
            if (contexto.EstadoResponsabilidade != EstadoResponsabilidadeAprovacao.Disponivel
              || contexto.EstadoCiclo != EstadoCicloAprovacao.Ativo
              || contexto.EstadoProcesso != EstadoProcessoAprovacao.EmRevisao)
            {
                return AprovacaoAnexoPreparado.Erro(LanguageManager.T(""));
            }
            return null;
        }

        // Le o limite de armazenamento FTP da empresa no banco de controle. Qualquer falha ou limite
        // ausente/zerado devolve false, e o anexo nao e aceito.
        private bool TentarLerLimiteArmazenamentoGb(int idEmpresa, out double limiteGb)
        {
            // limiteGb starts at 0, so every false return leaves it at zero.
            limiteGb = 0d;
            var controle = new ConexionNpgsqlPostgreControle();
            try
            {
                // SUM adds the limits of all the company's control rows and gives NULL when there
                // are none. Example: rows of 5 and 10 give 15, while no rows or a sum of 0 or less
                // give false.
                const string sql = @" SELECT SUM(sca_armazenamento_gb_ftp) FROM public.sia_controle_acesso
  WHERE sca_id_empresa = @idEmpresa";

                using (var comando = new NpgsqlCommand(sql, controle.getConexionPostgreControle()))
                {
                    comando.Parameters.Add(new NpgsqlParameter("@idEmpresa", idEmpresa));

                    object valor = comando.ExecuteScalar();
                    if (valor == null || valor == DBNull.Value)
                    {
                        return false;
                    }
                    limiteGb = Convert.ToDouble(valor);
                    return limiteGb > 0d;
                }
            }
            catch (Exception erro)
            {
                ErroHelper.Registrar(erro, "Erro ao ler o limite de armazenamento (fail-closed)");
                return false;
            }
            finally
            {
                // The control connection is closed in finally on every path, including the early
                // returns and the catch.
                controle.closeConexionPostgreControle();
            }
        }

        // Procura uma preparacao ja feita com a mesma chave de idempotencia. Devolve null quando nao
        // existe, erro quando a chave pertence a outro arquivo ou ja foi vinculada/cancelada, e a
        // preparacao existente (com a nota atualizada) nos demais casos.
        private AprovacaoAnexoPreparado ReencontrarPreparacaoPorChave(NpgsqlConnection conexao, NpgsqlTransaction transacao, AprovacaoAnexoMedido anexo, int idResponsabilidade, int idUsuario)
        {
            // FOR UPDATE locks the found row until the caller's transaction ends, so other
            // transactions that lock it wait while the note is compared and updated.
            const string sql = @" SELECT id_arquivo_aprovacao_interacao_anexo, aaia_fk_id_responsabilidade, aaia_fk_id_usuario,
        aaia_nome_original, aaia_extensao, aaia_hash_sha256, aaia_tamanho_bytes,
        aaia_nome_remoto, aaia_estado, aaia_nota
   FROM public.arquivo_aprovacao_interacao_anexo
  WHERE aaia_chave_idempotencia = @chave
    FOR UPDATE";

            int idAnexo;
            string nomeRemoto;
            string notaGravada;

            using (var comando = new NpgsqlCommand(sql, conexao))
            {
                comando.Transaction = transacao;
                comando.Parameters.Add(new NpgsqlParameter("@chave", anexo.ChaveIdempotencia));

                using (NpgsqlDataReader leitor = comando.ExecuteReader())
                {
                    if (!leitor.Read())
                    {
                        return null;
                    }

                    idAnexo = leitor.GetInt32(leitor.GetOrdinal("id_arquivo_aprovacao_interacao_anexo"));
                    int idResponsabilidadeGravada = leitor.GetInt32(leitor.GetOrdinal("aaia_fk_id_responsabilidade"));
                    int idUsuarioGravado = leitor.GetInt32(leitor.GetOrdinal("aaia_fk_id_usuario"));
                    string nomeOriginal = TextoOuVazio(leitor, leitor.GetOrdinal("aaia_nome_original"));
                    string extensao = TextoOuVazio(leitor, leitor.GetOrdinal("aaia_extensao"));
                    string hash = TextoOuVazio(leitor, leitor.GetOrdinal("aaia_hash_sha256"));
                    long tamanho = leitor.GetInt64(leitor.GetOrdinal("aaia_tamanho_bytes"));
                    nomeRemoto = TextoOuVazio(leitor, leitor.GetOrdinal("aaia_nome_remoto"));
                    string estado = TextoOuVazio(leitor, leitor.GetOrdinal("aaia_estado"));
                    notaGravada = TextoOuVazio(leitor, leitor.GetOrdinal("aaia_nota"));

                    // A key counts as the same attachment only when responsibility, user, trimmed
                    // name, normalized extension, normalized hash and size all match. The note is
                    // not part of this check; a changed note is updated below.
                    bool mesmoAnexo = idResponsabilidadeGravada == idResponsabilidade
                      && idUsuarioGravado == idUsuario
                      && string.Equals(nomeOriginal, (anexo.NomeOriginal ?? string.Empty).Trim(), StringComparison.Ordinal)
                      && string.Equals(extensao, AprovacaoAnexoLimites.ExtensaoNormalizada(anexo.NomeOriginal), StringComparison.Ordinal)
                      && string.Equals(hash, AprovacaoTextos.NormalizarHash(anexo.HashSha256), StringComparison.Ordinal)
                      && tamanho == anexo.TamanhoBytes;

                    if (!mesmoAnexo)
                    {
                        return AprovacaoAnexoPreparado.Erro(LanguageManager.T("mb_cf12194816"));
                    }
                    // A key whose row is already VINCULADO or CANCELADO cannot be reused. Rows in
                    // AGUARDANDO_ARMAZENAMENTO or ARMAZENADO are returned so the caller can
                    // continue from where it stopped.
                    if (string.Equals(estado, "VINCULADO", StringComparison.Ordinal)
                      || string.Equals(estado, "CANCELADO", StringComparison.Ordinal))
                    {
                        return AprovacaoAnexoPreparado.Erro(LanguageManager.T(""));
                    }
                }
            }

            // Both sides reduce to trimmed text in which NULL and blank are equal. Example: stored
            // NULL and a new "  " both give "", so no UPDATE runs; stored "a" and new "b" update
            // the row to "b".
            string notaNova = NormalizarNotaAnexo(anexo.Nota) ?? string.Empty;
            if (!string.Equals(notaGravada.Trim(), notaNova, StringComparison.Ordinal))
            {
                const string sqlNota = @" UPDATE public.arquivo_aprovacao_interacao_anexo
    SET aaia_nota = @nota
  WHERE id_arquivo_aprovacao_interacao_anexo = @id";

                // A blank note is written back as NULL, matching what the insert stores.
                ExecutarComando(conexao, transacao, sqlNota,
                  new NpgsqlParameter("@nota", (object)NormalizarNotaAnexo(anexo.Nota) ?? DBNull.Value),
                  new NpgsqlParameter("@id", idAnexo));
            }

            // Returns the stored remote name and the request's key, which equals the stored key
            // because the row was found by it.
            return AprovacaoAnexoPreparado.Ok(idAnexo, nomeRemoto, anexo.ChaveIdempotencia);
        }

        // Marca o anexo como ARMAZENADO depois do envio, conferindo dono, hash e tamanho. Repetir a
        // confirmacao de um anexo ja armazenado e aceito.
        public AprovacaoResultado ConfirmarArmazenamentoAnexo(int idAnexo, int idUsuario, string hashEnviado, long tamanhoEnviado)
        {
            lock (mTravaOperacao)
            {
                NpgsqlConnection conexao = null;
                NpgsqlTransaction transacao = null;
                try
                {
                    conexao = mConexion.getConexionPostgreSQL();
                    transacao = conexao.BeginTransaction();

                    // FOR UPDATE holds the row, so a concurrent cancellation that locks it cannot
                    // change the state between these checks and the UPDATE.
                    const string sql = @" SELECT aaia_fk_id_usuario, aaia_estado, aaia_hash_sha256, aaia_tamanho_bytes
   FROM public.arquivo_aprovacao_interacao_anexo
  WHERE id_arquivo_aprovacao_interacao_anexo = @id
    FOR UPDATE";

                    int idUsuarioGravado;
                    string estado;
                    string hashGravado;
                    long tamanhoGravado;

                    using (var comando = new NpgsqlCommand(sql, conexao))
                    {
                        comando.Transaction = transacao;
                        comando.Parameters.Add(new NpgsqlParameter("@id", idAnexo));

                        using (NpgsqlDataReader leitor = comando.ExecuteReader())
                        {
                            if (!leitor.Read())
                            {
                                transacao.Rollback();
                                return AprovacaoResultado.Erro(LanguageManager.T(""));
                            }
                            idUsuarioGravado = leitor.GetInt32(leitor.GetOrdinal("aaia_fk_id_usuario"));
                            estado = TextoOuVazio(leitor, leitor.GetOrdinal("aaia_estado"));
                            hashGravado = TextoOuVazio(leitor, leitor.GetOrdinal("aaia_hash_sha256"));
                            tamanhoGravado = leitor.GetInt64(leitor.GetOrdinal("aaia_tamanho_bytes"));
                        }
                    }

                    // Check order matters: owner first, then hash and size, then state. Even an
                    // already stored attachment fails confirmation when the sent hash or size
                    // differ from the recorded ones.
                    if (idUsuarioGravado != idUsuario)
                    {
                        transacao.Rollback();
                        return AprovacaoResultado.Erro(LanguageManager.T(""));
                    }
                    if (!string.Equals(AprovacaoTextos.NormalizarHash(hashEnviado), hashGravado, StringComparison.Ordinal)
                      || tamanhoEnviado != tamanhoGravado)
                    {
                        transacao.Rollback();
                        return AprovacaoResultado.Erro(LanguageManager.T(""));
                    }
                    // A repeated confirmation commits without writing, so the first
                    // aaia_data_armazenamento is kept.
                    if (string.Equals(estado, "ARMAZENADO", StringComparison.Ordinal))
                    {
                        transacao.Commit();
                        return AprovacaoResultado.Ok(LanguageManager.T(""));
                    }
                    if (!string.Equals(estado, "AGUARDANDO_ARMAZENAMENTO", StringComparison.Ordinal))
                    {
                        transacao.Rollback();
                        return AprovacaoResultado.Erro(LanguageManager.T(""));
                    }

                    // The state guard in WHERE, together with ExigirExatamenteUmaLinha, turns an
                    // unexpected state into a rollback instead of an update that silently changes
                    // nothing.
                    const string sqlArmazenar = @" UPDATE public.arquivo_aprovacao_interacao_anexo
    SET aaia_estado = 'ARMAZENADO', aaia_data_armazenamento = CURRENT_TIMESTAMP
  WHERE id_arquivo_aprovacao_interacao_anexo = @id
    AND aaia_estado = 'AGUARDANDO_ARMAZENAMENTO'";

                    ExigirExatamenteUmaLinha(ExecutarComando(conexao, transacao, sqlArmazenar,
                      new NpgsqlParameter("@id", idAnexo)), "confirmacao do armazenamento do anexo");

                    transacao.Commit();
                    return AprovacaoResultado.Ok(LanguageManager.T(""));
                }
                catch (Exception erro)
                {
                    ReverterComSeguranca(transacao);
                    ErroHelper.Registrar(erro, "Erro ao confirmar o armazenamento do anexo");
                    return AprovacaoResultado.Erro(LanguageManager.T(""));
                }
                finally
                {
                    DescartarTransacao(transacao);
                    FecharConexao();
                }
            }
        }

        // Cancela um anexo ainda nao vinculado, registrando quem cancelou e o motivo.
        public AprovacaoResultado CancelarAnexoPreparado(int idAnexo, int idUsuario, string motivo)
        {
            // Only a null or empty motivo gets the default text. A motivo of spaces only is
            // trimmed to an empty string and stored as that.
            string motivoFinal = string.IsNullOrEmpty(motivo) ? "Adjunto descartado por el preparador." : motivo.Trim();

            lock (mTravaOperacao)
            {
                NpgsqlConnection conexao = null;
                NpgsqlTransaction transacao = null;
                try
                {
                    conexao = mConexion.getConexionPostgreSQL();
                    transacao = conexao.BeginTransaction();

                    const string sql = @" SELECT aaia_fk_id_usuario, aaia_estado
   FROM public.arquivo_aprovacao_interacao_anexo
  WHERE id_arquivo_aprovacao_interacao_anexo = @id
    FOR UPDATE";

                    int idUsuarioGravado;
                    string estado;

                    using (var comando = new NpgsqlCommand(sql, conexao))
                    {
                        comando.Transaction = transacao;
                        comando.Parameters.Add(new NpgsqlParameter("@id", idAnexo));

                        using (NpgsqlDataReader leitor = comando.ExecuteReader())
                        {
                            if (!leitor.Read())
                            {
                                transacao.Rollback();
                                return AprovacaoResultado.Erro(LanguageManager.T(""));
                            }
                            idUsuarioGravado = leitor.GetInt32(leitor.GetOrdinal("aaia_fk_id_usuario"));
                            estado = TextoOuVazio(leitor, leitor.GetOrdinal("aaia_estado"));
                        }
                    }

                    if (idUsuarioGravado != idUsuario)
                    {
                        transacao.Rollback();
                        return AprovacaoResultado.Erro(LanguageManager.T(""));
                    }
                    // Only rows not yet linked can be cancelled, and that includes rows already
                    // stored. VINCULADO, CANCELADO or any other state is refused.
                    if (!string.Equals(estado, "AGUARDANDO_ARMAZENAMENTO", StringComparison.Ordinal)
                      && !string.Equals(estado, "ARMAZENADO", StringComparison.Ordinal))
                    {
                        transacao.Rollback();
                        return AprovacaoResultado.Erro(LanguageManager.T("mb_ce47019d6b"));
                    }

                    // The IN guard repeats the state check, so the update hits exactly one row
                    // only while the state is still cancellable.
                    const string sqlCancelar = @" UPDATE public.arquivo_aprovacao_interacao_anexo
    SET aaia_estado = 'CANCELADO', aaia_data_cancelamento = CURRENT_TIMESTAMP,
        aaia_fk_id_executor_cancelamento = @idUsuario, aaia_motivo_cancelamento = @motivo
  WHERE id_arquivo_aprovacao_interacao_anexo = @id
    AND aaia_estado IN ('AGUARDANDO_ARMAZENAMENTO','ARMAZENADO')";

                    ExigirExatamenteUmaLinha(ExecutarComando(conexao, transacao, sqlCancelar,
                      new NpgsqlParameter("@idUsuario", idUsuario),
                      new NpgsqlParameter("@motivo", motivoFinal),
                      new NpgsqlParameter("@id", idAnexo)), "cancelamento do anexo preparado");

                    transacao.Commit();
                    return AprovacaoResultado.Ok(LanguageManager.T(""));
                }
                catch (Exception erro)
                {
                    ReverterComSeguranca(transacao);
                    ErroHelper.Registrar(erro, "Erro ao cancelar o anexo preparado");
                    return AprovacaoResultado.Erro(LanguageManager.T("mb_713faf426a"));
                }
                finally
                {
                    DescartarTransacao(transacao);
                    FecharConexao();
                }
            }
        }

        public AprovacaoAnexoEstado ConsultarEstadoAnexo(int idAnexo, int idUsuario)
        {
            AprovacaoAnexoEstado estado;
            // Delegates to the batch lookup with a one-element list. When the id is missing from
            // the result, the method returns a record marked as failed, not found and not
            // authorized instead of null.
            if (ConsultarEstadoAnexos(new List<int> { idAnexo }, idUsuario).TryGetValue(idAnexo, out estado))
            {
                return estado;
            }
            return new AprovacaoAnexoEstado
            {
                IdAnexo = idAnexo,
                SucessoConsulta = false,
                Encontrado = false,
                Autorizado = false
            };
        }
    }
}
