/*
 * Builds and runs the parameters tab of the reader configuration form: a connection status label,
 * a search panel with filter pills, and a styled grid with group header rows that can be
 * collapsed. EstilizarParametros4X creates the footer strips, search area and grid styling, then
 * hooks the form to _gridParametros. After each build, group rows are inserted and change counts
 * refreshed; after each filter pass, the rows of collapsed groups are hidden. The hidden
 * cboCategoria still holds the chosen category: pills and the menu set its SelectedIndex, and its
 * change event rebuilds the pills. State shared across these steps lives in mLinhasGrupo4X,
 * mCategoriasRecolhidas4X, mFiltroParametros4X, mTotalAlterados4X and mContagemCategorias4X.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace LANLENOR
{
    public partial class frmConfiguracaoReader : Form, LANLENOR.Class.IFormularioTraduzivel
    {
        #region Malhas │ Conexão

        // Envolve o canal da sessão num medidor do tempo de resposta.
        private ICanalConfiguracaoDispositivo CanalDaSessao4X()
        {
            // Each call makes a new wrapper and replaces mCanalMedido4X. The status label reads
            // its response time from whichever wrapper was created last.
            mCanalMedido4X = new CanalMedido4X(_canal);
            return mCanalMedido4X;
        }

        private void AoMudarTotal4X(object sender, EventArgs e)
        {
            // The flag stops the handler from running inside itself. It also does nothing until
            // both the grid and the catalog exist.
            if (mAjustandoTotal4X || _gridParametros == null || _catalogo == null)
                return;

            mAjustandoTotal4X = true;
            try
            {
                // The total comes from _gridParametros and is formatted with the current culture
                // into the translated "totalParametros" text.
                tslTotalResultado.Text = string.Format(CultureInfo.CurrentCulture, Texto4X("totalParametros"), _gridParametros.Total);
            }
            finally { mAjustandoTotal4X = false; }
        }

        private void AoPassarSegundo4X(object sender, EventArgs e)
        {
            // Runs through ExecutarAcabamento4X with the method's name, like the other refresh
            // steps in this file.
            ExecutarAcabamento4X(AtualizarConexao4X, "AtualizarConexao4X");
        }

        private void AtualizarConexao4X()
        {
            // The label may not be created yet, and nothing is refreshed while the screen is not
            // active.
            if (mRotuloConexao4X == null)
                return;

            if (!TelaAtiva)
                return;

            bool aberta = _canal.PortaAberta;
            // This stays null until CanalDaSessao4X has run. An open port then shows plain
            // "conectado" with no milliseconds.
            int? resposta = mCanalMedido4X != null ? mCanalMedido4X.UltimaRespostaMs : (int?)null;

            // There are three outcomes. A closed port gives "semConexao". An open port with a
            // measurement gives "conectadoMs" formatted with it, for example 42. An open port with
            // no measurement gives "conectado".
            string texto = !aberta
                ? Texto4X("semConexao")
                : resposta.HasValue
                    ? string.Format(CultureInfo.CurrentCulture, Texto4X("conectadoMs"), resposta.Value)
                    : Texto4X("conectado");

            // Writes only when the text differs, so repeated calls with the same state do not
            // touch the label. The closed and open texts always differ, so the icon is swapped
            // whenever the port state changes.
            if (mRotuloConexao4X.Text != texto)
            {
                mRotuloConexao4X.Text = texto;
                mRotuloConexao4X.Image = aberta ? mIconeOk4X : mIconeAlerta4X;
            }
        }

        /// <summary>
        /// Reapplies every translated text on the status strip. It reuses the existing handlers
        /// instead of copying their logic.
        /// </summary>
        private void AtualizarTextosBarra4X()
        {
            mRotuloCarregado4X.Text = Texto4X("carregado");
            AoMudarTotal4X(this, EventArgs.Empty);
            AtualizarConexao4X();
            AtualizarDicaEnviar4X();

            // The setup panel is optional, so it is refreshed only when it exists.
            if (mSetup4X != null)
                mSetup4X.AtualizarTextos();
        }
        #endregion

        #region Malhas │ Grade de configurações

        // Deixa a aba com a cara da casa e coloca linhas de grupo na grade.
        private void EstilizarParametros4X()
        {
            // The search icon must exist before EstilizarBuscaParametros4X registers it with the
            // search frame.
            mIconeBusca4X = Icone4X("pesquisar", 16, LANLENOR.Class.Tema4X.Texto3, LANLENOR.Class.Tema4X.Fundo);

            // The order matters. LigarParametros4X may run AoMontarParametros4X at once, and that
            // path invalidates mRodapeParametros4X and fills mPilulasParametros4X, so both must
            // already be created.
            CriarRodapesParametros4X();
            EstilizarBuscaParametros4X();
            EstilizarGradeParametros4X();
            LigarParametros4X();
        }

        // Rodapé e linha de descrição, ambos encostados embaixo do cartão.
        private void CriarRodapesParametros4X()
        {
            // The footer starts visible. The description line below starts hidden.
            mRodapeParametros4X = NovoPainel4X("pnlRodapeParametros4X", Color.FromArgb(250, 251, 252), DockStyle.Bottom);
            mRodapeParametros4X.Height = E4X(28);
            mRodapeParametros4X.Paint += DesenharRodapeParametros4X;

            mLinhaDescricao4X = NovoPainel4X("pnlDescricao4X", Color.FromArgb(251, 251, 253), DockStyle.Bottom);
            mLinhaDescricao4X.Height = E4X(28);
            mLinhaDescricao4X.Visible = false;
            mLinhaDescricao4X.Paint += DesenharDescricao4X;

            // Controls are added in any order here and then placed in their final order by
            // OrdenarCartaoParametros4X.
            mCartaoParametros4X.Controls.Add(mLinhaDescricao4X);
            mCartaoParametros4X.Controls.Add(mRodapeParametros4X);
            OrdenarCartaoParametros4X();
        }

        // A grade, de índice 0, ocupa o que sobra depois das faixas encostadas.
        private void OrdenarCartaoParametros4X()
        {
            // WinForms docks children from the highest index down. The header at 4 is laid out
            // first, then the footer takes the very bottom. The description line sits just above
            // the footer, then the search panel, and the grid last.
            Control.ControlCollection pilhas = mCartaoParametros4X.Controls;
            pilhas.SetChildIndex(dgvParametros, 0);
            pilhas.SetChildIndex(panel1, 1);
            pilhas.SetChildIndex(mLinhaDescricao4X, 2);
            pilhas.SetChildIndex(mRodapeParametros4X, 3);
            pilhas.SetChildIndex(mCabecalhoParametros4X, 4);
        }

        // O seletor de categoria some; a busca ganha moldura e, ao lado, uma
        // faixa de pílulas de filtro.
        private void EstilizarBuscaParametros4X()
        {
            AtivarBufferDuplo4X(panel1);
            panel1.BackColor = LANLENOR.Class.Tema4X.Fundo;
            panel1.Height = E4X(42);
            // The combo box is hidden but still used. Its Items and SelectedIndex are read and
            // written by the pills and the category menu, and its change event drives refiltering.
            cboCategoria.Visible = false;

            // This paints the thin separator line under the search area.
            panel1.Paint += DesenharLinhaDeBaixo4X;

            mMolduraBusca4X = Guardar4X(new LANLENOR.Class.MolduraCampos4X(panel1, mEscala4X));
            mMolduraBusca4X.Registrar(txt_frmConfiguracaoReader_buscar, mIconeBusca4X, V4X_ATALHO_BUSCA);
            // The hint is reapplied on every handle creation, because a recreated text box loses
            // it.
            txt_frmConfiguracaoReader_buscar.HandleCreated += (s, e) => AplicarDica4X(txt_frmConfiguracaoReader_buscar, "buscarParametros");

            mPilulasParametros4X = new LANLENOR.Class.FaixaPilulas4X(mEscala4X);
            mPilulasParametros4X.Name = "pilulasParametros4X";
            // Placed right after the search box in tab order, so Tab moves from the search box to
            // the pills.
            mPilulasParametros4X.TabIndex = txt_frmConfiguracaoReader_buscar.TabIndex + 1;
            mPilulasParametros4X.PilulaAcionada += AoAcionarPilulaParametros4X;
            panel1.Controls.Add(mPilulasParametros4X);

            mMenuCategorias4X = Guardar4X(new ContextMenuStrip());
            mListaCategorias4X = Guardar4X(new LANLENOR.Class.MenuLista4X(mMenuCategorias4X, mEscala4X));

            // Every resize lays the search area out again; the direct call gives the first layout.
            panel1.Resize += (s, e) => DisporBuscaParametros4X();
            DisporBuscaParametros4X();
        }

        private static void DesenharLinhaDeBaixo4X(object sender, PaintEventArgs e)
        {
            // Controls of any other type are ignored, so the handler can be attached to any
            // control.
            if (!(sender is Control controle))
                return;
            // Drawn at Height - 1 so the line stays on the last visible pixel row.
            using (Pen borda = new Pen(LANLENOR.Class.Tema4X.Borda))
                e.Graphics.DrawLine(borda, 0, controle.Height - 1, controle.Width, controle.Height - 1);
        }

        // Texto de dica do campo. Só vai quando o handle existe; o HandleCreated
        // o repassa quando o controle é recriado.
        private void AplicarDica4X(TextBox caixa, string chave)
        {
            // The text is read from Texto4X when the message is sent, so the hint shows whatever
            // text is current at that moment.
            if (caixa.IsHandleCreated)
                EnviarMensagemTexto4X(caixa.Handle, V4X_EM_SETCUEBANNER, new IntPtr(1), Texto4X(chave));
        }

        // As pílulas ficam ao lado da busca quando cabem; senão descem para uma
        // linha abaixo e a busca ocupa a largura toda.
        private void DisporBuscaParametros4X()
        {
            // Setting panel1.Height below raises Resize, which calls this method again; the flag
            // stops that recursion. It also skips the layout before the search frame exists or
            // while the panel has no width.
            if (mDispondoBusca4X || mMolduraBusca4X == null || panel1.ClientSize.Width <= 0)
                return;

            mDispondoBusca4X = true;
            try
            {
                int margem = E4X(11);
                int altMoldura = E4X(26);
                int altPainel = E4X(42);
                // The search box is narrower while the side panel is open, leaving more room for
                // pills.
                int larguraBusca = E4X(mLateralAberta4X ? V4X_LARGURA_BUSCA_COMPRIMIDA : V4X_LARGURA_BUSCA);

                // The frame is centred in the panel height minus its 1-pixel bottom line. With 42
                // and 26, the top is (42 - 1 - 26) / 2 = 7.
                Rectangle busca = new Rectangle(margem, (altPainel - 1 - altMoldura) / 2, larguraBusca, altMoldura);
                int esquerdaPilulas = busca.Right + E4X(12);
                // The width is clamped at zero when the panel is narrower than the search box and
                // margins.
                int larguraUtil = Math.Max(0, panel1.ClientSize.Width - esquerdaPilulas - margem);

                // The width is set before the pills are rebuilt, because the category pills are
                // fitted to mPilulasParametros4X.Width.
                mPilulasParametros4X.Width = larguraUtil;
                DefinirPilulasParametros4X();

                if (mPilulasParametros4X.LarguraTotal <= larguraUtil)
                {
                    // Cabem ao lado da busca.
                    panel1.Height = altPainel;
                    mPilulasParametros4X.Bounds = new Rectangle(esquerdaPilulas, 0, larguraUtil, altPainel - 1);
                }
                else
                {
                    // Descem para baixo do campo, que passa a ocupar a largura toda.
                    busca.Width = Math.Max(larguraBusca, panel1.ClientSize.Width - margem * 2);
                    int larguraFaixa = Math.Max(0, panel1.ClientSize.Width - margem * 2);
                    // The strip height is asked for the full row width, because the strip wraps
                    // across the whole panel.
                    int alturaFaixa = mPilulasParametros4X.AlturaPara(larguraFaixa);
                    // The panel grows by the wrapped strip plus E4X(8). This triggers Resize
                    // again, which the flag absorbs.
                    panel1.Height = altPainel + alturaFaixa + E4X(8);
                    mPilulasParametros4X.Bounds = new Rectangle(margem, altPainel - E4X(1), larguraFaixa, alturaFaixa);
                }

                mMolduraBusca4X.DefinirArea(txt_frmConfiguracaoReader_buscar, busca);
                // Repaints so the bottom line follows the new panel height.
                panel1.Invalidate();
            }
            finally { mDispondoBusca4X = false; }
        }

        private void EstilizarGradeParametros4X()
        {
            DataGridView g = dgvParametros;

            AtivarBufferDuplo4X(g);
            EstilizarGradeComum4X(g);

            // The category columns stay in the grid but are hidden; grouping is shown with group
            // rows instead.
            g.Columns["colCatId"].Visible = false;
            g.Columns["colCategoria"].Visible = false;
            g.Columns["colParametro"].Width = E4X(236);
            g.Columns["colParametro"].MinimumWidth = E4X(150);
            g.Columns["colDescricao"].MinimumWidth = E4X(160);
            g.Columns["colDescricao"].DefaultCellStyle.ForeColor = LANLENOR.Class.Tema4X.Texto2;
            g.Columns["colValor"].Width = E4X(138);
            g.Columns["colValor"].DefaultCellStyle.Font = mFonteCodigo4X;
            g.Columns["colValor"].DefaultCellStyle.ForeColor = LANLENOR.Class.Tema4X.Texto2;
            g.Columns["colNovo"].Width = E4X(172);
            g.Columns["colUnidade"].Width = E4X(58);
            g.Columns["colUnidade"].DefaultCellStyle.ForeColor = LANLENOR.Class.Tema4X.Texto3;
            g.Columns["colFaixa"].Width = E4X(118);
            g.Columns["colFaixa"].DefaultCellStyle.ForeColor = LANLENOR.Class.Tema4X.Texto3;
            g.Columns["colEstado"].Width = E4X(112);

            // The starting width of the parameter column is saved before
            // AplicarColunasParametros4X first runs.
            mLarguraParametro4X = g.Columns["colParametro"].Width;
            AplicarColunasParametros4X();
            // Column widths are reapplied on every size change of the grid.
            g.SizeChanged += (s, e) => ExecutarAcabamento4X(AplicarColunasParametros4X, "AplicarColunasParametros4X");
            g.CellPainting += AoPintarCelulaParametros4X;
            g.CellFormatting += AoFormatarCelulaParametros4X;
            g.RowPrePaint += AoPintarLinhaGrupoParametros4X;
            g.CellMouseClick += AoClicarGrupoParametros4X;
            g.CellMouseEnter += AoEntrarCelulaParametros4X;
            g.KeyDown += AoTeclarGrupoParametros4X;
            g.EditingControlShowing += AoMostrarEditorParametros4X;
            // Both selection and current-cell changes refresh the description line, so keyboard
            // and mouse moves both update it.
            g.SelectionChanged += (s, e) => AtualizarDescricao4X();
            g.CurrentCellChanged += (s, e) => AtualizarDescricao4X();
        }

        private void EstilizarGradeComum4X(DataGridView g)
        {
            g.BorderStyle = BorderStyle.None;
            g.BackgroundColor = LANLENOR.Class.Tema4X.Fundo;
            g.GridColor = LANLENOR.Class.Tema4X.Separador;
            g.CellBorderStyle = DataGridViewCellBorderStyle.SingleHorizontal;
            g.RowHeadersVisible = false;
            // Visual styles are turned off; otherwise WinForms ignores the header colours set
            // below.
            g.EnableHeadersVisualStyles = false;
            g.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
            g.ColumnHeadersDefaultCellStyle.BackColor = Color.FromArgb(250, 251, 252);
            g.ColumnHeadersDefaultCellStyle.ForeColor = LANLENOR.Class.Tema4X.Texto2;
            // The header selection colours match the normal ones, so headers do not change colour
            // when selected.
            g.ColumnHeadersDefaultCellStyle.SelectionBackColor = Color.FromArgb(250, 251, 252);
            g.ColumnHeadersDefaultCellStyle.SelectionForeColor = LANLENOR.Class.Tema4X.Texto2;
            g.ColumnHeadersDefaultCellStyle.Padding = new Padding(E4X(6), 0, 0, 0);
            // Header resizing is turned off so the fixed header height below is kept.
            g.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            g.ColumnHeadersHeight = E4X(V4X_ALTURA_TITULOS);
            g.RowTemplate.Height = E4X(28);
            g.DefaultCellStyle.ForeColor = LANLENOR.Class.Tema4X.Texto;
            g.DefaultCellStyle.Padding = new Padding(E4X(6), 0, E4X(4), 0);
        }

        // O filtro das pílulas entra como filtro extra da grade; montagem,
        // filtro e mudança de estado refazem grupos, recolhidos e contagens.
        private void LigarParametros4X()
        {
            // The grid's own filter also consults the pill filter for each parameter.
            _gridParametros.FiltroExtra = PassaNoFiltro4X;
            _gridParametros.Montado += (s, e) => AoMontarParametros4X();
            _gridParametros.Filtrado += (s, e) => AoFiltrarParametros4X();
            _gridParametros.EstadoMudou += AoMudarEstadoParametro4X;
            // A category change rebuilds the pills, so the marked category and the "+x" pill
            // follow it.
            cboCategoria.SelectedIndexChanged += (s, e) => DefinirPilulasParametros4X();

            // If rows already exist when the handlers are attached, the Montado handler would not
            // cover them, so the same work runs now.
            if (_gridParametros.Total > 0)
                AoMontarParametros4X();
        }

        private void AoMontarParametros4X()
        {
            // Group rows come first, because the count step walks mLinhasGrupo4X.
            ExecutarAcabamento4X(InserirLinhasDeGrupo4X, "InserirLinhasDeGrupo4X");
            ExecutarAcabamento4X(AtualizarContagensParametros4X, "AtualizarContagensParametros4X");
        }

        // O catálogo já chega agrupado. Antes de cada troca de grupo entra uma
        // linha de grupo, somente leitura.
        private void InserirLinhasDeGrupo4X()
        {
            // The list is rebuilt from scratch; entries from an earlier build are dropped.
            mLinhasGrupo4X.Clear();

            // Starts as null, so the first parameter row always opens a group and grupo is set
            // before it is used.
            int? grupoAtual = null;
            GrupoParametros4X grupo = null;

            dgvParametros.SuspendLayout();
            try
            {
                for (int i = 0; i < dgvParametros.Rows.Count; i++)
                {
                    // Rows without a ParametroCatalogo tag are skipped, including group rows.
                    ParametroCatalogo p = dgvParametros.Rows[i].Tag as ParametroCatalogo;
                    if (p == null)
                        continue;

                    // ChaveGrupo4X is compared with the previous key. This works only because rows
                    // arrive already ordered by group.
                    if (grupoAtual != ChaveGrupo4X(p))
                    {
                        grupoAtual = ChaveGrupo4X(p);
                        grupo = new GrupoParametros4X { Id = ChaveGrupo4X(p), Nome = NomeGrupo4X(p) };
                        InserirLinhaDeGrupo4X(i, grupo);
                        // The insert pushes the parameter to i + 1, so i moves with it. Take rows
                        // A1, A2, B1: a group row for A goes in at 0, A1 and A2 follow, then a
                        // group row for B goes in at 3 and i becomes 4 for B1. The loop reads
                        // Rows.Count on each pass, so the added rows are covered.
                        i++;
                    }
                    grupo.Total++;
                    PrepararLinhaParametro4X(dgvParametros.Rows[i], p);
                }
            }
            finally { dgvParametros.ResumeLayout(); }
        }

        private void InserirLinhaDeGrupo4X(int indice, GrupoParametros4X grupo)
        {
            // CreateCells shapes the row to the grid's current columns before it is inserted.
            DataGridViewRow linha = new DataGridViewRow();
            linha.CreateCells(dgvParametros);
            linha.Tag = grupo;
            linha.Height = E4X(28);
            dgvParametros.Rows.Insert(indice, linha);

            // The row is read back from the grid after the insert, so ReadOnly and the stored list
            // entry refer to the row the grid holds.
            DataGridViewRow nova = dgvParametros.Rows[indice];
            nova.ReadOnly = true;
            mLinhasGrupo4X.Add(nova);
        }

        private void PrepararLinhaParametro4X(DataGridViewRow linha, ParametroCatalogo p)
        {
            linha.Height = E4X(28);
            linha.Cells["colParametro"].Style.ForeColor = LANLENOR.Class.Tema4X.Texto;

            DataGridViewCell valor = linha.Cells["colNovo"];
            // Check-box cells get left alignment with a small indent; text cells get the code font
            // and a wider padding.
            if (valor is DataGridViewCheckBoxCell)
            {
                valor.Style.Alignment = DataGridViewContentAlignment.MiddleLeft;
                valor.Style.Padding = new Padding(E4X(7), 0, 0, 0);
            }
            else
            {
                valor.Style.Font = mFonteCodigo4X;
                valor.Style.Padding = new Padding(E4X(12), E4X(5), E4X(10), E4X(5));
            }
        }

        private void AlternarGrupo4X(GrupoParametros4X grupo)
        {
            // Works as a toggle: Remove returns false for a group that is not collapsed, and then
            // it is added.
            if (!mCategoriasRecolhidas4X.Remove(grupo.Id))
                mCategoriasRecolhidas4X.Add(grupo.Id);

            // A pending edit is committed before refiltering, because the edited row may be
            // hidden.
            if (dgvParametros.IsCurrentCellInEditMode)
                dgvParametros.EndEdit();

            // Refaz o filtro; os recolhidos são aplicados depois dele, no Filtrado.
            Filtro_Alterado(this, EventArgs.Empty);
        }

        // Depois de cada filtro, esconde as linhas dos grupos recolhidos.
        private void AoFiltrarParametros4X()
        {
            ExecutarAcabamento4X(AplicarRecolhidos4X, "AplicarRecolhidos4X");
        }

        private void AplicarRecolhidos4X()
        {
            // Counts visible parameters per group before hiding collapsed ones. A collapsed group
            // therefore keeps its header when it has matching rows.
            Dictionary<int, int> visiveis = new Dictionary<int, int>();

            foreach (DataGridViewRow linha in _gridParametros.Linhas)
            {
                // Every row in _gridParametros.Linhas is expected to carry a ParametroCatalogo
                // tag; the cast throws otherwise.
                ParametroCatalogo p = (ParametroCatalogo)linha.Tag;
                // Rows already hidden by the filter are not counted.
                if (!linha.Visible)
                    continue;

                int total;
                // TryGetValue leaves total at 0 for a new group, so the first row stores 1.
                visiveis.TryGetValue(ChaveGrupo4X(p), out total);
                visiveis[ChaveGrupo4X(p)] = total + 1;

                if (mCategoriasRecolhidas4X.Contains(ChaveGrupo4X(p)))
                    linha.Visible = false;
            }

            // Linha de grupo sem nada dentro não aparece: na busca que zera um
            // grupo, o nome órfão só atrapalhava.
            foreach (DataGridViewRow g in mLinhasGrupo4X)
                g.Visible = visiveis.ContainsKey(((GrupoParametros4X)g.Tag).Id);
        }

        private bool PassaNoFiltro4X(ParametroCatalogo p)
        {
            switch (mFiltroParametros4X)
            {
                case FiltroParametros4X.Alterados: return _gridParametros.Estado(p.Chave) == EstadoParametro.Alterado;
                case FiltroParametros4X.Perigosos: return p.Perigoso;
                case FiltroParametros4X.SoEscrita: return !p.Legivel;
                default: return true;
            }
        }

        private GrupoParametros4X GrupoDaLinha4X(int indice)
        {
            // Clicks on column headers come with index -1; they, and any out-of-range index, give
            // null.
            if (indice < 0 || indice >= dgvParametros.Rows.Count)
                return null;
            return dgvParametros.Rows[indice].Tag as GrupoParametros4X;
        }

        private void AoClicarGrupoParametros4X(object sender, DataGridViewCellMouseEventArgs e)
        {
            GrupoParametros4X grupo = GrupoDaLinha4X(e.RowIndex);
            // Only a left click on a group row toggles it; other rows keep normal grid behaviour.
            if (grupo != null && e.Button == MouseButtons.Left)
                AlternarGrupo4X(grupo);
        }

        private void AoEntrarCelulaParametros4X(object sender, DataGridViewCellEventArgs e)
        {
            // The hand cursor marks group rows as clickable.
            dgvParametros.Cursor = GrupoDaLinha4X(e.RowIndex) != null ? Cursors.Hand : Cursors.Default;
        }

        private void AoTeclarGrupoParametros4X(object sender, KeyEventArgs e)
        {
            // Only Space or Enter with no modifiers, on a current cell, can toggle a group.
            if (dgvParametros.CurrentCell == null ||
                (e.KeyCode != Keys.Space && e.KeyCode != Keys.Return) ||
                e.Modifiers != Keys.None)
                return;

            GrupoParametros4X grupo = GrupoDaLinha4X(dgvParametros.CurrentCell.RowIndex);
            if (grupo == null)
                return;

            // Both flags stop the grid from also handling the key, such as moving down a row on
            // Enter.
            e.Handled = true;
            e.SuppressKeyPress = true;
            AlternarGrupo4X(grupo);
        }

        // Agenda uma só recontagem por vez na fila da tela, em vez de uma por mudança.
        private void AoMudarEstadoParametro4X(string chave, EstadoParametro estado)
        {
            // The flag merges a burst of state changes into one recount. A missing handle also
            // skips it, because BeginInvoke needs one.
            if (mContagemAgendada4X || !TelaAtiva || !IsHandleCreated)
                return;

            mContagemAgendada4X = true;
            BeginInvoke(new Action(() =>
            {
                // The flag is cleared before the recount, so changes made during it can schedule
                // another.
                mContagemAgendada4X = false;
                // The screen may have become inactive between posting and running, so this is
                // checked again.
                if (TelaAtiva)
                    ExecutarAcabamento4X(AtualizarContagensParametros4X, "AtualizarContagensParametros4X");
            }));
        }

        private void AtualizarContagensParametros4X()
        {
            Dictionary<int, int> alteradosPorGrupo = new Dictionary<int, int>();
            // Reset on each pass, because the loop rebuilds the total from the current states.
            mTotalAlterados4X = 0;

            foreach (DataGridViewRow linha in _gridParametros.Linhas)
            {
                ParametroCatalogo p = (ParametroCatalogo)linha.Tag;
                if (_gridParametros.Estado(p.Chave) != EstadoParametro.Alterado)
                    continue;

                mTotalAlterados4X++;
                int total;
                alteradosPorGrupo.TryGetValue(ChaveGrupo4X(p), out total);
                alteradosPorGrupo[ChaveGrupo4X(p)] = total + 1;
            }

            foreach (DataGridViewRow linha in mLinhasGrupo4X)
            {
                GrupoParametros4X grupo = (GrupoParametros4X)linha.Tag;
                int alterados;
                alteradosPorGrupo.TryGetValue(grupo.Id, out alterados);
                // Unchanged groups are skipped, so only group rows whose count moved are
                // repainted.
                if (grupo.Alterados == alterados)
                    continue;

                grupo.Alterados = alterados;
                // A stored row no longer in the grid has index -1 and is not invalidated.
                if (linha.Index >= 0)
                    dgvParametros.InvalidateRow(linha.Index);
            }

            // Runs after the loop, because the "Alterados" pill and the Enviar tooltip read the
            // new mTotalAlterados4X.
            DefinirPilulasParametros4X();
            AtualizarDicaEnviar4X();

            // The footer and header are repainted after the counts change.
            mRodapeParametros4X.Invalidate();
            mCabecalhoParametros4X.Invalidate();

            AtualizarSituacoesRecebendo4X();
        }

        // A dica do Enviar mostra quantos parâmetros foram alterados.
        private void AtualizarDicaEnviar4X()
        {
            // With no changes the default translated tooltip comes back instead of a count text.
            if (mTotalAlterados4X == 0)
            {
                tsbSendUpload.ToolTipText = LANLENOR.Class.LanguageManager.T("frmConfiguracaoReader_tsbSendUpload_ToolTipText");
                return;
            }

            tsbSendUpload.ToolTipText = TextoPlural4X("enviarUma", "enviarVarias", mTotalAlterados4X);
        }

        private static string TextoPlural4X(string chaveUm, string chaveVarios, int n)
        {
            // n == 1 picks the singular key; any other n, for example 3, picks the plural key and
            // formats 3 into it.
            return string.Format(CultureInfo.CurrentCulture, Texto4X(n == 1 ? chaveUm : chaveVarios), n);
        }

        // Monta as pílulas de filtro com suas contagens e, depois delas, as de
        // categoria.
        private void DefinirPilulasParametros4X()
        {
            // This can be called from the combo box handler or a layout pass before the strip is
            // built.
            if (mPilulasParametros4X == null)
                return;

            // Counts are taken over every row in Linhas, regardless of the current filter.
            int perigosos = 0, soEscrita = 0;
            Dictionary<int, int> porCategoria = new Dictionary<int, int>();
            foreach (DataGridViewRow linha in _gridParametros.Linhas)
            {
                ParametroCatalogo p = (ParametroCatalogo)linha.Tag;
                if (p.Perigoso) perigosos++;
                if (!p.Legivel) soEscrita++;
                int n;
                porCategoria.TryGetValue(p.Categoria, out n);
                porCategoria[p.Categoria] = n + 1;
            }

            List<LANLENOR.Class.Pilula4X> pilulas = new List<LANLENOR.Class.Pilula4X>();
            AcrescentarFiltro4X(pilulas, FiltroParametros4X.Todos, "todos", _gridParametros.Total);
            AcrescentarFiltro4X(pilulas, FiltroParametros4X.Alterados, "alterados", mTotalAlterados4X);
            AcrescentarFiltro4X(pilulas, FiltroParametros4X.Perigosos, "perigosos", perigosos);
            AcrescentarFiltro4X(pilulas, FiltroParametros4X.SoEscrita, "soEscrita", soEscrita);

            // Saved so the category menu can show counts without counting again.
            mContagemCategorias4X = porCategoria;
            AcrescentarCategorias4X(pilulas, porCategoria);
            mPilulasParametros4X.Definir(pilulas);
        }

        private void AcrescentarFiltro4X(
            List<LANLENOR.Class.Pilula4X> pilulas, FiltroParametros4X filtro, string chaveTexto, int contagem)
        {
            // Dados holds the enum value; AcionarPilulaParametros4X uses that to tell filter pills
            // from category pills.
            pilulas.Add(new LANLENOR.Class.Pilula4X
            {
                Chave = filtro.ToString(),
                Texto = Texto4X(chaveTexto),
                Contagem = contagem,
                Marcada = mFiltroParametros4X == filtro,
                Dados = filtro
            });
        }

        private void AcrescentarCategorias4X(List<LANLENOR.Class.Pilula4X> pilulas, Dictionary<int, int> porCategoria)
        {
            int totalCategorias = cboCategoria.Items.Count - 1; // tira o "Todos"
            // With no real category or no catalog, neither a separator nor category pills are
            // added.
            if (totalCategorias <= 0 || _catalogo == null)
                return;

            pilulas.Add(new LANLENOR.Class.Pilula4X { Separador = true });

            ItemCategoria escolhida = cboCategoria.SelectedItem as ItemCategoria;

            if (mLateralAberta4X)
            {
                // Com a lateral aberta, uma única pílula mostra a categoria
                // escolhida e abre o menu.
                bool porta = escolhida != null && escolhida.Id > 0;
                LANLENOR.Class.Pilula4X categorias = new LANLENOR.Class.Pilula4X
                {
                    Chave = V4X_PILULA_MAIS,
                    Texto = porta ? _catalogo.NomeCategoria(escolhida.Id) : Texto4X("categorias"),
                    Contagem = porta ? ContagemDe4X(porCategoria, escolhida.Id) : totalCategorias,
                    Marcada = porta,
                    Seta = true,
                    Dados = 1
                };
                // The pill may be shortened to fit, down to one letter. It is added whether or not
                // it fits.
                CabeNaLinha4X(pilulas, categorias, 1);
                pilulas.Add(categorias);
                return;
            }

            // Width already taken by the filter pills and the separator.
            int usada = 0;
            foreach (LANLENOR.Class.Pilula4X filtro in pilulas)
                usada += mPilulasParametros4X.LarguraDe(filtro);

            int qtd = 0;
            // At most five category pills are shown directly; the rest go behind the "+x" pill.
            for (; qtd < totalCategorias && qtd < 5;)
            {
                ItemCategoria item = (ItemCategoria)cboCategoria.Items[qtd + 1];
                LANLENOR.Class.Pilula4X pilula = new LANLENOR.Class.Pilula4X
                {
                    Chave = V4X_PILULA_CATEGORIA + item.Id.ToString(CultureInfo.InvariantCulture),
                    Texto = _catalogo.NomeCategoria(item.Id),
                    Contagem = ContagemDe4X(porCategoria, item.Id),
                    Marcada = escolhida != null && escolhida.Id == item.Id && item.Id > 0,
                    Dados = qtd + 1
                };

                int largura = mPilulasParametros4X.LarguraDe(pilula);
                // Room is kept for a "+x" pill when categories remain. With 8 categories and this
                // pill being the third (qtd 2), "+5" is measured, since 8 - 2 - 1 = 5.
                int maisDepois = qtd + 1 < totalCategorias
                    ? mPilulasParametros4X.LarguraDe(PilulaMais4X(totalCategorias - qtd - 1, null))
                    : 0;
                // Stops at the first category that, together with the reserved "+x", would
                // overflow the strip.
                if (usada + largura + maisDepois > mPilulasParametros4X.Width)
                    break;

                pilulas.Add(pilula);
                usada += largura;
                qtd++;
            }

            if (qtd < totalCategorias)
            {
                LANLENOR.Class.Pilula4X mais = MaisCategorias4X(totalCategorias, qtd, escolhida);
                // Se nem o "+x" couber, devolve categorias até ele caber.
                while (!CabeNaLinha4X(pilulas, mais, 8) && qtd > 0)
                {
                    pilulas.RemoveAt(pilulas.Count - 1);
                    qtd--;
                    mais = MaisCategorias4X(totalCategorias, qtd, escolhida);
                }
                pilulas.Add(mais);
            }
        }

        private LANLENOR.Class.Pilula4X MaisCategorias4X(int total, int mostradas, ItemCategoria escolhida)
        {
            // Shown categories sit at combo box indexes 1 to mostradas. A selected index above
            // that means the chosen category is behind "+x". With 3 shown and index 5 chosen, the
            // pill shows that category's name and is marked.
            bool escondida = escolhida != null && escolhida.Id > 0 &&
                cboCategoria.SelectedIndex > mostradas;
            LANLENOR.Class.Pilula4X mais = PilulaMais4X(total - mostradas, escondida ? _catalogo.NomeCategoria(escolhida.Id) : null);
            // Dados is the first hidden index, so the menu opens at the categories not already
            // shown as pills.
            mais.Dados = mostradas + 1;
            return mais;
        }

        private bool CabeNaLinha4X(List<LANLENOR.Class.Pilula4X> pilulas, LANLENOR.Class.Pilula4X pilula, int minimoLetras)
        {
            int usada = 0;
            foreach (LANLENOR.Class.Pilula4X filtro in pilulas)
                usada += mPilulasParametros4X.LarguraDe(filtro);
            // The strip gets the width left after the pills already in the list and may shorten
            // the text; its answer is returned unchanged.
            return mPilulasParametros4X.EncurtarParaCaber(pilula, mPilulasParametros4X.Width - usada, minimoLetras);
        }

        private static LANLENOR.Class.Pilula4X PilulaMais4X(int quantas, string escolhida)
        {
            return new LANLENOR.Class.Pilula4X
            {
                Chave = V4X_PILULA_MAIS,
                Texto = escolhida ?? string.Format(CultureInfo.CurrentCulture, Texto4X("maisCategorias"), quantas),
                Marcada = escolhida != null,
                Seta = true
            };
        }

        private static int ContagemDe4X(Dictionary<int, int> porCategoria, int id)
        {
            int n;
            // Categories with no rows count as 0.
            return porCategoria.TryGetValue(id, out n) ? n : 0;
        }

        private void AoAcionarPilulaParametros4X(object sender, LANLENOR.Class.Pilula4XEventArgs e)
        {
            ExecutarAcabamento4X(
                () => AcionarPilulaParametros4X(e.Pilula),
                "AcionarPilulaParametros4X");
        }

        private void AcionarPilulaParametros4X(LANLENOR.Class.Pilula4X pilula)
        {
            // Ends editing first, so a pending value is committed before the grid is filtered
            // again.
            if (dgvParametros.IsCurrentCellInEditMode)
                dgvParametros.EndEdit();

            if (pilula.Dados is FiltroParametros4X filtro)
            {
                mFiltroParametros4X = filtro;
                if (filtro == FiltroParametros4X.Todos && cboCategoria.SelectedIndex > 0)
                {
                    cboCategoria.SelectedIndex = 0; // recalcula o filtro no evento dele
                    return;
                }
                // The pills are rebuilt after filtering so the marked filter follows the choice.
                Filtro_Alterado(this, EventArgs.Empty);
                DefinirPilulasParametros4X();
                return;
            }

            // The "+x" pill and the single side-panel pill share this key, and both open the menu.
            if (pilula.Chave == V4X_PILULA_MAIS)
            {
                AbrirMenuCategorias4X(pilula);
                return;
            }

            // Any other pill is a category pill whose Dados is its combo box index.
            EscolherCategoria4X((int)pilula.Dados);
        }

        // Clicar na categoria já ativa a desativa.
        private void EscolherCategoria4X(int indice)
        {
            cboCategoria.SelectedIndex = cboCategoria.SelectedIndex == indice ? 0 : indice;
        }

        private void AbrirMenuCategorias4X(LANLENOR.Class.Pilula4X pilula)
        {
            // The menu is rebuilt on each opening, so it reflects the current selection and
            // counts.
            mMenuCategorias4X.Items.Clear();

            // Starts at the pill's Dados, falling back to index 1 when it has none.
            int primeiro = pilula.Dados is int aux ? aux : 1;

            if (cboCategoria.SelectedIndex > 0)
            {
                AcrescentarItemMenu4X(0);
                mMenuCategorias4X.Items.Add(new ToolStripSeparator());
            }
            for (int i = primeiro; i < cboCategoria.Items.Count; i++)
                AcrescentarItemMenu4X(i);

            // The menu opens under the "mais" pill. If that pill is not found, the empty rectangle
            // puts it near the strip's top-left.
            LANLENOR.Class.Pilula4X da = mPilulasParametros4X.Buscar(V4X_PILULA_MAIS);
            Rectangle area = da != null ? mPilulasParametros4X.AreaDe(da) : Rectangle.Empty;
            mMenuCategorias4X.Show(mPilulasParametros4X, new Point(area.Left, area.Bottom + E4X(3)));
        }

        private void AcrescentarItemMenu4X(int indice)
        {
            ItemCategoria item = (ItemCategoria)cboCategoria.Items[indice];
            bool todos = indice == 0;
            // Item 0 keeps its own Nome; other items take the catalog name when a catalog is
            // loaded.
            string nome = todos || _catalogo == null ? item.Nome : _catalogo.NomeCategoria(item.Id);
            // Counts come from mContagemCategorias4X as saved by the last
            // DefinirPilulasParametros4X.
            int contagem = todos
                ? _gridParametros.Total
                : ContagemDe4X(mContagemCategorias4X, item.Id);
            bool marcada = cboCategoria.SelectedIndex == indice && indice > 0;

            // Each click sets the combo box index captured for that item, and the combo box
            // handlers do the rest.
            mListaCategorias4X.Acrescentar(nome, todos ? "modulos" : GradeParametros4X.IconeCategoria(item.Id), contagem, marcada,
                (s, e) => cboCategoria.SelectedIndex = indice);
        }

        #endregion

    }
}
