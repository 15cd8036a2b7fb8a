/*
 * Holds the DPI scale, the shared fonts and the drawing helpers used to paint custom-styled
 * controls. Instance members scale pixel sizes through E and own every font, and every bitmap made
 * by Icone, via Guardar, so a single Dispose releases them all. Static members measure and draw
 * single-line text, fill rounded shapes and paint borders. They also configure WinForms controls:
 * double buffering, cue banners and DataGridView look. Most painters save and restore the Graphics
 * state so antialiasing does not leak to the caller. Width-returning helpers let callers lay items
 * out in a row, with several measuring leftward from a right edge.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace LANLENOR.Class
{
    internal sealed class Estilo4X : IDisposable
    {
        /// <summary>
        /// Single-line, vertically centred text with no mnemonic handling and no padding; Medir
        /// uses the same flag set.
        /// </summary>
        public const TextFormatFlags LINHA = TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding;
        public static readonly Color FundoArea = Color.FromArgb(238, 241, 245);
        public static readonly Color FundoGrupo = Color.FromArgb(243, 245, 249);
        public static readonly Color FundoRodape = Color.FromArgb(250, 251, 252);
        public static readonly Color AcentoClaro = Color.FromArgb(239, 235, 255);
        public static readonly Color FundoAviso = Color.FromArgb(255, 248, 230);
        public static readonly Color BordaAviso = Color.FromArgb(240, 224, 176);
        public static readonly Color TextoAviso = Color.FromArgb(148, 98, 0);
        public static readonly Color Ok = Color.FromArgb(31, 157, 99);
        public static readonly Color FundoOk = Color.FromArgb(230, 245, 238);
        public static readonly Color Info = Color.FromArgb(30, 111, 217);
        public static readonly Color Erro = Color.FromArgb(196, 43, 28);
        public static readonly Color FundoContagem = Color.FromArgb(227, 231, 238);
        /// <summary>
        /// Win32 edit-control message that sets the grey placeholder text of a TextBox.
        /// </summary>
        private const int EM_SETCUEBANNER = 0x1501;

        [DllImport("user32.dll", CharSet = CharSet.Unicode, EntryPoint = "SendMessageW")]
        private static extern IntPtr EnviarMensagemTexto(IntPtr janela, int mensagem, IntPtr parametro, string texto);

        /// <summary>
        /// Resources disposed together by Dispose; filled by Guardar.
        /// </summary>
        private readonly List<IDisposable> mDescartaveis = new List<IDisposable>();

        public Estilo4X(float escala)
        {
            // A zero or negative scale falls back to 1 so E never collapses sizes to zero.
            Escala = escala > 0 ? escala : 1f;
            FonteTitulo = Guardar(new Font("Segoe UI Semibold", 10.5f, FontStyle.Regular, GraphicsUnit.Point));
            FonteAba = Guardar(new Font("Segoe UI Semibold", 9.75f, FontStyle.Regular, GraphicsUnit.Point));
            FonteAbaComum = Guardar(new Font("Segoe UI", 9.75f, FontStyle.Regular, GraphicsUnit.Point));
            FonteTexto = Guardar(new Font("Segoe UI", 9f, FontStyle.Regular, GraphicsUnit.Point));
            FontePequena = Guardar(new Font("Segoe UI", 8.25f, FontStyle.Regular, GraphicsUnit.Point));
            FontePequenaNegrito = Guardar(new Font("Segoe UI Semibold", 8.25f, FontStyle.Regular, GraphicsUnit.Point));
            FonteNegrito = Guardar(new Font("Segoe UI Semibold", 9f, FontStyle.Regular, GraphicsUnit.Point));
            // Each code font is built through CriarFonteCodigo, which can substitute a different
            // family.
            FonteCodigo = Guardar(CriarFonteCodigo(FontStyle.Regular));
            FonteCodigoNegrito = Guardar(CriarFonteCodigo(FontStyle.Bold));
        }

        public float Escala { get; private set; }

        public Font FonteTitulo { get; private set; }
        public Font FonteAba { get; private set; }
        public Font FonteAbaComum { get; private set; }
        public Font FonteTexto { get; private set; }
        public Font FontePequena { get; private set; }
        public Font FontePequenaNegrito { get; private set; }
        public Font FonteNegrito { get; private set; }
        public Font FonteCodigo { get; private set; }
        public Font FonteCodigoNegrito { get; private set; }

        private static Font CriarFonteCodigo(FontStyle estilo)
        {
            Font fonte = new Font("Cascadia Mono", 8.75f, estilo, GraphicsUnit.Point);
            // When a family is not installed, System.Drawing substitutes another one, so Name no
            // longer matches and Consolas is used instead, at its own point size.
            if (string.Equals(fonte.Name, "Cascadia Mono", StringComparison.OrdinalIgnoreCase))
                return fonte;
            fonte.Dispose();
            return new Font("Consolas", 9.25f, estilo, GraphicsUnit.Point);
        }

        public static float EscalaDe(Control controle)
        {
            using (Graphics g = controle.CreateGraphics())
            {
                // DPI relative to 96; for example 144 dpi gives 1.5. A non-positive reading gives
                // 1.
                return g.DpiX > 0f ? g.DpiX / 96f : 1f;
            }
        }

        public static float EscalaDaTela()
        {
            // Uses the desktop's Graphics, so it works before any control exists.
            using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
            {
                return g.DpiX > 0f ? g.DpiX / 96f : 1f;
            }
        }

        /// <summary>
        /// Math.Round uses banker's rounding: at scale 1.25, E(18) = 22.5 rounds to 22, while E(14)
        /// = 17.5 rounds to 18.
        /// </summary>
        public int E(int px)
        {
            return (int)Math.Round(px * Escala);
        }

        /// <summary>
        /// Returns its argument so creation and registration fit in one expression.
        /// </summary>
        public T Guardar<T>(T recurso) where T : IDisposable
        {
            mDescartaveis.Add(recurso);
            return recurso;
        }

        public Bitmap Icone(string id, int tamanho, Color? corUnica, Color fundo)
        {
            // The size is scaled before the icon is created, and the bitmap is owned by this
            // instance.
            return Guardar(FamiliaIcones4X.Criar(id, E(tamanho), corUnica, fundo));
        }

        public void Dispose()
        {
            // The list is cleared afterwards, so a second Dispose does nothing.
            foreach (IDisposable descartavel in mDescartaveis)
                descartavel.Dispose();
            mDescartaveis.Clear();
        }

        public static PainelEstilo4X NovoPainel(string nome, Color fundo, DockStyle encaixe)
        {
            return new PainelEstilo4X { Name = nome, BackColor = fundo, Dock = encaixe };
        }

        public static PainelEstilo4X NovoCartao(string nome, DockStyle encaixe)
        {
            PainelEstilo4X cartao = NovoPainel(nome, Tema4X.Fundo, encaixe);
            // The 1-pixel padding keeps docked children off the border drawn by
            // DesenharBordaCartao.
            cartao.Padding = new Padding(1);
            cartao.Paint += DesenharBordaCartao;
            return cartao;
        }

        public static void ForcarHandle(Control controle)
        {
            // Reading Handle creates the window handle if needed; a zero handle is reported with
            // the control's name.
            if (controle.Handle == IntPtr.Zero)
                throw new InvalidOperationException("Handle nao criado: " + controle.Name);
        }

        public static void AtivarBufferDuplo(Control controle)
        {
            // DoubleBuffered is protected on Control, so it is reached through reflection; if it
            // is not found, nothing changes.
            PropertyInfo propriedade = typeof(Control).GetProperty("DoubleBuffered", BindingFlags.Instance | BindingFlags.NonPublic);
            if (propriedade != null)
                propriedade.SetValue(controle, true, null);
        }

        public static void DicaDaCaixa(TextBox caixa, string texto)
        {
            // Does nothing until the handle exists, so callers may need ForcarHandle first. A
            // wParam of 1 keeps the hint visible while the box has focus.
            if (caixa.IsHandleCreated)
                EnviarMensagemTexto(caixa.Handle, EM_SETCUEBANNER, (IntPtr)1, texto);
        }

        public static Size Medir(Graphics g, string texto, Font fonte)
        {
            // Null text is measured as empty; Size.Empty imposes no width limit.
            return TextRenderer.MeasureText(g, texto ?? string.Empty, fonte, Size.Empty, TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
        }

        public static Size Medir(string texto, Font fonte)
        {
            return TextRenderer.MeasureText(texto ?? string.Empty, fonte, Size.Empty, TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
        }

        public static int Escrever(Graphics g, string texto, Font fonte, Color cor, int x, int y, int largura, int altura)
        {
            // Returns 0 without drawing for empty text or no room.
            if (largura <= 0 || string.IsNullOrEmpty(texto))
                return 0;
            const TextFormatFlags flags = TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding;
            // The drawing box shrinks to the text width, capped at largura; wider text is cut with
            // an ellipsis. The returned visible width lets callers advance x.
            int visivel = Math.Min(Estilo4X.Medir(g, texto, fonte).Width, largura);
            TextRenderer.DrawText(g, texto, fonte, new Rectangle(x, y, visivel, altura), cor, flags);
            return visivel;
        }

        public int Contagem(Graphics g, string texto, int x, int centroY, Color fundo, Color cor)
        {
            Size tamanho = Estilo4X.Medir(g, texto, FonteCodigoNegrito);
            int altura = E(18);
            // Pill height E(18), width text plus E(14); a radius of half the height makes fully
            // round ends.
            Rectangle area = new Rectangle(x, centroY - altura / 2, tamanho.Width + E(14), altura);
            const TextFormatFlags flags = TextFormatFlags.HorizontalCenter | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding;
            Preencher(g, area, altura / 2, fundo);
            TextRenderer.DrawText(g, texto, FonteCodigoNegrito, area, cor, flags);
            return area.Width;
        }

        public int Selo(Graphics g, string texto, int x, int centroY, int limite, Color fundo, Color cor)
        {
            const TextFormatFlags flags = TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding;
            int altura = E(18);
            int largura = Estilo4X.Medir(g, texto, FontePequenaNegrito).Width + E(26);
            // Returns 0 and draws nothing when the badge would pass limite, so callers can stop
            // adding badges.
            if (x + largura > limite)
                return 0;
            Rectangle area = new Rectangle(x, centroY - altura / 2, largura, altura);
            Preencher(g, area, altura / 2, fundo);
            // The dot's centre sits E(10) in from the left and the text starts at E(17). At scale
            // 1 a 40-pixel label gives a 66-pixel badge.
            Ponto(g, area.Left + E(10), area.Top + altura / 2, E(6), cor);
            TextRenderer.DrawText(g, texto, FontePequenaNegrito, new Rectangle(area.Left + E(17), area.Top, area.Width - E(17), area.Height), cor, flags);
            return largura;
        }

        public static void Ponto(Graphics g, int cx, int cy, int diametro, Color cor)
        {
            Preencher(g, new Rectangle(cx - diametro / 2, cy - diametro / 2, diametro, diametro), diametro / 2, cor);
        }

        public static void Preencher(Graphics g, Rectangle area, int raio, Color cor)
        {
            // State is saved so antialiasing does not stay on for the caller.
            GraphicsState estado = g.Save();
            g.SmoothingMode = SmoothingMode.AntiAlias;
            using (GraphicsPath caminho = Caminho(area, raio))
            using (SolidBrush pincel = new SolidBrush(cor))
            {
                g.FillPath(pincel, caminho);
            }
            g.Restore(estado);
        }

        public static GraphicsPath Caminho(Rectangle area, int raio)
        {
            // The diameter is clamped to the shorter side and to at least 2. A 60x18 area with
            // raio 9 gives 18, so the short ends become semicircles.
            int diametro = Math.Max(2, Math.Min(raio * 2, Math.Min(area.Width, area.Height)));
            // The caller owns and must dispose the returned path.
            GraphicsPath caminho = new GraphicsPath();
            caminho.AddArc(area.Left, area.Top, diametro, diametro, 180f, 90f);
            caminho.AddArc(area.Right - diametro, area.Top, diametro, diametro, 270f, 90f);
            caminho.AddArc(area.Right - diametro, area.Bottom - diametro, diametro, diametro, 0f, 90f);
            caminho.AddArc(area.Left, area.Bottom - diametro, diametro, diametro, 90f, 90f);
            caminho.CloseFigure();
            return caminho;
        }

        public void Campo(Graphics g, Rectangle area, bool atual)
        {
            GraphicsState estado = g.Save();
            g.SmoothingMode = SmoothingMode.AntiAlias;
            using (GraphicsPath caminho = Caminho(area, E(3)))
            using (SolidBrush fundo = new SolidBrush(Tema4X.Fundo))
            using (Pen borda = new Pen(atual ? Tema4X.Acento : Tema4X.BordaCampo, atual ? 1.6f : 1f))
            {
                g.FillPath(fundo, caminho);
                g.DrawPath(borda, caminho);
            }
            g.Restore(estado);
        }

        public void Caixa(Graphics g, Rectangle caixa, bool marcada)
        {
            GraphicsState estado = g.Save();
            g.SmoothingMode = SmoothingMode.AntiAlias;
            using (GraphicsPath caminho = Caminho(caixa, E(3)))
            using (SolidBrush fundo = new SolidBrush(marcada ? Tema4X.Acento : Tema4X.Fundo))
            using (Pen borda = new Pen(marcada ? Tema4X.Acento : Tema4X.BordaCampo))
            {
                g.FillPath(fundo, caminho);
                g.DrawPath(borda, caminho);
            }
            if (marcada)
            {
                // Check-mark points are fractions of the box width, so the mark scales with the
                // box; the stroke is never thinner than 1.6.
                float tamanho = caixa.Width;
                using (Pen tracinho = new Pen(Color.White, Math.Max(1.6f, 1.6f * Escala)))
                {
                    tracinho.StartCap = LineCap.Round;
                    tracinho.EndCap = LineCap.Round;
                    tracinho.LineJoin = LineJoin.Round;
                    g.DrawLines(
                        tracinho,
                        new PointF[]
                        {
                            new PointF(caixa.Left + tamanho * 0.25f, caixa.Top + tamanho * 0.52f),
                            new PointF(caixa.Left + tamanho * 0.43f, caixa.Top + tamanho * 0.70f),
                            new PointF(caixa.Left + tamanho * 0.76f, caixa.Top + tamanho * 0.32f) });
                }
            }
            g.Restore(estado);
        }

        public void Seta(Graphics g, Rectangle area, SentidoSeta4X sentido, Color cor)
        {
            GraphicsState estado = g.Save();
            g.SmoothingMode = SmoothingMode.AntiAlias;
            float x = area.Left + area.Width / 2f;
            float y = area.Top + area.Height / 2f;
            // Half-size of the chevron; the extra 0.5 keeps it non-zero at tiny scales.
            float meio = E(3) + 0.5f;
            PointF[] pontos;
            // Any direction other than Direita or Esquerda draws a downward chevron, since screen
            // y grows downward.
            if (sentido == SentidoSeta4X.Direita)
                pontos = new PointF[] { new PointF(x - meio / 2, y - meio), new PointF(x + meio / 2, y), new PointF(x - meio / 2, y + meio) };
            else if (sentido == SentidoSeta4X.Esquerda)
                pontos = new PointF[] { new PointF(x + meio / 2, y - meio), new PointF(x - meio / 2, y), new PointF(x + meio / 2, y + meio) };
            else
                pontos = new PointF[] { new PointF(x - meio, y - meio / 2), new PointF(x, y + meio / 2), new PointF(x + meio, y - meio / 2) };
            using (Pen caneta = new Pen(cor, Math.Max(1.4f, 1.5f * Escala)))
            {
                caneta.StartCap = LineCap.Round;
                caneta.EndCap = LineCap.Round;
                caneta.LineJoin = LineJoin.Round;
                g.DrawLines(caneta, pontos);
            }
            g.Restore(estado);
        }

        public int Medida(Graphics g, string rotulo, string valor, int direita, int alturaDaFaixa)
        {
            // An empty value is shown as an en dash.
            string texto = string.IsNullOrEmpty(valor) ? "–" : valor;
            // The column is as wide as the wider of label and value, but at least E(40); it ends
            // at direita.
            int largura = Math.Max(Math.Max(Estilo4X.Medir(g, texto, FonteCodigoNegrito).Width, Estilo4X.Medir(g, rotulo, FontePequena).Width), E(40));
            int esquerda = direita - largura;
            int meio = alturaDaFaixa / 2;

            // The label sits above the band's middle and the value below it.
            Escrever(g, rotulo, FontePequena, Tema4X.Texto3, esquerda, meio - E(20), largura, E(18));
            Escrever(g, texto, FonteCodigoNegrito, Tema4X.Texto, esquerda, meio, largura, E(19));

            int tracado = esquerda - E(14);
            using (Pen divisa = new Pen(Tema4X.Separador))
            {
                g.DrawLine(divisa, tracado, E(12), tracado, alturaDaFaixa - E(12));
            }
            // A separator is drawn E(14) left of the column, and the returned x is E(14) further
            // left, so the next item can be placed right to left.
            return tracado - E(14);
        }

        public void BarrasDeSinal(Graphics g, int direita, int centroY, int cheias, int total, Color cor)
        {
            int largura = Math.Max(2, E(3));
            int passo = largura + Math.Max(1, E(2));
            int altura = E(12);
            // Bars end exactly at direita. At scale 1 with total 4 and direita 100: width 3, step
            // 5, x = 82, giving bars at 82, 87, 92 and 97.
            int x = direita - passo * total + (passo - largura);

            for (int i = 0; i < total; i++)
            {
                // Heights grow linearly (3, 6, 9, 12 in that example) and share a bottom edge at
                // centroY + altura/2. Bars past cheias use the neutral colour.
                int barra = Math.Max(2, altura * (i + 1) / total);
                using (SolidBrush pincel = new SolidBrush(i < cheias ? cor : FundoContagem))
                {
                    g.FillRectangle(pincel, x + passo * i, centroY + altura / 2 - barra, largura, barra);
                }
            }
        }

        public int Legenda(Graphics g, string texto, Color cor, int direita, int altura)
        {
            int largura = Estilo4X.Medir(g, texto, FontePequena).Width;
            int esquerda = direita - largura;
            Escrever(g, texto, FontePequena, Tema4X.Texto2, esquerda, 1, largura, altura - 1);

            int caixa = E(10);
            // A square swatch sits E(6) left of the right-aligned text and is centred vertically;
            // its left edge is returned for further leftward layout.
            Rectangle area = new Rectangle(esquerda - E(6) - caixa, (altura - caixa) / 2, caixa, caixa);
            using (SolidBrush pincel = new SolidBrush(cor))
            using (Pen borda = new Pen(ControlPaint.Dark(cor, 0.05f)))
            {
                g.FillRectangle(pincel, area);
                // Width and height minus 1 keep the outline inside the filled square.
                g.DrawRectangle(borda, area.X, area.Y, area.Width - 1, area.Height - 1);
            }
            return area.Left;
        }

        public static void DesenharBordaCartao(object sender, PaintEventArgs e)
        {
            Control controle = sender as Control;
            if (controle == null)
                return;
            using (Pen borda = new Pen(Tema4X.Borda))
            {
                // Drawn at size minus 1 so the right and bottom edges fall inside the client area.
                e.Graphics.DrawRectangle(borda, 0, 0, controle.Width - 1, controle.Height - 1);
            }
        }

        public static void DesenharLinhaDeBaixo(object sender, PaintEventArgs e)
        {
            Control controle = sender as Control;
            if (controle == null)
                return;
            using (Pen borda = new Pen(Tema4X.Borda))
            {
                e.Graphics.DrawLine(borda, 0, controle.Height - 1, controle.Width, controle.Height - 1);
            }
        }

        public static void DesenharLinhaDeCima(Graphics g, int largura)
        {
            using (Pen borda = new Pen(Tema4X.Borda))
            {
                g.DrawLine(borda, 0, 0, largura, 0);
            }
        }

        public void EstilizarGrade(DataGridView g, int alturaLinha, int alturaTitulos)
        {
            AtivarBufferDuplo(g);
            g.BorderStyle = BorderStyle.None;
            g.BackgroundColor = Tema4X.Fundo;
            g.GridColor = Tema4X.Separador;
            g.CellBorderStyle = DataGridViewCellBorderStyle.SingleHorizontal;
            g.RowHeadersVisible = false;
            g.EnableHeadersVisualStyles = false;
            g.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;

            g.ColumnHeadersDefaultCellStyle.BackColor = FundoRodape;
            g.ColumnHeadersDefaultCellStyle.ForeColor = Tema4X.Texto2;
            // Selection colours match the normal ones, so headers do not change colour when cells
            // are selected.
            g.ColumnHeadersDefaultCellStyle.SelectionBackColor = FundoRodape;
            g.ColumnHeadersDefaultCellStyle.SelectionForeColor = Tema4X.Texto2;
            g.ColumnHeadersDefaultCellStyle.Padding = new Padding(E(6), 0, 0, 0);
            g.ColumnHeadersDefaultCellStyle.WrapMode = DataGridViewTriState.False;
            g.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            g.ColumnHeadersHeight = E(alturaTitulos);

            g.RowTemplate.Height = E(alturaLinha);
            g.DefaultCellStyle.ForeColor = Tema4X.Texto;
            g.DefaultCellStyle.Padding = new Padding(E(6), 0, E(4), 0);
        }

        public static void PintarTituloDeColuna(DataGridViewCellPaintingEventArgs e)
        {
            // The default header is painted first and the bottom line is added on top; Handled
            // stops the grid from repainting over it.
            e.Paint(e.CellBounds, DataGridViewPaintParts.All);
            DesenharLinhaDoTitulo(e);
            e.Handled = true;
        }

        public static void DesenharLinhaDoTitulo(DataGridViewCellPaintingEventArgs e)
        {
            using (Pen borda = new Pen(Tema4X.Borda))
            {
                e.Graphics.DrawLine(borda, e.CellBounds.Left, e.CellBounds.Bottom - 1, e.CellBounds.Right, e.CellBounds.Bottom - 1);
            }
        }
    }
}
