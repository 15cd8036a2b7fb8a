/*
 * Drives the collapsible side panel of the reader configuration form that lists the fields being
 * received. The panel groups those fields under painted header rows, filters them with pills and a
 * search box, keeps a short history of numeric values for each field, and shows a status for each
 * group. It can be opened and closed, resized by dragging a divider, and reached with keyboard
 * shortcuts; the open or closed choice is saved for each user. Grid events from _gridRecebendo
 * (Montado, PacoteAplicado, Filtrado) drive the rebuild, recount and collapse steps. Shared state
 * such as mGruposRecebendo4X, mTendencias4X and mFiltroRecebendo4X ties the handlers together.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;

namespace LANLENOR
{
    public partial class frmConfiguracaoReader : System.Windows.Forms.Form, LANLENOR.Class.IFormularioTraduzivel
    {
        // - FILTROS: a lupa fica a direita e as pilulas ocupam o resto da faixa.
        private void DisporFaixaFiltros4X()
        {
            // The magnifier sits in a square of this size, and folga is the left inset of the pill
            // box.
            int diametroLupa = E4X(26);
            int folga = E4X(11);

            // The pill box gets whatever width is left after the magnifier, its right margin and
            // the left inset. The width is clamped at zero so a very narrow strip never produces a
            // negative rectangle.
            int larguraCaixa = Math.Max(0, mFaixaFiltros4X.ClientSize.Width - diametroLupa - E4X(12) - folga);
            // The strip grows to fit the pills at that width, but never falls below E4X(38). This
            // lets the pills wrap onto more lines without being cut off.
            int alturaFaixa = Math.Max(E4X(38), mPilulasRecebendo4X.AlturaPara(larguraCaixa) + E4X(14));
            // The height is assigned only when it changes, so calling this after every recount
            // does not trigger extra layout passes.
            if (mFaixaFiltros4X.Height != alturaFaixa)
            {
                mFaixaFiltros4X.Height = alturaFaixa;
            }

            // The hit area for the magnifier is anchored to the right edge, E4X(8) in from it.
            // AoClicarFaixaFiltros4X tests clicks against this same rectangle.
            mAreaLupa4X = new System.Drawing.Rectangle(
                mFaixaFiltros4X.ClientSize.Width - diametroLupa - E4X(8), E4X(6),
                diametroLupa, diametroLupa);
            // The pills fill the strip from the left inset, one pixel shorter than the strip.
            mPilulasRecebendo4X.Bounds = new System.Drawing.Rectangle(folga, 0, larguraCaixa, alturaFaixa - 1);
        }

        // - A GRADE: sem cabecalho, com linhas de grupo e uma coluna de tendencia.
        private void EstilizarGradeRecebendo4X()
        {
            System.Windows.Forms.DataGridView grade = dgvRecebendo;

            // Double buffering and the shared style are applied first, so the settings that follow
            // override the common ones.
            AtivarBufferDuplo4X(grade);
            EstilizarGradeComum4X(grade);
            grade.ColumnHeadersVisible = false;
            // Group rows and field rows both use this height. AoMontarRecebendo4X and
            // InserirGrupoRecebendo4X reapply it to each row.
            grade.RowTemplate.Height = E4X(V4X_ALTURA_LINHA_RECEBENDO);

            System.Windows.Forms.DataGridViewTextBoxColumn coluna = new System.Windows.Forms.DataGridViewTextBoxColumn();
            coluna.Name = V4X_COL_TENDENCIA;
            coluna.ReadOnly = true;
            coluna.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            grade.Columns.Add(coluna);
            // Giving the new column colHa's display index pushes colHa one place to the right. The
            // trend column therefore appears just before colHa.
            coluna.DisplayIndex = grade.Columns["colHa"].DisplayIndex;

            // The group id and group name columns are hidden because the group is shown by the
            // painted header rows instead.
            grade.Columns["colGrupoId"].Visible = false;
            grade.Columns["colGrupo"].Visible = false;
            grade.Columns["colInformacao"].AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            grade.Columns["colInformacao"].MinimumWidth = E4X(120);
            grade.Columns["colInformacao"].DefaultCellStyle.Padding = new System.Windows.Forms.Padding(E4X(17), 0, E4X(4), 0);
            // The two Fill columns share the free width 55 to 45, so each keeps its ratio while
            // never going below its MinimumWidth.
            grade.Columns["colInformacao"].FillWeight = 55F;
            grade.Columns["colUltimoValor"].AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            grade.Columns["colUltimoValor"].FillWeight = 45F;
            grade.Columns["colUltimoValor"].MinimumWidth = E4X(110);
            grade.Columns["colUltimoValor"].DefaultCellStyle.Font = mFonteCodigoNegrito4X;

            grade.Columns["colUnidadeRecebida"].Width = E4X(38);
            grade.Columns["colUnidadeRecebida"].DefaultCellStyle.ForeColor = LANLENOR.Class.Tema4X.Texto3;
            grade.Columns["colUnidadeRecebida"].DefaultCellStyle.Padding = new System.Windows.Forms.Padding(E4X(2), 0, 0, 0);
            grade.Columns[V4X_COL_TENDENCIA].Width = E4X(104);
            grade.Columns["colHa"].Width = E4X(58);
            grade.Columns["colHa"].DefaultCellStyle.ForeColor = LANLENOR.Class.Tema4X.Texto3;
            grade.Columns["colHa"].DefaultCellStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            grade.Columns["colHa"].DefaultCellStyle.Padding = new System.Windows.Forms.Padding(0, 0, E4X(6), 0);

            // RowPrePaint draws group rows in full. CellPainting handles the cells, and the mouse
            // and key handlers turn group rows into toggles.
            grade.RowPrePaint += new System.Windows.Forms.DataGridViewRowPrePaintEventHandler(AoPintarLinhaGrupoRecebendo4X);
            grade.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(AoPintarCelulaRecebendo4X);
            grade.CellMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(AoClicarGrupoRecebendo4X);
            // - O PONTEIRO: maozinha nas linhas de grupo, cursor comum no resto.
            grade.CellMouseMove += new System.Windows.Forms.DataGridViewCellMouseEventHandler(AoMoverMouseRecebendo4X);
            // - O TECLADO: Space e Enter abrem e recolhem o grupo focado.
            grade.KeyDown += new System.Windows.Forms.KeyEventHandler(AoTeclarGrupoRecebendo4X);
        }

        /// <summary>
        /// WinForms lays out docked children from the highest child index down. This order fixes
        /// which control claims its space first, and the grid at index 0 is laid out last. It must
        /// be rerun whenever one of these controls changes visibility.
        /// </summary>
        private void OrdenarPainelRecebendo4X()
        {
            System.Windows.Forms.Control.ControlCollection controles = mPainelRecebendo4X.Controls;
            controles.SetChildIndex(dgvRecebendo, 0);
            controles.SetChildIndex(pnlFiltroRecebendo, 1);
            controles.SetChildIndex(mFaixaFiltros4X, 2);
            controles.SetChildIndex(mAvisoSimulada4X, 3);
            controles.SetChildIndex(mCabecalhoRecebendo4X, 4);
        }

        private void LigarRecebendo4X()
        {
            // Hooks the panel into _gridRecebendo. The extra filter adds the pill filter to the
            // grid's own filtering, and each event handler runs through ExecutarAcabamento4X under
            // its method name.
            _gridRecebendo.TextoAusente = "–";
            _gridRecebendo.CorLinhaChegando = LANLENOR.Class.Tema4X.Fundo;
            _gridRecebendo.FiltroExtra = PassaNoFiltroRecebendo4X;
            _gridRecebendo.Montado += (s, e) => ExecutarAcabamento4X(AoMontarRecebendo4X, "AoMontarRecebendo4X");
            _gridRecebendo.PacoteAplicado += (s, e) => ExecutarAcabamento4X(AoAplicarPacote4X, "AoAplicarPacote4X");
            // After every filter pass, the group collapse state is applied again on top of it.
            _gridRecebendo.Filtrado += (s, e) => ExecutarAcabamento4X(AplicarRecolhidosRecebendo4X, "AplicarRecolhidosRecebendo4X");
            mCorpo4X.Resize += (s, e) => AjustarLarguraLateral4X();

            // If the catalog is already loaded before wiring, Montado has already passed, so the
            // group rows are built here instead.
            if (_catalogo != null)
            {
                AoMontarRecebendo4X();
            }
        }

        // A preferencia da lateral aberta e guardada por usuario.
        private string ChavePreferenciaLateral4X()
        {
            // The user id is formatted with the invariant culture, so the key is the same whatever
            // the current culture.
            return "lateral.frmConfiguracaoReader.u" + gv.GlobalVariables.idUsuarioLogado.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        private bool LerLateralAberta4X()
        {
            // A missing preference reads as "0", so the panel starts closed until the user opens
            // it.
            return LANLENOR.Class.Interruptor4X.Ler(ChavePreferenciaLateral4X(), "0") == "1";
        }

        private void AlternarLateral4X(bool abrir)
        {
            // Asking for the current state does nothing and saves nothing.
            if (abrir == mLateralAberta4X)
            {
                return;
            }

            // The state is applied first and the preference is stored afterwards as "1" or "0".
            // LerLateralAberta4X reads it back later.
            ExecutarAcabamento4X(() => AplicarEstadoLateral4X(abrir), "AplicarEstadoLateral4X");
            LANLENOR.Class.Interruptor4X.Gravar(ChavePreferenciaLateral4X(), abrir ? "1" : "0");
        }

        private void AplicarEstadoLateral4X(bool aberta)
        {
            // This guard stops a nested call while a toggle is in progress, for example from a
            // resize raised by the visibility changes below.
            if (mAlternandoLateral4X)
            {
                return;
            }

            mAlternandoLateral4X = true;
            mCorpo4X.SuspendLayout();
            try
            {
                mLateralAberta4X = aberta;
                // Closed, only the narrow strip shows; open, only the receiving panel shows.
                mTira4X.Visible = !aberta;
                mPainelRecebendo4X.Visible = aberta;
                if (!aberta)
                {
                    // Closing forgets the dragged width, so reopening starts again from the
                    // default open width.
                    mLarguraArrastada4X = null;
                }
                mEspacoLateral4X.Cursor = aberta ? System.Windows.Forms.Cursors.VSplit : System.Windows.Forms.Cursors.Default;
                mEspacoLateral4X.Invalidate();
                OrdenarPainelRecebendo4X();
                AjustarLarguraLateral4X();
            }
            finally
            {
                // Layout resumes in finally, so an exception cannot leave the body suspended, and
                // the guard is cleared afterwards.
                mCorpo4X.ResumeLayout(true);
                mAlternandoLateral4X = false;
            }

            // The parameter columns and search are laid out again after the body has settled,
            // because the side panel's width changes the space left for them.
            AplicarColunasParametros4X();
            DisporBuscaParametros4X();
        }

        // Fechada, a lateral vira uma tira estreita; aberta, respeita a largura arrastada
        // sem tirar dos parametros mais do que a folga permite.
        private void AjustarLarguraLateral4X()
        {
            // E4X(42) is the width of the closed strip.
            int largura = E4X(42);
            if (mLateralAberta4X)
            {
                // A width the user dragged may shrink the parameters down to their minimum. The
                // default width keeps the larger reserve V4X_LARGURA_PARAMETROS_FOLGA.
                int folgaParametros = mLarguraArrastada4X.HasValue ? V4X_LARGURA_PARAMETROS_MINIMA : V4X_LARGURA_PARAMETROS_FOLGA;
                int maxima = mCorpo4X.ClientSize.Width - mEspacoLateral4X.Width - E4X(folgaParametros);
                int desejada = mLarguraArrastada4X ?? E4X(V4X_LARGURA_LATERAL_ABERTA);
                // The minimum wins over maxima, so on a very narrow body the panel keeps
                // E4X(V4X_LARGURA_LATERAL_MINIMA) even if the parameters lose their reserve.
                largura = Math.Max(E4X(V4X_LARGURA_LATERAL_MINIMA), Math.Min(desejada, maxima));
            }

            if (mLateral4X.Width != largura)
            {
                mLateral4X.Width = largura;
            }
        }

        private void LigarDivisoria4X()
        {
            mEspacoLateral4X.Paint += new System.Windows.Forms.PaintEventHandler(DesenharDivisoria4X);
            mEspacoLateral4X.MouseDown += new System.Windows.Forms.MouseEventHandler(AoPegarDivisoria4X);
            mEspacoLateral4X.MouseMove += new System.Windows.Forms.MouseEventHandler(AoMoverDivisoria4X);
            // Losing mouse capture ends a drag just like releasing the button does.
            mEspacoLateral4X.MouseUp += (s, e) => SoltarDivisoria4X();
            mEspacoLateral4X.MouseCaptureChanged += (s, e) => SoltarDivisoria4X();
            mEspacoLateral4X.MouseEnter += (s, e) => MarcarDivisoria4X(true);
            mEspacoLateral4X.MouseLeave += (s, e) => MarcarDivisoria4X(false);
        }

        private void AoPegarDivisoria4X(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Dragging only works on an open panel and with the left button.
            if (!mLateralAberta4X || e.Button != System.Windows.Forms.MouseButtons.Left)
            {
                return;
            }

            mArrastandoDivisoria4X = true;
            // The start is recorded in screen coordinates, because the divider itself moves while
            // it is dragged. Coordinates local to the control would then drift.
            mArrasteX4X = mEspacoLateral4X.PointToScreen(e.Location).X;
            mArrasteLargura4X = mLateral4X.Width;
            // Capturing the mouse keeps MouseMove events arriving even when the pointer leaves the
            // thin divider.
            mEspacoLateral4X.Capture = true;
            mEspacoLateral4X.Invalidate();
        }

        private void AoMoverDivisoria4X(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (!mArrastandoDivisoria4X)
            {
                return;
            }

            int x = mEspacoLateral4X.PointToScreen(e.Location).X;
            int maxima = mCorpo4X.ClientSize.Width - mEspacoLateral4X.Width - E4X(V4X_LARGURA_PARAMETROS_MINIMA);
            // The panel sits to the right of the divider, so moving left widens it. For example, a
            // start width of 300, a start X of 800 and a current X of 750 give 350 before
            // clamping. The result is kept between the minimum panel width and the width that
            // leaves the parameters their minimum.
            mLarguraArrastada4X = Math.Max(E4X(V4X_LARGURA_LATERAL_MINIMA), Math.Min(mArrasteLargura4X + mArrasteX4X - x, maxima));
            AjustarLarguraLateral4X();
            // Repainting right away keeps the drag visible without waiting for the message queue.
            mCorpo4X.Update();
        }

        private void SoltarDivisoria4X()
        {
            if (!mArrastandoDivisoria4X)
            {
                return;
            }

            mArrastandoDivisoria4X = false;
            mEspacoLateral4X.Invalidate();
        }

        private void MarcarDivisoria4X(bool sobre)
        {
            mSobreDivisoria4X = sobre;
            mEspacoLateral4X.Invalidate();
        }

        // Cinco pontos no meio da divisoria, acesos enquanto o mouse esta sobre ela ou arrastando.
        private void DesenharDivisoria4X(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            if (!mLateralAberta4X)
            {
                return;
            }

            try
            {
                // The dots use the accent color during a hover or drag, and the field-border color
                // otherwise.
                System.Drawing.Color cor = mArrastandoDivisoria4X || mSobreDivisoria4X ? LANLENOR.Class.Tema4X.Acento : LANLENOR.Class.Tema4X.BordaCampo;
                int centroX = mEspacoLateral4X.Width / 2;
                int centroY = mEspacoLateral4X.Height / 2;
                // Five dots are spaced E4X(7) apart, two above and two below the vertical centre.
                for (int i = -2; i <= 2; i++)
                {
                    DesenharPonto4X(e.Graphics, centroX, centroY + i * E4X(7), E4X(3), cor);
                }
            }
            catch (System.Exception ex)
            {
                // A paint error is logged instead of thrown, so a drawing fault does not break the
                // form's paint cycle.
                LANLENOR.Class.ErroHelper.Registrar(ex, "frmConfiguracaoReader.DesenharDivisoria4X");
            }
        }

        private void AoClicarCabecalhoRecebendo4X(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Only a left click inside the arrow area of the header closes the panel.
            if (e.Button == System.Windows.Forms.MouseButtons.Left && mAreaSetaRecebendo4X.Contains(e.Location))
            {
                AlternarLateral4X(false);
            }
        }

        // Ctrl+F busca no lado focado; Ctrl+Tab, Ctrl+Shift+Tab, Ctrl+PageUp e Ctrl+PageDown trocam de lado.
        private bool ProcessarAtalho4X(System.Windows.Forms.Keys teclas)
        {
            // Returns true when the key combination is handled here. With only two sides, each
            // switching shortcut toggles between them whatever its direction.
            switch (teclas)
            {
                case System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.F:
                    FocarBusca4X();
                    return true;
                case System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Tab:
                case System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.PageUp:
                case System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.PageDown:
                case System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift | System.Windows.Forms.Keys.Tab:
                    TrocarLado4X();
                    return true;
                default:
                    return false;
            }
        }

        private bool FocoNoRecebendo4X()
        {
            // Focus counts as being in the receiving panel only while it is open. The closed strip
            // never takes the search shortcut.
            return mLateralAberta4X && mLateral4X.ContainsFocus;
        }

        private void FocarBusca4X()
        {
            // By default the parameters search box gets focus. If focus is inside the open
            // receiving panel, its search is shown and focused instead.
            System.Windows.Forms.TextBox caixa = txt_frmConfiguracaoReader_buscar;
            if (FocoNoRecebendo4X())
            {
                MostrarBuscaRecebendo4X(true);
                caixa = txt_frmConfiguracaoReader_buscarRecebendo;
            }

            caixa.Focus();
            // Selecting the text lets the user type over the previous search at once.
            caixa.SelectAll();
        }

        private void TrocarLado4X()
        {
            // From the receiving panel, focus goes back to the parameters grid. From anywhere
            // else, the panel is opened (this does nothing if it is already open) and its grid is
            // focused.
            if (FocoNoRecebendo4X())
            {
                dgvParametros.Focus();
                return;
            }

            AlternarLateral4X(true);
            dgvRecebendo.Focus();
        }

        private void MostrarBuscaRecebendo4X(bool mostrar)
        {
            pnlFiltroRecebendo.Visible = mostrar;
            // Showing or hiding the search panel changes the docked set, so the child order is
            // applied again. The strip is repainted so the magnifier reflects the new state.
            OrdenarPainelRecebendo4X();
            mFaixaFiltros4X.Invalidate();
        }

        // A lupa abre a busca; ao fechar, a busca e limpa.
        private void AoClicarFaixaFiltros4X(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button != System.Windows.Forms.MouseButtons.Left || !mAreaLupa4X.Contains(e.Location))
            {
                return;
            }

            // The click toggles the search. Closing it with text present clears the text first, so
            // no hidden search keeps filtering the list.
            bool mostrar = !pnlFiltroRecebendo.Visible;
            if (!mostrar && txt_frmConfiguracaoReader_buscarRecebendo.Text.Length > 0)
            {
                txt_frmConfiguracaoReader_buscarRecebendo.Text = string.Empty;
            }

            MostrarBuscaRecebendo4X(mostrar);
            if (mostrar)
            {
                txt_frmConfiguracaoReader_buscarRecebendo.Focus();
            }
        }

        // Insere uma linha de grupo antes do primeiro campo de cada grupo do catalogo.
        private void AoMontarRecebendo4X()
        {
            // Group lists and trends are rebuilt from scratch every time the grid is assembled.
            mGruposRecebendo4X.Clear();
            mTendencias4X.Clear();
            int? grupoAtual = null;
            GrupoRecebendo4X grupo = null;

            dgvRecebendo.SuspendLayout();
            try
            {
                // Field rows are assumed to be ordered by group. A header row is inserted wherever
                // the group id changes. For example, fields of groups 1, 1, 2 become H1, f, f, H2,
                // f, with counts 2 and 1.
                for (int i = 0; i < dgvRecebendo.Rows.Count; i++)
                {
                    // Rows whose Tag is not a CampoCatalogo, such as the group rows themselves,
                    // are skipped.
                    CampoCatalogo campo = dgvRecebendo.Rows[i].Tag as CampoCatalogo;
                    if (campo != null)
                    {
                        if (grupoAtual != campo.Grupo)
                        {
                            grupoAtual = campo.Grupo;
                            grupo = new GrupoRecebendo4X { Grupo = GrupoDoCatalogo4X(campo.Grupo) };
                            InserirGrupoRecebendo4X(i, grupo);
                            // The field moved down one row because of the insert, so the index is
                            // advanced to keep pointing at it.
                            i++;
                        }

                        grupo.Campos++;
                        dgvRecebendo.Rows[i].Height = E4X(V4X_ALTURA_LINHA_RECEBENDO);
                    }
                }
            }
            finally
            {
                dgvRecebendo.ResumeLayout();
            }

            // Clearing the previous signature makes the next packet compare against nothing, so it
            // refilters once.
            mChegandoAntes4X = string.Empty;
            RefiltrarRecebendo4X();
            AtualizarContagensRecebendo4X();
        }

        private GrupoCatalogo GrupoDoCatalogo4X(int id)
        {
            // This is a linear search over the catalog groups. An unknown id gets a placeholder
            // group named with its own number, so the header still has a title.
            foreach (GrupoCatalogo grupo in _catalogo.Grupos)
            {
                if (grupo.Id == id)
                {
                    return grupo;
                }
            }

            return new GrupoCatalogo { Id = id, Nome = id.ToString(System.Globalization.CultureInfo.InvariantCulture) };
        }

        private void InserirGrupoRecebendo4X(int indice, GrupoRecebendo4X grupo)
        {
            System.Windows.Forms.DataGridViewRow nova = new System.Windows.Forms.DataGridViewRow();
            // CreateCells gives the new row one cell for each of the grid's columns before it is
            // inserted.
            nova.CreateCells(dgvRecebendo);
            nova.Tag = grupo;
            nova.Height = E4X(V4X_ALTURA_LINHA_RECEBENDO);
            dgvRecebendo.Rows.Insert(indice, nova);

            System.Windows.Forms.DataGridViewRow linha = dgvRecebendo.Rows[indice];
            foreach (System.Windows.Forms.DataGridViewCell celula in linha.Cells)
            {
                // Every cell of the header carries the group description as its tooltip, or an
                // empty text when there is none.
                celula.ToolTipText = grupo.Grupo.Descricao ?? string.Empty;
            }

            // The row is stored as it sits in the grid. Later passes use it to read its Index and
            // to set Visible.
            mGruposRecebendo4X.Add(linha);
        }

        private GrupoRecebendo4X GrupoRecebendoDaLinha4X(int indice)
        {
            // An out-of-range index, such as -1 for a header or outside hit, returns null, just
            // like a field row does.
            if (indice < 0 || indice >= dgvRecebendo.Rows.Count)
            {
                return null;
            }

            return dgvRecebendo.Rows[indice].Tag as GrupoRecebendo4X;
        }

        private bool SemFiltroRecebendo4X()
        {
            // The list counts as unfiltered only with the Todas pill selected and a search text
            // that is empty after trimming.
            return mFiltroRecebendo4X == FiltroRecebendo4X.Todas && txt_frmConfiguracaoReader_buscarRecebendo.Text.Trim().Length == 0;
        }

        // Sem escolha do usuario, fica recolhido o grupo que nao esta chegando quando nao ha filtro.
        private bool Recolhido4X(GrupoRecebendo4X grupo)
        {
            // An explicit open or close by the user always wins over the automatic rule.
            if (grupo.AbertoPeloUsuario.HasValue)
            {
                return !grupo.AbertoPeloUsuario.Value;
            }

            // Any active filter or search opens every group, so matching fields are never hidden
            // inside a collapsed group.
            return SemFiltroRecebendo4X() && !_gridRecebendo.EstaChegando(grupo.Grupo.Id);
        }

        /// <summary>
        /// This runs after the grid's own filtering. Field rows already hidden by it stay hidden,
        /// and the collapsed groups hide their remaining fields as well.
        /// </summary>
        private void AplicarRecolhidosRecebendo4X()
        {
            System.Collections.Generic.HashSet<int> recolhidos = new System.Collections.Generic.HashSet<int>();
            foreach (System.Windows.Forms.DataGridViewRow linhaGrupo in mGruposRecebendo4X)
            {
                GrupoRecebendo4X grupo = (GrupoRecebendo4X)linhaGrupo.Tag;
                if (Recolhido4X(grupo))
                {
                    recolhidos.Add(grupo.Grupo.Id);
                }
            }

            System.Collections.Generic.HashSet<int> comCampos = new System.Collections.Generic.HashSet<int>();
            foreach (System.Windows.Forms.DataGridViewRow linha in _gridRecebendo.Linhas)
            {
                CampoCatalogo campo = (CampoCatalogo)linha.Tag;
                // A field that passed the filter marks its group as having matches, even when the
                // field itself is about to be hidden by collapsing.
                if (linha.Visible)
                {
                    comCampos.Add(campo.Grupo);
                    if (recolhidos.Contains(campo.Grupo))
                    {
                        linha.Visible = false;
                    }
                }
            }

            foreach (System.Windows.Forms.DataGridViewRow linhaGrupo in mGruposRecebendo4X)
            {
                // A header stays visible as long as at least one of its fields passed the filter.
                // A collapsed group with matches therefore still shows its header, while a group
                // with no matches disappears entirely.
                linhaGrupo.Visible = comCampos.Contains(((GrupoRecebendo4X)linhaGrupo.Tag).Grupo.Id);
            }
        }

        private void RefiltrarRecebendo4X()
        {
            // The top visible row is remembered so filtering does not make the list jump. It is
            // restored only if that row is still visible after filtering.
            int primeira = dgvRecebendo.FirstDisplayedScrollingRowIndex;
            FiltroRecebendo_Alterado(this, System.EventArgs.Empty);
            if (primeira >= 0 && primeira < dgvRecebendo.Rows.Count && dgvRecebendo.Rows[primeira].Visible)
            {
                dgvRecebendo.FirstDisplayedScrollingRowIndex = primeira;
            }
        }

        private void AlternarGrupoRecebendo4X(GrupoRecebendo4X grupo)
        {
            // Storing the current collapsed state as the open flag flips the group. A collapsed
            // group becomes explicitly open, and an open one becomes explicitly closed.
            grupo.AbertoPeloUsuario = Recolhido4X(grupo);
            RefiltrarRecebendo4X();
        }

        private void AoClicarGrupoRecebendo4X(object sender, System.Windows.Forms.DataGridViewCellMouseEventArgs e)
        {
            GrupoRecebendo4X grupo = GrupoRecebendoDaLinha4X(e.RowIndex);
            if (grupo == null || e.Button != System.Windows.Forms.MouseButtons.Left)
            {
                return;
            }

            System.Drawing.Rectangle celula = dgvRecebendo.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false);
            // e.X and e.Y are relative to the cell. Adding the cell's display origin turns them
            // into grid client coordinates, which is how AreaLigar is compared. A click there
            // turns the group on; anywhere else on the header toggles it.
            if (grupo.AreaLigar.Contains(celula.Left + e.X, celula.Top + e.Y))
            {
                ExecutarAcabamento4X(() => LigarGrupo4X(grupo.Grupo), "LigarGrupo4X");
                return;
            }

            ExecutarAcabamento4X(() => AlternarGrupoRecebendo4X(grupo), "AlternarGrupoRecebendo4X");
        }

        private void AoMoverMouseRecebendo4X(object sender, System.Windows.Forms.DataGridViewCellMouseEventArgs e)
        {
            // The hand cursor appears only over group header rows.
            dgvRecebendo.Cursor = GrupoRecebendoDaLinha4X(e.RowIndex) != null ? System.Windows.Forms.Cursors.Hand : System.Windows.Forms.Cursors.Default;
        }

        private void AoTeclarGrupoRecebendo4X(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // Only plain Space or Enter on a current cell is handled. Any modifier leaves the key
            // to the grid.
            if (dgvRecebendo.CurrentCell == null
                || (e.KeyCode != System.Windows.Forms.Keys.Space && e.KeyCode != System.Windows.Forms.Keys.Enter)
                || e.Modifiers != System.Windows.Forms.Keys.None)
            {
                return;
            }

            GrupoRecebendo4X grupo = GrupoRecebendoDaLinha4X(dgvRecebendo.CurrentCell.RowIndex);
            if (grupo != null)
            {
                // Marking the key handled and suppressing it stops Enter from moving to the next
                // row after the toggle.
                e.Handled = true;
                e.SuppressKeyPress = true;
                AlternarGrupoRecebendo4X(grupo);
            }
        }

        // Liga o parametro booleano que ativa o grupo e leva a grade de parametros ate ele.
        private void LigarGrupo4X(GrupoCatalogo grupo)
        {
            // Nothing happens while the form is busy or before the catalog is loaded.
            if (_ocupado || _catalogo == null)
            {
                return;
            }

            ParametroCatalogo parametro = _gridParametros.ParametroPorChave(grupo.Param);
            // Only a boolean parameter can act as the on/off switch. Other types are left
            // untouched.
            if (parametro == null || parametro.Tipo != "bool")
            {
                return;
            }

            // The value true is staged as a new, not-yet-sent value. The grid is then scrolled to
            // that parameter so the change is visible.
            _gridParametros.DefinirNovoValorImportado(parametro.Chave, true);
            MostrarParametro4X(parametro);
        }

        private void MostrarParametro4X(ParametroCatalogo p)
        {
            System.Windows.Forms.DataGridViewRow linha = _gridParametros.LinhaDe(p.Chave);
            if (linha == null)
            {
                return;
            }

            if (!linha.Visible)
            {
                mFiltroParametros4X = FiltroParametros4X.Todos;
                mCategoriasRecolhidas4X.Remove(p.Categoria);
                txt_frmConfiguracaoReader_buscar.Text = string.Empty;
                if (cboCategoria.SelectedIndex > 0)
                {
                    cboCategoria.SelectedIndex = 0;
                }
                Filtro_Alterado(this, System.EventArgs.Empty);
                DefinirPilulasParametros4X();
            }

            dgvParametros.CurrentCell = linha.Cells["colParametro"];
            if (!linha.Displayed)
            {
                // Scrolls so the row sits three rows below the top. For example, index 10 shows
                // from row 7, and index 1 shows from row 0.
                dgvParametros.FirstDisplayedScrollingRowIndex = Math.Max(0, linha.Index - 3);
            }
        }

        // So refiltra quando muda o conjunto de grupos que esta chegando.
        private void AoAplicarPacote4X()
        {
            // A trend value is recorded for every field on every packet. GuardarTendencia4X skips
            // the ones that do not qualify.
            foreach (System.Windows.Forms.DataGridViewRow linha in _gridRecebendo.Linhas)
            {
                GuardarTendencia4X((CampoCatalogo)linha.Tag);
            }

            string assinatura = AssinaturaChegando4X();
            // A refilter runs only when the set of arriving groups changes, not on every packet.
            // Counts and repainting still happen every time.
            if (assinatura != mChegandoAntes4X)
            {
                mChegandoAntes4X = assinatura;
                RefiltrarRecebendo4X();
            }

            AtualizarContagensRecebendo4X();
            dgvRecebendo.Invalidate();
        }

        private string AssinaturaChegando4X()
        {
            string assinatura = string.Empty;
            // The signature lists the ids of arriving groups in grid order, each followed by ";".
            // For example, groups 3 and 7 arriving give "3;7;".
            foreach (System.Windows.Forms.DataGridViewRow linhaGrupo in mGruposRecebendo4X)
            {
                int id = ((GrupoRecebendo4X)linhaGrupo.Tag).Grupo.Id;
                if (_gridRecebendo.EstaChegando(id))
                {
                    assinatura = assinatura + id.ToString(System.Globalization.CultureInfo.InvariantCulture) + ";";
                }
            }

            return assinatura;
        }

        // Guarda os ultimos valores numericos de campos com unidade e sem opcoes.
        private void GuardarTendencia4X(CampoCatalogo campo)
        {
            // Only numeric measurements are tracked: the field must have a unit, no option list,
            // and a group that is arriving.
            if (string.IsNullOrEmpty(campo.Unidade) || campo.Opcoes.Count > 0 || !_gridRecebendo.EstaChegando(campo.Grupo))
            {
                return;
            }

            JToken valor = _gridRecebendo.ValorRecebido(campo);
            // Values that are JSON integers or floats are kept, and any other token type is
            // ignored.
            if (valor == null || (valor.Type != JTokenType.Integer && valor.Type != JTokenType.Float))
            {
                return;
            }

            System.Collections.Generic.Queue<double> valores;
            if (!mTendencias4X.TryGetValue(campo, out valores))
            {
                valores = new System.Collections.Generic.Queue<double>();
                mTendencias4X[campo] = valores;
            }

            valores.Enqueue((double)valor);
            // The queue is capped at V4X_VALORES_TENDENCIA values, and the oldest values are
            // dropped first.
            while (valores.Count > V4X_VALORES_TENDENCIA)
            {
                valores.Dequeue();
            }
        }

        private bool EhAlarme4X(CampoCatalogo campo)
        {
            JToken valor = _gridRecebendo.ValorRecebido(campo);
            // Any received boolean value counts as an alarm, whatever its true or false state.
            return valor != null && valor.Type == JTokenType.Boolean;
        }

        private bool PassaNoFiltroRecebendo4X(CampoCatalogo campo)
        {
            // Used as the grid's extra filter. Todas and any other value let every field through.
            switch (mFiltroRecebendo4X)
            {
                case FiltroRecebendo4X.Chegando:
                    return _gridRecebendo.EstaChegando(campo.Grupo);
                case FiltroRecebendo4X.NaoChegando:
                    return !_gridRecebendo.EstaChegando(campo.Grupo);
                case FiltroRecebendo4X.Alarmes:
                    return EhAlarme4X(campo);
                default:
                    return true;
            }
        }

        private void ContarRecebendo4X(out int total, out int chegando, out int alarmes)
        {
            total = 0;
            chegando = 0;
            alarmes = 0;
            // Counting covers every field row, whatever its visibility, so the pill numbers do not
            // change with the current filter. A field can count as both arriving and in alarm.
            foreach (System.Windows.Forms.DataGridViewRow linha in _gridRecebendo.Linhas)
            {
                CampoCatalogo campo = (CampoCatalogo)linha.Tag;
                total++;
                if (_gridRecebendo.EstaChegando(campo.Grupo))
                {
                    chegando++;
                }
                if (EhAlarme4X(campo))
                {
                    alarmes++;
                }
            }
        }

        private string TextoContagemRecebendo4X()
        {
            int total, chegando, alarmes;
            ContarRecebendo4X(out total, out chegando, out alarmes);
            // The localized format receives the arriving count as {0} and the total as {1}. The
            // alarm count is not used here.
            return string.Format(System.Globalization.CultureInfo.CurrentCulture, Texto4X("recebendoContagem"), chegando, total);
        }

        private void AtualizarContagensRecebendo4X()
        {
            int total, chegando, alarmes;
            ContarRecebendo4X(out total, out chegando, out alarmes);

            System.Collections.Generic.List<LANLENOR.Class.Pilula4X> pilulas = new System.Collections.Generic.List<LANLENOR.Class.Pilula4X>();
            AcrescentarFiltroRecebendo4X(pilulas, FiltroRecebendo4X.Todas, "todas", total);
            AcrescentarFiltroRecebendo4X(pilulas, FiltroRecebendo4X.Chegando, "chegandoFiltro", chegando);
            // The not-arriving pill shows total minus arriving, so the two pills always add up to
            // the total.
            AcrescentarFiltroRecebendo4X(pilulas, FiltroRecebendo4X.NaoChegando, "naoChegandoFiltro", total - chegando);
            AcrescentarFiltroRecebendo4X(pilulas, FiltroRecebendo4X.Alarmes, "alarmes", alarmes);
            mPilulasRecebendo4X.Definir(pilulas);

            // New counts can change the pill widths and so the strip height. The strip is
            // therefore laid out again, and the closed strip and header are repainted.
            DisporFaixaFiltros4X();
            mTira4X.Invalidate();
            mCabecalhoRecebendo4X.Invalidate();
        }

        private void AcrescentarFiltroRecebendo4X(System.Collections.Generic.List<LANLENOR.Class.Pilula4X> pilulas, FiltroRecebendo4X filtro, string chaveTexto, int contagem)
        {
            // Chave holds the enum name, and Dados holds the enum value itself.
            // AoAcionarPilulaRecebendo4X casts it back.
            pilulas.Add(new LANLENOR.Class.Pilula4X
            {
                Chave = filtro.ToString(),
                Texto = Texto4X(chaveTexto),
                Contagem = contagem,
                Marcada = mFiltroRecebendo4X == filtro,
                Dados = filtro
            });
        }

        private void AoAcionarPilulaRecebendo4X(object sender, LANLENOR.Class.Pilula4XEventArgs e)
        {
            // The filter is refiltered first and then recounted, so the marked pill follows the
            // new selection.
            mFiltroRecebendo4X = (FiltroRecebendo4X)e.Pilula.Dados;
            ExecutarAcabamento4X(RefiltrarRecebendo4X, "RefiltrarRecebendo4X");
            ExecutarAcabamento4X(AtualizarContagensRecebendo4X, "AtualizarContagensRecebendo4X");
        }

        private void AtualizarSituacoesRecebendo4X()
        {
            foreach (System.Windows.Forms.DataGridViewRow linhaGrupo in mGruposRecebendo4X)
            {
                // Only group header rows are repainted. A row no longer in the grid has Index -1
                // and is skipped.
                if (linhaGrupo.Index >= 0)
                {
                    dgvRecebendo.InvalidateRow(linhaGrupo.Index);
                }
            }
        }

        private void AtualizarAvisoSimulada4X()
        {
            bool mostrar = MostrarSimulada4X();
            // The warning is changed only when its visibility differs. The child order is then
            // applied again, because a docked control appeared or disappeared.
            if (mAvisoSimulada4X != null && mAvisoSimulada4X.Visible != mostrar)
            {
                mAvisoSimulada4X.Visible = mostrar;
                OrdenarPainelRecebendo4X();
            }
        }

        // Texto e cor da situacao do grupo; podeLigar indica um grupo liga/desliga lido como desligado.
        private string SituacaoDoGrupo4X(GrupoCatalogo grupo, out System.Drawing.Color cor, out bool podeLigar)
        {
            podeLigar = false;
            // Checks run in priority order: arriving, then the on/off switch, then automatic mode,
            // then the generic not-arriving text.
            if (_gridRecebendo.EstaChegando(grupo.Id))
            {
                cor = V4X_OK;
                return Texto4X("situacaoChegando");
            }

            cor = LANLENOR.Class.Tema4X.Texto3;
            if (grupo.Modo == V4X_MODO_LIGA_DESLIGA && !string.IsNullOrEmpty(grupo.Param))
            {
                // A switch changed here but not yet sent shows the warning text, before any value
                // read from the device.
                if (_gridParametros.Estado(grupo.Param) == EstadoParametro.Alterado)
                {
                    cor = V4X_TEXTO_AVISO;
                    return Texto4X("alteradoFaltaEnviar");
                }

                JToken lido = _gridParametros.ValorLido(grupo.Param);
                if (lido != null && lido.Type == JTokenType.Integer)
                {
                    // A read integer 0 means off, and the group can then be turned on. Any other
                    // integer means on but not yet arriving. A read value that is not an integer
                    // falls through to the later checks.
                    podeLigar = (long)lido == 0L;
                    return Texto4X(podeLigar ? "desligado" : "ligadoAguardando");
                }
            }

            if (grupo.Modo == V4X_MODO_AUTOMATICO)
            {
                return Texto4X(V4X_MODO_AUTOMATICO);
            }

            return LANLENOR.Class.LanguageManager.T("ConfigDispositivo_NaoChegando");
        }

        private void AoPintarLinhaGrupoRecebendo4X(object sender, System.Windows.Forms.DataGridViewRowPrePaintEventArgs e)
        {
            GrupoRecebendo4X grupo = GrupoRecebendoDaLinha4X(e.RowIndex);
            if (grupo == null)
            {
                return;
            }

            try
            {
                // The header is painted across the full row width minus the vertical scroll bar,
                // with the title "id · name" and the field count.
                System.Drawing.Rectangle area = new System.Drawing.Rectangle(0, e.RowBounds.Top, dgvRecebendo.ClientSize.Width - LarguraBarraRolagem4X(dgvRecebendo), e.RowBounds.Height);
                string titulo = grupo.Grupo.Id.ToString(System.Globalization.CultureInfo.InvariantCulture) + " · " + grupo.Grupo.Nome;
                int fimTitulo = DesenharFundoDeGrupo4X(e.Graphics, area, Recolhido4X(grupo), titulo, grupo.Campos.ToString(System.Globalization.CultureInfo.CurrentCulture));
                // The status text starts E4X(12) after the end of the title returned by the
                // background painter.
                DesenharSituacao4X(e.Graphics, grupo, area, fimTitulo + E4X(12));
                DesenharFocoDeGrupo4X(e.Graphics, dgvRecebendo, e.RowIndex, area);
                // Handled suppresses the grid's default painting for this row, so only the custom
                // header is drawn.
                e.Handled = true;
            }
            catch (System.Exception ex)
            {
                LANLENOR.Class.ErroHelper.Registrar(ex, "frmConfiguracaoReader.AoPintarLinhaGrupoRecebendo4X");
            }
        }
    }
}
