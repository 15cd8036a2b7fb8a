using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using gv;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LANLENOR.Class;

namespace LANLENOR
{
    /// <summary>
    /// Calibração da tela de configuração do leitor: grupos por entrada, o vínculo de cada entrada com uma sonda e os
    /// comandos de ação e de confirmação.
    /// </summary>
    public partial class frmConfiguracaoReader : Form, IFormularioTraduzivel
    {
        private AcoesSetup4X mSetup4X;
        private bool mAbrirNaCalibracao4X;
        private short? mEntradaDaCalibracao4X;

        private const string CATALOGO_MODELOS_SONDA = "modelos_sonda";

        private const int RESULTADO_APROVADA = 1;
        private const int RESULTADO_INSTALADA = 2;
        private const int RESULTADO_PRIMEIRA_RECUSA = 10;

        // Vínculos das entradas do dispositivo, lidos uma única vez.
        private Dictionary<short, VinculoEntrada4X> mVinculos4X;

        private Bitmap mIconeLupaCal4X;
        private PainelDesenhado4X mFaixaEntradas4X;
        private PainelDesenhado4X mEspacoEntradas4X;

        private readonly ICanalConfiguracaoDispositivo _canal;
        private readonly long _deviceId;
        private readonly string _apelidoInicial;
        private ConversaGateway _conversa;
        private GridParametros _gridParametros;
        private GridRecebendoAgora _gridRecebendo;
        private CatalogoDispositivo _catalogo;
        private bool _ocupado;
        private bool _fechando;
        private bool _sessaoAberta;

        private System.ComponentModel.IContainer components;
        private TabControl tabControl1;
        private TabPage tabPage1;
        private Label lblDeviceId;
        private TextBox txtDeviceId;
        private Label lblApelido;
        private TextBox txtApelido;
        private Label lblPorta;
        private TextBox txtPorta;
        private Label lblFirmware;
        private TextBox txtFirmware;
        private Label lblPerfil;
        private TextBox txtPerfil;
        private Label lblOrigem;
        private TextBox txtOrigem;
        private Label lblRssi;
        private TextBox txtRssi;
        private Label lblSnr;
        private TextBox txtSnr;
        private Label lblVistoHa;
        private TextBox txtVistoHa;
        private Label lblPacotes;
        private TextBox txtPacotes;
        private Label lblAviso;
        private Panel panel1;
        private TextBox txt_frmConfiguracaoReader_buscar;
        private ComboBox cboCategoria;
        private TabControl tabControl2;
        private TabPage tabParametros;
        private DataGridView dgvParametros;
        private TabPage tabRecebendo;
        private DataGridView dgvRecebendo;
        private ToolStrip toolStrip1;
        private ToolStripProgressBar toolStripProgressBar;
        private ToolStripLabel toolStripLabel;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripButton tsbSair;
        private ToolStripButton tsbSalvarEnviar;
        private ToolStripButton tsbGuardar;
        private ToolStripButton tsbAdicinar;
        private ToolStripButton tsbAlterar;
        private ToolStripButton tsbExcluir;
        private ToolStripButton tsbExcluirPerm;
        private ToolStripButton tsbRecuperarExcluido;
        private ToolStripButton tsbAtualizar;
        private ToolStripButton tsbClear;
        private ToolStripButton tsbSendUpload;
        private ToolStripLabel tslTotalResultado;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripLabel tslModoLeitura;
        private ToolStripComboBox tscModoLeitura;
        private System.Windows.Forms.Timer timerTela;
        private ToolStripLabel tslTempoLeitura;
        private ToolStripButton tsbExportarRecebendo;
        private ToolStripButton tsbExportarParametros;
        private ToolStripButton tsbImportarDeGateway;
        private ToolStripButton tsbImportarDeReader;
        private ToolStripButton tsbReiniciar;
        private Panel pnlFiltroRecebendo;
        private TextBox txt_frmConfiguracaoReader_buscarRecebendo;
        private ComboBox cboCategoriaRecebendo;

