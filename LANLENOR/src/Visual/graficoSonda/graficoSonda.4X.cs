/*
 * Builds and drives the styled ("4X") shell of the probe chart window: it makes cards and spacers,
 * sizes the window to the screen and re-skins the toolbar, then finishes opening after the form is
 * shown. After data is loaded, it prepares one row per probe, applies loaded rules and redraws the
 * main plot. A background query then fetches the part's product code and connection time, and the
 * result is posted back to the UI thread. Shared fields such as _filtroIdSondas, _dadosPorSonda,
 * mLinhas4X and mRegistros4X hold the state these steps read, so opening must run in the order set
 * by ConcluirAbertura4X.
 */
using LANLENOR.BD;
using LANLENOR.Class;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using _4XCAD;
using Npgsql;
using ScottPlot;
using ScottPlot.WinForms;

namespace LANLENOR.Visual.graficoSonda
{
    public partial class graficoSonda
    {
        /// <summary>
        /// Wraps a content control in a styled card with its header. The content is added before
        /// the header so that, by WinForms docking order, a docked header claims its edge before
        /// the Fill content takes the rest of the card.
        /// </summary>
        private PainelEstilo4X NovoCartao4X(string nome, DockStyle encaixe, Control conteudo, CabecalhoCartao4X cabecalho)
        {
            PainelEstilo4X cartao = Estilo4X.NovoCartao(nome, encaixe);
            conteudo.Anchor = AnchorStyles.Top | AnchorStyles.Left;
            conteudo.Margin = Padding.Empty;
            conteudo.Dock = DockStyle.Fill;
            cartao.Controls.Add(conteudo);
            cartao.Controls.Add(cabecalho);
            return cartao;
        }

        private PainelEstilo4X NovoEspaco4X(string nome, DockStyle encaixe)
        {
            PainelEstilo4X espaco = Estilo4X.NovoPainel(nome, Estilo4X.FundoArea, encaixe);
            // Both width and height are set, so the spacer keeps its size whichever edge it is
            // docked to.
            espaco.Width = E4X(V4X_ESPACO);
            espaco.Height = E4X(V4X_ESPACO);
            return espaco;
        }

        private void EstilizarGrade4X()
        {
            mEstilo4X.EstilizarGrade(dgvDatosDesgasteTempo, ORDEM_CADASTRO_DISPOSITIVO_APAGAR, 30);
            // The hook is attached after the grid is styled, so Estilo4X.PintarTituloDeColuna
            // draws every column title.
            dgvDatosDesgasteTempo.CellPainting += PintarTituloGrade4X;
        }

        private void PintarTituloGrade4X(object sender, DataGridViewCellPaintingEventArgs e)
        {
            // A RowIndex of -1 is the header row, and a ColumnIndex of at least 0 leaves out the
            // top-left corner cell, which has column index -1.
            if (e.RowIndex == -1 && e.ColumnIndex >= 0) Estilo4X.PintarTituloDeColuna(e);
        }

        /// <summary>
        /// Sizes the window to the working area of the screen under the mouse pointer, not to the
        /// primary screen.
        /// </summary>
        private void AjustarJanela4X()
        {
            Rectangle tela = Screen.FromPoint(System.Windows.Forms.Cursor.Position).WorkingArea;
            // Width is the smaller of E4X(1200) and the screen width less a margin. With a working
            // area 1000 wide, E4X(1200) of 1200 and a margin of 40, the width is min(1200, 960) =
            // 960.
            int largura = Math.Min(E4X(1200), tela.Width - E4X(V4X_FOLGA_TELA));
            int altura = Math.Min(E4X(V4X_ALTURA_JANELA), tela.Height - E4X(V4X_FOLGA_TELA));
            FormBorderStyle = FormBorderStyle.Sizable;
            MaximizeBox = true;
            // Each minimum is capped by the size just chosen, so MinimumSize can never force the
            // window past the working area.
            MinimumSize = new Size(Math.Min(E4X(V4X_LARGURA_MINIMA), largura), Math.Min(E4X(V4X_ALTURA_MINIMA), altura));
            Size = new Size(largura, altura);
        }

