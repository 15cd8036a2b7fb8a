/*
 * Splits the devices listed in the available grid into free ones and ones already in use by other
 * records, and lets the user link a free device or take one over from another record.
 * ConsultarEmUso4X queries those records and their capacities off the UI thread, and AplicarUsos4X
 * stores the results in mUsos4X (keyed by Chave) and mCapacidade4X. ReclassificarDispositivos4X
 * then hides the used rows, rebuilds mGradeEmUso4X through RefazerEmUso4X, and calls
 * ConsultarEmUso4X again. That cycle stops because the query is skipped when its id-and-generation
 * key is unchanged, and stale results are dropped by the mGeracaoUsos4X counter. Both grids are
 * owner-painted, and action hit-testing reuses the same layout as painting.
 */
using Npgsql;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls.Primitives;
using System.Windows.Forms;
using LANLENOR.Class;

namespace LANLENOR
{
    public partial class frmCadastroNovoDispositivo : Form, Class.IFormularioTraduzivel, ICanalConfiguracaoDispositivo
    {
        #region Pintura conforme o sinal, num quadro só do desenho

        /// <summary>
        /// Parses the cell text into a dBm value and, when one is read, draws 1 to 4 bars before
        /// the text. At or above V4X_SINAL_OTIMO gives 4 bars, at or above BOM gives 3, at or above
        /// MEDIO gives 2, and anything lower gives 1. Setting Handled stops the grid from painting
        /// the cell again over this drawing.
        /// </summary>
        private void PintarSinal4X(DataGridViewCellPaintingEventArgs e)
        {
            e.PaintBackground(e.CellBounds, (e.State & DataGridViewElementStates.Selected) != 0);

            string texto = e.Value == null ? string.Empty : e.Value.ToString();
            // With no parsed number, no bars are drawn and the text starts right after the left
            // padding.
            decimal? dbm = LerDecimal(texto);
            int x = e.CellBounds.Left + E4X(8);

            if (dbm != null)
            {
                int barras;
                Color cor;
                if (dbm >= V4X_SINAL_OTIMO) { barras = 4; }
                else if (dbm >= V4X_SINAL_BOM)
                { barras = 3; }
                else if (dbm >= V4X_SINAL_MEDIO)
                { barras = 2; }
                else { barras = 1; }

                // Three or four bars use the Ok colour, two use a fixed amber, and one uses the
                // Erro colour.
                cor = barras >= 3 ? Estilo4X.Ok : barras == 2
                    ? Color.FromArgb(200, 130, 0) : Estilo4X.Erro;

                mEstilo4X.BarrasDeSinal(
                    e.Graphics, x + E4X(19), e.CellBounds.Top + e.CellBounds.Height / 2, barras, 4, cor);

                // The text is moved right past the bars so the two never overlap.
                x += E4X(26);
            }

            TextRenderer.DrawText(
                e.Graphics,
                texto.Replace('-', '−'),
                mEstilo4X.FonteCodigo,
                new Rectangle(x, e.CellBounds.Top, e.CellBounds.Right - x, e.CellBounds.Height),
                Tema4X.Texto,
                TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter
                    | TextFormatFlags.NoPadding);

            e.Handled = true;
        }

        /// <summary>
        /// The row of the device typed in txtIdDispositivo gets a badge with the "this probe" text,
        /// plus its entry when TextoDaEntrada4X returns one. Every other row shows the
        /// accent-coloured "link" word, which EhVincular4X treats as clickable.
        /// </summary>
        private void PintarSituacao4X(DataGridViewCellPaintingEventArgs e, DataGridViewRow linha)
        {
            e.PaintBackground(e.CellBounds, (e.State & DataGridViewElementStates.Selected) != 0);

            int x = e.CellBounds.Left + E4X(6);

            if (EhDestaSonda4X(IdDaLinha4X(linha)))
            {
                string entrada = TextoDaEntrada4X(IdDaLinha4X(linha), mEntrada4X);

                mEstilo4X.Selo(
                    e.Graphics,
                    Texto4X("estaSonda") + (entrada.Length > 0 ? " · " + entrada : string.Empty),
                    x,
                    e.CellBounds.Top + e.CellBounds.Height / 2,
                    e.CellBounds.Right,
                    Estilo4X.AcentoClaro,
                    Tema4X.AcentoSobMouse);
            }
            else
            {
                x += Estilo4X.Escrever(
                    e.Graphics, Texto4X("vincular"), mEstilo4X.FonteNegrito, Tema4X.Acento,
                    x, e.CellBounds.Top, e.CellBounds.Right - x, e.CellBounds.Height);
            }

            e.Handled = true;
        }

        #endregion

