/*
 * Reads the newest row of sia_controle_versao into an immutable snapshot and decides from it
 * whether this installation may take the silent update now. Carregar builds the snapshot. It
 * returns the shared NaoAtualizar instance instead on a managed machine, an empty table, a
 * rejected feed URL or any database error. CarregarComTimeout runs Carregar on a worker task and
 * caps how long the caller waits. PermiteAtualizarAgora then applies the kill switch, the target
 * version and the rollout percentage, placing the machine in a stable cohort derived by hashing
 * instalacao.id with the target version.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Npgsql;
using System.Data;
using LANLENOR.BD;

namespace LANLENOR.Class
{
    /// <summary>
    /// Instantanea da sia_controle_versao no momento da consulta. Nao e cache:
    /// alterar scv_url_feed no banco reflete na proxima chamada.
    /// </summary>
    public sealed class AtualizacaoPolitica
    {
        /// <summary>
        /// Shared instance for every negative decision: Valida stays false, so
        /// PermiteAtualizarAgora returns false for it, and its UrlFeed and Canal are null.
        /// </summary>
        public static readonly AtualizacaoPolitica NaoAtualizar = new AtualizacaoPolitica();

        private AtualizacaoPolitica()
        {
            // Padrao deliberadamente conservador: qualquer falha de leitura,
            // tabela vazia/ausente ou URL suspeita vira NaoAtualizar.
            Valida = false;
        }

        /// <summary>False quando nao foi possivel construir uma decisao valida.</summary>
        public bool Valida { get; private set; }

        /// <summary>
        /// SilenciosaLigada is true only when the column text parses to exactly 1, and
        /// PercentualRollout is always clamped to 0..100 by Carregar.
        /// </summary>
        public bool SilenciosaLigada { get; private set; }
        public int PercentualRollout { get; private set; }
        public string Canal { get; private set; }
        public string VersaoAlvo { get; private set; }
        public string UrlFeed { get; private set; }
        public DateTime? AplicarAteUtc { get; private set; }

        /// <summary>
        /// Le scv_url_feed, scv_versao_alvo, scv_atualizacao_silenciosa,
        /// scv_percentual_rollout, scv_canal e scv_aplicar_ate_utc do registro
        /// mais recente de sia_controle_versao. Falha de consulta, tabela vazia
        /// ou URL mal formada retornam NaoAtualizar (sem exceção para o usuário).
        ///
        /// SEGURANÇA: URL inválida -> NaoAtualizar (log em ValidarUrlFeed).
        /// DEGRADAÇÃO: 42P01/42703/erro geral -> NaoAtualizar.
        /// </summary>
        public static AtualizacaoPolitica Carregar()
        {
            // Declared outside the try so the finally block can close it on every exit, including
            // the early returns.
            ConexionNpgsqlPostgreControle conexao = null;
            try
            {
                // Checked before opening any connection, so a managed machine never touches the
                // control database.
                if (AtualizacaoAmbiente.AtualizacaoGerenciadaExternamente)
                {
                    AtualizacaoLog.Registrar("maquina managed; politica nao consultada (D4)");
                    return NaoAtualizar;
                }

                conexao = new ConexionNpgsqlPostgreControle();
                // Each column except aplicar_ate is cast to text and wrapped in COALESCE, so
                // GetString never meets a NULL and the numeric fields are parsed later by
                // LerInteiro. Ordering by id descending with LIMIT 1 makes the newest row the only
                // one that counts.
                Npgsql.NpgsqlCommand comando = new Npgsql.NpgsqlCommand(
                    "SELECT " +
                    "COALESCE(scv_url_feed::text, '')               AS url_feed, " +
                    "COALESCE(scv_versao_alvo::text, '')            AS versao_alvo, " +
                    "COALESCE(scv_atualizacao_silenciosa::text, '0') AS silenciosa, " +
                    "COALESCE(scv_percentual_rollout::text, '0')     AS rollout, " +
                    "COALESCE(scv_canal::text, 'estavel')            AS canal, " +
                    "scv_aplicar_ate_utc                             AS aplicar_ate " +
                    "FROM sia_controle_versao " +
                    "ORDER BY id_sia_controle_versao DESC " +
                    "LIMIT 1",
                    conexao.getConexionPostgreControle());
                // CommandTimeout is in seconds, so a slow server fails the query after 5 s and
                // lands in the general catch.
                comando.CommandTimeout = 5;

                using (Npgsql.NpgsqlDataReader leitor = comando.ExecuteReader(CommandBehavior.Default))
                {
                    if (!leitor.Read())
                    {
                        AtualizacaoLog.Registrar(
                            "sia_controle_versao vazia; nao atualizar");
                        return NaoAtualizar;
                    }
                    AtualizacaoPolitica p = new AtualizacaoPolitica();
                    // An empty or whitespace scv_url_feed is replaced by UrlFeedFallback, which
                    // still has to pass ValidarUrlFeed and its host allowlist.
                    string urlBanco = leitor.GetString(leitor.GetOrdinal("url_feed"));
                    if (string.IsNullOrWhiteSpace(urlBanco))
                    {
                        urlBanco = AtualizacaoAmbiente.UrlFeedFallback;
                            AtualizacaoLog.Registrar(
                                "scv_url_feed vazia; usando fallback do binario");
                        }
                        if (!AtualizacaoAmbiente.ValidarUrlFeed(urlBanco))
                        {
                            return NaoAtualizar;
                        }
                        p.UrlFeed = urlBanco.Trim();
                    p.VersaoAlvo = leitor.GetString(leitor.GetOrdinal("versao_alvo")).Trim();
                    // Example: rollout text '150' parses to 150 and is clamped to 100, while 'abc'
                    // or NULL falls back to 0, which later blocks the update.
                    p.SilenciosaLigada = LerInteiro(leitor, "silenciosa", 0) == 1;
                    p.PercentualRollout = Limitar(LerInteiro(leitor, "rollout", 0), 0, 100);
                    // ResolverCanal turns an unknown value, or 'beta' without local authorization,
                    // into 'estavel'.
                    p.Canal = AtualizacaoAmbiente.ResolverCanal(leitor.GetString(leitor.GetOrdinal("canal")));
                    int colAplica = leitor.GetOrdinal("aplicar_ate");
                    if (!leitor.IsDBNull(colAplica))
                    {
                        p.AplicarAteUtc = leitor.GetDateTime(colAplica);
                    }
                    // Valida becomes true only after every field has been read; an exception
                    // before this point leaves p unreturned and yields NaoAtualizar instead.
                    p.Valida = true;
                    AtualizacaoLog.Registrar(string.Format(
                        "politica lida: silenciosa={0} alvo={1} canal={2} rollout={3}% feed={4}",
                        p.SilenciosaLigada,
                        string.IsNullOrEmpty(p.VersaoAlvo) ? "(nenhuma)" : p.VersaoAlvo,
                        p.Canal,
                        p.PercentualRollout,
                        p.UrlFeed));
                    return p;
                }
            }
            catch (PostgresException ex) when (ex.SqlState == PostgresErrorCodes.UndefinedColumn)
            {
                // UndefinedColumn (42703) means the table exists but lacks the auto-update
                // columns, so it is logged apart from a missing table.
                AtualizacaoLog.Registrar(
                    "colunas de auto-update ausentes em sia_controle_versao (DDL_AUTO_UPDATE_VELOPACK.sql nao executado). Atualizacao automatica desligada.");
                return NaoAtualizar;
            }
            catch (PostgresException ex) when (ex.SqlState == PostgresErrorCodes.UndefinedTable)
            {
                AtualizacaoLog.Registrar("tabela sia_controle_versao inacessivel: " + ex.SqlState);
                return NaoAtualizar;
            }
            catch (Exception ex)
            {
                AtualizacaoLog.Registrar("falha ao ler a politica de atualizacao", ex);
                return NaoAtualizar;
            }
            finally
            {
                if (conexao != null)
                {
                    try { conexao.closeConexionPostgreControle(); }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Versão segura para encerramento real: teto duro de milissegundos.
        /// </summary>
        public static AtualizacaoPolitica CarregarComTimeout(int milissegundos)
        {
            try
            {
                // Carregar runs on a pool thread so the caller can stop waiting. When Wait times
                // out, the task keeps running in the background and its result is discarded.
                Task<AtualizacaoPolitica> tarefa = Task.Run(() => Carregar());
                if (!tarefa.Wait(milissegundos))
                {
                    AtualizacaoLog.Registrar(string.Format(
                        "politica nao respondeu em {0} ms; nao atualizar e nao atrasar o fechamento",
                        milissegundos));
                    return NaoAtualizar;
                }
                // Every return path in Carregar yields an instance, and the coalesce keeps this
                // result non-null in any case.
                return tarefa.Result ?? NaoAtualizar;
            }
            catch (Exception ex)
            {
                AtualizacaoLog.Registrar("falha ao ler a politica com timeout", ex);
                return NaoAtualizar;
            }
        }

        /// <summary>
        /// True somente se a politica existe, a URL e valida, o kill switch esta
        /// ligado, ha versao alvo, percentual maior que zero e este PC esta dentro
        /// da coorte deterministica. Decisao deterministica: mesmo
        /// instalacao.id + mesma versao_alvo sempre cai na mesma fatia.
        /// </summary>
        public bool PermiteAtualizarAgora()
        {
            try
            {
                // Cheap flag tests run first, so the instalacao.id file is only touched when the
                // rollout is strictly between 0 and 100.
                if (!Valida)
                {
                    return false;
                }
                if (!SilenciosaLigada)
                {
                    AtualizacaoLog.Registrar("kill switch desligado (scv_atualizacao_silenciosa=0)");
                    return false;
                }
                if (string.IsNullOrWhiteSpace(VersaoAlvo))
                {
                    AtualizacaoLog.Registrar("sem scv_versao_alvo definida; nao atualizar (D1)");
                    return false;
                }
                if (PercentualRollout <= 0)
                {
                    AtualizacaoLog.Registrar("rollout em 0%; esta instalacao nao entra ainda");
                    return false;
                }
                if (PercentualRollout >= 100)
                {
                    return true;
                }

                string idInstalacao = AtualizacaoInstalacaoId.Obter();
                // Without an ID the cohort cannot be computed, so the machine stays out rather
                // than joining every partial rollout.
                if (string.IsNullOrEmpty(idInstalacao))
                {
                    AtualizacaoLog.Registrar("sem instalacao.id; fora da coorte por seguranca");
                    return false;
                }
                // VersaoAlvo is part of the key, so each new target version reshuffles which
                // machines fall into the first slices.
                int coorte = CalcularCoorte(idInstalacao + "|" + VersaoAlvo);
                // The cohort lies in 0..99. With rollout 30, the values 0 to 29 are inside, which
                // covers about 30% of installations.
                bool dentro = coorte < PercentualRollout;
                AtualizacaoLog.Registrar(string.Format(
                    "coorte={0} rollout={1}% -> {2}",
                    coorte, PercentualRollout, dentro ? "dentro" : "fora"));
                return dentro;
            }
            catch (Exception ex)
            {
                AtualizacaoLog.Registrar("falha ao avaliar a politica; nao atualizar", ex);
                return false;
            }
        }

        private static int CalcularCoorte(string chave)
        {
            using (SHA256 sha = SHA256.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(chave));
                // The first four hash bytes are read big-endian as an unsigned 32-bit value and
                // reduced modulo 100. For example, a value of 291 gives cohort 91. Working in uint
                // keeps the shifted hash[0] from making the number negative.
                return (int)((((uint)hash[0]) << 24 | ((uint)hash[1]) << 16 | ((uint)hash[2]) << 8 | hash[3]) % 100);
            }
        }

        private static int LerInteiro(NpgsqlDataReader leitor, string coluna, int padrao)
        {
            try
            {
                int indice = leitor.GetOrdinal(coluna);
                if (leitor.IsDBNull(indice))
                {
                    return padrao;
                }
                int valor;
                // The value arrives as text from the query, so it is parsed here; a parse failure
                // or any read error returns padrao instead of throwing.
                if (int.TryParse(leitor.GetString(indice).Trim(), out valor))
                {
                    return valor;
                }
                return padrao;
            }
            catch
            {
                return padrao;
            }
        }

        private static int Limitar(int valor, int minimo, int maximo)
        {
            if (valor < minimo) return minimo;
            if (valor > maximo) return maximo;
            return valor;
        }
    }
}
