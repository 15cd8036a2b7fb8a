/*
 * Tracks a blade's thickness for the device registration form. There is a nominal value taken from
 * the probe piece through a per-probe dictionary, and an optional measured real value that wins
 * when present. Values arrive from the opening parameters, from a saved record, from a refreshed
 * per-probe table, or from text the user types, and every change raises EspessuraMudou.
 * EscreverEspessuraQueVale copies the winning value into txtEspessuraMaxima with a dot separator;
 * _carregandoEspessura keeps the code's own writes from recursing. When a new nominal replaces one
 * the real was only repeating, the real follows it and the old nominal is kept for display. The
 * remaining fields are the form's controls, timers and constants for layout, serial and database
 * work.
 */
using Newtonsoft.Json;

using Newtonsoft.Json.Linq;

using MySql.Data.MySqlClient;

using Npgsql;

using NpgsqlTypes;





using LANLENOR.GetSetManagement;


using LANLENOR.Class;




using System;

using System.Collections.Concurrent;

using System.Collections.Generic;




using System.Globalization;



using System.Linq.Expressions;


using System.Net.Http;

using System.Net.NetworkInformation;



using System.Security.Cryptography;

using System.Security.Cryptography.X509Certificates;

using System.Security.Principal;

using System.Text.Json;

using System.Threading;



using System.Windows.Forms;

















namespace LANLENOR

{
    public partial class frmCadastroNovoDispositivo : Form, LANLENOR.Class.IFormularioTraduzivel, ICanalConfiguracaoDispositivo

    {

        #region Espessura da lâmina

        // Duas casas, decimais com ponto.
        private const int CASAS_ESPESSURA = 2;

        // A nominal é da peça; a real é medida e, quando existe, é a que vale.
        private System.Nullable<decimal> _espessuraNominal;
        private System.Nullable<decimal> _espessuraReal;

        // A nominal que sobra de uma troca, guardada só para ser mostrada.
        private System.Nullable<decimal> _espessuraNominalAnterior;

        // Guarda as escritas que o código faz nas próprias caixas.
        private bool _carregandoEspessura;

        private string _idRegistroDosNomes;

        #endregion

