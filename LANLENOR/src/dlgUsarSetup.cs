/*
 * Shows a summary of a setup plan before it is applied and returns OK only when the user confirms
 * a plan that has items under Mudam. The constructor builds the header text and the grid of items
 * that change. Dispor then works out each area's rectangle once. Desenhar repaints the header box,
 * three count cards, the list frame and the text for items left out from those stored rectangles.
 * AoPintarCelula draws grid cells that carry a text Tag, and the grid rows are filled from the
 * plan's Mudam list in order.
 */
namespace LANLENOR {
    using LANLENOR.Class;
    using System;
    using System.Drawing;
    using System.Globalization;
    using System.Linq;
    using System.Windows.Forms;

    // A folha que aparece ANTES de o catálogo preencher a área de trabalho: resume
    // o que a limpeza guardou e mostra o que cada parâmetro passará a ter.
    // "Confirmar" só fica ativo quando há algo para mudar.
    [System.ComponentModel.DesignerCategory("Code")]
    internal sealed class dlgUsarSetup : DialogoSetup {
        /// <summary>
        /// Layout sizes are always passed through E() before use. The list area is sized for at
        /// least LINHAS_MINIMAS and at most LINHAS_MAXIMAS rows, whatever the item count.
        /// </summary>
        private const int LARGURA = 720;
        private const int ALTURA_CARTAO = 54;
        private const int ALTURA_LINHA_LISTA = 26;
        private const int ALTURA_TITULOS = 28;
        private const int LINHAS_MAXIMAS = 8;
        private const int LINHAS_MINIMAS = 3;

        private readonly DataGridView dgvMudam = new DataGridView();
        private readonly PlanoSetup mPlano;
        private readonly string mTextoQuadro;
        private readonly string mTextoDeFora;

        /// <summary>
        /// Dispor sets these rectangles in the constructor, and Desenhar reads them on every paint,
        /// so painting relies on Dispor having run first.
        /// </summary>
        private Rectangle mAreaQuadro;
        private Rectangle mAreaCartoes;
        private Rectangle mAreaLista;
        private Rectangle mAreaDeFora;

        public dlgUsarSetup(PlanoSetup plano, string aparelho, Func<ParametroCatalogo, string> textoAtual) {
            mPlano = plano;
            Text = TextosSetup.T("usarSetup");
            DefinirIcone("setup-usar");

            btnConfirmar.Text = TextosSetup.T("preencher");
            // With an empty Mudam list there is nothing to fill, so only Cancel can close the
            // dialog.
            btnConfirmar.Enabled = plano.Mudam.Count > 0;
            // Setting DialogResult before Close lets the caller tell a confirmation apart from any
            // other way of closing.
            btnConfirmar.Click += delegate {
                DialogResult = DialogResult.OK;
                Close();
            };

            // The header has two lines: the setup's name, origin and save date (short date in the
            // current culture), then the device that will be filled. Each inserted value goes
            // through TextoRico4X.Limpar first.
            mTextoQuadro = TextosSetup.Formatar("guardadoDe",
                                                TextoRico4X.Limpar(plano.Setup.Nome),
                                                TextoRico4X.Limpar(plano.Setup.Origem),
                                                plano.Setup.GuardadoEm.ToString("d", CultureInfo.CurrentCulture))
                         + "\n" + TextosSetup.Formatar("vaiPreencher", TextoRico4X.Limpar(aparelho));
            mTextoDeFora = plano.TextoDeFora();

            // Both texts must exist before Dispor runs, because it measures them to size the
            // header box and the bottom area.
            MontarLista(textoAtual);
            Corpo.Controls.Add(dgvMudam);
            Corpo.Paint += Desenhar;
            Dispor();
        }

        protected override void OnShown(EventArgs e) {
            base.OnShown(e);
            // Clears any row selection present when the dialog appears, so no row looks
            // highlighted and keyboard focus starts on Cancel.
            dgvMudam.ClearSelection();
            btnCancelar.Focus();
        }

        // ----- a lista do que vai preencher --------------------------------

        // parâmetro × valor agora na área × valor que vai ficar. O identificador
        // da ficha vai marcado como diferente do resto.
        private void MontarLista(Func<ParametroCatalogo, string> textoAtual) {
            dgvMudam.Name = "dgvMudam";
            dgvMudam.Tag = "keep-font";
            dgvMudam.ReadOnly = true;
            dgvMudam.TabStop = false;
            dgvMudam.MultiSelect = false;
            dgvMudam.AllowUserToAddRows = false;
            dgvMudam.AllowUserToDeleteRows = false;
            dgvMudam.AllowUserToResizeRows = false;
            dgvMudam.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            Estilo.EstilizarGrade(dgvMudam, ALTURA_LINHA_LISTA, ALTURA_TITULOS);
            dgvMudam.DefaultCellStyle.SelectionBackColor = System.Drawing.ColorTranslator.FromHtml("#362634");
            dgvMudam.DefaultCellStyle.SelectionForeColor = Color.White;

            AcrescentarColuna("parametro", TextosSetup.T("parametro"), 32, Tema4X.Texto, null);
            AcrescentarColuna("agora", TextosSetup.T("agora"), 27, Tema4X.Texto3, Estilo.FonteCodigo);
            AcrescentarColuna("vaiFicar", TextosSetup.T("vaiFicar"), 41, Tema4X.Texto, Estilo.FonteCodigoNegrito);

            foreach (ItemImportacao item in mPlano.Mudam) {
                AcrescentarLinha(item, textoAtual(item.Parametro));
            }
            dgvMudam.CellPainting += AoPintarCelula;
        }

