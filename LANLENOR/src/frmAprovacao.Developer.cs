/*
 * Fills the approval grid page by page and drives the detail panel and action buttons for the
 * selected row. Grid cells read from `_cacheGridFluxo`, and the matching row objects live in
 * `_itensFluxo`. When a row has no item yet, `GarantirPaginaFluxo` asks `ServicoFluxo` for that
 * page; a lock and a generation id throw away pages that arrive after the list was reloaded.
 * Selecting a row loads `_detalheFluxo`, and its `Pode*` flags decide which buttons, response tabs
 * and fields are shown. Each action handler checks the selected item and flag again, calls the
 * service, then reloads through the shared `Executar*` helpers.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using LANLENOR.Class;

namespace LANLENOR
{
    partial class frmAprovacao
    {
        private int? ObterGrupoSelecionadoFluxo()
        {
            return ObterGrupoDoFiltroPorFormulario();
        }

        /// <summary>
        /// Maps the selected tab to the query profile sent to the service. Any tab other than the
        /// three listed falls through to `MinhasSolicitacoes`.
        /// </summary>
        private PerfilConsultaAprovacao ObterPerfilDaAbaAtiva()
        {
            if (tabControlAprovacao.SelectedTab == tabPendientes)
                return PerfilConsultaAprovacao.PendentesParaMim;
            if (tabControlAprovacao.SelectedTab == tabAprobadas)
                return PerfilConsultaAprovacao.AprovadasPorMim;
            if (tabControlAprovacao.SelectedTab == tabRechazadas)
                return PerfilConsultaAprovacao.ObservadasPorMim;
            return PerfilConsultaAprovacao.MinhasSolicitacoes;
        }

        /// <summary>
        /// Loads one page from the service on the calling thread and writes it into the caches. It
        /// does nothing when there is no service, the index is negative, or the page is already
        /// loaded or being loaded.
        /// </summary>
        private void GarantirPaginaFluxo(int paginaIndex)
        {
            if (ServicoFluxo == null)
                return;
            if (paginaIndex < 0)
                return;

            lock (_travaPaginasFluxo)
            {
                // The check and the "loading" mark happen under one lock. Another caller for the
                // same page therefore returns at once instead of starting a second query.
                if (_paginasCarregadasFluxo.Contains(paginaIndex) || _paginasEmCarregamentoFluxo.Contains(paginaIndex))
                    return;
                _paginasEmCarregamentoFluxo.Add(paginaIndex);
            }

            try
            {
                // The generation is read before the query. A reload that starts while the query
                // runs can then be detected afterwards.
                long idGeracao = _idGeracaoFluxo;
                AprovacaoPagina<AprovacaoItemFluxo> pagina = ServicoFluxo.ConsultarFluxo(MontarFiltroFluxo(paginaIndex));
                // A page is discarded when it is null, when it was built for another generation,
                // or when the generation changed during the call. A discarded page is not marked
                // loaded, so a later request for it queries again.
                if (pagina == null || pagina.IdGeracao != idGeracao || idGeracao != _idGeracaoFluxo)
                    return;
                // The caches are written first and the page is marked loaded only after that
                // succeeds. If `AplicarPaginaNoCacheFluxo` throws, the page stays unloaded and can
                // be retried.
                AplicarPaginaNoCacheFluxo(paginaIndex, pagina);
                lock (_travaPaginasFluxo)
                {
                    _paginasCarregadasFluxo.Add(paginaIndex);
                }
            }
            catch (Exception ex)
            {
                // Page load errors are only logged, with no dialog. This path runs from cell
                // painting and scrolling, and the page remains retryable.
                ErroHelper.Registrar(ex, "Erro ao carregar a pagina da aprovacao");
            }
            finally
            {
                // Runs on every exit, including early returns and exceptions. Without it, a failed
                // or discarded page would stay marked as loading and never be requested again.
                lock (_travaPaginasFluxo)
                {
                    _paginasEmCarregamentoFluxo.Remove(paginaIndex);
                }
            }
        }

        /// <summary>
        /// Copies page items into their absolute rows, where row = page index ×
        /// `TAMANHO_PAGINA_FLUXO` + offset. With a page size of 50, item 3 of page 2 lands on row
        /// 103.
        /// </summary>
        private void AplicarPaginaNoCacheFluxo(int paginaIndex, AprovacaoPagina<AprovacaoItemFluxo> pagina)
        {
            int inicio = paginaIndex * TAMANHO_PAGINA_FLUXO;
            for (int offset = 0; offset < pagina.Itens.Count; offset++)
            {
                int linha = inicio + offset;
                // Rows outside the current cache size are skipped. This covers a page that returns
                // more items than there are slots.
                if (linha < 0 || linha >= _cacheGridFluxo.Count)
                    continue;
                // Both caches are updated together. Rows that are no longer null are not fetched
                // again by `CellValueNeededFluxo`.
                _itensFluxo[linha] = pagina.Itens[offset];
                _cacheGridFluxo[linha] = MontarLinhaFluxo(pagina.Itens[offset]);
                // Repainting the row makes the grid ask `CellValueNeededFluxo` again, so the new
                // strings appear. Rows the grid does not have are not invalidated.
                if (linha < dgvAprovacoes.RowCount)
                    dgvAprovacoes.InvalidateRow(linha);
            }
        }

        /// <summary>
        /// Builds the display strings for one row. Array positions are the column indexes read by
        /// `CellValueNeededFluxo`, so the order and the count must match the grid columns and
        /// `COLUNAS_CACHE_FLUXO`.
        /// </summary>
        private string[] MontarLinhaFluxo(AprovacaoItemFluxo item)
        {
            return new string[]
            {
                item.IdResponsabilidade.ToString(),
                item.IdArquivo.ToString(),
                item.NomeArquivo,
                item.Revisao,
                item.Descricao,
                item.Grupo,
                item.Nivel.ToString(),
                item.Solicitante,
                item.DataHora == null ? string.Empty : item.DataHora.Value.ToString("g"),
                string.Empty,
                DescreverEstadoFluxo(item),
                item.IdProcesso.ToString(),
                item.IdCiclo.ToString(),
                item.TipoArquivo,
                item.EmailSolicitante,
                item.DescricaoRevisao,
                item.DataRevisao,
                item.CodigoArquivo,
                item.NumeroCiclo <= 0 ? string.Empty : item.NumeroCiclo.ToString()
            };
        }

        /// <summary>
        /// Combines the translated cycle state with an obsolete marker, for example "&lt;state&gt;
        /// —  &lt;obsolete&gt;", when `Obsoleta` is set.
        /// </summary>
        private static string DescreverEstadoFluxo(AprovacaoItemFluxo item)
        {
            string texto = DescreverEstadoDaRevisao(item.EstadoCiclo);
            if (item.Obsoleta)
                texto += "  —  " + LanguageManager.T("frmAprovacao_revision_obsoleta");
            return texto;
        }

        private static string DescreverEstadoDaRevisao(EstadoCicloAprovacao estado)
        {
            switch (estado)
            {
                case EstadoCicloAprovacao.AguardandoArmazenamento:
                    return LanguageManager.T("frmAprovacao_estado_revision_esperando_almacenamiento");
                case EstadoCicloAprovacao.Preparado:
                    return LanguageManager.T("frmAprovacao_estado_revision_preparada");
                case EstadoCicloAprovacao.Ativo:
                    return LanguageManager.T("frmAprovacao_estado_revision_en_revision");
                case EstadoCicloAprovacao.Observado:
                    return LanguageManager.T("frmAprovacao_estado_revision_observada");
                case EstadoCicloAprovacao.Aprovado:
                    return LanguageManager.T("frmAprovacao_estado_revision_aprobada");
                case EstadoCicloAprovacao.Cancelado:
                    return LanguageManager.T("frmAprovacao_estado_revision_cancelada");
                // States without their own translation key fall back to the generic text from
                // `AprovacaoTextos.De`.
                default:
                    return AprovacaoTextos.De(estado);
            }
        }

        private static string DescreverEstadoDoGrupo(EstadoGrupoAprovacao estado)
        {
            switch (estado)
            {
                case EstadoGrupoAprovacao.Aguardando:
                    return LanguageManager.T("frmAprovacao_estado_grupo_esperando");
                case EstadoGrupoAprovacao.EmAndamento:
                    return LanguageManager.T("frmAprovacao_estado_grupo_en_curso");
                case EstadoGrupoAprovacao.Aprovado:
                    return LanguageManager.T("frmAprovacao_estado_grupo_aprobado");
                case EstadoGrupoAprovacao.Observado:
                    return LanguageManager.T("frmAprovacao_estado_grupo_observado");
                case EstadoGrupoAprovacao.Cancelado:
                    return LanguageManager.T("frmAprovacao_estado_grupo_cancelado");
                default:
                    return AprovacaoTextos.De(estado);
            }
        }

        private static string DescreverEstadoDaResponsabilidade(EstadoResponsabilidadeAprovacao estado)
        {
            switch (estado)
            {
                case EstadoResponsabilidadeAprovacao.Aguardando:
                    return LanguageManager.T("frmAprovacao_estado_responsabilidad_esperando");
                case EstadoResponsabilidadeAprovacao.Disponivel:
                    return LanguageManager.T("frmAprovacao_estado_responsabilidad_disponible");
                case EstadoResponsabilidadeAprovacao.Aprovada:
                    return LanguageManager.T("frmAprovacao_estado_responsabilidad_aprobada");
                case EstadoResponsabilidadeAprovacao.Observada:
                    return LanguageManager.T("frmAprovacao_estado_responsabilidad_observada");
                case EstadoResponsabilidadeAprovacao.Cancelada:
                    return LanguageManager.T("frmAprovacao_estado_responsabilidad_cancelada");
                case EstadoResponsabilidadeAprovacao.Substituida:
                    return LanguageManager.T("frmAprovacao_estado_responsabilidad_sustituida");
                default:
                    return AprovacaoTextos.De(estado);
            }
        }

        private static string RotuloDoNivel()
        {
            return LanguageManager.T("frmAprovacao_nivel");
        }

        /// <summary>
        /// Supplies cell values on demand. Out-of-range rows or columns get no value.
        /// </summary>
        private void CellValueNeededFluxo(DataGridViewCellValueEventArgs e)
        {
            if (e.RowIndex < 0 || e.RowIndex >= _cacheGridFluxo.Count)
                return;
            if (e.ColumnIndex < 0 || e.ColumnIndex >= COLUNAS_CACHE_FLUXO)
                return;
            // An unloaded row triggers a synchronous load of its page, found by row / page size.
            // With size 50, row 137 is on page 2. The value below is then read from the cache,
            // whether or not that load succeeded.
            if (_itensFluxo[e.RowIndex] == null)
                GarantirPaginaFluxo(e.RowIndex / TAMANHO_PAGINA_FLUXO);
            e.Value = _cacheGridFluxo[e.RowIndex][e.ColumnIndex];
        }

        /// <summary>
        /// Prefetches ahead of the viewport. It does nothing while `_carregandoFluxo` is set, for
        /// example during programmatic selection in `SelecionarProcessoCicloFluxo`.
        /// </summary>
        private void ScrollFluxo()
        {
            if (_carregandoFluxo || ServicoFluxo == null)
                return;
            int inicio = dgvAprovacoes.FirstDisplayedScrollingRowIndex;
            if (inicio < 0)
                return;
            int visiveis = dgvAprovacoes.DisplayedRowCount(true);
            // The target row is first visible + visible count + margin. With first = 40, 20 rows
            // visible and a margin of 10, the target is 70, which is page 1 at size 50. Only that
            // one page is requested; pages in between load through `CellValueNeededFluxo`.
            int fim = inicio + visiveis + MARGEM_PREBUSCA_FLUXO;
            // The target is clamped to the last row. On an empty cache it becomes -1, and the
            // check below then skips loading.
            if (fim >= _cacheGridFluxo.Count)
                fim = _cacheGridFluxo.Count - 1;
            if (fim >= 0)
                GarantirPaginaFluxo(fim / TAMANHO_PAGINA_FLUXO);
        }

        /// <summary>
        /// Returns null when there is no current row, the index is beyond `_itensFluxo`, or the
        /// row's page has not been loaded.
        /// </summary>
        private AprovacaoItemFluxo ObterItemFluxoSelecionado()
        {
            if (dgvAprovacoes.CurrentRow == null)
                return null;
            int indice = dgvAprovacoes.CurrentRow.Index;
            if (indice < 0 || indice >= _itensFluxo.Count)
                return null;
            return _itensFluxo[indice];
        }

        /// <summary>
        /// Searches for a process/cycle pair by loading pages in order, and stops at the first
        /// match. A match late in the list can cost one service call per page.
        /// </summary>
        private int LocalizarIndiceProcessoCicloFluxo(int idProcesso, int idCiclo)
        {
            // Ceiling division gives the page count. With 101 items and size 50 that is 3 pages,
            // the last holding one row.
            int paginas = (_itensFluxo.Count + TAMANHO_PAGINA_FLUXO - 1) / TAMANHO_PAGINA_FLUXO;
            for (int pagina = 0; pagina < paginas; pagina++)
            {
                GarantirPaginaFluxo(pagina);
                int inicio = pagina * TAMANHO_PAGINA_FLUXO;
                int fim = Math.Min(inicio + TAMANHO_PAGINA_FLUXO, _itensFluxo.Count);
                for (int linha = inicio; linha < fim; linha++)
                {
                    AprovacaoItemFluxo item = _itensFluxo[linha];
                    // Rows still null are skipped, because their page failed or was discarded, so
                    // the method can return -1 even when the pair exists.
                    if (item != null && item.IdProcesso == idProcesso && item.IdCiclo == idCiclo)
                        return linha;
                }
            }
            return -1;
        }

        /// <summary>
        /// Moves the grid selection to the given process and cycle, then loads its detail. It
        /// returns true only if the loaded detail is for that same pair.
        /// </summary>
        private bool SelecionarProcessoCicloFluxo(int idProcesso, int idCiclo)
        {
            int indice = LocalizarIndiceProcessoCicloFluxo(idProcesso, idCiclo);
            if (indice < 0)
            {
                LimparSelecaoEDetalheFluxo();
                return false;
            }

            // `CurrentCell` must be a cell in a visible column, so the first visible column is
            // used. If all columns are hidden, the selection is cleared instead.
            int colunaVisivel = -1;
            foreach (DataGridViewColumn coluna in dgvAprovacoes.Columns)
            {
                if (coluna.Visible)
                {
                    colunaVisivel = coluna.Index;
                    break;
                }
            }
            if (colunaVisivel < 0)
            {
                LimparSelecaoEDetalheFluxo();
                return false;
            }

            // The flag is raised during the selection changes so that `ScrollFluxo` does nothing
            // while the grid moves. The `finally` lowers it even if setting the cell throws.
            _carregandoFluxo = true;
            try
            {
                dgvAprovacoes.ClearSelection();
                dgvAprovacoes.Rows[indice].Selected = true;
                dgvAprovacoes.CurrentCell = dgvAprovacoes.Rows[indice].Cells[colunaVisivel];
            }
            finally
            {
                _carregandoFluxo = false;
            }
            // Detail is loaded explicitly after the flag is cleared. Any selection-change work
            // that watches the flag does not run for these programmatic changes.
            CarregarDetalheFluxo();
            // Returns false when the detail query failed (detail null) or returned a different
            // process or cycle.
            return _detalheFluxo != null && _detalheFluxo.IdProcesso == idProcesso && _detalheFluxo.IdCicloSelecionado == idCiclo;
        }

        /// <summary>
        /// Clears the grid selection and current cell under `_carregandoFluxo`, then empties the
        /// detail and disables the actions that depend on it.
        /// </summary>
        private void LimparSelecaoEDetalheFluxo()
        {
            _carregandoFluxo = true;
            try
            {
                dgvAprovacoes.ClearSelection();
                dgvAprovacoes.CurrentCell = null;
            }
            finally
            {
                _carregandoFluxo = false;
            }
            LimparDetalheFluxo();
            AtualizarAcoesFluxo();
        }

        /// <summary>
        /// Loads the detail of the selected row. With no row or no service, it clears the panel but
        /// still refreshes the actions and attachment reconciliation.
        /// </summary>
        private void CarregarDetalheFluxo()
        {
            AprovacaoItemFluxo item = ObterItemFluxoSelecionado();
            if (item == null || ServicoFluxo == null)
            {
                LimparDetalheFluxo();
                AtualizarAcoesFluxo();
                IniciarReconciliacaoAnexos();
                return;
            }

            try
            {
                // The detail is queried for the logged-in user and company. The `Pode*` flags used
                // by `AtualizarAcoesFluxo` are taken from it.
                _detalheFluxo = ServicoFluxo.ConsultarDetalheFluxo(
                    item.IdProcesso,
                    item.IdCiclo,
                    gv.GlobalVariables.idUsuarioLogado,
                    gv.GlobalVariables.id_empresaUsuarioLogado);
            }
            catch (Exception ex)
            {
                // On failure the detail is set to null and the error is shown. The code below then
                // shows only the revision description, and all detail-based buttons are disabled.
                _detalheFluxo = null;
                ErroHelper.Mostrar(ex, "Error al cargar el detalle de la aprobación");
            }

            // Order matters: the panel and the buttons both read `_detalheFluxo`, so it must be
            // set before them.
            ExibirDetalheFluxo(item);
            AtualizarAcoesFluxo();
            IniciarReconciliacaoAnexos();
        }

        /// <summary>
        /// Fills the detail panel. With no detail, it keeps only the row's revision description and
        /// leaves the reviewer and response boxes untouched.
        /// </summary>
        private void ExibirDetalheFluxo(AprovacaoItemFluxo item)
        {
            txtDetDescripcionRevision.Text = item.DescricaoRevisao;
            if (_detalheFluxo == null)
            {
                txtDetObservaciones.Text = string.Empty;
                txtDetHistorial.Text = string.Empty;
                LimparGridsDeDetalhe();
                AtualizarGridAnexos();
                return;
            }

            txtDetObservaciones.Text = MontarResumoDasRevisoes();
            txtDetHistorial.Text = MontarLinhaDoTempo();
            AtualizarGridsDeDetalheFluxo();
            // The response boxes are reset each time a detail loads, so text typed for one row
            // does not carry over to the next.
            txtObservacionRevisor.Text = string.Empty;
            txtRespuestaSolicitante.Text = string.Empty;
            AtualizarGridAnexos();
        }

        /// <summary>
        /// Builds the multi-line summary: revisions first, each followed by its remote name and
        /// hash when present, then groups with their responsibilities indented below. A revision
        /// line looks like "#2  B  —  &lt;state&gt;  [&lt;obsolete&gt;]".
        /// </summary>
        private string MontarResumoDasRevisoes()
        {
            List<string> linhas = new List<string>();
            foreach (AprovacaoRevisaoResumo rev in _detalheFluxo.Revisoes)
            {
                string obsoleta = rev.Obsoleta ? "  [" + LanguageManager.T("frmAprovacao_revision_obsoleta") + "]" : string.Empty;
                linhas.Add("#" + rev.NumeroCiclo + "  " + rev.Revisao + "  —  " + DescreverEstadoDaRevisao(rev.EstadoCiclo) + obsoleta);
                if (!string.IsNullOrEmpty(rev.NomeRemoto))
                    linhas.Add(RECUO_LINHA_DETALLE + rev.NomeRemoto);
                if (!string.IsNullOrEmpty(rev.HashSha256))
                    linhas.Add("      SHA-256: " + rev.HashSha256);
            }
            foreach (AprovacaoGrupoDetalhe grupo in _detalheFluxo.Grupos)
            {
                // The active level is appended only when the group has one, for example "<group>
                // —  <state>  (<level> 1)".
                linhas.Add(grupo.Nome + "  —  " + DescreverEstadoDoGrupo(grupo.Estado) +
                    (grupo.NivelAtivo.HasValue ? "  (" + RotuloDoNivel() + " " + grupo.NivelAtivo.Value + ")" : string.Empty));
                foreach (AprovacaoResponsabilidadeResumo resp in grupo.Responsabilidades)
                {
                    // Each responsibility line shows user, level and state, plus ": <decision
                    // text>" when a decision text exists.
                    linhas.Add(RECUO_LINHA_DETALLE + resp.Usuario + "  " + RotuloDoNivel() + " " + resp.Nivel +
                        "  —  " + DescreverEstadoDaResponsabilidade(resp.Estado) +
                        (string.IsNullOrEmpty(resp.TextoDecisao) ? string.Empty : ": " + resp.TextoDecisao));
                }
            }
            return string.Join(Environment.NewLine, linhas);
        }

        /// <summary>
        /// Maps an interaction type to its translated label. Unlisted types fall back to
        /// `AprovacaoTextos.De`.
        /// </summary>
        private string RotuloDaInteracao(TipoInteracaoAprovacao tipo)
        {
            switch (tipo)
            {
                case TipoInteracaoAprovacao.RemocaoGrupo:
                    return LanguageManager.T("frmAprovacao_interacao_remocao_grupo");
                case TipoInteracaoAprovacao.AdicaoGrupo:
                    return LanguageManager.T("frmAprovacao_interacao_adicao_grupo");
                case TipoInteracaoAprovacao.ReadicaoGrupo:
                    return LanguageManager.T("frmAprovacao_interacao_readicao_grupo");
                case TipoInteracaoAprovacao.NovaRevisao:
                    return LanguageManager.T("frmAprovacao_interacao_nueva_revision");
                case TipoInteracaoAprovacao.ArmazenamentoConfirmado:
                    return LanguageManager.T("frmAprovacao_interacao_almacenamiento_confirmado");
                case TipoInteracaoAprovacao.EnvioRevisao:
                    return LanguageManager.T("frmAprovacao_interacao_envio_revision");
                case TipoInteracaoAprovacao.Aprovacao:
                    return LanguageManager.T("frmAprovacao_interacao_aprobacion");
                case TipoInteracaoAprovacao.Observacao:
                    return LanguageManager.T("frmAprovacao_interacao_observacion");
                case TipoInteracaoAprovacao.InicioCorrecao:
                    return LanguageManager.T("frmAprovacao_interacao_inicio_correccion");
                case TipoInteracaoAprovacao.Resposta:
                    return LanguageManager.T("frmAprovacao_interacao_respuesta");
                case TipoInteracaoAprovacao.Cancelamento:
                    return LanguageManager.T("frmAprovacao_interacao_cancelamiento");
                case TipoInteracaoAprovacao.Substituicao:
                    return LanguageManager.T("frmAprovacao_interacao_sustitucion");
                case TipoInteracaoAprovacao.Liberacao:
                    return LanguageManager.T("frmAprovacao_interacao_liberacion");
                default:
                    return AprovacaoTextos.De(tipo);
            }
        }

        /// <summary>
        /// Builds one timeline line per interaction, in the order returned by the service. Each
        /// line holds the date, label, optional group, person, optional text and an attachment
        /// marker.
        /// </summary>
        private string MontarLinhaDoTempo()
        {
            List<string> linhas = new List<string>();
            foreach (AprovacaoInteracaoResumo inter in _detalheFluxo.Interacoes)
            {
                string grupo = string.IsNullOrEmpty(inter.NomeGrupo) ? string.Empty : "  [" + inter.NomeGrupo + "]";
                string anexos = MarcadorAdjuntosDaInteracao(inter);
                linhas.Add(inter.DataHora.ToString("g") + "  " + RotuloDaInteracao(inter.Tipo) + grupo +
                    "  —  " + inter.Responsavel + (string.IsNullOrEmpty(inter.Texto) ? string.Empty : ": " + inter.Texto) + anexos);
            }
            return string.Join(Environment.NewLine, linhas);
        }

        /// <summary>
        /// Only observation interactions get an attachment marker. The count is of linked
        /// attachments whose cycle matches the interaction's cycle, so it is counted per cycle, not
        /// per interaction.
        /// </summary>
        private string MarcadorAdjuntosDaInteracao(AprovacaoInteracaoResumo interacao)
        {
            if (interacao.Tipo != TipoInteracaoAprovacao.Observacao || _detalheFluxo == null)
                return string.Empty;

            int quantidade = 0;
            foreach (AprovacaoAnexoObservacao anexo in _detalheFluxo.Anexos)
            {
                if (anexo.Estado == EstadoAnexoObservacao.Vinculado &&
                    anexo.IdCiclo == interacao.IdCiclo)
                {
                    quantidade++;
                }
            }

            // Zero attachments gives no marker. Otherwise the translated format text receives the
            // count as its argument and is wrapped in brackets.
            return quantidade == 0
                ? string.Empty
                : "  [" + string.Format(
                    LanguageManager.T("frmAprovacao_anexo_marcador_historial"),
                    quantidade) + "]";
        }

        /// <summary>
        /// Empties the detail state and every detail control. The attachment grid is null-checked
        /// because it may not exist.
        /// </summary>
        private void LimparDetalheFluxo()
        {
            _detalheFluxo = null;
            txtDetDescripcionRevision.Text = string.Empty;
            txtDetObservaciones.Text = string.Empty;
            txtDetHistorial.Text = string.Empty;
            txtObservacionRevisor.Text = string.Empty;
            txtRespuestaSolicitante.Text = string.Empty;
            LimparGridsDeDetalhe();
            if (dgvAdjuntos != null)
                dgvAdjuntos.Rows.Clear();
        }

        /// <summary>
        /// Sets every action from the detail flags. `temItem` short-circuits each expression, so
        /// with no detail every action is disabled and `_detalheFluxo` is never dereferenced.
        /// </summary>
        private void AtualizarAcoesFluxo()
        {
            bool temItem = _detalheFluxo != null;
            btnVerArchivo.Enabled = temItem && _detalheFluxo.PodeBaixarRevisao;
            btnAprobar.Enabled = temItem && _detalheFluxo.PodeAprovar;
            btnRechazar.Enabled = temItem && _detalheFluxo.PodeObservar;
            AplicarBotao(btnIniciarCorrecao, temItem && _detalheFluxo.PodeIniciarCorrecao);
            AplicarBotao(btnEnviarCorreccion, temItem && _detalheFluxo.PodeEnviarParaRevisao);
            AplicarBotao(btnCancelarProceso, temItem && _detalheFluxo.PodeCancelar);
            AplicarBotao(btnSustituirAprobador, temItem && _detalheFluxo.PodeSubstituir);
            AplicarBotao(btnRecuperarPreparacion, temItem && _detalheFluxo.PodeRecuperarPreparacao);

            // One button serves both creation modes. When a new process is allowed, that mode wins
            // for both the caption and the click handler, which checks `PodeCriarNovoProcesso`
            // first.
            bool criarProcesso = temItem && _detalheFluxo.PodeCriarNovoProcesso;
            AplicarBotao(btnCrearNuevaRevision, criarProcesso || (temItem && _detalheFluxo.PodeCriarNovaRevisao));
            btnCrearNuevaRevision.Text = criarProcesso
                ? LanguageManager.T("frmAprovacao_btn_crear_nuevo_proceso")
                : LanguageManager.T("frmAprovacao_btn_crear_nueva_revision");

            bool mostrarObservador = temItem && _detalheFluxo.PodeObservar;
            // The requester response box appears only when sending for review is allowed and a
            // response is required.
            bool mostrarSolicitante = temItem && _detalheFluxo.PodeEnviarParaRevisao && _detalheFluxo.RespostaObrigatoria;
            AplicarCampo(txtObservacionRevisor, null, mostrarObservador);
            AplicarCampo(txtRespuestaSolicitante, null, mostrarSolicitante);
            AtualizarAbasDeRespuesta(mostrarObservador, mostrarSolicitante);
            AtualizarEstadoComandosAnexos();
        }

        /// <summary>
        /// Keeps the button visible and changes only whether it is enabled. A null button is
        /// ignored.
        /// </summary>
        private static void AplicarBotao(Button botao, bool habilitado)
        {
            if (botao == null)
                return;
            botao.Visible = true;
            botao.Enabled = habilitado;
        }

        /// <summary>
        /// Shows only the response tabs that apply, and hides the tab control when neither applies.
        /// </summary>
        private void AtualizarAbasDeRespuesta(bool mostrarEvaluador, bool mostrarSolicitante)
        {
            if (tabRespuestas == null)
                return;
            // Fast path: when the present pages already match, the tabs are not rebuilt, and only
            // visibility and the attachment panel height are refreshed.
            if (tabRespuestas.TabPages.Contains(tabPagRespuestaEvaluador) == mostrarEvaluador &&
                tabRespuestas.TabPages.Contains(tabPagRespuestaSolicitante) == mostrarSolicitante)
            {
                tabRespuestas.Visible = mostrarEvaluador || mostrarSolicitante;
                AjustarPainelAnexosAoEspacoLivre(tabRespuestas.Visible);
                return;
            }
            tabRespuestas.SuspendLayout();
            // Pages are re-added in a fixed order, evaluator before requester, between
            // `SuspendLayout` and `ResumeLayout` to avoid an intermediate layout.
            tabRespuestas.TabPages.Clear();
            if (mostrarEvaluador)
                tabRespuestas.TabPages.Add(tabPagRespuestaEvaluador);
            if (mostrarSolicitante)
                tabRespuestas.TabPages.Add(tabPagRespuestaSolicitante);
            tabRespuestas.ResumeLayout();
            tabRespuestas.Visible = mostrarEvaluador || mostrarSolicitante;
            AjustarPainelAnexosAoEspacoLivre(tabRespuestas.Visible);
        }

        /// <summary>
        /// Stretches the attachment panel down to the response tabs, or to the bottom of the detail
        /// panel when the tabs are hidden, leaving a 3-pixel gap.
        /// </summary>
        private void AjustarPainelAnexosAoEspacoLivre(bool respuestasVisiveis)
        {
            if (pnl_adjuntos == null || tabRespuestas == null || pnl_detalle == null)
                return;
            // Example: with `tabRespuestas.Top` = 400 and `pnl_adjuntos.Top` = 120, the height
            // becomes 277. A non-positive or unchanged height is skipped.
            int alturaLivre = (respuestasVisiveis ? tabRespuestas.Top : pnl_detalle.ClientSize.Height)
                - pnl_adjuntos.Top - 3;
            if (alturaLivre <= 0 || pnl_adjuntos.Height == alturaLivre)
                return;
            pnl_detalle.SuspendLayout();
            try { pnl_adjuntos.Height = alturaLivre; }
            finally { pnl_detalle.ResumeLayout(true); }
        }

        /// <summary>
        /// Shows and enables, or hides and disables, a field together with its optional label. Both
        /// callers here pass no label.
        /// </summary>
        private static void AplicarCampo(TextBox campo, Label rotulo, bool habilitado)
        {
            if (campo != null)
            {
                campo.Visible = habilitado;
                campo.Enabled = habilitado;
            }
            if (rotulo != null)
                rotulo.Visible = habilitado;
        }

        /// <summary>
        /// Approves the selected responsibility, using the reviewer box text as an optional
        /// comment. It does nothing unless the item, the detail and `PodeAprovar` all hold, and the
        /// user confirms.
        /// </summary>
        private void AprovarNoFluxoReal()
        {
            AprovacaoItemFluxo item = ObterItemFluxoSelecionado();
            if (item == null || _detalheFluxo == null || !_detalheFluxo.PodeAprovar)
                return;
            if (!Confirmar("frmAprovacao_confirma_aprobar"))
                return;

            AprovacaoResultado resultado = ServicoFluxo.AprovarResponsabilidade(
                item.IdResponsabilidade,
                gv.GlobalVariables.idUsuarioLogado,
                txtObservacionRevisor.Text.Trim());
            ExecutarERecarregar(resultado);
            // The post-commit compensation runs only when the result allows a reload.
            if (ResultadoPermiteRecarregar(resultado))
                DispararCompensacaoPosCommit();
        }

        /// <summary>
        /// Records an observation on the selected responsibility. The checks run in order:
        /// reconciliation in progress, blocked attachments, empty text, then confirmation. Any one
        /// of them stops the action.
        /// </summary>
        private void ObservarNoFluxoReal()
        {
            AprovacaoItemFluxo item = ObterItemFluxoSelecionado();
            if (item == null || _detalheFluxo == null || !_detalheFluxo.PodeObservar)
                return;
            if (ReconciliacaoAnexosEmCurso)
            {
                MostrarAvisoAnexo("frmAprovacao_anexo_consulta_no_disponible", null);
                return;
            }
            if (TemAnexosPendentesBloqueados)
            {
                MostrarAvisoBloqueioAnexos();
                return;
            }
            string observacao = txtObservacionRevisor.Text.Trim();
            if (observacao.Length == 0)
            {
                MessageBox.Show(LanguageManager.T("frmAprovacao_observacion_obligatoria"),
                    gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            if (!Confirmar("frmAprovacao_confirma_observar"))
                return;

            // The ids are copied before the call because the reload afterwards replaces the grid
            // rows and the selection.
            int idProcesso = item.IdProcesso;
            int idCicloOrigem = item.IdCiclo;
            int idSolicitante = item.IdSolicitante;
            // With pending attachments, the async path takes over and this method returns.
            // Compensation is not triggered here on that path.
            if (TemAnexosPendentes)
            {
                ObservarComAnexosAsync(item.IdResponsabilidade, idProcesso, idCicloOrigem, idSolicitante, observacao);
                return;
            }

            AprovacaoResultado resultado = ServicoFluxo.Observar(
                item.IdResponsabilidade,
                gv.GlobalVariables.idUsuarioLogado,
                observacao);
            ExecutarObservacaoERecarregar(resultado, idProcesso, idCicloOrigem, idSolicitante);
            if (ResultadoPermiteRecarregar(resultado))
                DispararCompensacaoPosCommit();
        }

        /// <summary>
        /// Starts a correction for the selected process with no confirmation. The origin cycle is
        /// kept so the helper can reload against it.
        /// </summary>
        private void btnIniciarCorrecao_Click(object sender, EventArgs e)
        {
            AprovacaoItemFluxo item = ObterItemFluxoSelecionado();
            if (item == null || _detalheFluxo == null || !_detalheFluxo.PodeIniciarCorrecao)
                return;

            int idProcesso = item.IdProcesso;
            int idCicloOrigem = item.IdCiclo;
            AprovacaoResultado resultado = ServicoFluxo.IniciarCorrecao(idProcesso, gv.GlobalVariables.idUsuarioLogado);
            ExecutarInicioCorrecaoERecarregar(resultado, idProcesso, idCicloOrigem);
        }

        /// <summary>
        /// Activates the prepared cycle with the requester's trimmed response. An empty response is
        /// allowed unless the detail marks it as required.
        /// </summary>
        private void btnEnviarCorreccion_Click(object sender, EventArgs e)
        {
            AprovacaoItemFluxo item = ObterItemFluxoSelecionado();
            if (item == null || _detalheFluxo == null || !_detalheFluxo.PodeEnviarParaRevisao)
                return;
            string resposta = txtRespuestaSolicitante.Text.Trim();
            if (_detalheFluxo.RespostaObrigatoria && resposta.Length == 0)
            {
                MessageBox.Show(LanguageManager.T("frmAprovacao_respuesta_obligatoria"),
                    gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            AprovacaoResultado resultado = ServicoFluxo.AtivarCicloPreparado(
                item.IdCiclo,
                gv.GlobalVariables.idUsuarioLogado,
                resposta);
            ExecutarERecarregar(resultado);
        }

        /// <summary>
        /// Cancels the selected process after asking for a justification. A null from
        /// `SolicitarTexto` is treated as the user backing out.
        /// </summary>
        private void btnCancelarProceso_Click(object sender, EventArgs e)
        {
            AprovacaoItemFluxo item = ObterItemFluxoSelecionado();
            if (item == null || _detalheFluxo == null || !_detalheFluxo.PodeCancelar)
                return;
            string justificativa = SolicitarTexto("frmAprovacao_justificativa_cancelamento");
            if (justificativa == null)
                return;

            AprovacaoResultado resultado = ServicoFluxo.Cancelar(item.IdProcesso, gv.GlobalVariables.idUsuarioLogado, justificativa);
            ExecutarERecarregar(resultado);
            if (ResultadoPermiteRecarregar(resultado))
                DispararCompensacaoPosCommit();
        }

        /// <summary>
        /// Replaces the approver of the selected responsibility. It needs a responsibility id above
        /// zero, a substitute id that parses as a positive integer, and a justification.
        /// </summary>
        private void btnSustituirAprobador_Click(object sender, EventArgs e)
        {
            AprovacaoItemFluxo item = ObterItemFluxoSelecionado();
            if (item == null || _detalheFluxo == null || !_detalheFluxo.PodeSubstituir)
                return;
            if (item.IdResponsabilidade <= 0)
            {
                MessageBox.Show(LanguageManager.T("frmAprovacao_seleccione_responsabilidad"),
                    gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            string entradaSubstituto = SolicitarTexto("frmAprovacao_id_sustituto");
            if (entradaSubstituto == null)
                return;
            int idSubstituto;
            if (!int.TryParse(entradaSubstituto, out idSubstituto) || idSubstituto <= 0)
            {
                MessageBox.Show(LanguageManager.T("frmAprovacao_id_sustituto_invalido"),
                    gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            string justificativa = SolicitarTexto("frmAprovacao_justificativa_sustitucion");
            if (justificativa == null)
                return;

            AprovacaoResultado resultado = ServicoFluxo.Substituir(
                item.IdResponsabilidade,
                idSubstituto,
                gv.GlobalVariables.idUsuarioLogado,
                justificativa);
            ExecutarERecarregar(resultado);
            if (ResultadoPermiteRecarregar(resultado))
                DispararCompensacaoPosCommit();
        }

        /// <summary>
        /// Creates either a new process or a new revision, depending on the detail flags. The
        /// method is `async void` because it is an event handler, and `_preparandoNovaRevisao`
        /// makes repeated clicks return while that flag is set.
        /// </summary>
        private async void btnCrearNuevaRevision_Click(object sender, EventArgs e)
        {
            if (_preparandoNovaRevisao)
                return;

            AprovacaoItemFluxo item = ObterItemFluxoSelecionado();
            if (item == null)
            {
                MessageBox.Show(LanguageManager.T("frmAprovacao_correccion_sin_seleccion"),
                    gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            if (_detalheFluxo == null)
                return;

            if (_detalheFluxo.PodeCriarNovoProcesso)
            {
                // The new-process dialog runs modally with the origin process id. The list is then
                // reloaded whatever the dialog's outcome.
                using (LANLENOR.Visual.frmAddArquivo form = new LANLENOR.Visual.frmAddArquivo())
                {
                    form.PrepararModoNovoProcesso(new AprovacaoNovoProcessoContexto
                    {
                        IdProcessoOrigem = item.IdProcesso
                    });
                    form.ShowDialog(this);
                }

                CarregarFluxoReal();
                return;
            }
            if (!_detalheFluxo.PodeCriarNovaRevisao)
                return;

            // The new-revision path is awaited, so the UI stays responsive while it runs.
            await AbrirNovaRevisaoFiltradaAsync(item);
        }
    }
}
