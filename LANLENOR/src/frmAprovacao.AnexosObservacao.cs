/*
 * Manages the attachments of an approval observation. Local files are validated into a pending
 * list bound to one cycle and responsibility pair. Stored attachments, pending files and the
 * selected item's list files are shown together in dgvAdjuntos. Users can edit notes, drag pending
 * rows to reorder them, delete them with the Delete key, and open any row by double-click.
 * AtualizarGridAnexos is the single redraw path, and each row's Tag keeps the source object that
 * the edit, drag and open handlers cast to choose their behaviour. The flags _anexosOcupados,
 * _enviandoAnexos and _reconciliacaoEmCurso block adding files while a download, send or
 * reconciliation runs.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace LANLENOR
{
    public partial class frmAprovacao
    {
        /// <summary>
        /// Seleciona arquivos e preserva o ciclo da tab atual.
        /// </summary>
        private async void tsbAdicionarAnexo_Click(object sender, EventArgs e)
        {
            // Needs a selected item and a loaded detail that allows observing; otherwise the click
            // is ignored.
            var item = ObterItemFluxoSelecionado();
            if (item == null || _detalheFluxo == null || !_detalheFluxo.PodeObservar)
                return;
            // Adding is refused while a send, a download or a reconciliation is running, so the
            // pending list is not changed underneath them.
            if (_enviandoAnexos || _anexosOcupados || _reconciliacaoEmCurso)
                return;

            // Pending files belong to one cycle and responsibility pair. Adding for a different
            // pair first requires discarding all of them, and anything short of a full discard
            // aborts, so the list never mixes two contexts.
            if (_anexosPendentes.Count > 0
                && (_anexosPendentesIdCiclo != item.IdCiclo || _anexosPendentesIdResponsabilidade != item.IdResponsabilidade))
            {
                var descarte = await ConfirmarDescartePendentesAsync();
                if (!descarte.TudoDescartado)
                    return;
            }

            // The binding is set before the dialog opens, so a cancelled dialog still leaves it
            // pointing at the selected item.
            _anexosPendentesIdCiclo = item.IdCiclo;
            _anexosPendentesIdResponsabilidade = item.IdResponsabilidade;

            using (var dialogo = new OpenFileDialog())
            {
                dialogo.Multiselect = true;
                dialogo.Title = Class.LanguageManager.T("frmAprovacao_anexo_seleccionar_titulo");
                if (dialogo.ShowDialog(this) != DialogResult.OK)
                    return;
                // Each chosen path is validated on its own: a bad one shows its warning and is
                // skipped, while the rest are still added. The same path picked twice becomes two
                // entries.
                foreach (var caminho in dialogo.FileNames)
                    AgregarPendenteSeValido(caminho);
            }
            // Runs only after OK, redrawing even when every file was rejected.
            AtualizarGridAnexos();
        }

        /// <summary>
        /// Checks run in a fixed order (existence, file name, extension, size), and the first
        /// failure warns and returns without adding anything.
        /// </summary>
        private void AgregarPendenteSeValido(string caminho)
        {
            if (string.IsNullOrEmpty(caminho) || !File.Exists(caminho))
            {
                MostrarAvisoAnexo("frmAprovacao_anexo_no_existe", caminho);
                return;
            }

            // Only the bare file name is validated for name and extension, not the folder part of
            // the path.
            var nome = Path.GetFileName(caminho);
            if (!AprovacaoAnexoLimites.NomeOriginalValido(nome))
            {
                MostrarAvisoAnexo("frmAprovacao_anexo_nombre_invalido", nome);
                return;
            }
            if (!AprovacaoAnexoLimites.ExtensaoPermitida(nome))
            {
                MostrarAvisoAnexo("frmAprovacao_anexo_extension_invalida", nome);
                return;
            }
            long tamanho;
            // The file can vanish or become unreadable between the Exists check and this read; the
            // exception is logged and reported to the user as a missing file.
            try
            {
                tamanho = new FileInfo(caminho).Length;
            }
            catch (Exception ex)
            {
                Class.ErroHelper.Registrar(ex, "Erro ao medir o tamanho do anexo selecionado");
                MostrarAvisoAnexo("frmAprovacao_anexo_no_existe", nome);
                return;
            }
            if (!AprovacaoAnexoLimites.TamanhoPermitido(tamanho))
            {
                MostrarAvisoAnexo("frmAprovacao_anexo_tamano_invalido", nome);
                return;
            }

            // Every accepted file gets its own new Guid, so two entries for the same path still
            // carry different idempotency keys.
            _anexosPendentes.Add(new AnexoPendente
            {
                CaminhoLocal = caminho,
                NomeOriginal = nome,
                ChaveIdempotencia = Guid.NewGuid()
            });
        }

        /// <summary>
        /// Shows the translated text plus the detail on a second line; a null or empty detail shows
        /// the text alone.
        /// </summary>
        private void MostrarAvisoAnexo(string chave, string detalhe)
        {
            var msg = Class.LanguageManager.T(chave);
            if (!string.IsNullOrEmpty(detalhe)) msg += Environment.NewLine + detalhe;
            MessageBox.Show(msg, gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        private async System.Threading.Tasks.Task<ResultadoDescarte> ConfirmarDescartePendentesAsync()
        {
            // Button2 (No) is the default, so pressing Enter keeps the pending files.
            var resposta = MessageBox.Show(Class.LanguageManager.T("frmAprovacao_anexo_confirmar_descarte"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
            // Declining returns CanceladoPeloUsuario and leaves _anexosPendentes untouched.
            if (resposta != DialogResult.Yes)
                return new ResultadoDescarte { CanceladoPeloUsuario = true };
            // Passes a copy, so the argument stays fixed even if _anexosPendentes changes while
            // the discard is awaited.
            return await DescartarPendentesAsync(new List<AnexoPendente>(_anexosPendentes), false, false);
        }

        /// <summary>Mantem anexos confirmados e pendentes na mesma ordem das colunas.</summary>
        private void AtualizarGridAnexos()
        {
            // Nothing to draw before the grid control exists.
            if (dgvAdjuntos == null) return;
            // A deferred repaint record is dropped once a redraw happens for the same selected
            // pair at a generation no newer than _geracaoDetalhe.
            if (_repinturaPendente != null
                && _repinturaPendente.IdCiclo == _detalheFluxo_IdCicloSelecionado()
                && _repinturaPendente.IdResponsabilidade == _detalheFluxo_IdResponsabilidadeSelecionada()
                && _repinturaPendente.Geracao <= _geracaoDetalhe)
                _repinturaPendente = null;
            // The grid is rebuilt from scratch on every call; rows are never patched in place.
            dgvAdjuntos.Rows.Clear();
            // Collects the server ids of pending files that already have a prepared attachment
            // (IdAnexoPreparado > 0).
            var confirmados = new HashSet<int>();
            foreach (var pendente in _anexosPendentes)
                if (pendente.IdAnexoPreparado > 0) confirmados.Add(pendente.IdAnexoPreparado);

            // A prepared pending file whose server record is now Vinculado leaves the pending
            // list, so the server row takes over and the file is not listed twice.
            if (_detalheFluxo != null)
                foreach (var anexo in _detalheFluxo.Anexos)
                    if (anexo.Estado == EstadoAnexoObservacao.Vinculado && confirmados.Contains(anexo.IdAnexo))
                        _anexosPendentes.RemoveAll(x => x.IdAnexoPreparado == anexo.IdAnexo);

            if (_detalheFluxo != null)
                foreach (var anexo in _detalheFluxo.Anexos)
                {
                    // A server row that is still Armazenado is skipped while a pending entry
                    // points at it. Example: a pending entry with prepared id 42 and server row 42
                    // in Armazenado draws only the pending row; once 42 is Vinculado, the pending
                    // entry is removed and the server row is drawn.
                    if (anexo.Estado == EstadoAnexoObservacao.Armazenado
                        && _anexosPendentes.Exists(x => x.IdAnexoPreparado == anexo.IdAnexo))
                        continue;
                    // The values follow the column order: number, name, size, date, author, state,
                    // revision, id, note. The first value, Rows.Count + 1, numbers rows
                    // consecutively across all sections.
                    int row = dgvAdjuntos.Rows.Add(
                        dgvAdjuntos.Rows.Count + 1,
                        anexo.NomeOriginal,
                        FormatarTamanho(anexo.TamanhoBytes),
                        anexo.DataHora.HasValue ? anexo.DataHora.Value.ToString("g") : string.Empty,
                        anexo.Autor,
                        DescreverEstadoAnexo(anexo.Estado), anexo.Revisao, anexo.IdAnexo, anexo.Nota);
                    // The Tag keeps the server object, which the double-click handler uses to
                    // download it.
                    dgvAdjuntos.Rows[row].Tag = anexo;
                    // Notes of stored attachments cannot be edited.
                    dgvAdjuntos.Rows[row].Cells[colAdjNota.Index].ReadOnly = true;
                    DefinirCicloDaLinhaAnexo(row, anexo.NumeroCiclo);
                }

            // Pending rows are drawn only when PendentesSaoDoContextoAtual holds for the current
            // selection.
            if (PendentesSaoDoContextoAtual())
                foreach (var pendente in _anexosPendentes)
                {
                    var estado = Class.LanguageManager.T("frmAprovacao_anexo_estado_pendiente");
                    // A blocked local state replaces the pending label; unavailable consultation
                    // is checked before inconsistent state.
                    if (pendente.EstadoLocal == EstadoLocalAnexo.BloqueadoConsultaIndisponivel)
                        estado = Class.LanguageManager.T("frmAprovacao_anexo_estado_bloqueado_consulta");
                    else if (pendente.EstadoLocal == EstadoLocalAnexo.BloqueadoEstadoInconsistente)
                        estado = Class.LanguageManager.T("frmAprovacao_anexo_estado_bloqueado_inconsistente");
                    // Pending rows have no size, date, author or revision yet; the id column shows
                    // the prepared id.
                    int row = dgvAdjuntos.Rows.Add(dgvAdjuntos.Rows.Count + 1, pendente.NomeOriginal, string.Empty, string.Empty, string.Empty, estado, string.Empty, pendente.IdAnexoPreparado, pendente.Nota);
                    dgvAdjuntos.Rows[row].Tag = pendente;
                    // Blocked entries are salmon and cannot have their note edited; the others are
                    // light yellow and editable.
                    dgvAdjuntos.Rows[row].DefaultCellStyle.BackColor = pendente.BloqueadoParaEnvio ? Color.LightSalmon : Color.LightYellow;
                    dgvAdjuntos.Rows[row].Cells[colAdjNota.Index].ReadOnly = pendente.BloqueadoParaEnvio;
                    // Pending rows have no cycle number, so their cycle cell stays empty.
                    DefinirCicloDaLinhaAnexo(row, 0);
                }
            // List files are appended last, after server and pending rows.
            DesenharArquivosDaListaNoGrid();
            AtualizarEstadoComandosAnexos();
        }

        /// <summary>
        /// Baixa servidor → .part, confere o SHA-256 e fixa o arquivo só no destino final.
        /// </summary>
        private void AbrirArquivoDeItemDaLista(AprovacaoArquivoItemLista arquivo)
        {
            // Returns without downloading when no safe destination is resolved from the file name.
            string destino;
            if (!ResolverDestinoSeguro(arquivo.NomeArquivo, out destino))
                return;
            // The download goes to a .part file beside the destination, so the final name only
            // ever holds a completed file.
            string parcial = destino + ".part";
            try
            {
                // The busy flag disables the other attachment commands until the inner finally
                // clears it.
                _anexosOcupados = true;
                AtualizarEstadoComandosAnexos();
                IniciarProgresso();
                // A failed download returns early; the finally still removes the partial file and
                // restores progress.
                if (!BaixarParaArquivoParcial(arquivo.NomeRemoto, parcial, PercentualDoDownloadVerArchivo))
                    return;
                // Without a stored hash the mismatch is only logged and the file is still opened;
                // with one, the normalized values must match ordinally.
                if (string.IsNullOrEmpty(arquivo.HashSha256))
                {
                    Class.ErroHelper.Registrar(
                        new InvalidOperationException(
                            "Arquivo de item de lista sem hash gravado: conferencia pulada. Item "
                            + arquivo.IdArquivoListaItem + ", remoto " + arquivo.NomeRemoto),
                        "frmAprovacao.AbrirArquivoDeItemDaLista");
                }
                else if (!string.Equals(CalcularSha256DoArquivo(parcial), AprovacaoTextos.NormalizarHash(arquivo.HashSha256), StringComparison.Ordinal))
                {
                    // On a mismatch the .part file is never moved, and the finally deletes it.
                    MessageBox.Show(Class.LanguageManager.T("frmAprovacao_hash_divergente"),
                        gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                // Any existing file at the destination is replaced, and the process starts only
                // after the move succeeds.
                if (File.Exists(destino))
                    File.Delete(destino);
                File.Move(parcial, destino);
                System.Diagnostics.Process.Start(destino);
            }
            catch (Exception ex)
            {
                Class.ErroHelper.Mostrar(ex, "Erro ao baixar o arquivo do item da lista");
            }
            finally
            {
                // The nested finally clears the busy flag even if cleanup or progress restoration
                // throws.
                try
                {
                    RemoverParcial(parcial);
                    FinalizarProgresso();
                    RestaurarProgressoVerArchivo();
                }
                finally
                {
                    _anexosOcupados = false;
                    AtualizarEstadoComandosAnexos();
                }
            }
        }

        /// <summary>
        /// Returns true when the request was handled, either by showing the list files or by a
        /// message. It returns false when the caller should fall back: no service, no selected
        /// item, no file id, or authorized access with no items.
        /// </summary>
        private bool TentarExibirArquivosDaListaNosAdjuntos()
        {
            if (ServicoFluxo == null) return false;
            var item = ObterItemFluxoSelecionado();
            if (item == null || item.IdArquivo <= 0) return false;
            var resultado = ServicoFluxo.ObterArquivosDaListaDoArquivo(item.IdArquivo, gv.GlobalVariables.idUsuarioLogado, gv.GlobalVariables.id_empresaUsuarioLogado);
            // The empty-but-authorized case is checked first, so it falls back silently instead of
            // warning.
            if (resultado != null && resultado.Autorizado && (resultado.Itens == null || resultado.Itens.Count == 0))
                return false;
            // A null result or a refusal shows a warning and still counts as handled.
            if (resultado == null || !resultado.Autorizado)
            {
                MessageBox.Show(resultado == null
                    ? Class.LanguageManager.T("frmAprovacao_download_no_autorizado")
                    : resultado.Mensagem, gv.GlobalVariables.g_TextoGeralMensagem,
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return true;
            }
            // Replaces the shown list and records its file id, so the redraw can drop it when the
            // selection moves away.
            _arquivosDaListaExibidos.Clear();
            _arquivosDaListaExibidos.AddRange(resultado.Itens);
            _idArquivoDaListaExibida = item.IdArquivo;
            AtualizarGridAnexos();
            // Switches to the attachments tab only when both tab controls exist.
            if (tabTextosDetalle != null && tabPagAnexo != null)
                tabTextosDetalle.SelectedTab = tabPagAnexo;
            return true;
        }

        private void DesenharArquivosDaListaNoGrid()
        {
            // Called from AtualizarGridAnexos after the other rows are drawn.
            if (_arquivosDaListaExibidos.Count == 0) return;
            var item = ObterItemFluxoSelecionado();
            // A list that belongs to a different file than the current selection is cleared
            // instead of drawn.
            if (item == null || item.IdArquivo != _idArquivoDaListaExibida)
            {
                _arquivosDaListaExibidos.Clear();
                _idArquivoDaListaExibida = 0;
                return;
            }
            string estado = Class.LanguageManager.T("frmAprovacao_anexo_estado_archivo_lista");
            foreach (var arquivo in _arquivosDaListaExibidos)
            {
                // Size is stored in MB and turned back into bytes for display: 1.5 MB gives
                // 1572864 bytes, which FormatarTamanho shows as 1.5 MB. The first column uses the
                // item's own sequence, and the note column shows the required item's name.
                int row = dgvAdjuntos.Rows.Add(
                    arquivo.Sequencia, arquivo.NomeArquivo,
                    FormatarTamanho((long)Math.Round(arquivo.TamanhoMb * 1024 * 1024)),
                    arquivo.DataHora.HasValue ? arquivo.DataHora.Value.ToString("g") : string.Empty,
                    arquivo.Autor, estado, string.Empty, arquivo.IdArquivoListaItem,
                    arquivo.NomeItemExigido);
                dgvAdjuntos.Rows[row].Tag = arquivo;
                // Light blue marks list files; their notes are read-only and they have no cycle.
                dgvAdjuntos.Rows[row].DefaultCellStyle.BackColor = Color.FromArgb(222, 235, 247);
                dgvAdjuntos.Rows[row].Cells[colAdjNota.Index].ReadOnly = true;
                DefinirCicloDaLinhaAnexo(row, 0);
            }
        }

        /// <summary>Preenche a coluna humana; ela nunca revela id_ciclo_revision.</summary>
        private void DefinirCicloDaLinhaAnexo(int indice, int numeroCiclo)
        {
            // Zero or negative cycle numbers show as an empty cell.
            dgvAdjuntos.Rows[indice].Cells[colAdjCiclo.Index].Value = numeroCiclo > 0 ? numeroCiclo.ToString() : string.Empty;
        }

        private void AplicarOrdemColunaCicloAnexos()
        {
            try
            {
                // Moves the cycle column to the revision column's display position; WinForms
                // shifts the other columns, and any exception is only logged.
                colAdjCiclo.DisplayIndex = colAdjRevision.DisplayIndex;
            }
            catch (Exception ex)
            {
                Class.ErroHelper.Registrar(ex, "frmAprovacao.AplicarOrdemColunaCicloAnexos");
            }
        }

        /// <summary>
        /// Returns 0 when nothing is selected, which the drag and repaint checks then compare
        /// against.
        /// </summary>
        private int _detalheFluxo_IdCicloSelecionado()
        {
            var item = ObterItemFluxoSelecionado();
            return item == null ? 0 : item.IdCiclo;
        }

        private int _detalheFluxo_IdResponsabilidadeSelecionada()
        {
            var item = ObterItemFluxoSelecionado();
            return item == null ? 0 : item.IdResponsabilidade;
        }

        /// <summary>
        /// Any state not listed, including pending ones, shows the pending label.
        /// </summary>
        private static string DescreverEstadoAnexo(EstadoAnexoObservacao estado)
        {
            switch (estado)
            {
                case EstadoAnexoObservacao.Vinculado:
                    return Class.LanguageManager.T("frmAprovacao_anexo_estado_vinculado");
                case EstadoAnexoObservacao.Armazenado:
                    return Class.LanguageManager.T("frmAprovacao_anexo_estado_recuperado");
                case EstadoAnexoObservacao.Cancelado:
                    return Class.LanguageManager.T("frmAprovacao_anexo_estado_cancelado");
                default:
                    return Class.LanguageManager.T("frmAprovacao_anexo_estado_pendiente");
            }
        }

        /// <summary>
        /// Thresholds are 1024 and 1048576 bytes: 1048576 shows 1 MB, 1536 shows 1.5 KB, and 1023
        /// shows 1023 B. The decimal separator follows the current culture.
        /// </summary>
        private static string FormatarTamanho(long bytes)
        {
            if (bytes >= 1024L * 1024L)
                return Math.Round(bytes / (1024d * 1024d), 2) + " MB";
            if (bytes >= 1024L)
                return Math.Round(bytes / 1024d, 1) + " KB";
            return bytes + " B";
        }

        private void dgvAdjuntos_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            // Guards against formatting calls for rows outside the current collection.
            if (e.RowIndex < 0 || e.RowIndex >= dgvAdjuntos.Rows.Count) return;
            // Selected rows get a fixed dark background with white text.
            if (dgvAdjuntos.Rows[e.RowIndex].Selected)
            {
                e.CellStyle.SelectionBackColor = System.Drawing.ColorTranslator.FromHtml("#362634");
                e.CellStyle.SelectionForeColor = Color.White;
            }
        }

        /// <summary>
        /// Repaints the grid so CellFormatting applies the selection colours, marshalling to the UI
        /// thread when needed.
        /// </summary>
        private void dgvAdjuntos_SelectionChanged(object sender, EventArgs e)
        {
            if (dgvAdjuntos.InvokeRequired)
            {
                dgvAdjuntos.Invoke(new Action(() => dgvAdjuntos.Refresh()));
                return;
            }
            dgvAdjuntos.Refresh();
        }

        private void dgvAdjuntos_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            // Server and list rows have no AnexoPendente tag, so they resolve to null here.
            var pendente = e.RowIndex >= 0 ? dgvAdjuntos.Rows[e.RowIndex].Tag as AnexoPendente : null;
            // Editing is allowed only in the note column of an unblocked pending row, and only
            // while PodeGerenciarAnexosPendentes holds.
            e.Cancel = e.ColumnIndex != colAdjNota.Index || pendente == null
                || pendente.BloqueadoParaEnvio || !PodeGerenciarAnexosPendentes();
        }

        private void dgvAdjuntos_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            // Only note cells are validated.
            if (e.ColumnIndex != colAdjNota.Index || e.RowIndex < 0) return;
            // An invalid note cancels validation, keeping focus in the cell until the text is
            // fixed.
            if (!AprovacaoAnexosCalculos.NotaValida(Convert.ToString(e.FormattedValue)))
            {
                e.Cancel = true;
                // Separado de "tamanho": a nota larga deve orientar encurtar o texto,
                // não parecer um arquivo inválido.
                MostrarAvisoAnexo("frmAprovacao_anexo_nota_larga", null);
            }
        }

        private void dgvAdjuntos_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            if (e.ColumnIndex != colAdjNota.Index || e.RowIndex < 0) return;
            var pendente = dgvAdjuntos.Rows[e.RowIndex].Tag as AnexoPendente;
            if (pendente != null)
            {
                // The trimmed text is stored in the pending entry and written back to the cell; a
                // null cell value becomes an empty note.
                pendente.Nota = Convert.ToString(dgvAdjuntos.Rows[e.RowIndex].Cells[e.ColumnIndex].Value).Trim();
                dgvAdjuntos.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = pendente.Nota;
            }
        }

        /// <summary>Commita a edição antes de a nota enviada refletir a célula visível.</summary>
        private bool ConcluirEdicaoDoGridAnexos()
        {
            // Returns true when no cell is being edited; a dirty cell whose commit fails returns
            // false.
            if (dgvAdjuntos == null || !dgvAdjuntos.IsCurrentCellInEditMode) return true;
            if (dgvAdjuntos.IsCurrentCellDirty && !dgvAdjuntos.CommitEdit(DataGridViewDataErrorContexts.Commit))
                return false;
            return dgvAdjuntos.EndEdit();
        }

        private void dgvAdjuntos_MouseDown(object sender, MouseEventArgs e)
        {
            // Remembers the press point; only the left button arms a drag.
            _inicioArrasteAnexos = e.Location;
            _arrastandoAnexos = e.Button == MouseButtons.Left;
        }

        private void dgvAdjuntos_MouseMove(object sender, MouseEventArgs e)
        {
            // A drag starts only after a left-button press inside this grid and while pending
            // files can be managed.
            if (!_arrastandoAnexos || e.Button != MouseButtons.Left || !PodeGerenciarAnexosPendentes())
                return;
            // A rectangle of SystemInformation.DragSize is centred on the press point. With a 4x4
            // size and a press at (100,50), movement inside x 98..102 and y 48..52 does not start
            // a drag.
            var area = new Rectangle(
                _inicioArrasteAnexos.X - SystemInformation.DragSize.Width / 2,
                _inicioArrasteAnexos.Y - SystemInformation.DragSize.Height / 2,
                SystemInformation.DragSize.Width, SystemInformation.DragSize.Height);
            if (area.Contains(e.Location))
                return;
            // Commits an open note edit first, so the dragged entries carry the visible text; a
            // failed commit cancels the drag.
            if (!ConcluirEdicaoDoGridAnexos())
                return;
            var selecionados = ObterPendentesSelecionados();
            // Nothing is dragged if the selection has no pending entries or includes a blocked
            // one.
            if (selecionados.Count == 0 || selecionados.Exists(x => x.BloqueadoParaEnvio))
                return;

            // O DoDragDrop dentro deste handler executa até o melhor efeito soltar.
            // Ao sair dele o mouse já foi largado: estado de arraste não pode sobreviver.
            _arrastandoAnexos = false;

            // The payload carries the drag token and the bound pair, so a drop can check that it
            // came from this grid and the same context.
            var carga = new ArrastePendentesAnexo
            {
                Token = _tokenArrasteAnexos,
                IdCiclo = _anexosPendentesIdCiclo,
                IdResponsabilidade = _anexosPendentesIdResponsabilidade,
                Itens = selecionados
            };
            dgvAdjuntos.DoDragDrop(carga, DragDropEffects.Move);
        }

        /// <summary>
        /// Resolves the insertion index in _anexosPendentes. Dropping below the last row gives
        /// Count (append), and dropping on a pending row gives its index. Dropping on a server or
        /// list row is refused.
        /// </summary>
        private bool TentarObterDestinoArraste(DragEventArgs e, out int indiceAlvo)
        {
            indiceAlvo = -1;
            var carga = e.Data.GetData(typeof(ArrastePendentesAnexo)) as ArrastePendentesAnexo;
            // The payload token and pair must match the current token and the selected item's
            // pair.
            if (carga == null || !AprovacaoAnexosCalculos.ArrastePayloadValido(
                carga.Token, carga.IdCiclo, carga.IdResponsabilidade,
                _tokenArrasteAnexos, _detalheFluxo_IdCicloSelecionado(),
                _detalheFluxo_IdResponsabilidadeSelecionada()))
                return false;

            // Drag coordinates are in screen space and are converted to grid coordinates before
            // the hit test.
            var cliente = dgvAdjuntos.PointToClient(new Point(e.X, e.Y));
            var teste = dgvAdjuntos.HitTest(cliente.X, cliente.Y);
            if (teste.RowIndex < 0)
            {
                indiceAlvo = _anexosPendentes.Count;
                return true;
            }
            var alvo = dgvAdjuntos.Rows[teste.RowIndex].Tag as AnexoPendente;
            if (alvo == null) return false;
            indiceAlvo = _anexosPendentes.IndexOf(alvo);
            return indiceAlvo >= 0;
        }

        private void dgvAdjuntos_DragOver(object sender, DragEventArgs e)
        {
            int alvo;
            // Recomputed on each drag movement; Move is shown only when management is allowed and
            // the target is valid.
            e.Effect = PodeGerenciarAnexosPendentes() && TentarObterDestinoArraste(e, out alvo)
                ? DragDropEffects.Move : DragDropEffects.None;
        }

        private void dgvAdjuntos_DragDrop(object sender, DragEventArgs e)
        {
            int alvo;
            if (!PodeGerenciarAnexosPendentes() || !TentarObterDestinoArraste(e, out alvo))
                return;
            var carga = e.Data.GetData(typeof(ArrastePendentesAnexo)) as ArrastePendentesAnexo;
            // Every dragged entry must still appear exactly once, by reference, in the current
            // list; otherwise the drop is ignored.
            foreach (var selecionado in carga.Itens)
                if (_anexosPendentes.FindAll(x => ReferenceEquals(x, selecionado)).Count != 1)
                    return;
            // The list is refilled in place with the new order, so the same list instance stays
            // shared.
            var ordenados = AprovacaoAnexosCalculos.ReordenarBloco(_anexosPendentes, carga.Itens, alvo);
            _anexosPendentes.Clear();
            _anexosPendentes.AddRange(ordenados);
            AtualizarGridAnexos();
            // The rebuild loses the selection, so the moved entries are reselected through their
            // Tag.
            foreach (DataGridViewRow linha in dgvAdjuntos.Rows)
                linha.Selected = carga.Itens.Contains(linha.Tag as AnexoPendente);
        }

        private void dgvAdjuntos_DragLeave(object sender, EventArgs e)
        {
            // Disarms the drag when the pointer leaves the grid.
            _arrastandoAnexos = false;
        }

        private async void dgvAdjuntos_KeyDown(object sender, KeyEventArgs e)
        {
            // Only Delete with a current row is handled.
            if (e.KeyCode != Keys.Delete || dgvAdjuntos.CurrentRow == null)
                return;
            // The key is marked handled before the edit-mode check, and nothing is deleted while a
            // cell is being edited.
            e.Handled = true;
            e.SuppressKeyPress = true;
            if (dgvAdjuntos.IsCurrentCellInEditMode)
                return;
            await ExcluirPendentesSelecionados();
        }

        private void dgvAdjuntos_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // Double-clicking the note column is ignored, leaving it for editing.
            if (e.RowIndex < 0 || e.RowIndex >= dgvAdjuntos.Rows.Count) return;
            if (e.ColumnIndex == colAdjNota.Index) return;
            var alvo = dgvAdjuntos.Rows[e.RowIndex].Tag;
            var pendente = alvo as AnexoPendente;
            if (pendente != null)
            {
                AbrirAnexoLocal(pendente);
                return;
            }
            // The Tag type picks the action: local pending files open directly, while stored
            // attachments and list files are downloaded first.
            var gravado = alvo as AprovacaoAnexoObservacao;
            if (gravado != null)
                AbrirAnexoGravado(gravado);
            else if (alvo is AprovacaoArquivoItemLista arquivoLista)
                AbrirArquivoDeItemDaLista(arquivoLista);
        }

        private void AbrirAnexoLocal(AnexoPendente pendente)
        {
            // A pending file deleted from disk after it was picked shows a warning with its name.
            if (!File.Exists(pendente.CaminhoLocal))
            {
                MostrarAvisoAnexo("frmAprovacao_anexo_no_existe", pendente.NomeOriginal);
                return;
            }
            try { System.Diagnostics.Process.Start(pendente.CaminhoLocal); }
            catch (Exception ex) { Class.ErroHelper.Mostrar(ex, "Erro ao abrir o anexo local"); }
        }

        /// <summary>
        /// Download em .part, hash antes do rename atômico e abertura só depois do commit.
        /// </summary>
        private void AbrirAnexoGravado(AprovacaoAnexoObservacao anexo)
        {
            // Only Vinculado attachments are downloaded.
            if (anexo.Estado != EstadoAnexoObservacao.Vinculado)
            {
                // Estado indisponível poderia ter um arquivo físico, mas não é
                // entregue: o banco já não confirma propriedade desse objeto.
                MostrarAvisoAnexo("frmAprovacao_anexo_recuperado_no_descargable", anexo.NomeOriginal);
                return;
            }
            // Without a service the double-click does nothing.
            if (ServicoFluxo == null) return;
            // The service decides authorization per user and company and returns the remote name,
            // expected hash and suggested local name.
            var resultado = ServicoFluxo.ObterDownloadAnexo(
                anexo.IdAnexo, gv.GlobalVariables.idUsuarioLogado, gv.GlobalVariables.id_empresaUsuarioLogado);
            if (resultado == null || !resultado.Autorizado)
            {
                MessageBox.Show(resultado == null
                    ? Class.LanguageManager.T("frmAprovacao_download_no_autorizado")
                    : resultado.Mensagem, gv.GlobalVariables.g_TextoGeralMensagem,
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            string destino;
            // The destination comes from the suggested name, not from the attachment's original
            // name.
            if (!ResolverDestinoSeguro(resultado.NomeLocalSugerido, out destino))
                return;
            string parcial = destino + ".part";
            try
            {
                _anexosOcupados = true;
                AtualizarEstadoComandosAnexos();
                IniciarProgresso();
                if (!BaixarParaArquivoParcial(resultado.NomeRemoto, parcial, PercentualDoDownloadVerArchivo))
                    return;
                // Unlike list files, the hash is always compared here, so a missing expected hash
                // can never match a real file.
                string hashObtido = CalcularSha256DoArquivo(parcial);
                if (!string.Equals(hashObtido, AprovacaoTextos.NormalizarHash(resultado.HashEsperado), StringComparison.Ordinal))
                {
                    MessageBox.Show(Class.LanguageManager.T("frmAprovacao_hash_divergente"),
                        gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                // Same commit order as for list files: replace the destination, move the .part
                // file, then open.
                if (File.Exists(destino))
                    File.Delete(destino);
                File.Move(parcial, destino);
                System.Diagnostics.Process.Start(destino);
            }
            catch (Exception ex)
            {
                Class.ErroHelper.Mostrar(ex, "Erro ao baixar o anexo da observacao");
            }
            finally
            {
                // Cleanup mirrors AbrirArquivoDeItemDaLista: the .part file and progress are
                // restored first, then the busy flag is cleared in the inner finally.
                try
                {
                    RemoverParcial(parcial);
                    FinalizarProgresso();
                    RestaurarProgressoVerArchivo();
                }
                finally
                {
                    _anexosOcupados = false;
                    AtualizarEstadoComandosAnexos();
                }
            }
        }

        /// <summary>Exposto aos testes de controle sem abrir um modal real.</summary>
        internal bool TemAnexosPendentes => _anexosPendentes.Count > 0;

        /// <summary>
        /// True when any pending entry is blocked for sending.
        /// </summary>
        internal bool TemAnexosPendentesBloqueados
            => _anexosPendentes.Exists(x => x.BloqueadoParaEnvio);

        /// <summary>Lê reconciliação para gates de teste e Cancelar; não é comando.</summary>
        internal bool ReconciliacaoAnexosEmCurso => _reconciliacaoEmCurso;

        /// <summary>Não envia observação quando existe estado local desconhecido.</summary>
        internal void MostrarAvisoBloqueioAnexos()
        {
            // If any entry has unavailable consultation, that message is shown; otherwise the
            // inconsistent-state message is.
            string chave = _anexosPendentes.Exists(x => x.EstadoLocal == EstadoLocalAnexo.BloqueadoConsultaIndisponivel)
                ? "frmAprovacao_anexo_consulta_no_disponible" : "frmAprovacao_anexo_estado_inconsistente";
            MostrarAvisoAnexo(chave, null);
        }

        /// <summary>Inicia reconciliação; com uma em curso, guarda apenas a geração pendente.</summary>
        internal void IniciarReconciliacaoAnexos()
        {
            // Every call bumps the detail generation. While a run is active, only the latest
            // generation is kept: with a run at 5, two more calls make 6 and 7, and 7 alone stays
            // pending.
            int geracao = ++_geracaoDetalhe;
            if (_reconciliacaoEmCurso)
            {
                _reconciliacaoPendenteGeracao = geracao;
                return;
            }
            // Started without awaiting; the call returns while the reconciliation runs.
            ExecutarReconciliacaoAnexosAsync(geracao);
        }
    }
}
