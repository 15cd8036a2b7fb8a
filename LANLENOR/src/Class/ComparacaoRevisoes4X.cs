/*
 * Shows a resizable dialog that compares two options picked from one shared list. The constructor
 * builds the top panel, the grid and the footer, then fills both combo boxes and wires their
 * selection changes and the checkbox to Preencher. Preencher rebuilds every grid row from scratch.
 * Fields and values are matched by position: row i shows mCampos[i] beside entry i of each
 * selected option's Valores. The form owns its two fonts and releases them in Dispose.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace LANLENOR.Class
{
    // Dialogo que compara duas opcoes lado a lado, campo a campo. Recebe os campos em comum e, para cada
    // opcao, o valor de cada campo; monta a tela e pinta a linha em que os valores diferem.
    internal sealed class ComparacaoRevisoes4X : Form
    {
        /// <summary>
        /// Set as each differing row's own background, so it overrides the grid's default cell
        /// background for that row only.
        /// </summary>
        private static readonly Color FundoDiferente = Color.FromArgb(255, 244, 214);
        /// <summary>
        /// Field names in display order; position i here lines up with Valores[i] of every option,
        /// and its count sets how many rows can appear.
        /// </summary>
        private readonly IList<string> mCampos;
        private readonly IList<OpcaoComparacao4X> mOpcoes;
        private readonly ComboBox mListaA = new ComboBox();
        private readonly ComboBox mListaB = new ComboBox();
        private readonly CheckBox mSoDiferencas = new CheckBox();
        private readonly DataGridView mTabela = new DataGridView();
        private readonly Button mFechar = new Button();
        private readonly Font mFonteTitulo;
        private readonly Font mFonteCabecalho;

        public ComparacaoRevisoes4X(IList<string> campos, IList<OpcaoComparacao4X> opcoes,
            int indiceA, int indiceB, TextosComparacao4X textos, float escala)
        {
            // Null lists and texts become empty defaults. A scale of zero or less falls back to 1,
            // so escala 1.5 gives a 1230x840 client area.
            mCampos = campos ?? new List<string>();
            mOpcoes = opcoes ?? new List<OpcaoComparacao4X>();
            TextosComparacao4X t = textos ?? new TextosComparacao4X();
            float e = escala > 0 ? escala : 1f;

            mFonteTitulo = new Font("Segoe UI Semibold", 11f, FontStyle.Regular, GraphicsUnit.Point);
            mFonteCabecalho = new Font("Segoe UI", 9f, FontStyle.Bold, GraphicsUnit.Point);

            Text = t.Titulo ?? string.Empty;
            StartPosition = FormStartPosition.CenterParent;
            FormBorderStyle = FormBorderStyle.Sizable;
            MinimizeBox = false;
            ShowInTaskbar = false;
            BackColor = Tema4X.Fundo;
            ClientSize = new Size((int)(820 * e), (int)(560 * e));
            MinimumSize = new Size((int)(560 * e), (int)(380 * e));
            Padding = new Padding((int)(16 * e));

            // The builders must run before the first Preencher, which writes the header texts of
            // grid columns 1 and 2; those columns exist only after MontarTabela.
            MontarTopo(t, e);
            MontarTabela(t, e);
            MontarRodape(t, e);

            mListaA.Items.AddRange(ToArray(mOpcoes));
            mListaB.Items.AddRange(ToArray(mOpcoes));
            // Out-of-range start indices are clamped. With 3 options, indiceB = 7 selects item 2;
            // with no options, both lists stay unselected (-1).
            mListaA.SelectedIndex = Limitar(indiceA, mOpcoes.Count);
            mListaB.SelectedIndex = Limitar(indiceB, mOpcoes.Count);
            // Handlers are attached after the initial selections, so setting SelectedIndex does
            // not rebuild the grid; the single explicit call below does the first fill.
            mListaA.SelectedIndexChanged += (s, a) => Preencher();
            mListaB.SelectedIndexChanged += (s, a) => Preencher();
            mSoDiferencas.CheckedChanged += (s, a) => Preencher();
            Preencher();
        }

        /// <summary>
        /// Copies into an object[] because Items.AddRange takes an object array; both lists receive
        /// the same option instances.
        /// </summary>
        private static object[] ToArray(IList<OpcaoComparacao4X> opcoes)
        {
            object[] retorno = new object[opcoes.Count];
            for (int i = 0; i < opcoes.Count; i++)
                retorno[i] = opcoes[i];
            return retorno;
        }

        /// <summary>
        /// Returns -1 for an empty list, otherwise clamps into 0..quantidade-1, e.g. indice -2 with
        /// 3 items gives 0.
        /// </summary>
        private static int Limitar(int indice, int quantidade)
        {
            if (quantidade == 0)
                return -1;
            return Math.Max(0, Math.Min(quantidade - 1, indice));
        }

        private void MontarTopo(TextosComparacao4X t, float e)
        {
            Panel topo = new Panel();
            topo.Dock = DockStyle.Top;
            topo.Height = (int)(100 * e);
            topo.BackColor = Tema4X.Fundo;

            Label titulo = new Label();
            titulo.Text = t.Titulo ?? string.Empty;
            titulo.Font = mFonteTitulo;
            titulo.Tag = "keep-font";
            titulo.ForeColor = Tema4X.Texto;
            titulo.AutoSize = true;
            titulo.Location = new Point(0, 0);
            topo.Controls.Add(titulo);

            Label rotuloA = NovoRotulo("A", new Point(0, (int)(40 * e)));
            Label rotuloB = NovoRotulo("B", new Point((int)(400 * e), (int)(40 * e)));
            topo.Controls.Add(rotuloA);
            topo.Controls.Add(rotuloB);

            ConfigurarLista(mListaA, new Point((int)(20 * e), (int)(36 * e)), (int)(360 * e));
            ConfigurarLista(mListaB, new Point((int)(420 * e), (int)(36 * e)), (int)(360 * e));
            // Only list B anchors to the right, so it alone stretches when the dialog widens; list
            // A keeps its scaled width.
            mListaB.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            topo.Controls.Add(mListaA);
            topo.Controls.Add(mListaB);

            mSoDiferencas.Text = t.SoDiferencas ?? string.Empty;
            mSoDiferencas.AutoSize = true;
            mSoDiferencas.ForeColor = Tema4X.Texto2;
            mSoDiferencas.Location = new Point(0, (int)(68 * e));
            topo.Controls.Add(mSoDiferencas);

            Controls.Add(topo);
        }

        private static Label NovoRotulo(string texto, Point posicao)
        {
            return new Label { Text = texto, AutoSize = true, ForeColor = Tema4X.Texto2, Location = posicao };
        }

        private static void ConfigurarLista(ComboBox lista, Point posicao, int largura)
        {
            lista.DropDownStyle = ComboBoxStyle.DropDownList;
            lista.FlatStyle = FlatStyle.Flat;
            lista.Location = posicao;
            lista.Width = largura;
        }

        private void MontarTabela(TextosComparacao4X t, float e)
        {
            mTabela.Dock = DockStyle.Fill;
            mTabela.ReadOnly = true;
            mTabela.AllowUserToAddRows = false;
            mTabela.AllowUserToDeleteRows = false;
            mTabela.AllowUserToResizeRows = false;
            mTabela.RowHeadersVisible = false;
            mTabela.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            mTabela.BorderStyle = BorderStyle.FixedSingle;
            mTabela.BackgroundColor = Tema4X.Fundo;
            mTabela.GridColor = Tema4X.Separador;
            mTabela.CellBorderStyle = DataGridViewCellBorderStyle.SingleHorizontal;
            mTabela.EnableHeadersVisualStyles = false;
            mTabela.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
            mTabela.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            mTabela.ColumnHeadersHeight = (int)(32 * e);
            mTabela.ColumnHeadersDefaultCellStyle.BackColor = Tema4X.Janela;
            mTabela.ColumnHeadersDefaultCellStyle.ForeColor = Tema4X.Texto2;
            mTabela.ColumnHeadersDefaultCellStyle.SelectionBackColor = Tema4X.Janela;
            mTabela.ColumnHeadersDefaultCellStyle.Font = mFonteCabecalho;
            mTabela.DefaultCellStyle.Padding = new Padding((int)(6 * e), (int)(4 * e), (int)(6 * e), (int)(4 * e));
            mTabela.DefaultCellStyle.WrapMode = DataGridViewTriState.True;
            mTabela.DefaultCellStyle.SelectionBackColor = Color.FromArgb(239, 235, 255);
            mTabela.DefaultCellStyle.SelectionForeColor = Tema4X.Texto;
            // Auto row height together with WrapMode lets long values wrap onto several lines
            // instead of being cut off.
            mTabela.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;
            mTabela.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;

            DataGridViewTextBoxColumn colunaCampo = new DataGridViewTextBoxColumn();
            colunaCampo.HeaderText = t.Campo ?? string.Empty;
            // With Fill sizing, the weights 26/37/37 split the grid width roughly 26% for field
            // names and 37% for each option.
            colunaCampo.FillWeight = 26;
            colunaCampo.DefaultCellStyle.ForeColor = Tema4X.Texto2;

            DataGridViewTextBoxColumn colunaA = new DataGridViewTextBoxColumn();
            colunaA.HeaderText = "A";
            colunaA.FillWeight = 37;

            DataGridViewTextBoxColumn colunaB = new DataGridViewTextBoxColumn();
            colunaB.HeaderText = "B";
            colunaB.FillWeight = 37;

            mTabela.Columns.Add(colunaCampo);
            mTabela.Columns.Add(colunaA);
            mTabela.Columns.Add(colunaB);
            // Disabling sorting keeps rows in field order, which the positional matching of values
            // depends on.
            foreach (DataGridViewColumn coluna in mTabela.Columns)
                coluna.SortMode = DataGridViewColumnSortMode.NotSortable;

            Controls.Add(mTabela);
            // Bringing the grid to the front makes it dock last, so Fill takes only the space left
            // between the top and bottom panels.
            mTabela.BringToFront();
        }

        private void MontarRodape(TextosComparacao4X t, float e)
        {
            Panel rodape = new Panel();
            rodape.Dock = DockStyle.Bottom;
            rodape.Height = (int)(52 * e);
            rodape.BackColor = Tema4X.Fundo;

            mFechar.Text = t.Fechar ?? "OK";
            mFechar.FlatStyle = FlatStyle.Flat;
            mFechar.FlatAppearance.BorderSize = 0;
            mFechar.BackColor = Tema4X.Acento;
            mFechar.ForeColor = Color.White;
            mFechar.FlatAppearance.MouseOverBackColor = Tema4X.AcentoSobMouse;
            mFechar.FlatAppearance.MouseDownBackColor = Tema4X.AcentoPressionado;
            mFechar.Size = new Size((int)(110 * e), (int)(34 * e));
            mFechar.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            // The panel has no docked size yet, so this first position is provisional; the Resize
            // handler below keeps the button at the bottom-right corner.
            mFechar.Location = new Point(rodape.Width - mFechar.Width, rodape.Height - mFechar.Height);
            mFechar.DialogResult = DialogResult.OK;
            mFechar.Cursor = Cursors.Hand;
            rodape.Controls.Add(mFechar);

            rodape.Resize += (s, a) => mFechar.Location = new Point(
                rodape.ClientSize.Width - mFechar.Width, rodape.ClientSize.Height - mFechar.Height);
            // The same button serves as both accept and cancel, so Enter and Esc both close the
            // dialog with OK.
            AcceptButton = mFechar;
            CancelButton = mFechar;
            Controls.Add(rodape);
        }

        private void Preencher()
        {
            OpcaoComparacao4X opA = mListaA.SelectedItem as OpcaoComparacao4X;
            OpcaoComparacao4X opB = mListaB.SelectedItem as OpcaoComparacao4X;
            // Headers show the chosen option's label after the column letter, or just the letter
            // when nothing is selected.
            mTabela.Columns[1].HeaderText = opA != null ? "A · " + opA.Rotulo : "A";
            mTabela.Columns[2].HeaderText = opB != null ? "B · " + opB.Rotulo : "B";

            // Layout is suspended while the rows are cleared and re-added, then resumed once at
            // the end.
            mTabela.SuspendLayout();
            mTabela.Rows.Clear();
            for (int i = 0; i < mCampos.Count; i++)
            {
                string valorA = Valor(opA, i);
                string valorB = Valor(opB, i);
                // Values are trimmed and compared ordinally. " 10" and "10" count as equal, while
                // "abc" and "ABC" differ. A value missing from one option equals an empty string
                // in the other.
                bool diferente = !string.Equals(valorA.Trim(), valorB.Trim(), StringComparison.Ordinal);
                // When "only differences" is checked, rows whose values match are skipped entirely
                // rather than hidden.
                if (mSoDiferencas.Checked && !diferente)
                    continue;
                // Rows.Add returns the new row's index, which is used to color exactly that row.
                int linha = mTabela.Rows.Add(mCampos[i], valorA, valorB);
                if (diferente)
                    mTabela.Rows[linha].DefaultCellStyle.BackColor = FundoDiferente;
            }
            mTabela.ResumeLayout();
            // Clearing the selection keeps the first row from showing the selection color over its
            // difference color.
            mTabela.ClearSelection();
        }

        /// <summary>
        /// Returns an empty string when there is no option, no values, an index beyond the array,
        /// or a null entry, so callers can always call Trim.
        /// </summary>
        private static string Valor(OpcaoComparacao4X opcao, int indice)
        {
            if (opcao == null || opcao.Valores == null || indice >= opcao.Valores.Length)
                return string.Empty;
            return opcao.Valores[indice] ?? string.Empty;
        }

        /// <summary>
        /// The fonts are released only on explicit disposal; the child controls are left to the
        /// base Form's disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                mFonteTitulo.Dispose();
                mFonteCabecalho.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
