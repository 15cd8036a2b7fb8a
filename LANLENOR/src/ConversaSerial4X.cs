/*
 * Keeps a bounded in-memory log of typed text lines and shows it in a virtual-mode DataGridView
 * under a strip of filter pills. Acrescentar splits incoming text into lines, appends them to
 * mLinhas and, when they pass the current filter, also to mVisiveis, updates the per-type counts
 * and starts a timer. When the timer ticks, AplicarPendentes resizes the grid's RowCount, rebuilds
 * the pills and raises QuantidadeMudou, so a burst of appends costs one refresh. The grid stores
 * no cell data: the value, painting and tooltip handlers read mVisiveis by row index, so mVisiveis
 * must always be the filtered subset of mLinhas in the same order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using LANLENOR.Class;
using LANLENOR.Properties;

namespace LANLENOR
{
    /// <summary>
    /// Conversa serial no 4X. Mostra o que ESTA sessao falou, com pilulas de
    /// "o que voce quer ver" para filtrar a grade.
    ///
    /// <b>Por que grade virtual.</b> Virtual a grade so desenha o que cabe na janela e o
    /// acrescimo e na hora. Passou de 2000 linhas, as mais antigas saem da tela.
    /// </summary>
    internal sealed class ConversaSerial4X : Panel
    {
        /// <summary>
        /// Once the kept lines exceed 2000, Aparar removes at least 200 of the oldest at once, so
        /// trimming happens in batches and not on every append. For example, 2001 lines gives
        /// max(200, 1) = 200 removed, leaving 1801.
        /// </summary>
        private const int MAXIMO_LINHAS = 2000;
        private const int CORTE = 200;

        /// <summary>
        /// Unscaled row height passed to EstilizarGrade; it can stay fixed because row autosizing
        /// is turned off.
        /// </summary>
        private const int ALTURA_LINHA = 22;

        /// <summary>
        /// Unscaled horizontal padding around the pill strip, also added to the strip's height in
        /// AjustarPilulas.
        /// </summary>
        private const int MARGEM = 8;

        /// <summary>
        /// Quanto se espera juntar antes de repintar.
        /// </summary>
        private const int ESPERA_PINTAR_MS = 120;

        /// <summary>Chave da pilula "tudo" - nao e um <see cref="TipoLinhaConversa4X"/>.</summary>
        private const string TODAS = "todas";

        /// <summary>
        /// Raised only when exactly one row is selected while the grid has focus.
        /// </summary>
        public event EventHandler<LinhaConversa4XEventArgs> LinhaEscolhida;

        /// <summary>Avisa que as contagens mudaram.</summary>
        public event EventHandler QuantidadeMudou;

        private readonly Estilo4X mEstilo;
        private readonly Func<string, string> mTexto;

        private readonly FaixaPilulas4X mPilulas;
        private readonly PainelEstilo4X mHostPilulas;
        private readonly DataGridView mGrade;
        private readonly Timer mTempo;

        /// <summary>
        /// mLinhas holds every kept line in arrival order; mVisiveis holds the lines passing
        /// mFiltro in that same order, and grid row indices point into it.
        /// </summary>
        private readonly List<LinhaConversa4X> mLinhas = new List<LinhaConversa4X>();
        private readonly List<LinhaConversa4X> mVisiveis = new List<LinhaConversa4X>();
        /// <summary>
        /// Indexed by (int)tipo, so every type value passed in must fall in 0..3.
        /// </summary>
        private readonly int[] mContagens = new int[4];

        /// <summary>
        /// Null stands for the "all" pill, which shows every line.
        /// </summary>
        private TipoLinhaConversa4X? mFiltro;
        /// <summary>
        /// Set whenever data changes and cleared by AplicarPendentes, so several appends inside one
        /// timer interval produce a single grid update.
        /// </summary>
        private bool mPendente;

        public ConversaSerial4X(Estilo4X estilo, Func<string, string> texto)
        {
            mEstilo = estilo;
            mTexto = texto;

            Tag = "keep-font";
            BackColor = Tema4X.Fundo;
            RolarSozinho = true;

            mPilulas = new FaixaPilulas4X(estilo.Escala);
            mPilulas.Name = "pilulasConversa4X";
            mPilulas.Dock = DockStyle.Fill;

            mHostPilulas = Estilo4X.NovoPainel("pnlPilulasConversa4X", Tema4X.Fundo, DockStyle.Top);
            mHostPilulas.Padding = new Padding(estilo.E(MARGEM), 0, estilo.E(MARGEM), 0);

            mHostPilulas.Controls.Add(mPilulas);
            mPilulas.PilulaAcionada += AoFiltrar;

            mGrade = new DataGridView();
            mGrade.Name = "dgvConversa4X";
            mGrade.Tag = "keep-font";
            mGrade.Dock = DockStyle.Fill;

            // In virtual mode the grid only holds a RowCount, and each cell value is asked for
            // through AoPedirValor.
            mGrade.VirtualMode = true;
            mGrade.ReadOnly = true;
            mGrade.AllowUserToAddRows = false;
            mGrade.AllowUserToDeleteRows = false;
            mGrade.AllowUserToResizeRows = false;
            mGrade.AllowUserToOrderColumns = false;
            mGrade.MultiSelect = true;
            mGrade.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            mGrade.ClipboardCopyMode = DataGridViewClipboardCopyMode.EnableWithoutHeaderText;

            // Medir cada linha a cada acrescimo e o que deixava a grade pesada num shell
            // cheio - e nao traz nada, a altura e fixa.
            mGrade.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.None;

            mEstilo.EstilizarGrade(mGrade, ALTURA_LINHA, 24);

            mGrade.ColumnHeadersVisible = false;
            mGrade.CellBorderStyle = DataGridViewCellBorderStyle.None;

            mGrade.DefaultCellStyle.SelectionBackColor = Estilo4X.AcentoClaro;
            mGrade.DefaultCellStyle.SelectionForeColor = Tema4X.Texto;

            // Column order matters: the handlers pick hour, type and text by indices 0, 1 and 2.
            mGrade.Columns.Add(Coluna("hora", 76, false));
            mGrade.Columns.Add(Coluna("tipo", 78, false));
            mGrade.Columns.Add(Coluna("texto", 100, true));

            mGrade.CellValueNeeded += AoPedirValor;
            mGrade.CellPainting += AoPintarCelula;
            mGrade.SelectionChanged += AoMudarSelecao;
            mGrade.CellToolTipTextNeeded += AoPedirDica;

            // The grid is added before the Top-docked pill host. WinForms lays out docking in
            // reverse z-order, so the host takes the top band first and the Fill grid gets the
            // rest.
            Controls.Add(mGrade);
            Controls.Add(mHostPilulas);

            // The WinForms timer ticks on the UI thread. The tick stops the timer, so it fires
            // once per burst: the first append starts it, and later appends only set mPendente.
            mTempo = new Timer { Interval = ESPERA_PINTAR_MS };
            mTempo.Tick += (s, e) => { mTempo.Stop(); AplicarPendentes(); };

            // Builds the pills once so the strip shows zero counts before any line arrives.
            AtualizarTextos();
        }

        /// <summary>
        /// Se a grade desce sozinha junto com o que entra.
        /// </summary>
        public bool RolarSozinho { get; set; }

        /// <summary>Total de linhas mantidas, sem filtro.</summary>
        public int Total
        {
            get { return mLinhas.Count; }
        }

        internal DataGridView Grade
        {
            get { return mGrade; }
        }

        internal int Contagem(TipoLinhaConversa4X tipo)
        {
            return mContagens[(int)tipo];
        }

        private int E(int px)
        {
            return mEstilo.E(px);
        }

        /// <summary>
        /// Only a column built with enche set fills the remaining width. The others keep a fixed
        /// scaled width that the user cannot resize.
        /// </summary>
        private DataGridViewTextBoxColumn Coluna(string nome, int largura, bool enche)
        {
            DataGridViewTextBoxColumn coluna = new DataGridViewTextBoxColumn();
            coluna.Name = nome;
            coluna.ReadOnly = true;
            coluna.SortMode = DataGridViewColumnSortMode.NotSortable;
            coluna.Width = E(largura);
            coluna.Resizable = DataGridViewTriState.False;
            coluna.DefaultCellStyle.Font = mEstilo.FonteCodigo;

            if (enche)
            {
                coluna.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            }

            return coluna;
        }

        #region API

        /// <summary>
        /// Acrescenta o texto de <paramref name="tipo"/>. Pode vir com varias linhas -
        /// cada uma vira a sua.
        /// </summary>
        public void Acrescentar(TipoLinhaConversa4X tipo, string texto)
        {
            // Null becomes an empty string, which yields no line. Example: "A\r\n\r\nB " splits
            // into "A\r", "\r" and "B ", which gives "A", a skipped blank, and "B".
            string[] partes = (texto ?? string.Empty).Split('\n');

            foreach (var parte in partes)
            {
                // Strips only the trailing CR and spaces; leading indentation is kept.
                string linha = parte.TrimEnd('\r', ' ');

                if (linha.Trim().Length == 0)
                {
                    continue;
                }

                LinhaConversa4X nova = new LinhaConversa4X { Quando = DateTime.Now, Tipo = tipo, Texto = linha };

                mLinhas.Add(nova);
                mContagens[(int)tipo]++;

                // Adding straight to mVisiveis avoids a rebuild and keeps both lists in the same
                // order.
                if (!mFiltro.HasValue || mFiltro.Value == tipo)
                {
                    mVisiveis.Add(nova);
                }
            }

            // The trim check runs once, after the whole batch has been added.
            if (mLinhas.Count > MAXIMO_LINHAS)
            {
                Aparar();
            }

            // The grid is not touched here; new rows appear on the next tick.
            mPendente = true;

            if (!mTempo.Enabled)
            {
                mTempo.Start();
            }
        }

        /// <summary>
        /// Counts are decremented before RemoveRange because they are read from the lines being
        /// removed. mVisiveis is then rebuilt because it may hold some of those lines. Example:
        /// 2350 lines gives a cut of max(200, 350) = 350, leaving 2000.
        /// </summary>
        private void Aparar()
        {
            int corte = Math.Max(CORTE, mLinhas.Count - MAXIMO_LINHAS);

            for (int i = 0; i < corte; i++)
            {
                mContagens[(int)mLinhas[i].Tipo]--;
            }

            mLinhas.RemoveRange(0, corte);
            RefazerVisiveis();
        }

        private void RefazerVisiveis()
        {
            mVisiveis.Clear();

            foreach (var linha in mLinhas)
            {
                if (!mFiltro.HasValue || mFiltro.Value == linha.Tipo)
                {
                    mVisiveis.Add(linha);
                }
            }
        }

        internal void AplicarPendentes()
        {
            // Returns early when nothing has changed or the control has already been disposed.
            if (!mPendente || IsDisposed)
            {
                return;
            }

            mPendente = false;
            AjustarLinhas();
            AtualizarPilulas();

            // Copying the handler to a local before the null check keeps an unsubscribe between
            // the check and the call from causing a null call.
            EventHandler quantidade = QuantidadeMudou;

            if (quantidade != null)
            {
                quantidade(this, EventArgs.Empty);
            }
        }

        private void AjustarLinhas()
        {
            if (mGrade.RowCount != mVisiveis.Count)
            {
                // Selection is cleared only when rows first appear in an empty grid, so no line
                // starts out selected.
                bool estavaVazia = mGrade.RowCount == 0;

                mGrade.RowCount = mVisiveis.Count;

                if (estavaVazia)
                {
                    mGrade.ClearSelection();
                }
            }

            // Invalidate is needed even when RowCount is unchanged: after a trim or a filter
            // change the same row indices map to different lines.
            mGrade.Invalidate();

            // Scrolls so the last rows are visible. Example: 500 rows with 20 displayed sets the
            // first row to 480. It is skipped when the grid is hidden or no row fits.
            if (RolarSozinho && mGrade.RowCount > 0 && mGrade.Visible
                && mGrade.DisplayedRowCount(false) > 0)
            {
                mGrade.FirstDisplayedScrollingRowIndex = Math.Max(0, mGrade.RowCount - mGrade.DisplayedRowCount(false));
            }
        }

        /// <summary>
        /// Esvazia tudo.
        /// </summary>
        public void Limpar()
        {
            // Clearing applies at once through AplicarPendentes instead of waiting for the timer.
            mLinhas.Clear();
            mVisiveis.Clear();
            Array.Clear(mContagens, 0, mContagens.Length);

            mPendente = true;
            AplicarPendentes();
        }

        /// <summary>
        /// Exports only the visible lines, so the current filter applies. Each line is written as
        /// tab-separated date with milliseconds, type name from mTexto, and text.
        /// </summary>
        public string TextoParaSalvar()
        {
            StringBuilder constroi = new StringBuilder();

            foreach (var linha in mVisiveis)
            {
                constroi.Append(linha.Quando.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture))
                    .Append('\t')
                    .Append(NomeDoTipo(linha.Tipo))
                    .Append('\t')
                    .AppendLine(linha.Texto);
            }

            return constroi.ToString();
        }

        /// <summary>
        /// The default branch covers Outra and any other value.
        /// </summary>
        private string NomeDoTipo(TipoLinhaConversa4X tipo)
        {
            switch (tipo)
            {
                case TipoLinhaConversa4X.Comando:
                    return mTexto("tipoComando");

                case TipoLinhaConversa4X.Resposta:
                    return mTexto("tipoResposta");

                case TipoLinhaConversa4X.Pacote:
                    return mTexto("tipoPacote");

                default:
                    return mTexto("tipoOutra");
            }
        }

        #endregion

        /// <summary>
        /// Re-reads every label through mTexto; the grid is repainted so type names in the rows
        /// also change.
        /// </summary>
        public void AtualizarTextos()
        {
            AtualizarPilulas();
            mGrade.Invalidate();
        }

        private void AtualizarPilulas()
        {
            List<Pilula4X> pilulas = new List<Pilula4X>();

            // The "all" pill counts every kept line and carries no Dados, which AoFiltrar turns
            // into a null filter.
            pilulas.Add(new Pilula4X { Chave = TODAS, Texto = mTexto("filtroTudo"), Contagem = mLinhas.Count, Marcada = !mFiltro.HasValue });

            Acrescentar(pilulas, TipoLinhaConversa4X.Comando, "filtroComandos");
            Acrescentar(pilulas, TipoLinhaConversa4X.Resposta, "filtroRespostas");
            Acrescentar(pilulas, TipoLinhaConversa4X.Pacote, "filtroPacotes");
            Acrescentar(pilulas, TipoLinhaConversa4X.Outra, "filtroOutras");

            mPilulas.Definir(pilulas);
            AjustarPilulas();
        }

        private void AjustarPilulas()
        {
            // The pill height is measured for the width inside the padding, with a floor of 1 so a
            // collapsed panel never passes zero or less. Example at scale 1: width 400 gives
            // AlturaPara(384) + 10.
            int altura = mPilulas.AlturaPara(Math.Max(1, ClientSize.Width - (E(MARGEM) * 2))) + E(MARGEM + 2);

            if (mHostPilulas.Height != altura)
            {
                mHostPilulas.Height = altura;
            }
        }

        private void Acrescentar(List<Pilula4X> pilulas, TipoLinhaConversa4X tipo, string chave)
        {
            pilulas.Add(new Pilula4X
            {
                Chave = tipo.ToString(),
                Texto = mTexto(chave),
                Contagem = mContagens[(int)tipo],
                Marcada = mFiltro.HasValue && mFiltro.Value == tipo,
                Dados = tipo
            });
        }

        private void AoFiltrar(object remetente, Pilula4XEventArgs e)
        {
            // A pill without Dados clears the filter; otherwise Dados holds the boxed type, which
            // is unboxed to a nullable.
            Filtrar(e.Pilula.Dados != null ? (TipoLinhaConversa4X?)e.Pilula.Dados : null);
        }

        /// <summary>
        /// mVisiveis is rebuilt before AjustarLinhas so RowCount matches it. Selection is cleared
        /// because the old row indices now point at different lines.
        /// </summary>
        internal void Filtrar(TipoLinhaConversa4X? tipo)
        {
            mFiltro = tipo;
            RefazerVisiveis();
            mGrade.ClearSelection();
            AjustarLinhas();
            AtualizarPilulas();
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);

            // The null check covers resize events raised before the constructor has created the
            // host.
            if (mHostPilulas != null && ClientSize.Width > 0)
            {
                AjustarPilulas();
            }
        }

        /// <summary>
        /// Returns null for indices outside mVisiveis, such as -1 for header cells; callers then
        /// skip the cell.
        /// </summary>
        private LinhaConversa4X LinhaDe(int indice)
        {
            if (indice < 0 || indice >= mVisiveis.Count)
            {
                return null;
            }

            return mVisiveis[indice];
        }

        #region Grade

        private void AoPedirValor(object remetente, DataGridViewCellValueEventArgs e)
        {
            LinhaConversa4X linha = LinhaDe(e.RowIndex);

            if (linha == null)
            {
                return;
            }

            e.Value = e.ColumnIndex == 0 ? linha.Quando.ToString("HH:mm:ss", CultureInfo.InvariantCulture)
                : e.ColumnIndex == 1 ? NomeDoTipo(linha.Tipo)
                : linha.Texto;
        }

        private void AoPedirDica(object remetente, DataGridViewCellToolTipTextNeededEventArgs e)
        {
            LinhaConversa4X linha = LinhaDe(e.RowIndex);

            if (linha != null && e.ColumnIndex == 2)
            {
                // Tooltips are capped at 600 characters plus an ellipsis.
                e.ToolTipText = linha.Texto.Length > 600 ? linha.Texto.Substring(0, 600) + "…" : linha.Texto;
            }
        }

        /// <summary>
        /// Only the type column is custom-painted; for the other cells Handled stays false and the
        /// default drawing runs.
        /// </summary>
        private void AoPintarCelula(object remetente, DataGridViewCellPaintingEventArgs e)
        {
            LinhaConversa4X linha = LinhaDe(e.RowIndex);

            if (linha == null || e.ColumnIndex != 1)
            {
                return;
            }

            e.PaintBackground(e.CellBounds, (e.State & DataGridViewElementStates.Selected) != 0);

            Color fundo, tomo;
            CoresDoTipo(linha.Tipo, out fundo, out tomo);

            // The pill is 17 scaled pixels tall, centred vertically, inset 3 from the left and 8
            // narrower than the cell. Example: a 78×22 cell at scale 1 gives a 70×17 rectangle
            // starting 3 in and 2 down.
            Rectangle pilula = new Rectangle(e.CellBounds.Left + E(3), e.CellBounds.Top + ((e.CellBounds.Height - E(17)) / 2), e.CellBounds.Width - E(8), E(17));

            Estilo4X.Preencher(e.Graphics, pilula, pilula.Height / 2, fundo);

            TextFormatFlags format = TextFormatFlags.NoPadding | TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine | TextFormatFlags.NoPrefix;

            TextRenderer.DrawText(e.Graphics, NomeDoTipo(linha.Tipo), mEstilo.FontePequena, pilula, tomo, format);
            // Handled stops the default painting from drawing the plain value over the pill.
            e.Handled = true;
        }

        /// <summary>
        /// The default branch gives Outra, and any unlisted value, the neutral colours.
        /// </summary>
        private static void CoresDoTipo(TipoLinhaConversa4X tipo, out Color fundo, out Color cor)
        {
            switch (tipo)
            {
                case TipoLinhaConversa4X.Comando:
                    fundo = Estilo4X.AcentoClaro;
                    cor = Tema4X.AcentoSobMouse;
                    break;

                case TipoLinhaConversa4X.Resposta:
                    fundo = Estilo4X.FundoOk;
                    cor = Color.FromArgb(20, 112, 74);
                    break;

                case TipoLinhaConversa4X.Pacote:
                    fundo = Color.FromArgb(230, 240, 252);
                    cor = Color.FromArgb(30, 111, 217);
                    break;

                default:
                    fundo = Estilo4X.FundoContagem;
                    cor = Tema4X.Texto2;
                    break;
            }
        }

        private void AoMudarSelecao(object remetente, EventArgs e)
        {
            // Multi-row selections, and selection changes made while the grid lacks focus (such as
            // ClearSelection from code), raise nothing.
            if (mGrade.SelectedRows.Count != 1 || !mGrade.Focused)
            {
                return;
            }

            LinhaConversa4X linha = LinhaDe(mGrade.SelectedRows[0].Index);
            EventHandler<LinhaConversa4XEventArgs> escolhida = LinhaEscolhida;

            if (linha != null && escolhida != null)
            {
                escolhida(this, new LinhaConversa4XEventArgs(linha));
            }
        }

        #endregion

        /// <summary>
        /// The timer is disposed with the control; a late call to AplicarPendentes is then stopped
        /// by its IsDisposed check.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                mTempo.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
