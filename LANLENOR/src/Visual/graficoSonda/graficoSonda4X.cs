/*
 * Loads probe readings from PostgreSQL for a time window and drives the chart form's load state,
 * date filter, grouping toggles and line ordering. CarregarFiltroEmSegundoPlano4X runs the query
 * on the thread pool. A generation counter and a cancellation token discard stale results, and the
 * result is then applied on the UI thread as a fixed sequence of ExecutarPasso4X steps.
 * ConsultarDetalhesJanela4X groups detail requests so that requests sharing a window and step run
 * one query over one shared connection. Every query is built by ComandoJanela4X, gets its
 * timestamps from AcrescentarHorario4X and hands rows to a callback through Executar4X. Aggregated
 * reads pick a stored bar resolution from V4X_RESOLUCOES_BARRA and fall back to bucketing raw
 * readings when none fits.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Npgsql;
using NpgsqlTypes;
using LANLENOR.BD;
using LANLENOR.Class;

namespace LANLENOR.Visual.graficoSonda
{
    public partial class graficoSonda : Form, IFormularioTraduzivel
    {
        // ----- O trabalho em segundo plano. -----

        private static Dictionary<string, DetalheLeituras4X> ConsultarDetalhesJanela4X(List<PedidoDetalhe4X> pedidos, int empresa,
                                                                 CancellationToken cancela)
        {
            // Keyed by each request's Chave, not by probe, so several requests for the same probe
            // each get an entry; the ordinal comparer matches keys character for character.
            var resultado = new Dictionary<string, DetalheLeituras4X>(StringComparer.Ordinal);
            // Declared outside the try so the finally block can close it whether the loop
            // finishes, fails or is cancelled.
            ConexionNpgsqlPostgreSQL conexao = null;
            try
            {
                conexao = new ConexionNpgsqlPostgreSQL();
                NpgsqlConnection conn = conexao.getConexionPostgreSQL();
                // The group key is the mode and step, then the window start and end in ticks. Raw
                // requests use "c" and ignore Passo; aggregated ones use "a" plus the step's
                // ticks. For example, two aggregated requests with a 60 s step over the same
                // window fall into one group and cost one query.
                foreach (var grupo in pedidos.GroupBy(p => (p.Cru ? "c" : "a" + p.Passo.Ticks.ToString(CultureInfo.InvariantCulture)) +
                                                           "|" + p.De.Ticks.ToString(CultureInfo.InvariantCulture) +
                                                           "|" + p.Ate.Ticks.ToString(CultureInfo.InvariantCulture)))
                {
                    // All members of a group share mode, step and window by construction, so the
                    // first one supplies them for the query.
                    PedidoDetalhe4X modelo = grupo.First();
                    // Duplicate probe ids are removed so each probe is sent once in the text[]
                    // parameter even when several requests ask for it.
                    string[] sondas = grupo.Select(p => p.IdSonda).Distinct(StringComparer.Ordinal).ToArray();
                    Dictionary<string, DetalheLeituras4X> destino = new Dictionary<string, DetalheLeituras4X>(StringComparer.Ordinal);
                    foreach (string idSonda in sondas)
                    {
                        destino[idSonda] = new DetalheLeituras4X { De = modelo.De, Ate = modelo.Ate, Tempos = new List<DateTime>(), Valores = new List<double>() };
                    }

                    if (modelo.Cru)
                    {
                        CargaLeituras4X carga = new CargaLeituras4X();
                        // Only carga.PorSonda is read afterwards; the combined Tempos/Desgastes
                        // lists that LerCrusJanela4X also fills are not used on this path.
                        LerCrusJanela4X(conn, sondas, empresa, modelo.De, modelo.Ate, cancela, carga);
                        foreach (KeyValuePair<string, Tuple<string, List<DateTime>, List<double>>> caso in carga.PorSonda)
                        {
                            DetalheLeituras4X d;
                            // Rows for probes outside this group are ignored.
                            if (destino.TryGetValue(caso.Key, out d))
                            {
                                d.Tempos.AddRange(caso.Value.Item2);
                                d.Valores.AddRange(caso.Value.Item3);
                            }
                        }
                    }
                    else
                    {
                        Dictionary<string, List<FaixaLeitura4X>> faixas = new Dictionary<string, List<FaixaLeitura4X>>(StringComparer.Ordinal);
                        // The window start doubles as the bucket origin, so date_bin buckets line
                        // up with the start of the requested window. Names are not collected,
                        // because a null dictionary is passed.
                        LerFaixasJanela4X(conn, sondas, empresa, modelo.De, modelo.Ate, modelo.Passo, modelo.De,
                                          cancela, faixas, null);
                        foreach (KeyValuePair<string, List<FaixaLeitura4X>> par in faixas)
                        {
                            DetalheLeituras4X d;
                            if (destino.TryGetValue(par.Key, out d))
                            {
                                foreach (FaixaLeitura4X f in par.Value)
                                {
                                    AcrescentarPontosDaFaixa4X(f, d.Tempos, d.Valores);
                                }
                            }
                        }
                    }
                    // Each request in the group gets the detail object built for its probe.
                    foreach (PedidoDetalhe4X pedido in grupo)
                    {
                        // Requests for the same probe within a group receive the same
                        // DetalheLeituras4X instance, so changing one changes them all.
                        resultado[pedido.Chave] = destino[pedido.IdSonda];
                    }
                }
            }
            catch (Exception) when (cancela.IsCancellationRequested)
            {
                // While cancellation is requested, any failure (for example, the connection
                // breaking off mid-read) surfaces as OperationCanceledException on that token.
                // Other exceptions propagate unchanged.
                throw new OperationCanceledException(cancela);
            }
            finally
            {
                if (conexao != null)
                {
                    conexao.closeConexionPostgreSQL();
                }
            }
            return resultado;
        }

        private static NpgsqlCommand ComandoJanela4X(NpgsqlConnection conn, string sql, string[] sondas, int empresa)
        {
            // Window queries can scan many readings, so the timeout is raised to 120 seconds.
            NpgsqlCommand cmd = new NpgsqlCommand(sql, conn) { CommandTimeout = 120 };
            // Sent as a PostgreSQL text[] so the SQL can test membership with ANY(@sondas).
            cmd.Parameters.AddWithValue("@sondas", NpgsqlDbType.Array | NpgsqlDbType.Text, sondas);
            // Every query here requires @empresa > 0, so a zero or negative company yields no rows
            // at all rather than unfiltered data.
            cmd.Parameters.AddWithValue("@empresa", empresa);
            return cmd;
        }

        /// <summary>
        /// Horário com o NpgsqlDbType certo: UTC vai como timestamptz e o resto como timestamp.
        /// </summary>
        private static void AcrescentarHorario4X(NpgsqlCommand cmd, string nome, DateTime horario)
        {
            // Only UTC values are bound explicitly as timestamptz. Local and Unspecified values go
            // through AddWithValue without a type, leaving Npgsql to infer the type from the
            // DateTime.
            if (horario.Kind == DateTimeKind.Utc)
            {
                cmd.Parameters.AddWithValue(nome, NpgsqlDbType.TimestampTz, horario);
            }
            else
            {
                cmd.Parameters.AddWithValue(nome, horario);
            }
        }

        private static void LerCrusJanela4X(NpgsqlConnection conn, string[] sondas, int empresa, DateTime? de,
                                            DateTime? ate, CancellationToken cancela, CargaLeituras4X carga)
        {
            // Raw readings of the requested probes, with null values excluded. The window is
            // applied only when both bounds are present and includes both ends. Ties on timestamp
            // are ordered by ls_fk_pid_id, so repeated reads keep the same order.
            string sql =
                "SELECT ls.ls_timestamp_utc, ls.ls_valor, rd.rd_id_sonda, rd.rd_nome_sonda\n" +
                "                             FROM leitura_sonda ls\n" +
                "                             JOIN registro_dispositivo rd ON rd.rd_id_registro_dispositivo = ls.ls_fk_id_registro_dispositivo\n" +
                "                            WHERE rd.rd_id_sonda = ANY(@sondas) AND ls.ls_valor IS NOT NULL\n" +
                "                              AND (@empresa > 0 AND COALESCE(ls.ls_id_empresa, 0) = @empresa)" +
                (de.HasValue && ate.HasValue ? " AND ls.ls_timestamp_utc >= @de AND ls.ls_timestamp_utc <= @ate" : string.Empty) +
                " ORDER BY ls.ls_timestamp_utc ASC, ls.ls_fk_pid_id ASC";
            using (NpgsqlCommand cmd = ComandoJanela4X(conn, sql, sondas, empresa))
            {
                if (de.HasValue && ate.HasValue)
                {
                    AcrescentarHorario4X(cmd, "@de", de.Value);
                    AcrescentarHorario4X(cmd, "@ate", ate.Value);
                }
                Executar4X(cmd, cancela, r =>
                {
                    // A null timestamp becomes DateTime.MinValue and a null value becomes 0, so a
                    // row always adds one entry to both lists and they stay the same length.
                    DateTime tempo = r.IsDBNull(0) ? DateTime.MinValue : r.GetDateTime(0);
                    double valor = r.IsDBNull(1) ? 0d : Convert.ToDouble(r.GetValue(1), CultureInfo.InvariantCulture);
                    // The combined lists receive every row, including rows without a probe id; the
                    // per-probe lists below receive only rows that have an id.
                    carga.Tempos.Add(tempo);
                    carga.Desgastes.Add(valor);
                    string idSonda = r.IsDBNull(2) ? null : r.GetString(2);
                    // Rows with a null or empty probe id stop here, after being counted in the
                    // combined lists.
                    if (string.IsNullOrEmpty(idSonda))
                    {
                        return;
                    }
                    Tuple<string, List<DateTime>, List<double>> caso; // sonda individual
                    if (!carga.PorSonda.TryGetValue(idSonda, out caso))
                    {
                        string nome = r.IsDBNull(3) ? null : r.GetString(3);
                        // The label is the probe name from the probe's first row, or the id when
                        // that name is null or empty; later rows do not change it.
                        caso = new Tuple<string, List<DateTime>, List<double>>(string.IsNullOrEmpty(nome) ? idSonda : nome, new List<DateTime>(), new List<double>());
                        carga.PorSonda[idSonda] = caso;
                    }
                    caso.Item2.Add(tempo);
                    caso.Item3.Add(valor);
                });
            }
        }

        private static void LerFaixasJanela4X(NpgsqlConnection conn, string[] sondas, int empresa, DateTime? de,
                                              DateTime? ate, TimeSpan passo, DateTime origem, CancellationToken cancela,
                                              Dictionary<string, List<FaixaLeitura4X>> destino, Dictionary<string, string> nomes)
        {
            // Keeps the last entry of V4X_RESOLUCOES_BARRA whose seconds do not exceed the step,
            // which is the largest fitting one if the list is ascending. If the list held 60 and
            // 300, a 600 s step would pick 300 and a 30 s step would leave 0, selecting the raw
            // query.
            int resolucao = 0;
            foreach (int maior in V4X_RESOLUCOES_BARRA)
            {
                if (maior <= passo.TotalSeconds)
                {
                    resolucao = maior;
                }
            }
            // A window filter is applied only when both bounds are given; with either one missing,
            // the query covers all stored history.
            bool janela = de.HasValue && ate.HasValue;
            string sql;
            if (resolucao > 0)
            {
                // Merges stored bars of the chosen resolution into buckets of width @passo. The
                // first value comes from the earliest bar and the last value from the latest, with
                // ids breaking ties. Min, max and count combine across bars. The window test is on
                // bar start, and `> @de - @largura` keeps a bar that began before @de but reaches
                // into the window.
                sql = "SELECT rd.rd_id_sonda, MAX(rd.rd_nome_sonda), MIN(b.lsb_primeira_em), MAX(b.lsb_ultima_em),\n" +
                      "                               (array_agg(b.lsb_valor_primeira ORDER BY b.lsb_primeira_em, b.lsb_id_primeira))[1],\n" +
                      "                               (array_agg(b.lsb_valor_ultima ORDER BY b.lsb_ultima_em DESC, b.lsb_id_ultima DESC))[1],\n" +
                      "                               MIN(b.lsb_minimo), MAX(b.lsb_maximo), SUM(b.lsb_quantidade)\n" +
                      "                          FROM leitura_sonda_barra b\n" +
                      "                          JOIN registro_dispositivo rd ON rd.rd_id_registro_dispositivo = b.lsb_fk_id_registro_dispositivo\n" +
                      "                         WHERE rd.rd_id_sonda = ANY(@sondas) AND b.lsb_resolucao_s = @resolucao\n" +
                      "                           AND (@empresa > 0 AND b.lsb_id_empresa = @empresa)" +
                      (janela ? " AND b.lsb_inicio > @de - @largura AND b.lsb_inicio <= @ate" : string.Empty) +
                      " GROUP BY rd.rd_id_sonda, date_bin(@passo, b.lsb_inicio, @origem)\n" +
                      "                         ORDER BY rd.rd_id_sonda, MIN(b.lsb_primeira_em)";
            }
            else
            {
                // Fallback when no bar resolution fits. It computes the same nine columns straight
                // from raw readings, with COUNT(*) as the quantity, so both branches feed the same
                // row callback.
                sql = "SELECT rd.rd_id_sonda, MAX(rd.rd_nome_sonda), MIN(ls.ls_timestamp_utc), MAX(ls.ls_timestamp_utc),\n" +
                      "                               (array_agg(ls.ls_valor ORDER BY ls.ls_timestamp_utc, ls.ls_fk_pid_id))[1],\n" +
                      "                               (array_agg(ls.ls_valor ORDER BY ls.ls_timestamp_utc DESC, ls.ls_fk_pid_id DESC))[1],\n" +
                      "                               MIN(ls.ls_valor), MAX(ls.ls_valor), COUNT(*)\n" +
                      "                          FROM leitura_sonda ls\n" +
                      "                          JOIN registro_dispositivo rd ON rd.rd_id_registro_dispositivo = ls.ls_fk_id_registro_dispositivo\n" +
                      "                         WHERE rd.rd_id_sonda = ANY(@sondas) AND ls.ls_valor IS NOT NULL\n" +
                      "                           AND (@empresa > 0 AND COALESCE(ls.ls_id_empresa, 0) = @empresa)" +
                      (janela ? " AND ls.ls_timestamp_utc >= @de AND ls.ls_timestamp_utc <= @ate" : string.Empty) +
                      " GROUP BY rd.rd_id_sonda, date_bin(@passo, ls.ls_timestamp_utc, @origem)\n" +
                      "                         ORDER BY rd.rd_id_sonda, MIN(ls.ls_timestamp_utc)";
            }
            using (NpgsqlCommand cmd = ComandoJanela4X(conn, sql, sondas, empresa))
            {
                // The step is bound as an interval and the origin as timestamptz after passing
                // through Utc4X, matching date_bin's argument types.
                cmd.Parameters.AddWithValue("@passo", NpgsqlDbType.Interval, passo);
                cmd.Parameters.AddWithValue("@origem", NpgsqlDbType.TimestampTz, Utc4X(origem));
                if (resolucao > 0)
                {
                    cmd.Parameters.AddWithValue("@resolucao", resolucao);
                    // @largura is the bar width, needed only by the bar query's widened window
                    // start.
                    cmd.Parameters.AddWithValue("@largura", NpgsqlDbType.Interval, TimeSpan.FromSeconds(resolucao));
                }
                if (janela)
                {
                    AcrescentarHorario4X(cmd, "@de", de.Value);
                    AcrescentarHorario4X(cmd, "@ate", ate.Value);
                }
                Executar4X(cmd, cancela, r =>
                {
                    // Rows without a probe id or a first timestamp are skipped; such rows would
                    // have no place on the time axis.
                    if (r.IsDBNull(0) || r.IsDBNull(2))
                    {
                        return;
                    }
                    string idSonda = r.GetString(0);
                    List<FaixaLeitura4X> lista;
                    if (!destino.TryGetValue(idSonda, out lista))
                    {
                        lista = new List<FaixaLeitura4X>();
                        destino[idSonda] = lista;
                        // A name is recorded only when the probe's first row creates its list, and
                        // only if the caller passed a dictionary for names.
                        if (nomes != null && !r.IsDBNull(1))
                        {
                            nomes[idSonda] = r.GetString(1);
                        }
                    }
                    // Columns 2 through 8 map in order to first and last times, first and last
                    // values, minimum and maximum; column 8 is the count.
                    lista.Add(new FaixaLeitura4X
                    {
                        Primeira = r.GetDateTime(2), Ultima = r.GetDateTime(3),
                        ValorPrimeira = Numero4X(r, 4), ValorUltima = Numero4X(r, 5),
                        Minimo = Numero4X(r, 6), Maximo = Numero4X(r, 7),
                        Quantidade = Convert.ToInt64(r.GetValue(8), CultureInfo.InvariantCulture)
                    });
                });
            }
        }

        /// <summary>
        /// Pontos da resolução a que <i>passo</i> mapear, mais as leituras cruas dos últimos
        /// 50 pontos de cada sonda. A fronteira é o começo da barra da leitura mais antiga da
        /// cauda; macro e detalhe saem disjuntos e juntos.
        /// </summary>
        private static void LerVisaoComCaudaJanela4X(NpgsqlConnection conn, string[] sondas, int empresa, DateTime? de,
                                                     DateTime? ate, TimeSpan passo, DateTime origem,
                                                     CancellationToken cancela,
                                                     Dictionary<string, List<FaixaLeitura4X>> destino,
                                                     Dictionary<string, string> nomes)
        {
            // Chooses the resolution the same way as LerFaixasJanela4X.
            int resolucao = 0;
            foreach (int maior in V4X_RESOLUCOES_BARRA)
            {
                if (maior <= passo.TotalSeconds)
                {
                    resolucao = maior;
                }
            }
            // With no fitting bar resolution there are no bars to split from a tail, so the plain
            // raw-bucket read answers the whole request.
            if (resolucao == 0)
            {
                LerFaixasJanela4X(conn, sondas, empresa, de, ate, passo, origem, cancela, destino, nomes);
                return;
            }
            bool janela = de.HasValue && ate.HasValue;
            // Company filter template; {0} is replaced with the table alias of each subquery.
            const string V4X_EMPRESA = " AND (@empresa > 0 AND COALESCE({0}.ls_id_empresa, 0) = @empresa)";
            // The window template is empty when either bound is missing, so the formatted result
            // adds nothing then.
            string janelaSql = janela ? " AND {0}.ls_timestamp_utc >= @de AND {0}.ls_timestamp_utc <= @ate" : string.Empty;
            // For each probe, corte finds the 50th most recent reading (OFFSET @cauda - 1) and
            // floors its time to the bar width on a fixed origin, giving the cut c. Branch 0
            // returns bars starting before c, bucketed by @passo. Branch 1 returns raw readings at
            // or after c as single-point ranges. A probe with fewer than 50 readings has a null c,
            // so it gets only raw readings: with 30 readings, 30 ranges of Quantidade 1. The raw
            // branch is limited to the requested probes through the join with corte.
            string sql =
                "\n                WITH corte AS (\n" +
                "                    SELECT s.id,\n" +
                "                           (SELECT date_bin(@largura, x.ls_timestamp_utc, TIMESTAMPTZ '2000-01-01 00:00:00+00')\n" +
                "                              FROM leitura_sonda x\n" +
                "                              JOIN registro_dispositivo r2 ON r2.rd_id_registro_dispositivo = x.ls_fk_id_registro_dispositivo\n" +
                "                             WHERE r2.rd_id_sonda = s.id AND x.ls_valor IS NOT NULL" + string.Format(V4X_EMPRESA, "x") + string.Format(janelaSql, "x") + "\n" +
                "                             ORDER BY x.ls_timestamp_utc DESC, x.ls_fk_pid_id DESC\n" +
                "                             OFFSET @cauda - 1 LIMIT 1) AS c\n" +
                "                      FROM unnest(@sondas) AS s(id))\n" +
                "                SELECT 0, rd.rd_id_sonda, MAX(rd.rd_nome_sonda), MIN(b.lsb_primeira_em), MAX(b.lsb_ultima_em),\n" +
                "                       (array_agg(b.lsb_valor_primeira ORDER BY b.lsb_primeira_em, b.lsb_id_primeira))[1],\n" +
                "                       (array_agg(b.lsb_valor_ultima ORDER BY b.lsb_ultima_em DESC, b.lsb_id_ultima DESC))[1],\n" +
                "                       MIN(b.lsb_minimo), MAX(b.lsb_maximo), SUM(b.lsb_quantidade)\n" +
                "                  FROM leitura_sonda_barra b\n" +
                "                  JOIN registro_dispositivo rd ON rd.rd_id_registro_dispositivo = b.lsb_fk_id_registro_dispositivo\n" +
                "                  JOIN corte k ON k.id = rd.rd_id_sonda\n" +
                "                 WHERE rd.rd_id_sonda = ANY(@sondas) AND b.lsb_resolucao_s = @resolucao\n" +
                "                   AND (@empresa > 0 AND b.lsb_id_empresa = @empresa)\n" +
                "                   AND k.c IS NOT NULL AND b.lsb_inicio < k.c" +
                (janela ? " AND b.lsb_inicio > @de - @largura AND b.lsb_inicio <= @ate" : string.Empty) + "\n" +
                "                 GROUP BY rd.rd_id_sonda, date_bin(@passo, b.lsb_inicio, @origem)\n" +
                "                UNION ALL\n" +
                "                SELECT 1, rd.rd_id_sonda, rd.rd_nome_sonda, ls.ls_timestamp_utc, ls.ls_timestamp_utc, ls.ls_valor, ls.ls_valor, ls.ls_valor, ls.ls_valor, 1\n" +
                "                  FROM leitura_sonda ls\n" +
                "                  JOIN registro_dispositivo rd ON rd.rd_id_registro_dispositivo = ls.ls_fk_id_registro_dispositivo\n" +
                "                  JOIN corte k ON k.id = rd.rd_id_sonda\n" +
                "                 WHERE ls.ls_valor IS NOT NULL" + string.Format(V4X_EMPRESA, "ls") + string.Format(janelaSql, "ls") + "\n" +
                "                   AND (k.c IS NULL OR ls.ls_timestamp_utc >= k.c)\n" +
                "                 ORDER BY 2, 4, 1";
            // Results are ordered by probe, then first time, then branch tag, so bars precede the
            // raw tail for each probe.
            using (NpgsqlCommand cmd = ComandoJanela4X(conn, sql, sondas, empresa))
            {
                cmd.Parameters.AddWithValue("@passo", NpgsqlDbType.Interval, passo);
                cmd.Parameters.AddWithValue("@origem", NpgsqlDbType.TimestampTz, Utc4X(origem));
                cmd.Parameters.AddWithValue("@resolucao", resolucao);
                cmd.Parameters.AddWithValue("@largura", NpgsqlDbType.Interval, TimeSpan.FromSeconds(resolucao));
                // The tail length is fixed at 50 readings per probe.
                cmd.Parameters.AddWithValue("@cauda", 50);
                if (janela)
                {
                    AcrescentarHorario4X(cmd, "@de", de.Value);
                    AcrescentarHorario4X(cmd, "@ate", ate.Value);
                }
                Executar4X(cmd, cancela, r =>
                {
                    // The leading branch tag shifts every column by one and is never read; the
                    // skip rule matches the one in LerFaixasJanela4X.
                    if (r.IsDBNull(1) || r.IsDBNull(3))
                    {
                        return;
                    }
                    string idSonda = r.GetString(1);
                    List<FaixaLeitura4X> lista;
                    if (!destino.TryGetValue(idSonda, out lista))
                    {
                        lista = new List<FaixaLeitura4X>();
                        destino[idSonda] = lista;
                        if (nomes != null && !r.IsDBNull(2))
                        {
                            nomes[idSonda] = r.GetString(2);
                        }
                    }
                    lista.Add(new FaixaLeitura4X
                    {
                        Primeira = r.GetDateTime(3), Ultima = r.GetDateTime(4),
                        ValorPrimeira = Numero4X(r, 5), ValorUltima = Numero4X(r, 6),
                        Minimo = Numero4X(r, 7), Maximo = Numero4X(r, 8),
                        Quantidade = Convert.ToInt64(r.GetValue(9), CultureInfo.InvariantCulture)
                    });
                });
            }
        }

        /// <summary>
        /// Conta as cargas de detalhe em andamento: enquanto houver alguma, o item "carregado"
        /// perde a imagem e a barra mostra o texto de carregando histórico.
        /// </summary>
        private void MarcarCarregandoHistorico4X(bool comecou)
        {
            // Does nothing on a disposed form or a missing tool strip or bar, and the counter is
            // then left unchanged too.
            if (IsDisposed || mBarra4X == null || toolStrip1 == null || toolStrip1.IsDisposed)
            {
                return;
            }
            // The count is clamped at zero, so an extra finish call cannot leave it negative and
            // block the "loaded" state later.
            mDetalhesNoCaminho4X = Math.Max(0, mDetalhesNoCaminho4X + (comecou ? 1 : -1));
            bool trabalhando = mDetalhesNoCaminho4X > 0;
            ToolStripItem[] achados = toolStrip1.Items.Find("tslCarregado4X", false);
            if (achados.Length != 0)
            {
                ToolStripItem item = achados[0];
                // The image is stored before being removed and put back only once no loads remain.
                // A repeated start does not overwrite the stored image with null.
                if (trabalhando && item.Image != null)
                {
                    mImagemCarregado4X = item.Image;
                    item.Image = null;
                }
                else if (!trabalhando && item.Image == null && mImagemCarregado4X != null)
                {
                    item.Image = mImagemCarregado4X;
                }
            }
            mBarra4X.TextoCarregado(trabalhando ? Texto4X("carregandoHistorico") : Texto4X("carregado"));
        }

        /// <summary>
        /// Aplica o filtro de datas pela consulta em janela quando há sondas filtradas e barras
        /// guardadas; senão devolve false e nada é consumido.
        /// </summary>
        private bool AplicarFiltroJanela4X(DateTime dataInicio, DateTime dataFim)
        {
            // Returns false without touching any filter state, so the caller can take another
            // path.
            if (_filtroIdSondas == null || _filtroIdSondas.Count == 0 || !TemBarrasGuardado4X())
            {
                return false;
            }
            // The mode and bounds are recorded before the load starts, so they reflect this filter
            // even if the load is later superseded.
            _modoFiltroData = true;
            _ultimoFiltroDataInicio = dataInicio;
            _ultimoFiltroDataFim = dataFim;
            CarregarFiltroEmSegundoPlano4X(dataInicio, dataFim);
            return true;
        }

        /// <summary>
        /// async void, so every exception from the query is caught inside rather than reaching the
        /// caller.
        /// </summary>
        private async void CarregarFiltroEmSegundoPlano4X(DateTime de, DateTime ate)
        {
            LigarCancelamento4X();
            int geracao = ++mGeracaoCarga4X;
            CancelarCarga4X();
            CancellationTokenSource cancela = new CancellationTokenSource();
            // Stored so that the next call's CancelarCarga4X can cancel this query.
            mCancelaCarga4X = cancela;
            // The filter is copied so the background query never reads a list the UI thread may
            // change.
            string[] sondas = _filtroIdSondas.ToArray();
            int empresa = _filtroIdEmpresa;
            IniciarProgresso();
            AtualizarProgresso(V4X_ESPACO, LanguageManager.T("Consultando registros selecionados..."));
            CargaLeituras4X carga = null;
            try
            {
                carga = await System.Threading.Tasks.Task.Run(() => ConsultarFiltroJanela4XOuNulo(sondas, empresa, de, ate, cancela.Token));
            }
            catch (Exception erro)
            {
                // The error is shown only while this load is still the current one. carga stays
                // null, so progress is finished below.
                if (!IsDisposed && geracao == mGeracaoCarga4X)
                {
                    ErroHelper.Mostrar(erro, "Erro ao consultar dados de desgaste", this);
                }
            }
            if (IsDisposed || geracao != mGeracaoCarga4X)
            {
                return;
            }
            // A null load, whether returned or left by an error, ends the progress and applies
            // nothing.
            if (carga == null)
            {
                FinalizarProgresso4X();
                return;
            }
            // Steps run in this order: clear highlights and references, apply the load, run the
            // post-load work, then request detail.
            ExecutarPasso4X(LimparDestaquesEReferencias, "filtroDestaques");
            ExecutarPasso4X(() => AplicarCarga4X(carga), "filtroCarga");
            ExecutarPasso4X(AposCarga4X, "filtroAposCarga");
            ExecutarPasso4X(PedirDetalheDaFaixa4X, "filtroResto");
        }

        // ----- Juntas e por dispositivo. -----


        private static string ChaveJuntas4X()
        {
            // The preference key is per logged-in user, so each user keeps their own choice.
            return V4X_PREFERENCIA_JUNTAS + gv.GlobalVariables.idUsuarioLogado.ToString(CultureInfo.InvariantCulture);
        }

        private static string ChavePorDispositivo4X()
        {
            return V4X_PREFERENCIA_POR_DISPOSITIVO + gv.GlobalVariables.idUsuarioLogado.ToString(CultureInfo.InvariantCulture);
        }

        private void AcrescentarSeletorJuntas4X(CabecalhoCartao4X cabecalho)
        {
            // Defaults to "separadas". When never saved, the per-device setting defaults to on
            // exactly when probes are joined.
            mSondasJuntas4X = Interruptor4X.Ler(ChaveJuntas4X(), "separadas") == "juntas";
            mPorDispositivo4X = Interruptor4X.Ler(ChavePorDispositivo4X(), mSondasJuntas4X ? "sim" : "nao") == "sim";
            // Text, tip and state are lambdas, so they are read again each time the action is
            // shown and follow the current state and language.
            cabecalho.Acrescentar(new AcaoCartao4X
            {
                Texto = () => Texto4X("juntas"),
                Dica = () => Texto4X("dicaJuntas"),
                Escolhida = () => mSondasJuntas4X,
                Clique = (s, e) => ExecutarPasso4X(AlternarJuntas4X, "juntas")
            });
            cabecalho.Acrescentar(new AcaoCartao4X
            {
                Texto = () => Texto4X("porDispositivo"),
                Dica = () => Texto4X("dicaPorDispositivo"),
                Escolhida = () => mPorDispositivo4X,
                Clique = (s, e) => ExecutarPasso4X(AlternarPorDispositivo4X, "porDispositivo")
            });
        }

        private void AlternarJuntas4X()
        {
            mSondasJuntas4X = !mSondasJuntas4X;
            Interruptor4X.Gravar(ChaveJuntas4X(), mSondasJuntas4X ? "juntas" : "separadas");
            // The lines are rebuilt first, and a replot keeping the zoom happens only when cached
            // data exists.
            AtualizarLinhas4X(true);
            if (TemCacheParaReplotar())
            {
                ReplotarAdaptativoPreservandoZoom();
            }
        }

        private void AlternarPorDispositivo4X()
        {
            mPorDispositivo4X = !mPorDispositivo4X;
            Interruptor4X.Gravar(ChavePorDispositivo4X(), mPorDispositivo4X ? "sim" : "nao");
            // The lines are rebuilt but no replot happens here, unlike when joining probes.
            AtualizarLinhas4X(true);
        }

        /// <summary>
        /// Com a ordem por dispositivo ligada, compara pelo dispositivo (sem dispositivo vai por
        /// último) e depois pela entrada.
        /// </summary>
        private int CompararPorDispositivo4X(string a, string b)
        {
            if (!mPorDispositivo4X)
            {
                // Returning 0 when the option is off makes all pairs equal, leaving order to the
                // caller's other criteria.
                return 0;
            }
            RegistroSonda4X ra, rb;
            mRegistros4X.TryGetValue(a ?? string.Empty, out ra);
            mRegistros4X.TryGetValue(b ?? string.Empty, out rb);
            string da = ra == null || string.IsNullOrEmpty(ra.IdDispositivo) ? "\uFFFF" : ra.IdDispositivo;
            string db = rb == null || string.IsNullOrEmpty(rb.IdDispositivo) ? "\uFFFF" : rb.IdDispositivo;
            int cmp = string.Compare(da, db, StringComparison.OrdinalIgnoreCase);
            if (cmp != 0)
            {
                return cmp;
            }
            int ea = ra != null && ra.Entrada.HasValue ? ra.Entrada.Value : int.MaxValue;
            int eb = rb != null && rb.Entrada.HasValue ? rb.Entrada.Value : int.MaxValue;
            return ea.CompareTo(eb);
        }

        /// <summary>
        /// As outras linhas do mesmo dispositivo de <i>linha</i>; vazio quando o registro não
        /// tem dispositivo. A própria linha é pulada pela referência.
        /// </summary>
        private List<LinhaSonda4X> CompanheirasDe4X(LinhaSonda4X linha)
        {
            List<LinhaSonda4X> companheiras = new List<LinhaSonda4X>();
            RegistroSonda4X registro;
            // A null line, an unregistered probe or a registry entry without a device gives an
            // empty list.
            if (linha == null || !mRegistros4X.TryGetValue(linha.IdSonda, out registro) || string.IsNullOrEmpty(registro.IdDispositivo))
            {
                return companheiras;
            }
            foreach (LinhaSonda4X outra in mLinhas4X)
            {
                RegistroSonda4X r2;
                // Skipped by reference, so another line for the same probe id still counts as a
                // companion. Devices are matched ignoring case.
                if (!ReferenceEquals(outra, linha) && mRegistros4X.TryGetValue(outra.IdSonda, out r2)
                    && string.Equals(r2.IdDispositivo, registro.IdDispositivo, StringComparison.OrdinalIgnoreCase))
                {
                    companheiras.Add(outra);
                }
            }
            return companheiras;
        }

        /// <summary>
        /// Ordena tempos e valores juntos pelo horário; listas de tamanhos diferentes ficam como estão.
        /// </summary>
        private static void OrdenarPorHorario4X(List<DateTime> tempos, List<double> valores)
        {
            // Fewer than two points need no sorting; lists of different lengths cannot be paired,
            // so both are left untouched.
            if (tempos.Count < 2 || tempos.Count != valores.Count)
            {
                return;
            }
            int[] ords = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Range(0, tempos.Count));
            DateTime[] t = tempos.ToArray();
            // Array.Sort(keys, items) permutes the index array along with the times. Values are
            // then rebuilt through those indexes. For example, times [10:02, 10:00, 10:01] with
            // values [a, b, c] give ords [1, 2, 0] and values [b, c, a]. The sort is not stable,
            // so equal times may swap.
            Array.Sort(t, ords);
            double[] v = valores.ToArray();
            tempos.Clear();
            tempos.AddRange(t);
            valores.Clear();
            for (int i = 0; i < ords.Length; i++)
            {
                valores.Add(v[ords[i]]);
            }
        }
    }
}
