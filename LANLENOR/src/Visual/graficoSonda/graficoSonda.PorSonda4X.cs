/*
 * Builds the SQL source of per-probe readings and loads them for the probe chart, either as raw
 * readings or as time bands reduced to a few points each, then fetches finer detail after the user
 * zooms. MontarFontePorSonda4X inspects the schema and produces a subquery aliased as
 * "pacoteInfoDesgaste", which FontePorSonda4X caches once per process and PorSonda4X splices into
 * existing SQL. TemBarras4X caches whether the summary tables exist and so chooses between the
 * window queries and the older ones. ConsultarLeiturasJanela4X first reads per-probe totals, then
 * reads raw rows or about 300 bands per series. After a zoom, PedirDetalheDaFaixa4X debounces a
 * timer that runs ExecutarDetalhe4X. That method computes aligned query windows, fetches only
 * uncached ones in the background into a bounded cache, and merges them into the series through
 * MesclarDetalhe4X.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Globalization;
using System.Text;
using System.Timers;
using System.Windows.Forms;
using System.Diagnostics;
using System.Media;
using System.Windows.Media;
using System.Windows.Media.Animation;
using LANLENOR.BD;
using Newtonsoft.Json;
using ScottPlot;
using ScottPlot.Plottables;

namespace LANLENOR.Visual.graficoSonda
{
    public partial class graficoSonda : Form, LANLENOR.Class.IFormularioTraduzivel
    {
        #region leituras 4X por sonda

        /// <summary>
        /// Fonte das leituras por sonda: a tabela `pacoteInfoDesgaste` trocada pelo
        /// join equivalente em leitura_sonda.
        /// </summary>
        private static string FONTE_LEITURAS_POR_SONDA4X
        {
            // Each access calls FontePorSonda4X, but only the first one reaches the database
            // because the result is cached there.
            get { return FontePorSonda4X(); }
        }

        /// <summary>Troca a tabela `pacoteInfoDesgaste` pela fonte por sonda. SQL que já
        /// traz a fonte volta como está.</summary>
        private static string PorSonda4X(string sql)
        {
            // Null or empty SQL is returned unchanged. SQL that already contains
            // MARCA_FONTE_POR_SONDA4X is also returned as is, so rewriting the same text twice
            // does not nest the source inside itself.
            if (string.IsNullOrEmpty(sql) || sql.IndexOf(MARCA_FONTE_POR_SONDA4X, StringComparison.Ordinal) >= 0)
                return sql;
            // Replace is ordinal and case-sensitive, and it changes every occurrence of this exact
            // text. Other spellings, such as a lowercase from, extra spaces or an alias without
            // quotes, are left untouched.
            return sql.Replace("FROM \"pacoteInfoDesgaste\"", "FROM " + FontePorSonda4X());
        }

        /// <summary>A fonte por sonda. Monta na primeira vez e guarda.</summary>
        private static string FontePorSonda4X()
        {
            // The lock makes concurrent first callers build the source only once. The schema
            // queries run inside the lock, so other callers wait for them.
            lock (mTravaFonte4X)
            {
                // A null field means the source has not been built yet. Whatever is built,
                // including the TABELA_PACOTE4X fallback after a database error, stays in the
                // static field for the rest of the process.
                if (mFontePorSonda4X == null)
                    mFontePorSonda4X = MontarFontePorSonda4X();
                return mFontePorSonda4X;
            }
        }

        /// <summary>Monta a fonte olhando as colunas que a tabela tem hoje: as que já
        /// saíram dela viram NULL. Sem leitura_sonda (ou se o banco falhar) fica a tabela
        /// original. Enquanto pid_dado_atual existir, as linhas antigas sem leitura
        /// correspondente entram junto por UNION ALL.</summary>
        private static string MontarFontePorSonda4X()
        {
            // Column names are read in ordinal order, and that order decides the select list of
            // both UNION ALL branches.
            List<string> colunas = new List<string>();
            bool temLeituras = false;
            LANLENOR.BD.ConexionNpgsqlPostgreSQL bd = null;
            try
            {
                bd = new LANLENOR.BD.ConexionNpgsqlPostgreSQL();
                Npgsql.NpgsqlConnection conn = bd.getConexionPostgreSQL();
                using (Npgsql.NpgsqlCommand cmd = new Npgsql.NpgsqlCommand(
                    @"SELECT column_name FROM information_schema.columns
                                                              WHERE table_schema = 'public' AND table_name = 'pacoteInfoDesgaste'
                                                              ORDER BY ordinal_position", conn))
                using (Npgsql.NpgsqlDataReader r = cmd.ExecuteReader())
                    while (r.Read())
                        colunas.Add(r.GetString(0));
                // to_regclass yields NULL for a missing relation instead of raising an error, so
                // this returns a plain boolean.
                using (Npgsql.NpgsqlCommand cmd = new Npgsql.NpgsqlCommand(
                    "SELECT to_regclass('public.leitura_sonda') IS NOT NULL", conn))
                    temLeituras = Convert.ToBoolean(cmd.ExecuteScalar());
            }
            catch (Exception ex)
            {
                Class.ErroHelper.Registrar(ex, "graficoSonda.MontarFontePorSonda4X");
                // Any error during the schema queries is logged, and the plain table name is
                // returned as the source.
                return TABELA_PACOTE4X;
            }
            finally
            {
                // Runs after both success and failure, so the connection is closed before the SQL
                // text is assembled.
                if (bd != null) bd.closeConexionPostgreSQL();
            }

            // Without leitura_sonda, or when no columns are visible for the table, the original
            // table is used directly.
            if (!temLeituras || colunas.Count == 0)
                return TABELA_PACOTE4X;

            // Select list for the old rows: every current column except those in
            // COLUNAS_DA_SONDA4X, each prefixed with p. The three probe columns are appended at
            // the end of both branches.
            StringBuilder som = new StringBuilder();
            foreach (string c in colunas)
                if (Array.IndexOf(COLUNAS_DA_SONDA4X, c) < 0)
                    som.Append("p.").Append(c).Append(", ");
            // Columns in COLUNAS_QUE_SAIRAM4X that the table no longer has become typed NULL
            // doubles. Queries that still name them keep working, and both branches keep the same
            // width.
            foreach (string c in COLUNAS_QUE_SAIRAM4X)
                if (!colunas.Contains(c))
                    som.Append("CAST(NULL AS double precision) AS ").Append(c).Append(", ");

            // Mirrors the list above column for column, because UNION ALL matches columns by
            // position. The id, timestamp and company come from leitura_sonda, because p is a LEFT
            // JOIN and may be null.
            StringBuilder ls = new StringBuilder();
            foreach (string c in colunas)
                if (Array.IndexOf(COLUNAS_DA_SONDA4X, c) < 0)
                {
                    if (c == "pid_id") ls.Append("ls.ls_fk_pid_id AS pid_id, ");
                    else if (c == "pid_timestamp_utc") ls.Append("ls.ls_timestamp_utc AS pid_timestamp_utc, ");
                    else if (c == "pid_id_empresa") ls.Append("ls.ls_id_empresa AS pid_id_empresa, ");
                    else ls.Append("p.").Append(c).Append(", ");
                }
            foreach (string c in COLUNAS_QUE_SAIRAM4X)
                if (!colunas.Contains(c))
                    ls.Append("CAST(NULL AS double precision) AS ").Append(c).Append(", ");

            // New branch: one row per leitura_sonda reading with a non-null value. Sensor id and
            // name come from registro_dispositivo, and the value is cast to double as
            // pid_dado_atual. The inner join drops readings that have no device row.
            string novas = "SELECT " + ls + "CAST(rd.rd_id_sonda AS character varying) AS pid_id_sensor_software, " +
                   "CAST(rd.rd_nome_sonda AS character varying) AS pid_nome_sensor_software, CAST(ls.ls_valor AS double precision) AS pid_dado_atual " +
                   "FROM leitura_sonda ls " +
                   "LEFT JOIN \"pacoteInfoDesgaste\" p ON p.pid_id = ls.ls_fk_pid_id " +
                   "JOIN registro_dispositivo rd ON rd.rd_id_registro_dispositivo = ls.ls_fk_id_registro_dispositivo " +
                   "WHERE ls.ls_valor IS NOT NULL";

            string leituras = novas;
            // While the old table still has pid_dado_atual, its rows without a matching
            // leitura_sonda row are kept. Rows that have a match appear only through the new
            // branch, so no reading is counted twice.
            if (colunas.Contains("pid_dado_atual"))
                leituras = "SELECT " + som + "p.pid_id_sensor_software, p.pid_nome_sensor_software, p.pid_dado_atual " +
                           "FROM \"pacoteInfoDesgaste\" p WHERE NOT EXISTS (SELECT 1 FROM leitura_sonda x WHERE x.ls_fk_pid_id = p.pid_id) " +
                           "UNION ALL " + novas;

            // Parentheses plus an alias equal to the old table name let existing FROM clauses and
            // unqualified column references keep working when the subquery replaces the table.
            return "(/*por-sonda*/ " + leituras + ") AS \"pacoteInfoDesgaste\"";
        }

        /// <summary>As tabelas de barras (leitura_sonda_barra e leitura_sonda_resumo)
        /// existem? A resposta fica guardada; falha na consulta não é guardada.</summary>
        private static bool TemBarras4X()
        {
            // With UsarBarras4X off, no query is made and the window path is never chosen.
            if (!UsarBarras4X) return false;
            // The lock is held only to read the cache, not during the query, so two first callers
            // may both query the database.
            lock (mTravaBarras4X) { if (mTemBarras4X.HasValue) return mTemBarras4X.Value; }
            bool tem = false;
            LANLENOR.BD.ConexionNpgsqlPostgreSQL bd = null;
            try
            {
                bd = new LANLENOR.BD.ConexionNpgsqlPostgreSQL();
                Npgsql.NpgsqlConnection conn = bd.getConexionPostgreSQL();
                using (Npgsql.NpgsqlCommand cmd = new Npgsql.NpgsqlCommand(
                    "SELECT to_regclass('public.leitura_sonda_barra') IS NOT NULL " +
                    "AND to_regclass('public.leitura_sonda_resumo') IS NOT NULL", conn))
                    tem = Convert.ToBoolean(cmd.ExecuteScalar(), CultureInfo.InvariantCulture);
                // Stored only after a successful query. On an exception, tem stays false and
                // nothing is cached, so the next call asks again.
                lock (mTravaBarras4X) { mTemBarras4X = tem; }
            }
            catch (Exception ex) { Class.ErroHelper.Registrar(ex, "graficoSonda.TemBarras4X"); }
            finally { if (bd != null) bd.closeConexionPostgreSQL(); }
            return tem;
        }

        /// <summary>Diz se o banco já tem as tabelas de barras sem consultar o banco:
        /// enquanto não houve resposta guardada, false.</summary>
        private static bool TemBarrasGuardado4X()
        {
            // Never queries the database. An unanswered cache (null) counts as false.
            lock (mTravaBarras4X) return UsarBarras4X && mTemBarras4X == true;
        }

        /// <summary>Em segundo plano, descobre se há barras e abre duas conexões, para que
        /// as primeiras consultas da tela não esperem pela abertura.</summary>
        private static void AquecerConexoes4X()
        {
            // Fire-and-forget: this fills the TemBarras4X cache. The two tasks below each open and
            // close one connection, and their errors are only logged.
            Task.Run(() => TemBarras4X());
            for (int i = 0; i < 2; i++)
                Task.Run(new Action(() =>
                {
                    LANLENOR.BD.ConexionNpgsqlPostgreSQL bd = null;
                    try { bd = new LANLENOR.BD.ConexionNpgsqlPostgreSQL(); bd.getConexionPostgreSQL(); }
                    catch (Exception ex) { Class.ErroHelper.Registrar(ex, "graficoSonda.AquecerConexoes4X"); }
                    finally { if (bd != null) bd.closeConexionPostgreSQL(); }
                }));
        }

        /// <summary>Entrada única: o caminho novo quando o banco tem as barras, o
        /// antigo quando não.</summary>
        private static CargaLeituras4X ConsultarLeiturasAtual4XOuNulo(string[] sondas, int empresa, long limite, CancellationToken cancela)
        {
            // Older query path when the summary tables are absent.
            if (!TemBarras4X())
                return ConsultarLeituras4XOuNulo(sondas, empresa, limite, cancela);
            // Null bounds select the most-recent mode. Cancellation becomes null, and other
            // exceptions reach the caller.
            try { return ConsultarLeiturasJanela4X(sondas, empresa, null, null, cancela); }
            catch (OperationCanceledException) { return null; }
        }

        /// <summary>Carga do filtro explícito: a mesma consulta, só com de/ate
        /// no lugar do "mais recente". null = consulta abandonada (a tela pode estar
        /// sendo fechada) — quem chama não aplica.</summary>
        private static CargaLeituras4X ConsultarFiltroJanela4XOuNulo(string[] sondas, int empresa, DateTime de, DateTime ate, CancellationToken cancela)
        {
            // Only cancellation is turned into null; any other database error is thrown to the
            // caller.
            try { return ConsultarLeiturasJanela4X(sondas, empresa, de, ate, cancela); }
            catch (OperationCanceledException) { return null; }
        }

        /// <summary>Lê as leituras das sondas: cruas quando nenhuma sonda passa de 300;
        /// acima disso, em cerca de 300 faixas por série.</summary>
        private static CargaLeituras4X ConsultarLeiturasJanela4X(string[] sondas, int empresa, DateTime? filtroDe, DateTime? filtroAte, CancellationToken cancela)
        {
            // Works in two phases on one connection: per-probe totals and time range first, then
            // either raw rows or banded rows depending on those totals.
            CargaLeituras4X carga = new CargaLeituras4X();
            Stopwatch cronometro = Stopwatch.StartNew();
            // A filter applies only when both bounds are given. One bound alone is treated as no
            // filter.
            bool filtro = filtroDe.HasValue && filtroAte.HasValue;
            LANLENOR.BD.ConexionNpgsqlPostgreSQL bd = null;
            try
            {
                bd = new LANLENOR.BD.ConexionNpgsqlPostgreSQL();
                Npgsql.NpgsqlConnection conn = bd.getConexionPostgreSQL();

                Dictionary<string, string> nomes = new Dictionary<string, string>(StringComparer.Ordinal);
                DateTime? de = null;
                DateTime? ate = null;
                // With a filter, totals are counted from leitura_sonda inside the range. Without
                // one, the pre-summed leitura_sonda_resumo rows are used. In both queries, an
                // empresa of zero or less matches no row.
                string resumo = filtro
                    ? @"SELECT rd.rd_id_sonda, MAX(rd.rd_nome_sonda), COUNT(*), MIN(ls.ls_timestamp_utc), MAX(ls.ls_timestamp_utc)
                          FROM leitura_sonda ls
                          JOIN registro_dispositivo rd ON rd.rd_id_registro_dispositivo = ls.ls_fk_id_registro_dispositivo
                         WHERE rd.rd_id_sonda = ANY(@sondas) AND ls.ls_valor IS NOT NULL
                           AND (@empresa > 0 AND COALESCE(ls.ls_id_empresa, 0) = @empresa)
                           AND ls.ls_timestamp_utc >= @de AND ls.ls_timestamp_utc <= @ate
                         GROUP BY 1"
                    : @"SELECT rd.rd_id_sonda, MAX(rd.rd_nome_sonda), SUM(s.lsr_quantidade), MIN(s.lsr_primeira_em), MAX(s.lsr_ultima_em)
                          FROM leitura_sonda_resumo s
                          JOIN registro_dispositivo rd ON rd.rd_id_registro_dispositivo = s.lsr_fk_id_registro_dispositivo
                         WHERE rd.rd_id_sonda = ANY(@sondas) AND (@empresa > 0 AND s.lsr_id_empresa = @empresa)
                         GROUP BY 1";

                using (Npgsql.NpgsqlCommand cmd = ComandoJanela4X(conn, resumo, sondas, empresa))
                {
                    if (filtro)
                    {
                        AcrescentarHorario4X(cmd, "@de", filtroDe.Value);
                        AcrescentarHorario4X(cmd, "@ate", filtroAte.Value);
                    }

                    Executar4X(cmd, cancela, r =>
                    {
                        // Rows with a null probe id or a null first time are skipped, so they add
                        // nothing to Totais or to the range.
                        if (r.IsDBNull(0) || r.IsDBNull(3)) return;
                        string id = r.GetString(0);
                        // Convert.ToInt64 accepts both the COUNT and the SUM result type.
                        long total = Convert.ToInt64(r.GetValue(2), CultureInfo.InvariantCulture);
                        carga.Totais[id] = total;
                        carga.Leituras += total;
                        if (!r.IsDBNull(1)) nomes[id] = r.GetString(1);
                        DateTime primeira = r.GetDateTime(3);
                        DateTime ultima = r.GetDateTime(4);
                        // de and ate become the earliest first reading and the latest last reading
                        // across all probes.
                        if (!de.HasValue || primeira < de.Value) de = primeira;
                        if (!ate.HasValue || ultima > ate.Value) ate = ultima;
                    });
                }

                // PrimeiraLeitura is set only in most-recent mode. With a filter, it stays null.
                carga.PrimeiraLeitura = filtro ? (DateTime?)null : de;
                // Raw rows are read when no totals came back or when every probe has at most 300
                // readings. For example, totals A=120 and B=301 send both probes to bands.
                if (!de.HasValue || carga.Totais.Values.All(n => n <= 300))
                {
                    LerCrusJanela4X(conn, sondas, empresa, filtroDe, filtroAte, cancela, carga);
                }
                else
                {
                    carga.Agregada = true;
                    // One step is shared by all probes. For example, a one-day range gives 86400 s
                    // / 300 = 288 s per band.
                    carga.Passo = PassoDasFaixas4X(de.Value, ate.Value, 300);
                    LerVisaoComCaudaJanela4X(conn, sondas, empresa, filtroDe, filtroAte, carga.Passo, de.Value, cancela, carga.Faixas, nomes);
                    foreach (KeyValuePair<string, List<FaixaLeitura4X>> vista in carga.Faixas)
                    {
                        List<DateTime> tempos = new List<DateTime>();
                        List<double> valores = new List<double>();
                        foreach (FaixaLeitura4X faixa in vista.Value)
                            AcrescentarPontosDaFaixa4X(faixa, tempos, valores);
                        string nome;
                        nomes.TryGetValue(vista.Key, out nome);
                        // A probe without a name is labelled with its id.
                        carga.PorSonda[vista.Key] = new Tuple<string, List<DateTime>, List<double>>(
                            string.IsNullOrEmpty(nome) ? vista.Key : nome, tempos, valores);
                        carga.Tempos.AddRange(tempos);
                        carga.Desgastes.AddRange(valores);
                    }
                    // Series were appended one probe after another, so the combined lists are
                    // sorted together by time.
                    OrdenarPorHorario4X(carga.Tempos, carga.Desgastes);
                }
            }
            catch (Exception) when (cancela.IsCancellationRequested)
            {
                throw new OperationCanceledException(cancela);
            }
            finally
            {
                if (bd != null) bd.closeConexionPostgreSQL();
            }

            // Elapsed time covers both phases, including the raw or banded read.
            carga.Milissegundos = (int)cronometro.ElapsedMilliseconds;
            return carga;
        }

        /// <summary>Leituras cruas de uma sonda entre de e ate, em ordem de horário.</summary>
        private static List<graficoSonda.DetalheCru4X> LerCrusDoTrecho4X(
            Npgsql.NpgsqlConnection conn, string idSonda, int empresa, DateTime de, DateTime ate, CancellationToken cancela)
        {
            List<DetalheCru4X> lidas = new List<DetalheCru4X>();
            string[] unica = { idSonda };

            // Queries through the rewritten per-probe source. pid_id breaks ties between readings
            // with the same timestamp, so the order is stable.
            string sql = "SELECT pid_timestamp_utc, pid_dado_atual FROM " + FONTE_LEITURAS_POR_SONDA4X +
                         " WHERE " + FiltroSondas4X(unica, empresa) +
                         " AND pid_timestamp_utc >= @de AND pid_timestamp_utc <= @ate" +
                         " ORDER BY pid_timestamp_utc ASC, pid_id ASC";

            using (Npgsql.NpgsqlCommand cmd = Comando4X(conn, sql, unica, empresa, cancela))
            {
                // Utc4X only relabels the Kind for the timestamptz parameter. The clock value is
                // not shifted.
                cmd.Parameters.AddWithValue("@de", NpgsqlTypes.NpgsqlDbType.TimestampTz, Utc4X(de));
                cmd.Parameters.AddWithValue("@ate", NpgsqlTypes.NpgsqlDbType.TimestampTz, Utc4X(ate));

                Executar4X(cmd, cancela, r =>
                {
                    // Rows without a timestamp are dropped, and a null value is read as 0.
                    if (!r.IsDBNull(0))
                        lidas.Add(new DetalheCru4X
                        {
                            Horario = r.GetDateTime(0),
                            Valor = r.IsDBNull(1) ? 0 : Convert.ToDouble(r.GetValue(1), CultureInfo.InvariantCulture)
                        });
                });
            }
            return lidas;
        }

        /// <summary>
        /// A null column reads as 0; otherwise the value is converted with the invariant culture.
        /// </summary>
        private static double Numero4X(Npgsql.NpgsqlDataReader r, int coluna)
        {
            return r.IsDBNull(coluna) ? 0 : Convert.ToDouble(r.GetValue(coluna), CultureInfo.InvariantCulture);
        }

        /// <summary>Horário marcado como UTC, sem conversão.</summary>
        private static DateTime Utc4X(DateTime horario)
        {
            // Local or Unspecified values keep the same clock reading. For example, 10:00 stays
            // 10:00, now marked UTC.
            return horario.Kind == DateTimeKind.Utc ? horario : DateTime.SpecifyKind(horario, DateTimeKind.Utc);
        }

        /// <summary>Passo em segundos inteiros (no mínimo 1) que divide o intervalo na quantidade de faixas pedida.</summary>
        private static TimeSpan PassoDasFaixas4X(DateTime de, DateTime ate, int faixas)
        {
            // The interval's ticks are divided by the band count, with a floor of one second in
            // ticks, then rounded up to whole seconds. One hour over 300 bands gives 12 s, and 100
            // s gives 1 s. A band count of zero or less is treated as 1, and a negative interval
            // gives 1 s.
            return TimeSpan.FromSeconds(Math.Ceiling(Math.Max(TimeSpan.TicksPerSecond, (ate - de).Ticks / Math.Max(1, faixas)) / (double)TimeSpan.TicksPerSecond));
        }

        /// <summary>Faixa com mais de 2 leituras vira 4 pontos: primeira, máximo,
        /// mínimo, última. Com 1 o ponto é único e com 2, nenhum extremo da faixa se perde.</summary>
        private static void AcrescentarPontosDaFaixa4X(FaixaLeitura4X faixa, List<DateTime> tempos, List<double> valores)
        {
            // The first reading is always emitted, so a single-reading band yields exactly one
            // point.
            tempos.Add(faixa.Primeira);
            valores.Add(faixa.ValorPrimeira);
            if (faixa.Quantidade <= 1) return;
            if (faixa.Quantidade > 2)
            {
                // Both extremes are placed at the band's midpoint. They are ordered so the line
                // first goes to the extreme nearest the first value. For example, with first=10,
                // max=12 and min=2, the max is drawn before the min.
                DateTime meio = faixa.Primeira + TimeSpan.FromTicks((faixa.Ultima - faixa.Primeira).Ticks / 2);
                bool sobeDepois = Math.Abs(faixa.ValorPrimeira - faixa.Maximo) < Math.Abs(faixa.ValorPrimeira - faixa.Minimo);
                tempos.Add(meio); valores.Add(sobeDepois ? faixa.Maximo : faixa.Minimo);
                tempos.Add(meio); valores.Add(sobeDepois ? faixa.Minimo : faixa.Maximo);
            }
            // The last reading closes the band, so with 2 readings the band yields first and last
            // only.
            tempos.Add(faixa.Ultima);
            valores.Add(faixa.ValorUltima);
        }

        /// <summary>Depois do zoom, agenda com uma espera a consulta do detalhe da
        /// faixa visível — aqui nada trava.</summary>
        private void PedirDetalheDaFaixa4X()
        {
            // Only aggregated charts need detail. Nothing is scheduled unless at least one probe's
            // overview is valid.
            if (!mAgregada4X || IsDisposed) return;
            if (!mVisaoGeral4X.Keys.Any(AgregadaValida4X)) return;
            // The timer is created once and disposed together with the form.
            if (mTimerDetalhe4X == null)
            {
                mTimerDetalhe4X = new System.Windows.Forms.Timer { Interval = V4X_ESPERA_DETALHE_MS };
                mTimerDetalhe4X.Tick += (s, e) => { mTimerDetalhe4X.Stop(); ExecutarDetalhe4X(); };
                Disposed += (s, e) => { mTimerDetalhe4X.Dispose(); };
            }
            // Stop followed by Start restarts the wait. A burst of zoom events therefore produces
            // one query, V4X_ESPERA_DETALHE_MS after the last event.
            mTimerDetalhe4X.Stop();
            mTimerDetalhe4X.Start();
        }

        /// <summary>Banco em background; o gráfico lê só o que já chegou do cache —
        /// nada depende de quando a consulta termina.</summary>
        private async void ExecutarDetalhe4X()
        {
            // The visible axis range is in OADate days. An empty or undefined range does nothing.
            double de = mFaixaPrincipalXMin4X, ate = mFaixaPrincipalXMax4X;
            if (!mAgregada4X || IsDisposed || double.IsNaN(de) || double.IsNaN(ate) || ate <= de) return;

            // Half the visible width is added on each side, and both ends are snapped outward to
            // quarter widths. For example, de=100 and ate=104 give a margin of 2, a quarter of 1,
            // and a query window from 98 to 106.
            double margem = (ate - de) * 0.5;
            // O trecho consultado é alinhado a um quarto da janela visível, de forma
            // que pequenos movimentos caem na mesma chave do cache.
            double largura = (ate - de) / 4;
            double inicio = Math.Floor((de - margem) / largura) * largura;
            double fim = Math.Ceiling((ate + margem) / largura) * largura;
            // The start is clamped to V4X_OADATE_ANO_2000, so a wide margin cannot reach back
            // before that date.
            DateTime deConsulta = Utc4X(DateTime.FromOADate(Math.Max(inicio, V4X_OADATE_ANO_2000)));
            DateTime ateConsulta = Utc4X(DateTime.FromOADate(fim));
            // The zoom step splits the visible range into about 300 bands, the same density as the
            // overview.
            TimeSpan passoZoom = PassoDasFaixas4X(DateTime.FromOADate(de), DateTime.FromOADate(ate), 300);
            List<PedidoDetalhe4X> pedidos = new List<PedidoDetalhe4X>();
            List<string> voltarParaGeral = new List<string>();

            foreach (KeyValuePair<string, List<FaixaLeitura4X>> vista in mVisaoGeral4X)
            {
                if (!AgregadaValida4X(vista.Key)) continue;
                // Once the zoom step is at least V4X_FATOR_RODA times the overview step, detail
                // would be no finer, so the probe returns to its overview.
                if (passoZoom.Ticks >= mPassoVisaoGeral4X.Ticks * V4X_FATOR_RODA)
                {
                    voltarParaGeral.Add(vista.Key);
                    continue;
                }
                long leituras = 0;
                foreach (FaixaLeitura4X faixa in vista.Value)
                    if (faixa.Ultima >= deConsulta && faixa.Primeira <= ateConsulta)
                        leituras += faixa.Quantidade;
                // Poucas leituras no trecho vêm cruas; muitas, em faixas do passo do zoom.
                bool cru = leituras <= (long)(300d * ((fim - inicio) / (ate - de)));
                PedidoDetalhe4X p = new PedidoDetalhe4X { IdSonda = vista.Key, Cru = cru, Passo = passoZoom, De = deConsulta, Ate = ateConsulta };
                // The key holds the probe, the mode (with the step when banded) and the exact
                // window ticks. A cache hit needs all of them to match.
                p.Chave = vista.Key + "|" + (cru ? "c" : "a" + passoZoom.Ticks.ToString(CultureInfo.InvariantCulture)) + "|" +
                          deConsulta.Ticks.ToString(CultureInfo.InvariantCulture) + "|" +
                          ateConsulta.Ticks.ToString(CultureInfo.InvariantCulture);
                pedidos.Add(p);
            }
            // Each run takes a new generation number. Results that arrive after a newer run has
            // started are discarded below.
            int geracao = ++mGeracaoDetalhe4X;
            // Any query still in flight from an earlier run is cancelled before a new one starts.
            CancelarDetalhe4X();
            // Only windows missing from the cache are queried. Cached ones are merged directly.
            List<PedidoDetalhe4X> faltam = pedidos.Where(p => !mCacheDetalhe4X.ContainsKey(p.Chave)).ToList();
            if (faltam.Count > 0)
            {
                CancellationTokenSource cancela = new CancellationTokenSource();
                mCancelaDetalhe4X = cancela;
                int empresa = _filtroIdEmpresa;
                Stopwatch relogio = Stopwatch.StartNew();
                // The loading mark is cleared in the finally below on every exit, including
                // cancellation and errors.
                MarcarCarregandoHistorico4X(true);
                Dictionary<string, DetalheLeituras4X> vindas;
                try
                {
                    // The query runs on a pool thread. Code after the await continues in the
                    // form's context, where the cache and the series are touched.
                    vindas = await Task.Run(() => ConsultarDetalhes4XOuNulo(faltam, empresa, cancela.Token));
                }
                catch (OperationCanceledException) { return; }
                catch (Exception ex)
                {
                    Class.ErroHelper.Registrar(ex, "graficoSonda.ExecutarDetalhe4X");
                    return;
                }
                finally { MarcarCarregandoHistorico4X(false); }
                // A null result, a disposed form or a newer generation means these results are
                // dropped without being cached.
                if (vindas == null || IsDisposed || geracao != mGeracaoDetalhe4X) return;
                mMsUltimoDetalhe4X = (int)relogio.ElapsedMilliseconds;
                foreach (KeyValuePair<string, DetalheLeituras4X> d in vindas)
                    GuardarDetalhe4X(d.Key, d.Value);
            }
            bool mudou = false;
            // Probes zoomed out too far go back to their plain overview.
            foreach (string idSonda in voltarParaGeral)
                mudou |= MesclarDetalhe4X(idSonda, null);
            // Every request is merged, whether it was just fetched or was already in the cache.
            foreach (PedidoDetalhe4X p in pedidos)
                if (mCacheDetalhe4X.TryGetValue(p.Chave, out DetalheLeituras4X detalheExato))
                    mudou |= MesclarDetalhe4X(p.IdSonda, detalheExato);
            // The charts are rebuilt only when some series changed: caches first, then a replot
            // that keeps the zoom, then the lines.
            if (mudou)
            {
                ExecutarPasso4X(AtualizarCachesAposPlotarDadosPorSonda, "cachesDetalhe");
                ExecutarPasso4X(ReplotarAdaptativoPreservandoZoom, "replotDetalhe");
                ExecutarPasso4X(RedesenharLinhas4X, "linhasDetalhe");
            }
        }

        /// <summary>Faz toda a consulta pesada fora da thread da interface.</summary>
        private static Dictionary<string, DetalheLeituras4X> ConsultarDetalhes4X(List<PedidoDetalhe4X> pedidos, int empresa, CancellationToken cancela)
        {
            // With summary tables, the window-based query handles all requests. Otherwise each
            // request is read here over a single connection.
            if (TemBarras4X())
                return ConsultarDetalhesJanela4X(pedidos, empresa, cancela);

            Dictionary<string, DetalheLeituras4X> detalhes = new Dictionary<string, DetalheLeituras4X>(StringComparer.Ordinal);
            LANLENOR.BD.ConexionNpgsqlPostgreSQL bd = null;
            try
            {
                bd = new LANLENOR.BD.ConexionNpgsqlPostgreSQL();
                Npgsql.NpgsqlConnection conn = bd.getConexionPostgreSQL();
                foreach (PedidoDetalhe4X p in pedidos)
                {
                    DetalheLeituras4X detalhe = new DetalheLeituras4X { De = p.De, Ate = p.Ate, Tempos = new List<DateTime>(), Valores = new List<double>() };
                    if (p.Cru)
                    {
                        // Raw requests come back in time order, through the rewritten source.
                        foreach (DetalheCru4X cru in LerCrusDoTrecho4X(conn, p.IdSonda, empresa, p.De, p.Ate, cancela))
                        { detalhe.Tempos.Add(cru.Horario); detalhe.Valores.Add(cru.Valor); }
                    }
                    else
                    {
                        Dictionary<string, List<FaixaLeitura4X>> unica = new Dictionary<string, List<FaixaLeitura4X>>(StringComparer.Ordinal);
                        // Banded requests use the zoom step between the request bounds, and each
                        // band is then expanded into points.
                        LerFaixas4X(conn, FiltroSondas4X(new[] { p.IdSonda }, empresa), new[] { p.IdSonda }, empresa, p.De, p.Ate, p.Passo, p.De, cancela, unica, null);
                        if (unica.TryGetValue(p.IdSonda, out List<FaixaLeitura4X> faixas))
                            foreach (FaixaLeitura4X faixa in faixas)
                                AcrescentarPontosDaFaixa4X(faixa, detalhe.Tempos, detalhe.Valores);
                    }
                    // Results are keyed by the request key, so the caller stores them under the
                    // same cache key.
                    detalhes[p.Chave] = detalhe;
                }
            }
            catch (Exception) when (cancela.IsCancellationRequested)
            {
                throw new OperationCanceledException(cancela);
            }
            finally
            {
                if (bd != null) bd.closeConexionPostgreSQL();
            }
            return detalhes;
        }

        /// <summary>
        /// Bounded cache: storing a key moves it to the end of the order list, and the oldest keys
        /// are evicted once more than V4X_CACHE_DETALHE remain. Reads do not refresh the order.
        /// </summary>
        private void GuardarDetalhe4X(string chave, DetalheLeituras4X detalhe)
        {
            mCacheDetalhe4X[chave] = detalhe;
            mOrdemCacheDetalhe4X.Remove(chave);
            mOrdemCacheDetalhe4X.Add(chave);
            while (mOrdemCacheDetalhe4X.Count > V4X_CACHE_DETALHE)
            {
                mCacheDetalhe4X.Remove(mOrdemCacheDetalhe4X[0]);
                mOrdemCacheDetalhe4X.RemoveAt(0);
            }
        }

        /// <summary>Recompõe a série da sonda a partir da visão geral, trocando pelas
        /// leituras do detalhe as faixas que ele cobre. Sem detalhe, volta à visão geral.
        /// Devolve false quando nada mudou.</summary>
        private bool MesclarDetalhe4X(string idSonda, DetalheLeituras4X detalhe)
        {
            // Returns false when the probe is not aggregated, has no plotted data or has no
            // overview.
            if (!AgregadaValida4X(idSonda)) return false;
            if (!_dadosPorSonda.TryGetValue(idSonda, out var ds)) return false;
            if (!mVisaoGeral4X.TryGetValue(idSonda, out var visao)) return false;
            var tempos = new List<DateTime>(); var valores = new List<double>(); bool trocou = false;
            foreach (var faixa in visao)
            {
                // All bands that overlap the detail window are dropped. The detail points are
                // inserted once, at the position of the first overlapping band.
                if (detalhe != null && faixa.Ultima >= detalhe.De && faixa.Primeira <= detalhe.Ate)
                {     // detalhe substitui as faixas que cobre; entra uma vez só
                    if (!trocou) { tempos.AddRange(detalhe.Tempos); valores.AddRange(detalhe.Valores); trocou = true; }
                }
                else AcrescentarPontosDaFaixa4X(faixa, tempos, valores);
            }
            // When no band overlaps, for example a detail window that falls in a gap, the block is
            // inserted by time instead.
            if (detalhe != null && !trocou) InserirEmOrdem4X(tempos, valores, detalhe.Tempos, detalhe.Valores);
            // Only timestamps are compared. Identical times mean no change is reported and the
            // series lists are left untouched.
            if (tempos.Count == ds.Item2.Count && tempos.SequenceEqual(ds.Item2)) return false;
            // The lists are refilled in place, so every holder of these list references sees the
            // new points.
            ds.Item2.Clear(); ds.Item2.AddRange(tempos);
            ds.Item3.Clear(); ds.Item3.AddRange(valores);
            // The probe's built series is removed, so it will be rebuilt from the updated lists.
            mSeries4X.Remove(idSonda);
            return true;
        }

        /// <summary>Insere o bloco novo no ponto da série em que ele se encaixa,
        /// mantendo tempos e valores alinhados.</summary>
        private static void InserirEmOrdem4X(List<DateTime> tempos, List<double> valores, List<DateTime> novosTempos, List<double> novosValores)
        {
            // An empty block leaves both lists unchanged.
            if (novosTempos.Count == 0) return;
            // The binary search needs tempos sorted, and its complement gives the insertion index.
            // For example, [1,3,5] with a new block [4,4.5] gives index 2, which yields
            // [1,3,4,4.5,5]. Values are inserted at the same index so both lists stay aligned.
            int pos = tempos.BinarySearch(novosTempos[0]);
            if (pos < 0) pos = ~pos;
            tempos.InsertRange(pos, novosTempos);
            valores.InsertRange(pos, novosValores);
        }
        #endregion
    }
}
