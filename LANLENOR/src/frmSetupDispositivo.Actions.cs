/*
 * Builds the whole screen in code and draws the header card. MontarLayout runs from the
 * constructor. It creates the style object first, because every size goes through E and mEstilo.
 * It then builds the header card, the split body, the command bar, the parameter tab and the list,
 * and hooks the language event. DisporFicha places the header card's text boxes on each resize,
 * while DesenharFicha paints the labels, title, status seal and stored-by data from mAtual, and
 * PreencherFicha copies mAtual into the boxes and repaints. AplicarModo and DividirAltura run
 * later, from OnLoad and OnShown, once the mode and the real size are known.
 */
using System;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using LANLENOR.Class;
using LANLENOR.GetSetManagement;

namespace LANLENOR {
   public partial class frmSetupDispositivo {
      /// <summary>
      /// Runs a synchronous step and logs any exception under the form name and the step name
      /// instead of letting it escape. Event and resize handlers use it so that a throw does not
      /// reach the message loop.
      /// </summary>
      private static void Executar(Action passo, string nome) {
         try { passo(); } catch (Exception ex) { ErroHelper.Registrar(ex, $"{nameof(frmSetupDispositivo)}.{nome}"); }
      }
      /// <summary>
      /// This is async void so click and selection handlers can fire it. An exception is shown to
      /// the user only while the form is still active; once the window is closing or gone, the
      /// exception is dropped.
      /// </summary>
      private async void ExecutarAsync(Func<Task> passo, string nome) {
         try { await passo(); } catch (Exception ex) { if (TelaAtiva) ErroHelper.Mostrar(ex, $"{nameof(frmSetupDispositivo)}.{nome}", this); }
      }

      // criação dos controles e do layout
      private int E(int px) => mEstilo.E(px);

      /// <summary>
      /// Order matters here. mEstilo must exist before the first E call and before AjustarJanela,
      /// and the cards made by MontarCorpo must exist before MontarParametros and MontarLista fill
      /// them.
      /// </summary>
      private void MontarLayout() {
         Name = nameof(frmSetupDispositivo);
         AutoScaleMode = AutoScaleMode.None; Font = SystemFonts.MessageBoxFont;
         BackColor = Estilo4X.FundoArea; KeyPreview = true; StartPosition = FormStartPosition.CenterScreen;
         mEstilo = new Estilo4X(Estilo4X.EscalaDaTela());
         mDica = mEstilo.Guardar(new ToolTip());
         mIconeSetup = mEstilo.Icone("setup", 20, Tema4X.Acento, Estilo4X.AcentoClaro);
         Icone4X.Aplicar(this);
         AjustarJanela();

         var raiz = Estilo4X.NovoPainel("pnlRaiz", Estilo4X.FundoArea, DockStyle.Fill);
         raiz.Padding = new Padding(E(10));
         MontarFicha();
         pnlEspacoFicha = Estilo4X.NovoPainel("pnlEspacoFicha", Estilo4X.FundoArea, DockStyle.Top);
         pnlEspacoFicha.Height = E(10);
         MontarCorpo();
         // The Fill panel is added before the two Top panels. WinForms docks the last-added
         // control first, so the card takes the top strip, the spacer sits under it, and the split
         // body fills what is left.
         raiz.Controls.Add(splCorpo); raiz.Controls.Add(pnlEspacoFicha); raiz.Controls.Add(pnlFicha);
         MontarBarra();
         // The same docking rule applies: the bottom tool strip is added last, so it claims its
         // strip before raiz fills the rest.
         Controls.Add(raiz); Controls.Add(toolStrip1);
         MontarParametros();
         MontarLista();
         LanguageManager.IdiomaAlterado += AoTrocarIdioma;
         // The static language event is detached on close and again on dispose. Removing a handler
         // that is no longer attached does nothing, so both paths are covered whether the form is
         // closed or only disposed.
         FormClosed += (s, e) => LanguageManager.IdiomaAlterado -= AoTrocarIdioma;
         // mEstilo received the tooltip and the field frames through Guardar, and it is disposed
         // together with the form.
         Disposed += (s, e) => { LanguageManager.IdiomaAlterado -= AoTrocarIdioma; mEstilo.Dispose(); };
      }

      /// <summary>
      /// Sizes the window to the working area of the screen under the mouse, at most 40 units
      /// smaller than that area. Taking E(n) as n on a 1366x728 working area gives width min(1440,
      /// 1326) = 1326, height min(912, 688) = 688, and minimum size (1040, 640).
      /// </summary>
      private void AjustarJanela() {
         Rectangle area = Screen.FromPoint(Cursor.Position).WorkingArea;
         int largura = Math.Min(E(1440), area.Width - E(40));
         int altura = Math.Min(E(912), area.Height - E(40));
         MinimumSize = new Size(Math.Min(E(1040), largura), Math.Min(E(640), altura));
         Size = new Size(largura, altura);
      }

