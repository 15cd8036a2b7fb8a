using Peca3D;
using LANLENOR.Class;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Windows.Media.Media3D;

namespace LANLENOR
{
    /// <summary>
    /// O conteúdo do separador "Quadro de espessura (4X)".
    ///
    /// À esquerda a peça em 3D; ao lado, dois cortes perpendiculares à normal da sonda,
    /// desenhados no plano, com os segmentos ideais e os reais e o desgaste entre eles
    /// (CorteEspessura4X).
    ///
    /// A **barra fina** por cima dos cortes troca de *par de planos*: X–Z / Y–Z / X–Y.
    ///
    /// Por baixo, uma *legenda* comum: a amostra de cada linha do corte.
    /// </summary>
    internal sealed class QuadroEspessura4X : Panel
    {
        // os pares de planos que a barra oferece, pela ordem em que aparecem
        private static readonly Peca3D.ParDePlanos[] PARES =
        {
            Peca3D.ParDePlanos.DoZ, Peca3D.ParDePlanos.DoY, Peca3D.ParDePlanos.DoX
        };

        // as chaves dos textos de cada par. As siglas (XZ/YZ/XY) são universais, não traduzem.
        private static readonly string[] TEXTOS_PARES = { "xzEyz", "xyEyz", "xyExz" };

        private const int ALTURA_BARRA = 33;
        private const int ALTURA_LEGENDA = 27;
        private const int ALTURA_TITULO_3D = 26;
        private const double ESPESSURA_NA_ALTURA = 0.40;
        private const int LARGURA_AMPLA = 1100;
        private const int ALTURA_MINIMA_COM_LEGENDA = 200;

        private readonly Estilo4X mEstilo;
        private readonly ToolTip mDica;
        private readonly Func<string, string> mTexto;
        private readonly PainelEstilo4X mBarra, mCorpo, mLegenda, mPainel3D, mTitulo3D;
        private readonly Rectangle[] mAreasPares = new Rectangle[PARES.Length];
        private readonly CorteEspessura4X mCorteA, mCorteB;
        private readonly Image mIconeEnquadrar;
        private Rectangle mAreaEnquadrar;
        private VisualizadorPeca3D mVisualizador;
        private bool mSemVisualizador;        // o visualizador falhou uma vez: não se tenta mais
        private Peca3D.Peca mPeca;            // a peça à mostra (sem malhas — essas ficam no visualizador)
        private string mIdSonda;              // a sonda desta peça à mostra (por identificação)
        private Peca3D.ParDePlanos mPar;      // a escolha do utilizador; o valor por omissão = automático
        private Peca3D.AnaliseDoPonto mAnalise;
        private int mGeracao;                 // quem está a caminho: o resto chega velho, ignora-se
        private Func<string, Peca3D.EstadoDaSonda> mEstado;
        private bool mTem3D;
        private bool mMostrando;              // sem peça à mostra os cortes não se mostram

        /// <summary>
        /// Sonda clicada no desenho da peça (evento repassado do visualizador).
        /// </summary>
        public event EventHandler<Peca3D.SondaClicadoEventArgs> SondaClicado;

        /// <summary>
        /// A análise da sonda à mostra ficou pronta (ou a peça/sonda deixou de ser analisável).
        /// </summary>
        public event EventHandler AnalisePronta;