        /// <summary>
        /// The comparison is trimmed and case-insensitive. An empty device field matches no row, so
        /// every row then counts as another device.
        /// </summary>
        private bool EhDestaSonda4X(string idDispositivo)
        {
            string atual = txtIdDispositivo.Text.Trim();
            return atual.Length > 0 && string.Equals(atual, idDispositivo, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Negative indexes come from header cells. Only the status cell of a row not already
        /// linked to this form counts as the link action.
        /// </summary>
        private bool EhVincular4X(int linha, int coluna)
        {
            return linha >= 0
                && coluna >= 0
                && dgvDispositivosDisponiveis.Columns[coluna].Name == V4X_COL_SITUACAO
                && !EhDestaSonda4X(IdDaLinha4X(dgvDispositivosDisponiveis.Rows[linha]));
        }

        /// <summary>
        /// Shows the hand cursor over exactly the cells that a left click would act on.
        /// </summary>
        private void AoMoverDisponivel4X(object sender, DataGridViewCellMouseEventArgs e)
        {
            dgvDispositivosDisponiveis.Cursor = EhVincular4X(e.RowIndex, e.ColumnIndex)
                ? Cursors.Hand : Cursors.Default;
        }

        /// <summary>
        /// Any click on a data row clears the selection in the in-use grid, so only one grid shows
        /// a selection at a time.
        /// </summary>
        private void AoClicarDisponivel4X(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.RowIndex < 0) { return; }

            mGradeEmUso4X.ClearSelection();

            if (e.Button != MouseButtons.Left || !EhVincular4X(e.RowIndex, e.ColumnIndex)) { return; }

            // The row is selected before the connect button's click handler runs, and then
            // EscolherEntrada4X gets the same device id with no entry.
            dgvDispositivosDisponiveis.ClearSelection();
            dgvDispositivosDisponiveis.Rows[e.RowIndex].Selected = true;

            btnConectaIdDevice_Click(btnConectaIdDevice, EventArgs.Empty);

            EscolherEntrada4X(IdDaLinha4X(dgvDispositivosDisponiveis.Rows[e.RowIndex]), null);
        }

        /// <summary>
        /// Moving onto a row that is hidden as in use triggers a deferred reclassification rather
        /// than one run inside this event.
        /// </summary>
        private void AoMudarCelulaDisponivel4X(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0 && !dgvDispositivosDisponiveis.Rows[e.RowIndex].Visible)
            {
                PedirReclassificar4X();
            }
        }

        /// <summary>
        /// The entries are refreshed first. The device change also changes which rows
        /// EhDestaSonda4X treats as this form's own, so reclassification must run before the title
        /// is updated.
        /// </summary>
        private void AoMudarDispositivo4X()
        {
            AoMudarDispositivoEntradas4X();

            mCabecalhoFicha4X.Invalidate();
            // The tooltip shows the full device id, which may be longer than the text box can
            // display.
            mDica4X.SetToolTip(txtIdDispositivo, txtIdDispositivo.Text);

            ReclassificarDispositivos4X();

            AtualizarTituloConversa4X();
        }

        /// <summary>
        /// Merges repeated requests into one queued call. Calls made during a run or before the
        /// window handle exists are ignored, because BeginInvoke needs a handle.
        /// </summary>
        private void PedirReclassificar4X()
        {
            if (mReclassificarPendente4X || mReclassificando4X || !IsHandleCreated) { return; }

            mReclassificarPendente4X = true;

            BeginInvoke(new Action(() => mCasca4X.Executar(ReclassificarDispositivos4X, "ReclassificarDispositivos4X")));
        }

        /// <summary>
        /// The pending flag is cleared first so that later requests can queue once this run ends.
        /// mReclassificando4X blocks re-entry, since hiding rows and rebuilding the grid can raise
        /// events that call back here.
        /// </summary>
        private void ReclassificarDispositivos4X()
        {
            mReclassificarPendente4X = false;

            if (IsDisposed || mReclassificando4X || !mColunasDisponiveisProntas4X) { return; }

            mReclassificando4X = true;

            try
            {
                foreach (DataGridViewRow linha in dgvDispositivosDisponiveis.Rows)
                {
                    // A row is free when no other record uses its id. The row of this form's own
                    // device is always treated as free.
                    bool livre = UsoPorOutro4X(IdDaLinha4X(linha)) == null;

                    if (linha.Visible != livre)
                    {
                        // The current cell is cleared before its row is hidden, so the grid is not
                        // left with a current cell on an invisible row.
                        if (!livre && ReferenceEquals(dgvDispositivosDisponiveis.CurrentRow, linha))
                        {
                            dgvDispositivosDisponiveis.CurrentCell = null;
                        }

                        linha.Visible = livre;
                    }
                }

                // The rebuild runs inside the try so the finally block resets the guard flag even
                // if the rebuild throws.
                RefazerEmUso4X();
            }
            finally
            {
                mReclassificando4X = false;
            }

            mCabecalhoDisponiveis4X.Invalidate();
            mCabecalhoEmUso4X.Invalidate();
            mRodapeEmUso4X.Invalidate();
            dgvDispositivosDisponiveis.Invalidate();

            // Called last. It returns early when the id list and load generation are unchanged,
            // which ends the AplicarUsos4X → reclassify → query loop.
            ConsultarEmUso4X();
        }

