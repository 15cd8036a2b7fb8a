/*
 * Runs the toolbar and grid commands of the product-per-purchase-order form: it edits rows of
 * produto_ordem_compra, hides (soft deletes) them, restores them, deletes them permanently, and
 * also handles lookups and paging. Each write command first copies the form into the shared
 * elementList with carregarDadosFormularioParaVariavelElementList. It then checks that data, asks
 * for confirmation with No as the default button, and sends a filtered statement through
 * complexClass that always includes poc_fk_id_company, so only rows of the logged-in user's
 * company can change. After a successful write the list is reloaded with AtualizarDataGridView("",
 * "") and form fields are cleared. Lookup dialogs opened from dgvInseriCodigo write their
 * selection back into the clicked row, while the search box, the scroll handler and txtId decide
 * when dgvDatos is reloaded.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using MySql.Data.MySqlClient;
using Npgsql;
using System.Runtime.InteropServices;
using OfficeOpenXml;
using LANLENOR.GetSetManagement;
using LANLENOR.Class;
using LANLENOR.Visual;

namespace LANLENOR
{
    public partial class frmProdutoOrdemCompra : Form, IFormularioTraduzivel
    {
        /// <summary>
        /// Saves edits to an existing product row. The steps run in a fixed order: gather the form
        /// data, validate it, confirm, check for duplicates, then update. Any failure stops the
        /// process with a message, and nothing is written.
        /// </summary>
        private void tsbAlterar_Click(object sender, EventArgs e)
        {
            // Only when the entry grid has rows, the selection is reset to the first row and its
            // first cell. This happens before the form data is gathered into elementList.
            if (dgvInseriCodigo.Rows.Count > 0)
            {
                dgvInseriCodigo.ClearSelection();

                // Selecionar a primeira linha (índice 0)
                dgvInseriCodigo.Rows[0].Selected = true;

                // Definir o foco na primeira célula visível
                dgvInseriCodigo.CurrentCell = dgvInseriCodigo.Rows[0].Cells[0];
            }

            // elementList must be filled before validaDados and every filter below, because they
            // all read from it.
            carregarDadosFormularioParaVariavelElementList();

            // A failed validation has already shown its own message, so the handler simply
            // returns.
            if (!validaDados())
                return;

            // Button2 makes No the default, so pressing Enter cancels the edit.
            if (MessageBox.Show(LanguageManager.T("mb_6682612c56"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                // One complexClass instance serves both the duplicate count and the update.
                complexClass varCampos = new complexClass();

                // Counts other rows of the same company with the same order, product code, file,
                // quantity and material. The "!=" on id_produto_ordem_compra excludes the row
                // being edited, so saving a row without changes still counts 0.
                int verificaUnicidade = varCampos.contaExistencia(
    "produto_ordem_compra",
    complexClass.Utilitarios.CriarFiltroEntidadeDinamico(new List<(string, string, object)>
    {
        ("poc_fk_id_ordem_compra", "=", elementList.poc_fk_id_ordem_compra),
        ("poc_fk_id_codigo_produto", "=", elementList.poc_fk_id_codigo_produto),
        ("poc_id_arquivo_individual", "=", elementList.poc_id_arquivo_individual),
        ("poc_quantidade_produto", "=", elementList.poc_quantidade_produto),
        ("poc_fk_id_material_produto_fabricante", "=", elementList.poc_fk_id_material_produto_fabricante),
        ("id_produto_ordem_compra", "!=", elementList.id_produto_ordem_compra),
        ("poc_fk_id_company", "=", gv.GlobalVariables.id_empresaUsuarioLogado)
    })
);
                // These console lines only trace the ids used in the duplicate check. They do not
                // affect the result.
                Console.WriteLine($"poc_fk_id_ordem_compra = {elementList.poc_fk_id_ordem_compra}");
                Console.WriteLine($"poc_fk_id_codigo_produto != {elementList.poc_fk_id_codigo_produto}");
                Console.WriteLine($"poc_id_arquivo_individual = {elementList.poc_id_arquivo_individual}");
                
                Console.WriteLine($"poc_fk_id_company = {gv.GlobalVariables.id_empresaUsuarioLogado}");


                // The update runs only when no other row matches. Any count above zero shows the
                // information message instead.
                if (verificaUnicidade == 0)
                {
                    // Each id and the quantity are written as DBNull when they are zero or
                    // negative, and a blank or whitespace comment becomes DBNull. For example,
                    // quantity 0 is stored as NULL, not 0. The row is always set to active (1) and
                    // not excluded (0), so saving also brings back a soft-deleted row. The filter
                    // limits the change to this id within the user's company.
                    if (varCampos.AtualizarEntidadeDinamica(
    "produto_ordem_compra",
    complexClass.Utilitarios.CriarValoresAtualizacao(
        ("poc_fk_id_codigo_produto", elementList.poc_fk_id_codigo_produto > 0 ? (object)elementList.poc_fk_id_codigo_produto : DBNull.Value),
        ("poc_fk_id_fornecedor", elementList.poc_fk_id_fornecedor > 0 ? (object)elementList.poc_fk_id_fornecedor : DBNull.Value),
        ("poc_fk_id_material_produto_fabricante", elementList.poc_fk_id_material_produto_fabricante > 0 ? (object)elementList.poc_fk_id_material_produto_fabricante : DBNull.Value),
        ("poc_quantidade_produto", elementList.poc_quantidade_produto > 0 ? (object)elementList.poc_quantidade_produto : DBNull.Value),
        ("poc_comentario", string.IsNullOrWhiteSpace(elementList.poc_comentario) ? DBNull.Value : (object)elementList.poc_comentario),
        ("poc_id_arquivo_individual", elementList.poc_id_arquivo_individual > 0 ? (object)elementList.poc_id_arquivo_individual : DBNull.Value),
        ("poc_ativar_produto", (object)1),
        ("poc_exluir_produto", (object)0)),
    complexClass.Utilitarios.CriarFiltroUpdateEntidadeDinamico(new List<(string, string, object)>
    {
        ("id_produto_ordem_compra", "=", elementList.id_produto_ordem_compra),
        ("poc_fk_id_company", "=", gv.GlobalVariables.id_empresaUsuarioLogado)
    })))
                    {
                        // The grid reload and field clearing happen only when
                        // AtualizarEntidadeDinamica reports success.
                        AtualizarDataGridView("", "");
                        limpaTodosCampos();
                    }
                    else
                        MessageBox.Show(LanguageManager.T("mb_5be1fdaa79"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                    MessageBox.Show(LanguageManager.T("mb_85129bf3ee"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Soft-deletes the current row by setting poc_exluir_produto to 1 instead of removing it.
        /// tsbRecuperarExcluido_Click can undo this.
        /// </summary>
        private void tsbExcluir_Click(object sender, EventArgs e)
        {
            // Fills elementList and validates it, the same first steps used by the edit command.
            carregarDadosFormularioParaVariavelElementList();

            if (!validaDados())
                return;

            if (MessageBox.Show(LanguageManager.T(""), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                complexClass varCampos = new complexClass();
                // OcultarEntidadeDinamica is given only the flag column to change, and a filter on
                // this row's id and the user's company.
                if (varCampos.OcultarEntidadeDinamica(
    "produto_ordem_compra",
    complexClass.Utilitarios.CriarValoresAtualizacao(
        ("poc_exluir_produto", (object)1)),
    complexClass.Utilitarios.CriarFiltroUpdateEntidadeDinamico(new List<(string, string, object)>
    {
        ("id_produto_ordem_compra", "=", elementList.id_produto_ordem_compra),
        ("poc_fk_id_company", "=", gv.GlobalVariables.id_empresaUsuarioLogado)
    }))
                )
                {
                    // On success the list is reloaded and the fields are cleared. Otherwise an
                    // error message is shown.
                    AtualizarDataGridView("", "");
                    limpaTodosCampos();
                }
                else
                    MessageBox.Show(LanguageManager.T(""), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Rejects the data only when both the order id and the row id are zero or negative. For
        /// example, order 5 with row id 0 passes, order 0 with row id 0 fails. The commands that
        /// need a real row check id_produto_ordem_compra again on their own.
        /// </summary>
        private bool validaDados()
        {
            Console.WriteLine("elementList.poc_fk_id_ordem_compra: " + elementList.poc_fk_id_ordem_compra + " elementList.id_produto_ordem_compra: " + elementList.id_produto_ordem_compra);
            // Because of the &&, a positive value in either field is enough to pass.
            if (elementList.poc_fk_id_ordem_compra <= 0 && elementList.id_produto_ordem_compra <= 0)
            {
                MessageBox.Show(LanguageManager.T(""), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return false;
            }

            return true;
        }
        /// <summary>
        /// Clears only the client name box, unlike limpaTodosCampos, which the other commands call.
        /// </summary>
        public void limparDatos()
        {
            txtNomeCliente.Text = "";
        }
        /// <summary>
        /// Deletes a row for good, but only when it has no internal links. Links are checked once
        /// before asking the user, and again inside the delete call itself.
        /// </summary>
        private void tsbExcluirPerm_Click(object sender, EventArgs e)
        {
            carregarDadosFormularioParaVariavelElementList();

            if (!validaDados())
                return;

            // validaDados can pass with only an order id, so this adds the row id check that a
            // permanent delete needs.
            if (elementList.id_produto_ordem_compra <= 0)
            {
                MessageBox.Show(LanguageManager.T(""), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            complexClass varCampos = new complexClass();
            // Looks up links to this row using the form's link map
            // (_mapaVinculosInternosProdutoOrdemCompra).
            ResultadoConsultaVinculos consultaVinculos = varCampos.consultarVinculosInternos(
                _mapaVinculosInternosProdutoOrdemCompra,
                elementList.id_produto_ordem_compra);
            // Any status other than Sucesso means the lookup itself failed. The delete is refused
            // instead of being attempted without knowing the links.
            if (consultaVinculos.Status != StatusConsultaVinculos.Sucesso)
            {
                MessageBox.Show(
                    LanguageManager.T("mb_306fe1cd4b"),
                    gv.GlobalVariables.g_TextoGeralMensagem,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                return;
            }

            // When links exist, they are formatted into the warning message and the delete stops
            // before any confirmation is asked.
            if (consultaVinculos.Vinculos.Count > 0)
            {
                MessageBox.Show(
                    LanguageManager.T("mb_69cbd368cc") + LanguageManager.T("") + complexClass.FormatarListaVinculos(consultaVinculos.Vinculos),
                    gv.GlobalVariables.g_TextoGeralMensagem,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                
                return;
            }

            // Confirmation comes only after both link checks pass, and No is the default button.
            if (MessageBox.Show(LanguageManager.T("mb_2c7411520b"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                // The delete call receives the same link map and id. It can still report
                // BloqueadoPorVinculos if a link appeared after the first check.
                ResultadoExclusaoPermanente resultadoExclusao = varCampos.ExcluirEntidadeDinamicaComGuardaVinculos(
                    "produto_ordem_compra",
                    new List<(string, string, object)>
                    {
                        ("id_produto_ordem_compra", "=", elementList.id_produto_ordem_compra),
                        ("poc_fk_id_company", "=", gv.GlobalVariables.id_empresaUsuarioLogado)
                    },
                    _mapaVinculosInternosProdutoOrdemCompra,
                    elementList.id_produto_ordem_compra);

                // The warning lists the blocking links when the result includes them, or shows a
                // generic blocked message when the list is empty.
                if (resultadoExclusao.Status == StatusExclusaoPermanente.BloqueadoPorVinculos)
                {
                    MessageBox.Show(
                        resultadoExclusao.Vinculos.Count > 0
                            ? LanguageManager.T("mb_7110f0372c") + complexClass.FormatarListaVinculos(resultadoExclusao.Vinculos)
                            : LanguageManager.T("mb_603d855d3b"),
                        gv.GlobalVariables.g_TextoGeralMensagem,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);
                    return;
                }

                // On success the grid is reloaded and only the client name is cleared, through
                // limparDatos. Any other status shows the error message.
                if (resultadoExclusao.Status == StatusExclusaoPermanente.Sucesso)
                {
                    AtualizarDataGridView("", "");
                    limparDatos();
                }
                else
                {
                    MessageBox.Show(LanguageManager.T("mb_667b983c76"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Restores a soft-deleted row by setting poc_exluir_produto back to 0. It does not call
        /// validaDados; it checks the row id and the stored state directly.
        /// </summary>
        private void tsbRecuperarExcluido_Click(object sender, EventArgs e)
        {
            carregarDadosFormularioParaVariavelElementList();

            // A row id is required, because the restore reads and updates that exact row.
            if (elementList.id_produto_ordem_compra <= 0)
            {
                MessageBox.Show(LanguageManager.T(""), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // The id is kept in a local variable, and both the database lookup and the update
            // filter use it.
            int idProdutoRecuperar = elementList.id_produto_ordem_compra;
            // The row is re-read from the database, so the check below uses the stored flag and
            // not what the form shows.
            GetSetGlobal produtoRecuperar = mclassTblProdutoOrdemCompra.consultarProdutoOrdemCompraPorId(idProdutoRecuperar);
            // A null result means the row could not be read, and the restore stops with an error.
            if (produtoRecuperar == null)
            {
                MessageBox.Show(LanguageManager.T("mb_81793b09cf"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // Only rows whose stored flag equals 1 can be restored. Any other value shows an
            // information message and stops.
            if (produtoRecuperar.poc_exluir_produto != 1)
            {
                MessageBox.Show(LanguageManager.T("mb_8ce18e8a87"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // Any answer other than Yes ends the handler, and No is the default button.
            if (MessageBox.Show(LanguageManager.T("mb_a324da4876"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                return;

            complexClass varCampos = new complexClass();
            // Uses the same hide method as the soft delete, this time writing 0 to the flag for
            // this id within the user's company.
            if (varCampos.OcultarEntidadeDinamica(
                "produto_ordem_compra",
                complexClass.Utilitarios.CriarValoresAtualizacao(
                    ("poc_exluir_produto", (object)0)),
                complexClass.Utilitarios.CriarFiltroUpdateEntidadeDinamico(new List<(string, string, object)>
                {
                    ("id_produto_ordem_compra", "=", idProdutoRecuperar),
                    ("poc_fk_id_company", "=", gv.GlobalVariables.id_empresaUsuarioLogado)
                })))
            {
                AtualizarDataGridView("", "");
                limpaTodosCampos();
            }
            else
                MessageBox.Show(LanguageManager.T("mb_81793b09cf"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Opens the client picker.
        /// </summary>
        private void btnOpenFrmCliente_Click(object sender, EventArgs e)
        {
            OpenFrmCliente();
        }

        /// <summary>
        /// Shows the client list as a modal dialog, with its edit panel hidden and its toolbar
        /// visible. The choice comes back through ClientSelected.
        /// </summary>
        private void OpenFrmCliente()
        {
            // Inicializa o formulário do cliente
            var childForm = new frmCliente
            {
                ChildFormOpacity = 0.9,
                PanelEditVisible = false,
                PanelToolStripVisible = true
            };

            // Registra no manipulador de eventos do ClientSelected
            childForm.ClientSelected += ChildForm_ClientSelected;

            // Mostra o formulário do cliente
            childForm.ShowDialog();
        }

        // Manipulador do evento ClientSelected
        private void ChildForm_ClientSelected(object sender, frmCliente.ClientSelectedEventArgs e)
        {
            // Preenche os campos com os dados recebidos
            txtNomeCliente.Text = e.ClientName;
            // If ClientId is not a whole number, TryParse leaves idCliente at 0, and that 0 is
            // stored in elementList.oc_id_cliente.
            int.TryParse(e.ClientId, out int idCliente);
            elementList.oc_id_cliente = idCliente;
        }

        private void txt_frmProdutoOrdemCompra_buscar_VisibleChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Lazy paging for dgvDatos: when the user scrolls to the bottom, the next page is loaded.
        /// In asynchronous mode the handler does nothing.
        /// </summary>
        private void dgvDatos_Scroll(object sender, ScrollEventArgs e)
        {
            if (_modoAssincrono)
                return;

            if (e.ScrollOrientation == ScrollOrientation.VerticalScroll)
            {
                // The estimated height is the number of displayed rows times the template row
                // height. For example, 20 rows of 22 pixels give 440.
                int totalDisplayedHeight = dgvDatos.DisplayedRowCount(true) * dgvDatos.RowTemplate.Height;
                int visibleHeight = dgvDatos.ClientSize.Height;
                int scrollPosition = dgvDatos.VerticalScrollingOffset;

                // With a client height of 400 and a scroll offset of 50, 450 is at least 440, so
                // the next page is requested.
                if (scrollPosition + visibleHeight >= totalDisplayedHeight)
                {
                    // Carregar próxima página quando o usuário chega ao fim
                    if (!carregandoDados && !isLastPage)
                    {
                        // Loading needs a numeric order id in txtId, and it reuses the stored
                        // filtroAtual instead of the current text in the search box. A non-numeric
                        // id only writes a console message.
                        if (int.TryParse(txtId.Text, out int codigo))
                        {
                            cargar(codigo, filtroAtual);
                        }
                        else
                        {
                            Console.WriteLine("Erro: O valor inserido não é um número válido.");
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Debounces the search. Each change restarts timerBusca, so the search runs only after
        /// typing pauses for the timer's interval.
        /// </summary>
        private void txt_frmProdutoOrdemCompra_buscar_TextChanged(object sender, EventArgs e)
        {
            // Reinicia o timer a cada tecla digitada
            timerBusca.Stop();
            // Stop and then Start resets the countdown if the timer was already running.
            timerBusca.Start();
        }
        /// <summary>
        /// Runs the debounced search, once per pause in typing.
        /// </summary>
        private void TimerBusca_Tick(object sender, EventArgs e)
        {
            timerBusca.Stop(); // Para o timer para evitar múltiplas execuções desnecessárias

            // In asynchronous mode the search is handed to cargarVirtualProdutoOrdemCompra, and
            // none of the paging state below is reset.
            if (_modoAssincrono)
            {
                cargarVirtualProdutoOrdemCompra();
                return;
            }

            // Atualiza os parâmetros de filtro e recarrega os dados
            paginaAtual = 0;
            // Paging starts again from page 0 and the last-page flag is cleared; otherwise the
            // scroll handler could stop early.
            isLastPage = false;
            // Old rows are removed first, so the new results do not get appended to the previous
            // search.
            dgvDatos.Rows.Clear();

            // As in the scroll handler, the search runs only when txtId holds a number, this time
            // with the trimmed search text.
            if (int.TryParse(txtId.Text, out int codigo))
            {
                cargar(codigo, txt_frmProdutoOrdemCompra_buscar.Text.Trim());
            }
            else
            {
                Console.WriteLine("Erro: O valor inserido não é um número válido.");
            }
        }


        /// <summary>
        /// Reloads the list without a filter and clears the form.
        /// </summary>
        private void tsbAtualizaGrid_Click(object sender, EventArgs e)
        {
            AtualizarDataGridView("", "");
            limpaTodosCampos();
        }

        /// <summary>
        /// Opens the lookup dialog that matches the double-clicked column. The dialog's selection
        /// event writes the chosen values into the same row of dgvInseriCodigo.
        /// </summary>
        private void dgvInseriCodigo_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // Negative indexes mean the header row or the row-header column was clicked, and those
            // are ignored.
            if (e.RowIndex >= 0 && e.ColumnIndex >= 0)
            {
                // The lookup to open is chosen by the column Name, not by its header text.
                string colName = dgvInseriCodigo.Columns[e.ColumnIndex].Name;

                // Se clicou em qualquer coluna relativa a Código ou Nome do Produto
                if (colName == "idCodigoProduto" || colName == "codigoProduto_1" || colName == "codigoProduto_2" ||
                    colName == "codigoProduto_3" || colName == "codigoProduto_4" || colName == "codigoProduto_5")
                {
                    // Código para abrir o frmCodigoProduto (de pesquisa)
                    frmCodigoProduto_2 frmPesquisaCodigoProduto = new frmCodigoProduto_2();
                    // Opens the product-code search with its edit panel hidden.
                    frmPesquisaCodigoProduto.PnlFrmClienteEdt = false;
                    // The lambda captures e, so all six code cells are written to the row that was
                    // double-clicked.
                    frmPesquisaCodigoProduto.CodigoSelecionado += (idCodigo, codigo_1, codigo_2, codigo_3, codigo_4, codigo_5) =>
                    {
                        // Atualiza a célula correta
                        dgvInseriCodigo.Rows[e.RowIndex].Cells["idCodigoProduto"].Value = idCodigo;
                        dgvInseriCodigo.Rows[e.RowIndex].Cells["codigoProduto_1"].Value = codigo_1;
                        dgvInseriCodigo.Rows[e.RowIndex].Cells["codigoProduto_2"].Value = codigo_2;
                        dgvInseriCodigo.Rows[e.RowIndex].Cells["codigoProduto_3"].Value = codigo_3;
                        dgvInseriCodigo.Rows[e.RowIndex].Cells["codigoProduto_4"].Value = codigo_4;
                        dgvInseriCodigo.Rows[e.RowIndex].Cells["codigoProduto_5"].Value = codigo_5;
                    };
                    frmPesquisaCodigoProduto.ShowDialog();
                }
                // Se clicou na coluna de Material (ID ou Texto), abre a tela de Material
                else if (colName == "idMaterialInterno" || colName == "materialInterno")
                {
                    // The material picker fills both the id cell and the text cell of the clicked
                    // row.
                    frmMatInterno frmMat = new frmMatInterno();
                    frmMat.MaterialSelecionado += (idMaterial, material) =>
                    {
                        // Atualiza a célula de ID e a de texto
                        dgvInseriCodigo.Rows[e.RowIndex].Cells["idMaterialInterno"].Value = idMaterial;
                        dgvInseriCodigo.Rows[e.RowIndex].Cells["materialInterno"].Value = material;
                    };
                    frmMat.ShowDialog();
                }
                else if (colName == "idFornecedor" || colName == "nomeFornecedor")
                {
                    // The row index is copied into a local variable before the dialog opens, and
                    // the handler writes to that row.
                    int linhaFornecedor = e.RowIndex;
                    using (frmFornecedor frmFornecedor = new frmFornecedor())
                    {
                        frmFornecedor.ChildFormOpacity = 0.9;
                        frmFornecedor.PanelEditVisible = false;
                        frmFornecedor.PanelToolStripVisible = true;
                        // The supplier list opens in selection mode, with its action buttons
                        // hidden.
                        frmFornecedor.OcultarBotoesAcao = true;

                        frmFornecedor.ClientSelectedEventHandler handler = (remetente, args) =>
                        {
                            // A null argument means nothing was chosen, so the row stays as it is.
                            if (args == null)
                            {
                                return;
                            }

                            dgvInseriCodigo.Rows[linhaFornecedor].Cells["idFornecedor"].Value = args.ClientId;
                            dgvInseriCodigo.Rows[linhaFornecedor].Cells["nomeFornecedor"].Value = args.ClientRazaoSocial;
                        };

                        // The handler is attached only while the modal dialog is open and removed
                        // right after it closes. The using block then disposes the form.
                        frmFornecedor.ClientSelected += handler;
                        frmFornecedor.ShowDialog(this);
                        frmFornecedor.ClientSelected -= handler;
                    }
                }
                else if (colName == "idTipoArquivo" || colName == "tipoArquivo" || colName == "idArquivoIndividual" || colName == "arquivoNomeArquivo" || colName == "arquivoRevisao" || colName == "arquivoDataRevisao" || colName == "arquivoRevisaoDescricao" || colName == "arquivoComentario" || colName == "arquivoTamanhoArquivo" || colName == "arquivoTimestamp" || colName == "arquivo_peso_produto")
                {
                    // Opens the file list as a picker: the search panel is expanded, and the
                    // toolbar and expand button are hidden.
                    frmAddArquivo frmAddArquivo = new frmAddArquivo();
                    frmAddArquivo.TriggerExpandeBusca(); // Expande o painel
                    frmAddArquivo.SetToolStripVisibility(false); // Oculta a ToolStrip
                    frmAddArquivo.SetBtnExpandeBuscaVisibility(false); // Oculta o botão expande
                    // The id, type id and type columns are added to the grid if they do not exist,
                    // then every file field is copied into the clicked row.
                    frmAddArquivo.ArquivoSelecionado += (idListaArquivo, idTipoArquivo, tipoArquivo, codArquivo, descricaoArquivo, revisaoArquivo, dataRevisao, descricaoRevisao, comentarioRevisao, megabyteArquivo, arquivoTimestamp, peso) =>
                    {
                        // Garante que as colunas existam (caso ainda não tenham sido criadas no Designer)
                        if (!dgvInseriCodigo.Columns.Contains("idArquivoIndividual"))
                        {
                            dgvInseriCodigo.Columns.Add("idArquivoIndividual", LanguageManager.T(""));
                        }
                        if (!dgvInseriCodigo.Columns.Contains("idTipoArquivo"))
                        {
                            dgvInseriCodigo.Columns.Add("idTipoArquivo", LanguageManager.T(""));
                        }
                        if (!dgvInseriCodigo.Columns.Contains("tipoArquivo"))
                        {
                            dgvInseriCodigo.Columns.Add("tipoArquivo", LanguageManager.T("tx_215971ce1c"));
                        }

                        // Atualiza os valores nas colunas correspondentes
                        dgvInseriCodigo.Rows[e.RowIndex].Cells["idArquivoIndividual"].Value = idListaArquivo;
                        dgvInseriCodigo.Rows[e.RowIndex].Cells["idTipoArquivo"].Value = idTipoArquivo;
                        dgvInseriCodigo.Rows[e.RowIndex].Cells["tipoArquivo"].Value = tipoArquivo;

                        // Atualiza outros campos já existentes
                        dgvInseriCodigo.Rows[e.RowIndex].Cells["arquivoCodigoArquivo"].Value = codArquivo;
                        dgvInseriCodigo.Rows[e.RowIndex].Cells["arquivoNomeArquivo"].Value = descricaoArquivo;
                        dgvInseriCodigo.Rows[e.RowIndex].Cells["arquivoRevisao"].Value = revisaoArquivo;
                        dgvInseriCodigo.Rows[e.RowIndex].Cells["arquivoDataRevisao"].Value = dataRevisao;
                        dgvInseriCodigo.Rows[e.RowIndex].Cells["arquivoRevisaoDescricao"].Value = descricaoRevisao;
                        dgvInseriCodigo.Rows[e.RowIndex].Cells["arquivoComentario"].Value = comentarioRevisao;
                        dgvInseriCodigo.Rows[e.RowIndex].Cells["arquivoTamanhoArquivo"].Value = megabyteArquivo;
                        dgvInseriCodigo.Rows[e.RowIndex].Cells["arquivoTimestamp"].Value = arquivoTimestamp;
                        dgvInseriCodigo.Rows[e.RowIndex].Cells["arquivo_peso_produto"].Value = peso;
                    };
                    frmAddArquivo.ShowDialog();
                }
                else if (colName == "idSTL_edt" || colName == "arquivoSTL_edt" || colName == "idTipoArquivo_2edt" || colName == "tipoArquivo_2edt" || colName == "cp_codigo_produto_1_2edt" || colName == "cp_codigo_produto_2_2edt" || colName == "cp_codigo_produto_3_2edt" || colName == "cp_codigo_produto_4_2edt" || colName == "cp_codigo_produto_5_2edt" || colName == "codArquivo_2edt" || colName == "uploadCrypto_2edt" || colName == "megabyteArquivo_2edt")
                {
                    // Uses a second file picker for the STL edit columns. It is configured like
                    // the one above.
                    var frmArquivo = new frmAddArquivo();
                    frmArquivo.TriggerExpandeBusca();
                    frmArquivo.SetToolStripVisibility(false);
                    frmArquivo.SetBtnExpandeBuscaVisibility(false);

                    // Adds a column only when no column with that name exists yet, so selecting a
                    // file again does not add duplicates.
                    Action<string, string> EnsureColumn = (name, header) =>
                    {
                        if (!dgvInseriCodigo.Columns.Contains(name))
                        {
                            dgvInseriCodigo.Columns.Add(name, header);
                        }
                    };

                    // Makes sure all twelve edit columns exist before the cells are written,
                    // because indexing a missing column by name would fail.
                    frmArquivo.ArquivoSelecionado +=
                        (idListaArquivo, idTipoArquivo, tipoArquivo, codArquivo, descricaoArquivo,
                         revisaoArquivo, dataRevisao, descricaoRevisao, comentarioRevisao,
                         megabyteArquivo, arquivoTimestamp, peso) =>
                        {
                            EnsureColumn("idSTL_edt", LanguageManager.T("tx_f430d23f7f"));
                            EnsureColumn("arquivoSTL_edt", LanguageManager.T("tx_efad75113c"));
                            EnsureColumn("idTipoArquivo_2edt", LanguageManager.T("tx_f9732a3e8f"));
                            EnsureColumn("tipoArquivo_2edt", LanguageManager.T("tx_215971ce1c"));
                            EnsureColumn("cp_codigo_produto_1_2edt", LanguageManager.T("tx_688b2c2aea"));
                            EnsureColumn("cp_codigo_produto_2_2edt", LanguageManager.T("tx_b239798a54"));
                            EnsureColumn("cp_codigo_produto_3_2edt", LanguageManager.T("tx_be4e490810"));
                            EnsureColumn("cp_codigo_produto_4_2edt", LanguageManager.T("tx_fa32b27627"));
                            EnsureColumn("cp_codigo_produto_5_2edt", LanguageManager.T("tx_4012231063"));
                            EnsureColumn("codArquivo_2edt", LanguageManager.T("tx_affba1e343"));
                            EnsureColumn("uploadCrypto_2edt", LanguageManager.T("tx_629cb9662b"));
                            EnsureColumn("megabyteArquivo_2edt", LanguageManager.T("tx_dc11e52679"));

                            dgvInseriCodigo.Rows[e.RowIndex].Cells["idSTL_edt"].Value = idListaArquivo;
                            dgvInseriCodigo.Rows[e.RowIndex].Cells["arquivoSTL_edt"].Value = descricaoArquivo;
                            dgvInseriCodigo.Rows[e.RowIndex].Cells["idTipoArquivo_2edt"].Value = idTipoArquivo;
                            dgvInseriCodigo.Rows[e.RowIndex].Cells["tipoArquivo_2edt"].Value = tipoArquivo;
                            dgvInseriCodigo.Rows[e.RowIndex].Cells["codArquivo_2edt"].Value = codArquivo;
                            dgvInseriCodigo.Rows[e.RowIndex].Cells["megabyteArquivo_2edt"].Value = megabyteArquivo;
                            // A new GUID in "N" format (32 hex digits, no hyphens) is written
                            // every time a file is selected.
                            dgvInseriCodigo.Rows[e.RowIndex].Cells["uploadCrypto_2edt"].Value = Guid.NewGuid().ToString("N");

                            // All five product-code edit cells receive the same file code.
                            dgvInseriCodigo.Rows[e.RowIndex].Cells["cp_codigo_produto_1_2edt"].Value = codArquivo;
                            dgvInseriCodigo.Rows[e.RowIndex].Cells["cp_codigo_produto_2_2edt"].Value = codArquivo;
                            dgvInseriCodigo.Rows[e.RowIndex].Cells["cp_codigo_produto_3_2edt"].Value = codArquivo;
                            dgvInseriCodigo.Rows[e.RowIndex].Cells["cp_codigo_produto_4_2edt"].Value = codArquivo;
                            dgvInseriCodigo.Rows[e.RowIndex].Cells["cp_codigo_produto_5_2edt"].Value = codArquivo;
                        };
                    frmArquivo.ShowDialog();
                }
            }
        }
        /// <summary>
        /// Chooses the purchase order whose products are shown. The entry grid is emptied before
        /// the dialog opens.
        /// </summary>
        private void btnOpenFrmOrdemCompra_Click(object sender, EventArgs e)
        {
            // limpar dgv
            dgvInseriCodigo.Rows.Clear();

            // Inicializa o formulário da ordem de compra
            var frmOrdemCompra = new frmOrdemCompra
            {
                HidePanel = true // Oculta o painel da frmOrdemCompra
            };

            // Setting txtId.Text raises txtId_TextChanged when the value is different, and that
            // reloads the list filtered by this order.
            frmOrdemCompra.CodigoSelecionado += (id, codigo,nomeCliente) =>
            {
                txtId.Text = id;
                txtReferenciaCotizacion.Text = codigo;
                txtNomeCliente.Text = nomeCliente;

            };
            
            // Mostra o formulário da ordem de compra
            frmOrdemCompra.ShowDialog();
        }

        /// <summary>
        /// Reloads the list filtered on ordem_compra.id_ordem_compra each time the id text changes.
        /// </summary>
        private void txtId_TextChanged(object sender, EventArgs e)
        {
            // While _aplicandoFiltroFixoDeOrdemCompra is set, changes to the id text do not
            // trigger a reload.
            if (_aplicandoFiltroFixoDeOrdemCompra)
                return;

            AtualizarDataGridView("ordem_compra.id_ordem_compra", txtId.Text.Trim());
        }
        /// <summary>
        /// Replaces the options of the tipoNovoRepetido combo column with two fixed texts.
        /// </summary>
        private void ConfigureComboBoxColumn()
        {
            // The "as" cast gives null if the column is missing or is not a combo column, and in
            // that case nothing is configured.
            DataGridViewComboBoxColumn comboBoxColumn = dgvInseriCodigo.Columns["tipoNovoRepetido"] as DataGridViewComboBoxColumn;
            if (comboBoxColumn != null)
            {
                comboBoxColumn.Items.Clear();
                comboBoxColumn.Items.Add("Producto Nuevo");
                comboBoxColumn.Items.Add("Producto Repetido");
                // Empty cells are shown blank instead of with a default option.
                comboBoxColumn.DefaultCellStyle.NullValue = ""; // Valor padrão
            }
        }
        private void tableLayoutPanel1_Paint(object sender, PaintEventArgs e)
        {

        }

        /// <summary>
        /// On every resize, the first and last layout columns stay fixed while the middle columns
        /// share the remaining width. This expects one ColumnStyle per column.
        /// </summary>
        private void frmProdutoOrdemCompra_Resize(object sender, EventArgs e)
        {
            for (int i = 0; i < tableLayoutPanel1.ColumnCount; i++)
            {
                // With a single column, index 0 is both first and last, so it becomes fixed.
                if (i == 0 || i == tableLayoutPanel1.ColumnCount - 1)
                {
                    tableLayoutPanel1.ColumnStyles[i].SizeType = SizeType.Absolute;
                    tableLayoutPanel1.ColumnStyles[i].Width = 9f;  // Primeira e última coluna fixas
                }
                else
                {
                    tableLayoutPanel1.ColumnStyles[i].SizeType = SizeType.Percent;
                    // With 5 columns, the 3 middle ones each get 100/3, about 33.3 percent.
                    tableLayoutPanel1.ColumnStyles[i].Width = 100f / (tableLayoutPanel1.ColumnCount - 2);
                }
            }
        }

        /// <summary>
        /// Conversion errors in the entry grid are handled here instead of being raised as
        /// exceptions.
        /// </summary>
        private void dgvInseriCodigo_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            // Suprime mensagens de erro ao converter valores incompatíveis
            e.ThrowException = false;
        }
        private void tsbSendUpload_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Standard dispose pattern: the designer's components are disposed only when called from
        /// Dispose and not from the finalizer, and then the base form disposes itself.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
