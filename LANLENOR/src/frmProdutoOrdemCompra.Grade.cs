/*
 * Sets up and fills the purchase-order product grid dgvDatos of frmProdutoOrdemCompra, and lays
 * out the columns of dgvInseriCodigo. Column visibility and header text are set by column name,
 * using LanguageManager translations or labels from gv.GlobalVariables. A right-click menu selects
 * the clicked row and opens frmSetupConfiguraCotizacao with values read from that row. cargar
 * appends one page per call through mclassTblProdutoOrdemCompra, filtering and colouring rows with
 * complexClass rules; the fields carregandoDados, isLastPage and paginaAtual carry its state from
 * call to call. In virtual mode, handlers serve cell values and row colours from _cacheLinhasGrid
 * and _cacheCoresLinhas, and a double-click on a row raises selection events and closes the form
 * when ExecuteCellDoubleClick allows it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Security.Cryptography;
using LANLENOR.Class;
using LANLENOR.GetSetManagement;

namespace LANLENOR
{
    public partial class frmProdutoOrdemCompra : Form, IFormularioTraduzivel
    {
        /// <summary>
        /// Addresses every column by its name, so each name used here must already exist in the
        /// grid when this runs; a missing name makes that assignment fail and stops the rest of the
        /// method. Run it only after both grids have their columns. The first block sets visibility
        /// on dgvInseriCodigo, the second on dgvDatos, and the last sets the header text of both
        /// grids.
        /// </summary>
        private void AjustarColunasManualmente()
        {
            {
                // In dgvInseriCodigo the surrogate keys for material, supplier, general file, file
                // type and access levels are hidden, while their readable partners
                // (materialInterno, nomeFornecedor, tipoArquivo) stay visible. The product-order
                // and product-code ids are left visible.
                dgvInseriCodigo.Columns["idProdutoOrdemCompra"].Visible = true;
                dgvInseriCodigo.Columns["idCodigoProduto"].Visible = true;
                dgvInseriCodigo.Columns["codigoProduto_1"].Visible = true;
                dgvInseriCodigo.Columns["codigoProduto_2"].Visible = true;
                dgvInseriCodigo.Columns["codigoProduto_3"].Visible = true;
                dgvInseriCodigo.Columns["codigoProduto_4"].Visible = true;
                dgvInseriCodigo.Columns["codigoProduto_5"].Visible = true;
                dgvInseriCodigo.Columns["quantidadeProduto"].Visible = true;
                // Hidden columns still hold their cell values, so code can keep reading them by
                // name even though the user never sees them.
                dgvInseriCodigo.Columns["tipoNovoRepetido"].Visible = false;
                dgvInseriCodigo.Columns["idMaterialInterno"].Visible = false;
                dgvInseriCodigo.Columns["materialInterno"].Visible = true;
                dgvInseriCodigo.Columns["idFornecedor"].Visible = false;
                dgvInseriCodigo.Columns["nomeFornecedor"].Visible = true;
                dgvInseriCodigo.Columns["idArquivoGeral"].Visible = false;
                dgvInseriCodigo.Columns["codigoArquivoGeral"].Visible = false;
                dgvInseriCodigo.Columns["revisaoArquivoGeral"].Visible = false;
                dgvInseriCodigo.Columns["idTipoArquivo"].Visible = false;
                dgvInseriCodigo.Columns["tipoArquivo"].Visible = true;
                dgvInseriCodigo.Columns["idArquivoIndividual"].Visible = true;
                dgvInseriCodigo.Columns["arquivoCodigoArquivo"].Visible = true;
                dgvInseriCodigo.Columns["arquivoNomeArquivo"].Visible = true;
                dgvInseriCodigo.Columns["arquivoRevisao"].Visible = true;
                dgvInseriCodigo.Columns["arquivoDataRevisao"].Visible = true;
                dgvInseriCodigo.Columns["arquivoRevisaoDescricao"].Visible = true;
                dgvInseriCodigo.Columns["arquivoComentario"].Visible = true;
                dgvInseriCodigo.Columns["arquivoTamanhoArquivo"].Visible = false;
                dgvInseriCodigo.Columns["arquivoTimestamp"].Visible = true;
                dgvInseriCodigo.Columns["arquivo_peso_produto"].Visible = false;
                dgvInseriCodigo.Columns["id_grupo_acesso"].Visible = false;
                dgvInseriCodigo.Columns["id_area_acesso"].Visible = false;
                dgvInseriCodigo.Columns["id_posto_acesso"].Visible = false;

            }
            // grid mostrar.
            {
                // dgvDatos follows the same pattern: each id_* key is hidden and its matching
                // *_nome column is shown, so the user sees names instead of numbers.
                dgvDatos.Columns["id_produto_ordem_compra"].Visible = true;
                dgvDatos.Columns["cp_id_codigo_produto"].Visible = true;
                dgvDatos.Columns["cp_codigo_produto_1"].Visible = true;
                dgvDatos.Columns["cp_codigo_produto_2"].Visible = true;
                dgvDatos.Columns["cp_codigo_produto_3"].Visible = true;
                dgvDatos.Columns["cp_codigo_produto_4"].Visible = true;
                dgvDatos.Columns["cp_codigo_produto_5"].Visible = true;
                dgvDatos.Columns["cp_nome_produto"].Visible = true;
                dgvDatos.Columns["poc_quantidade_produto"].Visible = true;
                dgvDatos.Columns["id_material_produto_fabricante"].Visible = false;
                dgvDatos.Columns["mp_nome"].Visible = true;
                dgvDatos.Columns["poc_comentario"].Visible = true;
                dgvDatos.Columns["id_tipo_desenho"].Visible = false;
                dgvDatos.Columns["tide_nome"].Visible = true;
                dgvDatos.Columns["id_tipo_maquina"].Visible = false;
                dgvDatos.Columns["tima_nome"].Visible = true;
                dgvDatos.Columns["id_familia_produto"].Visible = false;
                dgvDatos.Columns["fprod_nome"].Visible = true;
                dgvDatos.Columns["id_familia_maquina"].Visible = false;
                dgvDatos.Columns["fmaq_nome"].Visible = true;
                // id_ordem_compra and oc_codigo are hidden, but callFrmSetupConfiguraCotizacao
                // still reads them from the selected row. Keep these columns in the grid even if
                // they stay invisible.
                dgvDatos.Columns["id_ordem_compra"].Visible = false;
                dgvDatos.Columns["oc_codigo"].Visible = false;
                dgvDatos.Columns["oc_status_percent"].Visible = false;
                dgvDatos.Columns["oc_local_entrega"].Visible = false;
                dgvDatos.Columns["oc_data_ordem_compra"].Visible = true;
                dgvDatos.Columns["oc_data_recebimento"].Visible = true;
                dgvDatos.Columns["oc_data_divulgacao_interna"].Visible = true;
                dgvDatos.Columns["oc_data_entrega_cliente"].Visible = true;
                dgvDatos.Columns["oc_data_entrega_proveedor"].Visible = true;
                dgvDatos.Columns["oc_status_ordem_compra"].Visible = false;
                dgvDatos.Columns["oc_comentario"].Visible = true;
                dgvDatos.Columns["oc_id_cliente"].Visible = false;
                dgvDatos.Columns["oc_id_login_password"].Visible = false;
                dgvDatos.Columns["oc_excluir"].Visible = false;
                dgvDatos.Columns["oc_ativo"].Visible = false;
                // The client name and id columns are hidden yet are also read by
                // callFrmSetupConfiguraCotizacao to fill txtCliente and txtIdCliente.
                dgvDatos.Columns["cli_nome"].Visible = false;
                dgvDatos.Columns["cli_unidade"].Visible = false;
                dgvDatos.Columns["cli_id_client"].Visible = false;
                dgvDatos.Columns["poc_timestamp"].Visible = true;
                dgvDatos.Columns["poc_fk_id_ordem_compra"].Visible = false;
                dgvDatos.Columns["poc_fk_id_codigo_produto"].Visible = false;
                dgvDatos.Columns["poc_fk_id_material_produto_fabricante"].Visible = false;
                dgvDatos.Columns["poc_id_arquivo_geral"].Visible = false;
                dgvDatos.Columns["codigo_arquivo_geral"].Visible = false;
                dgvDatos.Columns["revisao_arquivo_geral"].Visible = false;
                dgvDatos.Columns["poc_id_arquivo_individual"].Visible = true;
                // The activate and delete flags are hidden. cargar decides row visibility and
                // colour from the fetched record's fields, not from these cells.
                dgvDatos.Columns["poc_ativar_produto"].Visible = false;
                dgvDatos.Columns["poc_exluir_produto"].Visible = false;
                dgvDatos.Columns["poc_fk_id_company"].Visible = false;
                dgvDatos.Columns["poc_fk_id_login_password"].Visible = false;
                dgvDatos.Columns["id_arquivo"].Visible = false;
                dgvDatos.Columns["arquivo_codigo_arquivo"].Visible = true;
                dgvDatos.Columns["arquivo_nome_arquivo"].Visible = true;
                dgvDatos.Columns["arquivo_revisao"].Visible = true;
                dgvDatos.Columns["arquivo_data_revisao"].Visible = true;
                dgvDatos.Columns["arquivo_revisao_descricao"].Visible = true;
                dgvDatos.Columns["arquivo_comentario"].Visible = false;
                dgvDatos.Columns["arquivo_tamanho_arquivo"].Visible = false;
                dgvDatos.Columns["arquivo_timestamp"].Visible = true;
                dgvDatos.Columns["arquivo_peso_produto_kg"].Visible = false;
                dgvDatos.Columns["pessoa_email"].Visible = true;
                dgvDatos.Columns["pessoa_nome"].Visible = true;
                dgvDatos.Columns["pessoa_sobrenome"].Visible = true;
                dgvDatos.Columns["lp_fk_id_grupo_acesso"].Visible = false;
                dgvDatos.Columns["lp_fk_id_area_acesso"].Visible = false;
                dgvDatos.Columns["lp_fk_id_posto_acesso"].Visible = false;
            }

            // multilinguvagem.
            {
                // data grid principal.
                dgvInseriCodigo.Columns["idProdutoOrdemCompra"].HeaderText = LanguageManager.T("tx_b718adec73");
                // Visible columns get headers from LanguageManager.T, so they follow the chosen
                // language. Fixed Portuguese text is used only for columns hidden in the blocks
                // above.
                dgvInseriCodigo.Columns["idCodigoProduto"].HeaderText = LanguageManager.T("tx_d4dd924004"); 
                // The five product-code headers come from gv.GlobalVariables instead of
                // LanguageManager, so they change with those global values rather than with the
                // language.
                dgvInseriCodigo.Columns["codigoProduto_1"].HeaderText = gv.GlobalVariables.g_nlcNome_1;
                dgvInseriCodigo.Columns["codigoProduto_2"].HeaderText = gv.GlobalVariables.g_nlcNome_2;
                dgvInseriCodigo.Columns["codigoProduto_3"].HeaderText = gv.GlobalVariables.g_nlcNome_3;
                dgvInseriCodigo.Columns["codigoProduto_4"].HeaderText = gv.GlobalVariables.g_nlcNome_4;
                dgvInseriCodigo.Columns["codigoProduto_5"].HeaderText = gv.GlobalVariables.g_nlcNome_5;
                dgvInseriCodigo.Columns["quantidadeProduto"].HeaderText = LanguageManager.T("EscolaProduto → Codigo Produto → Quantidade");
                dgvInseriCodigo.Columns["tipoNovoRepetido"].HeaderText = "Tipo Novo/Repetido";
                dgvInseriCodigo.Columns["idMaterialInterno"].HeaderText = "ID Material Interno";
                dgvInseriCodigo.Columns["materialInterno"].HeaderText = LanguageManager.T("tx_52333cf843");
                dgvInseriCodigo.Columns["idFornecedor"].HeaderText = "ID Fornecedor";
                dgvInseriCodigo.Columns["nomeFornecedor"].HeaderText = LanguageManager.T("EscolaProduto → Codigo Produto → Fornecedor");
                dgvInseriCodigo.Columns["idArquivoGeral"].HeaderText = "ID Arquivo Geral";
                dgvInseriCodigo.Columns["codigoArquivoGeral"].HeaderText = "Código Arquivo Geral";
                dgvInseriCodigo.Columns["revisaoArquivoGeral"].HeaderText = "Revisão Arquivo Geral";
                dgvInseriCodigo.Columns["idTipoArquivo"].HeaderText = "ID Tipo Arquivo";
                dgvInseriCodigo.Columns["tipoArquivo"].HeaderText = LanguageManager.T("tx_215971ce1c");
                dgvInseriCodigo.Columns["idArquivoIndividual"].HeaderText = LanguageManager.T("tx_67ac675539");
                dgvInseriCodigo.Columns["arquivoCodigoArquivo"].HeaderText = LanguageManager.T("tx_0b70935432");
                dgvInseriCodigo.Columns["arquivoNomeArquivo"].HeaderText = LanguageManager.T("tx_b632d6197a");
                dgvInseriCodigo.Columns["arquivoRevisao"].HeaderText = LanguageManager.T("EscolaProduto → Codigo Produto → Revisao");
                dgvInseriCodigo.Columns["arquivoDataRevisao"].HeaderText = LanguageManager.T("tx_75718ce9ca");
                dgvInseriCodigo.Columns["arquivoRevisaoDescricao"].HeaderText = LanguageManager.T("EscolaProduto → Codigo Produto → comentario");
                dgvInseriCodigo.Columns["arquivoComentario"].HeaderText = LanguageManager.T("EscolaProduto → Codigo Produto → desc_submit");
                dgvInseriCodigo.Columns["arquivoTamanhoArquivo"].HeaderText = "Tamanho Arquivo";
                dgvInseriCodigo.Columns["arquivoTimestamp"].HeaderText = LanguageManager.T("tx_4e011349af");
                dgvInseriCodigo.Columns["arquivo_peso_produto"].HeaderText = "Peso Produto";
                dgvInseriCodigo.Columns["id_grupo_acesso"].HeaderText = "ID Grupo Acesso";
                dgvInseriCodigo.Columns["id_area_acesso"].HeaderText = "ID Área Acesso";
                dgvInseriCodigo.Columns["id_posto_acesso"].HeaderText = "ID Posto Acesso";

                // dgvDatos reuses the same translation keys as dgvInseriCodigo where the columns
                // mean the same thing (order-product id, product-code id, quantity, file code and
                // name, revision, timestamp). This keeps both grids labelled alike.
                dgvDatos.Columns["id_produto_ordem_compra"].HeaderText = LanguageManager.T("tx_b718adec73");
                dgvDatos.Columns["cp_id_codigo_produto"].HeaderText = LanguageManager.T("tx_d4dd924004");
                dgvDatos.Columns["cp_codigo_produto_1"].HeaderText = gv.GlobalVariables.g_nlcNome_1;
                dgvDatos.Columns["cp_codigo_produto_2"].HeaderText = gv.GlobalVariables.g_nlcNome_2;
                dgvDatos.Columns["cp_codigo_produto_3"].HeaderText = gv.GlobalVariables.g_nlcNome_3;
                dgvDatos.Columns["cp_codigo_produto_4"].HeaderText = gv.GlobalVariables.g_nlcNome_4;
                dgvDatos.Columns["cp_codigo_produto_5"].HeaderText = gv.GlobalVariables.g_nlcNome_5;
                dgvDatos.Columns["cp_nome_produto"].HeaderText = LanguageManager.T("EscolaProduto → Codigo Produto → NomeProduto");
                dgvDatos.Columns["poc_quantidade_produto"].HeaderText = LanguageManager.T("EscolaProduto → Codigo Produto → Quantidade");
                dgvDatos.Columns["id_material_produto_fabricante"].HeaderText = "ID Material Fabricante";
                dgvDatos.Columns["mp_nome"].HeaderText = LanguageManager.T("EscolaProduto → Codigo Produto → MaterialInterno");
                dgvDatos.Columns["poc_comentario"].HeaderText = LanguageManager.T("EscolaProduto → Codigo Produto → Comentario");
                dgvDatos.Columns["id_tipo_desenho"].HeaderText = "ID Tipo Desenho";
                dgvDatos.Columns["tide_nome"].HeaderText = LanguageManager.T("EscolaProduto → Codigo Produto → Tipo Desenho");
                dgvDatos.Columns["id_tipo_maquina"].HeaderText = "ID Tipo Máquina";
                dgvDatos.Columns["tima_nome"].HeaderText = LanguageManager.T("EscolaProduto → Codigo Produto → Tipo Maquina");
                dgvDatos.Columns["id_familia_produto"].HeaderText = "ID Família Produto";
                dgvDatos.Columns["fprod_nome"].HeaderText = LanguageManager.T("EscolaProduto → Codigo Produto → Família Produto");
                dgvDatos.Columns["id_familia_maquina"].HeaderText = "ID Família Máquina";
                dgvDatos.Columns["fmaq_nome"].HeaderText = LanguageManager.T("EscolaProduto → Codigo Produto → Família Maquina");
                dgvDatos.Columns["id_ordem_compra"].HeaderText = "ID Ordem Compra";
                dgvDatos.Columns["oc_codigo"].HeaderText = "Código Ordem Compra";
                dgvDatos.Columns["oc_status_percent"].HeaderText = "Status Percentual";
                dgvDatos.Columns["oc_local_entrega"].HeaderText = "Local de Entrega";
                dgvDatos.Columns["oc_data_ordem_compra"].HeaderText = LanguageManager.T("EscolaProduto → Codigo Produto → DtOrdemCom");
                dgvDatos.Columns["oc_data_recebimento"].HeaderText = LanguageManager.T("EscolaProduto → Codigo Produto → DtRecebimento");
                dgvDatos.Columns["oc_data_divulgacao_interna"].HeaderText = LanguageManager.T("EscolaProduto → Codigo Produto → DtDiveIntern");
                dgvDatos.Columns["oc_data_entrega_cliente"].HeaderText = LanguageManager.T("tx_94d9251368");
                dgvDatos.Columns["oc_data_entrega_proveedor"].HeaderText = LanguageManager.T("EscolaProduto → Codigo Produto → DtEntregaProve");
                dgvDatos.Columns["oc_status_ordem_compra"].HeaderText = "Status Ordem Compra";
                dgvDatos.Columns["oc_comentario"].HeaderText = LanguageManager.T("tx_5d6432892c");
                dgvDatos.Columns["cli_nome"].HeaderText = "Nome Cliente";
                dgvDatos.Columns["cli_unidade"].HeaderText = "Unidade Cliente";
                dgvDatos.Columns["cli_id_client"].HeaderText = "ID Cliente Interno";
                dgvDatos.Columns["poc_timestamp"].HeaderText = LanguageManager.T("EscolaProduto → Codigo Produto → Data");
                dgvDatos.Columns["poc_fk_id_ordem_compra"].HeaderText = "FK Ordem Compra";
                dgvDatos.Columns["poc_fk_id_codigo_produto"].HeaderText = "FK Código Produto";
                dgvDatos.Columns["poc_fk_id_material_produto_fabricante"].HeaderText = "FK Material Fabricante";
                dgvDatos.Columns["poc_id_arquivo_geral"].HeaderText = "ID Arquivo Geral";
                dgvDatos.Columns["codigo_arquivo_geral"].HeaderText = "Código Arquivo Geral";
                dgvDatos.Columns["revisao_arquivo_geral"].HeaderText = "Revisão Arquivo Geral";
                dgvDatos.Columns["poc_id_arquivo_individual"].HeaderText = LanguageManager.T("tx_67ac675539");
                dgvDatos.Columns["poc_ativar_produto"].HeaderText = "Ativar Produto";
                dgvDatos.Columns["poc_exluir_produto"].HeaderText = "Excluir Produto";
                dgvDatos.Columns["poc_fk_id_company"].HeaderText = "ID Empresa";
                dgvDatos.Columns["poc_fk_id_login_password"].HeaderText = "Login Usuário";
                dgvDatos.Columns["id_arquivo"].HeaderText = "ID Arquivo";
                dgvDatos.Columns["arquivo_codigo_arquivo"].HeaderText = LanguageManager.T("tx_0b70935432");
                dgvDatos.Columns["arquivo_nome_arquivo"].HeaderText = LanguageManager.T("tx_b632d6197a");
                dgvDatos.Columns["arquivo_revisao"].HeaderText = LanguageManager.T("EscolaProduto → Codigo Produto → Revisao");
                dgvDatos.Columns["arquivo_data_revisao"].HeaderText = LanguageManager.T("EscolaProduto → Codigo Produto → DataRevisao");
                dgvDatos.Columns["arquivo_revisao_descricao"].HeaderText = LanguageManager.T("EscolaProduto → Codigo Produto → comentario");
                dgvDatos.Columns["arquivo_comentario"].HeaderText = "Comentário Arquivo";
                dgvDatos.Columns["arquivo_tamanho_arquivo"].HeaderText = "Tamanho Arquivo";
                dgvDatos.Columns["arquivo_timestamp"].HeaderText = LanguageManager.T("tx_4e011349af");
                dgvDatos.Columns["arquivo_peso_produto_kg"].HeaderText = "Peso Produto (kg)";
                dgvDatos.Columns["pessoa_email"].HeaderText = LanguageManager.T("email");
                dgvDatos.Columns["pessoa_nome"].HeaderText = LanguageManager.T("EscolaProduto → Codigo Produto → NomePessoa");
                dgvDatos.Columns["pessoa_sobrenome"].HeaderText = LanguageManager.T("tx_b6c761675d");
                dgvDatos.Columns["lp_fk_id_grupo_acesso"].HeaderText = "ID Grupo Acesso";
                dgvDatos.Columns["lp_fk_id_area_acesso"].HeaderText = "ID Área Acesso";
                dgvDatos.Columns["lp_fk_id_posto_acesso"].HeaderText = "ID Posto Acesso";
                dgvDatos.Columns["idSTL"].HeaderText = LanguageManager.T("");
            }
        }


        /// <summary>
        /// Attaches cmtDGVDatos to dgvDatos, makes a right-click select the row under the cursor,
        /// and rebuilds the menu items. Items.Clear leaves the menu with the same two entries after
        /// every call, but each call subscribes one more MouseDown handler.
        /// </summary>
        private void InicializarContextMenuStrip()
        {
            dgvDatos.ContextMenuStrip = cmtDGVDatos;

            // A right-click alone does not change the grid's selection. This handler selects the
            // clicked row so that the menu action, which reads SelectedRows[0], works on the row
            // the user pointed at.
            dgvDatos.MouseDown += (sender, e) =>
            {
                if (e.Button == MouseButtons.Right)
                {
                    var hitTest = dgvDatos.HitTest(e.X, e.Y);
                    // HitTest gives a RowIndex of -1 over the header or the empty area below the
                    // rows. In that case the selection is left as it was, and the menu acts on the
                    // row selected before.
                    if (hitTest.RowIndex >= 0)
                    {
                        dgvDatos.ClearSelection();
                        dgvDatos.Rows[hitTest.RowIndex].Selected = true;
                    }
                }
            };

            // Adicionar opções ao menu de contexto
            cmtDGVDatos.Items.Clear();
            // Each menu item's click lambda calls callFrmSetupConfiguraCotizacao, which depends on
            // the selection made by the MouseDown handler above.
            cmtDGVDatos.Items.Add(
                LanguageManager.T("tx_aa193a9cbd"),
                null,
                (s, e) => callFrmSetupConfiguraCotizacao()
            );
            cmtDGVDatos.Items.Add(
                LanguageManager.T("tx_ded12bd561"),
                null,
                (s, e) => callFrmSetupConfiguraCotizacao()
            );
        }

        /// <summary>
        /// Reads values by column name from the first selected row, hidden columns included, and
        /// passes them to a new frmSetupConfiguraCotizacao as TextBox text. Only cp_nome_produto is
        /// required. The other values may be null when their cells are empty, and idCodProduto
        /// becomes an empty string when its column is absent. With no selection, or with an empty
        /// product name, the method shows a message box instead of opening the form.
        /// </summary>
        private void callFrmSetupConfiguraCotizacao()
        {
            if (dgvDatos.SelectedRows.Count > 0)
            {
                int rowIndex = dgvDatos.SelectedRows[0].Index;

                // Obtenha os valores necessários da linha selecionada
                string nomeElementoEnCotizacion = dgvDatos.SelectedRows[0].Cells["cp_nome_produto"].Value?.ToString();
                // The order id, order code, client id and client name all come from columns hidden
                // by AjustarColunasManualmente.
                string idOrdenDeCompra = dgvDatos.SelectedRows[0].Cells["id_ordem_compra"].Value?.ToString();
                string ordenDeCompra = dgvDatos.SelectedRows[0].Cells["oc_codigo"].Value?.ToString();
                string idCliente = dgvDatos.SelectedRows[0].Cells["cli_id_client"].Value?.ToString();
                string cliente = dgvDatos.SelectedRows[0].Cells["cli_nome"].Value?.ToString();
                // Only the fifth product-code column is passed as the product code; the other four
                // are not sent.
                string codigoProduto = dgvDatos.SelectedRows[0].Cells["cp_codigo_produto_5"].Value?.ToString();
                // Recuperar idCodProduto da coluna oculta (se existir)
                string idCodProduto = dgvDatos.Columns.Contains("cp_id_codigo_produto") 
                    ? dgvDatos.SelectedRows[0].Cells["cp_id_codigo_produto"].Value?.ToString() 
                    : "";
                
                // Verifique se os valores obrigatórios estão preenchidos
                if (!string.IsNullOrEmpty(nomeElementoEnCotizacion))
                {
                    // Passe os valores para o frmSetupConfiguraCotizacao
                    var frmSetup = new frmSetupConfiguraCotizacao
                    {
                        txtNomeElementoEnCotizacion = { Text = nomeElementoEnCotizacion },
                        txtIdOrdenDeCompra = { Text = idOrdenDeCompra },
                        txtOrdenDeCompra = { Text = ordenDeCompra },
                        txtIdCliente = { Text = idCliente },
                        txtCliente = { Text = cliente },
                        txtCodigoProduto = { Text = codigoProduto },
                        txtIdCodProduto = { Text = idCodProduto } // Passar o ID do código do produto
                    };
                    
                    // The object initializer fills the text boxes first, so ConfigurarTabs runs
                    // with the row's values already in place. ShowDialog then blocks until the
                    // setup form closes.
                    frmSetup.ConfigurarTabs();
                    frmSetup.ShowDialog();
                }
                else
                {
                    // Caso algum valor obrigatório não esteja preenchido, mostre uma mensagem de erro
                    MessageBox.Show(
                        LanguageManager.T("Valores obrigatórios não encontrados na linha selecionada."),
                        LanguageManager.T("mb_fd31153a9a"),
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Warning
                    );
                }
            }
            else
            {
                // Mostra uma mensagem de erro caso nenhuma linha seja selecionada
                MessageBox.Show(
                    LanguageManager.T("mb_307219bc8e"),
                    LanguageManager.T(""),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error
                );
            }
        }

        private void EditarLinha()
        {
            MessageBox.Show(LanguageManager.T("Método EditarLinha → Nota: Função chamada do contexMenuStrip DataGridView"));
        }

        /// <summary>
        /// Removes only the first selected row from dgvDatos' row collection and confirms with a
        /// message. When nothing is selected, nothing happens and no message is shown.
        /// </summary>
        private void ExcluirLinha()
        {
            if (dgvDatos.SelectedRows.Count > 0)
            {
                dgvDatos.Rows.RemoveAt(dgvDatos.SelectedRows[0].Index);
                MessageBox.Show(LanguageManager.T("mb_296464a14b"));
            }
        }

        /// <summary>
        /// Does nothing unless ExecuteCellDoubleClick is set. A RowIndex below zero means a header
        /// click and is ignored. For a data row, it raises ClientSelected and then
        /// ProdutoOrdemCompraSelecionado with values from that row, and finally closes the form.
        /// Subscribers therefore receive the data before the form goes away.
        /// </summary>
        private void dgvDatos_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (!ExecuteCellDoubleClick)
                return;

            if (e.RowIndex >= 0)
            {
                // obter valor da linha e coluna clicada.
                string clientValue  = dgvDatos.Rows[e.RowIndex].Cells[1].Value.ToString();
                // ClientName and ClientId are taken from cells at positions 1 and 0, not by name,
                // so they depend on the grid's column order. With the current order those are
                // cp_id_codigo_produto and id_produto_ordem_compra.
                string clientCelula = dgvDatos.Rows[e.RowIndex].Cells[0].Value.ToString();

                OnClientSelected(new ClientSelectedEventArgs
                {
                    ClientName = clientValue,
                    ClientId = clientCelula,
                });

                // The second event reads its cells by column name through ValorCelulaPorNome, so
                // it does not depend on the column order.
                OnProdutoOrdemCompraSelecionado(new ProdutoOrdemCompraSelecionadoEventArgs()
                {
                    IdProdutoOrdemCompra = ValorCelulaPorNome(e.RowIndex, "id_produto_ordem_compra"),
                    IdCodigoProduto = ValorCelulaPorNome(e.RowIndex, "cp_id_codigo_produto"),
                    CodigoProduto = ValorCelulaPorNome(e.RowIndex, "cp_codigo_produto_5"),
                    NomeProduto = ValorCelulaPorNome(e.RowIndex, "cp_nome_produto"),
                });

                // Closing happens only after both events have been raised. Any handler that needs
                // the grid must finish its work inside the event.
                Close();
            }
        }

        /// <summary>
        /// The null-conditional invoke makes this a no-op when no handler is subscribed. Being
        /// protected virtual, a derived form can override it to change how the event is raised.
        /// </summary>
        protected virtual void OnClientSelected(ClientSelectedEventArgs e)
        {
            // Dispara o evento ClientSelected
            ClientSelected?.Invoke(this, e);
        }


        /// <summary>
        /// Returns _posicaoMatrizParteSistemaProdutoOrdemCompra when the form is not in
        /// double-click selection mode, and the fixed value 9 when it is.
        /// </summary>
        private int f_PosicaoMatrizLinhasDoGrid()
        {
            if (!ExecuteCellDoubleClick)
            {
                return _posicaoMatrizParteSistemaProdutoOrdemCompra;
            }
            else
            {
                return 9;
            }
        }

        /// <summary>
        /// Calls getVisibilidadeBotoesCRUDSistema five times with the same arguments: the position
        /// field, 1, 1 and gv.GlobalVariables.g_IdAreaAcesso. Each call's result supplies the flag
        /// for one toolbar button, so the buttons' visibility depends on the current user's access
        /// area.
        /// </summary>
        private void cargarBotao()
        {
            complexClass mClass = new complexClass();

            tsbAdicinar.Visible =
                mClass.getVisibilidadeBotoesCRUDSistema(
                    _posicaoMatrizParteSistemaProdutoOrdemCompra,
                    1,
                    1,
                    gv.GlobalVariables.g_IdAreaAcesso).visibilidadeTSBbAdicinar;
            tsbAlterar.Visible =
                mClass.getVisibilidadeBotoesCRUDSistema(
                    _posicaoMatrizParteSistemaProdutoOrdemCompra,
                    1,
                    1,
                    gv.GlobalVariables.g_IdAreaAcesso).visibilidadeTSBAlterar;
            tsbExcluir.Visible =
                mClass.getVisibilidadeBotoesCRUDSistema(
                    _posicaoMatrizParteSistemaProdutoOrdemCompra,
                    1,
                    1,
                    gv.GlobalVariables.g_IdAreaAcesso).visibilidadeTSBExcluir;
            tsbExcluirPerm.Visible =
                mClass.getVisibilidadeBotoesCRUDSistema(
                    _posicaoMatrizParteSistemaProdutoOrdemCompra,
                    1,
                    1,
                    gv.GlobalVariables.g_IdAreaAcesso).visibilidadeTSBExcluirPerm;
            tsbRecuperarExcluido.Visible =
                mClass.getVisibilidadeBotoesCRUDSistema(
                    _posicaoMatrizParteSistemaProdutoOrdemCompra,
                    1,
                    1,
                    gv.GlobalVariables.g_IdAreaAcesso).visibilidadeTSBRecuperarExcluido;

        }

        /// <summary>
        /// Appends the next page of records to dgvDatos. It returns at once while a load is running
        /// or after an empty page has been seen. This method never resets paginaAtual, isLastPage
        /// or the grid rows, so a new filtro or idOC continues from the current offset unless the
        /// caller resets those first.
        /// </summary>
        private void cargar(int idOC, string filtro = "")
        {
            if (carregandoDados || isLastPage)
                return;       

            // If consultaGetSetGlobal throws, this flag stays true, and every later call returns
            // at the first check.
            carregandoDados = true;

            // calcula o OFFSET
            int registroPular = paginaAtual * registrosPorPagina;

            Console.WriteLine("filtro: " + filtro);

            // Chama o método consultaGetSetGlobal com paginação
            List<GetSetGlobal> lstGetSetGlobal =
                mclassTblProdutoOrdemCompra.consultaGetSetGlobal(
                    filtro,
                    registrosPorPagina,
                    registroPular,
                    idOC
                );

            // An empty page marks the end of the data. paginaAtual is not advanced and the total
            // label is not updated, so the grid keeps what it already shows.
            if (lstGetSetGlobal.Count == 0)
            {
                isLastPage = true;
                carregandoDados = false;
                return;
            }

            complexClass mComplexClass = new complexClass();

            // Adicionar os registros ao grid       
            for (int i = 0; i < lstGetSetGlobal.Count; i++)
            {
                // RowTemplate.Height applies to rows added after it is set, so it is assigned
                // before each row is added.
                dgvDatos.RowTemplate.Height = ROW_HEIGTH;

                // The ranking position comes from the access area of the user linked to the record
                // (lp_fk_id_area_acesso), not from the current user.
                int posRanking = mComplexClass.ObterPosicaoRanking(
                    lstGetSetGlobal[i].lp_fk_id_area_acesso
                    );

                // Passes the loop index, that ranking, the record's delete and activate flags, and
                // the grid's current row count. The result decides both whether the row is shown
                // and its background colour.
                GetSetGlobal objGetSetGlobal = mComplexClass.getVisibilidadeLinhaDataGrid(
                    i,
                    posRanking,
                    lstGetSetGlobal[i].poc_exluir_produto,
                    lstGetSetGlobal[i].poc_ativar_produto,
                    dgvDatos.Rows.Count);

                // Records whose visibility result is not 1 are skipped. The grid can then hold
                // fewer rows than were fetched, while the OFFSET still counts fetched records. For
                // example, if 5 of 50 records are filtered out, 45 rows are added and the next
                // call still skips 50 per page.
                if (objGetSetGlobal.visibilidadeLinhaDataGrid == 1)
                {
                    this.mclassTblProdutoOrdemCompra.AdicionarLinhaAoDataGridView(
                        dgvDatos,
                        lstGetSetGlobal[i]
                    );

                    // Colours the grid's last row, relying on the row just added by
                    // AdicionarLinhaAoDataGridView being at the end.
                    dgvDatos.Rows[
                        dgvDatos.Rows.Count - 1
                    ].DefaultCellStyle.BackColor = objGetSetGlobal.statusLinhaColor;
                }

            }

            // Incrementa a página atual
            paginaAtual++;

            // The total is the grid's row count, so it grows with each page and counts only the
            // rows that passed the visibility filter.
            tslTotalResultado.Text = LanguageManager.T("comum_total_prefijo") + dgvDatos.Rows.Count.ToString();

            carregandoDados = false;

        } // End_Metodo:: cargar()

        /// <summary>
        /// Runs only when _virtualModoAtivo is set. _virtualModoEventosRegistrados makes sure the
        /// three handlers are subscribed once, so calling this again does not make each event fire
        /// twice.
        /// </summary>
        private void ConfigurarVirtualModeSeAtivo()
        {
            if (!_virtualModoAtivo) return;
            if (!_virtualModoEventosRegistrados)
            {
                dgvDatos.VirtualMode = true; // garantir (já deve estar setado, mas safe)
                // In virtual mode the grid asks for each cell value through CellValueNeeded, so
                // this handler must be in place before rows are shown.
                dgvDatos.CellValueNeeded += DgvDatos_CellValueNeededVirtual;
                dgvDatos.RowPrePaint += DgvDatos_RowPrePaintVirtual;
                // The FormClosed handler is registered together with the grid handlers, under the
                // same once-only flag.
                FormClosed += frmProdutoOrdemCompra_FormClosedVirtual;
                _virtualModoEventosRegistrados = true;
            }
        }

        /// <summary>
        /// Resets the progress indicators to zero, showing "0%" and a total of 0, before a grid
        /// load reports its progress.
        /// </summary>
        private void InicializarIndicadoresProgressoGrid()
        {
            toolStripProgressBar.Visible = true;
            toolStripProgressBar.Value = 0;
            toolStripLabel.Visible = true;
            toolStripLabel.Text = "0%";
            tslTotalResultado.Text = LanguageManager.T("comum_total_prefijo") + "0";
        }

        /// <summary>
        /// Returns without setting e.Value when the row index is outside _cacheLinhasGrid, the
        /// cached row is null, or the column index is past the row's array, so that cell shows
        /// empty. For example, with 100 cached rows, a request for row 100 is ignored. Otherwise
        /// the value is copied straight from the cached array at the column's index.
        /// </summary>
        private void DgvDatos_CellValueNeededVirtual(object sender, DataGridViewCellValueEventArgs e)
        {
            if (!_virtualModoAtivo) return;
            if (e.RowIndex < 0 || e.RowIndex >= _cacheLinhasGrid.Count) return;
            var row = _cacheLinhasGrid[e.RowIndex];
            if (row == null || e.ColumnIndex < 0 || e.ColumnIndex >= row.Length) return;
            e.Value = row[e.ColumnIndex];
        }

        /// <summary>
        /// Looks up the row's colour in _cacheCoresLinhas and writes it only when it differs from
        /// the current back colour. This avoids a style change on every repaint, and indexes beyond
        /// the colour cache leave the row as it is.
        /// </summary>
        private void DgvDatos_RowPrePaintVirtual(object sender, DataGridViewRowPrePaintEventArgs e)
        {
            if (!_virtualModoAtivo) return;
            if (e.RowIndex < 0 || e.RowIndex >= _cacheCoresLinhas.Count) return;
            var cor = _cacheCoresLinhas[e.RowIndex];
            if (dgvDatos.Rows[e.RowIndex].DefaultCellStyle.BackColor != cor)
                dgvDatos.Rows[e.RowIndex].DefaultCellStyle.BackColor = cor;
        }
    }
}