        /// <summary>
        /// Returns the use with the lowest entry number among the records other than this one, or
        /// null for an empty id or this form's own device.
        /// </summary>
        private UsoDoDispositivo4X UsoPorOutro4X(string idDispositivo)
        {
            if (idDispositivo.Length == 0 || EhDestaSonda4X(idDispositivo)) { return null; }

            List<UsoDoDispositivo4X> usos = UsosPorOutros4X(idDispositivo);

            return usos.Count == 0 ? null : usos[0];
        }

        /// <summary>
        /// This form's own record is left out by comparing its IdRegistro, as text, with
        /// txtIdRegistro.
        /// </summary>
        private List<UsoDoDispositivo4X> UsosPorOutros4X(string idDispositivo)
        {
            string esteRegistro = txtIdRegistro.Text.Trim();
            var resultado = new List<UsoDoDispositivo4X>();

            foreach (UsoDoDispositivo4X uso in mUsos4X.Values)
            {
                if (string.Equals(uso.IdDispositivo, idDispositivo, StringComparison.OrdinalIgnoreCase)
                    && uso.IdRegistro.ToString(CultureInfo.InvariantCulture) != esteRegistro)
                {
                    resultado.Add(uso);
                }
            }

            // A missing entry sorts as 0, so entries 3, none and 1 come out as none, 1, 3.
            // List.Sort is not stable, so equal entries have no fixed order.
            resultado.Sort((a, b) => a.Entrada.GetValueOrDefault().CompareTo(b.Entrada.GetValueOrDefault()));

            return resultado;
        }

        /// <summary>
        /// Free slots are the capacity minus the uses by other records, never below zero. A
        /// capacity of 4 with 1 use gives 3 of 4, and with 5 uses gives 0 of 4. The result is empty
        /// when the capacity is unknown or not positive.
        /// </summary>
        private string LivresDoAparelho4X(string idDispositivo)
        {
            int capacidade;

            if (idDispositivo.Length == 0 || !mCapacidade4X.TryGetValue(idDispositivo, out capacidade) || capacidade <= 0)
            {
                return string.Empty;
            }

            int usadas = UsosPorOutros4X(idDispositivo).Count;

            return Texto4X("livresDoAparelho", new object[] { Math.Max(0, capacidade - usadas), capacidade });
        }

        /// <summary>
        /// Rebuilds the in-use grid from scratch and restores the previous selection by matching
        /// Chave, because row objects do not survive Clear.
        /// </summary>
        private void RefazerEmUso4X()
        {
            UsoDoDispositivo4X selecionado = mGradeEmUso4X.SelectedRows.Count > 0
                ? mGradeEmUso4X.SelectedRows[0].Tag as UsoDoDispositivo4X : null;
            string chaveSelecionada = selecionado == null ? null : selecionado.Chave;

            mGradeEmUso4X.Rows.Clear();

            // Rows follow the order of the available grid, and within each device they follow the
            // entry order from UsosPorOutros4X.
            foreach (DataGridViewRow linha in dgvDispositivosDisponiveis.Rows)
            {
                string id = IdDaLinha4X(linha);

                foreach (UsoDoDispositivo4X uso in UsosPorOutros4X(id))
                {
                    string apelido = ValorDa4X(linha, "apelido");
                    string entrada = uso.Entrada.HasValue ? TextoDaEntrada4X(id, uso.Entrada) : Texto4X("semEntrada");

                    // The nickname falls back to the id. The last column is left empty because its
                    // content is painted by PintarAcoes4X.
                    int indice = mGradeEmUso4X.Rows.Add(
                        apelido.Length > 0 ? apelido : id,
                        entrada,
                        id,
                        uso.NomeSonda,
                        uso.CodigoProduto,
                        ValorDa4X(linha, "rssi_dbm"),
                        VistoHa4X(id),
                        string.Empty);

                    // The Tag carries the use object that painting and click handling read back.
                    mGradeEmUso4X.Rows[indice].Tag = uso;
                    mGradeEmUso4X.Rows[indice].Selected = uso.Chave == chaveSelecionada;
                }
            }

            // When nothing was selected before, any selection made while adding rows is cleared.
            if (chaveSelecionada == null)
            {
                mGradeEmUso4X.ClearSelection();
            }
        }

