/*
 * Holds the state of the setup screen and runs its loading and selection. CarregarAsync queries
 * the setups on a worker thread through Consultar. It drops the result if the form closed or a
 * newer load started, and otherwise rebuilds the list. Selecting a setup runs SelecionarAsync,
 * which fills the card at once and then loads the setup's items, from a per-setup cache or from
 * mFonte. The two generation counters make late results from earlier requests harmless. When
 * ChildFormOpacity puts the form in ModoApoio, Escolher and Devolver raise ClientSelected with the
 * chosen setup and close the form with OK.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using LANLENOR.Class;
using LANLENOR.GetSetManagement;

namespace LANLENOR {
   [DesignerCategory("Code")]
   public partial class frmSetupDispositivo : Form, IFormularioTraduzivel {
      private SetupDispositivo mAtual;
      /// <summary>
      /// Holds a setup chosen by double-click or Enter whose items were not loaded yet;
      /// SelecionarAsync hands it back once they arrive.
      /// </summary>
      private SetupDispositivo mEscolhaPendente;
      /// <summary>
      /// Each list load and each item selection takes a new number, and an async result is used
      /// only if its number is still the latest.
      /// </summary>
      private int mGeracaoLista;
      private int mGeracaoItens;
      private bool mFechando, mOcupado, mPermissaoPronta;
      private double mChildFormOpacity;
      private const int ESPACO = 10, MARGEM_FICHA = 16, ALTURA_TITULO = 46, ALTURA_CAMPOS = 70, ALTURA_DADOS = 52, ALTURA_CAMPO = 28, LARGURA_TIPO = 130;
      private const int ALTURA_ABA = 36, ALTURA_BUSCA = 42;
      private Estilo4X mEstilo;
      private ToolTip mDica;
      private PainelEstilo4X pnlFicha, pnlEspacoFicha;
      private SplitContainer splCorpo;
      private PainelEstilo4X pnlCartaoParametros, pnlAbaParametros, pnlBuscaParametros, pnlCartaoLista;
      private MolduraCampos4X mMolduraFicha;
      private Image mIconeSetup;
      private GridParametros mGrid;
      private GradeParametros4X mGrade;
      private BarraComandos4X mBarra;

      public event EventHandler<ClientSelectedEventArgs> ClientSelected;
      /// <summary>
      /// Any value above zero switches the form to ModoApoio, and the setter then also hides the
      /// taskbar entry and the minimize box. Set it before showing the form, because AplicarModo
      /// reads the mode in OnLoad.
      /// </summary>
      public double ChildFormOpacity {
         get => mChildFormOpacity;
         set { mChildFormOpacity = value; ShowInTaskbar = !ModoApoio; MinimizeBox = !ModoApoio; }
      }
      /// <summary>
      /// Restricts the load to one type and, when set, to active setups that are not deleted; in
      /// ModoApoio it also names the type in the titles.
      /// </summary>
      public int? FiltroTipo { get; set; }

      private readonly IFonteSetupDispositivo mFonte = classTblSetupDispositivo.Criar();
      private readonly PermissaoSetup mPermissao = new PermissaoSetup();
      /// <summary>
      /// Cache of items per setup id, emptied on each reload.
      /// </summary>
      private readonly Dictionary<int, List<ItemSetupDispositivo>> mItensPorSetup = new Dictionary<int, List<ItemSetupDispositivo>>();
      private readonly Dictionary<int, Color> mCorPorSetup = new Dictionary<int, Color>();
      private List<SetupDispositivo> mSetups = new List<SetupDispositivo>();
      /// <summary>
      /// Keys compare without regard to case.
      /// </summary>
      private readonly Dictionary<string, JToken> mValoresAtuais = new Dictionary<string, JToken>(StringComparer.OrdinalIgnoreCase);
      private readonly TextBox txtTipo = new TextBox(), txtIdSetup = new TextBox(), txtNome = new TextBox();
      private readonly TextBox txtComentario = new TextBox(), txtBuscarParametro = new TextBox();
      private readonly ComboBox cboCategoria = new ComboBox();
      private readonly DataGridView dgvParametros = new DataGridView(), dgvDatos = new DataGridView();
      private readonly TextBox txt_buscar = new TextBox();
      private readonly ToolStrip toolStrip1 = new ToolStrip();
      private readonly ToolStripProgressBar toolStripProgressBar = new ToolStripProgressBar();
      private readonly ToolStripLabel toolStripLabel = new ToolStripLabel();
      private readonly ToolStripSeparator toolStripSeparator1 = new ToolStripSeparator();
      private readonly ToolStripSeparator toolStripSeparator2 = new ToolStripSeparator();
      private readonly ToolStripLabel tslId = new ToolStripLabel(), tslTotalResultado = new ToolStripLabel();
      private readonly ToolStripButton tsbSair = new ToolStripButton(), tsbAlterar = new ToolStripButton();
      private readonly ToolStripButton tsbExcluir = new ToolStripButton(), tsbExcluirPerm = new ToolStripButton();
      private readonly ToolStripButton tsbRecuperarExcluido = new ToolStripButton(), tsbAtualizar = new ToolStripButton(), tsbClear = new ToolStripButton();
      private readonly List<ToolStripItem> mItensQueGravam = new List<ToolStripItem>();

      public frmSetupDispositivo() { MontarLayout(); }

      private bool ModoApoio => ChildFormOpacity > 0;
      private bool TelaAtiva => !mFechando && !IsDisposed;

      protected override void OnLoad(EventArgs e) {
         base.OnLoad(e);
         Executar(AplicarModo, nameof(AplicarModo));
         Executar(AplicarIdioma, nameof(AplicarIdioma));
         Executar(LimparFicha, nameof(LimparFicha));
      }
      /// <summary>
      /// Splitting the height waits for OnShown, when the split has its real size; the first load
      /// starts after that.
      /// </summary>
      protected override async void OnShown(EventArgs e) { base.OnShown(e); Executar(DividirAltura, nameof(DividirAltura)); await CarregarAsync(); }
      /// <summary>
      /// base raises FormClosing first, so e.Cancel already reflects every handler, and mFechando
      /// is set only if the close goes ahead.
      /// </summary>
      protected override void OnFormClosing(FormClosingEventArgs e) { base.OnFormClosing(e); mFechando = !e.Cancel; }

      /// <summary>
      /// Ctrl+F goes to the parameter search when focus is inside the parameter card but not
      /// already in that box. Otherwise, including a second Ctrl+F from there, it goes to the list
      /// search with its text selected. Escape closes the form only in ModoApoio.
      /// </summary>
      protected override bool ProcessCmdKey(ref Message msg, Keys keyData) {
         if (keyData == (Keys.F | Keys.Control)) {
            if (pnlCartaoParametros.ContainsFocus && !txtBuscarParametro.Focused) mGrade.FocarBusca();
            else { txt_buscar.Focus(); txt_buscar.SelectAll(); }
            return true;
         }
         if (keyData == Keys.Escape && ModoApoio) { Close(); return true; }
         return base.ProcessCmdKey(ref msg, keyData);
      }

      private async Task CarregarAsync() {
         int geracao = ++mGeracaoLista;
         MostrarProgresso(0);
         try {
            var resultado = await Task.Run(() => Consultar());
            // A stale result, from a closing form or an older load, is dropped without touching
            // the screen.
            if (!TelaAtiva || geracao != mGeracaoLista) return;
            mItensPorSetup.Clear(); mCorPorSetup.Clear();
            foreach (var cor in resultado.Cores) mCorPorSetup[cor.Key] = cor.Value;
            // After the first successful load, the write buttons may be shown.
            mPermissaoPronta = true;
            mSetups = resultado.Setups;
            PreencherLista();
         } catch (Exception ex) {
            if (TelaAtiva) ErroHelper.Mostrar(ex, $"{nameof(frmSetupDispositivo)}.{nameof(CarregarAsync)}", this);
         } finally { if (TelaAtiva && geracao == mGeracaoLista) MostrarProgresso(100); }
      }
      /// <summary>
      /// Runs on a worker thread and touches no control. LinhaVisivel receives the number of setups
      /// accepted so far and returns the row color.
      /// </summary>
      private ResultadoDaCarga Consultar() {
         ResultadoDaCarga resultado = new ResultadoDaCarga();
         if (!ModoApoio) mPermissao.Botoes(gv.GlobalVariables.g_IdAreaAcesso);
         foreach (SetupDispositivo setup in mFonte.Listar()) {
            if (FiltroTipo.HasValue && (setup.Tipo != FiltroTipo.Value || setup.Excluido || !setup.Ativo)) continue;
            if (mPermissao.LinhaVisivel(setup, resultado.Setups.Count, out Color cor)) {
               if (!ModoApoio) mPermissao.Botoes(setup.IdAreaAcesso);
               resultado.Cores[setup.Id] = cor; resultado.Setups.Add(setup);
            }
         }
         return resultado;
      }
      /// <summary>
      /// mAtual and the card change at once, and the items arrive afterwards. If another selection
      /// starts in the meantime, its higher generation makes this call stop when its query returns
      /// null.
      /// </summary>
      private async Task SelecionarAsync(SetupDispositivo setup) {
         mAtual = setup;
         PreencherFicha();
         AtualizarBotoes();
         int geracao = ++mGeracaoItens;
         if (setup == null) { MostrarParametros(null); return; }
         if (!mItensPorSetup.TryGetValue(setup.Id, out var itens)) {
            itens = await ConsultarItensAsync(setup, geracao);
            if (itens == null) return;
         }
         // Items are copied into the setup, so Escolher can tell a loaded setup by comparing
         // counts with the cache.
         setup.Itens.Clear();
         setup.Itens.AddRange(itens);
         MostrarParametros(setup);
         if (ReferenceEquals(mEscolhaPendente, setup)) Devolver(setup);
      }
      /// <summary>
      /// Caches the items even when the selection has moved on, so selecting that setup again needs
      /// no query, but returns them only for the current generation. Errors are reported only for
      /// the current selection.
      /// </summary>
      private async Task<List<ItemSetupDispositivo>> ConsultarItensAsync(SetupDispositivo setup, int geracao) {
         MostrarProgresso(40);
         try {
            List<ItemSetupDispositivo> itens = await Task.Run(() => mFonte.Itens(setup.Id));
            if (!TelaAtiva) return null;
            mItensPorSetup[setup.Id] = itens;
            return geracao == mGeracaoItens ? itens : null;
         } catch (Exception ex) {
            if (TelaAtiva && geracao == mGeracaoItens) {
               mEscolhaPendente = null;
               MostrarParametros(null);
               ErroHelper.Mostrar(ex, $"{nameof(frmSetupDispositivo)}.{nameof(ConsultarItensAsync)}", this);
            }
            return null;
         } finally { if (TelaAtiva && geracao == mGeracaoItens) MostrarProgresso(100); }
      }
      /// <summary>
      /// Values are taken only from items with TemValor, and technical parameters stay hidden
      /// unless PermissaoDadosTecnicos4X.Pode allows them. Values are set after Montar builds the
      /// rows, and MarcarSemValor and the filter come last because they work on those rows.
      /// </summary>
      private void MostrarParametros(SetupDispositivo setup) {
         mValoresAtuais.Clear();
         if (setup == null) {
            mGrid.Montar(new CatalogoDispositivo()); cboCategoria.Items.Clear();
            mGrade.AtualizarTextos(); pnlAbaParametros.Invalidate();
            return;
         }
         foreach (ItemSetupDispositivo item in setup.Itens) if (item.TemValor) mValoresAtuais[item.Chave] = item.Valor;
         CatalogoDispositivo catalogo = setup.MontarCatalogo();
         Func<ParametroCatalogo, bool> visivel = p => !p.Tecnico || PermissaoDadosTecnicos4X.Pode();
         mGrid.Montar(catalogo, visivel);
         ConfiguracaoDispositivoTela.PreencherCategorias(cboCategoria, catalogo, catalogo.Parametros.FindAll(p => visivel(p)));
         foreach (KeyValuePair<string, JToken> das in mValoresAtuais) mGrid.DefinirValorDispositivo(das.Key, das.Value);
         MarcarSemValor();
         FiltrarParametros();
         mGrade.AtualizarTextos(); pnlAbaParametros.Invalidate();
      }
      /// <summary>
      /// Does nothing outside ModoApoio. If the items are cached and already copied into the setup,
      /// the setup is returned at once; otherwise it waits in mEscolhaPendente until
      /// SelecionarAsync finishes loading it.
      /// </summary>
      private void Escolher(SetupDispositivo setup) {
         if (!ModoApoio || setup == null) return;
         if (mItensPorSetup.TryGetValue(setup.Id, out var itens) && setup.Itens.Count == itens.Count) Devolver(setup);
         else mEscolhaPendente = setup;
      }
      private void Devolver(SetupDispositivo setup) {
         mEscolhaPendente = null;
         OnClientSelected(new ClientSelectedEventArgs(setup));
         DialogResult = DialogResult.OK;
         Close();
      }
      protected virtual void OnClientSelected(ClientSelectedEventArgs e) => ClientSelected?.Invoke(this, e);

      public class ClientSelectedEventArgs : EventArgs {
         public ClientSelectedEventArgs(SetupDispositivo setup) { Setup = setup; }
         public SetupDispositivo Setup { get; private set; }
      }

      /// <summary>
      /// Filled on the worker thread and handed as a whole to the UI thread.
      /// </summary>
      private sealed class ResultadoDaCarga {
         public readonly List<SetupDispositivo> Setups = new List<SetupDispositivo>();
         public readonly Dictionary<int, Color> Cores = new Dictionary<int, Color>();
      }
   }
}
