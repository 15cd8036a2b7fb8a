/*
 * Builds a card-style layout on top of the wear-over-time chart form and hooks it into the chart's
 * loading and drawing. PrepararVisual4X runs once per form, guarded by mVisual4XAplicado. It runs
 * each named setup step through ExecutarPasso4X, so a step that throws is logged and the later
 * steps still run. The hooks AgendarCargaComFiltro4X, FiltrarSondaGrafico4X, AjustarGraficoAo4X
 * and DecorarGraficoPrincipal4X do nothing until that flag is set, so before setup the form keeps
 * its plain behaviour. DecorarGraficoPrincipal4X hides the plot's own series and draws the chosen
 * probe's series itself, recomputing derived data only when the data changed.
 */
namespace LANLENOR.Visual.graficoSonda
{
    using System;
    using System.Diagnostics;
    using System.Drawing;
    using System.Globalization;
    using System.Windows.Forms;
    using Npgsql;
    using ScottPlot;
    using ScottPlot.Plottables;
    using ScottPlot.WinForms;
    using LANLENOR.BD;
    using LANLENOR.Class;

    public partial class graficoSonda : Form, IFormularioTraduzivel
    {
        public bool AbertoPeloCad4X { get; set; }
        public string ArquivoCad4X { get; set; }
        public string ArquivoPeca4X { get; set; }

        /// <summary>
        /// An early return on the flag keeps a second call from adding the layout again or
        /// subscribing Shown and Disposed twice. The flag is set only after every step has run, and
        /// it is set even if some steps failed, because ExecutarPasso4X swallows their exceptions.
        /// </summary>
        private void PrepararVisual4X()
        {
            if (mVisual4XAplicado)
                return;
            // This call runs outside ExecutarPasso4X, so an exception here reaches the caller and
            // leaves the flag unset.
            AlinharFonteBase4X();
            mEstilo4X = new LANLENOR.Class.Estilo4X(LANLENOR.Class.Estilo4X.EscalaDaTela());
            mDica4X = mEstilo4X.Guardar<System.Windows.Forms.ToolTip>(new System.Windows.Forms.ToolTip());
            ExecutarPasso4X(delegate { LANLENOR.Class.Icone4X.Aplicar(this); }, "icone");
            // Order matters: the structure step creates the cards and headers that the later
            // divider, chart, bar and grid steps style, and the texts step runs last so it finds
            // every control already built.
            ExecutarPasso4X(MontarEstrutura4X, "estrutura");
            ExecutarPasso4X(PrepararDivisoriaColuna4X, "divisoriaColuna");
            ExecutarPasso4X(ConfigurarControleDoGrafico4X, "controleGrafico");
            ExecutarPasso4X(EstilizarBarra4X, "barra");
            ExecutarPasso4X(EstilizarGrade4X, "grade");
            ExecutarPasso4X(AjustarJanela4X, "janela");
            ExecutarPasso4X(AtualizarTextos4X, "textos");
            Shown += AoMostrar4X;
            Disposed += AoDescartar4X;
            mVisual4XAplicado = true;
        }

        private void AoAplicarIdioma4X()
        {
            // Reuses the texts step under the step name "idioma", so an error during a language
            // change is logged apart from one during setup.
            ExecutarPasso4X(AtualizarTextos4X, "idioma");
        }

        /// <summary>
        /// Once the layout is active, sets both the field and the caller's ref flag to postpone the
        /// load. Before setup it leaves the ref argument untouched, so the caller keeps its own
        /// decision.
        /// </summary>
        private void AgendarCargaComFiltro4X(ref bool adiada)
        {
            if (!mVisual4XAplicado)
                return;
            mCargaAdiada4X = true;
            adiada = true;
        }

        /// <summary>
        /// Hides every probe except the chosen one only when a choice exists, using an exact
        /// ordinal match: with "S1" chosen, "s1" is hidden. If nothing is chosen, the caller's
        /// value of mostrar is kept.
        /// </summary>
        private void FiltrarSondaGrafico4X(string idSonda, ref bool mostrar)
        {
            if (mVisual4XAplicado && !string.IsNullOrEmpty(mSondaEscolhido4X))
                mostrar = StringComparer.Ordinal.Equals(idSonda, mSondaEscolhido4X);
        }

