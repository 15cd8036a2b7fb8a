/*
 * Reads and changes the state of approval-workflow attachments stored in PostgreSQL. Each
 * attachment row moves through the states AGUARDANDO_ARMAZENAMENTO, ARMAZENADO, VINCULADO and
 * CANCELADO, and every query reaches the owning company through the cycle and process joins. The
 * public methods take the shared mTravaOperacao lock, obtain a connection from mConexion and call
 * FecharConexao in finally, so calls on one instance run one at a time. The private helpers
 * instead run on a connection and transaction their caller already holds. Cancelled attachments
 * whose remote file is not yet removed are listed by ListarAnexosParaCompensar or
 * CompensarAnexosAbandonados, and each one is then closed off by MarcarRemocaoRemotoConcluida.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Npgsql;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using LANLENOR.BD;
using LANLENOR.Class;

namespace LANLENOR
{
    internal partial class AprovacaoServicoNpgsql : IAprovacaoServicoFluxo, IAprovacaoServico
    {
        /// <summary>
        /// Consulta o estado de vários anexos em uma única ida ao banco, evitando uma
        /// consulta por arquivo aberto. A consulta fica restrita ao responsável pelo
        /// arquivo e aos administradores da empresa do anexo.
        /// </summary>
        /// <param name="ids">Lista dos identificadores retornados pelo prepare.</param>
        /// <param name="idUsuario">Usuário cuja autorização deve ser respeitada.</param>
        public IDictionary<int, AprovacaoAnexoEstado> ConsultarEstadoAnexos(IList<int> ids,
                                                                           int idUsuario) {
            // Every valid id is pre-filled as "not found, query succeeded", so ids the query
            // returns no row for, or rows the user may not see, still get an answer. For example,
            // ids [5, 0, 5, 9] yield entries for 5 and 9 only, and only those two go into the IN
            // list.
            Dictionary<int, AprovacaoAnexoEstado> estados =
                new Dictionary<int, AprovacaoAnexoEstado>();
            List<int> idsConsultaveis = new List<int>();
            if (ids != null) {
                foreach (int id in ids) {
                    // Zero and negative ids are dropped, and the ContainsKey check skips repeats,
                    // so each id is queried once and never given two placeholders.
                    if (id <= 0 || estados.ContainsKey(id)) {
                        continue;
                    }
                    estados.Add(id, CriarEstadoNaoEncontrado(id, true));
                    idsConsultaveis.Add(id);
                }
            }
            // Returning here avoids building an IN clause with no placeholders when the input is
            // null, empty or holds only invalid ids.
            if (idsConsultaveis.Count == 0) {
                return estados;
            }

            // The lock covers the query, the admin checks and the FecharConexao call, so no other
            // call on this instance uses the connection meanwhile.
            lock (mTravaOperacao) {
                NpgsqlConnection conexao = null;
                try {
                    conexao = mConexion.getConexionPostgreSQL();
                    // Ids are bound as numbered parameters by PlaceholdersDeInteiros and
                    // AdicionarInteiros rather than concatenated, and the same prefix must be used
                    // in both calls so the names match.
                    string sql = @" SELECT x.id_arquivo_aprovacao_interacao_anexo, x.aaia_fk_id_usuario, x.aaia_estado,
        x.aaia_fk_id_executor_cancelamento, x.aaia_nome_remoto,
        x.aaia_data_armazenamento, x.aaia_data_remocao_remoto, p.aap_fk_id_company
   FROM public.arquivo_aprovacao_interacao_anexo x
   JOIN public.arquivo_aprovacao_ciclo c ON c.id_arquivo_aprovacao_ciclo = x.aaia_fk_id_ciclo
   JOIN public.arquivo_aprovacao_processo p ON p.id_arquivo_aprovacao_processo = c.aac_fk_id_processo
  WHERE x.id_arquivo_aprovacao_interacao_anexo IN " + PlaceholdersDeInteiros("@estadoId",
                        idsConsultaveis.Count);
                    // Rows are buffered into memory first because EhAdministradorDaEmpresa runs
                    // its own command on the same connection, which cannot happen while this
                    // reader is still open.
                    List<DadosBrutosEstadoAnexo> brutos = new List<DadosBrutosEstadoAnexo>();
                    using (NpgsqlCommand cmd = new NpgsqlCommand(sql, conexao)) {
                        AdicionarInteiros(cmd, "@estadoId", idsConsultaveis);
                        using (NpgsqlDataReader reader =
                                  cmd.ExecuteReader(System.Data.CommandBehavior.Default)) {
                            while (reader.Read()) {
                                // The cancellation executor column may be NULL, and NULL is mapped
                                // to 0. The storage and remote-removal dates go through
                                // DataOuNulo, so they can stay null.
                                int ordExecutor =
                                    reader.GetOrdinal("aaia_fk_id_executor_cancelamento");
                                brutos.Add(new DadosBrutosEstadoAnexo {
                                    IdAnexo = reader.GetInt32(
                                        reader.GetOrdinal(
                                            "id_arquivo_aprovacao_interacao_anexo")),
                                    IdUsuario = reader.GetInt32(
                                        reader.GetOrdinal("aaia_fk_id_usuario")),
                                    Estado = TextoOuVazio(reader, reader.GetOrdinal(
                                        "aaia_estado")),
                                    IdExecutorCancelamento = reader.IsDBNull(ordExecutor)
                                        ? 0
                                        : reader.GetInt32(ordExecutor),
                                    NomeRemoto = TextoOuVazio(reader, reader.GetOrdinal(
                                        "aaia_nome_remoto")),
                                    DataArmazenamento = DataOuNulo(reader,
                                        reader.GetOrdinal("aaia_data_armazenamento")),
                                    DataRemocaoRemoto = DataOuNulo(reader,
                                        reader.GetOrdinal("aaia_data_remocao_remoto")),
                                    IdEmpresa = reader.GetInt32(reader.GetOrdinal(
                                        "aap_fk_id_company"))});
                            }
                        }
                    }

                    // Admin status is cached per company, so ten attachments from one company cost
                    // one admin query instead of ten.
                    Dictionary<int, bool> adminsPorEmpresa = new Dictionary<int, bool>();
                    foreach (DadosBrutosEstadoAnexo bruto in brutos) {
                        bool eAdmin;
                        if (!adminsPorEmpresa.TryGetValue(bruto.IdEmpresa, out eAdmin)) {
                            eAdmin = EhAdministradorDaEmpresa(conexao, idUsuario,
                                bruto.IdEmpresa);
                            adminsPorEmpresa.Add(bruto.IdEmpresa, eAdmin);
                        }
                        // A row is visible only to its owner or to an administrator of its
                        // company. Otherwise the pre-filled "not found" entry is left in place, so
                        // the caller cannot tell an unauthorized attachment from a missing one.
                        if (bruto.IdUsuario != idUsuario && !eAdmin) {
                            continue;
                        }
                        estados[bruto.IdAnexo] = new AprovacaoAnexoEstado {
                            IdAnexo = bruto.IdAnexo,
                            SucessoConsulta = true,
                            Encontrado = true,
                            Autorizado = true,
                            Estado = bruto.Estado,
                            IdExecutorCancelamento = bruto.IdExecutorCancelamento,
                            NomeRemoto = bruto.NomeRemoto,
                            DataArmazenamento = bruto.DataArmazenamento,
                            DataRemocaoRemoto = bruto.DataRemocaoRemoto};
                    }
                } catch (Exception ex) {
                    LANLENOR.Class.ErroHelper.Registrar(ex, "Erro ao consultar o estado dos anexos");
                    // On any failure, every queried id is reset to SucessoConsulta = false,
                    // including ids already filled from rows read before the error. The caller can
                    // then tell a failed query from a genuine "not found".
                    foreach (int idPendente in idsConsultaveis) {
                        estados[idPendente] = CriarEstadoNaoEncontrado(idPendente, false);
                    }
                } finally {
                    FecharConexao();
                }
            }
            return estados;
        }

        /// <summary>
        /// The consultaConcluida flag separates "the query ran and nothing visible matched" (true)
        /// from "the query failed" (false). Encontrado and Autorizado are false in both cases.
        /// </summary>
        private static AprovacaoAnexoEstado CriarEstadoNaoEncontrado(int idAnexo,
                                                                     bool consultaConcluida) {
            return new AprovacaoAnexoEstado {
                IdAnexo = idAnexo,
                SucessoConsulta = consultaConcluida,
                Encontrado = false,
                Autorizado = false,
                Estado = string.Empty,
                NomeRemoto = string.Empty};
        }

        /// <summary>
        /// Autoriza o download do anexo.
        /// </summary>
        /// <param name="idAnexo">Identificador do anexo no banco.</param>
        /// <param name="idUsuario">Usuário que solicitou a abertura do arquivo.</param>
        /// <param name="idEmpresa">Empresa vigente usada na verificação de existência.</param>
        /// <returns>Autorização e dados necessários para baixar e verificar o anexo.</returns>
        public AprovacaoDownloadInfo ObterDownloadAnexo(int idAnexo, int idUsuario,
                                                       int idEmpresa) {
            // The checks below run in a fixed order: existence, company match, VINCULADO state,
            // then authorization. The more expensive admin query therefore runs only when every
            // cheaper condition has passed.
            lock (mTravaOperacao) {
                NpgsqlConnection conexao = null;
                try {
                    conexao = mConexion.getConexionPostgreSQL();
                    bool encontrado = false;
                    string estado = string.Empty;
                    string nomeRemoto = string.Empty;
                    string nomeOriginal = string.Empty;
                    string hash = string.Empty;
                    int idCiclo = 0;
                    int idEmpresaDoAnexo = 0;
                    bool eSolicitante = false;
                    bool participa = false;

                    // The participacoes subquery counts the user's responsibilities in the groups
                    // of the attachment's cycle. Any count above zero lets that user download even
                    // if they are not the requester.
                    string sql = @" SELECT x.aaia_estado, x.aaia_nome_remoto, x.aaia_hash_sha256, x.aaia_nome_original,
        x.aaia_fk_id_ciclo, p.aap_fk_id_solicitante, p.aap_fk_id_company,
        (SELECT COUNT(*)
           FROM public.arquivo_aprovacao_grupo g
           JOIN public.arquivo_aprovacao_responsabilidade r
             ON r.aar_fk_id_grupo = g.id_arquivo_aprovacao_grupo
          WHERE g.aag_fk_id_ciclo = x.aaia_fk_id_ciclo
            AND r.aar_fk_id_usuario = @idUsuario) AS participacoes
   FROM public.arquivo_aprovacao_interacao_anexo x
   JOIN public.arquivo_aprovacao_ciclo c
     ON c.id_arquivo_aprovacao_ciclo = x.aaia_fk_id_ciclo
   JOIN public.arquivo_aprovacao_processo p
     ON p.id_arquivo_aprovacao_processo = c.aac_fk_id_processo
  WHERE x.id_arquivo_aprovacao_interacao_anexo = @idAnexo";
                    using (NpgsqlCommand cmd = new NpgsqlCommand(sql, conexao)) {
                        cmd.Parameters.Add(new NpgsqlParameter("@idAnexo", idAnexo));
                        cmd.Parameters.Add(new NpgsqlParameter("@idUsuario", idUsuario));
                        using (NpgsqlDataReader reader =
                                  cmd.ExecuteReader(System.Data.CommandBehavior.Default)) {
                            if (reader.Read()) {
                                encontrado = true;
                                estado = TextoOuVazio(reader, reader.GetOrdinal("aaia_estado"));
                                nomeRemoto = TextoOuVazio(reader, reader.GetOrdinal(
                                    "aaia_nome_remoto"));
                                nomeOriginal = TextoOuVazio(reader, reader.GetOrdinal(
                                    "aaia_nome_original"));
                                hash = TextoOuVazio(reader, reader.GetOrdinal(
                                    "aaia_hash_sha256"));
                                idCiclo = reader.GetInt32(reader.GetOrdinal("aaia_fk_id_ciclo"));
                                idEmpresaDoAnexo = reader.GetInt32(
                                    reader.GetOrdinal("aap_fk_id_company"));
                                eSolicitante = reader.GetInt32(
                                    reader.GetOrdinal("aap_fk_id_solicitante")) == idUsuario;
                                // COUNT(*) returns bigint in PostgreSQL, so the value goes through
                                // Convert.ToInt32 rather than GetInt32.
                                participa = Convert.ToInt32(
                                    reader.GetValue(reader.GetOrdinal(
                                        "participacoes"))) > 0;
                            }
                        }
                    }
                    if (!encontrado) {
                        return AprovacaoDownloadInfo.Negado(LanguageManager.T(
                            "mb_dc6d7d48b7"));
                    }
                    // A company mismatch returns the same message key as the authorization failure
                    // below, so an attachment from another company looks no different from a
                    // forbidden one.
                    if (idEmpresaDoAnexo != idEmpresa) {
                        return AprovacaoDownloadInfo.Negado(LanguageManager.T(
                            "mb_8c69cfd764"));
                    }
                    // Only attachments already linked to a comment can be downloaded. Those still
                    // being prepared, stored but not linked, or cancelled are refused.
                    if (!string.Equals(estado, "VINCULADO", StringComparison.Ordinal)) {
                        return AprovacaoDownloadInfo.Negado(LanguageManager.T(
                            "mb_ac7dcd59ed"));
                    }
                    // The short-circuit means EhAdministradorDaEmpresa is called only for users
                    // who are neither the requester nor participants in the cycle.
                    if (!eSolicitante && !participa &&
                        !EhAdministradorDaEmpresa(conexao, idUsuario, idEmpresa)) {
                        return AprovacaoDownloadInfo.Negado(LanguageManager.T(
                            "mb_8c69cfd764"));
                    }
                    // The stored hash is passed through AprovacaoTextos.NormalizarHash, so the
                    // caller compares the downloaded file against the normalized form. The
                    // original name is offered as the local file name.
                    return new AprovacaoDownloadInfo {
                        Autorizado = true,
                        IdCiclo = idCiclo,
                        NomeRemoto = nomeRemoto,
                        HashEsperado = AprovacaoTextos.NormalizarHash(hash),
                        NomeLocalSugerido = nomeOriginal,
                        Mensagem = string.Empty};
                } catch (Exception ex) {
                    LANLENOR.Class.ErroHelper.Registrar(ex, "Erro ao autorizar o download do anexo");
                    // Technical failures use FalhaTecnica rather than Negado, which keeps a
                    // database error apart from a refused authorization.
                    return AprovacaoDownloadInfo.FalhaTecnica(LanguageManager.T(
                        "mb_4c586db9dd"));
                } finally {
                    FecharConexao();
                }
            }
        }

        /// <summary>
        /// Lista anexos cancelados cuja remoção remota ainda não foi concluída para o
        /// usuário vigente e para a empresa atual.
        /// </summary>
        /// <param name="idUsuario">Usuário que pode trabalhar os próprios anexos cancelados.</param>
        /// <param name="idEmpresa">Empresa vigente.</param>
        public IList<AprovacaoAnexoObservacao> ListarAnexosParaCompensar(int idUsuario,
                                                                        int idEmpresa) {
            // The query returns only attachments whose cancellation this user executed and that
            // were actually stored, since the storage date is not null. Their remote removal must
            // also not be recorded yet. Rows come ordered by aaia_ordem, then id, for a stable
            // order.
            string sql = @" SELECT x.id_arquivo_aprovacao_interacao_anexo, x.aaia_fk_id_ciclo, x.aaia_ordem, x.aaia_nome_original,
        x.aaia_nome_remoto, x.aaia_tamanho_bytes, x.aaia_data_cancelamento
   FROM public.arquivo_aprovacao_interacao_anexo x
   JOIN public.arquivo_aprovacao_ciclo c ON c.id_arquivo_aprovacao_ciclo = x.aaia_fk_id_ciclo
   JOIN public.arquivo_aprovacao_processo p ON p.id_arquivo_aprovacao_processo = c.aac_fk_id_processo
  WHERE p.aap_fk_id_company = @idEmpresa
    AND x.aaia_estado = 'CANCELADO'
    AND x.aaia_data_remocao_remoto IS NULL
    AND x.aaia_data_armazenamento IS NOT NULL
    AND x.aaia_fk_id_executor_cancelamento = @idUsuario
  ORDER BY x.aaia_ordem, x.id_arquivo_aprovacao_interacao_anexo";
            // This method takes no lock itself; LerAnexosParaCompensar takes mTravaOperacao around
            // the query.
            return LerAnexosParaCompensar(sql,
                new NpgsqlParameter("@idEmpresa", idEmpresa),
                new NpgsqlParameter("@idUsuario", idUsuario));
        }

        /// <summary>
        /// Lista anexos cancelados há mais tempo que o limiar de abandono, cuja remoção
        /// remota ainda não foi concluída.
        /// </summary>
        /// <param name="idAdministrador">Administrador que autoriza as pendências manuais.</param>
        /// <param name="idEmpresa">Empresa vigente do administrador.</param>
        public IList<AprovacaoAnexoObservacao> CompensarAnexosAbandonados(int idAdministrador,
                                                                         int idEmpresa) {
            // The admin check runs in its own locked block, and the lock is released before
            // LerAnexosParaCompensar takes it again. Both a non-admin user and a failed check
            // return an empty list rather than an error.
            lock (mTravaOperacao) {
                NpgsqlConnection conexao = null;
                try {
                    conexao = mConexion.getConexionPostgreSQL();
                    if (!EhAdministradorDaEmpresa(conexao, idAdministrador, idEmpresa)) {
                        return new List<AprovacaoAnexoObservacao>();
                    }
                } catch (Exception ex) {
                    LANLENOR.Class.ErroHelper.Registrar(ex,
                        "Erro ao validar administrador para compensacao de anexos");
                    return new List<AprovacaoAnexoObservacao>();
                } finally {
                    FecharConexao();
                }
            }
            // Unlike the per-user listing, this query ignores who executed the cancellation and
            // does not require a storage date. It selects cancellations older than
            // LIMIAR_ABANDONO_PREPARACAO_MINUTOS, measured from the database clock through
            // @minutos * INTERVAL '1 minute'.
            string sql = @" SELECT x.id_arquivo_aprovacao_interacao_anexo, x.aaia_fk_id_ciclo, x.aaia_ordem, x.aaia_nome_original,
        x.aaia_nome_remoto, x.aaia_tamanho_bytes, x.aaia_data_cancelamento
   FROM public.arquivo_aprovacao_interacao_anexo x
   JOIN public.arquivo_aprovacao_ciclo c ON c.id_arquivo_aprovacao_ciclo = x.aaia_fk_id_ciclo
   JOIN public.arquivo_aprovacao_processo p ON p.id_arquivo_aprovacao_processo = c.aac_fk_id_processo
  WHERE p.aap_fk_id_company = @idEmpresa
    AND x.aaia_estado = 'CANCELADO'
    AND x.aaia_data_remocao_remoto IS NULL
    AND x.aaia_data_cancelamento < (CURRENT_TIMESTAMP - (@minutos * INTERVAL '1 minute'))
  ORDER BY x.aaia_ordem, x.id_arquivo_aprovacao_interacao_anexo";
            return LerAnexosParaCompensar(sql,
                new NpgsqlParameter("@idEmpresa", idEmpresa),
                new NpgsqlParameter("@minutos", LIMIAR_ABANDONO_PREPARACAO_MINUTOS));
        }

        /// <summary>
        /// This helper is shared by both listing methods. Their SQL must select the seven columns
        /// read here under exactly these names, or GetOrdinal throws and the error path is taken.
        /// </summary>
        private IList<AprovacaoAnexoObservacao> LerAnexosParaCompensar(string sql,
                                                                      params NpgsqlParameter[] parametros) {
            List<AprovacaoAnexoObservacao> lista =
                new List<AprovacaoAnexoObservacao>();
            lock (mTravaOperacao) {
                NpgsqlConnection conexao = null;
                try {
                    conexao = mConexion.getConexionPostgreSQL();
                    using (NpgsqlCommand cmd = new NpgsqlCommand(sql, conexao)) {
                        if (parametros != null) {
                            cmd.Parameters.AddRange(parametros);
                        }
                        using (NpgsqlDataReader reader =
                                  cmd.ExecuteReader(System.Data.CommandBehavior.Default)) {
                            // The column ordinals are resolved once per result set instead of once
                            // per row.
                            int ordId = reader.GetOrdinal(
                                "id_arquivo_aprovacao_interacao_anexo");
                            int ordCiclo = reader.GetOrdinal("aaia_fk_id_ciclo");
                            int ordOrdem = reader.GetOrdinal("aaia_ordem");
                            int ordOriginal = reader.GetOrdinal("aaia_nome_original");
                            int ordRemoto = reader.GetOrdinal("aaia_nome_remoto");
                            int ordTamanho = reader.GetOrdinal("aaia_tamanho_bytes");
                            int ordData = reader.GetOrdinal("aaia_data_cancelamento");
                            while (reader.Read()) {
                                // Estado is fixed to Cancelado because both calling queries filter
                                // on aaia_estado = 'CANCELADO'. TamanhoBytes is read with
                                // GetInt64, so the size column must come back as a 64-bit value.
                                lista.Add(new AprovacaoAnexoObservacao {
                                    IdAnexo = reader.GetInt32(ordId),
                                    IdCiclo = reader.GetInt32(ordCiclo),
                                    Ordem = reader.GetInt32(ordOrdem),
                                    NomeOriginal = TextoOuVazio(reader, ordOriginal),
                                    NomeRemoto = TextoOuVazio(reader, ordRemoto),
                                    TamanhoBytes = reader.GetInt64(ordTamanho),
                                    DataHora = DataOuNulo(reader, ordData),
                                    Estado = EstadoAnexoObservacao.Cancelado});
                            }
                        }
                    }
                } catch (Exception ex) {
                    // The error is logged and not rethrown, so the caller receives whatever rows
                    // were added before the failure, possibly none.
                    LANLENOR.Class.ErroHelper.Registrar(ex,
                        "Erro ao listar anexos para compensacao");
                } finally {
                    FecharConexao();
                }
            }
            return lista;
        }

        /// <summary>
        /// Registra que a remoção do arquivo remoto foi concluída. O commit por anexo
        /// mantém o progresso caso a rede se interrompa na fila seguinte.
        /// </summary>
        /// <param name="idAnexo">Anexo cuja remoção remota terminou.</param>
        /// <param name="idUsuario">Usuário que operou a pendência.</param>
        public AprovacaoResultado MarcarRemocaoRemotoConcluida(int idAnexo, int idUsuario) {
            // Every outcome ends with exactly one Commit or Rollback, or else with
            // ReverterComSeguranca in the catch. DescartarTransacao and FecharConexao run in
            // finally on every path.
            lock (mTravaOperacao) {
                NpgsqlConnection conexao = null;
                NpgsqlTransaction transacao = null;
                try {
                    conexao = mConexion.getConexionPostgreSQL();
                    transacao = conexao.BeginTransaction();
                    string estado;
                    int idExecutor;
                    bool jaConcluida;
                    int idEmpresa;
                    // FOR UPDATE OF x locks only the attachment row until the transaction ends. A
                    // second call for the same id waits here and then sees the removal date
                    // written by the first.
                    using (NpgsqlCommand cmd = new NpgsqlCommand(@" SELECT x.aaia_estado, x.aaia_fk_id_executor_cancelamento, x.aaia_data_remocao_remoto,
        p.aap_fk_id_company
   FROM public.arquivo_aprovacao_interacao_anexo x
   JOIN public.arquivo_aprovacao_ciclo c ON c.id_arquivo_aprovacao_ciclo = x.aaia_fk_id_ciclo
   JOIN public.arquivo_aprovacao_processo p ON p.id_arquivo_aprovacao_processo = c.aac_fk_id_processo
  WHERE x.id_arquivo_aprovacao_interacao_anexo = @id
    FOR UPDATE OF x", conexao)) {
                        // Each command on this connection must be enlisted in the open transaction
                        // explicitly.
                        cmd.Transaction = transacao;
                        cmd.Parameters.Add(new NpgsqlParameter("@id", idAnexo));
                        using (NpgsqlDataReader reader =
                                  cmd.ExecuteReader(System.Data.CommandBehavior.Default)) {
                            // A missing attachment still returns Ok, with the same message as a
                            // successful mark, so repeated or stale requests finish without an
                            // error.
                            if (!reader.Read()) {
                                transacao.Rollback();
                                return AprovacaoResultado.Ok(LanguageManager.T(
                                    "mb_ac7dcd59ed"));
                            }
                            estado = TextoOuVazio(reader, reader.GetOrdinal("aaia_estado"));
                            int ordExecutor = reader.GetOrdinal(
                                "aaia_fk_id_executor_cancelamento");
                            // A NULL executor becomes 0, so in practice only a company
                            // administrator can mark such a row.
                            idExecutor = reader.IsDBNull(ordExecutor)
                                ? 0 : reader.GetInt32(ordExecutor);
                            jaConcluida = !reader.IsDBNull(reader.GetOrdinal(
                                "aaia_data_remocao_remoto"));
                            idEmpresa = reader.GetInt32(reader.GetOrdinal(
                                "aap_fk_id_company"));
                        }
                    }
                    // An attachment that is already marked, or that is not CANCELADO, is treated
                    // as nothing to do and reported as Ok. This makes the method safe to repeat on
                    // the same id.
                    if (jaConcluida ||
                        !string.Equals(estado, "CANCELADO", StringComparison.Ordinal)) {
                        transacao.Commit();
                        return AprovacaoResultado.Ok(LanguageManager.T(
                            "mb_ac7dcd59ed"));
                    }
                    // Besides the administrator, only the user who executed the cancellation may
                    // mark the removal. The admin check runs inside the same transaction.
                    if (idExecutor != idUsuario &&
                        !EhAdministradorDaEmpresa(conexao, transacao, idUsuario, idEmpresa)) {
                        transacao.Rollback();
                        return AprovacaoResultado.Erro(LanguageManager.T(
                            "mb_8c69cfd764"));
                    }
                    // The UPDATE repeats the CANCELADO and IS NULL conditions, so it changes a row
                    // only if the state read under the lock still holds.
                    string sqlUpdate = @" UPDATE public.arquivo_aprovacao_interacao_anexo
    SET aaia_data_remocao_remoto = CURRENT_TIMESTAMP
  WHERE id_arquivo_aprovacao_interacao_anexo = @id
    AND aaia_estado = 'CANCELADO' AND aaia_data_remocao_remoto IS NULL";
                    // The affected-row count is handed to ExigirExatamenteUmaLinha before the
                    // commit, so an unexpected row count takes the catch path and is rolled back.
                    ExigirExatamenteUmaLinha(ExecutarComando(conexao, transacao, sqlUpdate,
                        new NpgsqlParameter("@id", idAnexo)),
                        "conclusao da remocao remota do anexo");
                    transacao.Commit();
                    return AprovacaoResultado.Ok(LanguageManager.T(
                        "mb_ac7dcd59ed"));
                } catch (Exception ex) {
                    // The rollback comes before logging, so the row lock is released even if
                    // logging has trouble.
                    ReverterComSeguranca(transacao);
                    LANLENOR.Class.ErroHelper.Registrar(ex,
                        "Erro ao marcar a remocao remota do anexo");
                    return AprovacaoResultado.Erro(LanguageManager.T(
                        "mb_2ab510022e"));
                } finally {
                    DescartarTransacao(transacao);
                    FecharConexao();
                }
            }
        }

        /// <summary>
        /// Confirma se existem anexos do observador fora da lista enviada.
        /// </summary>
        /// <param name="conexao">Conexão aberta.</param>
        /// <param name="transacao">Transação atual.</param>
        /// <param name="idResponsabilidade">Vínculo do observador.</param>
        /// <param name="idsAnexos">Anexos que permanecerão utilizáveis.</param>
        private bool ExistemAnexosDoObservadorForaDaLista(NpgsqlConnection conexao,
                                                          NpgsqlTransaction transacao,
                                                          int idResponsabilidade,
                                                          IList<int> idsAnexos) {
            // The input is copied so a null list acts as empty and the caller's list is never
            // touched.
            List<int> lista = idsAnexos == null ? new List<int>() : new List<int>(idsAnexos);
            // The query counts attachments of this responsibility that are still being prepared or
            // stored and whose ids are not in the list. For example, with stored attachments 4 and
            // 7 and the list [4], attachment 7 is counted and the method returns true.
            using (NpgsqlCommand cmd = new NpgsqlCommand(@" SELECT COUNT(*) FROM public.arquivo_aprovacao_interacao_anexo
  WHERE aaia_fk_id_responsabilidade = @idResp
    AND aaia_estado IN ('AGUARDANDO_ARMAZENAMENTO','ARMAZENADO')
    AND id_arquivo_aprovacao_interacao_anexo NOT IN " +
                PlaceholdersDeInteiros("@lista", lista.Count), conexao)) {
                cmd.Transaction = transacao;
                cmd.Parameters.Add(new NpgsqlParameter("@idResp", idResponsabilidade));
                AdicionarInteiros(cmd, "@lista", lista);
                // ExecuteScalar returns the bigint COUNT, which Convert.ToInt32 turns into an int
                // before the comparison with zero.
                return Convert.ToInt32(cmd.ExecuteScalar()) > 0;
            }
        }

        /// <summary>
        /// Vincula os anexos ao comentário na transação do fluxo. Apenas os anexos
        /// armazenados desse usuário, na responsabilidade atual, podem ser vinculados.
        /// </summary>
        private void VincularAnexosDaObservacao(NpgsqlConnection conexao, NpgsqlTransaction transacao,
                                                int idInteracao, ContextoDecisao contexto,
                                                int idUsuario, IList<int> idsAnexos) {
            // A null list means nothing to link. An empty list also does nothing, apart from the
            // max-order query below.
            if (idsAnexos == null) {
                return;
            }
            // Duplicates are rejected before any UPDATE runs. A repeated id would otherwise match
            // zero rows on its second UPDATE, because the first one has already moved it to
            // VINCULADO.
            HashSet<int> vistos = new HashSet<int>();
            foreach (int idAnexo in idsAnexos) {
                if (!vistos.Add(idAnexo)) {
                    throw new InvalidOperationException(
                        "A lista de anexos contém identificadores duplicados.");
                }
            }
            // The highest order among the cycle's non-cancelled attachments is the starting point,
            // and CalcularOrdemBase also receives the number of attachments being linked. COALESCE
            // makes an empty cycle start from 0.
            int ordemBase = AprovacaoAnexosCalculos.CalcularOrdemBase(
                Convert.ToInt64(ExecutarEscalar(conexao, transacao,
                @" SELECT COALESCE(MAX(aaia_ordem), 0)
    FROM public.arquivo_aprovacao_interacao_anexo
   WHERE aaia_fk_id_ciclo = @idCiclo
     AND aaia_estado <> 'CANCELADO'",
                new NpgsqlParameter("@idCiclo", contexto.IdCiclo))),
                idsAnexos.Count);
            // Orders follow the caller's list order. If CalcularOrdemBase returns 3, three
            // attachments receive the orders 4, 5 and 6.
            int posicao = 0;
            foreach (int idAnexo in idsAnexos) {
                posicao++;
                // The WHERE clause accepts only an ARMAZENADO attachment of this user, in this
                // responsibility and cycle. Any other id matches zero rows.
                string sql = @" UPDATE public.arquivo_aprovacao_interacao_anexo
    SET aaia_estado = 'VINCULADO', aaia_fk_id_interacao = @idInteracao,
        aaia_data_vinculo = CURRENT_TIMESTAMP, aaia_ordem = @ordem
  WHERE id_arquivo_aprovacao_interacao_anexo = @idAnexo
    AND aaia_fk_id_responsabilidade = @idResp AND aaia_fk_id_ciclo = @idCiclo
    AND aaia_fk_id_usuario = @idUsuario AND aaia_estado = 'ARMAZENADO'";
                // Every attachment must update exactly one row. ExigirExatamenteUmaLinha receives
                // the count for each one, so a single invalid id affects the whole transaction
                // rather than being skipped silently.
                ExigirExatamenteUmaLinha(ExecutarComando(conexao, transacao, sql,
                    new NpgsqlParameter("@idInteracao", idInteracao),
                    new NpgsqlParameter("@idAnexo", idAnexo),
                    new NpgsqlParameter("@idResp", contexto.IdResponsabilidade),
                    new NpgsqlParameter("@idCiclo", contexto.IdCiclo),
                    new NpgsqlParameter("@idUsuario", idUsuario),
                    new NpgsqlParameter("@ordem", ordemBase + posicao)),
                    "vinculacao do anexo da observacao");
            }
        }

        /// <summary>
        /// Cancela os anexos em preparação ou armazenados no ciclo, preservando os já
        /// vinculados à decisão.
        /// </summary>
        /// <param name="conexao">Conexão aberta.</param>
        /// <param name="transacao">Transação atual.</param>
        /// <param name="idCiclo">Ciclo cuja preparação terminou.</param>
        /// <param name="idExecutor">Usuário que invoca o fluxo.</param>
        /// <param name="motivo">Motivo técnico gravado no anexo.</param>
        private void CancelarAnexosNaoVinculadosDoCiclo(NpgsqlConnection conexao,
                                                        NpgsqlTransaction transacao,
                                                        int idCiclo,
                                                        int idExecutor,
                                                        string motivo) {
            // Only rows still in AGUARDANDO_ARMAZENAMENTO or ARMAZENADO are cancelled. VINCULADO
            // rows and rows already CANCELADO keep their original cancellation date, executor and
            // reason.
            string sql = @" UPDATE public.arquivo_aprovacao_interacao_anexo
    SET aaia_estado = 'CANCELADO', aaia_data_cancelamento = CURRENT_TIMESTAMP,
        aaia_fk_id_executor_cancelamento = @idExecutor, aaia_motivo_cancelamento = @motivo
  WHERE aaia_fk_id_ciclo = @idCiclo
    AND aaia_estado IN ('AGUARDANDO_ARMAZENAMENTO','ARMAZENADO')";
            // The row count is not checked, because a cycle with nothing left to cancel is a valid
            // case.
            ExecutarComando(conexao, transacao, sql,
                new NpgsqlParameter("@idExecutor", idExecutor),
                new NpgsqlParameter("@motivo", motivo),
                new NpgsqlParameter("@idCiclo", idCiclo));
        }

        /// <summary>
        /// Cancela os anexos não vinculados de uma responsabilidade. A cláusula de estado
        /// evita substituir uma decisão já vinculada.
        /// </summary>
        /// <param name="conexao">Conexão aberta.</param>
        /// <param name="transacao">Transação atual.</param>
        /// <param name="idResponsabilidade">Responsabilidade cuja preparação terminou.</param>
        /// <param name="idExecutor">Usuário que invoca o fluxo.</param>
        /// <param name="motivo">Motivo técnico gravado no anexo.</param>
        private void CancelarAnexosNaoVinculadosDaResponsabilidade(NpgsqlConnection conexao,
                                                                   NpgsqlTransaction transacao,
                                                                   int idResponsabilidade,
                                                                   int idExecutor,
                                                                   string motivo) {
            // This is the same state filter as the cycle version, but narrowed to one
            // responsibility. Other responsibilities in the same cycle are left untouched.
            string sql = @" UPDATE public.arquivo_aprovacao_interacao_anexo
    SET aaia_estado = 'CANCELADO', aaia_data_cancelamento = CURRENT_TIMESTAMP,
        aaia_fk_id_executor_cancelamento = @idExecutor, aaia_motivo_cancelamento = @motivo
  WHERE aaia_fk_id_responsabilidade = @idResp
    AND aaia_estado IN ('AGUARDANDO_ARMAZENAMENTO','ARMAZENADO')";
            // Zero affected rows is accepted here too, so calling this again for the same
            // responsibility changes nothing.
            ExecutarComando(conexao, transacao, sql,
                new NpgsqlParameter("@idExecutor", idExecutor),
                new NpgsqlParameter("@motivo", motivo),
                new NpgsqlParameter("@idResp", idResponsabilidade));
        }

        /// <summary>
        /// Carrega os anexos vinculados a um comentário. Os anexos já armazenados do
        /// próprio usuário também são incluídos.
        /// </summary>
        private void CarregarAnexosDaObservacao(NpgsqlConnection conexao, AprovacaoDetalheFluxo detalhe,
                                               int idCiclo, int idUsuario,
                                               bool solicitante, bool administrador) {
            // The result holds the linked attachments of anyone in the cycle plus this user's own
            // stored but unlinked ones. Data_hora prefers the link date, then the storage date,
            // then the creation date. Autor falls back to the user id as text when no pessoa row
            // matches.
            string sql = @" SELECT x.id_arquivo_aprovacao_interacao_anexo, x.aaia_fk_id_ciclo, c.aac_revisao_snapshot AS revisao,
        c.aac_numero_ciclo AS numero_ciclo,
        x.aaia_ordem, x.aaia_nome_original, x.aaia_nota, x.aaia_tamanho_bytes, x.aaia_estado,
        COALESCE(x.aaia_data_vinculo, x.aaia_data_armazenamento, x.aaia_data_criacao) AS data_hora,
        COALESCE(pe.pessoa_nome, CAST(x.aaia_fk_id_usuario AS VARCHAR)) AS autor
   FROM public.arquivo_aprovacao_interacao_anexo x
   JOIN public.arquivo_aprovacao_ciclo c ON c.id_arquivo_aprovacao_ciclo = x.aaia_fk_id_ciclo
   LEFT JOIN public.pessoa pe ON pe.fk_pessoa_id_login_password = x.aaia_fk_id_usuario
  WHERE x.aaia_fk_id_ciclo = @idCiclo
    AND x.aaia_fk_id_company = @idEmpresaLogada
    AND ( x.aaia_estado = 'VINCULADO'
          OR (x.aaia_estado = 'ARMAZENADO' AND x.aaia_fk_id_usuario = @idUsuario) )
  ORDER BY x.aaia_ordem, x.id_arquivo_aprovacao_interacao_anexo";
            using (NpgsqlCommand cmd = new NpgsqlCommand(sql, conexao)) {
                cmd.Parameters.Add(new NpgsqlParameter("@idCiclo", idCiclo));
                cmd.Parameters.Add(new NpgsqlParameter("@idUsuario", idUsuario));
                // The company filter uses the global logged-in company rather than a parameter of
                // this method, so the caller's session decides which company's rows appear.
                cmd.Parameters.Add(new NpgsqlParameter("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado));
                using (NpgsqlDataReader reader = cmd.ExecuteReader(System.Data.CommandBehavior.Default)) {
                    // The column ordinals are resolved once, and the aliases revisao,
                    // numero_ciclo, data_hora and autor must match the SELECT above.
                    int ordId = reader.GetOrdinal("id_arquivo_aprovacao_interacao_anexo");
                    int ordCiclo = reader.GetOrdinal("aaia_fk_id_ciclo");
                    int ordRev = reader.GetOrdinal("revisao");
                    int ordNumero = reader.GetOrdinal("numero_ciclo");
                    int ordOrdem = reader.GetOrdinal("aaia_ordem");
                    int ordOriginal = reader.GetOrdinal("aaia_nome_original");
                    int ordNota = reader.GetOrdinal("aaia_nota");
                    int ordTamanho = reader.GetOrdinal("aaia_tamanho_bytes");
                    int ordEstado = reader.GetOrdinal("aaia_estado");
                    int ordData = reader.GetOrdinal("data_hora");
                    int ordAutor = reader.GetOrdinal("autor");
                    // Rows are appended to detalhe.Anexos without clearing it first. A NULL cycle
                    // number becomes 0, and the text state is mapped through ParaEstadoAnexo.
                    while (reader.Read()) {
                        detalhe.Anexos.Add(new AprovacaoAnexoObservacao {
                            IdAnexo = reader.GetInt32(ordId),
                            IdCiclo = reader.GetInt32(ordCiclo),
                            Revisao = TextoOuVazio(reader, ordRev),
                            NumeroCiclo = reader.IsDBNull(ordNumero) ? 0 : reader.GetInt32(ordNumero),
                            Ordem = reader.GetInt32(ordOrdem),
                            NomeOriginal = TextoOuVazio(reader, ordOriginal),
                            Nota = TextoOuVazio(reader, ordNota),
                            TamanhoBytes = reader.GetInt64(ordTamanho),
                            Estado = ParaEstadoAnexo(TextoOuVazio(reader, ordEstado)),
                            DataHora = DataOuNulo(reader, ordData),
                            Autor = TextoOuVazio(reader, ordAutor)
                        });
                    }
                }
            }
        }
    }
}