        // os títulos de coluna seguem o Estilo4X; uma célula com marca (Tag)
        // escreve o valor e, à frente, o texto da marca em cinza.
        private void AoPintarCelula(object sender, DataGridViewCellPaintingEventArgs e) {
            // Column header cells (row index −1) are handed to Estilo4X. The top-left corner and
            // any row header fall through and get a null cinza, so they paint normally.
            if (e.RowIndex < 0 && e.ColumnIndex >= 0) {
                Estilo4X.PintarTituloDeColuna(e);
                return;
            }
            // sem marca, a célula trata-se como de costume.
            string cinza = e.RowIndex < 0 || e.ColumnIndex < 0
                         ? null : dgvMudam.Rows[e.RowIndex].Cells[e.ColumnIndex].Tag as string;
            if (cinza == null) return;

            // The background is painted to match the selection state, because the default painting
            // is suppressed further down.
            bool selecionada = (e.State & DataGridViewElementStates.Selected) == DataGridViewElementStates.Selected;
            e.PaintBackground(e.CellBounds, selecionada);

            // x moves left to right: padding plus E(2), then the value. Whatever Escrever returns
            // for the value, plus E(8), becomes the start of the grey tag text.
            int x = e.CellBounds.Left + e.CellStyle.Padding.Left + E(2);
            int alto = e.CellBounds.Height - 1;
            Color cor = selecionada ? e.CellStyle.SelectionForeColor : e.CellStyle.ForeColor;
            x += Estilo4X.Escrever(e.Graphics, Convert.ToString(e.FormattedValue, CultureInfo.CurrentCulture),
                                   e.CellStyle.Font, cor, x, e.CellBounds.Top,
                                   e.CellBounds.Right - x, alto) + E(8);
            // In a selected row the tag takes the selection colour, so it stays readable on the
            // selection background.
            Estilo4X.Escrever(e.Graphics, cinza, Estilo.FontePequena,
                              selecionada ? cor : Tema4X.Texto3, x, e.CellBounds.Top, e.CellBounds.Right - x, alto);
            // Marks the cell as handled, so the grid does not paint its own content over the
            // custom text.
            e.Handled = true;
        }

        private void AcrescentarColuna(string nome, string titulo, int peso, Color cor, Font fonte) {
            DataGridViewTextBoxColumn coluna = new DataGridViewTextBoxColumn {
                Name = nome,
                HeaderText = titulo,
                AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill,
                FillWeight = peso,
                SortMode = DataGridViewColumnSortMode.NotSortable
            };
            coluna.DefaultCellStyle.ForeColor = cor;
            // A null font leaves the cell style the grid already has, which is how the parameter
            // column is set up.
            if (fonte != null) coluna.DefaultCellStyle.Font = fonte;
            dgvMudam.Columns.Add(coluna);
        }

        private void AcrescentarLinha(ItemImportacao item, string agora) {
            string vai = FormatoValorCatalogo.Exibir(item.Parametro, item.Valor);
            bool id = item.Chave == "uplink_mqtt_cid";
            // An empty display value is replaced by the "vazio" text, as is an empty or null
            // current value, so no cell is blank.
            if (vai.Length == 0) vai = TextosSetup.T("vazio");
            int linha = dgvMudam.Rows.Add(item.Parametro.Nome,
                                          string.IsNullOrEmpty(agora) ? TextosSetup.T("vazio") : agora,
                                          vai);
            // Only the row whose key is "uplink_mqtt_cid" gets the tinted background and the Tag
            // on its vaiFicar cell. That Tag is what sends the cell through the custom branch of
            // AoPintarCelula.
            if (id) {
                dgvMudam.Rows[linha].DefaultCellStyle.BackColor = Tema4X.DicaFundo;
                // marca o trecho "· este dispositivo" em cinza à frente do valor.
                dgvMudam.Rows[linha].Cells["vaiFicar"].Tag = "· " + TextosSetup.T("idDesteDispositivo");
            }
        }

        // ----- a página ----------------------------------------------------