        /// <summary>
        /// Paint handler for the part area. It draws a placeholder message only while the part
        /// viewer is absent or hidden.
        /// </summary>
        private void DesenharMensagemPeca4X(object sender, PaintEventArgs e)
        {
            Control quadro = (Control)sender;
            if (mVisualizador4X != null && mVisualizador4X.Visible) return;
            // The window counts as loading when it was opened from CAD or a part file name is set.
            // Otherwise it shows the no-CAD title with a detail line.
            bool carregando = AbertoPeloCad4X || !string.IsNullOrEmpty(ArquivoPeca4X);
            string titulo = carregando ? Texto4X("pecaCarregando") : Texto4X("pecaSemCad");
            string detalhe = carregando ? null : Texto4X("pecaSemCadDetalhe");
            // A stored title overrides both texts. Its detail may be null or empty, and then no
            // detail line is drawn.
            if (!string.IsNullOrEmpty(mTituloPeca4X))
            {
                titulo = mTituloPeca4X;
                detalhe = mDetalhePeca4X;
            }
            int meio = quadro.Height / 2;
            // The icon is centred horizontally and drawn above the vertical middle, with the title
            // band just below it.
            if (mIconePeca4X != null) e.Graphics.DrawImage(mIconePeca4X, (quadro.Width - mIconePeca4X.Width) / 2, meio - mIconePeca4X.Height - E4X(V4X_COLUNA_NOME_SONDA));
            Rectangle faixaTitulo = new Rectangle(E4X(24), meio - E4X(6), quadro.Width - E4X(V4X_CACHE_DETALHE), E4X(22));
            TextRenderer.DrawText(e.Graphics, titulo, mEstilo4X.FonteNegrito, faixaTitulo, Tema4X.Texto, TextFormatFlags.EndEllipsis | TextFormatFlags.HorizontalCenter | TextFormatFlags.NoPrefix | TextFormatFlags.VerticalCenter);
            if (!string.IsNullOrEmpty(detalhe))
            {
                Rectangle faixaDetalhe = new Rectangle(E4X(36), meio + E4X(V4X_COLUNA_SONDA_GRADE), quadro.Width - E4X(72), E4X(V4X_FOLGA_TELA));
                TextRenderer.DrawText(e.Graphics, detalhe, mEstilo4X.FonteTexto, faixaDetalhe, Tema4X.Texto2, TextFormatFlags.HorizontalCenter | TextFormatFlags.NoPrefix | TextFormatFlags.WordBreak);
            }
        }

        private void AoMostrar4X(object sender, System.EventArgs e)
        {
            // Deferred with BeginInvoke so the rest of the opening runs after the Shown event
            // returns and the form is already on screen.
            BeginInvoke(new Action(ConcluirAbertura4X));
        }

        /// <summary>
        /// Runs the opening steps in a fixed order. Each step goes to ExecutarPasso4X with a label.
        /// CriarBotaoApagarDadosSonda runs before ArrumarBotoesDaAbertura4X, which places the
        /// view-on-part button next to _tsbApagarDadosSonda when that field is set.
        /// </summary>
        private void ConcluirAbertura4X()
        {
            // The form can be disposed between BeginInvoke and this call, so nothing runs then.
            if (IsDisposed) return;
            ExecutarPasso4X(CriarBotaoApagarDadosSonda, "apagarDados");
            ExecutarPasso4X(IniciarAoVivo, "aoVivo");
            ExecutarPasso4X(ArrumarBotoesDaAbertura4X, "botoes");
            ExecutarPasso4X(IniciarPeca4X, "peca");
            ExecutarPasso4X(AtualizarTextos4X, "textos");
            // With deferred loading, Refresh paints the window at once before the background load
            // starts. Otherwise the post-load work runs here directly.
            if (mCargaAdiada4X)
            {
                Refresh();
                CarregarEmSegundoPlano4X();
            }
            else ExecutarPasso4X(AposCarga4X, "aposCarga");
        }