        private const int NackSemLeitura = 1;
        private int _pacotesRecebidos;
        private DateTime? _ultimoPacoteUtc;
        private bool _avisouGatewaySemGrupos;
        private bool _ajustandoModo;
        private bool? _readerTemRapido;
        private const string TipoArquivoParametros = "parametros";
        private const string TipoArquivoRecebendo = "recebendo";
        private string _avisoFalhaExportacao;
        private const int EsperaVoltaReinicioMs = 20000;
        private const int _posicaoMatrizParteSistemaDispositivo = 26;
        private bool _permissaoAgregar;

        private const int V4X_ESPACO = 10;
        private const int V4X_LARGURA_JANELA = 1440;
        private const int V4X_ALTURA_JANELA = 912;
        private const int V4X_LARGURA_MINIMA = 1180;
        private const int V4X_ALTURA_MINIMA = 620;
        private const int V4X_FOLGA_TELA = 40;
        private const int V4X_ALTURA_CAMPO = 26;
        private const int V4X_EM_SETCUEBANNER = 5377;
        private bool mVisual4XTentado;
        private bool mVisual4XAplicado;
        private bool mLoadConcluido4X;
        private Rectangle mLimitesJanelaOriginais4X;
        private FormBorderStyle mBordaJanelaOriginal4X;
        private Size mTamanhoMinimoOriginal4X;
        private bool mJanelaAjustada4X;
        private ToolStripSeparator mSeparadorAntesDeEnviar4X;
        private PainelDesenhado4X mRaiz4X;
        private PainelDesenhado4X mCorpo4X;
        private PainelDesenhado4X mCartaoParametros4X;
        private PainelDesenhado4X mCabecalhoParametros4X;
        private PainelDesenhado4X mEspacoLateral4X;
        private PainelDesenhado4X mLateral4X;
        private PainelDesenhado4X mPainelRecebendo4X;
        private Font mFonteTitulo4X;
        private Font mFonteAba4X;
        private Font mFonteTexto4X;
        private Font mFontePequena4X;
        private Font mFonteNegrito4X;
        private Font mFonteCodigo4X;
        private Font mFonteCodigoNegrito4X;

        private const int V4X_RDW_INVALIDATE = 1;
        private const int V4X_RDW_ERASE = 4;
        private const int V4X_RDW_ALLCHILDREN = 128;
        private const int V4X_RDW_FRAME = 1024;
        private const TextFormatFlags V4X_LINHA = TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding;

        private const int V4X_ALTURA_CABECALHO = 60;
        private const int V4X_LINHAS_AVISO = 3;            // altura da faixa de avisos, em linhas

        private PainelDesenhado4X mCartaoCabecalho4X;
        private PainelDesenhado4X mFaixaAviso4X;
        private Image mIconeDispositivo4X;
        private Image mIconeAlerta4X;
        private ToolTip mDica4X;
        private ContextMenuStrip mMenuCopiar4X;
        private bool mOrigemSimulada4X;

        private const int V4X_ALTURA_BARRA = 42;
        private const int V4X_PBM_SETBARCOLOR = 1033;
        private const int V4X_PBM_SETBKCOLOR = 8193;
        private const int V4X_ESPERA_CARREGADO_MS = 2500;
        private const string V4X_CEM_POR_CENTO = "100%";

        private ToolStripLabel mRotuloCarregado4X;
        private ToolStripLabel mRotuloConexao4X;
        private System.Windows.Forms.Timer mTempoCarregado4X;
        private Image mIconeOk4X;
        private bool mAjustandoTotal4X;

        private CanalMedido4X mCanalMedido4X;

        private const int V4X_ALTURA_BUSCA = 42;
        private const int V4X_LARGURA_BUSCA = 280;
        private const int V4X_LARGURA_BUSCA_COMPRIMIDA = 235;
        private const int V4X_ALTURA_LINHA = 28;
        private const int V4X_ALTURA_TITULOS = 30;
        private const int V4X_ALTURA_RODAPE = 28;
        private const int V4X_CATEGORIAS_A_VISTA = 5;
        private const int V4X_DESCRICAO_MINIMA = 220;
        private const string V4X_ATALHO_BUSCA = "Ctrl+F";
        private const string V4X_PILULA_CATEGORIA = "cat:";
        private const string V4X_PILULA_MAIS = "mais";