        /// <summary>
        /// Pixel sizes for the 4X layout. Several come in pairs of default and minimum: the window
        /// is 1440×912 with a minimum of 1180×700, and the available list is 190 high with a
        /// minimum of 112.
        /// </summary>
        private const int V4X_ESPACO = 10;
        private const int V4X_LARGURA_JANELA = 1440;
        private const int V4X_ALTURA_JANELA = 912;
        private const int V4X_LARGURA_MINIMA = 1180;
        private const int V4X_ALTURA_MINIMA = 700;
        private const int V4X_LARGURA_LISTA = 357;
        private const int V4X_LARGURA_LISTA_ESTREITA = 300;
        private const int V4X_JANELA_ESTREITA = 1400;
        private const int V4X_ALTURA_TOPO = 157;
        private const int V4X_ALTURA_TOPO_TRES_LINHAS = 205;
        private const int V4X_ALTURA_DISPONIVEIS = 190;
        private const int V4X_ALTURA_EM_USO = 162;
        private const int V4X_ALTURA_MINIMA_DISPONIVEIS = 112;
        private const int V4X_ALTURA_MINIMA_EM_USO = 86;
        private const int V4X_ALTURA_COM_RODAPE = 128;
        private const int V4X_ALTURA_MINIMA_QUADRO = 236;
        /// <summary>
        /// Key prefix that extends the frmCadastroNovoDispositivo_ naming also used by the
        /// LanguageManager.T keys further down.
        /// </summary>
        private const string V4X_PREFIXO_TEXTO = "frmCadastroNovoDispositivo_V4X_";
        private bool mVisual4XTentado;
        private bool mVisual4XAplicado;
        private bool mModoApoio4X;
        private bool mVisual4XConcluido4X;
        private LANLENOR.Class.Estilo4X mEstilo4X;
        private LANLENOR.Class.Casca4X mCasca4X;
        private System.Windows.Forms.ToolTip mDica4X;
        private LANLENOR.Class.BarraComandos4X mBarra4X;
        private LANLENOR.Class.PainelEstilo4X mRaiz4X;
        private LANLENOR.Class.PainelEstilo4X mCartaoLista4X;
        private LANLENOR.Class.PainelEstilo4X mCartaoFicha4X;
        private LANLENOR.Class.PainelEstilo4X mCartaoQuadro4X;
        private LANLENOR.Class.PainelEstilo4X mCartaoRegistros4X;
        private LANLENOR.Class.PainelEstilo4X mCartaoDisponiveis4X;
        private LANLENOR.Class.PainelEstilo4X mCartaoEmUso4X;
        private LANLENOR.Class.PainelEstilo4X mCartaoConversa4X;
        private LANLENOR.Class.PainelEstilo4X mCartaoResposta4X;
        private LANLENOR.Class.PainelEstilo4X mTira4X;
        private LANLENOR.Class.PainelEstilo4X mDivisoria4X;
        private System.Windows.Forms.ToolStripButton tsbFolha4X;
        private System.Windows.Forms.ToolStripLabel mRotuloRegistro4X;
        private System.Windows.Forms.ToolStripLabel mRotuloGateway4X;
        private System.Windows.Forms.ToolStripLabel mRotuloCadastrados4X;
        private System.Windows.Forms.ToolStripLabel mRotuloConexao4X;
        private System.Windows.Forms.ToolStripItem mSeparadorCadastrados4X;
        private bool mConsultouBanco4X;
        private System.Windows.Forms.Timer mTempo4X;
        private System.Nullable<int> mMsBanco4X;
        private bool mAjustandoTotal4X;
        private bool mDispondo4X;
        private const int V4X_ALTURA_CAMPO = 26;
        private const int V4X_ALTURA_ROTULO = 17;
        private const int V4X_ENTRE_CAMPOS = 10;
        private const int V4X_TAMANHO_ID = 32;
        private const int V4X_LINHAS_FICHA = 3;
        private CabecalhoCartao4X mCabecalhoFicha4X;
        private LANLENOR.Class.PainelEstilo4X mHostFicha4X;
        private System.Windows.Forms.Padding mOrelhasFicha4X;
        private LANLENOR.Class.MolduraCampos4X mMolduraFicha4X;
        private System.Windows.Forms.TextBox txtEspessuraNominal4X;
        private System.Windows.Forms.TextBox txtEspessuraReal4X;
        private List<LugarFicha4X>[] mArranjoLargo4X;
        private List<LugarFicha4X>[] mArranjoEstreito4X;
        private List<LugarFicha4X>[] mArranjoAtual4X;
        private bool mAtualizandoFicha4X;
        private bool mDispondoFicha4X;
        private bool mRealInvalida4X;
        /// <summary>
        /// Waits in milliseconds: 5 seconds for the piece, 8 seconds for warm-up.
        /// </summary>
        private const int V4X_ESPERA_PECA_MS = 5000;
        private const int V4X_ESPERA_AQUECER_MS = 8000;
        private const int V4X_ALTURA_ABAS = 31;
        private LANLENOR.Class.PainelEstilo4X mAbasLista4X;
        private ListaSondas4X mLista4X;
        private LANLENOR.Class.PainelEstilo4X mPainelBusca4X;
        private LANLENOR.Class.PainelEstilo4X mHostBusca4X;
        private LANLENOR.Class.MolduraCampos4X mMolduraBusca4X;
        private QuadroEspessura4X mQuadro4X;
        private CabecalhoCartao4X mCabecalhoQuadro4X;
        private CabecalhoCartao4X mCabecalhoRegistros4X;
        private LANLENOR.Class.PainelEstilo4X mHostGradeRegistros4X;
        private LANLENOR.Class.PainelEstilo4X mRodapeRegistros4X;
        private bool mRegistrosAberto4X;
        private System.Windows.Forms.Timer mTempoPeca4X;
        private string mPedidoPeca4X;
        private bool mPecaLigada4X;
        private bool mAbriuPelo4XCad4X;
        private int mGeracaoRegistros4X;
        private System.Nullable<long> mRegistroPendente4X;
        private string mSondaDoRegistroNovo4X;
        private int mGeracaoAoGravar4X;
        private bool mJaAbriuRegistro4X;
        private bool mSondaPendente4X;
        private string mTipoPadrao4X;
        private string mIdTipoPadrao4X;
        /// <summary>
        /// Names of two extra grid columns, suffixed like the other 4X members.
        /// </summary>
        private const string V4X_COL_VISTO = "visto4X";
        private const string V4X_COL_SITUACAO = "situacao4X";
        /// <summary>
        /// Three descending signal thresholds, -50 above -65 above -80, named from best to middle.
        /// </summary>
        private const int V4X_SINAL_OTIMO = -50;
        private const int V4X_SINAL_BOM = -65;
        private const int V4X_SINAL_MEDIO = -80;
        private CabecalhoCartao4X mCabecalhoDisponiveis4X;
        private CabecalhoCartao4X mCabecalhoEmUso4X;
        private LANLENOR.Class.PainelEstilo4X mHostGradeDisponiveis4X;
        private LANLENOR.Class.PainelEstilo4X mRodapeDisponiveis4X;
        private LANLENOR.Class.PainelEstilo4X mRodapeEmUso4X;
        private System.Windows.Forms.DataGridView mGradeEmUso4X;
        private int mGeracaoUsos4X;
        private bool mReclassificarPendente4X;
        private bool mReclassificando4X;
        private bool mColunasDisponiveisProntas4X;
        /// <summary>
        /// Widths for the conversation panel when open (494), at its minimum (380) and when
        /// collapsed (42). The two MEIO values are the room kept for the middle, 700 preferred and
        /// 560 minimum.
        /// </summary>
        private const int V4X_CONVERSA_ABERTA = 494;
        private const int V4X_CONVERSA_MINIMA = 380;
        private const int V4X_CONVERSA_FECHADA = 42;
        private const int V4X_MEIO_FOLGA = 700;
        private const int V4X_MEIO_MINIMO = 560;
        private const int V4X_ALTURA_RESPOSTA = 192;
        private const int V4X_MAXIMO_RESPOSTA = 60000;
        private CabecalhoCartao4X mCabecalhoConversa4X;
        private CabecalhoCartao4X mCabecalhoResposta4X;
        private ConversaSerial4X mConversa4X;
        private LANLENOR.Class.PainelEstilo4X mPeConversa4X;
        private LANLENOR.Class.PainelEstilo4X mHostComando4X;
        private LANLENOR.Class.FaixaPilulas4X mAtalhos4X;
        private LANLENOR.Class.MolduraCampos4X mMolduraComando4X;
        private System.Windows.Forms.RichTextBox mResposta4X;
        private System.Nullable<int> mLarguraArrastada4X;
        private bool mArrastandoDivisoria4X;
        private bool mSobreDivisoria4X;
        private int mArrasteX4X;
        private int mArrasteLargura4X;
        private System.Windows.Forms.Form _configuracaoAberta;
        private string _chaveConfiguracaoAberta;
        private System.Nullable<short> mEntrada4X;
        private System.Windows.Forms.Button btnTipoDispositivo4X;
        private System.Windows.Forms.Button btnModeloDispositivo4X;
        private System.Windows.Forms.Button btnCalibrar4X;
        private System.Windows.Forms.TextBox txtCalibracao4X;
        private System.Windows.Forms.ContextMenuStrip mMenuEntradas4X;
        private LANLENOR.Class.MenuLista4X mListaEntradas4X;
        private System.Windows.Forms.Timer mTimerAoVivo4X;
        private const string SQL_ENCERRAR_CALIBRACAO = "\n               UPDATE calibracao SET ca_situacao = 'encerrada', ca_fim_em = now()\n                WHERE ca_fk_id_registro_dispositivo = @registro AND ca_situacao <> 'encerrada'";
        private const string SQL_GARANTIR_APARELHO = "\n               INSERT INTO dispositivo (id_dispositivo, di_fk_id_tipo_dispositivo, di_fk_id_modelo_dispositivo, di_fk_id_company, di_id_usuario)\n               VALUES (@chip, @tipo, @modelo, @empresa, @usuario)";
        /// <summary>
        /// Type value 0, named for a device with no probe.
        /// </summary>
        private const int V4X_TIPO_SEM_SONDA = 0;
        private string mAvisoDaListaEntradas4X;
        private const string ColunaDeviceIdConectaIdDevice = "device_id";
        private bool _hookConectaIdDeviceRegistrado;
        /// <summary>
        /// Yellow factor 2 sits below red factor 5, so the red warning takes the larger multiple.
        /// </summary>
        private const double DISPDISP_FATOR_AVISO_AMARELO = 2d;
        private const double DISPDISP_FATOR_AVISO_VERMELHO = 5d;
        private System.Nullable<int> _idPerfilAlerta;
        private string _tituloPerfilAlerta;
        private int mGeracaoPerfil4X;
        private System.Windows.Forms.TextBox txtPerfilAlerta4X;
        private System.Windows.Forms.TextBox txtIdPerfilAlerta4X;
        private System.Windows.Forms.Button btnPerfilAlerta4X;
        private System.Windows.Forms.Label lblTituloComando;
        private System.Windows.Forms.Label lblTituloOutrasMensagens;
        private System.Windows.Forms.Label lblTituloRespostas;
        private System.Windows.Forms.Label lblTituloRecebidos;
        private System.Windows.Forms.ToolTip _toolTipTitulosSerial;
        private int _sessoesConfiguracaoAbertas;
        private bool _menuConfiguracaoRegistrado;
        private System.Windows.Forms.ContextMenuStrip _cmsDispositivosDisponiveis;
        private System.Windows.Forms.ToolStripMenuItem _mnuConfigurarDispositivo;
        private System.Windows.Forms.ToolStripMenuItem _mnuVincularSonda;
        private System.Windows.Forms.ToolStripMenuItem _mnuConfigurarGateway;
        /// <summary>
        /// The receiver election runs a 6000 ms window, with a further 100 ms of timer margin. It
        /// keeps at most 200 pending lines and at most 32768 in a candidate port's buffer.
        /// </summary>
        private const int JANELA_ELEICAO_RECEPTOR_MS = 6000;
        private const int MARGEM_TIMER_ELEICAO_MS = 100;
        private const int LIMITE_LINHAS_PENDENTES_ELEICAO = 200;
        private const int LIMITE_BUFFER_PORTA_CANDIDATA = 32768;
        private const string CHAVE_PACOTE_RECEBIDO_RECEPTOR = "analise_recepcao";
        private System.Nullable<System.DateTime> _inicioJanelaEleicaoUtc;
        private System.IO.Ports.SerialPort _portaPlanoBJson;
        private System.IO.Ports.SerialPort _portaPlanoBTexto;
        private System.Threading.Timer _timerPlanoBEleicaoCOM;
        private bool _portaAtivaPorReservaCOM;
        private HashSet<string> _portasListadasAnteriorCOM;
        /// <summary>
        /// Opening a COM port is given at most 3000 ms.
        /// </summary>
        private const int TEMPO_LIMITE_ABRIR_PORTA_COM_MS = 3000;
        private bool _telaFechadaCOM;
        private bool _fechamentoAssinadoCOM;
        private Action<System.IO.Ports.SerialPort> _abrirPortaSerialCOM;
        private const string COLUNA_RECEPTOR_DISP_DISP = "receptor";
        /// <summary>
        /// The receiver identity request sends this command and allows up to 3 tries with a 5000 ms
        /// wait each.
        /// </summary>
        private const string COMANDO_IDENTIDADE_RECEPTOR_DISP_DISP = "DUMP_CONFIG";
        private const int TENTATIVAS_IDENTIDADE_RECEPTOR_DISP_DISP = 3;
        private const int ESPERA_IDENTIDADE_RECEPTOR_DISP_DISP_MS = 5000;
        private const double FATOR_LARGURA_RECEPTOR_DISP_DISP = 1.8;
        private System.IO.Ports.SerialPort _receptorPortaDispDisp;
        private int _receptorTentativasDispDisp;
        private bool _receptorEventoAssinadoDispDisp;
        private classCadastroNovoDispositivo mclassTblCadastroNovoDispositivo;
        private GetSetGlobal elementList;
        private List<GetSetGlobal> mGetSetGlobal;
        private System.Windows.Forms.Timer timerBusca;
        private int paginaAtual;
        /// <summary>
        /// Page size for the paged grid load, separate from the 200-row virtual page below.
        /// </summary>
        private const int registrosPorPagina = 32;
        private bool carregandoDados;
        private bool isLastPage;
        private const int _pageSizeVirtual = 200;
        private int _geracaoCargaVirtual;
        private bool _cargaVirtualEmAndamento;
        private bool _formEncerradoVirtual;
        private classCadastroNovoDispositivo mclassCadastroNovoDispositivoAsync;
        private string _idArquivoExterno;
        private string _idModeloExterno;
        private string _idSondaExterno;
        private string _nomeSondaExterno;
        private System.IO.Ports.SerialPort _portaCOMAtiva;
        /// <summary>
        /// Default serial speed when no other is set.
        /// </summary>
        private const int COM_BAUD_RATE_PADRAO = 9600;
        private bool _podeVerExcluidosRecuperar;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TextBox txt_frmCadastroNovoDispositivo_buscar;
        private System.Windows.Forms.Panel pnl_frmCadastroNovoDispositivo_edt;
        private System.Windows.Forms.TextBox txtNomeSonda;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox txtTipoDispositivo;
        private System.Windows.Forms.TextBox txtComentario;
        private System.Windows.Forms.TextBox txtIdTipoDispositivo;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.TextBox txtModeloDispositivo;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripProgressBar toolStripProgressBar;
        private System.Windows.Forms.ToolStripLabel toolStripLabel;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton tsbSair;
        private System.Windows.Forms.ToolStripButton tsbSalvarEnviar;
        private System.Windows.Forms.ToolStripButton tsbGuardar;
        private System.Windows.Forms.ToolStripButton tsbAdicinar;
        private System.Windows.Forms.ToolStripButton tsbAlterar;
        private System.Windows.Forms.ToolStripButton tsbClearUpload;
        private System.Windows.Forms.ToolStripButton tsbExcluirPerm;
        private System.Windows.Forms.ToolStripButton tsbRecuperarExcluido;
        private System.Windows.Forms.ToolStripButton tsbExcluir;
        private System.Windows.Forms.ToolStripButton tsbSendUpload;
        private System.Windows.Forms.ToolStripLabel tslTotalResultado;
        private System.Windows.Forms.ToolStripButton tsbAtualizaGrid;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.Button btnBuscaTipoDispositivo;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox textBox6;
        private System.Windows.Forms.TextBox textBox3;
        private System.Windows.Forms.TextBox textBox8;
        private System.Windows.Forms.TextBox textBox5;
        private System.Windows.Forms.TextBox textBox2;
        private System.Windows.Forms.TextBox textBox7;
        private System.Windows.Forms.TextBox textBox4;
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.Label label19;
        private System.Windows.Forms.Label label18;
        private System.Windows.Forms.TextBox textBox11;
        private System.Windows.Forms.TextBox textBox10;
        private System.Windows.Forms.Button btnConectaDispMQTT;
        private System.Windows.Forms.PictureBox pbxStatus;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.TextBox textBox9;
        private System.Windows.Forms.TextBox textBox12;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.Button button3;
        private System.Windows.Forms.TextBox txtIdArquivo;
        private System.Windows.Forms.TextBox txtIdDispositivo;
        private System.Windows.Forms.Button btnConectaIdDevice;
        private System.Windows.Forms.TextBox txtIdModeloDispositivo;
        private System.Windows.Forms.TextBox txtIdModelo;
        private System.Windows.Forms.Label label24;
        private System.Windows.Forms.Label label23;
        private System.Windows.Forms.TextBox txtTokenRaiz;
        private System.Windows.Forms.TextBox txtIdSonda;
        private System.Windows.Forms.Button btnOpenFrmProdOrdemCompra;
        private System.Windows.Forms.Button btnOpenFrmOrdemCompra;
        private System.Windows.Forms.TextBox txtCodigoProduto;
        private System.Windows.Forms.TextBox txtOrdemCompra;
        private System.Windows.Forms.TextBox txtDegasteMaximoMM;
        private System.Windows.Forms.TextBox txtEspessuraMaxima;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.TabControl tabControl2;
        private System.Windows.Forms.TabPage tabPage4;
        private System.Windows.Forms.DataGridView dgvDatos;
        private System.Windows.Forms.TabPage tabPage5;
        private System.Windows.Forms.TextBox txtDegasteMaximoPerc;
        private System.Windows.Forms.TextBox txtEspessuraMinima;
        private System.Windows.Forms.TextBox txtNumeroSerie;
        private System.Windows.Forms.TextBox txtVersionProducto;
        private System.Windows.Forms.TextBox txtIdProduto;
        private System.Windows.Forms.TextBox txtIdOrdemCompra;
        private System.Windows.Forms.TextBox txtIdRegistro;
        private System.Windows.Forms.ToolStripButton tsbResultados;
        private System.Windows.Forms.DataGridViewTextBoxColumn rd_id_registro_dispositivo;
        private System.Windows.Forms.DataGridViewTextBoxColumn rd_id_arquivo;
        private System.Windows.Forms.DataGridViewTextBoxColumn rd_id_modelo;
        private System.Windows.Forms.DataGridViewTextBoxColumn rd_id_sonda;
        private System.Windows.Forms.DataGridViewTextBoxColumn rd_nome_sonda;
        private System.Windows.Forms.DataGridViewTextBoxColumn rd_id_tipo_sensor;
        private System.Windows.Forms.DataGridViewTextBoxColumn rd_id_modelo_sensor;
        private System.Windows.Forms.DataGridViewTextBoxColumn rd_id_dispositivo;
        private System.Windows.Forms.DataGridViewTextBoxColumn rd_id_ordem_compra;
        private System.Windows.Forms.DataGridViewTextBoxColumn rd_id_codigo_produto;
        private System.Windows.Forms.DataGridViewTextBoxColumn rd_versao_produto;
        private System.Windows.Forms.DataGridViewTextBoxColumn rd_numero_serie;
        private System.Windows.Forms.DataGridViewTextBoxColumn rd_espessura_maxima_mm;
        private System.Windows.Forms.DataGridViewTextBoxColumn rd_espessura_minima_mm;
        private System.Windows.Forms.DataGridViewTextBoxColumn rd_desgaste_maximo_mm;
        private System.Windows.Forms.DataGridViewTextBoxColumn rd_desgaste_maximo_percentual;
        private System.Windows.Forms.DataGridViewTextBoxColumn rd_comentario;
        private System.Windows.Forms.DataGridViewTextBoxColumn rd_timestamp_utc;
        private System.Windows.Forms.DataGridViewTextBoxColumn rd_id_empresa;
        private System.Windows.Forms.DataGridViewTextBoxColumn rd_id_login;
        private System.Windows.Forms.DataGridViewTextBoxColumn rd_ativo;
        private System.Windows.Forms.DataGridViewTextBoxColumn rd_excluir;
        private System.Windows.Forms.TextBox txtRecebeInfoCOM;
        private System.Windows.Forms.DataGridView dgvDispositivosDisponiveis;
        private System.Windows.Forms.TabPage tabPage3;
        private System.Windows.Forms.Button btnEnviaComandoSerial;
        private System.Windows.Forms.TextBox txtComandoSerial;
        private System.Windows.Forms.TextBox txtRecebeInfoCOMSecundario;
        private System.Windows.Forms.Button btnDeviceCodificacao;
        private System.Windows.Forms.TextBox txtRespostaComando;
        private System.Windows.Forms.TextBox txtComando;
        private System.Windows.Forms.Button bntClearAllTxtSerial;
        private System.Windows.Forms.Button btnFormataJSON;
        private bool _diagDispDispHooksRegistrados;
        private System.Windows.Forms.Timer _diagDispDispTimerSnapshot;
        /// <summary>
        /// Text prefix for diagnostic lines; snapshots are taken every 500 ms and the JSON buffer
        /// is capped at 32768.
        /// </summary>
        private const string DIAG_DISPDISP_PREFIXO = "[DIAG-DISPDISP]";
        private const int DIAG_DISPDISP_SNAPSHOT_MS = 500;
        private const int BUFFER_JSON_DISP_DISP_TAMANHO_MAXIMO = 32768;
        private bool _hooksDispDispRegistrados;
        private bool _colunasDispDispConfiguradas;
        private System.Windows.Forms.Timer _timerExpiracaoDispDisp;
        /// <summary>
        /// The expiry timer ticks every 500 ms, and 500 ms is also the smallest measured gateway
        /// interval accepted. The COM monitor ticks every 2000 ms, so 10000 ms of inactivity spans
        /// five monitor ticks.
        /// </summary>
        private const int TIMER_EXPIRACAO_DISP_DISP_INTERVALO_MS = 500;
        private const long INTERVALO_MEDIDO_MINIMO_DISP_DISP_MS = 500L;
        private const string CHAVE_INTERVALO_MEDIDO_GATEWAY_DISP_DISP = "intervalo_medido_ms";
        private System.Windows.Forms.Timer _timerMonitorCOM;
        private const int TIMER_MONITOR_COM_INTERVALO_MS = 2000;
        private const int LIMITE_INATIVIDADE_COM_MS = 10000;
        private bool _redetectandoCOM;
        private bool _hookEnvioComandoSerialRegistrado;
        private string _textoEmEdicaoAntesNavegacao;
        private string _textoCapturadoParaHistorico;
        private bool _hookHistoricoComandosRegistrado;
        /// <summary>
        /// Pieces of the command history path: the LANLENOR folder holds HistoricoComandos, and
        /// files are named historico_comandos_ plus a suffix with the .jsonl extension (one JSON
        /// object per line). Each line is tagged comando_enviado.
        /// </summary>
        private const string PASTA_RAIZ_HISTORICO_COMANDOS = "LANLENOR";
        private const string PASTA_HISTORICO_COMANDOS = "HistoricoComandos";
        private const string PREFIXO_ARQUIVO_HISTORICO_COMANDOS = "historico_comandos_";
        private const string EXTENSAO_ARQUIVO_HISTORICO_COMANDOS = ".jsonl";
        private const string TIPO_REGISTRO_COMANDO_ENVIADO = "comando_enviado";
        /// <summary>
        /// Icon size in pixels for the buttons of this form.
        /// </summary>
        private const int IconeTamanhoPadraoCadastroDisp = 16;
        private bool _iconesFontAwesomeAplicados;
        private System.Windows.Forms.ToolTip _toolTipBotoesCadastroDisp;
        private bool _loadingOrdemCompraConfigurado;
        private bool _hookMelhoriasConectaIdDeviceRegistrado;
        private System.Windows.Forms.ToolTip _toolTipConectaIdDevice;
        private bool _textBoxesSerialConfigurados;