        /// <summary>
        /// Post-load work. It can run more than once, but the no-filter preparation and rule
        /// application happen only on the first call, because mDadosCarregados4X is set here.
        /// </summary>
        private void AposCarga4X()
        {
            bool carregouAgora = !mDadosCarregados4X;
            mDadosCarregados4X = true;
            // With no probe filter, the rows are built from every probe in _dadosPorSonda by
            // PrepararSemFiltro4X.
            if (carregouAgora && (_filtroIdSondas == null || _filtroIdSondas.Count == 0)) ExecutarPasso4X(PrepararSemFiltro4X, "semFiltro");
            bool regrasAplicadas = false;
            if (carregouAgora) regrasAplicadas = AplicarRegrasCarregadas4X();
            ExecutarPasso4X(delegate { AtualizarLinhas4X(true); }, "linhas");
            // The plot is redrawn with its zoom kept only when rules were applied on this call and
            // a cache exists to redraw from.
            if (regrasAplicadas && TemCacheParaReplotar()) ExecutarPasso4X(ReplotarAdaptativoPreservandoZoom, "regras");
            mPeriodo4X = PeriodoCarregado4X();
            AtualizarTextos4X();
            ConsultarPecaEmSegundoPlano4X();
        }

        /// <summary>
        /// Counts probes by the best source available: the built rows first, then the per-probe
        /// data, then the filter size, and 0 when none of these exist.
        /// </summary>
        private int SondasCarregados4X()
        {
            if (mLinhas4X.Count > 0) return mLinhas4X.Count;
            if (_dadosPorSonda != null && _dadosPorSonda.Count > 0) return _dadosPorSonda.Count;
            return _filtroIdSondas != null ? _filtroIdSondas.Count : 0;
        }

        /// <summary>
        /// Finds the overall loaded time span and returns the localised period text, or null when
        /// no timestamps exist.
        /// </summary>
        private string PeriodoCarregado4X()
        {
            DateTime? primeiro = null;
            DateTime? ultimo = null;
            // Uses each probe's timestamp list when per-probe data exists, or else the single
            // _listaTimestamps list.
            IEnumerable<List<DateTime>> periodos = (_dadosPorSonda != null && _dadosPorSonda.Count > 0) ? System.Linq.Enumerable.Select(_dadosPorSonda.Values, (Tuple<string, List<DateTime>, List<double>> v) => v.Item2) : new List<DateTime>[] { _listaTimestamps };
            foreach (List<DateTime> periodo in periodos)
            {
                if (periodo == null || periodo.Count == 0) continue;
                // The first and last elements are taken as each list's start and end, so each list
                // must be in ascending order. For lists 08:00–10:00 and 07:30–09:00 the result
                // spans 07:30 to 10:00.
                DateTime inicio = periodo[0];
                DateTime fim = periodo[periodo.Count - 1];
                primeiro = !primeiro.HasValue || inicio < primeiro.Value ? inicio : primeiro;
                ultimo = !ultimo.HasValue || fim > ultimo.Value ? fim : ultimo;
            }
            if (!primeiro.HasValue) return null;
            string formato = Texto4X("formatoDataHora");
            return Texto4X("periodo", primeiro.Value.ToString(formato, System.Globalization.CultureInfo.CurrentCulture), ultimo.Value.ToString(formato, System.Globalization.CultureInfo.CurrentCulture));
        }