        private FiltroParametros4X mFiltroParametros4X = new FiltroParametros4X();
        private FaixaPilulas4X mPilulasParametros4X;
        private MolduraCampos4X mMolduraBusca4X;
        private PainelDesenhado4X mLinhaDescricao4X;
        private PainelDesenhado4X mRodapeParametros4X;
        private ContextMenuStrip mMenuCategorias4X;
        private MenuLista4X mListaCategorias4X;
        private Image mIconeBusca4X;
        private int mTotalAlterados4X;
        private int mLarguraParametro4X;
        private bool mDescricaoEscondida4X;
        private bool mContagemAgendada4X;
        private bool mDispondoBusca4X;

        private const int V4X_LETRAS_MINIMAS_CATEGORIA = 8;
        private const int V4X_LARGURA_LATERAL_FECHADA = 42;
        private const int V4X_LARGURA_LATERAL_ABERTA = 520;
        private const int V4X_LARGURA_LATERAL_MINIMA = 420;
        private const int V4X_LARGURA_PARAMETROS_FOLGA = 660;
        private const int V4X_LARGURA_PARAMETROS_MINIMA = 480;
        private const int V4X_ALTURA_LINHA_RECEBENDO = 25;
        private const int V4X_VALORES_TENDENCIA = 50;
        private const string V4X_COL_TENDENCIA = "colTendencia4X";
        private const string V4X_VALOR_AUSENTE = "–";
        private const string V4X_MODO_LIGA_DESLIGA = "liga_desliga";
        private const string V4X_MODO_AUTOMATICO = "automatico";
        private const string V4X_CAMPO_SIMULADO = "simulado";

        private bool mLateralAberta4X;
        private bool mAlternandoLateral4X;
        private int? mLarguraArrastada4X;
        private bool mArrastandoDivisoria4X;
        private bool mSobreDivisoria4X;
        private int mArrasteX4X;
        private int mArrasteLargura4X;

        private FiltroRecebendo4X mFiltroRecebendo4X;
        private PainelDesenhado4X mTira4X;
        private PainelDesenhado4X mCabecalhoRecebendo4X;
        private PainelDesenhado4X mAvisoSimulada4X;
        private PainelDesenhado4X mFaixaFiltros4X;
        private FaixaPilulas4X mPilulasRecebendo4X;
        private MolduraCampos4X mMolduraBuscaRecebendo4X;
        private Image mIconeLupaRecebendo4X;
        private Rectangle mAreaLupa4X = Rectangle.Empty;
        private Rectangle mAreaSetaRecebendo4X = Rectangle.Empty;

        private const int V4X_VINCULO_ENTRE_COLUNAS = 24;
        private const int V4X_VINCULO_ROTULO_VALOR = 6;
        private VinculoDispositivo mVinculo4X;
        private int mGeracaoVinculo4X;
        private Font mFontePequenaNegrito4X;
        private AvisosTemporarios4X mAvisos4X;
        private BotaoFecharAviso4X mFecharAviso4X;
        private BotaoFecharAviso4X mFecharSimulada4X;
        private bool mSimuladaFechada4X;

        [DllImport("user32.dll", EntryPoint = "SendMessageW", CharSet = CharSet.Unicode)]
        private static extern IntPtr EnviarMensagemTexto4X(IntPtr janela, int mensagem, IntPtr parametro, string texto);
        [DllImport("user32.dll", EntryPoint = "RedrawWindow")]
        private static extern bool RedesenharJanelaNativa4X(IntPtr janela, IntPtr area, IntPtr regiao, int opcoes);
        [DllImport("user32.dll", EntryPoint = "SendMessageW")]
        private static extern IntPtr EnviarMensagemNumero4X(IntPtr janela, int mensagem, IntPtr parametro, IntPtr valor);
        [DllImport("uxtheme.dll", EntryPoint = "SetWindowTheme", CharSet = CharSet.Unicode)]
        private static extern int DefinirTemaJanela4X(IntPtr janela, string aplicacao, string lista);

        #region Ações da tela de calibração

