/*
 * Paints an animated dark background into a Graphics the caller supplies: a pre-rendered aurora
 * bitmap that drifts inside a margin, wandering particles joined by fading lines, and a centred,
 * gradient-filled "SIA" outline. On top of that it draws a rounded search box, a result panel and
 * an update button, whose rectangles, texts and icon the caller pushes in beforehand. The caller
 * advances time with AvancarQuadro and paints with Desenhar. Desenhar first hands its size to
 * AtualizarArea, which rebuilds the size-dependent state (link distance, subtitle font, aurora
 * bitmap, particle count, brand path) only when the normalised size changes. Brushes, pens and
 * fonts are reused across frames, Dispose releases them, and after disposal Desenhar returns
 * without drawing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;

namespace LANLENOR.Class
{
    // Motor da animação de fundo Executive Black: aurora com sopro, partículas com ligações
    // e a marca "SIA", além da moldura da busca e do botão de atualização.
    public class MotorFundoAnimado : IDisposable
    {
        // CORES FIXAS.
        private static readonly Color COR_BASE = Color.FromArgb(5, 7, 13);
        private static readonly Color COR_CIANO = Color.FromArgb(53, 224, 255);
        private static readonly Color COR_ROXO = Color.FromArgb(123, 92, 255);
        private static readonly Color COR_MAGENTA = Color.FromArgb(255, 79, 216);
        private static readonly Color COR_SUBTITULO = Color.FromArgb(143, 156, 181);
        private static readonly Color COR_CAIXA_BUSCA = Color.FromArgb(20, 26, 38);
        private static readonly Color COR_BORDA_CAIXA_BUSCA = Color.FromArgb(42, 58, 85);
        private static readonly Color COR_BOTAO_ATUALIZACAO = Color.FromArgb(46, 46, 44);
        private static readonly Color COR_BORDA_BOTAO_ATUALIZACAO = Color.FromArgb(74, 74, 70);
        private static readonly Color COR_TITULO_BOTAO_ATUALIZACAO = Color.FromArgb(238, 238, 234);
        private static readonly Color COR_VERSAO_BOTAO_ATUALIZACAO = Color.FromArgb(146, 146, 140);
        // AURORA CACHEADA: os halos são fixos, então a aurora é gerada uma vez numa imagem
        // com folga suficiente para o sopro animado, que passa a ser um DrawImage por quadro.
        private const float MARGEM_AURORA_RELATIVA = 0.08f;
        /// <summary>
        /// Caps the margin so a very large area does not inflate the cached bitmap. For example, a
        /// 4000 px short side would give 320, which is cut back to 160.
        /// </summary>
        private const int MARGEM_AURORA_MAXIMA = 160;
        // PARTÍCULAS: a quantidade cresce com a área de fundo. Cada partícula faz comparações com as seguintes,
        // logo o custo de ligação é quadrático: o teto evita que área muito grande derrube o quadro.
        private const int MAX_PARTICULAS = 110;
        /// <summary>
        /// Worked example: 1280x720 gives 921600 / 15000 = 61 particles, while 1920x1080 gives 138,
        /// which MAX_PARTICULAS cuts to 110.
        /// </summary>
        private const int AREA_POR_PARTICULA = 15000;
        // LIGAÇÃO: a distância de ligação cresce com a menor dimensão da área, respeitando um mínimo.
        private const double FRACAO_DISTANCIA_LIGACAO = 0.14;
        /// <summary>
        /// At 1280x720 the short side gives 720 * 0.14 = 100.8, so the 110 px minimum applies. At
        /// 1080 px the result is 151.2.
        /// </summary>
        private const double DISTANCIA_LIGACAO_MINIMA = 110.0;
        // GRADE: faixa do horizonte. Abaixo dele a grade avança em perspectiva.
        private const float FRACAO_HORIZONTE = 0.55f;
        private const int LINHAS_GRADE_HORIZONTAIS = 22;
        private const int LINHAS_GRADE_VERTICAIS = 7;
        // VARREDURA: faixa de luz que desce a tela de tempos em tempos.
        private const int ALTURA_VARREDURA = 180;
        /// <summary>
        /// Measured in pixels per second of accumulated _tempo.
        /// </summary>
        private const float VELOCIDADE_VARREDURA = 110f;

        private const string TEXTO_MARCA = "SIA";
        private const string TEXTO_SUBTITULO = "SISTEMA DE INTEGRACION, CONTROLE Y ANALISIS DE DATOS";
        private const int RAIO_BOTAO_ATUALIZACAO = 14;
        /// <summary>
        /// Also used as the left offset of the search magnifier, so both icons sit the same
        /// distance from their box's left edge.
        /// </summary>
        private const int RECUO_ICONE_BOTAO = 18;
        private const int TAMANHO_ICONE_BOTAO = 24;
        private const int ESPACO_APOS_ICONE_BOTAO = 14;
        private const int LARGURA_SETA_BOTAO = 11;
        private const int RECUO_SETA_BOTAO = 22;

        /// <summary>
        /// The fixed seed makes particle positions, speeds and colours repeat identically for every
        /// instance and every run.
        /// </summary>
        private readonly Random _sorteio = new Random(20260805);
        private readonly List<Particula> _particulas = new List<Particula>();

        private Size _area;
        /// <summary>
        /// Accumulated seconds from AvancarQuadro. Every time-based effect (aurora drift, brand
        /// gradient sweep, grid scroll, light sweep) is a function of this value, not of frame
        /// count.
        /// </summary>
        private double _tempo;
        /// <summary>
        /// Pixel distance below which two particles are joined. It is recomputed in
        /// AjustarMedidasPorArea on each resize.
        /// </summary>
        private double _distanciaLigacao;
        /// <summary>
        /// Set by Dispose. Desenhar checks it so a disposed engine never touches the released
        /// brushes and pens.
        /// </summary>
        private bool _descartado;

        /// <summary>
        /// An empty rectangle means "not shown". DesenharMolduraBusca and DesenharBotaoAtualizacao
        /// skip whatever is empty.
        /// </summary>
        private Rectangle _caixaBusca = Rectangle.Empty;
        private Rectangle _painelResultadoBusca = Rectangle.Empty;
        private Rectangle _botaoAtualizacao = Rectangle.Empty;
        private bool _caixaBuscaComFoco;
        private bool _botaoAtualizacaoComHover;
        private string _tituloBotaoAtualizacao;
        private string _versaoBotaoAtualizacao;
        /// <summary>
        /// Only a reference is kept. Dispose does not release this image, so its lifetime stays
        /// with the caller.
        /// </summary>
        private Image _iconeBotaoAtualizacao;
        private Font _fonteTituloBotaoAtualizacao;
        private Font _fonteVersaoBotaoAtualizacao;

        // AURORA CACHEADA: halos desenhados uma vez; margem e dimensões da imagem cacheada.
        private Bitmap _auroraCache;
        /// <summary>
        /// Extra pixels added on every side of the aurora bitmap. The drifting crop window moves
        /// inside this border.
        /// </summary>
        private int _margemAurora;

        // INFRA: pincéis e canetas criados uma vez e reaproveitados a cada quadro.
        private SolidBrush _pincelBase;
        /// <summary>
        /// Indexed by Particula.IndiceCor (0 to 2), in the same cyan, purple and magenta order that
        /// CorDaParticula returns.
        /// </summary>
        private SolidBrush[] _pinceisParticula;
        private Pen _canetaLigacao;
        /// <summary>
        /// Its Color is overwritten before each line is drawn, so the alpha set at construction is
        /// only a starting value.
        /// </summary>
        private Pen _canetaGrade;

        // MARCA: o texto é convertido em curvas vetoriais e centralizado na área.
        private GraphicsPath _caminhoMarca;
        /// <summary>
        /// Bounds of the brand path after centring. The glow pen widths, the gradient rectangle and
        /// the subtitle position are all derived from it.
        /// </summary>
        private RectangleF _limitesMarca;
        private Font _fonteSubtitulo;

        /// <summary>
        /// The order matters: the area is normalised before anything sizes a bitmap, and the shared
        /// brushes exist before the first frame. The brand path is not built here but lazily on
        /// first use.
        /// </summary>
        public MotorFundoAnimado(Size area)
        {
            // Guarantees width and height are at least 1, so the Bitmap constructor never receives
            // a zero dimension.
            _area = NormalizarArea(area);
            CriarRecursosFixos();
            AjustarMedidasPorArea();
            CriarAuroraCache();
            AjustarParticulas();
        }

        private void AjustarMedidasPorArea()
        {
            int menor = Math.Min(_area.Width, _area.Height);
            // The link distance scales with the shorter side so that portrait and landscape areas
            // get comparable link density.
            _distanciaLigacao = menor * FRACAO_DISTANCIA_LIGACAO;
            if (_distanciaLigacao < DISTANCIA_LIGACAO_MINIMA)
            {
                _distanciaLigacao = DISTANCIA_LIGACAO_MINIMA;
            }

            // Subtitle pixel size is height / 62, clamped to the range 9 to 28. At 720 px this
            // gives 11.6 px, and at 1080 px it gives 17.4 px.
            float tamanho = _area.Height / 62f;
            if (tamanho < 9f)
            {
                tamanho = 9f;
            }
            if (tamanho > 28f)
            {
                tamanho = 28f;
            }

            // This method runs again on every resize, so the previous font is released before it
            // is replaced.
            if (_fonteSubtitulo != null)
            {
                _fonteSubtitulo.Dispose();
            }

            _fonteSubtitulo = new Font("Segoe UI", tamanho, FontStyle.Regular, GraphicsUnit.Pixel);
        }

        private static Size NormalizarArea(Size area)
        {
            // Zero or negative dimensions, as reported by a minimised window, become 1 instead of
            // failing later in bitmap creation.
            int largura = area.Width > 0 ? area.Width : 1;
            int altura = area.Height > 0 ? area.Height : 1;

            return new Size(largura, altura);
        }

        private void CriarRecursosFixos()
        {
            _pincelBase = new SolidBrush(COR_BASE);
            // The alpha of 217 leaves particles slightly translucent over the aurora.
            _pinceisParticula = new[]
            {
                new SolidBrush(Color.FromArgb(217, COR_CIANO)),
                new SolidBrush(Color.FromArgb(217, COR_ROXO)),
                new SolidBrush(Color.FromArgb(217, COR_MAGENTA))
            };

            // Both pens start identical because their colour and alpha are reassigned per line in
            // DesenharParticulas and DesenharGradePerspectiva.
            _canetaLigacao = new Pen(Color.FromArgb(40, COR_CIANO), 1f);
            _canetaGrade = new Pen(Color.FromArgb(40, COR_CIANO), 1f);
        }

        private void CriarAuroraCache()
        {
            // Releases any bitmap from an earlier size before allocating the new one.
            DescartarAuroraCache();

            _margemAurora = CalcularMargemAurora();
            // Example at 1280x720: the margin is 57, so the bitmap is 1394x834.
            int largura = _area.Width + (_margemAurora * 2);
            int altura = _area.Height + (_margemAurora * 2);

            // Premultiplied ARGB is the format GDI+ blends fastest, which matters because this
            // bitmap is drawn on every frame.
            _auroraCache = new Bitmap(largura, altura, PixelFormat.Format32bppPArgb);

            using (Graphics g = Graphics.FromImage(_auroraCache))
            {
                g.SmoothingMode = SmoothingMode.HighQuality;
                // Clearing with the base colour makes the cached bitmap a fully opaque background.
                // That is why DesenharFundoBase skips its own fill when the cache exists.
                g.Clear(COR_BASE);

                // Centre positions are fractions of the enlarged bitmap, and radii are fractions
                // of its width. For example, the cyan halo sits at 22% across and 28% down.
                DesenharHalo(g, largura, altura, 0.22f, 0.28f, 0.46f, COR_CIANO, 82);
                DesenharHalo(g, largura, altura, 0.78f, 0.24f, 0.50f, COR_ROXO, 82);
                DesenharHalo(g, largura, altura, 0.50f, 0.84f, 0.54f, COR_MAGENTA, 60);
            }
        }

        // A margem é limitada: ela apenas guarda o deslocamento suave da aurora.
        private int CalcularMargemAurora()
        {
            // Worked cases: a 720 px short side gives 57, a 4000 px side gives 320, which is
            // capped to 160, and a 50 px side gives 4, which is raised to 8.
            int margem = (int)(Math.Min(_area.Width, _area.Height) * MARGEM_AURORA_RELATIVA);
            if (margem > MARGEM_AURORA_MAXIMA)
            {
                margem = MARGEM_AURORA_MAXIMA;
            }
            if (margem < 8)
            {
                margem = 8;
            }

            return margem;
        }

        private static void DesenharHalo(Graphics g, int largura, int altura, float centroX, float centroY, float raioRelativo, Color cor, int alfa)
        {
            // The radius is taken from the width alone and used for both axes, so each halo is a
            // circle even in a wide bitmap.
            float raio = largura * raioRelativo;
            RectangleF area = new RectangleF(
                (centroX * largura) - raio,
                (centroY * altura) - raio,
                raio * 2f,
                raio * 2f);

            using (GraphicsPath caminho = new GraphicsPath())
            {
                caminho.AddEllipse(area);
                using (PathGradientBrush brush = new PathGradientBrush(caminho))
                {
                    // The path gradient runs from the given alpha at the ellipse centre to fully
                    // transparent at its edge, which produces a soft glow with no visible rim.
                    brush.CenterColor = Color.FromArgb(alfa, cor);
                    brush.SurroundColors = new[] { Color.FromArgb(0, cor) };
                    g.FillEllipse(brush, area);
                }
            }
        }

        /// <summary>
        /// Building the brand path here means the caller can ask for its bounds before the first
        /// paint. The result is Rectangle.Empty when the area is too short for a path to be built.
        /// </summary>
        public Rectangle RetanguloMarca
        {
            get
            {
                GarantirCaminhoMarca();
                if (_caminhoMarca != null)
                {
                    return Rectangle.Round(_limitesMarca);
                }

                return Rectangle.Empty;
            }
        }

        /// <summary>
        /// Only stores the values. They take effect on the next Desenhar call, and passing
        /// Rectangle.Empty hides the box or the panel.
        /// </summary>
        public void DefinirCaixaBusca(Rectangle campo, bool comFoco, Rectangle painelResultado)
        {
            _caixaBusca = campo;
            _caixaBuscaComFoco = comFoco;
            _painelResultadoBusca = painelResultado;
        }

        /// <summary>
        /// Same contract as DefinirCaixaBusca: the state is stored and drawn on the next frame, and
        /// an empty area hides the button.
        /// </summary>
        public void DefinirBotaoAtualizacao(Rectangle area, bool comHover, string titulo, string versao, Image icone)
        {
            _botaoAtualizacao = area;
            _botaoAtualizacaoComHover = comHover;
            _tituloBotaoAtualizacao = titulo;
            _versaoBotaoAtualizacao = versao;
            _iconeBotaoAtualizacao = icone;
        }

        public void AtualizarArea(Size area)
        {
            Size novaArea = NormalizarArea(area);
            // Desenhar calls this on every frame, so this early return is what stops the aurora
            // bitmap and the particles from being rebuilt each time.
            if (novaArea == _area)
            {
                return;
            }

            _area = novaArea;
            // The brand path is discarded rather than rebuilt, and GarantirCaminhoMarca recreates
            // it at the new size the next time it is needed.
            DescartarCaminhoMarca();

            AjustarMedidasPorArea();
            CriarAuroraCache();
            AjustarParticulas();
        }

        public void AvancarQuadro(double dtSegundos)
        {
            // Zero or negative steps are ignored, so neither time nor particles can move
            // backwards.
            if (dtSegundos <= 0)
            {
                return;
            }

            _tempo += dtSegundos;
            // Particle velocities are expressed per 1/60 s. For example, a 1/30 s step gives a
            // factor of 2, so a particle with Vx 0.1 moves 0.2 px.
            double deslocamentoRelativo = dtSegundos * 60.0;
            float largura = _area.Width;
            float altura = _area.Height;

            for (int i = 0; i < _particulas.Count; i++)
            {
                // Particula is a class, so changing p updates the element stored in the list.
                Particula p = _particulas[i];

                p.X += (float)(p.Vx * deslocamentoRelativo);
                p.Y += (float)(p.Vy * deslocamentoRelativo);

                // Particles may travel 20 px past an edge before jumping to the opposite side, so
                // they leave the view completely before reappearing.
                if (p.X < -20f)
                {
                    p.X = largura + 20f;
                }
                if (p.X > largura + 20f)
                {
                    p.X = -20f;
                }
                if (p.Y < -20f)
                {
                    p.Y = altura + 20f;
                }
                if (p.Y > altura + 20f)
                {
                    p.Y = -20f;
                }
            }
        }

        /// <summary>
        /// Layers are painted back to front: background, aurora, particles, brand, search frame,
        /// then button. Each later layer covers the earlier ones.
        /// </summary>
        public void Desenhar(Graphics g, Size area)
        {
            if (g == null || _descartado)
            {
                return;
            }

            AtualizarArea(area);

            // These settings apply to every layer. DesenharAurora changes them temporarily and
            // restores them afterwards.
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.InterpolationMode = InterpolationMode.Bilinear;
            g.PixelOffsetMode = PixelOffsetMode.Half;
            g.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;

            DesenharFundoBase(g);
            DesenharAurora(g);
            DesenharParticulas(g);
            DesenharMarcaCentral(g);
            DesenharMolduraBusca(g);
            DesenharBotaoAtualizacao(g);
        }

        private void DesenharFundoBase(Graphics g)
        {
            // The aurora bitmap already contains the base colour, so the flat fill is needed only
            // when no cache exists.
            if (_auroraCache != null)
            {
                return;
            }

            g.FillRectangle(_pincelBase, 0, 0, _area.Width, _area.Height);
        }

        private void DesenharAurora(Graphics g)
        {
            if (_auroraCache == null)
            {
                return;
            }

            // Keeping the amplitude at 92% of the margin keeps the crop inside the bitmap. With a
            // margin of 57, the offsets stay within ±52, the crop X ranges from 5 to 109, and its
            // right edge reaches at most 1389 of the 1394 px.
            float amplitude = _margemAurora * 0.92f;
            // Different frequencies on the two axes make the drift trace a slowly changing loop
            // instead of a straight back-and-forth.
            int deslocamentoX = (int)(Math.Cos(_tempo * 0.09) * amplitude);
            int deslocamentoY = (int)(Math.Sin(_tempo * 0.13) * amplitude);

            // Só a origem de onde a aurora é recortada se move: as bordas sobram na margem e nunca aparecem.
            Rectangle recorte = new Rectangle(_margemAurora + deslocamentoX, _margemAurora + deslocamentoY, _area.Width, _area.Height);
            Rectangle destino = new Rectangle(0, 0, _area.Width, _area.Height);

            // The previous modes are saved so that the particles and text drawn later still get
            // the anti-aliasing that Desenhar set.
            SmoothingMode smoothingAnterior = g.SmoothingMode;
            InterpolationMode interpolacaoAnterior = g.InterpolationMode;
            PixelOffsetMode pixelOffsetAnterior = g.PixelOffsetMode;

            // Source and destination are the same size, so nearest-neighbour with no pixel offset
            // gives a plain 1:1 copy with no resampling cost or blur.
            g.SmoothingMode = SmoothingMode.None;
            g.InterpolationMode = InterpolationMode.NearestNeighbor;
            g.PixelOffsetMode = PixelOffsetMode.None;
            g.DrawImage(_auroraCache, destino, recorte, GraphicsUnit.Pixel);

            g.SmoothingMode = smoothingAnterior;
            g.InterpolationMode = interpolacaoAnterior;
            g.PixelOffsetMode = pixelOffsetAnterior;
        }

        private void DesenharGradePerspectiva(Graphics g)
        {
            // The horizon sits at 55% of the height. At 720 px it lies at y 396, leaving 324 px of
            // grid below it.
            float horizonte = _area.Height * FRACAO_HORIZONTE;
            float alturaGrade = _area.Height - horizonte;
            if (alturaGrade <= 0f)
            {
                return;
            }

            float centroX = _area.Width / 2f;
            double deslocamento = _tempo * 0.55;

            // Linhas horizontais em perspectiva: avançam para o observador com a parte fracionária
            // do deslocamento e voltam à posição inicial a cada volta, criando a rolagem contínua.
            for (int i = 0; i < LINHAS_GRADE_HORIZONTAIS; i++)
            {
                // The fractional part of the offset (0 to 1) is added to each index, so all lines
                // slide together and return to the same pattern after each whole unit.
                double faseBruta = i + (deslocamento - Math.Floor(deslocamento));
                // Maps the raw phase through 1 - 1/(1 + 0.3x). Index 0 with fraction 0 gives 0,
                // which is the horizon, with alpha 0 so it is skipped. Index 1 gives 0.23, index 2
                // gives 0.375, and index 21 gives 0.863. The value approaches but never reaches 1,
                // so no line lands on the bottom edge.
                float fase = (float)(1.0 - 1.0 / (1.0 + faseBruta * 0.3));
                float y = horizonte + (fase * alturaGrade);
                // Line opacity grows with the phase, up to just under 75.
                int alpha = (int)(75f * fase);
                if (alpha <= 0)
                {
                    continue;
                }

                _canetaGrade.Color = Color.FromArgb(alpha, COR_CIANO);
                g.DrawLine(_canetaGrade, 0f, y, _area.Width, y);
            }

            // Draws 15 rays from the horizon centre to the bottom edge, spaced at width / 7. The
            // outermost rays end at centreX ± width, beyond the visible area.
            for (int i = -LINHAS_GRADE_VERTICAIS; i <= LINHAS_GRADE_VERTICAIS; i++)
            {
                float x = centroX + (i * (_area.Width / (float)LINHAS_GRADE_VERTICAIS));
                _canetaGrade.Color = Color.FromArgb(38, COR_CIANO);
                g.DrawLine(_canetaGrade, centroX, horizonte, x, _area.Height);
            }
        }

        private void DesenharParticulas(Graphics g)
        {
            for (int i = 0; i < _particulas.Count; i++)
            {
                Particula p = _particulas[i];

                g.FillEllipse(_pinceisParticula[p.IndiceCor], p.X - p.Raio, p.Y - p.Raio, p.Raio * 2f, p.Raio * 2f);

                // Starting j at i + 1 tests each pair only once. For 110 particles that is 5995
                // distance checks per frame.
                for (int j = i + 1; j < _particulas.Count; j++)
                {
                    Particula q = _particulas[j];
                    float dx = p.X - q.X;
                    float dy = p.Y - q.Y;
                    double distancia = Math.Sqrt((dx * dx) + (dy * dy));
                    if (distancia >= _distanciaLigacao)
                    {
                        continue;
                    }

                    // Opacity fades linearly with distance. For example, with a link distance of
                    // 110 and a separation of 55, alpha is 28. Near the threshold it truncates to
                    // 0 and the line is skipped.
                    int alpha = (int)(56.0 * (1.0 - distancia / _distanciaLigacao));
                    if (alpha <= 0)
                    {
                        continue;
                    }

                    // The line takes the colour of the first particle of the pair.
                    _canetaLigacao.Color = Color.FromArgb(alpha, CorDaParticula(p.IndiceCor));
                    g.DrawLine(_canetaLigacao, p.X, p.Y, q.X, q.Y);
                }
            }
        }

        private void DesenharVarredura(Graphics g)
        {
            float total = _area.Height + ALTURA_VARREDURA;
            // The band top cycles from -180 to height. At 720 px the cycle is 900 px, which
            // repeats about every 8.2 s at 110 px/s.
            float topo = (float)((_tempo * VELOCIDADE_VARREDURA) % total) - ALTURA_VARREDURA;
            RectangleF area = new RectangleF(0f, topo, _area.Width, ALTURA_VARREDURA);

            using (LinearGradientBrush brush = new LinearGradientBrush(area, Color.Transparent, Color.Transparent, LinearGradientMode.Vertical))
            {
                // Transparent at both ends with a faint cyan middle, so the band has no hard
                // edges.
                ColorBlend blend = new ColorBlend(3);
                blend.Colors = new[]
                {
                    Color.FromArgb(0, COR_CIANO),
                    Color.FromArgb(20, COR_CIANO),
                    Color.FromArgb(0, COR_CIANO)
                };
                blend.Positions = new[] { 0f, 0.5f, 1f };
                brush.InterpolationColors = blend;
                g.FillRectangle(brush, area);
            }
        }

        private void DesenharMolduraBusca(Graphics g)
        {
            // The result panel is drawn before the box, so the box overlaps it wherever the two
            // meet.
            if (!_painelResultadoBusca.IsEmpty)
            {
                DesenharPainelArredondado(g, _painelResultadoBusca, 14, false);
            }

            if (_caixaBusca.IsEmpty)
            {
                return;
            }

            // A radius of half the height turns the box into a pill. The focus flag switches the
            // border to cyan.
            DesenharPainelArredondado(g, _caixaBusca, _caixaBusca.Height / 2, _caixaBuscaComFoco);
            DesenharLupaBusca(g, _caixaBusca);
        }

        private void DesenharPainelArredondado(Graphics g, Rectangle area, int raio, bool destacado)
        {
            // Shrinking by 1 px keeps the right and bottom border strokes inside the rectangle the
            // caller gave.
            using (GraphicsPath caminho = CriarCaminhoArredondado(new Rectangle(area.X, area.Y, area.Width - 1, area.Height - 1), raio))
            using (SolidBrush fundo = new SolidBrush(COR_CAIXA_BUSCA))
            using (Pen borda = new Pen(destacado ? COR_CIANO : COR_BORDA_CAIXA_BUSCA, destacado ? 1.6f : 1.2f))
            {
                g.FillPath(fundo, caminho);
                g.DrawPath(borda, caminho);
            }
        }

        private static GraphicsPath CriarCaminhoArredondado(Rectangle area, int raio)
        {
            GraphicsPath caminho = new GraphicsPath();
            // The radius is clamped to half the shorter side, so the arcs cannot overlap. The
            // minimum of 1 keeps every arc non-degenerate.
            int maxRaio = Math.Min(area.Width, area.Height) / 2;
            if (raio > maxRaio)
            {
                raio = maxRaio;
            }
            if (raio < 1)
            {
                raio = 1;
            }

            int diametro = raio * 2;
            // The four corner arcs go clockwise from the top-left, and CloseFigure joins them with
            // straight edges. The caller owns the returned path and must dispose it.
            caminho.AddArc(area.X, area.Y, diametro, diametro, 180f, 90f);
            caminho.AddArc(area.Right - diametro, area.Y, diametro, diametro, 270f, 90f);
            caminho.AddArc(area.Right - diametro, area.Bottom - diametro, diametro, diametro, 0f, 90f);
            caminho.AddArc(area.X, area.Bottom - diametro, diametro, diametro, 90f, 90f);
            caminho.CloseFigure();
            return caminho;
        }

        // Lupa da busca: círculo de 12 px junto à borda esquerda da caixa e um traço diagonal.
        private static void DesenharLupaBusca(Graphics g, Rectangle caixa)
        {
            using (Pen pen = new Pen(COR_SUBTITULO, 1.8f))
            {
                int centroY = caixa.Y + (caixa.Height / 2);
                int x = caixa.X + RECUO_ICONE_BOTAO;
                // The circle spans from centroY - 8 to centroY + 4. The handle runs from there
                // down-right to (x + 16, centroY + 9).
                g.DrawEllipse(pen, x, centroY - 8, 12, 12);
                g.DrawLine(pen, x + 11, centroY + 4, x + 16, centroY + 9);
            }
        }

        /// <summary>
        /// 56 equals the icon indent of 18, plus the 24 px icon, plus the 14 px gap. These values
        /// are public so the caller's layout matches the drawing and MedirLarguraBotaoAtualizacao.
        /// </summary>
        public static int RecuoTextoBotaoAtualizacao { get { return 56; } }
        public static int ReservaSetaBotaoAtualizacao { get { return 45; } }

        /// <summary>
        /// The pill is drawn first, then the icon, the two text lines and the arrow on top of it.
        /// </summary>
        private void DesenharBotaoAtualizacao(Graphics g)
        {
            if (_botaoAtualizacao.IsEmpty)
            {
                return;
            }

            DesenharPilulaBotaoAtualizacao(g);
            DesenharIconeBotaoAtualizacao(g);
            DesenharTextosBotaoAtualizacao(g);
            DesenharSetaBotaoAtualizacao(g);
        }

        private void DesenharPilulaBotaoAtualizacao(Graphics g)
        {
            // The same 1 px shrink as the search panel keeps the border inside the button. The
            // hover flag gives a thicker cyan border.
            using (GraphicsPath caminho = CriarCaminhoArredondado(new Rectangle(_botaoAtualizacao.X, _botaoAtualizacao.Y, _botaoAtualizacao.Width - 1, _botaoAtualizacao.Height - 1), RAIO_BOTAO_ATUALIZACAO))
            using (SolidBrush fundo = new SolidBrush(COR_BOTAO_ATUALIZACAO))
            using (Pen borda = new Pen(_botaoAtualizacaoComHover ? COR_CIANO : COR_BORDA_BOTAO_ATUALIZACAO, _botaoAtualizacaoComHover ? 1.6f : 1.2f))
            {
                g.FillPath(fundo, caminho);
                g.DrawPath(borda, caminho);
            }
        }

        private void DesenharIconeBotaoAtualizacao(Graphics g)
        {
            if (_iconeBotaoAtualizacao == null)
            {
                return;
            }

            int iconeX = _botaoAtualizacao.X + RECUO_ICONE_BOTAO;
            // Centres the 24 px icon vertically. For a 48 px tall button, it is placed 12 px down.
            int iconeY = _botaoAtualizacao.Y + ((_botaoAtualizacao.Height - TAMANHO_ICONE_BOTAO) / 2);
            g.DrawImage(_iconeBotaoAtualizacao, new Rectangle(iconeX, iconeY, TAMANHO_ICONE_BOTAO, TAMANHO_ICONE_BOTAO));
        }

        private void DesenharTextosBotaoAtualizacao(Graphics g)
        {
            GarantirFontesBotaoAtualizacao();

            int textoX = _botaoAtualizacao.X + RecuoTextoBotaoAtualizacao;
            // The text column is what remains between the icon area and the arrow reserve. For
            // example, a 240 px button leaves 240 - 56 - 45 = 139 px.
            int larguraTexto = _botaoAtualizacao.Width - RecuoTextoBotaoAtualizacao - ReservaSetaBotaoAtualizacao;
            if (larguraTexto < 1)
            {
                larguraTexto = 1;
            }

            float alturaTitulo = _fonteTituloBotaoAtualizacao.GetHeight(g);
            float alturaVersao = _fonteVersaoBotaoAtualizacao.GetHeight(g);
            // The title and version lines are stacked and centred together as one block within the
            // button height.
            float topoTexto = _botaoAtualizacao.Y + ((_botaoAtualizacao.Height - (alturaTitulo + alturaVersao)) / 2f);

            using (StringFormat formato = new StringFormat(StringFormatFlags.NoWrap))
            using (SolidBrush pincelTitulo = new SolidBrush(COR_TITULO_BOTAO_ATUALIZACAO))
            using (SolidBrush pincelVersao = new SolidBrush(COR_VERSAO_BOTAO_ATUALIZACAO))
            {
                // NoWrap with ellipsis trimming keeps each string on one line and shortens any
                // overflow with "…" instead of letting it spill into the arrow.
                formato.Trimming = StringTrimming.EllipsisCharacter;
                if (!string.IsNullOrEmpty(_tituloBotaoAtualizacao))
                {
                    g.DrawString(_tituloBotaoAtualizacao, _fonteTituloBotaoAtualizacao, pincelTitulo, new RectangleF(textoX, topoTexto, larguraTexto, alturaTitulo), formato);
                }
                if (!string.IsNullOrEmpty(_versaoBotaoAtualizacao))
                {
                    g.DrawString(_versaoBotaoAtualizacao, _fonteVersaoBotaoAtualizacao, pincelVersao, new RectangleF(textoX, topoTexto + alturaTitulo, larguraTexto, alturaVersao), formato);
                }
            }
        }

        private void DesenharSetaBotaoAtualizacao(Graphics g)
        {
            using (Pen pen = new Pen(_botaoAtualizacaoComHover ? COR_CIANO : COR_VERSAO_BOTAO_ATUALIZACAO, 1.8f))
            {
                int centroY = _botaoAtualizacao.Y + (_botaoAtualizacao.Height / 2);
                // The arrow tip sits 22 px inside the right edge, with an 11 px shaft and two 5 px
                // barbs. For example, with Right at 300, the shaft runs from 267 to 278.
                int setaPonta = _botaoAtualizacao.Right - RECUO_SETA_BOTAO;
                int setaInicio = setaPonta - LARGURA_SETA_BOTAO;
                g.DrawLine(pen, setaInicio, centroY, setaPonta, centroY);
                g.DrawLine(pen, setaPonta - 5, centroY - 5, setaPonta, centroY);
                g.DrawLine(pen, setaPonta - 5, centroY + 5, setaPonta, centroY);
            }
        }

        /// <summary>
        /// Returns the button width that fits the wider of the two strings. For example, a 120.3 px
        /// title rounds up to 121, plus 56 and 45, giving 222.
        /// </summary>
        public int MedirLarguraBotaoAtualizacao(string titulo, string versao)
        {
            GarantirFontesBotaoAtualizacao();

            using (Bitmap medida = new Bitmap(1, 1))
            using (Graphics g = Graphics.FromImage(medida))
            {
                // Uses the same text rendering hint as Desenhar, so the measured widths agree with
                // what is painted.
                g.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
                float larguraTitulo = string.IsNullOrEmpty(titulo) ? 0f : g.MeasureString(titulo, _fonteTituloBotaoAtualizacao).Width;
                float larguraVersao = string.IsNullOrEmpty(versao) ? 0f : g.MeasureString(versao, _fonteVersaoBotaoAtualizacao).Width;
                return (int)Math.Ceiling(Math.Max(larguraTitulo, larguraVersao)) + RecuoTextoBotaoAtualizacao + ReservaSetaBotaoAtualizacao;
            }
        }

        /// <summary>
        /// Created lazily and sized in points, unlike the subtitle font, so these fonts do not
        /// change when the area is resized.
        /// </summary>
        private void GarantirFontesBotaoAtualizacao()
        {
            if (_fonteTituloBotaoAtualizacao == null)
            {
                _fonteTituloBotaoAtualizacao = new Font("Segoe UI", 9.75f, FontStyle.Bold, GraphicsUnit.Point);
            }
            if (_fonteVersaoBotaoAtualizacao == null)
            {
                _fonteVersaoBotaoAtualizacao = new Font("Segoe UI", 8.25f, FontStyle.Regular, GraphicsUnit.Point);
            }
        }

        private void DesenharMarcaCentral(Graphics g)
        {
            // The path may still be null when the area is shorter than 88 px, in which case
            // nothing is drawn.
            GarantirCaminhoMarca();
            if (_caminhoMarca == null)
            {
                return;
            }

            DesenharBrilhoMarca(g);
            DesenharPreenchimentoMarca(g);
        }

        private void DesenharBrilhoMarca(Graphics g)
        {
            // Stroke widths are 10% and 5% of the brand height; for example, a 60 px brand gets 6
            // px and 3 px. The strokes straddle the outline, so half of each spills outside as a
            // glow, and the fill drawn next covers the inner half.
            using (Pen externo = new Pen(Color.FromArgb(22, COR_MAGENTA), _limitesMarca.Height * 0.10f))
            using (Pen interno = new Pen(Color.FromArgb(38, COR_CIANO), _limitesMarca.Height * 0.05f))
            {
                externo.LineJoin = LineJoin.Round;
                interno.LineJoin = LineJoin.Round;
                g.DrawPath(externo, _caminhoMarca);
                g.DrawPath(interno, _caminhoMarca);
            }
        }

        private void DesenharPreenchimentoMarca(Graphics g)
        {
            // The gradient spans 1.6 times the brand width and slides sideways by ±half the width.
            // For example, at a width of 200 the gradient is 320 px, starts 96 px left of the
            // brand, and moves ±100, which sweeps the white highlight across the letters.
            float amplitude = _limitesMarca.Width * 1.6f;
            float deslocamento = (float)(Math.Sin(_tempo * 0.45) * (_limitesMarca.Width * 0.5));
            RectangleF areaGradiente = new RectangleF(
                _limitesMarca.X - (amplitude * 0.30f) + deslocamento,
                _limitesMarca.Y,
                amplitude,
                _limitesMarca.Height);

            using (LinearGradientBrush pincel = new LinearGradientBrush(areaGradiente, COR_CIANO, COR_MAGENTA, LinearGradientMode.Horizontal))
            {
                ColorBlend blend = new ColorBlend(3);
                blend.Colors = new[] { COR_CIANO, Color.White, COR_MAGENTA };
                // The white peak sits at 45% of the gradient width, between the cyan and magenta
                // ends.
                blend.Positions = new[] { 0f, 0.45f, 1f };
                pincel.InterpolationColors = blend;
                g.FillPath(pincel, _caminhoMarca);
            }
        }

        private void DesenharSubtitulo(Graphics g)
        {
            using (StringFormat formato = new StringFormat())
            using (SolidBrush pincel = new SolidBrush(COR_SUBTITULO))
            {
                formato.Alignment = StringAlignment.Center;
                formato.LineAlignment = StringAlignment.Near;

                // The subtitle is placed below the brand with a gap of 28% of the brand height,
                // centred across the full width, with room for two lines. It relies on
                // _limitesMarca, so the brand path must already exist.
                RectangleF area = new RectangleF(0f, _limitesMarca.Bottom + (_limitesMarca.Height * 0.28f), _area.Width, _fonteSubtitulo.Height * 2f);
                g.DrawString(TEXTO_SUBTITULO, _fonteSubtitulo, pincel, area, formato);
            }
        }

        private void AjustarParticulas()
        {
            // The integer division in the particle count rounds down. For example, at 1280x720 the
            // count is 61, and a tiny area gives 0, which is raised to 1.
            int quantidade = Math.Min(MAX_PARTICULAS, (_area.Width * _area.Height) / AREA_POR_PARTICULA);
            if (quantidade < 1)
            {
                quantidade = 1;
            }

            // Shrinking removes particles from the end and growing appends new ones, so surviving
            // particles keep their positions across a resize.
            while (_particulas.Count > quantidade)
            {
                _particulas.RemoveAt(_particulas.Count - 1);
            }
            while (_particulas.Count < quantidade)
            {
                _particulas.Add(CriarParticula());
            }

            for (int i = 0; i < _particulas.Count; i++)
            {
                Particula p = _particulas[i];
                // Survivors left beyond the new right or bottom edge are re-placed randomly inside
                // the area. Those at negative positions are left for the wrap in AvancarQuadro.
                if (p.X > _area.Width)
                {
                    p.X = (float)(_sorteio.NextDouble() * _area.Width);
                }
                if (p.Y > _area.Height)
                {
                    p.Y = (float)(_sorteio.NextDouble() * _area.Height);
                }
            }
        }

        private Particula CriarParticula()
        {
            // Velocities fall in [-0.175, 0.175) px per 1/60 s, radii in [0.6, 2.2) px, and colour
            // indices in 0 to 2.
            return new Particula
            {
                X = (float)(_sorteio.NextDouble() * _area.Width),
                Y = (float)(_sorteio.NextDouble() * _area.Height),
                Vx = (_sorteio.NextDouble() - 0.5) * 0.35,
                Vy = (_sorteio.NextDouble() - 0.5) * 0.35,
                Raio = (float)(_sorteio.NextDouble() * 1.6 + 0.6),
                IndiceCor = _sorteio.Next(3)
            };
        }

        private static Color CorDaParticula(int indice)
        {
            switch (indice)
            {
                case 0:
                    return COR_CIANO;
                case 1:
                    return COR_ROXO;
                // Index 2 and any unexpected index both map to magenta.
                default:
                    return COR_MAGENTA;
            }
        }

        private void GarantirCaminhoMarca()
        {
            if (_caminhoMarca != null)
            {
                return;
            }

            // The letter size is height / 11. At 720 px this is 65.45 px, with 9.16 px of extra
            // tracking. An area shorter than 88 px yields no path, and because the field stays
            // null, the build is retried on the next call.
            float tamanhoTexto = _area.Height / 11f;
            if (tamanhoTexto < 8f)
            {
                return;
            }

            float espacamento = tamanhoTexto * 0.14f;
            using (FontFamily familia = new FontFamily("Segoe UI"))
            using (Font fontePixel = new Font(familia, tamanhoTexto, FontStyle.Bold, GraphicsUnit.Pixel))
            {
                _caminhoMarca = CriarCaminhoTexto(TEXTO_MARCA, familia, tamanhoTexto, espacamento, fontePixel);
            }

            if (_caminhoMarca == null)
            {
                return;
            }

            CentralizarCaminhoMarca();
        }

        /// <summary>
        /// Each letter is added to the path separately at a running x position, then x advances by
        /// the letter's typographic width plus the extra spacing, which widens the letter spacing
        /// beyond the font's default.
        /// </summary>
        private static GraphicsPath CriarCaminhoTexto(string texto, FontFamily familia, float tamanho, float espacamento, Font fonte)
        {
            GraphicsPath caminho = new GraphicsPath();
            float x = 0f;

            using (Bitmap medida = new Bitmap(1, 1))
            using (Graphics g = Graphics.FromImage(medida))
            {
                for (int i = 0; i < texto.Length; i++)
                {
                    char caractere = texto[i];
                    string letra = caractere.ToString();
                    // With the generic typographic format, no padding is added around the glyphs,
                    // so the advance measured next matches the glyph outline added here.
                    caminho.AddString(letra, familia, (int)FontStyle.Bold, tamanho, new PointF(x, 0f), StringFormat.GenericTypographic);

                    SizeF medidaLetra = g.MeasureString(letra, fonte, PointF.Empty, StringFormat.GenericTypographic);
                    x += medidaLetra.Width + espacamento;
                }
            }

            return caminho;
        }

        private void CentralizarCaminhoMarca()
        {
            RectangleF limites = _caminhoMarca.GetBounds();
            // The path is centred horizontally, and its vertical centre is placed at 30% of the
            // area height.
            float destinoX = (_area.Width - limites.Width) / 2f;
            float destinoY = (_area.Height * 0.30f) - (limites.Height / 2f);

            using (Matrix matriz = new Matrix())
            {
                // Subtracting the current bounds origin moves the path's top-left corner exactly
                // to the target, whatever offset AddString produced.
                matriz.Translate(destinoX - limites.X, destinoY - limites.Y);
                _caminhoMarca.Transform(matriz);
            }

            // The bounds are re-read after the transform, so _limitesMarca reflects the final
            // on-screen position.
            _limitesMarca = _caminhoMarca.GetBounds();
        }

        private void DescartarAuroraCache()
        {
            if (_auroraCache == null)
            {
                return;
            }

            _auroraCache.Dispose();
            // Resetting the field lets CriarAuroraCache and DesenharAurora tell that no bitmap
            // exists, and makes a repeated release harmless.
            _auroraCache = null;
        }

        private void DescartarCaminhoMarca()
        {
            if (_caminhoMarca == null)
            {
                return;
            }

            _caminhoMarca.Dispose();
            // A null field is what triggers GarantirCaminhoMarca to rebuild the path at the
            // current size.
            _caminhoMarca = null;
        }

        public void Dispose()
        {
            // The flag makes repeated Dispose calls do nothing after the first.
            if (_descartado)
            {
                return;
            }

            _descartado = true;

            DescartarCaminhoMarca();
            DescartarAuroraCache();

            if (_pincelBase != null)
            {
                _pincelBase.Dispose();
                _pincelBase = null;
            }
            if (_canetaLigacao != null)
            {
                _canetaLigacao.Dispose();
                _canetaLigacao = null;
            }
            if (_canetaGrade != null)
            {
                _canetaGrade.Dispose();
                _canetaGrade = null;
            }
            if (_fonteSubtitulo != null)
            {
                _fonteSubtitulo.Dispose();
                _fonteSubtitulo = null;
            }
            if (_fonteTituloBotaoAtualizacao != null)
            {
                _fonteTituloBotaoAtualizacao.Dispose();
                _fonteTituloBotaoAtualizacao = null;
            }
            if (_fonteVersaoBotaoAtualizacao != null)
            {
                _fonteVersaoBotaoAtualizacao.Dispose();
                _fonteVersaoBotaoAtualizacao = null;
            }
            if (_pinceisParticula != null)
            {
                for (int i = 0; i < _pinceisParticula.Length; i++)
                {
                    if (_pinceisParticula[i] != null)
                    {
                        _pinceisParticula[i].Dispose();
                    }
                }
                _pinceisParticula = null;
            }
        }

        /// <summary>
        /// A class rather than a struct, so loops can change a particle through a local variable
        /// and the change sticks in _particulas.
        /// </summary>
        private class Particula
        {
            public float X;
            public float Y;
            /// <summary>
            /// Velocity in pixels per 1/60 s, scaled in AvancarQuadro by the real time step.
            /// </summary>
            public double Vx;
            public double Vy;
            public float Raio;
            public int IndiceCor;
        }
    }
}