        /// <summary>
        /// Looks up the part's product code off the UI thread, then shows it in the title and shows
        /// the query time as the connection state.
        /// </summary>
        private void ConsultarPecaEmSegundoPlano4X()
        {
            if (_filtroIdSondas == null || _filtroIdSondas.Count == 0) return;
            // The filter and company are copied into locals before Task.Run, so the background
            // thread does not read fields the UI thread may change.
            string[] sondas = _filtroIdSondas.ToArray();
            int empresa = _filtroIdEmpresa;
            // ms stays null if any step throws, and MostrarConexao4X then shows the no-connection
            // text.
            System.Threading.Tasks.Task.Run(delegate
            {
                string peca = null;
                int? ms = null;
                ConexionNpgsqlPostgreSQL conexao = null;
                try
                {
                    conexao = new ConexionNpgsqlPostgreSQL();
                    NpgsqlConnection ligacao = conexao.getConexionPostgreSQL();
                    System.Diagnostics.Stopwatch cronometro = System.Diagnostics.Stopwatch.StartNew();
                    string sql = "SELECT pid_codigo_produto, pid_revisao_produto\n                                     FROM \"pacoteInfoDesgaste\"\n                                    WHERE pid_id_sensor_software = ANY(@sondas)\n                                      AND (@empresa > 0 AND pid_id_empresa = @empresa)\n                                    ORDER BY pid_timestamp_utc DESC\n                                    LIMIT 1";
                    // When TemBarrasGuardado4X is true, the query is replaced by
                    // SQL_PECA_PELO_RESUMO4X. The chosen text is passed through PorSonda4X before
                    // it runs.
                    if (TemBarrasGuardado4X()) sql = SQL_PECA_PELO_RESUMO4X;
                    using (NpgsqlCommand comando = new NpgsqlCommand(PorSonda4X(sql), ligacao))
                    {
                        comando.Parameters.AddWithValue("@sondas", sondas);
                        comando.Parameters.AddWithValue("@empresa", empresa);
                        using (NpgsqlDataReader leitor = comando.ExecuteReader(CommandBehavior.Default))
                        {
                            // Only the first row is read. A null product code leaves peca null, so
                            // the title keeps its probes-only form.
                            if (leitor.Read() && !leitor.IsDBNull(leitor.GetOrdinal("pid_codigo_produto")))
                            {
                                string codigo = Convert.ToString(leitor.GetValue(leitor.GetOrdinal("pid_codigo_produto")));
                                string revisao = leitor.IsDBNull(leitor.GetOrdinal("pid_revisao_produto")) ? null : Convert.ToString(leitor.GetValue(leitor.GetOrdinal("pid_revisao_produto")));
                                // The revision is appended after a space when it is not blank. For
                                // example, code "A123" with revision "B" gives "A123 B", and a
                                // blank revision gives "A123".
                                peca = string.IsNullOrWhiteSpace(revisao) ? codigo : codigo + " " + revisao;
                            }
                        }
                    }
                    ms = (int)cronometro.ElapsedMilliseconds;
                }
                catch (Exception erro) { ErroHelper.Registrar(erro, "graficoSonda.ConsultarPecaEmSegundoPlano4X"); }
                finally { if (conexao != null) conexao.closeConexionPostgreSQL(); }
                if (IsDisposed || !IsHandleCreated) return;
                // Control and form state is updated only on the UI thread, so the results are
                // marshalled back with BeginInvoke and checked again for disposal.
                BeginInvoke(new Action(delegate
                {
                    if (IsDisposed) return;
                    mPeca4X = peca;
                    MostrarConexao4X(ms);
                    AtualizarTextos4X();
                }));
            });
        }

        /// <summary>
        /// Refreshes the window title and toolbar texts, and invalidates the custom-drawn panels so
        /// they repaint with the current language and counts.
        /// </summary>
        private void AtualizarTextos4X()
        {
            // mEstilo4X is null before styling and after AoDescartar4X, so nothing is touched
            // then.
            if (mEstilo4X == null) return;
            Text = TituloJanela4X();
            AtualizarTextosBarra4X();
            // A null header means the card layout is not built yet, so only the title and toolbar
            // are updated.
            if (mCabecalhoDesgaste4X == null) return;
            mCabecalhoDesgaste4X.Invalidate();
            mCabecalhoPeca4X.Invalidate();
            foreach (LinhaSonda4X linha in mLinhas4X)
            {
                linha.Painel.Invalidate();
                linha.AreaGrafico.Invalidate();
            }
            mCabecalhoLeituras4X.Invalidate();
            mCorpoPeca4X.Invalidate();
        }

        /// <summary>
        /// Gives one of three titles: the plain title when no probes are loaded, probes only, or
        /// the part code with the probes.
        /// </summary>
        private string TituloJanela4X()
        {
            int quantos = SondasCarregados4X();
            if (quantos <= 0) return Texto4X("titulo");
            string sondas = TextoSondas4X(quantos);
            return string.IsNullOrEmpty(mPeca4X) ? Texto4X("tituloSondas", sondas) : Texto4X("tituloPeca", mPeca4X, sondas);
        }

        private static string TextoSondas4X(int quantos)
        {
            // Picks the singular text for exactly one probe and the plural text, with the count,
            // for anything else.
            return quantos == 1 ? Texto4X("sondasUm") : Texto4X("sondasVarios", quantos);
        }

        private void AoDescartar4X(object sender, EventArgs e)
        {
            // toolStripLabel is removed from toolStrip1 in EstilizarBarra4X, so disposing the
            // strip does not release it. It is disposed here instead.
            tabControl1.Dispose();
            toolStripLabel.Dispose();
            DescartarLinhas4X();
            FecharMenuVazio4X();
            DescartarLeituras4X();
            DescartarPeca4X();
            // mEstilo4X is set to null after Dispose, so later calls to AtualizarTextos4X return
            // early.
            if (mEstilo4X != null) { mEstilo4X.Dispose(); mEstilo4X = null; }
        }

