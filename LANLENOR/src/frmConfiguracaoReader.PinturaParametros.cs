/*
 * Draws the parameter grid of the reader configuration form and builds the panels of the
 * "recebendo" tab. Grid events route each cell to a painter by column name, and group rows are
 * painted whole in the row pre-paint handler. The header, the description line and the footer are
 * painted in separate panel handlers. Parameter rows carry a ParametroCatalogo in their Tag, and
 * every painter reads its data from there. Shared fields such as mDescricaoEscondida4X and
 * mLarguraParametro4X link the column layout to the description line. Most paint handlers catch
 * and log exceptions so that one failed draw does not break the form.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Windows.Forms;
using LANLENOR.Class;

namespace LANLENOR
{
    public partial class frmConfiguracaoReader : Form, IFormularioTraduzivel
    {
        #region Parâmetros

        /// <summary>
        /// Switches between two layouts. If the description column does not fit, it is hidden and
        /// the parameter column fills the width. If it fits, the parameter column gets back its
        /// stored fixed width and the description column is shown again. The check on Fill mode
        /// makes each switch run only once, which keeps the stored width from being overwritten by
        /// the inflated Fill width.
        /// </summary>
        private void AplicarColunasParametros4X()
        {
            DataGridViewColumn colunaParametro = dgvParametros.Columns["colParametro"];
            DataGridViewColumn colunaDescricao = dgvParametros.Columns["colDescricao"];
            bool esconderDescricao = !CabeDescricao4X(colunaParametro);
            if (esconderDescricao && colunaParametro.AutoSizeMode != DataGridViewAutoSizeColumnMode.Fill)
            {
                // The fixed width is stored before switching to Fill. Both the restore branch and
                // CabeDescricao4X read this value.
                mLarguraParametro4X = colunaParametro.Width;
                // Moves the current cell off the description column before that column is hidden,
                // so the current cell is never left in a column that is no longer visible.
                DataGridViewCell atual = dgvParametros.CurrentCell;
                if (atual != null && atual.ColumnIndex == colunaDescricao.Index)
                {
                    dgvParametros.CurrentCell = dgvParametros.Rows[atual.RowIndex].Cells[colunaParametro.Index];
                }
                colunaDescricao.Visible = false;
                colunaParametro.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            }
            else if (!esconderDescricao && colunaParametro.AutoSizeMode == DataGridViewAutoSizeColumnMode.Fill)
            {
                colunaParametro.AutoSizeMode = DataGridViewAutoSizeColumnMode.NotSet;
                colunaParametro.Width = mLarguraParametro4X;
                colunaDescricao.Visible = true;
            }
            // While the description column is visible, it always takes the leftover width.
            if (!esconderDescricao)
            {
                colunaDescricao.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            }
            // The separate description line is shown exactly when the description column is
            // hidden.
            MostrarLinhaDescricao4X(esconderDescricao);
        }

        /// <summary>
        /// Gets the width left over for the description column. It takes the grid's client width,
        /// reserves room for a vertical scroll bar whether or not one is showing, and subtracts the
        /// parameter column and every other visible column except colDescricao. Example: 800 client
        /// minus 17 scroll bar is 783, then minus a 200 parameter column and visible columns of 150
        /// and 120 leaves 313. The result is compared with E4X(V4X_DESCRICAO_MINIMA).
        /// </summary>
        private bool CabeDescricao4X(DataGridViewColumn nome)
        {
            int sobra = dgvParametros.ClientSize.Width - SystemInformation.VerticalScrollBarWidth;
            foreach (DataGridViewColumn coluna in dgvParametros.Columns)
            {
                if (coluna.Name == "colParametro")
                {
                    // While the parameter column is in Fill mode, its current width includes the
                    // space taken from the hidden description column. The stored width is used
                    // instead, so the result does not lock into "does not fit".
                    sobra -= nome.AutoSizeMode == DataGridViewAutoSizeColumnMode.Fill ? mLarguraParametro4X : nome.Width;
                }
                else if (coluna.Visible && coluna.Name != "colDescricao")
                {
                    sobra -= coluna.Width;
                }
            }
            return sobra >= E4X(V4X_DESCRICAO_MINIMA);
        }

        /// <summary>
        /// The argument becomes mDescricaoEscondida4X, so a true value here means the column is
        /// hidden and the line is shown. The method does nothing if the line has not been built or
        /// the state has not changed. This keeps the card from being reordered and the tooltip from
        /// being refreshed on every resize.
        /// </summary>
        private void MostrarLinhaDescricao4X(bool mostrar)
        {
            if (mLinhaDescricao4X == null || mDescricaoEscondida4X == mostrar)
            {
                return;
            }
            mDescricaoEscondida4X = mostrar;
            mLinhaDescricao4X.Visible = mostrar;
            OrdenarCartaoParametros4X();
            AtualizarDescricao4X();
        }

        /// <summary>
        /// Replaces the text shown in the colFaixa column with a localized "min to max" text. This
        /// applies only to int or acao parameters that take an argument, are not textual, and have
        /// both bounds. For example, Min 0 and Max 65535 become "0" and "65,535" under an English
        /// culture, using N0 grouping. All other rows keep their normal formatting.
        /// </summary>
        private void AoFormatarCelulaParametros4X(object sender, DataGridViewCellFormattingEventArgs e)
        {
            if (e.RowIndex < 0 || dgvParametros.Columns[e.ColumnIndex].Name != "colFaixa")
            {
                return;
            }
            ParametroCatalogo parametro = dgvParametros.Rows[e.RowIndex].Tag as ParametroCatalogo;
            if (parametro == null || parametro.EhTextual || parametro.AcaoSemArgumento
                || (parametro.Tipo != "int" && parametro.Tipo != "acao")
                || !parametro.Min.HasValue || !parametro.Max.HasValue)
            {
                return;
            }
            e.Value = string.Format(CultureInfo.CurrentCulture, LanguageManager.T("ConfigDispositivo_Faixa_Numero"),
                parametro.Min.Value.ToString("N0", CultureInfo.CurrentCulture),
                parametro.Max.Value.ToString("N0", CultureInfo.CurrentCulture));
            e.FormattingApplied = true;
        }

        /// <summary>
        /// The editing control uses the same background and text colors as the field drawn by
        /// DesenharCampo4X, so a cell does not change look when editing starts.
        /// </summary>
        private void AoMostrarEditorParametros4X(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            e.CellStyle.BackColor = Tema4X.Fundo;
            e.CellStyle.ForeColor = Tema4X.Texto;
        }

        /// <summary>
        /// Shrinks a cell to the rounded input area. It moves in 5 from the left and 2 from the
        /// top, narrows by 11 (which leaves 6 on the right), and loses 5 plus 1 in height so the
        /// grid line stays visible.
        /// </summary>
        private Rectangle AreaDoCampo4X(Rectangle celula)
        {
            return new Rectangle(celula.Left + E4X(5), celula.Top + E4X(2), celula.Width - E4X(11), celula.Height - E4X(5) - 1);
        }

        private void DesenharCampo4X(Graphics g, Rectangle campo, bool atual)
        {
            // Saving and restoring the Graphics state keeps antialiasing from carrying over into
            // the grid's later painting on the same Graphics.
            GraphicsState estado = g.Save();
            g.SmoothingMode = SmoothingMode.AntiAlias;
            using (GraphicsPath caminho = CaminhoArredondado4X(campo, E4X(3)))
            using (SolidBrush fundo = new SolidBrush(Tema4X.Fundo))
            using (Pen borda = new Pen(atual ? Tema4X.Acento : Tema4X.BordaCampo, atual ? 1.6f : 1f))
            {
                g.FillPath(fundo, caminho);
                g.DrawPath(borda, caminho);
            }
            g.Restore(estado);
        }

        /// <summary>
        /// The header cell is painted in full first and then gets a bottom line. Handled is set so
        /// the default painting does not draw over the line.
        /// </summary>
        private void PintarTituloDeColuna4X(DataGridViewCellPaintingEventArgs e)
        {
            e.Paint(e.CellBounds, DataGridViewPaintParts.All);
            using (Pen borda = new Pen(Tema4X.Borda))
            {
                e.Graphics.DrawLine(borda, e.CellBounds.Left, e.CellBounds.Bottom - 1, e.CellBounds.Right, e.CellBounds.Bottom - 1);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Handles only group rows. For rows where GrupoDaLinha4X returns null, the method returns
        /// and the grid paints them normally. Handled is set only after all drawing succeeds. If an
        /// exception occurs, it is logged and the default row painting runs.
        /// </summary>
        private void AoPintarLinhaGrupoParametros4X(object sender, DataGridViewRowPrePaintEventArgs e)
        {
            GrupoParametros4X grupo = GrupoDaLinha4X(e.RowIndex);
            if (grupo == null)
            {
                return;
            }
            try
            {
                // Uses the whole client width instead of the cell bounds, so the group band runs
                // across every column as one strip.
                Rectangle area = new Rectangle(0, e.RowBounds.Top, dgvParametros.ClientSize.Width, e.RowBounds.Height);
                string contagem = string.Format(CultureInfo.CurrentCulture, Texto4X("totalParametros"), grupo.Total);
                // The returned x is where the count text ends. The changed-count note starts 5
                // units after it.
                int fim = DesenharFundoDeGrupo4X(e.Graphics, area, mCategoriasRecolhidas4X.Contains(grupo.Id), grupo.Nome, contagem);
                if (grupo.Alterados > 0)
                {
                    string alterados = "· " + TextoPlural4X("alteradoUm", "alteradoVarios", grupo.Alterados);
                    EscreverTexto4X(e.Graphics, alterados, mFonteNegrito4X, V4X_TEXTO_AVISO, fim + E4X(5), area.Top, area.Width - fim, area.Height - 1);
                }
                DesenharFocoDeGrupo4X(e.Graphics, dgvParametros, e.RowIndex, area);
                e.Handled = true;
            }
            catch (Exception erro)
            {
                ErroHelper.Registrar(erro, "frmConfiguracaoReader.AoPintarLinhaGrupoParametros4X");
            }
        }

        /// <summary>
        /// Fills the band and draws its bottom line. It then draws a vertically centered arrow,
        /// pointing right when the group is collapsed and down when it is expanded. The bold name
        /// starts at 28, and the small count follows 9 after the name's drawn width. The x where
        /// the count ends is returned, because each EscreverTexto4X call returns the width it drew.
        /// </summary>
        private int DesenharFundoDeGrupo4X(Graphics g, Rectangle area, bool recolhido, string nome, string contagem)
        {
            using (SolidBrush fundo = new SolidBrush(V4X_FUNDO_GRUPO))
            {
                g.FillRectangle(fundo, area);
            }
            using (Pen borda = new Pen(Tema4X.Borda))
            {
                g.DrawLine(borda, area.Left, area.Bottom - 1, area.Right, area.Bottom - 1);
            }
            int tamanhoSeta = E4X(14);
            DesenharSeta4X(g, new Rectangle(area.Left + E4X(8), area.Top + (area.Height - tamanhoSeta) / 2, tamanhoSeta, tamanhoSeta),
                recolhido ? Seta4X.Direita : Seta4X.Baixo, Tema4X.Texto2);
            int x = area.Left + E4X(28);
            x += EscreverTexto4X(g, nome, mFonteNegrito4X, Tema4X.Texto, x, area.Top, area.Width - x, area.Height - 1) + E4X(9);
            return x + EscreverTexto4X(g, contagem, mFontePequena4X, Tema4X.Texto3, x, area.Top, area.Width - x, area.Height - 1);
        }

        /// <summary>
        /// Draws a 3-unit accent bar at the left edge of the group row. This happens only when the
        /// grid has focus and its current cell is in that row.
        /// </summary>
        private void DesenharFocoDeGrupo4X(Graphics g, DataGridView grade, int indice, Rectangle area)
        {
            if (grade.Focused && grade.CurrentCell != null && grade.CurrentCell.RowIndex == indice)
            {
                using (SolidBrush foco = new SolidBrush(Tema4X.Acento))
                {
                    g.FillRectangle(foco, area.Left, area.Top, E4X(3), area.Height - 1);
                }
            }
        }

        private void AoPintarCelulaParametros4X(object sender, DataGridViewCellPaintingEventArgs e)
        {
            // The row-header column is never custom drawn. Column headers, with a negative row
            // index, go to the header painter.
            if (e.ColumnIndex < 0)
            {
                return;
            }
            if (e.RowIndex < 0)
            {
                PintarTituloDeColuna4X(e);
                return;
            }
            ParametroCatalogo parametro = dgvParametros.Rows[e.RowIndex].Tag as ParametroCatalogo;
            // Rows whose Tag is not a ParametroCatalogo, such as group rows, are left to the
            // default painting.
            if (parametro == null)
            {
                return;
            }
            try
            {
                // Only three columns are custom drawn. Any painter that returns without setting
                // Handled leaves the cell to the default painting.
                switch (dgvParametros.Columns[e.ColumnIndex].Name)
                {
                    case "colNovo":
                        PintarNovoValor4X(e, parametro);
                        break;
                    case "colEstado":
                        PintarEstado4X(e, parametro);
                        break;
                    case "colParametro":
                        PintarNomePerigoso4X(e, parametro);
                        break;
                }
            }
            catch (Exception erro)
            {
                ErroHelper.Registrar(erro, "frmConfiguracaoReader.AoPintarCelulaParametros4X");
            }
        }

        private static bool Selecionada4X(DataGridViewCellPaintingEventArgs e)
        {
            return (e.State & DataGridViewElementStates.Selected) == DataGridViewElementStates.Selected;
        }

        /// <summary>
        /// Only parameters marked Perigoso are drawn here. The name is clipped so that the alert
        /// icon and a 10-unit margin always fit. The icon is placed 6 units after the end of the
        /// drawn text and centered vertically.
        /// </summary>
        private void PintarNomePerigoso4X(DataGridViewCellPaintingEventArgs e, ParametroCatalogo p)
        {
            if (!p.Perigoso)
            {
                return;
            }
            bool selecionada = Selecionada4X(e);
            e.PaintBackground(e.CellBounds, selecionada);
            Color cor = selecionada ? e.CellStyle.SelectionForeColor : Tema4X.Texto;
            int x = e.CellBounds.Left + e.CellStyle.Padding.Left + E4X(3);
            int limite = e.CellBounds.Right - mIconeAlerta4X.Width - E4X(10);
            x += EscreverTexto4X(e.Graphics, p.Nome, e.CellStyle.Font, cor, x, e.CellBounds.Top, limite - x, e.CellBounds.Height - 1);
            e.Graphics.DrawImage(mIconeAlerta4X, x + E4X(6), e.CellBounds.Top + (e.CellBounds.Height - mIconeAlerta4X.Height) / 2, mIconeAlerta4X.Width, mIconeAlerta4X.Height);
            e.Handled = true;
        }

        /// <summary>
        /// The background is painted and Handled is set before any check. Because of this, the Lido
        /// and Inalterado states and empty text produce a blank cell instead of the default text.
        /// </summary>
        private void PintarEstado4X(DataGridViewCellPaintingEventArgs e, ParametroCatalogo p)
        {
            EstadoParametro estado = _gridParametros.Estado(p.Chave);
            bool selecionada = Selecionada4X(e);
            e.PaintBackground(e.CellBounds, selecionada);
            e.Handled = true;
            string texto = Convert.ToString(e.FormattedValue, CultureInfo.CurrentCulture);
            if (estado == EstadoParametro.Lido || estado == EstadoParametro.Inalterado || string.IsNullOrEmpty(texto))
            {
                return;
            }
            Color cor = selecionada ? e.CellStyle.SelectionForeColor : CorTextoEstado4X(estado);
            int x = e.CellBounds.Left + E4X(6);
            // Every state except SoEscrita gets a colored dot before its bold text. SoEscrita
            // shows its text alone in the regular font.
            if (estado != EstadoParametro.SoEscrita)
            {
                DesenharPonto4X(e.Graphics, x + E4X(4), e.CellBounds.Top + e.CellBounds.Height / 2, E4X(7), cor);
                x += E4X(13);
            }
            EscreverTexto4X(e.Graphics, texto, estado == EstadoParametro.SoEscrita ? mFonteTexto4X : mFonteNegrito4X, cor, x, e.CellBounds.Top, e.CellBounds.Right - x - E4X(3), e.CellBounds.Height - 1);
        }

        /// <summary>
        /// Maps a state to its text color. Confirmado and Gravado share a fixed green, and Recusado
        /// and SemResposta share the error color. Any state not listed falls back to the info
        /// color.
        /// </summary>
        private static Color CorTextoEstado4X(EstadoParametro estado)
        {
            switch (estado)
            {
                case EstadoParametro.Alterado:
                    return V4X_TEXTO_AVISO;
                case EstadoParametro.Confirmado:
                case EstadoParametro.Gravado:
                    return Color.FromArgb(20, 122, 76);
                case EstadoParametro.Recusado:
                case EstadoParametro.SemResposta:
                    return V4X_ERRO;
                case EstadoParametro.SoEscrita:
                    return Tema4X.Texto3;
                default:
                    return V4X_INFO;
            }
        }

        /// <summary>
        /// Custom draws only editable cells that are not read-only. All other cells keep the
        /// default painting.
        /// </summary>
        private void PintarNovoValor4X(DataGridViewCellPaintingEventArgs e, ParametroCatalogo p)
        {
            if (!p.Editavel)
            {
                return;
            }
            DataGridViewCell celula = dgvParametros.Rows[e.RowIndex].Cells[e.ColumnIndex];
            if (celula.ReadOnly)
            {
                return;
            }
            // The selection comes from the row instead of the cell state flag, so the whole row
            // shows as selected even when another cell is current. The fill stops 1 pixel short of
            // the bottom to leave the grid line visible.
            bool selecionada = dgvParametros.Rows[e.RowIndex].Selected;
            e.PaintBackground(e.CellBounds, selecionada);
            if (selecionada)
            {
                using (SolidBrush fundo = new SolidBrush(e.CellStyle.SelectionBackColor))
                {
                    e.Graphics.FillRectangle(fundo, e.CellBounds.Left, e.CellBounds.Top, e.CellBounds.Width, e.CellBounds.Height - 1);
                }
            }
            e.Handled = true;
            // Checkbox cells are drawn as a box with a label. Other cells are drawn as a rounded
            // field.
            if (celula is DataGridViewCheckBoxCell)
            {
                PintarCaixa4X(e, p, celula, selecionada);
                return;
            }
            Rectangle campo = AreaDoCampo4X(e.CellBounds);
            DesenharCampo4X(e.Graphics, campo, dgvParametros.CurrentCell == celula);
            bool lista = celula is DataGridViewComboBoxCell;
            int x = campo.Left + E4X(7);
            string texto = Convert.ToString(e.FormattedValue, CultureInfo.CurrentCulture);
            // Text is clipped 20 units before the field's right edge for combo boxes, which leaves
            // room for the arrow, and 6 units for other cells.
            EscreverTexto4X(e.Graphics, texto, mFonteCodigo4X, Tema4X.Texto, x, campo.Top, campo.Right - x - E4X(lista ? 20 : 6), campo.Height);
            if (lista)
            {
                DesenharSeta4X(e.Graphics, new Rectangle(campo.Right - E4X(18), campo.Top, E4X(12), campo.Height), Seta4X.Baixo, Tema4X.Texto2);
            }
        }

        /// <summary>
        /// The current cell reads EditedFormattedValue, so the box shows a toggle before it is
        /// committed. Other cells read the formatted value. Any value that is not a bool counts as
        /// unchecked.
        /// </summary>
        private void PintarCaixa4X(DataGridViewCellPaintingEventArgs e, ParametroCatalogo p, DataGridViewCell celula, bool selecionada)
        {
            object valor = dgvParametros.CurrentCell == celula ? celula.EditedFormattedValue : e.FormattedValue;
            bool marcada = valor is bool && (bool)valor;
            int tamanho = E4X(15);
            Rectangle caixa = new Rectangle(e.CellBounds.Left + E4X(8), e.CellBounds.Top + (e.CellBounds.Height - 1 - tamanho) / 2, tamanho, tamanho);
            GraphicsState estado = e.Graphics.Save();
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            using (GraphicsPath caminho = CaminhoArredondado4X(caixa, E4X(3)))
            using (SolidBrush fundo = new SolidBrush(marcada ? Tema4X.Acento : Tema4X.Fundo))
            using (Pen borda = new Pen(marcada ? Tema4X.Acento : Tema4X.BordaCampo))
            {
                e.Graphics.FillPath(fundo, caminho);
                e.Graphics.DrawPath(borda, caminho);
            }
            if (marcada)
            {
                // The check mark pen is at least 1.6 wide and grows with mEscala4X. The mark is a
                // polyline at fixed fractions of the box size.
                using (Pen marca = new Pen(Color.White, Math.Max(1.6f, 1.6f * mEscala4X)))
                {
                    marca.StartCap = LineCap.Round;
                    marca.EndCap = LineCap.Round;
                    marca.LineJoin = LineJoin.Round;
                    e.Graphics.DrawLines(marca, new PointF[]
                    {
                        new PointF(caixa.Left + tamanho * 0.25f, caixa.Top + tamanho * 0.52f),
                        new PointF(caixa.Left + tamanho * 0.43f, caixa.Top + tamanho * 0.7f),
                        new PointF(caixa.Left + tamanho * 0.76f, caixa.Top + tamanho * 0.32f)
                    });
                }
            }
            e.Graphics.Restore(estado);
            // Argument-less actions show the "executar" text instead of Yes or No.
            string texto = p.AcaoSemArgumento ? Texto4X("executar") : LanguageManager.T(marcada ? "ConfigDispositivo_Sim" : "ConfigDispositivo_Nao");
            Color cor = selecionada ? e.CellStyle.SelectionForeColor : Tema4X.Texto;
            int x = caixa.Right + E4X(8);
            EscreverTexto4X(e.Graphics, texto, mFonteTexto4X, cor, x, e.CellBounds.Top, e.CellBounds.Right - x, e.CellBounds.Height - 1);
        }

        private string TituloParametros4X()
        {
            return tabParametros.Text;
        }

        /// <summary>
        /// Draws the title, then a count pill whose width is added to x. An accent underline runs
        /// from the margin to 10 units past the pill. The count is 0 while _gridParametros is null.
        /// </summary>
        private void DesenharCabecalhoParametros4X(object sender, PaintEventArgs e)
        {
            try
            {
                Graphics g = e.Graphics;
                int altura = mCabecalhoParametros4X.Height;
                DesenharLinhaDeBaixo4X(sender, e);
                int margem = E4X(11);
                int x = margem + E4X(10);
                x += EscreverTexto4X(g, TituloParametros4X(), mFonteAba4X, Tema4X.Texto, x, 0, mCabecalhoParametros4X.Width, altura - 2) + E4X(8);
                int total = _gridParametros == null ? 0 : _gridParametros.Total;
                x += DesenharContagem4X(g, total.ToString("N0", CultureInfo.CurrentCulture), x, altura / 2 - 1, V4X_ACENTO_CLARO, Tema4X.Acento);
                using (SolidBrush sublinhado = new SolidBrush(Tema4X.Acento))
                {
                    g.FillRectangle(sublinhado, margem, altura - E4X(2), x + E4X(10) - margem, E4X(2));
                }
                string aviso = Texto4X("pedeConfirmacao");
                int larguraAviso = MedirTexto4X(g, aviso, mFonteTexto4X).Width;
                int xAviso = mCabecalhoParametros4X.Width - E4X(13) - larguraAviso;
                // The right-aligned confirmation notice and its icon are drawn only if the icon's
                // left edge stays more than 20 units past the pill. On narrow headers the notice
                // is left out entirely.
                if (xAviso - mIconeAlerta4X.Width > x + E4X(20))
                {
                    EscreverTexto4X(g, aviso, mFonteTexto4X, Tema4X.Texto2, xAviso, 0, larguraAviso, altura - 2);
                    g.DrawImage(mIconeAlerta4X, xAviso - mIconeAlerta4X.Width - E4X(6), (altura - 2 - mIconeAlerta4X.Height) / 2, mIconeAlerta4X.Width, mIconeAlerta4X.Height);
                }
            }
            catch (Exception erro)
            {
                ErroHelper.Registrar(erro, "frmConfiguracaoReader.DesenharCabecalhoParametros4X");
            }
        }

        /// <summary>
        /// Falls back to the first selected row when there is no current row. The result is null
        /// when there is no row or when the row is a group row.
        /// </summary>
        private ParametroCatalogo ParametroSelecionado4X()
        {
            DataGridViewRow linha = dgvParametros.CurrentRow;
            if (linha == null && dgvParametros.SelectedRows.Count > 0)
            {
                linha = dgvParametros.SelectedRows[0];
            }
            return linha != null ? linha.Tag as ParametroCatalogo : null;
        }

        /// <summary>
        /// Acts only while the description line is shown. The tooltip holds the full description,
        /// which may be cut off on the line, and is empty when nothing is selected.
        /// </summary>
        private void AtualizarDescricao4X()
        {
            if (!mDescricaoEscondida4X || mDica4X == null)
            {
                return;
            }
            ParametroCatalogo parametro = ParametroSelecionado4X();
            mDica4X.SetToolTip(mLinhaDescricao4X, parametro == null ? string.Empty : parametro.Descricao);
            mLinhaDescricao4X.Invalidate();
        }

        private void DesenharDescricao4X(object sender, PaintEventArgs e)
        {
            try
            {
                Graphics g = e.Graphics;
                using (Pen borda = new Pen(Tema4X.Borda))
                {
                    g.DrawLine(borda, 0, 0, mLinhaDescricao4X.Width, 0);
                }
                ParametroCatalogo parametro = ParametroSelecionado4X();
                if (parametro == null)
                {
                    return;
                }
                int x = E4X(14);
                int limite = mLinhaDescricao4X.Width - E4X(10);
                // The name can take at most half of the available width. The description gets the
                // rest, starting 8 units after the name.
                x += EscreverTexto4X(g, parametro.Nome, mFonteNegrito4X, Tema4X.Texto, x, 1, (limite - x) / 2, mLinhaDescricao4X.Height - 1) + E4X(8);
                EscreverTexto4X(g, parametro.Descricao, mFontePequena4X, Tema4X.Texto2, x, 1, limite - x, mLinhaDescricao4X.Height - 1);
            }
            catch (Exception erro)
            {
                ErroHelper.Registrar(erro, "frmConfiguracaoReader.DesenharDescricao4X");
            }
        }

        private void DesenharRodapeParametros4X(object sender, PaintEventArgs e)
        {
            try
            {
                Graphics g = e.Graphics;
                int altura = mRodapeParametros4X.Height;
                using (Pen borda = new Pen(Tema4X.Borda))
                {
                    g.DrawLine(borda, 0, 0, mRodapeParametros4X.Width, 0);
                }
                // The legends are laid out from right to left. Each call returns its left edge,
                // and 14 units are subtracted to make the next legend's right edge.
                int direita = mRodapeParametros4X.Width - E4X(14);
                direita = DesenharLegenda4X(g, Texto4X("legendaRecusado"), Color.FromArgb(255, 180, 180), direita, altura) - E4X(14);
                direita = DesenharLegenda4X(g, Texto4X("legendaConfirmado"), Color.FromArgb(223, 242, 223), direita, altura) - E4X(14);
                direita = DesenharLegenda4X(g, Texto4X("legendaAlterado"), Color.FromArgb(255, 244, 194), direita, altura) - E4X(14);
                // The totals on the left are drawn only after _catalogo is loaded. They are
                // clipped at direita so they never overlap the legends.
                if (_catalogo == null)
                {
                    return;
                }
                int x = E4X(14);
                string total = string.Format(CultureInfo.CurrentCulture, Texto4X("rodapeTotal"), _gridParametros.Total, mLinhasGrupo4X.Count);
                x += EscreverTexto4X(g, total, mFontePequena4X, Tema4X.Texto2, x, 1, direita - x, altura - 1) + E4X(16);
                if (mTotalAlterados4X > 0)
                {
                    EscreverTexto4X(g, TextoPlural4X("naoEnviadoUm", "naoEnviadoVarios", mTotalAlterados4X), mFonteNegrito4X, V4X_TEXTO_AVISO, x, 1, direita - x, altura - 1);
                }
            }
            catch (Exception erro)
            {
                ErroHelper.Registrar(erro, "frmConfiguracaoReader.DesenharRodapeParametros4X");
            }
        }

        /// <summary>
        /// Places the text so it ends at direita. The color swatch goes 6 units to the left of the
        /// text and gets a slightly darker border. Example: with direita 600 and a text width of
        /// 80, the text starts at 520 and the swatch ends 6 units before that. The swatch's left
        /// edge is returned so legends can be chained.
        /// </summary>
        private int DesenharLegenda4X(Graphics g, string texto, Color cor, int direita, int altura)
        {
            int largura = MedirTexto4X(g, texto, mFontePequena4X).Width;
            int x = direita - largura;
            EscreverTexto4X(g, texto, mFontePequena4X, Tema4X.Texto2, x, 1, largura, altura - 1);
            int tamanho = E4X(10);
            Rectangle amostra = new Rectangle(x - E4X(6) - tamanho, (altura - tamanho) / 2, tamanho, tamanho);
            using (SolidBrush fundo = new SolidBrush(cor))
            using (Pen borda = new Pen(ControlPaint.Dark(cor, 0.05f)))
            {
                g.FillRectangle(fundo, amostra);
                g.DrawRectangle(borda, amostra.X, amostra.Y, amostra.Width - 1, amostra.Height - 1);
            }
            return amostra.Left;
        }

        /// <summary>
        /// Refreshes the search hint, the counts and the search layout, then repaints the
        /// description line and the grid so the new texts show.
        /// </summary>
        private void AtualizarTextosParametros4X()
        {
            AplicarDica4X(txt_frmConfiguracaoReader_buscar, "buscarParametros");
            AtualizarContagensParametros4X();
            DisporBuscaParametros4X();
            mLinhaDescricao4X.Invalidate();
            dgvParametros.Invalidate();
        }

        #endregion

        #region Aba recebendo

        /// <summary>
        /// Builds the panels of the tab before ordering and wiring them. The lateral open state is
        /// applied last, after all the controls it affects exist.
        /// </summary>
        private void EstilizarRecebendo4X()
        {
            mIconeLupaRecebendo4X = Icone4X("pesquisar", 16, Tema4X.Texto2, Tema4X.Fundo);
            CriarTira4X();
            CriarCabecalhoRecebendo4X();
            CriarFaixasRecebendo4X();
            EstilizarBuscaRecebendo4X();
            EstilizarGradeRecebendo4X();
            OrdenarPainelRecebendo4X();
            LigarRecebendo4X();
            LigarDivisoria4X();
            LigarAvisoSimulada4X();
            AplicarEstadoLateral4X(LerLateralAberta4X());
        }

        /// <summary>
        /// The strip fills mLateral4X and is brought to the front of it. A click on it opens the
        /// lateral panel.
        /// </summary>
        private void CriarTira4X()
        {
            mTira4X = NovoPainel4X("pnlTiraRecebendo4X", Tema4X.Fundo, DockStyle.Fill);
            mTira4X.Cursor = Cursors.Hand;
            mTira4X.Paint += DesenharTira4X;
            mTira4X.MouseClick += (s, e) => AlternarLateral4X(true);
            mLateral4X.Controls.Add(mTira4X);
            mTira4X.BringToFront();
        }

        /// <summary>
        /// The hand cursor shows only over the rectangle stored in mAreaSetaRecebendo4X. The rest
        /// of the header uses the default cursor.
        /// </summary>
        private void CriarCabecalhoRecebendo4X()
        {
            mCabecalhoRecebendo4X = NovoPainel4X("pnlCabecalhoRecebendo4X", Tema4X.Fundo, DockStyle.Top);
            mCabecalhoRecebendo4X.Height = E4X(36);
            mCabecalhoRecebendo4X.Paint += DesenharCabecalhoRecebendo4X;
            mCabecalhoRecebendo4X.MouseClick += AoClicarCabecalhoRecebendo4X;
            mCabecalhoRecebendo4X.MouseMove += (s, e) => mCabecalhoRecebendo4X.Cursor = mAreaSetaRecebendo4X.Contains(e.Location) ? Cursors.Hand : Cursors.Default;
            mPainelRecebendo4X.Controls.Add(mCabecalhoRecebendo4X);
        }

        private void CriarFaixasRecebendo4X()
        {
            // The simulation warning band starts hidden.
            mAvisoSimulada4X = NovoPainel4X("pnlAvisoSimulada4X", V4X_FUNDO_AVISO, DockStyle.Top);
            mAvisoSimulada4X.Height = E4X(27);
            mAvisoSimulada4X.Visible = false;
            mAvisoSimulada4X.Paint += DesenharAvisoSimulada4X;
            mPainelRecebendo4X.Controls.Add(mAvisoSimulada4X);
            mFaixaFiltros4X = NovoPainel4X("pnlFiltrosRecebendo4X", Tema4X.Fundo, DockStyle.Top);
            mFaixaFiltros4X.Height = E4X(38);
            mFaixaFiltros4X.Paint += DesenharFaixaFiltros4X;
            mFaixaFiltros4X.MouseClick += AoClicarFaixaFiltros4X;
            // The cursor is a hand only over mAreaLupa4X. The strip is laid out again whenever its
            // size changes.
            mFaixaFiltros4X.MouseMove += (s, e) => mFaixaFiltros4X.Cursor = mAreaLupa4X.Contains(e.Location) ? Cursors.Hand : Cursors.Default;
            mFaixaFiltros4X.Resize += (s, e) => DisporFaixaFiltros4X();
            mPilulasRecebendo4X = new LANLENOR.Class.FaixaPilulas4X(mEscala4X) { Name = "pilulasRecebendo4X" };
            mPilulasRecebendo4X.PilulaAcionada += AoAcionarPilulaRecebendo4X;
            mFaixaFiltros4X.Controls.Add(mPilulasRecebendo4X);
            mPainelRecebendo4X.Controls.Add(mFaixaFiltros4X);
        }

        /// <summary>
        /// Styles the search panel and hides it, along with the category combo box. The hint is
        /// applied once the text box handle exists, and the layout is updated on each resize.
        /// </summary>
        private void EstilizarBuscaRecebendo4X()
        {
            AtivarBufferDuplo4X(pnlFiltroRecebendo);
            pnlFiltroRecebendo.BackColor = Tema4X.Fundo;
            pnlFiltroRecebendo.Height = E4X(38);
            pnlFiltroRecebendo.Paint += DesenharLinhaDeBaixo4X;
            mMolduraBuscaRecebendo4X = Guardar4X(new MolduraCampos4X(pnlFiltroRecebendo, mEscala4X));
            mMolduraBuscaRecebendo4X.Registrar(txt_frmConfiguracaoReader_buscarRecebendo, mIconeBusca4X, V4X_ATALHO_BUSCA);
            cboCategoriaRecebendo.Visible = false;
            txt_frmConfiguracaoReader_buscarRecebendo.HandleCreated += (s, e) => AplicarDica4X(txt_frmConfiguracaoReader_buscarRecebendo, "buscarRecebendo");
            pnlFiltroRecebendo.Resize += (s, e) => DisporBuscaRecebendo4X();
            pnlFiltroRecebendo.Visible = false;
            DisporBuscaRecebendo4X();
        }

        /// <summary>
        /// Returns early if the frame has not been built or the panel has no width yet. Otherwise
        /// the box starts at 11, is centered vertically above the bottom line, and fills the width
        /// minus both margins, but is never narrower than E4X(80).
        /// </summary>
        private void DisporBuscaRecebendo4X()
        {
            if (mMolduraBuscaRecebendo4X == null || pnlFiltroRecebendo.ClientSize.Width <= 0)
            {
                return;
            }
            int x = E4X(11);
            int altura = E4X(26);
            mMolduraBuscaRecebendo4X.DefinirArea(txt_frmConfiguracaoReader_buscarRecebendo,
                new Rectangle(x, (pnlFiltroRecebendo.ClientSize.Height - 1 - altura) / 2,
                    Math.Max(E4X(80), pnlFiltroRecebendo.ClientSize.Width - x * 2), altura));
        }

        #endregion
    }
}
