/*
 * Shows wear readings from the "pacoteInfoDesgaste" table as a time chart and a read-only virtual
 * grid, optionally limited to a sensor-id list and a company. The chart query loads every matching
 * row at once, ascending by time, into a combined series and per-sensor series. The grid counts
 * the rows, fills blank placeholders and fetches 200-row pages, newest first, on worker threads as
 * cells are painted or scrolled near. A generation counter discards pages from an earlier load.
 * Selecting a grid row draws a red marker on the matching chart point, and zooming or resizing
 * redraws large series with min/max reduction.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Npgsql;
using LANLENOR.BD;
using LANLENOR.Class;
using ScottPlot;
using ScottPlot.Plottables;
using ScottPlot.WinForms;
using LANLENOR.Visual.formFiltroGenericoBD;
using System.Threading.Tasks;
using Color = ScottPlot.Color;
using Timer = System.Windows.Forms.Timer;

namespace LANLENOR.Visual.graficoSensor
{
    public partial class graficoSensor : Form, IFormularioTraduzivel
    {
        /// <summary>
        /// Combined series from the last chart query, kept parallel to _listaDesgaste index by
        /// index and in ascending time order. Rows with no sensor id land only here, never in
        /// _dadosPorSensor.
        /// </summary>
        private List<DateTime> _listaTimestamps = new List<DateTime>();
        /// <summary>
        /// Wear value for each point of _listaTimestamps. A NULL pid_dado_atual is stored as 0.0 by
        /// LerDesgaste.
        /// </summary>
        private List<double> _listaDesgaste = new List<double>();
        
        /// <summary>
        /// Series at or below this count are drawn as a scatter with markers. Larger series use
        /// SignalXY, plain or (after a zoom or resize) adaptive.
        /// </summary>
        private const int LIMIAR_SCATTER_SIGNAL = 5000;

        private int _filtroIdEmpresa = 0;

        // Dicionário para armazenar dados separados por sensor
        private Dictionary<string, Tuple<string, List<DateTime>, List<double>>> _dadosPorSensor = new Dictionary<string, Tuple<string, List<DateTime>, List<double>>>();
        
        // Lista de IDs dos sensores para filtrar
        private List<string> _filtroIdSensores = new List<string>();

        /// <summary>
        /// One 25-string row per grid row, indexed by grid row index. It is filled with blank
        /// placeholders up front, and each slot is replaced when its page arrives. CellValueNeeded
        /// reads from it, and writes happen on the UI thread.
        /// </summary>
        private List<string[]> _cacheGridDesgaste = new List<string[]>();

        /// <summary>
        /// Rows per page. Row r belongs to page r / 200, so row 450 is on page 2, which is fetched
        /// with OFFSET 400 and covers rows 400 to 599.
        /// </summary>
        private const int _pageSize = 200;
        /// <summary>
        /// Extra rows past the visible block that VerificarProximidadeFimScroll looks ahead, so the
        /// next page is requested before the user scrolls into it.
        /// </summary>
        private const int _scrollPreloadMargin = 50;
        /// <summary>
        /// Width of every cache row. It must equal the 25 grid columns and the 25 fields
        /// MontarLinhaGrid returns, in the same order.
        /// </summary>
        private const int _colunasCacheGrid = 25;
        /// <summary>
        /// Row total from the COUNT query of the current load. No page whose offset reaches this
        /// total is requested.
        /// </summary>
        private int _totalRowCountDesgaste = 0;
        /// <summary>
        /// Pages whose rows are in the cache, including pages whose query failed. This set is
        /// guarded by _lockPaginas together with _paginasEmCarregamento, so CarregarPaginaGrid can
        /// check both and claim a page in one locked step.
        /// </summary>
        private readonly HashSet<int> _paginasCarregadas = new HashSet<int>();
        /// <summary>
        /// Pages whose query is running on a worker thread. A page moves from here to
        /// _paginasCarregadas when its rows are applied or its query fails.
        /// </summary>
        private readonly HashSet<int> _paginasEmCarregamento = new HashSet<int>();
        private readonly object _lockPaginas = new object();
        /// <summary>
        /// Incremented on each reset. A worker's rows are applied only if the value it captured
        /// still matches, so a page from an earlier load or filter cannot overwrite the new cache.
        /// </summary>
        private int _geracaoGrid = 0;

        /// <summary>
        /// Per-sensor x (OADate) and y arrays keyed by sensor id, built after a per-sensor plot.
        /// When non-empty it takes precedence over the combined cache, both for adaptive replots
        /// and for locating a selected row.
        /// </summary>
        private Dictionary<string, Tuple<double[], double[]>> _cachePorSensor = new Dictionary<string, Tuple<double[], double[]>>();
        /// <summary>
        /// Set to true by AplicarFiltro and not cleared in this class. While it is true, the count
        /// and page queries add the date range held in _ultimoFiltroDataInicio and
        /// _ultimoFiltroDataFim.
        /// </summary>
        private bool _modoFiltroData = false;
        /// <summary>
        /// When false, mouse-up and resize no longer schedule the adaptive replot.
        /// </summary>
        private bool _downsampleAtivo = true;
        /// <summary>
        /// Points allowed per horizontal pixel of the data area. For example, a 900-pixel area
        /// allows 1800 points before reduction starts.
        /// </summary>
        private const double FATOR_DENSIDADE_PIXEL = 2.0;
        /// <summary>
        /// Width assumed when neither the last render nor the control width gives a usable value.
        /// </summary>
        private const int LARGURA_VIEWPORT_FALLBACK = 1000;
        /// <summary>
        /// Combined series as OADate x values and wear y values, rebuilt from the lists after a
        /// combined plot. Both arrays are null when there is no data.
        /// </summary>
        private double[] _cacheXGeral;
        private double[] _cacheYGeral;
        /// <summary>
        /// One-shot debounce timer. Each schedule restarts it, and its Tick stops it before
        /// replotting.
        /// </summary>
        private Timer _timerRecomputoDownsample;
        /// <summary>
        /// Quiet period before a replot. A burst of resize events spaced under 120 ms apart ends in
        /// a single replot.
        /// </summary>
        private const int DEBOUNCE_ZOOM_MS = 120;
        /// <summary>
        /// Blocks a nested replot from starting while one is already running.
        /// </summary>
        private bool _replotarEmAndamento = false;
        private double? _zoomXMin = null;
        private double? _zoomXMax = null;
        /// <summary>
        /// Bounds of the last applied date filter. Page queries read them on worker threads, so
        /// AplicarFiltro sets them before starting a grid load.
        /// </summary>
        private DateTime _ultimoFiltroDataInicio;
        private DateTime _ultimoFiltroDataFim;
        /// <summary>
        /// Grid row selected before its page was loaded, or -1 when there is none.
        /// AplicarPaginaNoCache highlights it once a page covering it arrives. Only the latest such
        /// row is kept.
        /// </summary>
        private int _selecaoPendenteRowIndex = -1;
        /// <summary>
        /// Rows whose placeholder has been replaced by real data. A row not in this set cannot be
        /// highlighted yet.
        /// </summary>
        private readonly HashSet<int> _linhasMaterializadas = new HashSet<int>();
        /// <summary>
        /// Red open-circle scatter marking the selected point. The reference is kept so the marker
        /// can be removed before a new one is added.
        /// </summary>
        private Scatter _marcadorSelecao;
        /// <summary>
        /// Crosshair through the selected point. It is moved in place when possible rather than
        /// recreated.
        /// </summary>
        private Crosshair _crosshairSelecao;
        /// <summary>
        /// Sensor id and coordinates of the highlight currently drawn; NaN means none.
        /// ApresentarDestaque compares against these to skip rebuilding an identical highlight.
        /// </summary>
        private string _ultimoDestaqueIdSensor;
        private double _ultimoDestaqueX = double.NaN;
        private double _ultimoDestaqueY = double.NaN;
        /// <summary>
        /// A grid value and a chart value match when they differ by at most this absolute amount,
        /// or by at most the relative tolerance below.
        /// </summary>
        private const double TOLERANCIA_Y_ABSOLUTA = 1e-3;
        /// <summary>
        /// Relative tolerance used by ToleranciaYAceitavel, measured against the larger magnitude
        /// of the two values.
        /// </summary>
        private const double TOLERANCIA_Y_RELATIVA = 1e-6;
        /// <summary>
        /// Raw database timestamps keyed by absolute grid row index. Page queries write it from
        /// worker threads and the UI thread reads it when highlighting, hence the lock.
        /// </summary>
        private readonly Dictionary<int, DateTime> _cacheTimestampUtcPorLinha = new Dictionary<int, DateTime>();
        private readonly object _lockCacheTimestampUtc = new object();

        /// <summary>
        /// Public entry for re-applying translated texts. Any exception is logged through
        /// ErroHelper.Registrar and not rethrown.
        /// </summary>
        public void AplicarIdioma()
        {
            try
            {
                Idioma_AtualizarTextos();
            }
            catch (Exception ex)
            {
                ErroHelper.Registrar(ex, "graficoSensor.AplicarIdioma");
            }
        }

        /// <summary>
        /// Looks up each caption with a key built from the form name, the control name and the
        /// property. The tab pages removed by OcultarAbasDesabilitadas still get their text set
        /// here, even though they are not displayed.
        /// </summary>
        private void Idioma_AtualizarTextos()
        {
            tabPage1.Text = LanguageManager.T("graficoSensor_tabPage1_Text");
            tabPage3.Text = LanguageManager.T("graficoSensor_tabPage3_Text");
            colPidTimestampUtc.HeaderText = LanguageManager.T("graficoSensor_colPidTimestampUtc_HeaderText");
            colPidStatus.HeaderText = LanguageManager.T("graficoSensor_colPidStatus_HeaderText");
            colPidDadoAtual.HeaderText = LanguageManager.T("graficoSensor_colPidDadoAtual_HeaderText");
            colPidWearRateMmH.HeaderText = LanguageManager.T("graficoSensor_colPidWearRateMmH_HeaderText");
            colPidVidaBateria.HeaderText = LanguageManager.T("graficoSensor_colPidVidaBateria_HeaderText");
            colPidBatteryVoltage.HeaderText = LanguageManager.T("graficoSensor_colPidBatteryVoltage_HeaderText");
            colPidRssiIntensidadeSinalRecebido.HeaderText = LanguageManager.T("graficoSensor_colPidRssiIntensidadeSinalRecebido_HeaderText");
            colPidContadorNumeroPacote.HeaderText = LanguageManager.T("graficoSensor_colPidContadorNumeroPacote_HeaderText");
            colPidPacketLossPct.HeaderText = LanguageManager.T("graficoSensor_colPidPacketLossPct_HeaderText");
            colPidLatencyMs.HeaderText = LanguageManager.T("graficoSensor_colPidLatencyMs_HeaderText");
            colPidTemperatureSensor.HeaderText = LanguageManager.T("graficoSensor_colPidTemperatureSensor_HeaderText");
            colPidAlertFlag.HeaderText = LanguageManager.T("graficoSensor_colPidAlertFlag_HeaderText");
            colPidCodigoProduto.HeaderText = LanguageManager.T("graficoSensor_colPidCodigoProduto_HeaderText");
            colPidRevisaoProduto.HeaderText = LanguageManager.T("graficoSensor_colPidRevisaoProduto_HeaderText");
            colPidNomeSensorSoftware.HeaderText = LanguageManager.T("graficoSensor_colPidNomeSensorSoftware_HeaderText");
            colPidNumeroOrdemCompra.HeaderText = LanguageManager.T("graficoSensor_colPidNumeroOrdemCompra_HeaderText");
            colPidIdArquivoProjetoSoftware.HeaderText = LanguageManager.T("graficoSensor_colPidIdArquivoProjetoSoftware_HeaderText");
            colPidIdModelo3dSoftware.HeaderText = LanguageManager.T("graficoSensor_colPidIdModelo3dSoftware_HeaderText");
            colPidIdSensorSoftware.HeaderText = LanguageManager.T("graficoSensor_colPidIdSensorSoftware_HeaderText");
            colPidIdDispositivoHardware.HeaderText = LanguageManager.T("graficoSensor_colPidIdDispositivoHardware_HeaderText");
            colPidDesvioDesgasteVsEsperadoPct.HeaderText = LanguageManager.T("graficoSensor_colPidDesvioDesgasteVsEsperadoPct_HeaderText");
            colPidQuantidadeMedicoesSugeridaRestante.HeaderText = LanguageManager.T("graficoSensor_colPidQuantidadeMedicoesSugeridaRestante_HeaderText");
            colPidIntervaloMedicaoSugeridoHoras.HeaderText = LanguageManager.T("graficoSensor_colPidIntervaloMedicaoSugeridoHoras_HeaderText");
            colPidModoOtimizacaoBateria.HeaderText = LanguageManager.T("graficoSensor_colPidModoOtimizacaoBateria_HeaderText");
            colPidRawPayloadJson.HeaderText = LanguageManager.T("graficoSensor_colPidRawPayloadJson_HeaderText");
            tabPage4.Text = LanguageManager.T("graficoSensor_tabPage4_Text");
            tabPage5.Text = LanguageManager.T("graficoSensor_tabPage5_Text");
            tabPage6.Text = LanguageManager.T("graficoSensor_tabPage6_Text");
            tabPage7.Text = LanguageManager.T("graficoSensor_tabPage7_Text");
            tabPage8.Text = LanguageManager.T("graficoSensor_tabPage8_Text");
            tabPage9.Text = LanguageManager.T("graficoSensor_tabPage9_Text");
            tabPage10.Text = LanguageManager.T("graficoSensor_tabPage10_Text");
            tabPage2.Text = LanguageManager.T("graficoSensor_tabPage2_Text");
            tsbSair.Text = LanguageManager.T("graficoSensor_tsbSair_Text");
            tsbSalvarEnviar.Text = LanguageManager.T("graficoSensor_tsbSalvarEnviar_Text");
            tsbGuardar.Text = LanguageManager.T("graficoSensor_tsbGuardar_Text");
            tsbAdicinar.Text = LanguageManager.T("graficoSensor_tsbAdicinar_Text");
            tsbAlterar.Text = LanguageManager.T("graficoSensor_tsbAlterar_Text");
            tsbAlterar.ToolTipText = LanguageManager.T("graficoSensor_tsbAlterar_ToolTipText");
            tsbClearUpload.Text = LanguageManager.T("graficoSensor_tsbClearUpload_Text");
            tsbExcluir.Text = LanguageManager.T("graficoSensor_tsbExcluir_Text");
            tsbExcluir.ToolTipText = LanguageManager.T("graficoSensor_tsbExcluir_ToolTipText");
            tsbSendUpload.Text = LanguageManager.T("graficoSensor_tsbSendUpload_Text");
            tsbFiltro.Text = LanguageManager.T("graficoSensor_tsbFiltro_Text");
            Text = LanguageManager.T("graficoSensor_Form_Text");
            tsbRecuperarExcluido.Text = LanguageManager.T("graficoSensor_tsbRecuperarExcluido_Text");
        }

        /// <summary>
        /// Texts are translated at load time, after the constructor has already finished querying
        /// and showing its progress messages.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            AplicarIdioma();
        }

        /// <summary>
        /// Loads everything unfiltered. The chart query and plot run first, then the grid count and
        /// the request for page 0, all called from the UI thread with the progress bar updated
        /// between steps. Downsampling events are wired only after the first plot. Only the
        /// combined cache is filled here, so adaptive replots of this view redraw the combined
        /// series.
        /// </summary>
        public graficoSensor()
        {
            InitializeComponent();
            complexClass.aplicarCorSelecaoLinhaDataGrid(dgvDatosDesgasteTempo);
            // In virtual mode the grid stores no values and raises CellValueNeeded for each
            // visible cell, which is what lets rows be fetched page by page.
            dgvDatosDesgasteTempo.VirtualMode = true;
            dgvDatosDesgasteTempo.CellValueNeeded += dgvDatosDesgasteTempo_CellValueNeeded;
            dgvDatosDesgasteTempo.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.None;
            dgvDatosDesgasteTempo.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.None;
            // Vertical scrolling drives prefetching, and selection drives the chart highlight.
            dgvDatosDesgasteTempo.Scroll += dgvDatosDesgasteTempo_Scroll;
            dgvDatosDesgasteTempo.SelectionChanged += dgvDatosDesgasteTempo_SelectionChanged;
            // Tabs are removed before any loading, leaving only the wear-versus-time tab visible.
            OcultarAbasDesabilitadas();
            IniciarProgresso();
            AtualizarProgresso(10, "Consultando dados do grafico...");
            CarregarGraficoDesgaste();
            AtualizarProgresso(50, "Consultando dados do grid...");
            CarregarGridDesgaste();
            FinalizarProgresso();
            InicializarDownsampleAdaptativo();
            AtualizarCachesAposPlotarDados();
        }

        /// <summary>
        /// Runs the parameterless constructor first, which loads and plots every row with no
        /// filter. Only then are the sensor ids and the company stored and, if the list is
        /// non-empty, the chart and grid reloaded with the filter. A null list becomes empty, which
        /// leaves the unfiltered view in place.
        /// </summary>
        public graficoSensor(List<string> idSensores, int idEmpresa) : this()
        {
            _filtroIdSensores = idSensores ?? new List<string>();
            _filtroIdEmpresa = idEmpresa;
            if (_filtroIdSensores.Count > 0)
            {
                IniciarProgresso();
                AtualizarProgresso(10, "Aplicando filtro de sensores...");
                _listaTimestamps.Clear();
                _listaDesgaste.Clear();
                _dadosPorSensor.Clear();
                ConsultarDadosDesgaste();
                AtualizarProgresso(40, "Atualizando grafico...");
                // The unfiltered plot drawn by the base constructor is cleared before the filtered
                // series are added.
                gspDesgasteTempo.Plot.Clear();
                ConfigurarGrafico();
                // Per-sensor scatters are used when at least one row carried a sensor id.
                // Otherwise the combined series is drawn.
                if (_dadosPorSensor.Count > 0)
                {
                    PlotarDadosPorSensor();
                }
                else
                {
                    PlotarDados();
                }
                gspDesgasteTempo.Refresh();
                AtualizarProgresso(60, "Atualizando grid...");
                // The reset increments the grid generation, so page 0 requested by the base
                // constructor for the unfiltered grid is discarded if it arrives later.
                ResetarEstadoIncremental();
                CarregarGridIncrementalInicial();
                FinalizarProgresso();
                // Caches follow the same branch as the plot, so adaptive replots redraw the same
                // kind of series that was drawn.
                if (_dadosPorSensor.Count > 0)
                {
                    AtualizarCachesAposPlotarDadosPorSensor();
                }
                else
                {
                    AtualizarCachesAposPlotarDados();
                }
                // Does nothing unless the plot's handle already exists and exactly one grid row is
                // selected.
                AplicarDestaquePorLinhaSelecionada();
            }
        }

        /// <summary>
        /// Chart path of the parameterless constructor. It draws the combined series even when rows
        /// carry sensor ids.
        /// </summary>
        private void CarregarGraficoDesgaste()
        {
            ConsultarDadosDesgaste();
            ConfigurarGrafico();
            PlotarDados();
            gspDesgasteTempo.Refresh();
        }

        /// <summary>
        /// Loads every chart point in ascending time, with pid_id breaking ties, into the combined
        /// lists. Rows with a sensor id also go into that sensor's lists. The ascending order
        /// matters because SignalXY and the binary searches used for zoom and highlighting need
        /// sorted x. An error is shown and leaves whatever was read so far. The connection is
        /// closed in every case.
        /// </summary>
        private void ConsultarDadosDesgaste()
        {
            _listaTimestamps.Clear();
            _listaDesgaste.Clear();
            _dadosPorSensor.Clear();

            ConexionNpgsqlPostgreSQL conexionNpgsql = null;
            
            try
            {
                conexionNpgsql = new ConexionNpgsqlPostgreSQL();
                NpgsqlConnection connection = conexionNpgsql.getConexionPostgreSQL();

                string query = @"SELECT pid_timestamp_utc, pid_dado_atual, pid_id_sensor_software, pid_nome_sensor_software 
                                 FROM ""pacoteInfoDesgaste""";
                
                // Empty when there is no sensor list. Otherwise it is an IN list of numbered
                // parameters, which AdicionarParametrosSensoresSQL fills on the same command.
                string filtroSensores = MontarFiltroSensoresSQL();
                if (!string.IsNullOrEmpty(filtroSensores))
                {
                    query += " WHERE " + filtroSensores;
                }
                
                query += " ORDER BY pid_timestamp_utc ASC, pid_id ASC";

                using (NpgsqlCommand cmd = new NpgsqlCommand(query, connection))
                {
                    AdicionarParametrosSensoresSQL(cmd);
                    using (NpgsqlDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            DateTime timestamp = LerTimestamp(reader);
                            double desgaste = LerDesgaste(reader);

                            _listaTimestamps.Add(timestamp);
                            _listaDesgaste.Add(desgaste);

                            string idSensor = LerCampoStringSafe(reader, "pid_id_sensor_software");
                            string nomeSensor = LerCampoStringSafe(reader, "pid_nome_sensor_software");

                            // Rows without a sensor id stay only in the combined series.
                            if (!string.IsNullOrEmpty(idSensor))
                            {
                                if (!_dadosPorSensor.ContainsKey(idSensor))
                                {
                                    // The display name comes from the first row seen for the
                                    // sensor, or from the id if that row has no name. Later rows
                                    // do not change it.
                                    string nomeExibicao = !string.IsNullOrEmpty(nomeSensor) ? nomeSensor : idSensor;
                                    _dadosPorSensor[idSensor] = new Tuple<string, List<DateTime>, List<double>>(nomeExibicao, new List<DateTime>(), new List<double>());
                                }
                                
                                var tupla = _dadosPorSensor[idSensor];
                                tupla.Item2.Add(timestamp);
                                tupla.Item3.Add(desgaste);
                            }
                        }
                    }
                }
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao consultar dados de desgaste");
            }
            catch (Exception ex)
            {
                ErroHelper.Mostrar(ex, "Erro inesperado ao carregar dados de desgaste");
            }
            finally
            {
                if (conexionNpgsql != null)
                {
                    conexionNpgsql.closeConexionPostgreSQL();
                }
            }
        }

        /// <summary>
        /// A NULL timestamp becomes DateTime.MinValue instead of skipping the row, so the combined
        /// and per-sensor lists keep one entry per database row.
        /// </summary>
        private DateTime LerTimestamp(NpgsqlDataReader reader)
        {
            int indiceTimestamp = reader.GetOrdinal("pid_timestamp_utc");
            
            if (reader.IsDBNull(indiceTimestamp))
            {
                return DateTime.MinValue;
            }
            
            return reader.GetDateTime(indiceTimestamp);
        }

        /// <summary>
        /// A NULL wear value is plotted as 0.0.
        /// </summary>
        private double LerDesgaste(NpgsqlDataReader reader)
        {
            int indiceDesgaste = reader.GetOrdinal("pid_dado_atual");
            
            if (reader.IsDBNull(indiceDesgaste))
            {
                return 0.0;
            }
            
            return reader.GetDouble(indiceDesgaste);
        }

        private bool TryLerTimestampUtcTipado(NpgsqlDataReader reader, out DateTime ts)
        {
            ts = default(DateTime);
            try
            {
                int indice = reader.GetOrdinal("pid_timestamp_utc");
                if (reader.IsDBNull(indice))
                {
                    return false;
                }
                DateTime valorBruto = reader.GetDateTime(indice);
                if (valorBruto.Kind == DateTimeKind.Unspecified)
                {
                    valorBruto = DateTime.SpecifyKind(valorBruto, DateTimeKind.Utc);
                }
                else if (valorBruto.Kind == DateTimeKind.Local)
                {
                    valorBruto = valorBruto.ToUniversalTime();
                }
                ts = valorBruto;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Negative indexes are ignored. A later write for the same row replaces the earlier value.
        /// </summary>
        private void RegistrarTimestampUtcTipado(int rowIndex, DateTime ts)
        {
            if (rowIndex < 0)
            {
                return;
            }
            lock (_lockCacheTimestampUtc)
            {
                _cacheTimestampUtcPorLinha[rowIndex] = ts;
            }
        }

        /// <summary>
        /// True only when a page query of the current load has stored a timestamp for this row. The
        /// cache is cleared on each reset.
        /// </summary>
        private bool TryObterTimestampUtcTipado(int rowIndex, out DateTime ts)
        {
            lock (_lockCacheTimestampUtc)
            {
                return _cacheTimestampUtcPorLinha.TryGetValue(rowIndex, out ts);
            }
        }

        /// <summary>
        /// Returns the DateTime as the provider reads it, with no Kind adjustment. This is the same
        /// value LerTimestamp gives the chart, so its OADate matches the plotted x. A NULL or any
        /// read error yields false.
        /// </summary>
        private bool LerTimestampBrutoSafe(NpgsqlDataReader reader, out DateTime ts)
        {
            ts = default(DateTime);
            try
            {
                int indice = reader.GetOrdinal("pid_timestamp_utc");
                if (reader.IsDBNull(indice))
                {
                    return false;
                }
                ts = reader.GetDateTime(indice);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Titles and axis labels are literal strings and are not passed through LanguageManager.
        /// </summary>
        private void ConfigurarGrafico()
        {
            gspDesgasteTempo.Plot.Title("Desgaste vs Tempo");
            gspDesgasteTempo.Plot.YLabel("Desgaste");
            gspDesgasteTempo.Plot.XLabel("Periodo");
            ConfigurarEixoDateTime();
        }

        /// <summary>
        /// DateTimeTicksBottom labels the bottom axis's numeric x values as dates, which is why
        /// every x series is converted with ToOADate.
        /// </summary>
        private void ConfigurarEixoDateTime()
        {
            gspDesgasteTempo.Plot.Axes.DateTimeTicksBottom();
        }

        /// <summary>
        /// Plots the combined series. This path runs when no row had a sensor id. Up to
        /// LIMIAR_SCATTER_SIGNAL points it draws a scatter with real timestamps. Above that it
        /// draws a SignalXY, also with real timestamps.
        /// </summary>
        private void PlotarDados()
        {
            if (_listaTimestamps.Count == 0)
            {
                return;
            }

            double[] valoresTempo = ConverterDateTimeParaDoubleArray(_listaTimestamps);
            double[] valoresDesgaste = _listaDesgaste.ToArray();

            if (_listaTimestamps.Count <= LIMIAR_SCATTER_SIGNAL)
            {
                PlotarComoScatter(valoresTempo, valoresDesgaste);
                return;
            }

            PlotarComoSignal(valoresDesgaste);
        }

        /// <summary>
        /// An OADate is the number of days from 30 December 1899, with the time of day as the
        /// fraction, so 06:00 on any day ends in .25. The output keeps the order of the input list.
        /// </summary>
        private double[] ConverterDateTimeParaDoubleArray(List<DateTime> timestamps)
        {
            double[] resultado = new double[timestamps.Count];
            
            for (int indice = 0; indice < timestamps.Count; indice++)
            {
                resultado[indice] = timestamps[indice].ToOADate();
            }
            
            return resultado;
        }

        /// <summary>
        /// Draws connected markers with line width 1 and marker size 4, the same style used by
        /// PlotarDadosPorSensor and the adaptive per-sensor path.
        /// </summary>
        private void PlotarComoScatter(double[] valoresX, double[] valoresY)
        {
            var scatter = gspDesgasteTempo.Plot.Add.Scatter(valoresX, valoresY);
            scatter.LineWidth = 1;
            scatter.MarkerSize = 4;
        }

        /// <summary>
        /// SignalXY takes the real timestamps as OADate x values (ascending, as loaded), so
        /// irregular gaps stay where they are. Equal first and last timestamps fall back to a
        /// scatter. Fewer than two points draw nothing.
        /// </summary>
        private void PlotarComoSignal(double[] valoresY)
        {
            if (_listaTimestamps.Count < 2)
            {
                return;
            }

            double[] valoresX = ConverterDateTimeParaDoubleArray(_listaTimestamps);
            if (_listaTimestamps[_listaTimestamps.Count - 1] <= _listaTimestamps[0])
            {
                PlotarComoScatter(valoresX, valoresY);
                return;
            }
            gspDesgasteTempo.Plot.Add.SignalXY(valoresX, valoresY);
        }

        /// <summary>
        /// Removed pages are detached from their tab controls but still exist as fields, so the
        /// designer layout and the caption updates can still reach them.
        /// </summary>
        private void OcultarAbasDesabilitadas()
        {
            tabControl1.TabPages.Remove(tabPage2);
            tabControl2.TabPages.Remove(tabPage4);
            tabControl2.TabPages.Remove(tabPage5);
            tabControl2.TabPages.Remove(tabPage6);
            tabControl2.TabPages.Remove(tabPage7);
            tabControl2.TabPages.Remove(tabPage8);
            tabControl2.TabPages.Remove(tabPage9);
            tabControl2.TabPages.Remove(tabPage10);
        }

        private void CarregarGridDesgaste()
        {
            ConfigurarGridDesgaste();
            CarregarGridIncrementalInicial();
        }

        /// <summary>
        /// AutoGenerateColumns is off, so the 25 designer columns stay fixed and match the cache
        /// index order.
        /// </summary>
        private void ConfigurarGridDesgaste()
        {
            dgvDatosDesgasteTempo.AutoGenerateColumns = false;
            dgvDatosDesgasteTempo.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            dgvDatosDesgasteTempo.RowHeadersVisible = false;
        }

        private void ConsultarDadosGrid()
        {
            _cacheGridDesgaste.Clear();
            dgvDatosDesgasteTempo.RowCount = 0;

            ConexionNpgsqlPostgreSQL conexionNpgsql = null;
            
            try
            {
                conexionNpgsql = new ConexionNpgsqlPostgreSQL();
                NpgsqlConnection connection = conexionNpgsql.getConexionPostgreSQL();

                string query = @"SELECT pid_timestamp_utc, 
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
                
                string filtroSensores = MontarFiltroSensoresSQL();
                if (!string.IsNullOrEmpty(filtroSensores))
                {
                    query += " WHERE " + filtroSensores;
                }
                
                query += " ORDER BY pid_timestamp_utc DESC, pid_id DESC";

                using (NpgsqlCommand cmd = new NpgsqlCommand(query, connection))
                {
                    AdicionarParametrosSensoresSQL(cmd);
                    using (NpgsqlDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            AdicionarLinhaGrid(reader);
                        }
                    }
                }
                
                dgvDatosDesgasteTempo.RowCount = _cacheGridDesgaste.Count;
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao consultar dados do grid");
            }
            catch (Exception ex)
            {
                ErroHelper.Mostrar(ex, "Erro inesperado ao carregar dados do grid");
            }
            finally
            {
                if (conexionNpgsql != null)
                {
                    conexionNpgsql.closeConexionPostgreSQL();
                }
            }
        }

        private void AdicionarLinhaGrid(NpgsqlDataReader reader)
        {
            string timestamp = LerCampoString(reader, "pid_timestamp_utc");
            string status = LerCampoString(reader, "pid_status");
            string dadoAtual = LerCampoString(reader, "pid_dado_atual");
            string wearRate = LerCampoString(reader, "pid_wear_rate_mm_h");
            string vidaBateria = LerCampoString(reader, "pid_vida_bateria");
            string batteryVoltage = LerCampoString(reader, "pid_battery_voltage");
            string rssiIntensidadeSinalRecebido = LerCampoString(reader, "pid_rssi_intensidade_sinal_recebido");
            string contadorNumeroPacote = LerCampoString(reader, "pid_contador_numero_pacote");
            string packetLossPct = LerCampoString(reader, "pid_packet_loss_pct");
            string latencyMs = LerCampoString(reader, "pid_latency_ms");
            string temperatureSensor = LerCampoString(reader, "pid_temperature_sensor");
            string alertFlag = LerCampoString(reader, "pid_alert_flag");
            string codigoProduto = LerCampoString(reader, "pid_codigo_produto");
            string revisaoProduto = LerCampoString(reader, "pid_revisao_produto");
            string nomeSensorSoftware = LerCampoString(reader, "pid_nome_sensor_software");
            string numeroOrdemCompra = LerCampoString(reader, "pid_numero_ordem_compra");
            string idArquivoProjetoSoftware = LerCampoString(reader, "pid_id_arquivo_projeto_software");
            string idModelo3dSoftware = LerCampoString(reader, "pid_id_modelo_3d_software");
            string idSensorSoftware = LerCampoString(reader, "pid_id_sensor_software");
            string idDispositivoHardware = LerCampoString(reader, "pid_id_dispositivo_hardware");
            string desvioDesgasteVsEsperadoPct = LerCampoString(reader, "pid_desvio_desgaste_vs_esperado_pct");
            string quantidadeMedicoesSugeridaRestante = LerCampoString(reader, "pid_quantidade_medicoes_sugerida_restante");
            string intervaloMedicaoSugeridoHoras = LerCampoString(reader, "pid_intervalo_medicao_sugerido_horas");
            string modoOtimizacaoBateria = LerCampoString(reader, "pid_modo_otimizacao_bateria");
            string rawPayloadJson = LerCampoString(reader, "pid_raw_payload_json");

            _cacheGridDesgaste.Add(new string[] { timestamp, status, dadoAtual, wearRate, vidaBateria, batteryVoltage, rssiIntensidadeSinalRecebido, contadorNumeroPacote, packetLossPct, latencyMs, temperatureSensor, alertFlag, codigoProduto, revisaoProduto, nomeSensorSoftware, numeroOrdemCompra, idArquivoProjetoSoftware, idModelo3dSoftware, idSensorSoftware, idDispositivoHardware, desvioDesgasteVsEsperadoPct, quantidadeMedicoesSugeridaRestante, intervaloMedicaoSugeridoHoras, modoOtimizacaoBateria, rawPayloadJson });
        }

        /// <summary>
        /// The bounds checks cover the moment after a reset, when RowCount and the cache can
        /// briefly differ. The page is requested before the value is returned, so painting a
        /// placeholder triggers the fetch. When the page lands, InvalidateRow repaints the row and
        /// this handler then returns the real strings.
        /// </summary>
        private void dgvDatosDesgasteTempo_CellValueNeeded(object sender, DataGridViewCellValueEventArgs e)
        {
            if (e.RowIndex < 0 || e.RowIndex >= _cacheGridDesgaste.Count)
            {
                return;
            }
            if (e.ColumnIndex < 0 || e.ColumnIndex >= _cacheGridDesgaste[e.RowIndex].Length)
            {
                return;
            }
            GarantirPaginaParaLinha(e.RowIndex);
            e.Value = _cacheGridDesgaste[e.RowIndex][e.ColumnIndex];
        }

        /// <summary>
        /// NULL becomes an empty string. Other values use ToString with the current culture, which
        /// is why the parsers at the end of the class accept a comma as the decimal separator.
        /// </summary>
        private string LerCampoString(NpgsqlDataReader reader, string nomeCampo)
        {
            int indiceCampo = reader.GetOrdinal(nomeCampo);
            
            if (reader.IsDBNull(indiceCampo))
            {
                return string.Empty;
            }
            
            return reader.GetValue(indiceCampo).ToString();
        }

        /// <summary>
        /// Unlike LerCampoString, this returns null for NULL.
        /// </summary>
        private string LerCampoStringSafe(NpgsqlDataReader reader, string nomeCampo)
        {
            int indiceCampo = reader.GetOrdinal(nomeCampo);
            
            if (reader.IsDBNull(indiceCampo))
            {
                return null;
            }
            
            return reader.GetValue(indiceCampo).ToString();
        }

        /// <summary>
        /// Draws one scatter per sensor, whatever its size, with no SignalXY threshold here. The
        /// sensor's display name becomes the legend text, and sensors with no points are skipped.
        /// </summary>
        private void PlotarDadosPorSensor()
        {
            if (_dadosPorSensor.Count == 0)
            {
                return;
            }

            foreach (var par in _dadosPorSensor)
            {
                string idSensor = par.Key;
                string nomeSensor = par.Value.Item1;
                List<DateTime> timestamps = par.Value.Item2;
                List<double> desgastes = par.Value.Item3;

                if (timestamps.Count == 0)
                {
                    continue;
                }

                double[] valoresTempo = ConverterDateTimeParaDoubleArray(timestamps);
                double[] valoresDesgaste = desgastes.ToArray();

                var scatter = gspDesgasteTempo.Plot.Add.Scatter(valoresTempo, valoresDesgaste);
                scatter.LineWidth = 1;
                scatter.MarkerSize = 4;
                scatter.LegendText = nomeSensor;
            }

            gspDesgasteTempo.Plot.ShowLegend();
        }

        private void tsbFiltro_Click(object sender, EventArgs e)
        {
            AbrirFiltroEAplicar();
        }

        /// <summary>
        /// Nothing happens unless the dialog returns OK and reports a filter. The chosen date and
        /// time fields are combined into start and end values.
        /// </summary>
        private void AbrirFiltroEAplicar()
        {
            using (filtroGenericoBD filtro = new filtroGenericoBD())
            {
                if (filtro.ShowDialog() == DialogResult.OK && filtro.FiltroAplicado)
                {
                    DateTime dataInicio = MontarDateTimeFiltro(filtro.FiltroDataInicio, filtro.FiltroHoraInicio);
                    DateTime dataFim = MontarDateTimeFiltro(filtro.FiltroDataFim, filtro.FiltroHoraFim);
                    AplicarFiltro(dataInicio, dataFim);
                }
            }
        }

        /// <summary>
        /// Adds the parsed time to the date at midnight. An empty or unparsable time leaves
        /// midnight. For example, any date with "08:30" gives that date at 08:30:00.
        /// </summary>
        private DateTime MontarDateTimeFiltro(DateTime data, string horaMascara)
        {
            TimeSpan hora = TimeSpan.Zero;
            TimeSpan horaParseada;
            if (TimeSpan.TryParse(horaMascara, out horaParseada))
            {
                hora = horaParseada;
            }
            return data.Date.Add(hora);
        }

        /// <summary>
        /// Redraws the chart for the date range, then reloads the grid with the same range. The
        /// filter fields are set before CarregarGridIncrementalInicial because its count query and
        /// every page query read them. The highlight references are reset after Plot.Clear;
        /// otherwise ApresentarDestaque could see the same coordinates and skip redrawing a marker
        /// that is no longer on the plot.
        /// </summary>
        private void AplicarFiltro(DateTime dataInicio, DateTime dataFim)
        {
            IniciarProgresso();
            AtualizarProgresso(10, "Consultando dados filtrados do grafico...");
            ConsultarDadosDesgasteFiltrado(dataInicio, dataFim);
            AtualizarProgresso(40, "Atualizando grafico...");
            gspDesgasteTempo.Plot.Clear();
            LimparDestaquesEReferencias();
            ConfigurarGrafico();
            if (_dadosPorSensor.Count > 0)
            {
                PlotarDadosPorSensor();
            }
            else
            {
                PlotarDados();
            }
            gspDesgasteTempo.Refresh();
            AtualizarProgresso(60, "Consultando dados filtrados do grid...");
            _modoFiltroData = true;
            _ultimoFiltroDataInicio = dataInicio;
            _ultimoFiltroDataFim = dataFim;
            CarregarGridIncrementalInicial();
            FinalizarProgresso();
            if (_dadosPorSensor.Count > 0)
            {
                AtualizarCachesAposPlotarDadosPorSensor();
            }
            else
            {
                // The per-sensor cache is cleared on this branch because TemCacheParaReplotar and
                // the adaptive replot prefer it over the combined cache, and it may still hold
                // series from the previous view.
                _cachePorSensor.Clear();
                AtualizarCachesAposPlotarDados();
            }
            AplicarDestaquePorLinhaSelecionada();
        }

        /// <summary>
        /// Same as ConsultarDadosDesgaste, with inclusive bounds on pid_timestamp_utc. The sensor
        /// condition is joined with AND because the WHERE clause already exists.
        /// </summary>
        private void ConsultarDadosDesgasteFiltrado(DateTime dataInicio, DateTime dataFim)
        {
            _listaTimestamps.Clear();
            _listaDesgaste.Clear();
            _dadosPorSensor.Clear();

            ConexionNpgsqlPostgreSQL conexionNpgsql = null;
            
            try
            {
                conexionNpgsql = new ConexionNpgsqlPostgreSQL();
                NpgsqlConnection connection = conexionNpgsql.getConexionPostgreSQL();

                string query = @"SELECT pid_timestamp_utc, pid_dado_atual, pid_id_sensor_software, pid_nome_sensor_software 
                                 FROM ""pacoteInfoDesgaste"" 
                                 WHERE pid_timestamp_utc >= @dataInicio 
                                   AND pid_timestamp_utc <= @dataFim";
                
                string filtroSensores = MontarFiltroSensoresSQL();
                if (!string.IsNullOrEmpty(filtroSensores))
                {
                    query += " AND " + filtroSensores;
                }
                
                query += " ORDER BY pid_timestamp_utc ASC, pid_id ASC";

                using (NpgsqlCommand cmd = new NpgsqlCommand(query, connection))
                {
                    cmd.Parameters.AddWithValue("@dataInicio", dataInicio);
                    cmd.Parameters.AddWithValue("@dataFim", dataFim);
                    AdicionarParametrosSensoresSQL(cmd);
                    using (NpgsqlDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            DateTime timestamp = LerTimestamp(reader);
                            double desgaste = LerDesgaste(reader);

                            _listaTimestamps.Add(timestamp);
                            _listaDesgaste.Add(desgaste);

                            string idSensor = LerCampoStringSafe(reader, "pid_id_sensor_software");
                            string nomeSensor = LerCampoStringSafe(reader, "pid_nome_sensor_software");

                            if (!string.IsNullOrEmpty(idSensor))
                            {
                                if (!_dadosPorSensor.ContainsKey(idSensor))
                                {
                                    string nomeExibicao = !string.IsNullOrEmpty(nomeSensor) ? nomeSensor : idSensor;
                                    _dadosPorSensor[idSensor] = new Tuple<string, List<DateTime>, List<double>>(nomeExibicao, new List<DateTime>(), new List<double>());
                                }
                                
                                var tupla = _dadosPorSensor[idSensor];
                                tupla.Item2.Add(timestamp);
                                tupla.Item3.Add(desgaste);
                            }
                        }
                    }
                }
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao consultar dados de desgaste filtrado");
            }
            catch (Exception ex)
            {
                ErroHelper.Mostrar(ex, "Erro inesperado ao carregar dados de desgaste filtrado");
            }
            finally
            {
                if (conexionNpgsql != null)
                {
                    conexionNpgsql.closeConexionPostgreSQL();
                }
            }
        }

        private void ConsultarDadosGridFiltrado(DateTime dataInicio, DateTime dataFim)
        {
            _cacheGridDesgaste.Clear();
            dgvDatosDesgasteTempo.RowCount = 0;

            ConexionNpgsqlPostgreSQL conexionNpgsql = null;
            
            try
            {
                conexionNpgsql = new ConexionNpgsqlPostgreSQL();
                NpgsqlConnection connection = conexionNpgsql.getConexionPostgreSQL();

                string query = @"SELECT pid_timestamp_utc, 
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
                
                string filtroSensores = MontarFiltroSensoresSQL();
                if (!string.IsNullOrEmpty(filtroSensores))
                {
                    query += " AND " + filtroSensores;
                }
                
                query += " ORDER BY pid_timestamp_utc DESC, pid_id DESC";

                using (NpgsqlCommand cmd = new NpgsqlCommand(query, connection))
                {
                    cmd.Parameters.AddWithValue("@dataInicio", dataInicio);
                    cmd.Parameters.AddWithValue("@dataFim", dataFim);
                    AdicionarParametrosSensoresSQL(cmd);
                    using (NpgsqlDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            AdicionarLinhaGrid(reader);
                        }
                    }
                }
                
                dgvDatosDesgasteTempo.RowCount = _cacheGridDesgaste.Count;
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao consultar dados do grid filtrado");
            }
            catch (Exception ex)
            {
                ErroHelper.Mostrar(ex, "Erro inesperado ao carregar dados do grid filtrado");
            }
            finally
            {
                if (conexionNpgsql != null)
                {
                    conexionNpgsql.closeConexionPostgreSQL();
                }
            }
        }

        private string MontarFiltroSensoresSQL()
        {
            if (_filtroIdSensores == null || _filtroIdSensores.Count == 0)
            {
                return string.Empty;
            }

            List<string> parametros = new List<string>();
            for (int i = 0; i < _filtroIdSensores.Count; i++)
            {
                parametros.Add("@filtroSensor" + i);
            }

            string loteSensores = "pid_id_sensor_software IN (" + string.Join(", ", parametros) + ")";
            if (_filtroIdEmpresa > 0)
            {
                loteSensores += " AND pid_id_empresa = @filtroIdEmpresa";
            }
            return loteSensores;
        }

        /// <summary>
        /// Mirrors MontarFiltroSensoresSQL with the same loop and the same names, and adds the
        /// company value only when it is positive. The ids are sent as parameter values, not
        /// written into the SQL text.
        /// </summary>
        private void AdicionarParametrosSensoresSQL(NpgsqlCommand cmd)
        {
            if (_filtroIdSensores == null || _filtroIdSensores.Count == 0)
            {
                return;
            }

            for (int i = 0; i < _filtroIdSensores.Count; i++)
            {
                cmd.Parameters.AddWithValue("@filtroSensor" + i, _filtroIdSensores[i]);
            }
            if (_filtroIdEmpresa > 0)
            {
                cmd.Parameters.AddWithValue("@filtroIdEmpresa", _filtroIdEmpresa);
            }
        }

        /// <summary>
        /// Refresh forces an immediate repaint, because the loading that follows runs synchronously
        /// on the UI thread and would otherwise hold off painting.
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
        /// Clamps the value to 0..100 before assigning it, since ProgressBar.Value throws outside
        /// Minimum..Maximum. For example, 150 is shown as 100.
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
            tsbProgressBar.Value = percentual;
            toolStripLabel.Text = percentual + "% " + descricao;
            toolStrip1.Refresh();
        }

        /// <summary>
        /// Sleep blocks the UI thread for 300 ms with the completed text on screen, then the bar
        /// and label are hidden.
        /// </summary>
        private void FinalizarProgresso()
        {
            tsbProgressBar.Value = 100;
            toolStripLabel.Text = "100% Concluido";
            toolStrip1.Refresh();
            System.Threading.Thread.Sleep(300);
            tsbProgressBar.Visible = false;
            toolStripLabel.Visible = false;
            toolStrip1.Refresh();
        }

        /// <summary>
        /// Resets all paging state. Pages that are still in flight can still land afterwards.
        /// They are discarded because their grid generation no longer matches.
        /// </summary>
        private void ResetarEstadoIncremental()
        {
            lock (_lockPaginas)
            {
                _paginasCarregadas.Clear();
                _paginasEmCarregamento.Clear();
            }
            _geracaoGrid++;
            _cacheGridDesgaste.Clear();
            _totalRowCountDesgaste = 0;
            if (dgvDatosDesgasteTempo.RowCount != 0)
            {
                dgvDatosDesgasteTempo.RowCount = 0;
            }
            _linhasMaterializadas.Clear();
            _selecaoPendenteRowIndex = -1;
            // Timestamp entries are keyed by grid index, so they must be cleared together with the
            // old load.
            lock (_lockCacheTimestampUtc)
            {
                _cacheTimestampUtcPorLinha.Clear();
            }
        }

        /// <summary>
        /// Starts a grid load. It resets state, counts matching rows synchronously, sizes the
        /// virtual grid with blank placeholders and requests page 0 on a worker thread. Later pages
        /// are requested by CellValueNeeded, scrolling and selection. An error from the count is
        /// shown and leaves an empty grid.
        /// </summary>
        private void CarregarGridIncrementalInicial()
        {
            ResetarEstadoIncremental();
            try
            {
                _totalRowCountDesgaste = ConsultarTotalRegistrosGrid();
                if (_totalRowCountDesgaste <= 0)
                {
                    dgvDatosDesgasteTempo.RowCount = 0;
                    return;
                }
                // Placeholders are created before RowCount is set, so every index the grid may ask
                // for is already in range.
                PreencherCachePlaceholder(_totalRowCountDesgaste);
                dgvDatosDesgasteTempo.RowCount = _totalRowCountDesgaste;
                CarregarPaginaGrid(0);
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao iniciar carregamento do grid");
            }
            catch (Exception ex)
            {
                ErroHelper.Mostrar(ex, "Erro inesperado ao iniciar grid");
            }
        }

        /// <summary>
        /// Allocates one blank row per database row. With 50,000 rows that is 50,000 arrays of 25
        /// empty strings, reserved in one Capacity step.
        /// </summary>
        private void PreencherCachePlaceholder(int totalLinhas)
        {
            _cacheGridDesgaste.Clear();
            _cacheGridDesgaste.Capacity = totalLinhas;
            for (int i = 0; i < totalLinhas; i++)
            {
                _cacheGridDesgaste.Add(CriarLinhaPlaceholder());
            }
            _linhasMaterializadas.Clear();
        }

        private string[] CriarLinhaPlaceholder()
        {
            string[] linha = new string[_colunasCacheGrid];
            for (int i = 0; i < _colunasCacheGrid; i++)
            {
                linha[i] = string.Empty;
            }
            return linha;
        }

        /// <summary>
        /// Uses the same conditions and parameters as ConsultarPaginaGridBanco, so RowCount equals
        /// the number of rows the paged query can return. There is no catch here; errors reach
        /// CarregarGridIncrementalInicial. The COUNT result is narrowed with Convert.ToInt32.
        /// </summary>
        private int ConsultarTotalRegistrosGrid()
        {
            ConexionNpgsqlPostgreSQL conexionNpgsql = null;
            try
            {
                conexionNpgsql = new ConexionNpgsqlPostgreSQL();
                NpgsqlConnection connection = conexionNpgsql.getConexionPostgreSQL();
                string query = @"SELECT COUNT(*) FROM ""pacoteInfoDesgaste""";
                List<string> condicoes = new List<string>();
                if (_modoFiltroData)
                {
                    condicoes.Add("pid_timestamp_utc >= @dataInicio AND pid_timestamp_utc <= @dataFim");
                }
                string filtroSensores = MontarFiltroSensoresSQL();
                if (!string.IsNullOrEmpty(filtroSensores))
                {
                    condicoes.Add(filtroSensores);
                }
                if (condicoes.Count > 0)
                {
                    query += " WHERE " + string.Join(" AND ", condicoes);
                }
                using (NpgsqlCommand cmd = new NpgsqlCommand(query, connection))
                {
                    if (_modoFiltroData)
                    {
                        cmd.Parameters.AddWithValue("@dataInicio", _ultimoFiltroDataInicio);
                        cmd.Parameters.AddWithValue("@dataFim", _ultimoFiltroDataFim);
                    }
                    AdicionarParametrosSensoresSQL(cmd);
                    object resultado = cmd.ExecuteScalar();
                    if (resultado == null || resultado == System.DBNull.Value)
                    {
                        return 0;
                    }
                    return Convert.ToInt32(resultado);
                }
            }
            finally
            {
                if (conexionNpgsql != null)
                {
                    conexionNpgsql.closeConexionPostgreSQL();
                }
            }
        }

        /// <summary>
        /// Claims the page under the lock, skipping negative indexes, offsets at or past the total,
        /// and pages already loaded or in flight. It then queries on a worker thread and posts the
        /// result back to the captured UI context. The generation captured here is compared when
        /// the result arrives, so a page started before a reset is dropped.
        /// </summary>
        private void CarregarPaginaGrid(int paginaIndex)
        {
            if (paginaIndex < 0)
            {
                return;
            }
            if (_totalRowCountDesgaste <= 0)
            {
                return;
            }
            // For example, page 3 starts at row 600. If the total is 600, that offset is past the
            // data and nothing is requested.
            int offset = paginaIndex * _pageSize;
            if (offset >= _totalRowCountDesgaste)
            {
                return;
            }
            lock (_lockPaginas)
            {
                if (_paginasCarregadas.Contains(paginaIndex))
                {
                    return;
                }
                if (_paginasEmCarregamento.Contains(paginaIndex))
                {
                    return;
                }
                _paginasEmCarregamento.Add(paginaIndex);
            }
            int geracao = _geracaoGrid;
            // Captured on the calling thread, which is the UI thread for grid events. With a null
            // context there is nowhere to post, so the rows go straight to AplicarPaginaNoCache.
            System.Threading.SynchronizationContext contextoUi = System.Threading.SynchronizationContext.Current;
            Task.Run(() =>
            {
                try
                {
                    List<string[]> linhas = ConsultarPaginaGridBanco(offset, _pageSize);
                    if (contextoUi != null)
                    {
                        contextoUi.Post(delegate
                        {
                            if (geracao == _geracaoGrid)
                            {
                                AplicarPaginaNoCache(paginaIndex, offset, linhas);
                            }
                        }, null);
                    }
                    else
                    {
                        AplicarPaginaNoCache(paginaIndex, offset, linhas);
                    }
                }
                catch (Exception ex)
                {
                    // A page that fails counts as loaded (its rows stay blank), so repainting its
                    // cells does not run the failing query again; the next grid load asks again.
                    System.Threading.SendOrPostCallback falhou = delegate
                    {
                        if (geracao != _geracaoGrid)
                        {
                            return;
                        }
                        lock (_lockPaginas)
                        {
                            _paginasEmCarregamento.Remove(paginaIndex);
                            _paginasCarregadas.Add(paginaIndex);
                        }
                        ErroHelper.Mostrar(ex, "Erro ao consultar dados do grid");
                    };
                    if (contextoUi != null)
                    {
                        contextoUi.Post(falhou, null);
                    }
                    else
                    {
                        falhou(null);
                    }
                }
            });
        }

        /// <summary>
        /// Fetches rows offset to offset+limit-1 in the grid's order: newest first, with pid_id
        /// breaking ties between equal timestamps so the order repeats between page queries. It
        /// runs on a worker thread and records each row's raw timestamp under its absolute grid
        /// index; for example, the third row of page 2 is row 402. Exceptions propagate to
        /// CarregarPaginaGrid after the connection is closed.
        /// </summary>
        private List<string[]> ConsultarPaginaGridBanco(int offset, int limit)
        {
            List<string[]> resultado = new List<string[]>(limit);
            ConexionNpgsqlPostgreSQL conexionNpgsql = null;
            try
            {
                conexionNpgsql = new ConexionNpgsqlPostgreSQL();
                NpgsqlConnection connection = conexionNpgsql.getConexionPostgreSQL();
                string query = @"SELECT pid_timestamp_utc, 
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
                List<string> condicoes = new List<string>();
                if (_modoFiltroData)
                {
                    condicoes.Add("pid_timestamp_utc >= @dataInicio AND pid_timestamp_utc <= @dataFim");
                }
                string filtroSensores = MontarFiltroSensoresSQL();
                if (!string.IsNullOrEmpty(filtroSensores))
                {
                    condicoes.Add(filtroSensores);
                }
                if (condicoes.Count > 0)
                {
                    query += " WHERE " + string.Join(" AND ", condicoes);
                }
                query += " ORDER BY pid_timestamp_utc DESC, pid_id DESC LIMIT @limit OFFSET @offset";
                using (NpgsqlCommand cmd = new NpgsqlCommand(query, connection))
                {
                    if (_modoFiltroData)
                    {
                        cmd.Parameters.AddWithValue("@dataInicio", _ultimoFiltroDataInicio);
                        cmd.Parameters.AddWithValue("@dataFim", _ultimoFiltroDataFim);
                    }
                    AdicionarParametrosSensoresSQL(cmd);
                    cmd.Parameters.AddWithValue("@limit", limit);
                    cmd.Parameters.AddWithValue("@offset", offset);
                    using (NpgsqlDataReader reader = cmd.ExecuteReader())
                    {
                        int linhaIndex = 0;
                        while (reader.Read())
                        {
                            DateTime tsBruto;
                            if (LerTimestampBrutoSafe(reader, out tsBruto))
                            {
                                RegistrarTimestampUtcTipado(offset + linhaIndex, tsBruto);
                            }
                            resultado.Add(MontarLinhaGrid(reader));
                            linhaIndex++;
                        }
                    }
                }
            }
            finally
            {
                if (conexionNpgsql != null)
                {
                    conexionNpgsql.closeConexionPostgreSQL();
                }
            }
            return resultado;
        }

        /// <summary>
        /// Field order defines the cache columns: index 0 is the timestamp, 2 the wear value and 18
        /// the sensor id. AplicarDestaquePorRowIndex and VerificarConsistenciaGridGrafico read
        /// these by position.
        /// </summary>
        private string[] MontarLinhaGrid(NpgsqlDataReader reader)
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
        /// Writes a fetched page into the cache. It is normally called on the UI thread through the
        /// context captured by CarregarPaginaGrid; otherwise the work is marshalled to the UI
        /// thread with BeginInvoke. The cache list and the grid are only modified on that thread.
        /// </summary>
        private void AplicarPaginaNoCache(int paginaIndex, int offset, List<string[]> linhas)
        {
            // A disposed grid drops the page.
            if (dgvDatosDesgasteTempo.IsDisposed)
            {
                return;
            }
            Action aplicar = new Action(delegate()
            {
                try
                {
                    if (linhas != null)
                    {
                        for (int i = 0; i < linhas.Count; i++)
                        {
                            int indice = offset + i;
                            // The bounds check drops rows that fall outside the cache.
                            if (indice >= 0 && indice < _cacheGridDesgaste.Count)
                            {
                                _cacheGridDesgaste[indice] = linhas[i];
                                _linhasMaterializadas.Add(indice);
                            }
                        }
                    }
                    // The page is marked loaded even when it returned fewer rows than the page
                    // size.
                    lock (_lockPaginas)
                    {
                        _paginasEmCarregamento.Remove(paginaIndex);
                        _paginasCarregadas.Add(paginaIndex);
                    }
                    // Repaints only the rows just filled, and the grid then calls CellValueNeeded
                    // for them again. fim is clamped to the last grid row; for example, offset 400
                    // with 200 rows and RowCount 450 repaints rows 400 to 449.
                    if (linhas != null && linhas.Count > 0 && dgvDatosDesgasteTempo.RowCount > 0)
                    {
                        int inicio = offset;
                        int fim = Math.Min(offset + linhas.Count - 1, dgvDatosDesgasteTempo.RowCount - 1);
                        for (int i = inicio; i <= fim; i++)
                        {
                            dgvDatosDesgasteTempo.InvalidateRow(i);
                        }
                    }
                    // A selection made while this page was loading is highlighted now that its row
                    // holds real data.
                    if (linhas != null && linhas.Count > 0 && _selecaoPendenteRowIndex >= offset && _selecaoPendenteRowIndex < offset + linhas.Count)
                    {
                        int ri = _selecaoPendenteRowIndex;
                        _selecaoPendenteRowIndex = -1;
                        AplicarDestaquePorRowIndex(ri);
                    }
                }
                catch (Exception)
                {
                }
            });
            // BeginInvoke throws InvalidOperationException when the grid has no handle, and the
            // page is then dropped.
            if (dgvDatosDesgasteTempo.InvokeRequired)
            {
                try
                {
                    dgvDatosDesgasteTempo.BeginInvoke(aplicar);
                }
                catch (System.InvalidOperationException)
                {
                }
            }
            else
            {
                aplicar();
            }
        }

        /// <summary>
        /// Maps a row to its page and requests the page only if it is neither loaded nor in flight.
        /// CarregarPaginaGrid repeats the check under the lock, so two callers racing here still
        /// start only one query.
        /// </summary>
        private void GarantirPaginaParaLinha(int rowIndex)
        {
            if (rowIndex < 0)
            {
                return;
            }
            int paginaIndex = rowIndex / _pageSize;
            bool precisa;
            lock (_lockPaginas)
            {
                precisa = !_paginasCarregadas.Contains(paginaIndex) && !_paginasEmCarregamento.Contains(paginaIndex);
            }
            if (precisa)
            {
                CarregarPaginaGrid(paginaIndex);
            }
        }

        /// <summary>
        /// Looks one margin past the last visible row and ensures that row's page, clamping the row
        /// to the last grid row. For example, with first visible row 300 and 25 rows shown, the
        /// target is 300 + 25 + 50 = 375, which is page 1; at first row 340 the target 415 requests
        /// page 2.
        /// </summary>
        private void VerificarProximidadeFimScroll()
        {
            if (dgvDatosDesgasteTempo.RowCount <= 0)
            {
                return;
            }
            int firstDisplayed = dgvDatosDesgasteTempo.FirstDisplayedScrollingRowIndex;
            if (firstDisplayed < 0)
            {
                return;
            }
            int displayedCount = dgvDatosDesgasteTempo.DisplayedRowCount(false);
            int rowEstimado = firstDisplayed + displayedCount + _scrollPreloadMargin;
            if (rowEstimado >= dgvDatosDesgasteTempo.RowCount)
            {
                rowEstimado = dgvDatosDesgasteTempo.RowCount - 1;
            }
            GarantirPaginaParaLinha(rowEstimado);
        }

        /// <summary>
        /// Horizontal scrolling does not change which rows are needed.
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
        /// Compares the first sampleCount entries of the chart's combined lists with the same grid
        /// cache indexes. Timestamps must be equal, and wear values must differ by no more than
        /// TOLERANCIA_Y_RELATIVA used as an absolute difference. Rows whose timestamp and value
        /// texts are both empty count as placeholders and are skipped. Text that fails to parse
        /// becomes DateTime.MinValue or 0. The counts are shown in a message box.
        /// </summary>
        private void VerificarConsistenciaGridGrafico(int sampleCount = 10)
        {
            int count = Math.Min(sampleCount, Math.Min(_listaTimestamps.Count, _cacheGridDesgaste.Count));
            int verificadas = 0;
            int divergencias = 0;
            int ignoradas = 0;

            for (int i = 0; i < count; i++)
            {
                DateTime tsGraph = _listaTimestamps[i];
                double yGraph = _listaDesgaste[i];
                string tsGridText = _cacheGridDesgaste[i][0];
                string yGridText = _cacheGridDesgaste[i][2];
                if (string.IsNullOrEmpty(tsGridText) && string.IsNullOrEmpty(yGridText))
                {
                    ignoradas++;
                    continue;
                }
                DateTime tsGrid = DateTime.TryParse(tsGridText, out tsGrid) ? tsGrid : DateTime.MinValue;
                double yGrid;
                double.TryParse(yGridText?.Replace(',', '.'), NumberStyles.Any, CultureInfo.InvariantCulture, out yGrid);
                verificadas++;
                if (tsGraph != tsGrid || Math.Abs(yGraph - yGrid) > TOLERANCIA_Y_RELATIVA)
                {
                    divergencias++;
                }
            }

            string mensagem = "Verificacao concluida." + Environment.NewLine +
                              "Linhas analisadas: " + count + Environment.NewLine +
                              "Comparadas: " + verificadas + Environment.NewLine +
                              "Ignoradas (placeholder): " + ignoradas + Environment.NewLine +
                              "Inconsistencias: " + divergencias + Environment.NewLine +
                              "Detalhes em Debug Output.";
            MessageBox.Show(mensagem, "Verificacao Grid x Grafico", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// The toolbar button labelled Upload runs the grid-versus-chart check on 10 rows.
        /// </summary>
        private void tsbSendUpload_Click(object sender, EventArgs e)
        {
            VerificarConsistenciaGridGrafico(10);
        }

        /// <summary>
        /// Creates the debounce timer and hooks mouse-up and resize on the plot. Until this runs,
        /// no adaptive replot can be scheduled, because the timer is null.
        /// </summary>
        private void InicializarDownsampleAdaptativo()
        {
            ConfigurarTimerRecomputo();
            VincularEventosRecomputo();
        }

        private void ConfigurarTimerRecomputo()
        {
            _timerRecomputoDownsample = new Timer();
            _timerRecomputoDownsample.Interval = DEBOUNCE_ZOOM_MS;
            _timerRecomputoDownsample.Tick += TimerRecomputoDownsample_Tick;
        }

        private void VincularEventosRecomputo()
        {
            gspDesgasteTempo.MouseUp += GspDesgasteTempo_MouseUp;
            gspDesgasteTempo.Resize += GspDesgasteTempo_Resize;
        }

        /// <summary>
        /// Snapshots the combined series as arrays for adaptive replot and point lookup. With no
        /// data, both arrays are set to null so TemCacheParaReplotar reports nothing to replot.
        /// </summary>
        private void AtualizarCachesAposPlotarDados()
        {
            if (_listaTimestamps == null || _listaTimestamps.Count == 0)
            {
                _cacheXGeral = null;
                _cacheYGeral = null;
                return;
            }
            _cacheXGeral = ConverterDateTimeParaDoubleArray(_listaTimestamps);
            _cacheYGeral = _listaDesgaste.ToArray();
        }

        /// <summary>
        /// Rebuilds the per-sensor cache from _dadosPorSensor, skipping sensors with no points. The
        /// combined cache is left as it was.
        /// </summary>
        private void AtualizarCachesAposPlotarDadosPorSensor()
        {
            _cachePorSensor.Clear();
            if (_dadosPorSensor == null || _dadosPorSensor.Count == 0)
            {
                return;
            }
            foreach (var par in _dadosPorSensor)
            {
                string idSensor = par.Key;
                List<DateTime> timestamps = par.Value.Item2;
                List<double> desgastes = par.Value.Item3;
                if (timestamps == null || timestamps.Count == 0)
                {
                    continue;
                }
                double[] xs = ConverterDateTimeParaDoubleArray(timestamps);
                double[] ys = desgastes.ToArray();
                _cachePorSensor[idSensor] = Tuple.Create(xs, ys);
            }
        }

        /// <summary>
        /// Mouse-up, as at the end of a drag on the plot, schedules a replot for the current axis
        /// range.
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
        /// Restarting the timer on each call debounces it: only the last call in a 120 ms window
        /// leads to a replot. Nothing is scheduled when downsampling is off, when the timer is not
        /// created yet, or when there is no cached data.
        /// </summary>
        private void AgendarRecomputoDownsample()
        {
            if (!_downsampleAtivo)
            {
                return;
            }
            if (_timerRecomputoDownsample == null)
            {
                return;
            }
            if (!TemCacheParaReplotar())
            {
                return;
            }
            _timerRecomputoDownsample.Stop();
            _timerRecomputoDownsample.Start();
        }

        private bool TemCacheParaReplotar()
        {
            if (_cachePorSensor != null && _cachePorSensor.Count > 0)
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
        /// Stopping first makes the timer fire once per schedule.
        /// </summary>
        private void TimerRecomputoDownsample_Tick(object sender, EventArgs e)
        {
            _timerRecomputoDownsample.Stop();
            ReplotarAdaptativoPreservandoZoom();
        }

        /// <summary>
        /// Rebuilds the plot from the cached arrays while keeping the user's view. It reads the
        /// current axis limits, clears and refills the plot (reducing large series), puts the
        /// limits back and highlights the selected row again. Any exception is swallowed, and the
        /// flag is reset in every case.
        /// </summary>
        private void ReplotarAdaptativoPreservandoZoom()
        {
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
                AxisLimits limitesAtuais = ObterLimitesAtuaisSeguro();
                gspDesgasteTempo.Plot.Clear();
                // Plot.Clear has removed the marker and crosshair; dropping the references makes
                // the next highlight recreate them.
                LimparDestaquesEReferencias();
                ConfigurarGrafico();
                if (_cachePorSensor.Count > 0)
                {
                    ReplotarSeriesPorSensorAdaptativo();
                }
                else
                {
                    ReplotarSerieGeralAdaptativo();
                }
                // Limits read before Clear are applied again, so the redraw does not move the
                // view.
                RestaurarLimitesSeguro(limitesAtuais);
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
        /// A small combined series is redrawn in full as a scatter. A larger one goes through
        /// PlotarSerieAdaptativa.
        /// </summary>
        private void ReplotarSerieGeralAdaptativo()
        {
            if (_cacheXGeral == null || _cacheXGeral.Length == 0)
            {
                return;
            }
            if (_cacheXGeral.Length <= LIMIAR_SCATTER_SIGNAL)
            {
                PlotarComoScatter(_cacheXGeral, _cacheYGeral);
                return;
            }
            PlotarSerieAdaptativa(_cacheXGeral, _cacheYGeral, null);
        }

        /// <summary>
        /// Series with fewer than two points are skipped here, unlike in PlotarDadosPorSensor,
        /// which draws them. Up to LIMIAR_SCATTER_SIGNAL points a sensor keeps the scatter style;
        /// above that the reduced SignalXY is used.
        /// </summary>
        private void ReplotarSeriesPorSensorAdaptativo()
        {
            foreach (var par in _cachePorSensor)
            {
                string idSensor = par.Key;
                double[] xs = par.Value.Item1;
                double[] ys = par.Value.Item2;
                if (xs == null || xs.Length < 2)
                {
                    continue;
                }
                string legenda = ObterNomeSensorParaLegenda(idSensor);
                if (xs.Length <= LIMIAR_SCATTER_SIGNAL)
                {
                    var scatter = gspDesgasteTempo.Plot.Add.Scatter(xs, ys);
                    scatter.LineWidth = 1;
                    scatter.MarkerSize = 4;
                    scatter.LegendText = legenda;
                    continue;
                }
                PlotarSerieAdaptativa(xs, ys, legenda);
            }
            gspDesgasteTempo.Plot.ShowLegend();
        }

        /// <summary>
        /// Falls back to the id when the sensor is not in _dadosPorSensor.
        /// </summary>
        private string ObterNomeSensorParaLegenda(string idSensor)
        {
            if (_dadosPorSensor != null && _dadosPorSensor.ContainsKey(idSensor))
            {
                return _dadosPorSensor[idSensor].Item1;
            }
            return idSensor;
        }

        /// <summary>
        /// The point budget is the viewport width in pixels times 2, with a minimum of 100. The
        /// visible x range is cut from the sorted array; if it spans fewer than two points, the
        /// whole series is used. When the visible part fits the budget, the full arrays, not just
        /// the slice, go to SignalXY; otherwise only the visible slice is reduced. For example, 900
        /// px gives 1800 points, so a 10,000-point slice is reduced and a 1,500-point slice is not.
        /// </summary>
        private void PlotarSerieAdaptativa(double[] xs, double[] ys, string legendText)
        {
            if (xs == null || xs.Length < 2)
            {
                return;
            }
            int maxPontos = (int)(ObterLarguraViewportPixels() * FATOR_DENSIDADE_PIXEL);
            if (maxPontos < 100)
            {
                maxPontos = 100;
            }
            double xViewMin;
            double xViewMax;
            ObterFaixaXVisivel(xs, out xViewMin, out xViewMax);
            int indiceInicio;
            int indiceFim;
            LocalizarFatiaVisivel(xs, xViewMin, xViewMax, out indiceInicio, out indiceFim);
            int quantidadeVisivel = indiceFim - indiceInicio + 1;
            if (quantidadeVisivel < 2)
            {
                indiceInicio = 0;
                indiceFim = xs.Length - 1;
                quantidadeVisivel = xs.Length;
            }
            double[] xsAExibir;
            double[] ysAExibir;
            if (quantidadeVisivel <= maxPontos)
            {
                xsAExibir = xs;
                ysAExibir = ys;
            }
            else
            {
                ReduzirPontosMinMaxFaixa(xs, ys, indiceInicio, indiceFim, maxPontos, out xsAExibir, out ysAExibir);
            }
            var signalXY = gspDesgasteTempo.Plot.Add.SignalXY(xsAExibir, ysAExibir);
            signalXY.LineWidth = 1;
            if (!string.IsNullOrEmpty(legendText))
            {
                signalXY.LegendText = legendText;
            }
        }

        /// <summary>
        /// Prefers the data-area width from the last render when it is over 50 px. Otherwise it
        /// uses the control width minus 80, and if that is under 100, the 1000-pixel fallback. For
        /// example, a 150-px control gives 70, so 1000 is used.
        /// </summary>
        private int ObterLarguraViewportPixels()
        {
            int larguraViewport;
            try
            {
                RenderDetails detalhes = gspDesgasteTempo.Plot.RenderManager.LastRender;
                int larguraDataRect = (int)detalhes.DataRect.Width;
                if (larguraDataRect > 50)
                {
                    return larguraDataRect;
                }
            }
            catch
            {
            }
            larguraViewport = gspDesgasteTempo.Width - 80;
            if (larguraViewport < 100)
            {
                larguraViewport = LARGURA_VIEWPORT_FALLBACK;
            }
            return larguraViewport;
        }

        /// <summary>
        /// Starts from the series' own first and last x and narrows each side to the bottom axis
        /// range when that range is valid, giving the overlap of data and view. A NaN or inverted
        /// axis range leaves the full series range.
        /// </summary>
        private void ObterFaixaXVisivel(double[] xs, out double xMin, out double xMax)
        {
            xMin = xs[0];
            xMax = xs[xs.Length - 1];
            try
            {
                CoordinateRangeMutable limites = gspDesgasteTempo.Plot.Axes.Bottom.Range;
                double minAtual = limites.Min;
                double maxAtual = limites.Max;
                if (!double.IsNaN(minAtual) && !double.IsNaN(maxAtual) && maxAtual > minAtual)
                {
                    if (minAtual > xMin)
                    {
                        xMin = minAtual;
                    }
                    if (maxAtual < xMax)
                    {
                        xMax = maxAtual;
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// The binary searches need xs in ascending order. The start index steps back one point so
        /// the line enters from the left edge. The end is the insertion point, the first x at or
        /// beyond xMax, so the line extends past the right edge. For example, xs 1,2,3,4,5 with
        /// range 2.5..3.5 give indexes 1..3, the x values 2, 3 and 4.
        /// </summary>
        private void LocalizarFatiaVisivel(double[] xs, double xMin, double xMax, out int idxInicio, out int idxFim)
        {
            idxInicio = Array.BinarySearch(xs, xMin);
            if (idxInicio < 0)
            {
                idxInicio = ~idxInicio;
            }
            if (idxInicio > 0)
            {
                idxInicio = idxInicio - 1;
            }
            idxFim = Array.BinarySearch(xs, xMax);
            if (idxFim < 0)
            {
                idxFim = ~idxFim;
            }
            if (idxFim >= xs.Length)
            {
                idxFim = xs.Length - 1;
            }
            if (idxInicio < 0)
            {
                idxInicio = 0;
            }
            if (idxFim < idxInicio)
            {
                idxFim = idxInicio;
            }
        }

        /// <summary>
        /// Min/max decimation of xs[inicio..fim]. It keeps the first and last points and, in each
        /// of (maxPontos - 2) / 2 buckets, the lowest and highest y, so spikes survive. The output
        /// has at most maxPontos points. For example, 10,000 points with a budget of 1800 give 899
        /// buckets of about 11.12 points each, and the first bucket scans indexes inicio+1 to
        /// inicio+11.
        /// </summary>
        private void ReduzirPontosMinMaxFaixa(double[] xs, double[] ys, int inicio, int fim, int maxPontos, out double[] outX, out double[] outY)
        {
            int quantidadeTotal = fim - inicio + 1;
            // When no reduction is needed, the slice is copied as it is.
            if (maxPontos <= 0 || quantidadeTotal <= maxPontos)
            {
                outX = new double[quantidadeTotal];
                outY = new double[quantidadeTotal];
                Array.Copy(xs, inicio, outX, 0, quantidadeTotal);
                Array.Copy(ys, inicio, outY, 0, quantidadeTotal);
                return;
            }
            int bucketsInternos = Math.Max(1, (maxPontos - 2) / 2);
            double passo = (double)(quantidadeTotal - 2) / (double)bucketsInternos;
            var xsAcumulados = new List<double>(bucketsInternos * 2 + 2);
            var ysAcumulados = new List<double>(bucketsInternos * 2 + 2);
            xsAcumulados.Add(xs[inicio]);
            ysAcumulados.Add(ys[inicio]);
            for (int balde = 0; balde < bucketsInternos; balde++)
            {
                int idxInicio = inicio + 1 + (int)Math.Floor(balde * passo);
                int idxFim = inicio + 1 + (int)Math.Floor((balde + 1) * passo);
                // The bucket end is exclusive in the scan. Clamping it to fim keeps the last point
                // out of every bucket, because that point is appended after the loop.
                if (idxFim > fim)
                {
                    idxFim = fim;
                }
                if (idxInicio >= idxFim)
                {
                    continue;
                }
                int idxMin = idxInicio;
                int idxMax = idxInicio;
                double yMin = ys[idxInicio];
                double yMax = ys[idxInicio];
                for (int indice = idxInicio + 1; indice < idxFim; indice++)
                {
                    double valor = ys[indice];
                    if (valor < yMin)
                    {
                        yMin = valor;
                        idxMin = indice;
                    }
                    if (valor > yMax)
                    {
                        yMax = valor;
                        idxMax = indice;
                    }
                }
                // Min and max are emitted in index order so x stays ascending, as SignalXY
                // requires. When min and max are the same index, a single point is added.
                if (idxMin < idxMax)
                {
                    xsAcumulados.Add(xs[idxMin]);
                    ysAcumulados.Add(yMin);
                    xsAcumulados.Add(xs[idxMax]);
                    ysAcumulados.Add(yMax);
                }
                else if (idxMax < idxMin)
                {
                    xsAcumulados.Add(xs[idxMax]);
                    ysAcumulados.Add(yMax);
                    xsAcumulados.Add(xs[idxMin]);
                    ysAcumulados.Add(yMin);
                }
                else
                {
                    xsAcumulados.Add(xs[idxMin]);
                    ysAcumulados.Add(yMin);
                }
            }
            xsAcumulados.Add(xs[fim]);
            ysAcumulados.Add(ys[fim]);
            outX = xsAcumulados.ToArray();
            outY = ysAcumulados.ToArray();
        }

        /// <summary>
        /// Any exception returns default(AxisLimits) instead of stopping the replot.
        /// </summary>
        private AxisLimits ObterLimitesAtuaisSeguro()
        {
            try
            {
                return gspDesgasteTempo.Plot.Axes.GetLimits();
            }
            catch
            {
                return default(AxisLimits);
            }
        }

        private void RestaurarLimitesSeguro(AxisLimits limites)
        {
            try
            {
                gspDesgasteTempo.Plot.Axes.SetLimits(limites);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// With no single valid selection the marker and crosshair are removed. Otherwise the
        /// selected row is located on the chart.
        /// </summary>
        private void dgvDatosDesgasteTempo_SelectionChanged(object sender, EventArgs e)
        {
            if (!PlotPronto())
            {
                return;
            }
            int rowIndex;
            if (!TryObterRowIndexSelecionadoValido(out rowIndex))
            {
                LimparDestaquesEReferencias();
                try
                {
                    gspDesgasteTempo.Refresh();
                }
                catch (Exception)
                {
                }
                return;
            }
            AplicarDestaquePorRowIndex(rowIndex);
        }

        /// <summary>
        /// Used after a reload or replot to draw the highlight again for the row still selected.
        /// Unlike the selection handler, it does not remove anything when no row is selected.
        /// </summary>
        private void AplicarDestaquePorLinhaSelecionada()
        {
            if (!PlotPronto())
            {
                return;
            }
            int rowIndex;
            if (!TryObterRowIndexSelecionadoValido(out rowIndex))
            {
                return;
            }
            AplicarDestaquePorRowIndex(rowIndex);
        }

        /// <summary>
        /// Reads the row's timestamp and wear value, finds the matching point in the cached series
        /// and highlights it. If the row's page is not loaded yet, the row is remembered and its
        /// page requested; AplicarPaginaNoCache calls back here when the page arrives.
        /// </summary>
        private void AplicarDestaquePorRowIndex(int rowIndex)
        {
            if (!PlotPronto())
            {
                return;
            }
            if (rowIndex < 0 || rowIndex >= _cacheGridDesgaste.Count)
            {
                return;
            }
            if (!_linhasMaterializadas.Contains(rowIndex))
            {
                _selecaoPendenteRowIndex = rowIndex;
                GarantirPaginaParaLinha(rowIndex);
                return;
            }
            string[] linha = _cacheGridDesgaste[rowIndex];
            if (linha == null || linha.Length < 3)
            {
                return;
            }
            DateTime tsLinha;
            DateTime tsUtcTipado;
            // The typed timestamp from the page query is preferred. It is the same provider value
            // the chart converted, so its OADate lines up with the plotted x. Parsing the
            // displayed text is the fallback.
            if (TryObterTimestampUtcTipado(rowIndex, out tsUtcTipado))
            {
                tsLinha = tsUtcTipado;
            }
            else if (!TryLerTimestampUtc(linha[0], out tsLinha))
            {
                return;
            }
            double yGrid;
            if (!TryLerDoubleInvariant(linha[2], out yGrid))
            {
                return;
            }
            // Index 18 is the sensor id column. A null id sends the lookup straight to the
            // combined cache.
            string idSensor = linha.Length > 18 ? linha[18] : null;
            double xSelecao;
            double ySelecao;
            LocalizarPontoNoCache(idSensor, tsLinha, yGrid, out xSelecao, out ySelecao);
            if (double.IsNaN(xSelecao))
            {
                return;
            }
            ApresentarDestaque(idSensor, xSelecao, ySelecao);
        }

        /// <summary>
        /// Tries the sensor's own series first, then the combined series. If neither has a point
        /// near the row's time with a matching value, the row's own time and value are used, so a
        /// highlight is still drawn.
        /// </summary>
        private void LocalizarPontoNoCache(string idSensor, DateTime tsUtc, double yGrid, out double x, out double y)
        {
            x = double.NaN;
            y = double.NaN;
            double xAlvoBruto = tsUtc.ToOADate();
            if (!string.IsNullOrEmpty(idSensor) && _cachePorSensor != null && _cachePorSensor.Count > 0 && _cachePorSensor.ContainsKey(idSensor))
            {
                var tupla = _cachePorSensor[idSensor];
                if (TentarLocalizarEmSerie(tupla.Item1, tupla.Item2, xAlvoBruto, yGrid, out x, out y))
                {
                    return;
                }
            }
            if (_cacheXGeral != null && _cacheYGeral != null && _cacheXGeral.Length > 0 && TentarLocalizarEmSerie(_cacheXGeral, _cacheYGeral, xAlvoBruto, yGrid, out x, out y))
            {
                return;
            }
            x = xAlvoBruto;
            y = yGrid;
        }

        /// <summary>
        /// Finds the point with the nearest x. If its y is outside tolerance, the two immediate
        /// neighbours are tried, which covers points that share or nearly share a timestamp.
        /// Returns false when none of the three matches.
        /// </summary>
        private bool TentarLocalizarEmSerie(double[] xs, double[] ys, double xAlvo, double yAlvo, out double x, out double y)
        {
            x = double.NaN;
            y = double.NaN;
            if (xs == null || ys == null || xs.Length == 0 || ys.Length != xs.Length)
            {
                return false;
            }
            int indice = BuscarIndiceMaisProximo(xs, xAlvo);
            if (indice < 0 || indice >= xs.Length)
            {
                return false;
            }
            double yCache = ys[indice];
            if (!ToleranciaYAceitavel(yCache, yAlvo))
            {
                int melhor = indice;
                double melhorDelta = Math.Abs(yCache - yAlvo);
                if (indice - 1 >= 0)
                {
                    double deltaAnt = Math.Abs(ys[indice - 1] - yAlvo);
                    if (deltaAnt < melhorDelta)
                    {
                        melhorDelta = deltaAnt;
                        melhor = indice - 1;
                    }
                }
                if (indice + 1 < xs.Length)
                {
                    double deltaPos = Math.Abs(ys[indice + 1] - yAlvo);
                    if (deltaPos < melhorDelta)
                    {
                        melhorDelta = deltaPos;
                        melhor = indice + 1;
                    }
                }
                if (!ToleranciaYAceitavel(ys[melhor], yAlvo))
                {
                    return false;
                }
                x = xs[melhor];
                y = ys[melhor];
                return true;
            }
            x = xs[indice];
            y = yCache;
            return true;
        }

        /// <summary>
        /// Accepts an absolute difference up to 0.001, or a relative one up to one millionth of the
        /// larger magnitude. For example, 5000 and 5000.004 differ by 0.004, which is over the
        /// absolute limit, but 0.004 / 5000.004 is about 8e-7, so they match.
        /// </summary>
        private bool ToleranciaYAceitavel(double yCache, double yAlvo)
        {
            double diferencaAbsoluta = Math.Abs(yCache - yAlvo);
            if (diferencaAbsoluta <= TOLERANCIA_Y_ABSOLUTA)
            {
                return true;
            }
            double escala = Math.Max(Math.Abs(yCache), Math.Abs(yAlvo));
            if (escala > 0)
            {
                double diferencaRelativa = diferencaAbsoluta / escala;
                if (diferencaRelativa <= TOLERANCIA_Y_RELATIVA)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns an exact match if there is one. Otherwise it returns the closer of the two
        /// neighbours of the insertion point, clamped to the array ends, and on a tie the earlier
        /// one. For example, xs 10, 20 with target 15 give index 0.
        /// </summary>
        private int BuscarIndiceMaisProximo(double[] xs, double xAlvo)
        {
            int indice = Array.BinarySearch(xs, xAlvo);
            if (indice >= 0)
            {
                return indice;
            }
            int insercao = ~indice;
            if (insercao <= 0)
            {
                return 0;
            }
            if (insercao >= xs.Length)
            {
                return xs.Length - 1;
            }
            double deltaAnterior = Math.Abs(xs[insercao - 1] - xAlvo);
            double deltaAtual = Math.Abs(xs[insercao] - xAlvo);
            if (deltaAnterior <= deltaAtual)
            {
                return insercao - 1;
            }
            return insercao;
        }

        /// <summary>
        /// If a marker and crosshair already sit at the same sensor and coordinates, only a refresh
        /// is done. Otherwise both are moved or recreated, the new position is recorded and the
        /// plot is refreshed. Exceptions are swallowed.
        /// </summary>
        private void ApresentarDestaque(string idSensor, double x, double y)
        {
            if (!PlotPronto())
            {
                return;
            }
            if (_marcadorSelecao != null && _crosshairSelecao != null && string.Equals(idSensor, _ultimoDestaqueIdSensor) && x == _ultimoDestaqueX && y == _ultimoDestaqueY)
            {
                try
                {
                    gspDesgasteTempo.Refresh();
                }
                catch (Exception)
                {
                }
                return;
            }
            try
            {
                AtualizarOuCriarMarcador(x, y);
                AtualizarOuCriarCrosshair(x, y);
                _ultimoDestaqueIdSensor = idSensor;
                _ultimoDestaqueX = x;
                _ultimoDestaqueY = y;
                gspDesgasteTempo.Refresh();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The old marker is removed before a new single-point scatter is added, which keeps one
        /// marker on the plot. A failed removal is ignored.
        /// </summary>
        private void AtualizarOuCriarMarcador(double x, double y)
        {
            if (_marcadorSelecao != null)
            {
                try
                {
                    gspDesgasteTempo.Plot.Remove(_marcadorSelecao);
                }
                catch (Exception)
                {
                }
                _marcadorSelecao = null;
            }
            _marcadorSelecao = gspDesgasteTempo.Plot.Add.Scatter(new double[] { x }, new double[] { y });
            _marcadorSelecao.LineWidth = 2;
            _marcadorSelecao.MarkerSize = 12;
            _marcadorSelecao.MarkerShape = MarkerShape.OpenCircle;
            _marcadorSelecao.Color = Colors.Red;
        }

        /// <summary>
        /// The crosshair is moved in place. If setting Position throws, it is removed and a new one
        /// is added with the same half-transparent red.
        /// </summary>
        private void AtualizarOuCriarCrosshair(double x, double y)
        {
            if (_crosshairSelecao == null)
            {
                _crosshairSelecao = gspDesgasteTempo.Plot.Add.Crosshair(x, y);
                _crosshairSelecao.LineColor = Colors.Red.WithAlpha(0.5);
                return;
            }
            try
            {
                _crosshairSelecao.Position = new Coordinates(x, y);
            }
            catch (Exception)
            {
                try
                {
                    gspDesgasteTempo.Plot.Remove(_crosshairSelecao);
                }
                catch
                {
                }
                _crosshairSelecao = gspDesgasteTempo.Plot.Add.Crosshair(x, y);
                _crosshairSelecao.LineColor = Colors.Red.WithAlpha(0.5);
            }
        }

        /// <summary>
        /// Removes the highlight plottables and resets the remembered position, so the next
        /// ApresentarDestaque always draws. When the plot is not ready, only the references are
        /// dropped.
        /// </summary>
        private void LimparDestaquesEReferencias()
        {
            if (!PlotPronto())
            {
                _marcadorSelecao = null;
                _crosshairSelecao = null;
                _ultimoDestaqueIdSensor = null;
                _ultimoDestaqueX = double.NaN;
                _ultimoDestaqueY = double.NaN;
                return;
            }
            try
            {
                if (_marcadorSelecao != null)
                {
                    gspDesgasteTempo.Plot.Remove(_marcadorSelecao);
                }
            }
            catch (Exception)
            {
            }
            try
            {
                if (_crosshairSelecao != null)
                {
                    gspDesgasteTempo.Plot.Remove(_crosshairSelecao);
                }
            }
            catch (Exception)
            {
            }
            _marcadorSelecao = null;
            _crosshairSelecao = null;
            _ultimoDestaqueIdSensor = null;
            _ultimoDestaqueX = double.NaN;
            _ultimoDestaqueY = double.NaN;
        }

        /// <summary>
        /// Returns false for a disposed control, for one without a window handle (as during the
        /// constructors), or when Plot is missing. Every highlight path returns early in those
        /// cases.
        /// </summary>
        private bool PlotPronto()
        {
            if (gspDesgasteTempo == null || gspDesgasteTempo.IsDisposed)
            {
                return false;
            }
            if (!gspDesgasteTempo.IsHandleCreated)
            {
                return false;
            }
            if (gspDesgasteTempo.Plot == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Succeeds only when exactly one row is selected and its index is inside the cache, which
        /// excludes multiple selection and the moment right after a reset.
        /// </summary>
        private bool TryObterRowIndexSelecionadoValido(out int rowIndex)
        {
            rowIndex = -1;
            if (dgvDatosDesgasteTempo == null || dgvDatosDesgasteTempo.IsDisposed)
            {
                return false;
            }
            if (!dgvDatosDesgasteTempo.IsHandleCreated)
            {
                return false;
            }
            if (dgvDatosDesgasteTempo.RowCount <= 0)
            {
                return false;
            }
            if (dgvDatosDesgasteTempo.SelectedRows == null || dgvDatosDesgasteTempo.SelectedRows.Count != 1)
            {
                return false;
            }
            int candidato = dgvDatosDesgasteTempo.SelectedRows[0].Index;
            if (candidato < 0 || candidato >= _cacheGridDesgaste.Count)
            {
                return false;
            }
            rowIndex = candidato;
            return true;
        }

        /// <summary>
        /// TryLerTimestampUtc tries these formats in this order. The first three take a numeric
        /// offset, the ISO forms take K (an offset or Z), and the last two have no zone and are
        /// read as UTC.
        /// </summary>
        private static readonly string[] _formatosTimestampUtc = new string[]
        {
            "yyyy-MM-dd HH:mm:ss.fffffffzzz",
            "yyyy-MM-dd HH:mm:ss.ffffffzzz",
            "yyyy-MM-dd HH:mm:sszzz",
            "yyyy-MM-ddTHH:mm:ss.fffffffK",
            "yyyy-MM-ddTHH:mm:ss.ffffffK",
            "yyyy-MM-ddTHH:mm:ssK",
            "yyyy-MM-dd HH:mm:ss.ffffff",
            "yyyy-MM-dd HH:mm:ss"
        };

        /// <summary>
        /// AssumeUniversal treats text without a zone as UTC, and AdjustToUniversal converts text
        /// with an offset to UTC, so a successful result is in UTC. If no exact format fits, a
        /// general invariant parse with the same styles is tried.
        /// </summary>
        private bool TryLerTimestampUtc(string texto, out DateTime tsUtc)
        {
            tsUtc = default(DateTime);
            if (string.IsNullOrWhiteSpace(texto))
            {
                return false;
            }
            DateTimeStyles estilos = DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal;
            if (DateTime.TryParseExact(texto, _formatosTimestampUtc, CultureInfo.InvariantCulture, estilos, out tsUtc))
            {
                return true;
            }
            return DateTime.TryParse(texto, CultureInfo.InvariantCulture, estilos, out tsUtc);
        }

        /// <summary>
        /// Blank text fails. A comma is turned into a dot before an invariant parse, so "12,5"
        /// reads as 12.5 whatever the current culture.
        /// </summary>
        private bool TryLerDoubleInvariant(string texto, out double valor)
        {
            valor = 0;
            if (string.IsNullOrWhiteSpace(texto))
            {
                return false;
            }
            return double.TryParse(texto.Replace(',', '.'), NumberStyles.Any, CultureInfo.InvariantCulture, out valor);
        }
    }
}