        /// <summary>
        /// Cria as ações de setup sobre o contexto da tela e põe os dois botões na barra, logo depois do separador informado.
        /// </summary>
        private void AcrescentarBotoesSetup4X(ToolStripSeparator separador)
        {
            mSetup4X = new AcoesSetup4X(new ContextoSetup4X
            {
                Dono = this,
                Grid = _gridParametros,
                Dgv = dgvParametros,
                Aviso = lblAviso,
                Pronto = () => !_ocupado && _catalogo != null,
                TelaAtiva = () => TelaAtiva,
                PodeDescartar = () =>
                    _gridParametros.ObterAlteracoes().Count == 0 || ConfirmarDescarte(),
                Ler = LerConformeModoAsync,
                Tipo = () => 0,
                DeviceId = () => _deviceId,
                Apelido = () => txtApelido.Text,
                Firmware = () => txtFirmware.Text,
                Perfil = () => txtPerfil.Text,
                Contexto = nameof(frmConfiguracaoReader)
            });
            ConfigurarBotaoBarra4X(mSetup4X.BotaoGuardar, "setup-guardar", null);
            ConfigurarBotaoBarra4X(mSetup4X.BotaoUsar, "setup-usar", null);

            // The separator must already be in toolStrip1. If it is not, IndexOf returns -1 and
            // the buttons go to the start of the bar.
            int pos = toolStrip1.Items.IndexOf(separador);
            // The Use button goes first, then Save, and the new separator follows Save.
            toolStrip1.Items.Insert(pos + 1, mSetup4X.BotaoUsar);
            toolStrip1.Items.Insert(pos + 2, mSetup4X.BotaoGuardar);
            ToolStripSeparator aposBotoes = InserirSeparadorDepois4X(mSetup4X.BotaoGuardar);
            // The separator is shown only when at least one setup button is visible, so no empty
            // gap appears on the bar.
            aposBotoes.Visible = mSetup4X.AlgumVisivel;

            // The same readiness rule as the Pronto lambda is applied now, so the buttons start
            // out in the right state.
            AtualizarBotoesSetup4X(!_ocupado && _catalogo != null);
            mSetup4X.AtualizarTextos();
        }

        /// <summary>Habilita os botões de setup só com o leitor livre e o catálogo carregado.</summary>
        private void AtualizarBotoesSetup4X(bool pronto)
        {
            // Calls made before AcrescentarBotoesSetup4X has created the actions do nothing.
            if (mSetup4X != null)
            {
                mSetup4X.Habilitar(pronto);
            }
        }

        /// <summary>Pede a calibração ao abrir, ou na próxima passagem por ela, com o número da entrada, se vier um.</summary>
        public void AbrirNaCalibracao(short? entrada)
        {
            mAbrirNaCalibracao4X = true;
            mEntradaDaCalibracao4X = entrada;
        }

        /// <summary>
        /// As coisas próprias da tela de calibração: a sub-ordem por entrada, os técnicos pendentes, os ganchos de montagem e de
        /// estado das grades, a faixa de entradas e a lupa do modelo.
        /// </summary>
        private void PrepararCalibracao4X()
        {
            // Calibration rows are sub-ordered by input inside their category. Every other row
            // gets 0, so it keeps its original order.
            _gridParametros.SubOrdem = p => p.EhCalibracao ? p.Entrada : 0;
            _gridParametros.AlteracoesExtras = TecnicosPendentes4X;
            _gridParametros.Montado += (s, e) => ExecutarCalibracao4X(AoMontarCalibracao4X, nameof(AoMontarCalibracao4X));
            _gridParametros.EstadoMudou += (chave, estado) =>
                ExecutarCalibracao4X(() => AoMudarEstadoCalibracao4X(chave, estado), nameof(AoMudarEstadoCalibracao4X));
            // Technical fields appear in the receiving grid only when the permission allows them.
            _gridRecebendo.IncluirCampo = c => !c.Tecnico || PermissaoDadosTecnicos4X.Pode();
            _gridRecebendo.Montado += (s, e) => ExecutarCalibracao4X(ApelidosNoRecebendo4X, nameof(ApelidosNoRecebendo4X));
            // The strip is created once here. Later packets and builds only refresh it.
            ExecutarCalibracao4X(CriarFaixaEntradas4X, nameof(CriarFaixaEntradas4X));
            _gridRecebendo.PacoteAplicado += (s, e) => ExecutarCalibracao4X(AtualizarFaixaEntradas4X, nameof(AtualizarFaixaEntradas4X));
            dgvParametros.CellPainting += PintarLupaModelo4X;
            dgvParametros.CellMouseClick += AoClicarLupaModelo4X;
            dgvParametros.CellDoubleClick += AoDuploCliqueModelo4X;
        }

