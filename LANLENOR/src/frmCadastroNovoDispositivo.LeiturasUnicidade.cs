/*
 * Queries the 4X database live for input nicknames, for whether a chip is tied to another company
 * and for the open calibration status. It caches each device's probe readings, parsed from
 * incoming JSON messages, and turns them into input-menu texts that a WinForms timer rebuilds
 * every second while the menu is open. mLeiturasAoVivo4X is shared between
 * GuardarLeiturasDasEntradas4X, which replaces a device's map under mTravaLeiturasAoVivo4X, and
 * LeituraAoVivoDaEntrada4X, which reads it under the same lock. It also condenses calibration
 * commands and replies for the conversation panel, copies the selected available device's ID into
 * the form, and colours available-device rows by how late they report. The uniqueness checks,
 * scoped to the logged-in company, block the operation whenever a lookup fails or a conflict is
 * found.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Npgsql;
using NpgsqlTypes;
using gv;

using LANLENOR.Class;
using LANLENOR.GetSetManagement;
using LANLENOR.BD;
using _4XCAD;

namespace LANLENOR
{
    // Parte da classe frmCadastroNovoDispositivo: Métodos Privados (continuação).
    public partial class frmCadastroNovoDispositivo : Form, IFormularioTraduzivel, ICanalConfiguracaoDispositivo
    {
        #region Busca ao vivo no banco 4X
        private static void CarregarApelidos4X(string chip)
        {
            // A null chip becomes empty and is trimmed, so a blank chip returns before any query
            // runs.
            chip = (chip ?? string.Empty).Trim();
            if (chip.Length == 0)
            {
                return;
            }
            // The device ID is matched case-insensitively, and only inputs of the logged-in
            // company are read.
            var apelidos = Consultar4X<Dictionary<short, string>>(
                "SELECT de_numero_entrada, de_apelido FROM dispositivo_entrada\n"
                + " WHERE LOWER(de_fk_id_dispositivo) = LOWER(@chip)\n"
                + "   AND de_fk_id_company = @empresa",
                cmd =>
                {
                    cmd.Parameters.AddWithValue("@chip", chip);
                    cmd.Parameters.AddWithValue("@empresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                },
                leitor =>
                {
                    var lidos = new Dictionary<short, string>();
                    while (leitor.Read())
                    {
                        // Each row is keyed by its input number, converted to int and then cast to
                        // short. If an input number appears twice, the later row's nickname
                        // replaces the earlier one.
                        lidos[(short)Convert.ToInt32(leitor.GetValue(0), CultureInfo.InvariantCulture)] = leitor.GetString(1);
                    }
                    return lidos;
                },
                null);
            // The cache is updated only when a dictionary comes back, so a null result leaves any
            // earlier nicknames for this chip in place.
            if (apelidos != null)
            {
                mApelidosEntrada4X[chip] = apelidos;
            }
        }

        private static bool DispositivoDeOutraEmpresa4X(string chip)
        {
            // A blank chip counts as not belonging to another company and skips the query.
            chip = (chip ?? string.Empty).Trim();
            if (chip.Length == 0)
            {
                return false;
            }
            // True when the chip is a device row of a different company, or appears in a
            // non-deleted registration of a different company, compared after trimming and
            // lowercasing the stored ID.
            return Consultar4X<bool>(
                "SELECT EXISTS (SELECT 1 FROM dispositivo\n"
                + "  WHERE LOWER(id_dispositivo) = LOWER(@chip) AND di_fk_id_company <> @empresa)\n"
                + "    OR EXISTS (SELECT 1 FROM registro_dispositivo\n"
                + "  WHERE LOWER(BTRIM(rd_id_dispositivo)) = LOWER(@chip) AND rd_excluir = false\n"
                + "    AND rd_id_empresa <> @empresa)",
                cmd =>
                {
                    cmd.Parameters.AddWithValue("@chip", chip);
                    cmd.Parameters.AddWithValue("@empresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                },
                leitor => leitor.Read() && !leitor.IsDBNull(0) && leitor.GetBoolean(0),
                false);
        }

        private static string LerSituacaoCalibracao4X(long idRegistro)
        {
            // Takes the newest calibration, by highest id, whose situation is not 'encerrada'. The
            // reader yields an empty string when there is none.
            return Consultar4X<string>(
                "SELECT ca_situacao FROM calibracao\n"
                + " WHERE ca_fk_id_registro_dispositivo = @registro AND ca_situacao <> 'encerrada'\n"
                + " ORDER BY id_calibracao DESC LIMIT 1",
                cmd => cmd.Parameters.AddWithValue("@registro", idRegistro),
                leitor => leitor.Read() ? leitor.GetString(0) : string.Empty,
                string.Empty);
        }

        // Guarda, por aparelho, a última leitura de cada entrada que veio na mensagem.
        private void GuardarLeiturasDasEntradas4X(string json)
        {
            try
            {
                // A plain substring test skips the JSON parse for messages that carry no "sondas"
                // key.
                if (string.IsNullOrEmpty(json) || json.IndexOf("\"sondas\"", StringComparison.Ordinal) < 0)
                {
                    return;
                }
                var chip = ExtrairValorCampoJsonDispDisp(json, ColunaDeviceIdConectaIdDevice);
                // Without a device ID in the message there is no key to file the readings under,
                // so nothing is stored.
                if (string.IsNullOrWhiteSpace(chip))
                {
                    return;
                }
                // The recursive "..sondas" path finds a sondas array at any depth, and only the
                // first such array is used.
                var sondas = JObject.Parse(json).SelectTokens("..sondas").OfType<JArray>().FirstOrDefault();
                if (sondas == null)
                {
                    return;
                }
                // Every reading from one message gets the same timestamp, so all inputs of a
                // device age together.
                var agora = DateTime.Now;
                var leituras = new Dictionary<short, LeituraAoVivo4X>();
                foreach (var item in sondas)
                {
                    var sonda = item as JObject;
                    // Items that are not objects, or that have no integer "canal", get channel 0
                    // and are skipped by the range check.
                    int canal = sonda == null ? 0 : InteiroDoJson4X(sonda["canal"]);
                    // Only channels 1 to 64 are kept, and the first item for a channel wins. With
                    // two items for canal 3, the second is ignored.
                    if (canal >= 1 && canal <= 64 && !leituras.ContainsKey((short)canal))
                    {
                        var leitura = new LeituraAoVivo4X
                        {
                            Tipo = InteiroDoJson4X(sonda["tipo"]),
                            Estado = (string)sonda["estado"] ?? string.Empty,
                            Quando = agora
                        };
                        // Desgaste stays null when desgaste_mm is missing, JSON null or not an
                        // invariant-culture number. "1.25" parses as 1.25, but "1,25" fails
                        // because thousands separators are not allowed.
                        decimal desgaste;
                        var valor = sonda["desgaste_mm"];
                        if (valor != null && valor.Type != JTokenType.Null
                            && decimal.TryParse(valor.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out desgaste))
                        {
                            leitura.Desgaste = desgaste;
                        }
                        leituras[(short)canal] = leitura;
                    }
                }
                // The device's whole map is replaced, so a channel absent from the newest message
                // disappears from the live display. The lock pairs with the one in
                // LeituraAoVivoDaEntrada4X.
                lock (mTravaLeiturasAoVivo4X)
                {
                    mLeiturasAoVivo4X[chip.Trim()] = leituras;
                }
            }
            catch (JsonException)
            {
            }
            catch (Exception ex)
            {
                // Malformed JSON is dropped silently by the previous catch; any other failure is
                // logged and does not propagate.
                ErroHelper.Registrar(ex, nameof(frmCadastroNovoDispositivo) + "." + nameof(GuardarLeiturasDasEntradas4X));
            }
        }

        private static int InteiroDoJson4X(JToken valor)
        {
            int numero;
            // The token's text is parsed with the invariant culture. A missing token or
            // non-integer text gives 0, which cannot be told apart from a real 0.
            if (valor == null || !int.TryParse(valor.ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out numero))
            {
                return 0;
            }
            return numero;
        }

        private string LeituraAoVivoDaEntrada4X(string chip, short entrada)
        {
            LeituraAoVivo4X leitura = null;
            // Only the reading reference is fetched under the lock; the formatting below runs
            // outside it.
            lock (mTravaLeiturasAoVivo4X)
            {
                Dictionary<short, LeituraAoVivo4X> leituras;
                if (!string.IsNullOrEmpty(chip) && mLeiturasAoVivo4X.TryGetValue(chip.Trim(), out leituras))
                {
                    leituras.TryGetValue(entrada, out leitura);
                }
            }
            if (leitura == null)
            {
                return Texto4X("leituraSemLeitura");
            }
            // Elapsed time is truncated to whole seconds and clamped at 0 if the clock went
            // backwards. A reading stamped 10:00:00 and checked at 10:00:07.9 shows 7 seconds.
            int segundos = Math.Max(0, (int)(DateTime.Now - leitura.Quando).TotalSeconds);
            var ha = Texto4X("leituraHa", segundos.ToString(CultureInfo.CurrentCulture));
            // The order is: no reading, then probe type 0 shown as no probe, then no wear value
            // shown as not calibrated, and only then the wear in millimetres.
            if (leitura.Tipo == 0)
            {
                return Texto4X("leituraSemSonda") + " · " + ha;
            }
            if (!leitura.Desgaste.HasValue)
            {
                return Texto4X("leituraSemCalibracao") + " · " + ha;
            }
            // Wear is shown with one decimal in the current culture, so 2.36 appears as 2.4.
            return Texto4X("leituraMm", leitura.Desgaste.Value.ToString("0.0", CultureInfo.CurrentCulture)) + " · " + ha;
        }

        private string TextoDoItemEntrada4X(string chip, EntradaDoAparelho4X entrada, long idRegistro)
        {
            // An input counts as "this probe" only when its registration is non-zero and equals
            // the current one. Otherwise 0 means free and any other value means occupied by that
            // probe's name. With both ids 0, the first test fails and the input shows as free.
            var situacao = entrada.IdRegistro != 0 && entrada.IdRegistro == idRegistro
                ? Texto4X("entradaEstaSonda")
                : entrada.IdRegistro == 0
                    ? Texto4X("entradaLivre")
                    : Texto4X("entradaOcupada", entrada.NomeSonda);
            var nome = NomeProprioDaEntrada4X(entrada);
            // The line joins the input number, its own name when it has one, the situation and the
            // live reading, so it changes every second as the reading ages.
            return Texto4X("entradaN", entrada.Numero) + (nome.Length > 0 ? " · " + nome : string.Empty)
                + "    " + situacao + " · " + LeituraAoVivoDaEntrada4X(chip, entrada.Numero);
        }

        // Enquanto o menu de entradas está aberto, refaz os textos a cada segundo.
        private void LigarAtualizacaoAoVivo4X()
        {
            // The timer and its three handlers are created only once, so reopening the menu does
            // not stack duplicate Tick or Closed handlers.
            if (mTimerAoVivo4X == null)
            {
                mTimerAoVivo4X = new System.Windows.Forms.Timer { Interval = 1000 };
                mTimerAoVivo4X.Tick += (s, e) => AtualizarItensAoVivo4X();
                // Closing the menu stops the timer, and disposing the form disposes it.
                mMenuEntradas4X.Closed += (s, e) => mTimerAoVivo4X.Stop();
                Disposed += (s, e) => mTimerAoVivo4X.Dispose();
            }
            // Started on every call, so each opening of the menu resumes the refresh.
            mTimerAoVivo4X.Start();
        }

        private void AtualizarItensAoVivo4X()
        {
            try
            {
                // A second stop path, for when the menu is gone or hidden without its Closed event
                // having stopped the timer.
                if (mMenuEntradas4X == null || !mMenuEntradas4X.Visible)
                {
                    mTimerAoVivo4X.Stop();
                    return;
                }
                // Each tuple holds the menu item, the input, the chip and the registration id, and
                // the text is rebuilt from the last three.
                foreach (var item in mItensAoVivo4X)
                {
                    var texto = TextoDoItemEntrada4X(item.Item3, item.Item2, item.Item4);
                    // Text is assigned only when it differs, which avoids needless repainting of
                    // unchanged items each second.
                    if (item.Item1.Text != texto)
                    {
                        item.Item1.Text = texto;
                    }
                }
            }
            catch (Exception ex)
            {
                ErroHelper.Registrar(ex, nameof(frmCadastroNovoDispositivo) + "." + nameof(AtualizarItensAoVivo4X));
                // Stopping after an error keeps the same failure from being logged every second.
                mTimerAoVivo4X.Stop();
            }
        }

        // Arquivo da peça cujos resultados interessam: o externo, ou o único
        // arquivo comum às linhas selecionadas. Só com sessão do XCAD conectada.
        private string ArquivoDaPecaParaResultados4X()
        {
            var sessao = XCadSessao.Atual;
            // Without a connected XCAD session there is no result source, so no file is returned.
            if (sessao == null || !sessao.Conectado)
            {
                return null;
            }
            // A non-empty external file ID takes precedence over the grid selection.
            if (!string.IsNullOrEmpty(_idArquivoExterno))
            {
                return _idArquivoExterno;
            }
            string arquivo = null;
            foreach (DataGridViewRow linha in dgvDatos.SelectedRows)
            {
                // The new-row placeholder and rows with no cached item contribute an empty file
                // and are ignored.
                GetSetGlobal item = linha.IsNewRow ? null : ObterItemCachePorLinha(linha.Index);
                var daLinha = item == null ? string.Empty : (item.rd_id_arquivo ?? string.Empty).Trim();
                if (daLinha.Length != 0)
                {
                    // Selected files A, blank, A give A, while A and B give null. An empty
                    // selection, or only blank files, also gives null. The comparison is ordinal,
                    // so IDs that differ only in case count as different.
                    if (arquivo == null)
                    {
                        arquivo = daLinha;
                    }
                    else if (!string.Equals(arquivo, daLinha, StringComparison.Ordinal))
                    {
                        return null;
                    }
                }
            }
            return arquivo;
        }
        #endregion

        #region Escolha da entrada
        // Pergunta a entrada uma vez por registro, quando ela ainda não foi escolhida.
        private void PedirEntradaSeFaltar4X()
        {
            string chip = txtIdDispositivo.Text.Trim();
            long idRegistro;
            // Does nothing without a chip or a valid positive registration, when an input is
            // already chosen, when this registration was already asked, in support mode, or when
            // the form is hidden.
            if (chip.Length == 0 || mEntrada4X.HasValue || !long.TryParse(txtIdRegistro.Text.Trim(), out idRegistro)
                || idRegistro <= 0 || idRegistro == mRegistroQuePediuEntrada4X || mModoApoio4X || !Visible)
            {
                return;
            }

            // The registration is recorded before the prompt, so it is asked at most once even if
            // the user closes the list without choosing.
            mRegistroQuePediuEntrada4X = idRegistro;

            // BeginInvoke posts the prompt to run after the current message finishes. The notice
            // text is set only around the EscolherEntrada4X call, so other openings of the list do
            // not show it.
            BeginInvoke((Action)(() => mCasca4X.Executar(() =>
            {
                mAvisoDaListaEntradas4X = Texto4X("pedirEntrada");
                EscolherEntrada4X(chip, txtIdDispositivo);
                mAvisoDaListaEntradas4X = null;
            }, nameof(PedirEntradaSeFaltar4X))));
        }
        #endregion

        #region Conversa de calibração
        private static List<string> EntradasDaCalibracao4X(string linha)
        {
            var entradas = new List<string>();
            // The substring pre-check avoids running the regex on lines with no "cal_" or "sonda"
            // key.
            if (string.IsNullOrEmpty(linha) || (!linha.Contains("\"cal_") && !linha.Contains("\"sonda")))
            {
                return entradas;
            }
            foreach (System.Text.RegularExpressions.Match achado in mChaveCalibracao4X.Matches(linha))
            {
                // Group 1 is the input number with leading zeros stripped, so "03" and "3" merge.
                // A key of only zeros gives an empty string and is skipped. Order of first
                // appearance is kept.
                var entrada = achado.Groups[1].Value.TrimStart('0');
                if (entrada.Length > 0 && !entradas.Contains(entrada))
                {
                    entradas.Add(entrada);
                }
            }
            return entradas;
        }

        // Anota na conversa as entradas de um comando de calibração enviado. Nunca lança.
        private void AnotarComandoCalibracao4X(string linha)
        {
            try
            {
                // Only command lines with an "op" key and a "set" or "set_lote" token are
                // annotated.
                if (linha == null || !linha.Contains("\"op\"")
                    || (!linha.Contains("\"set\"") && !linha.Contains("\"set_lote\"")))
                {
                    return;
                }
                var entradas = EntradasDaCalibracao4X(linha);
                // BeginInvoke needs a live window handle, so a disposed form or one without a
                // handle gets no note.
                if (entradas.Count == 0 || IsDisposed || !IsHandleCreated)
                {
                    return;
                }
                var texto = Texto4X("calConversaEnviada", string.Join(", ", entradas));
                BeginInvoke((Action)(() =>
                {
                    // Re-checked on the UI thread because the conversation control may have been
                    // disposed, or the 4X look not applied, by the time the post runs.
                    if (mVisual4XAplicado && mConversa4X != null && !mConversa4X.IsDisposed)
                    {
                        mConversa4X.Acrescentar(TipoLinhaConversa4X.Comando, texto);
                    }
                }));
            }
            catch (Exception ex)
            {
                ErroHelper.Registrar(ex, nameof(frmCadastroNovoDispositivo) + "." + nameof(AnotarComandoCalibracao4X));
            }
        }

        // Resume uma resposta de calibração às entradas que ela cita.
        private string ResumirLinhaCalibracao4X(string texto)
        {
            // Lines that cite no calibration inputs are shown unchanged.
            var entradas = EntradasDaCalibracao4X(texto);
            if (entradas.Count == 0)
            {
                return texto;
            }
            var depois = string.Join(", ", entradas);
            JObject pacote;
            {
                try
                {
                    var limpo = texto.Trim();
                    // A reply that is not a JSON object, or that fails to parse, is reduced to a
                    // generic "received for inputs" line.
                    if (!limpo.StartsWith("{", StringComparison.Ordinal))
                    {
                        return Texto4X("calConversaRecebida", depois);
                    }
                    pacote = JObject.Parse(limpo);
                }
                catch (JsonException)
                {
                    return Texto4X("calConversaRecebida", depois);
                }
            }
            // Packets with a "cmd" key are shown in full.
            if (pacote["cmd"] != null)
            {
                return texto;
            }
            // When "v" has more than one property, the properties named like calibration keys are
            // removed and noted as hidden. Each name is wrapped in quotes so the same extraction
            // can test it.
            if (pacote["v"] is JObject parecer && parecer.Count > 1)
            {
                // The matches are copied with ToList before removal, because removing properties
                // while enumerating Properties() would break the enumeration.
                var repetido = parecer.Properties().Where(p => EntradasDaCalibracao4X("\"" + p.Name + "\"").Count > 0).ToList();
                foreach (var chave in repetido)
                {
                    chave.Remove();
                }
                return pacote.ToString(Formatting.None) + "  "
                    + Texto4X("calConversaOcultos", depois);
            }
            // Only an explicit boolean false in "ok" counts as a refusal; a missing "ok" or one of
            // any other type falls through.
            if (pacote["ok"]?.Type == JTokenType.Boolean && !(bool)pacote["ok"])
            {
                return Texto4X("calConversaRecusada", depois);
            }
            // op 16 is labelled as a read and every other op as received, with the cited inputs
            // listed.
            return Texto4X(InteiroDoJson4X(pacote["op"]) == 16
                ? "calConversaLida" : "calConversaRecebida", depois);
        }
        #endregion

        #region Conectar Device ID
        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            try
            {
                // Hooking here, once the control exists, means the designer-created button is
                // available. Any failure is swallowed so form creation continues.
                GarantirHookConectaIdDevice();
            }
            catch (Exception)
            {
            }
        }

        private void GarantirHookConectaIdDevice()
        {
            // The flag keeps the Click handler from being attached twice, which would run one
            // click twice.
            if (_hookConectaIdDeviceRegistrado)
            {
                return;
            }
            // A missing button returns without setting the flag, so a later call can still attach
            // the handler.
            if (btnConectaIdDevice == null)
            {
                return;
            }
            try
            {
                btnConectaIdDevice.Click += btnConectaIdDevice_Click;
                _hookConectaIdDeviceRegistrado = true;
            }
            catch (Exception)
            {
            }
        }

        private void btnConectaIdDevice_Click(object sender, EventArgs e)
        {
            try
            {
                // The validation shows its own message when it fails, so this handler just
                // returns.
                if (!ValidarSelecaoDispositivoDisponivel())
                {
                    return;
                }
                var deviceId = ObterDeviceIdLinhaSelecionada();
                // An empty or whitespace cell value gets the same minimum-conditions message as a
                // missing selection.
                if (string.IsNullOrWhiteSpace(deviceId))
                {
                    ExibirCondicoesMinimasConectaIdDevice();
                    return;
                }
                AtribuirDeviceIdAoCampo(deviceId);
            }
            catch (Exception ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao conectar Device ID");
            }
        }

        private bool ValidarSelecaoDispositivoDisponivel()
        {
            // Requires the grid, its device ID column and at least one selected row, so
            // ObterDeviceIdLinhaSelecionada can index the first selected row.
            if (dgvDispositivosDisponiveis == null
                || !dgvDispositivosDisponiveis.Columns.Contains(ColunaDeviceIdConectaIdDevice)
                || dgvDispositivosDisponiveis.SelectedRows == null
                || dgvDispositivosDisponiveis.SelectedRows.Count == 0)
            {
                ExibirCondicoesMinimasConectaIdDevice();
                return false;
            }
            return true;
        }

        private string ObterDeviceIdLinhaSelecionada()
        {
            // Any failure reading the cell, such as a missing column or no selection, yields an
            // empty string instead of an exception.
            try
            {
                var linha = dgvDispositivosDisponiveis.SelectedRows[0];
                if (linha == null)
                {
                    return string.Empty;
                }
                var celula = linha.Cells[ColunaDeviceIdConectaIdDevice];
                if (celula == null || celula.Value == null)
                {
                    return string.Empty;
                }
                return celula.Value.ToString();
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        private void AtribuirDeviceIdAoCampo(string deviceId)
        {
            if (txtIdDispositivo == null)
            {
                return;
            }
            if (txtIdDispositivo.IsDisposed)
            {
                return;
            }
            // The value is written as-is, without trimming, and null becomes empty.
            txtIdDispositivo.Text = deviceId ?? string.Empty;
        }

        private void ExibirCondicoesMinimasConectaIdDevice()
        {
            MessageBox.Show(LanguageManager.T("mb_589b382779"), gv.GlobalVariables.g_TextoGeralMensagem,
                MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }
        #endregion

        #region Cores dos dispositivos disponíveis
        // Acima de 5 vezes o intervalo esperado pinta de vermelho, acima de 2 de amarelo.
        private void AplicarCoresAvisoDispDisp(string deviceId, double fatorDecorrido)
        {
            // Marshals itself to the grid's thread and then finds the row by device ID. Any
            // exception is swallowed, so a colouring failure never interrupts the caller.
            if (string.IsNullOrEmpty(deviceId))
            {
                return;
            }
            if (dgvDispositivosDisponiveis == null)
            {
                return;
            }
            try
            {
                if (dgvDispositivosDisponiveis.IsDisposed)
                {
                    return;
                }
                if (dgvDispositivosDisponiveis.InvokeRequired)
                {
                    // When called off the UI thread, it re-posts itself with the same arguments
                    // and returns; the posted call does the work.
                    dgvDispositivosDisponiveis.BeginInvoke(new Action<string, double>(AplicarCoresAvisoDispDisp), deviceId, fatorDecorrido);
                    return;
                }
                int indice = LocalizarLinhaPorDeviceIdDispDisp(deviceId);
                if (indice < 0)
                {
                    return;
                }
                var linha = dgvDispositivosDisponiveis.Rows[indice];
                if (linha == null || linha.IsNewRow)
                {
                    return;
                }
                // The thresholds are strict. A factor of 6 is red, 3 is yellow, and exactly 2 or
                // exactly 5 falls to the lower band.
                if (fatorDecorrido > 5d)
                {
                    PintarLinhaDispDisp(linha, Color.Red, Color.White);
                }
                else if (fatorDecorrido > 2d)
                {
                    PintarLinhaDispDisp(linha, Color.Yellow, Color.Black);
                }
                else
                {
                    RestaurarCoresPadraoLinhaDispDisp(linha);
                }
            }
            catch (Exception)
            {
            }
        }

        private void ResetCoresLinhaDispDisp(string deviceId)
        {
            if (string.IsNullOrEmpty(deviceId))
            {
                return;
            }
            if (dgvDispositivosDisponiveis == null)
            {
                return;
            }
            try
            {
                if (dgvDispositivosDisponiveis.IsDisposed)
                {
                    return;
                }
                if (dgvDispositivosDisponiveis.InvokeRequired)
                {
                    // Uses the same marshalling as AplicarCoresAvisoDispDisp, re-posting itself to
                    // the grid's thread.
                    dgvDispositivosDisponiveis.BeginInvoke(new Action<string>(ResetCoresLinhaDispDisp), deviceId);
                    return;
                }
                int indice = LocalizarLinhaPorDeviceIdDispDisp(deviceId);
                if (indice < 0)
                {
                    return;
                }
                var linha = dgvDispositivosDisponiveis.Rows[indice];
                if (linha == null || linha.IsNewRow)
                {
                    return;
                }
                RestaurarCoresPadraoLinhaDispDisp(linha);
            }
            catch (Exception)
            {
            }
        }

        private void PintarLinhaDispDisp(DataGridViewRow row, Color fundo, Color fonte)
        {
            if (row == null)
            {
                return;
            }
            try
            {
                row.DefaultCellStyle.BackColor = fundo;
                row.DefaultCellStyle.ForeColor = fonte;
                // Selection colours are set too, so a selected row still shows its warning colour.
                row.DefaultCellStyle.SelectionBackColor = fundo;
                row.DefaultCellStyle.SelectionForeColor = fonte;
            }
            catch (Exception)
            {
            }
        }

        private void RestaurarCoresPadraoLinhaDispDisp(DataGridViewRow row)
        {
            if (row == null)
            {
                return;
            }
            try
            {
                // Color.Empty lets the row inherit the grid's and columns' default styles again.
                row.DefaultCellStyle.BackColor = Color.Empty;
                row.DefaultCellStyle.ForeColor = Color.Empty;
                row.DefaultCellStyle.SelectionBackColor = Color.Empty;
                row.DefaultCellStyle.SelectionForeColor = Color.Empty;
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region Validações de unicidade
        private bool ValidarRegistroSelecionadoDispositivo(out long idRegistro)
        {
            // On failure the out value is forced to 0 and the user is warned, so callers only
            // continue with a positive id.
            if (long.TryParse(txtIdRegistro.Text.Trim(), out idRegistro) && idRegistro > 0)
            {
                return true;
            }
            idRegistro = 0;
            MessageBox.Show(LanguageManager.T("mb_7f73249675"), gv.GlobalVariables.g_TextoGeralMensagem,
                MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            return false;
        }

        private bool ValidarDispositivoUnicoFormulario(long idRegistroAtual)
        {
            var idDispositivo = txtIdDispositivo.Text.Trim();
            // An empty device field has nothing to clash with and passes.
            if (idDispositivo.Length == 0)
            {
                return true;
            }
            bool falhou;
            var vinculo = ConsultarDispositivoEmOutroRegistro(idDispositivo, idRegistroAtual, out falhou);
            // On a failed lookup the error was already shown by the query method, and the save is
            // blocked instead of risking a duplicate.
            if (falhou)
            {
                return false;
            }
            if (vinculo == null)
            {
                return true;
            }
            MostrarAvisoDispositivoEmUso(idDispositivo, vinculo, false);
            return false;
        }

        private bool ValidarDispositivoUnicoRecuperacao(long idRegistro)
        {
            bool falhou;
            // Checks the device stored on the registration, not the text box, because recovery
            // restores the saved record.
            var idDispositivo = ConsultarDispositivoDoRegistro(idRegistro, out falhou);
            if (falhou)
            {
                return false;
            }
            if (string.IsNullOrWhiteSpace(idDispositivo))
            {
                return true;
            }
            idDispositivo = idDispositivo.Trim();
            // A device belonging to another company blocks recovery before the same-company
            // duplicate check runs.
            if (DispositivoDeOutraEmpresa4X(idDispositivo))
            {
                MessageBox.Show(this, Texto4X("dispositivoOutraEmpresa"), gv.GlobalVariables.g_TextoGeralMensagem,
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }
            var vinculo = ConsultarDispositivoEmOutroRegistro(idDispositivo, idRegistro, out falhou);
            if (falhou)
            {
                return false;
            }
            if (vinculo == null)
            {
                return true;
            }
            MostrarAvisoDispositivoEmUso(idDispositivo, vinculo, true);
            return false;
        }

        private bool ValidarCombinacaoUnicaAlteracao(long idRegistroAtual)
        {
            int quantidade = ObterQuantidadeRegistrosPorArquivoSonda(idRegistroAtual);
            // A negative count is treated as a failed lookup and blocks without another message,
            // while 0 means the combination is unused.
            if (quantidade < 0)
            {
                return false;
            }
            if (quantidade == 0)
            {
                return true;
            }
            MessageBox.Show(MontarMensagemCombinacaoDuplicada(quantidade), gv.GlobalVariables.g_TextoGeralMensagem,
                MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            return false;
        }

        private string MontarMensagemCombinacaoDuplicada(int quantidade)
        {
            // Each line shows the current trimmed text of one field of the combination, after a
            // header that includes the duplicate count.
            return LanguageManager.T("") + quantidade.ToString() + LanguageManager.T("mb_3cfe9742ef") + Environment.NewLine
                + " - " + LanguageManager.T("") + ": '" + txtIdArquivo.Text.Trim() + "'" + Environment.NewLine
                + " - " + LanguageManager.T("") + ": '" + txtIdModelo.Text.Trim() + "'" + Environment.NewLine
                + " - " + LanguageManager.T("mb_798ab4311a") + ": '" + txtIdSonda.Text.Trim() + "'" + Environment.NewLine
                + " - " + LanguageManager.T("mb_fab1848a14") + ": '" + txtIdOrdemCompra.Text.Trim() + "'" + Environment.NewLine
                + " - " + LanguageManager.T("") + ": '" + txtIdProduto.Text.Trim() + "'" + Environment.NewLine
                + " - " + LanguageManager.T("mb_4baaa4978f") + ": '" + txtVersionProducto.Text.Trim() + "'" + Environment.NewLine
                + " - " + LanguageManager.T("") + ": '" + txtNumeroSerie.Text.Trim() + "'" + Environment.NewLine
                + LanguageManager.T("");
        }

        private void MostrarAvisoDispositivoEmUso(string idDispositivo, VinculoDispositivoOutroRegistro vinculo, bool recuperacao)
        {
            // The device ID, the conflicting probe name and the registration id are the format
            // arguments, in that order.
            var mensagem = string.Format(LanguageManager.T("mb_472dffb399"), idDispositivo, vinculo.NomeSonda, vinculo.IdRegistro)
                + Environment.NewLine + LanguageManager.T("mb_d22a9080ab");
            if (recuperacao)
            {
                // Recovery gets an extra translated line in front of the same message.
                mensagem = LanguageManager.T("") + Environment.NewLine + mensagem;
            }
            MessageBox.Show(mensagem, gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }

        private VinculoDispositivoOutroRegistro ConsultarDispositivoEmOutroRegistro(string idDispositivo, long idRegistroAtual, out bool falhou, short? entrada = null)
        {
            falhou = false;
            ConexionNpgsqlPostgreSQL conexao = null;
            try
            {
                conexao = new ConexionNpgsqlPostgreSQL();
                var conn = conexao.getConexionPostgreSQL();
                // Looks for another non-deleted registration of the same company using this
                // device. The stored ID is trimmed and both sides are lowercased, but the argument
                // itself is not trimmed here. The lowest conflicting id is returned, so repeated
                // checks report the same registration.
                using (var cmd = new NpgsqlCommand(
                    @"SELECT rd_id_registro_dispositivo, rd_nome_sonda
                                 FROM registro_dispositivo
                                WHERE LOWER(TRIM(rd_id_dispositivo)) = LOWER(@rd_id_dispositivo)
                                  AND rd_id_registro_dispositivo <> @rd_id_registro_dispositivo
                                  AND rd_id_empresa = @rd_id_empresa
                                  AND rd_excluir = false
                                  AND (@entrada IS NULL OR rd_numero_entrada IS NULL OR rd_numero_entrada = @entrada)
                                ORDER BY rd_id_registro_dispositivo
                                LIMIT 1", conn))
                {
                    cmd.Parameters.AddWithValue("@rd_id_dispositivo", idDispositivo);
                    cmd.Parameters.AddWithValue("@rd_id_registro_dispositivo", idRegistroAtual);
                    cmd.Parameters.AddWithValue("@rd_id_empresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                    // An explicitly typed Smallint parameter keeps a DBNull value typed for the IS
                    // NULL test.
                    cmd.Parameters.Add(new NpgsqlParameter("@entrada", NpgsqlDbType.Smallint)
                    {
                        Value = entrada.HasValue ? (object)entrada.Value : DBNull.Value
                    });
                    using (var leitor = cmd.ExecuteReader(CommandBehavior.Default))
                    {
                        // No matching row means no conflict, and null is returned with falhou
                        // still false.
                        if (!leitor.Read())
                        {
                            return null;
                        }
                        int colunaRegistro = leitor.GetOrdinal("rd_id_registro_dispositivo");
                        int colunaSonda = leitor.GetOrdinal("rd_nome_sonda");
                        return new VinculoDispositivoOutroRegistro
                        {
                            IdRegistro = Convert.ToInt64(leitor.GetValue(colunaRegistro)),
                            NomeSonda = leitor.IsDBNull(colunaSonda) ? string.Empty : leitor.GetString(colunaSonda)
                        };
                    }
                }
            }
            catch (NpgsqlException ex)
            {
                // A null result also comes back on error, so callers must test falhou before
                // reading null as "no conflict".
                ErroHelper.Mostrar(ex, "Erro ao verificar duplicidade no banco de dados");
                falhou = true;
                return null;
            }
            catch (Exception ex)
            {
                ErroHelper.Mostrar(ex, "Erro inesperado ao verificar duplicidade");
                falhou = true;
                return null;
            }
            finally
            {
                if (conexao != null)
                {
                    // The connection is closed on every path, including early returns and errors.
                    conexao.closeConexionPostgreSQL();
                }
            }
        }

        private string ConsultarDispositivoDoRegistro(long idRegistro, out bool falhou)
        {
            falhou = false;
            ConexionNpgsqlPostgreSQL conexao = null;
            try
            {
                conexao = new ConexionNpgsqlPostgreSQL();
                var conn = conexao.getConexionPostgreSQL();
                using (var cmd = new NpgsqlCommand(
                    @"SELECT rd_id_dispositivo FROM registro_dispositivo
                                WHERE rd_id_registro_dispositivo = @rd_id_registro_dispositivo", conn))
                {
                    cmd.Parameters.AddWithValue("@rd_id_registro_dispositivo", idRegistro);
                    var valor = cmd.ExecuteScalar();
                    // A missing registration or a NULL device both give an empty string with
                    // falhou false, so the caller treats them as having no device to check.
                    if (valor == null || valor == DBNull.Value)
                    {
                        return string.Empty;
                    }
                    return Convert.ToString(valor);
                }
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao consultar dispositivo no banco de dados");
                falhou = true;
                return string.Empty;
            }
            catch (Exception ex)
            {
                ErroHelper.Mostrar(ex, "Erro inesperado ao consultar dispositivo");
                falhou = true;
                return string.Empty;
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