        /// <summary>
        /// Re-skins the existing toolbar buttons with icon names and adds the percentage, status
        /// texts, view-on-part and empty-periods items.
        /// </summary>
        private void EstilizarBarra4X()
        {
            mBarra4X = new BarraComandos4X(toolStrip1, mEstilo4X);
            mBarra4X.Botao(tsbSair, "sair");
            mBarra4X.Botao(tsbRecuperarExcluido, "recuperar-excluido");
            mBarra4X.Botao(tsbSendUpload, "enviar-upload");
            mBarra4X.Botao(tsbFiltro, "filtrar");
            mBarra4X.Botao(tsbSalvarEnviar, "salvar-enviar");
            mBarra4X.Botao(tsbGuardar, "salvar");
            mBarra4X.Botao(tsbAdicinar, "adicionar");
            mBarra4X.Botao(tsbAlterar, "editar");
            mBarra4X.Botao(tsbClearUpload, "limpar");
            mBarra4X.Botao(tsbExcluirPerm, "excluir-permanente");
            mBarra4X.Botao(tsbExcluir, "excluir");
            mBarra4X.Botao(tsbAtualizaGrid, "atualizar");
            mBarra4X.SeparadorAEsquerdaDe(tsbSair);
            tsbSair.Click += AoClicarSair4X;
            mPercentual4X = mBarra4X.NovoRotulo("tslPercentual4X");
            mPercentual4X.Visible = false;
            toolStrip1.Items.Insert(toolStrip1.Items.IndexOf(tsbProgressBar) + 1, mPercentual4X);
            // The old label leaves the strip, but its TextChanged still feeds mPercentual4X
            // through EspelharPercentual4X.
            toolStrip1.Items.Remove(toolStripLabel);
            mBarra4X.Carga(tsbProgressBar, mPercentual4X, mPercentual4X);
            toolStripLabel.TextChanged += EspelharPercentual4X;
            ToolStripItem destaque = toolStrip1.Items["tslCarregado4X"];
            // The probes text goes after the tslCarregado4X item when one exists, and after the
            // percentage label otherwise.
            mSondas4X = mBarra4X.TextoDepoisDe(destaque != null ? destaque : mPercentual4X, "tslSondas4X");
            mAcima4X = mBarra4X.TextoDepoisDe(mSondas4X, "tslAcima4X");
            // The item just before each status text is treated as that text's separator, and it is
            // hidden and shown along with it.
            mSeparadorAcima4X = toolStrip1.Items[toolStrip1.Items.IndexOf(mAcima4X) - 1];
            mAcima4X.Visible = false;
            mSeparadorAcima4X.Visible = false;
            mSemDispositivo4X = mBarra4X.TextoDepoisDe(mAcima4X, "tslSemDispositivo4X");
            mSeparadorSemDispositivo4X = toolStrip1.Items[toolStrip1.Items.IndexOf(mSemDispositivo4X) - 1];
            mSemDispositivo4X.Visible = false;
            mSeparadorSemDispositivo4X.Visible = false;
            mBarra4X.ConexaoDepoisDe(mSemDispositivo4X);
            mVerNaPeca4X = new ToolStripButton();
            mVerNaPeca4X.Name = "tsbVerNaPeca4X";
            mVerNaPeca4X.Alignment = ToolStripItemAlignment.Right;
            mVerNaPeca4X.Visible = false;
            mVerNaPeca4X.Click += AoClicarVerNaPeca4X;
            mBarra4X.Botao(mVerNaPeca4X, "ubicar-sensores");
            toolStrip1.Items.Add(mVerNaPeca4X);
            mVazios4X = new ToolStripButton();
            mVazios4X.Name = "tsbVazios4X";
            mVazios4X.Alignment = ToolStripItemAlignment.Right;
            mVazios4X.Click += delegate { ExecutarPasso4X(AbrirJanelaVazios4X, "vazios"); };
            mBarra4X.Botao(mVazios4X, "relogio");
            toolStrip1.Items.Add(mVazios4X);
            // The empty-periods button is moved to the left of tsbSendUpload.
            mBarra4X.PorAEsquerdaDe(mVazios4X, tsbSendUpload);
        }

