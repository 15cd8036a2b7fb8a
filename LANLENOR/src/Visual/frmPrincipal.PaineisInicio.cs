/*
 * Paints the owner-drawn navigation tree and the update card, then builds and fills the start
 * screen of the main form. The start screen is a grid of list panels for pending approvals,
 * modules, recent items, favourites and notices, with activation events wired to navigation
 * handlers. Module, recent and favourite rows come from the tree's root groups, the per-group
 * counts in mContagemGrupos4X, the image cache mImagensArvore4X and the navigation history.
 * Pending approvals are counted and fetched on a worker thread and kept in mTotalPendencias4X and
 * mLinhasPendencias4X before they reach the panels. RecarregarInicio4X sets the refresh order:
 * index first, then local panels, then the update card, then the asynchronous pending load.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;
using LANLENOR.Class;
using System.Linq;

namespace LANLENOR.Visual
{
    /// <summary>
    /// Formulário principal do SIA.
    /// Gerencia a janela principal, menus e navegação.
    /// </summary>
    public partial class frmPrincipal : Form, IFormularioTraduzivel
    {
        // =====================================================================
        // SISTEMA 4X — tela de navegacao
        // =====================================================================

        private void DesenharBordaArvore4X(object sender, PaintEventArgs e)
        {
            // Only a one-pixel vertical line on the right edge is drawn, separating the tree from
            // the content; Width - 1 keeps it inside the panel, because x = Width would fall
            // outside.
            using (Pen lapis = new Pen(LANLENOR.Class.Tema4X.Borda))
            {
                e.Graphics.DrawLine(lapis, mPnlArvore4X.Width - 1, 0, mPnlArvore4X.Width - 1, mPnlArvore4X.Height);
            }
        }

        /// <summary>
        /// Owner-draw handler that paints a whole tree row by itself. A left cursor x moves past
        /// chevron and icon, and a right limit direitaTexto moves left past the group count, so the
        /// node text gets whatever space is left between them.
        /// </summary>
        private void DesenharNoArvore4X(object sender, DrawTreeNodeEventArgs e)
        {
            // With no height or no node there is nothing to paint, so the handler returns before
            // touching the graphics.
            if (e.Bounds.Height <= 0 || e.Node == null)
            {
                return;
            }

            // A failure while painting one row is logged and the exception is not rethrown out of
            // the paint event.
            try
            {
                Graphics gr = e.Graphics;
                int larguraArvore = mArvore4X.ClientSize.Width;
                // The row spans the tree's full client width instead of e.Bounds, so background
                // and capsule cover the whole line whatever the node's indentation or text width.
                Rectangle linha = new Rectangle(0, e.Bounds.Top, larguraArvore, e.Bounds.Height);
                // Selection is taken from the draw state or from SelectedNode, so either one alone
                // is enough to draw the selected look.
                bool selecionado = (e.State & TreeNodeStates.Selected) != 0 || e.Node == mArvore4X.SelectedNode;
                bool destacado = (e.State & TreeNodeStates.Hot) != 0;
                // Any node with children is treated as a group: it gets a chevron and keeps the
                // regular font even when selected.
                bool grupo = e.Node.Nodes.Count > 0;

                // Fundo base e, sobre ele, uma capsula no item selecionado ou sob o mouse.
                using (SolidBrush pincel = new SolidBrush(LANLENOR.Class.Tema4X.Janela))
                {
                    // The base colour is painted first so the row is fully repainted before the
                    // capsule, icon and text go on top.
                    gr.FillRectangle(pincel, linha);
                }

                if (selecionado || destacado)
                {
                    // The capsule is inset 2 px at the sides and 1 px top and bottom; for a
                    // 200-px-wide tree and a 24-px row it is (2, top + 1, 196, 22).
                    Rectangle capsula = new Rectangle(2, linha.Top + 1, larguraArvore - 4, linha.Height - 2);
                    Color fundoCapsula = selecionado
                        ? Color.FromArgb(239, 235, 255)
                        : Color.FromArgb(234, 236, 241);
                    // Anti-aliasing is switched on only for the rounded path and set back to
                    // Default right after, so the accent bar and later fills are drawn without
                    // smoothing.
                    gr.SmoothingMode = SmoothingMode.AntiAlias;
                    using (GraphicsPath caminho = RetanguloArredondadoPrincipal4X(capsula, 4))
                    using (SolidBrush capsulaPincel = new SolidBrush(fundoCapsula))
                    {
                        gr.FillPath(capsulaPincel, caminho);
                    }
                    gr.SmoothingMode = SmoothingMode.Default;

                    if (selecionado)
                    {
                        using (SolidBrush barraPincel = new SolidBrush(LANLENOR.Class.Tema4X.Acento))
                        {
                            // Accent bar 3 px wide on the capsule's left edge, inset 7 px top and
                            // bottom; a 24-px row gives a 10-px bar.
                            gr.FillRectangle(barraPincel, 2, linha.Top + 7, 3, linha.Height - 14);
                        }
                    }
                }

                // Indentation is 16 px per level from a 10-px start. For a level-0 node the
                // chevron sits at x = 10, the icon at 24 and the text at 48; for level 2
                // everything moves 32 px right.
                int x = 10 + e.Node.Level * 16;
                if (grupo)
                {
                    DesenharSeta4X(gr, x, linha, e.Node.IsExpanded);
                }

                x += 14;
                // The icon is drawn only when its key exists in the image list; otherwise the slot
                // stays empty but the text position does not change.
                if (!string.IsNullOrEmpty(e.Node.ImageKey) && mImagensArvore4X.Images.ContainsKey(e.Node.ImageKey))
                {
                    // Icons are forced to 16x16 and centred vertically: a 24-px row places them at
                    // top + 4.
                    gr.DrawImage(
                        mImagensArvore4X.Images[e.Node.ImageKey],
                        x,
                        linha.Top + (linha.Height - 16) / 2,
                        16,
                        16);
                }

                x += 24;
                // Contagem de formularios do grupo, quando houver.
                int qtd;
                // Only nodes present in mContagemGrupos4X show a count; for other nodes the text
                // can run up to 10 px from the right edge.
                bool temQtd = mContagemGrupos4X.TryGetValue(e.Node, out qtd);
                int direitaTexto = larguraArvore - 10;
                if (temQtd)
                {
                    string txt = qtd.ToString();
                    // The number is measured with the same NoPadding flag used to draw it, so it
                    // ends exactly at direitaTexto; the text limit then moves left by its width
                    // plus an 8-px gap. With the limit at 190 and a 12-px count, the text area
                    // ends at 170.
                    Size medida = TextRenderer.MeasureText(gr, txt, mFontePequena4X, Size.Empty, TextFormatFlags.NoPadding);
                    TextRenderer.DrawText(gr, txt, mFontePequena4X,
                        new Rectangle(direitaTexto - medida.Width, linha.Top, medida.Width, linha.Height),
                        LANLENOR.Class.Tema4X.Texto3, TextFormatFlags.Right | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
                    direitaTexto -= medida.Width + 8;
                }

                // Bold text and the accent text colour are used only for a selected leaf item, not
                // for a selected group.
                bool destaqueItem = selecionado && !grupo;
                // Math.Max(0, ...) keeps the width from going negative in a narrow tree or at deep
                // indentation, and EndEllipsis cuts long names with an ellipsis.
                TextRenderer.DrawText(gr, e.Node.Text, destaqueItem ? mFonteNegrito4X : mFonteTexto4X,
                    new Rectangle(x, linha.Top, Math.Max(0, direitaTexto - x), linha.Height),
                    destaqueItem ? Color.FromArgb(63, 43, 176) : LANLENOR.Class.Tema4X.Texto,
                    TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
            }
            catch (Exception ex)
            {
                // The context string names this handler so the log shows where the paint failed.
                ErroHelper.Registrar(ex, "frmPrincipal.DesenharNoArvore4X");
            }
        }

        /// <summary>
        /// Seta de expandir/contrair dos grupos: chevron (v/>), desenhado a mao.
        /// </summary>
        private static void DesenharSeta4X(Graphics g, int x, Rectangle linha, bool aberta)
        {
            // The chevron is centred on the row's vertical middle; both shapes fit an 8-px slot
            // that starts at x.
            int meio = linha.Top + linha.Height / 2;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            using (Pen lapis = new Pen(LANLENOR.Class.Tema4X.Texto3, 1.4f))
            {
                // Open groups get a "v" 8 px wide and 4 px high; closed groups get a ">" 4 px wide
                // and 8 px high, moved 2 px right so it sits near the middle of the same slot.
                if (aberta)
                {
                    g.DrawLines(lapis,
                        new[] { new Point(x, meio - 2), new Point(x + 4, meio + 2), new Point(x + 8, meio - 2) });
                }
                else
                {
                    g.DrawLines(lapis,
                        new[] { new Point(x + 2, meio - 4), new Point(x + 6, meio), new Point(x + 2, meio + 4) });
                }
            }
            // Smoothing is reset to Default, the same mode the node painter sets after its
            // capsule, rather than to whatever mode was set before the call.
            g.SmoothingMode = SmoothingMode.Default;
        }

        /// <summary>
        /// Paints the update card: a rounded box with border, an icon, the ready-version line and
        /// an accent-coloured restart line below it.
        /// </summary>
        private void DesenharCartaoAtualizacao4X(object sender, PaintEventArgs e)
        {
            try
            {
                Graphics g = e.Graphics;
                // The box is inset 8 px on every side; subtracting 17 instead of 16 leaves one
                // pixel so the border stroke on the right and bottom stays inside the control. For
                // a 240-px-wide card the box is 223 px wide and ends at x = 231.
                Rectangle area = new Rectangle(8, 8, mCartaoAtualizacao4X.Width - 17, mCartaoAtualizacao4X.Height - 17);
                g.SmoothingMode = SmoothingMode.AntiAlias;
                using (GraphicsPath caminho = RetanguloArredondadoPrincipal4X(area, 4))
                using (SolidBrush pincel = new SolidBrush(LANLENOR.Class.Tema4X.DicaFundo))
                using (Pen lapis = new Pen(LANLENOR.Class.Tema4X.DicaBorda))
                {
                    g.FillPath(pincel, caminho);
                    g.DrawPath(lapis, caminho);
                }
                g.SmoothingMode = SmoothingMode.Default;

                int tamanhoIcone = 16;
                // The icon image is created on each paint and disposed by the using block once it
                // has been drawn.
                using (System.Drawing.Image info = LANLENOR.Class.FamiliaIcones4X.Criar(
                    "atualizacao-disponivel", tamanhoIcone, null, LANLENOR.Class.Tema4X.DicaFundo))
                {
                    g.DrawImage(info, area.Left + 9, area.Top + 10, tamanhoIcone, tamanhoIcone);
                }

                // Both text lines start 30 px from the box's left edge to clear the 16-px icon at
                // left + 9; the first line is laid out from top + 6 and the second from top + 30.
                string texto = string.Format(TextoPrincipal4X("versaoPronta"), AtualizacaoAgendador.VersaoPronta ?? string.Empty);
                TextRenderer.DrawText(g, texto, mFonteNegrito4X,
                    new Rectangle(area.Left + 30, area.Top + 6, area.Width - 36, 24), LANLENOR.Class.Tema4X.Texto,
                    TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
                TextRenderer.DrawText(g, TextoPrincipal4X("reiniciarParaAtualizar"), mFonteNegrito4X,
                    new Rectangle(area.Left + 30, area.Top + 30, area.Width - 36, 22), LANLENOR.Class.Tema4X.Acento,
                    TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
            }
            catch (Exception ex)
            {
                ErroHelper.Registrar(ex, "frmPrincipal.DesenharCartaoAtualizacao4X");
            }
        }

        // --------------------------------------------------------------
        // Tela de inicio: notificacao e alguns cards
        // --------------------------------------------------------------

        /// <summary>
        /// Monta o painel de inicio com a notificacao e alguns cards.
        /// </summary>
        private void CriarInicio4X()
        {
            // The start panel fills its parent with 8 px of padding and is later added to panel1
            // and brought to the front so it covers the other children there.
            mPnlInicio4X = new Panel
            {
                Name = "pnlInicio4X",
                Dock = DockStyle.Fill,
                BackColor = V4X_FUNDO_INICIO,
                Padding = new Padding(8)
            };

            // Grade: coluna esquerda mais larga. Pendencias e modulos dominam a
            // primeira linha; recentes/favoritos/avisos completam a leitura inicial.
            TableLayoutPanel grade = CriarGrade4X(2, 2);
            // The outer grid splits the width 62/38 and the height 50/50; the wider left column
            // holds pending approvals and recent items.
            grade.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 62));
            grade.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 38));
            grade.RowStyles.Add(new RowStyle(SizeType.Percent, 50));
            grade.RowStyles.Add(new RowStyle(SizeType.Percent, 50));

            // The bottom-right cell holds a nested 1x2 grid split 52/48, so favourites and notices
            // share the space that one panel takes elsewhere; its zero margin lets the inner
            // panels line up with the outer ones.
            TableLayoutPanel gradeDireita = CriarGrade4X(1, 2);
            gradeDireita.Margin = new Padding(0);
            gradeDireita.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            gradeDireita.RowStyles.Add(new RowStyle(SizeType.Percent, 52));
            gradeDireita.RowStyles.Add(new RowStyle(SizeType.Percent, 48));

            // The strings passed here are icon keys for the panel headers, not titles; titles and
            // columns are set later by AtualizarTextosPaineis4X.
            mPainelPendencias4X = CriarPainel4X("notificacao");
            mPainelModulos4X = CriarPainel4X("modulos");
            mPainelRecentes4X = CriarPainel4X("recentes");
            mPainelFavoritos4X = CriarPainel4X("favoritos");
            mPainelAvisos4X = CriarPainel4X("informacao");
            // Favoritos e avisos sao resumos curtos, sem cabecalho de coluna.
            mPainelFavoritos4X.MostrarCabecalhoColunas = false;
            mPainelAvisos4X.MostrarCabecalhoColunas = false;

            // Row activation, action click and header link on the pending panel all open the same
            // approval screen, whichever row was used.
            mPainelPendencias4X.LinhaAtivada += (s, e) => AbrirAprovacao4X();
            mPainelPendencias4X.AcaoClicada += (s, e) => AbrirAprovacao4X();
            mPainelPendencias4X.LinkCabecalhoClicado += (s, e) => AbrirAprovacao4X();
            // Recent and favourite rows share one handler because both carry a menu item in Dados;
            // the notices panel reacts only to action clicks.
            mPainelModulos4X.LinhaAtivada += AoAtivarModulo4X;
            mPainelRecentes4X.LinhaAtivada += AoAtivarItemLocal4X;
            mPainelFavoritos4X.LinhaAtivada += AoAtivarItemLocal4X;
            mPainelAvisos4X.AcaoClicada += AoClicarAviso4X;

            // Cells are given as (column, row): pending approvals top-left, modules top-right,
            // recent items bottom-left and the nested grid bottom-right.
            grade.Controls.Add(mPainelPendencias4X, 0, 0);
            grade.Controls.Add(mPainelModulos4X, 1, 0);
            grade.Controls.Add(mPainelRecentes4X, 0, 1);
            gradeDireita.Controls.Add(mPainelFavoritos4X, 0, 0);
            gradeDireita.Controls.Add(mPainelAvisos4X, 0, 1);
            grade.Controls.Add(gradeDireita, 1, 1);
            mPnlInicio4X.Controls.Add(grade);

            panel1.Controls.Add(mPnlInicio4X);
            mPnlInicio4X.BringToFront();
        }

        /// <summary>
        /// Shared grid factory with the start-screen background and no margin; callers add the
        /// column and row styles after creating it.
        /// </summary>
        private static TableLayoutPanel CriarGrade4X(int colunas, int linhas)
        {
            return new TableLayoutPanel
            {
                Dock = DockStyle.Fill,
                ColumnCount = colunas,
                RowCount = linhas,
                BackColor = V4X_FUNDO_INICIO,
                Margin = new Padding(0)
            };
        }

        /// <summary>
        /// Each panel gets a 20-px header icon rendered on the window colour and a 5-px margin, so
        /// neighbouring panels end up 10 px apart.
        /// </summary>
        private static Class.PainelLista4X CriarPainel4X(string icone)
        {
            return new Class.PainelLista4X
            {
                Dock = DockStyle.Fill,
                Margin = new Padding(5),
                Icone = LANLENOR.Class.FamiliaIcones4X.Criar(icone, 20, null, LANLENOR.Class.Tema4X.Janela)
            };
        }

        /// <summary>
        /// Icone do item do menu informado, tirado do cache de imagens da arvore.
        /// Usado para ilustrar as linhas dos paineis.
        /// </summary>
        private Image IconeItemArvore4X(ToolStripMenuItem item)
        {
            // Menu items are cached in the tree image list under "i:" plus the item name; a null
            // item or a missing key returns null and the row is shown without an icon.
            string chave = item == null ? null : "i:" + item.Name;
            if (chave != null && mImagensArvore4X.Images.ContainsKey(chave))
            {
                return mImagensArvore4X.Images[chave];
            }
            return null;
        }

        /// <summary>
        /// Traduz os titulos, colunas, estados vazios e rodapes dos paineis.
        /// </summary>
        private void AtualizarTextosPaineis4X()
        {
            // Arguments to Coluna4X are title key, width, right alignment and action flag. The six
            // pending columns follow the order of the six cells built in MontarLinhasPendencias4X,
            // and the last one is an untitled action column.
            ConfigurarPainel4X(mPainelPendencias4X, "pendencias",
                Coluna4X("colTipo", 120, false, false),
                Coluna4X("colDocumento", 0, false, false),
                Coluna4X("colGrupo", 150, false, false),
                Coluna4X("colSolicitante", 150, false, false),
                Coluna4X("colDesde", 80, false, false),
                Coluna4X(null, 76, true, true));
            mPainelPendencias4X.TextoLinkCabecalho = TextoPrincipal4X("abrir");
            // The pending panel is refilled right after its columns are replaced; the other panels
            // only get titles, columns, empty-state messages and footers here.
            PreencherPainelPendencias4X();

            ConfigurarPainel4X(mPainelModulos4X, "modulos",
                Coluna4X("colModulo", 0, false, false),
                Coluna4X("colFormularios", 90, true, false));
            mPainelModulos4X.Rodape = TextoPrincipal4X("dicaModulos");

            ConfigurarPainel4X(mPainelRecentes4X, "recentes",
                Coluna4X("colFormulario", 0, false, false),
                Coluna4X("colCaminho", 0, false, false),
                Coluna4X("colAberto", 80, true, false));
            mPainelRecentes4X.MensagemVazia = TextoPrincipal4X("semRecentes");
            mPainelRecentes4X.Rodape = TextoPrincipal4X("dicaRecentes");

            ConfigurarPainel4X(mPainelFavoritos4X, "favoritos",
                Coluna4X(null, 0, false, false),
                Coluna4X(null, 70, true, false));
            mPainelFavoritos4X.MensagemVazia = TextoPrincipal4X("semFavoritos");
            mPainelFavoritos4X.Rodape = TextoPrincipal4X("dicaFavoritos");

            // The notices panel has three untitled columns, time, message and a right-aligned
            // action, matching the three cells each AdicionarAviso method creates.
            ConfigurarPainel4X(mPainelAvisos4X, "avisos",
                Coluna4X(null, 56, false, false),
                Coluna4X(null, 0, false, false),
                Coluna4X(null, 80, true, true));
        }

        /// <summary>
        /// A null key gives an empty title instead of a translation lookup, for columns without a
        /// header.
        /// </summary>
        private static Class.ColunaPainel4X Coluna4X(string chaveTitulo, int largura, bool direita, bool acao)
        {
            return new Class.ColunaPainel4X
            {
                Titulo = chaveTitulo == null ? string.Empty : TextoPrincipal4X(chaveTitulo),
                Largura = largura,
                Direita = direita,
                Acao = acao
            };
        }

        private static void ConfigurarPainel4X(Class.PainelLista4X painel, string chaveTitulo, params Class.ColunaPainel4X[] colunas)
        {
            // Columns are cleared before adding, so calling this again after a language change
            // replaces the headers instead of appending duplicates; Invalidate repaints with the
            // new title.
            painel.Titulo = TextoPrincipal4X(chaveTitulo);
            painel.Colunas.Clear();
            painel.Colunas.AddRange(colunas);
            painel.Invalidate();
        }

        /// <summary>
        /// Recarrega o conteudo local dos paineis (modulos, recentes, favoritos e
        /// avisos).
        /// </summary>
        private void AtualizarPaineisLocais4X()
        {
            // Only the modules panel is checked because CriarInicio4X creates all the panels
            // together; before it runs there is nothing to fill.
            if (mPainelModulos4X == null)
            {
                return;
            }
            AtualizarPainelModulos4X();
            AtualizarPainelRecentes4X();
            AtualizarPainelFavoritos4X();
            AtualizarPainelAvisos4X();
        }

        /// <summary>Grupos raiz do menu, com a quantidade de formularios de cada um.</summary>
        private void AtualizarPainelModulos4X()
        {
            List<Class.LinhaPainel4X> linhas = new List<Class.LinhaPainel4X>();
            // One row per root group. The excluded groups are recognised by comparing Tag with the
            // menu items themselves, not by their text.
            foreach (TreeNode grupo in mGruposRaiz4X)
            {
                // Arquivo e Idioma ficam fora dos modulos.
                if (grupo.Tag == archivoToolStripMenuItem || grupo.Tag == tsmiIdioma)
                {
                    continue;
                }
                int qtd;
                // The TryGetValue result is ignored, so a group without a recorded count shows
                // "0".
                mContagemGrupos4X.TryGetValue(grupo, out qtd);
                Image icone = !string.IsNullOrEmpty(grupo.ImageKey) && mImagensArvore4X.Images.ContainsKey(grupo.ImageKey)
                    ? mImagensArvore4X.Images[grupo.ImageKey]
                    : null;
                // Dados holds the group's menu item, which AoAtivarModulo4X receives when the row
                // is activated.
                linhas.Add(new Class.LinhaPainel4X
                {
                    Celulas = new[] { grupo.Text, qtd.ToString() },
                    Icone = icone,
                    Dados = grupo.Tag
                });
            }
            mPainelModulos4X.DefinirLinhas(linhas);
        }

        /// <summary>Recentes do navegador que ainda existem no indice atual do menu.</summary>
        private void AtualizarPainelRecentes4X()
        {
            List<Class.LinhaPainel4X> linhas = new List<Class.LinhaPainel4X>();
            // Each recent entry is looked up by item name in the current index. Entries whose item
            // is not found are skipped, so the panel can list fewer rows than the history holds.
            foreach (LANLENOR.Class.RegistroRecente4X rec in mNavegacao4X.Recentes)
            {
                ItemBuscaSistema info = LocalizarItem4X(rec.NomeItem);
                if (info == null)
                {
                    continue;
                }
                // The relative time is worked out when the panel is rebuilt, so it does not
                // advance until the next refresh.
                linhas.Add(new Class.LinhaPainel4X
                {
                    Celulas = new[] { info.Texto, CaminhoLegivel4X(info), TempoRelativo4X(rec.Quando) },
                    Icone = IconeItemArvore4X(info.Item),
                    Dados = info.Item
                });
            }
            mPainelRecentes4X.DefinirLinhas(linhas);
        }

        /// <summary>Favoritos na ordem do Ctrl+1..9, com o atalho como dica de coluna.</summary>
        private void AtualizarPainelFavoritos4X()
        {
            List<Class.LinhaPainel4X> linhas = new List<Class.LinhaPainel4X>();
            // An index loop is used because the position gives the shortcut label. A skipped
            // favourite still uses up its number, so labels stay tied to list position: if the
            // second favourite is not found, the third row still shows Ctrl+3.
            for (int i = 0; i < mNavegacao4X.Favoritos.Count; i++)
            {
                ItemBuscaSistema info = LocalizarItem4X(mNavegacao4X.Favoritos[i]);
                if (info == null)
                {
                    continue;
                }
                // A null colour keeps the panel's default for the name, while the shortcut is
                // drawn in the muted Texto3 colour.
                linhas.Add(new Class.LinhaPainel4X
                {
                    Celulas = new[] { info.Texto, "Ctrl+" + (i + 1) },
                    Cores = new Color?[] { null, LANLENOR.Class.Tema4X.Texto3 },
                    Icone = IconeItemArvore4X(info.Item),
                    Dados = info.Item
                });
            }
            mPainelFavoritos4X.DefinirLinhas(linhas);
        }

        /// <summary>Monta os avisos: atualizacao, pendencias, versao e rede.</summary>
        private void AtualizarPainelAvisos4X()
        {
            // The null check covers calls made before the start screen exists;
            // CarregarPendencias4X also calls this after its await.
            if (mPainelAvisos4X == null)
            {
                return;
            }
            try
            {
                List<Class.LinhaPainel4X> linhas = new List<Class.LinhaPainel4X>();
                // One HH:mm timestamp per rebuild; only the update notice uses it.
                string agora = DateTime.Now.ToString("HH:mm");

                // The call order sets the row order: update, pending approvals, installed version,
                // network. The version and network rows are always added, so the panel has at
                // least two rows after a successful rebuild.
                AdicionarAvisoAtualizacao4X(linhas, agora);
                AdicionarAvisoPendencias4X(linhas);
                AdicionarAvisoVersao4X(linhas);
                AdicionarAvisoRede4X(linhas);

                // If any step throws, the error is logged and the panel keeps its previous rows,
                // because DefinirLinhas is never reached.
                mPainelAvisos4X.DefinirLinhas(linhas);
            }
            catch (Exception ex)
            {
                ErroHelper.Registrar(ex, "frmPrincipal.AtualizarPainelAvisos4X");
            }
        }

        private void AdicionarAvisoAtualizacao4X(List<Class.LinhaPainel4X> linhas, string agora)
        {
            // A downloaded version takes precedence over a running download, so at most one update
            // row is added. The string in Dados is the only thing that marks this row's action for
            // the click handler.
            if (!string.IsNullOrEmpty(AtualizacaoAgendador.VersaoPronta))
            {
                string acao = TextoPrincipal4X("reiniciarCurto");
                linhas.Add(new Class.LinhaPainel4X
                {
                    Celulas = new[] { agora, string.Format(TextoPrincipal4X("versaoBaixada"), AtualizacaoAgendador.VersaoPronta), acao },
                    Dados = "reiniciar"
                });
            }
            else if (AtualizacaoAgendador.BaixandoAgora)
            {
                // The download row has an empty action cell and no Dados, so it only shows the
                // version being downloaded and the progress value.
                linhas.Add(new Class.LinhaPainel4X
                {
                    Celulas = new[] { agora, string.Format(TextoPrincipal4X("baixando"),
                        AtualizacaoAgendador.VersaoEmDownload, AtualizacaoAgendador.ProgressoAtual), string.Empty }
                });
            }
        }

        private void AdicionarAvisoPendencias4X(List<Class.LinhaPainel4X> linhas)
        {
            // Zero and the -1 set after a failed load both add no row.
            if (mTotalPendencias4X > 0)
            {
                // Exactly one pending item uses a fixed singular text; any larger total is
                // formatted into the plural template.
                string texto = mTotalPendencias4X == 1
                    ? TextoPrincipal4X("pendenciaAviso1")
                    : string.Format(TextoPrincipal4X("pendenciasAviso"), mTotalPendencias4X);
                linhas.Add(new Class.LinhaPainel4X
                {
                    Celulas = new[] { string.Empty, texto, TextoPrincipal4X("abrir") },
                    Cores = new Color?[] { null, LANLENOR.Class.Tema4X.Atencao, null },
                    Dados = "aprovacao"
                });
            }
        }

        private void AdicionarAvisoVersao4X(List<Class.LinhaPainel4X> linhas)
        {
            // Linha com a versao instalada e o canal.
            string versao = AtualizacaoAmbiente.VersaoInstalada;
            // Without a known installed version the status-bar version label text is used as it
            // is; otherwise the channel is appended after " · ", and only when one is set.
            string texto = string.IsNullOrEmpty(versao)
                ? tsllblVersaoSoftware.Text
                : string.Format(TextoPrincipal4X("versaoInstalada"), versao)
                    + (string.IsNullOrEmpty(AtualizacaoAmbiente.CanalInstalado)
                        ? string.Empty
                        : " · " + AtualizacaoAmbiente.CanalInstalado);
            linhas.Add(new Class.LinhaPainel4X
            {
                Celulas = new[] { string.Empty, texto, string.Empty }
            });
        }

        private void AdicionarAvisoRede4X(List<Class.LinhaPainel4X> linhas)
        {
            // The connection check runs synchronously on the calling thread every time the notices
            // are rebuilt, including after each pending load.
            bool online = VerificarConexao();
            // Green text when the check passes, the attention colour when it fails.
            linhas.Add(new Class.LinhaPainel4X
            {
                Celulas = new[] { string.Empty, online ? TextoPrincipal4X("redeOk") : TextoPrincipal4X("redeFalha"), string.Empty },
                Cores = new Color?[] { null, online ? Color.FromArgb(31, 157, 99) : LANLENOR.Class.Tema4X.Atencao, null }
            });
        }

        /// <summary>
        /// Reconstroi o indice e atualiza os paineis, o cartao de atualizacao e as pendencias.
        /// </summary>
        private void RecarregarInicio4X()
        {
            // The index is rebuilt first because the local panels look items up in it.
            // CarregarPendencias4X is async void, so this method returns before the pending load
            // finishes.
            ReconstruirIndice4X(false);
            AtualizarPaineisLocais4X();
            AtualizarCartaoAtualizacao4X();
            CarregarPendencias4X();
        }

        /// <summary>
        /// Conta e carrega as pendencias do usuario em segundo plano, pelo filtro
        /// PendentesParaMim. Roda fora da UI; so atualiza o painel de notificacao
        /// na volta, ignorando a resposta se o formulario ja foi descartado.
        /// </summary>
        private async void CarregarPendencias4X()
        {
            // The busy flag keeps loads from overlapping; a call made while one is running returns
            // at once and is not queued.
            if (mCarregandoPendencias4X || mPainelPendencias4X == null)
            {
                return;
            }
            // When the approval menu item is not in the index, a no-access message is shown
            // instead of querying.
            if (LocalizarItem4X(tsmiRevisaoAprovacao.Name) == null)
            {
                MostrarPendenciasSemAcesso4X("semAcessoAprovacao");
                return;
            }

            // The previous no-pending reason is cleared and the loading subtitle is painted before
            // the await, so the user sees progress while the query runs.
            mChaveMotivoSemPendencias4X = null;
            mCarregandoPendencias4X = true;
            mPainelPendencias4X.Subtitulo = TextoPrincipal4X("carregando");
            mPainelPendencias4X.Invalidate();

            // The user and company IDs are read before Task.Run, so the worker uses the values
            // captured when the load started.
            int idUsuario = gv.GlobalVariables.idUsuarioLogado;
            int idEmpresa = gv.GlobalVariables.id_empresaUsuarioLogado;
            Tuple<int, IList<AprovacaoItemFluxo>> resultado = null;
            try
            {
                // The query runs on a thread-pool thread. Because this method is async void, the
                // catch below is what keeps a query failure from escaping as an unhandled
                // exception.
                resultado = await Task.Run(() => ConsultarPendencias4X(idUsuario, idEmpresa));
                mPendenciasFalharam4X = false;
            }
            catch (Exception ex)
            {
                ErroHelper.Registrar(ex, "frmPrincipal.CarregarPendencias4X");
                mPendenciasFalharam4X = true;
            }
            finally
            {
                // Clearing the flag in finally lets later loads run even after a failure.
                mCarregandoPendencias4X = false;
            }

            // The form may have been disposed while the query ran; returning here avoids updating
            // fields and controls that no longer exist.
            if (this.IsDisposed)
            {
                return;
            }

            mPendenciasAtualizadasEm4X = DateTime.Now;
            // A null result, which means the query failed, is stored as -1 so it can be told apart
            // from zero pending items.
            mTotalPendencias4X = resultado != null ? resultado.Item1 : -1;
            mLinhasPendencias4X = MontarLinhasPendencias4X(resultado != null ? resultado.Item2 : null);
            PreencherPainelPendencias4X();
            // The notices are rebuilt so their pending-count row matches the new total.
            AtualizarPainelAvisos4X();
        }

        /// <summary>
        /// Runs on the worker thread. The service is created the first time it is needed and kept
        /// in a field for later loads.
        /// </summary>
        private Tuple<int, IList<AprovacaoItemFluxo>> ConsultarPendencias4X(int idUsuario, int idEmpresa)
        {
            if (mServicoPendencias4X == null)
            {
                mServicoPendencias4X = new AprovacaoServicoNpgsql();
            }
            AprovacaoFiltroFluxo filtro = new AprovacaoFiltroFluxo
            {
                IdUsuario = idUsuario,
                IdEmpresa = idEmpresa,
                Perfil = PerfilConsultaAprovacao.PendentesParaMim,
                PaginaIndex = 0,
                TamanhoPagina = 10
            };
            // The count comes first and the page is fetched only when it is positive. The page is
            // index 0 with size 10, so at most 10 rows are listed while the total can be larger.
            int total = mServicoPendencias4X.ContarFluxo(filtro);
            IList<AprovacaoItemFluxo> itens = new List<AprovacaoItemFluxo>();
            if (total > 0)
            {
                AprovacaoPagina<AprovacaoItemFluxo> pagina = mServicoPendencias4X.ConsultarFluxo(filtro);
                // A null page or a null item list leaves the empty list, and the count is returned
                // anyway.
                if (pagina != null && pagina.Itens != null)
                {
                    itens = pagina.Itens;
                }
            }
            return Tuple.Create(total, itens);
        }

        /// <summary>
        /// Builds one panel row per approval item with six cells in the pending column order; a
        /// null list, as after a failed load, gives an empty list.
        /// </summary>
        private List<LANLENOR.Class.LinhaPainel4X> MontarLinhasPendencias4X(IList<AprovacaoItemFluxo> itens)
        {
            List<LANLENOR.Class.LinhaPainel4X> linhas = new List<LANLENOR.Class.LinhaPainel4X>();
            if (itens == null)
            {
                return linhas;
            }
            foreach (AprovacaoItemFluxo item in itens)
            {
                // The document code is preferred over the file name, and the revision is appended
                // after " · rev " when present.
                string documento = !string.IsNullOrEmpty(item.CodigoArquivo) ? item.CodigoArquivo : item.NomeArquivo;
                if (!string.IsNullOrEmpty(item.Revisao))
                {
                    documento += " · rev " + item.Revisao;
                }
                // A null group becomes empty text; the formatted level is appended only when the
                // level is above zero, so level 0 shows the group name alone.
                string grupo = (item.Grupo ?? string.Empty)
                    + (item.Nivel > 0 ? " · " + string.Format(TextoPrincipal4X("nivel"), item.Nivel) : string.Empty);
                // An empty type shows "—". The action cell reads "corrigir" when the user is also
                // the requester and "revisar" otherwise. Dados keeps the item so the labels can be
                // rebuilt later in another language.
                linhas.Add(new LANLENOR.Class.LinhaPainel4X
                {
                    Celulas = new[]
                    {
                        string.IsNullOrEmpty(item.TipoArquivo) ? "—" : item.TipoArquivo,
                        documento,
                        grupo,
                        item.Solicitante,
                        item.DataHora.HasValue ? TempoRelativo4X(item.DataHora.Value) : string.Empty,
                        item.UsuarioESolicitante ? TextoPrincipal4X("corrigir") : TextoPrincipal4X("revisar")
                    },
                    Cores = new Color?[]
                    {
                        LANLENOR.Class.Tema4X.Acento,
                        LANLENOR.Class.Tema4X.Texto,
                        null,
                        null,
                        null,
                        null
                    },
                    Dados = item
                });
            }
            return linhas;
        }

        /// <summary>Refaz os rotulos das linhas de pendencias na cultura vigente; os dados estao guardados em cada linha.</summary>
        private void RetraduzirLinhasPendencias4X()
        {
            // With no stored rows there is nothing to translate again.
            if (mLinhasPendencias4X == null || mLinhasPendencias4X.Count == 0)
            {
                return;
            }
            List<AprovacaoItemFluxo> itens = new List<AprovacaoItemFluxo>();
            foreach (LANLENOR.Class.LinhaPainel4X linha in mLinhasPendencias4X)
            {
                if (linha.Dados is AprovacaoItemFluxo item)
                {
                    itens.Add(item);
                }
            }
            // Rows are rebuilt only when every row's Dados is an approval item; otherwise the old
            // rows are kept as they were. This method does not refill the panel itself.
            if (itens.Count == mLinhasPendencias4X.Count)
            {
                mLinhasPendencias4X = MontarLinhasPendencias4X(itens);
            }
        }
    }
}