        #region Espessura da lâmina — leitura e escrita

        /// <summary>
        /// Raised by AvisarEspessura after DefinirEspessuras and after a real value that actually
        /// changes in DefinirEspessuraReal. It has no arguments, so handlers read the properties
        /// below.
        /// </summary>
        private event EventHandler EspessuraMudou;

        /// <summary>
        /// Nominal thickness of the piece, after rounding; null when none is known.
        /// </summary>
        internal System.Nullable<decimal> EspessuraNominal
        {
            get { return _espessuraNominal; }
        }

        /// <summary>
        /// Measured thickness; null means nothing was measured, and EspessuraQueVale then falls
        /// back to the nominal.
        /// </summary>
        internal System.Nullable<decimal> EspessuraReal
        {
            get { return _espessuraReal; }
        }

        // A real, quando medida; senão a nominal.
        internal System.Nullable<decimal> EspessuraQueVale
        {
            get { return _espessuraReal ?? _espessuraNominal; }
        }

        /// <summary>
        /// Nominal that was replaced while the real was only repeating it. It is shown to the user
        /// and takes no part in calculations.
        /// </summary>
        internal System.Nullable<decimal> EspessuraNominalAnterior
        {
            get { return _espessuraNominalAnterior; }
        }

        /// <summary>
        /// Used when the form opens with external data. The same value becomes both nominal and
        /// real, so the real starts out following the nominal and a later nominal change will carry
        /// it along.
        /// </summary>
        private void CarregarEspessuraDaAbertura()
        {
            // DistanciaSondaPlano is tried first; the per-probe table is only consulted when it
            // yields nothing and an external probe id was given.
            decimal? espessura = LerDecimal(DistanciaSondaPlano);
            if (!espessura.HasValue && !string.IsNullOrEmpty(_idSondaExterno))
            {
                espessura = NominalDaSonda(_idSondaExterno);
            }
            // No previous nominal exists at opening. When both sources are empty, everything is
            // null and the call below clears the maximum, minimum and percent boxes.
            DefinirEspessuras(espessura, espessura, null);
            EscreverEspessuraQueVale();
        }

