namespace LANLENOR
{
    partial class frmProdutoOrdemCompra
    {
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmProdutoOrdemCompra));
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripProgressBar = new System.Windows.Forms.ToolStripProgressBar();
            this.toolStripLabel = new System.Windows.Forms.ToolStripLabel();
            this.tssTotalResultado = new System.Windows.Forms.ToolStripSeparator();
            this.tslTotalResultado = new System.Windows.Forms.ToolStripLabel();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.tsbSair = new System.Windows.Forms.ToolStripButton();
            this.tsbSalvarEnviar = new System.Windows.Forms.ToolStripButton();
            this.tsbGuardar = new System.Windows.Forms.ToolStripButton();
            this.tsbAdicinar = new System.Windows.Forms.ToolStripButton();
            this.tsbAlterar = new System.Windows.Forms.ToolStripButton();
            this.tsbExcluir = new System.Windows.Forms.ToolStripButton();
            this.tsbExcluirPerm = new System.Windows.Forms.ToolStripButton();
            this.tsbRecuperarExcluido = new System.Windows.Forms.ToolStripButton();
            this.tsbAtualizaGrid = new System.Windows.Forms.ToolStripButton();
            this.tsbClearUpload = new System.Windows.Forms.ToolStripButton();
            this.tsbSendUpload = new System.Windows.Forms.ToolStripButton();
            this.dgvDatos = new System.Windows.Forms.DataGridView();
            this.id_produto_ordem_compra = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.cp_id_codigo_produto = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.cp_codigo_produto_1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.cp_codigo_produto_2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.cp_codigo_produto_3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.cp_codigo_produto_4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.cp_codigo_produto_5 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.cp_nome_produto = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.poc_quantidade_produto = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.id_material_produto_fabricante = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.mp_nome = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.poc_comentario = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.poc_fk_id_fornecedor = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.for_razao_social = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.id_tipo_desenho = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.tide_nome = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.id_tipo_maquina = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.tima_nome = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.id_familia_produto = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.fprod_nome = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.id_familia_maquina = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.fmaq_nome = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.id_ordem_compra = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.oc_codigo = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.oc_status_percent = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.oc_local_entrega = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.oc_data_ordem_compra = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.oc_data_recebimento = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.oc_data_divulgacao_interna = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.oc_data_entrega_cliente = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.oc_data_entrega_proveedor = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.oc_status_ordem_compra = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.oc_comentario = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.oc_id_cliente = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.oc_id_login_password = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.oc_excluir = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.oc_ativo = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.cli_nome = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.cli_unidade = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.cli_id_client = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.poc_timestamp = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.poc_fk_id_ordem_compra = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.poc_fk_id_codigo_produto = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.poc_fk_id_material_produto_fabricante = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.poc_id_arquivo_geral = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.codigo_arquivo_geral = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.revisao_arquivo_geral = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.poc_id_arquivo_individual = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.poc_ativar_produto = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.poc_exluir_produto = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.poc_fk_id_company = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.poc_fk_id_login_password = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.id_arquivo = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.arquivo_codigo_arquivo = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.arquivo_nome_arquivo = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.arquivo_revisao = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.arquivo_data_revisao = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.arquivo_revisao_descricao = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.arquivo_comentario = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.arquivo_tamanho_arquivo = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.arquivo_timestamp = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.arquivo_peso_produto_kg = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.pessoa_email = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.pessoa_nome = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.pessoa_sobrenome = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.lp_fk_id_grupo_acesso = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.lp_fk_id_area_acesso = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.lp_fk_id_posto_acesso = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.idSTL = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.arquivoSTL = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.idTipoArquivo_2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.tipoArquivo_2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.cp_codigo_produto_1_2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.cp_codigo_produto_2_2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.cp_codigo_produto_3_2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.cp_codigo_produto_4_2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.cp_codigo_produto_5_2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.codArquivo_2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.uploadCrypto_2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.megabyteArquivo_2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.txt_frmProdutoOrdemCompra_buscar = new System.Windows.Forms.TextBox();
            this.pnl_frmProdutoOrdemCompra_edt = new System.Windows.Forms.Panel();
            this.btnOpenFrmOrdemCompra = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.txtComentario = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.txtNomeCliente = new System.Windows.Forms.TextBox();
            this.txtId = new System.Windows.Forms.TextBox();
            this.txtReferenciaCotizacion = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.dgvInseriCodigo = new System.Windows.Forms.DataGridView();
            this.idProdutoOrdemCompra = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.idCodigoProduto = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.codigoProduto_1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.codigoProduto_2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.codigoProduto_3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.codigoProduto_4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.codigoProduto_5 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.quantidadeProduto = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.tipoNovoRepetido = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.idMaterialInterno = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.materialInterno = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.idFornecedor = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.nomeFornecedor = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.idArquivoGeral = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.codigoArquivoGeral = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.revisaoArquivoGeral = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.idTipoArquivo = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.tipoArquivo = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.idArquivoIndividual = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.arquivoCodigoArquivo = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.arquivoNomeArquivo = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.arquivoRevisao = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.arquivoDataRevisao = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.arquivoRevisaoDescricao = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.arquivoComentario = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.arquivoTamanhoArquivo = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.arquivoTimestamp = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.arquivo_peso_produto = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.id_grupo_acesso = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.id_area_acesso = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.id_posto_acesso = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.idSTL_edt = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.arquivoSTL_edt = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.idTipoArquivo_2edt = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.tipoArquivo_2edt = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.cp_codigo_produto_1_2edt = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.cp_codigo_produto_2_2edt = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.cp_codigo_produto_3_2edt = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.cp_codigo_produto_4_2edt = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.cp_codigo_produto_5_2edt = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.codArquivo_2edt = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.uploadCrypto_2edt = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.megabyteArquivo_2edt = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel3 = new System.Windows.Forms.Panel();
            this.panel4 = new System.Windows.Forms.Panel();
            this.panel5 = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.cmtDGVDatos = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvDatos)).BeginInit();
            this.pnl_frmProdutoOrdemCompra_edt.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvInseriCodigo)).BeginInit();
            this.tableLayoutPanel1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panel3.SuspendLayout();
            this.panel4.SuspendLayout();
            this.panel5.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();

            resources.ApplyResources(this.toolStrip1, "toolStrip1");
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripProgressBar,
            this.toolStripLabel,
            this.tssTotalResultado,
            this.tslTotalResultado,
            this.toolStripSeparator1,
            this.tsbSair,
            this.tsbSalvarEnviar,
            this.tsbGuardar,
            this.tsbAdicinar,
            this.tsbAlterar,
            this.tsbExcluir,
            this.tsbExcluirPerm,
            this.tsbRecuperarExcluido,
            this.tsbAtualizaGrid,
            this.tsbClearUpload,
            this.tsbSendUpload});
            this.toolStrip1.Name = "toolStrip1";

            // 
            // toolStripProgressBar
            // 
            this.toolStripProgressBar.Name = "toolStripProgressBar";
            resources.ApplyResources(this.toolStripProgressBar, "toolStripProgressBar");
            // 
            // toolStripLabel
            // 
            this.toolStripLabel.Name = "toolStripLabel";
            resources.ApplyResources(this.toolStripLabel, "toolStripLabel");
            // 
            // tssTotalResultado
            // 
            this.tssTotalResultado.Name = "tssTotalResultado";
            resources.ApplyResources(this.tssTotalResultado, "tssTotalResultado");
            // 
            // tslTotalResultado
            // 
            this.tslTotalResultado.Name = "tslTotalResultado";
            resources.ApplyResources(this.tslTotalResultado, "tslTotalResultado");
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // tsbSair
            // 
            this.tsbSair.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbSair.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbSair.Image = global::LANLENOR.Properties.Resources.Sair_cancelar;
            resources.ApplyResources(this.tsbSair, "tsbSair");
            this.tsbSair.Name = "tsbSair";
            this.tsbSair.Click += new System.EventHandler(this.tsbSair_Click);
            // 
            // tsbSalvarEnviar
            // 
            this.tsbSalvarEnviar.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbSalvarEnviar.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbSalvarEnviar.Image = global::LANLENOR.Properties.Resources.salvar_enviar;
            resources.ApplyResources(this.tsbSalvarEnviar, "tsbSalvarEnviar");
            this.tsbSalvarEnviar.Name = "tsbSalvarEnviar";
            // 
            // tsbGuardar
            // 
            this.tsbGuardar.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbGuardar.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbGuardar.Image = global::LANLENOR.Properties.Resources.salvar;
            resources.ApplyResources(this.tsbGuardar, "tsbGuardar");
            this.tsbGuardar.Name = "tsbGuardar";
            // 
            // tsbAdicinar
            // 
            this.tsbAdicinar.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbAdicinar.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbAdicinar.Image = global::LANLENOR.Properties.Resources.agregar;
            resources.ApplyResources(this.tsbAdicinar, "tsbAdicinar");
            this.tsbAdicinar.Name = "tsbAdicinar";
            this.tsbAdicinar.Click += new System.EventHandler(this.tsbAdicinar_Click);
            // 
            // tsbAlterar
            // 
            this.tsbAlterar.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbAlterar.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbAlterar.Image = global::LANLENOR.Properties.Resources.alterar;
            resources.ApplyResources(this.tsbAlterar, "tsbAlterar");
            this.tsbAlterar.Name = "tsbAlterar";
            this.tsbAlterar.Click += new System.EventHandler(this.tsbAlterar_Click);
            // 
            // tsbExcluir
            // 
            this.tsbExcluir.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbExcluir.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbExcluir.Image = global::LANLENOR.Properties.Resources.deletar;
            resources.ApplyResources(this.tsbExcluir, "tsbExcluir");
            this.tsbExcluir.Name = "tsbExcluir";
            this.tsbExcluir.Click += new System.EventHandler(this.tsbExcluir_Click);
            // 
            // tsbExcluirPerm
            // 
            this.tsbExcluirPerm.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbExcluirPerm.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbExcluirPerm.Image = global::LANLENOR.Properties.Resources.deletar_permanente;
            resources.ApplyResources(this.tsbExcluirPerm, "tsbExcluirPerm");
            this.tsbExcluirPerm.Name = "tsbExcluirPerm";
            this.tsbExcluirPerm.Click += new System.EventHandler(this.tsbExcluirPerm_Click);
            // 
            // tsbRecuperarExcluido
            // 
            this.tsbRecuperarExcluido.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbRecuperarExcluido.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbRecuperarExcluido.Image = global::LANLENOR.Properties.Resources.icons8_reestablecer_las_bases_de_datos_30;
            resources.ApplyResources(this.tsbRecuperarExcluido, "tsbRecuperarExcluido");
            this.tsbRecuperarExcluido.Name = "tsbRecuperarExcluido";
            this.tsbRecuperarExcluido.Click += new System.EventHandler(this.tsbRecuperarExcluido_Click);
            // 
            // tsbAtualizaGrid
            // 
            this.tsbAtualizaGrid.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbAtualizaGrid.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbAtualizaGrid.Image = global::LANLENOR.Properties.Resources.atualizar;
            resources.ApplyResources(this.tsbAtualizaGrid, "tsbAtualizaGrid");
            this.tsbAtualizaGrid.Name = "tsbAtualizaGrid";
            this.tsbAtualizaGrid.Click += new System.EventHandler(this.tsbAtualizaGrid_Click);
            // 
            // tsbClearUpload
            // 
            this.tsbClearUpload.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbClearUpload.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbClearUpload.Image = global::LANLENOR.Properties.Resources.clear_upload;
            resources.ApplyResources(this.tsbClearUpload, "tsbClearUpload");
            this.tsbClearUpload.Name = "tsbClearUpload";
            this.tsbClearUpload.Click += new System.EventHandler(this.tsbClearUpload_Click);
            // 
            // tsbSendUpload
            // 
            this.tsbSendUpload.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbSendUpload.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbSendUpload.Image = global::LANLENOR.Properties.Resources.send_upload;
            resources.ApplyResources(this.tsbSendUpload, "tsbSendUpload");
            this.tsbSendUpload.Name = "tsbSendUpload";
            this.tsbSendUpload.Click += new System.EventHandler(this.tsbSendUpload_Click);
            // 
            // dgvDatos
            // 
            this.dgvDatos.AllowUserToAddRows = false;
            this.dgvDatos.AllowUserToDeleteRows = false;
            this.dgvDatos.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dgvDatos.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvDatos.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.id_produto_ordem_compra,
            this.cp_id_codigo_produto,
            this.cp_codigo_produto_1,
            this.cp_codigo_produto_2,
            this.cp_codigo_produto_3,
            this.cp_codigo_produto_4,
            this.cp_codigo_produto_5,
            this.cp_nome_produto,
            this.poc_quantidade_produto,
            this.id_material_produto_fabricante,
            this.mp_nome,
            this.poc_comentario,
            this.poc_fk_id_fornecedor,
            this.for_razao_social,
            this.id_tipo_desenho,
            this.tide_nome,
            this.id_tipo_maquina,
            this.tima_nome,
            this.id_familia_produto,
            this.fprod_nome,
            this.id_familia_maquina,
            this.fmaq_nome,
            this.id_ordem_compra,
            this.oc_codigo,
            this.oc_status_percent,
            this.oc_local_entrega,
            this.oc_data_ordem_compra,
            this.oc_data_recebimento,
            this.oc_data_divulgacao_interna,
            this.oc_data_entrega_cliente,
            this.oc_data_entrega_proveedor,
            this.oc_status_ordem_compra,
            this.oc_comentario,
            this.oc_id_cliente,
            this.oc_id_login_password,
            this.oc_excluir,
            this.oc_ativo,
            this.cli_nome,
            this.cli_unidade,
            this.cli_id_client,
            this.poc_timestamp,
            this.poc_fk_id_ordem_compra,
            this.poc_fk_id_codigo_produto,
            this.poc_fk_id_material_produto_fabricante,
            this.poc_id_arquivo_geral,
            this.codigo_arquivo_geral,
            this.revisao_arquivo_geral,
            this.poc_id_arquivo_individual,
            this.poc_ativar_produto,
            this.poc_exluir_produto,
            this.poc_fk_id_company,
            this.poc_fk_id_login_password,
            this.id_arquivo,
            this.arquivo_codigo_arquivo,
            this.arquivo_nome_arquivo,
            this.arquivo_revisao,
            this.arquivo_data_revisao,
            this.arquivo_revisao_descricao,
            this.arquivo_comentario,
            this.arquivo_tamanho_arquivo,
            this.arquivo_timestamp,
            this.arquivo_peso_produto_kg,
            this.pessoa_email,
            this.pessoa_nome,
            this.pessoa_sobrenome,
            this.lp_fk_id_grupo_acesso,
            this.lp_fk_id_area_acesso,
            this.lp_fk_id_posto_acesso,
            this.idSTL,
            this.arquivoSTL,
            this.idTipoArquivo_2,
            this.tipoArquivo_2,
            this.cp_codigo_produto_1_2,
            this.cp_codigo_produto_2_2,
            this.cp_codigo_produto_3_2,
            this.cp_codigo_produto_4_2,
            this.cp_codigo_produto_5_2,
            this.codArquivo_2,
            this.uploadCrypto_2,
            this.megabyteArquivo_2});
            resources.ApplyResources(this.dgvDatos, "dgvDatos");
            this.dgvDatos.Name = "dgvDatos";
            this.dgvDatos.ReadOnly = true;
            this.dgvDatos.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvDatos_CellClick);
            this.dgvDatos.Scroll += new System.Windows.Forms.ScrollEventHandler(this.dgvDatos_Scroll);
            // 
            // id_produto_ordem_compra
            // 
            resources.ApplyResources(this.id_produto_ordem_compra, "id_produto_ordem_compra");
            this.id_produto_ordem_compra.Name = "id_produto_ordem_compra";
            this.id_produto_ordem_compra.ReadOnly = true;
            // 
            // cp_id_codigo_produto
            // 
            resources.ApplyResources(this.cp_id_codigo_produto, "cp_id_codigo_produto");
            this.cp_id_codigo_produto.Name = "cp_id_codigo_produto";
            this.cp_id_codigo_produto.ReadOnly = true;
            // 
            // cp_codigo_produto_1
            // 
            resources.ApplyResources(this.cp_codigo_produto_1, "cp_codigo_produto_1");
            this.cp_codigo_produto_1.Name = "cp_codigo_produto_1";
            this.cp_codigo_produto_1.ReadOnly = true;
            // 
            // cp_codigo_produto_2
            // 
            resources.ApplyResources(this.cp_codigo_produto_2, "cp_codigo_produto_2");
            this.cp_codigo_produto_2.Name = "cp_codigo_produto_2";
            this.cp_codigo_produto_2.ReadOnly = true;
            // 
            // cp_codigo_produto_3
            // 
            resources.ApplyResources(this.cp_codigo_produto_3, "cp_codigo_produto_3");
            this.cp_codigo_produto_3.Name = "cp_codigo_produto_3";
            this.cp_codigo_produto_3.ReadOnly = true;
            // 
            // cp_codigo_produto_4
            // 
            resources.ApplyResources(this.cp_codigo_produto_4, "cp_codigo_produto_4");
            this.cp_codigo_produto_4.Name = "cp_codigo_produto_4";
            this.cp_codigo_produto_4.ReadOnly = true;
            // 
            // cp_codigo_produto_5
            // 
            resources.ApplyResources(this.cp_codigo_produto_5, "cp_codigo_produto_5");
            this.cp_codigo_produto_5.Name = "cp_codigo_produto_5";
            this.cp_codigo_produto_5.ReadOnly = true;
            // 
            // cp_nome_produto
            // 
            resources.ApplyResources(this.cp_nome_produto, "cp_nome_produto");
            this.cp_nome_produto.Name = "cp_nome_produto";
            this.cp_nome_produto.ReadOnly = true;
            // 
            // poc_quantidade_produto
            // 
            resources.ApplyResources(this.poc_quantidade_produto, "poc_quantidade_produto");
            this.poc_quantidade_produto.Name = "poc_quantidade_produto";
            this.poc_quantidade_produto.ReadOnly = true;
            // 
            // id_material_produto_fabricante
            // 
            resources.ApplyResources(this.id_material_produto_fabricante, "id_material_produto_fabricante");
            this.id_material_produto_fabricante.Name = "id_material_produto_fabricante";
            this.id_material_produto_fabricante.ReadOnly = true;
            // 
            // mp_nome
            // 
            resources.ApplyResources(this.mp_nome, "mp_nome");
            this.mp_nome.Name = "mp_nome";
            this.mp_nome.ReadOnly = true;
            // 
            // poc_comentario
            // 
            resources.ApplyResources(this.poc_comentario, "poc_comentario");
            this.poc_comentario.Name = "poc_comentario";
            this.poc_comentario.ReadOnly = true;
            // 
            // poc_fk_id_fornecedor
            // 
            resources.ApplyResources(this.poc_fk_id_fornecedor, "poc_fk_id_fornecedor");
            this.poc_fk_id_fornecedor.Name = "poc_fk_id_fornecedor";
            this.poc_fk_id_fornecedor.ReadOnly = true;
            // 
            // for_razao_social
            // 
            resources.ApplyResources(this.for_razao_social, "for_razao_social");
            this.for_razao_social.Name = "for_razao_social";
            this.for_razao_social.ReadOnly = true;
            // 
            // id_tipo_desenho
            // 
            resources.ApplyResources(this.id_tipo_desenho, "id_tipo_desenho");
            this.id_tipo_desenho.Name = "id_tipo_desenho";
            this.id_tipo_desenho.ReadOnly = true;
            // 
            // tide_nome
            // 
            resources.ApplyResources(this.tide_nome, "tide_nome");
            this.tide_nome.Name = "tide_nome";
            this.tide_nome.ReadOnly = true;
            // 
            // id_tipo_maquina
            // 
            resources.ApplyResources(this.id_tipo_maquina, "id_tipo_maquina");
            this.id_tipo_maquina.Name = "id_tipo_maquina";
            this.id_tipo_maquina.ReadOnly = true;
            // 
            // tima_nome
            // 
            resources.ApplyResources(this.tima_nome, "tima_nome");
            this.tima_nome.Name = "tima_nome";
            this.tima_nome.ReadOnly = true;
            // 
            // id_familia_produto
            // 
            resources.ApplyResources(this.id_familia_produto, "id_familia_produto");
            this.id_familia_produto.Name = "id_familia_produto";
            this.id_familia_produto.ReadOnly = true;
            // 
            // fprod_nome
            // 
            resources.ApplyResources(this.fprod_nome, "fprod_nome");
            this.fprod_nome.Name = "fprod_nome";
            this.fprod_nome.ReadOnly = true;
            // 
            // id_familia_maquina
            // 
            resources.ApplyResources(this.id_familia_maquina, "id_familia_maquina");
            this.id_familia_maquina.Name = "id_familia_maquina";
            this.id_familia_maquina.ReadOnly = true;
            // 
            // fmaq_nome
            // 
            resources.ApplyResources(this.fmaq_nome, "fmaq_nome");
            this.fmaq_nome.Name = "fmaq_nome";
            this.fmaq_nome.ReadOnly = true;
            // 
            // id_ordem_compra
            // 
            resources.ApplyResources(this.id_ordem_compra, "id_ordem_compra");
            this.id_ordem_compra.Name = "id_ordem_compra";
            this.id_ordem_compra.ReadOnly = true;
            // 
            // oc_codigo
            // 
            resources.ApplyResources(this.oc_codigo, "oc_codigo");
            this.oc_codigo.Name = "oc_codigo";
            this.oc_codigo.ReadOnly = true;
            // 
            // oc_status_percent
            // 
            resources.ApplyResources(this.oc_status_percent, "oc_status_percent");
            this.oc_status_percent.Name = "oc_status_percent";
            this.oc_status_percent.ReadOnly = true;
            // 
            // oc_local_entrega
            // 
            resources.ApplyResources(this.oc_local_entrega, "oc_local_entrega");
            this.oc_local_entrega.Name = "oc_local_entrega";
            this.oc_local_entrega.ReadOnly = true;
            // 
            // oc_data_ordem_compra
            // 
            resources.ApplyResources(this.oc_data_ordem_compra, "oc_data_ordem_compra");
            this.oc_data_ordem_compra.Name = "oc_data_ordem_compra";
            this.oc_data_ordem_compra.ReadOnly = true;
            // 
            // oc_data_recebimento
            // 
            resources.ApplyResources(this.oc_data_recebimento, "oc_data_recebimento");
            this.oc_data_recebimento.Name = "oc_data_recebimento";
            this.oc_data_recebimento.ReadOnly = true;
            // 
            // oc_data_divulgacao_interna
            // 
            resources.ApplyResources(this.oc_data_divulgacao_interna, "oc_data_divulgacao_interna");
            this.oc_data_divulgacao_interna.Name = "oc_data_divulgacao_interna";
            this.oc_data_divulgacao_interna.ReadOnly = true;
            // 
            // oc_data_entrega_cliente
            // 
            resources.ApplyResources(this.oc_data_entrega_cliente, "oc_data_entrega_cliente");
            this.oc_data_entrega_cliente.Name = "oc_data_entrega_cliente";
            this.oc_data_entrega_cliente.ReadOnly = true;
            // 
            // oc_data_entrega_proveedor
            // 
            resources.ApplyResources(this.oc_data_entrega_proveedor, "oc_data_entrega_proveedor");
            this.oc_data_entrega_proveedor.Name = "oc_data_entrega_proveedor";
            this.oc_data_entrega_proveedor.ReadOnly = true;
            // 
            // oc_status_ordem_compra
            // 
            resources.ApplyResources(this.oc_status_ordem_compra, "oc_status_ordem_compra");
            this.oc_status_ordem_compra.Name = "oc_status_ordem_compra";
            this.oc_status_ordem_compra.ReadOnly = true;
            // 
            // oc_comentario
            // 
            resources.ApplyResources(this.oc_comentario, "oc_comentario");
            this.oc_comentario.Name = "oc_comentario";
            this.oc_comentario.ReadOnly = true;
            // 
            // oc_id_cliente
            // 
            resources.ApplyResources(this.oc_id_cliente, "oc_id_cliente");
            this.oc_id_cliente.Name = "oc_id_cliente";
            this.oc_id_cliente.ReadOnly = true;
            // 
            // oc_id_login_password
            // 
            resources.ApplyResources(this.oc_id_login_password, "oc_id_login_password");
            this.oc_id_login_password.Name = "oc_id_login_password";
            this.oc_id_login_password.ReadOnly = true;
            // 
            // oc_excluir
            // 
            resources.ApplyResources(this.oc_excluir, "oc_excluir");
            this.oc_excluir.Name = "oc_excluir";
            this.oc_excluir.ReadOnly = true;
            // 
            // oc_ativo
            // 
            resources.ApplyResources(this.oc_ativo, "oc_ativo");
            this.oc_ativo.Name = "oc_ativo";
            this.oc_ativo.ReadOnly = true;
            // 
            // cli_nome
            // 
            resources.ApplyResources(this.cli_nome, "cli_nome");
            this.cli_nome.Name = "cli_nome";
            this.cli_nome.ReadOnly = true;
            // 
            // cli_unidade
            // 
            resources.ApplyResources(this.cli_unidade, "cli_unidade");
            this.cli_unidade.Name = "cli_unidade";
            this.cli_unidade.ReadOnly = true;
            // 
            // cli_id_client
            // 
            resources.ApplyResources(this.cli_id_client, "cli_id_client");
            this.cli_id_client.Name = "cli_id_client";
            this.cli_id_client.ReadOnly = true;
            // 
            // poc_timestamp
            // 
            resources.ApplyResources(this.poc_timestamp, "poc_timestamp");
            this.poc_timestamp.Name = "poc_timestamp";
            this.poc_timestamp.ReadOnly = true;
            // 
            // poc_fk_id_ordem_compra
            // 
            resources.ApplyResources(this.poc_fk_id_ordem_compra, "poc_fk_id_ordem_compra");
            this.poc_fk_id_ordem_compra.Name = "poc_fk_id_ordem_compra";
            this.poc_fk_id_ordem_compra.ReadOnly = true;
            // 
            // poc_fk_id_codigo_produto
            // 
            resources.ApplyResources(this.poc_fk_id_codigo_produto, "poc_fk_id_codigo_produto");
            this.poc_fk_id_codigo_produto.Name = "poc_fk_id_codigo_produto";
            this.poc_fk_id_codigo_produto.ReadOnly = true;
            // 
            // poc_fk_id_material_produto_fabricante
            // 
            resources.ApplyResources(this.poc_fk_id_material_produto_fabricante, "poc_fk_id_material_produto_fabricante");
            this.poc_fk_id_material_produto_fabricante.Name = "poc_fk_id_material_produto_fabricante";
            this.poc_fk_id_material_produto_fabricante.ReadOnly = true;
            // 
            // poc_id_arquivo_geral
            // 
            resources.ApplyResources(this.poc_id_arquivo_geral, "poc_id_arquivo_geral");
            this.poc_id_arquivo_geral.Name = "poc_id_arquivo_geral";
            this.poc_id_arquivo_geral.ReadOnly = true;
            // 
            // codigo_arquivo_geral
            // 
            resources.ApplyResources(this.codigo_arquivo_geral, "codigo_arquivo_geral");
            this.codigo_arquivo_geral.Name = "codigo_arquivo_geral";
            this.codigo_arquivo_geral.ReadOnly = true;
            // 
            // revisao_arquivo_geral
            // 
            resources.ApplyResources(this.revisao_arquivo_geral, "revisao_arquivo_geral");
            this.revisao_arquivo_geral.Name = "revisao_arquivo_geral";
            this.revisao_arquivo_geral.ReadOnly = true;
            // 
            // poc_id_arquivo_individual
            // 
            resources.ApplyResources(this.poc_id_arquivo_individual, "poc_id_arquivo_individual");
            this.poc_id_arquivo_individual.Name = "poc_id_arquivo_individual";
            this.poc_id_arquivo_individual.ReadOnly = true;
            // 
            // poc_ativar_produto
            // 
            resources.ApplyResources(this.poc_ativar_produto, "poc_ativar_produto");
            this.poc_ativar_produto.Name = "poc_ativar_produto";
            this.poc_ativar_produto.ReadOnly = true;
            // 
            // poc_exluir_produto
            // 
            resources.ApplyResources(this.poc_exluir_produto, "poc_exluir_produto");
            this.poc_exluir_produto.Name = "poc_exluir_produto";
            this.poc_exluir_produto.ReadOnly = true;
            // 
            // poc_fk_id_company
            // 
            resources.ApplyResources(this.poc_fk_id_company, "poc_fk_id_company");
            this.poc_fk_id_company.Name = "poc_fk_id_company";
            this.poc_fk_id_company.ReadOnly = true;
            // 
            // poc_fk_id_login_password
            // 
            resources.ApplyResources(this.poc_fk_id_login_password, "poc_fk_id_login_password");
            this.poc_fk_id_login_password.Name = "poc_fk_id_login_password";
            this.poc_fk_id_login_password.ReadOnly = true;
            // 
            // id_arquivo
            // 
            resources.ApplyResources(this.id_arquivo, "id_arquivo");
            this.id_arquivo.Name = "id_arquivo";
            this.id_arquivo.ReadOnly = true;
            // 
            // arquivo_codigo_arquivo
            // 
            resources.ApplyResources(this.arquivo_codigo_arquivo, "arquivo_codigo_arquivo");
            this.arquivo_codigo_arquivo.Name = "arquivo_codigo_arquivo";
            this.arquivo_codigo_arquivo.ReadOnly = true;
            // 
            // arquivo_nome_arquivo
            // 
            resources.ApplyResources(this.arquivo_nome_arquivo, "arquivo_nome_arquivo");
            this.arquivo_nome_arquivo.Name = "arquivo_nome_arquivo";
            this.arquivo_nome_arquivo.ReadOnly = true;
            // 
            // arquivo_revisao
            // 
            resources.ApplyResources(this.arquivo_revisao, "arquivo_revisao");
            this.arquivo_revisao.Name = "arquivo_revisao";
            this.arquivo_revisao.ReadOnly = true;
            // 
            // arquivo_data_revisao
            // 
            resources.ApplyResources(this.arquivo_data_revisao, "arquivo_data_revisao");
            this.arquivo_data_revisao.Name = "arquivo_data_revisao";
            this.arquivo_data_revisao.ReadOnly = true;
            // 
            // arquivo_revisao_descricao
            // 
            resources.ApplyResources(this.arquivo_revisao_descricao, "arquivo_revisao_descricao");
            this.arquivo_revisao_descricao.Name = "arquivo_revisao_descricao";
            this.arquivo_revisao_descricao.ReadOnly = true;
            // 
            // arquivo_comentario
            // 
            resources.ApplyResources(this.arquivo_comentario, "arquivo_comentario");
            this.arquivo_comentario.Name = "arquivo_comentario";
            this.arquivo_comentario.ReadOnly = true;
            // 
            // arquivo_tamanho_arquivo
            // 
            resources.ApplyResources(this.arquivo_tamanho_arquivo, "arquivo_tamanho_arquivo");
            this.arquivo_tamanho_arquivo.Name = "arquivo_tamanho_arquivo";
            this.arquivo_tamanho_arquivo.ReadOnly = true;
            // 
            // arquivo_timestamp
            // 
            resources.ApplyResources(this.arquivo_timestamp, "arquivo_timestamp");
            this.arquivo_timestamp.Name = "arquivo_timestamp";
            this.arquivo_timestamp.ReadOnly = true;
            // 
            // arquivo_peso_produto_kg
            // 
            resources.ApplyResources(this.arquivo_peso_produto_kg, "arquivo_peso_produto_kg");
            this.arquivo_peso_produto_kg.Name = "arquivo_peso_produto_kg";
            this.arquivo_peso_produto_kg.ReadOnly = true;
            // 
            // pessoa_email
            // 
            resources.ApplyResources(this.pessoa_email, "pessoa_email");
            this.pessoa_email.Name = "pessoa_email";
            this.pessoa_email.ReadOnly = true;
            // 
            // pessoa_nome
            // 
            resources.ApplyResources(this.pessoa_nome, "pessoa_nome");
            this.pessoa_nome.Name = "pessoa_nome";
            this.pessoa_nome.ReadOnly = true;
            // 
            // pessoa_sobrenome
            // 
            resources.ApplyResources(this.pessoa_sobrenome, "pessoa_sobrenome");
            this.pessoa_sobrenome.Name = "pessoa_sobrenome";
            this.pessoa_sobrenome.ReadOnly = true;
            // 
            // lp_fk_id_grupo_acesso
            // 
            resources.ApplyResources(this.lp_fk_id_grupo_acesso, "lp_fk_id_grupo_acesso");
            this.lp_fk_id_grupo_acesso.Name = "lp_fk_id_grupo_acesso";
            this.lp_fk_id_grupo_acesso.ReadOnly = true;
            // 
            // lp_fk_id_area_acesso
            // 
            resources.ApplyResources(this.lp_fk_id_area_acesso, "lp_fk_id_area_acesso");
            this.lp_fk_id_area_acesso.Name = "lp_fk_id_area_acesso";
            this.lp_fk_id_area_acesso.ReadOnly = true;
            // 
            // lp_fk_id_posto_acesso
            // 
            resources.ApplyResources(this.lp_fk_id_posto_acesso, "lp_fk_id_posto_acesso");
            this.lp_fk_id_posto_acesso.Name = "lp_fk_id_posto_acesso";
            this.lp_fk_id_posto_acesso.ReadOnly = true;
            // 
            // idSTL
            // 
            resources.ApplyResources(this.idSTL, "idSTL");
            this.idSTL.Name = "idSTL";
            this.idSTL.ReadOnly = true;
            // 
            // arquivoSTL
            // 
            resources.ApplyResources(this.arquivoSTL, "arquivoSTL");
            this.arquivoSTL.Name = "arquivoSTL";
            this.arquivoSTL.ReadOnly = true;
            // 
            // idTipoArquivo_2
            // 
            resources.ApplyResources(this.idTipoArquivo_2, "idTipoArquivo_2");
            this.idTipoArquivo_2.Name = "idTipoArquivo_2";
            this.idTipoArquivo_2.ReadOnly = true;
            // 
            // tipoArquivo_2
            // 
            resources.ApplyResources(this.tipoArquivo_2, "tipoArquivo_2");
            this.tipoArquivo_2.Name = "tipoArquivo_2";
            this.tipoArquivo_2.ReadOnly = true;
            // 
            // cp_codigo_produto_1_2
            // 
            resources.ApplyResources(this.cp_codigo_produto_1_2, "cp_codigo_produto_1_2");
            this.cp_codigo_produto_1_2.Name = "cp_codigo_produto_1_2";
            this.cp_codigo_produto_1_2.ReadOnly = true;
            // 
            // cp_codigo_produto_2_2
            // 
            resources.ApplyResources(this.cp_codigo_produto_2_2, "cp_codigo_produto_2_2");
            this.cp_codigo_produto_2_2.Name = "cp_codigo_produto_2_2";
            this.cp_codigo_produto_2_2.ReadOnly = true;
            // 
            // cp_codigo_produto_3_2
            // 
            resources.ApplyResources(this.cp_codigo_produto_3_2, "cp_codigo_produto_3_2");
            this.cp_codigo_produto_3_2.Name = "cp_codigo_produto_3_2";
            this.cp_codigo_produto_3_2.ReadOnly = true;
            // 
            // cp_codigo_produto_4_2
            // 
            resources.ApplyResources(this.cp_codigo_produto_4_2, "cp_codigo_produto_4_2");
            this.cp_codigo_produto_4_2.Name = "cp_codigo_produto_4_2";
            this.cp_codigo_produto_4_2.ReadOnly = true;
            // 
            // cp_codigo_produto_5_2
            // 
            resources.ApplyResources(this.cp_codigo_produto_5_2, "cp_codigo_produto_5_2");
            this.cp_codigo_produto_5_2.Name = "cp_codigo_produto_5_2";
            this.cp_codigo_produto_5_2.ReadOnly = true;
            // 
            // codArquivo_2
            // 
            resources.ApplyResources(this.codArquivo_2, "codArquivo_2");
            this.codArquivo_2.Name = "codArquivo_2";
            this.codArquivo_2.ReadOnly = true;
            // 
            // uploadCrypto_2
            // 
            resources.ApplyResources(this.uploadCrypto_2, "uploadCrypto_2");
            this.uploadCrypto_2.Name = "uploadCrypto_2";
            this.uploadCrypto_2.ReadOnly = true;
            // 
            // megabyteArquivo_2
            // 
            resources.ApplyResources(this.megabyteArquivo_2, "megabyteArquivo_2");
            this.megabyteArquivo_2.Name = "megabyteArquivo_2";
            this.megabyteArquivo_2.ReadOnly = true;
            // 
            // txt_frmProdutoOrdemCompra_buscar
            // 
            resources.ApplyResources(this.txt_frmProdutoOrdemCompra_buscar, "txt_frmProdutoOrdemCompra_buscar");
            this.txt_frmProdutoOrdemCompra_buscar.Name = "txt_frmProdutoOrdemCompra_buscar";
            this.txt_frmProdutoOrdemCompra_buscar.TextChanged += new System.EventHandler(this.txt_frmProdutoOrdemCompra_buscar_TextChanged);
            this.txt_frmProdutoOrdemCompra_buscar.VisibleChanged += new System.EventHandler(this.txt_frmProdutoOrdemCompra_buscar_VisibleChanged);
            // 
            // pnl_frmProdutoOrdemCompra_edt
            // 
            this.pnl_frmProdutoOrdemCompra_edt.BackColor = System.Drawing.SystemColors.Window;
            this.tableLayoutPanel1.SetColumnSpan(this.pnl_frmProdutoOrdemCompra_edt, 22);
            this.pnl_frmProdutoOrdemCompra_edt.Controls.Add(this.btnOpenFrmOrdemCompra);
            this.pnl_frmProdutoOrdemCompra_edt.Controls.Add(this.label2);
            this.pnl_frmProdutoOrdemCompra_edt.Controls.Add(this.label7);
            this.pnl_frmProdutoOrdemCompra_edt.Controls.Add(this.label8);
            this.pnl_frmProdutoOrdemCompra_edt.Controls.Add(this.txtComentario);
            this.pnl_frmProdutoOrdemCompra_edt.Controls.Add(this.label1);
            this.pnl_frmProdutoOrdemCompra_edt.Controls.Add(this.txtNomeCliente);
            this.pnl_frmProdutoOrdemCompra_edt.Controls.Add(this.txtId);
            this.pnl_frmProdutoOrdemCompra_edt.Controls.Add(this.txtReferenciaCotizacion);
            resources.ApplyResources(this.pnl_frmProdutoOrdemCompra_edt, "pnl_frmProdutoOrdemCompra_edt");
            this.pnl_frmProdutoOrdemCompra_edt.Name = "pnl_frmProdutoOrdemCompra_edt";
            // 
            // btnOpenFrmOrdemCompra
            // 
            resources.ApplyResources(this.btnOpenFrmOrdemCompra, "btnOpenFrmOrdemCompra");
            this.btnOpenFrmOrdemCompra.Name = "btnOpenFrmOrdemCompra";
            this.btnOpenFrmOrdemCompra.UseVisualStyleBackColor = true;
            this.btnOpenFrmOrdemCompra.Click += new System.EventHandler(this.btnOpenFrmOrdemCompra_Click);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // txtComentario
            // 
            resources.ApplyResources(this.txtComentario, "txtComentario");
            this.txtComentario.Name = "txtComentario";
            this.txtComentario.TextChanged += new System.EventHandler(this.TxtfrmProdutoOrdemCompraUnidade_TextChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // txtNomeCliente
            // 
            resources.ApplyResources(this.txtNomeCliente, "txtNomeCliente");
            this.txtNomeCliente.Name = "txtNomeCliente";
            this.txtNomeCliente.ReadOnly = true;
            this.txtNomeCliente.TextChanged += new System.EventHandler(this.TxtfrmProdutoOrdemCompraUnidade_TextChanged);
            // 
            // txtId
            // 
            resources.ApplyResources(this.txtId, "txtId");
            this.txtId.Name = "txtId";
            this.txtId.ReadOnly = true;
            this.txtId.TextChanged += new System.EventHandler(this.txtId_TextChanged);
            // 
            // txtReferenciaCotizacion
            // 
            resources.ApplyResources(this.txtReferenciaCotizacion, "txtReferenciaCotizacion");
            this.txtReferenciaCotizacion.Name = "txtReferenciaCotizacion";
            this.txtReferenciaCotizacion.ReadOnly = true;
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // dgvInseriCodigo
            // 
            this.dgvInseriCodigo.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dgvInseriCodigo.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvInseriCodigo.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.idProdutoOrdemCompra,
            this.idCodigoProduto,
            this.codigoProduto_1,
            this.codigoProduto_2,
            this.codigoProduto_3,
            this.codigoProduto_4,
            this.codigoProduto_5,
            this.quantidadeProduto,
            this.tipoNovoRepetido,
            this.idMaterialInterno,
            this.materialInterno,
            this.idFornecedor,
            this.nomeFornecedor,
            this.idArquivoGeral,
            this.codigoArquivoGeral,
            this.revisaoArquivoGeral,
            this.idTipoArquivo,
            this.tipoArquivo,
            this.idArquivoIndividual,
            this.arquivoCodigoArquivo,
            this.arquivoNomeArquivo,
            this.arquivoRevisao,
            this.arquivoDataRevisao,
            this.arquivoRevisaoDescricao,
            this.arquivoComentario,
            this.arquivoTamanhoArquivo,
            this.arquivoTimestamp,
            this.arquivo_peso_produto,
            this.id_grupo_acesso,
            this.id_area_acesso,
            this.id_posto_acesso,
            this.idSTL_edt,
            this.arquivoSTL_edt,
            this.idTipoArquivo_2edt,
            this.tipoArquivo_2edt,
            this.cp_codigo_produto_1_2edt,
            this.cp_codigo_produto_2_2edt,
            this.cp_codigo_produto_3_2edt,
            this.cp_codigo_produto_4_2edt,
            this.cp_codigo_produto_5_2edt,
            this.codArquivo_2edt,
            this.uploadCrypto_2edt,
            this.megabyteArquivo_2edt});
            resources.ApplyResources(this.dgvInseriCodigo, "dgvInseriCodigo");
            this.dgvInseriCodigo.Name = "dgvInseriCodigo";
            this.dgvInseriCodigo.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvInseriCodigo_CellDoubleClick);
            this.dgvInseriCodigo.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.dgvInseriCodigo_DataError);
            // 
            // idProdutoOrdemCompra
            // 
            resources.ApplyResources(this.idProdutoOrdemCompra, "idProdutoOrdemCompra");
            this.idProdutoOrdemCompra.Name = "idProdutoOrdemCompra";
            this.idProdutoOrdemCompra.ReadOnly = true;
            // 
            // idCodigoProduto
            // 
            resources.ApplyResources(this.idCodigoProduto, "idCodigoProduto");
            this.idCodigoProduto.Name = "idCodigoProduto";
            // 
            // codigoProduto_1
            // 
            resources.ApplyResources(this.codigoProduto_1, "codigoProduto_1");
            this.codigoProduto_1.Name = "codigoProduto_1";
            this.codigoProduto_1.ReadOnly = true;
            // 
            // codigoProduto_2
            // 
            resources.ApplyResources(this.codigoProduto_2, "codigoProduto_2");
            this.codigoProduto_2.Name = "codigoProduto_2";
            // 
            // codigoProduto_3
            // 
            resources.ApplyResources(this.codigoProduto_3, "codigoProduto_3");
            this.codigoProduto_3.Name = "codigoProduto_3";
            // 
            // codigoProduto_4
            // 
            resources.ApplyResources(this.codigoProduto_4, "codigoProduto_4");
            this.codigoProduto_4.Name = "codigoProduto_4";
            // 
            // codigoProduto_5
            // 
            resources.ApplyResources(this.codigoProduto_5, "codigoProduto_5");
            this.codigoProduto_5.Name = "codigoProduto_5";
            // 
            // quantidadeProduto
            // 
            resources.ApplyResources(this.quantidadeProduto, "quantidadeProduto");
            this.quantidadeProduto.Name = "quantidadeProduto";
            // 
            // tipoNovoRepetido
            // 
            resources.ApplyResources(this.tipoNovoRepetido, "tipoNovoRepetido");
            this.tipoNovoRepetido.Name = "tipoNovoRepetido";
            this.tipoNovoRepetido.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.tipoNovoRepetido.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // idMaterialInterno
            // 
            resources.ApplyResources(this.idMaterialInterno, "idMaterialInterno");
            this.idMaterialInterno.Name = "idMaterialInterno";
            // 
            // materialInterno
            // 
            resources.ApplyResources(this.materialInterno, "materialInterno");
            this.materialInterno.Name = "materialInterno";
            // 
            // idFornecedor
            // 
            resources.ApplyResources(this.idFornecedor, "idFornecedor");
            this.idFornecedor.Name = "idFornecedor";
            this.idFornecedor.ReadOnly = true;
            // 
            // nomeFornecedor
            // 
            resources.ApplyResources(this.nomeFornecedor, "nomeFornecedor");
            this.nomeFornecedor.Name = "nomeFornecedor";
            this.nomeFornecedor.ReadOnly = true;
            // 
            // idArquivoGeral
            // 
            resources.ApplyResources(this.idArquivoGeral, "idArquivoGeral");
            this.idArquivoGeral.Name = "idArquivoGeral";
            // 
            // codigoArquivoGeral
            // 
            resources.ApplyResources(this.codigoArquivoGeral, "codigoArquivoGeral");
            this.codigoArquivoGeral.Name = "codigoArquivoGeral";
            // 
            // revisaoArquivoGeral
            // 
            resources.ApplyResources(this.revisaoArquivoGeral, "revisaoArquivoGeral");
            this.revisaoArquivoGeral.Name = "revisaoArquivoGeral";
            // 
            // idTipoArquivo
            // 
            resources.ApplyResources(this.idTipoArquivo, "idTipoArquivo");
            this.idTipoArquivo.Name = "idTipoArquivo";
            // 
            // tipoArquivo
            // 
            resources.ApplyResources(this.tipoArquivo, "tipoArquivo");
            this.tipoArquivo.Name = "tipoArquivo";
            // 
            // idArquivoIndividual
            // 
            resources.ApplyResources(this.idArquivoIndividual, "idArquivoIndividual");
            this.idArquivoIndividual.Name = "idArquivoIndividual";
            // 
            // arquivoCodigoArquivo
            // 
            resources.ApplyResources(this.arquivoCodigoArquivo, "arquivoCodigoArquivo");
            this.arquivoCodigoArquivo.Name = "arquivoCodigoArquivo";
            // 
            // arquivoNomeArquivo
            // 
            resources.ApplyResources(this.arquivoNomeArquivo, "arquivoNomeArquivo");
            this.arquivoNomeArquivo.Name = "arquivoNomeArquivo";
            // 
            // arquivoRevisao
            // 
            resources.ApplyResources(this.arquivoRevisao, "arquivoRevisao");
            this.arquivoRevisao.Name = "arquivoRevisao";
            // 
            // arquivoDataRevisao
            // 
            resources.ApplyResources(this.arquivoDataRevisao, "arquivoDataRevisao");
            this.arquivoDataRevisao.Name = "arquivoDataRevisao";
            // 
            // arquivoRevisaoDescricao
            // 
            resources.ApplyResources(this.arquivoRevisaoDescricao, "arquivoRevisaoDescricao");
            this.arquivoRevisaoDescricao.Name = "arquivoRevisaoDescricao";
            // 
            // arquivoComentario
            // 
            resources.ApplyResources(this.arquivoComentario, "arquivoComentario");
            this.arquivoComentario.Name = "arquivoComentario";
            // 
            // arquivoTamanhoArquivo
            // 
            resources.ApplyResources(this.arquivoTamanhoArquivo, "arquivoTamanhoArquivo");
            this.arquivoTamanhoArquivo.Name = "arquivoTamanhoArquivo";
            // 
            // arquivoTimestamp
            // 
            resources.ApplyResources(this.arquivoTimestamp, "arquivoTimestamp");
            this.arquivoTimestamp.Name = "arquivoTimestamp";
            // 
            // arquivo_peso_produto
            // 
            resources.ApplyResources(this.arquivo_peso_produto, "arquivo_peso_produto");
            this.arquivo_peso_produto.Name = "arquivo_peso_produto";
            // 
            // id_grupo_acesso
            // 
            resources.ApplyResources(this.id_grupo_acesso, "id_grupo_acesso");
            this.id_grupo_acesso.Name = "id_grupo_acesso";
            // 
            // id_area_acesso
            // 
            resources.ApplyResources(this.id_area_acesso, "id_area_acesso");
            this.id_area_acesso.Name = "id_area_acesso";
            // 
            // id_posto_acesso
            // 
            resources.ApplyResources(this.id_posto_acesso, "id_posto_acesso");
            this.id_posto_acesso.Name = "id_posto_acesso";
            // 
            // idSTL_edt
            // 
            resources.ApplyResources(this.idSTL_edt, "idSTL_edt");
            this.idSTL_edt.Name = "idSTL_edt";
            this.idSTL_edt.ReadOnly = true;
            // 
            // arquivoSTL_edt
            // 
            resources.ApplyResources(this.arquivoSTL_edt, "arquivoSTL_edt");
            this.arquivoSTL_edt.Name = "arquivoSTL_edt";
            this.arquivoSTL_edt.ReadOnly = true;
            // 
            // idTipoArquivo_2edt
            // 
            resources.ApplyResources(this.idTipoArquivo_2edt, "idTipoArquivo_2edt");
            this.idTipoArquivo_2edt.Name = "idTipoArquivo_2edt";
            this.idTipoArquivo_2edt.ReadOnly = true;
            // 
            // tipoArquivo_2edt
            // 
            resources.ApplyResources(this.tipoArquivo_2edt, "tipoArquivo_2edt");
            this.tipoArquivo_2edt.Name = "tipoArquivo_2edt";
            this.tipoArquivo_2edt.ReadOnly = true;
            // 
            // cp_codigo_produto_1_2edt
            // 
            resources.ApplyResources(this.cp_codigo_produto_1_2edt, "cp_codigo_produto_1_2edt");
            this.cp_codigo_produto_1_2edt.Name = "cp_codigo_produto_1_2edt";
            this.cp_codigo_produto_1_2edt.ReadOnly = true;
            // 
            // cp_codigo_produto_2_2edt
            // 
            resources.ApplyResources(this.cp_codigo_produto_2_2edt, "cp_codigo_produto_2_2edt");
            this.cp_codigo_produto_2_2edt.Name = "cp_codigo_produto_2_2edt";
            this.cp_codigo_produto_2_2edt.ReadOnly = true;
            // 
            // cp_codigo_produto_3_2edt
            // 
            resources.ApplyResources(this.cp_codigo_produto_3_2edt, "cp_codigo_produto_3_2edt");
            this.cp_codigo_produto_3_2edt.Name = "cp_codigo_produto_3_2edt";
            this.cp_codigo_produto_3_2edt.ReadOnly = true;
            // 
            // cp_codigo_produto_4_2edt
            // 
            resources.ApplyResources(this.cp_codigo_produto_4_2edt, "cp_codigo_produto_4_2edt");
            this.cp_codigo_produto_4_2edt.Name = "cp_codigo_produto_4_2edt";
            this.cp_codigo_produto_4_2edt.ReadOnly = true;
            // 
            // cp_codigo_produto_5_2edt
            // 
            resources.ApplyResources(this.cp_codigo_produto_5_2edt, "cp_codigo_produto_5_2edt");
            this.cp_codigo_produto_5_2edt.Name = "cp_codigo_produto_5_2edt";
            this.cp_codigo_produto_5_2edt.ReadOnly = true;
            // 
            // codArquivo_2edt
            // 
            resources.ApplyResources(this.codArquivo_2edt, "codArquivo_2edt");
            this.codArquivo_2edt.Name = "codArquivo_2edt";
            this.codArquivo_2edt.ReadOnly = true;
            // 
            // uploadCrypto_2edt
            // 
            resources.ApplyResources(this.uploadCrypto_2edt, "uploadCrypto_2edt");
            this.uploadCrypto_2edt.Name = "uploadCrypto_2edt";
            this.uploadCrypto_2edt.ReadOnly = true;
            // 
            // megabyteArquivo_2edt
            // 
            resources.ApplyResources(this.megabyteArquivo_2edt, "megabyteArquivo_2edt");
            this.megabyteArquivo_2edt.Name = "megabyteArquivo_2edt";
            this.megabyteArquivo_2edt.ReadOnly = true;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.pnl_frmProdutoOrdemCompra_edt, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.panel1, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.panel3, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.panel4, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.panel5, 0, 4);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.Paint += new System.Windows.Forms.PaintEventHandler(this.tableLayoutPanel1_Paint);
            // 
            // panel1
            // 
            this.tableLayoutPanel1.SetColumnSpan(this.panel1, 22);
            this.panel1.Controls.Add(this.dgvInseriCodigo);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // panel3
            // 
            this.tableLayoutPanel1.SetColumnSpan(this.panel3, 22);
            this.panel3.Controls.Add(this.label6);
            this.panel3.Controls.Add(this.txt_frmProdutoOrdemCompra_buscar);
            resources.ApplyResources(this.panel3, "panel3");
            this.panel3.Name = "panel3";
            // 
            // panel4
            // 
            this.tableLayoutPanel1.SetColumnSpan(this.panel4, 22);
            this.panel4.Controls.Add(this.dgvDatos);
            resources.ApplyResources(this.panel4, "panel4");
            this.panel4.Name = "panel4";
            // 
            // panel5
            // 
            this.tableLayoutPanel1.SetColumnSpan(this.panel5, 22);
            this.panel5.Controls.Add(this.toolStrip1);
            resources.ApplyResources(this.panel5, "panel5");
            this.panel5.Name = "panel5";
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.tableLayoutPanel1);
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Name = "panel2";
            // 
            // cmtDGVDatos
            // 
            this.cmtDGVDatos.Name = "cmtDGVDatos";
            resources.ApplyResources(this.cmtDGVDatos, "cmtDGVDatos");

            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.panel2);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "frmProdutoOrdemCompra";
            this.Opacity = 0.95D;
            this.ShowIcon = false;
            this.Load += new System.EventHandler(this.frmProdutoOrdemCompra_Load);
            this.Resize += new System.EventHandler(this.frmProdutoOrdemCompra_Resize);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvDatos)).EndInit();
            this.pnl_frmProdutoOrdemCompra_edt.ResumeLayout(false);
            this.pnl_frmProdutoOrdemCompra_edt.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvInseriCodigo)).EndInit();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            this.panel4.ResumeLayout(false);
            this.panel5.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    }
}
