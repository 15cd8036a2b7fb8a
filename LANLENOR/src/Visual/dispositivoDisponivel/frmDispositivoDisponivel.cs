/*
 * Builds a WPF Fluent ribbon window for a serial command tool entirely in code: a ribbon on top, a
 * status bar at the bottom, and an AvalonDock layout filling the rest. That layout holds an
 * Explorer tree and a device grid on the left, three document tabs in the centre and a serial
 * monitor underneath. The constructor first makes sure a WPF Application and the Fluent theme
 * dictionaries exist, then sizes the window and builds the control tree; each builder stores its
 * main control in a public field. The command editor is an AvalonEdit control whose highlighting
 * is parsed from an embedded XSHD string, and each text change is copied into a TextBox that is
 * never placed in the layout. The static theme flag is shared by all instances, so once one setup
 * pass reaches its end, later windows skip adding the dictionaries.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using System.Windows.Media;
using System.Xml;
using AvalonDock;
using AvalonDock.Layout;
using Fluent;
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.Highlighting;
using ICSharpCode.AvalonEdit.Highlighting.Xshd;
using WpfSeparator = System.Windows.Controls.Separator;
using WpfTreeView = System.Windows.Controls.TreeView;
using WpfTreeViewItem = System.Windows.Controls.TreeViewItem;

namespace LANLENOR.Visual.dispositivoDisponivel
{
    /// <summary>
    /// Janela WPF com Fluent Design.
    /// Ribbon (Inicio/Exibir/Ferramentas/Ajuda),
    /// painel esquerdo com Explorer (TreeView + Dispositivos) e StatusBar.
    /// Abas de documento (Editor de Comando, Resposta, Graficos).
    /// Editor de comando com realce de sintaxe via AvalonEdit.
    /// </summary>
    public class frmDispositivoDisponivel : RibbonWindow
    {
        /// <summary>
        /// Static, so it is shared by every instance of this window; it turns true only after both
        /// dictionary calls return, and nothing resets it.
        /// </summary>
        private static bool _temaFluentCarregado;
        #region Campos de Interface

        /// <summary>
        /// Public controls are assigned by the builder methods during the constructor, so they are
        /// non-null once construction finishes.
        /// </summary>
        public Ribbon ribbonPrincipal;
        public DockingManager dockManager;

        // Explorer (esquerda - WPF TreeView)
        public WpfTreeView tvNavegacao;

        // Dispositivos Disponiveis (tabela) - WinForms DataGridView hospedado em aba Explorer
        public DataGridView dgvDispositivosDisponiveis;

        // Documentos
        public System.Windows.Controls.TextBox txtEditorComando;      // original - espelho invisivel do editor
        /// <summary>
        /// These three are each the whole content of their tab; no wrapper control sits between the
        /// field and the docking element.
        /// </summary>
        public System.Windows.Controls.TextBox txtRespostaSerial;
        public Border pnlAreaGrafico;
        public System.Windows.Controls.TextBox txtMonitorSerial;

        // Editor de codigo com realce (AvalonEdit)
        public TextEditor editorComandoCodigo;

        // Status Bar
        public Fluent.StatusBar statusBarPrincipal;

        #endregion

        // Construtor

        public frmDispositivoDisponivel()
        {
            // Order matters here: Application.Resources must hold the Fluent dictionaries before
            // the Ribbon, StatusBar and buttons are created and styled, and the window properties
            // are set before the content is built.
            GarantirAplicacaoWpfETemaFluent();
            ConfigurarJanela();
            ConstruirInterface();
        }

        // Infraestrutura que garante Application WPF + tema Fluent
        // carregados, mesmo quando esta janela abre cedo na inicializacao
        // (antes de qualquer outra janela Fluent ser criada)

        private static void GarantirAplicacaoWpfETemaFluent()
        {
            // Any exception, including one from creating the Application, is swallowed; if it
            // happens before the flag is set, the next construction tries again.
            try
            {
                // WPF allows one Application per AppDomain, so one is created only when none
                // exists yet; creating it makes it Application.Current, which the resource lookup
                // below depends on.
                if (System.Windows.Application.Current == null)
                {
                    var app = new System.Windows.Application();
                    // With OnExplicitShutdown, closing windows never ends the application; only an
                    // explicit Shutdown call does.
                    app.ShutdownMode = System.Windows.ShutdownMode.OnExplicitShutdown;
                }

                // The Application check runs before this early return, so a later instance still
                // gets an Application if the first one was shut down.
                if (_temaFluentCarregado)
                    return;

                ResourceDictionary resources =
                    System.Windows.Application.Current.Resources;

                // Dictionaries merged later take precedence for duplicate keys, so Generic.xaml
                // entries win over the Light.Cobalt theme where both define the same key.
                AdicionarResourceDictionaryFluentSeNaoExistir(resources,
                    "pack://application:,,,/Fluent;component/Themes/Themes/Light.Cobalt.xaml");
                AdicionarResourceDictionaryFluentSeNaoExistir(resources,
                    "pack://application:,,,/Fluent;component/Themes/Generic.xaml");

                // The helper catches its own failures, so this flag turns true even when a
                // dictionary failed to load, and later instances will not retry it.
                _temaFluentCarregado = true;
            }
            catch (Exception)
            {
                // ignore - a UI continua renderizando sem o tema Fluent em caso de falha
            }
        }

        /// <summary>
        /// Merges one dictionary into the given resources unless a merged dictionary with an equal
        /// Source URI is already there, so running setup again never stacks copies.
        /// </summary>
        private static void AdicionarResourceDictionaryFluentSeNaoExistir(
            ResourceDictionary resources, string packUri)
        {
            // A null resource set or an empty URI is treated as nothing to add rather than as an
            // error.
            if (resources == null || string.IsNullOrEmpty(packUri))
                return;

            try
            {
                // An ill-formed string throws here and is caught below, leaving the resources
                // unchanged.
                var novaUri = new Uri(packUri, UriKind.Absolute);

                foreach (var rd in resources.MergedDictionaries)
                {
                    // Matching is by Uri equality on Source only; a dictionary merged from an
                    // equivalent but differently written URI, or one built in code with no Source,
                    // is not recognised and a second copy is added.
                    if (rd != null && rd.Source != null && rd.Source == novaUri)
                        return;
                }

                // Setting Source loads the XAML at once, so a missing assembly or resource throws
                // here, before anything is added to the collection.
                var novoDict = new ResourceDictionary { Source = novaUri };
                resources.MergedDictionaries.Add(novoDict);
            }
            catch (Exception)
            {
                // ignore - dicionario opcional ausente nao impede a janela
            }
        }

        #region Configuracao

        /// <summary>
        /// Sets fixed window geometry; the minimum size of 900 by 500 stays below the starting 1295
        /// by 717, so the window opens at the start size and can shrink to the minimum.
        /// </summary>
        private void ConfigurarJanela()
        {
            this.Title = "Dispositivo Disponivel";
            this.Width = 1295;
            this.Height = 717;
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            this.MinWidth = 900;
            this.MinHeight = 500;
        }

        private void ConstruirInterface()
        {
            // With LastChildFill only the last child added takes the remaining space, so the
            // docking manager has to be added after the ribbon and the status bar.
            var dock = new DockPanel { LastChildFill = true };

            // 1. Ribbon (topo) - Fluent
            ribbonPrincipal = ConstruirRibbon();
            // Docked children claim space in the order they are added: ribbon first at the top,
            // then the status bar at the bottom.
            DockPanel.SetDock(ribbonPrincipal, Dock.Top);
            dock.Children.Add(ribbonPrincipal);

            // 2. StatusBar (rodape) - Fluent
            statusBarPrincipal = ConstruirStatusBar();
            DockPanel.SetDock(statusBarPrincipal, Dock.Bottom);
            dock.Children.Add(statusBarPrincipal);

            // 3. DockingManager (esquerda Explorer, centro Documentos + Monitor Serial)
            dockManager = ConstruirDockingManager();
            // Gets no Dock setting because, as the last child, it fills whatever the ribbon and
            // status bar leave.
            dock.Children.Add(dockManager);

            this.Content = dock;
        }

        #region Ribbon e StatusBar

        /// <summary>
        /// The tabs appear in the order they are added: Inicio, Exibir, Ferramentas, Ajuda.
        /// </summary>
        private Ribbon ConstruirRibbon()
        {
            var ribbon = new Ribbon();

            ribbon.Tabs.Add(ConstruirAbaInicio());
            ribbon.Tabs.Add(ConstruirAbaExibir());
            ribbon.Tabs.Add(ConstruirAbaFerramentas());
            ribbon.Tabs.Add(ConstruirAbaAjuda());

            return ribbon;
        }

        /// <summary>
        /// Builds the first ribbon tab from four groups of plain buttons; no Click handlers are
        /// attached here, so clicks do nothing until handlers are added to these buttons.
        /// </summary>
        private RibbonTabItem ConstruirAbaInicio()
        {
            var tab = new RibbonTabItem { Header = "Inicio" };

            // Grupo Comando
            var gComando = new RibbonGroupBox { Header = "Comando" };
            gComando.Items.Add(new Fluent.Button { Header = "Novo", SizeDefinition = default(RibbonControlSizeDefinition) });
            gComando.Items.Add(new Fluent.Button { Header = "Abrir" });
            gComando.Items.Add(new Fluent.Button { Header = "Salvar" });
            tab.Groups.Add(gComando);

            // Grupo Execucao
            var gExecucao = new RibbonGroupBox { Header = "Execucao" };
            // Only Executar and Parar get their own foreground brush; the other buttons keep the
            // theme's text colour.
            gExecucao.Items.Add(new Fluent.Button { Header = "Executar", Foreground = System.Windows.Media.Brushes.DarkGreen });
            gExecucao.Items.Add(new Fluent.Button { Header = "Parar", Foreground = System.Windows.Media.Brushes.DarkRed });
            gExecucao.Items.Add(new Fluent.Button { Header = "Limpar" });
            tab.Groups.Add(gExecucao);

            // Grupo Conexao
            var gConexao = new RibbonGroupBox { Header = "Conexao" };
            gConexao.Items.Add(new Fluent.Button { Header = "Conectar" });
            gConexao.Items.Add(new Fluent.Button { Header = "Desconectar" });
            tab.Groups.Add(gConexao);

            // Grupo Analise
            var gAnalise = new RibbonGroupBox { Header = "Analise" };
            gAnalise.Items.Add(new Fluent.Button { Header = "Grafico" });
            tab.Groups.Add(gAnalise);

            return tab;
        }

        /// <summary>
        /// The first two toggles start checked and Graficos starts unchecked; nothing here links
        /// their state to the docking panes.
        /// </summary>
        private RibbonTabItem ConstruirAbaExibir()
        {
            var tab = new RibbonTabItem { Header = "Exibir" };

            var gPaineis = new RibbonGroupBox { Header = "Paineis" };
            gPaineis.Items.Add(new Fluent.ToggleButton { Header = "Navegacao", IsChecked = true });
            gPaineis.Items.Add(new Fluent.ToggleButton { Header = "Monitor Serial", IsChecked = true });
            gPaineis.Items.Add(new Fluent.ToggleButton { Header = "Graficos" });
            tab.Groups.Add(gPaineis);

            return tab;
        }

        private RibbonTabItem ConstruirAbaFerramentas()
        {
            var tab = new RibbonTabItem { Header = "Ferramentas" };

            var gSerial = new RibbonGroupBox { Header = "Porta Serial" };
            gSerial.Items.Add(new Fluent.Button { Header = "Configuracoes" });
            tab.Groups.Add(gSerial);

            var gOpcoes = new RibbonGroupBox { Header = "Opcoes" };
            gOpcoes.Items.Add(new Fluent.Button { Header = "Preferencias" });
            tab.Groups.Add(gOpcoes);

            return tab;
        }

        private RibbonTabItem ConstruirAbaAjuda()
        {
            var tab = new RibbonTabItem { Header = "Ajuda" };

            var gSuporte = new RibbonGroupBox { Header = "Suporte" };
            gSuporte.Items.Add(new Fluent.Button { Header = "Sobre" });
            tab.Groups.Add(gSuporte);

            return tab;
        }

        private Fluent.StatusBar ConstruirStatusBar()
        {
            // The background is an opaque RGB colour and the text colour WhiteSmoke, so every item
            // shown in the bar uses light text on that fill.
            var sb = new Fluent.StatusBar
            {
                Background = new System.Windows.Media.SolidColorBrush(
                    System.Windows.Media.Color.FromRgb(0, 122, 204)),
                Foreground = System.Windows.Media.Brushes.WhiteSmoke
            };

            // No field keeps these items, so code that updates them has to go through Items by
            // position: connection state at 0, port at 2, baud rate at 4, general status at 6,
            // with separators at the odd indexes.
            sb.Items.Add(new Fluent.StatusBarItem { Content = "Desconectado" });
            sb.Items.Add(new WpfSeparator());
            sb.Items.Add(new Fluent.StatusBarItem { Content = "COM: -" });
            sb.Items.Add(new WpfSeparator());
            sb.Items.Add(new Fluent.StatusBarItem { Content = "Baud: -" });
            sb.Items.Add(new WpfSeparator());
            sb.Items.Add(new Fluent.StatusBarItem { Content = "Pronto" });

            return sb;
        }

        #endregion

        #region Docking

        /// <summary>
        /// Builds the docking layout tree: a horizontal root panel with the left tool pane, then a
        /// vertical panel holding the document pane above the monitor pane, set as the manager's
        /// Layout.
        /// </summary>
        private DockingManager ConstruirDockingManager()
        {
            var dm = new DockingManager();

            // RootPanel: Explorer (esquerda) + Documentos/Monitor (direita)
            var root = new LayoutRoot();

            var horizontalPanel = new LayoutPanel { Orientation = System.Windows.Controls.Orientation.Horizontal };

            // === Explorer (ESQUERDA) ===
            var anchorablesPaneEsquerda = new LayoutAnchorablePane { DockWidth = new System.Windows.GridLength(240) };
            // Both anchorables share one pane, so they appear as tabs of a single 240-unit-wide
            // column, with Explorer added first.
            anchorablesPaneEsquerda.Children.Add(ConstruirAbaExplorer());
            anchorablesPaneEsquerda.Children.Add(ConstruirAbaDispositivos());
            horizontalPanel.Children.Add(anchorablesPaneEsquerda);

            // === Documentos + Monitor Serial (CENTRO / PARTE BAIXO) ===
            var verticalPanel = new LayoutPanel { Orientation = System.Windows.Controls.Orientation.Vertical };

            // The three documents become tabs of one pane, in the order editor, response, charts.
            var documentPane = new LayoutDocumentPane();
            documentPane.Children.Add(ConstruirDocumentoEditor());
            documentPane.Children.Add(ConstruirDocumentoResposta());
            documentPane.Children.Add(ConstruirDocumentoGraficos());
            verticalPanel.Children.Add(documentPane);

            // The monitor pane is added after the document pane in a vertical panel, so it sits
            // below the documents at a height of 200.
            var anchorablesPanePainel = new LayoutAnchorablePane { DockHeight = new System.Windows.GridLength(200) };
            anchorablesPanePainel.Children.Add(ConstruirAnchorableMonitorSerial());
            verticalPanel.Children.Add(anchorablesPanePainel);

            horizontalPanel.Children.Add(verticalPanel);
            // Assigning Layout last hands the complete tree to the manager in one step.
            root.RootPanel = horizontalPanel;
            dm.Layout = root;

            return dm;
        }

        // Aba: Explorer (WPF TreeView)

        private LayoutAnchorable ConstruirAbaExplorer()
        {
            // Builds a flat tree of four top-level nodes with no children and no selection
            // handlers; tvNavegacao is the handle for filling them.
            tvNavegacao = new WpfTreeView
            {
                BorderThickness = new System.Windows.Thickness(0)
            };

            tvNavegacao.Items.Add(new WpfTreeViewItem { Header = "Comandos" });
            tvNavegacao.Items.Add(new WpfTreeViewItem { Header = "Historico" });
            tvNavegacao.Items.Add(new WpfTreeViewItem { Header = "Dispositivos" });
            tvNavegacao.Items.Add(new WpfTreeViewItem { Header = "Sessoes Seriais" });

            // CanClose and CanHide false keep the user from removing the Explorer through the
            // docking menus.
            var aba = new LayoutAnchorable
            {
                Title = "Explorer",
                CanClose = false,
                CanHide = false,
                Content = tvNavegacao
            };

            return aba;
        }

        // Aba: Dispositivos Disponiveis (DataGridView em WindowsFormsHost)

        private LayoutAnchorable ConstruirAbaDispositivos()
        {
            // Dock Fill makes the grid fill the WindowsFormsHost, which in turn fills the
            // anchorable.
            dgvDispositivosDisponiveis = new DataGridView
            {
                Dock = System.Windows.Forms.DockStyle.Fill,
                BackgroundColor = System.Drawing.SystemColors.Window,
                ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize
            };
            // Only rows created from the template after this point get height 23.
            dgvDispositivosDisponiveis.RowTemplate.Height = 23;

            // The grid is a Windows Forms control, so it needs a WindowsFormsHost to live inside
            // the WPF layout; like any hosted HWND it draws above overlapping WPF content.
            var host = new WindowsFormsHost
            {
                Child = dgvDispositivosDisponiveis
            };

            // Same non-removable settings as the Explorer tab, so the Devices tab also can't be
            // closed or hidden.
            var aba = new LayoutAnchorable
            {
                Title = "Dispositivos",
                CanClose = false,
                CanHide = false,
                Content = host
            };

            return aba;
        }

        #endregion

        #region Conteudo das Paginas (WPF)

        /// <summary>
        /// txtEditorComando must exist before the sync call below, because the handler captures it;
        /// only the AvalonEdit editor becomes tab content, so the TextBox never appears on screen.
        /// </summary>
        private LayoutDocument ConstruirDocumentoEditor()
        {
            // Editor original (TextBox) - mantido como espelho invisivel do editor de codigo
            txtEditorComando = new System.Windows.Controls.TextBox
            {
                AcceptsReturn = true,
                AcceptsTab = true,
                TextWrapping = System.Windows.TextWrapping.NoWrap,
                VerticalScrollBarVisibility = System.Windows.Controls.ScrollBarVisibility.Auto,
                HorizontalScrollBarVisibility = System.Windows.Controls.ScrollBarVisibility.Auto,
                FontFamily = new System.Windows.Media.FontFamily("Consolas"),
                FontSize = 13,
                Background = new System.Windows.Media.SolidColorBrush(
                    System.Windows.Media.Color.FromRgb(30, 30, 30)),
                Foreground = System.Windows.Media.Brushes.Gainsboro,
                BorderThickness = new System.Windows.Thickness(0)
            };

            // Editor com realce de sintaxe (AvalonEdit)
            editorComandoCodigo = ConstruirEditorCodigo();

            // Espelha o texto do editor AvalonEdit no TextBox original
            SincronizarEditorComTextBoxOriginal(editorComandoCodigo, txtEditorComando);

            // The editor tab has no CanHide setting because it is a document; CanClose false keeps
            // it open.
            var aba = new LayoutDocument
            {
                Title = "Editor de Comando",
                CanClose = false,
                Content = editorComandoCodigo
            };

            return aba;
        }

        /// <summary>
        /// Options, dark colours and highlighting are applied in that order to a fresh editor; a
        /// highlighting failure leaves an editor that works but has no colouring.
        /// </summary>
        private TextEditor ConstruirEditorCodigo()
        {
            var editor = new TextEditor
            {
                ShowLineNumbers = true,
                FontFamily = new System.Windows.Media.FontFamily("Consolas"),
                FontSize = 13,
                WordWrap = false,
                HorizontalScrollBarVisibility = System.Windows.Controls.ScrollBarVisibility.Auto,
                VerticalScrollBarVisibility = System.Windows.Controls.ScrollBarVisibility.Auto
            };

            ConfigurarOpcoesEditorCodigo(editor);
            AplicarTemaEscuroEditorCodigo(editor);
            AplicarRealceSintaxeEditorCodigo(editor);

            return editor;
        }

        /// <summary>
        /// Turns on line highlight and whole-line cut/copy, turns off hyperlinks and whitespace
        /// markers, and sets indentation.
        /// </summary>
        private void ConfigurarOpcoesEditorCodigo(TextEditor editor)
        {
            editor.Options.HighlightCurrentLine = true;
            // With four-unit indentation, pressing Tab inserts spaces up to the next multiple of
            // four: at column 2 it inserts two spaces.
            editor.Options.ConvertTabsToSpaces = true;
            editor.Options.IndentationSize = 4;
            editor.Options.EnableHyperlinks = false;
            editor.Options.EnableEmailHyperlinks = false;
            editor.Options.ShowSpaces = false;
            editor.Options.ShowTabs = false;
            editor.Options.ShowEndOfLine = false;
            // With no selection, Ctrl+C or Ctrl+X acts on the whole current line.
            editor.Options.CutCopyWholeLine = true;
            editor.Options.AllowScrollBelowDocument = true;
        }

        /// <summary>
        /// Sets brushes on the editor and its TextArea; the current-line and selection brushes use
        /// an alpha channel, so text behind them stays visible.
        /// </summary>
        private void AplicarTemaEscuroEditorCodigo(TextEditor editor)
        {
            // Same RGB fill as the response and monitor TextBoxes, so all dark panes match.
            editor.Background = new System.Windows.Media.SolidColorBrush(
                System.Windows.Media.Color.FromRgb(30, 30, 30));

            editor.Foreground = new System.Windows.Media.SolidColorBrush(
                System.Windows.Media.Color.FromRgb(220, 220, 220));

            editor.LineNumbersForeground = new System.Windows.Media.SolidColorBrush(
                System.Windows.Media.Color.FromRgb(133, 133, 133));

            editor.BorderThickness = new System.Windows.Thickness(0);
            editor.Padding = new System.Windows.Thickness(6, 4, 6, 4);

            // Linha atual do cursor
            editor.TextArea.TextView.CurrentLineBackground = new System.Windows.Media.SolidColorBrush(
                System.Windows.Media.Color.FromArgb(60, 80, 110, 160));

            // The current-line border is a 1-unit pen whose colour has alpha 120 of 255, a little
            // under half opaque, while the line fill above uses alpha 60, about a quarter.
            editor.TextArea.TextView.CurrentLineBorder = new System.Windows.Media.Pen(
                new System.Windows.Media.SolidColorBrush(
                    System.Windows.Media.Color.FromArgb(120, 90, 130, 180)),
                1);

            // Cursor e selecao
            editor.TextArea.Caret.CaretBrush = new System.Windows.Media.SolidColorBrush(
                System.Windows.Media.Color.FromRgb(230, 230, 230));

            editor.TextArea.SelectionBrush = new System.Windows.Media.SolidColorBrush(
                System.Windows.Media.Color.FromArgb(120, 38, 79, 120));

            // With no selection foreground, selected text keeps its highlighting colours and only
            // the background changes.
            editor.TextArea.SelectionForeground = null;
            editor.TextArea.SelectionBorder = null;
        }

        /// <summary>
        /// Highlighting is optional: a null definition or any exception leaves SyntaxHighlighting
        /// unset, with plain text.
        /// </summary>
        private void AplicarRealceSintaxeEditorCodigo(TextEditor editor)
        {
            try
            {
                IHighlightingDefinition definicao = ObterDefinicaoRealceComandos();

                if (definicao != null)
                    editor.SyntaxHighlighting = definicao;
            }
            catch (Exception)
            {
                // ignore - realce e opcional; editor funciona sem ele
            }
        }

        // Cria a definicao de realce de comandos:
        // comentarios, strings, numeros, comandos AT, keywords e parametros
        private IHighlightingDefinition ObterDefinicaoRealceComandos()
        {
            const string xshd = @"<?xml version=""1.0""?>
<SyntaxDefinition name=""Comandos"" xmlns=""http://icsharpcode.net/sharpdevelop/syntaxdefinition/2008"">
    <Color name=""Comentario""  foreground=""#6A9955"" />
    <Color name=""String""      foreground=""#CE9178"" />
    <Color name=""Numero""      foreground=""#B5CEA8"" />
    <Color name=""Comando""     foreground=""#569CD6"" fontWeight=""bold"" />
    <Color name=""Parametro""   foreground=""#9CDCFE"" />
    <Color name=""Operador""    foreground=""#D4D4D4"" />
    <Color name=""Booleano""    foreground=""#C586C0"" fontWeight=""bold"" />

    <RuleSet ignoreCase=""true"">
        <!-- Comentarios -->
        <Span color=""Comentario"" begin=""//"" />
        <Span color=""Comentario"" begin=""#"" />
        <Span color=""Comentario"" multiline=""true"" begin=""/\*"" end=""\*/"" />

        <!-- Strings -->
        <Span color=""String"">
            <Begin>""</Begin>
            <End>""</End>
            <RuleSet>
                <Span begin=""\\"" end="".""/>
            </RuleSet>
        </Span>
        <Span color=""String"">
            <Begin>'</Begin>
            <End>'</End>
        </Span>

        <!-- Comandos AT (ex: AT+CMGR, AT+CSQ) -->
        <Rule color=""Comando"">
            \bAT(\+[A-Z0-9]+)?\b
        </Rule>

        <!-- Palavras-chave de comando -->
        <Keywords color=""Comando"">
            <Word>CONNECT</Word>
            <Word>DISCONNECT</Word>
            <Word>SEND</Word>
            <Word>RECV</Word>
            <Word>READ</Word>
            <Word>WRITE</Word>
            <Word>OPEN</Word>
            <Word>CLOSE</Word>
            <Word>SET</Word>
            <Word>GET</Word>
            <Word>RUN</Word>
            <Word>EXEC</Word>
            <Word>START</Word>
            <Word>STOP</Word>
            <Word>WAIT</Word>
            <Word>DELAY</Word>
            <Word>RESET</Word>
            <Word>CONFIG</Word>
            <Word>STATUS</Word>
            <Word>PING</Word>
            <Word>QUIT</Word>
            <Word>EXIT</Word>
            <Word>IF</Word>
            <Word>THEN</Word>
            <Word>ELSE</Word>
            <Word>END</Word>
            <Word>FOR</Word>
            <Word>WHILE</Word>
            <Word>DO</Word>
            <Word>LOOP</Word>
            <Word>RETURN</Word>
            <Word>PRINT</Word>
            <Word>LOG</Word>
        </Keywords>

        <!-- Parametros / flags -->
        <Keywords color=""Parametro"">
            <Word>BAUD</Word>
            <Word>PORT</Word>
            <Word>COM</Word>
            <Word>TIMEOUT</Word>
            <Word>RETRY</Word>
            <Word>MODE</Word>
            <Word>PARITY</Word>
            <Word>DATABITS</Word>
            <Word>STOPBITS</Word>
            <Word>HANDSHAKE</Word>
            <Word>DTR</Word>
            <Word>RTS</Word>
        </Keywords>

        <!-- Booleanos / constantes -->
        <Keywords color=""Booleano"">
            <Word>TRUE</Word>
            <Word>FALSE</Word>
            <Word>ON</Word>
            <Word>OFF</Word>
            <Word>NULL</Word>
            <Word>OK</Word>
            <Word>ERROR</Word>
            <Word>YES</Word>
            <Word>NO</Word>
        </Keywords>

        <!-- Numeros (decimais e hexadecimais) -->
        <Rule color=""Numero"">
            \b(0x[0-9A-Fa-f]+|[0-9]+(\.[0-9]+)?)\b
        </Rule>

        <!-- Operadores -->
        <Rule color=""Operador"">
            [=+\-*/%&amp;|^~!&lt;&gt;]
        </Rule>
    </RuleSet>
