/*
 * Main window of the application. It builds a second visual layer over the designer-made menu: a
 * top toolbar with a search box, a navigation tree, a start area and a floating list of search
 * results. AplicarVisual4X creates that layer once, in a fixed order. OnLoad then runs
 * ConcluirAbertura4X, which builds a search index from menuStrip1 and company-specific aliases and
 * loads pending approvals. Menu items opened through the index go through AbrirItem4X, which
 * records them as recent for the logged-in user before running the item's own click handler. A
 * user-initiated close is cancelled when JanelasDispositivo.FecharTudo returns false.
 */
using Newtonsoft.Json;
using LANLENOR.BD;
using LANLENOR.Class;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace LANLENOR.Visual
{
    public partial class frmPrincipal : Form, LANLENOR.Class.IFormularioTraduzivel
    {
        /// <summary>
        /// Height of the top toolbar. The search panel sits at y = 8 with height 28, so it ends at
        /// 36 and leaves 8 px below it, one of which is the panel's bottom padding.
        /// </summary>
        private const int V4X_ALTURA_FERRAMENTAS = 44;
        private const int V4X_LARGURA_ARVORE = 232;
        /// <summary>
        /// Width of the search panel. With the panel at x = 244, its right edge is 664, so
        /// PosicionarBotoesFerramentas4X puts the refresh button at 664 + 12 = 676.
        /// </summary>
        private const int V4X_LARGURA_BUSCA = 420;
        private const int V4X_LARGURA_RESULTADOS = 560;
        private const int V4X_MAXIMO_RESULTADOS = 8;
        /// <summary>
        /// Win32 EM_SETCUEBANNER message, which sets the grey hint text an empty TextBox shows. The
        /// shown code sends it with wParam 1, which keeps the hint visible while the box has focus.
        /// </summary>
        private const int EM_SETCUEBANNER_4X = 0x1501;
        /// <summary>
        /// SendMessage overload whose last argument is marshalled as a Unicode string, the form
        /// EM_SETCUEBANNER expects for its text pointer.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = CharSet.Unicode)]
        private static extern IntPtr EnviarMensagemTexto4X(IntPtr janela, int mensagem, IntPtr parametro, string texto);

        /// <summary>
        /// Set at the start of AplicarVisual4X, so the layer is built at most once, even if that
        /// build throws partway. VisualPrincipal4X_AtualizarTextos also checks it and does nothing
        /// until the layer exists.
        /// </summary>
        private bool mVisual4XAplicado;
        /// <summary>
        /// Per-user navigation history loaded from the logged-in user id. AbrirItem4X writes each
        /// qualifying opening into it through RegistrarAbertura.
        /// </summary>
        private LANLENOR.Class.Navegacao4X mNavegacao4X;
        private Panel mPnlFerramentas4X;
        private Panel mPnlBusca4X;
        private TextBox mTxtBusca4X;
        private Panel mPnlResultados4X;
        private ListBox mLstBusca4X;
        private Button mBtnAtualizar4X;
        private Button mBtnPendencias4X;
        /// <summary>
        /// A Button styled to act as a label. Its hover and pressed colours equal the background
        /// and it uses the default cursor, so it shows the user's name without looking clickable.
        /// </summary>
        private Button mLblUsuario4X;
        private FlowLayoutPanel mFluxoDireita4X;
        private ToolStripLabel mLblPronto4X;
        private Font mFonteTexto4X;
        private Font mFonteNegrito4X;
        private Font mFontePequena4X;
        private Bitmap mIconeLupa4X;

        // Apelidos curtos de busca por empresa. Carregados em
        // CarregarRecursosPrincipal4X e consultados pela IndiceBuscaSistema
        // a cada reconstrucao do indice.
        private Dictionary<string, List<string>> mApelidosBusca4X;
        /// <summary>
        /// Prefix for every translation key of this layer. For example, TextoPrincipal4X("titulo")
        /// looks up "frmPrincipal_V4X_titulo".
        /// </summary>
        private const string V4X_PREFIXO_TEXTO = "frmPrincipal_V4X_";
        private static readonly Color V4X_FUNDO_INICIO = Color.FromArgb(238, 241, 245);
        private const string V4X_CHAVE_INICIO = "__inicio4x";
        private const int V4X_RECUO_NIVEL = 16;
        private Panel mPnlArvore4X;
        private ArvoreNavegacao4X mArvore4X;
        private ImageList mImagensArvore4X;
        private Panel mCartaoAtualizacao4X;
        private ContextMenuStrip mMenuArvore4X;
        private ToolStripMenuItem mItemFixar4X;
        private Panel mPnlInicio4X;
        private LANLENOR.Class.PainelLista4X mPainelPendencias4X;
        private LANLENOR.Class.PainelLista4X mPainelModulos4X;
        private LANLENOR.Class.PainelLista4X mPainelRecentes4X;
        private LANLENOR.Class.PainelLista4X mPainelFavoritos4X;
        private LANLENOR.Class.PainelLista4X mPainelAvisos4X;
        private bool mCarregandoPendencias4X;
        private bool mPendenciasFalharam4X;
        private DateTime? mPendenciasAtualizadasEm4X;
        private string mChaveMotivoSemPendencias4X;
        private AprovacaoServicoNpgsql mServicoPendencias4X;

        private ConexionNpgsqlPostgreControle mConexionSIAControle;
        private complexClass.MqttService mqttService;
        private Task monitoramentoConexao;
        private bool isClosing;
        private IContainer components;
        private MenuStrip menuStrip1;
        private ToolStripMenuItem solicitacionToolStripMenuItem;
        private ToolStripMenuItem cotizacionToolStripMenuItem;
        private ToolStripMenuItem ordenDeCompraToolStripMenuItem;
        private Label lblVersaoSoftware;
        private ToolStripMenuItem bDToolStripMenuItem;
        private ToolStripMenuItem clienteToolStripMenuItem;
        private ToolStripMenuItem produtoToolStripMenuItem;
        private ToolStripMenuItem tsmiCadastroBase;
        private BackgroundWorker backgroundWorker1;
        private BackgroundWorker backgroundWorker2;
        private ToolStripMenuItem cotizacionExternaToolStripMenuItem;
        private ToolStripMenuItem fabricaccionExternaToolStripMenuItem;
        private ToolStripMenuItem liberaccionDeModeloToolStripMenuItem;
        private ToolStripMenuItem clienteAddToolStripMenuItem;
        private Panel panel1;
        private ToolStripMenuItem clienteAdd2ToolStripMenuItem;
        private ToolStripMenuItem clientToolStripMenuItem;
        private ToolStripMenuItem frmClienteToolStripMenuItem;
        private ToolStripMenuItem tecnicoToolStripMenuItem;
        private ToolStripMenuItem codigoProdutoToolStripMenuItem;
        private ToolStripMenuItem familiaProductoToolStripMenuItem;
        private ToolStripMenuItem materialInternoToolStripMenuItem1;
        private ToolStripMenuItem planoToolStripMenuItem;
        private ToolStripMenuItem tsmiComercial;
        private ToolStripMenuItem sistemaToolStripMenuItem;
        private ToolStripMenuItem tsmiMoeda;
        private ToolStripMenuItem tsmiIncoterm;
        private ToolStripMenuItem tsmiUnidade;
        private ToolStripMenuItem tsmiPais;
        private ToolStripMenuItem tsmiLogistica;
        private ToolStripMenuItem tsmiFornecedores;
        private ToolStripMenuItem tsmiTarefaCronograma;
        private ToolStripMenuItem tsmiGanttChart;
        private ToolStripMenuItem clienteToolStripMenuItem2;
        private ToolStripMenuItem tsmiOrdemDeCompra;
        private ToolStripMenuItem tsmiUsuario;
        private ToolStripMenuItem direcciónDeEntregaToolStripMenuItem;
        private ToolStripMenuItem produtoToolStripMenuItem1;
        private ToolStripMenuItem formTeste1ToolStripMenuItem;
        private ToolStripMenuItem planoIndividualToolStripMenuItem;
        private ToolStripMenuItem químicaToolStripMenuItem;
        private ToolStripMenuItem tipoDePlanoToolStripMenuItem;
        private ToolStripMenuItem tsmiListaArquivos;
        private ToolStripMenuItem tipoDeMaquinaToolStripMenuItem;
        private ToolStripMenuItem tsmiCodigoProducto2;
        private ToolStripMenuItem tsmiHelp;
        private ToolStripMenuItem aboutToolStripMenuItem;
        private ToolStripMenuItem tsmiAutor;
        private ToolStripMenuItem tsmiFamiliaMaquina;
        private ToolStripMenuItem tsmiGrupoAcesso;
        private ToolStripMenuItem tsmiAreaAcesso;
        private ToolStripMenuItem tsmiNivelAcesso;
        private ToolStripMenuItem tsmiConfiguracao;
        private ToolStripMenuItem tsmiConexion;
        private ToolStripMenuItem tsmiBaseDeDado;
        private ToolStripMenuItem tsmiFTP;
        private ToolStripMenuItem tsmiIdioma;
        private ToolStripMenuItem tsmiIdiomaEnUS;
        private ToolStripMenuItem tsmiIdiomaFrFR;
        private ToolStripMenuItem tsmiIdiomaDeDE;
        private ToolStripMenuItem tsmiIdiomaHiIN;
        private ToolStripMenuItem tsmiIdiomaIdID;
        private ToolStripMenuItem tsmiIdiomaItIT;
        private ToolStripMenuItem tsmiIdiomaJaJP;
        private ToolStripMenuItem tsmiIdiomaKoKR;
        private ToolStripMenuItem tsmiIdiomaPtBR;
        private ToolStripMenuItem tsmiIdiomaEs419;
        private ToolStripMenuItem tsmiIdiomaEsES;
        private ToolStripMenuItem tsmiIdiomaZhCN;
        private ToolStripMenuItem activarProductoToolStripMenuItem;
        private ToolStripMenuItem tsmiNovaAtualizacao2;
        private ToolStripMenuItem versionSoftwareToolStripMenuItem;
        private ToolStripMenuItem tsmiPostoDeAcesso;
        private ToolStripMenuItem tsmiAdmistracaoRole;
        private ToolStripMenuItem tsmiPermissaoPorFuncao;
        private ToolStripMenuItem tsmiPermissaoDoSistema;
        private ToolStripMenuItem tsmiPermDoSistema;
        private ToolStripMenuItem archivoToolStripMenuItem;
        private ToolStripMenuItem tsmiTrocarUsuario;
        private ToolStripMenuItem tsmiSairTelaPrincipal;
        private ToolStripMenuItem tsmiNomeCodRef;
        private ToolStripMenuItem tsmiControle;
        private ToolStripMenuItem envioDePulsoToolStripMenuItem;
        private ToolStripMenuItem tsmiPulsoFecharTodasIntancias;
        private ToolStripMenuItem ferramentasToolStripMenuItem;
        private Label lblPorta;
        private ToolStripMenuItem tsmiEncontrarPorta;
        private Label lblip;
        private ToolStripMenuItem tsmiEncontrarIP;
        private ToolStripMenuItem tsmiOrdemDeCompra2;
        private ToolStrip toolStrip1;
        private ToolStripLabel tsllblVersaoSoftware;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripLabel tslUsuario;
        private ToolStripButton tlsStatusImgInternet;
        private ToolStripSeparator toolStripSeparator7;
        private ToolStripMenuItem tsmiActualizacaoVideo;
        private ToolStripMenuItem tsmiFrmMQTT_teste_1;
        private Label lblRecebeMensagem;
        private ToolStripMenuItem tsmiFrmMQTT_teste_2;
        private ToolStripMenuItem ioTToolStripMenuItem;
        private ToolStripMenuItem tsmiNovoDispositivo2;
        private ToolStripMenuItem calculosDeCanaisToolStripMenuItem;
        private ToolStripMenuItem tipoDeMercadoToolStripMenuItem;
        private ToolStripMenuItem introduccionToolStripMenuItem;
        private ToolStripButton tlsStatusImgMQTT;
        private ToolStripLabel toolStripLabel2;
        private ToolStripMenuItem tsmiProdutosPorOrdemDeCompra;
        private ToolStripMenuItem desarrolloToolStripMenuItem;
        private ToolStripMenuItem produtosEnDesarrolloToolStripMenuItem;
        private ToolStripMenuItem planeamientoToolStripMenuItem;
        private ToolStripMenuItem cronogramaToolStripMenuItem;
        private ToolStripMenuItem etapasDoProcesoToolStripMenuItem;
        private ToolStripMenuItem gruposDeEtapasDelProcesoToolStripMenuItem;
        private ToolStripMenuItem tsmiDispositivo;
        private ToolStripMenuItem tsmiNovoDispositivo;
        private ToolStripMenuItem tsmi8SIM;
        private ToolStripMenuItem tsmi4XCAD;
        private ToolStripMenuItem tsmiSetupDispositivo;
        private ToolStripMenuItem tsmiPerfilAlerta;
        private ToolStripMenuItem ubicarSensoresToolStripMenuItem;
        private ToolStripMenuItem tsmiRenovarSessao;
        private ToolStripProgressBar tspbProgressBarPrincipal;
        private ToolStripLabel tslbPercetPrincipal;
        private ToolStripMenuItem cambiToolStripMenuItem;
        private ToolStripMenuItem tsmiComunidade;
        private ToolStripMenuItem tsmiGrupoFuncional;
        private ToolStripMenuItem tsmiRevisaoAprovacao;
        private ToolStripMenuItem tsmiOrcamento;

        /// <summary>
        /// Entry point for building the visual layer; it only delegates to the once-only
        /// AplicarVisual4X.
        /// </summary>
        private void PrepararVisual4X()
        {
            AplicarVisual4X();
        }
        /// <summary>
        /// Only a close started by the user is checked. If JanelasDispositivo.FecharTudo returns
        /// false, the close is cancelled and base.OnFormClosing is skipped, so FormClosing
        /// subscribers never see it. Closes for any other CloseReason go straight to the base call.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Because of short-circuit evaluation, FecharTudo runs only when nothing has already
            // cancelled the close and the user is the one closing.
            if (!e.Cancel && e.CloseReason == CloseReason.UserClosing && !JanelasDispositivo.FecharTudo())
            {
                e.Cancel = true;
                return;
            }

            base.OnFormClosing(e);
        }
        /// <summary>
        /// Reuses an existing setup window instead of opening a second one. The first open
        /// frmSetupDispositivo whose ChildFormOpacity is zero or less is brought forward and the
        /// method returns. Only when none matches is a new window shown. Errors are reported with
        /// this form as owner.
        /// </summary>
        private void tsmiSetupDispositivo_Click(object sender, EventArgs e)
        {
            try
            {
                foreach (Form form in Application.OpenForms)
                {
                    if (form is frmSetupDispositivo setup && setup.ChildFormOpacity <= 0) { JanelasDispositivo.TrazerParaFrente(setup); return; }
                }
                new frmSetupDispositivo().Show();
            }
            catch (Exception ex)
            {
                LANLENOR.Class.ErroHelper.Mostrar(ex, "frmPrincipal.tsmiSetupDispositivo_Click", this);
            }
        }

        /// <summary>
        /// Same reuse-or-create pattern as tsmiSetupDispositivo_Click, applied to frmPerfilAlerta.
        /// </summary>
        private void tsmiPerfilAlerta_Click(object sender, EventArgs e)
        {
            try
            {
                foreach (Form form in Application.OpenForms)
                {
                    if (form is frmPerfilAlerta perfil && perfil.ChildFormOpacity <= 0) { JanelasDispositivo.TrazerParaFrente(perfil); return; }
                }
                new frmPerfilAlerta().Show();
            }
            catch (Exception ex)
            {
                LANLENOR.Class.ErroHelper.Mostrar(ex, "frmPrincipal.tsmiPerfilAlerta_Click", this);
            }
        }
        /// <summary>
        /// Looks up a translated text by adding the shared prefix to the short key given.
        /// </summary>
        private static string TextoPrincipal4X(string chave)
        {
            return LANLENOR.Class.LanguageManager.T(V4X_PREFIXO_TEXTO + chave);
        }

        /// <summary>
        /// The base call comes first, so Load event handlers run before the index and pending items
        /// are prepared and the window is maximized.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            ConcluirAbertura4X();
        }

        /// <summary>
        /// Build order matters. Resources come first because the search index needs the loaded
        /// aliases and AbrirItem4X needs the navigation history. The toolbar, tree, start area and
        /// result list must exist before AjustarEncaixe4X orders them. ReestilizarBarraStatus4X
        /// creates mLblPronto4X before VisualPrincipal4X_AtualizarTextos writes to it. Events are
        /// wired only after the controls they attach to exist.
        /// </summary>
        private void AplicarVisual4X()
        {
            if (mVisual4XAplicado)
            {
                return;
            }
            mVisual4XAplicado = true;
            try
            {
                CarregarRecursosPrincipal4X();
                LANLENOR.Class.Icone4X.Aplicar(this);
                CriarBarraFerramentas4X();
                CriarArvore4X();
                CriarInicio4X();
                CriarListaResultados4X();
                AjustarEncaixe4X();
                ReestilizarBarraStatus4X();
                LigarEventosPrincipal4X();
                VisualPrincipal4X_AtualizarTextos();
            }
            catch (Exception ex)
            {
                LANLENOR.Class.ErroHelper.Registrar(ex, "frmPrincipal.AplicarVisual4X");
            }
        }

        /// <summary>
        /// Runs after Load. Passing false rebuilds the tree only if the index signature changed
        /// since the last build. Maximizing comes last, after the content is prepared. Any
        /// exception is logged and opening continues.
        /// </summary>
        private void ConcluirAbertura4X()
        {
            try
            {
                ReconstruirIndice4X(false);
                CarregarPendencias4X();
                WindowState = FormWindowState.Maximized;
            }
            catch (Exception ex)
            {
                LANLENOR.Class.ErroHelper.Registrar(ex, "frmPrincipal.ConcluirAbertura4X");
            }
        }

        /// <summary>
        /// Fonts and the 16 px search icon are created here. Navigation history is keyed by the
        /// logged-in user id, and search aliases by that user's company id.
        /// </summary>
        private void CarregarRecursosPrincipal4X()
        {
            mFonteTexto4X = new Font("Segoe UI", 9f, FontStyle.Regular, GraphicsUnit.Point);
            mFonteNegrito4X = new Font("Segoe UI Semibold", 9f, FontStyle.Regular, GraphicsUnit.Point);
            mFontePequena4X = new Font("Segoe UI", 8.25f, FontStyle.Regular, GraphicsUnit.Point);
            mIconeLupa4X = LANLENOR.Class.FamiliaIcones4X.Criar("pesquisar", 16);
            mNavegacao4X = LANLENOR.Class.Navegacao4X.Carregar(gv.GlobalVariables.idUsuarioLogado);
            mApelidosBusca4X = LANLENOR.Class.ApelidosBuscaSistema.Carregar(gv.GlobalVariables.id_empresaUsuarioLogado);
        }

        /// <summary>
        /// Builds the docked top toolbar with a 1 px bottom padding and a custom Paint handler. The
        /// search box and refresh button are placed at fixed positions. The user name and
        /// pending-items button go into a right-docked flow panel.
        /// </summary>
        private void CriarBarraFerramentas4X()
        {
            mPnlFerramentas4X = new Panel();
            mPnlFerramentas4X.Name = "pnlFerramentas4X";
            mPnlFerramentas4X.Dock = DockStyle.Top;
            mPnlFerramentas4X.Height = V4X_ALTURA_FERRAMENTAS;
            mPnlFerramentas4X.BackColor = LANLENOR.Class.Tema4X.Fundo;
            mPnlFerramentas4X.Padding = new Padding(0, 0, 0, 1);
            mPnlFerramentas4X.Paint += DesenharBarraFerramentas4X;

            CriarCaixaBusca4X();

            mBtnAtualizar4X = CriarBotaoFerramenta4X("btnAtualizar4X", "atualizar");
            mPnlFerramentas4X.Controls.Add(mBtnAtualizar4X);

            mFluxoDireita4X = new FlowLayoutPanel();
            mFluxoDireita4X.Dock = DockStyle.Right;
            // With RightToLeft flow, the first control added (the user name) sits at the far right
            // and the pending-items button sits to its left.
            mFluxoDireita4X.FlowDirection = FlowDirection.RightToLeft;
            mFluxoDireita4X.WrapContents = false;
            // WrapContents off together with AutoSize lets the right-hand group widen to fit a
            // long user name instead of wrapping onto a second row.
            mFluxoDireita4X.AutoSize = true;
            mFluxoDireita4X.Padding = new Padding(0, 8, 10, 0);
            mFluxoDireita4X.BackColor = LANLENOR.Class.Tema4X.Fundo;

            mLblUsuario4X = CriarBotaoFerramenta4X("lblUsuario4X", "usuario");
            mLblUsuario4X.Margin = new Padding(8, 0, 0, 0);
            mLblUsuario4X.Cursor = Cursors.Default;
            mLblUsuario4X.FlatAppearance.MouseOverBackColor = LANLENOR.Class.Tema4X.Fundo;
            mLblUsuario4X.FlatAppearance.MouseDownBackColor = LANLENOR.Class.Tema4X.Fundo;
            // A null user name shows as blank text rather than failing.
            mLblUsuario4X.Text = gv.GlobalVariables.g_PessoaNome ?? string.Empty;

            mBtnPendencias4X = CriarBotaoFerramenta4X("btnPendencias4X", "notificacao");
            mBtnPendencias4X.Margin = new Padding(4, 0, 0, 0);
            // Hidden when created.
            mBtnPendencias4X.Visible = false;

            mFluxoDireita4X.Controls.Add(mLblUsuario4X);
            mFluxoDireita4X.Controls.Add(mBtnPendencias4X);
            mPnlFerramentas4X.Controls.Add(mFluxoDireita4X);
        }

        /// <summary>
        /// The search box is a painted panel holding a borderless TextBox. x = 244 is the tree
        /// width of 232 plus a 12 px gap. Clicking anywhere on the panel focuses the text box, so
        /// the whole panel acts as the input.
        /// </summary>
        private void CriarCaixaBusca4X()
        {
            mPnlBusca4X = new Panel();
            mPnlBusca4X.Name = "pnlBusca4X";
            mPnlBusca4X.BackColor = LANLENOR.Class.Tema4X.Fundo;
            mPnlBusca4X.Location = new Point(244, 8);
            mPnlBusca4X.Size = new Size(V4X_LARGURA_BUSCA, 28);
            mPnlBusca4X.Paint += DesenharCaixaBusca4X;
            mPnlBusca4X.Click += (s, e) => mTxtBusca4X.Focus();

            mTxtBusca4X = new TextBox();
            mTxtBusca4X.Name = "txtBusca4X";
            mTxtBusca4X.BorderStyle = BorderStyle.None;
            mTxtBusca4X.BackColor = LANLENOR.Class.Tema4X.Fundo;
            mTxtBusca4X.ForeColor = LANLENOR.Class.Tema4X.Texto;
            // The text box starts 30 px into the panel and is 334 px wide, ending at 364 of the
            // panel's 420 px.
            mTxtBusca4X.Location = new Point(30, 6);
            mTxtBusca4X.Width = 334;
            // The cue hint can only be sent to an existing window handle, and DefinirDicaBusca4X
            // skips the call without one. Hooking HandleCreated sets the hint as soon as the
            // handle appears.
            mTxtBusca4X.HandleCreated += (s, e) => DefinirDicaBusca4X();

            mPnlBusca4X.Controls.Add(mTxtBusca4X);
            mPnlFerramentas4X.Controls.Add(mPnlBusca4X);
        }

        /// <summary>
        /// Factory for toolbar buttons: flat and borderless, sizing to fit their text, with a 20 px
        /// icon drawn before the text. TabStop is off, so keyboard tabbing skips them.
        /// </summary>
        private Button CriarBotaoFerramenta4X(string nome, string icone)
        {
            return new Button
            {
                Name = nome,
                FlatStyle = FlatStyle.Flat,
                FlatAppearance =
                {
                    BorderSize = 0,
                    MouseOverBackColor = LANLENOR.Class.Tema4X.Janela,
                    MouseDownBackColor = LANLENOR.Class.Tema4X.Borda
                },
                BackColor = LANLENOR.Class.Tema4X.Fundo,
                ForeColor = LANLENOR.Class.Tema4X.Texto,
                UseVisualStyleBackColor = false,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                Height = 28,
                Padding = new Padding(4, 0, 4, 0),
                Image = LANLENOR.Class.FamiliaIcones4X.Criar(icone, 20, (Color?)null, LANLENOR.Class.Tema4X.Fundo),
                ImageAlign = ContentAlignment.MiddleLeft,
                TextImageRelation = TextImageRelation.ImageBeforeText,
                Cursor = Cursors.Hand,
                TabStop = false
            };
        }

        /// <summary>
        /// Floating result list, hidden when created. The panel's 1 px padding and BordaCampo
        /// colour show as a thin border around the docked ListBox.
        /// </summary>
        private void CriarListaResultados4X()
        {
            mPnlResultados4X = new Panel();
            mPnlResultados4X.Name = "pnlResultados4X";
            mPnlResultados4X.BackColor = LANLENOR.Class.Tema4X.BordaCampo;
            mPnlResultados4X.Padding = new Padding(1);
            mPnlResultados4X.Visible = false;

            mLstBusca4X = new ListBox();
            mLstBusca4X.Name = "lstBusca4X";
            mLstBusca4X.Dock = DockStyle.Fill;
            mLstBusca4X.BorderStyle = BorderStyle.None;
            // Owner-drawn rows of fixed 34 px height are painted by DesenharResultadoBusca4X.
            // IntegralHeight is off, so the list can take any height without snapping to whole
            // rows.
            mLstBusca4X.DrawMode = DrawMode.OwnerDrawFixed;
            mLstBusca4X.ItemHeight = 34;
            mLstBusca4X.IntegralHeight = false;
            mLstBusca4X.TabStop = false;
            mLstBusca4X.BackColor = LANLENOR.Class.Tema4X.Fundo;
            mLstBusca4X.DrawItem += DesenharResultadoBusca4X;
            mLstBusca4X.MouseClick += AoClicarResultadoBusca4X;
            // Shares AoSairDaBusca4X with the search TextBox, so leaving either control goes
            // through the same handler.
            mLstBusca4X.Leave += AoSairDaBusca4X;

            mPnlResultados4X.Controls.Add(mLstBusca4X);
            // Added to the form rather than to the toolbar, so it can be placed over the form's
            // content. AjustarEncaixe4X gives it the top z-order.
            Controls.Add(mPnlResultados4X);
        }

        /// <summary>
        /// WinForms docks controls from the highest child index down, and index 0 is drawn on top.
        /// The toolbar (index 4) therefore claims its docked strip before toolStrip1, the tree and
        /// panel1 are laid out. The result panel at index 0 is drawn above all of them.
        /// </summary>
        private void AjustarEncaixe4X()
        {
            Controls.Add(mPnlFerramentas4X);
            Controls.Add(mPnlArvore4X);
            Controls.SetChildIndex(mPnlResultados4X, 0);
            Controls.SetChildIndex(panel1, 1);
            Controls.SetChildIndex(mPnlArvore4X, 2);
            Controls.SetChildIndex(toolStrip1, 3);
            Controls.SetChildIndex(mPnlFerramentas4X, 4);
        }

        /// <summary>
        /// Applies a light renderer and padding to the status strip. The new "ready" label is
        /// inserted at index 0, so it comes before every designer-made item.
        /// </summary>
        private void ReestilizarBarraStatus4X()
        {
            toolStrip1.Renderer = new LANLENOR.Class.RenderizadorClaro4X();
            toolStrip1.BackColor = LANLENOR.Class.Tema4X.Janela;
            toolStrip1.Padding = new Padding(8, 2, 8, 2);

            mLblPronto4X = new ToolStripLabel();
            mLblPronto4X.Name = "tslPronto4X";
            toolStrip1.Items.Insert(0, mLblPronto4X);
        }

        private void LigarEventosPrincipal4X()
        {
            // Language changes and both update-scheduler events (download started and update
            // ready) all lead back into this form. AoMudarAtualizacao4X handles both update
            // events.
            LANLENOR.Class.LanguageManager.IdiomaAlterado += AoTrocarIdiomaPrincipal4X;
            LANLENOR.Class.AtualizacaoAgendador.AtualizacaoPronta += AoMudarAtualizacao4X;
            LANLENOR.Class.AtualizacaoAgendador.DownloadIniciado += AoMudarAtualizacao4X;
            Activated += AoAtivarPrincipal4X;
            FormClosed += AoFecharPrincipal4X;
            Disposed += AoDescartarPrincipal4X;

            // The refresh button reloads the start area, and the pending-items button opens
            // approvals.
            mBtnAtualizar4X.Click += (s, e) => RecarregarInicio4X();
            mBtnPendencias4X.Click += (s, e) => AbrirAprovacao4X();
            mTxtBusca4X.TextChanged += AoMudarBusca4X;
            mTxtBusca4X.KeyDown += AoTeclarBusca4X;
            // Invalidating on focus lets DesenharCaixaBusca4X repaint the box with its focused
            // look.
            mTxtBusca4X.Enter += (s, e) => mPnlBusca4X.Invalidate();
            mTxtBusca4X.Leave += AoSairDaBusca4X;
        }

        /// <summary>
        /// Reapplies every translated text. It does nothing before the layer exists. Passing true
        /// to ReconstruirIndice4X rebuilds the tree even when the menu texts, and so the signature,
        /// did not change.
        /// </summary>
        private void VisualPrincipal4X_AtualizarTextos()
        {
            if (!mVisual4XAplicado || mPnlFerramentas4X == null)
            {
                return;
            }
            Text = TextoPrincipal4X("titulo");
            mBtnAtualizar4X.Text = TextoPrincipal4X("atualizar");
            mLblPronto4X.Text = TextoPrincipal4X("pronto");
            DefinirDicaBusca4X();
            // The refresh button's position depends only on the search panel's right edge, so it
            // is recomputed here together with the texts.
            PosicionarBotoesFerramentas4X();
            ReconstruirIndice4X(true);
            AtualizarTextosPaineis4X();
            AtualizarPaineisLocais4X();
            AtualizarCartaoAtualizacao4X();
            mPnlFerramentas4X.Invalidate();
        }

        /// <summary>
        /// Does nothing until the TextBox has a handle. The HandleCreated hook in CriarCaixaBusca4X
        /// covers that earlier case.
        /// </summary>
        private void DefinirDicaBusca4X()
        {
            if (mTxtBusca4X != null && mTxtBusca4X.IsHandleCreated)
            {
                EnviarMensagemTexto4X(mTxtBusca4X.Handle, EM_SETCUEBANNER_4X, new IntPtr(1), TextoPrincipal4X("buscar"));
            }
        }

        private void PosicionarBotoesFerramentas4X()
        {
            int esquerda = mPnlBusca4X.Right + 12;
            mBtnAtualizar4X.Location = new Point(esquerda, 8);
        }

        /// <summary>
        /// Rebuilds the search index from menuStrip1 plus the aliases and stores it even when
        /// unchanged. The tree is rebuilt only when the signature differs or a rebuild is forced.
        /// The return value tells the caller whether the index content changed.
        /// </summary>
        private bool ReconstruirIndice4X(bool forcarAtualizacaoTela)
        {
            List<LANLENOR.Class.ItemBuscaSistema> indice = LANLENOR.Class.IndiceBuscaSistema.ConstruirIndice(menuStrip1, ApelidosBusca4X());
            string assinatura = MontarAssinaturaIndice4X(indice);
            bool mudou = assinatura != mAssinaturaIndice4X;
            mIndice4X = indice;
            mAssinaturaIndice4X = assinatura;
            if (mudou || forcarAtualizacaoTela)
            {
                ReconstruirArvore4X();
            }
            return mudou;
        }

        /// <summary>
        /// Returns the alias dictionary loaded in CarregarRecursosPrincipal4X, which is null before
        /// that method runs.
        /// </summary>
        private IDictionary<string, List<string>> ApelidosBusca4X()
        {
            return mApelidosBusca4X;
        }

        /// <summary>
        /// Builds a string holding each entry's menu item name and text, in index order. For
        /// example, tsmiMoeda with text "Moeda" adds "tsmiMoeda|Moeda;". An entry with no menu item
        /// adds "|text;". Any renamed, re-texted, added, removed or reordered entry changes the
        /// result.
        /// </summary>
        private static string MontarAssinaturaIndice4X(List<LANLENOR.Class.ItemBuscaSistema> indice)
        {
            StringBuilder assinatura = new StringBuilder();
            foreach (LANLENOR.Class.ItemBuscaSistema item in indice)
            {
                assinatura.Append(item.Item != null ? item.Item.Name : string.Empty).Append('|').Append(item.Texto).Append(';');
            }
            return assinatura.ToString();
        }

        /// <summary>
        /// Linear search of the current index for the first entry whose menu item has this Name.
        /// Entries without a menu item are skipped, and null is returned when nothing matches.
        /// </summary>
        private LANLENOR.Class.ItemBuscaSistema LocalizarItem4X(string nomeItem)
        {
            foreach (LANLENOR.Class.ItemBuscaSistema item in mIndice4X)
            {
                if (item.Item != null && item.Item.Name == nomeItem)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Null, unavailable or disabled items are ignored. The result list is hidden first. The
        /// opening is recorded and the local panels refreshed before PerformClick runs the item's
        /// handler, so the recent list is already updated even if that handler opens a modal
        /// window. Errors are shown without an owner form.
        /// </summary>
        private void AbrirItem4X(ToolStripMenuItem item)
        {
            if (item == null || !item.Available || !item.Enabled)
            {
                return;
            }
            try
            {
                OcultarResultadosBusca4X();
                if (DeveRegistrarRecente4X(item))
                {
                    mNavegacao4X.RegistrarAbertura(item.Name);
                    AtualizarPaineisLocais4X();
                }
                item.PerformClick();
            }
            catch (Exception ex)
            {
                LANLENOR.Class.ErroHelper.Mostrar(ex, "frmPrincipal.AbrirItem4X");
            }
        }

        /// <summary>
        /// Walks up the OwnerItem chain from the item itself. Anything at or under tsmiIdioma or
        /// archivoToolStripMenuItem is not recorded as recent. Items without a Name are also
        /// excluded, since recent entries are stored by Name. For example, an item whose chain
        /// reaches tsmiIdioma returns false at that step.
        /// </summary>
        private bool DeveRegistrarRecente4X(ToolStripMenuItem item)
        {
            for (ToolStripItem atual = item; atual != null; atual = atual.OwnerItem)
            {
                if (atual == tsmiIdioma || atual == archivoToolStripMenuItem)
                {
                    return false;
                }
            }
            return !string.IsNullOrEmpty(item.Name);
        }
    }
}