        /// <summary>
        /// Copies the progress percentage from the old label to mPercentual4X. The completion text
        /// maps to "100%". Otherwise the digits before '%' are parsed, so "45 %" gives "45%".
        /// </summary>
        private void EspelharPercentual4X(object sender, EventArgs e)
        {
            string texto = toolStripLabel.Text ?? string.Empty;
            string percentual = null;
            if (texto == LANLENOR.Class.LanguageManager.T(V4X_TEXTO_CARGA_CONCLUIDA)) percentual = "100%";
            else
            {
                int onde = texto.IndexOf('%');
                int valor;
                // The check onde > 0 skips text that starts with '%'. Text with no valid number
                // leaves the label unchanged.
                if (onde > 0 && int.TryParse(texto.Substring(0, onde).Trim(), System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out valor)) percentual = valor + "%";
            }
            // The label is assigned only when its text differs from the new value.
            if (percentual != null && mPercentual4X.Text != percentual) mPercentual4X.Text = percentual;
        }

        /// <summary>
        /// Places the view-on-part button once. It goes left of a separator beside the
        /// delete-probe-data button when that button exists, or beside tsbFiltro otherwise.
        /// </summary>
        private void ArrumarBotoesDaAbertura4X()
        {
            if (mBotoesDaAberturaArrumados4X) return;
            mBotoesDaAberturaArrumados4X = true;
            if (_tsbApagarDadosSonda != null)
            {
                mBarra4X.Botao(_tsbApagarDadosSonda, "excluir-permanente");
                mSeparadorPeca4X = mBarra4X.SeparadorAEsquerdaDe(_tsbApagarDadosSonda);
                mBarra4X.PorAEsquerdaDe(mVerNaPeca4X, mSeparadorPeca4X);
            }
            else
            {
                mBarra4X.PorAEsquerdaDe(mVerNaPeca4X, tsbFiltro);
                mSeparadorPeca4X = mBarra4X.SeparadorAEsquerdaDe(tsbFiltro);
                mBarra4X.PorAEsquerdaDe(mVerNaPeca4X, mSeparadorPeca4X);
            }
            // The button and its separator are shown only when the window was opened from CAD.
            mVerNaPeca4X.Visible = AbertoPeloCad4X;
            mSeparadorPeca4X.Visible = AbertoPeloCad4X;
            PrepararAvisoNovas4X();
            AplicarModoLeituras4X();
        }

        private void AtualizarTextosBarra4X()
        {
            if (mBarra4X == null) return;
            mBarra4X.TextoCarregado(Texto4X("carregado"));
            int quantos = SondasCarregados4X();
            mSondas4X.Text = quantos > 0 ? TextoSondas4X(quantos) : string.Empty;
            int acima = AcimaDoLimite4X();
            // The over-limit and no-device texts are set for any count, but they and their
            // separators are visible only when the count is above zero.
            mAcima4X.Text = acima == 1 ? Texto4X("acimaUm") : Texto4X("acimaVarios", acima);
            mAcima4X.Visible = acima > 0;
            mSeparadorAcima4X.Visible = acima > 0;
            int semDispositivo = SondasSemDispositivo4X().Count;
            mSemDispositivo4X.Text = semDispositivo == 1 ? Texto4X("semDispositivoUm") : Texto4X("semDispositivoVarios", semDispositivo);
            mSemDispositivo4X.Visible = semDispositivo > 0;
            mSeparadorSemDispositivo4X.Visible = semDispositivo > 0;
            mVerNaPeca4X.Text = Texto4X("verNaPeca");
            mVerNaPeca4X.ToolTipText = mVerNaPeca4X.Text;
            mVazios4X.Text = Texto4X("botaoVazios");
            mVazios4X.ToolTipText = mVazios4X.Text;
        }

        private void MostrarConexao4X(int? ms)
        {
            // A measured time shows the connected text with milliseconds. Null shows the
            // no-connection text, and the bool tells the bar which state to show.
            if (mBarra4X != null) mBarra4X.MostrarConexao(ms.HasValue ? Texto4X("conectadoMs", ms.Value) : Texto4X("semConexao"), ms.HasValue);
        }

