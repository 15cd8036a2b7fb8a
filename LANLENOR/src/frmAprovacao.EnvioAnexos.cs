/*
 * Sends the attachments queued in the approval form together with an observation, and keeps that
 * local queue in step with the server. A send runs on a worker task. Each file is opened
 * read-only, and its size and SHA-256 are taken from that same stream. The file is then prepared
 * on the service, uploaded by FTP and confirmed, and the confirmed ids finally go to Observar. A
 * ContinuacaoEnvioAnexos carries the file index, byte totals and confirmed ids, so a send stopped
 * by a pending confirmation can resume at the same file once the user agrees. Reconciliation
 * re-queries prepared ids to prune or block entries, and compensation deletes abandoned remote
 * files before marking them done on the server; the flags _enviandoAnexos, _reconciliacaoEmCurso
 * and _anexosOcupados keep these operations from overlapping.
 */
using Newtonsoft.Json;
using LANLENOR.Class;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace LANLENOR
{
    public partial class frmAprovacao : Form, LANLENOR.Class.IFormularioTraduzivel
    {
        /// <summary>
        /// Checks every already-prepared pending attachment against the server and updates or drops
        /// it. It loops so that a request for another pass made while this one awaits (stored in
        /// _reconciliacaoPendenteGeracao) is served by the same running instance. Being async void,
        /// all errors are caught and logged here, and the finally block always clears the running
        /// flag.
        /// </summary>
        private async void ExecutarReconciliacaoAnexosAsync(int geracao)
        {
            try
            {
                int geracaoAtual = geracao;
                while (true)
                {
                    // Cleared before the snapshot is taken, so any request that arrives during the
                    // await below is seen at the end of this pass and causes one more pass.
                    _reconciliacaoPendenteGeracao = null;
                    _reconciliacaoEmCurso = true;
                    AtualizarEstadoComandosAnexos();
                    var snapshot = new List<SnapshotReconciliacaoAnexo>();
                    var ids = new List<int>();
                    foreach (var pendente in _anexosPendentes)
                    {
                        // Only entries with a positive server id have anything to query; entries
                        // not yet prepared are left untouched.
                        if (pendente.IdAnexoPreparado <= 0) continue;
                        snapshot.Add(new SnapshotReconciliacaoAnexo { Pendente = pendente, IdAnexo = pendente.IdAnexoPreparado });
                        ids.Add(pendente.IdAnexoPreparado);
                    }
                    var idUsuario = gv.GlobalVariables.idUsuarioLogado;
                    // The query runs off the UI thread. With no ServicoFluxo it yields an empty
                    // dictionary, so every snapshot item falls into the unavailable-query branch
                    // and is blocked rather than removed.
                    var consulta = await Task.Run(() => ServicoFluxo != null ? ServicoFluxo.ConsultarEstadoAnexos(ids, idUsuario) : new Dictionary<int, AprovacaoAnexoEstado>());
                    bool huboRemocaoInesperada = false;
                    foreach (var item in snapshot)
                    {
                        // The list may have changed during the await: an entry that was removed,
                        // or re-prepared under a new id, is skipped because the answer refers to
                        // the old id.
                        if (!_anexosPendentes.Contains(item.Pendente) || item.Pendente.IdAnexoPreparado != item.IdAnexo) continue;
                        AprovacaoAnexoEstado estado;
                        // A missing answer or a failed query keeps the entry but blocks it,
                        // because its remote state is unknown.
                        if (!consulta.TryGetValue(item.IdAnexo, out estado) || estado == null || !estado.SucessoConsulta)
                        {
                            item.Pendente.EstadoLocal = EstadoLocalAnexo.BloqueadoConsultaIndisponivel;
                            continue;
                        }
                        // Unknown or unauthorized ids are dropped, and the user is warned once
                        // after the loop, not once per item.
                        if (!estado.Encontrado || !estado.Autorizado)
                        {
                            _anexosPendentes.Remove(item.Pendente);
                            huboRemocaoInesperada = true;
                            continue;
                        }
                        // Comparison is case- and space-insensitive, e.g. " armazenado " becomes
                        // "ARMAZENADO"; null becomes an empty string and lands in the
                        // unexpected-state branch.
                        var estadoConsultado = (estado.Estado ?? string.Empty).Trim().ToUpperInvariant();
                        if (estadoConsultado == "VINCULADO" || estadoConsultado == "CANCELADO")
                        {
                            // Already linked or cancelled: the entry is no longer pending, so it
                            // is removed without a warning.
                            _anexosPendentes.Remove(item.Pendente);
                        }
                        else if (estadoConsultado == "ARMAZENADO" || estadoConsultado == "AGUARDANDO_ARMAZENAMENTO")
                        {
                            // Still usable on the server: any earlier block is lifted and the
                            // remote name hint is refreshed from the answer.
                            item.Pendente.EstadoLocal = EstadoLocalAnexo.Normal;
                            item.Pendente.NomeRemotoPista = estado.NomeRemoto;
                        }
                        else
                        {
                            // Any other state blocks the entry and is logged so it does not go out
                            // in a later send.
                            item.Pendente.EstadoLocal = EstadoLocalAnexo.BloqueadoEstadoInconsistente;
                            ErroHelper.Registrar(new InvalidOperationException("Estado inesperado do anexo: " + estadoConsultado), "Reconciliacao de anexo preparado");
                        }
                    }
                    // If the form closed during the await, the controls are not touched; the
                    // finally block still resets the flag.
                    if (this.IsDisposed || this.Disposing || !this.IsHandleCreated) return;
                    if (huboRemocaoInesperada) MostrarAvisoAnexo("frmAprovacao_anexo_estado_inconsistente", null);
                    // The grid is repainted only if the detail on screen is still the one this
                    // pass started for; otherwise the context is stored in _repinturaPendente for
                    // a later repaint.
                    if (geracaoAtual == _geracaoDetalhe)
                        AtualizarGridAnexos();
                    else
                        _repinturaPendente = new ContextoRepinturaAnexos
                        {
                            IdCiclo = _anexosPendentesIdCiclo,
                            IdResponsabilidade = _anexosPendentesIdResponsabilidade,
                            Geracao = geracaoAtual
                        };
                    // No new request arrived during this pass, so stop; otherwise run again for
                    // the newest generation.
                    if (!_reconciliacaoPendenteGeracao.HasValue) break;
                    geracaoAtual = _reconciliacaoPendenteGeracao.Value;
                }
            }
            catch (Exception ex)
            {
                ErroHelper.Registrar(ex, "Erro ao reconciliar anexos preparados");
            }
            finally
            {
                _reconciliacaoEmCurso = false;
                AtualizarEstadoComandosAnexos();
            }
        }

        /// <summary>
        /// Entry point for saving an observation with its queued attachments. It checks the guards,
        /// takes a fixed batch, runs the whole send on a worker task, and handles the interrupted
        /// outcomes on the UI thread.
        /// </summary>
        private async void ObservarComAnexosAsync(int idResponsabilidade, int idProcesso, int idCiclo, int idSolicitante, string observacao)
        {
            // Refuses while another send, a reconciliation or a block is active, or while the grid
            // cannot commit its edit, so the batch reflects final cell values.
            if (_enviandoAnexos || _reconciliacaoEmCurso || TemAnexosPendentesBloqueados || !ConcluirEdicaoDoGridAnexos()) return;
            // Pending attachments are tied to the cycle and responsibility they were added for;
            // sending them with a different observation is refused.
            if (_anexosPendentesIdCiclo != idCiclo || _anexosPendentesIdResponsabilidade != idResponsabilidade)
            {
                MostrarAvisoAnexo("frmAprovacao_anexo_contexto_distinto", null);
                return;
            }
            // Set before the first await so that a second click is rejected by the guard above.
            _enviandoAnexos = true;
            DefinirEnvioEmAndamento(true);
            // A copy, so later changes to _anexosPendentes do not change the batch being sent.
            var lote = new List<AnexoPendente>(_anexosPendentes);
            if (lote.Exists(delegate(AnexoPendente x) { return x.BloqueadoParaEnvio; }))
            {
                MostrarAvisoBloqueioAnexos();
                return;
            }
            var idUsuario = gv.GlobalVariables.idUsuarioLogado;
            var idEmpresa = gv.GlobalVariables.id_empresaUsuarioLogado;
            // Progress is created on the UI thread, so this callback runs there and may touch the
            // status bar; Marquee is used while the total size is unknown.
            var progresso = new Progress<ProgressoEnvio>(p =>
            {
                if (toolStripProgressBar != null) toolStripProgressBar.Style = p.Indeterminado
                    ? ProgressBarStyle.Marquee : ProgressBarStyle.Blocks;
                if (!p.Indeterminado) AtualizarProgresso(p.Percentual);
            });
            // Sizes are measured now only to get an initial total; each one is corrected from the
            // open file during the send. IndiceAtual 0 and an empty id list mean a fresh send.
            var continuacao = new ContinuacaoEnvioAnexos
            {
                Lote = lote,
                TamanhosSnapshot = MedirTamanhosSnapshot(lote),
                IndiceAtual = 0,
                IdsConfirmados = new List<int>(),
                ObservacaoTexto = observacao,
                IdResponsabilidade = idResponsabilidade,
                IdProcesso = idProcesso,
                IdCiclo = idCiclo,
                IdSolicitante = idSolicitante,
                GeracaoContexto = _geracaoDetalhe
            };
            try
            {
                var resultado = await Task.Run(() => ProcessarEnvioDeAnexos(continuacao, idUsuario, idEmpresa, progresso));
                // The upload went through but the server still reports the file as waiting. The
                // question defaults to No (Button2).
                if (resultado.MotivoInterrupcao == MotivoInterrupcaoEnvio.ConfirmacaoPendente)
                {
                    var retentar = MessageBox.Show(
                        LanguageManager.T("frmAprovacao_anexo_reintentar_confirmacion"),
                        gv.GlobalVariables.g_TextoGeralMensagem,
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Question,
                        MessageBoxDefaultButton.Button2);
                    if (retentar != DialogResult.Yes)
                    {
                        // Declining discards only the file whose confirmation is pending, without
                        // a second prompt; permitirDuranteEnvio is needed because _enviandoAnexos
                        // is still set at this point.
                        await DescartarPendentesAsync(new List<AnexoPendente> { resultado.Continuacao.Lote[resultado.Continuacao.IndiceAtual] }, false, true);
                        return;
                    }
                    // Retrying re-sends only the confirmation for that file and then continues the
                    // batch from the next file.
                    resultado = await RetomarConfirmacaoAsync(resultado.Continuacao, idUsuario, idEmpresa, progresso);
                }
                // Set when the server reports the file as already linked or cancelled, so the
                // entry leaves the local queue in either case.
                if (resultado.AnexoReconciliadoRemover != null) _anexosPendentes.Remove(resultado.AnexoReconciliadoRemover);
                if (resultado.MotivoInterrupcao == MotivoInterrupcaoEnvio.VinculadoOutraInstancia)
                {
                    MessageBox.Show(LanguageManager.T("frmAprovacao_anexo_vinculado_por_otra_instancia"), gv.GlobalVariables.g_TextoGeralMensagem,
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                // Any other failure shows the message built by Falha, which names the file when
                // one is known.
                if (!resultado.Sucesso)
                {
                    MessageBox.Show(resultado.Mensagem, gv.GlobalVariables.g_TextoGeralMensagem,
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                // Success: the queue is emptied, the observation result is applied and reloaded,
                // and leftover remote files are cleaned up in the background.
                _anexosPendentes.Clear();
                ExecutarObservacaoERecarregar(resultado.ResultadoObservacao, idProcesso, idCiclo, idSolicitante);
                DispararCompensacaoPosCommit();
            }
            catch (Exception ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao enviar os anexos da observacao");
            }
            finally
            {
                // Runs on every exit path that reaches the try, restoring controls and progress
                // before the flag is cleared and the grid is repainted.
                DefinirEnvioEmAndamento(false);
                FinalizarProgresso();
                RestaurarProgressoVerArchivo();
                _enviandoAnexos = false;
                AtualizarGridAnexos();
                AtualizarEstadoComandosAnexos();
            }
        }

        /// <summary>
        /// Worker-thread part of the send. It walks the batch from continuacao.IndiceAtual, and for
        /// each file opens it, corrects the size, hashes it, prepares it, uploads it and confirms
        /// it, then calls Observar with all confirmed ids. Because it starts from the stored index
        /// and byte counts, RetomarConfirmacaoAsync can call it again to resume.
        /// </summary>
        private ResultadoEnvioAnexos ProcessarEnvioDeAnexos(
            ContinuacaoEnvioAnexos continuacao, int idUsuario, int idEmpresa, IProgress<ProgressoEnvio> progresso)
        {
            // The total is computed only when it is still zero, so a resumed call keeps the
            // corrected total. The checked sum turns an overflow into an ordinary failure.
            if (continuacao.TotalBytes == 0)
            {
                try { foreach (var tamanho in continuacao.TamanhosSnapshot) continuacao.TotalBytes = checked(continuacao.TotalBytes + tamanho); }
                catch (OverflowException) { return Falha(LanguageManager.T("mb_c06621a531"), null); }
            }
            int ultimoPercentual = AprovacaoAnexosCalculos.PercentualGlobal(continuacao.BytesConcluidos, 0, continuacao.TotalBytes, 0);
            // A total of zero means no size could be measured, so the bar is shown as
            // indeterminate.
            if (progresso != null) progresso.Report(new ProgressoEnvio { Indeterminado = continuacao.TotalBytes <= 0, Percentual = ultimoPercentual });
            for (; continuacao.IndiceAtual < continuacao.Lote.Count; continuacao.IndiceAtual++)
            {
                var pendente = continuacao.Lote[continuacao.IndiceAtual];
                if (pendente.BloqueadoParaEnvio) return Falha(LanguageManager.T("frmAprovacao_anexo_estado_inconsistente"), pendente.NomeOriginal);
                // The stream stays open for this whole step, so the hash, the upload and the
                // reported size all come from the same handle while other processes can only read
                // the file.
                using (var fileHandle = AbrirComLock(pendente.CaminhoLocal))
                {
                    if (fileHandle == null) return Falha(LanguageManager.T("frmAprovacao_anexo_en_uso"), pendente.NomeOriginal);
                    long tamanhoHandle = fileHandle.Length;
                    long tamanhoSnapshot = continuacao.TamanhosSnapshot[continuacao.IndiceAtual];
                    // The total is corrected by the difference between the measured and the actual
                    // size, e.g. 1,000 measured and 1,200 now gives total + 200.
                    try { continuacao.TotalBytes = checked(continuacao.TotalBytes - tamanhoSnapshot + tamanhoHandle); }
                    catch (OverflowException) { return Falha(LanguageManager.T("mb_c06621a531"), pendente.NomeOriginal); }
                    // The list now holds the real size, so a later correction for this index does
                    // not subtract the stale value again.
                    continuacao.TamanhosSnapshot[continuacao.IndiceAtual] = tamanhoHandle;
                    if (progresso != null && continuacao.TotalBytes > 0) progresso.Report(new ProgressoEnvio { Indeterminado = false, Percentual = ultimoPercentual });
                    // Aprovacao v3 pos-fix: SHA e tamanho vem do mesmo handle aberto, sem
                    // nova janela TOCTOU entre leitura e envio.
                    var sha256 = CalcularSha256DoHandle(fileHandle);
                    // The size reported to the service is the handle's length, the same value
                    // later given to ConfirmarArmazenamentoAnexo.
                    var medido = new AprovacaoAnexoMedido
                    {
                        CaminhoLocal = pendente.CaminhoLocal,
                        NomeOriginal = pendente.NomeOriginal,
                        Extensao = AprovacaoAnexoLimites.ExtensaoNormalizada(pendente.NomeOriginal),
                        HashSha256 = sha256,
                        TamanhoBytes = tamanhoHandle,
                        ChaveIdempotencia = pendente.ChaveIdempotencia,
                        Nota = pendente.Nota
                    };
                    // The service assigns the attachment id and the remote file name used for the
                    // upload.
                    var preparo = ServicoFluxo.PrepararAnexoDaObservacao(medido, continuacao.IdResponsabilidade, idUsuario, idEmpresa);
                    if (!preparo.Sucesso) return Falha(preparo.Mensagem, pendente.NomeOriginal);
                    // Stored on the shared pending object before uploading, so if anything after
                    // this fails, reconciliation can still find the server record by its id.
                    pendente.IdAnexoPreparado = preparo.IdAnexo;
                    pendente.NomeRemotoPista = preparo.NomeRemoto;
                    long bytesArquivo = 0;
                    // The callback receives bytes sent for this file only; the overall percent
                    // adds them to the bytes of files already finished.
                    if (!EnviarAnexoFtpVerificado(fileHandle, preparo.NomeRemoto, enviados =>
                    {
                        bytesArquivo = enviados;
                        int atual = AprovacaoAnexosCalculos.PercentualGlobal(continuacao.BytesConcluidos, bytesArquivo, continuacao.TotalBytes, ultimoPercentual);
                        // Reports only when the percent changes, which limits the posts to the UI
                        // thread to about one per percent.
                        if (atual != ultimoPercentual) { ultimoPercentual = atual; if (progresso != null) progresso.Report(new ProgressoEnvio { Indeterminado = continuacao.TotalBytes <= 0, Percentual = atual }); }
                    }))
                        return Falha(LanguageManager.T("frmAprovacao_anexo_falla_upload"), pendente.NomeOriginal);
                    // Confirmation passes the hash and size computed from the handle, so the
                    // server can compare them with what it stored.
                    var resultadoConfirmacao = ServicoFluxo.ConfirmarArmazenamentoAnexo(preparo.IdAnexo, idUsuario, sha256, tamanhoHandle);
                    if (!resultadoConfirmacao.Sucesso)
                    {
                        // The id, hash and size are kept so that a retry can confirm this file
                        // again without uploading it.
                        continuacao.IdAnexoAtual = preparo.IdAnexo;
                        continuacao.HashAtual = sha256;
                        continuacao.TamanhoAtual = tamanhoHandle;
                        AprovacaoAnexoEstado estado = ServicoFluxo.ConsultarEstadoAnexo(preparo.IdAnexo, idUsuario);
                        var resolvidoConfirmacao = ResolverFalhaConfirmacao(continuacao, pendente, estado);
                        // A null result means the server already shows the file as stored, so it
                        // is counted as confirmed below.
                        if (resolvidoConfirmacao != null) return resolvidoConfirmacao;
                    }
                    continuacao.IdsConfirmados.Add(preparo.IdAnexo);
                    continuacao.BytesConcluidos += tamanhoHandle;
                }
            }
            // Runs once after the last file; if the batch is empty it is called with an empty id
            // list.
            var resultado = ServicoFluxo.Observar(continuacao.IdResponsabilidade, idUsuario, continuacao.ObservacaoTexto, continuacao.IdsConfirmados);
            if (resultado != null && resultado.Sucesso && progresso != null) progresso.Report(new ProgressoEnvio { Indeterminado = false, Percentual = 100 });
            return new ResultadoEnvioAnexos
            {
                Sucesso = resultado != null && resultado.Sucesso,
                Mensagem = resultado == null ? string.Empty : resultado.Mensagem,
                ResultadoObservacao = resultado,
                MotivoInterrupcao = resultado != null && resultado.Sucesso ? MotivoInterrupcaoEnvio.Nenhum : MotivoInterrupcaoEnvio.Falha,
                Continuacao = continuacao
            };
        }

        /// <summary>
        /// Decides what a failed confirmation means from a fresh state query. It returns null only
        /// when the file is already stored, which lets the caller continue; every other case ends
        /// the send with a specific reason.
        /// </summary>
        private ResultadoEnvioAnexos ResolverFalhaConfirmacao(ContinuacaoEnvioAnexos continuacao, AnexoPendente pendente, AprovacaoAnexoEstado estado)
        {
            // The state cannot be read, so the entry is blocked locally and the send stops.
            if (estado == null || !estado.SucessoConsulta)
            {
                pendente.EstadoLocal = EstadoLocalAnexo.BloqueadoConsultaIndisponivel;
                return Falha(LanguageManager.T("frmAprovacao_anexo_consulta_no_disponible"), pendente.NomeOriginal, continuacao);
            }
            if (!estado.Encontrado || !estado.Autorizado)
            {
                pendente.EstadoLocal = EstadoLocalAnexo.BloqueadoEstadoInconsistente;
                return Falha(LanguageManager.T("frmAprovacao_anexo_estado_inconsistente"), pendente.NomeOriginal, continuacao);
            }
            var estadoConsultado = (estado.Estado ?? string.Empty).Trim().ToUpperInvariant();
            // Already stored: the failure was only in the confirmation reply, so it is treated as
            // success.
            if (estadoConsultado == "ARMAZENADO") return null;
            // Still waiting on the server: the caller asks the user whether to retry the
            // confirmation.
            if (estadoConsultado == "AGUARDANDO_ARMAZENAMENTO")
                return new ResultadoEnvioAnexos { Sucesso = false, MotivoInterrupcao = MotivoInterrupcaoEnvio.ConfirmacaoPendente, Continuacao = continuacao };
            // Linked elsewhere: not an error message, but the entry is removed by the caller and a
            // warning is shown.
            if (estadoConsultado == "VINCULADO")
                return new ResultadoEnvioAnexos
                {
                    Sucesso = false,
                    MotivoInterrupcao = MotivoInterrupcaoEnvio.VinculadoOutraInstancia,
                    Continuacao = continuacao,
                    AnexoReconciliadoRemover = pendente
                };
            // Cancelled on the server: reported as a failure, and the entry is also removed from
            // the queue.
            if (estadoConsultado == "CANCELADO")
            {
                var resultado = Falha(LanguageManager.T("frmAprovacao_anexo_estado_cancelado"), pendente.NomeOriginal, continuacao);
                resultado.AnexoReconciliadoRemover = pendente;
                return resultado;
            }
            // Any unknown state blocks the entry and is logged before failing.
            pendente.EstadoLocal = EstadoLocalAnexo.BloqueadoEstadoInconsistente;
            ErroHelper.Registrar(new InvalidOperationException("Estado inesperado do anexo: " + estadoConsultado),
                "Confirmacao de armazenamento do anexo");
            return Falha(LanguageManager.T("frmAprovacao_anexo_estado_inconsistente"), pendente.NomeOriginal, continuacao);
        }

        /// <summary>
        /// Retries the confirmation for the file at IndiceAtual using the stored id, hash and size,
        /// then resumes the batch, all on a worker task.
        /// </summary>
        private async Task<ResultadoEnvioAnexos> RetomarConfirmacaoAsync(
            ContinuacaoEnvioAnexos continuacao, int idUsuario, int idEmpresa, IProgress<ProgressoEnvio> progresso)
        {
            return await Task.Run(() =>
            {
                var confirmacao = ServicoFluxo.ConfirmarArmazenamentoAnexo(
                    continuacao.IdAnexoAtual, idUsuario, continuacao.HashAtual, continuacao.TamanhoAtual);
                // A null reply is treated the same as a failed one, and resolution follows the
                // same rules as in the main loop.
                if (confirmacao == null || !confirmacao.Sucesso)
                {
                    AprovacaoAnexoEstado estado = ServicoFluxo.ConsultarEstadoAnexo(continuacao.IdAnexoAtual, idUsuario);
                    var resolvido = ResolverFalhaConfirmacao(continuacao, continuacao.Lote[continuacao.IndiceAtual], estado);
                    if (resolvido != null) return resolvido;
                }
                continuacao.IdsConfirmados.Add(continuacao.IdAnexoAtual);
                continuacao.BytesConcluidos += continuacao.TamanhoAtual;
                // Advanced here because ProcessarEnvioDeAnexos starts at IndiceAtual; without this
                // the confirmed file would be uploaded again.
                continuacao.IndiceAtual++;
                return ProcessarEnvioDeAnexos(continuacao, idUsuario, idEmpresa, progresso);
            });
        }

        /// <summary>
        /// Failure without a continuation, for errors that cannot be resumed.
        /// </summary>
        private static ResultadoEnvioAnexos Falha(string mensagem, string nomeArquivo)
        {
            return Falha(mensagem, nomeArquivo, null);
        }

        private static ResultadoEnvioAnexos Falha(string mensagem, string nomeArquivo, ContinuacaoEnvioAnexos continuacao)
        {
            // An empty message falls back to a generic translated text; a file name, when given,
            // is appended on its own line.
            var texto = String.IsNullOrEmpty(mensagem) ? LanguageManager.T("mb_bc652d4103") : mensagem;
            if (!String.IsNullOrEmpty(nomeArquivo)) texto = texto + Environment.NewLine + nomeArquivo;
            return new ResultadoEnvioAnexos { Sucesso = false, Mensagem = texto,
                MotivoInterrupcao = MotivoInterrupcaoEnvio.Falha, Continuacao = continuacao };
        }

        /// <summary>
        /// Returns one size per batch item in the same order, so index i matches Lote[i].
        /// Unreadable files and negative lengths give 0, which is corrected once the file is
        /// opened.
        /// </summary>
        private static List<long> MedirTamanhosSnapshot(IList<AnexoPendente> lote)
        {
            var tamanhos = new List<long>();
            foreach (var item in lote)
            {
                try { tamanhos.Add(Math.Max(0L, new FileInfo(item.CaminhoLocal).Length)); }
                catch (Exception) { tamanhos.Add(0L); }
            }
            return tamanhos;
        }

        /// <summary>
        /// FileShare.Read lets other readers in but refuses writers while the stream is open. Any
        /// failure is logged and returns null, which the caller reports as file in use.
        /// </summary>
        private static FileStream AbrirComLock(string caminho)
        {
            try
            {
                return new FileStream(caminho, FileMode.Open, FileAccess.Read, FileShare.Read);
            }
            catch (Exception ex)
            {
                ErroHelper.Registrar(ex, "Nao foi possivel bloquear o anexo para envio: " + caminho);
                return null;
            }
        }

        /// <summary>
        /// Rewinds before hashing and again afterwards, so the upload that follows reads the file
        /// from byte 0. The result is 64 lowercase hex characters.
        /// </summary>
        private static string CalcularSha256DoHandle(FileStream handle)
        {
            // Aprovacao v3 pos-fix: hash calculado sobre o mesmo handle que sera enviado, evitando TOCTOU.
            handle.Position = 0;
            using (var sha = System.Security.Cryptography.SHA256.Create())
            {
                var hash = sha.ComputeHash(handle);
                handle.Position = 0;
                return BitConverter.ToString(hash).Replace("-", String.Empty).ToLowerInvariant();
            }
        }

        /// <summary>
        /// Uploads the whole stream to the FTP host under the given remote name and returns true
        /// only for a 2xx reply. Errors are logged and return false rather than throwing.
        /// </summary>
        private bool EnviarAnexoFtpVerificado(FileStream handle, string nomeRemoto, Action<long> progressoBytes)
        {
            try
            {
                // The URL is the host setting followed directly by the remote name; no separator
                // is added here.
                var request = (FtpWebRequest)WebRequest.Create(gv.GlobalVariables.g_FTPHost + nomeRemoto);
                request.Method = WebRequestMethods.Ftp.UploadFile;
                request.Credentials = new NetworkCredential(gv.GlobalVariables.g_FTPUsuario, gv.GlobalVariables.g_FTPSenha);
                request.UseBinary = true;
                request.UsePassive = UsarModoPassivoFtpNaCentral();
                // Rewound again so the upload does not depend on where the hash left the position.
                handle.Position = 0;
                using (var stream = request.GetRequestStream())
                {
                    // Copies in 8 KB chunks; the callback gets the running total, not the chunk
                    // size.
                    var buffer = new byte[8192];
                    int leidos;
                    long enviados = 0;
                    do
                    {
                        leidos = handle.Read(buffer, 0, buffer.Length);
                        if (leidos > 0) { stream.Write(buffer, 0, leidos); enviados += leidos; if (progressoBytes != null) progressoBytes(enviados); }
                    } while (leidos > 0);
                }
                // The reply is read only after the request stream has been closed, which completes
                // the transfer.
                using (var response = (FtpWebResponse)request.GetResponse())
                {
                    // Aprovacao v3 pos-fix: FTP "STOR" retorna 2xx (tipicamente 226 ou 250);
                    // validamos a faixa inteira em vez de igualdade para 226.
                    return (int)response.StatusCode >= 200 && (int)response.StatusCode < 300;
                }
            }
            catch (Exception ex)
            {
                ErroHelper.Registrar(ex, "Falha no upload FTP do anexo: " + nomeRemoto);
                return false;
            }
        }

        /// <summary>
        /// Disables the main controls while work is running and restores them afterwards. The
        /// enabled states are captured only on the first true call, so repeated true calls do not
        /// overwrite them with the disabled state, and a false call restores only if a capture was
        /// made.
        /// </summary>
        private void DefinirEnvioEmAndamento(bool emAndamento)
        {
            if (emAndamento && !_estadoControlesEnvioCapturado)
            {
                _pnlAcoesHabilitadoAntesEnvio = pnl_acciones != null && pnl_acciones.Enabled;
                _gridAprovacoesHabilitadoAntesEnvio = dgvAprovacoes != null && dgvAprovacoes.Enabled;
                _gridAnexosHabilitadoAntesEnvio = dgvAdjuntos != null && dgvAdjuntos.Enabled;
                _estadoControlesEnvioCapturado = true;
            }
            if (emAndamento)
            {
                if (pnl_acciones != null) pnl_acciones.Enabled = false;
                if (dgvAprovacoes != null) dgvAprovacoes.Enabled = false;
                if (dgvAdjuntos != null) dgvAdjuntos.Enabled = false;
                if (tsbAdicionarAnexo != null) tsbAdicionarAnexo.Enabled = false;
            }
            else if (_estadoControlesEnvioCapturado)
            {
                if (pnl_acciones != null) pnl_acciones.Enabled = _pnlAcoesHabilitadoAntesEnvio;
                if (dgvAprovacoes != null) dgvAprovacoes.Enabled = _gridAprovacoesHabilitadoAntesEnvio;
                if (dgvAdjuntos != null) dgvAdjuntos.Enabled = _gridAnexosHabilitadoAntesEnvio;
                _estadoControlesEnvioCapturado = false;
            }
            this.Cursor = emAndamento ? Cursors.WaitCursor : Cursors.Default;
            AtualizarEstadoComandosAnexos();
        }

        /// <summary>
        /// Dispara a remocao remota dos anexos abandonados apos um commit valido,
        /// fora da thread de UI. Silenciosa: remocao do FTP nunca interfere no commit.
        /// </summary>
        internal void DispararCompensacaoPosCommit()
        {
            // Starts a background task that is not awaited; exceptions are logged inside it, so
            // the caller is never affected.
            if (ServicoFluxo == null) return;
            var idUsuario = gv.GlobalVariables.idUsuarioLogado;
            var idEmpresa = gv.GlobalVariables.id_empresaUsuarioLogado;
            Task.Run(() =>
            {
                try
                {
                    // Lists attachments the service reports for compensation and deletes each one
                    // remotely.
                    IList<AprovacaoAnexoObservacao> confirmados = ServicoFluxo.ListarAnexosParaCompensar(idUsuario, idEmpresa);
                    ReconciliarAnexos(confirmados, idUsuario);
                }
                catch (Exception ex)
                {
                    ErroHelper.Registrar(ex, "Erro na compensacao pos-commit de anexos");
                }
            });
        }

        /// <summary>
        /// Manual compensation from the menu, allowed only when the current detail permits it. It
        /// runs a pass over the listed attachments and then one over those the service reports as
        /// abandoned.
        /// </summary>
        private void tsmiCompensarAdjuntos_Click(object sender, EventArgs e)
        {
            if (ServicoFluxo == null || _detalheFluxo == null || !_detalheFluxo.PodeCompensarAnexos) return;
            var idUsuario = gv.GlobalVariables.idUsuarioLogado;
            var idEmpresa = gv.GlobalVariables.id_empresaUsuarioLogado;
            DefinirEnvioEmAndamento(true);
            Task.Run(() =>
            {
                try
                {
                    // Both calls run on the worker task; an exception in the first skips the
                    // second but is still logged.
                    ReconciliarAnexos(ServicoFluxo.ListarAnexosParaCompensar(idUsuario, idEmpresa), idUsuario);
                    ReconciliarAnexos(ServicoFluxo.CompensarAnexosAbandonados(idUsuario, idEmpresa), idUsuario);
                }
                catch (Exception ex)
                {
                    ErroHelper.Registrar(ex, "Erro na compensacao de anexos pelo menu");
                }
            }).ContinueWith(_ => DefinirEnvioEmAndamento(false), TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Marks an attachment as removed on the server only when the remote delete succeeded or
        /// the file was already gone, so failed ones stay listed for the next run.
        /// </summary>
        private void ReconciliarAnexos(IList<AprovacaoAnexoObservacao> anexos, int idUsuario)
        {
            if (anexos == null) return;
            foreach (var anexo in anexos)
            {
                if (RemoverAnexoDoFtp(anexo.NomeRemoto))
                    ServicoFluxo.MarcarRemocaoRemotoConcluida(anexo.IdAnexo, idUsuario);
            }
        }

        private bool RemoverAnexoDoFtp(string nomeRemoto)
        {
            // Without a remote name there is nothing to delete, and the record is not marked.
            if (String.IsNullOrEmpty(nomeRemoto)) return false;
            try
            {
                var request = (FtpWebRequest)WebRequest.Create(gv.GlobalVariables.g_FTPHost + nomeRemoto);
                request.Method = WebRequestMethods.Ftp.DeleteFile;
                request.Credentials = new NetworkCredential(gv.GlobalVariables.g_FTPUsuario, gv.GlobalVariables.g_FTPSenha);
                request.UsePassive = UsarModoPassivoFtpNaCentral();
                using (request.GetResponse()) { return true; }
            }
            catch (WebException ex)
            {
                FtpWebResponse resposta = ex.Response as FtpWebResponse;
                // Status 550 (file unavailable) is treated as already deleted, so the record can
                // still be marked.
                if (resposta != null && resposta.StatusCode == FtpStatusCode.ActionNotTakenFileUnavailable) return true;
                ErroHelper.Registrar(ex, "Falha ao remover o anexo do FTP: " + nomeRemoto);
                return false;
            }
            catch (Exception ex)
            {
                ErroHelper.Registrar(ex, "Falha ao remover o anexo do FTP: " + nomeRemoto);
                return false;
            }
        }

        /// <summary>
        /// Verifica se os anexos pendentes correspondem ao contexto atual (ciclo e
        /// responsabilidade selecionados).
        /// </summary>
        private bool PendentesSaoDoContextoAtual()
        {
            // An empty queue fits any context.
            if (_anexosPendentes.Count == 0) return true;
            return _anexosPendentesIdCiclo == _detalheFluxo_IdCicloSelecionado()
                && _anexosPendentesIdResponsabilidade == _detalheFluxo_IdResponsabilidadeSelecionada();
        }

        /// <summary>
        /// Cancels the given prepared attachments on a worker task and applies the outcome. It
        /// locks the panel and grids for the whole operation and restores their earlier enabled
        /// states at the end.
        /// </summary>
        private async Task<ResultadoDescarte> DescartarPendentesAsync(IList<AnexoPendente> itens, bool pedirConfirmacao, bool permitirDuranteEnvio = false)
        {
            var resultado = new ResultadoDescarte();
            // Returns an empty result when there is nothing to do or another discard is running; a
            // running send is accepted only when the caller allows it.
            if (itens == null || itens.Count == 0 || _anexosOcupados || (_enviandoAnexos && !permitirDuranteEnvio)) return resultado;
            if (pedirConfirmacao && !ConfirmarEliminacaoPendentes(itens.Count))
            {
                resultado.CanceladoPeloUsuario = true;
                return resultado;
            }
            // Pending cell edits must be committed first; failing to commit counts as a user
            // cancel.
            if (!ConcluirEdicaoDoGridAnexos())
            {
                resultado.CanceladoPeloUsuario = true;
                return resultado;
            }
            // Captured before disabling so the finally block restores exactly what was enabled
            // before.
            bool painelHabilitado = pnl_acciones != null && pnl_acciones.Enabled;
            bool listaHabilitada = dgvAprovacoes != null && dgvAprovacoes.Enabled;
            bool anexosHabilitado = dgvAdjuntos != null && dgvAdjuntos.Enabled;
            var idUsuario = gv.GlobalVariables.idUsuarioLogado;
            _anexosOcupados = true;
            if (pnl_acciones != null) pnl_acciones.Enabled = false;
            if (dgvAprovacoes != null) dgvAprovacoes.Enabled = false;
            if (dgvAdjuntos != null) dgvAdjuntos.Enabled = false;
            AtualizarEstadoComandosAnexos();
            try
            {
                // Aprovacao v3 pos-fix: o catalogo e o detalhe permanecem bloqueados ate o
                // assincrono terminar.
                var snapshot = new List<AnexoPendente>(itens);
                // A copy, so changes to the caller's list while the task runs do not affect what
                // is discarded.
                var resultadoDescarte = await Task.Run(() => ExecutarDescartePendentes(snapshot, idUsuario));
                AplicarResultadoDescarte(resultadoDescarte);
                MostrarResumoDescarte(resultadoDescarte);
                AtualizarGridAnexos();
                return resultadoDescarte;
            }
            catch (Exception ex)
            {
                // On an error every item is reported as a failed cancellation and nothing is
                // applied to the queue.
                ErroHelper.Registrar(ex, "Erro ao descartar anexos preparados");
                var resultadoDescarte = new ResultadoDescarte();
                foreach (var pendente in itens)
                    resultadoDescarte.Itens.Add(new ResultadoDescarteItem { Pendente = pendente, Estado = EstadoDescarteItem.FalhaCancelamento });
                return resultadoDescarte;
            }
            finally
            {
                if (pnl_acciones != null) pnl_acciones.Enabled = painelHabilitado;
                if (dgvAprovacoes != null) dgvAprovacoes.Enabled = listaHabilitada;
                if (dgvAdjuntos != null) dgvAdjuntos.Enabled = anexosHabilitado;
                _anexosOcupados = false;
                AtualizarEstadoComandosAnexos();
            }
        }
    }
}