        /// <summary>
        /// Roda um passo da calibração sem derrubar a tela: a falha vai para o log com o <paramref name="nome"/> do passo.
        /// </summary>
        private static void ExecutarCalibracao4X(System.Action passo, string nome)
        {
            // Each hook runs inside this guard, so a failure in one step is logged and the grid
            // event that called it keeps going.
            try
            {
                passo();
            }
            catch (Exception ex)
            {
                ErroHelper.Registrar(ex, nameof(frmConfiguracaoReader) + "." + nome);
            }
        }

        // ======== texto da tela de calibração ========

        private const string V4X_PREFIXO_TEXTO = "frmConfiguracaoReader_V4X_";

        private static string TextoCal4X(string chave, params object[] valores)
        {
            string texto = LanguageManager.T(V4X_PREFIXO_TEXTO + chave);
            // Without arguments the text is returned as-is. That keeps braces in a translation
            // from reaching string.Format.
            return valores == null || valores.Length == 0 ? texto : string.Format(System.Globalization.CultureInfo.CurrentCulture, texto, valores);
        }

        #endregion

        /// <summary>
        /// Grupo de calibração: a categoria, mais a entrada do parâmetro. Os de código 100000 e acima, para não colidir com a
        /// categoria comum, que fica abaixo disso. O vínculo é por entrada, e o rodapé do grupo mostra o equipamento por ela.
        /// </summary>
        private static int ChaveGrupo4X(ParametroCatalogo p)
        {
            // Category 3, input 2 gives 100302, and a plain category 3 stays 3. Inputs of 100 or
            // more would spill into the next category's range, so the key is only unique while the
            // input is below 100.
            return p.EhCalibracao ? 100000 + (p.Categoria * 100) + p.Entrada : p.Categoria;
        }

        /// <summary>Nome do grupo de uma linha, calibração por entrada.</summary>
        private string NomeGrupo4X(ParametroCatalogo p)
        {
            // Sem o catálogo do leitor ainda, o nome da categoria fica vazio.
            string categoria = _gridParametros.Catalogo == null ? string.Empty : _gridParametros.Catalogo.NomeCategoria(p.Categoria);
            // Fora da calibração: só o nome da categoria.
            if (!p.EhCalibracao)
            {
                return categoria;
            }
            return $"{categoria} · {DescricaoDaEntrada4X((short) p.Entrada)}";
        }

        /// <summary>Número e equipamento de uma entrada, para as descrições.</summary>
        private string DescricaoDaEntrada4X(short entrada)
        {
            VinculoEntrada4X vinculo = VinculoDa4X(entrada);
            string texto = TextoCal4X("calEntrada", entrada);
            if (vinculo != null && vinculo.Apelido.Length > 0)
            {
                texto += " (" + vinculo.Apelido + ")";
            }
            // Without a probe, the text ends with the "free" label. The status reading is never
            // shown for an unlinked input.
            if (vinculo == null || vinculo.IdRegistro <= 0)
            {
                return texto + " · " + TextoCal4X("calLivre");
            }
            texto += " · " + vinculo.NomeSonda;
            string situacao = TextoSituacaoLida4X(entrada);
            // The status part is left out when nothing has been read yet, so no trailing separator
            // appears.
            return situacao.Length > 0 ? texto + " · " + situacao : texto;
        }

        /// <summary>O estado de funcionamento da sonda, pelo valor que o leitor respondeu.</summary>
        private string TextoSituacaoLida4X(short entrada)
        {
            // O catálogo formata o valor lido. Sem parâmetro ou sem valor, nada.
            ParametroCatalogo situacao = ParametroDaEntrada4X(entrada, "resultado", "cal_situacao");
            // Without a status parameter for the input, the grid is not asked for a value.
            JToken valor = situacao == null ? null : _gridParametros.ValorLido(situacao.Chave);
            return valor == null ? string.Empty : FormatoValorCatalogo.Exibir(situacao, valor);
        }