      /// <summary>
      /// Acts only in ModoApoio. It hides the header card and its spacer, shrinks the window
      /// without growing it past its current size, centers it over Owner, hides the type column,
      /// and removes the write commands from the bar.
      /// </summary>
      private void AplicarModo() {
         if (!ModoApoio) return;
         pnlFicha.Visible = false; pnlEspacoFicha.Visible = false;
         MinimumSize = new Size(Math.Min(E(900), Width), Math.Min(E(560), Height));
         Size = new Size(Math.Min(E(1180), Width), Math.Min(E(720), Height));
         if (Owner != null) Location = new Point(Owner.Left + (Owner.Width - Width) / 2, Owner.Top + (Owner.Height - Height) / 2);
         dgvDatos.Columns["colTipo"].Visible = false;
         RemoverBotoesQueGravam();
      }

      // a ficha: o nome do setup e, do lado, os dados de quem o guardou
      private void MontarFicha() {
         pnlFicha = Estilo4X.NovoCartao("pnlFicha", DockStyle.Top);
         pnlFicha.Height = E(168);
         mMolduraFicha = mEstilo.Guardar(new MolduraCampos4X(pnlFicha, mEstilo.Escala));
         PrepararCampo(txtTipo, "txtTipo");
         PrepararCampo(txtNome, "txtNome");
         PrepararCampo(txtComentario, "txtComentario");
         // The id box is not registered with the frame like the other three fields; instead,
         // DefinirPilula attaches it to the name field in the code font.
         txtIdSetup.Name = "txtIdSetup"; txtIdSetup.ReadOnly = true; txtIdSetup.TabStop = false;
         pnlFicha.Controls.Add(txtIdSetup);
         mMolduraFicha.DefinirPilula(txtNome, txtIdSetup, mEstilo.FonteCodigo);
         txtTipo.ReadOnly = true; txtTipo.TabStop = false;
         txtNome.MaxLength = 120;
         // The name is typed in upper case and capped at 120 characters; the comment is capped at
         // 1000.
         txtNome.CharacterCasing = CharacterCasing.Upper;
         txtComentario.MaxLength = 1000;
         pnlFicha.Paint += DesenharFicha;
         // Repositions the fields on every resize, going through Executar so that a layout error
         // is logged instead of thrown.
         pnlFicha.Resize += (s, e) => Executar(DisporFicha, nameof(DisporFicha));
         DisporFicha();
      }

      private void PrepararCampo(TextBox campo, string nome) { campo.Name = nome; pnlFicha.Controls.Add(campo); mMolduraFicha.Registrar(campo); }

      /// <summary>
      /// Lays the three fields on one row below the 46-unit title band. The type field is fixed at
      /// 130 wide, and the rest is split 55/45 between name and comment, never less than 300 in
      /// total. With E(n) as n and a 1000-wide client area: interno is 984, restante is
      /// 984-16-130-24 = 814, the name gets 447 and the comment gets 367.
      /// </summary>
      private void DisporFicha() {
         int m = E(16), topo = E(46 + 28), altura = E(28), interno = pnlFicha.ClientSize.Width - E(16), vao = E(12);
         int restante = Math.Max(E(300), interno - m - E(130) - vao * 2);
         int larguraNome = (int)(restante * .55);
         mMolduraFicha.DefinirArea(txtTipo, new Rectangle(m, topo, E(130), altura));
         mMolduraFicha.DefinirArea(txtNome, new Rectangle(m + E(130) + vao, topo, larguraNome, altura));
         mMolduraFicha.DefinirArea(txtComentario, new Rectangle(m + E(130) + vao * 2 + larguraNome, topo, restante - larguraNome, altura));
         pnlFicha.Invalidate();
      }

      private void DesenharFicha(object sender, PaintEventArgs e) {
         // Paint errors are logged and swallowed, so a failing draw is not raised again on every
         // repaint.
         try {
            Graphics g = e.Graphics;
            DesenharTitulo(g);
            RotuloDoCampo(g, txtTipo, TextosSetup.T("tipo"), false);
            RotuloDoCampo(g, txtNome, TextosSetup.T("nomeSetup"), true);
            RotuloDoCampo(g, txtComentario, TextosSetup.T("comentario"), false);
            // The divider sits at 46+70, the bottom of the title and field bands, and separates
            // the fields from the data row drawn at 124.
            using (Pen pen = new Pen(Tema4X.Separador)) { int y = E(46 + 70); g.DrawLine(pen, 1, y, pnlFicha.Width - 2, y); }
            DesenharDados(g);
         } catch (Exception ex) { ErroHelper.Registrar(ex, $"{nameof(frmSetupDispositivo)}.{nameof(DesenharFicha)}"); }
      }

