/*
 * Lets the device registration form ask the connected CAD session for a 3D part, load it and show
 * it. AbrirPeca4X sets a fresh request token in mPedidoPeca4X. AoChegarPeca4X accepts only a reply
 * carrying that token and hands it to a worker thread, which reads the mesh files and passes the
 * result back through BeginInvoke. AplicarPeca4X then shows the part only if the token still
 * matches, so a stale or cancelled reply is ignored. Once a part is shown, its probes are listed
 * with their record state, and picking one opens its saved record or adopts it as a new entry. The
 * file also builds and paints the tab strip that switches between the probe list and the records
 * grid, and turns edits on the thickness diagram into a wear-limit value.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Globalization;
using System.Threading.Tasks;
using LANLENOR.Class;

namespace LANLENOR
{
    public partial class frmCadastroNovoDispositivo : Form, IFormularioTraduzivel, ICanalConfiguracaoDispositivo
    {
        /// <summary>
        /// Rewrites each of the three wear and thickness boxes in two-decimal current-culture form.
        /// For example, a value read as 3.5 becomes 3.50 in the culture's notation.
        /// </summary>
        private void NormalizarNumeros4X()
        {
            // A call made while either update flag is already set does nothing, so the rewrites
            // below cannot start a nested pass.
            if (mAtualizandoFicha4X || _atualizandoDesgaste) { return; }
            // After the guard this saved value can only be false; the finally block puts it back.
            bool ficava = _atualizandoDesgaste;
            _atualizandoDesgaste = true;
            mAtualizandoFicha4X = true;
            try
            {
                foreach (TextBox campo in new[] { txtDegasteMaximoMM, txtDegasteMaximoPerc, txtEspessuraMinima })
                {
                    decimal? valor = LerDecimal(campo.Text);
                    // The focused box is skipped so the user's typing is not rewritten under the
                    // cursor. Text that LerDecimal cannot read is left exactly as typed.
                    if (!campo.Focused && valor.HasValue)
                    {
                        string canonico = valor.Value.ToString("F2", CultureInfo.CurrentCulture);
                        // The box is written only when its text differs from the canonical form,
                        // which avoids a needless write.
                        if (campo.Text != canonico) { campo.Text = canonico; }
                    }
                }
            }
            finally
            {
                // Runs even if a Text setter throws, so both flags are cleared.
                _atualizandoDesgaste = ficava;
                mAtualizandoFicha4X = false;
            }
        }

        private void AtualizarTextosFicha4X()
        {
            // Nothing is refreshed while mMolduraFicha4X is still null.
            if (mMolduraFicha4X == null) { return; }
            mDica4X.SetToolTip(btnOpenFrmOrdemCompra, Texto4X("buscarOrdem"));
            mDica4X.SetToolTip(btnOpenFrmProdOrdemCompra, Texto4X("buscarProduto"));
            foreach (Control botao in mCopiar4X) { mDica4X.SetToolTip(botao, Texto4X("copiar")); }
            MostrarEspessuras4X();
        }

        private void AtualizarCotas4X()
        {
            // Sends the diagram the nominal and real thickness and the current wear limit from
            // txtDegasteMaximoMM. Editing is allowed only while the add or alter toolbar button is
            // available.
            DadosCotas4X dados = new DadosCotas4X();
            dados.Nominal = _espessuraNominal;
            dados.Real = _espessuraReal;
            dados.Desgaste = LerDecimal(txtDegasteMaximoMM.Text);
            dados.PodeEditar = tsbAdicinar.Available || tsbAlterar.Available;
            mQuadro4X.MostrarDados(dados);
        }

        /// <summary>
        /// The diagram calls this when a dimension is confirmed. A null result means it was
        /// accepted; any other string is the message to show.
        /// </summary>
        private string AoConfirmarCota4X(CotaEditavel4X cota, string texto)
        {
            if (cota == CotaEditavel4X.Real)
            {
                // The real-thickness dimension is handled entirely by DefinirEspessuraReal, whose
                // reason text is returned when it rejects the input.
                if (!DefinirEspessuraReal(texto, out string motivo)) { return motivo; }
                return null;
            }
            decimal? desgaste = LerDecimal(texto);
            decimal? espessura = EspessuraQueVale;
            if (!desgaste.HasValue || !espessura.HasValue) { return LanguageManager.T("frmCadastroNovoDispositivo_Espessura_invalida"); }
            // AwayFromZero rounds 2.345 to 2.35, where the default banker's rounding would give
            // 2.34.
            decimal informado = Math.Round(desgaste.Value, 2, MidpointRounding.AwayFromZero);
            // The accepted range is 0 to the current thickness inclusive; anything outside returns
            // a message that includes the formatted thickness.
            if (informado < 0m || informado > espessura.Value) { return Texto4X("entreZeroEEspessura", FormatarMm(espessura)); }
            // For the minimum dimension the entered value is itself the limit; otherwise it counts
            // as wear to subtract. Example: thickness 10.00 with 2.35 entered gives 7.65, while
            // 2.35 on the minimum dimension stays 2.35.
            decimal novoLimite = cota == CotaEditavel4X.Minima ? informado : espessura.Value - informado;
            decimal? atual = LerDecimal(txtDegasteMaximoMM.Text);
            // An empty box reads as null, which never equals the new limit, so it is always filled
            // in.
            if (atual != novoLimite) { txtDegasteMaximoMM.Text = novoLimite.ToString("F2", CultureInfo.CurrentCulture); }
            AtualizarCotas4X();
            return null;
        }

        private void ReabrirRegistroGravado4X(long idRegistro)
        {
            // Does nothing until mVisual4XAplicado is set.
            if (!mVisual4XAplicado) { return; }
            // A positive id is kept in mRegistroPendente4X instead of being opened here.
            if (idRegistro > 0)
            {
                mRegistroPendente4X = idRegistro;
                return;
            }
            // For a new record, keeps the probe id typed on the sheet (only while a part is shown)
            // and the current value of mGeracaoRegistros4X.
            mSondaDoRegistroNovo4X = mQuadro4X?.PecaAtual != null ? txtIdSonda.Text.Trim() : null;
            mGeracaoAoGravar4X = mGeracaoRegistros4X;
        }

        private void CriarLista4X()
        {
            mAbasLista4X = Estilo4X.NovoPainel("pnlAbasLista4X", Tema4X.Janela, DockStyle.Top);
            mAbasLista4X.Height = E4X(V4X_ALTURA_ABAS);
            mAbasLista4X.Paint += PintarAbasLista4X;
            mAbasLista4X.MouseClick += AoClicarAbasLista4X;
            // Uses the tab rectangles saved by the last paint, so the hand cursor shows only over
            // a drawn tab.
            mAbasLista4X.MouseMove += (s, e) => { mAbasLista4X.Cursor = AbaEm4X(e.Location) >= 0 ? Cursors.Hand : Cursors.Default; };
            mLista4X = new ListaSondas4X(mEstilo4X, Texto4X);
            mLista4X.Name = "listaSondas4X";
            mLista4X.Dock = DockStyle.Fill;
            mLista4X.Escolheu += (s, e) => mCasca4X.Executar(() => EscolherSonda4X(e.Item), nameof(EscolherSonda4X));
            mPainelBusca4X = Estilo4X.NovoPainel("pnlBuscaRegistros4X", Tema4X.Fundo, DockStyle.Fill);
            // Stays hidden until MostrarRegistros4X(true) shows the records tab.
            mPainelBusca4X.Visible = false;
            mPainelBusca4X.Paint += PintarResumoRegistros4X;
            mHostBusca4X = Estilo4X.NovoPainel("pnlHostBusca4X", Tema4X.Fundo, DockStyle.Top);
            mHostBusca4X.Height = E4X(46);
            // Re-lays the search box whenever its host changes size.
            mHostBusca4X.Resize += (s, e) => DisporBusca4X();
            mPainelBusca4X.Controls.Add(mHostBusca4X);
            mCartaoLista4X.Controls.Add(mLista4X);
            mCartaoLista4X.Controls.Add(mPainelBusca4X);
            // Added last so its Top dock is laid out before the Fill controls, which then take
            // only the space left under the tabs.
            mCartaoLista4X.Controls.Add(mAbasLista4X);
        }

        private void CriarQuadro4X()
        {
            // Title and subtitle are delegates, so each call reads the current state. The subtitle
            // uses mQuadro4X, which is assigned by the next statement, so it must not be called
            // before then.
            mCabecalhoQuadro4X = new CabecalhoCartao4X(mEstilo4X, mDica4X, "folga")
            {
                Titulo = () => Texto4X("espessuraELimite"),
                Subtitulo = () => mQuadro4X.PecaAtual != null ? Texto4X("doisCortes") : string.Empty
            };
            mQuadro4X = new QuadroEspessura4X(mEstilo4X, mDica4X, Texto4X)
            {
                Name = "quadroEspessura4X",
                Dock = DockStyle.Fill,
                AoConfirmarCota = AoConfirmarCota4X
            };
            // A probe clicked in the diagram is looked up by id in the list and then handled like
            // a pick from the list.
            mQuadro4X.SondaClicado += (s, e) => mCasca4X.Executar(() => EscolherSondaPorId4X(e.Id), "SondaClicado4X");
            mCartaoQuadro4X.Controls.Add(mQuadro4X);
            mCartaoQuadro4X.Controls.Add(mCabecalhoQuadro4X);
            mCabecalhoRegistros4X = new CabecalhoCartao4X(mEstilo4X, mDica4X, "lista-arquivos")
            {
                Titulo = () => Texto4X(string.IsNullOrEmpty(_idArquivoExterno) ? "registrosDaEmpresa" : "registrosDoArquivo"),
                Contagem = () => _cacheVirtualMode.Count,
                Subtitulo = () => Texto4X("cliqueAbreNaFicha")
            };
            mHostGradeRegistros4X = Estilo4X.NovoPainel("pnlGradeRegistros4X", Tema4X.Fundo, DockStyle.Fill);
            mRodapeRegistros4X = Estilo4X.NovoPainel("pnlRodapeRegistros4X", Estilo4X.FundoRodape, DockStyle.Bottom);
            mRodapeRegistros4X.Height = E4X(27);
            mRodapeRegistros4X.Paint += PintarRodapeRegistros4X;
            // Hidden until the records tab is opened.
            mCartaoRegistros4X.Visible = false;
            mCartaoRegistros4X.Controls.Add(mHostGradeRegistros4X);
            mCartaoRegistros4X.Controls.Add(mRodapeRegistros4X);
            mCartaoRegistros4X.Controls.Add(mCabecalhoRegistros4X);
        }

        private void EstilizarRegistros4X()
        {
            // Column auto-sizing is turned off after the grid styling so the column widths are
            // kept as set.
            mEstilo4X.EstilizarGrade(dgvDatos, 26, 28);
            dgvDatos.RowTemplate.Height = E4X(26);
            dgvDatos.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.None;
            mMolduraBusca4X = mEstilo4X.Guardar(new MolduraCampos4X(mHostBusca4X, mEstilo4X.Escala));
            mMolduraBusca4X.Registrar(txt_frmCadastroNovoDispositivo_buscar, mEstilo4X.Icone("pesquisar", 16, Tema4X.Texto2, Tema4X.Fundo), "Ctrl+F");
            // The placeholder is set again once the search box gets a handle, as well as right
            // away below.
            txt_frmCadastroNovoDispositivo_buscar.HandleCreated += (s, e) => DicaDaBusca4X();
            DisporBusca4X();
            DicaDaBusca4X();
        }

        private void DicaDaBusca4X()
        {
            Estilo4X.DicaDaCaixa(txt_frmCadastroNovoDispositivo_buscar, Texto4X("buscarRegistros"));
        }

        private void DisporBusca4X()
        {
            // Skipped until the frame exists and the host has a width. The box is given at least
            // E4X(80) of width even when the host is narrow.
            if (mMolduraBusca4X == null || mHostBusca4X.ClientSize.Width <= 0) { return; }
            mMolduraBusca4X.DefinirArea(txt_frmCadastroNovoDispositivo_buscar, new Rectangle(
                E4X(12), E4X(10), Math.Max(E4X(80), mHostBusca4X.ClientSize.Width - E4X(24)), E4X(28)));
        }

        /// <summary>
        /// Draws the bottom rule, then each tab from left to right: its label, an optional count
        /// badge and an underline for the active tab. Each tab's hit rectangle is stored in
        /// mAreasAbas4X for AbaEm4X.
        /// </summary>
        private void PintarAbasLista4X(object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            int base_ = mAbasLista4X.Height - 1;
            using (Pen fio = new Pen(Tema4X.Borda)) { g.DrawLine(fio, 0, base_, mAbasLista4X.Width, base_); }
            int x = E4X(8);
            // The probe tab gets a count only while a part is shown; a null count means no badge
            // is drawn.
            int? sondas = mQuadro4X.PecaAtual != null ? (int?)mQuadro4X.PecaAtual.Sondas.Count : null;
            string[] rotulos = { Texto4X("sondasDaPeca"), Texto4X("registros") };
            int?[] contagens = { sondas, _cacheVirtualMode.Count };
            // In support mode the loop starts at 1, so only the records tab is drawn.
            for (int i = mModoApoio4X ? 1 : 0; i < 2; i++)
            {
                // Tab 1 is active when the records view is open and tab 0 when it is closed.
                bool ativa = mRegistrosAberto4X == (i == 1);
                Font fonte = ativa ? mEstilo4X.FonteNegrito : mEstilo4X.FonteTexto;
                int largura = Estilo4X.Medir(g, rotulos[i], fonte).Width;
                int inicio = x;
                x += E4X(10);
                Estilo4X.Escrever(g, rotulos[i], fonte, ativa ? Tema4X.Texto : Tema4X.Texto2, x, 0, largura + E4X(2), base_);
                x += largura + E4X(6);
                if (contagens[i].HasValue)
                {
                    // The badge width returned by Contagem moves x on past the badge.
                    x += mEstilo4X.Contagem(g, contagens[i].Value.ToString(CultureInfo.CurrentCulture), x, base_ / 2, Estilo4X.FundoContagem, Tema4X.Texto2) + E4X(6);
                }
                x += E4X(4);
                // The rectangle spans the label, the badge and the padding over the full strip
                // height, so clicks anywhere on a tab count.
                mAreasAbas4X[i] = new Rectangle(inicio, 0, x - inicio, mAbasLista4X.Height);
                if (ativa)
                {
                    using (SolidBrush pincel = new SolidBrush(Tema4X.Acento))
                    {
                        g.FillRectangle(pincel, inicio + E4X(4), base_ - E4X(1), x - inicio - E4X(8), E4X(2));
                    }
                }
            }
        }

        private int AbaEm4X(Point p)
        {
            // In support mode no tab reacts to the mouse, even though the records tab is drawn.
            if (mModoApoio4X) { return -1; }
            if (mAreasAbas4X[0].Contains(p)) { return 0; }
            if (mAreasAbas4X[1].Contains(p)) { return 1; }
            return -1;
        }

        private void AoClicarAbasLista4X(object sender, MouseEventArgs e)
        {
            int aba = AbaEm4X(e.Location);
            if (e.Button == MouseButtons.Left && aba >= 0) { MostrarRegistros4X(aba == 1); }
        }

        private void AtualizarAbasLista4X()
        {
            mAbasLista4X.Invalidate();
            mPainelBusca4X.Invalidate();
        }

        private void MostrarRegistros4X(bool mostrar)
        {
            mRegistrosAberto4X = mostrar;
            mPainelBusca4X.Visible = mostrar;
            mLista4X.Visible = !mostrar;
            mCartaoRegistros4X.Visible = mostrar;
            // The diagram card stays hidden in support mode whichever tab is chosen.
            mCartaoQuadro4X.Visible = !mostrar && !mModoApoio4X;
            // Keeps the records card above its siblings in the shared container.
            mCartaoRegistros4X.BringToFront();
            mAbasLista4X.Invalidate();
        }

        private void MostrarEstadoInicial4X()
        {
            // Keeps the device type text and id as they stand now as the default values.
            mTipoPadrao4X = txtTipoDispositivo.Text;
            mIdTipoPadrao4X = txtIdTipoDispositivo.Text;
            mQuadro4X.SemPeca(Texto4X("abraPelo4XCad"), Texto4X("abraPelo4XCadTexto"));
            mLista4X.Vazia(Texto4X("semPeca"), Texto4X("semPecaTexto"));
            // The form starts on the records tab with empty placeholders in the diagram and the
            // list.
            MostrarRegistros4X(true);
        }

        private void PintarResumoRegistros4X(object sender, PaintEventArgs e)
        {
            int excluidos = 0;
            // Counts rows flagged for deletion. Example: 12 cached rows with 3 flagged shows 9
            // active and 3 deleted.
            foreach (GetSetManagement.GetSetGlobal gs in _cacheVirtualMode) { excluidos += gs.rd_excluir == 1 ? 1 : 0; }
            Graphics g = e.Graphics;
            int x = E4X(14), y = mHostBusca4X.Bottom, h = E4X(20);
            x += Estilo4X.Escrever(g, Texto4X("ativos", _cacheVirtualMode.Count - excluidos), mEstilo4X.FonteTexto, Tema4X.Texto2, x, y, E4X(140), h) + E4X(16);
            // The deleted count and its coloured square appear only when
            // _podeVerExcluidosRecuperar is set.
            if (_podeVerExcluidosRecuperar)
            {
                Rectangle quadrado = new Rectangle(x, y + h / 2 - E4X(5), E4X(10), E4X(10));
                using (SolidBrush pincel = new SolidBrush(ColorTranslator.FromHtml("#FFB4B4")))
                {
                    g.FillRectangle(pincel, quadrado);
                }
                Estilo4X.Escrever(g, Texto4X("excluidos", excluidos), mEstilo4X.FonteTexto, Tema4X.Texto2, quadrado.Right + E4X(6), y, E4X(140), h);
            }
            if (mQuadro4X.PecaAtual != null)
            {
                // Max(1, …) keeps the hint rectangle height positive when the panel is shorter
                // than the text above it.
                Rectangle dica = new Rectangle(E4X(14), y + h + E4X(4), mPainelBusca4X.Width - E4X(28), Math.Max(1, mPainelBusca4X.Height - y - h - E4X(6)));
                TextRenderer.DrawText(g, Texto4X("gradeAbaixo"), mEstilo4X.FontePequena, dica, Tema4X.Texto3, TextFormatFlags.NoPrefix | TextFormatFlags.WordBreak | TextFormatFlags.NoPadding);
            }
        }

        private void PintarRodapeRegistros4X(object sender, PaintEventArgs e)
        {
            Estilo4X.DesenharLinhaDeCima(e.Graphics, mRodapeRegistros4X.Width);
            int centro = mRodapeRegistros4X.Height;
            Estilo4X.Escrever(e.Graphics, Texto4X("total", _cacheVirtualMode.Count), mEstilo4X.FontePequena, Tema4X.Texto2, E4X(12), 0, E4X(200), centro);
            int fim = mRodapeRegistros4X.Width - E4X(12);
            // Legends are placed from right to left: each call returns the left edge, which
            // becomes the right edge of the next legend after a 16-unit gap.
            fim = mEstilo4X.Legenda(e.Graphics, Texto4X("legendaInativo"), Color.Yellow, fim, centro) - E4X(16);
            if (_podeVerExcluidosRecuperar)
            {
                mEstilo4X.Legenda(e.Graphics, Texto4X("legendaExcluido"), ColorTranslator.FromHtml("#FFB4B4"), fim, centro);
            }
        }

        static internal string PastaDasPecas4X()
        {
            // The same folder is used when requesting meshes, validating their paths and deleting
            // them.
            return Path.Combine(Path.GetTempPath(), PASTA_RAIZ_HISTORICO_COMANDOS, "4xcad-peca");
        }

        private void LigarPeca4X()
        {
            // Subscribes to the session's part event; DesligarPeca4X removes the same handler.
            _4XCAD.XCadSessao.PecaPronta += AoChegarPeca4X;
            mPecaLigada4X = true;
            mTempoPeca4X = mEstilo4X.Guardar(new Timer());
            // Timeout for a part request: five seconds after AbrirPeca4X restarts the timer,
            // AoDemorarPeca4X runs.
            mTempoPeca4X.Interval = 5000;
            mTempoPeca4X.Tick += (s, e) => mCasca4X.Executar(AoDemorarPeca4X, "AoDemorarPeca4X");
            tsbAtualizaGrid.Click += (s, e) => mCasca4X.Executar(AbrirPeca4X, "AbrirPeca4X");
            tsbClearUpload.Click += (s, e) => mCasca4X.Executar(DevolverTipoPadrao4X, "DevolverTipoPadrao4X");
            mQuadro4X.AnalisePronta += (s, e) => mCabecalhoQuadro4X.Invalidate();
        }

        private void DesligarPeca4X()
        {
            // A second call does nothing, so the handler is removed only once.
            if (!mPecaLigada4X) { return; }
            mPecaLigada4X = false;
            _4XCAD.XCadSessao.PecaPronta -= AoChegarPeca4X;
            // With no pending token, any later reply is dropped by AoChegarPeca4X and
            // AplicarPeca4X.
            mPedidoPeca4X = null;
            mTempoPeca4X.Stop();
        }

        private void AbrirPeca4X()
        {
            _4XCAD.XCadSessao sessao = _4XCAD.XCadSessao.Atual;
            // No request is made in support mode, without an external file id, or without a
            // connected session.
            if (mModoApoio4X || string.IsNullOrEmpty(_idArquivoExterno) || sessao == null || !sessao.Conectado) { return; }
            string pasta = PastaDasPecas4X();
            Directory.CreateDirectory(pasta);
            LimparSobras4X(pasta);
            // Starts the viewer warm-up here; CarregarPeca4X waits for it before returning its
            // result.
            Peca3D.VisualizadorPeca3D.Aquecer();
            // A 32-hex-digit token with no hyphens, used to match the reply and as the required
            // prefix of every mesh file name.
            mPedidoPeca4X = Guid.NewGuid().ToString("N");
            // If the request is not sent, the token is cleared so no reply can match.
            if (!sessao.PedirPeca(_idArquivoExterno, mPedidoPeca4X, pasta)) { mPedidoPeca4X = null; return; }
            mAbriuPelo4XCad4X = true;
            // The loading placeholder is shown only when no part is on screen; an already loaded
            // part stays visible while it is refreshed.
            if (mQuadro4X.PecaAtual == null)
            {
                mQuadro4X.SemPeca(Texto4X("carregandoPeca"), Texto4X("carregandoPecaTexto"));
                mLista4X.Vazia(Texto4X("carregandoPeca"), string.Empty);
                MostrarRegistros4X(false);
            }
            // Stopping before starting restarts the full five-second interval for a repeated
            // request.
            mTempoPeca4X.Stop();
            mTempoPeca4X.Start();
        }

        private void AoDemorarPeca4X()
        {
            mTempoPeca4X.Stop();
            // The timer is stopped so the timeout fires once. The token is kept, so a late reply
            // can still be applied.
            if (mPedidoPeca4X != null && mQuadro4X.PecaAtual == null) { MostrarSemPeca4X(Texto4X("pecaDemorou")); }
        }

        private void MostrarSemPeca4X(string motivo)
        {
            mQuadro4X.SemPeca(motivo, Texto4X("abraPelo4XCadTexto"));
            mLista4X.Vazia(Texto4X("semPeca"), Texto4X("semPecaTexto"));
            MostrarRegistros4X(true);
            AtualizarTituloJanela4X();
            mCabecalhoFicha4X.Invalidate();
        }

        private void AoChegarPeca4X(object sender, _4XCAD.PecaXCadEventArgs e)
        {
            // Ignores replies after the form is disposed, replies to another request, and any
            // reply when nothing is pending.
            if (IsDisposed || e.Peca.Pedido != mPedidoPeca4X || string.IsNullOrEmpty(mPedidoPeca4X)) { return; }
            mTempoPeca4X.Stop();
            // The token is copied so the worker reports the request it actually loaded, even if
            // the field changes meanwhile.
            string pedido = mPedidoPeca4X;
            _4XCAD.PecaXCad resposta = e.Peca;
            if (resposta.Erro.Length > 0)
            {
                // On an error reply, any mesh files already written are deleted and the request is
                // closed before the reason is shown.
                ApagarMalhas4X(resposta);
                mPedidoPeca4X = null;
                mCasca4X.Executar(() => MostrarSemPeca4X(MotivoDaPeca4X(resposta.Erro)), nameof(MostrarSemPeca4X));
                return;
            }
            string pasta = PastaDasPecas4X();
            // Reading the mesh files happens off the UI thread.
            Task.Run(() => CarregarPeca4X(resposta, pasta, pedido));
        }

        private static string MotivoDaPeca4X(string erro)
        {
            // Unknown error codes fall back to the generic failure text.
            switch (erro)
            {
                case "documento-fechado": return Texto4X("pecaFechada");
                case "sem-malha": return Texto4X("pecaSemMalha");
                default: return Texto4X("pecaFalhou");
            }
        }

        /// <summary>
        /// Runs on a worker thread. Any failure while reading meshes or probes is logged and leaves
        /// peca null, so AplicarPeca4X shows the failure text. The mesh files are deleted in every
        /// case.
        /// </summary>
        private void CarregarPeca4X(_4XCAD.PecaXCad resposta, string pasta, string pedido)
        {
            Peca3D.Peca peca = new Peca3D.Peca();
            List<System.Windows.Media.Media3D.MeshGeometry3D> geometrias = new List<System.Windows.Media.Media3D.MeshGeometry3D>();
            try
            {
                foreach (_4XCAD.MalhaXCad m in resposta.Malhas)
                {
                    Peca3D.MalhaStl malha = Peca3D.MalhaStl.Ler(CaminhoDaMalha4X(pasta, pedido, m.Arquivo));
                    malha.ModelId = m.ModelId;
                    malha.Nome = m.Nome;
                    peca.Malhas.Add(malha);
                    geometrias.Add(Peca3D.VisualizadorPeca3D.Preparar(malha));
                }
                foreach (_4XCAD.SondaXCad s in resposta.Sondas)
                {
                    // The normal and the CAD thickness are optional. The thickness is set only
                    // when LerDecimal yields a value from the reply's text.
                    peca.Sondas.Add(new Peca3D.SondaPeca { Id = s.Id, Nome = s.Nome, Centro = Peca3D.V3.De(s.Centro), Raio = s.Raio, Normal = s.Normal != null ? (Peca3D.V3?)Peca3D.V3.De(s.Normal) : null, ModelId = s.ModelId, MalhaVinculada = s.MalhaVinculada, EspessuraCad = LerDecimal(s.Espessura) is decimal em ? (double?)em : null });
                }
                // Waits on the warm-up started in AbrirPeca4X, using V4X_ESPERA_AQUECER_MS.
                Peca3D.VisualizadorPeca3D.EsperarAquecer(V4X_ESPERA_AQUECER_MS);
            }
            catch (Exception ex)
            {
                LANLENOR.Class.ErroHelper.Registrar(ex, nameof(frmCadastroNovoDispositivo) + "." + nameof(CarregarPeca4X));
                peca = null;
            }
            finally
            {
                ApagarMalhas4X(resposta);
            }
            try
            {
                // Control returns to the UI thread. If the form's handle is gone, BeginInvoke
                // throws InvalidOperationException, which is swallowed and the result dropped.
                BeginInvoke((Action)(() => mCasca4X.Executar(() => AplicarPeca4X(peca, geometrias, pedido), nameof(AplicarPeca4X))));
            }
            catch (InvalidOperationException) { }
        }

        private static string CaminhoDaMalha4X(string pasta, string pedido, string arquivo)
        {
            // Accepts only a bare file name that starts with the token and a hyphen and ends in
            // .stl in any case. Example with token abc: abc-0.stl passes, while ..\abc-0.stl fails
            // because GetFileName strips the directory part.
            if (Path.GetFileName(arquivo) != arquivo || !arquivo.StartsWith(pedido + "-", StringComparison.Ordinal) || !arquivo.EndsWith(".stl", StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidDataException("arquivo de malha inesperado: " + arquivo);
            }
            return Path.Combine(pasta, arquivo);
        }

        private static void ApagarMalhas4X(_4XCAD.PecaXCad resposta)
        {
            foreach (_4XCAD.MalhaXCad m in resposta.Malhas)
            {
                // Each file is deleted on its own, so one rejected name or failed deletion is
                // logged without stopping the rest.
                try { File.Delete(CaminhoDaMalha4X(PastaDasPecas4X(), resposta.Pedido, m.Arquivo)); }
                catch (Exception ex) { LANLENOR.Class.ErroHelper.Registrar(ex, nameof(frmCadastroNovoDispositivo) + "." + nameof(ApagarMalhas4X)); }
            }
        }

        private static void LimparSobras4X(string pasta)
        {
            try
            {
                foreach (string arquivo in Directory.GetFiles(pasta, "*.stl"))
                {
                    // Deletes .stl files whose last write was more than one day ago; an exception
                    // ends the whole sweep and is logged.
                    if (DateTime.UtcNow - File.GetLastWriteTimeUtc(arquivo) > TimeSpan.FromDays(1)) { File.Delete(arquivo); }
                }
            }
            catch (Exception ex) { LANLENOR.Class.ErroHelper.Registrar(ex, nameof(frmCadastroNovoDispositivo) + "." + nameof(LimparSobras4X)); }
        }

        private void AplicarPeca4X(Peca3D.Peca peca, IList<System.Windows.Media.Media3D.MeshGeometry3D> geometrias, string pedido)
        {
            // Drops a result whose token no longer matches, such as after DesligarPeca4X or a
            // newer request.
            if (IsDisposed || pedido != mPedidoPeca4X) { return; }
            mPedidoPeca4X = null;
            if (peca == null) { MostrarSemPeca4X(Texto4X("pecaFalhou")); return; }
            // Captured before MostrarPeca, so it is true only on the first part load.
            bool primeira = mQuadro4X.PecaAtual == null;
            mQuadro4X.MostrarPeca(peca, geometrias, EstadoDaSonda4X, txtIdSonda.Text.Trim());
            // The project probe total is replaced only when it is already positive.
            if (TotalSondasProjeto > 0) { TotalSondasProjeto = peca.Sondas.Count; }
            Dictionary<string, decimal> nominais = new Dictionary<string, decimal>(StringComparer.Ordinal);
            foreach (Peca3D.SondaPeca s in peca.Sondas)
            {
                // Only positive CAD thicknesses become nominal values; a repeated probe id keeps
                // the last one.
                if (s.EspessuraCad.HasValue && s.EspessuraCad.Value > 0) { nominais[s.Id] = (decimal)s.EspessuraCad.Value; }
            }
            DefinirNominaisDaPeca(nominais);
            // Switches from the records tab to the probe list only on the first load, so a refresh
            // keeps the user's tab.
            if (primeira && mRegistrosAberto4X) { MostrarRegistros4X(false); }
            MostrarSondas4X();
            mQuadro4X.EscolherSonda(txtIdSonda.Text.Trim());
            AtualizarCotas4X();
            AtualizarTituloJanela4X();
            AtualizarBarra4X();
            mCabecalhoFicha4X.Invalidate();
            mCabecalhoQuadro4X.Invalidate();
            AbrirRegistroDaAbertura4X();
        }

        private Peca3D.EstadoDaSonda EstadoDaSonda4X(string id)
        {
            // The probe typed on the sheet is current; the others are saved when they have a
            // record and pending when they do not.
            if (string.Equals(id, txtIdSonda.Text.Trim(), StringComparison.Ordinal)) { return Peca3D.EstadoDaSonda.Atual; }
            return TemRegistro4X(id) ? Peca3D.EstadoDaSonda.Gravada : Peca3D.EstadoDaSonda.Pendente;
        }

        private bool TemRegistro4X(string idSonda)
        {
            // A null id returns false here instead of reaching ContainsKey, which throws on a null
            // key.
            return idSonda != null && mRegistros4X.ContainsKey(idSonda);
        }

        private void MostrarSondas4X()
        {
            if (mQuadro4X.PecaAtual == null) { return; }
            List<ItemSonda4X> itens = new List<ItemSonda4X>();
            foreach (Peca3D.SondaPeca s in mQuadro4X.PecaAtual.Sondas)
            {
                // A probe without a record gets a null registro, so it shows as unrecorded and
                // unpaired with the "no record" detail.
                mRegistros4X.TryGetValue(s.Id, out RegistroDaSonda4X registro);
                itens.Add(new ItemSonda4X
                {
                    Id = s.Id,
                    Nome = s.Nome,
                    TemRegistro = registro != null,
                    Pareado = registro != null && registro.IdDispositivo.Length > 0,
                    Detalhe = registro == null ? Texto4X("semRegistro") : DetalheDoRegistro4X(registro)
                });
            }
            mLista4X.Mostrar(itens, txtIdSonda.Text.Trim());
            mAbasLista4X.Invalidate();
            mQuadro4X.PintarSondas();
        }

        private string DetalheDoRegistro4X(RegistroDaSonda4X registro)
        {
            // With no device id, tipo is empty, so instalado falls back to the empty id. The
            // result is then just the number unless TextoDaEntrada4X returns text.
            string tipo = registro.IdDispositivo.Length == 0 ? string.Empty : ApelidoDoDispositivo4X(registro.IdDispositivo);
            string numero = registro.Serie.Length > 0 ? Texto4X("serieNumero", registro.Serie) : Texto4X("registroMinusculo", registro.IdRegistro);
            string instalado = tipo.Length > 0 ? tipo : registro.IdDispositivo;
            string entrada = TextoDaEntrada4X(registro.IdDispositivo, registro.Entrada);
            if (entrada.Length > 0) { instalado = instalado + " · " + entrada; }
            // The parts are joined with " · ", for example the serial text, the device nickname
            // and the input text.
            return instalado.Length > 0 ? numero + " · " + instalado : numero;
        }

        private void EscolherSondaPorId4X(string id)
        {
            foreach (ItemSonda4X item in mLista4X.Itens)
            {
                // The first list item with a matching id is used; an unknown id does nothing.
                if (item.Id == id) { EscolherSonda4X(item); return; }
            }
        }

        private void EscolherSonda4X(ItemSonda4X item)
        {
            // A probe that already has a record is taken with false and its record opened; any
            // other probe is taken with true and no record is opened.
            if (mRegistros4X.TryGetValue(item.Id, out RegistroDaSonda4X registro))
            {
                AssumirSonda4X(item.Id, false);
                AbrirRegistro4X(registro.IdRegistro);
                return;
            }
            AssumirSonda4X(item.Id, true);
        }
    }
}
