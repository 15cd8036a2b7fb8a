/*
 * Runs a device configuration form: it opens a session over a device channel, reads parameters
 * into grids, and keeps per-input calibration records in PostgreSQL. The constructor wires events
 * and builds the grids. Load opens the session and reads only after the catalogue step returns
 * true. FormClosing ends the session exactly once. Calibration helpers build a record from
 * catalogue parameters, using grid values first and pending per-input changes second. Static
 * database methods then read input links, model values and probe types, write a calibration in one
 * transaction, and move it from 'bancada' to 'instalada'.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Npgsql;
using NpgsqlTypes;
using LANLENOR.BD;
using LANLENOR.Class;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace LANLENOR
{
    public partial class frmConfiguracaoReader : Form, LANLENOR.Class.IFormularioTraduzivel
    {
        /// <summary>
        /// Pending parameter changes grouped by input number. MontarCalibracao4X uses them only
        /// when the grid has no read value for a key.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<short, System.Collections.Generic.List<AlteracaoParametro>> mTecnicosPendentes4X
            = new System.Collections.Generic.Dictionary<short, System.Collections.Generic.List<AlteracaoParametro>>();
        private readonly System.Collections.Generic.HashSet<short> mAcaoEnviada4X
            = new System.Collections.Generic.HashSet<short>();
        private readonly System.Collections.Generic.HashSet<short> mConfirmarEnviado4X
            = new System.Collections.Generic.HashSet<short>();
        private readonly System.Collections.Generic.Dictionary<string, string> mNomesModelo4X
            = new System.Collections.Generic.Dictionary<string, string>();

        /// <summary>
        /// Pairs a screen rectangle with an input number.
        /// </summary>
        private readonly System.Collections.Generic.List<System.Tuple<System.Drawing.Rectangle, short>> mAreasEntradas4X
            = new System.Collections.Generic.List<System.Tuple<System.Drawing.Rectangle, short>>();
        /// <summary>
        /// The reading mode starts as Rapido until something else sets it.
        /// </summary>
        private ModoLeituraReader _modoLeitura = ModoLeituraReader.Rapido;

        private float mEscala4X = 1f;
        private readonly System.Collections.Generic.List<PosicaoOriginal4X> mPosicoes4X
            = new System.Collections.Generic.List<PosicaoOriginal4X>();
        private readonly System.Collections.Generic.List<System.IDisposable> mDescartaveis4X
            = new System.Collections.Generic.List<System.IDisposable>();

        private readonly System.Collections.Generic.HashSet<int> mCategoriasRecolhidas4X
            = new System.Collections.Generic.HashSet<int>();

        private readonly System.Collections.Generic.List<DataGridViewRow> mLinhasGrupo4X
            = new System.Collections.Generic.List<DataGridViewRow>();

        private System.Collections.Generic.Dictionary<int, int> mContagemCategorias4X
            = new System.Collections.Generic.Dictionary<int, int>();

        private readonly System.Collections.Generic.List<DataGridViewRow> mGruposRecebendo4X
            = new System.Collections.Generic.List<DataGridViewRow>();

        /// <summary>
        /// One queue of double readings per catalogue field.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<CampoCatalogo, System.Collections.Generic.Queue<double>> mTendencias4X
            = new System.Collections.Generic.Dictionary<CampoCatalogo, System.Collections.Generic.Queue<double>>();

        private string mChegandoAntes4X = string.Empty;

        /// <summary>
        /// Link data kept as a list rather than keyed by input, so duplicates are not rejected
        /// here.
        /// </summary>
        private readonly System.Collections.Generic.List<DadoVinculo4X> mDadosVinculo4X
            = new System.Collections.Generic.List<DadoVinculo4X>();

        /// <summary>
        /// Only builds the designer controls. Event wiring, grid wrappers and session setup happen
        /// only through the constructor that receives a channel.
        /// </summary>
        public frmConfiguracaoReader()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A null channel throws before any handler is attached. A null nickname becomes an empty
        /// string.
        /// </summary>
        public frmConfiguracaoReader(ICanalConfiguracaoDispositivo canal, long deviceId, string apelido)
            : this()
        {
            _canal = canal ?? throw new ArgumentNullException("canal");
            _deviceId = deviceId;
            _apelidoInicial = apelido ?? string.Empty;
            // Handlers are attached before the visuals are built, so Load and the filter events
            // are wired before the form can show.
            ConfigurarEventos();
            InicializarComponentesVisuais();
            PrepararVisual4X();
            PrepararCalibracao4X();
        }

        private void ConfigurarEventos()
        {
            Load += FrmConfiguracaoReader_Load;
            FormClosing += FrmConfiguracaoReader_FormClosing;
            tsbSair.Click += TsbSair_Click;
            tsbAtualizar.Click += TsbAtualizar_Click;
            tsbSendUpload.Click += TsbSendUpload_Click;
            tsbGuardar.Click += TsbGuardar_Click;
            tsbSalvarEnviar.Click += TsbSalvarEnviar_Click;
            tsbClear.Click += TsbClear_Click;
            txt_frmConfiguracaoReader_buscar.TextChanged += Filtro_Alterado;
            cboCategoria.SelectedIndexChanged += Filtro_Alterado;
            timerTela.Tick += TimerTela_Tick;
            ConfigurarExportacao();
            ConfigurarReinicio();
            ConfigurarImportacao();
        }

        private void InicializarComponentesVisuais()
        {
            // The grid wrappers must exist before any filter change or timer tick, because
            // Filtro_Alterado and TimerTela_Tick call them.
            _gridParametros = new GridParametros(dgvParametros, true);
            _gridRecebendo = new GridRecebendoAgora(dgvRecebendo);
            AjustarLargurasColunasParametros();
            ConfigurarFiltroRecebendo();
            AplicarSelecaoLinhaGrids();
            // Invariant culture keeps the device id text independent of the user's regional
            // settings.
            txtDeviceId.Text = _deviceId.ToString(CultureInfo.InvariantCulture);
            txtApelido.Text = _apelidoInicial;
            txtPorta.Text = _canal.PortaAtual;
            txtPacotes.Text = "0";
            lblAviso.Text = string.Empty;
            tslTotalResultado.Text = string.Empty;
            InicializarModoLeitura();
            // Button state depends on _ocupado and _catalogo, so this call sets the starting
            // enabled state from whatever those hold now.
            AtualizarBotoes();
        }

        /// <summary>
        /// The handler is async void, so every failure must be caught here and shown through
        /// ErroHelper.Mostrar. The session is opened before the catalogue is loaded, and reading
        /// runs only when the load reports true.
        /// </summary>
        private async void FrmConfiguracaoReader_Load(object sender, EventArgs e)
        {
            try
            {
                cargarBotao();
                AplicarIdioma();
                AbrirSessao();
                if (await CarregarCatalogoAsync())
                {
                    await LerConformeModoAsync();
                }
            }
            catch (Exception erro) { ErroHelper.Mostrar(erro, "frmConfiguracaoReader.Load", this); }
        }

        /// <summary>
        /// The packet handler is attached before the channel session starts, so packets raised once
        /// the session begins reach Conversa_PacoteRecebido. The flag is set last and the timer
        /// started after it.
        /// </summary>
        private void AbrirSessao()
        {
            _conversa = new ConversaGateway(CanalDaSessao4X());
            _conversa.PacoteRecebido += Conversa_PacoteRecebido;
            _canal.IniciarSessaoConfiguracao();
            _sessaoAberta = true;
            timerTela.Start();
        }

        /// <summary>
        /// Can be called more than once. The flag is cleared before any teardown, so a second call
        /// returns immediately even if the first one threw.
        /// </summary>
        private void FecharSessao()
        {
            if (!_sessaoAberta)
            {
                return;
            }

            _sessaoAberta = false;
            try
            {
                timerTela.Stop();
                _conversa.PacoteRecebido -= Conversa_PacoteRecebido;
                _conversa.Dispose();
            }
            finally
            {
                _canal.EncerrarSessaoConfiguracao();
            }
        }

        private void FrmConfiguracaoReader_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Setting _fechando first makes TelaAtiva false, so DefinirOcupado stops touching
            // cursor and buttons during shutdown. A failure while closing is only logged, so the
            // form still closes.
            _fechando = true;
            try { FecharSessao(); }
            catch (Exception erro) { ErroHelper.Registrar(erro, "frmConfiguracaoReader.FormClosing"); }
        }

        private bool TelaAtiva
        {
            // Returns false once closing has started or the form is disposed. UI updates from late
            // work are skipped in either case.
            get { return !_fechando && !IsDisposed; }
        }

        private void DefinirOcupado(bool ocupado)
        {
            // The flag is stored even when the screen is inactive, so a later AtualizarBotoes
            // still sees the correct busy state.
            _ocupado = ocupado;
            if (!TelaAtiva)
            {
                return;
            }

            Cursor = ocupado ? Cursors.AppStarting : Cursors.Default;
            AtualizarBotoes();
        }

        private void AtualizarBotoes()
        {
            // Every action button is enabled only when nothing is running and a catalogue is
            // present. Example: busy with a catalogue loaded gives false, so all buttons are
            // disabled.
            bool liberado = !_ocupado && _catalogo != null;
            tsbAtualizar.Enabled = liberado;
            tsbSendUpload.Enabled = liberado;
            tsbGuardar.Enabled = liberado;
            tsbSalvarEnviar.Enabled = liberado;
            tsbClear.Enabled = liberado;
            tscModoLeitura.Enabled = liberado;
            AtualizarBotoesExportacao(liberado);
            AtualizarBotaoReinicio();
            AtualizarBotoesImportacao(liberado);
        }

        private void Filtro_Alterado(object sender, EventArgs e)
        {
            // Re-filters the parameter grid on every text change or category change, using the
            // current values of both filters together.
            _gridParametros.Filtrar(
                ConfiguracaoDispositivoTela.CategoriaSelecionada(cboCategoria),
                txt_frmConfiguracaoReader_buscar.Text);
        }

        private void AjustarLargurasColunasParametros()
        {
            // Each factor multiplies the current designer width. Example: colDescricao at 100
            // pixels becomes 190.
            AumentarLarguraColunaParametros("colCategoria", 1.10);
            AumentarLarguraColunaParametros("colParametro", 1.05);
            AumentarLarguraColunaParametros("colDescricao", 1.90);
        }

        private void AumentarLarguraColunaParametros(string nomeColuna, double fator)
        {
            DataGridViewColumn coluna = dgvParametros.Columns[nomeColuna];
            // A column that is not present is skipped silently, so renaming a column in the
            // designer only stops its widening.
            if (coluna == null)
            {
                return;
            }

            // Rounds to the nearest whole pixel, with exact halves moving away from zero.
            coluna.Width = (int)Math.Round(coluna.Width * fator, MidpointRounding.AwayFromZero);
        }

        private void AplicarSelecaoLinhaGrids()
        {
            // Grids de configuracao selecionam a linha inteira e mantem o texto branco.
            dgvParametros.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            // Keeps the parameter grid's highlight colour as a fixed HTML colour, while
            // dgvRecebendo gets its selection style from complexClass.
            dgvParametros.DefaultCellStyle.SelectionBackColor = System.Drawing.ColorTranslator.FromHtml("#362634");
            dgvParametros.DefaultCellStyle.SelectionForeColor = System.Drawing.Color.White;
            LANLENOR.Class.complexClass.aplicarCorSelecaoLinhaDataGrid(dgvRecebendo);
        }

        private void TimerTela_Tick(object sender, EventArgs e)
        {
            // Runs on each timer tick while the session is open; AbrirSessao starts the timer and
            // FecharSessao stops it.
            AtualizarVistoHa();
            _gridRecebendo.AtualizarTempos();
        }

        private void TsbSair_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Returns null unless the input has a probe type and a model parameter whose current value
        /// is a positive integer. The record always starts with Resultado 1. Its company is the
        /// link's own when that is above zero, and otherwise
        /// gv.GlobalVariables.id_empresaUsuarioLogado.
        /// </summary>
        private CalibracaoParaGravar4X MontarCalibracao4X(short entrada, VinculoEntrada4X vinculo)
        {
            Tuple<int, string> tipoSonda = TipoSondaDaEntrada4X(entrada);
            ParametroCatalogo parametroModelo = ParametroDaEntrada4X(entrada, "modelo", null);
            long idModelo;
            if (tipoSonda == null || parametroModelo == null || !ValorAtualInteiro4X(parametroModelo, out idModelo) || idModelo <= 0)
            {
                return null;
            }

            CalibracaoParaGravar4X calibracao = new CalibracaoParaGravar4X
            {
                IdRegistro = vinculo.IdRegistro,
                Chip = _deviceId.ToString(CultureInfo.InvariantCulture),
                Entrada = entrada,
                IdTipoSonda = tipoSonda.Item1,
                IdModeloSonda = (int)idModelo,
                Resultado = 1,
                IdEmpresa = vinculo.IdEmpresa > 0 ? vinculo.IdEmpresa : gv.GlobalVariables.id_empresaUsuarioLogado
            };

            List<AlteracaoParametro> pendentes;
            // When the input has no pending list, pendentes stays null, and the later null check
            // skips the fallback.
            mTecnicosPendentes4X.TryGetValue(entrada, out pendentes);

            // Only calibration parameters of this input contribute values. Each one that passes
            // the filters adds one entry to calibracao.Valores.
            foreach (ParametroCatalogo parametro in _catalogo.Parametros)
            {
                if (!parametro.EhCalibracao || parametro.Entrada != entrada)
                {
                    continue;
                }

                string papel = parametro.PapelCal;
                // Any role other than these four is left out of the saved record.
                if (papel != "dado_modelo" && papel != "instalacao" && papel != "dado_sonda" && papel != "resultado")
                {
                    continue;
                }

                // The value read into the grid wins. A pending change is used only when nothing
                // was read, and then the first pending entry with the same key is taken.
                JToken valor = _gridParametros.ValorLido(parametro.Chave);
                if ((object)valor == null && pendentes != null)
                {
                    AlteracaoParametro alteracao = pendentes.FirstOrDefault(x => x.Parametro.Chave == parametro.Chave);
                    valor = alteracao == null ? null : alteracao.Valor;
                }

                // The object cast forces a reference null test on the JToken. Strings, booleans
                // and other non-numeric tokens are skipped, not saved as zero.
                if ((object)valor == null || (valor.Type != JTokenType.Integer && valor.Type != JTokenType.Float))
                {
                    continue;
                }

                // Integers go through long and floats through double before becoming decimal.
                decimal lido = valor.Type == JTokenType.Integer ? (decimal)(long)valor : (decimal)(double)valor;
                // Scaled values are divided by Escala; list values stay unchanged. Example: raw
                // 1234 with Escala 100 gives 12.34, and a list value of 3 stays 3. An Escala of 0
                // or below divides by 1.
                decimal convertido = parametro.Tipo == "lista" ? lido : lido / Math.Max(1L, parametro.Escala);
                calibracao.Valores.Add(new ValorCalibracao4X
                {
                    Chave = ChaveBase4X(parametro),
                    Papel = papel,
                    Valor = convertido
                });
            }

            return calibracao;
        }

        private void ConfirmarInstalacao4X(short entrada)
        {
            // Nothing happens unless the input is linked to an existing calibration id.
            VinculoEntrada4X vinculo = VinculoDa4X(entrada);
            if (vinculo == null || vinculo.IdCalibracao <= 0)
            {
                return;
            }

            decimal? leitura = null;
            // The reading comes from this input's 'resultado' parameter, with 'cal_desgaste' also
            // passed to the lookup. Example: read value 250 with Escala 10 gives 25. With no
            // integer reading, leitura stays null.
            ParametroCatalogo resultado = ParametroDaEntrada4X(entrada, "resultado", "cal_desgaste");
            long valorLido;
            if (resultado != null && ValorLidoInteiro4X(resultado, out valorLido))
            {
                leitura = (decimal)valorLido / Math.Max(1L, resultado.Escala);
            }

            // Local state, the groups and the notice change only when the confirmation call
            // returns true.
            if (ConfirmarInstalacaoNoBanco(vinculo.IdCalibracao, leitura))
            {
                vinculo.Situacao = "instalada";
                AtualizarGruposCalibracao4X();
                lblAviso.Text = TextoCal4X("calInstalada", new object[] { entrada });
            }
        }

        /// <summary>
        /// Opens a new connection for each call, applies the parameters, and returns whatever ler
        /// builds from the reader. Any exception is logged and padrao is returned, so to the caller
        /// a failure looks like an empty result. The connection is closed in every case.
        /// </summary>
        private static T ConsultarCal4X<T>(string sql, Action<NpgsqlCommand> parametros, Func<NpgsqlDataReader, T> ler, T padrao)
        {
            ConexionNpgsqlPostgreSQL conexao = null;
            try
            {
                conexao = new ConexionNpgsqlPostgreSQL();
                using (NpgsqlCommand comando = new NpgsqlCommand(sql, conexao.getConexionPostgreSQL()))
                {
                    parametros(comando);
                    using (NpgsqlDataReader leitor = comando.ExecuteReader())
                    {
                        return ler(leitor);
                    }
                }
            }
            catch (Exception erro)
            {
                ErroHelper.Registrar(erro, "frmConfiguracaoReader.ConsultarCal4X");
                return padrao;
            }
            finally
            {
                if (conexao != null)
                {
                    conexao.closeConexionPostgreSQL();
                }
            }
        }

        /// <summary>
        /// A database NULL becomes null. Any other numeric value is converted to decimal with
        /// invariant culture.
        /// </summary>
        private static decimal? DecimalOuNulo4X(NpgsqlDataReader leitor, int indice)
        {
            if (leitor.IsDBNull(indice))
            {
                return null;
            }

            return Convert.ToDecimal(leitor.GetValue(indice), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Builds one link per input number for the chip and company given. A second query then
        /// adds nicknames, and any later nickname failure leaves the first query's links intact.
        /// </summary>
        private static Dictionary<short, VinculoEntrada4X> LerVinculosDoBanco4X(string chip, int idEmpresa)
        {
            // The chip is compared trimmed and case-insensitively, and deleted rows are excluded.
            // The lateral join attaches the highest-numbered calibration of each record that is
            // not 'encerrada'.
            Dictionary<short, VinculoEntrada4X> vinculos = ConsultarCal4X<Dictionary<short, VinculoEntrada4X>>(@"
                SELECT r.rd_numero_entrada, r.rd_id_registro_dispositivo, r.rd_nome_sonda, r.rd_espessura_maxima_mm,
                       r.rd_desgaste_maximo_mm, r.rd_id_empresa, c.id_calibracao, c.ca_situacao, cp.cp_codigo_produto_1
                  FROM registro_dispositivo r
                  LEFT JOIN produto_ordem_compra poc ON poc.id_produto_ordem_compra = r.rd_id_codigo_produto
                  LEFT JOIN codigo_produto cp ON cp.cp_id_codigo_produto = poc.poc_fk_id_codigo_produto
                  LEFT JOIN LATERAL (SELECT id_calibracao, ca_situacao FROM calibracao
                                      WHERE ca_fk_id_registro_dispositivo = r.rd_id_registro_dispositivo AND ca_situacao <> 'encerrada'
                                      ORDER BY id_calibracao DESC LIMIT 1) c ON TRUE
                 WHERE LOWER(BTRIM(r.rd_id_dispositivo)) = LOWER(@chip) AND r.rd_numero_entrada IS NOT NULL
                   AND r.rd_excluir = false AND r.rd_id_empresa = @empresa
                 ORDER BY r.rd_id_registro_dispositivo",
                cmd =>
                {
                    cmd.Parameters.AddWithValue("@chip", chip);
                    cmd.Parameters.AddWithValue("@empresa", idEmpresa);
                },
                r =>
                {
                    Dictionary<short, VinculoEntrada4X> lidos = new Dictionary<short, VinculoEntrada4X>();
                    while (r.Read())
                    {
                        short entrada = (short)Convert.ToInt32(r.GetValue(0), CultureInfo.InvariantCulture);
                        // The rows come ordered by record id, so for a repeated input number the
                        // lowest record id is kept and later rows are ignored.
                        if (lidos.ContainsKey(entrada))
                        {
                            continue;
                        }

                        lidos[entrada] = new VinculoEntrada4X
                        {
                            Entrada = entrada,
                            IdRegistro = Convert.ToInt64(r.GetValue(1), CultureInfo.InvariantCulture),
                            NomeSonda = r.IsDBNull(2) ? string.Empty : r.GetString(2),
                            EspessuraReal = DecimalOuNulo4X(r, 3),
                            Limite = DecimalOuNulo4X(r, 4),
                            IdEmpresa = r.IsDBNull(5) ? 0 : Convert.ToInt32(r.GetValue(5), CultureInfo.InvariantCulture),
                            IdCalibracao = r.IsDBNull(6) ? 0 : Convert.ToInt32(r.GetValue(6), CultureInfo.InvariantCulture),
                            Situacao = r.IsDBNull(7) ? string.Empty : r.GetString(7),
                            Peca = r.IsDBNull(8) ? string.Empty : Convert.ToString(r.GetValue(8), CultureInfo.InvariantCulture)
                        };
                    }
                    return lidos;
                },
                new Dictionary<short, VinculoEntrada4X>());

            // Nicknames are filtered by gv.GlobalVariables.id_empresaUsuarioLogado rather than by
            // idEmpresa. The bool result is discarded.
            ConsultarCal4X<bool>(@"SELECT de_numero_entrada, de_apelido FROM dispositivo_entrada WHERE LOWER(de_fk_id_dispositivo) = LOWER(@chip)
                               AND de_fk_id_company = @empresa",
                cmd =>
                {
                    cmd.Parameters.AddWithValue("@chip", chip);
                    cmd.Parameters.AddWithValue("@empresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                },
                r =>
                {
                    while (r.Read())
                    {
                        short entrada = (short)Convert.ToInt32(r.GetValue(0), CultureInfo.InvariantCulture);
                        VinculoEntrada4X vinculo;
                        // An input that has a nickname but no registered record still gets a link,
                        // with only Entrada and Apelido set.
                        if (!vinculos.TryGetValue(entrada, out vinculo))
                        {
                            vinculo = new VinculoEntrada4X { Entrada = entrada };
                            vinculos[entrada] = vinculo;
                        }
                        // Links are changed in place, so nicknames assigned before an error in
                        // this loop stay set.
                        vinculo.Apelido = r.GetString(1);
                    }
                    return true;
                },
                false);

            return vinculos;
        }

        private static Dictionary<string, decimal> LerValoresModeloDoBanco4X(int idModelo)
        {
            return ConsultarCal4X<Dictionary<string, decimal>>(@"SELECT msv_chave, msv_valor FROM modelo_sonda_valor
                                     WHERE msv_fk_id_modelo_sonda = @modelo AND msv_valor IS NOT NULL",
                cmd => cmd.Parameters.AddWithValue("@modelo", idModelo),
                r =>
                {
                    // Keys ignore case, and a later row with the same key overwrites the earlier
                    // value. Rows whose value is NULL are excluded by the query.
                    Dictionary<string, decimal> valores = new Dictionary<string, decimal>(StringComparer.OrdinalIgnoreCase);
                    while (r.Read())
                    {
                        valores[r.GetString(0)] = Convert.ToDecimal(r.GetValue(1), CultureInfo.InvariantCulture);
                    }
                    return valores;
                },
                new Dictionary<string, decimal>());
        }

        private static Tuple<int, string> TipoSondaDoBanco4X(int codigoFirmware)
        {
            // The code is bound as smallint to match the column. No matching row or any failure
            // gives null, which MontarCalibracao4X treats as missing.
            return ConsultarCal4X<Tuple<int, string>>("SELECT id_tipo_sonda, ts_nome FROM tipo_sonda WHERE ts_codigo_firmware = @codigo",
                cmd => cmd.Parameters.Add(new NpgsqlParameter("@codigo", NpgsqlDbType.Smallint) { Value = (short)codigoFirmware }),
                r =>
                {
                    if (!r.Read())
                    {
                        return null;
                    }
                    return Tuple.Create(Convert.ToInt32(r.GetValue(0), CultureInfo.InvariantCulture), r.GetString(1));
                },
                null);
        }

        private static string NomeModeloDoBanco4X(int idModelo)
        {
            // Yields an empty string both when the model id has no row and when the query fails.
            return ConsultarCal4X<string>("SELECT ms_nome FROM modelo_sonda WHERE id_modelo_sonda = @modelo",
                cmd => cmd.Parameters.AddWithValue("@modelo", idModelo),
                r => r.Read() ? r.GetString(0) : string.Empty,
                string.Empty);
        }

        private static object UsuarioOuNulo4X()
        {
            // A user id of zero or less is stored as NULL.
            int idUsuario = gv.GlobalVariables.g_IdLoginPassword;
            if (idUsuario <= 0)
            {
                return DBNull.Value;
            }
            return idUsuario;
        }

        /// <summary>
        /// Writes a calibration as a single transaction. Open calibrations are closed, a new
        /// 'bancada' row is inserted, and the values are upserted. Returns the new id, or 0 on no
        /// device match or on any exception. On an exception the undisposed, uncommitted
        /// transaction is rolled back when it is disposed.
        /// </summary>
        private static int GravarCalibracaoNoBanco4X(CalibracaoParaGravar4X dados)
        {
            ConexionNpgsqlPostgreSQL conexao = null;
            try
            {
                conexao = new ConexionNpgsqlPostgreSQL();
                NpgsqlConnection conexaoBanco = conexao.getConexionPostgreSQL();
                using (NpgsqlTransaction transacao = conexaoBanco.BeginTransaction())
                {
                    int idCalibracao;

                    // Closing every calibration that is still open first makes the new row the
                    // only one that is not 'encerrada' for this record after commit.
                    using (NpgsqlCommand encerrar = new NpgsqlCommand(@"
                           UPDATE calibracao SET ca_situacao = 'encerrada', ca_fim_em = now()
                            WHERE ca_fk_id_registro_dispositivo = @registro AND ca_situacao <> 'encerrada'", conexaoBanco, transacao))
                    {
                        encerrar.Parameters.AddWithValue("@registro", dados.IdRegistro);
                        encerrar.ExecuteNonQuery();
                    }

                    // The insert selects from dispositivo, so it writes a row only when the chip
                    // exists for that company.
                    using (NpgsqlCommand inserir = new NpgsqlCommand(@"
                           INSERT INTO calibracao (ca_fk_id_registro_dispositivo, ca_fk_id_dispositivo, ca_numero_entrada, ca_fk_id_tipo_sonda,
                                                   ca_fk_id_modelo_sonda, ca_resultado, ca_bancada_id_usuario, ca_situacao, ca_fk_id_company)
                           SELECT @registro, d.id_dispositivo, @entrada, @tipo, @modelo, @resultado, @usuario, 'bancada', @empresa
                             FROM dispositivo d WHERE LOWER(d.id_dispositivo) = LOWER(@chip)
                              AND d.di_fk_id_company = @empresa
                           RETURNING id_calibracao", conexaoBanco, transacao))
                    {
                        inserir.Parameters.AddWithValue("@registro", dados.IdRegistro);
                        inserir.Parameters.Add(new NpgsqlParameter("@entrada", NpgsqlDbType.Smallint) { Value = dados.Entrada });
                        inserir.Parameters.AddWithValue("@tipo", dados.IdTipoSonda);
                        inserir.Parameters.AddWithValue("@modelo", dados.IdModeloSonda);
                        inserir.Parameters.Add(new NpgsqlParameter("@resultado", NpgsqlDbType.Smallint) { Value = (short)dados.Resultado });
                        inserir.Parameters.AddWithValue("@usuario", UsuarioOuNulo4X());
                        inserir.Parameters.AddWithValue("@empresa", dados.IdEmpresa);
                        inserir.Parameters.AddWithValue("@chip", dados.Chip);

                        object retorno = inserir.ExecuteScalar();
                        // No matching device means the SELECT returns no row. The rollback also
                        // undoes the closing UPDATE above, so earlier calibrations stay open.
                        if (retorno == null || retorno == DBNull.Value)
                        {
                            transacao.Rollback();
                            return 0;
                        }
                        idCalibracao = Convert.ToInt32(retorno, CultureInfo.InvariantCulture);
                    }

                    // The same key saved twice overwrites its value through ON CONFLICT, so each
                    // key keeps one value.
                    foreach (ValorCalibracao4X valor in dados.Valores)
                    {
                        using (NpgsqlCommand gravarValor = new NpgsqlCommand(@"
                               INSERT INTO calibracao_valor (cv_fk_id_calibracao, cv_chave, cv_papel, cv_valor)
                               VALUES (@calibracao, @chave, @papel, @valor)
                               ON CONFLICT (cv_fk_id_calibracao, cv_chave) DO UPDATE SET cv_valor = EXCLUDED.cv_valor", conexaoBanco, transacao))
                        {
                            gravarValor.Parameters.AddWithValue("@calibracao", idCalibracao);
                            gravarValor.Parameters.AddWithValue("@chave", valor.Chave);
                            gravarValor.Parameters.AddWithValue("@papel", valor.Papel);
                            gravarValor.Parameters.AddWithValue("@valor", (object)valor.Valor ?? DBNull.Value);
                            gravarValor.ExecuteNonQuery();
                        }
                    }

                    // Commit happens only after every value is written. A failure on any value
                    // therefore leaves no new calibration behind.
                    transacao.Commit();
                    return idCalibracao;
                }
            }
            catch (Exception erro)
            {
                ErroHelper.Registrar(erro, "frmConfiguracaoReader.GravarCalibracaoNoBanco4X");
                return 0;
            }
            finally
            {
                if (conexao != null)
                {
                    conexao.closeConexionPostgreSQL();
                }
            }
        }

        /// <summary>
        /// Changes only a row still in 'bancada'. An unknown id, an already installed row or an
        /// error all give false.
        /// </summary>
        private static bool ConfirmarInstalacaoDoBanco4X(int idCalibracao, decimal? leitura)
        {
            ConexionNpgsqlPostgreSQL conexao = null;
            try
            {
                conexao = new ConexionNpgsqlPostgreSQL();
                using (NpgsqlCommand comando = new NpgsqlCommand(@"
                       UPDATE calibracao SET ca_situacao = 'instalada', ca_campo_em = now(), ca_campo_id_usuario = @usuario,
                                             ca_campo_leitura = @leitura
                        WHERE id_calibracao = @id AND ca_situacao = 'bancada'", conexao.getConexionPostgreSQL()))
                {
                    comando.Parameters.AddWithValue("@usuario", UsuarioOuNulo4X());
                    // A missing reading is stored as NULL rather than zero.
                    comando.Parameters.AddWithValue("@leitura", (object)leitura ?? DBNull.Value);
                    comando.Parameters.AddWithValue("@id", idCalibracao);
                    return comando.ExecuteNonQuery() > 0;
                }
            }
            catch (Exception erro)
            {
                ErroHelper.Registrar(erro, "frmConfiguracaoReader.ConfirmarInstalacaoDoBanco4X");
                return false;
            }
            finally
            {
                if (conexao != null)
                {
                    conexao.closeConexionPostgreSQL();
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Releases the designer components before the base Form disposes itself.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
