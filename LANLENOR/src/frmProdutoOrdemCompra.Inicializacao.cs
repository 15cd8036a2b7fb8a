/*
 * Prepares the purchase-order product grid when the form loads and trims the toolbar when the form
 * is opened as a child view. The Load handler first wires the context menu, combo column and grid
 * error handler, then builds a five-row layout, applies the fixed filter and sets up the buttons.
 * Only then does it load data, either through the asynchronous virtual load with progress
 * indicators or synchronously from the numeric id in txtId. After loading it applies child-mode
 * opacity and can hide the top row, then sets column headers, read-only flags and background
 * colours, and finally adjusts column widths. The toolbar trimming and the top-row hiding both key
 * off ChildFormOpacity being above zero, so one value switches the whole child mode.
 */
using LANLENOR.Class;
using System;
using System.Drawing;
using System.Windows.Forms;


namespace LANLENOR
{
    public partial class frmProdutoOrdemCompra : Form, IFormularioTraduzivel
    {
        #region Editar Linha Quanidade Pedida de cada produto
        /// <summary>
        /// Order matters here: the combo column must be configured before any data arrives, and the
        /// header, read-only and colour passes come after loading. Every column named without a
        /// Contains guard must already exist in the grid when this point is reached. The name
        /// indexer yields null for a missing column, and the next property access would then throw
        /// and end the handler early.
        /// </summary>
        private void frmProdutoOrdemCompra_Load(object sender, EventArgs e)
        {
            // The context menu is built first so it is in place before any rows can be shown or
            // right-clicked.
            InicializarContextMenuStrip();

            // Configurar o ComboBoxColumn ANTES de carregar os dados
            ConfigureComboBoxColumn();

            // Adicionando um manipulador de eventos para capturar erros na DataGridView
            dgvInseriCodigo.DataError += new DataGridViewDataErrorEventHandler(dgvInseriCodigo_DataError);

            // Redimensionamento da barra de edição
            tableLayoutPanel1.RowStyles.Clear();
            // RowCount and the five RowStyles added below must match one to one, because later
            // code addresses the styles by index, and index 0 is changed when the edit panel is
            // hidden.
            tableLayoutPanel1.RowCount = 5;
            // Index 0 is this fixed 90-pixel row, which is the row collapsed to zero height
            // further down when PanelEditVisible is false.
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 90F));     // Totalizadores
            // The two 50 percent rows share whatever height the three absolute rows leave. For
            // example, a 600-pixel panel minus 90 + 45 + 30 = 165 leaves 435, so each percent row
            // gets 217.5.
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));      // Produto Ordem Compra
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 45F));     // linha vazia
            // Together with the 50 percent row above, this splits the free height evenly between
            // the product grid and the rendering-files area.
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));      // Arquivos Renderização               
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));     // Botões

            // Aplicar filtro fixo ao grid
            AplicarFiltroFixoDeOrdemCompra();

            //Carrega Botões
            cargarBotao();
            // The sair-only mode runs before the child-mode removal, so both adjustments act on
            // the toolbar that cargarBotao has just built.
            AplicarModoSomenteBotaoSair();
            // This has an effect only in child mode. In a normal window it returns at once and the
            // buttons stay.
            RemoverBotoesGravacaoSeletor();

            // ==================== MODO ASSÍNCRONO COM TIMER ====================
            if (_modoAssincrono)
            {
                // Inicializar indicadores de progresso
                InicializarIndicadoresProgressoGrid();

                // MODO ASSÍNCRONO: Carregar com Timer (NÃO bloquear UI)
                cargarVirtualProdutoOrdemCompra();
            }
            else
            {
                // MODO LEGADO: Carrega formulário com base no ID passado no TextBox (SÍNCRONO)
                if (int.TryParse(txtId.Text, out int idParse))
                {
                    // The second argument is passed as an empty string, so the load is driven only
                    // by the parsed id.
                    cargar(idParse, "");
                }
                else
                {
                    // When txtId is empty or not an integer, nothing is loaded and the grid stays
                    // empty. The message goes only to the console and is never shown to the user.
                    Console.WriteLine("Erro: O valor inserido não é um número válido.");
                }
            }

            // A positive ChildFormOpacity marks child mode. Zero or a negative value leaves
            // opacity and the top row as the designer set them.
            if (ChildFormOpacity > 0)
            {
                // Form.Opacity takes a value from 0 to 1, so the stored opacity is applied
                // directly as the window's transparency.
                this.Opacity = ChildFormOpacity;
                // The edit panel is hidden only when both conditions hold, which means it is never
                // hidden outside child mode.
                if (!PanelEditVisible)
                {
                    // Esconder o painel de edição (linha 0)
                    tableLayoutPanel1.RowStyles[0].Height = 0;
                    // Setting the SizeType to Absolute keeps the zero height fixed instead of
                    // letting the row be treated as a share of the free space.
                    tableLayoutPanel1.RowStyles[0].SizeType = SizeType.Absolute;
                }
            }

            // Nome das Colunas           
            dgvInseriCodigo.Columns["idProdutoOrdemCompra"].HeaderText = LanguageManager.T("idProdutoOrdemCompra");
            // Most headers are looked up through LanguageManager.T by key, so the displayed text
            // follows the current language.
            dgvInseriCodigo.Columns["idCodigoProduto"].HeaderText = LanguageManager.T("tx_9081fa1793");
            // The five product-code headers come from global names rather than translations, so
            // they follow whatever labels the program has set for those code levels.
            dgvInseriCodigo.Columns["codigoProduto_1"].HeaderText = gv.GlobalVariables.g_nlcNome_1;
            dgvInseriCodigo.Columns["codigoProduto_2"].HeaderText = gv.GlobalVariables.g_nlcNome_2;
            dgvInseriCodigo.Columns["codigoProduto_3"].HeaderText = gv.GlobalVariables.g_nlcNome_3;
            dgvInseriCodigo.Columns["codigoProduto_4"].HeaderText = gv.GlobalVariables.g_nlcNome_4;
            dgvInseriCodigo.Columns["codigoProduto_5"].HeaderText = gv.GlobalVariables.g_nlcNome_5;
            dgvInseriCodigo.Columns["quantidadeProduto"].HeaderText = LanguageManager.T("quantidadeProduto");
            // This header and the other literal ones below are shown exactly as written, with no
            // translation.
            dgvInseriCodigo.Columns["idMaterialInterno"].HeaderText = "idMaterialInterno";
            dgvInseriCodigo.Columns["materialInterno"].HeaderText = LanguageManager.T("tx_52333cf843");
            dgvInseriCodigo.Columns["idArquivoGeral"].HeaderText = "id Arq Geral";
            dgvInseriCodigo.Columns["idArquivoIndividual"].HeaderText = LanguageManager.T("idArquivoIndividual");
            dgvInseriCodigo.Columns["id_grupo_acesso"].HeaderText = "id_grupo_acesso";
            dgvInseriCodigo.Columns["id_area_acesso"].HeaderText = "id_area_acesso";
            dgvInseriCodigo.Columns["id_posto_acesso"].HeaderText = "id_posto_acesso";
            
            // Headers dos arquivos STL editáveis (verificar se existem)
            if (dgvInseriCodigo.Columns.Contains("idSTL_edt"))
                dgvInseriCodigo.Columns["idSTL_edt"].HeaderText = LanguageManager.T("idSTL_edt");
            // The STL and _2edt columns are optional, so each is touched only after
            // Columns.Contains confirms it exists. A missing one is skipped silently.
            if (dgvInseriCodigo.Columns.Contains("arquivoSTL_edt"))
                dgvInseriCodigo.Columns["arquivoSTL_edt"].HeaderText = LanguageManager.T("tx_efad75113c");
            if (dgvInseriCodigo.Columns.Contains("idTipoArquivo_2edt"))
                dgvInseriCodigo.Columns["idTipoArquivo_2edt"].HeaderText = LanguageManager.T("idTipoArquivo_2edt");
            if (dgvInseriCodigo.Columns.Contains("tipoArquivo_2edt"))
                dgvInseriCodigo.Columns["tipoArquivo_2edt"].HeaderText = LanguageManager.T("tx_215971ce1c");
            if (dgvInseriCodigo.Columns.Contains("cp_codigo_produto_1_2edt"))
                dgvInseriCodigo.Columns["cp_codigo_produto_1_2edt"].HeaderText = LanguageManager.T("cp_codigo_produto_1_2edt");
            if (dgvInseriCodigo.Columns.Contains("cp_codigo_produto_2_2edt"))
                dgvInseriCodigo.Columns["cp_codigo_produto_2_2edt"].HeaderText = LanguageManager.T("cp_codigo_produto_2_2edt");
            if (dgvInseriCodigo.Columns.Contains("cp_codigo_produto_3_2edt"))
                dgvInseriCodigo.Columns["cp_codigo_produto_3_2edt"].HeaderText = LanguageManager.T("tx_be4e490810");
            if (dgvInseriCodigo.Columns.Contains("cp_codigo_produto_4_2edt"))
                dgvInseriCodigo.Columns["cp_codigo_produto_4_2edt"].HeaderText = LanguageManager.T("tx_fa32b27627");
            if (dgvInseriCodigo.Columns.Contains("cp_codigo_produto_5_2edt"))
                dgvInseriCodigo.Columns["cp_codigo_produto_5_2edt"].HeaderText = LanguageManager.T("tx_4012231063");
            if (dgvInseriCodigo.Columns.Contains("codArquivo_2edt"))
                dgvInseriCodigo.Columns["codArquivo_2edt"].HeaderText = LanguageManager.T("tx_affba1e343");
            if (dgvInseriCodigo.Columns.Contains("uploadCrypto_2edt"))
                dgvInseriCodigo.Columns["uploadCrypto_2edt"].HeaderText = LanguageManager.T("uploadCrypto_2edt");
            if (dgvInseriCodigo.Columns.Contains("megabyteArquivo_2edt"))
                dgvInseriCodigo.Columns["megabyteArquivo_2edt"].HeaderText = LanguageManager.T("megabyteArquivo_2edt");

            // Deixando em ReadOnly as caixas conforme cofigurado       
            dgvInseriCodigo.Columns["idProdutoOrdemCompra"].ReadOnly = true;
            // quantidadeProduto and tipoNovoRepetido are left out of this list, so they remain
            // editable here. They are the two columns tinted yellow below.
            dgvInseriCodigo.Columns["idCodigoProduto"].ReadOnly = true;
            dgvInseriCodigo.Columns["codigoProduto_1"].ReadOnly = true;
            dgvInseriCodigo.Columns["codigoProduto_2"].ReadOnly = true;
            dgvInseriCodigo.Columns["codigoProduto_3"].ReadOnly = true;
            dgvInseriCodigo.Columns["codigoProduto_4"].ReadOnly = true;
            dgvInseriCodigo.Columns["codigoProduto_5"].ReadOnly = true;
            dgvInseriCodigo.Columns["idMaterialInterno"].ReadOnly = true;
            dgvInseriCodigo.Columns["materialInterno"].ReadOnly = true;
            // The supplier columns are locked and coloured here but receive no header text in this
            // handler.
            dgvInseriCodigo.Columns["idFornecedor"].ReadOnly = true;
            dgvInseriCodigo.Columns["nomeFornecedor"].ReadOnly = true;
            dgvInseriCodigo.Columns["idArquivoGeral"].ReadOnly = true;
            dgvInseriCodigo.Columns["idArquivoGeral"].ReadOnly = true;
            dgvInseriCodigo.Columns["codigoArquivoGeral"].ReadOnly = true;
            dgvInseriCodigo.Columns["revisaoArquivoGeral"].ReadOnly = true;
            dgvInseriCodigo.Columns["tipoArquivo"].ReadOnly = true;
            dgvInseriCodigo.Columns["idArquivoIndividual"].ReadOnly = true;
            dgvInseriCodigo.Columns["arquivoCodigoArquivo"].ReadOnly = true;
            dgvInseriCodigo.Columns["arquivoNomeArquivo"].ReadOnly = true;
            dgvInseriCodigo.Columns["arquivoRevisao"].ReadOnly = true;
            dgvInseriCodigo.Columns["arquivoDataRevisao"].ReadOnly = true;
            dgvInseriCodigo.Columns["arquivoRevisaoDescricao"].ReadOnly = true;
            dgvInseriCodigo.Columns["arquivoComentario"].ReadOnly = true;
            dgvInseriCodigo.Columns["arquivoTamanhoArquivo"].ReadOnly = true;
            dgvInseriCodigo.Columns["arquivoTimestamp"].ReadOnly = true;
            dgvInseriCodigo.Columns["id_grupo_acesso"].ReadOnly = true;
            dgvInseriCodigo.Columns["id_area_acesso"].ReadOnly = true;
            dgvInseriCodigo.Columns["id_posto_acesso"].ReadOnly = true;
            
            // ReadOnly para arquivos STL (verificar se existem)
            if (dgvInseriCodigo.Columns.Contains("idSTL_edt"))
                dgvInseriCodigo.Columns["idSTL_edt"].ReadOnly = true;
            // These locks use the same Contains guard as the headers, so they are applied only
            // when the optional column exists.
            if (dgvInseriCodigo.Columns.Contains("arquivoSTL_edt"))
                dgvInseriCodigo.Columns["arquivoSTL_edt"].ReadOnly = true;
            if (dgvInseriCodigo.Columns.Contains("idTipoArquivo_2edt"))
                dgvInseriCodigo.Columns["idTipoArquivo_2edt"].ReadOnly = true;
            if (dgvInseriCodigo.Columns.Contains("tipoArquivo_2edt"))
                dgvInseriCodigo.Columns["tipoArquivo_2edt"].ReadOnly = true;
            if (dgvInseriCodigo.Columns.Contains("cp_codigo_produto_1_2edt"))
                dgvInseriCodigo.Columns["cp_codigo_produto_1_2edt"].ReadOnly = true;
            if (dgvInseriCodigo.Columns.Contains("cp_codigo_produto_2_2edt"))
                dgvInseriCodigo.Columns["cp_codigo_produto_2_2edt"].ReadOnly = true;
            if (dgvInseriCodigo.Columns.Contains("cp_codigo_produto_3_2edt"))
                dgvInseriCodigo.Columns["cp_codigo_produto_3_2edt"].ReadOnly = true;
            if (dgvInseriCodigo.Columns.Contains("cp_codigo_produto_4_2edt"))
                dgvInseriCodigo.Columns["cp_codigo_produto_4_2edt"].ReadOnly = true;
            if (dgvInseriCodigo.Columns.Contains("cp_codigo_produto_5_2edt"))
                dgvInseriCodigo.Columns["cp_codigo_produto_5_2edt"].ReadOnly = true;
            if (dgvInseriCodigo.Columns.Contains("codArquivo_2edt"))
                dgvInseriCodigo.Columns["codArquivo_2edt"].ReadOnly = true;
            if (dgvInseriCodigo.Columns.Contains("uploadCrypto_2edt"))
                dgvInseriCodigo.Columns["uploadCrypto_2edt"].ReadOnly = true;
            if (dgvInseriCodigo.Columns.Contains("megabyteArquivo_2edt"))
                dgvInseriCodigo.Columns["megabyteArquivo_2edt"].ReadOnly = true;

            // Cores das colunas
            dgvInseriCodigo.Columns["idProdutoOrdemCompra"].DefaultCellStyle.BackColor = Color.LightBlue;
            // Colours group related columns visually. Light blue marks the identifier and
            // product-code columns.
            dgvInseriCodigo.Columns["idCodigoProduto"].DefaultCellStyle.BackColor = Color.LightBlue;
            dgvInseriCodigo.Columns["codigoProduto_1"].DefaultCellStyle.BackColor = Color.LightBlue;
            dgvInseriCodigo.Columns["codigoProduto_2"].DefaultCellStyle.BackColor = Color.LightBlue;
            dgvInseriCodigo.Columns["codigoProduto_3"].DefaultCellStyle.BackColor = Color.LightBlue;
            dgvInseriCodigo.Columns["codigoProduto_4"].DefaultCellStyle.BackColor = Color.LightBlue;
            dgvInseriCodigo.Columns["codigoProduto_5"].DefaultCellStyle.BackColor = Color.LightBlue;
            // Light yellow marks the only two columns this handler leaves editable, so the user
            // can see where input is expected.
            dgvInseriCodigo.Columns["quantidadeProduto"].DefaultCellStyle.BackColor = Color.LightYellow;
            dgvInseriCodigo.Columns["tipoNovoRepetido"].DefaultCellStyle.BackColor = Color.LightYellow;
            // Light gray marks the internal material columns, and peach marks the supplier
            // columns.
            dgvInseriCodigo.Columns["idMaterialInterno"].DefaultCellStyle.BackColor = Color.LightGray;
            dgvInseriCodigo.Columns["materialInterno"].DefaultCellStyle.BackColor = Color.LightGray;
            dgvInseriCodigo.Columns["idFornecedor"].DefaultCellStyle.BackColor = Color.PeachPuff;
            dgvInseriCodigo.Columns["nomeFornecedor"].DefaultCellStyle.BackColor = Color.PeachPuff;
            // Lavender marks the general-file columns.
            dgvInseriCodigo.Columns["idArquivoGeral"].DefaultCellStyle.BackColor = Color.Lavender;
            dgvInseriCodigo.Columns["codigoArquivoGeral"].DefaultCellStyle.BackColor = Color.Lavender;
            dgvInseriCodigo.Columns["revisaoArquivoGeral"].DefaultCellStyle.BackColor = Color.Lavender;
            // idTipoArquivo is coloured with the file group but is not in the read-only list
            // above.
            dgvInseriCodigo.Columns["idTipoArquivo"].DefaultCellStyle.BackColor = Color.LightGreen;
            dgvInseriCodigo.Columns["tipoArquivo"].DefaultCellStyle.BackColor = Color.LightGreen;
            dgvInseriCodigo.Columns["idArquivoIndividual"].DefaultCellStyle.BackColor = Color.LightGreen;
            dgvInseriCodigo.Columns["arquivoCodigoArquivo"].DefaultCellStyle.BackColor = Color.LightGreen;
            dgvInseriCodigo.Columns["arquivoNomeArquivo"].DefaultCellStyle.BackColor = Color.LightGreen;
            dgvInseriCodigo.Columns["arquivoRevisao"].DefaultCellStyle.BackColor = Color.LightGreen;
            dgvInseriCodigo.Columns["arquivoDataRevisao"].DefaultCellStyle.BackColor = Color.LightGreen;
            dgvInseriCodigo.Columns["arquivoRevisaoDescricao"].DefaultCellStyle.BackColor = Color.LightGreen;
            dgvInseriCodigo.Columns["arquivoComentario"].DefaultCellStyle.BackColor = Color.LightGreen;
            dgvInseriCodigo.Columns["arquivoTamanhoArquivo"].DefaultCellStyle.BackColor = Color.LightGreen;
            dgvInseriCodigo.Columns["arquivoTimestamp"].DefaultCellStyle.BackColor = Color.LightGreen;
            // arquivo_peso_produto is referenced without a guard, so it must be present, just like
            // the other unguarded names.
            dgvInseriCodigo.Columns["arquivo_peso_produto"].DefaultCellStyle.BackColor = Color.LightGreen;
            // Light salmon marks the three access-control id columns.
            dgvInseriCodigo.Columns["id_grupo_acesso"].DefaultCellStyle.BackColor = Color.LightSalmon;
            dgvInseriCodigo.Columns["id_area_acesso"].DefaultCellStyle.BackColor = Color.LightSalmon;
            dgvInseriCodigo.Columns["id_posto_acesso"].DefaultCellStyle.BackColor = Color.LightSalmon;
            
            // Cores para arquivos STL
            if (dgvInseriCodigo.Columns.Contains("idSTL_edt"))
                dgvInseriCodigo.Columns["idSTL_edt"].DefaultCellStyle.BackColor = Color.LightSteelBlue;
            // Light steel blue marks the optional STL and _2edt group, applied under the same
            // existence guard as before.
            if (dgvInseriCodigo.Columns.Contains("arquivoSTL_edt"))
                dgvInseriCodigo.Columns["arquivoSTL_edt"].DefaultCellStyle.BackColor = Color.LightSteelBlue;
            if (dgvInseriCodigo.Columns.Contains("idTipoArquivo_2edt"))
                dgvInseriCodigo.Columns["idTipoArquivo_2edt"].DefaultCellStyle.BackColor = Color.LightSteelBlue;
            if (dgvInseriCodigo.Columns.Contains("tipoArquivo_2edt"))
                dgvInseriCodigo.Columns["tipoArquivo_2edt"].DefaultCellStyle.BackColor = Color.LightSteelBlue;
            if (dgvInseriCodigo.Columns.Contains("cp_codigo_produto_1_2edt"))
                dgvInseriCodigo.Columns["cp_codigo_produto_1_2edt"].DefaultCellStyle.BackColor = Color.LightSteelBlue;
            if (dgvInseriCodigo.Columns.Contains("cp_codigo_produto_2_2edt"))
                dgvInseriCodigo.Columns["cp_codigo_produto_2_2edt"].DefaultCellStyle.BackColor = Color.LightSteelBlue;
            if (dgvInseriCodigo.Columns.Contains("cp_codigo_produto_3_2edt"))
                dgvInseriCodigo.Columns["cp_codigo_produto_3_2edt"].DefaultCellStyle.BackColor = Color.LightSteelBlue;
            if (dgvInseriCodigo.Columns.Contains("cp_codigo_produto_4_2edt"))
                dgvInseriCodigo.Columns["cp_codigo_produto_4_2edt"].DefaultCellStyle.BackColor = Color.LightSteelBlue;
            if (dgvInseriCodigo.Columns.Contains("cp_codigo_produto_5_2edt"))
                dgvInseriCodigo.Columns["cp_codigo_produto_5_2edt"].DefaultCellStyle.BackColor = Color.LightSteelBlue;
            if (dgvInseriCodigo.Columns.Contains("codArquivo_2edt"))
                dgvInseriCodigo.Columns["codArquivo_2edt"].DefaultCellStyle.BackColor = Color.LightSteelBlue;
            if (dgvInseriCodigo.Columns.Contains("uploadCrypto_2edt"))
                dgvInseriCodigo.Columns["uploadCrypto_2edt"].DefaultCellStyle.BackColor = Color.LightSteelBlue;
            if (dgvInseriCodigo.Columns.Contains("megabyteArquivo_2edt"))
                dgvInseriCodigo.Columns["megabyteArquivo_2edt"].DefaultCellStyle.BackColor = Color.LightSteelBlue;

            // Widths are adjusted last, so they reflect the final headers and styles set above.
            AjustarColunasManualmente();
        }
        /// <summary>
        /// Removes the recording and editing buttons from the toolbar when the form is shown as a
        /// child view, leaving it browse-only.
        /// </summary>
        private void RemoverBotoesGravacaoSeletor()
        {
            // It uses the same child-mode test as the Load handler, so a zero or negative opacity
            // means a normal window and no buttons are removed.
            if (ChildFormOpacity <= 0)
                return;

            // The eight buttons are gathered into one array so they can all be removed in a single
            // loop.
            foreach (var item in new ToolStripItem[] { tsbAdicinar, tsbAlterar, tsbExcluir, tsbExcluirPerm, tsbRecuperarExcluido, tsbSalvarEnviar, tsbGuardar, tsbSendUpload })
            {
                // The null and Contains checks skip buttons that are absent or already removed, so
                // running this again does no harm. Removed items are taken off the toolbar but not
                // disposed.
                if (item != null && toolStrip1.Items.Contains(item))
                    toolStrip1.Items.Remove(item);
            }
        }       

        #endregion Editar Linha Quanidade Pedida de cada produto
    }
}