        private void AjustarGraficoAo4X()
        {
            if (!mVisual4XAplicado || mEstilo4X == null)
                return;
            // Uses the highlight background when any line is loaded and the theme background when
            // the list is empty.
            System.Drawing.Color fundo = mLinhas4X.Count > 0 ? V4X_FUNDO_ESCOLHIDA : LANLENOR.Class.Tema4X.Fundo;
            EstilizarPlot4X(gspDesgasteTempo.Plot, fundo, AlturaLogica4X(gspDesgasteTempo));
        }

        /// <summary>
        /// Redraws the main chart for the probe in mSondaEscolhido4X. Any exception is logged
        /// rather than thrown, so a drawing failure leaves the chart as it was partway through.
        /// </summary>
        private void DecorarGraficoPrincipal4X()
        {
            if (!mVisual4XAplicado || mEstilo4X == null)
                return;
            try
            {
                Plot grafico = gspDesgasteTempo.Plot;
                grafico.HideLegend();
                // Hides the chart's own scatter and signal series so they do not show alongside
                // the series drawn below. They stay in the plot and are not removed.
                foreach (IPlottable grafico2 in grafico.PlottableList)
                {
                    if (grafico2 is Scatter || grafico2 is SignalXY)
                        grafico2.IsVisible = false;
                }
                // The list signature detects a change in the loaded lines. Resetting the stored
                // ranges to NaN makes the range test below treat them as missing.
                long assinatura = AssinaturaListas4X();
                bool dadosMudaram = assinatura != mAssinaturaListas4X;
                mAssinaturaListas4X = assinatura;
                if (dadosMudaram)
                {
                    ReiniciarLeituras4X();
                    mUltimoXMin4X = double.NaN;
                    mUltimoXMax4X = double.NaN;
                    mFaixaPrincipalXMin4X = double.NaN;
                    mFaixaPrincipalXMax4X = double.NaN;
                }
                // Derived data, scales and periods are rebuilt when the lines changed or when the
                // data version moved past the one the lines were built from; otherwise the cached
                // values are reused.
                if (dadosMudaram || VersaoDados4X() != mVersaoLinhas4X)
                {
                    AtualizarDadosLinhas4X();
                    CalcularEscalas4X();
                    CalcularPeriodos4X();
                    AgendarAtualizacaoLinhas4X();
                }
                var principal = LinhaDe4X(mSondaEscolhido4X);
                // The test is written as a negation so that NaN bounds count as missing: any
                // comparison with NaN is false. Min 0 and max 10 gives false; NaN and 10, or 5 and
                // 5, gives true.
                bool faltaFaixaPrincipal = !(mFaixaPrincipalXMax4X > mFaixaPrincipalXMin4X);
                double intervaloXPrincipal;
                double intervaloXFim;
                FaixaDoPrincipal4X(principal, out intervaloXPrincipal, out intervaloXFim);
                mSpanVisivel4X = intervaloXFim - intervaloXPrincipal;
                double alturaParaEscala = AlturaLogica4X(gspDesgasteTempo);
                DesenharSerie4X(grafico, principal, intervaloXPrincipal, intervaloXFim, LarguraLogica4X(gspDesgasteTempo), alturaParaEscala, V4X_FUNDO_ESCOLHIDA);
                DesenharSeloPeriodo4X(grafico, principal, intervaloXPrincipal);
                grafico.Axes.Left.TickGenerator = MarcasDesgaste4X(alturaParaEscala);
                AplicarTravaY4X(grafico);
                // Limits are set only when the range was missing and the new span is not empty.
                // Later redraws leave the current axis limits as they are until the data changes
                // again.
                if (faltaFaixaPrincipal && intervaloXFim > intervaloXPrincipal)
                {
                    grafico.Axes.SetLimits(intervaloXPrincipal, intervaloXFim, mYMin4X, mYMax4X);
                    mFaixaPrincipalXMin4X = intervaloXPrincipal;
                    mFaixaPrincipalXMax4X = intervaloXFim;
                }
                ReaplicarDestaqueDaLista4X();
            }
            catch (Exception erro)
            {
                ErroHelper.Registrar(erro, "graficoSonda.DecorarGraficoPrincipal4X");
            }
        }

