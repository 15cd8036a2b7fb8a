/*
 * Loads wear readings from the "pacoteInfoDesgaste" PostgreSQL table, plots them against time with
 * ScottPlot and shows the rows in a virtual-mode grid. The parameterless constructor does an
 * unfiltered load at once. The sensor-filtered constructor chains through SemFiltroDeSondas, so
 * the shared constructor loads unfiltered only when no sensor ids were given; it then either
 * defers the load or runs CarregarComFiltro. ConsultarDadosDesgaste fills the parallel time and
 * wear lists and the per-sensor dictionary, which PlotarDados or PlotarDadosPorSonda then read.
 * The grid reads the string rows that ConsultarDadosGrid caches, and the date-filter dialog reruns
 * the query, plot and grid.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Npgsql;
using ScottPlot;
using ScottPlot.Plottables;
using LANLENOR.BD;
using LANLENOR.Class;
using LANLENOR.Visual.formFiltroGenericoBD;

namespace LANLENOR.Visual.graficoSonda {
    public partial class graficoSonda : Form, IFormularioTraduzivel {
        /// <summary>
        /// Paint handler that fills a thin vertical bar in Tema4X.BordaCampo, centred in the
        /// sending panel, with its sizes scaled through E4X. If E4X returned its argument, a
        /// 100x100 panel would get a 4x40 rectangle at (48, 30).
        /// </summary>
        private void DesenharDivisoriaColuna4X(object sender, PaintEventArgs e) {
            Control painel = (Control)sender;
            int altura = E4X(40);
            System.Drawing.Rectangle bounds = new
                System.Drawing.Rectangle((painel.Width - E4X(4)) / 2, (painel.Height - altura) / 2,
                E4X(4), altura);
            Estilo4X.Preencher(e.Graphics, bounds, E4X(2), Tema4X.BordaCampo);
        }
        /// <summary>
        /// Passing true makes the shared constructor load the chart and grid at once, with no
        /// sensor filter.
        /// </summary>
        public graficoSonda() : this(true) {
        }

        private long _pidLimiteGrid = -1;
        private double _aoVivoXMinAntes = double.NaN;
        private double _aoVivoXMaxAntes = double.NaN;
        private readonly List<LeituraAoVivo> _aoVivoPendentesGrid = new List<LeituraAoVivo>();
        private readonly List<DataGridViewTextBoxColumn> _colunasGrid4XMQTT = new List<DataGridViewTextBoxColumn>();
        private readonly List<LinhaSonda4X> mLinhas4X = new List<LinhaSonda4X>();
        /// <summary>
        /// Keys here and in the other Ordinal dictionaries and sets match case-sensitively,
        /// character by character.
        /// </summary>
        private readonly Dictionary<string, RegistroSonda4X> mRegistros4X =
            new Dictionary<string, RegistroSonda4X>(StringComparer.Ordinal);
        private long mVersaoLinhas4X = long.MinValue;
        private long mAssinaturaListas4X = long.MinValue;
        private double mUltimoXMin4X = double.NaN;
        private double mUltimoXMax4X = double.NaN;
        private double mComumXMin4X = double.NaN;
        private double mComumXMax4X = double.NaN;
        private double mFaixaPrincipalXMin4X = double.NaN;
        private double mFaixaPrincipalXMax4X = double.NaN;
        private readonly Dictionary<string, SerieCache4X> mSeries4X =
            new Dictionary<string, SerieCache4X>(StringComparer.Ordinal);
        private double mYMax4X = 10d;
        private double mXMin4X = double.NaN;
        private double mXMax4X = double.NaN;
        private double mSpanVisivel4X = 1d;
        private readonly List<Text> mTextosNaBorda4X = new List<Text>();
        private readonly Dictionary<string, RegraVazio4X> mRegrasSonda4X =
            new Dictionary<string, RegraVazio4X>(StringComparer.Ordinal);
        private readonly Dictionary<string, SondaLeituras4X> mSensoresLista4X =
            new Dictionary<string, SondaLeituras4X>(StringComparer.Ordinal);
        private readonly List<int> mColunas4X = new List<int>();
        private int mArrasteInicioY4X = -1;
        private int mNovasFechadoEm4X = -1;
        private bool mEtiquetasTodas4X = true;
        private readonly Dictionary<string, decimal?[]> mEspessuras4X =
            new Dictionary<string, decimal?[]>(StringComparer.Ordinal);
        private readonly HashSet<string> mEspessurasPedidas4X =
            new HashSet<string>(StringComparer.Ordinal);
        private bool mEsferasVisiveis4X = true;
        private readonly List<System.Drawing.Image> mImagensMenuCalor4X = new List<System.Drawing.Image>();
        private double mReguaFy4X = 1d;
        private List<Peca3D.PontoDeCalor> mPontosCalor4X = new List<Peca3D.PontoDeCalor>();
        private readonly Dictionary<string, List<FaixaLeitura4X>> mVisaoGeral4X =
            new Dictionary<string, List<FaixaLeitura4X>>(StringComparer.Ordinal);
        private readonly Dictionary<string, long> mTotalReal4X =
            new Dictionary<string, long>(StringComparer.Ordinal);
        private readonly Dictionary<string, List<DateTime>> mListasAgregadas4X =
            new Dictionary<string, List<DateTime>>(StringComparer.Ordinal);
        private readonly Dictionary<string, DetalheLeituras4X> mCacheDetalhe4X =
            new Dictionary<string, DetalheLeituras4X>(StringComparer.Ordinal);
        private readonly List<string> mOrdemCacheDetalhe4X = new List<string>();
        private bool mAlturaAuto4X = true;
        private DateTime mUltimoApertar4X = DateTime.MinValue;
        private int mArrasteInicioX4X = -1;
        /// <summary>
        /// Parallel to _listaDesgaste: index i in one list pairs with index i in the other. Both
        /// are filled in the same read loop and cleared together, so their counts stay equal.
        /// </summary>
        private List<DateTime> _listaTimestamps = new List<DateTime>();
        private List<double> _listaDesgaste = new List<double>();
        /// <summary>
        /// Keyed by sensor id. Item1 is the display name: the sensor name, or the id when the name
        /// is empty. Item2 and Item3 are parallel time and wear lists in the order the query
        /// returned them. Rows with an empty id never reach this dictionary.
        /// </summary>
        private Dictionary<string, System.Tuple<string, List<DateTime>, List<double>>>
            _dadosPorSonda = new Dictionary<string, System.Tuple<string, List<DateTime>, List<double>>>();
        private List<string> _filtroIdSondas = new List<string>();
        /// <summary>
        /// Each entry is one grid row as display strings: the 25 base fields in AdicionarLinhaGrid
        /// order, followed by any columns AnexarColunas4XMQTT appends.
        /// </summary>
        private List<string[]> _cacheGridDesgaste = new List<string[]>();
        private readonly HashSet<int> _paginasCarregadas = new HashSet<int>();
        private readonly HashSet<int> _paginasEmCarregamento = new HashSet<int>();
        private readonly object _lockPaginas = new object();
        private readonly Dictionary<string, System.Tuple<double[], double[]>> _cachePorSonda
            = new Dictionary<string, System.Tuple<double[], double[]>>();
        private bool _downsampleAtivo = true;
        private int _selecaoPendenteRowIndex = -1;
        private double _ultimoDestaqueX = double.NaN;
        private double _ultimoDestaqueY = double.NaN;
        private readonly HashSet<int>
            _linhasMaterializadas = new HashSet<int>();
        /// <summary>
        /// Maps a grid row index to its UTC timestamp. It is only read or written under
        /// _lockCacheTimestampUtc.
        /// </summary>
        private readonly Dictionary<int, System.DateTime>
            _cacheTimestampUtcPorLinha = new Dictionary<int, System.DateTime>();
        private readonly object _lockCacheTimestampUtc = new object();
        /// <summary>
        /// Shared constructor. The grid is switched to virtual mode and its handlers are wired
        /// before any load, so the first RowCount change already pulls values from
        /// _cacheGridDesgaste.
        /// </summary>
        private graficoSonda(bool carregarSemFiltro) {
            InitializeComponent();

            LANLENOR.Class.complexClass.aplicarCorSelecaoLinhaDataGrid(dgvDatosDesgasteTempo);

            // In virtual mode the grid holds no cell values. RowCount sets how many rows exist,
            // and CellValueNeeded supplies each visible cell on demand.
            dgvDatosDesgasteTempo.VirtualMode = true;
            dgvDatosDesgasteTempo.CellValueNeeded += dgvDatosDesgasteTempo_CellValueNeeded;
            dgvDatosDesgasteTempo.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.None;
            dgvDatosDesgasteTempo.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.None;
            dgvDatosDesgasteTempo.Scroll += dgvDatosDesgasteTempo_Scroll;
            dgvDatosDesgasteTempo.SelectionChanged += dgvDatosDesgasteTempo_SelectionChanged;
            CriarColunasGrid4XMQTT();

            OcultarAbasDesabilitadas();
            // With true, the chart and grid load here under a progress display at 10% and 50%.
            // With false, only the grid layout is set, and the loading is left to the caller, as
            // in the filtered constructor.
            if (carregarSemFiltro) {
                IniciarProgresso();
                AtualizarProgresso(10, LanguageManager.T("Carregando dados..."));
                CarregarGraficoDesgaste();
                AtualizarProgresso(50, LanguageManager.T("Carregando grid..."));
                CarregarGridDesgaste();
                FinalizarProgresso();
            } else {
                ConfigurarGridDesgaste();
            }

            InicializarDownsampleAdaptativo();

            // Post-plot caches are refreshed only when this constructor actually plotted data.
            if (carregarSemFiltro) {
                AtualizarCachesAposPlotarDados();
            }
            PrepararVisual4X();
        }
        /// <summary>
        /// True for both null and an empty list. A null or empty filter therefore means a full
        /// unfiltered load in the shared constructor.
        /// </summary>
        private static bool SemFiltroDeSondas(List<string> idSondas) {
            return idSondas == null || idSondas.Count == 0;
        }
        #region Gráfico - Consultar e Plotar Dados
        #region Consultas e Plotagem

        /// <summary>
        /// The shared constructor runs first: it loads everything when idSondas is null or empty,
        /// and otherwise only prepares the grid. The filter fields are assigned after that step.
        /// </summary>
        public graficoSonda(List<string> idSondas, int idEmpresa)
            : this(SemFiltroDeSondas(idSondas)) {

            // Null is replaced with an empty list so that the Count check in CarregarComFiltro
            // cannot throw. With an empty list, CarregarComFiltro does nothing, because the shared
            // constructor already loaded everything.
            _filtroIdSondas = idSondas ?? new List<string>();
            _filtroIdEmpresa = idEmpresa;

            bool cargaAdiada = false;
            // AgendarCargaComFiltro4X can set cargaAdiada to true, in which case the load is not
            // started here.
            AgendarCargaComFiltro4X(ref cargaAdiada);
            if (!cargaAdiada) {
                CarregarComFiltro();
            }
        }

        /// <summary>
        /// Runs only when at least one sensor id is set. The order matters: query, clear and
        /// reconfigure the plot, plot, reset the incremental grid state, load the first grid rows,
        /// then refresh the caches and reapply the row highlight.
        /// </summary>
        private void CarregarComFiltro() {
            if (_filtroIdSondas.Count > 0) {
                IniciarProgresso();
                AtualizarProgresso(10, LanguageManager.T("Carregando dados..."));

                _listaTimestamps.Clear();
                _listaDesgaste.Clear();
                _dadosPorSonda.Clear();

                ConsultarDadosDesgaste();
                AtualizarProgresso(40, LanguageManager.T("Plotando..."));

                gspDesgasteTempo.Plot.Clear();
                ConfigurarGrafico();
                // A non-empty _dadosPorSonda means at least one row carried a sensor id, so each
                // sensor gets its own legend entry. Otherwise every point is drawn as one combined
                // series.
                if (_dadosPorSonda.Count > 0) {
                    PlotarDadosPorSonda();
                } else {
                    PlotarDados();
                }
                gspDesgasteTempo.Refresh();

                AtualizarProgresso(60, LanguageManager.T("Carregando grid..."));
                ResetarEstadoIncremental();
                CarregarGridIncrementalInicial();
                FinalizarProgresso();

                // The cache refresh takes the same branch as the plot above, so the caches
                // describe the series that were actually drawn.
                if (_dadosPorSonda.Count > 0) {
                    AtualizarCachesAposPlotarDadosPorSonda();
                } else {
                    AtualizarCachesAposPlotarDados();
                }
                AplicarDestaquePorLinhaSelecionada();
            }
        }

        /// <summary>
        /// Unfiltered load used by the shared constructor. It does not clear the plot first, and it
        /// always draws the combined series, even when _dadosPorSonda was filled.
        /// </summary>
        private void CarregarGraficoDesgaste() {
            ConsultarDadosDesgaste();
            ConfigurarGrafico();
            PlotarDados();
            gspDesgasteTempo.Refresh();
        }

        /// <summary>
        /// Rebuilds _listaTimestamps, _listaDesgaste and _dadosPorSonda from one query. On any
        /// failure the error is shown and not rethrown, so the lists keep whatever rows were read
        /// before the failure.
        /// </summary>
        private void ConsultarDadosDesgaste() {
            _listaTimestamps.Clear();
            _listaDesgaste.Clear();
            _dadosPorSonda.Clear();

            BD.ConexionNpgsqlPostgreSQL conexao = null;
            try {
                conexao = new BD.ConexionNpgsqlPostgreSQL();
                NpgsqlConnection conn = conexao.getConexionPostgreSQL();

                string sqlBase = @"SELECT pid_timestamp_utc, pid_dado_atual, pid_id_sensor_software, pid_nome_sensor_software 
                                 FROM ""pacoteInfoDesgaste""";

                // The sensor condition is added only when MontarFiltroSondasSQL returns text. Its
                // parameters are bound later by AdicionarParametrosSondasSQL on the same command.
                string condicaoSondas = MontarFiltroSondasSQL();
                if (!string.IsNullOrEmpty(condicaoSondas))
                    sqlBase += " WHERE " + condicaoSondas;

                // Rows come back ascending by time, with pid_id breaking ties, so each series has
                // non-decreasing X. SignalXY in PlotarComoSignal needs that ascending order.
                sqlBase += " ORDER BY pid_timestamp_utc ASC, pid_id ASC";

                // PorSonda4X receives the finished SQL and its result is what actually runs.
                using (NpgsqlCommand comando = new NpgsqlCommand(PorSonda4X(sqlBase), conn)) {
                    AdicionarParametrosSondasSQL(comando);

                    using (NpgsqlDataReader reader = comando.ExecuteReader(CommandBehavior.Default)) {
                        while (reader.Read()) {
                            // A null timestamp becomes DateTime.MinValue and a null wear becomes
                            // 0, so such rows still add a point instead of being dropped.
                            DateTime timestamp = LerTimestamp(reader);
                            double desgaste = LerDesgaste(reader);

                            _listaTimestamps.Add(timestamp);
                            _listaDesgaste.Add(desgaste);

                            string idSensor = LerCampoStringSafe(reader, "pid_id_sensor_software");
                            string nomeSensor = LerCampoStringSafe(reader, "pid_nome_sensor_software");

                            // Rows without a sensor id go only into the global lists.
                            if (!string.IsNullOrEmpty(idSensor)) {
                                if (!_dadosPorSonda.ContainsKey(idSensor)) {
                                    // The first row seen for a sensor fixes its display name.
                                    // Later rows with a different name do not change it.
                                    string nomeExibir = !string.IsNullOrEmpty(nomeSensor) ? nomeSensor : idSensor;
                                    _dadosPorSonda[idSensor] = new System.Tuple<string, List<DateTime>, List<double>>(
                                        nomeExibir,
                                        new List<DateTime>(),
                                        new List<double>()
                                    );
                                }
                                _dadosPorSonda[idSensor].Item2.Add(timestamp);
                                _dadosPorSonda[idSensor].Item3.Add(desgaste);
                            }
                        }
                    }
                }
            } catch (NpgsqlException ex) {
                ErroHelper.Mostrar(ex, "Erro ao consultar dados de desgaste");
            } catch (Exception ex) {
                ErroHelper.Mostrar(ex, "Erro inesperado ao carregar dados de desgaste");
            } finally {
                if (conexao != null) {
                    conexao.closeConexionPostgreSQL();
                }
            }
        }

        private DateTime LerTimestamp(NpgsqlDataReader reader) {
            int ordinal = reader.GetOrdinal("pid_timestamp_utc");
            if (reader.IsDBNull(ordinal)) {
                return DateTime.MinValue;
            }
            return reader.GetDateTime(ordinal);
        }

        private double LerDesgaste(NpgsqlDataReader reader) {
            int ordinal = reader.GetOrdinal("pid_dado_atual");
            if (reader.IsDBNull(ordinal)) {
                return 0;
            }
            return reader.GetDouble(ordinal);
        }

        /// <summary>
        /// Normalises the timestamp to UTC. Unspecified values are relabelled as UTC without
        /// shifting the clock, and Local values are converted. It returns false on a DB null or on
        /// any exception, such as a missing column.
        /// </summary>
        private bool TryLerTimestampUtcTipado(NpgsqlDataReader reader, out DateTime ts) {
            ts = default(DateTime);
            try {
                int ord = reader.GetOrdinal("pid_timestamp_utc");
                if (reader.IsDBNull(ord)) return false;
                DateTime v = reader.GetDateTime(ord);
                if (v.Kind == DateTimeKind.Unspecified) {
                    v = DateTime.SpecifyKind(v, DateTimeKind.Utc);
                } else if (v.Kind == DateTimeKind.Local) {
                    v = v.ToUniversalTime();
                }
                ts = v;
                return true;
            } catch (Exception) {
                return false;
            }
        }

        /// <summary>
        /// Negative row indices, such as the header row, are ignored.
        /// </summary>
        private void RegistrarTimestampUtcTipado(int rowIndex, DateTime ts) {
            if (rowIndex < 0) return;
            lock (_lockCacheTimestampUtc) {
                _cacheTimestampUtcPorLinha[rowIndex] = ts;
            }
        }

        private bool TryObterTimestampUtcTipado(int rowIndex, out DateTime ts) {
            lock (_lockCacheTimestampUtc) {
                return _cacheTimestampUtcPorLinha.TryGetValue(rowIndex, out ts);
            }
        }

        /// <summary>
        /// Unlike TryLerTimestampUtcTipado, this leaves DateTime.Kind exactly as the reader
        /// returned it.
        /// </summary>
        private bool LerTimestampBrutoSafe(NpgsqlDataReader reader, out DateTime ts) {
            ts = default(DateTime);
            try {
                int ord = reader.GetOrdinal("pid_timestamp_utc");
                if (reader.IsDBNull(ord)) return false;
                ts = reader.GetDateTime(ord);
                return true;
            } catch (Exception) {
                return false;
            }
        }

        /// <summary>
        /// The titles pass through LanguageManager.T. AjustarGraficoAo4X runs after the date axis
        /// is set.
        /// </summary>
        private void ConfigurarGrafico() {
            gspDesgasteTempo.Plot.Title(LanguageManager.T("Gráfico de desgaste"));
            gspDesgasteTempo.Plot.YLabel(LanguageManager.T("Desgaste (mm)"));
            gspDesgasteTempo.Plot.XLabel(LanguageManager.T("Data/Hora"));

            ConfigurarEixoDateTime();
            AjustarGraficoAo4X();
        }

        /// <summary>
        /// The bottom axis reads X values as OLE Automation dates, which is why every X array is
        /// built with ToOADate.
        /// </summary>
        private void ConfigurarEixoDateTime() {
            gspDesgasteTempo.Plot.Axes.DateTimeTicksBottom();
        }

        /// <summary>
        /// The threshold is inclusive: 5000 points are drawn as a scatter with markers, and 5001
        /// points as SignalXY. Nothing is added when there are no rows.
        /// </summary>
        private void PlotarDados() {
            if (_listaTimestamps.Count == 0)
                return;

            double[] doublesPosicao = ConverterDateTimeParaDoubleArray(_listaTimestamps);
            double[] doublesValores = _listaDesgaste.ToArray();

            if (_listaTimestamps.Count <= 5000) {
                PlotarComoScatter(doublesPosicao, doublesValores);
            } else {
                PlotarComoSignal(doublesValores);
            }
        }

        /// <summary>
        /// An OADate is whole days plus the fraction of the day, so 06:00 adds 0.25 to the day's
        /// value.
        /// </summary>
        private double[] ConverterDateTimeParaDoubleArray(List<DateTime> timestamps) {
            double[] resultado = new double[timestamps.Count];
            for (int i = 0; i < timestamps.Count; i++) {
                resultado[i] = timestamps[i].ToOADate();
            }
            return resultado;
        }

        private void PlotarComoScatter(double[] valoresX, double[] valoresY) {
            Scatter scatter = gspDesgasteTempo.Plot.Add.Scatter(valoresX, valoresY);
            scatter.LineWidth = 1f;
            scatter.MarkerSize = 4f;
        }

        /// <summary>
        /// Only valoresY is taken from the caller. X is rebuilt from _listaTimestamps, so both
        /// arrays must come from the same list load. It needs at least 2 points, which always holds
        /// on the path from PlotarDados, where there are more than 5000.
        /// </summary>
        private void PlotarComoSignal(double[] valoresY) {
            if (_listaTimestamps.Count < 2)
                return;

            gspDesgasteTempo.Plot.Add.SignalXY(ConverterDateTimeParaDoubleArray(_listaTimestamps), valoresY);
        }

        #endregion

        private void OcultarAbasDesabilitadas() {
            tabControl1.TabPages.Remove(tabPage2);
            tabControl2.TabPages.Remove(tabPage4);
            tabControl2.TabPages.Remove(tabPage5);
            tabControl2.TabPages.Remove(tabPage6);
            tabControl2.TabPages.Remove(tabPage7);
            tabControl2.TabPages.Remove(tabPage8);
            tabControl2.TabPages.Remove(tabPage9);
            tabControl2.TabPages.Remove(tabPage10);
        }
        #endregion

        #region Grid - Consultar Dados (mantendo existente)
        /// <summary>
        /// Sets the grid layout before the first incremental page load.
        /// </summary>
        private void CarregarGridDesgaste() {
            ConfigurarGridDesgaste();
            CarregarGridIncrementalInicial();
        }

        private void ConfigurarGridDesgaste() {
            dgvDatosDesgasteTempo.AutoGenerateColumns = false;
            dgvDatosDesgasteTempo.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            dgvDatosDesgasteTempo.RowHeadersVisible = false;
        }

        /// <summary>
        /// Loads every matching row at once into _cacheGridDesgaste. RowCount is zeroed first, and
        /// the row count is set only after all rows are read, so the grid never asks for rows that
        /// are not cached. If an error occurs, RowCount stays at 0 even if the cache holds some
        /// rows.
        /// </summary>
        private void ConsultarDadosGrid() {
            _cacheGridDesgaste.Clear();
            dgvDatosDesgasteTempo.RowCount = 0;

            BD.ConexionNpgsqlPostgreSQL conexao = null;
            try {
                conexao = new BD.ConexionNpgsqlPostgreSQL();
                NpgsqlConnection conn = conexao.getConexionPostgreSQL();

                string sqlBase = @"SELECT pid_timestamp_utc, 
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

                // The MQTT columns are inserted into the select list before the WHERE and ORDER BY
                // are appended.
                sqlBase = InserirColunas4XMQTTNaConsulta(sqlBase, conn);

                string condicaoSondas = MontarFiltroSondasSQL();
                if (!string.IsNullOrEmpty(condicaoSondas))
                    sqlBase += " WHERE " + condicaoSondas;

                // Descending order puts the newest reading in grid row 0. The chart query uses the
                // opposite order.
                sqlBase += " ORDER BY pid_timestamp_utc DESC, pid_id DESC";

                using (NpgsqlCommand comando = new NpgsqlCommand(PorSonda4X(sqlBase), conn)) {
                    AdicionarParametrosSondasSQL(comando);

                    using (NpgsqlDataReader reader = comando.ExecuteReader(CommandBehavior.Default)) {
                        while (reader.Read()) {
                            AdicionarLinhaGrid(reader);
                        }
                    }
                }

                dgvDatosDesgasteTempo.RowCount = _cacheGridDesgaste.Count;
            } catch (NpgsqlException ex) {
                ErroHelper.Mostrar(ex, "Erro ao consultar dados do grid");
            } catch (Exception ex) {
                ErroHelper.Mostrar(ex, "Erro inesperado ao carregar dados do grid");
            } finally {
                if (conexao != null) {
                    conexao.closeConexionPostgreSQL();
                }
            }
        }

        /// <summary>
        /// The array order, not the SELECT order, sets the column position: CellValueNeeded indexes
        /// the array directly by e.ColumnIndex, so this order must match the grid columns.
        /// </summary>
        private void AdicionarLinhaGrid(NpgsqlDataReader reader) {
            string timestamp = LerCampoString(reader, "pid_timestamp_utc");
            string status = LerCampoString(reader, "pid_status");
            string dadoAtual = LerCampoString(reader, "pid_dado_atual");
            string wearRateMmH = LerCampoString(reader, "pid_wear_rate_mm_h");
            string vidaBateria = LerCampoString(reader, "pid_vida_bateria");
            string batteryVoltage = LerCampoString(reader, "pid_battery_voltage");
            string rssi = LerCampoString(reader, "pid_rssi_intensidade_sinal_recebido");
            string contador = LerCampoString(reader, "pid_contador_numero_pacote");
            string packetLossPct = LerCampoString(reader, "pid_packet_loss_pct");
            string latencyMs = LerCampoString(reader, "pid_latency_ms");
            string temperatureSensor = LerCampoString(reader, "pid_temperature_sensor");
            string alertFlag = LerCampoString(reader, "pid_alert_flag");
            string codigoProduto = LerCampoString(reader, "pid_codigo_produto");
            string revisaoProduto = LerCampoString(reader, "pid_revisao_produto");
            string nomeSensor = LerCampoString(reader, "pid_nome_sensor_software");
            string numeroPedido = LerCampoString(reader, "pid_numero_ordem_compra");
            string idProjeto = LerCampoString(reader, "pid_id_arquivo_projeto_software");
            string id3d = LerCampoString(reader, "pid_id_modelo_3d_software");
            string idSensor = LerCampoString(reader, "pid_id_sensor_software");
            string idHw = LerCampoString(reader, "pid_id_dispositivo_hardware");
            string desvio = LerCampoString(reader, "pid_desvio_desgaste_vs_esperado_pct");
            string qtdMed = LerCampoString(reader, "pid_quantidade_medicoes_sugerida_restante");
            string intHoras = LerCampoString(reader, "pid_intervalo_medicao_sugerido_horas");
            string modoOpt = LerCampoString(reader, "pid_modo_otimizacao_bateria");
            string rawPayload = LerCampoString(reader, "pid_raw_payload_json");

            _cacheGridDesgaste.Add(new string[] {
                timestamp,
                status,
                dadoAtual,
                wearRateMmH,
                vidaBateria,
                batteryVoltage,
                rssi,
                contador,
                packetLossPct,
                latencyMs,
                temperatureSensor,
                alertFlag,
                codigoProduto,
                revisaoProduto,
                nomeSensor,
                numeroPedido,
                idProjeto,
                id3d,
                idSensor,
                idHw,
                desvio,
                qtdMed,
                intHoras,
                modoOpt,
                rawPayload
            });
            // The row just added is swapped for the array that AnexarColunas4XMQTT returns for
            // this reader row, which may add MQTT fields after the 25 base ones.
            _cacheGridDesgaste[_cacheGridDesgaste.Count - 1] = AnexarColunas4XMQTT(
                _cacheGridDesgaste[_cacheGridDesgaste.Count - 1], reader);
        }

        /// <summary>
        /// Cells outside the cached row, or past that row's array length, get no value and stay
        /// blank. GarantirPaginaParaLinha is called before the value is read.
        /// </summary>
        private void dgvDatosDesgasteTempo_CellValueNeeded(object sender, DataGridViewCellValueEventArgs e) {
            if (e.RowIndex < 0 || e.RowIndex >= _cacheGridDesgaste.Count) {
                return;
            }
            if (e.ColumnIndex < 0 || e.ColumnIndex >= _cacheGridDesgaste[e.RowIndex].Length) {
                return;
            }

            GarantirPaginaParaLinha(e.RowIndex);
            e.Value = _cacheGridDesgaste[e.RowIndex][e.ColumnIndex];
        }

        /// <summary>
        /// A DB null becomes an empty string. Other values go through ToString, so numbers and
        /// dates follow the current culture's format.
        /// </summary>
        private string LerCampoString(NpgsqlDataReader reader, string nomeCampo) {
            int ordinal = reader.GetOrdinal(nomeCampo);
            if (reader.IsDBNull(ordinal)) {
                return string.Empty;
            }
            return reader.GetValue(ordinal).ToString();
        }

        /// <summary>
        /// Returns null for a DB null, instead of the empty string that LerCampoString returns.
        /// </summary>
        private string LerCampoStringSafe(NpgsqlDataReader reader, string nomeCampo) {
            int ordinal = reader.GetOrdinal(nomeCampo);
            if (reader.IsDBNull(ordinal)) {
                return null;
            }
            return reader.GetValue(ordinal).ToString();
        }

        #region Grafico Separado por Sonda

        /// <summary>
        /// One scatter with markers per sensor, whatever its point count, unlike the 5000-point
        /// switch in PlotarDados. FiltrarSondaGrafico4X can exclude a sensor, and sensors with no
        /// points are skipped. The legend and DecorarGraficoPrincipal4X are applied even if every
        /// sensor was skipped.
        /// </summary>
        private void PlotarDadosPorSonda() {
            if (_dadosPorSonda.Count == 0) {
                return;
            }

            foreach (System.Collections.Generic.KeyValuePair<string,
                         System.Tuple<string, List<System.DateTime>, List<double>>> kvp in _dadosPorSonda) {
                bool passaNoFiltro = true;
                FiltrarSondaGrafico4X(kvp.Key, ref passaNoFiltro);
                if (!passaNoFiltro) continue;
                string nomeSonda = kvp.Value.Item1;
                List<System.DateTime> timestamps = kvp.Value.Item2;
                List<double> valores = kvp.Value.Item3;

                if (timestamps.Count == 0) continue;

                double[] doublesPosicao = ConverterDateTimeParaDoubleArray(timestamps);
                double[] doublesValores = valores.ToArray();

                Scatter scatter = gspDesgasteTempo.Plot.Add.Scatter(doublesPosicao, doublesValores);
                scatter.LineWidth = 1f;
                scatter.MarkerSize = 4f;
                scatter.LegendText = nomeSonda;
            }

            gspDesgasteTempo.Plot.ShowLegend();
            DecorarGraficoPrincipal4X();
        }
        #endregion

        #region Filtro
        private void tsbFiltro_Click(object sender, EventArgs e) {
            AbrirFiltroEAplicar();
        }

        /// <summary>
        /// The dialog is given mPrimeiraLeitura4X as the start of the whole period. Nothing happens
        /// unless it returns OK with FiltroAplicado set. When AplicarFiltroJanela4X returns true,
        /// the range is taken as handled and the standard reload is skipped.
        /// </summary>
        private void AbrirFiltroEAplicar() {
            using (filtroGenericoBD filtro = new filtroGenericoBD()) {
                filtro.InicioDoPeriodoInteiro = mPrimeiraLeitura4X;
                if (filtro.ShowDialog() == DialogResult.OK && filtro.FiltroAplicado) {
                    DateTime dataInicio = MontarDateTimeFiltro(filtro.FiltroDataInicio, filtro.FiltroHoraInicio);
                    DateTime dataFim = MontarDateTimeFiltro(filtro.FiltroDataFim, filtro.FiltroHoraFim);
                    if (AplicarFiltroJanela4X(dataInicio, dataFim)) {
                        return;
                    }
                    AplicarFiltro(dataInicio, dataFim);
                }
            }
        }

        /// <summary>
        /// Adds the parsed time of day to the date. For example, "08:15" gives the date at 08:15,
        /// and text that fails to parse leaves the time at midnight.
        /// </summary>
        private DateTime MontarDateTimeFiltro(DateTime data, string horaMascara) {
            TimeSpan horaPadrao = TimeSpan.Zero;
            TimeSpan hora;
            if (TimeSpan.TryParse(horaMascara, out hora)) {
                horaPadrao = hora;
            }
            return data.Date.Add(horaPadrao);
        }

        /// <summary>
        /// Same sequence as CarregarComFiltro, but it queries through
        /// ConsultarDadosDesgasteFiltrado and also clears the previous highlights and references.
        /// The date-mode flag and the range are stored before CarregarGridIncrementalInicial runs.
        /// </summary>
        private void AplicarFiltro(DateTime dataInicio, DateTime dataFim) {
            IniciarProgresso();
            AtualizarProgresso(10, LanguageManager.T("Carregando dados..."));

            ConsultarDadosDesgasteFiltrado(dataInicio, dataFim);
            AtualizarProgresso(40, LanguageManager.T("Plotando..."));

            gspDesgasteTempo.Plot.Clear();
            LimparDestaquesEReferencias();
            ConfigurarGrafico();
            if (_dadosPorSonda.Count > 0) {
                PlotarDadosPorSonda();
            } else {
                PlotarDados();
            }
            gspDesgasteTempo.Refresh();

            AtualizarProgresso(60, LanguageManager.T("Carregando grid..."));
            _modoFiltroData = true;
            _ultimoFiltroDataInicio = dataInicio;
            _ultimoFiltroDataFim = dataFim;
            CarregarGridIncrementalInicial();
            FinalizarProgresso();

            if (_dadosPorSonda.Count > 0) {
                AtualizarCachesAposPlotarDadosPorSonda();
            } else {
                AtualizarCachesAposPlotarDados();
            }
            AplicarDestaquePorLinhaSelecionada();
        }
#endregion
#endregion
    }
}