        /// <summary>
        /// Combines a saved record with the current per-probe nominal table. The piece's nominal
        /// takes priority over the saved one; the saved real is kept unless it merely repeated an
        /// outdated nominal.
        /// </summary>
        private void CarregarEspessuraDoRegistro(GetSetGlobal item)
        {
            decimal? nominalGravada = item.rd_espessura_nominal_mm;
            decimal? realGravada = item.rd_espessura_maxima_mm;
            // rd_espessura_maxima_mm holds the real thickness; rd_espessura_nominal_mm holds the
            // nominal in force when the record was saved.
            decimal? nominalDaPeca = NominalDaSonda(item.rd_id_sonda);

            // With no table entry for the record's probe, the saved values are used as they are
            // and the text box is left untouched.
            if (!nominalDaPeca.HasValue)
            {
                DefinirEspessuras(nominalGravada, realGravada, null);
                return;
            }

            // A real gravada só repetia a nominal antiga: passa a seguir a da peça.
            if (nominalGravada.HasValue && realGravada.HasValue
                && realGravada.Value == nominalGravada.Value
                && nominalDaPeca.Value != nominalGravada.Value)
            {
                // Example: saved nominal 10, saved real 10, piece nominal 12. The result is
                // nominal 12, real 12 and previous 10, and 12 is written into the box.
                DefinirEspessuras(nominalDaPeca, nominalDaPeca, nominalGravada);
                EscreverEspessuraQueVale();
                return;
            }

            // A real that differs from the saved nominal counts as measured and is kept; for
            // example, saved 10/9.8 with piece 12 gives nominal 12 and real 9.8. A null saved real
            // leaves the piece nominal as the value in force. The box is not rewritten here.
            DefinirEspessuras(nominalDaPeca, realGravada, null);
        }

