/*
 * Builds the parameter pane above the list and marks which catalogue entries the chosen setup
 * stored. The pane has a tab strip, a search row, and a read-only grid wrapped by GridParametros
 * and GradeParametros4X. Its filters and cell formatting read mValoresAtuais, which
 * MostrarParametros fills from the chosen setup's items. DesenharAba paints the tab title with the
 * parameter count and, in ModoApoio, the chosen setup's name on the right.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using LANLENOR.Class;

namespace LANLENOR {
   public partial class frmSetupDispositivo {
      // a aba dos parametros

      private void MontarParametros() {
         pnlAbaParametros = Estilo4X.NovoPainel("pnlAbaParametros", Tema4X.Fundo, DockStyle.Top);
         pnlAbaParametros.Height = E(ALTURA_ABA);
         pnlAbaParametros.Paint += DesenharAba;
         pnlBuscaParametros = Estilo4X.NovoPainel("pnlBuscaParametros", Tema4X.Fundo, DockStyle.Top);
         pnlBuscaParametros.Height = E(ALTURA_BUSCA);
         txtBuscarParametro.Name = "txtBuscarParametro";
         cboCategoria.Name = "cboCategoria"; cboCategoria.DropDownStyle = ComboBoxStyle.DropDownList;
         pnlBuscaParametros.Controls.Add(txtBuscarParametro); pnlBuscaParametros.Controls.Add(cboCategoria);
         dgvParametros.Name = "dgvParametros"; dgvParametros.Dock = DockStyle.Fill;
         pnlCartaoParametros.Controls.Add(dgvParametros); pnlCartaoParametros.Controls.Add(pnlBuscaParametros); pnlCartaoParametros.Controls.Add(pnlAbaParametros);
         // The grid helper is created first because the options object below receives it.
         mGrid = new GridParametros(dgvParametros, false);
         dgvParametros.ReadOnly = true;
         dgvParametros.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
         dgvParametros.DefaultCellStyle.SelectionBackColor = ColorTranslator.FromHtml("#362634");
         dgvParametros.DefaultCellStyle.SelectionForeColor = Color.White;
         // The comValor and semValor filters test the same mValoresAtuais dictionary, so together
         // they split the rows into those the chosen setup stored and those it did not.
         mGrade = new GradeParametros4X(new OpcoesGrade4X {
            Estilo = mEstilo, Grid = mGrid, Dgv = dgvParametros,
            Cartao = pnlCartaoParametros, PainelBusca = pnlBuscaParametros, Busca = txtBuscarParametro, Categoria = cboCategoria,
            Esconder = new Control[0], SoLeitura = true,
            Filtros = new[] {
               new FiltroGrade4X("todos", null),
               new FiltroGrade4X("comValor", p => mValoresAtuais.ContainsKey(p.Chave)),
               new FiltroGrade4X("semValor", p => !mValoresAtuais.ContainsKey(p.Chave))
            },
            Filtrar = FiltrarParametros, TelaAtiva = () => TelaAtiva, Dica = mDica
         });
         dgvParametros.CellFormatting += AoFormatarParametro;
         txtBuscarParametro.TextChanged += (s, e) => FiltrarParametros();
         cboCategoria.SelectedIndexChanged += (s, e) => FiltrarParametros();
         // Moving the tab panel to the end of the card's control collection makes it dock first,
         // so it stays at the very top, above the search row.
         pnlCartaoParametros.Controls.SetChildIndex(pnlAbaParametros, pnlCartaoParametros.Controls.Count - 1);
      }

      private void FiltrarParametros() => mGrid.Filtrar(ConfiguracaoDispositivoTela.CategoriaSelecionada(cboCategoria), txtBuscarParametro.Text);

      /// <summary>
      /// Rows whose key the setup did not store are set to SoEscrita, and their state cell gets the
      /// not-stored text. AplicarIdioma calls this again to retranslate that text.
      /// </summary>
      private void MarcarSemValor() {
         string texto = TextosSetup.T("naoGuardado");
         foreach (DataGridViewRow linha in mGrid.Linhas) {
            ParametroCatalogo p = (ParametroCatalogo)linha.Tag;
            if (!mValoresAtuais.ContainsKey(p.Chave)) { mGrid.DefinirEstado(p.Chave, EstadoParametro.SoEscrita); linha.Cells["colEstado"].Value = texto; }
         }
      }

      /// <summary>
      /// Blank value cells are replaced at display time: a stored key with an empty value shows the
      /// empty text, and a key never stored shows a dash, both in the muted color.
      /// </summary>
      private void AoFormatarParametro(object sender, DataGridViewCellFormattingEventArgs e) {
         if (e.RowIndex < 0 || dgvParametros.Columns[e.ColumnIndex].Name != "colValor") return;
         if (!(dgvParametros.Rows[e.RowIndex].Tag is ParametroCatalogo p) || !string.IsNullOrEmpty(Convert.ToString(e.Value, System.Globalization.CultureInfo.CurrentCulture))) return;
         e.Value = mValoresAtuais.ContainsKey(p.Chave) ? TextosSetup.T("vazio") : "–";
         e.CellStyle.ForeColor = Tema4X.Texto3; e.FormattingApplied = true;
      }

      private void DesenharAba(object sender, PaintEventArgs e) {
         try {
            Graphics g = e.Graphics;
            int altura = pnlAbaParametros.Height;
            Estilo4X.DesenharLinhaDeBaixo(sender, e);
            int x = E(21);
            x += Estilo4X.Escrever(g, TextosSetup.T("parametrosGuardados"), mEstilo.FonteAba, Tema4X.Texto, x, 0, pnlAbaParametros.Width, altura - E(2)) + E(8);
            x += mEstilo.Contagem(g, mGrid.Total.ToString("N0", System.Globalization.CultureInfo.CurrentCulture), x, altura / 2 - 1, Estilo4X.AcentoClaro, Tema4X.Acento);
            // The accent underline runs from 11 to 10 past the count badge.
            using (SolidBrush marca = new SolidBrush(Tema4X.Acento)) g.FillRectangle(marca, E(11), altura - E(2), x + E(10) - E(11), E(2));
            DesenharEscolhido(g, x + E(30), altura);
         } catch (Exception ex) { ErroHelper.Registrar(ex, $"{nameof(frmSetupDispositivo)}.{nameof(DesenharAba)}"); }
      }

      /// <summary>
      /// Right-aligns the chosen setup's bold name, followed by its nickname (or origin) and save
      /// time, starting no further left than minimo, just after the tab. With E(n) as n, an
      /// 800-wide tab, text 200 wide and a name 150 wide: the end is 786 and the start is 436, and
      /// the name is clipped to end where the text begins.
      /// </summary>
      private void DesenharEscolhido(Graphics g, int minimo, int altura) {
         if (!ModoApoio || mAtual == null) return;
         string texto = "  · " + (string.IsNullOrEmpty(mAtual.Apelido) ? mAtual.Origem : mAtual.Apelido) + " · " + DataHora(mAtual.GuardadoEm);
         int larguraTexto = Estilo4X.Medir(g, texto, mEstilo.FonteTexto).Width;
         int nome = Estilo4X.Medir(g, mAtual.Nome, mEstilo.FonteNegrito).Width;
         int fim = pnlAbaParametros.Width - E(14);
         int ponto = Math.Max(minimo, fim - larguraTexto - nome);
         ponto += Estilo4X.Escrever(g, mAtual.Nome, mEstilo.FonteNegrito, Tema4X.Texto, ponto, 0, Math.Max(0, fim - larguraTexto - ponto), altura - E(2));
         Estilo4X.Escrever(g, texto, mEstilo.FonteTexto, Tema4X.Texto2, ponto, 0, fim - ponto, altura - E(2));
      }
   }
}
