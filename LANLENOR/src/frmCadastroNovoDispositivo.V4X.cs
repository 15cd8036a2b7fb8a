/*
 * Builds the 4X visual shell of the form. A hidden root panel of cards is assembled, the Designer
 * controls are moved into host panels inside those cards, and only then is the root shown. A
 * failure while moving undoes the move and leaves the Designer layout. Afterwards the styling and
 * event-wiring steps each run through mCasca4X.Executar, DisporTela4X lays out the cards on each
 * root resize, and a one-second timer refreshes device ages and the status bar. mVisual4XAplicado
 * gates layout, bar and total updates, so they do nothing when the shell was not applied.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using LANLENOR.Class;

namespace LANLENOR
{
    public partial class frmCadastroNovoDispositivo
    {
        // Tema visual 4X: a casca leva os blocos do Designer para os cartões (lista à esquerda,
        // ficha e quadro no meio, dispositivos embaixo, conversa à direita) e os devolve se falhar.

        /// <summary>Prepara a casca visual nova uma vez só; qualquer falha deixa a tela do Designer.</summary>
        private void PrepararVisual4X()
        {
            // The attempted flag is set before trying, so a failed build is never tried again.
            if (mVisual4XTentado)
            {
                return;
            }
            mVisual4XTentado = true;
            try
            {
                // The scale comes from the form when it has a handle, otherwise from the screen.
                mEstilo4X = new Estilo4X(IsHandleCreated ? Estilo4X.EscalaDe(this) : Estilo4X.EscalaDaTela());
                mCasca4X = new Casca4X(this, mEstilo4X, "frmCadastroNovoDispositivo");
                mDica4X = mEstilo4X.Guardar(new ToolTip());
                Icone4X.Aplicar(this);
                MontarEstrutura4X();
            }
            catch (Exception erro)
            {
                ErroHelper.Registrar(erro, "frmCadastroNovoDispositivo.PrepararVisual4X.Montar");
                // At this point nothing has moved yet, so discarding the half-built root is enough
                // to leave the Designer screen intact.
                if (mCasca4X != null)
                {
                    mCasca4X.Descartar(mRaiz4X);
                }
                return;
            }
            // A failed move returns with mVisual4XAplicado still false, which keeps layout and bar
            // updates off.
            if (!TrocarBlocos4X())
            {
                return;
            }
            // The flag is set before the steps run, so layout and bar code called during them
            // already work. Text is applied last, after every control exists and the events are
            // wired.
            mVisual4XAplicado = true;
            mCasca4X.Executar(EstilizarFicha4X, "EstilizarFicha4X");
            mCasca4X.Executar(EstilizarRegistros4X, "EstilizarRegistros4X");
            mCasca4X.Executar(CriarMenuDispositivos4X, "CriarMenuDispositivos4X");
            mCasca4X.Executar(EstilizarDispositivos4X, "EstilizarDispositivos4X");
            mCasca4X.Executar(ConfigurarAtalhosGridDispositivosDisponiveis, "ConfigurarAtalhosGridDispositivosDisponiveis");
            mCasca4X.Executar(EstilizarConversa4X, "EstilizarConversa4X");
            mCasca4X.Executar(ReestilizarBarra4X, "ReestilizarBarra4X");
            mCasca4X.Executar(LigarPeca4X, "LigarPeca4X");
            mCasca4X.Executar(LigarEventos4X, "LigarEventos4X");
            mCasca4X.Executar(AtualizarTextos4X, "AtualizarTextos4X");
        }

        /// <summary>Os textos da tela vêm do arquivo de idioma com o prefixo desta tela.</summary>
        private static string Texto4X(string chave)
        {
            return LanguageManager.T(V4X_PREFIXO_TEXTO + chave);
        }

        private static string Texto4X(string chave, params object[] valores)
        {
            // Values are formatted with the user's current culture, so counts and times read
            // naturally.
            return string.Format(CultureInfo.CurrentCulture, LanguageManager.T(V4X_PREFIXO_TEXTO + chave), valores);
        }

        private int E4X(int px)
        {
            return mEstilo4X.E(px);
        }

        /// <summary>Os textos do Designer entram antes do Load, que ainda preenche a ficha.</summary>
        protected override void OnLoad(EventArgs e)
        {
            // Applying the language before base.OnLoad means the Load handlers, including
            // AoCarregar4X, see translated texts.
            AplicarIdioma();
            base.OnLoad(e);
        }

        private void MontarEstrutura4X()
        {
            // Every card is created with DockStyle.None, because DisporTela4X sets their bounds by
            // hand.
            mRaiz4X = Estilo4X.NovoPainel("pnlRaiz4X", Estilo4X.FundoArea, DockStyle.Fill);
            // Hidden until the Designer blocks have moved in.
            mRaiz4X.Visible = false;
            mCartaoLista4X = Estilo4X.NovoCartao("pnlCartaoLista4X", DockStyle.None);
            mCartaoFicha4X = Estilo4X.NovoCartao("pnlCartaoFicha4X", DockStyle.None);
            mCartaoQuadro4X = Estilo4X.NovoCartao("pnlCartaoQuadro4X", DockStyle.None);
            mCartaoRegistros4X = Estilo4X.NovoCartao("pnlCartaoRegistros4X", DockStyle.None);
            mCartaoDisponiveis4X = Estilo4X.NovoCartao("pnlCartaoDisponiveis4X", DockStyle.None);
            mCartaoEmUso4X = Estilo4X.NovoCartao("pnlCartaoEmUso4X", DockStyle.None);
            mCartaoConversa4X = Estilo4X.NovoCartao("pnlCartaoConversa4X", DockStyle.None);
            mCartaoResposta4X = Estilo4X.NovoCartao("pnlCartaoResposta4X", DockStyle.None);
            mTira4X = Estilo4X.NovoCartao("pnlTiraConversa4X", DockStyle.None);
            mDivisoria4X = Estilo4X.NovoPainel("pnlDivisoria4X", Estilo4X.FundoArea, DockStyle.None);

            // The card contents are built before the cards join the root.
            CriarFicha4X();
            CriarLista4X();
            CriarQuadro4X();
            CriarDispositivos4X();
            CriarConversa4X();

            mRaiz4X.Controls.AddRange(new Control[]
            {
                mCartaoLista4X, mCartaoFicha4X, mCartaoQuadro4X, mCartaoRegistros4X, mCartaoDisponiveis4X,
                mCartaoEmUso4X, mDivisoria4X, mCartaoConversa4X, mCartaoResposta4X, mTira4X
            });
            // Each resize of the root lays the cards out again.
            mRaiz4X.Resize += (s, e) => DisporTela4X();
            Controls.Add(mRaiz4X);
        }

        /// <summary>A ficha, as grades, a busca e o comando vão para os cartões; o resto do Designer some.</summary>
        private bool TrocarBlocos4X()
        {
            try
            {
                // The window is sized first, so the moved controls land in a window of its final
                // size. The tool strip goes to the form itself, docked at the bottom, outside the
                // root.
                mCasca4X.AjustarJanela(V4X_LARGURA_JANELA, V4X_ALTURA_JANELA, V4X_LARGURA_MINIMA, V4X_ALTURA_MINIMA);
                mCasca4X.Mover(toolStrip1, this, DockStyle.Bottom);
                mCasca4X.Mover(tabControl1, mHostFicha4X, DockStyle.None);
                mCasca4X.Mover(dgvDatos, mHostGradeRegistros4X, DockStyle.Fill);
                mCasca4X.Mover(dgvDispositivosDisponiveis, mHostGradeDisponiveis4X, DockStyle.Fill);
                mCasca4X.Mover(txt_frmCadastroNovoDispositivo_buscar, mHostBusca4X, DockStyle.None);
                mCasca4X.Mover(txtComandoSerial, mHostComando4X, DockStyle.None);
                mCasca4X.Mover(btnEnviaComandoSerial, mHostComando4X, DockStyle.None);
                // The old Designer layout is hidden, not removed.
                mCasca4X.Ocultar(tableLayoutPanel1);
                // The root is shown and brought forward only once every move has succeeded.
                mRaiz4X.Visible = true;
                mRaiz4X.BringToFront();
                return true;
            }
            catch (Exception erro)
            {
                ErroHelper.Registrar(erro, "frmCadastroNovoDispositivo.TrocarBlocos4X");
                // The moves are undone first, then the root and the moved controls are handed to
                // Descartar.
                mCasca4X.Desfazer();
                mCasca4X.Descartar(mRaiz4X, tabControl1, dgvDatos, dgvDispositivosDisponiveis,
                    txt_frmCadastroNovoDispositivo_buscar, txtComandoSerial, btnEnviaComandoSerial, toolStrip1);
                return false;
            }
        }

        /// <summary>O menu da grade dos disponíveis: configurar o leitor, vincular à ficha, configurar o gateway.</summary>
        private void CriarMenuDispositivos4X()
        {
            // The menu is registered once, however many times this runs.
            if (_menuConfiguracaoRegistrado)
            {
                return;
            }
            _cmsDispositivosDisponiveis = new ContextMenuStrip(components);
            _mnuConfigurarDispositivo = new ToolStripMenuItem(LanguageManager.T("frmCadastroNovoDispositivo_mnuConfigurarDispositivo"));
            _mnuVincularSonda = new ToolStripMenuItem(LanguageManager.T("frmCadastroNovoDispositivo_mnuVincularSonda"));
            _mnuConfigurarGateway = new ToolStripMenuItem(LanguageManager.T("frmCadastroNovoDispositivo_mnuConfigurarGateway"));
            _mnuConfigurarDispositivo.Click += MnuConfigurarDispositivo_Click;
            // Linking reuses the existing connect-button handler.
            _mnuVincularSonda.Click += btnConectaIdDevice_Click;
            _mnuConfigurarGateway.Click += MnuConfigurarGateway_Click;
            _cmsDispositivosDisponiveis.Items.AddRange(new ToolStripItem[] { _mnuConfigurarDispositivo, _mnuVincularSonda, _mnuConfigurarGateway });
            dgvDispositivosDisponiveis.ContextMenuStrip = _cmsDispositivosDisponiveis;
            _menuConfiguracaoRegistrado = true;
        }

        /// <summary>Configura o leitor escolhido na grade, pelo canal desta tela.</summary>
        private void MnuConfigurarDispositivo_Click(object sender, EventArgs e)
        {
            if (!ValidarSelecaoDispositivoDisponivel())
            {
                return;
            }
            string id = ObterDeviceIdLinhaSelecionada();
            // The device id must parse as an invariant long. Otherwise the minimum-conditions
            // message is shown and nothing opens.
            if (!long.TryParse(id, NumberStyles.Integer, CultureInfo.InvariantCulture, out long deviceId))
            {
                ExibirCondicoesMinimasConectaIdDevice();
                return;
            }
            string apelido = ApelidoDoDispositivo4X(id);
            // The key tells one reader from another: device 42 gives "reader:42", while the
            // gateway always uses "gateway". The screen itself is passed as a factory.
            AbrirConfiguracao("reader:" + deviceId.ToString(CultureInfo.InvariantCulture),
                () => new frmConfiguracaoReader(this, deviceId, apelido));
        }

        private void MnuConfigurarGateway_Click(object sender, EventArgs e)
        {
            AbrirConfiguracao("gateway", () => new frmConfiguracaoGateway(this));
        }

        private void ReestilizarBarra4X()
        {
            // The document button is inserted right after tsbResultados.
            tsbFolha4X = new ToolStripButton { Name = "tsbFolha4X" };
            tsbFolha4X.Click += AoPedirFolha4X;
            toolStrip1.Items.Insert(toolStrip1.Items.IndexOf(tsbResultados) + 1, tsbFolha4X);
            // tsbAdicinar is given to the bar as its own argument, and its icon is the only one
            // drawn in white.
            mBarra4X = new BarraComandos4X(toolStrip1, mEstilo4X, tsbAdicinar);
            mBarra4X.Botao(tsbAdicinar, "adicionar", Color.White);
            mBarra4X.Botao(tsbAlterar, "salvar");
            mBarra4X.Botao(tsbExcluir, "excluir");
            mBarra4X.Botao(tsbExcluirPerm, "excluir-permanente");
            mBarra4X.Botao(tsbRecuperarExcluido, "recuperar-excluido");
            mBarra4X.Botao(tsbAtualizaGrid, "atualizar");
            mBarra4X.Botao(tsbClearUpload, "limpar");
            mBarra4X.Botao(tsbResultados, "resultados");
            mBarra4X.Botao(tsbFolha4X, "documento");
            mBarra4X.Botao(tsbSair, "sair");
            mBarra4X.SeparadorAEsquerdaDe(tsbResultados);
            mBarra4X.Carga(toolStripProgressBar, toolStripLabel, tslTotalResultado);
            mRotuloRegistro4X = mBarra4X.TextoDepoisDe(tslTotalResultado, "tslRegistro4X");
            mRotuloCadastrados4X = mBarra4X.TextoDepoisDe(mRotuloRegistro4X, "tslCadastrados4X");
            // The separator stored here is the item just before the registered-count label, so the
            // two can be hidden together.
            mSeparadorCadastrados4X = toolStrip1.Items[toolStrip1.Items.IndexOf(mRotuloCadastrados4X) - 1];
            mRotuloGateway4X = mBarra4X.TextoDepoisDe(mRotuloCadastrados4X, "tslGateway4X");
            mRotuloConexao4X = mBarra4X.ConexaoDepoisDe(mRotuloGateway4X);
            // A load that reaches 100% brings the probes, records and devices in use up to date.
            mBarra4X.Concluiu += (s, e) => mCasca4X.Executar(AoConcluirCarga4X, "AoConcluirCarga4X");
            // Total changes go through AoMudarTotal4X, which rewrites the label in 4X terms.
            tslTotalResultado.TextChanged += AoMudarTotal4X;
        }

        private void LigarEventos4X()
        {
            // Record and device changes run through the shell under a name. The probe change is
            // called directly.
            txtIdRegistro.TextChanged += (s, e) => mCasca4X.Executar(AoMudarRegistro4X, "AoMudarRegistro4X");
            txtIdSonda.TextChanged += (s, e) => AoMudarSonda4X();
            txtIdDispositivo.TextChanged += (s, e) => mCasca4X.Executar(AoMudarDispositivo4X, "AoMudarDispositivo4X");
            // The form header is repainted when the probe name changes.
            txtNomeSonda.TextChanged += (s, e) => mCabecalhoFicha4X.Invalidate();
            Load += (s, e) => mCasca4X.Executar(AoCarregar4X, "AoCarregar4X");
            Shown += (s, e) => mCasca4X.Executar(AbrirPeca4X, "AbrirPeca4X");
            // The seen-ago times and the bar follow the clock.
            mTempo4X = mEstilo4X.Guardar(new Timer());
            // The timer ticks once a second.
            mTempo4X.Interval = 1000;
            mTempo4X.Tick += (s, e) =>
            {
                mCasca4X.Executar(AtualizarTemposDosDispositivos4X, "AtualizarTemposDosDispositivos4X");
                mCasca4X.Executar(AtualizarBarra4X, "AtualizarBarra4X");
            };
            // The language handler is removed on both FormClosed and Disposed. Removing a handler
            // that is already gone does nothing.
            LanguageManager.IdiomaAlterado += AoTrocarIdioma4X;
            FormClosed += (s, e) =>
            {
                mTempo4X.Stop();
                LanguageManager.IdiomaAlterado -= AoTrocarIdioma4X;
                DesligarPeca4X();
            };
            Disposed += (s, e) =>
            {
                LanguageManager.IdiomaAlterado -= AoTrocarIdioma4X;
                // The style is disposed with the form, together with the objects it kept through
                // Guardar, such as this timer.
                mEstilo4X.Dispose();
            };
        }

        /// <summary>Depois do Load: o modo apoio vem da opacidade do chamador, como nas outras telas 4X.</summary>
        private void AoCarregar4X()
        {
            // Any opacity above zero from the caller turns support mode on.
            mModoApoio4X = ChildFormOpacity > 0;
            // The tab strip is measured once the tab control has its handle, then cut off.
            MedirOrelhasFicha4X();
            // The tab strip is measured after the tab control has a handle, then cut off.
            RecortarFicha4X();
            MostrarEstadoInicial4X();
            // The layout runs before the clock starts, so the first ticks update cards already in
            // place.
            DisporTela4X();
            mTempo4X.Start();
        }

        /// <summary>Lista à esquerda, ficha e quadro no meio com os dispositivos embaixo, conversa à direita.</summary>
        private void DisporTela4X()
        {
            // A layout already in progress, a shell that was never applied, or a zero-sized root
            // (for example when minimized) skips the layout. Setting bounds can raise Resize
            // again, which the reentry flag absorbs.
            if (!mVisual4XAplicado || mDispondo4X || mRaiz4X.ClientSize.Width <= 0 || mRaiz4X.ClientSize.Height <= 0)
            {
                return;
            }
            mDispondo4X = true;
            try
            {
                int espaco = E4X(V4X_ESPACO);
                Rectangle area = Rectangle.Inflate(mRaiz4X.ClientRectangle, -espaco, -espaco);

                // The list card switches to its narrow width when the window is narrower than the
                // scaled threshold.
                int larguraLista = E4X(Width < E4X(V4X_JANELA_ESTREITA) ? V4X_LARGURA_LISTA_ESTREITA : V4X_LARGURA_LISTA);
                mCartaoLista4X.Bounds = new Rectangle(area.Left, area.Top, larguraLista, area.Height);
                int esquerda = area.Left + larguraLista + espaco;

                // The conversation shares the width right of the list with the middle column.
                int larguraConversa = LarguraConversa4X(area.Right - esquerda);
                Rectangle conversa = new Rectangle(area.Right - larguraConversa, area.Top, larguraConversa, area.Height);
                DisporConversa4X(conversa, espaco);
                mDivisoria4X.Bounds = new Rectangle(conversa.Left - espaco, area.Top, espaco, area.Height);

                // The middle column never gets narrower than half the scaled minimum, even if the
                // conversation panel leaves less.
                int largura = Math.Max(E4X(V4X_MEIO_MINIMO) / 2, mDivisoria4X.Left - esquerda);
                // The form card is taller when it is set up with three rows.
                int alturaFicha = E4X(V4X_LINHAS_FICHA == 3 ? V4X_ALTURA_TOPO_TRES_LINHAS : V4X_ALTURA_TOPO);
                mCartaoFicha4X.Bounds = new Rectangle(esquerda, area.Top, largura, alturaFicha);

                // The device cards keep their height while the middle has room; below that they
                // shrink to their minimum before the thickness card goes under its own.
                int sobra = area.Height - alturaFicha - espaco * 3;
                int alturaDisponiveis = E4X(V4X_ALTURA_DISPONIVEIS);
                int alturaEmUso = E4X(V4X_ALTURA_EM_USO);
                if (sobra - alturaDisponiveis - alturaEmUso < E4X(V4X_ALTURA_MINIMA_QUADRO))
                {
                    int cabe = Math.Max(0, sobra - E4X(V4X_ALTURA_MINIMA_QUADRO));
                    // The shrink split uses the unscaled ratio of the two heights. At scale 1,
                    // with cards of 180 and 120, a board minimum of 200 and a spare height of 400,
                    // 400 − 300 = 100 is below 200. That leaves 200 to share: available gets
                    // max(its minimum, 200·180/300 = 120), and in-use gets max(its minimum, 80).
                    alturaDisponiveis = Math.Max(E4X(V4X_ALTURA_MINIMA_DISPONIVEIS), cabe * V4X_ALTURA_DISPONIVEIS / (V4X_ALTURA_DISPONIVEIS + V4X_ALTURA_EM_USO));
                    alturaEmUso = Math.Max(E4X(V4X_ALTURA_MINIMA_EM_USO), cabe - alturaDisponiveis);
                }
                // The device cards stack up from the bottom: in-use lowest, available above it.
                int baixo = area.Bottom;
                mCartaoEmUso4X.Bounds = new Rectangle(esquerda, baixo - alturaEmUso, largura, alturaEmUso);
                baixo -= alturaEmUso + espaco;
                mCartaoDisponiveis4X.Bounds = new Rectangle(esquerda, baixo - alturaDisponiveis, largura, alturaDisponiveis);
                baixo -= alturaDisponiveis + espaco;

                int topo = mCartaoFicha4X.Bottom + espaco;
                // The board and the records card share the same rectangle, with a height of at
                // least V4X_ALTURA_COM_RODAPE.
                Rectangle meio = new Rectangle(esquerda, topo, largura, Math.Max(E4X(V4X_ALTURA_COM_RODAPE), baixo - topo));
                mCartaoQuadro4X.Bounds = meio;
                mCartaoRegistros4X.Bounds = meio;
            }
            finally
            {
                // The reentry flag is cleared in finally, so an exception does not block every
                // later layout.
                mDispondo4X = false;
            }
        }

        /// <summary>A barra diz que registro está na ficha, quantos a peça tem, que receptor e que porta.</summary>
        private void AtualizarBarra4X()
        {
            if (!mVisual4XAplicado || mBarra4X == null || IsDisposed)
            {
                return;
            }
            string id = txtIdRegistro.Text.Trim();
            // An empty id shows the new-record text instead of a number.
            mRotuloRegistro4X.Text = id.Length > 0 ? Texto4X("registro", id) : Texto4X("registroNovo");

            // The registered count is shown only when an external file id is set and the database
            // has been queried.
            bool doArquivo = !string.IsNullOrEmpty(_idArquivoExterno) && mConsultouBanco4X;
            mRotuloCadastrados4X.Visible = doArquivo;
            mSeparadorCadastrados4X.Visible = doArquivo;
            if (doArquivo)
            {
                // When the query time is known, it is shown next to the count.
                mRotuloCadastrados4X.Text = mMsBanco4X.HasValue
                    ? Texto4X("cadastradosMs", mRegistros4X.Count, mMsBanco4X.Value)
                    : Texto4X("cadastrados", mRegistros4X.Count);
            }

            string receptor = NomeDoReceptor4X();
            mRotuloGateway4X.Text = receptor.Length > 0 ? Texto4X("receptor", receptor) : Texto4X("semReceptor");
            string porta = PortaAtual;
            bool aberta = PortaAberta;
            // The connection label shows the port and an open marker only while the active port is
            // open.
            mBarra4X.MostrarConexao(aberta ? Texto4X("conectado", porta) : Texto4X("semPorta"), aberta);
            mRodapeDisponiveis4X.Invalidate();
            mTira4X.Invalidate();
        }

        /// <summary>O rótulo do total mostra o total da lista nos termos do 4X; as abas e o cartão o acompanham.</summary>
        private void AoMudarTotal4X(object sender, EventArgs e)
        {
            // Setting the label's text raises TextChanged again. The adjusting flag stops that
            // nested call.
            if (mAjustandoTotal4X || !mVisual4XAplicado)
            {
                return;
            }
            mAjustandoTotal4X = true;
            try
            {
                // The total is the number of rows cached for the virtual-mode grid, not the text
                // the label held before.
                tslTotalResultado.Text = Texto4X("total", _cacheVirtualMode.Count);
                AtualizarAbasLista4X();
                mCabecalhoRegistros4X.Invalidate();
                mRodapeRegistros4X.Invalidate();
            }
            finally
            {
                mAjustandoTotal4X = false;
            }
        }
    }
}