      private void DesenharTitulo(Graphics g) {
         const int altura = 46, caixa = 30;
         // The accent square is centered vertically in the title band, (46-30)/2 = 8 from the top,
         // and the icon is then centered inside it.
         Rectangle marca = new Rectangle(E(16), (E(altura) - E(caixa)) / 2, E(caixa), E(caixa));
         Estilo4X.Preencher(g, marca, E(6), Estilo4X.AcentoClaro);
         g.DrawImage(mIconeSetup, marca.Left + (E(caixa) - mIconeSetup.Width) / 2, marca.Top + (E(caixa) - mIconeSetup.Height) / 2, mIconeSetup.Width, mIconeSetup.Height);
         int x = marca.Right + E(12);
         // Escrever returns the width it drew, so x moves past the title plus a 10-unit gap before
         // the subtitle. The subtitle stops 140 short of the right edge, leaving that space for
         // the status seal.
         x += Estilo4X.Escrever(g, TextosSetup.T("titulo"), mEstilo.FonteTitulo, Tema4X.Texto, x, 0, pnlFicha.Width - x, E(altura)) + E(10);
         int fim = pnlFicha.Width - E(140);
         Estilo4X.Escrever(g, TextosSetup.T("nasceNo"), mEstilo.FonteTexto, Tema4X.Texto2, x, 0, fim - x, E(altura));
         using (Pen linha = new Pen(Tema4X.Borda)) g.DrawLine(linha, 1, E(altura) - 1, pnlFicha.Width - 2, E(altura) - 1);
         DesenharSelo(g, E(altura));
      }
      private void DesenharSelo(Graphics g, int altura) {
         if (mAtual == null) return;
         // Excluido takes precedence over Ativo: a deleted setup shows the deleted seal whatever
         // its active flag is.
         string texto = TextosSetup.T(mAtual.Excluido ? "seloExcluido" : mAtual.Ativo ? "seloAtivo" : "seloInativo");
         Color fundo = mAtual.Excluido ? Color.FromArgb(253, 231, 231) : mAtual.Ativo ? Estilo4X.FundoOk : Estilo4X.FundoAviso;
         Color tinta = mAtual.Excluido ? Estilo4X.Erro : mAtual.Ativo ? Estilo4X.Ok : Estilo4X.TextoAviso;
         // The seal is as wide as its small bold text plus 26 of padding. It is right-aligned 16
         // from the card edge and centered on the title band.
         int largura = Estilo4X.Medir(g, texto, mEstilo.FontePequenaNegrito).Width + E(26);
         mEstilo.Selo(g, texto, pnlFicha.Width - E(16) - largura, altura / 2, pnlFicha.Width, fundo, tinta);
      }

      // o rotulo e desenhado logo acima da area do campo
      private void RotuloDoCampo(Graphics g, TextBox campo, string texto, bool obrigatorio) {
         Rectangle area = mMolduraFicha.AreaDe(campo);
         // Labels sit 19 units above the field's frame area, in a 17-unit line, and the required
         // mark is drawn just after the width the label text took.
         int y = area.Top - E(19);
         int x = Estilo4X.Escrever(g, texto, mEstilo.FontePequena, Tema4X.Texto2, area.Left, y, area.Width, E(17));
         if (obrigatorio) Estilo4X.Escrever(g, "*", mEstilo.FontePequenaNegrito, Tema4X.Acento, area.Left + x + E(2), y, E(10), E(17));
      }

