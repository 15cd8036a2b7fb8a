/*
 * Implements the correction-chain reads of the Npgsql approval service. Before returning a file
 * chain or observation content, both public methods revalidate in the database that the caller's
 * process is still in correction, with an observed cycle and an obsolete, blocked file. Each
 * public method holds mTravaOperacao, uses the connection from mConexion and closes it in finally.
 * A denied request (Autorizado false) is kept distinct from a failed query (SucessoConsulta
 * false). Variable-length IN lists pair a placeholder builder with a parameter adder that share
 * the same prefix and count, and observation attachments are fetched in one query and kept only
 * when their links agree.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Newtonsoft.Json.Linq;
using Npgsql;
using LANLENOR.BD;
using LANLENOR.Class;

namespace LANLENOR
{
    internal partial class AprovacaoServicoNpgsql : IAprovacaoServicoFluxo, IAprovacaoServico
    {
        /// <summary>
        /// Answers whether cancelled attachments still await removal from remote storage.
        /// Non-administrators see only attachments they cancelled themselves. Administrators also
        /// see any company attachment cancelled longer ago than LIMIAR_ABANDONO_PREPARACAO_MINUTOS.
        /// The cheaper per-user count runs first and short-circuits to true, so the second query
        /// runs only for administrators when the first finds nothing.
        /// </summary>
        private bool ExistemAnexosParaCompensar(NpgsqlConnection conexao, int idUsuario, int idEmpresa, bool administrador)
        {
            // a) anexos cancelados pelo próprio usuário e ainda não removidos do armazenamento remoto;
            // b) OU (só para ADM) anexos cancelados há mais que o limiar de abandono.
            if (Convert.ToInt32(ExecutarEscalar(conexao, null,
                " SELECT COUNT(*) "
              + "   FROM public.arquivo_aprovacao_interacao_anexo x "
              + "   JOIN public.arquivo_aprovacao_ciclo c ON c.id_arquivo_aprovacao_ciclo = x.aaia_fk_id_ciclo "
              + "   JOIN public.arquivo_aprovacao_processo p ON p.id_arquivo_aprovacao_processo = c.aac_fk_id_processo "
              + "  WHERE p.aap_fk_id_company = @idEmpresa "
              + "    AND x.aaia_estado = 'CANCELADO' AND x.aaia_data_remocao_remoto IS NULL "
              + "    AND x.aaia_fk_id_executor_cancelamento = @idUsuario",
                new NpgsqlParameter("@idEmpresa", idEmpresa), new NpgsqlParameter("@idUsuario", idUsuario))) > 0)
                return true;

            // A non-administrator with no own pending cancellations stops here, so the age-based
            // branch never applies to them.
            if (!administrador) return false;

            // The cutoff is CURRENT_TIMESTAMP minus the threshold in minutes, multiplied as an
            // interval. With a threshold of 30, an attachment cancelled 31 minutes ago counts and
            // one cancelled 29 minutes ago does not. COUNT(*) is converted with Convert.ToInt32
            // and compared with zero.
            return Convert.ToInt32(ExecutarEscalar(conexao, null,
                " SELECT COUNT(*) "
              + "   FROM public.arquivo_aprovacao_interacao_anexo x "
              + "   JOIN public.arquivo_aprovacao_ciclo c ON c.id_arquivo_aprovacao_ciclo = x.aaia_fk_id_ciclo "
              + "   JOIN public.arquivo_aprovacao_processo p ON p.id_arquivo_aprovacao_processo = c.aac_fk_id_processo "
              + "  WHERE p.aap_fk_id_company = @idEmpresa "
              + "    AND x.aaia_estado = 'CANCELADO' AND x.aaia_data_remocao_remoto IS NULL "
              + "    AND x.aaia_data_cancelamento < (CURRENT_TIMESTAMP - (@minutos * INTERVAL '1 minute'))",
                new NpgsqlParameter("@idEmpresa", idEmpresa), new NpgsqlParameter("@minutos", LIMIAR_ABANDONO_PREPARACAO_MINUTOS))) > 0;
        }

        /// <summary>
        /// Maps a stored state text to the enum after trimming and upper-casing. Null becomes an
        /// empty string. " vinculado " yields Vinculado, while null, empty or any unlisted text
        /// falls to AguardandoArmazenamento.
        /// </summary>
        private static EstadoAnexoObservacao ParaEstadoAnexo(string texto)
        {
            switch ((texto ?? string.Empty).Trim().ToUpperInvariant())
            {
                case "ARMAZENADO": return EstadoAnexoObservacao.Armazenado;
                case "VINCULADO": return EstadoAnexoObservacao.Vinculado;
                case "CANCELADO": return EstadoAnexoObservacao.Cancelado;
                default: return EstadoAnexoObservacao.AguardandoArmazenamento;
            }
        }

        private static string PlaceholdersDeInteiros(string prefixo, int quantidade)
        {
            // An empty "()" is an SQL syntax error. "(NULL)" keeps the statement valid, and since
            // x IN (NULL) is never true, it matches no rows.
            if (quantidade <= 0) return "(NULL)";
            string lista = "(";
            for (int i = 0; i < quantidade; i++)
                lista = lista + (i > 0 ? ", " : string.Empty) + prefixo + i.ToString();
            return lista + ")";
        }

        /// <summary>
        /// Adds one parameter per value, named prefix plus index, matching the names
        /// PlaceholdersDeInteiros generated for the same count. A null list adds nothing, which
        /// agrees with the "(NULL)" list produced for a count of zero.
        /// </summary>
        private static void AdicionarInteiros(NpgsqlCommand comando, string prefixo, System.Collections.Generic.List<int> valores)
        {
            if (valores == null) return;
            for (int i = 0; i < valores.Count; i++)
                comando.Parameters.Add(new NpgsqlParameter(prefixo + i.ToString(), valores[i]));
        }

        /// <summary>
        /// Same placeholder scheme as PlaceholdersDeInteiros, meant to be paired with
        /// AdicionarTextos under a shared prefix and count.
        /// </summary>
        private static string PlaceholdersDeTextos(string prefixo, int quantidade)
        {
            if (quantidade <= 0) return "(NULL)";
            string lista = "(";
            for (int i = 0; i < quantidade; i++)
                lista = lista + (i > 0 ? ", " : string.Empty) + prefixo + i.ToString();
            return lista + ")";
        }

        /// <summary>
        /// Adds string parameters named prefix plus index, matching the placeholders built by
        /// PlaceholdersDeTextos. A null list adds none.
        /// </summary>
        private static void AdicionarTextos(NpgsqlCommand comando, string prefixo, System.Collections.Generic.List<string> valores)
        {
            if (valores == null) return;
            for (int i = 0; i < valores.Count; i++)
                comando.Parameters.Add(new NpgsqlParameter(prefixo + i.ToString(), valores[i]));
        }

        /// <summary>
        /// Normalizes the filter's cycle states to trimmed upper-case text without duplicates,
        /// keeping first-seen order. [" observado", "OBSERVADO", "", null] becomes ["OBSERVADO"]. A
        /// null filter or a null list yields an empty list, never null.
        /// </summary>
        private static System.Collections.Generic.List<string> ObterSituacoesNormalizadas(AprovacaoFiltroFluxo filtro)
        {
            System.Collections.Generic.List<string> situacoes = new System.Collections.Generic.List<string>();
            if (filtro == null || filtro.SituacoesCiclo == null) return situacoes;
            foreach (string situacao in filtro.SituacoesCiclo)
            {
                if (string.IsNullOrEmpty(situacao)) continue;
                // A whitespace-only entry passes the IsNullOrEmpty check but trims to length zero,
                // so the Length test below drops it.
                string normalizada = situacao.Trim().ToUpperInvariant();
                if (normalizada.Length > 0 && !situacoes.Contains(normalizada))
                    situacoes.Add(normalizada);
            }
            return situacoes;
        }

        // Devolve o código do arquivo quando o contexto corretivo ainda é válido (processo
        // EM_CORRECAO do solicitante, ciclo OBSERVADO e arquivo obsoleto e bloqueado, sem
        // ciclo em andamento no processo); null quando não é.
        private string LerCodigoDoContextoCorretivoValidado(NpgsqlConnection conexao, int idProcesso, int idCicloObservado,
            int idArquivoObservado, int idUsuario, int idEmpresa)
        {
            // All conditions sit in one statement, so the context is checked atomically as a
            // single read. The NOT EXISTS rejects a process that already has a new cycle being
            // prepared or active.
            using (NpgsqlCommand comando = new NpgsqlCommand(
                " SELECT a.arquivo_codigo_arquivo "
              + "   FROM public.arquivo_aprovacao_processo p "
              + "   JOIN public.arquivo_aprovacao_ciclo c "
              + "     ON c.aac_fk_id_processo = p.id_arquivo_aprovacao_processo "
              + "   JOIN public.arquivo a "
              + "     ON a.id_arquivo = c.aac_fk_id_arquivo "
              + "  WHERE p.id_arquivo_aprovacao_processo = @idProcesso "
              + "    AND p.aap_fk_id_company = @idEmpresa "
              + "    AND p.aap_fk_id_solicitante = @idUsuario "
              + "    AND p.aap_estado = 'EM_CORRECAO' "
              + "    AND c.id_arquivo_aprovacao_ciclo = @idCiclo "
              + "    AND c.aac_estado = 'OBSERVADO' "
              + "    AND c.aac_fk_id_arquivo = @idArquivo "
              + "    AND a.arquivo_fk_id_company = @idEmpresa "
              + "    AND a.arquivo_excluir = 0 "
              + "    AND a.arquivo_estado_aprovacao = 'OBSERVADO' "
              + "    AND a.arquivo_estado_liberacao = 'BLOQUEADO' "
              + "    AND a.arquivo_revisao_obsoleta = 1 "
              + "    AND NOT EXISTS (SELECT 1 FROM public.arquivo_aprovacao_ciclo ab "
              + "                     WHERE ab.aac_fk_id_processo = p.id_arquivo_aprovacao_processo "
              + "                       AND ab.aac_estado IN ('AGUARDANDO_ARMAZENAMENTO','PREPARADO','ATIVO'))", conexao))
            {
                // Npgsql binds these by name, so the order of the Add calls does not matter.
                // @idEmpresa is used twice in the SQL, on the process and on the file.
                comando.Parameters.Add(new NpgsqlParameter("@idProcesso", idProcesso));
                comando.Parameters.Add(new NpgsqlParameter("@idCiclo", idCicloObservado));
                comando.Parameters.Add(new NpgsqlParameter("@idArquivo", idArquivoObservado));
                comando.Parameters.Add(new NpgsqlParameter("@idUsuario", idUsuario));
                comando.Parameters.Add(new NpgsqlParameter("@idEmpresa", idEmpresa));
                using (NpgsqlDataReader reader = comando.ExecuteReader())
                {
                    // No row means at least one condition failed. The caller treats null as not
                    // authorized, not as an error.
                    if (!reader.Read()) return null;
                    // The file code may be empty text. ResolverArquivosDaCadeia then guards with
                    // @codigo <> '' so an empty code matches no other file.
                    return TextoOuVazio(reader, reader.GetOrdinal("arquivo_codigo_arquivo"));
                }
            }
        }

        /// <summary>
        /// Groups a process's id, state, requester and company read together from one row.
        /// </summary>
        private sealed class ContextoProcesso
        {
            public int IdProcesso { get; set; }
            public EstadoProcessoAprovacao Estado { get; set; }
            public int IdSolicitante { get; set; }
            public int IdEmpresa { get; set; }
        }

        /// <summary>
        /// Carries one cycle's row with its owning process, file, stored remote name, hash,
        /// response, revision snapshot, creator, requester and company. DataArmazenamento is
        /// nullable so a cycle not yet stored can be represented.
        /// </summary>
        private sealed class ContextoCiclo
        {
            public int IdCiclo { get; set; }
            public int IdProcesso { get; set; }
            public int IdArquivo { get; set; }
            public int NumeroCiclo { get; set; }
            public EstadoCicloAprovacao Estado { get; set; }
            public string NomeRemoto { get; set; }
            public string Hash { get; set; }
            public string Resposta { get; set; }
            public string Revisao { get; set; }
            public int IdCriador { get; set; }
            public int IdSolicitante { get; set; }
            public int IdEmpresa { get; set; }
            public DateTime? DataArmazenamento { get; set; }
        }

        /// <summary>
        /// Holds the ids and cycle state needed when composing a file into an approval. It adds
        /// whether the file requires approval.
        /// </summary>
        private sealed class ContextoComposicao
        {
            public int IdArquivo { get; set; }
            public int IdCiclo { get; set; }
            public int IdProcesso { get; set; }
            public int IdSolicitante { get; set; }
            public int IdEmpresa { get; set; }
            public EstadoCicloAprovacao EstadoCiclo { get; set; }
            public bool ExigeAprovacao { get; set; }
        }

        /// <summary>
        /// Gathers, for one decision, the responsibility being acted on (its user, level and state)
        /// together with the states of its cycle and process.
        /// </summary>
        private sealed class ContextoDecisao
        {
            public int IdProcesso { get; set; }
            public int IdCiclo { get; set; }
            public int IdArquivo { get; set; }
            public int IdGrupo { get; set; }
            public int IdEmpresa { get; set; }
            public int IdResponsabilidade { get; set; }
            public int IdUsuarioResponsavel { get; set; }
            public int NivelResponsabilidade { get; set; }
            public EstadoResponsabilidadeAprovacao EstadoResponsabilidade { get; set; }
            public EstadoCicloAprovacao EstadoCiclo { get; set; }
            public EstadoProcessoAprovacao EstadoProcesso { get; set; }
        }

        /// <summary>
        /// Raw row values read for a diagnostic. LimiarAtingido records whether an age threshold
        /// was reached.
        /// </summary>
        private sealed class DadosBrutosDiagnostico
        {
            public int IdProcesso { get; set; }
            public int IdArquivo { get; set; }
            public int IdEmpresa { get; set; }
            public EstadoCicloAprovacao Estado { get; set; }
            public string Hash { get; set; }
            public DateTime DataCriacao { get; set; }
            public string Crypto { get; set; }
            public string NomeArquivo { get; set; }
            public bool LimiarAtingido { get; set; }
        }

        /// <summary>
        /// Raw attachment row with its state kept as text and nullable storage and remote-removal
        /// dates. IdExecutorCancelamento identifies who cancelled it.
        /// </summary>
        private sealed class DadosBrutosEstadoAnexo
        {
            public int IdAnexo { get; set; }
            public int IdUsuario { get; set; }
            public int IdExecutorCancelamento { get; set; }
            public int IdEmpresa { get; set; }
            public string Estado { get; set; }
            public string NomeRemoto { get; set; }
            public DateTime? DataArmazenamento { get; set; }
            public DateTime? DataRemocaoRemoto { get; set; }
        }

        /// <summary>
        /// Returns the ids of every file in the correction chain the caller may see. Unauthorized
        /// returns Autorizado false with no ids. Any exception returns SucessoConsulta false but
        /// Autorizado true. Success returns the normalized id set.
        /// </summary>
        public AprovacaoCadeiaArquivos ResolverArquivosDaCadeia(int idProcesso, int idCicloObservado,
            int idArquivoObservado, int idUsuario, int idEmpresa)
        {
            // Serializes operations on the shared connection. FecharConexao in finally runs even
            // on the early unauthorized return.
            lock (mTravaOperacao)
            {
                try
                {
                    NpgsqlConnection conexao = mConexion.getConexionPostgreSQL();

                    // Prende TODOS os argumentos à revalidação real da cadeia no banco: a
                    // capacidade vem só do contexto AINDA válido (corretivo EM_CORRECAO +
                    // ciclo OBSERVADO + arquivo obsoleto). Sem contexto válido, nada é
                    // devolvido — não autorizado é distinto de falha de consulta.
                    string codigoTitular = LerCodigoDoContextoCorretivoValidado(conexao, idProcesso,
                        idCicloObservado, idArquivoObservado, idUsuario, idEmpresa);
                    // Exits before any chain query, so no ids are read for a request whose context
                    // is no longer valid.
                    if (codigoTitular == null)
                        return new AprovacaoCadeiaArquivos { Autorizado = false };

                    // Cadeia inteira, não só o processo observado. `a.arquivo_excluir = 0`
                    // exclui registros já logicamente excluídos.
                    System.Collections.Generic.List<int> memberProcesso = LerCadeiaDeProcessos(conexao, idProcesso);

                    // Selects the company's non-deleted files that are either tied to an OBSERVADO
                    // or APROVADO cycle of any process in the chain, or share the holder's file
                    // code. In the code branch, only the released, current revision qualifies,
                    // plus the observed file itself. The placeholder list ends with ")" and the
                    // next fragment starts with spaces, so the concatenation stays valid SQL.
                    string sql =
                        " SELECT DISTINCT a.id_arquivo "
                      + "   FROM public.arquivo a "
                      + "  WHERE a.arquivo_fk_id_company = @idEmpresa "
                      + "    AND a.arquivo_excluir = 0 "
                      + "    AND ( a.id_arquivo IN (SELECT c.aac_fk_id_arquivo "
                      + "                             FROM public.arquivo_aprovacao_ciclo c "
                      + "                            WHERE c.aac_fk_id_processo IN " + PlaceholdersDeInteiros("@proc", memberProcesso.Count) + "                              AND c.aac_estado IN ('OBSERVADO','APROVADO')) "
                      + "       OR ( @codigo <> '' AND a.arquivo_codigo_arquivo = @codigo "
                      + "            AND ( (a.arquivo_estado_liberacao = 'LIBERADO' AND a.arquivo_revisao_obsoleta = 0) "
                      + "                  OR a.id_arquivo = @idArquivo ) ) )";

                    System.Collections.Generic.List<int> ids = new System.Collections.Generic.List<int>();
                    using (NpgsqlCommand comando = new NpgsqlCommand(sql, conexao))
                    {
                        // The "@proc" prefix must match the one passed to PlaceholdersDeInteiros
                        // above. If the chain is empty, the list is "(NULL)" and only the code
                        // branch can match.
                        AdicionarInteiros(comando, "@proc", memberProcesso);
                        comando.Parameters.Add(new NpgsqlParameter("@idEmpresa", idEmpresa));
                        comando.Parameters.Add(new NpgsqlParameter("@idArquivo", idArquivoObservado));
                        comando.Parameters.Add(new NpgsqlParameter("@codigo", codigoTitular ?? string.Empty));
                        using (NpgsqlDataReader reader = comando.ExecuteReader())
                        {
                            int idxId = reader.GetOrdinal("id_arquivo");
                            while (reader.Read()) ids.Add(reader.GetInt32(idxId));
                        }
                    }
                    // Guarantees the observed file is in the result even if neither SQL branch
                    // returned it. The Contains check avoids adding it twice, since DISTINCT
                    // already removed duplicates within the query.
                    if (!ids.Contains(idArquivoObservado)) ids.Add(idArquivoObservado);

                    if (ids.Count == 0)
                        return new AprovacaoCadeiaArquivos { SucessoConsulta = false, Autorizado = true };

                    return new AprovacaoCadeiaArquivos
                    {
                        SucessoConsulta = true,
                        Autorizado = true,
                        IdsArquivo = AprovacaoCorrecaoCalculos.NormalizarCadeia(ids.ToArray())
                    };
                }
                catch (Exception ex)
                {
                    ErroHelper.Registrar(ex, "Erro ao resolver a cadeia documental da correcao");
                    // Autorizado stays true here, so callers can tell a failed lookup from a
                    // denied one.
                    return new AprovacaoCadeiaArquivos { SucessoConsulta = false, Autorizado = true };
                }
                finally
                {
                    FecharConexao();
                }
            }
        }

        // Retorna ao conteúdo da observação que originou uma correção, identificada direto
        // pelo ciclo observado — não por uma varredura "imediatamente anterior" do processo.
        // Revalida o mesmo estado de correção válido das outras escritas do módulo: o corretivo
        // EM_CORRECAO, este ciclo OBSERVADO e o arquivo deste ciclo ainda obsoleto.
        public AprovacaoObservacaoCorrecao ConsultarObservacaoDaCorrecao(int idProcesso, int idCicloObservado,
            int idUsuario, int idEmpresa)
        {
            // The observed file is looked up from the cycle in the database rather than taken from
            // the caller. Validation therefore runs against the cycle's real file.
            lock (mTravaOperacao)
            {
                try
                {
                    NpgsqlConnection conexao = mConexion.getConexionPostgreSQL();
                    // Zero means the cycle row is missing or has no file. The || short-circuits,
                    // so validation is skipped and the request is refused.
                    int idArquivoObservado = LerArquivoDoCiclo(conexao, idCicloObservado);
                    if (idArquivoObservado == 0 || LerCodigoDoContextoCorretivoValidado(conexao, idProcesso,
                        idCicloObservado, idArquivoObservado, idUsuario, idEmpresa) == null)
                        return new AprovacaoObservacaoCorrecao { Autorizado = false };

                    System.Collections.Generic.List<AprovacaoObservacaoItem> observacoes =
                        LerObservacoesDoCiclo(conexao, idCicloObservado);
                    // Attachments are loaded only when there are observations. An empty id list
                    // would otherwise produce an IN (NULL) query that returns nothing.
                    if (observacoes.Count > 0)
                        CarregarAnexosPorInteracao(conexao, observacoes, idCicloObservado);

                    AprovacaoObservacaoCorrecao resultado = new AprovacaoObservacaoCorrecao
                    {
                        SucessoConsulta = true,
                        Autorizado = true,
                        TemObservacao = observacoes.Count > 0
                    };
                    // Items are copied in the newest-first order returned by
                    // LerObservacoesDoCiclo, with their attachments already attached.
                    foreach (AprovacaoObservacaoItem item in observacoes)
                        resultado.Observacoes.Add(item);
                    return resultado;
                }
                catch (Exception ex)
                {
                    ErroHelper.Registrar(ex, "Erro ao consultar a observacao que originou a correcao");
                    // Same convention as the chain lookup: a failed query keeps Autorizado true
                    // with SucessoConsulta false.
                    return new AprovacaoObservacaoCorrecao { SucessoConsulta = false, Autorizado = true };
                }
                finally
                {
                    FecharConexao();
                }
            }
        }

        /// <summary>
        /// ExecuteScalar returns null when no row matches and DBNull when the file column is null.
        /// Both map to 0, which callers treat as "no file".
        /// </summary>
        private int LerArquivoDoCiclo(NpgsqlConnection conexao, int idCiclo)
        {
            using (NpgsqlCommand comando = new NpgsqlCommand(
                " SELECT aac_fk_id_arquivo FROM public.arquivo_aprovacao_ciclo "
              + "  WHERE id_arquivo_aprovacao_ciclo = @idCiclo", conexao))
            {
                comando.Parameters.Add(new NpgsqlParameter("@idCiclo", idCiclo));
                object valor = comando.ExecuteScalar();
                return valor == null || valor == DBNull.Value ? 0 : Convert.ToInt32(valor);
            }
        }

        /// <summary>
        /// Reads only OBSERVACAO interactions of one cycle, newest first. The interaction id breaks
        /// ties between equal timestamps so the order is stable.
        /// </summary>
        private System.Collections.Generic.List<AprovacaoObservacaoItem> LerObservacoesDoCiclo(NpgsqlConnection conexao, int idCiclo)
        {
            System.Collections.Generic.List<AprovacaoObservacaoItem> observacoes = new System.Collections.Generic.List<AprovacaoObservacaoItem>();
            using (NpgsqlCommand comando = new NpgsqlCommand(
                " SELECT i.id_arquivo_aprovacao_interacao, i.aai_texto, i.aai_data, "
              + "        COALESCE(pe.pessoa_nome, CAST(i.aai_fk_id_usuario AS VARCHAR)) AS autor, "
              + "        c.aac_revisao_snapshot "
              + "   FROM public.arquivo_aprovacao_interacao i "
              + "   JOIN public.arquivo_aprovacao_ciclo c "
              + "     ON c.id_arquivo_aprovacao_ciclo = i.aai_fk_id_ciclo "
              + "   LEFT JOIN public.pessoa pe ON pe.fk_pessoa_id_login_password = i.aai_fk_id_usuario "
              + "  WHERE i.aai_fk_id_ciclo = @idCiclo "
              + "    AND i.aai_tipo = 'OBSERVACAO' "
              + "  ORDER BY i.aai_data DESC, i.id_arquivo_aprovacao_interacao DESC", conexao))
            {
                comando.Parameters.Add(new NpgsqlParameter("@idCiclo", idCiclo));
                using (NpgsqlDataReader reader = comando.ExecuteReader())
                {
                    int idxId = reader.GetOrdinal("id_arquivo_aprovacao_interacao");
                    int idxTexto = reader.GetOrdinal("aai_texto");
                    int idxData = reader.GetOrdinal("aai_data");
                    int idxAutor = reader.GetOrdinal("autor");
                    int idxRevisao = reader.GetOrdinal("aac_revisao_snapshot");
                    while (reader.Read())
                    {
                        // A null date becomes DateTime.MinValue, because the item's DataHora is
                        // not nullable. Revisao is the cycle's snapshot, so every row of the cycle
                        // carries the same value.
                        DateTime? dataHora = DataOuNulo(reader, idxData);
                        observacoes.Add(new AprovacaoObservacaoItem
                        {
                            IdInteracao = reader.GetInt32(idxId),
                            IdCiclo = idCiclo,
                            Texto = TextoOuVazio(reader, idxTexto),
                            Autor = TextoOuVazio(reader, idxAutor),
                            DataHora = dataHora.HasValue ? dataHora.Value : DateTime.MinValue,
                            Revisao = TextoOuVazio(reader, idxRevisao)
                        });
                    }
                }
            }
            return observacoes;
        }

        // Lê todos os anexos destas observações de uma vez, pelo vínculo explícito com o
        // ciclo/interação.
        private void CarregarAnexosPorInteracao(NpgsqlConnection conexao,
            System.Collections.Generic.List<AprovacaoObservacaoItem> observacoes, int idCiclo)
        {
            // Builds the id list for the IN clause and a lookup from interaction id back to its
            // item. If two items shared an id, the dictionary would keep only the last one.
            System.Collections.Generic.List<int> idsInteracao = new System.Collections.Generic.List<int>();
            System.Collections.Generic.Dictionary<int, AprovacaoObservacaoItem> porInteracao =
                new System.Collections.Generic.Dictionary<int, AprovacaoObservacaoItem>();
            foreach (AprovacaoObservacaoItem item in observacoes)
            {
                idsInteracao.Add(item.IdInteracao);
                porInteracao[item.IdInteracao] = item;
            }

            // Rows come ordered by aaia_ordem then attachment id, so each observation receives its
            // attachments in that order. data_hora prefers the link date, then the storage date,
            // then the creation date.
            using (NpgsqlCommand comando = new NpgsqlCommand(
                " SELECT x.id_arquivo_aprovacao_interacao_anexo, x.aaia_fk_id_interacao, x.aaia_fk_id_ciclo, "
              + "        x.aaia_fk_id_responsabilidade, x.aaia_fk_id_usuario, x.aaia_estado, "
              + "        x.aaia_nome_original, x.aaia_tamanho_bytes, x.aaia_nota, "
              + "        COALESCE(x.aaia_data_vinculo, x.aaia_data_armazenamento, x.aaia_data_criacao) AS data_hora, "
              + "        COALESCE(pe.pessoa_nome, CAST(x.aaia_fk_id_usuario AS VARCHAR)) AS autor, "
              + "        i.aai_fk_id_ciclo AS i_ciclo, i.aai_fk_id_responsabilidade AS i_resp, "
              + "        i.aai_fk_id_usuario AS i_usuario, i.aai_tipo AS i_tipo, "
              + "        c.aac_revisao_snapshot "
              + "   FROM public.arquivo_aprovacao_interacao_anexo x "
              + "   JOIN public.arquivo_aprovacao_interacao i "
              + "     ON i.id_arquivo_aprovacao_interacao = x.aaia_fk_id_interacao "
              + "   JOIN public.arquivo_aprovacao_ciclo c ON c.id_arquivo_aprovacao_ciclo = x.aaia_fk_id_ciclo "
              + "   LEFT JOIN public.pessoa pe ON pe.fk_pessoa_id_login_password = x.aaia_fk_id_usuario "
              + "  WHERE x.aaia_fk_id_interacao IN " + PlaceholdersDeInteiros("@it", idsInteracao.Count) + " "
              + "  ORDER BY x.aaia_ordem, x.id_arquivo_aprovacao_interacao_anexo", conexao))
            {
                // Must use the same "@it" prefix as the placeholder list built into the SQL above.
                AdicionarInteiros(comando, "@it", idsInteracao);
                using (NpgsqlDataReader reader = comando.ExecuteReader())
                {
                    int idxId = reader.GetOrdinal("id_arquivo_aprovacao_interacao_anexo");
                    int idxInteracao = reader.GetOrdinal("aaia_fk_id_interacao");
                    int idxCiclo = reader.GetOrdinal("aaia_fk_id_ciclo");
                    int idxResp = reader.GetOrdinal("aaia_fk_id_responsabilidade");
                    int idxUsuario = reader.GetOrdinal("aaia_fk_id_usuario");
                    int idxEstado = reader.GetOrdinal("aaia_estado");
                    int idxNome = reader.GetOrdinal("aaia_nome_original");
                    int idxTamanho = reader.GetOrdinal("aaia_tamanho_bytes");
                    int idxNota = reader.GetOrdinal("aaia_nota");
                    int idxData = reader.GetOrdinal("data_hora");
                    int idxAutor = reader.GetOrdinal("autor");
                    int idxICiclo = reader.GetOrdinal("i_ciclo");
                    int idxIResp = reader.GetOrdinal("i_resp");
                    int idxIUsuario = reader.GetOrdinal("i_usuario");
                    int idxITipo = reader.GetOrdinal("i_tipo");
                    int idxRevisao = reader.GetOrdinal("aac_revisao_snapshot");
                    while (reader.Read())
                    {
                        int idAnexo = reader.GetInt32(idxId);
                        int idInteracao = reader.GetInt32(idxInteracao);
                        string estadoTexto = TextoOuVazio(reader, idxEstado);

                        // Só o anexo vinculado de forma coerente ao ciclo e à observação entra
                        // na lista; os demais ficam de fora.
                        bool vinculoCoerente = reader.GetInt32(idxICiclo) == idCiclo
                            && reader.GetInt32(idxICiclo) == reader.GetInt32(idxCiclo)
                            && reader.GetInt32(idxIResp) == reader.GetInt32(idxResp)
                            && reader.GetInt32(idxIUsuario) == reader.GetInt32(idxUsuario)
                            && string.Equals(TextoOuVazio(reader, idxITipo), "OBSERVACAO", StringComparison.Ordinal)
                            && string.Equals(estadoTexto, "VINCULADO", StringComparison.Ordinal);
                        // Skipped rows are never added. Only the logging differs by state.
                        if (!vinculoCoerente)
                        {
                            // Anexos ainda armazenados ou aguardando armazenamento são estados
                            // intermediários esperados; qualquer outro caso é registrado.
                            if (!string.Equals(estadoTexto, "ARMAZENADO", StringComparison.Ordinal)
                                && !string.Equals(estadoTexto, "AGUARDANDO_ARMAZENAMENTO", StringComparison.Ordinal))
                            {
                                // For example, a CANCELADO attachment, or a VINCULADO one whose
                                // cycle disagrees, is logged with its ids and state and then
                                // skipped without throwing.
                                ErroHelper.Registrar(new InvalidOperationException(
                                    "Anexo da observacao com vinculo incoerente. IdAnexo=" + idAnexo
                                    + ", IdInteracao=" + idInteracao + ", IdCiclo=" + idCiclo
                                    + ", Estado=" + estadoTexto), "AprovacaoServicoNpgsql.CarregarAnexosPorInteracao");
                            }
                            continue;
                        }

                        AprovacaoObservacaoItem observacao;
                        // Skips a row whose interaction has no matching item in the lookup.
                        if (!porInteracao.TryGetValue(idInteracao, out observacao)) continue;
                        // Only VINCULADO rows reach this point, so ParaEstadoAnexo always yields
                        // Vinculado here.
                        observacao.Anexos.Add(new AprovacaoAnexoObservacao
                        {
                            IdAnexo = idAnexo,
                            IdCiclo = idCiclo,
                            Revisao = TextoOuVazio(reader, idxRevisao),
                            NomeOriginal = TextoOuVazio(reader, idxNome),
                            TamanhoBytes = reader.GetInt64(idxTamanho),
                            Nota = TextoOuVazio(reader, idxNota),
                            DataHora = DataOuNulo(reader, idxData),
                            Autor = TextoOuVazio(reader, idxAutor),
                            Estado = ParaEstadoAnexo(estadoTexto)
                        });
                    }
                }
            }
        }
    }
}