        /// <param name="texto">Resolve um texto por chave.</param>
        public QuadroEspessura4X(Estilo4X estilo, ToolTip dica, Func<string, string> texto)
        {
            mEstilo = estilo;
            mDica = dica;
            mTexto = texto;
            Tag = "keep-font";

            BackColor = Tema4X.Fundo;

            mBarra = Estilo4X.NovoPainel("pnlPlanos4X", Tema4X.Fundo, DockStyle.Top);
            mBarra.Height = E(ALTURA_BARRA);
            mBarra.Paint += PintarBarra;
            mBarra.MouseClick += AoClicarBarra;
            mBarra.MouseMove += delegate(object s, MouseEventArgs e) { mBarra.Cursor = ParEm(e.Location) >= 0 ? Cursors.Hand : Cursors.Default; };

            mLegenda = Estilo4X.NovoPainel("pnlLegendaCortes4X", Tema4X.Fundo, DockStyle.Bottom);
            mLegenda.Height = E(ALTURA_LEGENDA);
            mLegenda.Paint += PintarLegenda;

            mCorpo = Estilo4X.NovoPainel("pnlCorpoCortes4X", Tema4X.Fundo, DockStyle.Fill);
            mCorpo.Resize += delegate { Dispor(); };
            mCorpo.Paint += PintarCorpo;

            mPainel3D = Estilo4X.NovoPainel("pnlPeca3D4X", Color.White, DockStyle.None);

            mTitulo3D = Estilo4X.NovoPainel("pnlTituloPeca3D4X", Tema4X.Fundo, DockStyle.Top);
            mTitulo3D.Height = E(ALTURA_TITULO_3D);
            mTitulo3D.Paint += PintarTitulo3D;
            mTitulo3D.MouseClick += AoClicarTitulo3D;
            mTitulo3D.MouseMove += delegate(object s, MouseEventArgs e) { mTitulo3D.Cursor = mAreaEnquadrar.Contains(e.Location) ? Cursors.Hand : Cursors.Default; };
            mPainel3D.Controls.Add(mTitulo3D);   // o visualizador vai depois, acima do título

            mIconeEnquadrar = mEstilo.Icone("enquadrar", 16, Tema4X.Texto2, Tema4X.Fundo);

            mCorteA = new CorteEspessura4X(estilo, dica, texto) { Name = "corteA4X" };
            mCorteB = new CorteEspessura4X(estilo, dica, texto) { Name = "corteB4X" };

            mCorpo.Controls.Add(mPainel3D);
            mCorpo.Controls.Add(mCorteA);
            mCorpo.Controls.Add(mCorteB);

            Controls.Add(mCorpo);
            Controls.Add(mLegenda);
            Controls.Add(mBarra);

            MostrarPartes(false);
        }

        // o texto por chave do dono; referenciando o método, lê os textos do momento (e troca quando a língua troca)
        private int E(int px) { return mEstilo.E(px); }
        private string T(string chave) { return mTexto(chave); }

        // as cotas editáveis nos cortes: a confirmação devolve o erro ("" = aceite)
        public Func<CotaEditavel4X, string, string> AoConfirmarCota
        {
            // The same confirmation handler serves both cuts.
            set { mCorteA.AoConfirmar = value; mCorteB.AoConfirmar = value; }
        }

        /// <summary>A peça à mostra.</summary>
        public Peca3D.Peca PecaAtual { get { return mPeca; } }

        /// <summary>A análise da sonda à mostra — os segmentos dos cortes e as espessuras.</summary>
        public Peca3D.AnaliseDoPonto Analise { get { return mAnalise; } }

        /// <summary>Os cortes.</summary>
        internal CorteEspessura4X CorteA { get { return mCorteA; } }
        internal CorteEspessura4X CorteB { get { return mCorteB; } }

        /// <summary>O visualizador 3D (a peça e o plano do corte).</summary>
        internal Peca3D.VisualizadorPeca3D Visualizador { get { return mVisualizador; } }

        /// <summary>O aviso que está no corpo quando falta a peça ou a sonda.</summary>
        internal string Aviso { get { return mTituloAviso; } }

        /// <summary>
        /// Há uma cota a editar num dos cortes.
        /// </summary>
        public bool EditandoCota { get { return mCorteA.Editando || mCorteB.Editando; } }

        private string mTituloAviso = string.Empty;
        private string mTextoAviso = string.Empty;

        // ───────────────────────── a entrada ─────────────────────────

        /// <summary>Mostra os quadros de espessura da sonda escolhida, na peça aberta.</summary>
        public void MostrarPeca(Peca3D.Peca peca, IList<MeshGeometry3D> geometrias,
            Func<string, Peca3D.EstadoDaSonda> estado, string idSonda)
        {
            mPeca = peca;
            mIdSonda = idSonda;
            mEstado = estado;
            mTituloAviso = string.Empty;
            mTextoAviso = string.Empty;
            MostrarPartes(true);

            // The viewer is created lazily on the first part shown; if it cannot be created, the
            // part is still analysed but not drawn.
            CriarVisualizador();
            if (mVisualizador != null)
            {
                mVisualizador.Mostrar(peca, geometrias, LadoDeForaDasSondas(peca));
            }

            PintarSondas();
        }