        private void AoClicarSair4X(object sender, EventArgs e)
        {
            Close();
        }

        private void AoClicarVerNaPeca4X(object sender, EventArgs e)
        {
            try
            {
                XCadSessao sessao = XCadSessao.Atual;
                // Activates the CAD session only when one exists and is connected. Errors are
                // logged, not raised.
                if (sessao != null && sessao.Conectado) sessao.Ativar();
            }
            catch (Exception erro) { ErroHelper.Registrar(erro, "graficoSonda.AoClicarVerNaPeca4X"); }
        }

        /// <summary>
        /// Builds the scrolling list of probe rows with a footer. The main plot control is moved
        /// into the list and starts hidden.
        /// </summary>
        private PainelEstilo4X MontarListaLinhas4X()
        {
            mFonteValor4X = mEstilo4X.Guardar(new Font("Segoe UI Semibold", 13f));
            mIconeInfo4X = mEstilo4X.Icone("informacao", 16, Tema4X.Texto3, Tema4X.Fundo);
            mListaLinhas4X = Estilo4X.NovoPainel("pnlLinhas4X", Tema4X.Fundo, DockStyle.Fill);
            mListaLinhas4X.AutoScroll = true;
            mListaLinhas4X.Resize += AoRedimensionarLista4X;
            mListaLinhas4X.Paint += DesenharListaVazia4X;
            mRodapeDesgaste4X = Estilo4X.NovoPainel("pnlRodapeDesgaste4X", Estilo4X.FundoRodape, DockStyle.Bottom);
            mRodapeDesgaste4X.Height = E4X(30);
            mRodapeDesgaste4X.Paint += DesenharRodapeDesgaste4X;
            gspDesgasteTempo.Visible = false;
            gspDesgasteTempo.Dock = DockStyle.Fill;
            mListaLinhas4X.Controls.Add(gspDesgasteTempo);
            // The sync timer is only created and wired here. Its Tick runs AoSincronizar4X every
            // V4X_SINCRONIA_MS once it is started.
            mTimerSincronia4X = new Timer();
            mTimerSincronia4X.Interval = V4X_SINCRONIA_MS;
            mTimerSincronia4X.Tick += AoSincronizar4X;
            PainelEstilo4X conteudo = Estilo4X.NovoPainel("pnlConteudoDesgaste4X", Tema4X.Fundo, DockStyle.Fill);
            conteudo.Controls.Add(mListaLinhas4X);
            // The Fill list is added before the Bottom footer, so the footer docks first and the
            // list fills the space above it.
            conteudo.Controls.Add(mRodapeDesgaste4X);
            return conteudo;
        }

        /// <summary>
        /// Attaches the main plot and grid handlers once. Both preparation paths call it, and the
        /// guard stops handlers from being added twice.
        /// </summary>
        private void PrepararGraficoPrincipal4X()
        {
            if (mGraficoPrincipalPreparado4X) return;
            mGraficoPrincipalPreparado4X = true;
            // Any change to the axis limits schedules a sync through AgendarSincronia4X.
            gspDesgasteTempo.Plot.RenderManager.AxisLimitsChanged += delegate { AgendarSincronia4X(); };
            gspDesgasteTempo.Plot.RenderManager.RenderStarting += delegate
            {
                EsconderDestaqueDeOutraSonda4X();
                ReposicionarTextosNaBorda4X(gspDesgasteTempo.Plot);
            };
            // mTeclaNaGrade4X is true from PreviewKeyDown until KeyUp, so selection changes made
            // while a key is held in the grid can be told apart.
            dgvDatosDesgasteTempo.PreviewKeyDown += delegate { mTeclaNaGrade4X = true; };
            dgvDatosDesgasteTempo.KeyUp += delegate { mTeclaNaGrade4X = false; };
            dgvDatosDesgasteTempo.SelectionChanged += AoMudarSelecaoGrade4X;
        }

        private void PrepararSondasDaPeca4X()
        {
            // Prepares the rows from the records queried for the filtered probes and, when opened
            // from CAD, the CAD file.
            PrepararSondasDaPeca4X(ConsultarRegistros4X(SondasDosRegistros4X(), ArquivoDosRegistros4X()));
        }

        private string[] SondasDosRegistros4X()
        {
            // Returns an empty array rather than null when no filter is set.
            return _filtroIdSondas != null ? _filtroIdSondas.ToArray() : new string[0];
        }