        /// <summary>O vínculo da entrada, da busca feita uma única vez. Desvinculado não há vínculo.</summary>
        private VinculoEntrada4X VinculoDa4X(short entrada)
        {
            // The link table is loaded on first use and kept for the life of the form. A null
            // result becomes an empty table, so every input then reads as unlinked.
            if (mVinculos4X == null)
            {
                mVinculos4X = LerVinculosCalibracao(_deviceId.ToString(System.Globalization.CultureInfo.InvariantCulture), gv.GlobalVariables.id_empresaUsuarioLogado) ?? new Dictionary<short, VinculoEntrada4X>();
            }
            // A missing key returns null, and callers treat null the same as an unlinked input.
            return mVinculos4X.TryGetValue(entrada, out VinculoEntrada4X vinculo) ? vinculo : null;
        }

        /// <summary>True se a entrada está ligada a uma sonda do plano (id_registro do vínculo diferente de vazio/zero).</summary>
        private bool EntradaVinculada4X(short entrada)
        {
            VinculoEntrada4X vinculo = VinculoDa4X(entrada);
            // Zero or a negative IdRegistro counts as no probe, the same rule DescricaoDaEntrada4X
            // applies.
            return vinculo != null && vinculo.IdRegistro > 0;
        }

        /// <summary>A linha de calibração da entrada, do papel informado, e, se vier a base da chave, só a que tem essa base.</summary>
        private ParametroCatalogo ParametroDaEntrada4X(short entrada, string papel, string chaveBase)
        {
            if (_catalogo == null) { return null; }
            foreach (ParametroCatalogo p in _catalogo.Parametros)
            {
                // The first match in catalog order wins. A null chaveBase accepts any base for the
                // role.
                if (p.EhCalibracao && p.Entrada == entrada && p.PapelCal == papel && (chaveBase == null || ChaveBase4X(p) == chaveBase))
                {
                    return p;
                }
            }
            return null;
        }

        /// <summary>A base da chave, sem o _entrada do fim.</summary>
        internal static string ChaveBase4X(ParametroCatalogo p)
        {
            string sufixo = "_" + p.Entrada.ToString(System.Globalization.CultureInfo.InvariantCulture);
            // Entrada 0 keeps the key whole. The suffix test ignores case, so "cal_x_2" and
            // "CAL_X_2" both give their base. A key without the suffix also stays whole.
            return p.Entrada > 0 && p.Chave.EndsWith(sufixo, StringComparison.OrdinalIgnoreCase) ? p.Chave.Substring(0, p.Chave.Length - sufixo.Length) : p.Chave;
        }

        /// <summary>Depois de montar a grade: zera os técnicos pendentes, trava o que é de entrada sem vínculo e, se pedido, vai para a calibração.</summary>
        private void AoMontarCalibracao4X()
        {
            // Pending technician edits are tied to the rows just replaced, so they are dropped on
            // every rebuild.
            mTecnicosPendentes4X.Clear();
            // O que não tem sonda vinculada ainda fica só leitura.
            foreach (DataGridViewRow linha in _gridParametros.Linhas)
            {
                ParametroCatalogo p = (ParametroCatalogo) linha.Tag;
                // Only editable calibration rows whose input has no probe link are locked.
                // Non-calibration rows are never touched here.
                if (p.EhCalibracao && p.Editavel && !EntradaVinculada4X((short) p.Entrada))
                {
                    // Only the new-value column is locked. The other cells keep their state.
                    DataGridViewCell celula = linha.Cells["colNovo"];
                    celula.ReadOnly = true;
                    celula.ToolTipText = TextoCal4X("calVincule");
                }
            }
            AtualizarFaixaEntradas4X();
            // A calibração abre nela mesma, sem o usuário ter que caçar a
            // categoria, e no grupo da entrada, se vier uma.
            if (mAbrirNaCalibracao4X && IsHandleCreated)
            {
                // BeginInvoke lets the build that raised Montado finish before the category combo
                // and the scroll are changed. It needs a created handle, so a request made before
                // the handle exists waits for the next build.
                BeginInvoke((Action)(() => ExecutarCalibracao4X(IrParaCalibracao4X, nameof(IrParaCalibracao4X))));
            }
        }

