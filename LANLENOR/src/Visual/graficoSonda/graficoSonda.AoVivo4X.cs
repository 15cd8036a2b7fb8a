/*
 * Keeps the sensor chart and grid updated with new rows of "pacoteInfoDesgaste" by polling on a
 * form timer. A fetch runs on a pool thread, and its result is applied back on the UI thread. A
 * pid cursor, a generation counter and a busy flag keep the fetches in order, one at a time, and
 * drop results from before a reset. RedefinirBaseAtualizacaoAutomatica sets the starting pids and
 * marks the base valid; until then the ticks do nothing. New readings are plotted at once, but
 * they wait in _aoVivoPendentesGrid until the link is clicked, which inserts them at the top or
 * reloads the grid.
 */
namespace LANLENOR.Visual.graficoSonda
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Forms;
    using Npgsql;
    using LANLENOR.BD;
    using LANLENOR.Class;

    // Leituras ao vivo: a cada AO_VIVO_INTERVALO_MS busca no "pacoteInfoDesgaste" o que passou
    // do cursor, acrescenta no gráfico e guarda para o grid, que só as mostra quando o
    // operador clica no aviso "N leituras novas". O grid conta só até o seu pid limite.
    public partial class graficoSonda : Form, IFormularioTraduzivel
    {
        // Cria o aviso de leituras novas e o timer; o timer só consulta depois que a base
        // (IniciarGradeEmSegundoPlano4X ou CarregarGridIncrementalInicial) ficou válida.
        private void IniciarAoVivo()
        {
            // Repeated calls are ignored, so the link and the timer are created only once per
            // form.
            if (_timerAoVivo != null) return;
            _tslLeiturasNovas = new ToolStripLabel { Name = "tslLeiturasNovas", IsLink = true, Visible = false };
            _tslLeiturasNovas.Click += TslLeiturasNovas_Click;
            toolStrip1.Items.Add(_tslLeiturasNovas);
            _timerAoVivo = new Timer { Interval = AO_VIVO_INTERVALO_MS };
            // This is the Windows Forms timer, so Tick runs on the UI thread and BuscarAoVivo
            // reads the form's fields there.
            _timerAoVivo.Tick += delegate { BuscarAoVivo(); };
            FormClosed += delegate
            {
                // The flag is set before the timer stops, so a fetch still running is dropped in
                // ExecutarNaTelaAoVivo instead of touching the closed form.
                _aoVivoEncerrado = true;
                _timerAoVivo.Stop();
                _timerAoVivo.Dispose();
            };
            _timerAoVivo.Start();
        }

        private void BuscarAoVivo()
        {
            // _aoVivoBuscando stays true until AplicarAoVivo runs, so a tick that comes during a
            // slow query does not start a second query.
            if (_aoVivoEncerrado || _aoVivoBuscando || !_aoVivoBaseValida) return;
            _aoVivoBuscando = true;
            // The generation and the cursor are read on the UI thread before the worker starts.
            // AplicarAoVivo then compares that generation to tell whether the base was reset in
            // the meantime.
            int geracao = _aoVivoGeracao;
            long cursor = _aoVivoCursorPid;
            // The command is built here because it reads the filter fields. Only its execution
            // moves to the pool thread.
            NpgsqlCommand cmd = MontarComandoAoVivo(cursor);
            Task.Run(delegate
            {
                List<LeituraAoVivo> lidas = null;
                Exception erro = null;
                try { lidas = ConsultarAoVivo(cmd); }
                catch (Exception excecao) { erro = excecao; }
                // Both results and errors go back to the UI thread, so the failure count and the
                // interval change only there.
                ExecutarNaTelaAoVivo(delegate { AplicarAoVivo(geracao, lidas, erro); });
            });
        }

        private NpgsqlCommand MontarComandoAoVivo(long cursor)
        {
            List<string> wheres = MontarWheresAtualizacaoAutomatica();
            // Ascending pid order with a row limit makes the last row the largest pid. From cursor
            // 100, one fetch returns pids 101 onward up to the limit, and the next fetch starts
            // after the last of them.
            wheres.Add("pid_id > @cursorAoVivo");
            NpgsqlCommand cmd = new NpgsqlCommand("SELECT " + AO_VIVO_COLUNAS_SELECT + " FROM \"pacoteInfoDesgaste\" WHERE "
                + string.Join(" AND ", wheres) + " ORDER BY pid_id LIMIT " + AO_VIVO_LIMITE_LINHAS_BUSCA);
            AdicionarParametrosAtualizacaoAutomatica(cmd);
            cmd.Parameters.AddWithValue("@cursorAoVivo", cursor);
            return cmd;
        }

        // Roda fora da tela; o comando é descartado aqui.
        private List<LeituraAoVivo> ConsultarAoVivo(NpgsqlCommand cmd)
        {
            ConexionNpgsqlPostgreSQL conexao = null;
            try
            {
                conexao = new ConexionNpgsqlPostgreSQL();
                NpgsqlConnection conn = conexao.getConexionPostgreSQL();
                cmd.Connection = conn;
                // The text is rewritten only now, because inserting the MQTT columns needs the
                // open connection.
                cmd.CommandText = PorSonda4X(InserirColunas4XMQTTNaConsulta(cmd.CommandText, conn));
                List<LeituraAoVivo> lidas = new List<LeituraAoVivo>();
                using (NpgsqlDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        lidas.Add(new LeituraAoVivo
                        {
                            PidId = Convert.ToInt64(reader["pid_id"]),
                            Timestamp = LerTimestamp(reader),
                            Desgaste = LerDesgaste(reader),
                            IdSonda = LerCampoString(reader, "pid_id_sensor_software"),
                            NomeSonda = LerCampoString(reader, "pid_nome_sensor_software"),
                            LinhaGrid = AnexarColunas4XMQTT(MontarLinhaGrid(reader), reader)
                        });
                    }
                }
                return lidas;
            }
            finally
            {
                // The command built on the UI thread is disposed here, after it runs or fails.
                cmd.Dispose();
                if (conexao != null) conexao.closeConexionPostgreSQL();
            }
        }

        private void ExecutarNaTelaAoVivo(Action acao)
        {
            // BeginInvoke needs a created handle, so without one the result is dropped.
            if (_aoVivoEncerrado || IsDisposed || !IsHandleCreated) return;
            try
            {
                BeginInvoke(new Action(delegate
                {
                    // The checks are repeated inside the delegate because the form can close
                    // between the post and its run.
                    if (!_aoVivoEncerrado && !IsDisposed) ExecutarPasso4X(acao, "aoVivo");
                }));
            }
            catch (InvalidOperationException)
            {
                // A janela fechou entre a checagem e o BeginInvoke.
            }
        }

        private void AplicarAoVivo(int geracao, List<LeituraAoVivo> lidas, Exception erro)
        {
            // The busy flag is cleared even for a stale result, so the next tick can fetch again.
            _aoVivoBuscando = false;
            // After a reset, the stale rows are discarded, and the cursor and the failure count
            // stay as the reset left them.
            if (geracao != _aoVivoGeracao) return;
            if (erro != null)
            {
                // Falhas seguidas espaçam a consulta, até AO_VIVO_INTERVALO_MAX_MS.
                _aoVivoFalhasSeguidas++;
                // The interval doubles with each failure, with the shift capped at 5 and the
                // result capped at AO_VIVO_INTERVALO_MAX_MS. One failure gives twice the base,
                // three give eight times, and five or more give at most 32 times. The long cast
                // keeps the shift from overflowing.
                _timerAoVivo.Interval = (int)Math.Min(AO_VIVO_INTERVALO_MAX_MS, (long)AO_VIVO_INTERVALO_MS << Math.Min(_aoVivoFalhasSeguidas, 5));
                ErroHelper.Registrar(erro, "graficoSonda.BuscarAoVivo");
                return;
            }
            _aoVivoFalhasSeguidas = 0;
            _timerAoVivo.Interval = AO_VIVO_INTERVALO_MS;
            if (lidas.Count == 0) return;
            // The cursor moves even when no reading reaches the chart, so the same rows are not
            // fetched again.
            _aoVivoCursorPid = lidas[lidas.Count - 1].PidId;

            bool noGrafico = false;
            foreach (LeituraAoVivo leitura in lidas)
            {
                // The chart takes only pids above the last one it plotted and only readings with a
                // sensor id. The grid check below still applies to every reading.
                if (leitura.PidId > _aoVivoUltimoPidGrafico && !string.IsNullOrEmpty(leitura.IdSonda))
                {
                    Tuple<string, List<DateTime>, List<double>> serie;
                    if (!_dadosPorSonda.TryGetValue(leitura.IdSonda, out serie))
                    {
                        // A new series is keyed by sensor id and labelled by the sensor name, or
                        // by the id when the name is empty.
                        serie = Tuple.Create(string.IsNullOrEmpty(leitura.NomeSonda) ? leitura.IdSonda : leitura.NomeSonda,
                            new List<DateTime>(), new List<double>());
                        _dadosPorSonda[leitura.IdSonda] = serie;
                    }
                    serie.Item2.Add(leitura.Timestamp);
                    serie.Item3.Add(leitura.Desgaste);
                    _listaTimestamps.Add(leitura.Timestamp);
                    _listaDesgaste.Add(leitura.Desgaste);
                    _aoVivoUltimoPidGrafico = leitura.PidId;
                    noGrafico = true;
                }
                // With the limit at -1, every reading counts as pending for the grid.
                if (leitura.PidId > ObterPidLimiteGrid())
                    _aoVivoPendentesGrid.Add(leitura);
            }
            AtualizarAvisoLeiturasNovas();
            // When nothing was plotted, the chart caches, the plot and the lines are left alone,
            // but the pending count is still refreshed.
            if (!noGrafico) return;
            AtualizarCachesAposPlotarDadosPorSonda();
            ReplotarAdaptativoPreservandoZoom();
            AgendarAtualizacaoLinhas4X();
        }

        // Leva as leituras novas para o grid: no topo quando são mais novas que todas; senão,
        // ou quando são muitas, a contagem do grid é refeita até o maior pid delas.
        private void TslLeiturasNovas_Click(object sender, EventArgs e)
        {
            int n = _aoVivoPendentesGrid.Count;
            if (n == 0 || _aoVivoRecargaGridEmAndamento) return;
            // After sorting by newest timestamp first, ties broken by higher pid, index n - 1
            // holds the oldest pending reading.
            _aoVivoPendentesGrid.Sort((a, b) => b.Timestamp != a.Timestamp ? b.Timestamp.CompareTo(a.Timestamp) : b.PidId.CompareTo(a.PidId));
            DateTime topo;
            // The readings go on top only when the grid is empty, or when their oldest timestamp
            // is not earlier than the grid's row 0. If row 0's timestamp cannot be read, the grid
            // is reloaded instead.
            bool maisNovas = _totalRowCountDesgaste == 0
                || (TryObterTimestampUtcTipado(0, out topo) && _aoVivoPendentesGrid[n - 1].Timestamp >= topo);
            // While a page is loading, inserting would shift the rows under it, so the grid is
            // reloaded instead.
            if (n > AO_VIVO_LIMITE_INSERCAO_GRID || !maisNovas || PaginaGridEmCarregamento())
            {
                RecarregarGridEmSegundoPlano();
                return;
            }
            _cacheGridDesgaste.InsertRange(0, _aoVivoPendentesGrid.Select(l => l.LinhaGrid));
            // Cached rows move down by n, so each index still points to its own row after the
            // insert.
            DeslocarIndicesGrid(n);
            _totalRowCountDesgaste += n;
            // Raising the limit to the largest inserted pid keeps those readings from being queued
            // again. A limit of 500 with pending pids 501 to 503 becomes 503.
            DefinirPidLimiteGrid(Math.Max(ObterPidLimiteGrid(), _aoVivoPendentesGrid.Max(l => l.PidId)));
            dgvDatosDesgasteTempo.RowCount = _totalRowCountDesgaste;
            RecalcularPaginasCarregadas();
            _aoVivoPendentesGrid.Clear();
            dgvDatosDesgasteTempo.Invalidate();
            AtualizarAvisoLeiturasNovas();
            SelecionarPrimeiraLinhaGrid();
        }

        private bool PaginaGridEmCarregamento()
        {
            // The set of loading pages is read under _lockPaginas.
            lock (_lockPaginas) return _paginasEmCarregamento.Count > 0;
        }

        private long ObterPidLimiteGrid()
        {
            return _pidLimiteGrid;
        }

        // -1: sem limite (o grid conta tudo o que o filtro deixa).
        private void DefinirPidLimiteGrid(long limite)
        {
            _pidLimiteGrid = limite;
        }

        private void AdicionarFiltroPidLimiteGrid(List<string> wheres)
        {
            // The SQL placeholder and its value are both added only for a limit of 0 or more, so
            // the text and the parameters always match.
            if (_pidLimiteGrid >= 0) wheres.Add("pid_id <= " + AO_VIVO_PARAMETRO_LIMITE);
        }

        private void AdicionarParametroPidLimiteGrid(NpgsqlCommand cmd)
        {
            if (_pidLimiteGrid >= 0) cmd.Parameters.AddWithValue(AO_VIVO_PARAMETRO_LIMITE, _pidLimiteGrid);
        }

        // Os mesmos filtros do grid (datas e sondas), sem o pid limite.
        private List<string> MontarWheresAtualizacaoAutomatica()
        {
            List<string> wheres = new List<string>();
            if (_modoFiltroData) wheres.Add("pid_timestamp_utc >= @dataInicio AND pid_timestamp_utc <= @dataFim");
            string filtroSonda = MontarFiltroSondasSQL();
            if (!string.IsNullOrEmpty(filtroSonda)) wheres.Add(filtroSonda);
            // "TRUE" keeps the joined WHERE clause valid when there is neither a date filter nor a
            // sensor filter.
            if (wheres.Count == 0) wheres.Add("TRUE");
            return wheres;
        }

        private void AdicionarParametrosAtualizacaoAutomatica(NpgsqlCommand cmd)
        {
            if (_modoFiltroData)
            {
                cmd.Parameters.AddWithValue("@dataInicio", _ultimoFiltroDataInicio);
                cmd.Parameters.AddWithValue("@dataFim", _ultimoFiltroDataFim);
            }
            AdicionarParametrosSondasSQL(cmd);
        }

        // O maior pid que o grid mostra (com os filtros dele) e o maior que o gráfico já tem
        // (só as sondas); 0 quando não há leitura.
        private void ConsultarBaseAtualizacaoAutomatica(out long limiteGrid, out long maiorPid)
        {
            ConexionNpgsqlPostgreSQL conexao = null;
            try
            {
                conexao = new ConexionNpgsqlPostgreSQL();
                string sondas = MontarFiltroSondasSQL();
                // Each scalar subquery yields one row and uses COALESCE to give 0 when no row
                // matches, so the single Read always finds a value. The first subquery applies the
                // dates and sensors, the second only the sensors.
                string sql = "SELECT (SELECT COALESCE(MAX(pid_id), 0) FROM \"pacoteInfoDesgaste\" WHERE "
                    + string.Join(" AND ", MontarWheresAtualizacaoAutomatica()) + "), "
                    + "(SELECT COALESCE(MAX(pid_id), 0) FROM \"pacoteInfoDesgaste\" WHERE " + (string.IsNullOrEmpty(sondas) ? "TRUE" : sondas) + ")";
                using (NpgsqlCommand cmd = new NpgsqlCommand(PorSonda4X(sql), conexao.getConexionPostgreSQL()))
                {
                    AdicionarParametrosAtualizacaoAutomatica(cmd);
                    using (NpgsqlDataReader reader = cmd.ExecuteReader())
                    {
                        reader.Read();
                        limiteGrid = reader.GetInt64(0);
                        maiorPid = reader.GetInt64(1);
                    }
                }
            }
            finally
            {
                if (conexao != null) conexao.closeConexionPostgreSQL();
            }
        }

        // A mesma base, lida na hora: a carga do grid pelo caminho antigo (CarregarGridIncrementalInicial).
        private void RedefinirBaseAtualizacaoAutomatica()
        {
            // The new generation makes any fetch already running return a stale result. With the
            // base invalid, ticks skip until the query below succeeds.
            ++_aoVivoGeracao;
            _aoVivoBaseValida = false;
            _aoVivoPendentesGrid.Clear();
            AtualizarAvisoLeiturasNovas();
            // If the query throws, the grid stays unlimited and live polling stays paused until
            // the next reset.
            DefinirPidLimiteGrid(-1);
            try
            {
                long limiteGrid, maiorPid;
                ConsultarBaseAtualizacaoAutomatica(out limiteGrid, out maiorPid);
                DefinirPidLimiteGrid(limiteGrid);
                _aoVivoUltimoPidGrafico = maiorPid;
                // Starting at the lower pid, the query misses no reading for either view. With
                // limiteGrid 900 and maiorPid 1000, the cursor is 900: matching readings above 900
                // go to the grid, and the chart takes only those above 1000.
                _aoVivoCursorPid = Math.Min(limiteGrid, maiorPid);
                _aoVivoBaseValida = true;
            }
            catch (Exception ex)
            {
                ErroHelper.Registrar(ex, "graficoSonda.RedefinirBaseAtualizacaoAutomatica");
            }
        }
    }
}