        private static string Texto4X(string chave)
        {
            // All keys share the V4X_PREFIXO_TEXTO prefix, so callers pass only the short key,
            // such as "filtro".
            return LanguageManager.T(V4X_PREFIXO_TEXTO + chave);
        }

        private static string Texto4X(string chave, params object[] valores)
        {
            // Uses the current culture, so numbers in the translated template follow the user's
            // locale.
            return string.Format(CultureInfo.CurrentCulture, LanguageManager.T(V4X_PREFIXO_TEXTO + chave), valores);
        }

        private int E4X(int px)
        {
            // Before PrepararVisual4X creates mEstilo4X, sizes are returned unscaled.
            if (mEstilo4X != null)
                return mEstilo4X.E(px);
            return px;
        }

        private static void ExecutarPasso4X(Action passo, string nome)
        {
            // The measuring delegate is read once into a local, so the same delegate that decided
            // whether to start the stopwatch also receives the result. Time is reported only for
            // steps that finish; a failure is logged under "graficoSonda.Visual4X." plus the step
            // name, such as "graficoSonda.Visual4X.barra".
            var registrar = MedidorDePassos4X;
            Stopwatch relogio = registrar == null ? null : Stopwatch.StartNew();
            try
            {
                passo();
                if (registrar != null)
                    registrar(nome, relogio.ElapsedMilliseconds);
            }
            catch (Exception erro)
            {
                ErroHelper.Registrar(erro, "graficoSonda.Visual4X." + nome);
            }
        }

        private void AlinharFonteBase4X()
        {
            // SystemFonts returns a new Font on each access, so the using block disposes only this
            // copy. The form's new font is built from its family and size, not from the copy
            // itself.
            using (Font fonteDoSistema = SystemFonts.MessageBoxFont)
            {
                Font fonteAtual = Font;
                if (fonteDoSistema == null || fonteAtual == null)
                    return;
                // The font is left alone when the family name matches and the size differs by less
                // than 0.1 point. Only family and size are replaced; the current style is kept.
                if (fonteAtual.FontFamily.Name == fonteDoSistema.FontFamily.Name && Math.Abs(fonteAtual.Size - fonteDoSistema.Size) < 0.1f)
                    return;
                Font = new Font(fonteDoSistema.FontFamily, fonteDoSistema.Size, fonteAtual.Style, GraphicsUnit.Point);
            }
        }