        /// <summary>
        /// Passing true counts free rows, and passing false counts rows hidden as in use by others.
        /// </summary>
        private int QuantosDisponiveis4X(bool visiveis)
        {
            int total = 0;

            foreach (DataGridViewRow linha in dgvDispositivosDisponiveis.Rows)
            {
                total += linha.Visible == visiveis ? 1 : 0;
            }

            return total;
        }

        private void SelecionarOuvido4X()
        {
            // Runs only for a selection the user made in the focused in-use grid, not one set by a
            // rebuild.
            if (mReclassificando4X || mGradeEmUso4X.SelectedRows.Count == 0 || !mGradeEmUso4X.Focused) { return; }

            SelecionarLinhaOuvida4X(IdDaLinha4X(mGradeEmUso4X.SelectedRows[0]));
        }

        private void SelecionarLinhaOuvida4X(string id)
        {
            // Does nothing when the device is not in the available grid.
            int indice = LocalizarLinhaPorDeviceIdDispDisp(id);

            if (indice < 0) { return; }

            dgvDispositivosDisponiveis.ClearSelection();
            dgvDispositivosDisponiveis.Rows[indice].Selected = true;
        }

        /// <summary>
        /// Builds a key from the lowercase, ordinally sorted ids and the virtual load generation.
        /// For example, ids "B" and "a" with generation 7 give "a|b#7". An identical key means
        /// nothing changed, so no new query is made.
        /// </summary>
        private void ConsultarEmUso4X()
        {
            var ids = new List<string>();

            foreach (DataGridViewRow linha in dgvDispositivosDisponiveis.Rows)
            {
                string id = IdDaLinha4X(linha).ToLowerInvariant();

                if (id.Length > 0)
                {
                    ids.Add(id);
                }
            }

            ids.Sort(StringComparer.Ordinal);

            string consulta = string.Join("|", ids) + "#" + _geracaoCargaVirtual.ToString(CultureInfo.InvariantCulture);

            if (consulta == mOuvidosConsultados4X) { return; }

            mOuvidosConsultados4X = consulta;

            // The counter is bumped before the empty check, so the result of any query still in
            // flight is discarded by AplicarUsos4X.
            int geracao = ++mGeracaoUsos4X;

            if (ids.Count == 0)
            {
                mUsos4X.Clear();
                return;
            }

            // The array and company id are captured on the UI thread, so the background task does
            // not read the form's list or the global variable.
            string[] lista = ids.ToArray();
            int idEmpresa = gv.GlobalVariables.id_empresaUsuarioLogado;

            // Both queries run on a pool thread, and their results go back to the UI thread
            // through BeginInvoke. BeginInvoke throws InvalidOperationException when the form has
            // no handle, for example after it closes; that case is swallowed.
            Task.Run(() =>
            {
                List<UsoDoDispositivo4X> usos = ConsultarUsos4X(lista, idEmpresa);
                Dictionary<string, int> capacidades = ConsultarCapacidades4X(lista);

                try
                {
                    BeginInvoke(new Action(() =>
                        mCasca4X.Executar(() => AplicarUsos4X(usos, capacidades, geracao), "AplicarUsos4X")));
                }
                catch (InvalidOperationException)
                {
                }
            });
        }

        /// <summary>
        /// Results from an older generation are dropped. A null list comes from a failed query, so
        /// the previous data is kept.
        /// </summary>
        private void AplicarUsos4X(List<UsoDoDispositivo4X> usos, Dictionary<string, int> capacidades, int geracao)
        {
            if (IsDisposed || geracao != mGeracaoUsos4X || usos == null) { return; }

            mUsos4X.Clear();

            foreach (UsoDoDispositivo4X uso in usos)
            {
                // Duplicate keys overwrite each other. Rows arrive by record id descending, so for
                // the same device and entry the lowest record id is the one kept.
                mUsos4X[uso.Chave] = uso;
            }

            mCapacidade4X.Clear();

            // Null capacities leave the map empty, and LivresDoAparelho4X then shows nothing.
            if (capacidades != null)
            {
                foreach (KeyValuePair<string, int> par in capacidades)
                {
                    mCapacidade4X[par.Key] = par.Value;
                }
            }

            // The reclassification that follows finds the same query key, so it does not start
            // another query.
            ReclassificarDispositivos4X();
        }

