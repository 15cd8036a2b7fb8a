/*
 * Runs the per-input calibration side of the reader configuration form. After an action is sent,
 * it rereads an input's result and number, turns the device's result codes into an approved,
 * installed or rejected phase, saves approved calibrations and writes the new calibration number
 * back to the device. Picking a probe model from a catalog dialog fills the grid with that model's
 * technical values and queues any that the grid does not show. The model cell gets a pill with the
 * number and name plus a clickable magnifier, and a strip above the grid lists each input with its
 * nickname and bound probe. Device calls are serialized through the `_ocupado` flag set by
 * `DefinirOcupado`, and pending actions are tracked in `mAcaoEnviada4X` and `mConfirmarEnviado4X`,
 * whose entries are removed as each result is consumed.
 */
using Newtonsoft.Json.Linq;
using LANLENOR.Class;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace LANLENOR
{
    public partial class frmConfiguracaoReader : Form, LANLENOR.Class.IFormularioTraduzivel
    {
        /// <summary>
        /// Rereads the result and number parameters of one input after an action was sent. It first
        /// polls every 300 ms until the form is no longer busy, gives up waiting after 60 seconds,
        /// then pauses a further 3 seconds before reading. Exceptions are logged because an async
        /// void method has no caller to receive them.
        /// </summary>
        private async void LerResultadoDepoisDaAcao4X(short entrada)
        {
            try
            {
                // The deadline only bounds the wait. If the form is still busy when it passes, the
                // check below abandons the reread without any message.
                DateTime limite = DateTime.Now.AddSeconds(60);
                while (TelaAtiva && (_ocupado && DateTime.Now < limite))
                {
                    await Task.Delay(300);
                }
                // This fixed pause is taken even when the form was never busy, so every reread
                // starts at least 3 seconds after the call.
                await Task.Delay(3000);
                // The form may have closed, become busy again or lost its conversation during the
                // awaits, so the state is checked again before any device call.
                if (!TelaAtiva || _ocupado || _conversa == null)
                {
                    return;
                }
                List<ParametroCatalogo> parametros = new List<ParametroCatalogo>();
                foreach (DataGridViewRow linha in _gridParametros.Linhas)
                {
                    ParametroCatalogo p = (ParametroCatalogo)linha.Tag;
                    // Only readable calibration parameters of this input are kept, and of those
                    // only the ones whose role is "resultado" or "numero".
                    if (!p.EhCalibracao || p.Entrada != (int)entrada || !p.Legivel)
                    {
                        continue;
                    }
                    if (p.PapelCal == "resultado" || p.PapelCal == "numero")
                    {
                        parametros.Add(p);
                    }
                }
                // The comparer gives `cal_resultado` the key 1 and every other parameter 0, so the
                // result is read after the rest. For example, [cal_resultado, number] is read as
                // number, then result.
                parametros.Sort((a, b) => (ChaveBase4X(a) == "cal_resultado" ? 1 : 0).CompareTo(ChaveBase4X(b) == "cal_resultado" ? 1 : 0));
                ParametroCatalogo mandada = AcaoMandada4X(entrada);
                if (mandada != null)
                {
                    // Marks the row of the action that was sent as being checked before any read
                    // starts.
                    FaseDaAcao4X(mandada.Chave, EstadoParametro.Enviando, "calFaseConferindo", null);
                }
                // The busy flag is held for the whole read loop. The finally block releases it on
                // an exception and also on the early return when the form closes.
                DefinirOcupado(true);
                try
                {
                    foreach (ParametroCatalogo p in parametros)
                    {
                        // Each row is marked as being read before its own request, so the grid
                        // shows progress one parameter at a time.
                        _gridParametros.DefinirEstado(p.Chave, EstadoParametro.Lendo, null);
                        RespostaDispositivo resposta = await _conversa.LerRemotoAsync(_deviceId, p.Chave);
                        // If the form closed while the request was pending, the reply is dropped
                        // rather than applied to a disposed screen.
                        if (!TelaAtiva)
                        {
                            return;
                        }
                        AplicarLeitura(p, resposta);
                    }
                }
                finally
                {
                    DefinirOcupado(false);
                }
            }
            catch (Exception ex)
            {
                ErroHelper.Registrar(ex, "frmConfiguracaoReader.LerResultadoDepoisDaAcao4X");
            }
        }

        /// <summary>Chamado no fim de toda releitura: persiste o número quando a calibração foi aprovada e deixa a tela
        /// sinalizada quando ela foi recusada, para o técnico não precisar estudar o sistema de códigos do aparelho.</summary>
        private void AoLerResultado4X(ParametroCatalogo p, short entrada, long valor)
        {
            // Interprets a reread result code. `Remove` both tests and consumes the pending mark,
            // so a second read of the same code does nothing. Values 0 and 3 to 9, and codes with
            // no matching pending mark, leave the screen unchanged.
            ParametroCatalogo mandada = AcaoMandada4X(entrada);
            // Code 1 counts as approval only when an action was pending for this input. The
            // approved calibration is then saved to the database.
            if (valor == 1L && mAcaoEnviada4X.Remove(entrada))
            {
                if (mandada != null)
                {
                    FaseDaAcao4X(mandada.Chave, EstadoParametro.Gravado, "calFaseAprovada", null);
                }
                GravarCalibracaoAprovada4X(entrada);
                return;
            }
            // Code 2 counts only when an installation confirmation was pending. It finishes the
            // installation instead of saving a new calibration.
            if (valor == 2L && mConfirmarEnviado4X.Remove(entrada))
            {
                if (mandada != null)
                {
                    FaseDaAcao4X(mandada.Chave, EstadoParametro.Gravado, "calFaseInstalada", null);
                }
                ConfirmarInstalacao4X(entrada);
                return;
            }
            // Codes 10 and above are rejections. The single `|` evaluates both `Remove` calls, so
            // both pending marks are cleared even when the first one was present. The code's
            // catalog option text is shown both on the row and in the warning label.
            if (valor >= 10L && (mAcaoEnviada4X.Remove(entrada) | mConfirmarEnviado4X.Remove(entrada)))
            {
                string texto = FormatoValorCatalogo.TextoOpcao(p, valor);
                if (mandada != null)
                {
                    FaseDaAcao4X(mandada.Chave, EstadoParametro.Recusado, null, texto);
                }
                lblAviso.Text = TextoCal4X("calEntrada", entrada) + ": " + texto;
            }
        }

        /// <summary>
        /// Warns when the calibration number read from the device differs from the one stored in
        /// the binding. For example, device 57 and binding 55 produces a warning that carries both
        /// numbers. There is no warning when the input is unbound, the binding is not registered,
        /// the device reports 0, or the two numbers match.
        /// </summary>
        private void ConferirNumeroDaCalibracao4X(short entrada, long numero)
        {
            VinculoEntrada4X vinculo = VinculoDa4X(entrada);
            if (vinculo == null || vinculo.IdRegistro <= 0L || numero == 0L || numero == vinculo.IdCalibracao)
            {
                return;
            }
            lblAviso.Text = TextoCal4X("calNumeroDiferente", entrada, numero, vinculo.IdCalibracao);
        }

        /// <summary>Mostra o nome da sonda atrás do número. Não serve só para agradar: o modelo 12345678 e o 12345679 passam
        /// lado a lado numa validação e nenhum revisor distingue pelo número; pelo nome, sim.</summary>
        private void MostrarNomeDoModelo4X(ParametroCatalogo p, long id)
        {
            // Rewrites the value cell as "id · name". When no name is found, the cell keeps
            // whatever it already showed.
            DataGridViewRow linha = _gridParametros.LinhaDe(p.Chave);
            if (linha == null || id <= 0L)
            {
                return;
            }
            string nome = NomeDoModelo4X((int)id);
            if (nome.Length > 0)
            {
                linha.Cells["colValor"].Value = id.ToString(CultureInfo.CurrentCulture) + " · " + nome;
            }
        }

        /// <summary>
        /// Model names are cached under the invariant-culture text of the id. A null answer is
        /// stored as an empty string, so an unknown model is looked up only once.
        /// </summary>
        private string NomeDoModelo4X(int id)
        {
            string chave = id.ToString(CultureInfo.InvariantCulture);
            string nome;
            if (!mNomesModelo4X.TryGetValue(chave, out nome))
            {
                nome = (NomeModeloSonda.Invoke(id) ?? string.Empty);
                mNomesModelo4X[chave] = nome;
            }
            return nome;
        }

        /// <summary>
        /// Opens the probe model catalog for an input. If the input has no bound probe, it shows an
        /// information message and returns. Whatever is picked in the dialog is applied after the
        /// dialog closes, and the using block disposes the dialog.
        /// </summary>
        private void AbrirModelosSonda4X(ParametroCatalogo p)
        {
            short entrada = (short)p.Entrada;
            if (!EntradaVinculada4X(entrada))
            {
                MessageBox.Show(this, TextoCal4X("calVincule"), LanguageManager.T("ConfigDispositivo_Titulo_Aviso"),
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            Tuple<int, string> tipoSonda = TipoSondaDaEntrada4X(entrada);
            using (frmModeloSonda janela = new frmModeloSonda())
            {
                janela.ChildFormOpacity = 1;
                // The dialog starts on the current model only when that value is a positive
                // integer; otherwise it starts with no selection.
                janela.IdAtual = ValorAtualInteiro4X(p, out long idAtual) && idAtual > 0 ? (int?)idAtual : null;
                if (tipoSonda != null)
                {
                    // When the bound probe's type is known, the catalog opens already filtered to
                    // that family.
                    janela.FiltroIdTipo = tipoSonda.Item1;
                    janela.FiltroNomeTipo = tipoSonda.Item2;
                }
                int? escolhido = null;
                // The selection is captured from the event. If the event fires more than once, the
                // last id wins.
                janela.ClientSelected += (s, e) => escolhido = e.Id;
                janela.ShowDialog(this);
                if (escolhido != null)
                {
                    AplicarModeloSonda4X(entrada, (int)escolhido);
                }
            }
        }

        /// <summary>O tipo da sonda que está vinculada à entrada, para abrir o catálogo já naquela família.</summary>
        private Tuple<int, string> TipoSondaDaEntrada4X(short entrada)
        {
            // Reads the current integer of the input's "tipo" parameter and maps it through
            // `TipoSondaDoCodigo`. Returns null when that parameter or its value is missing.
            ParametroCatalogo p = ParametroDaEntrada4X(entrada, "tipo", null);
            long codigo;
            return p != null && ValorAtualInteiro4X(p, out codigo) ? TipoSondaDoCodigo.Invoke((int)codigo) : null;
        }

        /// <summary>
        /// Gets an integer in a fixed order: the edited cell first, then the value read from the
        /// device. The cell may hold a long, an int, or text parsed in the current culture; " 42 "
        /// gives 42. Text such as "abc" or "1,234" fails to parse, because the style allows no
        /// group separators, and falls back to the device value.
        /// </summary>
        private bool ValorAtualInteiro4X(ParametroCatalogo p, out long valor)
        {
            valor = 0;
            DataGridViewRow linha = _gridParametros.LinhaDe(p.Chave);
            object atual = linha == null ? null : linha.Cells["colNovo"].Value;
            if (atual is long) { valor = (long)atual; return true; }
            if (atual is int) { valor = (int)atual; return true; }
            string texto = Convert.ToString(atual, CultureInfo.CurrentCulture);
            if (!string.IsNullOrWhiteSpace(texto)
                && long.TryParse(texto.Trim(), NumberStyles.Integer, CultureInfo.CurrentCulture, out valor))
            {
                return true;
            }
            return ValorLidoInteiro4X(p, out valor);
        }

        /// <summary>Põe o modelo escolhido no grid e, na mesma hora, os valores técnicos da sonda naquele modelo.
        /// As células vão pintadas como alteradas: quem manda para o aparelho é o botão da linha do modelo, então os valores
        /// técnicos ficam à espera na tela.</summary>
        internal void AplicarModeloSonda4X(short entrada, int idModelo)
        {
            // Does nothing until a catalog is loaded. Otherwise it writes the chosen model id into
            // the model row, then derives values for every remote, editable calibration parameter
            // of the input.
            if (_catalogo == null)
            {
                return;
            }
            ParametroCatalogo p = ParametroDaEntrada4X(entrada, "modelo", null);
            if (p != null)
            {
                _gridParametros.DefinirNovoValorImportado(p.Chave, idModelo.ToString(CultureInfo.CurrentCulture));
            }
            // When the model has no data, an empty dictionary stands in. Only the probe-derived
            // values, thickness and limit, can then be filled.
            Dictionary<string, decimal> dadosModelo = LerValoresModeloSonda.Invoke(idModelo) ?? new Dictionary<string, decimal>();
            VinculoEntrada4X vinculo = VinculoDa4X(entrada);
            List<AlteracaoParametro> pendentes = new List<AlteracaoParametro>();
            foreach (ParametroCatalogo cal in _catalogo.Parametros)
            {
                if (!cal.EhCalibracao || cal.Entrada != (int)entrada || !cal.Remoto || !cal.Editavel)
                {
                    continue;
                }
                decimal? bruto = null;
                // "dado_modelo" values come from the model's data under the parameter's base key.
                // "dado_sonda" values come from the binding: `cal_espessura` takes the real
                // thickness and `cal_limite` takes the limit.
                if (cal.PapelCal == "dado_modelo")
                {
                    decimal valor;
                    if (dadosModelo.TryGetValue(ChaveBase4X(cal), out valor))
                    {
                        bruto = valor;
                    }
                }
                else if (cal.PapelCal == "dado_sonda" && vinculo != null)
                {
                    string chave = ChaveBase4X(cal);
                    bruto = chave == "cal_espessura" ? vinculo.EspessuraReal : (chave == "cal_limite" ? vinculo.Limite : (decimal?)null);
                }
                if (bruto == null)
                {
                    continue;
                }
                // Converts to the device's raw integer by scaling and rounding half away from
                // zero. For example, 2.35 with scale 10 gives 23.5, which becomes 24.
                long crua = (long)Math.Round(bruto.Value * (decimal)cal.Escala, MidpointRounding.AwayFromZero);
                // Parameters visible in the grid are shown as imported edits. Parameters absent
                // from the grid are queued instead.
                if (_gridParametros.ParametroPorChave(cal.Chave) != null)
                {
                    _gridParametros.DefinirNovoValorImportado(cal.Chave, FormatoValorCatalogo.ValorCelula(cal, new JValue(crua)));
                }
                else
                {
                    //O dado técnico que existe no dispositivo fica de fora da tela, mas segue o mesmo caminho dos outros:
                    //vai junto na confirmação em conjunto para o aparelho trocar modelo e valores de uma vez só.
                    pendentes.Add(new AlteracaoParametro { Parametro = cal, Valor = new JValue(crua) });
                }
            }
            // The queue for this input is replaced, even by an empty list, so choosing another
            // model drops values queued for the previous one.
            mTecnicosPendentes4X[entrada] = pendentes;
            string nome = NomeDoModelo4X(idModelo);
            lblAviso.Text = TextoCal4X("calModeloEscolhido", nome.Length > 0 ? nome : idModelo.ToString(CultureInfo.CurrentCulture));
        }

        /// <summary>
        /// Gathers queued hidden values only for inputs whose model row is still marked as changed.
        /// Queues of other inputs are skipped but stay in the dictionary.
        /// </summary>
        private List<AlteracaoParametro> TecnicosPendentes4X()
        {
            List<AlteracaoParametro> juntos = new List<AlteracaoParametro>();
            foreach (KeyValuePair<short, List<AlteracaoParametro>> item in mTecnicosPendentes4X)
            {
                ParametroCatalogo p = ParametroDaEntrada4X(item.Key, "modelo", null);
                if (p != null && _gridParametros.Estado(p.Chave) == EstadoParametro.Alterado)
                {
                    juntos.AddRange(item.Value);
                }
            }
            return juntos;
        }

        /// <summary>
        /// A square of `E4X(16)` is placed against the right edge of the field with an `E4X(6)`
        /// margin and centered vertically.
        /// </summary>
        private Rectangle AreaDaLupa4X(Rectangle celula)
        {
            Rectangle campo = AreaDoCampo4X(celula);
            int tamanho = E4X(16);
            return new Rectangle(campo.Right - tamanho - E4X(6), campo.Top + (campo.Height - tamanho) / 2, tamanho, tamanho);
        }

        /// <summary>
        /// True only for the "colNovo" cell of a row from the probe-models catalog whose cell is
        /// editable. Negative indices, which header cells produce, are rejected before any
        /// indexing.
        /// </summary>
        private bool EhLinhaDeModelo4X(int linha, int coluna, out ParametroCatalogo p)
        {
            p = null;
            if (linha < 0 || coluna < 0 || dgvParametros.Columns[coluna].Name != "colNovo")
            {
                return false;
            }
            p = dgvParametros.Rows[linha].Tag as ParametroCatalogo;
            return p != null && p.Catalogo4X == CATALOGO_MODELOS_SONDA && !dgvParametros.Rows[linha].Cells[coluna].ReadOnly;
        }

        /// <summary>
        /// Runs only when another handler has already marked the cell as painted, and draws on top
        /// of it. The icon is built once and kept in a field. Errors are logged so that a fault
        /// here does not break the grid's painting.
        /// </summary>
        private void PintarLupaModelo4X(object sender, DataGridViewCellPaintingEventArgs e)
        {
            ParametroCatalogo p;
            if (!e.Handled || !EhLinhaDeModelo4X(e.RowIndex, e.ColumnIndex, out p))
            {
                return;
            }
            try
            {
                if (mIconeLupaCal4X == null)
                {
                    mIconeLupaCal4X = this.Guardar4X(Icone4X("pesquisar", 16, Tema4X.Acento, Tema4X.Fundo));
                }
                Rectangle lupa = AreaDaLupa4X(e.CellBounds);
                PintarPilulaDoModelo4X(e, p, lupa);
                e.Graphics.DrawImage(mIconeLupaCal4X, lupa.Left + (lupa.Width - mIconeLupaCal4X.Width) / 2,
                    lupa.Top + (lupa.Height - mIconeLupaCal4X.Height) / 2, mIconeLupaCal4X.Width, mIconeLupaCal4X.Height);
            }
            catch (Exception ex)
            {
                ErroHelper.Registrar(ex, "frmConfiguracaoReader.PintarLupaModelo4X");
            }
        }

        /// <summary>O número do modelo e o nome da sonda como parte do campo, e não como uma legenda em cima dele.</summary>
        private void PintarPilulaDoModelo4X(DataGridViewCellPaintingEventArgs e, ParametroCatalogo p, Rectangle lupa)
        {
            // While a cell in this row is being edited, the pill is skipped so the editor's own
            // text is not covered.
            if (dgvParametros.IsCurrentCellInEditMode && dgvParametros.CurrentCell != null
                && dgvParametros.CurrentCell.RowIndex == e.RowIndex)
            {
                return;
            }
            if (!ValorAtualInteiro4X(p, out long id) || id <= 0)
            {
                return;
            }
            Rectangle campo = AreaDoCampo4X(e.CellBounds);
            // White background from the field's left edge up to the magnifier, inset by 2 on each
            // side. Width and height are clamped at zero for narrow cells.
            Rectangle fundo = new Rectangle(campo.Left + 2, campo.Top + 2, Math.Max(0, lupa.Left - campo.Left - 4), Math.Max(0, campo.Height - 4));
            using (SolidBrush branco = new SolidBrush(Color.White))
            {
                e.Graphics.FillRectangle(branco, fundo);
            }
            string numero = id.ToString(CultureInfo.CurrentCulture);
            Font fonte = e.CellStyle.Font ?? dgvParametros.Font;
            Size medida = TextRenderer.MeasureText(numero, fonte);
            // The pill is `E4X(18)` tall and as wide as the measured number plus `E4X(6)`,
            // centered vertically and `E4X(4)` from the left.
            Rectangle pilula = new Rectangle(fundo.Left + E4X(4), fundo.Top + (fundo.Height - E4X(18)) / 2, medida.Width + E4X(6), E4X(18));
            using (GraphicsPath formato = new GraphicsPath())
            using (SolidBrush preenchimento = new SolidBrush(Color.FromArgb(239, 235, 255)))
            {
                int diametro = pilula.Height;
                // Two half-circle arcs, left then right, joined by `CloseFigure`, form a capsule
                // whose diameter equals the pill's height.
                formato.AddArc(pilula.Left, pilula.Top, diametro, diametro, 90, 180);
                formato.AddArc(pilula.Right - diametro, pilula.Top, diametro, diametro, 270, 180);
                formato.CloseFigure();
                // The previous smoothing mode is restored so that other painting on the same
                // Graphics is not anti-aliased.
                SmoothingMode modoAntigo = e.Graphics.SmoothingMode;
                e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                e.Graphics.FillPath(preenchimento, formato);
                e.Graphics.SmoothingMode = modoAntigo;
            }
            TextRenderer.DrawText(e.Graphics, numero, fonte, pilula, Tema4X.Acento,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
            string nome = NomeDoModelo4X((int)id);
            // The name fills the space from the pill to the background's right edge and is cut
            // with an ellipsis when it does not fit.
            Rectangle area = new Rectangle(pilula.Right + E4X(6), fundo.Top, Math.Max(0, fundo.Right - pilula.Right - E4X(6)), fundo.Height);
            TextRenderer.DrawText(e.Graphics, nome, fonte, area, Tema4X.Texto,
                TextFormatFlags.EndEllipsis | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
        }

        /// <summary>
        /// Opens the catalog only for a left click inside the magnifier.
        /// </summary>
        private void AoClicarLupaModelo4X(object sender, DataGridViewCellMouseEventArgs e)
        {
            ParametroCatalogo p;
            if (e.Button != MouseButtons.Left || !EhLinhaDeModelo4X(e.RowIndex, e.ColumnIndex, out p))
            {
                return;
            }
            Rectangle celula = dgvParametros.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false);
            // `e.X` and `e.Y` are relative to the cell, so they are shifted by the cell's display
            // rectangle before the hit test.
            if (AreaDaLupa4X(celula).Contains(celula.Left + e.X, celula.Top + e.Y))
            {
                if (dgvParametros.IsCurrentCellInEditMode)
                {
                    // Ending the edit first commits any typed id, which `AbrirModelosSonda4X` then
                    // reads as the current model.
                    dgvParametros.EndEdit();
                }
                ExecutarCalibracao4X(() => AbrirModelosSonda4X(p), "AbrirModelosSonda4X");
            }
        }

        /// <summary>
        /// Double-clicking anywhere in an editable model cell opens the catalog, not just the
        /// magnifier.
        /// </summary>
        private void AoDuploCliqueModelo4X(object sender, DataGridViewCellEventArgs e)
        {
            ParametroCatalogo p;
            if (EhLinhaDeModelo4X(e.RowIndex, e.ColumnIndex, out p))
            {
                if (dgvParametros.IsCurrentCellInEditMode)
                {
                    dgvParametros.EndEdit();
                }
                ExecutarCalibracao4X(() => AbrirModelosSonda4X(p), "AbrirModelosSonda4X");
            }
        }

        /// <summary>As entradas do catálogo de verdade, na ordem em que aparecem. Se uma CGD2 tem sete num catálogo novo,
        /// a faixa mostra sete cartões e ninguém precisa mexer aqui.</summary>
        private List<short> EntradasDoCatalogo4X()
        {
            // Collects the distinct input numbers that have calibration parameters and returns
            // them in ascending order. Returns an empty list when no catalog is loaded.
            List<short> entradas = new List<short>();
            if (_catalogo == null)
            {
                return entradas;
            }
            foreach (ParametroCatalogo p in _catalogo.Parametros)
            {
                if (p.EhCalibracao && !entradas.Contains((short)p.Entrada))
                {
                    entradas.Add((short)p.Entrada);
                }
            }
            entradas.Sort();
            return entradas;
        }

        /// <summary>Troca "10 - Wear" por "10 (Parede do tanque 2) - Wear", para saber o que é cada coisa do que está ao vivo.</summary>
        private void ApelidosNoRecebendo4X()
        {
            // Field keys such as "c3_..." give the input number, here 3. Rows whose key does not
            // match are left untouched.
            foreach (DataGridViewRow linha in _gridRecebendo.Linhas)
            {
                CampoCatalogo c = linha.Tag as CampoCatalogo;
                Match m = c == null ? null : Regex.Match(c.Chave ?? string.Empty, @"^c(\d+)_");
                if (m == null || !m.Success)
                {
                    continue;
                }
                short entrada = (short)int.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture);
                VinculoEntrada4X v = VinculoDa4X(entrada);
                // Every matched row is rewritten. A row without a nickname goes back to its plain
                // catalog name, which also clears a nickname that was removed.
                string nome = c.Nome ?? string.Empty;
                if (v != null && v.Apelido.Length > 0)
                {
                    // Inserts the nickname after the first standalone occurrence of the input
                    // number that follows leading non-digits, replacing only once. For example,
                    // "10 - Wear" with nickname "Tank" becomes "10 (Tank) - Wear".
                    Regex numero = new Regex(@"^(\D*?)\b(" + entrada.ToString(CultureInfo.InvariantCulture) + @")\b");
                    // Each "$" is doubled so that a dollar sign in the nickname is not read as a
                    // substitution group.
                    nome = numero.Replace(nome, "${1}${2} (" + v.Apelido.Replace("$", "$$") + ")", 1);
                }
                linha.Cells["colInformacao"].Value = nome;
            }
        }

        /// <summary>O resíduo da leitura de uma entrada: as medidas ao vivo (ficam de cima, que são mais frescas) ou o
        /// desgaste do parâmetro de resultado.</summary>
        private string LeituraDaEntrada4X(short entrada)
        {
            // The first live field of the input whose key contains "desgaste" and whose value
            // parses in the invariant culture takes priority. It is shown with one decimal in the
            // current culture.
            string prefixo = "c" + entrada.ToString(CultureInfo.InvariantCulture) + "_";
            foreach (DataGridViewRow linha in _gridRecebendo.Linhas)
            {
                CampoCatalogo c = linha.Tag as CampoCatalogo;
                if (c == null || c.Chave == null || !c.Chave.StartsWith(prefixo, StringComparison.OrdinalIgnoreCase)
                    || c.Chave.IndexOf("desgaste", StringComparison.OrdinalIgnoreCase) < 0)
                {
                    continue;
                }
                JToken valor = _gridRecebendo.ValorRecebido(c);
                double residuo;
                if (valor != null && double.TryParse(valor.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out residuo))
                {
                    return residuo.ToString("0.0", CultureInfo.CurrentCulture);
                }
            }
            // Otherwise the read value of `cal_desgaste` is divided by its scale, with a minimum
            // of 1. Raw 125 with scale 10 gives "12.5". Returns null when neither source has a
            // value.
            ParametroCatalogo p = ParametroDaEntrada4X(entrada, "resultado", "cal_desgaste");
            long cru;
            if (p != null && ValorLidoInteiro4X(p, out cru))
            {
                return ((double)cru / Math.Max(1L, p.Escala)).ToString("0.0", CultureInfo.CurrentCulture);
            }
            return null;
        }

        private void AlterarApelidoDaEntrada4X(short entrada)
        {
            string serial = _deviceId.ToString(CultureInfo.InvariantCulture);
            VinculoEntrada4X atual = VinculoDa4X(entrada);
            string novo = ApelidoEntrada4X.Pedir(this,
                TextoCal4X("calApelidoTitulo"),
                TextoCal4X("calApelidoTexto", entrada, serial),
                atual == null ? string.Empty : atual.Apelido,
                TextoCal4X("calOk"), TextoCal4X("calCancelar"));
            // A null answer from the dialog means it was cancelled.
            if (novo == null)
            {
                return;
            }
            int resultado = ApelidoEntrada4X.Gravar(serial, entrada, novo);
            // `Gravar` result 2 means a repeated nickname, 3 means no device, and negative values
            // mean an error. Each shows its own message and stops; any other value is treated as
            // success.
            if (resultado == 2 || resultado == 3 || resultado < 0)
            {
                MessageBox.Show(this, TextoCal4X(resultado == 2 ? "calApelidoRepetido" : resultado == 3 ? "calApelidoSemAparelho" : "calApelidoErro"),
                    LanguageManager.T("ConfigDispositivo_Titulo_Aviso"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // After the cache is cleared, the calibration groups, the live grid names and the
            // strip are refreshed in turn.
            mVinculos4X = null; //Para a próxima leitura trazer o apelido novo.
            AtualizarGruposCalibracao4X();
            ApelidosNoRecebendo4X();
            AtualizarFaixaEntradas4X();
        }

        /// <summary>
        /// Builds the inputs strip and a spacer below it, both hidden until inputs exist. Nothing
        /// is built without the root panel and the header card.
        /// </summary>
        private void CriarFaixaEntradas4X()
        {
            if (mRaiz4X == null || mCartaoCabecalho4X == null)
            {
                return;
            }
            mFaixaEntradas4X = NovoCartao4X("pnlEntradasReader4X", DockStyle.Top);
            mFaixaEntradas4X.Height = E4X(36);
            mFaixaEntradas4X.Visible = false;
            mFaixaEntradas4X.Paint += DesenharFaixaEntradas4X;
            mFaixaEntradas4X.MouseUp += AoClicarFaixaEntradas4X;
            // The hand cursor appears only over the name areas recorded by the last paint.
            mFaixaEntradas4X.MouseMove += (s, e) => mFaixaEntradas4X.Cursor = EntradaNoPonto4X(e.Location).HasValue ? Cursors.Hand : Cursors.Default;
            mEspacoEntradas4X = NovoPainel4X("pnlEspacoEntradas4X", V4X_FUNDO_AREA, DockStyle.Top);
            mEspacoEntradas4X.Height = E4X(10);
            mEspacoEntradas4X.Visible = false;
            // The header's index is read before adding. Both panels are then moved to that
            // position so they dock beside the header rather than at the end of the control list.
            int posicao = mRaiz4X.Controls.GetChildIndex(mCartaoCabecalho4X);
            mRaiz4X.Controls.Add(mFaixaEntradas4X);
            mRaiz4X.Controls.Add(mEspacoEntradas4X);
            mRaiz4X.Controls.SetChildIndex(mFaixaEntradas4X, posicao);
            mRaiz4X.Controls.SetChildIndex(mEspacoEntradas4X, posicao + 1);
            // The two panels are disposed together with the form.
            Disposed += (s, e) => { mFaixaEntradas4X.Dispose(); mEspacoEntradas4X.Dispose(); };
        }

        private void AtualizarFaixaEntradas4X()
        {
            if (mFaixaEntradas4X == null || mFaixaEntradas4X.IsDisposed)
            {
                return;
            }
            // The strip and spacer are shown only when the catalog has calibration inputs. The
            // strip is repainted every time so its text stays current.
            bool mostrar = EntradasDoCatalogo4X().Count > 0;
            if (mFaixaEntradas4X.Visible != mostrar)
            {
                mFaixaEntradas4X.Visible = mostrar;
                mEspacoEntradas4X.Visible = mostrar;
            }
            mFaixaEntradas4X.Invalidate();
        }

        private void DesenharFaixaEntradas4X(object sender, PaintEventArgs e)
        {
            try
            {
                // Clickable areas are rebuilt on every paint. Each x advance uses the width
                // returned by `EscreverTexto4X`.
                mAreasEntradas4X.Clear();
                Graphics g = e.Graphics;
                int altura = mFaixaEntradas4X.Height;
                int x = E4X(14);
                int limite = mFaixaEntradas4X.Width - E4X(12);
                x += EscreverTexto4X(g, TextoCal4X("calEntradasTitulo"), mFontePequena4X, Tema4X.Texto3, x, 0, limite - x, altura) + E4X(14);
                foreach (short entrada in EntradasDoCatalogo4X())
                {
                    // Inputs that no longer fit are neither drawn nor clickable.
                    if (x >= limite)
                    {
                        break;
                    }
                    VinculoEntrada4X v = VinculoDa4X(entrada);
                    string nome = TextoCal4X("calEntrada", entrada) + (v != null && v.Apelido.Length > 0 ? " (" + v.Apelido + ")" : string.Empty) + " ✎";
                    int inicio = x;
                    x += EscreverTexto4X(g, nome, mFonteNegrito4X, Tema4X.Acento, x, 0, limite - x, altura);
                    // Only the input's name and pencil are clickable; the summary that follows is
                    // not.
                    mAreasEntradas4X.Add(Tuple.Create(new Rectangle(inicio, 0, x - inicio, altura), entrada));
                    List<string> partes = new List<string>();
                    // An unbound or unregistered input shows as free. Otherwise the strip shows
                    // the probe name, the part and limit when present, and the current reading.
                    if (v == null || v.IdRegistro <= 0)
                    {
                        partes.Add(TextoCal4X("calFaixaLivre"));
                    }
                    else
                    {
                        partes.Add(v.NomeSonda);
                        if (v.Peca.Length > 0)
                        {
                            partes.Add(TextoCal4X("calFaixaPeca", v.Peca));
                        }
                        if (v.Limite != null)
                        {
                            partes.Add(TextoCal4X("calFaixaLimite", v.Limite.Value.ToString("0.0", CultureInfo.CurrentCulture)));
                        }
                        //O que o transdutor está lendo entra em qualquer estado do vínculo (bancada também).
                        string leitura = LeituraDaEntrada4X(entrada);
                        partes.Add(leitura == null ? TextoCal4X("calFaixaSemLeitura") : TextoCal4X("calFaixaLeitura", leitura));
                    }
                    x += EscreverTexto4X(g, " · " + string.Join(" · ", partes), mFonteTexto4X, Tema4X.Texto2, x, 0, limite - x, altura) + E4X(22);
                }
            }
            catch (Exception ex)
            {
                ErroHelper.Registrar(ex, "frmConfiguracaoReader.DesenharFaixaEntradas4X");
            }
        }

        /// <summary>
        /// Returns the first recorded area containing the point, or null before the first paint.
        /// </summary>
        private short? EntradaNoPonto4X(Point ponto)
        {
            foreach (Tuple<Rectangle, short> area in mAreasEntradas4X)
            {
                Rectangle rect = area.Item1;
                if (rect.Contains(ponto))
                {
                    return area.Item2;
                }
            }
            return null;
        }

        private void AoClicarFaixaEntradas4X(object sender, MouseEventArgs e)
        {
            // Only the left button opens the nickname dialog.
            short? entrada = e.Button == MouseButtons.Left ? EntradaNoPonto4X(e.Location) : (short?)null;
            if (entrada != null)
            {
                ExecutarCalibracao4X(() => AlterarApelidoDaEntrada4X((short)entrada), "AlterarApelidoDaEntrada4X");
            }
        }

        /// <summary>
        /// Saves an approved calibration. It needs a registered binding and assembled data, and a
        /// returned id of zero or less counts as failure. On success it stores the id, sets the
        /// binding to "bancada", refreshes the groups and, when the input has a number parameter,
        /// writes the id to the device.
        /// </summary>
        private void GravarCalibracaoAprovada4X(short entrada)
        {
            VinculoEntrada4X vinculo = VinculoDa4X(entrada);
            if (vinculo == null || vinculo.IdRegistro <= 0)
            {
                lblAviso.Text = TextoCal4X("calVincule");
                return;
            }
            CalibracaoParaGravar4X dados = MontarCalibracao4X(entrada, vinculo);
            if (dados == null)
            {
                lblAviso.Text = TextoCal4X("calGravarFalhou");
                return;
            }
            int id = GravarCalibracao.Invoke(dados);
            if (id <= 0)
            {
                lblAviso.Text = TextoCal4X("calGravarFalhou");
                return;
            }
            vinculo.IdCalibracao = id;
            vinculo.Situacao = "bancada";
            ParametroCatalogo numero = ParametroDaEntrada4X(entrada, "numero", null);
            AtualizarGruposCalibracao4X();
            lblAviso.Text = TextoCal4X("calGravadaEnviando", entrada, id);
            if (numero != null)
            {
                EnviarNumeroDaCalibracao4X(numero, entrada, id);
            }
        }

        /// <summary>
        /// Writes the new calibration number using the same bounded wait, polling every 200 ms with
        /// no extra pause. It gives up silently if the form is still busy after 60 seconds.
        /// </summary>
        private async void EnviarNumeroDaCalibracao4X(ParametroCatalogo numero, short entrada, int id)
        {
            try
            {
                DateTime limite = DateTime.Now.AddSeconds(60);
                while (TelaAtiva && (_ocupado && DateTime.Now < limite))
                {
                    await Task.Delay(200);
                }
                if (!TelaAtiva || _ocupado || _conversa == null)
                {
                    return;
                }
                Newtonsoft.Json.Linq.JToken valor = new Newtonsoft.Json.Linq.JValue((long)id);
                DefinirOcupado(true);
                try
                {
                    _gridParametros.DefinirEstado(numero.Chave, EstadoParametro.Enviando, null);
                    RespostaDispositivo resposta = await _conversa.AlterarRemotoAsync(_deviceId, numero.Chave, valor);
                    if (!TelaAtiva)
                    {
                        return;
                    }
                    // On success the id becomes the device value and the row is confirmed. On
                    // failure the row shows the device error, and the message only reports that
                    // the calibration was saved.
                    if (resposta.Ok)
                    {
                        _gridParametros.DefinirValorDispositivo(numero.Chave, valor);
                        _gridParametros.DefinirEstado(numero.Chave, EstadoParametro.Confirmado, null);
                        lblAviso.Text = TextoCal4X("calNumeroGuardado", entrada, id);
                    }
                    else
                    {
                        _gridParametros.DefinirEstado(numero.Chave, ConfiguracaoDispositivoTela.EstadoDoErro(resposta), ConfiguracaoDispositivoTela.TextoErro(resposta));
                        lblAviso.Text = TextoCal4X("calGravada", entrada, id);
                    }
                }
                finally { DefinirOcupado(false); }
            }
            catch (Exception ex)
            {
                ErroHelper.Registrar(ex, "frmConfiguracaoReader.EnviarNumeroDaCalibracao4X");
            }
        }
    }
}