        /// <summary>
        /// Builds three cards: wear on the left, and part and readings stacked in a right column.
        /// WinForms docks children from the last one added back to the first, so the Bottom and
        /// Right panels added last claim their edges first, and the Fill cards added first get the
        /// space that remains.
        /// </summary>
        private void MontarEstrutura4X()
        {
            BackColor = LANLENOR.Class.Estilo4X.FundoArea;
            Opacity = 1;
            mCabecalhoDesgaste4X = new CabecalhoCartao4X(mEstilo4X, mDica4X, "resultados");
            mCabecalhoDesgaste4X.Name = "cabDesgaste4X";
            mCabecalhoDesgaste4X.Titulo = () => Texto4X("cartaoDesgaste");
            // Returns null rather than 0 when no probe is loaded.
            mCabecalhoDesgaste4X.Contagem = () => SondasCarregados4X() > 0 ? (int?)SondasCarregados4X() : null;
            mCabecalhoDesgaste4X.Subtitulo = SubtituloDesgaste4X;
            // The filter action calls the existing toolbar handler, and its tooltip reads
            // tsbFiltro.Text, so the tooltip follows that button's translation.
            mCabecalhoDesgaste4X.Acrescentar(new AcaoCartao4X
            {
                Icone = mEstilo4X.Icone("filtrar", 16, LANLENOR.Class.Tema4X.Texto2, LANLENOR.Class.Tema4X.Janela),
                Texto = () => Texto4X("filtro"),
                Dica = () => tsbFiltro.Text,
                Clique = (s, e) => tsbFiltro_Click(tsbFiltro, EventArgs.Empty)
            });
            AcrescentarSeletorPeriodo4X(mCabecalhoDesgaste4X);
            AcrescentarSeletorJuntas4X(mCabecalhoDesgaste4X);
            AcrescentarVerTudo4X(mCabecalhoDesgaste4X);
            mCartaoDesgaste4X = NovoCartao4X("pnlDesgaste4X", DockStyle.Fill, MontarListaLinhas4X(), mCabecalhoDesgaste4X);
            mCabecalhoPeca4X = new CabecalhoCartao4X(mEstilo4X, mDica4X, "ubicar-sensores");
            mCabecalhoPeca4X.Name = "cabPeca4X";
            mCabecalhoPeca4X.Titulo = () => Texto4X("cartaoPeca");
            mCabecalhoPeca4X.Subtitulo = () => (mPeca4X ?? string.Empty);
            AcrescentarEnquadrar4X(mCabecalhoPeca4X);
            AcrescentarEtiquetas4X(mCabecalhoPeca4X);
            AcrescentarPlanos4X(mCabecalhoPeca4X);
            AcrescentarVistas4X(mCabecalhoPeca4X);
            mCorpoPeca4X = LANLENOR.Class.Estilo4X.NovoPainel("pnlCorpoPeca4X", LANLENOR.Class.Tema4X.Fundo, DockStyle.Fill);
            mCorpoPeca4X.Paint += DesenharMensagemPeca4X;
            mIconePeca4X = mEstilo4X.Icone("ubicar-sensores", 24, LANLENOR.Class.Tema4X.Acento, LANLENOR.Class.Tema4X.Fundo);
            mCartaoPeca4X = NovoCartao4X("pnlPeca4X", DockStyle.Fill, mCorpoPeca4X, mCabecalhoPeca4X);
            mCabecalhoLeituras4X = new CabecalhoCartao4X(mEstilo4X, mDica4X, "historico");
            mCabecalhoLeituras4X.Name = "cabLeituras4X";
            mCabecalhoLeituras4X.Titulo = () => Texto4X("cartaoLeituras");
            mCartaoLeituras4X = NovoCartao4X("pnlLeituras4X", DockStyle.Bottom, MontarLeituras4X(), mCabecalhoLeituras4X);
            // Fixed sizes go through E4X so they scale with the screen factor taken at setup.
            mCartaoLeituras4X.Height = E4X(V4X_ALTURA_LEITURAS);
            mColunaDireita4X = LANLENOR.Class.Estilo4X.NovoPainel("pnlColunaDireita4X", LANLENOR.Class.Estilo4X.FundoArea, DockStyle.Right);
            mColunaDireita4X.Width = E4X(V4X_COLUNA_DIREITA);
            mColunaDireita4X.Controls.Add(mCartaoPeca4X);
            mColunaDireita4X.Controls.Add(NovoEspaco4X("pnlDivisoria4X", DockStyle.Bottom));
            mColunaDireita4X.Controls.Add(mCartaoLeituras4X);
            PrepararDivisoria4X();
            mRaiz4X = LANLENOR.Class.Estilo4X.NovoPainel("pnlRaiz4X", LANLENOR.Class.Estilo4X.FundoArea, DockStyle.Fill);
            mRaiz4X.Padding = new Padding(E4X(V4X_ESPACO));
            mRaiz4X.Controls.Add(mCartaoDesgaste4X);
            mRaiz4X.Controls.Add(NovoEspaco4X("pnlEspacoColuna4X", DockStyle.Right));
            mRaiz4X.Controls.Add(mColunaDireita4X);
            Controls.Add(mRaiz4X);
            // BringToFront moves the root to the front of the form's z-order, so it is docked last
            // and fills the space left by the form's other docked controls.
            mRaiz4X.BringToFront();
        }
    }
}