</SyntaxDefinition>";

            // The string is parsed again on every call, and the result is not registered by name
            // with the HighlightingManager.
            using (var reader = new StringReader(xshd))
            using (var xmlReader = XmlReader.Create(reader))
            {
                // The manager only resolves references to other definitions; malformed XSHD throws
                // here, and the caller catches it.
                return HighlightingLoader.Load(xmlReader, HighlightingManager.Instance);
            }
        }

        /// <summary>
        /// Copies the editor's text into the hidden TextBox on each change, so
        /// txtEditorComando.Text matches the editor's text after every edit.
        /// </summary>
        private void SincronizarEditorComTextBoxOriginal(TextEditor editor, System.Windows.Controls.TextBox textBoxOriginal)
        {
            // With a null argument no handler is attached and the mirror is never updated.
            if (editor == null || textBoxOriginal == null)
                return;

            // The handler runs once per edit and copies the whole document each time: typing "AT"
            // fires twice, leaving "A" and then "AT" in the TextBox.
            editor.TextChanged += (s, e) =>
            {
                try
                {
                    // Writing into the TextBox never touches the editor, so no change loops back.
                    textBoxOriginal.Text = editor.Text;
                }
                catch (Exception)
                {
                    // ignore - espelho invisivel, apenas mantem o TextBox original em sincronia
                }
            };
        }

        /// <summary>
        /// The response pane is read-only with no wrapping, so long lines scroll horizontally.
        /// </summary>
        private LayoutDocument ConstruirDocumentoResposta()
        {
            // Same font and colours as the hidden editor mirror; AcceptsReturn isn't needed
            // because the text is read-only.
            txtRespostaSerial = new System.Windows.Controls.TextBox
            {
                IsReadOnly = true,
                TextWrapping = System.Windows.TextWrapping.NoWrap,
                VerticalScrollBarVisibility = System.Windows.Controls.ScrollBarVisibility.Auto,
                HorizontalScrollBarVisibility = System.Windows.Controls.ScrollBarVisibility.Auto,
                FontFamily = new System.Windows.Media.FontFamily("Consolas"),
                FontSize = 13,
                Background = new System.Windows.Media.SolidColorBrush(
                    System.Windows.Media.Color.FromRgb(30, 30, 30)),
                Foreground = System.Windows.Media.Brushes.Gainsboro,
                BorderThickness = new System.Windows.Thickness(0)
            };

            var aba = new LayoutDocument
            {
                Title = "Resposta",
                CanClose = false,
                Content = txtRespostaSerial
            };

            return aba;
        }

        /// <summary>
        /// The chart tab's Border is created without a Child; pnlAreaGrafico is the handle to that
        /// area.
        /// </summary>
        private LayoutDocument ConstruirDocumentoGraficos()
        {
            // The light background and gray border set this tab apart from the dark text tabs.
            pnlAreaGrafico = new Border
            {
                Background = new System.Windows.Media.SolidColorBrush(
                    System.Windows.Media.Color.FromRgb(245, 245, 245)),
                BorderBrush = System.Windows.Media.Brushes.LightGray,
                BorderThickness = new System.Windows.Thickness(1)
            };

            var aba = new LayoutDocument
            {
                Title = "Analise Grafica",
                CanClose = false,
                Content = pnlAreaGrafico
            };

            return aba;
        }

        /// <summary>
        /// Builds the serial monitor tool pane, fixed at the bottom with the same non-removable
        /// settings as the left panes.
        /// </summary>
        private LayoutAnchorable ConstruirAnchorableMonitorSerial()
        {
            // Wrapping is on, so long lines break instead of scrolling sideways, and the vertical
            // scrollbar is always shown, even when the text fits.
            txtMonitorSerial = new System.Windows.Controls.TextBox
            {
                IsReadOnly = true,
                AcceptsReturn = true,
                TextWrapping = System.Windows.TextWrapping.Wrap,
                VerticalScrollBarVisibility = System.Windows.Controls.ScrollBarVisibility.Visible,
                FontFamily = new System.Windows.Media.FontFamily("Consolas"),
                FontSize = 12,
                Background = new System.Windows.Media.SolidColorBrush(
                    System.Windows.Media.Color.FromRgb(30, 30, 30)),
                Foreground = System.Windows.Media.Brushes.Gainsboro,
                BorderThickness = new System.Windows.Thickness(1)
            };

            // Returned to the bottom pane built in the docking layout above the editor tabs.
            var aba = new LayoutAnchorable
            {
                Title = "Monitor Porta Serial",
                CanClose = false,
                CanHide = false,
                Content = txtMonitorSerial
            };

            return aba;
        }

        #endregion

        #endregion
    }
}