        /// <summary>
        /// Single entry point that sets all three values together and always raises the event, even
        /// when nothing changed. The previous nominal is stored without rounding.
        /// </summary>
        private void DefinirEspessuras(decimal? nominal, decimal? real, decimal? anterior)
        {
            _espessuraNominal = Arredondar(nominal);
            _espessuraReal = Arredondar(real);
            _espessuraNominalAnterior = anterior;
            AvisarEspessura();
        }

        /// <summary>
        /// Replaces the whole per-probe table, then re-applies the nominal for the probe currently
        /// in txtIdSonda.
        /// </summary>
        private void DefinirNominaisDaPeca(IDictionary<string, decimal> porSonda)
        {
            // The table is cleared before refilling, so probes missing from the new input lose
            // their nominal. With duplicate keys, the last one wins.
            _nominalPorSonda.Clear();
            foreach (KeyValuePair<string, decimal> par in porSonda)
            {
                // Rounded on entry, so lookups and the equality tests below compare rounded
                // values.
                _nominalPorSonda[par.Key] = Arredondar(par.Value).Value;
            }

            decimal? nominal = NominalDaSonda(txtIdSonda.Text.Trim());
            // No entry for the current probe, or the same nominal as now: values and box stay as
            // they are, and no event is raised.
            if (!nominal.HasValue || nominal == _espessuraNominal)
            {
                return;
            }

            // A real acompanha a nova nominal quando não havia medida própria.
            bool realSeguiaNominal;
            // The real follows the nominal when there is no real at all. It also follows when a
            // real exists with no nominal and no loaded record, such as a new entry filled from
            // the opening value. When a real sits beside a nominal, it follows only if the two are
            // equal.
            if (_espessuraReal.HasValue && (_espessuraNominal.HasValue || txtIdRegistro.Text.Trim().Length != 0))
            {
                realSeguiaNominal = _espessuraNominal.HasValue && _espessuraReal == _espessuraNominal;
            }
            else
            {
                // A real present with no nominal and a loaded record lands in the first branch and
                // comes out false, so that measurement is kept.
                realSeguiaNominal = true;
            }

            // The outgoing nominal is kept only when the real was following it, and it may itself
            // be null.
            decimal? anterior = realSeguiaNominal ? _espessuraNominal : null;
            // Example: nominal 10 and real 10, new nominal 12, gives 12/12 with previous 10.
            // Nominal 10 and real 9.8 gives 12/9.8 with no previous. A null real stays null.
            DefinirEspessuras(nominal, realSeguiaNominal && _espessuraReal.HasValue ? nominal : _espessuraReal, anterior);
            // The box is rewritten only when the real followed; a kept measurement already shows
            // in the box.
            if (realSeguiaNominal)
            {
                EscreverEspessuraQueVale();
            }
        }

