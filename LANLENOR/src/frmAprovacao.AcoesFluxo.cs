/*
 * Drives the approval form's flow actions: opening a new revision for a process under correction,
 * reporting observation and correction results, downloading a historical revision over FTP with
 * SHA-256 checking, recovering an interrupted preparation, dragging the splitter between the tab
 * area and the detail panel, and enabling the attachment grid. FTP transfers go through
 * BaixarParaArquivoParcial into a '.part' file. CalcularSha256DoArquivo hashes that file, and
 * RemoverParcial deletes it in a finally block whatever the outcome, only logging a failed
 * deletion. Service calls go through ServicoFluxo with the logged-in user and company from
 * gv.GlobalVariables. The splitter handlers share the _splitterZonas fields: MouseDown starts a
 * drag, MouseMove applies clamped positions, and MouseUp or a released button ends it.
 * ConfigurarSplitterZonas and ConfigurarAnexos add their handlers on every call, so calling either
 * twice would handle each event twice.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Npgsql;
using LANLENOR.Class;
using LANLENOR.Visual;
namespace LANLENOR
{
    public partial class frmAprovacao : Form, IFormularioTraduzivel
    {
        /// <summary>
        /// Loads the authorized file chain and the correction observation for the item off the UI
        /// thread. It then opens frmAddArquivo in new-revision mode with both, and calls
        /// CarregarFluxoReal after the dialog closes. A failed query offers Retry or Cancel, and
        /// Retry repeats both queries through the while loop. Every exit, including an exception,
        /// passes through the finally block that clears _preparandoNovaRevisao and restores the
        /// actions panel.
        /// </summary>
        private async Task AbrirNovaRevisaoFiltradaAsync(AprovacaoItemFluxo item)
        {
            // The ids are copied before the first await, so the queries and the later match check
            // use the item as it was when the action started, even if the grid selection changes
            // meanwhile.
            int idProcesso = item.IdProcesso;
            int idCiclo = item.IdCiclo;
            int idArquivo = item.IdArquivo;
            int idUsuario = gv.GlobalVariables.idUsuarioLogado;
            int idEmpresa = gv.GlobalVariables.id_empresaUsuarioLogado;

            // The flag stays set and the actions panel stays disabled for the whole operation, so
            // the action cannot start again while the queries or the dialog are open. The panel's
            // prior Enabled state is kept so it can be restored exactly.
            _preparandoNovaRevisao = true;
            bool estadoAnteriorAcoes = pnl_acciones != null && pnl_acciones.Enabled;
            if (pnl_acciones != null)
            {
                pnl_acciones.Enabled = false;
            }

            try
            {
                AprovacaoObservacaoCorrecao observacao = null;

                while (true)
                {
                    // Task.Run keeps the blocking service calls off the UI thread. Each await
                    // resumes on the form's synchronization context, so the controls and message
                    // boxes below run on the UI thread.
                    AprovacaoCadeiaArquivos cadeiaAutorizada = await Task.Run(() =>
                        ServicoFluxo.ResolverArquivosDaCadeia(
                            idProcesso,
                            idCiclo,
                            idArquivo,
                            idUsuario,
                            idEmpresa));
                    observacao = await Task.Run(() =>
                        ServicoFluxo.ConsultarObservacaoDaCorrecao(
                            idProcesso,
                            idCiclo,
                            idUsuario,
                            idEmpresa));

                    // The form may have been closed during the awaits. Returning here avoids
                    // showing dialogs over, or touching controls of, a form that is gone, and the
                    // finally block skips its UI work for the same reason.
                    if (IsDisposed || Disposing || !IsHandleCreated)
                    {
                        return;
                    }

                    // && binds tighter than ||, so this reads as "either result is present with
                    // SucessoConsulta false". A null result does not enter here; the checks below
                    // reject it instead.
                    if (cadeiaAutorizada != null && !cadeiaAutorizada.SucessoConsulta ||
                        observacao != null && !observacao.SucessoConsulta)
                    {
                        if (MessageBox.Show(
                                LanguageManager.T("frmAprovacao_correccion_falla_consulta"),
                                gv.GlobalVariables.g_TextoGeralMensagem,
                                MessageBoxButtons.RetryCancel,
                                MessageBoxIcon.Warning) != DialogResult.Retry)
                        {
                            return;
                        }

                        // continue restarts the loop and repeats both queries. There is no retry
                        // limit; only the user's Cancel ends it.
                        continue;
                    }

                    // The selection is read again after the awaits. If the user moved to another
                    // process, cycle or file, the prepared data no longer matches and the action
                    // ends silently.
                    AprovacaoItemFluxo itemAtual = ObterItemFluxoSelecionado();
                    if (itemAtual == null ||
                        itemAtual.IdProcesso != idProcesso ||
                        itemAtual.IdCiclo != idCiclo ||
                        itemAtual.IdArquivo != idArquivo)
                    {
                        return;
                    }

                    // A chain that is null, not authorized or empty leaves no files to offer as
                    // the base of the new revision.
                    if (cadeiaAutorizada == null ||
                        !cadeiaAutorizada.Autorizado ||
                        cadeiaAutorizada.IdsArquivo == null ||
                        cadeiaAutorizada.IdsArquivo.Length == 0)
                    {
                        MessageBox.Show(
                            LanguageManager.T("frmAprovacao_correccion_arquivo_no_encontrado"),
                            gv.GlobalVariables.g_TextoGeralMensagem,
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Warning);
                        return;
                    }

                    // A process in correction is expected to have an observation. Its absence is
                    // recorded as an InvalidOperationException, which is logged and not thrown,
                    // before the user is warned.
                    if (observacao == null || !observacao.Autorizado || !observacao.TemObservacao)
                    {
                        ErroHelper.Registrar(
                            new InvalidOperationException(
                                "Processo em correcao sem observacao registrada. Processo=" +
                                idProcesso + ", Ciclo=" + idCiclo),
                            "frmAprovacao.AbrirNovaRevisaoFiltradaAsync");
                        MessageBox.Show(
                            LanguageManager.T("frmAprovacao_correccion_observacion_ausente"),
                            gv.GlobalVariables.g_TextoGeralMensagem,
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Warning);
                        return;
                    }

                    // The using disposes the modal dialog once ShowDialog returns. The flow is
                    // then reloaded whatever the dialog's result, and break leaves the retry loop.
                    using (frmAddArquivo frmNovaRevisao = new frmAddArquivo())
                    {
                        frmNovaRevisao.PrepararModoNovaRevisao(
                            new AprovacaoNovaRevisaoContexto
                            {
                                IdProcesso = idProcesso,
                                IdCicloObservado = idCiclo,
                                IdArquivoObservado = idArquivo
                            },
                            cadeiaAutorizada.IdsArquivo,
                            observacao);
                        frmNovaRevisao.ShowDialog(this);
                    }

                    CarregarFluxoReal();
                    break;
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the queries, the checks or the dialog are shown to the user
                // here, and the finally block still resets the flag and the panel.
                ErroHelper.Mostrar(ex, "Erro ao preparar a nova revisao");
            }
            finally
            {
                _preparandoNovaRevisao = false;
                // UI restoration is skipped on a disposed form, whose controls are no longer
                // usable.
                if (!IsDisposed && !Disposing && IsHandleCreated)
                {
                    if (pnl_acciones != null)
                    {
                        pnl_acciones.Enabled = estadoAnteriorAcoes;
                    }
                    AtualizarAcoesFluxo();
                }
            }
        }

        /// <summary>
        /// Reports a successful observation. When the logged-in user is the requester, the view
        /// moves to the history tab and selects the process; otherwise only CarregarFluxoReal runs.
        /// The success message gets a role-specific orientation paragraph. On the requester path it
        /// also gets the frmAprovacao_proceso_oculto_por_filtros text when the process could not be
        /// selected.
        /// </summary>
        private void ExecutarObservacaoERecarregar(
            AprovacaoResultado resultado,
            int idProcesso,
            int idCiclo,
            int idSolicitante)
        {
            // A null or failed result stops here; ResultadoPermiteRecarregar has already shown a
            // failure as an error.
            if (!ResultadoPermiteRecarregar(resultado))
            {
                return;
            }

            // Compares the requester id passed by the caller with the logged-in user to choose
            // between the requester and reviewer paths.
            bool operacaoDoSolicitante = idSolicitante == gv.GlobalVariables.idUsuarioLogado;
            bool processoVisivel = false;

            if (operacaoDoSolicitante)
            {
                processoVisivel = NavegarParaMinhasSolicitacoes(idProcesso, idCiclo);
            }
            else
            {
                CarregarFluxoReal();
            }

            string chaveOrientacao = operacaoDoSolicitante
                ? "frmAprovacao_observacion_orientacion_solicitante"
                : "frmAprovacao_observacion_orientacion_revisor";

            string mensagem = AcrescentarOrientacao(
                resultado.Mensagem,
                LanguageManager.T(chaveOrientacao));

            // processoVisivel is only assigned on the requester path, so the extra paragraph can
            // only be added there.
            if (operacaoDoSolicitante && !processoVisivel)
            {
                mensagem = AcrescentarOrientacao(
                    mensagem,
                    LanguageManager.T("frmAprovacao_proceso_oculto_por_filtros"));
            }

            ExibirSucessoFluxo(mensagem);
        }

        /// <summary>
        /// Makes tabHistorial the selected tab and returns whether SelecionarProcessoCicloFluxo
        /// found and selected the given process and cycle.
        /// </summary>
        private bool NavegarParaMinhasSolicitacoes(int idProcesso, int idCiclo)
        {
            // When tabHistorial is already selected, assigning SelectedTab would not change the
            // selection, so the flow is reloaded directly. Otherwise only the tab is switched, and
            // no reload is called here.
            if (ReferenceEquals(tabControlAprovacao.SelectedTab, tabHistorial))
            {
                CarregarFluxoReal();
            }
            else
            {
                tabControlAprovacao.SelectedTab = tabHistorial;
            }

            return SelecionarProcessoCicloFluxo(idProcesso, idCiclo);
        }

        /// <summary>
        /// Reports a started correction. It calls CarregarFluxoReal, then tries to select the
        /// process and cycle, and appends the frmAprovacao_proceso_oculto_por_filtros text when
        /// that selection fails, before showing the result as an information box.
        /// </summary>
        private void ExecutarInicioCorrecaoERecarregar(
            AprovacaoResultado resultado,
            int idProcesso,
            int idCiclo)
        {
            if (!ResultadoPermiteRecarregar(resultado))
            {
                return;
            }

            CarregarFluxoReal();

            string mensagem = resultado.Mensagem;
            if (!SelecionarProcessoCicloFluxo(idProcesso, idCiclo))
            {
                mensagem = AcrescentarOrientacao(
                    mensagem,
                    LanguageManager.T("frmAprovacao_proceso_oculto_por_filtros"));
            }

            ExibirSucessoFluxo(mensagem);
        }

        /// <summary>
        /// Joins a message and an orientation with one blank line between them; when either is null
        /// or empty, the other is returned unchanged. Example: "Saved" and "Review it" give
        /// "Saved", two newlines, then "Review it"; null and "Review it" give "Review it". When
        /// both are empty, the orientation is returned as given.
        /// </summary>
        private static string AcrescentarOrientacao(string mensagem, string orientacao)
        {
            if (string.IsNullOrEmpty(mensagem))
            {
                return orientacao;
            }

            if (string.IsNullOrEmpty(orientacao))
            {
                return mensagem;
            }

            return mensagem + Environment.NewLine + Environment.NewLine + orientacao;
        }

        /// <summary>
        /// Gate for the reload methods. A null result returns false silently, and a success returns
        /// true. A failure shows resultado.Mensagem in an error box before returning false.
        /// </summary>
        private static bool ResultadoPermiteRecarregar(AprovacaoResultado resultado)
        {
            if (resultado == null)
            {
                return false;
            }

            if (resultado.Sucesso)
            {
                return true;
            }

            MessageBox.Show(
                resultado.Mensagem,
                gv.GlobalVariables.g_TextoGeralMensagem,
                MessageBoxButtons.OK,
                MessageBoxIcon.Error);
            return false;
        }

        private static void ExibirSucessoFluxo(string mensagem)
        {
            MessageBox.Show(
                mensagem,
                gv.GlobalVariables.g_TextoGeralMensagem,
                MessageBoxButtons.OK,
                MessageBoxIcon.Information);
        }

        /// <summary>
        /// Applies the same null and failure handling as ResultadoPermiteRecarregar, written
        /// inline. On success it calls CarregarFluxoReal first and then shows the result message as
        /// information.
        /// </summary>
        private void ExecutarERecarregar(AprovacaoResultado resultado)
        {
            if (resultado == null)
            {
                return;
            }

            if (!resultado.Sucesso)
            {
                MessageBox.Show(
                    resultado.Mensagem,
                    gv.GlobalVariables.g_TextoGeralMensagem,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
                return;
            }

            CarregarFluxoReal();

            MessageBox.Show(
                resultado.Mensagem,
                gv.GlobalVariables.g_TextoGeralMensagem,
                MessageBoxButtons.OK,
                MessageBoxIcon.Information);
        }

        /// <summary>
        /// Asks a Yes/No question from a translation key. Button2 makes No the default, so pressing
        /// Enter declines. Only an explicit Yes returns true.
        /// </summary>
        private static bool Confirmar(string chave)
        {
            return MessageBox.Show(
                LanguageManager.T(chave),
                gv.GlobalVariables.g_TextoGeralMensagem,
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Question,
                MessageBoxDefaultButton.Button2) == DialogResult.Yes;
        }

        /// <summary>
        /// Shows an input box with an empty default and returns the trimmed text, or null when it
        /// is empty. InputBox returns an empty string on Cancel, so Cancel, a blank entry and a
        /// whitespace-only entry all give null.
        /// </summary>
        private static string SolicitarTexto(string chave)
        {
            string texto = Interaction.InputBox(
                LanguageManager.T(chave),
                gv.GlobalVariables.g_TextoGeralMensagem,
                string.Empty).Trim();

            return texto.Length == 0 ? null : texto;
        }

        /// <summary>
        /// Downloads the selected item's revision. It asks the service for authorization and file
        /// data, picks a local path, and streams the FTP file into a '.part' sibling with progress.
        /// It then compares the file's SHA-256 to the expected hash, moves it to the final name and
        /// passes that path to Process.Start. The final name is only written when the hashes match.
        /// </summary>
        private void BaixarRevisaoSelecionada()
        {
            AprovacaoItemFluxo item = ObterItemFluxoSelecionado();
            if (item == null || ServicoFluxo == null)
            {
                return;
            }

            AprovacaoDownloadInfo download = ServicoFluxo.ObterDownloadRevisao(
                item.IdCiclo,
                gv.GlobalVariables.idUsuarioLogado,
                gv.GlobalVariables.id_empresaUsuarioLogado);

            // A null answer shows a generic not-authorized text; a refused answer shows the
            // service's own message.
            if (download == null || !download.Autorizado)
            {
                MessageBox.Show(
                    download == null ? LanguageManager.T("frmAprovacao_download_no_autorizado") : download.Mensagem,
                    gv.GlobalVariables.g_TextoGeralMensagem,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                return;
            }

            string destinoDefinitivo;
            if (!ResolverDestinoSeguro(download.NomeLocalSugerido, out destinoDefinitivo))
            {
                return;
            }

            // ResolverDestinoSeguro already skipped names whose '.part' sibling existed, so this
            // path is free when it is chosen.
            string destinoParcial = destinoDefinitivo + ".part";

            // Progress starts only after the destination is resolved, so the early returns above
            // leave the bar untouched. Every path after this point reaches the finally block that
            // resets it.
            IniciarProgresso();

            try
            {
                // A false return means BaixarParaArquivoParcial has already shown the error. The
                // finally block still deletes whatever partial file was written.
                if (!BaixarParaArquivoParcial(download.NomeRemoto, destinoParcial, PercentualDoDownloadVerArchivo))
                {
                    return;
                }

                // The computed hash is lowercase hex with no separators and the comparison is
                // ordinal, so the expected value first goes through
                // AprovacaoTextos.NormalizarHash.
                string hashRecebido = CalcularSha256DoArquivo(destinoParcial);
                if (!string.Equals(
                    hashRecebido,
                    AprovacaoTextos.NormalizarHash(download.HashEsperado),
                    StringComparison.Ordinal))
                {
                    MessageBox.Show(
                        LanguageManager.T("frmAprovacao_hash_divergente"),
                        gv.GlobalVariables.g_TextoGeralMensagem,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                    return;
                }

                // A file may have taken the chosen name since it was resolved. It is deleted first
                // because File.Move does not overwrite an existing destination.
                if (File.Exists(destinoDefinitivo))
                {
                    File.Delete(destinoDefinitivo);
                }

                File.Move(destinoParcial, destinoDefinitivo);
                System.Diagnostics.Process.Start(destinoDefinitivo);
            }
            catch (Exception ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao baixar a revisao historica");
            }
            finally
            {
                // After a successful move the '.part' path no longer exists, so RemoverParcial
                // does nothing; after any failure it deletes the leftover. The bar is then
                // finished and reset to blocks, zero and an empty label.
                RemoverParcial(destinoParcial);
                FinalizarProgresso();
                RestaurarProgressoVerArchivo();
            }
        }

        /// <summary>
        /// Progress callback for the download. -1 marks an unknown size and switches to the marquee
        /// style; any other value is a percentage. The transfer runs synchronously on the UI
        /// thread, so Update makes the tool strip repaint now rather than waiting for the blocked
        /// message loop.
        /// </summary>
        private void PercentualDoDownloadVerArchivo(int p)
        {
            if (p < 0)
            {
                AtivarProgressoIndeterminado();
            }
            else
            {
                AtualizarProgresso(p);
            }

            toolStrip1.Update();
        }

        private void AtivarProgressoIndeterminado()
        {
            // The style is only assigned when it differs from the current one.
            if (toolStripProgressBar.Style != ProgressBarStyle.Marquee)
            {
                toolStripProgressBar.Style = ProgressBarStyle.Marquee;
            }
        }

        /// <summary>
        /// Undoes what PercentualDoDownloadVerArchivo may have set: the marquee style goes back to
        /// blocks, and the value and label are cleared.
        /// </summary>
        private void RestaurarProgressoVerArchivo()
        {
            toolStripProgressBar.Style = ProgressBarStyle.Blocks;
            toolStripProgressBar.Value = 0;
            toolStripLabel.Text = string.Empty;
        }

        /// <summary>
        /// Builds the local download path from the suggested name and the g_FTPLocalDownload
        /// folder. The name must be a bare file name and the folder must exist. A taken name, or
        /// one with an existing '.part', gets a numbered suffix, and the resolved full path must
        /// start with the folder's full path. Each rejection shows a message and returns false with
        /// destinoFinal null.
        /// </summary>
        private bool ResolverDestinoSeguro(string nomeSugerido, out string destinoFinal)
        {
            destinoFinal = null;

            string nomeArquivo = nomeSugerido == null ? string.Empty : nomeSugerido.Trim();
            // A name is rejected when it is blank, rooted, contains either directory separator, or
            // is changed by Path.GetFileName. For example, a.pdf passes, while dir\a.pdf, C:x.pdf
            // and /a.pdf do not.
            if (nomeArquivo.Length == 0 ||
                Path.IsPathRooted(nomeArquivo) ||
                nomeArquivo.IndexOf(Path.DirectorySeparatorChar) >= 0 ||
                nomeArquivo.IndexOf(Path.AltDirectorySeparatorChar) >= 0 ||
                !string.Equals(Path.GetFileName(nomeArquivo), nomeArquivo, StringComparison.Ordinal))
            {
                MessageBox.Show(
                    LanguageManager.T("frmAprovacao_nombre_local_invalido"),
                    gv.GlobalVariables.g_TextoGeralMensagem,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                return false;
            }

            string diretorioBase = gv.GlobalVariables.g_FTPLocalDownload;
            if (string.IsNullOrEmpty(diretorioBase) || !Directory.Exists(diretorioBase))
            {
                MessageBox.Show(
                    LanguageManager.T("frmAprovacao_directorio_descarga_invalido"),
                    gv.GlobalVariables.g_TextoGeralMensagem,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                return false;
            }

            string raizCompleta = Path.GetFullPath(diretorioBase);
            string destino = Path.GetFullPath(Path.Combine(raizCompleta, nomeArquivo));

            // Suffixes count up from 1 using the name's own stem and extension. If rel.pdf exists,
            // rel_1.pdf is tried, then rel_2.pdf. A name counts as free only when neither it nor
            // its '.part' file exists.
            int indice = 1;
            string baseNome = Path.GetFileNameWithoutExtension(destino);
            string extensao = Path.GetExtension(destino);
            while (File.Exists(destino) || File.Exists(destino + ".part"))
            {
                destino = Path.GetFullPath(Path.Combine(
                    raizCompleta,
                    baseNome + "_" + indice.ToString() + extensao));
                indice++;
            }

            // The prefix test is case-insensitive and runs on the fully resolved path, after the
            // collision loop has chosen the final name.
            if (!destino.StartsWith(raizCompleta, StringComparison.OrdinalIgnoreCase))
            {
                MessageBox.Show(
                    LanguageManager.T("frmAprovacao_destino_fuera_del_directorio"),
                    gv.GlobalVariables.g_TextoGeralMensagem,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
                return false;
            }

            destinoFinal = destino;
            return true;
        }

        /// <summary>
        /// Overload without progress reporting, used by the recovery flow for its temporary file.
        /// </summary>
        private bool BaixarParaArquivoParcial(string nomeRemoto, string destinoParcial)
        {
            return BaixarParaArquivoParcial(nomeRemoto, destinoParcial, null);
        }

        /// <summary>
        /// Downloads one FTP file in binary mode into destinoParcial, truncating any existing file.
        /// The remote name is appended directly to g_FTPHost, with no separator added. Returns true
        /// on completion. Any exception is shown through ErroHelper.Mostrar and returns false,
        /// leaving the partial file for the caller to delete.
        /// </summary>
        private bool BaixarParaArquivoParcial(string nomeRemoto, string destinoParcial, Action<int> reportarProgresso)
        {
            try
            {
                FtpWebRequest request = (FtpWebRequest)WebRequest.Create(
                    gv.GlobalVariables.g_FTPHost + nomeRemoto);
                request.Method = WebRequestMethods.Ftp.DownloadFile;
                request.Credentials = new NetworkCredential(
                    gv.GlobalVariables.g_FTPUsuario,
                    gv.GlobalVariables.g_FTPSenha);
                request.UseBinary = true;
                request.UsePassive = UsarModoPassivoFtpNaCentral();

                using (FtpWebResponse response = (FtpWebResponse)request.GetResponse())
                using (Stream fonte = response.GetResponseStream())
                using (FileStream destino = new FileStream(destinoParcial, FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    // ContentLength is the size the server reported. When it is not positive, the
                    // loop reports -1 once instead of percentages.
                    long total = response.ContentLength;
                    long bytesLidosAcumulados = 0;
                    int percentualAnterior = -1;
                    bool progressoIndeterminado = false;
                    byte[] buffer = new byte[8192];
                    int bytesLidos;

                    // The do-while ends on a zero-byte read. That last pass writes and adds
                    // nothing, so the running total stays exact.
                    do
                    {
                        bytesLidos = fonte.Read(buffer, 0, buffer.Length);
                        destino.Write(buffer, 0, bytesLidos);
                        bytesLidosAcumulados += bytesLidos;

                        if (reportarProgresso != null)
                        {
                            if (total > 0)
                            {
                                // Only changes are reported. With 16384 bytes in total, reaching
                                // 4096 reports 25, and further reads within the same whole percent
                                // report nothing. The clamp keeps the value within 0 to 100 if
                                // more bytes arrive than announced.
                                int percentual = (int)(((double)bytesLidosAcumulados / total) * 100);
                                if (percentual < 0) percentual = 0;
                                if (percentual > 100) percentual = 100;

                                if (percentual != percentualAnterior)
                                {
                                    percentualAnterior = percentual;
                                    reportarProgresso(percentual);
                                }
                            }
                            else if (!progressoIndeterminado)
                            {
                                progressoIndeterminado = true;
                                reportarProgresso(-1);
                            }
                        }
                    }
                    while (bytesLidos > 0);
                }

                return true;
            }
            catch (Exception ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao baixar do FTP a revisao " + nomeRemoto);
                return false;
            }
        }

        /// <summary>
        /// Passive mode is the default. Only a g_FTPModoTransferencia value containing "ativ" or
        /// "activ", in any letter case, turns it off; a null, empty or other setting keeps passive
        /// mode.
        /// </summary>
        private static bool UsarModoPassivoFtpNaCentral()
        {
            string configurado = (gv.GlobalVariables.g_FTPModoTransferencia ?? string.Empty).Trim();
            return !(configurado.IndexOf(
                        "ativ",
                        StringComparison.OrdinalIgnoreCase) >= 0 ||
                    configurado.IndexOf(
                        "activ",
                        StringComparison.OrdinalIgnoreCase) >= 0);
        }

        /// <summary>
        /// Hashes the whole file with SHA-256 and returns 64 lowercase hex characters without
        /// dashes, the form the callers compare ordinally against the stored hash.
        /// </summary>
        private static string CalcularSha256DoArquivo(string caminho)
        {
            using (FileStream stream = new FileStream(caminho, FileMode.Open, FileAccess.Read, FileShare.Read))
            using (SHA256 sha256 = SHA256.Create())
            {
                byte[] hash = sha256.ComputeHash(stream);
                return BitConverter.ToString(hash).Replace("-", string.Empty).ToLowerInvariant();
            }
        }

        /// <summary>
        /// Deletes the file if present and only logs a failure, so it can run in finally blocks
        /// without replacing the original outcome with a new exception.
        /// </summary>
        private static void RemoverParcial(string caminho)
        {
            try
            {
                if (File.Exists(caminho))
                {
                    File.Delete(caminho);
                }
            }
            catch (Exception ex)
            {
                ErroHelper.Registrar(ex, "Erro ao remover o arquivo temporario " + caminho);
            }
        }

        /// <summary>
        /// Recovery entry point, active only when the loaded detail allows recovering the
        /// preparation. After the service's diagnostic, the FTP listing decides the branch. A
        /// failed listing stops as ambiguous, a file found leads to confirming its storage, and a
        /// missing file leads to compensating the abandoned preparation.
        /// </summary>
        private void btnRecuperarPreparacion_Click(object sender, EventArgs e)
        {
            AprovacaoItemFluxo item = ObterItemFluxoSelecionado();
            if (item == null || _detalheFluxo == null || !_detalheFluxo.PodeRecuperarPreparacao)
            {
                return;
            }

            AprovacaoDiagnosticoPreparacao diagnostico =
                ServicoFluxo.PrepararDiagnosticoRecuperacao(item.IdCiclo, gv.GlobalVariables.idUsuarioLogado);
            if (diagnostico == null || !diagnostico.Autorizado)
            {
                MessageBox.Show(
                    diagnostico == null ? LanguageManager.T("frmAprovacao_diagnostico_no_disponible") : diagnostico.Mensagem,
                    gv.GlobalVariables.g_TextoGeralMensagem,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                return;
            }

            bool existeNoFtp;
            // A false return means the listing failed or the expected name was empty. Presence is
            // then unknown, so neither branch is taken.
            if (!ArquivoRemotoExiste(diagnostico.NomeRemotoEsperado, out existeNoFtp))
            {
                MessageBox.Show(
                    LanguageManager.T("frmAprovacao_listado_ftp_ambiguo"),
                    gv.GlobalVariables.g_TextoGeralMensagem,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                return;
            }

            if (existeNoFtp)
            {
                RecuperarConfirmandoArmazenamento(diagnostico);
            }
            else
            {
                RecuperarCompensandoAusencia(diagnostico);
            }
        }

        /// <summary>
        /// Downloads the expected remote file to a uniquely named temporary '.part' and compares
        /// its SHA-256 with the hash recorded in the diagnostic. Only after a match and the user's
        /// Yes does it ask the service to confirm storage, passing the hash actually received. The
        /// temporary file is deleted in finally whatever happens.
        /// </summary>
        private void RecuperarConfirmandoArmazenamento(AprovacaoDiagnosticoPreparacao diagnostico)
        {
            // A GUID file name in the temp folder keeps separate recovery downloads from colliding
            // with each other or with leftovers.
            string parcial = Path.Combine(
                Path.GetTempPath(),
                Guid.NewGuid().ToString("N") + ".part");

            try
            {
                if (!BaixarParaArquivoParcial(diagnostico.NomeRemotoEsperado, parcial))
                {
                    return;
                }

                string hashRecebido = CalcularSha256DoArquivo(parcial);
                if (!string.Equals(
                    hashRecebido,
                    AprovacaoTextos.NormalizarHash(diagnostico.HashGravado),
                    StringComparison.Ordinal))
                {
                    MessageBox.Show(
                        LanguageManager.T("frmAprovacao_recuperacion_hash_divergente"),
                        gv.GlobalVariables.g_TextoGeralMensagem,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                    return;
                }

                if (!Confirmar("frmAprovacao_confirma_recuperacion"))
                {
                    return;
                }

                AprovacaoPreparacaoResultado resultado =
                    ServicoFluxo.ConfirmarArmazenamentoRecuperado(
                        diagnostico.IdCiclo,
                        gv.GlobalVariables.idUsuarioLogado,
                        hashRecebido);

                // The service result is shown with an icon matching Sucesso, and the flow is
                // reloaded in both cases.
                MessageBox.Show(
                    resultado.Mensagem,
                    gv.GlobalVariables.g_TextoGeralMensagem,
                    MessageBoxButtons.OK,
                    resultado.Sucesso ? MessageBoxIcon.Information : MessageBoxIcon.Error);

                CarregarFluxoReal();
            }
            catch (Exception ex)
            {
                ErroHelper.Mostrar(ex, "Erro na recuperacao administrativa da preparacao");
            }
            finally
            {
                RemoverParcial(parcial);
            }
        }

        /// <summary>
        /// Compensates for a file that is not on the FTP server, asking for confirmation twice
        /// around a second listing. A failed listing, or a file that now exists, stops before the
        /// service call.
        /// </summary>
        private void RecuperarCompensandoAusencia(AprovacaoDiagnosticoPreparacao diagnostico)
        {
            if (!Confirmar("frmAprovacao_confirma_origen_encerrada"))
            {
                return;
            }

            // The listing is repeated after the first confirmation, so the decision rests on the
            // server's state when compensation is requested, not on the earlier diagnosis.
            bool aindaNoFtp;
            if (!ArquivoRemotoExiste(diagnostico.NomeRemotoEsperado, out aindaNoFtp))
            {
                MessageBox.Show(
                    LanguageManager.T("frmAprovacao_listado_ftp_ambiguo"),
                    gv.GlobalVariables.g_TextoGeralMensagem,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                return;
            }

            if (aindaNoFtp)
            {
                MessageBox.Show(
                    LanguageManager.T("frmAprovacao_archivo_aparecio"),
                    gv.GlobalVariables.g_TextoGeralMensagem,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                return;
            }

            if (!Confirmar("frmAprovacao_confirma_compensacion"))
            {
                return;
            }

            AprovacaoResultado resultado =
                ServicoFluxo.CompensarPreparacaoAbandonada(
                    diagnostico.IdCiclo,
                    gv.GlobalVariables.idUsuarioLogado);

            MessageBox.Show(
                resultado.Mensagem,
                gv.GlobalVariables.g_TextoGeralMensagem,
                MessageBoxButtons.OK,
                resultado.Sucesso ? MessageBoxIcon.Information : MessageBoxIcon.Error);

            CarregarFluxoReal();
        }

        /// <summary>
        /// Returns whether the FTP listing completed; existe tells whether the name was found.
        /// Callers treat false as an unknown outcome. An empty name returns false without
        /// contacting the server.
        /// </summary>
        private bool ArquivoRemotoExiste(string nomeRemoto, out bool existe)
        {
            existe = false;
            if (string.IsNullOrEmpty(nomeRemoto))
            {
                return false;
            }

            try
            {
                // Lists the directory at g_FTPHost itself, so only entries at that level are
                // compared.
                FtpWebRequest request = (FtpWebRequest)WebRequest.Create(
                    gv.GlobalVariables.g_FTPHost);
                request.Method = WebRequestMethods.Ftp.ListDirectory;
                request.Credentials = new NetworkCredential(
                    gv.GlobalVariables.g_FTPUsuario,
                    gv.GlobalVariables.g_FTPSenha);
                request.UseBinary = false;
                request.UsePassive = UsarModoPassivoFtpNaCentral();

                using (FtpWebResponse response = (FtpWebResponse)request.GetResponse())
                using (Stream stream = response.GetResponseStream())
                using (StreamReader reader = new StreamReader(stream))
                {
                    String linha = reader.ReadLine();
                    while (linha != null)
                    {
                        // Each listed entry is trimmed and reduced to its file-name part before an
                        // ordinal, case-sensitive comparison, so an entry listed as dir/rev.pdf
                        // still matches rev.pdf.
                        if (string.Equals(
                                Path.GetFileName(linha.Trim()),
                                nomeRemoto,
                                StringComparison.Ordinal))
                        {
                            existe = true;
                            break;
                        }

                        linha = reader.ReadLine();
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                // A network or server failure is logged, not shown, and returned as false, so the
                // callers show the ambiguous-listing warning.
                ErroHelper.Registrar(
                    ex,
                    "Listagem FTP indisponivel na recuperacao (desfecho ambiguo): " + nomeRemoto);
                return false;
            }
        }

        /// <summary>
        /// Subscribes the splitter's mouse and paint handlers. A missing splitter panel leaves the
        /// feature inactive.
        /// </summary>
        private void ConfigurarSplitterZonas()
        {
            if (pnlSplitterAprovacao == null)
            {
                return;
            }

            pnlSplitterAprovacao.MouseDown += pnlSplitterAprovacao_MouseDown;
            pnlSplitterAprovacao.MouseMove += pnlSplitterAprovacao_MouseMove;
            pnlSplitterAprovacao.MouseUp += pnlSplitterAprovacao_MouseUp;
            pnlSplitterAprovacao.MouseEnter += pnlSplitterAprovacao_MouseEnter;
            pnlSplitterAprovacao.MouseLeave += pnlSplitterAprovacao_MouseLeave;
            pnlSplitterAprovacao.Paint += pnlSplitterAprovacao_Paint;
        }

        private void pnlSplitterAprovacao_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
            {
                return;
            }

            // _splitterZonasPontoDeAgarre keeps the point inside the splitter where it was
            // grabbed, and moves preserve that offset. Capture keeps mouse events arriving after
            // the pointer leaves the thin panel. Invalidate repaints the grip in its darker color.
            _splitterZonasArrastando = true;
            _splitterZonasPontoDeAgarre = e.Y;
            pnlSplitterAprovacao.Capture = true;
            pnlSplitterAprovacao.Invalidate();
        }

        private void pnlSplitterAprovacao_MouseMove(object sender, MouseEventArgs e)
        {
            if (!_splitterZonasArrastando)
            {
                return;
            }

            // A left button no longer held means the release was not seen as MouseUp, so the drag
            // ends here instead of following the pointer.
            if ((e.Button & MouseButtons.Left) != MouseButtons.Left)
            {
                EncerrarArrastoSplitterZonas();
                return;
            }

            try
            {
                // Example: with the splitter at Top 300 and grabbed at y 3, a move to y 23 asks
                // for top 320, keeping the grab point under the pointer.
                int topoDesejado = pnlSplitterAprovacao.Top + e.Y - _splitterZonasPontoDeAgarre;
                AplicarPosicaoSplitterAprovacao(topoDesejado);
            }
            catch (Exception ex)
            {
                // A layout error ends the drag and is logged, so mouse capture is not left held.
                EncerrarArrastoSplitterZonas();
                ErroHelper.Registrar(ex, "frmAprovacao.pnlSplitterAprovacao_MouseMove");
            }
        }

        private void pnlSplitterAprovacao_MouseUp(object sender, MouseEventArgs e)
        {
            if (!_splitterZonasArrastando)
            {
                return;
            }

            EncerrarArrastoSplitterZonas();
        }

        private void pnlSplitterAprovacao_MouseEnter(object sender, EventArgs e)
        {
            _splitterZonasSobOMouse = true;
            pnlSplitterAprovacao.Invalidate();
        }

        private void pnlSplitterAprovacao_MouseLeave(object sender, EventArgs e)
        {
            _splitterZonasSobOMouse = false;
            pnlSplitterAprovacao.Invalidate();
        }

        /// <summary>
        /// Moves the splitter to topoDesejado, clamped between a minimum height for the tab area
        /// above and a minimum height for the detail panel below. Both are resized around it while
        /// pnl_detalle's bottom edge stays fixed.
        /// </summary>
        private void AplicarPosicaoSplitterAprovacao(int topoDesejado)
        {
            if (tabControlAprovacao == null || pnl_detalle == null || pnlSplitterAprovacao == null)
            {
                return;
            }

            // Example: tab Top 40 and a minimum top height of 120 give a lower limit of 160.
            // Detail bottom 700, a minimum base height of 150 and splitter height 6 give an upper
            // limit of 544. A request for 100 becomes 160, and one for 600 becomes 544.
            int limiteInferiorTopo = tabControlAprovacao.Top + _splitterZonasAlturaMinimaTopo;
            int limiteInferiorBase = pnl_detalle.Bottom;
            int limiteSuperiorSplitter = limiteInferiorBase
                                         - _splitterZonasAlturaMinimaBase
                                         - pnlSplitterAprovacao.Height;
            // When the container is too short for both minimums, the splitter is not moved at all.
            if (limiteSuperiorSplitter < limiteInferiorTopo)
            {
                return;
            }

            int alvo = topoDesejado;
            if (alvo < limiteInferiorTopo)
            {
                alvo = limiteInferiorTopo;
            }

            if (alvo > limiteSuperiorSplitter)
            {
                alvo = limiteSuperiorSplitter;
            }

            // Skipping an unchanged position avoids a layout pass for each mouse move that the
            // clamp pins to the same limit.
            if (alvo == pnlSplitterAprovacao.Top)
            {
                return;
            }

            // Layout is suspended so the three bound changes land in one pass; ResumeLayout(true)
            // then performs the pending layout.
            panel1.SuspendLayout();
            try
            {
                tabControlAprovacao.Height = alvo - tabControlAprovacao.Top;
                pnlSplitterAprovacao.Top = alvo;

                // pnl_detalle starts right under the splitter and fills down to the old bottom.
                // With alvo 320 and splitter height 6 it starts at 326 and, with the bottom at
                // 700, is 374 tall.
                int novoInicioInferior = alvo + pnlSplitterAprovacao.Height;
                pnl_detalle.SetBounds(
                    pnl_detalle.Left,
                    novoInicioInferior,
                    pnl_detalle.Width,
                    limiteInferiorBase - novoInicioInferior);
            }
            finally
            {
                panel1.ResumeLayout(true);
            }

            // The attachments panel is then fitted to the new space, told whether tabRespuestas is
            // visible.
            AjustarPainelAnexosAoEspacoLivre(tabRespuestas != null && tabRespuestas.Visible);
        }

        /// <summary>
        /// Shared by MouseUp, the released-button case in MouseMove and the move-error case. It
        /// clears the drag flag, releases capture and repaints the grip, which keeps the darker
        /// color only while the mouse is still over it.
        /// </summary>
        private void EncerrarArrastoSplitterZonas()
        {
            _splitterZonasArrastando = false;
            pnlSplitterAprovacao.Capture = false;
            pnlSplitterAprovacao.Invalidate();
        }

        /// <summary>
        /// Draws the grip as three 14x2 bars 20 pixels apart, whose 54-pixel span is centered, in a
        /// darker color while hovered or dragged. Example: a 200x8 panel puts the bars at x 73, 93
        /// and 113, at y 3. Nothing is drawn when the panel is narrower than 54 or shorter than 2.
        /// </summary>
        private void pnlSplitterAprovacao_Paint(object sender, PaintEventArgs e)
        {
            Color corAlca = System.Drawing.SystemColors.ControlDark;
            if (_splitterZonasSobOMouse || _splitterZonasArrastando)
            {
                corAlca = System.Drawing.SystemColors.ControlDarkDark;
            }

            const int larguraAlca = 54;
            int x = (pnlSplitterAprovacao.Width - larguraAlca) / 2;
            int y = (pnlSplitterAprovacao.Height - 2) / 2;
            if (x < 0 || y < 0) return;

            using (System.Drawing.SolidBrush pincel = new System.Drawing.SolidBrush(corAlca))
            {
                for (int i = 0; i < 3; i++)
                {
                    e.Graphics.FillRectangle(pincel, x, y, 14, 2);
                    x += 20;
                }
            }
        }

        /// <summary>
        /// With the real approval flow off, the attachments panel is hidden and the related menu
        /// and toolbar items are made unavailable, which also removes them from the tool strip
        /// layout; no handlers are attached then. With the flow on, the panel is shown and the
        /// grid, button and menu handlers are subscribed, and each call adds them again.
        /// </summary>
        private void ConfigurarAnexos()
        {
            if (pnl_adjuntos != null)
            {
                pnl_adjuntos.Visible = _usarFluxoAprovacaoReal;
            }

            if (!_usarFluxoAprovacaoReal)
            {
                if (tsmiCompensarAdjuntos != null)
                {
                    tsmiCompensarAdjuntos.Available = false;
                }

                if (tssMenu4 != null)
                {
                    tssMenu4.Available = false;
                }

                if (tsbAdicionarAnexo != null)
                {
                    tsbAdicionarAnexo.Available = false;
                }

                if (tsbExcluirAnexo != null)
                {
                    tsbExcluirAnexo.Available = false;
                }

                return;
            }

            if (tsbAdicionarAnexo != null)
            {
                tsbAdicionarAnexo.Click += tsbAdicionarAnexo_Click;
            }

            if (tsbExcluirAnexo != null)
            {
                tsbExcluirAnexo.Click += tsbExcluirAnexo_Click;
            }

            if (dgvAdjuntos != null)
            {
                dgvAdjuntos.CellDoubleClick += dgvAdjuntos_CellDoubleClick;
                dgvAdjuntos.KeyDown += dgvAdjuntos_KeyDown;
                dgvAdjuntos.CellFormatting += dgvAdjuntos_CellFormatting;
                dgvAdjuntos.SelectionChanged += dgvAdjuntos_SelectionChanged;
                dgvAdjuntos.CellBeginEdit += dgvAdjuntos_CellBeginEdit;
                dgvAdjuntos.CellValidating += dgvAdjuntos_CellValidating;
                dgvAdjuntos.CellEndEdit += dgvAdjuntos_CellEndEdit;
                dgvAdjuntos.MouseDown += dgvAdjuntos_MouseDown;
                dgvAdjuntos.MouseMove += dgvAdjuntos_MouseMove;
                dgvAdjuntos.DragOver += dgvAdjuntos_DragOver;
                dgvAdjuntos.DragDrop += dgvAdjuntos_DragDrop;
                dgvAdjuntos.DragLeave += dgvAdjuntos_DragLeave;
                AplicarOrdemColunaCicloAnexos();
            }

            if (tsmiCompensarAdjuntos != null)
            {
                tsmiCompensarAdjuntos.Click += tsmiCompensarAdjuntos_Click;
            }
        }
    }
}