        // o lado de fora da peça nessa sonda: o oposto do sentido para dentro da espessura
        // medida. Sem espessura, a normal da sonda.
        private Peca3D.V3 LadoDeForaDasSondas(Peca3D.Peca peca)
        {
            var sonda = peca.Sonda(mIdSonda);
            if (sonda == null || !sonda.Normal.HasValue)
            {
                // Falls back to the first probe with a normal when the id is missing from the part
                // or its probe has no plane.
                sonda = peca.Sondas.Find(s => s.Normal.HasValue);   // a id pode estar velha ou sem plano
            }
            if (sonda == null)
            {
                // With no probe that has a normal, +Z is used as the outside direction.
                return new Peca3D.V3(0, 0, 1);
            }
            var medida = EspessuraPeca.Medir(sonda.Centro, sonda.Normal.Value, peca.MalhasDe(sonda));
            // The outside is the reverse of the measured inward direction; without a measurement
            // the probe normal is used.
            return medida.Existe ? medida.ParaDentro * -1.0 : sonda.Normal.Value;
        }

        /// <summary>Cria o visualizador 3D; se falhar, fica só o aviso no título.</summary>
        private void CriarVisualizador()
        {
            // Creation is tried at most once; after a failure mSemVisualizador stays true and the
            // title shows the missing-viewer text.
            if (mVisualizador != null || mSemVisualizador) return;
            try
            {
                mVisualizador = new Peca3D.VisualizadorPeca3D { Name = "visualizadorPeca3D" };
                mVisualizador.Dock = DockStyle.Fill;

                // a sonda clicada no desenho repassada
                mVisualizador.SondaClicado += delegate(object s, Peca3D.SondaClicadoEventArgs e)
                {
                    var ouvinte = SondaClicado;
                    if (ouvinte != null) ouvinte(this, e);
                };

                // depois do título: ele acompanha a largura do que sobra do painel
                mPainel3D.Controls.Add(mVisualizador);
                // The viewer is added after the title and brought to front so, with both docked,
                // the title keeps the top strip and the viewer fills the rest.
                mVisualizador.BringToFront();
                mTem3D = true;
            }
            catch (Exception e)
            {
                ErroHelper.Registrar(e, "QuadroEspessura4X.CriarVisualizador");
                mSemVisualizador = true;
                mVisualizador = null;
                mTem3D = false;
                mPainel3D.Invalidate();
            }
        }

        /// <summary>
        /// Nada para mostrar (não há peça, ou a sonda saiu dela): o aviso no corpo,
        /// os cortes fora.
        /// </summary>
        public void SemPeca(string titulo, string texto)
        {
            // Bumping the generation makes any analysis still running for the previous part be
            // discarded when it arrives.
            mGeracao++;    // o cálculo que ainda estivesse no caminho é de uma peça que já foi
            mPeca = null;
            mAnalise = null;
            mTituloAviso = titulo ?? string.Empty;
            mTextoAviso = texto ?? string.Empty;
            mCorteA.CancelarEdicao();
            mCorteB.CancelarEdicao();
            if (mVisualizador != null) mVisualizador.Limpar();
            MostrarPartes(false);
            mBarra.Invalidate();
            mCorpo.Invalidate();
        }

        // ───────────────────────── a escolha da sonda e o cálculo ─────────────────────────

        /// <summary>A sonda em volta de quem se calcula.</summary>
        public void EscolherSonda(string id)
        {
            mIdSonda = id;
            Calcular();
            PintarSondas();
        }

        /// <summary>Repinta as sondas no visualizador.</summary>
        public void PintarSondas()
        {
            if (mVisualizador == null || mPeca == null || mEstado == null) return;
            mVisualizador.PintarSondas(mEstado);
        }

        /// <summary>Os dados das cotas para os dois cortes.</summary>
        public void MostrarDados(DadosCotas4X dados)
        {
            mCorteA.MostrarDados(dados);
            mCorteB.MostrarDados(dados);
        }