        /// <summary>
        /// A null or empty id returns null without touching the table.
        /// </summary>
        private decimal? NominalDaSonda(string idSonda)
        {
            decimal nominal;
            if (string.IsNullOrEmpty(idSonda) || !_nominalPorSonda.TryGetValue(idSonda, out nominal))
            {
                return null;
            }
            return nominal;
        }

        /// <summary>
        /// Applies the real thickness the user typed. It returns false with a translated message
        /// when the text is rejected. Blank text clears the measurement, and the value in force
        /// then falls back to the nominal.
        /// </summary>
        internal bool DefinirEspessuraReal(string texto, out string erro)
        {
            erro = null;
            decimal? real = null;
            if (!string.IsNullOrWhiteSpace(texto))
            {
                // When the text yields no value after parsing and rounding, ErroDaEspessura
                // reports it as invalid.
                real = Arredondar(LerDecimal(texto));
                erro = ErroDaEspessura(real);
                if (erro != null)
                {
                    return false;
                }
            }

            // An unchanged value, including blank while already null, returns true with no box
            // write and no event.
            if (real == _espessuraReal)
            {
                return true;
            }

            _espessuraReal = real;
            // A real set by hand is a measurement, so any previous nominal shown is dropped.
            _espessuraNominalAnterior = null;
            // Written before the event so that handlers already see the box updated.
            EscreverEspessuraQueVale();
            AvisarEspessura();
            return true;
        }

