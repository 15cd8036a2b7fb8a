/*
 * Holds the state and constants of a Windows Forms window that charts sensor wear readings from
 * PostgreSQL, through Npgsql and ScottPlot, and implements its toolbar button for permanently
 * deleting the observed sensor's data. Most members are fields, SQL texts and layout numbers that
 * the form's other methods read and write: live-polling flags and cursors, the 4X card layout, 3D
 * piece view options, preference keys and cancellation sources. The delete button follows one
 * path: CriarBotaoApagarDadosSonda adds it hidden to toolStrip1 and starts
 * LerPermissaoApagarEmSegundoPlano. That method runs PodeApagarDadosSonda off the UI thread,
 * caches the answer in mPodeApagarDados and shows the button only when the answer is true. The
 * click handler checks that answer again before calling ApagarDadosDaSondaObservado.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using Npgsql;
using Peca3D;
using ScottPlot;
using ScottPlot.AxisRules;
using ScottPlot.Plottables;
using LANLENOR.Class;
using LANLENOR.Properties;
using static LANLENOR.Class.LanguageManager;

namespace LANLENOR.Visual.graficoSonda
{
    public partial class graficoSonda : Form, IFormularioTraduzivel
    {
        // Botão de apagar os dados da sonda observada; aparece conforme a permissão.
        private ToolStripButton _tsbApagarDadosSonda;
        // null = ainda não foi lido. Lido em segundo plano pra abrir o botão na hora, sem travar a tela.
        private bool? mPodeApagarDados;

        /// <summary>
        /// Passed as the first argument to getVisibilidadeBotoesCRUDSistema in
        /// PodeApagarDadosSonda. Changing it changes which rule decides whether the delete button
        /// appears.
        /// </summary>
        private const int ORDEM_CADASTRO_DISPOSITIVO_APAGAR = 26;
        /// <summary>
        /// Base period of the live timer in milliseconds, so 2 s between polls.
        /// </summary>
        private const int AO_VIVO_INTERVALO_MS = 2000;
        /// <summary>
        /// Ceiling for the live polling period: 60 s, thirty times the 2 s base.
        /// </summary>
        private const int AO_VIVO_INTERVALO_MAX_MS = 60000;
        /// <summary>
        /// Row cap for one live fetch from the database.
        /// </summary>
        private const int AO_VIVO_LIMITE_LINHAS_BUSCA = 2000;
        /// <summary>
        /// Row cap for one insertion into the grid. It is half the 2000-row fetch cap, so a full
        /// fetch is larger than what one insertion may add.
        /// </summary>
        private const int AO_VIVO_LIMITE_INSERCAO_GRID = 1000;
        /// <summary>
        /// Parameter name used to bind the grid row limit into the live query text.
        /// </summary>
        private const string AO_VIVO_PARAMETRO_LIMITE = "@pidLimiteGrid";

        // Lista explícita de colunas transmitidas ao vivo.
        private const string AO_VIVO_COLUNAS_SELECT = @"pid_id,
                                            pid_timestamp_utc,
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
                                            pid_modo_otimizacao_bateria";

        // Timer controlador de transmissão ao vivo.
        private Timer _timerAoVivo;
        // Rótulo de leituras novas.
        private ToolStripLabel _tslLeiturasNovas;
        private bool _aoVivoEncerrado;
        // True enquanto uma busca ao banco está em andamento, qualquer origem.
        private bool _aoVivoBuscando;
        // True somente depois da carga inicial bem-sucedida.
        private bool _aoVivoBaseValida;
        // True enquanto a recarga do grid roda.
        private bool _aoVivoRecargaGridEmAndamento;
        // True quando chegaram leituras enquanto a recarga do gráfico rodava.
        private bool _aoVivoReplotPendente;
        // Invalida minerações e recargas que sobreviveram ao timer.
        private int _aoVivoGeracao;
        // Conta falhas seguidas para evitar sondagem fixa de alta frequência.
        private int _aoVivoFalhasSeguidas;
        /// <summary>
        /// Position markers for the live feed, kept as long because pid_id is the first column of
        /// the live select list.
        /// </summary>
        private long _aoVivoCursorPid;
        private long _aoVivoUltimoPidGrafico;

        // 25 colunas que chegam do 4XMQTT.
        private const int COLUNAS_GRID_4XMQTT = 25;
        private bool? _colunas4XMQTTNoBanco;
        private HashSet<string> _colunasExistentes4XMQTT;

        // Layout da janela 4X.
        private const int V4X_ESPACO = 10;

        // Coluna direita: perfil da peça e lista de leituras.
        private const int V4X_COLUNA_DIREITA = 418;

        // Altura inicial da lista de leituras.
        private const int V4X_ALTURA_LEITURAS = 360;

        /// <summary>
        /// Opening size of the 4X window, 1200 by 760 pixels.
        /// </summary>
        private const int V4X_LARGURA_JANELA = 1200;
        private const int V4X_ALTURA_JANELA = 760;

        /// <summary>
        /// Smallest size the 4X window can be resized to, 1024 by 700.
        /// </summary>
        private const int V4X_LARGURA_MINIMA = 1024;
        private const int V4X_ALTURA_MINIMA = 700;

        // Folga de barra de tarefas e borda do monitor na abertura.
        private const int V4X_FOLGA_TELA = 40;

        // Prefixo dos textos traduzidos desta janela 4X.
        private const string V4X_PREFIXO_TEXTO = "graficoSonda_V4X_";
        private const string V4X_TEXTO_CARGA_CONCLUIDA = "tx_ba4c1d2529";

        // Aplica o layout 4X uma única vez.
        private bool mVisual4XAplicado;

        private bool mCargaAdiada4X;

        private Estilo4X mEstilo4X;
        private ToolTip mDica4X;

        private PainelEstilo4X mRaiz4X;
        private PainelEstilo4X mCartaoDesgaste4X;
        private PainelEstilo4X mColunaDireita4X;
        private PainelEstilo4X mCartaoPeca4X;
        private PainelEstilo4X mCorpoPeca4X;
        private PainelEstilo4X mCartaoLeituras4X;
        private CabecalhoCartao4X mCabecalhoDesgaste4X;
        private CabecalhoCartao4X mCabecalhoPeca4X;
        private CabecalhoCartao4X mCabecalhoLeituras4X;
        private System.Drawing.Image mIconePeca4X;

        // Peça e período mostrados no cartão do desgaste.
        private string mPeca4X;
        private string mPeriodo4X;

        private BarraComandos4X mBarra4X;
        // Indicadores da barra superior.
        private ToolStripLabel mPercentual4X;
        private ToolStripLabel mSondas4X;
        private ToolStripLabel mAcima4X;
        private ToolStripItem mSeparadorAcima4X;
        private ToolStripLabel mSemDispositivo4X;
        private ToolStripItem mSeparadorSemDispositivo4X;

        private ToolStripButton mVerNaPeca4X;
        private ToolStripButton mVazios4X;
        private ToolStripSeparator mSeparadorPeca4X;
        private bool mBotoesDaAberturaArrumados4X;

        // Altura fixa de cada cartão de leitura.
        private const int V4X_ALTURA_LINHA = 142;
        private const int V4X_LARGURA_INFO = 190;
        private const int V4X_LARGURA_VALOR = 118;
        private const int V4X_ALTURA_RODAPE = 30;

        // Tempo de espera após o último clique antes de remontar a tela.
        private const int V4X_SINCRONIA_MS = 60;

        private const int V4X_COLUNA_SONDA_GRADE = 18;
        private PainelEstilo4X mListaLinhas4X;
        private PainelEstilo4X mRodapeDesgaste4X;
        private string mSondaEscolhido4X;
        private bool mDadosCarregados4X;
        private bool mAtualizacaoLinhasAgendada4X;

        private bool mGraficoPrincipalPreparado4X;
        private Timer mTimerSincronia4X;
        private int mAlturaLinhas4X;
        private Font mFonteValor4X;
        private System.Drawing.Image mIconeInfo4X;
        private LockedVertical mTravaY4X;
        private DateTime? mUltimaGeral4X;
        private bool mTeclaNaGrade4X;

        private int? mIdaBancoRegistros4X;

        private const int V4X_MINIMO_LEITURAS = 50;

        // Lembra a janela de tempo marcada no gráfico.
        private const string V4X_PREFERENCIA_PERIODO = "graficoSonda.periodo.u";

        private bool mUmaHora4X;

        private bool mRedesenhoPendente4X;

        private const string SQL_REGISTROS4X = @"SELECT rd_id_sonda, rd_nome_sonda, rd_numero_serie, rd_desgaste_maximo_mm, rd_id_arquivo
                                 FROM registro_dispositivo
                                WHERE rd_excluir = false
                                  AND (@empresa > 0 AND rd_id_empresa = @empresa)
                                  AND (rd_id_sonda = ANY(@sondas) OR (@arquivo <> '' AND rd_id_arquivo = @arquivo))
                                ORDER BY rd_id_registro_dispositivo";

        // Mesma leitura, com o perfil de alerta e seus níveis vindos da junção.
        private const string SQL_REGISTROS_COM_PERFIL4X = @"
            SELECT rd.rd_id_sonda, rd.rd_nome_sonda, rd.rd_numero_serie, rd.rd_desgaste_maximo_mm, rd.rd_id_arquivo,
                   rd.rd_id_perfil_alerta, pa.pa_titulo, n.nomes, n.inicios, n.cores
              FROM registro_dispositivo rd
              LEFT JOIN perfil_alerta pa ON pa.id_perfil_alerta = rd.rd_id_perfil_alerta
              LEFT JOIN LATERAL (
                   SELECT array_agg(pan_nome ORDER BY pan_ordem) AS nomes,
                          array_agg(pan_inicio_percentual ORDER BY pan_ordem) AS inicios,
                          array_agg(pan_cor ORDER BY pan_ordem) AS cores
                     FROM perfil_alerta_nivel WHERE pan_fk_id_perfil_alerta = rd.rd_id_perfil_alerta) n ON TRUE
             WHERE rd.rd_excluir = false
               AND (@empresa > 0 AND rd.rd_id_empresa = @empresa)
               AND (rd.rd_id_sonda = ANY(@sondas) OR (@arquivo <> '' AND rd.rd_id_arquivo = @arquivo))
             ORDER BY rd.rd_id_registro_dispositivo";

        // Mais colunas: a entrada cadastrada do dispositivo, a calibração
        // ainda não encerrada, o dispositivo e o apelido da entrada.
        private const string SQL_REGISTROS_COM_ENTRADA4X = @"
            SELECT rd.rd_id_sonda, rd.rd_nome_sonda, rd.rd_numero_serie, rd.rd_desgaste_maximo_mm, rd.rd_id_arquivo,
                   rd.rd_id_perfil_alerta, pa.pa_titulo, n.nomes, n.inicios, n.cores,
                   rd.rd_numero_entrada,
                   (SELECT ca.ca_situacao FROM calibracao ca
                     WHERE ca.ca_fk_id_registro_dispositivo = rd.rd_id_registro_dispositivo AND ca.ca_situacao <> 'encerrada'
                     ORDER BY ca.id_calibracao DESC LIMIT 1),
                   BTRIM(rd.rd_id_dispositivo),
                   (SELECT de.de_apelido FROM dispositivo_entrada de
                     WHERE LOWER(de.de_fk_id_dispositivo) = LOWER(BTRIM(rd.rd_id_dispositivo)) AND de.de_numero_entrada = rd.rd_numero_entrada
                       AND de.de_fk_id_company = rd.rd_id_empresa)
              FROM registro_dispositivo rd
              LEFT JOIN perfil_alerta pa ON pa.id_perfil_alerta = rd.rd_id_perfil_alerta
              LEFT JOIN LATERAL (
                   SELECT array_agg(pan_nome ORDER BY pan_ordem) AS nomes,
                          array_agg(pan_inicio_percentual ORDER BY pan_ordem) AS inicios,
                          array_agg(pan_cor ORDER BY pan_ordem) AS cores
                     FROM perfil_alerta_nivel WHERE pan_fk_id_perfil_alerta = rd.rd_id_perfil_alerta) n ON TRUE
             WHERE rd.rd_excluir = false
               AND (@empresa > 0 AND rd.rd_id_empresa = @empresa)
               AND (rd.rd_id_sonda = ANY(@sondas) OR (@arquivo <> '' AND rd.rd_id_arquivo = @arquivo))
             ORDER BY rd.rd_id_registro_dispositivo";

        // Margens da área do gráfico.
        private const float V4X_GRAFICO_ESQUERDA = 52f;
        private const float V4X_GRAFICO_DIREITA = 10f;
        private const float V4X_GRAFICO_BAIXO = 24f;
        private const float V4X_GRAFICO_CIMA = 8f;
        /// <summary>
        /// Pixel width given to each aggregated band on the chart.
        /// </summary>
        private const double V4X_PIXELS_POR_FAIXA = 3d;
        /// <summary>
        /// Raw readings allowed per pixel. With 2, a 500-pixel-wide plot can show about 1000 raw
        /// points.
        /// </summary>
        private const double V4X_LEITURAS_POR_PIXEL_CRUAS = 2d;
        /// <summary>
        /// Default gap rule of 1200 seconds, which is 20 minutes.
        /// </summary>
        private const int V4X_REGRA_VAZIO_PADRAO_SEGUNDOS = 1200;
        /// <summary>
        /// Expressed in OADate days, the X unit ScottPlot uses for DateTime axes.
        /// </summary>
        private const double V4X_OADATE_ANO_2000 = 36526d;
        /// <summary>
        /// Vertical spacing in pixels used for Y-axis ticks.
        /// </summary>
        private const double V4X_ALTURA_TICK_Y = 42d;
        private double mYMin4X;
        private const int V4X_SEGUNDOS_MAXIMO = 599999;
        private RegraVazio4X mRegraGeral4X;
        private Task<Tuple<bool, RegraVazio4X, Dictionary<string, RegraVazio4X>>> mCargaRegras4X;
        private bool mTabelaRegras4X;
        private ToolStripDropDown mMenuVazio4X;
        private System.Drawing.Image mIconeRelogio4X;
        private System.Drawing.Image mIconeRelogioProprio4X;
        /// <summary>
        /// Page size for sensor pages, the same 200 as _pageSize.
        /// </summary>
        private const int V4X_PAGINA_SONDA = 200;
        private const int V4X_TOPO_SONDA = 5;
        private const int V4X_ALTURA_FAIXA_NOVAS = 30;
        private const int V4X_ALTURA_LEITURAS_MINIMA = 200;

        private const int V4X_ALTURA_PECA_MINIMA = 160;
        private const int V4X_COLUNA_NOME_SONDA = 14;
        private const int V4X_TOTAL_COLUNAS = 50;
        private const string V4X_PREFERENCIA_COLUNAS = "graficoSonda.colunas.u";
        private const string V4X_PREFERENCIA_LEITURAS = "graficoSonda.leituras.u";
        /// <summary>
        /// Lists the same 25 data columns as AO_VIVO_COLUNAS_SELECT, in the same order. pid_id
        /// moves to the end as pid_id_4x, so positions 0 to 24 line up with COLUNAS_GRID_4XMQTT and
        /// the key sits at position 25. The table name is double-quoted because PostgreSQL folds
        /// unquoted identifiers to lower case.
        /// </summary>
        private const string V4X_SELECT_LEITURA = @"SELECT pid_timestamp_utc, pid_id_sensor_software, pid_nome_sensor_software, pid_dado_atual,
                pid_wear_rate_mm_h, pid_status, pid_id_arquivo_projeto_software, pid_id_modelo_3d_software, pid_id_dispositivo_hardware,
                pid_codigo_produto, pid_revisao_produto, pid_numero_ordem_compra, pid_rssi_intensidade_sinal_recebido,
                pid_contador_numero_pacote, pid_vida_bateria, pid_battery_voltage, pid_packet_loss_pct, pid_latency_ms,
                pid_temperature_sensor, pid_alert_flag, pid_raw_payload_json, pid_desvio_desgaste_vs_esperado_pct,
                pid_quantidade_medicoes_sugerida_restante, pid_intervalo_medicao_sugerido_horas, pid_modo_otimizacao_bateria,
                pid_id AS pid_id_4x
                FROM ""pacoteInfoDesgaste""";
        private ListaLeituras4X mListaLeituras4X;
        private PainelEstilo4X mFaixaNovas4X;
        private bool mMisturado4X;
        private int mGeracaoLeituras4X;
        private bool mTopoPedido4X;
        private bool mNovasPedidas4X;
        private string mDestaqueListaSonda4X;
        private LeituraLista4X mDestaqueLista4X;
        private AcaoCartao4X mAcaoAbrirTodas4X;
        private AcaoCartao4X mAcaoColunas4X;
        private System.Drawing.Image mIconeAbrirTodas4X;
        private System.Drawing.Image mIconeFecharTodas4X;
        private System.Drawing.Image mIconeFecharAviso4X;
        private ToolStripDropDown mMenuColunas4X;
        // Linha entre o gráfico e a lista que o operador arrasta para mudar a
        // altura do cartão das leituras.
        private Control mDivisoria4X;
        private int mArrasteAltura4X;
        // Onde cada botão da faixa de cima cai, em coordenadas do painel.
        private System.Drawing.Rectangle mAreaVerNovas4X;
        private System.Drawing.Rectangle mAreaFecharNovas4X;
        /// <summary>
        /// Waits in milliseconds for the 3D piece: 5 s for loading, 8 s for warm-up.
        /// </summary>
        private const int V4X_ESPERA_PECA_MS = 5000;
        private const int V4X_ESPERA_AQUECER_MS = 8000;
        private VisualizadorPeca3D mVisualizador4X;
        private Peca mPecaCad4X;
        private string mPedidoPeca4X;

        private bool mPecaLigada4X;
        private System.Windows.Forms.Timer mTempoPeca4X;
        private string mTituloPeca4X;
        private string mDetalhePeca4X;
        private AcaoCartao4X mAcaoEnquadrar4X;

        // Preferências do módulo.
        private const string V4X_PREFERENCIA_ETIQUETAS = "graficoSonda.etiquetas.u";
        private const string V4X_PREFERENCIA_ETIQUETA_ESCOLHIDA = "graficoSonda.etiquetaEscolhida.u";
        private bool mEtiquetaEscolhida4X;
        private AcaoCartao4X mAcaoEtiquetasTodas4X;
        private AcaoCartao4X mAcaoEtiquetaEscolhida4X;
        private System.Drawing.Image[] mIconesEtiquetas4X;

        // Última sonda que a etiqueta mostrou.
        private string mSondaDaEtiqueta4X;

        // A sonda que o operador escolheu, no ato do gesto.
        private string mEscolhidaNoCliqueDaEtiqueta4X;
        private const string V4X_PREFERENCIA_PLANOS = "graficoSonda.planos.u";
        private bool mPlanos4X;
        private AcaoCartao4X mAcaoPlanos4X;
        private System.Drawing.Image[] mIconesPlanos4X;

        private string mSondaDosPlanos4X;
        private bool mPlanosEmDia4X;
        private int mGeracaoPlanos4X;

        private const string V4X_PREFERENCIA_VISTA = "graficoSonda.vista.u";
        private const double V4X_ESPESSURA_NA_ALTURA = 0.4;
        private VistaPeca4X mVistaPeca4X;
        private AcaoCartao4X mAcaoVista3D4X;
        private AcaoCartao4X mAcaoVistaA4X;
        private AcaoCartao4X mAcaoVistaB4X;
        private CorteEspessura4X mCorte4X;
        private AnaliseDoPonto mAnaliseCortes4X;
        private string mSondaDosCortes4X;
        private Peca mPecaDosCortes4X;
        private bool mCortesEmDia4X;
        private int mGeracaoCortes4X;
        private LeituraLista4X mLeituraDoCorte4X;

        private const string V4X_PREFERENCIA_CALOR = "graficoSonda.calor.u";
        private const string V4X_PREFERENCIA_ESFERAS = "graficoSonda.esferas.u";
        private const string V4X_PREFERENCIA_REGUA = "graficoSonda.regua.u";
        private const int V4X_MARGEM_REGUA = 12;
        private ModoCalor4X mModoCalor4X;
        private string mSondaDoCalor4X;
        private AcaoCartao4X mAcaoCalor4X;
        private AcaoCartao4X mAcaoEsferas4X;
        private AcaoCartao4X mAcaoMaximizar4X;
        private ContextMenuStrip mMenuCalor4X;
        private MenuLista4X mListaCalor4X;

        private ReguaCalor4X mRegua4X;
        private ChipReguaCalor4X mChipRegua4X;
        private bool mReguaMinimizada4X;

        private double mReguaFx4X;

        private bool mQuadroMaximizado4X;
        private int mLarguraColunaAntesMax4X;

        private VisualizadorPeca3D mVisualizadorDoEsc4X;

        private System.Drawing.Image mIconeCalor4X;
        private System.Drawing.Image mIconeCalorCinza4X;
        private System.Drawing.Image mIconeEsfera4X;
        private System.Drawing.Image mIconeEsferaOculta4X;
        private System.Drawing.Image mIconeMaximizar4X;
        private System.Drawing.Image mIconeRestaurar4X;
        private const string V4X_PREFERENCIA_ETIQUETA_PONTO = "graficoSonda.etiquetaPonto.u";
        private bool mEtiquetaPontoLigada4X;
        private AcaoCartao4X mAcaoEtiquetaPonto4X;
        private EtiquetaPonto4X mEtiquetaPonto4X;
        private VisualizadorPeca3D mVisualizadorDoMouse4X;
        private System.Drawing.Image mIconeEtiquetaPonto4X;
        private System.Drawing.Image mIconeEtiquetaPontoCinza4X;
        /// <summary>
        /// Band count for the zoomed-out overview of the chart.
        /// </summary>
        private const int V4X_FAIXAS_VISAO_GERAL = 300;
        /// <summary>
        /// Delay in milliseconds before a detail load starts. Repeated zoom or pan within 220 ms
        /// restarts the wait instead of queuing more loads.
        /// </summary>
        private const int V4X_ESPERA_DETALHE_MS = 220;
        /// <summary>
        /// Number of detail results kept in memory.
        /// </summary>
        private const int V4X_CACHE_DETALHE = 48;
        private DateTime? mPrimeiraLeitura4X;
        private System.Threading.CancellationTokenSource mCancelaCarga4X;
        private System.Threading.CancellationTokenSource mCancelaDetalhe4X;
        private Timer mTimerDetalhe4X;
        private int mGeracaoCarga4X;
        private int mGeracaoDetalhe4X;

        private bool mRegistrosLidos4X;
        private bool mCancelamentoLigado4X;
        private bool mAgregada4X;
        private TimeSpan mPassoVisaoGeral4X;
        private int mMsUltimaCarga4X;
        private int mMsUltimoDetalhe4X;
        /// <summary>
        /// Quoted for the same case-sensitivity reason as the table name in V4X_SELECT_LEITURA.
        /// </summary>
        private const string TABELA_PACOTE4X = @"""pacoteInfoDesgaste""";

        // Marca de fonte agregada. Um texto só é reconhecido como SQL
        // por sondas se carregar a marca no início.
        private const string MARCA_FONTE_POR_SONDA4X = "/*por-sonda*/";
        /// <summary>
        /// Static, so one value is shared by every open instance of this form.
        /// </summary>
        private static string mFontePorSonda4X;

        /// <summary>
        /// Internal rather than private, so other classes in the assembly can read this per-request
        /// point count.
        /// </summary>
        internal const int V4X_PONTOS_POR_PEDIDO = 300;
        /// <summary>
        /// Static and nullable: one answer is shared by all instances, and null means it has not
        /// been set yet.
        /// </summary>
        private static bool? mTemBarras4X;
        private const string SQL_PECA_PELO_RESUMO4X = @"
            SELECT p.pid_codigo_produto, p.pid_revisao_produto
              FROM leitura_sonda_resumo s
              JOIN registro_dispositivo rd ON rd.rd_id_registro_dispositivo = s.lsr_fk_id_registro_dispositivo
              JOIN leitura_sonda ls ON ls.id_leitura_sonda = s.lsr_id_leitura_ultima
              JOIN ""pacoteInfoDesgaste"" p ON p.pid_id = ls.ls_fk_pid_id
             WHERE rd.rd_id_sonda = ANY(@sondas) AND (@empresa > 0 AND s.lsr_id_empresa = @empresa)
             ORDER BY s.lsr_ultima_em DESC
             LIMIT 1";
        private int mDetalhesNoCaminho4X;
        private System.Drawing.Image mImagemCarregado4X;
        private const string V4X_PREFERENCIA_JUNTAS = "graficoSonda.juntas.u";

        private const string V4X_PREFERENCIA_POR_DISPOSITIVO = "graficoSonda.pordispositivo.u";
        private bool mSondasJuntas4X;
        private bool mPorDispositivo4X;

        /// <summary>
        /// Ten seconds expressed in days: 10 / 86400 ≈ 0.000116. This matches the OADate unit of
        /// the X axis.
        /// </summary>
        private const double V4X_MENOR_JANELA_DIAS = 10d / (24d * 3_600d);

        /// <summary>
        /// Fractional padding around the period, so 0.02 adds 2 % of its span.
        /// </summary>
        private const double V4X_FOLGA_PERIODO = 0.02;

        private const double V4X_ALEM_DAS_LEITURAS = 0.5;

        /// <summary>
        /// Factor applied on each mouse-wheel step; 0.8 means each step is 80 % of the previous
        /// scale.
        /// </summary>
        private const double V4X_FATOR_RODA = 0.8d;

        private const double V4X_PASSO_SHIFT = 0.1d;

        /// <summary>
        /// Lower and upper limits for the visible height: 1 % of the full range up to 10 times it.
        /// </summary>
        private const double V4X_MENOR_ALTURA_FRACAO = 0.01d;

        private const double V4X_MAIOR_ALTURA_VEZES = 10d;
        /// <summary>
        /// Pixels of drag needed to double the height or the time span. Time needs 220 px, so it
        /// changes more slowly than height at 160 px.
        /// </summary>
        private const double V4X_PX_POR_DOBRO_ALTURA = 160d;
        private const double V4X_PX_POR_DOBRO_TEMPO = 220d;
        private const string V4X_PREFERENCIA_AUTO = "graficoSonda.alturaAuto.u";
        private const string V4X_PREFERENCIA_COLUNA = "graficoSonda.colunaDireita.u";

        /// <summary>
        /// Minimum widths for the right column and the wear card.
        /// </summary>
        private const int V4X_COLUNA_DIREITA_MINIMA = 300;

        private const int V4X_DESGASTE_MINIMO = 480;

        private bool mControleGrafico4X;
        private ArrastoGrafico4X mArrasto4X;
        private System.Drawing.PointF mArrastoInicio4X;
        private AxisLimits mArrastoLimites4X;
        private PixelRect mArrastoArea4X;
        private System.Drawing.PointF mUltimoPontoApertar4X;
        private ScottPlot.Plottables.Crosshair mMira4X;
        private ITickGenerator mMarcasAlturaToda4X;
        private Control mDivisoriaColuna4X;
        private int mArrasteLargura4X;
        private int mLarguraColunaDesejada4X;
        /// <summary>
        /// Point count at which the plot type switches between scatter and signal.
        /// </summary>
        private const int LIMIAR_SCATTER_SIGNAL = 5000;

        private const double FATOR_DENSIDADE_PIXEL = 2d;
        /// <summary>
        /// Viewport width used when the real plot width is not yet known.
        /// </summary>
        private const int LARGURA_VIEWPORT_FALLBACK = 1000;
        /// <summary>
        /// Debounce delay in milliseconds after a zoom.
        /// </summary>
        private const int DEBOUNCE_ZOOM_MS = 120;

        private int _filtroIdEmpresa = 0;
        // A primeira página entra junto com o gráfico. As seguintes entram ao
        // aproximar a última página, na mesma consulta paginada do grid 4X.
        private const int _pageSize = 200;
        /// <summary>
        /// Margin in rows before the end of the loaded pages that triggers loading the next 200-row
        /// page.
        /// </summary>
        private const int _scrollPreloadMargin = 50;
        private const int _colunasCacheGrid = 50;
        private int _totalRowCountDesgaste = 0;
        private bool _modoFiltroData = false;
        private DateTime _ultimoFiltroDataInicio = DateTime.MinValue;
        private DateTime _ultimoFiltroDataFim = DateTime.MinValue;

        // --- cache pré-computado para pan/zoom -------------------------
        // A cache armazena xs e ys completos.
        private double[] _cacheXGeral;
        /// <summary>
        /// Parallel to _cacheXGeral: index i of both arrays is the same reading.
        /// </summary>
        private double[] _cacheYGeral;
        private Timer _timerRecomputoDownsample;
        private bool _replotarEmAndamento;

        private ScottPlot.Plottables.Scatter _marcadorSelecao;
        private ScottPlot.Plottables.Crosshair _crosshairSelecao;
        private string _ultimoDestaqueIdSonda;

        // Tolerâncias da reconciliação entre a seleção e o plot vivo.
        private const double TOLERANCIA_Y_ABSOLUTA = 0.001d;
        /// <summary>
        /// Relative tolerance of one part per million, used next to the absolute 0.001 when
        /// matching a selected Y to the live plot.
        /// </summary>
        private const double TOLERANCIA_Y_RELATIVA = 0.000001d;

        // -- Gestão do botão de apagar os dados da sonda observada -------------
        private void TsbApagarDadosSonda_Click(object sender, System.EventArgs e)
        {
            // Uses the answer cached by the background read. While that answer is still null, it
            // asks synchronously on the UI thread, so deletion always waits for a positive answer.
            // The synchronous answer is not stored in mPodeApagarDados.
            var pode = mPodeApagarDados ?? PodeApagarDadosSonda();
            if (!pode) return;

            // A failure while deleting is shown through ErroHelper.Mostrar with a context tag, so
            // the exception does not leave the click handler.
            try
            {
                ApagarDadosDaSondaObservado();
            }
            catch (System.Exception ex)
            {
                ErroHelper.Mostrar(ex, "graficoSonda.ApagarDadosSonda");
            }
        }

        private void CriarBotaoApagarDadosSonda()
        {
            // Makes repeated calls harmless: once the button exists, no second button or handler
            // is added.
            if (_tsbApagarDadosSonda != null) return;
            // Without an observed sensor, neither the button nor the permission read is created.
            if (!TemSondaObservado()) return;

            _tsbApagarDadosSonda = new ToolStripButton
            {
                Name = "tsbApagarDadosSonda",
                Alignment = ToolStripItemAlignment.Right,
                DisplayStyle = ToolStripItemDisplayStyle.ImageAndText,
                Image = Resources.deletar_permanente,
                ImageTransparentColor = System.Drawing.Color.Magenta,
                Text = T("graficoSonda_tsbApagarDadosSonda_Text"),
                ToolTipText = T("graficoSonda_tsbApagarDadosSonda_Text")
            };
            // The handler is attached before the item joins toolStrip1, so it is wired by the time
            // the button can be shown.
            _tsbApagarDadosSonda.Click += TsbApagarDadosSonda_Click;
            toolStrip1.Items.Add(_tsbApagarDadosSonda);
            _tsbApagarDadosSonda.Visible = false;   // só aparece se a permissão liberar

            // A permissão é lida em segundo plano, e o botão aparece
            // assim que a leitura terminar.
            LerPermissaoApagarEmSegundoPlano();
        }

        /// <summary>
        /// async void, so callers do not wait for it. PodeApagarDadosSonda catches every exception
        /// and returns false, so the awaited task does not fault from inside it. When started from
        /// the UI thread, the code after await resumes there through the WinForms synchronization
        /// context, so Visible is set on that thread.
        /// </summary>
        private async void LerPermissaoApagarEmSegundoPlano()
        {
            var pode = await Task.Run(() => PodeApagarDadosSonda());
            // The answer is cached even if the form has closed, and later clicks read it instead
            // of asking again.
            mPodeApagarDados = pode;
            // The form may have been closed during the read. The IsDisposed check avoids touching
            // a disposed button.
            if (!IsDisposed && _tsbApagarDadosSonda != null)
                _tsbApagarDadosSonda.Visible = pode;
        }

        /// <summary>
        /// Static and independent of the form's state, so it can run on a pool thread. It returns
        /// true only when a rule object came back and its visibilidadeTSBExcluirPerm flag is set.
        /// Any exception is logged through ErroHelper.Registrar and treated as no permission.
        /// </summary>
        private static bool PodeApagarDadosSonda()
        {
            try
            {
                var regra = new complexClass()
                    .getVisibilidadeBotoesCRUDSistema(ORDEM_CADASTRO_DISPOSITIVO_APAGAR, 1, 1, gv.GlobalVariables.g_IdAreaAcesso);
                return regra != null && regra.visibilidadeTSBExcluirPerm;
            }
            catch (System.Exception ex)
            {
                ErroHelper.Registrar(ex, "graficoSonda.PodeApagarDadosSonda");
                return false;
            }
        }
    }
}
