/*
 * Loads the device catalog from the gateway and builds the Parameters and Receiving grids from it.
 * It reads parameter values from the reader, sends edited values, and asks the reader to save
 * them. Every long operation checks `_catalogo` and `_ocupado`, wraps its work in
 * `DefinirOcupado(true)`/`(false)`, and rechecks `TelaAtiva` after each await so a closed form is
 * never touched. Reader packets arrive off the UI thread. They are filtered by device id and
 * posted with `BeginInvoke` to `AplicarPacote`, which updates the header, the signal fields and
 * the Receiving grid. A language change relabels the controls and may request the catalog again in
 * the new language, keeping the values already read.
 */
using Newtonsoft.Json.Linq;
using LANLENOR.Class;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace LANLENOR
{
    /// <summary>
    /// Utilitário de configuração do Reader pelo painel. Lê cada parâmetro da lista, deixa editar,
    /// envia as alterações e grava a EEPROM no fim.
    /// A tela ouve os pacotes do reader para alimentar a aba Recebendo.
    /// </summary>
    public partial class frmConfiguracaoReader : Form, Class.IFormularioTraduzivel
    {
        /* ===================================== catálogo e aba Parâmetros ===================================== */

        private async Task<bool> CarregarCatalogoAsync()
        {
            // Paired with the `DefinirOcupado(false)` in the finally block, so every exit path
            // clears the busy state, including the three early returns and any exception from the
            // request.
            DefinirOcupado(true);
            try
            {
                lblAviso.Text = LanguageManager.T("ConfigDispositivo_Status_Catalogo");
                // The catalog is requested in the language code derived from the current UI
                // language. `AplicarIdioma` later compares `_catalogo.Idioma` against the same
                // code to decide whether a reload is needed.
                CatalogoDispositivo cat = await _conversa.CarregarCatalogoAsync(ConversaGateway.IdiomaCatalogo(LanguageManager.IdiomaAtual));
                // The form may have closed while the request was pending. The method then returns
                // false without writing to any control.
                if (!TelaAtiva)
                    return false;
                // A missing catalog and a catalog that is not a gateway both return false with
                // their own warning. Only a gateway catalog reaches `MontarComCatalogo`, and the
                // return value tells the caller whether the grids were built.
                if (cat == null)
                {
                    lblAviso.Text = LanguageManager.T("ConfigDispositivo_Aviso_SemCatalogo");
                    return false;
                }
                if (!cat.EhGateway)
                {
                    lblAviso.Text = LanguageManager.T("ConfigDispositivo_Aviso_UsbNaoGateway");
                    return false;
                }
                MontarComCatalogo(cat);
                // On success the status line is cleared, so the loading message does not remain.
                lblAviso.Text = string.Empty;
                return true;
            }
            finally
            {
                DefinirOcupado(false);
            }
        }

        /// <summary>Monta as duas abas a partir de um catálogo já baixado.</summary>
        private void MontarComCatalogo(CatalogoDispositivo cat)
        {
            // `_catalogo` is assigned first because `ParametrosDoGrid`, called a few lines below,
            // enumerates `_catalogo.Parametros`.
            _catalogo = cat;
            // `FiltroParametros` is the same predicate that `ParametrosDoGrid` applies, so the
            // category combo is filled from exactly the parameters shown in the grid.
            _gridParametros.Montar(cat, FiltroParametros);
            _gridRecebendo.Montar(cat);
            // Rebuilds the Receiving group combo, keeping the previous selection when that group
            // still exists, and reapplies the Receiving filter.
            PreencherGruposRecebendo(cat);
            ConfiguracaoDispositivoTela.PreencherCategorias(cboCategoria, cat, ParametrosDoGrid());
            ConfiguracaoDispositivoTela.MostrarTotal(tslTotalResultado, _gridParametros.Total);
        }

        /// <summary>Parâmetros que entraram no grid, para a lista de categorias sair da conta.</summary>
        private IEnumerable<ParametroCatalogo> ParametrosDoGrid()
        {
            // Lazy iterator that runs only when `PreencherCategorias` enumerates it, and it reads
            // `_catalogo` at that moment, so `_catalogo` must already be set.
            foreach (ParametroCatalogo p in _catalogo.Parametros)
            {
                if (FiltroParametros(p))
                    yield return p;
            }
        }

        /// <summary>
        /// Lê cada parâmetro da lista, um por um, atualizando o indicador.
        /// Para de vez se os primeiros 3 derem "sem resposta".
        /// </summary>
        private async Task LerConfiguracaoAsync()
        {
            // Returns silently when there is no catalog or another operation holds the busy flag,
            // so two reads never overlap on the same grid.
            if (_catalogo == null || _ocupado)
                return;
            DefinirOcupado(true);
            try
            {
                // Works on a copy, so sorting by priority does not reorder the grid's own list.
                List<ParametroCatalogo> lista = new List<ParametroCatalogo>(_gridParametros.ParametrosLegiveis());
                // Identidade e modo primeiro.
                lista.Sort((a, b) => Prioridade(a).CompareTo(Prioridade(b)));
                ConfiguracaoDispositivoTela.IniciarProgresso(toolStripProgressBar, toolStripLabel, lista.Count);
                int feitos = 0;
                int semResposta = 0;
                foreach (ParametroCatalogo p in lista)
                {
                    // The row is marked as reading before the request, so the user sees which
                    // parameter is in flight.
                    _gridParametros.DefinirEstado(p.Chave, EstadoParametro.Lendo, null);
                    // Requests are awaited one at a time; the next parameter is asked only after
                    // the previous answer or failure.
                    RespostaDispositivo resp = await _conversa.LerRemotoAsync(_deviceId, p.Chave);
                    // On a closed form it returns without completing the progress bar; the finally
                    // block still clears the busy flag.
                    if (!TelaAtiva)
                        return;
                    AplicarLeitura(p, resp);

                    // Only failures classified as no response count toward the abort; a NACK or
                    // any other error does not.
                    if (!resp.Ok && ConfiguracaoDispositivoTela.EstadoDoErro(resp) == EstadoParametro.SemResposta)
                        semResposta++;
                    feitos++;
                    ConfiguracaoDispositivoTela.AvancarProgresso(toolStripProgressBar, toolStripLabel, feitos);

                    // Checked only when exactly three reads are done. If the first three all had
                    // no response, the loop stops with a warning. If any of them answered,
                    // `semResposta` is below 3 at that point and later silence never stops the
                    // loop. A list shorter than three never triggers it.
                    if (feitos == 3 && semResposta == 3)
                    {
                        lblAviso.Text = LanguageManager.T("ConfigDispositivo_Aviso_ReaderNaoResponde");
                        break;
                    }
                }
                // Also reached after the break, so the progress bar is completed even when the
                // read was aborted.
                ConfiguracaoDispositivoTela.ConcluirProgresso(toolStripProgressBar, toolStripLabel);
            }
            finally
            {
                DefinirOcupado(false);
            }
        }

        /// <summary>Ordem em que os parâmetros são lidos: identidade e modo primeiro.</summary>
        private static int Prioridade(ParametroCatalogo p)
        {
            // Keys 0 to 3 are the ones `AtualizarCabecalhoComValor` shows in the header, so the
            // header fills first. Every other key gets 10 and is read after them.
            switch (p.Chave)
            {
                case "versao_firmware": return 0;
                case "profile": return 1;
                case "sim": return 2;
                case "apelido": return 3;
                default: return 10;
            }
        }

        /// <summary>
        /// Aplica o resultado de uma leitura. Um erro não derruba a lista: vira o indicador da linha e segue.
        /// </summary>
        private void AplicarLeitura(ParametroCatalogo p, RespostaDispositivo r)
        {
            // A successful answer with a value is stored in the grid's device column and, for
            // header keys, in the header too.
            if (r.Ok && r.Valor != null)
            {
                _gridParametros.DefinirValorDispositivo(p.Chave, r.Valor);
                AtualizarCabecalhoComValor(p.Chave, r.Valor);
                return;
            }
            // Tested before the generic NACK 1 branch below, so a textual parameter refused with
            // code 1 shows as an empty value instead of the old-reader state.
            if (r.NackCodigo == 1 && p.EhTextual)
            {
                // Parâmetro de texto recusado pelo reader: mostra como texto vazio.
                _gridParametros.DefinirValorDispositivo(p.Chave, string.Empty);
                AtualizarCabecalhoComValor(p.Chave, string.Empty);
                return;
            }
            // Gateway antigo: não conhece o parâmetro.
            if (r.Erro == "param_desconhecido")
            {
                _gridParametros.DefinirEstado(p.Chave, EstadoParametro.Recusado, LanguageManager.T("ConfigDispositivo_Erro_GatewayAntigo"));
                return;
            }
            // Reader antigo, sem os parâmetros da V4X.
            if (r.NackCodigo == 1)
            {
                _gridParametros.DefinirEstado(p.Chave, EstadoParametro.Recusado, LanguageManager.T("ConfigDispositivo_Erro_ReaderAntigo"));
                if (p.Chave == "versao_firmware")
                {
                    txtFirmware.Text = LanguageManager.T("ConfigDispositivo_FirmwareAntigo");
                    lblAviso.Text = LanguageManager.T("ConfigDispositivo_Aviso_ReaderAntigo");
                }
                return;
            }
            // Every remaining case, including an Ok answer whose value is null, gets the state and
            // text that the helper derives from the response.
            _gridParametros.DefinirEstado(p.Chave, ConfiguracaoDispositivoTela.EstadoDoErro(r), ConfiguracaoDispositivoTela.TextoErro(r));
        }

        /// <summary>
        /// Updates the header for four keys only: firmware, profile, sim and apelido; any other key
        /// is ignored. It is called after reads and after successful sends. For sim, only an
        /// integer token other than 0 means simulated, so a JSON true or the string "1" shows the
        /// real origin.
        /// </summary>
        private void AtualizarCabecalhoComValor(string chave, JToken valor)
        {
            if (!TelaAtiva || valor == null)
                return;
            // The catalog entry is used only by the profile branch, to format the value as the
            // catalog describes it; without an entry the raw text is shown.
            ParametroCatalogo p = _catalogo == null ? null : _catalogo.ParametroPorChave(chave);
            // Firmware is compared ordinally with the version declared by the catalog: for example
            // "1.2" against "1.2.0" differs and shows a warning naming both versions.
            if (chave == "versao_firmware")
            {
                txtFirmware.Text = valor.ToString();
                if (_catalogo != null && !string.Equals(valor.ToString(), _catalogo.Firmware, StringComparison.Ordinal))
                    lblAviso.Text = string.Format(LanguageManager.T("ConfigDispositivo_Aviso_VersaoDiferente"), valor.ToString(), _catalogo.Firmware);
            }
            else if (chave == "profile")
                txtPerfil.Text = p == null ? valor.ToString() : FormatoValorCatalogo.Exibir(p, valor);
            else if (chave == "sim")
                txtOrigem.Text = TextoOrigem(valor.Type == JTokenType.Integer && (long)valor != 0);
            else if (chave == "apelido")
                txtApelido.Text = valor.ToString();
        }

        /// <summary>
        /// Shared by the read path and the packet path, so both write the same text for real and
        /// simulated origin.
        /// </summary>
        private static string TextoOrigem(bool simulada)
        {
            return LanguageManager.T(simulada ? "ConfigDispositivo_Origem_Simulada" : "ConfigDispositivo_Origem_Real");
        }

        /// <summary>
        /// `async void` handler: the try/catch keeps an exception thrown after the await from
        /// escaping to the message loop, and shows it with this context label.
        /// </summary>
        private async void TsbAtualizar_Click(object sender, EventArgs e)
        {
            // Atualizar é o botão geral da aba de parâmetros: relê tudo, conforme o modo escolhido.
            // Se havia edição local sem gravar no reader, confirma antes de jogar fora.
            try
            {
                // The discard question is asked only when the grid holds pending edits; answering
                // No cancels the reread.
                if (_gridParametros.ObterAlteracoes().Count > 0 && !ConfirmarDescarte())
                    return;
                await LerConformeModoAsync();
            }
            catch (Exception ex)
            {
                ErroHelper.Mostrar(ex, "frmConfiguracaoReader.Atualizar", this);
            }
        }

        /// <summary>
        /// `Button2` makes No the default button, so pressing Enter keeps the edits. It returns
        /// true only for Yes.
        /// </summary>
        private bool ConfirmarDescarte()
        {
            return MessageBox.Show(this, LanguageManager.T("ConfigDispositivo_Confirmar_Descartar"),
                LanguageManager.T("ConfigDispositivo_Titulo_Aviso"), MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                MessageBoxDefaultButton.Button2) == DialogResult.Yes;
        }

        /* ===================================== enviar e gravar ===================================== */

        private async void TsbSendUpload_Click(object sender, EventArgs e)
        {
            // `PodeAgregarNoReader` gates the action before any work; when it returns false
            // nothing is sent.
            if (!PodeAgregarNoReader())
                return;
            // False sends the edits only; the Save-and-send button below passes true to add the
            // save command at the end.
            await ExecutarComTratamentoAsync(() => EnviarAlteracoesAsync(false), "frmConfiguracaoReader.Enviar");
        }

        private async void TsbSalvarEnviar_Click(object sender, EventArgs e)
        {
            if (!PodeAgregarNoReader())
                return;
            await ExecutarComTratamentoAsync(() => EnviarAlteracoesAsync(true), "frmConfiguracaoReader.EnviarGravar");
        }

        private async void TsbGuardar_Click(object sender, EventArgs e)
        {
            if (!PodeAgregarNoReader())
                return;
            // Saves without sending; `GravarTudoAsync` refuses while edits are still unsent.
            await ExecutarComTratamentoAsync(GravarTudoAsync, "frmConfiguracaoReader.Gravar");
        }

        /// <summary>
        /// Only the local grid edits are reverted; nothing is sent to the reader.
        /// </summary>
        private void TsbClear_Click(object sender, EventArgs e)
        {
            // Desfaz as edições locais.
            _gridParametros.DesfazerAlteracoes();
        }

        /// <summary>
        /// Shared by the three async toolbar handlers, so an exception from the action is shown
        /// with the handler's context label instead of escaping the `async void` method.
        /// </summary>
        private async Task ExecutarComTratamentoAsync(Func<Task> acao, string contexto)
        {
            try
            {
                await acao();
            }
            catch (Exception ex)
            {
                ErroHelper.Mostrar(ex, contexto, this);
            }
        }

        /// <summary>
        /// Envia os parâmetros alterados em lote, conforme o modo escolhido; os que ficarem de fora vão um por vez.
        /// "Gravar depois" é só um comando a mais no fim.
        /// </summary>
        private async Task EnviarAlteracoesAsync(bool gravarDepois)
        {
            // Same guard as the read path: no catalog or another operation running means nothing
            // happens.
            if (_catalogo == null || _ocupado)
                return;

            List<AlteracaoParametro> alteracoes = _gridParametros.ObterAlteracoes();
            // With no edits and no save requested, the user is informed and nothing runs. With
            // save requested, the empty list goes on, so only the save command is sent.
            if (alteracoes.Count == 0 && !gravarDepois)
            {
                ConfiguracaoDispositivoTela.Informar(this, "ConfigDispositivo_Info_NadaAlterado");
                return;
            }

            // Antes de passar qualquer pacote: se o usuário recusar os parâmetros perigosos, nada é enviado.
            List<AlteracaoParametro> perigosos = new List<AlteracaoParametro>();
            foreach (AlteracaoParametro a in alteracoes)
            {
                if (a.ErroChave == null && a.Parametro.Perigoso)
                    perigosos.Add(a);
            }
            // Refusing the confirmation returns before the busy flag is set, so no packet at all
            // has gone out.
            if (perigosos.Count > 0 && !ConfiguracaoDispositivoTela.ConfirmarPerigosos(this, perigosos, "ConfigDispositivo_Confirmar_PerigosoReader"))
                return;

            // Consulted only when there are edits to send; a save-only request skips this check.
            if (alteracoes.Count > 0 && EnvioRapidoBloqueado())
                return;

            DefinirOcupado(true);
            try
            {
                // The total counts one step per edit plus one for the save: for example 4 edits
                // with save gives a maximum of 5.
                ConfiguracaoDispositivoTela.IniciarProgresso(toolStripProgressBar, toolStripLabel,
                    alteracoes.Count + (gravarDepois ? 1 : 0));
                int feitos = 0;

                // Manda o lote conforme o modo escolhido; volta a lista do que ficou faltando.
                List<AlteracaoParametro> faltando = await EnviarLoteConformeModoAsync(alteracoes);
                // On a closed form it returns without touching the progress bar; the finally block
                // still clears the busy flag.
                if (!TelaAtiva)
                    return;
                // Whatever the batch did not return as missing counts as done: 4 edits with 1 left
                // over gives 3.
                feitos = alteracoes.Count - faltando.Count;
                ConfiguracaoDispositivoTela.AvancarProgresso(toolStripProgressBar, toolStripLabel, feitos);

                // Os que ficaram de fora do lote vão um a um.
                foreach (AlteracaoParametro a in faltando)
                {
                    // Each leftover is sent in order. `EnviarUmaAsync` marks a failed row instead
                    // of throwing, so one failure does not stop the rest.
                    await EnviarUmaAsync(a);
                    if (!TelaAtiva)
                        return;
                    feitos++;
                    ConfiguracaoDispositivoTela.AvancarProgresso(toolStripProgressBar, toolStripLabel, feitos);
                }

                // The save runs after the individual sends whether or not some of them failed; its
                // step is covered when `ConcluirProgresso` completes the bar.
                if (gravarDepois)
                    await GravarNoReaderAsync();
                ConfiguracaoDispositivoTela.ConcluirProgresso(toolStripProgressBar, toolStripLabel);
            }
            finally
            {
                DefinirOcupado(false);
            }
        }

        /// <summary>
        /// Sends one edited parameter and reflects the outcome only on that parameter's row and,
        /// for header keys, on the header.
        /// </summary>
        private async Task EnviarUmaAsync(AlteracaoParametro a)
        {
            string chave = a.Parametro.Chave;
            // An edit that already carries an error key is marked refused with that translated
            // text, and no request is made.
            if (a.ErroChave != null)
            {
                _gridParametros.DefinirEstado(chave, EstadoParametro.Recusado, LanguageManager.T(a.ErroChave));
                return;
            }
            _gridParametros.DefinirEstado(chave, EstadoParametro.Enviando, null);
            // The value sent is the one taken from the grid edit; on success the same value
            // becomes the confirmed device value.
            RespostaDispositivo r = await _conversa.AlterarRemotoAsync(_deviceId, chave, a.Valor);
            if (!TelaAtiva)
                return;
            // On failure the row keeps the edit and shows the state and text that the helper
            // derives from the response.
            if (!r.Ok)
            {
                _gridParametros.DefinirEstado(chave, ConfiguracaoDispositivoTela.EstadoDoErro(r), ConfiguracaoDispositivoTela.TextoErro(r));
                return;
            }
            // The grid first confirms the value; a follow-up note, when there is one, then
            // replaces the row state with `Confirmado` plus that note.
            _gridParametros.ConfirmarValor(chave, a.Valor);
            AtualizarCabecalhoComValor(chave, a.Valor);
            string nota = NotaDepoisDeAplicar(a.Parametro);
            if (nota != null)
                _gridParametros.DefinirEstado(chave, EstadoParametro.Confirmado, nota);
        }

        /// <summary>O que é preciso fazer depois de o parâmetro ser aplicado.</summary>
        private static string NotaDepoisDeAplicar(ParametroCatalogo p)
        {
            // Only the first matching note is shown, in this order: restart, then radio on save,
            // then post-ACK. A parameter flagged for both restart and radio shows the restart
            // note.
            if (p.Reinicio)
                return LanguageManager.T("ConfigDispositivo_Nota_Reinicio");
            if (p.Radio)
                return LanguageManager.T("ConfigDispositivo_Nota_RadioAoGravar");
            if (p.PosAck)
                return LanguageManager.T("ConfigDispositivo_Nota_PosAck");
            return null;
        }

        /// <summary>
        /// Saves the reader's current configuration without sending anything first.
        /// </summary>
        private async Task GravarTudoAsync()
        {
            if (_catalogo == null || _ocupado)
                return;
            // Refused while the grid holds unsent edits, so the save never runs with edits that
            // were not sent.
            if (_gridParametros.ObterAlteracoes().Count > 0)
            {
                ConfiguracaoDispositivoTela.Informar(this, "ConfigDispositivo_Info_AlteracoesNaoEnviadas");
                return;
            }
            DefinirOcupado(true);
            try
            {
                // A single-step progress bar, because the only step is the save command.
                ConfiguracaoDispositivoTela.IniciarProgresso(toolStripProgressBar, toolStripLabel, 1);
                await GravarNoReaderAsync();
                ConfiguracaoDispositivoTela.ConcluirProgresso(toolStripProgressBar, toolStripLabel);
            }
            finally
            {
                DefinirOcupado(false);
            }
        }

        /// <summary>
        /// Used by both the save-only and the send-and-save paths. It does not set the busy flag
        /// itself; both callers already hold it.
        /// </summary>
        private async Task GravarNoReaderAsync()
        {
            lblAviso.Text = LanguageManager.T("ConfigDispositivo_Status_Gravando");
            RespostaDispositivo r = await _conversa.GravarRemotoAsync(_deviceId);
            if (!TelaAtiva)
                return;
            // On success, rows confirmed earlier become saved; on failure, the status line shows
            // the failure text followed by the helper's error text.
            if (r.Ok)
            {
                _gridParametros.MarcarConfirmadosComoGravados();
                lblAviso.Text = LanguageManager.T("ConfigDispositivo_Status_Gravado");
            }
            else
                lblAviso.Text = LanguageManager.T("ConfigDispositivo_Status_GravarFalhou") + " " + ConfiguracaoDispositivoTela.TextoErro(r);
        }

        /* ===================================== pacotes e aba Recebendo ===================================== */

        /// <summary>
        /// Chamado fora da thread da tela: filtra os pacotes deste reader e despacha para a aba Recebendo.
        /// </summary>
        private void Conversa_PacoteRecebido(JObject linha)
        {
            // Runs on the caller's thread. Packets from other readers, or arriving after the form
            // is inactive, are dropped before anything is posted.
            if (!TelaAtiva || !EhDesteReader(linha))
                return;
            try
            {
                // `BeginInvoke` posts the work to the UI thread without blocking the packet
                // source. It throws `InvalidOperationException` when the window handle no longer
                // exists, which the catch below absorbs.
                BeginInvoke((Action)(() => AplicarPacote(linha)));
            }
            catch (InvalidOperationException)
            {
                // Janela fechada entre o teste e o despacho.
            }
        }

        /// <summary>
        /// Matches a packet to this form's `_deviceId`. A packet without a `dados` object, or
        /// without a device id in either place, is not this reader's.
        /// </summary>
        private bool EhDesteReader(JObject linha)
        {
            JObject dados = linha["dados"] as JObject;
            if (dados == null)
                return false;
            // O device_id vem na raiz; na falta dele, no grupo_5.
            long? id = MontadorCatalogo.Longo(dados, "device_id");
            // For example `{"dados":{"grupo_5":{"device_id":42}}}` has no root id, so the
            // `grupo_5` id of 42 is used and matches when `_deviceId` is 42.
            if (id == null)
            {
                JObject g5 = dados["grupo_5"] as JObject;
                if (g5 != null)
                    id = MontadorCatalogo.Longo(g5, "device_id");
            }
            return id != null && id.Value == _deviceId;
        }

        /// <summary>
        /// Runs on the UI thread. `TelaAtiva` is checked again because the form may have closed
        /// between the post and this call.
        /// </summary>
        private void AplicarPacote(JObject linha)
        {
            if (!TelaAtiva)
                return;
            // The counter and the timestamp feed the packet count box and the
            // seconds-since-last-packet text.
            _pacotesRecebidos++;
            _ultimoPacoteUtc = DateTime.UtcNow;
            txtPacotes.Text = _pacotesRecebidos.ToString(System.Globalization.CultureInfo.CurrentCulture);
            AtualizarSinal(linha["analise_recepcao"] as JObject);
            AtualizarCabecalhoDoPacote(linha["dados"] as JObject);
            // Warned at most once: the flag is set here and not cleared in this code. The warning
            // appears only when a catalog is loaded and the grid reports that the packet lacks
            // announced groups.
            if (!_gridRecebendo.AtualizarPacote(linha) && !_avisouGatewaySemGrupos && _catalogo != null)
            {
                // Gateway antigo: o catálogo anuncia grupos que o pacote não traz. O resto da tela segue normal.
                _avisouGatewaySemGrupos = true;
                lblAviso.Text = LanguageManager.T("ConfigDispositivo_Aviso_GatewaySemGrupos");
            }
            AtualizarVistoHa();
        }

        private void AtualizarSinal(JObject recepcao)
        {
            if (recepcao == null)
                return;
            // A missing key writes an empty text, so an old RSSI or SNR value does not stay on
            // screen.
            txtRssi.Text = MontadorCatalogo.Texto(recepcao, "rssi_dbm") ?? string.Empty;
            txtSnr.Text = MontadorCatalogo.Texto(recepcao, "snr_db") ?? string.Empty;
        }

        /// <summary>Apelido (grupo 5) e origem real/simulada (raiz), a partir do pacote que acabou de chegar.</summary>
        private void AtualizarCabecalhoDoPacote(JObject dados)
        {
            if (dados == null)
                return;
            JObject g5 = dados["grupo_5"] as JObject;
            // An empty or missing apelido leaves the current header text as it is.
            string apelido = g5 == null ? null : MontadorCatalogo.Texto(g5, "apelido");
            if (!string.IsNullOrEmpty(apelido))
                txtApelido.Text = apelido;
            // The origin is updated only for packets that carry `bateria_v` at the root; the
            // simulated flag is read from the root field named by `V4X_CAMPO_SIMULADO`.
            if (dados["bateria_v"] != null)
                txtOrigem.Text = TextoOrigem(MontadorCatalogo.Booleano(dados, V4X_CAMPO_SIMULADO));
        }

        /// <summary>Mostra há quantos segundos chegou o último pacote.</summary>
        private void AtualizarVistoHa()
        {
            if (!TelaAtiva)
                return;
            // Before the first packet the box stays empty instead of showing a count of seconds.
            if (_ultimoPacoteUtc == null)
            {
                txtVistoHa.Text = string.Empty;
                return;
            }
            // Clamped at zero in case the clock moved backwards, then truncated by the cast: 2.9
            // seconds shows as 2.
            int segundos = (int)Math.Max(0, (DateTime.UtcNow - _ultimoPacoteUtc.Value).TotalSeconds);
            txtVistoHa.Text = string.Format(System.Globalization.CultureInfo.CurrentCulture, LanguageManager.T("ConfigDispositivo_Ha_Segundos"), segundos);
        }

        private void ConfigurarFiltroRecebendo()
        {
            // Both the search text and the group combo run the same handler, so either change
            // refilters the Receiving grid with both criteria.
            txt_frmConfiguracaoReader_buscarRecebendo.TextChanged += FiltroRecebendo_Alterado;
            cboCategoriaRecebendo.SelectedIndexChanged += FiltroRecebendo_Alterado;
        }

        private void FiltroRecebendo_Alterado(object sender, EventArgs e)
        {
            // The handler can fire before the Receiving grid exists; it does nothing until then.
            if (_gridRecebendo == null)
                return;
            _gridRecebendo.Filtrar(ConfiguracaoDispositivoTela.CategoriaSelecionada(cboCategoriaRecebendo), txt_frmConfiguracaoReader_buscarRecebendo.Text);
        }

        /// <summary>
        /// Combo da aba Recebendo: só os GRUPOS que têm campos no catálogo.
        /// O Id do item é o número do grupo; 0 é "todas", igual ao da aba de parâmetros.
        /// </summary>
        private void PreencherGruposRecebendo(CatalogoDispositivo cat)
        {
            // The previous selection is read before the items are cleared. If that group still has
            // fields it stays selected, otherwise the selection falls back to index 0, "all".
            int selecionado = ConfiguracaoDispositivoTela.CategoriaSelecionada(cboCategoriaRecebendo);
            // Set of group ids that have at least one catalog field; groups without fields are
            // left out of the combo.
            HashSet<int> comCampo = new HashSet<int>();
            foreach (CampoCatalogo c in cat.Campos)
                comCampo.Add(c.Grupo);
            // Sorts a copy by id, so the catalog's own group order is not changed.
            List<GrupoCatalogo> grupos = new List<GrupoCatalogo>(cat.Grupos);
            grupos.Sort((a, b) => a.Id.CompareTo(b.Id));
            // `BeginUpdate`/`EndUpdate` keep the combo from redrawing for each added item; the
            // finally block ends the update even if adding fails.
            cboCategoriaRecebendo.BeginUpdate();
            try
            {
                cboCategoriaRecebendo.Items.Clear();
                cboCategoriaRecebendo.Items.Add(new ItemCategoria { Id = 0, Nome = LanguageManager.T("ConfigDispositivo_Todas") });
                int indiceSelecionado = 0;
                foreach (GrupoCatalogo g in grupos)
                {
                    if (!comCampo.Contains(g.Id))
                        continue;
                    int i = cboCategoriaRecebendo.Items.Add(new ItemCategoria { Id = g.Id, Nome = g.Id.ToString(System.Globalization.CultureInfo.InvariantCulture) + " - " + g.Nome });
                    if (g.Id == selecionado)
                        indiceSelecionado = i;
                }
                cboCategoriaRecebendo.SelectedIndex = indiceSelecionado;
            }
            finally
            {
                cboCategoriaRecebendo.EndUpdate();
            }
            // Applies the Receiving filter explicitly with the rebuilt combo state, so the grid
            // matches the selection shown.
            FiltroRecebendo_Alterado(this, EventArgs.Empty);
        }

        /* ===================================== idioma ===================================== */

        /// <summary>
        /// Aplica o idioma escolhido na tela. Os textos de catálogo (títulos, tabelas e status vindos do gateway)
        /// entram pelo pedido de catálogo no idioma novo.
        /// </summary>
        public void AplicarIdioma()
        {
            // Errors are only logged here, not shown, so a failed relabel does not interrupt the
            // language change.
            try
            {
                Idioma_AtualizarTextos();
                // The catalog is requested again only when its language differs,
                // case-insensitively, from the code for the new UI language. The reload is started
                // without being awaited, and it logs its own errors.
                if (_catalogo != null
                    && !string.Equals(_catalogo.Idioma, ConversaGateway.IdiomaCatalogo(LanguageManager.IdiomaAtual), StringComparison.OrdinalIgnoreCase))
                    RecarregarTextosDoCatalogoAsync();
            }
            catch (Exception ex)
            {
                ErroHelper.Registrar(ex, "frmConfiguracaoReader.AplicarIdioma");
            }
        }

        /// <summary>
        /// Relabels every fixed control, then the mode selector, then the catalog column titles;
        /// the grids are checked for null because this can run before they are built.
        /// </summary>
        private void Idioma_AtualizarTextos()
        {
            // Janela, abas e cabeçalho.
            Text = LanguageManager.T("frmConfiguracaoReader_Form_Text");
            tabPage1.Text = LanguageManager.T("frmConfiguracaoReader_tabPage1_Text");
            lblDeviceId.Text = LanguageManager.T("frmConfiguracaoReader_lblDeviceId_Text");
            lblApelido.Text = LanguageManager.T("frmConfiguracaoReader_lblApelido_Text");
            lblPorta.Text = LanguageManager.T("frmConfiguracaoReader_lblPorta_Text");
            lblFirmware.Text = LanguageManager.T("frmConfiguracaoReader_lblFirmware_Text");
            lblPerfil.Text = LanguageManager.T("frmConfiguracaoReader_lblPerfil_Text");
            lblOrigem.Text = LanguageManager.T("frmConfiguracaoReader_lblOrigem_Text");
            lblRssi.Text = LanguageManager.T("frmConfiguracaoReader_lblRssi_Text");
            lblSnr.Text = LanguageManager.T("frmConfiguracaoReader_lblSnr_Text");
            lblVistoHa.Text = LanguageManager.T("frmConfiguracaoReader_lblVistoHa_Text");
            lblPacotes.Text = LanguageManager.T("frmConfiguracaoReader_lblPacotes_Text");
            tabParametros.Text = LanguageManager.T("frmConfiguracaoReader_tabParametros_Text");
            tabRecebendo.Text = LanguageManager.T("frmConfiguracaoReader_tabRecebendo_Text");

            // Botões da barra.
            tsbSair.ToolTipText = LanguageManager.T("frmConfiguracaoReader_tsbSair_ToolTipText");
            tsbSalvarEnviar.ToolTipText = LanguageManager.T("frmConfiguracaoReader_tsbSalvarEnviar_ToolTipText");
            tsbGuardar.ToolTipText = LanguageManager.T("frmConfiguracaoReader_tsbGuardar_ToolTipText");
            tsbAtualizar.ToolTipText = LanguageManager.T("frmConfiguracaoReader_tsbAtualizar_ToolTipText");
            tsbClear.ToolTipText = LanguageManager.T("frmConfiguracaoReader_tsbClear_ToolTipText");
            tsbSendUpload.ToolTipText = LanguageManager.T("frmConfiguracaoReader_tsbSendUpload_ToolTipText");
            tsbExportarParametros.Text = LanguageManager.T("frmConfiguracaoReader_tsbExportarParametros_Text");
            tsbExportarParametros.ToolTipText = LanguageManager.T("frmConfiguracaoReader_tsbExportarParametros_ToolTipText");
            tsbExportarRecebendo.Text = LanguageManager.T("frmConfiguracaoReader_tsbExportarRecebendo_Text");
            tsbExportarRecebendo.ToolTipText = LanguageManager.T("frmConfiguracaoReader_tsbExportarRecebendo_ToolTipText");
            tsbReiniciar.Text = LanguageManager.T("frmConfiguracaoReader_tsbReiniciar_Text");
            tsbReiniciar.ToolTipText = LanguageManager.T("frmConfiguracaoReader_tsbReiniciar_ToolTipText");
            tsbImportarDeReader.Text = LanguageManager.T("frmConfiguracaoReader_tsbImportarDeReader_Text");
            tsbImportarDeReader.ToolTipText = LanguageManager.T("frmConfiguracaoReader_tsbImportarDeReader_ToolTipText");
            tsbImportarDeGateway.Text = LanguageManager.T("frmConfiguracaoReader_tsbImportarDeGateway_Text");
            tsbImportarDeGateway.ToolTipText = LanguageManager.T("frmConfiguracaoReader_tsbImportarDeGateway_ToolTipText");

            // Modo de leitura do reader.
            Idioma_AtualizarModoLeitura();

            // Catálogo (vindo do gateway): títulos de coluna e totalizador.
            if (_gridParametros != null)
                _gridParametros.AplicarTitulos();
            // The total is shown again only when a catalog is loaded, because only then does the
            // parameter grid hold a meaningful count.
            if (_gridRecebendo != null)
                _gridRecebendo.AplicarTitulos();
            if (_catalogo != null)
                ConfiguracaoDispositivoTela.MostrarTotal(tslTotalResultado, _gridParametros.Total);
        }

        /// <summary>Pede o catálogo de novo no idioma atual e reaplica os textos vindos do gateway.</summary>
        private async Task RecarregarTextosDoCatalogoAsync()
        {
            // Skipped while busy or while edits are pending; the catalog texts then stay in the
            // old language.
            if (_ocupado || _gridParametros.ObterAlteracoes().Count > 0)
                return;
            DefinirOcupado(true);
            try
            {
                CatalogoDispositivo cat = await _conversa.CarregarCatalogoAsync(ConversaGateway.IdiomaCatalogo(LanguageManager.IdiomaAtual));
                // A closed form or a missing catalog leaves the current catalog and grids
                // untouched.
                if (!TelaAtiva || cat == null)
                    return;
                // Device values are captured before the grids are rebuilt and written back
                // afterwards. A firmware already read, for example, stays visible in the new
                // language without asking the reader again.
                Dictionary<string, JToken> lidos = _gridParametros.ValoresDispositivo();
                MontarComCatalogo(cat);
                foreach (KeyValuePair<string, JToken> par in lidos)
                    _gridParametros.DefinirValorDispositivo(par.Key, par.Value);
            }
            catch (Exception ex)
            {
                ErroHelper.Registrar(ex, "frmConfiguracaoReader.RecarregarTextosDoCatalogo");
            }
            finally
            {
                DefinirOcupado(false);
            }
        }

        /* ===================================== modo de leitura ===================================== */

        /// <summary>Liga o seletor ao modo de leitura do reader e o prepara com o valor padrão.</summary>
        private void InicializarModoLeitura()
        {
            // The default mode is set before the items are filled, so the initial selection points
            // at it.
            _modoLeitura = ModoLeituraReader.Rapido;
            PreencherItensModo();
            // The handler is attached after the items are filled, so the initial selection does
            // not start a read.
            tscModoLeitura.SelectedIndexChanged += TscModoLeitura_SelectedIndexChanged;
        }

        /// <summary>
        /// Preenche as três opções na ordem do enum.
        /// Os itens e o enum mudam juntos: quem alterar só um deixa o seletor fora de sincronia.
        /// </summary>
        private void PreencherItensModo()
        {
            // `Items.Clear` and the `SelectedIndex` assignment can raise `SelectedIndexChanged`;
            // the flag makes the handler ignore those programmatic changes.
            _ajustandoModo = true;
            try
            {
                tscModoLeitura.Items.Clear();
                tscModoLeitura.Items.Add(LanguageManager.T("ConfigDispositivo_Modo_Automatico"));
                tscModoLeitura.Items.Add(LanguageManager.T("ConfigDispositivo_Modo_Rapido"));
                tscModoLeitura.Items.Add(LanguageManager.T("ConfigDispositivo_Modo_Lento"));
                tscModoLeitura.SelectedIndex = (int)_modoLeitura;
            }
            finally
            {
                _ajustandoModo = false;
            }
        }

        private void Idioma_AtualizarModoLeitura()
        {
            tslModoLeitura.Text = LanguageManager.T("frmConfiguracaoReader_tslModoLeitura_Text");
            tscModoLeitura.ToolTipText = LanguageManager.T("frmConfiguracaoReader_tscModoLeitura_ToolTipText");
            // Rebuilding the items in the new language keeps `_modoLeitura` selected, because
            // `PreencherItensModo` selects it again.
            PreencherItensModo();
        }

        /// <summary>Põe o seletor de volta no modo realmente usado, sem disparar a troca de novo.</summary>
        private void RestaurarSeletorModo()
        {
            _ajustandoModo = true;
            try
            {
                // The index is taken from the enum value the same way `PreencherItensModo` does,
                // so both agree on the item for each mode.
                tscModoLeitura.SelectedIndex = (int)_modoLeitura;
            }
            finally
            {
                _ajustandoModo = false;
            }
        }

        /// <summary>
        /// Trocar o modo relê a lista inteira no modo novo. Se não dá para ler agora, ou o usuário
        /// não quer descartar as edições, o seletor volta para o modo em uso.
        /// </summary>
        private async void TscModoLeitura_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Ignores changes made by the code itself while the items or the selection are being
            // set.
            if (_ajustandoModo)
                return;
            try
            {
                int indice = tscModoLeitura.SelectedIndex;
                // An index of -1, when nothing is selected, or any value outside the three items
                // puts the selector back on the current mode.
                if (indice < 0 || indice > 2)
                {
                    RestaurarSeletorModo();
                    return;
                }
                ModoLeituraReader modo = (ModoLeituraReader)indice;
                // Choosing the mode already in use does nothing.
                if (modo == _modoLeitura)
                    return;

                // With no catalog or an operation running, no reread is possible, so the choice is
                // undone.
                if (_catalogo == null || _ocupado)
                {
                    // Sem catálogo ou com leitura em andamento, o seletor volta para o modo usado.
                    RestaurarSeletorModo();
                    return;
                }
                if (_gridParametros.ObterAlteracoes().Count > 0 && !ConfirmarDescarte())
                {
                    RestaurarSeletorModo();
                    return;
                }

                // The mode is stored before the reread because `LerConformeModoAsync` reads
                // `_modoLeitura` to pick the path.
                _modoLeitura = modo;
                await LerConformeModoAsync();
            }
            catch (Exception ex)
            {
                ErroHelper.Mostrar(ex, "frmConfiguracaoReader.ModoLeitura", this);
            }
        }

        /// <summary>
        /// Relê a lista inteira conforme o modo escolhido: Rápido e Automático pela leitura rápida,
        /// e Lento pelo caminho de um a um.
        /// </summary>
        private async Task LerConformeModoAsync()
        {
            if (_catalogo == null || _ocupado)
                return;
            // Rapido and Lento have their own cases. The default branch covers Automatico and any
            // other value, using the fast read with `true`.
            switch (_modoLeitura)
            {
                case ModoLeituraReader.Rapido:
                    await LerRapidoAsync(false);
                    break;
                case ModoLeituraReader.Lento:
                    await LerUmPorUmComTempoAsync();
                    break;
                default:
                    await LerRapidoAsync(true);
                    break;
            }
        }

        /// <summary>Leitura lenta, mostrando o tempo gasto ao fim.</summary>
        private async Task LerUmPorUmComTempoAsync()
        {
            // Clears the previous warning and time text before reading, so neither is left from an
            // earlier run.
            lblAviso.Text = string.Empty;
            MostrarTempoLeitura(string.Empty);
            System.Diagnostics.Stopwatch relogio = System.Diagnostics.Stopwatch.StartNew();
            await LerConfiguracaoAsync();
            // On a closed form no time is shown. Otherwise the elapsed time is shown even when the
            // read stopped early after three reads with no response.
            if (!TelaAtiva)
                return;
            MostrarTempoLeitura(string.Format(System.Globalization.CultureInfo.CurrentCulture,
                LanguageManager.T("ConfigDispositivo_Modo_Lido_Lento"), TextoDuracao(relogio.Elapsed)));
        }
    }
}
