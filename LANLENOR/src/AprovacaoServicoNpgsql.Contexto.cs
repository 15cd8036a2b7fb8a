/*
 * Reads and locks rows of the PostgreSQL approval workflow: processes, cycles, per-area cycle
 * groups, responsibilities and interaction records. Callers supply the connection, and usually a
 * transaction. The locking helpers take row locks parent to child: process, then cycle, then file,
 * then the cycle's groups and responsibilities in id order. Only after that do they load the
 * states into ContextoDecisao, ContextoProcesso or ContextoCiclo for the caller to check. The
 * query helpers answer one question each by count or scalar, turning a missing row or NULL into
 * -1, 0, null or an empty string depending on the method. EhAdministradorDaCentral, the public
 * entry here, holds a shared lock and closes the connection when done.
 */
using Npgsql;
using System;
using System.Collections.Generic;
using System.Data;
using System.Security.Cryptography;

namespace LANLENOR
{
    internal partial class AprovacaoServicoNpgsql : IAprovacaoServicoFluxo, IAprovacaoServico
    {
        // Le as areas marcadas neste ciclo; uma lista vazia continua vazia.
        private List<int> LerComposicaoAtual(
            NpgsqlConnection conexao, NpgsqlTransaction transacao, int idCiclo)
        {
            List<int> ids = new List<int>();
            // Rows in state CANCELADO are left out, and ORDER BY returns the ids ascending, the
            // same order NormalizarIds produces for a requested list.
            using (NpgsqlCommand comando = new NpgsqlCommand(@"
 SELECT aag_fk_id_grupo_funcional
   FROM public.arquivo_aprovacao_grupo
   WHERE aag_fk_id_ciclo = @idCiclo AND aag_estado <> 'CANCELADO'
   ORDER BY aag_fk_id_grupo_funcional", conexao))
            {
                // Binding the command to the caller's transaction makes the read run inside it and
                // see that transaction's own uncommitted writes.
                comando.Transaction = transacao;
                comando.Parameters.Add(new NpgsqlParameter("@idCiclo", idCiclo));
                using (NpgsqlDataReader leitor = comando.ExecuteReader())
                {
                    while (leitor.Read()) ids.Add(leitor.GetInt32(0));
                }
            }
            return ids;
        }

        // Houve aceite de alguma area neste ciclo?
        private bool ExisteAprovacaoNoCiclo(
            NpgsqlConnection conexao, NpgsqlTransaction transacao, int idCiclo)
        {
            // Filters on the cycle only, not on the group's state, so an APROVADA responsibility
            // in any of the cycle's groups makes this true.
            return Convert.ToInt32(ExecutarEscalar(conexao, transacao, @"
 SELECT COUNT(*) FROM public.arquivo_aprovacao_responsabilidade r
   JOIN public.arquivo_aprovacao_grupo g ON g.id_arquivo_aprovacao_grupo = r.aar_fk_id_grupo
   WHERE g.aag_fk_id_ciclo = @idCiclo AND r.aar_estado = 'APROVADA'",
                new NpgsqlParameter("@idCiclo", idCiclo))) > 0;
        }

        // Posicao da area do solicitante entre as areas ativas da empresa,
        // ordenadas por id_area_acesso. -1 = solicitante sem area ativa nesta
        // empresa.
        private int ObterPosicaoRankingDaAreaDoCriador(NpgsqlConnection conexao,
            NpgsqlTransaction transacao, int idArquivo, int idEmpresa)
        {
            // The position is zero-based: if the company's active, non-deleted areas are 3, 7 and
            // 12 and the creator's login points to area 7, only area 3 has a smaller id and the
            // result is 1. An area that is inactive, deleted, from another company or NULL fails
            // the EXISTS and gives -1.
            object posicao = ExecutarEscalar(conexao, transacao, @"
 SELECT CASE WHEN EXISTS (SELECT 1 FROM public.area_acesso x
                           WHERE x.id_area_acesso = lp.lp_fk_id_area_acesso
                             AND x.aa_fk_id_company = @idEmpresa
                             AND CAST(x.aa_ativo AS INTEGER) = 1
                             AND CAST(x.aa_excluir AS INTEGER) = 0)
             THEN (SELECT COUNT(*) FROM public.area_acesso y
                    WHERE y.aa_fk_id_company = @idEmpresa
                      AND CAST(y.aa_ativo AS INTEGER) = 1
                      AND CAST(y.aa_excluir AS INTEGER) = 0
                      AND y.id_area_acesso < lp.lp_fk_id_area_acesso)
             ELSE -1 END
   FROM public.arquivo a
   JOIN public.login_password lp ON lp.id_login_password = a.arquivo_fk_id_login_senha
  WHERE a.id_arquivo = @idArquivo",
                new NpgsqlParameter("@idArquivo", idArquivo),
                new NpgsqlParameter("@idEmpresa", idEmpresa));
            // A null or DBNull scalar is also mapped to -1, the same value as a creator without an
            // active area.
            return (posicao == null || posicao == DBNull.Value) ? -1 : Convert.ToInt32(posicao);
        }

        // Retorna o nome de um grupo funcional solicitado que esteja inativo,
        // excluido ou cujo criador nao pertence a esta empresa; null se todos
        // forem validos.
        private string LocalizarGrupoInvalido(NpgsqlConnection conexao, NpgsqlTransaction transacao,
            List<int> idsGrupos, int idEmpresa)
        {
            // Returning here means the IN list below is never built with zero placeholders.
            if (idsGrupos == null || idsGrupos.Count == 0) return null;
            // The LEFT JOIN keeps groups whose creator login is missing, so the IS NULL test can
            // flag them. An id with no grupo_funcional row matches nothing and is not reported.
            // LIMIT 1 with no ORDER BY returns just one invalid name when several exist.
            using (NpgsqlCommand comando = new NpgsqlCommand(@"
 SELECT gf.gf_nome_grupo_funcional
   FROM public.grupo_funcional gf
   LEFT JOIN public.login_password criador
     ON criador.id_login_password = gf.gf_id_usuario
  WHERE gf.id_grupo_funcional IN " + PlaceholdersDeInteiros("@g", idsGrupos.Count) + @"
    AND (gf.gf_ativar <> 1 OR gf.gf_excluir <> 0
         OR criador.lp_fk_id_company IS NULL
         OR criador.lp_fk_id_company <> @idEmpresa)
  LIMIT 1", conexao))
            {
                comando.Transaction = transacao;
                // Uses the same prefix and list as the placeholder text built into the SQL above,
                // so each placeholder gets its value.
                AdicionarInteiros(comando, "@g", idsGrupos);
                comando.Parameters.Add(new NpgsqlParameter("@idEmpresa", idEmpresa));
                object grupo = comando.ExecuteScalar();
                // No row, or a NULL name, gives null, which callers read as all groups valid.
                return (grupo == null || grupo == DBNull.Value) ? null : Convert.ToString(grupo);
            }
        }

        /// <summary>
        /// Maps a functional group to its row in arquivo_aprovacao_grupo for one cycle, with no
        /// state filter, so a CANCELADO row is returned too; 0 means the group was never part of
        /// the cycle.
        /// </summary>
        private int ObterIdGrupoDoCiclo(
            NpgsqlConnection conexao, NpgsqlTransaction transacao,
            int idCiclo, int idGrupoFuncional)
        {
            object valor = ExecutarEscalar(conexao, transacao, @"
 SELECT id_arquivo_aprovacao_grupo FROM public.arquivo_aprovacao_grupo
   WHERE aag_fk_id_ciclo = @idCiclo AND aag_fk_id_grupo_funcional = @idGrupo",
                new NpgsqlParameter("@idCiclo", idCiclo),
                new NpgsqlParameter("@idGrupo", idGrupoFuncional));
            return (valor == null || valor == DBNull.Value) ? 0 : Convert.ToInt32(valor);
        }

        /// <summary>
        /// Returns an empty string, not null, when the group does not exist, so callers can use the
        /// result in text directly.
        /// </summary>
        private string ObterNomeDoGrupoFuncional(
            NpgsqlConnection conexao, NpgsqlTransaction transacao, int idGrupoFuncional)
        {
            object valor = ExecutarEscalar(conexao, transacao, @"
 SELECT gf_nome_grupo_funcional FROM public.grupo_funcional WHERE id_grupo_funcional = @id",
                new NpgsqlParameter("@id", idGrupoFuncional));
            return (valor == null || valor == DBNull.Value) ? string.Empty : Convert.ToString(valor);
        }

        /// <summary>
        /// Counts the group's responsibilities that still count: for rows in states APROVADA,
        /// SUBSTITUIDA and CANCELADA the result is 1.
        /// </summary>
        private int ContarResponsabilidadesEfetivas(
            NpgsqlConnection conexao, NpgsqlTransaction transacao, int idGrupoCiclo)
        {
            return Convert.ToInt32(ExecutarEscalar(conexao, transacao, @"
 SELECT COUNT(*) FROM public.arquivo_aprovacao_responsabilidade
   WHERE aar_fk_id_grupo = @id AND aar_estado NOT IN ('SUBSTITUIDA','CANCELADA')",
                new NpgsqlParameter("@id", idGrupoCiclo)));
        }

        /// <summary>
        /// Records an interaction tied to a cycle group; unlike InserirInteracao every id is
        /// required and no responsibility is set. The type is stored as the text from
        /// AprovacaoTextos.De, and a null text is stored as an empty string.
        /// </summary>
        private void InserirInteracaoDeGrupo(
            NpgsqlConnection conexao, NpgsqlTransaction transacao,
            int idProcesso, int idCiclo, int idGrupoCiclo, TipoInteracaoAprovacao tipo,
            string texto, int idUsuario)
        {
            ExecutarComando(conexao, transacao, @"
 INSERT INTO public.arquivo_aprovacao_interacao
 (aai_fk_id_processo, aai_fk_id_ciclo, aai_fk_id_grupo, aai_tipo, aai_texto, aai_fk_id_usuario)
 VALUES (@idProcesso, @idCiclo, @idGrupo, @tipo, @texto, @idUsuario)",
                new NpgsqlParameter("@idProcesso", idProcesso),
                new NpgsqlParameter("@idCiclo", idCiclo),
                new NpgsqlParameter("@idGrupo", idGrupoCiclo),
                new NpgsqlParameter("@tipo", AprovacaoTextos.De(tipo)),
                new NpgsqlParameter("@texto", texto ?? string.Empty),
                new NpgsqlParameter("@idUsuario", idUsuario));
        }

        /// <summary>
        /// A null list gives an empty list. Zero, negative and repeated ids are dropped and the
        /// rest sorted: {5, 0, 3, 5, -1} becomes {3, 5}.
        /// </summary>
        private static List<int> NormalizarIds(IList<int> ids)
        {
            List<int> limpos = new List<int>();
            if (ids == null) return limpos;
            for (int i = 0; i < ids.Count; i++)
            {
                if (ids[i] > 0 && !limpos.Contains(ids[i])) limpos.Add(ids[i]);
            }
            limpos.Sort();
            return limpos;
        }

        /// <summary>
        /// Keeps the order and any repeats of origem: {2, 4, 6} minus {4, 9} is {2, 6}.
        /// </summary>
        private static List<int> Subtrair(List<int> origem, List<int> remover)
        {
            List<int> resultado = new List<int>();
            for (int i = 0; i < origem.Count; i++)
            {
                if (!remover.Contains(origem[i])) resultado.Add(origem[i]);
            }
            return resultado;
        }

        /// <summary>
        /// Order is ignored, so {3, 5} equals {5, 3}. Counts must match first, then each element of
        /// a is looked up in b. The lists are expected to hold no repeats, as NormalizarIds returns
        /// them.
        /// </summary>
        private static bool ConjuntosIguais(List<int> a, List<int> b)
        {
            if (a.Count != b.Count) return false;
            for (int i = 0; i < a.Count; i++)
            {
                if (!b.Contains(a[i])) return false;
            }
            return true;
        }

        /// <summary>
        /// A null dictionary or a missing key both give null.
        /// </summary>
        private static string ObterJustificativa(IDictionary<int, string> justificativas, int idGrupo)
        {
            string texto;
            return justificativas != null && justificativas.TryGetValue(idGrupo, out texto) ? texto : null;
        }

        /// <summary>
        /// Works in three steps: an unlocked read of the ids that link the responsibility to its
        /// group, cycle, file, process and company; locking those rows in the global order; and
        /// only then reading the states. A decision based on the returned context therefore sees
        /// values no other transaction can change before commit.
        /// </summary>
        private ContextoDecisao BloquearContextoDaResponsabilidade(
            NpgsqlConnection conexao, NpgsqlTransaction transacao, int idResponsabilidade)
        {
            int idProcesso, idCiclo, idArquivo, idGrupo, idEmpresa;
            using (NpgsqlCommand comando = new NpgsqlCommand(@"
 SELECT p.id_arquivo_aprovacao_processo, c.id_arquivo_aprovacao_ciclo,
        c.aac_fk_id_arquivo, g.id_arquivo_aprovacao_grupo, p.aap_fk_id_company
   FROM public.arquivo_aprovacao_responsabilidade r
   JOIN public.arquivo_aprovacao_grupo g ON g.id_arquivo_aprovacao_grupo = r.aar_fk_id_grupo
   JOIN public.arquivo_aprovacao_ciclo c ON c.id_arquivo_aprovacao_ciclo = g.aag_fk_id_ciclo
   JOIN public.arquivo_aprovacao_processo p ON p.id_arquivo_aprovacao_processo = c.aac_fk_id_processo
  WHERE r.id_arquivo_aprovacao_responsabilidade = @id", conexao))
            {
                comando.Transaction = transacao;
                comando.Parameters.Add(new NpgsqlParameter("@id", idResponsabilidade));
                using (NpgsqlDataReader leitor = comando.ExecuteReader())
                {
                    // An unknown responsibility returns null before any lock is taken.
                    if (!leitor.Read()) return null;
                    idProcesso = leitor.GetInt32(leitor.GetOrdinal("id_arquivo_aprovacao_processo"));
                    idCiclo = leitor.GetInt32(leitor.GetOrdinal("id_arquivo_aprovacao_ciclo"));
                    idArquivo = leitor.GetInt32(leitor.GetOrdinal("aac_fk_id_arquivo"));
                    idGrupo = leitor.GetInt32(leitor.GetOrdinal("id_arquivo_aprovacao_grupo"));
                    idEmpresa = leitor.GetInt32(leitor.GetOrdinal("aap_fk_id_company"));
                }
            }

            // Ordem global pai -> filho para nao criar ciclo de deadlock.
            AplicarOrdemGlobalDeBloqueio(conexao, transacao, idProcesso, idCiclo, idArquivo);

            ContextoDecisao contexto = new ContextoDecisao();
            contexto.IdProcesso = idProcesso;
            contexto.IdCiclo = idCiclo;
            contexto.IdArquivo = idArquivo;
            contexto.IdGrupo = idGrupo;
            contexto.IdEmpresa = idEmpresa;
            contexto.IdResponsabilidade = idResponsabilidade;
            // States are read after the locks rather than in the first query, so they include
            // changes committed by any transaction that held these rows before.
            LerEstadosDoContexto(conexao, transacao, contexto);
            return contexto;
        }

        /// <summary>
        /// Lock order is process, cycle, file, the cycle's groups, then the cycle's
        /// responsibilities. A path that locks the same rows in the same order cannot deadlock with
        /// this one. The selected values are discarded; only the locks matter, and they are held
        /// until the caller's transaction ends.
        /// </summary>
        private void AplicarOrdemGlobalDeBloqueio(
            NpgsqlConnection conexao, NpgsqlTransaction transacao,
            int idProcesso, int idCiclo, int idArquivo)
        {
            ExecutarComando(conexao, transacao, @"
 SELECT 1 FROM public.arquivo_aprovacao_processo
  WHERE id_arquivo_aprovacao_processo = @id FOR UPDATE",
                new NpgsqlParameter("@id", idProcesso));

            ExecutarComando(conexao, transacao, @"
 SELECT 1 FROM public.arquivo_aprovacao_ciclo
  WHERE id_arquivo_aprovacao_ciclo = @id FOR UPDATE",
                new NpgsqlParameter("@id", idCiclo));

            ExecutarComando(conexao, transacao, @"
 SELECT 1 FROM public.arquivo WHERE id_arquivo = @id FOR UPDATE",
                new NpgsqlParameter("@id", idArquivo));

            // ORDER BY makes every transaction lock the group rows in the same id sequence.
            ExecutarComando(conexao, transacao, @"
 SELECT id_arquivo_aprovacao_grupo
   FROM public.arquivo_aprovacao_grupo
  WHERE aag_fk_id_ciclo = @id
  ORDER BY id_arquivo_aprovacao_grupo
    FOR UPDATE",
                new NpgsqlParameter("@id", idCiclo));

            // FOR UPDATE OF r locks only the responsibility rows; the joined groups were already
            // locked in the step above.
            ExecutarComando(conexao, transacao, @"
 SELECT r.id_arquivo_aprovacao_responsabilidade
   FROM public.arquivo_aprovacao_responsabilidade r
   JOIN public.arquivo_aprovacao_grupo g
     ON g.id_arquivo_aprovacao_grupo = r.aar_fk_id_grupo
  WHERE g.aag_fk_id_ciclo = @id
  ORDER BY r.id_arquivo_aprovacao_responsabilidade
    FOR UPDATE OF r",
                new NpgsqlParameter("@id", idCiclo));
        }

        /// <summary>
        /// Fills the state fields of a context whose ids are already set.
        /// </summary>
        private void LerEstadosDoContexto(
            NpgsqlConnection conexao, NpgsqlTransaction transacao, ContextoDecisao contexto)
        {
            using (NpgsqlCommand comando = new NpgsqlCommand(@"
 SELECT r.aar_estado, r.aar_nivel, r.aar_fk_id_usuario,
        c.aac_estado AS estado_ciclo, p.aap_estado AS estado_processo
   FROM public.arquivo_aprovacao_responsabilidade r
   JOIN public.arquivo_aprovacao_grupo g ON g.id_arquivo_aprovacao_grupo = r.aar_fk_id_grupo
   JOIN public.arquivo_aprovacao_ciclo c ON c.id_arquivo_aprovacao_ciclo = g.aag_fk_id_ciclo
   JOIN public.arquivo_aprovacao_processo p ON p.id_arquivo_aprovacao_processo = c.aac_fk_id_processo
  WHERE r.id_arquivo_aprovacao_responsabilidade = @id", conexao))
            {
                comando.Transaction = transacao;
                comando.Parameters.Add(new NpgsqlParameter("@id", contexto.IdResponsabilidade));
                using (NpgsqlDataReader leitor = comando.ExecuteReader())
                {
                    // If the responsibility row is gone, the context keeps its ids and default
                    // states.
                    if (!leitor.Read()) return;
                    contexto.EstadoResponsabilidade = AprovacaoTextos.ParaResponsabilidade(
                        TextoOuVazio(leitor, leitor.GetOrdinal("aar_estado")));
                    contexto.NivelResponsabilidade = leitor.GetInt32(leitor.GetOrdinal("aar_nivel"));
                    contexto.IdUsuarioResponsavel = leitor.GetInt32(leitor.GetOrdinal("aar_fk_id_usuario"));
                    contexto.EstadoCiclo = AprovacaoTextos.ParaCiclo(
                        TextoOuVazio(leitor, leitor.GetOrdinal("estado_ciclo")));
                    contexto.EstadoProcesso = AprovacaoTextos.ParaProcesso(
                        TextoOuVazio(leitor, leitor.GetOrdinal("estado_processo")));
                }
            }
        }

        /// <summary>
        /// Locks only the process row, returning null when the id does not exist.
        /// </summary>
        private ContextoProcesso BloquearProcesso(
            NpgsqlConnection conexao, NpgsqlTransaction transacao, int idProcesso)
        {
            using (NpgsqlCommand comando = new NpgsqlCommand(@"
 SELECT id_arquivo_aprovacao_processo, aap_estado, aap_fk_id_solicitante, aap_fk_id_company
   FROM public.arquivo_aprovacao_processo
  WHERE id_arquivo_aprovacao_processo = @id FOR UPDATE", conexao))
            {
                comando.Transaction = transacao;
                comando.Parameters.Add(new NpgsqlParameter("@id", idProcesso));
                using (NpgsqlDataReader leitor = comando.ExecuteReader())
                {
                    if (!leitor.Read()) return null;
                    return new ContextoProcesso
                    {
                        IdProcesso = leitor.GetInt32(leitor.GetOrdinal("id_arquivo_aprovacao_processo")),
                        Estado = AprovacaoTextos.ParaProcesso(TextoOuVazio(leitor, leitor.GetOrdinal("aap_estado"))),
                        IdSolicitante = leitor.GetInt32(leitor.GetOrdinal("aap_fk_id_solicitante")),
                        IdEmpresa = leitor.GetInt32(leitor.GetOrdinal("aap_fk_id_company"))
                    };
                }
            }
        }

        /// <summary>
        /// Locks process, cycle and file in that order but not the cycle's groups or
        /// responsibilities. Returns null when the cycle does not exist.
        /// </summary>
        private ContextoCiclo BloquearCicloEProcesso(
            NpgsqlConnection conexao, NpgsqlTransaction transacao, int idCiclo)
        {
            // Its result is ignored; the statement exists to lock the parent process before the
            // cycle. For an unknown cycle the subquery yields NULL and no row is locked.
            ExecutarEscalar(conexao, transacao, @"
 SELECT 1 FROM public.arquivo_aprovacao_processo
  WHERE id_arquivo_aprovacao_processo =
        (SELECT aac_fk_id_processo FROM public.arquivo_aprovacao_ciclo
          WHERE id_arquivo_aprovacao_ciclo = @id) FOR UPDATE",
                new NpgsqlParameter("@id", idCiclo));
            ContextoCiclo contexto = null;
            using (NpgsqlCommand comando = new NpgsqlCommand(@"
 SELECT c.id_arquivo_aprovacao_ciclo, c.aac_fk_id_processo, c.aac_fk_id_arquivo,
        c.aac_numero_ciclo, c.aac_estado, c.aac_nome_remoto_snapshot, c.aac_hash_sha256,
        c.aac_resposta, c.aac_data_armazenamento, c.aac_revisao_snapshot, c.aac_fk_id_criador,
        p.aap_fk_id_solicitante, p.aap_fk_id_company
   FROM public.arquivo_aprovacao_ciclo c
   JOIN public.arquivo_aprovacao_processo p
     ON p.id_arquivo_aprovacao_processo = c.aac_fk_id_processo
  WHERE c.id_arquivo_aprovacao_ciclo = @id
    FOR UPDATE OF c", conexao))
            {
                comando.Transaction = transacao;
                comando.Parameters.Add(new NpgsqlParameter("@id", idCiclo));
                using (NpgsqlDataReader leitor = comando.ExecuteReader())
                {
                    if (!leitor.Read()) return null;
                    contexto = new ContextoCiclo
                    {
                        IdCiclo = leitor.GetInt32(leitor.GetOrdinal("id_arquivo_aprovacao_ciclo")),
                        IdProcesso = leitor.GetInt32(leitor.GetOrdinal("aac_fk_id_processo")),
                        IdArquivo = leitor.GetInt32(leitor.GetOrdinal("aac_fk_id_arquivo")),
                        NumeroCiclo = leitor.GetInt32(leitor.GetOrdinal("aac_numero_ciclo")),
                        Estado = AprovacaoTextos.ParaCiclo(TextoOuVazio(leitor, leitor.GetOrdinal("aac_estado"))),
                        NomeRemoto = TextoOuVazio(leitor, leitor.GetOrdinal("aac_nome_remoto_snapshot")),
                        Hash = TextoOuVazio(leitor, leitor.GetOrdinal("aac_hash_sha256")),
                        Resposta = TextoOuVazio(leitor, leitor.GetOrdinal("aac_resposta")),
                        Revisao = TextoOuVazio(leitor, leitor.GetOrdinal("aac_revisao_snapshot")),
                        IdCriador = leitor.GetInt32(leitor.GetOrdinal("aac_fk_id_criador")),
                        IdSolicitante = leitor.GetInt32(leitor.GetOrdinal("aap_fk_id_solicitante")),
                        IdEmpresa = leitor.GetInt32(leitor.GetOrdinal("aap_fk_id_company")),
                        DataArmazenamento = DataOuNulo(leitor, leitor.GetOrdinal("aac_data_armazenamento"))
                    };
                }
            }
            // Trava tambem o arquivo com lock, dentro da ordem pai -> filho.
            ExecutarEscalar(conexao, transacao, @"
 SELECT 1 FROM public.arquivo WHERE id_arquivo = @id FOR UPDATE",
                new NpgsqlParameter("@id", contexto.IdArquivo));
            // The file row locked just above is the last lock taken, after process and cycle.
            return contexto;
        }

        /// <summary>
        /// The cycle id comes from an unlocked read of the open states AGUARDANDO_ARMAZENAMENTO,
        /// PREPARADO and ATIVO. The Estado in the returned context is read again under lock in
        /// BloquearCicloEProcesso, so callers can re-check it. Returns null when no cycle is open.
        /// </summary>
        private ContextoCiclo BloquearCicloAbertoDoProcesso(
            NpgsqlConnection conexao, NpgsqlTransaction transacao, int idProcesso)
        {
            object idCiclo = ExecutarEscalar(conexao, transacao, @"
 SELECT id_arquivo_aprovacao_ciclo FROM public.arquivo_aprovacao_ciclo
  WHERE aac_fk_id_processo = @idProcesso
    AND aac_estado IN ('AGUARDANDO_ARMAZENAMENTO','PREPARADO','ATIVO')",
                new NpgsqlParameter("@idProcesso", idProcesso));
            if (idCiclo == null || idCiclo == DBNull.Value) return null;
            return BloquearCicloEProcesso(conexao, transacao, Convert.ToInt32(idCiclo));
        }

        /// <summary>
        /// Records an interaction where cycle and responsibility are optional; a null id is sent as
        /// DBNull so the column stores NULL.
        /// </summary>
        private void InserirInteracao(
            NpgsqlConnection conexao, NpgsqlTransaction transacao,
            int idProcesso, int? idCiclo, int? idResponsabilidade,
            TipoInteracaoAprovacao tipo, string texto, int idUsuario)
        {
            ExecutarComando(conexao, transacao, @"
 INSERT INTO public.arquivo_aprovacao_interacao
 (aai_fk_id_processo, aai_fk_id_ciclo, aai_fk_id_responsabilidade,
  aai_tipo, aai_texto, aai_fk_id_usuario)
 VALUES (@idProcesso, @idCiclo, @idResponsabilidade, @tipo, @texto, @idUsuario)",
                new NpgsqlParameter("@idProcesso", idProcesso),
                new NpgsqlParameter("@idCiclo", idCiclo.HasValue ? (object)idCiclo.Value : DBNull.Value),
                new NpgsqlParameter("@idResponsabilidade", idResponsabilidade.HasValue ? (object)idResponsabilidade.Value : DBNull.Value),
                new NpgsqlParameter("@tipo", AprovacaoTextos.De(tipo)),
                new NpgsqlParameter("@texto", texto ?? string.Empty),
                new NpgsqlParameter("@idUsuario", idUsuario));
        }

        /// <summary>
        /// Counts how many interactions of one type were recorded for the cycle; the type is
        /// compared as the text from AprovacaoTextos.De.
        /// </summary>
        private int ContarInteracoes(
            NpgsqlConnection conexao, NpgsqlTransaction transacao,
            int idCiclo, TipoInteracaoAprovacao tipo)
        {
            return Convert.ToInt32(ExecutarEscalar(conexao, transacao, @"
 SELECT COUNT(*) FROM public.arquivo_aprovacao_interacao
  WHERE aai_fk_id_ciclo = @idCiclo AND aai_tipo = @tipo",
                new NpgsqlParameter("@idCiclo", idCiclo),
                new NpgsqlParameter("@tipo", AprovacaoTextos.De(tipo))));
        }

        /// <summary>
        /// Picks the OBSERVADO cycle with the highest aac_numero_ciclo; 0 when the process has
        /// none.
        /// </summary>
        private int ObterUltimoCicloObservado(
            NpgsqlConnection conexao, NpgsqlTransaction transacao, int idProcesso)
        {
            object id = ExecutarEscalar(conexao, transacao, @"
 SELECT id_arquivo_aprovacao_ciclo FROM public.arquivo_aprovacao_ciclo
  WHERE aac_fk_id_processo = @idProcesso AND aac_estado = 'OBSERVADO'
  ORDER BY aac_numero_ciclo DESC LIMIT 1",
                new NpgsqlParameter("@idProcesso", idProcesso));
            return (id == null || id == DBNull.Value) ? 0 : Convert.ToInt32(id);
        }

        /// <summary>
        /// The name is the upload value, an underscore and the file name, trimmed: "k1" and
        /// "plano.pdf " give "k1_plano.pdf".
        /// </summary>
        private string ObterNomeRemotoEsperado(
            NpgsqlConnection conexao, NpgsqlTransaction transacao, int idArquivo)
        {
            using (NpgsqlCommand comando = new NpgsqlCommand(@"
 SELECT COALESCE(arquivo_upload_crypto,'') AS crypto, COALESCE(arquivo_nome_arquivo,'') AS nome
   FROM public.arquivo WHERE id_arquivo = @id", conexao))
            {
                comando.Transaction = transacao;
                comando.Parameters.Add(new NpgsqlParameter("@id", idArquivo));
                using (NpgsqlDataReader leitor = comando.ExecuteReader())
                {
                    if (!leitor.Read()) return string.Empty;
                    string crypto = TextoOuVazio(leitor, leitor.GetOrdinal("crypto"));
                    string nome = TextoOuVazio(leitor, leitor.GetOrdinal("nome"));
                    // COALESCE turns NULL columns into '', so an empty string is returned if
                    // either part is NULL or empty, and for an unknown file.
                    return (crypto.Length == 0 || nome.Length == 0) ? string.Empty : (crypto + "_" + nome).Trim();
                }
            }
        }

        /// <summary>
        /// This and the following checks pass a null transaction, so they take no locks and see
        /// only committed data.
        /// </summary>
        private bool ExisteCicloAberto(NpgsqlConnection conexao, int idProcesso)
        {
            return Convert.ToInt32(ExecutarEscalar(conexao, null, @"
 SELECT COUNT(*) FROM public.arquivo_aprovacao_ciclo
  WHERE aac_fk_id_processo = @idProcesso
    AND aac_estado IN ('AGUARDANDO_ARMAZENAMENTO','PREPARADO','ATIVO')",
                new NpgsqlParameter("@idProcesso", idProcesso))) > 0;
        }

        /// <summary>
        /// True when any process names this one as its origin.
        /// </summary>
        private bool ProcessoJaTemSucessor(NpgsqlConnection conexao, int idProcesso)
        {
            return Convert.ToInt32(ExecutarEscalar(conexao, null, @"
 SELECT COUNT(*) FROM public.arquivo_aprovacao_processo
  WHERE aap_fk_id_processo_origem = @idProcesso",
                new NpgsqlParameter("@idProcesso", idProcesso))) > 0;
        }

        /// <summary>
        /// Compares against the database clock. For a cycle created 45 minutes ago, the result is
        /// true for any LIMIAR_ABANDONO_PREPARACAO_MINUTOS of 45 or less. An unknown cycle counts 0
        /// and gives false.
        /// </summary>
        private bool LimiarDeAbandonoAtingido(NpgsqlConnection conexao, int idCiclo)
        {
            return Convert.ToInt32(ExecutarEscalar(conexao, null, @"
 SELECT COUNT(*) FROM public.arquivo_aprovacao_ciclo
  WHERE id_arquivo_aprovacao_ciclo = @idCiclo
    AND aac_data_criacao <= CURRENT_TIMESTAMP - (@limiarMinutos * INTERVAL '1 minute')",
                new NpgsqlParameter("@idCiclo", idCiclo),
                new NpgsqlParameter("@limiarMinutos", LIMIAR_ABANDONO_PREPARACAO_MINUTOS))) > 0;
        }

        /// <summary>
        /// True only when the user is the process's recorded requester; an unknown process gives
        /// false.
        /// </summary>
        private bool EhSolicitanteDoProcesso(NpgsqlConnection conexao, int idProcesso, int idUsuario)
        {
            return Convert.ToInt32(ExecutarEscalar(conexao, null, @"
 SELECT COUNT(*) FROM public.arquivo_aprovacao_processo
  WHERE id_arquivo_aprovacao_processo = @idProcesso AND aap_fk_id_solicitante = @idUsuario",
                new NpgsqlParameter("@idProcesso", idProcesso),
                new NpgsqlParameter("@idUsuario", idUsuario))) > 0;
        }

        public bool EhAdministradorDaCentral(int idUsuario, int idEmpresa)
        {
            // Holding mTravaOperacao serializes this call with others that use the same lock and
            // the shared connection.
            lock (mTravaOperacao)
            {
                try
                {
                    return EhAdministradorDaEmpresa(mConexion.getConexionPostgreSQL(), idUsuario, idEmpresa);
                }
                catch (Exception ex)
                {
                    // Any failure is logged and reported as false, so an error reads the same as
                    // not an administrator.
                    Class.ErroHelper.Registrar(ex, "Erro ao verificar o administrador da central de aprovacao");
                    return false;
                }
                finally
                {
                    // The connection is closed in finally, both after a result and after an error.
                    FecharConexao();
                }
            }
        }

        /// <summary>
        /// Runs the check with no transaction.
        /// </summary>
        private bool EhAdministradorDaEmpresa(
            NpgsqlConnection conexao, int idUsuario, int idEmpresa)
        {
            return EhAdministradorDaEmpresa(conexao, null, idUsuario, idEmpresa);
        }

        /// <summary>
        /// The user must belong to the company and not be deleted, with a NULL lp_excluir counted
        /// as 0. Admin rights come either from the user's own flag or from an access group of the
        /// same company with ga_ref_admin = 1 and ga_excluir = 0. A NULL ga_excluir fails that
        /// equality, so such a group grants nothing.
        /// </summary>
        private bool EhAdministradorDaEmpresa(
            NpgsqlConnection conexao, NpgsqlTransaction transacao,
            int idUsuario, int idEmpresa)
        {
            return Convert.ToInt32(ExecutarEscalar(conexao, transacao, @"
 SELECT COUNT(*) FROM public.login_password lp
  WHERE lp.id_login_password = @idUsuario
    AND lp.lp_fk_id_company = @idEmpresa
    AND COALESCE(lp.lp_excluir, 0) = 0
    AND (lp.lp_is_administrador = 1
         OR EXISTS (SELECT 1 FROM public.grupo_acesso ga
                     WHERE ga.id_grupo_acesso = lp.lp_fk_id_grupo_acesso
                       AND ga.ga_fk_id_company = @idEmpresa
                       AND ga.ga_ref_admin = 1
                       AND ga.ga_excluir = 0))",
                new NpgsqlParameter("@idUsuario", idUsuario),
                new NpgsqlParameter("@idEmpresa", idEmpresa))) > 0;
        }
    }
}
