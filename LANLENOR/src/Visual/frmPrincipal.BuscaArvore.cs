/*
 * Drives the main form's quick search, its navigation tree and its update card. Typing in
 * mTxtBusca4X refreshes the search index, queries mIndice4X and shows the matches in a floating
 * panel under the box; arrow keys, Enter and mouse clicks then open the chosen entry through
 * AbrirItem4X. The tree is rebuilt from the same index: each entry's chain of owning
 * ToolStripMenuItems becomes nested group nodes with the entry as a leaf, and open groups and the
 * selection are kept across rebuilds by node Name. mImagensArvore4X is shared by the tree and the
 * result list, with keys "i:" for entries and "g:" for groups. Favorites are pinned from the
 * tree's context menu and opened with Ctrl+1 to Ctrl+9, and the update card appears once
 * AtualizacaoAgendador has a ready version and leads into a confirm-and-restart flow.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Net.Sockets;
using LANLENOR.Class;
using LANLENOR;

namespace LANLENOR.Visual
{
    public partial class frmPrincipal : Form, IFormularioTraduzivel
    {
        /// <summary>
        /// Looks up the index entry keyed by tsmiRevisaoAprovacao's Name and opens it, so nothing
        /// happens when the index holds no such entry.
        /// </summary>
        private void AbrirAprovacao4X()
        {
            ItemBuscaSistema item = LocalizarItem4X(tsmiRevisaoAprovacao.Name);
            if (item != null)
            {
                AbrirItem4X(item.Item);
            }
        }
        private void AoMudarBusca4X(object sender, EventArgs e)
        {
            try
            {
                // Trimming makes a query of only spaces count as empty, which hides the panel
                // instead of searching.
                string consulta = mTxtBusca4X.Text.Trim();
                if (consulta.Length == 0)
                {
                    OcultarResultadosBusca4X();
                    return;
                }

                // The index is refreshed before every query, so the search sees the menus as they
                // are now; the returned flag is not needed here.
                ReconstruirIndice4X(false);
                List<ItemBuscaSistema> resultados = IndiceBuscaSistema.Buscar(consulta, mIndice4X, 8);
                MostrarResultadosBusca4X(resultados);
            }
            catch (Exception ex)
            {
                // Errors are only logged, so a failing search never interrupts typing.
                ErroHelper.Registrar(ex, "frmPrincipal.AoMudarBusca4X");
            }
        }

        private void MostrarResultadosBusca4X(List<ItemBuscaSistema> resultados)
        {
            mLstBusca4X.BeginUpdate();
            mLstBusca4X.Items.Clear();
            // With no matches a plain string is added as a placeholder. Other methods tell it
            // apart from real results by checking for ItemBuscaSistema, so it can never be moved
            // to or opened.
            if (resultados.Count == 0)
            {
                mLstBusca4X.Items.Add(TextoPrincipal4X("nenhumResultado"));
            }
            else
            {
                foreach (ItemBuscaSistema resultado in resultados)
                {
                    mLstBusca4X.Items.Add(resultado);
                }
                // The first result is preselected so that Enter opens it at once.
                mLstBusca4X.SelectedIndex = 0;
            }
            mLstBusca4X.EndUpdate();

            // The box's top-left corner is mapped to screen coordinates and back into this form's
            // client coordinates, so the panel lands under the box even when the box sits inside
            // nested containers.
            Point posicao = this.PointToClient(mPnlBusca4X.PointToScreen(Point.Empty));
            // The height fits every row plus 2 pixels; for example 8 results at an ItemHeight of
            // 30 give 8 * 30 + 2 = 242, and the placeholder alone gives one row.
            int alturaMaxima = (mLstBusca4X.Items.Count * mLstBusca4X.ItemHeight) + 2;
            // The panel sits 4 pixels below the box and has the fixed width
            // V4X_LARGURA_RESULTADOS, whatever the box's own width.
            mPnlResultados4X.Bounds = new Rectangle(posicao.X, posicao.Y + mPnlBusca4X.Height + 4, V4X_LARGURA_RESULTADOS, alturaMaxima);
            mPnlResultados4X.Visible = true;
            // Keeps the panel drawn above any sibling controls it overlaps.
            mPnlResultados4X.BringToFront();
        }

        private void OcultarResultadosBusca4X()
        {
            // The null check lets this run before the results panel has been created.
            if (mPnlResultados4X != null)
            {
                mPnlResultados4X.Visible = false;
            }
        }

        private void AoTeclarBusca4X(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Down || e.KeyCode == Keys.Up)
            {
                // Down moves one row forward and Up one row back. SuppressKeyPress keeps the key
                // from also reaching the text box.
                MoverSelecaoBusca4X(e.KeyCode == Keys.Down ? 1 : -1);
                e.SuppressKeyPress = true;
            }
            else if (e.KeyCode == Keys.Enter)
            {
                AbrirResultadoSelecionado4X();
                e.SuppressKeyPress = true;
            }
            else if (e.KeyCode == Keys.Escape)
            {
                // Escape empties the query and hides the panel.
                mTxtBusca4X.Clear();
                OcultarResultadosBusca4X();
                e.SuppressKeyPress = true;
            }
        }

        private void MoverSelecaoBusca4X(int passo)
        {
            // Nothing to move when the panel is hidden, the list is empty, or the list holds only
            // the placeholder string.
            if (!mPnlResultados4X.Visible || mLstBusca4X.Items.Count == 0 || !(mLstBusca4X.Items[0] is ItemBuscaSistema))
            {
                return;
            }

            int proximo = mLstBusca4X.SelectedIndex + passo;
            // The new index is clamped to 0 through Count - 1: with 5 results at index 4, Down
            // gives 5 and is held at 4, and Up at 0 gives -1 and is held at 0.
            mLstBusca4X.SelectedIndex = Math.Max(0, Math.Min(mLstBusca4X.Items.Count - 1, proximo));
        }

        private void AbrirResultadoSelecionado4X()
        {
            // Ignored while the panel is hidden, so stale list rows cannot be opened.
            if (!mPnlResultados4X.Visible)
            {
                return;
            }

            // The as-cast yields null for the placeholder string, so that row never opens.
            ItemBuscaSistema item = mLstBusca4X.SelectedItem as ItemBuscaSistema;
            if (item != null)
            {
                mTxtBusca4X.Clear();
                AbrirItem4X(item.Item);
            }
        }

        private void AoClicarResultadoBusca4X(object sender, MouseEventArgs e)
        {
            // IndexFromPoint returns -1 when the click falls below the last row, and such clicks
            // are ignored.
            int indice = mLstBusca4X.IndexFromPoint(e.Location);
            if (indice < 0)
            {
                return;
            }

            mLstBusca4X.SelectedIndex = indice;
            AbrirResultadoSelecionado4X();
        }

        private void AoSairDaBusca4X(object sender, EventArgs e)
        {
            // Repaints the box so its border drops the focused accent color, because
            // DesenharCaixaBusca4X reads Focused.
            mPnlBusca4X.Invalidate();
            // The check is deferred. While Leave is running, the control that takes focus is not
            // yet focused, so an immediate check would hide the panel before a click on a result
            // could be handled.
            this.BeginInvoke(new Action(delegate()
            {
                if (!mTxtBusca4X.Focused && !mLstBusca4X.Focused)
                {
                    OcultarResultadosBusca4X();
                }
            }));
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // These shortcuts apply only while mVisual4XAplicado is set and the search box exists;
            // every other key goes straight to the base class.
            if (mVisual4XAplicado && mTxtBusca4X != null)
            {
                // Ctrl+K focuses the box and selects its text, so typing replaces the previous
                // query.
                if (keyData == (Keys.Control | Keys.K))
                {
                    mTxtBusca4X.Focus();
                    mTxtBusca4X.SelectAll();
                    return true;
                }

                Keys tecla = keyData & Keys.KeyCode;
                // Only Ctrl alone (no Shift or Alt) with a digit from 1 to 9 counts, and Ctrl+3
                // maps to position 2. When AbrirFavorito4X returns false, the key falls through to
                // the base handling.
                if ((keyData & Keys.Modifiers) == Keys.Control && tecla >= Keys.D1 && tecla <= Keys.D9 && AbrirFavorito4X((int)(tecla - Keys.D1)))
                {
                    return true;
                }
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        private void AoTrocarIdiomaPrincipal4X(object sender, EventArgs e)
        {
            // The language event is removed only in AoFechar, so a late notification can still
            // reach a disposed form and is dropped here.
            if (this.IsDisposed)
            {
                return;
            }
            VisualPrincipal4X_AtualizarTextos();
        }

        private void AoAtivarPrincipal4X(object sender, EventArgs e)
        {
            try
            {
                // The local panels are refreshed only when ReconstruirIndice4X reports true, and
                // any error is logged.
                if (ReconstruirIndice4X(false))
                {
                    AtualizarPaineisLocais4X();
                }
            }
            catch (Exception ex)
            {
                ErroHelper.Registrar(ex, "frmPrincipal.AoAtivarPrincipal4X");
            }
        }

        private void AoMudarAtualizacao4X(object sender, EventArgs e)
        {
            // BeginInvoke needs a window handle and throws InvalidOperationException without one,
            // so events arriving before the handle exists or after disposal are dropped.
            if (this.IsDisposed || !this.IsHandleCreated)
            {
                return;
            }

            // Marshals the refresh of the card and the notices panel onto the form's UI thread and
            // runs it after the current message.
            this.BeginInvoke(new Action(delegate()
            {
                AtualizarCartaoAtualizacao4X();
                AtualizarPainelAvisos4X();
            }));
        }

        private void AoDescartarPrincipal4X(object sender, EventArgs e)
        {
            try
            {
                // Disposes menuStrip1 and the four labels explicitly. Any exception is logged, so
                // it does not escape the Disposed event.
                menuStrip1.Dispose();
                lblRecebeMensagem.Dispose();
                lblip.Dispose();
                lblPorta.Dispose();
                lblVersaoSoftware.Dispose();
            }
            catch (Exception ex)
            {
                ErroHelper.Registrar(ex, "frmPrincipal.AoDescartarPrincipal4X");
            }
        }

        private void AoFecharPrincipal4X(object sender, FormClosedEventArgs e)
        {
            // These are static events. Unsubscribing stops them from keeping this form alive or
            // calling its handlers after it has closed.
            LanguageManager.IdiomaAlterado -= AoTrocarIdiomaPrincipal4X;
            AtualizacaoAgendador.AtualizacaoPronta -= AoMudarAtualizacao4X;
            // The same handler serves both update events, because each one only repaints the card
            // and the notices panel.
            AtualizacaoAgendador.DownloadIniciado -= AoMudarAtualizacao4X;
        }

        private void DesenharBarraFerramentas4X(object sender, PaintEventArgs e)
        {
            try
            {
                using (Pen linha = new Pen(Tema4X.Borda))
                {
                    // Draws a one-pixel bottom border on the last row of the toolbar (Height - 1).
                    e.Graphics.DrawLine(linha, 0, mPnlFerramentas4X.Height - 1, mPnlFerramentas4X.Width, mPnlFerramentas4X.Height - 1);
                }

                Marca4X.Desenhar(e.Graphics, 18f, 11f, 38f, Tema4X.Texto, Tema4X.Acento);
            }
            catch (Exception ex)
            {
                ErroHelper.Registrar(ex, "frmPrincipal.DesenharBarraFerramentas4X");
            }
        }

        private void DesenharCaixaBusca4X(object sender, PaintEventArgs e)
        {
            try
            {
                Graphics graficos = e.Graphics;
                // One pixel is taken off the width and height so the right and bottom strokes stay
                // inside the panel.
                Rectangle bruta = new Rectangle(0, 0, mPnlBusca4X.Width - 1, mPnlBusca4X.Height - 1);
                bool focado = mTxtBusca4X.Focused;
                graficos.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                // The rounded outline uses a corner radius of 4. While the text box has focus it
                // is drawn 1.5 pixels wide in the accent color, otherwise 1 pixel wide in the
                // field border color.
                using (System.Drawing.Drawing2D.GraphicsPath arc = RetanguloArredondadoPrincipal4X(bruta, 4))
                using (Pen bordaCaixa = new Pen(focado ? Tema4X.Acento : Tema4X.BordaCampo, focado ? 1.5f : 1f))
                {
                    graficos.DrawPath(bordaCaixa, arc);
                }
                // Antialiasing is turned back off after the outline, so the icon and hint text are
                // drawn with default smoothing.
                graficos.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.Default;

                int tamanho = 16;
                // The 16-pixel magnifier is centered vertically: a 32-pixel-high box gives y = (32
                // - 16) / 2 = 8.
                graficos.DrawImage(mIconeLupa4X, 8, (mPnlBusca4X.Height - tamanho) / 2, tamanho, tamanho);

                // The shortcut hint is right-aligned in a 46-pixel slot that runs from Right - 52
                // to Right - 6, leaving 6 pixels before the border.
                TextRenderer.DrawText(graficos, "Ctrl+K", mFontePequena4X,
                    new Rectangle(bruta.Right - 52, 0, 46, bruta.Height),
                    Tema4X.Texto3, TextFormatFlags.Right | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
            }
            catch (Exception ex)
            {
                ErroHelper.Registrar(ex, "frmPrincipal.DesenharCaixaBusca4X");
            }
        }

        private void DesenharResultadoBusca4X(object sender, DrawItemEventArgs e)
        {
            // Index is -1 when the list asks to paint with no item, and there is nothing to draw
            // then.
            if (e.Index < 0)
            {
                return;
            }

            try
            {
                Graphics graficos = e.Graphics;
                bool selecionado = (e.State & DrawItemState.Selected) != 0;
                ItemBuscaSistema resultado = mLstBusca4X.Items[e.Index] as ItemBuscaSistema;
                // The selection highlight is used only for real results, so the placeholder keeps
                // the normal background even when it is selected.
                using (SolidBrush fundo = new SolidBrush(selecionado && resultado != null ? Color.FromArgb(239, 235, 255) : Tema4X.Fundo))
                {
                    graficos.FillRectangle(fundo, e.Bounds);
                }

                // The placeholder is drawn in the dim text color, inset 12 pixels on each side.
                if (resultado == null)
                {
                    TextRenderer.DrawText(graficos, Convert.ToString(mLstBusca4X.Items[e.Index]), mFonteTexto4X,
                        new Rectangle(e.Bounds.Left + 12, e.Bounds.Top, e.Bounds.Width - 24, e.Bounds.Height),
                        Tema4X.Texto3, TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
                    return;
                }

                // The key "i:" + Name matches the keys that AdicionarFolha4X adds while building
                // the tree, so a result shows an icon only if its leaf icon made it into the
                // shared list.
                int indiceIcone = resultado.Item == null ? -1 : mImagensArvore4X.Images.IndexOfKey("i:" + resultado.Item.Name);
                if (indiceIcone >= 0)
                {
                    mImagensArvore4X.Draw(graficos, e.Bounds.Left + 10, e.Bounds.Top + (e.Bounds.Height - 16) / 2, indiceIcone);
                }

                // The path column is at most 260 pixels wide or half the row: a 600-pixel row
                // gives 260 and a 400-pixel row gives 200.
                int larguraCaminho = Math.Min(260, e.Bounds.Width / 2);
                // The title starts at 34 pixels, just past the 16-pixel icon drawn at 10, and
                // stops 12 pixels before the path column; a 600-pixel row gives 600 - 34 - 260 -
                // 12 = 294.
                TextRenderer.DrawText(graficos, resultado.Texto, selecionado ? mFonteNegrito4X : mFonteTexto4X,
                    new Rectangle(e.Bounds.Left + 34, e.Bounds.Top, e.Bounds.Width - 34 - larguraCaminho - 12, e.Bounds.Height),
                    selecionado ? Tema4X.Acento : Tema4X.Texto,
                    TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
                // The path is right-aligned 12 pixels from the row's right edge and cut with an
                // ellipsis when too long.
                TextRenderer.DrawText(graficos, CaminhoLegivel4X(resultado), mFontePequena4X,
                    new Rectangle(e.Bounds.Right - larguraCaminho - 12, e.Bounds.Top, larguraCaminho, e.Bounds.Height),
                    Tema4X.Texto3, TextFormatFlags.EndEllipsis | TextFormatFlags.Right | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
            }
            catch (Exception ex)
            {
                ErroHelper.Registrar(ex, "frmPrincipal.DesenharResultadoBusca4X");
            }
        }

        /// <summary>
        /// Caminho exibido na busca, ou 'sessao' quando o item nao tem caminho.
        /// </summary>
        private string CaminhoLegivel4X(ItemBuscaSistema item)
        {
            if (!string.IsNullOrEmpty(item.Caminho))
            {
                return item.Caminho;
            }
            return TextoPrincipal4X("sessao");
        }

        /// <summary>
        /// Builds a closed outline from four quarter arcs, clockwise from the top-left corner (180,
        /// 270, 0, 90 degrees); GraphicsPath joins the arcs with straight edges. A radius of 4
        /// gives 8-pixel arc boxes, and the caller owns and disposes the path.
        /// </summary>
        private static System.Drawing.Drawing2D.GraphicsPath RetanguloArredondadoPrincipal4X(Rectangle area, int raio)
        {
            int diametro = raio * 2;
            System.Drawing.Drawing2D.GraphicsPath caminho = new System.Drawing.Drawing2D.GraphicsPath();
            caminho.AddArc(area.Left, area.Top, diametro, diametro, 180, 90);
            caminho.AddArc(area.Right - diametro, area.Top, diametro, diametro, 270, 90);
            caminho.AddArc(area.Right - diametro, area.Bottom - diametro, diametro, diametro, 0, 90);
            caminho.AddArc(area.Left, area.Bottom - diametro, diametro, diametro, 90, 90);
            caminho.CloseFigure();
            return caminho;
        }

        private string TempoRelativo4X(DateTime quando)
        {
            TimeSpan diferenca = DateTime.Now - quando;
            // Anything under a minute reads as "now". This includes times in the future, whose
            // difference is negative.
            if (diferenca.TotalMinutes < 1)
            {
                return TextoPrincipal4X("agora");
            }
            if (diferenca.TotalMinutes < 60)
            {
                // Minutes are truncated, so 45.9 minutes shows as 45.
                return String.Format(TextoPrincipal4X("haMin"), (int)diferenca.TotalMinutes);
            }
            if (quando.Date == DateTime.Today)
            {
                // Same-day times an hour or more old show whole hours, truncated: 3 h 50 min gives
                // 3.
                return String.Format(TextoPrincipal4X("haHoras"), (int)diferenca.TotalHours);
            }
            // A time from the previous calendar day shows as "yesterday" even if it is only two
            // hours old, for example 22:30 seen at 00:30.
            if (quando.Date == DateTime.Today.AddDays(-1))
            {
                return TextoPrincipal4X("ontem");
            }
            // Older times show only day and month, with no year.
            return quando.ToString("dd/MM");
        }

        /// <summary>
        /// Creates the tree panel, the shared image list, the tree, the update card and the tree's
        /// context menu, and wires their handlers. The panel still has to be placed on the form by
        /// the caller.
        /// </summary>
        private void CriarArvore4X()
        {
            mPnlArvore4X = new Panel();
            mPnlArvore4X.Name = "pnlArvore4X";
            mPnlArvore4X.Dock = DockStyle.Left;
            mPnlArvore4X.Width = V4X_LARGURA_ARVORE;
            mPnlArvore4X.BackColor = Tema4X.Janela;
            mPnlArvore4X.Padding = new Padding(4, 8, 5, 0);
            mPnlArvore4X.Paint += DesenharBordaArvore4X;

            // One 32-bit, 16x16 image list serves both the tree nodes and the search result rows.
            mImagensArvore4X = new ImageList();
            mImagensArvore4X.ColorDepth = ColorDepth.Depth32Bit;
            mImagensArvore4X.ImageSize = new System.Drawing.Size(16, 16);

            mArvore4X = new ArvoreNavegacao4X();
            mArvore4X.Name = "arvore4X";
            mArvore4X.Dock = DockStyle.Fill;
            mArvore4X.BorderStyle = BorderStyle.None;
            mArvore4X.BackColor = Tema4X.Janela;
            mArvore4X.ForeColor = Tema4X.Texto;
            // DesenharNoArvore4X paints each whole node, which is why lines and plus/minus glyphs
            // are switched off.
            mArvore4X.DrawMode = TreeViewDrawMode.OwnerDrawAll;
            mArvore4X.ItemHeight = 30;
            mArvore4X.FullRowSelect = true;
            // HideSelection is off, so the selected node stays highlighted when focus moves to the
            // search box or an opened screen.
            mArvore4X.HideSelection = false;
            mArvore4X.ShowLines = false;
            mArvore4X.ShowPlusMinus = false;
            mArvore4X.ShowRootLines = false;
            mArvore4X.HotTracking = true;
            mArvore4X.Indent = 16;
            mArvore4X.ImageList = mImagensArvore4X;
            mArvore4X.DrawNode += DesenharNoArvore4X;
            mArvore4X.NodeMouseClick += AoClicarNoArvore4X;
            mArvore4X.KeyDown += AoTeclarArvore4X;

            // The update card is docked at the bottom and stays hidden until
            // AtualizarCartaoAtualizacao4X finds a ready version.
            mCartaoAtualizacao4X = new Panel();
            mCartaoAtualizacao4X.Name = "pnlCartaoAtualizacao4X";
            mCartaoAtualizacao4X.Dock = DockStyle.Bottom;
            mCartaoAtualizacao4X.Height = 76;
            mCartaoAtualizacao4X.BackColor = Tema4X.Janela;
            mCartaoAtualizacao4X.Cursor = Cursors.Hand;
            mCartaoAtualizacao4X.Visible = false;
            mCartaoAtualizacao4X.Paint += DesenharCartaoAtualizacao4X;
            mCartaoAtualizacao4X.Click += delegate { ReiniciarParaAtualizar4X(); };

            // The context menu's only item; its text and Tag are set on each right-click in
            // AoClicarNoArvore4X.
            mItemFixar4X = new ToolStripMenuItem();
            mItemFixar4X.Click += AoFixarFavorito4X;
            mMenuArvore4X = new ContextMenuStrip();
            mMenuArvore4X.Items.Add(mItemFixar4X);
            // MenuLista4X styles the menu at the screen scale and supplies the pin icon. It is
            // disposed together with the form.
            Class.MenuLista4X listaArvore = new Class.MenuLista4X(mMenuArvore4X, Class.Estilo4X.EscalaDaTela());
            mItemFixar4X.Image = listaArvore.Icone("favoritos");
            this.Disposed += delegate { listaArvore.Dispose(); };

            // WinForms docks in reverse z-order, so the tree, added first, fills whatever space is
            // left after the card takes the bottom.
            mPnlArvore4X.Controls.Add(mArvore4X);
            mPnlArvore4X.Controls.Add(mCartaoAtualizacao4X);
        }

        private void ReconstruirArvore4X()
        {
            if (mArvore4X == null)
            {
                return;
            }

            // Open groups and the selection are saved by Name before the nodes are thrown away,
            // because the rebuilt nodes are new objects with the same names.
            HashSet<string> abertos = GuardarGruposAbertos4X();
            string selecionado = mArvore4X.SelectedNode != null ? mArvore4X.SelectedNode.Name : null;
            mArvore4X.BeginUpdate();
            try
            {
                mArvore4X.Nodes.Clear();
                // The images, leaf counts and root-group list are cleared together with the nodes,
                // since they all refer to or are keyed by the old nodes.
                mImagensArvore4X.Images.Clear();
                mContagemGrupos4X.Clear();
                mGruposRaiz4X.Clear();
                // The start node is always first and is named V4X_CHAVE_INICIO.
                AdicionarIcone4X("inicio", "inicio");
                TreeNode inicio = new TreeNode(TextoPrincipal4X("inicio"));
                inicio.Name = V4X_CHAVE_INICIO;
                inicio.ImageKey = inicio.SelectedImageKey = "inicio";
                mArvore4X.Nodes.Add(inicio);

                // Maps each menu ancestor to its group node for this rebuild only, so entries that
                // share a parent end up under a single group.
                Dictionary<ToolStripMenuItem, TreeNode> grupos = new Dictionary<ToolStripMenuItem, TreeNode>();
                foreach (ItemBuscaSistema item in mIndice4X)
                {
                    AdicionarFolha4X(item, grupos);
                }

                // Counts are taken only after every leaf has been placed, so each group total
                // includes all of its subgroups.
                foreach (TreeNode raiz in mArvore4X.Nodes)
                {
                    ContarFolhas4X(raiz);
                }
                RestaurarGruposAbertos4X(abertos);
                // Falls back to the start node when the previously selected node no longer exists.
                mArvore4X.SelectedNode = LocalizarNoPorNome4X(selecionado) ?? inicio;
            }
            finally
            {
                mArvore4X.EndUpdate();
            }
        }

        private TreeNode LocalizarNoPorNome4X(string nome)
        {
            if (string.IsNullOrEmpty(nome))
            {
                return null;
            }
            // Searches every depth; if names repeat, the first match in tree order wins.
            TreeNode[] encontrados = mArvore4X.Nodes.Find(nome, true);
            return encontrados.Length > 0 ? encontrados[0] : null;
        }

        private void AdicionarFolha4X(ItemBuscaSistema item, Dictionary<ToolStripMenuItem, TreeNode> grupos)
        {
            // Index entries without a menu item get no leaf.
            if (item.Item == null)
            {
                return;
            }
            List<ToolStripMenuItem> ancestrais = new List<ToolStripMenuItem>();
            // Walks OwnerItem upward and inserts each parent at the front, giving the root first;
            // for an entry under A > B the list is [A, B]. The walk stops at the first owner that
            // is not a ToolStripMenuItem.
            for (ToolStripMenuItem pai = item.Item.OwnerItem as ToolStripMenuItem; pai != null; pai = pai.OwnerItem as ToolStripMenuItem)
            {
                ancestrais.Insert(0, pai);
            }

            TreeNodeCollection cursor = mArvore4X.Nodes;
            foreach (ToolStripMenuItem antecessor in ancestrais)
            {
                TreeNode grupo;
                if (!grupos.TryGetValue(antecessor, out grupo))
                {
                    grupo = CriarNoGrupo4X(antecessor);
                    cursor.Add(grupo);
                    grupos[antecessor] = grupo;
                    // Only ancestors with no OwnerItem at all are recorded as root groups for
                    // SelecionarGrupoNaArvore4X.
                    if (antecessor.OwnerItem == null)
                    {
                        mGruposRaiz4X.Add(grupo);
                    }
                }
                cursor = grupo.Nodes;
            }

            // The leaf is named after the menu item, and its Tag holds the item so that clicks and
            // Enter can open it; ContarFolhas4X counts such nodes.
            TreeNode folha = new TreeNode(item.Texto);
            folha.Name = item.Item.Name;
            folha.Tag = item.Item;
            string chave = "i:" + item.Item.Name;
            // If the icon cannot be added, the leaf is left without an image key.
            if (AdicionarIcone4X(chave, IconeMenu4X(item.Item, "documento")))
            {
                folha.ImageKey = folha.SelectedImageKey = chave;
            }
            cursor.Add(folha);
        }

        /// <summary>Icone do menu pelo mapa de nomes, com o padrao quando nao houver.</summary>
        private static string IconeMenu4X(System.Windows.Forms.ToolStripMenuItem item, string padrao)
        {
            string id;
            // Uses the name-mapped icon only when the mapping exists and FamiliaIcones4X confirms
            // the id; otherwise the given default is returned.
            if (item != null && item.Name != null && Class.FamiliaIcones4X.IconesMenuPrincipal.TryGetValue(item.Name, out id) && Class.FamiliaIcones4X.Existe(id))
            {
                return id;
            }
            return padrao;
        }

        private bool AdicionarIcone4X(string chave, string idIcone)
        {
            // Skips creating an icon whose key is already present, which happens for every entry
            // after the first with the same name.
            if (mImagensArvore4X.Images.ContainsKey(chave))
            {
                return true;
            }
            return AdicionarImagem4X(chave, LANLENOR.Class.FamiliaIcones4X.Criar(idIcone, 16, null, Tema4X.Janela));
        }

        private TreeNode CriarNoGrupo4X(ToolStripMenuItem grupo)
        {
            TreeNode no = new TreeNode(RotuloGrupo4X(grupo));
            // The "g:" prefix keeps group node names and icon keys apart from leaves, whose node
            // names are the plain menu Name and whose icon keys use "i:".
            no.Name = "g:" + grupo.Name;
            no.Tag = grupo;
            string chave = "g:" + grupo.Name;
            if (AdicionarIcone4X(chave, IconeGrupo4X(grupo)))
            {
                no.ImageKey = no.SelectedImageKey = chave;
            }
            return no;
        }

        private string RotuloGrupo4X(ToolStripMenuItem grupo)
        {
            // Removes every '&' mnemonic marker; a label left empty falls back to the localized
            // "sessao" text.
            string texto = (grupo.Text ?? string.Empty).Replace("&", string.Empty).Trim();
            return texto.Length > 0 ? texto : TextoPrincipal4X("sessao");
        }

        private string IconeGrupo4X(ToolStripMenuItem grupo)
        {
            // A few top-level menus get fixed icons, matched by reference. Any other group uses
            // the name map and falls back to "pasta".
            if (object.ReferenceEquals(grupo, tsmiCadastroBase))
            {
                return "cadastros";
            }
            if (object.ReferenceEquals(grupo, tsmiConfiguracao))
            {
                return "configuracao";
            }
            if (object.ReferenceEquals(grupo, tsmiIdioma))
            {
                return "idioma";
            }
            if (object.ReferenceEquals(grupo, tsmiHelp))
            {
                return "ajuda";
            }
            if (object.ReferenceEquals(grupo, archivoToolStripMenuItem))
            {
                return "usuario-config";
            }
            return IconeMenu4X(grupo, "pasta");
        }

        private bool AdicionarImagem4X(string chave, Image imagem)
        {
            if (mImagensArvore4X.Images.ContainsKey(chave))
            {
                return true;
            }

            try
            {
                mImagensArvore4X.Images.Add(chave, imagem);
                return true;
            }
            catch (Exception ex)
            {
                ErroHelper.Registrar(ex, "frmPrincipal.AdicionarImagem4X");
                return false;
            }
        }

        /// <summary>
        /// Counts leaves bottom-up. A childless node counts as 1 only if its Tag is a
        /// ToolStripMenuItem, so the start node counts 0. Only nodes with children get a cached
        /// total; a group holding two leaves and a subgroup of three stores 5.
        /// </summary>
        private int ContarFolhas4X(TreeNode no)
        {
            if (no.Nodes.Count == 0)
            {
                return (no.Tag is ToolStripMenuItem) ? 1 : 0;
            }

            int total = 0;
            foreach (TreeNode filho in no.Nodes)
            {
                total += ContarFolhas4X(filho);
            }

            mContagemGrupos4X[no] = total;
            return total;
        }

        private HashSet<string> GuardarGruposAbertos4X()
        {
            HashSet<string> abertos = new HashSet<string>();
            GuardarAbertosRecursivo4X(mArvore4X.Nodes, abertos);
            return abertos;
        }

        /// <summary>
        /// Collects the names of expanded nodes at every depth, including groups nested inside
        /// collapsed ones.
        /// </summary>
        private static void GuardarAbertosRecursivo4X(TreeNodeCollection nos, HashSet<string> abertos)
        {
            foreach (TreeNode no in nos)
            {
                if (no.IsExpanded)
                {
                    abertos.Add(no.Name);
                }
                GuardarAbertosRecursivo4X(no.Nodes, abertos);
            }
        }

        private static void RestaurarAbertosRecursivo4X(TreeNodeCollection nos, HashSet<string> abertos)
        {
            foreach (TreeNode no in nos)
            {
                if (abertos.Contains(no.Name))
                {
                    no.Expand();
                }
                RestaurarAbertosRecursivo4X(no.Nodes, abertos);
            }
        }

        private void RestaurarGruposAbertos4X(HashSet<string> abertos)
        {
            RestaurarAbertosRecursivo4X(mArvore4X.Nodes, abertos);
        }

        /// <summary>
        /// Only root groups are searched, and the match is by reference on Tag; nothing happens if
        /// no root group matches.
        /// </summary>
        private void SelecionarGrupoNaArvore4X(ToolStripMenuItem grupo)
        {
            foreach (TreeNode raiz in mGruposRaiz4X)
            {
                if (raiz.Tag == grupo)
                {
                    raiz.Expand();
                    mArvore4X.SelectedNode = raiz;
                    raiz.EnsureVisible();
                    mArvore4X.Focus();
                    return;
                }
            }
        }

        private void AoClicarNoArvore4X(object sender, TreeNodeMouseClickEventArgs e)
        {
            try
            {
                // Selects the node on every click, including right-clicks, which a TreeView would
                // not select by itself.
                mArvore4X.SelectedNode = e.Node;
                ToolStripMenuItem itemAbrir = e.Node.Tag as ToolStripMenuItem;

                if (e.Button == MouseButtons.Right)
                {
                    // The pin menu appears only for leaves with a menu item that
                    // DeveRegistrarRecente4X accepts. Its text switches between pin and unpin
                    // according to the current favorite state.
                    if (itemAbrir != null && e.Node.Nodes.Count == 0 && DeveRegistrarRecente4X(itemAbrir))
                    {
                        mItemFixar4X.Text = mNavegacao4X.EhFavorito(itemAbrir.Name) ? TextoPrincipal4X("desafixar") : TextoPrincipal4X("fixar");
                        mItemFixar4X.Tag = itemAbrir;
                        mMenuArvore4X.Show(mArvore4X, e.Location);
                    }
                    return;
                }

                if (e.Node.Nodes.Count > 0)
                {
                    // A single click on a group toggles it open or closed.
                    e.Node.Toggle();
                }
                else if (itemAbrir != null)
                {
                    // Opening is deferred so the tree finishes handling the mouse click before the
                    // item opens.
                    this.BeginInvoke(new Action(delegate()
                    {
                        AbrirItem4X(itemAbrir);
                    }));
                }
            }
            catch (Exception ex)
            {
                ErroHelper.Registrar(ex, "frmPrincipal.AoClicarNoArvore4X");
            }
        }

        private void AoTeclarArvore4X(object sender, KeyEventArgs e)
        {
            TreeNode selecionado = mArvore4X.SelectedNode;
            // Only Return is handled here; every other key keeps its normal tree behavior.
            if (e.KeyCode != Keys.Return || selecionado == null)
            {
                return;
            }

            e.SuppressKeyPress = true;
            if (selecionado.Nodes.Count > 0)
            {
                selecionado.Toggle();
            }
            else
            {
                // The start node has no Tag, so null is passed for it.
                AbrirItem4X(selecionado.Tag as ToolStripMenuItem);
            }
        }

        private void AoFixarFavorito4X(object sender, EventArgs e)
        {
            ToolStripMenuItem item = mItemFixar4X.Tag as ToolStripMenuItem;
            if (item == null)
            {
                return;
            }

            // A false result is treated as the favorites being full: a message is shown and the
            // panels are not refreshed.
            if (!mNavegacao4X.AlternarFavorito(item.Name))
            {
                MessageBox.Show(this, TextoPrincipal4X("favoritosCheios"), "4X", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            AtualizarPaineisLocais4X();
        }

        private bool AbrirFavorito4X(int posicao)
        {
            // Positions are zero-based, so Ctrl+1 asks for position 0, and anything outside the
            // list returns false.
            if (posicao < 0 || posicao >= mNavegacao4X.Favoritos.Count)
            {
                return false;
            }

            ItemBuscaSistema item = LocalizarItem4X(mNavegacao4X.Favoritos[posicao]);
            // A favorite whose name is no longer in the index also returns false, letting the
            // shortcut fall through.
            if (item == null)
            {
                return false;
            }

            AbrirItem4X(item.Item);
            return true;
        }

        private void ReiniciarParaAtualizar4X()
        {
            // Clicking the card does nothing while no version is ready.
            if (string.IsNullOrEmpty(AtualizacaoAgendador.VersaoPronta))
            {
                return;
            }

            ConfirmarEReiniciarParaAtualizar();
        }

        private void ConfirmarEReiniciarParaAtualizar()
        {
            try
            {
                // When AtualizacaoInstanciaUnica reports another window, only an informational
                // message is shown and nothing is closed.
                if (AtualizacaoInstanciaUnica.ExisteOutraJanelaDoSia())
                {
                    MessageBox.Show(
                        this,
                        LanguageManager.T("frmPrincipal_BotaoAtualizarOutraJanela"),
                        LanguageManager.T("frmPrincipal_BotaoAtualizarCaption"),
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Asterisk);
                    return;
                }

                string texto = string.Format(LanguageManager.T("frmPrincipal_BotaoAtualizarPergunta"), AtualizacaoAgendador.VersaoPronta);
                // The version number is inserted into the question, and No is the default button,
                // so pressing Enter does not start a restart.
                DialogResult resposta = MessageBox.Show(
                    this,
                    texto,
                    LanguageManager.T("frmPrincipal_BotaoAtualizarCaption"),
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Question,
                    MessageBoxDefaultButton.Button2);

                if (resposta != DialogResult.Yes)
                {
                    return;
                }

                // If FecharTudo returns false, the restart is abandoned and the application stays
                // open.
                if (!JanelasDispositivo.FecharTudo())
                {
                    return;
                }

                // The restart request is recorded before Application.Exit, so it is in place when
                // shutdown begins.
                AtualizacaoEncerramento.SolicitarReinicioAposAplicar();
                Application.Exit();
            }
            catch (Exception ex)
            {
                // Unlike the other handlers here, which only log, this flow shows the error to the
                // user.
                ErroHelper.Mostrar(ex, "frmPrincipal.ConfirmarEReiniciarParaAtualizar");
            }
        }

        private void AtualizarCartaoAtualizacao4X()
        {
            if (mCartaoAtualizacao4X == null)
            {
                return;
            }

            // The card is visible exactly when VersaoPronta is non-empty, and it is repainted so
            // it shows the current version.
            mCartaoAtualizacao4X.Visible = !string.IsNullOrEmpty(AtualizacaoAgendador.VersaoPronta);
            mCartaoAtualizacao4X.Invalidate();
        }
    }
}