        /// <summary>
        /// Static so that it can run off the UI thread. On any error it logs and returns null,
        /// which AplicarUsos4X treats as "keep the old data".
        /// </summary>
        private static List<UsoDoDispositivo4X> ConsultarUsos4X(string[] ids, int idEmpresa)
        {
            var resultado = new List<UsoDoDispositivo4X>();
            BD.ConexionNpgsqlPostgreSQL conexao = null;

            try
            {
                conexao = new BD.ConexionNpgsqlPostgreSQL();
                NpgsqlConnection conn = conexao.getConexionPostgreSQL();

                using (var cmd = new NpgsqlCommand(
                    @"SELECT rd.rd_id_registro_dispositivo, rd.rd_id_dispositivo, rd.rd_nome_sonda, rd.rd_versao_produto,
                                            rd.rd_numero_serie, rd.rd_id_arquivo, cp.cp_codigo_produto_1, rd.rd_numero_entrada
                                       FROM registro_dispositivo rd
                                       LEFT JOIN produto_ordem_compra poc ON poc.id_produto_ordem_compra = rd.rd_id_codigo_produto
                                       LEFT JOIN codigo_produto cp ON cp.cp_id_codigo_produto = poc.poc_fk_id_codigo_produto
                                      WHERE LOWER(TRIM(rd.rd_id_dispositivo)) = ANY(@ids)
                                        AND rd.rd_id_empresa = @rd_id_empresa
                                        AND rd.rd_excluir = false
                                      ORDER BY rd.rd_id_registro_dispositivo DESC", conn))
                {
                    // The ids are already lowercase, matching LOWER(TRIM(...)) on the stored side,
                    // and the string array is passed as an array parameter for ANY.
                    cmd.Parameters.AddWithValue("@ids", ids);
                    cmd.Parameters.AddWithValue("@rd_id_empresa", idEmpresa);

                    using (NpgsqlDataReader leitor = cmd.ExecuteReader())
                    {
                        while (leitor.Read())
                        {
                            var uso = new UsoDoDispositivo4X
                            {
                                IdRegistro = Convert.ToInt64(leitor.GetValue(0), CultureInfo.InvariantCulture),
                                IdDispositivo = TextoOuVazio4X(leitor, 1),
                                NomeSonda = TextoOuVazio4X(leitor, 2),
                                Versao = TextoOuVazio4X(leitor, 3),
                                Serie = TextoOuVazio4X(leitor, 4),
                                IdArquivo = TextoOuVazio4X(leitor, 5),
                                CodigoProduto = TextoOuVazio4X(leitor, 6)
                            };

                            // A missing entry number stays null.
                            uso.Entrada = leitor.IsDBNull(7)
                                ? (short?)null
                                : (short)Convert.ToInt32(leitor.GetValue(7), CultureInfo.InvariantCulture);

                            // The key is the lowercase id, then "#", then the entry. For example,
                            // "AB12" with entry 2 gives "ab12#2". Without an entry it uses "r"
                            // plus the record id, such as "ab12#r55", so records without an entry
                            // never collapse together.
                            uso.Chave = uso.IdDispositivo.ToLowerInvariant() + "#"
                                + (uso.Entrada.HasValue
                                    ? uso.Entrada.Value.ToString(CultureInfo.InvariantCulture)
                                    : "r" + uso.IdRegistro.ToString(CultureInfo.InvariantCulture));

                            resultado.Add(uso);
                        }
                    }
                }

                return resultado;
            }
            catch (Exception ex)
            {
                ErroHelper.Registrar(ex, "frmCadastroNovoDispositivo.ConsultarUsos4X");
                return null;
            }
            finally
            {
                // The connection is closed whether the read succeeds or fails.
                if (conexao != null)
                {
                    conexao.closeConexionPostgreSQL();
                }
            }
        }

        /// <summary>
        /// Releasing is allowed exactly when the toolbar edit button is available.
        /// </summary>
        private bool PodeLiberar4X
        {
            get { return tsbAlterar.Available; }
        }

        /// <summary>
        /// The header row gets the shared column-title painting, and the row-header column keeps
        /// the default painting.
        /// </summary>
        private void AoPintarEmUso4X(object sender, DataGridViewCellPaintingEventArgs e)
        {
            if (e.ColumnIndex < 0) { return; }

            if (e.RowIndex < 0)
            {
                Estilo4X.PintarTituloDeColuna(e);
                return;
            }

            DataGridViewRow linha = mGradeEmUso4X.Rows[e.RowIndex];
            UsoDoDispositivo4X uso = linha.Tag as UsoDoDispositivo4X;
            int indiceDisponivel = LocalizarLinhaPorDeviceIdDispDisp(IdDaLinha4X(linha));
            // A use whose device has no row in the available grid gets no warning colour.
            Color aviso = indiceDisponivel < 0
                ? Color.Empty : CorDoAviso4X(dgvDispositivosDisponiveis.Rows[indiceDisponivel]);

            // The warning colour of the matching available row tints both the normal and the
            // selected background.
            e.CellStyle.BackColor = aviso.IsEmpty ? Tema4X.Fundo : aviso;
            e.CellStyle.SelectionBackColor = aviso.IsEmpty ? Estilo4X.AcentoClaro : aviso;

            string coluna = mGradeEmUso4X.Columns[e.ColumnIndex].Name;

            if (coluna == "rssi_dbm")
            {
                PintarSinal4X(e);
                return;
            }

            // Cells not handled below fall through to default painting with the adjusted style.
            if (uso != null && coluna == "usadoPor")
            {
                PintarUsadoPor4X(e, uso);
                return;
            }

            if (uso != null && coluna == "peca")
            {
                PintarPeca4X(e, uso);
                return;
            }

            if (uso != null && coluna == "acoes")
            {
                PintarAcoes4X(e);
            }
        }

        /// <summary>
        /// Draws the probe name as a badge, green when the use belongs to this file and neutral
        /// otherwise, with version and serial in small text after it.
        /// </summary>
        private void PintarUsadoPor4X(DataGridViewCellPaintingEventArgs e, UsoDoDispositivo4X uso)
        {
            e.PaintBackground(e.CellBounds, (e.State & DataGridViewElementStates.Selected) != 0);

            int x = e.CellBounds.Left + E4X(5);
            bool desteArquivo = EhDesteArquivo4X(uso);

            int largura = mEstilo4X.Selo(
                e.Graphics,
                uso.NomeSonda,
                x,
                e.CellBounds.Top + e.CellBounds.Height / 2,
                e.CellBounds.Right,
                desteArquivo ? Estilo4X.FundoOk : Estilo4X.FundoContagem,
                desteArquivo ? Estilo4X.Ok : Tema4X.Texto2);

            // Both present gives "v2 · S9", one present gives that one alone, and neither gives an
            // empty string.
            string detalhe = uso.Versao.Length > 0 && uso.Serie.Length > 0
                ? uso.Versao + " · " + uso.Serie
                : uso.Versao + uso.Serie;

            Estilo4X.Escrever(
                e.Graphics, detalhe, mEstilo4X.FontePequena, Tema4X.Texto2,
                x + largura + E4X(6), e.CellBounds.Top, e.CellBounds.Right - x - largura - E4X(8), e.CellBounds.Height);

            e.Handled = true;
        }

        private void PintarPeca4X(DataGridViewCellPaintingEventArgs e, UsoDoDispositivo4X uso)
        {
            e.PaintBackground(e.CellBounds, (e.State & DataGridViewElementStates.Selected) != 0);

            int x = e.CellBounds.Left + E4X(6);

            // x advances by the width that Escrever reports plus a gap, so the label follows the
            // code.
            x += Estilo4X.Escrever(
                e.Graphics, uso.CodigoProduto, mEstilo4X.FonteCodigo, Tema4X.Texto,
                x, e.CellBounds.Top, e.CellBounds.Right - x, e.CellBounds.Height) + E4X(6);

            Estilo4X.Escrever(
                e.Graphics, Texto4X(EhDesteArquivo4X(uso) ? "esteArquivo" : "outroArquivo"),
                mEstilo4X.FontePequena, Tema4X.Texto3,
                x, e.CellBounds.Top, e.CellBounds.Right - x, e.CellBounds.Height);

            e.Handled = true;
        }

        /// <summary>
        /// The action areas are computed in cell-local coordinates and then moved to the cell
        /// position, the same layout AcaoEmUsoEm4X uses for hit testing.
        /// </summary>
        private void PintarAcoes4X(DataGridViewCellPaintingEventArgs e)
        {
            e.PaintBackground(e.CellBounds, (e.State & DataGridViewElementStates.Selected) != 0);

            Rectangle ver, liberar;
            AreasDasAcoes4X(new Rectangle(0, 0, e.CellBounds.Width, e.CellBounds.Height), out ver, out liberar);
            ver.Offset(e.CellBounds.Location);
            liberar.Offset(e.CellBounds.Location);

            Estilo4X.Escrever(
                e.Graphics, Texto4X("ver"), mEstilo4X.FonteNegrito, Tema4X.Acento,
                ver.X, ver.Y, ver.Width, ver.Height);

            // The release link is drawn only when releasing is allowed, matching its zero width in
            // AreasDasAcoes4X.
            if (PodeLiberar4X)
            {
                Estilo4X.Escrever(
                    e.Graphics, Texto4X("liberarEUsar"), mEstilo4X.FonteTexto, Tema4X.Texto2,
                    liberar.X, liberar.Y, liberar.Width, liberar.Height);
            }

            e.Handled = true;
        }

        /// <summary>
        /// Right-aligns the release link 8 scaled pixels from the edge, with the view link 10
        /// before it. Worked with unscaled values, a 200 wide cell with texts 90 and 30 wide gives
        /// release at 98 to 192 and view starting at 54. Without release rights, the width and gap
        /// are 0.
        /// </summary>
        private void AreasDasAcoes4X(Rectangle celula, out Rectangle ver, out Rectangle liberar)
        {
            int larguraLiberar = PodeLiberar4X
                ? Estilo4X.Medir(Texto4X("liberarEUsar"), mEstilo4X.FonteTexto).Width + E4X(4) : 0;
            int larguraVer = Estilo4X.Medir(Texto4X("ver"), mEstilo4X.FonteNegrito).Width + E4X(4);
            int direita = celula.Right - E4X(8);

            liberar = new Rectangle(direita - larguraLiberar, celula.Top, larguraLiberar, celula.Height);

            int esquerdaVer = liberar.Left - (larguraLiberar > 0 ? E4X(10) : 0) - larguraVer;

            // In a narrow cell the view link is clamped to start at 0.
            ver = new Rectangle(Math.Max(0, esquerdaVer), celula.Top, larguraVer, celula.Height);
        }

        /// <summary>
        /// Returns 0 for view, 1 for release and -1 for anything else. The location in cell mouse
        /// events is relative to the cell, which is why a cell-local rectangle is used.
        /// </summary>
        private int AcaoEmUsoEm4X(DataGridViewCellMouseEventArgs e)
        {
            if (e.RowIndex < 0 || e.ColumnIndex < 0 || mGradeEmUso4X.Columns[e.ColumnIndex].Name != "acoes")
            {
                return -1;
            }

            Rectangle ver, liberar;
            AreasDasAcoes4X(
                new Rectangle(0, 0, mGradeEmUso4X.Columns[e.ColumnIndex].Width, mGradeEmUso4X.Rows[e.RowIndex].Height),
                out ver, out liberar);

            // View is tested first, so it wins if the two areas overlap.
            if (ver.Contains(e.Location)) { return 0; }

            if (PodeLiberar4X && liberar.Contains(e.Location)) { return 1; }

            return -1;
        }

        private void AoMoverEmUso4X(object sender, DataGridViewCellMouseEventArgs e)
        {
            mGradeEmUso4X.Cursor = AcaoEmUsoEm4X(e) >= 0 ? Cursors.Hand : Cursors.Default;
        }

        /// <summary>
        /// A right click also selects the row, which the grid does not do by default. Any button
        /// press points the available grid at the same device.
        /// </summary>
        private void AoApertarEmUso4X(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.RowIndex < 0) { return; }

            if (e.Button == MouseButtons.Right)
            {
                mGradeEmUso4X.ClearSelection();
                mGradeEmUso4X.Rows[e.RowIndex].Selected = true;
            }

            SelecionarLinhaOuvida4X(IdDaLinha4X(mGradeEmUso4X.Rows[e.RowIndex]));
        }

        private void AoClicarEmUso4X(object sender, DataGridViewCellMouseEventArgs e)
        {
            // Only left clicks act. The action then runs through mCasca4X.Executar under a name.
            int acao = e.Button == MouseButtons.Left ? AcaoEmUsoEm4X(e) : -1;

            if (acao < 0) { return; }

            UsoDoDispositivo4X uso = mGradeEmUso4X.Rows[e.RowIndex].Tag as UsoDoDispositivo4X;

            if (uso == null) { return; }

            mCasca4X.Executar(() =>
            {
                if (acao == 0)
                {
                    VerUso4X(uso);
                    return;
                }

                LiberarEUsar4X(uso);
            }, "AcaoEmUso4X");
        }

        /// <summary>
        /// False whenever there is no external file id, and otherwise an exact ordinal match.
        /// </summary>
        private bool EhDesteArquivo4X(UsoDoDispositivo4X uso)
        {
            return !string.IsNullOrEmpty(_idArquivoExterno)
                && string.Equals(uso.IdArquivo, _idArquivoExterno, StringComparison.Ordinal);
        }

        /// <summary>
        /// Opens the record when it belongs to this file or when no file context exists. Otherwise
        /// it only shows the use's details in a message.
        /// </summary>
        private void VerUso4X(UsoDoDispositivo4X uso)
        {
            if (EhDesteArquivo4X(uso) || string.IsNullOrEmpty(_idArquivoExterno))
            {
                AbrirRegistro4X(uso.IdRegistro);
                return;
            }

            MessageBox.Show(
                this,
                Texto4X("dadosDoUso", new object[] { uso.IdDispositivo, uso.NomeSonda, uso.IdRegistro, uso.CodigoProduto, uso.Versao, uso.Serie }),
                gv.GlobalVariables.g_TextoGeralMensagem,
                MessageBoxButtons.OK,
                MessageBoxIcon.Information);
        }

        #region Liberar e usar — o dispositivo vai para o arquivo dali a instantes

        /// <summary>
        /// Asks for confirmation with No as the default. On success it clears the device from the
        /// other record, then puts that device and its entry into this form.
        /// </summary>
        private void LiberarEUsar4X(UsoDoDispositivo4X uso)
        {
            if (!PodeLiberar4X) { return; }

            string pergunta = Texto4X("perguntaLiberar", new object[] { uso.IdDispositivo, uso.NomeSonda, uso.IdRegistro, uso.CodigoProduto });

            if (MessageBox.Show(
                    this, pergunta, gv.GlobalVariables.g_TextoGeralMensagem,
                    MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
            {
                return;
            }

            int alteradas = LiberarDispositivo4X(uso);

            // -1 means the database error was already shown to the user.
            if (alteradas < 0) { return; }

            // Zero rows changed means the record no longer holds this device, so the user is told
            // and the grid is reloaded.
            if (alteradas == 0)
            {
                MessageBox.Show(
                    this, Texto4X("liberarMudou"), gv.GlobalVariables.g_TextoGeralMensagem,
                    MessageBoxButtons.OK, MessageBoxIcon.Information);

                AtualizarDataGridView();
            }
            else
            {
                // Local state is updated at once so the grids reflect the release before the next
                // query returns.
                mUsos4X.Remove(uso.Chave);
                TirarDispositivoDaGrade4X(uso.IdRegistro);
                FecharVinculo4X(uso.IdRegistro);
                VinculoDispositivo.AvisarMudanca();

                txtIdDispositivo.Text = uso.IdDispositivo;
                DefinirEntrada4X(uso.IdDispositivo, uso.Entrada);
            }

            // Clearing the key forces the following reclassification to query again even with
            // unchanged ids.
            mOuvidosConsultados4X = string.Empty;

            ReclassificarDispositivos4X();
            ConsultarRegistros4X();
        }

        /// <summary>
        /// Clears the device and entry in every cached row of that record, and repaints only the
        /// rows the grid currently has.
        /// </summary>
        private void TirarDispositivoDaGrade4X(long idRegistro)
        {
            for (int i = 0; i < _cacheVirtualMode.Count; i++)
            {
                if (_cacheVirtualMode[i].rd_id_registro_dispositivo == idRegistro)
                {
                    _cacheVirtualMode[i].rd_id_dispositivo = string.Empty;
                    _cacheVirtualMode[i].rd_numero_entrada = null;

                    if (i < dgvDatos.RowCount)
                    {
                        dgvDatos.InvalidateRow(i);
                    }
                }
            }
        }

        /// <summary>
        /// The UPDATE still requires the stored device id to match, ignoring case and the stored
        /// side's spaces. A record changed meanwhile therefore yields 0 rows, and errors are shown
        /// to the user and yield -1.
        /// </summary>
        private static int LiberarDispositivo4X(UsoDoDispositivo4X uso)
        {
            BD.ConexionNpgsqlPostgreSQL conexao = null;

            try
            {
                conexao = new BD.ConexionNpgsqlPostgreSQL();
                NpgsqlConnection conn = conexao.getConexionPostgreSQL();

                using (var cmd = new NpgsqlCommand(
                    @"UPDATE registro_dispositivo
                                        SET rd_id_dispositivo = '', rd_numero_entrada = NULL
                                      WHERE rd_id_registro_dispositivo = @id
                                        AND rd_id_empresa = @rd_id_empresa
                                        AND rd_excluir = false
                                        AND LOWER(TRIM(rd_id_dispositivo)) = LOWER(@rd_id_dispositivo)", conn))
                {
                    cmd.Parameters.AddWithValue("@id", uso.IdRegistro);
                    cmd.Parameters.AddWithValue("@rd_id_empresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                    cmd.Parameters.AddWithValue("@rd_id_dispositivo", uso.IdDispositivo);

                    return cmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                ErroHelper.Mostrar(ex, "frmCadastroNovoDispositivo.LiberarDispositivo4X");
                return -1;
            }
            finally
            {
                if (conexao != null)
                {
                    conexao.closeConexionPostgreSQL();
                }
            }
        }

        #endregion
    }
}
