using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace LANLENOR.Class
{
    /// <summary>
    /// A moldura dos campos do 4X: caixas de texto sem borda, cada uma dentro de um quadro
    /// arredondado pintado no fundo do controle hospedeiro, com ícone à esquerda, dica de atalho
    /// à direita, anel de foco e, quando pedida, a pílula do código ao lado do texto. Quem chama
    /// diz onde fica cada quadro (DefinirArea); a caixa é posta dentro dele aqui.
    /// </summary>
    internal sealed class MolduraCampos4X : IDisposable
    {
        private const int RAIO = 4;
        private const int RAIO_ANEL = 7;
        private const int ANEL = 3;
        private const int MARGEM = 10;
        private const int ESPACO = 8;
        private const int ALTURA_ATALHO = 18;
        private const TextFormatFlags LINHA = TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding;

        private readonly Control mHost;
        private readonly float mEscala;
        private readonly Font mFonteAtalho;
        private readonly List<Campo> mCampos = new List<Campo>();
        private bool mDescartada;

        public MolduraCampos4X(Control host, float escala)
        {
            mHost = host;
            mEscala = escala > 0 ? escala : 1f;
            mFonteAtalho = new Font("Segoe UI", 8.25f, FontStyle.Regular, GraphicsUnit.Point);
            // The frames are painted by the host's Paint event, so handlers the caller adds later
            // (labels, counters) draw on top of them.
            mHost.Paint += AoPintarHost;
            mHost.MouseDown += AoClicarHost;
        }

        private int E(int px)
        {
            return (int)Math.Round(px * mEscala);
        }

        /// <summary>
        /// Passa a caixa para dentro do hospedeiro, sem borda, e a põe sob a moldura. O ícone não
        /// é descartado aqui: quem o criou continua dono dele.
        /// </summary>
        public void Registrar(TextBox caixa, Image icone = null, string atalho = null)
        {
            Campo campo = Buscar(caixa);
            if (campo == null)
            {
                campo = new Campo { Caixa = caixa };
                mCampos.Add(campo);
                caixa.GotFocus += AoMudarFoco;
                caixa.LostFocus += AoMudarFoco;
                caixa.ReadOnlyChanged += AoMudarEstado;
                caixa.EnabledChanged += AoMudarEstado;
                caixa.VisibleChanged += AoMudarFoco;
            }
            campo.Icone = icone;
            campo.Atalho = atalho;
            caixa.BorderStyle = BorderStyle.None;
            if (caixa.Parent != mHost)
                mHost.Controls.Add(caixa);
            caixa.BackColor = FundoDe(caixa);
            Aplicar(campo);
        }

        /// <summary>
        /// O código (um id, por exemplo) sai numa pílula dentro do quadro da caixa, à esquerda do
        /// texto. A pílula some quando o código está vazio e acompanha o texto dele.
        /// </summary>
        public void DefinirPilula(TextBox caixa, TextBox codigo, Font fonte)
        {
            Campo campo = Buscar(caixa);
            if (campo == null)
            {
                Registrar(caixa);
                campo = Buscar(caixa);
            }
            campo.Codigo = codigo;
            campo.FonteCodigo = fonte;
            codigo.BorderStyle = BorderStyle.None;
            codigo.Font = fonte;
            codigo.BackColor = Estilo4X.FundoContagem;
            codigo.ForeColor = Tema4X.Texto2;
            if (codigo.Parent != mHost)
                mHost.Controls.Add(codigo);
            codigo.TextChanged += AoMudarCodigo;
            Aplicar(campo);
        }

        public void DefinirArea(TextBox caixa, Rectangle area)
        {
            Campo campo = Buscar(caixa);
            if (campo == null)
                return;
            Invalidar(campo.Area);
            campo.Area = area;
            Aplicar(campo);
            Invalidar(area);
        }

        /// <summary>
        /// O quadro inteiro da caixa, como foi dado a DefinirArea; vazio enquanto não houver um.
        /// </summary>
        public Rectangle AreaDe(TextBox caixa)
        {
            Campo campo = Buscar(caixa);
            return campo != null ? campo.Area : Rectangle.Empty;
        }

        private Campo Buscar(TextBox caixa)
        {
            foreach (Campo campo in mCampos)
                if (campo.Caixa == caixa)
                    return campo;
            return null;
        }

        private static Color FundoDe(TextBox caixa)
        {
            // Read-only and disabled boxes sit on the footer tone, so they read as not editable.
            return caixa.ReadOnly || !caixa.Enabled ? Estilo4X.FundoRodape : Tema4X.Fundo;
        }

        /// <summary>
        /// Põe a caixa (e a pílula) dentro do quadro: ícone e pílula à esquerda, dica de atalho à
        /// direita, texto centrado na altura no que sobra.
        /// </summary>
        private void Aplicar(Campo campo)
        {
            Rectangle area = campo.Area;
            if (area.Width <= 0 || area.Height <= 0)
                return;

            int x = area.Left + E(MARGEM);
            if (campo.Icone != null)
                x += campo.Icone.Width + E(ESPACO);

            campo.Pilula = Rectangle.Empty;
            if (campo.Codigo != null)
            {
                string texto = campo.Codigo.Text;
                // A local is tested, not Visible, which reads false while the form is not shown.
                bool comCodigo = texto.Trim().Length > 0;
                campo.Codigo.Visible = comCodigo;
                if (comCodigo)
                {
                    int larguraTexto = Estilo4X.Medir(texto, campo.FonteCodigo).Width + E(2);
                    int altura = Math.Max(E(12), area.Height - E(8));
                    // The pill starts just inside the frame and is as wide as its code plus E(8) on
                    // each side; the text box starts E(8) after it.
                    campo.Pilula = new Rectangle(area.Left + E(4), area.Top + (area.Height - altura) / 2, larguraTexto + E(16), altura);
                    int alturaCodigo = campo.Codigo.PreferredHeight;
                    campo.Codigo.Bounds = new Rectangle(campo.Pilula.Left + E(8), campo.Pilula.Top + (altura - alturaCodigo) / 2, larguraTexto, alturaCodigo);
                    campo.Codigo.BringToFront();
                    x = Math.Max(x, campo.Pilula.Right + E(ESPACO));
                }
            }

            int direita = area.Right - E(MARGEM);
            if (!string.IsNullOrEmpty(campo.Atalho))
                direita = AreaDoAtalho(campo).Left - E(6);

            int alturaCaixa = campo.Caixa.PreferredHeight;
            campo.Caixa.Bounds = new Rectangle(x, area.Top + (area.Height - alturaCaixa) / 2, Math.Max(1, direita - x), alturaCaixa);
            campo.Caixa.BringToFront();
        }

        private Rectangle AreaDoAtalho(Campo campo)
        {
            int largura = Estilo4X.Medir(campo.Atalho, mFonteAtalho).Width + E(10);
            int altura = Math.Min(E(ALTURA_ATALHO), campo.Area.Height - E(4));
            return new Rectangle(campo.Area.Right - E(ESPACO) - largura, campo.Area.Top + (campo.Area.Height - altura) / 2, largura, altura);
        }

        private void Invalidar(Rectangle area)
        {
            // The focus ring reaches E(3) outside the frame, so the repaint covers it too.
            if (!mDescartada && area.Width > 0 && area.Height > 0)
                mHost.Invalidate(Rectangle.Inflate(area, E(ANEL) + 1, E(ANEL) + 1));
        }

        private void AoMudarFoco(object sender, EventArgs e)
        {
            Campo campo = Buscar((TextBox)sender);
            if (campo != null)
                Invalidar(campo.Area);
        }

        private void AoMudarEstado(object sender, EventArgs e)
        {
            TextBox caixa = (TextBox)sender;
            caixa.BackColor = FundoDe(caixa);
            AoMudarFoco(sender, e);
        }

        private void AoMudarCodigo(object sender, EventArgs e)
        {
            foreach (Campo campo in mCampos)
            {
                if (campo.Codigo == sender)
                {
                    Aplicar(campo);
                    Invalidar(campo.Area);
                }
            }
        }

        /// <summary>
        /// Um clique no quadro, fora da caixa (no ícone ou na margem), leva o foco para ela.
        /// </summary>
        private void AoClicarHost(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
                return;
            foreach (Campo campo in mCampos)
            {
                if (campo.Caixa.Visible && campo.Caixa.Enabled && campo.Area.Contains(e.Location))
                {
                    campo.Caixa.Focus();
                    return;
                }
            }
        }

        private void AoPintarHost(object sender, PaintEventArgs e)
        {
            try
            {
                foreach (Campo campo in mCampos)
                {
                    if (campo.Area.Width > 0 && campo.Area.Height > 0 && campo.Caixa.Visible)
                        Desenhar(e.Graphics, campo);
                }
            }
            catch (Exception ex)
            {
                ErroHelper.Registrar(ex, "MolduraCampos4X.AoPintarHost");
            }
        }

        private void Desenhar(Graphics g, Campo campo)
        {
            Rectangle area = campo.Area;
            bool foco = campo.Caixa.Focused;

            if (foco)
                Estilo4X.Preencher(g, Rectangle.Inflate(area, E(ANEL), E(ANEL)), E(RAIO_ANEL), Tema4X.AnelFoco);

            // Anti-aliasing is limited to the outline; the state is restored before the icon and
            // the texts.
            GraphicsState estado = g.Save();
            g.SmoothingMode = SmoothingMode.AntiAlias;
            // One pixel smaller so the right and bottom edges of the stroke stay inside the area.
            using (GraphicsPath caminho = Estilo4X.Caminho(new Rectangle(area.X, area.Y, area.Width - 1, area.Height - 1), E(RAIO)))
            using (SolidBrush fundo = new SolidBrush(FundoDe(campo.Caixa)))
            using (Pen borda = new Pen(foco ? Tema4X.Acento : Tema4X.BordaCampo, foco ? 1.6f : 1f))
            {
                g.FillPath(fundo, caminho);
                g.DrawPath(borda, caminho);
            }
            g.Restore(estado);

            if (campo.Icone != null)
                g.DrawImage(campo.Icone, area.Left + E(MARGEM), area.Top + (area.Height - campo.Icone.Height) / 2, campo.Icone.Width, campo.Icone.Height);

            if (campo.Pilula != Rectangle.Empty)
                Estilo4X.Preencher(g, campo.Pilula, campo.Pilula.Height / 2, Estilo4X.FundoContagem);

            if (!string.IsNullOrEmpty(campo.Atalho))
            {
                Rectangle atalho = AreaDoAtalho(campo);
                estado = g.Save();
                g.SmoothingMode = SmoothingMode.AntiAlias;
                using (GraphicsPath caminho = Estilo4X.Caminho(new Rectangle(atalho.X, atalho.Y, atalho.Width - 1, atalho.Height - 1), E(RAIO)))
                using (SolidBrush fundo = new SolidBrush(Estilo4X.FundoRodape))
                using (Pen borda = new Pen(Tema4X.Borda))
                {
                    g.FillPath(fundo, caminho);
                    g.DrawPath(borda, caminho);
                }
                g.Restore(estado);
                TextRenderer.DrawText(g, campo.Atalho, mFonteAtalho, atalho, Tema4X.Texto3, LINHA | TextFormatFlags.HorizontalCenter);
            }
        }

        public void Dispose()
        {
            if (mDescartada)
                return;
            mDescartada = true;
            mHost.Paint -= AoPintarHost;
            mHost.MouseDown -= AoClicarHost;
            foreach (Campo campo in mCampos)
            {
                campo.Caixa.GotFocus -= AoMudarFoco;
                campo.Caixa.LostFocus -= AoMudarFoco;
                campo.Caixa.ReadOnlyChanged -= AoMudarEstado;
                campo.Caixa.EnabledChanged -= AoMudarEstado;
                campo.Caixa.VisibleChanged -= AoMudarFoco;
                if (campo.Codigo != null)
                    campo.Codigo.TextChanged -= AoMudarCodigo;
            }
            mCampos.Clear();
            mFonteAtalho.Dispose();
        }

        private sealed class Campo
        {
            public TextBox Caixa;
            public Image Icone;
            public string Atalho;
            public TextBox Codigo;
            public Font FonteCodigo;
            public Rectangle Area;
            public Rectangle Pilula;
        }
    }
}