        /// <summary>
        /// Vai para a calibração: escolhe a categoria do primeiro parâmetro de calibração que passa no filtro e, se veio uma
        /// entrada, rola até o grupo dela, se estiver visível.
        /// </summary>
        private void IrParaCalibracao4X()
        {
            // Cleared first, so a later rebuild of the grid does not jump back to calibration. It
            // is also cleared when no target is found.
            mAbrirNaCalibracao4X = false;
            ParametroCatalogo alvo = _catalogo == null ? null : _catalogo.Parametros.FirstOrDefault(p => p.EhCalibracao && FiltroParametros.Invoke(p));

            // Sem calibração: só o aviso.
            if (alvo == null)
            {
                lblAviso.Text = TextoCal4X("calSemCategoria");
                return;
            }

            for (int i = 0; i < cboCategoria.Items.Count; i++)
            {
                if (cboCategoria.Items[i] is ItemCategoria item && item.Id == alvo.Categoria)
                {
                    cboCategoria.SelectedIndex = i;
                    break;
                }
            }

            if (mEntradaDaCalibracao4X.HasValue)
            {
                // Same key as ChaveGrupo4X builds for a calibration row: category 3, input 2 gives
                // 100000 + 300 + 2 = 100302. If either formula changes, the other has to change
                // with it, or the scroll never finds the group.
                int chave = 100000 + (alvo.Categoria * 100) + mEntradaDaCalibracao4X.Value;
                foreach (DataGridViewRow rodape in mLinhasGrupo4X)
                {
                    // A footer row that was removed has Index -1, and
                    // FirstDisplayedScrollingRowIndex rejects hidden rows. Both are skipped.
                    if (((GrupoParametros4X)rodape.Tag).Id == chave && rodape.Index >= 0 && rodape.Visible)
                    {
                        dgvParametros.FirstDisplayedScrollingRowIndex = rodape.Index;
                        break;
                    }
                }
            }
        }

        /// <summary>Troca equipamento num vínculo: só o rodapé do grupo repete o nome da sonda, então só ele se repinta.</summary>
        private void AtualizarGruposCalibracao4X()
        {
            foreach (DataGridViewRow rodape in mLinhasGrupo4X)
            {
                GrupoParametros4X grupo = (GrupoParametros4X) rodape.Tag;
                // Keys below 100000 are plain categories with no input. Their footer has no probe
                // name to refresh.
                if (grupo.Id < 100_000)
                {
                    continue;
                }
                // This unpacks the key from ChaveGrupo4X: 100302 gives input 2 and category
                // (100302 - 100000) / 100 = 3. It only holds while the input stays below 100.
                short entrada = (short) (grupo.Id % 100);
                int categoria = (grupo.Id - 100_000) / 100;
                string nome = (_catalogo == null ? string.Empty : _catalogo.NomeCategoria(categoria)) + " · " + DescricaoDaEntrada4X(entrada);
                if (nome != grupo.Nome)
                {
                    grupo.Nome = nome;
                    // A row that is no longer in the grid has Index -1 and cannot be invalidated.
                    // Its name is still updated.
                    if (rodape.Index >= 0)
                    {
                        dgvParametros.InvalidateRow(rodape.Index);
                    }
                }
            }
        }

        // Ligado enquanto a própria tela marca a fase de um comando, para não tratar como troca vinda da grade.
        private bool mMarcandoFase4X;