        // A análise anda num thread de fundo: ao mudar de peça, o que lá ficou à espera
        // (ou no meio) traz a geração velha e não se aplica.
        private void Calcular()
        {
            // Taking the new generation before any early return means even a call that stops here
            // (no part, no probe) turns away whatever older analysis is still running.
            var geracao = ++mGeracao;
            var peca = mPeca;
            var sonda = peca == null ? null : peca.Sonda(mIdSonda);
            mCorteA.CancelarEdicao();     // as cotas desenhadas são de outra medição
            mCorteB.CancelarEdicao();
            if (peca == null) return;
            if (sonda == null)
            {
                Aplicar(null, T("sondaForaDaPeca"));
                return;
            }
            if (!sonda.Normal.HasValue)
            {
                Aplicar(null, T("sondaSemPlano"));
                return;
            }
            // The pair, part and probe are copied to locals so the background task works on the
            // values of this moment, not on fields the UI thread may change meanwhile.
            var par = mPar;
            Task.Run(() =>
            {
                Peca3D.AnaliseDoPonto analise = null;
                try
                {
                    // A failing analysis leaves analise null; the UI still receives the callback
                    // and shows the "no thickness" message instead of waiting forever.
                    analise = Peca3D.AnaliseDoPonto.Calcular(peca, sonda, par);
                }
                catch (Exception e)
                {
                    ErroHelper.Registrar(e, "QuadroEspessura4X.Calcular");
                }
                try
                {
                    // BeginInvoke throws InvalidOperationException once the handle is gone, so a
                    // task finishing after the screen closed ends quietly in the catch below.
                    BeginInvoke(new Action(() =>
                    {
                        // The result is applied only if no newer Calcular, SemPeca or Dispose has
                        // bumped mGeracao since this run took its number; a late result for an
                        // older probe or part would otherwise overwrite the current cuts.
                        if (IsDisposed || geracao != mGeracao) return;   // saiu-se ou mudou-se de peça: o resto não é deste ecrã
                        Aplicar(analise, analise == null ? T("sondaSemEspessura") : null);
                    }));
                }
                catch (InvalidOperationException) { }   // o ecrã fechou-se no meio: nada a receber
            });
        }

        private void Aplicar(Peca3D.AnaliseDoPonto analise, string motivo)
        {
            mAnalise = analise;
            if (analise == null)
            {
                mCorteA.MostrarMensagem(motivo);
                mCorteB.MostrarMensagem(string.Empty);
            }
            else
            {
                MostrarCortes();
            }
            if (mVisualizador != null) mVisualizador.MostrarCortes(analise);
            mBarra.Invalidate();   // o texto do par passa a dizer quem o escolheu
            var ouvintes = AnalisePronta;
            if (ouvintes != null) ouvintes(this, EventArgs.Empty);
        }

        // ───────────────────────── os cortes ─────────────────────────

        private void MostrarCortes()
        {
            // Dispor calls this on every resize, including before any analysis, so a null analysis
            // must be a no-op.
            if (mAnalise == null) return;
            var espessura = mAnalise.Espessura.Valor;
            // os dois cortes partilham a mesma altura: para que a espessura se leia igual nos dois
            var altura = ESPESSURA_NA_ALTURA * Math.Min(mCorteA.AlturaDoDesenho, mCorteB.AlturaDoDesenho) / espessura;
            mCorteA.Mostrar(mAnalise.A, espessura, altura);
            mCorteB.Mostrar(mAnalise.B, espessura, altura);
        }

        private void MostrarPartes(bool mostrar)
        {
            mMostrando = mostrar;
            mPainel3D.Visible = mostrar;
            mCorteA.Visible = mostrar;
            mCorteB.Visible = mostrar;
            mBarra.Visible = mostrar;
            MostrarLegenda();
            Dispor();
        }

        /// <summary>
        /// A legenda aparece só quando cabe: numa janela baixa os cortes são espremidos,
        /// e uns *pen*s e um quadradinho sozinhos também não contam nenhuma história.
        /// </summary>
        private void MostrarLegenda()
        {
            // The legend shows only when parts are shown and the panel is at least
            // ALTURA_MINIMA_COM_LEGENDA (scaled) tall.
            var cabe = mMostrando && ClientSize.Height >= E(ALTURA_MINIMA_COM_LEGENDA);
            if (mLegenda.Visible != cabe) mLegenda.Visible = cabe;
            // Bringing the filled body to the front keeps docking order right when the legend's
            // visibility changes, so the body fills what the bar and legend leave.
            mCorpo.BringToFront();
        }

