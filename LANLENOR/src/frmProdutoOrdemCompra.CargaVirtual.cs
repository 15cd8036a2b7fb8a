/*
 * Loads the product rows of one purchase order into a virtual-mode grid without blocking the form,
 * and handles the row editor used to add products to that order. A load request resets the grid,
 * raises a generation number under _lockCargaVirtual and starts at most one background worker. The
 * worker queries the database in pages, filters and formats each page off the UI thread, then
 * hands it to the UI thread with BeginInvoke, where results from an outdated generation or a
 * closed form are dropped. Clicking a grid row copies it into dgvInseriCodigo; the add button
 * validates, de-duplicates and inserts those rows, then reloads the grid.
 */
using LANLENOR.Class;
using LANLENOR.GetSetManagement;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace LANLENOR
{
    public partial class frmProdutoOrdemCompra : Form, IFormularioTraduzivel
    {
        /// <summary>
        /// Flattens one record into the object array stored per row in _cacheLinhasGrid. The array
        /// position of each value is its index inside the cached row, so inserting or reordering an
        /// entry moves every later value to a different index.
        /// </summary>
        private object[] MontarLinhaCacheProdutoOrdemCompra(GetSetGlobal item)
        {
            return new object[]
            {
                item.id_produto_ordem_compra,
                item.cp_id_codigo_produto,
                item.cp_codigo_produto_1,
                item.cp_codigo_produto_2,
                item.cp_codigo_produto_3,
                item.cp_codigo_produto_4,
                item.cp_codigo_produto_5,
                item.cp_nome_produto,
                item.poc_quantidade_produto,
                item.id_material_produto_fabricante,
                item.mp_nome,
                item.poc_comentario,
                item.poc_fk_id_fornecedor,
                item.for_razao_social,
                item.id_tipo_desenho,
                item.tide_nome,
                item.id_tipo_maquina,
                item.tima_nome,
                item.id_familia_produto,
                item.fprod_nome,
                item.id_familia_maquina,
                item.fmaq_nome,
                item.id_ordem_compra,
                item.oc_codigo,
                item.oc_status_percent,
                item.oc_local_entrega,
                item.oc_data_ordem_compra.HasValue ? item.oc_data_ordem_compra.Value.ToString("dd/MM/yyyy") : string.Empty,
                item.oc_data_recebimento.HasValue ? item.oc_data_recebimento.Value.ToString("dd/MM/yyyy") : string.Empty,
                item.oc_data_divulgacao_interna.HasValue ? item.oc_data_divulgacao_interna.Value.ToString("dd/MM/yyyy") : string.Empty,
                item.oc_data_entrega_cliente.HasValue ? item.oc_data_entrega_cliente.Value.ToString("dd/MM/yyyy") : string.Empty,
                item.oc_data_entrega_proveedor.HasValue ? item.oc_data_entrega_proveedor.Value.ToString("dd/MM/yyyy") : string.Empty,
                item.oc_status_ordem_compra,
                item.oc_comentario,
                item.oc_id_cliente,
                item.oc_id_login_password,
                item.oc_excluir,
                item.oc_ativo,
                item.cli_nome,
                item.cli_unidade,
                item.cli_id_client,
                item.poc_timestamp,
                item.poc_fk_id_ordem_compra,
                item.poc_fk_id_codigo_produto,
                item.poc_fk_id_material_produto_fabricante,
                item.poc_id_arquivo_geral,
                item.codigo_arquivo_geral,
                item.revisao_arquivo_geral,
                item.poc_id_arquivo_individual,
                item.poc_ativar_produto,
                item.poc_exluir_produto,
                item.poc_fk_id_company,
                item.poc_fk_id_login_password,
                item.id_arquivo,
                item.arquivo_codigo_arquivo,
                item.arquivo_nome_arquivo,
                item.arquivo_revisao,
                item.arquivo_data_revisao,
                item.arquivo_revisao_descricao,
                item.arquivo_comentario,
                item.arquivo_tamanho_arquivo,
                item.arquivo_timestamp,
                item.arquivo_peso_produto_kg,
                item.pessoa_email,
                item.pessoa_nome,
                item.pessoa_sobrenome,
                item.lp_fk_id_grupo_acesso,
                item.lp_fk_id_area_acesso,
                item.lp_fk_id_posto_acesso
            };
        }

        /// <summary>
        /// Entry point for an asynchronous reload. The grid, caches, progress bar and total are
        /// reset on the calling thread first, so even an invalid order id leaves an empty grid
        /// showing 0%.
        /// </summary>
        private void cargarVirtualProdutoOrdemCompra()
        {
            filtroAtual = txt_frmProdutoOrdemCompra_buscar.Text.Trim();
            _cacheLinhasGrid.Clear();
            _cacheCoresLinhas.Clear();
            dgvDatos.RowCount = 0;
            dgvDatos.Refresh();
            toolStripProgressBar.Value = 0;
            toolStripLabel.Text = "0%";
            tslTotalResultado.Text = LanguageManager.T("comum_total_prefijo") + "0";

            // Without a numeric order id nothing is queried and the grid stays empty.
            if (!int.TryParse(txtId.Text, out int idOC))
            {
                Console.WriteLine("cargarVirtualProdutoOrdemCompra: txtId sem OC valida; grid em idle.");
                return;
            }

            // BeginInvoke needs a window handle, so before the grid has one the load runs
            // synchronously through cargar with virtual mode off, and the saved virtual-mode flag
            // is restored afterwards.
            if (!dgvDatos.IsHandleCreated)
            {
                paginaAtual = 0;
                isLastPage = false;
                bool modoVirtualSalvo = _virtualModoAtivo;
                _virtualModoAtivo = false;
                dgvDatos.VirtualMode = false;
                cargar(idOC, filtroAtual);
                dgvDatos.VirtualMode = modoVirtualSalvo;
                _virtualModoAtivo = modoVirtualSalvo;
                toolStripProgressBar.Value = 100;
                toolStripLabel.Text = "100%";
                return;
            }

            // Each call raises the generation and overwrites the pending filter and id, so only
            // the latest request is kept and every batch or progress update from an earlier
            // request is recognised as stale. If a worker is already running, no second one
            // starts; the running worker picks up the new values when its current pass ends.
            bool iniciarWorker = false;
            lock (_lockCargaVirtual)
            {
                if (_formEncerradoVirtual)
                {
                    return;
                }
                _geracaoCargaVirtual++;
                _filtroPendenteVirtual = filtroAtual;
                _idOCPendenteVirtual = idOC;

                if (!_cargaVirtualEmAndamento)
                {
                    _cargaVirtualEmAndamento = true;
                    iniciarWorker = true;
                }
            }

            if (iniciarWorker)
            {
                // Fire-and-forget: the task result is discarded, and the worker catches its own
                // exceptions.
                _ = Task.Run(new Action(ExecutarCargaVirtualWorker));
            }
        }

        /// <summary>
        /// Repeats full loads until the generation it loaded is still the newest. Example: a call
        /// sets generation 1 and starts the worker; while it loads, a second call sets generation
        /// 2; the pass for 1 stops at its next batch check, the test below sees 1 != 2, and the
        /// loop reads generation 2 and loads again.
        /// </summary>
        private void ExecutarCargaVirtualWorker()
        {
            try
            {
                while (true)
                {
                    string filtro;
                    int idOC;
                    int geracao;

                    lock (_lockCargaVirtual)
                    {
                        filtro = _filtroPendenteVirtual;
                        idOC = _idOCPendenteVirtual;
                        geracao = _geracaoCargaVirtual;
                    }

                    // Returns early, without publishing further, once its generation is outdated
                    // or the form has closed.
                    ProcessarCargaCompletaAssincrona(filtro, idOC, geracao);

                    lock (_lockCargaVirtual)
                    {
                        // The check and the clearing of _cargaVirtualEmAndamento happen in one
                        // lock, so a concurrent request either still sees the flag set and has its
                        // newer generation caught by this test, or sees it cleared and starts a
                        // new worker.
                        if (_formEncerradoVirtual || geracao == _geracaoCargaVirtual)
                        {
                            _cargaVirtualEmAndamento = false;
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Clearing the flag lets a later request start a new worker; the request that was
                // pending when the exception happened is not retried.
                Console.WriteLine("Falha na carga assincrona do grid de produtos da ordem de compra: " + ex.Message);

                lock (_lockCargaVirtual)
                {
                    _cargaVirtualEmAndamento = false;
                }
            }
        }

        /// <summary>
        /// Runs one full paged load for a given generation. Progress is 5% after the count, 5–95%
        /// spread over the batches in proportion to the rows each returns, and 100% at the end.
        /// Example with 250 rows and a page size of 100: batch 1 reports 12 and 41, batch 2 reports
        /// 48 and 77, batch 3 (50 rows) reports 80 and 95, and the loop stops because 50 &lt; 100.
        /// </summary>
        private void ProcessarCargaCompletaAssincrona(string filtro, int idOC, int geracao)
        {
            // Caches ObterPosicaoRanking per access area, so each distinct area is queried at most
            // once per pass.
            var cachePorArea = new Dictionary<int, int>();
            var complexClass = new complexClass();

            // Total real do banco, base do percentual de progresso.
            int totalElementos = mclassTblProdutoOrdemCompraAsync.consultaGetSetGlobalCount(filtro, idOC);
            AtualizarProgressoCargaVirtual(5, geracao); // count concluido

            int bancoCarregados = 0;  // avanca a cada lote consultado
            int aplicadosUI = 0;      // conta so o que entra no cache da UI
            List<GetSetGlobal> lote;
            do
            {
                // Checked before every page query, so an outdated pass stops without issuing more
                // database queries.
                lock (_lockCargaVirtual)
                {
                    if (_formEncerradoVirtual || geracao != _geracaoCargaVirtual)
                        return; // encerra sem publicar nada
                }

                lote = mclassTblProdutoOrdemCompraAsync.consultaGetSetGlobal(
                    filtro, _pageSizeVirtual, bancoCarregados, idOC);
                // A null or empty page ends the loop; this also covers a total that is an exact
                // multiple of the page size.
                if (lote == null || lote.Count == 0) break;

                // Subfaixas dentro do 90% reservado aos lotes:
                // 20% preparo do lote, 80% apply na UI.
                double loteInicio = 5 + (90.0 * bancoCarregados
                    / Math.Max(1, totalElementos));
                // Math.Max(1, ...) avoids dividing by zero when the count is 0; if more rows
                // arrive than were counted, values can pass 95 and are capped at 100 by
                // AtualizarProgressoCargaVirtual.
                double loteFaixa = 90.0 * lote.Count / Math.Max(1, totalElementos);
                AtualizarProgressoCargaVirtual(
                    (int)(loteInicio + loteFaixa * 0.2), geracao); // lote consultado

                // Preparo (cor/visibilidade + montar linha) corre aqui em
                // background; so o AddRange/RowCount/Invalidate entram na UI.
                var linhasLote = new List<object[]>(lote.Count);
                var coresLote = new List<Color>(lote.Count);
                for (int i = 0; i < lote.Count; i++)
                {
                    var item = lote[i];
                    // posicaoGeralElemento is the row's index across all database rows, while
                    // aplicadosUI counts only rows already accepted for the grid; both go to
                    // getVisibilidadeLinhaDataGrid.
                    int posicaoGeralElemento = bancoCarregados + i;
                    int areaAcesso = item.lp_fk_id_area_acesso;
                    if (!cachePorArea.TryGetValue(areaAcesso, out int posicaoRanking))
                    {
                        posicaoRanking = mclassTblProdutoOrdemCompraAsync.ObterPosicaoRanking(areaAcesso);
                        cachePorArea[areaAcesso] = posicaoRanking;
                    }

                    GetSetGlobal dadosView = complexClass.getVisibilidadeLinhaDataGrid(
                        posicaoGeralElemento, posicaoRanking, item.poc_exluir_produto,
                        item.poc_ativar_produto, aplicadosUI, f_PosicaoMatrizLinhasDoGrid());

                    // Only rows with visibility 1 enter the cache; a hidden row adds no line or
                    // color and does not advance aplicadosUI.
                    if (dadosView.visibilidadeLinhaDataGrid == 1)
                    {
                        linhasLote.Add(MontarLinhaCacheProdutoOrdemCompra(item));
                        coresLote.Add(dadosView.statusLinhaColor);
                        aplicadosUI++; // so o que entra no grid conta pro proximo dadosView.index
                    }
                }

                // Called even when every row of the page was hidden; the UI then receives empty
                // lists and the row count does not change.
                AplicarPaginaVirtualNaUI(linhasLote, coresLote, geracao);
                AtualizarProgressoCargaVirtual(
                    (int)(loteInicio + loteFaixa), geracao); // apply concluido

                // Progresso baseado no que o banco entregou e nao no
                // que coube na UI.
                bancoCarregados += lote.Count;
            } while (lote.Count >= _pageSizeVirtual);

            AtualizarProgressoCargaVirtual(100, geracao); // termino real
        }

        /// <summary>
        /// Appends one prepared page to the row and color caches on the UI thread. Marshalling is
        /// skipped when the grid has no handle or is disposed, and the catch blocks cover a grid
        /// torn down between that check and BeginInvoke.
        /// </summary>
        private void AplicarPaginaVirtualNaUI(List<object[]> linhas, List<Color> cores, int geracao)
        {
            if (!dgvDatos.IsHandleCreated || dgvDatos.IsDisposed)
            {
                return;
            }

            try
            {
                dgvDatos.BeginInvoke((MethodInvoker)(() =>
                {
                    // Rechecked on the UI thread because a newer request may have cleared the
                    // caches after this page was queued; without it, old rows would be appended to
                    // the new list.
                    lock (_lockCargaVirtual)
                    {
                        if (_formEncerradoVirtual || geracao != _geracaoCargaVirtual)
                        {
                            return;
                        }
                    }

                    // Rows and colors are appended together, so index i in _cacheColoresLinhas
                    // still belongs to row i of _cacheLinhasGrid.
                    int indicePrimeiraLinhaNova = _cacheLinhasGrid.Count;
                    _cacheLinhasGrid.AddRange(linhas);
                    _cacheCoresLinhas.AddRange(cores);
                    // RowCount follows the cache size, and only the newly added indices are
                    // invalidated, so rows already drawn are not repainted.
                    dgvDatos.RowCount = _cacheLinhasGrid.Count;
                    for (int indiceLinha = indicePrimeiraLinhaNova; indiceLinha < dgvDatos.RowCount; indiceLinha++)
                    {
                        dgvDatos.InvalidateRow(indiceLinha);
                    }
                    tslTotalResultado.Text = LanguageManager.T("comum_total_prefijo") + _cacheLinhasGrid.Count;
                }));
            }
            catch (ObjectDisposedException ex)
            {
                Console.WriteLine("Apply de pagina virtual ignorado (objeto descartado): " + ex.Message);
            }
            catch (InvalidOperationException ex)
            {
                Console.WriteLine("Apply de pagina virtual ignorado (UI indisponivel): " + ex.Message);
            }
        }

        /// <summary>
        /// Reports a load percentage for one generation; the value is clamped to 0–100 before use.
        /// </summary>
        private void AtualizarProgressoCargaVirtual(int percentual, int geracao)
        {
            if (percentual < 0)
            {
                percentual = 0;
            }
            if (percentual > 100)
            {
                percentual = 100;
            }
            if (!this.IsHandleCreated || this.IsDisposed)
            {
                return;
            }

            try
            {
                this.BeginInvoke((MethodInvoker)(() =>
                {
                    // Stale updates are discarded so a cancelled pass cannot overwrite the
                    // progress of the newer one.
                    lock (_lockCargaVirtual)
                    {
                        if (_formEncerradoVirtual || geracao != _geracaoCargaVirtual)
                        {
                            return;
                        }
                    }

                    // The bar is assigned only when the value changes, while the label text is
                    // always refreshed.
                    if (toolStripProgressBar.Value != percentual)
                    {
                        toolStripProgressBar.Value = percentual;
                    }
                    toolStripLabel.Text = percentual + "%";
                }));
            }
            catch (ObjectDisposedException)
            {
            }
            catch (InvalidOperationException)
            {
            }
        }

        /// <summary>
        /// Marks the form as closed under the lock; the worker loop, the page loop and every queued
        /// UI callback test this flag and stop publishing.
        /// </summary>
        private void frmProdutoOrdemCompra_FormClosedVirtual(object sender, FormClosedEventArgs e)
        {
            lock (_lockCargaVirtual)
            {
                _formEncerradoVirtual = true;
            }
        }

        /// <summary>
        /// Copies the clicked row into dgvInseriCodigo as its only row and shows or hides the CRUD
        /// buttons according to the access area stored in that row.
        /// </summary>
        private void dgvDatos_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // Returns DBNull for a column the grid lacks or a null cell, so every position passed
            // to Rows.Add receives a value.
            object Safe(string col)
            {
                if (!dgvDatos.Columns.Contains(col)) return DBNull.Value;
                return dgvDatos.Rows[e.RowIndex].Cells[col].Value ?? DBNull.Value;
            }

            // Header clicks have RowIndex -1 and are ignored; Safe is only called after this
            // check.
            if (e.RowIndex < 0) return;

            // Cleared first so the editor grid never holds more than the last clicked row.
            dgvInseriCodigo.Rows.Clear();

            int posicaoMatriz_FormSistema_parteSistema = _posicaoMatrizParteSistemaProdutoOrdemCompra;

            int posicaoMatriz_Botao_visibilidadeDesenvolvedor = 1;

            int posicaoMatriz_Botao_visibilidade = 1;

            // Valores vindos do DataGrid.
            var valorColuna0 = Safe("id_produto_ordem_compra");
            var valorColuna1 = Safe("poc_fk_id_codigo_produto");
            var valorColuna2 = Safe("cp_codigo_produto_1");
            var valorColuna3 = Safe("cp_codigo_produto_2");
            var valorColuna4 = Safe("cp_codigo_produto_3");
            var valorColuna5 = Safe("cp_codigo_produto_4");
            var valorColuna6 = Safe("cp_codigo_produto_5");

            var valorColuna7 = Safe("poc_quantidade_produto");
            var valorColuna8 = dgvDatos.Columns.Contains("tipoNovoRepetido") ? Safe("tipoNovoRepetido") : DBNull.Value;
            var valorColuna9 = Safe("poc_fk_id_material_produto_fabricante");
            var valorColuna10 = Safe("mp_nome");
            var valorColuna11 = Safe("poc_fk_id_fornecedor");
            var valorColuna12 = Safe("for_razao_social");

            var valorColuna13 = Safe("poc_id_arquivo_geral");
            var valorColuna14 = Safe("codigo_arquivo_geral");
            var valorColuna15 = Safe("revisao_arquivo_geral");

            var valorColuna16 = Safe("id_tipo_desenho");
            var valorColuna17 = Safe("tide_nome");
            var valorColuna18 = Safe("poc_id_arquivo_individual");
            var valorColuna19 = Safe("arquivo_codigo_arquivo");
            var valorColuna20 = Safe("arquivo_nome_arquivo");
            var valorColuna21 = Safe("arquivo_revisao");

            var valorColuna22 = Safe("arquivo_data_revisao");
            var valorColuna23 = Safe("arquivo_revisao_descricao");
            var valorColuna24 = Safe("arquivo_comentario");
            var valorColuna25 = Safe("arquivo_tamanho_arquivo");
            var valorColuna26 = Safe("arquivo_timestamp");
            var valorColuna27 = Safe("arquivo_peso_produto_kg");

            var valorColuna28 = Safe("lp_fk_id_grupo_acesso");
            var valorColuna29 = Safe("lp_fk_id_area_acesso");
            var valorColuna30 = Safe("lp_fk_id_posto_acesso");

            // Insere como nova linha com valores diretamente.
            dgvInseriCodigo.Rows.Add(
                valorColuna0,
                valorColuna1,
                valorColuna2,
                valorColuna3,
                valorColuna4,
                valorColuna5,
                valorColuna6,
                valorColuna7,
                valorColuna8,
                valorColuna9,
                valorColuna10,
                valorColuna11,
                valorColuna12,
                valorColuna13,
                valorColuna14,
                valorColuna15,
                valorColuna16,
                valorColuna17,
                valorColuna18,
                valorColuna19,
                valorColuna20,
                valorColuna21,
                valorColuna22,
                valorColuna23,
                valorColuna24,
                valorColuna25,
                valorColuna26,
                valorColuna27,
                valorColuna28,
                valorColuna29,
                valorColuna30
            );

            DataGridViewRow row = dgvDatos.Rows[e.RowIndex];

            int valorColunaTemp_posicaoMatriz_lp_fk_id_area_acesso = 0;

            // The area stays 0 when the cell is empty or its text is not an integer.
            if (row.Cells["lp_fk_id_area_acesso"]?.Value != null)
            {
                _ = Int32.TryParse(row.Cells["lp_fk_id_area_acesso"].Value.ToString(), out valorColunaTemp_posicaoMatriz_lp_fk_id_area_acesso);
            }

            complexClass var_cx_tbl = new complexClass();

            // Button visibility depends on the form's matrix position, the two fixed flags set to
            // 1 above, and the row's access area.
            GetSetGlobal retornoGSG = var_cx_tbl.getVisibilidadeBotoesCRUDSistema(posicaoMatriz_FormSistema_parteSistema, posicaoMatriz_Botao_visibilidadeDesenvolvedor, posicaoMatriz_Botao_visibilidade, valorColunaTemp_posicaoMatriz_lp_fk_id_area_acesso);

            tsbAdicinar.Visible = retornoGSG.visibilidadeTSBbAdicinar;
            tsbAlterar.Visible = retornoGSG.visibilidadeTSBAlterar;
            tsbExcluir.Visible = retornoGSG.visibilidadeTSBExcluir;
            tsbExcluirPerm.Visible = retornoGSG.visibilidadeTSBExcluirPerm;
            tsbRecuperarExcluido.Visible = retornoGSG.visibilidadeTSBRecuperarExcluido;
        }

        /// <summary>
        /// After a Yes/No confirmation that defaults to No, each non-new row of dgvInseriCodigo is
        /// inserted if it has an order (row id or a positive id in txtId), a product id and an
        /// individual file id, and is not already stored. Rows that fail a check fall through to
        /// the warning below; the grid is reloaded once after all rows.
        /// </summary>
        private void tsbAdicinar_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show(LanguageManager.T(""), LanguageManager.T("mb_8141713512"),
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Question,
                MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                var complexClass = new complexClass();

                foreach (DataGridViewRow row in dgvInseriCodigo.Rows)
                {
                    Console.WriteLine("------------> Iterando sobre as linhas do DataGridView");
                    if (!row.IsNewRow)
                    {
                        if (Convert.ToString(row.Cells["idProdutoOrdemCompra"].Value) != "" || TemOrdemCompraNaTela())
                        {
                            if (Convert.ToString(row.Cells["idCodigoProduto"].Value) != "")
                            {
                                if (Convert.ToString(row.Cells["idArquivoIndividual"].Value) != "")
                                {
                                    try
                                    {
                                        // Fills elementList from txtId and the current editor row;
                                        // here only its order id is used, the other inserted
                                        // values are read from the looped row.
                                        carregarDadosFormularioParaVariavelElementList();

                                        // Capturando os valores da linha para verificar duplicados
                                        int poc_fk_id_ordem_compra = elementList.poc_fk_id_ordem_compra;
                                        // Convert.ToInt32 throws on non-numeric text; that
                                        // exception is handled by the catch below and the loop
                                        // moves to the next row.
                                        int poc_fk_id_codigo_produto = Convert.ToInt32(row.Cells["idCodigoProduto"].Value);
                                        int poc_id_arquivo_individual = Convert.ToInt32(row.Cells["idArquivoIndividual"].Value);
                                        int poc_fk_id_company = gv.GlobalVariables.id_empresaUsuarioLogado;

                                        // Log para verificar valores
                                        Console.WriteLine($"Linha {row.Index + 1}: OrdemCompra={poc_fk_id_ordem_compra}, CodigoProduto={poc_fk_id_codigo_produto}, ArquivoIndividual={poc_id_arquivo_individual}");

                                        // Verificação de duplicados
                                        bool resultadoFiltroExisteEntidade =
                                        complexClass.verificaExistencia(
                                            "produto_ordem_compra",
                                            complexClass.Utilitarios.CriarFiltroEntidadeDinamico(new List<(string, string, object)>
                                            {
                                                ("poc_fk_id_ordem_compra", "=", poc_fk_id_ordem_compra),
                                                ("poc_fk_id_codigo_produto", "=", poc_fk_id_codigo_produto),
                                                ("poc_id_arquivo_individual", "=", poc_id_arquivo_individual),
                                                ("poc_fk_id_company", "=", poc_fk_id_company)
                                            })
                                        );

                                        Console.WriteLine($"resultadoFiltroExisteEntidade: {resultadoFiltroExisteEntidade.ToString()}");
                                        Console.WriteLine($"poc_fk_id_ordem_compra = {elementList.poc_fk_id_ordem_compra}");
                                        Console.WriteLine($"poc_fk_id_codigo_produto != {elementList.poc_fk_id_codigo_produto}");
                                        Console.WriteLine($"poc_id_arquivo_individual = {elementList.poc_id_arquivo_individual}");
                                        Console.WriteLine($"poc_fk_id_company = {gv.GlobalVariables.id_empresaUsuarioLogado}");

                                        if (resultadoFiltroExisteEntidade)
                                        {
                                            Console.WriteLine($"Linha {row.Index + 1}: Dados duplicados encontrados.");

                                            // Se já existe, exibe a mensagem de erro
                                            MessageBox.Show($"A linha {row.Index + 1} contém dados que já existem na base de dados. Linha ignorada.",
                                                LanguageManager.T("mb_fd31153a9a"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                        }
                                        else
                                        {
                                            Console.WriteLine($"Linha {row.Index + 1}: Dados não duplicados. Preparando para inserção...");

                                            // Caso não seja duplicado, continua para a inserção
                                            bool resultadoInsercaoEntidadeDinamica =
                                            complexClass.InserirEntidadeDinamica(
                                                "produto_ordem_compra",
                                                complexClass.Utilitarios.CriarValoresInsercao(
                                                    ("poc_fk_id_ordem_compra", poc_fk_id_ordem_compra),
                                                    ("poc_fk_id_codigo_produto", poc_fk_id_codigo_produto),
                                                    ("poc_fk_id_material_produto_fabricante", row.Cells["idMaterialInterno"].Value != null ? (object)Convert.ToInt32(row.Cells["idMaterialInterno"].Value) : DBNull.Value),
                                                    ("poc_fk_id_fornecedor", row.Cells["idFornecedor"].Value != null && !string.IsNullOrWhiteSpace(row.Cells["idFornecedor"].Value.ToString()) ? (object)Convert.ToInt32(row.Cells["idFornecedor"].Value) : DBNull.Value),
                                                    ("poc_quantidade_produto", row.Cells["quantidadeProduto"].Value != null ? (object)Convert.ToInt32(row.Cells["quantidadeProduto"].Value) : DBNull.Value),
                                                    ("poc_comentario", ""),
                                                    ("poc_id_arquivo_geral", row.Cells["idArquivoGeral"].Value != null ? (object)Convert.ToInt32(row.Cells["idArquivoGeral"].Value) : DBNull.Value),
                                                    ("poc_id_arquivo_individual", poc_id_arquivo_individual),
                                                    ("poc_ativar_produto", 1),
                                                    ("poc_exluir_produto", 0),
                                                    ("poc_fk_id_login_password", gv.GlobalVariables.idUsuarioLogado),
                                                    ("poc_fk_id_company", poc_fk_id_company)
                                                )
                                            );

                                            if (resultadoInsercaoEntidadeDinamica)
                                            {
                                                Console.WriteLine($"Linha {row.Index + 1}: Inserção realizada com sucesso.");
                                            }
                                            else
                                            {
                                                Console.WriteLine($"Linha {row.Index + 1}: Falha na inserção.");
                                                MessageBox.Show($"Ocorreu um erro ao salvar a linha {row.Index + 1}. Por favor, tente novamente.",
                                                    LanguageManager.T(""), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                            }
                                        }
                                        // Skips the incomplete-row warning below, whether the row
                                        // was a duplicate, was inserted or failed to insert.
                                        continue;
                                    }
                                    catch (Exception ex)
                                    {
                                        Console.WriteLine($"Erro ao processar a linha {row.Index + 1}: {ex.Message}");
                                        ErroHelper.Mostrar(ex, "frmProdutoOrdemCompra.tsbAdicinar_Click");
                                        continue;
                                    }
                                }
                            }
                        }
                    }
                    // Reached by the new-row placeholder and by every row missing an order,
                    // product id or individual file id.
                    Console.WriteLine($"Linha {row.Index + 1}: Dados insuficientes ou inválidos. Ignorada.");
                    // So avisa quando a linha tem algo preenchido; linha totalmente
                    // vazia continua sendo ignorada em silencio.
                    if (!row.IsNewRow && LinhaDeInsercaoTemDados(row))
                    {
                        MessageBox.Show(string.Format(LANLENOR.Class.LanguageManager.T("frmProdutoOrdemCompra_msg_linha_incompleta"), row.Index + 1), LanguageManager.T("mb_fd31153a9a"),
                            MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
                // Goes through the virtual load when _modoAssincrono is set, otherwise through the
                // synchronous reload.
                AtualizarDataGridView();
            }
        }

        /// <summary>
        /// Reads one editor row into elementList; a null or non-integer cell becomes 0. The
        /// idProdutoOrdemCompra cell is stored as the order foreign key.
        /// </summary>
        private void carregarDadosDaLinhaParaElementList(DataGridViewRow row)
        {
            elementList.poc_fk_id_ordem_compra = int.TryParse(row.Cells["idProdutoOrdemCompra"].Value?.ToString(), out var temp_id) ? temp_id : 0;
            elementList.poc_fk_id_codigo_produto = int.TryParse(row.Cells["idCodigoProduto"].Value?.ToString(), out temp_id) ? temp_id : 0;
            elementList.poc_fk_id_material_produto_fabricante = int.TryParse(row.Cells["idMaterialInterno"].Value?.ToString(), out temp_id) ? temp_id : 0;
            elementList.poc_fk_id_fornecedor = int.TryParse(row.Cells["idFornecedor"].Value?.ToString(), out temp_id) ? temp_id : 0;
            elementList.poc_quantidade_produto = int.TryParse(row.Cells["quantidadeProduto"].Value?.ToString(), out temp_id) ? temp_id : 0;
            elementList.poc_comentario = row.Cells["comentario"]?.Value?.ToString();
            elementList.poc_id_arquivo_geral = int.TryParse(row.Cells["idArquivoGeral"].Value?.ToString(), out temp_id) ? temp_id : 0;
            elementList.poc_id_arquivo_individual = int.TryParse(row.Cells["idArquivoIndividual"].Value?.ToString(), out temp_id) ? temp_id : 0;
        }

        /// <summary>
        /// The synchronous path resets paging to the first page, clears the rows and reloads with
        /// the search text; a non-numeric txtId skips the load and leaves the grid empty.
        /// </summary>
        private void AtualizarDataGridView(string tabela_coluna = "", string valor = "")
        {
            if (_modoAssincrono)
            {
                cargarVirtualProdutoOrdemCompra();
                return;
            }

            paginaAtual = 0;
            isLastPage = false;
            dgvDatos.Rows.Clear();
            dgvDatos.Refresh();
            string filtro = txt_frmProdutoOrdemCompra_buscar.Text.Trim();
            if (int.TryParse(txtId.Text, out int idOC))
                cargar(idOC, filtro);
            else
                Console.WriteLine("Erro: O valor inserido não é um número válido.");
            // The total is taken from the grid's row count after cargar has filled it.
            tslTotalResultado.Text = LanguageManager.T("comum_total_prefijo") + dgvDatos.Rows.Count;
        }

        /// <summary>
        /// Copies the order id from txtId and the ids from the editor's current row into
        /// elementList, each falling back to 0 when missing or not an integer.
        /// </summary>
        private void carregarDadosFormularioParaVariavelElementList()
        {
            // Preenchendo atributos principais com valores de controles de texto
            elementList.poc_fk_id_ordem_compra = int.TryParse(txtId.Text, out var temp_id) ? temp_id : 0;
            elementList.id_produto_ordem_compra = int.TryParse(dgvInseriCodigo.CurrentRow?.Cells["idProdutoOrdemCompra"]?.Value?.ToString(), out temp_id) ? temp_id : 0;
            // Convert.ToInt32 turns a null quantity into 0 but throws on text that is not a
            // number.
            elementList.poc_quantidade_produto = Convert.ToInt32(dgvInseriCodigo.CurrentRow?.Cells["quantidadeProduto"]?.Value);
            elementList.poc_fk_id_codigo_produto = int.TryParse(dgvInseriCodigo.CurrentRow?.Cells["idCodigoProduto"]?.Value?.ToString(), out temp_id) ? temp_id : 0;
            elementList.poc_fk_id_material_produto_fabricante = int.TryParse(dgvInseriCodigo.CurrentRow?.Cells["idMaterialInterno"]?.Value?.ToString(), out temp_id) ? temp_id : 0;
            elementList.poc_fk_id_fornecedor = int.TryParse(dgvInseriCodigo.CurrentRow?.Cells["idFornecedor"]?.Value?.ToString(), out temp_id) ? temp_id : 0;
            elementList.poc_id_arquivo_individual = int.TryParse(dgvInseriCodigo.CurrentRow?.Cells["idArquivoIndividual"]?.Value?.ToString(), out temp_id) ? temp_id : 0;
            // A blank comment is stored as an empty string, never null.
            elementList.poc_comentario = !string.IsNullOrWhiteSpace(txtComentario.Text) ? txtComentario.Text : string.Empty;

            Console.WriteLine("elementList.poc_quantidade_produto: " + elementList.poc_quantidade_produto.ToString());
        }

        /// <summary>
        /// Resets the client name, comment and client id; the editor grid and loaded rows are left
        /// untouched.
        /// </summary>
        private void LimpiarDatos()
        {
            txtNomeCliente.Text = "";
            txtComentario.Text = "";
            elementList.oc_id_cliente = 0;
        }

        private void tsbSair_Click(object sender, EventArgs e)
        {
            Close(); // Fecha o formulário atual
        }

        /// <summary>
        /// Performs the same reset of client name, comment and client id.
        /// </summary>
        private void limpaTodosCampos()
        {

            txtNomeCliente.Text = "";
            txtComentario.Text = "";

            // Também limpa os dados relacionados ao cliente
            elementList.oc_id_cliente = 0;
        }

        private void tsbClearUpload_Click(object sender, EventArgs e)
        {
            limpaTodosCampos();
        }

        /// <summary>
        /// True only when txtId holds an integer greater than 0.
        /// </summary>
        private bool TemOrdemCompraNaTela()
        {
            return int.TryParse(txtId.Text, out int idOrdemCompra) && idOrdemCompra > 0;
        }

        /// <summary>
        /// Linha de insercao com pelo menos um campo preenchido. Usado pra
        /// decidir se a mensagem de erro aparece: linha toda vazia continua
        /// sendo ignorada em silencio, linha parcialmente preenchida avisa.
        /// </summary>
        private bool LinhaDeInsercaoTemDados(DataGridViewRow row)
        {
            // Only these five columns count as data; a row whose only value is
            // idProdutoOrdemCompra is still ignored without a warning.
            string[] colunas = {
                "idCodigoProduto",
                "idArquivoIndividual",
                "quantidadeProduto",
                "idMaterialInterno",
                "idFornecedor"
            };
            foreach (string coluna in colunas)
            {
                var valor = Convert.ToString(row.Cells[coluna].Value);
                if (!string.IsNullOrWhiteSpace(valor)) return true;
            }
            return false;
        }
    }
}