        private void AoMudarEstadoCalibracao4X(string chave, EstadoParametro estado)
        {
            ParametroCatalogo p = _gridParametros.ParametroPorChave(chave);
            // The form's own phase marks come back through EstadoMudou. Handling them here would
            // treat a label change as a new state and re-run the confirm logic.
            if (mMarcandoFase4X || p == null || !p.EhCalibracao)
            {
                return;
            }
            short entrada = (short) p.Entrada;
            // O modelo, fora de alterado, descarta os técnicos pendentes da entrada.
            if (p.PapelCal == "modelo" && estado != EstadoParametro.Alterado)
            {
                mTecnicosPendentes4X.Remove(entrada);
            }
            // Enviando only updates the phase label, and only for action and confirm rows.
            if (estado == EstadoParametro.Enviando)
            {
                // Ação e confirmação mostram a fase de enviada.
                if (p.PapelCal == "acao" || p.PapelCal == "confirmar")
                {
                    FaseDaAcao4X(p.Chave, EstadoParametro.Enviando, "calFaseEnviada");
                }
                return;
            }
            // O tipo e o desgaste lidos repintam a faixa das entradas.
            if (estado == EstadoParametro.Lido && (p.PapelCal == "tipo" || ChaveBase4X(p) == "cal_desgaste"))
            {
                AtualizarFaixaEntradas4X();
            }
            if (estado == EstadoParametro.Confirmado)
            {
                AoConfirmarCalibracao4X(p, entrada);
                return;
            }
            // From here on, only the Lido state goes further. Alterado and the other states stop
            // after the model-discard check.
            if (estado != EstadoParametro.Lido)
            {
                return;
            }

            // Lido: o valor inteiro decide o que conferir.
            if (!ValorLidoInteiro4X(p, out long valor))
            {
                return;
            }
            switch (p.PapelCal)
            {
                case "modelo":
                    MostrarNomeDoModelo4X(p, valor);
                    break;
                case "numero":
                    ConferirNumeroDaCalibracao4X(entrada, valor);
                    break;
                case "resultado":
                    if (ChaveBase4X(p) == "cal_resultado")
                    {
                        AoLerResultado4X(p, entrada, valor);
                    }
                    else if (ChaveBase4X(p) == "cal_situacao")
                    {
                        AtualizarGruposCalibracao4X();
                    }
                    break;
            }
        }

        /// <summary>O valor lido de um campo, se vier número (inteiro, ou arredondado se vier com casas).</summary>
        private bool ValorLidoInteiro4X(ParametroCatalogo p, out long valor)
        {
            valor = 0;
            JToken token = _gridParametros.ValorLido(p.Chave);
            // Strings, null tokens and other types count as "not a number". The caller then
            // ignores the read.
            if (token == null || (token.Type != JTokenType.Integer && token.Type != JTokenType.Float))
            {
                return false;
            }
            // Float values are rounded to the nearest whole number, for example 2.6 gives 3.
            // Math.Round uses banker's rounding, so 2.5 gives 2.
            valor = token.Type == JTokenType.Integer ? (long) token : (long) Math.Round((double) token);
            return true;
        }

        /// <summary>A marca de um comando confirmado: guarda a confirmação, troca o rótulo da fase, avisa e pede a leitura do resultado.</summary>
        private void AoConfirmarCalibracao4X(ParametroCatalogo p, short entrada)
        {
            if (p.PapelCal == "acao")
            {
                // The input is recorded before the result is read. AcaoMandada4X then knows which
                // command is pending for it.
                mAcaoEnviada4X.Add(entrada);
                FaseDaAcao4X(p.Chave, EstadoParametro.Confirmado, "calFaseRecebida");
                lblAviso.Text = TextoCal4X("calEnviada", entrada);
                LerResultadoDepoisDaAcao4X(entrada);
            }
            else if (p.PapelCal == "confirmar")
            {
                mConfirmarEnviado4X.Add(entrada);
                FaseDaAcao4X(p.Chave, EstadoParametro.Confirmado, "calFaseRecebida");
                lblAviso.Text = TextoCal4X("calEnviada", entrada);
                LerResultadoDepoisDaAcao4X(entrada);
            }
        }

        /// <summary>Marca a fase do comando na linha, sem que a marca volte como troca de estado.</summary>
        private void FaseDaAcao4X(string chave, EstadoParametro estado, string chaveTexto, string detalhe = null)
        {
            // The flag must be set before DefinirEstado, because that call raises EstadoMudou
            // synchronously. The finally block clears it even if the call throws, so later real
            // state changes are never swallowed.
            mMarcandoFase4X = true;
            try
            {
                _gridParametros.DefinirEstado(chave, estado, detalhe ?? TextoCal4X(chaveTexto));
            }
            finally
            {
                mMarcandoFase4X = false;
            }
        }

        /// <summary>O comando já mandado da entrada: a ação, senão a confirmação.</summary>
        private ParametroCatalogo AcaoMandada4X(short entrada)
        {
            // An action takes precedence over a confirm when both were sent for the same input.
            if (mAcaoEnviada4X.Contains(entrada))
            {
                return ParametroDaEntrada4X(entrada, "acao", null);
            }
            return mConfirmarEnviado4X.Contains(entrada) ? ParametroDaEntrada4X(entrada, "confirmar", null) : null;
        }
    }
}
