/*
 * Loads probe wear records from the PostgreSQL table "pacoteInfoDesgaste" for a chart and a paged
 * grid, shows load progress, and redraws the chart with adaptive point reduction. The chart query
 * fills flat timestamp and wear lists plus a per-probe dictionary, which are then copied into
 * double-array caches that the debounced replot reads. The grid is first sized by a COUNT query
 * and filled with empty placeholder rows. Pages of 200 rows are then fetched on a worker thread
 * and written back on the UI thread, guarded by a generation counter. Every query ANDs in the same
 * probe/company filter, whose SQL text and parameters are built by two methods that must stay in
 * step.
 */
using ScottPlot;
using ScottPlot.WinForms;
using LANLENOR.BD;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using static System.Net.Mime.MediaTypeNames;
using Color = ScottPlot.Color;

namespace LANLENOR.Visual.graficoSonda
{
    public partial class graficoSonda : Form, Class.IFormularioTraduzivel
    {
        /// <summary>
        /// Reads every record in the date range in ascending time order and rebuilds
        /// _listaTimestamps, _listaDesgaste and _dadosPorSonda from it. If a database error occurs
        /// partway through, the lists keep whatever rows were read before the error, and the error
        /// is shown to the user.
        /// </summary>
        private void ConsultarDadosDesgasteFiltrado(DateTime dataInicio, DateTime dataFim)
        {
            // All three collections are cleared up front, so a failed query leaves them empty or
            // partly filled rather than holding the previous range's data.
            _listaTimestamps.Clear();
            _listaDesgaste.Clear();
            _dadosPorSonda.Clear();

            // Declared outside the try so that the finally block can close the connection even
            // when opening it or running the query throws.
            ConexionNpgsqlPostgreSQL conn = null;
            try
            {
                conn = new ConexionNpgsqlPostgreSQL();
                var conexao = conn.getConexionPostgreSQL();

                // Npgsql accepts the @-prefixed placeholders here, and the values are bound
                // further down rather than formatted into the text.
                string sql = @"SELECT pid_timestamp_utc, pid_dado_atual, pid_id_sensor_software, pid_nome_sensor_software 
                                 FROM ""pacoteInfoDesgaste"" 
                                 WHERE pid_timestamp_utc >= @dataInicio 
                                   AND pid_timestamp_utc <= @dataFim";

                // MontarFiltroSondasSQL never returns an empty string, so in practice the
                // probe/company clause is always appended. When no company is set, the clause is
                // "1 = 0", which returns no rows.
                string filtroSonda = MontarFiltroSondasSQL();
                if (!string.IsNullOrEmpty(filtroSonda))
                {
                    sql += $" AND {filtroSonda}";
                }

                // Ascending order matters because the per-probe lists and the flat lists are later
                // turned into X arrays for SignalXY, which expects X values in increasing order.
                // pid_id breaks ties between records that share a timestamp.
                sql += " ORDER BY pid_timestamp_utc ASC, pid_id ASC";

                // The SQL text goes through PorSonda4X before execution, and the parameters are
                // bound afterwards. The placeholders in the final text must therefore match the
                // names added to the command.
                using (var cmd = new Npgsql.NpgsqlCommand(PorSonda4X(sql), conexao))
                {
                    cmd.Parameters.AddWithValue("@dataInicio", dataInicio);
                    cmd.Parameters.AddWithValue("@dataFim", dataFim);
                    AdicionarParametrosSondasSQL(cmd);

                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Each row is appended to the flat lists whether or not it has a probe
                            // id, so the flat series can hold points that appear in no per-probe
                            // series.
                            DateTime timestamp = LerTimestamp(reader);
                            double desgasteValue = LerDesgaste(reader);

                            _listaTimestamps.Add(timestamp);
                            _listaDesgaste.Add(desgasteValue);

                            // The Safe readers are used for these fields, so a null id or name is
                            // handled by LerCampoStringSafe and does not fail the whole read.
                            string idSonda = LerCampoStringSafe(reader, "pid_id_sensor_software");
                            string nomeSonda = LerCampoStringSafe(reader, "pid_nome_sensor_software");

                            // Rows with an empty probe id are left out of the per-probe dictionary
                            // only.
                            if (!string.IsNullOrEmpty(idSonda))
                            {
                                // The legend name is fixed by the first row seen for each id.
                                // Later rows with a different name do not change it.
                                if (!_dadosPorSonda.ContainsKey(idSonda))
                                {
                                    // If a probe has no name, its id is used in the legend.
                                    // Example: id "S7" with an empty name appears as "S7".
                                    string nomeFinal = string.IsNullOrEmpty(nomeSonda) ? idSonda : nomeSonda;
                                    _dadosPorSonda[idSonda] = new Tuple<string, List<DateTime>, List<double>>(nomeFinal, new List<DateTime>(), new List<double>());
                                }
                                _dadosPorSonda[idSonda].Item2.Add(timestamp);
                                _dadosPorSonda[idSonda].Item3.Add(desgasteValue);
                            }
                        }
                    }
                }
            }
            catch (Npgsql.NpgsqlException ex)
            {
                // Database errors and other errors are reported with different messages. Neither
                // is rethrown, so the caller carries on with whatever the collections hold.
                Class.ErroHelper.Mostrar(ex, "Erro ao consultar dados de desgaste filtrado");
            }
            catch (Exception ex)
            {
                Class.ErroHelper.Mostrar(ex, "Erro inesperado ao carregar dados de desgaste filtrado");
            }
            finally
            {
                // conn stays null if the constructor threw, and then there is nothing to close.
                if (conn != null)
                {
                    conn.closeConexionPostgreSQL();
                }
            }
        }

        /// <summary>
        /// Reads every matching row in the range, newest first, into _cacheGridDesgaste through
        /// AdicionarLinhaGrid, then sizes the grid to match. Unlike the paged path, the whole range
        /// is loaded in one pass.
        /// </summary>
        private void ConsultarDadosGridFiltrado(DateTime dataInicio, DateTime dataFim)
        {
            // The grid is set to zero rows before the cache is rebuilt, so it never shows a row
            // index that the cache has not filled yet.
            _cacheGridDesgaste.Clear();
            dgvDatosDesgasteTempo.RowCount = 0;

            ConexionNpgsqlPostgreSQL conn = null;
            try
            {
                conn = new ConexionNpgsqlPostgreSQL();
                var conexao = conn.getConexionPostgreSQL();

                string sql = @"SELECT pid_timestamp_utc, 
                                            pid_id_sensor_software, 
                                            pid_nome_sensor_software, 
                                            pid_dado_atual, 
                                            pid_wear_rate_mm_h, 
                                            pid_status,
                                            pid_id_arquivo_projeto_software,
                                            pid_id_modelo_3d_software,
                                            pid_id_dispositivo_hardware,
                                            pid_codigo_produto,
                                            pid_revisao_produto,
                                            pid_numero_ordem_compra,
                                            pid_rssi_intensidade_sinal_recebido,
                                            pid_contador_numero_pacote,
                                            pid_vida_bateria,
                                            pid_battery_voltage,
                                            pid_packet_loss_pct,
                                            pid_latency_ms,
                                            pid_temperature_sensor,
                                            pid_alert_flag,
                                            pid_raw_payload_json,
                                            pid_desvio_desgaste_vs_esperado_pct,
                                            pid_quantidade_medicoes_sugerida_restante,
                                            pid_intervalo_medicao_sugerido_horas,
                                            pid_modo_otimizacao_bateria
                                     FROM ""pacoteInfoDesgaste"" 
                                     WHERE pid_timestamp_utc >= @dataInicio
                                       AND pid_timestamp_utc <= @dataFim";

                // InserirColunas4XMQTTNaConsulta receives the open connection along with the
                // column list, and it runs before WHERE is appended, so it works on the SELECT
                // part only.
                sql = InserirColunas4XMQTTNaConsulta(sql, conexao);

                string filtroSonda = MontarFiltroSondasSQL();
                if (!string.IsNullOrEmpty(filtroSonda))
                {
                    sql += $" AND {filtroSonda}";
                }

                // Descending order puts the newest record in row 0, which is the reverse of the
                // chart lists. VerificarConsistenciaGridGrafico relies on this.
                sql += " ORDER BY pid_timestamp_utc DESC, pid_id DESC";

                using (var cmd = new Npgsql.NpgsqlCommand(PorSonda4X(sql), conexao))
                {
                    cmd.Parameters.AddWithValue("@dataInicio", dataInicio);
                    cmd.Parameters.AddWithValue("@dataFim", dataFim);
                    AdicionarParametrosSondasSQL(cmd);

                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Each row is appended to _cacheGridDesgaste, so the row index in the
                            // grid equals the order in which the rows were read.
                            AdicionarLinhaGrid(reader);
                        }
                    }
                }

                // RowCount is raised only after reading succeeds. On an error it stays at 0, even
                // if some rows already reached the cache.
                dgvDatosDesgasteTempo.RowCount = _cacheGridDesgaste.Count;
            }
            catch (Npgsql.NpgsqlException ex)
            {
                Class.ErroHelper.Mostrar(ex, "Erro ao consultar dados do grid filtrado");
            }
            catch (Exception ex)
            {
                Class.ErroHelper.Mostrar(ex, "Erro inesperado ao carregar dados do grid filtrado");
            }
            finally
            {
                if (conn != null)
                {
                    conn.closeConexionPostgreSQL();
                }
            }
        }

        private string MontarFiltroSondasSQL()
        {
            // A null list and an empty list are treated the same: the filter then falls back to
            // the company alone.
            if (_filtroIdSondas == null || _filtroIdSondas.Count == 0)
            {
                // With no valid company id (zero or negative), "1 = 0" makes every query return
                // nothing. It needs no parameter.
                if (_filtroIdEmpresa <= 0)
                {
                    return "1 = 0";
                }

                // No probe selected but a company set: every probe of that company is included.
                return "pid_id_empresa = @filtroIdEmpresa";
            }

            // One numbered placeholder per selected id, from 0 to Count - 1, in list order.
            var clausulas = new List<string>();
            for (int i = 0; i < _filtroIdSondas.Count; i++)
            {
                clausulas.Add($"@filtroSonda{i}");
            }

            // The ids themselves never go into the SQL text. Only the placeholder names do.
            string filtroSondas = $"pid_id_sensor_software IN ({string.Join(", ", clausulas)})";
            // The company check also applies when probes are selected. Without a valid company,
            // the selected ids are cancelled by "AND 1 = 0".
            if (_filtroIdEmpresa > 0)
            {
                filtroSondas += " AND pid_id_empresa = @filtroIdEmpresa";
            }
            else
            {
                filtroSondas += " AND 1 = 0";
            }

            return filtroSondas;
        }

        private void AdicionarParametrosSondasSQL(Npgsql.NpgsqlCommand cmd)
        {
            // Empty selection: at most the company parameter is bound. The "1 = 0" case needs
            // nothing.
            if (_filtroIdSondas == null || _filtroIdSondas.Count == 0)
            {
                if (_filtroIdEmpresa > 0)
                {
                    cmd.Parameters.AddWithValue("@filtroIdEmpresa", _filtroIdEmpresa);
                }
                return;
            }

            // Parameter i gets the value _filtroIdSondas[i], matching the placeholder
            // @filtroSonda{i} built in the same order.
            for (int i = 0; i < _filtroIdSondas.Count; i++)
            {
                cmd.Parameters.AddWithValue("@filtroSonda" + i.ToString(), _filtroIdSondas[i]);
            }

            if (_filtroIdEmpresa > 0)
            {
                cmd.Parameters.AddWithValue("@filtroIdEmpresa", _filtroIdEmpresa);
            }
        }

        /// <summary>
        /// Shows the tool-strip progress bar and label, set to 0–100 and 0%. Refresh repaints the
        /// strip at once instead of waiting for the message loop.
        /// </summary>
        private void IniciarProgresso()
        {
            tsbProgressBar.Visible = true;
            toolStripLabel.Visible = true;

            tsbProgressBar.Minimum = 0;
            tsbProgressBar.Maximum = 100;
            tsbProgressBar.Value = 0;
            toolStripLabel.Text = "0%";
            toolStrip1.Refresh();
        }

        /// <summary>
        /// Clamps the percentage to 0–100 before assigning it, because a ProgressBar throws when
        /// Value falls outside Minimum..Maximum. Example: 130 is shown as 100, and -5 as 0.
        /// </summary>
        private void AtualizarProgresso(int percentual, string descricao)
        {
            if (percentual < 0)
            {
                percentual = 0;
            }

            if (percentual > 100)
            {
                percentual = 100;
            }

            // The description follows the number in the label, for example "40% " plus the
            // description text.
            tsbProgressBar.Value = percentual;
            toolStripLabel.Text = $"{percentual}% {descricao}";
            toolStrip1.Refresh();
        }

        /// <summary>
        /// Shows 100% and the translated completion text, then hides the bar and the label.
        /// </summary>
        private void FinalizarProgresso()
        {
            tsbProgressBar.Value = 100;

            toolStripLabel.Text = Class.LanguageManager.T(V4X_TEXTO_CARGA_CONCLUIDA);
            toolStrip1.Refresh();

            // Blocks the calling thread for 300 ms, so the completion text is painted and stays
            // visible briefly before the controls are hidden.
            Thread.Sleep(300);

            tsbProgressBar.Visible = false;
            toolStripLabel.Visible = false;
            toolStrip1.Refresh();
        }

        /// <summary>
        /// Drops all paging state so that a new grid load starts from nothing. It runs before the
        /// new row count is queried.
        /// </summary>
        private void ResetarEstadoIncremental()
        {
            // The page sets are also changed from worker-thread failure handlers and UI callbacks,
            // so they are cleared under the same lock.
            lock (_lockPaginas)
            {
                _paginasCarregadas.Clear();
                _paginasEmCarregamento.Clear();
            }

            _cacheGridDesgaste.Clear();
            _totalRowCountDesgaste = 0;
            // Raising the generation makes AplicarPaginaNoCache discard any page that is still in
            // flight and was requested before this reset.
            _geracaoPaginasGrid++;

            // RowCount is assigned only when it is not already zero, which avoids a needless
            // change to the grid.
            if (dgvDatosDesgasteTempo.RowCount != 0)
            {
                dgvDatosDesgasteTempo.RowCount = 0;
            }

            // The pending selection is cleared with the rows, because the row indexes it refers to
            // no longer apply.
            _linhasMaterializadas.Clear();
            _selecaoPendenteRowIndex = -1;

            // The per-row UTC timestamps are filled from the worker thread in
            // ConsultarPaginaGridBanco, hence the separate lock.
            lock (_lockCacheTimestampUtc)
            {
                _cacheTimestampUtcPorLinha.Clear();
            }
        }

        /// <summary>
        /// Starts a paged grid load. It resets state, counts the matching rows, fills that many
        /// empty rows, and requests page 0. Later pages are loaded as the user scrolls.
        /// </summary>
        private void CarregarGridIncrementalInicial()
        {
            RedefinirBaseAtualizacaoAutomatica();
            // The reset runs before the count, so pages still in flight from a previous filter are
            // discarded against the new generation.
            ResetarEstadoIncremental();

            try
            {
                // Exceptions from the count query are not handled inside
                // ConsultarTotalRegistrosGrid. They land in the catch blocks below.
                _totalRowCountDesgaste = ConsultarTotalRegistrosGrid();

                // A count of zero leaves the grid empty, and no page request is made.
                if (_totalRowCountDesgaste <= 0)
                {
                    dgvDatosDesgasteTempo.RowCount = 0;
                    return;
                }

                // The cache is filled before RowCount is raised, so every row index the grid
                // exposes already has an entry in _cacheGridDesgaste.
                PreencherCachePlaceholder(_totalRowCountDesgaste);
                dgvDatosDesgasteTempo.RowCount = _totalRowCountDesgaste;

                // Only the first 200 rows are requested here. The request is asynchronous, so this
                // method returns before they arrive.
                CarregarPaginaGrid(0);
            }
            catch (Npgsql.NpgsqlException ex)
            {
                Class.ErroHelper.Mostrar(ex, "Erro ao iniciar carregamento do grid");
            }
            catch (Exception ex)
            {
                Class.ErroHelper.Mostrar(ex, "Erro inesperado ao iniciar grid");
            }
        }

        /// <summary>
        /// Fills the cache with one empty row per counted record, so row indexes line up with query
        /// offsets before any page arrives.
        /// </summary>
        private void PreencherCachePlaceholder(int totalLinhas)
        {
            _cacheGridDesgaste.Clear();
            // Setting Capacity first avoids repeated list growth when the count is large.
            _cacheGridDesgaste.Capacity = totalLinhas;

            for (int i = 0; i < totalLinhas; i++)
            {
                _cacheGridDesgaste.Add(CriarLinhaPlaceholder());
            }

            // None of the placeholder rows counts as loaded yet.
            _linhasMaterializadas.Clear();
        }

        /// <summary>
        /// Each placeholder holds 50 empty strings, so reading any column index below 50 from a row
        /// that has not loaded yet gives "" rather than null.
        /// </summary>
        private string[] CriarLinhaPlaceholder()
        {
            string[] linha = new string[50];
            for (int i = 0; i < 50; i++)
            {
                linha[i] = string.Empty;
            }

            return linha;
        }

        /// <summary>
        /// Counts the rows that the paged query will return. It applies the same date,
        /// probe/company and pid-limit clauses as ConsultarPaginaGridBanco, so the grid size
        /// matches the total available through paging.
        /// </summary>
        private int ConsultarTotalRegistrosGrid()
        {
            ConexionNpgsqlPostgreSQL conn = null;
            try
            {
                conn = new ConexionNpgsqlPostgreSQL();
                var conexao = conn.getConexionPostgreSQL();

                string sql = "SELECT COUNT(*) FROM \"pacoteInfoDesgaste\"";
                var whereClauses = new List<string>();

                // The date bounds come from the _ultimoFiltroDataInicio/_ultimoFiltroDataFim
                // fields rather than from parameters, and they are applied only in date-filter
                // mode.
                if (_modoFiltroData)
                {
                    whereClauses.Add("pid_timestamp_utc >= @dataInicio AND pid_timestamp_utc <= @dataFim");
                }

                string filtroSonda = MontarFiltroSondasSQL();
                if (!string.IsNullOrEmpty(filtroSonda))
                {
                    whereClauses.Add(filtroSonda);
                }

                // AdicionarFiltroPidLimiteGrid may add a clause, and
                // AdicionarParametroPidLimiteGrid must then bind its value. The two are called
                // together here and in the page query.
                AdicionarFiltroPidLimiteGrid(whereClauses);
                if (whereClauses.Count > 0)
                {
                    sql += " WHERE " + string.Join(" AND ", whereClauses);
                }

                // The command text is passed through PorSonda4X after the WHERE clauses are
                // joined, as the page query does.
                using (var cmd = new Npgsql.NpgsqlCommand(PorSonda4X(sql), conexao))
                {
                    if (_modoFiltroData)
                    {
                        cmd.Parameters.AddWithValue("@dataInicio", _ultimoFiltroDataInicio);
                        cmd.Parameters.AddWithValue("@dataFim", _ultimoFiltroDataFim);
                    }

                    AdicionarParametrosSondasSQL(cmd);
                    AdicionarParametroPidLimiteGrid(cmd);

                    // A null or DBNull result is treated as zero rows.
                    object result = cmd.ExecuteScalar();
                    if (result == null || result == DBNull.Value)
                    {
                        return 0;
                    }

                    // COUNT(*) comes back as a 64-bit value. Convert.ToInt32 throws
                    // OverflowException above int.MaxValue, and that exception reaches the
                    // caller's catch.
                    return Convert.ToInt32(result);
                }
            }
            finally
            {
                if (conn != null)
                {
                    conn.closeConexionPostgreSQL();
                }
            }
        }

        /// <summary>
        /// Requests one 200-row page in the background and returns at once. Each page is fetched at
        /// most once at a time, and a page that has already loaded is never fetched again within a
        /// generation.
        /// </summary>
        private void CarregarPaginaGrid(int paginaIndex)
        {
            // Negative indexes and an empty result set are ignored.
            if (paginaIndex < 0)
                return;

            if (_totalRowCountDesgaste <= 0)
                return;

            // Example: page 3 starts at offset 600. With a total of 550 rows, that page is past
            // the end and is skipped.
            int offset = paginaIndex * 200;
            if (offset >= _totalRowCountDesgaste)
                return;

            // The check and the mark-as-loading step happen under one lock, so two callers cannot
            // both start the same page.
            lock (_lockPaginas)
            {
                if (_paginasCarregadas.Contains(paginaIndex))
                    return;

                if (_paginasEmCarregamento.Contains(paginaIndex))
                    return;

                _paginasEmCarregamento.Add(paginaIndex);
            }

            // The generation is captured now, so a result that arrives after a reset can be
            // recognised as stale and dropped.
            int geracao = _geracaoPaginasGrid;
            // The context is captured on the calling thread. Inside Task.Run, Current would refer
            // to the worker thread instead.
            SynchronizationContext contextoUi = SynchronizationContext.Current;
            // The query runs on a thread-pool thread. Only AplicarPaginaNoCache touches the cache
            // and the grid, and it is posted back to the captured context when one exists.
            Task.Run(() =>
            {
                try
                {
                    var linhas = ConsultarPaginaGridBanco(offset, 200);
                    // Without a captured context the result is applied directly, and
                    // AplicarPaginaNoCache then marshals to the grid's thread itself through
                    // InvokeRequired.
                    if (contextoUi != null)
                        contextoUi.Post(_ => AplicarPaginaNoCache(geracao, paginaIndex, offset, linhas), null);
                    else
                        AplicarPaginaNoCache(geracao, paginaIndex, offset, linhas);
                }
                catch (Exception)
                {
                    // On failure, the page is only taken out of the in-flight set. It is not
                    // marked as loaded, so a later scroll can request it again.
                    lock (_lockPaginas)
                    {
                        _paginasEmCarregamento.Remove(paginaIndex);
                    }
                }
            });
        }

        /// <summary>
        /// Fetches rows offset..offset+limit-1 of the same filtered, newest-first set that
        /// ConsultarTotalRegistrosGrid counts. It returns them as string rows and records each
        /// row's typed UTC timestamp under its absolute row index.
        /// </summary>
        private List<string[]> ConsultarPaginaGridBanco(int offset, int limit)
        {
            var resultado = new List<string[]>(limit);

            ConexionNpgsqlPostgreSQL conn = null;
            try
            {
                conn = new ConexionNpgsqlPostgreSQL();
                var conexao = conn.getConexionPostgreSQL();

                string sql = @"SELECT pid_timestamp_utc, 
                                            pid_id_sensor_software, 
                                            pid_nome_sensor_software, 
                                            pid_dado_atual, 
                                            pid_wear_rate_mm_h, 
                                            pid_status,
                                            pid_id_arquivo_projeto_software,
                                            pid_id_modelo_3d_software,
                                            pid_id_dispositivo_hardware,
                                            pid_codigo_produto,
                                            pid_revisao_produto,
                                            pid_numero_ordem_compra,
                                            pid_rssi_intensidade_sinal_recebido,
                                            pid_contador_numero_pacote,
                                            pid_vida_bateria,
                                            pid_battery_voltage,
                                            pid_packet_loss_pct,
                                            pid_latency_ms,
                                            pid_temperature_sensor,
                                            pid_alert_flag,
                                            pid_raw_payload_json,
                                            pid_desvio_desgaste_vs_esperado_pct,
                                            pid_quantidade_medicoes_sugerida_restante,
                                            pid_intervalo_medicao_sugerido_horas,
                                            pid_modo_otimizacao_bateria
                                     FROM ""pacoteInfoDesgaste""";

                // Extra columns are added to the SELECT list before WHERE is built, as in
                // ConsultarDadosGridFiltrado.
                sql = InserirColunas4XMQTTNaConsulta(sql, conexao);
                var whereClauses = new List<string>();

                if (_modoFiltroData)
                {
                    whereClauses.Add("pid_timestamp_utc >= @dataInicio AND pid_timestamp_utc <= @dataFim");
                }

                string filtroSonda = MontarFiltroSondasSQL();
                if (!string.IsNullOrEmpty(filtroSonda))
                {
                    whereClauses.Add(filtroSonda);
                }

                AdicionarFiltroPidLimiteGrid(whereClauses);
                if (whereClauses.Count > 0)
                {
                    sql += " WHERE " + string.Join(" AND ", whereClauses);
                }

                // Paging by OFFSET needs a stable order. pid_id breaks ties between equal
                // timestamps, so rows are not repeated or skipped across page boundaries.
                sql += " ORDER BY pid_timestamp_utc DESC, pid_id DESC LIMIT @limit OFFSET @offset";

                using (var cmd = new Npgsql.NpgsqlCommand(PorSonda4X(sql), conexao))
                {
                    if (_modoFiltroData)
                    {
                        cmd.Parameters.AddWithValue("@dataInicio", _ultimoFiltroDataInicio);
                        cmd.Parameters.AddWithValue("@dataFim", _ultimoFiltroDataFim);
                    }

                    AdicionarParametrosSondasSQL(cmd);
                    AdicionarParametroPidLimiteGrid(cmd);
                    cmd.Parameters.AddWithValue("@limit", limit);
                    cmd.Parameters.AddWithValue("@offset", offset);

                    using (var reader = cmd.ExecuteReader())
                    {
                        // The index within the batch is added to offset to give the absolute grid
                        // row. Example: the 5th row of the batch at offset 400 is row 404.
                        int indexNoLote = 0;
                        while (reader.Read())
                        {
                            // A typed timestamp is recorded only when LerTimestampBrutoSafe
                            // succeeds. Rows where it fails get no entry in the timestamp cache.
                            if (LerTimestampBrutoSafe(reader, out DateTime timestampRaw))
                            {
                                RegistrarTimestampUtcTipado(offset + indexNoLote, timestampRaw);
                            }

                            resultado.Add(MontarLinhaGrid(reader));
                            // The row built by MontarLinhaGrid is replaced with the result of
                            // AnexarColunas4XMQTT, which also reads from the same reader position.
                            resultado[resultado.Count - 1] = AnexarColunas4XMQTT(resultado[resultado.Count - 1], reader);
                            indexNoLote++;
                        }
                    }
                }
            }
            finally
            {
                if (conn != null)
                {
                    conn.closeConexionPostgreSQL();
                }
            }

            return resultado;
        }

        /// <summary>
        /// Builds a grid row from 25 fields read as strings. The array order sets the column index,
        /// so index 0 is the timestamp and index 2 is pid_dado_atual, which is what
        /// VerificarConsistenciaGridGrafico compares. Reordering the array shifts those indexes.
        /// </summary>
        private string[] MontarLinhaGrid(Npgsql.NpgsqlDataReader reader)
        {
            return new string[]
            {
                LerCampoString(reader, "pid_timestamp_utc"),
                LerCampoString(reader, "pid_status"),
                LerCampoString(reader, "pid_dado_atual"),
                LerCampoString(reader, "pid_wear_rate_mm_h"),
                LerCampoString(reader, "pid_vida_bateria"),
                LerCampoString(reader, "pid_battery_voltage"),
                LerCampoString(reader, "pid_rssi_intensidade_sinal_recebido"),
                LerCampoString(reader, "pid_contador_numero_pacote"),
                LerCampoString(reader, "pid_packet_loss_pct"),
                LerCampoString(reader, "pid_latency_ms"),
                LerCampoString(reader, "pid_temperature_sensor"),
                LerCampoString(reader, "pid_alert_flag"),
                LerCampoString(reader, "pid_codigo_produto"),
                LerCampoString(reader, "pid_revisao_produto"),
                LerCampoString(reader, "pid_nome_sensor_software"),
                LerCampoString(reader, "pid_numero_ordem_compra"),
                LerCampoString(reader, "pid_id_arquivo_projeto_software"),
                LerCampoString(reader, "pid_id_modelo_3d_software"),
                LerCampoString(reader, "pid_id_sensor_software"),
                LerCampoString(reader, "pid_id_dispositivo_hardware"),
                LerCampoString(reader, "pid_desvio_desgaste_vs_esperado_pct"),
                LerCampoString(reader, "pid_quantidade_medicoes_sugerida_restante"),
                LerCampoString(reader, "pid_intervalo_medicao_sugerido_horas"),
                LerCampoString(reader, "pid_modo_otimizacao_bateria"),
                LerCampoString(reader, "pid_raw_payload_json")
            };
        }

        /// <summary>
        /// Writes a fetched page into the cache on the UI thread. Rows outside the current cache
        /// bounds are dropped, which covers pages that return after a reset has shrunk the cache.
        /// A page asked before the last reset (another generation) is dropped whole.
        /// </summary>
        private void AplicarPaginaNoCache(int geracao, int paginaIndex, int offset, List<string[]> linhas)
        {
            // A result that arrives after the grid is disposed is ignored.
            if (dgvDatosDesgasteTempo.IsDisposed)
            {
                return;
            }

            Action aplicar = () =>
            {
                // The generation check runs inside the action, on the UI thread, so it also sees a
                // reset that happens between BeginInvoke and execution.
                if (geracao != _geracaoPaginasGrid)
                {
                    return;
                }

                try
                {
                    // A null list is allowed. The page is then still marked as loaded, with no
                    // rows written.
                    if (linhas != null)
                    {
                        for (int i = 0; i < linhas.Count; i++)
                        {
                            int rowIndex = offset + i;
                            // Rows past the current cache size are skipped rather than throwing.
                            if (rowIndex >= 0 && rowIndex < _cacheGridDesgaste.Count)
                            {
                                _cacheGridDesgaste[rowIndex] = linhas[i];
                                _linhasMaterializadas.Add(rowIndex);
                            }
                        }
                    }

                    // The page moves from in flight to loaded even if some of its rows were
                    // dropped by the bounds check.
                    lock (_lockPaginas)
                    {
                        _paginasEmCarregamento.Remove(paginaIndex);
                        _paginasCarregadas.Add(paginaIndex);
                    }

                    // Only rows that exist in the grid are invalidated, so they repaint with the
                    // new cache values. Example: offset 400, 200 rows and RowCount 550 invalidate
                    // rows 400–549.
                    if (linhas != null && linhas.Count > 0 && dgvDatosDesgasteTempo.RowCount > 0)
                    {
                        int firstRow = offset;
                        int lastRow = Math.Min(offset + linhas.Count - 1, dgvDatosDesgasteTempo.RowCount - 1);
                        for (int rowIndex = firstRow; rowIndex <= lastRow; rowIndex++)
                        {
                            dgvDatosDesgasteTempo.InvalidateRow(rowIndex);
                        }
                    }

                    // A selection that was waiting for a row not loaded yet is applied once the
                    // page containing that row arrives. It is then cleared, so it is applied only
                    // once.
                    if (linhas != null
                        && linhas.Count > 0
                        && _selecaoPendenteRowIndex >= offset
                        && _selecaoPendenteRowIndex < (offset + linhas.Count))
                    {
                        int linhaSelecionada = _selecaoPendenteRowIndex;
                        _selecaoPendenteRowIndex = -1;
                        AplicarDestaquePorRowIndex(linhaSelecionada);
                    }

                }
                catch (Exception)
                {
                }
            };

            // If the grid was created on another thread, the update is queued with BeginInvoke.
            // InvalidOperationException, thrown when the control has no window handle, is caught
            // and the page is not applied.
            if (dgvDatosDesgasteTempo.InvokeRequired)
            {
                try
                {
                    dgvDatosDesgasteTempo.BeginInvoke(aplicar);
                }
                catch (InvalidOperationException)
                {
                }
            }
            else
            {
                // Already on the grid's thread, so the update runs at once.
                aplicar();
            }
        }

        /// <summary>
        /// Page generation. ResetarEstadoIncremental increments it, CarregarPaginaGrid captures it,
        /// and AplicarPaginaNoCache compares against it to drop stale pages.
        /// </summary>
        private int _geracaoPaginasGrid;

        /// <summary>
        /// Makes sure the page containing a given row has been requested.
        /// </summary>
        private void GarantirPaginaParaLinha(int rowIndex)
        {
            if (rowIndex < 0)
                return;

            // Pages are 200 rows long. Example: row 450 is on page 2.
            int paginaIndex = rowIndex / 200;

            bool jaCarregada;
            lock (_lockPaginas)
            {
                jaCarregada = _paginasCarregadas.Contains(paginaIndex) || _paginasEmCarregamento.Contains(paginaIndex);
            }

            // This checks the same sets that CarregarPaginaGrid checks again under its own lock.
            // It only avoids a needless call.
            if (!jaCarregada)
            {
                CarregarPaginaGrid(paginaIndex);
            }
        }

        /// <summary>
        /// Requests the page that holds a row 50 past the last fully visible row, so the next rows
        /// are loading before the user scrolls to them.
        /// </summary>
        private void VerificarProximidadeFimScroll()
        {
            if (dgvDatosDesgasteTempo.RowCount <= 0)
                return;

            int primeiraVisivel = dgvDatosDesgasteTempo.FirstDisplayedScrollingRowIndex;
            if (primeiraVisivel < 0)
                return;

            // Partly visible rows are not counted, so the look-ahead is measured from the last
            // fully shown row.
            int linhasVisiveis = dgvDatosDesgasteTempo.DisplayedRowCount(includePartialRow: false);
            // Example: first visible row 100 with 20 rows showing gives row 170, which is capped
            // at RowCount - 1 near the end. Only the page of that single row is requested, so
            // pages that are skipped over quickly stay unloaded until a later scroll reaches them.
            int ultimaProxima = primeiraVisivel + linhasVisiveis + 50;
            if (ultimaProxima >= dgvDatosDesgasteTempo.RowCount)
            {
                ultimaProxima = dgvDatosDesgasteTempo.RowCount - 1;
            }

            GarantirPaginaParaLinha(ultimaProxima);
        }

        /// <summary>
        /// Only vertical scrolling triggers page look-ahead.
        /// </summary>
        private void dgvDatosDesgasteTempo_Scroll(object sender, ScrollEventArgs e)
        {
            if (e.ScrollOrientation != ScrollOrientation.VerticalScroll)
            {
                return;
            }

            VerificarProximidadeFimScroll();
        }

        /// <summary>
        /// Compares the newest grid rows with the newest chart points and shows the counts in a
        /// message box. It reads the grid cache only, so placeholder rows whose page has not loaded
        /// are counted as missing values, not compared.
        /// </summary>
        private void VerificarConsistenciaGridGrafico(int sampleCount = 10)
        {
            // The sample size is capped by both collections. Example: sampleCount 10, 4 chart
            // points and 500 grid rows give 4 samples.
            int amostras = Math.Min(sampleCount, Math.Min(_listaTimestamps.Count, _cacheGridDesgaste.Count));
            int inconsistencias = 0;
            int linhasComValoresAusentes = 0;
            int falhasEncontradas = 0;

            for (int i = 0; i < amostras; i++)
            {
                // The index counts back from the end of the chart lists, so sample i is the i-th
                // newest chart point.
                DateTime refTimestamp = _listaTimestamps[_listaTimestamps.Count - 1 - i];
                double refY = _listaDesgaste[_listaDesgaste.Count - 1 - i];

                // Index 0 of the chart list is the oldest point (ascending order), while row 0 of
                // the grid is the newest, because it is sorted descending. The chart list is
                // therefore read from its end.
                string gridDate = _cacheGridDesgaste[i][0];
                string gridDesgaste = _cacheGridDesgaste[i][2];

                // A row with an empty date and an empty wear value is counted as missing and left
                // out of the comparison.
                if (string.IsNullOrEmpty(gridDate) && string.IsNullOrEmpty(gridDesgaste))
                {
                    linhasComValoresAusentes++;
                    continue;
                }

                // If a parse fails, the result keeps the type's default (DateTime.MinValue or 0),
                // and that default takes part in the comparison below.
                DateTime.TryParse(gridDate, out DateTime gridTimestamp);
                double.TryParse(gridDesgaste?.Replace(',', '.'), NumberStyles.Any, CultureInfo.InvariantCulture, out double gridY);

                // This counter goes up for each row that is actually compared.
                falhasEncontradas++;
                // A row is inconsistent when its timestamps differ at all, or when its wear values
                // differ by more than TOLERANCIA_Y_RELATIVA in absolute terms.
                if (refTimestamp != gridTimestamp || Math.Abs(refY - gridY) > TOLERANCIA_Y_RELATIVA)
                {
                    inconsistencias++;
                }
            }

            // The four counts fill the translated message in this order: samples, compared rows,
            // rows with missing values, inconsistencies.
            MessageBox.Show(
                string.Format(Class.LanguageManager.T("mb_9d9552991a"), amostras, falhasEncontradas, linhasComValoresAusentes, inconsistencias),
                Class.LanguageManager.T("mb_798befe89b"),
                MessageBoxButtons.OK,
                MessageBoxIcon.Information);
        }

        /// <summary>
        /// This button runs the grid-versus-chart check on the ten newest rows.
        /// </summary>
        private void tsbSendUpload_Click(object sender, EventArgs e)
        {
            VerificarConsistenciaGridGrafico(10);
        }

        /// <summary>
        /// Creates the debounce timer and attaches the plot events that schedule a replot. Calling
        /// it twice would attach the handlers twice.
        /// </summary>
        private void InicializarDownsampleAdaptativo()
        {
            ConfigurarTimerRecomputo();
            VincularEventosRecomputo();
        }

        private void ConfigurarTimerRecomputo()
        {
            // A WinForms timer fires Tick on the UI thread, so the replot can touch the plot
            // control directly.
            _timerRecomputoDownsample = new System.Windows.Forms.Timer();
            _timerRecomputoDownsample.Interval = DEBOUNCE_ZOOM_MS;
            _timerRecomputoDownsample.Tick += TimerRecomputoDownsample_Tick;
        }

        private void VincularEventosRecomputo()
        {
            gspDesgasteTempo.MouseUp += GspDesgasteTempo_MouseUp;
            gspDesgasteTempo.Resize += GspDesgasteTempo_Resize;
        }

        /// <summary>
        /// Copies the flat chart lists into arrays for adaptive replotting. Both caches are set to
        /// null when there is no data, and TemCacheParaReplotar then reports nothing to redraw.
        /// </summary>
        private void AtualizarCachesAposPlotarDados()
        {
            if (_listaTimestamps == null || _listaTimestamps.Count == 0)
            {
                _cacheXGeral = null;
                _cacheYGeral = null;
                return;
            }

            // The X values come from ConverterDateTimeParaDoubleArray, in the same ascending order
            // as _listaTimestamps.
            _cacheXGeral = ConverterDateTimeParaDoubleArray(_listaTimestamps);
            _cacheYGeral = _listaDesgaste.ToArray();
        }

        /// <summary>
        /// Rebuilds the per-probe array cache from _dadosPorSonda. The old entries are cleared
        /// first, so probes that are no longer present do not remain.
        /// </summary>
        private void AtualizarCachesAposPlotarDadosPorSonda()
        {
            _cachePorSonda.Clear();

            if (_dadosPorSonda == null || _dadosPorSonda.Count == 0)
            {
                return;
            }

            // Probes with no points get no entry, so the replot loop never sees empty arrays from
            // this cache.
            foreach (var kvp in _dadosPorSonda)
            {
                string idSonda = kvp.Key;
                var listaTs = kvp.Value.Item2;
                var listaVal = kvp.Value.Item3;

                // An empty list of timestamps skips the probe.
                if (listaTs == null || listaTs.Count == 0)
                {
                    continue;
                }

                double[] xs = ConverterDateTimeParaDoubleArray(listaTs);
                double[] ys = listaVal.ToArray();

                _cachePorSonda[idSonda] = Tuple.Create(xs, ys);
            }
        }

        /// <summary>
        /// Releasing the mouse after a pan or a zoom schedules a replot.
        /// </summary>
        private void GspDesgasteTempo_MouseUp(object sender, MouseEventArgs e)
        {
            AgendarRecomputoDownsample();
        }

        private void GspDesgasteTempo_Resize(object sender, EventArgs e)
        {
            AgendarRecomputoDownsample();
        }

        /// <summary>
        /// Restarts the debounce countdown. A burst of resize or mouse-up events then leads to a
        /// single replot DEBOUNCE_ZOOM_MS after the last event. Nothing is scheduled when adaptive
        /// mode is off, the timer has not been set up, or there is no cached data.
        /// </summary>
        private void AgendarRecomputoDownsample()
        {
            // Adaptive mode must be switched on through _downsampleAtivo for any replot to be
            // scheduled.
            if (!_downsampleAtivo)
            {
                return;
            }

            if (_timerRecomputoDownsample == null)
            {
                return;
            }

            // The timer is not started when there is nothing cached to redraw.
            if (!TemCacheParaReplotar())
            {
                return;
            }

            // Stop followed by Start resets the interval. Start alone would not delay a timer that
            // is already running.
            _timerRecomputoDownsample.Stop();
            _timerRecomputoDownsample.Start();
        }

        /// <summary>
        /// True when either the per-probe cache or the general X cache holds data.
        /// </summary>
        private bool TemCacheParaReplotar()
        {
            if (_cachePorSonda != null && _cachePorSonda.Count > 0)
            {
                return true;
            }

            if (_cacheXGeral != null && _cacheXGeral.Length > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The timer is stopped first, so the replot runs once per burst rather than on every
        /// interval.
        /// </summary>
        private void TimerRecomputoDownsample_Tick(object sender, EventArgs e)
        {
            // Stopping here means a new event during the replot starts a fresh countdown.
            _timerRecomputoDownsample.Stop();
            ReplotarAdaptativoPreservandoZoom();
        }

        /// <summary>
        /// Rebuilds the chart from the cached arrays for the current view. It keeps the user's axis
        /// limits and the selection highlight, and a flag prevents the replot from starting again
        /// while it is already running.
        /// </summary>
        private void ReplotarAdaptativoPreservandoZoom()
        {
            // Skips a replot that would start while another is in progress.
            if (_replotarEmAndamento)
            {
                return;
            }

            if (!TemCacheParaReplotar())
            {
                return;
            }

            _replotarEmAndamento = true;

            try
            {
                // The limits are read before Plot.Clear, which would otherwise lose the user's
                // zoom.
                AxisLimits limitesAtuais = ObterLimitesAtuaisSeguro();

                gspDesgasteTempo.Plot.Clear();
                LimparDestaquesEReferencias();
                // The order is clear, then remove the old highlights, then apply the base chart
                // settings, and only then add the series.
                ConfigurarGrafico();

                // Per-probe series take priority. The general series is drawn only when no probe
                // cache exists.
                if (_cachePorSonda.Count > 0)
                {
                    ReplotarSeriesPorSondaAdaptativo();
                }
                else
                {
                    ReplotarSerieGeralAdaptativo();
                }

                // Restoring the saved limits keeps the same view, so the reduced points match the
                // range being shown.
                RestaurarLimitesSeguro(limitesAtuais);
                // The highlight is reapplied after the clear, so the selected grid row stays
                // marked on the chart.
                AplicarDestaquePorLinhaSelecionada();

                gspDesgasteTempo.Refresh();
            }
            catch (Exception)
            {
            }
            finally
            {
                _replotarEmAndamento = false;
            }
        }

        /// <summary>
        /// Draws the single general series. Up to 5000 points are drawn in full as a scatter. Above
        /// that, points are reduced for the viewport.
        /// </summary>
        private void ReplotarSerieGeralAdaptativo()
        {
            if (_cacheXGeral == null || _cacheXGeral.Length == 0)
            {
                return;
            }

            // Example: 4800 points are drawn directly, while 12000 points go through
            // PlotarSerieAdaptativa.
            if (_cacheXGeral.Length <= 5000)
            {
                PlotarComoScatter(_cacheXGeral, _cacheYGeral);
                return;
            }

            PlotarSerieAdaptativa(_cacheXGeral, _cacheYGeral, null);
        }

        /// <summary>
        /// Draws each cached probe that passes the chart filter, using the same 5000-point
        /// threshold per probe, then shows the legend and applies the chart decoration.
        /// </summary>
        private void ReplotarSeriesPorSondaAdaptativo()
        {
            foreach (var kvp in _cachePorSonda)
            {
                bool sondaSelecionada = true;
                // The flag starts as true. FiltrarSondaGrafico4X can set it to false through ref
                // to hide this probe.
                FiltrarSondaGrafico4X(kvp.Key, ref sondaSelecionada);

                if (!sondaSelecionada)
                {
                    continue;
                }

                string idSonda = kvp.Key;
                double[] xs = kvp.Value.Item1;
                double[] ys = kvp.Value.Item2;

                // A series needs at least two points. Probes with a single reading are not drawn.
                if (xs == null || xs.Length < 2)
                {
                    continue;
                }

                string nomeSonda = ObterNomeSondaParaLegenda(idSonda);

                // Series within the threshold are drawn with markers, so individual readings stay
                // visible.
                if (xs.Length <= 5000)
                {
                    var sc = gspDesgasteTempo.Plot.Add.Scatter(xs, ys);
                    sc.LineWidth = 1f;
                    sc.MarkerSize = 4f;
                    sc.LegendText = nomeSonda;
                }
                else
                {
                    PlotarSerieAdaptativa(xs, ys, nomeSonda);
                }
            }

            // The legend and the decoration are applied once after all probes are added.
            gspDesgasteTempo.Plot.ShowLegend();
            DecorarGraficoPrincipal4X();
        }

        /// <summary>
        /// Looks up a probe's stored display name and falls back to its id when the probe is not in
        /// _dadosPorSonda.
        /// </summary>
        private string ObterNomeSondaParaLegenda(string idSonda)
        {
            if (_dadosPorSonda != null && _dadosPorSonda.ContainsKey(idSonda))
            {
                return _dadosPorSonda[idSonda].Item1;
            }

            return idSonda;
        }

        /// <summary>
        /// Draws a SignalXY series reduced to about two points per horizontal pixel over the
        /// visible X range. Data already within that budget is passed unchanged. It relies on xs
        /// being sorted ascending, because the first and last elements are used as the data extent.
        /// </summary>
        private void PlotarSerieAdaptativa(double[] xs, double[] ys, string legendText)
        {
            if (xs == null || xs.Length < 2)
            {
                return;
            }

            // Two points per pixel, with a minimum of 100. Example: a data area 800 px wide gives
            // a target of 1600 points.
            int alvoPixels = (int)(ObterLarguraViewportPixels() * 2d);
            if (alvoPixels < 100)
            {
                alvoPixels = 100;
            }

            // The visible range is the axis range clipped to the data extent, and
            // LocalizarFatiaVisivel turns it into index bounds within xs.
            ObterFaixaXVisivel(xs, out double xMin, out double xMax);
            LocalizarFatiaVisivel(xs, xMin, xMax, out int iIni, out int iFim);

            // Example: iIni 1000 and iFim 3999 give 3000 visible points.
            int pontosVisiveis = iFim - iIni + 1;
            // When the view holds fewer than two points, for example after panning off the data,
            // the whole series is used instead.
            if (pontosVisiveis < 2)
            {
                iIni = 0;
                iFim = xs.Length - 1;
                pontosVisiveis = xs.Length;
            }

            double[] xFinal;
            double[] yFinal;

            // At or under the target, the full arrays are drawn rather than just the visible
            // slice, and the plot clips what lies off screen.
            if (pontosVisiveis <= alvoPixels)
            {
                xFinal = xs;
                yFinal = ys;
            }
            else
            {
                // ReduzirPontosMinMaxFaixa receives the index range iIni..iFim and the target
                // count, and returns new arrays.
                ReduzirPontosMinMaxFaixa(xs, ys, iIni, iFim, alvoPixels, out xFinal, out yFinal);
            }

            // SignalXY expects X values in ascending order, which the ascending chart query and
            // per-probe lists supply.
            var plottable = gspDesgasteTempo.Plot.Add.SignalXY(xFinal, yFinal);
            plottable.LineWidth = 1f;

            if (!string.IsNullOrEmpty(legendText))
            {
                plottable.LegendText = legendText;
            }
        }

        /// <summary>
        /// Returns the pixel width of the plot's data area from the last render. If that width is
        /// unavailable or no more than 50, the control width minus 80 is used instead. When that is
        /// also under 100, 1000 is used. Example: a control 150 px wide gives 70, so 1000 is
        /// returned.
        /// </summary>
        private int ObterLarguraViewportPixels()
        {
            const int FALLBACK_MINIMO = 1000;

            try
            {
                // Before the first render, or if reading LastRender throws, the catch falls
                // through to the control-width estimate.
                var render = gspDesgasteTempo.Plot.RenderManager.LastRender;
                int dataWidth = (int)render.DataRect.Width;

                // A data area of 50 px or less is not treated as a real width.
                if (dataWidth > 50)
                {
                    return dataWidth;
                }
            }
            catch
            {
            }

            // The 80 px subtracted from the control width approximates the axis margins.
            int fallback = gspDesgasteTempo.Width - 80;
            if (fallback < 100)
            {
                fallback = FALLBACK_MINIMO;
            }

            return fallback;
        }

        /// <summary>
        /// Returns the X range to reduce over: the full data extent, narrowed to the current bottom
        /// axis range where the two overlap. Example: data 0..100 with axis 20..150 gives 20..100.
        /// xs must be non-empty and sorted ascending.
        /// </summary>
        private void ObterFaixaXVisivel(double[] xs, out double xMin, out double xMax)
        {
            // The defaults are the first and last X values, which are used when the axis range
            // cannot be read.
            xMin = xs[0];
            xMax = xs[xs.Length - 1];

            try
            {
                var rangeAtual = gspDesgasteTempo.Plot.Axes.Bottom.Range;
                double rMin = rangeAtual.Min;
                double rMax = rangeAtual.Max;

                // An axis range that contains NaN or is inverted is ignored, and the full data
                // extent is kept.
                if (!double.IsNaN(rMin) && !double.IsNaN(rMax) && rMax > rMin)
                {
                    if (rMin > xMin)
                    {
                        xMin = rMin;
                    }

                    if (rMax < xMax)
                    {
                        xMax = rMax;
                    }
                }
            }
            catch
            {
            }
        }
    }
}