        protected override void OnResize(EventArgs eventargs)
        {
            // OnResize can run from the base constructor before mCorpo exists, hence the null
            // check.
            if (mCorpo != null) MostrarLegenda();
            base.OnResize(eventargs);
        }

        private void Dispor()
        {
            int largura = mCorpo.ClientSize.Width, altura = mCorpo.ClientSize.Height;
            // Layout is skipped while the body has no size, e.g. before the first resize, so no
            // negative bounds are set.
            if (largura <= 0 || altura <= 0) return;

            // o 3D à esquerda e os dois cortes a partilhar o resto por igual: o primeiro
            // corte colado ao 3D, o segundo na margem direita
            var w3d = (int)(largura * (largura < E(LARGURA_AMPLA) ? 0.31 : 0.41));
            // Two pixels are kept free for the one-pixel dividers drawn left of each cut in
            // PintarCorpo.
            var resto = largura - w3d - 2;
            var metade = resto / 2;
            mPainel3D.Bounds = new Rectangle(0, 0, w3d, altura);
            mCorteA.Bounds = new Rectangle(w3d + 1, 0, metade, altura);
            // The second cut takes resto - metade so an odd remainder is not lost.
            mCorteB.Bounds = new Rectangle(w3d + 2 + metade, 0, resto - metade, altura);
            mCorpo.Invalidate();   // os traços dos divisores do corpo
            MostrarCortes();
        }

        private void PintarCorpo(object remetente, PaintEventArgs e)
        {
            if (mCorteA.Visible)
            {
                // os divisores à esquerda de cada corte, na altura toda do corpo
                using (var linha = new Pen(Tema4X.Separador))
                {
                    e.Graphics.DrawLine(linha, mCorteA.Left - 1, 0, mCorteA.Left - 1, mCorpo.Height);
                    e.Graphics.DrawLine(linha, mCorteB.Left - 1, 0, mCorteB.Left - 1, mCorpo.Height);
                }
                return;
            }

            // o aviso, no meio do corpo
            var area = Rectangle.Inflate(mCorpo.ClientRectangle, -E(24), 0);
            var centro = area.Height / 2;
            TextRenderer.DrawText(e.Graphics, mTituloAviso, mEstilo.FonteTitulo,
                new Rectangle(area.Left, centro - E(26), area.Width, E(24)),
                Tema4X.Texto, TextFormatFlags.EndEllipsis | TextFormatFlags.HorizontalCenter
                    | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter
                    | TextFormatFlags.NoPadding);
            TextRenderer.DrawText(e.Graphics, mTextoAviso, mEstilo.FonteTexto,
                new Rectangle(area.Left, centro + E(2), area.Width, E(44)),
                Tema4X.Texto2, TextFormatFlags.HorizontalCenter | TextFormatFlags.NoPrefix | TextFormatFlags.WordBreak);
        }

        private void PintarTitulo3D(object remetente, PaintEventArgs e)
        {
            var x = E(12);
            var altura = mTitulo3D.Height;
            x += Estilo4X.Escrever(e.Graphics, T("pecaEm3D"), mEstilo.FontePequenaNegrito,
                Tema4X.Texto, x, 0, mTitulo3D.Width - x, altura) + E(8);

            var lado = E(20);
            // The fit area is recomputed on every paint so clicks and the hand cursor follow the
            // current title width.
            mAreaEnquadrar = new Rectangle(mTitulo3D.Width - lado - E(10), (altura - lado) / 2, lado, lado);

            if (!mTem3D)
            {
                Estilo4X.Escrever(e.Graphics, T("semVisualizador"), mEstilo.FontePequena, Tema4X.Texto3, x, 0,
                    mTitulo3D.Width - x - E(8), altura);
                return;
            }

            var instrucao = T("comoGirar");
            var disponivel = mAreaEnquadrar.Left - x - E(6);
            // A shorter instruction is used when the full one would run into the fit icon.
            if (Estilo4X.Medir(e.Graphics, instrucao, mEstilo.FontePequena).Width > disponivel)
            {
                instrucao = T("arrasteGira");
            }
            Estilo4X.Escrever(e.Graphics, instrucao, mEstilo.FontePequena, Tema4X.Texto3, x, 0, disponivel, altura);
            e.Graphics.DrawImage(mIconeEnquadrar,
                mAreaEnquadrar.Left + (lado - mIconeEnquadrar.Width) / 2,
                mAreaEnquadrar.Top + (lado - mIconeEnquadrar.Height) / 2);
        }

