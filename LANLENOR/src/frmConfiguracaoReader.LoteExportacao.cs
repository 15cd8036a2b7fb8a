/*
 * Reads reader parameters in one batch through the gateway, sends changed parameters in batch, and
 * exports the parameter grid and the "receiving" grid to Excel or JSON. LerRapidoAsync puts the
 * batch reply through AplicarLeituraEmBloco and, only in automatic mode, hands what was left over
 * to LerListaUmPorUmAsync. Sending first passes through EnvioRapidoBloqueado, then through
 * EnviarLoteConformeModoAsync, which uses AplicarResultadoLote and returns the changes that must
 * still go one by one. The field _readerTemRapido is shared by reading and sending: it becomes
 * false only when the reader itself refused the batch, and a value that is not false lets the
 * batch be tried. After every await the code checks TelaAtiva before it touches any control,
 * because the form may have closed while it waited.
 */
using Newtonsoft.Json.Linq;
using LANLENOR.Class;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace LANLENOR
{
    /// <summary>
    /// Torre de controle: le o catalogo do reader remoto,
    /// mostra os parametros com categoria/faixa/unidade do manifesto,
    /// manda para o gateway, que repassa para o reader.
    /// </summary>
    public partial class frmConfiguracaoReader : Form, Class.IFormularioTraduzivel
    {

        /// <summary>
        /// Le o reader - primeiro o lote inteiro (ConversaGateway.LerTudoRemotoAsync);
        /// o que o lote nao devolve e pedido depois, um a um, quando a leitura e automatica.
        ///
        /// <paramref name="automatico"/>: chamado sem o usuario ter apertado nada.
        /// Fora do automatico, uma falha do lote fica marcada na grade e no aviso.
        /// </summary>
        private async System.Threading.Tasks.Task LerRapidoAsync(bool automatico)
        {
            // The readable parameters are copied into a new list, so the whole round works on the
            // set that was readable when it started.
            var lista = new List<ParametroCatalogo>(_gridParametros.ParametrosLegiveis());

            // Every return path goes through the finally block, and that block calls
            // DefinirOcupado(false), so the early returns below never leave the form stuck as
            // busy.
            DefinirOcupado(true);
            // o tempo da rodada anterior nao serve de resumo
            MostrarTempoLeitura(string.Empty);

            // The clock covers the whole round, including any one-by-one fallback, so the time
            // shown at the end is the full time the user waited.
            var relogio = System.Diagnostics.Stopwatch.StartNew();
            // These two stay null unless a path sets them just before it returns; the finally
            // block shows them only after the grid has been released.
            string avisoFinal = null;
            string tempoFinal = null;
            // Starts empty, so if an exception comes before the batch reply, nothing is treated as
            // pending.
            var naoCoube = new List<ParametroCatalogo>();

            try
            {
                // The batch counts as one step of progress, with a total of 1.
                ConfiguracaoDispositivoTela.IniciarProgresso(toolStripProgressBar, toolStripLabel, 1);

                // todos entram na grade como lendo
                foreach (ParametroCatalogo p in lista)
                {
                    _gridParametros.DefinirEstado(p.Chave, EstadoParametro.Lendo);
                }

                // Both branches give r a value, so an old manifest goes down the same failure path
                // as a gateway that answers op_desconhecida.
                RespostaDispositivo r;
                if (!_catalogo.Rapido)
                {
                    // manifesto antigo, sem leitura em bloco: nenhum comando e enviado
                    r = new RespostaDispositivo { Ok = false, Erro = "op_desconhecida" };
                }
                else
                {
                    // The status text is visible only while the batch request is awaited; it is
                    // cleared as soon as the reply is handled.
                    lblAviso.Text = LanguageManager.T("ConfigDispositivo_Modo_Status_LendoRapido");
                    r = await _conversa.LerTudoRemotoAsync(_deviceId);
                    // If the form closed during the await, this skips all grid work; the finally
                    // block still releases the busy state but shows nothing.
                    if (!TelaAtiva) return;
                }

                lblAviso.Text = string.Empty;
                // Example: 10 readable parameters, a reply with 7 values and 2 keys under
                // sem_leitura gives 1 pending parameter. A failed reply whose Valor is not an
                // object leaves every parameter not listed under sem_leitura pending.
                naoCoube = AplicarLeituraEmBloco(lista, r);

                // Full success needs both an Ok reply and no parameter left over; only then is the
                // reader recorded as able to read in batch.
                if (r.Ok && naoCoube.Count == 0)
                {
                    _readerTemRapido = true;
                    ConfiguracaoDispositivoTela.ConcluirProgresso(toolStripProgressBar, toolStripLabel);
                    tempoFinal = string.Format(CultureInfo.CurrentCulture,
                        LanguageManager.T("ConfigDispositivo_Modo_Lido_Rapido"),
                        TextoDuracao(relogio.Elapsed));
                    // This return still runs the finally block, which shows tempoFinal.
                    return;
                }

                // Decides whether the failure means the batch is not supported, as ConversaGateway
                // judges it from the reply.
                bool semSuporte = ConversaGateway.SemSuporteRapido(r);

                // op_desconhecida e manifesto velho, nao reader velho: nao queima a flag
                if (semSuporte && r.Erro != "op_desconhecida")
                {
                    // Once false, EnvioRapidoBloqueado and EnviarLoteConformeModoAsync stop trying
                    // the batch with this reader.
                    _readerTemRapido = false;
                }

                // When the batch is not supported, the reason names the gateway, the table or the
                // reader; otherwise it is the ordinary error text for the reply.
                string motivo = semSuporte ? MotivoSemSuporte(r) : ConfiguracaoDispositivoTela.TextoErro(r);

                // fora do automatico nao recua para um a um: marca o que faltou e avisa
                if (!automatico)
                {
                    foreach (ParametroCatalogo p in naoCoube)
                    {
                        // With no support, the missing parameters are shown as refused; any other
                        // failure is shown as an error.
                        _gridParametros.DefinirEstado(p.Chave, semSuporte ? EstadoParametro.Recusado : EstadoParametro.Erro, motivo);
                    }

                    ConfiguracaoDispositivoTela.ConcluirProgresso(toolStripProgressBar, toolStripLabel);
                    // The failure notice is only stored here and appended in finally, after the
                    // grid is free again.
                    avisoFinal = string.Format(CultureInfo.CurrentCulture,
                        LanguageManager.T("ConfigDispositivo_Modo_Falhou"), motivo);
                    return;
                }

                // Example for the partial case: a reply that lacks 3 parameters puts the reason
                // and the count 3 into the "partial read" text.
                string inicio = semSuporte
                    ? string.Format(CultureInfo.CurrentCulture,
                      LanguageManager.T("ConfigDispositivo_Modo_Recuo_SemSuporte"), motivo)
                    : string.Format(CultureInfo.CurrentCulture,
                      LanguageManager.T("ConfigDispositivo_Modo_Lido_Parcial"), motivo, naoCoube.Count);

                // o aviso da leitura um a um, se houver, encosta no que ja existia
                string avisoAntes = lblAviso.Text;
                // The status is set to inicio so that, after the fallback, a different text shows
                // that LerListaUmPorUmAsync wrote its own warning, which it does only when the
                // reader does not answer.
                lblAviso.Text = inicio;
                // Only the leftover parameters are read one by one; the ones already filled or
                // refused in the batch are not asked for again.
                await LerListaUmPorUmAsync(naoCoube);
                if (!TelaAtiva) return;

                // The earlier status is put back, and the fallback's warning is appended to it
                // only if the fallback actually changed the label.
                string avisoDeUm = lblAviso.Text;
                lblAviso.Text = avisoAntes;
                if (avisoDeUm != inicio)
                {
                    AcrescentarAviso(avisoDeUm);
                }

                // The timing line joins the fallback reason and the total time of the round.
                tempoFinal = inicio + " - " + string.Format(CultureInfo.CurrentCulture,
                    LanguageManager.T("ConfigDispositivo_Modo_Lido_Lento"), TextoDuracao(relogio.Elapsed));
            }
            finally
            {
                // Runs on every path, including the returns after a closed form and any exception.
                DefinirOcupado(false);

                // recolocado com a grade ja liberada
                if (avisoFinal != null && TelaAtiva)
                {
                    // Appended, not assigned, so a warning written during the round stays visible
                    // together with the failure notice.
                    AcrescentarAviso(avisoFinal);
                }
                if (tempoFinal != null && TelaAtiva)
                {
                    // Shown only when the round reached a full or partial success; a closed form
                    // skips it.
                    MostrarTempoLeitura(tempoFinal);
                }
            }
        }

        /// <summary>
        /// Joga no grid o que o reader mandou no lote: valores lidos na grade, os que o reader
        /// declarou sem leitura como recusados. Devolve os que nenhuma das duas listas cobriu.
        /// </summary>
        private List<ParametroCatalogo> AplicarLeituraEmBloco(List<ParametroCatalogo> lista, RespostaDispositivo r)
        {
            var pendentes = new List<ParametroCatalogo>();

            // If Valor is not a JSON object, valores is null and no value is applied; parameters
            // then fall to sem_leitura or pending.
            JObject valores = r.Valor as JObject;
            // Keys are compared without regard to case, the same way the lookup in valores works
            // below.
            var semLeitura = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            // Linha may be null, and sem_leitura may be missing or not an array; in each of those
            // cases the set stays empty.
            var listaSemLeitura = r.Linha == null ? null : r.Linha["sem_leitura"] as JArray;
            if (listaSemLeitura != null)
            {
                foreach (JToken t in listaSemLeitura)
                {
                    // ToString on a string JValue gives the bare text without quotes, so it
                    // matches p.Chave.
                    semLeitura.Add(t.ToString());
                }
            }

            foreach (ParametroCatalogo p in lista)
            {
                JToken v = valores == null ? null : valores.GetValue(p.Chave, StringComparison.OrdinalIgnoreCase);
                // A value in the reply wins even when the same key is also listed under
                // sem_leitura.
                if (v != null)
                {
                    _gridParametros.DefinirValorDispositivo(p.Chave, v);
                    AtualizarCabecalhoComValor(p.Chave, v);
                    continue;
                }

                if (semLeitura.Contains(p.Chave))
                {
                    _gridParametros.DefinirEstado(p.Chave, EstadoParametro.Recusado,
                        LanguageManager.T("ConfigDispositivo_Erro_sem_leitura"));
                    continue;
                }

                // Parameters neither read nor declared unreadable are returned in the same order
                // as the input list.
                pendentes.Add(p);
            }

            return pendentes;
        }

        /// <summary>
        /// Pede um parametro por comando. Se as tres primeiras leituras ficam sem resposta,
        /// avisa que o reader nao responde e para.
        /// </summary>
        private async System.Threading.Tasks.Task LerListaUmPorUmAsync(List<ParametroCatalogo> lista)
        {
            // The progress total is the number of parameters to read, and each reply moves it
            // forward by one.
            ConfiguracaoDispositivoTela.IniciarProgresso(toolStripProgressBar, toolStripLabel, lista.Count);

            int feitos = 0;
            int semResposta = 0;
            foreach (ParametroCatalogo p in lista)
            {
                _gridParametros.DefinirEstado(p.Chave, EstadoParametro.Lendo);
                RespostaDispositivo r = await _conversa.LerRemotoAsync(_deviceId, p.Chave);
                // Returning here also skips ConcluirProgresso, because the progress controls no
                // longer exist.
                if (!TelaAtiva) return;   // fechou enquanto lia: grade e avisos nao existem mais

                AplicarLeitura(p, r);
                // Only failures classified as no reply count toward stopping; refusals and other
                // errors do not.
                if (!r.Ok && ConfiguracaoDispositivoTela.EstadoDoErro(r) == EstadoParametro.SemResposta)
                {
                    semResposta++;
                }

                feitos++;
                ConfiguracaoDispositivoTela.AvancarProgresso(toolStripProgressBar, toolStripLabel, feitos);

                // Checked only at the third item. If all three went unanswered, the loop stops; if
                // any of them answered, the loop reads every remaining item. With fewer than 3
                // items it never stops early.
                if (feitos == 3 && semResposta == 3)
                {
                    lblAviso.Text = LanguageManager.T("ConfigDispositivo_Aviso_ReaderNaoResponde");
                    break;
                }
            }

            // Runs after a break as well, so the bar is completed even when the loop stopped
            // early.
            ConfiguracaoDispositivoTela.ConcluirProgresso(toolStripProgressBar, toolStripLabel);
        }

        /// <summary>
        /// No modo rapido, bloqueia o envio (com aviso) quando o manifesto nao tem leitura em bloco
        /// ou o reader ja mostrou que nao a suporta.
        /// </summary>
        private bool EnvioRapidoBloqueado()
        {
            // Only the rapid mode can block a send; automatic and slow modes fall back to one by
            // one instead.
            if (_modoLeitura != ModoLeituraReader.Rapido) return false;

            // A reader whose support is still unknown (not false) is allowed through, the same way
            // the sending and reading code treats it.
            if (_catalogo.Rapido && _readerTemRapido != false) return false;

            // op_desconhecida no gateway e manifesto velho, nao o reader (mesmo criterio da leitura)
            string motivo = !_catalogo.Rapido
                ? LanguageManager.T("ConfigDispositivo_Modo_Motivo_GatewayAntigo")
                : LanguageManager.T("ConfigDispositivo_Modo_Motivo_ReaderAntigo");

            // Modal warning owned by the form; the caller receives true and sends nothing.
            MessageBox.Show(this,
                string.Format(CultureInfo.CurrentCulture,
                    LanguageManager.T("ConfigDispositivo_Modo_SemSuporteEnvio"), motivo),
                LanguageManager.T("ConfigDispositivo_Titulo_Aviso"),
                MessageBoxButtons.OK, MessageBoxIcon.Warning);

            return true;
        }

        /// <summary>
        /// Envia em lote o que puder e devolve o que ainda deve seguir um a um.
        /// </summary>
        private async System.Threading.Tasks.Task<List<AlteracaoParametro>> EnviarLoteConformeModoAsync(List<AlteracaoParametro> alteracoes)
        {
            var umPorUm = new List<AlteracaoParametro>();

            // no modo lento, sem leitura em bloco no manifesto ou com o reader que
            // ja recusou o bloco, tudo segue um a um
            bool usarLote;
            // Both the automatic and the rapid modes try the batch, and only when the manifest has
            // batch support.
            if (_modoLeitura != ModoLeituraReader.Lento && _catalogo.Rapido)
            {
                // Unknown support still tries the batch; only a reader already seen refusing it
                // sends everything one by one.
                usarLote = _readerTemRapido != false;
            }
            else
            {
                usarLote = false;
            }

            if (!usarLote)
            {
                umPorUm.AddRange(alteracoes);
                return umPorUm;
            }

            // The dictionary finds each change by key without regard to case when results come
            // back; loteItens keeps the order of the changes for the groups.
            var lote = new Dictionary<string, AlteracaoParametro>(StringComparer.OrdinalIgnoreCase);
            var loteItens = new List<KeyValuePair<string, JToken>>();

            foreach (AlteracaoParametro alt in alteracoes)
            {
                // A change goes one by one when it has a key error, is not remote, is marked
                // ForaDoLote, or repeats a key already in the batch. With a repeated key, the
                // first change goes in the batch and the second goes one by one.
                if (alt.ErroChave != null || !alt.Parametro.Remoto || alt.Parametro.ForaDoLote || lote.ContainsKey(alt.Parametro.Chave))
                {
                    umPorUm.Add(alt);
                    continue;
                }

                lote[alt.Parametro.Chave] = alt;
                loteItens.Add(new KeyValuePair<string, JToken>(alt.Parametro.Chave, alt.Valor));
            }

            // No change fit the batch, so no request is made and the timing line is not touched.
            if (lote.Count == 0) return umPorUm;

            foreach (AlteracaoParametro alt in lote.Values)
            {
                // Every batched parameter is marked as sending before the first group goes out.
                _gridParametros.DefinirEstado(alt.Parametro.Chave, EstadoParametro.Enviando);
            }

            // In automatic mode, any unclear result is sent again one by one instead of being
            // shown as a failure.
            bool automatico = _modoLeitura == ModoLeituraReader.Automatico;
            var relogio = System.Diagnostics.Stopwatch.StartNew();
            int enviados = 0;
            // ConversaGateway.DividirLote decides how the items are split into groups; each group
            // is sent and applied before the next one.
            foreach (JObject grupo in ConversaGateway.DividirLote(loteItens, _deviceId))
            {
                RespostaDispositivo r = await _conversa.AlterarLoteRemotoAsync(_deviceId, grupo);
                // With the form closed, an empty list tells the caller that nothing is left to
                // send one by one.
                if (!TelaAtiva) return new List<AlteracaoParametro>();

                // Returns the count of parameters confirmed in this group, which adds up to the
                // number shown in the summary.
                enviados += AplicarResultadoLote(grupo, r, lote, umPorUm, automatico);
            }

            // resumo da rodada inteira
            if (enviados > 0)
            {
                // The summary shows only when at least one parameter was confirmed, with the time
                // of all the groups.
                MostrarTempoLeitura(string.Format(CultureInfo.CurrentCulture,
                    LanguageManager.T("ConfigDispositivo_Modo_Enviado_Rapido"),
                    enviados, TextoDuracao(relogio.Elapsed)));
            }

            // Holds both the changes that never entered the batch and those the results sent back
            // to one by one.
            return umPorUm;
        }

        /// <summary>Confirma na grade os ok, anota os recusados/indeterminados e guarda para um a um os que o reader nao cobriu; devolve quantos confirmou.</summary>
        private int AplicarResultadoLote(JObject grupo, RespostaDispositivo r,
            Dictionary<string, AlteracaoParametro> lote, List<AlteracaoParametro> umPorUm, bool automatico)
        {
            // Same rule as the reading path: op_desconhecida points to the manifest or gateway, so
            // it does not mark the reader as lacking batch support.
            bool semSuporte = ConversaGateway.SemSuporteRapido(r);
            if (semSuporte && r.Erro != "op_desconhecida")
            {
                _readerTemRapido = false;
            }

            // The object under r holds one status per key; when it is missing, every item goes
            // through the fallback or failure branches below.
            JObject porParametro = r.Linha == null ? null : r.Linha["r"] as JObject;
            int confirmados = 0;

            foreach (JProperty item in grupo.Properties())
            {
                // Skips names in the group that are not in this batch.
                if (!lote.TryGetValue(item.Name, out AlteracaoParametro alt)) continue;

                string chave = alt.Parametro.Chave;
                JToken estado = porParametro == null ? null : porParametro.GetValue(item.Name, StringComparison.OrdinalIgnoreCase);
                string como = estado == null ? null : estado.ToString();

                // On ok the new value is confirmed and the header refreshed; a note from
                // NotaDepoisDeAplicar replaces the plain confirmed state with one that carries
                // that note.
                if (como == "ok")
                {
                    _gridParametros.ConfirmarValor(chave, alt.Valor);
                    AtualizarCabecalhoComValor(chave, alt.Valor);
                    string nota = NotaDepoisDeAplicar(alt.Parametro);
                    if (nota != null)
                    {
                        _gridParametros.DefinirEstado(chave, EstadoParametro.Confirmado, nota);
                    }
                    confirmados++;
                    continue;
                }

                // Both statuses are shown with the invalid-value message and are not sent again.
                if (como == "valor_invalido" || como == "recusado")
                {
                    _gridParametros.DefinirEstado(chave, EstadoParametro.Recusado,
                        LanguageManager.T("ConfigDispositivo_Erro_valor_invalido"));
                    continue;
                }

                // These statuses mean the item was not applied in the batch and must be sent one
                // by one; in automatic mode every other result goes the same way.
                if (como == "fora_do_lote" || como == "nao_coube" || como == "sem_detalhe" || como == "param_desconhecido" || automatico)
                {
                    umPorUm.Add(alt);
                    continue;
                }

                // o lote nao trouxe resultado aproveitavel para esse campo
                var falha = new RespostaDispositivo { Ok = false, Erro = como ?? r.Erro, NackCodigo = r.NackCodigo };
                // Without batch support the item is refused with the support reason; otherwise its
                // state and text come from the error classification.
                _gridParametros.DefinirEstado(chave,
                    semSuporte ? EstadoParametro.Recusado : ConfiguracaoDispositivoTela.EstadoDoErro(falha),
                    semSuporte ? MotivoSemSuporte(r) : ConfiguracaoDispositivoTela.TextoErro(falha));
            }

            return confirmados;
        }

        /// <summary>
        /// Turns the error code into the reason shown to the user: op_desconhecida names the
        /// gateway, tabela_diferente names the table, and any other code names the reader.
        /// </summary>
        private static string MotivoSemSuporte(RespostaDispositivo r)
        {
            if (r.Erro == "op_desconhecida")
            {
                return LanguageManager.T("ConfigDispositivo_Modo_Motivo_GatewayAntigo");
            }
            if (r.Erro == "tabela_diferente")
            {
                return LanguageManager.T("ConfigDispositivo_Modo_Motivo_Tabela");
            }
            return LanguageManager.T("ConfigDispositivo_Modo_Motivo_ReaderAntigo");
        }


        /// <summary>
        /// Empty text is ignored. Example: a label showing "A" plus "B" becomes "A | B"; an empty
        /// label just takes "B".
        /// </summary>
        private void AcrescentarAviso(string texto)
        {
            if (string.IsNullOrEmpty(texto)) return;
            lblAviso.Text = string.IsNullOrEmpty(lblAviso.Text) ? texto : lblAviso.Text + " | " + texto;
        }

        /// <summary>
        /// Resumo do tempo da rodada, no rotulo da barra e no tooltip com o texto inteiro.
        /// </summary>
        private void MostrarTempoLeitura(string texto)
        {
            // Null clears the label; the tooltip repeats the text so the whole line can still be
            // read if the status strip cuts it off.
            tslTempoLeitura.Text = texto ?? string.Empty;
            tslTempoLeitura.ToolTipText = tslTempoLeitura.Text;
        }

        /// <summary>Duracao sem virar "1 min 407 s" nas leituras de um minuto ou mais.</summary>
        private static string TextoDuracao(TimeSpan t)
        {
            // Example: 42.34 s gives "42.3 s" with the machine's decimal separator; 75.3 s gives
            // TotalMinutes 1.255, so "1 min 15 s", since Seconds is the 0–59 part and not the
            // total.
            if (t.TotalSeconds < 60)
            {
                return t.TotalSeconds.ToString("0.0", CultureInfo.CurrentCulture) + " s";
            }

            return ((int)t.TotalMinutes).ToString(CultureInfo.InvariantCulture) + " min "
                + t.Seconds.ToString(CultureInfo.InvariantCulture) + " s";
        }

        // ---------------------------------------------------------------
        // Exportacao de arquivos
        // ---------------------------------------------------------------

        private void ConfigurarExportacao()
        {
            // Each click on these buttons runs the matching export handler.
            tsbExportarParametros.Click += TsbExportarParametros_Click;
            tsbExportarRecebendo.Click += TsbExportarRecebendo_Click;
        }

        /// <summary>Parametros so depois da leitura pronta; o recebido, assim que ha catalogo.</summary>
        private void AtualizarBotoesExportacao(bool pronto)
        {
            // The parameter export follows the read state passed in; the receiving export depends
            // only on a catalog being loaded.
            tsbExportarParametros.Enabled = pronto;
            tsbExportarRecebendo.Enabled = _catalogo != null;
        }

        private void TsbExportarParametros_Click(object sender, EventArgs e)
        {
            // Unlike the receiving export, this one also refuses while the form is busy.
            if (_catalogo == null || _ocupado) return;

            string caminho = PerguntarArquivoExportacao(
                "ConfigDispositivo_Exp_TituloParametros", TipoArquivoParametros);
            if (caminho == null) return;   // usuario desistiu da janela

            // The context string names the operation in error logs and messages.
            ExecutarExportacao(caminho, ExportarParametros, "frmConfiguracaoReader.ExportarParametros");
        }

        private void TsbExportarRecebendo_Click(object sender, EventArgs e)
        {
            // Needs only a catalog; it does not check the busy state.
            if (_catalogo == null) return;

            string caminho = PerguntarArquivoExportacao(
                "ConfigDispositivo_Exp_TituloRecebendo", TipoArquivoRecebendo);
            if (caminho == null) return;

            ExecutarExportacao(caminho, ExportarRecebendo, "frmConfiguracaoReader.ExportarRecebendo");
        }

        /// <summary>
        /// Janela padrao de salvar: Excel primeiro (FilterIndex 1), JSON depois.
        /// O nome sugerido traz apelido, device id, tipo, data e hora.
        /// </summary>
        private string PerguntarArquivoExportacao(string chaveTitulo, string tipo)
        {
            // The using block disposes of the dialog whether the user confirms or cancels.
            using (var dlg = new SaveFileDialog())
            {
                dlg.Title = LanguageManager.T(chaveTitulo);
                // Filter index 1 is Excel and 2 is JSON; AjustarExtensao receives that index
                // below.
                dlg.Filter = "Excel (*.xlsx)|*.xlsx|JSON (*.json)|*.json";
                dlg.FilterIndex = 1;
                dlg.AddExtension = true;
                dlg.OverwritePrompt = true;
                dlg.FileName = ExportacaoDispositivo.NomeSugerido(
                    txtApelido.Text, _deviceId, tipo, DateTime.Now);

                // Cancel returns null, which both click handlers treat as giving up.
                if (dlg.ShowDialog(this) != DialogResult.OK) return null;

                return ExportacaoDispositivo.AjustarExtensao(dlg.FileName, dlg.FilterIndex);
            }
        }

        /// <summary>
        /// A file error (IOException or UnauthorizedAccessException) is logged and shown in the
        /// warning label, and the grid stays as it is; any other exception goes to
        /// ErroHelper.Mostrar with the form as owner.
        /// </summary>
        private void ExecutarExportacao(string caminho, Action<string> exportar, string contexto)
        {
            try
            {
                exportar(caminho);
                // Runs only when the export did not throw.
                LimparAvisoFalhaExportacao();
            }
            catch (Exception ex) when (ex is System.IO.IOException
                || ex is UnauthorizedAccessException)
            {
                // erro de arquivo: a grade continua valendo e o aviso diz o que houve
                Class.ErroHelper.Registrar(ex, contexto);
                // The text is stored so that a later successful export can tell whether the label
                // still shows this same warning.
                _avisoFalhaExportacao = string.Format(CultureInfo.CurrentCulture,
                    LanguageManager.T("ConfigDispositivo_Exp_Falhou"), ex.Message);
                lblAviso.Text = _avisoFalhaExportacao;
            }
            catch (Exception ex)
            {
                Class.ErroHelper.Mostrar(ex, contexto, this);
            }
        }

        /// <summary>Exportacao com sucesso apaga o aviso de falha da exportacao anterior.</summary>
        private void LimparAvisoFalhaExportacao()
        {
            // The label is cleared only if it still shows this exact warning, so a newer message
            // written over it stays.
            if (!string.IsNullOrEmpty(_avisoFalhaExportacao) && lblAviso.Text == _avisoFalhaExportacao)
            {
                lblAviso.Text = string.Empty;
            }
            _avisoFalhaExportacao = null;
        }

        // ---- parametros -------------------------------

        private void ExportarParametros(string caminho)
        {
            // ExportacaoDispositivo.EhJson decides the format from the chosen path; every other
            // path goes to Excel.
            List<LinhaExportacaoParametro> linhas = _gridParametros.LinhasParaExportar();

            if (ExportacaoDispositivo.EhJson(caminho))
            {
                ExportacaoDispositivo.SalvarJson(caminho, JsonParametros(linhas));
            }
            else
            {
                // The tab's text becomes the sheet title, with the header pairs above the table.
                ExportacaoDispositivo.SalvarExcel(caminho,
                    tabParametros.Text, CabecalhoParametros(), TitulosParametros(),
                    LinhasExcelParametros(linhas));
            }
        }

        /// <summary>
        /// Each pair is the label as the screen shows it plus the field's current text, so the
        /// header follows the user's language; the last pair holds the export time.
        /// </summary>
        private List<string[]> CabecalhoParametros()
        {
            var cab = new List<string[]>();
            cab.Add(new[] { lblDeviceId.Text, txtDeviceId.Text });
            cab.Add(new[] { lblApelido.Text, txtApelido.Text });
            cab.Add(new[] { lblFirmware.Text, txtFirmware.Text });
            cab.Add(new[] { lblPerfil.Text, txtPerfil.Text });
            cab.Add(new[] { lblPorta.Text, txtPorta.Text });
            cab.Add(new[] { LanguageManager.T("ConfigDispositivo_Exp_ExportadoEm"),
                ExportacaoDispositivo.DataHoraLocal() });
            return cab;
        }

        /// <summary>
        /// Ten titles in the same order as the ten values built by LinhasExcelParametros; the key
        /// column has no grid column, so its title comes from a translation.
        /// </summary>
        private List<string> TitulosParametros()
        {
            return new List<string>
            {
                dgvParametros.Columns["colCatId"].HeaderText,
                dgvParametros.Columns["colCategoria"].HeaderText,
                LanguageManager.T("ConfigDispositivo_Exp_Col_Chave"),
                dgvParametros.Columns["colParametro"].HeaderText,
                dgvParametros.Columns["colDescricao"].HeaderText,
                dgvParametros.Columns["colValor"].HeaderText,
                dgvParametros.Columns["colNovo"].HeaderText,
                dgvParametros.Columns["colUnidade"].HeaderText,
                dgvParametros.Columns["colFaixa"].HeaderText,
                dgvParametros.Columns["colEstado"].HeaderText
            };
        }

        private static List<object[]> LinhasExcelParametros(List<LinhaExportacaoParametro> linhas)
        {
            var lista = new List<object[]>();
            foreach (LinhaExportacaoParametro l in linhas)
            {
                ParametroCatalogo p = l.Parametro;
                // This order must stay matched to TitulosParametros: both id and name of the
                // category, key, name, description, shown value, new value, unit, range, state
                // text.
                lista.Add(new object[]
                {
                    p.Categoria,
                    l.Categoria,
                    p.Chave,
                    p.Nome,
                    p.Descricao,
                    l.ValorExibido,
                    l.NovoValor,
                    p.Unidade,
                    l.Faixa,
                    l.EstadoTexto
                });
            }
            return lista;
        }

        private JObject JsonParametros(List<LinhaExportacaoParametro> linhas)
        {
            var array = new JArray();
            foreach (LinhaExportacaoParametro l in linhas)
            {
                ParametroCatalogo p = l.Parametro;
                // Each entry keeps both the raw device value and the displayed one, along with the
                // key, which does not change with the language.
                array.Add(new JObject
                {
                    ["chave"] = p.Chave,
                    ["categoria"] = p.Categoria,
                    // nome da categoria como aparece na grade
                    ["categoria_nome"] = l.Categoria,
                    ["nome"] = p.Nome,
                    ["descricao"] = p.Descricao,
                    ["tipo"] = p.Tipo,
                    ["valor"] = ValorJson(l.ValorDispositivo),
                    ["valor_exibido"] = l.ValorExibido,
                    ["novo_valor"] = l.NovoValor,
                    ["unidade"] = p.Unidade,
                    ["faixa"] = l.Faixa,
                    // o nome do estado, estavel entre idiomas
                    ["estado"] = l.Estado.ToString(),
                    ["estado_texto"] = l.EstadoTexto
                });
            }

            // The shared header comes first, followed by the fields specific to the parameter
            // export.
            JObject json = CabecalhoJson("parametros_reader");
            json["firmware"] = txtFirmware.Text;
            json["perfil"] = txtPerfil.Text;
            json["porta"] = txtPorta.Text;
            json["total"] = linhas.Count;
            // The array is stored under the name held in TipoArquivoParametros, the same name
            // passed for the suggested file name.
            json[TipoArquivoParametros] = array;
            return json;
        }

        // ---- recebendo agora ---------------------------

        private void ExportarRecebendo(string caminho)
        {
            // Same format choice as the parameter export, taken from the path.
            List<LinhaExportacaoRecebendo> linhas = _gridRecebendo.LinhasParaExportar();

            if (ExportacaoDispositivo.EhJson(caminho))
            {
                ExportacaoDispositivo.SalvarJson(caminho, JsonRecebendo(linhas));
            }
            else
            {
                // The receiving tab's text becomes the sheet title.
                ExportacaoDispositivo.SalvarExcel(caminho,
                    tabRecebendo.Text, CabecalhoRecebendo(), TitulosRecebendo(),
                    LinhasExcelRecebendo(linhas));
            }
        }

        /// <summary>
        /// Signal details (origin, RSSI, SNR, last seen, packets) as label and text pairs, followed
        /// by the export time.
        /// </summary>
        private List<string[]> CabecalhoRecebendo()
        {
            var cab = new List<string[]>();
            cab.Add(new[] { lblDeviceId.Text, txtDeviceId.Text });
            cab.Add(new[] { lblApelido.Text, txtApelido.Text });
            cab.Add(new[] { lblOrigem.Text, txtOrigem.Text });
            cab.Add(new[] { lblRssi.Text, txtRssi.Text });
            cab.Add(new[] { lblSnr.Text, txtSnr.Text });
            cab.Add(new[] { lblVistoHa.Text, txtVistoHa.Text });
            cab.Add(new[] { lblPacotes.Text, txtPacotes.Text });
            cab.Add(new[] { LanguageManager.T("ConfigDispositivo_Exp_ExportadoEm"),
                ExportacaoDispositivo.DataHoraLocal() });
            return cab;
        }

        /// <summary>
        /// Eight titles matching the eight values in LinhasExcelRecebendo; key and status come from
        /// translations because the grid has no such columns.
        /// </summary>
        private List<string> TitulosRecebendo()
        {
            return new List<string>
            {
                dgvRecebendo.Columns["colGrupoId"].HeaderText,
                dgvRecebendo.Columns["colGrupo"].HeaderText,
                LanguageManager.T("ConfigDispositivo_Exp_Col_Chave"),
                dgvRecebendo.Columns["colInformacao"].HeaderText,
                dgvRecebendo.Columns["colUltimoValor"].HeaderText,
                dgvRecebendo.Columns["colUnidadeRecebida"].HeaderText,
                dgvRecebendo.Columns["colHa"].HeaderText,
                LanguageManager.T("ConfigDispositivo_Exp_Col_Situacao")
            };
        }

        private static List<object[]> LinhasExcelRecebendo(List<LinhaExportacaoRecebendo> linhas)
        {
            // Both texts are fetched once, before the loop, and reused for every row.
            string sim = LanguageManager.T("ConfigDispositivo_Exp_Chegando");
            string nao = LanguageManager.T("ConfigDispositivo_NaoChegando");

            var lista = new List<object[]>();
            foreach (LinhaExportacaoRecebendo l in linhas)
            {
                lista.Add(new object[]
                {
                    l.GrupoId,
                    l.Grupo,
                    l.Campo.Chave,
                    l.Campo.Nome,
                    l.ValorExibido,
                    l.Campo.Unidade,
                    l.HaTexto,
                    l.Chegando ? sim : nao
                });
            }
            return lista;
        }

        /// <summary>
        /// JSON reconstituido da grade (grupo > campos): a chave identifica o
        /// campo de um jeito que independe do nome no idioma do usuario.
        /// </summary>
        private JObject JsonRecebendo(List<LinhaExportacaoRecebendo> linhas)
        {
            var grupos = new JArray();
            JArray campos = null;
            // The campos == null test starts the first group even if its id happened to equal this
            // start value.
            int ultimoId = int.MinValue;

            foreach (LinhaExportacaoRecebendo l in linhas)
            {
                // A new group object starts whenever the id differs from the previous row, so only
                // adjacent rows with the same id share a group.
                if (campos == null || l.GrupoId != ultimoId)
                {
                    ultimoId = l.GrupoId;
                    campos = new JArray();
                    // The group's chegando and ha_s come from the first row of the group.
                    grupos.Add(new JObject
                    {
                        ["id"] = l.GrupoId,
                        ["nome"] = l.Grupo,
                        ["chegando"] = l.Chegando,
                        ["ha_s"] = l.HaSegundos.HasValue
                            ? new JValue(l.HaSegundos.Value) : JValue.CreateNull(),
                        ["campos"] = campos
                    });
                }

                // Each field is added to the campos array of the group opened most recently.
                campos.Add(new JObject
                {
                    ["chave"] = l.Campo.Chave,
                    ["nome"] = l.Campo.Nome,
                    ["valor"] = ValorJson(l.Valor),
                    ["valor_exibido"] = l.ValorExibido,
                    ["unidade"] = l.Campo.Unidade
                });
            }

            JObject json = CabecalhoJson("recebendo_reader");
            json["origem"] = txtOrigem.Text;
            // numeros do painel de volta a numero
            json["rssi_dbm"] = NumeroJson(txtRssi.Text);
            json["snr_db"] = NumeroJson(txtSnr.Text);
            // The packet count comes from the counter field, not from the text on the panel.
            json["pacotes_recebidos"] = _pacotesRecebidos;
            // With no packet received yet, the last packet time is a JSON null.
            json["ultimo_pacote"] = _ultimoPacoteUtc.HasValue
                ? new JValue(ExportacaoDispositivo.DataHoraJson(_ultimoPacoteUtc.Value))
                : JValue.CreateNull();
            json["grupos"] = grupos;
            return json;
        }

        /// <summary>Cabecalho comum aos dois arquivos JSON.</summary>
        private JObject CabecalhoJson(string tipo)
        {
            // The language is empty when there is no catalog.
            return new JObject
            {
                ["tipo"] = tipo,
                ["exportado_em"] = ExportacaoDispositivo.DataHoraJson(DateTime.Now),
                ["device_id"] = _deviceId,
                ["apelido"] = txtApelido.Text,
                ["idioma"] = _catalogo?.Idioma ?? string.Empty
            };
        }

        /// <summary>O valor clonado como veio do reader (texto, numero ou boolean) -
        /// null fica nulo no JSON, nao o texto "null".</summary>
        private static JToken ValorJson(JToken valor)
        {
            // The clone keeps the exported document apart from the token the grid holds.
            return valor == null ? JValue.CreateNull() : valor.DeepClone();
        }

        /// <summary>Texto do painel de volta a numero: "-51" sai -51, "7.8" sai 7,8
        /// (com ponto, independente do separador decimal da maquina); o que nao era
        /// numero vai como texto, sem se perder.</summary>
        private static JToken NumeroJson(string texto)
        {
            // Parsed with the invariant culture, so "7,8" fails both tries and is kept as the text
            // "7,8"; null or empty becomes a JSON null.
            if (long.TryParse(texto, NumberStyles.Integer, CultureInfo.InvariantCulture, out long inteiro))
            {
                return new JValue(inteiro);
            }
            if (double.TryParse(texto, NumberStyles.Float, CultureInfo.InvariantCulture, out double decimalValue))
            {
                return new JValue(decimalValue);
            }
            return string.IsNullOrEmpty(texto) ? JValue.CreateNull() : new JValue(texto);
        }

        // ---------------------------------------------------------------
        // Painel de controle
        // ---------------------------------------------------------------

        private void ConfigurarReinicio()
        {
            // Each click on the button starts a reader restart.
            tsbReiniciar.Click += TsbReiniciar_Click;
        }

        private void AtualizarBotaoReinicio()
        {
            // Restart is possible only with an open session and no operation running.
            tsbReiniciar.Enabled = !_ocupado && _sessaoAberta;
        }

        private async void TsbReiniciar_Click(object sender, EventArgs e)
        {
            // The restart runs through ExecutarComTratamentoAsync, with a context string that
            // names the operation.
            await ExecutarComTratamentoAsync(ReiniciarReaderAsync, "frmConfiguracaoReader.Reiniciar");
        }
    }
}