        private string ArquivoDosRegistros4X()
        {
            return AbertoPeloCad4X ? ArquivoCad4X : null;
        }

        /// <summary>
        /// Stores the records, then builds and lays out one row per probe with the chosen probe's
        /// row holding the main plot.
        /// </summary>
        private void PrepararSondasDaPeca4X(List<RegistroSonda4X> registros)
        {
            PrepararGraficoPrincipal4X();
            IniciarCargaRegras4X();
            // The chosen probe defaults to the first filtered probe, before any probes from the
            // file are appended.
            if (string.IsNullOrEmpty(mSondaEscolhido4X) && _filtroIdSondas != null && _filtroIdSondas.Count > 0) mSondaEscolhido4X = _filtroIdSondas[0];
            string arquivoPeca = ArquivoDosRegistros4X();
            GuardarRegistros4X(registros);
            if (!string.IsNullOrEmpty(arquivoPeca))
            {
                // When a part file is set, probes whose records name that file are appended after
                // the existing filter, keeping order and skipping ones already present. Filter
                // [S1] with records S2 and S1 on file F and S3 on file G gives [S1, S2].
                List<string> ordem = new List<string>(_filtroIdSondas);
                foreach (RegistroSonda4X registro in mRegistros4X.Values)
                {
                    if (string.Equals(registro.IdArquivo, arquivoPeca, StringComparison.Ordinal) && !ordem.Contains(registro.IdSonda)) ordem.Add(registro.IdSonda);
                }
                _filtroIdSondas = ordem;
            }
            GarantirLinhas4X(IdsDasSondas4X());
            AtualizarDadosLinhas4X();
            ColocarGraficoPrincipal4X(LinhaDe4X(mSondaEscolhido4X));
            DisporLinhas4X();
        }

        /// <summary>
        /// Path used when no probe filter exists. The rows come from every probe key in
        /// _dadosPorSonda, and the first row becomes the chosen probe if none is set.
        /// </summary>
        private void PrepararSemFiltro4X()
        {
            PrepararGraficoPrincipal4X();
            IniciarCargaRegras4X();
            AplicarRegrasCarregadas4X();
            GuardarRegistros4X(ConsultarRegistros4X(_dadosPorSonda.Keys.ToArray(), null));
            // The percentage is forced to 100% and the connection time from the records query is
            // shown.
            if (mPercentual4X != null) mPercentual4X.Text = "100%";
            MostrarConexao4X(mIdaBancoRegistros4X);
            GarantirLinhas4X(IdsDasSondas4X());
            if (string.IsNullOrEmpty(mSondaEscolhido4X) && mLinhas4X.Count > 0) mSondaEscolhido4X = mLinhas4X[0].IdSonda;
            AtualizarDadosLinhas4X();
            ColocarGraficoPrincipal4X(LinhaDe4X(mSondaEscolhido4X));
            DisporLinhas4X();
            // With data present, the caches are refreshed and the plot is redrawn. Once the plot
            // is ready, the main X range fields are reset to NaN, DefinirTempoDoPrincipal4X runs
            // for the chosen probe's row, and the plot is redrawn a second time.
            if (_dadosPorSonda.Count > 0)
            {
                AtualizarCachesAposPlotarDadosPorSonda();
                ReplotarAdaptativoPreservandoZoom();
                if (PlotPronto())
                {
                    mFaixaPrincipalXMin4X = double.NaN;
                    mFaixaPrincipalXMax4X = double.NaN;
                    DefinirTempoDoPrincipal4X(LinhaDe4X(mSondaEscolhido4X));
                    ReplotarAdaptativoPreservandoZoom();
                }
            }
        }

        /// <summary>
        /// Adds records keyed by probe id. The first record for a probe wins and later ones are
        /// ignored, as are records with an empty id, so records [S1:a, S1:b] keep S1:a.
        /// </summary>
        private void GuardarRegistros4X(List<RegistroSonda4X> registros)
        {
            foreach (RegistroSonda4X registro in registros)
            {
                if (!string.IsNullOrEmpty(registro.IdSonda) && !mRegistros4X.ContainsKey(registro.IdSonda)) mRegistros4X[registro.IdSonda] = registro;
            }
        }

    }
}