        /// <summary>
        /// Returns null when the value is acceptable, otherwise the message to show.
        /// </summary>
        private string ErroDaEspessura(decimal? real)
        {
            if (!real.HasValue)
            {
                return LANLENOR.Class.LanguageManager.T("frmCadastroNovoDispositivo_Espessura_invalida");
            }
            // Accepted range is above 0 and up to 99,999,999.
            if (real.Value <= 0m || real.Value > 99999999m)
            {
                return LANLENOR.Class.LanguageManager.T("frmCadastroNovoDispositivo_Espessura_maiorQueZero");
            }
            decimal desgasteMaximo = ObterValorDecimal(txtDegasteMaximoMM.Text);
            // The real may not be thinner than the maximum wear in mm. For example, real 1.5 with
            // maximum wear 2 is rejected, and both values are formatted into the message.
            if (real.Value < desgasteMaximo)
            {
                return string.Format(CultureInfo.CurrentCulture,
                    LANLENOR.Class.LanguageManager.T("frmCadastroNovoDispositivo_Espessura_menorQueDesgaste"),
                    FormatarMm(real), FormatarMm(desgasteMaximo));
            }
            return null;
        }

        // Diferença relativa entre a real e a nominal.
        internal decimal? DiferencaDaNominal()
        {
            // Null when either value is missing, or when the nominal is zero or negative, which
            // also avoids dividing by zero.
            if (!_espessuraReal.HasValue || !_espessuraNominal.HasValue || _espessuraNominal.Value <= 0m)
            {
                return null;
            }
            // Example: real 9, nominal 10 gives |9 − 10| / 10 = 0.1.
            return Math.Abs(_espessuraReal.Value - _espessuraNominal.Value) / _espessuraNominal.Value;
        }

