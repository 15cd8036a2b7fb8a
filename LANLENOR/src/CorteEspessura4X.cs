/*
 * A WinForms control that paints a cross-section of a part with the wear band, alert marks and
 * dimension labels on top, and lets the user edit three of those labels in place. Callers feed it
 * through Mostrar (section, STL thickness, scale), MostrarDados (the values) and MostrarMensagem;
 * OnPaint then draws the title, material, band, current wear, labels and axis tripod in that
 * order, each step reading the shared fields mCorte, mDados, mEscala and mEspessuraStl. Painting
 * the labels records their screen rectangles in mAreas, and hover, hit-testing and the
 * double-click editor all read those rectangles, so a label can only be edited after it has been
 * painted. The editor is a TextBox inside a rounded Panel: Enter, Tab or leaving the box goes
 * through AoConfirmar, Escape cancels, and FecharEditor removes it under a reentrancy flag.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Peca3D;

namespace LANLENOR
{
    /// <summary>
    /// O desenho da seção que o CorteDoPonto calcula, com a faixa de desgaste, as marcas de alerta
    /// e as cotas que o usuário pode editar com dois cliques.
    /// </summary>
    internal sealed class CorteEspessura4X : Control
    {
        #region Constantes

        /// <summary>
        /// Height of the title strip at the top, in unscaled pixels; E scales it, and the drawing
        /// area starts right below it.
        /// </summary>
        private const int ALTURA_TITULO = 26;
        /// <summary>
        /// Unscaled height of the small rounded labels (plane pill, dimension labels), also used as
        /// the minimum gap when separating the two wear labels.
        /// </summary>
        private const int ALTURA_ETIQUETA = 18;

        /// <summary>
        /// Uma coluna por pixel, no máximo esta quantidade.
        /// </summary>
        private const int MAXIMO_COLUNAS = 900;

        /// <summary>
        /// Onde fica o zero do desenho: a parte da altura abaixo das costas e a parte da largura
        /// à esquerda da sonda.
        /// </summary>
        private const double COSTAS_NA_ALTURA = 0.29;
        /// <summary>
        /// Example: in a 500 px wide control the probe line (drawing x = 0) lands at screen x 200.
        /// </summary>
        private const double SONDA_NA_LARGURA = 0.4;

        /// <summary>
        /// Limitar pins every screen coordinate to ±60000, so a large scale or a far point yields a
        /// point stuck at that bound instead of an arbitrarily large float.
        /// </summary>
        private const float LIMITE_COORDENADA = 60000f;

        #endregion

        #region Campos

        /// <summary>
        /// Backing field of Perfil; read directly by DesenharMarcas.
        /// </summary>
        private LANLENOR.Class.PerfilAlerta4X mPerfil;

        /// <summary>
        /// O perfil de alerta desta leitura, ou null sem perfil.
        /// </summary>
        /// <remarks>
        /// Com ele, as linhas de alerta entram no desenho nas porcentagens dos níveis do perfil.
        /// </remarks>
        internal LANLENOR.Class.PerfilAlerta4X Perfil
        {
            get
            {
                return mPerfil;
            }
            set
            {
                mPerfil = value;
                // Repaints so the alert marks follow the new profile's percentages.
                Invalidate();
            }
        }

        /// <summary>
        /// Supplies the DPI scaling used by E, the fonts and the drawing helpers.
        /// </summary>
        private readonly LANLENOR.Class.Estilo4X mEstilo;
        /// <summary>
        /// Shared tooltip, used both for the hover hint on editable labels and for the refusal
        /// message after a rejected confirmation.
        /// </summary>
        private readonly ToolTip mDica;
        /// <summary>
        /// Maps a text key to the displayed string; every label text goes through T.
        /// </summary>
        private readonly System.Func<string, string> mTexto;

        /// <summary>
        /// Null means message mode: OnPaint then draws only mMensagem.
        /// </summary>
        private CorteDoPonto mCorte;
        private double mEspessuraStl;
        /// <summary>
        /// Pixels per drawing unit; Mostrar never stores a value of zero or below.
        /// </summary>
        private double mEscala = 1.0;

        /// <summary>
        /// Never null: both the initializer and MostrarDados replace null with an empty instance.
        /// </summary>
        private DadosCotas4X mDados = new DadosCotas4X();
        /// <summary>
        /// Label under the mouse, used for the hover outline and the hand cursor.
        /// </summary>
        private CotaEditavel4X? mSob;
        /// <summary>
        /// Label being edited, null when no editor is open; Editando and the key handling test it.
        /// </summary>
        private CotaEditavel4X? mEditando;
        private Panel mMoldura;
        private TextBox mCaixa;
        private string mMensagem = string.Empty;
        /// <summary>
        /// Screen rectangle of each label painted in the last pass; cleared at the start of the
        /// label step so labels not drawn this time cannot be hit.
        /// </summary>
        private readonly Dictionary<CotaEditavel4X, Rectangle> mAreas = new Dictionary<CotaEditavel4X, Rectangle>();

        /// <summary>
        /// Quem decide se o texto digitado passa. Recebe o texto cru e devolve o aviso ao usuário,
        /// ou null quando o valor é aceito e a caixa pode fechar.
        /// </summary>
        public System.Func<CotaEditavel4X, string, string> AoConfirmar { get; set; }

        #endregion

        #region Construção

        /// <summary>
        /// Stores the style, tooltip and text lookup that every drawing and editing method relies
        /// on.
        /// </summary>
        public CorteEspessura4X(LANLENOR.Class.Estilo4X estilo, ToolTip dica, System.Func<string, string> texto)
        {
            mEstilo = estilo;
            mDica = dica;
            mTexto = texto;

            // ResizeRedraw repaints everything on resize because every coordinate depends on
            // ClientSize; StandardDoubleClick is needed for OnMouseDoubleClick to fire.
            SetStyle(ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer
                   | ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw
                   | ControlStyles.StandardClick | ControlStyles.StandardDoubleClick, true);

            Tag = "keep-font"; // para o ajuste de DPI não mexer na fonte
            BackColor = LANLENOR.Class.Tema4X.Fundo;
            TabStop = false;
        }

        #endregion

        #region API pública

        /// <summary>
        /// True while the inline editor is open.
        /// </summary>
        public bool Editando
        {
            get { return mEditando != null; }
        }

        /// <summary>O texto que está na caixa agora. Nulo fora da edição.</summary>
        internal string TextoDoEditor
        {
            get { return mCaixa == null ? null : mCaixa.Text; }
        }

        /// <summary>
        /// Height below the title strip, at least 1 so a very short control never produces a zero
        /// or negative drawing height.
        /// </summary>
        public int AlturaDoDesenho
        {
            get { return Math.Max(1, ClientSize.Height - E(ALTURA_TITULO)); }
        }

        /// <summary>
        /// Scales of zero or below fall back to 1; the message is cleared and the band column cache
        /// dropped, so the next paint rebuilds it even if width and scale did not change.
        /// </summary>
        public void Mostrar(CorteDoPonto corte, double espessuraStl, double escala)
        {
            mCorte = corte;
            mEspessuraStl = espessuraStl;
            mEscala = escala > 0 ? escala : 1.0;
            mMensagem = string.Empty;
            mColunas = null;
            Invalidate();
        }

        /// <summary>
        /// Closes any open editor first, since without a section no label is drawn; clearing mAreas
        /// stops the mouse from hitting rectangles of the previous section.
        /// </summary>
        public void MostrarMensagem(string mensagem)
        {
            CancelarEdicao();
            mCorte = null;
            mMensagem = mensagem ?? string.Empty;
            mAreas.Clear();
            Invalidate();
        }

        /// <summary>
        /// If the new data forbids editing, an open editor is closed right away instead of waiting
        /// for the user.
        /// </summary>
        public void MostrarDados(DadosCotas4X dados)
        {
            mDados = dados ?? new DadosCotas4X();
            if (!mDados.PodeEditar)
                CancelarEdicao();

            Invalidate();
        }

        #endregion

        #region Geometria

        /// <summary>
        /// Converts an unscaled pixel size to the current DPI through the style.
        /// </summary>
        private int E(int px) { return mEstilo.E(px); }
        private string T(string chave) { return mTexto(chave); }

        private Rectangle AreaDoDesenho
        {
            get { return new Rectangle(0, E(ALTURA_TITULO), ClientSize.Width, AlturaDoDesenho); }
        }

        /// <summary>
        /// Drawing x to screen x: probe offset plus x times scale. Example: width 500, scale 2, x =
        /// 10 gives 200 + 20 = 220.
        /// </summary>
        private float TelaX(double x) { return Limitar(ClientSize.Width * SONDA_NA_LARGURA + x * mEscala); }

        private float TelaY(double y)
        {
            Rectangle a = AreaDoDesenho;
            // Drawing y grows upward from the back face. Example: area top 26 and height 300
            // (bottom 326), scale 2: y = 0 lands at 326 − 87 = 239 and y = 5 at 229.
            return Limitar(a.Bottom - a.Height * COSTAS_NA_ALTURA - y * mEscala);
        }

        private static float Limitar(double v)
        {
            return (float)Math.Max(-LIMITE_COORDENADA, Math.Min(LIMITE_COORDENADA, v));
        }

        #endregion

        #region Desenho

        /// <summary>
        /// Exceptions are logged through ErroHelper and not rethrown, so a failing draw leaves a
        /// partial picture rather than an error escaping the paint handler.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            try
            {
                Graphics g = e.Graphics;
                g.Clear(LANLENOR.Class.Tema4X.Fundo);

                // The title comes first; DesenharTitulo draws nothing while there is no section.
                DesenharTitulo(g);

                if (mCorte == null)
                {
                    DesenharMensagem(g);
                    return;
                }

                DesenharCorte(g);
            }
            catch (Exception erro)
            {
                LANLENOR.Class.ErroHelper.Registrar(erro, "CorteEspessura4X.OnPaint");
            }
        }

        /// <summary>
        /// Builds the title left to right, advancing x after each piece: the "corte" text with the
        /// section letter twice, a coloured pill with the plane, then the constant-axis coordinate.
        /// </summary>
        private void DesenharTitulo(Graphics g)
        {
            if (mCorte == null)
                return;

            int x = E(12);
            int altura = E(ALTURA_TITULO);

            x += LANLENOR.Class.Estilo4X.Escrever(g, T("corte") + " " + mCorte.Letra + "-" + mCorte.Letra,
                                 mEstilo.FontePequenaNegrito, LANLENOR.Class.Tema4X.Texto, x, 0, Width - x, altura) + E(8);

            Color cor = mCorte.Letra == 'A' ? LANLENOR.Class.Tema4X.Acento : AZUL_CORTE_B;
            // An empty Plano shows the "planoDaNormal" text instead of a named plane.
            string plano = mCorte.Plano.Length > 0 ? T("plano") + " " + mCorte.Plano : T("planoDaNormal");
            int larguraEtiqueta = LANLENOR.Class.Estilo4X.Medir(g, plano, mEstilo.FontePequenaNegrito).Width + E(14);
            // The pill is drawn only when it fits before the right edge; otherwise it is skipped
            // and the coordinate starts where the pill would have been.
            if (x + larguraEtiqueta < Width)
            {
                LANLENOR.Class.Estilo4X.Preencher(g, new Rectangle(x, altura / 2 - E(9), larguraEtiqueta, E(ALTURA_ETIQUETA)), E(9), cor);
                TextRenderer.DrawText(g, plano, mEstilo.FontePequenaNegrito,
                                      new Rectangle(x, altura / 2 - E(9), larguraEtiqueta, E(ALTURA_ETIQUETA)),
                                      Color.White, TextFormatFlags.HorizontalCenter | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
                x += larguraEtiqueta + E(8);
            }

            if (mCorte.EixoConstante != 0)
            {
                // One decimal in the current culture, with the hyphen replaced by a typographic
                // minus sign.
                string coordenada = mCorte.EixoConstante + " = " + mCorte.Posicao.ToString("F1", System.Globalization.CultureInfo.CurrentCulture).Replace('-', '−');
                LANLENOR.Class.Estilo4X.Escrever(g, coordenada, mEstilo.FonteCodigo, LANLENOR.Class.Tema4X.Texto3,
                                x, 0, Width - x - E(4), altura);
            }
        }

        private void DesenharMensagem(Graphics g)
        {
            Rectangle area = Rectangle.Inflate(ClientRectangle, -E(16), -E(8));
            TextRenderer.DrawText(g, mMensagem, mEstilo.FonteTexto, area, LANLENOR.Class.Tema4X.Texto2,
                                  TextFormatFlags.HorizontalCenter | TextFormatFlags.NoPrefix | TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak);
        }

        /// <summary>
        /// Order matters: material (with the band fill under its outline), band lines, current
        /// wear, then labels, and the tripod last because CabeTriedro tests it against the label
        /// rectangles just stored.
        /// </summary>
        private void DesenharCorte(Graphics g)
        {
            GraphicsState estado = g.Save();
            g.SetClip(AreaDoDesenho);
            g.SmoothingMode = SmoothingMode.AntiAlias;

            DesenharMaterial(g);
            // Labels need both a section that crosses the thickness and a Vale value;
            // DesenharCotas reads Vale.Value without checking.
            bool comCotas = mCorte.ContemEspessura && mDados.Vale != null;
            if (mCorte.ContemEspessura)
            {
                DesenharFaixa(g);
                DesenharDesgasteAtual(g);
            }

            // Cleared even when no labels are drawn, so hover and editing cannot find rectangles
            // from an earlier paint.
            mAreas.Clear();
            if (comCotas)
                DesenharCotas(g);

            if (CabeTriedro())
                DesenharTriedro(g);

            // Restoring the state removes the clip, so the "foraDaEspessura" note can sit on the
            // bottom edge of the drawing area.
            g.Restore(estado);

            if (!mCorte.ContemEspessura)
                TextRenderer.DrawText(g, T("foraDaEspessura"), mEstilo.FontePequena,
                                      new Rectangle(E(12), AreaDoDesenho.Bottom - E(22), Math.Max(1, Width - E(90)), E(20)),
                                      LANLENOR.Class.Tema4X.Texto2, TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
        }

        /// <summary>
        /// Alternate fill makes inner contours holes in the material; open contours are added
        /// without closing the figure.
        /// </summary>
        private void DesenharMaterial(Graphics g)
        {
            using (GraphicsPath caminho = new GraphicsPath(FillMode.Alternate))
            {
                foreach (Contorno contorno in mCorte.Corte.Contornos)
                {
                    // A contour with fewer than two points cannot form a line and is skipped.
                    if (contorno.Pontos.Count < 2)
                        continue;

                    PointF[] pontos = new PointF[contorno.Pontos.Count];
                    for (int i = 0; i < pontos.Length; i++)
                        pontos[i] = new PointF(TelaX(contorno.Pontos[i].X), TelaY(contorno.Pontos[i].Y));

                    caminho.StartFigure();
                    caminho.AddLines(pontos);
                    if (contorno.Fechado)
                        caminho.CloseFigure();
                }

                using (SolidBrush fundo = new SolidBrush(MATERIAL))
                using (Pen linha = new Pen(CONTORNO, 1.1f))
                {
                    // Fill first, band background next, outline last, so the band fill never
                    // covers the part outline.
                    g.FillPath(fundo, caminho);
                    DesenharFundoDaFaixa(g);
                    g.DrawPath(linha, caminho);
                }
            }
        }

        /// <summary>O desgaste que o desenho assume: nulo vira zero e nunca fica negativo.</summary>
        private decimal DesgasteNoDesenho
        {
            get
            {
                return Math.Max(0m, mDados.Desgaste ?? 0m);
            }
        }

        /// <summary>
        /// Quanto o limite do desgaste fica abaixo da face, em mm: a espessura menos o que resta
        /// do vale depois do desgaste, nunca negativo.
        /// </summary>
        private double DescidaDoLimite
        {
            get
            {
                if (mDados.Vale == null)
                    return 0.0;
                // Example: Vale 10 and wear 2 leave 8; with an STL thickness of 12 the limit sits
                // 4 below the face.
                double limiteInteiro = (double)(mDados.Vale.Value - DesgasteNoDesenho);
                return Math.Max(0.0, mEspessuraStl - limiteInteiro);
            }
        }

        /// <summary>Colunas em vigor, recalculadas só quando o que as determina muda.</summary>
        private List<FaixaDesgaste.Coluna> Colunas()
        {
            // Cache key from width, scale and limit depth; "R" formatting makes any change in the
            // doubles change the key. The section is not in the key, which is why Mostrar nulls
            // mColunas.
            string chave = Width + "|" + mEscala.ToString("R", System.Globalization.CultureInfo.InvariantCulture) + "|"
                         + DescidaDoLimite.ToString("R", System.Globalization.CultureInfo.InvariantCulture);

            if (mColunas == null || mChaveColunas != chave)
            {
                // Visible drawing range from the left to the right edge, widened by one pixel on
                // each side so the band reaches both edges. Example: width 500, scale 2 gives −100
                // to 150, requested as −100.5 to 150.5.
                double inicio = -ClientSize.Width * SONDA_NA_LARGURA / mEscala;
                double fim = ClientSize.Width * (1 - SONDA_NA_LARGURA) / mEscala;
                mColunas = mCorte.Faixa.Colunas(mCorte.Corte, inicio - 1.0 / mEscala, fim + 1.0 / mEscala,
                                                Math.Max(2, Math.Min(MAXIMO_COLUNAS, ClientSize.Width)),
                                                DescidaDoLimite);
                mChaveColunas = chave;
            }
            return mColunas;
        }

        private List<FaixaDesgaste.Coluna> mColunas;
        private string mChaveColunas;

        private bool TemFaixa
        {
            get { return mCorte.ContemEspessura && mCorte.Faixa != null && mCorte.Faixa.Existe; }
        }

        /// <summary>
        /// Por baixo do contorno: em vermelho o que fica abaixo do limite do desgaste e hachurado
        /// o material entre a face e o limite.
        /// </summary>
        private void DesenharFundoDaFaixa(Graphics g)
        {
            // No band without a band in the section or without a Vale to place the limit.
            if (!TemFaixa || mDados.Vale == null)
                return;

            List<FaixaDesgaste.Coluna> colunas = Colunas();
            // At least two columns are needed to form the polygons.
            if (colunas.Count < 2)
                return;

            // Antialiasing is turned off only for these two fills and the previous mode is put
            // back, so the outline drawn next stays smoothed.
            SmoothingMode suavizacao = g.SmoothingMode;
            g.SmoothingMode = SmoothingMode.None;
            using (SolidBrush base_ = new SolidBrush(VERMELHO_MATERIAL))
            using (HatchBrush hachura = new HatchBrush(HatchStyle.WideUpwardDiagonal, VERDE_HACHURA, Color.White))
            using (GraphicsPath abaixoDoLimite = Entre(colunas, c => c.Limite, c => c.Fundo))
            using (GraphicsPath material = Entre(colunas, c => c.Topo, c => c.Limite))
            {
                // Red between the limit and the bottom first, then the hatch between the face and
                // the limit.
                g.FillPath(base_, abaixoDoLimite);
                g.FillPath(hachura, material);
            }
            g.SmoothingMode = suavizacao;
        }

        /// <summary>O polígono entre duas curvas das colunas.</summary>
        private GraphicsPath Entre(List<FaixaDesgaste.Coluna> colunas, Func<FaixaDesgaste.Coluna, double> cima, Func<FaixaDesgaste.Coluna, double> baixo)
        {
            // Upper curve left to right in the first half, lower curve right to left in the
            // second, so the polygon closes. Example: 3 columns give 6 points, indices 0, 1, 2
            // above and 5, 4, 3 below columns 0, 1, 2.
            PointF[] contorno = new PointF[colunas.Count * 2];
            for (int i = 0; i < colunas.Count; i++)
            {
                float tela = TelaX(colunas[i].X);
                contorno[i] = new PointF(tela, TelaY(cima(colunas[i])));
                contorno[contorno.Length - 1 - i] = new PointF(tela, TelaY(baixo(colunas[i])));
            }

            // The caller owns and disposes the returned path.
            GraphicsPath caminho = new GraphicsPath(FillMode.Winding);
            caminho.AddPolygon(contorno);
            return caminho;
        }

        /// <summary>
        /// A face e o limite do desgaste sobre o corte.
        /// </summary>
        private void DesenharFaixa(Graphics g)
        {
            if (!TemFaixa || mDados.Vale == null)
                return;

            List<FaixaDesgaste.Coluna> colunas = Colunas();
            if (colunas.Count < 2)
                return;

            // One screen point per column for the face and for the limit, sharing the same screen
            // x.
            PointF[] topo = new PointF[colunas.Count];
            PointF[] limite = new PointF[colunas.Count];
            for (int i = 0; i < colunas.Count; i++)
            {
                float xTela = TelaX(colunas[i].X);
                topo[i] = new PointF(xTela, TelaY(colunas[i].Topo));
                limite[i] = new PointF(xTela, TelaY(colunas[i].Limite));
            }

            using (Pen face = new Pen(VERDE_FACE, 1.8f))
            using (Pen vermelho = new Pen(VERMELHO_LIMITE, 1.6f) { DashPattern = new[] { 4f, 2.6f } })
            {
                g.DrawLines(face, topo);
                g.DrawLines(vermelho, limite);
            }
            EscreverLimite(g, limite);
        }

        /// <summary>
        /// O rótulo fica junto da ponta esquerda da curva, com fundo claro por baixo para a
        /// hachura do material não o esconder.
        /// </summary>
        private void EscreverLimite(Graphics g, PointF[] limite)
        {
            // Takes the first point at least E(4) from the left edge, skipping points clamped off
            // screen; if none qualifies, the first point is used.
            PointF ponta = limite[0];
            foreach (PointF p in limite)
                if (p.X >= E(4)) { ponta = p; break; }
            string texto = T("limiteDoDesgaste");

            int largura = LANLENOR.Class.Estilo4X.Medir(g, texto, mEstilo.FontePequenaNegrito).Width + E(10);
            int x = Math.Max(E(6), (int)ponta.X + E(6));
            int y = (int)ponta.Y + E(4);
            float linhaDoLimite = TelaX(0);
            // The label is dropped when it would come within E(26) of the probe line or run past
            // the bottom of the drawing area.
            if (x + largura > linhaDoLimite - E(26) || y + E(17) > AreaDoDesenho.Bottom)
                return;

            LANLENOR.Class.Estilo4X.Preencher(g, new Rectangle(x, y, largura, E(17)), E(3), Color.FromArgb(225, 255, 255, 255));
            TextRenderer.DrawText(g, texto, mEstilo.FontePequenaNegrito, new Rectangle(x, y, largura, E(17)),
                                  VERMELHO_LIMITE, TextFormatFlags.HorizontalCenter | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
        }

        private void DesenharCotas(Graphics g)
        {
            // xs is the probe line, y0 the face (full STL thickness), y1 the back face (drawing y
            // = 0).
            float xs = TelaX(0);
            float y0 = TelaY(mEspessuraStl);
            float y1 = TelaY(0);
            decimal vale = mDados.Vale.Value;
            // The limit height is the thickness minus the limit depth. With the numbers above (12
            // − 4) it sits at drawing y 8.
            float yVale = TelaY(mEspessuraStl - DescidaDoLimite);

            float d1;
            float d2;
            PosicoesDasCotas(xs, out d1, out d2);

            using (Pen linha = new Pen(LANLENOR.Class.Tema4X.Acento, 1f) { DashPattern = new[] { 10f, 3f, 2f, 3f } })
                g.DrawLine(linha, xs, y0 - E(26), xs, y1 + E(18));

            // The alert marks go on the probe line, between the face and the limit.
            DesenharMarcas(g, xs, vale);

            using (SolidBrush fundo = new SolidBrush(LANLENOR.Class.Tema4X.Acento))
            using (Pen marcaBranca = new Pen(Color.White, 2.2f))
            {
                // Round marker where the probe meets the face.
                float raio = E(7);
                g.FillEllipse(fundo, xs - raio, y0 - raio, raio * 2, raio * 2);
                g.DrawEllipse(marcaBranca, xs - raio, y0 - raio, raio * 2, raio * 2);
            }

            using (Pen guia = new Pen(LANLENOR.Class.Tema4X.Texto3, 0.9f))
            {
                g.DrawLine(guia, xs + E(11), y0, d2 + E(8), y0);
                g.DrawLine(guia, xs + E(4), yVale, d1 + E(8), yVale);
                g.DrawLine(guia, xs + E(4), y1, d2 + E(8), y1);
            }

            // Inner column: wear from face to limit in green, the remaining minimum from limit to
            // back in red; outer column: full thickness.
            Seta(g, d1, y0, yVale, VERDE);
            Seta(g, d1, yVale, y1, VERMELHO);
            Seta(g, d2, y0, y1, LANLENOR.Class.Tema4X.Acento);

            int alturaEtiqueta = E(ALTURA_ETIQUETA);
            float yDesgaste = (y0 + yVale) / 2;
            float yMinimo = (yVale + y1) / 2;

            float folga = alturaEtiqueta + E(3);
            // Pushes the two labels apart evenly when closer than a label height plus E(3).
            // Example: height 18 gives a gap of 21; centres at 100 and 110 are opened by 11 to
            // 94.5 and 115.5.
            if (yMinimo - yDesgaste < folga)
            {
                float abrir = folga - (yMinimo - yDesgaste);
                yDesgaste -= abrir / 2;
                yMinimo += abrir / 2;
            }

            string textoDesgaste = frmCadastroNovoDispositivo.FormatarMm(mDados.Desgaste ?? 0m);
            string textoMinimo = frmCadastroNovoDispositivo.FormatarMm(mDados.Minima);

            // The stored rectangles are what CotaEm hit-tests and what Editar places its box over.
            mAreas[CotaEditavel4X.Desgaste] = Etiqueta(g, d1, yDesgaste, textoDesgaste, VERDE_TEXTO, VERDE_FUNDO, VERDE, CotaEditavel4X.Desgaste);
            mAreas[CotaEditavel4X.Minima] = Etiqueta(g, d1, yMinimo, textoMinimo, VERMELHO_TEXTO, VERMELHO_FUNDO, VERMELHO, CotaEditavel4X.Minima);

            // Nominal sits just above and real just below the midpoint of the full-thickness
            // arrow.
            float yEspessura = (y0 + y1) / 2;
            DesenharNominal(g, d2, yEspessura - alturaEtiqueta / 2f - 1);
            DesenharReal(g, d2, yEspessura + alturaEtiqueta / 2f + 2);
        }

        /// <summary>
        /// As cotas ficam à direita da sonda: o par do desgaste mais perto, a espessura mais longe.
        /// </summary>
        private void PosicoesDasCotas(float xs, out float d1, out float d2)
        {
            // Example (E as identity): width 500, xs 200 gives 300 free; step = 300 × 0.17 = 51
            // clamped to 46, so d1 = 246; 300 × 0.36 = 108 clamped to 94, so d2 = 340.
            float espaco = ClientSize.Width - xs;
            float passo = Math.Max(E(30), Math.Min(E(46), espaco * 0.17f));
            d1 = xs + passo;
            d2 = d1 + Math.Max(E(64), Math.Min(E(94), espaco * 0.36f));
        }

        private static readonly Color VERDE = Color.FromArgb(20, 128, 79);
        private static readonly Color VERDE_FACE = Color.FromArgb(31, 157, 99);
        private static readonly Color VERDE_TEXTO = Color.FromArgb(20, 112, 74);
        private static readonly Color VERDE_FUNDO = Color.FromArgb(230, 245, 238);
        private static readonly Color VERDE_HACHURA = Color.FromArgb(184, 227, 205);
        private static readonly Color VERMELHO = Color.FromArgb(179, 38, 30);
        private static readonly Color VERMELHO_LIMITE = Color.FromArgb(196, 43, 28);
        private static readonly Color VERMELHO_TEXTO = Color.FromArgb(142, 42, 32);
        private static readonly Color VERMELHO_FUNDO = Color.FromArgb(253, 237, 234);
        private static readonly Color VERMELHO_MATERIAL = Color.FromArgb(244, 207, 202);
        private static readonly Color MATERIAL = Color.FromArgb(228, 232, 238);
        private static readonly Color CONTORNO = Color.FromArgb(74, 85, 104);
        private static readonly Color AMBAR = Color.FromArgb(168, 106, 0);
        /// <summary>
        /// Fallback mark fractions of the wear used when no profile is set.
        /// </summary>
        private static readonly decimal MARCA_AMARELA = 0.5m;
        private static readonly decimal MARCA_VERMELHA = 0.8m;

        /// <summary>A cor da etiqueta do plano no corte B; o corte A usa o acento.</summary>
        private static readonly Color AZUL_CORTE_B = Color.FromArgb(30, 111, 217);

        /// <summary>
        /// As cores dos eixos no triedro.
        /// </summary>
        private static readonly Color EIXO_X = Color.FromArgb(210, 34, 34);
        private static readonly Color EIXO_Y = Color.FromArgb(28, 154, 44);
        private static readonly Color EIXO_Z = Color.FromArgb(36, 86, 216);

        /// <summary>
        /// Cada linha marca um nível diferente: a amarela onde o desgaste passa do aviso e a
        /// vermelha do limite, ou as porcentagens do perfil quando há um.
        /// </summary>
        private void DesenharMarcas(Graphics g, float xs, decimal vale)
        {
            // Without a positive wear there is no span to mark, so nothing is drawn.
            decimal desgaste = DesgasteNoDesenho;
            if (desgaste <= 0)
                return;

            float ultimaMarca = float.MinValue;

            decimal[] porcentagens = { MARCA_AMARELA, MARCA_VERMELHA };
            Color[] cores = { AMBAR, VERMELHO_LIMITE };
            if (mPerfil != null)
                MarcasDoPerfil(out porcentagens, out cores);

            for (int i = 0; i < porcentagens.Length; i++)
            {
                // A fraction p sits at the limit plus wear × (1 − p). Example: limit at 8 and wear
                // 2: 50 % at 9, 80 % at 8.4.
                double espessuraMarca = mEspessuraStl - DescidaDoLimite + (double)(desgaste * (1m - porcentagens[i]));
                float y = TelaY(espessuraMarca);
                Color cor = cores[i];

                using (Pen linha = new Pen(cor, 1.6f))
                    g.DrawLine(linha, xs - E(7), y, xs + E(7), y);

                // Only the label is pushed down to stay E(13) below the previous one; the tick
                // itself stays at its true height.
                float linhaTela = Math.Max(y, ultimaMarca + E(13));   // sem pintar uma sobre a outra
                // The percentage is formatted with the invariant culture, without decimals: 0.5
                // shows as 50%.
                string texto = (porcentagens[i] * 100).ToString("0", System.Globalization.CultureInfo.InvariantCulture) + "%";
                int larguraTexto = LANLENOR.Class.Estilo4X.Medir(g, texto, mEstilo.FontePequena).Width;
                LANLENOR.Class.Estilo4X.Preencher(g, new Rectangle((int)(xs - E(13) - larguraTexto), (int)(linhaTela - E(6)),
                                                   larguraTexto + E(4), E(12)), E(3), Color.FromArgb(215, 255, 255, 255));
                TextRenderer.DrawText(g, texto, mEstilo.FontePequena,
                                      new Point((int)(xs - E(11) - larguraTexto), (int)(linhaTela - E(7))), cor,
                                      TextFormatFlags.NoPadding);
                ultimaMarca = linhaTela;
            }
        }

        /// <summary>
        /// As linhas de alerta que o perfil define: uma por nível com porcentagem entre 0 e 100,
        /// na cor do nível escurecida até ter contraste sobre o branco.
        /// </summary>
        private void MarcasDoPerfil(out decimal[] marcas, out Color[] cores)
        {
            // Levels at or outside the open range 0 to 100 are skipped, so a profile can yield
            // empty arrays and then no marks at all.
            List<decimal> porcentagens = new List<decimal>();
            List<Color> tonsDaLinha = new List<Color>();
            foreach (LANLENOR.Class.NivelAlerta4X nivel in mPerfil.Niveis)
            {
                if (!(nivel.InicioPercentual > 0 && nivel.InicioPercentual < 100))
                    continue;

                porcentagens.Add((decimal)nivel.InicioPercentual / 100);
                // The level colour is darkened until it reaches a contrast of 3.0 against white.
                tonsDaLinha.Add(LANLENOR.Class.PerfilAlerta4X.EscurecerAteContraste(nivel.Cor, Color.White, 3.0));
            }
            marcas = porcentagens.ToArray();
            cores = tonsDaLinha.ToArray();
        }

        /// <summary>O desgaste medido agora, em mm, ou nulo sem medição.</summary>
        private decimal? mDesgasteAtual;

        /// <summary>
        /// The setter repaints only when the value really changes.
        /// </summary>
        internal decimal? DesgasteAtual
        {
            get { return mDesgasteAtual; }
            set
            {
                if (mDesgasteAtual != value)
                {
                    mDesgasteAtual = value;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// O desgaste atual sobre a faixa: o limite que ele alcança e o rótulo com o valor e a
        /// porcentagem.
        /// </summary>
        private void DesenharDesgasteAtual(Graphics g)
        {
            if (mDesgasteAtual == null || !TemFaixa || mDados.Vale == null)
                return;

            decimal desgaste = Math.Max(0m, Math.Min(mDados.Vale.Value, mDesgasteAtual.Value));
            // Depth of the reached limit below the face. Example: Vale 10, measured 3, thickness
            // 12 gives 12 − 7 = 5.
            double espessura = Math.Max(0.0, mEspessuraStl - (double)(mDados.Vale.Value - desgaste));

            string cacheDasColunas = Width + "|" + mEscala.ToString("R", System.Globalization.CultureInfo.InvariantCulture)
                                    + "|" + espessura.ToString("R", System.Globalization.CultureInfo.InvariantCulture);
            // Besides width, scale and depth, this cache also checks the section reference, since
            // Mostrar only resets the other cache.
            if (mColunasAtual == null || mChaveColunasAtual != cacheDasColunas || mCorteDasColunasAtual != mCorte)
            {
                double inicio = -ClientSize.Width * SONDA_NA_LARGURA / mEscala;
                double fim = ClientSize.Width * (1 - SONDA_NA_LARGURA) / mEscala;
                mColunasAtual = mCorte.Faixa.Colunas(mCorte.Corte, inicio - 1.0 / mEscala, fim + 1.0 / mEscala,
                                                     Math.Max(2, Math.Min(MAXIMO_COLUNAS, ClientSize.Width)),
                                                     espessura);
                mChaveColunasAtual = cacheDasColunas;
                mCorteDasColunasAtual = mCorte;
            }
            List<FaixaDesgaste.Coluna> colunas = mColunasAtual;
            if (colunas.Count < 2)
                return;

            // Red when the measured wear exceeds the allowed wear, accent otherwise.
            Color cor = mDados.Desgaste != null && desgaste > mDados.Desgaste.Value ? VERMELHO_LIMITE : LANLENOR.Class.Tema4X.Acento;
            PointF[] topo = new PointF[colunas.Count];
            PointF[] limite = new PointF[colunas.Count];
            for (int i = 0; i < colunas.Count; i++)
            {
                float xTela = TelaX(colunas[i].X);
                topo[i] = new PointF(xTela, TelaY(colunas[i].Topo));
                limite[i] = new PointF(xTela, TelaY(colunas[i].Limite));
            }

            // With some wear, the worn material is washed with the background colour and hatched
            // in the state colour, and the face is redrawn dashed over it.
            if (desgaste > 0)
            {
                SmoothingMode suavizacao = g.SmoothingMode;
                g.SmoothingMode = SmoothingMode.None;
                using (GraphicsPath porLimpar = Entre(colunas, c => c.Topo, c => c.Limite))
                using (SolidBrush branco = new SolidBrush(Color.FromArgb(225, LANLENOR.Class.Tema4X.Fundo)))
                using (HatchBrush hachura = new HatchBrush(HatchStyle.Percent20, Color.FromArgb(110, cor), Color.Transparent))
                {
                    g.FillPath(branco, porLimpar);
                    g.FillPath(hachura, porLimpar);
                }
                g.SmoothingMode = suavizacao;

                using (Pen contorno = new Pen(Color.FromArgb(170, VERDE_FACE), 1f) { DashPattern = new[] { 3f, 3f } })
                    g.DrawLines(contorno, topo);
            }

            using (Pen linha = new Pen(cor, 2.2f))
                g.DrawLines(linha, limite);

            string texto = string.Format(System.Globalization.CultureInfo.CurrentCulture, T("desgasteAgora"),
                                         desgaste.ToString("0.0", System.Globalization.CultureInfo.CurrentCulture));
            // When Percentual returns a value it is appended to the text as a whole-number
            // percentage.
            double? percentual = LANLENOR.Class.PerfilAlerta4X.Percentual((double)desgaste, mDados.Desgaste == null ? (double?)null : (double)mDados.Desgaste.Value);
            if (percentual != null)
                texto += " (" + percentual.Value.ToString("0", System.Globalization.CultureInfo.CurrentCulture) + "%)";
            Size medida = LANLENOR.Class.Estilo4X.Medir(g, texto, mEstilo.FontePequenaNegrito);
            int largura = medida.Width + E(12);
            // The label sits above the leftmost face point, with a dashed guide and a dot down to
            // where the reached limit starts.
            int x = (int)Math.Max(E(10), topo[0].X + E(6));
            int y = (int)topo[0].Y;
            Rectangle caixa = new Rectangle(Math.Max(E(4), x - E(6)), y - E(26), largura, E(17));

            using (Pen guia = new Pen(Color.FromArgb(170, cor), 1f) { DashPattern = new[] { 2f, 2f } })
                g.DrawLine(guia, x, caixa.Bottom, x, limite[0].Y);
            LANLENOR.Class.Estilo4X.Ponto(g, x, (int)limite[0].Y, E(5), cor);

            LANLENOR.Class.Estilo4X.Preencher(g, caixa, E(8), Color.FromArgb(235, LANLENOR.Class.Tema4X.Fundo));
            TextRenderer.DrawText(g, texto, mEstilo.FontePequenaNegrito, caixa, cor,
                                  TextFormatFlags.HorizontalCenter | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.PreserveGraphicsClipping | TextFormatFlags.NoPadding);
        }

        private List<FaixaDesgaste.Coluna> mColunasAtual;
        private string mChaveColunasAtual;
        private CorteDoPonto mCorteDasColunasAtual;

        /// <summary>
        /// Double arrow from y1 down to y2; nothing is drawn when it is shorter than 3 px.
        /// </summary>
        private void Seta(Graphics g, float x, float y1, float y2, Color cor)
        {
            if (y2 - y1 < 3)
                return;

            // Head capped at E(7) and below half the length so both heads fit. Example: length 10
            // gives a head of about 4.5.
            float cabeca = Math.Min(E(7), (y2 - y1) / 2.2f);
            float aba = cabeca * 0.42f;

            using (Pen linha = new Pen(cor, 1.5f))
            using (SolidBrush fundo = new SolidBrush(cor))
            {
                g.DrawLine(linha, x, y1 + cabeca * 0.6f, x, y2 - cabeca * 0.6f);
                g.FillPolygon(fundo, new[] { new PointF(x, y1), new PointF(x - aba, y1 + cabeca), new PointF(x + aba, y1 + cabeca) });
                g.FillPolygon(fundo, new[] { new PointF(x, y2), new PointF(x - aba, y2 - cabeca), new PointF(x + aba, y2 - cabeca) });
            }
        }

        /// <summary>
        /// Label centred on (x, y), at least E(44) wide; the outline appears only when editing is
        /// allowed and this label is hovered. Returns the rectangle for mAreas.
        /// </summary>
        private Rectangle Etiqueta(Graphics g, float x, float y, string texto, Color cor, Color fundo, Color borda, CotaEditavel4X qual)
        {
            int altura = E(ALTURA_ETIQUETA);
            int largura = Math.Max(E(44), LANLENOR.Class.Estilo4X.Medir(g, texto, mEstilo.FontePequenaNegrito).Width + E(12));
            Rectangle caixa = new Rectangle((int)(x - largura / 2f), (int)(y - altura / 2f), largura, altura);

            LANLENOR.Class.Estilo4X.Preencher(g, caixa, E(4), fundo);
            if (mDados.PodeEditar && mSob == qual)
            {
                using (GraphicsPath moldura = LANLENOR.Class.Estilo4X.Caminho(Rectangle.Inflate(caixa, 1, 1), E(5)))
                using (Pen contorno = new Pen(borda, 1.6f))
                    g.DrawPath(contorno, moldura);
            }

            TextRenderer.DrawText(g, texto, mEstilo.FontePequenaNegrito, caixa, cor,
                                  TextFormatFlags.HorizontalCenter | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
            return caixa;
        }

        private void DesenharNominal(Graphics g, float x, float y)
        {
            // A dash stands in for the value when there is no nominal.
            string texto = mDados.Nominal != null ? frmCadastroNovoDispositivo.FormatarMm(mDados.Nominal) + " mm" : "– mm";
            int altura = E(ALTURA_ETIQUETA);
            int largura = Math.Max(E(70), LANLENOR.Class.Estilo4X.Medir(g, texto, mEstilo.FontePequenaNegrito).Width + E(12));
            Rectangle caixa = new Rectangle((int)(x - largura / 2f), (int)(y - altura / 2f), largura, altura);

            LANLENOR.Class.Estilo4X.Preencher(g, caixa, E(4), LANLENOR.Class.Tema4X.Acento);
            TextRenderer.DrawText(g, texto, mEstilo.FontePequenaNegrito, caixa, Color.White,
                                  TextFormatFlags.HorizontalCenter | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
        }

        private void DesenharReal(Graphics g, float x, float y)
        {
            // Without a measured real value the Vale is shown instead, drawn with muted text and a
            // dashed outline.
            bool estimada = mDados.Real == null;
            string prefixo = T("real") + " ";
            string valor = frmCadastroNovoDispositivo.FormatarMm(estimada ? mDados.Vale : mDados.Real);
            int altura = E(19);

            int larguraPrefixo = LANLENOR.Class.Estilo4X.Medir(g, prefixo, mEstilo.FontePequena).Width;
            int larguraValor = LANLENOR.Class.Estilo4X.Medir(g, valor, mEstilo.FontePequenaNegrito).Width;
            int largura = Math.Max(E(70), larguraPrefixo + larguraValor + E(14));
            Rectangle caixa = new Rectangle((int)(x - largura / 2f), (int)(y - altura / 2f), largura, altura);

            bool editavel = mDados.PodeEditar && mSob == CotaEditavel4X.Real;
            bool igual = !estimada && mDados.Nominal != null && mDados.Real.Value == mDados.Nominal.Value;
            using (GraphicsPath moldura = LANLENOR.Class.Estilo4X.Caminho(caixa, E(4)))
            using (SolidBrush branco = new SolidBrush(LANLENOR.Class.Tema4X.Fundo))
            using (Pen contorno = new Pen(LANLENOR.Class.Tema4X.Acento, editavel ? 2.2f : (igual || estimada) ? 1.2f : 1.8f))
            {
                if (estimada)
                    contorno.DashPattern = new[] { 3f, 2.2f };      // não é um valor medido

                g.FillPath(branco, moldura);
                g.DrawPath(contorno, moldura);
            }

            // Prefix and value are drawn as two runs in different fonts, centred together inside
            // the box.
            int inicio = caixa.Left + (caixa.Width - larguraPrefixo - larguraValor) / 2;
            Color tom = estimada ? LANLENOR.Class.Tema4X.Texto3 : LANLENOR.Class.Tema4X.AcentoSobMouse;
            TextRenderer.DrawText(g, prefixo, mEstilo.FontePequena, new Rectangle(inicio, caixa.Top, larguraPrefixo, caixa.Height),
                                  tom, TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
            TextRenderer.DrawText(g, valor, mEstilo.FontePequenaNegrito, new Rectangle(inicio + larguraPrefixo, caixa.Top, larguraValor + E(2), caixa.Height),
                                  tom, TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);

            // Stored even when estimated, so the real value can still be edited.
            mAreas[CotaEditavel4X.Real] = caixa;

            // The signed difference shows only for a measured value that differs from the nominal
            // and fits to the right.
            if (!estimada && !igual && mDados.Nominal != null)
            {
                decimal diferenca = mDados.Real.Value - mDados.Nominal.Value;
                string texto = (diferenca > 0 ? "+" : "−") + frmCadastroNovoDispositivo.FormatarMm(Math.Abs(diferenca));
                int espaco = AreaLivreDaDiferenca(caixa);
                if (LANLENOR.Class.Estilo4X.Medir(g, texto, mEstilo.FontePequenaNegrito).Width <= espaco)
                {
                    // Mais de 10 % do nominal de diferença aparece em vermelho.
                    bool fora = mDados.Nominal.Value > 0 && Math.Abs(diferenca) / mDados.Nominal.Value > 0.10m;
                    LANLENOR.Class.Estilo4X.Escrever(g, texto, mEstilo.FontePequenaNegrito, fora ? VERMELHO_LIMITE : LANLENOR.Class.Tema4X.AcentoSobMouse,
                                    caixa.Right + E(6), caixa.Top, espaco, caixa.Height);
                }
            }
        }

        /// <summary>
        /// O espaço à direita da caixa do real até a borda, para a diferença caber.
        /// </summary>
        private int AreaLivreDaDiferenca(Rectangle caixa)
        {
            // Space from the right of the real box to the control edge, minus the E(6) gap and an
            // E(4) margin.
            return Width - caixa.Right - E(6) - E(4);
        }

        /// <summary>
        /// The tripod's box in the bottom-right corner is E(54) by E(60); any label rectangle
        /// overlapping it, slightly enlarged, hides the tripod.
        /// </summary>
        private bool CabeTriedro()
        {
            Rectangle triedro = new Rectangle(Width - E(54), AreaDoDesenho.Bottom - E(60), E(54), E(60));
            foreach (Rectangle area in mAreas.Values)
                if (Rectangle.Inflate(area, E(4), E(2)).IntersectsWith(triedro))
                    return false;

            return true;
        }

        private void DesenharTriedro(Graphics g)
        {
            // The tripod origin sits near the bottom-right of the drawing area, with axis arms
            // E(24) long.
            int x = Width - E(46);
            int y = AreaDoDesenho.Bottom - E(16);
            int comprimento = E(24);

            using (Pen linhaX = new Pen(CorDoEixo(mCorte.NomeEixoX), 2f) { StartCap = LineCap.Round, EndCap = LineCap.Round })
            using (Pen linhaY = new Pen(CorDoEixo(mCorte.NomeEixoY), 2f) { StartCap = LineCap.Round, EndCap = LineCap.Round })
            {
                g.DrawLine(linhaX, x, y, x + comprimento, y);
                g.DrawLine(linhaY, x, y, x, y - comprimento);
            }

            TextRenderer.DrawText(g, mCorte.NomeEixoX, mEstilo.FontePequenaNegrito,
                                  new Point(x + comprimento + E(4), y - E(8)), CorDoEixo(mCorte.NomeEixoX), TextFormatFlags.NoPadding);
            TextRenderer.DrawText(g, mCorte.NomeEixoY, mEstilo.FontePequenaNegrito,
                                  new Point(x - E(4), y - comprimento - E(17)), CorDoEixo(mCorte.NomeEixoY), TextFormatFlags.NoPadding);
        }

        private static Color CorDoEixo(string nome)
        {
            // A leading typographic minus is stripped so a negated axis keeps its colour; unknown
            // names get the secondary text colour.
            switch (nome.TrimStart('−'))
            {
                case "X": return EIXO_X;
                case "Y": return EIXO_Y;
                case "Z": return EIXO_Z;
                default: return LANLENOR.Class.Tema4X.Texto2;
            }
        }

        #endregion

        #region Edição

        /// <summary>
        /// Returns the first stored rectangle containing the point, or null when editing is not
        /// allowed or no section is shown.
        /// </summary>
        private CotaEditavel4X? CotaEm(Point p)
        {
            if (!mDados.PodeEditar || mCorte == null)
                return null;

            foreach (KeyValuePair<CotaEditavel4X, Rectangle> par in mAreas)
                if (par.Value.Contains(p))
                    return par.Key;

            return null;
        }

        /// <summary>A área da cota na tela, ou vazia quando ela não foi desenhada.</summary>
        internal Rectangle AreaDaCota(CotaEditavel4X cota)
        {
            Rectangle area;
            return mAreas.TryGetValue(cota, out area) ? area : Rectangle.Empty;
        }

        /// <summary>
        /// Acts only when the hovered label changes, so plain mouse moves do not repaint the
        /// control.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            CotaEditavel4X? sob = CotaEm(e.Location);
            if (sob == mSob)
                return;

            mSob = sob;
            Cursor = sob == null ? Cursors.Default : Cursors.Hand;
            mDica.SetToolTip(this, sob == null ? string.Empty : T("doisCliques"));
            Invalidate();
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            if (mSob != null)
            {
                mSob = null;
                Cursor = Cursors.Default;
                Invalidate();
            }
        }

        /// <summary>
        /// Only the left button opens the editor.
        /// </summary>
        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            CotaEditavel4X? cota = e.Button == MouseButtons.Left ? CotaEm(e.Location) : null;
            if (cota != null)
                Editar(cota.Value);
        }

        /// <summary>
        /// Any open editor is closed first; nothing opens for a label not painted in the last pass
        /// (empty rectangle) or when editing is not allowed.
        /// </summary>
        internal void Editar(CotaEditavel4X cota)
        {
            CancelarEdicao();

            Rectangle area = AreaDaCota(cota);
            if (area.IsEmpty || !mDados.PodeEditar)
                return;

            mEditando = cota;
            // Starting text: the minimum, the wear with null shown as 0, or the real value falling
            // back to the nominal.
            decimal? valor = cota == CotaEditavel4X.Minima ? mDados.Minima
                           : cota == CotaEditavel4X.Desgaste ? (decimal?)(mDados.Desgaste ?? 0m)
                           : mDados.Real ?? mDados.Nominal;

            mCaixa = new TextBox();
            mCaixa.BorderStyle = BorderStyle.None;
            mCaixa.Font = mEstilo.FonteNegrito;
            mCaixa.Tag = "keep-font";
            mCaixa.TextAlign = HorizontalAlignment.Center;
            mCaixa.ForeColor = cota == CotaEditavel4X.Minima ? VERMELHO_TEXTO
                             : cota == CotaEditavel4X.Desgaste ? VERDE_TEXTO
                             : LANLENOR.Class.Tema4X.AcentoSobMouse;
            mCaixa.Text = frmCadastroNovoDispositivo.FormatarMm(valor);
            // Leaving the box confirms without keeping it open, so a refused value is dropped and
            // the box closes.
            mCaixa.Leave += AoSairDaCaixa;

            // A caixa é redonda: um TextBox quadrado em cima do desenho destoa.
            mMoldura = new Panel();
            mMoldura.Tag = "keep-font";
            mMoldura.BackColor = LANLENOR.Class.Tema4X.Fundo;

            // The panel is at least E(78) by E(26), centred on the label and clamped one pixel
            // inside the control.
            int largura = Math.Max(E(78), area.Width + E(10));
            int altura = Math.Max(E(26), mCaixa.PreferredHeight + E(8));
            int x = Math.Max(1, Math.Min(Width - largura - 1, area.Left + (area.Width - largura) / 2));
            int y = Math.Max(1, Math.Min(Height - altura - 1, area.Top + (area.Height - altura) / 2));

            mMoldura.Bounds = new Rectangle(x, y, largura, altura);
            mMoldura.Paint += PintarMoldura;

            mCaixa.Bounds = new Rectangle(E(5), (altura - mCaixa.PreferredHeight) / 2, largura - E(10), mCaixa.PreferredHeight);
            mMoldura.Controls.Add(mCaixa);
            Controls.Add(mMoldura);
            mMoldura.BringToFront();
            // Focus and full selection let typing replace the old value at once.
            mCaixa.Focus();
            mCaixa.SelectAll();
        }

        /// <summary>
        /// Draws the rounded accent border one pixel inside the panel.
        /// </summary>
        private void PintarMoldura(object remetente, PaintEventArgs pintura)
        {
            pintura.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            Control controle = (Control)remetente;
            using (GraphicsPath caminho = LANLENOR.Class.Estilo4X.Caminho(new Rectangle(1, 1, controle.Width - 3, controle.Height - 3), E(4)))
            using (Pen linha = new Pen(LANLENOR.Class.Tema4X.Acento, 2f))
                pintura.Graphics.DrawPath(linha, caminho);
        }

        /// <summary>
        /// Intercepts keys before the TextBox gets them: Escape cancels, Enter and Tab confirm
        /// while keeping the box open on refusal, so Tab does not move focus out.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (mEditando != null)
            {
                if (keyData == Keys.Escape)
                {
                    CancelarEdicao();
                    return true;
                }
                if (keyData == Keys.Enter || keyData == Keys.Tab)
                {
                    Confirmar(true);
                    return true;
                }
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>Troca o texto da caixa, quando há edição aberta.</summary>
        internal void Digitar(string texto)
        {
            if (mCaixa != null)
                mCaixa.Text = texto;
        }

        /// <summary>
        /// With AoConfirmar unset every text is accepted; a refusal keeps the box open, shows the
        /// message below it for 5 seconds and reselects the text, unless manterSeRecusar is false,
        /// in which case the box closes anyway.
        /// </summary>
        internal void Confirmar(bool manterSeRecusar)
        {
            // Returns while the editor is closing, so a Leave raised during the teardown does not
            // confirm a second time.
            if (mEditando == null || mFechandoEditor)
                return;

            CotaEditavel4X cota = mEditando.Value;
            string texto = mCaixa.Text;
            string recusa = AoConfirmar == null ? null : AoConfirmar(cota, texto);
            if (recusa != null && manterSeRecusar)
            {
                mDica.Show(recusa, this, mMoldura.Left, mMoldura.Bottom + E(4), 5000);
                mCaixa.Focus();
                mCaixa.SelectAll();
                return;
            }
            FecharEditor();
        }

        private void AoSairDaCaixa(object remetente, EventArgs e)
        {
            Confirmar(false);
        }

        internal void CancelarEdicao()
        {
            if (mEditando != null)
                FecharEditor();
        }

        /// <summary>Verdadeiro enquanto a caixa está sendo fechada, para não confirmar de novo.</summary>
        private bool mFechandoEditor;

        /// <summary>
        /// Guarded by mFechandoEditor because removing the focused panel can raise the box's Leave
        /// event, which calls Confirmar again.
        /// </summary>
        private void FecharEditor()
        {
            if (mFechandoEditor)
                return;

            mFechandoEditor = true;
            try
            {
                // Fields are cleared before the panel is removed, so any call made during the
                // removal sees no open editor.
                mEditando = null;
                Panel moldura = mMoldura;
                mMoldura = null;
                mCaixa = null;
                mDica.Hide(this);
                if (moldura != null)
                {
                    Controls.Remove(moldura);
                    moldura.Dispose();
                }
                Invalidate();
            }
            finally
            {
                // Reset in finally so a failing teardown cannot leave the editor permanently
                // locked.
                mFechandoEditor = false;
            }
        }

        #endregion
    }
}