        private void Dispor() {
            int largura = E(LARGURA);
            int margem = E(18);
            int larguraUtil = largura - margem * 2;
            int y = E(18);
            mAreaQuadro = new Rectangle(margem, y, larguraUtil, AlturaDoQuadro(mTextoQuadro, larguraUtil));
            y = mAreaQuadro.Bottom + E(12);

            mAreaCartoes = new Rectangle(margem, y, larguraUtil, E(ALTURA_CARTAO));
            y = mAreaCartoes.Bottom + E(12);

            // The row count is clamped: 0 items gives 3 rows, 5 gives 5, and 12 gives 8. The grid
            // scrolls beyond that.
            int linhas = Math.Max(LINHAS_MINIMAS, Math.Min(LINHAS_MAXIMAS, mPlano.Mudam.Count));
            mAreaLista = new Rectangle(margem, y, larguraUtil, E(ALTURA_TITULOS) + linhas * E(ALTURA_LINHA_LISTA) + 4);
            // The grid sits one pixel inside the frame that Desenhar draws around mAreaLista, so
            // the border stays visible.
            dgvMudam.Bounds = Rectangle.Inflate(mAreaLista, -1, -1);
            // With no items the grid is hidden, and Desenhar writes the "nadaMuda" message centred
            // in the same area.
            dgvMudam.Visible = mPlano.Mudam.Count > 0;
            y = mAreaLista.Bottom + E(10);

            // If there is no text for items left out, this area has zero height and the footer
            // moves up to just below the list.
            mAreaDeFora = new Rectangle(margem, y, larguraUtil,
                                        mTextoDeFora.Length == 0 ? 0 : AlturaDoTexto(mTextoDeFora, larguraUtil));
            DisporRodape(largura, mAreaDeFora.Bottom + E(14));
        }

        private int AlturaDoTexto(string texto, int largura) {
            // The measuring uses the same fonts and E(17) line height as the drawing in Desenhar.
            // If these fall out of step, the text no longer fits the area that was reserved for
            // it.
            using (Graphics g = CreateGraphics())
                return new TextoRico4X(Estilo.FontePequena, Estilo.FontePequenaNegrito, E(17)).Altura(g, texto, largura);
        }

        // ----- desenho -----------------------------------------------------

        private void Desenhar(object sender, PaintEventArgs e) {
            Graphics g = e.Graphics;
            DesenharQuadro(g, mAreaQuadro, mTextoQuadro);

            int espaco = E(8);
            // Three cards share the width, with two gaps between them. With a width of 684 and
            // gaps of 8, each card is (684 − 16) / 3 = 222. Card 2 then starts at Left + 2 × 230.
            int larguraCartao = (mAreaCartoes.Width - espaco * 2) / 3;
            DesenharCartao(g, 0, larguraCartao, espaco, mPlano.Mudam.Count, TextosSetup.T("mudam"), Tema4X.Acento);
            DesenharCartao(g, 1, larguraCartao, espaco, mPlano.Iguais.Count, TextosSetup.T("iguais"), Tema4X.Texto);
            DesenharCartao(g, 2, larguraCartao, espaco, mPlano.DeFora.Count, TextosSetup.T("deFora"), Tema4X.Texto);

            Moldura(g, mAreaLista, Tema4X.Fundo, Tema4X.Borda);
            // This message is drawn under the hidden grid, and only when there are no items.
            if (mPlano.Mudam.Count == 0) {
                TextRenderer.DrawText(g, TextosSetup.T("nadaMuda"), Estilo.FonteTexto, mAreaLista, Tema4X.Texto2,
                                      TextFormatFlags.HorizontalCenter | TextFormatFlags.NoPrefix |
                                      TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter |
                                      TextFormatFlags.NoPadding);
            }

            if (mTextoDeFora.Length > 0) {
                new TextoRico4X(Estilo.FontePequena, Estilo.FontePequenaNegrito, E(17))
                    .Desenhar(g, mTextoDeFora, mAreaDeFora, Tema4X.Texto2, Tema4X.Texto);
            }
        }

        private void DesenharCartao(Graphics g, int indice, int largura, int espaco, int valor, string rotulo, Color cor) {
            // Each card's left edge is offset by its index times the card width plus the gap.
            Rectangle cartao = new Rectangle(mAreaCartoes.Left + (largura + espaco) * indice, mAreaCartoes.Top,
                                             largura, mAreaCartoes.Height);
            Moldura(g, cartao, Tema4X.Fundo, Tema4X.Borda);
            Estilo4X.Escrever(g, valor.ToString("N0", CultureInfo.CurrentCulture), Estilo.FonteTitulo, cor,
                              cartao.Left + E(12), cartao.Top + E(7), cartao.Width - E(20), E(22));
            Estilo4X.Escrever(g, rotulo, Estilo.FontePequena, Tema4X.Texto2,
                              cartao.Left + E(12), cartao.Top + E(29), cartao.Width - E(20), E(17));
        }
    }
}
