/*
 * Tests the main window end to end against the test database. Each test opens it through Abrir,
 * which applies the shared SessaoTeste fixture and waits for the window's first pending-items
 * load. The tests then drive menus, the navigation tree, the search box and shortcut keys by
 * reflection on private fields and protected handlers. JanelasAbertasPor is the common probe: a
 * timer started before the action records and closes every new visible form, so modal screens do
 * not block the test. Dispose closes any main window left open before the next test runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using LANLENOR.Class;
using LANLENOR.Tests.Infra;
using LANLENOR.Visual;
using Npgsql;
using Xunit;

namespace LANLENOR.Tests.P1
{
    /// <summary>
    /// xUnit shares one SessaoTeste across the tests of this class, builds a new instance for each
    /// test and calls Dispose after each one.
    /// </summary>
    public class PrincipalTests : IClassFixture<SessaoTeste>, IDisposable
    {
        // Items that open no window: they end or restart the program, reload the session or switch
        // the language (their own tests below), or start 4XCAD, a separate program.
        private static readonly string[] SemJanela =
        {
            "tsmiSairTelaPrincipal", "tsmiTrocarUsuario", "cambiToolStripMenuItem", "tsmiRenovarSessao", "tsmi4XCAD"
        };

        /// <summary>
        /// The fixture whose ids, login and connection strings the tests use for their database
        /// checks.
        /// </summary>
        private readonly SessaoTeste mSessao;

        public PrincipalTests(SessaoTeste sessao) { mSessao = sessao; }

        /// <summary>
        /// Closes the main windows a test left open as the user does: their closing handlers stop
        /// the network poll and the other loops that a plain Dispose leaves running.
        /// </summary>
        public void Dispose() => FecharPrincipais();

        /// <summary>
        /// The open forms are copied with ToList first, because closing a shown form removes it
        /// from Application.OpenForms, and changing that collection while enumerating it would
        /// throw.
        /// </summary>
        internal static void FecharPrincipais()
        {
            foreach (frmPrincipal principal in Application.OpenForms.OfType<frmPrincipal>().ToList())
                principal.Close();
        }

        /// <summary>
        /// Reads a private instance field of frmPrincipal by name. A wrong name makes GetField
        /// return null and the call throw NullReferenceException; a wrong T throws
        /// InvalidCastException.
        /// </summary>
        internal static T Campo<T>(frmPrincipal principal, string nome)
            => (T)typeof(frmPrincipal).GetField(nome, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(principal);

        /// <summary>
        /// Invokes Control's protected OnKeyDown directly, so the control's KeyDown handlers run
        /// without focus or a real keyboard message.
        /// </summary>
        private static void Tecla(Control controle, Keys tecla)
            => typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(controle, new object[] { new KeyEventArgs(tecla) });

        /// <summary>
        /// Opens the main window as the login does once the session is loaded (modal there, shown
        /// here), the version row's state as the login reads it.
        /// </summary>
        internal static frmPrincipal Abrir(SessaoTeste sessao)
        {
            sessao.Aplicar();
            gv.GlobalVariables.g_EstadoDesenvolvimento = "Beta";
            var principal = new frmPrincipal();
            principal.Show();
            // Waits until mPendenciasAtualizadasEm4X gets a value, so the test starts only after
            // that startup work. The assertion fails if Dialogos.Esperar reports that the wait ran
            // out.
            Assert.True(Dialogos.Esperar(() => Campo<DateTime?>(principal, "mPendenciasAtualizadasEm4X").HasValue));
            return principal;
        }

        /// <summary> Runs the action and returns the names of the windows it opened (closing them, modal ones included). </summary>
        private static List<string> JanelasAbertasPor(Action acao)
        {
            // Snapshot of the forms already open, including the main window, so only forms the
            // action creates are counted.
            var antes = new HashSet<Form>(Application.OpenForms.Cast<Form>());
            var abertas = new List<string>();
            // A WinForms timer ticks through the UI thread's message loop, so it still fires while
            // acao is blocked inside a ShowDialog's modal loop. That is how modal screens get
            // recorded and closed.
            using (var fechar = new Timer { Interval = 100 })
            {
                fechar.Tick += (s, e) =>
                {
                    // Message boxes are left out, so they are never counted as screens. ToList is
                    // needed because Close changes OpenForms during the loop.
                    foreach (Form janela in Application.OpenForms.Cast<Form>()
                        .Where(f => !antes.Contains(f) && f.Visible && f.GetType().Name != "MessageBoxForm").ToList())
                    {
                        // Records the form's Name property (for example "frmPais"), which is what
                        // the tests compare.
                        abertas.Add(janela.Name);
                        janela.Close();
                    }
                };
                fechar.Start();
                acao();
                // After the action returns, keeps pumping until a window has been seen or the
                // limit passed to Esperar runs out. A non-modal form shown by acao is caught only
                // by a later tick; if nothing opens, the list comes back empty.
                Dialogos.Esperar(() => abertas.Count > 0, 15);
            }
            return abertas;
        }

        /// <summary>
        /// Presses Return on every leaf of the navigation tree and expects a window to open with no
        /// ThreadException. Failures are collected, so one run lists them all.
        /// </summary>
        [Fact]
        public void CadaItemVisivelDaArvoreAbreSuaJanelaEEntraNosRecentes()
        {
            using (new Dialogos())
            {
                frmPrincipal principal = Abrir(mSessao);
                var arvore = Campo<TreeView>(principal, "mArvore4X");
                List<TreeNode> folhas = new List<TreeNode>();
                Action<TreeNodeCollection> juntar = null;
                // The lambda is declared null first so its body can call itself. Inner nodes are
                // walked but never tried; only nodes without children are collected.
                juntar = nos => { foreach (TreeNode no in nos) { if (no.Nodes.Count == 0) folhas.Add(no); juntar(no.Nodes); } };
                juntar(arvore.Nodes);
                var sem = new List<string>();
                // As Program.Main does: an error in a screen goes to ThreadException (here: noted).
                string falha = null;
                // Keeps only the exception type name. An exception thrown in a UI handler during
                // the pumping reaches this handler.
                System.Threading.ThreadExceptionEventHandler anotar = (s, e) => falha = e.Exception.GetType().Name;
                Application.ThreadException += anotar;
                try
                {
                    // Only leaves whose Tag is a menu item are tried. The items in SemJanela and
                    // every item whose name starts with "tsmiIdioma" are skipped.
                    foreach (TreeNode folha in folhas.Where(f => f.Tag is ToolStripMenuItem item && !SemJanela.Contains(item.Name) && !item.Name.StartsWith("tsmiIdioma")))
                    {
                        arvore.SelectedNode = folha;
                        // Reset for each leaf, so an earlier exception is not charged to this
                        // item.
                        falha = null;
                        // The entry is the node name plus the exception type. When no window
                        // opened and nothing was thrown, null concatenates as empty, giving for
                        // example "tsmiPais ".
                        if (JanelasAbertasPor(() => Tecla(arvore, Keys.Return)).Count == 0 || falha != null)
                            sem.Add(folha.Name + " " + falha);
                    }
                }
                finally
                {
                    // Unsubscribed in finally, so the handler and its captured locals do not
                    // outlive the test even when the loop throws.
                    Application.ThreadException -= anotar;
                }
                // With zero leaves the loop would pass trivially; this guards against a tree that
                // was never filled.
                Assert.True(folhas.Count > 30);
                Assert.Empty(sem);
                // Opening tsmiPais through the tree must have added it to the navigation's recent
                // items.
                Assert.Contains(Campo<Navegacao4X>(principal, "mNavegacao4X").Recentes, r => r.NomeItem == "tsmiPais");
            }
        }

        /// <summary>
        /// Hidden items cannot be reached from the tree, so their protected OnClick is invoked by
        /// reflection, which raises Click directly. Each item must open at least one window.
        /// </summary>
        [Fact]
        public void ItensOcultosEDeTesteAbremSuasJanelasPelosSeusManipuladores()
        {
            // Items the designer hides (or that sit under the hidden test list): their handlers
            // run as a click would run them.
            string[] ocultos =
            {
                "cotizacionToolStripMenuItem", "clienteToolStripMenuItem", "produtoToolStripMenuItem", "frmClienteToolStripMenuItem",
                "formTeste1ToolStripMenuItem", "produtoToolStripMenuItem1", "codigoProdutoToolStripMenuItem", "tsmiNivelAcesso",
                "tsmiPermissaoDoSistema", "introduccionToolStripMenuItem", "tsmiFrmMQTT_teste_1", "tsmiFrmMQTT_teste_2",
                "tsmiNovoDispositivo", "tsmiOrdemDeCompra2", "versionSoftwareToolStripMenuItem"
            };
            MethodInfo clicar = typeof(ToolStripItem).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance);
            using (new Dialogos())
            {
                frmPrincipal principal = Abrir(mSessao);
                // Where is evaluated lazily by Assert.Empty, and the names whose click opened
                // nothing make up the failure message.
                Assert.Empty(ocultos.Where(nome => JanelasAbertasPor(() =>
                    clicar.Invoke(Campo<ToolStripMenuItem>(principal, nome), new object[] { EventArgs.Empty })).Count == 0));

                // The second quotation item shows the form inside the main window's panel.
                clicar.Invoke(Campo<ToolStripMenuItem>(principal, "clienteAdd2ToolStripMenuItem"), new object[] { EventArgs.Empty });
                // Reads panel1.Tag and expects an frm_solicitud_cotizacion instance there rather
                // than a new window.
                Assert.IsType<frm_solicitud_cotizacion>(Campo<Panel>(principal, "panel1").Tag);
            }
        }

        /// <summary>
        /// Adds a company alias for tsmiIncoterm to the control database. It then checks that
        /// Ctrl+K search finds an item both by that alias and by a form-and-item text, and that
        /// Enter opens the selected item's window and clears the box.
        /// </summary>
        [Fact]
        public void BuscaCtrlKAchaPeloTextoEPeloApelidoDaEmpresaEAbre()
        {
            // Six random hex characters keep the alias from matching rows left by earlier runs.
            string apelido = "apelido" + Guid.NewGuid().ToString("N").Substring(0, 6);
            using (var controle = new NpgsqlConnection(SessaoTeste.ConexaoControle))
            {
                controle.Open();
                using (var comando = new NpgsqlCommand("INSERT INTO sia_controle_busca_apelido (scba_item_menu, scba_termo, scba_id_empresa, " +
                    "scba_ativo, scba_excluir) VALUES ('tsmiIncoterm', @termo, @empresa, TRUE, FALSE)", controle))
                {
                    comando.Parameters.AddWithValue("termo", apelido);
                    comando.Parameters.AddWithValue("empresa", mSessao.IdEmpresa);
                    comando.ExecuteNonQuery();
                }
            }
            using (new Dialogos())
            {
                frmPrincipal principal = Abrir(mSessao);
                var busca = Campo<TextBox>(principal, "mTxtBusca4X");
                var resultados = Campo<ListBox>(principal, "mLstBusca4X");
                // Calls the form's ProcessCmdKey directly with an empty Message and Ctrl+K, as the
                // keyboard would route the shortcut.
                typeof(frmPrincipal).GetMethod("ProcessCmdKey", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(principal, new object[] { new Message(), Keys.Control | Keys.K });

                // SelectedItem is read right after Text is set, so the assertion relies on the
                // search running inside the text change.
                busca.Text = apelido;
                Assert.Equal("tsmiIncoterm", ((ItemBuscaSistema)resultados.SelectedItem).Item.Name);
                // "frmPrincipal_tsmiPais" joins a form name and an item name. It must select
                // tsmiPais and leave the results panel visible.
                busca.Text = "frmPrincipal_tsmiPais";
                Assert.True(Campo<Panel>(principal, "mPnlResultados4X").Visible);
                Assert.Equal("tsmiPais", ((ItemBuscaSistema)resultados.SelectedItem).Item.Name);

                // Enter in the box must open exactly one window, frmPais; the next line checks
                // that the box was emptied.
                Assert.Equal(new[] { "frmPais" }, JanelasAbertasPor(() => Tecla(busca, Keys.Enter)));
                Assert.Equal("", busca.Text);
            }
        }

        /// <summary>
        /// Pins tsmiIncoterm through the tree's context menu. Ctrl plus the digit of its favourite
        /// position must then open frmIncoterm.
        /// </summary>
        [Fact]
        public void FavoritoFixadoPelaArvoreAbreComCtrlEOSeuNumero()
        {
            using (new Dialogos())
            {
                frmPrincipal principal = Abrir(mSessao);
                var arvore = Campo<TreeView>(principal, "mArvore4X");
                TreeNode incoterm = arvore.Nodes.Find("tsmiIncoterm", true).Single();
                var navegacao = Campo<Navegacao4X>(principal, "mNavegacao4X");
                // AlternarFavorito toggles, so a leftover favourite is removed first; otherwise
                // pinning again would unpin it.
                if (navegacao.EhFavorito("tsmiIncoterm"))
                    navegacao.AlternarFavorito("tsmiIncoterm"); // kept from an earlier run of a user with the same id
                // Raises NodeMouseClick with the right button on the incoterm node, as opening the
                // context menu does, before mItemFixar4X is clicked.
                typeof(TreeView).GetMethod("OnNodeMouseClick", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(arvore, new object[] { new TreeNodeMouseClickEventArgs(incoterm, MouseButtons.Right, 1, 0, 0) });
                Campo<ToolStripMenuItem>(principal, "mItemFixar4X").PerformClick();

                int posicao = navegacao.Favoritos.ToList().IndexOf("tsmiIncoterm");
                Assert.True(posicao >= 0);
                // Keys.D1 + posicao turns the 0-based position into a digit key. For example,
                // posicao 2 gives Keys.D3, so Ctrl+3 is sent.
                Assert.Equal(new[] { "frmIncoterm" }, JanelasAbertasPor(() =>
                    typeof(frmPrincipal).GetMethod("ProcessCmdKey", BindingFlags.NonPublic | BindingFlags.Instance)
                        .Invoke(principal, new object[] { new Message(), Keys.Control | (Keys.D1 + posicao) })));
            }
        }

        /// <summary>
        /// Zeroes one permission cell and builds a second main window with that matrix, expecting
        /// tsmiPais hidden and tsmiIncoterm kept. It then builds a third window with
        /// g_SoftwareAtivado false and checks which top menus remain.
        /// </summary>
        [Fact]
        public void MenusSeguemAMatrizDePermissaoEAAtivacao()
        {
            mSessao.Aplicar();
            using (new Dialogos())
            {
                int[,] matriz = mSessao.LerMatrizRole();
                matriz[38, 0] = 0; // GESTAO_PRODUTOS_PLANEJAMENTO_PAIS
                {
                    frmPrincipal principal = Abrir(mSessao);
                    // The window reads the matrix while it is built: built again with the changed one.
                    gv.GlobalVariables.g_MatrizRole = matriz;
                    {
                        var restrita = new frmPrincipal();
                        restrita.Show();
                        // Available is used rather than Visible, because Visible also reports
                        // false while the item's owner is not showing, whereas Available reflects
                        // the value the code set.
                        Assert.False(Campo<ToolStripMenuItem>(restrita, "tsmiPais").Available);
                        Assert.True(Campo<ToolStripMenuItem>(restrita, "tsmiIncoterm").Available);
                    }
                    Assert.True(Campo<ToolStripMenuItem>(principal, "tsmiPais").Available);
                }
                mSessao.Aplicar();
                gv.GlobalVariables.g_SoftwareAtivado = false;
                gv.GlobalVariables.g_EstadoDesenvolvimento = "Beta";
                {
                    var naoAtivado = new frmPrincipal();
                    naoAtivado.Show();
                    // Assert.Equal compares the sequences in order, so the available items must be
                    // exactly tsmiIdioma then tsmiHelp, in menuStrip1's order.
                    MenuStrip menu = Campo<MenuStrip>(naoAtivado, "menuStrip1");
                    // Not activated: help only, and the language selector that is always offered.
                    Assert.Equal(new[] { "tsmiIdioma", "tsmiHelp" }, menu.Items.Cast<ToolStripItem>().Where(i => i.Available).Select(i => i.Name));
                }
            }
        }

        /// <summary>
        /// Builds the window by hand so the MQTT status icon can be captured before Show. It then
        /// expects the icon to change, the pending items to load with no failure and a zero count,
        /// and the modules panel to list tsmiCadastroBase.
        /// </summary>
        [Fact]
        public void InicioMostraModulosEPendenciasEOEstadoDoBrokerMqtt()
        {
            mSessao.Aplicar();
            gv.GlobalVariables.g_EstadoDesenvolvimento = "Beta";
            using (new Dialogos())
            {
                var principal = new frmPrincipal();
                ToolStripItem estadoMqtt = Campo<ToolStripItem>(principal, "tlsStatusImgMQTT");
                // The image reference taken before Show is the baseline. The wait compares
                // references, so any new Image object counts as a change.
                System.Drawing.Image desconectado = estadoMqtt.Image;
                principal.Show();

                // Connected to the local broker (MqttBrokerIp): the status callback set the icon.
                Assert.True(Dialogos.Esperar(() => estadoMqtt.Image != desconectado, 20));
                Assert.True(Dialogos.Esperar(() => Campo<DateTime?>(principal, "mPendenciasAtualizadasEm4X").HasValue));
                Assert.False(Campo<bool>(principal, "mPendenciasFalharam4X"));
                Assert.Equal(0, Campo<int>(principal, "mTotalPendencias4X"));
                // mLinhas is a private field of PainelLista4X, read by reflection. One row's Dados
                // must be the tsmiCadastroBase menu item.
                var modulos = (List<LinhaPainel4X>)typeof(PainelLista4X).GetField("mLinhas", BindingFlags.NonPublic | BindingFlags.Instance)
                    .GetValue(Campo<PainelLista4X>(principal, "mPainelModulos4X"));
                Assert.Contains(modulos, l => l.Dados == Campo<ToolStripMenuItem>(principal, "tsmiCadastroBase"));
            }
        }

        /// <summary>
        /// Switches to pt-BR from the menu and checks the global language and which language item
        /// is checked. The finally block puts the default language back, so later tests do not run
        /// in pt-BR.
        /// </summary>
        [Fact]
        public void IdiomaTrocadoPeloMenuMarcaOItemERetraduzAsJanelas()
        {
            using (new Dialogos())
            {
                frmPrincipal principal = Abrir(mSessao);
                try
                {
                    Campo<ToolStripMenuItem>(principal, "tsmiIdiomaPtBR").PerformClick();
                    Assert.Equal("pt-BR", LanguageManager.IdiomaAtual);
                    Assert.True(Campo<ToolStripMenuItem>(principal, "tsmiIdiomaPtBR").Checked);
                    Assert.False(Campo<ToolStripMenuItem>(principal, "tsmiIdiomaEnUS").Checked);
                }
                finally
                {
                    LanguageManager.AplicarIdioma(LanguageManager.IdiomaPadrao);
                }
            }
        }

        /// <summary>
        /// Renames the user's pessoa row and clicks renew session. It waits for the global name to
        /// take the new value, and the role matrix must then match what the fixture reads.
        /// </summary>
        [Fact]
        public void RenovarSessaoRelerOsDadosDoLogin()
        {
            using (new Dialogos())
            {
                frmPrincipal principal = Abrir(mSessao);
                string nome = "Renovada" + Guid.NewGuid().ToString("N").Substring(0, 6);
                using (var conexao = new NpgsqlConnection(SessaoTeste.ConexaoPrincipal))
                {
                    conexao.Open();
                    using (var comando = new NpgsqlCommand("UPDATE pessoa SET pessoa_nome = @nome WHERE fk_pessoa_id_login_password = @id", conexao))
                    {
                        comando.Parameters.AddWithValue("nome", nome);
                        comando.Parameters.AddWithValue("id", mSessao.IdLoginPassword);
                        comando.ExecuteNonQuery();
                    }
                }
                try
                {
                    var renovar = Campo<ToolStripMenuItem>(principal, "tsmiRenovarSessao");
                    renovar.PerformClick();
                    // Both conditions are polled together, so the new name alone cannot pass the
                    // wait while renovar is still disabled.
                    Assert.True(Dialogos.Esperar(() => renovar.Enabled && gv.GlobalVariables.g_PessoaNome == nome));
                    Assert.Equal(mSessao.LerMatrizRole(), gv.GlobalVariables.g_MatrizRole);
                }
                finally
                {
                    // The original name is written back in finally, so a failed assertion does not
                    // leave the renamed user for later tests sharing the fixture.
                    using (var conexao = new NpgsqlConnection(SessaoTeste.ConexaoPrincipal))
                    {
                        conexao.Open();
                        using (var comando = new NpgsqlCommand("UPDATE pessoa SET pessoa_nome = @nome WHERE fk_pessoa_id_login_password = @id", conexao))
                        {
                            comando.Parameters.AddWithValue("nome", mSessao.Nome);
                            comando.Parameters.AddWithValue("id", mSessao.IdLoginPassword);
                            comando.ExecuteNonQuery();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Inserts the licence-count row for this login. Closing the main window must then dispose
        /// it and leave no row for this login id.
        /// </summary>
        [Fact]
        public void FecharAJanelaApagaALinhaDaSessaoNaContagemDeLicencas()
        {
            using (new Dialogos())
            {
                frmPrincipal principal = Abrir(mSessao);
                // The row the login writes once the licence count lets the user in.
                using (var controle = new NpgsqlConnection(SessaoTeste.ConexaoControle))
                {
                    controle.Open();
                    using (var comando = new NpgsqlCommand("INSERT INTO sia_controle_licenca_login (scll_lp_login, scll_id_login_password, scll_id_empresa) " +
                        "VALUES (@login, @id, @empresa)", controle))
                    {
                        comando.Parameters.AddWithValue("login", mSessao.Login);
                        comando.Parameters.AddWithValue("id", mSessao.IdLoginPassword);
                        comando.Parameters.AddWithValue("empresa", mSessao.IdEmpresa);
                        comando.ExecuteNonQuery();
                    }

                    // Closing a form opened with Show raises its closing events and then disposes
                    // it, which the next line checks.
                    principal.Close();

                    Assert.True(principal.IsDisposed);
                    using (var comando = new NpgsqlCommand("SELECT COUNT(*) FROM sia_controle_licenca_login WHERE scll_id_login_password = @id", controle))
                    {
                        comando.Parameters.AddWithValue("id", mSessao.IdLoginPassword);
                        // Npgsql returns COUNT(*) as a long, so it goes through Convert.ToInt64
                        // and is compared with 0L.
                        Assert.Equal(0L, Convert.ToInt64(comando.ExecuteScalar()));
                    }
                }
            }
        }
    }
}