        internal bool DiferencaGrande()
        {
            decimal? diferenca = DiferencaDaNominal();
            // The limit is strict: 0.10 is not large, while real 8.9 against nominal 10 gives 0.11
            // and is.
            return diferenca.HasValue && diferenca.Value > 0.10m;
        }

        /// <summary>
        /// Copies EspessuraQueVale into txtEspessuraMaxima. When no value exists, it clears the
        /// maximum, minimum and percent boxes instead.
        /// </summary>
        private void EscreverEspessuraQueVale()
        {
            // A write below can lead back here through code reacting to the box, and the nested
            // call then returns at once.
            if (_carregandoEspessura)
            {
                return;
            }
            _carregandoEspessura = true;
            try
            {
                decimal? espessura = EspessuraQueVale;
                if (espessura.HasValue)
                {
                    // "0.##" with invariant culture always uses a dot and drops trailing zeros, so
                    // 12.50 becomes "12.5" and 12.00 becomes "12".
                    string texto = espessura.Value.ToString("0.##", CultureInfo.InvariantCulture);
                    // The box is left alone when it already holds the same number written
                    // differently, such as "12.50" for 12.5. It is only written when the number
                    // differs or the box is blank.
                    if (ObterValorDecimal(txtEspessuraMaxima.Text) != espessura.Value || txtEspessuraMaxima.Text.Trim().Length == 0)
                    {
                        txtEspessuraMaxima.Text = texto;
                    }
                    // Returning inside the try still runs the outer finally, which clears
                    // _carregandoEspessura.
                    return;
                }

                // The previous _atualizandoDesgaste is saved and restored, so a caller that
                // already had it set keeps it set.
                bool atualizandoAntes = _atualizandoDesgaste;
                _atualizandoDesgaste = true;
                try
                {
                    txtEspessuraMaxima.Text = string.Empty;
                    txtEspessuraMinima.Text = string.Empty;
                    txtDegasteMaximoPerc.Text = string.Empty;
                }
                finally
                {
                    _atualizandoDesgaste = atualizandoAntes;
                }
            }
            finally
            {
                // Cleared on every path, so a failed write cannot leave later calls blocked.
                _carregandoEspessura = false;
            }
        }

        private void AvisarEspessura()
        {
            // With no subscribers, nothing happens.
            EspessuraMudou?.Invoke(this, EventArgs.Empty);
        }

        #endregion


    }
}