        private void AoClicarTitulo3D(object remetente, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left && mAreaEnquadrar.Contains(e.Location) && mVisualizador != null)
            {
                mVisualizador.Enquadrar();
            }
        }

        // ───────────────────────── a barra do par de planos ─────────────────────────

        private void PintarBarra(object remetente, PaintEventArgs e)
        {
            var g = e.Graphics;
            var meio = mBarra.Height - 1;
            var x = E(12);

            x += Estilo4X.Escrever(g, T("planosDoTriedro"), mEstilo.FontePequena, Tema4X.Texto2,
                x, 0, mBarra.Width, meio) + E(10);

            // Which button looks pressed follows the pair the last analysis really used, not mPar,
            // so automatic choices show too.
            var escolhido = mAnalise == null ? null : (Peca3D.ParDePlanos?)mAnalise.ParUsado;
            var margem = E(5);

            for (var i = 0; i < PARES.Length; i++)
            {
                var texto = T(TEXTOS_PARES[i]);   // pelo idioma do momento — e a largura, pela mesma razão
                var largura = Estilo4X.Medir(g, texto, mEstilo.FontePequenaNegrito).Width + E(20);
                // The hit areas are rebuilt on each paint from the measured text, so ParEm only
                // finds buttons after the bar has been painted once.
                mAreasPares[i] = new Rectangle(x, margem, largura, meio - margem * 2);
                var pressionado = escolhido == PARES[i];

                using (var fundo = new SolidBrush(pressionado ? Estilo4X.AcentoClaro : Tema4X.Fundo))
                using (var borda = new Pen(pressionado ? Tema4X.Acento : Tema4X.BordaCampo))
                {
                    g.FillRectangle(fundo, mAreasPares[i]);
                    g.DrawRectangle(borda, mAreasPares[i]);
                }
                TextRenderer.DrawText(g, texto, pressionado ? mEstilo.FontePequenaNegrito : mEstilo.FontePequena,
                    mAreasPares[i], pressionado ? Tema4X.AcentoSobMouse : Tema4X.Texto2,
                    TextFormatFlags.HorizontalCenter | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine
                        | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
                x += largura + 1;
            }

            // o que está de lado: como se escolheu o par (e, no automático, que eixo o decidiu)
            x += E(10);
            var aviso = T("mesmaEscala");
            var larguraAviso = Estilo4X.Medir(g, aviso, mEstilo.FontePequena).Width;
            var xAviso = mBarra.Width - E(12) - larguraAviso;
            var quem = TextoDoPar();
            var espaco = xAviso - x - E(12);
            // When less than 40 px (scaled) is left between the pair text and the scale note, the
            // note is dropped and the pair text gets the whole width.
            if (espaco > E(40))
            {
                Estilo4X.Escrever(g, quem, mEstilo.FontePequena, Tema4X.Texto3, x, 0, espaco, meio);
                Estilo4X.Escrever(g, aviso, mEstilo.FontePequena, Tema4X.Texto3, xAviso, 0, larguraAviso + E(2), meio);
            }
            else
            {
                Estilo4X.Escrever(g, quem, mEstilo.FontePequena, Tema4X.Texto3, x, 0, mBarra.Width - x - E(8), meio);
            }

            // separador no fundo
            using (var linha = new Pen(Tema4X.Separador))
            {
                g.DrawLine(linha, 0, meio, mBarra.Width, meio);
            }
        }

        /// <summary>Quem escolheu o par que se está à vista — e, se foi automático, por que eixo.</summary>
        private string TextoDoPar()
        {
            if (mAnalise == null) return string.Empty;
            // No right pair in the analysis means it was chosen from the normal alone.
            if (!mAnalise.ParCerto.HasValue) return T("automaticoPelaNormal");
            // The pair used differs from the right one only when the user picked it.
            if (mAnalise.ParUsado != mAnalise.ParCerto.Value) return T("parEscolhido");
            var eixo = mAnalise.ParCerto.Value == Peca3D.ParDePlanos.DoZ ? "Z"
                : mAnalise.ParCerto.Value == Peca3D.ParDePlanos.DoY ? "Y" : "X";
            return string.Format(CultureInfo.CurrentCulture, T("automaticoPeloEixo"), eixo);
        }

        private int ParEm(Point ponto)
        {
            for (var i = 0; i < mAreasPares.Length; i++)
            {
                if (mAreasPares[i].Contains(ponto)) return i;
            }
            return -1;
        }

        private void AoClicarBarra(object remetente, MouseEventArgs e)
        {
            var indice = ParEm(e.Location);
            // Clicks before any analysis exists are ignored, since the choice is compared against
            // the analysis's pairs.
            if (e.Button != MouseButtons.Left || indice < 0 || mAnalise == null) return;
            // escolher o par que o automático já daria devolve a escolha ao automático
            mPar = mAnalise.ParCerto == PARES[indice] ? default(Peca3D.ParDePlanos) : PARES[indice];
            // With no right pair known, clicking the pair already in use also returns to automatic
            // rather than pinning it.
            if (mAnalise.ParCerto == null && mAnalise.ParUsado == PARES[indice]) mPar = default(Peca3D.ParDePlanos);
            Calcular();
        }

        // ───────────────────────── a legenda ─────────────────────────

        private void PintarLegenda(object remetente, PaintEventArgs e)
        {
            var g = e.Graphics;
            using (var linha = new Pen(Tema4X.Separador))
            {
                g.DrawLine(linha, 0, 0, mLegenda.Width, 0);
            }

            var x = E(12);
            x = ItemDaLegenda(g, x, T("legendaNominal"), area => Estilo4X.Preencher(g, area, E(3), Tema4X.Acento));
            x = ItemDaLegenda(g, x, T("legendaReal"), area =>
            {
                using (var caminho = Estilo4X.Caminho(area, E(3)))
                using (var pincel = new Pen(Tema4X.Acento, 1.5f))
                {
                    g.DrawPath(pincel, caminho);
                }
            });
            // as duas máscaras do desgaste, amostradas como os limites
            x = ItemDaLegenda(g, x, T("legendaVaiDesgastar"), area =>
            {
                using (var fundo = new HatchBrush(HatchStyle.WideUpwardDiagonal, Color.FromArgb(184, 227, 205), Color.White))
                using (var limite = new Pen(Color.FromArgb(31, 157, 99)))
                {
                    g.FillRectangle(fundo, area);
                    g.DrawRectangle(limite, area);
                }
            });
            x = ItemDaLegenda(g, x, T("legendaMinima"), area =>
            {
                using (var fundo = new SolidBrush(Color.FromArgb(244, 207, 202)))
                using (var limite = new Pen(Color.FromArgb(196, 43, 28)))
                {
                    g.FillRectangle(fundo, area);
                    g.DrawRectangle(limite, area);
                }
            });
            ItemDaLegenda(g, x, T("legendaLimite"), area =>
            {
                using (var tracejado = new Pen(Color.FromArgb(196, 43, 28), 1.6f) { DashPattern = new float[] { 4, 2 } })
                {
                    g.DrawLine(tracejado, area.Left, area.Top + area.Height / 2, area.Right + E(6), area.Top + area.Height / 2);
                }
            });
        }

        private int ItemDaLegenda(Graphics g, int x, string texto, Action<Rectangle> amostra)
        {
            var altura = mLegenda.Height;
            var area = new Rectangle(x, altura / 2 - E(5), E(13), E(9));
            // Antialiasing is turned on for the sample only and the state restored, so the label
            // text is drawn as before.
            var estado = g.Save();                          // suavizar só a amostra, não o texto
            g.SmoothingMode = SmoothingMode.AntiAlias;
            amostra(area);
            g.Restore(estado);
            x += E(21);
            x += Estilo4X.Escrever(g, texto, mEstilo.FontePequena, Tema4X.Texto2, x, 1, Math.Max(1, mLegenda.Width - x), altura - 1);
            // Returns the x where the next legend item starts, 16 px (scaled) after this label.
            return x + E(16);
        }

        public void AtualizarTextos()
        {
            Invalidate(true);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Raising the generation on dispose makes any result still in flight be ignored by
                // the closed screen.
                mGeracao++;    // marca tudo o que está a caminho como velho: chega a um ecrã morto, que o ignora
                if (mVisualizador != null) { mVisualizador.Dispose(); mVisualizador = null; }
            }
            base.Dispose(disposing);
        }
    }
}