      private void DesenharDados(Graphics g) {
         // With nothing chosen, the data row shows a prompt instead of the values.
         if (mAtual == null) {
            Estilo4X.Escrever(g, TextosSetup.T("escolhaNaLista"), mEstilo.FonteTexto, Tema4X.Texto3, E(16), E(116), pnlFicha.Width, E(52));
            return;
         }
         int x = E(16);
         x = DesenharDado(g, x, TextosSetup.T("origem"), mAtual.Origem);
         x = DesenharDado(g, x, TextosSetup.T("firmware"), mAtual.Firmware);
         x = DesenharDado(g, x, TextosSetup.T("perfil"), mAtual.Perfil);
         x = DesenharDado(g, x, TextosSetup.T("guardadoPor"), mAtual.GuardadoPor);
         x = DesenharDado(g, x, TextosSetup.T("guardadoEm"), DataHora(mAtual.GuardadoEm));
         DesenharDado(g, x, TextosSetup.T("parametros"), mAtual.TotalParametros.ToString("N0", System.Globalization.CultureInfo.CurrentCulture));
      }
      /// <summary>
      /// Draws one label/value pair at x and returns the x for the next pair. The column is as wide
      /// as the wider of the two texts, clipped to what remains of the card and never negative. A
      /// vertical separator follows 16 after it, and the next pair starts 16 beyond that; for
      /// example, x 16 and width 80 give a separator at 112 and return 128.
      /// </summary>
      private int DesenharDado(Graphics g, int x, string rotulo, string valor) {
         int y = E(124), altura = E(34);
         // A null or empty value shows a dash.
         string item = string.IsNullOrEmpty(valor) ? "–" : valor;
         int largura = Math.Max(Estilo4X.Medir(g, rotulo, mEstilo.FontePequena).Width, Estilo4X.Medir(g, item, mEstilo.FonteTexto).Width);
         largura = Math.Min(largura, Math.Max(0, pnlFicha.Width - x - E(16)));
         Estilo4X.Escrever(g, rotulo, mEstilo.FontePequena, Tema4X.Texto3, x, y, largura, E(17));
         Estilo4X.Escrever(g, item, mEstilo.FonteTexto, Tema4X.Texto, x, y + E(17), largura, E(18));
         int fim = x + largura + E(16);
         using (Pen separador = new Pen(Tema4X.Separador)) g.DrawLine(separador, fim, y + E(2), fim, y + altura);
         return fim + E(16);
      }

      /// <summary>
      /// Formats as general short date and time in the user's culture; both the card and the list
      /// use it.
      /// </summary>
      private static string DataHora(DateTime data) => data.ToString("g", System.Globalization.CultureInfo.CurrentCulture);

      private void PreencherFicha() {
         txtTipo.Text = mAtual == null ? string.Empty : SetupDispositivo.NomeDoTipo(mAtual.Tipo);
         txtIdSetup.Text = mAtual == null ? string.Empty : mAtual.Id.ToString(System.Globalization.CultureInfo.InvariantCulture);
         txtNome.Text = mAtual == null ? string.Empty : mAtual.Nome;
         txtComentario.Text = mAtual == null ? string.Empty : mAtual.Comentario;
         // Name and comment are editable only for a chosen setup that is not deleted, while no
         // write is running; Ocupar applies the same rule.
         bool editavel = mAtual != null && !mAtual.Excluido && !mOcupado;
         txtNome.ReadOnly = !editavel; txtComentario.ReadOnly = !editavel;
         tslId.Text = mAtual == null ? string.Empty : TextosSetup.Formatar("id", mAtual.Id);
         toolStripSeparator2.Visible = mAtual != null;
         // Both panels paint from mAtual, so both are repainted.
         pnlFicha.Invalidate(); pnlAbaParametros.Invalidate();
      }

      private void MontarCorpo() {
         splCorpo = new SplitContainer { Name = "splCorpo", Dock = DockStyle.Fill, Orientation = Orientation.Horizontal, SplitterWidth = E(10), BackColor = Estilo4X.FundoArea, TabStop = false };
         pnlCartaoParametros = Estilo4X.NovoCartao("pnlCartaoParametros", DockStyle.Fill);
         pnlCartaoLista = Estilo4X.NovoCartao("pnlCartaoLista", DockStyle.Fill);
         splCorpo.Panel1.Controls.Add(pnlCartaoParametros); splCorpo.Panel2.Controls.Add(pnlCartaoLista);
      }
      /// <summary>
      /// Gives the parameter pane 58% of the split's height, keeping at least 170 for it and 140
      /// for the list. With E(n) as n and a 600-high split with a 10-unit splitter: area is 590,
      /// 590*0.58 gives 342, and clamping to [170, 450] leaves 342. When the area cannot hold both
      /// minimums, the split is left as it is.
      /// </summary>
      private void DividirAltura() {
         const double PARTE_DOS_PARAMETROS = .58;
         int area = splCorpo.Height - splCorpo.SplitterWidth, minParametros = E(170), minLista = E(140);
         if (area < minParametros + minLista) return;
         splCorpo.SplitterDistance = Math.Max(minParametros, Math.Min(area - minLista, (int)(area * PARTE_DOS_PARAMETROS)));
         splCorpo.Panel1MinSize = minParametros; splCorpo.Panel2MinSize = minLista;
      }
   }
}
